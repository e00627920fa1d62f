using System;

namespace IXRIRIO.RENVOTIXAnbindung_305
{
	/// <summary>
	/// All values are compile-time constants, so C# copies them into every assembly that uses them;
	/// after changing one, every referencing assembly must be rebuilt or it keeps the old value.
	/// </summary>
	public class Konstanten
	{
		public const int n = 20; // einige der nachfolgenden Konstanten enthalten "n" als Platzhalter
								   // in dieser Version kann der Wert von n erhöht werden

		public const int cnMaxAnzPAParameter	= 60; // maximale Anzahl von PA-Parametern

		public const int cnMaxAnzFBParameter	= 30; // maximale Anzahl von FB-Parametern
		public const int cnMaxAnzFBs			= 48; // maximale Anzahl von FBs

		public const int cnMaxAnzZeitprogramme	= 10; // maximale Anzahl von Zeitprogrammen

		public const int cnMaxAnzHandbetriebItems = 50; // maximale Anzahl von Handbetriebs-Aufträgen

		public const int cnMaxAnzCOs			= 10; // maximale Anzahl von Client-Objekte
		public const int cnMaxAnzPAs			= 10; // maximale Anzahl von Prozessabbild-Objekten

        /// <summary>
        /// Being const, this size can also serve as an array length or case label.
        /// </summary>
        public const int cnGroesseDTAbbild      = 4096;   // Grösse des Datenaustauschabbildes

        public const int cnInputListSize        = 17;     // Anzahl der RENVOTIX-Eingänge
        public const int cnInUseSensorsSize     = 256;    // Anzahl der maximal darstellbaren Sensoren
    }
}
