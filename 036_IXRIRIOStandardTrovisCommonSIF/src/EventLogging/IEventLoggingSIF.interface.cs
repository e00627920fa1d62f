namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
	using System;
	using System.Collections.Generic;
	using IXRIRIO.CoreObjects;
	using IXRIRIO.TV4Interfaces;
	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// event logging SIF interface.
	/// </summary>
	public interface IEventLoggingSIF : IfSIF4DataCore,  IDisposable
	{


		// ========================================================================
		#region EL / main interface

		/// ------------------------------------------------------------------------
		/// <summary>
		/// create a list of Parameter arrays with the specified event logging items.
		/// only parameters in end nodes that are selected (enable = true) are loaded.
		/// if there are no event logging items in a end node the EL SIF will add 
		/// those device end node parameters.
		/// only in device end nodes are event logging items. if a end node parameter is in a
		/// folder the it would not be loaded.
		/// </summary>
		/// <returns>a list of arrays with the specified event logging items that are in the same device.</returns>
		IList<IBaseParameter[]> createEventLoggingItemsList();

		/// ------------------------------------------------------------------------
		/// <summary>
		/// event logging configuration.
		/// </summary>
		CEventLoggingConfiguration eventLoggingConfiguration { get;}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// if EL SIF is active.
		/// </summary>
		bool isOnlineModeActive { get; }


		// ------------------------------------------------------------------------
		/// <summary>
		/// set new translations for a event logging row field.
		/// </summary>
		/// <param name="a_parameter">parameter that has the event logging item in it.</param>
		/// <param name="a_strEventLoggingFieldName">event logging field to set translation for.</param>
		/// <returns> translation of field in a_parameter.</returns>
		string translateEventLoggingItem(IBaseParameter a_parameter, string a_strEventLoggingFieldName);

		/// <summary>
		/// reset all data that is needed for the data readout task.
		/// source for the reset are the parameters from the device.
		/// </summary>
		void resetEventLoggingDataReadOut();

		#endregion // EL / main interface

		/// ------------------------------------------------------------------------

		/// <summary>
		/// Client GUI object
		/// </summary>
		IEventLoggingGUI gui
		{
			// The getter and setter let the GUI attach itself to the SIF after creation and detach
			// later. Callers should check gui for null before using it.
			get;
			set;
		}


		/// <summary>
		/// view model for the head GUI control.
		/// </summary>
		CEventLoggingControlViewModel viewModel { get; }

	}
}
