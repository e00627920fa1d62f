namespace IXRIRIO.SdcWPFGUI.SdcMemoryPenGUI
{
    /// <summary>
    /// The protocol library of the memory pen (see CMemoryPenClientConnection).
    /// </summary>
    public class CSdcMemoryPenGUI : CSdcMemoryGUI
    {
        public CSdcMemoryPenGUI()
            : base(new CMemoryPenClientConnection(DEFAULT_CONNECTION))
        {
        }
    }
}
