namespace IXRIRIO.IGfWPF
{
    public partial class CXAxe
    {
        private const double ARROW_SIZE = 4.0;
        private bool m_bIsArrowVisible;

        /// <summary>Draws an arrow at the end of the axis line.</summary>
        public bool isArrowVisible
        {
            get { return m_bIsArrowVisible; }
            set { m_bIsArrowVisible = value; InvalidateVisual(); }
        }
    }
}
