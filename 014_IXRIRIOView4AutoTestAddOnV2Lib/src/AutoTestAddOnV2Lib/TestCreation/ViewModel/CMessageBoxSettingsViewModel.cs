using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// One expected message box of a written parameter (one language): which of its parts the test
    /// checks and the button that answers it. TriggerMessageBox records the box the parameter
    /// shows when it is written.
    /// </summary>
    public class CMessageBoxSettingsViewModel : NotificationObject
    {
        private readonly CWritingParameter m_WritingParameter;

        /// <summary>
        /// A button to choose as the answer, with its text.
        /// </summary>
        public class CButtonItem
        {
            public CButtonItem(ProviderMessageBoxResultEx a_Result)
            {
                Result = a_Result;
            }

            public ProviderMessageBoxResultEx Result { get; }

            public string DisplayText => Result.ToString();
        }

        public CMessageBoxSettingsViewModel(CWritingParameter a_WritingParameter, CMessageBoxModelData a_MessageBoxModelData)
        {
            m_WritingParameter = a_WritingParameter;
            MessageBoxModelData = a_MessageBoxModelData;
            CloseCommand = new RelayCommand(p => CloseEvent?.Invoke(this, new RoutedEventArgs()));
            TriggerCommand = new RelayCommand(TriggerMessageBox);
        }

        /// <summary>
        /// Raised when the user removes this message box.
        /// </summary>
        public event RoutedEventHandler CloseEvent;

        public CMessageBoxModelData MessageBoxModelData { get; }

        public RelayCommand CloseCommand { get; }

        public RelayCommand TriggerCommand { get; }

        public string LanguageCode
        {
            get => MessageBoxModelData.LanguageCode;
            set { MessageBoxModelData.LanguageCode = value; OnPropertyChanged(); }
        }

        public string Title
        {
            get => MessageBoxModelData.Title;
            set { MessageBoxModelData.Title = value; OnPropertyChanged(); }
        }

        public string MainQuestionText
        {
            get => MessageBoxModelData.MainQuestionText;
            set { MessageBoxModelData.MainQuestionText = value; OnPropertyChanged(); }
        }

        public string Description
        {
            get => MessageBoxModelData.Description;
            set { MessageBoxModelData.Description = value; OnPropertyChanged(); }
        }

        public bool CheckTitle
        {
            get => MessageBoxModelData.DoCheckTitle;
            set { MessageBoxModelData.CheckTitle = value; OnPropertyChanged(); }
        }

        public bool CheckMainQuestionText
        {
            get => MessageBoxModelData.DoCheckMainQuestionText;
            set { MessageBoxModelData.CheckMainQuestionText = value; OnPropertyChanged(); }
        }

        public bool CheckDescription
        {
            get => MessageBoxModelData.DoCheckDescription;
            set { MessageBoxModelData.CheckDescription = value; OnPropertyChanged(); }
        }

        public bool CheckComboBoxButtons
        {
            get => MessageBoxModelData.DoCheckComboBoxButtons;
            set { MessageBoxModelData.CheckComboBoxButtons = value; OnPropertyChanged(); }
        }

        public List<CButtonItem> PressedButtons { get; } = Enum.GetValues(typeof(ProviderMessageBoxResultEx)).Cast<ProviderMessageBoxResultEx>().Select(r => new CButtonItem(r)).ToList();

        /// <summary>
        /// The answer to the message box (the first button while none is set).
        /// </summary>
        public CButtonItem SelectedPressedButton
        {
            get => PressedButtons.FirstOrDefault(b => b.Result == MessageBoxModelData.PressedButton) ?? PressedButtons[0];
            set { MessageBoxModelData.PressedButton = value?.Result; OnPropertyChanged(); }
        }

        /// <summary>
        /// Writes the parameter's current value through its write hooks with this message box data
        /// as the message box provider, so that the box the parameter shows is recorded in it.
        /// </summary>
        public void TriggerMessageBox(object a_Parameter)
        {
            IBaseDatabase database = CSingletonData.Instance.Database;
            IBaseTreeNode node = database?.currentTreeTable.nodeDictionary.GetValueOrDefault(m_WritingParameter.treeId);
            if (node?.treeItemParameter == null)
            {
                return;
            }
            m_WritingParameter.SetThisForMessageBoxProvider(null, MessageBoxModelData);
            try
            {
                // The parameter's own type declares preWrite (the edit view model offers this only then).
                node.treeItemParameter.GetType().GetMethod("preWrite", new[] { typeof(IList<IDelayedOperation>) })?.Invoke(node.treeItemParameter, new object[] { new List<IDelayedOperation>() });
            }
            finally
            {
                m_WritingParameter.RemoveThisAsMessageBoxProvider(true);
            }
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(MainQuestionText));
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(SelectedPressedButton));
        }
    }
}
