using System;
using System.Collections.Generic;

namespace IXRIRIO.SIT
{
	/// <summary>
	/// The update server's answer about a project: lines "Key=Value" with "Version" (the newest
	/// version), "WebPage" (the http or https page where it is found) and, optionally,
	/// "DisplayName" (the name the user knows the project by). Keys are case-insensitive, other
	/// lines are skipped.
	/// </summary>
	internal class CUpdateInfo
	{
		private Version m_version;
		private string  m_strWebPage;
		private string  m_strDisplayName;

		private CUpdateInfo(Version a_version, string a_strWebPage, string a_strDisplayName)
		{
			m_version        = a_version;
			m_strWebPage     = a_strWebPage;
			m_strDisplayName = a_strDisplayName;
		}

		public Version version
		{
			get { return m_version; }
		}

		public string webPage
		{
			get { return m_strWebPage; }
		}

		/// <summary>
		/// Null if the server named none.
		/// </summary>
		public string displayName
		{
			get { return m_strDisplayName; }
		}

		/// <summary>
		/// Null if the answer lacks a valid version or an http(s) web page.
		/// </summary>
		public static CUpdateInfo parse(string a_strAnswer)
		{
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach(string strLine in a_strAnswer.Split('\n'))
			{
				int nPos = strLine.IndexOf('=');
				if(nPos > 0)
				{
					values[strLine.Substring(0, nPos).Trim()] = strLine.Substring(nPos + 1).Trim();
				}
			}

			string strVersion;
			string strWebPage;
			string strDisplayName;
			Version version;
			Uri webPage;
			if(!values.TryGetValue("Version", out strVersion) || !Version.TryParse(strVersion, out version))
			{
				return null;
			}
			// The dialog lets the shell open the page, so it must be a web address, not a program.
			if(!values.TryGetValue("WebPage", out strWebPage) || !Uri.TryCreate(strWebPage, UriKind.Absolute, out webPage) ||
				(webPage.Scheme != Uri.UriSchemeHttp && webPage.Scheme != Uri.UriSchemeHttps))
			{
				return null;
			}
			values.TryGetValue("DisplayName", out strDisplayName);
			return new CUpdateInfo(version, strWebPage, string.IsNullOrEmpty(strDisplayName) ? null : strDisplayName);
		}

		/// <summary>
		/// True if this version is newer than the given one. Parts a version leaves out count as 0,
		/// so 4.7 and 4.7.0.0 are the same version.
		/// </summary>
		public bool isNewerThan(Version a_version)
		{
			return normalize(m_version).CompareTo(normalize(a_version)) > 0;
		}

		private static Version normalize(Version a_version)
		{
			return new Version(a_version.Major, a_version.Minor, Math.Max(a_version.Build, 0), Math.Max(a_version.Revision, 0));
		}
	}
}
