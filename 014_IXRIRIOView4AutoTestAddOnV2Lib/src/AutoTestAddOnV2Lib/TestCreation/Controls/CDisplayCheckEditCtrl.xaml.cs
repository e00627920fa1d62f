/*
 * Edits the display checks of a watch parameter in a WPF user control and shows a one-line summary
 * of them. Setting BaseParameter builds a CDisplayCheckViewModel from the shared test execution
 * control unit, but only when the parameter is a CWatchParameterItem. The control subscribes to
 * that model's area collection, so adding or removing an area re-raises StringRepresentation.
 * Reading StringRepresentation also sets NoCheck, which keeps NoCheck in step with whatever reads
 * the summary. Unloading detaches the collection handler and loading reattaches it, while the view
 * model is kept.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CDisplayCheckEditCtrl.xaml
    /// </summary>
    public partial class CDisplayCheckEditCtrl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The default is null, and OnParameterChange runs on every new value, so each parameter
        /// change can rebuild the view model.
        /// </summary>
        public static readonly DependencyProperty BaseParameterProperty = DependencyProperty.Register("BaseParameter", typeof(CAutoTestBasisParameter), typeof(CDisplayCheckEditCtrl), new FrameworkPropertyMetadata(null, OnParameterChange));

        public CAutoTestBasisParameter BaseParameter
        {
            get { return (CAutoTestBasisParameter)GetValue(BaseParameterProperty); }
            set { SetValue(BaseParameterProperty, value); }
        }

        /// <summary>
        /// Creates the display check view model when the base parameter of the control (a_dependencyObject) changes.
        /// </summary>
        /// <param name="a_dependencyObject">the control</param>
        /// <param name="args">event parameters</param>
        private static void OnParameterChange(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            CDisplayCheckEditCtrl displayCheckEditControl = a_dependencyObject as CDisplayCheckEditCtrl;
            // Any parameter that is not a CWatchParameterItem, including null, gives null here.
            // The method then returns early and leaves the current view model in place.
            CWatchParameterItem baseParameter = displayCheckEditControl?.BaseParameter as CWatchParameterItem;

            if (displayCheckEditControl is null || baseParameter is null)
            {
                return;
            }

            CTestExecutionControlUnit testExecutionControlUnit = CSingletonData.Instance.TestExecutionControlUnit;
            // Assigning through the private setter moves the collection subscription from the old
            // model to the new one.
            displayCheckEditControl.DisplayCheckViewModel = new CDisplayCheckViewModel(testExecutionControlUnit, baseParameter.DisplayCheckReferencePre, baseParameter);
        }

        public string CheckDisplayHelperTooltip
        {
            get { return "Display checks are enabled for test"; }
            // The setter ignores any value, so the tooltip text never changes.
            set { }
        }

        private bool m_NoCheck = true;

        public bool NoCheck
        {
            get { return m_NoCheck; }
            set
            {
                if (m_NoCheck != value)
                {
                    m_NoCheck = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NoCheck)));
                }
            }
        }

        private bool m_PopUpIsOpen = false;

        public bool PopUpIsOpen
        {
            get { return m_PopUpIsOpen; }
            set
            {
                if (m_PopUpIsOpen != value)
                {
                    m_PopUpIsOpen = value;
                    // Closing the popup switches RecordDisplay off on the view model. Opening it
                    // leaves RecordDisplay as it was.
                    if (!m_PopUpIsOpen && DisplayCheckViewModel != null)
                    {
                        DisplayCheckViewModel.RecordDisplay = false;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PopUpIsOpen)));
                }
            }
        }

        public string StringRepresentation
        {
            get
            {
                // Each read of the summary also raises a change for the tooltip property.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.CheckDisplayHelperTooltip)));
                // A missing parameter, a missing view model or zero areas all give "(No Checks)"
                // and set NoCheck to true.
                if (this.BaseParameter is null || this.DisplayCheckViewModel is null || this.DisplayCheckViewModel?.DisplayCheckAreaViewModels.Count == 0)
                {
                    this.NoCheck = true;
                    return "(No Checks)";
                }

                NoCheck = false;
                // For example, 3 areas and 2 ignored errors give "3 Display Checks | Ignore 2
                // errors". With 0 ignored errors the second part is left off.
                string s = $"{DisplayCheckViewModel?.DisplayCheckAreaViewModels.Count} Display Checks";

                if (BaseParameter.IgnoreDisplayErrors.Count > 0)
                {
                    s += $" | Ignore {BaseParameter.IgnoreDisplayErrors.Count} errors";
                }
                return s;
            }

            // The setter ignores any value, because the text is always computed when it is read.
            set { }
        }

        private void DisplayCheckAreaViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The summary is recounted on every read, so raising this change makes bindings fetch
            // the new area count.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StringRepresentation)));
        }

        private CDisplayCheckViewModel? m_DisplayCheckViewModel = null;

        public CDisplayCheckViewModel? DisplayCheckViewModel
        {
            get { return m_DisplayCheckViewModel; }
            private set {
                // Unsubscribing before the swap stops the replaced model's collection from still
                // calling into this control.
                if (m_DisplayCheckViewModel != null)
                {
                    m_DisplayCheckViewModel.DisplayCheckAreaViewModels.CollectionChanged -= DisplayCheckAreaViewModels_CollectionChanged;
                }
                m_DisplayCheckViewModel = value;
                if (m_DisplayCheckViewModel != null)
                {
                    m_DisplayCheckViewModel.DisplayCheckAreaViewModels.CollectionChanged += DisplayCheckAreaViewModels_CollectionChanged;
                } 

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayCheckViewModel))); 
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// constructor of class <see cref="CDisplayCheckEditCtrl"/>
        /// </summary>
        public CDisplayCheckEditCtrl()
        {
            InitializeComponent();
            Loaded += CDisplayCheckEditCtrl_Loaded;
        }

        private void CDisplayCheckEditCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reattach the collection handler removed on unload and refresh the summary.
            if (m_DisplayCheckViewModel != null)
            {
                // Removing the handler before adding it keeps exactly one subscription when it is
                // still attached. That happens on the first load after OnParameterChange.
                m_DisplayCheckViewModel.DisplayCheckAreaViewModels.CollectionChanged -= DisplayCheckAreaViewModels_CollectionChanged;
                m_DisplayCheckViewModel.DisplayCheckAreaViewModels.CollectionChanged += DisplayCheckAreaViewModels_CollectionChanged;
            }
            // Refreshing here makes bindings re-read the summary, which may have changed while the
            // control was unloaded.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StringRepresentation)));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unload removes the collection handler but keeps the view model for a later reload.
            if (m_DisplayCheckViewModel != null)
            {
                // The view model is kept here, so the Loaded handler can attach to it again.
                m_DisplayCheckViewModel.DisplayCheckAreaViewModels.CollectionChanged -= DisplayCheckAreaViewModels_CollectionChanged;
            }
        }

        private void CheckBox_CheckedChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // A check box change re-raises the summary so that bindings re-read the area and
            // ignored-error counts.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StringRepresentation)));
        }

        private void Popup_MouseEnter(object sender, MouseEventArgs e)
        {
            // Moving focus to the popup when the mouse enters it lets the popup take keyboard
            // input.
            m_ctrlPopup.Focus();
        }
    }
}
