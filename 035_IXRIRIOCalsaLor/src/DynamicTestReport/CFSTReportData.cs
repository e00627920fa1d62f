/*
 * Report record for a step test that serves its values to callers by variable name.
 * getCurrentValueAsObject maps each recognised name to a fixed position in the descriptor array
 * and returns the formatted processed value found there. The descriptors must therefore be
 * supplied in the order of the constants. Unrecognised names go to the base implementation, and
 * the raw data index is passed straight to the base.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovisCommonSIF;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /*
     * !!! documentation number (old version) 642921
     * Datastructure-Configuration: Perform Step Test (SWP version 2.14)
     * 
     * int REPORT_TIME_STAMP: ulong
     * int REPORT_TEST_STATUS: uint 
     * int REPORT_DELTA_P: uint  
     * int REPORT_DEAD_TIME_FALLING: int
     * int REPORT_DEAD_TIME_RISING: int
     * int REPORT_T86_FALLING: int
     * int REPORT_T86_RISING: int
     * int REPORT_T98_FALLING: int
     * int REPORT_T98_RISING: int
     * int REPORT_BREAKAWAY_MOMENTUM: uint
     * int REPORT_IS_PSENSOR_CONNECTED: uint
     */
    internal class CFSTReportData : CReportData
    {
        // important variables for cFSTReportDataPlot
        private const int REPORT_TIME_STAMP = 0;
        /// <summary>
        /// Positions in the descriptor array, counted from REPORT_TIME_STAMP at 0.
        /// </summary>
        private const int REPORT_TEST_STATUS = 1;
        private const int REPORT_DELTA_P = 2;
        private const int REPORT_MIN_MAX_SETPOINT = 2;
        private const int REPORT_DEAD_TIME_FALLING = 3;
        private const int REPORT_DEAD_TIME_RISING = 4;
        private const int REPORT_T86_FALLING = 5;
        private const int REPORT_T86_RISING = 6;
        private const int REPORT_T98_FALLING = 7;
        private const int REPORT_T98_RISING = 8;
        private const int REPORT_BREAKAWAY_MOMENTUM = 9;
        private const int REPORT_IS_PSENSOR_CONNECTED = 10;

        /// <summary>
        /// Exposes position 1 to the base type as the test status position.
        /// </summary>
        public override int testStatusID { get { return REPORT_TEST_STATUS; } }

        /// <summary>
        /// Nothing extra is initialised here; all state lives in the base.
        /// </summary>
        public CFSTReportData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex)
            : base(a_descriptors, a_appInfo, a_nRawDataIndex)
        {
        }
        /// <summary>
        /// Names are matched exactly and case-sensitively by the switch; each recognised name
        /// returns the formatted string at its position, boxed as object.
        /// </summary>
        public override object getCurrentValueAsObject(string a_strVarName)
        {
            switch (a_strVarName)
            {
                case "paramTimeStamp":
                    return getFormatedProcessedValue(REPORT_TIME_STAMP);
                case "paramTestStatus":
                    return getFormatedProcessedValue(REPORT_TEST_STATUS);
                case "paramDeltaP":
                    return getFormatedProcessedValue(REPORT_DELTA_P);
                case "paramMinMaxSetpoint":
                    return getFormatedProcessedValue(REPORT_MIN_MAX_SETPOINT);
                case "paramDeadTimeFalling":
                    return getFormatedProcessedValue(REPORT_DEAD_TIME_FALLING);
                case "paramDeadTimeRising":
                    return getFormatedProcessedValue(REPORT_DEAD_TIME_RISING);
                case "paramT86Falling":
                    return getFormatedProcessedValue(REPORT_T86_FALLING);
                case "paramT86Rising":
                    return getFormatedProcessedValue(REPORT_T86_RISING);
                case "paramT98Falling":
                    return getFormatedProcessedValue(REPORT_T98_FALLING);
                case "paramT98Rising":
                    return getFormatedProcessedValue(REPORT_T98_RISING);
                case "paramBreakawayMomentum":
                    return getFormatedProcessedValue(REPORT_BREAKAWAY_MOMENTUM);
                case "paramIsPSensorConnected":
                    return getFormatedProcessedValue(REPORT_IS_PSENSOR_CONNECTED);
                default:
                    return base.getCurrentValueAsObject(a_strVarName);
            }
        }
    }
}
