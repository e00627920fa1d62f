using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommonWPFControls
{
    public static class CLanguageResourceManagerExtensions
    {
        /// <summary>
        /// Translates the texts of a control and its children with the manager's texts in its
        /// current language, as CWPFLanguageResourceManager.translateControl does.
        /// </summary>
        public static void translateObject(this CBaseLanguageResourceManager a_rm, DependencyObject a_control)
        {
            CWPFLanguageResourceManager wpfManager = a_rm as CWPFLanguageResourceManager;
            if (wpfManager == null)
            {
                CTurboDataTable table = new CTurboDataTable(CBaseLanguageResourceManager.TABLE_STRINGS);
                table.addColumn(CBaseLanguageResourceManager.COLUMN_ID);
                Dictionary<string, ICollection<KeyValuePair<string, string>>> entries = a_rm.getAllDescs().ToDictionary(id => id, id => a_rm.getEntryCollection(id));
                foreach (string strLanguage in entries.Values.SelectMany(e => e.Select(t => t.Key)).Distinct())
                {
                    table.addColumn(strLanguage);
                }
                foreach (KeyValuePair<string, ICollection<KeyValuePair<string, string>>> entry in entries)
                {
                    table.addRow();
                    table.setItem(CBaseLanguageResourceManager.COLUMN_ID, table.rowCount - 1, entry.Key);
                    foreach (KeyValuePair<string, string> text in entry.Value)
                    {
                        table.setItem(text.Key, table.rowCount - 1, text.Value);
                    }
                }
                wpfManager = new CWPFLanguageResourceManager(table);
                wpfManager.setLanguage(a_rm.currentLanguage);
            }
            wpfManager.translateControl(a_control);
        }
    }
}
