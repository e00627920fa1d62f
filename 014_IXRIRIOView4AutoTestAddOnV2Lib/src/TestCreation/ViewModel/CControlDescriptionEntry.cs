/*
 * Wraps one CTestControl as a bindable view model for the test-creation editor. Header fields such
 * as name, description, author, mail settings, stop-on-error and repetitions are read from and
 * written straight to the control's Header, and each change goes through OnPropertyChanged, which
 * reports it both to the control and to bindings. The constructor copies tags, key/value data and
 * Jama entries into observable collections, and collection-change handlers then mirror later
 * additions and removals back into the control's own lists. Entries of direct child test controls
 * are gathered into separate collections, and key/value pairs from this control and its children
 * are combined into MergedKeyValueData. Jama items are looked up asynchronously through CApi by
 * numeric id or free-text search, and the chosen one is attached with AddJamaEntryCommand.
 */
#nullable enable

using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Color = System.Windows.Media.Color;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    public class CControlDescriptionEntry : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// The wrapped test control: nearly every property reads from or writes to it, and
        /// OnPropertyChanged also reports changes to it through Changed.
        /// </summary>
        private CTestControl m_control;

        /// <summary>
        /// Tags of this control. The collection-change handler keeps it in step with
        /// m_control.TestControlTags.
        /// </summary>
        private ObservableCollection<CTreeTagItemViewModel> m_TestControlTreeTags;
        /// <summary>
        /// Tags gathered from direct child controls. No handler is attached, so edits here are not
        /// written back to m_control.
        /// </summary>
        private ObservableCollection<CTreeTagItemViewModel> m_ChildrenTestControlTreeTags;

        private ObservableCollection<CKeyValueViewModel> m_KeyValueData;
        private ObservableCollection<CKeyValueViewModel> m_ChildrenKeyValueData;
        /// <summary>
        /// This control's own pairs followed by child pairs, with repeated child pairs folded into
        /// one entry. It is filled once, in the constructor.
        /// </summary>
        private ObservableCollection<CKeyValueViewModel> m_MergedKeyValueData;

        public ObservableCollection<CJamaEntryViewModel> m_JamaEntries;
        public ObservableCollection<CJamaEntryViewModel> m_ChildrenJamaEntries;

        private bool m_ValidJamaEntryApi;
        /// <summary>
        /// True while a Jama lookup or search is awaiting CApi; both lookup methods reset it on
        /// every exit path.
        /// </summary>
        private bool m_loadingJamaData;

        /// <summary>
        /// The Jama item that AddJamaEntry will attach. It is set by an id lookup and cleared when
        /// a lookup or search fails or finds nothing.
        /// </summary>
        private CJamaEntryViewModel? m_CurrentJamaEntryViewModel;
        private ObservableCollection<CJamaEntryViewModel> m_SearchedJamaEntryViewModels;

        #endregion

        public ICommand AddJamaEntryCommand { get; private set; }

        #region Properties

        /// <summary>
        /// Exposes the wrapped control through its CTestBase type.
        /// </summary>
        public CTestBase Test
        {
            get { return m_control; }
        }

        /// <summary>
        /// While testNameFix is true, the name comes from the control's file name without folder or
        /// extension, for example "C:\tests\Login.xml" gives "Login", and assignments are ignored.
        /// Otherwise it reads and writes Header.Name.
        /// </summary>
        public String testName
        {
            get
            {
                if (testNameFix)
                {
                    return System.IO.Path.GetFileNameWithoutExtension(m_control.FileName); 
                }
                else
                {
                    return m_control.Header.Name;
                }
            }
            set
            {
                if (!testNameFix && value != m_control.Header.Name)
                {
                    m_control.Header.Name = value;
                    OnPropertyChanged("testName");
                }
            }
        }

        /// <summary>
        /// The setter also raises testName, because switching this flag changes which source the
        /// testName getter reads.
        /// </summary>
        public bool testNameFix
        {
            get { return m_control.Header.NameFix; }
            
            set
            {
                if (value != m_control.Header.NameFix)
                {
                    m_control.Header.NameFix = value;
                    OnPropertyChanged("testNameFix");
                    OnPropertyChanged("testName");
                }
            }
        }

        public String description
        {
            get { return m_control.Header.Description; }
            set
            {
                if (value != m_control.Header.Description)
                {
                    m_control.Header.Description = value;
                    OnPropertyChanged("description");
                }
            }
        }

        public String mailAddresses
        {
            get
            {
                return m_control.Header.EMail;
            }
            set
            {
                if (value != m_control.Header.EMail)
                {
                    m_control.Header.EMail = value;
                    OnPropertyChanged("mailAddresses");
                }
            }
        }

        public Boolean enableEMailAddresses
        {
            get { return m_control.Header.EnableEMail; }
            set
            {
                if (value != m_control.Header.EnableEMail)
                {
                    m_control.Header.EnableEMail = value;
                    OnPropertyChanged("enableEMailAddresses");
                }
            }
        }

        public String author
        {
            get
            {
                return m_control.Header.Author;
            }
            set
            {
                if (value != m_control.Header.Author)
                {
                    m_control.Header.Author = value;
                    OnPropertyChanged("author");
                }
            }
        }

        /// <summary>
        /// Hidden for a control without a parent, so the repetition count is only offered for
        /// nested controls. No change notification is raised for it.
        /// </summary>
        public Visibility visibleRepetions
        {
            get
            {
                if (!m_control.HasParent)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The setter stores any value unchecked. Only the increment and decrement commands keep
        /// the count between 1 and uint.MaxValue - 1.
        /// </summary>
        public uint repetitions
        {
            get
            {
                return m_control.Repetitions;
            }

            set
            {
                if (value != m_control.Repetitions)
                {
                    m_control.Repetitions = value;
                    OnPropertyChanged("repetitions");
                }
            }
        }

        public ICommand IncrementRepetitionsCommand { get; set; }
        public ICommand DecrementRepetitionsCommand { get; set; }

        #region CTestControl Tags

        public ObservableCollection<CTreeTagItemViewModel> TestControlTreeTags
        {
            get
            {
                return m_TestControlTreeTags;
            }
            set
            {
                m_TestControlTreeTags = value;
                OnPropertyChanged("TestControlTreeTags");
            }
        }

        #endregion CTestControl Tags

        #region Stop on error

        public Boolean StopOnError
        {
            get { return m_control.Header.StopOnError; }
            set
            {
                if (m_control.Header.StopOnError != value)
                {
                    m_control.Header.StopOnError = value;
                    OnPropertyChanged("StopOnError");
                }
            }
        }

        #endregion Stop on error

        #region CTestControl Children Tags

        /// <summary>
        /// The setter raises no notification, because the collection is only assigned once and then
        /// filled.
        /// </summary>
        public ObservableCollection<CTreeTagItemViewModel> ChildrenTestControlTreeTags
        {
            get
            {
                return m_ChildrenTestControlTreeTags;
            }
            private set
            {
                m_ChildrenTestControlTreeTags = value;
            }
        }

        #endregion CTestControl Children Tags

        #region Merged Key Values

        /// <summary>
        /// Setting a new collection does not move the CollectionChanged subscription made in the
        /// constructor to it.
        /// </summary>
        public ObservableCollection<CKeyValueViewModel> KeyValueData
        {
            get
            {
                return m_KeyValueData;
            }
            set
            {
                m_KeyValueData = value;
            }
        }

        public ObservableCollection<CKeyValueViewModel> ChildrenKeyValueData
        {
            get
            {
                return m_ChildrenKeyValueData;
            }
            private set
            {
                m_ChildrenKeyValueData = value;
            }
        }

        public ObservableCollection<CKeyValueViewModel> MergedKeyValueData
        {
            get
            {
                return m_MergedKeyValueData;
            }
            private set
            {
                m_MergedKeyValueData = value;
            }
        }

        #endregion Merged Key Values

        #region Jama Item
        /// <summary>
        /// Replacing the collection leaves JamaEntries_CollectionChanged attached to the old
        /// instance, which is also the one Dispose detaches from.
        /// </summary>
        public ObservableCollection<CJamaEntryViewModel> JamaEntries 
        { 
            get { return m_JamaEntries; }
            set
            {
                m_JamaEntries = value;
            }
        }

        public ObservableCollection<CJamaEntryViewModel> ChildrenJamaEntries
        { 
            get { return m_ChildrenJamaEntries; }
            private set { m_ChildrenJamaEntries = value; }
        }

        public string tagText
        {
            get { return m_tagText; }
            set
            {
                m_tagText = value;
                OnPropertyChanged("tagText");
            }
        }

        #endregion

        /// <summary>
        /// True when the most recent id lookup or search returned at least one item; false after an
        /// empty result or an exception.
        /// </summary>
        public bool ValidJamaEntryApi
        {
            get { return m_ValidJamaEntryApi; }
            set 
            {
                m_ValidJamaEntryApi = value; 
                OnPropertyChanged("ValidJamaEntryApi");
            }
        }

        public bool LoadingJamaData
        {
            get { return m_loadingJamaData; }
            set 
            { 
                m_loadingJamaData = value; 
                OnPropertyChanged("LoadingJamaData");
            }
        }

        public CJamaEntryViewModel CurrentJamaEntryViewModel 
        { 
            get 
            {
                return m_CurrentJamaEntryViewModel;
            }
            set 
            {
                m_CurrentJamaEntryViewModel = value;
                OnPropertyChanged("CurrentJamaEntryViewModel");
            }
        }

        public ObservableCollection<CJamaEntryViewModel> SearchedJamaEntryViewModels 
        { 
            get { return m_SearchedJamaEntryViewModels; }
            set 
            {
                m_SearchedJamaEntryViewModels = value;
                OnPropertyChanged("SearchedJamaEntryViewModels");
            }
        }

        /// <summary>
        /// Each assignment starts a lookup. A text made only of digits is taken as a Jama id, for
        /// example "1234" calls GetJamaItemById(1234); anything else, such as "login page", goes to
        /// SearchJamaItems as free text.
        /// </summary>
        public string JamaItemIdText
        {
            get { return m_JamaItemIdText; }
            set
            {
                m_JamaItemIdText = value;

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]+$");

                try
                {
                    if (regex.IsMatch(m_JamaItemIdText) == true)
                    {
                        // JamaId was entered

                        int jamaId = int.Parse(m_JamaItemIdText);
                        // The async lambda runs as a fire-and-forget call, so the setter returns
                        // before the lookup finishes and results arrive later through property
                        // notifications.
                        new Action(async () =>
                        {  
                            await GetJamaItemById(jamaId);
                        }).Invoke();
                    }
                    else
                    {
                        new Action(async () =>
                        {
                            await SearchJamaItems(m_JamaItemIdText);
                        }).Invoke();
                    }
                }
                catch (System.FormatException)
                {

                }
            }
        }

        #endregion

        /// <summary>
        /// The handlers are attached before the collections are filled. Each initial Add therefore
        /// passes through them, which hooks the item's PropertyChanged; because the matching entry
        /// already exists in m_control, nothing is added to it twice.
        /// </summary>
        public CControlDescriptionEntry(CTestControl a_control)
        {
            m_TestControlTreeTags = new ObservableCollection<CTreeTagItemViewModel>();
            m_ChildrenTestControlTreeTags = new ObservableCollection<CTreeTagItemViewModel>();

            m_KeyValueData = new ObservableCollection<CKeyValueViewModel>();
            m_ChildrenKeyValueData = new ObservableCollection<CKeyValueViewModel>();
            m_MergedKeyValueData = new ObservableCollection<CKeyValueViewModel>();

            m_JamaEntries = new ObservableCollection<CJamaEntryViewModel>();
            m_ChildrenJamaEntries = new ObservableCollection<CJamaEntryViewModel>();
            m_SearchedJamaEntryViewModels = new ObservableCollection<CJamaEntryViewModel>();

            // m_control must be assigned before the handlers below are attached and the
            // collections filled, because the handlers write into its lists.
            m_control = a_control;

            m_TestControlTreeTags.CollectionChanged += Tags_CollectionChanged;
            m_KeyValueData.CollectionChanged += KeyValueData_CollectionChanged;
            m_JamaEntries.CollectionChanged += JamaEntries_CollectionChanged;

            foreach (CTestControl.CTestControlTag tag in m_control.TestControlTags)
            {
                 // Loaded tags get a null Parent, so if the handler ever re-adds one to the
                 // control, it stores ParentTagId -1.
                 m_TestControlTreeTags.Add(new CTreeTagItemViewModel(null)
                {
                    Color = tag.Color,
                    TagId = tag.Id,
                    Title = tag.Name,
                    ToolTip = tag.FullPath,
                    Parent = null,
                    IsSelected = false,
                    IsAdded = true,
                    IsExpanded = false,
                    SavedFullPath = tag.FullPath
                });                
            }

            foreach (CTestControl.CKeyValueData kv in m_control.KeyValueData)
            {
                m_KeyValueData.Add(new CKeyValueViewModel(kv));
            }

            foreach (CTestControl.CJamaEntry jamaEntry in m_control.JamaEntries)
            {
                JamaEntries.Add(new CJamaEntryViewModel(jamaEntry));
            }

            // Only the direct entries of ListTests whose Child is a CTestControl are visited.
            // Grandchildren are not walked.
            foreach (CTestControl.CItemTest cItemTest in m_control.ListTests)
            {
                if (cItemTest.Child is CTestControl childTestControl)
                {
                    foreach (CTestControl.CTestControlTag tag in childTestControl.TestControlTags)
                    {
                        // Unlike this control's own tags, each child tag view model is built with
                        // the child control that owns it.
                        ChildrenTestControlTreeTags.Add(new CTreeTagItemViewModel(childTestControl)
                        {
                            Color = tag.Color,
                            TagId = tag.Id,
                            Title = tag.Name,
                            ToolTip = tag.FullPath,
                            Parent = null,
                            IsSelected = false,
                            IsAdded = true,
                            IsExpanded = false,
                            SavedFullPath = tag.FullPath
                        });
                    }

                    foreach (CTestControl.CKeyValueData kv in childTestControl.KeyValueData)
                    {
                        ChildrenKeyValueData.Add(new CKeyValueViewModel(kv, childTestControl));
                    }

                    foreach (CTestControl.CJamaEntry jamaEntry in childTestControl.JamaEntries)
                    {
                        ChildrenJamaEntries.Add(new CJamaEntryViewModel(jamaEntry, childTestControl));
                    }
                }
            }

            // Own pairs are copied first, so in the merged list they always come before any child
            // pair.
            MergedKeyValueData.Clear();

            if (MergedKeyValueData != null)
            {
                foreach (CKeyValueViewModel data in KeyValueData)
                {
                    MergedKeyValueData.Add(data);
                }
            }

            if (ChildrenKeyValueData != null)
            {
                foreach (CKeyValueViewModel data in ChildrenKeyValueData)
                {
                    // Only entries whose FromChild is true are candidates, so a child pair is
                    // merged with an earlier child pair of the same key and value, never with one
                    // of this control's own pairs.
                    var isKnownData = MergedKeyValueData.FirstOrDefault(d => d.FromChild && d.Key == data.Key && d.Value == data.Value);

                    // The first occurrence is added as is. If its tooltip is empty, it gets the
                    // owning child's file name.
                    if (isKnownData == null)
                    {
                        if (data.ToolTipText == string.Empty)
                        {
                            data.ToolTipText = data.Child.FileName;
                        }
                        MergedKeyValueData.Add(data);
                    }
                    else
                    {
                        // For a repeat, the count goes up and the child's file name is appended on
                        // a new line unless already listed. For example, two children whose pair
                        // is "Env=QA" give one entry with Count raised once and a tooltip naming
                        // both files.
                        isKnownData.Count = isKnownData.Count + 1;
                        if (!isKnownData.ToolTipText.Contains(data.Child.FileName))
                        {
                            isKnownData.ToolTipText = isKnownData.ToolTipText + System.Environment.NewLine + data.Child.FileName;
                        }
                    }
                }
            }

            AddJamaEntryCommand = new RelayCommand(AddJamaEntry);
            InsertAccountNameCommand = new RelayCommand(o =>
            {
                // command logic
                this.author = WindowsIdentity.GetCurrent().Name;
            }, o =>
            {
                // condition logic
                return true;
            });
            // Both commands clamp the count: increment stops at uint.MaxValue - 1 and decrement
            // stops at 1.
            IncrementRepetitionsCommand = new RelayCommand(IncrementRepetitions);
            DecrementRepetitionsCommand = new RelayCommand(DecrementRepetitions);
        }

        /// <summary>
        /// Mirrors tag collection edits into m_control.TestControlTags, matching by TagId. Removed
        /// items lose the property forwarding and their matching control tag, while added items
        /// gain forwarding and a new control tag only if none with that id exists yet.
        /// </summary>
        void Tags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= item_PropertyChanged;

                    var viewModel = item as CTreeTagItemViewModel;
                    
                    // If no tag matches, FirstOrDefault yields null and Remove is passed null.
                    m_control.TestControlTags.Remove(m_control.TestControlTags.FirstOrDefault(tag => tag.Id == viewModel?.TagId));
                }
            }

            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += item_PropertyChanged;

                    var viewModel = item as CTreeTagItemViewModel;

                    if (m_control.TestControlTags.FirstOrDefault(tag => tag.Id == viewModel?.TagId) == null)
                    {
                        m_control.TestControlTags.Add(new CTestControl.CTestControlTag()
                        {
                            Id = viewModel.TagId,
                            ParentTagId = viewModel.Parent != null ? ((CTreeTagItemViewModel)viewModel.Parent).TagId : -1,
                            Color = viewModel.Color,
                            FullPath = viewModel.SavedFullPath,
                            Name = viewModel.Title
                        });
                    }
                }
            }

            OnPropertyChanged("TestControlTags");
        }

        /// <summary>
        /// Mirrors the Jama entry collection into m_control.JamaEntries, matching by JamaUniqueId.
        /// An added view model contributes its own underlying JamaEntry object instead of a copy
        /// built here.
        /// </summary>
        private void JamaEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= item_PropertyChanged;

                    var viewModel = item as CJamaEntryViewModel;

                    m_control.JamaEntries.Remove(m_control.JamaEntries.FirstOrDefault(jamaEntry => viewModel.JamaUniqueId == jamaEntry.JamaUniqueId));
                }
            }

            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += item_PropertyChanged;

                    var viewModel = item as CJamaEntryViewModel;

                    if (m_control.JamaEntries.FirstOrDefault(jamaEntry => viewModel.JamaUniqueId == jamaEntry.JamaUniqueId) == null)
                    {
                        m_control.JamaEntries.Add(viewModel.JamaEntry);
                    }
                }
            }

            OnPropertyChanged("JamaEntries");
        }

        /// <summary>
        /// Mirrors key/value edits into m_control.KeyValueData, matching by key and value together.
        /// When several stored pairs are equal, removal takes out only the first match.
        /// </summary>
        void KeyValueData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= item_PropertyChanged;

                    var viewModel = item as CKeyValueViewModel;

                    m_control.KeyValueData.Remove(m_control.KeyValueData.FirstOrDefault(kv => viewModel.Key == kv.Key && viewModel.Value == kv.Value));
                }
            }

            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += item_PropertyChanged;

                    var viewModel = item as CKeyValueViewModel;

                    if (m_control.KeyValueData.FirstOrDefault(kv => viewModel.Key == kv.Key && viewModel.Value == kv.Value) == null)
                    {
                        m_control.KeyValueData.Add(viewModel.KeyValueData);
                    }
                }
            }

            // The change is announced under "TextControlDescriptionEntry" and not under a
            // collection property name, and it also reaches m_control through OnPropertyChanged.
            OnPropertyChanged("TextControlDescriptionEntry");
        }

        /// <summary>
        /// Any property change of a tag, key/value or Jama item is forwarded as one generic change
        /// of this entry, so the control sees that something inside it was edited.
        /// </summary>
        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TextControlDescriptionEntry");
        }

        /// <summary>
        /// Central notification: m_control.Changed is called first, then the binding event. Both
        /// calls are skipped when no PropertyChanged listener is attached.
        /// </summary>
        public void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                m_control.Changed(this, strPropertyName);
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and handlers: item forwarding for the
        /// three own collections and their collection-change handlers. The child collections were
        /// never subscribed.
        /// </summary>
        public void Dispose()
        {
            foreach(CTreeTagItemViewModel tag in m_TestControlTreeTags)
            {
                tag.PropertyChanged -= item_PropertyChanged;
            }

            foreach (CKeyValueViewModel kv in m_KeyValueData)
            {
                kv.PropertyChanged -= item_PropertyChanged;
            }

            foreach (CJamaEntryViewModel jama in m_JamaEntries)
            {
                jama.PropertyChanged -= item_PropertyChanged;
            }

            m_TestControlTreeTags.CollectionChanged -= Tags_CollectionChanged;
            m_KeyValueData.CollectionChanged -= KeyValueData_CollectionChanged;
            m_JamaEntries.CollectionChanged -= JamaEntries_CollectionChanged;
        }

        /// <summary>
        /// Does nothing when no item is selected or one with the same JamaUniqueId is already
        /// attached. Otherwise the Add triggers JamaEntries_CollectionChanged, which also stores
        /// the entry in m_control.
        /// </summary>
        private void AddJamaEntry(object sender)
        {
            if (CurrentJamaEntryViewModel == null) return;

            // Check if entry already exists
            CJamaEntryViewModel? existingEntry = JamaEntries.FirstOrDefault(j => j.JamaUniqueId == CurrentJamaEntryViewModel.JamaUniqueId);
            if (existingEntry != null) return;

            m_JamaEntries.Add(CurrentJamaEntryViewModel);
        }

        /// <summary>
        /// Asks CApi for exactly one id. A hit becomes both the current item and the only search
        /// result; no hit and any exception both clear the current item and results, mark the
        /// lookup invalid and end loading.
        /// </summary>
        private async Task GetJamaItemById(int a_nJamaId)
        {
            try
            {
                LoadingJamaData = true;

                List<CApiJamaEntry>? foundModels = await CApi.Instance.GetJamaItemsAsync(new List<int>() { a_nJamaId }, null);
                CApiJamaEntry? foundModel = foundModels?.FirstOrDefault();

                if (foundModel != null)
                {
                    CurrentJamaEntryViewModel = new CJamaEntryViewModel(CApi.Instance.createJamaModel(foundModel));
                    SearchedJamaEntryViewModels.Clear();
                    SearchedJamaEntryViewModels.Add(CurrentJamaEntryViewModel);
                    ValidJamaEntryApi = true;
                    LoadingJamaData = false;
                }
                else
                {
                    CurrentJamaEntryViewModel = null;
                    SearchedJamaEntryViewModels.Clear();
                    ValidJamaEntryApi = false;
                    LoadingJamaData = false;
                }
            }
            catch
            {
                CurrentJamaEntryViewModel = null;
                SearchedJamaEntryViewModels.Clear();
                ValidJamaEntryApi = false;
                LoadingJamaData = false;
            }
        }

        /// <summary>
        /// Unlike the id lookup, a successful search replaces only the result list and leaves
        /// CurrentJamaEntryViewModel as it was. An empty result or an exception clears it along
        /// with the results.
        /// </summary>
        private async Task SearchJamaItems(string a_searchText)
        {
            try
            {
                LoadingJamaData = true;

                List<CApiJamaEntry>? foundModels = await CApi.Instance.SearchJamaItemsAsync(a_searchText, null);

                if (foundModels != null && foundModels.Count > 0)
                {
                    SearchedJamaEntryViewModels.Clear();
                    // One view model is built per returned item, in the order CApi returns them.
                    foreach (CApiJamaEntry foundModel in foundModels)
                    {
                        SearchedJamaEntryViewModels.Add(new CJamaEntryViewModel(CApi.Instance.createJamaModel(foundModel)));
                    }

                    ValidJamaEntryApi = true;
                    LoadingJamaData = false;
                }
                else
                {
                    CurrentJamaEntryViewModel = null;
                    SearchedJamaEntryViewModels.Clear();
                    ValidJamaEntryApi = false;
                    LoadingJamaData = false;
                }
            }
            catch
            {
                CurrentJamaEntryViewModel = null;
                SearchedJamaEntryViewModels.Clear();
                ValidJamaEntryApi = false;
                LoadingJamaData = false;
            }
        }

        /// <summary>
        /// Backing text for JamaItemIdText, starting empty.
        /// </summary>
        private string m_JamaItemIdText = "";

        private string m_tagText = "";

        /// <summary>
        /// Reads the current count and raises it by one unless it has reached uint.MaxValue - 1,
        /// where it stays unchanged. For example, 5 becomes 6.
        /// </summary>
        private void IncrementRepetitions(object sender)
        {
            uint val = uint.Parse(m_control.Repetitions.ToString());
            if (val < (uint.MaxValue - 1))
            {
                val++;
            }
            m_control.Repetitions = val;
            // Written directly to the control, so the notification is raised here because the
            // repetitions setter is bypassed.
            OnPropertyChanged("repetitions");
        }

        /// <summary>
        /// Lowers the count by one but never below 1. For example, 3 becomes 2, while 1 and 0 are
        /// stored back unchanged.
        /// </summary>
        private void DecrementRepetitions(object sender)
        {
            uint val = uint.Parse(m_control.Repetitions.ToString());
            if (val > (uint)1)
            {
                val--;
            }
            m_control.Repetitions = val;
            OnPropertyChanged("repetitions");
        }

        public void TagsSelectionChangedHandler(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Bindings subscribe here. While no listener is attached, OnPropertyChanged does not
        /// notify m_control either.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand InsertAccountNameCommand { get; set; }
    }
}
