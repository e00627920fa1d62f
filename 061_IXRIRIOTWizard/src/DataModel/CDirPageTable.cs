/*
 * Page table for a directory page: it allows only next and previous page links, a page ID, a
 * directory tree ID and automatic directory change entries. Its class name "CDirPage" is what
 * CPageTable writes as the first row when the table is saved.
 */
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    public class CDirPageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
        {
            CTWizardLayoutEntryType.NextPage,
            CTWizardLayoutEntryType.PrevPage,
            CTWizardLayoutEntryType.PageID,
            CTWizardLayoutEntryType.DirTreeID,
            CTWizardLayoutEntryType.AutoChangeDir,
        };

        public CDirPageTable(string a_strTableName, CTWizardDataModel a_dataModel)
            : base(a_strTableName, a_dataModel)
        { }

        public CDirPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel)
            : base(a_table, a_dataModel)
        { }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// The returned text is stored in the Value cell of the saved "Class" row, so it must stay
        /// in step with whatever reads that row.
        /// </summary>
        internal override string getClass()
        {
            return "CDirPage";
        }
    }
}
