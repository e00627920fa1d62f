/*
 * Static handlers for a controller's parameter tree. Each is called with a list of tree items,
 * walks it with a CDataManager iterator at fixed relative positions, recomputes values and writes
 * them back. Most image work follows one pattern: build a byte image (Reglerabbild) from the tree
 * through the SPP table that SPPDictionaryErzeugen loads from XML, let a RENVOTIX_220 routine
 * change it (cold start, interlocks, version conversion, function-block changes), then import it
 * back with ReglerdatenImportieren. UpdateAfterUpload_200 dispatches on the operating action and
 * chooses the image source: cold start, a recent binary image file, a loaded file or an older file
 * layout. Static flags link the calls: m_bVerriegelungenBerechnen lets a handler that already
 * applied interlocks suppress the next recalculation, and m_bEventVorLadenAbgeschlossen switches
 * between the two phases of a file load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.SdcMemoryModuleKT;
using System.Xml.XPath;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.StandardTrovisCommonTools3;
using System.IO;
using IXRIRIO.RENVOTIXAnbindung_220;
using System.Windows;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using static IXRIRIO.GalvaVio.ModulDatenaustausch;

namespace IXRIRIO.Trovis5575_TV4
{
    /// <summary>
    /// All state is held in public static fields, so every handler and every caller in the process
    /// shares one SPP table, one list of conversion differences and one set of load-phase flags;
    /// nothing here guards against concurrent calls.
    /// </summary>
    public static class CConfiguration_220
    {
        /// <summary>
        /// File name of the SPP table; SPPDictionaryErzeugen resolves it in the parent of the
        /// module directory it is given.
        /// </summary>
        public static string m_strDataBase = "KTSPP5575.xml";
        /// <summary>
        /// Same name as the row element both SPP loaders select with their XPath query.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5575_220";
        /// <summary>
        /// Time of the last online group read in PreReadDirectoryOnline; starting at
        /// DateTime.MinValue makes the first comparison exceed the 60-second gap, so the first
        /// online call reads from the device.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// When a handler has just imported an image with interlocks applied, it sets this to
        /// false; the next pass through UpdateAfterUpload_200 that would recalculate interlocks
        /// then skips that work once and sets it back to true.
        /// </summary>
        static public bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Becomes true once PreReadDirectoryOnline has settled the conversion question, so the
        /// version dialog is not shown again; the shown code only ever sets it to true.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Result of that decision: true means the converted image replaces the one read from the
        /// file; the error paths set it to false.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP table keyed by numeric SPP_ID. It stays null until SPPDictionaryErzeugen runs, which
        /// UpdateAfterUpload_200 and GetDefaultValue trigger on demand; every image build and
        /// import passes it on.
        /// </summary>
        public static Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Reverse index from the Position value to all SPP_IDs stored at it; several IDs can share
        /// one position, so each key holds a list in file order.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Offset-to-byte map of every difference AbbilderVergleichen found between an image and
        /// its converted form; KonvertierungenSichern writes it to disk and
        /// KonvertierungenDurchfuehrenOnlineModus replays it.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id, filled once on the first GetDefaultValue call
        /// and reused afterwards.
        /// </summary>
        public static Dictionary<int, String> m_dDefaults = null;
        /// <summary>
        /// Fixed defaults that replace the cold-start value for these ids when GetDefaultValue
        /// fills its cache.
        /// </summary>
        public static Dictionary<int, String> m_dFixDefaults = new Dictionary<int, string>()
        {
            { 10018, "10" },
            { 10020, "50" },
            { 10021, "10" },
            { 10023, "50" },
            { 10024, "10" },
            { 10026, "50" },
        };
        public static bool m_bFileToLoad = false;


        /// <summary>
        /// Return value of DatenabbildVonDateiAuslesen: where the image came from, the 4096-byte
        /// image itself (null when no file was read or deserialisation failed) and the read status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }
        /// <summary>
        /// Source of the image, chosen by the first byte of the stored array: 0, 1 and 2 map to
        /// these three values in order, and any other byte leaves the preset Direktverbindung.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross,
            Direktverbindung
        }
        /// <summary>
        /// Callers use the image only on AllesOK; both error values lead to an empty image and a
        /// message to the user.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        /// <summary>
        /// Parses the SPP XML and rebuilds m_dbSPPTabelle and m_dbEEAdrSPPIds from scratch, one
        /// DB_ENTRY per SSP_SPP_5575_220 row. Child elements are matched by exact, case-sensitive
        /// name and unknown ones are ignored. A duplicate SPP_ID makes Dictionary.Add throw after
        /// the earlier rows were added, and a non-numeric Position or SPP_ID throws from the
        /// conversion, so a faulty file leaves the tables partly filled.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // The literal backslash and '..' place the file one level up: a module directory D
            // gives D\..\KTSPP5575.xml, the file in D's parent.
            string sBasePath = sPath + @"\..\";
            XPathDocument doc = new XPathDocument(sBasePath + m_strDataBase);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator it = nav.Select("/_KTSPP5575/SSP_SPP_5575_220");

            // create a new DB_ENTRY table
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();

            // create a new EEAdrSPP table
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            // get all instances from the XML table
            while (it.MoveNext())
            {
                // A new entry per row, so a row that lacks a child element keeps whatever
                // DB_ENTRY's constructor gives that field.
                DB_ENTRY dbe = new DB_ENTRY();

                // Get the first child node of one instance
                XPathNodeIterator it1 = it.Current.SelectChildren(XPathNodeType.Element);

                // iterate through all child nodes and fill the values in the DB_ENTRY table
                while (it1.MoveNext())
                {
                    if (String.Compare(it1.Current.Name, "Position") == 0)
                    {
                        dbe.nPos = Convert.ToInt32(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Typ_SPP") == 0)
                    {
                        dbe.strType = it1.Current.Value;
                    }
                    else if (String.Compare(it1.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean accepts 'True' or 'False' in any letter case; values
                        // such as '1' or '0' throw a FormatException.
                        dbe.bOnlineRead = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Offline-Read") == 0)
                    {
                        dbe.bOfflineRead = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Online-Write") == 0)
                    {
                        dbe.bOnlineWrite = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Offline-Write") == 0)
                    {
                        dbe.bOfflineWrite = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Online-Reset") == 0)
                    {
                        dbe.bOnlineReset = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "SPP_ID") == 0)
                    {
                        dbe.strSPP_ID = it1.Current.Value;
                    }
                    else if (String.Compare(it1.Current.Name, "ID") == 0)
                    {
                        dbe.strID = it1.Current.Value;
                    }
                }
                // Typ_SPP may carry a subtype after the first colon: 'A:B' becomes type 'A' with
                // subtype 'B', and 'A:B:C' becomes type 'A' with subtype 'B:C'; without a colon
                // the subtype is empty.
                int iSeperator = dbe.strType.IndexOf(':');
                if (iSeperator == -1)
                {
                    dbe.strSubType = "";
                }
                else
                {
                    dbe.strSubType = dbe.strType.Substring(iSeperator + 1);
                    dbe.strType = dbe.strType.Substring(0, iSeperator);
                }
                // add a table entry for every SPP id
                m_dbSPPTabelle.Add(Convert.ToInt32(dbe.strSPP_ID), dbe);

                // add a new entry for every eeprom addr
                if (m_dbEEAdrSPPIds.ContainsKey(dbe.nPos))
                {
                    // if there is already an entry add the new spp id to the exitsing
                    m_dbEEAdrSPPIds[dbe.nPos].Add(int.Parse(dbe.strSPP_ID));
                }
                else
                {
                    // if no adresse is found create a new list and add the id
                    List<int> list = new List<int>();
                    // A new list is created only for the first SPP_ID at a position; later IDs at
                    // that position are appended to it above.
                    list.Add(int.Parse(dbe.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(dbe.nPos, list);
                }
            }
        }

        /// <summary>
        /// Same row parsing as SPPDictionaryErzeugen, but for a legacy table given by full path;
        /// the result is returned, not stored, is keyed by the SPP_ID string and has no position
        /// index. UpdateAfterUpload_200 uses it for format-422 files of version 200 or higher.
        /// </summary>
        private static Dictionary<String, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator it = nav.Select("/_KTSPP5575/SSP_SPP_5575_220");
            Dictionary<String, DB_ENTRY> SppTabelle = new Dictionary<String, DB_ENTRY>();

            while (it.MoveNext())
            {
                DB_ENTRY dbe = new DB_ENTRY();

                // Get the first child node of one instance
                XPathNodeIterator it1 = it.Current.SelectChildren(XPathNodeType.Element);

                // iterate through all child nodes and fill the values in the DB_ENTRY table
                while (it1.MoveNext())
                {
                    if (String.Compare(it1.Current.Name, "Position") == 0)
                    {
                        dbe.nPos = Convert.ToInt32(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Typ_SPP") == 0)
                    {
                        dbe.strType = it1.Current.Value;
                    }
                    else if (String.Compare(it1.Current.Name, "Online-Read") == 0)
                    {
                        dbe.bOnlineRead = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Offline-Read") == 0)
                    {
                        dbe.bOfflineRead = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Online-Write") == 0)
                    {
                        dbe.bOnlineWrite = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Offline-Write") == 0)
                    {
                        dbe.bOfflineWrite = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "Online-Reset") == 0)
                    {
                        dbe.bOnlineReset = Convert.ToBoolean(it1.Current.Value);
                    }
                    else if (String.Compare(it1.Current.Name, "SPP_ID") == 0)
                    {
                        dbe.strSPP_ID = it1.Current.Value;
                    }
                    else if (String.Compare(it1.Current.Name, "ID") == 0)
                    {
                        dbe.strID = it1.Current.Value;
                    }
                }
                int iSeperator = dbe.strType.IndexOf(':');
                if (iSeperator == -1)
                {
                    dbe.strSubType = "";
                }
                else
                {
                    dbe.strSubType = dbe.strType.Substring(iSeperator + 1);
                    dbe.strType = dbe.strType.Substring(0, iSeperator);
                }                
                // The key is the raw string, so '07' and '7' would be two entries here, unlike the
                // numeric key of m_dbSPPTabelle; a repeated string throws.
                SppTabelle.Add(dbe.strSPP_ID, dbe);
            }
            return SppTabelle;
        }

        /// <summary>
        /// Recomputes derived data after the plant selection is edited. CObject5579_210 reads the
        /// common data at the iterator, applies the preset for the new plant number, rebuilds CO
        /// and PA data and then writes its sections back. Each Extract and Update call consumes
        /// items from the same iterator, so the order of these calls fixes which tree item each
        /// value lands in; reordering them shifts every later position. Any exception is traced and
        /// swallowed, and the method still returns true.
        /// </summary>
        static public CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {                
                string aktuellerBenutzerLevel = string.Format("{0:d}", CGlobals.g_iUserLevel);
                CDataManager cdm = new CDataManager(a_data);
                CObject5579_210 cObject5579 = new CObject5579_210();
                cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                cObject5579.ExtractCommonData(ref cdm);

                #region Anlagevorgaben
                // A preset is applied only when the plant number differs from the previous one, so
                // running again with an unchanged number does not reapply it.
                if (cObject5579.conf.anlagen_nummer_intern != cObject5579.conf.anlagen_nummer_vorherige)
                {
                    switch (cObject5579.conf.anlagen_nummer_intern)
                    {
                        case 10: cObject5579.anlagen_vorgabe_10(); break;
                        case 11: cObject5579.anlagen_vorgabe_11(); break;
                        case 12: cObject5579.anlagen_vorgabe_12(); break;
                        case 13: cObject5579.anlagen_vorgabe_13(); break;
                        case 15: cObject5579.anlagen_vorgabe_15(); break;
                        case 16: cObject5579.anlagen_vorgabe_16(); break;
                        case 19: cObject5579.anlagen_vorgabe_19(); break;
                        case 20: cObject5579.anlagen_vorgabe_20(); break;
                        case 21: cObject5579.anlagen_vorgabe_21(); break;
                        case 22: cObject5579.anlagen_vorgabe_22(); break;
                        case 23: cObject5579.anlagen_vorgabe_23(); break;
                        case 30: cObject5579.anlagen_vorgabe_30(); break;
                        case 31: cObject5579.anlagen_vorgabe_31(); break;
                        case 32: cObject5579.anlagen_vorgabe_32(); break;
                        case 33: cObject5579.anlagen_vorgabe_33(); break;
                        case 35: cObject5579.anlagen_vorgabe_35(); break;
                        case 40: cObject5579.anlagen_vorgabe_40(); break;
                        case 41: cObject5579.anlagen_vorgabe_41(); break;
                        case 45: cObject5579.anlagen_vorgabe_45(); break;
                        case 100: cObject5579.anlagen_vorgabe_100(); break;
                        case 101: cObject5579.anlagen_vorgabe_101(); break;
                        case 110: cObject5579.anlagen_vorgabe_110(); break;
                        case 111: cObject5579.anlagen_vorgabe_111(); break;
                        case 112: cObject5579.anlagen_vorgabe_112(); break;
                        case 116: cObject5579.anlagen_vorgabe_116(); break;
                        case 119: cObject5579.anlagen_vorgabe_119(); break;
                        // Plant numbers are stored times ten: an unknown value 17 is traced as
                        // 1.70 ({0:F} gives two decimals with the current culture's separator).
                        default: System.Diagnostics.Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", cObject5579.conf.anlagen_nummer_intern / 10.0)); break;
                    }
                }
                #endregion

                // SetzeAnlagenFunktionsweise runs here only; PostReadAnlage_200 goes straight to
                // the CO and PA setup.
                cObject5579.SetzeAnlagenFunktionsweise();
                cObject5579.setup_co_daten();
                cObject5579.setup_pa_daten();

                int iIndex = 0;
                cObject5579.UpdateCommonData(ref cdm);

                // Copies a block of 166 items into the 166 items that follow it. With the iterator
                // at item p, iteration k reads p+k, moves to p+k+166, writes there (AddString
                // advances one), and steps back 166 to p+k+1. After the loop the iterator stands
                // at p+166, the first copied item, where UpdateConfData continues.
                for (iIndex = 0; iIndex < 166; ++iIndex)
                {
                    string sName = cdm.ExtractString();
                    cdm.MoveIterator(165);
                    cdm.AddString(sName, CGlobals.READONLY, CGlobals.PRIVATE);
                    cdm.MoveIterator(-166);
                }

                cObject5579.UpdateConfData(ref cdm);
                // Same copy for the 90 configuration items: with the iterator at q, item q+k is
                // written to q+k+90, and the iterator ends at q+90 for the PA updates.
                for (iIndex = 0; iIndex < 90; ++iIndex)
                {
                    string sName = cdm.ExtractString();
                    cdm.MoveIterator(89);
                    cdm.AddString(sName, CGlobals.READONLY, CGlobals.PRIVATE);
                    cdm.MoveIterator(-90);
                }

                // The four PA sections and the sensor data follow one another in the tree in this
                // order.
                cObject5579.UpdatePA1Data(ref cdm);
                cObject5579.UpdatePA2Data(ref cdm);
                cObject5579.UpdatePA4Data(ref cdm);
                cObject5579.UpdatePA5Data(ref cdm);
                cObject5579.UpdateFuehlerData(ref cdm);

                // The user level is read from the tree item after the sensor data and replaces the
                // database level set at the start before UpdateTreeItems uses it.
                cObject5579.m_iUserLevel = cdm.ExtractInt();
                cObject5579.UpdateTreeItems(ref cdm);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            // Returns true even when an exception was swallowed above.
            return true;
        }

        /// <summary>
        /// Same flow as Set_Anlage_200 after a read, but without SetzeAnlagenFunktionsweise,
        /// without the two block copies and without exception handling, so any failure reaches the
        /// caller.
        /// </summary>
        static public CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string aktuellerBenutzerLevel = string.Format("{0}", CGlobals.g_iUserLevel);
            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject5579.ExtractCommonData(ref cdm);

            #region Anlagevorgaben
            if (cObject5579.conf.anlagen_nummer_intern != cObject5579.conf.anlagen_nummer_vorherige)
            {
                switch (cObject5579.conf.anlagen_nummer_intern)
                {
                    case 10: cObject5579.anlagen_vorgabe_10(); break;
                    case 11: cObject5579.anlagen_vorgabe_11(); break;
                    case 12: cObject5579.anlagen_vorgabe_12(); break;
                    case 13: cObject5579.anlagen_vorgabe_13(); break;
                    case 15: cObject5579.anlagen_vorgabe_15(); break;
                    case 16: cObject5579.anlagen_vorgabe_16(); break;
                    case 19: cObject5579.anlagen_vorgabe_19(); break;
                    case 20: cObject5579.anlagen_vorgabe_20(); break;
                    case 21: cObject5579.anlagen_vorgabe_21(); break;
                    case 22: cObject5579.anlagen_vorgabe_22(); break;
                    case 23: cObject5579.anlagen_vorgabe_23(); break;
                    case 30: cObject5579.anlagen_vorgabe_30(); break;
                    case 31: cObject5579.anlagen_vorgabe_31(); break;
                    case 32: cObject5579.anlagen_vorgabe_32(); break;
                    case 33: cObject5579.anlagen_vorgabe_33(); break;
                    case 35: cObject5579.anlagen_vorgabe_35(); break;
                    case 40: cObject5579.anlagen_vorgabe_40(); break;
                    case 41: cObject5579.anlagen_vorgabe_41(); break;
                    case 45: cObject5579.anlagen_vorgabe_45(); break;
                    case 100: cObject5579.anlagen_vorgabe_100(); break;
                    case 101: cObject5579.anlagen_vorgabe_101(); break;
                    case 110: cObject5579.anlagen_vorgabe_110(); break;
                    case 111: cObject5579.anlagen_vorgabe_111(); break;
                    case 112: cObject5579.anlagen_vorgabe_112(); break;
                    case 116: cObject5579.anlagen_vorgabe_116(); break;
                    case 119: cObject5579.anlagen_vorgabe_119(); break;
                    default: System.Diagnostics.Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", cObject5579.conf.anlagen_nummer_intern / 10.0)); break;
                }
            }
            #endregion

            // Without the block copies, each Update call starts where the previous one left the
            // iterator.
            cObject5579.setup_co_daten();
            cObject5579.setup_pa_daten();

            cObject5579.UpdateCommonData(ref cdm);
            cObject5579.UpdateConfData(ref cdm);
            cObject5579.UpdatePA1Data(ref cdm);
            cObject5579.UpdatePA2Data(ref cdm);
            cObject5579.UpdatePA4Data(ref cdm);
            cObject5579.UpdatePA5Data(ref cdm);
            cObject5579.UpdateFuehlerData(ref cdm);

            cObject5579.m_iUserLevel = cdm.ExtractInt();
            // The value just read from the tree is overwritten again with the database user level,
            // so the tree item is consumed only to advance the iterator.
            cObject5579.m_iUserLevel = cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject5579.UpdateTreeItems(ref cdm);

            return true;
        }

        /// <summary>
        /// Subscribed in UpdateAfterUpload_200. The sender is cast to IBaseDatabase, and any other
        /// sender throws InvalidCastException. The module's language file is reloaded from the
        /// ModuleDirectory value for the database's new language.
        /// </summary>
        static public void languageChangedEventHandler(object sender, EventArgs e)
        {
            // current database object.
            IBaseDatabase database = (IBaseDatabase)sender;

            // Update the language data in the module which directory is passed to the module.
            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
        }

        /// <summary>
        /// Builds the full controller image from the current tree, applies interlocks, writes the
        /// resulting changes back into the tree, and stores the image in compressed string form as
        /// the value of parameter 9999. The header uses type 5575, firmware from parameter 2 and
        /// serial number from parameter 3, with hardware version and high serial word zero. It
        /// needs m_dbSPPTabelle loaded and ids 2, 3 and 9999 in the current parameter table.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data, int Ist5575_8)
        {
            // Aktuelles Abbild anlegen
            RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // Aktuelles Abbild generieren
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

            // Gesetzte Verriegelungen berechnen und in abbild einfuegen
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref aktuellesAbbild, Ist5575_8);

            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

            // Header zusammenstricken
            AppDatenaustausch.CompleteAbbildHeader kopf = new AppDatenaustausch.CompleteAbbildHeader();
            kopf.type = 5575;
            // The ushort cast keeps the low 16 bits, e.g. 70000 becomes 4464; the same holds for
            // the serial number below.
            kopf.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            kopf.hwVersion = 0;
            kopf.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            kopf.serialHi = 0;

            // ID our String generieren      
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(aktuellesAbbild.aDatentraegerabbild, kopf);
        }

        /// <summary>
        /// Switches on each LoadFile pass of UpdateAfterUpload_200: false means the next pass is
        /// the one before the file is applied, true means the following pass handles the loaded
        /// data.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second load pass when the indicator parameter still holds the '10' written in
        /// the first pass, which the code treats as a file in the older 422 layout.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;

        /// <summary>
        /// Post-action handler dispatched on the operating action. After preparing the binary
        /// directory and SPP table and checking the plant selection, it saves a cold-start image
        /// for NEW, subscribes events and imports defaults offline for Start, merges a recent image
        /// file after a whole-device Read or All, patches some zero values after ReadMemoryModule,
        /// runs the two-phase file load for LoadFile and otherwise recalculates interlocks offline.
        /// Unless it returns early or throws, it ends by storing the full image in parameter 9999
        /// and restoring the modified state.
        /// </summary>
        static public CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Remembered so that, at the end, a modified mark caused only by this handler can be
            // cleared again.
            bool modificationBefore = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // The directory named by LoadFile.m_sPathLoadedFileBinaryDirectory is created on every
            // call if missing; CreateDirectory also creates missing parent folders.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action action;
            bool dataBaseExpanded = false;

            // create a new spp dictionary if not already done
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            try
            {
                System.Diagnostics.Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                action = operatingMode.getAction();
                System.Diagnostics.Trace.WriteLine(string.Format("ccccc {0}", action));

                IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool isOnlineMode = applicationRemoteControl.isOnlineMode;

                // Wenn Bedienebene geladen oder ausgelesen wird, Anlage auf 1.0 chen setzen um bedienebene zu pruefen
                for (int i = 0; i < a_data.Count; i++)
                {
                    {
                        // Looks for the plant parameter with id 6. The FlagLowerLimit test reads
                        // the flags of a_data[0], not of the found item, and the loop stops at the
                        // first id 6 only when that test passes.
                        if (a_data[i] is IBaseParameter)
                        {
                            if (((IBaseParameter)a_data[i]).id == 6)
                            {
                                // Both branches below run only when a_data[0] has FlagLowerLimit,
                                // which SanityCheckGeraetAusgelesen also uses to reset items to
                                // defaults.
                                if ((a_data[0].parameterFlags & TParameterFlags.FlagLowerLimit) == TParameterFlags.FlagLowerLimit)
                                {

                                    // erlaubte Anlagenabbilder aus CMain.Anlagen5575_8 finden
                                    if (CMain.Anlagen5575_8.Contains(a_data[i].intValue))
                                    {
                                        // A plant number listed in CMain.Anlagen5575_8 keeps its
                                        // value and parameter 8 is set to 1.
                                        ITreeItem tiToChange = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];
                                        tiToChange.intValue = 1;
                                    }
                                    else // sonst andere Abbilder nach Abbild 1 mit Gerätekompatibilität ändern
                                    {
                                        // Any other plant is reset to '10' and Anlage_Aendern
                                        // rebuilds the image for it; that call sets
                                        // m_bVerriegelungenBerechnen to false, which affects the
                                        // branches below.
                                        a_data[i].Value = "10";
                                        Anlage_Aendern(a_data, a_applicationInfo, a_delayedOperation);
                                    }
                                    // Only the first id-6 item whose flag test passes is handled.
                                    break;
                                }
                            }
                        }
                    }
                }


                #region Aktuelles Dataset nach dem Hochladen erzeugen
                
                if (action == TTV4Action.TV4_ACTION_NEW) // generate abbild for kaltstart to be able to reset consts afterwards
                {
                    // Drops the differences recorded by an earlier AbbilderVergleichen when a new
                    // project is created.
                    m_dKonvertierungen = null;

                    // Kaltstartabbild erzeugen
                    RENVOTIXAnbindung.Reglerabbild kaltstartAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    // The cold-start image is saved through KaltstartabbildAustausch so that
                    // constants can later be reset from it.
                    RENVOTIX_220.RENVOTIXReglerKaltstart(ref kaltstartAbbild, CMain.Ist5575_8(a_applicationInfo));
                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(kaltstartAbbild.aDatentraegerabbild);
                }

                // Hochladen
                if (action == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += LoadFile.StartLoadFileEvent;
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += CMain.OnReadParams;
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += CMain.OnWriteParams;

                    // The probe reads communicationItem of the first item; if that access throws,
                    // the handler returns true at once, skipping the cold-start import, the
                    // language setup and the parameter 9999 update.
                    bool logs = false;

                    try
                    {
                        if (a_data[0].communicationItem != null)
                        {
                            logs = false;
                        }
                    }
                    catch (Exception)
                    {
                        logs = true;
                        return true;
                    }

                    // Wenn Offline einmal das Kaltsrtabbild setzen, damit alle Parameter Default gesetzt werden
                    if (!isOnlineMode)
                    {
                        // Offline there is no device to read, so a cold-start image is imported
                        // and every parameter starts from its cold-start value.
                        dataBaseExpanded = true;
                        RENVOTIXAnbindung.Reglerabbild startAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_220.RENVOTIXReglerKaltstart(ref startAbbild, CMain.Ist5575_8(a_applicationInfo));

                        // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, startAbbild, m_dbSPPTabelle);
                    }
                }
                // ausgelesen oder übertragen
                else if ((action == TTV4Action.Read || action == TTV4Action.All)
                    && CMain.m_readWholeDeviceCommand)
                {
                    // The whole-device command is consumed here; a later Read or All without a new
                    // command falls through to the final else branch.
                    CMain.m_readWholeDeviceCommand = false;

                    // Neues Abbild anlegen
                    RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                    // A missing file, a file older than 70 seconds or a failed deserialisation
                    // gives a non-OK status and leads to the else branch below.
                    SpeicherabbildRegler speicherabbildRegler = DatenabbildVonDateiAuslesen();

                    // bei älteren FW-Versionen das Fehlerzustands mit 131 setzen
                    int ActuelleFW = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // For firmware below 132 the byte at offset 1578 is set to 131 before the
                    // image is used. Offset 1578 is also the low byte of the 16-bit version that
                    // the checks below read with BitConverter.ToUInt16 at 1578.
                    if (ActuelleFW < 132 && speicherabbildRegler.anSpeicherabbild != null)
                    {
                        speicherabbildRegler.anSpeicherabbild[1578] = 131; // INT_8_CTR_ASSY_ERROR_STATUS
                    }
                    // This takes over the array reference, not a copy: aktuellesAbbild now works
                    // directly on the file image, which is null when no file was read.
                    aktuellesAbbild.aDatentraegerabbild = speicherabbildRegler.anSpeicherabbild;

                    if (speicherabbildRegler.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild VonDateiAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                        // Im Direktverbindungsmodus weiter die ausgelesenen Daten verwenden (zumindest vorerst)
                        if (speicherabbildRegler.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                            // Auslesen von Low-Level über Direktverbdindung; 
                            // normale Verarbeitung; ausgelesenes Abbild vollständig verarbeiten; weiter auf diese Basis aufbauen.

                        }
                        else // Speichermodul auslesen
                        {
                            // In diesem Fall wurden nur die kanaltragenden SPP-Adressen ausgelesen. 
                            // Aus diesem Grund erst das Startabbild erzeugen und dann die in den Reglerparametern vorhandenen 
                            // Daten in dieses Abbild einfügen / überschreiben
                            RENVOTIXAnbindung.Reglerabbild aktuellesAbbildStart = new RENVOTIXAnbindung.Reglerabbild(1);

                            // Startabbild aufrufen
                            RENVOTIX_220.RENVOTIXReglerKaltstart(ref aktuellesAbbildStart, CMain.Ist5575_8(a_applicationInfo));

                            // Offset 512 =  HEX: 0x200
                            int iOffsetParameterArray = 512;
                            // Liste der Adressen, deren Werte des Reglerabbilds nicht übernommen weden muessen
                            List<int> lisNichtAuslesenSPP_ID = new List<int>() {
                                513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525,
                                528, 529, 530, 531, 572, 573, 574, 578, 579, 580
                            };

                            // Offsets 512 to 749 (238 bytes) are taken from the cold-start image,
                            // except the 21 listed offsets, which keep the values read from the
                            // module; AbbilderVergleichen skips the same range 512 to 749.
                            int i = iOffsetParameterArray;
                            for (i = iOffsetParameterArray; i < iOffsetParameterArray + 238; i++)
                            {
                                // Laden aller Parameter die uebernommen werden sollen
                                if (!lisNichtAuslesenSPP_ID.Contains(i))
                                {
                                    aktuellesAbbild.aDatentraegerabbild[i] = aktuellesAbbildStart.aDatentraegerabbild[i];
                                } // Ende if(!lisNichtAuslesenSPP_ID.Contains(i))
                            }

                            // Wenn SM klein erkannt, sind die Adressen kurz
                            if (speicherabbildRegler.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // For the small module, 152 bytes from offset 2048 (offsets 2048
                                // to 2199) also come from the cold-start image.
                                System.Buffer.BlockCopy(aktuellesAbbildStart.aDatentraegerabbild, 1024 * 2, aktuellesAbbild.aDatentraegerabbild, 1024 * 2, 152);
                            }

                            // For both module sizes, 952 + 944 = 1896 bytes from offset 2200 are
                            // copied, covering offsets 2200 to 4095, up to the end of a 4096-byte
                            // image.
                            System.Buffer.BlockCopy(aktuellesAbbildStart.aDatentraegerabbild, 1100 * 2, aktuellesAbbild.aDatentraegerabbild, 1100 * 2, (952 + 944));

                            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                        }

                        // VonDateiAbbild starts out with the same array as aktuellesAbbild, not a
                        // copy of it.
                        VonDateiAbbild.aDatentraegerabbild = aktuellesAbbild.aDatentraegerabbild;
                        RENVOTIX_220.RENVOTIXVersionskonvertierung(ref VonDateiAbbild, CMain.Ist5575_8(a_applicationInfo));

                        // Besides the boolean result, AbbilderVergleichen records each differing
                        // byte in m_dKonvertierungen and writes that list to disk.
                        if (AbbilderVergleichen(aktuellesAbbild.aDatentraegerabbild, VonDateiAbbild.aDatentraegerabbild))
                        {
                            // Konvertierung brauchts nicht
                        }
                        else
                        {
                            ITreeItem firmwareParameter = a_data[0].database.currentParameterTable.parameters[2];
                            string modulVersion = firmwareParameter.defaultValue;
                            // Versions are stored times 100 and shown with two decimals in en-US:
                            // a default of '132' gives '1.32'. A non-numeric default makes
                            // int.Parse throw.
                            modulVersion = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(modulVersion) / 100.0);

                            string strVersionConversionCompatible = "";
                            string strVersionConversionCompatibleDesc = "";
                            string strVersionConversionCompatibleButton = "";
                            string strVersionConversionCompatibleCancel = "";

                            CWPFLanguageResourceManager wpfres = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            strVersionConversionCompatible = wpfres.getString("strVersionConversionCompatible");
                            strVersionConversionCompatibleDesc = wpfres.getString("strVersionConversionCompatibleDesc");
                            strVersionConversionCompatibleButton = wpfres.getString("strVersionConvertButton");
                            strVersionConversionCompatibleCancel = wpfres.getString("strCancelButton");

                            // decimal format of device version
                            string versionAbbild = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(aktuellesAbbild.aDatentraegerabbild, 1578) / 100.0);

                            bool bKonvertieren = false;
                            // Different decades (as judged by CMain.SameDecade) lead to a dialog,
                            // and any answer other than OK keeps the unconverted image; within one
                            // decade, conversion happens without asking whenever the two numbers
                            // differ at all.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(aktuellesAbbild.aDatentraegerabbild, 1578), int.Parse(firmwareParameter.defaultValue)))
                            {
                                bKonvertieren = true;
                                if (IXRIRIO.CommonWPFControls.CMessageBox.Show(
                                    strVersionConversionCompatible, strVersionConversionCompatibleDesc.Replace("$DEVICEVERSION$", versionAbbild).Replace("$MODULVERSION$", modulVersion),
                                    a_applicationInfo.applicationTitle,
                                    new string[] { strVersionConversionCompatibleButton, strVersionConversionCompatibleCancel },
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1,
                                    null)
                                    !=
                                    MessageBoxResultEx.OK)
                                {
                                    bKonvertieren = false;
                                }
                            }
                            else
                            {
                                bKonvertieren = !(BitConverter.ToUInt16(aktuellesAbbild.aDatentraegerabbild, 1578) == int.Parse(firmwareParameter.defaultValue));
                            }

                            // An accepted conversion replaces the image, adds interlocks and
                            // imports it; setting the flag to false then skips the same
                            // recalculation in the block just below.
                            if (bKonvertieren)
                            {
                                aktuellesAbbild.aDatentraegerabbild = VonDateiAbbild.aDatentraegerabbild;
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref aktuellesAbbild, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Unusable image: an empty image takes its place, the user is told that a
                        // consistency check is impossible, and online conversion is switched off;
                        // the recalculation below then fills that empty image from the tree.
                        aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager wpfres = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strMessage = "";
                        string strVersionConversionCompatibleButton = wpfres.getString("strVersionConvertButton");
                        IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strMessage);
                        IXRIRIO.CommonWPFControls.CMessageBox.Show(strMessage, strVersionConversionCompatibleButton, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }
                    // Skipped only when a conversion above has already imported interlocks; in
                    // that case the flag is reset so the next pass recalculates again.
                    if (m_bVerriegelungenBerechnen) // in Umgebung ohne Nachladevorgang 
                    {
                        // Aktuelles Abbild erzeugen
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

                        // Gesetzte Verriegelungen berechnen und in abbild einfuegen
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref aktuellesAbbild, CMain.Ist5575_8(a_applicationInfo));

                        // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                    }
                    else // in Umgebung mit Nachladevorgang 
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Sanitycheck ausgelesene Geraete-Parameter herstellen
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    // After a memory-module read, parameters with these six communication items
                    // are raised from '0' to '2'; an exception on one item is ignored and the loop
                    // goes on.
                    foreach (ITreeItem parameter in a_data)
                    {
                        try
                        {
                            if (parameter is IBaseParameter)
                            {
                                if (parameter.communicationItem == "178" ||
                                    parameter.communicationItem == "181" ||
                                    parameter.communicationItem == "184" ||
                                    parameter.communicationItem == "361" ||
                                    parameter.communicationItem == "364" ||
                                    parameter.communicationItem == "367")
                                {
                                    if (parameter.Value == "0")
                                        parameter.Value = "2";
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }

                    }

                    // Resets every FlagLowerLimit parameter to its default after the patch above.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                // laden
                else if (action == TTV4Action.LoadFile)
                {
                    // First LoadFile pass, before the file is applied: the indicator parameter is
                    // set to '10' so the second pass can see whether the file overwrote it, and
                    // recalculating interlocks is suppressed for this pass.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        // Zurücksetzen, es wird dann 10 gesetzt 
                        // wenn von der Datei der Parameter geladen wird.
                        foreach (ITreeItem treeItem in a_data)
                        {
                            if (treeItem.name == "NEUEVERSION432INDIKATOR")
                            {
                                treeItem.Value = "10";
                                break;
                            }
                        }
                        // The next LoadFile call will take the else branch below.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // Second LoadFile pass: both flags are re-armed and the contents of the
                        // loaded file decide the path.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        ProcessedLoadedFile pProcessedLoadedFile = LoadFile.LoadProcessedFile();
                        List<string> listIds = LoadFile.GetIdListOfLoadedFile(pProcessedLoadedFile);

                        // check if file contains Reglerdatenabbild
                        if (listIds[0] == "9999" && listIds.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string strAbbild = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] data2 = AppDatenaustausch.GetAbbildFromCompressedString(strAbbild);
                                RENVOTIXAnbindung.Reglerabbild abbildFromFile = new RENVOTIXAnbindung.Reglerabbild(1);

                                // Copies data2.Length bytes from the start; a decompressed array
                                // longer than the image makes BlockCopy throw.
                                System.Buffer.BlockCopy(data2, 0, abbildFromFile.aDatentraegerabbild, 0, data2.Length);
                                    //aktuelles Reglerabbild verwenden, Verriegelungen zu ergänzen
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref abbildFromFile, CMain.Ist5575_8(a_applicationInfo));
                                // ins tree kopieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildFromFile, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        { 
                            // folgendes suchen, um zu erspüren ob inernen Format 422 oder 432
                            foreach (ITreeItem treeItem in a_data)
                            {
                                // The indicator still holding the '10' from the first pass means
                                // the file did not set it, which is taken as format 422; the
                                // indicator is restored to its default either way and the search
                                // stops at the first match.
                                if (treeItem.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (treeItem.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    treeItem.Value = treeItem.defaultValue;
                                    break;
                                }
                            }
                            if (m_bGeladeneDateiFormat422)
                            {
                                // For format 422 an image is rebuilt from the older parameter
                                // layout, the compatibility flags are reconciled, the image is
                                // converted and finally imported.
                                List<string> plisEditierteParameterListeAusDatei = LoadFile.GetListOfEditedItems(pProcessedLoadedFile);
                                RENVOTIXAnbindung.Reglerabbild OfflineAbbild = new RENVOTIXAnbindung.Reglerabbild(1);


                                Dictionary<string, DB_ENTRY> AltesSppDic = null;
                                List<CommonFunctions.ParameterEntry> ltreeparameters = null;

                                //Unterschied bei der Version 432  Datei-Aufbau und 315 und 422 ( HK-TYP usw.)
                                if (int.Parse(pProcessedLoadedFile.version) >= 200)
                                {
                                    // Files of version 200 or higher use the bundled
                                    // OldKTSPP422.xml and Old422.xml; older versions build both
                                    // tables through CommonFunctions and LoadFile from the loaded
                                    // file's database name and version.
                                    AltesSppDic = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\OldKTSPP422.xml");
                                    ltreeparameters = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\Old422.xml");
                                }
                                else
                                {
                                    AltesSppDic = CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), pProcessedLoadedFile.database, pProcessedLoadedFile.version);
                                    ltreeparameters = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, pProcessedLoadedFile);
                                }

                                // Flagvariablen abgleichen(Geraetekompatibilität)
                                // rohen Kompatibilitätsflagvariablen finden
                                List<string> lisWerteDerKompatibilitaetsFlagVariablenImVergleich = new List<string>();
                                // Groups parameter indices by compatibility flag. A
                                // communicationItem containing '&' names the flag with every '&'
                                // removed, e.g. '&123' goes under key '123'; the list only records
                                // which keys have been seen.
                                Dictionary<string, List<int>> dicWerteDerKompatibilitaetsFlagVariablen = new Dictionary<string, List<int>>();
                                for (int indexKomp = 0; indexKomp < ltreeparameters.Count; indexKomp++)
                                {
                                    if(ltreeparameters[indexKomp].communicationItem.Contains('&')) // in SPP-ID mit Kompatibilitätsflagvariablenflag '&'
                                    {
                                        string strKompatibilitaetsFlagVariableImVergleich =  ltreeparameters[indexKomp].communicationItem.Replace("&", "");
                                        // ist die KompatibilitätsFlagvariable noch nicht in Liste drin, dann hinzufügen mit einem neuen Integer-Wert
                                        if (!lisWerteDerKompatibilitaetsFlagVariablenImVergleich.Contains(strKompatibilitaetsFlagVariableImVergleich))
                                        {
                                            List<int> lisIndexInListtreep = new List<int>();
                                            lisIndexInListtreep.Add(indexKomp);
                                            lisWerteDerKompatibilitaetsFlagVariablenImVergleich.Add(strKompatibilitaetsFlagVariableImVergleich);
                                            dicWerteDerKompatibilitaetsFlagVariablen.Add(strKompatibilitaetsFlagVariableImVergleich, lisIndexInListtreep);
                                        }
                                        else
                                        {
                                            dicWerteDerKompatibilitaetsFlagVariablen[strKompatibilitaetsFlagVariableImVergleich].Add(indexKomp);
                                        }
                                    }
                                }
                                // wert von gefundenen Kompatibilitätsflagvariablen ermitteln und Parameter setzen
                                foreach (KeyValuePair<string, List<int> > kvpKompatibilitaetsFlagVariableIndexListe in dicWerteDerKompatibilitaetsFlagVariablen)
                                {
                                    // Flags already known to RENVOTIXAnbindung as consistent or
                                    // inconsistent are left alone.
                                    if (!(RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(kvpKompatibilitaetsFlagVariableIndexListe.Key))
                                       && !(RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(kvpKompatibilitaetsFlagVariableIndexListe.Key)))
                                    {
                                        // Only flags none of whose parameters was edited in the
                                        // file are touched.
                                        bool bInEditierteParameterListeAusDateiEnthalten = false;
                                        for (int j = 0; j < kvpKompatibilitaetsFlagVariableIndexListe.Value.Count; j++)
                                        {
                                            if (plisEditierteParameterListeAusDatei.Contains(ltreeparameters[kvpKompatibilitaetsFlagVariableIndexListe.Value[j]].Id))
                                            {
                                                bInEditierteParameterListeAusDateiEnthalten = true;
                                                break;
                                            }
                                        }

                                        if (!bInEditierteParameterListeAusDateiEnthalten)
                                        {
                                            // prüfen ob alle Werte zwischen (Index = 1 und letzter Index) konstant sind
                                            bool bEinheltlicherFalschErsatzWert = true;
                                            // Adjacent values are compared in turn, so a list with
                                            // a single index counts as uniform. For values 5, 5, 5
                                            // the flag parameter becomes 5; for 5, 5, 7 it is left
                                            // as it is.
                                            for (int i = 0; i < kvpKompatibilitaetsFlagVariableIndexListe.Value.Count - 1; i ++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(ltreeparameters[kvpKompatibilitaetsFlagVariableIndexListe.Value[i]].Id)].Value
                                                    != a_data[0].database.currentParameterTable.parameters[int.Parse(ltreeparameters[kvpKompatibilitaetsFlagVariableIndexListe.Value[i + 1]].Id)].Value)
                                                {
                                                    bEinheltlicherFalschErsatzWert = false;
                                                    break;
                                                }
                                            }

                                            // The flag parameter's id is the dictionary key; it is
                                            // written only when its value differs from the common
                                            // value.
                                            if (bEinheltlicherFalschErsatzWert) // die konstante einheitliche variable entspricht dem flagparameter, der nicht geändert wurde
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(kvpKompatibilitaetsFlagVariableIndexListe. Key)].Value
                                                    != a_data[0].database.currentParameterTable.parameters[int.Parse(ltreeparameters[kvpKompatibilitaetsFlagVariableIndexListe.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(kvpKompatibilitaetsFlagVariableIndexListe.Key)].Value 
                                                        = a_data[0].database.currentParameterTable.parameters[int.Parse(ltreeparameters[kvpKompatibilitaetsFlagVariableIndexListe.Value[0]].Id)].Value;
                                                }
                                            }
                                        }

                                    }
                                }

                                // The offline image is built from the old parameter list, the IDs
                                // edited in the file and the old SPP table.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, ltreeparameters, plisEditierteParameterListeAusDatei, OfflineAbbild, AltesSppDic);


                                // Only files below version 200 get the firmware version copied
                                // into the image and a version conversion; newer format-422 files
                                // go straight to interlocks.
                                if (int.Parse(pProcessedLoadedFile.version) < 200)
                                {
                                    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref OfflineAbbild, pProcessedLoadedFile);

                                    RENVOTIX_220.RENVOTIXVersionskonvertierung(ref OfflineAbbild, CMain.Ist5575_8(a_applicationInfo));
                                }


                                // Interlocks are added and the image imported; the false flag
                                // below then skips the recalculation that follows.
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref OfflineAbbild, CMain.Ist5575_8(a_applicationInfo));
                                // ins tree kopieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, OfflineAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        // Recalculates interlocks from the tree unless one of the branches above
                        // already imported an image with them.
                        if (m_bVerriegelungenBerechnen) // in Umgebung ohne Nachladevorgang 
                        {
                            // Aktuelles Abbild erzeugen
                            RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

                            // Gesetzte Verriegelungen berechnen und in abbild einfuegen
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref aktuellesAbbild, CMain.Ist5575_8(a_applicationInfo));

                            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                        }
                        // Sanitycheck ausgelesene Geraete-Parameter herstellen
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                // Im Offline-Modus die Verriegelungen im Parameter-Abbild aktualisieren, sobald irgend ein parameter geaendert wurde.
                else
                {
                    // Any other action recalculates interlocks only offline, or only re-arms the
                    // flag when the previous handler already imported them.
                    if (!isOnlineMode)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Aktuelles Abbild erzeugen
                            RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

                            // Gesetzte Verriegelungen berechnen und in abbild einfuegen
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref aktuellesAbbild, CMain.Ist5575_8(a_applicationInfo));

                            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Id 9999 wird mit dem kompletten Abbild befüllt
                ErzeugeKomplettesAbbildFuerID9999(a_data, CMain.Ist5575_8(a_applicationInfo));

                // Runs while the global language code is empty: the application info is stored
                // globally, the language file is loaded and this class subscribes to language
                // changes; a failed subscription is shown in a message box.
                if (IXRIRIO.Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(),
                        a_applicationInfo.language);
                    try
                    {
                        // subscribe to the language changed event.
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }

                // after uploading dbs
                CGlobals.g_bUpdatingAfterUploading = true;
                #endregion

            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception with its stack trace restarted here; the
                // modified-state restore below is then not reached.
                throw ex;
            }

            // The modified mark is cleared only if it was clear before this handler ran and is set
            // now.
            if (!modificationBefore && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }

        /// <summary>
        /// Resets every IBaseParameter whose flags include FlagLowerLimit to its default value and
        /// leaves all other items as they are. It is called at the end of device reads,
        /// memory-module reads, file loads and the online pre-read.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem treeItem in a_data)
            {
                if( treeItem is IBaseParameter)
                {
                    if ((treeItem.parameterFlags & TParameterFlags.FlagLowerLimit) == TParameterFlags.FlagLowerLimit)
                    {
                        treeItem.Value = treeItem.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the user to confirm the download; answering No returns false. It then rewrites
        /// fields at positions relative to the iterator: the function-block bytes as hex, the CO9
        /// bytes, nine M2 values, the flow-rate blocks chosen by CO5 and CO6 function blocks, three
        /// number strings and the scale type. Every MoveIterator step is relative, so the item
        /// order in the tree must match these offsets exactly.
        /// </summary>
        static public CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strMessage = "";
            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strMessage);

            // Yes maps to 0 and any other answer to 1.
            int iResponse = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strMessage, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.Yes ? 0 : 1;

            if (iResponse == 1)
                return false;

            bool bAccept = true;
            int iIndex;
            float[] fltCO = new float[128];

            CDataManager dm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject5579.ExtractCommonData(ref dm);
            cObject5579.setup_co_daten();

            string sData;
            // Eight rows of three bytes: the info bytes of each CO in nCONummern order (CO1, CO2,
            // CO4, CO5, CO6, CO7, CO8, CO3), the same order PostEditFBArray_210 decodes.
            byte[][] CommissionInfo = Utility.CreateJaggedArray<byte[][]>(8, 3);
            int[] nCONummern = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (int i = 0; i < 8; i++)
            {
                System.Array.Copy(cObject5579.conf.info[nCONummern[i]], CommissionInfo[i], 3);
            }

            sData = string.Empty;
            iIndex = 0;
            // Encodes the 24 bytes as 48 hex characters, byte iIndex taken from row iIndex/3,
            // column iIndex%3: iIndex 4 is row 1 (CO2), byte 1, and a byte 0x0A gives '0A'.
            for (; iIndex < 24; ++iIndex)
            {
                string str = string.Empty;
                str = string.Format("{0:X2}", CommissionInfo[iIndex / 3][iIndex % 3]);
                sData += str;
            }

            // Counting c as where ExtractCommonData left the iterator, the 48-character string
            // goes to c-3 and the CO9 string below to c-2.
            dm.MoveIterator(-3);
            dm.AddString(sData, CGlobals.PRIVATE, CGlobals.READONLY);

            sData = string.Empty;
            // CO9's three bytes overwrite row 0, and the loop reads row 0 only, giving 6 hex
            // characters.
            System.Array.Copy(cObject5579.conf.info[CGlobals.CO9], CommissionInfo[0], 3);
            iIndex = 0;
            for (; iIndex < 3; ++iIndex)
            {
                string str = string.Empty;
                str = string.Format("{0:X2}", CommissionInfo[iIndex / 3][iIndex % 3]);
                sData += str;
            }

            dm.AddString(sData, CGlobals.PRIVATE, CGlobals.READONLY);

            // Skips item c-1 and writes 1 into item c.
            dm.MoveIterator(1);
            dm.AddString(1, CGlobals.PRIVATE, CGlobals.READONLY);

            // WWmitMischer decides where the nine M2 source values sit.
            bool bCo4Active = cObject5579.WWmitMischer();
            // This two-argument Trace.WriteLine overload takes the second string as a category, so
            // '{0}' is written literally and not filled in.
            System.Diagnostics.Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());

            int iOffset = 0;
            // From position r, the source block starts 18 items ahead with a mixer, otherwise 9;
            // the nine floats read there are written back into r to r+8, after which the iterator
            // moves on to s = r+27.
            if (bCo4Active)
            {
                dm.MoveIterator(18);
                iOffset = 18;
            }
            else
            {
                dm.MoveIterator(9);
                iOffset = 9;
            }

            iIndex = 0;
            for (; iIndex < 9; ++iIndex)
            {
                fltCO[iIndex] = (float)dm.ExtractFloat();
            }

            // Returns to r: the nine reads advanced to r+offset+9.
            dm.MoveIterator(-iOffset - 9);
            iIndex = 0;
            for (; iIndex < 9; ++iIndex)
            {
                dm.AddString((double)fltCO[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);
            }

            dm.MoveIterator(18);

            bool bCO5FB10 = false;
            bool bCO5FB11 = false;
            bool bCO5FB13 = false;
            bool bCO6FB11 = false;
            bool bCO6FB12 = false;

            // Flow-rate layout from s: 4-item blocks at s (CO5 F10), s+4 (CO5 F11), s+8 (CO5 F13),
            // s+12 (CO6 F11) and s+16 (CO6 F12); every read returns the iterator to s.
            bCO5FB10 = cObject5579.GetInfo(CGlobals.CO5, 10);
            bCO5FB11 = cObject5579.GetInfo(CGlobals.CO5, 11);
            bCO5FB13 = cObject5579.GetInfo(CGlobals.CO5, 13);
            bCO6FB11 = cObject5579.GetInfo(CGlobals.CO6, 11);
            bCO6FB12 = cObject5579.GetInfo(CGlobals.CO6, 12);

            // fltCO[0..3] come from the CO5 F10 block, or from CO6 F12 otherwise, and the CO5 F13
            // block overrides both when CO5 F11 and F13 are active.
            if (bCO5FB10) 
            {
                iIndex = 0;
                for (; iIndex < 4; ++iIndex)
                    fltCO[iIndex] = (float)dm.ExtractFloat();

                dm.MoveIterator(-4);
            }
            else if (bCO6FB12) 
            {
                dm.MoveIterator(16);
                iIndex = 0;
                for (; iIndex < 4; ++iIndex)
                    fltCO[iIndex] = (float)dm.ExtractFloat();
                
                dm.MoveIterator(-20);
            }

            if (bCO5FB11)
            {
                dm.MoveIterator(4);
                iIndex = 0;
                for (; iIndex < 4; ++iIndex)
                    fltCO[iIndex + 4] = (float)dm.ExtractFloat();

                dm.MoveIterator(-8);

                // ab hier für DUO
                if (bCO5FB13)
                {
                    dm.MoveIterator(8);
                    iIndex = 0;
                    for (; iIndex < 4; ++iIndex)
                        fltCO[iIndex] = (float)dm.ExtractFloat();

                    dm.MoveIterator(-12);
                }
            }
            else if (bCO6FB11)
            {
                dm.MoveIterator(12);
                iIndex = 0;
                for (; iIndex < 4; ++iIndex)
                    fltCO[iIndex + 4] = (float)dm.ExtractFloat();

                dm.MoveIterator(-16);
            }

            // The first group is written to s+20 to s+23 and the second to s+24 to s+27, the same
            // positions PostEditFlowRate_200 reads from.
            if (bCO5FB10 || bCO6FB12 || bCO5FB13)
            {
                dm.MoveIterator(20);
                iIndex = 0;
                for (; iIndex < 4; ++iIndex)
                {
                    dm.AddString((double)fltCO[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", iIndex, fltCO[iIndex]));
                }

                dm.MoveIterator(-24);
            }

            if (bCO5FB11 || bCO6FB11)
            {
                dm.MoveIterator(24);
                iIndex = 0;
                for (; iIndex < 4; ++iIndex)
                {
                    dm.AddString((double)fltCO[iIndex + 4], CGlobals.PRIVATE, CGlobals.READONLY);
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", iIndex, fltCO[iIndex + 4]));
                }

                dm.MoveIterator(-28);
            }

            // Three number strings at s+28 are upper-cased and 'P' is replaced by ',', e.g. '1p5'
            // becomes '1,5'; each is written back in place.
            dm.MoveIterator(28);
            iIndex = 0;
            for (; iIndex < 3; ++iIndex)
            {
                string sNumber = dm.ExtractString();

                sNumber = sNumber.ToUpper();
                sNumber = sNumber.Replace('P', ',');

                dm.MoveIterator(-1);
                dm.AddString(sNumber, CGlobals.PRIVATE, CGlobals.READONLY);

                System.Diagnostics.Trace.WriteLine(string.Format("PostEditNumber  {0}", sNumber));
            }

            // The scale type is written back truncated to its low byte, e.g. 300 becomes 44; the
            // inverted flag is read only to step over it.
            int iScaleType = dm.ExtractInt();
            int iInverted = dm.ExtractInt();
            int ScaleTypeToWrite = (byte)iScaleType;

            dm.MoveIterator(-2);
            dm.AddString(ScaleTypeToWrite, CGlobals.PRIVATE, CGlobals.READONLY);

            return true;
        }

        /// <summary>
        /// Item 0 is a value and items 2 and 3 are its lower and upper limits; the value is first
        /// copied into item 1. Outside the limits, item 0 is reset to a_data[0]'s default, e.g. 250
        /// with limits 100 to 200 falls back; a default that is not an integer makes TryParse write
        /// 0.
        /// </summary>
        static public CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            int iValue = dm.ExtractInt();
            int iValue1 = dm.ExtractInt();
            int iLo = dm.ExtractInt();
            int iHi = dm.ExtractInt();
            int iEnd = dm.ExtractInt();

            dm.InitIterator();
            dm.MoveIterator(1);
            dm.AddString(iValue, CGlobals.PRIVATE, CGlobals.READONLY);

            if (iValue < iLo || iValue > iHi)
            {
                int.TryParse(a_data[0].defaultValue, out iValue);

                dm.InitIterator();
                dm.AddString(iValue, CGlobals.PRIVATE, CGlobals.READONLY);   
                return true;
            }

            return true;
        }

        /// <summary>
        /// Variant of PostEditFBArray_210 that takes only the CO9 bytes. The hex string at item 334
        /// is decoded into up to 5 x 3 bytes, row 0 becomes CO9's info, setup_co_daten derives the
        /// states, and then the value and lock of every function block of every CO are written from
        /// item 0 onwards.
        /// </summary>
        static public CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;
            byte[][] data = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] SubString = new char[3];

            CDataManager dm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.ExtractCommonData(ref dm);

            dm.InitIterator();
            dm.MoveIterator(334);
            string sData = dm.ExtractString();
            // The flag read from the tree is replaced by the online mode, so UpdateConfData runs
            // only online.
            bool MessageOff = dm.ExtractInt() != 0 ? true : false;

            IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            MessageOff = applicationRemoteControl.isOnlineMode;

            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", sData));

            int iDataSize = data.Length * data[0].Length;
            // Zeroing the array first means a short string leaves the missing bytes at 0.
            Utility.FillArray2<byte>(data, 0, 5, 3);

            // Two hex characters make one byte: 'A10304' fills row 0 with 0xA1, 0x03, 0x04. An odd
            // trailing character is ignored, and more than 30 characters index past row 4 and
            // throw.
            int nLength = sData.Length / 2;
            System.Diagnostics.Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
            iIndex = 0;
            for (; iIndex < nLength; ++iIndex)
            {
                string str = sData.Substring(iIndex * 2, 2);
                data[iIndex / 3][iIndex % 3] = Convert.ToByte(str, 16);
            }

            // Only row 0 is used here.
            System.Array.Copy(data[0], cObject5579.conf.info[CGlobals.CO9], 3);

            cObject5579.setup_co_daten();

            // The write order from item 0 fixes the layout: CO1 F01 to F20, CO2 F01 to F17, CO4
            // F01 to F21, CO5 F00 to F23, CO6 F01 to F12, CO7 F01 to F22, CO9 F01 to F22, then
            // five skipped items and the sensor data.
            dm.InitIterator();

            #region CO1
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F20; ++iIndex)
            {
                // A block whose GetState is false gets EnableLock(true), set before its value is
                // written.
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO1, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO1, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO2
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F17; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO2, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO2, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO4
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F21; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO4, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO4, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO5
            for (iIndex = CGlobals.F00; iIndex <= CGlobals.F23; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO5, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO5, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO6
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F12; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO6, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO6, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO7
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; ++iIndex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", iIndex, cObject5579.GetInfoInt(CGlobals.CO7, iIndex)));
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO7, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO7, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO9
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; ++iIndex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", iIndex, cObject5579.GetInfoInt(CGlobals.CO9, iIndex)));
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO9, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO9, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            dm.MoveIterator(5);
            cObject5579.UpdateFuehlerData(ref dm);

            if (MessageOff)
            {
                cObject5579.UpdateConfData(ref dm);
            }

            return true;
        }

        /// <summary>
        /// Decodes the hex string at item 334 into up to 8 x 3 bytes and gives the rows to CO1,
        /// CO2, CO4, CO5, CO6, CO7, CO8 and CO3 in that order, the order CheckBeforeDownload_190
        /// encodes. It then writes every function-block value and lock from item 0 like
        /// PostEditFBArrayEx_210. Here the flag for UpdateConfData comes from item 335.
        /// </summary>
        static public CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;
            byte[][] data = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] SubString = new char[3];

            CDataManager dm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.ExtractCommonData(ref dm);

            dm.InitIterator();
            dm.MoveIterator(334);
            string sData = dm.ExtractString();
            bool MessageOff = dm.ExtractInt() != 0 ? true : false;

            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", sData));

            int iDataSize = data.Length * data[0].Length;
            Utility.FillArray2<byte>(data, 0, 8, 3);

            // Up to 24 bytes fill the eight rows; more than 48 characters index past row 7 and
            // throw.
            int nLength = sData.Length / 2;
            System.Diagnostics.Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
            iIndex = 0;
            for (; iIndex < nLength; ++iIndex)
            {
                string str = sData.Substring(iIndex * 2, 2);
                data[iIndex / 3][iIndex % 3] = Convert.ToByte(str, 16);
            }

            int[] nCONummern = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (int i = 0; i < 8; i++)
            {
                System.Array.Copy(data[i], cObject5579.conf.info[nCONummern[i]], 3);
            }

            cObject5579.setup_co_daten();

            dm.InitIterator();

            #region CO1
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F20; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO1, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO1, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO2
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F17; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO2, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO2, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO4
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F21; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO4, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO4, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO5
            for (iIndex = CGlobals.F00; iIndex <= CGlobals.F23; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO5, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO5, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO6
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F12; ++iIndex)
            {
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO6, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO6, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO7
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; ++iIndex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", iIndex, cObject5579.GetInfoInt(CGlobals.CO7, iIndex)));
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO7, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO7, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            #region CO9
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; ++iIndex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", iIndex, cObject5579.GetInfoInt(CGlobals.CO9, iIndex)));
                dm.EnableLock(!(cObject5579.GetState(CGlobals.CO9, iIndex)));
                dm.AddString(cObject5579.GetInfoInt(CGlobals.CO9, iIndex), CGlobals.PRIVATE, CGlobals.READONLY);
            }
            #endregion

            dm.MoveIterator(5);
            cObject5579.UpdateFuehlerData(ref dm);

            if (MessageOff)
            {
                cObject5579.UpdateConfData(ref dm);
            }

            return true;
        }

        /// <summary>
        /// Item 0 is the selection and item 1 the special flags. A non-zero selection is ORed into
        /// the flags; a zero selection clears the SPECIALFLAGS_BIT5 mask if it is set and otherwise
        /// leaves the flags unchanged. The result is written back to item 1 and stored in
        /// CGlobals.g_intSonderFlags_200.
        /// </summary>
        static public CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            int nSelected = dm.ExtractInt();
            int nSpecialFlags = dm.ExtractInt();

            if (nSelected == 0)
            {
                if ((nSpecialFlags & CGlobals.SPECIALFLAGS_BIT5) == 0)
                {
                    nSpecialFlags |= nSelected;
                }
                else
                {
                    nSpecialFlags &= ~CGlobals.SPECIALFLAGS_BIT5;
                }
            }
            else
            {
                nSpecialFlags |= nSelected;
            }

            string sMonitor = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nSelected, nSpecialFlags);
            // One step back from item 2 lands on the flags item.
            dm.MoveIterator(-1);

            dm.AddString(nSpecialFlags, CGlobals.PRIVATE, CGlobals.READONLY);
            CGlobals.g_intSonderFlags_200 = nSpecialFlags;

            return true;
        }

        /// <summary>
        /// Splits the bitfield in item 0 into 0/1 items. Through the index table, index[9] is 8,
        /// index[16] is 14 and index[10] is 9, so items 1 to 3 get bits 8, 14 and 9; item 4 is
        /// skipped; items 5 to 7 get bit 8 again, bit 12 (0x1000) and bit 13 (0x2000). For 0x1100
        /// this writes 1, 0, 0 and then 1, 1, 0.
        /// </summary>
        static public CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int[] index = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int nData = dm.ExtractInt();
            string sValue = "";
            sValue = string.Format("{0:X2}", nData);

            dm.AddString(((nData & (1 << index[9])) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.AddString(((nData & (1 << index[16])) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.AddString(((nData & (1 << index[10])) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);

            dm.MoveIterator(1);

            dm.AddString(((nData & (1 << index[9])) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.AddString(((nData & 0x1000) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.AddString(((nData & 0x2000) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);
            
            return true;
        }

        /// <summary>
        /// Combo dialog for a two-entry choice list. Layout from item 0: value, name, text,
        /// listSize, flag, preFlag and special flags 2, then (text, raw) pairs. The database's
        /// current version replaces the name read from the tree and decides the layout. At the end
        /// the chosen value goes to item 0, special flags 2 to item 6 and, on the second dialog,
        /// the flag to item 4.
        /// </summary>
        static public CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            string num = string.Format("{0}", dm.GetCount());

            CComboEditDlg dlg = new CComboEditDlg();
            string value = dm.ExtractString();
            string name = dm.ExtractString();
            name = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string listPre = dm.ExtractString();
            
            int listSize = dm.ExtractInt();
            int flag = dm.ExtractInt();
            int preFlag = dm.ExtractInt();
            string monitor = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            
            // Special flags 2 is taken from item 6 before the dialogs change it.
            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();

            monitor = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);


            int count = 0;
            bool bInvalidIndex = false;
            #region Legacy
            // Below version 200 the pairs start four items later, at item 11, and the chosen value
            // is taken without any flag handling.
            if (int.Parse(name) < 200)
            {
                dm.MoveIterator(4);
                count = 4;

                while (count != 0)
                {
                    string key = dm.ExtractString();
                    string val = dm.ExtractString();

                    try
                    {
                        dlg.m_dataMap.Add(key, val);

                        // bInvalidIndex becomes true when the current value is one of the raw
                        // values in the list.
                        if (String.Compare(val, value) == 0)
                        {
                            bInvalidIndex = true;
                            string sKeyMatched = key;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    count -= 2;
                }


                if (!bInvalidIndex)
                {
                    int iValue = int.Parse(value);
                }
                dlg.m_strChoice = string.Format("{0}", value);
                dlg.m_strText = string.Format("{0}", listPre);

                dlg.ShowDialog();

                System.Nullable<bool> dialogResult;
                bool desiredDialogResult;

                dialogResult = dlg.DialogResult;
                desiredDialogResult = true;

                // True only when DialogResult has the value true; null or false keep the previous
                // value.
                if (dialogResult.GetValueOrDefault() == desiredDialogResult ? dialogResult.HasValue : false)
                {
                    value = string.Format("{0}", dlg.m_strChoice);
                }
            }
            #endregion
            else
            {
                // From version 200 the pairs start right after special flags 2, at item 7.
                count = 4;
                while (count != 0)
                {
                    string key = dm.ExtractString();
                    string val = dm.ExtractString();

                    try
                    {
                        dlg.m_dataMap.Add(key, val);

                        if (String.Compare(val, value) == 0)
                        {
                            bInvalidIndex = true;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                    }
                    count -= 2;
                }

                dlg.m_strChoice = string.Format("{0}", value);
                dlg.m_strText = string.Format("{0}", listPre);

                dlg.ShowDialog();

                System.Nullable<bool> dialogResult;
                bool desiredDialogResult;

                dialogResult = dlg.DialogResult;
                desiredDialogResult = true;

                if (dialogResult.GetValueOrDefault() == desiredDialogResult ? dialogResult.HasValue : false)
                {
                    value = string.Format("{0}", dlg.m_strChoice);

                    // A non-zero choice clears the SPECIALFLAGS_BIT0 mask; a zero choice sets it
                    // and asks a second question about one bit of flag.
                    if (int.Parse(value) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 & ~CGlobals.SPECIALFLAGS_BIT0;
                    }
                    else
                    {

                        //Setzen von Sf2_B0_VORHANDEN
                        CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 | CGlobals.SPECIALFLAGS_BIT0;

                        //Setzen des Bits in der Trovis-SF3 - Flag
                        string sFlag = @"{0}";
                        // listSize is used as a bit number: sFlag is '1' if bit listSize of flag
                        // is set, else '0', e.g. listSize 3 tests 0x08.
                        sFlag = string.Format(sFlag, (flag & (1 << listSize)) == 0 ? 0 : 1);
                        string x = string.Format("{0}  {1:X4}", sFlag, flag);

                        // The second dialog reads the next two pairs, items 11 to 14, from where
                        // the first list stopped.
                        count = 4;
                        bInvalidIndex = false;
                        dlg = new CComboEditDlg();
                        dlg.m_dataMap.Clear();
                        while (count != 0)
                        {
                            string key = dm.ExtractString();
                            string val = dm.ExtractString();

                            try
                            {
                                dlg.m_dataMap.Add(key, val);

                                if (String.Compare(val, sFlag) == 0)
                                {
                                    bInvalidIndex = true;
                                }
                            }
                            catch (ArgumentException ex)
                            {
                                System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                            }
                            count -= 2;
                        }

                        dlg.m_strChoice = string.Format("{0}", sFlag);
                        dlg.m_strText = string.Format("{0}", listPre);

                        dlg.ShowDialog();

                        dialogResult = dlg.DialogResult;
                        desiredDialogResult = true;

                        if (dialogResult.GetValueOrDefault() == desiredDialogResult ? dialogResult.HasValue : false)
                        {
                            sFlag = string.Format("{0}", dlg.m_strChoice);
                            x = string.Format("user choice={0}", sFlag);
                            int iValue = int.Parse(sFlag);

                            // Choice 0 clears bit listSize and any other choice sets it, e.g. flag
                            // 0x0A with listSize 3 and choice 1 gives 0x0A | 0x08 = 0x0A? No: 0x0A
                            // already has bit 3 set, so it stays 0x0A, while choice 0 gives 0x02.
                            flag = iValue == 0 ? flag & ~(1 << listSize) : flag | (1 << listSize);

                            // Item 4 is where flag was read.
                            dm.InitIterator();
                            dm.MoveIterator(4);
                            dm.AddString(flag, CGlobals.PRIVATE, CGlobals.READONLY);
                        }
                    }
                }
            }

            dm.InitIterator();
            dm.AddString(value, CGlobals.PRIVATE, CGlobals.READONLY);
     

            // After writing item 0 the iterator is at 1, so five steps reach item 6.
            dm.MoveIterator(5);

            dm.AddString(CGlobals.g_intSonderFlags2_200, CGlobals.PRIVATE, CGlobals.READONLY);
            monitor = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            return true;
        }

        // Convert the TreeItem into Processed File ( view module )
        static public TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Maps a raw value to its display text. Items are value, name, one skipped item, then
            // (text, raw) pairs from item 3, or from item 7 below version 200; exactly two pairs
            // are searched. A value not found is returned unchanged.
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            string value = dm.ExtractString();
            string name = dm.ExtractString();
            // The version comes from the database, not from the tree item just read.
            name = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string traceText = string.Format("Value To Convert({0}", value);

            int count = dm.GetCount();
            dm.MoveIterator(1);

            #region Legacy
            if (int.Parse(name) < 200)
            {
                dm.MoveIterator(4);
                count = 4;
            }
            #endregion
            else
            {
                count = 4;
            }
            string val = "";
            string key = "";
            bool bFound = false;

            while (count != 0)
            {
                val = dm.ExtractString();
                key = dm.ExtractString();
                if (key.CompareTo(value) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }
            if (bFound)
            {
                traceText = string.Format("Value({0})   {1} --> {2}", value, val, key);
                value = val;
            }
            return new TConvertInResult()
            {
                iconIndex = -1,
                Value = value,
            };
        }

        /// <summary>
        /// Convert the processed file value into the value for the TreeItem (program)
        /// </summary>
        /// <param name="a_data">The a_data.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <returns></returns>
        static public string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Inverse of ConvertSchleichMengBegrToProcessed with the same layout: the first string
            // of each pair is compared with the display value and the second is returned; an
            // unmatched value passes through unchanged.
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            string value = dm.ExtractString();
            string name = dm.ExtractString();
            name = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string traceText = string.Format("Value To Convert({0}", value);

            int count = dm.GetCount();
            dm.MoveIterator(1);

            #region Legacy
            if (int.Parse(name) < 200)
            {
                dm.MoveIterator(4);
                count = 4;
            }
            #endregion
            else
            {
                count = 4;
            }
            string val = "";
            string key = "";
            bool bFound = false;

            while (count != 0)
            {
                key = dm.ExtractString();
                val = dm.ExtractString();
                if (key.CompareTo(value) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }

            traceText = string.Format(" Reverse Value({0})  {1} --> {2}", value, key, val);

            if (bFound)
            {
                value = val;
            }
            return value;
        }

        /// <summary>
        /// After the common data, reads the selection and the special flags. A zero selection sets
        /// the SPECIALFLAGS_BIT1 mask; a non-zero selection clears it when set (the OR with 0
        /// changes nothing otherwise). The result is stored globally and written one item past
        /// where UpdateCommonData leaves the iterator.
        /// </summary>
        static public CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject5579.ExtractCommonData(ref dm);

            int nSelected = dm.ExtractInt();
            int nSpecialFlags = dm.ExtractInt();

            if (nSelected != 0)
            {
                if ((nSpecialFlags & CGlobals.SPECIALFLAGS_BIT1) == 0)
                {
                    nSpecialFlags |= 0;
                }
                else
                {
                    nSpecialFlags &= ~CGlobals.SPECIALFLAGS_BIT1;
                }
            }
            else
            {
                nSpecialFlags |= CGlobals.SPECIALFLAGS_BIT1;
            }

            CGlobals.g_intSonderFlags_200 = nSpecialFlags;

            cObject5579.setup_co_daten();
            cObject5579.UpdateCommonData(ref dm);

            dm.MoveIterator(1);
            dm.AddString(nSpecialFlags, CGlobals.PRIVATE, CGlobals.READONLY);
            return true;
        }

        /// <summary>
        /// Item layout: version, selection, one skipped item, nActive, flag, preFlag, listSize. The
        /// version is replaced by the database version. From version 200 a zero selection returns
        /// at once, and otherwise the selection is taken from bit nActive of flag. The selection is
        /// written into the listSize items after item 6, bit nActive of flag is set to match, and
        /// that bit goes to item 2 and the flag to item 4.
        /// </summary>
        static public CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            float fVersion = (float)dm.ExtractFloat();
            fVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int nSelection = dm.ExtractInt();
            if (nSelection == 0 && fVersion >= 200)
            {
                return true;                        // Die folgenden Flags nur bis V1.8d verwenden.
            }

            dm.MoveIterator(1);
            int nActive = dm.ExtractInt();
            int flag = dm.ExtractInt();
            int preFlag = dm.ExtractInt();
            int listSize = dm.ExtractInt();

            // From version 200 the selection comes from the flag itself, so flag keeps its bit:
            // flag 0x0A with nActive 1 gives selection 1.
            if (fVersion >= 200)
            {
                nSelection = (flag & (1 << nActive)) == 0 ? 0 : 1;
            }

            string monitor;
            #region Legacy
            if (listSize != 0)
            {
                monitor = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nSelection);
            }
            #endregion

            for (int i = 0; i < listSize; i++)
            {
                dm.AddString(nSelection, CGlobals.PRIVATE, CGlobals.READONLY);
            }
            // Below version 200 the tree selection decides: selection 0 with nActive 3 turns flag
            // 0x0A into 0x02.
            flag = nSelection == 0 ? flag & ~(1 << nActive) : flag | (1 << nActive);

            // Item 2 gets the bit and, one item further, item 4 gets the whole flag.
            dm.InitIterator();
            dm.MoveIterator(2);
            dm.AddString(((flag & (1 << nActive)) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);

            dm.MoveIterator(1);
            dm.AddString(flag, CGlobals.PRIVATE, CGlobals.READONLY);

            dm.MoveIterator(2);
            monitor = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flag, nSelection);

            return true;
        }

        /// <summary>
        /// iCalc keeps only the SPECIALFLAGS_BIT5 part of the selection and is written to item 2.
        /// User levels 1 and 3 set g_intExtKurzAdap_200 to 1 and all others to 0, and a 1 is ORed
        /// into the selection, which is written back to item 0.
        /// </summary>
        static public CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int nSelected = dm.ExtractInt();
            int nSpecialFlags = dm.ExtractInt();
            int iUserLevel = a_applicationInfo.getDatabase().userLevel;

            int iCalc = (nSelected & CGlobals.SPECIALFLAGS_BIT5) == 0 ? 0 : CGlobals.SPECIALFLAGS_BIT5;
            switch (iUserLevel)
            {
                case 1:
                case 3:
                    CGlobals.g_intExtKurzAdap_200 = 1;
                    break;
                default:
                    CGlobals.g_intExtKurzAdap_200 = 0;
                    break;
            }

            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                nSelected |= CGlobals.g_intExtKurzAdap_200;
            }

            // After the two reads the iterator is at item 2.
            dm.AddString(iCalc, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.InitIterator();
            dm.AddString(nSelected, CGlobals.PRIVATE, CGlobals.READONLY);

            return true;
        }

        /// <summary>
        /// Normalises the tariff switch value in item 0: 129 or 130 become 128, 1 or 2 become 0 and
        /// are written back into the same item; any other value is stored in the global unchanged
        /// and nothing is written.
        /// </summary>
        static public CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            int nAuswahl = dm.ExtractInt();

            CGlobals.g_intTarifUmSchaltung_200 = nAuswahl;

            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        /// <summary>
        /// Reads item 0 and changes nothing in the tree or in the globals.
        /// </summary>
        static public CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            string sData = dm.ExtractString();

            return true;
        }

        /// <summary>
        /// Stores item 0 as special flags 2 and writes its SPECIALFLAGS_BIT0 part into item 1, that
        /// is 0 or the mask value itself rather than 0 or 1.
        /// </summary>
        static public CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();
            dm.AddString((CGlobals.g_intSonderFlags2_200 & (CGlobals.SPECIALFLAGS_BIT0)), CGlobals.PRIVATE, CGlobals.READONLY);

            return true;
        }

        /// <summary>
        /// Stores the start and stop times globally; EnableLock gets true when they differ and
        /// false when they are equal.
        /// </summary>
        static public CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            CGlobals.g_intStartZeit_200 = dm.ExtractInt();
            CGlobals.g_intStopZeit_200 = dm.ExtractInt();

            dm.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return true;
        }

        /// <summary>
        /// A non-zero selection stores the value as the flow limit and zero as the power limit; the
        /// int cast truncates toward zero, e.g. 12.9 becomes 12.
        /// </summary>
        static public CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int nSelection = dm.ExtractInt();
            double nValue = dm.ExtractFloat();

            if (nSelection != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)nValue;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)nValue;

            return true;
        }

        static public CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            float fVersion = (float)dm.ExtractFloat();
            int nSelection = dm.ExtractInt();
            
            if (nSelection != 0 && fVersion >= 200)
            {
                return true;                        // Die folgenden Flags nur bis V1.8d verwenden.
            }
            
            dm.MoveIterator(1);
            int nActive = dm.ExtractInt();
            int flag = dm.ExtractInt();
            int preFlag = dm.ExtractInt();
            int listSize = dm.ExtractInt();

            if (fVersion >= 200)
            {
                nSelection = (flag & (1 << nActive)) == 0 ? 0 : 1;
            }

            string monitor;
            if (listSize != 0)
            {
                monitor = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), nSelection);
            }

            for (int i = 0; i < listSize; i++)
            {
                dm.AddString(nSelection, CGlobals.PRIVATE, CGlobals.READONLY);
            }
            flag = nSelection == 0 ? flag & ~(1 << nActive) : flag | (1 << nActive);

            dm.InitIterator();
            dm.MoveIterator(2);
            dm.AddString(((flag & (1 << nActive)) == 0) ? 0 : 1, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.MoveIterator(1);
            dm.AddString(flag, CGlobals.PRIVATE, CGlobals.READONLY);
            dm.AddString(preFlag, CGlobals.PRIVATE, CGlobals.READONLY);
            monitor = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flag, nSelection);

            return true;
        }

        // Download Parameter
        static public CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // After the common data, reads the scale type and the temperature scale type, keeps
            // the low 4 bits of the latter (0x23 becomes 3) and writes it back. The lock is off
            // only when the scale type is 2, the temperature type 1 and CO6 F10 active. Any
            // exception shows a message box and returns false.
            try
            {
                System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager cdm = new CDataManager(a_data);

                CObject5579_210 cObject5579 = new CObject5579_210();
                cObject5579.ExtractCommonData(ref cdm);

                cObject5579.setup_co_daten();
                cObject5579.UpdateCommonData(ref cdm);

                int iScaleType, iTempScaleType;
                iScaleType = cdm.ExtractInt();
                iTempScaleType = cdm.ExtractInt();

                iTempScaleType &= 15;

                cdm.MoveIterator(-1);
                cdm.AddString(iTempScaleType, 0, 0x4004);
               
                cdm.EnableLock(!((iScaleType == 2) && (iTempScaleType == 1)) || !cObject5579.GetInfo(CGlobals.CO6, CGlobals.F10));
                return true;
            }
            catch (Exception ex)
            {
                string sMSG = "PostEditWMZ1ReadingMode_190: ";
                sMSG += ex.Message;
                System.Windows.MessageBox.Show(sMSG);
                return false;
            }
        }

        /// <summary>
        /// Item 0 chooses the mode. When it is non-zero, the tariff item is replaced by the low
        /// bytes of selection and tariff ORed together, e.g. 0x80 | 0x01 = 0x81 (129). Otherwise
        /// the same normalisation as PostWriteWMZ1TarUmSchaltung_200 applies. Exceptions show a
        /// message box and return false.
        /// </summary>
        static public CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {

                CDataManager dm = new CDataManager(a_data);
                dm.InitIterator();

                bool bIst2 = dm.ExtractInt() != 0 ? true : false;
                int nAuswahl = dm.ExtractInt();
                int nTarif = dm.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nTarif;
                if (bIst2)
                {
                    nTarif = (byte)nAuswahl | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    dm.MoveIterator(-1);
                    dm.AddString(nTarif, CGlobals.PRIVATE, CGlobals.READONLY);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        dm.MoveIterator(-1);
                        dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }

                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        dm.MoveIterator(-1);
                        dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                string sMSG = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                System.Windows.MessageBox.Show(sMSG);
                return false;
            }
        }

        /// <summary>
        /// Reverse of the flow-rate part of CheckBeforeDownload_190. It runs when online or when
        /// the download item is 0: with r two items after the common data, eight values at r+20 to
        /// r+27 are read and copied back into the per-function-block groups. The power and flow
        /// limits are taken from the second value of each group.
        /// </summary>
        static public CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCO5FB10 = false;
            bool bCO5FB11 = false;
            bool bCO5FB13 = false;
            bool bCO6FB11 = false;
            bool bCO6FB12 = false;
            bool bIst2 = false;
            int iIndex;
            double[] fltCO = new double[8];

            CDataManager dm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.m_iUserLevel = cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject5579.ExtractCommonData(ref dm);
            cObject5579.setup_co_daten();

            bCO5FB10 = cObject5579.GetInfo(CGlobals.CO5, 10);
            bCO5FB11 = cObject5579.GetInfo(CGlobals.CO5, 11);
            bCO5FB13 = cObject5579.GetInfo(CGlobals.CO5, 13);
            bCO6FB11 = cObject5579.GetInfo(CGlobals.CO6, 11);
            bCO6FB12 = cObject5579.GetInfo(CGlobals.CO6, 12);

            bIst2 = dm.ExtractInt() != 0 ? true : false;

            IApplicationRemoteControl applicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // The tree value read into bIst2 is replaced by the online mode.
            bIst2 = applicationRemoteControl.isOnlineMode;

            bool bDownLoad = dm.ExtractInt() != 0 ? true : false;
            // bIst2 becomes true if online or if the download item is 0; only then is anything
            // written.
            bIst2 = (bIst2) || (!bDownLoad);

            if (bIst2)
            {
                // From r, the eight values sit at r+20 to r+27; the reads leave the iterator at
                // r+28 and the step of -28 returns it to r.
                dm.MoveIterator(20);
                iIndex = 0;
                for (; iIndex < 8; ++iIndex)
                {
                    // Values pass through float, so a 0.1 comes back as 0.100000001490116.
                    fltCO[iIndex] = (float)dm.ExtractFloat();
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", iIndex, fltCO[iIndex]));
                }

                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fltCO[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fltCO[5];

                dm.MoveIterator(-28);

                // Targets: CO5 F10 gets the first group at r, CO5 F11 the second at r+4, CO5 F13
                // the first again at r+8 and CO6 F11 the second at r+12; CO6 F12 gets no write
                // here.
                if (bCO5FB10)
                {
                    iIndex = 0;
                    for (; iIndex < 4; ++iIndex)
                        dm.AddString(fltCO[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);

                    dm.MoveIterator(-4);
                }

                if (bCO5FB11)
                {
                    dm.MoveIterator(4);
                    iIndex = 0;
                    for (; iIndex < 4; ++iIndex)
                        dm.AddString(fltCO[iIndex + 4], CGlobals.PRIVATE, CGlobals.READONLY);

                    dm.MoveIterator(-8);

                    // ab hier für DUO
                    if (bCO5FB13)
                    {
                        dm.MoveIterator(8);
                        iIndex = 0;
                        for (; iIndex < 4; ++iIndex)
                            dm.AddString(fltCO[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);

                        dm.MoveIterator(-12);
                    }
                }
                else if (bCO6FB11)
                {
                    dm.MoveIterator(12);
                    iIndex = 0;
                    for (; iIndex < 4; ++iIndex)
                        dm.AddString(fltCO[iIndex + 4], CGlobals.PRIVATE, CGlobals.READONLY);

                    dm.MoveIterator(-16);
                }

                return true;
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bCO5FB10, bCO5FB11, bCO6FB11, bCO6FB12, bDownLoad));
            }
            return true;
        }

        /// <summary>
        /// After the common data, reads the scale type and the temperature scale type. A scale type
        /// outside 2 to 5 is replaced by the temperature type, which is also written to item 142.
        /// The lock then depends on the item at 145 and on CO6 F10, the same rule as
        /// PostEditWMZ1ReadingMode_210. Exceptions show a message box and return false.
        /// </summary>
        static public CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {

                System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager dm = new CDataManager(a_data);

                CObject5579_210 cObject5579 = new CObject5579_210();
                cObject5579.ExtractCommonData(ref dm);
                cObject5579.setup_co_daten();

                cObject5579.UpdateCommonData(ref dm);

                int iScaleType, iTempScaleType;
                iScaleType = dm.ExtractInt();
                iTempScaleType = dm.ExtractInt();
                if ((iScaleType < 2) || (iScaleType > 5))
                {
                    dm.InitIterator();
                    dm.MoveIterator(142);
                    dm.AddString(iTempScaleType, CGlobals.PRIVATE, 1);
                    iScaleType = iTempScaleType;
                }

                // Moving 143 and then 2 reaches item 145.
                dm.InitIterator();
                dm.MoveIterator(143);
                dm.MoveIterator(2);
                int iData = dm.ExtractInt();

                dm.EnableLock(!((iScaleType == 2) && (iData == 1)) || !cObject5579.GetInfo(CGlobals.CO6, CGlobals.F10));
                return true;
            }
            catch (Exception ex)
            {
                string sMSG = "PostEditWMZ1ModelCode_190: ";
                sMSG += ex.Message;
                System.Windows.MessageBox.Show(sMSG);
                return false;
            }
        }

        /// <summary>
        /// Copies the nine M2 values between two blocks after the common data. Counting q as the
        /// item after the mode item, a non-zero mode copies from q+18 (with mixer) or q+9 into q to
        /// q+8, as CheckBeforeDownload_190 does. A zero mode copies the other way: from q to q+8
        /// into q+18 onwards with mixer, or q+9 onwards without.
        /// </summary>
        static public CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bAccept = true;
            bool bIst2 = false;

            bool bIst3 = false;
            float[] fltCO = new float[9];
            CDataManager dm = new CDataManager(a_data);
            CObject5579_210 cObject5579 = new CObject5579_210();
            cObject5579.m_iUserLevel = cObject5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject5579.ExtractCommonData(ref dm);
            cObject5579.setup_co_daten();

            bool bCO9FB08 = cObject5579.GetInfo(CGlobals.CO9, CGlobals.F08);
            bAccept = cObject5579.WWmitMischer();

            IApplicationRemoteControl applicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bIst2 = applicationRemoteControl.isOnlineMode;

            bIst3 = dm.ExtractInt() != 0 ? true : false;

            System.Diagnostics.Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bAccept.ToString());
            int iOffset = 0;


            // Mode item non-zero: block to start.
            if (bIst3)
            {
                if (bAccept)
                {
                    dm.MoveIterator(18);
                    iOffset = 18;
                }
                else
                {
                    dm.MoveIterator(9);
                    iOffset = 9;
                }
                int iIndex = 0;
                for (; iIndex < 9; ++iIndex)
                {
                    fltCO[iIndex] = (float)dm.ExtractFloat();
                }

                dm.MoveIterator(-iOffset - 9);
                iIndex = 0;
                for (; iIndex < 9; ++iIndex)
                {
                    dm.AddString((double)fltCO[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);
                }
            }
            else
            {
                {
                    // Mode item zero: start to block.
                    int iIndex = 0;
                    for (; iIndex < 9; ++iIndex)
                    {
                        fltCO[iIndex] = (float)dm.ExtractFloat();
                    }
                    // With a mixer, nine more items are skipped, so the copy lands at q+18;
                    // MoveIterator(0) leaves it at q+9.
                    if (bAccept)
                    {
                        dm.MoveIterator(9);
                    }
                    else
                    {
                        dm.MoveIterator(0);
                    }

                    iIndex = 0;
                    for (; iIndex < 9; ++iIndex)
                    {
                        dm.AddString((double)fltCO[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);
                    }                    
                }
            }
            return true;
        }

        static public CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        /// <summary>
        /// Each key is a bitmask of control circuits: 1 RK1, 2 RK2, 4 RK3, 8 TWW.
        /// RENVOTIXRangeVorrangRegelkreisBestimmen returns the mask of circuits allowed for
        /// priority, and the dialog lists every non-zero subset of it, e.g. a mask of 5 gives
        /// entries 1, 4 and 5. A mask above 15 has subsets with no label, and that lookup throws.
        /// </summary>
        static public CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Alle möglichen Regelkreise; Nehme nur die Regelkreise, die selektiert werden sollen
            // Die Konstanten sind binär codiert; 0x00000001, 0x00000010 usw.
            Dictionary<string, string> dicRegelkreiseAll = new Dictionary<string, string>()      
            {
                      {"1", "RK1"}                      
                    , {"2", "RK2"}
                    , {"3", "RK1 + RK2"}
                    , {"4", "RK3"}
                    , {"5", "RK1 + RK3"}
                    , {"6", "RK2 + RK3"}
                    , {"7", "RK1 + RK2 + RK3"}
                    , {"8", "TWW"}
                    , {"9", "RK1 + TWW"}
                    , {"10", "RK2 + TWW"}
                    , {"11", "RK1 + RK2 + TWW"}
                    , {"12", "RK3 + TWW"}
                    , {"13", "RK1 + RK3 + TWW"}
                    , {"14", "RK2 + RK3 + TWW"}
                    , {"15", "RK1 + RK2 + RK3 + TWW"}
            };

            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            string selected = cdm.ExtractString();

            RENVOTIXAnbindung.Reglerabbild rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // get sPP values from tree
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rAbbild, m_dbSPPTabelle);

            // The current image is built from the tree first so that the range is computed from
            // the values now in the tree.
            int iVorrang = 0;
            // get all Kreise for the range checking
            RENVOTIX_220.RENVOTIXRangeVorrangRegelkreisBestimmen(ref rAbbild, ref iVorrang, CMain.Ist5575_8(a_applicationInfo));

            CComboEditDlg dlg = new CComboEditDlg();

            int i = 0;
            // i is a subset of the mask when it shares at least one bit with it and has no bit
            // outside it.
            for (; i <= iVorrang; ++i)
            {
                if (((i & iVorrang) > 0) && ((i & ~iVorrang) == 0))
                {
                    dlg.m_dataMap.Add(dicRegelkreiseAll[i.ToString()], i.ToString());
                }
            }
            dlg.m_strChoice = string.Format("{0}", selected);
            dlg.m_strText = string.Format("{0}", a_data[0].name);

            System.Nullable<bool> dialogResult;
            bool desiredDialogResult;

            dialogResult = dlg.ShowDialog();
            desiredDialogResult = true;

            if (dialogResult.GetValueOrDefault() == desiredDialogResult ? dialogResult.HasValue : false)
            {
                selected = string.Format("{0}", dlg.m_strChoice);
            }

            // One step back from item 1 lands on item 0, so the choice replaces the value that was
            // read.
            cdm.MoveIterator(-1);
            cdm.AddString(selected, CGlobals.PRIVATE, CGlobals.READONLY);
            return true;
        }

        /// <summary>
        /// Maps a raw priority value to its display text. After the value and name, the remaining
        /// count minus 2 items are read as (text, raw) pairs. A match returns the text, a miss
        /// returns 'Rk1', and the icon is taken from a_data[1]. An exception is shown in a message
        /// box and the partly filled result is returned.
        /// </summary>
        static public TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            TConvertInResult c;

            c = default(TConvertInResult);
            c.iconIndex = a_data[1].iconIndex;
            try
            {

                dm.InitIterator();
                string value = dm.ExtractString();

                string name = dm.ExtractString();
                string debug = value + ", " + name;
                int count = dm.GetCount();
                debug = debug + count.ToString() + ", ";
                count = count-2;

                string val = string.Empty;
                string key = string.Empty;
                string sVal;
                string sKey;

                sVal = val;
                sKey = key;
                sVal = key;
                
                bool bInvalidIndex = false;
                // The loop stops when fewer than two items are left.
                while (count >= 2)
                {
                    sVal = dm.ExtractString();
                    sKey = dm.ExtractString();
                    debug = debug + "(" + sVal + ", " + sKey + "), ";

                    key = sKey;
                    if (String.Compare(key, value) == 0)
                    {
                        bInvalidIndex = true;
                        break;
                    }
                    count -= 2;
                }
                if (bInvalidIndex)
                {
                    c.Value = sVal;
                }
                else
                {
                    c.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return c;
        }
        
        /// <summary>
        /// Inverse of ConvertVorrangToProcessed: pairs follow the value directly, the first string
        /// is compared with the display value and the second returned. The loop ends only when
        /// count reaches exactly 0, so it expects an even number of items after the value.
        /// </summary>
        static public string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            string value = dm.ExtractString();
            int count = dm.GetCount();
            
            count--;
            string val = string.Empty;
            string key = string.Empty;
            string sVal;
            string sKey;

            sVal = val;
            sKey = key;
            sVal = key;

            bool bInvalidIndex = false;
            while (count != 0)
            {
                sKey = dm.ExtractString();
                sVal = dm.ExtractString();
                key = sKey;
                if (String.Compare(key, value) == 0)
                {
                    bInvalidIndex = true;
                    break;
                }
                count -= 2;
            }
            if(bInvalidIndex)
            {
                value = sVal;
            }
            return value;
        }

        /// <summary>
        /// Writes item 0's integer value into item 1.
        /// </summary>
        static public CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            int value = dm.ExtractInt();

            dm.AddString(value, CGlobals.PRIVATE, CGlobals.READONLY);

            return true;
        }

        /// <summary>
        /// The changed parameter arrives as a_data[0] and is removed from the caller's list. The
        /// handler finds the STARTREGLERABBILD marker and the changed parameter after it, then
        /// walks back to the enclosing directory counting FBPARAMETERANFANG markers to get the
        /// function-block number. The item after the directory holds the controller number.
        /// QCAFBAendern applies the change to the image, which is imported back. Nothing happens if
        /// the parameter is not found or an ANFANGWMZCONVERSION marker is passed.
        /// </summary>
        static public CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iFB = 0;
            int iStartFB = 0;
            int iIndex = 0;
            int iIndexSPPPosition = 0;
            int iIndexSPPPositionTree = 0;


            // eine SPP Position an der es zu ändern gibt
            ITreeItem SPPZuAendern = a_data[0];
            a_data.RemoveAt(0);

            IBaseParameter baseParamSPPZuAendern = (IBaseParameter)SPPZuAendern;

            // If the list has no marker, the index runs past the end and the indexer throws;
            // afterwards the index points one past the marker.
            while (true)
            {
                if (a_data[iIndexSPPPositionTree++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            
            // Suchen in der Tabelle wo die SPP_ID stimmt  und SPP Pos und Typ anders sind
            // gegenzuprüfen ob der geänderte Wert im Regler zu anderen Werten führt
            iIndexSPPPosition = iIndexSPPPositionTree;
            for (; iIndexSPPPosition < a_data.Count; iIndexSPPPosition++)
            {
                // Directory tables are recognised by type name. An item that is not an
                // IBaseParameter makes the cast throw, which is caught and ignored.
                if (!a_data[iIndexSPPPosition].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (baseParamSPPZuAendern.id == ((IBaseParameter)a_data[iIndexSPPPosition]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // The changed parameter was not found after the marker.
            if (iIndexSPPPosition == a_data.Count)
            {
                return true;
            }


            iStartFB = iIndexSPPPosition;
            // Start Of Director
            while (true)
            {
                // Walking backwards, each FBPARAMETERANFANG passed adds one to iFB, so a parameter
                // below the third marker after the directory gets iFB 3.
                iIndexSPPPosition--;

                if (a_data[iIndexSPPPosition].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[iIndexSPPPosition].name == "FBPARAMETERANFANG")
                {
                    iFB++;
                }
                if (a_data[iIndexSPPPosition].name == "ANFANGWMZCONVERSION")
                {
                    return true;
                }
            }

            // Den korrekten Regler am Index des Trees raussuchen
            int iTempIndex = Convert.ToInt32(a_data[iIndexSPPPosition + 1].name);

            // The controller number comes from the name of the item after the directory;
            // Convert.ToInt32 throws when that name is not numeric.
            RENVOTIXAnbindung.Reglerabbild rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // get sPP values from tree
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rAbbild, m_dbSPPTabelle);

            // vorrang setzen
            RENVOTIX_220.QCAFBAendern(ref rAbbild, iTempIndex, iFB, CMain.Ist5575_8(a_applicationInfo));

            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rAbbild, m_dbSPPTabelle);

            // Interlocks were applied here, so the next UpdateAfterUpload_200 pass skips them.
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Rebuilds the image for a new plant selection: it starts from a cold-start image,
        /// overlays the tree values, lets RENVOTIXAnlageAendern apply the plant change and imports
        /// the result. UpdateAfterUpload_200 calls it directly after resetting the plant to '10'.
        /// </summary>
        static public CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung.Reglerabbild rAbbild_i = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_220.RENVOTIXReglerKaltstart(ref rAbbild_i, CMain.Ist5575_8(a_applicationInfo)); // anlagenvorgabe needs startabbild

            // get sPP values from tree
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rAbbild_i, m_dbSPPTabelle);

            // Aktuelle Reglerbasisdaten
            RENVOTIX_220.RENVOTIXAnlageAendern(ref rAbbild_i, CMain.Ist5575_8(a_applicationInfo));

            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rAbbild_i, m_dbSPPTabelle);

            // Interlocks are already in the imported image, so the next recalculation is skipped.
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Like FB_Aendern, but the changed parameter is moved from the front to the end of a_data,
        /// so the forward search also finds it there if it has no other copy. Hidden version-issue
        /// parameters return at once. Its offset after the block's FBPARAMETERANFANG marker gives
        /// the parameter number in the block, with more than 20 returning unchanged. Earlier
        /// markers give the block number, the single value is copied into the image, and
        /// QCAFBParameterAendern applies it.
        /// </summary>
        static public CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iFB = 0;
            int iStartFB = 0;
            int iIndex = 0;
            int iIndexSPPPosition = 0;
            int iIndexSPPPositionTree = 0;
            int FB_Parameter_Start = 0;


            ITreeItem SPPZuAendern = a_data[0];
            a_data.RemoveAt(0);
            // a_data[0] is now the item that used to be second, which the next line uses to reach
            // the database.
            a_data.Add(SPPZuAendern);

            IBaseParameter baseParamSPPZuAendern = (IBaseParameter)SPPZuAendern;

            // A single tree node whose full name contains the hidden version-issue directory name
            // makes the handler return without conversion.
            IList<IBaseTreeNode> treeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(baseParamSPPZuAendern);

            // Um Abzufragen ob es sich um einen versteckten Parameter handelt zur Versionskontrolle.
            // Falls ja, keine neue Konvertierung
            if (treeNodes.Count == 1 && (treeNodes[0] as TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return true;
            }

            while (true)
            {
                if (a_data[iIndexSPPPositionTree++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            // Suchen in der Tabelle wo die SPP_ID stimmt  und SPP Pos und Typ anders sind
            // gegenzuprüfen ob der geänderte Wert im Regler zu anderen Werten führt
            iIndexSPPPosition = iIndexSPPPositionTree;
            for (; iIndexSPPPosition < a_data.Count; iIndexSPPPosition++)
            {
                if (!a_data[iIndexSPPPosition].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (baseParamSPPZuAendern.id == ((IBaseParameter)a_data[iIndexSPPPosition]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // Position of the changed parameter found after STARTREGLERABBILD.
            int iLastSPPPositionInTree = iIndexSPPPosition;

            // very start of device abbild
            iIndex = iIndexSPPPosition;

            // get to the start of the FBParameters, get amount of FBs and get the parameter start
            while (a_data[iIndex - FB_Parameter_Start - 1].name != "FBPARAMETERANFANG")
            {
                FB_Parameter_Start++;
            }

            if (FB_Parameter_Start > 20)
            {
                return true;
            }

            // jump to the first FB
            iIndex = iIndex - FB_Parameter_Start - 2;

            // find the FB Manager
            while (true)
            {
                // Start Of Director
                iIndex--;

                if (a_data[iIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[iIndex].name == "FBPARAMETERANFANG")
                {
                    iFB++;
                }
            }

            // Den korrekten Regler am Index des Trees raussuchen
            int iTempIndex = Convert.ToInt32(a_data[iIndex + 1].name);

            RENVOTIXAnbindung.Reglerabbild rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // get SPP values from tree
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rAbbild, m_dbSPPTabelle);

            // Aktuelle Regler aus dem FB Modus nehmen
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(SPPZuAendern, rAbbild, m_dbSPPTabelle);

            // The block number, the parameter number in the block and the controller number go to
            // QCAFBParameterAendern.
            RENVOTIX_220.QCAFBParameterAendern(ref rAbbild, iTempIndex, iFB, FB_Parameter_Start, CMain.Ist5575_8(a_applicationInfo));

            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            return true;
        }

        // PA Settings, Parameter which are executed on the TV4 client
        static public CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Removes the changed parameter from the front, builds the image from the rest, copies
            // the changed value in, applies interlocks and imports. Then every enabled parameter
            // with a lower or upper limit flag is clamped into [minValue, maxValue], e.g. 120 with
            // a maximum of 100 becomes 100, and each clamp is traced.
            ITreeItem SPPZuAendern = a_data[0];
            string data_that_changed = a_data[0].Value;
            a_data.RemoveAt(0);

            RENVOTIXAnbindung.Reglerabbild rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // get sPP values from tree
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rAbbild, m_dbSPPTabelle);
            // Reassigns the value captured before RemoveAt, so the single-value copy below carries
            // the edited value.
            SPPZuAendern.Value = data_that_changed;
            // Aktuelle Regler aus dem FB Modus nehmen
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(SPPZuAendern, rAbbild, m_dbSPPTabelle);

            // Reglerabbild mit FB modifizieren
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref rAbbild, CMain.Ist5575_8(a_applicationInfo));

            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            var parameters = a_data.Where(item => item is IBaseParameter && (item.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0 && (item.parameterFlags & TParameterFlags.FlagDisabled) == 0);
            foreach (ITreeItem parameter in parameters)
            {
                bool bChanged = false;
                if (parameter.doubleValue > parameter.maxValue)
                {
                    parameter.doubleValue = parameter.maxValue;
                    bChanged = true;
                }
                else if (parameter.doubleValue < parameter.minValue)
                {
                    parameter.doubleValue = parameter.minValue;
                    bChanged = true;
                }

                if (bChanged)
                {
                    System.Diagnostics.Trace.WriteLine("Parameter " + parameter.name + " : wurde begrenzt ###############################################");
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the default for a_data[0]'s id as a string. On the first call the cache is built
        /// from a cold-start image: after ParameterWerteAuslesen, the value of each later
        /// IBaseParameter in a_data is stored under its id, a fixed default overrides it, and the
        /// first occurrence of an id wins. Ids missing from that first list, and empty cached
        /// values, give '0'.
        /// </summary>
        static public string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int id = ((IBaseParameter)a_data[0]).id;

            // The cache is built only once, from whatever list the first caller passes.
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                // Find all parameters and their values
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                RENVOTIXAnbindung.Reglerabbild rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_220.RENVOTIXReglerKaltstart(ref rAbbild, CMain.Ist5575_8(a_applicationInfo));

                RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, rAbbild, m_dbSPPTabelle);

                // Go through all parameters and save them in the m_dDefaults, skip the first one
                for (int i = 1; i < a_data.Count; i++)
                {
                    // We can use only those parameters from the table which math with the module's ones.
                    if (a_data[i] is IBaseParameter)
                    {
                        int iId = ((IBaseParameter)a_data[i]).id;
                        String val = a_data[i].Value;
                        // A fixed default wins over the image value, e.g. id 10020 is cached as
                        // '50'.
                        if (m_dFixDefaults.ContainsKey(iId))
                        {
                            val = m_dFixDefaults[iId];
                        }
                        // Null values are not cached, so such ids later return '0'.
                        if (val != null && !m_dDefaults.ContainsKey(iId))
                        {
                            m_dDefaults.Add(iId, val);
                        }
                    }
                }
            }

            if (m_dDefaults.ContainsKey(id))
            {
                String val = m_dDefaults[id];
                return val == "" ? "0" : val;
            }
            else
                return "0";
        }

        /// <summary>
        /// Use this function at the begining of reading the PA-Parameters online, we need to set first
        /// an old version of data in order to be able to convert the data from the device correctly.
        /// </summary>
        /// <param name="a_data">The a_data.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperation">The delayed operations.</param>
        /// <returns></returns>
        static public CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Online, and no more than once per 60 seconds, reads a small parameter group from the
            // device and copies the results into the matching items and their duplicates. Then, in
            // any mode, it reads the image file, applies the one-time version conversion decision,
            // recalculates interlocks from the tree and resets FlagLowerLimit parameters to their
            // defaults.
            IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnlineMode = applicationRemoteControl.isOnlineMode;

            if (isOnlineMode)
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)(a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"));

                    var clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();

                    List<CReadWriteParameter> readGroupParms = new List<CReadWriteParameter>();
                    List<ITreeItem> Doppelte = new List<ITreeItem>();

                    Dictionary<string, ITreeItem> readParms = new Dictionary<string, ITreeItem>();

                    // Items sharing a communicationItem are read once; later ones go into Doppelte
                    // and receive the first item's value afterwards.
                    foreach (ITreeItem treeItem in a_data)
                    {
                        { 
                            if (treeItem is IBaseParameter && treeItem.communicationItem != null)
                            {
                                ITreeItem dummy;
                                if (!readParms.TryGetValue(treeItem.communicationItem, out dummy))
                                {
                                    readParms.Add(treeItem.communicationItem, treeItem);
                                }
                                else
                                {
                                    Doppelte.Add(treeItem);
                                    continue;
                                }

                                CReadWriteParameter rwp = new CReadWriteParameter()
                                {
                                    id = treeItem.communicationItem,
                                    data = "0",
                                };

                                try
                                {
                                    readGroupParms.Add(rwp);
                                }
                                catch (Exception)
                                {

                                }

                                // read 2
                                if (readGroupParms.Count > 2)
                                {
                                    // The break comes after the third distinct entry is added, so
                                    // the group holds at most three parameters.
                                    break;
                                }
                            }
                        }
                    }

                    try
                    {
                        bool bParameterNotInDevice = false;
                        // The results are taken later from the CReadWriteParameter objects passed
                        // here.
                        clientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", readGroupParms);
                        byte group_state_percentage = 0;
                        RWParameterErrorEnum group_state_error = 0;
                        // Polls every 100 ms; the loop ends only when the reported percentage
                        // reaches 100.
                        while (group_state_percentage < 100)
                        {
                            clientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out group_state_error, out group_state_percentage); 
                            // Code ist eher instabil, wenn hier kein Delay (Ram-Überlauff-Fehler)
                            System.Threading.Thread.Sleep(100);
                            System.Diagnostics.Trace.WriteLine("PreReadOnlineGroup " + group_state_percentage);
                            // The percentage starts at 0, so the body runs at least once and this
                            // flag is true whenever readGroupAsync and the polling return without
                            // throwing.
                            bParameterNotInDevice = true;
                        }

                        if (bParameterNotInDevice)
                        {
                            clientDeviceCommunication.clearGroup("PreReadOnlineGroup");

                            foreach (CReadWriteParameter param in readGroupParms)
                            {
                                ITreeItem readItem;
                                // Each result is written to the first item with its id and to
                                // every duplicate, which then recomputes its processed value.
                                if (readParms.TryGetValue(param.id, out readItem))
                                {
                                    readItem.Value = param.data;
                                    var ret = Doppelte.Where(item => item.communicationItem == readItem.communicationItem);
                                    foreach (ITreeItem dop in ret)
                                    {
                                        dop.Value = readItem.Value;
                                        ((IBaseParameter)dop).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    ((IDisposable)easyCommunicationAdapter).Dispose();
                    // Any exception from the group read is swallowed, but the adapter is still
                    // disposed and the timestamp updated.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            // Ruecklesen aktuelle Abbild vom Datentraeger und daraus Abbild aktuell generieren.
            RENVOTIXAnbindung.Reglerabbild rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The image file is read whether or not the device was just queried.
            SpeicherabbildRegler srAbbild = DatenabbildVonDateiAuslesen();
            rAbbild.aDatentraegerabbild = srAbbild.anSpeicherabbild;

            #region

            if (srAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild VonDateiAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                VonDateiAbbild.aDatentraegerabbild = rAbbild.aDatentraegerabbild;
                RENVOTIX_220.RENVOTIXVersionskonvertierung(ref VonDateiAbbild, CMain.Ist5575_8(a_applicationInfo));

                if (AbbilderVergleichen(rAbbild.aDatentraegerabbild, VonDateiAbbild.aDatentraegerabbild))
                {
                    // Konvertierung brauchts nicht
                }
                else
                {
                    // The version dialog is shown only until a decision has been recorded; later
                    // calls reuse m_bConversionOnline.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem firmwareParameter = a_data[0].database.currentParameterTable.parameters[2];
                        string modulVersion = firmwareParameter.defaultValue;
                        modulVersion = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(modulVersion) / 100.0);

                        string strVersionConversionCompatible = "";
                        string strVersionConversionCompatibleDesc = "";
                        string strVersionConversionCompatibleButton = "";
                        string strVersionConversionCompatibleCancel = "";


                        #region VersionConversion

                        CWPFLanguageResourceManager wpfres = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                        strVersionConversionCompatible = wpfres.getString("strVersionConversionCompatible");
                        strVersionConversionCompatibleDesc = wpfres.getString("strVersionConversionCompatibleDesc");
                        strVersionConversionCompatibleButton = wpfres.getString("strVersionConvertButton");
                        strVersionConversionCompatibleCancel = wpfres.getString("strCancelButton");

                        // decimal format of device version
                        string versionAbbild = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(rAbbild.aDatentraegerabbild, 1578) / 100.0);

                        // Compare versions on main software firmware byte, ignore last byte
                        if (!CMain.SameDecade(BitConverter.ToUInt16(rAbbild.aDatentraegerabbild, 1578), int.Parse(firmwareParameter.defaultValue)))
                        {
                            if (IXRIRIO.CommonWPFControls.CMessageBox.Show(
                                strVersionConversionCompatible, strVersionConversionCompatibleDesc.Replace("$DEVICEVERSION$", versionAbbild).Replace("$MODULVERSION$", modulVersion), 
                                a_applicationInfo.applicationTitle, 
                                new string[] { strVersionConversionCompatibleButton, strVersionConversionCompatibleCancel }, 
                                MessageBoxIcon.Question, 
                                MessageBoxDefaultButton.Button1,
                                null)
                                ==
                                MessageBoxResultEx.OK)
                            {
                                m_bConversionOnline = true;
                            }
                            else
                            {
                                m_bConversionOnline = false;
                            }
                        }
                        else 
                        {
                            // Within one decade the conversion is applied whenever the two version
                            // numbers differ.
                            m_bConversionOnline = !(BitConverter.ToUInt16(rAbbild.aDatentraegerabbild, 1578) == int.Parse(firmwareParameter.defaultValue));
                        }
                        m_bConversionOnlineEntscheidung = true;
                        #endregion
                    }
                    // The converted image replaces the file image, interlocks are added and the
                    // result is imported into the tree.
                    if (m_bConversionOnline)
                    {
                        rAbbild.aDatentraegerabbild = VonDateiAbbild.aDatentraegerabbild;

                        // Gesetzte Verriegelungen berechnen und in abbild einfuegen
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref rAbbild, CMain.Ist5575_8(a_applicationInfo));

                        // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rAbbild, m_dbSPPTabelle);
                    }
                }
            }
            // Leeres Abbild im Fehlerfall erzeugen
            else
            {
                // Unusable image: an empty image is used, the user is informed, and online
                // conversion is switched off.
                rAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager wpfres = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strMessage = "";
                string strVersionConversionCompatibleButton = wpfres.getString("strVersionConvertButton");
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strMessage);
                IXRIRIO.CommonWPFControls.CMessageBox.Show(strMessage, strVersionConversionCompatibleButton, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }
            #endregion


            // Runs in every case; after a conversion the tree already holds the converted values,
            // which are generated into the image again here.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rAbbild, m_dbSPPTabelle);

            // Gesetzte Verriegelungen berechnen und in abbild einfuegen
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref rAbbild, CMain.Ist5575_8(a_applicationInfo));

            // Aenderungen werden vom Datenabbild nachgefuehrt in die Parameter
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rAbbild, m_dbSPPTabelle);

            // Sanitycheck ausgelesene Geraete-Parameter herstellen
            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }


        /// <summary>
        /// Als Test zu Zeiten der Ersten PreRead Aktion, 
        /// in der die Kompatibilität Online ueber die 
        /// Version vom Regler und Modul geprueft wird.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        static public CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {            
            // Online, resets a_data[0] to its default value unless it is disabled; offline it does
            // nothing.
            IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnlineMode = applicationRemoteControl.isOnlineMode;

            if (isOnlineMode)
            {
                if ( (a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0 )
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }

            return true;
        }

        #region LogTable
        /// <summary>
        /// Dialog for a log entry address. Items with an id above 2360 count as coils. For other
        /// items, a plain number from 1 to 9999 that is not in the list is shown with 40000 added,
        /// e.g. 15 becomes 40015. Online it returns before showing anything. The layout is value,
        /// name, a flag item, size and dimension, followed by (key, value) pairs.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIsCoil = (a_data[0] as IBaseParameter).id > 2360 ? true : false;

            CDataManager cVarMgr = new CDataManager(a_data);
            Trovis55xxGUIs.CLogParamDlg csidlg = new Trovis55xxGUIs.CLogParamDlg();
            csidlg.m_bCoil = bIsCoil;

            cVarMgr.InitIterator();
            string value = cVarMgr.ExtractString();
            string name = cVarMgr.ExtractString();

            // The tree flag is replaced by the online mode.
            bool bIst2 = cVarMgr.ExtractInt() != 0 ? true : false;
            IApplicationRemoteControl applicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            
            bIst2 = applicationRemoteControl.isOnlineMode;

            int nSize = cVarMgr.ExtractInt();
            string cDimension = cVarMgr.ExtractString();
            name = cDimension;

            if (bIst2)
            {
                return true;
            }

            int count = cVarMgr.GetCount();
            // Five leading items are subtracted; the loop ends only when count reaches 0, so it
            // expects an even number of pair items.
            count -= (2 + 3);

            bool bInvalidIndex = false;
            while (count != 0)
            {
                string key = cVarMgr.ExtractString();
                string val = cVarMgr.ExtractString();
                try
                {
                    // A repeated key replaces the earlier entry instead of throwing.
                    if (csidlg.m_dataMap.ContainsKey(key))
                        csidlg.m_dataMap.Remove(key);

                    csidlg.m_dataMap.Add(key, val);

                    if (String.Compare(val, value) == 0)
                    {
                        bInvalidIndex = true;
                    }
                }
                catch (ArgumentException)
                {
                }
                count -= 2;
            }

            // A value that is not in the list and not numeric makes Convert.ToInt32 throw, which
            // is not caught here.
            if (!bInvalidIndex)
            {
                int iValue = Convert.ToInt32(value);
                if ((iValue > 0) && (iValue < 10000) && !bIsCoil)
                {
                    iValue += 40000;
                    value = string.Format("{0}", iValue);
                }
            }
            csidlg.m_strChoice = string.Format("{0}", value);
            csidlg.m_strText = string.Format("{0}", cDimension);

            var result = csidlg.ShowDialog();

            System.Nullable<bool> dialogResult;
            bool desiredDialogResult;

            dialogResult = result;
            desiredDialogResult = true;

            // Only a dialog result of true takes the choice; it is written back to item 0.
            if (dialogResult.GetValueOrDefault() == desiredDialogResult ? dialogResult.HasValue : false)
            {
                value = string.Format("{0}", csidlg.m_strChoice);
            }
            
            cVarMgr.InitIterator();

            cVarMgr.AddString(value, CGlobals.PRIVATE, CGlobals.READONLY);

            return true;
        }

        // Convert the TreeItem into Processed File ( view module )
        static public TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Display form of a log address: a raw value found among the (text, raw) pairs shows
            // its text; otherwise a value from 1 to 9999 on a non-coil item shows with 40000
            // added, and anything else as its integer value. The coil test and the icon use
            // a_data[1]. Exceptions are shown in a message box and the partly filled result is
            // returned.
            bool bIsCoil = (a_data[1] as IBaseParameter).id > 2360 ? true : false;

            CDataManager dm = new CDataManager(a_data);

            TConvertInResult c;

            c = default(TConvertInResult);
            c.iconIndex = a_data[1].iconIndex;
            try
            {

                dm.InitIterator();
                string value = dm.ExtractString();

                ITreeItem param = dm.GetItem();
                string debug = value + ", ";
                int count = dm.GetCount();
                debug = debug + count.ToString() + ", ";

                // Pairs are read until fewer than two items are left.
                count = count - (2);

                string val = string.Empty;
                string key = string.Empty;
                string sVal;
                string sKey;

                sVal = val;
                sKey = key;
                sVal = key;

                bool bInvalidIndex = false;
                while (count >= 2)
                {
                    sVal = dm.ExtractString();
                    sKey = dm.ExtractString();
                    debug = debug + "(" + sVal + ", " + sKey + "), ";

                    key = sKey;
                    if (String.Compare(key, value) == 0)
                    {
                        bInvalidIndex = true;
                        break;
                    }
                    count -= 2;
                }
                if (bInvalidIndex)
                {
                    c.Value = sVal;
                }
                else
                {
                    int iValue = Convert.ToInt32(value);
                    if ((iValue > 0) && (iValue < 10000) && !bIsCoil)
                    {
                        iValue += 40000;
                        c.Value = string.Format("{0}", iValue);
                    }
                    else
                    {
                        c.Value = string.Format("{0}", iValue);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return c;
        }
        
        /// <summary>
        /// Inverse lookup with the same loop as ConvertVorrangToRaw: the first string of a pair is
        /// compared with the display value and the second returned. A value such as 40015 that is
        /// not a key is returned unchanged, not reduced by 40000.
        /// </summary>
        static public string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            string value = dm.ExtractString();
            int count = dm.GetCount();
            count--;

            string val = string.Empty;
            string key = string.Empty;
            string sVal;
            string sKey;

            sVal = val;
            sKey = key;
            sVal = key;

            bool bInvalidIndex = false;
            while (count != 0)
            {
                sKey = dm.ExtractString();
                sVal = dm.ExtractString();
                key = sKey;
                if (String.Compare(key, value) == 0)
                {
                    bInvalidIndex = true;
                    break;
                }
                count -= 2;
            }
            if (bInvalidIndex)
            {
                value = sVal;
            }
            return value;
        }

        /// <summary>
        /// Reads ten values, sorts them ascending, writes them back in that order and appends a
        /// 40-character hex string of the sorted values with their bytes swapped. The ushort cast
        /// keeps the low 16 bits of each value.
        /// </summary>
        static public CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            ushort[] pValue = new ushort[10];
            int iIndex;
            dm.InitIterator();

            iIndex = 0;
            for (; iIndex < pValue.Length; ++iIndex)
            {
                pValue[iIndex] = (ushort)dm.ExtractInt();
            }

            // After sorting, unused entries of 0 come first.
            Array.Sort<ushort>(pValue);
            dm.MoveIterator(-(10));

            string s = string.Empty;
            string sResult = string.Empty;

            iIndex = 0;
            for (; iIndex < pValue.Length; ++iIndex)
            {
                // Swapping the bytes gives 0x1234 the text '3412', the little-endian order
                // PostEditLogArray_200 decodes.
                int iSwap = ((pValue[iIndex] & 0xff) << 8 | (pValue[iIndex] & 0xff00) >> 8);
                dm.AddString((int)pValue[iIndex], CGlobals.PRIVATE, CGlobals.READONLY);
                sResult = string.Format("{0:X4}", iSwap);
                s += sResult;
            }

            System.Diagnostics.Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + s);
            dm.AddString(s, CGlobals.PRIVATE, CGlobals.READONLY);

            return true;
        }

        /// <summary>
        /// Reverse of the string PostEditLogValue_200 builds: the hex string in item 0 is split
        /// into bytes, and each pair of bytes is joined little-endian into a 16-bit value written
        /// to the following items, e.g. '3412' gives 0x1234 = 4660. More than 40 characters
        /// overflow the 20-byte buffer and throw. Finally item 0 is rewritten with the same string.
        /// </summary>
        static public CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;
            byte[] pValue = new byte[20];
            char[] SubString = new char[3];

            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            string strHex = dm.ExtractString();

            int iLength = pValue.Length;
            Utility.FillArray1<byte>(pValue, 255);

            // An odd trailing character is ignored, and with an odd byte count the last byte is
            // not written.
            int nLength = strHex.Length / 2;
            iIndex = 0;
            for (; iIndex < nLength; ++iIndex)
            {
                string str = strHex.Substring(iIndex * 2, 2);
                pValue[iIndex] = Convert.ToByte(str, 16);
            }

            iIndex = 0;
            for (; iIndex < nLength / 2; ++iIndex)
            {
                dm.AddString((int)Convert.ToUInt16((pValue[iIndex * 2] | pValue[iIndex * 2 + 1] << 8)), CGlobals.PRIVATE, CGlobals.READONLY);
            }

            dm.InitIterator();
            // Rewrites item 0 with flag values 0 and 1 instead of the CGlobals constants the other
            // writes use.
            dm.AddString(strHex, 0, 1);

            return true;
        }

        #endregion
        
        /// <summary>
        /// Checks the device id in item 0 against 5575. Ids below 200 are read as hex digits taken
        /// as decimal plus 5500, e.g. 0x75 (117) gives '75' and then 5575; an id whose hex form has
        /// A to F makes int.Parse throw. On a mismatch during an import or export offline with a
        /// protocol other than 'Speichermodul', the user may continue (true) or cancel (false);
        /// otherwise a message shows both ids and false is returned.
        /// </summary>
        static public CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            string infotext = string.Empty;
            string info = string.Empty;

            dm.InitIterator();
            int iId = dm.ExtractInt();
            string name = dm.ExtractString();

            if (iId < 200)
            {
                string strHexDigits = iId.ToString("X");
                iId = int.Parse(strHexDigits) + 5500;
            }

            IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action action = operatingMode.getAction();
            System.Diagnostics.Trace.WriteLine(string.Format("PostReadID action {0}", action));

            // TTV4Action is tested as a bit mask here.
            bool readAction = (action & TTV4Action.ImportExport) != 0;
            IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnlineMode = applicationRemoteControl.isOnlineMode;
            int selectedProg = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool nameIsNotSpeichermodul = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[selectedProg].protocolName != "Speichermodul";

            // The nested if applies only to a mismatching id; a matching id reaches the final
            // return true.
            if (5575 != iId)
                if ((readAction) && (nameIsNotSpeichermodul) && (!isOnlineMode))
                {
                    try
                    {
                        CWPFLanguageResourceManager wpfres = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");

                        wpfres.setLanguage(a_applicationInfo.language);

                        int modeButtEmodule = IXRIRIO.CommonWPFControls.CMessageBox.Show(wpfres.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                            wpfres.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                            a_applicationInfo.applicationTitle,
                            new string[] { wpfres.getString("strContinueButton"),
                                                   wpfres.getString("strCancelButton") },
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button2,
                            null) == MessageBoxResultEx.OK ? 0 : 1;

                        bool bAccept = modeButtEmodule == 0;
                        if (bAccept)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                        return false;
                    }

                }
                else
                {
                    IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref infotext);
                    info = string.Format(infotext, name, iId, 5575);

                    IXRIRIO.CommonWPFControls.CMessageBox.Show(info,
                        string.Empty,
                        a_applicationInfo.applicationTitle,
                        CommonWPFControls.MessageBoxButtons.OK,
                       CommonWPFControls.MessageBoxIcon.Exclamation);
                    return false;
                }
            return true;
        }

        /// <summary>
        /// For id 216, the text after the first '..' in item 1's string is written into item 0,
        /// e.g. '20..120' writes '120'; without '..' nothing changes.
        /// </summary>
        static public CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iID;
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            iID = cdm.ExtractInt();
            string name = cdm.ExtractString();

            if (iID == 216)
            {
                int index = name.IndexOf("..");
                if (index != -1)
                {
                    string value = name.Substring(index + 2);
                    cdm.InitIterator();
                    cdm.AddString(value, 0, 0x4005);
                }
            }

            return true;
        }

        #region Konvertierungsfunktionen

        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        /// <summary>
        /// Limits BinaryFormatter to byte arrays, Dictionary&lt;int, byte&gt;, its key-value pair
        /// types and the default int equality comparer type. Any other type, or a type name that
        /// cannot be resolved, throws SerializationException, which the reading methods catch.
        /// </summary>
        private sealed class SicherheitsBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && (type == typeof(byte[]) || type == typeof(Dictionary<int, byte>) || type == typeof(KeyValuePair<int, byte>) || type == typeof(KeyValuePair<int, byte>[]) || type == EqualityComparer<int>.Default.GetType()))
                {
                    return type;
                }
                throw new System.Runtime.Serialization.SerializationException("Typ nicht erlaubt: " + typeName);
            }
        }

        /// <summary>
        /// Reads Abbild.bin from the local application data folder. The stored byte array's first
        /// byte selects the image type and the rest is copied into a new 4096-byte image: a
        /// 4097-byte array fills it exactly, a shorter one leaves the tail zero, and a longer one
        /// makes BlockCopy throw an exception that is not caught here.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string FilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
            SpeicherabbildRegler Rueckgabe;
            Rueckgabe.nAbbildTyp = TypDatenabbild.Direktverbindung;
            Rueckgabe.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] readFactory = null;
            Rueckgabe.anSpeicherabbild = readFactory;

            if (System.IO.File.Exists(FilePath))
            {
                FileInfo datumdestages = new FileInfo(FilePath);
                // Only a file written within the last 70 seconds is accepted. An older file gives
                // ZeitstempelFehlerhaft with no image. A missing file gives SonstigerFehler
                // and a null image.
                if ((DateTime.Now - (datumdestages.LastWriteTime)).TotalSeconds < 70)
                {
                    // This buffer is replaced by the deserialised array before it is used.
                    readFactory = new byte[4097];
                    FileStream fsReadFile = new FileStream(FilePath, FileMode.Open);

                    try
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        binFormatter.Binder = new SicherheitsBinder();
                        readFactory = (byte[])binFormatter.Deserialize(fsReadFile);

                        // Any first byte other than 0, 1 or 2 keeps the preset Direktverbindung
                        // type.
                        switch (readFactory[0])
                        {
                            case 0:
                                {
                                    Rueckgabe.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                }
                                break;
                            case 1:
                                {
                                    Rueckgabe.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                }
                                break;
                            case 2:
                                {
                                    Rueckgabe.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                }
                                break;
                        }

                        // The fresh image is assigned only after deserialisation succeeded, so a
                        // SerializationException leaves it null.
                        Rueckgabe.anSpeicherabbild = new byte[4096];
                        System.Buffer.BlockCopy(readFactory, 1, Rueckgabe.anSpeicherabbild, 0, readFactory.Length - 1);
                    }
                    catch (System.Runtime.Serialization.SerializationException ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                        Rueckgabe.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fsReadFile.Close();
                    }
                }
                else
                {
                    Rueckgabe.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                Rueckgabe.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }

            return Rueckgabe;
        }

        /// <summary>
        /// Serialises m_dKonvertierungen to Konvertierungen.bin under local application data,
        /// creating the folder and replacing any earlier file. It returns false only on
        /// SerializationException.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool returnValue = true;

            string directorystring = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!Directory.Exists(directorystring))
                Directory.CreateDirectory(directorystring);

            directorystring = System.IO.Path.Combine(directorystring, "Konvertierungen.bin");

            // FileMode.Create truncates an existing file before writing.
            FileStream fsKonvertierungen = new FileStream(directorystring, FileMode.Create);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                binFormatter.Serialize(fsKonvertierungen, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + ex.Message);
                returnValue = false;
            }
            finally
            {
                fsKonvertierungen.Close();
            }

            return returnValue;
        }
        /// <summary>
        /// Starts from an empty dictionary, so a missing file yields an empty list and true; a
        /// failed deserialisation leaves null and returns false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool returnValue = true;

            // The previous contents are dropped even when no file exists.
            m_dKonvertierungen = new Dictionary<int, Byte>();
            string FilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";
            if (System.IO.File.Exists(FilePath))
            {
                FileStream fsKonvertierungen = new FileStream(FilePath, FileMode.Open);

                try
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    binFormatter.Binder = new SicherheitsBinder();

                    m_dKonvertierungen = (Dictionary<int, Byte>)binFormatter.Deserialize(fsKonvertierungen);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                    m_dKonvertierungen = null;
                    returnValue = false;
                }
                finally
                {
                    fsKonvertierungen.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Compares two images byte by byte and returns true when they match outside the ignored
        /// offsets. Each other differing offset is stored with the converted byte in
        /// m_dKonvertierungen, which is emptied first, and the list is written to disk on every
        /// call. The second array must be at least as long as the first. Example: if only bytes 100
        /// and 1578 differ, the result is false and the list holds offset 100 only.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool returnValue = true;

            // Rueckgabe
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            int Zaehler = 0;
            for (Zaehler = 0; Zaehler < AltesAbbild.Length; Zaehler++)
            {
                // Offsets 512 to 749 are never compared.
                if (Zaehler >= 512 && Zaehler <= 749)
                    continue;
                if (AltesAbbild[Zaehler] != KonvertiertesAbbild[Zaehler])
                {
                    // Differences at 355 to 358, 608 and 1578 are ignored; 1578 is where the
                    // images keep their version.
                    switch (Zaehler)
                    {
                        case 355:
                        case 356:
                        case 357:
                        case 358:
                        case 608:
                        case 1578:
                            continue;
                    }
                    returnValue = false;
                    m_dKonvertierungen.Add(Zaehler, KonvertiertesAbbild[Zaehler]);
                }
            }
            // Called on every comparison, so even an empty list replaces the saved file.
            KonvertierungenSichern();
            return returnValue;
        }

        /// <summary>
        /// Builds an image from the given tree items, overwrites every recorded offset with its
        /// converted byte and reads the image back into the tree through ParameterWerteAuslesen.
        /// m_dKonvertierungen must not be null, which it is after a failed KonvertierungenLaden or
        /// a NEW action in UpdateAfterUpload_200.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            //Vorgaben aller bekannten Überstände aus Dictionary-Liste m_dKonvertierungen 
            // ins Reglerabbild kopieren

            // Abbild generieren
            RENVOTIXAnbindung.Reglerabbild Regler;
            Regler = new RENVOTIXAnbindung.Reglerabbild(1);

            // get sPP values from tree
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, Regler, m_dbSPPTabelle);

            // ElementAt walks the dictionary from its start for each index; the order of entries
            // does not matter because every offset is written independently.
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, Byte> kvpreglerListe = m_dKonvertierungen.ElementAt(i);
                Regler.aDatentraegerabbild[kvpreglerListe.Key] = kvpreglerListe.Value;
            }

            // get sPP values from tree
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, Regler, m_dbSPPTabelle);
        }
        #endregion
        #region Alte Tabellen aus vorherigen Versionen auslesen
        /// <summary>
        /// Reads a legacy table. Each _PARAMETER row becomes an entry keyed by its ID, where a
        /// repeated ID throws, and each _TREE220 row becomes a tree link. From the tree item with
        /// ID '0' it follows the Next ID links and collects, in tree order, parameters from
        /// _PARAMETER that have a READ or WRITE value and a non-empty communication item.
        /// </summary>
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<CommonFunctions.ParameterEntry> listOftreeparameters = new List<CommonFunctions.ParameterEntry>();
            Dictionary<string, CommonFunctions.ParameterEntry> mapOftreeparameters = new Dictionary<string, CommonFunctions.ParameterEntry>();

            // Alle Parameter aus der Parameterliste holen
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator it = nav.Select("/*/_PARAMETER");

            // iterate through all instances in the XML table
            while (it.MoveNext())
            {
                CommonFunctions.ParameterEntry treeentry = default(CommonFunctions.ParameterEntry);

                XPathNodeIterator it1 = it.Current.SelectChildren(XPathNodeType.Element);
                // iterate through all child values and fill the value in the tree entry
                while (it1.MoveNext())
                {
                    if (String.Compare(it1.Current.Name, "_SDC_KTSPP_220") == 0)
                    {
                        treeentry.communicationItem = it1.Current.Value;
                    }
                    else if (String.Compare(it1.Current.Name, "NameD") == 0)
                    {
                        treeentry.name = it1.Current.Value;
                    }
                    else if (String.Compare(it1.Current.Name, "ID") == 0)
                    {
                        treeentry.Id = it1.Current.Value;
                    }
                }

                // A row without an ID element has a null Id, and Dictionary.Add throws on a null
                // key.
                mapOftreeparameters.Add(treeentry.Id, treeentry);
            }

            // Hierarchie des Tree-Item von TREE_220 holen
            // Alle Instanzen im Tree holen in Liste schreiben
            List<CMain.TreeItemStruct> trrees = new List<CMain.TreeItemStruct>();

            // The same navigator is reused for the tree rows.
            it = nav.Select("/*/_TREE220");
            // iterate through all instances in the XML table
            while (it.MoveNext())
            {
                CMain.TreeItemStruct treeitem = default(CMain.TreeItemStruct);

                XPathNodeIterator it1 = it.Current.SelectChildren(XPathNodeType.Element);
                // iterate through all child values and fill the value in the tree entry
                while (it1.MoveNext())
                {
                    if (String.Compare(it1.Current.Name, "ID") == 0)
                    {
                        treeitem.sId = it1.Current.Value;
                    }
                    if (String.Compare(it1.Current.Name, "Item_x0020_ID") == 0)
                    {
                        treeitem.sItemId = it1.Current.Value;
                    }
                    if (String.Compare(it1.Current.Name, "Next_x0020_ID") == 0)
                    {
                        treeitem.sNextId = it1.Current.Value;
                    }
                    if (String.Compare(it1.Current.Name, "From_x0020_Table") == 0)
                    {
                        treeitem.sFromTable = it1.Current.Value;
                    }
                    if (String.Compare(it1.Current.Name, "READ") == 0)
                    {
                        treeitem.sRead = it1.Current.Value;
                    }
                    if (String.Compare(it1.Current.Name, "WRITE") == 0)
                    {
                        treeitem.sWrite = it1.Current.Value;
                    }
                }
                trrees.Add(treeitem);
            }

            CMain.TreeItemStruct restultItem;
            //Alle skalaren Parameter aus Tree-Item rausholen, nur diese sind relevant für das Finden der Kompatibilität von versionne
            GetTreeItem("0", trrees, out restultItem);

            // von Tree-Item-Liste die TreeItems ermitteln die im Parameter[sFromTable] und Write bzw. Read-Flag stehen
            while (restultItem.sNextId != null)
            {
                // The loop ends when the current item has no Next ID, and that last item is not
                // itself examined; an unknown Next ID yields a default item with a null Next ID,
                // which also ends the walk.
                if (restultItem.sFromTable == "_PARAMETER")
                {

                    // A row without a READ or WRITE element leaves null there, which also passes
                    // these != "" tests.
                    if (restultItem.sRead != "" || restultItem.sWrite != "")
                    {
                        // An Item ID missing from the parameter rows makes the dictionary indexer
                        // throw KeyNotFoundException.
                        if (mapOftreeparameters[restultItem.sItemId].communicationItem != "" && mapOftreeparameters[restultItem.sItemId].communicationItem != null)
                        {
                            listOftreeparameters.Add(mapOftreeparameters[restultItem.sItemId]);
                        }
                    }
                }
                GetTreeItem(restultItem.sNextId, trrees, out restultItem);
            }
            return listOftreeparameters;
        }
        /// <summary>
        /// Linear search for the first tree item with this ID; when none matches it returns false
        /// and a default struct whose strings are null.
        /// </summary>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct treeitem in listTreeItems)
            {
                if (treeitem.sId == sID)
                {
                    stFoundItem = treeitem;
                    return true;
                }
            }

            CMain.TreeItemStruct restultItem;
            restultItem = default(CMain.TreeItemStruct);
            stFoundItem = restultItem;
            return false;

        }

        #endregion
    }
}
