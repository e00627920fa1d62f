using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestTree.Utilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// The test design tree: shows the tree items of its view model (Tree), keeps their selection and
/// expansion, asks the item's data for its context menu and runs drag and drop through the view
/// model's controller (DragDropControllerTV1).
/// </summary>
public class ExtendedTreeView : TreeView
{
    private Point m_dragStart;

    public ExtendedTreeView()
    {
        AllowDrop = true;
        // Bound by name, so the DataContext only needs a Tree property.
        SetBinding(ItemsSourceProperty, new Binding("Tree"));
        HierarchicalDataTemplate template = new HierarchicalDataTemplate(typeof(TreeItem)) { ItemsSource = new Binding(nameof(TreeItem.Items)) };
        FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
        // The caption comes from the item's Data, not from the TreeItem itself.
        text.SetBinding(TextBlock.TextProperty, new Binding("Data.Caption"));
        text.SetBinding(ToolTipProperty, new Binding(nameof(TreeItem.ToolTip)));
        template.VisualTree = text;
        ItemTemplate = template;
        Style itemStyle = new Style(typeof(TreeViewItem));
        // Two-way, so selection and expansion made in the view reach the TreeItem, and changes in
        // the TreeItem reach the view.
        itemStyle.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding(nameof(TreeItem.IsSelected)) { Mode = BindingMode.TwoWay }));
        itemStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding(nameof(TreeItem.IsExpanded)) { Mode = BindingMode.TwoWay }));
        ItemContainerStyle = itemStyle;
    }

    /// <summary>
    /// Resolved through dynamic on each use. It is null without a DataContext. A DataContext
    /// without DragDropControllerTV1 throws a RuntimeBinderException.
    /// </summary>
    private DragDropController controller => (DataContext as dynamic)?.DragDropControllerTV1 as DragDropController;

    /// <summary>
    /// Walks up from the hit element to its row. Returns null when the element is not inside a
    /// TreeViewItem.
    /// </summary>
    private static TreeItem itemAt(DependencyObject a_element, out TreeViewItem a_container)
    {
        while (a_element != null && !(a_element is TreeViewItem))
        {
            a_element = VisualTreeHelper.GetParent(a_element);
        }
        a_container = a_element as TreeViewItem;
        return a_container?.DataContext as TreeItem;
    }

    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
        TreeItem item = itemAt(e.OriginalSource as DependencyObject, out TreeViewItem container);
        if (item != null)
        {
            // Selects the row before its menu opens. A new menu is built on each right click, and
            // it is null when Data does not implement IExtendedTreeView.
            item.IsSelected = true;
            container.ContextMenu = (item.Data as IExtendedTreeView)?.CreateContextMenu();
        }
        base.OnPreviewMouseRightButtonDown(e);
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        m_dragStart = e.GetPosition(this);
        base.OnPreviewMouseLeftButtonDown(e);
    }

    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
        base.OnPreviewMouseMove(e);
        Vector moved = e.GetPosition(this) - m_dragStart;
        // A drag starts only with the left button held and a move at least the system drag
        // distance along either axis.
        if (e.LeftButton != MouseButtonState.Pressed || (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
        {
            return;
        }
        TreeItem item = itemAt(e.OriginalSource as DependencyObject, out _);
        DragDropController dragDrop = controller;
        if (item != null && dragDrop?.CanDrag != null && dragDrop.CanDrag(item))
        {
            // DoDragDrop does not return until the drop ends.
            DragDrop.DoDragDrop(this, new DataObject(typeof(TreeItem), item), DragDropEffects.Move);
        }
    }

    /// <summary>
    /// The drop position in percent of the target row's height (0 top, 100 bottom).
    /// </summary>
    private static double verticalPercentage(DragEventArgs e, TreeViewItem a_container)
    {
        // Measures the header row rather than the whole item, so expanded children do not stretch
        // the range. Falls back to the container when there is no PART_Header.
        FrameworkElement header = a_container.Template?.FindName("PART_Header", a_container) as FrameworkElement ?? a_container;
        // For example, Y 5 in a header 20 high gives 25. A height of 0 gives 50.
        return header.ActualHeight > 0 ? e.GetPosition(header).Y * 100 / header.ActualHeight : 50;
    }

    protected override void OnDragOver(DragEventArgs e)
    {
        TreeItem target = itemAt(e.OriginalSource as DependencyObject, out TreeViewItem container);
        DragDropController dragDrop = controller;
        // None when no row is under the pointer or the controller gives no CanDrop.
        e.Effects = target != null && dragDrop?.CanDrop != null ? dragDrop.CanDrop(e, target, verticalPercentage(e, container)) : DragDropEffects.None;
        e.Handled = true;
    }

    protected override void OnDrop(DragEventArgs e)
    {
        TreeItem target = itemAt(e.OriginalSource as DependencyObject, out TreeViewItem container);
        DragDropController dragDrop = controller;
        if (target != null && dragDrop?.Drop != null)
        {
            dragDrop.Drop(e, target, verticalPercentage(e, container));
        }
        e.Handled = true;
    }
}
