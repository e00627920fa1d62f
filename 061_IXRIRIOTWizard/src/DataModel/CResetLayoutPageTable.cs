/*
 * Page table for a reset layout page: it allows only next and previous page links and a page ID.
 * Its class name "CResetLayoutPage" is what CPageTable writes as the first row when the table is
 * saved.
 */
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    public class CResetLayoutPageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
        {
            CTWizardLayoutEntryType.NextPage,
            CTWizardLayoutEntryType.PrevPage,
            CTWizardLayoutEntryType.PageID,
        };

        public CResetLayoutPageTable(string a_strTableName, CTWizardDataModel a_dataModel)
            : base(a_strTableName, a_dataModel)
        { }

        public CResetLayoutPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel)
            : base(a_table, a_dataModel)
        { }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        internal override string getClass()
        {
            return "CResetLayoutPage";
        }
    }
}
