using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.View4
{
    /// <summary>
    /// This singelton class cares about Drap&Drop
    /// </summary>
    class CDragNDropManager
    {
        private static CDragNDropManager m_sigelton = new CDragNDropManager();
        private CDragAndDropAdorner m_dragAndDropAdorner;
        private UIElement m_mainVisual;

        /// <summary>
        /// private constructor
        /// </summary>
        private CDragNDropManager()
        {
        }

        /// <summary>
        /// static property dragNDropManager
        /// </summary>
        static public CDragNDropManager dragNDropManager
        {
            get
            {
                return m_sigelton;
            }
        }

        /// <summary>
        /// init this manager
        /// </summary>
        /// <param name="a_mainVisual">the main visual object</param>
        public void init(UIElement a_mainVisual)
        {
            m_mainVisual = a_mainVisual;
            // Without AllowDrop, the main visual raises none of the drag events below.
            m_mainVisual.AllowDrop = true;

            // register Events
            m_mainVisual.PreviewDragOver += new DragEventHandler(m_mainVisual_PreviewDragOver);
            m_mainVisual.DragOver += new DragEventHandler(m_mainVisual_DragOver);
            // Enter and over share one handler, so the "no drop" effect applies from the first
            // moment of a drag.
            m_mainVisual.DragEnter += new DragEventHandler(m_mainVisual_DragOver);
        }

        void m_mainVisual_DragOver(object sender, DragEventArgs e)
        {
            // tells Windows to only display the mouse cursor but not the browse symbol
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Preview events tunnel down before child elements see them, so the adorner follows the
        /// mouse even where a child handles DragOver.
        /// </summary>
        void m_mainVisual_PreviewDragOver(object sender, DragEventArgs e)
        {
            // we move the drag symbol according to the mouse position!
            if (m_dragAndDropAdorner != null)
            {
                Point l_pos = e.GetPosition(m_mainVisual);
                m_dragAndDropAdorner.position = l_pos;
            }
        }

        /// <summary>
        /// adds the drag symbol to the main visual window
        /// </summary>
        /// <param name="a_visual">the visual object that ahould be shown as drag symbol</param>
        public void addDragNDropVisualObject(UIElement a_visual)
        {
            // init must have run first, and the main visual needs an adorner layer. Only the
            // latest adorner is tracked; a previous one is not removed here.
            m_dragAndDropAdorner = new CDragAndDropAdorner(a_visual, m_mainVisual);
            AdornerLayer.GetAdornerLayer(m_mainVisual).Add(m_dragAndDropAdorner);
        }

        /// <summary>
        /// removes the DrahNDropAdorner
        /// </summary>
        public void removeDragNDropVisualObject()
        {
            if (m_dragAndDropAdorner != null)
            {
                // Removing it from the layer ends the drag symbol. Clearing the field stops
                // PreviewDragOver from moving it.
                AdornerLayer.GetAdornerLayer(m_mainVisual).Remove(m_dragAndDropAdorner);
                m_dragAndDropAdorner = null;
            }
        }
    }
}
