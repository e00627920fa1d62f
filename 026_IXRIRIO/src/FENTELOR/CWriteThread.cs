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
    class CWriteThread : CCommThread
    {
        protected object m_jobLock = new object();
        string m_strActionName;
        List<CReadWriteParameter> m_ParameterList;
        ProgressDelegate m_progressDelegate;
        bool m_bFinished;
        List<C55xxBlock> m_55xxHRBlocks;
        List<C55xxBlock> m_55xxCoilsBlocks;

        public CWriteThread(CFENTELOR ktsppscm)
        {
            m_ktsppscm = ktsppscm;
            m_ParameterList = new List<CReadWriteParameter>();
            m_55xxHRBlocks = new List<C55xxBlock>();
            m_55xxCoilsBlocks = new List<C55xxBlock>();
            m_bFinished = true;
        }

        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            lock (m_jobLock)
            {
                m_strActionName = a_strActionName;
                m_ParameterList = new List<CReadWriteParameter>(a_ParameterList);
                m_progressDelegate = a_progressDelegate;
                m_bFinished = m_ParameterList.Count == 0;
            }
        }

        public bool finished()
        {
            lock (m_jobLock)
            {
                return m_bFinished;
            }
        }

        public override void threadMain()
        {
            m_bStop = false;
            List<CReadWriteParameter> parameterList;
            lock (m_jobLock)
            {
                if (m_bFinished)
                {
                    return;
                }
                parameterList = m_ParameterList;
            }

            // Word 2 of the header is the controller version, word 3 its hardware version; the
            // item layout depends on both.
            ushort[] buffer = new ushort[4];
            CKTCommPInvoke.EvteRiaPIReadHRBlock(1, 3, buffer);

            int nDone = 0;
            foreach (CReadWriteParameter parameter in parameterList)
            {
                if (m_StopEvent.WaitOne(0))
                {
                    // Stopped from outside: the job stays pending and the next start writes it again.
                    return;
                }

                string strPreActionError;
                RWParameterErrorEnum parameterError = m_ktsppscm.preCommandAction(out strPreActionError);
                if (parameterError != RWParameterErrorEnum.OK)
                {
                    parameter.errorEnum = parameterError;
                    parameter.errorText = strPreActionError;
                }
                else
                {
                    writeParameter(parameter, buffer[2], buffer[3]);
                }
                parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();

                nDone++;
                if (m_progressDelegate != null)
                {
                    CProgressEventArgs args = new CProgressEventArgs(nDone * 100 / parameterList.Count, m_strActionName,
                        parameter.errorEnum != RWParameterErrorEnum.OK);
                    m_progressDelegate(m_ktsppscm, args);
                    if (args.cancel)
                    {
                        break;
                    }
                }
            }

            lock (m_jobLock)
            {
                if (parameterList == m_ParameterList)
                {
                    m_bFinished = true;
                }
            }
        }

        private void writeParameter(CReadWriteParameter parameter, ushort nVersion, ushort nHWVersion)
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
