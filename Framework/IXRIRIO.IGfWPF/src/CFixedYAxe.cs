using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A y scale of named steps (the texts of a combo parameter): the value i is labelled items[i].
    /// </summary>
    public partial class CFixedYAxe : CYAxe
    {
        public CFixedYAxe(string[] a_strItems, double a_fStepWidth)
        {
            axeCore = new CAxeCore(new CPureFixedAxeCore(a_strItems, a_fStepWidth));
        }
    }
}
