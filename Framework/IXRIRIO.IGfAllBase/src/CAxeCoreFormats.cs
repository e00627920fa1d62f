using System;
using System.Globalization;

namespace IXRIRIO.IGfAllBase
{
    public partial class CAxeCore
    {
        private bool m_bAbsoluteScaleValues;

        /// <summary>
        /// The scale labels show the amounts of the values, without their signs (an axis
        /// symmetric about zero, as of a QR view).
        /// </summary>
        public bool absoluteScaleValues
        {
            get { return m_bAbsoluteScaleValues; }
            set { m_bAbsoluteScaleValues = value; changed(); }
        }

        /// <summary>
        /// The value in a .NET number format (e.g. "0.00"), culture invariant; with the label
        /// precision of the scale when no format is given.
        /// </summary>
        public string getFixedFormatNumber(double a_fValue, string a_strFormat)
        {
            if (string.IsNullOrEmpty(a_strFormat))
            {
                a_strFormat = "F" + scaleLabelDecimals().ToString(CultureInfo.InvariantCulture);
            }
            return a_fValue.ToString(a_strFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The decimals the scale step of the current range needs.
        /// </summary>
        private int scaleLabelDecimals()
        {
            double fStep = getScaleStep(DEFAULT_MARK_COUNT);
            return fStep > 0.0 ? Math.Max(0, (int)-Math.Floor(Math.Log10(fStep) + 1e-9)) : 0;
        }
    }
}
