using IXRIRIO.SSGUIF;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The line style of a line graph as data; solid unless set.
    /// </summary>
    public class CLineGraphMetaData
    {
        public DashStyle dashStyle { get; set; } = DashStyle.SOLID;
    }
}
