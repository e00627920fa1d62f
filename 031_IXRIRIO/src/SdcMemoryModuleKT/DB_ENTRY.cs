using System;

namespace IXRIRIO.SdcMemoryModuleKT
{
    /// <summary>
    /// One entry of a controller's SPP table: the register position of a parameter, its data type
    /// ("type" or "type:subtype", see DataType) and when it may be read and written.
    /// </summary>
    public class DB_ENTRY
    {
        public int nPos;
        public String strType;
        public String strSubType;
        public String strSPP_ID;
        public String strID;
        public bool bOnlineRead;
        public bool bOfflineRead;
        public bool bOnlineWrite;
        public bool bOfflineWrite;
        public bool bOnlineReset;
    }
}
