using System;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A status text of an object (the source) with its severity.
    /// </summary>
    public class StatusInfo
    {
        public StatusInfo(string a_strText, StatusSeverity a_severity, Guid a_id, object source)
        {
            Text = a_strText;
            Severity = a_severity;
            Id = a_id;
            Source = source;
        }

        public string Text { get; }

        public StatusSeverity Severity { get; }

        public Guid Id { get; }

        public object Source { get; }

        public override string ToString()
        {
            return Severity + ": " + Text;
        }
    }
}
