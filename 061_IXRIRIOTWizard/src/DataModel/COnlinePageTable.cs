/*
 * Page table for the online page: it allows only next and previous page links, a page ID, an
 * online entry and automatic online mode change. Its class name "COnlinePage" is what CPageTable
 * writes as the first row when the table is saved.
 */
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    public class COnlinePageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
        {
            CTWizardLayoutEntryType.NextPage,
            CTWizardLayoutEntryType.PrevPage,
            CTWizardLayoutEntryType.PageID,
            CTWizardLayoutEntryType.Online,
            CTWizardLayoutEntryType.AutoOnlineModeChange,
        };

        public COnlinePageTable(string a_strTableName, CTWizardDataModel a_dataModel)
            : base(a_strTableName, a_dataModel)
        { }

        public COnlinePageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel)
            : base(a_table, a_dataModel)
        { }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// The returned text becomes the Value cell of the saved "Class" row.
        /// </summary>
        internal override string getClass()
        {
            return "COnlinePage";
        }
    }
}
