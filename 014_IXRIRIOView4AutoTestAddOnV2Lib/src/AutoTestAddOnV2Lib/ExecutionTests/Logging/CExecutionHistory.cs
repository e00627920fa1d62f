/*
 * Declares a public history class and an internal entry class, neither of which has members.
 */
using System.Runtime.CompilerServices;

using IXRIRIO.Common;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
    public class CExecutionHistory
    {
    }

    internal class CExecutionHistoryEntry
    {

    }
}
