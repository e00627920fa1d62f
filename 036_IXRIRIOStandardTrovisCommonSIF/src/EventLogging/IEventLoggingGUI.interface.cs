namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
	using PureBaseTools;
	/// ------------------------------------------------------------------------
	/// <summary>
	/// event logging SIF GUI client interface.
	/// </summary>
	public interface IEventLoggingGUI
	{
		/// ------------------------------------------------------------------------
		/// <summary>
		/// delete all visible data.
		/// </summary>
		void clearData();

		/// ------------------------------------------------------------------------
		/// <summary>
		/// update visible data.
		/// </summary>
		void updateData();

		/// ------------------------------------------------------------------------
		/// <summary>
		/// update visible language.
		/// </summary>
		void updateLanguage();

		/// ------------------------------------------------------------------------
		/// <summary>
		/// enable controls.
		/// </summary>
		/// <param name="a_bEnable">if the controls are enabled.</param>
		void enableControls(bool a_bEnable);

		/// ------------------------------------------------------------------------
		/// <summary>
		/// current item count selection.
		/// </summary>
		int itemsCountSelection { get; }

		/// ------------------------------------------------------------------------
		/// <summary>
		/// if event logging GUI is visible.
		/// </summary>
		bool isVisible { get;}

        /// <summary>
		/// TRICK: otherwise a InvokeObject would be Null all the time.
		/// in case GUI controlls utilize async call, this has to be overwritten
		/// to return the invoking controll.
		/// </summary>
		IInvokeObject invokeObject{ get; }
	}
}
