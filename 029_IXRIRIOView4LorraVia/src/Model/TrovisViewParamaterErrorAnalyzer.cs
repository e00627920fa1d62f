using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.Text;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// Provides methods for extracting localized error strings for TROVIS-VIEW 4 parameters.
    /// </summary>
    public static class TrovisViewParamaterErrorAnalyzer
    {
        /// <summary>
        /// Gets a localized error string for the given TROVIS-VIEW parameter, if an error has occured.
        /// </summary>
        /// <param name="a_trovisViewParameter">The corresponding TROVIS-VIEW parameter</param>
        /// <returns>Returns an error string for the given parameter or null if the parameter is valid.</returns>
        /// <exception cref="NotSupportedException">If an unsupported parameter type is passed.</exception>
        public static string GetTranslatedErrorMessage(IBaseParameter a_trovisViewParameter)
        {
            // Create proper error string
            if (a_trovisViewParameter.invalidFlag)
            {
                // Only parameters already flagged invalid are analyzed; a valid parameter of any
                // type yields null without reaching the type switch.
                switch (a_trovisViewParameter)
                {
                    // Pattern order matters only if these types are related; each case forwards to
                    // the typed private overload rather than recursing into this method.
                    case CStringParameter stringParameter: return GetTranslatedErrorMessage(stringParameter);
                    case CValueParameter valueParameter: return GetTranslatedErrorMessage(valueParameter);
                    // Combo parameters get a generic message because their value is restricted to
                    // list choices, so no finer cause is derived.
                    case CComboParameter _: return LorraViaResources.LanguageManager.getString("InvalidValue");
                    // Any other parameter type that is flagged invalid throws instead of returning
                    // a message, so new parameter kinds need a case here.
                    default: throw new NotSupportedException($"The parameter type '{a_trovisViewParameter.GetType().Name}' is not supported!");
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a localized error string for the given TROVIS-VIEW parameter of type <see cref="CStringParameter"/>, if an 
        /// error has occured.
        /// </summary>
        /// <param name="a_stringParameter">The corresponding TROVIS-VIEW parameter</param>
        /// <returns>Returns an error string for the given parameter or null if the parameter is valid.</returns>
        private static string GetTranslatedErrorMessage(CStringParameter a_stringParameter)
        {
            // Get the encoding
            Encoding stringEncoding = null;
            // The encoding chosen here is used further down to measure the byte length against
            // maxStringByteLength.
            switch (a_stringParameter.stringType)
            {
                case StringType.ASCII: stringEncoding = Encoding.ASCII; break;
                case StringType.UTF8: stringEncoding = Encoding.UTF8; break;
                case StringType.UTF16: stringEncoding = Encoding.Unicode; break;
                default: return LorraViaResources.LanguageManager.getString("UnknownStringType");
            }

            // Analyze the character mapping in more detail, if the string type is ASCII
            if (a_stringParameter.stringType == StringType.ASCII)
            {
                // First create a lookup table for the forbidden characters
                bool[] asciiFlags = new bool[256];
                // The table covers all 256 byte values; control characters below 32 and everything
                // above 126 are always rejected, regardless of isCharInRange.
                for (int charIndex = 0; charIndex < 256; charIndex++)
                {
                    if ((charIndex < 32) || (charIndex > 126))
                        asciiFlags[charIndex] = false;
                    else
                    {
                        if (a_stringParameter.isCharInRange((char)charIndex))
                            asciiFlags[charIndex] = true;
                        else
                            asciiFlags[charIndex] = false;
                    }
                }

                // Test all string characters against the look up table
                for (int stringCharIndex = 0; stringCharIndex < a_stringParameter.Value.Length; stringCharIndex++)
                {
                    char stringChar = a_stringParameter.Value[stringCharIndex];
                    // The length check comes first so that chars above 255 never index past the
                    // 256-entry table.
                    if ((stringChar > 255) || (!asciiFlags[stringChar]))
                        return LorraViaResources.LanguageManager.getString("InvalidCharacters");
                }
            }

            // Test the string length
            if (stringEncoding.GetByteCount(a_stringParameter.Value) > a_stringParameter.maxStringByteLength)
                return LorraViaResources.LanguageManager.getString("StringTooLong");

            return null;
        }

        /// <summary>
        /// Gets a localized error string for the given TROVIS-VIEW parameter of type <see cref="CValueParameter"/>, if an 
        /// error has occured.
        /// </summary>
        /// <param name="a_valueParameter">The corresponding TROVIS-VIEW parameter</param>
        /// <returns>Returns an error string for the given parameter or null if the parameter is valid.</returns>
        private static string GetTranslatedErrorMessage(CValueParameter a_valueParameter)
        {
            // Try to parse the stored value
            double parsedValue = 0;
            // A value that does not parse is still accepted when it equals the default value;
            // parsedValue then stays 0 for the range test below.
            if (!CMathHelper.tryParseDouble(a_valueParameter.Value, out parsedValue) &&
                a_valueParameter.defaultValue != a_valueParameter.Value)
            {
                return LorraViaResources.LanguageManager.getString("InvalidCharacters");
            }

            // Test the value range
            string processedRangeString = a_valueParameter.getProcessedRangeString();
            // The range is only enforced when a processed range string exists, since that string
            // is also inserted into the message.
            if (!string.IsNullOrEmpty(processedRangeString))
            {
                if ((parsedValue > a_valueParameter.maxValue) || (parsedValue < a_valueParameter.minValue))
                {
                    string resultString = $"{LorraViaResources.LanguageManager.getString("ValueOutOfRange")}! ";
                    // The "$range$" placeholder in the localized text is replaced by the processed
                    // range string.
                    resultString += $"{LorraViaResources.LanguageManager.getString("SecondLineValueClass").Replace("$range$", processedRangeString)}.";
                    return resultString;
                }
            }

            return null;
        }
    }
}
