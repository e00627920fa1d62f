/*
 * Reads the key/value rows of the _MAIN table into typed window settings. Each row's ID is trimmed
 * and compared case-insensitively. An unknown ID or a malformed value throws, and CInfoWindow
 * catches that during load. Keys missing from the table keep their defaults: an empty Guid, zero
 * order and size, and a null title and command name.
 */
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Globalization;

namespace IXRIRIO.InfoWindowAddOn
{
    class CInfoWindowMainTable
    {
        public Guid guid { get; private set; }
        public Guid mergeWithWindow { get; private set; }
        public TDockSituations defaultDock { get; private set; }
        public TDockSituations allowedDocking { get; private set; }
        public int order { get; private set; }
        public double requestedHeight { get; private set; }
        public double requestedWidth { get; private set; }
        public string windowTitle { get; private set; }
        public string commandName { get; private set; }

        public CInfoWindowMainTable(CTurboDataTable a_table)
        {
            for (int row = 0; row < a_table.rowCount; ++row)
            {
                string tempElementValue = a_table.getItem("Value", row);
                // For example, the ID " WindowTitle " becomes "windowtitle" and matches. A
                // repeated ID overwrites the value from the earlier row.
                switch (a_table.getItem("ID", row).ToLowerInvariant().Trim())
                {
                    // This Enum.Parse overload is case-sensitive, so the value must match the enum
                    // member's spelling.
                    case ("defaultdock"): defaultDock = (TDockSituations)Enum.Parse(typeof(TDockSituations), tempElementValue); break;
                    case ("alloweddocking"): allowedDocking = (TDockSituations)Enum.Parse(typeof(TDockSituations), tempElementValue); break;
                    case ("guid"): guid = new Guid(tempElementValue); break;
                    case ("mergewithwindow"): mergeWithWindow = new Guid(tempElementValue); break;
                    case ("order"): order = Int32.Parse(tempElementValue); break;
                    // Commas become dots before parsing with the invariant culture, so "320,5" and
                    // "320.5" both give 320.5. "1.000,5" becomes "1.000.5" and fails.
                    case ("requestedheight"): requestedHeight = Double.Parse(tempElementValue.Replace(",", "."), CultureInfo.InvariantCulture); break;
                    case ("requestedwidth"): requestedWidth = Double.Parse(tempElementValue.Replace(",", "."), CultureInfo.InvariantCulture); break;
                    case ("windowtitle"): windowTitle = tempElementValue; break;
                    case ("commandname"): commandName = tempElementValue; break;
                    default: throw new Exception("Unknown ID in _MAIN: " + a_table.getItem("ID", row));
                }
            }
        }
    }
}
