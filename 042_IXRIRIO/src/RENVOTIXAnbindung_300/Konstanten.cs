namespace IXRIRIO.RENVOTIXAnbindung_300
{
    /// <summary>
    /// All values are compile-time constants, so C# copies them into every assembly that reads
    /// them; after changing one, rebuild each dependent assembly or it keeps the old value.
    /// </summary>
    public class Konstanten
    {
        ///-----------------------------------------------------------------------------
        /// <summary>
        ///     Anzahl der Blockgroessen</summary>
        ///-----------------------------------------------------------------------------
        public const int n = 20; // Anzahl der Blockgroessen
        
        public const int cnMaxAnzPAParameter = 60; //Maximale Anzahl Prozessanalyse Parameter

        public const int cnMaxAnzFBParameter = 30; //Maximale Anzahl Funktionsbausteinparameter
        
        /// <summary>
        /// Upper bound on function blocks; each block can have up to cnMaxAnzFBParameter
        /// parameters, so a full table holds 48 * 30 = 1440 entries.
        /// </summary>
        public const int cnMaxAnzFBs = 48; //Anzahl an maximalen Funktionsbausteinen im Regler
        
        /// <summary>
        /// Time programs, manual-mode items, outputs and analyses are fixed maxima, not counts read
        /// from the device.
        /// </summary>
        public const int cnMaxAnzZeitprogramme = 10; //spätestens ab TROVIS 5573-7
        
        public const int cnMaxAnzHandbetriebItems = 50; //spätestens ab TROVIS 5573-7

        public const int cnMaxAnzCOs = 10; //spätestens ab TROVIS 5573-7

        public const int cnMaxAnzPAs = 10; //spätestens ab TROVIS 5573-7

        ///-----------------------------------------------------------------------------
        /// <summary>
        ///     Groesse des DT-Abbilds</summary>
        ///-----------------------------------------------------------------------------
        public const int cnGroesseDTAbbild = 4096;

        ///-----------------------------------------------------------------------------
        /// <summary>
        ///     Anzahl der Eintraege in 'm_caProzessTags'</summary>
        ///-----------------------------------------------------------------------------
        public const int cnInputListSize = 14;

        ///-----------------------------------------------------------------------------
        /// <summary>
        ///     Number of the elements in "m_caSensorVariablen"</summary>
        ///-----------------------------------------------------------------------------
        public const int cnInUseSensorsSize = 256;
    }
}
