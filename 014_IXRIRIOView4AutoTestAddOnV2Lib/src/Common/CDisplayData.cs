using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.Common
{
    /// <summary>
    /// The display memory of the device under test, read over its protocol (SSP: the display
    /// parameters) for a display check.
    /// </summary>
    public class CDisplayData
    {
        private readonly CTestExecutionControlUnit m_ControlUnit;

        /// <summary>
        /// a_strSource: the port or the addresses the display is read from.
        /// </summary>
        public CDisplayData(CTestExecutionControlUnit a_ControlUnit, string a_strSource)
        {
            m_ControlUnit = a_ControlUnit;
            Source = a_strSource;
        }

        public string Source { get; }

        /// <summary>
        /// The display memory read last, in the parts it was read in.
        /// </summary>
        public List<byte[]> DisplayData { get; private set; } = new List<byte[]>();

        /// <summary>
        /// Reads the display parameters a_TreeNodeIds from the device, then calls a_Callback.
        /// </summary>
        public void getDisplayDataViaSSP(Action a_Callback, List<int> a_TreeNodeIds)
        {
            var display = new CProcessDisplay(m_ControlUnit, a_TreeNodeIds, "CParameterValuesToPixelsTrovis");
            display.ReadDisplayDataSync();
            DisplayData = new List<byte[]> { display.DisplayBytesRaw ?? Array.Empty<byte>() };
            a_Callback?.Invoke();
        }

        /// <summary>
        /// The display tap on the SPI bus is a device of its own that the program has no driver for.
        /// </summary>
        public void getDisplayDataViaSPI(Action a_Callback)
        {
            throw new NotSupportedException("Reading the display over SPI (" + Source + ") is not supported.");
        }

        /// <summary>
        /// The display memory as hex text, as the reference of a display check is saved.
        /// </summary>
        public string getDisplayDataString(string a_strHowToCheckDisplay)
        {
            return CHexEncoding.getString(DisplayData.SelectMany(b => b));
        }
    }
}
