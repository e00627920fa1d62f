/*
 * Runs a worker loop that talks to a data logger through a client connection. It first reads the
 * sampling time once and waits for the reply. It then registers a cyclic read of the sampling time
 * and the compressed logger data. Every two seconds it collects the replies the adapter has
 * stamped without error, rescales the sampling time and passes compressed data, together with the
 * current scaled sampling time, to the parent for decompression. One GUID names both the one-off
 * group and the cyclic group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommunicationUtils;

namespace IXRIRIO.Trovis3730_SIF
{
    class COnlineThread : CMyWorkerThread
    {
        CDataLoggerSIF m_parentSif;
        IClientConnection m_protocolAdapter;

        #region constructors

        public COnlineThread(IClientConnection a_protocolAdapter, CDataLoggerSIF a_parentSif) : base(a_parentSif.invokeObject)
        {
            this.m_parentSif = a_parentSif;
            this.m_protocolAdapter = a_protocolAdapter;
        }

        #endregion

        #region abstract overrides

        /// <summary>
        /// Returns 0 when termination ends the work and 1 when any exception escapes the outer
        /// block.
        /// </summary>
        protected override int workerMain()
        {
            String tempGUID;
            int tempSamplingTime = default(int);

            try
            {
                tempGUID = Guid.NewGuid().ToString();

                //Driver-Error?
                byte tempDriverError = 0x00;
                String tempString = "";
                //auslesen, ob der Datenlogger überhaupt verfügbar
                CReadWriteParameter tempReadSamplingTime = new CReadWriteParameter
                {
                    id = m_parentSif.samplingTimeSSPID
                };

                m_protocolAdapter.readGroupAsync(tempGUID, new CReadWriteParameter[] { tempReadSamplingTime });

                // Waits until the adapter stamps the parameter or termination is requested; a
                // timeStamp of 0 means no reply yet, whether the reply succeeded or failed.
                while (tempReadSamplingTime.timeStamp == 0 && !m_bTerminate)
                {
                    Thread.Sleep(20);
                }
                // The one-off group is cleared before the method returns or reuses the same GUID
                // for the cyclic registration below.
                m_protocolAdapter.clearGroup(tempGUID);
                if (m_bTerminate)
                {
                    return 0;
                }

                //bei Fehler im Request
                if (tempReadSamplingTime.error.hasError)
                {
                    tempDriverError = 0x01;
                }

                tempString = tempReadSamplingTime.data;
                // Stays 0 when the first read failed, so data decompressed before a successful
                // cyclic sampling-time reply is given a sampling time of 0.
                double tempSamplingTimeNr = 0;
                if (tempDriverError == 0x00)
                {
                    CMathHelper.tryParseInt(tempString, out tempSamplingTime);
                    // For example, a reply of "5" with a conversion factor of 0.1 gives 0.5.
                    tempSamplingTimeNr = (double)tempSamplingTime * m_parentSif.samplingTimeConversion;
                }


                const int cyclicReadThreadSleep = 2000;

                // Sampling time is listed before the data parameter, so when both arrive in the
                // same pass the new sampling time is applied before that pass's data is
                // decompressed.
                List<CReadWriteParameter> tempReadSSP = new List<CReadWriteParameter>(2);
                tempReadSSP.Add(new CReadWriteParameter { id = m_parentSif.samplingTimeSSPID });
                tempReadSSP.Add(new CReadWriteParameter { id = m_parentSif.kompDataLoggerSSPID });

                // The loop below polls these same parameter objects for their timeStamp, error and
                // data.
                m_protocolAdapter.readGroupCyclicRegister(tempGUID, tempReadSSP);


                while (!m_bTerminate)
                {
                    String[] tempIDs = null;
                    string[] tempData = null;
                    byte[] tempByteData = null;
                    try
                    {
                        List<String> tempReceivedSSPIds = new List<string>();
                        List<String> tempReceivedSSPs = new List<String>();
                        foreach (CReadWriteParameter tempRWParameter in tempReadSSP)
                        {
                            // Only stamped, error-free replies are taken, and resetting the stamp
                            // to 0 marks each one as consumed so the same reply is not handled
                            // twice. A stamped reply that carries an error keeps its stamp and is
                            // skipped on every pass.
                            if (tempRWParameter.timeStamp != 0)
                            {
                                if (!tempRWParameter.error.hasError)
                                {
                                    tempReceivedSSPIds.Add(tempRWParameter.id);
                                    tempReceivedSSPs.Add(tempRWParameter.data);
                                    tempRWParameter.timeStamp = 0;
                                }
                            }
                        }
                        tempIDs = tempReceivedSSPIds.ToArray();
                        tempData = tempReceivedSSPs.ToArray();
                        tempByteData = new byte[tempData.Length];
                    }
                    catch (CGetLastErrorException)
                    {
                        // The pass is dropped and retried after one second, before the received
                        // values are dispatched.
                        Thread.Sleep(1000);
                        continue;
                    }
                    for (int i = 0; i < tempIDs.Length; i++)
                    {
                        if ((tempByteData[i] & 0x01) == 0x00)
                        {
                            if (tempIDs[i] == m_parentSif.kompDataLoggerSSPID)
                            {
                                m_parentSif.decompressAndAddData(tempData[i], tempSamplingTimeNr);
                            }
                            if (tempIDs[i] == m_parentSif.samplingTimeSSPID)
                            {
                                CMathHelper.tryParseInt(tempData[i], out tempSamplingTime);
                                tempSamplingTimeNr = (double)tempSamplingTime * m_parentSif.samplingTimeConversion;
                            }
                        }
                    }
                    sleep(cyclicReadThreadSleep);
                }
                try
                {
                    // A failure to clear the cyclic group on shutdown is ignored, so the thread
                    // still returns 0.
                    m_protocolAdapter.clearGroup(tempGUID);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                // An unhandled exception would end the whole program, so the failure is the
                // thread's result instead.
                return 1;
            }
            return 0;
        }

        #endregion
    }
}
