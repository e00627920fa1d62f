namespace IXRIRIO.StandardTrovisCommonSIF
{
	/// ------------------------------------------------------------------------
	/// multi-SIF interface for GUI.
	public interface IMultiSIF_GUI
	{
		/// <summary>
		/// Refresh displayed SIF names after they change.
		/// </summary>
		void updateSIFNames();
	}
}
