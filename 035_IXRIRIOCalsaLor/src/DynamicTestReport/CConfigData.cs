/*
 * Abstract base for configuration records, built from descriptors at raw data index 0; subclasses
 * supply the sampling rate text.
 */
using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public abstract class CConfigData : CRawData
    {
        public abstract string samplingRate { get; }

        public CConfigData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo)
            : base(a_descriptors, a_appInfo, 0)
        {
        }
    }
}
