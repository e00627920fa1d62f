namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A text parameter.
    /// </summary>
    public interface IBaseStringParameter : IBaseParameter
    {
        /// <summary>The most bytes the text may take.</summary>
        int maxStringByteLength { get; }

        bool isCharInRange(char a_char);
    }
}
