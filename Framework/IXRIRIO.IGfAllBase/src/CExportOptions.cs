namespace IXRIRIO.IGfAllBase
{
    public class CExportOptions
    {
        public TExportDecimalSeparator decimalSeparator { get; set; }

        /// <summary>When false, invisible points are written as empty cells whatever invisiblePoints says.</summary>
        public bool hasInvisiblePoints { get; set; }

        public TExportInvisiblePoints invisiblePoints { get; set; }

        /// <summary>When true the y columns carry the graphs' names, else they are "Y1", "Y2", ...</summary>
        public bool hasMoreThanOneGraph { get; set; }

        /// <summary>When true the x values are times (OLE automation dates) and are written as such.</summary>
        public bool hasTimeXAxe { get; set; }

        public TExportXColumns XColumns { get; set; }
    }
}
