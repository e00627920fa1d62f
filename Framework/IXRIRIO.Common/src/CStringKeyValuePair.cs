using System;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A pair written as "key=value"; the key ends at the first '=', the value may hold more.
    /// </summary>
    public class CStringKeyValuePair
    {
        public CStringKeyValuePair(string a_strKey, string a_strValue)
        {
            key = a_strKey;
            value = a_strValue;
        }

        public string key { get; }

        public string value { get; }

        /// <summary>
        /// Text without '=' is a key with an empty value; key and value are trimmed.
        /// </summary>
        public static CStringKeyValuePair parse(string a_strText)
        {
            if (a_strText == null)
            {
                throw new ArgumentNullException(nameof(a_strText));
            }
            int nSeparator = a_strText.IndexOf('=');
            if (nSeparator < 0)
            {
                return new CStringKeyValuePair(a_strText.Trim(), string.Empty);
            }
            return new CStringKeyValuePair(a_strText.Substring(0, nSeparator).Trim(), a_strText.Substring(nSeparator + 1).Trim());
        }

        public override string ToString()
        {
            return key + "=" + value;
        }
    }
}
