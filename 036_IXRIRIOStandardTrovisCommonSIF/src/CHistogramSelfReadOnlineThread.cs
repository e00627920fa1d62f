/*
 * Keeps the histogram's online read group in step with its owning CHistogramSelfReadSIF. Each new
 * group is built from that SIF's de-duplicated comm ID list. A flag that setConfigChanged sets and
 * createReadGroup clears is what isConfigChanged reports.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Histogram 상태 머신 처리를 하는 쓰레드
    /// </summary>
    internal class CHistogramSelfReadOnlineThread : CBaseOnlineThread
    {
        /// <summary>
        /// Marked volatile because setConfigChanged and isConfigChanged may run on different
        /// threads, so the write must be visible to the reader.
        /// </summary>
        volatile bool m_bConfigChanged = false;
        public CHistogramSelfReadOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif, IInvokeObject a_IInvokeObject) : base(a_protocolAdapter, a_parentSif, a_IInvokeObject)
        {
        }
        protected override IList<CReadWriteParameter> createReadGroup()
        {
            // The flag is cleared before the group is rebuilt, so a change that arrives during the
            // rebuild still leaves it set.
            m_bConfigChanged = false;
            // The SIF's list already holds each comm ID once, in order of first appearance; the
            // cast exposes the items as the base parameter type.
            return (from p in ((CHistogramSelfReadSIF)m_parentSif).createReadGroup() select (CReadWriteParameter)p).Distinct().ToList();
        }
        protected override bool isConfigChanged()
        {
            return m_bConfigChanged;
        }
        /// <summary>
        /// Y축 레이블 그룹을 변경하는 함수
        /// </summary>
        public void setConfigChanged()
        {
            m_bConfigChanged = true;
        }
    }
}
