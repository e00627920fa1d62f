using IXRIRIO.IGfAllBase;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Grid의 구성
    /// 그리드의 axeBound와 레이아웃을 지정한다. 그리드는 최대 2개 까지 가능하다.
    /// </summary>
    public class CGridInfo
    {
        /// <summary>
        /// Both properties are never null by default; CHistogramSelfReadSIF replaces axeBound with
        /// the SIF's own bound so grid and graph share one instance.
        /// </summary>
        public CAxeBound axeBound { get; set; } = new CAxeBound();
        public CGridMetaData gridMetaData { get; set; } = new CGridMetaData();
    }
}
