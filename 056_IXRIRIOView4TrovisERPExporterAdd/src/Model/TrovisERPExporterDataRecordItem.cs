using IXRIRIO.Common;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.TypeExtensions;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// One ERP property of a data record with the IXRIRIO View4 parameter its mapping names: the value
    /// to export (the ERP value through the mapping's conversion table, or what a rule set) and the
    /// state of the export.
    /// </summary>
    public class TrovisERPExporterDataRecordItem : CNotifyPropertyChangedObject, INotifyStatusInfo
    {
        private readonly TrovisERPExporterDataRecord m_dataRecord;
        private string m_exportValue;
        private TrovisERPExporterDataRecordItemStates m_exportState;

        /// <summary>
        /// An item of a mapping entry (a_mappingEntry) or, without one, of an ERP property that no
        /// mapping names.
        /// </summary>
        internal TrovisERPExporterDataRecordItem(TrovisERPExporterDataRecord a_dataRecord, string a_erpPropertyName, string a_erpPropertyValue, ParameterMappingEntry a_mappingEntry)
        {
            m_dataRecord = a_dataRecord;
            ERPPropertyName = a_erpPropertyName;
            ERPPropertyValue = a_erpPropertyValue;
            MappingEntry = a_mappingEntry;
            TrovisViewParameterId = a_mappingEntry?.TrovisViewParameterId ?? string.Empty;
            // The origin is Database without a mapping entry, MappingFile with an entry but no ERP
            // value, and Both with an entry and a value.
            Origin = a_mappingEntry == null ? TrovisERPExporterDataRecordItemOrigin.Database
                : a_erpPropertyValue == null ? TrovisERPExporterDataRecordItemOrigin.MappingFile : TrovisERPExporterDataRecordItemOrigin.Both;
            // The table is used only for a non-null value that is one of its keys. With
            // {"1":"On"}, "1" becomes "On" and "2" stays "2".
            m_exportValue = a_erpPropertyValue != null && ERPValueConversion != null && ERPValueConversion.TryGetValue(a_erpPropertyValue, out string converted) ? converted : a_erpPropertyValue;
            // The order of the checks matters. A missing parameter id wins over everything. A
            // non-blank value is ready whatever the flags say. Only a blank value falls through to
            // Required, then Recommended. A whitespace-only value counts as missing but still
            // stays the export value.
            if (a_mappingEntry == null || string.IsNullOrWhiteSpace(TrovisViewParameterId))
            {
                m_exportState = TrovisERPExporterDataRecordItemStates.NotExportableDueToMissingTV4Param;
            }
            else if (!string.IsNullOrWhiteSpace(a_erpPropertyValue))
            {
                m_exportState = TrovisERPExporterDataRecordItemStates.ReadyForExport;
            }
            else if (a_mappingEntry.IsFlagSet(ParameterMappingEntryFlags.Required))
            {
                m_exportState = TrovisERPExporterDataRecordItemStates.MissingRequiredERPPropertyValue;
                ErrorMessage = TrovisERPExporterAddOnResources.LanguageManager.getString("MissingRequiredValue");
            }
            else if (a_mappingEntry.IsFlagSet(ParameterMappingEntryFlags.Recommended))
            {
                m_exportState = TrovisERPExporterDataRecordItemStates.RecommendationFailed;
                ErrorMessage = TrovisERPExporterAddOnResources.LanguageManager.getString("MissingRecommendedValue");
            }
            else
            {
                m_exportState = TrovisERPExporterDataRecordItemStates.NotExportableDueToMissingERPPropertyValue;
            }
        }

        public string ERPPropertyName { get; }

        public string ERPPropertyValue { get; }

        public ParameterMappingEntry MappingEntry { get; }

        /// <summary>
        /// The conversion table of the mapping (ConversionKey to ConversionValue); null without one.
        /// </summary>
        public Dictionary<string, string> ERPValueConversion
        {
            get { return MappingEntry?.ERPValueConversion; }
        }

        public TrovisERPExporterDataRecordItemOrigin Origin { get; }

        public string TrovisViewParameterId { get; }

        public string TrovisViewParameterName { get; private set; }

        public IBaseTreeNode TrovisViewParameterTreeNode { get; private set; }

        public string ErrorMessage { get; private set; }

        public string ExportValue
        {
            get { return m_exportValue; }
        }

        public TrovisERPExporterDataRecordItemStates ExportState
        {
            get { return m_exportState; }
        }

        /// <summary>
        /// The rule or activity that set the export value or state last.
        /// </summary>
        public string ExportStateManipulator { get; private set; }

        /// <summary>
        /// A value set for an item whose ERP value was missing makes it ready for export.
        /// </summary>
        public void SetExportValue(string a_exportValue, string a_sender)
        {
            // The value is stored in any state. Only the three missing-value states become ready,
            // and only for a non-blank value. The error message is cleared only in that case.
            setProperty(ref m_exportValue, a_exportValue, nameof(ExportValue));
            if ((m_exportState == TrovisERPExporterDataRecordItemStates.NotExportableDueToMissingERPPropertyValue
                 || m_exportState == TrovisERPExporterDataRecordItemStates.MissingRequiredERPPropertyValue
                 || m_exportState == TrovisERPExporterDataRecordItemStates.RecommendationFailed)
                && !string.IsNullOrWhiteSpace(a_exportValue))
            {
                ErrorMessage = null;
                setProperty(ref m_exportState, TrovisERPExporterDataRecordItemStates.ReadyForExport, nameof(ExportState));
            }
            ExportStateManipulator = a_sender;
            // This raises the record's StatusInfoInvalidated so that listeners read the status
            // again.
            m_dataRecord.InvalidateStatusInfo();
        }

        public void SetState(TrovisERPExporterDataRecordItemStates a_state, string a_sender)
        {
            setProperty(ref m_exportState, a_state, nameof(ExportState));
            ExportStateManipulator = a_sender;
            m_dataRecord.InvalidateStatusInfo();
        }

        /// <summary>
        /// Joins the item to its parameter: an item to compare is compared with the parameter's
        /// value (read from the device); an item to apply sets the parameter to the export value.
        /// Items that are not ready for export leave the parameter as it is.
        /// </summary>
        public void SetTrovisViewParameter(IBaseParameter a_parameter)
        {
            TrovisViewParameterName = a_parameter.name;
            // The cast requires a CBaseParameter; any other implementation throws
            // InvalidCastException. The name and tree node are set even for items that are not
            // ready.
            TrovisViewParameterTreeNode = ((CBaseParameter)a_parameter).database.getSapExportSuitableTreeNode(a_parameter);
            if ((m_exportState & TrovisERPExporterDataRecordItemStates.ReadyForExport) == 0)
            {
                m_dataRecord.InvalidateStatusInfo();
                return;
            }
            // Compare takes precedence over Apply. The device value and export value are compared
            // as exact ordinal strings, and a match leaves nothing to write.
            if (MappingEntry.IsFlagSet(ParameterMappingEntryFlags.Compare))
            {
                string strDeviceValue = a_parameter.getProcessed();
                if (strDeviceValue == m_exportValue)
                {
                    SetState(TrovisERPExporterDataRecordItemStates.NotExportableDueToComparison, nameof(SetTrovisViewParameter));
                    return;
                }
                ErrorMessage = string.Format(TrovisERPExporterAddOnResources.LanguageManager.getString("ComparisonFailed"), strDeviceValue, m_exportValue);
                SetState(TrovisERPExporterDataRecordItemStates.ComparisonFailed, nameof(SetTrovisViewParameter));
                return;
            }
            // An item that is neither compared nor applied is marked as not exportable, even
            // though its value was ready.
            if (!MappingEntry.IsFlagSet(ParameterMappingEntryFlags.Apply))
            {
                SetState(TrovisERPExporterDataRecordItemStates.NotExportable, nameof(SetTrovisViewParameter));
                return;
            }
            // The value is written first, then any error the parameter reports is read back. On
            // success the state stays ReadyForExport.
            a_parameter.setProcessed(m_exportValue);
            string strError = TrovisViewParamaterErrorAnalyzer.GetTranslatedErrorMessage(a_parameter);
            if (strError != null)
            {
                ErrorMessage = strError;
                SetState(TrovisERPExporterDataRecordItemStates.TrovisViewParameterError, nameof(SetTrovisViewParameter));
                return;
            }
            m_dataRecord.InvalidateStatusInfo();
        }

        public IEnumerable<StatusInfo> GetStatusInfo()
        {
            // Each item yields at most one status. Where a state carries more than one flag, Error
            // beats Warning and Warning beats Message. A new Guid is made at each call, so the ids
            // differ between calls.
            if ((m_exportState & TrovisERPExporterDataRecordItemStates.Error) != 0)
            {
                // Without a message, the name of the state is shown.
                yield return new StatusInfo(ErrorMessage ?? m_exportState.ToString(), StatusSeverity.Error, Guid.NewGuid(), this);
            }
            else if ((m_exportState & TrovisERPExporterDataRecordItemStates.Warning) != 0)
            {
                yield return new StatusInfo(ErrorMessage ?? m_exportState.ToString(), StatusSeverity.Warning, Guid.NewGuid(), this);
            }
            else if ((m_exportState & TrovisERPExporterDataRecordItemStates.Message) != 0)
            {
                yield return new StatusInfo(ErrorMessage ?? m_exportState.ToString(), StatusSeverity.Message, Guid.NewGuid(), this);
            }
        }

        public override string ToString()
        {
            return ERPPropertyName;
        }
    }
}
