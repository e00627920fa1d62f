/*
 * Models one monitoring step of a test instruction in three phases: pre, active and expected. Each
 * phase keeps a raw value string, a parsed list, a parameter info object and a display check
 * reference. Property setters raise change notifications only when the value actually differs. An
 * item can start empty, start from a single numeric pre value, or be loaded from a
 * CInstructionWatchParam. Its state leaves again in two ways: as a row of the Watch_Param table
 * whose columns CreateDataSetTable defines, or as a new CInstructionWatchParam from
 * CreateInstructionParameter.
 */
using System;
/////////////////////////////////////////////////////////////////////////
// INCLUDE SECTION
/////////////////////////////////////////////////////////////////////////
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

/////////////////////////////////////////////////////////////////////////
// NAMESPACE SECTION
/////////////////////////////////////////////////////////////////////////
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel
{
    /////////////////////////////////////////////////////////////////////
    // CLASS SECTION
    /////////////////////////////////////////////////////////////////////
    public class CWatchParameterItem : CAutoTestBasisParameter
    {
        /////////////////////////////////////////////////////////////////
        // DEFINITION SECTION
        /////////////////////////////////////////////////////////////////

        // Datenbanktabellennamen
        public static string TABLE_NAME = "Watch_Param";

        /////////////////////////////////////////////////////////////////
        // ATTRIBUTE SECTION
        /////////////////////////////////////////////////////////////////

        private string m_strActiveValues;
        private string m_strExpectedValues;

        private string m_strPreValues;
        /// <summary>
        /// Timeout, post-active delay and row delay are plain ints that go unchanged into the table
        /// row and the instruction; no unit conversion happens in this class.
        /// </summary>
        private int m_timeOut;
        private int m_postActiveDelay;
        private int m_RowDelay;

        /// <summary>
        /// Each phase has one info object and one display check reference. Every constructor
        /// assigns non-null instances, so the Has*Infos and Has*DisplayCheck properties dereference
        /// them without a null check.
        /// </summary>
        private CWatchParameterInfo m_ParameterInfoPre;
        private CWatchParameterInfo m_ParameterInfoActive;
        private CWatchParameterInfo m_ParameterInfoExpected;

        private CDisplayCheckReference m_DisplayCheckReferencePre;
        private CDisplayCheckReference m_DisplayCheckReferenceActive;
        private CDisplayCheckReference m_DisplayCheckReferenceExpected;

        /////////////////////////////////////////////////////////////////
        // GETTER/SETTER SECTION
        /////////////////////////////////////////////////////////////////

        public override IEnumerable<CIgnoreError> GetIgnoreErrors =>
            CIgnoreErrors.AllIgnoreErrors.Where(e =>
                e.BelongsTo == CIgnoreError.EBelongsTo.CWatchParameterItem ||
                e.BelongsTo == CIgnoreError.EBelongsTo.CAutoTestBasisParameter);

        /// <summary>
        /// The Has*Values checks read the raw string, not the parsed list. A non-empty string
        /// counts even while the list is empty, which is the case right after the first
        /// constructor, where the pre string is "1".
        /// </summary>
        public bool HasPreValues => PreValuesStr != "";
        public bool HasPreInfos => !ParameterInfoPre.IsEmpty();
        public bool HasPreDisplayCheck => DisplayCheckReferencePre.HasCheck;

        public bool HasActiveValues => ActiveValuesStr != "";
        public bool HasActiveInfos => !ParameterInfoActive.IsEmpty();
        public bool HasActiveDisplayCheck => DisplayCheckReferenceActive.HasCheck;

        public bool HasExpectedValues => ExpectedValuesStr != "";
        public bool HasExpectedInfos => !ParameterInfoExpected.IsEmpty();
        public bool HasExpectedDisplayCheck => DisplayCheckReferenceExpected.HasCheck;

        /// <summary>
        /// Raw strings and parsed lists are separate fields. Setting a string leaves the matching
        /// list untouched, and setting a list leaves the string untouched.
        /// </summary>
        public string ActiveValuesStr
        {
            get => m_strActiveValues;
            set
            {
                if (m_strActiveValues != value)
                {
                    m_strActiveValues = value;
                    OnPropertyChanged(nameof(ActiveValuesStr));
                }
            }
        }

        public string ExpectedValuesStr
        {
            get => m_strExpectedValues;
            set
            {
                if (m_strExpectedValues != value)
                {
                    m_strExpectedValues = value;
                    OnPropertyChanged(nameof(ExpectedValuesStr));
                }
            }
        }

        public string PreValuesStr
        {
            get => m_strPreValues;
            set
            {
                if (m_strPreValues != value)
                {
                    m_strPreValues = value;
                    OnPropertyChanged(nameof(PreValuesStr));
                }
            }
        }

        /// <summary>
        /// The Processed variants return the same fields as the Str properties with no
        /// transformation and raise no notification of their own.
        /// </summary>
        public string PreValuesStrProcessed => m_strPreValues;

        public string ActiveValuesStrProcessed => m_strActiveValues;

        public string ExpectedValuesStrProcessed => m_strExpectedValues;

        /// <summary>
        /// The lists start empty, so the setters compare against an empty list until the first
        /// replacement.
        /// </summary>
        private IList<string> m_activeValues = new List<string>();

        private IList<string> m_expectedValues = new List<string>();

        private IList<string> m_preValues = new List<string>();

        /// <summary>
        /// Watchparameters active values
        /// </summary>
        public IList<string> activeValues
        {
            get { return m_activeValues; }
            set
            {
                // If IsStringArrayEqual reports the lists equal, the old instance stays and
                // nothing is raised. The timeout setter reads this list's Count for its warning.
                if (!IsStringArrayEqual(m_activeValues, value))
                {
                    m_activeValues = value;
                    OnPropertyChanged(nameof(activeValues));
                }
            }
        }
        
        public IList<string> expectedValues
        {
            get { return m_expectedValues; }
            set
            {
                if (!IsStringArrayEqual(m_expectedValues, value))
                {
                    m_expectedValues = value;
                    OnPropertyChanged(nameof(expectedValues));
                }
            }
        }

        public IList<string> preValues
        {
            get { return m_preValues; }
            set
            {
                if (!IsStringArrayEqual(m_preValues, value))
                {
                    m_preValues = value;
                    OnPropertyChanged(nameof(preValues));
                }
            }
        }

        public int timeOut
        {
            get { return m_timeOut; }
            set
            {
                if (value != m_timeOut)
                {
                    // A zero timeout with active values present shows a modal warning, but the
                    // zero is still stored. Example: with two active values, setting 5000 and then
                    // 0 shows the box once and leaves 0. The check reads activeValues, so the
                    // warning only appears if the active values were assigned first.
                    if (value == 0 && activeValues.Count != 0)
                    {
                        string message =
                            "Warning:Please insert a timeout, otherwise the test may get stuck in the active values.";
                        string caption = "Warning - 2";
                        MessageBox.Show(message, caption);
                    }

                    m_timeOut = value;
                    OnPropertyChanged(nameof(timeOut));
                }
            }
        }

        public int PostActiveDelay
        {
            get { return m_postActiveDelay; }
            set
            {
                if (value != m_postActiveDelay)
                {
                    m_postActiveDelay = value;
                    OnPropertyChanged(nameof(PostActiveDelay));
                }
            }
        }

        public int RowDelay
        {
            get { return m_RowDelay; }
            set
            {
                if (value != m_RowDelay)
                {
                    m_RowDelay = value;
                    OnPropertyChanged(nameof(RowDelay));
                }
            }
        }

        public CWatchParameterInfo ParameterInfoPre
        {
            get => m_ParameterInfoPre;
            set
            {
                // The setter notifies only when the != check sees a different object. Editing the
                // current instance in place raises nothing; OnParameterInfoChanged covers that
                // case.
                if (value != m_ParameterInfoPre)
                {
                    m_ParameterInfoPre = value;
                    OnPropertyChanged(nameof(ParameterInfoPre));
                }
            }
        }

        public CWatchParameterInfo ParameterInfoActive
        {
            get => m_ParameterInfoActive;
            set
            {
                if (value != m_ParameterInfoActive)
                {
                    m_ParameterInfoActive = value;
                    OnPropertyChanged(nameof(ParameterInfoActive));
                }
            }
        }

        public CDisplayCheckReference DisplayCheckReferencePre
        {
            get => m_DisplayCheckReferencePre;
            set
            {
                if (value != m_DisplayCheckReferencePre)
                {
                    m_DisplayCheckReferencePre = value;
                    OnPropertyChanged(nameof(DisplayCheckReferencePre));
                }
            }
        }

        public CDisplayCheckReference DisplayCheckReferenceActive
        {
            get => m_DisplayCheckReferenceActive;
            set
            {
                if (value != m_DisplayCheckReferenceActive)
                {
                    m_DisplayCheckReferenceActive = value;
                    OnPropertyChanged(nameof(DisplayCheckReferenceActive));
                }
            }
        }

        public CDisplayCheckReference DisplayCheckReferenceExpected
        {
            get => m_DisplayCheckReferenceExpected;
            set
            {
                if (value != m_DisplayCheckReferenceExpected)
                {
                    m_DisplayCheckReferenceExpected = value;
                    OnPropertyChanged(nameof(DisplayCheckReferenceExpected));
                }
            }
        }

        public CWatchParameterInfo ParameterInfoExpected
        {
            get => m_ParameterInfoExpected;
            set
            {
                if (value != m_ParameterInfoExpected)
                {
                    m_ParameterInfoExpected = value;
                    OnPropertyChanged(nameof(ParameterInfoExpected));
                }
            }
        }

        /// <summary>
        /// Raises notifications for all three phases at once. Callers use it after editing an info
        /// object in place, which the setters' != check cannot detect.
        /// </summary>
        public void OnParameterInfoChanged()
        {
            OnPropertyChanged(nameof(ParameterInfoPre));
            OnPropertyChanged(nameof(ParameterInfoActive));
            OnPropertyChanged(nameof(ParameterInfoExpected));
        }

        /// <summary>
        /// Does the same for the display check references: it notifies for every phase after
        /// in-place edits that the setters would miss.
        /// </summary>
        public void OnDisplayCheckChanged()
        {
            OnPropertyChanged(nameof(DisplayCheckReferencePre));
            OnPropertyChanged(nameof(DisplayCheckReferenceActive));
            OnPropertyChanged(nameof(DisplayCheckReferenceExpected));
        }

        /// <summary>
        /// Every constructor sets this to an empty string and the setter is private, so it stays
        /// empty within this class. It is still written to the Type column and to the instruction.
        /// </summary>
        public string type { get; private set; }

        /// <summary>
        /// Fixed type key that the base class exposes for this kind of parameter.
        /// </summary>
        public override string ParameterType => "monitoring";

        /////////////////////////////////////////////////////////////////
        // CONSTRUCTOR SECTION
        /////////////////////////////////////////////////////////////////
        public CWatchParameterItem(CTestInstruction a_TestInstruction, int a_nId, int a_nItemId, int a_nTreeId,
            string a_strName) :
            base(a_TestInstruction, a_nId, a_nItemId, a_nTreeId, a_strName)
        {
            // The default pre value string is "1", while the parsed pre list stays empty; only the
            // string carries it.
            m_strPreValues = "1";
            m_strActiveValues = "";
            m_strExpectedValues = "";
            type = "";

            m_ParameterInfoPre = new CWatchParameterInfo();
            m_ParameterInfoActive = new CWatchParameterInfo();
            m_ParameterInfoExpected = new CWatchParameterInfo();

            m_DisplayCheckReferencePre = new CDisplayCheckReference();
            m_DisplayCheckReferenceActive = new CDisplayCheckReference();
            m_DisplayCheckReferenceExpected = new CDisplayCheckReference();
        }

        public CWatchParameterItem(double a_dValue, CTestInstruction a_TestInstruction, int a_nId, int a_nItemId,
            int a_nTreeId, string a_strName)
            : base(a_TestInstruction, a_nId, a_nItemId, a_nTreeId, a_strName)
        {
            // Zero means no pre value, so both the string and the list stay empty. Any other value
            // is formatted with the current culture: 2.5 becomes "2.5" or "2,5" and is stored in
            // both the string and the list.
            if (a_dValue != 0)
            {
                m_strPreValues = a_dValue.ToString();
                m_preValues.Add(a_dValue.ToString());
            }
            else
                m_strPreValues = "";

            m_strActiveValues = "";
            m_strExpectedValues = "";
            type = "";

            m_ParameterInfoPre = new CWatchParameterInfo();
            m_ParameterInfoActive = new CWatchParameterInfo();
            m_ParameterInfoExpected = new CWatchParameterInfo();

            m_DisplayCheckReferencePre = new CDisplayCheckReference();
            m_DisplayCheckReferenceActive = new CDisplayCheckReference();
            m_DisplayCheckReferenceExpected = new CDisplayCheckReference();
        }

        public CWatchParameterItem(CTestInstruction a_TestInstruction, CInstructionWatchParam a_WatchParam) : base(
            a_TestInstruction, a_WatchParam)
        {
            // The lists go through the setters and are compared against the initial empty lists.
            // The raw strings are then written straight to the fields, so they raise no
            // notifications.
            preValues = CInstructionWatchParam.DeserializeRawValues(a_WatchParam.PreValues);
            activeValues = CInstructionWatchParam.DeserializeRawValues(a_WatchParam.ActiveValues);
            expectedValues = CInstructionWatchParam.DeserializeRawValues(a_WatchParam.ExpectedValues);
            m_strPreValues = a_WatchParam.PreValues;
            m_strActiveValues = a_WatchParam.ActiveValues;
            m_strExpectedValues = a_WatchParam.ExpectedValues;
            // This goes through the setter. Because m_timeOut starts at 0, a loaded TimeOut of 0
            // is not a change, so no warning appears. A nonzero value is stored and notified.
            timeOut = a_WatchParam.TimeOut;
            type = "";

            m_postActiveDelay = a_WatchParam.PostActiveDelay;
            m_RowDelay = a_WatchParam.RowDelay;

            // Info and display check objects that come in as null from the instruction are
            // replaced by fresh defaults, which keeps them non-null.
            m_ParameterInfoPre = a_WatchParam.ParameterInfoPre ?? new CWatchParameterInfo();
            m_ParameterInfoActive = a_WatchParam.ParameterInfoActive ?? new CWatchParameterInfo();
            m_ParameterInfoExpected = a_WatchParam.ParameterInfoExpected ?? new CWatchParameterInfo();

            m_DisplayCheckReferencePre = a_WatchParam.DisplayCheckReferencePre ?? new CDisplayCheckReference();
            m_DisplayCheckReferenceActive = a_WatchParam.DisplayCheckReferenceActive ?? new CDisplayCheckReference();
            m_DisplayCheckReferenceExpected = a_WatchParam.DisplayCheckReferenceExpected ?? new CDisplayCheckReference();
        }

        /////////////////////////////////////////////////////////////////
        // SAVE SECTION
        /////////////////////////////////////////////////////////////////
        public override int WriteToDataSetTable(CTurboDataTable table, CTurboDataSet ds)
        {
            // Makes sure the parameter info table exists in ds before any info object writes into
            // it.
            CWatchParameterInfo.CreateOrGetTable(ds);

            string pre = "";
            string active = "";
            string expected = "";
            string displayCheckReferencePre = "";
            string displayCheckReferenceActive = "";
            string displayCheckReferenceExpected = "";
            // An info object is written only if it differs from a fresh default under IsEqual with
            // false. Its WriteToDataSet result becomes the matching *Id column; a default object
            // leaves that column empty.
            if (!ParameterInfoPre.IsEqual(new CWatchParameterInfo(), false))
            {
                pre = ParameterInfoPre.WriteToDataSet(ds).ToString();
            }

            if (!ParameterInfoActive.IsEqual(new CWatchParameterInfo(), false))
            {
                active = ParameterInfoActive.WriteToDataSet(ds).ToString();
            }

            if (!ParameterInfoExpected.IsEqual(new CWatchParameterInfo(), false))
            {
                expected = ParameterInfoExpected.WriteToDataSet(ds).ToString();
            }

            // Display check references follow the same rule. CManagedTurboDataTable writes only
            // the non-default ones, and its result fills the matching reference id column.
            if (!DisplayCheckReferencePre.IsEqual(new CDisplayCheckReference()))
            {
                displayCheckReferencePre = CManagedTurboDataTable.WriteToDataSet(DisplayCheckReferencePre, ds, true).ToString();
            }

            if (!DisplayCheckReferenceActive.IsEqual(new CDisplayCheckReference()))
            {
                displayCheckReferenceActive = CManagedTurboDataTable.WriteToDataSet(DisplayCheckReferenceActive, ds, true).ToString();
            }

            if (!DisplayCheckReferenceExpected.IsEqual(new CDisplayCheckReference()))
            {
                displayCheckReferenceExpected = CManagedTurboDataTable.WriteToDataSet(DisplayCheckReferenceExpected, ds, true).ToString();
            }

            // The row count before adding is the index of the new row, and that index is returned.
            // Example: with 3 existing rows, the new row gets index 3.
            int nTableRow = table.getRowCount();
            // The values must match CreateDataSetTable's 23 columns in the same order. The raw
            // strings are saved, not the parsed lists. TreeID is left blank for emulator IO
            // parameters, and the ignore lists are stored by SaveName.
            table.addRow(new string[]
            {
                id + "",
                itemId + "",
                (IsEmulatorIoParameter ? "" : treeId + ""),
                name,
                PreValuesStr,
                ActiveValuesStr,
                ExpectedValuesStr,
                type,
                timeOut + "",
                isDisplayCheckEnabled + "",
                CInstructionWatchParam.SerializeRawValues(displayData),
                CInstructionWatchParam.SerializeRawValues(displayArea),
                CInstructionWatchParam.SerializeRawValues(IgnoreDisplayErrors.Select(e => e.SaveName)),
                CInstructionWatchParam.SerializeRawValues(IgnoreErrors.Select(e => e.SaveName)),
                PostActiveDelay + "",
                RowDelay + "",
                pre + "",
                active + "",
                expected + "",
                displayCheckReferencePre + "",
                displayCheckReferenceActive + "",
                displayCheckReferenceExpected + "",
                comment,
            });

            return nTableRow;
        }

        /// <summary>
        /// Builds the Watch_Param schema named by TABLE_NAME. Adding, removing or reordering a
        /// column here requires the same change in the row array built by WriteToDataSetTable.
        /// </summary>
        public static CTurboDataTable CreateDataSetTable()
        {
            CTurboDataTable table = new CTurboDataTable(TABLE_NAME);

            table.addColumn("ID");
            table.addColumn("ItemID");
            table.addColumn("TreeID");
            table.addColumn("Name");
            table.addColumn("Pre_Values");
            table.addColumn("Active_Values");
            table.addColumn("Expected_Values");
            table.addColumn("Type");
            table.addColumn("TimeOut");
            table.addColumn("checkDisplay");
            table.addColumn("DisplayData");
            table.addColumn("DisplayArea");
            table.addColumn("IgnoreDisplayErrors");
            table.addColumn("IgnoreErrors");
            table.addColumn("PostActiveDelay");
            table.addColumn("RowDelay");
            table.addColumn("ParameterInfoPreId");
            table.addColumn("ParameterInfoActiveId");
            table.addColumn("ParameterInfoExpectedId");
            table.addColumn("DisplayCheckReferencePreId");
            table.addColumn("DisplayCheckReferenceActiveId");
            table.addColumn("DisplayCheckReferenceExpectedId");
            table.addColumn("Comment");

            return table;
        }

        /// <summary>
        /// Create a watch parameter instruction
        /// </summary>
        public override CInstructionParaBase CreateInstructionParameter()
        {
            // Unlike the table row, TreeID is set even for emulator IO parameters. DisplayArea
            // stays a list copy while DisplayData is serialized. Info and display check objects
            // are passed as Clone results, and the ids are taken from the item's own objects.
            var instruction = new CInstructionWatchParam()
            {
                ID = id,
                ItemID = itemId,
                TreeID = treeId,
                Name = name,
                PreValues = PreValuesStr,
                ActiveValues = ActiveValuesStr,
                ExpectedValues = ExpectedValuesStr,
                Type = type,
                TimeOut = timeOut,
                CheckDisplay = isDisplayCheckEnabled,
                DisplayData = CInstructionWatchParam.SerializeRawValues(displayData),
                DisplayArea = new List<string>(displayArea),
                IgnoreDisplayErrors = IgnoreDisplayErrors.Select(e => e.SaveName).ToList(),
                IgnoreErrors = IgnoreErrors.Select(e => e.SaveName).ToList(),
                PostActiveDelay = PostActiveDelay,
                RowDelay = RowDelay,
                ParameterInfoPre = (CWatchParameterInfo)ParameterInfoPre.Clone(),
                ParameterInfoPreId = ParameterInfoPre.Id,
                ParameterInfoActive = (CWatchParameterInfo)ParameterInfoActive.Clone(),
                ParameterInfoActiveId = ParameterInfoActive.Id,
                ParameterInfoExpected = (CWatchParameterInfo)ParameterInfoExpected.Clone(),
                ParameterInfoExpectedId = ParameterInfoExpected.Id,
                DisplayCheckReferencePreId = DisplayCheckReferencePre.Id,
                DisplayCheckReferenceActiveId = DisplayCheckReferenceActive.Id,
                DisplayCheckReferenceExpectedId = DisplayCheckReferenceExpected.Id,
                DisplayCheckReferencePre = (CDisplayCheckReference)DisplayCheckReferencePre.Clone<CDisplayCheckReference>(),
                DisplayCheckReferenceActive = (CDisplayCheckReference)DisplayCheckReferenceActive.Clone<CDisplayCheckReference>(),
                DisplayCheckReferenceExpected = (CDisplayCheckReference)DisplayCheckReferenceExpected.Clone<CDisplayCheckReference>(),
                Comment = comment,
            };
            return instruction;
        }

        /////////////////////////////////////////////////////////////////
        // OVERRIDE SECTION
        /////////////////////////////////////////////////////////////////

#pragma warning disable CS0672
        public override void Dispose()
#pragma warning restore CS0672
        {
            base.Dispose();
        }
    }
}
