using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    public class CCOPADefaults5610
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
        public static string RegelwerkDefaultwert(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // Item 1 selects the rule, and any rule not handled below throws.
            // CCOPARange.RegelwerkRange dispatches on the same rules and must stay in step with
            // this.
            TRegel regel                                        = (TRegel)a_List[1].intValue;
            switch (regel)
            {
                case TRegel.HK1_PA1_01_Steigung_Vorlauf:
                    return Regel_HK1_PA1_01_Steigung_Vorlauf(a_List, a_Info); 
                case TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur:
                    return Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(a_List, a_Info);
                default:
                    throw new Exception("Die Regel \"" + regel.ToString() + "\" existiert nicht!\nFehler in IXRIRIO.TrovisE71Functions.DistrictHeating.CCOPADefaults5610.RegelwerkDefaultwerte()");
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
            // The slope default is "14". It changes to "10" only for the listed plant types with
            // item 2 == 0, item 3 == 1 and item 4 == 1. The same condition narrows the range in
            // CCOPARange to "2..10".
            string defaultWert                                      = "14";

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
                    // Items 2..4 are read only for the listed plant types, so other types may pass
                    // a list of just two items.
                    if (a_List[2].intValue == 0 && a_List[3].intValue == 1 && a_List[4].intValue == 1)
                    {
                        defaultWert                                 = "10";
                    }
                    break;
                default:
                    break;
            }
            return defaultWert;
        }
        protected static string Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            TAnlage5610 anlage                                      = (TAnlage5610)a_List[0].intValue;
            // The default "900" becomes "500" for the listed plant types when item 2 == 1. This
            // matches the range change from "50..1300" to "50..500" in CCOPARange.
            string defaultWert                                      = "900";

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
                        defaultWert                                 = "500";
                    }
                    break;
            }
            return defaultWert;
        }
        /// <summary>
        /// Setzen abhängig von HK Intern / Extern nur auf Sichtbar wenn gewünscht
        /// input:
        ///         list   - Item (HKzaehlerintern, SichtbareWerte, EditSetALLE, EditSetAllAkGesperrt, EditSet464x, EditSetAkVFBLEF)
        ///         Items:  - (HKzaehlerintern) Treeitem der Auswertung
        ///                 - (SichtbareWerte)Notwendig, wenn Aktivator Sichtbar, damit die richtigen Werte Sichtbar geschaltet werden
        ///                 - (EditSetALLE)H:26.2.1120|param|args0:800|
        ///                   EditSetAllAkGesperrt - Sichtbar, wenn eine R2Y aktiv ist 
        ///                   EditSet464x          -Anlagen: 464X, sichtbar wenn R-VK aktiv
        ///                   EditSetAkVFBLEF      - wenn R-NE bei 464x aktiv ist
        ///          Info  - Allgemeine Information 
        ///                  - (list[0].Value) Namensgebung, wenn die Bool-Wert 1 (TRUE) ergibt, wird die Sichtbarkeit gesetzt
        ///                  - (list[1].intValue) wieviel Elemente danach auf Sichtbar gesetzt werden
        ///                  - TTreeItemFlags.EditWhenDesign (16) wird gesetzt bzw. zurückgesetzt, die übrigen Flags bleiben erhalten
        /// output:
        ///         gibt TRUE zurück, immer, denn die Berechnung war erfolgreich.
        /// </summary>
        /// <param name="a_List"></param>
        /// <param name="a_Info"></param>
        /// <returns></returns>
        public static bool SetzeSichtbarTree(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // Item 1 gives how many items follow from index 2, so the list must hold at least
            // count + 2 items. Zero or a negative count changes nothing.
            int anzahl                  = a_List[1].intValue;
            for (int i = 2; i < anzahl + 2; i++)
            {
                // The comparison ignores case, so "True" and "TRUE" both set the flag. Any other
                // text clears it. Only EditWhenDesign is changed, and all other flags keep their
                // values.
                if (a_List[0].Value.ToUpper() == "TRUE")
                {
                    a_List[i].treeItemFlags = a_List[i].treeItemFlags | TTreeItemFlags.EditWhenDesign;
                }
                else
                {
                    a_List[i].treeItemFlags = a_List[i].treeItemFlags & ~TTreeItemFlags.EditWhenDesign;

                }

            }
            return true;
        }
        /// <summary>
        /// Errechnet einen logischen Ausdruck "<",">","!=","~","||","&&" und gibt das Ergebnis als String("False" oder "True") zurück
        /// input:
        ///         List:
        ///                 0 - Wert
        ///                 1 - Operator
        ///                 2 - Wert
        /// output:
        ///                 "False" falsch
        ///                 "True" richtig
        /// </summary>
        /// <param name="a_List"></param>
        /// <param name="a_Info"></param>
        /// <returns></returns>
        public static string BerechneLogischenAusdruck(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            bool erg                                                = false;
            // Both forms are read up front. "<", ">", "!=" and "~" compare the integer values, and
            // "~" means equality. "||" and "&&" use the parsed booleans.
            int wert1                                               = a_List[0].intValue;
            int wert2                                               = a_List[2].intValue;

            bool bwert1                                             = false;
            bool bwert2                                             = false;

            // A value that does not parse as a boolean counts as false for "||" and "&&". Example:
            // "1" || "true" gives true, and "1" && "true" gives false.
            if (!bool.TryParse(a_List[0].Value, out bwert1))
            {
                bwert1                                              = false;
            }

            if (!bool.TryParse(a_List[2].Value, out bwert2))
            {
                bwert2                                              = false ;
            }

            switch (a_List[1].Value)
            {
                case "<":
                    erg                                             = wert1 < wert2;
                    break;
                case ">":
                    erg                                             = wert1 > wert2;
                    break;
                case "!=":
                    erg                                             = wert1 != wert2;
                    break;
                case "~":
                    erg                                             = wert1 == wert2;
                    break;
                case "||":
                    erg                                             = bwert1 || bwert2;
                    break;
                case "&&":
                    erg                                             = bwert1 && bwert2;
                    break;
                default:
                    throw new Exception("IXRIRIO.TROVISE71Functions.DistrictHeating.COPADefaults5610.Verknuepfung");
            }
            // bool.ToString gives "True" or "False", with a capital first letter.
            return erg.ToString();
        }

    }
}
