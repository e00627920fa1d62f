/*
 * Integer codes for signal monitoring. RangeAssignmentDO56 tests only for ON.
 */
namespace IXRIRIO.Trovis6495_TV4 {
    internal enum TSignalMonitoring : int {
        SIGNAL_MONITORING_NONE = 0,
        SIGNAL_MONITORING_ON = 1,
        SIGNAL_MONITORING_DEFAULT = 2,
    }
}
