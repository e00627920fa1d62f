using System;
using System.Globalization;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// An x scale of seconds, labelled as time spans: "hh:mm:ss", with the days before ("d.") from
    /// one day on and the milliseconds after (".fff") while the marks are less than a second apart;
    /// e.g. 3725.5 s is "01:02:05.500".
    /// </summary>
    public class CTimeXAxe : CXAxe
    {
        public override string getScaleString(double a_fValue)
        {
            TimeSpan time = TimeSpan.FromSeconds(Math.Abs(a_fValue));
            string strText = time.ToString(time.Days > 0 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss", CultureInfo.InvariantCulture);
            if (axeCore.getScaleStep(getMarkCount(ActualWidth)) < 1.0)
            {
                strText += time.ToString(@"\.fff", CultureInfo.InvariantCulture);
            }
            return a_fValue < 0.0 ? "-" + strText : strText;
        }
    }
}
