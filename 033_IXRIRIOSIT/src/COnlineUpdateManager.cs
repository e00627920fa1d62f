using System;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace IXRIRIO.SIT
{
	/// <summary>
	/// Asks the update server whether a newer version of the running program exists and, if so,
	/// shows the CUpdateAvailableDialog. The server's address is the setting "UpdateServer" (a
	/// string value of HKEY_CURRENT_USER, else HKEY_LOCAL_MACHINE, \Software\IXRIRIO AG\SIT);
	/// without it nothing is asked and there is no update. The server is asked with
	/// GET &lt;address&gt;?project=&lt;project name&gt; (&amp;project=... if the address holds a query)
	/// and answers as CUpdateInfo reads it. A project for which the user chose "never check again"
	/// in the dialog (NeverCheckAgainUpdate = 1 below ...\SIT\&lt;project name&gt;) is not checked.
	/// A server that cannot be reached or gives no valid answer means no update, shown to nobody.
	/// </summary>
	public class COnlineUpdateManager
	{
		private const string REGISTRY_KEY = @"Software\IXRIRIO AG\SIT";
		private const string UPDATE_SERVER_VALUE = "UpdateServer";
		private const string NEVER_CHECK_AGAIN_VALUE = "NeverCheckAgainUpdate";
		private static readonly TimeSpan REQUEST_TIMEOUT = TimeSpan.FromSeconds(20);

		private string m_strUpdateServer;

		public COnlineUpdateManager()
			: this(readUpdateServer())
		{
		}

		internal COnlineUpdateManager(string a_strUpdateServer)
		{
			m_strUpdateServer = a_strUpdateServer;
		}

		/// <summary>
		/// Checks for a newer version of the running program and shows the dialog if there is one;
		/// returns when the dialog is closed.
		/// </summary>
		/// <param name="a_strProjectName">The name the server and the settings know the project by.</param>
		/// <param name="a_strLanguage">Language of the dialog (three-letter ISO name).</param>
		public void checkForUpdates(string a_strProjectName, string a_strLanguage)
		{
			if(isNeverCheckAgain(a_strProjectName))
			{
				return;
			}

			CUpdateInfo update = getAvailableUpdate(a_strProjectName, Assembly.GetEntryAssembly().GetName().Version);
			if(update == null)
			{
				return;
			}

			showUpdateAvailableDialog(a_strProjectName, a_strLanguage, update);
		}

		/// <summary>
		/// The server's answer if it names a version newer than the given one, else null.
		/// </summary>
		internal CUpdateInfo getAvailableUpdate(string a_strProjectName, Version a_currentVersion)
		{
			if(string.IsNullOrEmpty(m_strUpdateServer))
			{
				return null;
			}

			string strAnswer;
			try
			{
				using(HttpClient client = new HttpClient())
				{
					client.Timeout = REQUEST_TIMEOUT;
					strAnswer = client.GetStringAsync(getRequestAddress(a_strProjectName)).GetAwaiter().GetResult();
				}
			}
			catch(Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is UriFormatException || ex is InvalidOperationException)
			{
				return null;
			}

			CUpdateInfo update = CUpdateInfo.parse(strAnswer);
			if(update == null || !update.isNewerThan(a_currentVersion))
			{
				return null;
			}
			return update;
		}

		private string getRequestAddress(string a_strProjectName)
		{
			return m_strUpdateServer + (m_strUpdateServer.Contains("?") ? "&" : "?") + "project=" + Uri.EscapeDataString(a_strProjectName);
		}

		private static string readUpdateServer()
		{
			string strUpdateServer = readString(Registry.CurrentUser);
			if(string.IsNullOrEmpty(strUpdateServer))
			{
				strUpdateServer = readString(Registry.LocalMachine);
			}
			return strUpdateServer;
		}

		private static string readString(RegistryKey a_root)
		{
			using(RegistryKey key = a_root.OpenSubKey(REGISTRY_KEY))
			{
				return key == null ? null : key.GetValue(UPDATE_SERVER_VALUE) as string;
			}
		}

		private static bool isNeverCheckAgain(string a_strProjectName)
		{
			using(RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY + @"\" + a_strProjectName))
			{
				return key != null && Equals(key.GetValue(NEVER_CHECK_AGAIN_VALUE), 1);
			}
		}

		/// <summary>
		/// The check runs on a worker thread; the dialog gets its own STA thread, as Windows Forms needs.
		/// </summary>
		private static void showUpdateAvailableDialog(string a_strProjectName, string a_strLanguage, CUpdateInfo a_update)
		{
			string strDisplayName = a_update.displayName ?? a_strProjectName;
			Thread thread = new Thread(() =>
			{
				using(CUpdateAvailableDialog dialog = new CUpdateAvailableDialog(a_strProjectName, strDisplayName, a_strLanguage, a_update.webPage, true))
				{
					dialog.ShowDialog();
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}
	}
}
