using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using System.Windows;

namespace IXRIRIO.RENVOTIXAnbindung_302
{
	/// <summary>
	/// Fixed size limits for the controller's configuration data exchange. The values are
	/// compile-time constants, so every use is baked into the referencing assembly, and a change
	/// only takes effect after all dependent assemblies are rebuilt.
	/// </summary>
	public class Konstanten
	{
		/// <summary>
		/// Carries no comment of its own, unlike the other limits here. Use it under this name as
		/// it stands.
		/// </summary>
		public const int n = 20;
		// Max Anzahl PA-Parameter
		public const int cnMaxAnzPAParameter = 60;
		// Maximale Anzahl Parameter im FB
		public const int cnMaxAnzFBParameter = 30;
		// max. Anzahl FBs
		public const int cnMaxAnzFBs = 48;
		// max. Anz Zeitprogramme
		public const int cnMaxAnzZeitprogramme = 10;
		// max. Anzahl Handbetriebsitems
		public const int cnMaxAnzHandbetriebItems = 50;
		// max. Konversionsobjekte
		public const int cnMaxAnzCOs = 10;
		// Max PAs
		public const int cnMaxAnzPAs = 10;
		// Größe Datenappbild
		public const int cnGroesseDTAbbild = 4096;
		// max. Anz. Eingaenge
		public const int cnInputListSize = 14;
		// max. Anz. Sensoren
		public const int cnInUseSensorsSize = 256;
	}
}
