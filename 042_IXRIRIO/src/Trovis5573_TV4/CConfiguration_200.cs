/*
 * Keeps the shared tables and the event, edit and convert hooks that move parameter-tree values
 * into and out of a Reglerabbild byte image for device type 5573. The usual round trip is:
 * ReglerAbbildGenerieren writes tree values into a fresh image, a RENVOTIX_200 routine (cold
 * start, version conversion, interlocks, function-block change) changes the image in place, and
 * ReglerdatenImportieren writes the image back into the tree. That round trip needs
 * m_dbSPPTabelle, which SPPDictionaryErzeugen fills from XML; UpdateAfterUpload_200 and
 * GetDefaultValue build it when it is still null. m_bVerriegelungenBerechnen carries "interlocks
 * already done" from one hook to the next UpdateAfterUpload_200 pass, and the LoadFile branch
 * expects to be called twice, once before and once after a file is loaded. Most other hooks read
 * item values through a CDataManager iterator in a fixed positional order and write results back
 * at iterator offsets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.XPath;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Reglerabbild = IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild;


namespace IXRIRIO.Trovis5573_TV4
{
    public static class CConfiguration_200
    {
        #region Variables and Constants

        /// <summary>
        /// Time of the last online pre-read in PreReadDirectoryOnline. Because it starts at
        /// DateTime.MinValue, the first online call is always more than 60 seconds past it and
        /// always reads.
        /// </summary>
        public static System.DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// Shared hand-off flag. A hook that has already run RENVOTIXGetVerriegelungen and imported
        /// the result sets it false, so the next UpdateAfterUpload_200 pass skips recomputing once
        /// and sets it back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set true once PreReadDirectoryOnline has reached its conversion decision. Nothing in
        /// this class sets it false again, so the question comes up at most once per process.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Decides whether PreReadDirectoryOnline imports the version-converted image. It starts
        /// true, so while no dialog has answered it, a differing converted image is imported. A
        /// cancelled dialog sets it false, and so does a missing or stale image file, here or in
        /// the Read branch of UpdateAfterUpload_200.
        /// </summary>
        public static bool m_bConversionOnline = true;

        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        /// <summary>
        /// SPPDictionaryErzeugen looks for this file name in the parent of the module directory,
        /// not in the module directory itself.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573.xml";
        public static string m_strTable = "SSP_SPP_5573_200";

        /// <summary>
        /// Keyed by the numeric SPP_ID. It stays null until SPPDictionaryErzeugen runs, and every
        /// image generate or import call below passes it, so it has to exist before those calls.
        /// </summary>
        public static Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Groups SPP IDs by their Position value, in file order; for example, rows with Position
        /// 10 and SPP_IDs 5 and 7 give the entry 10 -&gt; [5, 7].
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Offsets and converted byte values at which the version-converted image differs from the
        /// image that was read. AbbilderVergleichen fills it, KonvertierungenSichern stores it on
        /// disk and KonvertierungenDurchfuehrenOnlineModus replays it. The TV4_ACTION_NEW branch
        /// sets it back to null.
        /// </summary>
        public static Dictionary<int, Byte> m_dKonvertierungen = null;
        /// <summary>
        /// Default-value cache, built once by GetDefaultValue from a cold-start image; null means
        /// it has not been built yet.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Fixed defaults by parameter id. GetDefaultValue adds one only when the cold-start pass
        /// left that id out, because it adds only ids not yet present in m_dDefaults.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int,string>()
            {
                // Constant-Value Limitation
                {10018, "10"},{10020, "50"},
                {10021, "10"},{10023, "50"},
                {10024, "10"},{10026, "50"}
            };

        /// <summary>
        /// Toggles between the two LoadFile passes of UpdateAfterUpload_200: false means the next
        /// LoadFile call is the pass before loading, true means it is the pass after.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second LoadFile pass when the NEUEVERSION432INDIKATOR item still holds the
        /// "10" written in the first pass, that is, when the loaded file did not set that item.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;
        #endregion

        /// <summary>
        /// Erzeugt ein Dictonary aus der XML-Datei, die zuvor öfter benutzt wurde.
        /// Dies wurde geändert, um die XML-Datei nur einmal aufrufen zu müssen.
        /// Das Dictionary hat als Index die SPP-Id.
        /// </summary>
        /// <param name="sPath">Dateipfad, wo die XML-Datei liegt</param>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // The path steps up one directory from sPath; for example, sPath "C:\App\Mod" gives
            // "C:\App\Mod/../KTSPP5573.xml", which resolves to C:\App\KTSPP5573.xml.
            string strFilePath = sPath + "/../" + m_strDataBase;

            XPathDocument doc = new XPathDocument(strFilePath);
            XPathNavigator nav = doc.CreateNavigator();
            // Every SSP_SPP_5573_200 element directly under the root _KTSPP5573 becomes one entry;
            // other elements are not read.
            XPathNodeIterator nodes = nav.Select("/_KTSPP5573/SSP_SPP_5573_200");

            // Both shared dictionaries are replaced, not merged, so a second call rebuilds them
            // from the file alone.
            m_dbSPPTabelle = new Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (nodes.MoveNext())
            {
                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY spptabelle = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();

                // Child elements are matched by exact, case-sensitive name; unknown children are
                // skipped and missing ones leave the entry's field at its initial value.
                XPathNodeIterator childNodes = nodes.Current.SelectChildren(XPathNodeType.Element);
                while (childNodes.MoveNext())
                {
                    // Convert.ToInt32 and Convert.ToBoolean throw on text they cannot parse, for
                    // example "yes" instead of "True", and this ends the whole build.
                    if (string.Compare(childNodes.Current.Name, "Position") == 0)
                        spptabelle.nPos = Convert.ToInt32(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Typ_SPP") == 0)
                        spptabelle.strType = childNodes.Current.Value;
                    else if (string.Compare(childNodes.Current.Name, "Online-Read") == 0)
                        spptabelle.bOnlineRead = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Offline-Read") == 0)
                        spptabelle.bOfflineRead = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Online-Write") == 0)
                        spptabelle.bOnlineWrite = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Offline-Write") == 0)
                        spptabelle.bOfflineWrite = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Online-Reset") == 0)
                        spptabelle.bOnlineReset = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "SPP_ID") == 0)
                        spptabelle.strSPP_ID = childNodes.Current.Value;
                    else if (string.Compare(childNodes.Current.Name, "ID") == 0)
                        spptabelle.strID = childNodes.Current.Value;
                    else { }
                }

                // Typ_SPP can carry a subtype after the first colon; for example, "BIT:3" gives
                // strType "BIT" and strSubType "3", and text without a colon gives an empty
                // subtype.
                int nPos = spptabelle.strType.IndexOf(':');
                if (nPos == -1)
                    spptabelle.strSubType = "";
                else
                {
                    spptabelle.strSubType = spptabelle.strType.Substring(nPos+1);
                    spptabelle.strType = spptabelle.strType.Substring(0, nPos);
                }
                // The key is the numeric SPP_ID, so a repeated ID makes Add throw. The shared
                // dictionaries were already assigned, so they stay partly filled and non-null, and
                // the lazy null checks elsewhere will not rebuild them.
                m_dbSPPTabelle.Add(Convert.ToInt32(spptabelle.strSPP_ID), spptabelle);
                // Entries with the same Position are collected into one list, which keeps all SPP
                // IDs mapped to that position.
                if (m_dbEEAdrSPPIds.ContainsKey(spptabelle.nPos))
                    m_dbEEAdrSPPIds[spptabelle.nPos].Add(int.Parse(spptabelle.strSPP_ID));
                else
                {
                    List<int> lIds = new List<int>();
                    lIds.Add(int.Parse(spptabelle.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(spptabelle.nPos, lIds);
                }
            }
        }

        /// <summary>
        /// Parses the same element layout as SPPDictionaryErzeugen, but from the exact file sPath,
        /// keyed by the SPP_ID text without conversion, and with no position index. It returns a
        /// new dictionary and leaves the shared fields alone; the LoadFile branch uses it for old
        /// file formats.
        /// </summary>
        private static Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator nodes = nav.Select("/_KTSPP5573/SSP_SPP_5573_200");

            Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle = new Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();
            while (nodes.MoveNext())
            {
                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY spptabelle = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();

                XPathNodeIterator childNodes = nodes.Current.SelectChildren(XPathNodeType.Element);
                while (childNodes.MoveNext())
                {
                    if (string.Compare(childNodes.Current.Name, "Position") == 0)
                        spptabelle.nPos = Convert.ToInt32(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Typ_SPP") == 0)
                        spptabelle.strType = childNodes.Current.Value;
                    else if (string.Compare(childNodes.Current.Name, "Online-Read") == 0)
                        spptabelle.bOnlineRead = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Offline-Read") == 0)
                        spptabelle.bOfflineRead = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Online-Write") == 0)
                        spptabelle.bOnlineWrite = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Offline-Write") == 0)
                        spptabelle.bOfflineWrite = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "Online-Reset") == 0)
                        spptabelle.bOnlineReset = Convert.ToBoolean(childNodes.Current.Value);
                    else if (string.Compare(childNodes.Current.Name, "SPP_ID") == 0)
                        spptabelle.strSPP_ID = childNodes.Current.Value;
                    else if (string.Compare(childNodes.Current.Name, "ID") == 0)
                        spptabelle.strID = childNodes.Current.Value;
                    else { }
                }

                int nPos = spptabelle.strType.IndexOf(':');
                if (nPos == -1)
                    spptabelle.strSubType = "";
                else
                {
                    spptabelle.strSubType = spptabelle.strType.Substring(nPos + 1);
                    spptabelle.strType = spptabelle.strType.Substring(0, nPos);
                }
                // Keys are the raw SPP_ID strings, so "7" and "07" would be different keys, and a
                // repeated string makes Add throw.
                dbSPPTabelle.Add(spptabelle.strSPP_ID, spptabelle);
            }

            return dbSPPTabelle;
        }

        /// <summary>
        /// Aktualisiert die Texte im Hauptmenu (durch das Voranstellen von "Parameter:" usw.), wenn sich am
        /// Baum die Sprache geändert hat. Diese werden benötigt, um die Anzeigetexte aus der Resource-Datei
        /// laden zu können.
        /// Diese Methode wird beim Laden der xml-Anbindungsdatei als event-handler registriert.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            // The sender must be the IBaseDatabase that raised languageChangedEvent;
            // UpdateAfterUpload_200 subscribes this handler on that database, and any other sender
            // makes the cast throw.
            IXRIRIO.CoreObjects.IBaseDatabase db = (IXRIRIO.CoreObjects.IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(), db.language);
        }

        /// <summary>
        /// Im Regelgerät benötigt diese ID befehlsbedingt aufeinanderfolgend stehende Speicheradressen, welche ausserdem auch noch über
        /// den Aufruf FB_Aendern_200 bzw. FB_Parameter_Aendern_200 von der Anbindung noch verändert werden. Im Anbindungsbaum selbst
        /// sind diese Parameter jedoch in alphabetischer Reihenfolgen verteilt. Die Funktion der RENVOTIX-Anbindung ist aber dadurch
        /// ausgelegt, dass unter einem zu verändernden Speichabbildbyte der gleiche noch unveränderte QC-Wert angegeben ist, welcher auch
        /// aus dem Abbild ausgelesen wird, welches aus dem Anbindungsbaum rechnerisch aufgebaut wird. Um nun nur einen Speicheradressbereich
        /// als aendern-Information an den RENVOTIX-Dll schicken zu müssen, wurde ein künstlicher GUI-Parameter mit der ID 9999 im Baum angelegt,
        /// welcher sämtliche relevanten Speicherbereiche aus der rechnerischen Generierung des Speicherabbildes enthält und der von einem
        /// Datenstring, welcher vom GUI schon vorbereitet wurde und intern vom artificiellen Speicher entgegengenommen wird. Das Abbild für
        /// diesen Parameter muss bei Änderungen an anderer Stelle im Anbindungsbaum nachgezogen werden. Bei komischem Verhalten ist immer
        /// das Anlagenwähler-Array Speicherbyte 1578 zu prüfen.
        /// </summary>
        /// <param name="a_data">Der (Original-)Anbindungsbaum</param>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            // The steps run in this order so that the tree and the image agree before
            // serialization: tree values into the image, interlocks computed in place, then the
            // result written back into the tree.
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            // The header carries the constant type 5573 and the firmware and serial values taken
            // from parameters 2 and 3.
            GalvaVio.AppDatenaustausch.CompleteAbbildHeader header = new GalvaVio.AppDatenaustausch.CompleteAbbildHeader();
            header.type = 5573;
            // The ushort cast keeps the low 16 bits; for example, an intValue of 70000 would be
            // stored as 4464.
            header.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            header.hwVersion = 0;
            header.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            header.serialHi = 0;
            // The whole image, compressed together with its header, becomes the value of the
            // artificial parameter 9999. This needs parameter 9999 in the current table, which the
            // LoadFile branch checks with ContainsKey before it reads the value back.
            a_data[0].database.currentParameterTable.parameters[9999].Value =
                GalvaVio.AppDatenaustausch.GetCompressedStringForAbbild(reglerAbbild.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Runs after an upload event and chooses its work from the operating-mode action: Start,
        /// whole-device Read or All, ReadMemoryModule, LoadFile, TV4_ACTION_AUTO_DEFAULT, or any
        /// other action. Most paths end by rebuilding the parameter-9999 image and setting up the
        /// language file once. If the modified flag was clear on entry, it is cleared again at the
        /// end, so these automatic value changes do not leave the document marked as modified.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data,
                                                      IApplicationInfo a_applicationInfo,
                                                      IList<IDelayedOperation> a_delayedOperation)
        {
            IOperatingMode opmode = null;
            int userLevel;

            // Read before anything changes tree values; the check at the end compares against
            // this.
            bool bWasModifiedBefore = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // Makes sure the binary directory used by LoadFile exists before any branch below may
            // need it.
            if (!System.IO.Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
                System.IO.Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);

            TTV4Action m_action;
            bool bWhenOnlineLoad = false;

            // Zusätzlicher Parameter mit Kaltstartabbild
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            // Everything from here on uses m_dbSPPTabelle, which the lines just above build from
            // the module directory when it is still null.
            try
            {
                System.Diagnostics.Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                // modale Informationen holen
                opmode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");

                userLevel = opmode.getUserLevel();
                // The action chosen by the operating mode picks the branch below.
                m_action = opmode.getAction();

                System.Diagnostics.Trace.WriteLine(String.Format("ccccc {0}", m_action));

                IApplicationRemoteControl rmc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                // The online flag matters only in the Start branch and in the final else branch.
                bool bApplicationIsOnlineMode = rmc.isOnlineMode;

                // This if stands apart from the chain below. After storing the cold-start image
                // for TV4_ACTION_NEW, control falls through to that chain's final else, which
                // recomputes interlocks when offline.
                if (m_action == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    // A cold-start image from RENVOTIXReglerKaltstart is handed to
                    // KaltstartabbildAustausch.Speichern, and the recorded conversions are dropped
                    // first, so a new document starts with none.
                    RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild kaltstartAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_200.RENVOTIXReglerKaltstart(ref kaltstartAbbild);
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(kaltstartAbbild.aDatentraegerabbild);
                }

                // Start subscribes the LoadFile and CMain handlers to the remote-control events;
                // each Start call adds the subscriptions again.
                if (m_action == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += 
                        new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);

                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent +=
                        new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);

                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += 
                        new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // Reading a_data[0].communicationItem is used as a probe. If it throws (for
                    // example, on an empty list), the method returns at once and skips the
                    // parameter-9999 image, the language setup and the modified-flag reset.
                    bool DirectoryListeIstNichtInitialisiert = false;
                    try
                    {
                        if(a_data[0].communicationItem != null)
                            DirectoryListeIstNichtInitialisiert = false;
                    }
                    catch (Exception)
                    {
                        DirectoryListeIstNichtInitialisiert = true;
                        return true;
                    }

                    // Offline, a Start fills the tree from a cold-start image; online, the tree is
                    // left as it is.
                    if (!bApplicationIsOnlineMode)
                    {
                        bWhenOnlineLoad = true;
                        RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild kaltstartAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_200.RENVOTIXReglerKaltstart(ref kaltstartAbbild);
                        RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, kaltstartAbbild, m_dbSPPTabelle);
                    }
                }

                else if ((m_action == TTV4Action.Read || m_action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    CMain.m_readWholeDeviceCommand = false;

                    RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);

                    // The image comes from a recent binary file, not from the tree; its status
                    // tells whether anything usable was found.
                    SpeicherabbildRegler saSpeicherabbild = DatenabbildVonDateiAuslesen();

                    // Example: with a status of AllesOK and a parameter-2 value of 120 (below 132)
                    // or 255, byte 1578 of the read image is set to 131 before any comparison.
                    // Only that one byte is written.
                    int nFWVersion = a_data[0].database.currentParameterTable.parameters[2].intValue;

                    if (saSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK && (nFWVersion < 132 || nFWVersion == 255))
                        saSpeicherabbild.anSpeicherabbild[1578] = 131;

                    // reglerAbbild now refers to the array read from the file, not to a copy, so
                    // later in-place writes change that same array.
                    reglerAbbild.aDatentraegerabbild = saSpeicherabbild.anSpeicherabbild;

                    if (saSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        // ############ Konvertierung vor der Weiterverarbeitung ############
                        RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);

                        // Only images not from a direct connection are merged with cold-start
                        // values below.
                        if (saSpeicherabbild.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                        }
                        else
                        {
                            // The cold-start image supplies defaults for the parts of a
                            // memory-module image replaced below.
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild kaltstartAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_200.RENVOTIXReglerKaltstart(ref kaltstartAbbild);

                            // These 21 offsets keep the values read from the module; every other
                            // offset from 512 to 749 takes the cold-start value.
                            List<int> idListeExtKurzAdaption = new List<int>() {
                                513, 514, 515,
                                517, 518, 519,
                                521, 522, 523, 524, 525,
                                528, 529, 530, 531,
                                572, 573, 574,
                                578, 579, 580
                            };
                            bool bIdIsValid = false;
                            // i runs from 0 to 237, so the offsets i+512 cover 512 to 749; for
                            // example, 516 is replaced and 517 is kept.
                            for (int i = 0; i < 238; i++)
                            {
                                bIdIsValid = idListeExtKurzAdaption.Contains(i+512);
                                if(!bIdIsValid)
                                    reglerAbbild.aDatentraegerabbild[i+512] = kaltstartAbbild.aDatentraegerabbild[i+512];
                            }

                            if (saSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                            {
                            }
                            // For a small memory module, offsets 2048 to 2199 (152 bytes) also
                            // come from the cold-start image.
                            if (saSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                Buffer.BlockCopy(kaltstartAbbild.aDatentraegerabbild, 2048, reglerAbbild.aDatentraegerabbild, 2048, 152);
                            }
                            // For every non-direct image, offsets 2200 to 4095 (1896 bytes) come
                            // from the cold-start image, which fills the 4096-byte image up to its
                            // end.
                            Buffer.BlockCopy(kaltstartAbbild.aDatentraegerabbild, 2200, reglerAbbild.aDatentraegerabbild, 2200, 1896);

                            // Zur Konsistenzsicherung, da bei beim Laden aus dem Modul/neuer Version bei Bit-Verriegelungen der Wert von
                            // PA 1/4: TWW Gruppe-2-Vorrang und PA 7/98: Aktivierung TWW-Temperatur-Funktion vertauscht sind!
                            // Dies wird in die aktuelle Dateiversion überführt und muss dort via Konsistenzcheck auch wieder gehandelt werden.
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        }
                        // Both variables now reference the same array. If RENVOTIXVersionskonvertierung
                        // writes in place instead of replacing the array, the comparison below
                        // sees identical images. The same holds at the matching spot in
                        // PreReadDirectoryOnline.
                        konvertiertesAbbild.aDatentraegerabbild = reglerAbbild.aDatentraegerabbild;
                        // RENVOTIXVersionskonvertierung converts the image to the current version.
                        RENVOTIX_200.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild);

                        // ############ Abbilder vergleichen ############
                        bool bSpeicherabbilderGleich = AbbilderVergleichen(reglerAbbild.aDatentraegerabbild, konvertiertesAbbild.aDatentraegerabbild);
                        // Besides the comparison, AbbilderVergleichen records each differing byte
                        // in m_dKonvertierungen and saves it to disk.
                        if (bSpeicherabbilderGleich)
                        {
                            // Wenn die Speicherabbilder gleich sind, dann bitte nichts tun
                        }
                        else
                        {   // Die Abbilder unterscheiden sich
                            // The module version is the default of parameter 2; the device version
                            // is the 16-bit value at offset 1578 of the read image.
                            ITreeItem directoryVersion = a_data[0].database.currentParameterTable.parameters[2];
                            string moduleVersion = CMain.GetVersionString(int.Parse(directoryVersion.defaultValue));
                            string messageVersionConversionCompatible = "";
                            string messageVersionConversionCompatibleDesc = "";
                            string messageVersionConvertButton = "";
                            string messageCancelButton = "";
                            CWPFLanguageResourceManager languageMgr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            messageVersionConversionCompatible = languageMgr.getString("strVersionConversionCompatible");
                            messageVersionConversionCompatibleDesc = languageMgr.getString("strVersionConversionCompatibleDesc");
                            messageVersionConvertButton = languageMgr.getString("strVersionConvertButton");
                            messageCancelButton = languageMgr.getString("strCancelButton");
                            // BitConverter reads offset 1578 as a little-endian ushort made of
                            // bytes 1578 and 1579.
                            string deviceVersion = CMain.GetVersionString(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild,1578));
                            bool doConversion = false;

                            // Versionsdekade sind unterschiedlich, dann fragen
                            if(!CMain.SameDecade(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578), int.Parse(directoryVersion.defaultValue)))
                            {
                                doConversion = true;
                                if (CMessageBox.Show(
                                    messageVersionConversionCompatible,
                                    messageVersionConversionCompatibleDesc.Replace("$DEVICEVERSION$", deviceVersion).Replace("$MODULVERSION$", moduleVersion),
                                    a_applicationInfo.applicationTitle,
                                    new string[] { messageVersionConvertButton, messageCancelButton },
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                {
                                    doConversion = false;
                                }
                            }
                            if (doConversion)
                            {
                                // On the user's confirmation the converted image replaces the read
                                // one, gets its interlocks and is imported.
                                reglerAbbild.aDatentraegerabbild = konvertiertesAbbild.aDatentraegerabbild;
                                RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

                                // The block below then skips its own generate-interlock-import
                                // once and sets the flag back to true.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Without a usable file image the method shows the "consistency check
                        // impossible" text and blocks later online conversion; the block below
                        // still rebuilds the image from the tree.
                        reglerAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager languageMgr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string version = "";
                        string caption = languageMgr.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref version);
                        CMessageBox.Show(version, caption, MessageBoxButtons.OK);
                        // This is the same flag PreReadDirectoryOnline reads, so a failed read
                        // here also keeps that method from importing a converted image.
                        m_bConversionOnline = false;
                    }

                    // Unless the conversion above already ran the interlocks, the image is rebuilt
                    // from the current tree values, its interlocks are computed and it is
                    // imported.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                        RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        // erst wieder auf true setzen, wenn die Funktion bearbeitet wurde!
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Hidden parameters go back to their defaults, so values imported into them do
                    // not stay.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (m_action == TTV4Action.ReadMemoryModule)
                {
                    // Each item is handled in its own try block, so an exception on one item does
                    // not stop the rest of the loop.
                    foreach (IXRIRIO.CoreObjects.ITreeItem parameter in a_data)
                    {
                        try
                        {
                            // Aenderungen S2119-44: Textidentifier in Konverter auf werte: 0 bzw. 1 verändert.
                            // allerdings defaultwert in Anlagewählerbyte ist 2 -> dies ergibt ein Problem beim Nacharbeiten aus modul
                            if (parameter is IBaseParameter)
                            {
                                // Only IBaseParameter items with one of these six communication
                                // items are changed; for them "0" becomes "2" and every other
                                // value is kept.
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
                        catch (Exception) { }
                    }

                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (m_action == TTV4Action.LoadFile)
                {
                    // The first LoadFile pass, before loading, writes "10" into the first
                    // NEUEVERSION432INDIKATOR item, so the second pass can tell whether the loaded
                    // file overwrote it.
                    if (!m_bEventVorLadenAbgeschlossen)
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

                        // The toggle makes the next LoadFile call the pass after loading; clearing
                        // m_bVerriegelungenBerechnen stops a recalculation in between.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // The pass after loading resets both flags first. Each path below that
                        // imports an image with its own interlocks sets m_bVerriegelungenBerechnen
                        // to false again.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        // The processed file and its list of loaded ids decide which restore path
                        // runs.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile pltlFileInformation =
                            TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> l = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(pltlFileInformation);

                        // l[0] is read before Count is checked, so this expects at least one
                        // loaded id. A file that holds only id 9999 restores the whole image from
                        // that parameter's compressed string.
                        if (l[0] == "9999" && l.Count == 1)
                        {
                            // Komplettes Regelgerät wiederherstellen
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // The stored string is decompressed into a byte array, the inverse
                                // of what ErzeugeKomplettesAbbildFuerID9999 writes.
                                string s = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] aSpeicherabbild = GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString(s);
                                RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                                // The decoded bytes are copied into a fresh image from offset 0;
                                // the array must not be longer than the image, or BlockCopy
                                // throws.
                                System.Buffer.BlockCopy(aSpeicherabbild,
                                                            0,
                                                            reglerAbbild.aDatentraegerabbild,
                                                            0,
                                                            aSpeicherabbild.Length);
                                // Interlocks are computed on the restored image before import, and
                                // the flag is then cleared so the recalculation below does not run
                                // a second time.
                                RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                                // Parameter 9 is refreshed through SetShadowAnlage from parameters
                                // 2, 8, 6 and 5, in that order.
                                IBaseParameter parameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                                Utility.SetShadowAnlage(parameter,
                                    ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue,
                                    ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue,
                                    ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue,
                                    ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue);
                            }
                        }
                        else
                        {
                            // Reads the first marker item and puts it back to its default, so the
                            // "10" never remains in the tree.
                            foreach (ITreeItem item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }

                            // Files of the older format are converted from an old parameter list
                            // through AltesReglerAbbildGenerieren, not read directly.
                            if (m_bGeladeneDateiFormat422)
                            {
                                // Items the file marks as edited are excluded from the consistency
                                // step below.
                                List<string> listOfEditedItems = TrovisDllGemeinsameKlassen.LoadFile.GetListOfEditedItems(pltlFileInformation);
                                RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);

                                Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dIdSppTable = null;
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> iliAltePA = null;

                                // Files of version 200 or later use the old XML tables in the
                                // module directory; older files use tables built from the file's
                                // own database and version.
                                if (int.Parse(pltlFileInformation.version) >= 200)
                                {
                                    dIdSppTable = AltesSPPDictionaryErzeugen(
                                        a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    iliAltePA =
                                    GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    dIdSppTable = TrovisDllGemeinsameKlassen.CommonFunctions.AltesSPPDictionaryErzeugen(
                                                                        a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(),
                                        pltlFileInformation.database, pltlFileInformation.version);
                                    iliAltePA = TrovisDllGemeinsameKlassen.LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, pltlFileInformation);
                                }

                                // Dieser Programmteil damit alte Dateien richtig geladen werden
                                List<string> anlagewaehlerBytes = new List<string>();
                                // Groups the indexes of old parameters whose communicationItem
                                // contains '&', under that text with every '&' removed; for
                                // example, "&120" at index 3 and "120&" at index 7 give "120" ->
                                // [3, 7].
                                Dictionary<string, List<int>> sortedDictionary = new Dictionary<string, List<int>>();
                                for (int i = 0; i < iliAltePA.Count; i++)
                                {
                                    // Parameters without '&' are not grouped and are not touched
                                    // by the consistency step.
                                    if (iliAltePA[i].communicationItem.Contains('&'))
                                    {
                                        string reduziert = iliAltePA[i].communicationItem.Replace("&", "");
                                        if (anlagewaehlerBytes.Contains(reduziert) == false)
                                        {
                                            List<int> lInt = new List<int>();
                                            lInt.Add(i);
                                            anlagewaehlerBytes.Add(reduziert);
                                            sortedDictionary.Add(reduziert, lInt);
                                        }
                                        else sortedDictionary[reduziert].Add(i);
                                    }
                                }

                                foreach (KeyValuePair<string, List<int>> kvp in sortedDictionary)
                                {
                                    // Keys found in either flag list of RENVOTIXAnbindung are
                                    // skipped, so only the remaining groups get the step below.
                                    if (RENVOTIXAnbindung_200.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(kvp.Key) == false &&
                                    RENVOTIXAnbindung_200.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(kvp.Key) == false)
                                    {
                                        // erste Ueberpruefung auf Liste
                                        bool bRelatedListHasAnEditedItem = false;
                                        // If any member of the group was edited in the loaded
                                        // file, the group is left as it is.
                                        for (int i = 0; i < kvp.Value.Count; i++)
                                        {
                                            if (listOfEditedItems.Contains(iliAltePA[kvp.Value[i]].Id) == true)
                                            {
                                                bRelatedListHasAnEditedItem = true;
                                                break;
                                            }
                                        }

                                        if (bRelatedListHasAnEditedItem == false)
                                        {
                                            bool bListenItemsAreEqual = true;
                                            // Comparing each item with the next proves all values
                                            // equal in Count-1 steps, and the loop stops at the
                                            // first difference; a group of one is trivially equal.
                                            for (int i = 0; i < kvp.Value.Count - 1; i++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(iliAltePA[kvp.Value[i]].Id)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(iliAltePA[kvp.Value[i + 1]].Id)].Value)
                                                {
                                                    bListenItemsAreEqual = false;
                                                    break;
                                                }
                                            }
                                            // Sind alle Listenwerte gleich, wird der Anlagebyte-Wert auf den Wert des ersten Elements gesetzt,
                                            // wenn er nicht schon darauf steht
                                            if (bListenItemsAreEqual == true)
                                            {
                                                // Example: key "120" with members whose ids 40 and
                                                // 41 both hold "1", while parameter 120 holds "0",
                                                // sets parameter 120 to "1". The key has to parse as
                                                // an int, because int.Parse is used on it.
                                                if (
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(kvp.Key)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(iliAltePA[kvp.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(kvp.Key)].Value =
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(iliAltePA[kvp.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The converted image is generated from the old parameter list,
                                // the edited items and the old SPP table, not from m_dbSPPTabelle.
                                RENVOTIXAnbindung_200.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(
                                    a_data, iliAltePA, listOfEditedItems,
                                    konvertiertesAbbild, dIdSppTable);

                                // Only files below version 200 get the firmware version copied in
                                // and a version conversion; from 200 on the generated image is
                                // used as it is.
                                if (int.Parse(pltlFileInformation.version) < 200)
                                {
                                    TrovisDllGemeinsameKlassen.CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(
                                        ref konvertiertesAbbild,
                                        pltlFileInformation);

                                    RENVOTIX_200.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild);
                                }

                                // Interlocks and import follow for both version ranges; the
                                // cleared flag then stops a second recalculation below.
                                RENVOTIX_200.RENVOTIXGetVerriegelungen(ref konvertiertesAbbild);

                                RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, konvertiertesAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false; // Das ist das gleiche Abbild -> muss nicht doppelt gemacht werden
                            }
                        }
                        // This runs when neither the 9999 restore nor the old-format path ran: the
                        // image is rebuilt from the tree as loaded.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

                            // When the file did not load id 8, the value of item "6" in the
                            // TroFile stored in the AppDomain is split into two bytes: the low
                            // byte goes to parameter 6 and the high byte to parameter 8.
                            if (!l.Contains("8"))   // 8 steuert nur das Laden
                            {
                                TroFileManager.CTroFile tf = AppDomain.CurrentDomain.GetData("TroFile") as TroFileManager.CTroFile;
                                ushort anlagewaehlerByte = Convert.ToUInt16(tf.parameterData.getByTroItem("6").Value);
                                // Example: 0x0305 (773) gives 5 after masking with 0x00ff, and 3
                                // after masking with 0xff00 and shifting right by 8.
                                ushort maskedEingangswaehler = (ushort)(anlagewaehlerByte & 0x00ff);
                                ushort maskedRegelkreiswaehler = (ushort)((anlagewaehlerByte)&0xff00);
                                maskedRegelkreiswaehler >>= 8;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue = maskedEingangswaehler;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue = maskedRegelkreiswaehler;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                            }

                            IBaseParameter parameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                            int fw = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                            int anlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                            int reglkreis = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                            int eingang = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                            IBaseParameter IDStarRegParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];
                            // Parameter 4 becomes 0 for firmware below 304 and 1 otherwise, the
                            // same rule PostReadVersion uses.
                            IDStarRegParameter.intValue = (fw < 304) ? 0 : 1;

                            // Parameter 9 is refreshed through SetShadowAnlage from the firmware
                            // and the values of parameters 8, 6 and 5.
                            Utility.SetShadowAnlage(parameter, fw, anlage, reglkreis, eingang);
                            // Parameter 5 takes the value of parameter 6 when id 8 was not loaded
                            // or when parameter 5 holds "0" or "65535"; otherwise parameter 6
                            // takes the value of parameter 5.
                            if (!l.Contains("8") || a_data[0].database.currentParameterTable.parameters[5].Value == "0" ||
                                a_data[0].database.currentParameterTable.parameters[5].Value == "65535")
                            {
                                a_data[0].database.currentParameterTable.parameters[5].Value = a_data[0].database.currentParameterTable.parameters[6].Value;
                            }
                            else
                            {
                                a_data[0].database.currentParameterTable.parameters[6].Value = a_data[0].database.currentParameterTable.parameters[5].Value;
                            }
                        }

                        SanityCheckGeraetAusgelesen(a_data);
                    }                    
                }
                else
                {
                    // TV4_ACTION_AUTO_DEFAULT returns right after the sanity check and skips the
                    // parameter-9999 image, the language setup and the modified-flag reset.
                    if(m_action == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
                    {
                        SanityCheckGeraetAusgelesen(a_data);
                        return true;
                    }
                    // Online, nothing happens here. Offline, the interlocks are recomputed unless
                    // an earlier hook has already done so and cleared the flag, in which case the
                    // flag is only reset.
                    if (!bApplicationIsOnlineMode)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }
                
                // Every path that reaches this line rebuilds the parameter-9999 image from the
                // final tree state.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // The language file is set and the handler is subscribed only while g_strLangCode
                // is empty.
                if (Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);

                    // Handler wird registriert
                    try
                    {
                        // Subscribes languageChangedEventHandler, which needs the database as
                        // sender so that it can read ModuleDirectory again.
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception t)
                    {
                        // A failed subscription is shown to the user and does not stop the method.
                        System.Windows.MessageBox.Show(t.Message + ":\r\n" + t.StackTrace);
                    }
                }

                // The global updating-after-upload flag is set at the end of every path that
                // reaches this line.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The modified flag is cleared only when it was clear on entry and is set now, so
            // changes made before this call keep the document marked as modified.
            if(!bWasModifiedBefore && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }

        /// <summary>
        /// Resets every IBaseParameter that has FlagHide to its defaultValue; other items and
        /// visible parameters keep their values. It runs at the end of most read and load paths.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem tItem in a_data)
            {
                if (tItem is IBaseParameter)
                {
                    if ((tItem.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
                    {
                        tItem.Value = tItem.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the version record in this fixed order: integer version, semantic version string,
        /// serial number, main and sub firmware. It then writes the chosen version string back into
        /// the item after the first.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
         {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            int version = cd.ExtractInt();
            string semanticVersion = cd.ExtractString();
            // The action is taken from the database's OperatingMode value, not from the
            // application info as elsewhere in this class.
            TTV4Action action = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            System.Diagnostics.Trace.WriteLine("PostReadVersion: action " + action);

            IBaseParameter IDStarRegParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];
            if (action == TTV4Action.Read)
            {
                // Only a Read sets parameter 4; for example, version 303 gives 0 and 304 gives 1.
                IDStarRegParameter.intValue = (version < 304) ? 0 : 1;
            }

            // Below 300 the decimal version number replaces the semantic string; for example, 172
            // becomes "172".
            if (version < 300)
                semanticVersion = version.ToString();

            int serialNo = cd.ExtractInt();
            int mainFWVersion = cd.ExtractInt();
            int subFWVersion = cd.ExtractInt();

            // The iterator is rewound and stepped one slot forward before the write.
            cd.InitIterator();
            cd.MoveIterator(1); // Generisch.C
            cd.AddString(semanticVersion, 2, 0); // Der zu übertragende Wert in Generisch.A

            return true;
        }

        /// <summary>
        /// Updates the special-flags item from an operation code: operation 0 toggles bit 5 off
        /// when it is set, and any other operation is ORed into the flags.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            // EditMerker: SONDERFLAGS

            cd.InitIterator();

            // The operation code comes first and the current flags second.
            int operation = cd.ExtractInt();
            int sonderFlags = cd.ExtractInt();

            // bit 0 RK1/2/3 TWW sind wir wenn 0 im Normalbetrieb und zwar ohne Sondermodi
            // bit 5 Explizite Adaption Aktiv                       < 32 aktiv >= 32 deaktiv
            // bit 6 Explizite Adaption abgeschlossen               < 64
            // bit 11 Vorregelung aktiv bei einer EANAUSLEGSTRT     > 2048
            // bit 12 Ext. Kurzadaption aktiv bei einer EANAUSLEGSTRT

            if (operation == 0)
            {
                // With operation 0 and bit 5 clear, ORing with 0 leaves the flags unchanged; with
                // bit 5 set, the bit is cleared, for example 0x24 becomes 0x04. A nonzero
                // operation is ORed in, for example 0x800 turns 0x04 into 0x804.
                if ((sonderFlags & 0x0020) == 0)
                    sonderFlags |= operation;
                else
                    sonderFlags &= ~0x0020;
            }

            else
                sonderFlags |= operation;

            string strDisplay = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", operation, sonderFlags);

            // After two reads the iterator stands one slot past the flags, so stepping back one
            // makes AddString overwrite the flags just read.
            cd.MoveIterator(-1);
            cd.AddString(sonderFlags, 2, 0);
            // The result is also kept in the global g_intSonderFlags_200 for other hooks.
            CGlobals.g_intSonderFlags_200 = sonderFlags;


            return true;
        }


        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            // The table maps a position to a bit number. The positions used below are 9, 16 and
            // 10, which are bits 8, 14 and 9.
            int[] bitNumbers = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };


            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            int value = cd.ExtractInt();
            string val = "";
            val = string.Format("{0:X2}", value);
            {
                // The first three writes are bits 8, 14 and 9 of the value as 0 or 1; for example,
                // 0x1100 writes 1, 0, 0.
                cd.AddString(((value & (1 << bitNumbers[9])) == 0x0000) ? 0 : 1, 2, 0);
                cd.AddString(((value & (1 << bitNumbers[16])) == 0x0000) ? 0 : 1, 2, 0);
                cd.AddString(((value & (1 << bitNumbers[10])) == 0x0000) ? 0 : 1, 2, 0);

                // EditMerker: EANAUSLEGSTRT
                cd.MoveIterator(1);
                // After one skipped slot come bit 8 again, then bits 12 and 13 (0x1000 and
                // 0x2000); 0x1100 writes 1, 1, 0 here.
                cd.AddString(((value & (1 << bitNumbers[9])) == 0x0000) ? 0 : 1, 2, 0);
                cd.AddString(((value & 0x1000) == 0x0000) ? 0 : 1, 2, 0);
                cd.AddString(((value & 0x2000) == 0x0000) ? 0 : 1, 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Das ist eine Methode, die missbraucht wird um verschiedene Zusätzliche Behandlungen beim Edit Sondermodi
        /// der RENVOTIX-Anbindung auszuführen
        /// </summary>
        /// <param name="a_data">Parameter der ausgeführter PreEdit-Methode</param>
        /// <param name="a_applicationInfo">unverändert</param>
        /// <param name="a_delayedOperation">unverändert</param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, 
                                                                              IApplicationInfo a_applicationInfo,
                                                                              IList<IDelayedOperation> a_delayedOperation)
        {
            // Values are read in this fixed order: current text, a value that the installed
            // version number replaces, optional label, bit number, flag word, second flag word,
            // then the special-flags-2 word. The option pairs follow after that.
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);

            cd.InitIterator();
            string count = string.Format("{0}", cd.GetCount());


            Trovis55xxGUIs.CComboEditDlg ceDlg = new Trovis55xxGUIs.CComboEditDlg();

            string text = cd.ExtractString();
            string value = cd.ExtractString();

            // Hier wird es drauf gesetzt
            value = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            // The optional value is only used as the dialog's label text.
            string optionalValue = cd.ExtractString();

            int OperationsLiteralId = cd.ExtractInt();
            int flagAddress = cd.ExtractInt();
            int flagAddress2 = cd.ExtractInt();

            string strValue1 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            // The special-flags-2 word read here becomes the global value, which the modern branch
            // changes and the end of the method writes back.
            CGlobals.g_intSonderFlags2_200 = cd.ExtractInt();
            strValue1 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            string def = null;
            string def1 = null;
            string value1 = null;
            int i = 0;
            bool found1 = false;


            // The branch depends on the installed version number, not on data read from the items.
            if (System.Int32.Parse(value) < 200)
            {
                // For versions below 200 the option pairs start four slots further on, and two
                // def/value pairs are read (i goes from 4 to 0 in steps of 2).
                cd.MoveIterator(4);
                i = 4;
                while (i != 0)
                {
                    def1 = cd.ExtractString();
                    value1 = cd.ExtractString();
                    try
                    {
                        // A repeated def key makes Add throw ArgumentException, which is ignored
                        // here, so the first pair with that key stays.
                        ceDlg.m_dataMap.Add(def1, value1);
                        // compare def value -> default is SM
                        if (string.Compare(value1, text) == 0)
                        {
                            found1 = true;
                            def = def1;
                        }
                    }
                    catch (System.ArgumentException)
                    {
                    }
                    i -= 2;
                }
                if (!found1)
                {
                    int intUserChoice = System.Int32.Parse(text);
                }

                ceDlg.m_strChoice = string.Format("{0}", text);
                ceDlg.m_strText = string.Format("{0}", optionalValue);

                // Cancelling the dialog keeps the original text, which is still written back at
                // the end.
                ceDlg.ShowDialog();

                // Standardfall am GUI wird Schleichmenge, Warmwasserbegrenzung aufgerufen
                if (ceDlg.DialogResult == true)
                {
                    // The chosen entry replaces text, and the rewind at the end writes it into
                    // slot 0.
                    text = string.Format("{0}", ceDlg.m_strChoice);
                }
            }
            else
            {
                // From version 200 the two option pairs are read directly from the current
                // iterator position.
                i = 4;
                while (i != 0)
                {
                    def1 = cd.ExtractString();
                    value1 = cd.ExtractString();
                    try
                    {
                        ceDlg.m_dataMap.Add(def1, value1);
                        // compare def value -> default is SM
                        if (string.Compare(value1, text) == 0)
                        {
                            found1 = true;
                        }
                    }
                    catch (System.ArgumentException e)
                    {
                        System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                    }
                    i -= 2;
                }

                ceDlg.m_strChoice = string.Format("{0}", text);
                ceDlg.m_strText = string.Format("{0}", optionalValue);

                // Here a repeated key is reported in a message box instead of being ignored.
                ceDlg.ShowDialog();
                // Benutzerauswahl
                if (ceDlg.DialogResult == true)
                {
                    // A nonzero choice clears bit 0 of the special-flags-2 word; a zero choice
                    // sets it and opens a second dialog for one bit of the flag word.
                    text = string.Format("{0}", ceDlg.m_strChoice);

                    // Nur für moderne Version editiere Sondermodi2
                    if (System.Int32.Parse(text) != 0)
                    {
                        // Only bit 0 changes; the other bits of the global word keep their values.
                        CGlobals.g_intSonderFlags2_200 &= ~0x0001;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 0x0001;

                        string strV = "{0}";
                        // The second dialog starts from the current state of bit
                        // OperationsLiteralId in flagAddress; for example, bit 3 with a flag word
                        // of 0x08 gives "1".
                        string choice = string.Format(strV, ((flagAddress & (1 << OperationsLiteralId)) == 0x0000) ? 0 : 1);

                        string traceText = string.Format("{0}  {1:X4}", choice, flagAddress);


                        i = 4;
                        found1 = false;

                        // A fresh dialog keeps the options of the first dialog out of the second.
                        ceDlg = new Trovis55xxGUIs.CComboEditDlg();
                        ceDlg.m_dataMap.Clear();
                        // The second dialog's two pairs are read from the iterator position where
                        // the first loop stopped.
                        while (i != 0)
                        {
                            def1 = cd.ExtractString();
                            value1 = cd.ExtractString();
                            try
                            {
                                ceDlg.m_dataMap.Add(def1, value1);
                                // compare def value -> default is SM
                                if (string.Compare(value1, choice) == 0)
                                {
                                    found1 = true;
                                }
                            }
                            catch (System.ArgumentException e)
                            {
                                System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                            }
                            i -= 2;
                        }

                        ceDlg.m_strChoice = string.Format("{0}", choice);
                        ceDlg.m_strText = string.Format("{0}", optionalValue);
                        ceDlg.ShowDialog();
                        if (ceDlg.DialogResult == true)
                        {
                            choice = string.Format("{0}", ceDlg.m_strChoice);
                            traceText = string.Format("user choice={0}", choice);

                            // Choosing 0 clears the bit and any other value sets it; with bit 3,
                            // 0x08 becomes 0x00 or stays 0x08.
                            int nVal = System.Int32.Parse(choice);

                            if (nVal == 0)
                            {
                                flagAddress &= ~(1 << OperationsLiteralId);
                            }
                            else
                            {
                                flagAddress |= 1 << OperationsLiteralId;
                            }

                            // The updated flag word goes into slot 4 after a rewind, the slot from
                            // which flagAddress was read.
                            cd.InitIterator();
                            cd.MoveIterator(4);

                            cd.AddString(flagAddress, 2, 0);
                        }
                    }
                }
            }

            // The final choice, or the unchanged text when a dialog was cancelled, is written to
            // slot 0.
            cd.InitIterator();		// Löst edit ausführung aus
            cd.AddString(text, 2, 0);

            // The special-flags-2 word, changed or not, is written five slots further on.
            cd.MoveIterator(5);		// Aktualisiert neue Merker
            cd.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            strValue1 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }

        /// <summary>
        /// Turns a raw value into its display def by searching the option pairs for a second
        /// element equal to the value; when no pair matches, the raw value is returned.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            // The value comes first; the version slot is read and then replaced by the installed
            // version number.
            string value = cd.ExtractString();
            string version = cd.ExtractString();
            // Hier wird sie gesetzt
            version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strValue = string.Format("Value To Convert({0}", value);

            int nCount = cd.GetCount();

            // After two reads and one skip the iterator is at slot 3; versions below 200 skip four
            // more slots to slot 7.
            cd.MoveIterator(1);

            if (System.Int32.Parse(version) < 200)
            {
                cd.MoveIterator(4);
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }


            string def = "";
            string text = "";
            bool found = false;
            // Exactly two def/text pairs are examined, since nCount is 4 and drops by 2 for each
            // pair.
            while (nCount != 0)
            {
                def = cd.ExtractString();
                text = cd.ExtractString();
                // Example: pairs ("Aus", "0") and ("Ein", "1") with value "1" return "Ein"; value
                // "2" matches neither pair and is returned unchanged.
                if (text.CompareTo(value) == 0)
                {
                    found = true;
                    break;
                }
                nCount -= 2;
            }

            if (found)
            {
                strValue = string.Format("Value({0})   {1} --> {2}", value, def, text);
                value = def;
            }


            // iconIndex -1 goes out with the result.
            TConvertInResult record = new TConvertInResult();
            record.iconIndex = -1;
            record.Value = value;
            return record;
        }

        /// <summary>
        /// The reverse of ConvertSchleichMengBegrToProcessed: it matches the first element of each
        /// pair and returns the second, with the same slot layout and version skip.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            string value = cd.ExtractString();
            string version = cd.ExtractString();
            // Hier wird sie gesetzt
            version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strValue = string.Format("Value To Convert({0}", value);

            int nCount = cd.GetCount();

            cd.MoveIterator(1);

            if (System.Int32.Parse(version) < 200)
            {
                cd.MoveIterator(4);
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }


            string def = "";
            string text = "";
            bool found = false;
            while (nCount != 0)
            {
                def = cd.ExtractString();
                text = cd.ExtractString();
                // Example: pairs ("Aus", "0") and ("Ein", "1") with value "Ein" return "1"; an
                // unmatched value is returned as it is.
                if (def.CompareTo(value) == 0)
                {
                    found = true;
                    break;
                }
                nCount -= 2;
            }

            strValue = string.Format(" Reverse Value({0})  {1} --> {2}", value, def, text);

            if (found)
            {
                value = text;
            }

            return value;
        }

        /// <summary>
        /// Copies one on/off value into a run of items and keeps the matching bit of the
        /// special-flags word in step with it. The version that is read is replaced by the
        /// installed version number.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data,
                                                                  IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            float versionPresenting = (float)cd.ExtractFloat(); // Wert fuer bestimmt Versionsabhäntigkeit
            // Hier wird sie gesetzt                        
            versionPresenting = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            // With version 200 or later, a value of 0 returns at once and changes nothing.
            int value = cd.ExtractInt();
            if (value == 0 && versionPresenting >= 200f) // Rueckschreiben kann bei hoeheren aktualisierungen durchaus 0 auftreten
                return true;

            // One slot is skipped; then the bit number, the special flags, an additional flag word
            // and the copy count are read in order.
            cd.MoveIterator(1);
            int bit = cd.ExtractInt();
            int sonderFlags = cd.ExtractInt();
            int addFlagInt = cd.ExtractInt();

            if (versionPresenting >= 200f)
            {
                // From version 200 the value is taken from the flag bit itself, so the set or
                // clear below leaves the special flags unchanged; only older versions let the
                // value that was read drive the bit.
                value = (((sonderFlags & (1 << bit)) == 0x0000)) ? 0 : 1;
            }

            // The count says how many following items receive the value.
            int cnt = cd.ExtractInt();


            string str = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), value);

            // Kopiert alle Eintraege
            for (int i = 0; i < cnt; i++)
            {
                cd.AddString(value, 2, 0);
            }

            // Example for an older version: bit 3, flags 0x00 and value 1 give flags 0x08; value 0
            // with flags 0x08 gives 0x00.
            if (value == 0)
            {
                sonderFlags &= ~(1 << bit);
            }
            else
            {
                sonderFlags |= 1 << bit;// EditStatusMErker
            }

            // After a rewind, the bit state goes into slot 2 and the flags go into the slot after
            // the next one.
            cd.InitIterator();

            cd.MoveIterator(2); // EditMerker: Anlagenwahlbyte
            cd.AddString((((sonderFlags & (1 << bit)) == 0x0000)) ? 0 : 1, 2, 0);

            cd.MoveIterator(1);
            cd.AddString(sonderFlags, 2, 0); //idx 14

            cd.MoveIterator(2);

            string strInfo = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", sonderFlags, value);

            return true;
        }


        /// <summary>
        /// Ermoeglicht eine Sondermodibehanndlung für die Sondermodi, die Temp-Funktion TWW und die ARUeberwachung
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data,
                                                                  IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads the special-flags value and a second value, which the database user level
            // replaces. Bit 5 alone goes into the third slot and the full value, possibly with bit
            // 0 added, into slot 0.
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);

            cd.InitIterator();

            int val1 = cd.ExtractInt();
            int val2 = cd.ExtractInt();

            val2 = a_applicationInfo.getDatabase().userLevel;
            // val3 is 32 when bit 5 of val1 is set and 0 otherwise.
            int val3 = ((val1 & (1 << 5)) == 0x0000) ? 0 : (1 << 5);


            // User levels 1 and 3 set the global g_intExtKurzAdap_200 to 1; any other level sets
            // it to 0.
            switch (val2)
            {
                case 1:
                case 3:		// bit 11 Vorregelung aktiv bei einer EANAUSLEGSTRT   <2048 aktiv
                    // bit 12 12 Ext. Kurzadaption aktiv bei einer EANAUSLEGSTRT  <4096
                    CGlobals.g_intExtKurzAdap_200 = 1; // "Kurzadaption"
                    break;
                default:
                    CGlobals.g_intExtKurzAdap_200 = 0; // user mode
                    break;
            }
            // With a nonzero g_intExtKurzAdap_200, bit 0 is ORed in; for example, val1 0x24 at
            // level 3 becomes 0x25.
            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                val1 |= CGlobals.g_intExtKurzAdap_200; // "Ext. Kurzadaption"
            }

            // After two reads this writes bit 5 alone into the third slot.
            cd.AddString(val3, 2, 0); // EditMerker: SONDERFLAGS	

            // EditMerker: Anlagenwahlbyte
            cd.InitIterator();

            cd.AddString(val1, 2, 0);		// Hier wird der GEsamtwert an den GUI zurückgegeben

            return true;
        }

        /// <summary>
        /// Normalizes a written value: 129 and 130 become 128, and 1 and 2 become 0, written back
        /// into the same slot; any other value is only stored in the global.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            int rData = cd.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = rData;

            if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                // After one read, stepping back one points at the value just read.
                cd.MoveIterator(-1);
                cd.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                     CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                cd.MoveIterator(-1);
                cd.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            string value;
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            value = cd.ExtractString();

            return true;
        }

        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data,
                                                  IApplicationInfo a_applicationInfo,
                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);

            cd.InitIterator();
            // The whole word is stored globally and only bit 0 goes into the next slot; for
            // example, 0x05 writes 1.
            CGlobals.g_intSonderFlags2_200 = cd.ExtractInt();

            cd.AddString(CGlobals.g_intSonderFlags2_200 & 0x0001, 2, 0);

            return true;
        }
        /// <summary>
        /// EditMerker
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);

            cd.InitIterator();

            // Start and stop times are read in that order and kept in globals.
            CGlobals.g_intStartZeit_200 = cd.ExtractInt();
            CGlobals.g_intStopZeit_200 = cd.ExtractInt();

            // EnableLock receives true when start and stop differ and false when they are equal,
            // for example both 0.
            cd.EnableLock((CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200));
            return true;
        }

        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo,
                                                                 IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);

            cd.InitIterator();

            // A nonzero operation code stores the value in g_intDurchflussGrenzWertHk_200, and
            // zero stores it in g_intLeistungGrenzWertHk_200.
            int op = cd.ExtractInt();
            double value = cd.ExtractFloat();
            // The int cast truncates toward zero; for example, 12.9 is stored as 12.
            if (op != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)value;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)value;

            return true;
        }


        /// <summary>
        /// The read-side twin of PostEditSchleichMengBegr. It uses the version found in the data,
        /// does its work only when the value is 0 or the version is below 200, and also writes the
        /// additional flag word after the flags.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);

            cd.InitIterator();

            float versionPresenting = (float)cd.ExtractFloat(); // Wert fuer bestimmt Versionsabhäntigkeit

            int value = cd.ExtractInt();
            // From version 200 on, a nonzero value returns at once; this is the opposite of the
            // condition in PostEditSchleichMengBegr.
            if (value != 0 && versionPresenting >= 200f)
                return true;


            cd.MoveIterator(1);
            int bit = cd.ExtractInt();
            int sonderFlags = cd.ExtractInt();
            int addFlagInt = cd.ExtractInt();
            // From version 200 the value is taken from the flag bit, so the value written into the
            // run always matches the flags.
            if (versionPresenting >= 200f)
            {
                value = (((sonderFlags & (1 << bit)) == 0x0000)) ? 0 : 1;
            }

            int cnt = cd.ExtractInt();


            string str = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), value);

            // Kopiert alle Eintraege
            for (int i = 0; i < cnt; i++)
            {
                cd.AddString(value, 2, 0);
            }

            if (value == 0)
            {
                sonderFlags &= ~(1 << bit);
            }
            else
            {
                sonderFlags |= 1 << bit;
            }

            // Same layout as in the edit hook: the bit state goes into slot 2, then after one skip
            // the flags, followed here by the additional flag word.
            cd.InitIterator();

            cd.MoveIterator(2); // EditMerker: Anlagenwahlbyte
            cd.AddString((((sonderFlags & (1 << bit)) == 0x0000)) ? 0 : 1, 2, 0);



            cd.MoveIterator(1);
            cd.AddString(sonderFlags, 2, 0); //idx 14
            cd.AddString(addFlagInt, 2, 0);


            string strInfo = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", sonderFlags, value);

            return true;
        }

        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Combines a flag into the stored value when the first item is nonzero; otherwise it
            // applies the same normalization as PostWriteWMZ1TarUmSchaltung_200. Any exception is
            // shown in a message box and makes the method return false.
            try
            {
                GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
                cd.InitIterator();

                // Values are read in this order: the on/off item, the flag to OR in, then the
                // stored value.
                bool value = cd.ExtractInt() != 0;
                int myFlag = cd.ExtractInt();
                int rData = cd.ExtractInt();

                // The global keeps the stored value as read, before any OR is applied.
                CGlobals.g_intTarifUmSchaltung_200 = rData;

                // EditMerker: Setze Wert für schließt/öffnet
                if (value == true)
                {
                    // Only the low bytes are combined; for example, flag 0x80 with value 0x01
                    // writes 0x81 (129) back into the value slot.
                    rData = (byte)myFlag | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    cd.MoveIterator(-1);
                    cd.AddString(rData, 2, 0);
                }
                else
                {
                    // With the first item zero, 129 and 130 are written back as 128 and 1 and 2 as
                    // 0, as in PostWriteWMZ1TarUmSchaltung_200.
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                        CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        cd.MoveIterator(-1);
                        cd.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                             CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        cd.MoveIterator(-1);
                        cd.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                string sText = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                System.Windows.MessageBox.Show(sText);
                return false;
            }

        }

        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, 
                                                                              IApplicationInfo a_applicationInfo,
                                                                              IList<IDelayedOperation> a_delayedOperation)
        {
            // Display texts for the combinations 1 to 15.
            Dictionary<string, string> vorrangTextLut = new Dictionary<string,string>()
                {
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

            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            string value = cd.ExtractString();

            // ############# modifiziert 2.03 -> man selektiert nur eine Tabelle und muss die Auswahlwerte explizit berechnen ########
            int nVorrangMask = 0;
            // The allowed combinations come from RENVOTIXRangeVorrangRegelkreisBestimmen, which is
            // run on an image generated from the current tree.
            Reglerabbild reglerAbbild = new Reglerabbild(1);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXRangeVorrangRegelkreisBestimmen(ref reglerAbbild, ref nVorrangMask);

            //--------------- Dynamic Table ---------------
            Trovis55xxGUIs.CComboEditDlg ceDlg = new Trovis55xxGUIs.CComboEditDlg();
            // für eine Maske wird ja auch die gesetzte Kombi nachgestellt.
            for (int i = 0; i <= nVorrangMask; i++)
            {
                // Every i from 1 up to the mask that has at least one bit and only bits of the
                // mask is offered; for example, mask 5 offers 1 "RK1", 4 "RK3" and 5 "RK1 + RK3",
                // while 2 and 3 are left out. A mask of 0 offers nothing.
                if ((i & nVorrangMask) > 0 && ((i & ~nVorrangMask) == 0))
                {
                    // The text is the map key and the number its value, so the dialog shows texts
                    // and returns numbers.
                    ceDlg.m_dataMap.Add(vorrangTextLut[i.ToString()], i.ToString());
                }
            }
            // The current value is preselected and the name of the first item is used as the
            // label.
            ceDlg.m_strChoice = string.Format("{0}", value);
            ceDlg.m_strText = string.Format("{0}", a_data[0].name);

            if (ceDlg.ShowDialog() == true)
            {
                value = string.Format("{0}", ceDlg.m_strChoice);
            }

            // After one read, stepping back one writes the chosen or unchanged value over the
            // original slot.
            cd.MoveIterator(-1);
            cd.AddString(value, 2, 0);

            return true;
        }

        /// <summary>
        /// Turns a raw value into its display def. It reads the value and one more item, then
        /// checks the remaining def/text pairs for a text equal to the value; when none matches, it
        /// returns "Rk1".
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            TConvertInResult record = new TConvertInResult();
            // The icon is taken from the second item before the try, so it is set even when the
            // lookup fails.
            record.iconIndex = a_data[1].iconIndex;

            try
            {
                cd.InitIterator();

                string value = cd.ExtractString();
                string value2 = cd.ExtractString();

                string strValue = string.Format("{0}, {1}", value, value2);
                int nCount = cd.GetCount();

                strValue = strValue + nCount.ToString() + ", ";

                // Two items have been read, so the pairs take GetCount minus 2 slots, and a pair
                // is read only while at least two remain.
                nCount -= 2;

                string def = string.Empty; ;
                string text = string.Empty;
                bool found = false;
                while (!(nCount < 2))
                {
                    def = cd.ExtractString();
                    text = cd.ExtractString();

                    strValue = strValue + "(" + def + ", " + text + "), ";

                    value2 = text;
                    // Example: pairs ("RK1", "1") and ("RK2", "2") with value "2" give "RK2".
                    if (string.Compare(value2, value) == 0)
                    {
                        found = true;
                        break;
                    }
                    nCount -= 2;
                }


                if (found)
                {
                    record.Value = def;
                }
                else
                {
                    // With no match the result is "Rk1". If an exception is caught, the record
                    // goes back without a Value and the error is shown.
                    record.Value = string.Format("{0}", "Rk1");
                }

                return record;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return record;
        }


        /// <summary>
        /// The reverse of ConvertVorrangToProcessed: it compares the first element of each pair
        /// with the value and returns the second element, or the value itself when none matches.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            string value = cd.ExtractString();
            int nCount = cd.GetCount();

            // This expects an odd count, one value followed by pairs, so that nCount reaches
            // exactly zero; for example, a count of 5 gives 4 and two pairs.
            nCount--;

            string def = string.Empty;
            string text;
            string value2 = def;
            text = def;
            def = def;
            bool found = false;
            while (nCount != 0)
            {
                def = cd.ExtractString();
                text = cd.ExtractString();
                value2 = def;
                if (string.Compare(value2, value) == 0)
                {
                    found = true;
                    break;
                }
                nCount -= 2;
            }
            if (found)
            {
                value = text;
            }

            return value;
        }


        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            // The value is copied unchanged into the next slot.
            int val = cd.ExtractInt(); // Bit 4/3/2
            cd.AddString(val, 2, 0);

            return true;
        }

        // Dynamische Hilfsmethoden
        /// <summary>
        /// Wird benutzt, die den FBIdentifier schaltet/editiert
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            // Applies a function-block change. It takes the edited parameter off the front of the
            // list, finds that parameter after the STARTREGLERABBILD marker, and walks back to the
            // nearest directory table. The FBPARAMETERANFANG markers passed on the way give the
            // block number, and the name of the item after the table gives the FB index. The list
            // must contain STARTREGLERABBILD, because the search below has no bound.
            int nAnlage_I = 0;
            int nIndexFB_I = 0;
            int nCounterFBParameter_I = 0;
            int nCounterParameterList_I = 0;
            int nPos_I = 0;
            
            ITreeItem item = a_data[0];
            // RemoveAt changes the caller's list, so the parameter is no longer in it when the
            // image is generated.
            a_data.RemoveAt(0);

            IBaseParameter parameter = (IBaseParameter)item;

            // Position bereinigen
            while (a_data[nPos_I++].name != "STARTREGLERABBILD") ;

            // Position der SChreibordnung finden
            nCounterParameterList_I = nPos_I;
            // Searching starts one slot past STARTREGLERABBILD, since nPos_I ends one past the
            // marker. Items whose type name contains "DIRECTORYTABLE" are skipped.
            while (nCounterParameterList_I < a_data.Count)
            {
                if (!(a_data[nCounterParameterList_I] as object).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {

                    try
                    {
                        // An item that is not an IBaseParameter makes the cast give null, and the
                        // .id access throws; that is caught and logged, and the search goes on.
                        if (parameter.id == (a_data[nCounterParameterList_I] as IBaseParameter).id)
                            break;
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.Message);
                    }
                }

                ++nCounterParameterList_I;
            }

            // keine Version im AB gefunden
            if (nCounterParameterList_I == a_data.Count)
                return true;

            // Suche Anlagennr um FB-Rubrikennummer zu setzen
            nCounterFBParameter_I = nCounterParameterList_I;
            // When no match is found the method returns true and changes nothing; otherwise it
            // walks back from the match to the nearest directory table.
            while (true)
            {
                --nCounterParameterList_I;
                if ((a_data[nCounterParameterList_I] as object).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                // Each FBPARAMETERANFANG marker passed on the way adds one; for example, [table,
                // "3", FBPARAMETERANFANG, …, FBPARAMETERANFANG, …, parameter] gives nAnlage_I 2
                // and index 3.
                if (a_data[nCounterParameterList_I].name == "FBPARAMETERANFANG")
                    ++nAnlage_I;
            }
            // The name of the item right after the directory table must parse as an integer; it
            // becomes the FB index.
            nIndexFB_I = System.Convert.ToInt32(a_data[nCounterParameterList_I + 1].name);  // Name ist die _TREE200.Id bzw der Anzahl der Kacheln

            // Konvertierung der GUI-Daten in den FB
            Reglerabbild reglerAbbild = new Reglerabbild(1);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // QCAFBAendern changes the image for that FB index and block count, and the result
            // goes back into the tree.
            RENVOTIX_200.QCAFBAendern(ref reglerAbbild, nIndexFB_I, nAnlage_I);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            // The next UpdateAfterUpload_200 pass skips its interlock recalculation once.
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            // Changes the plant configuration through RENVOTIXAnlageAendern and imports the
            // result.
            Reglerabbild reglerAbbild = new Reglerabbild(1);

            // The image starts from cold-start values before the tree values are written into it.
            RENVOTIX_200.RENVOTIXReglerKaltstart(ref reglerAbbild);

            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXAnlageAendern(ref reglerAbbild);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            // As with the other change hooks, this stops one recalculation in
            // UpdateAfterUpload_200.
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Kleine und namensgleiche Version. FB_Aendern konvertiert ein ganzen AB:RA
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            // Applies a change to one parameter of a function block. It finds the parameter,
            // counts its offset inside the block, counts the earlier blocks, reads the FB index
            // after the directory table, and passes all of them to QCAFBParameterAendern. The
            // edited value is copied into the generated image first.
            int nAnlageSpeicherId_I = 0;
            int nIndexFB_I = 0;
            int nCounterFBParameter_I = 0;
            int nCounterParameterList_I = 0;
            int nPos_I = 0;
            int nSegment_I = 0;

            // FB aus Anbindungsliste isolieren
            ITreeItem item = a_data[0];
            // The edited parameter moves from the front to the end of the list, so it still takes
            // part in the generation and the search below will at worst find it there.
            a_data.RemoveAt(0);

            // an das Ende gelegt um Konvertierung unveraendert zu lassen
            a_data.Add(item);

            IBaseParameter parameter = (IBaseParameter)item;

            // A parameter whose only tree node has "HiddenDirectoryVersionIssue_IXRIRIO." in its
            // full name returns at once with no change. By then it has already been moved to the
            // end of the list.
            IList<IBaseTreeNode> lTNBaum = a_data[0].database.currentTreeTable.getParameterTreeNodes(parameter);
            if (lTNBaum.Count == 1 && (lTNBaum[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                return true;


            // Position bereinigen
            while (a_data[nPos_I++].name != "STARTREGLERABBILD") ;

            // Position der Schreibordnung finden
            nCounterParameterList_I = nPos_I;
            // Same search as in FB_Aendern: after the STARTREGLERABBILD marker, skipping directory
            // tables.
            while (nCounterParameterList_I < a_data.Count)
            {
                if (!(a_data[nCounterParameterList_I] as object).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        // Items that are not IBaseParameter make the .id access throw; this is
                        // caught and logged.
                        if (parameter.id == (a_data[nCounterParameterList_I] as object as IBaseParameter).id)
                            break;
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.Message);
                    }
                }

                ++nCounterParameterList_I;
            }

            nCounterFBParameter_I = nCounterParameterList_I;
            // nSegment_I counts the items between the parameter and the FBPARAMETERANFANG marker
            // before it; for example, a marker at 10 and the parameter at 14 give 3.
            while (a_data[nCounterParameterList_I - nSegment_I - 1].name != "FBPARAMETERANFANG") // 1010
                ++nSegment_I;

            // The position moves to one slot below that marker, 14 - (3 + 2) = 9 in the example,
            // so the marker itself is not counted.
            nCounterParameterList_I -= (nSegment_I + 2);

            // The backward walk counts the earlier FBPARAMETERANFANG markers up to the nearest
            // directory table, which gives the block memory id.
            while (true)
            {
                --nCounterParameterList_I;

                if ((a_data[nCounterParameterList_I] as object).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                if (a_data[nCounterParameterList_I].name == "FBPARAMETERANFANG")
                    ++nAnlageSpeicherId_I;
            }
            // The name of the item after the table must parse as an integer and becomes the FB
            // index, as in FB_Aendern.
            nIndexFB_I = System.Convert.ToInt32(a_data[nCounterParameterList_I + 1].name); // Name ist die _TREE200.Id bzw der Anzahl der Kacheln

            Reglerabbild reglerAbbild = new Reglerabbild(1);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // The single edited value is written into the generated image before the change
            // routine runs on it.
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(item, reglerAbbild, m_dbSPPTabelle);

            // QCAFBParameterAendern receives the FB index, the block id and the offset inside the
            // block, and the result is imported.
            RENVOTIX_200.QCAFBParameterAendern(ref reglerAbbild, nIndexFB_I, nAnlageSpeicherId_I, nSegment_I);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Zur Änderung eines beliebigen Parameters Parameters bis auf die speziellen obigen.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            // Changes one ordinary parameter. It generates the image from the rest of the list,
            // copies in the edited value, runs the interlocks and imports the result. Afterwards
            // it clamps every enabled parameter that has a limit flag to its range.
            ITreeItem item = a_data[0];
            string value = a_data[0].Value;
            
            // The value is taken before RemoveAt, so the edited item's value is known when it is
            // copied in separately.
            a_data.RemoveAt(0);
   
            Reglerabbild reglerAbbild = new Reglerabbild(1);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);

            // The value taken before removal is set on the item again just before it is copied
            // into the image.
            item.Value = value;

            RENVOTIXAnbindung_200.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(item, reglerAbbild, m_dbSPPTabelle);

            // Interlocks are computed on the image that already holds the edited value, so the
            // import reflects its effects.
            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            // Only IBaseParameter items with a lower or upper limit flag and without FlagDisabled
            // are checked.
            IEnumerable<ITreeItem> readLimitationsList = from c in a_data
                                                         where c is IBaseParameter
                                                             && ((((c as IBaseParameter).parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                                             && (((c as IBaseParameter).parameterFlags & TParameterFlags.FlagDisabled) == 0))
                                                         select (c as ITreeItem);
            bool tooLowOrTooHigh;
            foreach (ITreeItem readLimitation in readLimitationsList)
            {
                tooLowOrTooHigh = false;
                // The maximum is checked first; for example, with range 10..90, a value of 95
                // becomes 90, 5 becomes 10 and 50 is left as it is.
                if (readLimitation.doubleValue > readLimitation.maxValue)
                {
                    readLimitation.doubleValue = readLimitation.maxValue;
                    tooLowOrTooHigh = true;
                }
                else if (readLimitation.doubleValue < readLimitation.minValue)
                {
                    readLimitation.doubleValue = readLimitation.minValue;
                    tooLowOrTooHigh = true;
                }

                if (tooLowOrTooHigh)
                {
                    System.Diagnostics.Trace.WriteLine("Parameter " + readLimitation.name + " : wurde begrenzt ###############################################");
                }
            }

            return true;
        }

        /// <summary>
        /// Hilfsmethode für den DefaultWert.
        /// </summary>
        /// <param name="a_data">Auto</param>
        /// <param name="a_applicationInfo">Auto</param>
        /// <returns>der Default wert</returns>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            try
            {
                // The id of the first item is the one looked up; the items after it are used only
                // when the cache is built.
                int paramId = (a_data[0] as IBaseParameter).id;
                // The cache is built once, from the list given to the first call. Later calls with
                // other lists get "0" for ids that list did not contain.
                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string>();
                    if (m_dbSPPTabelle == null)
                    {
                        SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                    }
                    // Defaults come from a cold-start image read through DefaultWerteAuslesen.
                    Reglerabbild reglerAbbild = new Reglerabbild(1);
                    RENVOTIX_200.RENVOTIXReglerKaltstart(ref reglerAbbild);
                    RENVOTIXAnbindung_200.RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, reglerAbbild, m_dbSPPTabelle, m_dDefaults);
                    // Originaldefaults einpflegen
                    for (int i = 1; i < a_data.Count; i++)
                    {
                        // For each parameter after the first, a fixed default is added only if the
                        // cold-start pass did not already store that id.
                        if (a_data[i] is IBaseParameter)
                        {
                            int id = (a_data[i] as IBaseParameter).id;
                            string def = m_dDefaults.ContainsKey(id) ? m_dDefaults[id] : null;

                            // Constant-Value Limitation
                            if (m_dFixDefaults.ContainsKey(id))
                            {
                                def = m_dFixDefaults[id];
                            }

                            if (def != null && !m_dDefaults.ContainsKey(id))
                            {
                                m_dDefaults.Add(id, def);
                            }

                        }
                    }
                }
                if (m_dDefaults.ContainsKey(paramId))
                {
                    string def = m_dDefaults[paramId];
                    // An empty stored default becomes "0"; for example, "" gives "0" and "12"
                    // gives "12".
                    return (def == "") ? "0" : def;
                }

                // An id with no cached default gives "0", and so does any exception.
                return "0";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            // Online, at most once a minute, the method reads a few parameters directly, then
            // loads the image file and maybe imports its version-converted form. In every case it
            // finally rebuilds the image from the tree with interlocks and resets hidden
            // parameters.
            IApplicationRemoteControl rmc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bApplicationIsOnlineMode = rmc.isOnlineMode;
            if (bApplicationIsOnlineMode)
            {
                // höchstens einmal pro Minute auslesen
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds >60)
                {
                    // The communication adapter is taken here and disposed of after the read,
                    // whether or not the read succeeded.
                    IEasyCommunicationAdapter eca = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication commServer = eca.getClientDeviceCommunication();

                    CReadWriteParameter rwp;

                    List<CReadWriteParameter> rwpList = new List<CReadWriteParameter>();
                    List<ITreeItem> lTwinCheck = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dic = new Dictionary<string, ITreeItem>();

                    // Only IBaseParameter items that have a communication item are considered.
                    foreach (ITreeItem item in a_data)
                    {
                        if (item is IBaseParameter && ((item as ITreeItem).communicationItem != null))
                        {
                            ITreeItem dummy;
                            // The first item for each communication item is read; later items with
                            // the same communication item are kept as twins and get the value that
                            // was read.
                            if (!dic.TryGetValue((item as IBaseParameter).communicationItem, out dummy))
                                dic.Add((item as IBaseParameter).communicationItem, item);
                            else
                            {
                                lTwinCheck.Add(item);
                                continue;
                            }

                            rwp = new CReadWriteParameter();
                            rwp.id = (item as IBaseParameter).communicationItem;                            
                            rwp.data = "0";
                            try
                            {
                                rwpList.Add(rwp);
                            }
                            catch (Exception ex) { }

                            // The loop stops after the third read entry is added, so at most three
                            // parameters are read, and only twins met before that point are
                            // collected.
                            if(rwpList.Count > 2)
                                break;
                        }
                    }

                    try
                    {
                        bool bChecked = false;
                        // The read runs as the named group "PreReadOnlineGroup"; its state is
                        // polled every 100 ms until progress reaches 100.
                        commServer.readGroupAsync("PreReadOnlineGroup", rwpList);
                        byte progress = 0;
                        RWParameterErrorEnum rPErEn = RWParameterErrorEnum.OK;
                        while (progress < 100)
                        {

                            commServer.getAsyncGroupState("PreReadOnlineGroup", out rPErEn, out progress);
                            Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + progress.ToString());
                            bChecked = true;
                        }
                        if (bChecked)
                        {
                            // After the poll loop the group is cleared and each value that was
                            // read goes into its item.
                            commServer.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter rwp_ in rwpList)
                            {
                                ITreeItem readItem;
                                if (dic.TryGetValue(rwp_.id, out readItem))
                                {
                                    readItem.Value = rwp_.data;

                                    // Twins sharing the same communication item get the same
                                    // value, and getProcessed is called on each.
                                    IEnumerable<ITreeItem> qTwins = from item in lTwinCheck
                                                                    where item.communicationItem == readItem.communicationItem
                                                                    select item;

                                    foreach (ITreeItem item in qTwins)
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

                    // Any exception from the group read is swallowed; the adapter is still
                    // disposed of and the timestamp still set, so the next attempt waits another
                    // minute.
                    eca.Dispose();
                    
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
 
            Reglerabbild reglerAbbild = new Reglerabbild(1);


            //Jetzt wird beim PreRead-Directory immer das Abbild ausgelesen:
            
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild;

            // As in the Read branch of UpdateAfterUpload_200, the image comes from the recent
            // file, with the same status handling.
            SpeicherabbildRegler saSpeicherabbild = DatenabbildVonDateiAuslesen();
            reglerAbbild.aDatentraegerabbild = saSpeicherabbild.anSpeicherabbild;

            if (saSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                // ############ Konvertierung vor der Weiterverarbeitung ############
                konvertiertesAbbild = new RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                konvertiertesAbbild.aDatentraegerabbild = reglerAbbild.aDatentraegerabbild;
                // The converted image is compared with the one read; AbbilderVergleichen also
                // records and saves the differences.
                RENVOTIX_200.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild);

                // ############ Abbilder vergleichen ############
                bool bSpeicherabbilderGleich = AbbilderVergleichen(reglerAbbild.aDatentraegerabbild, konvertiertesAbbild.aDatentraegerabbild);
                if (bSpeicherabbilderGleich)
                {
                    // Wenn die Speicherabbilder gleich sind, dann bitte nichts tun
                }
                else
                {   // Die Abbilder unterscheiden sich
                    // The conversion question comes up at most once, because the decision flag is
                    // set whether or not the dialog was shown.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem directoryVersion = a_data[0].database.currentParameterTable.parameters[2];
                        string moduleVersion = CMain.GetVersionString(int.Parse(directoryVersion.defaultValue));
                        string messageVersionConversionCompatible = "";
                        string messageVersionConversionCompatibleDesc = "";
                        string messageVersionConvertButton = "";
                        string messageCancelButton = "";
                        CWPFLanguageResourceManager languageMgr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        messageVersionConversionCompatible = languageMgr.getString("strVersionConversionCompatible");
                        messageVersionConversionCompatibleDesc = languageMgr.getString("strVersionConversionCompatibleDesc");
                        messageVersionConvertButton = languageMgr.getString("strVersionConvertButton");
                        messageCancelButton = languageMgr.getString("strCancelButton");
                        string deviceVersion = CMain.GetVersionString(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578));

                        // Versionsdekade sind unterschiedlich, dann fragen
                        if (!CMain.SameDecade(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578), int.Parse(directoryVersion.defaultValue)))
                        {
                            // The dialog appears only when the version decades differ. In the same
                            // decade m_bConversionOnline keeps its earlier value, true at start,
                            // so the converted image is imported without a question, unlike in the
                            // Read branch of UpdateAfterUpload_200.
                            if (CMessageBox.Show(
                                messageVersionConversionCompatible,
                                messageVersionConversionCompatibleDesc.Replace("$DEVICEVERSION$", deviceVersion).Replace("$MODULVERSION$", moduleVersion),
                                a_applicationInfo.applicationTitle,
                                new string[] { messageVersionConvertButton, messageCancelButton },
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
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
                    // The converted image gets its interlocks and is imported into the tree.
                    if (m_bConversionOnline)
                    {
                        reglerAbbild.aDatentraegerabbild = konvertiertesAbbild.aDatentraegerabbild;
                        RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                        RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // With no usable file image, the user sees the "consistency check impossible" text
                // and later online conversion is blocked.
                reglerAbbild = new Reglerabbild(1);
                CWPFLanguageResourceManager languageMgr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string version = "";
                string caption = languageMgr.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref version);
                CMessageBox.Show(version, caption, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // This final round trip from the tree runs on every path, after any conversion that
            // was imported.
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }

        /// <summary>
        /// Behandelt doppelte Einträge, indem die Defaultwerte gesetzt werden.
        /// Keine Änderung des Reglergeräts.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            // Online, the first item goes back to its default unless it is disabled; offline,
            // nothing is changed.
            IApplicationRemoteControl rmc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bApplicationIsOnlineMode = rmc.isOnlineMode;
            if (bApplicationIsOnlineMode)
            {
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }

            return true;
        }


        //------------------ LogParam Stuff ------------------

        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data,
                                                                  IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            // Items with an id above 2360 count as coils; for coils, values from 1 to 9999 are not
            // shifted by 40000.
            bool isCoil = ((a_data[0] as IBaseParameter).id > 2360);
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            Trovis55xxGUIs.CLogParamDlg ceDlg = new Trovis55xxGUIs.CLogParamDlg();
            ceDlg.m_bCoil = isCoil;
            cd.InitIterator();

            string value = cd.ExtractString();
            string text = cd.ExtractString();
            // Values are read in this order: value, text, a read flag that the online state
            // replaces, user level, name.
            bool readMsg = (cd.ExtractInt() != 0) ? true : false;

            IApplicationRemoteControl rmc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            readMsg = rmc.isOnlineMode;

            int currUserLevel = cd.ExtractInt();
            string name = cd.ExtractString();

            // Online, the method returns without showing the dialog.
            if (readMsg)
            {
                return true;
            }

            // Five header slots come before the option pairs; the remaining count must be even so
            // that the loop reaches zero.
            int nCount = cd.GetCount();
            nCount -= 5;

            string def;
            string val;
            bool found = false;
            while (nCount != 0)
            {
                def = cd.ExtractString();
                val = cd.ExtractString();
                try
                {
                    // A repeated def replaces the earlier entry, so the last pair with a given def
                    // wins.
                    if (ceDlg.m_dataMap.ContainsKey(def))
                        ceDlg.m_dataMap.Remove(def);

                    ceDlg.m_dataMap.Add(def, val);
                    // compare def value -> default is SM
                    if (string.Compare(val, value) == 0)
                    {
                        found = true;
                    }
                }
                catch (System.ArgumentException)
                {
                }
                nCount -= 2;
            }

            // Without a matching option, a non-coil value from 1 to 9999 is shown shifted by
            // 40000; for example, 123 becomes 40123. The value must be numeric, or Convert.ToInt32
            // throws.
            if (!found)
            {
                int intUserChoice = System.Convert.ToInt32(value);
                if (intUserChoice > 0 && intUserChoice < 10000 && !isCoil)
                {
                    intUserChoice += 40000;
                    value = string.Format("{0}", intUserChoice);
                }
            }

            ceDlg.m_strChoice = string.Format("{0}", value);
            ceDlg.m_strText = string.Format("{0}", name);

            if (ceDlg.ShowDialog() == true)
            {
                value = string.Format("{0}", ceDlg.m_strChoice);
            }


            // The chosen or shifted value is written to slot 0.
            cd.InitIterator();
            cd.AddString(value, 2, 0);
            return true;
        }

        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Coil status and icon come from the second item, not the first.
            bool isCoil = ((a_data[1] as IBaseParameter).id > 2360);
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            TConvertInResult record = new TConvertInResult();
            record.iconIndex = a_data[1].iconIndex;

            try
            {
                cd.InitIterator();

                string value = cd.ExtractString();
                // The current item is taken from the iterator without any further use in this
                // method.
                ITreeItem item = cd.GetItem();

                string strValue = value + ", ";
                int nCount = cd.GetCount();
                strValue = strValue + nCount.ToString() + ", ";
                // Pairs take the count minus 2 slots and are read while at least two remain.
                nCount -= 2;

                string def2 = string.Empty;
                string val = string.Empty;
                string value2 = def2;
                val = def2;
                def2 = def2;
                bool found = false;
                while (!(nCount < 2))
                {
                    def2 = cd.ExtractString();
                    val = cd.ExtractString();
                    strValue = strValue + "(" + def2 + ", " + val + "), ";

                    value2 = val;
                    if (string.Compare(value2, value) == 0)
                    {
                        found = true;
                        break;
                    }
                    nCount -= 2;
                }

                // A matched option gives its def; otherwise the value is read as a number and, for
                // non-coils from 1 to 9999, shifted by 40000: 5 gives "40005", while 0 and 12000
                // stay as they are.
                if (found)
                {
                    record.Value = def2;
                }
                else
                {
                    int intUserChoice = System.Convert.ToInt32(value);
                    if (intUserChoice > 0 && intUserChoice < 10000 && !isCoil)
                    {
                        intUserChoice += 40000;
                        record.Value = string.Format("{0}", intUserChoice);
                    }
                    else
                    {
                        record.Value = string.Format("{0}", intUserChoice);
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception, such as a non-numeric value, the error is shown and the record
                // goes back without a Value.
                System.Windows.MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return record;
        }

        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            string value = cd.ExtractString();
            int nCount = cd.GetCount();

            // This expects an odd count, one value followed by def/text pairs, so that nCount
            // reaches exactly zero.
            nCount--;

            string def = string.Empty;
            string text;
            string value2 = def;
            text = def;
            def = def;
            bool found = false;
            while (nCount != 0)
            {
                def = cd.ExtractString();
                text = cd.ExtractString();
                value2 = def;
                if (string.Compare(value2, value) == 0)
                {
                    found = true;
                    break;
                }
                nCount -= 2;
            }
            // The matched text is returned; an unmatched value is returned as it is.
            if (found)
            {
                value = text;
            }

            return value;
        }


        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {

            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            int tmp;
            // Ten values are read, sorted and written back. A hex string of their byte-swapped
            // forms is then written after them, which is the string PostEditLogArray_200 parses.
            ushort[] uShortArray = new ushort[10];
            cd.InitIterator();
            for (int i = 0; i < uShortArray.Length; i++)
            {
                // The ushort cast keeps the low 16 bits, so -1 would be sorted as 65535, after
                // every other value.
                uShortArray[i] = (ushort)cd.ExtractInt();
            }

            Array.Sort(uShortArray);
            // Stepping back ten slots overwrites the values that were read with their sorted
            // order.
            cd.MoveIterator(-10);

            string str = string.Empty;
            string strValue2 = string.Empty;
            for (int i = 0; i < uShortArray.Length; i++)
            {
                tmp = uShortArray[i];
                // The swap exchanges the two bytes for the string only; for example, 0x1234
                // becomes "3412", and the sorted value itself is written unswapped.
                tmp = (((tmp & 0x00FF)) << 8) | (((tmp & 0xFF00)) >> 8);
                cd.AddString((int)uShortArray[i], 2, 0);
                strValue2 = String.Format("{0:X4}", tmp);
                str += strValue2;
            }

            System.Diagnostics.Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + str);

            // The 40-character string goes into the slot after the ten values.
            cd.AddString(str, 2, 0);

            return true;
            
        }


        //-------------- Log ARRAY ----------------
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            int val;

            // Parses a hex string of up to 40 digits into at most 20 bytes and writes them as
            // little-endian 16-bit words into the following slots. The string itself goes back
            // into slot 0.
            byte[] byteArray = new byte[20];
            char[] bufferN = new char[3];
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            string strValue2 = cd.ExtractString();
            int bufferSize = byteArray.Length;

            Utility.FillArray1<byte>(byteArray, 255);

            // Integer division drops an odd final digit; a string of more than 40 digits would run
            // past the 20-byte array.
            int byteCount = (strValue2.Length) / 2;

            for (val = 0; val < byteCount; val++)
            {
                string v = strValue2.Substring(val * 2, 2);
                // Each two-digit group becomes one byte; for example, "3412" gives 0x34 and 0x12.
                byteArray[val] = Convert.ToByte(v, 16);
            }

            for (val = 0; val < (byteCount / 2); val++)
            {
                // The low byte comes first, so 0x34 and 0x12 give the word 0x1234; this undoes the
                // swap in PostEditLogValue_200. An odd byte count leaves its last byte unused.
                cd.AddString(Convert.ToUInt16(byteArray[val * 2] | byteArray[(val * 2) + 1] << 8), 2, 0);
            }

            // After the rewind, the unchanged string is written into slot 0.
            cd.InitIterator();
            cd.AddString(strValue2, 0, 1);

            return true;
        }
        //-------------- Log Stuff fini ------------

        /// <summary>
        /// Prüft die ausgelesene Geräte-ID.
        /// </summary>
        /// <param name="a_data">Auto</param>
        /// <param name="a_applicationInfo">Auto</param>
        /// <returns>variabel</returns>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            string def = string.Empty, text = string.Empty;
            int nDeviceId;
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            // The device id comes first, then the value text used in the mismatch message.
            nDeviceId = cd.ExtractInt();
            string value = cd.ExtractString();

            // Ids below 200 have their hex digits read as a decimal number, and 5500 is added; for
            // example, 0x73 (115) gives "73" and so 5573. A hex letter, as in 0xAB, makes
            // Int32.Parse throw.
            if (nDeviceId < 200)
            {
                string asHexString = nDeviceId.ToString("X");
                nDeviceId = System.Int32.Parse(asHexString) + 5500;
            }

            IOperatingMode opmode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action dTV4act = opmode.getAction();
            Trace.WriteLine(String.Format("PostReadID action {0}", dTV4act));
            // A direct load is any action with the ImportExport bit set.
            bool bDirectLoad = (dTV4act & TTV4Action.ImportExport) != 0;

            IApplicationRemoteControl rmc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bApplicationIsOnlineMode = rmc.isOnlineMode;

            int tmp = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // Any protocol with a name other than "Speichermodul" counts as "no memory module".
            bool bNoMemoryModule = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[tmp].protocolName != "Speichermodul";

            // A matching id accepts the read at once.
            if (5573 == nDeviceId)
                return true;

            // A warning that offers to continue appears for a memory module, or for a direct load
            // while offline without one; the method returns true only when the user chooses
            // Continue.
            if ((bDirectLoad && bNoMemoryModule && !bApplicationIsOnlineMode) || !bNoMemoryModule)
            {
                try
                {
                    CWPFLanguageResourceManager manager = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    manager.setLanguage(a_applicationInfo.language);
                    return (CMessageBox.Show(manager.getString("strDeviceDiffID").Replace(@"\r\n", "\r\n"), manager.getString("strDeviceDiffIDDesc").Replace(@"\r\n", "\r\n"), a_applicationInfo.applicationTitle, new string[] { manager.getString("strContinueButton"), manager.getString("strCancelButton") }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    return false;
                }
            }

            // In all other cases the difference message is filled with the value, the computed id
            // and 5573, and the read is rejected.
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref def);
            text = string.Format(def, value, nDeviceId, 5573);
            CMessageBox.Show(text, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
            {
            int value;
            GalvaVio.CDataManager cd = new GalvaVio.CDataManager(a_data);
            cd.InitIterator();

            value = cd.ExtractInt();
            string labelText = cd.ExtractString();
            // Only the value 216 changes the label: the text after the first ".." goes into slot
            // 0; for example, "5..130" gives "130". Text without ".." leaves the label as it is.
            if (value == 216)
            {
                int index = labelText.IndexOf("..");
                if (index != -1)
                {
                    string stringTempGrenzeE = labelText.Substring(index + 2);
                    cd.InitIterator();
                    cd.AddString(stringTempGrenzeE, 0, 0x4005);
                }
            }

            return true;
        }

        /// <summary>
        /// Datenstruktur zum Extrahieren der Daten
        /// </summary>
        public struct SpeicherabbildRegler
        {
            /// <summary>
            /// Set from the first byte of the file; it stays Direktverbindung when the file is
            /// missing or old, or when that byte is not 0, 1 or 2.
            /// </summary>
            public TypDatenabbild nAbbildTyp;
            /// <summary>
            /// The 4096-byte image without its type byte. It stays null when the file is missing or
            /// old, or when deserialization fails before the copy.
            /// </summary>
            public byte[] anSpeicherabbild;
            /// <summary>
            /// AllesOK, ZeitstempelFehlerhaft for an old file, SonstigerFehler for a missing file
            /// or a deserialization failure.
            /// </summary>
            public StatusAbbildAuslesen enStatus;
        }

        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The file sits at a fixed path under the local application data folder.
            string sPath = Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";

            SpeicherabbildRegler spRegler;
            spRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
            spRegler.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] tmpSA = null;
            spRegler.anSpeicherabbild = tmpSA;

            if (System.IO.File.Exists(sPath))
            {
                System.IO.FileInfo oFI = new FileInfo(sPath);
                // Only an image written within the last 70 seconds is used. An older file yields
                // ZeitstempelFehlerhaft and a null image, and a missing file yields SonstigerFehler
                // with a null image.
                if ((DateTime.Now - oFI.LastWriteTime).TotalSeconds < 70)
                {
                    // The new array only supplies its type to Deserialize; the result of
                    // Deserialize replaces it.
                    tmpSA = new Byte[4097];

                    System.IO.FileStream fs = new System.IO.FileStream(sPath, System.IO.FileMode.Open);
                    try
                    {
                        GalvaVio.BinaryFormatter formatter = new GalvaVio.BinaryFormatter();
                        tmpSA = (byte[])formatter.Deserialize(fs, tmpSA.GetType());
                        // Byte 0 is a type tag: 0 is a small memory module, 1 a large one and 2 a
                        // direct connection.
                        switch (tmpSA[0])
                        {
                            case 0:
                                spRegler.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                spRegler.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                spRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        // The bytes after the tag are copied into a 4096-byte array; a file array
                        // longer than 4097 bytes would make BlockCopy throw, and only
                        // SerializationException is caught here.
                        spRegler.anSpeicherabbild = new Byte[4096];
                        System.Buffer.BlockCopy(tmpSA, 1, spRegler.anSpeicherabbild, 0, tmpSA.Length - 1);

                        // Fixe Unstimmtigkeit im Abbild, daher Werte prüfen!?
                        Int16 nI16_test = BitConverter.ToInt16(spRegler.anSpeicherabbild, 1578);
                        // A 16-bit value from 301 to 9999 at offset 1578 is multiplied by 100 and
                        // its low two bytes are written back; for example, 320 becomes 32000.
                        // Values from 10000 up are left as they are.
                        if (nI16_test > 300 && nI16_test / 10000 == 0)
                        {
                            System.Buffer.BlockCopy(BitConverter.GetBytes(nI16_test * 100), 0, spRegler.anSpeicherabbild, 1578, 2);
                        }

                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        // A failed deserialization is logged and marked SonstigerFehler; the file
                        // is still closed in finally.
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        spRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    spRegler.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                spRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }

            return spRegler;
        }

        /// <summary>
        /// Speichert das bisher nicht konvertierte Altabbild persistent im Sicherungsordner
        /// </summary>
        /// <returns>true bei Erfolg</returns>
        public static bool KonvertierungenSichern()
        {
            bool bErfolgreich = true;
            string sPath = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!System.IO.Directory.Exists(sPath))
                System.IO.Directory.CreateDirectory(sPath);
            sPath = System.IO.Path.Combine(sPath, "Konvertierungen.bin");

            // FileMode.Create replaces any earlier file, so only the latest set of differences is
            // kept.
            System.IO.FileStream fs = new System.IO.FileStream(sPath, System.IO.FileMode.Create);
            GalvaVio.BinaryFormatter formatter = new GalvaVio.BinaryFormatter();
            try
            {
                // Only SerializationException is turned into false; other exceptions leave the
                // method after the file is closed.
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bErfolgreich = false;
            }
            finally
            {
                fs.Close();
            }

            return bErfolgreich;
        }

        /// <summary>
        /// Lädt die persistente Altabbilddatei
        /// </summary>
        /// <returns>true bei Erfolg</returns>
        public static bool KonvertierungenLaden()
        {
            bool bErfolgreich = true;
            // The dictionary starts empty, so a missing file leaves it empty and the method still
            // returns true.
            m_dKonvertierungen = new Dictionary<int, byte>();
            string sPath = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";
            if (System.IO.File.Exists(sPath))
            {
                System.IO.FileStream fs = new System.IO.FileStream(sPath, System.IO.FileMode.Open);
                try
                {
                    GalvaVio.BinaryFormatter formatter = new GalvaVio.BinaryFormatter();
                    // The stored dictionary replaces the empty one.
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs, m_dKonvertierungen.GetType());
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    // A failed load leaves the field null, not empty.
                    m_dKonvertierungen = null;
                    bErfolgreich = false;
                }
                finally
                {
                    fs.Close();
                }
            }

            return bErfolgreich;
        }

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

        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bSpeicherabbilderGleich = true;

            // The field is reused and cleared, so only the differences from this comparison
            // remain.
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, Byte>();
            else
                m_dKonvertierungen.Clear();

            // The loop runs over the length of the first image, so the converted image must be at
            // least that long.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                // Offsets 512 to 749 are never compared; these are the offsets the Read branch
                // merges with cold-start values.
                if (i < 512 || i > 749)
                {
                    // Differences at offsets 1578 and 355 to 358 are also ignored; for example,
                    // differences at 100 and 1578 record only 100 and return false.
                    if (AltesAbbild[i] != KonvertiertesAbbild[i]
                        && i != 608     // Fehlerhafte Flag-Verpartnerung im FW172/K1/K3 ignorieren!
                        && i != 1578    // Passive Grundtypen/Parameter Anlagenwähler anzeigen auch ohne Abgleich der letzten Einstellung im Gerät selbst
                        && i != 355
                        && i != 356
                        && i != 357
                        && i != 358
                        )
                    {
                        bSpeicherabbilderGleich = false;
                        // The byte from the converted image is the one recorded, so it can later
                        // be written into a generated image.
                        m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                    }
                }
            }


            // The differences are saved on every call, including when there are none.
            KonvertierungenSichern();
            return bSpeicherabbilderGleich;
        }

        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Replays the recorded conversions: the image is generated from the list, each
            // recorded byte is overwritten with its converted value, and the values are read back
            // into the list. m_dKonvertierungen must not be null.
            Reglerabbild reglerAbbild = new Reglerabbild(1);
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, reglerAbbild, m_dbSPPTabelle);

            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, Byte> kvp = m_dKonvertierungen.ElementAt(i);
                // Each recorded offset gets its converted byte; offsets that are not recorded keep
                // the values generated from the tree.
                reglerAbbild.aDatentraegerabbild[kvp.Key] = kvp.Value;
            }

            // ParameterWerteAuslesen writes the image back into the list.
            RENVOTIXAnbindung_200.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, reglerAbbild, m_dbSPPTabelle);
        }

        //------- Hilfsmethoden -------
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            // Das ist wichtig für die zuverlässige Reihenfolge
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liList = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            // Parameter entries are first indexed by ID from the _PARAMETER elements; a repeated
            // ID makes Add throw.
            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> dictIdParaentrys = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            // Any root name matches; only the _PARAMETER children of the root are read.
            XPathNodeIterator nodes = nav.Select("/*/_PARAMETER");
            while (nodes.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry pEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator childNodes = nodes.Current.SelectChildren(XPathNodeType.Element);
                while (childNodes.MoveNext())
                {
                    if (string.Compare(childNodes.Current.Name, "_SDC_KTSPP_200") == 0)
                        pEntry.communicationItem = childNodes.Current.Value;
                    else if (string.Compare(childNodes.Current.Name, "NameD") == 0)
                        pEntry.name = childNodes.Current.Value;
                    else if (string.Compare(childNodes.Current.Name, "ID") == 0)
                        pEntry.Id = childNodes.Current.Value;
                    else { }
                }

                // Entries are keyed by the ID text; missing child elements leave their fields at
                // their initial values.
                dictIdParaentrys.Add(pEntry.Id, pEntry);
            }


            List<CMain.TreeItemStruct> treeItems = new List<CMain.TreeItemStruct>();

            doc = new XPathDocument(sPath);
            nav = doc.CreateNavigator();
            // The document is loaded a second time for the _TREE200 elements, which form a linked
            // list through their Next ID values.
            nodes = nav.Select("/*/_TREE200");

            while (nodes.MoveNext())
            {
                CMain.TreeItemStruct treeItem = new CMain.TreeItemStruct();
                XPathNodeIterator childNodes = nodes.Current.SelectChildren(XPathNodeType.Element);
                while (childNodes.MoveNext())
                {
                    if (string.Compare(childNodes.Current.Name, "ID") == 0)
                        treeItem.sId = childNodes.Current.Value;

                    else if (string.Compare(childNodes.Current.Name, "Item_x0020_ID") == 0)
                        treeItem.sItemId = childNodes.Current.Value;

                    else if (string.Compare(childNodes.Current.Name, "Next_x0020_ID") == 0)
                        treeItem.sNextId = childNodes.Current.Value;

                    else if (string.Compare(childNodes.Current.Name, "From_x0020_Table") == 0)
                        treeItem.sFromTable = childNodes.Current.Value;

                    else if (string.Compare(childNodes.Current.Name, "READ") == 0)
                        treeItem.sRead = childNodes.Current.Value;

                    else if (string.Compare(childNodes.Current.Name, "WRITE") == 0)
                        treeItem.sWrite = childNodes.Current.Value;

                    else { }
                }

                treeItems.Add(treeItem);
            }

            CMain.TreeItemStruct nextTreeItem = new CMain.TreeItemStruct();

            // The walk starts at the tree item with ID "0".
            GetTreeItem("0", treeItems, out nextTreeItem);

            // The walk ends at the first item with no Next ID, and that item itself is not
            // checked. An ID that does not exist also ends the walk, because GetTreeItem then
            // returns an item whose fields are null.
            while (nextTreeItem.sNextId != null)
            {
                // Only items from the _PARAMETER table with READ or WRITE text are checked.
                if (nextTreeItem.sFromTable == "_PARAMETER")
                {
                    if (nextTreeItem.sRead != "" || nextTreeItem.sWrite != "")
                    {
                        // Each checked item's Item ID must exist in the parameter index, or the
                        // lookup throws. Entries with an empty or null communication item are left
                        // out.
                        if (dictIdParaentrys[nextTreeItem.sItemId].communicationItem != "" && dictIdParaentrys[nextTreeItem.sItemId].communicationItem != null)
                        {
                            liList.Add(dictIdParaentrys[nextTreeItem.sItemId]);
                        }
                    }
                }
                // Following Next IDs keeps the list in tree order, not file order.
                GetTreeItem(nextTreeItem.sNextId, treeItems, out nextTreeItem);
            }

            return liList;
        }


        // Sucht den Baumeintrag mit der angegebenen ID (lineare Suche)
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            // Linear search, so walking a tree of n items costs on the order of n squared
            // comparisons.
            foreach (CMain.TreeItemStruct treeItem in listTreeItems)
            {

                // The first item with an equal ID wins; later items with the same ID are never
                // found.
                if (treeItem.sId == sID)
                {
                    stFoundItem = treeItem;
                    return true;
                }
            }

            // When nothing matches, the result is a new struct with null fields and the method
            // returns false; the caller stops because sNextId is null.
            CMain.TreeItemStruct stInvalidItem = new CMain.TreeItemStruct();
            stFoundItem = stInvalidItem;
            return false;
        }
    }
}
