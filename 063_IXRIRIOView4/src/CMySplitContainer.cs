/*
 * Lets outside code observe the split container's visual children being added or removed. The
 * override lets the base class update first, then raises visualChildrenChangedEvent carrying both
 * objects, either of which may be null.
 */
using System;
using System.Windows;
using Divelements.SandDock;

namespace IXRIRIO.View4
{
    public class CVisualAddRemovEventArgs : EventArgs
    {
        #region Properties

        public DependencyObject visualAdded { get; set; }
        public DependencyObject visualRemoved { get; set; }

        #endregion
    }

    public class CMySplitContainer : SplitContainer
    {
        public event EventHandler<CVisualAddRemovEventArgs> visualChildrenChangedEvent;

        protected override void OnVisualChildrenChanged(DependencyObject a_visualAdded, DependencyObject a_visualRemoved)
        {
            base.OnVisualChildrenChanged(a_visualAdded, a_visualRemoved);

            if (visualChildrenChangedEvent != null)
                visualChildrenChangedEvent(this, new CVisualAddRemovEventArgs() { visualAdded = a_visualAdded, visualRemoved = a_visualRemoved });
        }
    }
}
