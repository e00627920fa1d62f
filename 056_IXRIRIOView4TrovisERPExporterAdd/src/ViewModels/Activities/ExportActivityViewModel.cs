using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
{
  /// <summary>
  /// Base class for the wrapper classes that should be used for the <see cref="IExportActivity"/> objects that are passed to the <see cref="TrovisERPExporterDataManagerModule"/>.
  /// </summary>
  public abstract class ExportActivityViewModel : CNotifyPropertyChangedObject
  {
    #region Fields
    private string      m_cancelButtonText;
    private string      m_continueButtonText;
    private bool        m_isContinueButtonEnabled;
    private bool        m_showButtonsArea;
    #endregion Fields


    #region Properties
    /// <summary>
    /// Gets the localized text that shall be shown in the cancel button for this <see cref="IExportActivity"/>.
    /// </summary>
    public string CancelButtonText
    {
      get { return m_cancelButtonText; }
      private set
      {
        this.setProperty(ref m_cancelButtonText, value);
      }
    } // CancelButtonText


    /// <summary>
    /// Gets the localized text that shall be shown in the continue button for this <see cref="IExportActivity"/>.
    /// </summary>
    public string ContinueButtonText
    {
      get { return m_continueButtonText; }
      private set
      {
        this.setProperty(ref m_continueButtonText, value);
      }
    } // ContinueButtonText


    /// <summary>
    /// Gets the command that is executed once the user decides to cancel the <see cref="ExportActivity"/>.
    /// </summary>
    public ICommand CancelCommand { get; protected set; }


    /// <summary>
    /// Gets the command that is executed once the user decides to continue the <see cref="ExportActivity"/>.
    /// </summary>
    public ICommand ContinueCommand { get; protected set; }


    /// <summary>
    /// Gets the <see cref="IExportActivity"/> that is wrapped by this instance.
    /// </summary>
    public IExportActivity ExportActivity { get; }


    /// <summary>
    /// Gets a flag indicating whether the <see cref="Model.TrovisERPExporterDataManager"/> is allowed to continue its current <see cref="ExportActivity"/>.
    /// </summary>
    public bool IsContinueButtonEnabled
    {
      get { return m_isContinueButtonEnabled; }
      // Setters are protected so that only subclasses decide when continuing is allowed or the
      // buttons are shown; setProperty raises the change notification for the binding.
      protected set
      {
        this.setProperty(ref m_isContinueButtonEnabled, value);
      }
    } // IsContinueButtonEnabled


    /// <summary>
    /// Gets a flag indicating whether the area containing the <see cref="CancelButtonText"/> and <see cref="ContinueButtonText"/> buttons shall be visible.
    /// </summary>
    public bool ShowButtonsArea
    {
      get { return m_showButtonsArea; }
      protected set
      {
        this.setProperty(ref m_showButtonsArea, value);
      }
    } // ShowButtonsArea


    /// <summary>
    /// Gets the <see cref="ObservableCollection{T}"/> containing <see cref="ExportActivityStatusInfoViewModel"/> objects.
    /// </summary>
    /// <remarks>
    /// Since the <see cref="ObservableCollection{T}"/> implementation of the <see cref="System"/>, changes are automatically communicated to the <see cref="UI"/>, i.e. no additional call to <see cref="CNotifyPropertyChangedObject.notifyPropertyChanged(string)"/> is necessary.
    /// </remarks>
    public ObservableCollection<ExportActivityStatusInfoViewModel> StatusInfoObjects { get; } = new ObservableCollection<ExportActivityStatusInfoViewModel>();
    #endregion Properties


    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ExportActivityViewModel"/> class.
    /// </summary>
    /// <param name="a_exportActivity">
    /// The export activity that the view model shall handle.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// The <paramref name="a_exportActivity"/> is null.
    /// </exception>
    public ExportActivityViewModel(IExportActivity a_exportActivity)
    {
      // The activity must be assigned before OnInitialized runs, because the overrides subscribe
      // to its events as soon as they are called.
      ExportActivity = a_exportActivity ?? throw new ArgumentNullException("The ExportActivity argument may not be null!");

      // This virtual call runs inside the base constructor, so any fields a subclass initializes
      // in its own constructor or field initializers are not yet set when its override runs.
      OnInitialized();
    } // constructor ExportActivityViewModel
    #endregion Constructors


    #region Methods
    /// <summary>
    /// Only the cancel and continue texts are set here, and they stay null until this method is
    /// called.
    /// </summary>
    internal virtual void InitializeLanguageDependentStrings()
    {
      CancelButtonText   = TrovisERPExporterAddOnResources.LanguageManager.getString("CancelButtonText");
      ContinueButtonText = TrovisERPExporterAddOnResources.LanguageManager.getString("ContinueButtonText");
    } // InitializeLanguageDependentStrings


    /// <summary>
    /// Overridable method that allows to perform custom initialization steps for a newly created view model instance.
    /// </summary>
    protected virtual void OnInitialized()
    {
    } // OnInitialized
    #endregion Methods
  } // ExportActivityViewModel
} // IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
