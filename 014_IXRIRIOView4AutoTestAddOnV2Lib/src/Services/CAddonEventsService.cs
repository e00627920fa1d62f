/*
 * Static events that any code can raise through the two invoke helpers; each helper does nothing
 * without subscribers, and the second always passes true.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Services
{
    public static class CAddonEventsService
    {
        public static event Action<string> TestEvent1;
        public static event EventHandler<bool> TestEvent2;

        public static void InvokeTestEvent(string a_Message)
        {
            TestEvent1?.Invoke(a_Message);
        }

        public static void InvokeTestEvent2(object a_Sender)
        {
            TestEvent2?.Invoke(a_Sender, true);
        }
    }
}
