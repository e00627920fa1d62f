/*
 * Holds the expected buttons, dialog result and three texts of one message box, and converts them
 * to and from a single '|'-separated string. ToString writes the fields in the order buttons,
 * result, description, main question, caption, and parse reads them back in that same order. A
 * string made by ToString therefore round-trips as long as none of the texts contains '|'.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    public class CMessageBoxData
    {
        /// <summary>
        /// Null means no button set was given; ToString writes it as an empty first field and parse
        /// turns that back into null.
        /// </summary>
        public ProviderMessageBoxButtons? buttons { get; set; }

        public ProviderMessageBoxResultEx? dialogResult { get; set; }

        public string descriptionText { get; set; }

        public string MainQuestionText { get; set; }

        public string caption { get; set; }

        public CMessageBoxData(ProviderMessageBoxButtons? a_buttons, ProviderMessageBoxResultEx? a_result, string a_descriptionText, string a_MainQuestionText, string a_strCaption)
        {
            buttons = a_buttons;
            dialogResult = a_result;
            descriptionText = a_descriptionText;
            MainQuestionText = a_MainQuestionText;
            caption = a_strCaption;

        }

        /// <summary>
        /// a_MessageBoxData must not be null. An empty enum field becomes null, and any other enum
        /// field must be accepted by Enum.Parse, which throws for unknown values.
        /// </summary>
        public static CMessageBoxData parse(string a_MessageBoxData)
        {
            var parts = a_MessageBoxData.Split(new[] { "|" }, StringSplitOptions.None);
            if (parts.Length == 5)
            {
                return new CMessageBoxData(parts[0].Length == 0 ? (ProviderMessageBoxButtons?)null : (ProviderMessageBoxButtons)Enum.Parse(typeof(ProviderMessageBoxButtons), parts[0]),
                                           parts[1].Length == 0 ? (ProviderMessageBoxResultEx?)null : (ProviderMessageBoxResultEx)Enum.Parse(typeof(ProviderMessageBoxResultEx), parts[1]),
                                           parts[2], parts[3], parts[4]);
            }
            // Any other field count, such as a plain string without '|' or a text holding an extra
            // '|', gives an OK button set with an OK result and empty texts rather than an error.
            return new CMessageBoxData(ProviderMessageBoxButtons.OK,
                                           ProviderMessageBoxResultEx.OK,
                                           "", "", "");
        }

        public override string ToString()
        {
            // Convert.ToString turns a null enum into an empty string, so null enum fields survive
            // a round trip through parse, while null texts come back as empty strings.
            return Convert.ToString(buttons) + "|" + Convert.ToString(dialogResult) + "|" + descriptionText + "|" + MainQuestionText + "|" + caption;
        }
    }
}
