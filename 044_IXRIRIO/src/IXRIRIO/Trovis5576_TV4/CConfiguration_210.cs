/*
 * Static hooks for a controller parameter database: edit, convert, post-read and post-edit
 * callbacks that the host calls with a list of tree items, plus routines that keep a byte image of
 * the controller in step with those items. Most image work follows one pattern:
 * ReglerAbbildGenerieren fills an image from the items using the SPP table, a RENVOTIX_210 routine
 * changes the image, and ReglerdatenImportieren writes it back into the items.
 * UpdateAfterUpload_200 dispatches on the host action; it loads the SPP table on first use and
 * reads a device image file and a conversion file kept under the local application data folder.
 * The hooks share state through static fields, most of all m_bVerriegelungenBerechnen, which an
 * image-changing hook clears so that the next recalculation is skipped once and the flag is set
 * back to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.Serialization;
using TrovisDllGemeinsameKlassen;
using IXRIRIO;
using IXRIRIO.GalvaVio;
using System.Xml.XPath;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.RENVOTIXAnbindung_210;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.Trovis5576_TV4
{
    /// <summary>
    /// Holds only static state, so every field below lives for the whole process and is shared by
    /// all hooks and by every call of the same hook.
    /// </summary>
    public static class CConfiguration_210
    {

        /// <summary>
        /// Nine entries holding the values 1 to 9 in order.
        /// </summary>
        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Ten entries indexed 0 to 9; indexes 0 and 1 hold 0 and the others hold multiples of 24
        /// that are not in ascending order (index 3 holds 168, index 4 holds 48).
        /// </summary>
        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        /// <summary>
        /// SPPDictionaryErzeugen opens this file in the parent of the module directory; the element
        /// path it selects spells out the table name itself and does not read m_strTable.
        /// </summary>
        public static string m_strDataBase = "KTSPP5576.xml";
        public static string m_strTable = "SSP_SPP_5576_210";

        /// <summary>
        /// Starts at DateTime.MinValue so the first online PreReadDirectoryOnline call finds more
        /// than 60 seconds elapsed and reads from the device at once.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = System.DateTime.MinValue;

        /// <summary>
        /// Acts as a skip-once signal: hooks that already imported a fresh image set it to false,
        /// and the next place that would recalculate skips that work and sets it back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Becomes true once PreReadDirectoryOnline has settled whether to convert; from then on
        /// later calls reuse m_bConversionOnline without asking again, and nothing in this class
        /// sets it back to false.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Holds the outcome of the conversion decision; both image-reading paths set it to false
        /// when the device image file cannot be used.
        /// </summary>
        public static bool m_bConversionOnline = true;

        /// <summary>
        /// SPP Tabelle (Index = SPP-ID)
        /// </summary>
        public static Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;

        /// <summary>
        /// Zuordnungsliste Eeprom-Adresse <-> SPP-Id
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;

        /// <summary>
        /// Maps an image byte offset to the byte the version conversion produced there;
        /// AbbilderVergleichen fills it, KonvertierungenSichern and KonvertierungenLaden move it to
        /// and from a file, and a new document sets it to null.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values keyed by parameter id, built on the first GetDefaultValue call
        /// and kept for the rest of the process.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Values for these ids replace whatever the cold-start image gives when GetDefaultValue
        /// builds its cache.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
        {
            {10018, "10"},
            {10020, "50"},
            {10021, "10"},
            {10023, "50"},
            {10024, "10"},
            {10026, "50"}
        };

        /// <summary>
        /// Toggles between the two LoadFile passes of UpdateAfterUpload_200: false means the next
        /// LoadFile call is the first pass, true means it is the second.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set during the second LoadFile pass when the indicator item still holds the value the
        /// first pass put there.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Written as the first Int32 of the conversion file and checked when it is read back; a
        /// file with any other first value is rejected.
        /// </summary>
        private const int KONVERTIERUNGEN_KENNUNG = 0x564E4F4B;

        #region Dictionaries erzeugen
        /// <summary>
        /// erzeugt ein Dictionary für die SPP:
        /// SPP Tabelle (Index = SPP-ID)
        /// </summary>
        /// <param name="sPath">Pfad zur SPP Tabelle</param>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // The path is joined with a backslash and "..", so the XML file is expected one
            // directory above sPath, not inside it.
            String sDB = sPath + "\\..\\";
            XPathDocument document = new XPathDocument(sDB + m_strDataBase);
            XPathNavigator navigator = document.CreateNavigator();

            // Each matching element becomes one DB_ENTRY; its child elements are matched by exact,
            // case-sensitive name and unknown children are ignored.
            XPathNodeIterator iterator = navigator.Select("/_KTSPP5576/SSP_SPP_5576_210");

            // jetzt alle SPP Einträge übertragen
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (iterator.MoveNext())
            {
                DB_ENTRY temp = new DB_ENTRY();
                XPathNodeIterator iterator2 = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (iterator2.MoveNext())
                {
                    if (string.Compare(iterator2.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 throws FormatException for text that is not a whole
                        // number; an entry with no Position element keeps the default position 0.
                        temp.nPos = Convert.ToInt32(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Typ_SPP") == 0)
                    {
                        temp.strType = iterator2.Current.Value;
                    }
                    else if (string.Compare(iterator2.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean on a string accepts only "True" or "False" in any
                        // case; values such as "1" or "0" throw FormatException.
                        temp.bOnlineRead = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Offline-Read") == 0)
                    {
                        temp.bOfflineRead = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Online-Write") == 0)
                    {
                        temp.bOnlineWrite = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Offline-Write") == 0)
                    {
                        temp.bOfflineWrite = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Online-Reset") == 0)
                    {
                        temp.bOnlineReset = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "SPP_ID") == 0)
                    {
                        temp.strSPP_ID = iterator2.Current.Value;
                    }
                    else if (string.Compare(iterator2.Current.Name, "ID") == 0)
                    {
                        temp.strID = iterator2.Current.Value;
                    }
                    else
                    {
                        // no entry found
                    }
                }
                // Every entry needs a Typ_SPP element, since IndexOf is called on it. The text is
                // split at the first colon only, so "A:B:C" gives strType "A" and strSubType
                // "B:C", while "A" gives strType "A" and an empty subtype.
                int pos = temp.strType.IndexOf(':');
                if (pos == -1)
                    temp.strSubType = "";
                else
                {
                    temp.strSubType = temp.strType.Substring(pos + 1);
                    temp.strType = temp.strType.Substring(0, pos);
                }
                // SPP_ID must be a unique whole number; a repeated ID makes Add throw
                // ArgumentException and stops the load with the table half filled.
                m_dbSPPTabelle.Add(Convert.ToInt32(temp.strSPP_ID), temp);

                // Groups SPP IDs by position, so several IDs can share one position: entries with
                // IDs 7 and 9 both at position 120 give the key 120 the list [7, 9] in file order.
                if (m_dbEEAdrSPPIds.ContainsKey(temp.nPos))
                {
                    m_dbEEAdrSPPIds[temp.nPos].Add(int.Parse(temp.strSPP_ID));
                }
                else
                {
                    List<int> tmp = new List<int>();
                    tmp.Add(int.Parse(temp.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(temp.nPos, tmp);
                }
            }
        }

        /// <summary>
        /// Parses the same element layout as SPPDictionaryErzeugen but from a full file path, keys
        /// the result by the SPP_ID text rather than a number, builds no position index and leaves
        /// the static tables untouched.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument document = new XPathDocument(sPath);
            XPathNavigator navigator = document.CreateNavigator();

            XPathNodeIterator iterator = navigator.Select("/_KTSPP5576/SSP_SPP_5576_210");

            // jetzt alle SPP Einträge übertragen
            Dictionary<string, DB_ENTRY> retval = new Dictionary<string, DB_ENTRY>();
            while (iterator.MoveNext())
            {
                DB_ENTRY temp = new DB_ENTRY();
                XPathNodeIterator iterator2 = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (iterator2.MoveNext())
                {
                    if (string.Compare(iterator2.Current.Name, "Position") == 0)
                    {
                        temp.nPos = Convert.ToInt32(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Typ_SPP") == 0)
                    {
                        temp.strType = iterator2.Current.Value;
                    }
                    else if (string.Compare(iterator2.Current.Name, "Online-Read") == 0)
                    {
                        temp.bOnlineRead = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Offline-Read") == 0)
                    {
                        temp.bOfflineRead = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Online-Write") == 0)
                    {
                        temp.bOnlineWrite = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Offline-Write") == 0)
                    {
                        temp.bOfflineWrite = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "Online-Reset") == 0)
                    {
                        temp.bOnlineReset = Convert.ToBoolean(iterator2.Current.Value);
                    }
                    else if (string.Compare(iterator2.Current.Name, "SPP_ID") == 0)
                    {
                        temp.strSPP_ID = iterator2.Current.Value;
                    }
                    else if (string.Compare(iterator2.Current.Name, "ID") == 0)
                    {
                        temp.strID = iterator2.Current.Value;
                    }
                    else
                    {
                        // no entry found
                    }
                }
                int pos = temp.strType.IndexOf(':');
                if (pos == -1)
                    temp.strSubType = "";
                else
                {
                    temp.strSubType = temp.strType.Substring(pos + 1);
                    temp.strType = temp.strType.Substring(0, pos);
                }
                // Keys are compared as strings, so "07" and "7" count as different IDs; only an
                // exact repeat throws ArgumentException.
                retval.Add(temp.strSPP_ID, temp);
            }
            return retval;
        }
        #endregion

        #region Anlage als Uploadanlage 200
        /// <summary>
        /// Rebuilds the plant data from the items: CObject5579_210 extracts the common data,
        /// applies the preset for a changed plant number, recomputes its configuration and writes
        /// every section back in a fixed order. The whole body sits in a try whose catch is empty,
        /// so any failure goes unreported and the method returns true in every case.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                String strVersion = String.Format("{0:d}", CGlobals.g_iUserLevel);
                CDataManager dataManager = new CDataManager(a_data);

                CObject5579_210 mOBJ = new CObject5579_210();
                mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                mOBJ.ExtractCommonData(ref dataManager);

                // Presets are applied only when the plant number differs from the previous one; a
                // number without a case here, such as 14, leaves the extracted configuration as it
                // is.
                if (mOBJ.conf.anlagen_nummer_intern != mOBJ.conf.anlagen_nummer_vorherige)
                {
                    switch (mOBJ.conf.anlagen_nummer_intern)
                    {
                        case 10: mOBJ.anlagen_vorgabe_10(); break;
                        case 11: mOBJ.anlagen_vorgabe_11(); break;
                        case 12: mOBJ.anlagen_vorgabe_12(); break;
                        case 13: mOBJ.anlagen_vorgabe_13(); break;
                        case 15: mOBJ.anlagen_vorgabe_15(); break;
                        case 16: mOBJ.anlagen_vorgabe_16(); break;
                        case 19: mOBJ.anlagen_vorgabe_19(); break;
                        case 20: mOBJ.anlagen_vorgabe_20(); break;
                        case 21: mOBJ.anlagen_vorgabe_21(); break;
                        case 22: mOBJ.anlagen_vorgabe_22(); break;
                        case 23: mOBJ.anlagen_vorgabe_23(); break;
                        case 30: mOBJ.anlagen_vorgabe_30(); break;
                        case 31: mOBJ.anlagen_vorgabe_31(); break;
                        case 32: mOBJ.anlagen_vorgabe_32(); break;
                        case 33: mOBJ.anlagen_vorgabe_33(); break;
                        case 35: mOBJ.anlagen_vorgabe_35(); break;
                        case 40: mOBJ.anlagen_vorgabe_40(); break;
                        case 41: mOBJ.anlagen_vorgabe_41(); break;
                        case 45: mOBJ.anlagen_vorgabe_45(); break;
                        case 100: mOBJ.anlagen_vorgabe_100(); break;
                        case 101: mOBJ.anlagen_vorgabe_101(); break;
                        case 110: mOBJ.anlagen_vorgabe_110(); break;
                        case 111: mOBJ.anlagen_vorgabe_111(); break;
                        case 112: mOBJ.anlagen_vorgabe_112(); break;
                        case 116: mOBJ.anlagen_vorgabe_116(); break;
                        case 119: mOBJ.anlagen_vorgabe_119(); break;
                    }
                }
                // The setup calls must come before the Update calls, because the Update methods
                // write data that these calls derive from the configuration.
                mOBJ.SetzeAnlagenFunktionsweise();
                mOBJ.setup_co_daten();
                mOBJ.setup_pa_daten();

                mOBJ.UpdateCommonData(ref dataManager);

                string sText;
                string strDummy;

                // The relative moves add up to +1 per pass, given that each extract and add step
                // advances by one item: from start position p, the extract reads p+w, the move
                // reaches p+w+166 and the add writes there, so item w is copied to item w+166 for
                // w from 0 to 165.
                for (int w = 0; w < 166; w++) // 166 Bytes
                {
                    sText = dataManager.ExtractString();
                    dataManager.MoveIterator(165);
                    dataManager.AddString(sText, 0, 2);
                    dataManager.MoveIterator(-166);
                }

                mOBJ.UpdateConfData(ref dataManager);
                // Same copy pattern with a distance of 90: item w after the configuration block is
                // copied to item w+90 for w from 0 to 89.
                for (int w = 0; w < 90; w++)
                {
                    strDummy = dataManager.ExtractString();
                    dataManager.MoveIterator(89);
                    dataManager.AddString(strDummy, 0, 2);
                    dataManager.MoveIterator(-90);
                }


                mOBJ.UpdatePA1Data(ref dataManager);
                mOBJ.UpdatePA2Data(ref dataManager);
                mOBJ.UpdatePA4Data(ref dataManager);
                mOBJ.UpdatePA5Data(ref dataManager);
                mOBJ.UpdateFuehlerData(ref dataManager);

                // The user level comes from the item that follows the sensor data, so this read
                // must stay after UpdateFuehlerData for the position to match.
                mOBJ.m_iUserLevel = dataManager.ExtractInt();
                mOBJ.UpdateTreeItems(ref dataManager);
            }
            catch (Exception)
            {

            }
            return true;
        }
        #endregion Anlage als Uploadanlage 200

        #region Anlage als Downloadanlage 200

        /// <summary>
        /// Does the same plant update as Set_Anlage_200 without the try, without
        /// SetzeAnlagenFunktionsweise and without the two copy loops, so exceptions reach the
        /// caller here.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String strVersion = String.Format("{0}", CGlobals.g_iUserLevel);
            CDataManager dataManager = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            mOBJ.ExtractCommonData(ref dataManager);

            if (mOBJ.conf.anlagen_nummer_intern != mOBJ.conf.anlagen_nummer_vorherige)
            {
                switch (mOBJ.conf.anlagen_nummer_intern)
                {
                    case 10: mOBJ.anlagen_vorgabe_10(); break;
                    case 11: mOBJ.anlagen_vorgabe_11(); break;
                    case 12: mOBJ.anlagen_vorgabe_12(); break;
                    case 13: mOBJ.anlagen_vorgabe_13(); break;
                    case 15: mOBJ.anlagen_vorgabe_15(); break;
                    case 16: mOBJ.anlagen_vorgabe_16(); break;
                    case 19: mOBJ.anlagen_vorgabe_19(); break;
                    case 20: mOBJ.anlagen_vorgabe_20(); break;
                    case 21: mOBJ.anlagen_vorgabe_21(); break;
                    case 22: mOBJ.anlagen_vorgabe_22(); break;
                    case 23: mOBJ.anlagen_vorgabe_23(); break;
                    case 30: mOBJ.anlagen_vorgabe_30(); break;
                    case 31: mOBJ.anlagen_vorgabe_31(); break;
                    case 32: mOBJ.anlagen_vorgabe_32(); break;
                    case 33: mOBJ.anlagen_vorgabe_33(); break;
                    case 35: mOBJ.anlagen_vorgabe_35(); break;
                    case 40: mOBJ.anlagen_vorgabe_40(); break;
                    case 41: mOBJ.anlagen_vorgabe_41(); break;
                    case 45: mOBJ.anlagen_vorgabe_45(); break;
                    case 100: mOBJ.anlagen_vorgabe_100(); break;
                    case 101: mOBJ.anlagen_vorgabe_101(); break;
                    case 110: mOBJ.anlagen_vorgabe_110(); break;
                    case 111: mOBJ.anlagen_vorgabe_111(); break;
                    case 112: mOBJ.anlagen_vorgabe_112(); break;
                    case 116: mOBJ.anlagen_vorgabe_116(); break;
                    case 119: mOBJ.anlagen_vorgabe_119(); break;
                }
            }
            mOBJ.setup_co_daten();
            mOBJ.setup_pa_daten();

            mOBJ.UpdateCommonData(ref dataManager);
            mOBJ.UpdateConfData(ref dataManager);
            mOBJ.UpdatePA1Data(ref dataManager);
            mOBJ.UpdatePA2Data(ref dataManager);
            mOBJ.UpdatePA4Data(ref dataManager);
            mOBJ.UpdatePA5Data(ref dataManager);
            mOBJ.UpdateFuehlerData(ref dataManager);
            mOBJ.m_iUserLevel = dataManager.ExtractInt();
            // The level read from the item one line earlier is replaced at once by the database
            // user level; the extract is kept so that UpdateTreeItems starts after that item.
            mOBJ.m_iUserLevel = mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            mOBJ.UpdateTreeItems(ref dataManager);

            return true;
        }

        #endregion Anlage als Downloadanlage 200

        #region Load RENVOTIXLoader
        /// <summary>
        /// The sender must be an IBaseDatabase, since the cast throws InvalidCastException for
        /// anything else; the handler reloads the language file from the module directory in the
        /// database's current language.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(), db.language);
        }
        #endregion Load RENVOTIXLoader

        #region Edit Functions
        /// <summary>
        /// Builds an image from the items, runs RENVOTIXGetVerriegelungen, writes the result back,
        /// and then stores the whole image compressed into the value of parameter 9999; the
        /// LoadFile path of UpdateAfterUpload_200 reads that value back. Needs m_dbSPPTabelle
        /// loaded and parameters 2, 3 and 9999 present in the current table.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            AppDatenaustausch.CompleteAbbildHeader header = new AppDatenaustausch.CompleteAbbildHeader();
            header.type = 5576;
            // The casts to ushort keep only the low 16 bits, so a value of 70000 would be stored
            // as 4464.
            header.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            header.hwVersion = 0;
            header.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            header.serialHi = 0;

            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(reglerAbbild.aDatentraegerabbild, header);
        }


        /// <summary>
        /// Main post-upload hook, driven by the host's current action. A new document saves a
        /// cold-start image; Start wires the host events; Read and All check and possibly convert a
        /// device image; ReadMemoryModule fixes several values; LoadFile runs in two passes; any
        /// other action recalculates offline. Unless it leaves early, it ends by refreshing the
        /// compressed image in parameter 9999.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // tell the start setup dialog that we're modified
            IApplicationRemoteControl remotecontrol2 = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bModified = remotecontrol2.isModified();

            if (Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory) == false)
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action pAction;
            bool bFileLoading = false;
            // The SPP table is loaded only once; later calls reuse it even if the module directory
            // has changed.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            try
            {
                IOperatingMode operatingMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;
                int iUserLevel = operatingMode.getUserLevel();
                pAction = operatingMode.getAction();

                IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
                bool bOnlineMode = remotecontrol.isOnlineMode;

                // This test is separate from the chain that starts below, so a new document also
                // falls into that chain's last branch and is recalculated there when offline.
                if (pAction == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_210.RENVOTIXReglerKaltstart(ref reglerAbbild);
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(reglerAbbild.aDatentraegerabbild);
                }

                if (pAction == TTV4Action.Start)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);

                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // Reading the first item's communicationItem doubles as a guard: if that
                    // throws, for example on an empty list, the hook returns true at once and
                    // skips the parameter 9999 refresh and the modified-state handling at the end.
                    bool bCommunicationItem2 = false;
                    try
                    {
                        if (a_data[0].communicationItem != null)
                        {
                            bCommunicationItem2 = false;
                        }
                    }
                    catch (Exception)
                    {
                        bCommunicationItem2 = true;
                        return true;
                    }




                    // Offline start has no device to read, so the items are filled from a
                    // cold-start image; RENVOTIXGetVerriegelungen is not run because those values
                    // come from the file later.
                    if (bOnlineMode == false)
                    {
                        bFileLoading = true;
                        RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_210.RENVOTIXReglerKaltstart(ref reglerAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        //verriegelungen werden ebenfalls von Datei geladen!
                    }
                }
                else if ((pAction == TTV4Action.Read || pAction == TTV4Action.All) && CMain.m_readWholeDeviceCommand == true)
                {
                    // The whole-device command is consumed here, so a second Read or All call
                    // without a new command takes the last branch instead.
                    CMain.m_readWholeDeviceCommand = false;

                    RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    CConfiguration_210.SpeicherabbildRegler Speicherabbild = DatenabbildVonDateiAuslesen();
                    int versionswert = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // Firmware values below 132, and 255 (read as unset), force the version word
                    // at offset 1578 to 131 before the conversion runs, when the image was
                    // read.
                    if (Speicherabbild.enStatus == CConfiguration_210.StatusAbbildAuslesen.AllesOK && (versionswert < 132 || versionswert == 255))
                    {
                        Speicherabbild.anSpeicherabbild[1578] = 131;
                    }
                    // When the file could not be read, anSpeicherabbild is null; the else branch
                    // below puts a fresh image in its place before the image is used.
                    pReglerabbild.aDatentraegerabbild = Speicherabbild.anSpeicherabbild;
                    if (Speicherabbild.enStatus == CConfiguration_210.StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild reglerAbbildAktuellerFWSolltMit0Aktualisiert = new RENVOTIXAnbindung.Reglerabbild(1);

                        // An image taken over a direct connection is used as read; for
                        // memory-module images, parts are first replaced from a cold-start image.
                        if (Speicherabbild.nAbbildTyp == CConfiguration_210.TypDatenabbild.Direktverbindung)
                        { }
                        else
                        {
                            RENVOTIXAnbindung.Reglerabbild StandardReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_210.RENVOTIXReglerKaltstart(ref StandardReglerAbbild);
                            //2014 - Die Treeitems bzgl. Protokolliersperren,Kennlinienorm, PI-Regelung werden beim Lesen der Anlage ausgelesen
                            //müssen daher unbedingt bei der Anlagenkonvertierung ausgenommen werden.
                            List<int> aParameterVonAnlageAusgenommen = new List<int>() {
                        513,514,515,517,518,519,521,522,523,524,525,528,529,530,531,572,573,574,578,579,580
                    };
                            // Covers offsets 512 to 749 (512 + 237): each byte in that range is
                            // taken from the cold-start image unless its offset is in the
                            // exclusion list, so, for example, 516 is replaced while 517 keeps the
                            // device value.
                            for (int i = 0; i < 238; i++)
                            {
                                int offset = 512;
                                if (!aParameterVonAnlageAusgenommen.Contains(i + offset))
                                    pReglerabbild.aDatentraegerabbild[i + offset] = StandardReglerAbbild.aDatentraegerabbild[i + offset];
                            }
                            if (Speicherabbild.nAbbildTyp == CConfiguration_210.TypDatenabbild.SpeichermodulGross)
                            { }
                            // For the small module, 152 bytes from offset 2048 (offsets 2048 to
                            // 2199) also come from the cold-start image.
                            if (Speicherabbild.nAbbildTyp == CConfiguration_210.TypDatenabbild.SpeichermodulKlein)
                                Buffer.BlockCopy(StandardReglerAbbild.aDatentraegerabbild, 2048, pReglerabbild.aDatentraegerabbild, 2048, 152);// Leistungsdaten auch von der Defaultanlage nehmen!
                            // Offsets 2200 to 4095 (1896 bytes) are replaced for every
                            // memory-module image, which reaches the end of the 4096-byte image.
                            Buffer.BlockCopy(StandardReglerAbbild.aDatentraegerabbild, 2200, pReglerabbild.aDatentraegerabbild, 2200, 1896);

                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
                        }
                        // Both variables now refer to the same array. The conversion therefore
                        // changes pReglerabbild's bytes as well, unless RENVOTIXVersionskonvertierung
                        // replaces the array it is given.
                        reglerAbbildAktuellerFWSolltMit0Aktualisiert.aDatentraegerabbild = pReglerabbild.aDatentraegerabbild;
                        RENVOTIX_210.RENVOTIXVersionskonvertierung(ref reglerAbbildAktuellerFWSolltMit0Aktualisiert);

                        // AbbilderVergleichen also refills and saves m_dKonvertierungen, so this
                        // test records the differences even when no conversion follows.
                        if (!AbbilderVergleichen(pReglerabbild.aDatentraegerabbild, reglerAbbildAktuellerFWSolltMit0Aktualisiert.aDatentraegerabbild))
                        {
                            ITreeItem FWsollt = a_data[0].database.currentParameterTable.parameters[2];
                            string modulFWVersion = FWsollt.defaultValue;
                            // The module's default firmware value is shown as hundredths with a
                            // point, so "210" becomes "2.10".
                            modulFWVersion = String.Format(new CultureInfo("en-US"), "{0:F2}", (int.Parse(modulFWVersion) / 100.0));
                            string check1 = "";
                            string check2 = "";
                            string check3 = "";
                            string check4 = "";
                            CWPFLanguageResourceManager mgr2 = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            check1 = mgr2.getString("strVersionConversionCompatible");
                            check2 = mgr2.getString("strVersionConversionCompatibleDesc");
                            check3 = mgr2.getString("strVersionConvertButton");
                            check4 = mgr2.getString("strCancelButton");

                            string deviceFWversion = String.Format(new CultureInfo("en-US"), "{0:F2}", (BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578) / 100.0));
                            bool q;

                            // When CMain.SameDecade holds for the two values, the conversion runs
                            // without asking, but only if the values differ; otherwise the user is
                            // asked, and only the first button (convert) keeps q true.
                            if (CMain.SameDecade(BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578), int.Parse(FWsollt.defaultValue)))
                            {
                                q = !(BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578) == int.Parse(FWsollt.defaultValue));
                            }
                            else
                            {
                                q = true;
                                if (CMessageBox.Show(check1, check2.Replace("$DEVICEVERSION$", deviceFWversion).Replace("$MODULVERSION$", modulFWVersion), a_applicationInfo.applicationTitle,
                                    new string[] { check3, check4 }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                {
                                    //"Cancel"
                                    q = false;
                                }

                            }

                            if (q)
                            {
                                // Adopting the converted image and clearing
                                // m_bVerriegelungenBerechnen makes the block below skip one
                                // recalculation and set the flag back to true.
                                pReglerabbild.aDatentraegerabbild = reglerAbbildAktuellerFWSolltMit0Aktualisiert.aDatentraegerabbild;
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                    }
                    else
                    {
                        // With no usable image file, a blank image is used and online conversion
                        // is switched off; the block below then fills this image from the items.
                        pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager mgr2 = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string check2 = "";
                        string check4 = mgr2.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref check2);
                        CMessageBox.Show(check2, check4, MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }

                    // Consumes the skip-once flag: true recalculates from the items, false skips
                    // the work and resets the flag for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
                        RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (pAction == TTV4Action.ReadMemoryModule)
                {
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // Only these six communication IDs are changed: a value of "0"
                                // read from the memory module becomes "2", and any other value is
                                // left as it is. An exception for one item is caught so the loop
                                // goes on with the next.
                                if ((item.communicationItem == "178") || (item.communicationItem == "181") || //Pumpenredundanz
                                (item.communicationItem == "184") || (item.communicationItem == "361") || //App1Menge1Begrenzung
                                (item.communicationItem == "364") || (item.communicationItem == "367"))   //App2Menge1Begrenzung
                                {
                                    if (item.Value == "0")
                                        item.Value = "2";
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    SanityCheckGeraetAusgelesen(a_data);

                }
                else if (pAction == TTV4Action.LoadFile)
                {
                    // The first LoadFile call marks the indicator item with "10"; the second call,
                    // made after the data has been loaded, checks whether that mark is still
                    // there.
                    if (m_bEventVorLadenAbgeschlossen == false)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem item in a_data)
                        {
                            if (item.name == "NEUEVERSION432INDIKATOR")
                            {
                                item.Value = "10";
                                break;
                            }
                        }
                        m_bEventVorLadenAbgeschlossen = true;
                        // The flag stays false between the two passes, so any recalculating hook
                        // that runs in between skips once; the second pass sets it back to true.
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        ProcessedLoadedFile loadedFile = LoadFile.LoadProcessedFile();
                        List<string> ids = LoadFile.GetIdListOfLoadedFile(loadedFile);
                        // A file that holds only id 9999 is restored from the compressed whole
                        // image instead of from single values.
                        if (ids[0] == "9999" && ids.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string abbildString = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] abbild = AppDatenaustausch.GetAbbildFromCompressedString(abbildString);
                                RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                Buffer.BlockCopy(abbild, 0, reglerAbbild.aDatentraegerabbild, 0, abbild.Length);
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {
                            foreach (ITreeItem item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10")
                                    {
                                        // A mark that survived the load means the loaded data left
                                        // the indicator unchanged, which this code treats as the
                                        // older 422 file format.
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    // The indicator goes back to its default in every case, so the
                                    // mark never stays in the document.
                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }

                            if (m_bGeladeneDateiFormat422)
                            {
                                List<string> idsOfEditedItems = LoadFile.GetListOfEditedItems(loadedFile);
                                RENVOTIXAnbindung.Reglerabbild reglerAbbildInWunschVersion = new RENVOTIXAnbindung.Reglerabbild(1);
                                Dictionary<string, DB_ENTRY> dbSPPTabelle_alteVersion = null;
                                List<CommonFunctions.ParameterEntry> parameterList = null;
                                // Files of version 200 or later take their old SPP table and
                                // parameter list from the two fixed XML files in the module
                                // directory; older files use tables picked by the file's database
                                // name and version. int.Parse throws FormatException for a version
                                // that is not a whole number.
                                if (int.Parse(loadedFile.version) >= 200)
                                {
                                    dbSPPTabelle_alteVersion = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    parameterList = CConfiguration_210.GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    dbSPPTabelle_alteVersion = CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), loadedFile.database, loadedFile.version);
                                    parameterList = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, loadedFile);

                                }

                                //Die Parameterwerte würden alle richtig geladen, dann allerdings wieder wegen Synchronisation auf 0 zurückgesetzt werden.
                                string CommonSync;
                                List<string> anzahlderAndronenUnterschiedlichenKonsistenteFlagVaren = new List<string>();
                                Dictionary<string, List<int>> idVorkaommenImtreeItemListe_indexinNeuerdatenListe = new Dictionary<string, List<int>>();
                                // Groups the old parameter entries whose communicationItem
                                // contains '&' by that text with every '&' removed: entries 4 and
                                // 9 with "57&" and "&57" both go under key "57" with the index
                                // list [4, 9].
                                for (int i = 0; i < parameterList.Count; i++)
                                {
                                    if (parameterList[i].communicationItem.Contains('&'))
                                    {
                                        CommonSync = parameterList[i].communicationItem.Replace("&", "");
                                        if (!anzahlderAndronenUnterschiedlichenKonsistenteFlagVaren.Contains(CommonSync))
                                        {
                                            List<int> vorkommenindexe = new List<int>();
                                            vorkommenindexe.Add(i);
                                            anzahlderAndronenUnterschiedlichenKonsistenteFlagVaren.Add(CommonSync);
                                            idVorkaommenImtreeItemListe_indexinNeuerdatenListe.Add(CommonSync, vorkommenindexe);
                                        }
                                        else
                                        {
                                            idVorkaommenImtreeItemListe_indexinNeuerdatenListe[CommonSync].Add(i);
                                        }
                                    }
                                }

                                foreach (KeyValuePair<string, List<int>> entry in idVorkaommenImtreeItemListe_indexinNeuerdatenListe)
                                {
                                    // A group is synced only when its key is in neither flag list
                                    // and none of its members was edited. If all members now hold
                                    // the same value, that value is copied into the parameter
                                    // whose id is the key. The key must parse as a whole number
                                    // and name an existing parameter.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(entry.Key) && !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(entry.Key))
                                    {
                                        Boolean ReservierterParameterEditiert = false;
                                        for (int nWerte = 0; nWerte < entry.Value.Count; nWerte++)
                                        {
                                            if (idsOfEditedItems.Contains(parameterList[entry.Value[nWerte]].Id))
                                            {
                                                ReservierterParameterEditiert = true;
                                                break;
                                            }
                                        }
                                        if (!ReservierterParameterEditiert)
                                        {
                                            Boolean bAlleParameterGleichMussEditiertWerdnen = true;
                                            // Compares neighbours only, which is enough to prove
                                            // all values equal; a group with one member passes
                                            // without any comparison.
                                            for (int nWerte = 0; nWerte < entry.Value.Count - 1; nWerte++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(parameterList[entry.Value[nWerte]].Id)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(parameterList[entry.Value[nWerte + 1]].Id)].Value)
                                                {
                                                    bAlleParameterGleichMussEditiertWerdnen = false;
                                                    break;
                                                }
                                            }
                                            if (bAlleParameterGleichMussEditiertWerdnen)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(entry.Key)].Value != a_data[0].database.currentParameterTable.parameters[int.Parse(parameterList[entry.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(entry.Key)].Value = a_data[0].database.currentParameterTable.parameters[int.Parse(parameterList[entry.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Builds an image laid out for the current version from the old
                                // parameter list and old SPP table, taking the edited item ids
                                // into account.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, parameterList, idsOfEditedItems, reglerAbbildInWunschVersion, dbSPPTabelle_alteVersion);

                                //wg S5500-2010031202, übernahme der FW-Version in alter Anlage und anschließende Parameterkonvertierung
                                //für FW-Version vor 200
                                if (int.Parse(loadedFile.version) < 200)
                                {
                                    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref reglerAbbildInWunschVersion, loadedFile);
                                    RENVOTIX_210.RENVOTIXVersionskonvertierung(ref reglerAbbildInWunschVersion);
                                }
                                // Clearing the flag keeps the recalculation block below from
                                // building a second image over the one just imported.
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref reglerAbbildInWunschVersion);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbildInWunschVersion, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;

                            }
                        }
                        // Reached on the second pass when neither the parameter 9999 path nor the
                        // 422 path imported an image.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
                            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);

                        }

                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }

                else
                {
                    // For all other actions only offline mode recalculates; online nothing is done
                    // here and the skip-once flag is left as it is.
                    if (bOnlineMode == false)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
                            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Runs for every action that gets this far, including both LoadFile passes, so
                // parameter 9999 always matches the items after this hook.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // An empty language code marks the first call: the application info is stored, the
                // language file is set and the language-change handler is subscribed, with any
                // failure shown in a message box.
                if (Trovis55xx.Globals.g_strLangCode == String.Empty)
                {
                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }



            // just unmark the influenced parameter if we haven't been influenced
            if (bModified == false && remotecontrol2.isModified())
                remotecontrol2.clearModified();

            return true;
        }


        /// <summary>
        /// Every parameter whose flags contain all bits of FlagLowerLimit is reset to its default
        /// value; other items are left as they are.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
		{
			foreach (ITreeItem item in a_data)
			{
				if (item is IBaseParameter)
				{
					if (((int)item.parameterFlags & (int)TParameterFlags.FlagLowerLimit) == (int)TParameterFlags.FlagLowerLimit)
					{
						item.Value = item.defaultValue;
					}
				}
			}
		}


        /// <summary>
        /// Asks the user to confirm before download; the second button (the default) returns false
        /// and stops. Otherwise it rewrites parts of the item list: function-block bytes as hex
        /// text, one float block copied from a slot chosen by the mixer check, flow values gathered
        /// into a staging area, three strings normalised and one value cut to a byte.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strTxt = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strTxt);

            int ID;
            if (StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strTxt, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Button1)
            {
                ID = 0;
            }
            else
            {
                ID = 1;
            }

            if (ID == 1) return false;

            bool legio = true;

            int iPos;
            float[] temp = new float[128];
            CDataManager man = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            mOBJ.ExtractCommonData(ref man);
            mOBJ.setup_co_daten();

            int iio = 0;
            // Eight groups of three bytes; CO3 is copied last, so the text holds CO1, CO2, CO4 to
            // CO8, then CO3.
            Byte[][] bDummy = Utility.CreateJaggedArray<Byte[][]>(8, 3);
            int[] conv = new int[]
            {
                CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3
            };
            for (iio = 0; iio < 8; iio++)
            {
                Array.Copy(mOBJ.conf.info[conv[iio]], bDummy[iio], 3);
            }
            strTxt = String.Empty;
            // Each byte becomes two upper-case hex digits, so 24 bytes give 48 characters; bytes
            // 0x01, 0xA0, 0x00 give "01A000".
            for (iio = 0; iio < 3 * 8; iio++)
            {
                string buffer = String.Empty;
                buffer = String.Format("{0:X2}", bDummy[iio / 3][iio % 3]);
                strTxt += buffer;
            }
            man.MoveIterator(-3);
            man.AddString(strTxt, 2, 0);
            strTxt = String.Empty;
            // CO9 gets its own text of 6 hex digits, built in the same way from its three bytes.
            Array.Copy(mOBJ.conf.info[CGlobals.CO9], bDummy[0], 3);
            for (iio = 0; iio < 1 * 3; iio++)
            {
                string buffer = String.Empty;
                buffer = String.Format("{0:X2}", bDummy[iio / 3][iio % 3]);
                strTxt += buffer;
            }
            man.AddString(strTxt, 2, 0);

            man.MoveIterator(1);
            man.AddString(1, 2, 0);
            string mString;

            // WWmitMischer picks the slot of the nine floats to copy: 18 items ahead when true, 9
            // when false.
            legio = mOBJ.WWmitMischer();
            iPos = 0;
            if (legio)
            {
                man.MoveIterator(9 * 2);
                iPos = 9 * 2;
            }
            else
            {
                man.MoveIterator(9);
                iPos = 9;
            }

            for (iio = 0; iio < 9; iio++)
            {
                temp[iio] = (float)man.ExtractFloat();
            }
            // Moving back by iPos + 9 returns to where the move started: from position p with iPos
            // 18, the reads end at p + 27 and the move goes back to p, so the floats from p+18 to
            // p+26 are written to p to p+8.
            man.MoveIterator(-iPos - 9);
            for (iio = 0; iio < 9; iio++)
            {
                man.AddString(temp[iio], 2, 0);
            }
            man.MoveIterator(9 * 2);
            bool bMen1_550, bMen2_550, bDiff3_550, bBegr1_550, bBegr2_550;
            bMen1_550 = mOBJ.GetInfo(CGlobals.CO5, 10);
            bMen2_550 = mOBJ.GetInfo(CGlobals.CO5, 11);
            bDiff3_550 = mOBJ.GetInfo(CGlobals.CO5, 13);
            bBegr1_550 = mOBJ.GetInfo(CGlobals.CO6, 11);
            bBegr2_550 = mOBJ.GetInfo(CGlobals.CO6, 12);

            // Positions below are relative to the position q reached by the move of 18 just above.
            // Each branch reads four floats and moves back to q: CO5 F10 reads q..q+3, CO6 F12
            // reads q+16..q+19, CO5 F11 reads q+4..q+7 into the second half, CO5 F13 reads
            // q+8..q+11 into the first half, CO6 F11 reads q+12..q+15.
            if (bMen1_550)
            {
                for (iio = 0; iio < 4; iio++) temp[iio] = (float)man.ExtractFloat();
                man.MoveIterator(-4);
            }
            else if (bBegr2_550)
            {
                man.MoveIterator(4 * 4);
                for (iio = 0; iio < 4; iio++) temp[iio] = (float)man.ExtractFloat();
                man.MoveIterator(-4 * 4 - 4);
            }
            if (bMen2_550)
            {
                man.MoveIterator(4);
                for (iio = 0; iio < 4; iio++) temp[iio + 4] = (float)man.ExtractFloat();
                man.MoveIterator(-8);
                if (bDiff3_550)
                {
                    man.MoveIterator(8);
                    for (iio = 0; iio < 4; iio++) temp[iio] = (float)man.ExtractFloat();
                    man.MoveIterator(-4 - 8);
                }
            }
            else if (bBegr1_550)
            {
                man.MoveIterator(3 * 4);
                for (iio = 0; iio < 4; iio++) temp[iio + 4] = (float)man.ExtractFloat();
                man.MoveIterator(-4 - 3 * 4);
            }
            // The first half of temp goes to q+20..q+23 and the second half to q+24..q+27;
            // PostEditFlowRate_200 reads the same eight slots at offset 20 and writes them back to
            // the source positions.
            if (bMen1_550 || bBegr2_550 || bDiff3_550)
            {
                man.MoveIterator(20);
                for (iio = 0; iio < 4; iio++)
                {
                    man.AddString(temp[iio], 2, 0);
                }
                man.MoveIterator(-24);
            }
            if (bMen2_550 || bBegr1_550)
            {
                man.MoveIterator(24);
                for (iio = 0; iio < 4; iio++)
                {
                    man.AddString(temp[iio + 4], 2, 0);
                }
                man.MoveIterator(-28);
            }
            // Skips the 28 flow items so that the string fix-ups start after the staging area.
            man.MoveIterator(28);

            // Each of the three strings is upper-cased and every 'P' turns into a comma, so "1p5"
            // becomes "1,5"; the step back makes the add overwrite the item just read.
            for (iio = 0; iio < 3; iio++)
            {
                mString = man.ExtractString();
                mString = mString.ToUpper();
                mString = mString.Replace('P', ',');
                man.MoveIterator(-1);
                man.AddString(mString, 2, 0);
            }

            int itest = man.ExtractInt();
            int itest2 = man.ExtractInt();

            // The cast keeps only the low byte, so 300 is stored as 44; the move of -2 goes back
            // to the item itemp came from.
            int itemp = (byte)itest;
            man.MoveIterator(-2);
            man.AddString(itemp, 2, 0);

            return true;
        }


        /// <summary>
        /// The five items hold version, preset, minimum, maximum and an address. The read version
        /// is always written into the second item; a version outside [minimum, maximum] also
        /// replaces the first item with that item's default. With minimum 100, maximum 250 and
        /// version 90, the first item gets its default, and a default that does not parse gives 0.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager dataManager = new CDataManager(a_data);

            int iVersion;
            int iVoreinstellung;
            int iMin;
            int iMax;
            int i_ADR_ARRAYADR_C_VORGEST;

            iVersion = dataManager.ExtractInt();
            iVoreinstellung = dataManager.ExtractInt();
            iMin = dataManager.ExtractInt();
            iMax = dataManager.ExtractInt();
            i_ADR_ARRAYADR_C_VORGEST = dataManager.ExtractInt();

            dataManager.InitIterator();
            dataManager.MoveIterator(1);
            dataManager.AddString(iVersion, 2, 0);
            if (iVersion < iMin || iVersion > iMax)
            {
                int.TryParse(a_data[0].defaultValue, out iVersion);
                dataManager.InitIterator();
                dataManager.AddString(iVersion, 2, 0);
                return true;
            }

            return true;
        }


        /// <summary>
        /// Takes the hex text at item 334 and the online flag at item 335, puts the first three
        /// bytes into CO9, recomputes the configuration and writes each function block's value from
        /// item 0 on. Before each value, EnableLock gets the inverse of that block's state. Online
        /// mode is taken from the host, and the item value read just before is replaced.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            int iio;
            Byte[][] bTemp = Utility.CreateJaggedArray<Byte[][]>(5, 3);
            char[] ctemp = new char[3];

            CDataManager man = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.ExtractCommonData(ref man);

            man.InitIterator();
            man.MoveIterator(334);
            string temp = man.ExtractString();

            bool isOnlineMode;
            isOnlineMode = Convert.ToBoolean(man.ExtractInt());
            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            isOnlineMode = remotecontrol.isOnlineMode;

            int iSize;
            iSize = bTemp.Length * bTemp[0].Length;
            Utility.FillArray2<Byte>(bTemp, 0, 5, 3);
            int iLen;
            iLen = temp.Length / 2;
            // Two hex digits make one byte and fill the 5 x 3 array row by row; the text may hold
            // at most 30 digits, a 31st pair makes the row index reach 5, and a digit outside 0-9
            // and A-F makes Convert.ToByte throw FormatException.
            for (iio = 0; iio < iLen; iio++)
            {
                String sText;
                sText = temp.Substring(iio * 2, 2);
                bTemp[iio / 3][iio % 3] = Convert.ToByte(sText, 16);
            }
            // Only the first row, that is the first six hex digits, reaches the configuration; the
            // other rows are parsed but not copied.
            Array.Copy(bTemp[0], mOBJ.conf.info[CGlobals.CO9], 3);
            mOBJ.setup_co_daten();

            man.InitIterator();
            for (iio = CGlobals.F01; iio <= CGlobals.F20; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO1, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO1, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F17; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO2, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO2, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F21; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO4, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO4, iio), 2, 0);
            }
            for (iio = CGlobals.F00; iio <= CGlobals.F23; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO5, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO5, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F12; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO6, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO6, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F22; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO7, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO7, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F22; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO9, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO9, iio), 2, 0);
            }
            // Skips five items between the function-block values and the sensor data.
            man.MoveIterator(2 + 1 + 1 + 1);
            mOBJ.UpdateFuehlerData(ref man);
            if (isOnlineMode == true)
            {
                mOBJ.UpdateConfData(ref man);
            }

            return true;
        }


        /// <summary>
        /// Same rewrite as PostEditFBArray_210's extended variant, but the hex text fills all eight
        /// groups in the CO1, CO2, CO4 to CO8, CO3 order (at most 48 digits), and online mode comes
        /// from item 335 itself, not from the host.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iio;
            Byte[][] bTemp = Utility.CreateJaggedArray<Byte[][]>(8, 3);
            char[] ctemp = new char[3];

            CDataManager man = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.ExtractCommonData(ref man);

            man.InitIterator();
            man.MoveIterator(334);
            string temp = man.ExtractString();

            bool isOnlineMode;
            isOnlineMode = Convert.ToBoolean(man.ExtractInt());

            int iSize;
            iSize = bTemp.Length * bTemp[0].Length;
            Utility.FillArray2<Byte>(bTemp, 0, 8, 3);
            int iLen;
            iLen = temp.Length / 2;
            for (iio = 0; iio < iLen; iio++)
            {
                String sText;
                sText = temp.Substring(iio * 2, 2);
                bTemp[iio / 3][iio % 3] = Convert.ToByte(sText, 16);
            }

            int[] conv = new int[]
            {
                CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3
            };
            for (iio = 0; iio < 8; iio++)
            {
                Array.Copy(bTemp[iio], mOBJ.conf.info[conv[iio]], 3);
            }


            mOBJ.setup_co_daten();

            man.InitIterator();
            for (iio = CGlobals.F01; iio <= CGlobals.F20; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO1, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO1, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F17; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO2, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO2, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F21; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO4, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO4, iio), 2, 0);
            }
            for (iio = CGlobals.F00; iio <= CGlobals.F23; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO5, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO5, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F12; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO6, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO6, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F22; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO7, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO7, iio), 2, 0);
            }
            for (iio = CGlobals.F01; iio <= CGlobals.F22; iio++)
            {
                man.EnableLock(!(mOBJ.GetState(CGlobals.CO9, iio)));
                man.AddString(mOBJ.GetInfoInt(CGlobals.CO9, iio), 2, 0);
            }
            man.MoveIterator(2 + 1 + 1 + 1);
            mOBJ.UpdateFuehlerData(ref man);
            if (isOnlineMode == true)
            {
                mOBJ.UpdateConfData(ref man);
            }
            return true;
        }


        /// <summary>
        /// Item 0 holds a choice and item 1 the flags. A choice of 0 clears bit 5 when it is set
        /// and otherwise leaves the flags as they are; any other choice is ORed in. Flags 0x24 with
        /// choice 0 give 0x04; flags 0x04 with choice 0x20 give 0x24. The result is written to item
        /// 1 and kept in CGlobals.g_intSonderFlags_200.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            int ch = man.ExtractInt();
            int sondflags = man.ExtractInt();

            if (ch == 0)
            {
                if ((sondflags & (1 << 5)) == 0)            // bit 5 war aus
                {
                    sondflags = sondflags | ch;
                }
                else
                {
                    sondflags = sondflags & ~(1 << 5);
                }
            }
            else
                sondflags = sondflags | ch;

            string strTxt = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", ch, sondflags);


            man.MoveIterator(-1);
            man.AddString(sondflags, 2, 0);
            CGlobals.g_intSonderFlags_200 = sondflags;
            return true;
        }

        /// <summary>
        /// Table of bit numbers by index; only indexes 9, 10 and 16 are used, giving bits 8, 9 and
        /// 14.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int[] conv = new int[]
                    {
                        0,1,2,3,4,5,15,6,7,8,9,10,11,-1,12,13,14
                    };

            CDataManager man = new CDataManager(a_data);

            man.InitIterator();

            int c = man.ExtractInt();
            string strTxt1 = "";
            strTxt1 = string.Format("{0:X2}", c);
            // Items 1, 2 and 3 get bits 8, 14 and 9 of the value in item 0 as 0 or 1; item 4 is
            // skipped and items 5, 6 and 7 get bits 8, 12 and 13. For 0x4100 the items become 1,
            // 1, 0, then 1, 0, 0.
            man.AddString((c & (1 << conv[9])) == 0 ? 0 : 1, 2, 0);
            man.AddString((c & (1 << conv[16])) == 0 ? 0 : 1, 2, 0);
            man.AddString((c & (1 << conv[10])) == 0 ? 0 : 1, 2, 0);
            man.MoveIterator(1);
            man.AddString((c & (1 << conv[9])) == 0 ? 0 : 1, 2, 0);
            man.AddString((c & (1 << 12)) == 0 ? 0 : 1, 2, 0);
            man.AddString((c & (1 << 13)) == 0 ? 0 : 1, 2, 0);

            return true;
        }

        /// <summary>
        /// Item layout: 0 choice, 1 version, 2 text, 3 bit position, 4 flag word, 5 unused value, 6
        /// special flags, followed by choice/item pairs. The version is always taken from the
        /// database, and the dialog result goes back into item 0 and the special flags into item 6.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string temp = String.Format("{0}", man.GetCount());
            CComboEditDlg wDlg = new CComboEditDlg();

            string strChoice = man.ExtractString();
            string OversionsNr = man.ExtractString();
            OversionsNr = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strText = man.ExtractString();
            int iPos = man.ExtractInt();
            int iFlag = man.ExtractInt();
            int flags2 = man.ExtractInt();
            string buffer;
            buffer = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = man.ExtractInt();
            buffer = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int temp2 = 0;
            // Before version 200 the pairs start four items later (item 11); two pairs are read
            // into the dialog and a repeated choice is ignored.
            if (int.Parse(OversionsNr) < 200)
            {
                string strChoice2, strItem, strBuffer;
                bool bFound = false;
                man.MoveIterator(4);
                temp2 = 4;
                while (temp2 != 0)
                {
                    strChoice2 = man.ExtractString();
                    strItem = man.ExtractString();
                    try
                    {
                        wDlg.m_dataMap.Add(strChoice2, strItem);
                        if (String.Compare(strItem, strChoice) == 0)
                        {
                            bFound = true;
                            strBuffer = strChoice2;
                        }
                    }
                    catch (System.ArgumentException)
                    {
                    }
                    temp2 -= 2;
                }
                if (bFound == false)
                {
                    // The parse result is not kept; it throws FormatException when a choice that
                    // is not in the list is not a whole number.
                    int itemp = int.Parse(strChoice);
                }

                wDlg.m_strChoice = String.Format("{0}", strChoice);
                wDlg.m_strText = String.Format("{0}", strText);

                wDlg.ShowDialog();
                bool? result = wDlg.DialogResult;
                bool d = true;
                if (result.GetValueOrDefault() == d && result.HasValue)
                {
                    strChoice = String.Format("{0}", wDlg.m_strChoice);
                }
            }
            else
            {
                // From version 200 on, two pairs from item 7 fill the first dialog, and a repeated
                // choice is shown in a message box.
                string strChoice2, strItem;
                bool bFound = false;
                temp2 = 4;
                while (temp2 != 0)
                {
                    strChoice2 = man.ExtractString();
                    strItem = man.ExtractString();
                    try
                    {
                        wDlg.m_dataMap.Add(strChoice2, strItem);
                        if (String.Compare(strItem, strChoice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (System.ArgumentException e)
                    {
                        MessageBox.Show(e.Message + ": " + e.StackTrace);
                    }
                    temp2 -= 2;
                }


                wDlg.m_strChoice = String.Format("{0}", strChoice);
                wDlg.m_strText = String.Format("{0}", strText);

                wDlg.ShowDialog();
                bool? result = wDlg.DialogResult;
                bool d = true;
                if (result.GetValueOrDefault() == d && result.HasValue)
                {
                    strChoice = String.Format("{0}", wDlg.m_strChoice);
                    // A non-zero choice clears bit 0 of the special flags; zero sets it and opens
                    // a second dialog for the single bit iPos of the flag word, fed by the next
                    // two pairs (items 11 to 14).
                    if (int.Parse(strChoice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 & ~(1);
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 | (1);
                        // The dialog starts on the current bit as "0" or "1": flag word 0x0005
                        // with position 2 starts on "1".
                        string strBuffer1 = String.Format("{0}", (iFlag & (1 << iPos)) == 0 ? 0 : 1);
                        string strBuffer2 = String.Format("{0}  {1:X4}", strBuffer1, iFlag);



                        temp2 = 4;
                        bFound = false;
                        wDlg = new CComboEditDlg();
                        wDlg.m_dataMap.Clear();
                        while (temp2 != 0)
                        {
                            strChoice2 = man.ExtractString();
                            strItem = man.ExtractString();
                            try
                            {
                                wDlg.m_dataMap.Add(strChoice2, strItem);
                                if (String.Compare(strItem, strBuffer1) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (System.ArgumentException e)
                            {
                                MessageBox.Show(e.Message + ": " + e.StackTrace);
                            }
                            temp2 -= 2;
                        }

                        wDlg.m_strChoice = String.Format("{0}", strBuffer1);
                        wDlg.m_strText = String.Format("{0}", strText);

                        wDlg.ShowDialog();

                        result = wDlg.DialogResult;
                        d = true;
                        if (result.GetValueOrDefault() == d && result.HasValue)
                        {
                            strBuffer1 = String.Format("{0}", wDlg.m_strChoice);
                            strBuffer2 = String.Format("user choice={0}", strBuffer1);
                            // Zero clears bit iPos and any other choice sets it; the flag word is
                            // written to item 4 only when this second dialog is confirmed.
                            if (int.Parse(strBuffer1) == 0)
                                iFlag = iFlag & ~(1 << iPos);
                            else
                                iFlag = iFlag | (1 << iPos);
                            man.InitIterator();
                            man.MoveIterator(4);
                            man.AddString(iFlag, 2, 0);
                        }
                    }
                }


            }

            // The add at item 0 leaves the position at 1, so the move of 5 writes the special
            // flags into item 6.
            man.InitIterator();
            man.AddString(strChoice, 2, 0);
            man.MoveIterator(5);
            man.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            buffer = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }

        /// <summary>
        /// Turns a raw value into the shown choice: each pair is (choice, raw item), and the first
        /// pair whose item equals the value gives the choice. Pairs start at item 3, or item 7
        /// before version 200, and only two pairs are read; with no match the raw value comes back
        /// unchanged.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string strValue = man.ExtractString();
            string OversionsNr = man.ExtractString();
            OversionsNr = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strBuffer = String.Format("Value To Convert({0}", strValue);
            int count = man.GetCount();

            man.MoveIterator(1);//   Cli 4097
            int temp = 4;
            if (int.Parse(OversionsNr) < 200)
            {
                man.MoveIterator(4);
                temp = 4;    // Spezail-Funktionswahl 4 Eintraege (2 Optionen) 
            }
            else
            {
                temp = 4;
            }

            string sChoice = "", sItem = "", buffer;
            bool bFound = false;
            while (temp != 0)
            {
                sChoice = man.ExtractString();
                sItem = man.ExtractString();
                buffer = sItem;
                if (buffer.CompareTo(strValue) == 0)        // wenn Wert erkannt -->
                {
                    bFound = true;
                    break;
                }
                temp -= 2;
            }

            if (bFound)
            {
                strBuffer = String.Format("Value({0})   {1} --> {2}", strValue, sChoice, sItem);

                strValue = sChoice;
            }

            return new TConvertInResult() { iconIndex = -1, Value = strValue };
        }

        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed with the same item layout: a pair whose
        /// choice equals the value gives its raw item, and with no match the value is returned
        /// unchanged.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string strValue = man.ExtractString();
            string OversionsNr = man.ExtractString();
            OversionsNr = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strBuffer = String.Format("Value To Convert({0}", strValue);
            int count = man.GetCount();

            man.MoveIterator(1);//   Cli 4097
            int temp = 4;
            if (int.Parse(OversionsNr) < 200)
            {
                man.MoveIterator(4);
                temp = 4;    // Spezail-Funktionswahl 4 Eintraege (2 Optionen) 
            }
            else
            {
                temp = 4;
            }
            string sChoice = "", sItem = "", buffer;
            bool bFound = false;
            while (temp != 0)
            {
                sChoice = man.ExtractString();
                sItem = man.ExtractString();
                buffer = sChoice;
                if (buffer.CompareTo(strValue) == 0)        // wenn Wert erkannt -->
                {
                    bFound = true;
                    break;
                }
                temp -= 2;
            }
            strBuffer = String.Format(" Reverse Value({0})  {1} --> {2}", strValue, sChoice, sItem);
            if (bFound)
            {
                strValue = sItem;
            }
            return strValue;
        }

        /// <summary>
        /// Item order after the common data: a choice, then the flag word. A non-zero choice clears
        /// bit 1 and zero sets it, so flags 0x06 with choice 1 give 0x04 and flags 0x04 with choice
        /// 0 give 0x06. The result is stored in CGlobals.g_intSonderFlags_200 and written back
        /// after the recomputed common data.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            mOBJ.ExtractCommonData(ref man);

            int c = man.ExtractInt();
            int pwflags = man.ExtractInt();

            if (c != 0)
            {
                if ((pwflags & (1 << 1)) == 0)          // bit 1 war aus
                    pwflags = pwflags | 0;
                else
                    pwflags = pwflags & ~(1 << 1);
            }
            else
                pwflags = pwflags | (1 << 1);

            CGlobals.g_intSonderFlags_200 = pwflags;

            mOBJ.setup_co_daten();
            mOBJ.UpdateCommonData(ref man);

            man.MoveIterator(1);
            man.AddString(pwflags, 2, 0);

            return true;
        }

        /// <summary>
        /// Item layout: 0 version, 1 choice, 2 bit copy, 3 bit index, 4 flag word, 5 shift, 6
        /// count, then count target items. The version comes from the database; from version 200
        /// on, a choice of 0 ends the hook and any other choice is replaced by the current bit, so
        /// the flag word keeps its value.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            float oversion = (float)man.ExtractFloat();
            oversion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int c = man.ExtractInt();



            if (c == 0 && oversion >= 200)
            {
                return true;
            }

            man.MoveIterator(1);
            int iIndex;
            int iFlags;
            iIndex = man.ExtractInt();
            iFlags = man.ExtractInt();
            int shift;
            int code;
            shift = man.ExtractInt();
            code = man.ExtractInt();
            string strTxt1;
            if (oversion >= 200)
            {
                bool bFlagSet;
                bFlagSet = (iFlags & (1 << iIndex)) != 0;
                c = bFlagSet ? 1 : 0;
            }
            if (code != 0)
            {
                strTxt1 = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, c);
            }

            // The value is written into the next code items from item 7; a count of 0 or less
            // writes nothing.
            for (int w = 0; w < code; w++)
            {
                man.AddString(c, 2, 0);
            }

            // With index 3 and flags 0x0001, choice 1 gives 0x0009 and choice 0 leaves 0x0001.
            if (c == 0)        // bit ist aus
            {
                iFlags = iFlags & ~(1 << iIndex);	// bit ausschalten
            }
            else
            {
                iFlags = iFlags | (1 << iIndex);	// bit einschalten
            }

            // The bit is written to item 2 and the flag word to item 4, the same item it was read
            // from.
            man.InitIterator();
            man.MoveIterator(2);   //Flags Schleich Begrezung
            man.AddString((iFlags & (1 << iIndex)) == 0 ? 0 : 1, 2, 0);
            man.MoveIterator(1);       //Flags Schleich Begrezung
            man.AddString(iFlags, 2, 0);
            man.MoveIterator(2);
            strTxt1 = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iFlags, c);
            return true;
        }

        /// <summary>
        /// Item 2 gets 32 when bit 5 of the value in item 0 is set and 0 otherwise. For user levels
        /// 1 and 3, bit 0 is ORed into that value before it is written back to item 0: value 0x20
        /// at level 3 gives 32 in item 2 and 0x21 in item 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();

            int c = man.ExtractInt();
            int sf = man.ExtractInt();

            int uLevel = a_applicationInfo.getDatabase().userLevel;
            int uLevel2;

            uLevel2 = ((c & (1 << 5)) != 0) ? 32 : 0;

            switch (uLevel)
            {
                case 1:
                case 3:
                    CGlobals.g_intExtKurzAdap_200 = 1; break;
                default:
                    CGlobals.g_intExtKurzAdap_200 = 0; break;
            }
            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                c |= CGlobals.g_intExtKurzAdap_200;
            }

            man.AddString(uLevel2, 2, 0);

            man.InitIterator();
            man.AddString(c, 2, 0);


            return true;
        }

        /// <summary>
        /// Folds the low variants of the value in item 0: 0x81 and 0x82 become 0x80, 1 and 2 become
        /// 0, and any other value is left in the item and kept in
        /// CGlobals.g_intTarifUmSchaltung_200 as read.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();

            int c = man.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = c;
            if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                man.MoveIterator(-1);
                man.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                man.MoveIterator(-1);
                man.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        /// <summary>
        /// Reads the string from item 0 and returns true; no item is written.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);
            man.InitIterator();
            string t;
            t = man.ExtractString();
            return true;
        }

        /// <summary>
        /// The flags from item 0 are kept in CGlobals.g_intSonderFlags2_200 and bit 0 of them goes
        /// to item 1, so 0x07 writes 1 and 0x06 writes 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();

            CGlobals.g_intSonderFlags2_200 = man.ExtractInt();
            man.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);

            return true;
        }

        /// <summary>
        /// Stores both times from items 0 and 1 and passes true to EnableLock when they differ and
        /// false when they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();

            CGlobals.g_intStartZeit_200 = man.ExtractInt();
            CGlobals.g_intStopZeit_200 = man.ExtractInt();
            man.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return true;
        }

        /// <summary>
        /// Item 0 picks the target: non-zero stores the value of item 1 as the flow limit, zero as
        /// the power limit. The cast cuts toward zero, so 12.9 becomes 12 and -1.5 becomes -1.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            int temp = man.ExtractInt();
            double fTempValue = (double)man.ExtractFloat();
            if (temp != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fTempValue;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fTempValue;
            return true;
        }

        /// <summary>
        /// Same layout and bit handling as PostEditSchleichMengBegr, but the version comes from
        /// item 0, the guard ends the hook for a non-zero choice from version 200 on, and the shift
        /// value is written back into item 5 after the flag word.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            float oversion = (float)man.ExtractFloat();

            int c = man.ExtractInt();

            if (c != 0 && oversion >= 200)
            {
                return true;
            }

            man.MoveIterator(1);
            int iIndex;
            int iFlags;
            iIndex = man.ExtractInt();
            iFlags = man.ExtractInt();
            int shift;
            int code;
            shift = man.ExtractInt();
            code = man.ExtractInt();
            string strTxt1;
            if (oversion >= 200)
            {
                bool bFlagSet;
                bFlagSet = (iFlags & (1 << iIndex)) != 0;
                c = bFlagSet ? 1 : 0;
            }
            if (code != 0)
            {
                strTxt1 = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), c);
            }

            for (int w = 0; w < code; w++)
            {
                man.AddString(c, 2, 0);
            }

            if (c == 0)        // bit ist aus
            {
                iFlags = iFlags & ~(1 << iIndex);	// bit ausschalten
            }
            else
            {
                iFlags = iFlags | (1 << iIndex);	// bit einschalten 
            }

            man.InitIterator();
            man.MoveIterator(2);   //Flags Schleich Begrezung
            man.AddString((iFlags & (1 << iIndex)) == 0 ? 0 : 1, 2, 0);
            man.MoveIterator(1);       //Flags Schleich Begrezung
            man.AddString(iFlags, 2, 0);
            man.AddString(shift, 2, 0);
            strTxt1 = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iFlags, c);

            return true;
        }

        /// <summary>
        /// After the common data, the next two items hold a space number and a mode value. The mode
        /// keeps its low four bits and is written back (0x23 becomes 3). The lock is released only
        /// when space is 2, the mode is 1 and CO6 F10 is set. Any exception is shown in a message
        /// box and false is returned.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager man = new CDataManager(a_data);

                CObject5579_210 mOBJ = new CObject5579_210();
                mOBJ.ExtractCommonData(ref man);
                mOBJ.setup_co_daten();
                mOBJ.UpdateCommonData(ref man);

                int space = man.ExtractInt();
                int c = man.ExtractInt();
                c = c & 0xf;
                man.MoveIterator(-1);
                man.AddString(c, 0, 16388);

                man.EnableLock(!((space == 2 && c == 1) && (mOBJ.GetInfo(CGlobals.CO6, CGlobals.F10))));

                return true;
            }
            catch (Exception ex)
            {
                string m_Value;
                m_Value = "PostEditWMZ1ReadingMode_190: ";
                m_Value += ex.Message;
                MessageBox.Show(m_Value);
                return false;
            }
        }

        /// <summary>
        /// Items 0 to 2 hold a switch, a flow byte and the value. With the switch on, the flow byte
        /// is ORed into the value and written back (0x80 with 0x01 gives 0x81); with it off, 0x81
        /// and 0x82 fold to 0x80 and 1 and 2 fold to 0, as in PostWriteWMZ1TarUmSchaltung_200.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager man = new CDataManager(a_data);

                man.InitIterator();

                bool ts = man.ExtractInt() != 0;
                byte flow = (byte)man.ExtractInt();

                int c = man.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = c;
                if (ts == true)
                {
                    c = (flow | (byte)CGlobals.g_intTarifUmSchaltung_200);
                    man.MoveIterator(-1);
                    man.AddString(c, 2, 0);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                        man.MoveIterator(-1);
                        man.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        man.MoveIterator(-1);
                        man.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                string m_Value;
                m_Value = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                MessageBox.Show(m_Value);
                return false;
            }
        }

        /// <summary>
        /// Reverse of the staging step in CheckBeforeDownload_190: the eight floats at items 22 to
        /// 29 are copied back to the slots chosen by the CO5 and CO6 flags. Runs in online mode or
        /// when item 1 is 0; the value of item 0 is replaced by the host's online mode.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bMen1_550 = false;
            bool bMen2_550 = false;
            bool bBegr1_550 = false;
            bool bBegr2_550 = false;
            bool bDiff3_550 = false;
            bool sw;
            int iio;
            double[] temp = new double[8];

            CDataManager man = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.m_iUserLevel = mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            mOBJ.ExtractCommonData(ref man);
            mOBJ.setup_co_daten();

            bMen1_550 = mOBJ.GetInfo(CGlobals.CO5, 10);
            bMen2_550 = mOBJ.GetInfo(CGlobals.CO5, 11);
            bDiff3_550 = mOBJ.GetInfo(CGlobals.CO5, 13);
            bBegr1_550 = mOBJ.GetInfo(CGlobals.CO6, 11);
            bBegr2_550 = mOBJ.GetInfo(CGlobals.CO6, 12);

            sw = Convert.ToBoolean(man.ExtractInt());
            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            sw = remotecontrol.isOnlineMode;
            bool sw2 = !Convert.ToBoolean(man.ExtractInt());

            if (sw || sw2)
            {
                man.MoveIterator(20);
                for (iio = 0; iio < 8; iio++)
                {
                    temp[iio] = (float)man.ExtractFloat();
                }
                // Items 23 and 27 also set the power and flow limit globals, cut to whole numbers.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)temp[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)temp[5];
                // The move of -28 goes from item 30 back to item 2, the base for the writes: CO5
                // F10 writes items 2 to 5, CO5 F11 items 6 to 9, CO5 F13 items 10 to 13 and CO6
                // F11 items 14 to 17, each returning to item 2.
                man.MoveIterator(-28);
                if (bMen1_550)
                {
                    for (iio = 0; iio < 4; iio++) man.AddString(temp[iio], 2, 0);
                    man.MoveIterator(-4);
                }
                if (bMen2_550)
                {
                    man.MoveIterator(4);
                    for (iio = 0; iio < 4; iio++) man.AddString(temp[iio + 4], 2, 0);
                    man.MoveIterator(-8);
                    if (bDiff3_550)
                    {
                        man.MoveIterator(8);
                        for (iio = 0; iio < 4; iio++) man.AddString(temp[iio], 2, 0);
                        man.MoveIterator(-4 - 8);
                    }
                }
                else if (bBegr1_550)
                {
                    man.MoveIterator(3 * 4);    //  Ueberspringe Flow3 Wmz1 40
                    for (iio = 0; iio < 4; iio++) man.AddString(temp[iio + 4], 2, 0);
                    man.MoveIterator(-4 - 3 * 4);    //  Ueberspringe Flow3 Wmz1 40 rück
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// After the common data: a space number and a value. A space outside 2 to 5 is replaced by
        /// the value, which is written to item 142; the lock then depends on space being 2, on item
        /// 145 being 1 and on CO6 F10. Exceptions are shown in a message box and give false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager man = new CDataManager(a_data);

                CObject5579_210 mOBJ = new CObject5579_210();
                mOBJ.ExtractCommonData(ref man);
                mOBJ.setup_co_daten();
                mOBJ.UpdateCommonData(ref man);

                int space = man.ExtractInt();
                int c = man.ExtractInt();
                if ((space < 2) || (space > 5))
                {
                    man.InitIterator();
                    man.MoveIterator(71 * 2);
                    man.AddString(c, 2, 1);
                    space = c;
                }
                man.InitIterator();
                man.MoveIterator(71 * 2 + 1);
                man.MoveIterator(2);       // Abgespaltene Versionsnumer von ESW.GS.8&
                int itest = man.ExtractInt();
                man.EnableLock(!((space == 2 && itest == 1) && (mOBJ.GetInfo(CGlobals.CO6, CGlobals.F10))));

                return true;
            }
            catch (Exception ex)
            {
                string m_Value;
                m_Value = "PostEditWMZ1ModelCode_190: ";
                m_Value += ex.Message;
                MessageBox.Show(m_Value);
                return false;
            }
        }


        /// <summary>
        /// Item 0 picks the direction of a nine-float copy. Non-zero copies the slot (items 19 to
        /// 27 when WWmitMischer is true, items 10 to 18 otherwise) into items 1 to 9; zero copies
        /// items 1 to 9 into that slot. The offsets match the slot choice in
        /// CheckBeforeDownload_190.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool legio = true;
            bool sw = false;
            bool sw2 = false;
            int iio;
            float[] temp = new float[9];

            CDataManager man = new CDataManager(a_data);

            CObject5579_210 mOBJ = new CObject5579_210();
            mOBJ.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            mOBJ.ExtractCommonData(ref man);
            mOBJ.setup_co_daten();

            bool m2sw = mOBJ.GetInfo(CGlobals.CO9, CGlobals.F08);
            legio = mOBJ.WWmitMischer();

            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            sw2 = remotecontrol.isOnlineMode;
            sw = man.ExtractInt() != 0 ? true : false;

            int iPos;
            iPos = 0;
            if (sw)
            {
                // Dimension vom M1
                if (legio)
                {
                    man.MoveIterator(9 * 2);
                    iPos = 9 * 2;
                }
                else
                {
                    man.MoveIterator(9);
                    iPos = 9;
                }
                for (iio = 0; iio < 9; iio++)
                {
                    temp[iio] = (float)man.ExtractFloat();
                }
                man.MoveIterator(-iPos - 9);
                for (iio = 0; iio < 9; iio++)
                {
                    man.AddString(temp[iio], 2, 0);
                }
            }
            else
            {
                for (iio = 0; iio < 9; iio++)
                {
                    temp[iio] = (float)man.ExtractFloat();
                }
                // Dimension vom M1
                if (legio)
                {
                    man.MoveIterator(9);
                }
                else
                {
                    man.MoveIterator(0);
                }
                for (iio = 0; iio < 9; iio++)
                {
                    man.AddString(temp[iio], 2, 0);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true and changes nothing.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            return true;
        }

        /// <summary>
        /// The keys are bit masks from 1 to 15; each text lists the circuits whose bits are set,
        /// for example 5 = 1 + 4.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<string, string> vorrangListe = new Dictionary<string, string>{
                {"1", "RK1"},
		        {"2", "RK2"},
		        {"3", "RK1 + RK2"},
		        {"4", "RK3"},
		        {"5", "RK1 + RK3"},
		        {"6", "RK2 + RK3"},
		        {"7", "RK1 + RK2 + RK3"},
		        {"8", "TWW"},
		        {"9", "RK1 + TWW"},
		        {"10", "RK2 + TWW"},
		        {"11", "RK1 + RK2 + TWW"},
		        {"12", "RK3 + TWW"},
		        {"13", "RK1 + RK3 + TWW"},
		        {"14", "RK2 + RK3 + TWW"},
		        {"15", "RK1 + RK2 + RK3 + TWW"}
                };


            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string strChoice = man.ExtractString();

            int moeglzuordng_ss = 0;
            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
            // The RENVOTIX_210 call returns the mask of circuits that can be chosen for the
            // current image.
            RENVOTIX_210.RENVOTIXRangeVorrangRegelkreisBestimmen(ref pReglerabbild, ref moeglzuordng_ss);

            CComboEditDlg wDlg = new CComboEditDlg();

            // Offers every value from 1 up to the mask whose bits all lie in the mask: a mask of 5
            // offers 1, 4 and 5. A mask of 0 offers nothing, and the mask must stay within 15
            // because larger values have no text.
            for (int i = 0x00; i <= moeglzuordng_ss; i++)
            {
                if (((i & moeglzuordng_ss) > 0) && ((i & ~moeglzuordng_ss) == 0))
                {
                    // Unlike the other dialogs here, this map is keyed by the text, and the number
                    // is the value.
                    wDlg.m_dataMap.Add(vorrangListe[i.ToString()], i.ToString());
                }
            }
            wDlg.m_strChoice = String.Format("{0}", strChoice);
            wDlg.m_strText = String.Format("{0}", a_data[0].name);
            bool? result = wDlg.ShowDialog();
            bool d = true;
            if (result.GetValueOrDefault() == d && result.HasValue)
            {
                strChoice = String.Format("{0}", wDlg.m_strChoice);
            }

            // The extract left the position at 1, so the move back makes the chosen value
            // overwrite item 0.
            man.MoveIterator(-1);
            man.AddString(strChoice, 2, 0);

            return true;
        }


        /// <summary>
        /// Items 0 and 1 hold the raw value and version, and the rest are (choice, raw item) pairs:
        /// 8 items give 3 pairs. The first pair whose item equals the value gives the choice; with
        /// no match "Rk1" is returned. The icon comes from item 1, and after an exception only the
        /// icon is set.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager man = new CDataManager(a_data);

            TConvertInResult returnParameter = new TConvertInResult();
            returnParameter.iconIndex = a_data[1].iconIndex;

            try
            {
                man.InitIterator();
                string strValue = man.ExtractString();
                string OversionsNr = man.ExtractString();
                string strBuffer = strValue + ", " + OversionsNr;
                int count = man.GetCount();
                strBuffer += count.ToString() + ", ";

                string sChoice, sItem;
                string buffer;

                count -= 2;
                string name2 = string.Empty;
                sItem = buffer = sChoice = name2;
                bool bFound = false;
                while (count >= 2)
                {
                    sChoice = man.ExtractString();
                    sItem = man.ExtractString();
                    strBuffer += "(" + sChoice + ", " + sItem + "), ";
                    buffer = sItem;
                    if (String.Compare(buffer, strValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    count -= 2;
                }

                if (bFound)
                {
                    returnParameter.Value = sChoice;
                }
                else
                {
                    returnParameter.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return returnParameter;
        }

        /// <summary>
        /// Item 0 holds the value and the rest are pairs. The loop ends only on a match or when the
        /// counter reaches exactly zero, so the list must have an odd item count, such as 1 + 2n.
        /// </summary>
        public static String ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string strValue = man.ExtractString();
            int count = man.GetCount();
            count--;

            string name2 = string.Empty;
            string buffer2;
            buffer2 = name2;
            String sChoice, sItem;
            sItem = sChoice = name2;
            bool bFound = false;
            while (count != 0)
            {
                sChoice = man.ExtractString();
                sItem = man.ExtractString();
                buffer2 = sChoice;
                if (String.Compare(buffer2, strValue) == 0)        // wenn Wert erkannt -->
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }
            if (bFound)
            {
                strValue = sItem;
            }

            return strValue;
        }

        /// <summary>
        /// Copies the whole-number value of item 0 into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            int iVorrang = man.ExtractInt();
            man.AddString(iVorrang, 2, 0);

            return true;
        }
        #endregion Edit Functions


        #region FBI


		/// <summary>
		/// Handles a change of a function block: the changed parameter is taken off the front of
		/// the list, which the caller sees, and found again after the STARTREGLERABBILD marker. The
		/// block number and marker count around it go to QCAFBAendern, and the changed image is
		/// imported back.
		/// </summary>
		public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int FBNr = 0;
			int state = 0;
			int j = 0;
			int i = 0;
			int q = 0;

			ITreeItem trash = a_data[0];
			a_data.RemoveAt(0);
			IBaseParameter param = (IBaseParameter)trash;

			while (true)
			{
				// The list must hold an item named STARTREGLERABBILD; the search only stops there.
				if (a_data[j++].name == "STARTREGLERABBILD")
				{
					break;
				}
			}
			for (i = j; i < a_data.Count; i++)
			{
				// Directory items are skipped; any other item that is not an IBaseParameter makes
				// the cast throw, which is caught so the search goes on.
				if (!(a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					try
					{
						if ((param.id == ((IBaseParameter)a_data[i]).id))
							break;
					}
					catch (Exception)
					{
					}
				}
			}
			// A parameter that is not found ends the hook with true and no image change, but the
			// first item is still removed.
			if (i == a_data.Count)
				return true;
			q = i;
			// Walks back to the nearest directory item and counts the FBPARAMETERANFANG markers on
			// the way: for the order directory, "3", marker, x, marker, parameter, state becomes 2
			// and FBNr 3.
			while (true)
			{
				i--;
				if ((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					break;
				}
				if (a_data[i].name == "FBPARAMETERANFANG")
					state++;
			}

			// The item straight after the directory must have a name that is a whole number, which
			// becomes the block number.
			FBNr = Convert.ToInt32(a_data[i + 1].name);
			RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
			RENVOTIX_210.QCAFBAendern(ref pReglerabbild, FBNr, state);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
			// Clears the skip-once flag so the post-upload hook does not build a second image over
			// this one.
			m_bVerriegelungenBerechnen = false;
			return true;
        }

        /// <summary>
        /// Filling the image with cold-start values first means that bytes ReglerAbbildGenerieren
        /// does not set hold cold-start values instead of those of a blank image;
        /// RENVOTIXAnlageAendern then works on the merged image.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_210.RENVOTIXReglerKaltstart(ref pReglerabbild);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXAnlageAendern(ref pReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Handles a change of one parameter inside a function block: the changed item is moved to
        /// the end of the list, its index inside the block and the block's position are worked out,
        /// and QCAFBParameterAendern gets the block number, marker count and index after the new
        /// value is copied into the image.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int FBNr = 0;
            int state = 0;
            int j = 0;
            int i = 0;
            int q = 0;
            int offset = 0;

            ITreeItem item = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(item);
            IBaseParameter param = (IBaseParameter)item;

            IList<IBaseTreeNode> treeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(param);
            // A parameter whose only tree node sits under the hidden version-issue directory is
            // left alone.
            if (treeNodes.Count == 1 && (treeNodes[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                return true;

            while (true)
            {
                if (a_data[j++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }
            for (i = j; i < a_data.Count; i++)
            {
                if (!(a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if ((param.id == ((IBaseParameter)a_data[i]).id))
                            break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            q = i;
            // offset counts the items between the block's FBPARAMETERANFANG marker and the
            // parameter: marker at k and parameter at k+3 give offset 2.
            while (a_data[i - offset - 1].name != "FBPARAMETERANFANG")
            {
                offset++;
            }
            // Steps to just before the marker (k-1 in the example), so the loop below starts at
            // k-2 and counts only markers further back.
            i = i - offset - 2;
            while (true)
            {
                i--;
                if ((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                if (a_data[i].name == "FBPARAMETERANFANG")
                    state++;
            }

            // As in FB_Aendern, the item after the directory names the block number.
            FBNr = Convert.ToInt32(a_data[i + 1].name);
            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(item, pReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.QCAFBParameterAendern(ref pReglerabbild, FBNr, state, offset);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }
		#endregion //FBI

        /// <summary>
        /// Applies one parameter change: the first item is taken off the list, the image is built
        /// from the rest, the item's value is copied in alone, and RENVOTIXGetVerriegelungen runs
        /// before the import.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{

			ITreeItem param = a_data[0];
			string value = a_data[0].Value;
			a_data.RemoveAt(0);

            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
            param.Value = value;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(param, pReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Only parameters with an upper-limit flag and no disabled flag are clamped to
            // [minValue, maxValue]: with maximum 90, 95 becomes 90; with minimum 5, 2 becomes 5.
            IEnumerable<ITreeItem> paraitems = a_data.Where(c => c is IBaseParameter && (
                ((int)c.parameterFlags & (int)TParameterFlags.FlagUpperLimit) != 0) &&
                ((int)c.parameterFlags & (int)TParameterFlags.FlagDisabled) == 0);

            bool modified;

            foreach (ITreeItem item in paraitems)
            {
                modified = false;

                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    modified = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    modified = true;
                }
                if (modified)
                {
                }
            }

            return true;
		}


      


        /// <summary>
        /// On the first call, fills m_dDefaults from a cold-start image through the list passed in,
        /// skipping item 0. This writes cold-start values into those items, and only parameters in
        /// that first list are cached.
        /// </summary>
        public static String GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int id = (a_data[0] as IBaseParameter).id;
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }
                RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_210.RENVOTIXReglerKaltstart(ref pReglerabbild);
                RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, pReglerabbild, m_dbSPPTabelle);
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int key = (a_data[i] as IBaseParameter).id;
                        string value = (a_data[i] as IBaseParameter).Value;
                        // The fixed defaults replace the cold-start value for their ids.
                        if (m_dFixDefaults.ContainsKey(key))
                        {
                            value = m_dFixDefaults[key];
                        }
                        // Null values are skipped and the first value per id is kept when an id
                        // appears twice.
                        if (value != null && !m_dDefaults.ContainsKey(key))
                        {
                            m_dDefaults.Add(key, value);
                        }
                    }
                }
            }

            // An id that is not cached gives "0", and so does a cached empty string.
            if (m_dDefaults.ContainsKey(id))
            {
                string result = m_dDefaults[id];
                return (result == "") ? "0" : result;
            }
            else
                return "0";
        }

        /// <summary>
        /// Online, and no more than once per 60 seconds, reads the first three distinct
        /// communication items from the device and copies each result into every item that shares
        /// its ID. Then, online or offline, it checks the device image file for a version
        /// difference, settles once whether to convert, and recalculates the items from the image.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bOnlineMode = remotecontrol.isOnlineMode;
            if (bOnlineMode == true)
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter easyCom = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
                    IClientDeviceCommunication bcObj = easyCom.getClientDeviceCommunication();
                    List<CReadWriteParameter> todolist = new List<CReadWriteParameter>();
                    List<ITreeItem> vwlist = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dictionary = new Dictionary<string, ITreeItem>();

                    foreach (ITreeItem item in a_data)
                    {
                        if (item is IBaseParameter && item.communicationItem != null)
                        {
                            ITreeItem dummy;
                            // The first item per communication ID is read and later items with the
                            // same ID only get its value copied; the break after the third
                            // distinct ID keeps the group at three reads.
                            if (!dictionary.TryGetValue(item.communicationItem, out dummy))
                                dictionary.Add(item.communicationItem, item);
                            else
                            {
                                vwlist.Add(item);
                                continue;
                            }

                            CReadWriteParameter cw = new CReadWriteParameter { id = item.communicationItem, data = "0" };
                            try
                            {
                                todolist.Add(cw);
                            }
                            catch (Exception)
                            {
                            }
                            if (todolist.Count > 2)
                                break;
                        }
                    }
                    try
                    {
                        bool Overrunning = false;
                        bcObj.readGroupAsync("PreReadOnlineGroup", todolist);
                        byte bReady = 0;
                        RWParameterErrorEnum error = 0;
                        // Polls every 100 ms until the progress byte reaches 100; since it starts
                        // at 0 the loop runs at least once, so Overrunning is true whenever the
                        // first poll returns.
                        while (bReady < 100)
                        {
                            bcObj.getAsyncGroupState("PreReadOnlineGroup", out error, out bReady);
                            System.Threading.Thread.Sleep(100);
                            Overrunning = true;
                        }
                        if (Overrunning)
                        {
                            bcObj.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter rwParam in todolist)
                            {
                                ITreeItem readItem;
                                if (dictionary.TryGetValue(rwParam.id, out readItem))
                                {
                                    readItem.Value = rwParam.data;
                                    IEnumerable<ITreeItem> result = vwlist.Where(item => item.communicationItem == readItem.communicationItem);
                                    foreach (ITreeItem item in result)
                                    {
                                        item.Value = readItem.Value;
                                        (item as IBaseParameter).getProcessed();
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    ((IDisposable)easyCom).Dispose();
                    // The time is stored even when the read failed, so the next attempt waits
                    // another 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }

            }

            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            CConfiguration_210.SpeicherabbildRegler Speicherabbild = DatenabbildVonDateiAuslesen();
            pReglerabbild.aDatentraegerabbild = Speicherabbild.anSpeicherabbild;
            // Unlike the Read branch of UpdateAfterUpload_200, no ranges are replaced from a
            // cold-start image before the conversion is compared.
            if (Speicherabbild.enStatus == CConfiguration_210.StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild reglerAbbildAktuellerFWSolltMit0Aktualisiert = new RENVOTIXAnbindung.Reglerabbild(1);
                reglerAbbildAktuellerFWSolltMit0Aktualisiert.aDatentraegerabbild = pReglerabbild.aDatentraegerabbild;
                RENVOTIX_210.RENVOTIXVersionskonvertierung(ref reglerAbbildAktuellerFWSolltMit0Aktualisiert);

                if (!AbbilderVergleichen(pReglerabbild.aDatentraegerabbild, reglerAbbildAktuellerFWSolltMit0Aktualisiert.aDatentraegerabbild))
                {
                    // The decision is made only once per process and later calls reuse
                    // m_bConversionOnline; as in UpdateAfterUpload_200, CMain.SameDecade converts
                    // without asking when the versions differ, and otherwise the first button
                    // converts.
                    if (m_bConversionOnlineEntscheidung == false)
                    {
                        ITreeItem FWsollt = a_data[0].database.currentParameterTable.parameters[2];
                        string modulFWVersion = FWsollt.defaultValue;
                        modulFWVersion = String.Format(new CultureInfo("en-US"), "{0:F2}", (int.Parse(modulFWVersion) / 100.0));
                        string check1 = "";
                        string check2 = "";
                        string check3 = "";
                        string check4 = "";
                        CWPFLanguageResourceManager mgr2 = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        check1 = mgr2.getString("strVersionConversionCompatible");
                        check2 = mgr2.getString("strVersionConversionCompatibleDesc");
                        check3 = mgr2.getString("strVersionConvertButton");
                        check4 = mgr2.getString("strCancelButton");

                        string deviceFWversion = String.Format(new CultureInfo("en-US"), "{0:F2}", (BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578) / 100.0));
                        if (CMain.SameDecade(BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578), int.Parse(FWsollt.defaultValue)))
                        {
                            m_bConversionOnline = !(BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578) == int.Parse(FWsollt.defaultValue));
                        }
                        else if (CMessageBox.Show(check1, check2.Replace("$DEVICEVERSION$", deviceFWversion).Replace("$MODULVERSION$", modulFWVersion), a_applicationInfo.applicationTitle,
                            new string[] { check3, check4 }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Button1)
                        {
                            //"Convert"
                            m_bConversionOnline = true;
                        }
                        else
                        {
                            //"Cancel"
                            m_bConversionOnline = false;
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    // The converted image is imported into the items, so the recalculation below
                    // starts from the converted values.
                    if (m_bConversionOnline)
                    {
                        pReglerabbild.aDatentraegerabbild = reglerAbbildAktuellerFWSolltMit0Aktualisiert.aDatentraegerabbild;
                        RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager lgLocTrovisView = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string check2 = "";
                string check4 = lgLocTrovisView.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref check2);
                CMessageBox.Show(check2, check4, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // Runs on every path; after a failed file read it starts from the blank image made
            // just above.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref pReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }

        /// <summary>
        /// Online, the first item is reset to its default unless its flags contain the disabled
        /// bit; offline nothing changes.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bOnlineMode = remotecontrol.isOnlineMode;
            if (bOnlineMode == true)
            {
                if (((int)a_data[0].parameterFlags & (int)TParameterFlags.FlagDisabled) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return true;
        }

        #region Logger
        /// <summary>
        /// Item layout: 0 choice, 1 version, 2 online flag, 3 default, 4 text, then (choice, item)
        /// pairs. Online mode comes from the host, and online nothing is shown. Offline, the dialog
        /// result is written to item 0.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            
            bool bCoil;
            // Parameter ids above 2360 are handled as coils, which turns off the 40000 offset
            // below.
            bCoil = (a_data[0] as IBaseParameter).id > 2360;

            CDataManager man = new CDataManager(a_data);

            CLogParamDlg wDlg = new CLogParamDlg();
            wDlg.m_bCoil = bCoil;

            man.InitIterator();
            string strChoice = man.ExtractString();
            string sVersionsNr = man.ExtractString();
            bool OversionsNr = Convert.ToBoolean(man.ExtractInt());

            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            OversionsNr = remotecontrol.isOnlineMode;

            int iDefault = man.ExtractInt();
            String strText = man.ExtractString();
            if (OversionsNr)
                return true;

            int temp = man.GetCount();
            // The five leading items are removed from the count, so the rest must be an even
            // number of pair items for the loop to end at 0.
            temp -= 5;//Rewind
            string strChoice2, strItem;
            bool bFound = false;
            while (temp != 0)
            {
                strChoice2 = man.ExtractString();
                strItem = man.ExtractString();
                try
                {
                    // A repeated choice replaces the earlier entry, so the last pair with that
                    // choice wins.
                    if (wDlg.m_dataMap.ContainsKey(strChoice2))
                        wDlg.m_dataMap.Remove(strChoice2);
                    wDlg.m_dataMap.Add(strChoice2, strItem);
                    if (String.Compare(strItem, strChoice) == 0)
                    {
                        bFound = true;
                    }
                }
                catch(ArgumentException)
                {
                }
                temp -= 2;
            }

            int i;
            // A value that is not in the list and lies between 1 and 9999 gets 40000 added unless
            // it is a coil, so 17 becomes 40017; a value that is not a whole number makes
            // Convert.ToInt32 throw FormatException.
            if (bFound == false)
            {
                i = Convert.ToInt32(strChoice);
                if (i > 0 && i < 10000 && !bCoil)
                {
                    i += 40000;
                    strChoice = string.Format("{0}", i);
                }
            }

            wDlg.m_strChoice = String.Format("{0}", strChoice);
            wDlg.m_strText = String.Format("{0}", strText);

            wDlg.ShowDialog();
            bool? result = wDlg.DialogResult;
            bool d = true;
            if (result.GetValueOrDefault() == d && result.HasValue)
            {
                strChoice = String.Format("{0}", wDlg.m_strChoice);
            }

            man.InitIterator();
            man.AddString(strChoice, 2, 0);


            return true;
        }

        /// <summary>
        /// Here the coil test uses item 1, not item 0 as in EditLogValue_200. The first pair whose
        /// item equals the raw value gives the choice; otherwise the number gets the same 40000
        /// offset, so "5" becomes "40005" for a register and stays "5" for a coil. After an
        /// exception only the icon is set.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bCoil;
            bCoil = (a_data[1] as IBaseParameter).id > 2360;

            CDataManager man = new CDataManager(a_data);

            TConvertInResult returnParameter = new TConvertInResult();
            returnParameter.iconIndex = a_data[1].iconIndex;

            try
            {
                man.InitIterator();
                string strValue = man.ExtractString();
                ITreeItem child = man.GetItem();

                string strBuffer = strValue + ", ";
                int count = man.GetCount();
                strBuffer += count.ToString() + ", ";

                string sChoice, sItem;
                string buffer;

                count -= 2;
                string name2 = string.Empty;
                sItem = buffer = sChoice = name2;
                bool bFound = false;
                while (count >= 2)
                {
                    sChoice = man.ExtractString();
                    sItem = man.ExtractString();
                    strBuffer += "(" + sChoice + ", " + sItem + "), ";
                    buffer = sItem;
                    if (String.Compare(buffer, strValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    count -= 2;
                }


                if (bFound)
                {
                    returnParameter.Value = sChoice;
                }
                else
                {
                    int i = Convert.ToInt32(strValue);
                    if (i > 0 && i < 10000 && !bCoil)
                    {
                        i += 40000;
                        returnParameter.Value = string.Format("{0}", i);
                    }
                    else
                    {
                        returnParameter.Value = string.Format("{0}", i);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return returnParameter;
        }

        /// <summary>
        /// Reverse lookup of the pairs after item 0: a matching choice gives its raw item. The
        /// 40000 offset is not taken off, so "40005" with no matching pair comes back as "40005".
        /// As in ConvertVorrangToRaw, the item count must be odd.
        /// </summary>
        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string strValue = man.ExtractString();
            int count = man.GetCount();
            count--;

            string name2 = string.Empty;
            string buffer2;
            buffer2 = name2;
            String sChoice, sItem;
            sItem = sChoice = name2;
            bool bFound = false;
            while (count != 0)
            {
                sChoice = man.ExtractString();
                sItem = man.ExtractString();
                buffer2 = sChoice;
                if (String.Compare(buffer2, strValue) == 0)        // wenn Wert erkannt -->
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }
            if (bFound)
            {
                strValue = sItem;
            }
            return strValue;
        }

        /// <summary>
        /// The ten values in items 0 to 9 are sorted in ascending order and written back, so zeros
        /// move to the front. Item 10 gets a 40-digit hex text in which each value's two bytes are
        /// swapped: 0x1234 becomes "3412" and 1 becomes "0100". Values above 65535 keep only their
        /// low 16 bits.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager man = new CDataManager(a_data);

            int i;
            int j;
            ushort[] ausShort = new ushort[10];

            man.InitIterator();
            for (i = 0; i < ausShort.Length; i++)
            {
                ausShort[i] = (ushort)man.ExtractInt();
            }
            Array.Sort(ausShort);
            man.MoveIterator(-10);//Rewind
            string sDummy = string.Empty;
            string buffer = string.Empty;
            for (i = 0; i < ausShort.Length; i++)
            {
                j = ausShort[i];
                j = ((j & 0xff) << 8) | ((j & 0xff00) >> 8);
                man.AddString(ausShort[i], 2, 0);
                buffer = String.Format("{0:X4}", j);
                sDummy += buffer;
            }

            man.AddString(sDummy, 2, 0);
            return true;
        }

        /// <summary>
        /// Reverse of PostEditLogValue_200: the hex text in item 0 is read as bytes, and each pair
        /// of bytes, low byte first, becomes one value in items 1 onward, so "3412" gives 0x1234.
        /// At most 40 digits fit the 20-byte buffer; an odd last digit and an odd last byte are
        /// dropped. Item 0 then gets the same text again.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iio;
            byte[] bTemp = new byte[20];
            char[] ctemp = new char[3];

            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            string temp = man.ExtractString();

            int iSize;
            iSize = bTemp.Length;
            Utility.FillArray1<Byte>(bTemp, 0xff);
            int iLen;
            iLen = temp.Length / 2;
            for (iio = 0; iio < iLen; iio++)
            {
                String sText;
                sText = temp.Substring(iio * 2, 2);
                bTemp[iio] = Convert.ToByte(sText, 16);
            }

            for (iio = 0; iio < iLen / 2; iio++)
            {
                man.AddString(Convert.ToUInt16((((int)bTemp[iio * 2] | (int)bTemp[iio * 2 + 1] << 8))), 2, 0);
            }
            man.InitIterator();
            man.AddString(temp, 0, 1);

            return true;
        }
        #endregion Logger

        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strTxt = string.Empty;
            string zDummy = string.Empty;

            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            int id = man.ExtractInt();
            String snDummy = man.ExtractString();
            // An id below 200 has its hex digits read as a decimal number and 5500 added: 0x76
            // (118) gives "76" and so 5576. An id whose hex form has a letter, such as 0xA0, makes
            // int.Parse throw FormatException.
            if (id < 200)
            {
                string sDummy = id.ToString("X");
                id = int.Parse(sDummy) + 5500;
            }

            IOperatingMode operatingMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;
            TTV4Action pAction = operatingMode.getAction();
            bool t_flags = ((TTV4Action.ImportExport & pAction) != 0);

            IApplicationRemoteControl remotecontrol = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bOnlineMode = remotecontrol.isOnlineMode;
            int currentProtocolNumber = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool ProtocolIsNotMemory = (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[currentProtocolNumber].protocolName != "Speichermodul");
            // Only the id 5576 is accepted without any question.
            if (id == 5576)
                return true;
            // For an import or export over a protocol other than the memory module while offline,
            // the user may go on anyway; the first button returns true, and the second button or
            // any exception returns false.
            if (t_flags && ProtocolIsNotMemory && !bOnlineMode)
            {
                try
                {
                    CWPFLanguageResourceManager resources = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    resources.setLanguage(a_applicationInfo.language);
                    MessageBoxResultEx result = CMessageBox.Show(resources.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                        resources.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                        a_applicationInfo.applicationTitle, new string[]{resources.getString("strContinueButton"),
                        resources.getString("strCancelButton")}, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    bool ContinueConversion = (result == MessageBoxResultEx.Button1);
                    if (ContinueConversion)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception)
                {
                    return false;
                }

            }


            else
            {
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strTxt);
                // The message gets the read string, the read id and 5576 as its three
                // placeholders, and the hook returns false.
                zDummy = string.Format(strTxt, snDummy, id, 5576);
                CMessageBox.Show(zDummy, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        /// <summary>
        /// Only when item 0 holds 216 and item 1 contains "..", item 0 is overwritten with the text
        /// after the first "..": "20..120" gives "120".
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iValue;

            CDataManager man = new CDataManager(a_data);

            man.InitIterator();
            iValue = man.ExtractInt();
            string sDummy;
            sDummy = man.ExtractString();

            if (iValue == 216)
            {
                int pos_dummy = sDummy.IndexOf("..");
                if (pos_dummy != -1)
                {
                    string bufDummy = sDummy.Substring(pos_dummy + 2);
                    man.InitIterator();
                    man.AddString(bufDummy, 0, 16389);
                }
            }

            return true;
        }

        #region Reglerabbild-Austausch für Setup
        /// <summary>
        /// The first byte of the image file selects the type: 0, 1 or 2 in this order; any other
        /// byte keeps the Direktverbindung default.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung
        }

        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        /// <summary>
        /// anSpeicherabbild is a 4096-byte array when enStatus is AllesOK, and null in both error
        /// cases.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The image file is read only if it was written less than 70 seconds ago. An older
            // file gives ZeitstempelFehlerhaft and a null image. A missing file returns
            // SonstigerFehler with type Direktverbindung and a null image.
            String sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";

            SpeicherabbildRegler Regler;
            Regler.nAbbildTyp = TypDatenabbild.Direktverbindung;
            Regler.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] bufferRegler = null;
            Regler.anSpeicherabbild = bufferRegler;

            // The existing file is read as a single serialized byte array; its first byte is the
            // type and the rest is copied to the start of a 4096-byte image, so a 4097-byte
            // payload fills the image and a shorter one leaves zeros at the end. A longer payload
            // makes BlockCopy throw ArgumentException, which the catch below does not handle.
            if (File.Exists(sPath))
            {
                FileInfo fileInfo = new FileInfo(sPath);
                if ((DateTime.Now - fileInfo.LastWriteTime).TotalSeconds < 70)                              // kein alter Zeitstempel vorhanden
                {
                    bufferRegler = new byte[0x1001];
                    FileStream fileStr = new FileStream(sPath, FileMode.Open);
                    try
                    {
                        bufferRegler = SerialisiertesByteArrayLesen(fileStr);

                        switch (bufferRegler[0])
                        {
                            case 0x00: Regler.nAbbildTyp = TypDatenabbild.SpeichermodulKlein; break;
                            case 0x01: Regler.nAbbildTyp = TypDatenabbild.SpeichermodulGross; break;
                            case 0x02: Regler.nAbbildTyp = TypDatenabbild.Direktverbindung; break;
                        }

                        Regler.anSpeicherabbild = new byte[0x1000];
                        Buffer.BlockCopy(bufferRegler, 1, Regler.anSpeicherabbild, 0, (bufferRegler.Length - 1));
                    }
                    catch (SerializationException)
                    {
                        // A file that does not match the expected layout gives SonstigerFehler and
                        // keeps the null image.
                        Regler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fileStr.Close();
                    }
                }
                else
                {
                    Regler.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                Regler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return Regler;
        }

        /// <summary>
        /// Liest ein im .NET-Binärformat abgelegtes Byte-Array, ohne beliebige Typen zu deserialisieren.
        /// </summary>
        private static byte[] SerialisiertesByteArrayLesen(Stream stream)
        {
            // Checks a fixed layout instead of running a general deserializer: a header record
            // (type 0 plus 16 bytes), a single-array record (type 15) with an object id, a length
            // and element type 2, then exactly that many bytes. Anything else, and an early end of
            // stream, becomes SerializationException; bytes after the array are not read.
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                if (reader.ReadByte() != 0)             // SerializedStreamHeader
                    throw new SerializationException();
                reader.ReadBytes(16);
                if (reader.ReadByte() != 15)            // ArraySinglePrimitive
                    throw new SerializationException();
                reader.ReadInt32();
                int length = reader.ReadInt32();
                if (length < 0 || reader.ReadByte() != 2)   // Primitivtyp Byte
                    throw new SerializationException();
                byte[] data = reader.ReadBytes(length);
                if (data.Length != length)
                    throw new SerializationException();
                return data;
            }
            catch (EndOfStreamException ex)
            {
                throw new SerializationException(ex.Message, ex);
            }
        }
        #endregion Reglerabbild-Austausch für Setup


        #region Konvertierungen
        /// <summary>
        /// Writes the marker, then the count (or -1 for a null table) and one Int32 key and one
        /// byte per entry, with BinaryWriter's little-endian layout; one entry {1000: 4} makes a
        /// 13-byte file. FileMode.Create replaces the old file, and write errors reach the caller
        /// after the stream is closed.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bOk = true;
            String sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!Directory.Exists(sPath)) Directory.CreateDirectory(sPath);
            sPath = Path.Combine(sPath, "Konvertierungen.bin");

            FileStream fileStr = new FileStream(sPath, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(fileStr);
            try
            {
                writer.Write(KONVERTIERUNGEN_KENNUNG);
                if (m_dKonvertierungen == null)
                {
                    writer.Write(-1);
                }
                else
                {
                    writer.Write(m_dKonvertierungen.Count);
                    foreach (KeyValuePair<int, byte> entry in m_dKonvertierungen)
                    {
                        writer.Write(entry.Key);
                        writer.Write(entry.Value);
                    }
                }
                writer.Flush();
            }
            finally
            {
                fileStr.Close();
            }
            return bOk;
        }

        /// <summary>
        /// The table starts empty, so a missing file leaves an empty table and returns true. A
        /// stored count of -1 gives null with true, and a wrong marker or a file cut short gives
        /// null with false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bOk = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            String sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";

            if (File.Exists(sPath))
            {
                FileStream fileStr = new FileStream(sPath, FileMode.Open);
                try
                {
                    m_dKonvertierungen = KonvertierungenAusStreamLesen(fileStr);
                }
                catch (SerializationException)
                {
                    m_dKonvertierungen = null;
                    bOk = false;
                }
                finally
                {
                    fileStr.Close();
                }
            }
            return bOk;
        }

        /// <summary>
        /// A key that is stored twice keeps the last byte, because the indexer overwrites instead
        /// of throwing.
        /// </summary>
        private static Dictionary<int, byte> KonvertierungenAusStreamLesen(Stream stream)
        {
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                if (reader.ReadInt32() != KONVERTIERUNGEN_KENNUNG)
                    throw new SerializationException();
                int count = reader.ReadInt32();
                if (count < 0)
                    return null;
                Dictionary<int, byte> result = new Dictionary<int, byte>();
                for (int i = 0; i < count; i++)
                {
                    int key = reader.ReadInt32();
                    result[key] = reader.ReadByte();
                }
                return result;
            }
            catch (EndOfStreamException ex)
            {
                throw new SerializationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Offsets 512 to 749, which the Read path fills from a cold-start image, and the single
        /// offsets 355 to 358, 608 and 1578 are not compared. Every other difference is recorded
        /// with the converted byte: old[1000] = 3 against 4 records {1000: 4} and gives false. The
        /// converted image must be at least as long as the old one.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool retVal = true;
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (i < 512 || i > 749)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        switch (i)
                        { //Konvertierung eigentlich nicht unterschiedlich, da das ein datenzeiger ist.
                            case 608:
                            case 1578:
                            case 355: case 356: case 357: case 358:
                                break;
                            default:
                                {
                                    retVal = false;
                                    m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                                    break;
                                }
                        }

                    }
                }
            }
            // The table is saved on every call, including when no difference was found, so the
            // file always matches the last comparison.
            KonvertierungenSichern();
            return retVal;
        }

        /// <summary>
        /// Puts the recorded conversion bytes over an image built from the items and then reads the
        /// values back into the items. m_dKonvertierungen must not be null, and every key must be
        /// an offset inside the image.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, pReglerabbild, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> nextEntry = m_dKonvertierungen.ElementAt(i);
                pReglerabbild.aDatentraegerabbild[nextEntry.Key] = nextEntry.Value;
            }
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, pReglerabbild, m_dbSPPTabelle);
        }
        #endregion Konvertierungen

        #region Load Processed File
        /// <summary>
        /// Reads the _PARAMETER entries into a map keyed by ID, where a repeated ID throws
        /// ArgumentException, then reads the _TREE210 nodes and follows their Next ID chain from
        /// node "0". Parameter nodes with a READ or WRITE value and a communication item are
        /// collected in chain order.
        /// </summary>
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(String sPath)
        {
            List<CommonFunctions.ParameterEntry> retVal = new List<CommonFunctions.ParameterEntry>();
            Dictionary<String, CommonFunctions.ParameterEntry> dict = new Dictionary<String, CommonFunctions.ParameterEntry>();
            XPathDocument document = new XPathDocument(sPath);
            XPathNavigator navigator = document.CreateNavigator();
            XPathNodeIterator iterator = navigator.Select("/*/_PARAMETER");
            while (iterator.MoveNext())
            {
                CommonFunctions.ParameterEntry temp = new CommonFunctions.ParameterEntry();
                XPathNodeIterator iterator2 = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (iterator2.MoveNext())
                {
                    if (string.Compare(iterator2.Current.Name, "_SDC_KTSPP_210") == 0)
                    {
                        temp.communicationItem = iterator2.Current.Value;
                    }
                    else if (string.Compare(iterator2.Current.Name, "NameD") == 0)
                    {
                        temp.name = iterator2.Current.Value;
                    }
                    else if (string.Compare(iterator2.Current.Name, "ID") == 0)
                    {
                        temp.Id = iterator2.Current.Value;
                    }
                }
                dict.Add(temp.Id, temp);
            }

            List<CMain.TreeItemStruct> lTreeListe = new List<CMain.TreeItemStruct>();

            document = new XPathDocument(sPath);
            navigator = document.CreateNavigator();
            iterator = navigator.Select("/*/_TREE210");
            while (iterator.MoveNext())
            {
                CMain.TreeItemStruct temp = new CMain.TreeItemStruct();
                XPathNodeIterator iterator2 = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (iterator2.MoveNext())
                {
                    if (string.Compare(iterator2.Current.Name, "ID") == 0)
                    {
                        temp.sId = iterator2.Current.Value;
                    }
                    if (string.Compare(iterator2.Current.Name, "Item_x0020_ID") == 0)
                    {
                        temp.sItemId = iterator2.Current.Value;
                    }
                    if (string.Compare(iterator2.Current.Name, "Next_x0020_ID") == 0)
                    {
                        temp.sNextId = iterator2.Current.Value;
                    }
                    if (string.Compare(iterator2.Current.Name, "From_x0020_Table") == 0)
                    {
                        temp.sFromTable = iterator2.Current.Value;
                    }
                    if (string.Compare(iterator2.Current.Name, "READ") == 0)
                    {
                        temp.sRead = iterator2.Current.Value;
                    }
                    if (string.Compare(iterator2.Current.Name, "WRITE") == 0)
                    {
                        temp.sWrite = iterator2.Current.Value;
                    }
                }
                lTreeListe.Add(temp);
            }

            CMain.TreeItemStruct root = new CMain.TreeItemStruct();
            GetTreeItem("0", lTreeListe, out root);

            // The walk ends when a node has no Next ID, or when the Next ID matches no node,
            // because GetTreeItem then returns an empty struct whose fields are null.
            while (root.sNextId != null)
            {
                if (root.sFromTable == "_PARAMETER")
                {
                    // A missing READ or WRITE element leaves the field null, which also counts as
                    // not empty here; the item ID must exist among the _PARAMETER entries, or the
                    // lookup throws KeyNotFoundException.
                    if (root.sRead != "" || root.sWrite != "")
                    {
                        if (dict[root.sItemId].communicationItem != "" && dict[root.sItemId].communicationItem != null)
                        {
                            retVal.Add(dict[root.sItemId]);
                        }
                    }
                }
                GetTreeItem(root.sNextId, lTreeListe, out root);
            }
            return retVal;
        }


        /// <summary>
        /// Linear search in which the first node with a matching ID wins; with no match,
        /// stFoundItem gets a default struct and the method returns false.
        /// </summary>
        private static bool GetTreeItem(String sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }
            CMain.TreeItemStruct defaultValue = new CMain.TreeItemStruct();
            stFoundItem = defaultValue;
            return false;
        }
        #endregion Load Processed File
    }
}
