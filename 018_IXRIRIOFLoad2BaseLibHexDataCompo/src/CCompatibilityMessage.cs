using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    /// <summary>Compatibility message class container</summary>
    public class CCompatibilityMessage
    {
        /// <summary>Seperator token</summary>
        private const String SEPARATOR_TOKEN = "|";

        /// <summary>Constructor - Needs a message id and its text</summary>
        public CCompatibilityMessage(Int16 a_nId, String a_strText, CompatibilityMessageMode a_mode)
        { this.mode = a_mode; this.code = a_nId; this.language = "eng"; this.text = a_strText; }

        /// <summary>Construtor - allows to add special language identification</summary>
        public CCompatibilityMessage(Int16 a_nId, String a_strText, String a_strLanguageCode, CompatibilityMessageMode a_mode)
        { this.mode = a_mode; this.code = a_nId; this.language = a_strLanguageCode; this.text = a_strText; }

        /// <summary>Messages ID</summary>
        public Int16 code { get; private set; }

        /// <summary>Identifier ID for the used message's language specification</summary>
        public String language { get; private set; }

        /// <summary>Compatibility check mode</summary>
        public CompatibilityMessageMode mode { get; private set; }

        /// <summary>Messages text</summary>
        public String text { get; private set; }

        /// <summary>Factory method creates instance of class from parsed string</summary>
        /// <param name="a_strParseString">Passed parse string object</param>
        /// <return>CCompatibilityMessage objekt</return>
        /// <exception cref="System.ArgumentNullException">the parse string was Null</exception>
        /// <exception cref="System.ArgumentException">the parse string could not be split complete</exception>
        /// <exception cref="System.InvalidCastException">got invalid items for the new instance</exception>
        public static CCompatibilityMessage parse(String a_strParseString)
        {
            if (String.IsNullOrEmpty(a_strParseString))
                throw new ArgumentNullException("The compatibility message string may not be null!");

            String[] items = a_strParseString.Split(new String[] { SEPARATOR_TOKEN }, StringSplitOptions.None);
            // Exactly four fields are needed; a text containing the separator breaks parsing.
            if (items.Length != 4)
                throw new ArgumentException("The compatibility message string does not contain all necessary items!");
            try
            {
                // The text field is second in the string but the language is third, which matches
                // the order ToString writes them in.
                return new CCompatibilityMessage(Convert.ToInt16(items[0]), items[1], items[2], (CompatibilityMessageMode)Enum.Parse(typeof(CompatibilityMessageMode), items[3]));
            }
            catch (Exception ex)
            { throw new InvalidCastException("The compatibility message string contains invalid items!", ex); }
        }

        /// <summary>ToString() overload for object reflection</summary>
        public override String ToString()
        { return this.code.ToString() + SEPARATOR_TOKEN + this.text + SEPARATOR_TOKEN + this.language + SEPARATOR_TOKEN + this.mode.ToString(); }
    }
}
