namespace IXRIRIO.RENVOTIXAnbindung_240
{
    /// <summary>
    /// Fixed limits shared across the tool; changing one alters what is exchanged with the device,
    /// so it must stay in step with the device.
    /// </summary>
    public class Konstanten
    {
        public const int n = 20;
        public const int cnMaxAnzPAParameter = 60;			// max. Anzahl der Regler-Parameter zur Kommunikation  
        public const int cnMaxAnzFBParameter = 30; 			// max. Anzahl der FB-Parameter zur Kommunikation.
        public const int cnMaxAnzFBs = 48;					// max. Anzahl der Regler (FBs); entspricht Anzeigebetrieb Fernbedienung
        public const int cnMaxAnzZeitprogramme = 10;			// max. Anzahl der Zeitprogramme
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 10;				// max. Anzahl der CO-Funktionen
        public const int cnMaxAnzPAs = 10;				// max. Anzahl der PA-Funktionen							

        /// <summary>
        /// Size of the device data image, kept as a constant here.
        /// </summary>
        public const int cnGroesseDTAbbild = 4096;

    }
}
