/*
 * Hosts a multi-graph layout control for one SIF data core and renders that layout for printing.
 * createGuiObject builds the control from the data model's main table, a value resolver over the
 * model's resource manager and link resolver, and the ModuleDirectory value, and then subscribes
 * to DataChanged. The change handler therefore runs only after the control field is set. Change
 * events are moved onto the UI thread and then reload, rebuild or refresh the control. The two
 * print methods leave the live control alone: each builds a separate control from the same data
 * model and measures or draws that one.
 */
using System;
using IXRIRIO.StandardTrovisCommonSIF;
using System.Windows;
using IXRIRIO.TrovisView4Logic;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.IGfWPF;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using System.Resources;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TermResolver;


namespace IXRIRIO.TrovisCommonSIF
{
    public class CMultiGraphicDiagramSifGui : CBaseSifWPFGui<CMultiGraphicDiagramSif>
    {
        /// <summary>
        /// Assigned in createGuiObject and used again by the change handler, which is subscribed
        /// only after this field is set.
        /// </summary>
        private CMultiGraphManagerControl m_ctrlLayoutManager;

        /// <summary>
        /// Matches each change reason to the work it needs. A new data model is loaded again from
        /// the main table, a language change rebuilds the content, and the remaining listed reason
        /// only refreshes what is shown. Any reason not listed in the switch does nothing.
        /// </summary>
        private void DataCore_DataChanged(object sender, CMultiGraphicDiagramDataChangedEventArgs e)
        {
            try
            {
                // The switch is wrapped in one delegate so the same code can run directly or be
                // sent to the thread that owns the control.
                MethodInvoker action = new MethodInvoker(delegate
                {
                    switch (e.dataChangedReason)
                    {
                        case EMultiGraphicDiagramDataChangedReason.DataModelChanged:
                            String dpp = dataCore.applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
                            m_ctrlLayoutManager.loadFromDataModel((CLayoutTable)dataCore.dataModel.mainTable,
                                new CBaseValueResolver(((CBaseLayoutEngineDataModel)dataCore.dataModel).rm, dataCore.linkResolver), dataCore.linkResolver, dpp);
                            break;
                        case EMultiGraphicDiagramDataChangedReason.LanguageChanged:
                            m_ctrlLayoutManager.rebuildContent();
                            break;
                        case EMultiGraphicDiagramDataChangedReason.LanguageNotChanged:
                            m_ctrlLayoutManager.updateContent();
                            break;
                    }
                });

                // The event can come from a thread other than the one that created the control,
                // and WPF elements may only be used on their owning thread.
                if (invokeObject.isInvokeRequired)
                {
                    invokeObject.invoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (System.Exception exc)
            {
                // Errors are not rethrown; they are passed to the message box provider taken from
                // the application info.
                IXRIRIO.TV4Interfaces.IMessageBoxProvider provider = this.dataCore.applicationInfo.getAdditionalValue("MessageBoxProvider") as IXRIRIO.TV4Interfaces.IMessageBoxProvider;
                provider.Show(exc);

            }
        }

        /// <summary>
        /// appRemoteControl is set before the first load. The DataChanged subscription comes last,
        /// so a change event can never find the control field still null.
        /// </summary>
        protected override FrameworkElement createGuiObject()
        {
            m_ctrlLayoutManager = new CMultiGraphManagerControl();
            m_ctrlLayoutManager.appRemoteControl = dataCore.applicationRemoteControl;
            String dpp = dataCore.applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
            m_ctrlLayoutManager.loadFromDataModel((CLayoutTable)dataCore.dataModel.mainTable, 
                new CBaseValueResolver(((CBaseLayoutEngineDataModel)dataCore.dataModel).rm, dataCore.linkResolver), dataCore.linkResolver, dpp);

            dataCore.DataChanged += this.DataCore_DataChanged;

            return m_ctrlLayoutManager;
        }

        /// <summary>
        /// Returns a Size boxed as Object, measured on a separate control built from the data
        /// model. When the child is a ScrollViewer, the minimum size is read from its content,
        /// because that content's size is what matters, not the scroll viewer around it.
        /// </summary>
        public override Object getMinPrintSize()
        {
            String dpp = dataCore.applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
            CMultiGraphManagerControl tempCtrl = new CMultiGraphManagerControl();
            tempCtrl.loadFromDataModel((CLayoutTable)dataCore.dataModel.mainTable,
                new CBaseValueResolver(((CBaseLayoutEngineDataModel)dataCore.dataModel).rm, dataCore.linkResolver), dataCore.linkResolver, dpp);
            FrameworkElement content = (FrameworkElement)tempCtrl.Child;
            if (tempCtrl.Child is ScrollViewer)
            {
                content = (FrameworkElement)((ScrollViewer)tempCtrl.Child).Content;
            }

            return new Size(content.MinWidth, content.MinHeight);
        }

        /// <summary>
        /// a_graphics must be a DrawingContext and a_Rect a boxed Rect; any other types make the
        /// casts throw InvalidCastException.
        /// </summary>
        public override void print(Object a_graphics, Object a_Rect)
        {
            String dpp = dataCore.applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
            CMultiGraphManagerControl tempCtrl = new CMultiGraphManagerControl();
            tempCtrl.loadFromDataModel((CLayoutTable)dataCore.dataModel.mainTable,
                new CBaseValueResolver(((CBaseLayoutEngineDataModel)dataCore.dataModel).rm, dataCore.linkResolver), dataCore.linkResolver, dpp);
            Viewbox vb = new Viewbox();
            // The alignment is copied from the child before the child is detached below.
            vb.HorizontalAlignment = ((FrameworkElement)tempCtrl.Child).HorizontalAlignment;
            vb.VerticalAlignment = ((FrameworkElement)tempCtrl.Child).VerticalAlignment;
            FrameworkElement content = (FrameworkElement)tempCtrl.Child;
            // A WPF element can have only one parent, so the content is taken out of the control,
            // and out of its ScrollViewer if there is one, before it becomes vb.Child.
            tempCtrl.Child = null;
            if (content is ScrollViewer)
            {
                ScrollViewer sv = (ScrollViewer)content;
                content = (FrameworkElement)sv.Content;
                sv.Content = null;
            }
            // The Viewbox takes the size of the target rectangle and scales the content to fit
            // inside it.
            vb.Width = ((Rect)a_Rect).Width;
            vb.Height = ((Rect)a_Rect).Height;
            vb.Child = content;

            // With Stretch None and an absolute viewbox the size of the rectangle, anchored top
            // left, the brush maps the visual one to one. For a 500 x 300 target, the area from
            // (0,0) to (500,300) is painted unscaled. Only the Viewbox scales the content.
            VisualBrush visual = new VisualBrush(vb);
            visual.Stretch = Stretch.None;
            visual.AlignmentX = AlignmentX.Left;
            visual.AlignmentY = AlignmentY.Top;
            visual.ViewboxUnits = BrushMappingMode.Absolute;
            visual.Viewbox = new Rect(((Rect)a_Rect).Size);

            DrawingContext graphics = (DrawingContext)a_graphics;
            // The null pen draws no outline; the brush fills the rectangle at its position in the
            // drawing context.
            graphics.DrawRectangle(visual, null, (Rect)a_Rect);
        }
    }
}
