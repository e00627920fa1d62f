/*
 * Combines a SIF data core and its WPF GUI in one object. create registers the object as its own
 * GUI, runs the base data-core creation, then asks the subclass for the GUI element through
 * onCreate. show and hide record visibility, re-check online mode, then call the subclass hooks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
namespace IXRIRIO.TrovisCommonSIF
{
    public abstract class CBaseSIF:CBaseSIFDataCore, IfSIF4GUI
    {
        public bool isVisible { get; private set; }
        public WM_PrintDelegate WM_PrintEvent { get; set; }
        public IfSIF4DataCore IfSIF4DataCore { get; set; }

        public object guiObject { get; private set; }
        /// <summary>
        /// Returns null before create has finished. Otherwise the GUI object must be a
        /// FrameworkElement or the cast throws; the element is then cast to the invoke wrapper.
        /// </summary>
        IInvokeObject IfSIF4GUI.invokeObject { get { if(guiObject == null) return null; return (CWPFInvokeWrapper)(FrameworkElement)guiObject; } }
        
        protected abstract object onCreate(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);

        public abstract object getMinPrintSize();
        public abstract void print(object a_graphics, object a_Rect);

        #region ITrovisSIF interactions

        /// <summary>
        /// SIFGui is set before base.create, so the data core already refers to this object while
        /// it is being created. guiObject stays null until onCreate returns.
        /// </summary>
        public override void create(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            SIFGui = this;
            base.create(a_params, a_applicationInfo);
            guiObject = onCreate(a_params, a_applicationInfo);
        }

        /// <summary>
        /// Left empty here; subclasses put their setup in onCreate.
        /// </summary>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
        }

        #endregion
        
        #region Show and Hide
        /// <summary>
        /// isVisible changes before verifyOnlineMode runs, so that check sees the new state; the
        /// subclass hook runs last.
        /// </summary>
        public void hide()
        {
            isVisible = false;
            verifyOnlineMode();
            onHide();
        }

        public void show()
        {
            isVisible = true;
            verifyOnlineMode();
            onShow();
        }

        protected virtual void onHide(){ }
        protected virtual void onShow(){ }
        #endregion

       
    }
}
