using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// Description of an add-on as given by the configuration files (View4Config.xml,
    /// FamilyConfig_*.xml, ModuleConfig_*.xml). A configuration names its add-ons in the table
    /// "_AddOns" (columns Name, Assembly, Type, VersionFilter, UserLevelFilter, IsDisabled) and
    /// their further settings in the table "_AddOnSettings" (columns AddOn, Name, Value).
    /// An empty cell is a value the file does not set, so that a lower level (family, module)
    /// only overrides what it names; a setting with an empty value removes that setting.
    /// Filters list version numbers or user level ids, separated by ',' or ';'.
    /// </summary>
    public class CAddOnDesc
    {
        private const string TABLE_ADDONS = "_AddOns";
        private const string TABLE_ADDON_SETTINGS = "_AddOnSettings";

        public CAddOnDesc(string a_strName)
        {
            name = a_strName;
            otherSettings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Name of the add-on, the key by which the configuration levels are merged.
        /// </summary>
        public string name { get; }

        /// <summary>
        /// Assembly holding the add-on (file name beside the program, or assembly name).
        /// </summary>
        public string assembly { get; set; }

        /// <summary>
        /// Full name of the add-on class (implements ITV4AddOn).
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Version numbers the add-on is shown for; null shows it for every version.
        /// </summary>
        public int[] versionFilter { get; set; }

        /// <summary>
        /// User level ids the add-on is shown for; null shows it for every user level.
        /// </summary>
        public int[] userLevelFilter { get; set; }

        /// <summary>
        /// Whether the add-on is switched off; null when the configuration does not say.
        /// </summary>
        public bool? isDisabled { get; set; }

        /// <summary>
        /// Settings handed to the add-on (ITV4AddOn.setOtherSettings).
        /// </summary>
        public Dictionary<string, string> otherSettings { get; private set; }

        /// <summary>
        /// Reads the add-on descriptions of a configuration. Each enumeration creates new
        /// descriptions, so a caller may change them without touching the configuration.
        /// </summary>
        public static IEnumerable<CAddOnDesc> loadAddOnConfigs(CTurboDataSet a_ds)
        {
            CTurboDataTable addOnTable = a_ds.getTable(TABLE_ADDONS);
            if (addOnTable == null) {
                yield break;
            }
            CTurboDataTable settingsTable = a_ds.getTable(TABLE_ADDON_SETTINGS);

            foreach (CTurboDataTableRow row in addOnTable.rows) {
                CAddOnDesc desc = new CAddOnDesc(row["Name"]);
                desc.assembly = getCell(addOnTable, row, "Assembly");
                desc.type = getCell(addOnTable, row, "Type");
                desc.versionFilter = parseFilter(getCell(addOnTable, row, "VersionFilter"));
                desc.userLevelFilter = parseFilter(getCell(addOnTable, row, "UserLevelFilter"));
                string strDisabled = getCell(addOnTable, row, "IsDisabled");
                if (strDisabled != null) {
                    desc.isDisabled = bool.Parse(strDisabled);
                }

                if (settingsTable != null) {
                    foreach (CTurboDataTableRow settingRow in settingsTable.rows.Where(r => r["AddOn"] == desc.name)) {
                        desc.otherSettings[settingRow["Name"]] = getCell(settingsTable, settingRow, "Value");
                    }
                }

                yield return desc;
            }
        }

        /// <summary>
        /// The trimmed cell, or null when the column is absent or the cell empty.
        /// </summary>
        private static string getCell(CTurboDataTable a_table, CTurboDataTableRow a_row, string a_strColumn)
        {
            if (!a_table.containsColumn(a_strColumn)) {
                return null;
            }
            string strValue = a_row[a_strColumn].Trim();
            return strValue.Length == 0 ? null : strValue;
        }

        private static int[] parseFilter(string a_strFilter)
        {
            if (a_strFilter == null) {
                return null;
            }
            return a_strFilter.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).ToArray();
        }
    }
}
