namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A size in device-independent units, free of any GUI framework.
    /// </summary>
    public struct TSize
    {
        public TSize(double a_dWidth, double a_dHeight)
        {
            Width = a_dWidth;
            Height = a_dHeight;
        }

        public double Width { get; }
        public double Height { get; }
    }
}
