/*
 * Reads a sampling time once, then periodically forwards pressure data-logger readings to the
 * parent SIF until termination is requested. A single request id first drives a one-shot async
 * read that is polled until the adapter stamps the parameter. The same id then registers a cyclic
 * read of the sampling time and the compressed logger data. Each pass, freshly stamped values are
 * handed to the parent, with the logger data decompressed using the current sampling time.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.Trovis3730_SIF
{
    class CPressureOnlineThread : CMyWorkerThread
    {
        /// <summary>
        /// Supplies both parameter ids and the conversion factor, and receives the decompressed
        /// data.
        /// </summary>
        private CPressureDataLoggerSIF m_parentSif;

        private IClientConnection m_protocolAdapter;

        public CPressureOnlineThread(IClientConnection a_protocolAdapter, CPressureDataLoggerSIF a_parentSif) : base(a_parentSif.invokeObject)
        {
            m_parentSif = a_parentSif;

            m_protocolAdapter = a_protocolAdapter;
        }

        /// <summary>
        /// Returns 0 on every path, including early termination and swallowed exceptions.
        /// </summary>
        protected override int workerMain()
        {
            try
            {
                int firstReadTime;
                // The same id names the one-shot group and the cyclic registration, so each
                // clearGroup call releases whichever group is active.
                string requestId = Guid.NewGuid().ToString();

                byte firstReadErrorCode = 0;
                string firstReadTimeString = "";

                CReadWriteParameter readParam = new CReadWriteParameter { id = m_parentSif.samplingTimeSSPID };
                m_protocolAdapter.readGroupAsync(requestId, new[] { readParam });

                // Waits in 20 ms steps; the loop ends once the adapter has stamped the
                // parameter with a nonzero timestamp or termination is requested.
                while (readParam.timeStamp == 0 && !m_bTerminate)
                {
                    System.Threading.Thread.Sleep(20);
                }

                // The group is cleared before the termination check, so it is released even when
                // the thread stops during the wait.
                m_protocolAdapter.clearGroup(requestId);

                if (m_bTerminate)
                {
                    return 0;
                }

                // Check error and/or result
                if (readParam.error.hasError)
                {
                    firstReadErrorCode = 1;
                }

                firstReadTimeString = readParam.data;
                int parsedIntOut = 0;
                double samplingTime = 0;

                // On a read error samplingTime stays 0 until the cyclic loop delivers a value;
                // e.g. data "10" with a conversion of 0.5 gives 5.0.
                if (firstReadErrorCode == 0)
                {
                    CMathHelper.tryParseInt(firstReadTimeString, out parsedIntOut);
                    firstReadTime = parsedIntOut;
                    samplingTime = firstReadTime * m_parentSif.samplingTimeConversion;
                }

                // Cyclic processing
                int sleepTime = 1000;

                List<CReadWriteParameter> readParams = new List<CReadWriteParameter>(2);

                // Sampling time is added before the logger data, so within one pass a new sampling
                // time is applied before that pass's data is decompressed.
                readParams.Add(new CReadWriteParameter { id = m_parentSif.samplingTimeSSPID });
                readParams.Add(new CReadWriteParameter { id = m_parentSif.kompDataLoggerSSPID });

                m_protocolAdapter.readGroupCyclicRegister(requestId, readParams);

                while (!m_bTerminate)
                {
                    string[] ids = null;
                    string[] dataList = null;
                    byte[] errorCodes = null;
                    try
                    {
                        List<string> idsList = new List<string>();
                        List<string> dataListList = new List<string>();

                        foreach (CReadWriteParameter param in readParams)
                        {
                            // A zero timestamp means no new value since the last pass.
                            if (param.timeStamp == 0)
                                continue;

                            if (!param.error.hasError)
                            {
                                idsList.Add(param.id);
                                dataListList.Add(param.data);
                                // Resetting the timestamp marks the value as consumed, so it is
                                // forwarded again only after the adapter restamps it; errored
                                // entries keep their stamp and are skipped.
                                param.timeStamp = 0;
                            }
                        }

                        ids = idsList.ToArray();
                        dataList = dataListList.ToArray();
                        errorCodes = new byte[dataList.Length];
                    }
                    catch (CGetLastErrorException)
                    {
                        // On this exception the pass is skipped and retried after one second.
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }

                    for (int i = 0; i < ids.Length; i++)
                    {
                        if ((errorCodes[i] & 0x1) != 0)
                        {
                            continue;
                        }

                        if (ids[i] == m_parentSif.kompDataLoggerSSPID)
                        {
                            m_parentSif.decompressAndAddData(dataList[i], samplingTime);
                        }
                        if (ids[i] == m_parentSif.samplingTimeSSPID)
                        {
                            CMathHelper.tryParseInt(dataList[i], out parsedIntOut);
                            firstReadTime = parsedIntOut;
                            samplingTime = firstReadTime * m_parentSif.samplingTimeConversion;
                        }
                    }

                    // Uses the base class sleep, pausing about one second between passes.
                    sleep(sleepTime);
                }
                try
                {
                    // Errors during cleanup are ignored so the thread still returns normally.
                    m_protocolAdapter.clearGroup(requestId);
                }
                catch (Exception) { }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}
