using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// Writes one list of parameters once: each id is looked up in the XML database, its value is
    /// put into its registers or coils (after reading the rest of a shared register first) and
    /// written; the outcome and time stamp are set in the parameter. The progress delegate gets
    /// the share done after each parameter and may cancel the job.
    /// </summary>
    class CWriteThread : CParameterListThread
    {
        List<C55xxBlock> m_55xxHRBlocks;
        List<C55xxBlock> m_55xxCoilsBlocks;

        public CWriteThread(CFENTELOR ktsppscm)
            : base(ktsppscm)
        {
            m_55xxHRBlocks = new List<C55xxBlock>();
            m_55xxCoilsBlocks = new List<C55xxBlock>();
        }

        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            setJob(a_strActionName, a_ParameterList, a_progressDelegate);
        }

        protected override void processParameter(CReadWriteParameter parameter, ushort nVersion, ushort nHWVersion)
        {
            try
            {
                DB_ENTRY entry = new DB_ENTRY();
                bool bFound;
                lock (m_ktsppscm.m_xmlDBase)
                {
                    bFound = m_ktsppscm.m_xmlDBase.XMLGetItemData(int.Parse(parameter.id.Trim()), ref entry);
                }
                if (!bFound)
                {
                    parameter.errorEnum = RWParameterErrorEnum.ERROR_UNKNOWN;
                    parameter.errorText = "unknown id " + parameter.id;
                    return;
                }

                CKTCommItem item = new CKTCommItem(m_ktsppscm.m_xmlDBase.m_strTopic, m_ktsppscm.m_Logger, m_ktsppscm.m_bOnlineMode);
                item.m_version = nVersion;
                item.m_hwversion = nHWVersion;
                item.initialize(entry, parameter.id);
                if (item.m_MDBtype == MDBTYPE.HR)
                    item.AddRegistersToBlocks(ref m_55xxHRBlocks);
                else
                    item.AddRegistersToBlocks(ref m_55xxCoilsBlocks);

                // A value sharing its register with another one needs that register's current
                // content, which the mask keeps.
                if (item.m_bMustReadBeforeWrite && item.ReadData(true) != 0)
                {
                    parameter.errorEnum = RWParameterErrorEnum.ERROR_COMMUNICATION;
                    parameter.errorText = null;
                    return;
                }
                item.m_strValue = parameter.data;
                item.AddDataToBlocks();

                // WriteData reports success as 1.
                if (item.WriteData(true) == 1)
                {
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
                Trace.WriteLine("CWriteThread::writeParameter " + parameter.id + ": " + e.Message);
                parameter.errorEnum = RWParameterErrorEnum.ERROR_EXCEPTION;
                parameter.errorText = e.Message;
            }
        }
    }
}
