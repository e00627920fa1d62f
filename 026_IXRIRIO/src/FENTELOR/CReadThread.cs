using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// Reads one list of parameters once: each id is looked up in the XML database, its registers
    /// or coils are read and the value, error and time stamp are set in the parameter. The progress
    /// delegate gets the share done after each parameter and may cancel the job.
    /// </summary>
    class CReadThread : CParameterListThread
    {
        /// <summary>
        /// Items by id, kept for the life of this object: each id is looked up in the database and
        /// added to the register blocks only once.
        /// </summary>
        Dictionary<string, CKTCommItem> m_EvteRiaItems;
        List<C55xxBlock> m_55xxHRBlocks;
        List<C55xxBlock> m_55xxCoilsBlocks;

        public CReadThread(CFENTELOR ktsppscm)
            : base(ktsppscm)
        {
            m_EvteRiaItems = new Dictionary<string, CKTCommItem>();
            m_55xxHRBlocks = new List<C55xxBlock>();
            m_55xxCoilsBlocks = new List<C55xxBlock>();
        }

        public void readParametersFromDevice(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            setJob(a_strActionName, a_ParameterList, a_progressDelegate);
        }

        protected override void processParameter(CReadWriteParameter parameter, ushort nVersion, ushort nHWVersion)
        {
            try
            {
                CKTCommItem item = getItem(parameter.id, nVersion, nHWVersion);
                if (item == null)
                {
                    parameter.errorEnum = RWParameterErrorEnum.ERROR_UNKNOWN;
                    parameter.errorText = "unknown id " + parameter.id;
                    return;
                }
                // Only 0 counts as success; any other result of ReadData is a communication error.
                if (item.ReadData(false) == 0)
                {
                    parameter.data = item.m_strValue;
                    parameter.errorEnum = RWParameterErrorEnum.OK;
                    parameter.errorText = null;
                }
                else
                {
                    parameter.errorEnum = RWParameterErrorEnum.ERROR_COMMUNICATION;
                    parameter.errorText = null;
                }
            }
            catch (Exception e)
            {
                // An exception fails only this parameter; the rest of the list is still read.
                Trace.WriteLine("CReadThread::readParameter " + parameter.id + ": " + e.Message);
                parameter.errorEnum = RWParameterErrorEnum.ERROR_EXCEPTION;
                parameter.errorText = e.Message;
            }
        }

        private CKTCommItem getItem(string strID, ushort nVersion, ushort nHWVersion)
        {
            CKTCommItem item;
            if (m_EvteRiaItems.TryGetValue(strID, out item))
            {
                return item;
            }
            DB_ENTRY entry = new DB_ENTRY();
            // The database object is the lock, so users of it that also lock it are serialized.
            lock (m_ktsppscm.m_xmlDBase)
            {
                // A non-numeric id makes int.Parse throw; processParameter reports that as
                // ERROR_EXCEPTION.
                if (!m_ktsppscm.m_xmlDBase.XMLGetItemData(int.Parse(strID.Trim()), ref entry))
                {
                    // Unknown ids aren't cached, so they are looked up again on each call.
                    return null;
                }
            }
            item = new CKTCommItem(m_ktsppscm.m_xmlDBase.m_strTopic, m_ktsppscm.m_Logger, m_ktsppscm.m_bOnlineMode);
            // The cache key is the id alone, so a later call with other versions gets this item
            // with these versions.
            item.m_version = nVersion;
            item.m_hwversion = nHWVersion;
            item.initialize(entry, strID);
            // HR items go to the holding-register blocks, every other type to the coil blocks.
            if (item.m_MDBtype == MDBTYPE.HR)
                item.AddRegistersToBlocks(ref m_55xxHRBlocks);
            else
                item.AddRegistersToBlocks(ref m_55xxCoilsBlocks);
            m_EvteRiaItems.Add(strID, item);
            return item;
        }
    }
}
