/*
 * Lets a ListView start and accept drag-drop through commands attached to it. Setting DragCommand
 * hooks mouse and drag-enter/leave handlers on the ListView. A mouse move past the system drag
 * threshold over a ListViewItem copies the selected items into a list, passes it to DragCommand,
 * then starts a Move drag. DragOverCommand and DropCommand hook DragOver and Drop, which read the
 * first data format and compute a target index from the pointer's Y position. They then pass a
 * CDragOverInfo or CDropInfo to the command. The drag-over result sets a static can-drop flag,
 * which decides whether DragEnter shows an insert-marker adorner; all ListViews using this class
 * share these static fields.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Behaviors
{
    /// <summary>
    /// ListView에서 Drag-Drop 이벤트를 처리하는 Behavior 클래스입니다.
    /// - ListView 자체가 드랍 이벤트를 받는 방식
    /// </summary>
    public static class ListViewDragDropBehavior
    {
        #region [Field(s)]
        /// <summary>
        /// Window-relative start point (GetPosition(null)) recorded on mouse down and compared on
        /// mouse move; mouse move must measure in the same coordinate space for the threshold test
        /// to mean anything.
        /// </summary>
        static Point _dragStartPoint;
        /// <summary>
        /// Set from the last DragOverCommand result, cleared on DragLeave, and read by DragEnter to
        /// decide whether to add the insert marker.
        /// </summary>
        static bool m_bCanDrop = false;
        /// <summary>
        /// The one insert marker shown at a time; DragEnter only creates one while this is null,
        /// and DragLeave and Drop remove it and reset it to null.
        /// </summary>
        static Adorner m_InsertMarker;
        #endregion [Field(s)]
        #region [Get / Set DragCommandProperty]
        public static readonly DependencyProperty DragCommandProperty =
            DependencyProperty.RegisterAttached("DragCommand", typeof(ICommand), typeof(ListViewDragDropBehavior),
            new PropertyMetadata(null, OnDragCommandChanged));

        public static void SetDragCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DragCommandProperty, value);
        }

        public static ICommand GetDragCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DragCommandProperty);
        }

        /// <summary>
        /// The handlers are removed first so that setting the command again does not subscribe them
        /// twice. DragOver is removed here and added back when a DragOverCommand is set.
        /// </summary>
        static void OnDragCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                listView.DragLeave -= OnDragLeave;
                listView.DragEnter -= DoDragEnterItem;
                listView.DragOver -= OnDragOver;
                listView.MouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                listView.MouseMove -= OnPreviewMouseMove;

                // A null command leaves all the handlers above unsubscribed, so clearing
                // DragCommand turns the drag source off.
                if (e.NewValue != null)
                {
                    listView.DragLeave += OnDragLeave;
                    listView.DragEnter += DoDragEnterItem;
                    listView.MouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    listView.MouseMove += OnPreviewMouseMove;
                }

                // DragOver was removed above, so it is re-added only while a DragOverCommand is
                // set; either property can be set first and the handler still ends up subscribed
                // once.
                if (GetDragOverCommand(listView) != null)
                {
                    listView.DragOver += OnDragOver;
                }
            }
        }

        static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint = e.GetPosition(null);
        }

        static void DoDragOverItem(object a_sender, DragEventArgs a_dragEventArgs)
        {
            FindAnchestor<ListViewItem>(a_dragEventArgs.OriginalSource as DependencyObject);

            var format = a_dragEventArgs.Data.GetFormats();

            // Only the first format the data reports is checked; the marker follows the pointer
            // only while the last drag-over allowed a drop.
            if (a_dragEventArgs.Data.GetDataPresent(format[0]))
            {
                if (a_dragEventArgs.Data.GetData(format[0]) != null && m_bCanDrop == true)
                {
                    if (m_InsertMarker is IMyMarker insertMarker)
                    {
                        insertMarker.DoDragOver(a_dragEventArgs.GetPosition(a_sender as IInputElement));
                    }
                }
            }
        }

        static void OnDragLeave(object sender, DragEventArgs a_dragEventArgs)
        {
            ListViewItem targetItem = FindAnchestor<ListViewItem>(a_dragEventArgs.OriginalSource as DependencyObject);
            // The marker and flag are reset only when the leave is raised from inside a
            // ListViewItem; leaves from other parts of the ListView are ignored.
            if (targetItem != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(targetItem);
                if (layer != null && m_InsertMarker != null)
                {
                    layer.Remove(m_InsertMarker);
                    m_InsertMarker = null;
                }

                // With the flag cleared, the next DragEnter adds no marker until a DragOver
                // command again reports an effect other than None.
                m_bCanDrop = false;
                a_dragEventArgs.Handled = true;
            }
        }

        static void DoDragEnterItem(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListViewItem targetItem = FindAnchestor<ListViewItem>(a_dragEventArgs.OriginalSource as DependencyObject);
            if (targetItem != null)
            {
                var format = a_dragEventArgs.Data.GetFormats();

                // The flag reflects the most recent DragOver, so the marker appears only after the
                // command has accepted the data at least once.
                if (a_dragEventArgs.Data.GetData(format[0]) != null && m_bCanDrop == true)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(targetItem);
                    // The null check keeps entering a second item from stacking another marker
                    // before the first is removed.
                    if (layer != null && m_InsertMarker == null)
                    {
                        m_InsertMarker = new CInsertMarkAdorner(targetItem, Colors.DarkBlue);
                        layer.Add(m_InsertMarker);
                    }
                }

                a_dragEventArgs.Handled = true;
            }
        }


        #endregion [Get / Set DragCommandProperty]
        // FindAscendant를 대체하는 트리 탐색 도우미 메서드
        public static T FindAnchestor<T>(DependencyObject current, string a_strIdentTag = null) where T : DependencyObject
        {
            // Walks up the visual parents from current and returns the first T, or, when a tag is
            // given, the first T whose string Tag equals it. VisualTreeHelper.GetParent throws for
            // objects that are not visuals, and that exception is caught here, so such input
            // returns null as if no match were found.
            try
            {
                if (current != null)
                {
                    do
                    {
                        // If a tag was given and this T's Tag differs, the walk continues upward
                        // instead of stopping.
                        if (current is T)
                        {
                            // Tag 값을 비교
                            if (!string.IsNullOrEmpty(a_strIdentTag))
                            {
                                if (current is FrameworkElement element &&
                                    element.Tag != null &&
                                    element.Tag is string Tag &&
                                    Tag == a_strIdentTag)
                                {
                                    return (T)current;
                                }
                            }
                            else
                            {
                                return (T)current;
                            }
                        }
                        current = VisualTreeHelper.GetParent(current);
                    } while (current != null);
                }
            }
            catch(Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Drag-Drop 을 시작한다<br />
        /// - Drag시 Drag가 될 클래스 List를 만든다<br />
        /// - DragCommand를 실행한다<br />
        /// - Drag-Drop 함수를 실행한다<br />
        /// - 보내는 선택 항목 목록은 DragCommand 가 받는다.<br />
        /// </summary>
        static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePos = e.GetPosition(null);
                // With thresholds of 4, a press at (100,50) and a move to (103,58) gives diff
                // (-3,-8); Y exceeds 4, so the drag starts.
                Vector diff = _dragStartPoint - mousePos;

                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // No drag starts without a selection, because the selected items are the
                    // payload.
                    if (sender is ListView listView && listView.SelectedItems.Count > 0)
                    {
                        // The hit test uses the pointer position relative to the ListView itself.
                        var hit = VisualTreeHelper.HitTest(listView, e.GetPosition(listView));

                        // The drag only starts when the pointer is over a ListViewItem, so
                        // pressing on empty space or a scrollbar and moving does nothing.
                        if (hit == null)
                        {
                            return;
                        }
                        
                        var anchest = FindAnchestor<ListViewItem>(hit.VisualHit);

                        if (anchest == null)
                        {
                            return;
                        }

                        // 선택 항목 리스트로 복사
                        List<object> selectedItems = listView.SelectedItems.Cast<object>().ToList();

                        // 호출하기전에 실행할 Command
                        ICommand dragCommand = GetDragCommand(listView);
                        // DragCommand gets the selected-items list before DoDragDrop runs, so it
                        // can act on the payload first.
                        if (dragCommand != null && dragCommand.CanExecute(selectedItems))
                        {
                            dragCommand.Execute(selectedItems);
                        }

                        // 랩핑해서 보내줘야한다.
                        var dragData = new DataObject(typeof(List<object>), selectedItems);
                        // The DataObject keys the list under the full name of List<object>; drop
                        // handlers read whichever format comes first.
                        try
                        {
                            // DoDragDrop blocks until the drag ends, so this ListView's DragOver
                            // and Drop handlers run during this call.
                            DragDrop.DoDragDrop(listView,
                                                dragData,
                                                DragDropEffects.Move);
                        }
                        catch(InvalidOperationException ex)
                        {
                            // Drag-drop이 이미 시작되었으면 호출에 실패한다 InvalidOperationException
                        }
                    }
                }
            }
        }
        #region [Get / Set DropCommandProperty]

        /// <summary>
        /// Setting DropCommand also sets AllowDrop, which the ListView needs before it raises Drop
        /// at all.
        /// </summary>
        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(ListViewDragDropBehavior),
            new PropertyMetadata(null, OnDropCommandChanged));

        public static void SetDropCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DropCommandProperty, value);
        }

        public static ICommand GetDropCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DropCommandProperty);
        }

        static void OnDropCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                // Removing first keeps repeated sets from subscribing OnDrop twice.
                listView.Drop -= OnDrop;
                if (e.NewValue != null)
                {
                    listView.AllowDrop = true;
                    listView.Drop += OnDrop;
                }
            }
        }

        static void OnDrop(object sender, DragEventArgs e)
        {
            if (sender is ListView listView)
            {
                // The marker is removed before the data checks, so it disappears even when the
                // drop carries no usable data.
                if (m_InsertMarker != null)
                {
                    AdornerLayer markerLayer = AdornerLayer.GetAdornerLayer(m_InsertMarker.AdornedElement);
                    if (markerLayer != null)
                    {
                        markerLayer.Remove(m_InsertMarker);
                    }
                    m_InsertMarker = null;
                }

                if (!e.Data.GetDataPresent(e.Data.GetFormats()[0]))
                    return;

                object draggedData = e.Data.GetData(e.Data.GetFormats()[0]);
                if (draggedData == null)
                    return;

                // A drop below the last item yields Items.Count, which means appending at the end.
                int targetIndex = GetItemIndexAt(listView, e.GetPosition(listView));

                CDropInfo info = new CDropInfo
                {
                    DraggedData = draggedData,
                    TargetIndex = targetIndex,
                    Source = listView.ItemsSource
                };

                // 호출하기전에 실행할 Command
                ICommand dropCommand = GetDropCommand(listView);
                // The command decides from the info what to do with the data; nothing else in this
                // handler changes the list.
                if (dropCommand != null && dropCommand.CanExecute(info))
                {
                    dropCommand.Execute(info);
                }
            }
        }

        #endregion [Get / Set DropCommandProperty]

        #region [Get / Set DragOverCommandProperty]
        public static readonly DependencyProperty DragOverCommandProperty =
            DependencyProperty.RegisterAttached("DragOverCommand", typeof(ICommand), typeof(ListViewDragDropBehavior),
            new PropertyMetadata(null, OnDragOverCommandChanged));

        public static void SetDragOverCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DragOverCommandProperty, value);
        }

        public static ICommand GetDragOverCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DragOverCommandProperty);
        }

        static void OnDragOverCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                listView.DragOver -= OnDragOver;
                if (e.NewValue != null)
                {
                    listView.AllowDrop = true;
                    listView.DragOver += OnDragOver;
                }
            }
        }

        static void OnDragOver(object sender, DragEventArgs e)
        {
            if (sender is ListView listView)
            {
                // The effect starts as None, so the drop is refused unless the command sets
                // DropEffects.
                e.Effects = DragDropEffects.None;

                if (!e.Data.GetDataPresent(e.Data.GetFormats()[0]))
                    return;

                object draggedData = e.Data.GetData(e.Data.GetFormats()[0]);
                if (draggedData == null)
                    return;

                int targetIndex = GetItemIndexAt(listView, e.GetPosition(listView));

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
                    // The flag only changes when the command runs; if CanExecute is false it keeps
                    // its previous value.
                    m_bCanDrop = (e.Effects != DragDropEffects.None);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns the first realized item whose vertical span holds point.Y, comparing against
        /// each container's top in ListView coordinates and its descendant-bounds height. With
        /// 20-pixel items at tops 0, 20 and 40, Y=25 gives 1, and Y=20 gives 0 because the bound is
        /// inclusive. Y=70 matches none and returns 3 (the count). Items without a generated
        /// container are skipped.
        /// </summary>
        static int GetItemIndexAt(ListView listView, Point point)
        {
            for (int i = 0; i < listView.Items.Count; i++)
            {
                if (listView.ItemContainerGenerator.ContainerFromIndex(i) is ListViewItem item)
                {
                    Rect bounds = VisualTreeHelper.GetDescendantBounds(item);
                    Point topLeft = item.TranslatePoint(new Point(0, 0), listView);
                    if (point.Y >= topLeft.Y && point.Y <= topLeft.Y + bounds.Height)
                    {
                        return i;
                    }
                }
            }
            return listView.Items.Count;
        }
        #endregion [Get / Set DragOverCommandProperty]
    }
}
