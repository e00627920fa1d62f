namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Answer of a convert hook: the converted value as text and the icon to show with it
    /// (-1 for none).
    /// </summary>
    public class TConvertInResult
    {
        public TConvertInResult()
            : this(string.Empty)
        {
        }

        public TConvertInResult(string a_strValue)
        {
            Value = a_strValue;
            iconIndex = -1;
        }

        public string Value { get; set; }
        public int iconIndex { get; set; }
    }
}
