/*
 * Provides two WPF validation rules: one for dial numbers, which checks the allowed characters and
 * MaxChars, and one for numeric text, which checks an inclusive MinValue to MaxValue range. Both
 * take their error text from Globals.g_DBase translations and fill in the limits with
 * String.Format.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis55xxGUIs
{
    public class DialNumberValidationRule : ValidationRule
    {
        int nChars;

        public int MaxChars
        {
            get { return nChars; }
            set { nChars = value; }
        }

        /// <summary>
        /// With MaxChars 5, "0P-12" passes, "0P-123" fails on length, and "x1" fails on the
        /// character.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Rufnummer: es wird geprueft, ob nur erlaubte Zeichen (pP-0123456789) enthalten sind
            // und ob die maximale Laenge eingehalten wird. Trifft eine Bedingung nicht zu, wird
            // die entsprechende Fehlermeldung angezeigt.
            if (value.ToString().Length >= 1)
            {
                string legalChars = "pP-0123456789";
                string addrPar = string.Empty;
                addrPar += value;
                if (addrPar.Length >= 1)
                {
                    for (int i = 1; i <= addrPar.Length; i++)
                    {
                        char p = addrPar[i - 1];
                        // The character test runs before the length test in each pass. So an
                        // illegal first character is reported ahead of an overlong length, and
                        // otherwise the length error comes at the first character.
                        if (legalChars.IndexOf(p) == -1)
                        {
                            String errorMesg = String.Empty;
                            Globals.g_DBase.XMLGetTranslatedString("STR_BAD_CHARACTER", ref errorMesg);
                            return new ValidationResult(false, errorMesg);
                        }
                        if (value.ToString().Length > nChars)
                        {
                            String szStr = String.Empty;
                            Globals.g_DBase.XMLGetTranslatedString("STR_PARSE_STRING_SIZE", ref szStr);
                            String errorMesg = String.Format(szStr, nChars);
                            return new ValidationResult(false, errorMesg);
                        }
                    }
                }
            }
            else if (value.ToString().Length > nChars)
            {
                String szStr = String.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_PARSE_STRING_SIZE", ref szStr);
                String errorMesg = String.Format(szStr, nChars);
                return new ValidationResult(false, errorMesg);
            }
            return new ValidationResult(true, null);
        }
    }

    public class MinMaxValidationRule : ValidationRule
    {
        private double minValue;
        private double maxValue;
        private object theTarget;

        public object TheTarget
        {
            get { return theTarget; }
            set { theTarget = value; }
        }

        // Minimum Value Property
        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        // Maximum Value Property
        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        // Validation Method
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double temp;
            String str = "";
            Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref str);
            // The message is built before parsing because the same text serves both the parse
            // failure and the range failure.
            String errorMessage = String.Format(str, minValue, maxValue);
            // value must be a string for this cast. TryParse uses the current culture, so the
            // decimal separator follows the user's settings.
            if (false == Double.TryParse((String)value, out temp))
            {
                return new ValidationResult(false, errorMessage);
            }
            // Both limits are inclusive. With 0 to 100, "100" passes and "100.5" fails.
            if (temp < minValue || temp > maxValue)
            {
                return new ValidationResult(false, errorMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
