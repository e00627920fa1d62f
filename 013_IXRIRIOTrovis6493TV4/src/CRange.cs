/*
 * Works out the valid value range, as text, for one analog input of the device. It uses the first
 * two items of a_data (the input number and the monitoring setting) and asks the shared
 * CStaticControler whether that input is monitored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6493_TV4
{
    public enum AnalogInputID
    {
        AIID_AI1 = 1,
        AIID_AI2
    }

    public enum SignalMonitoring
    {
        SM_NONE,
        SM_IN1,
        SM_IN2,
        SM_IN1_IN2
    }

    public enum AssignementXWE
    {
        AXWE_X_IN1_WE_IN2,
        AXWE_X_IN2_WE_IN1
    }

    /// <summary>
    /// This class calculates the range of valid values for the analogInputs from Trovis 6493-4 device
    /// </summary>
    public class CRange
    {

        public static string RangeAnalogInput(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            // Item 0 is cast to AnalogInputID (1 or 2) and item 1 to SignalMonitoring, both from
            // intValue.
            AnalogInputID analogInputId = (AnalogInputID)a_data[nOffset].intValue;
            nOffset++;
            SignalMonitoring signalMonitoring = (SignalMonitoring)a_data[nOffset].intValue;
            nOffset++;

            // A monitored input gets the fixed text -5..105. Any other input gets the full float
            // range, written with the round-trip "r" format and invariant culture so the text does
            // not depend on the machine locale.
            if (CStaticControler.getInstance().isSignalMonitoring(analogInputId, signalMonitoring))
            {
                return "-5..105";
            }
            else
            {
                return Single.MinValue.ToString("r", CultureInfo.InvariantCulture) + ".." + Single.MaxValue.ToString("r", CultureInfo.InvariantCulture);
            }
        }
    }
}
