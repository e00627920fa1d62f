using System;
using System.Collections.Generic;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// GUI elements (by name) that are to be highlighted.
    /// </summary>
    public class CFlashGUIElementsEventArgs : EventArgs
    {
        public CFlashGUIElementsEventArgs(IList<string> a_strGUIElementNames)
        {
            flashGUIElements = a_strGUIElementNames;
        }

        public IList<string> flashGUIElements { get; }
    }
}
