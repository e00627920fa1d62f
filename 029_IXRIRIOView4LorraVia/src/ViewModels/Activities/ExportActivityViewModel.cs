using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// Abstract base class implementing the basic ViewModel for Activities. You should derive specific ActivityViewModels from this class.
    /// </summary>
    public abstract class ExportActivityViewModel : CNotifyPropertyChangedObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ExportActivityViewModel class
        /// </summary>
        /// <param name="a_exportActivity"></param>
        public ExportActivityViewModel(IExportActivity a_exportActivity)
        {
            // A null activity fails here, before OnInitialized runs, so derived overrides can rely
            // on ExportActivity being set.
            this.ExportActivity = a_exportActivity ?? throw new ArgumentNullException("The ExportActivity argument may not be null!");
            // OnInitialized is a virtual call from the base constructor, so derived overrides run
            // before their own constructor bodies and field initializers of derived constructors
            // have not run yet.
            this.OnInitialized();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Stays null until InitializeLanguageDependentStrings is called; nothing in this class
        /// calls it.
        /// </summary>
        private string m_cancelButtonText;

        /// <summary>
        /// Gets the text of the Cancel button
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                return this.m_cancelButtonText;
            }
            private set
            {
                // setProperty raises the change notification the bound button text depends on.
                this.setProperty(ref this.m_cancelButtonText, value);
            }
        }

        private string m_continueButtonText;

        /// <summary>
        /// Gets the text of the Continue button
        /// </summary>
        public string ContinueButtonText
        {
            get
            {
                return this.m_continueButtonText;
            }
            private set
            {
                this.setProperty(ref this.m_continueButtonText, value);
            }
        }

        /// <summary>
        /// Gets the comman which is invoked after clicking on the Cancel button
        /// </summary>
        public ICommand CancelCommand { get; protected set; }

        /// <summary>
        /// Gets the comman which is invoked after clicking on the Continue button
        /// </summary>
        public ICommand ContinueCommand { get; protected set; }

        /// <summary>
        /// Gets the Activity to which this ViewModel refers.
        /// </summary>
        public IExportActivity ExportActivity { get; }

        /// <summary>
        /// Starts false, so the Continue button is disabled until a derived view model enables it.
        /// </summary>
        private bool m_isContinueButtonEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the Continue button is enabled
        /// </summary>
        public bool IsContinueButtonEnabled
        {
            get
            {
                return this.m_isContinueButtonEnabled;
            }
            protected set
            {
                this.setProperty(ref this.m_isContinueButtonEnabled, value);
            }
        }

        /// <summary>
        /// Starts false, so the buttons area is hidden until a derived view model shows it.
        /// </summary>
        private bool m_showButtonsArea;

        /// <summary>
        /// Gets or sets a value indicating whether the buttons area is visible.
        /// </summary>
        public bool ShowButtonsArea
        {
            get
            {
                return this.m_showButtonsArea;
            }
            protected set
            {
                this.setProperty(ref this.m_showButtonsArea, value);
            }
        }

        /// <summary>
        /// Gets the collection of status info objects.
        /// </summary>
        public ObservableCollection<ExportActivityStatusInfoViewModel> StatusInfoObjects { get; } = new ObservableCollection<ExportActivityStatusInfoViewModel>();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Initializes the language dependent texts.
        /// </summary>
        internal virtual void InitializeLanguageDependentStrings()
        {
            // Both texts come from the language manager by key, so calling this again after a
            // language change refreshes the buttons.
            this.CancelButtonText = LorraViaResources.LanguageManager.getString("CancelButtonText");
            this.ContinueButtonText = LorraViaResources.LanguageManager.getString("ContinueButtonText");
        }

        /// <summary>
        /// This method is called after setting the Activity. Use this method to subscribe to the Executed event of the Activity in your specific ViewModel.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        #endregion Methods
    }
}
