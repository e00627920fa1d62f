// Stand-in for the status of the running function of the firmware loader engine (see
// CFLoad2ControlManager).
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2Logic
{
    public class CDeviceFunctionStatusInfo
    {
        public CDeviceFunctionStatusInfo(string a_strName, int a_nProgress, EDeviceFunctionErrorEnum a_errorEnum, string a_strErrorText)
        {
            name = a_strName;
            progress = a_nProgress;
            errorEnum = a_errorEnum;
            errorText = a_strErrorText;
        }

        /// <summary>The step running, "" before the first.</summary>
        public string name { get; }

        /// <summary>Percent done.</summary>
        public int progress { get; }

        public EDeviceFunctionErrorEnum errorEnum { get; }

        public string errorText { get; }
    }
}
