namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Factors of the flow and pressure formulas.
    /// </summary>
    internal static class CFactor
    {
        /// <summary> Standard gravity in m/s². </summary>
        internal const double g = 9.80665;

        /// <summary> Hecto: 100. </summary>
        internal const double Hect = 100.0;
    }
}
