using System;
using System.Linq;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// A request or answer between a communication server and its clients: one line of fields
    /// separated by tabs, each field escaped. A request starts with its command, an answer with
    /// "OK" or "ERROR" (then the message).
    /// </summary>
    public static class CSCSMessage
    {
        public const string OK = "OK";
        public const string ERROR = "ERROR";

        public static string encode(params string[] a_fields)
        {
            return String.Join("\t", a_fields.Select(f => Uri.EscapeDataString(f ?? "")));
        }

        public static string[] decode(string a_strLine)
        {
            return a_strLine.Split('\t').Select(Uri.UnescapeDataString).ToArray();
        }
    }
}
