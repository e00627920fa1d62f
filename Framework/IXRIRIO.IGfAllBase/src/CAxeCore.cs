using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// An axis that graphs, grids and scales share: its ranges are kept in the pure axis core, and
    /// each change raises axeChangedEvent so that everything bound to the axis draws again. The
    /// scale marks fall on steps of 1, 2 or 5 times a power of ten; on an axis of named steps
    /// (CPureFixedAxeCore) on multiples of its step width, labelled with the items.
    /// </summary>
    public partial class CAxeCore : IAxeCore
    {
        /// <summary>
        /// The number of scale marks the label precision is taken from.
        /// </summary>
        public const int DEFAULT_MARK_COUNT = 10;

        public CAxeCore()
            : this(new CPureAxeCore())
        {
        }

        public CAxeCore(CPureAxeCore a_pureAxeCore)
        {
            pureAxeCore = a_pureAxeCore;
        }

        public event EventHandler axeChangedEvent;

        public CPureAxeCore pureAxeCore { get; private set; }

        public string axeName
        {
            get { return pureAxeCore.axeName; }
            set { pureAxeCore.axeName = value; changed(); }
        }

        public string axeUnit
        {
            get { return pureAxeCore.axeUnit; }
            set { pureAxeCore.axeUnit = value; changed(); }
        }

        public double absoluteMin
        {
            get { return pureAxeCore.absoluteMin; }
            set { pureAxeCore.absoluteMin = value; changed(); }
        }

        public double absoluteRange
        {
            get { return pureAxeCore.absoluteRange; }
            set { pureAxeCore.absoluteRange = value; changed(); }
        }

        public double currentMin
        {
            get { return pureAxeCore.currentMin; }
            set { pureAxeCore.currentMin = value; changed(); }
        }

        public double currentRange
        {
            get { return pureAxeCore.currentRange; }
            set { pureAxeCore.currentRange = value; changed(); }
        }

        public double defaultMin
        {
            get { return pureAxeCore.defaultMin; }
            set { pureAxeCore.defaultMin = value; changed(); }
        }

        public double defaultRange
        {
            get { return pureAxeCore.defaultRange; }
            set { pureAxeCore.defaultRange = value; changed(); }
        }

        public double minimumRange
        {
            get { return pureAxeCore.minimumRange; }
            set { pureAxeCore.minimumRange = value; changed(); }
        }

        public double absoluteMax
        {
            get { return absoluteMin + absoluteRange; }
        }

        public double currentMax
        {
            get { return currentMin + currentRange; }
        }

        /// <summary>
        /// The smallest difference the scale labels of the current range show: a tenth of the
        /// scale step; e.g. range 110 has the step 10 and the precision 1.
        /// </summary>
        public double currentPrecition
        {
            get { return getScaleStep(DEFAULT_MARK_COUNT) / 10.0; }
        }

        /// <summary>
        /// A new axis with the ranges, name and unit of the given one.
        /// </summary>
        public static CAxeCore createFromIAxeCore(IAxeCore a_axeCore)
        {
            return new CAxeCore(new CPureAxeCore()
            {
                axeName = a_axeCore.axeName,
                axeUnit = a_axeCore.axeUnit,
                absoluteMin = a_axeCore.absoluteMin,
                absoluteRange = a_axeCore.absoluteRange,
                currentMin = a_axeCore.currentMin,
                currentRange = a_axeCore.currentRange,
                defaultMin = a_axeCore.defaultMin,
                defaultRange = a_axeCore.defaultRange,
                minimumRange = a_axeCore.minimumRange
            });
        }

        /// <summary>
        /// The distance of the scale marks so that the current range holds at most the given number
        /// of steps; 0 when the range is empty.
        /// </summary>
        public double getScaleStep(int a_nMaxMarks)
        {
            if (!(currentRange > 0.0) || double.IsInfinity(currentRange) || a_nMaxMarks < 1)
            {
                return 0.0;
            }
            double fRawStep = currentRange / a_nMaxMarks;
            double fPower = Math.Pow(10.0, Math.Floor(Math.Log10(fRawStep)));
            double fFactor = fRawStep / fPower;
            double fStep = (fFactor <= 1.0 ? 1.0 : fFactor <= 2.0 ? 2.0 : fFactor <= 5.0 ? 5.0 : 10.0) * fPower;
            CPureFixedAxeCore fixedAxeCore = pureAxeCore as CPureFixedAxeCore;
            if (fixedAxeCore != null && fixedAxeCore.stepWidth > 0.0)
            {
                fStep = Math.Ceiling(fStep / fixedAxeCore.stepWidth) * fixedAxeCore.stepWidth;
            }
            return fStep;
        }

        /// <summary>
        /// The values of the scale marks within the current range.
        /// </summary>
        public IList<double> getScaleValues(int a_nMaxMarks)
        {
            List<double> values = new List<double>();
            double fStep = getScaleStep(a_nMaxMarks);
            if (fStep <= 0.0)
            {
                return values;
            }
            for (double fValue = Math.Ceiling(currentMin / fStep) * fStep; fValue <= currentMax + fStep * 1e-9; fValue += fStep)
            {
                // rounding to the step keeps 0.30000000000000004 from showing up as a label
                values.Add(Math.Round(fValue / fStep) * fStep);
            }
            return values;
        }

        /// <summary>
        /// The label of a scale mark: with as many decimals as the scale step of the current range
        /// needs, or the item of an axis of named steps ("" between its items).
        /// </summary>
        public virtual string getScaleNumberString(double a_fValue)
        {
            CPureFixedAxeCore fixedAxeCore = pureAxeCore as CPureFixedAxeCore;
            if (fixedAxeCore != null)
            {
                double fIndex = Math.Round(a_fValue);
                bool bIsItem = Math.Abs(a_fValue - fIndex) < 1e-9 && fIndex >= 0 && fIndex < fixedAxeCore.items.Length;
                return bIsItem ? fixedAxeCore.items[(int)fIndex] : "";
            }
            int nDecimals = scaleLabelDecimals();
            return (absoluteScaleValues ? Math.Abs(a_fValue) : a_fValue).ToString("F" + nDecimals, CultureInfo.CurrentCulture);
        }

        private void changed()
        {
            axeChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
