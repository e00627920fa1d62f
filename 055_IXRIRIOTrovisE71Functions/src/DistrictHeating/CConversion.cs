using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    public class CConversion
    {
        /// <summary>
        /// Limitiert den Wert PSV.2 auf 100%, falls der Wert RV.0 nur auf 0-100% eingeschränkt werden kann
        /// Damit ist für den Anlagentyp 5610 der Wertebereich auf jeden Fall korrekt
        /// Was mit der Konversion gemeint ist wird hier erläutert:
        /// SV.1: Min-'Vorlauftemperatur berechnet'=30 Display=30Format - Symbol=°C
        /// SV.2: Max-'Vorlauftemperatur berechnet'=100 Display=100Format - Symbol=°C
        /// SV.3: Min-'Vorlauftemperatur extern'=20 Display=20Format - Symbol=°C
        /// SV.4: Max-'Vorlauftemperatur extern'=120 Display=120Format - Symbol=°C
        /// PSV.2: Max-'Vorlauftemperatur'=98 Display=98Format - Symbol=°C
        /// RW.0: Vorlaufrichtwert=70 Display=0% ... 100% - Symbol=
        /// Der Wert PSV.2 (grün) liegt außerhalb des zulässigen Bereichs der Slider des Reglers in IXRIRIO
        /// Deshalb wird, wenn die Berechnung von PSV.2 Außerhalb des Bereich schnäppt, SV.3 berechnet und als Default TV genommen
        /// Was eigentlich "richtig" wäre: Wie im Anhang gezeigt, stellt TROVIT diese Limitierung um - in IXRIRIO wäre möglich
        /// die Limits des Schiebereglers so einzustellen, dass RV (0-100%) übernommen werden kann. Dann ist jedoch immer noch nicht
        /// die Limitierung von PSV.2 geklärt
        /// 
        /// input:
        ///         Liste der Treeitems
        ///         vom Treeitem Index 0=Wert, 1=PSV.2, 2=SV.3, 3=SV.4
        /// output:
        ///         Die Treeitems SV.3 und SV.4 werden auf 100 gesetzt, falls Wert=110, PSV.2=100 und SV.4=1120 ist
        /// </summary>
        /// <param name="a_List">Liste der Treeitems</param>
        /// <param name="a_Info">Applicationinfo</param>
        /// <returns></returns>
        public static bool Conversion5610(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // a_List needs at least four items. Items 0 and 1 are compared as strings, so "110.0"
            // or " 110" do not match. Item 3 is compared as an integer.
            if (a_List[0].Value == "110" && a_List[1].Value == "100" && a_List[3].intValue == 1120)
            {
                a_List[3].intValue  = 100;
                a_List[2].intValue  = 100;
            }
            // Always returns true, whether or not the values were changed.
            return true;
        }
    }
}
