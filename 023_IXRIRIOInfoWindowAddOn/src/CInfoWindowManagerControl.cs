/*
 * Layout manager control that handles the two info window entry types and passes every other type
 * to the base control. Both types build a CButtonLinkControl, with true for LinkButton and false
 * for LinkContainer. Each control gets the link resolver and two callbacks: checkLink sets whether
 * it is editable and visible, and doLinkAction runs its links. A link value is a comma-separated
 * list in which entries starting with "&" name tree nodes and any other entry is sent to the host
 * as a command.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.CoreObjects;
using IXRIRIO.BaseLayoutEngine;

using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.TermResolver;

using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowManagerControl : CBaseLayoutManagerControl
    {
        protected override FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry,
                                                                                    out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            // Both out values are set before any return. Each link control reports one child to
            // add.
            a_nAddChildrenCount = 0;
            a_bVolatile = false;
            if (a_entry.layoutEntryType == CInfoWindowLayoutEntryType.LinkButton)
            {
                CButtonLinkControl ctrlBorder = new CButtonLinkControl(true);
                ctrlBorder.linkResolver = m_linkResolver;
                ctrlBorder.checkLinkCallback = checkLink;
                ctrlBorder.doLinkActionCallback = doLinkAction;

                a_nAddChildrenCount = 1;
                return ctrlBorder;
            }
            if (a_entry.layoutEntryType == CInfoWindowLayoutEntryType.LinkContainer)
            {
                CButtonLinkControl ctrlBorder  = new CButtonLinkControl(false);
                ctrlBorder.linkResolver = m_linkResolver;
                ctrlBorder.checkLinkCallback = checkLink;
                ctrlBorder.doLinkActionCallback = doLinkAction;
                a_nAddChildrenCount = 1;
                return ctrlBorder;
            }

            return base.createFrameworkElement(a_entry, out a_bVolatile, out a_nAddChildrenCount);
        }

        private void checkLink(CButtonLinkControl a_sender)
        {
            bool sourceVisibility = true;

            bool bIsLinkEditable = false;
            bool bIsLinkVisible = false;

            // Whitespace is removed before splitting. For example, "&A, \r\n Cmd" gives "&A" and
            // "Cmd", and "&A" looks up the node "A".
            string[] strLinks = a_sender.link.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "").Split(',');
            
            // The flags are OR-ed across links, so a single editable or visible entry is enough. A
            // command entry always counts as both because sourceVisibility is true. An empty link
            // string splits into one empty entry, which is treated as a command.
            foreach (string link in strLinks)
            {
                if (link.StartsWith("&", StringComparison.Ordinal))
                {
                    // The cast requires m_linkResolver to be a CLinkResolver. A name that resolves
                    // to no tree node throws.
                    IBaseTreeNode treeNode = ((CLinkResolver)m_linkResolver).getTreeNodeByName(link.Substring(1));
                    if (treeNode == null)
                        throw new ArgumentException("Link must be used with a &T link to a parameter or directory and not with a direct parameter link &");

                    bIsLinkEditable |= !treeNode.isItemLocked;
                    bIsLinkVisible |= treeNode.isItemVisible;
                }
                else
                {
                    bIsLinkEditable |= sourceVisibility;
                    bIsLinkVisible |= sourceVisibility;
                }
            }

            a_sender.isLinkEditable = bIsLinkEditable;
            a_sender.isLinkVisible = bIsLinkVisible;
        }

        private void doLinkAction(CButtonLinkControl a_sender)
        {
            string[] strLinks = a_sender.link.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "").Split(',');
            // The enclosing CInfoWindow is found through the visual tree to reach the host's
            // applicationRemoteControl.
            CInfoWindow infoWindow = (CInfoWindow)this.getVisualParentByType(typeof(CInfoWindow));

            foreach (string link in strLinks)
            {
                if (link.StartsWith("&", StringComparison.Ordinal))
                {
                    IBaseTreeNode treeNode = ((CLinkResolver)m_linkResolver).getTreeNodeByName(link.Substring(1));

                    // The current selection is copied, replaced by this node alone so that
                    // editCurrentSelectedTreeNodes acts only on it, and then restored in its
                    // original order.
                    IBaseTreeNode[] selectedNodes = new IBaseTreeNode[infoWindow.applicationRemoteControl.currentSelectedTreeNodes.Count];
                    infoWindow.applicationRemoteControl.currentSelectedTreeNodes.CopyTo(selectedNodes, 0);
                    
                    infoWindow.applicationRemoteControl.currentSelectedTreeNodes.Clear();
                    infoWindow.applicationRemoteControl.currentSelectedTreeNodes.Add(treeNode);
                    infoWindow.applicationRemoteControl.editCurrentSelectedTreeNodes();

                    infoWindow.applicationRemoteControl.currentSelectedTreeNodes.Clear();
                    foreach (IBaseTreeNode n in selectedNodes)
                    {
                        infoWindow.applicationRemoteControl.currentSelectedTreeNodes.Add(n);
                    }
                }
                else
                    infoWindow.applicationRemoteControl.executeCommand(link);
            }
            
        }

    }
}
