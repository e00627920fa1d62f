/*
 * Picks a template for main table items by runtime type. Language-string entries and
 * page-table-link entries each get their own template; anything else, null included, gets the
 * default.
 */
namespace IXRIRIO.TWizard.Editor
{
    using System.Windows;
    using System.Windows.Controls;

    using IXRIRIO.TWizard.DataModel;

    public class CMainTableValueTemplateSelector : DataTemplateSelector
    {
        #region public

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The first matching check wins, so order only matters if one type derives from the
            // other.
            if (item is CLanguageStringMainTableEntry) { return this.languageStringDataTemplate; }
            if (item is CPageTableLinkMainTableEntry) { return this.pageLinkDataTemplate; }

            return this.defaultDataTemplate;
        }
        #endregion

        #region properties

        public DataTemplate defaultDataTemplate { get; set; }

        public DataTemplate languageStringDataTemplate { get; set; }

        public DataTemplate pageLinkDataTemplate { get; set; }
        #endregion
    }
}
