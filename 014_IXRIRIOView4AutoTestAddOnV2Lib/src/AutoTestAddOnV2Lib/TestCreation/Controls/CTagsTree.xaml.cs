/*
 * Shows the server's tag hierarchy as a WPF tree where the user picks tags for the bound TagsList
 * and can create, rename, recolor, delete and move tags through CApi. Each server change is
 * followed by BuildTagsTree, which fetches the tags, replaces every tree item with a new
 * CTreeTagItemViewModel and copies current data into MergedTagsList. Because the old objects are
 * discarded, later code finds items again by TagId with findTreeItem instead of keeping
 * references. MergedTagsList joins TagsList with ChildTagsList in MergeLists, and the checkbox,
 * chip and delete handlers keep TagsList and MergedTagsList in step. A search walks the tree
 * lazily through a kept enumerator, and drag-and-drop maps the cursor's height on a row to a move
 * before, after or into the target.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using Xceed.Wpf.Toolkit;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System.Windows.Media;
using System.Collections;
using System.Windows.Threading;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaktionslogik für CTagsTree.xaml
    /// </summary>
    public partial class CTagsTree : UserControl
    {
        // Used to manipulate the UI when the Tags Tree gets (re)loaded from server
        private bool tagsLoading = false;
        /// <summary>
        /// Cached server tags. GetAllTags always assigns a non-null list, so only a call with
        /// reload set to true goes to the server; with reload false the cached list is returned,
        /// and it is empty until the first reload.
        /// </summary>
        private List<CApiTag> Tags = new();
        private CTreeTagItemViewModel RootItem { get; set; }
        /// <summary>
        /// Enumerates the TreeView's top-level items lazily, on each call. A rebuild that clears
        /// and refills the tree while an enumerator built on this is alive can make MoveNext throw
        /// InvalidOperationException, which SearchTagTextNext catches.
        /// </summary>
        private IEnumerable<TreeItem> treeRootItems
        {
            get
            {
                foreach (TreeItem item in m_ctrlTagsTree.Items)
                {
                    yield return item;
                }
            }
        }

        // Search Function
        private string m_strSearchText = "";
        /// <summary>
        /// Current position in the running search. It is created by the SearchTagText setter and
        /// advanced by SearchTagTextNext, so repeated searches continue from the last hit instead
        /// of starting over.
        /// </summary>
        public IEnumerator<TreeItem> m_SearchResultsEnumerable;
        /// <summary>
        /// The delay timer is set up before InitializeComponent, so the drag-enter handlers always
        /// find it configured.
        /// </summary>
        public CTagsTree()
        {
            delayTimer.Interval = TimeSpan.FromMilliseconds(500);
            delayTimer.Tick += DelayTimer_Tick;
            TreeItemsList = new TreeItemList(null);
            this.InitializeComponent();
            m_SearchResultsEnumerable = null;
            m_ctrlTagTextBox.Text = "";


            // Fire-and-forget load: the lambda runs until its first await and the constructor goes
            // on. BuildTagsTree returns without loading while TagsList is still null, and with
            // rebuild false it only uses the cached tag list.
            new Action(async () => {
                await BuildTagsTree(rebuild: false);
            })();

            // The TVI_* drag handlers return early while the matching CanDrag, CanDrop or Drop
            // delegate is null, so drag-and-drop only works once these three are assigned.
            this.DragDropController = new TreeUtilities_MVVM.DragDropController();
            this.DragDropController.CanDrag = new TreeUtilities_MVVM.CanDragHandler(CanDragTV1);
            this.DragDropController.CanDrop = new TreeUtilities_MVVM.CanDropHandler(CanDropTV1);
            this.DragDropController.Drop = new Func<DragEventArgs, TreeItem, double, bool>(DropTV1);

        }
        /// <summary>
        /// Returns the cached tags, or reloads them from the server when reload is true. A null
        /// server answer is stored as an empty list, so the result is never null.
        /// </summary>
        public async Task<List<CApiTag>> GetAllTags(bool reload = false)
        {
            if (Tags == null | reload)
            {
                var tags = await CApi.Instance.GetTagsAllAsync();
                this.Tags = tags ??= new List<CApiTag>();
            }
            return this.Tags;
        }


        protected bool isDragging;
        protected Point startposition;
        protected TreeViewItem treeViewItemToDrag;
        protected readonly DispatcherTimer delayTimer = new DispatcherTimer();
        protected TreeItem treeItemToExpandAfterDelay;
        protected Cursor customCursor;
        private TreeItemDragOverAdorner adorner;

        /// <summary>
        /// The lambda runs only until its first await, so MergeLists runs while the server fetch
        /// may still be pending. When the rebuild finishes, its last loop refreshes the entries
        /// MergeLists has already put into MergedTagsList.
        /// </summary>
        public void ApplyData()
        {
            new Action(async () => {
                await BuildTagsTree(rebuild: true);
            })();
            this.MergeLists();
        }

        /// <summary>
        /// Rebuilds the whole tree from the server tags in two passes: first one view model per tag
        /// keyed by Id, then parent and child links plus the root list. A call made while another
        /// rebuild is running returns at once instead of waiting, so an awaiting caller can go on
        /// before the tree shows its change.
        /// </summary>
        private async Task BuildTagsTree(bool rebuild = true)
        {
            if (tagsLoading)
            {
                return;
            }
            LoadingData = true;
            tagsLoading = true;
            // Without a bound TagsList the tree is not built, because IsAdded below is derived
            // from it.
            if (TagsList == null)
            {
                LoadingData = false;
                tagsLoading = false;
                return;
            }
            try
            {
                // With rebuild true the tags come fresh from the server; with false the cache is
                // used.
                var tags = await GetAllTags(rebuild);
                if (tags == null)
                {
                    LoadingData = false;
                    tagsLoading = false;
                    // A null list is turned into HttpRequestException so it leaves through the
                    // empty catch below, and the finally block clears the loading flags.
                    throw new HttpRequestException("No tags");
                }
                // Clearing here drops every old view model, so references held in TagsList, in the
                // search enumerator or by callers point to objects no longer in the tree.
                m_ctrlTagsTree.Items.Clear();

                var treeItems = new Dictionary<int, TreeItem>();
                foreach (var tag in tags)
                {
                    // A duplicate Id makes Dictionary.Add throw ArgumentException, which the catch
                    // below does not handle; the finally block still resets the flags. A missing
                    // color becomes white, and IsAdded is true when TagsList already holds that
                    // TagId, so checked states survive a rebuild.
                    treeItems.Add(tag.Id, new CTreeTagItemViewModel(null)
                    {
                        Title = tag.Name,
                        TagId = tag.Id,
                        Color = tag.Color ?? "#ffffff",
                        IsAdded = TagsList != null && TagsList.Any(t => t.TagId == tag.Id),
                        IsEnabled = true,
                        LoadingData = false,
                        Position = tag.Position
                    });
                }

                foreach (var tag in tags)
                {
                    if (!treeItems.ContainsKey(tag.Id))
                    {
                        continue;
                    }
                    var treeItem = treeItems[tag.Id];
                    // A tag whose ParentId names a known tag gets that item as Parent; a tag
                    // without ParentId, or with an unknown one, becomes a root. Example: tag 5
                    // with ParentId 2 gets item 2 as Parent, and tag 2 lists 5 in Children, so
                    // item 5 also lands in item 2's Items.
                    if (tag.ParentId.HasValue && treeItems.ContainsKey(tag.ParentId.Value))
                    {
                        treeItem.Parent = treeItems[tag.ParentId.Value];
                    }
                    else
                    {
                        m_ctrlTagsTree.Items.Add(treeItem);
                    }
                    // Child links come from each tag's Children list, not from ParentId, so a
                    // child appears under its parent only if the parent lists it. Ids without a
                    // tag are skipped.
                    foreach (int childId in tag.Children)
                    {
                        if (treeItems.ContainsKey(childId))
                        {
                            treeItem.Items.Add(treeItems[childId]);
                        }
                    }
                }

                // MergedTagsList keeps its own instances, so name, color, position and parent are
                // copied from the fresh items to keep the chips current. A null parent is not
                // copied, so an entry keeps the parent it had.
                foreach (var mergedTag in MergedTagsList)
                {
                    if (treeItems.ContainsKey(mergedTag.TagId))
                    {
                        var treeTag = (CTreeTagItemViewModel)treeItems[mergedTag.TagId];
                        if (treeTag.Parent != null)
                        {
                            mergedTag.Parent = treeTag.Parent;
                        }
                        mergedTag.Title = treeTag.Title;
                        mergedTag.Color = treeTag.Color;
                        mergedTag.Position = treeTag.Position;
                    }
                }
            }
            catch (HttpRequestException)
            {
            }
            finally
            {
                LoadingData = false;
                tagsLoading = false;
            }
        }

        /// <summary>
        /// The TreeView's current selection as a TreeItem, or null when nothing is selected.
        /// </summary>
        public TreeItem SelectedItem
        {
            get
            {
                return (TreeItem)this.m_ctrlTagsTree.SelectedItem;
            }
        }
        /// <summary>
        /// Setting the text starts a new search from the top of the tree and jumps straight to the
        /// first hit.
        /// </summary>
        public string SearchTagText
        {
            set
            {
                m_strSearchText = value;
                m_SearchResultsEnumerable = findTagByNameGenerator(m_strSearchText, this.treeRootItems).GetEnumerator();
                SearchTagTextNext();
            }
            get
            {
                return m_strSearchText;
            }
        }
        /// <summary>
        /// Advances to the next search hit, expands its ancestors, selects it and returns focus to
        /// the text box. After the last hit the call only restarts the enumerator and selects
        /// nothing. Example: with "Alpha" and "alp2" and search "AL", Enter selects Alpha, then
        /// alp2, then nothing, then Alpha again.
        /// </summary>
        private void SearchTagTextNext()
        {
            if (m_SearchResultsEnumerable == null)
            {
                return;
            }
            try
            {
                if (m_SearchResultsEnumerable.MoveNext())
                {
                    var found = m_SearchResultsEnumerable.Current;
                    if (found != null)
                    {
                        found.ExpandAncestors(true);
                        found.IsSelected = true;
                        this.m_ctrlTagTextBox.Focus();
                    }
                }
                else
                {
                    m_SearchResultsEnumerable = findTagByNameGenerator(m_strSearchText, this.treeRootItems).GetEnumerator();
                }
            }
            catch (System.InvalidOperationException)
            {
                m_SearchResultsEnumerable = findTagByNameGenerator(this.SearchTagText, this.treeRootItems).GetEnumerator();
                this.SearchTagTextNext();
            }

        }

        /// <summary>
        /// Async void event handler: the wait inside Debouncer does not block the UI thread.
        /// </summary>
        private async void m_ctrlTagTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox != null && sender!= null)
            {
                string? l_strResult = null;
                // The result variable is set only through this callback, so the binding source is
                // updated only when Debouncer hands back a value.
                await Debouncer.DelayProcessing(
                    textbox.Text,
                    (result) => { l_strResult = result; },
                    delayMilliseconds: 500);
                if(l_strResult != null)
                {
                    // updates binding so validation triggers (without it, validation triggers on each key stroke...)
                    this.m_ctrlTagTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// Opening the popup with an empty tree starts a server reload in the background; the popup
        /// opens at once and the items appear when the rebuild ends.
        /// </summary>
        private void m_ctrlAddTag_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (m_ctrlTagsTree.Items.IsEmpty)
            {
                new Action(async () => {
                    await BuildTagsTree(rebuild: true);
                })();
            }
            m_ctrlTagsTreePopup.IsOpen = true;
            // Shows the current search hit again. Before the first MoveNext, or after a rebuild,
            // it can be null or a detached item.
            var found = m_SearchResultsEnumerable?.Current;
            if (found != null)
            {
                found.ExpandAncestors(true);
                found.IsSelected = true;
            }
            e.Handled = true;
        }

        private void m_ctrlBtnSearchTag_Click(object sender, RoutedEventArgs e)
        {
            SearchTagTextNext();
        }

        /// <summary>
        /// Creates a tag named after the text box under the selected tree item, or as a root when
        /// nothing is selected. An empty name returns early; a name of only spaces is sent.
        /// </summary>
        private async void m_ctrlBtnAddTag_Click(object sender, RoutedEventArgs e)
        {
            LoadingData = true;
            string tagName = m_ctrlTagTextBox.Text;
            int newTagId = -1;
            if (tagName == string.Empty)
            {
                LoadingData = false;
                return;
            }
            try
            {
                var newTag = new CApiTag()
                {
                    Children = new List<int>(),
                    Color = null,
                    Name = tagName,
                    ParentId = SelectedItem == null ? null : ((CTreeTagItemViewModel)SelectedItem).TagId
                };
                // After a successful create the tree is rebuilt from the server, so the new tag
                // can be found by its Id below.
                var createdTag = await CApi.Instance.CreateTagAsync(newTag);
                if (createdTag != null)
                {
                    newTagId = createdTag.Id;
                    await BuildTagsTree(rebuild: true);
                }
                // The text box is cleared only when no HttpRequestException was thrown.
                m_ctrlTagTextBox.Clear();
            }
            catch (HttpRequestException)
            {
            }
            // The id stays -1 when the server call failed or returned null.
            if (newTagId != -1)
            {
                // The rebuild replaced all items, so the new tag is looked up by Id to get its
                // current view model.
                var newItem = findTreeItem(newTagId, this.treeRootItems);
                if (newItem != null)
                {
                    TagsList.Add(newItem);
                    newItem.IsAdded = true;
                    newItem.ExpandAncestors(true);
                    newItem.IsSelected = true;
                    MergedTagsList.Add(newItem);
                }
            }
            else
            {
                // Without a server Id the name is still kept as a grey placeholder with TagId -1.
                // TagsList and MergedTagsList get two separate instances, and the placeholder is
                // never found in the tree.
                TagsList.Add(new CTreeTagItemViewModel(null) { TagId = -1, Color = "#aeaeae", Title = tagName, IsAdded = true, Position = null, Parent = null });
                MergedTagsList.Add(new CTreeTagItemViewModel(null) { TagId = -1, Color = "#aeaeae", Title = tagName, IsAdded = true, Position = null, Parent = null });
            }
            LoadingData = false;
        }

        #region Dependency Properties
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text"
            , typeof(string), typeof(CTagsTree), new PropertyMetadata(null));

        /// <summary>
        /// Default value is "Black", from the metadata below.
        /// </summary>
        public string Color
        {
            get { return (string)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// Set to true around server work and back to false afterwards; BuildTagsTree and the
        /// handlers set it directly and do not count nested calls.
        /// </summary>
        public bool LoadingData
        {
            get { return (bool)GetValue(LoadingDataProperty); }
            set { SetValue(LoadingDataProperty, value); }
        }
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(string), typeof(CTagsTree), new PropertyMetadata("Black"));
        public static readonly DependencyProperty LoadingDataProperty = DependencyProperty.Register(
            "LoadingData", typeof(bool), typeof(CTagsTree),
            new PropertyMetadata(false));

        /// <summary>
        /// Replacing the whole collection runs OnTagsChanged, which updates IsAdded in the tree.
        /// Adding or removing items in the same collection does not run it.
        /// </summary>
        public ObservableCollection<CTreeTagItemViewModel> TagsList
        {
            get { return (ObservableCollection<CTreeTagItemViewModel>)GetValue(CTagsTree.TagsListProperty); }
            set { SetValue(CTagsTree.TagsListProperty, value); }
        }
        public static readonly DependencyProperty TagsListProperty = DependencyProperty.Register(
            "TagsList", typeof(ObservableCollection<CTreeTagItemViewModel>), typeof(CTagsTree),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTagsChanged)));

        /// <summary>
        /// Tags that come from child items; MergeLists reads each entry's FromChild, Count,
        /// ToolTipText, SavedFullPath and Child.
        /// </summary>
        public ObservableCollection<CTreeTagItemViewModel> ChildTagsList
        {
            get { return (ObservableCollection<CTreeTagItemViewModel>)GetValue(CTagsTree.ChildTagsListProperty); }
            set { SetValue(CTagsTree.ChildTagsListProperty, value); }
        }
        public static readonly DependencyProperty ChildTagsListProperty = DependencyProperty.Register(
            "ChildTagsList", typeof(ObservableCollection<CTreeTagItemViewModel>), typeof(CTagsTree));

        /// <summary>
        /// Read-only view of TagsList plus ChildTagsList, built by MergeLists and kept in step by
        /// the add, delete and checkbox handlers.
        /// </summary>
        public ObservableCollection<CTreeTagItemViewModel> MergedTagsList
        {
            get { return m_MergedTagsList; }
        }

        private ObservableCollection<CTreeTagItemViewModel> m_MergedTagsList = new ObservableCollection<CTreeTagItemViewModel>();
        /// <summary>
        /// Raises SelectionChanged with the changed collection as sender and null event arguments,
        /// for every kind of collection change.
        /// </summary>
        protected void OnTagsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is ObservableCollection<CTreeTagItemViewModel> l_collection)
            {
                RoutedEventHandler eventHandler = SelectionChanged;
                if (eventHandler != null)
                {
                    eventHandler(l_collection, null);
                }

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when TagsList is replaced. Tags in the old collection with no matching TagId in the
        /// new one lose IsAdded, every tag in the new one gets IsAdded, and changed items have
        /// their ancestors expanded. Example: old {1, 2} and new {2, 3} clears tag 1, sets tag 3
        /// and leaves tag 2 as it is.
        /// </summary>
        protected static void OnTagsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CTagsTree l_ctagsTree = (CTagsTree)sender;
            if (e.OldValue != null)
            {
                ObservableCollection<CTreeTagItemViewModel> l_TagsList_old = (ObservableCollection<CTreeTagItemViewModel>)e.OldValue;
                // Find tags that have been removed:
                IEnumerable<CTreeTagItemViewModel> l_Recently_Removed_Tags;
                if(e.NewValue!= null)
                {
                    ObservableCollection<CTreeTagItemViewModel> l_TagsList_new = (ObservableCollection<CTreeTagItemViewModel>)e.NewValue;
                    // Removed means no entry in the new collection has the same TagId; entries are
                    // compared by id, not by instance.
                    l_Recently_Removed_Tags = l_TagsList_old.Where(o => l_TagsList_new.FirstOrDefault(n => n.TagId == o.TagId) == null);
                }
                else
                {
                    // With no new collection, every old tag counts as removed.
                    l_Recently_Removed_Tags = l_TagsList_old.AsEnumerable();
                }

                foreach (var tag in l_Recently_Removed_Tags)
                {
                    // Tags not present in the tree, such as placeholders with TagId -1, are
                    // skipped.
                    var treeItem = l_ctagsTree.findTreeItem(tag.TagId, l_ctagsTree.treeRootItems);
                    if(treeItem != null)
                    {
                        if (treeItem.IsAdded)
                        {
                            treeItem.IsAdded = false;
                            treeItem.ExpandAncestors(true);
                        }
                    }
                }
            }
            if (e.NewValue != null)
            {
                ObservableCollection<CTreeTagItemViewModel> newFileMetaData = (ObservableCollection<CTreeTagItemViewModel>)e.NewValue;

                for (int i = 0; i < newFileMetaData.Count; i++)
                {
                    var treeItem = l_ctagsTree.findTreeItem(newFileMetaData[i].TagId, l_ctagsTree.treeRootItems);
                    if (treeItem != null)
                    {
                        if (!treeItem.IsAdded)
                        {
                            treeItem.IsAdded = true;
                            treeItem.ExpandAncestors(true);
                        }
                    }
                }
            }
        }
        protected static void OnItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        public TreeItemList TreeItemsList
        {
            get { return (TreeItemList)GetValue(CTagsTree.ItemsProperty); }
            set { SetValue(CTagsTree.ItemsProperty, value); }
        }
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "TreeItemsList",
            typeof(TreeItemList), typeof(CTagsTree), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsChanged)));

        public event RoutedEventHandler SelectionChanged;
        #endregion

        /// <summary>
        /// Removes a tag chip. The sender is the chip's own view model, and the matching TagsList
        /// entry is found by TagId because it can be a different instance.
        /// </summary>
        private void DeleteChip_Handler(object sender, RoutedEventArgs e)
        {
            var tag = TagsList.FirstOrDefault(x => x.TagId == ((CTreeTagItemViewModel)sender).TagId);
            if (tag == null)
            {
                return;
            }
            var treeItem = findTreeItem(((CTreeTagItemViewModel)sender).TagId, this.treeRootItems);
            if (treeItem != null)
            {
                treeItem.IsAdded = false;
            }
            tag.IsAdded = false;
            TagsList.Remove(tag);
            // Only the entry added for this control is removed; entries from child items
            // (FromChild) stay in MergedTagsList.
            var tagMerged = MergedTagsList.FirstOrDefault(x => x.TagId == ((CTreeTagItemViewModel)sender).TagId && !x.FromChild);
            if (tagMerged != null)
            {
                MergedTagsList.Remove(tagMerged);
            }
        }

        #region DragDrop

        protected void UpdateControlTreeNode(TreeItem parentSourceObject, TreeItem parentDropTarget)
        {

        }
        /// <summary>
        /// Moves a dragged tag according to where it was dropped on the target row: under 20
        /// percent of the header height puts it before the target, over 80 percent after it,
        /// anything between makes it the target's last child. It returns true before the server
        /// answers; each branch patches the tag's parent and position, then rebuilds and expands
        /// the moved tag.
        /// </summary>
        private bool DropTV1(DragEventArgs e, TreeItem dropTarget, double verticalPercentage)
        {
            object dropData = e.Data.GetData(typeof(CTreeTagItemViewModel));
            CTreeTagItemViewModel l_dropData = dropData as CTreeTagItemViewModel;
            if (l_dropData is null)
            {
                return false;
            }
            // Dropping an item on itself is refused.
            if (dropTarget == dropData)
            {
                return false;
            }

            // The tag is taken out of its old parent's Items first; a root tag has no parent, so
            // nothing is removed here.
            TreeItem parentSourceObject = l_dropData.Parent;
            if (parentSourceObject != null)
            {
                if (parentSourceObject.Items != null)
                    l_dropData.Parent.Items.Remove(l_dropData);
            }


            if (verticalPercentage < 20)
            {
                var ti = dropTarget.Parent == null
                ? m_ctrlTagsTree.Items.OfType<TreeItem>().ToList()
                : dropTarget.Parent.Items.ToList();

                var index = ti.IndexOf(dropTarget);
                ti.Insert(index, l_dropData);

                // The tag takes the target's position, so the target and the ones after it move
                // down. Example: target Position 3 sends position 3; a null or negative position
                // sends 0.
                var newPos = ((CTreeTagItemViewModel)dropTarget).Position >= 0
                    ? ((CTreeTagItemViewModel)dropTarget).Position
                    : 0;

                // The parent is the target's parent, or null when the target is a root, so the tag
                // becomes the target's sibling.
                int? parentTagId = dropTarget?.Parent == null ? null : ((CTreeTagItemViewModel)dropTarget.Parent).TagId;
                new Action(async () =>
                {
                    await CApi.Instance.PatchTagParentAsync(
                        a_nTagId: l_dropData.TagId,
                        a_nNewParentTagId: parentTagId,
                        a_nNewTagPosition: newPos
                    );
                    // Rebuild with the default rebuild true, so the tree is read back from the
                    // server after the patch.
                    await BuildTagsTree();
                    // The rebuild created new items, so the moved tag is found again by TagId
                    // before its ancestors are expanded.
                    var srcTreeItem = findTreeItem(l_dropData.TagId, this.treeRootItems);
                    if (srcTreeItem != null)
                    {
                        srcTreeItem.ExpandAncestors(true);
                    }

                })();

                if (parentSourceObject != null)
                {
                    if(dropTarget?.Parent != null)
                    {
                        UpdateControlTreeNode(parentSourceObject, dropTarget.Parent);
                    }
                }
            }
            else if (verticalPercentage > 80)
            {
                var ti = dropTarget.Parent == null
                ? m_ctrlTagsTree.Items.OfType<TreeItem>().ToList()
                : dropTarget.Parent.Items.ToList();

                var index = ti.IndexOf(dropTarget);
                ti.Insert(index + 1, l_dropData);

                // Same parent as the target, and the tag is placed one position after it. Example:
                // target Position 4 sends position 5.
                int? parentTagId = dropTarget.Parent == null ? null : ((CTreeTagItemViewModel)dropTarget.Parent).TagId;
                new Action(async () =>
                {
                    await CApi.Instance.PatchTagParentAsync(
                        a_nTagId: l_dropData.TagId,
                        a_nNewParentTagId: parentTagId,
                        a_nNewTagPosition: ((CTreeTagItemViewModel)dropTarget).Position + 1
                    );
                    await BuildTagsTree();
                    var srcTreeItem = findTreeItem(l_dropData.TagId, this.treeRootItems);
                    if (srcTreeItem != null)
                    {
                        srcTreeItem.ExpandAncestors(true);
                    }

                })();
                if (parentSourceObject != null)
                {
                    if (dropTarget.Parent != null)
                    {
                        UpdateControlTreeNode(parentSourceObject, dropTarget.Parent);
                    }
                }
            }
            else
            {

                // The tag is added to the target's children before the lambda runs, so Items.Count
                // - 1 in the lambda is the index of the new last child. Example: a target with two
                // children has three after the add, so position 2 is sent.
                dropTarget.Items.Add(l_dropData);
                new Action(async () =>
                {
                    await CApi.Instance.PatchTagParentAsync(
                       a_nTagId: l_dropData.TagId,
                       a_nNewParentTagId: ((CTreeTagItemViewModel)dropTarget).TagId,
                       a_nNewTagPosition: dropTarget.Items.Count - 1
                   );
                    await BuildTagsTree();
                    var srcTreeItem = findTreeItem(l_dropData.TagId, this.treeRootItems);
                    if (srcTreeItem != null)
                    {
                        srcTreeItem.ExpandAncestors(true);
                    }
                })();
                if (parentSourceObject != null)
                {
                    UpdateControlTreeNode(parentSourceObject, dropTarget.Parent);
                }
            }
            return true;
        }

        /// <summary>
        /// Allows a move only onto a CTreeTagItemViewModel row and only when the dragged data is a
        /// TreeItem; anything else shows no drop effect.
        /// </summary>
        private DragDropEffects CanDropTV1(DragEventArgs e, TreeItem dropTarget, double verticalPercentage)
        {
            var dropData = e.Data.GetData(typeof(CTreeTagItemViewModel));
            if (dropTarget is not CTreeTagItemViewModel)
            {
                return DragDropEffects.None;
            }

            if (dropData is TreeItem || dropData is CTreeTagItemViewModel)
            {
                return DragDropEffects.Move;
            }

            return DragDropEffects.None;
        }
        /// <summary>
        /// Only CTreeTagItemViewModel items can be dragged.
        /// </summary>
        private bool CanDragTV1(TreeItem itemToDrag)
        {
            if (itemToDrag is not CTreeTagItemViewModel)
            {
                return false;
            }

            return true;
        }

        public DragDropController DragDropController { get; set; }

        #endregion

        private static readonly TimeSpan EDIT_CLICK_TIME = new TimeSpan(0,0,0,0,500);
        private DateTime m_LastClickTime = DateTime.MinValue;
        #region m_ctrlTree

        public event RoutedEventHandler SelectItemEvent;
        /// <summary>
        /// Resets the click time and passes the TreeView's current selection on to SelectItemEvent
        /// as the sender.
        /// </summary>
        protected void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.m_LastClickTime = DateTime.MinValue;
            SelectItemEvent?.Invoke(this.m_ctrlTagsTree.SelectedItem, e);
        }

        protected void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region UserTree TreeView.ItemTemplate


        /// <summary>
        /// Toggles edit mode for the tag whose view model is in the clicked Button's Tag. When the
        /// tag is already in edit mode, the change is saved to the server before the flag is
        /// switched off.
        /// </summary>
        private async void EditTagText(object sender, RoutedEventArgs e)
        {
            LoadingData = true;
            var treeItem= ((sender) as System.Windows.Controls.Button).Tag as TreeItem;
            var tag = treeItem as CTreeTagItemViewModel;
            if (tag.Edit)
            {
                await updateTagApi(treeItem);
            }
            tag.Edit = !tag.Edit;
            LoadingData = false;
            e.Handled = true;
        }

        /// <summary>
        /// Deletes the tag in the clicked button's Tag after a Yes in the confirmation box. On
        /// success it rebuilds the tree, selects the former parent again and removes the tag from
        /// TagsList and MergedTagsList.
        /// </summary>
        private async void DeleteTag(object sender, RoutedEventArgs e)
        {
            CApiTag? deletedTag = null;

            var treeItem = ((sender) as System.Windows.Controls.Button).Tag as CTreeTagItemViewModel;
            if (treeItem == null)
            {
                return;
            }
            // The parent is kept before the rebuild, because its TagId is needed afterwards to
            // find the parent's new instance.
            var parentTag = treeItem?.Parent as CTreeTagItemViewModel;

            if (System.Windows.MessageBox.Show($"Delete Tag: \"{treeItem.Title}\"?\n" +
                $"All Sub Tags (if any) will be shifted to root.\n" +
                $"The tag will be permanently deleted from the server and cannot be referenced by a test again."
                , "Confirm Tag Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }
            LoadingData = true;
            try
            {
                deletedTag = await CApi.Instance.DeleteTagAsync(treeItem.TagId);
                if(deletedTag != null)
                {
                    await BuildTagsTree(rebuild: true);
                }
            }
            catch (HttpRequestException ex)
            {
            }

            // The parent is selected and expanded, its first child is made visible, and the popup
            // is reopened with focus in the text box so the user sees where the tag was.
            if(deletedTag != null && parentTag != null)
            {
                var treeParent = findTreeItem(parentTag.TagId, this.treeRootItems);
                if (treeParent != null)
                {
                    var treeParentChildFirst = treeParent.Items.FirstOrDefault();
                    if (treeParentChildFirst != null)
                    {
                        treeParentChildFirst.ExpandAncestors(true);
                    }
                    treeParent.IsSelected = true;
                    treeParent.ExpandAncestors(true);
                }
                m_ctrlTagTextBox.Focus();
                m_ctrlTagsTreePopup.IsOpen = true;
            }
            if (deletedTag != null)
            {
                var tag = this.TagsList.FirstOrDefault(t => t.TagId == deletedTag.Id);
                if (tag != null)
                {
                    TagsList.Remove(tag);
                }
                // Only the entry added for this control is removed; entries that came from child
                // items (FromChild) stay.
                var tagMerged = this.MergedTagsList.FirstOrDefault(x => x.TagId == deletedTag.Id && !x.FromChild);
                if (tagMerged != null)
                {
                    this.MergedTagsList.Remove(tagMerged);
                }
            }
            e.Handled = true;
            LoadingData = false;
        }

        #endregion

        #region Custom Context Menu

        private void RootContextMenu_Opened(object sender, RoutedEventArgs e)
        {

        }

        #endregion
        #region TreeViewItem.ItemContainerStyle
        /// <summary>
        /// A right-click selects the row first, so anything acting on the selection works on the
        /// clicked item.
        /// </summary>
        protected void TVI_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tvi = (sender as TreeViewItem);
            if (tvi != null)
            {
                tvi.IsSelected = true;
                e.Handled = true;
            }
        }

        protected void TVI_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void TreeViewItem_Dragging(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Stores the press point and the row, which TVI_MouseMove compares to decide if a drag
        /// begins.
        /// </summary>
        protected void TVI_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.startposition = e.GetPosition(this);
            this.treeViewItemToDrag = sender as TreeViewItem;
            isDragging = false;
        }

        private void TreeViewItem_Drop(object sender, RoutedEventArgs e)
        {
        }
        private void TreeViewItem_PreviewDragLeave(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Starts a drag when the left button is held on the same row that was pressed and the
        /// mouse has moved. Any difference from the stored point, even one pixel, counts as moving.
        /// </summary>
        protected void TVI_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.DragDropController?.CanDrag == null)
            {
                return;
            }

            // This all implements how to handle dragging.
            var tvi = sender as TreeViewItem;
            if (tvi == null
                || tvi != this.treeViewItemToDrag)
            {
                return;
            }

            Point currentPosition = e.GetPosition(this);
            this.isDragging = currentPosition != this.startposition;

            // At this point in the method we know the mouse has been moved by some amount, but we don't
            // know whether or not we're supposed to do a "drag" - yet. For that we need to run a test to see if
            // the object we're dragging does allow dragging. We do that below in the call to DragDropController.CanDrag

            var itemToDrag = tvi.DataContext as TreeItem; // this is the model that we are dragging
            var mouseLeftButtonState = e.LeftButton;
            if (mouseLeftButtonState == MouseButtonState.Pressed
                && this.isDragging
                && (this.DragDropController.CanDrag.Invoke(itemToDrag)))
            {
                // The scroll buttons are shown only during a drag; their DragOver handlers scroll
                // the tree by one line.
                ScrollUpBtn.Visibility = Visibility.Visible;
                ScrollDownBtn.Visibility = Visibility.Visible;

                // DoDragDrop blocks until the drop or cancel is done, so the lines after it are
                // the cleanup for the finished drag.
                DragDrop.DoDragDrop(tvi, itemToDrag, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Scroll);

                ScrollUpBtn.Visibility = Visibility.Collapsed;
                ScrollDownBtn.Visibility = Visibility.Collapsed;

                if (this.adorner != null)
                {
                    this.adorner.Remove();
                    this.adorner = null;
                }

                // Clearing the cursor makes TVI_GiveFeedback build a new one for the next drag.
                customCursor = null;
            }
        }
        #endregion
        #region TreeViewItem DragDrop
        /// <summary>
        /// During a move it shows a cursor made once per drag from the source control; for other
        /// effects, or when no cursor can be made, the default cursors are used.
        /// </summary>
        protected void TVI_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)sender;
            if (e.Effects.HasFlag(DragDropEffects.Move))
            {
                if (this.customCursor == null)
                {
                    this.customCursor = CursorHelper.CreateCursor(e.Source as Control);
                }

                if (this.customCursor != null)
                {
                    e.UseDefaultCursors = false;
                    Mouse.SetCursor(customCursor);
                }
            }
            else
            {
                e.UseDefaultCursors = true;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Focuses a newly selected row and scrolls it into view, so the search and the
        /// select-after-rebuild code make the selected tag visible.
        /// </summary>
        protected async void TVI_Selected(object sender, RoutedEventArgs e)
        {

            TreeViewItem tvi = (TreeViewItem)sender;
            if (tvi.IsSelected && !tvi.IsFocused)
            {
                tvi.Focus();
                tvi.BringIntoView();
            }
            await Task.Delay(TimeSpan.FromMilliseconds(20));
        }
        /// <summary>
        /// Creates the insertion marker on the row's header when a drag enters and no marker exists
        /// yet; TVI_DragOver then moves it as the cursor moves.
        /// </summary>
        protected void TVI_DragEnter(object sender, DragEventArgs e)
        {
            if (this.DragDropController?.CanDrop == null)
            {
                return;
            }
            TreeViewItem tvi = (TreeViewItem)sender;
            TreeItem dropTarget = (TreeItem)tvi.DataContext;
            if (this.adorner == null)
            {
                Point ptCursor = e.GetPosition(tvi);
                FrameworkElement? e_header = tvi.Template.FindName("PART_Header", tvi) as FrameworkElement;
                double headerHeight = e_header?.ActualHeight ?? tvi.ActualHeight;
                object dropData = e.Data.GetData(typeof(TreeItem));
                // The cursor height as a percentage of the header height. Example: Y = 6 on a
                // 24-pixel header gives 25. The whole row height is used when the template has no
                // PART_Header.
                double verticalPercentage = ptCursor.Y * 100 / headerHeight;
                this.adorner = new TreeItemDragOverAdorner(e_header, verticalPercentage);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Each newly entered row restarts the 500 ms timer, so a row is expanded only when the
        /// cursor stays over it that long.
        /// </summary>
        protected void TVI_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // mittels Verzögerung wird ein längeres Ausführen in sender verhindert
            CTreeTagItemViewModel dropTarget = (CTreeTagItemViewModel)((TreeViewItem)sender).DataContext;
            if (dropTarget != this.treeItemToExpandAfterDelay)
            {
                this.delayTimer.Stop();
                this.treeItemToExpandAfterDelay = dropTarget;
                this.delayTimer.Start();
            }
        }

        /// <summary>
        /// Stops the timer so it fires only once, then expands the row that was entered last. That
        /// row stays stored, so entering the same row again does not restart the timer.
        /// </summary>
        protected void DelayTimer_Tick(object sender, EventArgs e)
        {
            this.delayTimer.Stop();
            if (this.treeItemToExpandAfterDelay != null)
            {
                this.treeItemToExpandAfterDelay.IsExpanded = true;
            }
        }
        /// <summary>
        /// Removes the marker and cursor first, then calls the drop logic with the cursor height as
        /// a percentage of the header, the same measure DragOver uses.
        /// </summary>
        protected void TVI_Drop(object sender, DragEventArgs e)
        {
            if (this.DragDropController?.Drop == null)
            {
                return;
            }
            TreeViewItem tvi = (TreeViewItem)sender;
            CTreeTagItemViewModel dropTarget = (CTreeTagItemViewModel)tvi.DataContext;
            Point ptCursor = e.GetPosition(tvi);
            FrameworkElement? e_header = (tvi.Template.FindName("PART_Header", tvi) as FrameworkElement);
            double headerHeight = e_header?.ActualHeight ?? tvi.ActualHeight;

            if (this.adorner != null)
            {
                this.adorner.Remove();
                this.adorner = null;
            }

            customCursor = null;
            this.DragDropController.Drop(e, dropTarget, (ptCursor.Y / headerHeight) * 100);
            e.Handled = true;
        }

        /// <summary>
        /// Sets the shown effect from CanDrop for the current height and moves the marker to the
        /// same percentage, so the marker and the later drop zone match.
        /// </summary>
        protected void TVI_DragOver(object sender, DragEventArgs e)
        {
            if (this.DragDropController?.CanDrop == null)
            {
                return;
            }
            TreeViewItem tvi = (TreeViewItem)sender;
            CTreeTagItemViewModel dropTarget = (CTreeTagItemViewModel)tvi.DataContext;
            Point ptCursor = e.GetPosition(tvi);
            FrameworkElement? e_header = (tvi.Template.FindName("PART_Header", tvi) as FrameworkElement);
            double headerHeight = e_header?.ActualHeight ?? tvi.ActualHeight;
            double verticalPosition = ptCursor.Y * 100 / headerHeight;

            double verticalPercentage = verticalPosition;
            e.Effects = this.DragDropController.CanDrop(e, dropTarget, verticalPercentage);

            if (this.adorner != null)
            {
                this.adorner.Update(verticalPercentage);
            }

            e.Handled = true;
        }

        protected void TV_DragOver(object sender, DragEventArgs e)
        {
            // we want to disable dropping on the Treeview itself (but not its TreeViewItems)
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// The marker is removed on leaving a row; TVI_DragEnter creates a new one for the next
        /// row.
        /// </summary>
        protected void TVI_DragLeave(object sender, DragEventArgs e)
        {
            if (this.adorner != null)
            {
                this.adorner.Remove();
                this.adorner = null;
            }
            e.Handled = true;
        }
        #endregion


        #region Custom template parts
        /// <summary>
        /// Looks up the tree's ScrollViewer in the template on each call; it is null when the
        /// template has no part with that name, hence the null-conditional calls below.
        /// </summary>
        private ScrollViewer TVScrollViewer
        {
            get
            {
                return (this.m_ctrlTagsTree.Template.FindName("m_ctrlTagsTreescrollviewer_", this.m_ctrlTagsTree) as ScrollViewer);
            }
        }

        /// <summary>
        /// Hovering a drag over the button scrolls one line per DragOver event, and the effect None
        /// keeps the button from accepting the drop.
        /// </summary>
        private void ScrollUpBtn_DragOver(object sender, DragEventArgs e)
        {
            TVScrollViewer?.LineUp();
            e.Effects = DragDropEffects.None;
        }

        private void ScrollDownBtn_DragOver(object sender, DragEventArgs e)
        {
            TVScrollViewer?.LineDown();
            e.Effects = DragDropEffects.None;
        }

        #endregion
        #region Dummy CEditableTextBlock event handlers

        private void CEditableTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Key releases are marked handled while the text block is in edit mode, so the keys typed
        /// into the name do not reach the tree.
        /// </summary>
        private void CEditableTextBlock_KeyUp(object sender, KeyEventArgs e)
        {
            if (((CEditableTextBlock)sender).isInEditMode)
            {
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// Saves a rename when inline editing ends on a tag whose Edit flag is off. Tags with the
        /// flag set are saved by EditTagText when the flag is switched off.
        /// </summary>
        private async void ctrl_TagNameTextBlock_endEdit(object sender, RoutedEventArgs e)
        {
            var treeItem = ((CEditableTextBlock)sender).DataContext as TreeItem;
            var tag = treeItem as CTreeTagItemViewModel;

            if (tag != null && treeItem != null)
            {
                if (!tag.Edit)
                {
                    this.LoadingData = true;
                    await this.updateTagApi(treeItem);
                    this.LoadingData = false;
                }
            }
            e.Handled = true;
        }
        private void m_ctrlUserTree_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        private void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void m_ctrlUserTree_endEdit(object sender, RoutedEventArgs e)
        {


        }

        #endregion

        #region drag

        /// <summary>
        /// Forces a fresh load from the server and rebuilds the tree.
        /// </summary>
        private async void m_ctrlRefreshTags_Click(object sender, RoutedEventArgs e)
        {
            await BuildTagsTree(rebuild: true);
        }

        /// <summary>
        /// Adds the checked row's tag to TagsList and MergedTagsList unless TagsList already has
        /// that TagId, so repeated Checked events do not add duplicates.
        /// </summary>
        private void m_ctrlCheckBoxAddTag_Checked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            var tagItem = (CTreeTagItemViewModel)cb.DataContext;
            if (TagsList.FirstOrDefault(t => t.TagId == tagItem.TagId) == null)
            { 
                TagsList.Add(tagItem);
                MergedTagsList.Add(tagItem);
            }
        }

        /// <summary>
        /// Removes the tag from TagsList and only the entry added for this control from
        /// MergedTagsList; entries from child items (FromChild) stay.
        /// </summary>
        private void m_ctrlCheckBoxAddTag_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            var tagItem = (CTreeTagItemViewModel)cb.DataContext;

            var toBeRemoved = TagsList.FirstOrDefault(t => t.TagId == tagItem.TagId);
            if( toBeRemoved != null ) 
            {
                TagsList.Remove(toBeRemoved);
            }
            var toBeRemovedMerged = MergedTagsList.FirstOrDefault(x => x.TagId == tagItem.TagId && !x.FromChild);
            if (toBeRemovedMerged != null)
            {
                MergedTagsList.Remove(toBeRemovedMerged);
            }
        }

        #endregion

        /// <summary>
        /// Yields every item whose title contains the search text, ignoring case, in depth-first
        /// order with each parent before its children. An empty search text matches every item.
        /// Evaluation is lazy, so the tree is read only as the enumerator moves on.
        /// </summary>
        private IEnumerable<TreeItem> findTagByNameGenerator(string a_strFind, IEnumerable<TreeItem> a_list)
        {
            foreach (TreeItem item in a_list)
            {
                if (((CTreeTagItemViewModel)item).Title.ToLower().Contains(a_strFind.ToLower()))
                    yield return item;

                foreach (TreeItem itemBis in findTagByNameGenerator(a_strFind, item.Items))
                    yield return itemBis;
            }
        }

        /// <summary>
        /// Depth-first search for the first item whose TagId equals a_find, or null. Only the
        /// attribute name "id", in any case, is matched; any other name finds nothing after the
        /// whole tree is walked. a_find must hold a boxed int for the cast.
        /// </summary>
        private CTreeTagItemViewModel? findTreeItem(object a_find, IEnumerable<TreeItem> a_list, string a_sAttr = "id")
        {
            foreach (var item in a_list)
            {
                if ((a_sAttr.ToLower() == "id") && ((CTreeTagItemViewModel)item).TagId == ((int)a_find))
                    return (item) as CTreeTagItemViewModel;

                var res = findTreeItem(a_find, item.Items, a_sAttr);
                if (res != null) { return res; }
            }
            return null;
        }
        #region API interactions

        /// <summary>
        /// Sends the item's name, color, parent and child ids to the server. On success it rebuilds
        /// the tree, selects the updated tag's new instance, reopens the popup and copies the
        /// server's name and color into the TagsList entry.
        /// </summary>
        private async Task updateTagApi(TreeItem tvi)
        {
            var item = (CTreeTagItemViewModel)tvi;
            LoadingData = true;
            var newTagId = -1;
            CApiTag? updatedTag = null;
            try
            {
                // Children and ParentId are read from the current tree, so the update also states
                // where the tag sits in the hierarchy.
                var unadded_tag = new CApiTag()
                {
                    Children = tvi.Items.Select((item) => ((CTreeTagItemViewModel)item).TagId).ToList(),
                    Color = item.Color,
                    ParentId = tvi.Parent == null ? null : ((CTreeTagItemViewModel)tvi.Parent).TagId,
                    Name = item.Title,
                    Id = item.TagId
                };
                updatedTag = await CApi.Instance.UpdateTagAsync(unadded_tag);
                if(updatedTag != null)
                { 
                    newTagId = updatedTag.Id;
                    await BuildTagsTree(rebuild: true);
                }
            }
            catch (HttpRequestException ex)
            {
            }
            if (newTagId != -1)
            {
                var newItem = findTreeItem(newTagId, this.treeRootItems);
                if (newItem != null)
                {
                    newItem.IsSelected = true;
                    newItem.ExpandAncestors(true);
                }
               
                this.m_ctrlTagTextBox.Focus();
                this.m_ctrlTagsTreePopup.IsOpen = true;

                // TagsList holds its own instances, which the rebuild does not replace, so the
                // saved name and color are copied onto the entry with the same id.
                var tag = TagsList.Where(tag => tag.TagId == newTagId).FirstOrDefault();
                if (tag != null)
                {
                    if (updatedTag != null)
                    {
                        tag.Color = updatedTag.Color;
                        tag.Title = updatedTag.Name;
                    }
                   
                }
            }
            LoadingData = false;

        }


        /// <summary>
        /// Opens a color picker with the tag's current color and, after OK, stores the choice as
        /// #RRGGBB and saves it to the server. Alpha is dropped. Example: R 255, G 128, B 0 gives
        /// "#FF8000".
        /// </summary>
        private async void m_ctrlBtnTreeItemColor_Click(object sender, RoutedEventArgs e)
        {
            var tvi = ((FrameworkElement)sender)?.Tag as TreeItem;
            var item = (CTreeTagItemViewModel)tvi;
            if (item == null)
            {
                return;
            }
            Color Col = (Color)ColorConverter.ConvertFromString(item.Color);

            var colorDlg = new CColorPickerDialog(Col);
            colorDlg.Title = "Change color for tag " + item.Title;
            var res = colorDlg.ShowDialog();
            if (res.HasValue && res == true)
            {
                Col = colorDlg.ColorPickerControl.SelectedColor;
                item.Color = $"#{Col.R:X2}{Col.G:X2}{Col.B:X2}";
                await this.updateTagApi(tvi);
            }
        }

        #endregion


        #region Searchbox

        /// <summary>
        /// Enter moves to the next search hit.
        /// </summary>
        private void m_ctrlTagTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SearchTagTextNext();
            }

        }
        #endregion

        #region Unused

        private void m_ctrlBtnAddItemColor_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Rebuilds MergedTagsList from scratch: every TagsList entry as it is, then ChildTagsList
        /// entries combined by TagId. Example: two child entries for tag 7 from files a and b add
        /// the first with a tooltip of its path and a, and the second adds 1 to its Count and
        /// appends b.
        /// </summary>
        private void MergeLists()
        {
            this.MergedTagsList.Clear();

            if(TagsList != null)
            {
                foreach (var tagToAdd in this.TagsList)
                {
                    this.MergedTagsList.Add(tagToAdd);
                }
            }
            if (ChildTagsList != null)
            {
                foreach (var tagToAddFromChild in this.ChildTagsList)
                {
                    // Only entries from child items are matched, so a tag that is in TagsList and
                    // also comes from a child appears twice.
                    var existingTag = this.MergedTagsList.FirstOrDefault(t =>
                       t.FromChild
                       && t.TagId == tagToAddFromChild.TagId);

                    if (existingTag == null)
                    {
                        // A tooltip is made only when it equals string.Empty; a tooltip that is
                        // already set is kept.
                        if (tagToAddFromChild.ToolTipText == string.Empty)
                        {
                            tagToAddFromChild.ToolTipText = tagToAddFromChild.SavedFullPath + Environment.NewLine + tagToAddFromChild.Child?.FileName;
                        }
                        this.MergedTagsList.Add(tagToAddFromChild);

                    }
                    else
                    {
                        existingTag.Count += 1;
                        // A file name already in the tooltip is not added again, so several
                        // entries from the same file show it once.
                        if (tagToAddFromChild.Child != null && !existingTag.ToolTipText.Contains(tagToAddFromChild.Child.FileName))
                        {
                            existingTag.ToolTipText += Environment.NewLine + tagToAddFromChild.Child.FileName;
                        }

                    }
                }
            }


        }

        /// <summary>
        /// Builds the merged list once the control is loaded and its bound lists are present.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.MergeLists();
        }
    }
}
