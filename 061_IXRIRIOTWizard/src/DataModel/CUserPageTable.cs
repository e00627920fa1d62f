using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// Page type of a page laid out by its entries: the layout kinds and the wizard's shown kinds,
    /// with its navigation, page ID, texts and logo.
    /// </summary>
    public class CUserPageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
        {
            CLayoutEntryType.Text, CLayoutEntryType.MarkdownText, CLayoutEntryType.Image,
            CLayoutEntryType.Border, CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel, CLayoutEntryType.WrapPanel,
            CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle, CLayoutEntryType.Line, CLayoutEntryType.Viewbox,
            CTWizardLayoutEntryType.Choice, CTWizardLayoutEntryType.MediaPlayer, CTWizardLayoutEntryType.WaitAnimation,
            CTWizardLayoutEntryType.NextPage, CTWizardLayoutEntryType.PrevPage, CTWizardLayoutEntryType.AutoNext, CTWizardLayoutEntryType.PageID,
            CTWizardLayoutEntryType.Title, CTWizardLayoutEntryType.TitleDesc, CTWizardLayoutEntryType.BottomText, CTWizardLayoutEntryType.Logo,
        };

        public CUserPageTable(string a_strTableName, CTWizardDataModel a_dataModel)
            : base(a_strTableName, a_dataModel)
        { }

        public CUserPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel)
            : base(a_table, a_dataModel)
        { }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        internal override string getClass()
        {
            return "CUserPage";
        }
    }
}
