using IXRIRIO;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;


namespace IXRIRIO.CalsaLor.Histogram
{
    /// <summary>
    /// Plain data holder for exporting one histogram; every property is freely settable.
    /// </summary>
    internal class CExportSingleHistrogramData : IExportSingleHistogramData
    {

        #region properties

        /// <summary>
        /// Short name of the histogram.
        /// </summary>
        public String histogramName { get; set; }
        /// <summary>
        /// Name of the x axe.
        /// </summary>
        public String xAxeName { get; set; }
        /// <summary>
        /// Name of the y axe.
        /// </summary>
        public String yAxeName { get; set; }
        /// <summary>
        /// Data of the histogram - name/value pairs.
        /// </summary>
        public KeyValuePair<String, IBaseValueParameter>[] values { get; set; }

        #endregion properties

        #region override System.Object
        /// <summary>
        /// The short name is used as the display text, e.g. in lists.
        /// </summary>
        public override string ToString()
        {
            return histogramName;
        }
        #endregion override

    }
}
