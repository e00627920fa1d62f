/*
 * A GUI-only base that is paired with a separate data core of type TDataCoreType instead of being
 * one. Setting IfSIF4DataCore is the setup step: it stores the core, registers this object as that
 * core's GUI, and builds the WPF element. Until then, dataCore and guiObject are null, and show or
 * hide would fail on the null core.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonSIF
{
    public abstract class CBaseSifWPFGui<TDataCoreType>:IfSIF4GUI
        where TDataCoreType:CBaseSIFDataCore
    {
        protected abstract System.Windows.FrameworkElement createGuiObject();
        public abstract object getMinPrintSize();
        public abstract void print(object a_graphics, object a_Rect);

        protected TDataCoreType dataCore { get; private set; }
        public bool isVisible { get; private set; }

        public IfSIF4DataCore IfSIF4DataCore
        {
            get => dataCore;
            set
            {
                // A value of another type throws InvalidCastException. A null value passes this
                // cast but fails on the SIFGui assignment below.
                dataCore = (TDataCoreType)value;
                dataCore.SIFGui = this;
                // Each assignment builds a new element that replaces the previous one.
                guiObject = createGuiObject();
            }
        }
        public object guiObject { get; private set; }
        public WM_PrintDelegate WM_PrintEvent { get; set; }

        public IInvokeObject invokeObject
        {
            get
            {
                if(guiObject==null)
                    return null;
                // guiObject must be a FrameworkElement or this cast throws.
                return (CWPFInvokeWrapper)(System.Windows.FrameworkElement)guiObject;
            }
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Visibility is stored before the data core's online-mode check, so the check sees the new
        /// value. IfSIF4DataCore must already be set.
        /// </summary>
        public void hide()
        {
            isVisible = false;
            dataCore.verifyOnlineMode();
            onHide();
        }

        public void show()
        {
            isVisible = true;
            dataCore.verifyOnlineMode();
            onShow();
        }

        protected virtual void onHide()
        {
        }

        protected virtual void onShow()
        {
        }
    }
}
