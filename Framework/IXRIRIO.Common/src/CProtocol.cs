using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A protocol of a run: lines with their time, in sections, written to a text file at the end.
    /// </summary>
    public class CProtocol
    {
        private readonly List<string> m_lines = new List<string>();
        private readonly Stack<string> m_sections = new Stack<string>();

        public IReadOnlyList<string> lines
        {
            get { lock (m_lines) { return m_lines.ToList(); } }
        }

        public void logLine(string text)
        {
            lock (m_lines)
            {
                m_lines.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + new string(' ', 2 * m_sections.Count) + text);
            }
        }

        public void logEmptyLine()
        {
            lock (m_lines)
            {
                m_lines.Add(string.Empty);
            }
        }

        public void LogSectionBegin(string sectionName)
        {
            logLine("[" + sectionName + "]");
            lock (m_lines)
            {
                m_sections.Push(sectionName);
            }
        }

        public void LogSectionEnd()
        {
            string strSection;
            lock (m_lines)
            {
                strSection = m_sections.Count > 0 ? m_sections.Pop() : string.Empty;
            }
            logLine("[/" + strSection + "]");
        }

        public void LogUserInteraction(string a_message)
        {
            logLine("UserInteraction: " + a_message);
        }

        /// <summary>
        /// One line for each status info of the objects.
        /// </summary>
        public void LogDataRecordItemsStatusInfoObjects(IEnumerable<INotifyStatusInfo> items)
        {
            foreach (StatusInfo statusInfo in items.SelectMany(i => i.GetStatusInfo()))
            {
                logLine(statusInfo.Severity + ": " + statusInfo.Source + ": " + statusInfo.Text);
            }
        }

        public void WriteToFile(string a_filePath)
        {
            File.WriteAllLines(a_filePath, lines);
        }
    }
}
