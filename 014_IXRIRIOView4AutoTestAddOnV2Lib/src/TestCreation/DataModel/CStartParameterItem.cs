/*
 * Models a start step: a start value to write, whether the write must succeed, and a delay after
 * the action, on top of the shared parameter fields. Each of these raises PropertyChanged only
 * when its value really changes. The constructor reads them from a stored CInstructionStartParam,
 * and CreateInstructionParameter builds one back. WriteToDataSetTable fills a row of the
 * Start_Param table in the 15-column order that CreateDataSetTable sets up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using Xceed.Wpf.Toolkit;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel
{
    public class CStartParameterItem : CWritingParameter
    {
        /// <summary>
        /// Offers only errors tagged for start items or for the basis parameter. The base
        /// constructor resolves stored save names against this set.
        /// </summary>
        public override IEnumerable<CIgnoreError> GetIgnoreErrors
        {
            get
            {
                return CIgnoreErrors.AllIgnoreErrors.Where(e => e.BelongsTo == CIgnoreError.EBelongsTo.CStartParameterItem || e.BelongsTo == CIgnoreError.EBelongsTo.CAutoTestBasisParameter);
            }
        }
        public int actualRowInXML { get; private set; }

        public CStartParameterItem(CTestInstruction a_TestInstruction, int a_nId, int a_nItemId, int a_nTreeId, string a_strName)
         : base(a_TestInstruction, a_nId, a_nItemId, a_nTreeId, a_strName)
        {
        }

        /// <summary>
        /// StartValue becomes rawValue; the display and ignore-error fields are already set by the
        /// base constructor.
        /// </summary>
        public CStartParameterItem(CTestInstruction a_TestInstruction, CInstructionStartParam a_StartParam) : base(a_TestInstruction, a_StartParam)
        {
            this.PostActionDelay = a_StartParam.PostActionDelay;
            this.rawValue = a_StartParam.StartValue;
            this.checkWriteSuccess = a_StartParam.WriteShouldBeSuccessfull;

        }

        private bool m_checkWriteSuccess = true;

        public bool checkWriteSuccess
        {
            get
            {
                return this.m_checkWriteSuccess;
            }
            set
            {
                if (value != this.m_checkWriteSuccess)
                {
                    this.m_checkWriteSuccess = value;
                    this.OnPropertyChanged("checkWriteSuccess");
                }
            }
        }

        private int m_PostActionDelay;

        public int PostActionDelay
        {
            get
            {
                return this.m_PostActionDelay;
            }
            set
            {
                if (value != this.m_PostActionDelay)
                {
                    this.m_PostActionDelay = value;
                    this.OnPropertyChanged("PostActionDelay");
                }
            }
        }

        /// <summary>
        /// Starts as "0" when the item is built blank.
        /// </summary>
        private string m_strRawValue = "0";

        public string rawValue
        {
            get
            {
                return this.m_strRawValue;
            }
            set
            {
                if (value != this.m_strRawValue)
                {
                    this.m_strRawValue = value;
                    this.OnPropertyChanged("rawValue");
                }
            }
        }

        public override string ParameterType
        {
            get
            {
                return "start";
            }
        }

        /// <summary>
        /// Forwards any collection change as a PropertyChanged for MessageBoxLanguageData.
        /// </summary>
        private void MessageBoxLanguageData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("MessageBoxLanguageData");
        }

        public new static string TABLE_NAME = "Start_Param";
        /// <summary>
        /// Language entries go into the data set first, so that their new ids can be written,
        /// space-separated, into this row.
        /// </summary>
        public override int WriteToDataSetTable(CTurboDataTable table, CTurboDataSet ds)
        {
            List<int> messageBoxLanguageIds = CManagedTurboDataTable.WriteListToDataSet(MessageBoxLanguageData.Cast<CManagedTurboDataTable>().ToList(), ds, true);

            // The row count before adding is returned as the row's index, provided addRow appends.
            int rowIndex = table.getRowCount();
            // Cell order must follow CreateDataSetTable. Compared with the configuration row,
            // there is no verifyRead or cross-reference cell, and the delay comes right after the
            // value. Emulator IO items leave TreeID empty.
            table.addRow([this.id.ToString(),
                this.itemId.ToString(),
                (this.IsEmulatorIoParameter ? "" : this.treeId.ToString()),
                this.name,
                this.rawValue,
                this.PostActionDelay.ToString(),
                this.messageBoxData,
                string.Join(" ", messageBoxLanguageIds),
                this.isDisplayCheckEnabled.ToString(),
                string.Join(";", this.displayData),
                string.Join(";", this.displayArea),
                this.checkWriteSuccess.ToString(),
                string.Join(";", this.IgnoreDisplayErrors.Select(e=>e.SaveName)),
                string.Join(";", this.IgnoreErrors.Select(e=>e.SaveName)),
                this.comment]);
            return rowIndex;
        }


        /// <summary>
        /// Defines the 15 Start_Param columns; any change to their order needs the same change in
        /// WriteToDataSetTable.
        /// </summary>
        public static new CTurboDataTable CreateDataSetTable()
        {
            var table = new CTurboDataTable(CStartParameterItem.TABLE_NAME);
            table.addColumn("ID");
            table.addColumn("ItemID");
            table.addColumn("TreeID");
            table.addColumn("Name");
            table.addColumn("StartValue");
            table.addColumn("PostActionDelay [ms]");
            table.addColumn("MessageBoxData");
            table.addColumn("MessageBoxLanguageData");

            table.addColumn("checkDisplay");
            table.addColumn("DisplayData");
            table.addColumn("DisplayArea");
            table.addColumn("WriteShouldBeSuccessfull");
            table.addColumn("IgnoreDisplayErrors");
            table.addColumn("IgnoreErrors");
            table.addColumn("Comment");
            return table;
        }


        /// <summary>
        /// Maps fields back by name, with rawValue becoming StartValue. Ignore lists become
        /// SaveName lists, and display data is joined with ";".
        /// </summary>
        public override CInstructionParaBase CreateInstructionParameter()
        {
            var startParam = new CInstructionStartParam()
            {
                ID = this.id,
                ItemID = this.itemId,
                TreeID = this.treeId,
                Name = this.name,
                StartValue = this.rawValue,
                PostActionDelay = this.PostActionDelay,
                MessageBoxData = this.messageBoxData,
                MessageBoxLanguageData = string.Join(" ", this.MessageBoxLanguageData.Select(m=>m.Id)),
                CheckDisplay = this.isDisplayCheckEnabled,
                DisplayData = string.Join(";", this.displayData),
                DisplayArea = new List<string>(this.displayArea),
                WriteShouldBeSuccessfull = this.checkWriteSuccess,
                IgnoreDisplayErrors = this.IgnoreDisplayErrors.Select(e=>e.SaveName).ToList(),
                IgnoreErrors = this.IgnoreErrors.Select(e=>e.SaveName).ToList(),
                Comment = this.comment
            };
            return startParam;
        }
        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
