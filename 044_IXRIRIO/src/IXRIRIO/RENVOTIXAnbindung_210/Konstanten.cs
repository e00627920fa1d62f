/*
 * Declares fixed integer limits, mostly maximum counts, as public compile-time constants in one
 * class.
 */
namespace IXRIRIO.RENVOTIXAnbindung_210
{
    /// <summary>
    /// Being const, these values are copied into callers at compile time, so changing one means
    /// rebuilding every assembly that uses it.
    /// </summary>
    public class Konstanten
    {
        #region KONSTANTEN
        public const int n = 20;
        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 24;              // TV4 24
        public const int cnMaxAnzZeitprogramme = 10;
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 10;
        public const int cnMaxAnzPAs = 10;
        public const int cnGroesseDTAbbild = 4096;
        #endregion KONSTANTEN
    }
}
