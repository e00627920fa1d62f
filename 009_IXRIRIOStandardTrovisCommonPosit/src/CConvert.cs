/*
 * Converts a unique ID between its packed integer form and a pipe-separated field form, reading
 * only the first item of a_data; an empty value maps to an empty string in both directions.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonPositioner
{
    public class CConvert
    {
        public static string convertUniqueIDHighToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            if(a_data[0].Value == "")
            {
                return "";
            }
            // The double is cast to long, dropping any fractional part before the fields are
            // masked out.
            long data = (long)a_data[0].doubleValue;
            // Fields are 3, 3, 2, 16 and 8 bits wide, high to low. For example 536871681 gives
            // "1|0|0|3|1, (536871681)".
            return ((data >> 29) & 7).ToString() + "|" + ((data >> 26) & 7).ToString() + "|" + ((data >> 24) & 3).ToString() + "|" + ((data >> 8) & 65535).ToString() + "|" + (data & 255).ToString() + ", (" + data.ToString() + ")";
        }
        public static string convertUniqueIDHighToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            if (a_data[0].Value == "")
            {
                return "";
            }
            // In the processed form, the trailing ", (n)" part lands in arr[5] and is ignored, so
            // only the five fields set the result.
            string[] arr = a_data[0].Value.Split('|', ',');
            long data =
                (long.Parse(arr[0])<<29)+
                (long.Parse(arr[1])<<26)+
                (long.Parse(arr[2])<<24)+
                (long.Parse(arr[3])<<8)+
                (long.Parse(arr[4]));
            return data.ToString();
        }
    }
}
