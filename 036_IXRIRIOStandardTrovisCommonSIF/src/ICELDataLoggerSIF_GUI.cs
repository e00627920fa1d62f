/*
 * Callbacks on a data logger GUI: each update method refreshes one visible part, while isVisible
 * and invokeObject let the caller check and reach the GUI.
 */
namespace IXRIRIO.StandardTrovisCommonSIF
{
    using IXRIRIO.TV4Interfaces;

    public interface ICELDataLoggerSIF_GUI
    {
        IXRIRIO.PureBaseTools.IInvokeObject invokeObject { get; }

        bool isVisible { get; }

        void rebuildGraphs();
        /// <summary>
        /// a_bYAxe chooses between Y and X axes, a_nAxeIndex picks one axis.
        /// </summary>
        void setAxeCurrentRangeCommandHandler(bool a_bYAxe, int a_nAxeIndex, double a_fMin, double a_fMax);
        void setLanguage(string a_strLanguage);
        void updateComment();
        void updateDataLoggerState();
        void updatedData();
        void updatePreTriggerTime();
        void updateTitle();
        void updateXAxe();
        void updateYAxes();
    }
}
