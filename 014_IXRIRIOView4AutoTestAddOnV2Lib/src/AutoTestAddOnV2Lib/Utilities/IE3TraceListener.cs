namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Receives the trace output of the add-on (the window's Logging page).
/// </summary>
public interface IE3TraceListener
{
    void Write(string a_message, bool a_bInsertAtStart);
}
