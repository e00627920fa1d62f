using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// A parameter watched while the test runs (table "Watch_Param"): the values it must show
    /// before (pre), while (active) and after (expected) the test acts, each a bool expression,
    /// with the time to wait for them and the parameter infos and display references to check.
    /// </summary>
    public class CInstructionWatchParam : CInstructionParaBase
    {
        /// <summary>
        /// Separator of the values of a list in one field.
        /// </summary>
        public const char RAW_VALUE_SEPARATOR = ';';

        public string PreValues { get; set; } = "";
        public string ActiveValues { get; set; } = "";
        public string ExpectedValues { get; set; } = "";
        public string Type { get; set; } = "";
        public int TimeOut { get; set; }
        public int PostActiveDelay { get; set; }
        public int RowDelay { get; set; }

        public int ParameterInfoPreId { get; set; } = -1;
        public int ParameterInfoActiveId { get; set; } = -1;
        public int ParameterInfoExpectedId { get; set; } = -1;
        public CWatchParameterInfo ParameterInfoPre { get; set; }
        public CWatchParameterInfo ParameterInfoActive { get; set; }
        public CWatchParameterInfo ParameterInfoExpected { get; set; }

        public int DisplayCheckReferencePreId { get; set; } = -1;
        public int DisplayCheckReferenceActiveId { get; set; } = -1;
        public int DisplayCheckReferenceExpectedId { get; set; } = -1;
        public CDisplayCheckReference DisplayCheckReferencePre { get; set; }
        public CDisplayCheckReference DisplayCheckReferenceActive { get; set; }
        public CDisplayCheckReference DisplayCheckReferenceExpected { get; set; }

        /// <summary>
        /// Joins a list of values into one field, e.g. ["1", "2"] to "1;2".
        /// </summary>
        public static string SerializeRawValues(IEnumerable<string> a_Values)
        {
            return a_Values == null ? "" : string.Join(RAW_VALUE_SEPARATOR, a_Values);
        }

        /// <summary>
        /// Splits a field into its values; an empty field has none.
        /// </summary>
        public static List<string> DeserializeRawValues(string a_strValues)
        {
            if (string.IsNullOrEmpty(a_strValues))
            {
                return new List<string>();
            }
            return a_strValues.Split(RAW_VALUE_SEPARATOR).ToList();
        }

        /// <summary>
        /// Reads row a_nRow of the watch table with the infos and display references it refers to.
        /// </summary>
        public static CInstructionWatchParam Read(CTurboDataSet a_Ds, CTurboDataTable a_Table, int a_nRow)
        {
            var param = new CInstructionWatchParam();
            param.readBase(a_Table, a_nRow);
            param.PreValues = read(a_Table, "Pre_Values", a_nRow);
            param.ActiveValues = read(a_Table, "Active_Values", a_nRow);
            param.ExpectedValues = read(a_Table, "Expected_Values", a_nRow);
            param.Type = read(a_Table, "Type", a_nRow);
            param.TimeOut = readInt(a_Table, "TimeOut", a_nRow) ?? 0;
            param.PostActiveDelay = readInt(a_Table, "PostActiveDelay", a_nRow) ?? 0;
            param.RowDelay = readInt(a_Table, "RowDelay", a_nRow) ?? 0;
            param.ParameterInfoPreId = readInt(a_Table, "ParameterInfoPreId", a_nRow) ?? -1;
            param.ParameterInfoActiveId = readInt(a_Table, "ParameterInfoActiveId", a_nRow) ?? -1;
            param.ParameterInfoExpectedId = readInt(a_Table, "ParameterInfoExpectedId", a_nRow) ?? -1;
            param.ParameterInfoPre = readLinked<CWatchParameterInfo>(a_Ds, param.ParameterInfoPreId);
            param.ParameterInfoActive = readLinked<CWatchParameterInfo>(a_Ds, param.ParameterInfoActiveId);
            param.ParameterInfoExpected = readLinked<CWatchParameterInfo>(a_Ds, param.ParameterInfoExpectedId);
            param.DisplayCheckReferencePreId = readInt(a_Table, "DisplayCheckReferencePreId", a_nRow) ?? -1;
            param.DisplayCheckReferenceActiveId = readInt(a_Table, "DisplayCheckReferenceActiveId", a_nRow) ?? -1;
            param.DisplayCheckReferenceExpectedId = readInt(a_Table, "DisplayCheckReferenceExpectedId", a_nRow) ?? -1;
            param.DisplayCheckReferencePre = readLinked<CDisplayCheckReference>(a_Ds, param.DisplayCheckReferencePreId);
            param.DisplayCheckReferenceActive = readLinked<CDisplayCheckReference>(a_Ds, param.DisplayCheckReferenceActiveId);
            param.DisplayCheckReferenceExpected = readLinked<CDisplayCheckReference>(a_Ds, param.DisplayCheckReferenceExpectedId);
            return param;
        }

        private static T readLinked<T>(CTurboDataSet a_Ds, int a_nRow) where T : CManagedTurboDataTable, new()
        {
            T instance = new T();
            CTurboDataTable table = a_Ds.getTable(instance.TableName);
            if (a_nRow < 0 || table == null || a_nRow >= table.rowCount)
            {
                return null;
            }
            return CManagedTurboDataTable.ReadLineFromTurboDataTable<T>(a_nRow, a_Ds, table);
        }
    }
}
