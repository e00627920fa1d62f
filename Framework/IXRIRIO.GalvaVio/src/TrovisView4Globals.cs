namespace TrovisDllGemeinsameKlassen.Globals
{
    /// <summary>
    /// Settings of the device modules that the interlock evaluation compares with.
    /// </summary>
    public static class TrovisView4Globals
    {
        /// <summary>
        /// The algorithm blocks of the controller level CO4 whose tree holds more parameters than
        /// the block's visibility table: the block numbers (e1_, e3_), the number of parameters the
        /// table then shows, and the number of algorithm parameters in use (e9_). The prefix of
        /// each name is its value.
        /// </summary>
        public enum enErlaubteEinstellungenCO4ReglerAlgorithmus
        {
            e1_REGLERALGORITHMEN = 1,
            e1_AnzahlAngezeigteFBAlgorithmenParameter = 1,
            e3_REGLERALGORITHMEN3 = 3,
            e3_AnzahlAngezeigteFBAlgorithmenParameter3 = 3,
            e9_AnzahlAngezeigteVerwendeteAlgorithmenParameter = 9
        }
    }
}
