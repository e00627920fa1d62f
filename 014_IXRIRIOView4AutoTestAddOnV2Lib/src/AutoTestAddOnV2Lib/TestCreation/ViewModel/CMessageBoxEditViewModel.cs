using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CSingletonData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// ViewModel to provide data and binding for the MessageBoxes
    /// </summary>
    public class CMessageBoxEditViewModel : NotificationObject
    {
        /// <summary>
        /// Main element with all the data
        /// </summary>
        public CWritingParameter WritingParameter;

        #region Command-Button
        /// <summary>
        /// Starts the command, which adds new MessageBox
        /// </summary>
        public ICommand NewSettingsCommand { get; set; }

        /// <summary>
        /// Starts the command, which adds new MessageBox and shows it in a Dialog
        /// </summary>
        public ICommand TriggerMessageBoxCommand { get; set; }
        #endregion

        /// <summary>
        /// Text, which shows languages and buttons, which are used.
        /// Example: EN: No (+1), DE: No (+4), FR: No (+4)
        /// </summary>
        public string PreviewText
        {
            get { return m_PreviewText; }
            set
            {
                if (m_PreviewText != value)
                {
                    m_PreviewText = value;
                    OnPropertyChanged("PreviewText");
                }
            }
        }
        private string m_PreviewText = "";


        /// <summary>
        /// Shows all settings, which user and configured.
        /// </summary>
        public ObservableCollection<CMessageBoxSettingsViewModel> MessageBoxSettingsViewModels { get; set; } = new ObservableCollection<CMessageBoxSettingsViewModel>();



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_WritingParameter"></param>
        public CMessageBoxEditViewModel(CWritingParameter a_WritingParameter) 
        {
            WritingParameter = a_WritingParameter;
            //Add Settings, which are in List
            foreach (CMessageBoxModelData m in WritingParameter.MessageBoxLanguageData)
            {
                AddMessageBoxSettings(m);
            }

            NewSettingsCommand = new RelayCommand(AddNewMessageSettings, HasMessageBox);
            TriggerMessageBoxCommand = new RelayCommand(AddAndTriggerNewMessageSettings, HasMessageBox);
            makePreviewText();

            //Listen for changes in List. e.g.: Add new settings in UI
            WritingParameter.MessageBoxLanguageData.CollectionChanged += MessageBoxLanguageData_CollectionChanged;
        }

        public void CleanUp(CWritingParameter a_WritingParameter)
        {
            // The handler is detached from the given parameter, which must be the same object
            // passed to the constructor to actually stop this view model from reacting.
            a_WritingParameter.MessageBoxLanguageData.CollectionChanged -= MessageBoxLanguageData_CollectionChanged;
        }

        //If a new Item is added to the Lsit, this Method add also a new MessageBox Settings in UI
        private void MessageBoxLanguageData_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems != null)
            {
                foreach(var item in e.NewItems)
                {
                    // Each added model item gets exactly one settings view model; removals are not
                    // handled here, because closing a setting removes both sides itself.
                    AddMessageBoxSettings((CMessageBoxModelData)item);
                }
            }
        }

        /// <summary>
        /// Add new MessageBox setting. ("Add New" - Button)
        /// </summary>
        /// <param name="p"></param>
        public void AddNewMessageSettings(object? p)
        { 
            CMessageBoxModelData newItem = (p as CMessageBoxModelData) ?? new CMessageBoxModelData();
            WritingParameter.MessageBoxLanguageData.Add(newItem);   
        }

        private void AddAndTriggerNewMessageSettings(object? p)
        {
            CMessageBoxModelData newItem = new CMessageBoxModelData();
            WritingParameter.MessageBoxLanguageData.Add(newItem);
            //Show this new MessageBox and trigger.
            MessageBoxSettingsViewModels.Last().TriggerMessageBox(p);
        }


        /// <summary>
        /// Wrapper-Method, to add both Messageboxes to UI.
        /// </summary>
        /// <param name="modelData"></param>
        private void AddMessageBoxSettings(CMessageBoxModelData modelData)
        {
            var settings = new CMessageBoxSettingsViewModel(WritingParameter, modelData);
            settings.PropertyChanged += MessageBoxSettingsViewModel_PropertyChanged;
            settings.CloseEvent += ViewModel_CloseEvent;
            MessageBoxSettingsViewModels.Add(settings);
            makePreviewText();
        }

        //Remove the MessageBox from UI and from List
        private void ViewModel_CloseEvent(object sender, RoutedEventArgs e)
        {
            if (sender is CMessageBoxSettingsViewModel) 
            {
                MessageBoxSettingsViewModels.Remove((CMessageBoxSettingsViewModel)sender);
                // The view model is removed first and the model item second; the collection
                // handler ignores removals, so nothing is re-added.
                WritingParameter.MessageBoxLanguageData.Remove(((CMessageBoxSettingsViewModel)sender).MessageBoxModelData);
            }
            makePreviewText();
        }

        private void MessageBoxSettingsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            makePreviewText();
            // The setting's property name is re-raised on this view model, so bindings here to a
            // property of the same name refresh.
            OnPropertyChanged(e.PropertyName);
        }


        /// <summary>
        /// Create the Previewtext.
        /// </summary>
        private void makePreviewText()
        {
            // This check comes before the loop, so no item text is built while the message box
            // property is unavailable, even if settings exist.
            if (!HasMessageBoxProperty)
            {
                PreviewText = "Not available";
                return;
            }

            StringBuilder stringBuilder = new StringBuilder();
            int countChecked = 0;
            foreach (var item in MessageBoxSettingsViewModels)
            {
                // The counter is reset per item, so each "(+n)" counts only that item's checked
                // options, from 0 to 4.
                countChecked = 0;
                if (item.CheckTitle)
                    countChecked++;
                if (item.CheckMainQuestionText)
                    countChecked++;
                if (item.CheckDescription)
                    countChecked++;
                if(item.CheckComboBoxButtons)
                    countChecked++;
                
                stringBuilder.Append( $"{item.LanguageCode}: {item.SelectedPressedButton.DisplayText}");
                // With no checks nothing is added, giving e.g. "EN: No, DE: No (+4)".
                if (countChecked > 0)
                    stringBuilder.Append($" (+{countChecked})");
                stringBuilder.Append( ", ");
            }
            string text = stringBuilder.ToString();
            // An empty list of settings leaves the builder empty, which is shown as "Not set up".
            if(text.Length == 0)
            {
                PreviewText = "Not set up";
            }
            else if (text.EndsWith(", "))
            {
                // Every item appends ", ", so the final two characters are cut: "EN: No, " becomes
                // "EN: No".
                PreviewText = text.Substring(0, text.Length - 2);
            }
            else
            {
                PreviewText = text;
            }
        }


        public bool HasNotMessageBoxProperty { get { return !HasMessageBoxProperty; } }
        public bool HasMessageBoxProperty
        {
            get
            {
                /*Type object.preWrite is virtual and not overridden by any derived type, 
                 * so it will always return false if it is not used and overridden.*/
                var i_Node = Instance.Database.currentTreeTable.nodeDictionary.GetValueOrDefault(WritingParameter.treeId);
                // A tree id that is not in the current tree table, or a node without parameter,
                // gives false, so the commands stay disabled and the preview shows "Not
                // available".
                if (i_Node == null || i_Node.treeItemParameter == null)
                    return false;

                Type type = i_Node.treeItemParameter.GetType();
                // The node parameter only counts as having a message box when its own runtime type
                // declares preWrite with exactly this parameter list; an inherited or missing
                // method gives false.
                if(type.GetMethod("preWrite",  new[] { typeof(IList<CoreObjects.IDelayedOperation>) })?.DeclaringType != type)
                    return false;
                return true; 
            }
        }

        public bool HasMessageBox(object? p)
        {
            return HasMessageBoxProperty;
        }

    }
}
