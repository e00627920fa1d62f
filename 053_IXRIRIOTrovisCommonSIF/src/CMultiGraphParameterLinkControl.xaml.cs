/*
 * Shows a parameter link as a WPF user control with display text and a link of the form "&name"
 * that refers to a tree item through the diagram link resolver. isLinkEditable and isLinkVisible
 * are recalculated by checkLink whenever the link changes, a resolver is assigned, or the resolver
 * raises applyDataEvent. Clicking the hyperlink edits the parameter's tree node through
 * appRemoteControl. It selects only that node for the edit and then restores the previous
 * selection.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Interaction logic for CMultiGraphParameterLinkControl.xaml
    /// </summary>
    public partial class CMultiGraphParameterLinkControl : UserControl
    {
        // Using a DependencyProperty as the backing store for text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty textProperty =
            DependencyProperty.Register("text", typeof(string), typeof(CMultiGraphParameterLinkControl), new FrameworkPropertyMetadata(String.Empty));

        /// <summary>
        /// Every change of link goes through onLinkChanged to checkLink, so the flags follow the
        /// link.
        /// </summary>
        public static readonly DependencyProperty linkProperty =
            DependencyProperty.Register("link", typeof(string), typeof(CMultiGraphParameterLinkControl),
                new FrameworkPropertyMetadata(String.Empty, new PropertyChangedCallback(onLinkChanged)));

        /// <summary>
        /// Both flags default to false, and their CLR setters are private, so checkLink is what
        /// sets them.
        /// </summary>
        public static readonly DependencyProperty isLinkEditableProperty =
            DependencyProperty.Register("isLinkEditable", typeof(bool), typeof(CMultiGraphParameterLinkControl), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty isLinkVisibleProperty =
            DependencyProperty.Register("isLinkVisible", typeof(bool), typeof(CMultiGraphParameterLinkControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Holds the resolver whose applyDataEvent this control subscribes to.
        /// </summary>
        private CMultiGraphicDiagramLinkResolver m_linkResolver;


        /// <summary>
        /// The cast always succeeds, because the callback is registered only for this control type.
        /// </summary>
        static void onLinkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CMultiGraphParameterLinkControl).checkLink();
        }

        /// <summary>
        /// Used only by Hyperlink_Click, so it must be set before the link is clicked.
        /// </summary>
        public IApplicationRemoteControl appRemoteControl { get; set; }



        public CMultiGraphicDiagramLinkResolver linkResolver
        {
            get => m_linkResolver;
            set
            {
                // Assigning the same resolver again does nothing, which keeps the handler from
                // being subscribed twice.
                if (m_linkResolver != value)
                {
                    // Unsubscribes from the old resolver so its data events no longer update this
                    // control.
                    if (m_linkResolver != null)
                        m_linkResolver.applyDataEvent -= m_linkResolver_applyDataEvent;
                    m_linkResolver = value;
                    if (m_linkResolver != null)
                        m_linkResolver.applyDataEvent += m_linkResolver_applyDataEvent;
                    // The node lookup depends on the resolver, so the flags are recalculated on
                    // every change, including a change to null, which resets both to false.
                    checkLink();
                }

            }
        }

        /// <summary>
        /// Fresh data can change a node's lock or visibility state, so the flags are recalculated.
        /// </summary>
        private void m_linkResolver_applyDataEvent(object sender, EventArgs e)
        {
            checkLink();
        }



        public CMultiGraphParameterLinkControl()
        {
            InitializeComponent();

        }

        public string text
        {
            get => (string)GetValue(textProperty);
            set => SetValue(textProperty, value);
        }

        public string link
        {
            get => (string)GetValue(linkProperty);
            set => SetValue(linkProperty, value);
        }

        public bool isLinkEditable
        {
            get => (bool)GetValue(isLinkEditableProperty);
            private set => SetValue(isLinkEditableProperty, value);
        }

        public bool isLinkVisible
        {
            get => (bool)GetValue(isLinkVisibleProperty);
            private set => SetValue(isLinkVisibleProperty, value);
        }


        /// <summary>
        /// Only links starting with "&amp;" can become editable or visible. Any other text leaves
        /// both false. The link setter can call this before the resolver is set, and then an
        /// "&amp;" link stays false until the resolver is assigned.
        /// </summary>
        public void checkLink()
        {
            bool bLinkVisible = false;
            bool bLinkEditable = false;
            // link defaults to String.Empty, so StartsWith is safe until someone sets link to null
            // explicitly.
            if (linkResolver != null && link.StartsWith("&", StringComparison.Ordinal))
            {
                IBaseTreeNode node = linkResolver.getTreeNodeByName(link.Substring(1));
                bLinkEditable = !node.isItemLocked;
                bLinkVisible = node.isItemVisible;
            }

            isLinkEditable = bLinkEditable;
            isLinkVisible = bLinkVisible;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Drops the leading "&" to get the name; the item must implement IBaseParameter, or
            // the cast throws InvalidCastException.
            ITreeItem item = linkResolver.getTreeItemByName(link.Substring(1));
            IBaseParameter iParameter = (IBaseParameter)item;

            // Copies the selection before it is cleared so it can be put back after the edit.
            var oldSelection = new IBaseTreeNode[appRemoteControl.currentSelectedTreeNodes.Count];
            appRemoteControl.currentSelectedTreeNodes.CopyTo(oldSelection, 0);


            appRemoteControl.currentSelectedTreeNodes.Clear();
            appRemoteControl.currentSelectedTreeNodes.Add(iParameter.currentTreeNode);
            appRemoteControl.editCurrentSelectedTreeNodes();
            // Restores the earlier selection in its original order.
            appRemoteControl.currentSelectedTreeNodes.Clear();
            foreach (var node in oldSelection)
                appRemoteControl.currentSelectedTreeNodes.Add(node);

        }
    }
}
