/*
 * Configuration record for a step test that exposes selected descriptor positions as formatted
 * strings. Each property reads the processed value at a fixed ConfigDataIndex position, so the
 * descriptor array passed in must follow that order.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    internal class CFSTConfigData : CConfigData
    {
        /// <summary>
        /// Positions in the descriptor array, not parameter IDs.
        /// </summary>
        private enum ConfigDataIndex
        {
            CONFIG_STROKE_TIME_ID = 0,
            CONFIG_WAITING_TIME_AFTER_STEP_ID = 1,
            SAMPLING_RATE_ID = 2,
            ABORT_BREAK_AWAY_THRESHOLD_ID = 3
        }

        public string strokeTime
        {
            get
            {
                return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_STROKE_TIME_ID);
            }
        }

        public string waitingTime
        {
            get
            {
                return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_WAITING_TIME_AFTER_STEP_ID);
            }
        }

        public override string samplingRate
        {
            get
            {
                return getFormatedProcessedValue((int)ConfigDataIndex.SAMPLING_RATE_ID);
            }
        }


        public CFSTConfigData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo)
            : base(a_descriptors, a_appInfo)
        {
        }
    }
}
