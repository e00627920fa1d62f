namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// An axis of named steps (the texts of a combo parameter): the value i stands for items[i].
    /// </summary>
    public class CPureFixedAxeCore : CPureAxeCore
    {
        public CPureFixedAxeCore(string[] a_strItems)
            : this(a_strItems, 1.0)
        {
        }

        public CPureFixedAxeCore(string[] a_strItems, double a_fStepWidth)
        {
            items = a_strItems;
            stepWidth = a_fStepWidth;
        }

        public string[] items { get; private set; }

        /// <summary>
        /// The distance of two scale marks; one mark for each item with 1.
        /// </summary>
        public double stepWidth { get; private set; }
    }
}
