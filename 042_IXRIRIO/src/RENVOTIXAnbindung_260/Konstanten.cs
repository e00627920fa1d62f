/*
 * Holds fixed integer limits and sizes as public compile-time constants; callers in other
 * assemblies get these values baked in at build time, so changing one requires rebuilding them.
 */
namespace IXRIRIO.RENVOTIXAnbindung_260;

public class Konstanten
{
    public const int n = 20;
    public const int cnMaxAnzPAParameter = 60;
    public const int cnMaxAnzFBParameter = 30;
    public const int cnMaxAnzFBs = 48;
    public const int cnMaxAnzZeitprogramme = 10;
    public const int cnMaxAnzHandbetriebItems = 50;
    public const int cnMaxAnzCOs = 10;
    public const int cnMaxAnzPAs = 10;
    public const int cnGroesseDTAbbild = 4096;
    public const int cnInputListSize = 14;
    public const int cnInUseSensorsSize = 256;
}
