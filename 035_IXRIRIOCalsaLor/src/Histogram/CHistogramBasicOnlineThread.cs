using System;
using System.Collections.Generic;
using IXRIRIO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.CalsaLor.Histogram
{
    class CHistogramBasicOnlineThread : CMyWorkerThread
    {
        #region members

        // Used members:
        //--------------
        // Saves the value of the SIF member
        CHistogramBasicSIF m_parentSif;
        // Stores the protocol adapter
        IClientConnection m_protocolAdapter;
        #endregion members

        #region constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_protocolAdapter">Access to protocol implementation.</param>
        /// <param name="a_parentSif">SIF part object.</param>
        public CHistogramBasicOnlineThread(IClientConnection a_protocolAdapter, CHistogramBasicSIF a_parentSif)
            : base(a_parentSif.invokeObject)
        {
            m_parentSif = a_parentSif;
            m_protocolAdapter = a_protocolAdapter;
        }

        #endregion constructor


        #region protected methods
        /// <summary>
        /// Used to handle polling and sleep time.
        /// </summary>
        /// <returns>Always 0.</returns>
        protected override int workerMain()
        {
            try
            {
                // Maybe we have to unregister our group later...
                String g = Guid.NewGuid().ToString();

                // Start regitster
                List<CReadWriteParameter> readGroup = createReadGroup(g);

                // realloc the array because of change of interval count 
                String dataArray = new String('0', m_parentSif.histogramData.intervalCount * m_parentSif.histogramData.archive.dataSize * 2);

                // main loop
                while (!m_bTerminate)
                {
                    try
                    {
                        // Re-registers when the archive or the selected set changed, because the
                        // registered read ID only covers the previous parameter range.
                        if (m_parentSif.currentArchive != m_currentArchive || m_parentSif.currentArchive.getFirstParameterIndex(m_parentSif.currentIndexInCurrentArchive) != m_nCurrentFirstParameterIndex)
                        {
                            // redo register
                            // Maybe we have to unregister our group later...
                            m_protocolAdapter.clearGroup(g);

                            readGroup = createReadGroup(g);

                            // realloc the array because of change of interval count 
                            dataArray = new String('0', m_parentSif.histogramData.intervalCount * m_parentSif.histogramData.archive.dataSize * 2);
                        }

                        int nIndex = 0;
                        String nValue = "";
                        // reorganize the data array
                        foreach (CReadWriteParameter param in readGroup)
                        {
                            // check if new data is valid
                            if (param.timeStamp != 0 && !param.error.hasError)
                            {
                                // clear 
                                param.timeStamp = 0;
                                // new data
                                nValue += param.data;
                            }
                            else
                            {
                                // Reuses the previous data for this parameter when nothing new
                                // came in. nIndex is never increased, so this relies on the group
                                // holding the single parameter built by createReadGroup.
                                nValue += dataArray.Substring(nIndex * m_parentSif.histogramData.archive.dataSize * 2, m_parentSif.histogramData.intervalCount * m_parentSif.histogramData.archive.dataSize * 2);
                            }
                        }
                        dataArray = nValue;
                        // New data is passed on every cycle, even when only the old content was
                        // repeated.
                        m_parentSif.setNewData(dataArray);
                    }
                    catch (CGetLastErrorException)
                    {
                        sleep(SLEEP_TIME);
                        continue;
                    }
                    sleep(SLEEP_TIME);
                }

                #region teardown

                // clear group
                try
                {
                    m_protocolAdapter.clearGroup(g);
                }
                catch (Exception)
                { }

                #endregion
            }
            catch (Exception)
            {
            }
            return (0);
        }


        /// <summary>
        /// Creates a groupe of ReadWriteParameter objects to read the histogram data.
        /// </summary>
        /// <returns>Returns a list of initialized parameter objects.</returns>
        private List<CReadWriteParameter> createReadGroup(String a_strGroupName)
        {
            List<CReadWriteParameter> readGroup = new List<CReadWriteParameter>();

            // Stores the archive and index being registered, which the main loop compares against
            // to detect a switch.
            m_currentArchive = m_parentSif.currentArchive;
            m_nCurrentFirstParameterIndex = m_currentArchive.getFirstParameterIndex(m_parentSif.currentIndexInCurrentArchive);
            readGroup.Add(new CReadWriteParameter()
            {
                id = m_parentSif.createReadString(m_nCurrentFirstParameterIndex, m_parentSif.histogramData.intervalCount)
            });


            // Register the group with all id's
            m_protocolAdapter.readGroupCyclicRegister(a_strGroupName, readGroup);

            return readGroup;
        }

        CHistogramArchive m_currentArchive;

        int m_nCurrentFirstParameterIndex;

        #region constants

        /// <summary>
        /// Work time for online thread main loop - in mS.
        /// </summary>
        const Int32 SLEEP_TIME = 2000;

        #endregion constants
        #endregion protected methods
    }
}
