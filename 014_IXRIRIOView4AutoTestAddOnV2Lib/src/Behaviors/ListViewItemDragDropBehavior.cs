/*
 * Adds drag-drop to each ListViewItem of a ListView through commands set on the ListView. Setting
 * ItemDragCommand, ItemDropCommand or DragOverCommand subscribes the ListView's Loaded event. That
 * handler attaches mouse and drag handlers to every generated item, and attaches them again
 * whenever the generator reports ContainersGenerated. Dragging an item past the system threshold
 * runs ItemDragCommand with the selected items and starts a Copy|Move drag, unless the press began
 * over an ignored type. Over a target item, the index comes from the item's position plus the
 * marker's DOWN status. DragOverCommand sets the effect and the shared can-drop flag, and a drop
 * runs ItemDropCommand before the marker is removed.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Behaviors
{
    /// <summary>
    /// ListViewItem들에 대한 Drag and Drop을 제어하는 첨부형 동작 클래스입니다.
    /// XAML에서 이 동작을 ListView의 ItemContainerStyle에 설정하면, ListView의 각 항목에 대해 드래그 앤 드롭 이벤트 핸들러를 자동으로 등록합니다.
    /// - ListViewItem 자체가 드랍 이벤트를 받는 방식
    /// </summary>
    public static class ListViewItemDragDropBehavior
    {
        /// <summary>
        /// Shared by all ListViews using this class; set from the last DragOverCommand result and
        /// read by OnItemDragEnter to decide whether to add the marker.
        /// </summary>
        static bool m_bCanDrop = false;
        /// <summary>
        /// Insert marker currently shown; getDragDropIndex also reads its DOWN/other status to pick
        /// the index.
        /// </summary>
        static Adorner m_InsertMarker;

        #region [IgnoredTypesProperty]
        /// <summary>
        /// Read from the item that raised the mouse move, not from the ListView, so it has to be
        /// set on the ListViewItem (for example in the item container style); the default is an
        /// empty array.
        /// </summary>
        public static readonly DependencyProperty IgnoredTypesProperty = DependencyProperty.RegisterAttached("IgnoredTypes", typeof(Type[]), typeof(ListViewItemDragDropBehavior), new PropertyMetadata(Array.Empty<Type>()));
        public static Type[] GetIgnoredTypes(DependencyObject obj)
        {
            return (Type[])obj.GetValue(IgnoredTypesProperty);
        }

        public static void SetIgnoredTypes(DependencyObject obj, Type[] value)
        {
            obj.SetValue(IgnoredTypesProperty, value);
        }
        #endregion [IgnoredTypesProperty]

        #region [commandChanged]
        /// <summary>
        /// Only the Loaded subscription is managed here; a non-null value re-adds it, and a null
        /// value for any of the three commands removes it. Items get handlers only when Loaded
        /// fires after this.
        /// </summary>
        static void commandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listview)
            {
                listview.Loaded -= ListView_Loaded;
                if (e.NewValue != null)
                {
                    listview.Loaded += ListView_Loaded;
                }
            }
        }
        #endregion [commandChanged]

        #region [DragCommand, DropCommand, DragOverCommand]
        // 각 속성 예시
        public static readonly DependencyProperty ItemDragCommandProperty =
            DependencyProperty.RegisterAttached(
                "ItemDragCommand",
                typeof(ICommand),
                typeof(ListViewItemDragDropBehavior),
                new PropertyMetadata(null, OnItemDragCommandChanged));

        public static void SetItemDragCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(ItemDragCommandProperty, value);
        }
        public static ICommand GetItemDragCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(ItemDragCommandProperty);
        }

        public static readonly DependencyProperty ItemDropCommandProperty =
            DependencyProperty.RegisterAttached(
                "ItemDropCommand",
                typeof(ICommand),
                typeof(ListViewItemDragDropBehavior),
                new PropertyMetadata(null, OnItemDropCommandChanged));

        public static void SetItemDropCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(ItemDropCommandProperty, value);
        }
        public static ICommand GetItemDropCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(ItemDropCommandProperty);
        }
        // 실제 DependencyProperty 변경 시 등록/해제를 처리하는 콜백
        static void OnItemDragCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            commandChanged(d, e);
        }

        // 실제 DependencyProperty 변경 시 등록/해제를 처리하는 콜백
        static void OnItemDropCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            commandChanged(d, e);
        }

        public static readonly DependencyProperty DragOverCommandProperty =
            DependencyProperty.RegisterAttached(
                "DragOverCommand",
                typeof(ICommand),
                typeof(ListViewItemDragDropBehavior),
                new PropertyMetadata(null, OnDragOverCommandChanged));

        public static void SetDragOverCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DragOverCommandProperty, value);
        }

        public static ICommand GetDragOverCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DragOverCommandProperty);
        }

        #endregion [DragCommand, DropCommand, DragOverCommand]

        static void OnDragOverCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 실제 DependencyProperty 변경 시 등록/해제를 처리하는 콜백
            commandChanged(d, e);
        }

        /// <summary>
        /// Attaches handlers to the containers that exist now, then to new ones whenever generation
        /// completes.
        /// </summary>
        static void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ListView listView)
            {
                // 기존에 생성된 항목들
                foreach (var item in listView.Items)
                {
                    if (listView.ItemContainerGenerator.ContainerFromItem(item) is ListViewItem listViewItem)
                    {
                        AttachItemHandlers(listView, listViewItem);
                    }
                }

                // 이후 항목들이 생성되면 등록을 해준다.
                listView.ItemContainerGenerator.StatusChanged += (s, ev) =>
                {
                    // Other generator states are skipped because containers may not exist yet.
                    if (listView.ItemContainerGenerator.Status ==
                        System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        foreach (var item in listView.Items)
                        {
                            // Items that are still virtualized have no container and are skipped
                            // until one is generated.
                            if (listView.ItemContainerGenerator.ContainerFromItem(item) is ListViewItem listViewItem)
                            {
                                AttachItemHandlers(listView, listViewItem);
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so handling the same item again on later
        /// generator passes does not subscribe anything twice.
        /// </summary>
        static void AttachItemHandlers(ListView listView, ListViewItem item)
        {
            item.MouseLeftButtonDown -= OnItemMouseDown;
            item.MouseMove -= OnItemMouseMove;
            item.Drop -= OnItemDrop;
            item.DragLeave -= OnItemDragLeave;
            item.DragEnter -= OnItemDragEnter;
            item.DragOver -= OnItemDragOver;

            item.MouseLeftButtonDown += OnItemMouseDown;
            item.MouseMove += OnItemMouseMove;
            // Each item must allow drop itself, since the items, not the ListView, receive Drop
            // here.
            item.AllowDrop = true;
            item.Drop += OnItemDrop;
            item.DragLeave += OnItemDragLeave;
            item.DragEnter += OnItemDragEnter;
            item.DragOver += OnItemDragOver;
        }

        static void OnItemDragLeave(object a_sender, System.Windows.DragEventArgs a_dragEventArgs)
        {
            ListViewItem targetItem = CPageBase.FindAnchestor<ListViewItem>(a_dragEventArgs.OriginalSource as DependencyObject);
            if (targetItem != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(targetItem);
                if (layer != null && m_InsertMarker != null)
                {
                    layer.Remove(m_InsertMarker);
                    m_InsertMarker = null;
                }

                a_dragEventArgs.Handled = true;
            }
        }

        static void OnItemDragEnter(object a_sender, System.Windows.DragEventArgs a_dragEventArgs)
        {
            ListViewItem targetItem = CPageBase.FindAnchestor<ListViewItem>(a_dragEventArgs.OriginalSource as DependencyObject);
            if (targetItem != null)
            {
                var format = a_dragEventArgs.Data.GetFormats();

                // The marker appears only if the latest drag-over accepted the data.
                if (a_dragEventArgs.Data.GetData(format[0]) != null && m_bCanDrop == true)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(targetItem);
                    if (layer != null && m_InsertMarker == null)
                    {
                        m_InsertMarker = new CInsertMarkAdorner(targetItem, System.Windows.Media.Colors.DarkBlue);
                        layer.Add(m_InsertMarker);
                    }
                }

                a_dragEventArgs.Handled = true;
            }
        }

        static void OnItemDragOver(object a_sender, DragEventArgs e)
        {
            if (a_sender is ListViewItem item)
            {
                // The commands live on the owning ListView, so it is looked up from the item
                // container.
                ListView? listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
                if (listView != null)
                {
                    // The drag is refused unless the command below sets an effect.
                    e.Effects = DragDropEffects.None;

                    if (!e.Data.GetDataPresent(e.Data.GetFormats()[0]))
                        return;

                    object draggedData = e.Data.GetData(e.Data.GetFormats()[0]);
                    if (draggedData == null)
                        return;

                    int targetIndex = getDragDropIndex(listView, item);

                    CDragOverInfo info = new CDragOverInfo
                    {
                        DraggedData = draggedData,
                        TargetIndex = targetIndex,
                        Source = listView.ItemsSource
                    };

                    ICommand dragOverCommand = GetDragOverCommand(listView);
                    if (dragOverCommand != null && dragOverCommand.CanExecute(info))
                    {
                        dragOverCommand.Execute(info);
                        e.Effects = info.DropEffects;
                        // The flag only updates when the command runs; if CanExecute is false it
                        // keeps its previous value.
                        m_bCanDrop = (e.Effects != DragDropEffects.None);

                        if(m_bCanDrop == true)
                        {
                            if(m_InsertMarker is IMyMarker oMarker)
                            {
                                // The marker gets the pointer position relative to the item under
                                // it.
                                oMarker.DoDragOver(e.GetPosition(a_sender as IInputElement));
                            }
                        }

                        e.Handled = true;
                    }
                }
            }
        }

        static Point _dragStartPoint;
        static void OnItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Window-relative, matching the GetPosition(null) used in OnItemMouseMove.
            _dragStartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Walks from the pressed element up through all its visual parents, not only as far as the
        /// item. It returns true if any of them is an instance of an ignored type. For example,
        /// with IgnoredTypes {TextBox}, a press inside a TextBox's inner parts reaches the TextBox
        /// and is ignored.
        /// </summary>
        static bool ShouldIgnore(DependencyObject? source, UIElement element)
        {
            if (source is null)
                return false;

            Type[] types = GetIgnoredTypes(element);
            // A null or empty list means no press is ignored.
            if (types is null || types.Length == 0)
                return false;

            do
            {
                if (types.Any(t => t.IsInstanceOfType(source)))
                    return true;

                source = VisualTreeHelper.GetParent(source);

            } while (source is not null);

            return false;
        }

        static void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                UIElement? element = sender as UIElement;
                if(element != null)
                {
                    // [DragDrop 시작] 기준
                    Vector diff = _dragStartPoint - e.GetPosition(null);

                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // The ignore check happens only once the threshold is crossed, so clicks
                        // inside ignored controls still behave normally.
                        if (ShouldIgnore(e.OriginalSource as DependencyObject, element))
                        {
                            return;
                        }

                        if (sender is ListViewItem item)
                        {
                            var oList = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
                            if (oList == null)
                                return;

                            // 선택 항목 리스트로 복사
                            var selectedItems = oList.SelectedItems.Cast<object>().ToList();
                            // ItemDragCommand is read from the ListView, and it receives the
                            // selected items, not only the item under the pointer.
                            var controller = GetItemDragCommand(oList);
                            if (controller != null && controller.CanExecute(selectedItems))
                            {
                                controller.Execute(selectedItems);
                            }

                            // The payload is keyed under the full name of IList, and the drop
                            // handlers read the first format.
                            DataObject data = new DataObject(typeof(System.Collections.IList), selectedItems);
                            // DoDragDrop blocks until the drag ends; the item drag and drop
                            // handlers run during this call.
                            DragDrop.DoDragDrop(item, data, DragDropEffects.Copy | DragDropEffects.Move);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        static void OnItemDrop(object sender, DragEventArgs e)
        {
            if (sender is ListViewItem item)
            {
                ListView? listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
                if (listView != null)
                {
                    if (!e.Data.GetDataPresent(e.Data.GetFormats()[0]))
                        return;

                    object draggedData = e.Data.GetData(e.Data.GetFormats()[0]);
                    if (draggedData == null)
                        return;

                    // The index may be one past the item when the marker shows DOWN.
                    var targetIndex = getDragDropIndex(listView, item);

                    CDropInfo info = new CDropInfo
                    {
                        DraggedData = draggedData,
                        TargetIndex = targetIndex,
                        Source = listView.ItemsSource
                    };

                    ICommand dropCommand = GetItemDropCommand(listView);
                    if (dropCommand != null && dropCommand.CanExecute(info))
                    {
                        // The event is marked handled only when the command actually runs.
                        dropCommand.Execute(info);
                        e.Handled = true;
                    }

                    // The marker is removed after the command, whether or not the command ran.
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(item);
                    if (layer != null && m_InsertMarker != null)
                    {
                        layer.Remove(m_InsertMarker);
                        m_InsertMarker = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the item's container index, plus one when the marker's status is DOWN. An item
        /// at index 2 gives 3 with DOWN and 2 otherwise. When the item is not a container of this
        /// list, IndexFromContainer gives -1, and that value is returned unchanged.
        /// </summary>
        static int getDragDropIndex(ListView a_ListView, ListViewItem a_Item)
        {
            int targetIndex = a_ListView.ItemContainerGenerator.IndexFromContainer(a_Item);
            if (m_InsertMarker is IMyMarker oMarker)
            {
                CInsertMarkAdorner.EnumMarkset nStatus = oMarker.StatusMarker;
                if (nStatus == CInsertMarkAdorner.EnumMarkset.DOWN &&
                    targetIndex >= 0)
                    targetIndex = targetIndex + 1;
            }
            return targetIndex;
        }
    }
}
