/*
 * Scales an analog output value between its stored raw form and the volt or percent value shown to
 * the user. Item 2 picks the mode, and for each mode the two methods are exact inverses of each
 * other.
 */
using System.Collections.Generic;
using System.Globalization;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6495_TV4;
public class CConvert
{
	public static string ConvertOperatingAOToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
	{
		string format = a_data[0].Value;
		string suffix = a_data[1].Value;
		int output = a_data[2].intValue;
		double raw = a_data[0].doubleValue;
		double result = 0.0;

		// in Volt
		if (output == 1 || output == 4)
		{
			// Modes 1 and 4 use this volt line, so raw 0.2 gives 0 and raw 1.0 gives 100; every
			// other mode is a plain percentage.
			result = 125.0 * raw - 25.0;
		}
		// in Percent
		else
		{
			result = raw * 100.0;
		}

		// The text of item 1 serves as the numeric format string and is applied with invariant
		// culture.
		return result.ToString(suffix, CultureInfo.InvariantCulture);
	}

	public static string ConvertOperatingAOToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
	{
		string format = a_data[0].Value;
		string suffix = a_data[1].Value;
		int output = a_data[2].intValue;
		double processed = a_data[0].doubleValue;
		double result = 0.0;

		// in Volt
		if (output == 1 || output == 4)
		{
			// Exact inverse of the volt formula: 100 gives (100 + 25) / 125 = 1.0.
			result = (processed + 25.0) / 125.0;
		}
		// in Percent
		else
		{
			result = processed / 100.0;
		}

		// The round-trip "r" format keeps enough digits for the stored raw value to parse back to
		// the same double.
		return result.ToString("r", NumberFormatInfo.InvariantInfo);
	}
}
