/*
 * A base view model for a test step's editable list of parameters. It keeps a bindable list of
 * parameter view models in step with the step's execution model, which derived classes reach
 * through abstract hooks. Parameters arrive as device-tree nodes from drag and drop, paste or a
 * shared most-recently-used menu. Each node is turned into a parameter model, an execution model
 * and a view model, in that order. The collection-changed handler then forwards each insert or
 * removal to the underlying model, so commands only need to edit ParameterViewModels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Services;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Behaviors;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Core;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using System.Collections;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Services;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Common.ParameterStep
{
    public abstract class CParameterListViewModel : CTestStepViewModelMain
    {
        protected static readonly string EMPTY_DESCRIPTION = "Enter a step description here";
        /// <summary>
        /// Size bound for LastUsedParameters, used when adding a new entry in addLastUsedParameter.
        /// </summary>
        public static readonly int MaxLastUsedParameters = 20;

        /// <summary>
        /// Static, so one most-recently-used list is shared by every parameter list view model in
        /// the process. Each entry invokes the InsertLastUsedParameterCommand of the instance that
        /// created it.
        /// </summary>
        public static FullyObservableCollection<CContextMenuItemViewModel> LastUsedParameters { get; set; } = [];

        /// <summary>
        /// Cached by GetDragDropFolderManager and built on first use.
        /// </summary>
        private CDragDropFolderManager? m_DragDropFolderManager;

        protected Guid Guid { get; init; }
        public CTestStepModel Model { get; init; }
        public CTestStepExecutionModel ExecutionModel { get; init; }

        public FullyObservableCollection<CParameterExecutionViewModel> ParameterViewModels { get; init; }
        protected CDatabaseService DatabaseService { get; init; }
        protected CLanguageService LanguageService { get; init; }

        public ICommand StartDragCommand { get; init; }
        public ICommand DropCommand { get; init; }
        public ICommand DragOverCommand { get; init; }

        public ICommand ItemDragCommand { get; init; }
        public ICommand ItemDropCommand { get; init; }

        public ICommand DeleteItemsCommand { get; init; }
        public ICommand CutItemsCommand { get; init; }
        public ICommand CopyItemsCommand { get; init; }
        public ICommand PasteCommand { get; init; }
        public ICommand CanPasteCommand { get; init; }
        public ICommand ShowParameterCommand { get; init; }
        public ICommand InsertLastUsedParameterCommand { get; init; }

        public ObservableCollection<CParameterExecutionViewModel> SelectedItems { get; set; } = [];

        public CParameterListViewModel(CTestStep a_TestStepBase, CTestStepExecutionModel a_ExecutionModelBase) : base(a_TestStepBase, a_ExecutionModelBase)
        {
            // ExecutionModelBase comes from the base class, which receives a_ExecutionModelBase
            // from this constructor.
            this.ExecutionModel = ExecutionModelBase;
            this.Model = this.ExecutionModel.TestStepModelBase;

            // The list is filled before CollectionChanged is subscribed below. This stops the
            // existing execution models from being passed back to addParameterExecutionModel as if
            // they were new.
            ParameterViewModels = new FullyObservableCollection<CParameterExecutionViewModel>(getParameterExecutionModels().Select(createNewParameterExecutionViewModel).ToList());

            StartDragCommand = new CRelayCommand<List<object>>(OnDragStart);
            DropCommand = new CRelayCommand<CDropInfo>(OnDrop);
            DragOverCommand = new CRelayCommand<CDragOverInfo>(OnDragOver);

            ItemDragCommand = new CRelayCommand<IList>(OnItemDrag);
            ItemDropCommand = new CRelayCommand<CDropInfo>(OnItemDrop);

            DeleteItemsCommand = new CRelayCommand<IList<CParameterExecutionViewModel>>(DeleteItems, CanDelete);
            CutItemsCommand = new CRelayCommand<IList<CParameterExecutionViewModel>>(OnCutItems, CanCut);
            // Copy is enabled by CanDelete, which gives the same result as CanCopy: true while
            // anything is selected.
            CopyItemsCommand = new CRelayCommand<IList<CParameterExecutionViewModel>>(OnCopyItems, CanDelete);
            PasteCommand = new CRelayCommand(OnPaste);
            CanPasteCommand = new CRelayCommand(OnPaste, CanPaste);

            ShowParameterCommand = new CRelayCommand<object>(ShowParameter);

            InsertLastUsedParameterCommand = new CRelayCommand<List<IBaseTreeNode>>(InsertLastUsedParameter);

            DatabaseService = CServiceBootstrapper.ServiceProvider.GetRequiredService<CDatabaseService>();
            LanguageService = CServiceBootstrapper.ServiceProvider.GetRequiredService<CLanguageService>();

            ParameterViewModels.CollectionChanged += ParameterViewModels_CollectionChanged;
        }

        /// <summary>
        /// Mirrors view-model edits into the model through the abstract hooks. Added items are
        /// forwarded first, then removed ones. A Replace change therefore adds the new execution
        /// model before removing the old one.
        /// </summary>
        protected void ParameterViewModels_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CParameterExecutionViewModel newItem in e.NewItems)
                {
                    addParameterExecutionModel(newItem.ParameterExecutionModel);
                }
            }
            if (e.OldItems != null)
            {
                foreach (CParameterExecutionViewModel oldItem in e.OldItems)
                {
                    removeParameterExecutionModel(oldItem.ParameterExecutionModel);
                }
            }
        }

        /// <summary>
        /// Target of the shared last-used menu entries. Each entry's command parameter is a
        /// one-element node list, which is appended at the end because no index is given.
        /// </summary>
        protected void InsertLastUsedParameter(List<IBaseTreeNode> a_TreeNodes)
        {
            insertTreeNodes(a_TreeNodes);
        }
        /// <summary>
        /// Only the tree node of the first selected item is opened in the device tree, while all
        /// selected nodes with a tree node are flashed. Nothing is done when no selected item has
        /// a tree node.
        /// </summary>
        protected void ShowParameter(object a_ViewModel)
        {
            if (SelectedItems.Count == 0)
            {
                return;
            }

            // Deferred query: it is evaluated again by Any, First and flashTreeNodes. Each run
            // yields a flash info only for selected items whose execution model has a tree node.
            var test = from item
                       in SelectedItems
                       where item.ParameterExecutionModel.TreeNode != null
                       select item.ParameterExecutionModel.TreeNode
                       into treeNode
                       select new CFlashInfo(treeNode);

            IApplicationRemoteControl appRemoteControl = CServiceBootstrapper.ServiceProvider.GetRequiredService<CAppRemoteControlService>().AppRemoteControl;
            CDatabaseService databaseService = CServiceBootstrapper.ServiceProvider.GetRequiredService<CDatabaseService>();

            if (!test.Any())
            {
                return;
            }
            // The id is taken from the first flash info's node. It is then looked up in the
            // database's current tree table, so the directory opened is that table's copy of the
            // node.
            int treeNodeId = test.First().node.id;
            bool foundTreeNode = false;
            foreach (IBaseTreeNode treeNode in databaseService.Database.currentTreeTable.nodeList)
            {
                if (treeNode.id == treeNodeId)
                {
                    foundTreeNode = true;
                    if (treeNode.parentDirectoryTreeNode != null)
                    {
                        // Opens the parent directory of the found node and clears the remote
                        // control's tree selection.
                        appRemoteControl.openDirectory((IBaseDirectoryTreeNode)(ITV4DirectoryTreeNode)treeNode.parentDirectoryTreeNode);
                        appRemoteControl.currentSelectedTreeNodes.Clear();
                    }
                    else
                    {
                        MessageBox.Show("Root!");
                    }
                    break;
                }
            }

            if (!foundTreeNode)
            {
                MessageBox.Show("No TreeNode with ID: " + treeNodeId.ToString() + " found in this version.");
            }

            // Called even when no matching node was found, after the message box has been
            // dismissed.
            appRemoteControl.flashTreeNodes(test, Guid);
        }

        protected void DeleteItems(IList<CParameterExecutionViewModel> a_Items)
        {
            // Works on a copy, so removing items cannot change the list being iterated. This
            // matters if a_Items is a collection that removal alters, such as the selection.
            foreach (var item in a_Items.ToList())
            {
                // Each removal raises CollectionChanged, which calls removeParameterExecutionModel
                // for the item.
                ParameterViewModels.Remove(item);
            }
        }

        protected void OnCutItems(IList<CParameterExecutionViewModel> a_Items)
        {
            // Copying comes first so the clipboard holds the items' tree nodes before deletion
            // removes them from the model.
            OnCopyItems(a_Items);
            DeleteItems(a_Items);
        }

        /// <summary>
        /// Puts the items' tree nodes on the clipboard under the "BaseTreeNodes" format, which is
        /// the one CanPaste and OnPaste look for. Null items are skipped, but a null TreeNode is
        /// still included. A caller may pass a DataObject that already holds other formats. Passing
        /// true to SetDataObject keeps the data on the clipboard after the application exits.
        /// </summary>
        protected virtual void BaseOnCopyItems(IList<CParameterExecutionViewModel> a_Items, DataObject data = null)
        {
            data ??= new DataObject();
            data.SetData("BaseTreeNodes", a_Items.Where(i => i != null).Select(i => i.ParameterExecutionModel.TreeNode).ToList());
            Clipboard.SetDataObject(data, true);
        }

        protected virtual bool CanCut(IList<CParameterExecutionViewModel> a_Items)
        {
            return this.SelectedItems.Count > 0;
        }

        protected virtual bool CanCopy(IList<CParameterExecutionViewModel> a_Items)
        {
            return this.SelectedItems.Count > 0;
        }

        protected virtual bool CanDelete(IList<CParameterExecutionViewModel> a_Items)
        {
            return this.SelectedItems.Count > 0;
        }

        protected virtual bool CanPaste()
        {
            if (Clipboard.ContainsData("BaseTreeNodes"))
            {
                return true;
            }
            return false;
        }
        protected virtual void OnPaste()
        {
            if (Clipboard.ContainsData("BaseTreeNodes"))
            {
                // If the clipboard data cannot be read back as a List<IBaseTreeNode>, ba is null
                // and nothing is pasted.
                var ba = Clipboard.GetData("BaseTreeNodes") as List<IBaseTreeNode>;
                if (ba != null)
                {
                    // Pasted nodes are always appended at the end of the list.
                    insertTreeNodes(ba, ParameterViewModels.Count());
                }
            }
        }


        protected void OnDragStart(List<object> items)
        {
        }
        protected void OnDrop(CDropInfo dropInfo)
        {
            // Tree nodes dragged in from outside become new parameters at the drop index.
            if (dropInfo.DraggedData is List<IBaseTreeNode> baseTreeNodes)
            {
                insertTreeNodes(baseTreeNodes, dropInfo.TargetIndex);
            }
            else if (dropInfo.DraggedData is IList<object> items)
            {
                // A list of parameter view models is handled only if every element is one; mixed
                // lists are ignored.
                if (items.All(item => item is CParameterExecutionViewModel))
                {
                    var paramerterViewModels = items.Cast<CParameterExecutionViewModel>().ToList();
                    if (ParameterViewModels.Equals(dropInfo.Source))
                    {
                        // When the drop source equals this list, the existing view models are
                        // reordered and no models are created.
                        ParameterViewModels.Reorder(paramerterViewModels, dropInfo.TargetIndex);
                    }
                    else
                    {
                        // View models from another list are not reused. New parameters are built
                        // from their tree nodes, and items without a tree node are dropped.
                        insertNewParameterViewModels(paramerterViewModels, dropInfo.TargetIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps an index to the valid insert range 0..Count. For example, with 5 items, 9 becomes
        /// 5 and -3 becomes 0.
        /// </summary>
        private int checkViewModelTargetIndex(int a_nTargetIndex)
        {
            if (a_nTargetIndex > ParameterViewModels.Count())
            {
                a_nTargetIndex = ParameterViewModels.Count();
            }
            if (a_nTargetIndex < 0)
            {
                a_nTargetIndex = 0;
            }
            return a_nTargetIndex;
        }

        protected void addLastUsedParameter(IBaseTreeNode a_TreeNode, ImageSource a_Image)
        {
            // Entries are matched by reference equality of the first node in their command
            // parameter list.
            var existingEntry = LastUsedParameters
                .Where(contextMenu => contextMenu.CommandParameter is List<IBaseTreeNode> list && list.FirstOrDefault() == a_TreeNode)
                .FirstOrDefault();

            if (existingEntry != null)
            {
                int currentIndex = LastUsedParameters.IndexOf(existingEntry);
                // A node that is already listed is moved to the front rather than added again.
                LastUsedParameters.Move(currentIndex, 0);
            }
            else
            {
                CContextMenuItemViewModel newEntry = new(
                    header: a_TreeNode.treeItemParameter.name,
                    command: InsertLastUsedParameterCommand,
                    commandParameter: new List<IBaseTreeNode> { a_TreeNode }, // Wrap a_TreeNode in a list
                    image: a_Image
                );

                // Trims the entry at index MaxLastUsedParameters, if the list has grown past it,
                // before the new entry is inserted at the front.
                if (LastUsedParameters.Count > MaxLastUsedParameters)
                {
                    LastUsedParameters.RemoveAt(MaxLastUsedParameters);
                }
                LastUsedParameters.Insert(0, newEntry);
            }
        }

        /// <summary>
        /// -1 means "append": with 5 items, -1 becomes 5. Any other value is clamped by
        /// checkViewModelTargetIndex.
        /// </summary>
        protected int sanitizeTargetIndex(int a_nTargetIndex = -1)
        {
            if (a_nTargetIndex == -1)
            {
                a_nTargetIndex = ParameterViewModels.Count();
            }
            return checkViewModelTargetIndex(a_nTargetIndex);
        }

        /// <summary>
        /// Builds the model chain through the three abstract factories in order, since each needs
        /// the previous result. The insert into ParameterViewModels then reaches the execution
        /// model through CollectionChanged, and the node is recorded in the last-used list.
        /// </summary>
        protected CParameterExecutionViewModel insertTreeNode(IBaseTreeNode a_TreeNode, int a_nTargetIndex)
        {
            a_nTargetIndex = sanitizeTargetIndex(a_nTargetIndex);
            CParameterModel parameterModel = createNewParameterModel(a_TreeNode);
            CParameterExecutionModel parameterExecutionModel = createNewParameterExecutionModel(parameterModel, a_TreeNode);
            CParameterExecutionViewModel parameterExecutionViewModel = createNewParameterExecutionViewModel(parameterExecutionModel);
            ParameterViewModels.Insert(a_nTargetIndex, parameterExecutionViewModel);
            addLastUsedParameter(a_TreeNode, parameterExecutionViewModel.ParameterImage);
            return parameterExecutionViewModel;
        }

        /// <summary>
        /// Only CTV4ParameterTreeNode instances are inserted, and the index advances only for
        /// inserted nodes, so order is kept. For example, at index 2 with [A, non-parameter node,
        /// C], A lands at 2 and C at 3.
        /// </summary>
        protected virtual void insertTreeNodes(List<IBaseTreeNode> a_TreeNodes, int a_nTargetIndex = -1)
        {
            a_nTargetIndex = sanitizeTargetIndex(a_nTargetIndex);
            foreach (IBaseTreeNode baseTreeNode in a_TreeNodes)
            {
                if (baseTreeNode is CTV4ParameterTreeNode)
                {
                    // insertTreeNode sanitizes the index again. The index stays within range here
                    // because each insert raises Count by one.
                    insertTreeNode(baseTreeNode, a_nTargetIndex);
                    a_nTargetIndex++;
                }
            }
        }

        protected virtual void insertNewParameterViewModels(List<CParameterExecutionViewModel> parameterViewModels, int a_nTargetIndex)
        {
            List<IBaseTreeNode> baseTreeNodes = parameterViewModels
                 .Where(vm => vm.ParameterExecutionModel.TreeNode != null)
                 .Select(vm => vm.ParameterExecutionModel.TreeNode)
                 .Cast<IBaseTreeNode>()
                 .ToList();
            insertTreeNodes(baseTreeNodes, a_nTargetIndex);
        }

        /// <summary>
        /// Unlike insertNewParameterViewModels, inserts the given view model instances themselves.
        /// Only those whose TreeNodeValid is true are added to the last-used list.
        /// </summary>
        protected virtual void insertParameterViewModels(List<CParameterExecutionViewModel> parameterViewModels, int a_nTargetIndex)
        {
            a_nTargetIndex = sanitizeTargetIndex(a_nTargetIndex);
            foreach (CParameterExecutionViewModel parameterViewModel in parameterViewModels)
            {
                ParameterViewModels.Insert(a_nTargetIndex, parameterViewModel);
                a_nTargetIndex++;

                // Add to LastUsedParameters if the ParameterViewModel contains a valid TreeNode
                if (parameterViewModel.TreeNodeValid)
                {
                    addLastUsedParameter(parameterViewModel.ParameterExecutionModel.TreeNode, parameterViewModel.ParameterImage);
                }
            }
        }

        private void OnDragOver(CDragOverInfo dragOverInfo)
        {
            dragOverInfo.DropEffects = canDropData(dragOverInfo);
        }

        /// <summary>
        /// Returns Copy for dragged tree nodes and Move for dragged parameter view models, both
        /// subject to the derived class's canInsertTreeNodes. Anything else returns None.
        /// </summary>
        protected virtual DragDropEffects canDropData(CDragOverInfo dragOverInfo)
        {
            if (dragOverInfo.DraggedData is List<IBaseTreeNode> baseTreeNodes)
            {
                if (canInsertTreeNodes(baseTreeNodes))
                {
                    return DragDropEffects.Copy;
                }
            }
            else if (dragOverInfo.DraggedData is IList<object> items)
            {
                if (items.All(item => item is CParameterExecutionViewModel))
                {
                    // Reduces the dragged view models to their non-null tree nodes, which OnDrop
                    // uses when the drop comes from another list.
                    List<IBaseTreeNode> treeNodes = items
                        .Cast<CParameterExecutionViewModel>()
                        .Where(vm => vm.ParameterExecutionModel.TreeNode != null)
                        .Select(vm => vm.ParameterExecutionModel.TreeNode)
                        .Cast<IBaseTreeNode>()
                        .ToList();

                    if (treeNodes != null && canInsertTreeNodes(treeNodes))
                    {
                        return DragDropEffects.Move;
                    }
                }
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Hooks each derived step implements. They read, add to and remove from its own execution
        /// model, build the model chain for a tree node, copy items, and decide which nodes are
        /// accepted.
        /// </summary>
        protected abstract IEnumerable<CParameterExecutionModel> getParameterExecutionModels();
        protected abstract void addParameterExecutionModel(CParameterExecutionModel a_ParameterExecutionModel);
        protected abstract void removeParameterExecutionModel(CParameterExecutionModel a_ParameterExecutionModel);
        protected abstract CParameterModel createNewParameterModel(IBaseTreeNode a_TreeNode);
        protected abstract CParameterExecutionModel createNewParameterExecutionModel(CParameterModel a_ParameterModel, IBaseTreeNode a_TreeNode);
        protected abstract CParameterExecutionViewModel createNewParameterExecutionViewModel(CParameterExecutionModel a_ParameterExecutionModel);
        protected abstract void OnCopyItems(IList<CParameterExecutionViewModel> a_Items);
        protected abstract bool canInsertTreeNodes(List<IBaseTreeNode> treeNodes);

        private void OnItemDrag(IList items)
        {
        }

        /// <summary>
        /// Builds and caches the manager from a config file beside the executable, trying the root
        /// path before the AddOnConfigurations subfolder. Passing false rebuilds it.
        /// </summary>
        protected virtual CDragDropFolderManager GetDragDropFolderManager(bool a_UseCache = true)
        {
            if (m_DragDropFolderManager == null || !a_UseCache)
            {
                List<string> paths = new()
                {
                    "AutoTestAddOnV2Config.xml",
                    "AddOnConfigurations\\AutoTestAddOnV2Config.xml"
                };

                string configFilePath = "";

                // If neither file exists, the loop ends with the last candidate path. If
                // ProcessPath is empty, the path stays empty.
                foreach (var path in paths)
                {
                    if (!string.IsNullOrEmpty(Environment.ProcessPath))
                    {
                        configFilePath = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath) ?? "", path);
                        if (System.IO.File.Exists(configFilePath))
                        {
                            break;
                        }
                    }
                }
                m_DragDropFolderManager = new CDragDropFolderManager(configFilePath);
            }
            return m_DragDropFolderManager;
        }
        /// <summary>
        /// Item drops use the same logic as list drops.
        /// </summary>
        private void OnItemDrop(CDropInfo dropInfo)
        {
            OnDrop(dropInfo);
        }
    }
}
