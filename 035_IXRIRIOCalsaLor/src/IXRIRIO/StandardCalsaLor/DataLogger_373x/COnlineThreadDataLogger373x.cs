/*
 * Polls a data logger through an IClientConnection on a worker thread. It first reads the
 * sampling-time parameter once, waiting until a reply arrives or the thread is told to stop, and
 * scales the raw integer by the parent's samplingTimeConversion factor. It then cyclically reads
 * the sampling time and the compressed data together, and each second hands fresh compressed data
 * to the parent's decompressAndAddData with the latest sampling time. A nonzero timeStamp marks a
 * parameter as freshly received, and the thread resets it to 0 once the value is consumed. Any
 * exception ends the thread silently, and it always returns 0.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardCalsaLor.DataLogger_373x
{
    /// <summary>
    /// Thread object for polling the device comminucation for the data logger.
    /// </summary>
    internal class COnlineThreadDataLogger373x : CMyWorkerThread
    {
        #region members

        /// <summary>
        /// Reference to parent SIF object.
        /// </summary>
        private CDataLogger373xSIF m_parentSif;

        /// <summary>
        /// Handle to the device communication.
        /// </summary>
        private IClientConnection m_protocolAdapter;

        #endregion

        #region construction / initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_protocolAdapter">Device communication.</param>
        /// <param name="a_parentSif">parent SIF object.</param>
        public COnlineThreadDataLogger373x(IClientConnection a_protocolAdapter, CDataLogger373xSIF a_parentSif)
            : base(a_parentSif.invokeObject)
        {
            m_parentSif = a_parentSif;
            m_protocolAdapter = a_protocolAdapter;
        }

        #endregion

        /// <summary>
        /// Polling function called by the thread infrastructure.
        /// </summary>
        /// <returns>
        /// Always 0.
        /// </returns>
        protected override int workerMain()
        {
            try
            {
                // get sampling time first
                String samplingTimeGroup = Guid.NewGuid().ToString();
                Byte resultSampling = 0;
                String resultSamplingReal = "";
                CReadWriteParameter sampleParam = new CReadWriteParameter()
                {
                    id = m_parentSif.samplingTimeSSPID
                };
                // The async read sets sampleParam.timeStamp once the device answers, which ends
                // the wait loop below.
                m_protocolAdapter.readGroupAsync(samplingTimeGroup, new CReadWriteParameter[] { sampleParam });
                int nData = 0;
                // No timeout: if the device never answers this read, the thread waits here
                // until m_bTerminate is set.
                while (sampleParam.timeStamp == 0 && !m_bTerminate)
                {
                    System.Threading.Thread.Sleep(20);
                }
                // The one-shot group is cleared before the terminate check, so it is released on
                // both paths.
                m_protocolAdapter.clearGroup(samplingTimeGroup);
                if (m_bTerminate)
                {
                    return (0);
                }

                if (sampleParam.error.hasError)
                {
                    // resultSampling works as an error flag; with an error, dSamplingTime stays 0
                    // until a valid cyclic sampling value arrives.
                    resultSampling = 1;
                }
                resultSamplingReal = sampleParam.data;

                // convert data
                double dSamplingTime = 0;
                if (resultSampling == 0)
                {
                    CMathHelper.tryParseInt(resultSamplingReal, out nData);
                    // Example: a raw value of 5 with a conversion factor of 0.1 gives a sampling
                    // time of 0.5.
                    dSamplingTime = (double)nData * m_parentSif.samplingTimeConversion;
                }

                // Each pass of the polling loop waits this many milliseconds.
                int millisecondsTimeout = 1000;

                // The sampling-time parameter is added first, so within one pass a new sampling
                // time is applied before the compressed data at the next index is decompressed.
                List<CReadWriteParameter> readGroup = new List<CReadWriteParameter>(2);
                readGroup.Add(new CReadWriteParameter()
                {
                    id = m_parentSif.samplingTimeSSPID
                });
                readGroup.Add(new CReadWriteParameter()
                {
                    id = m_parentSif.kompDataLoggerSSPID
                });

                // start regitster
                String g = Guid.NewGuid().ToString();
                // After registration, the adapter keeps refreshing data and timeStamp on these
                // same objects, which the loop reads.
                m_protocolAdapter.readGroupCyclicRegister(g, readGroup);
                while (!m_bTerminate)
                {

                    String[] arayReceivedIds = null;
                    String[] arayReceivedData = null;
                    Byte[] arayReceivedError = null;

                    try
                    {
                        // get new testresults from query results
                        List<String> listReceivedIds = new List<String>();
                        List<String> listReceivedData = new List<String>();
                        foreach (CReadWriteParameter rwp in readGroup)
                        {
                            if (rwp.timeStamp != 0)
                            {
                                // Only error-free fresh values are collected; resetting their
                                // timeStamp to 0 keeps the same reading from being processed
                                // twice.
                                if (!rwp.error.hasError)
                                {
                                    listReceivedIds.Add(rwp.id);
                                    listReceivedData.Add(rwp.data);
                                    rwp.timeStamp = 0L;
                                }
                            }
                        }
                        arayReceivedIds = listReceivedIds.ToArray();
                        arayReceivedData = listReceivedData.ToArray();
                        arayReceivedError = new Byte[arayReceivedData.Length];

                    }
                    catch (CommunicationUtils.CGetLastErrorException)
                    {
                        // If reading the results fails with CGetLastErrorException, the thread
                        // waits a second and retries without processing anything.
                        Thread.Sleep(1000);
                        continue;
                    }


                    for (int i = 0; i < arayReceivedIds.Length; i++)
                    {
                        if (arayReceivedError[i] == 0)
                        {
                            // we got value from device
                            if (arayReceivedIds[i] == m_parentSif.kompDataLoggerSSPID)
                            {
                                // The current dSamplingTime goes with each compressed block, so
                                // the parent decodes it with the most recent known sampling
                                // interval.
                                m_parentSif.decompressAndAddData(arayReceivedData[i], dSamplingTime);

                            }
                            // evaluating sampling time
                            if (arayReceivedIds[i] == m_parentSif.samplingTimeSSPID)
                            {
                                CMathHelper.tryParseInt(arayReceivedData[i], out nData);
                                // A changed sampling time on the device takes effect for the data
                                // decompressed after this point.
                                dSamplingTime = (double)nData * m_parentSif.samplingTimeConversion;
                            }
                        }
                    }
                    // The base sleep is used here rather than Thread.Sleep.
                    base.sleep(millisecondsTimeout);
                }

                #region teardown

                // clear group
                try
                {
                    // A failure while clearing the cyclic group is ignored so teardown cannot
                    // throw out of the thread.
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
    }
}
