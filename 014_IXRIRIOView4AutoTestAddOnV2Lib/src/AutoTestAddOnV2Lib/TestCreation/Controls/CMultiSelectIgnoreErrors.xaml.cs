/*
 * Lets the user pick several ignore errors for one test parameter through check boxes and keeps a
 * comma-joined summary of the picks. Setting BaseParameter rebuilds a list of selectable view
 * models from the parameter's available errors, marking those already in its IgnoreErrors. Each
 * check box change writes the selected errors back to the parameter and refreshes the summary.
 * Unloading disposes the view models, which detaches them from the language manager, and then
 * clears the parameter and the list.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CMultiSelectIgnoreErrors.xaml
    /// </summary>
    public partial class CMultiSelectIgnoreErrors : UserControl, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region Members
        /// <summary>
        /// Registered with a change callback, so every new value, including null, rebuilds the
        /// selection list.
        /// </summary>
        public static readonly DependencyProperty BaseParameterProperty =
            DependencyProperty.Register("BaseParameter",
            typeof(CAutoTestBasisParameter),
            typeof(CMultiSelectIgnoreErrors),
            new FrameworkPropertyMetadata(default(CAutoTestBasisParameter), BaseParameterChanged));

        private string m_ErrorsString = "";
        /// <summary>
        /// Holds one entry per available error, in the order GetIgnoreErrors yields them; it is
        /// cleared and refilled rather than replaced, so the exposed instance stays the same.
        /// </summary>
        private IList<SelectableIgnoreErrorViewModel> m_IgnoreErrorsSelection = new List<SelectableIgnoreErrorViewModel>();
        #endregion Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public CAutoTestBasisParameter BaseParameter
        {
            get => (CAutoTestBasisParameter)GetValue(BaseParameterProperty);
            set => SetValue(BaseParameterProperty, value);
        }

        public string ErrorsString
        {
            get => m_ErrorsString;
            // Raises PropertyChanged on every assignment, even when the text is unchanged.
            set { m_ErrorsString = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ErrorsString")); }
        }
        public IList<SelectableIgnoreErrorViewModel> IgnoreErrorsSelection => m_IgnoreErrorsSelection;

        #region Constructor and Destructor
        /*=============================================*/
        /**
         * The constructor.
         */
        public CMultiSelectIgnoreErrors()
        {
            InitializeComponent();
            // Unless InitializeComponent has already set BaseParameter, this returns early and the
            // list stays empty until the property changes.
            makeIgnoreErrorsSelection();
            Unloaded += CMultiSelectIgnoreErrors_Unloaded;
        }

        public void Dispose()
        {
            // Disposes the entries first so their language handlers are removed, then sets
            // BaseParameter to null, which runs the change callback that returns early on null,
            // and finally empties the list.
            foreach (SelectableIgnoreErrorViewModel selection in IgnoreErrorsSelection)
            {
                selection.Dispose();
            }
            BaseParameter = null;
            IgnoreErrorsSelection.Clear();
        }
        #endregion Constructor and Destructor

        #region Private methods
        private void makeIgnoreErrorsSelection()
        {
            // With no parameter the method returns before touching the old entries, so they are
            // kept as they are.
            if (BaseParameter == null)
            {
                return;
            }

            // Disposes the old entries before clearing so none stays subscribed to the language
            // change event.
            foreach (SelectableIgnoreErrorViewModel oldSelection in m_IgnoreErrorsSelection)
            {
                oldSelection.Dispose();
            }
            m_IgnoreErrorsSelection.Clear();

            foreach (CIgnoreError ignoreError in BaseParameter.GetIgnoreErrors)
            {
                // Example: if GetIgnoreErrors yields A, B and C and IgnoreErrors holds only B,
                // three entries are made and only B's is selected.
                m_IgnoreErrorsSelection.Add(new SelectableIgnoreErrorViewModel(ignoreError) { IsSelected = BaseParameter.IgnoreErrors.Contains(ignoreError) });
            }

            ErrorsString = makeErrorsString();
        }

        private string makeErrorsString()
        {
            // Joins the texts of the selected entries in list order, so selected texts "X" and "Y"
            // give "X, Y"; with none selected the result is empty.
            return string.Join(", ", m_IgnoreErrorsSelection.Where(e => e.IsSelected).Select(e => e.Text));
        }
        #endregion
        #region Event Handlers
        private void CheckBox_CheckedChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            if (BaseParameter == null)
            {
                return;
            }

            // Replaces the parameter's IgnoreErrors with a new list of the selected errors in
            // display order, so unchecking a box drops that error.
            BaseParameter.IgnoreErrors = m_IgnoreErrorsSelection.Where(s => s.IsSelected).Select(e => e.IgnoreError).ToList();

            if (BaseParameter != null)
            {
                ErrorsString = makeErrorsString();
            }
        }
        private static void BaseParameterChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
            ((CMultiSelectIgnoreErrors)a_dependencyObject).makeIgnoreErrorsSelection();
        }
        /// <summary>
        /// The constructor does not run again, so after unloading a reloaded control shows no
        /// entries until BaseParameter is set anew.
        /// </summary>
        private void CMultiSelectIgnoreErrors_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }
        #endregion Eventhandlers

        #region Inner Classes
        /// <summary>
        /// Wraps one ignore error with a selection flag and a display text that follows the current
        /// language; both setters notify only on an actual change.
        /// </summary>
        public class SelectableIgnoreErrorViewModel : NotificationObject, IDisposable
        {
            private bool m_IsSelected;
            private string m_Text = "";
            public bool IsSelected
            {
                get => m_IsSelected;
                set 
                {
                    if(m_IsSelected != value)
                    {
                        m_IsSelected = value;
                        OnPropertyChanged("IsSelected");
                    }
                    
                }
            }
            public string Text
            {
                get => m_Text;
                set 
                {
                    if(m_Text != value)
                    {
                        m_Text = value;
                        OnPropertyChanged("Text");
                    }
                    
                }
            }
            public CIgnoreError IgnoreError { get; private set; }
            public SelectableIgnoreErrorViewModel(CIgnoreError a_IgnoreError)
            {
                IgnoreError = a_IgnoreError;
                //bind text to current language setting in case of drop down
                LanguageManager_languageChangedEvent(null, EventArgs.Empty);
                // Text is filled first so it has a value even without a language manager; once
                // attached, the handler keeps this object referenced by the singleton until
                // Dispose removes it.
                if (CSingletonData.Instance.LanguageManager != null)
                {
                    CSingletonData.Instance.LanguageManager.languageChangedEvent += LanguageManager_languageChangedEvent;
                }
            }

            private void LanguageManager_languageChangedEvent(object sender, EventArgs e)
            {
                // Falls back to SaveName when there is no language manager or getString returns
                // null.
                Text = CSingletonData.Instance.LanguageManager?.getString(IgnoreError.TranslationKey) ?? IgnoreError.SaveName;
            }

            public void Dispose()
            {
                if (CSingletonData.Instance.LanguageManager != null)
                {
                    CSingletonData.Instance.LanguageManager.languageChangedEvent -= LanguageManager_languageChangedEvent;
                }
            }

        }
        #endregion Inner Classes
    }
}
