using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Controls
{
    /// <summary>
    /// Interaction logic for CTestStepsList.xaml
    /// </summary>
    public partial class CTestStepsList : UserControl
    {
        #region Private member

        /// <summary>
        /// Null means no press position was recorded; the drag threshold test then lets any move
        /// with the left button down start a drag.
        /// </summary>
        private Point? m_DragStartPoint;
        /// <summary>
        /// At most one insert marker exists at a time; null while none is shown. Drop reads its
        /// TOP/bottom state before it is removed.
        /// </summary>
        private Adorner? m_InsertMarker; 

        #endregion Private member

        #region Properties

        /// <summary>
        /// Identifies the <see cref="TestStepViewModels"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TestStepViewModelsProperty =
            DependencyProperty.Register
            (
                nameof(TestStepViewModels),
                typeof(ObservableCollection<CTestStepBaseMainViewModel>),
                typeof(CTestStepsList),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Gets or sets the test step view models.
        /// </summary>
        /// <value>
        /// The test step view models.
        /// </value>
        public ObservableCollection<CTestStepBaseMainViewModel> TestStepViewModels
        {
            // The default value is null, and the delete and drop handlers use this collection
            // directly, so it must be bound before the user deletes or drops steps.
            get => (ObservableCollection<CTestStepBaseMainViewModel>)GetValue(TestStepViewModelsProperty);
            set => SetValue(TestStepViewModelsProperty, value);
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CTestStepsList"/> class.
        /// </summary>
        public CTestStepsList()
        {
            InitializeComponent();
        } 

        #endregion Constructor

        #region PrivateMethods

        /// <summary>
        /// ListView_s the drag over.
        /// </summary>
        /// <param name="a_Sender">The a_ sender.</param>
        /// <param name="a_DragEventArgs">The a_ drag event arguments.</param>
        private void ListView_DragOver(object a_Sender, DragEventArgs a_DragEventArgs)
        {
            // Start from None so the cursor shows no-drop unless the payload is accepted below.
            // Only the first data format is inspected.
            a_DragEventArgs.Effects = DragDropEffects.None;
            if (a_DragEventArgs.Data.GetDataPresent(a_DragEventArgs.Data.GetFormats()[0]))
            {
                object objDragObject = a_DragEventArgs.Data.GetData(a_DragEventArgs.Data.GetFormats()[0]);
                if (objDragObject != null &&
                        objDragObject is List<CTestStepBaseMainViewModel>)
                {
                    a_DragEventArgs.Effects = DragDropEffects.Move;
                    a_DragEventArgs.Handled = true;
                }
            }
        }

        /// <summary>
        /// ListView_s the drop.
        /// </summary>
        /// <param name="a_sender">The a_sender.</param>
        /// <param name="a_dragEventArgs">The a_drag event arguments.</param>
        private void ListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            // This handler does not reorder anything; it only marks a drop of step data as
            // handled. Reordering happens in ListViewItem_Drop.
            CTestStepDragDropData? objDragObject = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as CTestStepDragDropData;
            if (objDragObject != null)
            {
                a_dragEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// ListView_s the mouse move.
        /// </summary>
        /// <param name="a_sender">The a_sender.</param>
        /// <param name="a_mouseEventArgs">The a_mouse event arguments.</param>
        private void ListView_MouseMove(object a_sender, MouseEventArgs a_mouseEventArgs)
        {
            ListView senderAsListView = (ListView)a_sender;

            if (a_mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                Point currentPosition = a_mouseEventArgs.GetPosition(senderAsListView);

                // A drag starts only after the pointer has moved beyond the system drag distance
                // on either axis, so plain clicks still select items.
                if (!m_DragStartPoint.HasValue
                        || (Math.Abs(m_DragStartPoint.Value.X - currentPosition.X) > SystemParameters.MinimumHorizontalDragDistance
                            || Math.Abs(m_DragStartPoint.Value.Y - currentPosition.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    DependencyObject? hitObject = VisualTreeHelper.HitTest(senderAsListView, currentPosition)?.VisualHit;
                    ListViewItem? hitItem = CPageBase.FindAnchestor<ListViewItem>(hitObject, "");
                    // A press over empty list space, or with nothing selected, never starts a
                    // drag.
                    if (hitItem != null && senderAsListView.SelectedItems.Count > 0)
                    {
                        // The selection is copied into a list, so the payload stays fixed while
                        // the drop moves items. The dropped items are moved in this order.
                        List<CTestStepBaseMainViewModel> draggedItems = senderAsListView.SelectedItems.OfType<CTestStepBaseMainViewModel>().ToList();
                        // DoDragDrop blocks until the drag ends, so Handled is set only after the
                        // drop has been processed.
                        DragDrop.DoDragDrop(senderAsListView, new CTestStepDragDropData(TestStepViewModels, draggedItems), DragDropEffects.Move);
                        a_mouseEventArgs.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// ListViewItem_s the preview mouse left button down.
        /// </summary>
        /// <param name="a_sender">The a_sender.</param>
        /// <param name="a_mouseButtonEventArgs">The a_mouse button event arguments.</param>
        private void ListViewItem_PreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            ListView? sender = ItemsControl.ItemsControlFromItemContainer((ListViewItem)a_sender) as ListView;
            m_DragStartPoint = a_mouseButtonEventArgs.GetPosition(sender);
        }

        /// <summary>
        /// ListView_s the key down.
        /// </summary>
        /// <param name="a_Sender">The a_ sender.</param>
        /// <param name="a_KeyEventArgs">The a_ key event arguments.</param>
        private void ListViewItem_KeyDown(object a_Sender, KeyEventArgs a_KeyEventArgs)
        {
            if (a_Sender == null)
                return;

            if(a_KeyEventArgs.Key == Key.Delete)
            {
                // ToList copies the selection first, because removing steps changes SelectedItems
                // while it is being enumerated. Any focused item's Delete key removes every
                // selected step.
                foreach(CTestStepBaseMainViewModel testStep in m_ctrlListView.SelectedItems.Cast<CTestStepBaseMainViewModel>().ToList())
                {
                    TestStepViewModels.Remove(testStep);
                }
            }
        }
        /// <summary>
        /// Solves the drop.
        /// </summary>
        /// <param name="a_Sender">The a_ sender.</param>
        /// <param name="a_DragEventArgs">The a_ drag event arguments.</param>
        private void ListViewItem_Drop(object a_Sender, DragEventArgs a_DragEventArgs)
        {
            ListViewItem item = (ListViewItem)a_Sender;
            ListViewItem sourceItem = CPageBase.FindAnchestor<ListViewItem>((DependencyObject)a_DragEventArgs.OriginalSource);
            if (sourceItem != null)
            {
                // The offset must be read before RemoveAdorner, which sets m_InsertMarker to null.
                // TOP gives -1 and places the steps before the target; any other state gives 0 and
                // places them after it.
                int insertOffset = (m_InsertMarker as IMyMarker)?.StatusMarker == CInsertMarkAdorner.EnumMarkset.TOP ? -1 : 0;
                RemoveAdorner(sourceItem);
                CTestStepDragDropData? objDragData = a_DragEventArgs.Data.GetData(a_DragEventArgs.Data.GetFormats()[0]) as CTestStepDragDropData;
                if (objDragData != null) 
                {
                    // test if the target item belongs to this list
                    if(TestStepViewModels.IndexOf((CTestStepBaseMainViewModel)item.DataContext) >= 0)
                    {
                        // calc final index for drop
                        int insertPosition=TestStepViewModels.IndexOf((CTestStepBaseMainViewModel)sourceItem.DataContext);
                        // Each Move shifts later indices, so the source index is looked up again
                        // for every dragged step.
                        foreach (CTestStepBaseMainViewModel draggedItem in objDragData.DraggedItems)
                        {
                            int sourceIndex = TestStepViewModels.IndexOf(draggedItem);
                            // A step dropped onto its own row stays where it is.
                            if (sourceIndex == insertPosition)
                                continue;
                            // Example: with A,B,C,D, dropping D on B gives position 1+1=2, and
                            // Move(3,2) yields A,B,D,C. With the TOP marker, Move(3,1) yields
                            // A,D,B,C instead.
                            if (sourceIndex > insertPosition)
                                insertPosition++;

                            // Skips the Move when the step already sits at its target index.
                            if(sourceIndex != insertPosition + insertOffset)
                            {
                                TestStepViewModels.Move(sourceIndex, insertPosition + insertOffset);
                            }  
                        }
                    }
                    // Handled is set for any step payload, even when the target is not in this
                    // list, so no other handler processes the drop.
                    a_DragEventArgs.Handled = true;
                }
            }

        }

        /// <summary>
        /// ListViewItem_S the drag leave.
        /// </summary>
        /// <param name="a_Sender">The a_ sender.</param>
        /// <param name="a_DragEventArgs">The a_ drag event arguments.</param>
        private void ListViewItem_DragLeave(object a_Sender, DragEventArgs a_DragEventArgs)
        {
            ListViewItem? sourceItem = CPageBase.FindAnchestor<ListViewItem>((DependencyObject)a_DragEventArgs.OriginalSource);
            if (sourceItem != null)
            {
                // Leaving an item clears the marker, so the next DragEnter can create a new one on
                // the item now under the pointer.
                RemoveAdorner(sourceItem);
                a_DragEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Drags the enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="a_DragEventArgs">The a_ drag event arguments.</param>
        private void ListViewItem_DragEnter(object sender, DragEventArgs a_DragEventArgs)
        {
            ListViewItem? sourceItem = CPageBase.FindAnchestor<ListViewItem>((DependencyObject)a_DragEventArgs.OriginalSource);
            if (sourceItem != null)
            {
                if (a_DragEventArgs.Data.GetData(a_DragEventArgs.Data.GetFormats()[0]) as CTestStepDragDropData != null)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(sourceItem);
                    // The marker is created only when none exists, which keeps a single adorner in
                    // the layer.
                    if (m_InsertMarker == null)
                    {
                        m_InsertMarker = new CInsertMarkAdorner(sourceItem, Colors.DarkBlue);
                        layer.Add(m_InsertMarker);
                    }
                }
                // Handled is set for any enter over an item, even when the payload is not step
                // data.
                a_DragEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// ListViewItem_S the drag over.
        /// </summary>
        /// <param name="a_Sender">The a_ sender.</param>
        /// <param name="a_DragEventArgs">The a_ drag event arguments.</param>
        private void ListViewItem_DragOver(object a_Sender, DragEventArgs a_DragEventArgs)
        {
            a_DragEventArgs.Effects = DragDropEffects.None;
            if (a_DragEventArgs.Data.GetDataPresent(a_DragEventArgs.Data.GetFormats()[0]))
            {
                if (a_DragEventArgs.Data.GetData(a_DragEventArgs.Data.GetFormats()[0]) as CTestStepDragDropData != null)
                {
                    // Item drop targets allow Move and Copy. The list background allows only Move.
                    a_DragEventArgs.Effects = DragDropEffects.Move | DragDropEffects.Copy;
                    IMyMarker? markerInterface = m_InsertMarker as IMyMarker;
                    if (markerInterface != null)
                    {
                        // The position is relative to the hovered item. The marker uses it to set
                        // the TOP or bottom state that the drop reads.
                        markerInterface.DoDragOver(a_DragEventArgs.GetPosition(a_Sender as IInputElement));
                    }
                    a_DragEventArgs.Handled = true;
                }
            }
        }

        /// <summary>
        /// Removes the adorner.
        /// </summary>
        /// <param name="a_Item">The a_ item.</param>
        private void RemoveAdorner(ListViewItem a_Item)
        {
            if (m_InsertMarker == null)
                return;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(a_Item);
            // The field is cleared only when an adorner layer is found; otherwise the marker
            // reference is kept.
            if (layer != null)
            {
                layer.Remove(m_InsertMarker);
                m_InsertMarker = null;
            }
        }

        #endregion PrivateMethods

        #region Records

        /// <summary>
        /// Holds the data transferred while dragging test steps.
        /// </summary>
        public record CTestStepDragDropData
        {
            /// <summary>
            /// Gets or sets the source list.
            /// </summary>
            /// <value>
            /// The source list.
            /// </value>
            public ObservableCollection<CTestStepBaseMainViewModel> SourceList { get; set; }
            /// <summary>
            /// Gets or sets the dragged items.
            /// </summary>
            /// <value>
            /// The dragged items.
            /// </value>
            public List<CTestStepBaseMainViewModel> DraggedItems { get; set; }
            /// <summary>
            /// Initializes a new instance of the <see cref="CTestStepDragDropData"/> class.
            /// </summary>
            /// <param name="a_SourceList">The a_ source list.</param>
            /// <param name="a_DraggedItems">The a_ dragged items.</param>
            public CTestStepDragDropData(ObservableCollection<CTestStepBaseMainViewModel> a_SourceList, List<CTestStepBaseMainViewModel> a_DraggedItems)
            {
                // Both arguments are stored as references. SourceList is the live bound
                // collection, not a snapshot.
                SourceList = a_SourceList;
                DraggedItems = a_DraggedItems;
            }

        }
        #endregion Records
    }
}
