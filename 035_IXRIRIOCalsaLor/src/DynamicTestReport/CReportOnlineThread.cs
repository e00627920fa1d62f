using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /// <summary>
    /// Online mode of the report screen: it reads the reports, their flags and test states, and
    /// the diagrams' related reports and sampling rates again and again, and hands what arrived to
    /// the screen; between two rounds it reads a report the user asked for, or writes its write
    /// protection.
    /// </summary>
    internal class CReportOnlineThread : CMyWorkerThread
    {
        /// <summary>
        /// Milliseconds between rounds, and between two polls of a group's state.
        /// </summary>
        private const int CYCLE_TIME = 2000;
        private const int POLL_TIME = 20;

        private readonly IClientConnection m_protocolAdapter;
        private readonly CReportSif m_parentSif;

        public CReportOnlineThread(IClientConnection a_protocolAdapter, CReportSif a_parentSif)
            : base(a_parentSif.invokeObject)
        {
            m_protocolAdapter = a_protocolAdapter;
            m_parentSif = a_parentSif;
        }

        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                List<CReadWriteParameter> reports = m_parentSif.createRWParameterReports();
                List<CReadWriteParameter> flags = m_parentSif.createRWParameterFlags();
                CReadWriteParameter related = new CReadWriteParameter() { id = m_parentSif.createDiagramRelatedReportsReadString() };
                CReadWriteParameter samplingRates = new CReadWriteParameter() { id = m_parentSif.createDiagramSamplingRateReadString() };
                // One read group for all of it; the results land in these same objects, so each
                // list keeps its indexes. When the thread is stopped before the group is done,
                // nothing is handed on.
                if (runGroup(reports.Concat(flags).Concat(new[] { related, samplingRates }).ToList(), false))
                {
                    for (int i = 0; i < reports.Count; i++)
                    {
                        // Only parameters read without error are handed on, each with its index.
                        if (!reports[i].error.hasError)
                        {
                            m_parentSif.setReportData(i, reports[i].data);
                        }
                    }
                    for (int i = 0; i < flags.Count; i++)
                    {
                        if (!flags[i].error.hasError)
                        {
                            m_parentSif.setParameterFlagStatus(i, flags[i].data);
                        }
                    }
                    if (!related.error.hasError)
                    {
                        m_parentSif.setRelatedReportsData(related.data);
                    }
                    if (!samplingRates.error.hasError)
                    {
                        m_parentSif.setSamplingRatesData(samplingRates.data);
                    }
                }
                // A requested report read and a write protection change run between rounds, after
                // the cyclic read.
                if (m_parentSif.readingReportData && runGroup(m_parentSif.RequestedRWParameterReportDiagramData, false))
                {
                    m_parentSif.updateReportDiagramData();
                }
                if (m_parentSif.writingWriteProtection && runGroup(new List<CReadWriteParameter>() { m_parentSif.RequestedRWParameterWriteProtection }, true))
                {
                    m_parentSif.updateWriteProtection();
                }
                // Called every round, whatever the groups gave.
                m_parentSif.invokedUpdate();
                sleep(CYCLE_TIME);
            }
            return 0;
        }

        /// <summary>
        /// Reads or writes the parameters as one group and waits until it is done; false when the
        /// thread was stopped first.
        /// </summary>
        private bool runGroup(IList<CReadWriteParameter> a_parameters, bool a_bWrite)
        {
            string strGroup = System.Guid.NewGuid().ToString();
            if (a_bWrite)
            {
                m_protocolAdapter.writeGroupAsync(strGroup, a_parameters);
            }
            else
            {
                m_protocolAdapter.readGroupAsync(strGroup, a_parameters);
            }
            // Progress 100 means done. A stop of the thread ends the wait early, and the result is
            // then false.
            byte nProgress = 0;
            while (!m_bTerminate)
            {
                RWParameterErrorEnum error;
                m_protocolAdapter.getAsyncGroupState(strGroup, out error, out nProgress);
                if (nProgress >= 100)
                {
                    break;
                }
                Thread.Sleep(POLL_TIME);
            }
            // The group is cleared whether or not it finished.
            m_protocolAdapter.clearGroup(strGroup);
            return nProgress >= 100;
        }
    }
}
