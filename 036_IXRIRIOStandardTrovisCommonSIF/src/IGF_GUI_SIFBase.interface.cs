namespace IXRIRIO.StandardTrovisCommonSIF
{
	using IXRIRIO.TV4Interfaces;
	using IXRIRIO.IGfAllBase;
	using PureBaseTools;

	/// ------------------------------------------------------------------------
	/// <summary>
	/// IGF GUI SIF interface base.
	/// </summary>
	public interface IIGf_GUI_SIFBase
	{
		/// <summary>
		/// Returns if current window is visible.
		/// </summary>
		bool isVisible { get; }
		/// <summary>
		/// handler for language changing in GUI
		/// </summary>
		void onLanguageChanged();
		/// <summary>
		/// TRICK: otherwise a InvokeObject would be Null all the time.
		/// in case GUI controlls utilize async call, this has to be overwritten
		/// to return the invoking controll.
		/// </summary>
		IInvokeObject invokeObject { get; }

        /// <summary>
        /// Refresh hooks called by the data core when the matching data core values change.
        /// </summary>
        void updateTitleAndComment();

        void updateValueTable();

        void updateShadeMarks();
    }
}
