namespace IXRIRIO.StandardTrovisCommonSIF
{
	using IXRIRIO.TV4Interfaces;
	using IXRIRIO.IGfAllBase;
	using PureBaseTools;

	/// <summary>
	/// LineXY client interface.
	/// </summary>
	public interface ILineXYSIF_GUI : IIGf_GUI_SIFBase
	{
		/// <summary>
		/// zoom x axe to get all data to view.
		/// </summary>
		void zoomXAxeToContent();
	}
    /// <summary>
    /// LineXY data core. yAxesPureCores holds one core per Y axis, while xAxePureCore is shared by
    /// all graphs.
    /// </summary>
    public interface ILineXYSIF_DataCore : IIGf_DataCoreBase
    {
		/// <summary>
		/// is can edit Line XY graph properties with dialog.
		/// </summary>
		bool isEditGraphPropertiesPossible { get; }

		/// <summary>
		/// graphic informations.
		/// </summary>
		CPointLineGraphInfo[] graphInfos { get; }

		/// <summary>
		/// X axe instrument securitys and properties.
		/// </summary>
		CPureAxeCore xAxePureCore { get; }
		/// <summary>
		/// Y axes instrument securitys and properties.
		/// </summary>
		CPureAxeCore[] yAxesPureCores { get; }
	}
}
