/*
 * Compile-time integer limits and sizes; const values are copied into the code that uses them, so
 * every assembly referring to one must be rebuilt after it changes.
 */
namespace IXRIRIO.RENVOTIXAnbindung_308
{
  public class Konstanten
  {
    //Anzahl Funktionsbausteine
    public const int n = 20;
    public const int cnMaxAnzPAParameter = 60;
    public const int cnMaxAnzFBParameter = 30;
    public const int cnMaxAnzFBs = 48;
    public const int cnMaxAnzZeitprogramme = 10;
    public const int cnMaxAnzHandbetriebItems = 50;
    /// <summary>
    /// Same value as cnMaxAnzPAs but a separate constant, so changing one leaves the other
    /// unchanged.
    /// </summary>
    public const int cnMaxAnzCOs = 13;
    public const int cnMaxAnzPAs = 13;
    public const int cnGroesseDTAbbild = 8192;
    public const int cnInputListSize = 17;                  //17 ist die maximale Zahl vorhandener Regelkreissollwerte
    public const int cnInUseSensorsSize = 256;
  }
}
