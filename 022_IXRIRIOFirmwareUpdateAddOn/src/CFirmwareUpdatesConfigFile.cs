/*
 * Loads a firmware update configuration from an XML file into a CTurboDataSet and answers
 * questions about it. Global settings come from a SETTINGS table of ID/Value rows, batch-update
 * grid columns come from BATCH_UPDATE_COLUMNS, and per-update values come from FIRMWARE_UPDATES
 * rows addressed by row index ("update line index"). Parameter references are strings like "&42"
 * or "&0x2A", which are parsed to IDs and resolved through the database's current parameter table;
 * text cells beginning with "$" are translated through a LANGUAGES table. Row indexes from
 * getPossibleUpdateLineIndexes can be passed with a variant number to
 * applyConfigToFirmwareUpdateManager, which copies that row's settings onto a
 * CFirmwareUpdateManager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	#pragma warning disable 414
	/// <summary>
	/// Holds the parsed tables together with the database and language code needed to resolve
	/// parameter references and translated text; after construction every query reads the in-memory
	/// tables and nothing re-reads the file.
	/// </summary>
	internal class CFirmwareUpdatesConfigFile
	#pragma warning restore 414
	{
		/// <summary>
		/// The XML file is read right away, so anything readXml throws for a missing or malformed
		/// file reaches the caller of the constructor. a_strLang is used later as a column name in
		/// the LANGUAGES table.
		/// </summary>
		public CFirmwareUpdatesConfigFile(string a_strFilename, IBaseDatabase a_database, string a_strLang)
		{
			m_firmwareUpdateDataSet = new CTurboDataSet();
			m_firmwareUpdateDataSet.readXml(a_strFilename, false);
			m_database = a_database;
			m_strLang = a_strLang;
		}

		public IBaseParameter getFirmwareParameter()
		{
			// Finds the SETTINGS row whose ID is FirmwareParameter, parses its Value as a
			// parameter reference, and indexes the current parameter table with the resulting ID.
			// Unlike the optional settings below, no negative-index test guards the row lookup.
			int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "FirmwareParameter");
			return m_database.currentParameterTable.parameters[parseParameterID(m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex))];
		}

		public IBaseParameter getBootloaderParameter()
		{
			int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "BootloaderParameter");
			// This setting is optional: a missing row gives null, not an exception.
			if (nRowIndex < 0) return null;
			return m_database.currentParameterTable.parameters[parseParameterID(m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex))];
		}
		
		public IBaseParameter getAutoIPParameter()
		{
			int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "AutoIPParameter");
			if (nRowIndex < 0) return null;
			return m_database.currentParameterTable.parameters[parseParameterID(m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex))];
		}

		/// <summary>
		/// Returns the raw Value text with no trimming or translation, or null when the row is
		/// missing.
		/// </summary>
		public string getAutoIPStartValue()
		{
			int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "AutoIPStartValue");
			if (nRowIndex < 0) return null;
			return m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex);
		}

		/// <summary>
		/// Same lookup pattern as getAutoIPStartValue, for the SquawkCommItem row.
		/// </summary>
		public string getSquawkCommItem()
		{
			int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "SquawkCommItem");
			if (nRowIndex < 0) return null;
			return m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex);
		}

		/// <summary>
		/// Same lookup pattern, for the SquawkValue row.
		/// </summary>
		public string getSquawkValue()
		{
			int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "SquawkValue");
			if (nRowIndex < 0) return null;
			return m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex);
		}

		public bool isFullVersionCheckRequiredForBatchUpdateDeviceScan
		{
			get
			{
				int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "BatchUpdateDeviceScanFullVersionCheck");
				if (nRowIndex < 0) return false;
				// The comparison is ordinal and exact, so "true" enables the check while "True" or
				// " true" do not. A missing row also gives false.
				return m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex) == "true";
			}
		}
		
		/// <summary>
		/// Turns a reference such as "&amp;42" or " &amp;0x1A " into an integer ID. Whitespace is
		/// trimmed first, so " &amp;0x1A " becomes "0x1A" after the "&amp;" is removed and is then
		/// read as hex, giving 26. Without the leading "&amp;" it throws, so a plain "42" is
		/// rejected.
		/// </summary>
		private static int parseParameterID(string a_strID)
		{
			a_strID = a_strID.Trim();
			if (!a_strID.StartsWith("&", StringComparison.Ordinal)) throw new Exception("Invalid Parameter :" + a_strID);
			a_strID = a_strID.Substring(1);
			// Only a lowercase "0x" prefix selects hex. Callers that lower-case the cell first
			// therefore also accept "&0X1A". The callers that don't lower-case treat "0X1A" as
			// decimal, and int.Parse throws.
			if (a_strID.StartsWith("0x", StringComparison.Ordinal)) return int.Parse(a_strID.Substring(2), NumberStyles.HexNumber);
			return int.Parse(a_strID);
		}

		public bool supportsNetworkBatchUpdate
		{
			get 
			{
				int nRowIndex = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "EnableNetworkBatchUpdate");
				if (nRowIndex < 0) return false;
				// Like the full-version-check flag, only the exact string "true" enables it, and a
				// missing row means false.
				return m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRowIndex) == "true";
			}
		}

		/// <summary>
		/// Describes one column of the batch update grid: the header text, the parameter whose
		/// value it shows, and the width as an integer read from the file.
		/// </summary>
		public struct TBatchUpdateColumn
		{
			public string name { get; init; }
			public IBaseParameter parameter { get; init; }
			public int width { get; init; }
		}

		/// <summary>
		/// Builds one entry per BATCH_UPDATE_COLUMNS row, in row order, so list position i matches
		/// row i, which isBatchUpdateColumnVisibleForUpdate relies on. A missing table gives an
		/// empty array, not null.
		/// </summary>
		public IList<TBatchUpdateColumn> getBatchUpdateParameterColumns()
		{
			CTurboDataTable turboDataTable = m_firmwareUpdateDataSet.getTable("BATCH_UPDATE_COLUMNS");
			if (turboDataTable == null) return new TBatchUpdateColumn[0];
			List<TBatchUpdateColumn> lstBatchUpdateParameterColumns = new List<TBatchUpdateColumn>();
			for (int nRowIndexBatchUpdateParameterColumns = 0; nRowIndexBatchUpdateParameterColumns < turboDataTable.rowCount; nRowIndexBatchUpdateParameterColumns++)
			{
				// The Name cell goes through translation first. A "$" key that has no LANGUAGES
				// row comes back unchanged and is non-empty, so it is shown as is and does not
				// fall back to the parameter name.
				string strName = getTranslatedString(turboDataTable.getItem("Name", nRowIndexBatchUpdateParameterColumns));
				IBaseParameter param = m_database.currentParameterTable.parameters[parseParameterID(turboDataTable.getItem("Parameter", nRowIndexBatchUpdateParameterColumns))];
				// Width must be an integer; anything else makes int.Parse throw and aborts the
				// whole list.
				int nWidth = int.Parse(turboDataTable.getItem("Width", nRowIndexBatchUpdateParameterColumns));
				// A blank Name lets the column header fall back to the parameter's own name.
				if (string.IsNullOrEmpty(strName)) strName = param.name;
				lstBatchUpdateParameterColumns.Add(new TBatchUpdateColumn() { name = strName, parameter = param, width = nWidth });
			}
			return lstBatchUpdateParameterColumns;
		}

		/// <summary>
		/// a_nIndex is a row of BATCH_UPDATE_COLUMNS, the same position as in the list from
		/// getBatchUpdateParameterColumns.
		/// </summary>
		public bool isBatchUpdateColumnVisibleForUpdate(int a_nIndex)
		{
			CTurboDataTable turboDataTable = m_firmwareUpdateDataSet.getTable("BATCH_UPDATE_COLUMNS");
			if (turboDataTable == null) return false;
			// bool.Parse ignores case and surrounding whitespace, so "True" and " false " are
			// accepted. An empty cell or any other word throws.
			return bool.Parse(turboDataTable.getItem("ShowOnUpdatePage", a_nIndex));
		}

		/// <summary>
		/// Valid update line indexes for the per-row getters run from 0 to this count minus one.
		/// </summary>
		public int getVersionsCount()
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").rowCount;
		}

		/// <summary>
		/// A row's File cell names either a variant table inside the data set or a firmware file
		/// directly. If File is a table name with three rows, there are three variants. If no table
		/// has that name, the row counts as a single variant.
		/// </summary>
		public int getVariantsCount(int a_nUpdateLineIndex)
		{
			string strFile = getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File", a_nUpdateLineIndex));
			CTurboDataTable turboDataTable = m_firmwareUpdateDataSet.getTable(strFile);
			if (turboDataTable == null) return 1;
			return turboDataTable.rowCount;
		}

		/// <summary>
		/// With a variant table, returns the first row whose Default cell is "true". The
		/// findRowIndex result is passed through unchanged, so with no default row the caller gets
		/// the same negative not-found value the other methods test with &lt; 0. Without a variant
		/// table, variant 0 is the default.
		/// </summary>
		public int getDefaultVariant(int a_nUpdateLineIndex)
		{
			string strFile = getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File", a_nUpdateLineIndex));
			CTurboDataTable turboDataTable = m_firmwareUpdateDataSet.getTable(strFile);
			if (turboDataTable == null) return 0;
			return turboDataTable.findRowIndex("Default", "true");
		}

		/// <summary>
		/// Without a variant table there is no description, so an empty string is returned rather
		/// than null.
		/// </summary>
		public string getVariantDescription(int a_nUpdateLineIndex, int a_nVariant)
		{
			string strFile = getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File", a_nUpdateLineIndex));
			CTurboDataTable turboDataTable = m_firmwareUpdateDataSet.getTable(strFile);
			if (turboDataTable == null) return "";
			return turboDataTable.getItem("Description", a_nVariant);
		}

		/// <summary>
		/// Without a variant table, the translated File cell is itself the firmware file name and
		/// a_nVariant is ignored. With one, the variant row's File cell is returned untranslated.
		/// </summary>
		public string getFirmwareFile(int a_nUpdateLineIndex, int a_nVariant)
		{
			string strFile = getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File", a_nUpdateLineIndex));
			CTurboDataTable turboDataTable = m_firmwareUpdateDataSet.getTable(strFile);
			if (turboDataTable == null) return strFile;
			return turboDataTable.getItem("File", a_nVariant);
		}

		/// <summary>
		/// File2 is an optional column. null means the column is absent, while a present but empty
		/// cell returns whatever translation gives back for it.
		/// </summary>
		public string getFirmwareFile2(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("File2")) return null;
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File2", a_nUpdateLineIndex));
		}

		/// <summary>
		/// Display text for the version the device runs before the update, translated if it starts
		/// with "$".
		/// </summary>
		public string getDisplayCurrentVersion(int a_nUpdateLineIndex)
		{
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("DisplayCurrentVersion", a_nUpdateLineIndex));
		}

		/// <summary>
		/// Display text for the version after the update, translated the same way.
		/// </summary>
		public string getDisplayUpdatedVersion(int a_nUpdateLineIndex)
		{
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("DisplayUpdatedVersion", a_nUpdateLineIndex));
		}

		/// <summary>
		/// Optional column: null when absent, otherwise the translated cell.
		/// </summary>
		public string getFirmwareUpdate2Message(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("FirmwareUpdate2Message")) return null;
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("FirmwareUpdate2Message", a_nUpdateLineIndex));
		}

		/// <summary>
		/// Same optional-column handling as getFirmwareUpdate2Message.
		/// </summary>
		public string getPostFirmwareUpdate2Message(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostFirmwareUpdate2Message")) return null;
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostFirmwareUpdate2Message", a_nUpdateLineIndex));
		}

		/// <summary>
		/// Unlike the SETTINGS flags, this comparison ignores case and surrounding whitespace, so "
		/// TRUE " counts. A missing column means false.
		/// </summary>
		public bool getIsDowngrade(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("IsDowngrade")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("IsDowngrade", a_nUpdateLineIndex).ToLowerInvariant().Trim() == "true";
		}

		/// <summary>
		/// Same case-insensitive, trimmed test as getIsDowngrade.
		/// </summary>
		public bool getIsUpdateNotToLatest(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("IsUpdateNotToLatest")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("IsUpdateNotToLatest", a_nUpdateLineIndex).ToLowerInvariant().Trim() == "true";
		}

		/// <summary>
		/// Readme cell, translated when it starts with "$".
		/// </summary>
		public string getReadme(int a_nUpdateLineIndex)
		{
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Readme", a_nUpdateLineIndex));
		}

		/// <summary>
		/// NeedsDataBackup can carry a suffix, so only the "true" prefix is tested. "true",
		/// "TRUE:readonly" and "true:noversioncheck" all mean a backup is needed. No column check
		/// is made, so the column must exist.
		/// </summary>
		public bool getNeedsDataBackup(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NeedsDataBackup", a_nUpdateLineIndex).ToLowerInvariant().Trim().StartsWith("true", StringComparison.Ordinal);
		}
		
		/// <summary>
		/// A non-blank cell means UDP broadcast parameters must be restored. A missing column or a
		/// blank cell means false.
		/// </summary>
		public bool getIsRestoreUDPBroadcastParametersRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestoreUDPBroadcastParameters")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestoreUDPBroadcastParameters", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Splits the cell on commas and parses each item as a parameter reference, so "&amp;0x10,
		/// &amp;20" gives [16, 20]; the space is tolerated because parseParameterID trims. A blank
		/// cell splits into one empty item, which throws, so call this only after
		/// getIsRestoreUDPBroadcastParametersRequired returns true.
		/// </summary>
		public int[] getRestoreUDPBroadcastParameterIDs(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestoreUDPBroadcastParameters", a_nUpdateLineIndex).ToLowerInvariant().Split(',').Select(s => parseParameterID(s)).ToArray();
		}

		/// <summary>
		/// Version checking stays on unless the cell is exactly "true:noversioncheck" (ignoring
		/// case and outer spaces). "false", "true" or an empty cell all give true.
		/// </summary>
		public bool getVersionCheckOnBackupRestore(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NeedsDataBackup", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "true:noversioncheck";
		}
		
		/// <summary>
		/// Only "true:readonly" skips backup restore. getNeedsDataBackup still reports true for
		/// that value, so a backup is requested but not restored.
		/// </summary>
		public bool getSkipBackupRestore(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NeedsDataBackup", a_nUpdateLineIndex).ToLowerInvariant().Trim() == "true:readonly";
		}

		/// <summary>
		/// -1 stands for "no level given", both when the column is missing and when the cell is
		/// blank. Any other text must be an integer, or int.Parse throws.
		/// </summary>
		public int getUserLevel(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("UserLevel")) return -1;
			string strUserLevel = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("UserLevel", a_nUpdateLineIndex).ToLowerInvariant().Trim();
			if (string.IsNullOrEmpty(strUserLevel)) return -1;
			return int.Parse(strUserLevel);
		}

		/// <summary>
		/// -1 only when the column is missing. A blank cell is passed to int.Parse, which throws
		/// FormatException.
		/// </summary>
		public int getUpdatedVERVersion(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("UpdatedVERVersion")) return -1;
			return int.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("UpdatedVERVersion", a_nUpdateLineIndex).ToLowerInvariant().Trim());
		}

		/// <summary>
		/// A non-blank ResetParameter cell turns on the reset step.
		/// </summary>
		public bool getIsResetRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("ResetParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Comma-separated parameter references, parsed like the UDP restore list. A blank cell
		/// throws, so check getIsResetRequired first.
		/// </summary>
		public int[] getResetParameterIDs(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetParameter", a_nUpdateLineIndex).ToLowerInvariant().Split(',').Select(s => parseParameterID(s)).ToArray();
		}

		/// <summary>
		/// Values are split on commas without trimming or lower-casing, so "1, 0" gives "1" and "
		/// 0". The ResetParameter, ResetValue and ResetDuration cells are split independently, and
		/// nothing here checks that they have the same number of items.
		/// </summary>
		public string[] getResetValues(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetValue", a_nUpdateLineIndex).Split(',');
		}

		public TimeSpan[] getResetDurations(int a_nUpdateLineIndex)
		{
			// Each comma-separated item is a whole number of seconds, so "5,10" gives 5 s and 10
			// s. int.Parse accepts surrounding spaces but throws on fractions or empty items.
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetDuration", a_nUpdateLineIndex).Split(',').Select(strSec => TimeSpan.FromSeconds(int.Parse(strSec))).ToArray();
		}

		/// <summary>
		/// A non-blank RestartParameter cell turns on the restart step and its related settings.
		/// </summary>
		public bool getIsRestartRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestartParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// The cell is lower-cased before parsing, so a "0X" hex prefix is accepted too. A blank
		/// cell throws.
		/// </summary>
		public int getRestartParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Raw RestartValue text, with no trimming or translation.
		/// </summary>
		public string getRestartValue(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartValue", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Raw text for the restart that follows backup restore.
		/// </summary>
		public string getPostBackupRestoreRestartValue(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostBackupRestoreRestartValue", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Second restart parameter, read by applyConfigToFirmwareUpdateManager only when the
		/// restart conditions include PRE_BOOTLOADER2.
		/// </summary>
		public int getRestart2ParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Restart2Parameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Parsed only after getIsPostBackupRestoreRestartParameterSpecified confirms a non-blank
		/// cell.
		/// </summary>
		public int getPostBackupRestoreRestartParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostBackupRestoreRestartParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Raw value written to the second restart parameter.
		/// </summary>
		public string getRestart2Value(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Restart2Value", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Defaults to one second when the column is missing or the cell is empty. Otherwise the
		/// cell is a whole number of seconds, so "3" gives 00:00:03.
		/// </summary>
		public TimeSpan getRestartDuration(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestartDuration")) return new TimeSpan(0, 0, 1);
			string strDuration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartDuration", a_nUpdateLineIndex);
			if (string.IsNullOrEmpty(strDuration)) return new TimeSpan(0, 0, 1);
			return TimeSpan.FromSeconds(int.Parse(strDuration));
		}

		/// <summary>
		/// Same parsing as getRestartDuration, but the default when the column is missing or empty
		/// is five seconds.
		/// </summary>
		public TimeSpan getPostUpdateDelay(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostUpdateDelay")) return new TimeSpan(0, 0, 5);
			string strDuration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostUpdateDelay", a_nUpdateLineIndex);
			if (string.IsNullOrEmpty(strDuration)) return new TimeSpan(0, 0, 5);
			return TimeSpan.FromSeconds(int.Parse(strDuration));
		}

		/// <summary>
		/// Defaults to zero, meaning no extra wait when nothing is configured.
		/// </summary>
		public TimeSpan getPostPreUpdateWriteParameterDelay(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostPreUpdateWriteParameterDelay")) return new TimeSpan(0, 0, 0);
			string strDuration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostPreUpdateWriteParameterDelay", a_nUpdateLineIndex);
			if (string.IsNullOrEmpty(strDuration)) return new TimeSpan(0, 0, 0);
			return TimeSpan.FromSeconds(int.Parse(strDuration));
		}

		/// <summary>
		/// Same zero default and whole-second parsing as the first pre-update write delay.
		/// </summary>
		public TimeSpan getPostPreUpdate2WriteParameterDelay(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostPreUpdate2WriteParameterDelay")) return new TimeSpan(0, 0, 0);
			string strDuration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostPreUpdate2WriteParameterDelay", a_nUpdateLineIndex);
			if (string.IsNullOrEmpty(strDuration)) return new TimeSpan(0, 0, 0);
			return TimeSpan.FromSeconds(int.Parse(strDuration));
		}

		/// <summary>
		/// Same zero default and whole-second parsing, for the wait after the non-version-checked
		/// writes.
		/// </summary>
		public TimeSpan getPostNonVersionCheckWriteParametersDelay(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostNonVersionCheckWriteParametersDelay")) return new TimeSpan(0, 0, 0);
			string strDuration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostNonVersionCheckWriteParametersDelay", a_nUpdateLineIndex);
			if (string.IsNullOrEmpty(strDuration)) return new TimeSpan(0, 0, 0);
			return TimeSpan.FromSeconds(int.Parse(strDuration));
		}

		/// <summary>
		/// Same zero default and whole-second parsing, for the connected-bootloader wait.
		/// </summary>
		public TimeSpan getConnectedBootloaderWaitTime(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("ConnectedBootloaderWaitTime")) return new TimeSpan(0, 0, 0);
			string strDuration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ConnectedBootloaderWaitTime", a_nUpdateLineIndex);
			if (string.IsNullOrEmpty(strDuration)) return new TimeSpan(0, 0, 0);
			return TimeSpan.FromSeconds(int.Parse(strDuration));
		}

		/// <summary>
		/// The cell is parsed as a RestartConditions name. Enum.TryParse is case-sensitive here and
		/// also accepts a comma-separated list of names, which combines them; this is how
		/// PRE_BOOTLOADER2 can be set together with other conditions. An unknown name, or an empty
		/// or null cell, throws with the offending text in the message.
		/// </summary>
		public CFirmwareUpdateManager.RestartConditions getRestartConditions(int a_nUpdateLineIndex)
		{
			string strRestartConditions = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartConditions", a_nUpdateLineIndex);
			CFirmwareUpdateManager.RestartConditions restartConditions = CFirmwareUpdateManager.RestartConditions.NONE;
			if (!Enum.TryParse(strRestartConditions, out restartConditions)) throw new Exception("Invalid RestartConditions:" + strRestartConditions);
			return restartConditions;
		}

		/// <summary>
		/// A non-blank cell means some parameters are written without a version check.
		/// </summary>
		public bool getIsNonVersionCheckedWriteParameterRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("NonVersionCheckedWriteParameters")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NonVersionCheckedWriteParameters", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Parsed like the other comma-separated ID lists. A blank cell throws, so check the
		/// Required method first.
		/// </summary>
		public int[] getNonVersionCheckedWriteParameterIDs(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NonVersionCheckedWriteParameters", a_nUpdateLineIndex).ToLowerInvariant().Split(',').Select(s => parseParameterID(s)).ToArray();
		}

		/// <summary>
		/// A non-blank PreUpdateCheckParameter turns on the range check that runs before the
		/// update.
		/// </summary>
		public bool getIsPreUpdateCheckRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PreUpdateCheckParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateCheckParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Guards getPostBackupRestoreRestartParameterID, which throws on a blank cell.
		/// </summary>
		public bool getIsPostBackupRestoreRestartParameterSpecified(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostBackupRestoreRestartParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostBackupRestoreRestartParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// The cell is lower-cased and parsed as a single parameter reference.
		/// </summary>
		public int getPreUpdateCheckParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateCheckParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Commas become dots before an invariant-culture parse, so "3,5" and "3.5" both give 3.5.
		/// A value written with a thousands separator, such as "1,000.5", becomes "1.000.5" and
		/// throws.
		/// </summary>
		public double getPreUpdateCheckMinValue(int a_nUpdateLineIndex)
		{
			return double.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateMinValue", a_nUpdateLineIndex).Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parsed the same way as the minimum.
		/// </summary>
		public double getPreUpdateCheckMaxValue(int a_nUpdateLineIndex)
		{
			return double.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateMaxValue", a_nUpdateLineIndex).Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A non-blank RestartCheckParameter turns on polling for a finish value after restart.
		/// </summary>
		public bool getIsRestartCheckRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestartCheckParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartCheckParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Presence test for the first pre-update write.
		/// </summary>
		public bool getIsPreUpdateWriteRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PreUpdateWriteParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateWriteParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Presence test for the second pre-update write.
		/// </summary>
		public bool getIsPreUpdate2WriteRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PreUpdate2WriteParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdate2WriteParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Presence test for the write done after restart.
		/// </summary>
		public bool getPostRestartWriteRequired(int a_nUpdateLineIndex)
		{
			if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostRestartWriteParameter")) return false;
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostRestartWriteParameter", a_nUpdateLineIndex).ToLowerInvariant().Trim() != "";
		}

		/// <summary>
		/// Lower-cased and parsed as one parameter reference. Call only after
		/// getIsRestartCheckRequired returns true.
		/// </summary>
		public int getRestartCheckParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartCheckParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Call only after getIsPreUpdateWriteRequired returns true.
		/// </summary>
		public int getPreUpdateWriteParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateWriteParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Call only after getIsPreUpdate2WriteRequired returns true.
		/// </summary>
		public int getPreUpdate2WriteParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdate2WriteParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Call only after getPostRestartWriteRequired returns true.
		/// </summary>
		public int getPostRestartWriteParameterID(int a_nUpdateLineIndex)
		{
			return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostRestartWriteParameter", a_nUpdateLineIndex).ToLowerInvariant());
		}

		/// <summary>
		/// Raw text, with no trimming or case change, to be compared with the check parameter after
		/// restart.
		/// </summary>
		public string getRestartCheckFinishValue(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartCheckFinishValue", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Raw value to write before the update.
		/// </summary>
		public string getPreUpdateWriteValue(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateWriteValue", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Raw value for the second pre-update write.
		/// </summary>
		public string getPreUpdate2WriteValue(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdate2WriteValue", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Raw value to write after restart.
		/// </summary>
		public string getPostRestartWriteValue(int a_nUpdateLineIndex)
		{
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostRestartWriteValue", a_nUpdateLineIndex);
		}

		/// <summary>
		/// Translated when it starts with "$", since this text is shown to the user.
		/// </summary>
		public string getPreUpdateCheckErrorMessage(int a_nUpdateLineIndex)
		{
			return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateCheckErrorMessage", a_nUpdateLineIndex));
		}

		/// <summary>
		/// Text not starting with "$" is returned as is. Otherwise the rest of the text is looked
		/// up as a key in column 0 of LANGUAGES, and the cell in the chosen language column is
		/// returned. The column is chosen in order: the one named m_strLang, then "eng", then
		/// column 1. For example, "$HELLO" with an unknown language code reads the HELLO row's eng
		/// cell.
		/// </summary>
		private string getTranslatedString(string a_strText)
		{
			if (!a_strText.StartsWith("$", StringComparison.Ordinal)) return a_strText;
			
			CTurboDataTable langTable = m_firmwareUpdateDataSet.getTable("LANGUAGES");
			int nLangColNo = langTable.indexOfColumn(m_strLang);
			if (nLangColNo < 0)
			{
				nLangColNo = langTable.indexOfColumn("eng");
				if (nLangColNo < 0)
				{
					nLangColNo = 1;
				}
			}

			int nRowIndex = langTable.findRowIndex(0, a_strText.Substring(1));
			// An unknown key returns the original text including its "$", so a missing translation
			// stays visible instead of turning empty.
			if (nRowIndex < 0) return a_strText;
			return langTable.getItem(nLangColNo, nRowIndex);
		}

		/// <summary>
		/// The presence of a BOOTLOADERS table switches getPossibleUpdateLineIndexes and
		/// isConnectionPossible from their fixed fallback rules to bootloader-specific rules.
		/// </summary>
		private bool hasBootloadersTable => m_firmwareUpdateDataSet.getTable("BOOTLOADERS") != null;

		/// <summary>
		/// Maps a bootloader version to the FIRMWARE_UPDATES IDs it allows. An unlisted version or
		/// an empty PossibleUpdates cell gives an empty array, meaning nothing is allowed. A cell
		/// like "3,7" gives [3, 7]; these IDs are plain decimal numbers, not "&amp;" references.
		/// </summary>
		private int[] getBootloaderVersionIDs(string a_strRawBootloaderVersion)
		{
			CTurboDataTable bootloaderTable = m_firmwareUpdateDataSet.getTable("BOOTLOADERS");
			if (!bootloaderTable.containsColumn("PossibleUpdates")) return null; //Error handling expects null on old file version.

			int nBootloaderVersionRowIndex = bootloaderTable.findRowIndex("Version", a_strRawBootloaderVersion);
			if (nBootloaderVersionRowIndex < 0) return new int[0];
			string strPossibleUpdate = bootloaderTable.getItem("PossibleUpdates", nBootloaderVersionRowIndex);
			if (string.IsNullOrEmpty(strPossibleUpdate)) return new int[0];
			return strPossibleUpdate.Split(',').Select(s => int.Parse(s)).ToArray();
		}

		/// <summary>
		/// Finds the FIRMWARE_UPDATES rows whose Version matches the device's current version. With
		/// bootloader rules in force, those rows are also filtered by their ID. For example, if the
		/// bootloader allows [3, 7] and rows 0 and 4 match the version with IDs 3 and 5, the result
		/// is [0].
		/// </summary>
		public int[] getPossibleUpdateLineIndexes(string a_strRawCurrentDeviceVersion, string a_strRawBootloaderVersion)
		{
			if (hasBootloadersTable)
			{
				int[] anPossibleUpdateIDs = getBootloaderVersionIDs(a_strRawBootloaderVersion);
				
				// null means the BOOTLOADERS table has no PossibleUpdates column, so the code
				// falls through to version-only matching instead of blocking all updates.
				if (anPossibleUpdateIDs != null)
				{
					// An empty allow-list is final: no rows are returned, even if some match the
					// version.
					if (anPossibleUpdateIDs.Length == 0) return new int[0];
					List<int> lstMatchedRowIndexes = new List<int>();
					foreach (int nRowIndex in m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").findRowIndexes("Version", a_strRawCurrentDeviceVersion))
					{
						// The ID cell must be an integer, or int.Parse throws.
						int nID = int.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ID", nRowIndex));
						if (anPossibleUpdateIDs.Contains(nID))
						{
							lstMatchedRowIndexes.Add(nRowIndex);
						}
					}

					return lstMatchedRowIndexes.ToArray();
				}
			}

			//Old behavior
			return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").findRowIndexes("Version", a_strRawCurrentDeviceVersion).ToArray();
		}

		/// <summary>
		/// PossibleConnections holds comma-separated connection-name prefixes for a bootloader
		/// version. Items are not trimmed, so a space after a comma becomes part of the prefix. An
		/// unknown version gives no prefixes.
		/// </summary>
		private string[] getBootloaderPossibleConnections(string a_strRawBootloaderVersion)
		{
			CTurboDataTable bootloaderTable = m_firmwareUpdateDataSet.getTable("BOOTLOADERS");
			int nBootloaderVersionRowIndex = bootloaderTable.findRowIndex("Version", a_strRawBootloaderVersion);
			if (nBootloaderVersionRowIndex < 0) return new string[0];
			string strPossibleConnections = bootloaderTable.getItem("PossibleConnections", nBootloaderVersionRowIndex);
			if (string.IsNullOrEmpty(strPossibleConnections)) return new string[0];
			return strPossibleConnections.Split(',');
		}

		public bool isConnectionPossible(string a_strConnection, string a_strRawBootloaderVersion)
		{
			if (hasBootloadersTable)
			{
				// The connection is allowed when its name starts with any listed prefix, compared
				// ordinally and case-sensitively. For example, "usb3" passes with ["com", "usb"],
				// and any connection fails for a bootloader version that isn't listed.
				return getBootloaderPossibleConnections(a_strRawBootloaderVersion).Any(strPossibleConnection => a_strConnection.StartsWith(strPossibleConnection, StringComparison.Ordinal));
			}
			else
			{
				// Without a BOOTLOADERS table, a fixed set of prefixes applies. "winusb" is listed
				// separately because it does not start with "usb".
				return a_strConnection.StartsWith("com", StringComparison.Ordinal) || a_strConnection.StartsWith("usb", StringComparison.Ordinal) || a_strConnection.StartsWith("winusb", StringComparison.Ordinal);
			}
		}

		/// <summary>
		/// An update counts as available when variant 0 resolves to a non-empty file name. Without
		/// a variant table, that is the translated File cell of the row.
		/// </summary>
		public bool isUpdateAvailable(int a_nUpdateLineIndex)
		{
			return !string.IsNullOrEmpty(getFirmwareFile(a_nUpdateLineIndex, 0));
		}

		/// <summary>
		/// Copies one update row's settings onto the manager. Each optional group (UDP restore,
		/// reset, restart, post-restore restart, non-version-checked writes, pre-update check,
		/// restart check, pre- and post-restart writes) is assigned only when its Required test is
		/// true; otherwise the manager's existing value for that group is left as it was. Every
		/// referenced parameter ID is looked up in the current parameter table at this point.
		/// </summary>
		public void applyConfigToFirmwareUpdateManager(CFirmwareUpdateManager a_firmwareUpdateManager, int a_nUpdateLineIndex, int a_nVariant)
		{
			// The file name is joined to the database's ModuleDirectory value. Path.Combine
			// returns the second part alone when it is an absolute path, so a rooted file name in
			// the config bypasses the module directory.
			a_firmwareUpdateManager.fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getFirmwareFile(a_nUpdateLineIndex, a_nVariant));
			a_firmwareUpdateManager.needsDataBackup = getNeedsDataBackup(a_nUpdateLineIndex);
			a_firmwareUpdateManager.skipBackupRestore = getSkipBackupRestore(a_nUpdateLineIndex);
			if (getIsRestoreUDPBroadcastParametersRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.restoreUDPBroadcastParameter = getRestoreUDPBroadcastParameterIDs(a_nUpdateLineIndex).Select(nID => m_database.currentParameterTable.parameters[nID]).ToArray();
			}
			a_firmwareUpdateManager.versionCheckOnBackupRestore = getVersionCheckOnBackupRestore(a_nUpdateLineIndex);
			a_firmwareUpdateManager.userLevel = getUserLevel(a_nUpdateLineIndex);
			a_firmwareUpdateManager.updatedVERVersion = getUpdatedVERVersion(a_nUpdateLineIndex);
			if (getIsResetRequired(a_nUpdateLineIndex))
			{
				// The reset parameters, values and durations are assigned as three parallel arrays
				// taken from separate cells.
				a_firmwareUpdateManager.resetParameter = getResetParameterIDs(a_nUpdateLineIndex).Select(nID => m_database.currentParameterTable.parameters[nID]).ToArray();
				a_firmwareUpdateManager.resetValue = getResetValues(a_nUpdateLineIndex);
				a_firmwareUpdateManager.resetDuration = getResetDurations(a_nUpdateLineIndex);
			}
			if (getIsRestartRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.restartParameter = m_database.currentParameterTable.parameters[getRestartParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.restartValue = getRestartValue(a_nUpdateLineIndex);
				a_firmwareUpdateManager.restartConditions = getRestartConditions(a_nUpdateLineIndex);
				a_firmwareUpdateManager.restartDuration = getRestartDuration(a_nUpdateLineIndex);
				// The second restart parameter is read only when the parsed conditions include the
				// PRE_BOOTLOADER2 flag, so Restart2 cells are ignored for other conditions.
				if ((a_firmwareUpdateManager.restartConditions & CFirmwareUpdateManager.RestartConditions.PRE_BOOTLOADER2) == CFirmwareUpdateManager.RestartConditions.PRE_BOOTLOADER2)
				{
					a_firmwareUpdateManager.restartParameter2 = m_database.currentParameterTable.parameters[getRestart2ParameterID(a_nUpdateLineIndex)];
					a_firmwareUpdateManager.restartValue2 = getRestart2Value(a_nUpdateLineIndex);
				}
			}
			if (getIsPostBackupRestoreRestartParameterSpecified(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.postBackupRestoreRestartParameter = m_database.currentParameterTable.parameters[getPostBackupRestoreRestartParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.postBackupRestoreRestartValue = getPostBackupRestoreRestartValue(a_nUpdateLineIndex);
			}
			// The four delays are always assigned, and their defaults (5 s after the update,
			// otherwise zero) apply when the cells are missing.
			a_firmwareUpdateManager.postUpdateDelay = getPostUpdateDelay(a_nUpdateLineIndex);
			a_firmwareUpdateManager.postPreUpdateWriteParameterDelay = getPostPreUpdateWriteParameterDelay(a_nUpdateLineIndex);
			a_firmwareUpdateManager.postPreUpdate2WriteParameterDelay = getPostPreUpdate2WriteParameterDelay(a_nUpdateLineIndex);
			a_firmwareUpdateManager.postNonVersionCheckWriteParametersDelay = getPostNonVersionCheckWriteParametersDelay(a_nUpdateLineIndex);
			if (getIsNonVersionCheckedWriteParameterRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.nonVersionCheckedWriteParameters = getNonVersionCheckedWriteParameterIDs(a_nUpdateLineIndex).Select(nID => m_database.currentParameterTable.parameters[nID]).ToArray();
			}
			if (getIsPreUpdateCheckRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.preUpdateCheckParameter = m_database.currentParameterTable.parameters[getPreUpdateCheckParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.preUpdateMinValue = getPreUpdateCheckMinValue(a_nUpdateLineIndex);
				a_firmwareUpdateManager.preUpdateMaxValue = getPreUpdateCheckMaxValue(a_nUpdateLineIndex);
				a_firmwareUpdateManager.preUpdateCheckErrorMessage = getPreUpdateCheckErrorMessage(a_nUpdateLineIndex);
			}
			if (getIsRestartCheckRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.restartCheckParameter = m_database.currentParameterTable.parameters[getRestartCheckParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.restartCheckFinishValue = getRestartCheckFinishValue(a_nUpdateLineIndex);
			}
			
			// These messages are always assigned, possibly as null, so they overwrite any earlier
			// value on the manager.
			a_firmwareUpdateManager.firmwareUpdate2Message = getFirmwareUpdate2Message(a_nUpdateLineIndex);
			a_firmwareUpdateManager.postFirmwareUpdate2Message = getPostFirmwareUpdate2Message(a_nUpdateLineIndex);

			// fileName2 is also always assigned. It is joined to the module directory only when
			// non-empty, so null or empty values stay unchanged.
			a_firmwareUpdateManager.fileName2 = getFirmwareFile2(a_nUpdateLineIndex);
			if (!string.IsNullOrEmpty(a_firmwareUpdateManager.fileName2)) a_firmwareUpdateManager.fileName2 = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, a_firmwareUpdateManager.fileName2);

			if (getIsPreUpdateWriteRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.preUpdateWriteParameter = m_database.currentParameterTable.parameters[getPreUpdateWriteParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.preUpdateWriteValue = getPreUpdateWriteValue(a_nUpdateLineIndex);
			}
			if (getIsPreUpdate2WriteRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.preUpdate2WriteParameter = m_database.currentParameterTable.parameters[getPreUpdate2WriteParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.preUpdate2WriteValue = getPreUpdate2WriteValue(a_nUpdateLineIndex);
			}
			if (getPostRestartWriteRequired(a_nUpdateLineIndex))
			{
				a_firmwareUpdateManager.postRestartWriteParameter = m_database.currentParameterTable.parameters[getPostRestartWriteParameterID(a_nUpdateLineIndex)];
				a_firmwareUpdateManager.postRestartWriteValue = getPostRestartWriteValue(a_nUpdateLineIndex);
			}

			// Always assigned, with a zero wait when not configured.
			a_firmwareUpdateManager.connectedBootloaderWaitTime = getConnectedBootloaderWaitTime(a_nUpdateLineIndex);
		}

		/// <summary>
		/// Tables loaded once by the constructor; every getter reads from them.
		/// </summary>
		private CTurboDataSet m_firmwareUpdateDataSet;
		/// <summary>
		/// Source of parameter objects (currentParameterTable) and of the ModuleDirectory used for
		/// firmware file paths.
		/// </summary>
		private IBaseDatabase m_database;
		/// <summary>
		/// Column name looked up first in the LANGUAGES table when translating "$" keys.
		/// </summary>
		private string m_strLang;
	}
}
