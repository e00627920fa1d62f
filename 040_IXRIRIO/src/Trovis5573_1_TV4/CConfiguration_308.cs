using System;
using System.Linq;
using System.Diagnostics;
using System.Xml.XPath;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using IXRIRIO.Trovis55xx;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.RENVOTIXAnbindung_308;
using IXRIRIO.Trovis55xxGUIs;

using System.Collections.Generic;
using static IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung;

namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// Every field is static, so a value left by one callback, such as m_bVerriegelungenBerechnen,
    /// m_dKonvertierungen or m_anAAInputList, is what the next callback in the same process sees.
    /// </summary>
    public static class CConfiguration_308
    {
        public static short[] CONummern = new short[]{1, 2, 3, 4, 5, 6, 7, 8, 9};
        /// <summary>
        /// Ten entries; from index 2 on each one is a multiple of 24, but they are not in ascending
        /// order (168 sits at index 3 and 192 at the end), so look values up by index rather than
        /// assuming a sorted sequence.
        /// </summary>
        public static short[] anFBNrSegment = new short[]{0, 0, 24, 168, 48, 72, 96, 120, 144, 192}; // Funktionsbereichsstartadr.der Regelkreise
        /// <summary>
        /// SPPDictionaryErzeugen opens this file one folder above the module directory, not inside
        /// it.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml"; // Name der Datenbank-Datei
        /// <summary>
        /// Has the same text as the element name hard-coded in the XPath query of
        /// SPPDictionaryErzeugen; that query does not read this field.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_1_308";
        /// <summary>
        /// Starts at DateTime.MinValue so that the first online call of PreReadDirectoryOnline
        /// passes its 60-second check; that method sets it to the current time after each online
        /// read attempt.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// One-shot skip flag: a handler that has just computed and imported interlocks sets it to
        /// false, and the next UpdateAfterUpload_200 pass skips its own interlock computation and
        /// sets it back to true; the LoadFile branch instead sets it again at the start of its
        /// second pass.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Once PreReadDirectoryOnline has reached a decision it sets this to true, and nothing in
        /// this class sets it back, so the conversion question is asked at most once per process.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Read only by PreReadDirectoryOnline to decide whether the version-converted image is
        /// imported; it starts true and becomes false when the user declines the conversion or when
        /// the stored image cannot be used.
        /// </summary>
        public static bool m_bConversionOnline = true;

        /// <summary>
        /// Keyed by the numeric SPP_ID of each record; null until SPPDictionaryErzeugen runs, so
        /// callbacks that pass it on without building it first depend on UpdateAfterUpload_200 or
        /// GetDefaultValue having run earlier.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps an image position to every SPP_ID stored at that position, in the order the records
        /// appear in the XML, because several records may share one position.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps a byte offset in the image to the byte the converted image holds there;
        /// AbbilderVergleichen rebuilds it, KonvertierungenSichern and KonvertierungenLaden move it
        /// to and from a file, and a reset in UpdateAfterUpload_200 sets it to null.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values as strings keyed by parameter ID; GetDefaultValue fills it on
        /// its first call and nothing in this class clears it afterwards.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen; callers use the image bytes only when the status
        /// is AllesOK.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,                // Es hat alles funktioniert, kein Fehler
            ZeitstempelFehlerhaft,  // Der Zeitstempel der Datei ist zu alt
            SonstigerFehler         // Irgendein anderer Fehler ist aufgetreten (Dateizugriffsfehler, Abbildgröße falsch, ...)
        }

        /// <summary>
        /// Value returned by DatenabbildVonDateiAuslesen, so the image bytes, the image source and
        /// the read status travel together.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            /// <summary>
            /// 4096 bytes when the file was read and deserialized, otherwise null.
            /// </summary>
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// The numeric values match the first byte of the stored image file, which
        /// DatenabbildVonDateiAuslesen maps onto this enum.
        /// </summary>
        public enum TypDatenabbild : int
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2
        }
        /// <summary>
        /// Read by GetDefaultValue while it builds m_dDefaults; keys are parameter IDs and values
        /// are default strings.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string> // Eingabedefaults für Sonderfälle überschreiben
        {
            { 10018, "10" },                 // Aufgrund div. Br-Defaults zwischen 10 und 50
            { 10020, "50" },
            { 10021, "10" },
            { 10023, "50" },
            { 10024, "10" },
            { 10026, "50" },
        };

        /// <summary>
        /// Toggles between the two LoadFile calls of UpdateAfterUpload_200: false means the next
        /// call is the first pass, true means it is the second.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Cleared in the first LoadFile pass and set in the second when the indicator item still
        /// holds "10", which selects the older-format consistency path.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;
        /// <summary>
        /// Seventeen bytes, all 255 at first; 255 marks the end of the list for GetAAFunctionRange,
        /// which reads at most the first 16. Image handlers overwrite it with CopyTo from
        /// stGlobals.anAAInputList, which requires a source of no more than 17 elements.
        /// </summary>
        public static byte[] m_anAAInputList = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };

        /// <summary>
        /// Reads every record of the parameter table XML into m_dbSPPTabelle and m_dbEEAdrSPPIds; a
        /// duplicate SPP_ID makes Dictionary.Add throw ArgumentException, and a non-numeric SPP_ID
        /// or Position makes the conversion throw FormatException.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // For a module directory D the path becomes D\..\ plus the file name, so the XML is
            // resolved in the parent folder of D.
            XPathDocument xPathDoc = new XPathDocument(sPath + @"\..\" + m_strDataBase);
            XPathNodeIterator nodeIter = xPathDoc.CreateNavigator().Select("/_KTSPP5573_1/SSP_SPP_5573_1_308");

            // Both maps are replaced rather than cleared, so an exception part-way through leaves
            // them holding only the records read up to that point.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (nodeIter.MoveNext())
            {
                // A fresh entry for each record, so a field whose element is absent keeps the
                // default of DB_ENTRY.
                DB_ENTRY localDynamicParamEntry = new DB_ENTRY();

                XPathNodeIterator cIter = nodeIter.Current.SelectChildren(XPathNodeType.Element);

                // Child elements are matched by exact, case-sensitive name; unknown elements are
                // ignored, and if a name occurs twice the later value wins.
                while (cIter.MoveNext())
                {
                    if (string.Compare(cIter.Current.Name, "Position") == 0)
                    {
                        localDynamicParamEntry.nPos = Convert.ToInt32(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Typ_SPP") == 0)
                    {
                        localDynamicParamEntry.strType = cIter.Current.Value;
                    }
                    else if (string.Compare(cIter.Current.Name, "Online-Read") == 0)
                    {
                        localDynamicParamEntry.bOnlineRead = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Offline-Read") == 0)
                    {
                        localDynamicParamEntry.bOfflineRead = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Online-Write") == 0)
                    {
                        localDynamicParamEntry.bOnlineWrite = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Offline-Write") == 0)
                    {
                        localDynamicParamEntry.bOfflineWrite = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Online-Reset") == 0)
                    {
                        localDynamicParamEntry.bOnlineReset = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "SPP_ID") == 0)
                    {
                        localDynamicParamEntry.strSPP_ID = cIter.Current.Value;
                    }
                    else if (string.Compare(cIter.Current.Name, "ID") == 0)
                    {
                        localDynamicParamEntry.strID = cIter.Current.Value;
                    }
                }
                // Splits the type at the first colon only: "T:S" gives type "T" and subtype "S",
                // "a:b:c" gives "a" and "b:c", and a type without a colon gets an empty subtype.
                int nSubTypPos = localDynamicParamEntry.strType.IndexOf(':');

                if (-1 == nSubTypPos)
                    localDynamicParamEntry.strSubType = "";
                else
                {
                    localDynamicParamEntry.strSubType = localDynamicParamEntry.strType.Substring(nSubTypPos + 1);
                    localDynamicParamEntry.strType = localDynamicParamEntry.strType.Substring(0, nSubTypPos);
                }

                // The same SPP_ID text is parsed twice (Convert.ToInt32 here, int.Parse below);
                // both accept the same plain integer strings.
                m_dbSPPTabelle.Add(Convert.ToInt32(localDynamicParamEntry.strSPP_ID), localDynamicParamEntry);
                // Appends the ID to the list for its position, creating the list the first time a
                // position is seen.
                if (m_dbEEAdrSPPIds.ContainsKey(localDynamicParamEntry.nPos))
                {
                    m_dbEEAdrSPPIds[localDynamicParamEntry.nPos].Add(int.Parse(localDynamicParamEntry.strSPP_ID));
                }
                else
                {
                    List<int> sppIds = new List<int>();
                    sppIds.Add(int.Parse(localDynamicParamEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(localDynamicParamEntry.nPos, sppIds);
                }
            }
        }

        /// <summary>
        /// Parses the older table format with the same field rules as SPPDictionaryErzeugen, but
        /// from the full file path given, under a different root element, keyed by the SPP_ID
        /// string, and returned instead of stored; no position index is built.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument xPathDoc = new XPathDocument(sPath);
            XPathNodeIterator nodeIter = xPathDoc.CreateNavigator().Select("/_KTSPP5573/SSP_SPP_5573_308");

            Dictionary<string, DB_ENTRY> dbSPPTabelle = new Dictionary<string, DB_ENTRY>();

            while (nodeIter.MoveNext())
            {
                DB_ENTRY localDynamicParamEntry = new DB_ENTRY();

                XPathNodeIterator cIter = nodeIter.Current.SelectChildren(XPathNodeType.Element);

                while (cIter.MoveNext())
                {
                    if (string.Compare(cIter.Current.Name, "Position") == 0)
                    {
                        localDynamicParamEntry.nPos = Convert.ToInt32(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Typ_SPP") == 0)
                    {
                        localDynamicParamEntry.strType = cIter.Current.Value;
                    }
                    else if (string.Compare(cIter.Current.Name, "Online-Read") == 0)
                    {
                        localDynamicParamEntry.bOnlineRead = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Offline-Read") == 0)
                    {
                        localDynamicParamEntry.bOfflineRead = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Online-Write") == 0)
                    {
                        localDynamicParamEntry.bOnlineWrite = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Offline-Write") == 0)
                    {
                        localDynamicParamEntry.bOfflineWrite = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "Online-Reset") == 0)
                    {
                        localDynamicParamEntry.bOnlineReset = Convert.ToBoolean(cIter.Current.Value);
                    }
                    else if (string.Compare(cIter.Current.Name, "SPP_ID") == 0)
                    {
                        localDynamicParamEntry.strSPP_ID = cIter.Current.Value;
                    }
                    else if (string.Compare(cIter.Current.Name, "ID") == 0)
                    {
                        localDynamicParamEntry.strID = cIter.Current.Value;
                    }
                }
                int nSubTypPos = localDynamicParamEntry.strType.IndexOf(':');

                if (-1 == nSubTypPos)
                    localDynamicParamEntry.strSubType = "";
                else
                {
                    localDynamicParamEntry.strSubType = localDynamicParamEntry.strType.Substring(nSubTypPos + 1);
                    localDynamicParamEntry.strType = localDynamicParamEntry.strType.Substring(0, nSubTypPos);
                }

                // Keys are strings, so "07" and "7" would be different entries; a repeated SPP_ID
                // throws ArgumentException.
                dbSPPTabelle.Add(localDynamicParamEntry.strSPP_ID, localDynamicParamEntry);
            }
            return dbSPPTabelle;
        }
        /// <summary>
        /// Rebuilds the unit model from the tree, applies a plant preset when the plant number
        /// changed, recomputes the derived data and writes every block back through one cursor,
        /// then refreshes the tree items.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                String.Format("{0:d}", CGlobals.g_iUserLevel);
                // The unit reads its shared settings from a_data through this cursor; the Update
                // calls below write through the same cursor in sequence.
                CDataManager m_pDataManager = new CDataManager(a_data);
                CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
                m_pUnit5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);

			    // A preset runs only when the internal plant number differs from the previous one,
			    // so re-selecting the current plant keeps the user's settings.
			    if (m_pUnit5573_1.conf.anlagen_nummer_intern != m_pUnit5573_1.conf.anlagen_nummer_vorherige)
                {
                    switch (m_pUnit5573_1.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            m_pUnit5573_1.anlagen_vorgabe_10();
                            break;
                        case 11:
                            m_pUnit5573_1.anlagen_vorgabe_11();
                            break;
                        case 12:
                            m_pUnit5573_1.anlagen_vorgabe_12();
                            break;
                        case 13:
                            m_pUnit5573_1.anlagen_vorgabe_13();
                            break;
                        case 15:
                            m_pUnit5573_1.anlagen_vorgabe_15();
							break;
                        case 16:
                            m_pUnit5573_1.anlagen_vorgabe_16();
                            break;
						case 19:
							m_pUnit5573_1.anlagen_vorgabe_19();
							break;
                        case 20:
                            m_pUnit5573_1.anlagen_vorgabe_20();
                            break;
                        case 21:
                            m_pUnit5573_1.anlagen_vorgabe_21();
                            break;
                        case 22:
                            m_pUnit5573_1.anlagen_vorgabe_22();
                            break;
                        case 23:
                            m_pUnit5573_1.anlagen_vorgabe_23();
                            break;
                        case 30:
                            m_pUnit5573_1.anlagen_vorgabe_30();
                            break;
                        case 31:
                            m_pUnit5573_1.anlagen_vorgabe_31();
                            break;
                        case 32:
                            m_pUnit5573_1.anlagen_vorgabe_32();
                            break;
                        case 33:
                            m_pUnit5573_1.anlagen_vorgabe_33();
							break;
                        case 35:
                            m_pUnit5573_1.anlagen_vorgabe_35();
                            break;
                        case 40:
                            m_pUnit5573_1.anlagen_vorgabe_40();
                            break;
                        case 41:
                            m_pUnit5573_1.anlagen_vorgabe_41();
                            break;
						case 45:
							m_pUnit5573_1.anlagen_vorgabe_45();
							break;
                        case 100:
                            m_pUnit5573_1.anlagen_vorgabe_100();
                            break;
                        case 101:
                            m_pUnit5573_1.anlagen_vorgabe_101();
                            break;
						case 110:
							m_pUnit5573_1.anlagen_vorgabe_110();
							break;
						case 111:
							m_pUnit5573_1.anlagen_vorgabe_111();
							break;
						case 112:
							m_pUnit5573_1.anlagen_vorgabe_112();
							break;
						case 116:
							m_pUnit5573_1.anlagen_vorgabe_116();
							break;
						case 119:
							m_pUnit5573_1.anlagen_vorgabe_119();
							break;
						default:
							// The number is divided by 10 and printed with two decimals, so an
							// unknown internal number of 17 is traced as 1.70 (with the current
							// culture's decimal separator).
							Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", ((double)m_pUnit5573_1.conf.anlagen_nummer_intern / 10)));
							break;
                    }
                }

                // These run after any preset, so the data written back below starts from the
                // preset values.
                m_pUnit5573_1.SetzeAnlagenFunktionsweise();
                m_pUnit5573_1.setup_co_daten();
                m_pUnit5573_1.setup_pa_daten();

                // Each Update call continues from where the previous one left the cursor, so their
                // order has to match the order of the blocks in a_data.
                m_pUnit5573_1.UpdateCommonData(ref m_pDataManager);

                // Copies a block of 166 items into the block that follows it: read item c (cursor
                // c+1), move 165 to c+166, write there (cursor c+167), move back 166 to c+1; after
                // 166 rounds items c..c+165 are copied to c+166..c+331.
                for (int i = 0; i < 166; i++)
                {
                    string strLength = m_pDataManager.ExtractString();
                    m_pDataManager.MoveIterator(165);
                    m_pDataManager.AddString(strLength, 0, 2);
                    m_pDataManager.MoveIterator(-166);
                }
                m_pUnit5573_1.UpdateConfData(ref m_pDataManager);

                // Same copy pattern with a block length of 90: item c+k goes to c+k+90 for k from
                // 0 to 89.
                for (int i = 0; i < 90; i++)
                {
                    string strLength = m_pDataManager.ExtractString();
                    m_pDataManager.MoveIterator(89);
                    m_pDataManager.AddString(strLength, 0, 2);
                    m_pDataManager.MoveIterator(-90);
                }

                // Parameter blocks follow the configuration block in this fixed order, each call
                // consuming its items before the next starts.
                m_pUnit5573_1.UpdatePA1Data(ref m_pDataManager);
                m_pUnit5573_1.UpdatePA2Data(ref m_pDataManager);
                m_pUnit5573_1.UpdatePA4Data(ref m_pDataManager);
                m_pUnit5573_1.UpdatePA5Data(ref m_pDataManager);
                m_pUnit5573_1.UpdateFuehlerData(ref m_pDataManager);

                // Reads the user level back from the tree at the current cursor position before
                // the tree items are refreshed.
                m_pUnit5573_1.m_iUserLevel = m_pDataManager.ExtractInt();
                m_pUnit5573_1.UpdateTreeItems(ref m_pDataManager);
            }
            catch (Exception ex)
            {
                // The exception is only traced; control then reaches the final return true.
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Registered on the database's language-changed event in UpdateAfterUpload_200; the sender
        /// is cast to IBaseDatabase, so any other sender throws InvalidCastException.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase database = (IBaseDatabase)sender;

            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
        }
        /// <summary>
        /// Packs the whole controller state into parameter 9999 as a compressed string; the
        /// LoadFile branch of UpdateAfterUpload_200 reverses this when a file holds only that
        /// parameter.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // Image from the tree, then interlocks, then back into the tree, so the stored image
            // already includes the interlock results.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbild, m_dbSPPTabelle);
            RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
            AppDatenaustausch.CompleteAbbildHeader stHeader = new AppDatenaustausch.CompleteAbbildHeader();
            stHeader.type = 5573;
            // Firmware version comes from parameter 2 and the low serial word from parameter 3;
            // the casts to UInt16 keep only the low 16 bits of larger values.
            stHeader.fwVersion = (UInt16)((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
            stHeader.hwVersion = 0;
            stHeader.serialLo = (UInt16)((ITreeItem)a_data[0].database.currentParameterTable.parameters[3]).intValue;
            // Hardware version and the high serial word are written as zero.
            stHeader.serialHi = 0;
            ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(stAbbild.aDatentraegerabbild, stHeader);
        }

        /// <summary>
        /// Central dispatcher after the host has moved data into the tree: the current action picks
        /// one branch (start, whole-device read, memory-module read, file load, auto default or
        /// others), and most paths end by rebuilding parameter 9999, setting up language handling
        /// once and undoing a modified state this method itself caused.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Snapshot of the modified state before anything changes, compared again at the very
            // end.
            bool bVerriegelungenSind = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // Makes sure the directory for loaded-file binaries exists before any branch uses it.
            if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }
            // Builds the SPP table on first use; later calls reuse it.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            }
            try
            {
                Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));
                
                IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                operatingMode.getUserLevel();
                // The action chosen by the host selects the branch below.
                TTV4Action nAction = operatingMode.getAction();
                System.Diagnostics.Trace.WriteLine(string.Format("ccccc {0}", nAction));

                // Read once and reused by the Start branch and the final else branch.
                bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
                
                // A reset (a new configuration, which the image copy wrote as action 512): the
                // stored conversions are dropped and a fresh cold-start image is saved. This check
                // is separate from the if/else chain below, so a later branch can still run.
                if (nAction == TTV4Action.TV4_ACTION_NEW)
                {
                    // Reset erkannt: Konvertierungen löschen
                    m_dKonvertierungen = null;
                    // Aktuelles Kaltstartabbild erzeugen und speichern
                    RENVOTIXAnbindung.Reglerabbild stKaltstartabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    // A cold-start image holds the controller defaults; it is saved through
                    // KaltstartabbildAustausch.
                    RENVOTIX_308.RENVOTIXReglerKaltstart(ref stKaltstartabbild);
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(stKaltstartabbild.aDatentraegerabbild);
                }
                // This starts the if/else chain; a NEW action, after the reset block above, falls
                // through to the final else and, when offline, gets the interlock pass there.
                if (nAction == TTV4Action.Start)
                {

                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);



                    // Probes the first item; if reading communicationItem throws, the method
                    // returns true at once and skips the parameter 9999 image, the language setup
                    // and the modified-state check at the end.
                    try
                    {
                        string noShowItem = a_data[0].communicationItem;    
                    }
                    catch (Exception )
                    {
                        // Es wurde unter Anderem aus einer OffLine-Datei geladen, 
                        // unter TV4 noch keine Kommunikation, um zu lesen gestartet, 
                        // also kann hier nichts passieren.
                        return true;
                    }
                    
                    // Offline: the tree is filled from cold-start defaults and the AA input list
                    // is taken from that image.
                    if (!bOnlineMode)
                    {
                        RENVOTIXAnbindung.Reglerabbild stKaltstartabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_308.RENVOTIXReglerKaltstart(ref stKaltstartabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stKaltstartabbild, m_dbSPPTabelle);
                        stKaltstartabbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                        // SetShadowAnlage receives the plant-number parameter 9 with the version
                        // (parameter 2) and the values of parameters 8, 6 and 5; the LoadFile
                        // branch gathers the same five values.
                        IBaseParameter pAnlagenNummer = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];

                        int nVersion = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2]).intValue;
                        int nAnlage1 = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8]).intValue;
                        int nAnlage0 = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6]).intValue;
                        int nAnlage = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5]).intValue;
                        Utility.SetShadowAnlage(pAnlagenNummer, nVersion, nAnlage1, nAnlage0, nAnlage);
                    }
                }

                else if ((nAction == TTV4Action.Read || nAction == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    {
                        // Cleared first so one whole-device read command triggers this block only
                        // once.
                        CMain.m_readWholeDeviceCommand = false;
                       
                        RENVOTIXAnbindung.Reglerabbild tabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        SpeicherabbildRegler localabbild = DatenabbildVonDateiAuslesen();
                        // WorkAround für nicht korrektes Programmieren der Software. Nur geschehen
                        // in den Software-Versionen 132 und 130
                        if (localabbild.anSpeicherabbild != null && ((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue < 132)
                        {
                            // Only the byte at offset 1578 is replaced; the version is read later
                            // as a 16-bit value starting at 1578, so the byte at 1579 stays as
                            // read.
                            localabbild.anSpeicherabbild[1578] = 131;
                        }
                        // The image object takes the array reference from the file result; when
                        // the status is not AllesOK it is replaced by a blank image further down.
                        tabbild.aDatentraegerabbild = localabbild.anSpeicherabbild;
                        if (localabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                        {
                            RENVOTIXAnbindung.Reglerabbild altabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            // For memory-module images (small or large), selected ranges are
                            // replaced by cold-start data before import; a direct-connection image
                            // is used as read.
                            if (localabbild.nAbbildTyp != TypDatenabbild.Direktverbindung)
                            {
                                // Alles ausser dem letzten Fehlerspeicher gecachten Dateiabbild übernehmen
                                RENVOTIXAnbindung.Reglerabbild kaltstartabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIX_308.RENVOTIXReglerKaltstart(ref kaltstartabbild);

                                // Offsets in the 512..749 range whose file bytes are kept; every
                                // other byte of that range is taken from the cold-start image.
                                List<int> abNichtUebernehmen = new List<int>() { 513
                                                                ,514
                                                                ,515
                                                                ,517
                                                                ,518
                                                                ,519
                                                                ,521
                                                                ,522
                                                                ,523
                                                                ,524
                                                                ,525
                                                                ,528
                                                                ,529
                                                                ,530
                                                                ,531
                                                                ,572
                                                                ,573
                                                                ,574
                                                                ,578
                                                                ,579
                                                                ,580 };
                                // i runs from 0 to 237, so offsets 512 through 749 are visited,
                                // the same range AbbilderVergleichen leaves out of its comparison.
                                for (int i = 0; i < 238; i++)
                                {
                                    int nEEAdresse = 512;
                                    if (!abNichtUebernehmen.Contains(i + nEEAdresse))
                                    {
                                        tabbild.aDatentraegerabbild[i + nEEAdresse] = kaltstartabbild.aDatentraegerabbild[i + nEEAdresse];
                                    }
                                }


                                // A small module additionally takes 152 cold-start bytes at
                                // 2048..2199; a large module keeps its own bytes there.
                                switch (localabbild.nAbbildTyp)
                                {
                                    case TypDatenabbild.SpeichermodulKlein:    // letzter CNT Block bleibt
                                        // EE_      CNT-Block Teil 1      (klein)
                                        Buffer.BlockCopy(kaltstartabbild.aDatentraegerabbild, 2048, tabbild.aDatentraegerabbild, 2048, 152);
                                        break;
                                    default:
                                        break;
                                }
                                // EE_      alle restlichen Register aus dem Kaltstartabbild (immer groß)
                                Buffer.BlockCopy(kaltstartabbild.aDatentraegerabbild, 2200, tabbild.aDatentraegerabbild, 2200, 1896);
                                // The 1896-byte copy above covers offsets 2200 through 4095 (2200
                                // + 1896 = 4096), so the image imported here is file data with
                                // cold-start data in those ranges.
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tabbild, m_dbSPPTabelle);
                            }
                            altabbild.aDatentraegerabbild = tabbild.aDatentraegerabbild;

                            // Version conversion runs on altabbild, whose array was taken from
                            // tabbild just above.
                            RENVOTIX_308.RENVOTIXVersionskonvertierung(ref altabbild);

                            // Apart from the result, AbbilderVergleichen rebuilds
                            // m_dKonvertierungen and writes it to file.
                            if (AbbilderVergleichen(tabbild.aDatentraegerabbild, altabbild.aDatentraegerabbild))
                            {
                                // Keine Version, wurde auch auf vorherige Versionen direkt konvertiert
                            }
                            else
                            {
                                // Dialog öffnen
                                ITreeItem aVersion = a_data[0].database.currentParameterTable.parameters[2];
                                // The module version text comes from the default value of
                                // parameter 2, the device version from the 16-bit value at image
                                // offset 1578.
                                string strModulVersion = CMain.GetVersionString(Int32.Parse(aVersion.defaultValue));
                                string strTitelFehlermeldung = "";
                                string strMeldung = "";
                                string strButton1 = "";
                                string strButton2 = "";

                                CWPFLanguageResourceManager pLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                                strTitelFehlermeldung = pLang.getString("strVersionConversionCompatible");
                                strMeldung = pLang.getString("strVersionConversionCompatibleDesc");
                                strButton1 = pLang.getString("strVersionConvertButton");
                                strButton2 = pLang.getString("strCancelButton");
                                string strDeviceVersion = CMain.GetVersionString(BitConverter.ToUInt16(tabbild.aDatentraegerabbild, 1578));
                                // Stays false unless the two versions are in different decades and
                                // the user picks the first button, so a same-decade difference
                                // imports nothing here.
                                bool bDeviceIsCompatible = false;
                                // wenn Versionen nicht gleich sind
                                if (CMain.SameDecade(BitConverter.ToUInt16(tabbild.aDatentraegerabbild, 1578), Int32.Parse(aVersion.defaultValue)) == false)
                                {
                                    bDeviceIsCompatible = true;
                                    if (CommonWPFControls.CMessageBox.Show(strTitelFehlermeldung, strMeldung.Replace("$DEVICEVERSION$", strDeviceVersion).Replace("$MODULVERSION$", strModulVersion),
                                                            a_applicationInfo.applicationTitle, new string[] { strButton1, strButton2 },
                                                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                    {
                                        bDeviceIsCompatible = false;
                                    }
                                }
                                // Accepted: the converted image replaces the read one, interlocks
                                // are computed and imported, and the later interlock pass is
                                // skipped once.
                                if (bDeviceIsCompatible)
                                {
                                    // auf vorherige Versionen konvertieren
                                    tabbild.aDatentraegerabbild = altabbild.aDatentraegerabbild;
                                    RENVOTIX_308.RENVOTIXGetVerriegelungen(ref tabbild);
                                    // Datenimport
                                    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tabbild, m_dbSPPTabelle);
                                    // Verriegelungen berechnen innerhalb UploadFinished Event
                                    m_bVerriegelungenBerechnen = false;
                                }
                            }
                        }
                        else
                        {
                            //Datenabbild ungültig
                            tabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            // Unusable image file: tabbild becomes blank, a message is shown, and
                            // the online conversion flag is turned off for PreReadDirectoryOnline.
                            CWPFLanguageResourceManager pLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            string strMeldung = "";
                            string strButton = pLang.getString("strVersionConvertButton");
                            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strMeldung);
                            CommonWPFControls.CMessageBox.Show(strMeldung, strButton, MessageBoxButtons.OK);
                            m_bConversionOnline = false;
                        }
                        // Generating from the tree first fills the image (blank, merged or
                        // converted) with the current tree values before interlocks are computed
                        // and imported.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tabbild, m_dbSPPTabelle);
                            RENVOTIX_308.RENVOTIXGetVerriegelungen(ref tabbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tabbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            // Beim nächsten Mal wieder berechnen
                            m_bVerriegelungenBerechnen = true;
                        }
                        // Parameters flagged as hidden get their default values after every read
                        // path that reaches this point.
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else if (nAction == TTV4Action.ReadMemoryModule)
                {
                    // zur Onlinereset-Kennzeichnung alle Werte mit 2 zurücksetzen
                    foreach (ITreeItem item in a_data)
                    {
                        // Each item is handled in its own try, so one failing item does not stop
                        // the rest.
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // Only these six communication items are touched, and only when
                                // their value is exactly "0"; any other value is left as read.
                                if (item.communicationItem == "178"
                                    || item.communicationItem == "181"
                                    || item.communicationItem == "184"
                                    || item.communicationItem == "361"
                                    || item.communicationItem == "364"
                                    || item.communicationItem == "367"
                                )
                                {
                                    if (item.Value == "0")
                                    {
                                        item.Value = "2";
                                    }
                                }
                            }
                        }
                        catch (Exception) { };
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (nAction == TTV4Action.LoadFile)
                {
                    // 1. Event auf Prozess VorLadeEvent : Parameterkonsistenzen reinschreiben ===================
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // First pass of a file load: the old-format flag is cleared and the
                        // indicator item is set to "10" before the file data arrives.
                        m_bGeladeneDateiFormat422 = false;

                        // 5573.2 nachträgliche Konsistenz
                        foreach (ITreeItem treeItem in a_data)
                        {
                            // Only the first item with this name is set; the loop stops there.
                            if (treeItem.name == "NEUEVERSION432INDIKATOR")
                            {
                                treeItem.Value = "10";
                                break;
                            }
                        }

                        // The interlock flag stays false until the second pass sets it to true
                        // again.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    // 2. Event auf Prozess NachLadeEvent : TVA zur Datenbankkorrektur Laden, Verriegelungen und Kompatibilitätsfeld abfragen =========
                    else
                    {
                        // Second pass: resets the toggle so the next load starts again with a
                        // first pass.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        // IDs present in the loaded file decide between the three paths below.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile pdataLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> liIdsInFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(pdataLoadedFile);
                        // A file holding nothing but parameter 9999 is restored from its
                        // compressed image instead of from individual values.
                        if (liIdsInFile[0] == "9999" && liIdsInFile.Count == 1)
                        {
                            // nur Parameter ID 9999 in Trofile
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // The compressed string is the value that now sits in parameter
                                // 9999 of the tree.
                                byte[] pAbbild = AppDatenaustausch.GetAbbildFromCompressedString(((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value);
                                RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // The decompressed bytes go to the start of a blank image; bytes
                                // past their length keep what the blank image holds.
                                Buffer.BlockCopy(pAbbild, 0, stAbbild.aDatentraegerabbild, 0, pAbbild.Length);
                                RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
                                // Verriegelungen berechnen innerhalb UploadFinished Event
                                m_bVerriegelungenBerechnen = false;
                                                                
                                // für Anlagenschatten
                                IBaseParameter pAnlagenNummer = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                                int nVersion = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2]).intValue;
                                int nAnlage1 = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8]).intValue;
                                int nAnlage0 = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6]).intValue;
                                int nAnlage = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5]).intValue;
                                Utility.SetShadowAnlage(pAnlagenNummer, nVersion, nAnlage1, nAnlage0, nAnlage);

                            }

                        }
                        else
                        {
                            // Konsistenzprüfung
                            foreach (ITreeItem treeItem in a_data)
                            {
                                // Finding "10", the value the first pass wrote, marks the loaded
                                // file as the older format; either way the indicator goes back to
                                // its default.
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

                            // nachträgliche Konsistenzen 5573.1 321
                            if (m_bGeladeneDateiFormat422)
                            {
                                List<string> liKonsistenzEdit = new List<string>();
                                int nItemID = 0;
                                int nState = 0;

                                // Row 0 is the header: the columns named "StateEx" and "Item" give
                                // the indexes used below, and both stay 0 if a column is missing.
                                for (int i = 0; i < pdataLoadedFile.lilisParameterItems[0].Count; i++)
                                {
                                    if (pdataLoadedFile.lilisParameterItems[0][i] == "StateEx")
                                    {
                                        nState = i;
                                    }
                                    else if (pdataLoadedFile.lilisParameterItems[0][i] == "Item")
                                    {
                                        nItemID = i;
                                    }
                                }

                                // Collects the Item of each row whose state column reads "edit";
                                // the header row does not match and adds nothing.
                                foreach (List<string> liIdsEntry in pdataLoadedFile.lilisParameterItems)
                                {
                                    if (liIdsEntry[nState] == "edit")
                                    {
                                        liKonsistenzEdit.Add(liIdsEntry[nItemID]);
                                    }
                                }

                                RENVOTIXAnbindung.Reglerabbild stAltesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                                // The older table and the older parameter list come from two XML
                                // files in the module directory.
                                Dictionary<string, DB_ENTRY> dbAltSPPTabelle = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lTreeItemsParameterEntryList = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");


                                List<string> AlleAktuellenKonsistenzIDsListe = new List<string>();
                                Dictionary<string, List<int>> AlleAktuellenKonsistenzIDsMitListenpositionen = new Dictionary<string, List<int>>();
                                // Groups list positions by consistency ID: an entry whose
                                // communication item is "&123" is stored under "123", so two such
                                // entries at positions 4 and 9 give "123" → [4, 9].
                                for (int i = 0; i < lTreeItemsParameterEntryList.Count; i++)
                                {
                                    // Konsistenzen sind mit & gekennzeichnet
                                    if (lTreeItemsParameterEntryList[i].communicationItem.Contains('&'))
                                    {
                                        string Konsistenzflag = lTreeItemsParameterEntryList[i].communicationItem.Replace("&", "");

                                        if (!AlleAktuellenKonsistenzIDsListe.Contains(Konsistenzflag))
                                        {
                                            List<int> Ablageplatzliste = new List<int>();

                                            Ablageplatzliste.Add(i);

                                            AlleAktuellenKonsistenzIDsListe.Add(Konsistenzflag);
                                            AlleAktuellenKonsistenzIDsMitListenpositionen.Add(Konsistenzflag, Ablageplatzliste);
                                        }
                                        else
                                        {
                                            AlleAktuellenKonsistenzIDsMitListenpositionen[Konsistenzflag].Add(i);
                                        }
                                    }
                                }

                                // Consistency IDs in either fixed list of RENVOTIXAnbindung are
                                // left alone; for the others the flag parameter named by the ID
                                // may be set from its members.
                                foreach (KeyValuePair<string, List<int>> KonsistenzIDNameundListeneintraege in AlleAktuellenKonsistenzIDsMitListenpositionen)
                                {
                                    if ((!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(KonsistenzIDNameundListeneintraege.Key)) && (!RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(KonsistenzIDNameundListeneintraege.Key)))
                                    {  // feste Konsistenzen bleiben unverändert

                                        bool bWurdeEditiert = false;
                                        // If any member appeared as edited in the file, the flag
                                        // keeps its current value.
                                        for (int i = 0; i < KonsistenzIDNameundListeneintraege.Value.Count; i++)
                                        {
                                            if (liKonsistenzEdit.Contains(lTreeItemsParameterEntryList[KonsistenzIDNameundListeneintraege.Value[i]].Id))
                                            {
                                                // Eine davon wurden definitiv editiert
                                                bWurdeEditiert = true;
                                                break;
                                            }
                                        }

                                        if (!bWurdeEditiert)
                                        {
                                            // Alle Konsistenzen müssen identisch sein
                                            bool bKonsistenzenIdentisch = true;

                                            // Compares each member with the next one, so a single
                                            // member counts as identical; for example members 40
                                            // and 41 both "5" with flag 123 at "0" set flag 123 to
                                            // "5".
                                            for (int i = 0; i < KonsistenzIDNameundListeneintraege.Value.Count - 1; i++)
                                            {
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(lTreeItemsParameterEntryList[KonsistenzIDNameundListeneintraege.Value[i]].Id)]).Value != ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(lTreeItemsParameterEntryList[KonsistenzIDNameundListeneintraege.Value[i + 1]].Id)]).Value)
                                                {
                                                    bKonsistenzenIdentisch = false;
                                                    break;
                                                }
                                            }

                                            if (bKonsistenzenIdentisch)
                                            {
                                                // Keine Änderung wenn Flag schon auf gleichem Wert
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(KonsistenzIDNameundListeneintraege.Key)]).Value != ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(lTreeItemsParameterEntryList[KonsistenzIDNameundListeneintraege.Value[0]].Id)]).Value)
                                                {
                                                    ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(KonsistenzIDNameundListeneintraege.Key)]).Value = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(lTreeItemsParameterEntryList[KonsistenzIDNameundListeneintraege.Value[0]].Id)]).Value;
                                                }
                                            }
                                        }
                                    }


                                }


                                // The image is built with the older layout and table and then
                                // imported with the current table.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, lTreeItemsParameterEntryList, liKonsistenzEdit, stAltesAbbild, dbAltSPPTabelle);

                                RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAltesAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAltesAbbild, m_dbSPPTabelle);
                                // Verriegelungen nicht berechnen, weil das kann zum Teil auch nicht für alte Versionen gehen
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // Still true here for files that were neither 9999-only nor of the older
                        // format; those get a full interlock pass.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild abbilderzeugen = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbilderzeugen, m_dbSPPTabelle);
                            RENVOTIX_308.RENVOTIXGetVerriegelungen(ref abbilderzeugen);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbilderzeugen, m_dbSPPTabelle);
                            //Für Listeneditoren
                            abbilderzeugen.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);


                            //Für Anlagenschatten
                            if (!liIdsInFile.Contains("8"))
                            {
                                string strFromTrofile = (AppDomain.CurrentDomain.GetData("TroFile") as TroFileManager.CTroFile).parameterData.getByTroItem("6").Value;
                                // Splits the file's item "6" into bytes: 786 (0x0312) gives 18
                                // (0x12) for parameter 6 and 3 for parameter 8; a value above
                                // 65535 makes Convert.ToUInt16 throw OverflowException.
                                UInt16 nUnsigned = Convert.ToUInt16(strFromTrofile);
                                UInt16 nUint0 = (UInt16)(nUnsigned & 0xFF);
                                UInt16 nUint1 = (UInt16)((nUnsigned & 0xFF00) >> 8);
                                ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6]).intValue = nUint0;
                                ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8]).intValue = nUint1;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                            }
                            // Values read here already include the split above when the file had
                            // no item "8".
                            IBaseParameter pAnlagenNummer = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                            int nVersion = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2]).intValue;
                            int nAnlage1 = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8]).intValue;
                            int nAnlage0 = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6]).intValue;
                            int nAnlage = ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5]).intValue;

                            ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4]).intValue = (nVersion >= 304 ? 1 : 0);
                            // Parameter 4 was just set from the version, 1 from 304 on and 0
                            // below, the same rule PostReadVersion applies on a read.
                            Utility.SetShadowAnlage(pAnlagenNummer, nVersion, nAnlage1, nAnlage0, nAnlage);

                            IBaseParameter pAnlageNeu = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5];
                            IBaseParameter pAnlageV3 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6];
                            // Parameters 5 and 6 are synchronised: without item "8" in the file,
                            // or when 5 holds "0" or "65535", 5 takes 6's value; otherwise 6 takes
                            // 5's.
                            if (!liIdsInFile.Contains("8") || (((ITreeItem)pAnlageNeu).Value == "0") || (((ITreeItem)pAnlageNeu).Value == "65535"))
                            {
                                ((ITreeItem)pAnlageNeu).Value = ((ITreeItem)pAnlageV3).Value;
                            }
                            else
                            {
                                ((ITreeItem)pAnlageV3).Value = ((ITreeItem)pAnlageNeu).Value;
                            }

                        }
                        // Runs after all three file paths, so hidden parameters show defaults
                        // after every load.
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                {
                    // Auto default: hidden parameters are reset and the method returns at once,
                    // skipping the parameter 9999 image and the steps after it.
                    if (nAction == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
                    {
                        SanityCheckGeraetAusgelesen(a_data);
                        return true;
                    }
                    else
                    {
                        // Other actions recompute interlocks only offline; online nothing happens
                        // in this branch.
                        if (!bOnlineMode)
                        {
                            if (m_bVerriegelungenBerechnen)
                            {
                                RENVOTIXAnbindung.Reglerabbild stAbbildErzeugen = new RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbildErzeugen, m_dbSPPTabelle);
                                RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAbbildErzeugen);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbildErzeugen, m_dbSPPTabelle);
                            }
                            else
                            {
                                // Beim nächsten Mal wieder berechnen
                                m_bVerriegelungenBerechnen = true;
                            }
                        }
                    }
                }
            }
            catch (Exception) { throw; }


            // Every path that did not return early rebuilds parameter 9999 from the tree's final
            // state.
            ErzeugeKomplettesAbbildFuerID9999(a_data);

            // While the language code is still empty, the application info is stored globally, the
            // language file is set and the language-changed handler is subscribed.
            if (Trovis55xx.Globals.g_strLangCode == string.Empty)
            {
                // store applicationInfo in a static Variable for later access (ability to translate connection errors)
                Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;

                // language
                CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                try
                {
                    // Failure to subscribe is shown in a message box and does not stop the method.
                    a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message + ":\r\n" + e.StackTrace);
                }
            }

            // Flags, die anzeigen dass das Device gerade ausgelesen wird
            CGlobals.g_bUpdatingAfterUploading = true;

            // Compares against the snapshot taken at the top, so a tree that was already modified
            // before this call stays modified.
            if (!bVerriegelungenSind && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
            {
                // consitency items from database should not count for modifying the device configuration
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            }

            return true;
        }

        /// <summary>
        /// Resets every parameter carrying FlagHide to its default value; other items and
        /// parameters without the flag keep their values.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach(ITreeItem item in a_data)
            {
                // Werte Speicherung(1) , ggf Editierbar(2) oder write only(4):
                if (item is IBaseParameter && (item.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
                {
                    item.Value = item.defaultValue;
                }
            }
        }

        /// <summary>
        /// Confirms the download with a yes/no question, then rewrites derived tree items from the
        /// unit's configuration: the CO info bytes as hex strings, copied coefficient blocks,
        /// flow-limit blocks, converted temperature strings and a flag byte.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strAbfrage = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strAbfrage);
            ProviderMessageBoxResultEx result = StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strAbfrage, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2);
            // No is the default button, and any result other than Yes cancels the download by
            // returning false.
            if (result != ProviderMessageBoxResultEx.Yes)
            {
                // Cancel
                return false;
            }
            bool bCo4Active = true;
            int i;
            // Only the first nine entries are used in this method.
            float[] Aprimae = new float[128];

            CDataManager m_pDataManager = new CDataManager(a_data);
            CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210 ();
            m_pUnit5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);
            m_pUnit5573_1.setup_co_daten();


            {		// anstatt DIB_CPR & CO. einfach den string in Hexzeichenpaare zerlegen
                string sTemp = "";
                byte[][] anCOInfos = Utility.CreateJaggedArray<byte[][]>(new int[] { 8, 3 });
                // Row order for the hex string: CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3;
                // PostEditFBArray_210 decodes a string into rows in this same order.
                int[] nCOID = new int[]{CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3};

                for (i = 0; i < 8; i++)
                    Array.Copy(m_pUnit5573_1.conf.info[nCOID[i]], anCOInfos[i], 3);

                sTemp = string.Empty;
                // 24 bytes become 48 hex characters: byte i comes from row i/3, column i%3, as two
                // uppercase digits, so 0x0A gives "0A".
                for (i = 0; i < 24; i++)
                {
                    string s = string.Empty;
                    s = string.Format("{0:X2}", anCOInfos[i / 3][i % 3]);
                    sTemp += s;
                }
                // zurückspulen um eine komplete Stelle
                m_pDataManager.MoveIterator(-3);		
                // Writes the 48-character string at the cursor position set just above.
                m_pDataManager.AddString(sTemp, 2, 0);


                sTemp = string.Empty;
                // CO9's three bytes reuse row 0 and give a 6-character string.
                Array.Copy(m_pUnit5573_1.conf.info[CGlobals.CO9], anCOInfos[0], 3);
                for (i = 0; i < 3; i++)
                {
                    string s = string.Empty;
                    s = string.Format("{0:X2}", anCOInfos[i / 3][i % 3]);
                    sTemp += s;
                }
                m_pDataManager.AddString(sTemp, 2, 0);
                m_pDataManager.MoveIterator(1);


                // EXTCOEIN=1, bei allen anderen =0;
                m_pDataManager.AddString(1, 2, 0);

                // With a mixer-driven hot-water circuit the source block lies 18 items ahead,
                // otherwise 9.
                bCo4Active = m_pUnit5573_1.WWmitMischer();
                Trace.WriteLine( "PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());

                // From cursor c: move to c+offset, read 9 floats (cursor c+offset+9), move back
                // offset+9 to c, write the 9 values; this copies c+18..c+26 (or c+9..c+17) onto
                // c..c+8.
                int nOffset = 0;
                if (bCo4Active == true)
                {
                    m_pDataManager.MoveIterator(18);
                    nOffset = 18;
                }
                else
                {
                    m_pDataManager.MoveIterator(9);
                    nOffset = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                }

                m_pDataManager.MoveIterator((-nOffset - 9));

                for (i = 0; i < 9; i++)
                {
                    m_pDataManager.AddString((double)Aprimae[i], 2, 0);
                }

                // parameter bewegen (EXTPWKOEFF2 + EXTEINST + 2* FB's + CONF2 + COCONTROLMAT)
                m_pDataManager.MoveIterator(18);


                // After the move above the cursor is at base b; the limit blocks are 4 items each
                // at b, b+4, b+8, b+12 and b+16, and every read below returns the cursor to b.
                bool b_PegelundDruckFlag = false;
                bool b_SummeundDruckFlag = false;
                bool b_PegelundTempFlag = false;
                bool b_SummeundTempFlag = false;
                bool b_TempundDruckFlag = false;

                // Info bits 10, 11 and 13 of CO5 and 11 and 12 of CO6 choose which block supplies
                // each limit set.
                b_PegelundDruckFlag = m_pUnit5573_1.GetInfo(CGlobals.CO5, 10);
                b_SummeundDruckFlag = m_pUnit5573_1.GetInfo(CGlobals.CO5, 11);
                b_TempundDruckFlag = m_pUnit5573_1.GetInfo(CGlobals.CO5, 13);
                b_SummeundTempFlag = m_pUnit5573_1.GetInfo(CGlobals.CO6, 11);
                b_PegelundTempFlag = m_pUnit5573_1.GetInfo(CGlobals.CO6, 12);

                // ==========================================
                // Pa1-Begrenzung holen
                // ==========================================
                if (b_PegelundDruckFlag)
                {
                    // Block at b: read into entries 0..3, then 4 back to b.
                    for (i = 0; i < 4; i++)
                    {
                        Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                    }
                    m_pDataManager.MoveIterator(-4);
                }
                else if (b_PegelundTempFlag)
                {
                    // Block at b+16: move 16, read 4 (cursor b+20), move back 20 to b.
                    m_pDataManager.MoveIterator(4 + 4 + 4 + 4);
                    for (i = 0; i < 4; i++)
                    {
                        Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                    }
                    m_pDataManager.MoveIterator(-4 - 4 - 4 - 4 - 4);
                }

                // ==========================================
                // Pa2-Begrenzung holen
                // ==========================================
                if (b_SummeundDruckFlag)
                {
                    // Block at b+4 into entries 4..7: move 4, read 4 (b+8), back 8 to b.
                    m_pDataManager.MoveIterator(4);
                    for (i = 0; i < 4; i++)
                    {
                        Aprimae[i + 4] = (float)m_pDataManager.ExtractFloat();
                    }
                    m_pDataManager.MoveIterator(-4 - 4);

                    // ==========================================
                    // Summenmessung: Pa3-Begrenzung holen
                    // ==========================================
                    if (b_TempundDruckFlag)
                    {
                        // Block at b+8 overwrites entries 0..3 that a b-block read may have
                        // filled: move 8, read 4 (b+12), back 12 to b.
                        m_pDataManager.MoveIterator(4 + 4);
                        for (i = 0; i < 4; i++)
                        {
                            Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                        }
                        m_pDataManager.MoveIterator(-4 - 4 - 4);
                    }
                }
                else if (b_SummeundTempFlag)
                {
                    // Block at b+12 into entries 4..7: move 12, read 4 (b+16), back 16 to b.
                    m_pDataManager.MoveIterator(4 + 4 + 4);
                    for (i = 0; i < 4; i++)
                    {
                        Aprimae[i + 4] = (float)m_pDataManager.ExtractFloat();
                    }
                    m_pDataManager.MoveIterator(-4 - 4 - 4 - 4);
                }

                // Entries 0..3 are written to b+20..b+23, then the cursor returns to b (20
                // forward, 4 written, 24 back).
                if (b_PegelundDruckFlag || b_PegelundTempFlag || b_TempundDruckFlag)
                {
                    m_pDataManager.MoveIterator(4 + 4 + 4 + 4 + 4);
                    for (i = 0; i < 4; i++)
                    {
                        m_pDataManager.AddString((double)Aprimae[i], 2, 0);
                        Trace.WriteLine(String.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, Aprimae[i]));
                    }
                    m_pDataManager.MoveIterator(-4 - 4 - 4 - 4 - 4 - 4);
                }
                // Entries 4..7 are written to b+24..b+27, then the cursor returns to b (24
                // forward, 4 written, 28 back).
                if (b_SummeundDruckFlag || b_SummeundTempFlag)
                {
                    m_pDataManager.MoveIterator(4 + 4 + 4 + 4 + 4 + 4);
                    for (i = 0; i < 4; i++)
                    {
                        m_pDataManager.AddString((double)Aprimae[i + 4], 2, 0);
                        Trace.WriteLine(String.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, Aprimae[i + 4]));
                    }
                    m_pDataManager.MoveIterator(-4 - 4 - 4 - 4 - 4 - 4 - 4);
                }

                // Pa3
                // ==========================================
                // Temperaturen: Komma-Ersatzzeichen umsetzen
                // ==========================================
                m_pDataManager.MoveIterator(4 + 4 + 4 + 4 + 4 + 4 + 4);
                // After moving 28 to b+28, each of three strings is read, uppercased, given a
                // comma for each 'P' and written back in place, so "12p5" becomes "12,5".
                for (i = 0; i < 3; i++)
                {
                    sTemp = m_pDataManager.ExtractString();
                    sTemp = sTemp.ToUpper();
                    sTemp = sTemp.Replace('P', ',');
                    m_pDataManager.MoveIterator(-1);
                    m_pDataManager.AddString(sTemp, 2, 0);
                    Trace.WriteLine(String.Format("PostEditNumber  {0}", sTemp));
                }

                // Two ints follow the strings; the second is read only to move the cursor, which
                // is why the rewind below is 2.
                int nFlags = m_pDataManager.ExtractInt();

                m_pDataManager.ExtractInt();
                // The cast keeps the low 8 bits: 0x1234 gives 0x34 (52).
                int nFlags2 = (byte)nFlags;


                // The cursor returns to the first of the two ints, which receives the low byte.
                m_pDataManager.MoveIterator(-2);
				m_pDataManager.AddString(nFlags2, 2, 0);
			}
            return true;
        }
        /// <summary>
        /// Derives the version text from the version number and writes it into the second item.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            Int32 nVersion = m_pDataManager.ExtractInt();
            string strVersion = m_pDataManager.ExtractString();

            TTV4Action nAction = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            System.Diagnostics.Trace.WriteLine("PostReadVersion: action " + nAction.ToString());

            IBaseParameter pAnlagenNummer = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];


            // Only a Read action sets parameter 4, 1 for version 304 and above and 0 below.
            if (nAction == TTV4Action.Read)
            {
                ((ITreeItem)pAnlagenNummer).intValue = (nVersion >= 304 ? 1 : 0);
            }

            // Below 300 the text becomes the plain number, so 250 is shown as "250".
            if (nVersion < 300)
            {
                strVersion = nVersion.ToString();
            }

            //Read Max EEProm Address Fehlerspeicher Name
            m_pDataManager.ExtractInt();
            // These ints are read only to move the cursor and are not used.
            m_pDataManager.ExtractInt();
            m_pDataManager.ExtractInt();

            // Resets to the first item and moves one, so the text goes into the item at index 1.
            m_pDataManager.InitIterator();
            m_pDataManager.MoveIterator(1);
            m_pDataManager.AddString(strVersion, 2, 0);
            return true;
        }

        /// <summary>
        /// Decodes a hex string into CO9's three info bytes, recomputes the CO data and writes one
        /// value per function block of each CO back into the tree, each with a lock when the
        /// block's state is false.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i = 0;
            byte[][] anCOInfos = Utility.CreateJaggedArray<byte[][]>(new int[] { 5, 3 });

            CDataManager m_pDataManager = new CDataManager(a_data);
            CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
            m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);

            m_pDataManager.InitIterator();
            // The hex string and the pump-type flag sit at indexes 334 and 335 from the start.
            m_pDataManager.MoveIterator(334);

            string strBitArray = m_pDataManager.ExtractString();
            // Read here, but in this variant the online mode, not this flag, decides whether the
            // configuration data is updated.
            bool bPumtype = (0 != m_pDataManager.ExtractInt());

            bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strBitArray));

            // All 15 bytes start at 0, so a short string leaves the remaining bytes zero.
            Utility.FillArray2<byte>(anCOInfos, 0, new int[] { 5, 3 });

            int nLength = strBitArray.Length / 2;
            //=== gesamten String von Pos 0 bis X bitweise umsetzen 
            System.Diagnostics.Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));

            // Pair i goes to row i/3, column i%3; Convert.ToByte with base 16 throws
            // FormatException for a pair that is not hex.
            for (i = 0; i < nLength; i++)
            {
                string str = strBitArray.Substring((i * 2), 2);
                anCOInfos[i / 3][i % 3] = Convert.ToByte(str, 16);	//toint
            }
            // 3. Byte im Konfigbereich ist frei... zumindest bei 5573 
            Array.Copy(anCOInfos[0], m_pUnit5573_1.conf.info[CGlobals.CO9], 3);
            // Only the first three decoded bytes reach the unit (CO9) before the CO data is
            // recomputed.
            m_pUnit5573_1.setup_co_daten();
            m_pDataManager.InitIterator();


            // Values are written in this order from index 0 on, so the layout of a_data must match
            // these loops exactly; CO5 starts at F00, the others at F01.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO1, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO2, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO4, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO5, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO6, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, m_pUnit5573_1.GetInfoInt(CGlobals.CO7, i)));
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO7, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, m_pUnit5573_1.GetInfoInt(CGlobals.CO9, i)));
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO9, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }


            // Five items after the function-block values are skipped before the sensor data is
            // written.
            m_pDataManager.MoveIterator(5);
            m_pUnit5573_1.UpdateFuehlerData(ref m_pDataManager);
            // PumpenTyp wird nicht aktualisiert
            if (bOnlineMode)
            {
                // Configuration data is written only when online.
                m_pUnit5573_1.UpdateConfData(ref m_pDataManager);
            }

            return true;
        }

        /// <summary>
        /// Decodes a hex string of up to 24 bytes into the info bytes of eight COs, recomputes the
        /// CO data and writes each function block's value and lock back into the tree.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i = 0;

            byte[][] anCOInfos = Utility.CreateJaggedArray<byte[][]>(new int[] { 8, 3 });

            CDataManager m_pDataManager = new CDataManager(a_data);
            CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
            m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);

            m_pDataManager.InitIterator();
            m_pDataManager.MoveIterator(334);

            string strBitArray = m_pDataManager.ExtractString();
            bool bPumptype = (0 != m_pDataManager.ExtractInt());

            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strBitArray));

            Utility.FillArray2<byte>(anCOInfos, 0, new int[] { 8, 3 });
            int nLength = strBitArray.Length / 2;
            //=== gesamten String von Pos 0 bis X bitweise umsetzen 
            System.Diagnostics.Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
            // Same decoding as PostEditFBArrayEx_210, with eight rows of three bytes, so a
            // 48-character string fills every row.
            for (i = 0; i < nLength; i++)
            {
                string str = strBitArray.Substring((i * 2), 2);
                anCOInfos[i / 3][i % 3] = Convert.ToByte(str, 16);	//toint
            }
            // 9. Byte im Konfigbereich ist frei... zumindest bei 5573 und 5577

            int[] nCOID = new int[]{CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3};

            // Rows go to CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3, the same order
            // CheckBeforeDownload_190 uses when packing.
            for (i = 0; i < 8; i++)
                Array.Copy(anCOInfos[i], m_pUnit5573_1.conf.info[nCOID[i]], 3);
            m_pUnit5573_1.setup_co_daten();
            m_pDataManager.InitIterator();

            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                m_pDataManager.EnableLock( !(m_pUnit5573_1.GetState(CGlobals.CO1, i) ));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO2, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO4, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO5, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            // CO6 fb0 wird immer versteckt gehalten
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO6, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, m_pUnit5573_1.GetInfoInt(CGlobals.CO7, i)));
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO7, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, m_pUnit5573_1.GetInfoInt(CGlobals.CO9, i)));
                m_pDataManager.EnableLock(!(m_pUnit5573_1.GetState(CGlobals.CO9, i)));
                m_pDataManager.AddString(m_pUnit5573_1.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            m_pDataManager.MoveIterator(5);
            m_pUnit5573_1.UpdateFuehlerData(ref m_pDataManager);
            // Here the pump-type flag read above decides whether configuration data is written.
            if (bPumptype)
            {
                m_pUnit5573_1.UpdateConfData(ref m_pDataManager);
            }

            return true;
        }

        /// <summary>
        /// Combines the selection value with the special-flags mask and writes the mask back to the
        /// second item and to the global.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            int nWahlBit = m_pDataManager.ExtractInt();      // EEP-Wert
            int nSonderFlags = m_pDataManager.ExtractInt();  // EEP-Wert


            // With selection 0, bit 0x20 is cleared: 0x25 gives 0x05, and 0x05 stays 0x05.
            if (nWahlBit == 0)
            {
                nSonderFlags = (nSonderFlags & 0x20) == 0 ? nSonderFlags | nWahlBit : nSonderFlags & ~0x20;
            }
            else
            {
                // Otherwise the selection is ORed in: selection 0x20 with mask 0x05 gives 0x25.
                nSonderFlags |= nWahlBit;
            }
            String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nWahlBit, nSonderFlags);
            // After two reads the cursor is at index 2; one back puts the write on the mask's own
            // item.
            m_pDataManager.MoveIterator(-1);
            m_pDataManager.AddString(nSonderFlags, 2, 0);
            CGlobals.g_intSonderFlags_200 = nSonderFlags;


            return true;
        }
        /// <summary>
        /// Splits one register value into 0/1 flags for the items that follow it.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Maps a logical index to a bit number; only indexes 9, 10 and 16 (bits 8, 9 and 14)
            // are used below.
            int[] n_pSNRBytePos = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 }; // -1 = SynchroFlag und Schleichmenge !!
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            int nEepWert = m_pDataManager.ExtractInt();

            String.Format("{0:X2}", nEepWert); // EEP-Wert

            // Example: 0x2100 (bits 8 and 13) gives 1, 0, 0 for the first three items, then after
            // the skipped item 1, 0, 1.
            m_pDataManager.AddString(((nEepWert & (1 << n_pSNRBytePos[9])) != 0 ? 1 : 0), 2, 0);    // DIG_SUM
            m_pDataManager.AddString(((nEepWert & (1 << n_pSNRBytePos[16])) != 0 ? 1 : 0), 2, 0);   // EXTERN
            m_pDataManager.AddString(((nEepWert & (1 << n_pSNRBytePos[10])) != 0 ? 1 : 0), 2, 0);   // DIG_TEMP

            // One item is left unchanged between the two groups.
            m_pDataManager.MoveIterator(1);     // WWExtern bedingt

            m_pDataManager.AddString(((nEepWert & (1 << n_pSNRBytePos[9])) != 0 ? 1 : 0), 2, 0);    // DIG_SUM-Bedingung
            // The literals test bits 12 (4096) and 13 (8192).
            m_pDataManager.AddString(((nEepWert & 4096) != 0 ? 1 : 0), 2, 0);	                    // DIG_TEMP2
            m_pDataManager.AddString(((nEepWert & 8192) != 0 ? 1 : 0), 2, 0);                       // DIG_PRESS

            return true;
        }
        /// <summary>
        /// Offers a selection dialog for the value in item 0 and, from database version 200, can
        /// also set the special-flags-2 bit and a bit in the second register value through a second
        /// dialog.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int m_nIndex = 0;
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            String.Format("{0}", m_pDataManager.GetCount());

            CComboEditDlg pDlg = new CComboEditDlg();
            // Item 0 holds the value; item 1 is skipped, and items 2, 3, 4 and 6 hold the dialog
            // text, bit number, register value and flags, item 5 being skipped.
            string val = m_pDataManager.ExtractString();
            m_pDataManager.ExtractString();
            string sDbVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strText = m_pDataManager.ExtractString();
            int EEP1 = m_pDataManager.ExtractInt();
            int EEP2 = m_pDataManager.ExtractInt();
            m_pDataManager.ExtractInt();
            String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            // After these reads the cursor is at index 7, where the choice pairs begin.
            CGlobals.g_intSonderFlags2_200 = m_pDataManager.ExtractInt();
            String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int nCount = 0;
            bool bFoundIt = false;
            // Before version 200 four items are skipped, so the two choice pairs come from indexes
            // 11..14.
            if (Int32.Parse(sDbVersion) < 200)
            {
                m_pDataManager.MoveIterator(4);
                nCount = 4;
                for (; 0 != nCount; nCount -= 2)        // für XML-Einträge "Item" & "Value"
                {
                    string strItem = m_pDataManager.ExtractString();
                    string strValue = m_pDataManager.ExtractString();
                    try
                    {
                        // Each pair is item text and value; a duplicate text makes Add throw
                        // ArgumentException, which is ignored in this branch and shown in a
                        // message box in the other.
                        pDlg.m_dataMap.Add(strItem, strValue);
                        if (string.Compare(strValue, val) == 0)
                        {
                            bFoundIt = true;
                        }
                    }
                    catch (ArgumentException) { };
                }
                if (!bFoundIt)
                {
                    m_nIndex = Int32.Parse(val);
                }
                pDlg.m_strChoice = string.Format("{0}", val);
                pDlg.m_strText = string.Format("{0}", strText);
                pDlg.ShowDialog();
                if (pDlg.DialogResult.GetValueOrDefault())
                {
                    val = string.Format("{0}", pDlg.m_strChoice);
                }
            }
            else
            {
                // Komplexere Verriegelung seit V2.00 !!!	
                nCount = 4;
                // From version 200 the two pairs come from indexes 7..10.
                for (; 0 != nCount; nCount -= 2)        // für XML-Einträge "Item" & "Value"
                {
                    string strItem = m_pDataManager.ExtractString();
                    string strValue = m_pDataManager.ExtractString();
                    try
                    {
                        pDlg.m_dataMap.Add(strItem, strValue);

                        if (string.Compare(strValue, val) == 0)
                        {
                            bFoundIt = true;
                        }
                    }
                    catch (ArgumentException e)
                    {
                        System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                    };
                }

                pDlg.m_strChoice = string.Format("{0}", val);
                pDlg.m_strText = string.Format("{0}", strText);
                pDlg.ShowDialog();
                if (pDlg.DialogResult.GetValueOrDefault())
                {
                    val = string.Format("{0}", pDlg.m_strChoice);
                    // A non-zero choice clears bit 0 of the flags; choice 0 sets it and opens a
                    // second dialog for the register bit.
                    if (Int32.Parse(val) != 0)
                    {
                       CGlobals.g_intSonderFlags2_200 &= ~0x01;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 0x01;
                        // SP_SIGW muss auch aktiviert werden
                        string sSIG_W_Aktiv = string.Format("{0}", (((EEP2 & (1 << EEP1)) != 0) ? 1 : 0));

                        String.Format("{0}  {1:X4}", sSIG_W_Aktiv, EEP2);
                        // The preselection is the bit numbered by item 3 in the item 4 value: bit
                        // 3 and 0x0008 give "1"; the choices come from indexes 11..14.
                        nCount = 4;
                        bFoundIt = false;
                        pDlg = new CComboEditDlg();
                        pDlg.m_dataMap.Clear();
                        for (; 0 != nCount; nCount -= 2)        // für XML-Einträge "Item" & "Value"
                        {
                            string strItem = m_pDataManager.ExtractString();
                            string strValue = m_pDataManager.ExtractString();
                            try
                            {
                                pDlg.m_dataMap.Add(strItem, strValue);
                                if (string.Compare(strValue, sSIG_W_Aktiv) == 0)
                                {
                                    bFoundIt = true;
                                }
                            }
                            catch (ArgumentException e)
                            {
                                System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                            };
                        }
                        pDlg.m_strChoice = string.Format("{0}", sSIG_W_Aktiv);
                        pDlg.m_strText = string.Format("{0}", strText);
                        pDlg.ShowDialog();
                        if (pDlg.DialogResult.GetValueOrDefault())
                        {
                            sSIG_W_Aktiv = string.Format("{0}", pDlg.m_strChoice);

                            //SP_SIG_W_Aktiv=1 :neues Schleichmengenbit setzen
                            String.Format("user choice={0}", sSIG_W_Aktiv);
                            // Choice 0 clears that bit (0x0008 becomes 0), any other choice sets
                            // it; the result is written to item 4.
                            if (Int32.Parse(sSIG_W_Aktiv) == 0)
                            {
                                var val2 = (EEP2 & ~(1 << EEP1));
                                EEP2 = val2;
                            }
                            else
                            {
                                var val2 = (EEP2 | (1 << EEP1));
                                EEP2 = val2;
                            }

                            m_pDataManager.InitIterator();
                            m_pDataManager.MoveIterator(4);
                            m_pDataManager.AddString(EEP2, 2, 0);
                        }
                    }


                }
            }
            // The chosen value goes to item 0 and the flags to item 6, the item they were read
            // from.
            m_pDataManager.InitIterator();
            m_pDataManager.AddString(val, 2, 0);
            m_pDataManager.MoveIterator(5);
            m_pDataManager.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }


        /// <summary>
        /// Turns a stored value into display text by looking it up in up to two (text, value)
        /// pairs; an unmatched value is returned unchanged.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            string val = m_pDataManager.ExtractString();
            m_pDataManager.ExtractString();

            string sDbVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String.Format("Value To Convert({0}", val); // EEP-Wert

            int nCount = m_pDataManager.GetCount();
            // After the two reads the cursor is at index 2, so the pairs start at index 3, or at
            // index 7 below version 200; the count read above is replaced by 4.
            m_pDataManager.MoveIterator(1);

            if (Int32.Parse(sDbVersion) < 200)
            {
                m_pDataManager.MoveIterator(4);  // Ges-CV
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }

            string strDeType = "";
            string strEType = "";
            bool bFoundIt = false;

            // With pairs ("A","0") and ("B","1") a value of "1" returns "B".
            while (nCount != 0)        // für XML-Einträge "Item" & "Value"
            {
                strDeType = m_pDataManager.ExtractString();     //  strDeType,strEType
                strEType = m_pDataManager.ExtractString();

                if (strEType.CompareTo(val) == 0)
                {
                    bFoundIt = true;
                    break;
                }
                nCount -= 2;
            }

            if (bFoundIt)
            {
                String.Format("Value({0})   {1} --> {2}", val, strDeType, strEType);
                val = strDeType;
            }

            var result = new TConvertInResult()
            {
                iconIndex = -1,
                Value = val
            };
            return result;
        }
        /// <summary>
        /// Inverse of ConvertSchleichMengBegrToProcessed: matches the display text against the
        /// first item of each pair and returns the second.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            String val = m_pDataManager.ExtractString();
            m_pDataManager.ExtractString();

            string sDbVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();


            String.Format("Value To Convert({0}", val); // EEP-Wert

            int nCount = m_pDataManager.GetCount();
            m_pDataManager.MoveIterator(1);


            if (Int32.Parse(sDbVersion) < 200)
            {
                m_pDataManager.MoveIterator(4);  // Ges-CV
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }

            string strDeType = "";
            string strEType = "";
            bool bFoundIt = false;

            while (nCount != 0)        // für XML-Einträge "Item" & "Value"
            {
                strDeType = m_pDataManager.ExtractString();     //  strDeType,strEType
                strEType = m_pDataManager.ExtractString();
                if (strDeType.CompareTo(val) == 0)
                {
                    bFoundIt = true;
                    break;
                }
                nCount -= 2;
            }

            String.Format(" Reverse Value({0})  {1} --> {2}", val, strDeType, strEType);
            if (bFoundIt)
            {
                val = strEType;
            }

            return val;
        }

            /// <summary>
            /// Berechnung des Systemtyps aus der Wahlbox der Grundausstattung (seit SW1.60)
            /// </summary>
            public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Recomputes the special-flags mask from the visible selection value and writes it to
            // the hidden parameter after the common data is refreshed.
            CDataManager m_pDataManager = new CDataManager(a_data);
            CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
            m_pUnit5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);


            // vorher Grundeinstellung aktuelle Bitmaske holen
            int nWahlBit = m_pDataManager.ExtractInt();      // Wert des sichtbaren Parameters
            // Any non-zero selection clears bit 0x02 (0x03 gives 0x01); zero sets it (0x01 gives
            // 0x03).
            int nSonderFlags = m_pDataManager.ExtractInt();  // Wert des versteckten Parameters
                                                             // neue Einstellung Grundausstattung
            if (nWahlBit != 0)
            {
                nSonderFlags = (nSonderFlags & 0x02) == 0 ? nSonderFlags : nSonderFlags & ~(0x02);
            }
            else
            {
                nSonderFlags |= 0x02;
            }
            // The global is updated before setup_co_daten and UpdateCommonData run.
            CGlobals.g_intSonderFlags_200 = nSonderFlags;
            m_pUnit5573_1.setup_co_daten();
            m_pUnit5573_1.UpdateCommonData(ref m_pDataManager);
            // The mask is written one item after the point where UpdateCommonData left the cursor.
            m_pDataManager.MoveIterator(1);
            m_pDataManager.AddString(nSonderFlags, 2, 0);   // versteckten Parameter von außen aktualisieren

            return true;
        }


        /// <summary>
        /// Reconciles a value with one bit of a register value and writes the value, the bit and
        /// the register back into the tree.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            // This float only moves the cursor past item 0; the version is then taken from the
            // database instead.
            float sDbVersion = (float)m_pDataManager.ExtractFloat();

            sDbVersion = (float)a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            

            int val;
            // Item 1 holds the value; from version 200 a value of 0 ends the method without
            // changes.
            val = m_pDataManager.ExtractInt();     // = 0=>Schleichmenge, != 0 : bzw Anzeigenummer der alternativen Handlung Listeparameter ladbar aus EEprom

            if (val == 0 && (sDbVersion >= 200))
            {
                return true;     // kein required=false !!
            }
            else
            {
                // Skips item 2; items 3 to 6 hold the bit number, register value, address and the
                // count of items to fill.
                m_pDataManager.MoveIterator(1);

                int n_pSNRBytePos, nEepWert, nEepAdresse;
                n_pSNRBytePos = m_pDataManager.ExtractInt();
                nEepWert = m_pDataManager.ExtractInt();
                nEepAdresse = m_pDataManager.ExtractInt();
                int length = m_pDataManager.ExtractInt();

                //  PreWriteDevice & Auslesen --> Value wird nicht von bDigOrVde abhängig gemacht. Value wird von Bit abhängig gemacht.
                if (sDbVersion >= 200)
                    val = (nEepWert & (1 << n_pSNRBytePos)) != 0 ? 1 : 0;

                // The formatted text is built and not used.
                if (length != 0)
                {
                    String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, val);
                }

                // Writes the value into the next "length" items, indexes 7 onward.
                while (length > 0)
                {
                    m_pDataManager.AddString(val, 2, 0);            // Ignoriert Fehlkunstwert von DigOrVde und trägt den OnlineValue ein.., für alle length Elemente
                    length--;                                       //
                }

                // From version 200 the value came from the bit itself, so the register is
                // unchanged; below 200 the value sets or clears the bit.
                if (val == 0)
                {
                    nEepWert &= ~(1 << n_pSNRBytePos);
                }
                else
                {
                    nEepWert |= (1 << n_pSNRBytePos);
                }
                // SIG_W_Aktiv aus der SW1.60 , das an sichtbarer Stelle (Createdialog) dafür sorgt, 
                // für von einander unabhängig einstellbare Ansteuerung 
                m_pDataManager.InitIterator();
                // Item 2 receives the bit as 0/1 and item 4 the register value; example: bit 5
                // with 0x21 gives value 1, item 2 = 1, item 4 = 0x21.
                m_pDataManager.MoveIterator(2);
                m_pDataManager.AddString(((nEepWert & (1 << n_pSNRBytePos)) != 0 ? 1 : 0), 2, 0);		// Bevorzugt Schleichmengenbit

                // noch aus Konsistenz die dazugehörige INDEX-Zahl reingeben:
                m_pDataManager.MoveIterator(1);
                m_pDataManager.AddString(nEepWert, 2, 0);
                m_pDataManager.MoveIterator(2);
                String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nEepWert, val);
            }
            return true;
        }


        /// <summary>
        /// Adds the bit for the user level to the special-flags mask and writes the relay bit and
        /// the mask back.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            int nSonderFlags = m_pDataManager.ExtractInt();         // aktuelle Bitmaske
            int EEP2 = m_pDataManager.ExtractInt();                 // aktuelle Bitmaske
            int m_nUserLevel = a_applicationInfo.getDatabase().userLevel;
            // Keeps only bit 0x20 of the mask: 0x25 gives 0x20, 0x05 gives 0.
            int nRelaisAbfrageBit = (nSonderFlags & 0x20) != 0 ? 0x20 : 0;

            // User levels 1 and 3 give 1, every other level 0; only a 1 is ORed into the mask.
            switch (m_nUserLevel)
            {       // ausser AUTO hat der 4-Extkommodul nur im Fachmann+ relevant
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
            nSonderFlags |= CGlobals.g_intExtKurzAdap_200;
            }
            // Written to index 2, after the two values read; the mask then goes to index 0, so
            // mask 0x20 at level 3 gives 32 and 0x21.
            m_pDataManager.AddString(nRelaisAbfrageBit, 2, 0);					// RelaisAbfrage, von ganz außen, darf nicht halberwegs sein
            m_pDataManager.InitIterator();
            m_pDataManager.AddString(nSonderFlags, 2, 0);						// Rest von außen, versteckte Parameter von außen aktualisieren

            return true;
        }


        /// <summary>
        /// Normalises the switch-over value: 0x81 and 0x82 become 0x80, 1 and 2 become 0, written
        /// back in place; any other value is left and kept in the global as read.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            // EEP-Wert
            CGlobals.g_intTarifUmSchaltung_200 = m_pDataManager.ExtractInt();    // Zeit-oder Schalter
            if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82)
            {    //  (Fremdschalter)
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                m_pDataManager.MoveIterator(-1);
                m_pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {    //  (Zeit)
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                m_pDataManager.MoveIterator(-1);
                m_pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        /// <summary>
        /// Reads the first item and returns true; nothing is written.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            m_pDataManager.ExtractString();      // 3 Datenbytes, Werteingabe=PostEditFerienZeitraum

            return true;
        }

        /// <summary>
        /// Copies item 0 into the global and writes its bit 0 to item 1, so 0x05 gives 1.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            CGlobals.g_intSonderFlags2_200 = m_pDataManager.ExtractInt();   // versteckte Parameter von außen aktualisieren

            m_pDataManager.AddString(CGlobals.g_intSonderFlags2_200 & 0x01, 2, 0);      //  EXTSIGWAHL				

            return true;
        }

        /// <summary>
        /// Stores start and stop times and calls EnableLock with true whenever the two differ.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            CGlobals.g_intStartZeit_200 = m_pDataManager.ExtractInt();
            CGlobals.g_intStopZeit_200 = m_pDataManager.ExtractInt();
            m_pDataManager.EnableLock((CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200) ? true : false);

            return true;
        }

        /// <summary>
        /// Stores the limit in one of two globals chosen by the flag in item 0.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            int bHkOrWw = m_pDataManager.ExtractInt();
            double dwGrenzWert = m_pDataManager.ExtractFloat();

            if (bHkOrWw != 0)
            { // es ist ein wasserseitiger WM
                // The cast truncates toward zero, so 12.9 is stored as 12.
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dwGrenzWert;
            }
            else
            { // es ist ein wärmeseitiger WM
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dwGrenzWert;
            }

            return true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the opposite early exit, the
        /// version read from item 0, and the address also written back.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            float sDbVersion = (float)m_pDataManager.ExtractFloat();
            int val;
            val = m_pDataManager.ExtractInt();     // = 0=>Schleichmenge, != 0 : bzw Anzeigenummer der alternativen Handlung Listeparameter ladbar aus EEprom

            // From version 200 a non-zero value ends the method; it goes on for 0 or for older
            // versions.
            if (val != 0 && (sDbVersion >= 200))
            {
                return true;     // kein required=false !!
            }
            else
            {
                // Same layout as the edit handler: items 3 to 6 are bit number, register value,
                // address and count.
                m_pDataManager.MoveIterator(1);

                int n_pSNRBytePos, nEepWert, nEepAdresse, length;
                n_pSNRBytePos = m_pDataManager.ExtractInt();
                nEepWert = m_pDataManager.ExtractInt();
                nEepAdresse = m_pDataManager.ExtractInt();
                length = m_pDataManager.ExtractInt();

                //  PreWriteDevice & Auslesen --> Value wird nicht von bDigOrVde abhängig gemacht. Value wird von Bit abhängig gemacht.
                if (sDbVersion >= 200)
                {
                    val = (nEepWert & (1 << n_pSNRBytePos)) != 0 ? 1 : 0;
                }

                if (length != 0)
                {
                    String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), val);
                }

                while (length > 0)
                {
                    m_pDataManager.AddString(val, 2, 0);            // Ignoriert Fehlkunstwert von DigOrVde und trägt den OnlineValue ein.., für alle length Elemente
                    length--;                                       //
                }

                if (val == 0)
                {
                    nEepWert &= ~(1 << n_pSNRBytePos);
                }
                else
                {
                    nEepWert |= (1 << n_pSNRBytePos);
                }
                // SIG_W_Aktiv aus der SW1.60 , das an sichtbarer Stelle (Createdialog) dafür sorgt, 
                // für von einander unabhängig einstellbare Ansteuerung 
                m_pDataManager.InitIterator();
                m_pDataManager.MoveIterator(2);
                m_pDataManager.AddString(((nEepWert & (1 << n_pSNRBytePos)) != 0 ? 1 : 0), 2, 0);		// Bevorzugt Schleichmengenbit

                // noch aus Konsistenz die dazugehörige INDEX-Zahl reingeben:
                m_pDataManager.MoveIterator(1);
                m_pDataManager.AddString(nEepWert, 2, 0);
                // The address goes to item 5, right after the register value in item 4.
                m_pDataManager.AddString(nEepAdresse, 2, 0);
                String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nEepWert, val);
            }
            return true;
        }

        /// <summary>
        /// Keeps the low four bits of the reading-mode value and locks unless flag 2, mode 1 and
        /// CO6 function block F10 coincide.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager m_pDataManager = new CDataManager(a_data);
                CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
                m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);
                m_pUnit5573_1.setup_co_daten();
                m_pUnit5573_1.UpdateCommonData(ref m_pDataManager);

                int flag = m_pDataManager.ExtractInt();
                int val = m_pDataManager.ExtractInt();

                // Keeps bits 0..3: 0x35 gives 5.
                val = val & 0xf;        // bits1-3 Mode 4-7 Energy

                // Steps back one item so the masked value replaces the value just read.
                m_pDataManager.MoveIterator(-1);
                m_pDataManager.AddString(val, 0, 16388);

                // EnableLock gets false, so no lock, only when the flag is 2, the masked value is
                // 1 and CO6 F10 is set.
                m_pDataManager.EnableLock(!(flag == 2 && val == 1 && (m_pUnit5573_1.GetInfo(CGlobals.CO6, CGlobals.F10) == true)));
                return true;
            }
            catch (Exception e)
            { System.Windows.MessageBox.Show("PostEditWMZ1ReadingMode_190: " + e.Message); return false; }
        }

        /// <summary>
        /// Either combines counter and tariff into the tariff item or normalises the tariff as
        /// PostWriteWMZ1TarUmSchaltung_200 does.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {

            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            bool nOn = m_pDataManager.ExtractInt() != 0;
            int nCounterVal = m_pDataManager.ExtractInt();
            int nTarif = m_pDataManager.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = nTarif;
            // When item 0 is non-zero, the low bytes are ORed: counter 0x01 with tariff 0x80 gives
            // 0x81 in item 2, while the global keeps 0x80.
            if (nOn)
            {
                // Both operands are cast to byte first, so only their low 8 bits can appear in the
                // result.
                nTarif = (byte)nCounterVal | (byte)CGlobals.g_intTarifUmSchaltung_200;
                m_pDataManager.MoveIterator(-1);
                m_pDataManager.AddString(nTarif, 2, 0);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82)
            {    //  (Fremdschalter)
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                m_pDataManager.MoveIterator(-1);
                m_pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {    //  (Zeit)
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                m_pDataManager.MoveIterator(-1);
                m_pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
            }
            catch (Exception e)
            { System.Windows.MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + e.Message); return false; }

        }

        /// <summary>
        /// Spreads eight flow-limit values into 4-item blocks chosen by the CO5/CO6 info bits and
        /// updates two global limit values.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bPa1 = false;
            bool bPa2 = false;
            bool bPa3 = false;
            bool bPa4 = false;
            bool bPa5 = false;
            bool bDownload = false;
            int i;
            double[] Aprimae = new double[8];

            CDataManager m_pDataManager = new CDataManager(a_data);
            CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
            m_pUnit5573_1.m_iUserLevel = m_pUnit5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);
            m_pUnit5573_1.setup_co_daten();

            // Info bits as in CheckBeforeDownload_190; bPa5 is used only in the trace below.
            bPa1 = m_pUnit5573_1.GetInfo(CGlobals.CO5, 10);
            bPa2 = m_pUnit5573_1.GetInfo(CGlobals.CO5, 11);
            bPa3 = m_pUnit5573_1.GetInfo(CGlobals.CO5, 13);
            bPa4 = m_pUnit5573_1.GetInfo(CGlobals.CO6, 11);
            bPa5 = m_pUnit5573_1.GetInfo(CGlobals.CO6, 12);
            m_pDataManager.ExtractInt();

            bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            // Download flag; on a download while offline the else branch only traces.
            bDownload = m_pDataManager.ExtractInt() != 0;          // PreReadDevice existiert nicht und dessen Value kann auch nicht in AboveBelowItem geschrieben werden
            if (bOnlineMode || !bDownload)
            {
                // From cursor d: move 20, read 8 values d+20..d+27 (cursor d+28), move back 28 to
                // d.
                m_pDataManager.MoveIterator(5 * 4);

                for (i = 0; i < 8; i++)
                {
                    Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, Aprimae[i]));
                }

                // Entries 1 and 5, truncated to int, become the power and flow limit globals.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)Aprimae[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)Aprimae[5];

                m_pDataManager.MoveIterator(-7 * 4);

                // Entries 0..3 go to d..d+3 and entries 4..7 to d+4..d+7, d+8..d+11 or d+12..d+15
                // by flag, the same block offsets CheckBeforeDownload_190 reads from in the other
                // direction.
                if (bPa1)
                {
                    for (i = 0; i < 4; i++)
                    {
                        m_pDataManager.AddString(Aprimae[i], 2, 0);
                    }
                    m_pDataManager.MoveIterator(-4);
                }
                if (bPa2)
                {
                    m_pDataManager.MoveIterator(4);
                    for (i = 0; i < 4; i++)
                    {
                        m_pDataManager.AddString(Aprimae[i + 4], 2, 0);
                    }
                    m_pDataManager.MoveIterator(-4 - 4);
                    if (bPa3)
                    {
                        m_pDataManager.MoveIterator(4 + 4);
                        for (i = 0; i < 4; i++)
                        {
                            m_pDataManager.AddString(Aprimae[i], 2, 0);
                        }
                        m_pDataManager.MoveIterator(-4 - 4 - 4);
                    }	// es gibt 2-strahlige Geräte ohne Temperaturmessung(z.B.MID-10)
                }
                else if (bPa4)
                {
                    // Without bPa2, bPa4 places entries 4..7 at d+12..d+15.
                    m_pDataManager.MoveIterator(4 + 4 + 4);
                    for (i = 0; i < 4; i++)
                    {
                        m_pDataManager.AddString(Aprimae[i + 4], 2, 0);
                    }
                    m_pDataManager.MoveIterator(-4 - 4 - 4 - 4);
                }

                return true;
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bPa1, bPa2, bPa4, bPa5, bDownload));
                return true;
            }
        }

        /// <summary>
        /// Repairs an out-of-range model flag and locks unless flag 2, item 145 equal to 1 and CO6
        /// F10 coincide.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager m_pDataManager = new CDataManager(a_data);
                CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
                m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);
                m_pUnit5573_1.setup_co_daten();
                m_pUnit5573_1.UpdateCommonData(ref m_pDataManager);

                int flag = m_pDataManager.ExtractInt();
                int val = m_pDataManager.ExtractInt();

                // A flag below 2 or above 5 is replaced: the value is written to index 142 and
                // used as the flag, so flag 7 with value 2 gives flag 2.
                if (flag < 2 || flag > 5)
                {
                    m_pDataManager.InitIterator();
                    m_pDataManager.MoveIterator(143 - 1);
                    m_pDataManager.AddString(val, 2, 1);
                    flag = val;
                }
                // Moves 143 and then 2 more, so the next read is the item at index 145.
                m_pDataManager.InitIterator();
                m_pDataManager.MoveIterator(144 - 1);
                m_pDataManager.MoveIterator(2);        // Draufaddieren

                int val2 = m_pDataManager.ExtractInt();

                // EnableLock gets false only when the flag is 2, item 145 is 1 and CO6 F10 is set.
                m_pDataManager.EnableLock(!(flag == 2 && val2 == 1 && (m_pUnit5573_1.GetInfo(CGlobals.CO6, CGlobals.F10) == true)));
                return true;
            }
            catch (Exception e)
            { System.Windows.MessageBox.Show("PostEditWMZ1ModelCode_190: " + e.Message); return false; }
        }

        /// <summary>
        /// Copies the nine coefficients between the active block and a block 9 or 18 items away, in
        /// the direction set by the download flag.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCo4Active = true;
            int i, nOffset;
            float[] Aprimae = new float[9];

            CDataManager m_pDataManager = new CDataManager(a_data);
            CObject5573_1_210 m_pUnit5573_1 = new CObject5573_1_210();
            m_pUnit5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_pUnit5573_1.ExtractCommonData(ref m_pDataManager);
            m_pUnit5573_1.setup_co_daten();

            m_pUnit5573_1.GetInfo(CGlobals.CO9, CGlobals.F08);
            // A mixer-driven hot-water circuit selects the distance 18 instead of 9.
            bCo4Active = m_pUnit5573_1.WWmitMischer();

            bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            bool bDownload = m_pDataManager.ExtractInt() != 0;     // PreReadDevice existiert nicht und dessen Value kann auch nicht in AboveBelowItem geschrieben werden

            System.Diagnostics.Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());

            // Download: from cursor c, items c+18..c+26 (or c+9..c+17) are copied onto c..c+8, as
            // in CheckBeforeDownload_190.
            if ((bDownload))
            {
                if (bCo4Active == true)
                {
                    m_pDataManager.MoveIterator(18);
                    nOffset = 18;
                }
                else
                {
                    m_pDataManager.MoveIterator(9);
                    nOffset = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                }

                m_pDataManager.MoveIterator(-nOffset - 9);

                for (i = 0; i < 9; i++)
                {
                    m_pDataManager.AddString((double)Aprimae[i], 2, 0);
                }
            }
            else
            {  // Online
                // Otherwise the reverse: c..c+8 are read (cursor c+9), then 9 or 0 items skipped,
                // so they are copied to c+18..c+26 or c+9..c+17.
                for (i = 0; i < 9; i++)
                {
                    Aprimae[i] = (float)m_pDataManager.ExtractFloat();
                }
                if (bCo4Active)
                    m_pDataManager.MoveIterator(9);
                else
                    m_pDataManager.MoveIterator(0);

                for (i = 0; i < 9; i++)
                {
                    m_pDataManager.AddString((double)Aprimae[i], 2, 0);
                }
            }


            return true;
        }

        /// <summary>
        /// Returns true without reading or changing any item.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }




        /// <summary>
        /// Offers the priority choices that the current configuration allows and writes the choice
        /// back to item 0.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Each key is a bit mask: 1 is RK1, 2 RK2, 4 RK3, 8 TWW, so 5 (1 + 4) is "RK1 + RK3".
            Dictionary<string, string> reglervorrang = new Dictionary<string, string>()
            {
                { "1",  "RK1" },
                { "2",  "RK2" },
                { "3",  "RK1 + RK2" },
                { "4",  "RK3" },
                { "5",  "RK1 + RK3" },
                { "6",  "RK2 + RK3" },
                { "7",  "RK1 + RK2 + RK3" },
                { "8",  "TWW" },
                { "9",  "RK1 + TWW" },
                { "10", "RK2 + TWW" },
                { "11", "RK1 + RK2 + TWW" },
                { "12", "RK3 + TWW" },
                { "13", "RK1 + RK3 + TWW" },
                { "14", "RK2 + RK3 + TWW" },
                { "15", "RK1 + RK2 + RK3 + TWW" },
            };

            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            string val; val = m_pDataManager.ExtractString();

            int regleranzahl = 0;
            Reglerabbild allesAbbild = new Reglerabbild(1);
            ReglerAbbildGenerieren(a_data, allesAbbild, m_dbSPPTabelle);
            // Fills regleranzahl through ref with the mask of available loops; the image needs
            // m_dbSPPTabelle.
            RENVOTIX_308.RENVOTIXRangeVorrangRegelkreisBestimmen(ref allesAbbild, ref regleranzahl);

            CComboEditDlg pDlg = new CComboEditDlg();

            // Offers every non-zero i whose bits all lie inside the mask: mask 5 offers 1, 4 and
            // 5, and 0 is never offered.
            for (int i = 0; i <= regleranzahl; i++)
            {
                if ( ((i & regleranzahl) > 0) && ((i & ~regleranzahl) == 0) )
                {
                    pDlg.m_dataMap.Add(reglervorrang[i.ToString()], i.ToString());
                }
            }

            pDlg.m_strChoice = string.Format("{0}", val);
            pDlg.m_strText = string.Format("{0}", a_data[0].name);
            if (pDlg.ShowDialog().GetValueOrDefault())
            {
                val = string.Format("{0}", pDlg.m_strChoice);
            }


            // After one read the cursor is at index 1; one back writes over item 0.
            m_pDataManager.MoveIterator(-1);
            m_pDataManager.AddString(val, 2, 0);

            return true;
        }


        /// <summary>
        /// Turns the stored priority value into display text, with "Rk1" when no pair matches.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);

            TConvertInResult result = default(TConvertInResult);
            // The icon index is copied from the second item.
            result.iconIndex = a_data[1].iconIndex;

            try
            {
                m_pDataManager.InitIterator();


                string val = m_pDataManager.ExtractString();
                string sDbVersion = m_pDataManager.ExtractString();

                string debugMessage = val + ", " + sDbVersion;
                int nCount = m_pDataManager.GetCount();

                debugMessage += nCount.ToString() + ", ";
                // The two items already read are subtracted and the rest is read in pairs, so a
                // count of 8 gives three pairs at indexes 2..7.
                nCount -= 2;  // für XML-Einträge "Item" & "Value"

                string strDeType, strEType;
                strDeType = strEType = string.Empty;

                bool bFoundIt = false;
                for (; nCount >= 2; nCount -= 2)        // für XML-Einträge "Item" & "Value"
                {
                    strDeType = m_pDataManager.ExtractString();
                    strEType = m_pDataManager.ExtractString();

                    debugMessage += "(" + strDeType + ", " + strEType + "), ";

                    // EE-Wert gefunden
                    if (string.Compare(strEType, val) == 0)
                    {
                        bFoundIt = true;
                        break;
                    }
                }

                // An exception is shown in a message box and the result is returned with whatever
                // was set before it.
                if (bFoundIt)
                {
                    result.Value = strDeType;
                }
                else
                {
                    result.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return result;
        }
        /// <summary>
        /// Inverse lookup: matches the display text in item 0 against the first item of each pair
        /// and returns the second.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            string preval = m_pDataManager.ExtractString();
            int nCount = m_pDataManager.GetCount();
            // A count of 7 leaves 6 items, read as three pairs from index 1.
            nCount--;        // für XML-Einträge "Item" & "Value"

            string strDeType, strEType;
            strDeType = strEType = string.Empty;
            bool bFoundIt = false;
            for (; nCount != 0; nCount -= 2)        // für XML-Einträge "Item" & "Value"
            {
                strDeType = m_pDataManager.ExtractString();
                strEType = m_pDataManager.ExtractString();
                                                                // EE-Wert gefunden

                if (string.Compare(strDeType, preval) == 0)
                {
                    bFoundIt = true;
                    break;
                }
            }
            if (bFoundIt)
            {
                preval = strEType;
            }
            return preval;
        }

        /// <summary>
        /// Copies the value of item 0 unchanged into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            int nVorrang = m_pDataManager.ExtractInt();
            m_pDataManager.AddString(nVorrang, 2, 0);
            return true;
        }



        /// <summary>
        /// Ändert die Funktionsgruppe eines Reglers
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Changes a controller's function area: finds the touched parameter after the image
            // marker, derives the segment number and the old area number from the items before it,
            // and lets QCAFBAendern rewrite the image.
            int i = 0;
            int nOldFBNr = 0;       // Original-Funktionsbereich
            int nRKNr = 0;          // Segmentnummer
            int j = 0;

            ITreeItem pTouchedTreeItem = a_data[0];

            // Letzes Element wird zur Laufzeit an die Liste angehängt
            a_data.RemoveAt(0);

            // The touched item was taken out of the list, so the caller's a_data no longer holds
            // it at index 0.
            IBaseParameter par = (IBaseParameter)pTouchedTreeItem;

            // Bis zum Abbild laufen
            while (a_data[j++].name != "STARTREGLERABBILD");
            // j ends one item past "STARTREGLERABBILD"; the search for the matching ID starts
            // there.
            i = j;

            // ID suchen
            while (i < a_data.Count)
            {
                // Items whose type name contains "DIRECTORYTABLE" are skipped, and items that are
                // not IBaseParameter throw in the cast and are skipped too.
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    try
                    {
                        IBaseParameter dir = (IBaseParameter)a_data[i];
                        if (par.id == dir.id)
                        {
                            break;
                        }
                    } catch (Exception) { };
                }
                i++;
            }

            // Eintrag nicht gefunden
            if (i == a_data.Count)
            {
                // No match after the marker: nothing is changed.
                return true;
            }

            // Funktionsbereichsanfang finden
            while (a_data[--i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
            {
                // Segment finden
                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    // Walking back to the nearest directory-table item counts every
                    // "FBPARAMETERANFANG"; directory, "7", marker, a, marker, b, found item gives
                    // a count of 2 and old area 7 from the item after the directory.
                    nRKNr++;
                }
            }

            // RK-Nr finden
            nOldFBNr = Convert.ToInt32(a_data[i + 1].name);

            // Reglerabbild generieren
            RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // QCAFBAendern gets the old area number and the segment count derived above.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbild, m_dbSPPTabelle);
            RENVOTIX_308.QCAFBAendern(ref stAbbild, nOldFBNr, nRKNr);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
            // Interlocks are not recomputed in the next UpdateAfterUpload_200 pass, and the AA
            // list is refreshed from this image.
            m_bVerriegelungenBerechnen = false;

            //Für Listeneditoren
            stAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            // keine OnlineKommunikation vorhanden, also keine Verriegelungen berechnen
            return true;
        }

        /// <summary>
        /// Applies a plant change: a cold-start image is overlaid with the tree's values,
        /// RENVOTIXAnlageAendern works on it and the result goes back into the tree.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_308.RENVOTIXReglerKaltstart(ref stAbbild);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbild, m_dbSPPTabelle);
            RENVOTIX_308.RENVOTIXAnlageAendern(ref stAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            //Für Listeneditoren
            stAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }

        /// <summary>
        /// Ändert einen Parameter im jetzigen Funktionsbereich, der aber unsichtbar ist
        /// und deshalb einen Parentklick braucht.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Changes a hidden parameter in the current function area: it locates the parameter,
            // its position inside the area block and the segment, then lets QCAFBParameterAendern
            // rewrite the image.
            int i = 0;          // Dispatchbounds
            int nOldFBNr = 0;   // Original-Funktionsbereich
            int nRKNr = 0;      // Segmentnummer
            int j = 0;          // Sprungadresse Anfang Spez-Abbild
            int nOffset = 0;    // RK-Offset in Parameterbereichen

            ITreeItem pTouchedTreeItem = a_data[0];

            // Letzes Element wird zur Laufzeit an die Liste angehängt
            a_data.RemoveAt(0);
            // The touched item moves from the front to the end of a_data, and this change stays
            // even on the early returns below.
            a_data.Add(pTouchedTreeItem);

            // Bis zum Abbild laufen
            IBaseParameter par = (IBaseParameter)pTouchedTreeItem;
            IList<IBaseTreeNode> liNode = a_data[0].database.currentTreeTable.getParameterTreeNodes(par);
            if (liNode.Count == 1)
            {
                CTV4ParameterTreeNode pTriboolNode = liNode[0] as CTV4ParameterTreeNode;
                // A parameter whose only tree node has a full name containing this marker is left
                // alone.
                if(pTriboolNode.fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                {
                    return true;
                }
            }


            while (a_data[j++].name != "STARTREGLERABBILD") ;
            // The ID search begins one item past "STARTREGLERABBILD", as in FB_Aendern.
            i = j;

            // ID suchen
            while (i < a_data.Count)
            {
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    try
                    {
                        IBaseParameter dir = (IBaseParameter)a_data[i];
                        if (par.id == dir.id)
                        {
                            break;
                        }
                    } catch (Exception) { };
                }
                i++;
            }

            // Funktionsbereichsanfang finden
            while (a_data[i - nOffset - 1].name != "FBPARAMETERANFANG")
            {
                nOffset++;
            }

            // nOffset counts the items between the block's marker and the found item: marker at k
            // and found item at k+2 give 1; more than 20 ends without change.
            if (nOffset > 20)
            {
                return true;
            }

            // i moves to the item just before the block's marker, and the walk below starts one
            // further back; in the layout directory, "7", marker, a, marker, b, found item this
            // gives segment count 1 and old area 7.
            i = i - nOffset - 2;

            while (a_data[--i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
            {
                // Segment finden
                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    nRKNr++;
                }
            }

            // RK-Nr finden
            nOldFBNr = Convert.ToInt32(a_data[i + 1].name);

            // Reglerabbild generieren
            RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbild, m_dbSPPTabelle);

            // Wert des Änderungsprameters in Abbild schreiben und in den anderen ggf. mitschreiben
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(pTouchedTreeItem, stAbbild, m_dbSPPTabelle);

            // The new value was written into the image just above, and QCAFBParameterAendern also
            // gets the offset inside the block.
            RENVOTIX_308.QCAFBParameterAendern(ref stAbbild, nOldFBNr, nRKNr, nOffset);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            //Für Listeneditoren
            stAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            // keine OnlineKommunikation vorhanden, also keine Verriegelungen berechnen
            return true;
        }



        /// <summary>
        /// Ändert einen Wert der sichtbaren Parameter
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The value is saved before the item is taken out of the list and set again after the
            // image is generated.
            ITreeItem pTouchedTreeItem = a_data[0];
            string sVal = a_data[0].Value;

            // Letzes Element wird zur Laufzeit an die Liste angehängt
            a_data.RemoveAt(0);

            // Reglerabbild generieren
            RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The image is built from the list without the touched item; its value is then written
            // in on its own.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbild, m_dbSPPTabelle);

            pTouchedTreeItem.Value = sVal;

            // Wert des Änderungsparameters in Abbild schreiben und in den anderen ggf. mitschreiben
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(pTouchedTreeItem, stAbbild, m_dbSPPTabelle);

            // Interlocks are computed on the image and imported, and the next
            // UpdateAfterUpload_200 pass skips them.
            RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Only parameters with a lower or upper limit flag and without FlagDisabled are
            // clamped.
            foreach (ITreeItem item in a_data.Where(c => c is IBaseParameter     //Werte Eingabe erlaubt(16388)
                                                         && (c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0     // String- und Options-parameter sind immer eingabeerlaubt aber nicht begrenzt
                                                         && (c.parameterFlags & TParameterFlags.FlagDisabled) == 0))  // Wertebegrenzung
            {
                bool bLimit = false;
                // Both bounds are checked once a limit flag is set: with maximum 90, a value of 95
                // becomes 90.
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    bLimit = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    bLimit = true;
                }

                if (bLimit != false)
                {
                    System.Diagnostics.Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
                }
            }
            return true;
        }

        /// <summary>
        /// Sucht zu einer übergegeben ID den Defaultwert heraus
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Returns the default of a_data[0]'s ID as a string: "0" when the ID has none, when
            // the default is empty or when anything throws.
            try
            {
                int iID = ((IBaseParameter)a_data[0]).id;

                // Built once on the first call, from the cold-start image and the items of that
                // first a_data; later calls only look up.
                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string>();

                    if (m_dbSPPTabelle == null)
                    {
                        SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                    }
                    // Reglerabbild generieren
                    RENVOTIXAnbindung.Reglerabbild stKaltstartabbild = new RENVOTIXAnbindung.Reglerabbild(1);

                    RENVOTIX_308.RENVOTIXReglerKaltstart(ref stKaltstartabbild);
                    RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, stKaltstartabbild, m_dbSPPTabelle, m_dDefaults);
                    // Index 0 is the requested item; the rest are visited to add fixed defaults
                    // for IDs that are not yet in the cache.
                    for (int i = 1; i < a_data.Count; i++)
                    {
                        if (a_data[i] is IBaseParameter)
                        {
                            int curId = ((IBaseParameter)a_data[i]).id; // Non-Fixed
                            String s1 = m_dDefaults.ContainsKey(curId) ? m_dDefaults[curId] : null;
                            if (m_dFixDefaults.ContainsKey(curId))
                            {
                                s1 = m_dFixDefaults[curId];             // Fixed
                            }
                            if (s1 != null && !m_dDefaults.ContainsKey(curId))
                            {
                                m_dDefaults.Add(curId, s1);
                            }
                        }
                    }
                }

                if (m_dDefaults.ContainsKey(iID) == true)
                {
                    string val = m_dDefaults[iID];
                    return (val == "") ? "0" : val;
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception) { return "0"; };
        }

        /// <summary>
        /// Online, at most once every 60 seconds, refreshes a few parameters directly from the
        /// device; then, online or not, merges the stored image file into the tree, with an
        /// optional version conversion, and recomputes the interlocks.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Im Onlinefall die Aktuellen Werte auslesen
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)
            {
                // 60 seconds is compared in total seconds, so a read 61 seconds after the last one
                // goes ahead.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter communicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication clientCommunication = communicationAdapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> onlineReadParameters = new List<CReadWriteParameter>();
                    List<ITreeItem> onlineReadItems = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> liProtocolOnlineReadItems = new Dictionary<string, ITreeItem>();

                    // Collects parameters with a communication item and stops collecting once
                    // three are queued.
                    foreach (ITreeItem treeItem in a_data)
                    {
                        if ((treeItem is IBaseParameter) && (treeItem.communicationItem != null))
                        {
                            ITreeItem dummy;
                            // A repeated communication item is not requested again; its item is
                            // kept to receive the value of the first one.
                            if (liProtocolOnlineReadItems.TryGetValue(treeItem.communicationItem, out dummy)==false)
                            {
                                // doppelte Einträge im Treeview zusammenfassen
                                liProtocolOnlineReadItems.Add(treeItem.communicationItem, treeItem);
                            }
                            else
                            {
                                onlineReadItems.Add(treeItem);
                                continue;
                            }
                            CReadWriteParameter singleParameter = new CReadWriteParameter();
                            singleParameter.id = treeItem.communicationItem;
                            singleParameter.data = "0";
                            try
                            {
                                onlineReadParameters.Add(singleParameter);
                            }
                            catch (Exception)
                            {
                            };
                            if (onlineReadParameters.Count > 2)
                            {
                                break;
                            }
                        }
                    }

                    try
                    {
                        bool onlineState = false;
                        // Starts an asynchronous group read and polls its state every 100 ms until
                        // it reaches 100.
                        clientCommunication.readGroupAsync("PreReadOnlineGroup", onlineReadParameters);
                        System.Byte state = 0;
                        RWParameterErrorEnum speed = RWParameterErrorEnum.OK;
                        while (state < 100)
                        {
                            clientCommunication.getAsyncGroupState("PreReadOnlineGroup", out speed, out state);
                            System.Threading.Thread.Sleep(100);

                            Trace.WriteLine("PreReadOnlineGroup " + state.ToString());
                            onlineState = true;
                        }

                        // Each returned value goes to the first item with that communication item
                        // and is copied to its duplicates, which are then processed.
                        if (onlineState == true)
                        {
                            clientCommunication.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter item in onlineReadParameters)
                            {
                                ITreeItem readItem;

                                if (liProtocolOnlineReadItems.TryGetValue(item.id, out readItem) == true)
                                {
                                    readItem.Value = item.data;
                                    foreach (ITreeItem whose in onlineReadItems.Where(c => (c.communicationItem == readItem.communicationItem)))
                                    {
                                        whose.Value = readItem.Value;
                                        ((IBaseParameter)whose).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    { 
                    };

                    ((IDisposable)communicationAdapter).Dispose();
                    // Set even when the read failed, since exceptions are swallowed above, so the
                    // next attempt waits another 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            // Generieren einer internen Regelvariable
            // Dabei wird der Abbild von Datei ausgelesen (gekennzeichnet durch EventHandler)
            RENVOTIXAnbindung.Reglerabbild stAbbild;

            // stAbbild ends up holding the file image, the converted image or a blank image; in
            // each case the tree values are generated into it, interlocks computed and the result
            // imported below.
            stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            SpeicherabbildRegler AbbildAusDatei;
            AbbildAusDatei = DatenabbildVonDateiAuslesen();
            stAbbild.aDatentraegerabbild = AbbildAusDatei.anSpeicherabbild;

            // Only a valid file image is checked for conversion; AbbilderVergleichen also rebuilds
            // and saves m_dKonvertierungen.
            if (AbbildAusDatei.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                // ============ Konvertieren =============
                RENVOTIXAnbindung.Reglerabbild konvertierteAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                konvertierteAbbild.aDatentraegerabbild = stAbbild.aDatentraegerabbild;
                RENVOTIX_308.RENVOTIXVersionskonvertierung(ref konvertierteAbbild);
                if (AbbilderVergleichen(stAbbild.aDatentraegerabbild, konvertierteAbbild.aDatentraegerabbild))
                {
                    // Keine Version, wurde auch auf vorherige Versionen direkt konvertiert
                }
                else
                {
                    // Dialog öffnen wenn nötig
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        // The question is asked only once per process; later calls reuse
                        // m_bConversionOnline.
                        ITreeItem aVersion = a_data[0].database.currentParameterTable.parameters[2];
                        string strModulVersion = CMain.GetVersionString(Int32.Parse(aVersion.defaultValue));
                        string strTitelFehlermeldung = "";
                        string strMeldung = "";
                        string strButton1 = "";
                        string strButton2 = "";

                        CWPFLanguageResourceManager pLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strTitelFehlermeldung = pLang.getString("strVersionConversionCompatible");
                        strMeldung = pLang.getString("strVersionConversionCompatibleDesc");
                        strButton1 = pLang.getString("strVersionConvertButton");
                        strButton2 = pLang.getString("strCancelButton");
                        string strDeviceVersion = CMain.GetVersionString(BitConverter.ToUInt16(stAbbild.aDatentraegerabbild, 1578));
                        // When both versions share a decade no dialog appears and
                        // m_bConversionOnline keeps its current value, which starts as true.
                        if (CMain.SameDecade(BitConverter.ToUInt16(stAbbild.aDatentraegerabbild, 1578), Int32.Parse(aVersion.defaultValue)) == false)
                        {
                            if (CommonWPFControls.CMessageBox.Show(strTitelFehlermeldung, strMeldung.Replace("$DEVICEVERSION$", strDeviceVersion).Replace("$MODULVERSION$", strModulVersion),
                                                    a_applicationInfo.applicationTitle, new string[] { strButton1, strButton2 },
                                                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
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
                    // With the flag set, the converted image is used, interlocks are computed and
                    // the result is imported before the common tail.
                    if (m_bConversionOnline)
                    {
                        // auf vorherige Versionen konvertieren
                        stAbbild.aDatentraegerabbild = konvertierteAbbild.aDatentraegerabbild;
                        RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAbbild);
                        // Datenimport
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                //ungültig
                stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                // Unusable file: blank image, message, and the conversion flag turned off.
                CWPFLanguageResourceManager pLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strMeldung = "";
                string strButton = pLang.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strMeldung);
                CommonWPFControls.CMessageBox.Show(strMeldung, strButton, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }
            // Vereinbarung Reglerabbilderzeugen, Modul ladbar, Update der SPP
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stAbbild, m_dbSPPTabelle);
            // Verriegelungengenerieren
            RENVOTIX_308.RENVOTIXGetVerriegelungen(ref stAbbild);

            // Datenimport
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stAbbild, m_dbSPPTabelle);

            // Daten aus Datei einlesen, dann updaten
            SanityCheckGeraetAusgelesen(a_data);
            return true;
        }




        // Workaround für doppelte Einträge in den Parameterflags im Online-Betrieb
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Online only, a first item without FlagDisabled is reset to its default value.
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode &&
                 ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0))
            {
                a_data[0].Value = a_data[0].defaultValue;
            }
            return true;
        }


        /// <summary>
        /// Offline, offers a selection dialog for a log or coil value and writes the choice to item
        /// 0; online it returns without a dialog.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // IDs above 2360 set the coil flag, which turns off the 40000 offset below.
            bool ListeCoil = ((a_data[0] as IBaseParameter).id > 2360);        // alles>2400=Log,<2400=Coil

            CDataManager m_pDataManager = new CDataManager(a_data);

            CLogParamDlg pDlg = new CLogParamDlg();
            pDlg.m_bCoil = ListeCoil;

            m_pDataManager.InitIterator();
            // Items 0..4 are value, database version, an int, a skipped int and the dialog text,
            // so the pairs start at index 5.
            string val = m_pDataManager.ExtractString();        // alter EEP-Wert
            m_pDataManager.ExtractString();        // Datenbankversion
            int CommMT;
            CommMT = m_pDataManager.ExtractInt();

            bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            m_pDataManager.ExtractInt();
            string strText = m_pDataManager.ExtractString();

            // Online mode ends here, after the reads and before any dialog.
            if (bOnlineMode == true)      // Online-Modus
                return true;

            int nCount = m_pDataManager.GetCount();
            // The five items already read are subtracted, and the rest are read as (text, value)
            // pairs.
            nCount -= 5;    // für XML-Einträge "Item" & "Value"
            string strItem, strValue;
            bool bFoundIt = false;
            for (; 0 != nCount; nCount -= 2)        // für XML-Einträge "Item" & "Value"
            {
                strItem = m_pDataManager.ExtractString();
                strValue = m_pDataManager.ExtractString();
                try
                {
                    // A repeated text replaces the earlier entry, so the last pair with that text
                    // wins.
                    if (pDlg.m_dataMap.ContainsKey(strItem))
                    {
                        pDlg.m_dataMap.Remove(strItem);
                    }

                    pDlg.m_dataMap.Add(strItem, strValue);

                    if (string.Compare(strValue, val) == 0)
                    {
                        bFoundIt = true;
                    }
                }
                catch (ArgumentException)
                {
                };
            }

            // An unmatched value from 1 to 9999 on a log list gets 40000 added, so "123" becomes
            // "40123"; a non-numeric value makes Convert.ToInt32 throw FormatException.
            if (bFoundIt == false)
            {
                // nur Aktionswerte werden eingefügt, die Statuswerte bleiben virtuell
                int nState = Convert.ToInt32(val);
                if (nState>0 && nState < 10000 && ListeCoil==false)
                {
                    nState += 40000;
                    val = string.Format("{0}", nState);
                }
            }

            pDlg.m_strChoice = string.Format("{0}", val);
            pDlg.m_strText = string.Format("{0}", strText);

            if (pDlg.ShowDialog().GetValueOrDefault())
            {
                val = string.Format("{0}", pDlg.m_strChoice);
            }

            // The chosen value, or the unchanged one if the dialog was cancelled, is written to
            // item 0.
            m_pDataManager.InitIterator();                      // EEPValue
            m_pDataManager.AddString(val, 2, 0);

            return true;
        }
        /// <summary>
        /// Turns a stored log or coil value into display text: a matching pair gives its text,
        /// otherwise the number, raised by 40000 for log values from 1 to 9999.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // The coil test uses the second item's ID here, the first in EditLogValue_200.
            bool ListeCoil = ((a_data[1] as IBaseParameter).id > 2360);        // alles>2400=Log,<2400=Coil

            CDataManager m_pDataManager = new CDataManager(a_data);

            TConvertInResult result = default(TConvertInResult);
            result.iconIndex = a_data[1].iconIndex;

            try
            {
                m_pDataManager.InitIterator();
                string val = m_pDataManager.ExtractString();				// alter EEP-Wert

                ITreeItem dontUse = m_pDataManager.GetItem();
                string debugMessage = val + ", ";
                int nCount = m_pDataManager.GetCount();

                debugMessage += nCount.ToString() + ", ";
                // Two items are subtracted from the count and the rest is read as pairs.
                nCount -= 2;  // für XML-Einträge "Item" & "Value"

                string strItem, strValue;
                strItem = strValue = string.Empty;

                bool bFoundIt = false;
                for (; nCount >= 2; nCount -= 2)        // für XML-Einträge "Item" & "Value"
                {
                    strItem = m_pDataManager.ExtractString();
                    strValue = m_pDataManager.ExtractString();

                    debugMessage += "(" + strItem + ", " + strValue + "), ";

                    // EE-Wert gefunden
                    if (string.Compare(strValue, val) == 0)
                    {
                        bFoundIt = true;
                        break;
                    }
                }

                // An exception, for example from a non-numeric value, is shown in a message box
                // and the result keeps what was set before it.
                if (bFoundIt)
                {
                    result.Value = strItem;
                }
                else
                {
                    int nState = Convert.ToInt32(val);
                    if (nState > 0 && nState < 10000 && ListeCoil == false)
                    {
                        nState += 40000;
                        result.Value = string.Format("{0}", nState);
                    }
                    else
                    {
                        result.Value = string.Format("{0}", nState);
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return result;
        }
        /// <summary>
        /// Inverse lookup: matches the text in item 0 against each pair's first item and returns
        /// the value; an unmatched text is returned as given.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            string preval = m_pDataManager.ExtractString();				// alter EEP-Wert
            int nCount = m_pDataManager.GetCount();
            // A count of 11 leaves 10 items, read as five pairs from index 1.
            nCount--;        // für XML-Einträge "Item" & "Value"

            string strItem, strValue;
            strItem = strValue = string.Empty;
            bool bFoundIt = false;
            for (; nCount != 0; nCount -= 2)        // für XML-Einträge "Item" & "Value"
            {
                strItem = m_pDataManager.ExtractString();
                strValue = m_pDataManager.ExtractString();


                // EE-Wert gefunden
                if (string.Compare(strItem, preval) == 0)
                {
                    bFoundIt = true;
                    break;
                }
            }

            if (bFoundIt)
            {
                preval = strValue;
            }

            return preval;
        }



        /// <summary>
        /// Sorts ten log values ascending, writes them back in order and adds a 40-character hex
        /// string of the byte-swapped values in the eleventh item.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            int i, j;
            ushort[] aLogValues = new ushort[10];

            m_pDataManager.InitIterator();

            for (i = 0; i < aLogValues.Length; i++)
            {
                // Each value is cast to ushort, so -1 becomes 65535 and sorts last.
                aLogValues[i] = (ushort)m_pDataManager.ExtractInt() ;
            }

            // Zeros sort to the front.
            Array.Sort(aLogValues);
            // nun den sortierten Array wieder als Zahlbereich in Edit eintragen

            m_pDataManager.MoveIterator(-10);
            string sForEE = string.Empty;
            string sForEEScratch = string.Empty;

            for (i = 0; i < aLogValues.Length; i++)
            {
                j = aLogValues[i];
                // Swaps the two bytes: 0x1234 becomes 0x3412, written as "3412".
                j = ((j & 0xFF) << 8) | ((j & 0xFF00) >> 8);
                m_pDataManager.AddString((int)aLogValues[i], 2, 0);
                sForEEScratch = String.Format("{0:X4}", j);
                sForEE += sForEEScratch;
            }
            System.Diagnostics.Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + sForEE);
            // Ten 4-digit groups give 40 characters in the item at index 10.
            m_pDataManager.AddString(sForEE, 2, 0);     // ParamID=2370

            return true;
        }


        /// <summary>
        /// Splits a hex string into up to 20 bytes, writes them as 16-bit words into the items
        /// after it and writes the string back to item 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] anIDs = new byte[20];

            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();
            { // Prewriteteil
                string ResultString = m_pDataManager.ExtractString();

                Utility.FillArray1<byte>(anIDs, 255);		// 0 decimal läßt Parameter in allen 3 Buchstaben versteckt anzeigen

                // Each pair of characters is one byte; bytes not covered by the string stay 255.
                int nLength = ResultString.Length / 2;
                //=== gesamten String von Pos 0 bis X bitweise umsetzen 
                for (i = 0; i < nLength; i++)
                {
                    string strTmp = ResultString.Substring(i * 2, 2);
                    anIDs[i] = Convert.ToByte(strTmp, 16);	//toint
                }

                // nun array in die Words für das EEP packen, lego-Startzeit-stoppzeit1- und 2

                for (i = 0; i < (nLength / 2); i++)
                {
                    // Two bytes form one little-endian word: 0x12 then 0x34 give 0x3412 (13330);
                    // an odd last byte is left out, so 5 bytes give 2 words.
                    m_pDataManager.AddString((int)Convert.ToUInt16(anIDs[i * 2] | (anIDs[i * 2 + 1] << 8)), 2, 0);
                }
                m_pDataManager.InitIterator();
                // Returns to item 0 and writes the string back.
                m_pDataManager.AddString(ResultString, 0, 1);
            }

            return true;
        }

        /// <summary>
        /// Checks the device ID read from the device against 5573 and asks or warns when it
        /// differs; returns false to stop the operation.
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            Int32 nID = m_pDataManager.ExtractInt();                     // Anzeigenummer
            string str = m_pDataManager.ExtractString();                    // SPP_ID

            if (nID < 200)
            {
                // A value below 200 is read as hex digits and taken as decimal: 115 is "73" in hex
                // and gives 73 + 5500 = 5573; a value with hex letters, such as 122 ("7A"), throws
                // FormatException.
                nID = ( Int32.Parse(nID.ToString("X")) + 5500);
            }

            TTV4Action nAction = ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getAction();
            System.Diagnostics.Trace.WriteLine(String.Format("PostReadID action {0}", nAction));
            // True when any ImportExport bit is set in the current action.
            bool bDownloadFlg = (((int)nAction & (int)TTV4Action.ImportExport) != 0);      // True Rangehandling beim Runterladen-> Parameter versteckt und Werte von unten setzen
            bool OnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            // prüfen ob Gerät hinter jetzigem 550 USB ist.
            int nProtocol = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;

            // A real device is any protocol whose name is not "Speichermodul".
            bool isRealDevice = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocol].protocolName != "Speichermodul";
            // nicht true bei 5571 und 75, da ungleiche Anzeigenummern, Aber kein Problem, da hier kein Values Eintrag gemacht wird

            if (nID != 5573) 
            {
                // A memory module, or an offline download to a real device, gets a continue/cancel
                // dialog with cancel as the default.
                if ((bDownloadFlg && !OnlineMode && isRealDevice) || !isRealDevice)
                {
                    // jetziges Device ist 535 Werksstandard oder nicht 5573
                    // Dialog kommt
                    try
                    {
                        CWPFLanguageResourceManager pLang = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                        pLang.setLanguage(a_applicationInfo.language);

                        if (CommonWPFControls.CMessageBox.Show(pLang.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), pLang.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                                a_applicationInfo.applicationTitle, new string[] { pLang.getString("strContinueButton"), pLang.getString("strCancelButton") },
                                                MessageBoxIcon.Information, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
                        {
                            return true;
                        }
                        else
                            return false;
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.Message);
                        return false;
                    }
                }
                else
                {
                    // keine Dialogbox bzw möglich, bei nicht runterladen wird sowieso vorher
                    //nach abweichender Anzeigenummer abgefragt !
                    string strTmp = string.Empty;
                    // Other mismatches only show a warning with the SPP_ID, the read ID and 5573,
                    // and return false.
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strTmp);
                    CommonWPFControls.CMessageBox.Show(string.Format(strTmp, str, nID, 5573), "", a_applicationInfo.applicationTitle,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For ID 216 only, replaces item 0 with the text after the first "..": "20..90" gives
        /// "90"; text without ".." leaves it unchanged.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int nID;
            CDataManager m_pDataManager = new CDataManager(a_data);
            m_pDataManager.InitIterator();

            nID = m_pDataManager.ExtractInt();
            string str = m_pDataManager.ExtractString();

            if (nID == 216)
            {

                int nIndex = str.IndexOf("..");
                if (nIndex != -1)
                {

                    string s = str.Substring(nIndex + 2);

                    m_pDataManager.InitIterator();
                    m_pDataManager.AddString(s, 0, 16389);
                }
            }

            return true;
        }

        /// <summary>
        /// Extrahiert den Speicherabbild vom Gerät und von der Datei und gibt dabei auch an ob eine Direktverbindung vorhanden war
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            SpeicherabbildRegler endergebnis;    // von dieser Variable wird nur der Rückgabewert genutzt
            // Fixed path in the user's local application data folder.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
            endergebnis.nAbbildTyp = TypDatenabbild.Direktverbindung;
            // Without the file the status is SonstigerFehler and the image is null.
            endergebnis.enStatus = File.Exists(path) ? StatusAbbildAuslesen.AllesOK : StatusAbbildAuslesen.SonstigerFehler;
            byte[] speicherabbild = null;   
            endergebnis.anSpeicherabbild = speicherabbild;
            if (File.Exists(path))
            {
                // Test, ob Datei nicht zu alt (<= 70 Sekunden)
                System.IO.FileInfo DateiInfo = new System.IO.FileInfo(path);
                // The file must be younger than 70 seconds; older files give ZeitstempelFehlerhaft
                // and no image.
                if ((DateTime.Now - DateiInfo.LastWriteTime).TotalSeconds < 70)
                {
                    // Datei lesen
                    speicherabbild = new byte[4097];
                    // The preallocated 4097-byte array only supplies the type for Deserialize,
                    // whose returned array replaces it.
                    FileStream fs1 = new FileStream(path, FileMode.Open);

                    try
                    {
                        IXRIRIO.GalvaVio.BinaryFormatter formatter = new IXRIRIO.GalvaVio.BinaryFormatter();

                        speicherabbild = (byte[])formatter.Deserialize(fs1, speicherabbild.GetType());
                        // Abbildtyp rauslesen
                        switch (speicherabbild[0])
                        {
                            // An unknown first byte keeps Direktverbindung, the value set at the
                            // top.
                            case (int)TypDatenabbild.SpeichermodulKlein:
                                endergebnis.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case (int)TypDatenabbild.SpeichermodulGross:
                                endergebnis.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case (int)TypDatenabbild.Direktverbindung:
                                endergebnis.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                            default:
                                break;
                        }

                        // Gerätevariable erstellen und Abbild dort rüberschaufeln
                        endergebnis.anSpeicherabbild = new byte[4096];	// für 5573
                        // Everything after the type byte goes into a 4096-byte image, so the file
                        // is expected to hold one type byte plus at most 4096 image bytes.
                        Buffer.BlockCopy(speicherabbild, 1, endergebnis.anSpeicherabbild, 0, speicherabbild.Length - 1);
                        // A version above 300 with fewer than five digits is multiplied by 100:
                        // 310 becomes 31000, written back as the low two bytes of the int at
                        // offset 1578.
                        Int16 nVersion = BitConverter.ToInt16(endergebnis.anSpeicherabbild, 1578);
                        // ab 300 in 3.1 mit 10'er erweitert.
                        if (nVersion > 300 && (nVersion / 10000) == 0)
                        {
                            Buffer.BlockCopy(BitConverter.GetBytes(nVersion * 100), 0, endergebnis.anSpeicherabbild, 1578, 2);
                        }
                    }
                    catch (SerializationException e)
                    {
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        endergebnis.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs1.Close();
                    }
                }
                else
                {
                    endergebnis.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            return endergebnis;
        }


        /// <summary>
        /// Speichert den aktuellen Abbild auf die Konvertierungsübersichtsdatei
        /// </summary>
        public static bool KonvertierungenSichern()
        {

            // Writes m_dKonvertierungen to a file under the local application data folder and
            // returns false only on SerializationException.
            bool endergebnis = true;

            // ggf. Ordner erstellen
            string directoryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            // Pfad zusammenfügen
            directoryPath = Path.Combine(directoryPath, @"Konvertierungen.bin");
            // Datei schreiben
            FileStream fs = new FileStream(directoryPath, FileMode.Create);
            // FileMode.Create above replaces any earlier file of that name.
            IXRIRIO.GalvaVio.BinaryFormatter formatter = new IXRIRIO.GalvaVio.BinaryFormatter();
            try
            {
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                endergebnis = false;
            }
            finally
            {
                fs.Close();
            }
            return endergebnis;
        }

        /// <summary>
        /// Läd die Dictionary mit allen Abbildunterschieden aus dem Konvertierungsdokument
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool endergebnis = true;
            // Starts from an empty dictionary: a missing file leaves it empty and returns true,
            // while a failed deserialize sets it to null and returns false.
            m_dKonvertierungen = new Dictionary<int, byte>();
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";
            if (File.Exists(path))
            {
                FileStream fs1 = new FileStream(path, FileMode.Open);
                try
                {
                    IXRIRIO.GalvaVio.BinaryFormatter formatter = new IXRIRIO.GalvaVio.BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs1, m_dKonvertierungen.GetType());
                }
                catch (SerializationException e)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    endergebnis = false;
                }
                finally
                {
                    fs1.Close();
                }
            }
            return endergebnis;
        }

        /// <param name="AltesAbbild">
        /// Bereits konvertiertes Abbild
        /// </param>
        /// <param name="KonvertiertesAbbild">
        /// Geräteabbild
        /// </param>
        /// <returns>
        /// Ob ein Abbild mit dem anderen übereinstimmt
        /// </returns>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            // Compares the two images byte by byte over the length of the first array and records
            // every relevant difference with the second array's byte; true only when nothing was
            // recorded.
            bool endergebnis = true;

            // The dictionary is reset on each call and saved to file at the end, even when it
            // stays empty.
            if (m_dKonvertierungen == null)
            {
                m_dKonvertierungen = new Dictionary<int, byte>();
            }
            else
            {
                m_dKonvertierungen.Clear();
            }

            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                // Offsets 512 through 749 are never compared.
                if (i < 512 || i > 749)	// SP_PA3_*=5573.1 arbeitet durch CM3 mit vorberechneten Koeffizienten, die reinen Messgrenzen brauchen nicht gleich zu sein
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        // Offsets 1578 and 355..358 are ignored too; old 5 and converted 7 at
                        // offset 100 record {100: 7} and make the result false.
                        if ((i != 608) && (i != 1578) && (i != 355) && (i != 356) && (i != 357) && (i != 358))		// nicht relevant / Versionsabhängig
                        {
                            endergebnis = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            // Konvertierungsunterschiede überschreiben
            KonvertierungenSichern();
            return endergebnis;
        }

        /// <param name="lDirectoryListe">
        /// Deviceabbild von online
        /// </param>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Needs m_dKonvertierungen to be non-null, for example after AbbilderVergleichen or a
            // successful KonvertierungenLaden.
            RENVOTIXAnbindung.Reglerabbild stAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, stAbbild, m_dbSPPTabelle);

            // Each recorded byte overwrites the image generated from the list at its offset.
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> kvpTemp = m_dKonvertierungen.ElementAt(i);
                stAbbild.aDatentraegerabbild[kvpTemp.Key] = kvpTemp.Value;
            }

            // The patched image is read back into the list's parameter values.
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, stAbbild, m_dbSPPTabelle);
        }



        /// <summary>
        /// Reads an older parameter definition file and returns the readable or writable parameters
        /// with a communication item, in tree order.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> ttLocalAllDevicesList = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> leParameterDictionary = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            XPathDocument xPathDoc = new XPathDocument(sPath);
            // Every _PARAMETER record is indexed by its ID; a repeated ID throws
            // ArgumentException.
            XPathNodeIterator nodeIter = xPathDoc.CreateNavigator().Select("/*/_PARAMETER");
            // go through each node in the tree table node : the item must be element!
            while (nodeIter.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry localParamEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();

                XPathNodeIterator cIter = nodeIter.Current.SelectChildren(XPathNodeType.Element);

                while (cIter.MoveNext())
                {
                    if (string.Compare(cIter.Current.Name, "_SDC_KTSPP_308") == 0)
                    {
                        localParamEntry.communicationItem = cIter.Current.Value;
                    }
                    else if (string.Compare(cIter.Current.Name, "NameD") == 0)
                    {
                        localParamEntry.name = cIter.Current.Value;
                    }
                    else if (string.Compare(cIter.Current.Name, "ID") == 0)
                    {
                        localParamEntry.Id = cIter.Current.Value;
                    }
                }
                leParameterDictionary.Add(localParamEntry.Id, localParamEntry);
            }

            // Alle Treenodes bekommen, um alle Parameterkonsistenzen zu bekommen
            List<CMain.TreeItemStruct> localTreeNodes = new List<CMain.TreeItemStruct>();

            XPathDocument xPathDoc2 = new XPathDocument(sPath);
            // _x0020_ is the XML name escape for a space, so these tree columns have spaces in
            // their names.
            nodeIter = xPathDoc2.CreateNavigator().Select("/*/_TREE220");

            while (nodeIter.MoveNext())
            {
                CMain.TreeItemStruct localTreeNode = new CMain.TreeItemStruct();

                XPathNodeIterator cIter = nodeIter.Current.SelectChildren(XPathNodeType.Element);

                while (cIter.MoveNext())
                {
                    if (string.Compare(cIter.Current.Name, "ID") == 0)
                    {
                        localTreeNode.sId = cIter.Current.Value;
                    }
                    if (string.Compare(cIter.Current.Name, "Item_x0020_ID") == 0)
                    {
                        localTreeNode.sItemId = cIter.Current.Value;
                    }
                    if (string.Compare(cIter.Current.Name, "Next_x0020_ID") == 0)
                    {
                        localTreeNode.sNextId = cIter.Current.Value;
                    }
                    if (string.Compare(cIter.Current.Name, "From_x0020_Table") == 0)
                    {
                        localTreeNode.sFromTable = cIter.Current.Value;
                    }
                    if (string.Compare(cIter.Current.Name, "READ") == 0)
                    {
                        localTreeNode.sRead = cIter.Current.Value;
                    }
                    if (string.Compare(cIter.Current.Name, "WRITE") == 0)
                    {
                        localTreeNode.sWrite = cIter.Current.Value;
                    }
                }
                localTreeNodes.Add(localTreeNode);
            }

            // Root-TreeItem finden
            CMain.TreeItemStruct tItemRoot = new CMain.TreeItemStruct();

            // The walk starts at the node with ID "0"; GetTreeItem's return value is not checked.
            GetTreeItem("0",localTreeNodes, out tItemRoot);

            // Follows Next ID links and stops when the current node has no Next ID.
            while (tItemRoot.sNextId != null)
            {
                if (tItemRoot.sFromTable == "_PARAMETER")
                {
                    // A node counts when its READ or WRITE is not the empty string and its
                    // parameter's communication item is neither empty nor null.
                    if ( tItemRoot.sRead != "" || tItemRoot.sWrite != "")
                    {
                        if (leParameterDictionary[tItemRoot.sItemId].communicationItem != "" && leParameterDictionary[tItemRoot.sItemId].communicationItem !=null)
                        {
                            ttLocalAllDevicesList.Add(leParameterDictionary[tItemRoot.sItemId]);
                        }
                    }
                }
                GetTreeItem(tItemRoot.sNextId,localTreeNodes, out tItemRoot);
            }
            return ttLocalAllDevicesList;
        }
        /// <summary>
        /// Linear search for the first node with the given ID; when none matches it returns false
        /// with a new TreeItemStruct.
        /// </summary>
        static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach(CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }
            CMain.TreeItemStruct tItemRoot = new CMain.TreeItemStruct();
            stFoundItem = tItemRoot;
            return false;
        }



        /// <summary>
        /// Joins the AA input numbers with semicolons up to the first 255: {3, 7, 255, ...} gives
        /// "3;7", and a list that starts with 255 gives an empty string.
        /// </summary>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strExtKurzAdapAA = "";
            // At most the first 16 entries are read, so the seventeenth is never used.
            for (int i = 0; i < 16; i++)
            {
                if (m_anAAInputList[i] == 255)
                {
                    break;
                }
                if (i != 0)
                {
                    strExtKurzAdapAA += ";";
                }
                strExtKurzAdapAA += m_anAAInputList[i].ToString();

            }
            return strExtKurzAdapAA;
        }
    }
    
}
