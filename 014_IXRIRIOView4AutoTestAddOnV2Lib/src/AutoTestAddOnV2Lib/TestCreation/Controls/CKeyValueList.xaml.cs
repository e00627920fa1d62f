/*
 * Lets the user attach key-value pairs to the CControlDescriptionEntry in the DataContext and
 * search the pairs stored through CApi. Server pairs fill ApiKeyValueData, and each is marked
 * Added when the entry's KeyValueData holds a pair with equal Key and Value.
 * KeyValueData_CollectionChanged keeps those marks in step as pairs come and go. ApplyData must
 * run once the DataContext is set, since it subscribes to KeyValueData and starts the first full
 * fetch. Setting KeyText or ValueText starts a filtered fetch, while adding, checking or removing
 * a pair edits both KeyValueData and MergedKeyValueData on the entry.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CKeyValueList.xaml
    /// </summary>
    public partial class CKeyValueList : UserControl
    {
        /// <summary>
        /// The metadata gives no default value; the constructor gives each control its own empty
        /// collection, which FetchKeyValueData later clears and refills.
        /// </summary>
        public static readonly DependencyProperty ApiKeyValueDataProperty =
            DependencyProperty.Register(nameof(ApiKeyValueData), typeof(ObservableCollection<CApiKeyValueDataItem>), typeof(CKeyValueList), new FrameworkPropertyMetadata(OnApiKeyValueDataChanged));

        public static readonly DependencyProperty ChildApiKeyValueDataProperty =
            DependencyProperty.Register(nameof(ChildApiKeyValueData), typeof(ObservableCollection<CApiKeyValueDataItem>), typeof(CKeyValueList), new FrameworkPropertyMetadata(OnApiKeyValueDataChanged));

        public static readonly DependencyProperty MergedApiKeyValueDataProperty =
            DependencyProperty.Register(nameof(MergedApiKeyValueData), typeof(ObservableCollection<CApiKeyValueDataItem>), typeof(CKeyValueList), new FrameworkPropertyMetadata(OnApiKeyValueDataChanged));

        public ObservableCollection<CApiKeyValueDataItem> ApiKeyValueData
        {
            get => (ObservableCollection<CApiKeyValueDataItem>)GetValue(ApiKeyValueDataProperty);
            set => SetValue(ApiKeyValueDataProperty, value);
        }

        public ObservableCollection<CApiKeyValueDataItem> ChildApiKeyValueData
        {
            get => (ObservableCollection<CApiKeyValueDataItem>)GetValue(ChildApiKeyValueDataProperty);
            set => SetValue(ChildApiKeyValueDataProperty, value);
        }

        public ObservableCollection<CApiKeyValueDataItem> MergedApiKeyValueData
        {
            get => (ObservableCollection<CApiKeyValueDataItem>)GetValue(MergedApiKeyValueDataProperty);
            set => SetValue(MergedApiKeyValueDataProperty, value);
        }

        /// <summary>
        /// Change callback shared by all three collection properties; its body is empty, so
        /// replacing a collection only stores the new value.
        /// </summary>
        protected static void OnApiKeyValueDataChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// These accessors cast DataContext on every read: any other DataContext type throws
        /// InvalidCastException, and a null DataContext throws NullReferenceException when the
        /// collection is read.
        /// </summary>
        private ObservableCollection<CKeyValueViewModel> m_KeyValueData => ((CControlDescriptionEntry)DataContext).KeyValueData;
        private ObservableCollection<CKeyValueViewModel> m_MergedKeyValueData => ((CControlDescriptionEntry)DataContext).MergedKeyValueData;
        private ObservableCollection<CKeyValueViewModel> m_ChildrenKeyValueData => ((CControlDescriptionEntry)DataContext).ChildrenKeyValueData;

        /// <summary>
        /// deleteKeyValues only reads this list; nothing in this class adds to it.
        /// </summary>
        private ObservableCollection<CKeyValueViewModel> m_selectedItems = new ObservableCollection<CKeyValueViewModel>();
        public ObservableCollection<CKeyValueViewModel> SelectedItems => m_selectedItems;
        public ICommand DeleteKeyValuesCommand { get; private set; }

        /// <summary>
        /// Iterating a ToList copy lets the loop finish even if SelectedItems changes as pairs are
        /// removed. Only KeyValueData is edited here; the CollectionChanged handler then clears the
        /// Added mark of each removed pair.
        /// </summary>
        private void deleteKeyValues(object a_sender)
        {
            if (SelectedItems.Count == 0)
                return;

            // On each selected value, remove them from the tag list
            foreach (var valueModel in SelectedItems.ToList())
            {
                m_KeyValueData.Remove(valueModel);
            }
        }

        private string m_KeyText;
        private string m_ValueText;

        public string KeyText
        {
            get => m_KeyText;
            set
            {
                m_KeyText = value;
                // The fetch is started without being awaited, so the setter returns at once and
                // the list fills later. Example: KeyText = null with ValueText null gives a full
                // fetch, while KeyText = "" sends a filter of ("", "", false).
                new Action(async () => await FetchKeyValueData(m_KeyText)).Invoke();
            }
        }

        public string ValueText
        {
            get => m_ValueText;
            set
            {
                m_ValueText = value;
                // Passes exactKey true, so once a value is typed the key must match exactly; a
                // null KeyText is sent as an empty key.
                new Action(async () => await FetchKeyValueData(m_KeyText, m_ValueText, true)).Invoke();
            }
        }

        public CKeyValueList()
        {
            ApiKeyValueData = new ObservableCollection<CApiKeyValueDataItem>();

            this.InitializeComponent();

            // deleteKeyValues ignores its command parameter and works on SelectedItems.
            DeleteKeyValuesCommand = new RelayCommand(deleteKeyValues);
        }

        public void ApplyData()
        {
            // Each call adds one more handler and nothing here removes it, so ApplyData is meant
            // to run once per entry.
            m_KeyValueData.CollectionChanged += KeyValueData_CollectionChanged;

            // Fire-and-forget: ApplyData returns before ApiKeyValueData is filled.
            new Action(async () => await FetchKeyValueData()).Invoke();
        }

        /// <summary>
        /// Matching is by Key and Value, not by object, so a pair typed in the text boxes also
        /// marks the equal server pair; with duplicates only the first is marked. A Clear() on
        /// KeyValueData raises Reset with no OldItems, so marks stay as they were until the next
        /// fetch.
        /// </summary>
        private void KeyValueData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove flag from removed entries
            if (e.OldItems != null)
            {
                foreach (CKeyValueViewModel item in e.OldItems)
                {
                    CApiKeyValueDataItem apiKeyValueDataItem = ApiKeyValueData.FirstOrDefault(d => d.Key == item.Key && d.Value == item.Value);
                    if (apiKeyValueDataItem != null)
                        apiKeyValueDataItem.Added = false;
                }
            }
            // Add flag to added entries
            if (e.NewItems != null)
            {
                foreach (CKeyValueViewModel item in e.NewItems)
                {
                    CApiKeyValueDataItem apiKeyValueDataItem = ApiKeyValueData.FirstOrDefault(d => d.Key == item.Key && d.Value == item.Value);
                    if (apiKeyValueDataItem != null)
                        apiKeyValueDataItem.Added = true;
                }
            }
        }

        /// <summary>
        /// When exactly one of key or value is null it is sent as an empty string, e.g.
        /// FetchKeyValueData("abc") sends ("abc", "", false). Each Added mark comes from a linear
        /// search of KeyValueData, so it reflects the entry at fetch time.
        /// </summary>
        public async Task FetchKeyValueData(string? key = null, string? value = null, bool exactKey = false)
        {
            // If we don't have a search filter, get all entries
            if (key == null && value == null)
            {
                var l_KeyValuePairs = await CApi.Instance.GetKeyValuesAllAsync();

                if (l_KeyValuePairs == null)
                    return;

                // Clearing only after the await keeps the old list shown while the request runs; a
                // null reply leaves it untouched.
                ApiKeyValueData.Clear();

                foreach (var keyValuePair in l_KeyValuePairs)
                {
                    // Mark every entry that is already saved under this node
                    ApiKeyValueData.Add(new CApiKeyValueDataItem() { Id = keyValuePair.Id, Key = keyValuePair.Key, Value = keyValuePair.Value, Added = m_KeyValueData.FirstOrDefault(item => item.Key == keyValuePair.Key && item.Value == keyValuePair.Value) != null });
                }
            }
            else
            {
                var l_KeyValuePairs = await CApi.Instance.GetKeyValuesFilterAsync(key ?? "", value ?? "", exactKey);

                if (l_KeyValuePairs == null)
                    return;

                ApiKeyValueData.Clear();

                foreach (var keyValuePair in l_KeyValuePairs)
                {
                    // Mark every entry that is already saved under this node
                    ApiKeyValueData.Add(new CApiKeyValueDataItem() { Id = keyValuePair.Id, Key = keyValuePair.Key, Value = keyValuePair.Value, Added = m_KeyValueData.FirstOrDefault(item => item.Key == keyValuePair.Key && item.Value == keyValuePair.Value) != null });
                }
            }
        }

        private async void m_ctrlTextBoxKeyValue_TextChangedAsync(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // result stays null unless the Debouncer calls back with the text; the 500 ms
                // delay means the bound source sees only the text present after the user pauses.
                string? result = null;

                // Delay for predefined time then execute
                await Debouncer.DelayProcessing(textBox.Text, x => result = x, 500);

                // Only update binding if the callback was awaited properly, meaning no new input occured in the meantime
                if (result != null)
                    ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private async void m_ctrlBtnAddKeyValue_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must be non-null and not blank; values are trimmed, so "  a " is stored
            // and sent as "a".
            if (KeyText != null && ValueText != null && KeyText.Trim() != string.Empty && ValueText.Trim() != string.Empty)
            {
                // The same view model instance goes into both collections, which lets the remove
                // button delete it from both by reference.
                CKeyValueViewModel l_tagValuePair = new CKeyValueViewModel(new IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestControl.CKeyValueData() { Key = KeyText.Trim(), Value = ValueText.Trim() });

                m_KeyValueData.Add(l_tagValuePair);
                m_MergedKeyValueData.Add(l_tagValuePair);

                // Create this tag-value combination on the server
                await CApi.Instance.CreateKeyValueAsync(new Api.DataModel.CApiKeyValue() { Id = -1, Key = KeyText.Trim(), Value = ValueText.Trim() });

                // Assigning "" to KeyText and ValueText starts filtered fetches of their own with
                // empty strings, in addition to the full fetch awaited below.
                m_ctrlTextBoxKey.Text = "";
                KeyText = "";
                m_ctrlTextBoxValue.Text = "";
                ValueText = "";

                // Update the list of entries, as there are now new entries
                await FetchKeyValueData();
            }
        }

        private void m_ctrlCheckBoxAddKeyValue_Checked(object sender, RoutedEventArgs e)
        {
            CApiKeyValueDataItem apiKeyValueDataItem = (CApiKeyValueDataItem)((CheckBox)sender).DataContext;

            // The check skips pairs the entry already holds, so a box checked for a pair that is
            // already attached adds no duplicate.
            if (m_KeyValueData.FirstOrDefault(item => item.Key == apiKeyValueDataItem.Key && item.Value == apiKeyValueDataItem.Value) == null)
            {
                CKeyValueViewModel l_tagValuePair = new CKeyValueViewModel(new IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestControl.CKeyValueData() { Key = apiKeyValueDataItem.Key, Value = apiKeyValueDataItem.Value });

                m_KeyValueData.Add(l_tagValuePair);
                m_MergedKeyValueData.Add(l_tagValuePair);
            }
        }

        private void m_ctrlCheckBoxAddKeyValue_Unchecked(object sender, RoutedEventArgs e)
        {
            CApiKeyValueDataItem apiKeyValueDataItem = (CApiKeyValueDataItem)((CheckBox)sender).DataContext;

            // When no pair matches, FirstOrDefault yields null and Remove(null) returns false
            // without changing the collection.
            m_KeyValueData.Remove(m_KeyValueData.FirstOrDefault(item => item.Key == apiKeyValueDataItem.Key && item.Value == apiKeyValueDataItem.Value));
            // The FromChild test leaves pairs that came from a child in the merged list, even when
            // they equal the unchecked pair.
            m_MergedKeyValueData.Remove(m_MergedKeyValueData.FirstOrDefault(item => !item.FromChild && item.Key == apiKeyValueDataItem.Key && item.Value == apiKeyValueDataItem.Value));
        }

        private async void m_ctrlKeyValueEnterGrid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only open popup after the focus has been already set
            m_ctrlKeyValuePopup.IsOpen = true;

            // Only fetch options, if the text boxes did not start empty, as they otherwise
            // would have been filled with data of the clicked entry already
            if (KeyText != string.Empty || ValueText != string.Empty)
                await FetchKeyValueData(KeyText, ValueText);

            // Marks the focus event handled so it goes no further up the tree.
            e.Handled = true;
        }

        private void m_ctrlBtnRemoveKeyValue_Click(object sender, RoutedEventArgs e)
        {
            // Get tagValuePair from clicked entry and remove it
            CKeyValueViewModel tagValuePair = ((Button)sender).Tag as CKeyValueViewModel;
            // Removal is by reference, so it works in MergedKeyValueData only for the instance the
            // add handlers put in both lists.
            m_KeyValueData.Remove(tagValuePair);
            m_MergedKeyValueData.Remove(tagValuePair);
        }

        private async void m_ctrlBtnRemoveKeyValueApi_Click(object sender, RoutedEventArgs e)
        {
            CApiKeyValueDataItem apiKeyValueDataItem = ((Button)sender).Tag as CApiKeyValueDataItem;

            // Show a dialog to confirm that the deletion of the server objects was intentional
            if (MessageBox.Show($"Delete Key-Value Data: \"{apiKeyValueDataItem.Key}\": \"{apiKeyValueDataItem.Value}\"?\n" +
                $"The data will be permanently deleted from the server and cannot be referenced by a test again.", "Confirm Delete",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return;

            // The server delete leaves KeyValueData alone, so a pair already attached to the entry
            // stays there; the full fetch then reloads ApiKeyValueData.
            await CApi.Instance.DeleteKeyValueAsync(apiKeyValueDataItem.Id);
            await FetchKeyValueData();
        }

        private void m_ctrlBtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Only the text boxes are cleared here; KeyText and ValueText are not assigned
            // directly, unlike in the add handler.
            m_ctrlTextBoxKey.Clear();
            m_ctrlTextBoxValue.Clear();
        }
    }
}
