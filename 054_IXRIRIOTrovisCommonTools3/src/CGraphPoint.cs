namespace IXRIRIO.TrovisCommonTools3
{
    /// <summary>
    /// This strcut represents a graph point with 2 coordinates.
    /// </summary>
    public struct CGraphPoint
    {
        public double X;

        public double Y;

        /// <summary>
        /// A point built with only X and Y is active. The default struct value (0/0) is inactive.
        /// </summary>
        public bool bActive;

        public override string ToString()
        {
            // The output is culture-dependent, e.g. 1,5/2 under a German culture.
            return X.ToString() + "/" + Y.ToString();
        }

        /// <summary>
        /// Consrtuctor
        /// </summary>
        /// <param name="a_X"></param>
        /// <param name="a_Y"></param>
        public CGraphPoint(double a_X, double a_Y)
        {
            X = a_X;
            Y = a_Y;
            bActive = true;
        }

        /// <summary>
        /// Consrtuctor
        /// </summary>
        /// <param name="a_X"></param>
        /// <param name="a_Y"></param>
        public CGraphPoint(double a_X, double a_Y, bool a_bActive)
        {
            X = a_X;
            Y = a_Y;
            bActive = a_bActive;
        }

        
    }
}
