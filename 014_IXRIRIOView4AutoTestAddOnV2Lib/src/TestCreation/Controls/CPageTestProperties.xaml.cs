using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TTreeItemTypes = IXRIRIO.CoreObjects.TTreeItemTypes;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using IXRIRIO.Common;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using System.Text.Json;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Page control for test properties editing.
    /// </summary>
    public partial class CPageTestProperties : CPageBase, INotifyPropertyChanged
    {
        #region Member Functions

        //-----------------------------------------------
        public CPageTestProperties()
        {
            Trace.WriteLine("CPageTestProperties - Konstruktor: " + DateTime.Now.ToString("HH.mm.ss.fff"));
            InitializeComponent();
        }

        /// <summary>
        /// Releases all resources used by the current page. Should be called when the page is no longer needed.
        /// </summary>
        /// <param name="a_inst">The instance of the event auto test add-on to dispose. Cannot be null.</param>
        //-----------------------------------------------
        public override void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            base.CleanUp(a_inst);
        }

        /// <summary>
        /// Applies the specified data to the control, updating its state to reflect the provided test instruction.
        /// </summary>
        /// <param name="database">The database instance used for applying data. Can be null.</param>
        /// <param name="data">The test instruction to apply to the control. Must be of type ITestInstruction.</param>
        /// <returns>true if the data was successfully applied; otherwise, false.</returns>
        //-----------------------------------------------
        public override bool ApplyData(IBaseDatabase database, Object data)
        {
            // Clearing DataContext first detaches the bindings from the previous entry. If the
            // cast below fails, the page is left with no context rather than the old one, and
            // UpdateLanguage then does nothing.
            DataContext = null;
            try
            {
                // Data that is not an ITestInstruction makes this cast throw, and the catch below
                // turns that into a false return.
                DataContext = new CConfigurationDefinitionEntry((ITestInstruction)data);

                // Language update is UI-dependent, but we defer it to ensure binding is complete.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    // Invoke returns as soon as the lambda reaches this await. ApplyData therefore
                    // returns true before the translation has run, and an exception thrown after
                    // this point never reaches the catch below.
                    await Task.Delay(50); // Give WPF a moment to populate the ViewModel()
                    UpdateLanguage();
                });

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
            // Translation runs only while an entry is bound, so after a failed ApplyData nothing
            // is translated.
            if (DataContext != null)
            {
                try
                {
                    // Translation errors are swallowed so that a missing text never stops the page
                    // from being shown.
                    m_rm?.translateControl(this);

                    // Translate combo box items
                    MultiLangItem.Translate(m_ctrlDisplayDataProtocolTypeComboBox, m_rm);
                    MultiLangItem.Translate(m_ctrlDeviceTypeComboBox, m_rm);
                }
                catch
                {
                    // Silently ignore translation errors
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Interface
        /// <summary>
        /// Only BorderColor raises this. The drop border in the XAML binds to BorderColor on this
        /// page through RelativeSource, so that binding depends on this event.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion








        #region Properties


        // Default color for the drop - border
        private const string DEFAULT_BORDER_COLOR = "#aaaaaa";

        // Current border color (used to update the UI via binding)
        private string m_BorderColor = DEFAULT_BORDER_COLOR;

        /// <summary>
        /// Gets or sets the color of the border, represented as a string (e.g., hexadecimal or named color).
        /// </summary>
        //-----------------------------------------------

        public string BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                // Only a real change notifies, so drag events that set the color it already has
                // cause no binding update.
                if (value != m_BorderColor)
                {
                    m_BorderColor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BorderColor"));
                }
            }
        }
        #endregion




        #region Event Handlers

        //-----------------------------------------------
        private void CPageBase_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestProperties - Loaded: " + DateTime.Now.ToString("HH.mm.ss.fff"));
        }

        //-----------------------------------------------
        private void CPageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestProperties - Unloaded: " + DateTime.Now.ToString("HH.mm.ss.fff"));
        }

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

        //-----------------------------------------------
        private void m_ctrlDisplayDataProtocolTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        //-----------------------------------------------
        private void m_ctrlSearchDataloggerDirectoryButton_Click(object sender, RoutedEventArgs e)
        {

        }

        //-----------------------------------------------
        private void m_ctrlReadParameterId_DragEnter(object sender, DragEventArgs e)
        {
            // Reset the border color when drag action enters the target window
            BorderColor = DEFAULT_BORDER_COLOR;
        }

        /// <summary>
        /// Handles the drag-over event to determine if the dragged data is valid for dropping onto this control.
        /// </summary>
        /// <param name="sender">The object that raised the drag-over event.</param>
        /// <param name="e">The event data containing information about the drag operation, including the dragged data and allowed effects.</param>
        private void m_ctrlReadParameterId_DragOver(object sender, DragEventArgs e)
        {
            // Check if the dragged data is the list we expect
            if (e.Data.GetData(e.Data.GetFormats()[0]) is not List<IBaseTreeNode> clonedMessageList)
            {
                // Only the first offered format is checked. Any payload other than a
                // List<IBaseTreeNode> leaves Effects as WPF set it and the event unhandled.
                return;
            }

            // Enable dropping
            e.Effects = DragDropEffects.All;

            // Mark event as handled, so the dragged data won't be processed 
            e.Handled = true;
        }

        /// <summary>
        /// Handles the drag-leave event by changing the border color of the control to indicate a drop target.
        /// </summary>
        /// <param name="sender">The object that raised the drag-leave event.</param>
        /// <param name="e">The event data containing information about the drag operation.</param>
        private void m_ctrlReadParameterId_DragLeave(object sender, DragEventArgs e)
        {
            // Change the border color to indicate a drop target
            BorderColor = "#086BBD";
        }

        /// <summary>
        /// Handles the drop event on the ListView by adding dragged tree nodes as read parameters to the current configuration.
        /// </summary>
        /// <param name="sender">The ListView where the drop occurred.</param>
        /// <param name="e">The drag event arguments containing the dragged data.</param>
        private void m_ctrlReadParameterListView_Drop(object sender, DragEventArgs e)
        {
            // This reads the same first format that DragOver checks, and any other payload is
            // ignored.
            IList<IBaseTreeNode>? messageList = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if (messageList == null) return;

            // Without a bound configuration entry there is no list to add to, so the drop is
            // ignored.
            CConfigurationDefinitionEntry? configurationDefintion = DataContext as CConfigurationDefinitionEntry;
            if (configurationDefintion == null) return;

            foreach (var treeItem in messageList)
            {
                // Every dropped node becomes a new entry. Duplicates are not checked, so dropping
                // the same parameter twice lists it twice.
                CReadParameterModel readParamaterModel = new CReadParameterModel();

                readParamaterModel.Id = treeItem.id;

                // Directory nodes take the directory's name and other nodes take the parameter's
                // name. A node with neither keeps only its Id, and its Name and Type stay at their
                // defaults.
                if (treeItem is IBaseDirectoryTreeNode && treeItem.treeItemDirectory != null)
                {
                    readParamaterModel.Name = treeItem.treeItemDirectory.name;
                    readParamaterModel.Type = treeItem.treeItemType;
                }
                else if (treeItem.treeItemParameter != null)
                {
                    readParamaterModel.Name = treeItem.treeItemParameter.name;
                    readParamaterModel.Type = treeItem.treeItemType;
                }

                CReadParameterViewModel vieweModel = new CReadParameterViewModel(readParamaterModel);

                configurationDefintion.ReadParameterViewModels.Add(vieweModel);
            }
            // Mark event as handled, so the dragged data won't be processed any further. Otherwise all buttons in the drag source will shortly "blink"
            e.Handled = true;
        }
        #endregion

    }
}
