/*
 * Implements the host callbacks for a 5573_1 controller. Each public static method receives the
 * edited or read items as a list, reads and writes their values through a CDataManager cursor or a
 * CObject5573_1_210, and returns whether the host may go on. Larger changes run as a round trip:
 * the items are generated into a RENVOTIXAnbindung.Reglerabbild byte image through the SPP table
 * m_dbSPPTabelle, a RENVOTIX_240 routine (cold start, interlocks, version conversion, plant or
 * function-block change) works on that image, and the result is imported back into the items. The
 * SPP table is loaded lazily from XML and must exist before any round trip. The static flag
 * m_bVerriegelungenBerechnen links the edit handlers with UpdateAfterUpload_200, and byte
 * differences found by a version conversion are kept in m_dKonvertierungen and saved to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.IO;
using System.Collections;
using System.Xml.XPath;
using System.Runtime.Serialization;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TroFileManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.RENVOTIXAnbindung_240;

namespace IXRIRIO.Trovis5573_1_TV4
{
	/// <summary>
	/// Every member is static, so the fields below are process-wide state shared by all host
	/// callbacks. A value set by one handler, such as m_bVerriegelungenBerechnen, is seen by
	/// whichever handler runs next.
	/// </summary>
	public static class CConfiguration_240
	{
        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// This is a file name only. SPPDictionaryErzeugen looks for it one directory above the
        /// path it receives, by appending "/../" and this name; for a path "x/mod" the file
        /// resolves to "x/KTSPP5573_1.xml".
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml";
        /// <summary>
        /// SPPDictionaryErzeugen writes its XPath with the element name as a literal, so changing
        /// this field alone does not change which elements are read.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_1_240";
        /// <summary>
        /// DatenabbildVonDateiAuslesen picks the member from the first byte of the image file: 0
        /// gives SpeichermodulKlein, 1 gives SpeichermodulGross, 2 gives Direktverbindung, and any
        /// other value keeps the Direktverbindung preset. UpdateAfterUpload_200 patches cold-start
        /// ranges into the image only for the two non-direct kinds, and patches an extra 152-byte
        /// range only for SpeichermodulKlein.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung
        }
        /// <summary>
        /// AllesOK means a fresh file was deserialized. ZeitstempelFehlerhaft means the file was
        /// last written 70 seconds or more ago. SonstigerFehler covers a missing file or a
        /// SerializationException. Callers treat every value other than AllesOK the same way: they
        /// fall back to an empty image and report that the consistency check is impossible.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }
        /// <summary>
        /// Return value of DatenabbildVonDateiAuslesen. anSpeicherabbild holds 4096 bytes when the
        /// read succeeds and stays null otherwise, so callers must check enStatus before touching
        /// the bytes.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }
        /// <summary>
        /// Time of the last online pre-read in PreReadDirectoryOnline, which reads again only when
        /// more than 60 seconds have passed since then. MinValue makes the first call always read.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// One-shot switch. Handlers that already rebuilt the parameters from a controller image
        /// clear it: FB_Aendern, Anlage_Aendern, FB_Parameter_Aendern, PA_Parameter_Aendern and
        /// several branches of UpdateAfterUpload_200. The next recalculation point in
        /// UpdateAfterUpload_200 then skips its image round trip and sets the switch back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set to true once PreReadDirectoryOnline has handled a conversion difference, so the
        /// version-conversion question is asked at most once. No method here sets it back to false.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Holds the answer to that question. It starts true, so when device and module versions
        /// share a decade and no question is shown, PreReadDirectoryOnline applies the converted
        /// image. It is forced to false whenever the stored image cannot be read.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP table keyed by the integer SPP_ID. It stays null until SPPDictionaryErzeugen runs,
        /// which UpdateAfterUpload_200 and GetDefaultValue trigger lazily. Every image generation
        /// and import in this class passes it, so a handler called before either of those two
        /// passes null.
        /// </summary>
        public static Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each Position value to the SPP IDs that share it, in file order. For example, two
        /// records with Position 40 and SPP_IDs 7 and 9 give the entry 40 → [7, 9].
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps a byte address to its converted byte value. AbbilderVergleichen fills it and
        /// KonvertierungenSichern writes it to disk. A new device (TV4_ACTION_NEW) sets it back to
        /// null, and KonvertierungenLaden sets it to null when deserialization fails.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Default-value cache, built once on the first GetDefaultValue call and reused by every
        /// later call.
        /// </summary>
        public static Dictionary<int, String> m_dDefaults = null;

        /// <summary>
        /// GetDefaultValue uses these values only for IDs for which the cold-start image produced
        /// no default. An ID that already has a default from the image keeps that default.
        /// </summary>
        public static Dictionary<int, String> m_dFixDefaults =
                                                    new Dictionary<int, string>()
                                                    {{10018, "10"}, {10020, "50"}, {10021, "10"}, {10023,"50"}, {10024,"10"}, {10026,"50"}};

        /// <summary>
        /// Alternates between the two LoadFile calls of UpdateAfterUpload_200: false means the next
        /// call is the one before loading, true means it is the one after loading. The two calls
        /// must come in pairs, or the before and after logic swaps.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// True when the file just loaded counts as the 422 format. This is detected after loading
        /// from the NEUEVERSION432INDIKATOR marker, which the before-load call sets to "10".
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Reads the current SPP table from XML into m_dbSPPTabelle and m_dbEEAdrSPPIds, replacing
        /// both. Every record needs a Typ_SPP element, because the type is split without a null
        /// check, and a numeric SPP_ID. A record without SPP_ID is first added under key 0 by
        /// Convert.ToInt32, and then int.Parse throws. Flag elements that are missing leave those
        /// flags false.
        /// </summary>
        private static void SPPDictionaryErzeugen(String sPath)
        {
            XPathDocument document = new XPathDocument(sPath + "/../" + m_strDataBase);
            XPathNodeIterator itt = document.CreateNavigator().Select("/" + "_KTSPP5573_1" + "/SSP_SPP_5573_1_240");
            // Both fields are replaced before parsing starts. An exception partway through
            // therefore leaves them non-null with only the records read so far, and the lazy null
            // checks elsewhere will not reload them.
            m_dbSPPTabelle = new Dictionary<int, SdcMemoryModuleKT.DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (itt.MoveNext())
            {
                SdcMemoryModuleKT.DB_ENTRY entry = new SdcMemoryModuleKT.DB_ENTRY();
                XPathNodeIterator itt2 = itt.Current.SelectChildren(XPathNodeType.Element);
                while (itt2.MoveNext())
                {
                    // Element names are compared case-sensitively, and unknown child elements are
                    // ignored.
                    if (String.Compare(itt2.Current.Name, "Position") == 0)
                        entry.nPos = Convert.ToInt32(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Typ_SPP") == 0)
                        entry.strType = itt2.Current.Value;
                    else if (String.Compare(itt2.Current.Name, "Online-Read") == 0)
                        entry.bOnlineRead = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Offline-Read") == 0)
                        entry.bOfflineRead = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Online-Write") == 0)
                        entry.bOnlineWrite = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Offline-Write") == 0)
                        entry.bOfflineWrite = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Online-Reset") == 0)
                        entry.bOnlineReset = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "SPP_ID") == 0)
                        entry.strSPP_ID = itt2.Current.Value;
                    else if (String.Compare(itt2.Current.Name, "ID") == 0)
                        entry.strID = itt2.Current.Value;
                }

                // Typ_SPP may carry a subtype after the first colon: "T:S" becomes strType "T" and
                // strSubType "S". A type without a colon gets an empty subtype.
                int n = entry.strType.IndexOf(':');
                if (n == -1)
                    entry.strSubType = "";
                else
                {
                    entry.strSubType = entry.strType.Substring(n + 1);
                    entry.strType = entry.strType.Substring(0, n);
                }
                // Dictionary.Add throws ArgumentException on a repeated SPP_ID, which aborts the
                // whole load.
                m_dbSPPTabelle.Add(Convert.ToInt32(entry.strSPP_ID), entry);
                // Groups the SPP IDs by Position, so several IDs that share one address stay
                // together.
                if (m_dbEEAdrSPPIds.ContainsKey(entry.nPos))
                    m_dbEEAdrSPPIds[entry.nPos].Add(int.Parse(entry.strSPP_ID));
                else
                {
                    List<int> value = new List<int>();
                    value.Add(int.Parse(entry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(entry.nPos, value);
                }
            }
        }
        /// <summary>
        /// Same record parsing as SPPDictionaryErzeugen, with four differences for the older table:
        /// sPath is the complete file path, the key is the SPP_ID string, no Position index is
        /// built, and the result is returned instead of stored. UpdateAfterUpload_200 uses it only
        /// for files in the 422 format.
        /// </summary>
        private static Dictionary<String, SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(String sPath)
        {
            XPathDocument document = new XPathDocument(sPath);
            XPathNodeIterator itt = document.CreateNavigator().Select("/" + "_KTSPP5573" + "/SSP_SPP_5573_" + "240");
            Dictionary<String, SdcMemoryModuleKT.DB_ENTRY> dbAltesSPPTabelle = new Dictionary<String, SdcMemoryModuleKT.DB_ENTRY>();
            while (itt.MoveNext())
            {
                SdcMemoryModuleKT.DB_ENTRY entry = new SdcMemoryModuleKT.DB_ENTRY();
                XPathNodeIterator itt2 = itt.Current.SelectChildren(XPathNodeType.Element);
                while (itt2.MoveNext())
                {
                    if (String.Compare(itt2.Current.Name, "Position") == 0)
                        entry.nPos = Convert.ToInt32(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Typ_SPP") == 0)
                        entry.strType = itt2.Current.Value;
                    else if (String.Compare(itt2.Current.Name, "Online-Read") == 0)
                        entry.bOnlineRead = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Offline-Read") == 0)
                        entry.bOfflineRead = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Online-Write") == 0)
                        entry.bOnlineWrite = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Offline-Write") == 0)
                        entry.bOfflineWrite = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "Online-Reset") == 0)
                        entry.bOnlineReset = Convert.ToBoolean(itt2.Current.Value);
                    else if (String.Compare(itt2.Current.Name, "SPP_ID") == 0)
                        entry.strSPP_ID = itt2.Current.Value;
                    else if (String.Compare(itt2.Current.Name, "ID") == 0)
                        entry.strID = itt2.Current.Value;
                }

                int n = entry.strType.IndexOf(':');
                if (n == -1)
                    entry.strSubType = "";
                else
                {
                    entry.strSubType = entry.strType.Substring(n + 1);
                    entry.strType = entry.strType.Substring(0, n);
                }
                // Keys are strings here, so duplicates still throw, and "07" and "7" count as
                // different keys.
                dbAltesSPPTabelle.Add(entry.strSPP_ID, entry);
            }
            return dbAltesSPPTabelle;
        }


        /// <summary>
        /// Recomputes the configuration after the plant number is edited. Item values are extracted
        /// into a CObject5573_1_210, and a preset for the new plant number is applied if the number
        /// changed. Derived CO and PA data are then rebuilt and written back through the same
        /// CDataManager cursor, in a fixed order that must match the item list. Any exception is
        /// only traced, so the method always reports success, possibly with items only partly
        /// written.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation>
                                                        a_delayedOperation
                                                       )
        {
            try
            {
                string sUserLv = String.Format("{0:d}", CGlobals.g_iUserLevel);
                CDataManager loDataManager = new CDataManager(a_data);

                CObject5573_1_210 loObject = new CObject5573_1_210();

				// The database user level is set before extraction. It is later replaced by the
				// value read from the items just before UpdateTreeItems.
				loObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                loObject.ExtractCommonData(ref loDataManager);

                // Presets run only when the internal plant number differs from the previous one,
                // so re-running the handler with an unchanged number keeps the user's edits.
                if (loObject.conf.anlagen_nummer_intern != loObject.conf.anlagen_nummer_vorherige)
                {
                    // Each case loads the presets for one plant number. Numbers without a preset
                    // are only traced and still go on to the recalculation below.
                    switch (loObject.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            loObject.anlagen_vorgabe_10();
                            break;
                        case 11:
                            loObject.anlagen_vorgabe_11();
                            break;
                        case 12:
                            loObject.anlagen_vorgabe_12();
                            break;
                        case 13:
                            loObject.anlagen_vorgabe_13();
                            break;
                        case 15:
                            loObject.anlagen_vorgabe_15();
                            break;
                        case 16:
                            loObject.anlagen_vorgabe_16();
                            break;
                        case 19:
                            loObject.anlagen_vorgabe_19();
                            break;
                        case 20:
                            loObject.anlagen_vorgabe_20();
                            break;
                        case 21:
                            loObject.anlagen_vorgabe_21();
                            break;
                        case 22:
                            loObject.anlagen_vorgabe_22();
                            break;
                        case 23:
                            loObject.anlagen_vorgabe_23();
                            break;
                        case 30:
                            loObject.anlagen_vorgabe_30();
                            break;
                        case 31:
                            loObject.anlagen_vorgabe_31();
                            break;
                        case 32:
                            loObject.anlagen_vorgabe_32();
                            break;
                        case 33:
                            loObject.anlagen_vorgabe_33();
                            break;
                        case 35:
                            loObject.anlagen_vorgabe_35();
                            break;
                        case 40:
                            loObject.anlagen_vorgabe_40();
                            break;
                        case 41:
                            loObject.anlagen_vorgabe_41();
                            break;
                        case 45:
                            loObject.anlagen_vorgabe_45();
                            break;
                        case 100:
                            loObject.anlagen_vorgabe_100();
                            break;
                        case 101:
                            loObject.anlagen_vorgabe_101();
                            break;
                        case 110:
                            loObject.anlagen_vorgabe_110();
                            break;
                        case 111:
                            loObject.anlagen_vorgabe_111();
                            break;
                        case 112:
                            loObject.anlagen_vorgabe_112();
                            break;
                        case 116:
                            loObject.anlagen_vorgabe_116();
                            break;
                        case 119:
                            loObject.anlagen_vorgabe_119();
                            break;
                        default:
                            // The internal number is stored tenfold: for 125 the trace shows
                            // 12.50, using the current culture's decimal separator.
                            Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", loObject.conf.anlagen_nummer_intern / (double)10));
                            break;
                    }
                }

                // Order matters here. The plant's operating mode is set first, the CO data is
                // derived from it, and the PA data from the CO data, before anything is written
                // back.
                loObject.SetzeAnlagenFunktionsweise();
                loObject.setup_co_daten();
                loObject.setup_pa_daten();

                loObject.UpdateCommonData(ref loDataManager);

                // Copies the 166-item block at the cursor onto the 166 items that follow it. Each
                // pass does one read and one write: MoveIterator(165) lands 166 items after the
                // item just read, and MoveIterator(-166) returns to the next source item. After
                // the last pass the cursor rests at the start of the second block, where
                // UpdateConfData continues.
                for (int n = 0; n < 166; ++n)
                {
                    String sTemp = loDataManager.ExtractString();
                    loDataManager.MoveIterator(165);
                    loDataManager.AddString(sTemp, 0, 2);
                    loDataManager.MoveIterator(-166);
                }
                loObject.UpdateConfData(ref loDataManager);

                // Same copy for a 90-item block: item k is written 90 items further on, and the
                // cursor ends at the start of the copy, where UpdatePA1Data continues.
                for (int n = 0; n < 90; ++n)
                {
                    String sTemp = loDataManager.ExtractString();
                    loDataManager.MoveIterator(89);
                    loDataManager.AddString(sTemp, 0, 2);
                    loDataManager.MoveIterator(-90);
                }
                // The four PA blocks and the sensor block are written in this order, each call
                // continuing from where the previous one left the cursor.
                loObject.UpdatePA1Data(ref loDataManager);
                loObject.UpdatePA2Data(ref loDataManager);
                loObject.UpdatePA4Data(ref loDataManager);
                loObject.UpdatePA5Data(ref loDataManager);
                loObject.UpdateFuehlerData(ref loDataManager);
            	// Reads the user level from the item after the sensor data, replacing the database
            	// value set at the start, before UpdateTreeItems uses it.
            	loObject.m_iUserLevel = loDataManager.ExtractInt();
                loObject.UpdateTreeItems(ref loDataManager);
            }
            catch (Exception exc)
            {
				// The exception is traced and swallowed, and the caller still receives true.
				Trace.WriteLine(exc.Message);
            }
            return true;
        }







        /// <summary>
        /// Handler for the database's languageChangedEvent, subscribed in UpdateAfterUpload_200.
        /// The sender must be the IBaseDatabase, since the cast throws otherwise. The language file
        /// is reloaded from its ModuleDirectory value with the new language.
        /// </summary>
        public static void languageChangedEventHandler(Object sender, EventArgs e)
        {
            IBaseDatabase database = (IBaseDatabase)sender;
            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(),
                                   database.language);
        }

        /// <summary>
        /// Packs the current parameter values into a compressed controller image stored in
        /// parameter 9999. Parameters are generated into a fresh Reglerabbild, interlocks are
        /// computed, and the result is imported back so dependent parameters agree. The image is
        /// then compressed, together with a header, into the string value. The LoadFile branch of
        /// UpdateAfterUpload_200 reads this value back when a file holds only ID 9999.
        /// m_dbSPPTabelle must be loaded before this runs.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung.Reglerabbild loReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // von Parameterdateninhalt nach Abbild
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, loReglerabbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref loReglerabbild);
            // von Abbild nach Parameterdateninhalt
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, loReglerabbild, m_dbSPPTabelle);

            // zusätzliche Angaben für die Abbildgenerierung
            AppDatenaustausch.CompleteAbbildHeader stZusatzInfos = new AppDatenaustausch.CompleteAbbildHeader();
            // Header fields: device type 5573, firmware from parameter 2 and serial low word from
            // parameter 3; hardware version and serial high word are 0. The casts to ushort keep
            // only the low 16 bits, so 70000 becomes 4464.
            stZusatzInfos.type = 5573;
            stZusatzInfos.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            stZusatzInfos.hwVersion = 0;
            stZusatzInfos.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            stZusatzInfos.serialHi = 0;
            
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(loReglerabbild.aDatentraegerabbild, stZusatzInfos);

        }

        /// <summary>
        /// Main post-upload callback, which dispatches on the host action: new device, start,
        /// whole-device read, memory-module read, file load (called once before and once after
        /// loading), import/export, or anything else. Most branches end with the same round trip of
        /// parameters → Reglerabbild → RENVOTIX_240 interlocks → parameters, gated by
        /// m_bVerriegelungenBerechnen. Unless a branch returns early, the handler then rebuilds
        /// parameter 9999, sets up language handling once, and restores the host's modified flag.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
		{
			// Es darf ausgelesene .tro nicht "verfälscht" werden. isModified wird vom TV4 genutzt, um zu verhindern, dass versehentlich Dateien überschrieben werden
            IApplicationRemoteControl controlManager = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // Captured before any write, so the final step can clear a modified flag that only
            // this handler caused.
            bool bIstModifiziert = controlManager.isModified();

            // Makes sure the directory for loaded binary files exists before any branch uses it.
            if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            // Lazy load of the SPP table, which every image routine below needs.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            }

            try
            {
                Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<{0}",'\n'));

                IOperatingMode loOperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int onlyCommsLoadOrSave = loOperatingMode.getUserLevel();

                TTV4Action action = loOperatingMode.getAction();
                String strAction = String.Format("ccccc {0}", action);
                Trace.WriteLine(strAction);
                bool bOnlineMode = controlManager.isOnlineMode;

                // Kaltstart ausgeführt, dann ersten Eintrag des Reglerneustart Array auslesen
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    // A new device starts without saved conversions. The cold-start image is
                    // computed and handed to ModulDatenaustausch.
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung.Reglerabbild tliLilisSpeicherabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_240.RENVOTIXReglerKaltstart(ref tliLilisSpeicherabbild);
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(tliLilisSpeicherabbild.aDatentraegerabbild);
                }

                // On Start, the file-load, read and write events are hooked. Because += is used,
                // the handlers are added again on every Start action.
                if (action == TTV4Action.Start)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += CMain.OnReadParams;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += CMain.OnWriteParams;
                    // Probes for an empty item list. If the list is empty, a_data[0] throws and
                    // the handler returns true at once, skipping parameter 9999, the language
                    // setup and the modified-flag reset at the end.
                    try
                    {
                        String ss = a_data[0].communicationItem;
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                    // Offline start: all parameters come from the cold-start image, and the shadow
                    // plant is then derived from parameters 9, 2, 8, 6 and 5.
                    if (!bOnlineMode)
                    {
                        RENVOTIXAnbindung.Reglerabbild tliLilisSpeicherabbild = new RENVOTIXAnbindung.Reglerabbild(1);

                        // Abbild Reglerneustart erstellen
                        RENVOTIX_240.RENVOTIXReglerKaltstart(ref tliLilisSpeicherabbild);
                        // von Abbild nach Parameterdateninhalt
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tliLilisSpeicherabbild, m_dbSPPTabelle);

                        IBaseParameter lOptAnlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                        int nVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                        int nAnlNrIntern = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                        int nShadowFBAnzahl = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                        int nMAsterFBAnzahl = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                        Utility.SetShadowAnlage(lOptAnlage, nVersion, nAnlNrIntern, nShadowFBAnzahl, nMAsterFBAnzahl);
                    }
                }
                else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // Kein vollständiges Laden mehr anstoßen, nur beim exklusiven "Komplettes Gerät auslesen" machen
                    CMain.m_readWholeDeviceCommand = false;
                    
                    // die geleerten Daten mit dem zuletzt ausgelesenen Überschreiben
                    RENVOTIXAnbindung.Reglerabbild tlildirektVerbindung = new RENVOTIXAnbindung.Reglerabbild(1);

                    // The device image comes from DatenabbildVonDateiAuslesen and is used only if
                    // its file was written less than 70 seconds ago.
                    SpeicherabbildRegler SpeichermodulAbbild = DatenabbildVonDateiAuslesen();
                    
                    // Versionsnummer unter 132 auf 131 setzen
                    const int TRO_VERSION_ADRESSE = 1578;
                    // For module versions below 132, only the byte at TRO_VERSION_ADRESSE is set
                    // to 131; the other byte of the 16-bit version stays as read. The status check
                    // comes first because the byte array is null when the read failed.
                    if (SpeichermodulAbbild.enStatus == StatusAbbildAuslesen.AllesOK &&
                        a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                        SpeichermodulAbbild.anSpeicherabbild[TRO_VERSION_ADRESSE] = (byte)131;
                    
                    // Shares the array with SpeichermodulAbbild, so the copies below change that
                    // array in place.
                    tlildirektVerbindung.aDatentraegerabbild = SpeichermodulAbbild.anSpeicherabbild;
                    if (SpeichermodulAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild tllpDirektVerbindung = new RENVOTIXAnbindung.Reglerabbild(1);
                        // Memory-module images take most of the range 512 to 749 from the
                        // cold-start image: that is 238 addresses starting at 512, except the 21
                        // listed addresses, which keep the module's bytes.
                        if (SpeichermodulAbbild.nAbbildTyp != TypDatenabbild.Direktverbindung)
                        {
                            RENVOTIXAnbindung.Reglerabbild tlilxInitialisierung = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_240.RENVOTIXReglerKaltstart(ref tlilxInitialisierung);
                            List<int> nichtUebernehmeAdr = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                            for (int n = 0; n < 238; n++)
                            {
                                int nAdr = 512 + n;
                                if (!nichtUebernehmeAdr.Contains(nAdr))
                                    tlildirektVerbindung.aDatentraegerabbild[nAdr] = tlilxInitialisierung.aDatentraegerabbild[nAdr];
                            }
                            
                            // Both module kinds take bytes 2200 to 4095 from the cold-start image
                            // (2200 + 1896 = 4096, the end of the image). The small module also
                            // takes the 152 bytes from 2048 to 2199.
                            if (SpeichermodulAbbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                                Buffer.BlockCopy(tlilxInitialisierung.aDatentraegerabbild, 2048, tlildirektVerbindung.aDatentraegerabbild,
                                                 2048, 152);
                            Buffer.BlockCopy(tlilxInitialisierung.aDatentraegerabbild, 2200, tlildirektVerbindung.aDatentraegerabbild,
											  2200, 1896);
                            // Parameters are loaded from the patched image before the conversion
                            // check runs.
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                        }

                        // tllpDirektVerbindung starts with the same array and is then passed to
                        // the version conversion. AbbilderVergleichen compares the two images,
                        // records the converted bytes in m_dKonvertierungen, saves them, and
                        // returns false if any byte outside its excluded addresses differs.
                        tllpDirektVerbindung.aDatentraegerabbild = tlildirektVerbindung.aDatentraegerabbild;
                        RENVOTIX_240.RENVOTIXVersionskonvertierung(ref tllpDirektVerbindung);

                        // Direktverbindungseinträge auslesen
                        if (!AbbilderVergleichen(tlildirektVerbindung.aDatentraegerabbild, tllpDirektVerbindung.aDatentraegerabbild))
                        {
                            // wenn die Änderung nicht nur die letzte Hauptbugfix-Stelle betrifft, reklamieren
                            IBaseParameter par = a_data[0].database.currentParameterTable.parameters[2];
                            // Module version text, taken from the default of parameter 2 and shown
                            // in the dialog next to the device version.
                            String sModulVersion = CMain.GetVersionString(int.Parse(par.defaultValue));

                            String strTitel = "";
                            String strMeldung = "";
                            String strAkzeptieren = "";
                            String strVerwerfen = "";
                            CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strTitel = lm.getString("strVersionConversionCompatible");
                            strMeldung = lm.getString("strVersionConversionCompatibleDesc");
                            strAkzeptieren = lm.getString("strVersionConvertButton");
                            strVerwerfen = lm.getString("strCancelButton");

                            String sGeraeteVersion = CMain.GetVersionString(BitConverter.ToInt16(tlildirektVerbindung.aDatentraegerabbild, TRO_VERSION_ADRESSE));
                            bool bFuehreVersionskonvertierungDurch = false;
                            // Only a device version in a different decade from the module version
                            // leads to the question. Within the same decade
                            // bFuehreVersionskonvertierungDurch stays false and the converted
                            // image is not used.
                            if (!CMain.SameDecade(BitConverter.ToInt16(tlildirektVerbindung.aDatentraegerabbild, TRO_VERSION_ADRESSE), int.Parse(par.defaultValue)))
                            {
                                bFuehreVersionskonvertierungDurch = true;

                                // The first button accepts; closing the dialog any other way
                                // cancels the conversion.
                                if (CMessageBox.Show(strTitel, strMeldung.Replace("$DEVICEVERSION$", sGeraeteVersion).Replace("$MODULVERSION$", sModulVersion),
                                        a_applicationInfo.applicationTitle, new string[] { strAkzeptieren, strVerwerfen },
                                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                    bFuehreVersionskonvertierungDurch = false;
                            }
                            // On acceptance, the converted image replaces the device image,
                            // interlocks are computed and imported, and m_bVerriegelungenBerechnen
                            // is cleared so the recalculation below is skipped once.
                            if (bFuehreVersionskonvertierungDurch)
                            {
                                tlildirektVerbindung.aDatentraegerabbild = tllpDirektVerbindung.aDatentraegerabbild;
                                // lokale Kopie der Verriegelungen, wird diese von der Gerätedatei überschrieben, geht es bei den folgenden Aktionen verloren
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref tlildirektVerbindung);
                                // von Abbild nach Parameterdateninhalt
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // For an unreadable or stale image, a fresh empty Reglerabbild is used,
                        // the user is told that the consistency check is impossible, and
                        // m_bConversionOnline is turned off.
                        tlildirektVerbindung = new RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        String sTemp = "";
                        String strAkzeptieren = lm.getString("strVersionConvertButton");
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref sTemp);
                        CMessageBox.Show(sTemp, strAkzeptieren, MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }
                    
                    // Recalculates interlocks from the current parameters unless a branch above
                    // already did so. In that case the else branch re-arms the switch for the next
                    // call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        // von Abbild nach Parameterdateninhalt
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref tlildirektVerbindung);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Parameters flagged with bit 0x0001 are reset to their defaults after every
                    // read.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    // Memory-module read: for the listed type parameters a value of "0" becomes
                    // "2", and other values are kept. Errors on single items are ignored so the
                    // loop can continue.
                    foreach (ITreeItem parameter in a_data)
                    {
                        try
                        {
                            if (parameter is IBaseParameter)
                            {
                                if (parameter.communicationItem == "178" || //FB05 TWW typ
                                   parameter.communicationItem == "181" || // FB06 HK1 typ
                                   parameter.communicationItem == "184" || // FB07 HK2 typ
                                   parameter.communicationItem == "361" || // FB12 HK3 typ
                                   parameter.communicationItem == "364" || // FB13 Sammelerfassung typ
                                   parameter.communicationItem == "367") // FB14 Kessel typ
                                {
                                    if (parameter.Value == "0")
                                        parameter.Value = "2";
                                }
                            }
                        }
                        catch(Exception)
                        {
                        }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.LoadFile)
                {
                    // First LoadFile call, before the file is loaded: the NEUEVERSION432INDIKATOR
                    // parameter is set to "10", and recalculation is suspended until the second
                    // call.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // vor Laden
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem parameter in a_data)
                        {
                            if (parameter.name == "NEUEVERSION432INDIKATOR")
                            {
                                parameter.Value = "10";
                                break;
                            }
                        }
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // nach Laden
                        m_bEventVorLadenAbgeschlossen = false;
                        // Second call: re-arms recalculation. The branches below may clear it
                        // again.
                        m_bVerriegelungenBerechnen = true;


                        // prüfen, welche Parameter es gibt, Reglerdatum aus Medium auslesen
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile lstProcessedLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> lstrIdsLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(lstProcessedLoadedFile);

                        // wenn nur das Abbild geladen wurde, wird der Regler direkt genommen
                        if (lstrIdsLoadedFile[0] == "9999" && lstrIdsLoadedFile.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // nur das Reglerabbild geladen, wird die direkt verwendet und die Checks nicht mehr durchgeführt
                                Byte[] strAbbild = AppDatenaustausch.GetAbbildFromCompressedString(a_data[0].database.currentParameterTable.parameters[9999].Value);

                                // nach Parametereinträgen umrechnen
                                RENVOTIXAnbindung.Reglerabbild tliAbbildfileAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                                // The decompressed bytes go to the start of a fresh image; any
                                // bytes past their length keep the fresh image's contents.
                                Buffer.BlockCopy(strAbbild, 0, tliAbbildfileAbbild.aDatentraegerabbild, 0, strAbbild.Length);

                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref tliAbbildfileAbbild);

                                // von Abbild nach Parameterdateninhalt
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tliAbbildfileAbbild, m_dbSPPTabelle);

                                // Prevents the recalculation below from overwriting the values
                                // just imported.
                                m_bVerriegelungenBerechnen = false;

                                IBaseParameter lOptAnlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                                int nVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                                int nAnlNrIntern = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                                int nShadowFBAnzahl = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                                int nMAsterFBAnzahl = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                                Utility.SetShadowAnlage(lOptAnlage, nVersion, nAnlNrIntern, nShadowFBAnzahl, nMAsterFBAnzahl);
                            }
                        }
                        else
                        {
                            // prüfen ob das geladene Gerätedatum im Format einer 422-Datei vorliegt => die aktuellen Indikatoren Read1 und Write1 ersetzen
                            foreach (ITreeItem parameter in a_data)
                            {
                                // A marker still at "10" after loading marks a 422-format file. In
                                // either case the marker is then reset to its default.
                                if (parameter.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (parameter.Value == "10")
                                        m_bGeladeneDateiFormat422 = true;

                                    parameter.Value = parameter.defaultValue;
                                    break;
                                }
                            }

                            // zuerst die alten Parameter => Regler => Abbild => Neue Parameter generieren und schreiben
                            if (m_bGeladeneDateiFormat422)
                            {
                                // Liste der geladenen Parameter von .tro-Datei
                                List<string> Parameter422 = new List<string>();

                                // parameterIndex => wo ist der StateEx Eintrag und die ID in der Liste
                                int id = 0;
                                int parameterIndex = 0;

                                for (int i = 0; i < lstProcessedLoadedFile.lilisParameterItems[0].Count; i++)
                                {
                                    if (lstProcessedLoadedFile.lilisParameterItems[0][i] == "StateEx")
                                    {
                                        parameterIndex = i;
                                    }
                                    else if (lstProcessedLoadedFile.lilisParameterItems[0][i] == "Item")
                                    {
                                        id = i;
                                    }
                                }
                                
                                // Collects the IDs of rows whose StateEx column is "edit". The
                                // header row itself never matches, because its cell holds
                                // "StateEx".
                                foreach (List<string> Eintragsliste in lstProcessedLoadedFile.lilisParameterItems)
                                {
                                    if (Eintragsliste[parameterIndex] == "edit")
                                    {
                                        Parameter422.Add(Eintragsliste[id]);
                                    }
                                }

                                RENVOTIXAnbindung.Reglerabbild tlildirektVerbindung = new RENVOTIXAnbindung.Reglerabbild(1);
                                // The old SPP table and the old parameter list are both read from
                                // files in the module directory.
                                Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> m_dbAltesSPPTabelle = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\" + "OldKTSPP422.xml");
                                // Parameter erzeugen
                                List <TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lstTreeListeParameterEntries = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\" + "Old422.xml");
                                
                                // Mehrfachfelder aus den Parametern bestimmen
                                List<string> lstMehrfachFelderId = new List<string>();
                                Dictionary<string, List<int>> indexMehrfachfelder = new Dictionary<string, List<int>>();

                                // Groups old entries whose communication item contains '&' by that
                                // item with '&' removed, recording their positions in
                                // lstTreeListeParameterEntries. For example, entries "&30" at
                                // position 4 and "30&" at position 9 give "30" → [4, 9].
                                for (int i = 0; i < lstTreeListeParameterEntries.Count; i++)    
                                {
                                    if (lstTreeListeParameterEntries[i].communicationItem.Contains('&'))
                                    {
                                        string id_achtung = lstTreeListeParameterEntries[i].communicationItem.Replace("&", "");
                                        if (!lstMehrfachFelderId.Contains(id_achtung))
                                        {
                                            List<int> indexes = new List<int>();
                                            indexes.Add(i);
                                            lstMehrfachFelderId.Add(id_achtung);
                                            indexMehrfachfelder.Add(id_achtung, indexes);
                                        }
                                        else
                                        {
                                            indexMehrfachfelder[id_achtung].Add(i);
                                        }
                                    }

                                } 

                                // Pro Mehrfachfeld die Werte auswerten:
                                foreach (KeyValuePair<string, List<int>> ID_achtung_parameter_array in indexMehrfachfelder)
                                {
                                    // Keys that appear in either consistency list are not adjusted
                                    // here.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(ID_achtung_parameter_array.Key) &&
                                        !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(ID_achtung_parameter_array.Key))
                                    {
                                        bool Eintragsliste = false;

                                        // If any member was edited in the file, the file carries
                                        // its own values, so the group is left alone.
                                        for (int i = 0; i < ID_achtung_parameter_array.Value.Count; i++)
                                        {
                                            if (Parameter422.Contains(lstTreeListeParameterEntries[ID_achtung_parameter_array.Value[i]].Id))
                                            {
                                                Eintragsliste = true;
                                                break;
                                            }
                                        }
                                        if (!Eintragsliste)
                                        {
                                            bool bAllesGleich = true;
                                            // Compares neighbours only, which is enough to tell
                                            // whether every member holds the same value.
                                            for (int i = 0; i < ID_achtung_parameter_array.Value.Count - 1; i++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(lstTreeListeParameterEntries[ID_achtung_parameter_array.Value[i]].Id)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(lstTreeListeParameterEntries[ID_achtung_parameter_array.Value[i + 1]].Id)].Value)
                                                {
                                                    bAllesGleich = false;
                                                    break;
                                                }
                                            }
                                            // Alle Werte vom Mehrfachfeld gleich: wird der Wert von der alten Datei mitgenommen, muss alles auf den Wert gesetzt werden.
                                            if (bAllesGleich)
                                            {
                                                // nur umsetzen, wenn Achtungsflag ungleich ist
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(ID_achtung_parameter_array.Key)].Value !=
                                                            a_data[0].database.currentParameterTable.parameters[int.Parse(lstTreeListeParameterEntries[ID_achtung_parameter_array.Value[0]].Id)].Value )
                                                {
                                                    // For example, if all members hold "5" and parameter
                                                    // 30 holds "7", parameter 30 becomes "5". The key
                                                    // and the IDs go through int.Parse, so they must be
                                                    // numeric.
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(ID_achtung_parameter_array.Key)].Value = a_data[0].database.currentParameterTable.parameters[int.Parse(lstTreeListeParameterEntries[ID_achtung_parameter_array.Value[0]].Id)].Value; 
                                                }
                                            }
                                        }
                                    }
                                }

                                // von Parameter nach alten Abbild
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, lstTreeListeParameterEntries, Parameter422, tlildirektVerbindung, m_dbAltesSPPTabelle);
                                // von Abbild nach Parameter
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref tlildirektVerbindung);
                                // Values enter the image through the old table and come back out
                                // through the current table m_dbSPPTabelle.
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);

                                // Clears the switch so the recalculation below is skipped for this
                                // load.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // nur wenn das Abbild nicht direkt geladen wurde, muss etwas neu berechnet werden
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Reglerabbild in 240 Form generieren
                            RENVOTIXAnbindung.Reglerabbild tlildirektVerbindung = new RENVOTIXAnbindung.Reglerabbild(1);
                            // Normal file load: parameters → image → interlocks → parameters.
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref tlildirektVerbindung);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);

                            // Wenn Anlagentyp nicht im Resourcedump dabei war, muss per Hand ausgelesen werden
                            if (!lstrIdsLoadedFile.Contains("8"))
                            {
                                // When ID 8 was not in the file, parameters 6 and 8 are taken from
                                // tro item "6" of the loaded file. The low byte goes to parameter
                                // 6 and the high byte to parameter 8, so 0x0A03 gives 3 and 10.
                                // Parameter 9 is then recomputed through postRead.
                                ushort nValue = Convert.ToUInt16((AppDomain.CurrentDomain.GetData("TroFile") as CTroFile)
                                                                            .parameterData.getByTroItem("6").Value);
                                ushort nValueShadowFBs = (ushort)(nValue & 0x00ff);
                                ushort nValueMasterFBs = (ushort)((nValue & 0xff00)>>8);

                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue = nValueShadowFBs;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue = nValueMasterFBs;
                                // Anlagentyp wird nach edm berechnet
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable
                                                .parameters[9].postRead(a_delayedOperation);
                            }

                            // Reads the inputs for SetShadowAnlage. Just before that call,
                            // parameter 4 is set to 0 for versions below 304 and to 1 otherwise,
                            // the same rule as in PostReadVersion.
                            IBaseParameter lOptAnlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                            int nVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                            int nAnlNrIntern = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                            int nShadowFBAnzahl = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                            int nMAsterFBAnzahl = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                            ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4].intValue = nVersion < 304 ? 0 : 1;
                            Utility.SetShadowAnlage(lOptAnlage, nVersion, nAnlNrIntern, nShadowFBAnzahl, nMAsterFBAnzahl);

                            // Wenn nur Reglerdatei ausgelesen wird, muss die Anlagenkonsistenz eingehalten werden, dabei Shadow aufgrund der aktuell geladenen Anlage anpassen
                            IBaseParameter loFeld_5 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5];
                            IBaseParameter loFeld_6 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6];

                            // Keeps parameters 5 and 6 equal. Parameter 5 takes 6's value when ID
                            // 8 was not loaded or when parameter 5 holds "0" or "65535"; otherwise
                            // parameter 6 takes 5's value.
                            if (!lstrIdsLoadedFile.Contains("8") || loFeld_5.Value == "0" || loFeld_5.Value == "65535")
                                loFeld_5.Value = loFeld_6.Value;
                            else
                                loFeld_6.Value = loFeld_5.Value;
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }        
                }
                else
                {
                    // Import/export only resets flagged parameters and returns, skipping parameter
                    // 9999, the language setup and the modified-flag reset.
                    if (action == TTV4Action.ImportExport)
                    {
                        SanityCheckGeraetAusgelesen(a_data);
                        return true;
                    }
                    // Offline: recalculates unless an edit handler already did so, in which case
                    // the switch is only re-armed. In online mode the switch is left as it is.
                    if(!bOnlineMode) // Im Online Mode schon aktualisiert
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Reglerabbild in 240 Form generieren
                            RENVOTIXAnbindung.Reglerabbild tlildirektVerbindung = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref tlildirektVerbindung);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tlildirektVerbindung, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so the steps below run only when no branch failed.
                throw ex;
            }

            // Runs after every branch that does not return early, so parameter 9999 always matches
            // the final parameter values.
            ErzeugeKomplettesAbbildFuerID9999(a_data);
            
            // Language setup runs while Globals.g_strLangCode is empty, and this is also where the
            // database's language change is hooked.
            if (Globals.g_strLangCode == string.Empty)
            {
                Globals.g_applicationInfo = a_applicationInfo;
                CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(),
                                           a_applicationInfo.language);
                try
                {
                    a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show(exc.Message + ":\r\n" + exc.StackTrace);
                }
            }
            // Set on every pass that reaches this point; nothing in this class clears it.
            CGlobals.g_bUpdatingAfterUploading = true;

            // wenn die Datei selbst nicht modifiziert ist => an den ursprünglichen Wert zurücksetzen!
			if (!bIstModifiziert &&
				controlManager.isModified())
			{
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            }

            return true;
		}

        /// <summary>
        /// Resets to its default every parameter whose flags have bit 0x0001 set: flags 0x0005 are
        /// reset, flags 0x0004 are kept. Items that are not IBaseParameter are skipped.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem parameter in a_data)
            {
                if (parameter is IBaseParameter)
                {
                    if (((int)((IBaseParameter)parameter).parameterFlags & 0x0001) == 0x0001)
                    {
                        parameter.Value = parameter.defaultValue;
                    }
                }
            }
        }

		/// <summary>
		/// Runs before a download. It asks the user and returns false on No, which stops the
		/// download. On Yes it rewrites derived items in place through one CDataManager cursor, in
		/// a fixed order: CO info bytes as hex strings, the M2 data set, the measurement groups,
		/// holiday strings and the temperature unit. Each MoveIterator offset depends on the item
		/// layout, so items must not be added or reordered without adjusting the offsets.
		/// </summary>
		public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data,
															 IApplicationInfo a_applicationInfo,
															 IList<IDelayedOperation>
															 a_delayedOperation
															)
		{
            String sTemp = "";
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref sTemp);
            if (StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(sTemp, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo,
                    ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.Yes)
            {
                bool bCo4Active = true;
                int i;
                float[] satz = new float[128];
                CDataManager loDataManager = new CDataManager(a_data);

                CObject5573_1_210 loObject = new CObject5573_1_210();
                loObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                loObject.ExtractCommonData(ref loDataManager);
                loObject.setup_co_daten();

                String strInfo;

                // Eight rows of three info bytes, in the order CO1, CO2, CO4, CO5, CO6, CO7, CO8,
                // CO3. This is the same order PostEditFBArray_210 uses when it reads the string
                // back.
                byte[][] tmpInfo = Utility.CreateJaggedArray<byte[][]>(8, 3);
                int[] coIndizes = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
                for (i = 0; i < 8; ++i)
                {
                    Array.Copy(loObject.conf.info[coIndizes[i]], tmpInfo[i], 3);
                }
                sTemp = String.Empty;
                // The 24 bytes become 48 uppercase hex digits, taking row i/3 and column i%3;
                // bytes 0x0A, 0x01, 0xFF start the string with "0A01FF".
                for (i = 0; i < 24; ++i)
                {
                    strInfo = string.Empty;
                    strInfo = string.Format("{0:X2}", tmpInfo[i / 3][i % 3]);
                    sTemp += strInfo;
                }
                // The combined string goes three items back from where ExtractCommonData left the
                // cursor, and the CO9 string goes into the item after it.
                loDataManager.MoveIterator(-3);
                loDataManager.AddString(sTemp, 2, 0);

                sTemp = String.Empty;
                // CO9 reuses row 0 of the table, which gives six hex digits.
                Array.Copy(loObject.conf.info[CGlobals.CO9], tmpInfo[0], 3);
                for (i = 0; i < 3; ++i)
                {
                    strInfo = string.Empty;
                    strInfo = string.Format("{0:X2}", tmpInfo[i / 3][i % 3]);
                    sTemp += strInfo;
                }

                loDataManager.AddString(sTemp, 2, 0);

                // Skips one item and sets the next item to 1.
                loDataManager.MoveIterator(1);
                loDataManager.AddString(1, 2, 0);

                // Moves the nine-value set that matches the hot-water mode into the first of three
                // consecutive nine-item blocks starting at cursor c. With a mixer the block at
                // c+18 is read; without one, the block at c+9. Moving back iMov + 9 (27 or 18)
                // returns the cursor to c, and the nine writes end at c+9.
                bCo4Active = loObject.WWmitMischer();
                Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());
                int iMov = 0;
                if (bCo4Active)
                {
                    loDataManager.MoveIterator(2 * 9);
                    iMov = 2 * 9;
                }
                else
                {
                    loDataManager.MoveIterator(9);
                    iMov = 9;
                }

                for (i = 0; i < 9; ++i)
                {
                    satz[i] = (float)loDataManager.ExtractFloat();
                }
                loDataManager.MoveIterator(-iMov - 9);
                for (i = 0; i < 9; ++i)
                {
                    loDataManager.AddString(satz[i], 2, 0);
                }

                // Leaves the cursor at q = c + 27, past the three blocks, where the four-item
                // measurement groups start.
                loDataManager.MoveIterator(2 * 9);

                // Flow-Werte
                bool bCO5FB10 = false;
                bool bCO5FB11 = false;
                bool bCO5FB13 = false;
                bool bCO6FB11 = false;
                bool bCO6FB12 = false;

                // These five configuration bits decide which four-item groups are copied.
                bCO5FB10 = loObject.GetInfo(CGlobals.CO5, 10);
                bCO5FB11 = loObject.GetInfo(CGlobals.CO5, 11);
                bCO5FB13 = loObject.GetInfo(CGlobals.CO5, 13);
                bCO6FB11 = loObject.GetInfo(CGlobals.CO6, 11);
                bCO6FB12 = loObject.GetInfo(CGlobals.CO6, 12);

                // hier sind die daten in der Reihenfolge Heizkreis 1,HK3,HK2,TWW

                if (bCO5FB10)
                {
                    // With CO5 F10 set, satz[0..3] come from q..q+3; otherwise, with CO6 F12 set,
                    // they come from q+16..q+19. Each branch returns the cursor to q.
                    for (i = 0; i < 4; i++)
                        satz[i] = (float)loDataManager.ExtractFloat();

                    loDataManager.MoveIterator(-4);
                }
                else if (bCO6FB12)
                {
                    // verschiebe Anfang um Messzeit HK1 und HK3 
                    loDataManager.MoveIterator(4 * 4);

                    for (i = 0; i < 4; i++)
                        satz[i] = (float)loDataManager.ExtractFloat();

                    loDataManager.MoveIterator(-20);
                }


                // With CO5 F11 set, satz[4..7] come from q+4..q+7, and if CO5 F13 is also set,
                // satz[0..3] are read again from q+8..q+11. Otherwise CO6 F11 fills satz[4..7]
                // from q+12..q+15. The cursor returns to q each time.
                if (bCO5FB11)
                {
                    loDataManager.MoveIterator(4);

                    for (i = 0; i < 4; i++)
                        satz[i + 4] = (float)loDataManager.ExtractFloat();

                    loDataManager.MoveIterator(-8);

                    if (bCO5FB13)
                    {
                        // verschiebe Anfang um Messzeit HK3
                        loDataManager.MoveIterator(8);

                        for (i = 0; i < 4; i++)
                            satz[i] = (float)loDataManager.ExtractFloat();

                        loDataManager.MoveIterator(-12);
                    }

                }
                else if (bCO6FB11)
                {
                    // verschiebe Anfang um Messzeit HK1
                    loDataManager.MoveIterator(4 * 3);

                    for (i = 0; i < 4; i++)
                        satz[i + 4] = (float)loDataManager.ExtractFloat();

                    loDataManager.MoveIterator(-16);
                }


                // satz[0..3] go to q+20..q+23, and the cursor then returns to q.
                if (bCO5FB10 || bCO6FB12 || bCO5FB13)
                {
                    // zum Anfang der zweiten Messgrößenzeile bewegen
                    loDataManager.MoveIterator(4 * 5);

                    for (i = 0; i < 4; i++)
                    {
                        loDataManager.AddString(satz[i], 2, 0);
                        Trace.WriteLine(String.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, satz[i]));
                    }
                    loDataManager.MoveIterator(-4 * 6);

                }
                // satz[4..7] go to q+24..q+27, and the cursor then returns to q.
                if (bCO5FB11 || bCO6FB11)
                {
                    // überspringe Temperaturdatensatz
                    loDataManager.MoveIterator(4 * 6);
                    for (i = 0; i < 4; i++)
                    {
                        loDataManager.AddString(satz[i + 4], 2, 0);
                        Trace.WriteLine(String.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, satz[i + 4]));
                    }
                    loDataManager.MoveIterator(-4 * 7);
                }



                //Ferienkonfiguration
                loDataManager.MoveIterator(4 * 7);
                // The holiday entries start at q+28. Each of the three strings is uppercased,
                // every 'P' is replaced by a comma, and the result is written back in place, so
                // "1p5" becomes "1,5".
                for (i = 0; i < 3; ++i)
                {
                    sTemp = loDataManager.ExtractString();
                    sTemp = sTemp.ToUpper();
                    sTemp = sTemp.Replace('P', ',');
                    loDataManager.MoveIterator(-1);
                    loDataManager.AddString(sTemp, 2, 0);
                    Trace.WriteLine(String.Format("PostEditNumber  {0}", sTemp));
                }


                // Keeps only the low byte of the unit value, so 0x0102 becomes 2. The following
                // item is read past, and the cursor moves back two items to rewrite the unit item.
                int nTemperaturUnit = loDataManager.ExtractInt();
                loDataManager.ExtractInt();

                int nNewValue = (byte)nTemperaturUnit;

                loDataManager.MoveIterator(-2);
                loDataManager.AddString(nNewValue, 2, 0);
            }
            else
            {
                // No leaves every item unchanged and returns false.
                return false;
            }
            return true;
		}

        /// <summary>
        /// Item 0 is the numeric version and item 1 its display text. On a Read action, parameter 4
        /// becomes 0 below version 304 and 1 otherwise. For versions below 300 the text is replaced
        /// by the plain number, so 215 shows "215"; other versions write the text back unchanged.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            int nTemp = loDataManager.ExtractInt();
            String sTemp = loDataManager.ExtractString();
            TTV4Action eAction = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            Trace.WriteLine("PostReadVersion: action " + eAction.ToString());

            IBaseParameter asInit_Update = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];
	        if (eAction == TTV4Action.Read)
	        {
				asInit_Update.intValue = nTemp < 304 ? 0 : 1;
	        }

            if (nTemp < 300)
                sTemp = nTemp.ToString();

            // These three reads only advance the cursor. The cursor is then reset and moved to
            // item 1 for the write.
            loDataManager.ExtractInt();
            loDataManager.ExtractInt();
            loDataManager.ExtractInt();

            loDataManager.InitIterator();
            loDataManager.MoveIterator(1);
            loDataManager.AddString(sTemp, 2, 0);

            return true;
        }


        /// <summary>
        /// Rebuilds the function-block items from the hex string at item 334 when only CO9 is
        /// edited. The first three bytes become CO9's info and the CO data is derived from them.
        /// Every block item of CO1, CO2, CO4, CO5, CO6, CO7 and CO9 is then rewritten from the
        /// start of the list together with its lock state. The online flag read from the items is
        /// replaced by the host's actual mode.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            int i;
            byte[][] bits = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] cBitsArray = new char[3];

            CDataManager loDataManager = new CDataManager(a_data);

            CObject5573_1_210 loObject = new CObject5573_1_210();
            loObject.ExtractCommonData(ref loDataManager);
            loDataManager.InitIterator();

            loDataManager.MoveIterator(334);

            bool bOnlineMode;

            string sBitArry = loDataManager.ExtractString();
            bOnlineMode = loDataManager.ExtractInt() != 0;

            // TrovisView-Datei wird automatisch geprüft, so dass die Parameter nicht mehr übergeben werden müssen
            bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", sBitArry));
            int nMaxCount = bits.Length;
            int nMaxIter = bits[0].Length;
            Utility.FillArray2<byte>(bits, 0, 5, 3);

            // Each pair of hex digits becomes one byte at row i/3, column i%3, so "0A1B2C" fills
            // bits[0] with 0x0A, 0x1B, 0x2C. A trailing odd digit is ignored, and more than 30
            // digits take the row index past the five rows and throw IndexOutOfRangeException.
            int nLength = sBitArry.Length / 2;

            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));

            for (i = 0; i < nLength; ++i)
            {
                String str = sBitArry.Substring(i * 2, 2);
                bits[i / 3][i % 3] = Convert.ToByte(str, 16);
            }

            // Only row 0 is used here, so digits beyond the first six are parsed but have no
            // effect.
            Array.Copy(bits[0], loObject.conf.info[CGlobals.CO9], 3);
            loObject.setup_co_daten();

            // Writing starts again at item 0, so the loops below must follow the item list
            // exactly.
            loDataManager.InitIterator();

            for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
            {
                // Each item is locked when GetState reports the block as unavailable for that CO,
                // and then receives its value from GetInfoInt.
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO1, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO1, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO2, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO2, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO4, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO4, i));
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO5, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO5, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO6, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO6, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0} = {1}", i, loObject.GetInfoInt(CGlobals.CO7, i)));
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO7, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO7, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                Trace.WriteLine(String.Format("CGlobals.CO9->FB{0} = {1}", i, loObject.GetInfoInt(CGlobals.CO9, i)));
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO9, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO9, i));
            }

            // Skips five items to reach the sensor data.
            loDataManager.MoveIterator(5);
            loObject.UpdateFuehlerData(ref loDataManager);


            // Konfiguration aktualisieren
            if (bOnlineMode)
            {
                loObject.UpdateConfData(ref loDataManager);
            }

            return true;
        }

        /// <summary>
        /// Same rewrite as PostEditFBArrayEx_210, with three differences. The string carries up to
        /// 24 bytes, copied in three-byte rows to CO1, CO2, CO4, CO5, CO6, CO7, CO8 and CO3, the
        /// order CheckBeforeDownload_190 writes them in. CO9 keeps the value already in the items.
        /// The online flag is the one read from the items.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data,
                                                             IApplicationInfo a_applicationInfo,
                                                             IList<IDelayedOperation>
                                                             a_delayedOperation
                                                            )
        {
            int i;
            byte[][] bits = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] cBitsArray = new char[3];

            CDataManager loDataManager = new CDataManager(a_data);

            CObject5573_1_210 loObject = new CObject5573_1_210();
            loObject.ExtractCommonData(ref loDataManager);
            loDataManager.InitIterator();

            loDataManager.MoveIterator(334);

            string sBitArry = loDataManager.ExtractString();
            bool bOnlineMode = loDataManager.ExtractInt() != 0;

            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", sBitArry));
            int nMaxCount = bits.Length;
            int nMaxIter = bits[0].Length;
            Utility.FillArray2<byte>(bits, 0, 8, 3);

            int nLength = sBitArry.Length / 2;

            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));

            // For example, "0A1B2C0D0E0F" fills bits[0] and bits[1]; 48 digits fill all eight
            // rows.
            for (i = 0; i < nLength; ++i)
            {
                String str = sBitArry.Substring(i * 2, 2);
                bits[i / 3][i % 3] = Convert.ToByte(str, 16);
            }
            int[] coIndizes = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; ++i)
            {
                Array.Copy(bits[i], loObject.conf.info[coIndizes[i]], 3);
            }
            loObject.setup_co_daten();

            loDataManager.InitIterator();

            for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO1, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO1, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO2, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO2, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO4, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO4, i));
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO5, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO5, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
            {
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO6, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO6, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, loObject.GetInfoInt(CGlobals.CO7, i)));
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO7, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO7, i));
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                Trace.WriteLine(String.Format("CO9->FB{0} = {1} \n", i, loObject.GetInfoInt(CGlobals.CO9, i)));
                loDataManager.EnableLock(!loObject.GetState(CGlobals.CO9, i));
                loDataManager.AddString(loObject.GetInfoInt(CGlobals.CO9, i));
            }

            loDataManager.MoveIterator(5);
            loObject.UpdateFuehlerData(ref loDataManager);


            // Konfiguration aktualisieren
           if (bOnlineMode)
           {
               loObject.UpdateConfData(ref loDataManager);
           }

            return true;
        }

        /// <summary>
        /// Combines the selected option with the special flags in item 1 and writes the result back
        /// there and to CGlobals.g_intSonderFlags_200. Option 0 clears bit 0x0020 (flags 0x21
        /// become 0x01) and otherwise changes nothing. A non-zero option is ORed in, so option 0x04
        /// with flags 0x21 gives 0x25.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
			CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            int iOption = loDataManager.ExtractInt();
            // Sonderflags lesen
            int iSonderFlags = loDataManager.ExtractInt();
            if (iOption == 0)
            {
                if ((iSonderFlags & 0x0020) == 0)
                    iSonderFlags |= iOption;
                else
                    iSonderFlags &= ~0x0020;
            }
            else
                iSonderFlags |= iOption;

            String s = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iOption, iSonderFlags);
            // Steps back onto the flags item just read before writing.
            loDataManager.MoveIterator(-1);
            loDataManager.AddString(iSonderFlags, 2, 0);

            CGlobals.g_intSonderFlags_200 = iSonderFlags;

            return true;
        }

        /// <summary>
        /// Splits the bit field in item 0 into single 0/1 items using BFelder, which maps a BE
        /// number to its bit. Items 1 to 3 get bits 8, 14 and 9 (BFelder[9], [16] and [10]); item 4
        /// is skipped; items 5 to 7 get bit 8 again and bits 12 and 13. For 0x1100 this writes 1,
        /// 0, 0 and then 1, 1, 0.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
			//                   BE0 BE1 BE2 BE3 BE4 BE5 BE6 BE7 BE8 BE9 BE10 BE11 CO1 BE12 BE13 BE14
			int[] BFelder = {0,  1,  2,  3,  4,  5,  15,  6,  7,  8,  9,  10,  11, -1,  12,   13,  14};
			
			CDataManager loDataManager = new CDataManager(a_data);
			loDataManager.InitIterator();
			int wert = loDataManager.ExtractInt();
			String s = String.Format("{0:X2}", wert);

			loDataManager.AddString((wert & (1 << BFelder[9])) != 0 ? 1 : 0, 2, 0);		
			loDataManager.AddString((wert & (1 << BFelder[16])) != 0 ? 1 : 0, 2, 0);		
			loDataManager.AddString((wert & (1 << BFelder[10])) != 0 ? 1 : 0, 2, 0);


			loDataManager.MoveIterator(1);
			loDataManager.AddString((wert & (1 << BFelder[9])) != 0 ? 1 : 0, 2, 0);
		    loDataManager.AddString((wert & 0x1000) != 0 ? 1 : 0, 2, 0);
		    loDataManager.AddString((wert & 0x2000) != 0 ? 1 : 0, 2, 0);

			return true;
        }

        /// <summary>
        /// Edit dialog. The items are 0 value, 1 remark, 2 comment, 3 bit number, 4 flag word, 5
        /// shift and 6 flags2, followed by key/value pairs. Below version 200 the pairs start at
        /// item 11 and a single dialog picks the value. From version 200 on, the pairs at items 7
        /// to 10 pick the value; choosing 0 sets bit 0 of flags2 and opens a second dialog, using
        /// items 11 to 14, that sets bit nMoveBits of the flag word.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation>
                                                               a_delayedOperation
                                                              )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            int pcount = loDataManager.GetCount();
            String s = String.Format("{0}", pcount);

            CComboEditDlg loComboEditDatenDlg = new CComboEditDlg();
            string sIstwert = loDataManager.ExtractString();
            string sBemerkung = loDataManager.ExtractString();
            // TrovisView-Datei wird automatisch geprüft, so dass die Parameter nicht mehr übergeben werden müssen
            string sSoftwareversion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string sKommentar = loDataManager.ExtractString();
            int nMoveBits = loDataManager.ExtractInt();
            int nFlagPos = loDataManager.ExtractInt();
            int nShiftBits = loDataManager.ExtractInt();
            String txt = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            // flags2 comes from item 6 and replaces the global value.
            CGlobals.g_intSonderFlags2_200 = loDataManager.ExtractInt();
            txt = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int i;
            bool bIsFound = false;

            if (Int32.Parse(sSoftwareversion) < 200)
            {
                loDataManager.MoveIterator(4);
                i = 4;
                // i counts items, so the two passes read two key/value pairs. A repeated key is
                // ignored.
                while (i != 0)
                {
                    string key = loDataManager.ExtractString();
                    string value = loDataManager.ExtractString();

                    try
                    {
                        loComboEditDatenDlg.m_dataMap.Add(key, value);
                        if (String.Compare(value, sIstwert) == 0)
                            bIsFound = true;
                    }
                    catch (ArgumentException)
                    {
                    }
                    i -= 2;

                }
                // The parse only checks that a value without a matching pair is numeric; a
                // non-numeric value throws FormatException.
                if (!bIsFound)
                {
                    int nIstwert = Int32.Parse(sIstwert);
                }
                loComboEditDatenDlg.m_strChoice = String.Format("{0}", sIstwert);
                loComboEditDatenDlg.m_strText = String.Format("{0}", sKommentar);
                loComboEditDatenDlg.ShowDialog();
                if (loComboEditDatenDlg.DialogResult == true)
                    sIstwert = String.Format("{0}", loComboEditDatenDlg.m_strChoice); 
            }
            else
            {
                i = 4;
                while (i != 0)
                {
                    string key = loDataManager.ExtractString();
                    string value = loDataManager.ExtractString();

                    try
                    {
                        loComboEditDatenDlg.m_dataMap.Add(key, value);
                    }
                    catch (ArgumentException exp)
                    {
                        System.Windows.MessageBox.Show(exp.Message + ": " + exp.StackTrace);
                    }
                    i -= 2;
                }
                loComboEditDatenDlg.m_strChoice = String.Format("{0}", sIstwert);
                loComboEditDatenDlg.m_strText = String.Format("{0}", sKommentar);
                loComboEditDatenDlg.ShowDialog();
                if (loComboEditDatenDlg.DialogResult == true)
                {
                    sIstwert = String.Format("{0}", loComboEditDatenDlg.m_strChoice);

                    // A non-zero choice clears bit 0 of flags2, and zero sets it.
                    if (Int32.Parse(sIstwert) != 0)
                        CGlobals.g_intSonderFlags2_200 &= (~1);
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1;
                        // Preselects the current state of bit nMoveBits: with nMoveBits 3 and flag
                        // word 0x0008, the second dialog opens on "1".
                        string sFlagWert = String.Format("{0}", ((nFlagPos & (1 << nMoveBits)) != 0 ? 1 : 0));
                        txt = String.Format("{0}  {1:X4}", sFlagWert, nFlagPos);  // nur zum Anzeigen
                        i = 4;
                        loComboEditDatenDlg = new CComboEditDlg();
                        loComboEditDatenDlg.m_dataMap.Clear();
                        while (i != 0)
                        {
                            string key = loDataManager.ExtractString();
                            string value = loDataManager.ExtractString();

                            try
                            {
                                loComboEditDatenDlg.m_dataMap.Add(key, value);
                            }
                            catch (ArgumentException exp1)
                            {
                                System.Windows.MessageBox.Show(exp1.Message + ": " + exp1.StackTrace);
                            }
                            i -= 2;
                        }
                        loComboEditDatenDlg.m_strChoice = String.Format("{0}", sFlagWert);
                        loComboEditDatenDlg.m_strText = String.Format("{0}", sKommentar);
                        loComboEditDatenDlg.ShowDialog();
                        if (loComboEditDatenDlg.DialogResult == true)
                        {
                            sFlagWert = String.Format("{0}", loComboEditDatenDlg.m_strChoice);
                            txt = String.Format("user choice={0}", sFlagWert);
                            // 0 clears the bit and anything else sets it; the flag word is then
                            // written straight to item 4.
                            if (int.Parse(sFlagWert) == 0)
                                nFlagPos &= (~(1 << nMoveBits));
                            else
                                nFlagPos |= (1 << nMoveBits);

                            loDataManager.InitIterator();
                            loDataManager.MoveIterator(4);
                            loDataManager.AddString(nFlagPos, 2, 0);
                        }
                    }
                }
            }

            // Item 0 gets the value. The cursor, now at item 1, then moves on to item 6 for
            // flags2.
            loDataManager.InitIterator();
            loDataManager.AddString(sIstwert, 2, 0);

            loDataManager.MoveIterator(5);
            loDataManager.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            txt = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }

        /// <summary>
        /// Display conversion that returns the key of the first of two key/value pairs whose value
        /// equals item 0, or item 0 unchanged if none matches. The pairs start at item 3, or at
        /// item 7 when the database version is below 200. With pairs ("Off","0") and ("On","1"), a
        /// raw "1" is shown as "On".
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo)
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            string sValue = loDataManager.ExtractString();
            string sBemerkung = loDataManager.ExtractString();

            // TrovisView-Datei wird automatisch geprüft, so dass die Parameter nicht mehr übergeben werden müssen
            string sSoftwareversion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string s = String.Format("Value To Convert({0}", sValue);

            // The count read here is replaced by 4 below.
            int nAH = loDataManager.GetCount();


            loDataManager.MoveIterator(1);

            if (Int32.Parse(sSoftwareversion) < 200)
            {
                loDataManager.MoveIterator(4);
                nAH = 4;
            }
            else
            {
                nAH = 4;
            }

            bool bIsFound = false;
            string sKey = "";
            string sVal = "";
            // nAH counts items, so two pairs are checked.
            while (nAH != 0)
            {
                sKey = loDataManager.ExtractString();
                sVal = loDataManager.ExtractString();
                if (sVal.CompareTo(sValue) == 0)
                {
                    bIsFound = true;
                    break;
                }
                nAH -= 2;
            }
            if (bIsFound)
            {
            	s = String.Format("Value({0})   {1} --> {2}", sValue, sKey, sVal);
            	sValue = sKey;
            	
            }
            
            TConvertInResult Ergebnis = new TConvertInResult();
            Ergebnis.iconIndex = -1;
            Ergebnis.Value = sValue;
            return Ergebnis;
        }

        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed. It matches item 0 against the keys and
        /// returns the paired value, so "On" becomes "1"; unmatched text is returned as it is.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo)
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            string sValue = loDataManager.ExtractString();
            string sBemerkung = loDataManager.ExtractString();

            // TrovisView-Datei wird automatisch geprüft, so dass die Parameter nicht mehr übergeben werden müssen
            string sSoftwareversion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string s = String.Format("Value To Convert({0}", sValue);

            int nAH = loDataManager.GetCount();


            loDataManager.MoveIterator(1);

            if (Int32.Parse(sSoftwareversion) < 200)
            {
                loDataManager.MoveIterator(4);
                nAH = 4;
            }
            else
            {
                nAH = 4;
            }

            bool bIsFound = false;
            string sKey = "";
            string sVal = "";
            while (nAH != 0)
            {
                sKey = loDataManager.ExtractString();
                sVal = loDataManager.ExtractString();
                if (sKey.CompareTo(sValue) == 0)
                {
                    bIsFound = true;
                    break;
                }
                nAH -= 2;
            }
            s = String.Format(" Reverse Value({0})  {1} --> {2}", sValue, sKey, sVal);
            if (bIsFound)
            {
            	sValue = sVal;
            }
            return sValue;
        }

        /// <summary>
        /// Sets or clears bit 0x0002 of the flag word from the selection. A non-zero nMoveBits
        /// clears it (0x03 becomes 0x01) and zero sets it (0x01 becomes 0x03). The result goes to
        /// CGlobals.g_intSonderFlags_200 and, after the common data is rewritten, to the item one
        /// past where UpdateCommonData leaves the cursor.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            CObject5573_1_210 loObject = new CObject5573_1_210();

            loObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            loObject.ExtractCommonData(ref loDataManager);
            int nMoveBits = loDataManager.ExtractInt();
            int nFlagPos = loDataManager.ExtractInt();
            if (nMoveBits != 0)
            {
                if ((nFlagPos & 0x0002) == 0)
                    nFlagPos |= 0x0000;
                else
                    nFlagPos &= (~0x0002);
            }
            else
            {
                nFlagPos |= 0x0002;
            }
            CGlobals.g_intSonderFlags_200 = nFlagPos;
            // The CO data is rebuilt before UpdateCommonData writes it.
            loObject.setup_co_daten();
            loObject.UpdateCommonData(ref loDataManager);
            loDataManager.MoveIterator(1);
            loDataManager.AddString(nFlagPos, 2, 0);

            return true;
        }

		// -.==--------------------------------------------------
		// - This routine is called after the user has selected
		// - a previously defined presentation list in the data-set.
		// - The integer value is used to fill the 2 byte system 
		// - flag left bytes accordingly.
		// -.==

		public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data,
															 IApplicationInfo a_applicationInfo,
															 IList<IDelayedOperation>
															 a_delayedOperation
															)
		{
			// Item layout: 0 version (replaced by the database version), 1 value, 3 bit number, 4
			// flag word, 5 shift, 6 count, with the copies starting at item 7. The value is
			// written into nCount consecutive items, and bit nMoveBits of the flag word is kept in
			// step with it. From version 200 on, a value of 0 returns at once, and a non-zero
			// value is replaced by the bit's current state.
			CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            float fSoftwareversion = (float)loDataManager.ExtractFloat();
            fSoftwareversion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int nValue = loDataManager.ExtractInt();
            if (nValue == 0 && fSoftwareversion >= 200.0f)
                return true;


            loDataManager.MoveIterator(1);
            int nMoveBits = loDataManager.ExtractInt();
			int nFlagPos = loDataManager.ExtractInt();
            int nShiftBits = loDataManager.ExtractInt();
			int nCount = loDataManager.ExtractInt();
			if (fSoftwareversion >= 200.0f)
			{
				// For example, nMoveBits 3 with flag word 0x000C gives 1.
				nValue = ((nFlagPos & (1 << nMoveBits)) != 0 ? 1 : 0);
			}

			String s = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nValue);
			for (int i = 0; i < nCount; ++i)
			{
			    loDataManager.AddString(nValue, 2, 0);
			}
			// Below version 200 the selected value drives the bit: 0 clears bit nMoveBits and
			// anything else sets it. From version 200 on, the value came from the bit, so the bit
			// stays as it was.
			if (nValue == 0)
			{
                nFlagPos &= (~(1 << (nMoveBits)));
			}
			else
			{
			    nFlagPos |= (1 << (nMoveBits));
			}
			loDataManager.InitIterator();
			loDataManager.MoveIterator(2);
			// Item 2 mirrors the bit and item 4 gets the flag word; no write follows the last
			// move.
			loDataManager.AddString((nFlagPos & (1 << nMoveBits)) != 0 ? 1 : 0, 2, 0);
			
			loDataManager.MoveIterator(1);
			loDataManager.AddString(nFlagPos, 2, 0);
			loDataManager.MoveIterator(2);
			s = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nFlagPos, nValue);
			return true;
		}
		
        /// <summary>
        /// Derives two items from the special-function flags in item 0. Item 2 gets 0x0020 when bit
        /// 0x0020 is set, and 0 otherwise. User levels 1 and 3 set CGlobals.g_intExtKurzAdap_200 to
        /// 1 and OR bit 0x0001 into item 0; other levels set it to 0 and leave the bit alone. Flags
        /// 0x20 at level 3 give item 2 = 0x20 and item 0 = 0x21.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
    		loDataManager.InitIterator();
            int nFlagPos = loDataManager.ExtractInt();
	    	int nUserLevel = loDataManager.ExtractInt();

			// The database user level replaces the value read from item 1.
			nUserLevel = a_applicationInfo.getDatabase().userLevel;
			int nExtkurzz = (nFlagPos & 0x0020) != 0 ? 0x0020 : 0;
    		switch (nUserLevel)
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
    			nFlagPos |= CGlobals.g_intExtKurzAdap_200;
    		}
    		loDataManager.AddString(nExtkurzz, 2, 0);
    		loDataManager.InitIterator();
    		loDataManager.AddString(nFlagPos, 2, 0);

            return true;
        }

        /// <summary>
        /// Folds two pairs of values before writing: 129 and 130 become 128, and 1 and 2 become 0.
        /// The result goes back to item 0 and to CGlobals.g_intTarifUmSchaltung_200. Other values
        /// are stored in the global but not rewritten to the item.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            CGlobals.g_intTarifUmSchaltung_200 = loDataManager.ExtractInt();
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                loDataManager.MoveIterator(-1);
                loDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                     CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                loDataManager.MoveIterator(-1);
                loDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        /// <summary>
        /// Reads item 0 and returns true without changing any item.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            string sTemp = loDataManager.ExtractString();

            return true;
        }

        /// <summary>
        /// Stores item 0 in CGlobals.g_intSonderFlags2_200 and writes its bit 0 to item 1, so 0x05
        /// gives 1 and 0x04 gives 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            CGlobals.g_intSonderFlags2_200 = loDataManager.ExtractInt();
            loDataManager.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);

            return true;
        }

        /// <summary>
        /// Stores the start and stop times in the globals, then passes true to EnableLock when they
        /// differ (for example 600 and 720) and false when they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            CGlobals.g_intStartZeit_200 = loDataManager.ExtractInt();
            CGlobals.g_intStopZeit_200 = loDataManager.ExtractInt();
            loDataManager.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);

            return true;
        }

        /// <summary>
        /// A non-zero option stores the value in CGlobals.g_intDurchflussGrenzWertHk_200, and zero
        /// stores it in CGlobals.g_intLeistungGrenzWertHk_200. The cast truncates, so 12.7 becomes
        /// 12.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            int nOption = loDataManager.ExtractInt();
            double fWert = loDataManager.ExtractFloat();
            if (nOption != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fWert;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fWert;

            return true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the same item layout, but with
        /// three differences. The version is taken from item 0 itself, the early return applies to
        /// a non-zero value from version 200 on, and the shift item 5 is written back after the
        /// flag word.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager tmpTheSequence = new CDataManager(a_data);
            tmpTheSequence.InitIterator();
            float SoftwareVers = (float)tmpTheSequence.ExtractFloat();
            int nValue = tmpTheSequence.ExtractInt();
            if (nValue != 0 && SoftwareVers >= 200.0f)
            {
                return true;
            }
            tmpTheSequence.MoveIterator(1);

            int tmpMoveBits = tmpTheSequence.ExtractInt();
            int theFlagPos = tmpTheSequence.ExtractInt();
            int tmpShiftBits = tmpTheSequence.ExtractInt();
            int tmpCount = tmpTheSequence.ExtractInt();
            if (SoftwareVers >= 200.0f)
            {
                // From version 200 on, the item value (0 at this point) is replaced by bit
                // tmpMoveBits of the flag word.
                nValue = (theFlagPos & (1 << tmpMoveBits)) != 0 ? 1 : 0;
            }

			
			String s = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nValue);
            int shrinkeridx;
			for (shrinkeridx = 0; shrinkeridx < tmpCount; ++shrinkeridx)
			{
			    tmpTheSequence.AddString(nValue, 2, 0);
			}

            if (nValue == 0)
            {
                theFlagPos &= (~(1 << (tmpMoveBits)));
            }
            else
            {
                theFlagPos |= (1 << (tmpMoveBits));
            }
            tmpTheSequence.InitIterator();
			tmpTheSequence.MoveIterator(2);
			tmpTheSequence.AddString((theFlagPos & (1 << tmpMoveBits)) != 0 ? 1 : 0, 2, 0);
			
			tmpTheSequence.MoveIterator(1);
			tmpTheSequence.AddString(theFlagPos, 2, 0);
            // After item 4 is written the cursor is at item 5, which gets tmpShiftBits unchanged.
            tmpTheSequence.AddString(tmpShiftBits, 2, 0);
			s = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", theFlagPos, nValue);

            return true;
        }

        /// <summary>
        /// After the common data is rewritten, keeps only the low four bits of the reading mode
        /// (0x13 becomes 3) and writes it back. EnableLock gets false only when nMoveBits is 2, the
        /// mode is 1 and CO6 F10 is active. Any error shows a message and returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");

                CDataManager loDataManager = new CDataManager(a_data);

                CObject5573_1_210 loObject = new CObject5573_1_210();
                loObject.ExtractCommonData(ref loDataManager);
                loObject.setup_co_daten();
                loObject.UpdateCommonData(ref loDataManager);

                int nMoveBits = loDataManager.ExtractInt();
                int iIstWert = loDataManager.ExtractInt(); // istwert from combo
                iIstWert &= 0x0F;
                loDataManager.MoveIterator(-1);
                loDataManager.AddString(iIstWert, 0, 16388);
                loDataManager.EnableLock(!((nMoveBits == 2) && (iIstWert == 1) && loObject.GetInfo(CGlobals.CO6, CGlobals.F10)));

                return true;
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show("PostEditWMZ1ReadingMode_190: " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Item 0 selects direct mode. In direct mode, item 2 becomes the low bytes of items 1 and
        /// 2 ORed together, so 0x80 and 0x01 give 0x81, while the global keeps the value before the
        /// OR. Otherwise the same folding as in PostWriteWMZ1TarUmSchaltung_200 applies.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            try
            {
                CDataManager loDataManager = new CDataManager(a_data);
                loDataManager.InitIterator();
                bool bDirekt = loDataManager.ExtractInt() != 0;
                int nMoveBits = loDataManager.ExtractInt();
                int nInt1 = loDataManager.ExtractInt();

                CGlobals.g_intTarifUmSchaltung_200 = nInt1;
                if (bDirekt)
                {
                    nInt1 = ((byte)nMoveBits | (byte)CGlobals.g_intTarifUmSchaltung_200);
                    loDataManager.MoveIterator(-1);
                    loDataManager.AddString(nInt1, 2, 0);
                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                        CGlobals.g_intTarifUmSchaltung_200 == 130)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 128;
                    loDataManager.MoveIterator(-1);
                    loDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                        CGlobals.g_intTarifUmSchaltung_200 == 2)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0;
                    loDataManager.MoveIterator(-1);
                    loDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }

                return true;
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + exc.Message);
                return false;
            }

        }

        /// <summary>
        /// In online mode, or when not downloading, eight values are read from r+20..r+27, where r
        /// is the cursor after the version and download items. Values 1 and 5 become the power and
        /// flow limits. The values are then written to the groups selected by CO5 F10, F11, F13 and
        /// CO6 F11: [0..3] to r..r+3, [4..7] to r+4..r+7, [0..3] to r+8..r+11, or [4..7] to
        /// r+12..r+15. An offline download only traces.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data,
												IApplicationInfo a_applicationInfo,
												IList<IDelayedOperation>
												a_delayedOperation
											   )
		{
			int i;
			bool bCO5FB10 = false;
			bool bCO5FB11 = false;
			bool bCO5FB13 = false;
			bool bCO6FB11 = false;
			bool bCO6FB12 = false;
			bool bDownLoad = false;

			double[] Flow_Temp = new double[8];

			CDataManager loDataManager = new CDataManager(a_data);
			CObject5573_1_210 loObject = new CObject5573_1_210();
			loObject.m_iUserLevel = loObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

			loObject.ExtractCommonData(ref loDataManager);
			loObject.setup_co_daten();

			bCO5FB10 = loObject.GetInfo(CGlobals.CO5, 10);
			bCO5FB11 = loObject.GetInfo(CGlobals.CO5, 11);
			bCO5FB13 = loObject.GetInfo(CGlobals.CO5, 13);
			bCO6FB11 = loObject.GetInfo(CGlobals.CO6, 11);
			bCO6FB12 = loObject.GetInfo(CGlobals.CO6, 12);

		    int nSoftwareversion = loDataManager.ExtractInt();
			bDownLoad = loDataManager.ExtractInt() != 0;

		    bool bModeOnline = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
			if (bModeOnline || !bDownLoad)
			{
				loDataManager.MoveIterator(4 * 5);

				for (i = 0; i < 8; i++)
				{
					Flow_Temp[i] = (float)loDataManager.ExtractFloat();
					Trace.WriteLine(String.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, Flow_Temp[i]));
				}
				// The casts to int truncate the fractional part.
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)Flow_Temp[0 + 1];			// Leistungsgrenzwert Hk
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)Flow_Temp[4 + 1];		// Durchflussgrenzwert Hk
				loDataManager.MoveIterator(-4 * 7);

				//Messen ins Grundgerät schreiben
				if (bCO5FB10)
				{
					for (i = 0; i < 4; i++)
						loDataManager.AddString(Flow_Temp[i], 2, 0);
					loDataManager.MoveIterator(-4);
				}


				if (bCO5FB11)
				{
					loDataManager.MoveIterator(4);

					for (i = 0; i < 4; i++)
						loDataManager.AddString(Flow_Temp[i + 4], 2, 0);

					loDataManager.MoveIterator(-8);

					if (bCO5FB13)
					{
						// hier Offset
						loDataManager.MoveIterator(8);

						for (i = 0; i < 4; i++)
							loDataManager.AddString(Flow_Temp[i], 2, 0);


						loDataManager.MoveIterator(-12);
					}

				}
				else if (bCO6FB11)
				{
					loDataManager.MoveIterator(4 * 3);

					for (i = 0; i < 4; i++)
						loDataManager.AddString(Flow_Temp[i + 4], 2, 0);

					loDataManager.MoveIterator(-16);
				}
			}
			else
				Trace.WriteLine(
			        String.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  {5}",
							  bCO5FB10, bCO5FB11, bCO6FB11, bCO6FB12, bDownLoad, '\n'));

			return true;
		}

        /// <summary>
        /// After the common data is rewritten, a bit number outside 2 to 5 is replaced by the combo
        /// value, which is also written to item 0x8E (142). The lock then depends on item 0x8F + 2
        /// (145): EnableLock gets false only for bit number 2, item 145 equal to 1 and CO6 F10
        /// active. For bit number 7 and value 2, item 142 becomes 2 and the check uses 2.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");

                CDataManager loDataManager = new CDataManager(a_data);

                CObject5573_1_210 loObject = new CObject5573_1_210();
                loObject.ExtractCommonData(ref loDataManager);
                loObject.setup_co_daten();
                loObject.UpdateCommonData(ref loDataManager);

                int nMoveBits = loDataManager.ExtractInt();
                int nIstwert = loDataManager.ExtractInt(); // got istwert from Combo
                if (nMoveBits < 2 || nMoveBits > 5)
                {
                    loDataManager.InitIterator();
                    loDataManager.MoveIterator(0x8e);
                    loDataManager.AddString(nIstwert, 2, 1);
                    nMoveBits = nIstwert;
                }

                loDataManager.InitIterator();
                loDataManager.MoveIterator(0x8f);
                loDataManager.MoveIterator(2);
                int iIstWert = loDataManager.ExtractInt();
                loDataManager.EnableLock(!((nMoveBits == 2) && (iIstWert == 1) && loObject.GetInfo(CGlobals.CO6, CGlobals.F10)));

                return true;
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show("PostEditWMZ1ModelCode_190: " + exc.Message);
                return false;
            }
        }

		/// <summary>
		/// Moves the M2 data set between three nine-item blocks at cursor c, which is the position
		/// after the download item. On download, the block for the hot-water mode (c+18 with a
		/// mixer, c+9 without) is copied into the block at c. Otherwise the block at c is copied to
		/// c+18 with a mixer, or to c+9 without one.
		/// </summary>
		public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data,
														IApplicationInfo a_applicationInfo,
														IList<IDelayedOperation>
														a_delayedOperation
													   )
		{
			bool bCo4Active = true;
			int i;
			float[] satz = new float[9];

			CDataManager loDataManager = new CDataManager(a_data);
			CObject5573_1_210 CObject = new CObject5573_1_210();
			CObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

			CObject.ExtractCommonData(ref loDataManager);
			CObject.setup_co_daten();

			CObject.GetInfo(CGlobals.CO9, CGlobals.F08);
			bCo4Active = CObject.WWmitMischer();

			bool bModeOnline = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
			bool bModeDownLoad = loDataManager.ExtractInt() != 0;

			Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());

			int iMov = 0;
			// Datensatz bereinigen
			if (bModeDownLoad)
			{
				if (bCo4Active)
				{
					loDataManager.MoveIterator(2 * 9);
					iMov = 2 * 9;
				}
				else
				{
					loDataManager.MoveIterator(9);
					iMov = 9;
				}
				for (i = 0; i < 9; ++i)
				{
					satz[i] = (float)loDataManager.ExtractFloat();
				}
				loDataManager.MoveIterator(-iMov - 9);
				for (i = 0; i < 9; ++i)
				{
					loDataManager.AddString(satz[i], 2, 0);
				}
			}
			else // im Onlinemodus
			{
				for (i = 0; i < 9; ++i)
				{
					satz[i] = (float)loDataManager.ExtractFloat();
				}
				if (bCo4Active)
					loDataManager.MoveIterator(1 * 9);
				else
					loDataManager.MoveIterator(0);
				for (i = 0; i < 9; ++i)
				{
					loDataManager.AddString(satz[i], 2, 0);
				}
			}
			return true;
		}

        /// <summary>
        /// Accepts the edit without changing any item.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data,
															 IApplicationInfo a_applicationInfo,
															 IList<IDelayedOperation>
															 a_delayedOperation
															)
		{
            return true;
		}

        /// <summary>
        /// Edit dialog for the priority setting. The value is a bit mask; the map labels show RK1 =
        /// 1, RK2 = 2, RK3 = 4 and TWW = 8. RENVOTIX_240 works out from the current parameters
        /// which of these bits are available, and the dialog offers only non-empty combinations of
        /// available bits. The choice is written back to item 0.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            Dictionary<String, String> mapVorrangConversionDataSet = new Dictionary<String, String>()
                                                                    {{"1", "RK1"},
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
                                                                    {"15", "RK1 + RK2 + RK3 + TWW"}};
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            string sChoice = loDataManager.ExtractString();


            // Pro Regelkreis darf ein Vorrang eingestellt werden => welche Regelkreise gibt es?
            int nVorrangBits = 0x00;
			
            RENVOTIXAnbindung.Reglerabbild pParameterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXRangeVorrangRegelkreisBestimmen(ref pParameterAbbild, ref nVorrangBits);

            CComboEditDlg loComboEditDatenDlg = new CComboEditDlg();




            // i qualifies when it shares a bit with the mask and uses no bit outside it, so mask
            // 10 (RK2 + TWW) offers 2, 8 and 10. Labels exist for 1 to 15 only.
            for (int i = 0; i <= nVorrangBits; i++)
            {
                if (((i & nVorrangBits) > 0) && ((i & ~(nVorrangBits)) == 0))
                    loComboEditDatenDlg.m_dataMap.Add(mapVorrangConversionDataSet[i.ToString()], i.ToString());
            }
            
            loComboEditDatenDlg.m_strChoice = String.Format("{0}", sChoice);
            loComboEditDatenDlg.m_strText = String.Format("{0}", a_data[0].name);
            if (loComboEditDatenDlg.ShowDialog() == true)
            {
                sChoice = String.Format("{0}", loComboEditDatenDlg.m_strChoice);
            }

            // The cursor moved past item 0 during the read, so it steps back before writing.
            loDataManager.MoveIterator(-1);
            loDataManager.AddString(sChoice, 2, 0);

            return true;
        }

        /// <summary>
        /// Display conversion for priority. It searches the key/value pairs after items 0 and 1 for
        /// a value equal to item 0 and returns that pair's key; with no match it returns "Rk1". The
        /// icon comes from item 1. An exception shows a message and returns the result with only
        /// the icon set.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data,
												IApplicationInfo a_applicationInfo)
        {
            CDataManager loDataManager = new CDataManager(a_data);

            TConvertInResult Ergebnis = new TConvertInResult();
            Ergebnis.iconIndex = a_data[1].iconIndex;
            try
            {
                loDataManager.InitIterator();
                string sValue = loDataManager.ExtractString();
                string sBemerkung = loDataManager.ExtractString();
                string s = sValue + ", " + sBemerkung;

                int nAH = loDataManager.GetCount();
                s += nAH.ToString() + ", ";

                // The first two items are value and remark and the rest are pairs, so 8 items give
                // up to 3 pairs.
                nAH -= 2;

                string sKey = string.Empty;
                string sVal = string.Empty;
                bool bIsFound = false;
                while (nAH >= 2)
                {
                    sKey = loDataManager.ExtractString();
                    sVal = loDataManager.ExtractString();
                    s += "(" + sKey + ", " + sVal + "), ";
                    if (String.Compare(sVal, sValue) == 0)
                    {
                        bIsFound = true;
                        break;
                    }
                    nAH -= 2;
                }
                if (bIsFound)
                    Ergebnis.Value = sKey;
                else
                    Ergebnis.Value = String.Format("{0}", "Rk1");

            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show(exc.Message + " " + exc.StackTrace);
            }

            return Ergebnis;
        }

        /// <summary>
        /// Reverse conversion: compares item 0 with the keys and returns the matching value, or
        /// item 0 unchanged. The loop subtracts 2 from count − 1 and ends at 0, so 7 items give 3
        /// pairs.
        /// </summary>
        public static String ConvertVorrangToRaw(IList<ITreeItem> a_data,
												IApplicationInfo a_applicationInfo)
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            string sValue = loDataManager.ExtractString();

            int nAH = loDataManager.GetCount();

            nAH--;

            string sKey = string.Empty;
            string sVal = string.Empty;
            bool bIsFound = false;
            while (nAH != 0)
            {
                sKey = loDataManager.ExtractString();
                sVal = loDataManager.ExtractString();

                if (String.Compare(sKey, sValue) == 0)
                {
                    bIsFound = true;
                    break;
                }
                nAH -= 2;
            }
            if (bIsFound)
                sValue = sVal;

            return sValue;
        }

        /// <summary>
        /// Copies the integer in item 0 into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            int sChoice = loDataManager.ExtractInt();

            loDataManager.AddString(sChoice, 2, 0);

            return true;
        }

        /// <summary>
        /// Moves a function block (FB). a_data[0] is the parameter whose value changed, and it is
        /// removed from the caller's list. The rest of the list must contain a STARTREGLERABBILD
        /// item, after which the changed parameter's ID is searched. The FB number and the number
        /// of FB groups before the parameter are derived from the directory structure and passed to
        /// RENVOTIX_240.QCAFBAendern, and the resulting image is imported.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            //Verschieben einer FB räumt die alte FB wieder auf und räumt die neue FB auf falls notwendig.
            int nNewlyFBNr = 0;
            int nNumb_Fb = 0;
            int iPos = 0;
            int nNummer_aktueller_FBBereich_ID = 0;
            ITreeItem FB_Wert = a_data[0];
            // This removal changes the list the caller passed in.
            a_data.RemoveAt(0);



            IBaseParameter FB_Parameter = (IBaseParameter)FB_Wert; //Parameter mit der FB_Nr.;
            // 1. an welcher Stelle ist man im Verzeichnisbaum, ab dort wird gesucht;
            do
            {

            } while (a_data[iPos++].name != "STARTREGLERABBILD");

            // The empty do-while leaves iPos one past STARTREGLERABBILD; a list without that item
            // runs off the end and throws. Directory tables are skipped, and items that are not
            // IBaseParameter fail the cast and are ignored.
            for (nNummer_aktueller_FBBereich_ID = iPos; nNummer_aktueller_FBBereich_ID < a_data.Count; ++nNummer_aktueller_FBBereich_ID)
            {
                if (!(a_data[nNummer_aktueller_FBBereich_ID].GetType().ToString().ToUpper().
                                            Contains("DIRECTORYTABLE")))
                {
                    try
                    {
                        // 2. Array durchsuchen bis man die ID FB_Write erreicht; führt zur FB_Directory im Array
                        if (FB_Parameter.id == ((IBaseParameter)a_data[nNummer_aktueller_FBBereich_ID]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // If the ID was not found, nothing is changed and the handler returns true.
            if (nNummer_aktueller_FBBereich_ID == a_data.Count)
            {
                return true;  // man ist ganz am Ende des Arrays angekommen und es konnte der Wert nicht gefunden werden.
            }



            // 3. Liste vom Parameter, der die Änderung durchgeführt hat, bis zum FB-Directory zurückgehen und die Anzahl der FB-Gruppen herausfinden
            while (true)
            {
                // Walking back to the enclosing directory counts every FBPARAMETERANFANG marker,
                // including the one of the changed parameter's own group.
                nNummer_aktueller_FBBereich_ID--;
                if ((a_data[nNummer_aktueller_FBBereich_ID].GetType().ToString().ToUpper().
                                            Contains("DIRECTORYTABLE")))
                {
                    break;
                }
                else if (a_data[nNummer_aktueller_FBBereich_ID].name.Equals("FBPARAMETERANFANG")) // aktuelle FB Nummer gefunden
                {
                    nNumb_Fb++;
                }
            }

            // The item right after the directory carries the FB number as its name. For example, a
            // directory at 40, item 41 named "7", markers at 42 and 60 and the parameter at 65
            // give nNewlyFBNr 7 and nNumb_Fb 2.
            nNewlyFBNr = Convert.ToInt32(a_data[nNummer_aktueller_FBBereich_ID + 1].name);
            RENVOTIXAnbindung.Reglerabbild pParameterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            RENVOTIX_240.QCAFBAendern(ref pParameterAbbild, nNewlyFBNr, nNumb_Fb);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            // The values are already imported, so the next recalculation point skips its round
            // trip.
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Changes the plant. The image starts from cold-start contents, the current parameters are
        /// generated into it, RENVOTIXAnlageAendern applies the plant change, and the result is
        /// imported.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            
            RENVOTIXAnbindung.Reglerabbild pParameterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_240.RENVOTIXReglerKaltstart(ref pParameterAbbild);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXAnlageAendern(ref pParameterAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pParameterAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Handles a changed parameter inside a function block. The parameter is moved from the
        /// front to the end of the list. Nothing happens when its only tree node's full name
        /// contains "HiddenDirectoryVersionIssue_IXRIRIO.". Otherwise the parameter's position in
        /// its FB group, the number of groups before it and the FB number are derived from the list
        /// and passed with the image to RENVOTIX_240.QCAFBParameterAendern.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            int nNewlyFBNr = 0;
            int nNumb_Fb = 0;
            int iPos = 0;
            int nNummer_aktueller_FBBereich_ID = 0;
            int FBCount4reducedDB = 0;

            ITreeItem Param_Item = a_data[0];
            a_data.RemoveAt(0);

            // Angeforderten Parameter ans Ende verschieben
            a_data.Add(Param_Item);
            IBaseParameter Param_Wert = (IBaseParameter)Param_Item;

            System.Collections.Generic.IList<IXRIRIO.CoreObjects.IBaseTreeNode> List = a_data[0].database.currentTreeTable.getParameterTreeNodes(Param_Wert);
            if (List.Count == 1 && (List[0] as IXRIRIO.TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                // Parameter liegt nur im versteckten Verzeichnis, nichts zu tun
                return true;
            }

            //Angeforderten Parameter ändern:
            do
            {

            } while (a_data[iPos++].name != "STARTREGLERABBILD");
            
            
            // Same search as in FB_Aendern: iPos is one past STARTREGLERABBILD, directories are
            // skipped and cast failures are ignored. The search stops at the first item with the
            // ID, which may come before the copy appended at the end.
            for (nNummer_aktueller_FBBereich_ID = iPos; nNummer_aktueller_FBBereich_ID < a_data.Count; ++nNummer_aktueller_FBBereich_ID)
            {
                if (!(a_data[nNummer_aktueller_FBBereich_ID].GetType().ToString().ToUpper().
                                            Contains("DIRECTORYTABLE")))
                {
                    try
                    {
                        // 2. Array durchsuchen bis man die ID FB_Write erreicht; führt zur FB_Directory im Array
                        if (Param_Wert.id == ((IBaseParameter)a_data[nNummer_aktueller_FBBereich_ID]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }


			// 3.
			
            while(a_data[nNummer_aktueller_FBBereich_ID - FBCount4reducedDB - 1].name != "FBPARAMETERANFANG")
            {
				// Counts the items between the group marker and the parameter: a marker at 50 and
				// the parameter at 54 give 3.
				FBCount4reducedDB++;
			}
            // Offsets above 20 are not handled, and the handler returns without changes.
            if (FBCount4reducedDB > 20)
            {
                return true;  // man ist ganz am Ende des Arrays angekommen und es konnte der Wert nicht gefunden werden.
            }
            // Places the index one before the marker (54 − 3 − 2 = 49). The walk below therefore
            // starts at 48 and does not count the parameter's own marker.
            nNummer_aktueller_FBBereich_ID = nNummer_aktueller_FBBereich_ID - FBCount4reducedDB - 2; 


            // 4. Liste bis zum FB-Directory zurückgehen und die Anzahl der FB-Gruppen herausfinden
            do
            {
                nNummer_aktueller_FBBereich_ID--;
                if ((a_data[nNummer_aktueller_FBBereich_ID].GetType().ToString().ToUpper().
                                           Contains("DIRECTORYTABLE")))
                {
                    break;
                }
                else if (a_data[nNummer_aktueller_FBBereich_ID].name.Equals("FBPARAMETERANFANG")) //FB_Group gefunden
                {
                    nNumb_Fb++;
                }
            }
            while (true);
            // The FB number comes from the name of the item after the directory.
            nNewlyFBNr = Convert.ToInt32(a_data[nNummer_aktueller_FBBereich_ID + 1].name);

            RENVOTIXAnbindung.Reglerabbild pParameterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            // The changed value is copied into the image separately, after all parameters have
            // been generated.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(Param_Item, pParameterAbbild, m_dbSPPTabelle);

            RENVOTIX_240.QCAFBParameterAendern(ref pParameterAbbild, nNewlyFBNr, nNumb_Fb, FBCount4reducedDB);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;


        }

        /// <summary>
        /// Handles a changed PA parameter. a_data[0] is removed, the image is generated from the
        /// remaining items, the parameter's value is copied into the image on its own, interlocks
        /// are computed and the image is imported. Afterwards, every parameter whose flags share a
        /// bit with 16388 and have bit 0x0008 clear is clamped to its limits.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            ITreeItem Param_Wert = a_data[0];
            // The value is taken before removal and reassigned below, before the single-value
            // copy.
            string Wert = a_data[0].Value;
            a_data.RemoveAt(0);
            RENVOTIXAnbindung.Reglerabbild pParameterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pParameterAbbild, m_dbSPPTabelle);

            Param_Wert.Value = Wert;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(Param_Wert, pParameterAbbild, m_dbSPPTabelle);

            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref pParameterAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pParameterAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            // Grenzen von Nullwerten neu berechnen;
            foreach (ITreeItem x in a_data.Where(c => c is IBaseParameter
                                                      && ((int)c.parameterFlags & 16388) != 0
                                                      && ((int)c.parameterFlags & 0x0008) == 0))
            {
                bool bTemp = false;
                // For example, a value of 95 with limits 0..90 becomes 90, and the change is
                // traced.
                if (x.doubleValue > x.maxValue)
                {
                    x.doubleValue = x.maxValue;
                    bTemp = true;
                }
                else if (x.doubleValue < x.minValue)
                {
                    x.doubleValue = x.minValue;
                    bTemp = true;
                }
                if (bTemp)
                    Trace.WriteLine("Parameter " + x.name + " : wurde begrenzt ###############################################");
            }
            return true;
        }

        /// <summary>
        /// Returns a parameter's default value as text. The first call builds m_dDefaults from the
        /// cold-start image and then adds m_dFixDefaults for items that got no default there; later
        /// calls only look up the ID of a_data[0]. Missing IDs, empty defaults and any exception
        /// all give "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo)
        {
            try
            {
                // Id des aktuellen Parameters ermitteln
                int nId = ((IBaseParameter)a_data[0]).id;

                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string>();
                    // SPPDictionary erzeugen (Byteposition)
                    if (m_dbSPPTabelle == null)
                    {
                        SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                    } 

                    // Reglerabbild für Abbildfile erzeugen
                    RENVOTIXAnbindung.Reglerabbild pRegelerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_240.RENVOTIXReglerKaltstart(ref pRegelerabbild);

                    RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, pRegelerabbild, m_dbSPPTabelle, m_dDefaults);

                    // Only items of this first call can receive a fixed default, because the cache
                    // is never rebuilt.
                    for (int i = 1; i < a_data.Count; i++)
                    {
                        if (a_data[i] is IBaseParameter)
                        {
                            int id = ((IBaseParameter)a_data[i]).id;
                            string defaultWert = m_dDefaults.ContainsKey(id) ? m_dDefaults[id] : null;
                            if (m_dFixDefaults.ContainsKey(id))
                            {
                                defaultWert = m_dFixDefaults[id];
                            }
                            // A fixed default is used only when DefaultWerteAuslesen gave none:
                            // for ID 10018, "10" applies only when the image had no default for
                            // it.
                            if (defaultWert != null && !m_dDefaults.ContainsKey(id))
                            { 
                                m_dDefaults.Add(id, defaultWert);
                            }
                        }
                    }
                }

                if (m_dDefaults.ContainsKey(nId))
                {
                    string retValue = m_dDefaults[nId];
                    // An empty default is reported as "0".
                    return (retValue == "") ? "0" : retValue;
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Runs before a directory is read. In online mode, and at most once every 60 seconds, a
        /// few values are read from the device. Then the image file is read, a version conversion
        /// is offered once per process, and the image is combined with the current parameters, run
        /// through the interlocks, imported and sanity-checked.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {

            // Mehrfaches Auslesen der .tro-Datei verhindern
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)      
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {

                    IEasyCommunicationAdapter lqCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication lp5ClientDeviceCommunication = lqCommunicationAdapter.getClientDeviceCommunication();

                    List<CReadWriteParameter> liReadWriteParameterList = new List<CReadWriteParameter>();

                    // Items whose communication item was already seen are kept here, and later
                    // receive the read value of the first item with the same ID.
                    List<ITreeItem> lidoppelteIDs = new List<ITreeItem>();
					Dictionary<String, ITreeItem> itemsMitID = new Dictionary<String, ITreeItem>();

					// Array erstellen, in der Form "ID", "", "ID", "", ....
					foreach (ITreeItem item in a_data)
                    {
						// Collects unique communication items and stops after the third is added.
						// At most three values are read, and only duplicates met before that point
						// are updated.
						if (item is IBaseParameter && item.communicationItem != null)
                        {
							// Doppelte IDs nur einmal aufnehmen und merken
							ITreeItem comparesItem;							

							

							if(!itemsMitID.TryGetValue(item.communicationItem, out comparesItem))
							{
								itemsMitID.Add(item.communicationItem, item);
							}
							else
							{
                                lidoppelteIDs.Add(item);
                                continue;
							}

							CReadWriteParameter comVal = new CReadWriteParameter() 
							{ 
								id = item.communicationItem, 
								data = "0" 
							};
							try
							{
								liReadWriteParameterList.Add(comVal);
							}
							catch (Exception)
							{
							}

                            if (liReadWriteParameterList.Count > 2)
                                break;
                        }
                    }

					// Lesen dieser Liste
					try
					{
						bool isAsyncGroupSuccessful = false;
						// Starts an asynchronous group read and polls its state every 100 ms until
						// progress reaches 100. The group is then cleared and the values are
						// copied to the items.
						lp5ClientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", liReadWriteParameterList);
						{
							byte progress = 0;
							RWParameterErrorEnum error = RWParameterErrorEnum.OK;
							while (progress < 100)
							{
								lp5ClientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out error, out progress);
                                System.Threading.Thread.Sleep(100);
                                Trace.WriteLine("PreReadOnlineGroup " + progress);
								isAsyncGroupSuccessful = true;
							}
							if (isAsyncGroupSuccessful)
							{
                                lp5ClientDeviceCommunication.clearGroup("PreReadOnlineGroup");
								foreach (CReadWriteParameter x in liReadWriteParameterList)
								{
									ITreeItem readItem;
                                    if (itemsMitID.TryGetValue(x.id, out readItem))
									{
                                        readItem.Value = x.data;
                                        // Duplicates get the same value, and their processed value
                                        // is refreshed with getProcessed.
                                        foreach (ITreeItem doppelt in lidoppelteIDs.Where(item => item.communicationItem == readItem.communicationItem))
                                        {
                                            doppelt.Value = readItem.Value;
                                            ((IBaseParameter)doppelt).getProcessed();
                                        }
                                    }
                                }
							}
						}
					}
					catch (Exception)
					{
					}
                    ((IDisposable)lqCommunicationAdapter).Dispose();

                    // Updated even when the read threw, so the next attempt waits another 60
                    // seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            // das Abbild vom Speichermodul etc. übernehmen
            // Reglerabbild generieren
            RENVOTIXAnbindung.Reglerabbild pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // Uses the same file image source as UpdateAfterUpload_200.
            SpeicherabbildRegler SpeichermodulAbbild = DatenabbildVonDateiAuslesen();
            pReglerabbild.aDatentraegerabbild = SpeichermodulAbbild.anSpeicherabbild;
            if (SpeichermodulAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                // Konvertierung durchführen und Parameterdaten aktualisieren
                RENVOTIXAnbindung.Reglerabbild tlilpSpeichermodulAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                tlilpSpeichermodulAbbild.aDatentraegerabbild = pReglerabbild.aDatentraegerabbild;
                RENVOTIX_240.RENVOTIXVersionskonvertierung(ref tlilpSpeichermodulAbbild);

                // Direktverbindungseinträge auslesen
                if (!AbbilderVergleichen(pReglerabbild.aDatentraegerabbild, tlilpSpeichermodulAbbild.aDatentraegerabbild))
                {

                    // The question is asked only once per process, and afterwards
                    // m_bConversionOnline is reused. When the versions share a decade no question
                    // is shown and m_bConversionOnline keeps its value, which is true by default,
                    // so the converted image is used.
                    if (m_bConversionOnlineEntscheidung == false)
                    {
                        // Wenn die Geräteversionsnummer anders ist als die der aktuellen Software => abfragen ob Versionskonvertierung gemacht werden soll
                        IBaseParameter loFBParameter = a_data[0].database.currentParameterTable.parameters[2];
                        String sModulVersion = CMain.GetVersionString(Int32.Parse(loFBParameter.defaultValue));

                        String strTitel = "";
                        String strMeldung = "";
                        String strAkzeptieren = "";
                        String strVerwerfen = "";
                        CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strTitel = lm.getString("strVersionConversionCompatible");
                        strMeldung = lm.getString("strVersionConversionCompatibleDesc");
                        strAkzeptieren = lm.getString("strVersionConvertButton");
                        strVerwerfen = lm.getString("strCancelButton");

                        // Here the version at address 1578 is read as unsigned.
                        String sGeraeteVersion = CMain.GetVersionString(BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578));
                        if (!CMain.SameDecade(BitConverter.ToUInt16(pReglerabbild.aDatentraegerabbild, 1578), int.Parse(loFBParameter.defaultValue)))
                        { 
                            if (CMessageBox.Show(   strTitel, strMeldung.Replace("$DEVICEVERSION$", sGeraeteVersion).Replace("$MODULVERSION$", sModulVersion),
                                    a_applicationInfo.applicationTitle, new string[] { strAkzeptieren, strVerwerfen },
                                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                m_bConversionOnline = false;
                            else
                                m_bConversionOnline = true;
                        }

                        m_bConversionOnlineEntscheidung = true;
                    }
                    
                    if (m_bConversionOnline)
                    { 
                        pReglerabbild.aDatentraegerabbild = tlilpSpeichermodulAbbild.aDatentraegerabbild;
                        // lokale Kopie der Verriegelungen, wird diese von der Gerätedatei überschrieben, geht es bei den folgenden Aktionen verloren
                        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref pReglerabbild);
                        // von Abbild nach Parameterdateninhalt
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // For an unreadable image, a fresh image is used and conversion is turned off.
                pReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                String sTemp = "";
                String strAkzeptieren = lm.getString("strVersionConvertButton");
                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref sTemp);
                CMessageBox.Show(sTemp, strAkzeptieren, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // von Abbild nach Parameterdateninhalt
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, pReglerabbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref pReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, pReglerabbild, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }

        /// <summary>
        /// In online mode, resets the item to its default unless bit 0x0008 is set in its flags.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode &&
                (((int)a_data[0].parameterFlags & 0x0008) == 0))
            {
                a_data[0].Value = a_data[0].defaultValue;
            }
            return true;
        }

        /// <summary>
        /// Edit dialog for a logging value; IDs above 2360 are treated as coils. Items 0 to 4 hold
        /// the value, remark, an option flag, entry flags and the comment, followed by key/value
        /// pairs. In online mode it returns without showing a dialog. A numeric value from 1 to
        /// 9999 without a matching pair is shown with 40000 added (123 → 40123) unless it is a
        /// coil. The chosen value is written to item 0.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data,
															IApplicationInfo a_applicationInfo,
															IList<IDelayedOperation>
															a_delayedOperation
														)
        {
            bool bIsCoil = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager loDataManager = new CDataManager(a_data);
            CLogParamDlg loComboEditDatenDlg = new CLogParamDlg();
         	loComboEditDatenDlg.m_bCoil = bIsCoil;
			loDataManager.InitIterator();
			string sIstwert = loDataManager.ExtractString();
			string sBemerkung    = loDataManager.ExtractString();
			bool bOptions32a = loDataManager.ExtractInt() != 0; // gerätewertwertebaum/Mehrfach ja/nein
			// TrovisView-Datei wird automatisch geprüft, so dass die Parameter nicht mehr übergeben werden müssen
			bool bModeOnline = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
			int nEntryFlags = loDataManager.ExtractInt(); 
			string sKommentar = loDataManager.ExtractString();
			if (bModeOnline)
				return true;
			

			int i = loDataManager.GetCount();
			string sKey;string sVal;
			bool IsFound = false;
			// i starts at count − 5 and drops by 2 per pair until it reaches 0, so the number of
			// items after item 4 must be even.
			for (i -= 5; i != 0; i-=2)
			{
				sKey = loDataManager.ExtractString();
				sVal = loDataManager.ExtractString();
				
				try                    
				{
		            // A repeated key is replaced, so the last pair with that key wins.
		            if (loComboEditDatenDlg.m_dataMap.ContainsKey(sKey))
		            {
		                loComboEditDatenDlg.m_dataMap.Remove(sKey);
		            }
					loComboEditDatenDlg.m_dataMap.Add(sKey, sVal);
					if (String.Compare(sVal,sIstwert)==0)
					  IsFound = true;
				}
				catch (ArgumentException)
				{
				}

			}
			// Ggf.Wert anpassen-gerätewertwertebaum/Mehrfach = 40000
			if (!IsFound)
			{
                // A non-numeric value without a match throws FormatException.
                int nValue = Convert.ToInt32(sIstwert);
                if (nValue > 0 && nValue < 10000 && !bIsCoil)
                {
                    nValue += 40000;  
				    sIstwert = String.Format("{0}", nValue);
				}
			}
			loComboEditDatenDlg.m_strChoice = String.Format("{0}", sIstwert);
			loComboEditDatenDlg.m_strText = String.Format("{0}", sKommentar);
			loComboEditDatenDlg.ShowDialog();

			if (loComboEditDatenDlg.DialogResult == true)
			{
				sIstwert = String.Format("{0}", loComboEditDatenDlg.m_strChoice);
			}
			loDataManager.InitIterator();
			loDataManager.AddString(sIstwert, 2, 0);
            return true;
        }

        /// <summary>
        /// Display conversion for logging values; the icon and the coil test both use a_data[1]. A
        /// value that matches a pair shows its key. Otherwise, numbers from 1 to 9999 are shown
        /// with 40000 added unless the item is a coil (250 → 40250), and other numbers are
        /// unchanged (0 → 0, 15000 → 15000). Exceptions show a message.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data,
												IApplicationInfo a_applicationInfo)
        {
            bool bIsCoil = (a_data[1] as IBaseParameter).id > 2360;
            CDataManager loDataManager = new CDataManager(a_data);

            TConvertInResult Ergebnis = new TConvertInResult();
            Ergebnis.iconIndex = a_data[1].iconIndex;
            try
            {
                loDataManager.InitIterator();
                string sValue = loDataManager.ExtractString();
                loDataManager.GetItem();
                string s = sValue + ", ";

                int nAH = loDataManager.GetCount();
                s += nAH.ToString() + ", ";

                // The first two items are excluded from the pair count.
                nAH -= 2;

                string sKey = string.Empty;
                string sVal = string.Empty;
                bool bIsFound = false;
                while (nAH >= 2)
                {
                    sKey = loDataManager.ExtractString();
                    sVal = loDataManager.ExtractString();
                    s += "(" + sKey + ", " + sVal + "), ";
                    if (String.Compare(sVal, sValue) == 0)
                    {
                        bIsFound = true;
                        break;
                    }
                    nAH -= 2;
                }
                if (bIsFound)
                    Ergebnis.Value = sKey;
                else
                {
                    int nValue = Convert.ToInt32(sValue);
                    if (nValue > 0 && nValue < 10000 && !bIsCoil)
                    {
                        nValue += 40000;
                        Ergebnis.Value = String.Format("{0}", nValue);
                    }
                    else
                    {
                        Ergebnis.Value = String.Format("{0}", nValue);
                    }
                }
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show(exc.Message + " " + exc.StackTrace);
            }

            return Ergebnis;
        }

        /// <summary>
        /// Same reverse lookup as ConvertVorrangToRaw: a key match returns the paired value,
        /// otherwise item 0 is returned unchanged.
        /// </summary>
        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data,
												IApplicationInfo a_applicationInfo)
        {
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            string sValue = loDataManager.ExtractString();

            int nAH = loDataManager.GetCount();

            nAH--;

            string sKey = string.Empty;
            string sVal = string.Empty;
            bool bIsFound = false;
            while (nAH != 0)
            {
                sKey = loDataManager.ExtractString();
                sVal = loDataManager.ExtractString();

                if (String.Compare(sKey, sValue) == 0)
                {
                    bIsFound = true;
                    break;
                }
                nAH -= 2;
            }
            if (bIsFound)
                sValue = sVal;

            return sValue;

        }

        /// <summary>
        /// Sorts the ten register items in ascending order, writes them back in place, and writes
        /// their hex form to item 10. Each value contributes four digits with its two bytes
        /// swapped, so 0x1234 adds "3412" and ten values give 40 digits.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            CDataManager loDataManager = new CDataManager(a_data);
            int i;
            ushort[] anValue = new ushort[10];

            loDataManager.InitIterator();

            for (i = 0; i < anValue.Length; ++i)
            {
                anValue[i] = (ushort)loDataManager.ExtractInt();
            }
            // Zeros sort to the front.
            Array.Sort<ushort>(anValue);
            loDataManager.MoveIterator(-anValue.Length);
            string sIstwert = string.Empty;
            string sWRTemp = string.Empty;
            for (i = 0; i < anValue.Length; ++i)
            {
                int n = (int)anValue[i];
                // Only the text uses the swapped bytes; the items keep the plain value.
                n = ((n & 0xFF) << 8) | ((n & 0x0FF00) >> 8);
                loDataManager.AddString((int)anValue[i], 2, 0);
                sWRTemp = String.Format("{0:X4}", n);
                sIstwert += sWRTemp;
            }
            Trace.WriteLine(String.Format("PostEditLogValue_200 : {0}>>: {1}", a_data[a_data.Count - 1].name, sIstwert));

            loDataManager.AddString(sIstwert, 2, 0);


            return true;
        }

        /// <summary>
        /// Splits the hex string in item 0 into 16-bit values for the following items. Each pair of
        /// hex digits gives a byte (up to 20 bytes, the rest preset to 255), and each two bytes
        /// form one value with the first byte as the low byte. "3412FFFF" writes 0x1234 and 0xFFFF
        /// to items 1 and 2, and the string is then written back to item 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            int i;
            byte[] anIntern = new byte[20]; // 20 ist die größte

            char[] cBitsArray = new char[3];

            CDataManager loDataManager = new CDataManager(a_data);

            loDataManager.InitIterator();

            String sBitArry = loDataManager.ExtractString();
            int nMaxCount = anIntern.Length;
            
            Utility.FillArray1<byte>(anIntern, 255);

            int nLength = sBitArry.Length / 2;

            for (i = 0; i < nLength; ++i)
            {
                String str = sBitArry.Substring(i * 2, 2);
                anIntern[i] = Convert.ToByte(str, 16);
            }

            // Writes nLength/2 values, so with an odd byte count the last byte is unused.
            for (i = 0; i < nLength/2; ++i)
            {
                loDataManager.AddString((int)Convert.ToUInt16((anIntern[i * 2]) | (anIntern[i * 2 + 1] << 8)), 2, 0);
            }

            loDataManager.InitIterator();
            // Item 0 is rewritten with the same text but different flag arguments.
            loDataManager.AddString(sBitArry, 0, 1);
            return true;
        }

        /// <summary>
        /// Checks that the device type read is 5573. Types below 200 are reinterpreted: their hex
        /// digits are read as decimal and 5500 is added. A mismatch on the "Speichermodul"
        /// protocol, or during offline import/export on another protocol, offers Continue or
        /// Cancel, with Cancel preset. Any other mismatch shows an error and returns false.
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            String sTemp = String.Empty;
            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            int nType = loDataManager.ExtractInt();
            String pszTypeTitle = loDataManager.ExtractString();
            if (nType < 200)  // falsche ID , Simulationsversion...
            {
                // For example, 0x73 gives 73 + 5500 = 5573. A hex form that contains a letter,
                // such as 0x4A, makes Int32.Parse throw.
                nType = Int32.Parse(nType.ToString("X")) + 5500;
            }

            TTV4Action action = ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getAction();
            Trace.WriteLine(String.Format("PostReadID action {0}", action));
            // True when the action shares any bit with ImportExport.
            bool onlyCommsLoad = ((int)action & (int)TTV4Action.ImportExport) != 0;

            bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            // Das richtige Protokoll ist im Speichermodulfall ohne Bedeutung, da es beim Check bereits ausgegraut wird
            int iProtokollSchnittstelle = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // The "Speichermodul" protocol counts as simulation in the checks below.
            bool bDeviceIsNotSimulation = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iProtokollSchnittstelle].protocolName != "Speichermodul";

            if (5573 == nType)				// ID ist die richtige
                return true;
            else if (onlyCommsLoad && bDeviceIsNotSimulation && !bOnlineMode || !bDeviceIsNotSimulation)
            {
                try
                {
                    CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    lm.setLanguage(a_applicationInfo.language);
                    sTemp = lm.getString("strDeviceDiffID").Replace(@"\r\n", "\r\n");
                    String h = lm.getString("strDeviceDiffIDDesc").Replace(@"\r\n", "\r\n");
                    String strContinue = lm.getString("strContinueButton");
                    var strDisconnect = lm.getString("strCancelButton");

                    if (CMessageBox.Show(   sTemp, h, a_applicationInfo.applicationTitle, new string[] { strContinue, strDisconnect },
                            MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
                        return true;
                    return false;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(exc.Message);
                    return false;
                }
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref sTemp);
                CMessageBox.Show(String.Format(sTemp, pszTypeTitle, nType, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// For option 216, the text after ".." is written to item 0, so "2 ..30" gives "30". Other
        /// options, and texts without "..", change nothing.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation>
                                                                a_delayedOperation
                                                               )
        {
            int nOption;

            // nur die hier erforderlichen Temperaturdaten werden aus Parametern extrahiert

            CDataManager loDataManager = new CDataManager(a_data);
            loDataManager.InitIterator();
            nOption = loDataManager.ExtractInt();
            string sTemp = loDataManager.ExtractString();

            if (nOption == 216)
            {
                // von "2 ..30"->  30   
                
                int nPos = sTemp.IndexOf("..");

                if (nPos != -1)
                {
                    string sValue = sTemp.Substring(nPos + 2);

                    loDataManager.InitIterator();
                    loDataManager.AddString(sValue, 0, 16389);
                }
            }
            return true;

        }


        
        /// <summary>
        /// Reads the latest device image from a binary file in the local application data folder.
        /// Only a file written less than 70 seconds ago is used. Its first byte gives the image
        /// type, and the remaining bytes are copied into a 4096-byte image. Three-digit version
        /// numbers at TRO_VERSION_ADRESSE are scaled to the longer format.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
			// Reglerabbilddatei aus dem beschreibbaren Speicher auslesen
			String strFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler SpeichermodulAbbild;
            // Presets Direktverbindung and AllesOK, which are changed below on failure.
            SpeichermodulAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
            SpeichermodulAbbild.enStatus = StatusAbbildAuslesen.AllesOK;
			Byte[] astrDeviceValues = null;
			SpeichermodulAbbild.anSpeicherabbild = astrDeviceValues;
			if (File.Exists(strFile))
			{
				// Zeitstempel überprüfen
				FileInfo fi = new FileInfo(strFile);
				if ((DateTime.Now - fi.LastWriteTime).TotalSeconds < 70)
				{   
					astrDeviceValues = new Byte[0x1001];
					FileStream fs = new FileStream(strFile, FileMode.Open);
                    try
                    {
						BinaryFormatter formatter = new BinaryFormatter();
						astrDeviceValues = (Byte[])formatter.Deserialize(fs, astrDeviceValues.GetType()); 

						// An unknown type byte keeps Direktverbindung.
						switch(astrDeviceValues[0])
						{
							case 0:
								SpeichermodulAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
								break;
							case 1:
								SpeichermodulAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
								break;
							case 2:
								SpeichermodulAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
								break;
	                	}

                        // erstes Byte enthält den Gerätetyp, der Rest den Datenträgerinhalt
                        SpeichermodulAbbild.anSpeicherabbild = new Byte[0x1000];
                        // Bytes 1 onward of a 4097-byte array fill the 4096-byte image.
                        Buffer.BlockCopy(astrDeviceValues, 1, SpeichermodulAbbild.anSpeicherabbild, 0, astrDeviceValues.Length - 1);

                        // dreistellige Versionsnummer in das neue Format umrechnen
                        const int TRO_VERSION_ADRESSE = 1578;
                        Int16 sVersion = BitConverter.ToInt16(SpeichermodulAbbild.anSpeicherabbild, TRO_VERSION_ADRESSE);
                        // Values from 301 to 9999 are multiplied by 100, so 304 becomes 30400.
                        // Only the first two bytes of the four-byte int are copied back.
                        if (sVersion > 300 && sVersion / 10000 == 0)
                            Buffer.BlockCopy(BitConverter.GetBytes(sVersion * 100), 0, SpeichermodulAbbild.anSpeicherabbild,
                                        TRO_VERSION_ADRESSE, 2);
                    }
                    catch (SerializationException e)
                    {
                        // Only SerializationException is handled here, and the image then stays
                        // null.
                        Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);                    
                        SpeichermodulAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
				}
				else
				{
					SpeichermodulAbbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
				}
			}
			else
			{
				SpeichermodulAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
			}
			return SpeichermodulAbbild;
        }

		/// <summary>
		/// Writes m_dKonvertierungen to Konvertierungen.bin in the local application data folder,
		/// creating the folder if needed and overwriting any existing file. Returns false when
		/// serialization fails.
		/// </summary>
		public static bool KonvertierungenSichern()
		{
			bool bOK = true;

			// die Versionskonvertierungserkennung speichert bei Online-Laden bzw. Verbindungsaufbau die Konvertierungsliste
			String strFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
			if (!Directory.Exists(strFile))
			{
				Directory.CreateDirectory(strFile);
			}
			strFile = Path.Combine(strFile, "Konvertierungen.bin");

			FileStream fs = new FileStream(strFile, FileMode.Create);
			BinaryFormatter formatter = new BinaryFormatter();
			try
			{
                formatter.Serialize(fs, CConfiguration_240.m_dKonvertierungen); 
			}
			catch (SerializationException e)
			{
				Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
				bOK = false;
			}
			finally
			{
				fs.Close();
			}
			return bOK;
		}

        /// <summary>
        /// Loads Konvertierungen.bin into m_dKonvertierungen. Without a file, the dictionary is
        /// empty and the result is true; a failed read sets it to null and returns false.
        /// </summary>
        public static bool KonvertierungenLaden()
		{
			bool bOK = true;
			m_dKonvertierungen = new Dictionary<int, byte>();
			// die Versionskonvertierungserkennung speichert bei Online-Laden bzw. Verbindungsaufbau die Konvertierungsliste
			String strFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
			if (File.Exists(strFile))
			{
				FileStream fs = new FileStream(strFile, FileMode.Open);
				try
				{
					BinaryFormatter formatter = new BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs, m_dKonvertierungen.GetType());
				}
				catch (SerializationException e)
				{
					Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
					m_dKonvertierungen = null;
					bOK = false;
				}
				finally
				{
					fs.Close();
				}
			}
			return bOK;
		}
        
        // Abbilder vergleichen und KonvertierungsListe füllen
		public static bool AbbilderVergleichen(Byte[] AltesAbbild, Byte[] KonvertiertesAbbild)
		{
			bool bOK = true;
			if (m_dKonvertierungen == null)
            {
				m_dKonvertierungen = new Dictionary<int, byte>();
            }
			else
			{
				m_dKonvertierungen.Clear();
            }
			for (int n = 0; n < AltesAbbild.Length; n++)
			{
                // Adressen 512 - 749 sowie 608, 1578 und 355 - 358 werden nicht verglichen
                if (n < 512 || n > 749)
                if (AltesAbbild[n] != KonvertiertesAbbild[n] && n != 608 && n != 1578 && n != 355 && n!= 356 && n!= 357 && n!= 358)
				{
					bOK = false;
					m_dKonvertierungen.Add(n, KonvertiertesAbbild[n]);
				}
			}
			KonvertierungenSichern();
			return bOK;
		}

        // alle Parameter aktualisieren
		public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
		{
            RENVOTIXAnbindung.Reglerabbild pParameterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, pParameterAbbild, m_dbSPPTabelle);

			for(int pos = 0; pos < m_dKonvertierungen.Count; pos++)
			{
				KeyValuePair<int, byte> value = m_dKonvertierungen.ElementAt(pos);
				pParameterAbbild.aDatentraegerabbild[value.Key] = value.Value;
			}
           
			RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, pParameterAbbild, m_dbSPPTabelle);
		}

        /// <summary>
        /// Reads the old parameter list from an XML file in tree order. _PARAMETER elements are
        /// indexed by ID, and _TREE220 elements form a chain that starts at ID "0" and follows Next
        /// ID. A row from _PARAMETER with READ or WRITE not empty adds its parameter if that
        /// parameter has a communication item. The walk ends at the first row without a Next ID, or
        /// whose Next ID is missing from the list, and that row is not checked itself.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(String sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> retEntries = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            Dictionary<String, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> mapID2Parameter_Old = new Dictionary<String, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            XPathDocument document = new XPathDocument(sPath);
            XPathNodeIterator itt = document.CreateNavigator().Select("/*/_PARAMETER");
            while (itt.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry entry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator itt2 = itt.Current.SelectChildren(XPathNodeType.Element);
                while (itt2.MoveNext())
                {
                    if (String.Compare(itt2.Current.Name, "_SDC_KTSPP_240") == 0)
                        entry.communicationItem = itt2.Current.Value;
                    else if (String.Compare(itt2.Current.Name, "NameD") == 0)
                        entry.name = itt2.Current.Value;
                    else if (String.Compare(itt2.Current.Name, "ID") == 0)
                        entry.Id = itt2.Current.Value;
                }
                // A repeated ID throws ArgumentException.
                mapID2Parameter_Old.Add(entry.Id, entry);
            }

            List<CMain.TreeItemStruct> lstTreeitems_Old = new List<CMain.TreeItemStruct>();

            // The same file is parsed again to read the tree rows.
            XPathDocument document2 = new XPathDocument(sPath);
            itt = document2.CreateNavigator().Select("/*/_TREE220");
            while (itt.MoveNext())
            {
                CMain.TreeItemStruct treeItemOld = new CMain.TreeItemStruct();
                XPathNodeIterator itt2 = itt.Current.SelectChildren(XPathNodeType.Element);
                while (itt2.MoveNext())
                {
                    if (String.Compare(itt2.Current.Name, "ID") == 0)
                        treeItemOld.sId = itt2.Current.Value;

                    if (String.Compare(itt2.Current.Name, "Item_x0020_ID") == 0)
                        treeItemOld.sItemId = itt2.Current.Value;

                    if (String.Compare(itt2.Current.Name, "Next_x0020_ID") == 0)
                        treeItemOld.sNextId = itt2.Current.Value;

                    if (String.Compare(itt2.Current.Name, "From_x0020_Table") == 0)
                        treeItemOld.sFromTable = itt2.Current.Value;

                    if (String.Compare(itt2.Current.Name, "READ") == 0)
                        treeItemOld.sRead = itt2.Current.Value;

                    if (String.Compare(itt2.Current.Name, "WRITE") == 0)
                        treeItemOld.sWrite = itt2.Current.Value;
                }
                lstTreeitems_Old.Add(treeItemOld);
            }

            CMain.TreeItemStruct foundTreeItem;

            GetTreeItem("0", lstTreeitems_Old, out foundTreeItem);
            while (foundTreeItem.sNextId != null)
            {
                if (foundTreeItem.sFromTable == "_PARAMETER")
                {
                    // A missing READ or WRITE element leaves null, which counts as not empty here.
                    if (foundTreeItem.sRead != "" || foundTreeItem.sWrite != "")
                    {
                        // A tree row that points to an unknown parameter ID throws
                        // KeyNotFoundException.
                        if (mapID2Parameter_Old[foundTreeItem.sItemId].communicationItem != "" && mapID2Parameter_Old[foundTreeItem.sItemId].communicationItem != null)
                            retEntries.Add(mapID2Parameter_Old[foundTreeItem.sItemId]);
                    }
                }

                GetTreeItem(foundTreeItem.sNextId, lstTreeitems_Old, out foundTreeItem);
            }

            return retEntries;
        }

        /// <summary>
        /// Linear search that returns the first row with the ID. When no row matches, stFoundItem
        /// is an empty struct with null fields and the result is false.
        /// </summary>
        private static bool GetTreeItem(String sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct value in listTreeItems)
            {
                if (value.sId == sID)
                {
                    stFoundItem = value;
                    return true;
                }
            }
            CMain.TreeItemStruct treeItem = new CMain.TreeItemStruct();
            stFoundItem = treeItem;
            return false;
        }
    }
}
