/*
 * Static handlers and helpers that keep a controller's parameter items in line with a binary
 * controller image. Item lists are turned into an image, run through the RENVOTIX_230 calculations
 * (cold start, version conversion, interlocks, plant or FB changes) and read back into the items
 * with RENVOTIXAnbindung.ReglerdatenImportieren. Most post-edit, post-read and convert handlers
 * walk their item list with a CDataManager iterator in a set order, so every Extract, Move and
 * AddString call must match the order of items the caller supplies. State is shared through static
 * fields: the SPP table loaded lazily from XML, the default-value cache, the saved byte
 * conversions, and flags such as m_bVerriegelungenBerechnen, which edit handlers clear so the next
 * UpdateAfterUpload_200 skips one full recalculation. Images read from the communication layer's
 * file are compared with their converted form, and the differing bytes are stored on disk for
 * later online use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.XPath;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_230;
using IXRIRIO.TroFileManager;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// All members are static, so every field below is process-wide state shared by every call of
    /// every handler.
    /// </summary>
    static public class CConfiguration_230
    {
        static public short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Ten entries; the first two are 0 and the rest are multiples of 24 between 24 and 192,
        /// not in ascending order.
        /// </summary>
        static public short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        /// <summary>
        /// Name of the SPP table XML; SPPDictionaryErzeugen looks for it one folder above the
        /// module directory it is given.
        /// </summary>
        static public string m_strDataBase = "KTSPP5573_1.xml";
        static public string m_strTable = "SSP_SPP_5573_1_230";
        /// <summary>
        /// Time of the last online group read in PreReadDirectoryOnline; starting at MinValue means
        /// more than 60 seconds have passed on the first online call, so that call always reads.
        /// </summary>
        static public DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// SPP table keyed by the numeric SPP_ID; null until SPPDictionaryErzeugen runs, which
        /// UpdateAfterUpload_200 and GetDefaultValue trigger lazily, and most other handlers pass
        /// it on to RENVOTIXAnbindung as it stands.
        /// </summary>
        static public Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each Position value from the SPP XML to all SPP_IDs found at that position, in file
        /// order, since several entries can share one position.
        /// </summary>
        static public Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Byte offset in the controller image mapped to the byte the version conversion gave it;
        /// filled by AbbilderVergleichen, saved and loaded by KonvertierungenSichern and
        /// KonvertierungenLaden, applied by KonvertierungenDurchfuehrenOnlineModus, and set to null
        /// by a TV4_ACTION_NEW upload.
        /// </summary>
        static public Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id, filled by GetDefaultValue on its first call
        /// while the field is null.
        /// </summary>
        static public Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Default values that replace the item's current value for these ids when GetDefaultValue
        /// fills its cache; they only reach the cache for ids DefaultWerteAuslesen has not already
        /// added.
        /// </summary>
        static public Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>() { { 10018, "10" }, { 10020, "50" }, { 10021, "10" }, { 10023, "50" }, { 10024, "10" }, { 10026, "50" } };
        /// <summary>
        /// Phase marker for the two LoadFile calls of UpdateAfterUpload_200: false before the first
        /// call, true between the calls, false again once the second call starts.
        /// </summary>
        static public bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second LoadFile call when the indicator item still holds the 10 written in
        /// the first call; it selects the path that rebuilds the image from the old 422 tables.
        /// </summary>
        static public bool m_bGeladeneDateiFormat422 = false;
        static public bool m_bFileToLoad = false;


        /// <summary>
        /// Rebuilds m_dbSPPTabelle and m_dbEEAdrSPPIds from the SSP_SPP_5573_1_230 rows of the XML
        /// file. Each row's child elements fill one DB_ENTRY by element name; unknown elements are
        /// ignored and a missing element leaves its field at the default. A repeated SPP_ID makes
        /// Dictionary.Add throw, which leaves both new tables partly filled because they are
        /// assigned before the loop.
        /// </summary>
        static private void SPPDictionaryErzeugen(string sPath)
        {
            // The file is resolved by appending a ..\ segment to sPath, so it is read from the
            // parent of the module directory, not from inside it.
            XPathDocument pathDocument = new XPathDocument(sPath + @"\..\" + m_strDataBase);
            XPathNavigator navigator = pathDocument.CreateNavigator();
            XPathNodeIterator nodeIterator = navigator.Select("/_KTSPP5573_1/SSP_SPP_5573_1_230");

            m_dbSPPTabelle = new Dictionary<int, SdcMemoryModuleKT.DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            // Iterate 
            while (nodeIterator.MoveNext())
            {
                SdcMemoryModuleKT.DB_ENTRY oTempEntry = new SdcMemoryModuleKT.DB_ENTRY();

                // Only element children are visited, so text and comment nodes between them do not
                // reach the name checks.
                XPathNodeIterator childNodeIterator = nodeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (childNodeIterator.MoveNext())
                {
                    if (String.Compare(childNodeIterator.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 and Convert.ToBoolean throw on text that is not a number
                        // or true/false, which stops the whole load at that row.
                        oTempEntry.nPos = Convert.ToInt32(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Typ_SPP") == 0)
                    {
                        oTempEntry.strType = (childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Online-Read") == 0)
                    {
                        oTempEntry.bOnlineRead = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Offline-Read") == 0)
                    {
                        oTempEntry.bOfflineRead = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Online-Write") == 0)
                    {
                        oTempEntry.bOnlineWrite = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Offline-Write") == 0)
                    {
                        oTempEntry.bOfflineWrite = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Online-Reset") == 0)
                    {
                        oTempEntry.bOnlineReset = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "SPP_ID") == 0)
                    {
                        oTempEntry.strSPP_ID = (childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "ID") == 0)
                    {
                        oTempEntry.strID = (childNodeIterator.Current.Value);
                    }
                }

                // Typ_SPP may carry a subtype after the first colon: "A:B" becomes type "A" with
                // subtype "B", "A:B:C" becomes "A" with "B:C", and text without a colon keeps its
                // type with an empty subtype.
                int nPos = oTempEntry.strType.IndexOf(':');
                if (nPos == -1)
                {
                    oTempEntry.strSubType = "";
                }
                else
                {
                    oTempEntry.strSubType = oTempEntry.strType.Substring(nPos + 1);
                    oTempEntry.strType = oTempEntry.strType.Substring(0, nPos);
                }

                // The key is the numeric SPP_ID; the int.Parse calls below read the same string,
                // so a non-numeric id fails here before it can reach the position index.
                m_dbSPPTabelle.Add(Convert.ToInt32(oTempEntry.strSPP_ID), oTempEntry);

                // Groups SPP ids by Position: the first id at a position creates the list and
                // later ones append, e.g. ids 7 and 9 both at position 40 give 40 → [7, 9].
                if (m_dbEEAdrSPPIds.ContainsKey(oTempEntry.nPos) == true)
                {
                    m_dbEEAdrSPPIds[oTempEntry.nPos].Add(int.Parse(oTempEntry.strSPP_ID));
                }
                else
                {
                    List<int> ids = new List<int>();
                    ids.Add(int.Parse(oTempEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(oTempEntry.nPos, ids);
                }
            }
        }
        /// <summary>
        /// Reads the older SSP_SPP_5573_230 table from exactly the file sPath into a new dictionary
        /// keyed by the SPP_ID text, with the same per-element parsing and type split as
        /// SPPDictionaryErzeugen, but without a position index and without touching any static
        /// field.
        /// </summary>
        static private Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument pathDocument = new XPathDocument(sPath);
            XPathNavigator navigator = pathDocument.CreateNavigator();
            XPathNodeIterator nodeIterator = navigator.Select("/_KTSPP5573/SSP_SPP_5573_230");

            Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle = new Dictionary<string, SdcMemoryModuleKT.DB_ENTRY>();

            // Iterate 
            while (nodeIterator.MoveNext())
            {
                SdcMemoryModuleKT.DB_ENTRY oTempEntry = new SdcMemoryModuleKT.DB_ENTRY();

                XPathNodeIterator childNodeIterator = nodeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (childNodeIterator.MoveNext())
                {
                    if (String.Compare(childNodeIterator.Current.Name, "Position") == 0)
                    {
                        oTempEntry.nPos = Convert.ToInt32(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Typ_SPP") == 0)
                    {
                        oTempEntry.strType = (childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Online-Read") == 0)
                    {
                        oTempEntry.bOnlineRead = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Offline-Read") == 0)
                    {
                        oTempEntry.bOfflineRead = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Online-Write") == 0)
                    {
                        oTempEntry.bOnlineWrite = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Offline-Write") == 0)
                    {
                        oTempEntry.bOfflineWrite = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "Online-Reset") == 0)
                    {
                        oTempEntry.bOnlineReset = Convert.ToBoolean(childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "SPP_ID") == 0)
                    {
                        oTempEntry.strSPP_ID = (childNodeIterator.Current.Value);
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "ID") == 0)
                    {
                        oTempEntry.strID = (childNodeIterator.Current.Value);
                    }
                }

                int nPos = oTempEntry.strType.IndexOf(':');
                if (nPos == -1)
                {
                    oTempEntry.strSubType = "";
                }
                else
                {
                    oTempEntry.strSubType = oTempEntry.strType.Substring(nPos + 1);
                    oTempEntry.strType = oTempEntry.strType.Substring(0, nPos);
                }

                // Keyed by text, so "5" and "05" would be separate entries, unlike the integer
                // keys of m_dbSPPTabelle; a repeated id still throws.
                dbSPPTabelle.Add(oTempEntry.strSPP_ID, oTempEntry);
            }
            return dbSPPTabelle;
        }

        /// <summary>
        /// Recomputes the configuration after the plant number is edited: the items are loaded into
        /// a CObject5573_1_210, a plant preset is applied when the internal plant number differs
        /// from the previous one, CO and PA data are set up, and the results are written back block
        /// by block in a set order. Any exception is only traced, and the handler returns true
        /// either way.
        /// </summary>
        static public CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                string s = String.Format("{0:d}", CGlobals.g_iUserLevel);

                CDataManager pDataManager = new CDataManager(a_data);
                CObject5573_1_210 pConfData = new CObject5573_1_210();
                // The database user level is used for the setup steps; later the value read from
                // the item list replaces it before UpdateTreeItems.
                pConfData.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                pConfData.ExtractCommonData(ref pDataManager);
                // Presets run only when the number changed, so running the handler again with an
                // unchanged number does not apply the preset a second time.
                if (pConfData.conf.anlagen_nummer_intern != pConfData.conf.anlagen_nummer_vorherige)
                {
                    switch (pConfData.conf.anlagen_nummer_intern)
                    {
                        case 10: pConfData.anlagen_vorgabe_10(); break;
                        case 11: pConfData.anlagen_vorgabe_11(); break;
                        case 12: pConfData.anlagen_vorgabe_12(); break;
                        case 13: pConfData.anlagen_vorgabe_13(); break;
                        case 15: pConfData.anlagen_vorgabe_15(); break;
                        case 16: pConfData.anlagen_vorgabe_16(); break;
                        case 19: pConfData.anlagen_vorgabe_19(); break;
                        case 20: pConfData.anlagen_vorgabe_20(); break;
                        case 21: pConfData.anlagen_vorgabe_21(); break;
                        case 22: pConfData.anlagen_vorgabe_22(); break;
                        case 23: pConfData.anlagen_vorgabe_23(); break;
                        case 30: pConfData.anlagen_vorgabe_30(); break;
                        case 31: pConfData.anlagen_vorgabe_31(); break;
                        case 32: pConfData.anlagen_vorgabe_32(); break;
                        case 33: pConfData.anlagen_vorgabe_33(); break;
                        case 35: pConfData.anlagen_vorgabe_35(); break;
                        case 40: pConfData.anlagen_vorgabe_40(); break;
                        case 41: pConfData.anlagen_vorgabe_41(); break;
                        case 45: pConfData.anlagen_vorgabe_45(); break;
                        case 100: pConfData.anlagen_vorgabe_100(); break;
                        case 101: pConfData.anlagen_vorgabe_101(); break;
                        case 110: pConfData.anlagen_vorgabe_110(); break;
                        case 111: pConfData.anlagen_vorgabe_111(); break;
                        case 112: pConfData.anlagen_vorgabe_112(); break;
                        case 116: pConfData.anlagen_vorgabe_116(); break;
                        case 119: pConfData.anlagen_vorgabe_119(); break;
                        // Unknown numbers are only traced and the remaining steps still run; the
                        // number is logged divided by ten with two decimals, e.g. 14 appears as
                        // 1.40 or 1,40 depending on the current culture.
                        default: Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", pConfData.conf.anlagen_nummer_intern / 10.0)); break;
                    }
                }

                // The function mode and both setup steps run in this order on pConfData, and all
                // of them finish before the first Update call writes into the item list.
                pConfData.SetzeAnlagenFunktionsweise();

                pConfData.setup_co_daten();

                pConfData.setup_pa_daten();

                // Writes the common data from the iterator's current position; the mirroring loop
                // below starts wherever this call leaves the iterator.
                pConfData.UpdateCommonData(ref pDataManager);

                // Update the whole data stream after changing the pConfData common data
                for (int i = 0; i < 166; i++)
                {
                    // Each pass reads one item, jumps 165 further, writes the value there and
                    // steps back 166; with the read and the write each advancing one position,
                    // item k of this 166-item block lands on item k + 166, so the block is
                    // mirrored into the 166 items that follow it and the iterator ends on the
                    // first item of the copy.
                    string sUpdatedByte = pDataManager.ExtractString();

                    pDataManager.MoveIterator(165);
                    pDataManager.AddString(sUpdatedByte, 0, 2);
                    pDataManager.MoveIterator(-166);
                }

                // Continues from the position the mirroring loop left behind.
                pConfData.UpdateConfData(ref pDataManager);

                // Update the whole data stream after changing the pConfData common data
                for (int i = 0; i < 90; i++)
                {
                    // Same mirroring for a 90-item block: item k is copied to item k + 90 and the
                    // iterator ends at the start of the copy.
                    string sUpdatedByte = pDataManager.ExtractString();

                    pDataManager.MoveIterator(89);
                    pDataManager.AddString(sUpdatedByte, 0, 2);
                    pDataManager.MoveIterator(-90);
                }
                // The PA groups and the sensor data are written in this order with no moves in
                // between, so each continues where the previous one left the iterator and
                // reordering them would shift every later write.
                pConfData.UpdatePA1Data(ref pDataManager);
                pConfData.UpdatePA2Data(ref pDataManager);
                pConfData.UpdatePA4Data(ref pDataManager);
                pConfData.UpdatePA5Data(ref pDataManager);
                pConfData.UpdateFuehlerData(ref pDataManager);

                // The next item supplies the user level that UpdateTreeItems sees.
                pConfData.m_iUserLevel = pDataManager.ExtractInt();

                pConfData.UpdateTreeItems(ref pDataManager);
            }
            catch (Exception except)
            {
                // An exception ends the update at the failing step; writes already made to the
                // item list stay in place.
                Trace.WriteLine(except.Message);
            }
            return true;
        }

        /// <summary>
        /// Handler that UpdateAfterUpload_200 registers on the database's languageChangedEvent; it
        /// reloads the language file each time the language changes.
        /// </summary>
        [Obsolete]
        static public void languageChangedEventHandler(Object sender, EventArgs e)
        {
            // The sender must be the database; its ModuleDirectory value and its current language
            // select the file, and any other sender makes the cast throw.
            IBaseDatabase pDatabase = (IBaseDatabase)sender;

            CMain.setLanguageFile(pDatabase.getAdditionalValue("ModuleDirectory").ToString(), pDatabase.language);
        }


        /// <summary>
        /// Stores the complete controller image in parameter 9999 as a compressed string: the image
        /// is built from the items, interlocks are computed, limited attributes are written back to
        /// the items, and the image bytes are compressed together with a header.
        /// UpdateAfterUpload_200 calls it at the end of most actions, and its LoadFile path reads
        /// parameter 9999 back when a file holds only that id.
        /// </summary>
        static public void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // Abbild aus den markierten Parametern erzeugen
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
            // Ausrechnen der Verriegelungsmatrix
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
            // Attribute in den markierten Parametern limitieren
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);

            AppDatenaustausch.CompleteAbbildHeader header = new AppDatenaustausch.CompleteAbbildHeader();

            // The type is constant; only firmware version and board id come from the parameter
            // table, while hardware version and the high serial word stay 0.
            header.type = 5573;
            // The cast to ushort keeps only the low 16 bits of the parameter value.
            header.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue; // Version
            header.hwVersion = 0;
            header.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue; // Board ID
            header.serialHi = 0;
            a_data[0].database.currentParameterTable.parameters[9999].Value =
              AppDatenaustausch.GetCompressedStringForAbbild(tempAbbild.aDatentraegerabbild, header);
        }
        /// <summary>
        /// Main hook after an upload or a load: depending on the operating mode action it builds or
        /// reads a controller image, optionally converts it to the module's version, recalculates
        /// interlocks and writes the results into the items, then stores the full image in
        /// parameter 9999. It remembers whether the application was marked modified before it ran
        /// and clears the mark afterwards if only this run set it. Exceptions are rethrown, which
        /// skips that clearing step.
        /// </summary>
        [Obsolete]
        static public CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Read before any change, so a modified mark caused by this method can be told apart
            // from one the user already had.
            bool bKernelMangerFlagWasSet = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified();
            // The folder for loaded binary files is created on demand; Directory.CreateDirectory
            // also creates missing parent folders.
            if (!System.IO.Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                System.IO.Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            // Lazy load of the SPP table, which every RENVOTIXAnbindung call below receives.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            }

            try
            {
                Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                // The action from the operating mode selects exactly one of the branches below.
                IOperatingMode temp2 = (a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode);
                int nUserLevel = temp2.getUserLevel();
                TTV4Action action = temp2.getAction();
                Trace.WriteLine(string.Format("ccccc {0}", action.ToString()));


                bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

                // A new project starts from a cold-start image that is saved for reuse, and the
                // saved conversions are dropped.
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    // With null, the next AbbilderVergleichen creates an empty dictionary instead
                    // of clearing an old one.
                    m_dKonvertierungen = null;

                    RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_230.RENVOTIXReglerKaltstart(ref tempAbbild);

                    // weiterverwendbaren Kaltstart im KT Verzeichnis speichern
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(tempAbbild.aDatentraegerabbild);
                }

                // On Start the file-load event and the parameter read and write events of the
                // remote control are wired to their handlers.
                if (action == TTV4Action.Start) // 1)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // Die Wichtigkeit besteht darin, das man das Directory Element und weitere finden will.
                    // Wenn keines da ist, hindert man den Nutzer aber daran das File zu laden z.B. weil er den Anhang lädt!
                    try
                    {
                        // The empty if only probes a_data[0]; an empty list throws here and the
                        // method returns true at once, skipping parameter 9999 and the handling of
                        // the modified mark.
                        if (a_data[0].communicationItem == null) { }
                    }
                    catch (Exception)
                    {
                        return true;
                    }

                    // Offline, a cold-start image is imported into the items instead of loading a
                    // file, and the shadow plant parameter 9 is derived from parameters 2, 8, 6
                    // and 5.
                    if (false == bOnlineMode)
                    {
                        // Statt eines aufwendigen Fileloadladen wir einen Kaltstart und uebertragen die geladenen Daten!
                        RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_230.RENVOTIXReglerKaltstart(ref tempAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                        IBaseParameter temp = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                        int segmentMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2].intValue;
                        int feldMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue;
                        int kaskadenMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue;
                        int antriebMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5].intValue;
                        Utility.SetShadowAnlage(temp, segmentMonitor, feldMonitor, kaskadenMonitor, antriebMonitor);
                    }
                }
                else if ((action == TTV4Action.Read || // 2)
                          action == TTV4Action.All) // 4)
                         && CMain.m_readWholeDeviceCommand)
                {
                    // The command flag is consumed first, so only the first Read or All upload
                    // after it was set goes through this branch.
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                    // Den Speicherinhalt vom Speichermodul auslesen 
                    SpeicherabbildRegler stSpeicher = DatenabbildVonDateiAuslesen();

                    // Version 1.3.1 hat keine FB47/48 Programmierung, dann den Editor immer auslesen
                    if (stSpeicher.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                    {
                        // A stale or missing file leaves anSpeicherabbild null; the version is
                        // then not set here and the status check below handles it.
                        stSpeicher.anSpeicherabbild[1578] = 131;
                    }

                    // tempAbbild now holds the same byte array as stSpeicher, so the copies below
                    // change that array.
                    tempAbbild.aDatentraegerabbild = stSpeicher.anSpeicherabbild;

                    // Any other status (file too old, missing, or not deserializable) takes the
                    // else branch below with an empty image.
                    if (stSpeicher.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild tempAbbildKonvertiert = new RENVOTIXAnbindung.Reglerabbild(1);

                        // Wenn keine Direktverbindung benutzt wird, dann Abbild vom Editor auslesen
                        if (stSpeicher.nAbbildTyp != TypDatenabbild.Direktverbindung)
                        {
                            // For memory-module images the editor's cold-start image supplies what
                            // the module does not hold, while the device keeps the offsets listed
                            // below.
                            RENVOTIXAnbindung.Reglerabbild tempAbbildEditor = new RENVOTIXAnbindung.Reglerabbild(1);
                            // Den Editorinhalt bekommen
                            RENVOTIX_230.RENVOTIXReglerKaltstart(ref tempAbbildEditor);

                            // Alle FBs und Parameter vom Editor holen
                            List<int> lisUnveraendert = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                            // Covers offsets 512 to 749; listed offsets keep the device byte and
                            // every other offset in the range takes the editor byte, e.g. 516
                            // comes from the editor and 517 from the device.
                            for (int liUnveraendert = 0; liUnveraendert < 238; liUnveraendert++)
                            {
                                int iOffset = 512;
                                if (!lisUnveraendert.Contains(liUnveraendert + iOffset))
                                {
                                    tempAbbild.aDatentraegerabbild[liUnveraendert + iOffset] = tempAbbildEditor.aDatentraegerabbild[liUnveraendert + iOffset];
                                }
                            }

                            // Bei Speichermodul auch noch Anlagenparameter
                            if (stSpeicher.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // Small memory modules also take 0x98 bytes from offset 0x800 from
                                // the editor; that range ends at 0x898, where the following copy
                                // starts.
                                Buffer.BlockCopy(tempAbbildEditor.aDatentraegerabbild, 0x800, tempAbbild.aDatentraegerabbild, 0x800, 0x98);
                            }
                            // Anlagenspezifische Parameter und FBs auch übernehmen
                            Buffer.BlockCopy(tempAbbildEditor.aDatentraegerabbild, 0x898, tempAbbild.aDatentraegerabbild, 0x898, 0x788);

                            // Zwischengesicherte Parameter im TroFile mit auslesen und die eigentlich im Regler gespeicherten Werte ueberschreiben
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                        }

                        // The converted image starts from the same array reference; the comparison
                        // that follows decides whether the conversion prompt is needed.
                        tempAbbildKonvertiert.aDatentraegerabbild = tempAbbild.aDatentraegerabbild;
                        RENVOTIX_230.RENVOTIXVersionskonvertierung(ref tempAbbildKonvertiert);
                        // Differences inside the ranges AbbilderVergleichen skips do not count;
                        // that call has rewritten and saved m_dKonvertierungen in any case.
                        if (!AbbilderVergleichen(tempAbbild.aDatentraegerabbild, tempAbbildKonvertiert.aDatentraegerabbild))
                        {
                            ITreeItem tiFirmwareVersion = a_data[0].database.currentParameterTable.parameters[2];
                            string strModulversion = CMain.GetVersionString(Int32.Parse(tiFirmwareVersion.defaultValue));
                            string strCaption = "";
                            string strMessageRevision = "";
                            string strMessageName = "";
                            string strDeviceVersion = "";
                            // Fehlermeldung erstellen.

                            CWPFLanguageResourceManager oTranslate = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strCaption = oTranslate.getString("strVersionConversionCompatible");
                            strMessageRevision = oTranslate.getString("strVersionConversionCompatibleDesc");
                            strMessageName = oTranslate.getString("strVersionConvertButton");
                            strDeviceVersion = oTranslate.getString("strCancelButton");

                            // Offset 1578 holds the device version as a 16-bit value read with
                            // BitConverter, the same place that was set to 131 above for devices
                            // below 132.
                            String strDeviceVersionMessage = CMain.GetVersionString(BitConverter.ToUInt16(tempAbbild.aDatentraegerabbild, 1578));
                            bool bConvert = false;

                            // Conversion is offered only when CMain.SameDecade says device and
                            // module version differ in decade; within one decade bConvert stays
                            // false and the image is used unconverted.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(tempAbbild.aDatentraegerabbild, 1578), Int32.Parse(tiFirmwareVersion.defaultValue)))
                            {
                                bConvert = true;
                                // Only the first button keeps bConvert true; the second button or
                                // closing the box keeps the image as read.
                                if (CMessageBox.Show(strCaption, strMessageRevision.Replace("$DEVICEVERSION$", strDeviceVersionMessage).Replace("$MODULVERSION$", strModulversion), a_applicationInfo.applicationTitle, new string[] { strMessageName, strDeviceVersion }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                    bConvert = false;
                            }

                            if (bConvert)
                            {
                                tempAbbild.aDatentraegerabbild = tempAbbildKonvertiert.aDatentraegerabbild;

                                // After converting, interlocks are computed and imported here, and
                                // m_bVerriegelungenBerechnen is cleared so the general
                                // recalculation below does not run again on this upload.
                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                                // Attribute in den markierten Parametern limitieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Without a usable file image, an empty image replaces it, the message is
                        // shown and online conversion is turned off.
                        tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                        // Fehlermeldung erstellen.

                        CWPFLanguageResourceManager oTranslate = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strConversionButton = "";
                        string strDeviceVersion = oTranslate.getString("strVersionConvertButton");

                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strConversionButton);

                        CMessageBox.Show(strConversionButton, strDeviceVersion, MessageBoxButtons.OK);
                        // Shared with PreReadDirectoryOnline, which applies conversions only while
                        // this is true.
                        m_bConversionOnline = false;
                    }

                    // Either everything is recomputed from the items or, when the conversion above
                    // already did so, the step is skipped once and the flag re-armed.
                    if (m_bVerriegelungenBerechnen)
                    {
                        // Alle FBs und Parameter vom Abbild beziehen z.B. wenn ein Edit-Element im Editor neu gesetzt wurde
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
                        // Ausrechnen der Verriegelungsmatrix
                        RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                        // Attribute in den markierten Parametern limitieren
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Parameters whose flags have bit 0x1 set are reset to their defaults after
                    // each read path.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // For these six communication items a read value of "0" is
                                // replaced by "2"; other values, and items whose access throws,
                                // stay as they are.
                                if (item.communicationItem == "178" || item.communicationItem == "181" || item.communicationItem == "184" ||
                                    item.communicationItem == "361" || item.communicationItem == "364" || item.communicationItem == "367")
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
                else if (action == TTV4Action.LoadFile)
                {
                    // LoadFile arrives twice: the first call only prepares the indicator item and
                    // arms the second phase, the second call processes the loaded file.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem titem in a_data)
                        {
                            if (titem.name == "NEUEVERSION432INDIKATOR")
                            {
                                // The second call compares this item with 10 to decide whether the
                                // file is handled in the 422 format.
                                titem.Value = "10";
                                break;
                            }
                        }

                        m_bEventVorLadenAbgeschlossen = true;
                        // Recalculation is off between the two calls; the second call sets it true
                        // again before choosing a path.
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        // The processed file supplies the list of loaded ids; an empty list makes
                        // the index access below throw.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile aLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();

                        List<string> aliLoadedParameters = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(aLoadedFile);

                        // A file holding only parameter 9999 is restored directly from the
                        // compressed image in that parameter rather than from single items.
                        if (aliLoadedParameters[0] == "9999" && aliLoadedParameters.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                byte[] aAbbildVomGeraet = AppDatenaustausch.GetAbbildFromCompressedString(
                                        a_data[0].database.currentParameterTable.parameters[9999].Value);

                                RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                                // The decoded bytes are copied from offset 0; an array longer than
                                // the image array makes BlockCopy throw.
                                Buffer.BlockCopy(aAbbildVomGeraet, 0, tempAbbild.aDatentraegerabbild, 0, aAbbildVomGeraet.Length);

                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                                // Attribute in den markierten Parametern limitieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;

                                // Merke die Anlagennummer im Mirror Parameter, die andern FBs koennen sich so das Abbild des Reglers anzeigen lassen
                                IBaseParameter temp = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                                int segmentMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2].intValue;
                                int feldMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue;
                                int kaskadenMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue;
                                int antriebMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5].intValue;
                                Utility.SetShadowAnlage(temp, segmentMonitor, feldMonitor, kaskadenMonitor, antriebMonitor);
                            }
                        }
                        else
                        {
                            foreach (ITreeItem titem in a_data)
                            {
                                if (titem.name == "NEUEVERSION432INDIKATOR")
                                {
                                    // A value still at 10 marks the 422 format; the indicator goes
                                    // back to its default either way.
                                    if (titem.Value == "10") m_bGeladeneDateiFormat422 = true;
                                    titem.Value = titem.defaultValue;
                                    break;
                                }
                            }


                            if (m_bGeladeneDateiFormat422)
                            {
                                List<string> aliGeladenIDs = new List<string>();
                                int nTemp = 0;
                                int nTempState = 0;

                                // Row 0 of the loaded items is a header; the positions of its
                                // StateEx and Item columns are looked up so later rows can be read
                                // by column, and a missing column leaves its index at 0.
                                for (int nTempList = 0; nTempList < aLoadedFile.lilisParameterItems[0].Count; nTempList++)
                                {
                                    if (aLoadedFile.lilisParameterItems[0][nTempList] == "StateEx")
                                        nTempState = nTempList;
                                    else if (aLoadedFile.lilisParameterItems[0][nTempList] == "Item")
                                        nTemp = nTempList;
                                }

                                // Collects the ids of rows whose StateEx is "edit"; the header row
                                // is not collected since its StateEx column holds "StateEx".
                                foreach (List<string> lisTempList in aLoadedFile.lilisParameterItems)
                                {
                                    if (lisTempList[nTempState] == "edit")
                                    {
                                        aliGeladenIDs.Add(lisTempList[nTemp]);
                                    }
                                }

                                RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // Both old-format tables come from constant file names in the
                                // module directory.
                                Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> dbOldSPPTabelle = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\OldKTSPP422.xml");
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> aEntryList = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\Old422.xml");
                                List<string> aliWriteString = new List<string>();
                                Dictionary<string, List<int>> dicIds = new Dictionary<string, List<int>>();
                                // Groups old entries by communication items that contain '&', with
                                // the '&' removed, e.g. entries 3 and 8 both holding "&250" give
                                // "250" → [3, 8]; entries without '&' are not grouped.
                                for (int nTempList = 0; nTempList < aEntryList.Count; nTempList++)
                                {
                                    if (aEntryList[nTempList].communicationItem.Contains('&'))
                                    {
                                        string communicationItem = aEntryList[nTempList].communicationItem.Replace("&", "");
                                        if (!aliWriteString.Contains(communicationItem))
                                        {
                                            List<int> entryList = new List<int>();
                                            entryList.Add(nTempList);
                                            aliWriteString.Add(communicationItem);
                                            dicIds.Add(communicationItem, entryList);
                                        }
                                        else
                                        {
                                            dicIds[communicationItem].Add(nTempList);
                                        }
                                    }

                                }

                                // Things like FB Verriegelungen would be messed up
                                // if addressed with the same flag-keyword.
                                foreach (KeyValuePair<string, List<int>> kvPair in dicIds)
                                {
                                    // Keys in either of RENVOTIXAnbindung's two flag lists are
                                    // left untouched here.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(kvPair.Key) &&
                                        !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(kvPair.Key))
                                    {
                                        // If any member of the group was loaded as edited, the
                                        // group's target parameter keeps its value.
                                        bool hasLoadedUserData = false;
                                        for (int nTempList = 0; nTempList < kvPair.Value.Count; nTempList++)
                                        {
                                            if (aliGeladenIDs.Contains(aEntryList[kvPair.Value[nTempList]].Id))
                                            {
                                                hasLoadedUserData = true;
                                                break;
                                            }
                                        }

                                        if (!hasLoadedUserData)
                                        {
                                            // Compares neighbours pairwise; with a single member
                                            // the loop does not run and the group counts as equal.
                                            bool allValuesEqual = true;
                                            // Check if all values of written flag are indentical
                                            for (int nTempList = 0; nTempList < kvPair.Value.Count - 1; nTempList++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[Int32.Parse(aEntryList[kvPair.Value[nTempList]].Id)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[Int32.Parse(aEntryList[kvPair.Value[nTempList + 1]].Id)].Value)
                                                {
                                                    allValuesEqual = false;
                                                    break;
                                                }
                                            }

                                            if (allValuesEqual)
                                            {
                                                // When all members agree, the parameter whose id is
                                                // the key takes their common value, e.g. members 100
                                                // and 101 both at "3" set parameter 250 to "3"; the
                                                // key must parse as an integer and exist in the
                                                // table, or the update ends with an exception.
                                                if (a_data[0].database.currentParameterTable.parameters[Int32.Parse(kvPair.Key)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[Int32.Parse(aEntryList[kvPair.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[Int32.Parse(kvPair.Key)].Value =
                                                    a_data[0].database.currentParameterTable.parameters[Int32.Parse(aEntryList[kvPair.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The image is built from the old tables using only the ids loaded
                                // as edited, then run through the interlocks and imported with the
                                // current SPP table.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, aEntryList, aliGeladenIDs, tempAbbild, dbOldSPPTabelle);

                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                                // Attribute in den markierten Parametern limitieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // Runs for normal file loads and is skipped when one of the paths above
                        // already computed interlocks.
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Alle Parameter neu berechnen
                            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
                            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);

                            // When the file lacked parameter 8, TroFile item 6 is split into
                            // bytes: low byte to parameter 6, high byte to parameter 8, e.g.
                            // 0x0203 gives 3 and 2; parameter 9 is post-read afterwards.
                            if (!aliLoadedParameters.Contains("8"))
                            {
                                // The TroFile comes from the AppDomain data slot; Convert.ToUInt16
                                // throws for text that is not a number from 0 to 65535.
                                ushort temp = Convert.ToUInt16((AppDomain.CurrentDomain.GetData("TroFile") as CTroFile).parameterData.getByTroItem("6").Value);
                                ushort low = (ushort)(temp & 0x00FF);
                                ushort high = (ushort)((temp & 0xFF00) >> 8);
                                ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6]).intValue = (int)low;
                                ((ITreeItem)((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8]).intValue = (int)high;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                            }

                            // Parameter 4 becomes 1 when the value in parameter 2 is 304 or more
                            // and 0 below, the rule PostReadVersion applies after a read.
                            IBaseParameter shadowAnlage = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                            int segmentMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2].intValue;
                            int feldMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue;
                            int kaskadenMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue;
                            int antriebMonitor = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5].intValue;
                            (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[4].intValue = segmentMonitor >= 304 ? 1 : 0;
                            Utility.SetShadowAnlage(shadowAnlage, segmentMonitor, feldMonitor, kaskadenMonitor, antriebMonitor);

                            IBaseParameter CcuKommSchnittstelle = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5];
                            IBaseParameter MmKommSchnittstelle = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6];

                            // Parameters 5 and 6 are made equal: parameter 6 wins when 8 was not
                            // in the file or parameter 5 holds 0 or 65535, otherwise parameter 5
                            // is copied into 6.
                            if (aliLoadedParameters.Contains("8") == false || CcuKommSchnittstelle.Value == "0" || CcuKommSchnittstelle.Value == "65535")
                            {
                                CcuKommSchnittstelle.Value = MmKommSchnittstelle.Value;
                            }
                            else
                            {
                                MmKommSchnittstelle.Value = CcuKommSchnittstelle.Value;
                            }
                        }

                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else if (action == TTV4Action.ImportExport)
                {
                    // Import and export only reset flagged parameters and return at once, so
                    // parameter 9999 and the modified mark stay untouched.
                    SanityCheckGeraetAusgelesen(a_data);
                    return true;
                }
                else
                {
                    // Any other action recomputes only offline and only while the flag is set; if
                    // an edit handler cleared it, this call just re-arms it.
                    if (!bOnlineMode)
                    {
                        // Alle Parameter neu berechnen
                        // und nur beim ersten Mal in den Offline-Modus wechseln
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
                            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Each path that reaches this point refreshes parameter 9999 from the current
                // items.
                ErzeugeKomplettesAbbildFuerID9999(a_data);
                // The language setup runs whenever Globals.g_strLangCode is empty at this point.
                if (Globals.g_strLangCode == string.Empty)
                {
                    // Store TV4 g_applicationInfo
                    Globals.g_applicationInfo = a_applicationInfo;

                    // Sprachdatei laden und im gloabalen Resource-Manager bekanntmachen
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        // A failed subscription is shown with its stack trace and does not stop
                        // the update.
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                    }
                    catch (Exception e)
                    { System.Windows.MessageBox.Show(e.Message + ":\r\n" + e.StackTrace); }
                }
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception pTemp)
            {
                // Rethrowing skips the step below, so the modified mark stays as it is.
                throw pTemp;
            }

            // If the kernel manager flag was not set before this operation and it is now, then clear it again
            if (!bKernelMangerFlagWasSet && (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified())
            {
                (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).clearModified();
            }

            return true;
        }

        /// <summary>
        /// Resets each parameter whose flags have bit 0x1 set to its default value; other items are
        /// left alone.
        /// </summary>
        static public void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem item in a_data)
            {
                if ((item is IBaseParameter) && ((((int)item.parameterFlags) & 0x1) == 0x1))
                {
                    item.Value = item.defaultValue;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation of a download and, on Yes, rearranges the item list the way the
        /// device expects it: FB info bytes of eight COs and of CO9 are written as hex strings,
        /// nine values are moved depending on WWmitMischer, flow-rate limits are gathered into
        /// their slots, three number strings are normalised and one value is cut to its low byte.
        /// Any answer other than Yes returns false before anything is written.
        /// </summary>
        [Obsolete]
        static public CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string caption = ""; Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref caption);

            // The default button is the second one, No.
            ProviderMessageBoxResultEx ans = StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(caption, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2);
            if (ans != ProviderMessageBoxResultEx.Yes)
            {
                return false;
            }
            bool bCo4Active = true;
            int i;
            float[] tempfloat = new float[128];

            CDataManager pDataManager = new CDataManager(a_data);
            CObject5573_1_210 pConfData = new CObject5573_1_210();
            pConfData.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pConfData.ExtractCommonData(ref pDataManager);
            pConfData.setup_co_daten();

            // Eight rows of three bytes, one row per CO in the order of coIndizes;
            // PostEditFBArray_210 reads such a hex string back in the same CO order, so both
            // orders must stay aligned.
            byte[][] ziCoInfo = Utility.CreateJaggedArray<byte[][]>(8, 3);
            int[] coIndizes = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(pConfData.conf.info[coIndizes[i]], ziCoInfo[i], 3);
            }

            caption = string.Empty;
            // Writes the 24 bytes as 48 upper-case hex digits row by row, e.g. row 0 holding 1, 2
            // and 255 starts the string with 0102FF.
            for (i = 0; i < 8 * 3; i++)
            {
                string woTemp = string.Empty;
                woTemp = string.Format("{0:X2}", ziCoInfo[i / 3][i % 3]);
                caption += woTemp;
            }

            // Steps back three items from where ExtractCommonData stopped before writing the hex
            // strings.
            pDataManager.MoveIterator(-(3));
            pDataManager.AddString(caption, 2, 0);

            // Einbinden der geänderten Fremdkommunikation
            caption = string.Empty;
            // Row 0 is reused for CO9, and only its three bytes are formatted into a six-digit hex
            // string.
            Array.Copy(pConfData.conf.info[CGlobals.CO9], ziCoInfo[0], 3);
            for (i = 0; i < 3; i++)
            {
                string woTemp = string.Empty;
                woTemp = string.Format("{0:X2}", ziCoInfo[i / 3][i % 3]);
                caption += woTemp;
            }

            pDataManager.AddString(caption, 2, 0);
            pDataManager.MoveIterator(1);
            // After skipping one item, the value 1 is written to the next.
            pDataManager.AddString(1, 2, 0);

            // WWmitMischer selects the source of the nine values: 18 items ahead when it holds, 9
            // otherwise.
            bCo4Active = pConfData.WWmitMischer();

            Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());
            int iOffset = 0;
            if (bCo4Active)
            {
                pDataManager.MoveIterator(18);
                iOffset = 18; // Offset at the end
            }
            else
            {
                pDataManager.MoveIterator(9);
                iOffset = 9; // Offset at the end
            }

            // After reading nine values the iterator is iOffset + 9 past the start, so stepping
            // back that far returns to the start.
            for (i = 0; i < 9; i++)
            {
                tempfloat[i] = (float)pDataManager.ExtractFloat();
            }
            // The nine values are written over the first nine items, e.g. with offset 18 items 18
            // to 26 are copied onto items 0 to 8.
            pDataManager.MoveIterator(-iOffset - 9);
            for (i = 0; i < 9; i++)
            {
                pDataManager.AddString(tempfloat[i], 2, 0);
            }
            // The flow-rate group starts 18 items further; counting slots from there, CO5 FB10
            // uses slots 0-3, CO5 FB11 4-7, CO5 FB13 8-11, CO6 FB11 12-15 and CO6 FB12 16-19, and
            // each branch returns to slot 0.
            pDataManager.MoveIterator(18);
            bool bCO5FB10 = pConfData.GetInfo(CGlobals.CO5, 10);
            bool bCO5FB11 = pConfData.GetInfo(CGlobals.CO5, 11);
            bool bCO5FB13 = pConfData.GetInfo(CGlobals.CO5, 13);
            bool bCO6FB11 = pConfData.GetInfo(CGlobals.CO6, 11);
            bool bCO6FB12 = pConfData.GetInfo(CGlobals.CO6, 12);

            // Power values come from CO5 FB10 or else CO6 FB12, four slots each.
            if (bCO5FB10)
            {
                for (i = 0; i < 4; i++)
                {
                    tempfloat[i] = (float)pDataManager.ExtractFloat();
                }
                pDataManager.MoveIterator(-4);
            }
            else if (bCO6FB12)
            {
                pDataManager.MoveIterator(16);
                for (i = 0; i < 4; i++)
                {
                    tempfloat[i] = (float)pDataManager.ExtractFloat();
                }
                pDataManager.MoveIterator(-20);
            }

            if (bCO5FB11)
            {
                pDataManager.MoveIterator(4);
                for (i = 0; i < 4; i++)
                {
                    tempfloat[i + 4] = (float)pDataManager.ExtractFloat();
                }
                pDataManager.MoveIterator(-8);
                // With CO5 FB13 also active, its slots 8-11 replace the four values taken for FB10
                // or FB12.
                if (bCO5FB13)
                {
                    pDataManager.MoveIterator(8);
                    for (i = 0; i < 4; i++)
                    {
                        tempfloat[i] = (float)pDataManager.ExtractFloat();
                    }
                    pDataManager.MoveIterator(-12);
                }
            }
            else if (bCO6FB11)
            {
                pDataManager.MoveIterator(12);
                for (i = 0; i < 4; i++)
                {
                    tempfloat[i + 4] = (float)pDataManager.ExtractFloat();
                }
                pDataManager.MoveIterator(-16);
            }

            // The gathered values go to slots 20-23 and 24-27, the same eight slots
            // PostEditFlowRate_200 reads and spreads back into the FB slots.
            if (bCO5FB10 || bCO6FB12 || bCO5FB13)
            {
                // First insert the leistungs flow rate to keep the correct order inside the device
                pDataManager.MoveIterator(20);
                for (i = 0; i < 4; i++)
                {
                    pDataManager.AddString(tempfloat[i], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, tempfloat[i]));
                }
                pDataManager.MoveIterator(-24);
            }
            if (bCO5FB11 || bCO6FB11)
            {
                //Then insert the WW durchflusslimit
                pDataManager.MoveIterator(24);
                for (i = 0; i < 4; i++)
                {
                    pDataManager.AddString(tempfloat[i + 4], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, tempfloat[i + 4]));
                }
                pDataManager.MoveIterator(-28);
            }

            // Three number strings after the group are upper-cased and each P turned into a comma,
            // e.g. "12p5" becomes "12,5", and each is written back in place.
            pDataManager.MoveIterator(28);
            for (i = 0; i < 3; i++)
            {
                caption = pDataManager.ExtractString();

                caption = caption.ToUpper();
                caption = caption.Replace('P', ',');
                pDataManager.MoveIterator(-1);
                pDataManager.AddString(caption, 2, 0);
                Trace.WriteLine(string.Format("PostEditNumber  {0}", caption));
            }
            // The first of the last two values is cut to its low byte and written back in place,
            // e.g. 0x1234 becomes 0x34 (52); the second is read only to step past it.
            int rEA_31 = pDataManager.ExtractInt();
            int rEA_32 = pDataManager.ExtractInt();

            int sWriteString = (byte)rEA_31;
            pDataManager.MoveIterator(-2);
            pDataManager.AddString(sWriteString, 2, 0);

            return true;
        }
        /// <summary>
        /// Keeps nine values in two places of the list consistent in both directions: an online
        /// edit copies them from the stored block onto the first nine items, an offline edit copies
        /// the first nine items into the stored block, whose offset depends on WWmitMischer.
        /// </summary>
        static public CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCo4Active = true;
            int i;
            float[] tempfloat = new float[9];

            CDataManager pDataManager = new CDataManager(a_data);
            CObject5573_1_210 pConfData = new CObject5573_1_210();
            pConfData.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pConfData.ExtractCommonData(ref pDataManager);
            pConfData.setup_co_daten();
            pConfData.GetInfo(CGlobals.CO9, CGlobals.F08);

            // die Werte, welche dieser Parameter mit bezieht, müssen gepeichert werden weil beim Offline Edit keine Reihenfolge besteht
            bCo4Active = pConfData.WWmitMischer();

            bool bModeOnline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            // The first item after the common data says whether the edit happened online; any
            // non-zero value means online.
            bool bEditOnline = pDataManager.ExtractInt() != 0;

            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());
            int iOffset = 0;
            // Online: nine items 18 (or 9) ahead are read and written over the first nine, e.g.
            // items 18-26 onto 0-8.
            if (bEditOnline)
            {
                if (bCo4Active)
                {
                    pDataManager.MoveIterator(18);
                    iOffset = 18; // Offset at the end
                }
                else
                {
                    pDataManager.MoveIterator(9);
                    iOffset = 9; // Offset at the end
                }

                for (i = 0; i < 9; i++)
                {
                    tempfloat[i] = (float)pDataManager.ExtractFloat();
                }
                pDataManager.MoveIterator(-iOffset - 9);
                for (i = 0; i < 9; i++)
                {
                    pDataManager.AddString(tempfloat[i], 2, 0);
                }
            }
            else
            {
                // Offline: the first nine items are read and, after skipping 9 more when
                // WWmitMischer holds, written back, so items 0-8 land on 18-26, or on 9-17 without
                // the skip.
                for (i = 0; i < 9; i++)
                {
                    tempfloat[i] = (float)pDataManager.ExtractFloat();
                }
                if (bCo4Active)
                {
                    pDataManager.MoveIterator(9);
                }
                else
                {
                    pDataManager.MoveIterator(0);
                }
                for (i = 0; i < 9; i++)
                {
                    pDataManager.AddString(tempfloat[i], 2, 0);
                }
            }

            return true;
        }
        /// <summary>
        /// Replaces the version text shown after a version read: values below 300 are shown as the
        /// plain number, e.g. 250 becomes "250", higher values keep the text read from the device.
        /// During a Read action parameter 4 also becomes 1 for versions of 304 or more and 0
        /// otherwise.
        /// </summary>
        [Obsolete]
        static public CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);

            int ioVersion = pDataManager.ExtractInt();

            String sVersion = pDataManager.ExtractString();

            TTV4Action action = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            // Only modify this setting when called via KernelController
            Trace.WriteLine("PostReadVersion: action " + action.ToString());
            IBaseParameter temp = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[4];
            if (action == TTV4Action.Read)
            {
                temp.intValue = ioVersion >= 304 ? 1 : 0;
            }

            if (ioVersion < 300)
            {
                sVersion = ioVersion.ToString();
            }

            // Three more items are read only to step past them; after the reset the text goes to
            // the second item.
            pDataManager.ExtractInt(); pDataManager.ExtractInt(); pDataManager.ExtractInt();
            pDataManager.InitIterator();
            pDataManager.MoveIterator(1);
            pDataManager.AddString(sVersion, 2, 0);

            return true;
        }

        /// <summary>
        /// Applies a hex string of FB bits to CO9 only, then rewrites the FB flags of CO1, CO2,
        /// CO4, CO5, CO6, CO7 and CO9 into the list from its start, each with EnableLock set when
        /// GetState is false for that FB. The conf data is written only in online mode, taken from
        /// the remote control rather than from the item list.
        /// </summary>
        static public CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] ziCoFBArray = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] sdummy = new char[3];

            CDataManager pDataManager = new CDataManager(a_data);
            CObject5573_1_210 pConfData = new CObject5573_1_210();
            pConfData.ExtractCommonData(ref pDataManager);

            // Required at Filter extension
            pDataManager.InitIterator();
            // The FB hex string and the edit-mode flag sit at item index 334.
            pDataManager.MoveIterator(334);

            string sWriteString = pDataManager.ExtractString();
            bool bEditOnline = pDataManager.ExtractInt() != 0;

            // The list's flag is read only to step past it; the remote control's online mode
            // decides.
            bEditOnline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", sWriteString));

            // cleanup PostEditFB CO info data
            int il = ziCoFBArray.Length;
            int jl = ziCoFBArray[0].Length;
            // Clears the 5 x 3 array so bytes missing from the string stay 0.
            Utility.FillArray2<byte>(ziCoFBArray, 0, 5, 3);

            // Calculate bit field with new FB activations entries
            int i_length = sWriteString.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", i_length));
            // Each pair of hex digits is byte i, stored at row i / 3, column i % 3, e.g.
            // "0A0B0C0D" fills row 0 with 0A 0B 0C and row 1 with 0D; more than 15 bytes exceed
            // the array and throw, and non-hex pairs make Convert.ToByte throw.
            for (i = 0; i < i_length; i++)
            {
                string sUpdatedByte = sWriteString.Substring(i * 2, 2);
                ziCoFBArray[i / 3][i % 3] = Convert.ToByte(sUpdatedByte, 16);
            }
            // Copy the FB Array into the CO9  Datastructure
            Array.Copy(ziCoFBArray[0], pConfData.conf.info[CGlobals.CO9], 3);
            pConfData.setup_co_daten();
            pDataManager.InitIterator();
            // The CO order and each FB range decide which list item receives which flag, so the
            // list must supply exactly these items in this order.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO1, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)           // takes the 18 entry and calulates the feedback FB18
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO2, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO4, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO5, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO6, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, pConfData.GetInfoInt(CGlobals.CO7, i)));
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO7, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, pConfData.GetInfoInt(CGlobals.CO9, i)));
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO9, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            // Five items are skipped before the sensor data is written.
            pDataManager.MoveIterator(5);
            pConfData.UpdateFuehlerData(ref pDataManager);

            if (bEditOnline)
                pConfData.UpdateConfData(ref pDataManager);

            return true;
        }

        /// <summary>
        /// Same rewrite as PostEditFBArrayEx_210, but the hex string carries three bytes for each
        /// of eight COs, copied in the order CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3, the order
        /// CheckBeforeDownload_190 writes them in; here the online flag comes from the item list.
        /// </summary>
        static public CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] ziCoFBArray = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] sdummy = new char[3];

            CDataManager pDataManager = new CDataManager(a_data);
            CObject5573_1_210 pConfData = new CObject5573_1_210();
            pConfData.ExtractCommonData(ref pDataManager);

            // Required at Filter extension
            pDataManager.InitIterator();
            pDataManager.MoveIterator(334);

            string sWriteString = pDataManager.ExtractString();

            // This flag from the list decides whether the conf data is written at the end.
            bool bEditOnline = pDataManager.ExtractInt() != 0;

            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", sWriteString));

            // cleanup PostEditFB CO info data
            int il = ziCoFBArray.Length;
            int jl = ziCoFBArray[0].Length;
            Utility.FillArray2<byte>(ziCoFBArray, 0, 8, 3);

            // Calculate bit field with new FB activations entries
            int i_length = sWriteString.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", i_length));
            for (i = 0; i < i_length; i++)
            {
                string sUpdatedByte = sWriteString.Substring(i * 2, 2);
                // Up to 24 bytes, i.e. 48 hex digits, fit; a longer string throws on the array
                // index.
                ziCoFBArray[i / 3][i % 3] = Convert.ToByte(sUpdatedByte, 16);
            }
            // Rows map to COs by position, so row 0 becomes CO1 and row 7 becomes CO3.
            int[] coIndizes = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(ziCoFBArray[i], pConfData.conf.info[coIndizes[i]], 3);
            }
            pConfData.setup_co_daten();
            pDataManager.InitIterator();
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO1, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)           // takes the 18 entry and calulates the feedback FB18
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO2, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO4, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO5, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO6, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, pConfData.GetInfoInt(CGlobals.CO7, i)));
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO7, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, pConfData.GetInfoInt(CGlobals.CO9, i)));
                pDataManager.EnableLock(!(pConfData.GetState(CGlobals.CO9, i)));
                pDataManager.AddString(pConfData.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            pDataManager.MoveIterator(5);
            pConfData.UpdateFuehlerData(ref pDataManager);

            if (bEditOnline)
                pConfData.UpdateConfData(ref pDataManager);

            return true;
        }
        /// <summary>
        /// Combines a selection index with the special-function flags and writes the result back
        /// over the flags item: index 0 clears bit 0x20, any other index is ORed in, e.g. flags
        /// 0x25 with index 0 give 0x05 and flags 0x05 with index 2 give 0x07. The result is also
        /// kept in CGlobals.g_intSonderFlags_200.
        /// </summary>
        static public CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);

            pDataManager.InitIterator();
            int index = pDataManager.ExtractInt();
            int flags = pDataManager.ExtractInt();

            if (index == 0)
            {
                // When bit 0x20 is already clear, ORing with index 0 leaves the flags as they are.
                flags = ((flags & 0x00000020) == 0) ? flags | index : flags & (~0x00000020);
            }
            else
            {
                flags |= index;
            }

            string s = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", index, flags);
            pDataManager.MoveIterator(-1);
            pDataManager.AddString(flags, 2, 0);
            CGlobals.g_intSonderFlags_200 = flags;
            return true;
        }
        /// <summary>
        /// Spreads single bits of one value into 0/1 items: faneu maps positions to bit numbers, so
        /// faneu[9], faneu[16] and faneu[10] are bits 8, 14 and 9. For 0x0300 the next items get 1,
        /// 0, 1, then after one skipped item 1 again for bit 8, then 0 and 0 for bits 12 and 13.
        /// </summary>
        static public CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Index 13 holds -1; none of the lookups below use index 13.
            int[] faneu = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            int iBeEntries = pDataManager.ExtractInt();
            string s1 = string.Format("{0:X2}", iBeEntries);

            pDataManager.AddString((iBeEntries & (1 << faneu[9])) != 0 ? 1 : 0, 2, 0);
            pDataManager.AddString((iBeEntries & (1 << faneu[16])) != 0 ? 1 : 0, 2, 0);
            pDataManager.AddString((iBeEntries & (1 << faneu[10])) != 0 ? 1 : 0, 2, 0);

            // Update now the sonderfunkion RT-Meldung
            pDataManager.MoveIterator(1);
            pDataManager.AddString((iBeEntries & (1 << faneu[9])) != 0 ? 1 : 0, 2, 0);

            // Update now the sonderfunkion RT-Meldung
            pDataManager.AddString((iBeEntries & 0x1000) != 0 ? 1 : 0, 2, 0);
            pDataManager.AddString((iBeEntries & 0x2000) != 0 ? 1 : 0, 2, 0);

            return true;
        }

        /// <summary>
        /// Shows a choice dialog for the selection item and, from version 200 on, maintains bit 0
        /// of CGlobals.g_intSonderFlags2_200 and one bit of a stored value through a second dialog.
        /// Items are read in this order: choice, one skipped item, text, bit number, stored value,
        /// limit and flags, followed by key/value pairs for the dialogs.
        /// </summary>
        static public CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string s = string.Format("{0}", pDataManager.GetCount());

            CComboEditDlg dlg = new CComboEditDlg();
            string sChoice = pDataManager.ExtractString();
            pDataManager.ExtractString();
            // The database's current version number selects the layout: below 200 the pairs start
            // four items later and only one dialog is shown.
            string cVer = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string sText = pDataManager.ExtractString();
            int ioOmitBit = pDataManager.ExtractInt();
            int ioSaveValue = pDataManager.ExtractInt();
            int ioBegrenzung = pDataManager.ExtractInt();

            s = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = pDataManager.ExtractInt();
            s = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int i1 = 0;

            if (Int32.Parse(cVer) < 200)
            {
                pDataManager.MoveIterator(4);
                i1 = 4;
                bool bFound = false;
                // i1 starts at 4 and drops by 2, so exactly two key/value pairs are read; a
                // repeated key is skipped by catching ArgumentException.
                for (; i1 != 0; i1 -= 2)
                {
                    string sItemKey = pDataManager.ExtractString();
                    string sItemValue = pDataManager.ExtractString();
                    try
                    {
                        dlg.m_dataMap.Add(sItemKey, sItemValue);
                        if (String.Compare(sItemValue, sChoice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (System.ArgumentException) { }
                }
                if (!bFound)
                {
                    int i = int.Parse(sChoice);
                }

                dlg.m_strChoice = string.Format("{0}", sChoice);
                dlg.m_strText = string.Format("{0}", sText);
                dlg.ShowDialog();
                if (dlg.DialogResult == true)
                {
                    sChoice = string.Format("{0}", dlg.m_strChoice);
                }
            }
            else
            {
                // Also two pairs, but a repeated key is shown in a message box instead of being
                // skipped silently.
                i1 = 4;
                bool bFound = false;
                for (; i1 != 0; i1 -= 2)
                {
                    string sItemKey = pDataManager.ExtractString();
                    string sItemValue = pDataManager.ExtractString();
                    try
                    {
                        dlg.m_dataMap.Add(sItemKey, sItemValue);
                        if (String.Compare(sItemValue, sChoice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (System.ArgumentException e)
                    {
                        System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                    }
                }
                dlg.m_strChoice = string.Format("{0}", sChoice);
                dlg.m_strText = string.Format("{0}", sText);
                dlg.ShowDialog();
                if (dlg.DialogResult == true)
                {
                    sChoice = string.Format("{0}", dlg.m_strChoice);
                    // A non-zero choice clears bit 0 of the flags; choice 0 sets it and opens a
                    // second dialog for bit ioOmitBit of the stored value, preselected with that
                    // bit's current state.
                    if (0 != Int32.Parse(sChoice))
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~0x01;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 0x01;
                        // Example: ioSaveValue 0x0008 with ioOmitBit 3 preselects "1".
                        string sUserChoice = string.Format("{0}", (ioSaveValue & 1 << ioOmitBit) != 0 ? 1 : 0);
                        s = string.Format("{0}  {1:X4}", sUserChoice, ioSaveValue);
                        i1 = 4;
                        bFound = false;
                        dlg = new CComboEditDlg();
                        dlg.m_dataMap.Clear();
                        for (; i1 != 0; i1 -= 2)
                        {
                            string sItemKey = pDataManager.ExtractString();
                            string sItemValue = pDataManager.ExtractString();
                            try
                            {
                                dlg.m_dataMap.Add(sItemKey, sItemValue);
                                if (String.Compare(sItemValue, sUserChoice) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (System.ArgumentException e) {
                                System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                            }
                        }

                        dlg.m_strChoice = string.Format("{0}", sUserChoice);
                        dlg.m_strText = string.Format("{0}", sText);
                        dlg.ShowDialog();
                        if (dlg.DialogResult == true)
                        {
                            sUserChoice = string.Format("{0}", dlg.m_strChoice);
                            s = string.Format("user choice={0}", sUserChoice);

                            // The chosen 0 or 1 clears or sets that bit, and the stored value goes
                            // back to item 4, where it was read from.
                            ioSaveValue = Int32.Parse(sUserChoice) == 0 ? ioSaveValue & ~(1 << ioOmitBit) : ioSaveValue | (1 << ioOmitBit);
                            pDataManager.InitIterator();
                            pDataManager.MoveIterator(4);
                            pDataManager.AddString(ioSaveValue, 2, 0);
                        }
                    }
                }
            }
            // The choice goes back to item 0 and the flags to item 6, five items past the choice.
            pDataManager.InitIterator();
            pDataManager.AddString(sChoice, 2, 0);
            pDataManager.MoveIterator(5);
            pDataManager.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            s = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }

        /// <summary>
        /// Turns a raw choice into its display key by looking it up among two key/value pairs: when
        /// a pair's value equals the raw text its key is returned, otherwise the raw text comes
        /// back unchanged. The icon index is always -1.
        /// </summary>
        static public TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();
            pDataManager.ExtractString();
            string cVer = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string s = string.Format("Value To Convert({0}", sChoice);

            // Update the element count
            int i1 = pDataManager.GetCount();

            // the index read values
            pDataManager.MoveIterator(1);

            // now move back into the proccesing remaining elements
            // before the table change
            if (Int32.Parse(cVer) < 200)
            {
                // Below version 200 four more items are skipped before the pairs; in both cases
                // the count read above is replaced by 4, so exactly two pairs are searched.
                pDataManager.MoveIterator(4);
                i1 = 4;
            }
            else
            {
                i1 = 4;
            }

            // Find the element which should be processed

            string sItemKey = "";
            string sItemValue = "";
            bool bFound = false;
            for (; i1 != 0; i1 -= 2)
            {
                sItemKey = pDataManager.ExtractString();
                sItemValue = pDataManager.ExtractString();
                // CompareTo is culture-sensitive, the same comparison ConvertSchleichMengBegrToRaw
                // uses in the other direction.
                if (sItemValue.CompareTo(sChoice) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound)
            {
                s = string.Format("Value({0})   {1} --> {2}", sChoice, sItemKey, sItemValue);
                sChoice = sItemKey;
            }

            return new TConvertInResult() { iconIndex = -1, Value = sChoice };
        }

        /// <summary>
        /// Inverse of ConvertSchleichMengBegrToProcessed with the same layout: finds the pair whose
        /// key equals the displayed text and returns its value, or the text unchanged when no pair
        /// matches.
        /// </summary>
        static public string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();
            pDataManager.ExtractString();
            string cVer = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string s = string.Format("Value To Convert({0}", sChoice);

            // Update the element count
            int i1 = pDataManager.GetCount();
            pDataManager.MoveIterator(1);

            // now move back into the proccesing remaining elements
            // before the table change
            if (Int32.Parse(cVer) < 200)
            {
                pDataManager.MoveIterator(4);
                i1 = 4;
            }
            else
            {
                i1 = 4;
            }

            // Find the element which should be processed
            string sItemKey = "";
            string sItemValue = "";
            bool bFound = false;
            for (; i1 != 0; i1 -= 2)
            {
                sItemKey = pDataManager.ExtractString();
                sItemValue = pDataManager.ExtractString();
        
                if (sItemKey.CompareTo(sChoice) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            s = string.Format(" Reverse Value({0})  {1} --> {2}", sChoice, sItemKey, sItemValue);
            if (bFound)
            {
                sChoice = sItemValue;
            }
            return sChoice;
        }

        /// <summary>
        /// Keeps bit 0x2 of the special-function flags as the inverse of the choice: a non-zero
        /// choice clears it and zero sets it, e.g. flags 0x07 with choice 1 give 0x05. The flags
        /// are stored globally, the common data is updated, and the flags are then written one item
        /// further on.
        /// </summary>
        static public CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            CObject5573_1_210 pConfData = new CObject5573_1_210();
            pConfData.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pConfData.ExtractCommonData(ref pDataManager);

            int choice = pDataManager.ExtractInt();
            int iFlag = pDataManager.ExtractInt();

            iFlag = (choice != 0) ? iFlag & (~0x0002) : iFlag | 0x0002;

            CGlobals.g_intSonderFlags_200 = iFlag;
            pConfData.setup_co_daten();

            pConfData.UpdateCommonData(ref pDataManager);

            pDataManager.MoveIterator(1);
            pDataManager.AddString(iFlag, 2, 0);
            return true;
        }

        /// <summary>
        /// Mirrors one bit of a stored value into the items after an edit. The first item is a
        /// float, followed by the choice, one skipped item, bit number, stored value, limit and a
        /// count of items that repeat the choice; for version 200 and later a zero choice item ends
        /// the handler at once.
        /// </summary>
        static public CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            Single fVersion = (Single)pDataManager.ExtractFloat();
            // The float is read only to step past it; the database version number replaces it.
            fVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int sChoice = pDataManager.ExtractInt();

            if (0 == sChoice && fVersion >= 200)
            {
                return true;
            }

            pDataManager.MoveIterator(1);
            int ioOmitBit = pDataManager.ExtractInt();
            int ioSaveValue = pDataManager.ExtractInt();
            int ioBegrenzung = pDataManager.ExtractInt();
            // iPreservedBits says how many following items receive the choice, e.g. 2 writes it
            // into the next two items.
            int iPreservedBits = pDataManager.ExtractInt();

            // From version 200 the bit of the stored value replaces the item's choice, e.g.
            // ioOmitBit 2 with value 0x04 gives choice 1.
            if (fVersion >= 200) sChoice = (ioSaveValue & 1 << ioOmitBit) != 0 ? 1 : 0;

            if (0 != iPreservedBits)
                string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, sChoice);
            for (int i = 0; i < iPreservedBits; i++)
            {
                pDataManager.AddString(sChoice, 2, 0);
            }

            // Example: ioOmitBit 3, ioSaveValue 0x0001 and choice 1 give 0x0009.
            if (0 == sChoice)
            {
                ioSaveValue &= ~(1 << ioOmitBit);
            }
            else
            {
                ioSaveValue |= 1 << ioOmitBit;
            }
            // Item 2 receives the resulting bit and item 4 the stored value, the positions of the
            // skipped item and of the value read.
            pDataManager.InitIterator();
            pDataManager.MoveIterator(2);
            pDataManager.AddString(((ioSaveValue & 1 << ioOmitBit) != 0 ? 1 : 0), 2, 0);
            pDataManager.MoveIterator(1);
            pDataManager.AddString(ioSaveValue, 2, 0);
            pDataManager.MoveIterator(2);
            
            string s = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", ioSaveValue, sChoice);
            return true;
        }

        /// <summary>
        /// Sets bit 0x1 of the special-function choice for user levels 1 and 3 and copies bit 0x20
        /// of the choice into the third item, e.g. choice 0x24 at level 3 writes 0x20 to the third
        /// item and 0x25 back to the first.
        /// </summary>
        static public CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            int choice = pDataManager.ExtractInt();
            int iFlag = pDataManager.ExtractInt();
            // The second item is read only to step past it; the database user level replaces it.
            iFlag = a_applicationInfo.getDatabase().userLevel;

            int ioFlag = (choice & 0x0020) != 0 ? 0x0020 : 0;
            switch (iFlag)
            {
                case 1:
                // The result is also kept in CGlobals.g_intExtKurzAdap_200.
                case 3: CGlobals.g_intExtKurzAdap_200 = 1; break;
                default: CGlobals.g_intExtKurzAdap_200 = 0; break;
            }
            if (0 != CGlobals.g_intExtKurzAdap_200)
                choice |= CGlobals.g_intExtKurzAdap_200;

            pDataManager.AddString(ioFlag, 2, 0);
            pDataManager.InitIterator();
            pDataManager.AddString(choice, 2, 0);
            
            return true;
        }

        /// <summary>
        /// Normalises the tariff switch value before writing: 129 and 130 become 128, 1 and 2
        /// become 0, and any other value is kept; the global copy ends with the final value.
        /// </summary>
        static public CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            CGlobals.g_intTarifUmSchaltung_200 = pDataManager.ExtractInt();
            // Only valid option to write is 0 or 128
            if (129 == CGlobals.g_intTarifUmSchaltung_200 || 130 == CGlobals.g_intTarifUmSchaltung_200)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                pDataManager.MoveIterator(-1);
                pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (1 == CGlobals.g_intTarifUmSchaltung_200 || 2 == CGlobals.g_intTarifUmSchaltung_200)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                pDataManager.MoveIterator(-1);
                pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        /// <summary>
        /// Reads the choice, changes nothing and returns true.
        /// </summary>
        static public CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();

            return true;
        }

        /// <summary>
        /// Stores the second flag set globally and writes its bit 0 into the next item, e.g. 0x07
        /// writes 1.
        /// </summary>
        static public CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            CGlobals.g_intSonderFlags2_200 = pDataManager.ExtractInt();

            pDataManager.AddString(CGlobals.g_intSonderFlags2_200 & 0x1, 2, 0);

            return true;
        }

        /// <summary>
        /// Stores start and stop times globally and passes true to EnableLock only when they
        /// differ, e.g. 60 and 60 pass false.
        /// </summary>
        static public CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            CGlobals.g_intStartZeit_200 = pDataManager.ExtractInt();
            CGlobals.g_intStopZeit_200 = pDataManager.ExtractInt();

            pDataManager.EnableLock(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200 ? false : true);

            return true;
        }

        /// <summary>
        /// Stores the limit as an integer truncated toward zero, e.g. 12.9 becomes 12: a non-zero
        /// choice sets the flow limit, zero the power limit.
        /// </summary>
        static public CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            int choice = pDataManager.ExtractInt();
            Double val = pDataManager.ExtractFloat();
            if (0 != choice)
            {
                CGlobals.g_intDurchflussGrenzWertHk_200 = (Int32)val;
            }
            else
            {
                CGlobals.g_intLeistungGrenzWertHk_200 =  (Int32)val;
            }
            return true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the same item layout; here the
        /// version comes from the first item, a non-zero choice ends the handler for version 200
        /// and later, and the limit is also written back.
        /// </summary>
        static public CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            Single fVersion = (Single)pDataManager.ExtractFloat();
            int sChoice = pDataManager.ExtractInt();

            if (0 != sChoice && fVersion >= 200)
            {
                return true;
            }

            pDataManager.MoveIterator(1);
            int ioOmitBit = pDataManager.ExtractInt();
            int ioSaveValue = pDataManager.ExtractInt();
            int ioBegrenzung = pDataManager.ExtractInt();
            int iPreservedBits = pDataManager.ExtractInt();

            if (fVersion >= 200) sChoice = (ioSaveValue & 1 << ioOmitBit) != 0 ? 1 : 0;


            if (0 != iPreservedBits)
                string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, sChoice);
            for (int i = 0; i < iPreservedBits; i++)
            {
                pDataManager.AddString(sChoice, 2, 0);
            }

            if (0 == sChoice)
            {
                ioSaveValue &= ~(1 << ioOmitBit);
            }
            else
            {
                ioSaveValue |= 1 << ioOmitBit;
            }
            pDataManager.InitIterator();
            pDataManager.MoveIterator(2);
            pDataManager.AddString(((ioSaveValue & 1 << ioOmitBit) != 0 ? 1 : 0), 2, 0);
            pDataManager.MoveIterator(1);
            pDataManager.AddString(ioSaveValue, 2, 0);
            // The limit follows the stored value, landing in item 5, where it was read from.
            pDataManager.AddString(ioBegrenzung, 2, 0);
            string s = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", ioSaveValue, sChoice);

            return true;
        }

        /// <summary>
        /// Keeps only the low four bits of the reading mode, e.g. 0x31 becomes 1, and writes it
        /// back; EnableLock gets false only when the meter value is 2, the mode is 1 and CO6 F10 is
        /// active. Exceptions are shown in a message box and return false.
        /// </summary>
        static public CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");

                CDataManager pDataManager = new CDataManager(a_data);
                CObject5573_1_210 pConfData = new CObject5573_1_210();
                pConfData.ExtractCommonData(ref pDataManager);
                pConfData.setup_co_daten();
                pConfData.UpdateCommonData(ref pDataManager);

                int cwmz = pDataManager.ExtractInt();
                int outValue = pDataManager.ExtractInt();
                outValue = outValue & 0x0F;
                pDataManager.MoveIterator(-1);
                // 0x4004 is also the mask PA_Parameter_Aendern tests when it picks parameters to
                // limit.
                pDataManager.AddString(outValue, 0, 0x4004);

                pDataManager.EnableLock(cwmz != 2 || outValue != 1 || (pConfData.GetInfo(CGlobals.CO6, CGlobals.F10) != true));
                return true;
            }
            catch (System.Exception except)
            {
                System.Windows.MessageBox.Show("PostEditWMZ1ReadingMode_190: " + except.Message);
                return false;
            }
        }

        /// <summary>
        /// When the first item is non-zero, the bit 7 value is ORed with the tariff value, both cut
        /// to a byte, e.g. 128 and 1 give 129; otherwise the tariff value is normalised as in
        /// PostWriteWMZ1TarUmSchaltung_200.
        /// </summary>
        static public CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager pDataManager = new CDataManager(a_data);
                pDataManager.InitIterator();

                bool onlySending = 0 != pDataManager.ExtractInt();
                int bit7 = pDataManager.ExtractInt();
                int outValue = pDataManager.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = outValue;

                if (true == onlySending)
                {
                    outValue = (byte)bit7 | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    pDataManager.MoveIterator(-1);
                    pDataManager.AddString(outValue, 2, 0);
                }
                else if (129 == CGlobals.g_intTarifUmSchaltung_200 || 130 == CGlobals.g_intTarifUmSchaltung_200)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 128;
                    pDataManager.MoveIterator(-1);
                    pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                else if (1 == CGlobals.g_intTarifUmSchaltung_200 || 2 == CGlobals.g_intTarifUmSchaltung_200)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0;
                    pDataManager.MoveIterator(-1);
                    pDataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }

                return true;
            }
            catch (System.Exception except)
            {
                System.Windows.MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + except.Message);
                return false;
            }
        }

        /// <summary>
        /// Set false by handlers that already computed interlocks; the next UpdateAfterUpload_200
        /// (Read/All, LoadFile or another offline action) then skips its full recalculation once
        /// and sets it back to true.
        /// </summary>
        static public bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set once PreReadDirectoryOnline has handled a conversion difference, so later calls
        /// reuse m_bConversionOnline without asking.
        /// </summary>
        static public bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Whether online reads apply the version conversion; true until the user declines or the
        /// file image is unusable.
        /// </summary>
        static public bool m_bConversionOnline = true;

        /// <summary>
        /// Spreads eight limit values from slots 20-27 of the flow-rate group back into the per-FB
        /// slots 0-15 that CheckBeforeDownload_190 gathers from, and stores power and flow limits
        /// globally. It runs in online mode or when the download flag is zero; otherwise it only
        /// traces the FB state.
        /// </summary>
        static public CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCO5FB10 = false;
            bool bCO5FB11 = false;
            bool bCO5FB13 = false;
            bool bCO6FB11 = false;
            bool bCO6FB12 = false;
            bool bDownLoad = false;

            int i;
            double[] tempfloat = new double[8];

            CDataManager pDataManager = new CDataManager(a_data);
            CObject5573_1_210 pConfData = new CObject5573_1_210();
            pConfData.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pConfData.ExtractCommonData(ref pDataManager);
            pConfData.setup_co_daten();
            bCO5FB10 = pConfData.GetInfo(CGlobals.CO5, 10);
            bCO5FB11 = pConfData.GetInfo(CGlobals.CO5, 11);
            bCO5FB13 = pConfData.GetInfo(CGlobals.CO5, 13);
            bCO6FB11 = pConfData.GetInfo(CGlobals.CO6, 11);
            bCO6FB12 = pConfData.GetInfo(CGlobals.CO6, 12);

            // Load the Bounderies of the inputs

            int index = pDataManager.ExtractInt();

            bool bModeOnline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

            bDownLoad = pDataManager.ExtractInt() != 0;

            if (bModeOnline || !bDownLoad)
            {
                // After skipping 20 the eight values are read; value 1 becomes the power limit and
                // value 5 the flow limit, both truncated to integers.
                pDataManager.MoveIterator(20);
                for (i = 0; i < 8; i++)
                {
                    tempfloat[i] = (float)pDataManager.ExtractFloat();
                    Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, tempfloat[i]));
                }
                CGlobals.g_intLeistungGrenzWertHk_200 = (Int32)tempfloat[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (Int32)tempfloat[5];
                // Back 28 to slot 0 of the group.
                pDataManager.MoveIterator(-28);

                // Values 0-3 go to CO5 FB10 slots 0-3, values 4-7 to FB11 slots 4-7, values 0-3
                // again to FB13 slots 8-11 and, without CO5 FB11, values 4-7 to CO6 FB11 slots
                // 12-15; each branch returns to slot 0.
                if (bCO5FB10)
                {
                    for (i = 0; i < 4; i++)
                    {
                        pDataManager.AddString(tempfloat[i], 2, 0);
                    }
                    pDataManager.MoveIterator(-4);
                }
                if (bCO5FB11)
                {// Takes the Data for sammelstoerung, if existing
                    pDataManager.MoveIterator(4);
                    for (i = 0; i < 4; i++)
                    {
                        pDataManager.AddString(tempfloat[i + 4], 2, 0);
                    }
                    pDataManager.MoveIterator(-8);
                    if (bCO5FB13)
                    {
                        pDataManager.MoveIterator(8);
                        for (i = 0; i < 4; i++)
                        {
                            pDataManager.AddString(tempfloat[i], 2, 0);
                        }
                        pDataManager.MoveIterator(-12);
                    }
                }
                else if (bCO6FB11)
                {// Takes the Data for sammelstoerung, if existing
                    pDataManager.MoveIterator(12);
                    for (i = 0; i < 4; i++)
                    {
                        pDataManager.AddString(tempfloat[i + 4], 2, 0);
                    }
                    pDataManager.MoveIterator(-16);
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n",
                                                    bCO5FB10, bCO5FB11, bCO6FB11, bCO6FB12, bDownLoad));
            }
            return true;
        }

        /// <summary>
        /// Accepts model codes 2 to 5; any other choice is replaced by the edited value, which is
        /// also written to item 142. EnableLock gets false only when the code is 2, item 145 holds
        /// 1 and CO6 F10 is active; exceptions are shown and return false.
        /// </summary>
        static public CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");

                CDataManager pDataManager = new CDataManager(a_data);
                CObject5573_1_210 pConfData = new CObject5573_1_210();
                pConfData.ExtractCommonData(ref pDataManager);
                pConfData.setup_co_daten();
                pConfData.UpdateCommonData(ref pDataManager);
                int choice = pDataManager.ExtractInt();
                int ipEdit = pDataManager.ExtractInt();
                // Example: choice 7 with edited value 3 writes 3 to item 142 and continues with 3.
                if (choice < 2 || choice > 5)
                {
                    pDataManager.InitIterator();
                    pDataManager.MoveIterator(142);
                    pDataManager.AddString(ipEdit, 2, 1);
                    choice = ipEdit;
                }

                // Item 145 is reached as 143 plus 2.
                pDataManager.InitIterator();
                pDataManager.MoveIterator(143);
                pDataManager.MoveIterator(2);
                int cwmz1 = pDataManager.ExtractInt();
            
                pDataManager.EnableLock(choice != 2 ||
                                        cwmz1 != 1 ||
                                        (pConfData.GetInfo(CGlobals.CO6, CGlobals.F10) != true));

                return true;
            }
            catch (System.Exception except)
            {
                System.Windows.MessageBox.Show("PostEditWMZ1ModelCode_190: " + except.Message);
                return false;
            }
        }
        /// <summary>
        /// No action; returns true.
        /// </summary>
        static public CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }
        /// <summary>
        /// Offers only the priority combinations the image allows: RENVOTIX returns a bit mask of
        /// eligible circuits, and each non-zero i up to it whose bits all lie inside the mask is
        /// listed, e.g. mask 5 lists 1 (RK1), 4 (RK3) and 5 (RK1 + RK3). The chosen number is
        /// written back over the choice item.
        /// </summary>
        static public CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Labels for 1 to 15 as combinations of the bits 1, 2, 4 and 8; a mask above 15 looks
            // up a missing key and throws.
            Dictionary<string, string> dicRkVorrangSelections = new Dictionary<string, string>() { { "1", "RK1" }, { "2", "RK2" }, { "3", "RK1 + RK2" }, { "4", "RK3" }, { "5", "RK1 + RK3" }, { "6", "RK2 + RK3" }, { "7", "RK1 + RK2 + RK3" }, { "8", "TWW" }, { "9", "RK1 + TWW" }, { "10", "RK2 + TWW" }, { "11", "RK1 + RK2 + TWW" }, { "12", "RK3 + TWW" }, { "13", "RK1 + RK3 + TWW" }, { "14", "RK2 + RK3 + TWW" }, { "15", "RK1 + RK2 + RK3 + TWW" } };
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();

            int rk_vorrang = 0;

            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXRangeVorrangRegelkreisBestimmen(ref tempAbbild, ref rk_vorrang);
            CComboEditDlg dlg = new CComboEditDlg();
            for (int i = 0; i <= rk_vorrang; i++)
            {
                // (i & ~mask) == 0 keeps i inside the mask, and (i & mask) > 0 drops 0.
                if ((i & rk_vorrang) > 0 && (i & ~(rk_vorrang)) == 0)
                    dlg.m_dataMap.Add(dicRkVorrangSelections[i.ToString()], i.ToString());
            }

            dlg.m_strChoice = string.Format("{0}", sChoice);
            dlg.m_strText = string.Format("{0}", a_data[0].name);
            if (dlg.ShowDialog() == true)
            {
                sChoice = string.Format("{0}", dlg.m_strChoice);
            }

            // Steps back over the choice just read so it is overwritten.
            pDataManager.MoveIterator(-1);
            pDataManager.AddString(sChoice, 2, 0);

            return true;
        }  

        /// <summary>
        /// Finds the display key for the raw choice among the key/value pairs after the choice and
        /// version items; no match gives "Rk1". Errors are shown with their stack trace and the
        /// result keeps whatever was set before the error.
        /// </summary>
        static public TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            // only a choice field  default image
            TConvertInResult pConvIn = new TConvertInResult(); pConvIn.iconIndex = a_data[1].iconIndex;
            try
            {
                pDataManager.InitIterator();
                string sChoice = pDataManager.ExtractString();
                string cVer = pDataManager.ExtractString();
                string s1 = sChoice + ", " + cVer;

                // Update the element count
                int i1 = pDataManager.GetCount();
                s1 += i1.ToString() + ", ";

                // Count minus the two leading items; pairs are read while at least two items
                // remain, e.g. a count of 6 reads two pairs.
                i1 -= 2;
                string sItemKey1 = "", sItemValue1 = "";
                bool bFound = false;
                for (; i1 >= 2; i1 -= 2)
                {
                    sItemKey1 = pDataManager.ExtractString();
                    sItemValue1 = pDataManager.ExtractString();
                    s1 += "(" + sItemKey1 + ", " + sItemValue1 + "), ";
                    if (String.Compare(sItemValue1, sChoice) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                   pConvIn.Value = sItemKey1;
                }
                else
                {
                   pConvIn.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (Exception except) {
                System.Windows.MessageBox.Show(except.Message + " " +  except.StackTrace);
            }
            return pConvIn;
        }

        /// <summary>
        /// Maps a display key back to its raw value by scanning the pairs after the choice item;
        /// the loop stops only at a match or when i1 reaches exactly zero, so count minus one must
        /// be even, e.g. a count of 5 reads two pairs.
        /// </summary>
        static public string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();
            // Update the element count
            int i1 = pDataManager.GetCount();

            i1--;

            string sItemKey, sItemValue;
            sItemKey = sItemValue = string.Empty;
            bool bFound = false;
            for (; i1 != 0; i1 -= 2)
            {
                sItemKey = pDataManager.ExtractString();
                sItemValue = pDataManager.ExtractString();
                if (String.Compare(sItemKey, sChoice) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound)
            {
                sChoice = sItemValue;
            }
            return sChoice;
        }

        /// <summary>
        /// Copies the first item's value into the second item.
        /// </summary>
        static public CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            int choice = pDataManager.ExtractInt();
            pDataManager.AddString(choice, 2, 0);
            return true;
        }

        /// <summary>
        /// Locates the edited FB in the item list and lets RENVOTIX change it: the first item is
        /// taken off the list, the item with the same id is searched after the STARTREGLERABBILD
        /// marker, and the walk back to the enclosing directory table yields the segment number and
        /// the count of FB markers passed. The image is then rebuilt, changed and imported, and the
        /// next upload skips its recalculation once.
        /// </summary>
        static public CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int segmentMonitor = 0;
            int feldMonitor = 0;
            int stelle = 0;
            int i = 0;

            ITreeItem temp = a_data[0];

            // The item is removed from the caller's list and not put back, so that list is one
            // item shorter afterwards.
            a_data.RemoveAt(0);
            
            IBaseParameter item1 = (IBaseParameter)temp;

            // Starte Suche nach Reglerabbild
            while (a_data[i].name != "STARTREGLERABBILD")
            {
                i++;
            }
            // The search starts right after STARTREGLERABBILD; without that marker the index
            // passes the end and throws.
            stelle = i + 1;

            for (i = stelle; i < a_data.Count; i++)
            {
                // Directory tables are skipped by type name; other non-parameters make the as-cast
                // yield null, and the resulting exception is swallowed so the search goes on.
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (item1.id == (a_data[i] as IBaseParameter).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // No match means the id is not part of the read-out image, and nothing is changed.
            if (i == a_data.Count)
                // Diese ID liegt nicht DirectoryTable-Auslesung
                return true;


            // Anlage duchsuchen
            while (true)
            {
                // Walks backward from the match to the nearest directory table, counting
                // FBPARAMETERANFANG markers, e.g. two markers passed give feldMonitor 2.
                i--;

                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    feldMonitor++;
                }
            }

            // The item right after the directory table names the segment as a number.
            segmentMonitor = Convert.ToInt32(a_data[i + 1].name);

            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // Alle FBs und Parameter vom Abbild beziehen z.B. wenn ein Edit-Element im Editor neu gesetzt wurde
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
            // FB im Abbild ändern
            RENVOTIX_230.QCAFBAendern(ref tempAbbild, segmentMonitor, feldMonitor);
            // FBs and Parameter im Abbild auf die editierbaren Parameter verteilen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Applies a plant change: a cold-start image is overlaid with the values from the items,
        /// RENVOTIX changes the plant in the image, and the result is imported back; the next
        /// upload skips its recalculation once.
        /// </summary>
        static public CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_230.RENVOTIXReglerKaltstart(ref tempAbbild);

            // Alle FBs und Parameter vom Abbild beziehen z.B. wenn ein Edit-Element im Editor neu gesetzt wurde
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
            // Anlage im Abbild ändern
            RENVOTIX_230.RENVOTIXAnlageAendern(ref tempAbbild);
            // FBs and Parameter im Abbild auf die editierbaren Parameter verteilen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Like FB_Aendern, but for a parameter inside an FB: the first item is moved to the end of
        /// the list, the number of parameters before it in its FB is counted, and RENVOTIX changes
        /// that parameter after the edited value is copied into the image. An item in the hidden
        /// directory version node, or with more than 20 parameters before it, ends the handler
        /// without a change.
        /// </summary>
        static public CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int segmentMonitor = 0;
            int feldMonitor = 0;
            int stelle = 0;
            int i = 0;
            int anzPara = 0;

            ITreeItem temp = a_data[0];

            // Moving instead of dropping keeps the list length, and with the item at the end the
            // id search below finds at least this entry.
            a_data.RemoveAt(0);

            // das Item muss an die Liste zurück gegeben werden
            a_data.Add(temp);


            IBaseParameter ibtemp = (IBaseParameter)temp;

            IList<IBaseTreeNode> ret = a_data[0].database.currentTreeTable.getParameterTreeNodes(ibtemp);
            if (ret.Count == 1 && (ret[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return true;
            }
            
            // Starte Suche nach Reglerabbild
            while (a_data[i].name != "STARTREGLERABBILD")
            {
                i++;
            }
            stelle = i + 1;

            for (i = stelle; i < a_data.Count; i++)
            {
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (ibtemp.id == (a_data[i] as IBaseParameter).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // suche Parameter Ende aktuelles Fb
            while (a_data[(i - (anzPara + 1))].name != "FBPARAMETERANFANG")
            {
                // Counts back from the item to its FB's FBPARAMETERANFANG marker, e.g. a marker
                // four items before the item gives anzPara 3.
                anzPara++;
            }

            if (anzPara > 20)
                // Diese ID liegt nicht DirectoryTable-Auslesung
                return true;

            // Adresse bis zum Anfang Fb suchen, Parameter + 2 (Ende Parameter, Anfang Fb)
            i = i - anzPara - 2;


            // Anlage duchsuchen
            while (true)
            {
                // The walk starts below the FB's own start, so only markers of earlier FBs are
                // counted before the directory table is reached.
                i--;

                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    feldMonitor++;
                }
            }

            // The item right after the directory table names the segment as a number.
            segmentMonitor = Convert.ToInt32(a_data[i + 1].name);
            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // Alle FBs und Parameter vom Abbild beziehen z.B. wenn ein Edit-Element im Editor neu gesetzt wurde
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);

            // Ändere die Werte der ID, welche beim FB Dialog neu hinzu kommt
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(temp, tempAbbild, m_dbSPPTabelle);

            // FB im Abbild ändern
            RENVOTIX_230.QCAFBParameterAendern(ref tempAbbild, segmentMonitor, feldMonitor, anzPara);
            // FBs and Parameter im Abbild auf die editierbaren Parameter verteilen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            return true;
        }


        /// <summary>
        /// Recalculates interlocks after one parameter edit: the edited item is taken off the list,
        /// the image is built from the rest, the edited value is copied in, interlocks are computed
        /// and imported, and each parameter with a bit of 0x4004 set and bit 0x8 clear is clamped
        /// into its min/max range, e.g. 95 with max 90 becomes 90.
        /// </summary>
        static public CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // letztes Item wird nur einmal benötigt
            ITreeItem temp = a_data[0];

            // Wert des letzten Item wird gemerkt
            string strLastItemValue = a_data[0].Value;

            // Item wird nicht mehr benötigt
            a_data.RemoveAt(0);


            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);

            // Wert wieder zuweisen
            temp.Value = strLastItemValue;

            // temp gets back the value remembered before removal just before this copy, so the
            // image receives that value.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(temp, tempAbbild, m_dbSPPTabelle);

            // Verriegelungen im Abbild berechnen
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
            // FBs and Parameter im Abbild auf die editierbaren Parameter verteilen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            foreach (ITreeItem item in a_data.Where(c => (c is IBaseParameter) &&
                                                    ((int)c.parameterFlags & 0x4004) != 0
                                                    && ((int)c.parameterFlags & 0x8) == 0)) // Not processed
            {
                bool bChanged = false;
                // Values above max take max and values below min take min; the else-if changes a
                // value at most once.
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    bChanged = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    bChanged = true;
                }
                if(bChanged)
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
            }

            return true;
        }

        /// <summary>
        /// Returns the default for the first item's id from a cache filled on the first call:
        /// cold-start defaults from RENVOTIX first, then the current values of the other items, or
        /// m_dFixDefaults, for ids still missing. Missing ids and empty defaults both give "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int iId = (a_data[0] as IBaseParameter).id;

            // Nur einmal das Abbild und die Tabelle erstellen
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                // The SPP table is loaded here if no upload has loaded it yet.
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }


                RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                // Startabbild erstellen
                RENVOTIX_230.RENVOTIXReglerKaltstart(ref tempAbbild);

                // Alle FBs und Parameter im Abbild bestimmen
                RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, tempAbbild, m_dbSPPTabelle, m_dDefaults);

                // Rest auf Defaultwerte setzen
                for (int i = 1; i < a_data.Count; i++)
                {
                    // Starts at index 1, past the item being asked about; ids already filled keep
                    // their RENVOTIX default, and a null value is not cached.
                    if (a_data[i] is IBaseParameter)
                    {
                        int tempId = (a_data[i] as IBaseParameter).id;
                        string tempDefault = a_data[i].Value;
                        if (m_dFixDefaults.ContainsKey(tempId))
                        {
                            tempDefault = m_dFixDefaults[tempId];
                        }
                        if (tempDefault != null && !m_dDefaults.ContainsKey(tempId))
                        {
                            m_dDefaults.Add(tempId, tempDefault);
                        }
                    }
                }
            }

            // Zugriff auf Tabelle

            if (m_dDefaults.ContainsKey(iId))
            {
                string sZurueck = m_dDefaults[iId];

                if (sZurueck == "")
                {
                    return "0";
                }
                else
                {
                    return sZurueck;
                }
            }

            else
                return "0";
        }

        /// <summary>
        /// Before a directory is read, refreshes up to three parameters from the device at most
        /// once a minute while online, then rebuilds the items from the memory image file, applying
        /// the version conversion the user chose once. Without a usable file image an empty image
        /// is used and conversion is turned off. Interlocks are recomputed and flagged parameters
        /// reset at the end.
        /// </summary>
        static public CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // nur einmal für alle Parameter lesen
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode)
            {
                // The 60-second gate compares against m_dtLetztesAuslesen.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter pComAda = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
                    IClientDeviceCommunication pComCli = pComAda.getClientDeviceCommunication();

                    System.Collections.Generic.List<CReadWriteParameter> lis = new System.Collections.Generic.List<CReadWriteParameter>();
                    List<ITreeItem> lisDoubleElements = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dicHelper = new Dictionary<string, ITreeItem>();
                    // Each communication item is read once: the first item with it goes into the
                    // request, later items with the same one wait in lisDoubleElements and receive
                    // the read value afterwards.
                    foreach (ITreeItem item in a_data)
                    {
                        if ((item is IBaseParameter) && item.communicationItem != null)
                        {
                            ITreeItem dummy;
                            if (!dicHelper.TryGetValue(item.communicationItem, out dummy))
                                dicHelper.Add(item.communicationItem, item);
                            else
                            {
                                lisDoubleElements.Add(item);
                                continue;
                            }

                            CReadWriteParameter i = new CReadWriteParameter();
                            i.id = item.communicationItem;
                            i.data = "0";
                            try
                            {
                                lis.Add(i);
                            }
                            catch (Exception)
                            {
                            }
                            // The request stops after its third entry, so at most three distinct
                            // items are read, and duplicates are only collected among items seen
                            // before that point.
                            if (lis.Count > 2)
                                break;
                        }
                    }

                    try
                    {
                        bool bAsyncRead = false;
                        pComCli.readGroupAsync("PreReadOnlineGroup", lis);
                        byte bProcessed = 0; RWParameterErrorEnum eError = 0;
                        // Polls the group state every 100 ms until the reported progress reaches
                        // 100; the body runs at least once, so bAsyncRead ends true.
                        while (bProcessed < 100)
                        {
                            pComCli.getAsyncGroupState("PreReadOnlineGroup", out eError, out bProcessed);
                            Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + bProcessed.ToString());
                            bAsyncRead = true;
                        }



                        if (bAsyncRead)
                        {
                            pComCli.clearGroup("PreReadOnlineGroup");

                            foreach (CReadWriteParameter rwPara in lis)
                            {
                                ITreeItem readItem;
                                if (dicHelper.TryGetValue(rwPara.id, out readItem))
                                {
                                    // Duplicates receive the same value and are processed through
                                    // getProcessed.
                                    readItem.Value = rwPara.data;
                                    foreach (ITreeItem item in lisDoubleElements.Where(item => item.communicationItem == readItem.communicationItem))
                                    {
                                        // alle doppelt gelesenen aktualisieren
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

                    ((IDisposable)pComAda).Dispose();

                    // The timestamp is set even when the read threw, so the next attempt also
                    // waits 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // Die Werte im Speichermodul als Abbild kopieren, und falls nicht im Modul Kaltstartdaten verwenden
            SpeicherabbildRegler stSpeicher = DatenabbildVonDateiAuslesen();
            tempAbbild.aDatentraegerabbild = stSpeicher.anSpeicherabbild;

            if (stSpeicher.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild tempAbbildKonvertiert = new RENVOTIXAnbindung.Reglerabbild(1);
                tempAbbildKonvertiert.aDatentraegerabbild = tempAbbild.aDatentraegerabbild;
                RENVOTIX_230.RENVOTIXVersionskonvertierung(ref tempAbbildKonvertiert);

                if (!AbbilderVergleichen(tempAbbild.aDatentraegerabbild, tempAbbildKonvertiert.aDatentraegerabbild))
                {
                    // The prompt is shown at most once while m_bConversionOnlineEntscheidung stays
                    // true; later calls reuse the stored decision.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem tiFirmwareVersion = a_data[0].database.currentParameterTable.parameters[2];
                        string strModulversion = CMain.GetVersionString(Int32.Parse(tiFirmwareVersion.defaultValue));
                        string strCaption = "";
                        string strMessageRevision = "";
                        string strMessageName = "";
                        string strDeviceVersion = "";
                        // Fehlermeldung erstellen.

                        CWPFLanguageResourceManager oTranslate = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strCaption = oTranslate.getString("strVersionConversionCompatible");
                        strMessageRevision = oTranslate.getString("strVersionConversionCompatibleDesc");
                        strMessageName = oTranslate.getString("strVersionConvertButton");
                        strDeviceVersion = oTranslate.getString("strCancelButton");


                        String strDeviceVersionMessage = CMain.GetVersionString(BitConverter.ToUInt16(tempAbbild.aDatentraegerabbild, 1578));
                        // Within the same version decade no prompt appears and m_bConversionOnline
                        // keeps its current value.
                        if (!CMain.SameDecade(BitConverter.ToUInt16(tempAbbild.aDatentraegerabbild, 1578), Int32.Parse(tiFirmwareVersion.defaultValue)))
                        {
                            if (CMessageBox.Show(strCaption, strMessageRevision.Replace("$DEVICEVERSION$", strDeviceVersionMessage).Replace("$MODULVERSION$", strModulversion), a_applicationInfo.applicationTitle, new string[] { strMessageName, strDeviceVersion }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                m_bConversionOnline = false;
                            else
                                m_bConversionOnline = true;
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }

                    if (m_bConversionOnline)
                    {
                        tempAbbild.aDatentraegerabbild = tempAbbildKonvertiert.aDatentraegerabbild;

                        RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
                        // Attribute in den markierten Parametern limitieren
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                // Fehlermeldung erstellen.

                CWPFLanguageResourceManager oTranslate = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strConversionButton = "";
                string strDeviceVersion = oTranslate.getString("strVersionConvertButton");

                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strConversionButton);

                CMessageBox.Show(strConversionButton, strDeviceVersion, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // Alle FBs und Parameter vom Abbild beziehen z.B. wenn ein Edit-Element im Editor neu gesetzt wurde
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tempAbbild, m_dbSPPTabelle);
            // Ausrechnen der Verriegelungsmatrix
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref tempAbbild);
            // FBs and Parameter im Abbild auf die editierbaren Parameter verteilen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
            // The conversion reaches this final result only through the values it imported into
            // the items, since the image is rebuilt from the items above.
            SanityCheckGeraetAusgelesen(a_data);
            return true;
        }

        /// <summary>
        /// Called after an online parameter value changed; in online mode the default value is written back
        /// unless the parameter is flagged as not processed.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        static public CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // wenn online, dann nur bei doppelten Eintragen den default Wert schreiben!!!
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode)
                if (((int)a_data[0].parameterFlags & 0x8) == 0)
                {
                    // default wert schreiben, wird aber nicht akzeptiert weil noch nicht offline gepeichert
                    a_data[0].Value = a_data[0].defaultValue;
                }

            return true;
        }

        /// <summary>
        /// Offline only: offers the logging choices from key/value pairs after five leading items,
        /// a later pair with the same key replacing the earlier one, and writes the chosen value
        /// back to the first item. A choice not among the pairs and between 1 and 9999 is shown
        /// offset by 40000, e.g. 123 as 40123, unless the item id is above 0x938.
        /// </summary>
        static public CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ids above 0x938 (2360) set m_bCoil on the dialog and turn off the 40000 offset
            // below.
            bool bCheckIfCo5or6 = (a_data[0] as IBaseParameter).id > 0x938;

            CDataManager pDataManager = new CDataManager(a_data);

            CLogParamDlg pChoiceDialog = new CLogParamDlg();
            pChoiceDialog.m_bCoil = bCheckIfCo5or6;
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();
            pDataManager.ExtractString();
            pDataManager.ExtractInt();
            // testing if online or offline
            bool bModeOnline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            pDataManager.ExtractInt();
            string sText = pDataManager.ExtractString();

            // Online the list is left as it is.
            if (bModeOnline)
                return true;

            int itemCount = pDataManager.GetCount();

            // Count minus the five leading items must be even, since the pair loop stops only at
            // zero.
            itemCount -= 5;
            string sItemKey, sItemValue;
            bool bFound = false;
            for ( ; 0 != itemCount; itemCount -= 2)
            {
                sItemKey = pDataManager.ExtractString();
                sItemValue = pDataManager.ExtractString();
                try
                {
                    if (pChoiceDialog.m_dataMap.ContainsKey(sItemKey))
                    {
                        pChoiceDialog.m_dataMap.Remove(sItemKey);
                    }
                    pChoiceDialog.m_dataMap.Add(sItemKey, sItemValue);

                    if (String.Compare(sItemValue, sChoice) == 0)
                    {
                        bFound = true;
                    }
                    
                }
                catch (System.ArgumentException) { }
            }

            if (!bFound)
            {
                // A non-numeric choice makes Convert.ToInt32 throw here.
                int temp = Convert.ToInt32(sChoice);
                if (temp > 0 &&  temp < 10000 && !bCheckIfCo5or6)
                {
                    temp += 40000;
                    sChoice = string.Format("{0}", temp);
                }
            }

            pChoiceDialog.m_strChoice = string.Format("{0}", sChoice);
            pChoiceDialog.m_strText = string.Format("{0}", sText);
            
            if (pChoiceDialog.ShowDialog() == true)
            {
                sChoice = string.Format("{0}", pChoiceDialog.m_strChoice);
            }
            
            pDataManager.InitIterator();
            pDataManager.AddString(sChoice, 2, 0);
            return true;
        }

        /// <summary>
        /// Display conversion for log values: a pair whose value matches the raw choice gives its
        /// key, otherwise the number is shown as is or offset by 40000 under the same rule as
        /// EditLogValue_200. The id test here uses the second item.
        /// </summary>
        static public TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            //checking for CO6 etc
            bool bCheckIfCo5or6 = (a_data[1] as IBaseParameter).id > 0x938;


            CDataManager pDataManager = new CDataManager(a_data);
            // only a choice field  default image
            TConvertInResult pConvIn = new TConvertInResult(); pConvIn.iconIndex = a_data[1].iconIndex;
            try
            {
                string s1;
                pDataManager.InitIterator();
                string sChoice = pDataManager.ExtractString();
                pDataManager.GetItem();
                s1 = sChoice + ", ";
                // Update the element count
                int i1 = pDataManager.GetCount();
                s1 = s1 + i1.ToString() + ", ";
                string sItemKey1, sItemValue1;
                // Pairs follow the choice and one more item; the loop reads while at least two
                // items remain.
                i1 -= 2;

                sItemKey1 = sItemValue1 = string.Empty;
                bool bFound = false;
                for (; i1 >= 2; i1 -= 2)
                {
                    sItemKey1 = pDataManager.ExtractString();
                    sItemValue1 = pDataManager.ExtractString();
                    s1 += "(" + sItemKey1 + ", " + sItemValue1 + "), ";
                    if (String.Compare(sItemValue1, sChoice) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    pConvIn.Value = sItemKey1;
                }
                else
                {
                    int temp = Convert.ToInt32(sChoice);
                    if (temp > 0 && temp < 10000 && !bCheckIfCo5or6)
                    {
                        temp += 40000;
                        pConvIn.Value = string.Format("{0}", temp);
                    }
                    else
                    {
                        pConvIn.Value = string.Format("{0}", temp);
                    }
                }
            }
            catch (Exception except)
            {
                System.Windows.MessageBox.Show(except.Message + " " + except.StackTrace);
            }
            return pConvIn;
        }

        /// <summary>
        /// Same key-to-value scan as ConvertVorrangToRaw, returning the matched pair's value or the
        /// text unchanged.
        /// </summary>
        static public string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            string sChoice = pDataManager.ExtractString();
            // Update the element count
            int i1 = pDataManager.GetCount();

            i1--;

            string sItemKey, sItemValue;
            sItemKey = sItemValue = string.Empty;
            bool bFound = false;
            for (; i1 != 0; i1 -= 2)
            {
                sItemKey = pDataManager.ExtractString();
                sItemValue = pDataManager.ExtractString();
                if (String.Compare(sItemKey, sChoice) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound)
            {
                sChoice = sItemValue;
            }
            return sChoice;
        }

        /// <summary>
        /// Sorts ten 16-bit values ascending, writes them back in that order and appends one hex
        /// string with each value's bytes swapped, e.g. 0x02CA is written as "CA02", the byte order
        /// PostEditLogArray_200 reads back.
        /// </summary>
        static public CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager pDataManager = new CDataManager(a_data);

            int i;
            UInt16[] temparray = new UInt16[10];

            pDataManager.InitIterator();

            for (i = 0; i < temparray.Length; i++)
            {
                // The cast to UInt16 keeps the low 16 bits, so negative or larger values wrap
                // before sorting.
                temparray[i] = (UInt16)pDataManager.ExtractInt();
            }
            Array.Sort(temparray);
            pDataManager.MoveIterator(-10);
            string sWriteString = string.Empty;
            string s1 = string.Empty;
            for (i = 0; i < temparray.Length; i++)
            {
                int ioTemp = (int)temparray[i];
                // The swap puts the low byte first: 0x02CA becomes 0xCA02 for the hex text, while
                // the unswapped value goes into the item.
                ioTemp = ((ioTemp & 0xFF) << 8) | ((ioTemp & 0xFF00) >> 8);
                pDataManager.AddString((int)temparray[i], 2, 0);
                s1 = string.Format("{0:X4}", ioTemp);
                sWriteString += s1;
            }
            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + sWriteString);
            pDataManager.AddString(sWriteString, 2, 0);
            return true;
        }

        /// <summary>
        /// Funktion welche jeweils zwei Bytes zu einem Short verarbeitet.
        /// Eingabe: "CA029C00FFFFFFFFFFFFFFFF" in Ausgabe: "02CA,009C" Hexadezimal
        /// </summary>
        /// <param name="a_data">Bitstring aus 12 bytes</param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns>always true</returns>

        static public CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] tempArray = new byte[20];
            char[] sdummy = new char[3];

            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();

            string sWriteString = pDataManager.ExtractString();

            int temp1 = tempArray.Length;
            Utility.FillArray1<byte>(tempArray, 0xff);
            int length = sWriteString.Length / 2;

            // Up to 20 bytes, i.e. 40 hex digits, fit; a trailing odd digit is ignored.
            for (i = 0; i < length; i++)
            {
                string sUpdatedByte = sWriteString.Substring(i * 2, 2);
                tempArray[i] = Convert.ToByte(sUpdatedByte, 16);
            }

            length = length / 2;
            for (i = 0; i < length; i++)
            {
                // Little-endian pairs: byte 2k is the low byte and byte 2k+1 the high byte, so CA
                // 02 gives 0x02CA (714); an odd last byte is not written.
                pDataManager.AddString((int)Convert.ToUInt16(tempArray[i * 2] | tempArray[i * 2 + 1] << 8), 2, 0);
            }

            pDataManager.InitIterator();
            // The string itself goes back to the first item with other flag arguments.
            pDataManager.AddString(sWriteString, 0, 1);

            return true;
        }

        /// <summary>
        /// Checks that the device read is the expected board and asks or refuses otherwise. Ids
        /// below 200 are read as hex digits taken as decimal plus 5500, e.g. 0x73 (115) gives 73 +
        /// 5500 = 5573, which is accepted at once. For a memory-module protocol, or an offline
        /// device-only read on another protocol, the user may continue; otherwise a mismatch
        /// message is shown and false is returned.
        /// </summary>
        static public CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string s = string.Empty;
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            int iBoardId = pDataManager.ExtractInt();
            string sVersion = pDataManager.ExtractString();
            if (iBoardId < 200)
            {
                // An id whose hex form has a letter, e.g. 0x7A, makes Int32.Parse throw.
                iBoardId = Int32.Parse(iBoardId.ToString("X")) + 5500;
            }

            TTV4Action iToken = (a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            Trace.WriteLine(string.Format("PostReadID action {0}", iToken));
            // Bit 0x800 of the action value marks a device-only read.
            bool bOnlyReadDevice = (0 != (0x800 & (int)iToken));
            bool bModeOnline = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

            // is this a offline selection 
            int iActiveTable = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool bKeinSpeichermodul = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iActiveTable].protocolName != "Speichermodul";

            if (5573 == iBoardId) return true;

            if ((bOnlyReadDevice && bKeinSpeichermodul) && !bModeOnline || !bKeinSpeichermodul)
            {
                try
                {
                    CWPFLanguageResourceManager m_pStringTable = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    m_pStringTable.setLanguage(a_applicationInfo.language);

                    // Continue returns true; cancel, the default button, returns false.
                    if (CMessageBox.Show(m_pStringTable.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), m_pStringTable.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                        a_applicationInfo.applicationTitle, new String[] { m_pStringTable.getString("strContinueButton"), m_pStringTable.getString("strCancelButton") },
                                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.Button1)
                    {
                        return true;
                    }
                    return false;
                }
                catch (System.Exception except)
                {
                    Trace.WriteLine(except.Message);
                    return false;
                }
            }

            Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref s);
            CMessageBox.Show(string.Format(s, sVersion, iBoardId, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// For item value 216 the part after ".." of the range text becomes the first item's value,
        /// e.g. "20..120" writes "120"; other values, and texts without "..", change nothing.
        /// </summary>
        static public CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            CDataManager pDataManager = new CDataManager(a_data);
            pDataManager.InitIterator();
            i = pDataManager.ExtractInt();
            string s = pDataManager.ExtractString();
            //  logic for ID 216 
            if (i == 216)
            {
                int nPos = s.IndexOf("..");
                if (nPos != -1)
                {
                    string strMax = s.Substring(nPos + 2);
                    pDataManager.InitIterator();
                    pDataManager.AddString(strMax, 0, 16389);
                }
            }

            return true;
        }

        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen: file read, file older than 70 seconds, or file
        /// missing or not deserializable.
        /// </summary>
        public enum StatusAbbildAuslesen { AllesOK, ZeitstempelFehlerhaft, SonstigerFehler };
        /// <summary>
        /// Source of the image, taken from the file's first byte: 0 small module, 1 large module, 2
        /// or any other value direct connection.
        /// </summary>
        public enum TypDatenabbild { SpeichermodulKlein, SpeichermodulGross, Direktverbindung };
        /// <summary>
        /// Reads the memory image last written by the communication layer. If no file exists, the
        /// status is SonstigerFehler and anSpeicherabbild stays null.
        /// </summary>
        static public SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The file lies at a constant path under the local application data folder.
            string sSpeicherabbild = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
            SpeicherabbildRegler stSpeicher = new SpeicherabbildRegler();

            // Default ist keine Online-Konsistenzabbild vorhanden
            stSpeicher.nAbbildTyp = TypDatenabbild.Direktverbindung;

            stSpeicher.enStatus = StatusAbbildAuslesen.AllesOK;

            byte[] anSpeicherabbild = null;
            stSpeicher.anSpeicherabbild = anSpeicherabbild;

            // Datei existiert
            if (System.IO.File.Exists(sSpeicherabbild))
            {
                FileInfo objFileInfo = new FileInfo(sSpeicherabbild);

                // Datei ist noch aktuell
                if ((DateTime.Now - objFileInfo.LastWriteTime).TotalSeconds < 70)
                {
                    // Only a file written less than 70 seconds ago is used; this array only
                    // supplies the type for Deserialize.
                    anSpeicherabbild = new byte[4096 + 1];

                    FileStream fs = new FileStream(sSpeicherabbild, FileMode.Open);
                    try
                    {
                        GalvaVio.BinaryFormatter bf = new GalvaVio.BinaryFormatter();
                        anSpeicherabbild = (byte[])bf.Deserialize(fs, anSpeicherabbild.GetType());

                        switch (anSpeicherabbild[0])
                        {
                            case 0:
                                stSpeicher.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                stSpeicher.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                stSpeicher.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        // The first byte is the type marker, so the image is shifted down one byte
                        // into a 4096-byte array; the deserialized array must not exceed 4097
                        // bytes.
                        stSpeicher.anSpeicherabbild = new byte[4096];
                        Buffer.BlockCopy(anSpeicherabbild, 1, stSpeicher.anSpeicherabbild, 0, anSpeicherabbild.Length - 1);
                        // A version word from 301 to 9999 is multiplied by 100 and its low two
                        // bytes stored back, e.g. 304 becomes 30400; 300 or less and five-digit
                        // values are kept.
                        Int16 max = BitConverter.ToInt16(stSpeicher.anSpeicherabbild, 1578);
                        if (max > 300 && (max / 10000) == 0)
                        {
                            Buffer.BlockCopy(BitConverter.GetBytes(max * 100), 0, stSpeicher.anSpeicherabbild, 1578, 2);
                        }
                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        // Only serialization errors become SonstigerFehler; when Deserialize fails
                        // the image stays null, and the file is closed in finally.
                        Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        stSpeicher.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                    stSpeicher.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
            }
            else
                stSpeicher.enStatus = StatusAbbildAuslesen.SonstigerFehler;

            return stSpeicher;
        }
        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen; the struct is copied by value, while
        /// anSpeicherabbild refers to the same array wherever it is assigned.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }
        // Konvertierungen sichern
        static public bool KonvertierungenSichern()
        {
            // Writes m_dKonvertierungen to a constant file under local application data, creating
            // the folder first and replacing any existing file; returns false only on a
            // serialization error.
            bool bZurueck = true;

            string sKonvertierung = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";

            if (!Directory.Exists(sKonvertierung)) Directory.CreateDirectory(sKonvertierung);

            sKonvertierung = System.IO.Path.Combine(sKonvertierung, "Konvertierungen.bin");

            FileStream fs = new FileStream(sKonvertierung, FileMode.Create);

            GalvaVio.BinaryFormatter bf = new GalvaVio.BinaryFormatter();

            try
            {
                bf.Serialize(fs, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bZurueck = false;
            }
            finally
            {
                fs.Close();
            }

            return bZurueck;
        }

        static public bool KonvertierungenLaden()
        {
            // Loads the saved conversions: a missing file leaves an empty dictionary and returns
            // true, a deserialization error leaves null and returns false.
            bool bZurueck = true;

            m_dKonvertierungen = new Dictionary<int, byte>();

            string sKonvertierung = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";

            // Datei existiert
            if (System.IO.File.Exists(sKonvertierung))
            {
                FileStream fs = new FileStream(sKonvertierung, FileMode.Open);

                try
                {
                    GalvaVio.BinaryFormatter bf = new GalvaVio.BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)bf.Deserialize(fs, m_dKonvertierungen.GetType());
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    bZurueck = false;
                }
                finally
                {
                    fs.Close();
                }
            }

            return bZurueck;
        }

        /// <summary>
        /// Returns true when both images agree at each compared offset and records every differing
        /// offset with its converted byte in m_dKonvertierungen, which is then saved. Offsets 0x200
        /// to 0x2ED, 0x163 to 0x166 and 0x62A (1578) are not compared.
        /// </summary>
        static public bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bZurueck = true;

            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            // The converted image must be at least as long as the old one.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (i < 0x200 || i > 0x2ed)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i] && i != 0x260 && i != 0x62A && i != 0x163 && i != 0x164 && i != 0x165 && i != 0x166)
                    {
                        bZurueck = false;

                        m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                    }
                }
            }

            // The save result is not used; the comparison result is returned either way.
            KonvertierungenSichern();

            return bZurueck;
        }

        // Methode, um Konvertierungen durchzuführen
        static public void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Reglerabbild aus lDirectoryliste erstellen und Konvertierung somit durchführen
            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // Builds the image from the list, puts the saved converted bytes at their offsets and
            // reads the parameter values back; m_dKonvertierungen must not be null.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, tempAbbild, m_dbSPPTabelle);

            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> kpTemp = m_dKonvertierungen.ElementAt(i);
                tempAbbild.aDatentraegerabbild[kpTemp.Key] = kpTemp.Value;
            }

            // Alle FBs und Parameter von lDirectoryListe richtig aus dem Abbild beziehen, FBs & Konsistenz werden in RENVOTIX berechnet
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, tempAbbild, m_dbSPPTabelle);
        }

        /// <summary>
        /// Reads an old-format export: all _PARAMETER rows are indexed by ID, then the _TREE220
        /// rows are followed as a linked list from ID "0" along Next ID, and each parameter node
        /// with READ or WRITE text and a non-empty communication item adds its parameter entry, in
        /// tree order.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(String sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liReturn = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> dicTemp = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            XPathDocument pathDocument = new XPathDocument(sPath);
            XPathNavigator navigator = pathDocument.CreateNavigator();

            XPathNodeIterator nodeIterator = navigator.Select("/*/_PARAMETER");

            while (nodeIterator.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry pmStTemp = default(TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry);
                XPathNodeIterator childNodeIterator = nodeIterator.Current.SelectChildren(XPathNodeType.Element);

                while (childNodeIterator.MoveNext())
                {

                    if (String.Compare(childNodeIterator.Current.Name, "_SDC_KTSPP_230") == 0)
                    {
                        pmStTemp.communicationItem = childNodeIterator.Current.Value;
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "NameD") == 0)
                    {
                        pmStTemp.name = childNodeIterator.Current.Value;
                    }
                    else if (String.Compare(childNodeIterator.Current.Name, "ID") == 0)
                    {
                        pmStTemp.Id = childNodeIterator.Current.Value;
                    }
                }

                // A repeated parameter ID throws from Dictionary.Add.
                dicTemp.Add(pmStTemp.Id, pmStTemp);
            }

            List<CMain.TreeItemStruct> stTreeListeTemp = new List<CMain.TreeItemStruct>();

            // The same file is parsed a second time for the tree rows.
            pathDocument = new XPathDocument(sPath);
            navigator = pathDocument.CreateNavigator();

            nodeIterator = navigator.Select("/*/_TREE220");

            while (nodeIterator.MoveNext())
            {
                CMain.TreeItemStruct stTreeItem = default(CMain.TreeItemStruct);
                XPathNodeIterator childNodeIterator = nodeIterator.Current.SelectChildren(XPathNodeType.Element);

                while (childNodeIterator.MoveNext())
                {
                    if (String.Compare(childNodeIterator.Current.Name, "ID") == 0)
                    {
                        stTreeItem.sId = childNodeIterator.Current.Value;
                    }

                    // Element names with spaces appear with _x0020_ in the XML, the standard
                    // encoding for characters not allowed in XML names.
                    if (String.Compare(childNodeIterator.Current.Name, "Item_x0020_ID") == 0)
                    {
                        stTreeItem.sItemId = childNodeIterator.Current.Value;
                    }

                    if (String.Compare(childNodeIterator.Current.Name, "Next_x0020_ID") == 0)
                    {
                        stTreeItem.sNextId = childNodeIterator.Current.Value;
                    }

                    if (String.Compare(childNodeIterator.Current.Name, "From_x0020_Table") == 0)
                    {
                        stTreeItem.sFromTable = childNodeIterator.Current.Value;
                    }

                    if (String.Compare(childNodeIterator.Current.Name, "READ") == 0)
                    {
                        stTreeItem.sRead = childNodeIterator.Current.Value;
                    }
                    if (String.Compare(childNodeIterator.Current.Name, "WRITE") == 0)
                    {
                        stTreeItem.sWrite = childNodeIterator.Current.Value;
                    }
                }
                stTreeListeTemp.Add(stTreeItem);
            }

            CMain.TreeItemStruct temp = default(CMain.TreeItemStruct);
            GetTreeItem("0", stTreeListeTemp, out temp);
            // The walk ends at a node without a Next ID element, which is also the default struct
            // GetTreeItem returns for an unknown id.
            while (temp.sNextId != null)
            {
                if (temp.sFromTable == "_PARAMETER")
                {
                    if (temp.sRead != "" || temp.sWrite != "")
                    {
                        // A tree node pointing to a missing parameter ID throws
                        // KeyNotFoundException.
                        if (dicTemp[temp.sItemId].communicationItem != "" && dicTemp[temp.sItemId].communicationItem != null)
                            liReturn.Add(dicTemp[temp.sItemId]);
                    }
                }
                GetTreeItem(temp.sNextId, stTreeListeTemp, out temp);
            }

            return liReturn;
        }

        /// <summary>
        /// Linear search for the first tree row with the given ID; returns false and a default
        /// struct, with all strings null, when none matches.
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

            stFoundItem = default(CMain.TreeItemStruct);
            return false;
        }
    }
}
