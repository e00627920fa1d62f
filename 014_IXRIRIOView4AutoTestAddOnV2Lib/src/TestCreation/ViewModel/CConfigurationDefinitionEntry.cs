/*
 * Wraps one ITestInstruction as a bindable view model for editing its header and configuration
 * header. Each property reads straight from the instruction's Header or ConfigHeader, and on a
 * real change it writes back and calls OnPropertyChanged, which tells the instruction through
 * Changed and raises PropertyChanged. The constructor wires three commands, builds one
 * CReadParameterViewModel per existing read-parameter model, and only then subscribes to
 * collection changes. After that, every add to or remove from ReadParameterViewModels is mirrored
 * into ConfigHeader.ReadParameterIdModels by Id. Two fixed lists of key and display-text pairs
 * feed the device and protocol combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// The entry holds no copy of any edited value: every getter and setter goes to
    /// m_testInstruction, so two entries built on the same instruction see each other's edits.
    /// </summary>
    public class CConfigurationDefinitionEntry : INotifyPropertyChanged
    {
        //String to display device type in combo box
        public IList<KeyValuePair<String, MultiLangItem>> deviceTypeCollection
        {
            get
            {
                // The list is an instance field, so each entry gets its own collection, filled
                // once by its initializer.
                return m_deviceTypeCollection;
            }
        }

        //String to display protocol type in combo box
        public IList<KeyValuePair<String, MultiLangItem>> protocolTypeCollection
        {
            get
            {
                return m_protocolTypeCollection;
            }
        }

        public CConfigurationDefinitionEntry(ITestInstruction a_testInstruction)
        {
            m_testInstruction = a_testInstruction;

            InsertAccountNameCommand = new RelayCommand(o => author = WindowsIdentity.GetCurrent().Name, o => true);
            IncrementRepetitionsCommand = new RelayCommand(IncrementRepetitions);
            DecrementRepetitionsCommand = new RelayCommand(DecrementRepetitions);

            // ForEach is called on ReadParameterIdModels, so that member is a List; the view-model
            // collection is filled before the handler below is attached, so the initial load does
            // not run through ReadParameterViewModels_CollectionChanged.
            m_testInstruction.ConfigHeader.ReadParameterIdModels.ForEach(m => ReadParameterViewModels.Add(new CReadParameterViewModel(m)));
            ReadParameterViewModels.CollectionChanged += ReadParameterViewModels_CollectionChanged;

            DeleteReadParameters = new RelayCommand(DoDeleteReadParameters);
        }
        //private list in which device types are saved; will be returned by deviceTypeCollection property
        private IList<KeyValuePair<String, MultiLangItem>> m_deviceTypeCollection = new ObservableCollection<KeyValuePair<String, MultiLangItem>>
        {
            new KeyValuePair<String, MultiLangItem>(string.Empty, new MultiLangItem {Value = "Keine Auswahl", LangIdent = "strDeviceTypeCollectionNoSelection"}),
            new KeyValuePair<String, MultiLangItem>("3730", new MultiLangItem {Value = "Stellungsregler 373x-x", LangIdent = "strDeviceTypeCollection373x-x"}),
            new KeyValuePair<String, MultiLangItem>("FlexPos", new MultiLangItem {Value = "Stellungsregler FlexPos", LangIdent = "strDeviceTypeCollectionFlexPos"}),
            new KeyValuePair<string, MultiLangItem>("Media7", new MultiLangItem {Value = "Messumformer Media 7", LangIdent = "strDeviceTypeCollectionMedia"})
        };

        //private list in which protocol types are saved; will be returned by protocolTypeCollection property
        private IList<KeyValuePair<String, MultiLangItem>> m_protocolTypeCollection = new ObservableCollection<KeyValuePair<String, MultiLangItem>>
        {
            new KeyValuePair<String, MultiLangItem>(string.Empty, new MultiLangItem {Value = "Kein DisplayCheck", LangIdent = "strProtocolTypeCollectionNoDisplayCheck"}),
            new KeyValuePair<String, MultiLangItem>("SPI", new MultiLangItem {Value = "SPI-Protokoll", LangIdent = "strProtocolTypeCollectionSPI-protocole"}),
            new KeyValuePair<String, MultiLangItem>("SSP", new MultiLangItem {Value = "SSP-Protokol", LangIdent = "strProtocolTypeCollectionSSP-protocole"})
        };

        //Save the Name of the selected device type and show it in the combobox
        public string deviceType
        {
            get { return m_testInstruction.ConfigHeader.Device; }
            set
            {
                // Because && binds tighter than ||, this reads (stored "" and new null) or (stored
                // null and new ""); for example, stored "" and a null from the combo box stores
                // null without raising a notification, so the instruction is not marked changed.
                if (m_testInstruction.ConfigHeader.Device == "" && value == null || m_testInstruction.ConfigHeader.Device == null && value == "")
                {
                    m_testInstruction.ConfigHeader.Device = value;
                    return;
                }
                // String != compares contents, so re-selecting the same device raises nothing.
                if (value != m_testInstruction.ConfigHeader.Device)
                {
                    m_testInstruction.ConfigHeader.Device = value;
                    OnPropertyChanged("deviceType");
                }
            }
        }

        //Save the Name of the selected protocol type in the combobox
        public string displayDataProtocolType
        {
            get { return m_testInstruction.ConfigHeader.HowToCheckDisplay; }
            set
            {
                // Same null/"" rule as deviceType: switching between the two is stored silently.
                if (m_testInstruction.ConfigHeader.HowToCheckDisplay == "" && value == null || m_testInstruction.ConfigHeader.HowToCheckDisplay == null && value == "")
                {
                    m_testInstruction.ConfigHeader.HowToCheckDisplay = value;
                    return;
                }
                if (value != m_testInstruction.ConfigHeader.HowToCheckDisplay)
                {
                    m_testInstruction.ConfigHeader.HowToCheckDisplay = value;
                    OnPropertyChanged("displayDataProtocolType");
                }
            }
        }

        public ICommand DeleteReadParameters { get; set; }

        //Sets Visibility for Manually Repetitions textbox and repetition up and down buttons
        public Visibility visibleRepetions
        {
            get
            {
                // The repetition controls show only when the instruction has a parent; Hidden
                // keeps their layout space.
                if (!m_testInstruction.HasParent)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        //Number of repetitions for test
        public uint repetitions
        {
            get { return m_testInstruction.Repetitions; }
            set
            {
                // The increment and decrement commands do not use this setter; they write
                // Repetitions directly.
                if (value != m_testInstruction.Repetitions)
                {
                    m_testInstruction.Repetitions = value;
                    OnPropertyChanged("repetitions");
                }
            }

        }

        //Command to increase repetitions: fixed upper bound of 4294967294
        public ICommand IncrementRepetitionsCommand { get; set; }

        //Command to decrease repetitions: static lower bound of 1
        public ICommand DecrementRepetitionsCommand { get; set; }


        //Strings for Mantiseintraege from Configuration Level
        public string mantisEntries
        {
            get { return string.Join(";", m_testInstruction.ConfigHeader.Mantiseintraege); }
            set
            {
                // The value must not be null; spaces are removed everywhere, even inside entries.
                // For example "a, b;;c:d" becomes "a,b;;c:d" and splits into a, b, c, d, which the
                // getter shows back as "a;b;c;d".
                string[] stringSeparators = value.Replace(" ", string.Empty).Split(new[] {';', ',', ':'},
                    StringSplitOptions.RemoveEmptyEntries);

                // This compares array references, and Split always returns a new array, so every
                // assignment stores the result and raises a notification.
                if (m_testInstruction.ConfigHeader.Mantiseintraege != stringSeparators)
                {
                    m_testInstruction.ConfigHeader.Mantiseintraege = stringSeparators;
                    OnPropertyChanged("mantisEntries");
                }
            }
        }

        //Strings for mail addresses for save data option
        public string mailAddresses
        {
            get { return m_testInstruction.Header.EMail; }
            set
            {
                if (value != m_testInstruction.Header.EMail)
                {
                    m_testInstruction.Header.EMail = value;
                    OnPropertyChanged("mailAddresses");
                }
            }
        }

        //Strings to describe Requirements for Application from Device-specific
        public string requirements
        {
            get { return string.Join(";", m_testInstruction.ConfigHeader.Anforderungen); }
            set
            {
                // Split and stored by the same rules as mantisEntries, with the same reference
                // comparison below.
                string[] stringSeparators = value.Replace(" ", string.Empty).Split(new[] {';', ',', ':'},
                    StringSplitOptions.RemoveEmptyEntries);

                if (m_testInstruction.ConfigHeader.Anforderungen != stringSeparators)
                {
                    m_testInstruction.ConfigHeader.Anforderungen = stringSeparators;
                    OnPropertyChanged("requirements");
                }
            }
        }

        //Should DataLoggerData be saved for test
        public bool saveDataLoggerData
        {
            get { return m_testInstruction.ConfigHeader.SaveDataLoggerData; }
            set
            {
                if (value != m_testInstruction.ConfigHeader.SaveDataLoggerData)
                {
                    m_testInstruction.ConfigHeader.SaveDataLoggerData = value;
                    OnPropertyChanged("saveDataLoggerData");
                }
            }
        }

        //Should at the end of a test, the corresponding parameters be saved to documentation
        public bool saveParamsToDocu
        {
            get { return m_testInstruction.ConfigHeader.SaveParamsToDocu; }
            set
            {
                if (value != m_testInstruction.ConfigHeader.SaveParamsToDocu)
                {
                    m_testInstruction.ConfigHeader.SaveParamsToDocu = value;
                    OnPropertyChanged("saveParamsToDocu");
                }
            }
        } 

        public ObservableCollection<CReadParameterViewModel> SelectedReadParameters { get; set; } = new ObservableCollection<CReadParameterViewModel>();
        public ObservableCollection<CReadParameterViewModel> ReadParameterViewModels { get; set; } = new ObservableCollection<CReadParameterViewModel>();

        //Test name; taken from the file name and not changeable if the name is fixed
        public string testName
        {
            get
            {
                // While the name is fixed, the shown name comes from the file name without
                // extension (for example "Valve.xml" gives "Valve"); Header.Name stays untouched.
                if(testNameFix)
                {
                    return System.IO.Path.GetFileNameWithoutExtension(m_testInstruction.FileName);
                }
                else
                {
                    return m_testInstruction.Header.Name;
                }
            }
            set
            {
                // While the name is fixed, assignments are ignored.
                if (!testNameFix && value != m_testInstruction.Header.Name)
                {
                    m_testInstruction.Header.Name = value;
                    OnPropertyChanged("testName");
                }
            }
        }

        //Should Testname be fixed
        public bool testNameFix
        {
            get { return m_testInstruction.Header.NameFix; }
            set
            {
                if (value != m_testInstruction.Header.NameFix)
                {
                    m_testInstruction.Header.NameFix = value;
                    OnPropertyChanged("testNameFix");
                    // testName is raised too, because its getter switches between the file name
                    // and Header.Name when this flag flips.
                    OnPropertyChanged("testName");
                }
            }
        }

        //Stop the Test if true, continue test if false, when in test environment and test step failed
        public bool stopIfFailed
        {
            get { return m_testInstruction.Header.StopOnError; }
            set
            {
                if (value != m_testInstruction.Header.StopOnError)
                {
                    m_testInstruction.Header.StopOnError = value;
                    OnPropertyChanged("stopIfFailed");
                }
            }
        }

        //Id of the data logger used for the test
        public int dataLoggerId
        {
            get { return m_testInstruction.ConfigHeader.DataLoggerID; }
            set
            {
                if (value != m_testInstruction.ConfigHeader.DataLoggerID)
                {
                    m_testInstruction.ConfigHeader.DataLoggerID = value;
                    OnPropertyChanged("dataLoggerId");
                }
            }
        }

        //Author of the test
        public string author
        {
            get { return m_testInstruction.Header.Author; }
            set
            {
                if (value != m_testInstruction.Header.Author)
                {
                    m_testInstruction.Header.Author = value;
                    OnPropertyChanged("author");
                }

            }
        }

        //Description: Explains what test is about
        public string description
        {
            get { return m_testInstruction.Header.Description; }
            set
            {
                if (value != m_testInstruction.Header.Description)
                {
                    m_testInstruction.Header.Description = value;
                    OnPropertyChanged("description");
                }

            }
        }

        public string displayAddresses
        {
            get
            {
                return m_testInstruction.ConfigHeader.DisplayAdresses;
            }
            set
            {
                if (m_testInstruction.ConfigHeader.DisplayAdresses != value)
                {
                    m_testInstruction.ConfigHeader.DisplayAdresses = value;
                    OnPropertyChanged("displayAddresses");
                }
            }
        }

        //Should e-mails be sent to the mail addresses
        public bool enableEMailAddresses
        {
            get { return m_testInstruction.Header.EnableEMail; }
            set
            {
                if (value != m_testInstruction.Header.EnableEMail)
                {
                    m_testInstruction.Header.EnableEMail = value;
                    OnPropertyChanged("enableEMailAddresses");
                }
            }
        }

        public ICommand InsertAccountNameCommand { get; set; }

        #region PropertyChanged

        protected void OnPropertyChanged(String strPropertyName)
        {
            // The instruction's Changed is called only when something has subscribed to
            // PropertyChanged; with no subscriber, edits are stored but the instruction is not
            // told.
            if (PropertyChanged != null)
            {
                m_testInstruction.Changed(this, strPropertyName);
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void IncrementRepetitions(object sender)
        {
            // The ToString and Parse round trip gives back the same number that Repetitions holds.
            var repetitionsTemp = uint.Parse(m_testInstruction.Repetitions.ToString());
            
            //prevent overflow
            if (repetitionsTemp < 4294967294)
            {
                // Example: 5 becomes 6; at 4294967294 the value stays, so increments never reach
                // uint.MaxValue.
                repetitionsTemp += 1;
            }
            // This writes directly and notifies even when the value did not change at the bound,
            // unlike the repetitions setter.
            m_testInstruction.Repetitions = repetitionsTemp;
            OnPropertyChanged("repetitions");
        }

        private void DecrementRepetitions(object sender)
        {
            var repetitionsTemp = uint.Parse(m_testInstruction.Repetitions.ToString());
            
            // prevents value from going below 1
            if (repetitionsTemp > 1)
            {
                // Example: 3 becomes 2; 1 stays 1, and a 0 stored through the setter also stays 0.
                repetitionsTemp -= 1;
            }
            m_testInstruction.Repetitions = repetitionsTemp;
            OnPropertyChanged("repetitions");
        }

        private void DoDeleteReadParameters(object sender)
        {
            // The selected Ids are copied to a list before any removal, so the loop never
            // enumerates the live selection while items are removed.
            foreach (var id in SelectedReadParameters.Select(p => p.Id).ToList())
            {
                // Only the first view model with a matching Id is removed; if none matches,
                // Remove(null) removes nothing and raises no event.
                ReadParameterViewModels.Remove(ReadParameterViewModels.FirstOrDefault(p => p.Id == id));
            }
        }

        private void ReadParameterViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems and OldItems can be null, depending on the change; the ?. makes a null
            // count compare false, so that branch is skipped.
            if (e.NewItems?.Count > 0)
            {
                foreach (var newItem in e.NewItems.Cast<CReadParameterViewModel>())
                {
                    // A model whose Id is already present is not added again, so duplicates by Id
                    // never reach ReadParameterIdModels.
                    if (!m_testInstruction.ConfigHeader.ReadParameterIdModels.Any(model => model.Id == newItem.Id))
                    {
                        m_testInstruction.ConfigHeader.ReadParameterIdModels.Add(newItem.Model);
                        // Changed is called once per model actually added, with the instruction
                        // itself as sender and "ConfigHeader" as the name.
                        m_testInstruction.Changed(m_testInstruction, "ConfigHeader");
                    }
                }
            }
            if (e.OldItems?.Count > 0)
            {
                foreach (var oldItem in e.OldItems.Cast<CReadParameterViewModel>())
                {
                    // Only the first model with the removed Id is deleted; Changed is called only
                    // when one was found.
                    var modelToRemove = m_testInstruction.ConfigHeader.ReadParameterIdModels.FirstOrDefault(model => model.Id == oldItem.Id);
                    if (modelToRemove != null)
                    {
                        m_testInstruction.ConfigHeader.ReadParameterIdModels.Remove(modelToRemove);
                        m_testInstruction.Changed(m_testInstruction, "ConfigHeader");
                    }
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; it is the only backing store behind every property of this
        /// entry.
        /// </summary>
        private ITestInstruction m_testInstruction;
    }
}
