using IXRIRIO.IGfAllBase;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// Histogram의 정보를 저장한다.
    /// CBarGraphData: 그려지는 바그래프 데이터
    /// CustomCommIDs: CBaseOnlineThread에서 Communication 시에 사용되는 CommID.
    ///                히스토그램의 경우 X축의 Interval만큼 이다.
    /// CustomParameterIDs: 실제 읽어온 데이터(CommID)를 저장하는 ParameterID.
    ///                     히스토그램의 경우 X축의 Interval만큼 이다.
    /// </summary>
    public class CHistogramGraphInfo : CValueTableGraphInfo
    {
        /// <summary>
        /// Only the getter is public, so callers fill this instance rather than replace it.
        /// </summary>
        public CBarGraphData barGraphData { get; private set; } = new CBarGraphData();
    }
}
