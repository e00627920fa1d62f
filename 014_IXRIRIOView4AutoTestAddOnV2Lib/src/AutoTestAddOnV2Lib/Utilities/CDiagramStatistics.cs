namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Statistics over the first a_nSize values of a diagram's data (the values of a test report,
/// histogram or course as the tree holds them). No values give NaN.
/// </summary>
public static class CDiagramStatistics
{
    public static double calulateAverageValue(double[] a_values, int a_nSize)
    {
        double dSum = 0;
        for (int i = 0; i < a_nSize; i++)
        {
            dSum += a_values[i];
        }
        return dSum / a_nSize;
    }

    /// <summary>
    /// The middle value; of an even count, the mean of the two middle values.
    /// </summary>
    public static double calulateMedianValue(double[] a_values, int a_nSize)
    {
        if (a_nSize <= 0)
        {
            return double.NaN;
        }
        double[] sorted = a_values.Take(a_nSize).OrderBy(v => v).ToArray();
        int nMiddle = a_nSize / 2;
        if (a_nSize % 2 == 0)
        {
            return (sorted[nMiddle - 1] + sorted[nMiddle]) / 2;
        }
        return sorted[nMiddle];
    }

    /// <summary>
    /// The variance of the values as a whole (the diagram holds all of them): the mean squared
    /// distance from their average.
    /// </summary>
    public static double calculateVariance(double[] a_values, int a_nSize)
    {
        double dAverage = calulateAverageValue(a_values, a_nSize);
        double dSum = 0;
        for (int i = 0; i < a_nSize; i++)
        {
            dSum += (a_values[i] - dAverage) * (a_values[i] - dAverage);
        }
        return dSum / a_nSize;
    }

    public static double calculateStandardDeviation(double[] a_values, int a_nSize)
    {
        return Math.Sqrt(calculateVariance(a_values, a_nSize));
    }
}
