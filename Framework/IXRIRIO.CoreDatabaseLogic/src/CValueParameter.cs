using System;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A numeric parameter (Type VALUE): raw limits Min and Max, Decimals, StepWidth. Without
    /// convert hooks the processed value is the raw value with that many decimals. A range hook
    /// may narrow the limits: it answers raw values, "min;max" or ranges such as "0..3;18".
    /// </summary>
    public class CValueParameter : CBaseParameter, IBaseValueParameter
    {
        private double m_dMinValue = double.MinValue;
        private double m_dMaxValue = double.MaxValue;
        private int m_nDecimalPlaces;

        public CValueParameter(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        protected internal override void load(CTurboDataTable a_table, int a_nRow)
        {
            base.load(a_table, a_nRow);
            m_dMinValue = CBaseDatabase.parseDouble(CBaseDatabase.getItem(a_table, "Min", a_nRow), double.MinValue);
            m_dMaxValue = CBaseDatabase.parseDouble(CBaseDatabase.getItem(a_table, "Max", a_nRow), double.MaxValue);
            m_nDecimalPlaces = CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "Decimals", a_nRow), 0);
            stepWidth = CBaseDatabase.parseDouble(CBaseDatabase.getItem(a_table, "StepWidth", a_nRow), Math.Pow(10, -m_nDecimalPlaces));
        }

        public override double minValue
        {
            get { return rangeLimits()?.Item1 ?? m_dMinValue; }
        }

        public override double maxValue
        {
            get { return rangeLimits()?.Item2 ?? m_dMaxValue; }
        }

        public override bool upperLimitFlag
        {
            get { return Value.Length > 0 && doubleValue > maxValue; }
        }

        public override bool lowerLimitFlag
        {
            get { return Value.Length > 0 && doubleValue < minValue; }
        }

        public double stepWidth { get; private set; }

        public int getDecimalPlaces()
        {
            return m_nDecimalPlaces;
        }

        /// <summary>
        /// The ANSI C format of the processed value: its decimal places ("%.2f" for 2).
        /// </summary>
        public string formatConversion
        {
            get { return "%." + m_nDecimalPlaces.ToString(CultureInfo.InvariantCulture) + "f"; }
        }

        /// <summary>
        /// The limits of the range hook's answer: items separated by ";", each a value or "a..b"
        /// ("0..3;18", "-5..105", "min;max"); the smallest and the largest value are the limits.
        /// Null without a hook or when an item is no number.
        /// </summary>
        private Tuple<double, double> rangeLimits()
        {
            if (rangeHook == null)
            {
                return null;
            }
            double dMin = double.MaxValue;
            double dMax = double.MinValue;
            foreach (string strItem in rangeString.Split(';'))
            {
                foreach (string strValue in strItem.Split(new[] { ".." }, StringSplitOptions.None))
                {
                    if (!double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue))
                    {
                        return null;
                    }
                    dMin = Math.Min(dMin, dValue);
                    dMax = Math.Max(dMax, dValue);
                }
            }
            return Tuple.Create(dMin, dMax);
        }

        /// <summary>
        /// The limits as processed values, "min ... max"; "" if the parameter has no limits.
        /// </summary>
        public string getProcessedRangeString()
        {
            return getProcessedRangeString(false);
        }

        public string getProcessedRangeString(bool a_bWithUnit)
        {
            double dMin = minValue;
            double dMax = maxValue;
            if (dMin == double.MinValue && dMax == double.MaxValue)
            {
                return "";
            }
            string strRange = getProcessedFromRaw(dMin.ToString("R", CultureInfo.InvariantCulture)).Value + " ... " + getProcessedFromRaw(dMax.ToString("R", CultureInfo.InvariantCulture)).Value;
            return a_bWithUnit && unit.Length > 0 ? strRange + " " + unit : strRange;
        }

        protected override double processedNumber(string a_strRaw)
        {
            return double.TryParse(a_strRaw, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue) ? dValue : double.NaN;
        }

        protected override string formatProcessed(string a_strRaw)
        {
            if (!double.TryParse(a_strRaw, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue))
            {
                return a_strRaw;
            }
            return dValue.ToString("F" + m_nDecimalPlaces, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A number within the limits, rounded to the decimal places; null otherwise.
        /// </summary>
        protected override string parseProcessed(string a_strProcessed)
        {
            if (!double.TryParse(a_strProcessed, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue))
            {
                return null;
            }
            dValue = Math.Round(dValue, m_nDecimalPlaces);
            if (dValue < minValue || dValue > maxValue)
            {
                return null;
            }
            return dValue.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
