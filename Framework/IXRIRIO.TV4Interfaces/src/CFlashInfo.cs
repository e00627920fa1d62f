using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A tree node to highlight in the views.
    /// </summary>
    public class CFlashInfo
    {
        public CFlashInfo(IBaseTreeNode a_treeNode)
        {
            treeNode = a_treeNode;
        }

        public IBaseTreeNode treeNode { get; }

        /// <summary>Colour of the highlight, a name ("Red") or "#AARRGGBB"; null: the default.</summary>
        public string color { get; set; }

        /// <summary>Text shown with the highlight.</summary>
        public string toolTip { get; set; }
    }
}
