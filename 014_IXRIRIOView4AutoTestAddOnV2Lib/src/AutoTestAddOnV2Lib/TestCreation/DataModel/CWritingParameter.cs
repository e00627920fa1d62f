using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel
{
    /// <summary>
    /// basis class for configuration and start parameters
    /// </summary>
    public class CWritingParameter : CAutoTestBasisParameter
    {
        /// <summary>
        /// initialize start parameter
        /// </summary>
        /// <param name="a_TestInstruction">parent class</param>
        /// <param name="a_nID">id</param>
        /// <param name="a_nItemID">parameter id</param>
        /// <param name="a_nTreeId">tree Identifier</param>
        /// <param name="a_strName">parameter name</param>
        public CWritingParameter(CTestInstruction a_TestInstruction, int a_nID, int a_nItemID, int a_nTreeId, string a_strName) :
            base(a_TestInstruction, a_nID, a_nItemID, a_nTreeId, a_strName)
        {
            // Adding or removing entries must keep the test instruction's message box store in
            // step, and this handler does that.
            MessageBoxLanguageData.CollectionChanged += MessageBoxLanguageData_CollectionChanged;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="a_TestInstruction">parent class</param>
        /// <param name="a_ParamBase">object to copy</param>
        public CWritingParameter(CTestInstruction a_TestInstruction, CInstructionParaBase a_ParamBase) : base(a_TestInstruction, a_ParamBase)
        {
            // Starts empty, so a base that is neither a start nor a configure parameter yields no
            // IDs and keeps the empty default collection.
            string MessageBoxLanguageDataString = "";
            if (a_ParamBase is CInstructionStartParam a_Start)
            {
                messageBoxData = a_Start.MessageBoxData;
                MessageBoxLanguageDataString = a_Start.MessageBoxLanguageData;
            }
            if (a_ParamBase is CInstructionConfigureParam a_Config)
            {
                messageBoxData = a_Config.MessageBoxData;
                MessageBoxLanguageDataString = a_Config.MessageBoxLanguageData;
            }

            // The IDs are stored space-separated. For example, "3 7" loads the data for IDs 3 and
            // 7, and IDs the instruction does not know are dropped. A null string or a non-numeric
            // ID throws inside the try, which leaves the empty default collection in place.
            try
            {
                //split on space
                string[] messageBoxDataIDs = MessageBoxLanguageDataString.Split(" ", System.StringSplitOptions.RemoveEmptyEntries);
                MessageBoxLanguageData = new ObservableCollection<CMessageBoxModelData>(
                    messageBoxDataIDs
                    .Select((id) => a_TestInstruction.GetMessageBoxData(Int32.Parse(id)))
                    .Where((data) => data != null)
                    .Cast<CMessageBoxModelData>());
            }
            catch (Exception) { }

            // Runs before the handler is attached. That is why convertOldMessageBoxData registers
            // the converted entry with the instruction itself.
            convertOldMessageBoxData();

            // Attached only after loading and conversion, so entries already held by the
            // instruction are not added to it a second time.
            MessageBoxLanguageData.CollectionChanged += MessageBoxLanguageData_CollectionChanged;
        }

        /// <summary>
        /// Called when MessageBoxLanguageData has been added or deleted.
        /// Triggers the necessary updates.
        /// </summary>
        private void MessageBoxLanguageData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The collection property itself does not change, so bindings are notified explicitly.
            OnPropertyChanged("MessageBoxLanguageData");
            if (e.NewItems?.Count > 0)
            {
                foreach (object newItem in e.NewItems)
                {
                    TestInstruction.AddMessageBoxData((CMessageBoxModelData)newItem);
                }                
            }
            if (e.OldItems?.Count > 0)
            {
                // The instruction's entry is found by Id and removed. This may be a different
                // instance than the removed item.
                foreach (CMessageBoxModelData oldItem in e.OldItems)
                {
                    var DataToDelete = TestInstruction.GetMessageBoxData(oldItem.Id);
                    if (DataToDelete != null)
                        TestInstruction.MessageBoxModelData.Remove(DataToDelete);
                }
            }
        }

        private IMessageBoxProvider m_PreviousProvider;
        private CAutomaticMessageBoxProvider m_TempMessageBoxProvider;
        /// <summary>
        /// Sets a CAutomaticMessageBoxProvider with the parameters messageBoxData as
        /// the current provider. For this the old provider is stored and later restored.
        /// </summary>
        public void SetThisForMessageBoxProvider(CExecutionParameterBase a_ExecutionParameter, CMessageBoxModelData MessageBoxData)
        {
            // Without a database the provider is not swapped, and RemoveThisAsMessageBoxProvider
            // then returns early as well.
            if (CSingletonData.Instance.Database == null)
                return;
            // The current provider is kept so that RemoveThisAsMessageBoxProvider can put it back.
            m_PreviousProvider = (IMessageBoxProvider)CSingletonData.Instance.Database.getAdditionalValue("MessageBoxProvider");
            m_TempMessageBoxProvider = new CAutomaticMessageBoxProvider(m_PreviousProvider, a_ExecutionParameter, MessageBoxData);
            CSingletonData.Instance.Database.setAdditionalValue("MessageBoxProvider", m_TempMessageBoxProvider);
        }

        /// <summary>
        /// Un-Set the CAutomaticMessageBoxProvider which makes this parameter the current
        /// MessageBoxProvider and restore the old provider.
        /// A message will be shown if a test/configuration uses an unexpected MessageBox.
        /// </summary>
        /// <param name="a_wasManuallyTriggered">
        /// Should be set, if this method is not called from automatic code but from an actual button press of a user.
        /// This will make sure the new messagebox data will indeed be added to the messageBoxLanguageData or updated.
        /// </param>
        public void RemoveThisAsMessageBoxProvider(bool a_wasManuallyTriggered = false)
        {
            if (CSingletonData.Instance.Database == null)
                return;

            // Recorded dialog data is taken over only on manual calls, while the temporary
            // provider is still current and reports changed data. Automatic calls skip this block.
            if (a_wasManuallyTriggered && CSingletonData.Instance.Database.getAdditionalValue("MessageBoxProvider") == m_TempMessageBoxProvider
                && m_TempMessageBoxProvider.MessageBoxDataChanged)
            {
                var messageBoxData = m_TempMessageBoxProvider.MessageBoxModelData;
                this.MessageBoxLanguageData.Add(messageBoxData);
                CGlobalEventsProvider.Instance.InvokeMessageBoxDataChanged(this, messageBoxData);
                // Reset once the recorded data has been stored on this parameter.
                m_TempMessageBoxProvider.NewDialog = false;
            }
            // Clearing the stored provider makes a second call restore nothing.
            if (m_PreviousProvider != null)
            {
                CSingletonData.Instance.Database.setAdditionalValue("MessageBoxProvider", m_PreviousProvider);
                m_PreviousProvider = null;
            }
        }

        /// <summary>
        /// Returns the data of this instruction the exists for the current language
        /// or the one valid for all languages.
        /// Returns null if no messagebox data was found.
        /// </summary>
        public CMessageBoxModelData TryGetMessageBoxDataForCurrentLanguage()
        {
            // Lookup order: an entry for the current language wins over one for "all"
            // languages.
            var langManager = CSingletonData.Instance.LanguageManager;
            if (this.MessageBoxLanguageData.Count == 0)
            {
                return null;
            }

            CMessageBoxModelData allLanguagesMatch = MessageBoxLanguageData.FirstOrDefault((d) => d.LanguageCode == "all");

            // Without a language manager only an "all" entry can be returned.
            if (langManager == null && allLanguagesMatch != null)
            {
                return allLanguagesMatch;
            }
            else if (langManager == null && allLanguagesMatch == null)
            {
                return null;
            }

            // The cast throws if the language manager is not a CBaseLanguageResourceManager.
            var foundModelData = MessageBoxLanguageData.FirstOrDefault((d) => d.LanguageCode == ((CBaseLanguageResourceManager)langManager).currentLanguage);
            if (foundModelData == null)
            {
                return allLanguagesMatch;
            }

            return foundModelData;
        }

        /// <summary>
        /// If old MessageBox data is found, it is converted to new one
        /// </summary>
        protected void convertOldMessageBoxData()
        {
            // Legacy data is a non-empty string. It becomes a single "all"-language entry with
            // every check flag off.
            if (this.messageBoxData != "")
            {
                // found old Messagebox Data -> convert
                var oldData = Funktionstest.CMessageBoxData.parse(messageBoxData);
                CMessageBoxModelData newData = new CMessageBoxModelData()
                {
                    LanguageCode = "all",
                    CheckComboBoxButtons = false,
                    CheckDescription = false,
                    CheckMainQuestionText = false,
                    CheckTitle = false,
                    Description = oldData.descriptionText,
                    MainQuestionText = oldData.MainQuestionText,
                    PressedButton = oldData.dialogResult,
                    SelectedAvailableButton = oldData.buttons,
                    Title = oldData.caption,
                };
                // In the copy constructor the collection handler is not attached yet, so the
                // explicit AddMessageBoxData call that follows is the only registration with the
                // instruction.
                this.MessageBoxLanguageData.Add(newData);
                TestInstruction.AddMessageBoxData(newData);
                // Cleared so that a later call does not convert the same data again.
                this.messageBoxData = "";
            }
        }

        /// <summary>
        /// old message box data which is converted to MessageBoxLanguageData
        /// </summary>
        private string m_strMessageBoxData = String.Empty;

        /// <summary>
        /// Information of the result data of the MesssageBoxDialog
        /// </summary>
        public string messageBoxData
        {
            get
            {
                return m_strMessageBoxData;
            }
            set
            {
                // Notifies only on an actual change.
                if (value != m_strMessageBoxData)
                {
                    m_strMessageBoxData = value;
                    OnPropertyChanged("messageBoxData");
                }
            }
        }

        /// <summary>
        /// contains language specific message box configurations
        /// </summary>
        public ObservableCollection<CMessageBoxModelData> MessageBoxLanguageData { get; set; }
            = new ObservableCollection<CMessageBoxModelData>();

        public override void Dispose()
        {
            // Detached before Clear so clearing does not reach the handler. Clear raises a reset
            // with no OldItems in any case.
            MessageBoxLanguageData.CollectionChanged -= MessageBoxLanguageData_CollectionChanged;
            MessageBoxLanguageData.Clear();
            base.Dispose();
        }
    }
}
