/*
 * Base class for wizard page tables: a layout table with Type and Value columns. Subclasses supply
 * the allowed entry types and a class name, and saving writes that class name ahead of the
 * entries.
 */
using System;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    public abstract class CPageTable : CLayoutTable
    {
        protected override Type entryType => typeof(CTWizardLayoutTableEntry);

        internal abstract string getClass();

        public CPageTable(string a_strTableName, CTWizardDataModel a_dataModel)
            : base(a_strTableName, "Type", "Value", a_dataModel)
        { }

        public CPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel)
            : base(a_table, "Type", "Value", a_dataModel)
        { }

        public override void saveToTable(CTurboDataTable a_table)
        {
            a_table.addColumn("ID");
            a_table.addColumn("Type");
            a_table.addColumn("Value");
            // The Class row is added before the base writes the entry rows, so it is always the
            // first row of a saved page table and always has ID "0".
            a_table.addRow(new[] {"0", "Class", getClass()});

            base.saveToTable(a_table);
        }
    }
}
