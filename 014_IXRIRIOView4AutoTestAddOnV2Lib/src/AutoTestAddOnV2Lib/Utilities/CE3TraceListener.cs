using System.Diagnostics;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Hands the program's trace output to a receiver, one message a call; WriteLine ends it with a
/// line break.
/// </summary>
public class CE3TraceListener : TraceListener
{
    private readonly IE3TraceListener m_receiver;

    public CE3TraceListener(IE3TraceListener a_receiver)
    {
        m_receiver = a_receiver;
    }

    public override void Write(string message)
    {
        m_receiver.Write(message, false);
    }

    public override void WriteLine(string message)
    {
        m_receiver.Write(message + "\r\n", false);
    }
}
