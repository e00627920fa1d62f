using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Model.TypeExtensions;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// One Oracle value of a data record with the IXRIRIO View4 parameter its mapping names: the
    /// value to export (the Oracle value through the mapping's value table, or what a rule set) and
    /// the state of the export.
    /// </summary>
    public class RenvirexExportDataRecordItem : CNotifyPropertyChangedObject, INotifyStatusInfo
    {
        private readonly RenvirexExportDataRecord m_dataRecord;
        private string m_exportValue;
        private RenvirexExportDataRecordItemStates m_exportState;

        /// <summary>
        /// An item of a mapping entry (a_mappingEntry) or, without one, of an Oracle value that no
        /// mapping names.
        /// </summary>
        internal RenvirexExportDataRecordItem(RenvirexExportDataRecord a_dataRecord, string a_oracleParameterId, string a_oracleParameterValue, ParameterMappingEntry a_mappingEntry)
        {
            m_dataRecord = a_dataRecord;
            OracleParameterId = a_oracleParameterId;
            OracleParameterValue = a_oracleParameterValue;
            MappingEntry = a_mappingEntry;
            TrovisViewParameterId = a_mappingEntry?.TrovisViewParameterId ?? string.Empty;
            m_exportValue = string.IsNullOrEmpty(a_oracleParameterValue) ? a_oracleParameterValue : GetMappedTrovisViewValue(a_oracleParameterValue);
            if (a_mappingEntry == null || string.IsNullOrWhiteSpace(TrovisViewParameterId))
            {
                m_exportState = RenvirexExportDataRecordItemStates.NotExportableDueToMissingTV4Param;
            }
            else if (!string.IsNullOrWhiteSpace(a_oracleParameterValue))
            {
                m_exportState = RenvirexExportDataRecordItemStates.ReadyForExport;
            }
            else if (a_mappingEntry.IsFlagSet(ParameterMappingEntryFlags.Required))
            {
                m_exportState = RenvirexExportDataRecordItemStates.MissingRequiredOracleParameterValue;
                ErrorMessage = LorraViaResources.LanguageManager.getString("MissingRequiredValue");
            }
            else
            {
                m_exportState = RenvirexExportDataRecordItemStates.NotExportableDueToMissingOracleParameterValue;
            }
        }

        public string OracleParameterId { get; }

        public string OracleParameterValue { get; }

        public ParameterMappingEntry MappingEntry { get; }

        public string TrovisViewParameterId { get; }

        public string TrovisViewParameterName { get; private set; }

        public IBaseTreeNode TrovisViewParameterTreeNode { get; private set; }

        public string ErrorMessage { get; private set; }

        public string ExportValue
        {
            get { return m_exportValue; }
        }

        public RenvirexExportDataRecordItemStates ExportState
        {
            get { return m_exportState; }
        }

        /// <summary>
        /// The rule or activity that set the export value or state last.
        /// </summary>
        public string ExportStateManipulator { get; private set; }

        /// <summary>
        /// The IXRIRIO View4 value the mapping's value table gives for the key, else the key itself.
        /// </summary>
        public string GetMappedTrovisViewValue(string a_key)
        {
            Dictionary<string, string> mapping = MappingEntry?.SapValueMapping;
            return mapping != null && a_key != null && mapping.TryGetValue(a_key, out string value) ? value : a_key;
        }

        /// <summary>
        /// A value set for an item whose Oracle value was missing makes it ready for export.
        /// </summary>
        public void SetExportValue(string a_exportValue, string a_sender)
        {
            setProperty(ref m_exportValue, a_exportValue, nameof(ExportValue));
            if ((m_exportState == RenvirexExportDataRecordItemStates.NotExportableDueToMissingOracleParameterValue
                 || m_exportState == RenvirexExportDataRecordItemStates.MissingRequiredOracleParameterValue)
                && !string.IsNullOrWhiteSpace(a_exportValue))
            {
                ErrorMessage = null;
                setProperty(ref m_exportState, RenvirexExportDataRecordItemStates.ReadyForExport, nameof(ExportState));
            }
            ExportStateManipulator = a_sender;
            m_dataRecord.InvalidateStatusInfo();
        }

        public void SetState(RenvirexExportDataRecordItemStates a_state, string a_sender)
        {
            setProperty(ref m_exportState, a_state, nameof(ExportState));
            ExportStateManipulator = a_sender;
            m_dataRecord.InvalidateStatusInfo();
        }

        /// <summary>
        /// Joins the item to its parameter: an item to compare is compared with the parameter's
        /// value (read from the device); an item to import sets the parameter to the export value.
        /// Items that are not ready for export leave the parameter as it is.
        /// </summary>
        public void SetTrovisViewParameter(IBaseParameter a_parameter)
        {
            TrovisViewParameterName = a_parameter.name;
            TrovisViewParameterTreeNode = ((CBaseParameter)a_parameter).database.getSapExportSuitableTreeNode(a_parameter);
            if ((m_exportState & RenvirexExportDataRecordItemStates.ReadyForExport) == 0)
            {
                m_dataRecord.InvalidateStatusInfo();
                return;
            }
            if (MappingEntry.IsFlagSet(ParameterMappingEntryFlags.Compare))
            {
                string strDeviceValue = a_parameter.getProcessed();
                if (strDeviceValue == m_exportValue)
                {
                    SetState(RenvirexExportDataRecordItemStates.NotExportableDueToComparison, nameof(SetTrovisViewParameter));
                    return;
                }
                ErrorMessage = string.Format(LorraViaResources.LanguageManager.getString("ComparisonFailed"), strDeviceValue, m_exportValue);
                SetState(RenvirexExportDataRecordItemStates.ComparisonFailed, nameof(SetTrovisViewParameter));
                return;
            }
            if (!MappingEntry.IsFlagSet(ParameterMappingEntryFlags.FEATURE_IMPORTED))
            {
                SetState(RenvirexExportDataRecordItemStates.NotExportable, nameof(SetTrovisViewParameter));
                return;
            }
            a_parameter.setProcessed(m_exportValue);
            string strError = TrovisViewParamaterErrorAnalyzer.GetTranslatedErrorMessage(a_parameter);
            if (strError != null)
            {
                ErrorMessage = strError;
                SetState(RenvirexExportDataRecordItemStates.TrovisViewParameterError, nameof(SetTrovisViewParameter));
                return;
            }
            m_dataRecord.InvalidateStatusInfo();
        }

        public IEnumerable<StatusInfo> GetStatusInfo()
        {
            if ((m_exportState & RenvirexExportDataRecordItemStates.Error) != 0)
            {
                yield return new StatusInfo(ErrorMessage ?? m_exportState.ToString(), StatusSeverity.Error, Guid.NewGuid(), this);
            }
            else if ((m_exportState & RenvirexExportDataRecordItemStates.Warning) != 0)
            {
                yield return new StatusInfo(ErrorMessage ?? m_exportState.ToString(), StatusSeverity.Warning, Guid.NewGuid(), this);
            }
            else if ((m_exportState & RenvirexExportDataRecordItemStates.Message) != 0)
            {
                yield return new StatusInfo(m_exportState.ToString(), StatusSeverity.Message, Guid.NewGuid(), this);
            }
        }

        public override string ToString()
        {
            return OracleParameterId;
        }
    }
}
