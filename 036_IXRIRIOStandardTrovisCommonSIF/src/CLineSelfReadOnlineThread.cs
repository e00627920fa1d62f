using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Online thread of the self-reading XY line screen: it reads the screen's read group again
    /// and again, and builds the group anew after setConfigChanged.
    /// </summary>
    internal class CLineSelfReadOnlineThread : CBaseOnlineThread
    {
        private volatile bool m_bConfigChanged;

        public CLineSelfReadOnlineThread(IClientConnection a_protocolAdapter, CLineXYSelfReadSIF a_parentSif, IInvokeObject a_IInvokeObject)
            : base(a_protocolAdapter, a_parentSif, a_IInvokeObject)
        {
        }

        public void setConfigChanged()
        {
            m_bConfigChanged = true;
        }

        protected override bool isConfigChanged()
        {
            return m_bConfigChanged;
        }

        protected override IList<CReadWriteParameter> createReadGroup()
        {
            m_bConfigChanged = false;
            return ((CLineXYSelfReadSIF)m_parentSif).createReadGroup().Cast<CReadWriteParameter>().ToList();
        }
    }
}
