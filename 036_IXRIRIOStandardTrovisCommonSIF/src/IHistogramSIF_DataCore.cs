namespace IXRIRIO.StandardTrovisCommonSIF
{
	using IXRIRIO.IGfAllBase;
	using System.Collections.Generic;

	/// ------------------------------------------------------------------------
	/// Histogram SIF data core interface.
	public interface IHistogramSIF_DataCore : IIGf_DataCoreBase
	{
		/// <summary>
		/// core access to histograms axe min and max values.
		/// </summary>
		CAxeBound axeBound { get; }
		/// <summary>
		/// core access to bar graph data.
		/// </summary>
		CBarGraphData barGraphData { get; }
		/// <summary>
		/// core access to graph meta data.
		/// </summary>
		IGraphMetaData graphMetaData { get; }

		/// <summary>
		/// core access to additional value tables.
		/// </summary>
		IList<IValueTableGraph> additionalValueTableGraphs { get; }
	}
}
