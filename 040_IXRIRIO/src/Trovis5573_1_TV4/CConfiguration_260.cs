/*
 * Connects the parameter tree of device type 5573 with a byte image of the controller memory,
 * through static handlers that the host calls with a list of tree items. Most handlers either walk
 * the items with a CDataManager cursor, or build a Reglerabbild from the items, pass it through
 * RENVOTIX_260 and import the result back into the items. With the cursor, Extract calls read and
 * advance, AddString writes and advances, MoveIterator jumps relative and InitIterator returns to
 * item 0, so every offset below counts from wherever the previous call left the cursor. The static
 * fields are shared by all handlers. m_dbSPPTabelle must be loaded by SPPDictionaryErzeugen before
 * any image is built, m_bVerriegelungenBerechnen lets one handler skip the next
 * RENVOTIXGetVerriegelungen pass, and m_dKonvertierungen and m_anAAInputList carry results from
 * one call to the next.
 */
#define A1000
#define VERSIONCONVERSION



using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.XPath;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.GalvaVio;
using System.Windows;


namespace IXRIRIO.Trovis5573_1_TV4
{
    public static class CConfiguration_260
    {
        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Ten offsets, all multiples of 24, and not in ascending order: indices 0 and 1 both give
        /// 0, index 2 gives 24, index 3 gives 168 and index 9 gives 192, so callers must index the
        /// array rather than search it as a sorted range.
        /// </summary>
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// SPPDictionaryErzeugen joins this file name to the module directory with "/../", so the
        /// file is looked up in the parent of the module directory and not in the module directory
        /// itself.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml";
        /// <summary>
        /// The XPath in SPPDictionaryErzeugen spells the same table name as a literal, so changing
        /// this field alone does not change which rows are read.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_1_260";


        /// <summary>
        /// Starts at DateTime.MinValue, so the first online call of PreReadDirectoryOnline always
        /// finds more than 60 seconds elapsed and performs the device read.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;      //hier wird der Zeitpunkt der letzten Leseoperation vom Gerät gespeichert um schnell umschalten der Dateien zu haben
        /// <summary>
        /// Works as a one-shot switch: a handler that has just run RENVOTIXGetVerriegelungen itself
        /// sets it to false, the next handler that checks it skips its own pass and sets it back to
        /// true, so exactly one recomputation is dropped.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;               // hier kann der Programmierer Verriegelungen für die Parameter berechnen lassen


        /// <summary>
        /// Set to true in PreReadDirectoryOnline after the conversion question has been settled, so
        /// the dialog appears at most once; within this class it is never set back to false.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Holds the outcome of the conversion question. Because it starts at true,
        /// PreReadDirectoryOnline applies a conversion without asking whenever both version words
        /// lie in the same decade; a failed image read sets it to false.
        /// </summary>
        public static bool m_bConversionOnline = true;

        // KT-SPP-Tabelle
        public static Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        // KT-SPP-Tabelle EE-Adresse -> SPP-ID
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;

        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen: ZeitstempelFehlerhaft when the image file is 70
        /// seconds old or older, SonstigerFehler when the file is missing or cannot be
        /// deserialized.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }


        /// <summary>
        /// Chosen from the first byte of the image file: 0 gives SpeichermodulKlein, 1 gives
        /// SpeichermodulGross and 2 gives Direktverbindung; any other byte leaves the preset
        /// Direktverbindung.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung
        }


        /// <summary>
        /// Return value of DatenabbildVonDateiAuslesen; anSpeicherabbild stays null unless the file
        /// was fresh and deserialized, so callers must check enStatus before using the bytes.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }


        /// <summary>
        /// Maps a byte offset in the image to the converted byte value found there.
        /// AbbilderVergleichen fills it, KonvertierungenSichern and KonvertierungenLaden persist
        /// it, KonvertierungenDurchfuehrenOnlineModus replays it, and a TV4_ACTION_NEW run in
        /// UpdateAfterUpload_200 resets it to null.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id, built once by GetDefaultValue; once it is
        /// non-null it is never rebuilt, even if a later call passes a different item list.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;


        /**
         * Dieses Dictionary ist für Fälle, in denen die Defaults aus dem Speichermodul falsch sind,
         * weil Trovis_1 V2.4.0 falsche Werte geschrieben hat.
         */
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
            {
                { 10018, "10" },
                { 10020, "50" },
                { 10021, "10" },
                { 10023, "50" },
                { 10024, "10" },
                { 10026, "50" }
            };


        /// <summary>
        /// Toggles between the two LoadFile calls handled in UpdateAfterUpload_200: false means the
        /// next call is the prepare step, true means the next call processes the loaded file, so
        /// these calls must come in pairs.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second LoadFile step when the marker item NEUEVERSION432INDIKATOR still holds
        /// the "10" written during the prepare step, which selects the old-format conversion path.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Sixteen slots, with 255 marking the end of the used part. Each image pass that ends in
        /// ReglerdatenImportieren copies stGlobals.anAAInputList here, and GetAAFunctionRange turns
        /// it into text.
        /// </summary>
        public static byte[] m_anAAInputList = new byte[16] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };


        #region KT-SPP-5550 befüllen

        /// <summary>
        /// die operation wird aus dem onlinepostreadpesrister aufgerufen und erzeugt eine
        /// liste die die KTspp-Liste für jeden KT-Spp eine Zeile beinhaltet.
        /// wenn in dieser Liste schon Informationen vorhanden sind, so weden diese genutzt.
        /// im Unterschied zum 5570 wird hier nach folgende Parameter geprüft
        ///         Online-Read 
        ///         Online-Write 
        ///         Online-Reset 
        ///         Offline-Read 
        ///         Offline-Write 
        /// der EEPRomOffset kann aufgrund der result Liste bestimmt werden. ---- je nachdem flag der  EEPROMADDR
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {

            // Each row of the table becomes one DB_ENTRY. Both static tables are replaced by new,
            // empty dictionaries before reading, so a second call discards the earlier content
            // rather than merging into it.
            XPathDocument docAnlagenKonfigurationXPath = new XPathDocument(sPath + "/../" + m_strDataBase);
            XPathNodeIterator xnIterator;
            XPathNavigator xNav = docAnlagenKonfigurationXPath.CreateNavigator();

            // Alle Attribute der Knoten auslesen
            xnIterator = xNav.Select("/_KTSPP5573_1/SSP_SPP_5573_1_260");
            // The fields are assigned before any row is parsed, so if a row throws during parsing
            // the tables stay partly filled and non-null, and the lazy "== null" checks in other
            // handlers will not retry the load.
            m_dbSPPTabelle = new Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            // Child elements are matched by exact, case-sensitive name; unknown elements are
            // ignored and missing ones leave the DB_ENTRY defaults. Convert.ToBoolean accepts only
            // "true" or "false" in any letter case and throws FormatException for other text,
            // which is not caught here.
            while (xnIterator.MoveNext())
            {
                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
                XPathNodeIterator xNodeIt = xnIterator.Current.SelectChildren(XPathNodeType.Element);

                while (xNodeIt.MoveNext())
                {
                    if (string.Compare(xNodeIt.Current.Name, "Position") == 0)
                        dbEntry.nPos = Convert.ToInt32(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Typ_SPP") == 0)
                        dbEntry.strType = xNodeIt.Current.Value;
                    else if (string.Compare(xNodeIt.Current.Name, "Online-Read") == 0)
                        dbEntry.bOnlineRead = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Offline-Read") == 0)
                        dbEntry.bOfflineRead = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Online-Write") == 0)
                        dbEntry.bOnlineWrite = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Offline-Write") == 0)
                        dbEntry.bOfflineWrite = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Online-Reset") == 0)
                        dbEntry.bOnlineReset = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "SPP_ID") == 0)
                        dbEntry.strSPP_ID = xNodeIt.Current.Value;
                    else if (string.Compare(xNodeIt.Current.Name, "ID") == 0)
                        dbEntry.strID = xNodeIt.Current.Value;
                }

                // Alle Funktionen-Ids (im eckigen Klammern), basierend auf dem Typ des SPPs, in Funktion-ID und Funktion-Adresse aufteilen
                // z. B.: [ID:0B][0]      = Funktion-ID 0B und Funktionen-Adresse 0
                //            [ID:PL][40] = Funktion-ID PL und Funktionen-Adresse 40,
                //                          PL ist Platzhalter weiter unten wird diese Funktion anhand der Adresse im Gerätespeicher gesucht
                int iSubTypeOffset = dbEntry.strType.IndexOf(':');
                // Splits Typ_SPP at its first colon only: "XX:YY" gives type "XX" and subtype
                // "YY", "a:b:c" gives "a" and "b:c", and text without a colon keeps the whole type
                // and an empty subtype. Every row needs a Typ_SPP element, because IndexOf is
                // called on the string.
                if (iSubTypeOffset == -1)
                    dbEntry.strSubType = "";
                else
                {
                    dbEntry.strSubType = dbEntry.strType.Substring(iSubTypeOffset + 1);
                    dbEntry.strType = dbEntry.strType.Substring(0, iSubTypeOffset);
                }

                // Dictionary.Add throws ArgumentException when two rows carry the same SPP_ID,
                // which aborts the load at that row.
                m_dbSPPTabelle.Add(Convert.ToInt32(dbEntry.strSPP_ID), dbEntry);


                // Liste der vorhandenen KT-SPPs für jede EEAdresse erzeugen
                if (m_dbEEAdrSPPIds.ContainsKey(dbEntry.nPos))
                    m_dbEEAdrSPPIds[dbEntry.nPos].Add(int.Parse(dbEntry.strSPP_ID));
                else
                {
                    List<int> nEntry = new List<int>();
                    nEntry.Add(int.Parse(dbEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(dbEntry.nPos, nEntry);
                }
            }
        }

        /// <summary>
        /// Reads the older table layout from the exact file path given, with a different root and
        /// table name from SPPDictionaryErzeugen. It returns a new dictionary keyed by the SPP_ID
        /// text, builds no position index and leaves all static state untouched;
        /// UpdateAfterUpload_200 uses it only on the old-format conversion path.
        /// </summary>
        private static Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {

            XPathDocument docAnlagenKonfigurationXPath = new XPathDocument(sPath);
            XPathNodeIterator xnIterator;
            XPathNavigator xNav = docAnlagenKonfigurationXPath.CreateNavigator();

            // Alle Attribute der Knoten auslesen
            xnIterator = xNav.Select("/_KTSPP5573/SSP_SPP_5573_260");
            // Keys are the raw SPP_ID strings, so "07" and "7" would count as two different
            // entries here, unlike the integer keys of m_dbSPPTabelle.
            Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle = new Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();

            while (xnIterator.MoveNext())
            {
                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
                XPathNodeIterator xNodeIt = xnIterator.Current.SelectChildren(XPathNodeType.Element);

                while (xNodeIt.MoveNext())
                {
                    if (string.Compare(xNodeIt.Current.Name, "Position") == 0)
                        dbEntry.nPos = Convert.ToInt32(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Typ_SPP") == 0)
                        dbEntry.strType = xNodeIt.Current.Value;
                    else if (string.Compare(xNodeIt.Current.Name, "Online-Read") == 0)
                        dbEntry.bOnlineRead = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Offline-Read") == 0)
                        dbEntry.bOfflineRead = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Online-Write") == 0)
                        dbEntry.bOnlineWrite = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Offline-Write") == 0)
                        dbEntry.bOfflineWrite = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "Online-Reset") == 0)
                        dbEntry.bOnlineReset = Convert.ToBoolean(xNodeIt.Current.Value);
                    else if (string.Compare(xNodeIt.Current.Name, "SPP_ID") == 0)
                        dbEntry.strSPP_ID = xNodeIt.Current.Value;
                    else if (string.Compare(xNodeIt.Current.Name, "ID") == 0)
                        dbEntry.strID = xNodeIt.Current.Value;
                }

                // Alle Funktionen-Ids (im eckigen Klammern), basierend auf dem Typ des SPPs, in Funktion-ID und Funktionen-Adresse aufteilen
                // z. B.: [ID:0B][0]      = Funktion-ID 0B und Funktionen-Adresse 0
                //            [ID:PL][40] = Funktion-ID PL und Funktionen-Adresse 40,
                //                          PL ist Platzhalter weiter unten wird diese Funktion anhand der Adresse im Gerätespeicher gesucht
                int iSubTypeOffset = dbEntry.strType.IndexOf(':');
                if (iSubTypeOffset == -1)
                    dbEntry.strSubType = "";
                else
                {
                    dbEntry.strSubType = dbEntry.strType.Substring(iSubTypeOffset + 1);
                    dbEntry.strType = dbEntry.strType.Substring(0, iSubTypeOffset);
                }

                // A repeated SPP_ID text throws ArgumentException and the whole table is lost to
                // the caller.
                dbSPPTabelle.Add(dbEntry.strSPP_ID, dbEntry);

            }

            return dbSPPTabelle;
        }
        #endregion




        /// <summary>
        /// Applies the preset for a changed plant number, recomputes the CO and PA data, and writes
        /// everything back through the same CDataManager cursor. The order is fixed: extract the
        /// common data, apply the preset, set the mode of operation, run setup_co_daten and
        /// setup_pa_daten, then call the Update* methods, each continuing where the previous one
        /// left the cursor.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {

                string sUserL;

                sUserL = string.Format("{0:d}", CGlobals.g_iUserLevel);

                CDataManager clDataManager = new CDataManager(a_data);
                CObject5573_1_210 pointerCommon = new CObject5573_1_210();

                // allgemeine daten extrahieren.
                pointerCommon.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                // The user level is taken from the database before ExtractCommonData and replaced
                // later by the value read from the items, just before UpdateTreeItems.
                pointerCommon.ExtractCommonData(ref clDataManager);



                // Presets run only when the internal plant number differs from the previous one,
                // so running again with an unchanged plant keeps the user's edits.
                if (pointerCommon.conf.anlagen_nummer_intern != pointerCommon.conf.anlagen_nummer_vorherige)
                {
                    switch ((int)pointerCommon.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            {
                                pointerCommon.anlagen_vorgabe_10();
                            }; break;

                        case 11:
                            {
                                pointerCommon.anlagen_vorgabe_11();
                            }; break;

                        case 12:
                            {
                                pointerCommon.anlagen_vorgabe_12();
                            }; break;

                        case 13:
                            {
                                pointerCommon.anlagen_vorgabe_13();
                            }; break;
                        case 15:
                            {
                                pointerCommon.anlagen_vorgabe_15();
                            }; break;

                        case 16:
                            {
                                pointerCommon.anlagen_vorgabe_16();
                            }; break;

                        case 19:
                            {
                                pointerCommon.anlagen_vorgabe_19();
                            }; break;

                        case 20:
                            {
                                pointerCommon.anlagen_vorgabe_20();
                            }; break;

                        case 21:
                            {
                                pointerCommon.anlagen_vorgabe_21();
                            }; break;

                        case 22:
                            {
                                pointerCommon.anlagen_vorgabe_22();
                            }; break;

                        case 23:
                            {
                                pointerCommon.anlagen_vorgabe_23();
                            }; break;


                        case 30:
                            {
                                pointerCommon.anlagen_vorgabe_30();
                            }; break;

                        case 31:
                            {
                                pointerCommon.anlagen_vorgabe_31();
                            }; break;

                        case 32:
                            {
                                pointerCommon.anlagen_vorgabe_32();
                            }; break;

                        case 33:
                            {
                                pointerCommon.anlagen_vorgabe_33();
                            }; break;

                        case 35:
                            {
                                pointerCommon.anlagen_vorgabe_35();
                            }; break;

                        case 40:
                            {
                                pointerCommon.anlagen_vorgabe_40();
                            }; break;

                        case 41:
                            {
                                pointerCommon.anlagen_vorgabe_41();
                            }; break;

                        case 45:
                            {
                                pointerCommon.anlagen_vorgabe_45();
                            }; break;

                        case 100:
                            {
                                pointerCommon.anlagen_vorgabe_100();
                            }; break;

                        case 101:
                            {
                                pointerCommon.anlagen_vorgabe_101();
                            }; break;

                        case 110:
                            {
                                pointerCommon.anlagen_vorgabe_110();
                            }; break;


                        case 111:
                            {
                                pointerCommon.anlagen_vorgabe_111();
                            }; break;

                        case 112:
                            {
                                pointerCommon.anlagen_vorgabe_112();
                            }; break;

                        case 116:
                            {
                                pointerCommon.anlagen_vorgabe_116();
                            }; break;

                        case 119:
                            {
                                pointerCommon.anlagen_vorgabe_119();
                            }; break;

                        default:
                            {
                                // The trace divides by ten and formats with two decimals, so an
                                // unknown plant number 14 is logged as 1.40, with the current
                                // culture's decimal separator.
                                System.Diagnostics.Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", pointerCommon.conf.anlagen_nummer_intern / 10.0));
                                break;
                            }
                    }
                }


                // Runs on every call, whether or not a preset was applied, so the derived CO and
                // PA tables always match the current plant.
                pointerCommon.SetzeAnlagenFunktionsweise();
                // communication daten von anlagentagen übernehmen.
                // konfigurations tabelle im objekt aktualisieren

                pointerCommon.setup_co_daten();
                pointerCommon.setup_pa_daten();

                // After this call the cursor stands at the start of a block of 166 items that is
                // copied forward below.
                pointerCommon.UpdateCommonData(ref clDataManager);

                // Each pass copies one item 166 places forward. Starting at position p:
                // ExtractString reads p+i and moves to p+i+1, the jump of 165 lands on p+i+166,
                // AddString writes there and moves on, and the jump back of -166 returns to p+i+1.
                // After 166 passes the cursor stands at p+166, the first copied item, which is
                // where UpdateConfData starts reading.
                for (int i = 0; i < 166; i++)
                {
                    string s = clDataManager.ExtractString();
                    clDataManager.MoveIterator(165);
                    clDataManager.AddString(s, 0, 0x2);
                    clDataManager.MoveIterator(-166);
                }                              
                // Reads the configuration from the freshly copied block, so the copy above must
                // happen first.
                pointerCommon.UpdateConfData(ref clDataManager);


                // Same copy pattern with 90 items: item q+i goes to q+i+90, and the cursor ends at
                // q+90 for UpdatePA1Data.
                for (int i = 0; i < 90; i++)
                {
                    string s = clDataManager.ExtractString();
                    clDataManager.MoveIterator(89);
                    clDataManager.AddString(s, 0, 0x2);
                    clDataManager.MoveIterator(-90);
                }

                // The PA and sensor blocks are consumed one after another from the cursor;
                // reordering these calls would shift every later block.
                pointerCommon.UpdatePA1Data(ref clDataManager);
                pointerCommon.UpdatePA2Data(ref clDataManager);
                pointerCommon.UpdatePA4Data(ref clDataManager);
                pointerCommon.UpdatePA5Data(ref clDataManager);
                pointerCommon.UpdateFuehlerData(ref clDataManager);


                // Replaces the database user level with the one stored in the item list before the
                // tree items are updated.
                pointerCommon.m_iUserLevel = clDataManager.ExtractInt();
                pointerCommon.UpdateTreeItems(ref clDataManager);

            }
            catch (Exception e)
            {
                // Any exception is only traced and the method still reports success, so a failure
                // halfway leaves the items partly updated without the caller noticing.
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


		public static void languageChangedEventHandler(Object sender,EventArgs e)
		{
			// The sender must be the database object; UpdateAfterUpload_200 subscribes this
			// handler to that database's languageChangedEvent, and the cast throws
			// InvalidCastException for any other sender.
			IBaseDatabase db=(IBaseDatabase)sender;
			CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(),db.language);
		}


        /// <summary>
        /// Erzeugt einen kompletten Speicherabbild und speichert ihn in dem Parameter ID 9999 der Datenbank.
        /// Bei parameterlosen Geräten kann dieser Parameter mit CustomParameterProvider.Add hinzugefügt werden.
        /// </summary>
        /// <param name="a_data">TreeItems der messageboxen.</param>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            // The items are turned into an image, RENVOTIXGetVerriegelungen is applied and the
            // result is imported back before compression, so both the items and the stored image
            // carry the result of that pass.
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);

            // Erzeuge Header für komplettes Abbild
            IXRIRIO.GalvaVio.AppDatenaustausch.CompleteAbbildHeader header = new IXRIRIO.GalvaVio.AppDatenaustausch.CompleteAbbildHeader();

            // Header fields come from parameters 2 and 3; the UInt16 casts keep only the low 16
            // bits, so a value of 70000 would be stored as 4464. The parameter table must contain
            // ids 2, 3 and 9999.
            header.type = 5573;
            header.fwVersion = (UInt16)((a_data[0].database.currentParameterTable.parameters[2] as ITreeItem).intValue);
            header.hwVersion = 0;
            header.serialLo = (UInt16)((a_data[0].database.currentParameterTable.parameters[3] as ITreeItem).intValue);
            header.serialHi = 0;

            (a_data[0].database.currentParameterTable.parameters[9999] as ITreeItem).Value = IXRIRIO.GalvaVio.AppDatenaustausch.GetCompressedStringForAbbild(objRegler.aDatentraegerabbild, header);
        }


        /// <summary>
        /// Runs after the host has loaded data and branches on the current action: TV4_ACTION_NEW
        /// prepares a cold-start image, Start wires events and seeds offline data, Read adopts and
        /// possibly converts the image file, ReadMemoryModule patches a few values, LoadFile runs
        /// in two steps, and every other action only repeats the RENVOTIXGetVerriegelungen pass.
        /// Except for the early returns, every path then regenerates parameter 9999 and does the
        /// one-time language setup.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo,
                                                                 IList<IDelayedOperation> a_delayedOperation)
        {
            // The modified state is captured before anything is written, so the check at the end
            // can clear any modified mark caused only by this method's own writes.
            bool modified = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isModified();

            if (!System.IO.Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                System.IO.Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }


            // Must run before any ReglerAbbildGenerieren or ReglerdatenImportieren call below. It
            // sits outside the try block, so a failure while loading the table reaches the caller
            // directly.
            if(m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            
            try
            {
                IXRIRIO.TV4Interfaces.IOperatingMode operatingMode;
                System.Diagnostics.Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<" + "\n"));
                // If the host provides no OperatingMode object the cast yields null, the next call
                // throws, and the exception is rethrown from the catch at the end.
                operatingMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IXRIRIO.TV4Interfaces.IOperatingMode;

                int iUserLevel = operatingMode.getUserLevel();
                IXRIRIO.TV4Interfaces.TTV4Action enAction = operatingMode.getAction();
                System.Diagnostics.Trace.WriteLine(string.Format("ccccc {0}", enAction));



                bool onlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode;



                // Reset
                if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.TV4_ACTION_NEW)
                {
                    // TV4_ACTION_NEW is not exclusive: after this block the action also fails the
                    // Start test, falls through to the last else branch and, in offline mode, runs
                    // the RENVOTIXGetVerriegelungen pass there as well.
                    m_dKonvertierungen = null;
                    IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objKaltstart = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_260.RENVOTIXReglerKaltstart(ref objKaltstart);
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(objKaltstart.aDatentraegerabbild);
                }

                // Download
                if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.Start)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).startLoadingFileEvent += TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).readParametersEvent += CMain.OnReadParams;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).writeParametersEvent += CMain.OnWriteParams;
                    // This block only checks whether a_data[0].communicationItem can be read; if
                    // that throws, for example because the list is empty, the method returns at
                    // once and skips the 9999 image, the language setup and the restore of the
                    // modified flag.
                    try
                    {
                        string strFileItem = a_data[0].communicationItem;
                    }
                    catch (System.Exception)
                    {
                        return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
                    }

                    // In offline mode a cold-start image is imported into the items, so a new
                    // document starts from the controller's own defaults, and the AA input list is
                    // refreshed from the same image.
                    if(!onlineMode)
                    {
                        IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerabbild = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_260.RENVOTIXReglerKaltstart(ref objReglerabbild);
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objReglerabbild, m_dbSPPTabelle);
                        objReglerabbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                        IBaseParameter pr_param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                        int iFz_Version = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2].intValue;
                        int iTarifumschaltung = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue;
                        int iFlowRate_Uber = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue;
                        int iFlowRate_Unter = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5].intValue;

                        // SetShadowAnlage receives parameter 9 together with the integer values of
                        // parameters 2, 8, 6 and 5, in that order.
                        Utility.SetShadowAnlage(pr_param, iFz_Version, iTarifumschaltung, iFlowRate_Uber, iFlowRate_Unter);

                    }

                }
                else
                {
                    #region Read
                    // The command flag is cleared before the image is processed, so one read
                    // command is handled once even if the action is reported again.
                    if ((enAction == IXRIRIO.TV4Interfaces.TTV4Action.Read || enAction == IXRIRIO.TV4Interfaces.TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                    {
                        CMain.m_readWholeDeviceCommand = false;
                        IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                        SpeicherabbildRegler stSpeicherabbild = DatenabbildVonDateiAuslesen();
                        // For firmware below 132 only the low byte of the 16-bit version word at
                        // offset 1578 is overwritten; the high byte keeps its value from the file.
                        if (stSpeicherabbild.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                        {
                            stSpeicherabbild.anSpeicherabbild[1578] = 131;
                        }

                        objRegler.aDatentraegerabbild = stSpeicherabbild.anSpeicherabbild;

                        // A failed read leaves anSpeicherabbild null; that case is handled by the
                        // else branch below, which replaces objRegler before the image is used.
                        if (stSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                        {
                            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objAltesRegler = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

                            // Images from a memory module are completed from the cold-start image,
                            // while a direct-connection image is used as read.
                            if (stSpeicherabbild.nAbbildTyp != TypDatenabbild.Direktverbindung)
                            {
                                // Abbild für 2.x, kleiner User-Level
                                IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objKaltstart = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIX_260.RENVOTIXReglerKaltstart(ref objKaltstart);

                                // Einträge auf 0 am Anfang belegen, Summe dieser Elemente weniger als 256
                                List<int> liNullElemente;

                                // These 21 offsets, all between 513 and 580, keep the values read
                                // from the module while the copy below fills the rest of the
                                // window.
                                liNullElemente = new List<int> {513, 514, 515, 517, 518, 519, 521,
                                    522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

                                // Covers offsets 512 to 749 (512 + 238 − 1); for example offset
                                // 520 takes the cold-start byte while offset 521, which is in the
                                // list, keeps the module byte.
                                for (int i = 0; i < 238; i++)
                                {
                                    int iOffset = 512;

                                    if (!liNullElemente.Contains(i + iOffset))
                                        objRegler.aDatentraegerabbild[i + iOffset] = objKaltstart.aDatentraegerabbild[i + iOffset];
                                }

                                // Only the small module type also takes the 152 bytes at offsets
                                // 2048 to 2199 from the cold-start image.
                                switch (stSpeicherabbild.nAbbildTyp)
                                {
                                    case TypDatenabbild.SpeichermodulKlein:
                                        {
                                            // 152 Bytes einkopieren
                                            Buffer.BlockCopy(objKaltstart.aDatentraegerabbild, 2048, objRegler.aDatentraegerabbild, 2048, 152);
                                        }; break;
                                }
                                // Rest einkopieren
                                Buffer.BlockCopy(objKaltstart.aDatentraegerabbild, 2200, objRegler.aDatentraegerabbild, 2200, 1896);

                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
                            }


                            // RENVOTIXVersionskonvertierung is applied through objAltesRegler;
                            // AbbilderVergleichen then compares objRegler's image with the result
                            // and records every byte that differs in m_dKonvertierungen.
                            objAltesRegler.aDatentraegerabbild = objRegler.aDatentraegerabbild;
                            RENVOTIX_260.RENVOTIXVersionskonvertierung(ref objAltesRegler);

                            // Returns false when at least one byte outside the excluded offsets
                            // changed, which means the conversion would alter the data.
                            if (!AbbilderVergleichen(objRegler.aDatentraegerabbild, objAltesRegler.aDatentraegerabbild))
                            {
                                ITreeItem FwVersionReal = a_data[0].database.currentParameterTable.parameters[2];
                                string strModulversion_Real = CMain.GetVersionString(int.Parse(FwVersionReal.defaultValue));
                                string FW_Convert_text1 = "";
                                string FW_Convert_text2 = "";
                                string FW_Convert_text3 = "";
                                string FW_Convert_text4 = "";

                                IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager objLangResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                                FW_Convert_text1 = objLangResourceManager.getString("strVersionConversionCompatible");
                                FW_Convert_text2 = objLangResourceManager.getString("strVersionConversionCompatibleDesc");
                                FW_Convert_text3 = objLangResourceManager.getString("strVersionConvertButton");
                                FW_Convert_text4 = objLangResourceManager.getString("strCancelButton");
                                
                                string strModulversion_Datei = CMain.GetVersionString(BitConverter.ToUInt16(objRegler.aDatentraegerabbild, 1578));
                                bool bVerriegelungenBerechnen = false;

                                // The question is asked only when the version word at offset 1578
                                // and the default of parameter 2 fall in different decades
                                // according to CMain.SameDecade. When they share a decade no
                                // dialog appears, bVerriegelungenBerechnen stays false and the
                                // converted image is not adopted on this path.
                                if (!CMain.SameDecade(BitConverter.ToUInt16(objRegler.aDatentraegerabbild, 1578), int.Parse(FwVersionReal.defaultValue)))
                                {
                                    bVerriegelungenBerechnen = true;
                                    // Button1 is the convert button; any other result, including
                                    // closing the dialog, declines. The placeholders
                                    // $DEVICEVERSION$ and $MODULVERSION$ are filled with the
                                    // version of the file and of parameter 2's default.
                                    if (CommonWPFControls.CMessageBox.Show(FW_Convert_text1, FW_Convert_text2.Replace("$DEVICEVERSION$", strModulversion_Datei).Replace("$MODULVERSION$", strModulversion_Real), a_applicationInfo.applicationTitle, 
                                        new string[] { FW_Convert_text3, FW_Convert_text4 }, IXRIRIO.CommonWPFControls.MessageBoxIcon.Question, IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button1, (string)null) != IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1)
                                    {
                                        bVerriegelungenBerechnen = false;
                                    }
                                }

                                if (bVerriegelungenBerechnen)
                                {
                                    // The converted image replaces the read one, goes through
                                    // RENVOTIXGetVerriegelungen and is imported. Setting the flag
                                    // to false makes the block at the end of this region skip its
                                    // own pass once and switch the flag back on.
                                    objRegler.aDatentraegerabbild = objAltesRegler.aDatentraegerabbild;
                                    RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
                                    RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
                                    m_bVerriegelungenBerechnen = false;
                                }
                            }                            
                        }
                        else
                        {
                            // An unreadable or stale file leaves no image to work with, so a fresh
                            // Reglerabbild is used, the user is told that no consistency check is
                            // possible, and later online conversions are declined.
                            objRegler = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

                            IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager objLangResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");

                            string FW_Convert_message1 = "";
                            string FW_Convert_title2 = objLangResourceManager.getString("strVersionConvertButton");
                            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref FW_Convert_message1);
                            CommonWPFControls.CMessageBox.Show(FW_Convert_message1, FW_Convert_title2, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK);
                            m_bConversionOnline = false;
                        }

                        // When no earlier step has already done so, the image is rebuilt from the
                        // current items, so the RENVOTIXGetVerriegelungen pass reflects what was
                        // just imported.
                        if (m_bVerriegelungenBerechnen)  //bei einem Standardlauf berechne ich immer die Verriegelungen bzw ich feuer das nicht ab 
                        {
                            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);
                            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
                        }
                        else
                            m_bVerriegelungenBerechnen = true;

                        // Every read ends by resetting parameters whose flag bit 0x1 is set.
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                    #endregion
                    #region Force Element Import
                    else if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.ReadMemoryModule)
                    {
                        // Each item is handled separately and its exceptions are swallowed, so one
                        // failing item does not stop the others.
                        foreach (ITreeItem item in a_data)
                        {
                            try
                            {
                                if (item is IBaseParameter)
                                {
                                    if (item.communicationItem == "178" || item.communicationItem == "181" || item.communicationItem == "184" ||
                                        item.communicationItem == "361" || item.communicationItem == "364" || item.communicationItem == "367")
                                    {
                                        // Only items whose communication item is one of the six
                                        // listed and whose value is exactly "0" are changed; any
                                        // other value is left alone.
                                        if (item.Value == "0")
                                            item.Value = "2";
                                    }
                                }

                            }
                            catch (System.Exception)
                            {

                            }
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                    #endregion
                    #region Prepare And Clear CGlobals
                    else if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.LoadFile)
                    {
                        // Prepare step of the pair: the marker is set to "10" so that the second
                        // step can tell whether the loaded file overwrote it.
                        if (!m_bEventVorLadenAbgeschlossen)
                        {
                            // im Prepare FileImport auf CGlobals::NeueVersion432 = false
                            m_bGeladeneDateiFormat422 = false;

                            // Only the first item named NEUEVERSION432INDIKATOR is changed.
                            foreach (ITreeItem item in a_data)
                            {
                                // testen, ob parameter im TPE-File aufgelistet sind
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    item.Value = "10"; //Label = 0x0A --> NeueVersion432=0; alte Version
                                    break;
                                }
                            }
                            m_bEventVorLadenAbgeschlossen = true;
                            // The next pass that checks the flag is skipped, because at this point
                            // it is not yet known whether the file has the new or the old format.
                            m_bVerriegelungenBerechnen = false;  //bei einem prepare musss ich herausfinden ob es neu oder alt ist.
                        }
                        else
                        {
                            // Second step: the phase flag is reset for the next pair, and the flag
                            // is switched back on so that the standard RENVOTIXGetVerriegelungen
                            // pass below runs unless a branch turns it off again.
                            m_bEventVorLadenAbgeschlossen = false;
                            m_bVerriegelungenBerechnen = true;

                            TrovisDllGemeinsameKlassen.ProcessedLoadedFile stLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();

                            // Ids of the parameters present in the loaded file; they decide below
                            // whether the file holds only a complete image and whether it
                            // contained parameter 8.
                            List<string> lsList = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(stLoadedFile);

                            // A file that holds only id 9999 carries a complete compressed image,
                            // which is unpacked into a new Reglerabbild instead of reading the
                            // individual parameters.
                            if (lsList[0] == "9999" && lsList.Count == 1)
                            {
                                if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                                {
                                    byte[] bAbbild = GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString((a_data[0].database.currentParameterTable.parameters[9999] as ITreeItem).Value);

                                    // Abbild für 2.x, kleiner User-Level
                                    IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerabbild = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                                    // The unpacked image must not be longer than the Reglerabbild
                                    // buffer, otherwise Buffer.BlockCopy throws ArgumentException.
                                    Buffer.BlockCopy(bAbbild, 0, objReglerabbild.aDatentraegerabbild, 0, bAbbild.Length);

                                    RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objReglerabbild);
                                    RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objReglerabbild, m_dbSPPTabelle);

                                    // The pass above already ran on this image, so the standard
                                    // pass further down is skipped.
                                    m_bVerriegelungenBerechnen = false;

                                    IBaseParameter pr_param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                                    int iFz_Version = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2].intValue;
                                    int iTarifumschaltung = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue;
                                    int iFlowRate_Uber = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue;
                                    int iFlowRate_Unter = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5].intValue;

                                    Utility.SetShadowAnlage(pr_param, iFz_Version, iTarifumschaltung, iFlowRate_Uber, iFlowRate_Unter);
                                }

                            }
                            else
                            {
                                // If the loaded file did not set the marker, it still holds the
                                // "10" from the prepare step, which marks an old-format file; the
                                // marker is then returned to its default in either case.
                                foreach (ITreeItem item in a_data)
                                {
                                    if (item.name == "NEUEVERSION432INDIKATOR")
                                    {
                                        if (item.Value == "10")
                                        {
                                            m_bGeladeneDateiFormat422 = true;
                                        }
                                        item.Value = item.defaultValue; // wieder auf default setzen
                                        break;
                                    }
                                }

                                // The old-format path rebuilds the image from the old parameter
                                // layout, using the older SPP table and parameter list shipped in
                                // the module directory.
                                if (m_bGeladeneDateiFormat422 == true)
                                {
                                    #region konvertierungsweg von 2.0 zu 100
                                    List<string> lHiddenIDsToResolve = new List<string>();
                                    int iItemIndex = 0;
                                    int iStateIndex = 0;

                                    // Spaltenindizes der Kopfzeile "StateEx" und "Item" bestimmen
                                    for (int j = 0; j < stLoadedFile.lilisParameterItems[0].Count; j++)
                                    {
                                        if (stLoadedFile.lilisParameterItems[0][j] == "StateEx")
                                            iStateIndex = j;
                                        else
                                            if (stLoadedFile.lilisParameterItems[0][j] == "Item")
                                        {   
                                            iItemIndex = j;
                                        }
                                    }

                                    // The header row is checked as well, but its StateEx cell
                                    // holds the text "StateEx" and never matches "edit".
                                    foreach (List<string> list in stLoadedFile.lilisParameterItems)
                                    {
                                        if (list[iStateIndex] == "edit")
                                        {
                                            lHiddenIDsToResolve.Add(list[iItemIndex]);
                                        }
                                    }


                                    IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerabbild = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);


                                    Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> stAltesSPPTabelle = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEntries = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                    List<string> lHiddenIDsMitMaster = new List<string>();
                                    Dictionary<string, List<int>> lMasterSlaveGruppen = new Dictionary<string, List<int>>();
                                    // Entries whose communication item contains '&' form groups
                                    // named by that text with every '&' removed; for example
                                    // "&123" and "123&" both join group "123". Each group lists
                                    // the indices of its members in liEntries in file order.
                                    for (int i = 0; i < liEntries.Count; i++)
                                    {
                                        if (liEntries[i].communicationItem.Contains('&'))
                                        {
                                            string strGuruppenname = liEntries[i].communicationItem.Replace("&", "");
                                            if (!lHiddenIDsMitMaster.Contains(strGuruppenname))
                                            {
                                                List<int> liIndex = new List<int>();
                                                liIndex.Add(i);
                                                lHiddenIDsMitMaster.Add(strGuruppenname);
                                                lMasterSlaveGruppen.Add(strGuruppenname, liIndex);

                                            }
                                            else
                                            {
                                                lMasterSlaveGruppen[strGuruppenname].Add(i);
                                            }
                                        }
                                    }


                                    foreach (KeyValuePair<string, List<int>> pair in lMasterSlaveGruppen)
                                    {
                                        // Groups named in either flag-variable list of
                                        // RENVOTIXAnbindung are left to that module and skipped
                                        // here.
                                        if (!RENVOTIXAnbindung_260.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(pair.Key) && !RENVOTIXAnbindung_260.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(pair.Key))
                                        {
                                            bool bIDinAIL = false;

                                            for (int j = 0; j < pair.Value.Count; j++)
                                            {
                                                if (lHiddenIDsToResolve.Contains(liEntries[pair.Value[j]].Id))
                                                {
                                                    bIDinAIL = true;
                                                    break;
                                                }
                                            }

                                            // If any member is still being edited, the group's
                                            // master value is not touched.
                                            if (!bIDinAIL)  // Wenn eines der Mitglieder der Gruppe noch angezeigt wird, das Flag extern nicht aktualisieren
                                            {
                                                bool bWerteKonsistent = true;

                                                // Comparing each member with the next is enough to
                                                // prove that all are equal; a group with one member
                                                // has nothing to compare and counts as consistent.
                                                for (int j = 0; j < pair.Value.Count - 1; j++)
                                                {
                                                    if ((a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEntries[pair.Value[j]].Id)] as ITreeItem).Value !=
                                                        (a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEntries[pair.Value[j + 1]].Id)] as ITreeItem).Value)
                                                    {
                                                        bWerteKonsistent = false;
                                                        break;
                                                    }
                                                }

                                                // Example: members holding "5", "5", "5" with master
                                                // "3" set the master to "5"; members "5" and "6"
                                                // leave it unchanged. The group name must parse as
                                                // an integer id, otherwise Int32.Parse throws
                                                // FormatException.
                                                if (bWerteKonsistent)
                                                {
                                                    if ((a_data[0].database.currentParameterTable.parameters[Int32.Parse(pair.Key)] as ITreeItem).Value !=
                                                        (a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEntries[pair.Value[0]].Id)] as ITreeItem).Value)
                                                    {
                                                        (a_data[0].database.currentParameterTable.parameters[Int32.Parse(pair.Key)] as ITreeItem).Value =
                                                        (a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEntries[pair.Value[0]].Id)] as ITreeItem).Value;
                                                    }
                                                }
                                            }
                                        }
                                    }


                                    // The image is built from the items through the old layout and
                                    // the old SPP table, but imported through the current
                                    // m_dbSPPTabelle, which moves the old data into the current
                                    // parameters.
                                    IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, liEntries, lHiddenIDsToResolve, objReglerabbild, stAltesSPPTabelle);
                                    RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objReglerabbild);
                                    RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objReglerabbild, m_dbSPPTabelle);

                                    m_bVerriegelungenBerechnen = false;
                                    #endregion
                                }
                            }

                            


                            // Standard load path: the loaded items are turned into an image, run
                            // through RENVOTIXGetVerriegelungen and imported back, and the AA
                            // input list is taken from that image.
                            if (m_bVerriegelungenBerechnen)  //bei einem Standardlauf berechne ich immer die Verriegelungen bzw ich feuer das nicht ab 
                            {
                                IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);
                                RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
                                objRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                                int iFz_Version;
                                int iTarifumschaltung;
                                int iFlowRate_Uber;
                                int iFlowRate_Unter;

                                // When the file did not contain parameter 8, TroFile item 6 holds
                                // both bytes: the low byte goes to parameter 6 and the high byte
                                // to parameter 8. For example 0x1234 gives 0x34 (52) and 0x12
                                // (18). The TroFile object is taken from the AppDomain slot
                                // "TroFile".
                                if (!lsList.Contains("8"))
                                {
                                    UInt16 iTarifumschaltung_comb = Convert.ToUInt16((AppDomain.CurrentDomain.GetData("TroFile") as IXRIRIO.TroFileManager.CTroFile).parameterData.getByTroItem("6").Value);
                                    UInt16 iFlowRate_Uber_new = (UInt16)(iTarifumschaltung_comb & (0x00FF << 0));
                                    UInt16 iFlowRate_Unter_new = (UInt16)(((iTarifumschaltung_comb) & (0xFF << 8)) >> 8);
                                    (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue = iFlowRate_Uber_new;
                                    (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue = iFlowRate_Unter_new;
                                    (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                                }
                                IBaseParameter pr_param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                                 iFz_Version = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2].intValue;
                                 iTarifumschaltung = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue;
                                 iFlowRate_Uber = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue;
 
                                 iFlowRate_Unter = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5].intValue;

                                (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[4].intValue = (iFz_Version >= 304) ? 1 : 0;

                                Utility.SetShadowAnlage(pr_param, iFz_Version, iTarifumschaltung, iFlowRate_Uber, iFlowRate_Unter);

                                IBaseParameter FlR_Above = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5];
                                IBaseParameter FlR_Below = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6];

                                // Parameters 5 and 6 are set equal: 5 takes 6's value when the
                                // file had no parameter 8 or when 5 holds "0" or "65535";
                                // otherwise 6 takes 5's value.
                                if (!lsList.Contains("8") || (FlR_Above.Value == "0" || FlR_Above.Value == "65535"))
                                    FlR_Above.Value = FlR_Below.Value;
                                else
                                    FlR_Below.Value = FlR_Above.Value;
                            }

                            SanityCheckGeraetAusgelesen(a_data);
                        }
                    }
                    #endregion
                    #region Other actions
                    else
                    {
                        // Returns before the 9999 image is regenerated, before the language setup
                        // and before the modified flag is restored.
                        if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.TV4_ACTION_AUTO_DEFAULT)
                        {
                            SanityCheckGeraetAusgelesen(a_data);
                            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
                        }
                        // In online mode nothing is recomputed here; offline, the pass runs unless
                        // the previous handler turned it off, in which case only the flag is
                        // switched back on.
                        if (!onlineMode)
                        {
                            if (m_bVerriegelungenBerechnen)
                            {
                                IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);
                                RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
                            }
                            else
                                m_bVerriegelungenBerechnen = true;
                        }
                    }
                    #endregion

                }
            
                // Every path that reaches this point stores the current state as the compressed
                // image in parameter 9999.
                ErzeugeKomplettesAbbildFuerID9999(a_data);
                // Runs while the global language code is empty: it stores the application info,
                // loads the language file and subscribes languageChangedEventHandler. A
                // subscription failure is shown to the user but does not stop the method.
                if (IXRIRIO.Trovis55xx.Globals.g_strLangCode == string.Empty)
				{
					IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
					CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(),a_applicationInfo.language);
					try
					{
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
					}catch(Exception e)
					{
									MessageBox.Show(e.Message+":\r\n"+
									e.StackTrace);

					}

				}


                // Nothing in this method sets the flag back to false.
                CGlobals.g_bUpdatingAfterUploading = true;
	
            }
            catch (Exception lexc)
            {
                // Exceptions reach the caller, so the restore of the modified flag below runs only
                // on success.
                throw lexc;
            }
            // The modified mark is cleared only if the document was unmodified on entry and is
            // marked now, so earlier user edits keep their mark.
            if (!modified)
            {
                if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isModified())
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).clearModified();
                }
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Parameter, die das Gerät nicht mehr liefert, werden auf ihren Defaultwert gesetzt.
        /// </summary>
        /// <param name="a_data">TreeItems der messageboxen.</param>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            // Resets every parameter item with bit 0x1 in its flags, whatever its current value;
            // items that are not parameters are skipped.
            foreach (ITreeItem item in a_data)
            {
                // Wert auf Default setzen, wenn das Gerät diesen nicht mehr liefert.
                if (item is IBaseParameter && (((int)(item as IBaseParameter).parameterFlags & 0x1) == 0x1))
                    item.Value = item.defaultValue;
            }
        }


        /// <summary>
        /// Asks the user to confirm the download and, on OK, rewrites the items the device expects:
        /// the CO function bytes as hex text, the M2 and flow-rate blocks copied to their download
        /// positions, three numbers with 'P' turned into ',', and a merged value. Cancel returns
        /// false and writes nothing.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data,
                                                                   IApplicationInfo a_applicationInfo,
                                                                   IList<IDelayedOperation> a_delayedOperation)
        {
            int icheckchoice;
            bool bCoil4;
            float[] fData = new float[128];

            string strMessageText = "";
            string strMessageTitle = a_applicationInfo.applicationTitle;
            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strMessageText);
            // Only OK counts as confirmation; Cancel or closing the box gives 1 and ends the
            // method with false.
            if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strMessageText, "", strMessageTitle,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OKCancel,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Question,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button2) == IXRIRIO.TV4Interfaces.ProviderMessageBoxResultEx.OK)
            {
                icheckchoice = 0;
            }
            else
            {
                icheckchoice = 1;
            }

            if (icheckchoice == 1)
            {
                return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
            }

            bCoil4 = true;
            CDataManager pointerData = new CDataManager(a_data);
            CObject5573_1_210 pointerCommon = new CObject5573_1_210();

            // allgemeine daten extrahieren.
            pointerCommon.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pointerCommon.ExtractCommonData(ref pointerData);



            // The CO tables must be recomputed before their bytes are read below.
            pointerCommon.setup_co_daten();


            int iLoop;
            string strTemp;

            byte[][] strText = Utility.CreateJaggedArray<byte[][]>(8, 3);

            // Order of the eight 3-byte rows in the hex text: CO1, CO2, CO4, CO5, CO6, CO7, CO8,
            // with CO3 last.
            int[] LookUpTable = new int []
            {
                CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5,CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3
            };


            for (int j = 0; j < 8; j++)              // Kopie erzeugt für die Kopfzeile.
            {
                Array.Copy(pointerCommon.conf.info[LookUpTable[j]], strText[j], 3);
            }

            strTemp = string.Empty;
            // The 24 bytes become 48 uppercase hex digits, row by row in table order; for example
            // a first row of 0x01, 0xA0, 0x00 starts the text with "01A000".
            for (iLoop = 0; iLoop < 24; iLoop++)
            {
                string strAsciiTemp;

                strAsciiTemp = string.Empty;

                strAsciiTemp = string.Format("{0:X2}", strText[iLoop / 3][iLoop % 3]);
                strTemp += strAsciiTemp;
            }


            // The hex text goes into the item three places before where ExtractCommonData left the
            // cursor, followed directly by the six-digit CO9 text.
            pointerData.MoveIterator(-3);
            pointerData.AddString(strTemp, 2, 0);

            strTemp = string.Empty;
            Array.Copy(pointerCommon.conf.info[CGlobals.CO9], strText[0], 3);


            for (iLoop = 0; iLoop < 3; iLoop++)
            {
                string strAsciiTemp;

                strAsciiTemp = string.Empty;
                strAsciiTemp = string.Format("{0:X2}", strText[0][iLoop]);
                strTemp += strAsciiTemp;
            }

            pointerData.AddString(strTemp, 2, 0);
            pointerData.MoveIterator(1);
            // After the CO9 text one item is skipped and the next is set to 1.
            pointerData.AddString(1, 2, 0);

            // WWmitMischer decides where the nine M2 values come from: 18 items ahead when it
            // returns true, otherwise 9.
            bCoil4 = pointerCommon.WWmitMischer();
            System.Diagnostics.Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCoil4.ToString());

            int iMoveIt = 0;
            if (bCoil4 == true)
            {
                pointerData.MoveIterator(18);
                iMoveIt = 18;
            }
            else
            {
                pointerData.MoveIterator(9);
                iMoveIt = 9;
            }

            // The nine values are read at cursor+offset and written back starting at the original
            // cursor, so with an offset of 18 items c+18 to c+26 land on c to c+8. The float cast
            // reduces each double to float precision.
            for (iLoop = 0; iLoop < 9; iLoop++)
            {
                fData[iLoop] = (float)pointerData.ExtractFloat();
            }
            pointerData.MoveIterator(-iMoveIt - 9);

            for (iLoop = 0; iLoop < 9; iLoop++)
            {
                pointerData.AddString((double)fData[iLoop], 2, 0);
            }
            // Moves from c+9, where the writes ended, to the base b of the flow-rate block at
            // c+27.
            pointerData.MoveIterator(18);
            bool bCO9Fb3, bCO9fb5, bCO9FB8, bCO6Fb11, bCO6Fb12;
            bCO9Fb3 = pointerCommon.GetInfo(CGlobals.CO5, 10);
            bCO9fb5 = pointerCommon.GetInfo(CGlobals.CO5, 11);
            bCO9FB8 = pointerCommon.GetInfo(CGlobals.CO5, 13);
            bCO6Fb11 = pointerCommon.GetInfo(CGlobals.CO6, 11);
            bCO6Fb12 = pointerCommon.GetInfo(CGlobals.CO6, 12);

            // First group source: b to b+3 when CO5 bit 10 is set, otherwise b+16 to b+19 when CO6
            // bit 12 is set. Each read moves the cursor back to b afterwards.
            if (bCO9Fb3)
            {
                for (int i = 0; i < 4; i++)
                {
                    fData[i] = (float)pointerData.ExtractFloat();
                }
                pointerData.MoveIterator(-4);

            }
            else
            {
                if (bCO6Fb12)
                {
                    pointerData.MoveIterator(16);
                    for (int i = 0; i < 4; i++)
                    {
                        fData[i] = (float)pointerData.ExtractFloat();
                    }
                    pointerData.MoveIterator(-20);
                }
            }
            // Second group source: b+4 to b+7 when CO5 bit 11 is set, and in that case also b+8 to
            // b+11 into the first group when CO5 bit 13 is set, replacing what was read above;
            // otherwise b+12 to b+15 when CO6 bit 11 is set.
            if (bCO9fb5)
            {
                pointerData.MoveIterator(4);
                for (int i = 0; i < 4; i++)
                {
                    fData[i + 4] = (float)pointerData.ExtractFloat();
                }
                pointerData.MoveIterator(-8);

                if (bCO9FB8)
                {
                    pointerData.MoveIterator(8);
                    for (int i = 0; i < 4; i++)
                    {
                        fData[i] = (float)pointerData.ExtractFloat();
                    }

                    pointerData.MoveIterator(-12);
                }
            }
            else
            {
                if (bCO6Fb11)
                {
                    pointerData.MoveIterator(12);
                    for (int i = 0; i < 4; i++)
                    {
                        fData[i + 4] = (float)pointerData.ExtractFloat();
                    }

                    pointerData.MoveIterator(-16);
                }
            }

            // Destinations: the first group goes to b+20 to b+23 and the second to b+24 to b+27.
            // For example, with only CO5 bit 10 set, the values at b to b+3 are copied to b+20 to
            // b+23.
            if (bCO9Fb3 || bCO6Fb12 || bCO9FB8)
            {
                pointerData.MoveIterator(20);
                for (int i = 0; i < 4; i++)
                {
                    pointerData.AddString((double)fData[i], 2, 0);
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, fData[i]));

                }
                pointerData.MoveIterator(-24);
            }
            if (bCO9fb5 || bCO6Fb11)
            {
                pointerData.MoveIterator(24);
                for (int i = 0; i < 4; i++)
                {
                    pointerData.AddString((double)fData[i + 4], 2, 0);
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, fData[i + 4]));
                }
                pointerData.MoveIterator(-28);
            }

            // From b+28 the three number strings are uppercased and every 'P' becomes a comma, so
            // "12p5" is stored as "12,5"; the jump of -1 makes each write replace the item just
            // read.
            pointerData.MoveIterator(28);
            for (iLoop = 0; iLoop < 3; iLoop++)         //3x PostEditNumber
            {
                strTemp = pointerData.ExtractString();
                strTemp = strTemp.ToUpper();
                strTemp = strTemp.Replace('P', ',');
                pointerData.MoveIterator(-1);
                pointerData.AddString(strTemp, 2, 0);
                System.Diagnostics.Trace.WriteLine(string.Format("PostEditNumber  {0}", strTemp));
            }

            int iMergeQmmax = pointerData.ExtractInt();
            pointerData.ExtractInt();

            // The byte cast keeps the low 8 bits in the default unchecked context, so 300 is
            // written back as 44 into the first of the two items just read.
            int iMergeComb = (byte)iMergeQmmax;

            pointerData.MoveIterator(-2);
            pointerData.AddString(iMergeComb, 2, 0);
           

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// The firmware number is read from item 0 and the date text from item 1; only a Read
        /// action updates parameter 4, using the same threshold of 304 as UpdateAfterUpload_200.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, 
                                                          IApplicationInfo a_applicationInfo, 
                                                          IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager data = new CDataManager(a_data);
            int iFwVersion = data.ExtractInt();
            string datum = data.ExtractString();

            IXRIRIO.TV4Interfaces.TTV4Action action = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IXRIRIO.TV4Interfaces.IOperatingMode).getAction();
            System.Diagnostics.Trace.WriteLine("PostReadVersion: action " + action.ToString());

            IBaseParameter pr_param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[4];

            if (action == IXRIRIO.TV4Interfaces.TTV4Action.Read)
            {
                pr_param.intValue = (iFwVersion >= 304) ? 1 : 0;
            }

            // Below firmware 300 the date item shows the firmware number instead, for example
            // "250".
            if (iFwVersion < 300)
                datum = iFwVersion.ToString();


            data.ExtractInt();
            data.ExtractInt();
            data.ExtractInt();


            // The three extra reads only move the cursor; the final write goes back to item 1, the
            // date item.
            data.InitIterator();
            data.MoveIterator(1);
            data.AddString(datum, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

     

        /// <summary>
        /// Variant of PostEditFBArray_210 that takes only the CO9 row from the hex text, and
        /// decides online mode from the application's remote-control state rather than from the
        /// item after the text.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo,
                                                                 IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] data = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] temp = new char[3];

            CDataManager pointerData = new CDataManager(a_data);
            CObject5573_1_210 pointerCommon = new CObject5573_1_210();

            // allgemeine daten extrahieren.
            pointerCommon.ExtractCommonData(ref pointerData);


            pointerData.InitIterator();
            // The hex text of the function bytes sits at item 334 and is read from an absolute
            // position, independent of what ExtractCommonData consumed.
            pointerData.MoveIterator(334);
            string strTemp;
            string strTemp3 = pointerData.ExtractString();
            bool isOnline = pointerData.ExtractInt() != 0;
            // The integer read above only moves the cursor; online mode is decided by the
            // remote-control object.
            isOnline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode;
            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strTemp3));


            int iMemSize = data.Length * data[0].Length;

            Utility.FillArray2<byte>(data, 0, 5, 3);

            // Two hex digits give one byte, filled row by row into three-byte rows; an odd last
            // digit is ignored. The 5 by 3 array holds 15 bytes, so more than 30 digits throw
            // IndexOutOfRangeException.
            int iLength = strTemp3.Length / 2;

            System.Diagnostics.Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", iLength));

            for (i = 0; i < iLength; i++)  
            {
                strTemp = strTemp3.Substring(i * 2, 2);
                data[i / 3][i % 3] = Convert.ToByte(strTemp, 16);
            }

            // Only row 0 is used, for example "0A1B2C" sets CO9 to 0x0A, 0x1B, 0x2C.
            Array.Copy(data[0], pointerCommon.conf.info[CGlobals.CO9], 3);

            // After the CO tables are recomputed, the items are rewritten from item 0 in this
            // order: CO1 F01 to F20, CO2 F01 to F17, CO4 F01 to F21, CO5 F00 to F23, CO6 F01 to
            // F12, CO7 and CO9 F01 to F22. The item list must follow the same order.
            pointerCommon.setup_co_daten();
            pointerData.InitIterator();

            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                // The lock is set before each write, so each function item is locked exactly when
                // GetState returns false for that function.
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO1, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }



            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO2, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }


            for (i = CGlobals.F01; i <= CGlobals.F21; i++)   //CO4 37
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO4, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; i++)   // CO5  Verbraucher
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO5, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; i++)  //CG Solar
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO6, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, pointerCommon.GetInfoInt(CGlobals.CO7, i)));
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO7, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO7, i), 2, 0);

            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)      //CO9
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, pointerCommon.GetInfoInt(CGlobals.CO9, i)));
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO9, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO9, i), 2, 0);

            }


            // Five items after the CO9 block are skipped before the sensor data is written.
            pointerData.MoveIterator(5);
            pointerCommon.UpdateFuehlerData(ref pointerData);


            // The configuration data is written back only in online mode.
            if (isOnline)  //onlinemodus und files ignorieren die config data
            {
                pointerCommon.UpdateConfData(ref pointerData);
            }

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }




        /// <summary>
        /// Reads the eight CO rows from the hex text at item 334 and writes every function item
        /// back with its value and lock state. Online mode here is taken from the integer item
        /// directly after the text.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] data = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] temp = new char[3];

            CDataManager pointerData = new CDataManager(a_data);
            CObject5573_1_210 pointerCommon = new CObject5573_1_210();

            // allgemeine daten extrahieren.
            pointerCommon.ExtractCommonData(ref pointerData);


            pointerData.InitIterator();
            pointerData.MoveIterator(334);
            string strTemp;
            string strTemp3 = pointerData.ExtractString();
            bool isOnline = pointerData.ExtractInt() != 0;
            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strTemp3));


            int iMemSize = data.Length * data[0].Length;

            Utility.FillArray2<byte>(data, 0, 8, 3);

            // Two digits per byte, three bytes per row; the 8 by 3 array holds 24 bytes, so up to
            // 48 digits fit. Digits 6 to 11, for example, form row 1, which goes to CO2.
            int iLength = strTemp3.Length / 2;
           
            System.Diagnostics.Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", iLength));

            for (i = 0; i < iLength; i++)
            {
                strTemp = strTemp3.Substring(i * 2, 2);
                data[i / 3][i % 3] = Convert.ToByte(strTemp, 16);
            }

            int[] LookUpTable = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6,
                                            CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            
            // Rows follow the same order as in CheckBeforeDownload_190, with CO3 last, so the text
            // produced there is read back here unchanged.
            for (i = 0; i < 8; i++)
            {
                Array.Copy(data[i], pointerCommon.conf.info[LookUpTable[i]], 3);
            }

            pointerCommon.setup_co_daten();
            pointerData.InitIterator();

            // The items are written from item 0 in the same order and with the same lock rule as
            // in PostEditFBArrayEx_210.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO1, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO2, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; i++)   //CO4 37
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO4, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; i++)   // CO5  Verbraucher
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO5, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; i++)  //CG Solar
            {
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO6, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)      
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, pointerCommon.GetInfoInt(CGlobals.CO7, i)));
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO7, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)      //CO9
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, pointerCommon.GetInfoInt(CGlobals.CO9, i)));
                pointerData.EnableLock(!pointerCommon.GetState(CGlobals.CO9, i));
                pointerData.AddString(pointerCommon.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }


            pointerData.MoveIterator(5);
            pointerCommon.UpdateFuehlerData(ref pointerData);


            if (isOnline)  //onlinemodus und files ignorieren die config data
            {
                pointerCommon.UpdateConfData(ref pointerData);
            }

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }




        /// <summary>
        /// Item 0 holds the choice and item 1 the input flags, which are written back to item 1 and
        /// also stored in the global special flags.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, 
                                                          IApplicationInfo a_applicationInfo, 
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pointerData = new CDataManager(a_data);
            pointerData.InitIterator();
            int iChoice = pointerData.ExtractInt();
            int iInputs = pointerData.ExtractInt();


            // With choice 0, bit 5 (value 32) is cleared when it is set and the flags stay
            // unchanged otherwise; for example 0x25 becomes 0x05. Any other choice is ORed in as a
            // value, not as a bit number, so choice 4 turns 0x01 into 0x05.
            if (iChoice == 0)
            {
                if ((iInputs & 32) == 0)
                {
                    iInputs = iInputs | iChoice;
                }
                else
                {
                    iInputs = iInputs & ~32;
                }
            }
            else
            {
                iInputs = iInputs | iChoice;
            }

            string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iChoice, iInputs);

            pointerData.MoveIterator(-1);
            pointerData.AddString(iInputs, 2, 0);

            CGlobals.g_intSonderFlags_200 = iInputs;


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, 
                                                               IApplicationInfo a_applicationInfo, 
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            // 0     Alarmgeber RM1 1=aus  0=ein
            // 1     Alarmgeber RM2 1=aus
            // 2     Alarmgeber RM3 1=aus
            // 3     Alarmgeber RM4 1=aus
            // 4     Störmeldungsrelais 1=aus
            // 5     Sammelalarmrelais 0=aus
            // 15        Alarmgeber RM5 1=aus
            // 6     Pumpenausgang Qmax 1=aus
            // 7     Pumpenausgang t 1=aus
            // 8     Überschr. Leistungsgrenzwert 1=aus
            // 9     kombinierter Überschr. LGW + TAF 1=aus
            // 10        Überschr. TAF 1=aus
            // 11        Bivalenzrelais 1=aus

            // Alarmgeber + Sammelalarm Relais
            int[] anConvertList = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager pointerData = new CDataManager(a_data);
            pointerData.InitIterator();

            int value = pointerData.ExtractInt();
            string s2;
            s2 = string.Format("{0:X2}", value);
            // The flag word in item 0 is split into seven items, with item 4 skipped: items 1 to 3
            // receive bits 8, 14 and 9, and items 5 to 7 receive bits 8, 12 and 13. For example
            // 0x3100 gives 1, 0, 0, then 1, 1, 1.
            pointerData.AddString((((value & (1 << anConvertList[9])) != 0) ? 1 : 0), 2, 0);          //Alarmrealis Qmax
            pointerData.AddString((((value & (1 << anConvertList[16])) != 0) ? 1 : 0), 2, 0);          //alarmgeber
            pointerData.AddString((((value & (1 << anConvertList[10])) != 0) ? 1 : 0), 2, 0);          //Schlammspuelpumpe
            pointerData.MoveIterator(1);
            pointerData.AddString((((value & (1 << anConvertList[9])) != 0) ? 1 : 0), 2, 0);            // Alarm s Relais
            pointerData.AddString((((value & (1 << 12))) != 0 ? 1 : 0), 2, 0);        //störmelde relais
            pointerData.AddString((((value & (1 << 13))) != 0 ? 1 : 0), 2, 0);        //sammelalarm relais


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Shows a combo dialog for one choice and, from version 200 on, a second dialog for one
        /// bit of a bit field when the first choice is 0. Item layout: 0 choice, 1 skipped, 2 text,
        /// 3 bit number, 4 bit field, 5 skipped, 6 special flags 2, followed by key/value pairs for
        /// the dialogs.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, 
                                                                    IApplicationInfo a_applicationInfo, 
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pData = new CDataManager(a_data);
            pData.InitIterator();
            string strTemp = string.Format("{0}", pData.GetCount());
            IXRIRIO.Trovis55xxGUIs.CComboEditDlg pEditDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();

            string sChoice = pData.ExtractString();
            pData.ExtractString();
            // The decision uses the version number of the current version table, not a value from
            // the items.
            string strCompareValue = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strText = pData.ExtractString();
            int iBitNr = pData.ExtractInt();
            int iBitField = pData.ExtractInt();
            pData.ExtractInt();
            strTemp = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = pData.ExtractInt();
            strTemp = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int iLoop = 0;
            string key;
            // Before version 200, four more items are skipped and the two pairs come from items 11
            // to 14; from version 200 on, the first dialog takes its pairs from items 7 to 10.
            if (int.Parse(strCompareValue) < 200)
            {
                pData.MoveIterator(4);
                iLoop = 4;
                bool bFound = false;
                // The counter drops by 2 per pair, so four means two pairs. A duplicate key is
                // ignored here, while the branch from version 200 on shows its ArgumentException
                // in a message box.
                while (iLoop != 0)
                {
                    key = pData.ExtractString();
                    string value = pData.ExtractString();
                    try
                    {
                        pEditDlg.m_dataMap.Add(key, value);
                        if (string.Compare(value, sChoice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException)
                    {

                    }
                    iLoop -= 2;
                }

                if (!bFound)
                {
                    int iChoice = int.Parse(sChoice);
                }
                pEditDlg.m_strChoice = string.Format("{0}", sChoice);
                pEditDlg.m_strText = string.Format("{0}", strText);

                pEditDlg.ShowDialog();
                if (pEditDlg.DialogResult == true)
                {
                    sChoice = string.Format("{0}", pEditDlg.m_strChoice);;
                }
            }
            else
            {// max9999 parts
                iLoop = 4;
                bool bFound = false;
                while (iLoop != 0)
                {
                    key = pData.ExtractString();
                    string value = pData.ExtractString();
                    try
                    {
                        pEditDlg.m_dataMap.Add(key, value);
                        if (string.Compare(value, sChoice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException ae)
                    {
                        MessageBox.Show(ae.Message + ": " + ae.StackTrace);
                    }
                    iLoop -= 2;
                }


                pEditDlg.m_strChoice = string.Format("{0}", sChoice);
                pEditDlg.m_strText = string.Format("{0}", strText);
                pEditDlg.ShowDialog();

                if (pEditDlg.DialogResult == true)
                {
                    sChoice = string.Format("{0}", pEditDlg.m_strChoice);
                    // A non-zero choice clears bit 0 of special flags 2; a choice of 0 sets it and
                    // opens the second dialog. The choice must be numeric, otherwise int.Parse
                    // throws.
                    if (int.Parse(sChoice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~(1 << 0);   //set the the dependet elemnet
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= (1 << 0);
                        // The second dialog starts on the current state of bit iBitNr, for example
                        // "1" for bit 3 of 0x08; its pairs come from items 11 to 14.
                        string sTemp = string.Format("{0}", (((iBitField & (1 << iBitNr)) != 0) ? 1 : 0));
                        string.Format("{0}  {1:X4}", sTemp, iBitField);
                        iLoop = 4;
                        bFound = false;
                        pEditDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
                        pEditDlg.m_dataMap.Clear();
                        while (iLoop != 0)
                        {
                            key = pData.ExtractString();
                            string value = pData.ExtractString();
                            try
                            {
                                pEditDlg.m_dataMap.Add(key, value);
                                if (string.Compare(value, sTemp) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (ArgumentException ae)
                            {
                                MessageBox.Show(ae.Message + ": " + ae.StackTrace);
                            }
                            iLoop -= 2;
                        }
                        pEditDlg.m_strChoice = string.Format("{0}", sTemp);
                        pEditDlg.m_strText = string.Format("{0}", strText);
                        pEditDlg.ShowDialog();
                        if (pEditDlg.DialogResult == true)
                        {
                            sTemp = string.Format("{0}", pEditDlg.m_strChoice);
                            string.Format("user choice={0}", sTemp);
                            // Choosing "0" clears the bit and any other value sets it, for example
                            // 0x08 becomes 0x00; the field is written back to item 4.
                            if (int.Parse(sTemp) == 0)
                            {
                                iBitField = iBitField & ~(1 << iBitNr);    //set the bit corresponding to the element in olecd code
                            }
                            else
                            {
                                iBitField = iBitField | (1 << iBitNr);
                            }
                            pData.InitIterator();
                            pData.MoveIterator(4);
                            pData.AddString(iBitField, 2, 0);
                        }
                    }
                }
            }
           
            //close the choice of selecting sonnderFlages

            pData.InitIterator();
            // The choice goes back to item 0 and special flags 2 to item 6, since the cursor
            // stands at 1 after the first write and the jump adds 5.
            pData.AddString(sChoice, 2, 0);   // and Update the Data Structures
            pData.MoveIterator(5);
            pData.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            strTemp = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Converts the stored value in item 0 to the key the user sees, by searching two key/value
        /// pairs for a matching value; without a match the stored value is returned unchanged.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            string strValueToConvert = clDataManager.ExtractString();
            clDataManager.ExtractString();
            string strCompareValue = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string.Format("Value To Convert({0}", strValueToConvert);
            int iLoop = clDataManager.GetCount();
            // The pairs start at item 3 from version 200 on and at item 7 before that, since the
            // cursor is at 2 after the two reads and the jumps add 1 and then 4.
            clDataManager.MoveIterator(1);
            if (int.Parse(strCompareValue) < 200)
            {
                clDataManager.MoveIterator(4);
                iLoop = 4;
            }
            else
            {   // convert up to ExtensionId 9999
                iLoop = 4;
            }
            string sKey = "";
            string sValue = "";
            bool bFound = false;
            while (iLoop != 0)
            {
                sKey = clDataManager.ExtractString();
                sValue = clDataManager.ExtractString();
                if (sValue.CompareTo(strValueToConvert) == 0)
                {
                    bFound = true;
                    break;
                }

                iLoop -= 2;
            }

            if (bFound == true)
            {
                string.Format("Value({0})   {1} --> {2}", strValueToConvert, sKey, sValue);
                strValueToConvert = sKey;
            }
            return new IXRIRIO.CoreObjects.TConvertInResult { iconIndex = -1, Value = strValueToConvert };

        }
        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed: it searches the same two pairs at the
        /// same positions, matches the key and returns its value, or returns the input unchanged.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            string strValueToConvert = clDataManager.ExtractString();
            clDataManager.ExtractString();
            string strCompareValue = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string.Format("Value To Convert({0}", strValueToConvert);
            int iLoop = clDataManager.GetCount();
            clDataManager.MoveIterator(1);
            if (int.Parse(strCompareValue) < 200)
            {
                clDataManager.MoveIterator(4);
                iLoop = 4;
            }
            else
            {   // convert up to ExtensionId 9999
                iLoop = 4;
            }
            string sKey = "";
            string sValue = "";
            bool bFound = false;
            while (iLoop != 0)
            {
                sKey = clDataManager.ExtractString();
                sValue = clDataManager.ExtractString();
                if (sKey.CompareTo(strValueToConvert) == 0)
                {
                    bFound = true;
                    break;
                }
                iLoop -= 2;
            }

            string.Format(" Reverse Value({0})  {1} --> {2}", strValueToConvert, sKey, sValue);
            if (bFound == true)
            {
                strValueToConvert = sValue;
            }

            return strValueToConvert;
        }


        /// <summary>
        /// Items after the common data: the choice and then the input flags, which are rewritten
        /// after the common data has been updated.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, 
                                                             IApplicationInfo a_applicationInfo, 
                                                             IList<IDelayedOperation> a_delayedOperation)
        {


            CDataManager pointerData = new CDataManager(a_data);
            CObject5573_1_210 pointerCommon = new CObject5573_1_210();
            pointerCommon.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pointerCommon.ExtractCommonData(ref pointerData);

            int iChoice = pointerData.ExtractInt();
            int iInputs = pointerData.ExtractInt();

            // A non-zero choice clears bit 1 when it is set and leaves the flags unchanged
            // otherwise, for example 0x03 becomes 0x01; choice 0 sets bit 1, for example 0x00
            // becomes 0x02.
            if (iChoice != 0)
            {
                if ((iInputs & (1 << 1)) == 0)
                {
                    iInputs = iInputs | 0;        //set the dependentbit
                }
                else
                {
                    iInputs = iInputs & ~(1 << 1);        //unset the depended = 0 default value
                }
            }
            else
            {
                iInputs = iInputs | (1 << 1);
            }

            CGlobals.g_intSonderFlags_200 = iInputs;
            // The global special flags are updated first, since setup_co_daten and
            // UpdateCommonData run afterwards and the flags are then written one item further on.
            pointerCommon.setup_co_daten();
            pointerCommon.UpdateCommonData(ref pointerData);
            pointerData.MoveIterator(1);
            pointerData.AddString(iInputs, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;


        }

        /// <summary>
        /// Keeps one bit of a special-flag word in step with a choice. Item layout: 0 ignored
        /// value, 1 choice, 2 bit mirror, 3 bit number, 4 flag word, 5 skipped, 6 count of
        /// following items, and from item 7 the items that receive the value.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, 
                                                                    IApplicationInfo a_applicationInfo, 
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {


            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            float fValue = (float)clDataManager.ExtractFloat();

            // Item 0 is read only to move the cursor; the threshold of 200 is checked against the
            // database version number.
            fValue = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int iValue = clDataManager.ExtractInt();

            // From version 200 on, a choice of 0 ends the handler without writing anything.
            if (iValue == 0 && fValue >= 200)
            {
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }

            clDataManager.MoveIterator(1);

            int iSonderflagBitNr = clDataManager.ExtractInt();

            int iSonderflagPara = clDataManager.ExtractInt();

            clDataManager.ExtractInt();

            int iSecondChoice = clDataManager.ExtractInt();

            // From version 200 on the value comes from the bit itself, so the flag word stays as
            // it was; for example bit 2 of 0x01 gives 0. Below version 200 the choice drives the
            // bit: choice 1 with bit 2 turns 0x01 into 0x05.
            if (fValue >= 200)
            {
                iValue = ((iSonderflagPara & (1 << iSonderflagBitNr)) != 0) ? 1 : 0;
            }


            if (iSecondChoice != 0)
            {
                string.Format("PostEditSchleichMengBegr {0} value {1}",
                                     a_data.Count(),
                                     iValue);

                // The value is copied into the iSecondChoice items that follow item 6.
                for (int i = 0; i < iSecondChoice; i++)
                {
                    clDataManager.AddString(iValue, 2, 0);
                }
            }

            if (iValue == 0)
            {
                iSonderflagPara = iSonderflagPara & ~(1 << iSonderflagBitNr);
            }
            else
            {
                iSonderflagPara = iSonderflagPara | (1 << iSonderflagBitNr);
            }

            // The bit's state goes to item 2 and the flag word to item 4.
            clDataManager.InitIterator();
            clDataManager.MoveIterator(2);
            clDataManager.AddString((((iSonderflagPara & (1 << iSonderflagBitNr)) != 0) ? 1 : 0), 2, 0);
            clDataManager.MoveIterator(1);
            clDataManager.AddString(iSonderflagPara, 2, 0);
            clDataManager.MoveIterator(2);

            string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iSonderflagPara, iValue);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }
        /// <summary>
        /// Item 0 holds the status flags and item 1 the operation. For user levels 1 and 3, bit 0
        /// of the status is set; other levels leave the status as it is and never clear that bit.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, 
                                                                       IApplicationInfo a_applicationInfo, 
                                                                       IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            int iStatus = clDataManager.ExtractInt();
            int iOperation = clDataManager.ExtractInt();
            int iUserLevel = a_applicationInfo.getDatabase().userLevel;
            // Holds 32 when bit 5 of the status is set and 0 otherwise; it is written to item 2,
            // where the cursor stands after the two reads.
            int iExtKurzOrPaOrAppPossible = ((iStatus & (1 << 5))) != 0 ? (short)(1 << 5) : (short)0;

            switch (iUserLevel)                            //by userlevel != Customer
            {
                case 1:
                case 3:
                    {
                        CGlobals.g_intExtKurzAdap_200 = (short)1;           //AdaptationFRRG end
                    }; break;


                default:
                    {
                        CGlobals.g_intExtKurzAdap_200 = (short)0;           //AdaptationFRRG end
                    }; break;

            }//switch

            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                iStatus = iStatus | CGlobals.g_intExtKurzAdap_200;
            }

            clDataManager.AddString(iExtKurzOrPaOrAppPossible, 2, 0);
            clDataManager.InitIterator();
            // For example user level 3 with status 0x20 writes 32 to item 2 and 0x21 to item 0.
            clDataManager.AddString(iStatus, 2, 0);        // write (Special) (FunktionsFlagsF) Flags back into database 

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }



        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, 
                                                                           IApplicationInfo a_applicationInfo, 
                                                                           IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            CGlobals.g_intTarifUmSchaltung_200 = clDataManager.ExtractInt();

            // Tariff codes 129 and 130 are written back as 128, and 1 and 2 as 0; any other value
            // stays as it is and is only stored in the global.
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                clDataManager.MoveIterator(-1);
                clDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                clDataManager.MoveIterator(-1);
                clDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, 
                                                                     IApplicationInfo a_applicationInfo, 
                                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            // Only reads the first item; nothing is written back.
            string str = clDataManager.ExtractString();


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


        


        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, 
                                                                         IApplicationInfo a_applicationInfo, 
                                                                         IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            CGlobals.g_intSonderFlags2_200 = clDataManager.ExtractInt();
            // Item 1 receives bit 0 of the flag word in item 0, for example 1 for 0x05.
            clDataManager.AddString(CGlobals.g_intSonderFlags2_200 & (1 << 0), 2, 0);


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }

        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, 
                                                                      IApplicationInfo a_applicationInfo, 
                                                                      IList<IDelayedOperation> a_delayedOperation)
        {


            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            CGlobals.g_intStartZeit_200 = clDataManager.ExtractInt();
            CGlobals.g_intStopZeit_200 = clDataManager.ExtractInt();

            // The lock flag is true when start and stop time differ and false when they are equal;
            // no item is written after it in this handler.
            clDataManager.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, 
                                                                 IApplicationInfo a_applicationInfo, 
                                                                 IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            int iLimitChoice = clDataManager.ExtractInt();
            double dValue = clDataManager.ExtractFloat();  //float   
            // A non-zero choice stores the limit as the flow limit, 0 stores it as the power
            // limit; the int cast truncates toward zero, so 12.9 gives 12.
            if (iLimitChoice != 0)
            {
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dValue;
            }
            else
            {
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dValue;
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;    
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the same item layout, except that
        /// the threshold of 200 comes from item 0 and item 5 holds a tariff value that is written
        /// back unchanged after the flag word.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, 
                                                                    IApplicationInfo a_applicationInfo, 
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            float fValue = (float)clDataManager.ExtractFloat();
            int iValue = clDataManager.ExtractInt();

            // Unlike the edit handler, a non-zero choice ends this one from version 200 on, so the
            // bit is taken from the flag word only when the choice is 0.
            if (iValue != 0 && fValue >= 200)
            {
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }

            clDataManager.MoveIterator(1);

            int iSonderflagBitNr = clDataManager.ExtractInt();

            int iSonderflagPara = clDataManager.ExtractInt();

            int iTarifWMZ = clDataManager.ExtractInt();

            int iSecondChoice = clDataManager.ExtractInt();

            if (fValue >= 200)
            {
                iValue = ((iSonderflagPara & (1 << iSonderflagBitNr)) != 0) ? 1 : 0;
            }
            
            if (iSecondChoice != 0)
            {
                string.Format("PostEditSchleichMengBegr {0} value {1}",
                                     a_data.Count(),
                                     iValue);

                for (int i = 0; i < iSecondChoice; i++)
                {
                    clDataManager.AddString(iValue, 2, 0);
                }
            }
            if (iValue == 0)
            {
                iSonderflagPara = iSonderflagPara & ~(1 << iSonderflagBitNr);
            }
            else
            {
                iSonderflagPara = iSonderflagPara | (1 << iSonderflagBitNr);
            }

            clDataManager.InitIterator();

            clDataManager.MoveIterator(2);
            clDataManager.AddString((((iSonderflagPara & (1 << iSonderflagBitNr)) != 0) ? 1 : 0), 2, 0);
            clDataManager.MoveIterator(1);
            clDataManager.AddString(iSonderflagPara, 2, 0);
            // Rewrites item 5 with the tariff value, since the cursor stands there after the write
            // to item 4.
            clDataManager.AddString(iTarifWMZ, 2, 0);

            string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iSonderflagPara, iValue);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, 
                                                                       IApplicationInfo a_applicationInfo, 
                                                                       IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {

                System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager clDataManager = new CDataManager(a_data);


                CObject5573_1_210 pointerCommon = new CObject5573_1_210();

                // allgemeine daten extrahieren.
                pointerCommon.ExtractCommonData(ref clDataManager);
                // The CO tables are recomputed and the common data written back before the model
                // and meter items that follow are read.
                pointerCommon.setup_co_daten();
                pointerCommon.UpdateCommonData(ref clDataManager);

                int iModell = clDataManager.ExtractInt();
                int iWmz = clDataManager.ExtractInt();


                // Only the low four bits are kept, for example 0x23 becomes 3, and written back
                // into the same item.
                iWmz &= 0x000F;

                clDataManager.MoveIterator(-1);
                clDataManager.AddString(iWmz, 0, 0x4004);


                // The item stays unlocked only for model 2 with value 1 and CO6 F10 set; every
                // other combination locks it.
                clDataManager.EnableLock(!(iModell == 2
                                                        && iWmz == 1
                                                        && (pointerCommon.GetInfo(CGlobals.CO6, CGlobals.F10)
                                               )

                                             )
                                           );
           
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                MessageBox.Show("PostEditWMZ1ReadingMode_190: " + e.Message);
                return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
            }
        }

        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, 
                                                                          IApplicationInfo a_applicationInfo, 
                                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager clDataManager = new CDataManager(a_data);

                clDataManager.InitIterator();
                // Item 0 holds the flag, item 1 the model and item 2 the tariff code.
                bool bExtC1Flag6 = clDataManager.ExtractInt() != 0;
                int iModell = clDataManager.ExtractInt();
                int iTarifWMZ = clDataManager.ExtractInt();

                CGlobals.g_intTarifUmSchaltung_200 = iTarifWMZ;


                // With the flag set, the tariff code becomes the low byte of the model ORed with
                // its own low byte, for example model 2 and tariff 0x80 give 0x82. The global
                // keeps the unmerged code.
                if (bExtC1Flag6)
                {
                    iTarifWMZ = (byte)iModell | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    clDataManager.MoveIterator(-1);
                    clDataManager.AddString(iTarifWMZ, 2, 0);

                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 128;
                    clDataManager.MoveIterator(-1);
                    clDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0;
                    clDataManager.MoveIterator(-1);
                    clDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + e.Message);
                return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
            }

        }


        /// <summary>
        /// Fills the download positions of the flow-rate values from the eight-value source block,
        /// in the opposite direction to the copy in CheckBeforeDownload_190, and updates the power
        /// and flow limits.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, 
                                                                IApplicationInfo a_applicationInfo, 
                                                                IList<IDelayedOperation> a_delayedOperation)
        {


            bool bExtC5Flag10 = false;
            bool bExtC5Flag11 = false;
            bool bExtC5Flag13 = false;
            bool bExtC6Flag11 = false;
            bool bExtC6Flag12 = false;


            bool bDownLoadInProgress = false;
            CDataManager clDataManager = new CDataManager(a_data);
            CObject5573_1_210 pointerCommon = new CObject5573_1_210();

            pointerCommon.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;


            // allgemeine daten extrahieren.
            pointerCommon.ExtractCommonData(ref clDataManager);
            pointerCommon.setup_co_daten();

            bExtC5Flag10 = pointerCommon.GetInfo(CGlobals.CO5, 10);
            bExtC5Flag11 = pointerCommon.GetInfo(CGlobals.CO5, 11);
            bExtC5Flag13 = pointerCommon.GetInfo(CGlobals.CO5, 13);
            bExtC6Flag11 = pointerCommon.GetInfo(CGlobals.CO6, 11);
            bExtC6Flag12 = pointerCommon.GetInfo(CGlobals.CO6, 12);

            int x_out = clDataManager.ExtractInt();   //DO NOT DELETE ME THERE IS A MOVE ITERATOR!!!


            // damit ist choice abgezogen.
            bool bOnlineModus = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode;
            // The base b of the flow block is the item after this flag, since ExtractCommonData
            // and the two reads have moved the cursor there.
            bDownLoadInProgress = clDataManager.ExtractInt() != 0;
            // The copy runs in online mode or when no download is in progress; an offline download
            // leaves the items unchanged and only writes the trace below.
            if (bOnlineModus || (bDownLoadInProgress == false))
            {
                clDataManager.MoveIterator(20);
                double[] fTempArray = new double[8];

                for (int i = 0; i < 8; i++)
                {
                    // The source values are taken from b+20 to b+27 and pass through float, so
                    // they keep only float precision.
                    fTempArray[i] = (float)clDataManager.ExtractFloat();
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, fTempArray[i]));
                }
                // Element 1 becomes the power limit and element 5 the flow limit, both truncated
                // toward zero.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fTempArray[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fTempArray[5];

                clDataManager.MoveIterator(-28);

                // The cursor is back at b. CO5 bit 10 writes elements 0 to 3 to b to b+3; CO5 bit
                // 11 writes 4 to 7 to b+4 to b+7, and with CO5 bit 13 also 0 to 3 to b+8 to b+11;
                // otherwise CO6 bit 11 writes 4 to 7 to b+12 to b+15.
                if (bExtC5Flag10)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        clDataManager.AddString(fTempArray[i], 2, 0);
                    }
                    clDataManager.MoveIterator(-4);
                }
                if (bExtC5Flag11)
                {
                    clDataManager.MoveIterator(4);
                    for (int i = 0; i < 4; i++)
                    {
                        clDataManager.AddString(fTempArray[i + 4], 2, 0);
                    }
                    clDataManager.MoveIterator(-8);
                    if (bExtC5Flag13)
                    {
                        clDataManager.MoveIterator(8);
                        for (int i = 0; i < 4; i++)
                        {
                            clDataManager.AddString(fTempArray[i], 2, 0);
                        }
                        clDataManager.MoveIterator(-12);
                    }
                }
                else if (bExtC6Flag11)
                {
                    clDataManager.MoveIterator(12);
                    for (int i = 0; i < 4; i++)
                    {
                        clDataManager.AddString(fTempArray[i + 4], 2, 0);
                    }
                    clDataManager.MoveIterator(-16);

                }
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

            }


            System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bExtC5Flag10, bExtC5Flag11, bExtC6Flag11, bExtC6Flag12, bDownLoadInProgress));
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }


        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, 
                                                                     IApplicationInfo a_applicationInfo, 
                                                                     IList<IDelayedOperation> a_delayedOperation)
        {

            try
            {
                System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager clDataManager = new CDataManager(a_data);


                CObject5573_1_210 pointerCommon = new CObject5573_1_210();

                // allgemeine daten extrahieren.
                pointerCommon.ExtractCommonData(ref clDataManager);
                pointerCommon.setup_co_daten();
                pointerCommon.UpdateCommonData(ref clDataManager);




                int iModell = clDataManager.ExtractInt();
                int iScriptWmz = clDataManager.ExtractInt();
                // A model outside 2 to 5 is replaced by the value of the second item, which is
                // also written to item 142 by absolute position.
                if ((iModell < 2 || iModell > 5))
                {

                    clDataManager.InitIterator();
                    clDataManager.MoveIterator(142);
                    clDataManager.AddString(iScriptWmz, 2, 1);

                    iModell = iScriptWmz;

                }


                // The tariff value is read from item 145, an absolute position.
                clDataManager.InitIterator();
                clDataManager.MoveIterator(143);
                clDataManager.MoveIterator(2);
                int iTarifUmschaltung = clDataManager.ExtractInt();



                // The item stays unlocked only for model 2 with tariff 1 and CO6 F10 set.
                clDataManager.EnableLock(!((iModell == 2)
                                              && (iTarifUmschaltung == 1)
                                              && (pointerCommon.GetInfo(CGlobals.CO6, CGlobals.F10))
                                    )
                                         );
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                MessageBox.Show("PostEditWMZ1ModelCode_190: " + e.Message);
                return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
            }
        }


        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, 
                                                               IApplicationInfo a_applicationInfo, 
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCoil4;
            int iMoveIt;

            float[] fData = new float[9];
            CDataManager clDataManager = new CDataManager(a_data);
            CObject5573_1_210 pointerCommon = new CObject5573_1_210();
            pointerCommon.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;


            pointerCommon.ExtractCommonData(ref clDataManager);
            pointerCommon.setup_co_daten();

            pointerCommon.GetInfo(CGlobals.CO9, CGlobals.F08);

            bCoil4 = pointerCommon.WWmitMischer();
            bool bOnlineModus = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode;

            bool bDownLoadInProgress = clDataManager.ExtractInt() != 0;

            System.Diagnostics.Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCoil4.ToString());

            iMoveIt = 0;
            // During a download the nine M2 values are taken from base+18 (with WWmitMischer true)
            // or base+9 and written to base, as in CheckBeforeDownload_190.
            if (bDownLoadInProgress)
            {
                if (bCoil4 == true)
                {
                    clDataManager.MoveIterator(18);
                    iMoveIt = 18;
                }
                else
                {
                    clDataManager.MoveIterator(9);
                    iMoveIt = 9;
                }
                
                for (int i = 0; i < 9; i++)
                {
                    fData[i] = (float)clDataManager.ExtractFloat();
                }
                clDataManager.MoveIterator(-iMoveIt - 9);

                for (int i = 0; i < 9; i++)
                {
                    clDataManager.AddString((double)fData[i], 2, 0);
                }
            }
            else
            {
                // Otherwise the direction is reversed: the nine values at base are read and
                // written to base+18 when WWmitMischer is true, or to base+9 when it is false,
                // because the cursor stands at base+9 after the read.
                for (int i = 0; i < 9; i++)
                {
                    fData[i] = (float)clDataManager.ExtractFloat();
                }

                if (bCoil4)
                {
                    clDataManager.MoveIterator(9);
                }
                else
                {
                    clDataManager.MoveIterator(0);
                }
                for (int i = 0; i < 9; i++)
                {
                    clDataManager.AddString((double)fData[i], 2, 0);
                }
            }            
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, 
                                                              IApplicationInfo a_applicationInfo, 
                                                              IList<IDelayedOperation> a_delayedOperation)
        {
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


        /// <summary>
        /// Offers only the priority combinations the current plant allows. The keys of
        /// ChoiceElements are bit masks: 1 RK1, 2 RK2, 4 RK3, 8 TWW, and sums of these name the
        /// combinations.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, 
                                                           IApplicationInfo a_applicationInfo, 
                                                           IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<string, string> ChoiceElements = new Dictionary<string, string>{
                {"1", "RK1"}, {"2", "RK2"}, {"3", "RK1 + RK2"},
                {"4", "RK3"}, {"5", "RK1 + RK3"}, {"6", "RK2 + RK3"}, {"7", "RK1 + RK2 + RK3"},
                {"8", "TWW"}, {"9", "RK1 + TWW"}, {"10","RK2 + TWW"}, {"11","RK1 + RK2 + TWW"},
                {"12", "RK3 + TWW"}, {"13", "RK1 + RK3 + TWW"}, {"14", "RK2 + RK3 + TWW"}, {"15", "RK1 + RK2 + RK3 + TWW"}
            };


            CDataManager pData = new CDataManager(a_data);
            pData.InitIterator();
            string sChoice = pData.ExtractString();          //read the content in format string


            int AnlagenID = 0;

            // The mask of allowed circuits comes from RENVOTIXRangeVorrangRegelkreisBestimmen
            // applied to an image built from the items, so m_dbSPPTabelle must already be loaded.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);

            RENVOTIX_260.RENVOTIXRangeVorrangRegelkreisBestimmen(ref objRegler, ref AnlagenID);

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg pEditDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();

            // Every non-zero subset of the mask is offered, for example mask 5 offers 1 "RK1", 4
            // "RK3" and 5 "RK1 + RK3". A mask with bits above the low four finds no entry in
            // ChoiceElements and throws KeyNotFoundException.
            for (int i = 0; i <= AnlagenID; i++)
            {
                if (((i & AnlagenID) > 0) && ((i & ~AnlagenID) == 0))
                {
                    pEditDlg.m_dataMap.Add(ChoiceElements[i.ToString()], i.ToString());
                }
            }

            pEditDlg.m_strChoice = string.Format("{0}", sChoice);
            pEditDlg.m_strText = string.Format("{0}", a_data[0].name);
            pEditDlg.ShowDialog();

            if (pEditDlg.DialogResult == true)
            {
                sChoice = string.Format("{0}", pEditDlg.m_strChoice);
            }

            // The choice goes back into item 0, the item just read.
            pData.MoveIterator(-1);
            pData.AddString(sChoice, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Converts the stored number in item 0 to its label by searching the key/value pairs after
        /// item 1 for a matching value; without a match the label becomes "Rk1". The icon index is
        /// taken from item 1, so at least two items are needed.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            CDataManager clDataManager = new CDataManager(a_data);
            IXRIRIO.CoreObjects.TConvertInResult retValue = new IXRIRIO.CoreObjects.TConvertInResult();
            retValue.iconIndex = a_data[1].iconIndex;
            try
            {
                clDataManager.InitIterator();

                //----------------------------------------------------------------------------------
                //      strValue[Description, 1st tuple-value, no. of elements in displaylist, strValueToConvert]
                //----------------------------------------------------------------------------------
                string strValueToConvert = clDataManager.ExtractString();
                string strValue = clDataManager.ExtractString();
                string message = strValueToConvert + ", " + strValue;

                int iLoop = clDataManager.GetCount();
                message = message + iLoop.ToString() + ", ";

                // The counter starts at the item count minus 2 and the loop reads pairs while two
                // or more items remain; for example eight items give three pairs.
                iLoop -= 2;
                string sKey, sValue; sKey = sValue = string.Empty;
                bool bFound = false;
                while (iLoop >= 2)
                {
                    sKey = clDataManager.ExtractString();
                    sValue = clDataManager.ExtractString();
                    message = message + "(" + sKey + ", " + sValue + "), ";
                    if (string.Compare(sValue, strValueToConvert) == 0)
                    {
                        bFound = true;
                        break;
                    }

                    iLoop -= 2;

                }


                if (bFound == true)
                {
                    retValue.Value = sKey;
                }
                else
                {
                    retValue.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (System.Exception lexc)
            {
                // An exception is shown to the user and the result is returned with its Value
                // unset.
                MessageBox.Show(lexc.Message + " " + lexc.StackTrace);
            }
            return retValue;
        }

        /// <summary>
        /// Reverse of ConvertVorrangToProcessed: it matches the label against the keys and returns
        /// the paired value, or the input unchanged.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            string strValueToConvert = clDataManager.ExtractString();
            int iLoop = clDataManager.GetCount();
            // The loop stops only on a match or when the counter reaches exactly zero, so the item
            // count minus one must be even; five items, for example, give two pairs.
            iLoop -- ;
            string sKey, sValue;
            sKey = sValue = string.Empty;
            bool bFound = false;
            while (iLoop != 0)
            {
                sKey = clDataManager.ExtractString();
                sValue = clDataManager.ExtractString();
                if (string.Compare(sKey, strValueToConvert) == 0)
                {
                    bFound = true;
                    break;
                }

                iLoop -= 2;
            }

            if (bFound == true)
            {
                strValueToConvert = sValue;
            }

            return strValueToConvert;
        }

        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, 
                                                           IApplicationInfo a_applicationInfo, 
                                                           IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager pData = new CDataManager(a_data);
            pData.InitIterator();
            // Copies the integer in item 0 into item 1, where the cursor stands after the read.
            int iChoice = pData.ExtractInt();
            pData.AddString(iChoice, 2, 0);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


        /// <summary>
        /// Handles a change of a function block. The changed parameter arrives as item 0 and is
        /// removed from the caller's list for good. Its position after STARTREGLERABBILD tells how
        /// many FBPARAMETERANFANG markers precede it in its directory and which function number the
        /// directory has; RENVOTIX_260.QCAFBAendern is then applied to an image of the remaining
        /// items.
        /// </summary>
        public static CSimpleActionResult FB_Aendern( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation )
        {
            int iFunktionsNummer = 0;
            int iIndex = 0;
            int iIdx = 0;
            int iAnzahlFB = 0;


            ITreeItem item_tmp = a_data[0];
            // Later index arithmetic relies on this removal; the caller's list is one item shorter
            // afterwards.
            a_data.RemoveAt(0);

            IBaseParameter pr_param = item_tmp as IBaseParameter;

            while (a_data[iIdx++].name != "STARTREGLERABBILD") ;
            // The empty loop leaves iIdx one place past the STARTREGLERABBILD marker; the marker
            // must exist, otherwise the index runs past the end and throws.
            iIndex = iIdx;
            for (; iIndex < a_data.Count; iIndex++)
            {
                // Directory entries are skipped by their runtime type name. Other items that are
                // not parameters give null from the "as" cast, and the resulting exception is
                // swallowed so the search continues.
                if (!a_data[iIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (pr_param.id == (a_data[iIndex] as IBaseParameter).id)
                        {
                            break;
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }

            if (iIndex == a_data.Count) // Parameter nicht gefunden
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

            // Walks back to the nearest directory entry and counts the FBPARAMETERANFANG markers
            // on the way. For the items Dir, "7", FBPARAMETERANFANG, p1, FBPARAMETERANFANG, p2
            // with p2 as the target, the count is 2 and the function number is 7.
            while (true)
            {
                iIndex--;

                if (a_data[iIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) // while string fängt mit Verzeichnis an, los!
                    break;

                if (a_data[iIndex].name == "FBPARAMETERANFANG")
                    iAnzahlFB++;   
            }

            // The item after the directory entry carries the function number as its name; a name
            // that is not a number makes Convert.ToInt32 throw.
            iFunktionsNummer = System.Convert.ToInt32(a_data[iIndex + 1].name);

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);
            RENVOTIX_260.QCAFBAendern(ref objRegler, iFunktionsNummer, iAnzahlFB);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
            // RENVOTIXGetVerriegelungen is not called here, and the next handler that checks the
            // flag skips its own pass.
            m_bVerriegelungenBerechnen = false;
            objRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }


        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            
            // The cold-start image is filled from the items before RENVOTIXAnlageAendern runs on
            // it and the result is imported back.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerabbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_260.RENVOTIXReglerKaltstart(ref objReglerabbild);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objReglerabbild, m_dbSPPTabelle);

            RENVOTIX_260.RENVOTIXAnlageAendern(ref objReglerabbild);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objReglerabbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;            
            objReglerabbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }
        /// <summary>
        /// Handles a change of one parameter inside a function block. It finds the parameter's
        /// place in its block, the number of blocks before that one and the function number, then
        /// copies the new value into an image and applies RENVOTIX_260.QCAFBParameterAendern.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iFunktionsNummer = 0;
            int iIndex = 0;
            int iIdx = 0;

            int iAnzahlFB = 0;
            int iAnzahlParameter = 0;

            ITreeItem item_tmp = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(item_tmp); // Element ans Ende verschieben, da es sonst schon bei der ersten FB-ANFANG abbricht

            IBaseParameter pr_param = item_tmp as IBaseParameter;


            // The tree nodes of the changed parameter are looked up; each must be a
            // CTV4ParameterTreeNode for the check below.
            IList<IBaseTreeNode> treeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(pr_param);


            // Test ob diese Version in 1.x noch existiert (anwählbar in der Treeview-Liste)
            if (treeNodes.Count == 1 && (treeNodes[0] as IXRIRIO.TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true; // dann nicht unnötigerweise konvertieren
            }


            while (a_data[iIdx++].name != "STARTREGLERABBILD") ;
            iIndex = iIdx;
            for (; iIndex < a_data.Count; iIndex++)
            {
                if (!a_data[iIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (pr_param.id == (a_data[iIndex] as IBaseParameter).id)
                        {
                            break;
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }

            }
            // Counts the items between the parameter and the FBPARAMETERANFANG marker that opens
            // its block. For the items FBPARAMETERANFANG, a, b, target the count is 2; a target
            // directly after the marker gives 0.
            while (a_data[iIndex - iAnzahlParameter - 1].name != "FBPARAMETERANFANG") // Speicherort-Eintrag
            {
                iAnzahlParameter++;
            }


            // More than 20 items in front of the parameter is taken as a failed search, and the
            // handler returns without changes.
            if (iAnzahlParameter > 20) // Zu viele Parameter => Fehler => abbrechen
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

            // Moves to the item just before the marker of the parameter's own block, so the walk
            // back counts only the blocks before it. For Dir, "7", FBPARAMETERANFANG, x,
            // FBPARAMETERANFANG, a, target it gives one block and function 7.
            iIndex = iIndex - iAnzahlParameter - 2;

            while (true)
            {
                iIndex--;

                if (a_data[iIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) // while string fängt mit Verzeichnis an, los!
                    break;

                if (a_data[iIndex].name == "FBPARAMETERANFANG")
                    iAnzahlFB++;

            }



            iFunktionsNummer = System.Convert.ToInt32(a_data[iIndex + 1].name); // Die Funktionsnummer bekommt man hingegen ein Element hinter dem Verzeichniseintrag

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerabbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objReglerabbild, m_dbSPPTabelle);
            // The image is first built from all items, then the changed item, now at the end of
            // the list, is copied in by itself.
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(item_tmp, objReglerabbild, m_dbSPPTabelle);

            RENVOTIX_260.QCAFBParameterAendern(ref objReglerabbild, iFunktionsNummer, iAnzahlFB, iAnzahlParameter);

            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objReglerabbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            objReglerabbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);


            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }



        /// <summary>
        /// Applies one edited parameter. It builds an image from the other items, copies the edited
        /// value in, runs RENVOTIXGetVerriegelungen, imports the result back, and finally clamps
        /// the affected parameters to their limits. Like FB_Aendern, it removes the first item from
        /// the caller's list.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            ITreeItem item_Parameter = a_data[0];
            string strValue = a_data[0].Value;
            a_data.RemoveAt(0);

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerabbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objReglerabbild, m_dbSPPTabelle);


            // The value captured at the start is assigned again before the single parameter is
            // copied into the image.
            item_Parameter.Value = strValue;
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(item_Parameter, objReglerabbild, m_dbSPPTabelle);

            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objReglerabbild);

            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objReglerabbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;      //wichtig: im online modus verriegelungen nicht neu berechnen, da sofortiger updateprozess


            // The items checked are parameters with bit 0x4004 in their flags and without bit 0x8.
            IEnumerable<ITreeItem> allParameters = a_data
                .Where<ITreeItem>(item => (item is IBaseParameter)
                    && (((int)item.parameterFlags & 0x4004) != 0)
                    && (((int)item.parameterFlags & 0x8) == 0));

            foreach (ITreeItem item in allParameters)
            {
                bool bLimitTest = false;

                // Values above the maximum are set to the maximum and values below the minimum to
                // the minimum, for example 95 with a maximum of 90 becomes 90; each clamp is
                // traced.
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    bLimitTest = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    bLimitTest = true;
                }

                if (bLimitTest)
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
            }

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Returns the default of the parameter in item 0, which must be an IBaseParameter. The
        /// first call fills m_dDefaults from a cold-start image; later calls only look values up.
        /// An empty default, an unknown id and any exception all give "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            try
            {
                int iItemId = ((IBaseParameter)a_data[0]).id;

                // The cache is assigned before it is filled, so an exception during filling leaves
                // it partly filled and it is not rebuilt on later calls.
                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string> { };

                    if (m_dbSPPTabelle == null)
                        SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

                    RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objKaltstart = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_260.RENVOTIXReglerKaltstart(ref objKaltstart);
                    IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, objKaltstart, m_dbSPPTabelle, m_dDefaults);

                    // A corrected default from m_dFixDefaults is added only for ids that
                    // DefaultWerteAuslesen did not fill and only for items in this first list; an
                    // id already in the cache keeps its cold-start value.
                    for (int i = 1; i < a_data.Count(); i++)
                    {
                        if (a_data[i] is IBaseParameter)
                        {
                            int id = (a_data[i] as IBaseParameter).id;
                            string strValue = m_dDefaults.ContainsKey(id) ? m_dDefaults[id] : null;

                            if (m_dFixDefaults.ContainsKey(id))
                            {
                                strValue = m_dFixDefaults[id];
                            }

                            if (strValue != null && !m_dDefaults.ContainsKey(id))
                                m_dDefaults.Add(id, strValue);
                        }
                    }
                }

                if (m_dDefaults.ContainsKey(iItemId))
                {
                    string strValue = m_dDefaults[iItemId];
                    // An empty stored default is reported as "0".
                    return strValue == "" ? "0" : strValue;
                }
                else
                    return "0";
            }
            catch (System.Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// In online mode, at most once per 60 seconds, reads up to three parameters from the
        /// device directly. In every mode it then loads the image file, applies a version
        /// conversion when needed and permitted, and reruns the RENVOTIXGetVerriegelungen pass on
        /// the items.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode)
            {
                // Nur vor dem Lesen der Geräte-Daten, da sonst bei der direkten Konvertierung diese Außerkraftsetzung wieder rückgängig gemacht wird
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60) //den Auslesevorgang in TV4 minimieren, der beim schnellen Umschalten zu lange dauert
                {
                    IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter communication = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter;

                    IXRIRIO.BaseInterfacesAndTypes.IClientDeviceCommunication deviceCommunication = communication.getClientDeviceCommunication();
                    List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter> lItems = new List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter>();
                    List<ITreeItem> lKTSppItems = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> lCommunicationItems = new Dictionary<string, ITreeItem>();

                    // The first item for each communication item is read. Later items with the
                    // same communication item only receive the value read for the first one, and
                    // the loop stops once three items are queued.
                    foreach (ITreeItem item in a_data)
                    {
                        if ((item is IBaseParameter) && item.communicationItem != null)
                        {
                            ITreeItem dummy;

                            if (!lCommunicationItems.TryGetValue(item.communicationItem, out dummy))
                                lCommunicationItems.Add(item.communicationItem, item);
                            else
                            {
                                lKTSppItems.Add(item); // möglicherweise soll der Wert nur einmal gesetzt werden (z. B. setzAnlage)
                                continue;
                            }

                            IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter item2 = new IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter() { id = item.communicationItem, data = "0" };
                            try
                            {
                                lItems.Add(item2);
                            }
                            catch (Exception)
                            {

                            }
                            // The break comes after the third item is queued, so later items are
                            // never read and never collected as duplicates.
                            if (lItems.Count > 2)
                                break;
                        }
                    }


                    try
                    {
                        bool asyncReadingStarted = false;
                        // The group is read asynchronously and its state is polled every 100 ms
                        // until the progress value reaches 100.
                        deviceCommunication.readGroupAsync("PreReadOnlineGroup", lItems);
                        byte b = 0;
                        IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum error;
                        while (b < 100)
                        {
                            deviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out error, out b);
                            System.Threading.Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + b.ToString());
                            asyncReadingStarted = true;
                        }

                        if (asyncReadingStarted)
                        {
                            // The values are copied only after the group has been cleared; each
                            // duplicate item receives the value and getProcessed is called on it.
                            deviceCommunication.clearGroup("PreReadOnlineGroup");

                            foreach (IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter item in lItems)
                            {
                                ITreeItem readItem;
                                if (lCommunicationItems.TryGetValue(item.id, out readItem))
                                {
                                    readItem.Value = item.data;
                                    foreach (ITreeItem kTsppItem in lKTSppItems.Where(item2 => item2.communicationItem == readItem.communicationItem))
                                    {
                                        kTsppItem.Value = readItem.Value;
                                        (kTsppItem as IBaseParameter).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }

                    (communication as IDisposable).Dispose();

                    // The time is recorded even when the read failed, so the next read happens
                    // only after the 60-second wait.
                    m_dtLetztesAuslesen = System.DateTime.Now;
                }
            }

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            CConfiguration_260.SpeicherabbildRegler stSpeicherabbild = DatenabbildVonDateiAuslesen();
            objRegler.aDatentraegerabbild = stSpeicherabbild.anSpeicherabbild;

            if (stSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objReglerConvertVDummy = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                objReglerConvertVDummy.aDatentraegerabbild = objRegler.aDatentraegerabbild;
                RENVOTIX_260.RENVOTIXVersionskonvertierung(ref objReglerConvertVDummy);

                // Unlike UpdateAfterUpload_200, the user is asked at most once per session; when
                // both versions share a decade no dialog appears and the stored answer, initially
                // true, decides whether the conversion is applied.
                if (!AbbilderVergleichen(objRegler.aDatentraegerabbild, objReglerConvertVDummy.aDatentraegerabbild))
                {
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem FwVersionReal = a_data[0].database.currentParameterTable.parameters[2];
                        string strModulversion_Real = CMain.GetVersionString(int.Parse(FwVersionReal.defaultValue));
                        string FW_Convert_text1 = "";
                        string FW_Convert_text2 = "";
                        string FW_Convert_text3 = "";
                        string FW_Convert_text4 = "";

                        IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager objLangResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                        FW_Convert_text1 = objLangResourceManager.getString("strVersionConversionCompatible");
                        FW_Convert_text2 = objLangResourceManager.getString("strVersionConversionCompatibleDesc");
                        FW_Convert_text3 = objLangResourceManager.getString("strVersionConvertButton");
                        FW_Convert_text4 = objLangResourceManager.getString("strCancelButton");

                        string strModulversion_Datei = CMain.GetVersionString(BitConverter.ToUInt16(objRegler.aDatentraegerabbild, 1578));
                        if (!CMain.SameDecade(BitConverter.ToUInt16(objRegler.aDatentraegerabbild, 1578), int.Parse(FwVersionReal.defaultValue)))
                        {
                            if (CommonWPFControls.CMessageBox.Show(FW_Convert_text1, FW_Convert_text2.Replace("$DEVICEVERSION$", strModulversion_Datei).Replace("$MODULVERSION$", strModulversion_Real), a_applicationInfo.applicationTitle,
                                new string[] { FW_Convert_text3, FW_Convert_text4 }, IXRIRIO.CommonWPFControls.MessageBoxIcon.Question, IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button1, (string)null) != IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1)
                            {
                                m_bConversionOnline = false;
                            }
                            else
                            {
                                m_bConversionOnline = true;
                            }
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }

                    // An accepted conversion replaces the image, runs through
                    // RENVOTIXGetVerriegelungen and is imported into the items before the final
                    // pass below.
                    if (m_bConversionOnline)
                    {
                        objRegler.aDatentraegerabbild = objReglerConvertVDummy.aDatentraegerabbild;
                        RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                objRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

                IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager objLangResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                string FW_Convert_message1 = "";
                string FW_Convert_title2 = objLangResourceManager.getString("strVersionConvertButton");
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref FW_Convert_message1);
                CommonWPFControls.CMessageBox.Show(FW_Convert_message1, FW_Convert_title2, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // The final pass always rebuilds the image from the items, so it reflects any
            // conversion imported above.
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, objRegler, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref objRegler);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, objRegler, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode)
            {
                // Only items without flag bit 0x8 are reset in online mode.
                if (((int)a_data[0].parameterFlags & 0x8) == 0) // Offline-Filter sind READ_ONLY
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Offline editor for a log-value selection. The item layout is 0 choice, 1 default, 2
        /// ident, 3 online id, 4 text, then key/value pairs. In online mode the method returns at
        /// once without a dialog.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Parameter ids above 2360 are treated as bCoil, which turns off the +40000 mapping
            // below.
            bool bCoil = (a_data[0] as IXRIRIO.CoreObjects.IBaseParameter).id > 2360;

            CDataManager clDataManager = new CDataManager(a_data);
            IXRIRIO.Trovis55xxGUIs.CLogParamDlg Dlg = new IXRIRIO.Trovis55xxGUIs.CLogParamDlg();
            Dlg.m_bCoil = bCoil;

            clDataManager.InitIterator();
            string sChoice = clDataManager.ExtractString();          //read the content in format string
            clDataManager.ExtractString();                    // Standardwert - kein Interesse
            clDataManager.ExtractInt();                       // Ident wird nicht weiter benötigt
            bool bOnlineModus = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode;
            clDataManager.ExtractInt();                       // 1 = ID für Online-Download
            string strText = clDataManager.ExtractString();

            if (bOnlineModus)
            {
                return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
            }

            // The pairs start at item 5; the loop ends only when the counter reaches exactly zero,
            // so the item count minus five must be even, for example nine items give two pairs.
            int iLoop = clDataManager.GetCount();
            iLoop -= 5;
            string sKey, sValue;
            bool bFound = false;
            while (iLoop != 0)
            {
                sKey = clDataManager.ExtractString();
                sValue = clDataManager.ExtractString();
                try
                {
                    // A repeated key replaces the earlier one, so the last pair with that key
                    // wins.
                    if (Dlg.m_dataMap.ContainsKey(sKey))
                        Dlg.m_dataMap.Remove(sKey);
                    Dlg.m_dataMap.Add(sKey, sValue);

                    if (string.Compare(sValue, sChoice) == 0)
                    {
                        bFound = true;
                    }
                }
                catch (ArgumentException)
                {

                }
                iLoop -= 2;
            }

            // A stored number that is no key value and lies between 1 and 9999 is shifted by 40000
            // when bCoil is false, for example 123 becomes 40123. The choice must be numeric,
            // otherwise Convert.ToInt32 throws.
            if (!bFound)
            {
                int iOldId = Convert.ToInt32(sChoice);

                if (iOldId > 0 && iOldId < 10000 && !bCoil) // kommen vor allem in 6-V3-Anlagen vor (z. B. bei QAA=1)
                {
                    iOldId += 40000;
                    sChoice = string.Format("{0}", iOldId);
                }
            }

            Dlg.m_strChoice = string.Format("{0}", sChoice); // Pass the x.xx or xx value to the dialog box
            Dlg.m_strText = string.Format("{0}", strText);

            Dlg.ShowDialog();
            if (Dlg.DialogResult == true)
            {
                sChoice = string.Format("{0}", Dlg.m_strChoice);
            }

            clDataManager.InitIterator();
            clDataManager.AddString(sChoice, 2, 0);
            return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Converts the stored value in item 0 to a label by matching key/value pairs; without a
        /// match the number is returned, shifted by 40000 under the same rule as in
        /// EditLogValue_200. The bCoil test and the icon index use item 1.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bCoil = (a_data[1] as IXRIRIO.CoreObjects.IBaseParameter).id > 2360;

            CDataManager clDataManager = new CDataManager(a_data);
            IXRIRIO.CoreObjects.TConvertInResult retValue = new IXRIRIO.CoreObjects.TConvertInResult { iconIndex = a_data[1].iconIndex };
            try
            {
                clDataManager.InitIterator();

                //      strValue[Description, 1st tuple-value, no. of elements in displaylist, strValueToConvert]

                string strValueToConvert = clDataManager.ExtractString();
                clDataManager.GetItem();
                string message = strValueToConvert + ", ";


                int iLoop = clDataManager.GetCount();
                message = message + iLoop.ToString() + ", ";

                // The counter starts at the item count minus 2 and pairs are read while two or
                // more items remain.
                iLoop -= 2;
                string sKey, sValue; sKey = sValue = string.Empty;
                bool bFound = false;
                while (iLoop >= 2)
                {
                    sKey = clDataManager.ExtractString();
                    sValue = clDataManager.ExtractString();
                    message = message + "(" + sKey + ", " + sValue + "), ";
                    if (string.Compare(sValue, strValueToConvert) == 0)
                    {
                        bFound = true;
                        break;
                    }

                    iLoop -= 2;

                }


                if (bFound == true)
                {
                    retValue.Value = sKey;
                }
                else
                {
                    int iOldId = Convert.ToInt32(strValueToConvert);

                    if (iOldId > 0 && iOldId < 10000 && !bCoil) // kommen vor allem in 6-V3-Anlagen vor (z. B. bei QAA=1)
                    {
                        iOldId += 40000;
                        retValue.Value = string.Format("{0}", iOldId);
                    }
                    else
                    {
                        retValue.Value = string.Format("{0}", iOldId);
                    }
                }
            }
            catch (System.Exception lexc)
            {
                // A value that is not a number throws in Convert.ToInt32; the message box shows it
                // and the result is returned with its Value unset.
                MessageBox.Show(lexc.Message + " " + lexc.StackTrace);
            }
            return retValue;
        }

        /// <summary>
        /// Reverse of ConvertLogValue_200ToProcessed: it matches the label against the keys and
        /// returns the paired value, with the same even-count rule as ConvertVorrangToRaw.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            string strValueToConvert = clDataManager.ExtractString();
            int iLoop = clDataManager.GetCount();
            iLoop -- ;
            string sKey, sValue;
            sKey = sValue = string.Empty;
            bool bFound = false;
            while (iLoop != 0)
            {
                sKey = clDataManager.ExtractString();
                sValue = clDataManager.ExtractString();
                if (string.Compare(sKey, strValueToConvert) == 0)
                {
                    bFound = true;
                    break;
                }
                iLoop -= 2;
            }
            if (bFound == true)
            {
                strValueToConvert = sValue;
            }
            return strValueToConvert;
        }

        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clDataManager = new CDataManager(a_data);

            // Items 0 to 9 are read as UInt16, which keeps only the low 16 bits of each value.
            UInt16[] LogValue = new UInt16[10];

            // Logwert extrahieren
            clDataManager.InitIterator();
            for (int i = 0; i < LogValue.Length; i++)
            {
                LogValue[i] = (UInt16)clDataManager.ExtractInt();
            }

            // Sortieren und zurückschreiben
            Array.Sort(LogValue);
            clDataManager.MoveIterator(-LogValue.Length);
            string strValue = string.Empty;
            string strByte = string.Empty;

            for (int i = 0; i < LogValue.Length; i++)         
            {
                int iValue = LogValue[i];                
                // The hex text stores each value with its two bytes swapped, low byte first, so
                // 0x0102 is written as "0201" and 5 as "0500". The text goes to item 10.
                iValue = ((iValue & 0x00FF) << 8) | ((iValue & 0xFF00) >> 8);
                clDataManager.AddString((int)LogValue[i], 2, 0);
                strByte = string.Format("{0:X4}", iValue);
                strValue += strByte;
            }

            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count-1].name + ">>: " + strValue);

            clDataManager.AddString(strValue, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] data = new byte[20];

            CDataManager clDataManager = new CDataManager(a_data);
            clDataManager.InitIterator();
            string strTemp;
            string sValue2 = clDataManager.ExtractString();
            int itemMemSize = data.Length;

            Utility.FillArray1<byte>(data, (byte)0xFF);

            // Every two hex digits give one byte. The buffer holds 20 bytes, so more than 40
            // digits throw, and an odd last digit is ignored.
            int iLength = sValue2.Length / 2;

            for (i = 0; i < iLength; i++)
            {
                strTemp = sValue2.Substring(i * 2, 2);
                data[i] = Convert.ToByte(strTemp, 16);
            }

            for (i = 0; i < iLength / 2; i++)
            {
                // Each byte pair is read low byte first, so "0201" gives 0x0102, or 258. The
                // values go to items 1 onward, one item per complete pair, and an odd last byte is
                // dropped.
                clDataManager.AddString((int)Convert.ToUInt16(((UInt16)data[(i * 2 + 0)] | ((UInt16)data[(i * 2 + 1)] << 8))), 2, 0);
            }


            clDataManager.InitIterator();
            // The original text is written back to item 0.
            clDataManager.AddString(sValue2, 0, 1);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }


        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string str = string.Empty;
            CDataManager pointerData = new CDataManager(a_data);

            pointerData.InitIterator();
            int iID = pointerData.ExtractInt();
            string datum = pointerData.ExtractString();
            // Small ids are hex digits read as decimal: 0x73 (115) gives "73", which becomes 73 +
            // 5500 = 5573. A hex letter in the id, as in 0x7A, makes int.Parse throw.
            if (iID < 200) // wird ausgelesen im hexdezimalen Format, zum Vergleich aber dezimal benötigt
                iID = int.Parse(iID.ToString("X")) + 5500; // umrechnung in das richtige Format

            IXRIRIO.TV4Interfaces.TTV4Action action = (a_applicationInfo.getAdditionalValue("OperatingMode") as IXRIRIO.TV4Interfaces.IOperatingMode).getAction();
            System.Diagnostics.Trace.WriteLine(string.Format("PostReadID action {0}", action));
            // The action counts as a special download when it shares any bit with ImportExport.
            bool bSpezialDownload = ((int)IXRIRIO.TV4Interfaces.TTV4Action.ImportExport & (int)action) != 0;
            bool onlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IXRIRIO.TV4Interfaces.IApplicationRemoteControl).isOnlineMode;

            int nProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool bNotSdcProtocol = (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocolIndex].protocolName != "Speichermodul");

            if (5573 == iID) // keine Ausgabe bei fehlerfreier Id
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

            // && binds before ||, so the continue/cancel dialog appears for the memory-module
            // protocol, or for a special download over another protocol while offline. Every other
            // case shows the error message and returns false.
            if (bSpezialDownload && bNotSdcProtocol && !onlineMode || !bNotSdcProtocol)
            {
                try
                {
                    IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager oCWPFLanguageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    
                    oCWPFLanguageResourceManager.setLanguage(a_applicationInfo.language);
                    string sMessageBoxText = oCWPFLanguageResourceManager.getString("strDeviceDiffID");
                    string sModulDescription = oCWPFLanguageResourceManager.getString("strDeviceDiffIDDesc");
                    string sContinueButton = oCWPFLanguageResourceManager.getString("strContinueButton");
                    string sCancelButton = oCWPFLanguageResourceManager.getString("strCancelButton");

                    // Continue (Button1) accepts the different id and returns true; cancel,
                    // closing the dialog or an exception returns false.
                    if (CommonWPFControls.CMessageBox.Show(sMessageBoxText.Replace(@"\r\n", "\r\n"),
                                                           sModulDescription.Replace(@"\r\n", "\r\n"),
                                                           a_applicationInfo.applicationTitle,
                                                           new string[] { sContinueButton, sCancelButton },
                                                           IXRIRIO.CommonWPFControls.MessageBoxIcon.Exclamation,
                                                           IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button2,
                                                           (string)null) == IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1)
                    {
                        return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
                    }

                    return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
                }
            }
            else
            {
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref str);

                CommonWPFControls.CMessageBox.Show(string.Format(str, datum, iID, 5573),
                                     "",
                                  a_applicationInfo.applicationTitle,
                                  IXRIRIO.CommonWPFControls.MessageBoxButtons.OK,
                                  IXRIRIO.CommonWPFControls.MessageBoxIcon.Error);
                return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
            }
        }


        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            int iId;
            CDataManager pointerData = new CDataManager(a_data);
            pointerData.InitIterator();
            iId = pointerData.ExtractInt();
            string strData = pointerData.ExtractString();
            // For id 216 the text after the first ".." replaces item 0, for example "20..90"
            // becomes "90"; without ".." nothing changes.
            if (iId == 216)
            {
                int iPosCommaChar = strData.IndexOf("..");
                if (iPosCommaChar != -1)
                {
                    string strVl = strData.Substring(iPosCommaChar + 2);
                    pointerData.InitIterator();
                    pointerData.AddString(strVl, 0, 0x4005);
                }
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }



 

        public static CConfiguration_260.SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The image file lives in a fixed folder below the user's local application-data
            // directory.
            string strPathBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\";

            const string c_strPathTelegramm = "Abbild.bin";

            string strPathTelegramm = strPathBase + c_strPathTelegramm;
            CConfiguration_260.SpeicherabbildRegler stSpeicherabbild;
            stSpeicherabbild.nAbbildTyp = CConfiguration_260.TypDatenabbild.Direktverbindung;
            stSpeicherabbild.enStatus = CConfiguration_260.StatusAbbildAuslesen.AllesOK;
            byte[] y = null;
            stSpeicherabbild.anSpeicherabbild = y;
           
            if (System.IO.File.Exists(strPathTelegramm))
            {
                System.IO.FileInfo oFileInfo = new System.IO.FileInfo(strPathTelegramm);

                // Only a file written in the last 70 seconds is used; an older file gives
                // ZeitstempelFehlerhaft.
                if((DateTime.Now - oFileInfo.LastWriteTime).TotalSeconds < 70)     // latest wite time must not exceed selected time horizont
                {
                    y = new byte[4097];
                    System.IO.FileStream fs = new System.IO.FileStream(strPathTelegramm, System.IO.FileMode.Open);

                    try
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        y = (byte[])bf.Deserialize(fs, y.GetType());


                        switch (y[0])
                        {
                            case 0:
                                stSpeicherabbild.nAbbildTyp = CConfiguration_260.TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                stSpeicherabbild.nAbbildTyp = CConfiguration_260.TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                stSpeicherabbild.nAbbildTyp = CConfiguration_260.TypDatenabbild.Direktverbindung;
                                break;
                        }

                        stSpeicherabbild.anSpeicherabbild = new byte[4096];
                        // The first byte selects the image type and the remaining bytes go into
                        // the 4096-byte image, so the file data may hold at most 4097 bytes. A
                        // longer array makes BlockCopy throw ArgumentException, which the catch
                        // below does not handle.
                        System.Buffer.BlockCopy(y, 1, stSpeicherabbild.anSpeicherabbild, 0, y.Length - 1);

                        // A version word between 301 and 9999 is multiplied by 100 and the low two
                        // bytes of the result are written back, for example 304 becomes 30400;
                        // from 656 on the product no longer fits in 16 bits and only its low half
                        // is kept, so 700 is stored as 4464.
                        Int16 wert = BitConverter.ToInt16(stSpeicherabbild.anSpeicherabbild, 1578);
                        if (wert > 300 && (wert / 10000) == 0)
                        {
                            System.Buffer.BlockCopy(BitConverter.GetBytes(wert * 100), 0, stSpeicherabbild.anSpeicherabbild, 1578, sizeof(Int16));
                        }
                    }
                    catch (System.Runtime.Serialization.SerializationException se)
                    {
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + se.Message);
                        // When deserialization fails, anSpeicherabbild stays null.
                        stSpeicherabbild.enStatus = CConfiguration_260.StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    // Zeitstempel nicht vorhanden
                    stSpeicherabbild.enStatus = CConfiguration_260.StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                stSpeicherabbild.enStatus = CConfiguration_260.StatusAbbildAuslesen.SonstigerFehler;
            }

            return stSpeicherabbild;
        }


        public static bool KonvertierungenSichern()
        {
            bool bRetValue = true;

            string strPathBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";

            if(!System.IO.Directory.Exists(strPathBase))
                System.IO.Directory.CreateDirectory(strPathBase);

            string strPathTelegramm = System.IO.Path.Combine(strPathBase, "Konvertierungen.bin");
            // FileMode.Create replaces any earlier file, so only the latest set of conversions is
            // kept.
            System.IO.FileStream fs = new System.IO.FileStream(strPathTelegramm, System.IO.FileMode.Create);

            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(fs, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException se)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + se.Message);
                bRetValue = false;
            }
            finally
            {
                fs.Close();
            }

            return bRetValue;
        }

        public static bool KonvertierungenLaden()
        {
            bool bRetValue = true;

            // Starts from an empty dictionary, so a missing file gives an empty set and true,
            // while a failed read gives null and false.
            m_dKonvertierungen = new Dictionary<int, byte>();

            string strPathBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            string strPathTelegramm = strPathBase + "Konvertierungen.bin";

            if (System.IO.File.Exists(strPathTelegramm))
            {
                System.IO.FileStream fs = new System.IO.FileStream(strPathTelegramm, System.IO.FileMode.Open);

                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)bf.Deserialize(fs, m_dKonvertierungen.GetType());
                }
                catch (System.Runtime.Serialization.SerializationException se)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + se.Message);
                    m_dKonvertierungen = null;
                    bRetValue = false;
                }
                finally
                {
                    fs.Close();
                }
            }

            return bRetValue;
        }

        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bRetValue = true;

            // The recorded conversions are replaced on each comparison and saved to file before
            // the method returns.
            if (m_dKonvertierungen == null)
            {
                m_dKonvertierungen = new Dictionary<int, byte>();
            }
            else
            {
                m_dKonvertierungen.Clear();
            }

            // The second array must be at least as long as the first. Offsets 512 to 749 and the
            // single offsets 355 to 358, 608 and 1578 are never recorded; for example, if byte 100
            // changes from 3 to 5 the entry 100 → 5 is stored and the result is false.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (i < 512 || i > 749)     // EEPROM vom WMZ wird nicht überschrieben, da die KTSPP und KTSPPReal Labels fehlen 
                {
                       if (AltesAbbild[i] != KonvertiertesAbbild[i] && !(i == 608) && !(i == 1578) && !(i == 355) && !(i == 356) && !(i == 357) && !(i == 358))
                    {
                        bRetValue = false;
                        m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                    }
                }

            }

            KonvertierungenSichern();

            return bRetValue;
        }

        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // The image is built from the current items, the recorded bytes are written over it,
            // and ParameterWerteAuslesen copies the patched values back into the items.
            // m_dKonvertierungen must not be null here.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild objRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, objRegler, m_dbSPPTabelle);

            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> kvp = m_dKonvertierungen.ElementAt<KeyValuePair<int, byte>>(i);
                objRegler.aDatentraegerabbild[kvp.Key] = kvp.Value;
            }
            IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, objRegler, m_dbSPPTabelle);
        }

        /// <summary>
        /// Returns, in tree order, the parameters of the given file that have a read or write entry
        /// and a non-empty communication item. UpdateAfterUpload_200 relies on this order when it
        /// groups entries by index.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liRetValue = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> parameterIDs = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            XPathDocument parameterXPathDoc = new XPathDocument(sPath);
            // Every _PARAMETER row is stored by its ID; a repeated ID throws ArgumentException.
            XPathNodeIterator xnIterator = parameterXPathDoc.CreateNavigator().Select("/*/_PARAMETER");
            while (xnIterator.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry entry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator xNodeIt = xnIterator.Current.SelectChildren(XPathNodeType.Element);
                while (xNodeIt.MoveNext())
                {
                    if (string.Compare(xNodeIt.Current.Name, "_SDC_KTSPP_260") == 0)
                        entry.communicationItem = xNodeIt.Current.Value;
                    else if (string.Compare(xNodeIt.Current.Name, "NameD") == 0)
                        entry.name = xNodeIt.Current.Value;
                    else if (string.Compare(xNodeIt.Current.Name, "ID") == 0)
                        entry.Id = xNodeIt.Current.Value;
                }
                parameterIDs.Add(entry.Id, entry);
            }




            List<CMain.TreeItemStruct> tree = new List<CMain.TreeItemStruct>();
            XPathDocument treeXPathDoc = new XPathDocument(sPath);
            // The tree rows are read from the same file as a linked list, in which each row names
            // its successor through Next ID.
            xnIterator = treeXPathDoc.CreateNavigator().Select("/*/_TREE220");
            while (xnIterator.MoveNext())
            {
                CMain.TreeItemStruct item = new CMain.TreeItemStruct();
                XPathNodeIterator xNodeIt = xnIterator.Current.SelectChildren(XPathNodeType.Element);
                while (xNodeIt.MoveNext())
                {
                    if (string.Compare(xNodeIt.Current.Name, "ID") == 0)
                        item.sId = xNodeIt.Current.Value;
                    if (string.Compare(xNodeIt.Current.Name, "Item_x0020_ID") == 0)
                        item.sItemId = xNodeIt.Current.Value;
                    if (string.Compare(xNodeIt.Current.Name, "Next_x0020_ID") == 0)
                        item.sNextId = xNodeIt.Current.Value;
                    if (string.Compare(xNodeIt.Current.Name, "From_x0020_Table") == 0)
                        item.sFromTable = xNodeIt.Current.Value;
                    if (string.Compare(xNodeIt.Current.Name, "READ") == 0)
                        item.sRead = xNodeIt.Current.Value;
                    if (string.Compare(xNodeIt.Current.Name, "WRITE") == 0)
                        item.sWrite = xNodeIt.Current.Value;
                }
                tree.Add(item);
            }

            CMain.TreeItemStruct it;
            // The walk starts at the row with ID "0" and follows Next ID. A row is processed only
            // while it names a successor, and a missing ID gives a row with no successor, which
            // ends the walk.
            GetTreeItem("0", tree, out it);
            while (it.sNextId != null)
            {
                if (it.sFromTable == "_PARAMETER")
                {
                    // A READ or WRITE element that is missing is null, which differs from "" and
                    // counts as present. The referenced Item ID must exist among the _PARAMETER
                    // rows, otherwise the dictionary lookup throws.
                    if ((it.sRead != "" || it.sWrite != ""))
                    {
                        if (parameterIDs[it.sItemId].communicationItem != "" && parameterIDs[it.sItemId].communicationItem != null)
                            liRetValue.Add(parameterIDs[it.sItemId]);
                    }
                }
                GetTreeItem(it.sNextId, tree, out it);
            }

            return liRetValue;
        }

        /// <summary>
        /// Linear search that returns the first row with the given ID. On a miss it returns a
        /// default struct whose string fields are all null, together with false.
        /// </summary>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }

            CMain.TreeItemStruct dummy = new CMain.TreeItemStruct();
            stFoundItem = dummy;
            return false;
        }

        /// <summary>
        /// Lists the used AA inputs separated by ";", stopping at the first 255; for example 3, 7,
        /// 255 gives "3;7", and a first slot of 255 gives an empty string.
        /// </summary>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strRetValue = "";
            for (int i = 0; i < 16; i++)
            {
                if (m_anAAInputList[i] == 255)
                    break;

                if (i != 0)
                    strRetValue += ";";

                strRetValue += m_anAAInputList[i].ToString();
            }
            return strRetValue;
        }
    }
}
