using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// 데이터 로거의 Online reading 쓰레드
    /// </summary>
    internal class CDataLoggerOnlineThread : CBaseOnlineThread
    {
        /// <summary>
        /// Holds the capacity the current read groups were built for; -1 ensures the first
        /// comparison reports a change until createReadGroup has run.
        /// </summary>
        int m_nCapacity = -1;
        Dictionary<string, int> m_sizeDict = new Dictionary<string, int>();


        public CDataLoggerOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif, IInvokeObject a_IInvokeObject) : base(a_protocolAdapter, a_parentSif, a_IInvokeObject)
        {

        }
        protected override bool isConfigChanged()
        {
            // Read groups are rebuilt whenever the parent's capacity differs from the one used to
            // build them.
            return m_nCapacity != ((CCELDataLoggerSIF)m_parentSif).capacity;
        }
        /// <summary>
        /// 읽기 그룹을 만든다.
        /// 읽기 문자열을 만들어서 CReadWriteParameter를 리턴한다.
        /// </summary>
        /// <returns>읽기 그룹</returns>
        protected override IList<CReadWriteParameter> createReadGroup()
        {
            List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>();
            m_sizeDict.Clear();

            int nOffset = 0;
            m_nCapacity = ((CCELDataLoggerSIF)m_parentSif).capacity;
            // Splits the capacity into chunks of at most maxParametersInByteArray, e.g. capacity
            // 64 with 32 gives two groups of 32, capacity 5 with 3 gives 3 and 2. A capacity of
            // zero yields no groups.
            while (nOffset < m_nCapacity)
            {
                int nCount = ((CCELDataLoggerSIF)m_parentSif).maxParametersInByteArray;  // 이벤트 로거의 경우에는 64개의 이벤트가 있으므로 maxParametersInByteArray = 32를 사용하고, 히스토리의 경우에는 5개이므로 maxParametersInByteArray = 3을 사용한다.
                if (nCount > m_nCapacity - nOffset)
                {
                    // 나머지 파라메터 수 만큼만 읽어들인다.
                    nCount = m_nCapacity - nOffset;
                }
                CReadWriteParameter rwParameter = new CReadWriteParameter { id = ((CCELDataLoggerSIF)m_parentSif).createReadString(nOffset, nCount) };
                rwParameters.Add(rwParameter);
                // Each read string must be unique, or Add throws on a duplicate key.
                m_sizeDict.Add(rwParameter.id, nCount * 4); //32비트(=4바이트) 파라메터이므로, 파라메터 개수에 4를 곱하면, 바이트수가 나온다
                nOffset += nCount;
            }
            return rwParameters;
        }
    }
}
