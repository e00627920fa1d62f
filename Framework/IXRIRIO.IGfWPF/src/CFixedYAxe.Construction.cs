using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CFixedYAxe
    {
        /// <summary>A y axis of named steps showing the axis core (of a CPureFixedAxeCore).</summary>
        public CFixedYAxe(CAxeCore a_axeCore)
            : base(a_axeCore)
        {
        }
    }
}
