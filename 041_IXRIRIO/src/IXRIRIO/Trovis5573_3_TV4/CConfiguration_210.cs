/*
 * Callbacks that the host calls around reading, uploading, loading, editing and writing one
 * controller configuration version. Most methods wrap the incoming item list in a CDataManager and
 * walk it with a cursor (Extract…, AddString, MoveIterator), so each callback depends on the exact
 * order and count of items configured for it. The heavier paths turn the parameter tree into a
 * memory image with ReglerAbbildGenerieren, let RENVOTIX_210 apply a cold start, interlocks, a
 * version conversion or a function-block change, and spread the image back with
 * ReglerdatenImportieren. Static state links the calls: the SPP lookup table built once from XML,
 * the conversion map saved under local application data, and one-shot flags such as
 * m_bVerriegelungenBerechnen. Edit callbacks clear that flag so the next upload pass skips its own
 * interlock computation once.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using System.Globalization;
using System.Windows;
using System.Threading;
using IXRIRIO.RENVOTIXAnbindung_210;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xx;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// Geräteoperationen der Konfigurationsversion 2.10
    /// </summary>
    public static class CConfiguration_210
    {
        #region Klasse für Arbeitsabbild "SpeicherabbildRegler"

        /// <summary>
        /// Typ des Datenabbilds
        /// </summary>
        public enum TypDatenabbild
        {
            /// <summary>
            /// The numeric values match the leading byte of the image file, which
            /// DatenabbildVonDateiAuslesen maps onto these members; a leading byte other than 0, 1
            /// or 2 leaves the default Direktverbindung in place.
            /// </summary>
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2
        }

        /// <summary>
        /// Status des Abbild-Auslesens
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            /// <summary>
            /// Callers use the image array only when the status is AllesOK; on the other two
            /// statuses DatenabbildVonDateiAuslesen leaves the array null and the callers switch to
            /// a blank image instead.
            /// </summary>
            AllesOK = 0x00,              // Aus dem Gerät wurde ein vollständiges Abbild ausgelesen
            ZeitstempelFehlerhaft = 0x01,// Vollständiges Abbild, aber der Zeitstempel ist zu alt oder in der Zukunft
            SonstigerFehler = 0x02       // Sonstiger Fehler beim Auslesen aus dem Gerät
        };

        /// <summary>
        /// Struktur zum Load Whole Device (global)
        /// </summary>
        public struct SpeicherabbildRegler
        {
            /// <summary>
            /// Result of DatenabbildVonDateiAuslesen; callers must check enStatus before reading
            /// anSpeicherabbild, because that array is only filled on success.
            /// </summary>
            public TypDatenabbild nAbbildTyp;
            /// <summary>
            /// 4096 bytes on a successful read, with the file's type byte already stripped; null
            /// when the file is missing, too old or not in the expected binary layout.
            /// </summary>
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }
        #endregion

        /// <summary>
        /// private Funktion zum Erstellen der SPP-Ergänzungstabelle
        /// Diese Funktion erstellt anhand des übergebenen Datenbankpfads die Ergänzungstabelle und vernüpft zusätzliche
        /// Listendaten mit dem Eintrag in unserer SPP-Datenbank. Diese Funktion muss 1 x pro Plugin aufgerufen werden!
        /// </summary>
        /// <param name="sPath">Modulverzeichnis</param>
        static void SPPDictionaryErzeugen(string sPath)
        {
            // The XML database is looked up one folder above the module directory; for a module
            // directory "D:\mods\x" the file opened is "D:\mods\x\..\" plus m_strDataBase, which
            // resolves to "D:\mods\" plus the file name.
            string sPath1 = sPath + @"\..\";
            XPathDocument xml = new XPathDocument(sPath1 + m_strDataBase);
            XPathNavigator navigator = xml.CreateNavigator();
            // Every element matched by this path becomes one table row; the element names of its
            // children decide which DB_ENTRY field is filled.
            XPathNodeIterator nodeIterator = navigator.Select("/_KTSPP5579/SSP_SPP_5573_3_210");

            // Neues Dictionary erstellen
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            // Both tables are replaced, not merged, so a second call discards the earlier rows.
            // The second table groups SPP ids by their Position value, because several SPP entries
            // can share one position.
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (nodeIterator.MoveNext())
            {
                DB_ENTRY entry = new DB_ENTRY();
                // Children are matched by exact, case-sensitive name; unknown children are ignored
                // and a missing child leaves its field unset.
                XPathNodeIterator nodeIteratorSets = nodeIterator.Current.SelectChildren(XPathNodeType.Element); // über alle XPath-Elemente iterieren (Index,Typ, etc.)

                while (nodeIteratorSets.MoveNext())
                {
                    if (string.Compare(nodeIteratorSets.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text; nothing here
                        // catches it, so one malformed Position aborts the whole table build.
                        entry.nPos = Convert.ToInt32(nodeIteratorSets.Current.Value);
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "Typ_SPP") == 0)
                    {
                        entry.strType = nodeIteratorSets.Current.Value;
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean accepts only the words True and False (in any letter
                        // case); a value such as "1" throws FormatException and aborts the build
                        // like a bad number.
                        entry.bOnlineRead = Convert.ToBoolean(nodeIteratorSets.Current.Value);
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "Offline-Read") == 0)
                    {
                        entry.bOfflineRead = Convert.ToBoolean(nodeIteratorSets.Current.Value);
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "Online-Write") == 0)
                    {
                        entry.bOnlineWrite = Convert.ToBoolean(nodeIteratorSets.Current.Value);
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "Offline-Write") == 0)
                    {
                        entry.bOfflineWrite = Convert.ToBoolean(nodeIteratorSets.Current.Value);
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "Online-Reset") == 0)
                    {
                        entry.bOnlineReset = Convert.ToBoolean(nodeIteratorSets.Current.Value);
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "SPP_ID") == 0)
                    {
                        entry.strSPP_ID = nodeIteratorSets.Current.Value;
                    }
                    else if (string.Compare(nodeIteratorSets.Current.Name, "ID") == 0) // unused, but exists
                    {
                        entry.strID = nodeIteratorSets.Current.Value;
                    }
                }
                // Hier wird der SubType noch separiert.
                int index = entry.strType.IndexOf(':');
                // A type such as "INT:8" is split into strType "INT" and strSubType "8"; without a
                // colon the subtype is empty. A row without a Typ_SPP child leaves strType null,
                // and the IndexOf call just above then throws.
                if (index == -1)
                {
                    entry.strSubType = "";
                }
                else
                {
                    entry.strSubType = entry.strType.Substring(index + 1);
                    entry.strType = entry.strType.Substring(0, index);
                }
                // The numeric SPP_ID is the key; Dictionary.Add throws ArgumentException on a
                // repeated id, so ids must be unique across the whole table.
                m_dbSPPTabelle.Add(Convert.ToInt32(entry.strSPP_ID), entry);
                // Ids are appended in XML order; rows (Position 10, id 5) and (Position 10, id 7)
                // give the entry for 10 the list [5, 7].
                if (m_dbEEAdrSPPIds.ContainsKey(entry.nPos))
                {
                    m_dbEEAdrSPPIds[entry.nPos].Add(int.Parse(entry.strSPP_ID));
                }
                else
                {
                    List<int> newList = new List<int>();
                    newList.Add(int.Parse(entry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(entry.nPos, newList);
                }

            }
        }

        /// <summary>
        /// werden dem Gerät die Werte gesetzt wird diese Funktion aufgerufen wenn ein ValueSetter angegeben wird
        /// Diese Funktion wird beim Einstellen der Anlagennummer der Trovis 5573 in Version 2.10 aufgerufen
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data,
                                                         IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperation)
        {
            // Any exception is caught and discarded below and the method still returns true, so a
            // failure halfway leaves only the items written up to that point changed.
            try
            {
                string str = string.Format("{0:d}", CGlobals.g_iUserLevel);

                // create a new data manager
                CDataManager dm = new CDataManager(a_data);

                // create 5573 object to find the desired data-set (CO-Data)
                CObject5573_3_210 plugInObject = new CObject5573_3_210();
                // The database user level is used while the plug-in object builds its data; it is
                // replaced later by the value read from the item stream before the tree flags are
                // set.
                plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage

                // Gemeinsame Daten extrahieren
                plugInObject.ExtractCommonData(ref dm);

                // Testen ob Anlagen geändert wurde
                if (plugInObject.conf.anlagen_nummer_intern != plugInObject.conf.anlagen_nummer_vorherige)
                {
                    // Alle Parameter auf Standardwerte der Anlage zurücksetzen
                    switch (plugInObject.conf.anlagen_nummer_intern)
                    {
                        // Only a changed plant number (intern differs from vorherige) loads that
                        // plant's defaults; an unchanged number, or a number without a case here,
                        // keeps the extracted values and goes straight to setup.
                        case 10: plugInObject.anlagen_vorgabe_10(); break;
                        case 11: plugInObject.anlagen_vorgabe_11(); break;
                        case 12: plugInObject.anlagen_vorgabe_12(); break;
                        case 13: plugInObject.anlagen_vorgabe_13(); break;
                        case 15: plugInObject.anlagen_vorgabe_15(); break;
                        case 16: plugInObject.anlagen_vorgabe_16(); break;
                        case 19: plugInObject.anlagen_vorgabe_19(); break;
                        case 20: plugInObject.anlagen_vorgabe_20(); break;
                        case 21: plugInObject.anlagen_vorgabe_21(); break;
                        case 22: plugInObject.anlagen_vorgabe_22(); break;
                        case 23: plugInObject.anlagen_vorgabe_23(); break;
                        case 30: plugInObject.anlagen_vorgabe_30(); break;
                        case 31: plugInObject.anlagen_vorgabe_31(); break;
                        case 32: plugInObject.anlagen_vorgabe_32(); break;
                        case 33: plugInObject.anlagen_vorgabe_33(); break;
                        case 35: plugInObject.anlagen_vorgabe_35(); break;
                        case 40: plugInObject.anlagen_vorgabe_40(); break;
                        case 41: plugInObject.anlagen_vorgabe_41(); break;
                        case 45: plugInObject.anlagen_vorgabe_45(); break;
                        case 100: plugInObject.anlagen_vorgabe_100(); break;
                        case 101: plugInObject.anlagen_vorgabe_101(); break;
                        case 110: plugInObject.anlagen_vorgabe_110(); break;
                        case 111: plugInObject.anlagen_vorgabe_111(); break;
                        case 112: plugInObject.anlagen_vorgabe_112(); break;
                        case 116: plugInObject.anlagen_vorgabe_116(); break;
                        case 119: plugInObject.anlagen_vorgabe_119(); break;
                    }
                }

                // Anlagenfunktionsweise setzen
                plugInObject.SetzeAnlagenFunktionsweise();

                // setup CO-Daten
                plugInObject.setup_co_daten();
                // setup PA-Daten
                plugInObject.setup_pa_daten();

                // Daten zurückspeichern
                plugInObject.UpdateCommonData(ref dm);

                // Each Extract or Add call moves the cursor one item on. Starting at item p: read
                // p, jump to p+166, write there, step back to p+1. So 166 passes copy items
                // p..p+165 onto p+166..p+331, the block directly after them, and leave the cursor
                // at p+166.
                for (int i = 0; i < 83 * 2; ++i)
                {
                    string v = dm.ExtractString();
                    dm.MoveIterator(165);
                    dm.AddString(v, 0, 2);
                    dm.MoveIterator(-166);
                }

                // Daten zurückspeichern
                plugInObject.UpdateConfData(ref dm);

                // Same copying scheme with a stride of 90: each of the 90 passes copies item p+k
                // onto p+90+k, so the 90 items after the conf data are duplicated into the next 90
                // items.
                for (int i = 0; i < 45 * 2; ++i)
                {
                    string v = dm.ExtractString();
                    dm.MoveIterator(89);
                    dm.AddString(v, 0, 2);
                    dm.MoveIterator(-90);
                }

                // Daten zurückspeichern
                plugInObject.UpdatePA1Data(ref dm);
                // The PA and sensor blocks are written one after the other from wherever the
                // previous Update call left the cursor, so their order must match the order of
                // items configured for this callback.
                plugInObject.UpdatePA2Data(ref dm);
                plugInObject.UpdatePA4Data(ref dm);
                plugInObject.UpdatePA5Data(ref dm);
                plugInObject.UpdateFuehlerData(ref dm);

                // Userlevel extrahieren
                plugInObject.m_iUserLevel = dm.ExtractInt();

                // Zugangsberechtigungen im Baum setzen
                plugInObject.UpdateTreeItems(ref dm);

                // Hinweis: bei Set_Anlage ist die Rückgabe uninteressant. wird nur über Set1 eingelesen
            }
            catch (Exception)
            {
            }

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// allgemeine Funktion nach dem Einlesen (200) 
        /// wird die Anlagennummer gelesen wird diese Funktion angesprungen.
        /// 
        /// => direkt am "Set1:" eintragen.
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            // Same steps as Set_Anlage_200 but without its try/catch and its two block-copy loops,
            // so exceptions from the plug-in object reach the host, and the blocks are written
            // back directly after one another.
            string str = string.Format("{0}", CGlobals.g_iUserLevel);

            // create a new data manager
            CDataManager dm = new CDataManager(a_data);

            // create 5573 object to find the desired data-set (common-Data)
            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage

            // Gemeinsame Daten extrahieren
            plugInObject.ExtractCommonData(ref dm);

            // Testen ob Anlagen geändert wurde
            if (plugInObject.conf.anlagen_nummer_intern != plugInObject.conf.anlagen_nummer_vorherige)
            {
                
                // Alle Parameter auf Standardwerte der Anlage zurücksetzen
                switch (plugInObject.conf.anlagen_nummer_intern)
                {
                    // Same plant table as in Set_Anlage_200; both switches must list the same
                    // plant numbers, otherwise one entry point resets defaults and the other does
                    // not.
                    case 10: plugInObject.anlagen_vorgabe_10(); break;
                    case 11: plugInObject.anlagen_vorgabe_11(); break;
                    case 12: plugInObject.anlagen_vorgabe_12(); break;
                    case 13: plugInObject.anlagen_vorgabe_13(); break;
                    case 15: plugInObject.anlagen_vorgabe_15(); break;
                    case 16: plugInObject.anlagen_vorgabe_16(); break;
                    case 19: plugInObject.anlagen_vorgabe_19(); break;
                    case 20: plugInObject.anlagen_vorgabe_20(); break;
                    case 21: plugInObject.anlagen_vorgabe_21(); break;
                    case 22: plugInObject.anlagen_vorgabe_22(); break;
                    case 23: plugInObject.anlagen_vorgabe_23(); break;
                    case 30: plugInObject.anlagen_vorgabe_30(); break;
                    case 31: plugInObject.anlagen_vorgabe_31(); break;
                    case 32: plugInObject.anlagen_vorgabe_32(); break;
                    case 33: plugInObject.anlagen_vorgabe_33(); break;
                    case 35: plugInObject.anlagen_vorgabe_35(); break;
                    case 40: plugInObject.anlagen_vorgabe_40(); break;
                    case 41: plugInObject.anlagen_vorgabe_41(); break;
                    case 45: plugInObject.anlagen_vorgabe_45(); break;
                    case 100: plugInObject.anlagen_vorgabe_100(); break;
                    case 101: plugInObject.anlagen_vorgabe_101(); break;
                    case 110: plugInObject.anlagen_vorgabe_110(); break;
                    case 111: plugInObject.anlagen_vorgabe_111(); break;
                    case 112: plugInObject.anlagen_vorgabe_112(); break;
                    case 116: plugInObject.anlagen_vorgabe_116(); break;
                    case 119: plugInObject.anlagen_vorgabe_119(); break;

                }
            }

            // setup CO-Daten
            plugInObject.setup_co_daten();
            // setup PA-Daten
            plugInObject.setup_pa_daten();

            // Daten zurückspeichern
            plugInObject.UpdateCommonData(ref dm);
            // Here the conf and PA blocks follow the common block directly, whereas Set_Anlage_200
            // copies block contents between the same calls; each entry point therefore needs its
            // own matching item layout.
            plugInObject.UpdateConfData(ref dm);
            plugInObject.UpdatePA1Data(ref dm);
            plugInObject.UpdatePA2Data(ref dm);
            plugInObject.UpdatePA4Data(ref dm);
            plugInObject.UpdatePA5Data(ref dm);
            plugInObject.UpdateFuehlerData(ref dm);

            // Userlevel extrahieren
            plugInObject.m_iUserLevel = dm.ExtractInt();

            // Zugangsberechtigungen im Baum setzen
            plugInObject.m_iUserLevel = plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage
            plugInObject.UpdateTreeItems(ref dm);

            return (CSimpleActionResult)true;
        }

        #region Language Event Handler
        /// <summary>
        /// Subscribed in UpdateAfterUpload_200 to the database's languageChangedEvent; the sender
        /// must be that IBaseDatabase, whose ModuleDirectory additional value tells setLanguageFile
        /// where the language files are.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(), db.language);
        }
        #endregion

        /// <summary>
        /// Diese Methode erzeugt das Gesamtabbild für die Komplettabfrage eines Geräts (ID9999) und hinterlegt die Daten im Parameterbaum
        /// </summary>
        /// <param name="a_data"></param>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            // Speicherabbild lesen
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The tree goes into an image, the interlocks are computed on it and the image is
            // imported back, so parameter ranges already reflect the interlocks before the image
            // is packed into parameter 9999.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);

            // alle Verriegelungen setzen
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);

            // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);

            // Parameterbaum nach Parameter-ID 9999 durchsuchen und im gefundenen Element die Daten hinterlegen
            // Header
            AppDatenaustausch.CompleteAbbildHeader header = new AppDatenaustausch.CompleteAbbildHeader();
            // Version and serial come from the tree parameters with ids 2 and 3; the ushort casts
            // keep only the low 16 bits, so a stored 70000 would become 4464.
            header.type = 5578;
            header.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            header.hwVersion = 0; // leider nicht nutzbar
            header.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            header.serialHi = 0; // leider nicht nutzbar

            // The compressed image string stored here is what the LoadFile branch of
            // UpdateAfterUpload_200 decodes again with GetAbbildFromCompressedString. This method
            // expects parameters 2, 3 and 9999 to exist; only the load path checks for 9999 first.
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(abbild.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Funktion, welche aufgerufen wird, nachdem ein Upload geschehen ist.
        /// Parameter-SPP auslesen. Anordnung im Baum bestimmen. Werte einstellen, etc. 
        /// </summary>
        /// <param name="a_data">IList<ICoreInternalCDT> Liste mit den Werten</param>
        /// <param name="a_applicationInfo">Zugriff auf Informationen zur jeweiligen Anwendung</param>
        /// <param name="a_delayedOperation">Info für DelayedOperations</param>
        /// <returns></returns>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            // Snapshot of the modified state before anything in this method writes to the tree; it
            // is compared with the state just before returning.
            bool IsModifiedOldS = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // Makes sure the folder LoadFile uses for binary files exists before any branch below
            // can load a file.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action action;
            bool bOnlineAbruf = false;

            // The SPP table is built on the first call only; every image conversion below passes
            // m_dbSPPTabelle and needs it to exist.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            try
            {
                #region OperatingModus und Aktion auslesen
                // The action from the operating mode chooses exactly one of the branches below:
                // NEW, Start, full read, memory module, file load or the normal download.
                IOperatingMode opMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;
                int userLevel = opMode.getUserLevel();
                action = opMode.getAction();
                #endregion

                #region Status Online-Indikator setzen
                IApplicationRemoteControl remoteControl2 = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
                bool bOnlineMode = remoteControl2.isOnlineMode;

                // Prüfen, ob  ONLINEINDIKATOR 
                int i = 0;
                // The loop expects an item named ONLINEINDIKATOR in the list; without one the
                // index runs past the end, the indexer throws and the outer handler rethrows.
                while (a_data[i].name != "ONLINEINDIKATOR")
                    i++;

                // Status Online-Indikator setzen
                if (bOnlineMode)
                {
                    a_data[i].intValue = 1;
                }
                else
                {
                    a_data[i].intValue = 0;
                }
                #endregion

                #region Reset von m_dKonvertierungen beim Laden eines leeren Abbilds
                // A NEW action clears the conversion map and hands a freshly created cold-start
                // image to KaltstartabbildAustausch.Speichern; the tree itself is not touched in
                // this branch.
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_210.RENVOTIXReglerKaltstart(ref reglerabbild);
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(reglerabbild.aDatentraegerabbild);
                }
                #endregion

                // On Start the load-file, read and write handlers are attached to the
                // remote-control events; each Start action attaches them once more with +=.
                if (action == TTV4Action.Start)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += LoadFile.StartLoadFileEvent;

                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += CMain.OnReadParams;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += CMain.OnWriteParams;

                    // ggf. Reset des internen Abbildes
                    if (!bOnlineMode)
                    {
                        bOnlineAbruf = true;
                        // Offline start: the tree values are replaced by the cold-start image
                        // without an interlock pass, unlike the other branches that import an
                        // image.
                        RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_210.RENVOTIXReglerKaltstart(ref reglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, m_dbSPPTabelle);
                    }
                }
                else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    #region Vollabruf + Abruf Datei
                    // The full-read request is one-shot: clearing it here sends a later Read or
                    // All action without a new request to the normal download branch at the end.
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);

                    // Lesen des vormals ausgelesenen Abbilds aus der Datei
                    CConfiguration_210.SpeicherabbildRegler datenabbild = DatenabbildVonDateiAuslesen();
                    int nVersion = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // For a firmware version below 132, or exactly 255, the byte at offset 1578 of
                    // a successfully read image is set to 131. Only that single byte is written;
                    // the byte at 1579, which BitConverter reads as the high part of the same
                    // version word, keeps its value from the file.
                    if (datenabbild.enStatus == StatusAbbildAuslesen.AllesOK && (nVersion < 132 || nVersion == 255))
                    {
                        datenabbild.anSpeicherabbild[1578] = 131;
                    }
                    // abbild now shares the array from the file instead of a copy; after a failed
                    // read that array is null, and the else branch further down replaces abbild
                    // with a blank image.
                    abbild.aDatentraegerabbild = datenabbild.anSpeicherabbild;
                    if (datenabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild abbildKon = new RENVOTIXAnbindung.Reglerabbild(1);
                        // An image taken over a direct connection is used as read. A memory-module
                        // image instead gets its head range and function-block range replaced from
                        // a cold-start image, so only the other ranges keep the module's data.
                        if (datenabbild.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                            // nichts ändern
                        }
                        else
                        {
                            RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_210.RENVOTIXReglerKaltstart(ref reglerabbild);
                            // These addresses lie inside the head range and keep the values from
                            // the file; every other byte from 512 through 749 (k = 0..237 plus
                            // 512) is taken from the cold-start image.
                            List<int> adr = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

                            // Kopfbereich aus dem Kaltstartabbild übernehmen
                            for (int k = 0; k < 238; k++)
                            {
                                int UmrechnungFB = 512;
                                if (!adr.Contains(k + UmrechnungFB)) { abbild.aDatentraegerabbild[k + UmrechnungFB] = reglerabbild.aDatentraegerabbild[k + UmrechnungFB]; }
                            }

                            if (datenabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // Small modules also get bytes 2048–2199 (152 bytes) from the
                                // cold-start image; for both module types the next copy then
                                // replaces bytes 2200–4095 (1896 bytes), which ends exactly at the
                                // end of the 4096-byte image.
                                Buffer.BlockCopy(reglerabbild.aDatentraegerabbild, 2048, abbild.aDatentraegerabbild, 2048, 152);
                            }

                            // FB ersetzen bis FB_ENDE
                            Buffer.BlockCopy(reglerabbild.aDatentraegerabbild, 2200, abbild.aDatentraegerabbild, 2200, 1896);

                            // Abbild auf Parameterbaum verteilen
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        }

                        // abbildKon receives the same array reference as abbild, not a copy;
                        // AbbilderVergleichen below compares abbild's array with whatever array
                        // abbildKon holds after RENVOTIXVersionskonvertierung returns through ref.
                        abbildKon.aDatentraegerabbild = abbild.aDatentraegerabbild;
                        RENVOTIX_210.RENVOTIXVersionskonvertierung(ref abbildKon);

                        // auf Veränderungen hin untersuchen
                        if (AbbilderVergleichen(abbild.aDatentraegerabbild, abbildKon.aDatentraegerabbild))
                        {
                            // nichts ändern
                        }
                        else
                        {
                            // The version this module expects is the default value of parameter 2;
                            // a default of "210" becomes 210 / 100.0 = 2.1, formatted as "2.10".
                            // The en-US culture keeps the dot whatever the user's culture is.
                            ITreeItem rfc = a_data[0].database.currentParameterTable.parameters[2];
                            string strRFCold = rfc.defaultValue;
                            strRFCold = string.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0:F2}", (Int32.Parse(strRFCold) / 100.0d));

                            string strMessage = "";
                            string strCaption = "";
                            string strConversion = "";
                            string strCancel = "";

                            CWPFLanguageResourceManager lngRes = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strMessage = lngRes.getString("strVersionConversionCompatible");
                            strCaption = lngRes.getString("strVersionConversionCompatibleDesc");
                            strConversion = lngRes.getString("strVersionConvertButton");
                            strCancel = lngRes.getString("strCancelButton");
                            // The device's version word is formatted the same way, so a stored 131
                            // shows as "1.31" in the dialog caption.
                            string sRFCNew = string.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0:F2}", (BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) / 100.0d));

                            // When CMain.SameDecade reports different decades, the user is asked
                            // and only the first button keeps convert true. In the same decade the
                            // conversion happens without asking, whenever the two version numbers
                            // are not equal.
                            bool convert = false;
                            // Erkennung ob gewünschte Konvertierung bevorsteht:
                            if (!CMain.SameDecade(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578), Int32.Parse(rfc.defaultValue)))
                            {
                                // andere Protokolldekade
                                convert = true;
                                // The caption's $DEVICEVERSION$ and $MODULVERSION$ placeholders
                                // are replaced with the two formatted version strings built above.
                                MessageBoxResultEx answ = CommonWPFControls.CMessageBox.Show(strMessage,
                                                                           strCaption.Replace("$DEVICEVERSION$", sRFCNew).Replace("$MODULVERSION$", strRFCold),
                                                                           a_applicationInfo.applicationTitle,
                                                                           new string[] { strConversion, strCancel },
                                                                           MessageBoxIcon.Question,
                                                                           MessageBoxDefaultButton.Button1);
                                if (answ != MessageBoxResultEx.Button1) // nicht OK geklickt
                                {
                                    convert = false;
                                }
                            }
                            else
                            {
                                // selbe Protokolldekade
                                convert = BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) != Int32.Parse(rfc.defaultValue);
                            }

                            // Accepting the conversion swaps the converted array into abbild,
                            // recomputes the interlocks on it and imports it, so the tree now
                            // holds the converted values instead of the ones read from the file.
                            if (convert)
                            {
                                // Konvertiertes Abbild auf Parameterbaum verteilen                        
                                abbild.aDatentraegerabbild = abbildKon.aDatentraegerabbild;
                                // ... Verriegelungen berechnen
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);
                                // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                                // With the flag cleared, the interlock block after this branch
                                // skips its own pass and sets the flag back to true, so the next
                                // call computes again.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {   // ..noch Probleme mit der Datei 
                        // A missing, stale or unreadable file leaves a blank image and shows a
                        // message that the consistency check is not possible; m_bConversionOnline
                        // is cleared, the same flag PreReadDirectoryOnline uses for its conversion
                        // decision.
                        abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager lngRes = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string message = "";
                        string caption = lngRes.getString("strVersionConvertButton");
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref message);
                        CommonWPFControls.CMessageBox.Show(message, caption);
                        m_bConversionOnline = false;

                    }
                    
                    // alle Verriegelungen setzen
                    if (m_bVerriegelungenBerechnen)
                    {
                        // With the flag set, the image is regenerated from the current tree,
                        // interlocks are computed and imported back; after a blank image from a
                        // failed read this is the only step that fills it.
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
                        RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);
                        // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        // nächstes mal wieder berechnen
                        m_bVerriegelungenBerechnen = true;
                    } 
                    // After the full read, every parameter flagged with a range error falls back
                    // to its default value.
                    SanityCheckGeraetAusgelesen(a_data);
                    #endregion
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    // Default-sonstiges-Wert => einmalige Meldung
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // For these six communication items a stored "0" is replaced by
                                // "2"; any exception while reading or writing one item is caught,
                                // and the loop goes on with the next item.
                                if (item.communicationItem == "178" || item.communicationItem == "181" || item.communicationItem == "184" || item.communicationItem == "361" || item.communicationItem == "364" || item.communicationItem == "367")
                                {
                                    if (item.Value == "0") // Default
                                        item.Value = "2"; // sonstiges
                                }
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.LoadFile)
                {
                    // Doppeltes ausführen der Funktion im Datenelementauslesen verhindern
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // LoadFile actions alternate on m_bEventVorLadenAbgeschlossen: the first
                        // call of a pair only sets it and clears the recompute flag, the second
                        // call does the work below and clears it again.
                        m_bEventVorLadenAbgeschlossen = true; // im nächsten Durchlauf False
                        m_bVerriegelungenBerechnen = false;   // flag wieder zürückgesetzt
                    }
                    else
                    {
                        #region Laden einer Datei bzw. Datenelementliste

                        // Set here so the distribution block further down runs, unless the
                        // complete-image path below imports the image itself and clears the flag.
                        m_bVerriegelungenBerechnen = true; // flag wird im nächsten Aufruf zurückgesetzt

                        // get loaded ID-List
                        m_bEventVorLadenAbgeschlossen = false;                // im nächsten Durchlauf True
                        ProcessedLoadedFile loadedProDataFile = LoadFile.LoadProcessedFile();
                        List<string> idList = LoadFile.GetIdListOfLoadedFile(loadedProDataFile);
                        // A file whose only id is 9999 carries the complete image. idList[0] is
                        // read before Count is checked, so an empty id list throws here, and the
                        // exception leaves the method through the outer handler.
                        if (idList[0] == "9999" && idList.Count == 1)
                        {
                            #region Komplettabfrage
                            // Wenn Komplettabfrage (Datenelementliste 9999), dann kann die Datenelement-Liste direkt gültig sein
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // Abbild aus Parameterbaum lesen (Parameter-ID 9999)
                                string strKomplettabbild9999 = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                // Inverse of ErzeugeKomplettesAbbildFuerID9999: the compressed
                                // string from parameter 9999 is decoded back into the image bytes.
                                byte[] valueArray = AppDatenaustausch.GetAbbildFromCompressedString(strKomplettabbild9999);

                                RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // The decoded bytes go to the start of a new image; a decoded
                                // array longer than the image buffer makes BlockCopy throw, a
                                // shorter one leaves the remaining bytes as the Reglerabbild
                                // constructor set them.
                                Buffer.BlockCopy(valueArray, 0, abbild.aDatentraegerabbild, 0, valueArray.Length);

                                // alle Verriegelungen setzen
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);

                                // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);

                                // Clearing the flag skips the tree-to-image pass below, which
                                // would otherwise rebuild the image from the tree that was just
                                // filled from it.
                                m_bVerriegelungenBerechnen = false;
                            }
                            #endregion
                        }

                        #region Bei Laden einer Datei, Datenelementliste auf das Reglerabbild verteilen
                        // For ordinary files, or when no parameter 9999 exists, the loaded tree
                        // values are passed through an image so that interlocks limit their
                        // ranges.
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Speicherabbild lesen
                            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);

                            // alle Verriegelungen setzen
                            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);

                            // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        }
                        #endregion
                        SanityCheckGeraetAusgelesen(a_data);
                        #endregion
                    }
                }
                else // Normaler Download vorgang
                {
                    // Offline, the tree is passed through an image so interlocks update the
                    // ranges. If an edit callback such as FB_Aendern or PA_Parameter_Aendern has
                    // just cleared the flag, this pass is skipped once and the flag set back to
                    // true.
                    if (!bOnlineMode)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Speicherabbild lesen
                            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);

                            // alle Verriegelungen setzen
                            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);

                            // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            // nächstes mal aber wieder berechnen, falls Offline-Download
                            m_bVerriegelungenBerechnen = true;
                        }

                    } // im Online-Modus / bei Vollabruf wird bereits beim Auslesen aus dem Gerät berechnet
                }
                
                // Abbild für ID9999 erstellen
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // This block runs while Globals.g_strLangCode is empty: it stores the application
                // info globally, loads the language file from the module directory and subscribes
                // languageChangedEventHandler to later language changes.
                if (Globals.g_strLangCode == string.Empty)
                {
                    Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        // Register event handler
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message + ":\r\n" + e.StackTrace);
                    }
                }

                // Set on every pass through this method that does not throw; nothing in this file
                // resets it.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception e)
            {
                throw e;
            }

            // The modified flag is cleared only when it was clear before this method and is set
            // now, so changes made by this callback alone do not mark the data as modified, while
            // earlier user changes stay marked.
            if (!(IsModifiedOldS) && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Walks every parameter item; one with FlagRangeError set loses its lower-limit,
        /// upper-limit and range-error flags and takes its default value. Parameters without a
        /// range error keep their flags and value, and directory items are skipped.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            // Sperrparameter in Algorithmenbitfeldern löschen
            TParameterFlags lock_flags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagRangeError;
            foreach (ITreeItem item in a_data)
            {
                if (item is IBaseParameter)
                {
                    if ((item.parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                    {
                        item.parameterFlags &= ~lock_flags;
                        item.parameterFlags &= ~TParameterFlags.FlagRangeError;
                        item.Value = item.defaultValue;
                    }
                } // else => Directory with Parameter-ID
            }
        }
        /// <summary>
        /// Asks the user to confirm the download, then rewrites derived items in the list (CO
        /// strings, temperature block, technical units, decimal points and special flags) before
        /// the write.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data,
                                                                  IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            int result;
            string message = "";

            #region Language String
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD",
                                                   ref message);
            #endregion

            // The dialog defaults to the second button (No); any answer other than Yes returns
            // false before the item list is touched, which stops the download.
            bool bValidation = StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(message,
                                                                       "",                                                        
                                                                       a_applicationInfo.applicationTitle,
                                                                       ProviderMessageBoxButtons.YesNo,
                                                                       ProviderMessageBoxIcon.Question,
                                                                       ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes;
            if (bValidation)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }

            if (result == 1) return (CSimpleActionResult)false;

            bool bloqueo = true;
            int i;

            float[] ix = new float[128];

            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage 

            plugInObject.ExtractCommonData(ref dm); // daten aus SPP sammeln

            plugInObject.setup_co_daten();

            string strDm;

            // copy of CO#-Data to comparable format
            byte[][] info = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // The eight three-byte info blocks are collected in this fixed order with CO3 last,
            // the same order PostEditFBArray_210 uses when it splits the hex string back into
            // blocks.
            int[] CONumbers = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; ++i)
            {
                Array.Copy(plugInObject.conf.info[CONumbers[i]], info[i], 3);
            }

            // convert and save to dictonary
            message = String.Empty;
            // Each byte becomes two uppercase hex digits, block by block (i / 3 picks the block, i
            // % 3 the byte), so 24 bytes give a 48-digit string; block bytes 0x01, 0x2A, 0xFF
            // produce "012AFF".
            for (i = 0; i < 24; i++)
            {
                strDm = String.Empty;
                strDm = string.Format("{0:X2}", info[i / 3][i % 3]);
                message = message + strDm;
            }

            // The cursor steps back three items from where ExtractCommonData left it; the CO
            // string, the CO9 string, one skipped item and the constant 1 are then written into
            // those items in order.
            dm.MoveIterator(-3);
            dm.AddString(message, 2, 0);

            message = String.Empty;

            // also save CO9-Data to dictonary
            Array.Copy(plugInObject.conf.info[CGlobals.CO9], info[0], 3);
            // Only info[0] is formatted here, because i / 3 is 0 for i < 3; after the copy above
            // it holds the CO9 bytes, giving a six-digit hex string.
            for (i = 0; i < 3; i++)
            {
                strDm = String.Empty;
                strDm = string.Format("{0:X2}", info[i / 3][i % 3]);
                message = message + strDm;
            }

            dm.AddString(message, 2, 0);

            dm.MoveIterator(1);
            dm.AddString(1, 2, 0);

            // With a mixer in the hot-water circuit the nine temperatures are taken from 18 items
            // ahead, otherwise from 9 items ahead, and written into the nine items at the current
            // position.
            bloqueo = plugInObject.WWmitMischer();

            int dmindex = 0;

            // Temperaturwerte
            if (bloqueo)
            {// Mischer im Kreis!
                dm.MoveIterator(18);
                dmindex = 18; // für späteres rücklesen
            }
            else
            {
                dm.MoveIterator(9);
                dmindex = 9; // für späteres rücklesen
            }

            for (i = 0; i < 9; i++)
            {
                ix[i] = (float)dm.ExtractFloat();
            }

            // Stepping back dmindex + 9 returns to the start: with dmindex 18 and start p, items
            // p+18..p+26 are read, the cursor goes back to p, and p..p+8 are written, leaving the
            // cursor at p+9.
            dm.MoveIterator(-dmindex - 9);
            for (i = 0; i < 9; i++)
            {
                dm.AddString(ix[i], 2, 0);
            }

            // technische Einheiten
            dm.MoveIterator(18);

            // After the temperatures the cursor moves 18 further to the start q of the
            // technical-unit groups of four items each; the pump flags below decide which group is
            // read into ix[0..3] and which into ix[4..7].
            bool bFB0003Prim = false;
            bool bFB0003Sek = false;
            bool bFB0004 = false;
            bool bFB0006 = false;
            bool bFB0008 = false;

            // Primärpumpe JA/NEIN
            bFB0003Prim = plugInObject.GetInfo(CGlobals.CO5, 10);
            bFB0003Sek = plugInObject.GetInfo(CGlobals.CO5, 11);

            // Kesselpumpe JA/NEIN
            bFB0004 = plugInObject.GetInfo(CGlobals.CO5, 13);

            // Pumpe Mischer 1
            bFB0006 = plugInObject.GetInfo(CGlobals.CO6, 11);

            // Gem. Pumpe JA/NEIN
            bFB0008 = plugInObject.GetInfo(CGlobals.CO6, 12);

            // Reading, with q as start: bFB0003Prim reads q..q+3, bFB0008 instead reads
            // q+16..q+19, bFB0003Sek reads q+4..q+7 into the second half, bFB0004 then q+8..q+11
            // into the first half, and bFB0006 instead reads q+12..q+15. Every read moves the
            // cursor back to q afterwards.
            if (bFB0003Prim)
            {
                for (i = 0; i < 4; i++) ix[i] = (float)dm.ExtractFloat();
                dm.MoveIterator(-4);
            }
            else if (bFB0008)
            {
                dm.MoveIterator(2 * 2 * 4);

                for (i = 0; i < 4; i++) ix[i] = (float)dm.ExtractFloat();
                dm.MoveIterator(-5 * 4);
            }

            if (bFB0003Sek)
            {
                dm.MoveIterator(4);
                for (i = 0; i < 4; i++) ix[i + 4] = (float)dm.ExtractFloat();
                dm.MoveIterator(-2 * 4);

                if (bFB0004)
                {
                    dm.MoveIterator(2 * 4);
                    for (i = 0; i < 4; i++) ix[i] = (float)dm.ExtractFloat();
                    dm.MoveIterator(-3 * 4);
                }
            }
            else if (bFB0006)
            {
                dm.MoveIterator(3 * 4);
                for (i = 0; i < 4; i++) ix[i + 4] = (float)dm.ExtractFloat();
                dm.MoveIterator(-4 * 4);
            }

            // Writing: the first four values go to q+20..q+23 and the second four to q+24..q+27,
            // each followed by a move back to q; the final move of 28 then leaves the cursor at
            // q+28, where the decimal-point items start.
            if (bFB0003Prim | bFB0008 | bFB0004)
            {
                dm.MoveIterator(4 * 5);
                for (i = 0; i < 4; i++)
                {
                    dm.AddString(ix[i], 2, 0);
                }
                dm.MoveIterator(-4 * 6);
            }

            if (bFB0003Sek | bFB0006)
            {
                dm.MoveIterator(6 * 4);
                for (i = 0; i < 4; i++)
                {
                    dm.AddString(ix[i + 4], 2, 0);
                }
                dm.MoveIterator(-7 * 4);
            }

            dm.MoveIterator(4 * 7);

            // Dezimalpunkte
            for (i = 0; i < 3; i++)
            {
                // Each of the three decimal-point strings is upper-cased, every 'P' becomes a
                // comma, and the result overwrites the same item (extract moves on,
                // MoveIterator(-1) returns); "1p5" becomes "1,5".
                message = dm.ExtractString();
                message = message.ToUpper();
                message = message.Replace('P', ',');
                dm.MoveIterator(-1);
                dm.AddString(message, 2, 0);
            }

            // Spezialfunktionen
            int j = dm.ExtractInt();
            int k = dm.ExtractInt();

            // The byte cast keeps only the low eight bits of the first special-function value, so
            // 0x1234 becomes 0x34. The second value is read only to move past it; the cursor then
            // goes back two items and the masked value overwrites the first.
            int iNewJ = (byte)j;
            dm.MoveIterator(-2);
            dm.AddString(iNewJ, 2, 0);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Funktion nach dem Einlesen (38#: 903, 902)
        /// die Versionsnummer wird eingelesen und abgefragt.
        ///  
        /// => direkt am "Set1:" eintragen.
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                           IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            // The first item is the version read from the device; the third and fourth items give
            // the lower and upper bound of the accepted range.
            int iGOF = dm.ExtractInt();
            int gbyyear = dm.ExtractInt();
            int iFirmVersionGA1 = dm.ExtractInt(); // GA1
            int firmwareVersionFix = dm.ExtractInt();
            int firmwareFreigegeben = dm.ExtractInt();

            dm.InitIterator();
            dm.MoveIterator(1);
            // The read version is copied into the second item before the range check, whatever the
            // outcome of that check.
            dm.AddString(iGOF, 2, 0);

            // A version outside the bounds is replaced in the first item by the first tree item's
            // default; bounds 200..215 and a read value of 230 give the default. If the default
            // does not parse, TryParse leaves iGOF at 0 and 0 is written.
            if (iGOF < iFirmVersionGA1 || iGOF > firmwareVersionFix)
            {
                // fixe Versionsnummer einsetzen
                int.TryParse(a_data[0].defaultValue, out iGOF);
                dm.InitIterator();
                dm.AddString(iGOF, 2, 0);
                return (CSimpleActionResult)true;
            }
            else
            {
                return (CSimpleActionResult)true;
            }
        }



        /**************************************************************************************
         * 
         * Spezielle Funktionen bei Parameter editieren / Wert eintragen...
         * 
         **************************************************************************************/

        /// <summary>
        /// Die Funktion dient dazu die gesetzten Einheiten für die Funktionblöcke in den
        /// anderen Funktionsbausteinen anzupassen
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            // Five three-byte rows take up to 15 bytes from the hex string; only the first row is
            // used afterwards, as the new CO9 data.
            byte[][] data = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] trennzChar = new char[3];
            CDataManager dm = new CDataManager(a_data);

            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.ExtractCommonData(ref dm);

            dm.InitIterator();

            // The hex string and the stored mode item sit 334 items after the start of the list,
            // past the common data.
            dm.MoveIterator(334);

            String strHexCode;
            bool paraMode;
            strHexCode = dm.ExtractString();
            paraMode = dm.ExtractInt() != 0;

            IApplicationRemoteControl remoteControl2 = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            // The stored mode item is read only to move past it; the remote control's online state
            // decides whether the conf block is written at the end.
            paraMode = remoteControl2.isOnlineMode;

            int count = 0;
            int iDataLength = 0;

            // Anzahl der übergebenen Byte's aus dem String herausrechnen
            count = (data.Length * data[0].Length);

            Utility.FillArray2<byte>(data, 0x00, 5, 3);
            iDataLength = strHexCode.Length / 2;

            // Two hex digits per byte, filled row by row; "0A10FF" gives the first row {0x0A,
            // 0x10, 0xFF}. An odd last digit is dropped by the integer division, more than 30
            // digits run past the fifth row and throw IndexOutOfRangeException, and a non-hex
            // digit makes Convert.ToByte throw FormatException.
            for (i = 0; i < iDataLength; i++)
            {
                string hex = strHexCode.Substring(i * 2, 2);
                data[i / 3][i % 3] = Convert.ToByte(hex, 16);
            }

            // erste 3 Byte werden in CO9 übernommen
            Array.Copy(data[0], plugInObject.conf.info[CGlobals.CO9], 3);
            // setup CO-Daten
            plugInObject.setup_co_daten();

            // zurück in Dme  schreiben
            dm.InitIterator();

            // lock is so defined that lock true = can be altered; that is why lock is defined negative in the following

            // Kreis 1
            for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
            {
                // Per circuit one item is written for each function-block number in its range (CO5
                // from F00, the others from F01), so the item count per circuit must match the
                // layout configured for this callback exactly. EnableLock gets the negated state
                // as the note above explains.
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO1, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            // Kreis 2
            for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO2, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            // Kreis 3
            for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO4, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            // Kessel
            for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO5, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            // Mischer
            for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO6, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            // Übergabe
            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO7, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            // keine FB in CO8
            // Warmwasser
            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO9, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            // alle Bloecke erledigt
            dm.MoveIterator(5);

            // Fühler
            plugInObject.UpdateFuehlerData(ref dm);

            // Online the conf block after the sensor data is rewritten as well; offline only the
            // function-block items and sensors are updated.
            if (paraMode)
            {
                // update data block
                plugInObject.UpdateConfData(ref dm);
            }

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Die Funktion dient dazu die gesetzten Funktionbausteine in die einzelnen
        /// Informationsbausteine einzutragen
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data,
                                IApplicationInfo a_applicationInfo,
                                IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            // Eight three-byte rows take up to 24 bytes (48 hex digits); this is the reverse of
            // the string CheckBeforeDownload_190 builds from the same CO order, and more than 48
            // digits throw IndexOutOfRangeException.
            byte[][] data = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] trennzChar = new char[3];
            CDataManager dm = new CDataManager(a_data);

            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.ExtractCommonData(ref dm);

            dm.InitIterator();

            dm.MoveIterator(334);

            String strHexCode;
            bool paraMode;
            strHexCode = dm.ExtractString();
            // Unlike PostEditFBArrayEx_210, here the stored mode item itself decides whether the
            // conf block is written at the end, not the online state.
            paraMode = dm.ExtractInt() != 0;

            int count = 0;
            int iDataLength = 0;

            // Anzahl der übergebenen Byte's aus dem String herausrechnen
            count = (data.Length * data[0].Length);

            Utility.FillArray2<byte>(data, 0x00, 8, 3);
            iDataLength = strHexCode.Length / 2;

            for (i = 0; i < iDataLength; i++)
            {
                string hex = strHexCode.Substring(i * 2, 2);
                data[i / 3][i % 3] = Convert.ToByte(hex, 16);
            }

            int[] CONumbers = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; ++i)
            {
                // Row i goes to the circuit at CONumbers[i], so the last three bytes (row 7) land
                // in CO3; all eight circuits are replaced, not only CO9.
                Array.Copy(data[i], plugInObject.conf.info[CONumbers[i]], 3);
            }

            // setup CO-Daten
            plugInObject.setup_co_daten();

            // zurück in Dme  schreiben
            dm.InitIterator();

            // lock is so defined that lock true = can be altered; that is why lock is defined negative in the following

            // Kreis 1
            for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
            {
                // Same write-back as in PostEditFBArrayEx_210; if the function-block ranges
                // change, both methods must change together.
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO1, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            // Kreis 2
            for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO2, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            // Kreis 3
            for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO4, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            // Kessel
            for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO5, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            // Mischer
            for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO6, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            // Übergabe
            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO7, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            // keine FB in CO8
            // Warmwasser
            for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
            {
                dm.EnableLock(!(plugInObject.GetState(CGlobals.CO9, i)));
                dm.AddString(plugInObject.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            // alle Bloecke erledigt
            dm.MoveIterator(5);

            // Fühler
            plugInObject.UpdateFuehlerData(ref dm);

            if (paraMode)
            {
                // update data block
                plugInObject.UpdateConfData(ref dm);
            }

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// FbArray (ausgehend von der SPP-DB nun wieder in andere Richtung) einstellen.
        ///
        /// Änderung hier am"Feld3:" eintragen
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data,
                                                    IApplicationInfo a_applicationInfo,
                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            // menu choice

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            int iMenuChoice = dm.ExtractInt();
            int iSpezialFlags = dm.ExtractInt();

            // With choice 0, bit 5 (value 32) is cleared when set, and ORing 0 otherwise changes
            // nothing; any non-zero choice is ORed in, so flags 0x10 and choice 0x20 give 0x30.
            if (iMenuChoice == 0)
            {
                if ((iSpezialFlags & 32) == 0)
                    iSpezialFlags |= iMenuChoice;
                else
                    iSpezialFlags &= ~32;
            }
            else
            {
                iSpezialFlags |= iMenuChoice;
            }

            string strDebugString = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iMenuChoice, iSpezialFlags);
            dm.MoveIterator(-1);
            // The result overwrites the flags item just read (one step back) and is also kept in
            // CGlobals.g_intSonderFlags_200, which PostEditWahlBA_200 writes as well.
            dm.AddString(iSpezialFlags, 2, 0);
            CGlobals.g_intSonderFlags_200 = iSpezialFlags;

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data,
                                                              IApplicationInfo a_applicationInfo,
                                                              IList<IDelayedOperation> a_delayedOperation)
        {
            // muMap turns a position into a bit number: position 9 → bit 8, 10 → bit 9, 16 → bit
            // 14; position 13 holds -1.
            int[] muMap = new int[17] {
                                        0, 1, 2, 3, 4, 5,
                                        15, 6, 7, 8, 9, 10, 11,
                                        -1, // Lücke
                                        12, 13, 14
                                        };
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int iMenuChoice = dm.ExtractInt();
            String strCaptionHex = string.Format("{0:X2}", iMenuChoice);
            // The items after the choice receive single bits as 0/1: bit 8, bit 14, bit 9, then
            // one item is skipped, bit 8 again, bit 12 (4096) and bit 13 (8192). A choice of
            // 0x1100 writes 1, 0, 0, skip, 1, 1, 0.
            dm.AddString(((iMenuChoice & (1 << (muMap[9])))) == 0 ? 0 : 1, 2, 0);
            dm.AddString(((iMenuChoice & (1 << (muMap[16])))) == 0 ? 0 : 1, 2, 0);

            dm.AddString(((iMenuChoice & (1 << (muMap[10])))) == 0 ? 0 : 1, 2, 0);
            dm.MoveIterator(1);

            dm.AddString(((iMenuChoice & (1 << (muMap[9])))) == 0 ? 0 : 1, 2, 0);

            dm.AddString((iMenuChoice & 4096) == 0 ? 0 : 1, 2, 0);
            dm.AddString((iMenuChoice & 8192) == 0 ? 0 : 1, 2, 0);

            return (CSimpleActionResult)true;
        }

        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data,
                                                             IApplicationInfo a_applicationInfo,
                                                             IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String strCount = String.Format("{0}", dm.GetCount());

            CComboEditDlg dlg = new CComboEditDlg();
            String strMenuChoice = dm.ExtractString();
            String strCaptionHex = dm.ExtractString();

            // The second item is read only to move past it; the database's current version number
            // replaces it and selects the dialog flow below (below 200 or not).
            strCaptionHex = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String strMenuText = dm.ExtractString();
            int iChangeableFlagBitNo = dm.ExtractInt();

            int iChangeableFlagAddMask = dm.ExtractInt();
            int iOffLinePump = dm.ExtractInt();
            // Items 3 to 6 hold the flag bit number, the flag mask, one more value and the
            // SonderFlags2 value, which is kept in the global as read.
            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();

            String strDebug = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200); // convert back to hex

            int iComing = 0;
            String enumKey, enumValue;
            bool bMenuFound = false;
            String strGefundenerKey; // Schlüssel in der Tabelle
            if (Int32.Parse(strCaptionHex) < 200)
            {
                // Below version 200 four items are skipped and two key/value pairs (iComing counts
                // down from 4 by 2) fill the dialog; a repeated key makes m_dataMap.Add throw, and
                // that exception is swallowed here.
                dm.MoveIterator(4); // Versions-spezifische Pumpenauswahl ignorieren 
                iComing = 4;
                while (iComing != 0)
                {
                    enumKey = dm.ExtractString();
                    enumValue = dm.ExtractString();
                    try
                    {
                        dlg.m_dataMap.Add(enumKey, enumValue);
                        if (String.Compare(enumValue, strMenuChoice) == 0)
                        {
                            bMenuFound = true;
                            strGefundenerKey = enumKey;
                        }
                    }
                    catch (ArgumentException)
                    { }
                    iComing -= 2;
                }

                if (!bMenuFound) // projekt fehlt in der alten Version
                {
                    int iMenuChoice = Int32.Parse(strMenuChoice);
                }

                dlg.m_strChoice = String.Format("{0}", strMenuChoice);
                dlg.m_strText = String.Format("{0}", strMenuText);
                // The dialog opens on the current value; only a DialogResult of true replaces
                // strMenuChoice, a cancel keeps the old value for the write at the end.
                dlg.ShowDialog();

                if (dlg.DialogResult == true)
                {
                    strMenuChoice = String.Format("{0}", dlg.m_strChoice);
                }
            }
            else
            {
                // From version 200 on the same two pairs are read without the skip, and a repeated
                // key is reported in a message box instead of ignored.
                iComing = 4;
                while (iComing != 0)
                {
                    enumKey = dm.ExtractString();
                    enumValue = dm.ExtractString();
                    try
                    {
                        dlg.m_dataMap.Add(enumKey, enumValue);
                        if (String.Compare(enumValue, strMenuChoice) == 0)
                        {
                            bMenuFound = true;
                        }
                    }
                    catch (ArgumentException e)
                    { MessageBox.Show(e.Message + ": " + e.StackTrace); }
                    iComing -= 2;
                }

                dlg.m_strChoice = String.Format("{0}", strMenuChoice);
                dlg.m_strText = String.Format("{0}", strMenuText);
                dlg.ShowDialog();

                if (dlg.DialogResult == true)    // eine echte Änderung war gewünscht
                {
                    strMenuChoice = String.Format("{0}", dlg.m_strChoice);
                    // Choosing a non-zero value clears bit 0 of SonderFlags2; choosing 0 sets it
                    // and opens a second dialog for the single mask bit iChangeableFlagBitNo,
                    // filled from the next two pairs of items.
                    if (Int32.Parse(strMenuChoice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1; // wechsel auf Tarifpumpe
                        // The current bit is shown as "0" or "1"; bit number 3 with mask 0x0008
                        // shows "1", with mask 0x0004 it shows "0".
                        String strBitChoice = String.Format("{0}", ((iChangeableFlagAddMask & (1 << iChangeableFlagBitNo)) == 0 ? 0 : 1)); //0 oder 1

                        string strDebugString = String.Format("{0}  {1:X4}", strBitChoice, iChangeableFlagAddMask);

                        iComing = 4;
                        bMenuFound = false;
                        dlg = new CComboEditDlg();
                        dlg.m_dataMap.Clear();
                        while (iComing != 0)
                        {
                            enumKey = dm.ExtractString();
                            enumValue = dm.ExtractString();
                            try
                            {
                                dlg.m_dataMap.Add(enumKey, enumValue);
                                if (String.Compare(enumValue, strBitChoice) == 0)
                                {
                                    bMenuFound = true;
                                }
                            }
                            catch (ArgumentException e)
                            { MessageBox.Show(e.Message + ": " + e.StackTrace); }
                            iComing -= 2;
                        }

                        dlg.m_strChoice = String.Format("{0}", strBitChoice);
                        dlg.m_strText = String.Format("{0}", strMenuText);
                        dlg.ShowDialog();

                        if (dlg.DialogResult == true)
                        {
                            strBitChoice = String.Format("{0}", dlg.m_strChoice);

                            strDebugString = string.Format("user choice={0}", strBitChoice);
                            int iChoice = Int32.Parse(strBitChoice); // 0 oder 1
                            if (iChoice == 0)
                            {
                                // A chosen 0 clears the bit, any other value sets it; the new mask
                                // is written to item 4, the item it was read from.
                                iChangeableFlagAddMask &= ~(1 << iChangeableFlagBitNo);
                            }
                            else
                            {
                                iChangeableFlagAddMask |= (1 << iChangeableFlagBitNo);
                            }
                            dm.InitIterator();
                            dm.MoveIterator(4);
                            dm.AddString(iChangeableFlagAddMask, 2, 0);
                        }
                    }
                }

            }
            // The choice is written to item 0; after that write the cursor is at item 1, so moving
            // 5 writes SonderFlags2 back to item 6, where it was read.
            dm.InitIterator();
            dm.AddString(strMenuChoice, 2, 0);
            dm.MoveIterator(5);
            dm.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);

            strDebug = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200); // convert back to hex
            return (CSimpleEditActionResult)true;
        }

        #region Konvertierungen eingeben

        /// <summary>
        /// Konvertiert die Schleichmengenbegrenzung/Defektanzeige/Flowratemonitor gemäß der im Konverter gespeicherten MenuChoice - Liste
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <returns></returns>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String strMenuValue = dm.ExtractString();
            String strCaptionHex = dm.ExtractString();
            strCaptionHex = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strDebug = string.Format("Value To Convert({0}", strMenuValue);

            int iSearchNo;
            String enumKey = String.Empty;
            String enumValue = String.Empty;
            String strTEMPMenuValue;
            bool bMenuFound = false;
            // iSearchNo starts at the item count, but both branches reset it to 4, so exactly two
            // key/value pairs are searched.
            iSearchNo = dm.GetCount();

            dm.MoveIterator(1); // Versionsspezifische Pumpenauswahl ignorieren

            // Below version 200 four more items are skipped before the pairs, the same split by
            // version as in EditSchleichMengBegr.
            if (Int32.Parse(strCaptionHex) < 200)
            {
                dm.MoveIterator(4);
                iSearchNo = 4;
            }
            else
            {
                iSearchNo = 4;
            }

            while (iSearchNo != 0)
            {
                enumKey = dm.ExtractString();
                enumValue = dm.ExtractString();
                strTEMPMenuValue = enumValue;
                // The raw value is matched against the second item of each pair, and a hit returns
                // the first item; pairs ("Aus","0"),("Ein","1") turn raw "1" into "Ein". Without a
                // hit the raw value is returned unchanged.
                if (strTEMPMenuValue.CompareTo(strMenuValue) == 0)
                {
                    bMenuFound = true;
                    break;
                }
                iSearchNo -= 2;
            }
            if (bMenuFound)
            {
                strDebug = string.Format("Value({0})   {1} --> {2}", strMenuValue, enumKey, enumValue);
                strMenuValue = enumKey;
            }

            TConvertInResult result = new TConvertInResult();
            result.iconIndex = -1;

            result.Value = strMenuValue;

            return (result);
        }

        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String strMenuValue = dm.ExtractString();
            String strCaptionHex = dm.ExtractString();
            strCaptionHex = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strDebug = string.Format("Value To Convert({0}", strMenuValue);

            int iSearchNo;

            String enumKey = String.Empty;
            String enumValue = String.Empty;
            String strTEMPMenuValue;
            bool bMenuFound = false;
            iSearchNo = dm.GetCount();

            dm.MoveIterator(1); // Versionsspezifische Pumpenauswahl ignorieren

            if (Int32.Parse(strCaptionHex) < 200)
            {
                dm.MoveIterator(4);
                iSearchNo = 4;
            }
            else
            {
                iSearchNo = 4;
            }

            while (iSearchNo != 0)
            {
                enumKey = dm.ExtractString();
                enumValue = dm.ExtractString();
                // Reverse of ConvertSchleichMengBegrToProcessed: the shown text is matched against
                // the key and the paired value is returned, so "Ein" becomes "1"; text without a
                // match is returned as it is.
                strTEMPMenuValue = enumKey;
                if (strTEMPMenuValue.CompareTo(strMenuValue) == 0)
                {
                    bMenuFound = true;
                    break;
                }
                iSearchNo -= 2;
            }

            strDebug = string.Format(" Reverse Value({0})  {1} --> {2}", strMenuValue, enumKey, enumValue);
            if (bMenuFound)
            {
                strMenuValue = enumValue;
            }

            return (strMenuValue);
        }

        #endregion 

        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data,
                         IApplicationInfo a_applicationInfo,
                         IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage
            plugInObject.ExtractCommonData(ref dm);

            int iOffLinePump = dm.ExtractInt();
            int iMenuChoice = dm.ExtractInt(); // wir interessieren uns nur für das 2.Bit

            // Only bit 1 (value 2) is changed: with a non-zero pump setting it is cleared when
            // set, with 0 it is set. 0x07 becomes 0x05 with pump 1 and stays 0x07 with pump 0.
            if (iOffLinePump != 0)
            {
                if ((iMenuChoice & 2) == 0)
                    iMenuChoice |= 0;
                else
                    iMenuChoice &= ~2;
            }
            else
            {
                iMenuChoice |= 2;
            }

            // Shared with PostEditAnaBin, which writes the same global.
            CGlobals.g_intSonderFlags_200 = iMenuChoice;

            // setup CO-Daten
            plugInObject.setup_co_daten();
            // Daten zurückspeichern
            plugInObject.UpdateCommonData(ref dm);

            // The result goes one item after the position where UpdateCommonData leaves the
            // cursor; that position must be the menu-choice item for this write to land correctly.
            dm.MoveIterator(1);
            dm.AddString(iMenuChoice, 2, 0);

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data,
                                                                   IApplicationInfo a_applicationInfo,
                                                                   IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            float rfc = (float)dm.ExtractFloat();
            // The first item is read only to move past it; the database version replaces it for
            // the checks below.
            rfc = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int checkSchleichTODO = dm.ExtractInt();
            // From version 200 on, a zero check value needs no change and the method returns at
            // once.
            if (checkSchleichTODO == 0 && rfc >= 200)
            {
                return (CSimpleActionResult)true;
            }
            else
            {
                // Wert ist gegenüber RFC 190 nun in einem  bit codiert...
                dm.MoveIterator(1);
                // Following items: one skipped, then the flag bit number, the flag mask, an extra
                // value and iWidth, the number of items to fill after it.
                int iChangeableFlagBitNo = dm.ExtractInt();
                int iChangeableFlagAddMask = dm.ExtractInt();
                int iZusatzWert = dm.ExtractInt();
                int iWidth = dm.ExtractInt();


                if (rfc >= 200)
                {
                    // From version 200 on the check value is taken from the mask bit: mask 0x0004
                    // with bit number 2 gives 1. Below 200 the item value is used, and the mask
                    // bit is then set to match it.
                    checkSchleichTODO = ((iChangeableFlagAddMask & (1 << iChangeableFlagBitNo))) == 0 ? 0 : 1;
                }

                String strDebugChoice;
                if (iWidth != 0)
                {
                    strDebugChoice = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, checkSchleichTODO);
                }

                // iWidth copies of the check value go into the items directly after the iWidth
                // item; 0 writes nothing.
                for (int i = 0; i < iWidth; i++)
                {
                    dm.AddString(checkSchleichTODO, 2, 0);
                }

                if (checkSchleichTODO == 0)
                {
                    iChangeableFlagAddMask &= ~(1 << iChangeableFlagBitNo);
                }
                else
                {
                    iChangeableFlagAddMask |= (1 << iChangeableFlagBitNo);
                }

                // The bit goes as 0/1 into item 2 (the skipped item) and the mask back into item
                // 4, where it was read; the cursor ends at item 7.
                dm.InitIterator();
                dm.MoveIterator(2);
                dm.AddString(((iChangeableFlagAddMask & (1 << iChangeableFlagBitNo)) == 0) ? 0 : 1, 2, 0);
                dm.MoveIterator(1);
                dm.AddString(iChangeableFlagAddMask, 2, 0);
                dm.MoveIterator(2);
                strDebugChoice = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iChangeableFlagAddMask, checkSchleichTODO);

                return (CSimpleActionResult)true;
            }
        }

        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data,
                                                                       IApplicationInfo a_applicationInfo,
                                                                       IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int iMenuChoice = dm.ExtractInt();
            int iHidden = dm.ExtractInt();
            // The hidden item is read only to move past it; the database user level replaces it,
            // and levels 1 and 3 switch on g_intExtKurzAdap_200.
            iHidden = a_applicationInfo.getDatabase().userLevel;

            // Only bit 5 (32) of the choice is kept for the item after the hidden one; the choice,
            // with bit 0 added at user levels 1 and 3, then overwrites item 0. Choice 0x21 at
            // level 2 writes 32, then 0x21.
            int lRetValue = (iMenuChoice & 32) == 0 ? 0 : 32;

            switch (iHidden)
            {
                case 1:
                case 3:
                    {
                        CGlobals.g_intExtKurzAdap_200 = 1;
                    }
                    break;
                default:
                    {
                        CGlobals.g_intExtKurzAdap_200 = 0;
                    }
                    break;
            }

            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                iMenuChoice |= CGlobals.g_intExtKurzAdap_200;
            }

            dm.AddString(lRetValue, 2, 0);
            dm.InitIterator();
            dm.AddString(iMenuChoice, 2, 0);
            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            int iSchalter = dm.ExtractInt();

            CGlobals.g_intTarifUmSchaltung_200 = iSchalter;

            // Values 129 and 130 collapse to 128, 1 and 2 to 0, and the normalised value
            // overwrites the item just read; any other value is only stored in the global.
            if (CGlobals.g_intTarifUmSchaltung_200 == 129
                || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1
                     || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            String strHexCode;
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            strHexCode = dm.ExtractString();
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// die generelle Funktion verändert FO, FR, TS, F6, F7 in der Pumpensteuerung
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();

            // Item 1 receives bit 0 of the flags (0x0D gives 1); the whole value stays in
            // CGlobals.g_intSonderFlags2_200, which EditSchleichMengBegr also reads and writes.
            dm.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data,
                                                                     IApplicationInfo a_applicationInfo,
                                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            CGlobals.g_intStartZeit_200 = dm.ExtractInt();
            CGlobals.g_intStopZeit_200 = dm.ExtractInt();

            // Equal start and stop times pass false to EnableLock, different times pass true;
            // following the lock note in PostEditFBArray_210, true means the item may be changed.
            dm.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int iUseLeistungFlow = dm.ExtractInt();
            double dGrenzWert = dm.ExtractFloat(); // wenn oben der Haken gesetzt ist wird in diesem Wert die Flowrate geändert ist er nicht gesetzt ist es die Leistung

            // The int cast cuts off the fraction, so 12.9 is stored as 12; the first item decides
            // which global receives the value.
            if (iUseLeistungFlow != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dGrenzWert;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dGrenzWert;

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Methode zum kaskadierenden Einlesen der Schleichmengenbegrenzung aus dem Gerät. Dies ist je nach Geräteversion unterschiedlich
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            float rfc = (float)dm.ExtractFloat();
            int checkSchleichTODO = dm.ExtractInt();
            // Mirrors PostEditSchleichMengBegr with the early return reversed (non-zero check from
            // version 200 on), and the version taken from the first item instead of from the
            // database.
            if (checkSchleichTODO != 0 && rfc >= 200)
            {
                return (CSimpleActionResult)true;
            }
            else
            {
                // Wert ist gegenüber RFC 190 nun in einem  bit codiert...
                dm.MoveIterator(1);
                int iChangeableFlagBitNo = dm.ExtractInt();
                int iChangeableFlagAddMask = dm.ExtractInt();
                int iZusatzWert = dm.ExtractInt();
                int iWidth = dm.ExtractInt();

                if (rfc >= 200)
                {
                    checkSchleichTODO = ((iChangeableFlagAddMask & (1 << iChangeableFlagBitNo))) == 0 ? 0 : 1;
                }

                String strDebugChoice;
                if (iWidth != 0)
                {
                    strDebugChoice = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), checkSchleichTODO);
                }

                for (int i = 0; i < iWidth; i++)
                {
                    dm.AddString(checkSchleichTODO, 2, 0);
                }

                if (checkSchleichTODO == 0)
                {
                    iChangeableFlagAddMask &= ~(1 << iChangeableFlagBitNo);
                }
                else
                {
                    iChangeableFlagAddMask |= (1 << iChangeableFlagBitNo);
                }

                dm.InitIterator();
                dm.MoveIterator(2);
                dm.AddString(((iChangeableFlagAddMask & (1 << iChangeableFlagBitNo)) == 0) ? 0 : 1, 2, 0);
                dm.MoveIterator(1);
                dm.AddString(iChangeableFlagAddMask, 2, 0);
                // Unlike the edit variant, the extra value is written too, back into item 5
                // directly after the mask.
                dm.AddString(iZusatzWert, 2, 0);
                strDebugChoice = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iChangeableFlagAddMask, checkSchleichTODO);

                return (CSimpleActionResult)true;
            }
        }


        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data,
                                                                      IApplicationInfo a_applicationInfo,
                                                                      IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                // create a new data manager
                CDataManager dm = new CDataManager(a_data);

                // create 5573 object to find the desired data-set (common-Data)
                CObject5573_3_210 plugInObject = new CObject5573_3_210();

                // Gemeinsame Daten extrahieren
                plugInObject.ExtractCommonData(ref dm);

                // setup CO-Daten
                plugInObject.setup_co_daten();
                // Daten zurückspeichern
                plugInObject.UpdateCommonData(ref dm);

                int iOffLinePump = dm.ExtractInt();
                int iReadingMode = dm.ExtractInt();
                iReadingMode &= 0x0F; // nur die unteren 4 Bits sind relevant

                dm.MoveIterator(-1);
                // The masked mode overwrites its own item, so 0x23 becomes 3.
                dm.AddString(iReadingMode, 0, 16388);

                // EnableLock gets false (not changeable) only when the pump value is 2, the mode
                // is 1 and CO6 F10 is set; every other combination passes true.
                dm.EnableLock(!(iOffLinePump == 2 && iReadingMode == 1) || !plugInObject.GetInfo(CGlobals.CO6, CGlobals.F10));

                return (CSimpleActionResult)true;
            }
            catch (Exception ee)
            {
                String entry = "PostEditWMZ1ReadingMode_190: ";
                entry += ee.Message;
                MessageBox.Show(entry);
                return (CSimpleActionResult)false;
            }
        }

        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                         IApplicationInfo a_applicationInfo,
                                                                         IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                // create a new data manager
                CDataManager dm = new CDataManager(a_data);
                dm.InitIterator();

                bool bExtraSensor = dm.ExtractInt() != 0;
                int iSonderfeld = dm.ExtractInt();
                int iNewWmzSetting = dm.ExtractInt();

                CGlobals.g_intTarifUmSchaltung_200 = iNewWmzSetting;

                if (bExtraSensor)
                {
                    // With the extra sensor, the low bytes of the special field and the new
                    // setting are ORed and overwrite the setting item: 0x80 | 0x01 gives 0x81.
                    // Without it, the normalisation from PostWriteWMZ1TarUmSchaltung_200 applies.
                    iNewWmzSetting = (byte)iSonderfeld | (byte)CGlobals.g_intTarifUmSchaltung_200; // Sonderfeld und neue WMZ-Einstellung verknüpfen
                    dm.MoveIterator(-1);
                    dm.AddString(iNewWmzSetting, 2, 0);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129
                        || CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        dm.MoveIterator(-1);
                        dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1
                             || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        dm.MoveIterator(-1);
                        dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }

                return (CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                String str = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show(str);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// Methode zum setzen der FlowRate.
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            bool checkFB0003Prim = false;
            bool checkFB0003Sek = false;
            bool checkFB0004 = false;
            bool checkFB0006 = false;
            bool checkFB0008 = false;
            bool OfflineMode = false;
            bool paraMode = false;
            int i;

            double[] ix = new double[8];

            CDataManager dm = new CDataManager(a_data);

            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.m_iUserLevel = plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage
            plugInObject.ExtractCommonData(ref dm); // daten aus SPP sammeln

            // setup CO-Daten
            plugInObject.setup_co_daten();

            // Primärpumpe JA/NEIN
            checkFB0003Prim = plugInObject.GetInfo(CGlobals.CO5, 10);
            checkFB0003Sek = plugInObject.GetInfo(CGlobals.CO5, 11);

            // Kesselpumpe JA/NEIN
            checkFB0004 = plugInObject.GetInfo(CGlobals.CO5, 13);

            // Pumpe Mischer 1
            checkFB0006 = plugInObject.GetInfo(CGlobals.CO6, 11);

            // Gemeinsame Pumpe JA/NEIN
            checkFB0008 = plugInObject.GetInfo(CGlobals.CO6, 12);

            paraMode = dm.ExtractInt() != 0;

            IApplicationRemoteControl remoteControl2 = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            paraMode = remoteControl2.isOnlineMode;
            OfflineMode = dm.ExtractInt() != 0;
            // The first mode item is read and then replaced by the online state; with the second
            // item, paraMode stays false only when offline with a non-zero second item, and then
            // nothing is written.
            paraMode = paraMode || !OfflineMode;
            if (paraMode)
            {
                // From the cursor r after the two mode items, r+20..r+27 are read, the offsets at
                // which CheckBeforeDownload_190 writes its two four-value groups.
                dm.MoveIterator(5 * 4);
                for (i = 0; i < 8; i++)
                {
                    ix[i] = (float)dm.ExtractFloat();
                }

                // The second value of each group is taken as the power limit and the flow limit,
                // with the fraction cut off.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)ix[0 + 1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)ix[4 + 1];

                // Back at r, the values are copied out in the reverse direction of
                // CheckBeforeDownload_190: first group to r..r+3 (checkFB0003Prim), second to
                // r+4..r+7 (checkFB0003Sek), then first to r+8..r+11 (checkFB0004) or second to
                // r+12..r+15 (checkFB0006).
                dm.MoveIterator(-7 * 4);

                if (checkFB0003Prim)
                {
                    for (i = 0; i < 4; i++) dm.AddString(ix[i], 2, 0);
                    dm.MoveIterator(-4);
                }

                if (checkFB0003Sek)
                {
                    dm.MoveIterator(4);
                    for (i = 0; i < 4; i++) dm.AddString(ix[i + 4], 2, 0);
                    dm.MoveIterator(-2 * 4);

                    if (checkFB0004)
                    {
                        dm.MoveIterator(2 * 4);
                        for (i = 0; i < 4; i++) dm.AddString(ix[i], 2, 0);
                        dm.MoveIterator(-3 * 4);
                    }
                }
                else if (checkFB0006)
                {
                    dm.MoveIterator(3 * 4);
                    for (i = 0; i < 4; i++) dm.AddString(ix[i + 4], 2, 0);
                    dm.MoveIterator(-4 * 4);
                }
            }
            else
                return (CSimpleActionResult)true;

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                // create a new data manager
                CDataManager dm = new CDataManager(a_data);

                // create 5573 object to find the desired data-set (common-Data)
                CObject5573_3_210 plugInObject = new CObject5573_3_210();

                // Gemeinsame Daten extrahieren
                plugInObject.ExtractCommonData(ref dm);

                // setup CO-Daten
                plugInObject.setup_co_daten();
                // Daten zurückspeichern
                plugInObject.UpdateCommonData(ref dm);

                int iOffLinePump = dm.ExtractInt();
                int iModelCode = dm.ExtractInt();


                // A pump value outside 2..5 is replaced: the model code is written to item 142 and
                // also used as the pump value for the lock test below.
                if (iOffLinePump < 2 || iOffLinePump > 5)
                {
                    dm.InitIterator();
                    dm.MoveIterator(142);
                    dm.AddString(iModelCode, 2, 1);
                    iOffLinePump = iModelCode;
                }
                // Items 143 and 144 are skipped so the eco mode is read from item 145.
                dm.InitIterator();
                dm.MoveIterator(143);
                dm.MoveIterator(2);
                int iEcoMode = dm.ExtractInt();
                // Same lock rule as in PostEditWMZ1ReadingMode_210, with the eco mode in place of
                // the reading mode.
                dm.EnableLock(!(iOffLinePump == 2 && iEcoMode == 1) || !plugInObject.GetInfo(CGlobals.CO6, CGlobals.F10));

                return (CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                String entry = "PostEditWMZ1ModelCode_190: ";
                entry += e.Message;
                MessageBox.Show(entry);
                return (CSimpleActionResult)false;
            }
        }

        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data,
                                                              IApplicationInfo a_applicationInfo,
                                                              IList<IDelayedOperation> a_delayedOperation)
        {
            bool checkBloqueoReglerkreis13 = true;
            bool paraMode = false;
            bool OfflineMode = false;
            int i;

            float[] ix = new float[9];

            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 plugInObject = new CObject5573_3_210();
            plugInObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel; // Userlevelabfrage

            plugInObject.ExtractCommonData(ref dm); // daten aus SPP sammeln

            // setup CO-Daten
            plugInObject.setup_co_daten();

            // Warmwasser JA/NEIN
            bool hasWW = plugInObject.GetInfo(CGlobals.CO9, CGlobals.F08);

            // Gibt es Mischer im Kreis
            checkBloqueoReglerkreis13 = plugInObject.WWmitMischer();

            IApplicationRemoteControl remoteControl2 = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            OfflineMode = remoteControl2.isOnlineMode;

            paraMode = dm.ExtractInt() != 0;

            int iTemperaturBytenummerVersatz = 0;

            // With the mode item set, the nine-value copy from CheckBeforeDownload_190 runs:
            // values from 18 (mixer) or 9 items ahead are written into the nine items at the
            // cursor.
            if (paraMode)
            {
                if (checkBloqueoReglerkreis13)
                {// Mischer im Kreis!
                    dm.MoveIterator(18);
                    iTemperaturBytenummerVersatz = 18; // für späteres rücklesen
                }
                else
                {
                    dm.MoveIterator(9);
                    iTemperaturBytenummerVersatz = 9; // für späteres rücklesen
                }

                for (i = 0; i < 9; i++)
                {
                    ix[i] = (float)dm.ExtractFloat();
                }

                dm.MoveIterator(-iTemperaturBytenummerVersatz - 9);
                for (i = 0; i < 9; i++)
                {
                    dm.AddString(ix[i], 2, 0);
                }
            }
            else
            {
                // Otherwise the copy runs the other way: the nine items at the cursor c are read
                // and written to c+18..c+26 with a mixer, or to c+9..c+17 without one.
                for (i = 0; i < 9; i++)
                {
                    ix[i] = (float)dm.ExtractFloat();
                }

                if (checkBloqueoReglerkreis13)
                {
                    dm.MoveIterator(9);
                }
                else
                {
                    dm.MoveIterator(0);
                }

                for (i = 0; i < 9; i++)
                {
                    dm.AddString(ix[i], 2, 0);
                }

                return (CSimpleActionResult)true;
            }

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data,
                                                             IApplicationInfo a_applicationInfo,
                                                             IList<IDelayedOperation> a_delayedOperation)
        {
            return (CSimpleActionResult)true;
        }


        /// <summary>
        /// Auswahldialog für den Vorrangparameter (nur die möglichen Regelkreise werden angeboten)
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {

            // Keys are bit masks of the circuits: 1 = RK1, 2 = RK2, 4 = RK3, 8 = TWW, and every
            // other key is the sum of its parts, such as 5 = RK1 + RK3.
            Dictionary<String, String> reglerkreise = new Dictionary<string, string>() {
                {"1",  "RK1"},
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

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String menuChoice = dm.ExtractString();

            int regelkreise = 0;
            RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data,
                                                reglerabbild,
                                                m_dbSPPTabelle);
            // regelkreise receives the mask of circuits that may take priority in the current
            // image.
            RENVOTIX_210.RENVOTIXRangeVorrangRegelkreisBestimmen(ref reglerabbild, ref regelkreise);

            CComboEditDlg dlg = new CComboEditDlg();// ComboBox and LED-Matrix
            for (int i = 0; i <= regelkreise; ++i)
            {
                // Only non-empty subsets of that mask are offered: i must share a bit with the
                // mask and have no bit outside it, so mask 5 offers 1, 4 and 5. A mask above 15
                // would ask the table for a missing key and throw.
                if (((i & regelkreise) > 0) && ((i & (~regelkreise)) == 0))
                {
                    dlg.m_dataMap.Add(reglerkreise[i.ToString()], i.ToString());
                }
            }
            dlg.m_strChoice = String.Format("{0}", menuChoice);
            dlg.m_strText = String.Format("{0}", a_data[0].name);

            // Dialog anzeigen
            if (dlg.ShowDialog() == true)
            {
                menuChoice = String.Format("{0}", dlg.m_strChoice);
            }

            // The chosen value overwrites item 0, which the extract just moved past.
            dm.MoveIterator(-1);
            dm.AddString(menuChoice, 2, 0);

            return (CSimpleEditActionResult)true;
        }



        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                dm.InitIterator();
                String strMenuValue = dm.ExtractString();
                String strFunctionChoice = dm.ExtractString();
                String strDebug = strMenuValue + ", " + strFunctionChoice;
                int iCount = dm.GetCount();
                strDebug = strDebug + iCount.ToString() + ", ";

                // The first two items are the value and the function choice; the rest are scanned
                // as key/value pairs while at least two remain, and a value without a match shows
                // as "Rk1".
                iCount = iCount - 2;
                String strEnumKey = String.Empty;
                String strEnumValue = String.Empty;
                String strTEMPMenuValue = strEnumKey;
                strTEMPMenuValue = strEnumValue;
                strEnumKey = strEnumValue;
                bool bMenuFound = false;

                while (iCount >= 2)
                {
                    strEnumKey = dm.ExtractString();//Enum
                    strEnumValue = dm.ExtractString();//Value
                    strDebug = strDebug + "(" + strEnumKey + ", " + strEnumValue + "), ";
                    strTEMPMenuValue = strEnumValue;
                    if (String.Compare(strTEMPMenuValue, strMenuValue) == 0)
                    {
                        bMenuFound = true;
                        break;
                    }
                    iCount -= 2;
                }
                if (bMenuFound)
                {
                    result.Value = strEnumKey;
                }
                else
                {
                    result.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return result;
        }

        public static String ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String value = dm.ExtractString();

            int iCount = dm.GetCount();
            // After the first item the counter holds the number of pair items, and the loop ends
            // only when it reaches exactly 0, so those items must form complete pairs. A matched
            // key returns its value; otherwise the input is returned unchanged.
            iCount = iCount - 1;

            String enumKey = String.Empty;
            String enumValue = String.Empty;
            String strTEMPMenuValue = enumKey;
            strTEMPMenuValue = enumValue;
            enumKey = enumValue;
            bool bMenuFound = false;
            while (iCount != 0)
            {
                enumKey = dm.ExtractString();
                enumValue = dm.ExtractString();
                strTEMPMenuValue = enumKey;
                if (String.Compare(strTEMPMenuValue, value) == 0)
                {
                    bMenuFound = true;
                    break;
                }
                iCount -= 2;
            }

            if (bMenuFound)
            {
                value = enumValue;
            }

            return value;
        }


        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            // Copies the integer of item 0 into item 1 unchanged.
            int iValue = dm.ExtractInt();
            dm.AddString(iValue, 2, 0);

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data,
                                                     IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            int iAktFb = 0;
            int j = 0;
            int iCO = 0;
            int iFBNummer2AenderungStart = 0;
            int i = 0;

            ITreeItem THELockParameter = a_data[0];
            // The first item is the changed terminal parameter; it is taken out so the rest of the
            // list is the tree given to the image conversion, and only its id is used afterwards.
            a_data.RemoveAt(0); // ersten Parameter entfernen

            IBaseParameter baseParameter = (IBaseParameter)THELockParameter;

            // 1. Teil: Prüfen, ob  STARTREGLERABBILD 
            while (true)
            {
                // The list must contain an item named STARTREGLERABBILD; i ends one past it, where
                // the search for the terminal starts.
                if (a_data[i++].name == "STARTREGLERABBILD")
                    break;
            }

            // 2. Teil: Prüfen, ob die betroffene Klemme gefunden wird
            for (j = i; j < a_data.Count; ++j)
            {
                // Directory entries are recognised by a type name containing DIRECTORYTABLE;
                // casting other items to IBaseParameter inside try skips items that are not
                // parameters.
                if (!a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (baseParameter.id == ((IBaseParameter)a_data[j]).id)
                            break;
                    }
                    catch (Exception) { }
                }
            }

            // Wurde die Klemme im Parameterbaum gefunden?
            if (j == a_data.Count)
                return (CSimpleActionResult)true; // Klemme wurde nicht gefunden

            iFBNummer2AenderungStart = j;

            // 3. Teil: Suche nach Directory in dme
            while (true)
            {
                // Walking back from the terminal to the nearest directory, each FBPARAMETERANFANG
                // marker passed adds one to iAktFb; three markers in between give iAktFb 3.
                // Meeting ANFANGWMZCONVERSION ends the method without any change.
                --j;
                if (a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                if (a_data[j].name == "FBPARAMETERANFANG")
                    ++iAktFb;

                if (a_data[j].name == "ANFANGWMZCONVERSION")
                    return (CSimpleActionResult)true; // no parameter change needed
            }
            // The item right after the directory is named with the CO number; a non-numeric name
            // makes Convert.ToInt32 throw FormatException.
            iCO = Convert.ToInt32(a_data[j + 1].name);

            // 4. Teil: Feldbaustein-Aenderung durchführen
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data,
                                    abbild,
                                    m_dbSPPTabelle);

            RENVOTIX_210.QCAFBAendern(ref abbild, iCO, iAktFb);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            // Clearing the flag makes the next normal offline pass in UpdateAfterUpload_200 skip
            // its interlock computation once, since the import here is already current.
            m_bVerriegelungenBerechnen = false;

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data,
                IApplicationInfo a_applicationInfo,
                IList<IDelayedOperation> a_delayedOperation)
        {
            // mit der Änderung der Anlage wird ein vollständiges Abbild erstellt
            // und dieses mit der Routine bearbeitet, die auch nach dem Starten der TV4 ausgeführt wird
            // auf diese Art und Weise werden die abhängigen Plugin-Parameter nachgejustiert

            // Abbild mit Default-Daten erstellen
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // Unlike FB_Aendern, the image starts from cold-start data before the tree is copied
            // in, and no interlocks are computed after RENVOTIXAnlageAendern.
            RENVOTIX_210.RENVOTIXReglerKaltstart(ref abbild);

            // parameterbaum in abbild hineinkopieren
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data,
                                    abbild,
                                    m_dbSPPTabelle);

            // Änderung an der Anlage vornehmen
            RENVOTIX_210.RENVOTIXAnlageAendern(ref abbild);

            // komplettabbild auf parameterbaum verteilen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            return (CSimpleActionResult)true;
        }


        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            int iAktFb = 0;
            int j = 0;
            int iCO = 0;
            int iFBNummer2AenderungStart = 0;
            int i = 0;
            int iPar2Anpassen = 0;

            ITreeItem THELockParameter = a_data[0];
            a_data.RemoveAt(0); // ersten Parameter entfernen

            // The changed parameter is moved from the front to the end of the list; the search
            // below then stops at the first item after STARTREGLERABBILD with the same id.
            a_data.Add(THELockParameter); // geänderten Parameter ans Ende der Liste setzen

            IBaseParameter baseParameter = (IBaseParameter)THELockParameter;

            // 1. Teil: Prüfen, ob  STARTREGLERABBILD 
            while (true)
            {
                if (a_data[i++].name == "STARTREGLERABBILD")
                    break;
            }

            // 2. Teil: Prüfen, ob die betroffene Klemme gefunden wird
            for (j = i; j < a_data.Count; ++j)
            {
                if (!a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (baseParameter.id == ((IBaseParameter)a_data[j]).id)
                            break;
                    }
                    catch (Exception) { }
                }
            }

            iFBNummer2AenderungStart = j;

            // 3. Teil: Suche nach dem Parameterfeldbaustein über den Text, da die Parameteranzahl je FB unterschiedlich ist
            while (a_data[j - iPar2Anpassen - 1].name != "FBPARAMETERANFANG")
            {
                // iPar2Anpassen counts the items between the parameter and the nearest
                // FBPARAMETERANFANG before it: marker at index 40 and parameter at 43 give 2.
                ++iPar2Anpassen;
            }
            if (iPar2Anpassen > 20) // kein FB hat mehr als 20 Parameter
                return (CSimpleActionResult)true; // Änderung abbrechen

            // 4. Teil: erste Parameter-ID des FB suchen
            j = j - iPar2Anpassen - 2; // 2.Parameter zurück

            // 5. Teil: Suche nach Directory in dme
            while (true)
            {
                // In that example j becomes 43 − 2 − 2 = 39 and the first item checked is 38, so
                // the parameter's own block marker at 40 is not counted and iAktFb counts only
                // earlier blocks of the circuit.
                --j;
                if (a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                if (a_data[j].name == "FBPARAMETERANFANG")
                    ++iAktFb;

                if (a_data[j].name == "ANFANGWMZCONVERSION")
                    return (CSimpleActionResult)true; // no parameter change needed
            }
            iCO = Convert.ToInt32(a_data[j + 1].name);

            // 6. Teil: Feldbaustein-Aenderung durchführen
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            // The generated image is patched with the changed parameter's own value before
            // QCAFBParameterAendern receives circuit, block and position in the block.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(THELockParameter, abbild, m_dbSPPTabelle);

            RENVOTIX_210.QCAFBParameterAendern(ref abbild, iCO, iAktFb, iPar2Anpassen);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            ITreeItem changedParam = a_data[0];
            string strValue = a_data[0].Value;
            // The value is saved before the item is removed and assigned again after the tree is
            // copied into the image; the item alone is then copied into the image on top.
            a_data.RemoveAt(0);

            // Speicherabbild lokal anlegen
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data,
                                    abbild,
                                    m_dbSPPTabelle);

            changedParam.Value = strValue;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(changedParam, abbild, m_dbSPPTabelle);

            // alle Verriegelungen setzen
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);

            // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Wertebereiche des Parameterbaums durch Verriegelungen einschränken
            IEnumerable<ITreeItem> items = a_data.Where(c => (c is IBaseParameter) && ((c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0) && ((c.parameterFlags & TParameterFlags.FlagDisabled) == 0));
            bool changed;
            foreach (ITreeItem item in items)
            {
                changed = false;
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    changed = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    changed = true;
                }
            }

            return (CSimpleActionResult)true;
        }


        /// <summary>
        /// Liefert den Standardwert eines Parameters aus dem Kaltstartabbild
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data,
                                             IApplicationInfo a_applicationInfo)
        {
            // The first item supplies the id to look up; the defaults cache is built on the first
            // call and reused for every later call.
            int value = ((IBaseParameter)a_data[0]).id;
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }
                RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_210.RENVOTIXReglerKaltstart(ref abbild);
                // Reading a cold-start image into the passed items makes their Value reflect
                // cold-start values; these are then collected as defaults.
                RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, abbild, m_dbSPPTabelle);

                // Index 0 is left out, so the requested item contributes only if its id also
                // appears further down in the list.
                for (int i = 1; i < a_data.Count; ++i)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = ((IBaseParameter)a_data[i]).id;
                        string sDefault = a_data[i].Value;
                        // Fixed defaults from m_dFixDefaults take precedence over the image value;
                        // null values are skipped and the first occurrence of an id is kept.
                        if (m_dFixDefaults.ContainsKey(id))
                        {
                            sDefault = m_dFixDefaults[id];
                        }

                        if (sDefault != null && !m_dDefaults.ContainsKey(id))
                        {
                            m_dDefaults.Add(id, sDefault);
                        }
                    }
                }
            }


            if (m_dDefaults.ContainsKey(value))
            {
                string sVal = m_dDefaults[value];
                // An empty stored default and an unknown id both come back as "0".
                return (sVal == "" ? "0" : sVal);
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Vor dem Auslesen eines Verzeichnisses: im Online-Modus Parameter lesen, Abbild prüfen und ggf. konvertieren
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            #region OperatingModus und Aktion auslesen
            IApplicationRemoteControl remoteControl = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bOnlineMode = remoteControl.isOnlineMode;
            #endregion

            #region Online-Read von EEADR-Parametern

            if (bOnlineMode)
            {
                // Online values are read at most once every 60 seconds; m_dtLetztesAuslesen starts
                // at DateTime.MinValue, so the first online call reads.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    #region Auslesen der Daten

                    // 1. Adapter und Gruppe vorbereiten
                    IEasyCommunicationAdapter adapter = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
                    IClientDeviceCommunication cdc = adapter.getClientDeviceCommunication() as IClientDeviceCommunication;

                    List<CReadWriteParameter> adrList = new List<CReadWriteParameter>();

                    List<ITreeItem> duplicateParameters = new List<ITreeItem>();
                    Dictionary<String, ITreeItem> readParameters = new Dictionary<string, ITreeItem>();

                    // Prüfen, welche Parameter vorhanden sind
                    foreach (ITreeItem item in a_data)
                    {
                        // Each communication address is read once: the first item with an address
                        // goes into readParameters, later items with the same address are kept as
                        // duplicates and receive the value read for it.
                        if (item is IBaseParameter && item.communicationItem != null)
                        {
                            ITreeItem dummy;
                            // Prüfen, ob die Adresse bereits gelesen wird
                            if (!readParameters.TryGetValue(item.communicationItem, out dummy))
                            {
                                readParameters.Add(item.communicationItem, item);
                            }
                            else // adress exists in hash table
                            {
                                duplicateParameters.Add(item);
                                continue;
                            }

                            CReadWriteParameter rpItem = new CReadWriteParameter()
                            {
                                id = item.communicationItem,
                                data = "0"
                            };
                            try
                            {
                                adrList.Add(rpItem);
                            }
                            catch (Exception) { }

                            // The loop stops once three distinct addresses are collected, so only
                            // the first three addresses in list order are read per call.
                            if (adrList.Count > 2)
                                break;
                        }
                    }

                    // 2. Wenn irgendwas passiert, fange das ab
                    try
                    {
                        bool readingDone = false;

                        // 3. Read Group
                        cdc.readGroupAsync("PreReadOnlineGroup", adrList);

                        // 4. Hole Status-Informationen

                        byte wert = 0;
                        // getAsyncGroupState reports progress in wert; the loop polls every 100 ms
                        // until it reaches 100, with no time limit, and readingDone is true after
                        // the first poll.
                        RWParameterErrorEnum statewert = RWParameterErrorEnum.OK;

                        // Warte, bis die Daten gelesen worden sind
                        while (wert < 100)
                        {
                            // Hole Statuswert
                            cdc.getAsyncGroupState("PreReadOnlineGroup", out statewert, out wert);
                            Thread.Sleep(100); // 100 ms
                            readingDone = true;
                        }

                        // 5. den Parameterbaum updaten
                        if (readingDone)
                        {
                            // After clearing the group, each value read goes to its first item and
                            // to every duplicate with the same address; the duplicates also get
                            // getProcessed called.
                            cdc.clearGroup("PreReadOnlineGroup");

                            foreach (CReadWriteParameter rwp in adrList)
                            {
                                ITreeItem dummy;
                                if (readParameters.TryGetValue(rwp.id, out dummy))
                                {
                                    dummy.Value = rwp.data;

                                    IEnumerable<ITreeItem> theParam = duplicateParameters.Where(item => item.communicationItem == dummy.communicationItem);
                                    foreach (ITreeItem si in theParam)
                                    {
                                        si.Value = dummy.Value;
                                        ((IBaseParameter)si).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // 6. Adapter freigeben
                    ((IDisposable)adapter).Dispose();


                    #endregion

                    // The timestamp is updated even when the read inside the try failed, so the
                    // next attempt waits another 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            #endregion

            #region Abbild erstellen
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // Aus Speichermodul auslesen
            SpeicherabbildRegler datenabbild = new SpeicherabbildRegler();
            // The image comes from the binary file; when the status is not AllesOK, the else
            // branch further down switches to a blank image.
            datenabbild = DatenabbildVonDateiAuslesen();
            abbild.aDatentraegerabbild = datenabbild.anSpeicherabbild;

            #endregion

            if (datenabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild abbildKon = new RENVOTIXAnbindung.Reglerabbild(1);
                abbildKon.aDatentraegerabbild = abbild.aDatentraegerabbild;
                RENVOTIX_210.RENVOTIXVersionskonvertierung(ref abbildKon);

                // auf Veränderungen hin untersuchen
                if (AbbilderVergleichen(abbild.aDatentraegerabbild, abbildKon.aDatentraegerabbild))
                {
                    // nichts ändern
                }
                else
                {
                    // The conversion question is asked only once: nothing in this file resets
                    // m_bConversionOnlineEntscheidung, so later calls reuse the stored
                    // m_bConversionOnline.
                    if (!m_bConversionOnlineEntscheidung) // Entscheidung wird nur einmal abgefragt
                    {
                        ITreeItem rfc = a_data[0].database.currentParameterTable.parameters[2];
                        string strRFCold = rfc.defaultValue;
                        strRFCold = String.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0:F2}", (Int32.Parse(strRFCold) / 100.0d));

                        string strMessage = "";
                        string strCaption = "";
                        string strConversion = "";
                        string strCancel = "";

                        CWPFLanguageResourceManager lngRes = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strMessage = lngRes.getString("strVersionConversionCompatible");
                        strCaption = lngRes.getString("strVersionConversionCompatibleDesc");
                        strConversion = lngRes.getString("strVersionConvertButton");
                        strCancel = lngRes.getString("strCancelButton");
                        string sRFCNew = string.Format(CultureInfo.CreateSpecificCulture("en-US"), "{0:F2}", (BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) / 100.0d));

                        // Erkennung ob gewünschte Konvertierung bevorsteht:
                        if (!CMain.SameDecade(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578), Int32.Parse(rfc.defaultValue)))
                        {
                            // andere Protokolldekade
                            if (CommonWPFControls.CMessageBox.Show(strMessage,
                                                 strCaption.Replace("$DEVICEVERSION$", sRFCNew).Replace("$MODULVERSION$", strRFCold),
                                                 a_applicationInfo.applicationTitle,
                                                 new string[] { strConversion, strCancel },
                                                 MessageBoxIcon.Question,
                                                 MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1) // nicht OK geklickt
                            {
                                m_bConversionOnline = false;
                            }
                            else { m_bConversionOnline = true; }
                        }
                        else
                        {
                            // selbe Protokolldekade
                            m_bConversionOnline = BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) != Int32.Parse(rfc.defaultValue);
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    if (m_bConversionOnline)
                    {
                        // Konvertiertes Abbild auf Parameterbaum verteilen
                        abbild.aDatentraegerabbild = abbildKon.aDatentraegerabbild;
                        // ... Verriegelungen berechnen
                        RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);
                        // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);

                    }
                }
            }
            else
            {   // ...noch Probleme mit der Datei 
                abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager lngRes = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string message = "";
                string caption = lngRes.getString("strVersionConvertButton");
                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref message);
                CommonWPFControls.CMessageBox.Show(message, caption);
                m_bConversionOnline = false;

            }

            // Verriegelungen setzen bei Online oder Offline
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            // Whatever branch ran, the tree is passed through an image once more to compute
            // interlocks, and parameters with a range error are then reset by
            // SanityCheckGeraetAusgelesen.
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref abbild);
            // Wertebereiche im Parameterbaum durch Verriegelungen einschränken und Daten importieren
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);

            // ungültige Parameterwerte löschen
            SanityCheckGeraetAusgelesen(a_data);

            return (CSimpleActionResult)true;
        }

        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data,
                                       IApplicationInfo a_applicationInfo,
                                       IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl remoteControl = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bOnlineMode = remoteControl.isOnlineMode;

            if (bOnlineMode)
            {
                // Online only: an enabled first item is reset to its default value, a disabled one
                // keeps its value.
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) != TParameterFlags.FlagDisabled)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }

            return (CSimpleActionResult)true;
        }

        // EditLogArray
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {
            // Items with an id above 2360 count as coil entries; this decides whether a bare
            // number is shifted below.
            bool Coil = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager dm = new CDataManager(a_data);
            CLogParamDlg dlg = new CLogParamDlg();
            dlg.m_bCoil = Coil;

            dm.InitIterator();
            String menuChoice = dm.ExtractString();
            String strCaptionHex = dm.ExtractString();
            bool paraMode = (dm.ExtractInt() == 0 ? 0 : 1) == 1;

            #region Status Online-Indikator setzen
            IApplicationRemoteControl remoteControl2 = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            // The mode item is read only to move past it; the online state replaces it, and online
            // the dialog is not shown at all.
            paraMode = remoteControl2.isOnlineMode;
            #endregion

            int iOffLinePump = dm.ExtractInt();
            String strDebugInfo = dm.ExtractString();

            if (paraMode)
                return (CSimpleEditActionResult)true;

            // ComboBox and LED-Matrix
            int iCount = dm.GetCount();
            // Five items precede the pairs (choice, caption, mode, pump, text); the rest must be
            // complete pairs for the counter to reach exactly 0.
            iCount -= 5;  // wg. Online / Offline
            String strEnumKey, strEnumValue;
            bool bMenuFound = false;

            while (iCount != 0)
            {
                strEnumKey = dm.ExtractString();
                strEnumValue = dm.ExtractString();

                try
                {
                    // A repeated key replaces the earlier entry, so the last pair with that key
                    // wins.
                    if (dlg.m_dataMap.ContainsKey(strEnumKey))
                        dlg.m_dataMap.Remove(strEnumKey);
                    dlg.m_dataMap.Add(strEnumKey, strEnumValue);
                    if (String.Compare(strEnumValue, menuChoice) == 0)
                    {
                        bMenuFound = true;
                    }
                }
                catch (ArgumentException) { }
                iCount -= 2;

            }

            if (!bMenuFound)
            {
                int te = Convert.ToInt32(menuChoice);
                // A value without a match between 1 and 9999 for a non-coil item is shifted by
                // 40000, so 123 becomes 40123; a non-numeric value makes Convert.ToInt32 throw
                // FormatException.
                if (te > 0 && te < 10000 && !Coil)
                {
                    // es ist noch der alte normale DatenPoint von SPP => anpassen auf die Coils
                    te += 40000;
                    menuChoice = String.Format("{0}", te);
                }
            }

            dlg.m_strChoice = String.Format("{0}", menuChoice);
            dlg.m_strText = String.Format("{0}", strDebugInfo);

            // Dialog anzeigen
            if (dlg.ShowDialog() == true)
            {
                menuChoice = String.Format("{0}", dlg.m_strChoice);
            }

            dm.InitIterator();
            dm.AddString(menuChoice, 2, 0);
            return (CSimpleEditActionResult)true;
        }

        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Here the coil test uses the second item's id, while the first item is the value to
            // convert.
            bool Coil = (a_data[1] as IBaseParameter).id > 2360;

            CDataManager dm = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                dm.InitIterator();
                string value = dm.ExtractString();
                ITreeItem t = dm.GetItem();
                string strDebug = value + ", ";
                int iCount = dm.GetCount();
                strDebug = strDebug + iCount.ToString() + ", ";
                iCount = iCount - 2;

                String strEnumKey = String.Empty;
                String strEnumValue = String.Empty;
                String strTEMPMenuValue = strEnumKey;
                strTEMPMenuValue = strEnumValue;
                strEnumKey = strEnumValue;
                bool bMenuFound = false;

                while (iCount >= 2)
                {
                    strEnumKey = dm.ExtractString();//Enum
                    strEnumValue = dm.ExtractString();//Value
                    strDebug = strDebug + "(" + strEnumKey + ", " + strEnumValue + "), ";
                    strTEMPMenuValue = strEnumValue;
                    if (String.Compare(strTEMPMenuValue, value) == 0)
                    {
                        bMenuFound = true;
                        break;
                    }
                    iCount -= 2;
                }
                if (bMenuFound)
                {
                    result.Value = strEnumKey;
                }
                else
                {
                    // Same 40000 shift as in EditLogValue_200 for values without a match; other
                    // numbers come back reformatted as int, so "007" becomes "7". Any exception is
                    // shown in a message box and the result keeps no value.
                    int te = Convert.ToInt32(value);
                    if (te > 0 && te < 10000 && !Coil)
                    {
                        // es ist noch der alte normale DatenPoint von SPP => anpassen auf die Coils
                        te += 40000;
                        result.Value = String.Format("{0}", te);
                    }
                    else
                    {
                        result.Value = String.Format("{0}", te);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return result;
        }

        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String value = dm.ExtractString();

            int iCount = dm.GetCount();
            // Same pair search as ConvertVorrangToRaw: the key is matched and its value returned,
            // otherwise the input is returned unchanged.
            iCount = iCount - 1;

            String enumKey = String.Empty;
            String enumValue = String.Empty;
            String strTEMPMenuValue = enumKey;
            strTEMPMenuValue = enumValue;
            enumKey = enumValue;
            bool bMenuFound = false;
            while (iCount != 0)
            {
                enumKey = dm.ExtractString();
                enumValue = dm.ExtractString();
                strTEMPMenuValue = enumKey;
                if (String.Compare(strTEMPMenuValue, value) == 0)
                {
                    bMenuFound = true;
                    break;
                }
                iCount -= 2;
            }

            if (bMenuFound)
            {
                value = enumValue;
            }

            return value;
        }


        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            int i, j;
            ushort[] iSortLog = new ushort[10];

            dm.InitIterator();
            for (i = 0; i < iSortLog.Length; i++)
            {
                iSortLog[i] = (ushort)dm.ExtractInt();
            }
            // Ten values are read as ushort (low 16 bits) and sorted ascending, so zeros move to
            // the front, then written back in that order.
            Array.Sort(iSortLog);

            dm.MoveIterator(-iSortLog.Length);
            String strDm = String.Empty;
            String strDmIdx = String.Empty;

            for (i = 0; i < iSortLog.Length; i++)
            {
                j = iSortLog[i];
                // Each value is byte-swapped for the hex string: 0x1234 gives "3412", so the
                // 40-digit string holds the ten values low byte first, the form
                // PostEditLogArray_200 reads back.
                j = ((j & 0xFF) << 8) | ((j & 0xFF00) >> 8);
                dm.AddString(iSortLog[i], 2, 0);
                strDmIdx = string.Format("{0:X4}", j);
                strDm = strDm + strDmIdx;

            }

            // The string is written into the item directly after the ten values.
            dm.AddString(strDm, 2, 0);

            return (CSimpleActionResult)true;
        }


        /// <summary>
        /// Edit-Methode für die LOG-Parameter beim Tag 1 bzw. Tag 2
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            int i, iDataLength;
            byte[] data = new byte[20];
            char[] trennzChar = new char[3];
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string strHexCode = dm.ExtractString();

            iDataLength = data.Length;
            // The buffer is filled with 0xFF, but only the bytes parsed from the string are used;
            // more than 40 hex digits run past its 20 bytes and throw.
            Utility.FillArray1<byte>(data, 0xFF);

            iDataLength = strHexCode.Length / 2;

            for (i = 0; i < iDataLength; i++)
            {
                string hex = strHexCode.Substring(i * 2, 2);
                data[i] = Convert.ToByte(hex, 16);
            }


            // Byte pairs are joined low byte first, so "3412" gives 0x1234; an odd byte count
            // drops the last byte. The values fill the items after the string, then the string
            // itself is written back into item 0.
            for (i = 0; i < iDataLength / 2; i++)
            {
                dm.AddString(Convert.ToUInt16(data[i * 2] | (data[i * 2 + 1] << 8)), 2, 0);
            }

            dm.InitIterator();
            dm.AddString(strHexCode, 0, 1);

            return (CSimpleActionResult)true;
        }
        #region Set1
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data,
                       IApplicationInfo a_applicationInfo,
                       IList<IDelayedOperation> a_delayedOperation)
        {
            string strTrovisID = string.Empty;
            string sMessage = string.Empty;
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            int iTrovisID = dm.ExtractInt();
            String strName = dm.ExtractString();

            // Ids below 200 are read as decimal-coded hex: 120 gives "78", parsed as 78, plus 5500
            // gives 5578. An id whose hex form contains a letter, such as 10 ("A"), makes
            // Int32.Parse throw FormatException.
            if (iTrovisID < 200) // umwandlung bei Neuaufbau
            {
                string sID = iTrovisID.ToString("X");
                iTrovisID = Int32.Parse(sID) + 5500; // von int codiert auf hex codiert
            }
            IOperatingMode opMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;
            TTV4Action action = opMode.getAction();
            // readOperation is true only when all ImportExport bits are set in the action flags.
            bool readOperation = (action & TTV4Action.ImportExport) == TTV4Action.ImportExport; // Kann auch im Script aufgerufen werden
            IApplicationRemoteControl remoteControl = a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            bool bOnlineMode = remoteControl.isOnlineMode;

            int iProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // The expected id is 5578, or 5579 when the current protocol is named "Speichermodul".
            bool bTrovisApp = (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iProtocolIndex].protocolName != "Speichermodul");
            int iCurrentDeviceID;
            if (bTrovisApp) iCurrentDeviceID = 5578;
            else iCurrentDeviceID = 5579;

            if (iCurrentDeviceID == iTrovisID)
                // alles im Lot => ID aus SPP und ermittelt im Parametrierabbild passen zusammen
                return (CSimpleActionResult)true;
            else if (readOperation && bTrovisApp && !bOnlineMode)
            {
                // A mismatch during an offline import with the non-module protocol lets the user
                // continue (first button) or cancel, with cancel as default; an exception counts
                // as cancel. Every other mismatch shows an OK-only message and returns false.
                try
                {
                    CWPFLanguageResourceManager langRes = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    langRes.setLanguage(a_applicationInfo.language);

                    if (CommonWPFControls.CMessageBox.Show(langRes.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                                         langRes.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"), 
                                         a_applicationInfo.applicationTitle, 
                                         new String[] { langRes.getString("strContinueButton"), langRes.getString("strCancelButton") }, 
                                         MessageBoxIcon.Warning, 
                                         MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
                        return (CSimpleActionResult)true;
                    return (CSimpleActionResult)false;
                }
                catch (Exception) { return (CSimpleActionResult)false; }
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref sMessage);
                // The message template gets the item name, the id read and 5578 as its three
                // arguments.
                strTrovisID = String.Format(sMessage, strName, iTrovisID, 5578);
                StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strTrovisID,
                                                        "", 
                                                        a_applicationInfo.applicationTitle, 
                                                        ProviderMessageBoxButtons.OK, 
                                                        ProviderMessageBoxIcon.Question, 
                                                        ProviderMessageBoxDefaultButton.Button1);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// Korrektur des eingelesenen Namens, wenn der Wert 216 gelesen wurde
        /// </summary>
        /// <param name="a_data">Liste von Datenelementen des Geräts</param>
        /// <param name="a_applicationInfo">Informationen über die Anwendung</param>
        /// <param name="a_delayedOperation">Delayed Operation Parameters</param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            int i;

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            i = dm.ExtractInt();

            String strName = dm.ExtractString();

            // Only for the value 0xD8: the name is cut after its first ".." and written into the
            // first item, so "abc..Vorlauf" becomes "Vorlauf"; without ".." nothing changes.
            if (i == 0xD8)
            {
                // Text hinter ".." übernehmen
                int j = strName.IndexOf("..");
                if (j != -1)
                {
                    String substr = strName.Substring(j + 2);
                    dm.InitIterator();
                    dm.AddString(substr, 0, 16389);
                }
            }
            return (CSimpleActionResult)true;
        }

        #endregion

        #region Hilfsfunktionen für Datenabbild vom Speichermodul auslesen

        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // Dateinamen inkl. Pfad zusammensetzen
            String strSpeicherabbildDatei = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";

            // Rückgabestruktur vorbereiten
            SpeicherabbildRegler abbild = new SpeicherabbildRegler();                           // speichert Speicherabbildtyp, Reglerabbild und Status des Auslesevorgangs
            // A missing file returns SonstigerFehler with a null array.
            abbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
            // Defaults assume success over a direct connection; each failure path below changes
            // only enStatus.
            abbild.enStatus = StatusAbbildAuslesen.AllesOK;

            byte[] heap = null; // speichert das eingelesene Dateiabbild
            abbild.anSpeicherabbild = heap;

            // Existiert die Datei überhaupt?
            if (File.Exists(strSpeicherabbildDatei))
            {
                // The file is opened only when its last write time is less than 70 seconds before
                // now; otherwise the status becomes ZeitstempelFehlerhaft and the array stays
                // null.
                FileInfo oFileInfo = new FileInfo(strSpeicherabbildDatei);

                // Ist das enthaltene Abbild noch aktuell?
                if ((DateTime.Now - oFileInfo.LastWriteTime).TotalSeconds < 70)
                {
                    heap = new byte[4097];
                    System.IO.FileStream readFile = new System.IO.FileStream(strSpeicherabbildDatei, System.IO.FileMode.Open);
                    using (readFile)
                    {
                        try
                        {
                            heap = ByteArrayAusBinaerformatLesen(readFile);
                            // The first byte gives the image type and the rest is copied into a
                            // new 4096-byte array; fewer bytes leave the tail zero. An empty array
                            // throws IndexOutOfRangeException and more than 4096 payload bytes
                            // make BlockCopy throw ArgumentException, neither caught here.
                            switch (heap[0])
                            {
                                case 0: abbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein; break;
                                case 1: abbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross; break;
                                case 2: abbild.nAbbildTyp = TypDatenabbild.Direktverbindung; break;
                            }
                            abbild.anSpeicherabbild = new byte[4096];
                            Buffer.BlockCopy(heap, 1, abbild.anSpeicherabbild, 0, heap.Length - 1);
                        }
                        catch (System.Runtime.Serialization.SerializationException)
                        {
                            abbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                        }
                        catch (EndOfStreamException)
                        {
                            abbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                        }
                    }
                }
                else
                {
                    abbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                abbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return abbild;
        }

        /// <summary>
        /// Liest ein im .NET-Binärformat gespeichertes Byte-Array, ohne beliebige Typen zu deserialisieren
        /// </summary>
        private static byte[] ByteArrayAusBinaerformatLesen(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            // Kopfsatz: Satztyp 0 und vier Ganzzahlen
            if (reader.ReadByte() != 0)
                throw new System.Runtime.Serialization.SerializationException();
            reader.ReadBytes(16);

            // Array primitiver Werte: Satztyp 15, Objekt-ID, Länge, Elementtyp Byte (2)
            if (reader.ReadByte() != 15)
                throw new System.Runtime.Serialization.SerializationException();
            reader.ReadInt32();
            // A wrong record type, a negative length or a short read throws
            // SerializationException, which the caller turns into SonstigerFehler; nothing after
            // the array data is read.
            int length = reader.ReadInt32();
            if (reader.ReadByte() != 2 || length < 0)
                throw new System.Runtime.Serialization.SerializationException();

            byte[] data = reader.ReadBytes(length);
            if (data.Length != length)
                throw new System.Runtime.Serialization.SerializationException();
            return data;
        }

        #endregion

        #region Hilfsfunktionen für Konvertierungen

        /// <summary>
        /// Written as the first Int32 of the conversions file and checked by KonvertierungenLaden;
        /// any other leading value makes the load fail.
        /// </summary>
        private const int KonvertierungenDateiKennung = 0x564E4F4B;

        public static bool KonvertierungenSichern()
        {
            // The result is true on every path that returns; file errors surface as exceptions
            // instead.
            bool functionPassed = true;

            // get temporary AppData folder
            string backupFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!Directory.Exists(backupFolder))
                Directory.CreateDirectory(backupFolder);

            // Dateinamen inkl. Pfad zusammensetzen
            backupFolder = System.IO.Path.Combine(backupFolder, "Konvertierungen.bin");

            // File layout: marker Int32, count Int32 (-1 for a null map), then per entry an Int32
            // offset and one byte, in little-endian order as BinaryWriter writes them. The map
            // {1600: 7} gives marker, 1, 1600, 7 in 13 bytes; FileMode.Create replaces an existing
            // file.
            System.IO.FileStream writeFile = new System.IO.FileStream(backupFolder, System.IO.FileMode.Create);
            using (writeFile)
            {
                BinaryWriter writer = new BinaryWriter(writeFile);
                writer.Write(KonvertierungenDateiKennung);
                if (m_dKonvertierungen == null)
                {
                    writer.Write(-1);
                }
                else
                {
                    writer.Write(m_dKonvertierungen.Count);
                    foreach (KeyValuePair<int, byte> element in m_dKonvertierungen)
                    {
                        writer.Write(element.Key);
                        writer.Write(element.Value);
                    }
                }
                writer.Flush();
            }

            return functionPassed;
        }
        public static bool KonvertierungenLaden()
        {
            bool functionPassed = true;

            // The map is replaced with an empty one first, so a missing file leaves an empty map
            // and returns true.
            m_dKonvertierungen = new Dictionary<int, byte>();

            // Dateinamen inkl. Pfad zusammensetzen
            String strKonvertierungenDatei = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";

            // Existiert die Datei überhaupt?
            if (File.Exists(strKonvertierungenDatei))
            {
                System.IO.FileStream readFile = new System.IO.FileStream(strKonvertierungenDatei, System.IO.FileMode.Open);
                using (readFile)
                {
                    try
                    {
                        BinaryReader reader = new BinaryReader(readFile);
                        if (reader.ReadInt32() != KonvertierungenDateiKennung)
                            throw new InvalidDataException();
                        int count = reader.ReadInt32();
                        // A negative count restores null, matching what KonvertierungenSichern
                        // writes for a null map; a wrong marker or a truncated file also leave
                        // null and return false. Repeated offsets overwrite earlier ones through
                        // the indexer.
                        if (count < 0)
                        {
                            m_dKonvertierungen = null;
                        }
                        else
                        {
                            for (int i = 0; i < count; ++i)
                            {
                                int key = reader.ReadInt32();
                                m_dKonvertierungen[key] = reader.ReadByte();
                            }
                        }
                    }
                    catch (Exception ex) when (ex is EndOfStreamException || ex is InvalidDataException)
                    {
                        m_dKonvertierungen = null;
                        functionPassed = false;
                    }
                }
            }

            return functionPassed;
        }

        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            // Die Abbilder werden miteinander verglichen. Unterschiede im Gerätebereich (z.B. Gerätename, Seriennummer)
            // und in einzelnen Versionsangaben werden dabei nicht berücksichtigt
            bool AbbildIdentisch = true;

            // Clears and refills m_dKonvertierungen as a side effect and saves it at the end, so
            // every comparison replaces the stored conversion list.
            if (m_dKonvertierungen == null) m_dKonvertierungen = new Dictionary<int, byte>(); else m_dKonvertierungen.Clear();

            // Runs over the length of the old image, so the converted one must be at least as
            // long. Bytes 512–749 and offsets 355–358, 608 and 1578 are ignored; every other
            // differing byte makes the result false and is recorded with its converted value. If
            // only offset 1578 differs, the result is true and the map empty.
            for (int i = 0; i < AltesAbbild.Length; ++i)
            {
                if (i < 512 || i > 749)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        if (i == 608 ||
                            i == 1578 ||
                            i == 355 ||
                            i == 356 ||
                            i == 357 ||
                            i == 358
                            )
                        {
                            // nichts auffälliges
                        }
                        else
                        {
                            AbbildIdentisch = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]); // für explizite Nutzung im Online-Modus
                        }
                    }
                }
            }
            KonvertierungenSichern();
            return (AbbildIdentisch);
        }

        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Builds an image from the given tree, overwrites each recorded offset with its
            // converted byte and reads the patched image back into the same tree. It expects
            // m_dKonvertierungen to be non-null; the NEW action and a failed KonvertierungenLaden
            // leave it null.
            RENVOTIXAnbindung.Reglerabbild onlineDevice = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, onlineDevice, m_dbSPPTabelle);

            for (int index = 0; index < m_dKonvertierungen.Count; ++index)
            {
                KeyValuePair<int, byte> element = m_dKonvertierungen.ElementAt(index);
                onlineDevice.aDatentraegerabbild[element.Key] = element.Value;
            }

            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, onlineDevice, m_dbSPPTabelle);
        }
        #endregion

        #region Globale Variablen
        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        /// <summary>
        /// Resolved one folder above the module directory by SPPDictionaryErzeugen.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_3.xml";
        public static string m_strTable = "SSP_SPP_5573_3_210";
        static public DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// Shared one-shot switch: callbacks that have just computed interlocks set it false, and
        /// the next pass in UpdateAfterUpload_200 that would recompute skips that step and sets it
        /// back to true.
        /// </summary>
        static public bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Conversion decision for the online path: the question in PreReadDirectoryOnline is asked
        /// while the first flag is false, and its answer is kept in the second.
        /// </summary>
        static public bool m_bConversionOnlineEntscheidung = false;
        static public bool m_bConversionOnline = true;
        /// <summary>
        /// Keyed by SPP id and built by SPPDictionaryErzeugen, null until UpdateAfterUpload_200 or
        /// GetDefaultValue builds it; methods such as EditVorrang or FB_Aendern pass it on without
        /// checking, so one of those must have run first.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// SPP ids grouped by the Position value of their rows, filled together with the table
        /// above.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Byte offset mapped to converted byte value from the last AbbilderVergleichen call, saved
        /// to and loaded from the conversions file.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Filled by GetDefaultValue on its first call and not rebuilt in this file, so the
        /// defaults come from the item list of that first call.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;

        /// <summary>
        /// Ids whose default comes from this table rather than from the cold-start image.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
        {
            {10018, "10"},  // Vl_MinRK1
            {10020, "50"},  // Vl_MaxRK1
            {10021, "10"},  // Vl_MinRK2
            {10023, "50"},  // Vl_MaxRK2
            {10024, "10"},  // Vl_MinRK3
            {10026, "50"}   // Vl_MaxRK3
        };

        /// <summary>
        /// Alternates on each LoadFile action in UpdateAfterUpload_200; false means the next
        /// LoadFile call is the preparatory one that only sets it.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;
        #endregion
    }
}
