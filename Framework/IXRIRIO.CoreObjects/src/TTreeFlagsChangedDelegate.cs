using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Handler for a change of tree flags; the sender is the tree node.
    /// </summary>
    public delegate void TTreeFlagsChangedDelegate(IBaseTreeNode a_sender, EventArgs a_args);
}
