/*
 * Displays one Jama entry whose CJamaEntryViewModel is the card's DataContext. The card shows an
 * HTML description in a browser control, a link that opens externally, and a multi-select list of
 * the entry's fields in which the user marks the fulfilled ones. On load and on the refresh
 * button, the entry is fetched again from CApi by its JamaUniqueId and pushed into the view model,
 * and the field list is rebuilt. Checkbox changes flow back to the view model as comma-separated
 * field keys. The add and delete buttons only raise AddJamaItem or RemoveJamaItem, so the hosting
 * control does the actual work.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Navigation;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CJamaEntryCard.xaml
    /// </summary>
    public partial class CJamaEntryCard : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered without metadata, so it defaults to null; the methods below read the entry
        /// from DataContext, not from this property.
        /// </summary>
        public static readonly DependencyProperty JamaEntryViewModelProperty = DependencyProperty.Register(
            nameof(JamaEntryViewModel),
            typeof(CJamaEntryViewModel),
            typeof(CJamaEntryCard));

        /// <summary>
        /// Edit controls are visible by default.
        /// </summary>
        public static readonly DependencyProperty ShowEditControlsProperty = DependencyProperty.Register(
            nameof(ShowEditControlsProperty),
            typeof(bool),
            typeof(CJamaEntryCard),
            new PropertyMetadata(true));

        public event RoutedEventHandler RemoveJamaItem;
        public event RoutedEventHandler AddJamaItem;


        #region control events

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between check
        /// and call cannot cause a null invocation. DataContext is passed as sender so subscribers
        /// receive the entry and not the button.
        /// </summary>
        private void m_ctrlBtnDeleteItem_Click(object sender, RoutedEventArgs e)
        {
            var handler = RemoveJamaItem;
            handler?.Invoke(this.DataContext, e);
        }

        /// <summary>
        /// Uses the same pattern as delete: the entry is passed as sender so the host decides what
        /// to add.
        /// </summary>
        private void m_ctrlBtnAddItem_Click(object sender, RoutedEventArgs e)
        {
            var handler = AddJamaItem;
            handler?.Invoke(this.DataContext, e);
        }

        private async void m_ctrlBtnRefreshItem_Click(object sender, RoutedEventArgs e)
        {
            await this.refreshJamaItem();
        }

        #endregion

        public CJamaEntryViewModel JamaEntryViewModel
        {
            get => (CJamaEntryViewModel)GetValue(JamaEntryViewModelProperty);
            set
            {
                SetValue(JamaEntryViewModelProperty, value);
            }
        }
        public bool ShowEditControls
        {
            get => (bool)GetValue(ShowEditControlsProperty);
            set
            {
                SetValue(ShowEditControlsProperty, value);
                // PropertyChanged is raised only when the value is set through this wrapper;
                // bindings that call SetValue directly skip it.
                NotifyPropertyChanged(nameof(ShowEditControls));
            }
        }

        /// <summary>
        /// Notify property changed 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        public CJamaEntryCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns quietly when DataContext is not a CJamaEntryViewModel. A null or empty API
        /// result leaves the view model untouched. On success the field list is rebuilt with the
        /// multi-select control as sender, which reapplies the fulfilled checkmarks.
        /// </summary>
        private async Task refreshJamaItem()
        {
            CJamaEntryViewModel jamaEntry = this.DataContext as CJamaEntryViewModel;
            if(jamaEntry == null)
            {
                return;
            }
            //get jama entries from api
            List<CApiJamaEntry> refreshedJamaEntries = await CApi.Instance.GetJamaItemsAsync(new() { jamaEntry.JamaUniqueId }, null);
            CApiJamaEntry refreshedJamaEntry = refreshedJamaEntries?.FirstOrDefault();

            if (refreshedJamaEntry != null)
            {
                jamaEntry.updateApiData(refreshedJamaEntry);
                CMultiSelectControl_Loaded(this.m_ctrlMultiSelectJamaFields, null);
            }
        }

        /// <summary>
        /// The description is rendered only when a DataContext exists and the text is non-empty;
        /// the string is passed to NavigateToString as HTML.
        /// </summary>
        private void m_ctrlDescriptionBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.DataContext is null)
                return;

            string strRequirementDescriptionFromJama = (this.DataContext as CJamaEntryViewModel).RequirementDescription;
            if(strRequirementDescriptionFromJama == null || strRequirementDescriptionFromJama == string.Empty)
                return;

            this.m_ctrlDescriptionBrowser.NavigateToString(strRequirementDescriptionFromJama);
            var doc = this.m_ctrlDescriptionBrowser.Document;
        }

        /// <summary>
        /// Builds a new list of checkable fields from the entry's AllFields and assigns it to the
        /// control, replacing any earlier list. Keys that are null or empty are skipped.
        /// </summary>
        private void CMultiSelectControl_Loaded(object a_sender, RoutedEventArgs e)
        {
            CMultiSelectJamaControl multiSelectControl = a_sender as CMultiSelectJamaControl;
            {
                CJamaEntryViewModel jamaVM = this.DataContext as CJamaEntryViewModel;
                if(jamaVM != null)
                {
                    System.Collections.Generic.IList<CMultiSelectItem> fields = new System.Collections.ObjectModel.ObservableCollection<CMultiSelectItem>();

                    if (jamaVM.JamaEntry?.AllFields != null)
                    {
                        foreach (var apiField in jamaVM.JamaEntry?.AllFields)
                        {
                            if(string.IsNullOrEmpty(apiField.Key))
                            {
                                continue;
                            }
                            // Worked example: the key "status$12" is trimmed, cut at its last '$'
                            // to "status", and capitalised to "Status". A key such as "$x" becomes
                            // empty and is left uncapitalised.
                            string fieldName = apiField.Key.Trim();
                            int lastIndex = fieldName.LastIndexOf("$");

                            if(lastIndex >= 0)
                            {
                                fieldName = fieldName.Substring(0, lastIndex);
                            }

                            //capitalize first letter

                            if (fieldName != string.Empty)
                            {
                                char firstChar = char.ToUpperInvariant(fieldName[0]);
                                fieldName = firstChar + fieldName.Substring(1, fieldName.Length - 1);
                            }

                            // The text is for display only; value keeps the original untrimmed
                            // key, which is what fulfilled fields are matched against and what is
                            // sent back to the view model.
                            CMultiSelectItem item = new()
                            {
                                text = fieldName,
                                value = apiField.Key
                                , infos = apiField.Value.ToString()
                            } ;
                            fields.Add(item);
                        }
                    }

                    //initially copy fulfilled fields flag from viewModel
                    foreach (string fulfilledField in jamaVM.FulfilledFields)
                    {
                        CMultiSelectItem item  = fields.FirstOrDefault(item => (item.value as string) == fulfilledField);
                        if(item != null)
                        {
                            item.isSelected = true;
                        }
                    }

                    // Assigning a new collection fires the control's entries_Changed callback,
                    // which recomputes its checked-items text.
                    multiSelectControl.entries = fields;
                }               
            }
        }

        /// <summary>
        /// The view model is taken from the control's Tag. It receives the checked keys as a string
        /// such as "status$12,priority$3".
        /// </summary>
        private void m_ctrlMultiSelectJamaFields_SelectionChanged(object a_sender, RoutedEventArgs e)
        {
            CMultiSelectJamaControl sender = a_sender as CMultiSelectJamaControl;
            (sender.Tag as CJamaEntryViewModel).SetFulfilledFields(sender.getCheckedItemValues());
        }

        /// <summary>
        /// UseShellExecute hands the URI to the system's default handler. Marking the event handled
        /// stops further navigation processing.
        /// </summary>
        private void JamaHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = e.Uri.AbsoluteUri,
                UseShellExecute = true
            });
            e.Handled = true;
        }

        /// <summary>
        /// The refresh is queued on the application dispatcher, so every load of the card fetches
        /// the entry from the API again.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await Application.Current.Dispatcher.InvokeAsync(async () => await this.refreshJamaItem());            
        }
    }

}
