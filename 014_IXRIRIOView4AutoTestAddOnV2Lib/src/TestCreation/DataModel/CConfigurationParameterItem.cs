/*
 * Models a configuration write step: a raw value to write, whether to verify it by reading back,
 * whether the write must succeed, a delay after writing, and an optional cross-reference to
 * another parameter by id. Each of these fields raises PropertyChanged only on a real change.
 * Values convert in three directions. The constructor reads a stored CInstructionConfigureParam,
 * and CreateInstructionParameter builds one back. WriteToDataSetTable fills a row of the
 * Configure_Param table, whose 17 columns CreateDataSetTable defines in the same order.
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
    public class CConfigurationParameterItem : CWritingParameter
    {
        /// <summary>
        /// Only errors tagged for configuration items or for the basis parameter are offered. The
        /// base constructor uses this filter when it resolves stored save names.
        /// </summary>
        public override IEnumerable<CIgnoreError> GetIgnoreErrors
        {
            get
            {
                return CIgnoreErrors.AllIgnoreErrors.Where(e => e.BelongsTo == CIgnoreError.EBelongsTo.CConfigurationParameterItem || e.BelongsTo == CIgnoreError.EBelongsTo.CAutoTestBasisParameter);
            }
        }

        public CConfigurationParameterItem( CTestInstruction a_TestInstruction, int a_nId, int a_nItemId, int a_nTreeId, string a_strName)
         : base(a_TestInstruction, a_nId, a_nItemId, a_nTreeId, a_strName)
        {
        }

        /// <summary>
        /// The base constructor runs first and fills the shared fields; this body adds the
        /// configuration-specific ones.
        /// </summary>
        public CConfigurationParameterItem(CTestInstruction a_TestInstruction, CInstructionConfigureParam a_ConfigParam) : base(a_TestInstruction, a_ConfigParam)

        {
            this.PostWriteDelay = a_ConfigParam.PostWriteDelay;
            this.rawValue = a_ConfigParam.Value;
            this.verifyRead = a_ConfigParam.VerifyRead;
            this.checkWriteSuccess = a_ConfigParam.WriteShouldBeSuccessfull;
            // The optional id is kept as text for editing: null becomes an empty string, and 7
            // becomes "7".
            this.crossReferenceParameterID = a_ConfigParam.CrossReferenceParameter.HasValue ? a_ConfigParam.CrossReferenceParameter.Value.ToString() : string.Empty;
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
        private bool m_verifyRead;

        public bool verifyRead
        {
            get
            {
                return this.m_verifyRead;
            }
            set
            {
                if (value != this.m_verifyRead)
                {
                    this.m_verifyRead = value;
                    this.OnPropertyChanged("verifyRead");
                }
            }
        }

        private int m_PostWriteDelay;

        public int PostWriteDelay
        {
            get
            {
                return this.m_PostWriteDelay;
            }
            set
            {
                if (value != this.m_PostWriteDelay)
                {
                    this.m_PostWriteDelay = value;
                    this.OnPropertyChanged("PostWriteDelay");
                }
            }
        }

        private string m_crossReferenceParameterID = string.Empty;

        public string crossReferenceParameterID
        {
            get
            {
                return this.m_crossReferenceParameterID;
            }
            set
            {
                if (value != this.m_crossReferenceParameterID)
                {
                    this.m_crossReferenceParameterID = value;
                    this.OnPropertyChanged("crossReferenceParameterID");
                }
            }
        }

        /// <summary>
        /// Not written to the table or the instruction parameter, and its setter raises no
        /// PropertyChanged.
        /// </summary>
        private int m_crossReferenceParameterTID;

        public int crossReferenceParameterTID
        {
            get
            {
                return this.m_crossReferenceParameterTID;
            }
            set
            {
                this.m_crossReferenceParameterTID = value;
            }
        }

        public override string ParameterType
        {
            get
            {
                return "configuration";
            }
        }

        /// <summary>
        /// Hides the base TABLE_NAME; CreateDataSetTable uses it as the table name.
        /// </summary>
        public new static string TABLE_NAME = "Configure_Param";
        public override int WriteToDataSetTable(CTurboDataTable table, CTurboDataSet ds)
        {
            // Language entries are written into the data set first, so that their resulting ids
            // can fill the MessageBoxLanguageData cell, space-separated.
            List<int> messageBoxLanguageIds = CManagedTurboDataTable.WriteListToDataSet(MessageBoxLanguageData.Cast<CManagedTurboDataTable>().ToList(), ds, true);

            // The row count before adding is returned as the new row's index: a table holding 4
            // rows returns 4, provided addRow appends.
            int rowIndex = table.getRowCount();
            // Cell order must match the columns in CreateDataSetTable. Emulator IO items leave
            // TreeID empty, lists are joined with ";", and ignore errors are stored by SaveName.
            table.addRow([this.id.ToString(),
                this.itemId.ToString(),
                (this.IsEmulatorIoParameter ? "" : this.treeId.ToString()),
                this.name,
                this.rawValue,
                this.verifyRead.ToString(),
                this.messageBoxData,
                string.Join(" ", messageBoxLanguageIds),
                this.PostWriteDelay.ToString(),
                this.isDisplayCheckEnabled.ToString(),
                string.Join(";", this.displayData),
                string.Join(";", this.displayArea),
                this.checkWriteSuccess.ToString(),
                this.crossReferenceParameterID,
                string.Join(";", this.IgnoreDisplayErrors.Select(e=>e.SaveName)),
                string.Join(";", this.IgnoreErrors.Select(e=>e.SaveName)),
                this.comment]);
            return rowIndex;
        }


        /// <summary>
        /// Defines the Configure_Param columns in the order WriteToDataSetTable writes its cells.
        /// Adding or moving a column needs the same change there.
        /// </summary>
        public static new CTurboDataTable CreateDataSetTable()
        {
            var table = new CTurboDataTable(CConfigurationParameterItem.TABLE_NAME);
            table.addColumn("ID");
            table.addColumn("ItemID");
            table.addColumn("TreeID");
            table.addColumn("Name");
            table.addColumn("Value");
            table.addColumn("verifyRead");
            table.addColumn("MessageBoxData");
            table.addColumn("MessageBoxLanguageData");
            table.addColumn("PostWriteDelay [ms]");
            table.addColumn("checkDisplay");
            table.addColumn("DisplayData");
            table.addColumn("DisplayArea");
            table.addColumn("WriteShouldBeSuccessfull");
            table.addColumn("crossReferenceParameter");
            table.addColumn("IgnoreDisplayErrors");
            table.addColumn("IgnoreErrors");
            table.addColumn("Comment");
            return table;
        }
        public override CInstructionParaBase CreateInstructionParameter()
        {
            // Text that parses as an int becomes the cross-reference. Anything else, including the
            // empty string, leaves it null: "12" gives 12, and "abc" gives null.
            int? crossReferenceParameter = null;
            int tempValue;
            if (int.TryParse(this.crossReferenceParameterID, out tempValue))
            {
                crossReferenceParameter = tempValue;
            }            
            // Unlike the table row, TreeID is passed even for emulator IO items. DisplayArea gets
            // a new list rather than the item's own.
            var configureParam =  new CInstructionConfigureParam()
            {
                ID = this.id,
                ItemID = this.itemId,                
                TreeID = this.treeId,
                Name = this.name,
                Value = this.rawValue,
                VerifyRead = this.verifyRead,
                MessageBoxData = this.messageBoxData,
                MessageBoxLanguageData = string.Join(" ", this.MessageBoxLanguageData.Select(m=>m.Id)),
                PostWriteDelay = this.PostWriteDelay,
                CheckDisplay = this.isDisplayCheckEnabled,
                DisplayData = string.Join(";", this.displayData),
                DisplayArea = new List<string>(this.displayArea),
                WriteShouldBeSuccessfull = this.checkWriteSuccess,
                CrossReferenceParameter = crossReferenceParameter,
                IgnoreDisplayErrors = this.IgnoreDisplayErrors.Select(e=>e.SaveName).ToList(),
                IgnoreErrors = this.IgnoreErrors.Select(e=>e.SaveName).ToList(),
                Comment = this.comment
            };
            return configureParam;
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
