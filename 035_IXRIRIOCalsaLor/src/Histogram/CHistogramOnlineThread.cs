/*
 * Background poller that keeps a histogram SIF's selected set updated from the device. workerMain
 * registers a cyclic read group under a random GUID name. Every two seconds it joins the group's
 * latest results, uses the previous cycle's string wherever no fresh result exists, and hands the
 * outcome to the parent's setNewData. When the parent changes archive or set, the group is cleared
 * and registered again for the new range, and the group is removed when the loop ends.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System;
using System.Collections.Generic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationUtils;

namespace IXRIRIO.CalsaLor.Histogram
{
    internal class CHistogramOnlineThread : CMyWorkerThread
    {
        private const int SLEEP_TIME = 2000;// 2s cyclic time
        private CHistogramSIF        m_parentSif;

        private IClientConnection m_protocolAdapter;
        /// <summary>
        /// Archive and first parameter index the group was registered for; each cycle compares them
        /// with the parent's current selection.
        /// </summary>
        private CHistogramArchive m_currentArchive;
        private int m_nCurrentFirstParameterIndex;

        public CHistogramOnlineThread(IClientConnection a_protocolAdapter, CHistogramSIF a_parentSif)
            :base(a_parentSif.invokeObject)
        {
            m_parentSif = a_parentSif;
            m_protocolAdapter = a_protocolAdapter;
        }

        protected override int workerMain()
        {
            try
            {
                // A fresh GUID gives each thread its own group name.
                string strGroupName = Guid.NewGuid().ToString();

                List<CReadWriteParameter> readCommands = createReadGroup(strGroupName);
                // Fallback buffer of zeros, eight characters per interval, used until real data
                // arrives.
                string strDataString = new string('0', (m_parentSif.histogramData.intervalCount * 8));
                while (!m_bTerminate)
                {
                    try
                    {                        
                        // The group is rebuilt when either the archive object or the first
                        // parameter index of the selected set differs from what createReadGroup
                        // recorded.
                        if (m_parentSif.currentArchive != m_currentArchive ||
                            m_parentSif.currentArchive.getFirstParameterIndex(m_parentSif.currentIndexInCurrentArchive) != m_nCurrentFirstParameterIndex)
                        {
                            // recreate a group
                            m_protocolAdapter.clearGroup(strGroupName);
                            readCommands = createReadGroup(strGroupName);
                            strDataString = new string('0', (m_parentSif.histogramData.intervalCount * 8));
                        }

                        // read group
                        int nPos = 0;
                        string strCompleteValueString = "";

                        foreach (CReadWriteParameter command in readCommands)
                        {
                            // A result counts as fresh when it has a timestamp and no error. The
                            // timestamp is then reset to 0, so the same result is not taken again
                            // unless the group delivers a new one.
                            if (command.timeStamp != 0 && !command.error.hasError)
                            {
                                //After a fresh start these data may be outdated, but they have already the
                                //right size. So then we proceed also with the already existing data, but not
                                //with their timestamps or error states
                                command.timeStamp = 0;
                                strCompleteValueString += command.data;
                            }
                            else
                            {
                                // Without a fresh result, the matching slice of the previous
                                // cycle's string is reused, so a failed read repeats the last
                                // values instead of falling back to zeros.
                                strCompleteValueString += strDataString.Substring(nPos * 8, (m_parentSif.histogramData.intervalCount * 8));
                            }
                        }

                        strDataString = strCompleteValueString;// save this as new reference for next cycle
                        m_parentSif.setNewData(strDataString);// signal that we got new data, valid and invalid
                    }
                    catch (CGetLastErrorException)
                    {
                        // Communication required some time => just repeat
                        sleep(SLEEP_TIME);
                        // Retries the whole cycle after the pause and skips setNewData.
                        continue;
                    }

                    // let the system breath a little bit
                    sleep(SLEEP_TIME);
                }
                // Reached only when m_bTerminate ends the loop. Any exception other than
                // CGetLastErrorException jumps to the outer catch and skips this removal, and the
                // thread still returns 0.
                try
                {
                    m_protocolAdapter.clearGroup(strGroupName);
                } catch (Exception) { }

            }
            catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// Records the parent's current archive and first parameter index. It then registers one
        /// command that reads all intervals of that set, using the parent's createReadString.
        /// </summary>
        private List<CReadWriteParameter> createReadGroup(string a_strGroupName)
        {
            // cyclic read
            List<CReadWriteParameter> commands = new List<CReadWriteParameter>();
            m_currentArchive = m_parentSif.currentArchive;
            m_nCurrentFirstParameterIndex = m_currentArchive.getFirstParameterIndex(m_parentSif.currentIndexInCurrentArchive);
            commands.Add(new CReadWriteParameter() { id = m_parentSif.createReadString(m_nCurrentFirstParameterIndex, m_parentSif.histogramData.intervalCount) });

            m_protocolAdapter.readGroupCyclicRegister(a_strGroupName, commands);
            return commands;
        }
    }
}
