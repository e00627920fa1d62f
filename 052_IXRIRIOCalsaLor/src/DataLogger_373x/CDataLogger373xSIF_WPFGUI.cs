using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.StandardCalsaLor.DataLogger_373x
{
    // 
    // IXRIRIO SIF Composer specific XML tags for this code module -- DO NOT CHANGE
    // <refNamespace name="GUIBaseFramework" />
    //
    public class CDataLogger373xSIF_WPFGUI : CCELDataLoggerSIF_WPFGUI
    {
        /// <summary>
        /// Adds no behaviour of its own; everything comes from the base data logger GUI.
        /// </summary>
        public CDataLogger373xSIF_WPFGUI() : base()
        {
        }
    }
}
