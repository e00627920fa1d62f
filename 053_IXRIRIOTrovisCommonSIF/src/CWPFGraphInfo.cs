/*
 * Pairs a drawn graph with its value-table metadata and remembers how the graph first looked. Both
 * constructors store the graph and then record its foreground colour, plus dash and point style
 * for point-line graphs, so applyDefaults can later restore them. IDs, conversion factors and data
 * format settings are not kept here: every one of those properties reads or writes the wrapped
 * CValueTableGraphInfo. Two instances built around the same table info therefore share those
 * values.
 */
using System.Collections.Generic;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using System.Windows.Media;
using System.Windows;
using IXRIRIO.SSGUIF;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CWPFGraphInfo
    {
        /// <summary>
        /// The second constructor keeps the caller's instance rather than building a new one.
        /// </summary>
        private CValueTableGraphInfo m_valueTableGraphInfo;
        private CGraph m_graph;
        private Color m_defaultColor;
        private IXRIRIO.SSGUIF.DashStyle m_DefaultDashStyle;
        private TDrawPointStyles m_DefaultDrawPointStyle;



        /// <summary>
        /// Builds the table info from the graph's metadata and axis bound together with the given
        /// ID lists and factors. CSumHistogrammReplaceSIF, for example, passes an X factor of 0 and
        /// null X comm IDs.
        /// </summary>
        public CWPFGraphInfo(CGraph a_graph, IEnumerable<int> a_nXParameterIDs, IEnumerable<int> a_nYParameterIDs, double a_fConvertFactorX, double a_fConvertFactorY, IEnumerable<string> a_strXCommIDs, IEnumerable<string> a_strYCommIDs)
        {
            m_graph = a_graph;
            m_valueTableGraphInfo = new CValueTableGraphInfo(a_graph.graphMetaData, a_graph.axeBound, a_nXParameterIDs, a_nYParameterIDs, a_fConvertFactorX, a_fConvertFactorY, a_strXCommIDs, a_strYCommIDs);
            this.saveDefaults();

        }
        public CWPFGraphInfo(CGraph a_graph, CValueTableGraphInfo a_valueTableGraphInfo)
        {
            m_graph = a_graph;
            this.m_valueTableGraphInfo = a_valueTableGraphInfo;
            this.saveDefaults();
        }
        /// <summary>
        /// foreground must be a SolidColorBrush, or this cast throws during construction. Dash and
        /// point styles are recorded only for a CPointLineGraph; for other graphs these fields keep
        /// their default values.
        /// </summary>
        private void saveDefaults()
        {
            this.m_defaultColor = ((SolidColorBrush)this.graph.foreground).Color;
            if (this.graph is CPointLineGraph)
            {
                m_DefaultDashStyle = this.lineGraph.dashStyle;
                m_DefaultDrawPointStyle = this.lineGraph.drawPointStyle;
            }
        }
        /// <summary>
        /// The point colour is set to the saved foreground colour, so points and line match after a
        /// reset. Visibility is set whatever it was at construction.
        /// </summary>
        public void applyDefaults()
        {
            this.graph.foreground = new SolidColorBrush(this.m_defaultColor);
            if (this.graph is CPointLineGraph)
            {
                this.lineGraph.dashStyle = m_DefaultDashStyle;
                this.lineGraph.drawPointStyle = m_DefaultDrawPointStyle;
                this.lineGraph.drawPointColor = this.m_defaultColor;
            }
            this.graph.Visibility = Visibility.Visible;//default ist immer sichtbar
        }

        /// <summary>
        /// lineGraph and barGraph give typed views of the same graph. The as casts return null for
        /// the other kind, so lineGraph is null for a bar graph.
        /// </summary>
        public CPointLineGraph lineGraph
        {
            get { return this.m_graph as CPointLineGraph; }
        }
        public CBarGraph barGraph
        {
            get { return this.m_graph as CBarGraph; }
        }
        public CGraph graph
        {
            get { return this.m_graph; }
        }
        #region local data fields
        /// <summary>
        /// The conversion factors are read-only here and come from the table info.
        /// </summary>
        public double convertFactorX
        {
            get { return this.m_valueTableGraphInfo.convertFactorX; }
        }
        public double convertFactorY
        {
            get { return this.m_valueTableGraphInfo.convertFactorY; }
        }

        public IList<int> XParameterIDs
        {
            get { return this.m_valueTableGraphInfo.XParameterIDs; }
        }
        public IList<int> YParameterIDs
        {
            get { return this.m_valueTableGraphInfo.YParameterIDs; }
        }
        public IList<string> XCommIDs
        {
            get { return this.m_valueTableGraphInfo.XCommIDs; }
        }
        public IList<string> YCommIDs
        {
            get { return this.m_valueTableGraphInfo.YCommIDs; }
        }
        /// <summary>
        /// The data type, byte order, X value and read limit settings below write straight through
        /// to the table info, so any holder of that table info sees the change.
        /// </summary>
        public CValueTableGraphInfo.DataType dataTypeX
        {
            get { return this.m_valueTableGraphInfo.dataTypeX; }
            set { this.m_valueTableGraphInfo.dataTypeX = value; }
        }
        public CValueTableGraphInfo.DataType dataTypeY
        {
            get { return this.m_valueTableGraphInfo.dataTypeY; }
            set { this.m_valueTableGraphInfo.dataTypeY = value; }
        }
        public CValueTableGraphInfo.ByteOrder byteOrderX
        {
            get { return this.m_valueTableGraphInfo.byteOrderX; }
            set { this.m_valueTableGraphInfo.byteOrderX = value; }
        }
        public CValueTableGraphInfo.ByteOrder byteOrderY
        {
            get { return this.m_valueTableGraphInfo.byteOrderY; }
            set { this.m_valueTableGraphInfo.byteOrderY = value; }
        }
        public CValueTableGraphInfo.XValuesType xvaluesType
        {
            get { return this.m_valueTableGraphInfo.xValuesType; }
            set { this.m_valueTableGraphInfo.xValuesType = value; }
        }
        public double xValuesOffset
        {
            get { return this.m_valueTableGraphInfo.xValuesOffset; }
            set { this.m_valueTableGraphInfo.xValuesOffset = value; }
        }
        public double xValuesInc
        {
            get { return this.m_valueTableGraphInfo.xValuesInc; }
            set { this.m_valueTableGraphInfo.xValuesInc = value; }
        }
        public int maxParametersPerReadX
        {
            get { return this.m_valueTableGraphInfo.maxParametersPerReadX; }
            set { this.m_valueTableGraphInfo.maxParametersPerReadX = value; }
        }
        public int maxParametersPerReadY
        {
            get { return this.m_valueTableGraphInfo.maxParametersPerReadY; }
            set { this.m_valueTableGraphInfo.maxParametersPerReadY = value; }
        }
        public int parameterCount
        {
            get { return this.m_valueTableGraphInfo.parameterCount; }
            set { this.m_valueTableGraphInfo.parameterCount = value; }
        }
        #endregion
    }

}
