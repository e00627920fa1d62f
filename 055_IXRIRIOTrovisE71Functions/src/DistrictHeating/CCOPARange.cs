using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    public class CCOPARange
    {
        /// <summary>
        /// allgemeine Auswertung
        /// sortiert die Regeln zuerst nach den Anlagen aus
        /// input:
        ///         List:
        ///                 0 - Anlage (Item)
        ///                 1 - Regel  
        ///         Info:   allgemeine Information der Applikation
        /// </summary>
        /// <param name="a_List"></param>
        /// <param name="a_Info"></param>
        /// <returns></returns>
        public static string RegelwerkRange(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // The set of rules here must match CCOPADefaults5610.RegelwerkDefaultwert, or a
            // default can be produced for which no range exists.
            TRegel regel                                            = (TRegel)a_List[1].intValue;
            switch (regel)
            {
                case TRegel.HK1_PA1_01_Steigung_Vorlauf:
                    return Regel_HK1_PA1_01_Steigung_Vorlauf(a_List, a_Info);
                case TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur:
                    return Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(a_List, a_Info);
                default:
                    throw new Exception("Die Regel \"" + regel.ToString() + "\" existiert nicht!\nFehler in IXRIRIO.TrovisE71Functions.DistrictHeating.CCOPARange.RegelwerkRange()");
            }
        }
        /// <summary>
        /// Änderung der Default-Werte abängig von der Regel und der Anlage
        /// input:
        ///         List:
        ///                 0 - Anlage (Item)
        ///                 1 - Regel  
        ///                 2 - (Umschalter HK Intern/ Extern)
        ///                 3 - (Raumfühler Umschalter)
        ///                 4 - (Drehzahlregelung Umschlater)
        ///         Info:   allgemeine Information der Applikation
        ///         oben genannte Variablen sind eventuell nötig, in dekr .cs ist die Regel sowieso auch berücksichtigt 
        /// output:
        ///                 ist abhängig von den Regeln
        /// </summary>
        /// <param name="a_List"></param>
        /// <param name="a_Info"></param>
        /// <returns></returns>
        protected static string Regel_HK1_PA1_01_Steigung_Vorlauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            TAnlage5610 anlage                                      = (TAnlage5610)a_List[0].intValue;
            // Ranges are returned as "min..max" strings in the same units as the defaults in
            // CCOPADefaults5610. Example: a default of "900" lies within "50..1300".
            string resultValue                                      = "2..32";
            switch (anlage)
            {
                case TAnlage5610.Anlage_100:
                case TAnlage5610.Anlage_101:
                case TAnlage5610.Anlage_110:
                case TAnlage5610.Anlage_111:
                case TAnlage5610.Anlage_120:
                case TAnlage5610.Anlage_200:
                case TAnlage5610.Anlage_210:
                case TAnlage5610.Anlage_220:
                case TAnlage5610.Anlage_1100:
                case TAnlage5610.Anlage_1190:
                case TAnlage5610.Anlage_1191:
                    if (a_List[2].intValue == 0 && a_List[3].intValue == 1 && a_List[4].intValue == 1)
                    {
                        resultValue                                 = "2..10";
                    }
                    break;
            }
            return resultValue;
        }
        protected static string Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            TAnlage5610 anlage                                      = (TAnlage5610)a_List[0].intValue;
            string resultValue                                      = "50..1300";
            switch (anlage)
            {
                case TAnlage5610.Anlage_100:
                case TAnlage5610.Anlage_101:
                case TAnlage5610.Anlage_110:
                case TAnlage5610.Anlage_111:
                case TAnlage5610.Anlage_120:
                case TAnlage5610.Anlage_200:
                case TAnlage5610.Anlage_210:
                case TAnlage5610.Anlage_220:
                case TAnlage5610.Anlage_1100:
                case TAnlage5610.Anlage_1190:
                case TAnlage5610.Anlage_1191:
                    if (a_List[2].intValue == 1)
                    {
                        resultValue                                 = "50..500";
                    }
                    break;
            }
            return resultValue;
        }
    }
}
