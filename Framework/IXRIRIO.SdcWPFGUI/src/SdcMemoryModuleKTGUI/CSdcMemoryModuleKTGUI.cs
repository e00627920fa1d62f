namespace IXRIRIO.SdcWPFGUI.SdcMemoryModuleKTGUI
{
    /// <summary>
    /// The protocol library of the KT memory module (see CMemoryModuleKTClientConnection).
    /// </summary>
    public class CSdcMemoryModuleKTGUI : CSdcMemoryGUI
    {
        public CSdcMemoryModuleKTGUI()
            : base(new CMemoryModuleKTClientConnection(DEFAULT_CONNECTION))
        {
        }
    }
}
