using System;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// An x axis of named steps (the items of a CPureFixedAxeCore, such as a histogram's
    /// intervals); the screens showing one such axis share its core.
    /// </summary>
    public class CFixedXAxe : CXAxe
    {
        public CFixedXAxe(CPureFixedAxeCore a_pureAxeCore)
        {
            axeCore = CAxeCore.getSharedAxeCore(a_pureAxeCore);
        }

        /// <summary>
        /// When true an item names the range around its step (a bar), so each scale mark shows the
        /// item nearest to it; else only marks on a step show one.
        /// </summary>
        public bool rangeStrings { get; set; }

        public override string getScaleString(double a_fValue)
        {
            return base.getScaleString(rangeStrings ? Math.Round(a_fValue) : a_fValue);
        }
    }
}
