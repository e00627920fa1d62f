using System.Xml.XPath;
using System.Security.Cryptography;

namespace IXRIRIO.RENVOTIXAnbindung_301
{
    /// <summary>
    /// Central compile-time limits; as const fields their values are copied into callers at build
    /// time, so changing one requires rebuilding every project that references it.
    /// </summary>
    public class Konstanten
   {
       //Constant Variable -->Because der RENVOTIX Value ueber den n gibt immer eins mehr
       //Definition:  Zone 0 sind die normal Zonen (d.h. 20 bei Device mit 20 Zonen, oder 99 bei einem Device mit 99 Zonen
       //             Zone 1 ist die Block Zone'
       public const int  n = 20; 

       public const int cnMaxAnzPAParameter = 60; 
       public const int cnMaxAnzFBParameter = 30;
       public const int cnMaxAnzFBs = 48;
       public const int cnMaxAnzZeitprogramme = 10;
       public const int cnMaxAnzHandbetriebItems = 50;
       
       //=== 3500 Groessen =======================================
       public const int cnMaxAnzCOs = 13;
       /// <summary>
       /// Listed beside cnMaxAnzCOs under the 3500 sizes; both allow 13 entries.
       /// </summary>
       public const int cnMaxAnzPAs = 13;

       //Größter Datentransferbereich
       public const int cnGroesseDTAbbild = 8192;

       //Groessen und Indizes der Listen=========================
       public const int cnInputListSize = 14;                                 //ListSize vor 3500: 14
       /// <summary>
       /// Separate from cnInputListSize, so the in-use sensor list can hold 256 entries while the
       /// input list holds 14.
       /// </summary>
       public const int cnInUseSensorsSize = 256;

    }
}
