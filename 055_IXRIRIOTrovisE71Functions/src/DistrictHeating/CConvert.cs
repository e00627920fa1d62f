/*
 * Turns raw tree-item values from the device into display text: a bit string into date texts via
 * CTimeProgram, a dotted special-use record into a date and time range, and a packed integer into
 * hours and minutes. Each converter reads its inputs by position from a list of tree items. The
 * raw-direction counterparts throw NotSupportedException, so only device-to-display conversion is
 * provided.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisE71Functions;
using System.Windows;
using System.Globalization;


namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    public class CConvert
    {

        #region BitArray Search

        public static string convertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Exactly one item is expected; anything else gives "-/-", while the all-zero control
            // string gives "---".
            if (a_data == null || a_data.Count != 1)
            {
                return "-/-";
            }
            string                                      control     = a_data[0].Value;
            if (control == "000000000000000000000000")
            {
                return "---";
            }

            // konvertieren "000000000100000000000011" in einzelne Daten ("02.10","28.03")
            IList<bool?>                                bits        = CTimeProgram.convertHexStringToBoolList(control);
            IList<string>                               pierces     = CTimeProgram.convertBoolListToDisplayStringList(bits);

            string                                      resultValue = string.Empty;

            // auch wenn ein Element vorhanden ist, hier die Bedingung nehmen, denn die Behandlung von länge 1 ist komisch
            if (pierces == null || pierces.Count == 0)
            {
                return string.Empty;
            }

            // zusammenfügen zu einem String
            foreach (string s in pierces)
            {
                // Joins the pieces with "; ", so "02.10" and "28.03" become "02.10; 28.03".
                if (resultValue != string.Empty)
                {
                    resultValue += "; ";
                }

                resultValue += s;
            }
            return resultValue;
        }


        public static string convertBitArrayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            throw new NotSupportedException();
        }


        public static string convertSpecialUseTimeStringToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Needs four items: the dotted record, then three alternative texts chosen by the
            // record's seventh field.
            if (a_data == null || a_data.Count != 4)
            {
                return "---";
            }

            // die Datumsangabe in den einzelnen Array-Plätzen
            string[] dates = a_data[0].Value.Split(new char[] { '.' });

            // die Uhrzeiten von Start und Ende
            string zeitStart = CTimeProgram.createTimeString(int.Parse(dates[2]));
            // dates[2] and dates[5] are parsed before the switch, so a record with fewer than
            // seven fields or non-numeric times throws even when the selector would return "---".
            string zeitEnde = CTimeProgram.createTimeString(int.Parse(dates[5]));

            string temp = string.Empty;
            // Selector "0", "1" or "2" picks a_data[1], [2] or [3]; "100" gives "---"; any other
            // value gives null.
            switch (dates[6])
            {
                case "0":
                    temp = a_data[1].Value;
                    break;

                case "1":
                    temp = a_data[2].Value;
                    break;

                case "2":
                    temp = a_data[3].Value;
                    break;
                // no need to command
                case "100":
                    return "---";

                default:
                    return null; ;

            }

            string format = "{0:00}.{1:00}. " + zeitStart + " - {2:00}.{3:00}. " + zeitEnde + " (" + temp + ")";
            // Example: "15.03.480.20.04.1020.1" prints "03.15. ", the start time, " - 04.20. ",
            // the end time and a_data[2]'s text in brackets, because dates[1] comes before
            // dates[0].
            return string.Format(format, dates[1], dates[0], dates[4], dates[3]);
        }

        public static string convertSpecialUseTimeStringToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            throw new NotSupportedException();
        }

        // zusatzberechnung für doppel konvertierung
        public static string convertSpecialUseTimeString(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            return null;
        }

        // Time
        public static string konvertiereZeitOderDatumToProcessed(IList<ITreeItem> a_Daten, IApplicationInfo a_ApplicationInfo)
        {
            // The high byte holds hours and the low byte minutes: 0x0A05 (2565) gives 10 and 5,
            // shown as "10:05" when the separator is ":".
            int                                         zeit        = a_Daten[0].intValue;
            string                                      trennzeichen = a_Daten[1].Value.ToString(CultureInfo.InvariantCulture);

            // auseinander teilen in Stunden und Minuten
            int                                         stunden     = (zeit >> 8);
            // Only the low 8 bits are kept, so minutes range 0 to 255.
            int                                         minuten     = zeit & 0xff;

            string                                      sstunden    = stunden.ToString(CultureInfo.InvariantCulture);
            string                                      sminuten    = minuten.ToString(CultureInfo.InvariantCulture);

            // zweistellig machen wenn weniger als 10
            sstunden                = sstunden.PadLeft(2, '0');
            sminuten                = sminuten.PadLeft(2, '0');

            string                                      uhrzeit     = sstunden + trennzeichen + sminuten;


            return uhrzeit;
        }

        public static string konvertiereZeitOderDatumToRaw(IList<ITreeItem> a_Daten, IApplicationInfo a_ApplicationInfo)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
