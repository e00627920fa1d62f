using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
{
  /// <summary>
  /// A wrapper class for a <see cref="StatusInfo"/>, which allows notifications to all <see cref="INotifyPropertyChanged"/> implementations.
  /// </summary>
  public class ExportActivityStatusInfoViewModel : CNotifyPropertyChangedObject
  {
    #region Fields
    private readonly ITrovisViewModuleService m_trovisViewModuleService;
    #endregion Fields


    #region Properties
    /// <summary>
    /// Gets a value indicating whether the <see cref="IProgressMessagingBase.source"/> object belongs to the type <see cref="TrovisERPExporterDataRecordItem"/>.
    /// </summary>
    public bool ContainsLinkedDataRecord
    {
      // The source type decides whether the entry links to a parameter, and the detailed text and
      // the go-to-tree-node command use the same test.
      get { return StatusInfo.Source is TrovisERPExporterDataRecordItem; }
    } // ContainsLinkedDataRecord
    
    
    /// <summary>
    /// Gets the type of the <see cref="IProgressMessagingBase.source"/> object that is wrapped by this instance.
    /// </summary>
    public Type SourceType
    {
      // This throws when the wrapped status info has no source, so callers must not create one
      // with a null source if this property is bound.
      get { return StatusInfo.Source.GetType(); }
    } // SourceType


    /// <summary>
    /// Gets the detailed <see cref="StatusInfo.Text"/>, which may contain references to TV-4 parameters (if this instance wraps a valid <see cref="TrovisERPExporterDataRecordItem"/> object).
    /// </summary>
    public string DetailedStatusInfoText
    {
      get
      {
        // Labels are tried from the most specific to the least specific: a tree node or a
        // parameter name gives the parameter name, then the TV4 parameter id is used, and the ERP
        // property name comes last.
        if (StatusInfo.Source is TrovisERPExporterDataRecordItem dataRecordItem)
        {
          // When the tree node is set, the parameter name is printed as it stands, even if it is
          // empty.
          if (dataRecordItem.TrovisViewParameterTreeNode != null)
            return $"Parameter \"{dataRecordItem.TrovisViewParameterName}\": {StatusInfo.Text}";
          if (string.IsNullOrWhiteSpace(dataRecordItem.TrovisViewParameterName) == false)
            return $"Parameter \"{dataRecordItem.TrovisViewParameterName}\": {StatusInfo.Text}";
          if (string.IsNullOrWhiteSpace(dataRecordItem.TrovisViewParameterId) == false)
            return $"TV4-Parameter-ID \"{dataRecordItem.TrovisViewParameterId}\": {StatusInfo.Text}";
          
          return $"ERP-Property-Name \"{dataRecordItem.ERPPropertyName}\": {StatusInfo.Text}";
        }
        
        // Entries not tied to a data record show the plain text without any prefix.
        return StatusInfo.Text;
      } // get
    } // DetailedStatusInfoText


    /// <summary>
    /// Gets the command that is executed to select the <see cref="TrovisERPExporterDataRecordItem.TrovisViewParameterTreeNode"/> if the <see cref="StatusInfo"/> contains a valid <see cref="TrovisERPExporterDataRecordItem"/>.
    /// </summary>
    public ICommand GoToTreeNodeCommand { get; }


    /// <summary>
    /// Gets the <see cref="StatusInfo"/> that is wrapped by this instance.
    /// </summary>
    public StatusInfo StatusInfo { get; }

    
    /// <summary>
    /// Gets the localized text that indicates an error.
    /// </summary>
    public string StatusInfoErrorHeader
    {
      // The localized headers are looked up on every read, so a change of language shows up as
      // soon as the binding reads them again.
      get { return TrovisERPExporterAddOnResources.LanguageManager.getString("StatusInfoErrorHeader"); }
    } // StatusInfoErrorHeader


    /// <summary>
    /// Gets the localized text that Indicates a message.
    /// </summary>
    public string StatusInfoMessageHeader
    {
      get { return TrovisERPExporterAddOnResources.LanguageManager.getString("StatusInfoMessageHeader"); }
    } // StatusInfoMessageHeader


    /// <summary>
    /// Gets the localized text that indicates a warning.
    /// </summary>
    public string StatusInfoWarningHeader
    {
      get { return TrovisERPExporterAddOnResources.LanguageManager.getString("StatusInfoWarningHeader"); }
    } // StatusInfoWarningHeader
    #endregion Properties


    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ExportActivityStatusInfoViewModel"/> class.
    /// </summary>
    /// <param name="a_statusInfo">
    /// The status info that shall be wrapped by the new instance.
    /// </param>
    /// <param name="a_trovisViewModuleService">
    /// The <see cref="ITrovisViewModuleService"/> instance that is used to execute selections for tree nodes that are contained in the <paramref name="a_statusInfo"/>.
    /// </param>
    public ExportActivityStatusInfoViewModel(StatusInfo a_statusInfo, ITrovisViewModuleService a_trovisViewModuleService)
    { // constructor ExportActivityStatusInfoViewModel
      m_trovisViewModuleService = a_trovisViewModuleService;
      StatusInfo = a_statusInfo;
      // The command is always enabled, because no can-execute check is passed; the action itself
      // filters out entries that are not linked.
      GoToTreeNodeCommand = new CRelayCommand(GoToTreeNodeCommandAction);
    } // constructor ExportActivityStatusInfoViewModel
    #endregion Constructors


    #region Command Actions
    private void GoToTreeNodeCommandAction()
    {
      if (StatusInfo.Source is TrovisERPExporterDataRecordItem dataRecordItem)
      {
        // The tree node may be null when only a name or an id is known, and the module service
        // receives it as it is.
        m_trovisViewModuleService.GoToTreeNode(dataRecordItem.TrovisViewParameterTreeNode);
        return;
      } // if
    } // GoToTreeNodeCommandAction
    #endregion Command Actions
  } // ExportActivityStatusInfoViewModel
} // IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
