using System;
using System.Windows.Controls;
using System.Globalization;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis55xxGUIs
    {
    /// <summary>
    /// Validation rule for the text boxes in Profibus, Analog, and Binary Configs
    /// </summary>
    public class MinMaxValidationRule : ValidationRule
        {
        #region Variables

        private double minValue;
        private double maxValue;
        /// <summary>
        /// Stored for binding use only; Validate never reads it.
        /// </summary>
        private object theTarget;

        #endregion

        #region Properties

        /// <summary>
        /// Property to set/get the target object.
        /// </summary>
        public object TheTarget
            {
            get { return theTarget; }
            set { theTarget = value; }
            }

        /// <summary>
        /// Property to set/get the Lowest allowable value.
        /// </summary>
        public double MinValue
            {
            get { return minValue; }
            set { minValue = value; }
            }

        /// <summary>
        /// Property to set/get the Highest allowable value.
        /// </summary>
        public double MaxValue
            {
            get { return maxValue; }
            set { maxValue = value; }
            }

        #endregion

        #region Overrides

        /// <summary>
        /// Routine to check the entered value is between specified range.
        /// </summary>
        /// <param name="value">Entered value to evaluate.</param>
        /// <param name="cultureInfo">Culture info.</param>
        /// <returns>Validation result.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
            string sOutOfRange = String.Empty;

            Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref sOutOfRange);

            // The translated text is expected to hold {0} and {1} placeholders for the limits,
            // e.g. min 0 and max 100 give "0" and "100". A stray brace in the translation makes
            // Format throw.
            string sErrorMessage = string.Format(sOutOfRange, minValue, maxValue); 

            // parse string and determine if it is a valid double
            double validatedDouble;

            // The cast throws InvalidCastException if the bound value is not a string, while null
            // parses as false. TryParse uses the current thread culture, not cultureInfo, so "1,5"
            // vs "1.5" depends on the machine locale.
            if (double.TryParse((string)value, out validatedDouble) == false)
                // Incorrect format.  Provide error message.
                return new ValidationResult(false, sErrorMessage);

            // Both limits are inclusive. NaN passes this check because every comparison with NaN
            // is false.
            if (validatedDouble < minValue || validatedDouble > maxValue)
                // Value is out of range.  Provide error message.
                return new ValidationResult(false, sErrorMessage);

            // Value is good
            return new ValidationResult(true, null);
            }

        #endregion
        } 
    }
