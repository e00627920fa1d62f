/*
 * An axis core whose number text is always shown as an offset from t. A value the base class
 * formats as "5" becomes "t + 5", and each of the four overrides only adds that prefix to the base
 * result.
 */
using IXRIRIO.IGfWPF;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CTPlusAxeCore : CAxeCore
    {
        public CTPlusAxeCore()
        {

        }
        /// <summary>
        /// Returns null for null input. When the inherited m_axeCoreDict already has an entry for
        /// the core, that entry is returned, and the as cast makes it null if the entry is not a
        /// CTPlusAxeCore. Otherwise a new wrapper is built around the given core.
        /// </summary>
        public static new CTPlusAxeCore createFromIAxeCore(IAxeCore a_AxeCore)
        {
            if (a_AxeCore == null)
            {
                return null;
            }
            if (m_axeCoreDict.ContainsKey(a_AxeCore))
            {
                return m_axeCoreDict[a_AxeCore] as CTPlusAxeCore;
            }
            else
            {
                return new CTPlusAxeCore(a_AxeCore);
            }
        }
        private CTPlusAxeCore(IAxeCore a_AxeCore)
            : base(a_AxeCore)
        {
        }
        public override string getNumberStringWithFormat(double a_fValue, string a_strFormat)
        {
            return "t + " + base.getNumberStringWithFormat(a_fValue, a_strFormat);
        }
        public override string getScaleNumberString(double a_fValue)
        {
            return "t + " + base.getScaleNumberString(a_fValue);
        }
        public override string getMarkNumberString(double a_fValue, double a_fScreenSize)
        {
            return "t + " + base.getMarkNumberString(a_fValue, a_fScreenSize);
        }
        public override string getMaxLengthNumberString(double a_fValue, int a_nMaxValues)
        {
            return "t + " + base.getMaxLengthNumberString(a_fValue, a_nMaxValues);
        }
    }
}
