/*
 * Extends the base layout manager with three entry types: link buttons, link containers and
 * parameter links; any other entry type is handled by the base class. Button links get checkLink
 * and doLinkAction as callbacks. Both parse the link as a comma-separated list with whitespace
 * removed, where an entry starting with "&" names a tree node and any other entry is a command.
 * checkLink derives the button's visibility and editability from these entries. doLinkAction
 * either edits the named node or runs the command through the remote control. If appRemoteControl
 * is not an IApplicationRemoteControl, it instead opens the directory that holds each named node.
 */
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CMultiGraphManagerControl : IXRIRIO.BaseLayoutEngine.CBaseLayoutManagerControl
    {
        public IApplicationControlManagerBase appRemoteControl { get; set; }

        /// <summary>
        /// Only parameter links can be volatile; both button types report 1 in a_nAddChildrenCount,
        /// and parameter links report 0.
        /// </summary>
        protected override FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            a_nAddChildrenCount = 0;
            a_bVolatile = false;

            // The button and container cases differ only in the flag passed to the
            // CButtonLinkControl constructor.
            if (a_entry.layoutEntryType == CMultiGraphLayoutEntryType.LinkButton)
            {
                CButtonLinkControl linkControl = new CButtonLinkControl(true)
                {
                    linkResolver = m_linkResolver,
                    checkLinkCallback = checkLink,
                    doLinkActionCallback = doLinkAction
                };
                a_nAddChildrenCount = 1;
                return linkControl;
            }

            if (a_entry.layoutEntryType == CMultiGraphLayoutEntryType.LinkContainer)
            {
                var linkControl = new CButtonLinkControl(false)
                { 
                    linkResolver = m_linkResolver,
                    checkLinkCallback = checkLink,
                    doLinkActionCallback = doLinkAction 

                };
               a_nAddChildrenCount = 1;
                return linkControl;
            }

            if (a_entry.layoutEntryType == CMultiGraphLayoutEntryType.ParameterLink)
            {
                // The "as" casts give null when the remote control or the resolver is not of the
                // required type.
                CMultiGraphParameterLinkControl linkControl = new CMultiGraphParameterLinkControl()
                {
                    appRemoteControl = appRemoteControl as IApplicationRemoteControl,
                    linkResolver = m_linkResolver as CMultiGraphicDiagramLinkResolver
                };
                // The text is filled in right away, using the same path as later value updates.
                setValueForFrameworkElement(linkControl, a_entry);
                // The entry value must be a CLString; any other value makes the "as" cast null and
                // the access throws.
                a_bVolatile = m_valueResolver.isVolatile((a_entry.Value.entryValue as CLString).rawValue);
                return linkControl;
            }

            return base.createFrameworkElement(a_entry, out a_bVolatile, out a_nAddChildrenCount);
        }

        protected override void setValueForFrameworkElement(FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry)
        {
            // Parameter links show text parsed from the raw string by the value resolver; every
            // other entry type uses the base handling.
            if (a_entry.layoutEntryType == CMultiGraphLayoutEntryType.ParameterLink)
            {
                (a_frameworkElement as CMultiGraphParameterLinkControl).text = m_valueResolver.parseText((a_entry.Value.entryValue as CLString).rawValue);
                return;
            }

            base.setValueForFrameworkElement(a_frameworkElement, a_entry);
        }

        /// <summary>
        /// The results are ORed over all entries, so one qualifying entry is enough. For example,
        /// "&amp;A,&amp;B" is editable if A or B is unlocked. An empty link still splits into one
        /// empty entry, which is not "&amp;"-prefixed, so the link becomes visible and editable.
        /// </summary>
        private void checkLink(CButtonLinkControl a_sender)
        {
            bool bEditAllowed = true;
            bool bLinkVisible = false;
            bool bLinkEditable = false;

            // Stripping spaces, tabs and line breaks lets "&A, &B" split cleanly into "&A" and
            // "&B".
            string sProcessedValue = a_sender.link.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            string[] commands = sProcessedValue.Split(',');

            foreach (string s in commands)
            {
                if (s.StartsWith("&", StringComparison.Ordinal))
                {
                    // The node name is the text after "&"; the resolver must return a node,
                    // because the node's properties are read without a null check.
                    IBaseTreeNode node = ((IXRIRIO.StandardTrovisCommonSIF.CMultiGraphicDiagramLinkResolver)m_linkResolver).getTreeNodeByName(s.Substring(1));
                    bLinkEditable |= !node.isItemLocked;
                    bLinkVisible |= node.isItemVisible;
                }
                else
                {
                    // bEditAllowed is always true here, so any plain command makes the link both
                    // editable and visible.
                    bLinkEditable |= bEditAllowed;
                    bLinkVisible |= bEditAllowed;
                }
            }

            a_sender.isLinkEditable = bLinkEditable;
            a_sender.isLinkVisible = bLinkVisible;
        }
        private void doLinkAction(CButtonLinkControl a_sender)
        {
            string sProcessedValue = a_sender.link.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            string[] commands = sProcessedValue.Split(',');

            // Entries are handled in the order they appear in the link.
            foreach (string s in commands)
            {
                IApplicationRemoteControl appRemoteControlAFT = appRemoteControl as IApplicationRemoteControl;
                if (appRemoteControlAFT != null)
                {
                    if (s.StartsWith("&", StringComparison.Ordinal))
                    {
                        var node = ((IXRIRIO.StandardTrovisCommonSIF.CMultiGraphicDiagramLinkResolver)m_linkResolver).getTreeNodeByName(s.Substring(1));

                        // The current selection is copied first so it can be restored once the
                        // named node has been edited.
                        var oldSelection = new IBaseTreeNode[appRemoteControlAFT.currentSelectedTreeNodes.Count];
                        appRemoteControlAFT.currentSelectedTreeNodes.CopyTo(oldSelection, 0);

                        appRemoteControlAFT.currentSelectedTreeNodes.Clear();
                        appRemoteControlAFT.currentSelectedTreeNodes.Add(node);
                        // The edit acts on the named node alone, because the selection holds only
                        // that node at this point.
                        appRemoteControlAFT.editCurrentSelectedTreeNodes();

                        appRemoteControlAFT.currentSelectedTreeNodes.Clear();
                        foreach (var item in oldSelection)
                            appRemoteControlAFT.currentSelectedTreeNodes.Add(item);
                    }
                    else
                    {
                        appRemoteControlAFT.executeCommand(s);
                    }
                }
                else
                {
                    // Without an IApplicationRemoteControl, only "&" entries do anything; plain
                    // commands are skipped.
                    if (s.StartsWith("&", StringComparison.Ordinal))
                    {
                        var openDirNode = ((IXRIRIO.StandardTrovisCommonSIF.CMultiGraphicDiagramLinkResolver)m_linkResolver).getTreeNodeByName(s.Substring(1));
                        // A node that is not a directory is replaced by its parent directory, so
                        // the directory containing it is opened.
                        if (openDirNode is not IBaseDirectoryTreeNode)
                            openDirNode = openDirNode.parentDirectoryTreeNode;
                        appRemoteControl.openDirectory(openDirNode as IBaseDirectoryTreeNode);
                    }
                }
            }

        }

    }
}
