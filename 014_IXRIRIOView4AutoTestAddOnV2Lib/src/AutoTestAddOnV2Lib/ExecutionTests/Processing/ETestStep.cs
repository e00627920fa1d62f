/*
 * Test-step phases numbered 0x00 to 0x04: config, start, then three monitoring stages.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;

public enum ETestStep
{
    Config          = 0x00,
    Start           = 0x01,
    MonitoringPre   = 0x02,
    MonitoringActive= 0x03,
    MonitoringExpected  = 0x04
}
