namespace IXRIRIO.Common
{
    /// <summary>
    /// Bytes written as hex text, two digits a byte, e.g. "0AFF" for { 0x0A, 0xFF }.
    /// </summary>
    public static class CHexEncoding
    {
        /// <summary>
        /// The bytes of a hex text; blanks are skipped and a last single digit is dropped.
        /// </summary>
        public static byte[] getBytes(string a_strHex)
        {
            string hex = new string((a_strHex ?? "").Where(c => !char.IsWhiteSpace(c)).ToArray());
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public static string getString(IEnumerable<byte> a_Bytes)
        {
            return string.Concat(a_Bytes.Select(b => b.ToString("X2")));
        }
    }
}
