using System;
using System.Collections.Generic;
using IXRIRIO.TermResolver;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /// <summary>
    /// Resolves the links of the report view: "&amp;n.name" is the value "name" (see
    /// CReportData.getCurrentValueAsObject) of the n-th shown report (0 the first).
    /// </summary>
    public class CReportLinkResolver : ILinkResolver
    {
        private IList<CReportData> m_reports = new List<CReportData>();
        private int[] m_nActiveReports = new int[0];

        public event EventHandler applyDataEvent;

        /// <summary>
        /// The reports and which of them are shown (their indexes); the view then shows them anew.
        /// </summary>
        public void applyData(IList<CReportData> a_reports, int[] a_nActiveReports)
        {
            m_reports = a_reports;
            m_nActiveReports = a_nActiveReports;
            applyDataEvent?.Invoke(this, EventArgs.Empty);
        }

        public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            string strLink = a_strVarName.TrimStart('&');
            int nDot = strLink.IndexOf('.');
            int nShown;
            if (nDot < 0 || !int.TryParse(strLink.Substring(0, nDot), out nShown) || nShown < 0 || nShown >= m_nActiveReports.Length)
            {
                throw new ArgumentException("A report link is \"&n.name\" with n below " + m_nActiveReports.Length + ": " + a_strVarName);
            }
            int nReport = m_nActiveReports[nShown];
            return nReport >= 0 && nReport < m_reports.Count ? m_reports[nReport].getCurrentValueAsObject(strLink.Substring(nDot + 1)) : "";
        }
    }
}
