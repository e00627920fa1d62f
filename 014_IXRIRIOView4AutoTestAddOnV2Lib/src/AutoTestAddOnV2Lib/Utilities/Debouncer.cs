namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Waits until typing pauses: of the calls made while the delay runs, only the last hands its
/// value to its callback; the earlier ones end without calling theirs.
/// </summary>
public static class Debouncer
{
    private static int s_nCall;

    public static async Task DelayProcessing(string a_strValue, Action<string> a_Callback, int delayMilliseconds)
    {
        int nCall = Interlocked.Increment(ref s_nCall);
        await Task.Delay(delayMilliseconds);
        if (nCall == Volatile.Read(ref s_nCall))
            a_Callback(a_strValue);
    }
}
