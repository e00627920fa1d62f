using IXRIRIO.CoreObjects;
using IXRIRIO.TroDatabase;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// The properties of a watched parameter that a test expects in one watch phase (pre, active,
    /// expected): its name, unit, value, range, flags and data source. A property left empty is not
    /// checked. Saved in the table "ParameterInfo"; the watch parameter row refers to it by Id.
    /// </summary>
    public class CWatchParameterInfo : CManagedTurboDataTable
    {
        public override string TableName => "ParameterInfo";

        public override object Clone()
        {
            return Clone<CWatchParameterInfo>();
        }

        [CTurboDataSetColumn("Id", Index = true, Default = -1, DoNotCompare = true)]
        public int Id { get; set; } = -1;
        [CTurboDataSetColumn("Name", Default = null)]
        public string Name { get; set; }
        [CTurboDataSetColumn("ShortName", Default = null)]
        public string ShortName { get; set; }
        [CTurboDataSetColumn("Unit", Default = null)]
        public string Unit { get; set; }
        [CTurboDataSetColumn("Comment", Default = null)]
        public string Comment { get; set; }
        [CTurboDataSetColumn("RawValue", Default = null)]
        public string RawValue { get; set; }
        [CTurboDataSetColumn("ProcessedValue", Default = null)]
        public string ProcessedValue { get; set; }
        [CTurboDataSetColumn("Range", Default = null)]
        public string Range { get; set; }
        [CTurboDataSetColumn("MinValue", Default = null)]
        public double? MinValue { get; set; }
        [CTurboDataSetColumn("MaxValue", Default = null)]
        public double? MaxValue { get; set; }
        [CTurboDataSetColumn("DefaultRange", Default = null)]
        public string DefaultRange { get; set; }
        [CTurboDataSetColumn("IconIndex", Default = null)]
        public int? IconIndex { get; set; }
        [CTurboDataSetColumn("IsAction", Default = null)]
        public bool? IsAction { get; set; }
        [CTurboDataSetColumn("IsCommunication", Default = null)]
        public bool? IsCommunication { get; set; }
        [CTurboDataSetColumn("IsExecuteable", Default = null)]
        public bool? IsExecuteable { get; set; }
        [CTurboDataSetColumn("KeepUnchangedByLoadingDefaultFlag", Default = null)]
        public bool? KeepUnchangedByLoadingDefaultFlag { get; set; }
        [CTurboDataSetColumn("IsInvalid", Default = null)]
        public bool? IsInvalid { get; set; }
        [CTurboDataSetColumn("LowerLimitActive", Default = null)]
        public bool? LowerLimitActive { get; set; }
        [CTurboDataSetColumn("UpperLimitActive", Default = null)]
        public bool? UpperLimitActive { get; set; }
        [CTurboDataSetColumn("IsModified", Default = null)]
        public bool? IsModified { get; set; }
        [CTurboDataSetColumn("HasInfo", Default = null)]
        public bool? HasInfo { get; set; }
        [CTurboDataSetColumn("IsDirect", Default = null)]
        public bool? IsDirect { get; set; }
        [CTurboDataSetColumn("HasStatus", Default = null)]
        public bool? HasStatus { get; set; }
        [CTurboDataSetColumn("HasCommunicationEntries", Default = null)]
        public bool? HasCommunicationEntries { get; set; }
        [CTurboDataSetColumn("IsDefaultValueConst", Default = null)]
        public bool? IsDefaultValueConst { get; set; }
        [CTurboDataSetColumn("DataSource", Default = null)]
        public TParameterDataSource? DataSource { get; set; }
        [CTurboDataSetColumn("ErrorMessage", Default = null)]
        public string ErrorMessage { get; set; }
        [CTurboDataSetColumn("CommunicationItem", Default = null)]
        public string CommunicationItem { get; set; }
        [CTurboDataSetColumn("IsVisible", Default = null)]
        public bool? IsVisible { get; set; }
        [CTurboDataSetColumn("IsReadable", Default = null)]
        public bool? IsReadable { get; set; }
        [CTurboDataSetColumn("IsWriteable", Default = null)]
        public bool? IsWriteable { get; set; }
        [CTurboDataSetColumn("IsLocked", Default = null)]
        public bool? IsLocked { get; set; }
        [CTurboDataSetColumn("Aspects", Default = null)]
        public string Aspects { get; set; }
        [CTurboDataSetColumn("Persistence", Default = null)]
        public PersistenceType? Persistence { get; set; }

        /// <summary>
        /// Whether a property value means "not checked": null or an empty text.
        /// </summary>
        public static bool IsPropertyEmpty(object a_Value)
        {
            return a_Value == null || (a_Value is string text && text.Length == 0);
        }

        /// <summary>
        /// Compares the checked properties; a_bCompareId also compares the row id.
        /// </summary>
        public bool IsEqual(CWatchParameterInfo a_Other, bool a_bCompareId)
        {
            if (a_Other == null)
            {
                return false;
            }
            return IsEqual((CManagedTurboDataTable)a_Other) && (!a_bCompareId || Id == a_Other.Id);
        }

        /// <summary>
        /// Whether no property is checked.
        /// </summary>
        public bool IsEmpty()
        {
            return IsEqual(new CWatchParameterInfo(), false);
        }

        /// <summary>
        /// Writes this info as a row of its table and returns the row's index, which becomes its Id.
        /// </summary>
        public int WriteToDataSet(CTurboDataSet a_Ds)
        {
            Id = WriteToDataSet(this, a_Ds, true);
            return Id;
        }

        /// <summary>
        /// The table of the infos in a_Ds, added when missing.
        /// </summary>
        public static CTurboDataTable CreateOrGetTable(CTurboDataSet a_Ds)
        {
            var info = new CWatchParameterInfo();
            return a_Ds.getTable(info.TableName) ?? addTable(a_Ds, info.CreateDataSetTable());
        }

        private static CTurboDataTable addTable(CTurboDataSet a_Ds, CTurboDataTable a_Table)
        {
            a_Ds.addTable(a_Table);
            return a_Table;
        }
    }
}
