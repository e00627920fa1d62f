namespace IXRIRIO.RENVOTIXAnbindung_260
{
    public class Konstanten
    {
        public const int n = 20;                // allgemeine Anzahl von Parametern
        public const int cnMaxAnzPAParameter = 60;   // maximale Anzahl der Parameter einer PA
        public const int cnMaxAnzFBParameter = 30;   // maximale Anzahl der Parameter einer FB
        public const int cnMaxAnzFBs = 48;   // maximale Anzahl der FBs
        public const int cnMaxAnzZeitprogramme = 10;   // maximale Anzahl der Zeitprogramme
        public const int cnMaxAnzHandbetriebItems = 50;   // maximale Anzahl der Handbetriebsparameter
        public const int cnMaxAnzCOs = 10;   // maximale Anzahl der Kommunikationsobjekte
        public const int cnMaxAnzPAs = 10;   // maximale Anzahl der Parameteranpassungsobjekte
        /// <summary>
        /// Size of the data-carrier image in bytes.
        /// </summary>
        public const int cnGroesseDTAbbild = 4096; // die max. Granelänge des Datenträgerabbilds
        public const int cnInputListSize = 14;    // die max. Granelänge der Digitaleingangskonfiguration
        public const int cnInUseSensorsSize  = 256;   // die max. Granelänge der BitListe ob Sensor in Benutzung sind
    }
}
