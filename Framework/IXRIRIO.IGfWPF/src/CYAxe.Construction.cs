using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CYAxe
    {
        public CYAxe()
        {
        }

        /// <summary>A y axis showing the axis core.</summary>
        public CYAxe(CAxeCore a_axeCore)
        {
            axeCore = a_axeCore;
        }
    }
}
