using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A context menu about to open (the menu as a GUI object): handlers may add entries or
    /// cancel the popup.
    /// </summary>
    public class CContextMenuPopupEventArgs : EventArgs
    {
        public CContextMenuPopupEventArgs(object a_contextMenu, TContextMenuPopupSource a_source)
        {
            contextMenu = a_contextMenu;
            contextMenuPopupSource = a_source;
        }

        public object contextMenu { get; }

        public TContextMenuPopupSource contextMenuPopupSource { get; }

        public bool cancelPopup { get; set; }

        /// <summary>The add-on whose view opens the menu.</summary>
        public string addOnName { get; set; }

        /// <summary>What the menu opens on (e.g. the nodes under the mouse).</summary>
        public object popupSituation { get; set; }
    }
}
