using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.IGfAllBase
{
    public partial class CAxeCore
    {
        /// <summary>
        /// The screen axis cores made for the axes of data cores (see the constructor with an
        /// IAxeCore), so that screens showing one axis share its core.
        /// </summary>
        protected static readonly Dictionary<IAxeCore, CAxeCore> m_axeCoreDict = new Dictionary<IAxeCore, CAxeCore>();

        /// <summary>
        /// A screen axis core for the axis: it works on the axis itself when that is a data core's
        /// axis (CPureAxeCore), else on a copy of its ranges; it is kept in m_axeCoreDict.
        /// </summary>
        protected CAxeCore(IAxeCore a_axeCore)
            : this(a_axeCore as CPureAxeCore ?? createFromIAxeCore(a_axeCore).pureAxeCore)
        {
            lock (m_axeCoreDict)
            {
                m_axeCoreDict[a_axeCore] = this;
            }
        }

        /// <summary>
        /// The screen axis core of the axis that screens share (made once, see the constructor with
        /// an IAxeCore).
        /// </summary>
        public static CAxeCore getSharedAxeCore(IAxeCore a_axeCore)
        {
            if (a_axeCore == null)
            {
                return null;
            }
            lock (m_axeCoreDict)
            {
                CAxeCore axeCore;
                if (m_axeCoreDict.TryGetValue(a_axeCore, out axeCore))
                {
                    return axeCore;
                }
            }
            return a_axeCore as CAxeCore ?? new CAxeCore(a_axeCore);
        }

        /// <summary>The axis runs against the screen's direction (see CPureAxeCore).</summary>
        public bool inverseScreenDirection
        {
            get { return pureAxeCore.inverseScreenDirection; }
            set { pureAxeCore.inverseScreenDirection = value; changed(); }
        }

        /// <summary>The value in the given .NET number format (the scale label's form when there is none).</summary>
        public virtual string getNumberStringWithFormat(double a_fValue, string a_strFormat)
        {
            return String.IsNullOrEmpty(a_strFormat) ? getScaleNumberString(a_fValue) : a_fValue.ToString(a_strFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The label of a marker at the value on an axis of the given length in screen units:
        /// with the decimals that tell one screen unit from the next.
        /// </summary>
        public virtual string getMarkNumberString(double a_fValue, double a_fScreenSize)
        {
            double fResolution = a_fScreenSize > 0.0 ? currentRange / a_fScreenSize : 0.0;
            return a_fValue.ToString("F" + decimalsFor(fResolution), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The value with the decimals of a scale of at most a_nMaxValues marks: the widest label
        /// such a scale shows (for the room its labels need).
        /// </summary>
        public virtual string getMaxLengthNumberString(double a_fValue, int a_nMaxValues)
        {
            return a_fValue.ToString("F" + decimalsFor(getScaleStep(a_nMaxValues)), CultureInfo.CurrentCulture);
        }

        private static int decimalsFor(double a_fStep)
        {
            return a_fStep > 0.0 ? Math.Max(0, (int)-Math.Floor(Math.Log10(a_fStep) + 1e-9)) : 0;
        }
    }
}
