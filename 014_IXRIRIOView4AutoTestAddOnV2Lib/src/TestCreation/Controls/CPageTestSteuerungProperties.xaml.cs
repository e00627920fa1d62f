using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.CoreObjects;
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using System.Windows.Media.TextFormatting;
using IXRIRIO.Common;
using System.Text.Json;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    public partial class CPageTestSteuerungProperties : CPageBase
    {
        //-----------------------------------------------
        public CPageTestSteuerungProperties()
        {
            InitializeComponent();
        }

        public string MantisEntryText
        {
            get => (string)GetValue(MantisEntryTextProperty);
            set => SetValue(MantisEntryTextProperty, value);
        }

        public static readonly DependencyProperty MantisEntryTextProperty =
            DependencyProperty.Register(nameof(MantisEntryText), typeof(string), typeof(CPageTestSteuerungProperties), new PropertyMetadata(null));

        #region Member Functions

        //-----------------------------------------------
        public override void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            base.CleanUp(a_inst);
        }

        /// <summary>
        /// Applies the specified data to the control
        /// </summary>
        /// <param name="database">The database instance used for applying data. Can be null.</param>
        /// <returns>true if the data was successfully applied; otherwise, false.</returns>
        //-----------------------------------------------
        public override bool ApplyData(IBaseDatabase database, Object data)
        {
            // Any previous entry is disposed before it is replaced. Data that is not a
            // CTestControl makes the cast throw, and the method returns false.
            try
            {
                // Dispose old resources if any
                if (DataContext is CControlDescriptionEntry oldContext) oldContext.Dispose();

                DataContext = new CControlDescriptionEntry((CTestControl)data);

                // These calls come only after the new DataContext is set, because the child lists
                // are given no data and rely on the context they inherit.
                m_ctrlCKeyValueList.ApplyData();
                m_ctrlCTagsTree.ApplyData();

                // Set the controls' state explicitly, depending on whether the control is a dummy
                bool isDummy = ((CTestControl)data).IsDummy;

                // Each state is set both ways on every call. ApplyData can run again on this page
                // with another control, and it must undo what the previous control set.
                m_ctrlFileNameChkBox.IsEnabled = !isDummy;
                m_ctrlFileNameTextBox.IsReadOnly = isDummy;
                m_ctrlDescriptionTextBox.IsReadOnly = isDummy;

                m_spRepetition.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_spReportPortal.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlCTagsTree.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlJamaEntries.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlCKeyValueList.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;

                // A dummy therefore shows only its file name and description, and both are
                // read-only.
                m_ctrlAuthorLabel.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlAuthorTextBox.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlAuthorTextBoxButton.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;

                m_ctrlEmailAddressTextBox.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlEmailCheckbox.Visibility = isDummy ? Visibility.Collapsed : Visibility.Visible;

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        //-----------------------------------------------
        public override void UpdateLanguage()
        {
            // This translates at once, without the DataContext check or the delay used on the test
            // properties page. A null m_rm skips it.
            m_rm?.translateControl(this);
        }

        #endregion


        #region Event Handlers

        //-----------------------------------------------
        private void m_ctrlFileNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Handles changes to the recipient email address input.
        /// </summary>
        /// <param name="sender">The object that raised the TextChanged event. Typically the text box containing the email address.</param>
        /// <param name="e">The event data associated with the TextChanged event.</param>
        private void m_ctrlEmailAddressTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        #endregion

    }
}
