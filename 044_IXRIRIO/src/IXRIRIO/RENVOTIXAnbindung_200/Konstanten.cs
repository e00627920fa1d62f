namespace IXRIRIO.RENVOTIXAnbindung_200
{
    /// <summary>
    /// Every member is a const, so the C# compiler copies each value into the code that reads it. A
    /// changed limit only reaches other assemblies after they are rebuilt. The class carries no
    /// state, so creating an instance gives nothing.
    /// </summary>
    public class Konstanten
    {
        /// <summary>
        /// Unlike the limits below, this value has no stated purpose. Check every reader before
        /// changing it, since each one compiles 20 in.
        /// </summary>
        public const int n = 20;

        /// <summary>
        /// Maximalanzahl von PA-Parametern für die Applikationen
        /// in der Gerätefamilie 150x
        /// </summary>
        public const int cnMaxAnzPAParameter = 60;

        /// <summary>
        /// Maximalanzahl von FB-Parametern für die Applikationen
        /// in der Gerätefamilie 150x
        /// </summary>
        public const int cnMaxAnzFBParameter = 30;

        /// <summary>
        /// Maximalanzahl von FB-Blöcken für die Applikationen
        /// in der Gerätefamilie 150x
        /// </summary>
        public const int cnMaxAnzFBs = 24;

        /// <summary>
        /// Maximalanzahl von Zeitprogrammen für die Applikationen
        /// in der Gerätefamilie 1500
        /// </summary>
        public const int cnMaxAnzZeitprogramme = 10;

        /// <summary>
        /// Maximalanzahl von Handbetrieb-Items für die Applikationen
        /// in der Gerätefamilie 150x
        /// </summary>
        public const int cnMaxAnzHandbetriebItems = 50;

        /// <summary>
        /// Maximalanzahl von CO-Blöcken für die Applikationen
        /// in der Gerätefamilie 150x
        /// </summary>
        public const int cnMaxAnzCOs = 10;

        /// <summary>
        /// Maximalanzahl von PA-Blöcken für die Applikationen
        /// in der Gerätefamilie 150x
        /// </summary>
        public const int cnMaxAnzPAs = 10;

        /// <summary>
        /// Größe des AO-Lese/Schreibbereichs
        /// </summary>
        public const int cnGroesseDTAbbild = 4096;
    };
}
