/*
 * Static callback handlers that the host application calls with lists of tree items. They convert
 * parameter values between raw and processed form, show edit dialogs and keep a controller byte
 * image consistent with the items. Most handlers wrap the item list in a CDataManager cursor and
 * read and write items at fixed offsets, so the item order configured for each callback is part of
 * the contract. The heavier paths build a Reglerabbild from the items through m_dbSPPTabelle, run
 * a RENVOTIX_210 step (Kaltstart, Verriegelungen, Versionskonvertierung, Anlage change) and import
 * the image back. Static fields carry state between calls: the SPP table, the one-shot
 * m_bVerriegelungenBerechnen switch, the two-phase file-load flags and the saved conversion
 * differences.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Text;
using System.Xml.XPath;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.Trovis55xx;
using IXRIRIO.TrovisView4SettingsManager;
using System.Windows.Controls;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.RENVOTIXAnbindung_210;
using static IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung;
using IXRIRIO.TroFileManager;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// Every member is static, so the tables, caches and one-shot flags below are shared by all
    /// callbacks in the process. A value one callback leaves behind, such as
    /// m_bVerriegelungenBerechnen, changes what the next callback does.
    /// </summary>
    public static class CConfiguration_210
    {
        #region Helpers
        /// <summary>
        /// Loads the SPP database file that lies one folder above sPath and rebuilds both static
        /// lookups. m_dbSPPTabelle maps each numeric SPP_ID to its parsed row. m_dbEEAdrSPPIds
        /// lists, per Position, every SPP_ID found there in file order. Callers run it lazily while
        /// m_dbSPPTabelle is still null, because every image generation and import in this class
        /// takes that table.
        /// </summary>
        static private void SPPDictionaryErzeugen(
            String sPath
        )
        {
            // The "/../" step resolves the file against the parent of the module directory. A
            // missing or malformed file makes XPathDocument throw, and nothing here catches it.
            XPathDocument doc = new XPathDocument(sPath + "/../" + m_strDataBase);
            // Each node selected here is one SPP row; its child elements carry the fields read
            // below.
            XPathNodeIterator xIterator = doc.CreateNavigator().Select("/_KTSPP5573_1/" + "SSP_SPP_5573_1_210");

            // New dictionaries on every call, so a reload never mixes rows from an earlier file
            // with the new ones.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (xIterator.MoveNext())
            {
                // A fresh entry per row; any field whose element is absent keeps its default
                // value.
                DB_ENTRY db_entry = new DB_ENTRY();

                XPathNodeIterator child = xIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    // Element names are matched exactly and case-sensitively, and unknown elements
                    // are ignored. Numeric fields go through Convert.ToInt32, flag fields through
                    // Convert.ToBoolean. Convert.ToBoolean accepts only true/false text, so a flag
                    // written as "1" throws a FormatException.
                    if (String.Compare(child.Current.Name, "Position") == 0)
                    {
                        db_entry.nPos = Convert.ToInt32(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Typ_SPP") == 0)
                    {
                        db_entry.strType = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "Online-Read") == 0)
                    {
                        db_entry.bOnlineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Read") == 0)
                    {
                        db_entry.bOfflineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Write") == 0)
                    {
                        db_entry.bOnlineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Write") == 0)
                    {
                        db_entry.bOfflineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Reset") == 0)
                    {
                        db_entry.bOnlineReset = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "SPP_ID") == 0)
                    {
                        db_entry.strSPP_ID = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "ID") == 0)
                    {
                        db_entry.strID = child.Current.Value;
                    }
                }

                // Splits a type of the form "type:subtype" at its first colon: "A:B" leaves
                // strType "A" and strSubType "B", and "A:B:C" gives subtype "B:C". A type without
                // a colon gets an empty subtype. Every row needs a Typ_SPP element, because
                // strType is dereferenced here.
                Int32 i = db_entry.strType.IndexOf(':');
                if (i == -1)
                {
                    db_entry.strSubType = "";
                }
                else
                {
                    db_entry.strSubType = db_entry.strType.Substring(i + 1);
                    db_entry.strType = db_entry.strType.Substring(0, i);
                }

                // Dictionary.Add throws on a repeated key, so SPP_ID values must be unique and
                // parse as integers.
                m_dbSPPTabelle.Add(Convert.ToInt32(db_entry.strSPP_ID), db_entry);

                // Groups IDs by Position: rows at Position 12 with SPP_IDs 40 and 41 end up as
                // m_dbEEAdrSPPIds[12] = [40, 41], in the order the rows appear.
                if (m_dbEEAdrSPPIds.ContainsKey(db_entry.nPos))
                {
                    m_dbEEAdrSPPIds[db_entry.nPos].Add(int.Parse(db_entry.strSPP_ID));
                }
                else
                {
                    List<int> lisIds = new List<int>();
                    lisIds.Add(int.Parse(db_entry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(db_entry.nPos, lisIds);
                }
            }
        }


        /// <summary>
        /// Parses an older SPP table with the same row layout. It takes sPath as the full file
        /// path, selects the older root and row names, and returns a new dictionary keyed by the
        /// SPP_ID text instead of filling static fields. UpdateAfterUpload_200 uses it only when a
        /// loaded file is recognised as the old format.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(
            String sPath
        )
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNodeIterator xIterator = doc.CreateNavigator().Select("/_KTSPP5573/" + "SSP_SPP_5573_210");

            Dictionary<string, DB_ENTRY> dDatenbank = new Dictionary<string, DB_ENTRY>();

            while (xIterator.MoveNext())
            {
                DB_ENTRY db_entry = new DB_ENTRY();

                XPathNodeIterator child = xIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (String.Compare(child.Current.Name, "Position") == 0)
                    {
                        db_entry.nPos = Convert.ToInt32(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Typ_SPP") == 0)
                    {
                        db_entry.strType = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "Online-Read") == 0)
                    {
                        db_entry.bOnlineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Read") == 0)
                    {
                        db_entry.bOfflineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Write") == 0)
                    {
                        db_entry.bOnlineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Write") == 0)
                    {
                        db_entry.bOfflineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Reset") == 0)
                    {
                        db_entry.bOnlineReset = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "SPP_ID") == 0)
                    {
                        db_entry.strSPP_ID = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "ID") == 0)
                    {
                        db_entry.strID = child.Current.Value;
                    }
                }

                // Same type/subtype split at the first colon as in SPPDictionaryErzeugen.
                Int32 i = db_entry.strType.IndexOf(':');
                if (i == -1)
                {
                    db_entry.strSubType = "";
                }
                else
                {
                    db_entry.strSubType = db_entry.strType.Substring(i + 1);
                    db_entry.strType = db_entry.strType.Substring(0, i);
                }

                // Keys are the raw SPP_ID strings, so "7" and "07" would be separate entries. A
                // repeated string throws.
                dDatenbank.Add(db_entry.strSPP_ID, db_entry);
            }

            return dDatenbank;
        }
        #endregion
        #region Standard Configuration Callbacks





        /// <summary>
        /// Do configuration for common data
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads the common configuration into a CObject5573_1_210 and runs the matching
            // anlagen_vorgabe method when the Anlage number has changed. It then recomputes the
            // derived data and writes everything back through the same cursor. Any exception is
            // only traced and the method still returns true, so the host never sees a failure from
            // this callback.
            try
            {
                string strLog = string.Format("{0:d}", CGlobals.g_iUserLevel);

                CDataManager iter = new CDataManager(a_data);
                CObject5573_1_210 sys = new CObject5573_1_210();

                // The database user level is set first; it is replaced later from the item list
                // before UpdateTreeItems runs.
                sys.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                sys.ExtractCommonData(ref iter);

                // The anlagen_vorgabe methods run only when the internal Anlage number differs
                // from the previous one, so saving an unchanged Anlage keeps the current settings.
                if (sys.conf.anlagen_nummer_intern != sys.conf.anlagen_nummer_vorherige)
                {
                    // Each listed number has its own anlagen_vorgabe method. The numbers are not
                    // contiguous, and any other value falls through to the default branch without
                    // presets.
                    switch (sys.conf.anlagen_nummer_intern)
                    {
                        case (10):
                            sys.anlagen_vorgabe_10();
                            break;
                        case (11):
                            sys.anlagen_vorgabe_11();
                            break;
                        case (12):
                            sys.anlagen_vorgabe_12();
                            break;
                        case (13):
                            sys.anlagen_vorgabe_13();
                            break;
                        case (15):
                            sys.anlagen_vorgabe_15();
                            break;
                        case (16):
                            sys.anlagen_vorgabe_16();
                            break;
                        case (19):
                            sys.anlagen_vorgabe_19();
                            break;
                        case (20):
                            sys.anlagen_vorgabe_20();
                            break;
                        case (21):
                            sys.anlagen_vorgabe_21();
                            break;
                        case (22):
                            sys.anlagen_vorgabe_22();
                            break;
                        case (23):
                            sys.anlagen_vorgabe_23();
                            break;
                        case (30):
                            sys.anlagen_vorgabe_30();
                            break;
                        case (31):
                            sys.anlagen_vorgabe_31();
                            break;
                        case (32):
                            sys.anlagen_vorgabe_32();
                            break;
                        case (33):
                            sys.anlagen_vorgabe_33();
                            break;
                        case (35):
                            sys.anlagen_vorgabe_35();
                            break;
                        case (40):
                            sys.anlagen_vorgabe_40();
                            break;
                        case (41):
                            sys.anlagen_vorgabe_41();
                            break;
                        case (45):
                            sys.anlagen_vorgabe_45();
                            break;
                        case (100):
                            sys.anlagen_vorgabe_100();
                            break;
                        case (101):
                            sys.anlagen_vorgabe_101();
                            break;
                        case (110):
                            sys.anlagen_vorgabe_110();
                            break;
                        case (111):
                            sys.anlagen_vorgabe_111();
                            break;
                        case (112):
                            sys.anlagen_vorgabe_112();
                            break;
                        case (116):
                            sys.anlagen_vorgabe_116();
                            break;
                        case (119):
                            sys.anlagen_vorgabe_119();
                            break;
                        default:
                            {
                                // The traced number is the internal value divided by ten, so an
                                // unknown 17 appears as 1.70.
                                Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", sys.conf.anlagen_nummer_intern / 10.0));
                            }
                            break;
                    }
                }
                // These three calls run after any anlagen_vorgabe call, so they work on the
                // configuration object as the presets left it.
                sys.SetzeAnlagenFunktionsweise();
                sys.setup_co_daten();
                sys.setup_pa_daten();

                // From here on, each Update call starts where the previous one left the cursor.
                // These calls must keep this order to match the item layout.
                sys.UpdateCommonData(ref iter);

                // Each pass reads the item under the cursor and writes it 166 items further on.
                // The moves are balanced so the cursor advances by one per pass. After 166 passes
                // the block of 166 items has been copied into the 166 items that follow it, and
                // the cursor sits at the first item of that copy.
                for (int i = 0; i < 166; i++)
                {
                    string strTemp = iter.ExtractString();
                    iter.MoveIterator(165);
                    iter.AddString(strTemp, 0, 2);
                    iter.MoveIterator(-166);
                }

                // UpdateConfData starts where the copy loop left the cursor, at the first item of
                // the copied block.
                sys.UpdateConfData(ref iter);

                // Same copy for a block of 90 items: item k is written to item k+90, and the
                // cursor ends on the first copied item.
                for (int i = 0; i < 90; i++)
                {
                    string strTemp = iter.ExtractString();
                    iter.MoveIterator(89);
                    iter.AddString(strTemp, 0, 2);
                    iter.MoveIterator(-90);
                }
                // The PA blocks are written in the order 1, 2, 4, 5, followed by
                // UpdateFuehlerData; each call continues where the previous one stopped.
                sys.UpdatePA1Data(ref iter);
                sys.UpdatePA2Data(ref iter);
                sys.UpdatePA4Data(ref iter);
                sys.UpdatePA5Data(ref iter);
                sys.UpdateFuehlerData(ref iter);

                // The user level is read from the item after the UpdateFuehlerData block and
                // replaces the database level for UpdateTreeItems.
                sys.m_iUserLevel = iter.ExtractInt();

                sys.UpdateTreeItems(ref iter);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return true;
        }
        #endregion






        #region TV4-Callbacks

        /// <summary>
        /// languageChangedEventHandler
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            // The sender must be the database that raises languageChangedEvent, which
            // UpdateAfterUpload_200 subscribes; any other sender fails the cast. The language file
            // is reloaded from the module directory recorded on that database.
            IBaseDatabase db = (IBaseDatabase)sender;


            CMain.setLanguageFile((db.getAdditionalValue("ModuleDirectory")).ToString(), db.language);
        }

        /// <summary>
        /// Builds an image from the items, runs RENVOTIXGetVerriegelungen, imports the result into
        /// the items, and stores the compressed image with a header in parameter 9999.
        /// m_dbSPPTabelle must already be loaded, because generation and import both look
        /// parameters up in it.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
	        Reglerabbild aktReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
            // Importing before compressing keeps the items and the stored image in agreement after
            // RENVOTIXGetVerriegelungen changed values.
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

            GalvaVio.AppDatenaustausch.CompleteAbbildHeader header = new GalvaVio.AppDatenaustausch.CompleteAbbildHeader();
            // The header type is the constant 5573. Hardware version and the high serial word are
            // always zero.
            header.type = (ushort)5573;

            // The casts keep only the low 16 bits in the default unchecked context, so a parameter
            // value of 70000 would be stored as 4464.
            header.fwVersion = (UInt16)a_data[0].database.currentParameterTable.parameters[2].intValue;
            header.hwVersion = 0;
            header.serialLo = (UInt16)a_data[0].database.currentParameterTable.parameters[3].intValue;
            header.serialHi = 0;

            // Every call replaces parameter 9999 with a fresh complete image. A later file load
            // whose only ID is 9999 reads this string back.
            a_data[0].database.currentParameterTable.parameters[9999].Value = GalvaVio.AppDatenaustausch.GetCompressedStringForAbbild(aktReglerabbild.aDatentraegerabbild, header);
        }
        /// <summary>
        /// Wird nach dem Laden bzw. Lesen eines Datensatzes aufgerufen
        /// </summary>
        /// 
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Runs after a data set has been loaded or read. It branches on the host action to
            // rebuild the image, apply a Versionskonvertierung or finish a two-phase file load.
            // The modified state is captured first: if it was clean on entry and only this
            // callback made it dirty, it is cleared again at the end.
            bool a_bModified = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified();

            // SPD Datei muss erzeugt werden auch bei Offline
            // allerdings muss der Idirectory nicht geladen werden
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }
            // Lazily loads the SPP table; every branch below that builds or imports an image
            // relies on it.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());
            }

            try
            {
                Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                #region TV4-Handling
                // The operating mode supplies the action that selects one of the branches below.
                IOperatingMode om = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;

                int nUserLevel = om.getUserLevel();
                TTV4Action action = om.getAction();
                Trace.WriteLine(string.Format("ccccc {0}", action));
                bool b_onlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
                #endregion

                // This check stands apart from the if/else chain that follows. After the Kaltstart
                // image is prepared for a new configuration, the action still reaches that chain's
                // final else, where an offline session also runs the Verriegelungen pass. Clearing
                // m_dKonvertierungen drops the differences saved by an earlier read.
                if (action == TTV4Action.TV4_ACTION_NEW)// new configuration wizard because no nae configuration file is defined
                {
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung.Reglerabbild aktReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_210.RENVOTIXReglerKaltstart(ref aktReglerabbild);
                    // The Kaltstart image is handed to KaltstartabbildAustausch.Speichern; the
                    // items themselves are not changed here.
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(aktReglerabbild.aDatentraegerabbild);

                }

                // Start subscribes the file-load, read and write handlers. They are added on every
                // Start action, and nothing in this class removes them.
                if (action == TTV4Action.Start)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);
                    string strCommItem = "";
                    // Reading the first item's communication item also requires a non-empty list.
                    // If it throws, the callback returns at once, skipping the parameter 9999
                    // refresh and the language setup further down.
                    try
                    {
                      strCommItem = a_data[0].communicationItem;
                    }
                    catch (System.Exception ex3)
                    {
                        return true;
                    }
                    if (!b_onlineMode)
                    {
                        // Offline start: the items receive the Kaltstart values, and the
                        // background Anlage image is derived from parameters 2, 8, 6 and 5.
                        RENVOTIXAnbindung.Reglerabbild aktReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_210.RENVOTIXReglerKaltstart(ref aktReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

                        // Werte für Anlage und FB im Hintergrundanbild setzen
                        IBaseParameter p = a_applicationInfo.getDatabase().currentParameterTable.parameters[9];
                        int aktUntertyp = (a_applicationInfo.getDatabase().currentParameterTable.parameters[2]).intValue;
                        int aktMFB = (a_applicationInfo.getDatabase().currentParameterTable.parameters[8]).intValue;
                        int aktMHK = (a_applicationInfo.getDatabase().currentParameterTable.parameters[6]).intValue;
                        int aktMPA = (a_applicationInfo.getDatabase().currentParameterTable.parameters[5]).intValue;

                        // Argument order matters: parameter 2 is passed as Untertyp, 8 as MFB, 6
                        // as MHK and 5 as MPA. The file-load branches below use the same mapping.
                        Utility.SetShadowAnlage(p, aktUntertyp, aktMFB, aktMHK, aktMPA);
                    }

                }
                else if (((action == TTV4Action.Read) || (action == TTV4Action.All)) && CMain.m_readWholeDeviceCommand)
                {
                    // A whole-device read is handled once. The command flag is cleared before any
                    // work, so a later Read event without a new command falls to the final else
                    // branch.
                    CMain.m_readWholeDeviceCommand = false;
                    Reglerabbild aktReglerabbild = new Reglerabbild(1);

                    // The image comes from the exchange file, which is accepted only while it is
                    // younger than 70 seconds; DatenabbildVonDateiAuslesen sets the status checked
                    // below.
                    SpeicherabbildRegler RegelX = DatenabbildVonDateiAuslesen();

                    // When parameter 2 is below 132, only the byte at offset 1578 is set to 131,
                    // and the byte after it keeps its value. Offset 1578 is the word later read as
                    // the device version.
                    if (RegelX.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                        RegelX.anSpeicherabbild[1578] = 131;

                    // This assigns the array reference, so aktReglerabbild and RegelX share one
                    // buffer. On a failed read the reference is null, and the else branch replaces
                    // the image.
                    aktReglerabbild.aDatentraegerabbild = RegelX.anSpeicherabbild;

                    if (RegelX.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        // Parameterkonvertierung auf internem Weg
                        Reglerabbild reglerTyp = new Reglerabbild(1);

                        // An image that did not come from a direct connection is completed from a
                        // fresh Kaltstart image before conversion. Offsets 512 to 749 are replaced
                        // except the ones listed, and the tail from offset 2200 is replaced as
                        // well.
                        if (RegelX.nAbbildTyp != TypDatenabbild.Direktverbindung)
                        {
                            Reglerabbild kaltstart = new Reglerabbild(1);
                            RENVOTIX_210.RENVOTIXReglerKaltstart(ref kaltstart);

                            // nur die Parameter, die vom Geraet gelesen werden
                            // nicht überschreiben
                            List<int> nichtLesen = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                            // 512 to 749 inclusive is 238 bytes. Each offset in nichtLesen keeps
                            // the value read from the module.
                            for (int i = 512; i < 750; i++)
                            {
                                if (!nichtLesen.Contains(i))
                                {
                                    aktReglerabbild.aDatentraegerabbild[i] = kaltstart.aDatentraegerabbild[i];
                                }
                            }

                            // Only SpeichermodulKlein also takes bytes 2048 to 2199 (152 bytes)
                            // from the Kaltstart image; SpeichermodulGross keeps its own.
                            switch (RegelX.nAbbildTyp)
                            {
                                case TypDatenabbild.SpeichermodulKlein:
                                    {
                                        // nur die Werte, die auch tatsächlich vorhanden sind überschreiben
                                        Buffer.BlockCopy(kaltstart.aDatentraegerabbild, 2048, aktReglerabbild.aDatentraegerabbild, 2048, 152);
                                    }
                                    break;
                            }
                            // 2200 + 1896 = 4096, so this replaces everything from offset 2200 to
                            // the end of the 4096-byte image for both module types.
                            Buffer.BlockCopy(kaltstart.aDatentraegerabbild, 2200, aktReglerabbild.aDatentraegerabbild, 2200, 1896);

                            // The completed image is imported before conversion, so the items
                            // already hold the filled-in values if the conversion is declined.
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                            // jetzt wird konvertiert
                        }

                        // reglerTyp starts with the same array reference.
                        // RENVOTIXVersionskonvertierung receives it by ref and so can replace the
                        // array it points to.
                        reglerTyp.aDatentraegerabbild = aktReglerabbild.aDatentraegerabbild;
                        RENVOTIX_210.RENVOTIXVersionskonvertierung(ref reglerTyp);

                        // AbbilderVergleichen skips offsets 512 to 749 and a few single offsets.
                        // It records every other changed byte in m_dKonvertierungen and saves
                        // them. The user is involved only when a difference remains.
                        if (!AbbilderVergleichen(aktReglerabbild.aDatentraegerabbild, reglerTyp.aDatentraegerabbild))
                        {
                            ITreeItem titem = a_data[0].database.currentParameterTable.parameters[2];
                            // The module version shown in the message comes from the default value
                            // of parameter 2. The device version is the 16-bit word at offset 1578
                            // of the read image.
                            string strModulVersion = CMain.GetVersionString(int.Parse(titem.defaultValue));

                            string strText = "";
                            string strMainText = "";
                            string strAccept = "";
                            string strDecline = "";

                            CWPFLanguageResourceManager lr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strMainText = lr.getString("strVersionConversionCompatible");
                            strText = lr.getString("strVersionConversionCompatibleDesc");
                            strAccept = lr.getString("strVersionConvertButton");
                            strDecline = lr.getString("strCancelButton");

                            string strDeviceVersion = CMain.GetVersionString((System.BitConverter.ToUInt16(aktReglerabbild.aDatentraegerabbild, 1578)));

                            bool bKonvertieren = false;
                            // The question is asked only when the two versions fall in different
                            // decades, as CMain.SameDecade decides. Within the same decade
                            // bKonvertieren stays false, so the converted image is dropped without
                            // asking. AbbilderVergleichen has nevertheless already saved the
                            // differences.
                            if (!CMain.SameDecade(System.BitConverter.ToUInt16(aktReglerabbild.aDatentraegerabbild, 1578), int.Parse(titem.defaultValue)))
                            {
                                bKonvertieren = true;
                                // Button1 is the accept button. Any other result, including
                                // closing the box, keeps the image as read.
                                if (CMessageBox.Show(strMainText, strText.Replace("$DEVICEVERSION$", strDeviceVersion).Replace("$MODULVERSION$", strModulVersion), a_applicationInfo.applicationTitle, new string[] { strAccept, strDecline }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                {
                                    bKonvertieren = false;
                                }
                            }

                            if (bKonvertieren)
                            {
                                // Accepting adopts the converted image, runs
                                // RENVOTIXGetVerriegelungen and imports the result. Clearing
                                // m_bVerriegelungenBerechnen makes the generic pass below skip
                                // this once.
                                aktReglerabbild.aDatentraegerabbild = reglerTyp.aDatentraegerabbild;
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // A missing, stale or unreadable image leaves an empty image and shows the
                        // consistency-check message. m_bConversionOnline is set to false, which
                        // also affects PreReadDirectoryOnline.
                        aktReglerabbild = new Reglerabbild(1);
                        CWPFLanguageResourceManager lr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string message = "";
                        String strOK = lr.getString("strVersionConvertButton");
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref message);
                        CMessageBox.Show(message, strOK, MessageBoxButtons.OK);

                        m_bConversionOnline = false;
                    }

                    // m_bVerriegelungenBerechnen is a one-shot switch. If a step above already ran
                    // the Verriegelungen pass it is false: regeneration is skipped and the flag
                    // returns to true for the next callback.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                        RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // damit werden die EEprom Parameter auch noch online gesetzt
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    // After a memory module read, each listed location switch or location
                    // communication parameter still at "0" is set to "2"; other values stay. An
                    // exception on one item is swallowed so the remaining items are still checked.
                    foreach (ITreeItem item in a_data)
                    {
                        // für die standort-Schalter und Standort-Communication-Parameter
                        // der Standort-Schalter(178, 181, 184) wird auf sommer gesetzt, 
                        // damit die berechneten Daten auf der richtigen Seite sichtbar sind
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                if (
                                     item.communicationItem == "178" || item.communicationItem == "181" || item.communicationItem == "184" ||
                                     item.communicationItem == "361" || item.communicationItem == "364" || item.communicationItem == "367"
                                   )
                                {
                                    if (item.Value == "0") { item.Value = "2"; }
                                }
                            }
                        }
                        catch (System.Exception ex1)
                        {

                        }
                    }
                    // damit werden die Online Parameter auch noch gesetzt
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.LoadFile)
                {
                    // A file load raises this action twice, and m_bEventVorLadenAbgeschlossen
                    // tells the calls apart. The first call sets it, and the second call clears it
                    // again.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // 1. Event (Quelle Datensatz aufnehmen)
                        m_bGeladeneDateiFormat422 = false;
                        // The marker value "10" is written before the file is applied. A file that
                        // contains this item overwrites it. If the value is still "10" in the
                        // second call, the file is treated as the old 422 format.
                        foreach (var item in a_data)
                        {
                            if (item.name == "NEUEVERSION432INDIKATOR")
                            {
                                item.Value = "10";
                                break;
                            }
                        }
                        m_bEventVorLadenAbgeschlossen = true;

                        // No Verriegelungen pass is needed between the two calls; the second call
                        // sets the switch back to true.
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // 2. Event (Quelle verändert)
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        // lisGeladeneIds must hold at least one entry, because its first element
                        // is read before the count is checked.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile lF = LoadFile.LoadProcessedFile();
                        List<string> lisGeladeneIds = LoadFile.GetIdListOfLoadedFile(lF);

                        // A file whose only ID is 9999 carries a complete compressed image. That
                        // image is unpacked and used instead of the individual parameters.
                        if (lisGeladeneIds[0] == "9999" && lisGeladeneIds.Count == 1)
                        {
                            // bei Abilddatei werden keine FLags gesetzt

                            // komplettes Abbild liegt vor
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // The unpacked bytes are copied into a new 4096-byte image; a
                                // longer result would make Buffer.BlockCopy throw.
                                byte[] baRegler = GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString((a_data[0].database.currentParameterTable.parameters[9999]).Value);
                                RENVOTIXAnbindung.Reglerabbild aktReglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                Buffer.BlockCopy(baRegler, 0, aktReglerabbild.aDatentraegerabbild, 0, baRegler.Length);

                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

                                // The Verriegelungen pass has just run, so the generic pass
                                // further down is skipped.
                                m_bVerriegelungenBerechnen = false;
                                // Werte für Anlage und FB im Hintergrundanbild setzen
                                IBaseParameter p = a_applicationInfo.getDatabase().currentParameterTable.parameters[9];
                                int aktUntertyp = (a_applicationInfo.getDatabase().currentParameterTable.parameters[2]).intValue;
                                int aktMFB = (a_applicationInfo.getDatabase().currentParameterTable.parameters[8]).intValue;
                                int aktMHK = (a_applicationInfo.getDatabase().currentParameterTable.parameters[6]).intValue;
                                int aktMPA = (a_applicationInfo.getDatabase().currentParameterTable.parameters[5]).intValue;

                                Utility.SetShadowAnlage(p, aktUntertyp, aktMFB, aktMHK, aktMPA);
                            }
                        }
                        else
                        {
                            // Versions Flags löschen, die beim Laden von der Datei gesetz werden
                            foreach (var item in a_data)
                            {
                                // The marker is reset to its default in either case, so it never
                                // stays at "10" after the load.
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

                            // Old-format files are rebuilt through the old SPP table and tree
                            // list. Only parameters whose StateEx is "edit" count as read from the
                            // file.
                            if (m_bGeladeneDateiFormat422)
                            {
                                // aus den geladenen Parametern die gelesenen filtern
                                List<string> lisGelesen = new List<string>();
                                int iPosCommunikationItem = 0;
                                int iPosStateEx = 0;
                                // Row 0 of lilisParameterItems is the header, and the StateEx and
                                // Item columns are found by name there. A missing column leaves
                                // its position at 0.
                                for (int i = 0; i < lF.lilisParameterItems[0].Count; i++)
                                {
                                    if (lF.lilisParameterItems[0][i] == "StateEx")
                                    {
                                        iPosStateEx = i;
                                    }
                                    else if (lF.lilisParameterItems[0][i] == "Item")
                                    {
                                        iPosCommunikationItem = i;
                                    }
                                }
                                // The header row is visited too, but its StateEx cell holds
                                // "StateEx" rather than "edit", so it is never collected.
                                foreach (List<string> lisParam in lF.lilisParameterItems)
                                {
                                    if (lisParam[iPosStateEx] == "edit")
                                    {
                                        lisGelesen.Add(lisParam[iPosCommunikationItem]);
                                    }
                                }

                                Reglerabbild aktReglerabbild = new Reglerabbild(1);

                                // erweiterte Standorte erstmal mit den alten Daten befruchten
                                // dann können bei den gelesenen Werten alle neuen Parameter noch reinlaufen
                                Dictionary<string, DB_ENTRY> dOld422SPPDB = AltesSPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString() + "\\OldKTSPP422.xml");
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> altListe = GetTreeListeParameterEntries((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString() + "\\Old422.xml");

                                // and weil die Anlage als Werttabelle benutzt wird
                                // muss jetzt der Wert entsprechend gemapped werden
                                List<string> ldups = new List<string>();
                                Dictionary<string, List<int>> dups = new Dictionary<string, List<int>>();

                                for (int i = 0; i < altListe.Count; i++)
                                {
                                    if (altListe[i].communicationItem.Contains('&'))
                                    {
                                        string strKey = altListe[i].communicationItem.Replace("&", "");
                                        if (!ldups.Contains(strKey))
                                        {
                                            List<int> ids = new List<int>();
                                            ids.Add(i);
                                            ldups.Add(strKey);
                                            dups.Add(strKey, ids);
                                        }
                                        else
                                        {
                                            dups[strKey].Add(i);
                                        }
                                    }
                                }

                                foreach (KeyValuePair<string, List<int>> item in dups)
                                {
                                    // Groups whose key is in either RENVOTIXAnbindung consistency
                                    // flag list are left alone.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(item.Key) && !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(item.Key))
                                    {
                                        bool bSet = false;
                                        // gebe es noch keine Werttabelle als Parameter an der Stelle
                                        for (int i = 0; i < item.Value.Count; i++)
                                        {
                                            if (lisGelesen.Contains(altListe[item.Value[i]].Id))
                                            {
                                                bSet = true;
                                                break;
                                            }
                                        }
                                        if (!bSet)
                                        {
                                            // Adjacent members are compared pairwise, so
                                            // alldefaulted is true only when all members hold the
                                            // same value. A one-member group is always true.
                                            bool alldefaulted = true;
                                            for (int i = 0; i < item.Value.Count - 1; i++)
                                            {
                                                if ((a_data[0].database.currentParameterTable.parameters[int.Parse(altListe[item.Value[i]].Id)]).Value != (a_data[0].database.currentParameterTable.parameters[int.Parse(altListe[item.Value[i + 1]].Id)]).Value)
                                                {
                                                    alldefaulted = false;
                                                    break;
                                                }
                                            }

                                            if (alldefaulted)
                                            {
                                                // The shared value is copied into the parameter
                                                // whose id is the group key, which must parse as an
                                                // integer. It is written only when it differs.
                                                if ((a_data[0].database.currentParameterTable.parameters[int.Parse(item.Key)]).Value != (a_data[0].database.currentParameterTable.parameters[int.Parse(altListe[item.Value[0]].Id)]).Value)
                                                {
                                                    (a_data[0].database.currentParameterTable.parameters[int.Parse(item.Key)]).Value = (a_data[0].database.currentParameterTable.parameters[int.Parse(altListe[item.Value[0]].Id)]).Value;
                                                }

                                            }
                                        }
                                    }
                                }

                                // The image is built from the old list and the old SPP table,
                                // limited to the read values. It then goes through
                                // RENVOTIXGetVerriegelungen and is imported with the current
                                // table, and the generic pass is skipped.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, altListe, lisGelesen, aktReglerabbild, dOld422SPPDB);
                                RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // Reached for ordinary files: the image is rebuilt from the loaded items
                        // and RENVOTIXGetVerriegelungen runs again.
                        if (m_bVerriegelungenBerechnen)
                        {
                            Reglerabbild aktReglerabbild = new Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

                            // When ID 8 was not in the file, the value of parameter "6" in the
                            // loaded file is split into bytes. The low byte goes to parameter 6
                            // and the high byte to parameter 8: 0x0305 (773) gives 5 and 3.
                            // Parameter 9 then runs its postRead.
                            if (!lisGeladeneIds.Contains("8"))
                            {
                                // Min/ Max Werte für die Anlage wurden nicht geladen
                                // Werte werden anhand des geladenen Parameters 6 berechnet
                                ushort min_max_value = Convert.ToUInt16((System.AppDomain.CurrentDomain.GetData("TroFile") as CTroFile)
                                    .parameterData.getByTroItem("6").Value);
                                ushort low = (ushort)(min_max_value & 0xFF);
                                ushort high = (ushort)((min_max_value & 0xFF00) >> 8);
                                a_applicationInfo.getDatabase().currentParameterTable.parameters[6].intValue = low;

                                a_applicationInfo.getDatabase().currentParameterTable.parameters[8].intValue = high;
                                a_applicationInfo.getDatabase().currentParameterTable.parameters[9].postRead(a_delayedOperation);
                            }

                            // Werte für Hintergrunddarstellung
                            IBaseParameter p = a_applicationInfo.getDatabase().currentParameterTable.parameters[9];
                            // These are read after the possible byte split above. Parameter 4 is
                            // then set to 1 when parameter 2 is at least 304, else 0, the same
                            // rule PostReadVersion applies on a read.
                            int aktUntertyp = (a_applicationInfo.getDatabase().currentParameterTable.parameters[2]).intValue;
                            int aktMFB = (a_applicationInfo.getDatabase().currentParameterTable.parameters[8]).intValue;
                            int aktMHK = (a_applicationInfo.getDatabase().currentParameterTable.parameters[6]).intValue;
                            int aktMPA = (a_applicationInfo.getDatabase().currentParameterTable.parameters[5]).intValue;
                            (a_applicationInfo.getDatabase().currentParameterTable.parameters[4]).intValue = aktUntertyp >= 304 ? 1 : 0;
                            Utility.SetShadowAnlage(p, aktUntertyp, aktMFB, aktMHK, aktMPA);

                            // Urlaub/ Feriendaten überschreiben
                            // wenn 8 beinhaltet ist, dann werden die geladen und müssen nicht überschrieben werden
                            IBaseParameter pUrlaubTag = (a_applicationInfo.getDatabase().currentParameterTable.parameters[5]);
                            IBaseParameter pUrlaubNacht = (a_applicationInfo.getDatabase().currentParameterTable.parameters[6]);
                            // Afterwards parameters 5 and 6 always hold the same value. Parameter
                            // 5 takes 6's value when ID 8 was not loaded or 5 reads "0" or
                            // "65535"; otherwise 6 takes 5's value.
                            if (!lisGeladeneIds.Contains("8") || pUrlaubTag.Value == "0" || pUrlaubTag.Value == "65535")
                            {
                                pUrlaubTag.Value = pUrlaubNacht.Value;
                            }
                            else
                            {
                                pUrlaubNacht.Value = pUrlaubTag.Value;
                            }
                        }

                        // Damit werden die Communikation EE-Parameter am Gerät berechnet
                        // und auch die EEE Parameter auf Online überschrieben.
                        SanityCheckGeraetAusgelesen(a_data);
                    }

                }
                else
                {
                    // The auto-default action only resets hidden parameters and returns at once.
                    // It skips the parameter 9999 image, the language setup,
                    // g_bUpdatingAfterUploading and the modified-flag restore.
                    if (action == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
                    {
                        SanityCheckGeraetAusgelesen(a_data);
                        return true;
                    }
                    else if (!b_onlineMode)
                    {
                        // Any other action offline gets the same one-shot Verriegelungen pass as
                        // the read branch; online, nothing is recomputed here.
                        if (m_bVerriegelungenBerechnen)
                        {
                            Reglerabbild aktReglerabbild = new Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }

                    }
                }

                // Every branch that gets here refreshes parameter 9999 from the items as they now
                // stand.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // Runs while Globals.g_strLangCode is empty. It stores the application info
                // globally, loads the language file and subscribes languageChangedEventHandler to
                // the database; a failed subscription is shown in a message box.
                if (Globals.g_strLangCode == string.Empty)
                {
                    Globals.g_applicationInfo = a_applicationInfo;

                    CMain.setLanguageFile((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString(), a_applicationInfo.language);
                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }

                // Set on every pass that reaches the end of the try block.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (System.Exception ex2)
            {
                // Exceptions go back to the host, and the modified-flag restore below is then
                // skipped.
                throw ex2;
            }

            // Clears the modified flag only when it was clear on entry. Loading or reading alone
            // then leaves the data unmarked, while earlier edits stay flagged.
            if (!a_bModified && (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified())
            {
                (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).clearModified();
            }

            return true;
        }


        /// <summary>
        /// Resets every parameter that carries FlagHide to its default value; visible parameters
        /// and items that are not IBaseParameter are left untouched.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(
            IList<ITreeItem> a_data
        )
        {
            foreach (var item in a_data)
            {
                if (item is IBaseParameter)
                {
                    if ((item.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
                    {
                        item.Value = item.defaultValue;
                    }
                    else
                    {
                        // Für Flags muss an dieser Stelle nix mehr gemacht werden, da das die SetModified()
                        // in der OnWriteParameter überschrieben hat.
                    }
                }
            }
        }

        /// <summary>
        /// Shows message box to ask the user if he wants
        /// to download the configuration data and prepares the data for the download.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Asks the user to confirm the download and, if confirmed, rewrites items into their
            // download form. Function-block bits become hex strings, and the mixer M2 block and
            // flow-rate blocks are copied to their target positions. Three numbers get a comma,
            // and one value is cut to a byte. Returning false cancels the download.
            string message = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref message);

            // Any answer other than OK, including the default Button2, cancels the download.
            if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(message, "", a_applicationInfo.applicationTitle,
                ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.OK)
            {
                return false;
            }

            bool bCo4Active = true;
            int i;
            // Only the first nine entries of vpa_w are used below.
            float[] vpa_w = new float[128];
            CDataManager iter = new CDataManager(a_data);
            CObject5573_1_210 sys = new CObject5573_1_210();
            sys.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            sys.ExtractCommonData(ref iter);
            sys.setup_co_daten();

            // Funktionsbloecke als Hexstring ablegen
            Byte[][] cFBInfo = Utility.CreateJaggedArray<Byte[][]>(8, 3);
            int[] arrayTopic = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(sys.conf.info[arrayTopic[i]], cFBInfo[i], 3);
            }
            string strBitArray = string.Empty;
            // i / 3 picks the topic row and i % 3 the byte, so i = 4 reads cFBInfo[1][1]. Each
            // byte becomes two uppercase hex digits (10 gives "0A"), 48 characters for 24 bytes.
            for (i = 0; i < 24; i++)
            {
                strBitArray += string.Format("{0:X2}", cFBInfo[i / 3][i % 3]);
            }
            // The hex string goes three items before the position ExtractCommonData and
            // setup_co_daten left the cursor at.
            iter.MoveIterator(-3);
            iter.AddString(strBitArray, 2, 0);

            strBitArray = string.Empty;
            // CO9 reuses row 0 of the buffer and yields only three bytes, six hex characters.
            Array.Copy(sys.conf.info[CGlobals.CO9], cFBInfo[0], 3);
            for (i = 0; i < 3; i++)
            {
                strBitArray += string.Format("{0:X2}", cFBInfo[i / 3][i % 3]);
            }
            iter.AddString(strBitArray, 2, 0);
            // One item is skipped and the next one is set to 1.
            iter.MoveIterator(1);
            iter.AddString(1, 2, 0);

            // Parameter Mischer M2
            bCo4Active = sys.WWmitMischer();
            Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());

            // Copies one of two nine-value blocks onto the first block: from offset 18 when
            // WWmitMischer is true, else from offset 9. Traced from start p with the mixer: move
            // to p+18, read nine values to p+27, move back 27 to p, write nine values to p+9. The
            // final move of 18 leaves the cursor at p+27 in either case.
            int iOffSet = 0;
            if (bCo4Active) { iter.MoveIterator(18); iOffSet = 18; }
            else { iter.MoveIterator(9); iOffSet = 9; }

            for (i = 0; i < 9; i++)
            {
                vpa_w[i] = (float)iter.ExtractFloat();
            }
            iter.MoveIterator(-iOffSet - 9);
            for (i = 0; i < 9; i++)
            {
                iter.AddString(vpa_w[i], 2, 0);
            }
            iter.MoveIterator(18);

            // Durchfluss/ Leistung WMZ
            bool bCo5Hzg_on = sys.GetInfo(CGlobals.CO5, 10);
            bool bCo5Htg_on = sys.GetInfo(CGlobals.CO5, 11);
            bool bCo5Ras_on = sys.GetInfo(CGlobals.CO5, 13);
            bool bCo6Htg_on = sys.GetInfo(CGlobals.CO6, 11);
            bool bCo6Ras_on = sys.GetInfo(CGlobals.CO6, 12);

            if (bCo5Hzg_on)
            {
                for (i = 0; i < 4; i++) { vpa_w[i] = (float)iter.ExtractFloat(); }
                iter.MoveIterator(-4);
            }
            else if (bCo6Ras_on)
            {
                iter.MoveIterator(16);
                for (i = 0; i < 4; i++) { vpa_w[i] = (float)iter.ExtractFloat(); }
                iter.MoveIterator(-20);
            }

            if (bCo5Htg_on)
            {
                iter.MoveIterator(4);
                for (i = 0; i < 4; i++) { vpa_w[i + 4] = (float)iter.ExtractFloat(); }
                iter.MoveIterator(-8);

                // With CO5 FB13 also on, vpa_w[0..3] is overwritten from q+8, so this source wins
                // over the one chosen above.
                if (bCo5Ras_on)
                {
                    iter.MoveIterator(8);
                    for (i = 0; i < 4; i++) { vpa_w[i] = (float)iter.ExtractFloat(); }
                    iter.MoveIterator(-12);
                }
            }
            else if (bCo6Htg_on)
            {
                iter.MoveIterator(12);
                for (i = 0; i < 4; i++) { vpa_w[i + 4] = (float)iter.ExtractFloat(); }
                iter.MoveIterator(-16);
            }

            // A target block is written only when one of its source flags is on: vpa_w[0..3] to
            // q+20..q+23, vpa_w[4..7] to q+24..q+27. The cursor returns to q after each.
            if (bCo5Hzg_on || bCo6Ras_on || bCo5Ras_on)
            {
                iter.MoveIterator(20);
                for (i = 0; i < 4; i++)
                {
                    iter.AddString(vpa_w[i], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, vpa_w[i]));
                }
                iter.MoveIterator(-24);
            }

            if (bCo5Htg_on || bCo6Htg_on)
            {
                iter.MoveIterator(24);
                for (i = 0; i < 4; i++)
                {
                    iter.AddString(vpa_w[i + 4], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, vpa_w[i + 4]));
                }
                iter.MoveIterator(-28);
            }

            // Zahlenwerte mit Komma
            iter.MoveIterator(28);
            for (i = 0; i < 3; i++)
            {
                string strNumber = iter.ExtractString();
                strNumber = strNumber.ToUpper();
                strNumber = strNumber.Replace('P', ',');
                iter.MoveIterator(-1);
                iter.AddString(strNumber, 2, 0);
                Trace.WriteLine(string.Format("PostEditNumber  {0}", strNumber));
            }

            // The first value is cut to its low byte and written back over itself, and the second
            // is stepped over: 4660 (0x1234) becomes 52 (0x34).
            int nWert = iter.ExtractInt();
            iter.ExtractInt();
            int nWertByte = (byte)nWert;
            iter.MoveIterator(-2);
            iter.AddString(nWertByte, 2, 0);

            return true;
        }

        /// <summary>
        /// Version fuer 1.9
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Normalises the version items after a read. On a Read action parameter 4 becomes 1
            // for version numbers from 304 on, else 0. Below 300 the version text is replaced by
            // the number itself, so 250 gives "250". The text is then written into item 1.
            CDataManager data = new CDataManager(a_data);

            int nVersionNum = data.ExtractInt();
            string strVersion = data.ExtractString();

            TTV4Action action = ((a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode")) as IOperatingMode).getAction();
            Trace.WriteLine("PostReadVersion: action " + action.ToString());
            IBaseParameter p = a_applicationInfo.getDatabase().currentParameterTable.parameters[4];
            if (action == TTV4Action.Read)
            {
                p.intValue = (nVersionNum >= 304) ? 1 : 0;
            }

            if (nVersionNum < 300)
            {
                strVersion = nVersionNum.ToString();
            }

            // These three reads only step over items.
            int qq = data.ExtractInt(); // NULL
            int kk = data.ExtractInt(); // NULL
            int zz = data.ExtractInt(); // NULL

            // Rewinding and moving one puts the write on item 1, the item the version string was
            // read from.
            data.InitIterator();

            data.MoveIterator(1);

            data.AddString(strVersion, 2, 0);

            return true;
        }
        /// <summary>
        /// Funktionsblock-Bitarray (nur CO9) auswerten
        /// </summary>
        ///
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Decodes a hex bit-array string for CO9 only and rewrites the per-block items. For
            // each topic and block the info value is written, with EnableLock set beforehand
            // whenever GetState returns false. Unlike PostEditFBArray_210, the online state alone
            // decides whether UpdateConfData runs at the end.
            Int32 i;

            Byte[][] cFBInfo = Utility.CreateJaggedArray<Byte[][]>(5, 3);             // aktuelle Werte des FB zwischenspeichern
            char[] cTemp = new char[3];		              // temporäre Daten für Berechnungen

            CDataManager iter = new CDataManager(a_data);
            CObject5573_1_210 sys = new CObject5573_1_210();
            sys.ExtractCommonData(ref iter);


            iter.InitIterator();

            // The hex string sits at item 334 from the start of the list.
            iter.MoveIterator(334);
            Boolean a;
            string strBitArray = iter.ExtractString(); // Bitarray liegt als Hexstring vor
            a = iter.ExtractInt() != 0;


            // The flag just read from the item is replaced by the online state.
            a = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strBitArray));

            int nNumberOfArrays = cFBInfo.Length;
            int nNumberOfBlocks = cFBInfo[0].Length;
            // The buffer is zero-filled first, so bytes a short string does not reach stay 0.
            Utility.FillArray2<byte>(cFBInfo, 0, 5, 3);


            // Two hex digits make one byte, and a trailing odd digit is ignored. Rows take three
            // bytes each, so this 5 × 3 buffer holds at most 15 bytes (30 digits). A non-hex pair
            // makes Convert.ToByte throw.
            Int32 nLength = strBitArray.Length / 2;

            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));

            for (i = 0; i < nLength; i++)
            {
                string strTemp = strBitArray.Substring(i * 2, 2);
                // Byte i lands in row i / 3 at position i % 3, so "0A1B2C" gives row 0 = {0x0A,
                // 0x1B, 0x2C}.
                cFBInfo[i / 3][i % 3] = Convert.ToByte(strTemp, 16);
            }
            // Only row 0 is used, as the three info bytes of CO9; the other topics keep what
            // ExtractCommonData read.
            Array.Copy(cFBInfo[0], sys.conf.info[CGlobals.CO9], 3);

            sys.setup_co_daten();
            iter.InitIterator();
            // Items are written from the list start in a fixed order: CO1 F01–F20, CO2 F01–F17,
            // CO4 F01–F21, CO5 F00–F23, CO6 F01–F12, CO7 F01–F22, CO9 F01–F22. The configured item
            // list must follow exactly this sequence.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO1, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO2, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO4, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO5, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO6, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, sys.GetInfoInt(CGlobals.CO7, i)));
                iter.EnableLock((sys.GetState(CGlobals.CO7, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, sys.GetInfoInt(CGlobals.CO9, i)));
                iter.EnableLock((sys.GetState(CGlobals.CO9, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            iter.MoveIterator(5);// am Ende der Editliste wird der letzte Parameter (Fuehlertyp) als Zahl ausgelesen

            sys.UpdateFuehlerData(ref iter);

            // Dialog mit MenueAuswahl deaktivieren 
            // also auch überschreiben
            if (a)
            {
                sys.UpdateConfData(ref iter);
            }
            return true;
        }
        /// <summary>
        /// Decodes the hex bit-array for all eight topics and rewrites the per-block items in the
        /// same order as PostEditFBArrayEx_210. The string holds up to 24 bytes (48 digits),
        /// assigned to topics in the order CheckBeforeDownload_190 encodes them. The item after the
        /// string decides whether UpdateConfData runs.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Int32 i;

            Byte[][] cFBInfo = Utility.CreateJaggedArray<Byte[][]>(8, 3);             // aktuelle Werte des FB zwischenspeichern
            char[] cTemp = new char[3];		              // temporäre Daten für Berechnungen

            CDataManager iter = new CDataManager(a_data);
            CObject5573_1_210 sys = new CObject5573_1_210();
            sys.ExtractCommonData(ref iter);


            iter.InitIterator();

            iter.MoveIterator(334);
            Boolean a;
            string strBitArray = iter.ExtractString(); // Bitarray liegt als Hexstring vor
            a = iter.ExtractInt() != 0;


            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strBitArray));

            int nNumberOfArrays = cFBInfo.Length;
            int nNumberOfBlocks = cFBInfo[0].Length;

            // Zero-filled first, so topics beyond a short string end up with no block bits set.
            Utility.FillArray2<byte>(cFBInfo, 0, 8, 3);

            Int32 nLength = strBitArray.Length / 2;

            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));

            // In a 48-digit string, bytes 0–2 go to row 0 (CO1), 3–5 to row 1 (CO2), and so on, up
            // to bytes 21–23 in row 7 (CO3). More than 24 bytes would overrun the eight rows.
            for (i = 0; i < nLength; i++)
            {
                string strTemp = strBitArray.Substring(i * 2, 2);
                cFBInfo[i / 3][i % 3] = Convert.ToByte(strTemp, 16);
            }

            int[] arrayTopic = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(cFBInfo[i], sys.conf.info[arrayTopic[i]], 3);
            }

            sys.setup_co_daten();
            iter.InitIterator();
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO1, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO2, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO4, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO5, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                iter.EnableLock((sys.GetState(CGlobals.CO6, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, sys.GetInfoInt(CGlobals.CO7, i)));
                iter.EnableLock((sys.GetState(CGlobals.CO7, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, sys.GetInfoInt(CGlobals.CO9, i)));
                iter.EnableLock((sys.GetState(CGlobals.CO9, i) == false));
                iter.AddString(sys.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            iter.MoveIterator(5);// am Ende der Editliste wird der letzte Parameter (Fuehlertyp) als Zahl ausgelesen

            sys.UpdateFuehlerData(ref iter);

            // Dialog mit MenueAuswahl deaktivieren 
            // also auch überschreiben
            if (a)
            {
                sys.UpdateConfData(ref iter);
            }

            return true;
        }

        /// <summary>
        /// Merges a choice value into the sonderfn flags and writes them back over the flags item.
        /// With a choice of 0 the net effect is clearing bit 0x20; any other choice is ORed in.
        /// Flags 0x25 give 0x05 with choice 0 and 0x65 with choice 0x40.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            int val__ = iter.ExtractInt();

            int sonderfn = iter.ExtractInt();
            if (val__ == 0)
            {
                sonderfn = ((sonderfn & 0x20) == 0) ? (sonderfn | val__) : (sonderfn & ~0x20);
            }
            else
            {
                sonderfn = sonderfn | val__;// immer wieder negativ wenn man bit arithmetisch addiert
            }


            string strLog = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", val__, sonderfn);
            // The flags item is the one just read, so stepping back one overwrites it; the result
            // is also kept in CGlobals.g_intSonderFlags_200.
            iter.MoveIterator(-1);
            iter.AddString(sonderfn, 2, 0);

            CGlobals.g_intSonderFlags_200 = sonderfn;

            return true;
        }
        /// <summary>
        /// this is the callback to convert data from the user-format to the internal format after data despatched from GUI
        /// </summary>
        /// 
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // userTable maps a user bit number to a stored bit number. Only entries 9, 10 and 16
            // are used, giving bits 8, 9 and 14.
            int[] userTable = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            int val__ = iter.ExtractInt();

            string strLog = string.Format("{0:X2}", val__);

            // Items 1 to 3 receive bits 8, 14 and 9 as 0 or 1, item 4 is skipped, and items 5 to 7
            // receive bits 8, 12 and 13. For 0x1100, items 1, 5 and 6 become 1 and the others 0.
            iter.AddString(((val__ & (0x01 << userTable[9])) > 0) ? 1 : 0, 2, 0);// Mischerbetrieb
            iter.AddString(((val__ & (0x01 << userTable[16])) > 0) ? 1 : 0, 2, 0);// Mischer 1
            iter.AddString(((val__ & (0x01 << userTable[10])) > 0) ? 1 : 0, 2, 0);// Mischer 2 kombiniert

            iter.MoveIterator(1);
            iter.AddString(((val__ & (0x01 << userTable[9])) > 0) ? 1 : 0, 2, 0);// Mischerbetrieb
            iter.AddString(((val__ & (0x01 << 12)) > 0) ? 1 : 0, 2, 0);// STB 1
            iter.AddString(((val__ & (0x01 << 13)) > 0) ? 1 : 0, 2, 0);// STB 2

            return true;
        }
        /// <summary>
        /// Callback to show up dialog for call-back definite parameter.
        /// 
        /// known using:
        /// Trovis5573 only for EEPROM Parameter 077/12 (Schleichmengenbegrenzung)
        /// 
        /// Pattern:
        ///    callback "EditSchleichMengBegr@mod@slib"
        /// 
        /// Description:
        ///   displaying the dialog with the userspecific datatable of the Schleichmenge.
        ///   Also depended by the Funktionsweiße on Online-Mode display dependent Data:
        ///      100 EEADR_SONDERFUNKTIONEN_ST_ABS2,    50 „aus“,
        ///      100 EEADR_SONDERFUNKTIONEN_2,          51 „ein“.
        ///
        ///      101 EEADR_SONDERFUNKTIONEN_ST_ABS1,   53 EEADR_SONDERFUNKTIONEN_1,
        ///
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Shows a choice dialog. Item 0 holds the value, 2 the text, 3 the bit number
            // sonderfn1, 4 the status word, and 6 the flag word copied to
            // CGlobals.g_intSonderFlags2_200, followed by choice pairs. Items 1 and 5 are stepped
            // over. Below version 200 one dialog uses the pairs at items 11–14. From version 200
            // the pairs at 7–10 decide, and a zero choice opens a second dialog over 11–14.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            string strLog = string.Format("{0}", iter.GetCount());

            CComboEditDlg ce = new CComboEditDlg();

            string val = iter.ExtractString();
            iter.ExtractString();

            string ver = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string text = iter.ExtractString();
            int sonderfn1 = iter.ExtractInt();
            int sonder_st_abs1 = iter.ExtractInt();
            iter.ExtractInt();

            string strLog3 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            CGlobals.g_intSonderFlags2_200 = iter.ExtractInt();

            string strLog4 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);


            Int32 i = 0;
            string idx, choice;
            Boolean f = false;

            // The database version number selects the layout; it must parse as an integer.
            if (int.Parse(ver) < 200)
            {
                // The older layout skips four more items, so the pairs are read from items 11 to
                // 14.
                iter.MoveIterator(4);
                // i counts 4, 2, so exactly two pairs are read. m_dataMap maps the pair's first
                // element to its second. A repeated first element throws an ArgumentException,
                // ignored here, and f records whether a second element equals the current value.
                for (i = 4; i != 0; i -= 2)
                {
                    idx = iter.ExtractString();
                    choice = iter.ExtractString();
                    try
                    {
                        ce.m_dataMap.Add(idx, choice);
                        if (String.Compare(choice, val) == 0) f = true;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                if (!f)
                {
                    // The parsed number is not kept. The call throws only when an unmatched value
                    // is not a number.
                    int.Parse(val);
                }
                ce.m_strChoice = string.Format("{0}", val);
                ce.m_strText = string.Format("{0}", text);
                ce.ShowDialog();
                // Only a confirmed dialog changes val; after a cancel the old value is written
                // back below.
                if (ce.DialogResult == true)
                {
                    val = string.Format("{0}", ce.m_strChoice);
                }
            }
            else
            {
                for (i = 4; i != 0; i -= 2)
                {
                    idx = iter.ExtractString();
                    choice = iter.ExtractString();
                    try
                    {
                        ce.m_dataMap.Add(idx, choice);
                        if (String.Compare(choice, val) == 0) f = true;
                    }
                    catch (ArgumentException e)
                    {
                        MessageBox.Show(e.Message + ": " + e.StackTrace);
                    }
                }

                ce.m_strChoice = string.Format("{0}", val);
                ce.m_strText = string.Format("{0}", text);

                ce.ShowDialog();

                if (ce.DialogResult == true)
                {
                    val = string.Format("{0}", ce.m_strChoice);

                    // A nonzero choice clears bit 0x01 of the global flag word. A zero choice sets
                    // it and opens the second dialog for bit sonderfn1 of the status word.
                    if (int.Parse(val) != 0)// disabled
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~0x01;
                    }
                    else// aktiv
                    {
                        CGlobals.g_intSonderFlags2_200 |= 0x01;
                        // The second dialog starts from the current state of bit sonderfn1: with
                        // sonderfn1 = 3 and status 0x0008 it shows "1".
                        string val1 = string.Format("{0}", (((uint)(sonder_st_abs1)) & (0x01 << sonderfn1)) != 0 ? 1 : 0);
                        string xval1 = string.Format("{0}  {1:X4}", val1, sonder_st_abs1);

                        i = 4;
                        f = false;
                        // A fresh dialog instance is used for the second question; its pairs come
                        // from items 11 to 14.
                        ce = new CComboEditDlg();
                        ce.m_dataMap.Clear();
                        for (; i != 0; i -= 2)
                        {
                            idx = iter.ExtractString();
                            choice = iter.ExtractString();
                            try
                            {
                                ce.m_dataMap.Add(idx, choice);
                                if (String.Compare(choice, val1) == 0) f = true;
                            }
                            catch (ArgumentException e)
                            {
                                MessageBox.Show(e.Message + ": " + e.StackTrace);
                            }
                        }

                        ce.m_strChoice = string.Format("{0}", val1);
                        ce.m_strText = string.Format("{0}", text);

                        ce.ShowDialog();

                        if (ce.DialogResult == true)
                        {
                            val1 = string.Format("{0}", ce.m_strChoice);
                            string strLog1 = string.Format("user choice={0}", val1);

                            // Sets or clears bit sonderfn1: choice "0" with sonderfn1 = 3 turns
                            // 0x000C into 0x0004, and any other number turns 0x0004 into 0x000C.
                            sonder_st_abs1 = ((int.Parse(val1) == 0) ? (sonder_st_abs1 & ~(0x01 << sonderfn1)) : (sonder_st_abs1 | (0x01 << sonderfn1)));



                            // The new status word is written back into item 4 at once.
                            iter.InitIterator();
                            iter.MoveIterator(4);

                            iter.AddString(sonder_st_abs1, 2, 0);
                        }
                    }
                }
            }

            // val always goes back into item 0 and the flag word into item 6 (one write, then a
            // move of five), even after a cancelled dialog.
            iter.InitIterator();

            iter.AddString(val, 2, 0);

            iter.MoveIterator(5);
            iter.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);

            string strLog2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }
        /// <summary>
        /// TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Converts a raw value by searching two (first, second) pairs for a second element
            // equal to it, returning that pair's first element. Unmatched values pass unchanged.
            // The pairs start at item 3, or at item 7 below version 200. Pair ("1", "X") turns "X"
            // into "1".
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            string value = iter.ExtractString();
            iter.ExtractString();
            string version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString(); ;

            string logstr = string.Format("Value To Convert({0}", value);

            // The count read here is replaced by 4 in both branches, so exactly two pairs are
            // searched.
            int i = iter.GetCount();

            iter.MoveIterator(1);
            if (int.Parse(version) < 200)
            {
                iter.MoveIterator(4);
                i = 4;
            }
            else
            {
                i = 4;
            }

            string idx = "", choice = "";
            bool found = false;
            for (; i != 0; i -= 2)
            {
                idx = iter.ExtractString();
                choice = iter.ExtractString();

                if (choice.CompareTo(value) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                string ss2 = string.Format("Value({0})   {1} --> {2}", value, idx, choice);
                value = idx;
            }


            // iconIndex -1 is returned with every result.
            return new TConvertInResult
            {
                iconIndex = -1,
                Value = value
            };
        }

        /// <summary>
        /// ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Reverse of ConvertSchleichMengBegrToProcessed: the same two pairs are searched for a
            // first element equal to the value, and that pair's second element is returned. Pair
            // ("1", "X") turns "1" back into "X"; unmatched values pass unchanged.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            string value = iter.ExtractString();
            iter.ExtractString();
            string version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString(); ;

            string logstr = string.Format("Value To Convert({0}", value);

            int i = iter.GetCount();

            iter.MoveIterator(1);
            if (int.Parse(version) < 200)
            {
                iter.MoveIterator(4);

                i = 4;
            }
            else
            {
                i = 4;
            }

            string idx = "", choice = "";
            bool found = false;
            for (; i != 0; i -= 2)
            {
                idx = iter.ExtractString();
                choice = iter.ExtractString();

                if (idx.CompareTo(value) == 0)
                {
                    found = true;
                    break;
                }
            }

            string ret = string.Format(" Reverse Value({0})  {1} --> {2}", value, idx, choice);

            if (found)
            {
                value = choice;
            }

            return value;
        }
        /// <summary>
        /// PostEditWahlBA_200 
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Updates bit 0x02 of the flags from a choice: a nonzero choice clears it and zero
            // sets it, so flags 0x03 become 0x01 or stay 0x03. The result goes to
            // CGlobals.g_intSonderFlags_200, the common data are recomputed and written back, and
            // the flags go one item past where UpdateCommonData leaves the cursor.
            CDataManager iter = new CDataManager(a_data);
            CObject5573_1_210 sys = new CObject5573_1_210();
            sys.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            sys.ExtractCommonData(ref iter);

            int val__ = iter.ExtractInt();
            int flags_sond = iter.ExtractInt();


            if (val__ != 0)// disable
            {
                // An unset bit makes the OR with 0 leave the flags as they are, so either way the
                // bit ends up clear.
                flags_sond = ((flags_sond & 0x02) == 0) ? (flags_sond | 0x00) : (flags_sond & ~0x02);
            }
            else// enable
            {
                flags_sond |= 0x02;
            }

            CGlobals.g_intSonderFlags_200 = flags_sond;

            sys.setup_co_daten();
            sys.UpdateCommonData(ref iter);

            iter.MoveIterator(1);
            iter.AddString(flags_sond, 2, 0);

            return true;
        }

        /// <summary>
        /// PostEditSchleichMengBegr_200 
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Keeps bit sonderfn1 of the status word in item 4 and a run of item copies in step.
            // Item 0's float is replaced by the database version. From version 200 a zero value
            // returns at once, and any other value is taken from the current bit. Only older
            // versions let item 1 set or clear the bit.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            float data_ver = (float)iter.ExtractFloat();
            data_ver = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int val = iter.ExtractInt();

            if (val == 0 && data_ver >= 200F) return true;

            // Skipping item 2 puts the reads on item 3 (bit number), item 4 (status word) and item
            // 6 (copy count); item 5 is stepped over.
            iter.MoveIterator(1);
            int sonderfn1 = iter.ExtractInt();
            int sonder_st_abs1 = iter.ExtractInt();
            iter.ExtractInt();

            int cnt = iter.ExtractInt();

            if (data_ver >= 200F)
            {
                val = ((sonder_st_abs1 & (0x01 << sonderfn1)) != 0) ? 1 : 0;
            }
            if (cnt != 0) string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, val);

            // The value is written into the cnt items that follow item 6; cnt = 0 writes nothing.
            for (int l = 0; l < cnt; l++)
            {
                iter.AddString(val, 2, 0);
            }

            // For an older version, value 1 with sonderfn1 = 2 and status 0x0001 gives 0x0005.
            if (val == 0)// disable
            {
                sonder_st_abs1 = (sonder_st_abs1 & ~(0x01 << sonderfn1));
            }
            else// enable
            {
                sonder_st_abs1 = (sonder_st_abs1 | (0x01 << sonderfn1));
            }

            // Item 2 receives the resulting bit as 0 or 1 and item 4 the whole status word; the
            // final move writes nothing.
            iter.InitIterator();
            iter.MoveIterator(2);
            iter.AddString(((sonder_st_abs1 & (0x01 << sonderfn1)) != 0) ? 1 : 0, 2, 0);
            iter.MoveIterator(1);
            iter.AddString(sonder_st_abs1, 2, 0);
            iter.MoveIterator(2);

            string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", sonder_st_abs1, val);


            return true;
        }


        /// <summary>
        /// PostEditSpecialFunctions_200 CS_Anlage_EEPROM_EF_MWV code manages ->Sonderfunktionen 1
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Derives two values from item 0. Item 2 receives 0x20 when that bit is set in the
            // value as read, else 0. User levels 1 and 3 set CGlobals.g_intExtKurzAdap_200 to 1,
            // which is ORed into the value before it goes back to item 0. Other levels set it to
            // 0. Value 0x24 at level 3 gives item 2 = 0x20 and item 0 = 0x25.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            int val = iter.ExtractInt();

            int sonderfn = iter.ExtractInt();

            int nUserLevel = a_applicationInfo.getDatabase().userLevel;

            // Computed before the OR below, so it reflects bit 0x20 of the value as read.
            int sonder_extkurzadr = (val & 0x20) != 0 ? 0x20 : 0;


            switch (nUserLevel)
            {
                case 1:
                case 3:
                    {
                        CGlobals.g_intExtKurzAdap_200 = 1;
                    }
                    break;
                default:
                    {
                        CGlobals.g_intExtKurzAdap_200 = 0x00;
                    }
                    break;
            }


            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                val = (val) | CGlobals.g_intExtKurzAdap_200;// immer wieder negativ wenn man bit arithmetisch addiert
            }

            // After the two reads the cursor is on item 2.
            iter.AddString(sonder_extkurzadr, 2, 0);

            iter.InitIterator();
            iter.AddString(val, 2, 0);

            return true;
        }
        /// <summary>
        /// Tarifumschaltung WMZ
        /// code manages 
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                          IApplicationInfo a_applicationInfo,
                                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            // Normalises the tariff value in item 0: 0x81 and 0x82 become 0x80, 0x01 and 0x02
            // become 0x00. Any other value stays in the item, and the global always ends up
            // holding whatever value remains.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            CGlobals.g_intTarifUmSchaltung_200 = iter.ExtractInt();


            if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 ||
                CGlobals.g_intTarifUmSchaltung_200 == 0x82
               )
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                iter.MoveIterator(-1);
                iter.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else
                if (
                    CGlobals.g_intTarifUmSchaltung_200 == 0x01 ||
                    CGlobals.g_intTarifUmSchaltung_200 == 0x02
                   )
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                iter.MoveIterator(-1);
                iter.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        /// <summary>
        /// Ferien erweiterter Adressbereich
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            // Only steps over the first item; nothing is written, so the items stay as passed in.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            iter.ExtractString();


            return true;
        }



        /// <summary>
        /// Sonderfunktionen 2
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Stores item 0 as the global flag word and writes its bit 0 into item 1: 0x05 gives
            // 1, 0x04 gives 0.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            CGlobals.g_intSonderFlags2_200 = iter.ExtractInt();

            iter.AddString(CGlobals.g_intSonderFlags2_200 & 0x01, 2, 0);

            return true;
        }
        /// <summary>
        /// Legionellenfunktion Start- und Stoppzeit
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Stores start and stop time globally. The iterator lock is set true when the times
            // differ and false when they are equal, for example 6 and 6.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            CGlobals.g_intStartZeit_200 = iter.ExtractInt();
            CGlobals.g_intStopZeit_200 = iter.ExtractInt();

            iter.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return true;
        }
        /// <summary>
        /// GRENZWERT HS und/oder HZ zur Laststeuerung
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // A nonzero first item sends the value to the flow limit, zero to the power limit. The
            // cast truncates toward zero, so 12.9 becomes 12.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();
            int val__ = iter.ExtractInt();

            double val_ = iter.ExtractFloat();
            if (val__ != 0)
            {
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)val_;
            }
            else
            {
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)val_;
            }
            return true;
        }

        /// <summary>
        /// PostReadSchleichMengBegrr_200 
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Read-side counterpart of PostEditSchleichMengBegr, with the version taken from item
            // 0 as read. From version 200 a nonzero value returns at once, and a zero value is
            // replaced by the current bit sonderfn1. The copies follow item 6 as before. Item 5 is
            // written back unchanged after the status word in item 4.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            float data_ver = (float)iter.ExtractFloat();

            int val__ = iter.ExtractInt();
            if (val__ != 0 && data_ver >= 200F) return true;

            iter.MoveIterator(1);
            int sonderfn1 = iter.ExtractInt();
            int sonder_st_abs1 = iter.ExtractInt();
            int sonder_st_abs2 = iter.ExtractInt();
            int anzahl = iter.ExtractInt();

            if (data_ver >= 200F)
            {
                val__ = ((sonder_st_abs1 & (0x01 << sonderfn1)) != 0) ? 1 : 0;
            }
            if (anzahl != 0) string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), val__);

            for (int l = 0; l < anzahl; l++)
            {
                iter.AddString(val__, 2, 0);
            }

            if (val__ == 0)// disable
            {
                sonder_st_abs1 = (sonder_st_abs1 & ~(0x01 << sonderfn1));
            }
            else// enable
            {
                sonder_st_abs1 = (sonder_st_abs1 | (0x01 << sonderfn1));
            }

            iter.InitIterator();
            iter.MoveIterator(2);
            iter.AddString(((sonder_st_abs1 & (0x01 << sonderfn1)) != 0) ? 1 : 0, 2, 0);
            iter.MoveIterator(1);
            iter.AddString(sonder_st_abs1, 2, 0);
            iter.AddString(sonder_st_abs2, 2, 0);

            string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", sonder_st_abs1, val__);

            return true;
        }
        /// <summary>
        /// WMZ1 PostEditWMZ1ReadingMode 
        /// Betriebsart Ausgang K7, 2 Hysterese
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Masks the reading mode that follows the enable value to its low four bits, so 0x13
            // becomes 3, and writes it back in place. The lock is set unless the enable value is
            // 2, the mode is 1 and CO6 block F10 is on. Any exception is shown in a message box
            // and returns false.
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");

                CDataManager iter = new CDataManager(a_data);
                CObject5573_1_210 sys = new CObject5573_1_210();
                sys.ExtractCommonData(ref iter);
                sys.setup_co_daten();
                sys.UpdateCommonData(ref iter);

                int isWMZEnabled = iter.ExtractInt();
                int readingMode = iter.ExtractInt();

                readingMode &= 0xF;

                iter.MoveIterator(-1);
                iter.AddString(readingMode, 0, 16388);

                iter.EnableLock((isWMZEnabled != 2) || (readingMode != 1) || !sys.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception ax)
            {
                MessageBox.Show("PostEditWMZ1ReadingMode_190: " + ax.Message);
                    return false;
            }

            return true;
        }
        /// <summary>
        /// WMZ1 PostEditWMZ1TarUmSchaltung 
        /// Tarifumschaltung WMZ
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                // Item 0 is a flag, item 1 a start value and item 2 the tariff value. With the
                // flag set, item 2 becomes the OR of the low bytes of start and tariff, so 0x01
                // and 0x80 give 0x81. Otherwise the same 0x81/0x82 to 0x80 and 0x01/0x02 to 0x00
                // mapping as PostWriteWMZ1TarUmSchaltung_200 applies.
                CDataManager iter = new CDataManager(a_data);
                iter.InitIterator();
                Boolean f = (iter.ExtractInt() != 0);

                int startData = iter.ExtractInt();
                int tarifUmSchaltung = iter.ExtractInt();

                CGlobals.g_intTarifUmSchaltung_200 = tarifUmSchaltung; ;
                if (f == true)
                {
                    tarifUmSchaltung = (byte)startData | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    iter.MoveIterator(-1);
                    iter.AddString(tarifUmSchaltung, 2, 0);
                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 ||
                         CGlobals.g_intTarifUmSchaltung_200 == 0x82
                        )
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                    iter.MoveIterator(-1);
                    iter.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                else if ((CGlobals.g_intTarifUmSchaltung_200 == 0x01) || (CGlobals.g_intTarifUmSchaltung_200 == 0x02))
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                    iter.MoveIterator(-1);
                    iter.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
            }
            catch (Exception ax)
            {
                MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + ax.Message);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// WMZ1 PostEditFlowRate 
        /// WMZ
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Copies the eight flow-rate values back into their source blocks, reversing the copy
            // made in CheckBeforeDownload_190. It acts when online or when the download flag item
            // is 0; an offline download only traces the block flags.
            bool bCo5Hzg_on = false;
            bool bCo5Htg_on = false;
            bool bCo5Ras_on = false;
            bool bCo6Htg_on = false;
            bool bCo6Ras_on = false;
            bool bDownLoad = false;

            int iIndex;
            double[] vvpa_W = new double[8];
            CDataManager iter = new CDataManager(a_data);
            CObject5573_1_210 sys = new CObject5573_1_210();
            sys.m_iUserLevel = sys.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            sys.ExtractCommonData(ref iter);
            sys.setup_co_daten();

            bCo5Hzg_on = sys.GetInfo(CGlobals.CO5, 10);
            bCo5Htg_on = sys.GetInfo(CGlobals.CO5, 11);
            bCo5Ras_on = sys.GetInfo(CGlobals.CO5, 13);

            bCo6Htg_on = sys.GetInfo(CGlobals.CO6, 11);
            bCo6Ras_on = sys.GetInfo(CGlobals.CO6, 12);

            int nInputCtr = iter.ExtractInt();

            bool isOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;


            bDownLoad = iter.ExtractInt() != 0;


            // From cursor c after the download flag, the values at c+20 to c+27 are read, and the
            // cursor returns to c. Value 1 becomes the power limit and value 5 the flow limit,
            // both truncated to integers.
            if (isOnlineMode || !bDownLoad)
            {
                iter.MoveIterator(5 + 15);
                for (iIndex = 0; iIndex < 8; iIndex++)
                {
                    vvpa_W[iIndex] = (float)iter.ExtractFloat();
                    Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", iIndex, vvpa_W[iIndex]));
                }
                CGlobals.g_intLeistungGrenzWertHk_200 = (Int32)vvpa_W[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (Int32)vvpa_W[5];

                iter.MoveIterator(-(5 + 15) - 8);
                // vvpa_W[0..3] go to c..c+3 for CO5 FB10, and vvpa_W[4..7] to c+4..c+7 for CO5
                // FB11. With FB11, vvpa_W[0..3] also go to c+8..c+11 when FB13 is on. Without CO5
                // FB11, vvpa_W[4..7] go to c+12..c+15 for CO6 FB11. Each block returns the cursor
                // to c.
                if (bCo5Hzg_on)
                {
                    for (iIndex = 0; iIndex < 4; iIndex++) { iter.AddString(vvpa_W[iIndex], 2, 0); }
                    iter.MoveIterator(-4);
                }

                if (bCo5Htg_on)
                {
                    iter.MoveIterator(4);
                    for (iIndex = 0; iIndex < 4; iIndex++) { iter.AddString(vvpa_W[iIndex + 4], 2, 0); }
                    iter.MoveIterator(-8);

                    if (bCo5Ras_on == true)
                    {
                        iter.MoveIterator(8);
                        for (iIndex = 0; iIndex < 4; iIndex++) { iter.AddString(vvpa_W[iIndex], 2, 0); }
                        iter.MoveIterator(-12);
                    }
                }
                else if (bCo6Htg_on)
                {
                    iter.MoveIterator(12);
                    for (iIndex = 0; iIndex < 4; iIndex++) { iter.AddString(vvpa_W[iIndex + 4], 2, 0); }
                    iter.MoveIterator(-16);
                }
            }
            else
            {// nur beim downgrade
                string strLog = "PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n";
                Trace.WriteLine(string.Format(strLog, bCo5Hzg_on, bCo5Htg_on, bCo6Htg_on, bCo6Ras_on, bDownLoad));
            }
            return true;
        }
        /// <summary>
        /// 
        /// WMZ1 PostEditWMZ1ModelCode 
        /// Typ
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Checks the enable value read after the common data. Outside 2 to 5 it is replaced by
            // the following item's value, which is also written into item 142 counted from the
            // list start. The lock then depends on the enable value being 2, item 145 being 1 and
            // CO6 block F10 being on. Exceptions are shown and return false.
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");

                CDataManager iter = new CDataManager(a_data);
                CObject5573_1_210 sys = new CObject5573_1_210();
                sys.ExtractCommonData(ref iter);
                sys.setup_co_daten();
                sys.UpdateCommonData(ref iter);

                int isWMZEnabled = iter.ExtractInt();
                int readingMode = iter.ExtractInt();

                if ((isWMZEnabled < 2) || (isWMZEnabled > 5))
                {
                    iter.InitIterator();

                    // Positions are absolute: rewinding and moving 142 targets item 142, and 143
                    // plus 2 reads item 145.
                    iter.MoveIterator(142);
                    iter.AddString(readingMode, 2, 1);// disabled
                    isWMZEnabled = readingMode;
                }
                iter.InitIterator();
                iter.MoveIterator(143);// moves to the 2nd 
                iter.MoveIterator(2);// moves to the Ausgang K7

                int readingMode_ = iter.ExtractInt();

                iter.EnableLock((isWMZEnabled != 2) || (readingMode_ != 1) || !sys.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception ax)
            {
                MessageBox.Show("PostEditWMZ1ModelCode_190: " + ax.Message);
                    return false;
            }

            return true;
        }


        /// <summary>
        /// WMZ1 PostEditM2Param
        ///  Heizkreis mit Mischer M2
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Moves nine mixer values between the first block and one of two later blocks,
            // depending on the download flag after the common data. On download, the block at
            // offset 18 (WWmitMischer true) or 9 is copied onto the first, as in
            // CheckBeforeDownload_190. Otherwise the first block is copied to that later position.
            bool bCo4Active = true;
            int iIndx;
            float[] vpa_w = new float[9];
            CDataManager iter = new CDataManager(a_data);
            CObject5573_1_210 sys = new CObject5573_1_210();
            sys.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            sys.ExtractCommonData(ref iter);
            sys.setup_co_daten();

            int nA1CurrVal = sys.GetInfo(CGlobals.CO9, CGlobals.F08) ? 1 : 0;// F08 Mischer M2 im 2. Standort -->  A1 "Mischer M2"
            bCo4Active = sys.WWmitMischer();

            bool isOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            bool bDownLoad = iter.ExtractInt() != 0;

            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());

            int iOffSet = 0;
            if (bDownLoad)
            {
                if (bCo4Active) { iter.MoveIterator(18); iOffSet = 18; }
                else { iter.MoveIterator(9); iOffSet = 9; }

                for (iIndx = 0; iIndx < 9; iIndx++)
                {
                    vpa_w[iIndx] = (float)iter.ExtractFloat();
                }
                iter.MoveIterator(-iOffSet - 9);
                for (iIndx = 0; iIndx < 9; iIndx++)
                {
                    iter.AddString(vpa_w[iIndx], 2, 0);
                }
            }
            else
            {
                // Without download, reading nine values leaves the cursor at the second block; the
                // move of nine sends the copy to the third block instead.
                for (iIndx = 0; iIndx < 9; iIndx++)
                {
                    vpa_w[iIndx] = (float)iter.ExtractFloat();
                }
                if (bCo4Active) iter.MoveIterator(9);
                else iter.MoveIterator(0);

                for (iIndx = 0; iIndx < 9; iIndx++)
                {
                    iter.AddString(vpa_w[iIndx], 2, 0);
                }
            }
            return true;
        }

        /// <summary>
        /// WMZ1 PostEditAnaBin 
        /// Analogausgang
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Accepts the edit without touching any item.
            return true;
        }

        /// <summary>
        /// Vorrangregelkreis 
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Keys are bit masks: 1 RK1, 2 RK2, 4 RK3, 8 TWW, and each text names the combination,
            // so 5 maps to "RK1 + RK3".
            Dictionary<string, string> entriesDictionary = new Dictionary<string, string>
            {
                { "1", "RK1" },
                { "2", "RK2" },
                { "3", "RK1 + RK2" },
                { "4", "RK3" },
                { "5", "RK1 + RK3" },
                { "6", "RK2 + RK3" },
                { "7", "RK1 + RK2 + RK3" },
                { "8", "TWW" },
                { "9", "RK1 + TWW" },
                { "10", "RK2 + TWW" },
                { "11", "RK1 + RK2 + TWW" },
                { "12", "RK3 + TWW" },
                { "13", "RK1 + RK3 + TWW" },
                { "14", "RK2 + RK3 + TWW" },
                { "15", "RK1 + RK2 + RK3 + TWW" }
            };

            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();
            string oldDBValue = iter.ExtractString();

            int iEnabled = 0;

            Reglerabbild aktReglerabbild = new Reglerabbild(1);

            // The image is built from the items so RENVOTIXRangeVorrangRegelkreisBestimmen can
            // fill iEnabled, which the loop below treats as a mask in the dictionary's bit layout.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            // Abfragen welche Regelkreise aktiv sind
            RENVOTIX_210.RENVOTIXRangeVorrangRegelkreisBestimmen(ref aktReglerabbild, ref iEnabled);

            // ComboboxEditDlg mit aktiven Regelkreisen laden
            CComboEditDlg ce = new CComboEditDlg();
            // Adds every non-empty subset of iEnabled: i must share a bit with it and have none
            // outside it, so iEnabled = 5 offers 1, 4 and 5. An iEnabled of 0 offers nothing, and
            // masks above 15 would ask for keys the dictionary lacks. Here m_dataMap maps the text
            // to the number.
            for (int i = 0; i <= iEnabled; i++) // Alle Kombinationen von eingeschalteten Regelkreisen
            {
                if (((i & iEnabled) > 0) && ((i  & ~iEnabled) == 0))
                    ce.m_dataMap.Add(entriesDictionary[i.ToString()], i.ToString());
            }

            // boxen fuellen:
            ce.m_strChoice = string.Format("{0}", oldDBValue);
            ce.m_strText = string.Format("{0}", a_data[0].name);

            // A cancelled dialog leaves oldDBValue as read, and that value is written back.
            if (ce.ShowDialog() == true)
            {
                oldDBValue = string.Format("{0}", ce.m_strChoice);
            }

            // Hier sehen wir, den wichtigen Punkt, an dem die Aenderung in die Zieldaten geschrieben werden soll
            iter.MoveIterator(-1);
            iter.AddString(oldDBValue, 2, 0);

            return true;

        }
        /// <summary>
        /// TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Converts a raw value by scanning (first, second) pairs that start at item 2, after
            // the value and the data-table item. i = count - 2 gives (count - 2) / 2 pairs, so
            // count 8 searches 2–3, 4–5 and 6–7. A match returns the first element and no match
            // returns "Rk1". An exception is shown, leaving Value at its default.
            CDataManager iter = new CDataManager(a_data);
            TConvertInResult tcr = default(TConvertInResult);
            tcr.iconIndex = a_data[1].iconIndex;
            try
            {
                iter.InitIterator();
                string value = iter.ExtractString();
                string datatable = iter.ExtractString();
                string info;
                info = value + ", " + datatable + ", ";
                Int32 i = iter.GetCount();
                info += (i.ToString() + ", ");

                i = i - 2;
                String idx = String.Empty, choice = String.Empty;
                Boolean f = false;
                for (; i >= 2; i -= 2)
                {
                    idx = iter.ExtractString();
                    choice = iter.ExtractString();
                    info += ("(" + idx + ", " + choice + "), ");

                    if (String.Compare(choice, value) == 0)
                    {
                        f = true;
                        break;
                    }
                }
                if (f)
                {
                    tcr.Value = idx;
                }
                else
                {
                    tcr.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return tcr;
        }
        /// <summary>
        /// string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Finds the pair whose first element equals the value and returns its second;
            // unmatched values pass unchanged. Pairs start at item 1. The countdown needs an odd
            // item count, one value plus whole pairs, so 7 items search three pairs.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            string value = iter.ExtractString();

            Int32 i = iter.GetCount();
            i = i - 1;
            String idx = String.Empty, choice = String.Empty;
            Boolean f = false;
            for (; i != 0; i -= 2)
            {
                idx = iter.ExtractString();
                choice = iter.ExtractString();
                if (String.Compare(idx, value) == 0)
                {
                    f = true;
                    break;
                }
            }
            if (f)
            {
                value = choice;
            }
            return value;
        }
        /// <summary>
        /// PostEditVorrang 
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Copies the integer in item 0 unchanged into item 1.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();
            
            int nEEAdrValue = iter.ExtractInt();

            iter.AddString(nEEAdrValue, 2, 0);

            return true;
        }




        /// <summary>
        /// Callback bei WRITE Parameter Verriegelungsrelevant
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data
                                                        , IApplicationInfo a_applicationInfo
                                                        , IList<IDelayedOperation> a_delayedOperation
            )
        {
            // Handles a write to a function-block parameter. The changed parameter is taken off
            // the front of a_data and located again in the rest of the list, which gives its
            // block. RENVOTIX_210.QCAFBAendern then reworks the image for that block before it is
            // imported.
            int iFB = 0;                // > 0 FB nicht konfiguriert
            int nAnzahlFBVorher = 0;   // korrekter FB Index für Verdrahtungstabelle
            int iOffset = 0;            // Offset für den Start der Konfiguration im Datensatz
            int i = 0;

            ITreeItem p = a_data[0];    // geänderter Parameter
            a_data.RemoveAt(0);         // aus Liste der Hintergrundobjeke entfernen
                                        // Anlage
                                        // FB
            IBaseParameter parameter = (IBaseParameter)p;

            // The list must contain a STARTREGLERABBILD item. After the loop, i is the index just
            // past it.
            while (a_data[i++].name != "STARTREGLERABBILD")
            {
            }
            int j;
            // Finds the first item after the marker with the same id, skipping directory tables.
            // Items that are not IBaseParameter fail the cast and are passed over.
            for (j = i; j < a_data.Count; j++)
            {
                if (!a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (parameter.id == ((IBaseParameter)a_data[j]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception eX)
                    {
                    }
                }
            }

            // No match means the parameter is not in the image part of the list, and nothing is
            // changed.
            if (j == a_data.Count)
            {
                return true;
            }
            
            // Walks back from the match to the nearest directory table, counting FBPARAMETERANFANG
            // markers. The item after that table holds the block number as its name. With the
            // table at 40, "3" at 41, markers at 45 and 60 and the match at 70, nAnzahlFBVorher =
            // 2 and iFB = 3.
            do
            {
                j--;
                if (a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;

                if (a_data[j].name == "FBPARAMETERANFANG")
                {
                    nAnzahlFBVorher++;
                }
            }
            while (true);
            iFB = Convert.ToInt32(a_data[j + 1].name);

            // Hier sehen wir, den wichtigen Punkt, an dem die Aenderung in die Zieldaten geschrieben werden soll
            Reglerabbild aktReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.QCAFBAendern(ref aktReglerabbild, iFB, nAnzahlFBVorher);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

            // RENVOTIX_210 has just updated the image, so the next one-shot Verriegelungen pass is
            // skipped.
            m_bVerriegelungenBerechnen = false;
            
            return true;
        }


        /// <summary>
        /// Callback bei WRITE Parameter Anlage
        /// Handling für Anlagenänderung
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data
                                                        , IApplicationInfo a_applicationInfo
                                                        , IList<IDelayedOperation> a_delayedOperation
            )
        {
            // Handles a write to the Anlage parameter. The image starts from Kaltstart content,
            // the current items are written into it, and RENVOTIXAnlageAendern applies the change
            // before the result goes back into the items. Unlike the FB handlers, a_data is not
            // altered here.
            Reglerabbild aktReglerabbild = new Reglerabbild(1);

            RENVOTIX_210.RENVOTIXReglerKaltstart(ref aktReglerabbild);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXAnlageAendern(ref aktReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            
            m_bVerriegelungenBerechnen = false;

            return true;

        }

        /// <summary>
        /// Callback bei WRITE Parameter FB_Parameter
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data
                                                        , IApplicationInfo a_applicationInfo
                                                        , IList<IDelayedOperation> a_delayedOperation
            )
        {
            // Handles a write to a parameter inside a function block. The changed parameter moves
            // from the front to the end of a_data, so the forward search by id stops at the latest
            // on that appended item. A parameter whose only tree node lies in the hidden version
            // directory is ignored.
            int iFB = 0;                // > 0 FB nicht konfiguriert
            int nAnzahlFBVorher = 0;   // korrekter FB Index für Verdrahtungstabelle
            int iOffset = 0;            // Offset für den Start der Konfiguration im Datensatz
            int i = 0;
            int nIndexNeu = 0;          // Posittion des Parameters im FB

            ITreeItem p = a_data[0];    // geänderter Parameter
            a_data.RemoveAt(0);         // aus Liste der Hintergrundobjeke entfernen
                                        // Anliage
                                        // FB
            a_data.Add(p);

            IBaseParameter parameter = (IBaseParameter)p;
            IList<IBaseTreeNode> foundNodeList = a_data[0].database.currentTreeTable.getParameterTreeNodes(parameter);
            if ((foundNodeList.Count == 1) && ((foundNodeList[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO.")))
            {
                return true;
            }

            while (a_data[i++].name != "STARTREGLERABBILD")
            {
            }

            int j;
            for (j = i; j < a_data.Count; j++)
            {
                if (!a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (parameter.id == ((IBaseParameter)a_data[j]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception eX)
                    {
                    }
                }
            }

            nIndexNeu = 0;
            // nIndexNeu is the parameter's zero-based position after its block's FBPARAMETERANFANG
            // marker: a marker at 50 and a match at 53 give 2. A marker must precede the match.
            // Above 20 the callback returns without changes.
            while (a_data[j - nIndexNeu - 1].name != "FBPARAMETERANFANG")
            {
                nIndexNeu++;
            }

            if (nIndexNeu > 20)
            {
                // sind keine Konfiguratiosparameter
                return true;
            }

            // i sind alle Parameter von der Anlage bis hierhin und von dieser Stelle dann plus den FB im Parameter 
            j = j - nIndexNeu - 2;
            // j now sits one item before the block's own marker, so the backward walk counts only
            // the markers of earlier blocks. With a marker at 50 and a match at 53, the walk
            // starts at 48.
            do
            {
                j--;
                if (a_data[j].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                if (a_data[j].name == "FBPARAMETERANFANG")
                {
                    nAnzahlFBVorher++;
                }
            }
            while (true);
            // The item after the directory table names the block number, which must parse as an
            // integer.
            iFB = Convert.ToInt32(a_data[j + 1].name);

            // Hier sehen wir, den wichtigen Punkt, an dem die Aenderung in die Zieldaten geschrieben werden soll
            Reglerabbild aktReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            // The changed value is copied explicitly after generation, so the image holds it
            // before QCAFBParameterAendern runs with the block, the earlier-block count and the
            // position.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(p, aktReglerabbild, m_dbSPPTabelle);

            RENVOTIX_210.QCAFBParameterAendern(ref aktReglerabbild, iFB, nAnzahlFBVorher, nIndexNeu);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Callback bei WRITE Parameter PA_Parameter
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data
                                                        , IApplicationInfo a_applicationInfo
                                                        , IList<IDelayedOperation> a_delayedOperation
            )
        {
            // Handles a write to a PA parameter. The new value is copied into an image built from
            // the remaining items, then RENVOTIXGetVerriegelungen runs and the result is imported.
            // Finally every enabled parameter with a limit flag is clamped to its range.
            ITreeItem p = a_data[0];    // geänderter Parameter
            string strTest = a_data[0].Value;
            a_data.RemoveAt(0);         // aus Liste der Hintergrundobjeke entfernen
                                        // Anliage
                                        // FB

            Reglerabbild aktReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);

            // The value captured on entry is set again before it is copied into the image.
            p.Value = strTest;

            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(p, aktReglerabbild, m_dbSPPTabelle);
            
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            // eventuell abgehackte Werte prüfen
            foreach (var item in a_data.Where(c => c is IBaseParameter
                                                   && ((c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                                   && ((c.parameterFlags & TParameterFlags.FlagDisabled) == 0)))
            {
                // Values the import pushed outside their range are clamped, so a maximum of 90
                // turns 95 into 90, and the change is traced.
                bool setZero = false;
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    setZero = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    setZero = true;
                }
                if (setZero)
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
            }

            return true;
        }

        /// <summary>
        /// GetDefaultValue
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Answers a default-value request for item 0. The first call builds a cache for all
            // ids in this list, starting from the defaults DefaultWerteAuslesen takes from a
            // Kaltstart image. Ids still missing get their m_dFixDefaults entry, or else the
            // item's current value. Later calls only read the cache, even with a different list.
            int iIdAngefragt = (a_data[0] as IBaseParameter).id;
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());
                }

                Reglerabbild kaltstart = new Reglerabbild(1);
                RENVOTIX_210.RENVOTIXReglerKaltstart(ref kaltstart);

                RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, kaltstart, m_dbSPPTabelle, m_dDefaults);
                // Starts at 1 because item 0 is the requested parameter. An id already filled from
                // the Kaltstart image keeps that value even if m_dFixDefaults lists it, and null
                // values are skipped.
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int iId = (a_data[i] as IBaseParameter).id;
                        string strDefault = a_data[i].Value;
                        if (m_dFixDefaults.ContainsKey(iId))
                        {
                            strDefault = m_dFixDefaults[iId];
                        }
                        if (strDefault != null && !m_dDefaults.ContainsKey(iId))
                        {
                            m_dDefaults.Add(iId, strDefault);
                        }
                    }
                }
            }
            // Missing ids and empty strings both answer "0".
            if (m_dDefaults.ContainsKey(iIdAngefragt))
            {
                string strDefaultValue = m_dDefaults[iIdAngefragt];
                if (strDefaultValue != "")
                {
                    return strDefaultValue;
                }
                else
                {
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }
        /// <summary>
        /// Ausleseroutinen faken
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Wird beim Starten der Online-Anbindung gerufen
            // => ReglerAbbild für Offline und Online erstellen + Verriegelungen berechnen
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode)
            {
                // Online, and at most once per 60 seconds, a few parameters are read from the
                // device first; the first call always reads because the timestamp starts at
                // DateTime.MinValue. The exchange-file image is then checked for a version
                // difference, and the items are regenerated and imported.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter adapter = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
                    IClientDeviceCommunication deviceCommunication = adapter.getClientDeviceCommunication();
                    
                    List<CReadWriteParameter> lisReadParameter = new List<CReadWriteParameter>();
                    List<ITreeItem> lisDoppeltesEintraege = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dIddOnlineParameter = new Dictionary<string, ITreeItem>();

                    // Items sharing a communication item are read once, and later ones are kept in
                    // lisDoppeltesEintraege. The loop stops after the third read request, so only
                    // the first three distinct items are read. Only duplicates seen before that
                    // point are updated.
                    foreach (var item in a_data)
                    {
                        if (item is IBaseParameter)
                        {
                            if (item.communicationItem != null)
                            {
                                ITreeItem ti;
                                if (!dIddOnlineParameter.TryGetValue(item.communicationItem, out ti))
                                {
                                    dIddOnlineParameter.Add(item.communicationItem, item);
                                }
                                else
                                {
                                    // doppelte Eintraege merken, sie erhalten spaeter den gelesenen Wert
                                    lisDoppeltesEintraege.Add(item);
                                    continue;
                                }

                                CReadWriteParameter lRead = new CReadWriteParameter { id = item.communicationItem, data = "0" };
                                try
                                {
                                    lisReadParameter.Add(lRead);
                                }
                                catch (Exception ex)
                                {
                                }

                                if (lisReadParameter.Count > 2)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    try
                    {
                        bool bGestartet = false;
                        // The group read runs asynchronously. Its state is polled every 100 ms
                        // until it reaches 100, and bGestartet becomes true after the first poll.
                        deviceCommunication.readGroupAsync("PreReadOnlineGroup", lisReadParameter);

                        byte state = 0;
                        RWParameterErrorEnum error = RWParameterErrorEnum.OK;
                        while (state < 100)
                        {
                            deviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out error, out state);
                            System.Threading.Thread.Sleep(100);

                            Trace.WriteLine("PreReadOnlineGroup " + state.ToString());

                            bGestartet = true;
                        }
                        if (bGestartet)
                        {
                            deviceCommunication.clearGroup("PreReadOnlineGroup");

                            // Each read value goes into the first item with that communication
                            // item and is copied to its duplicates, which then refresh their
                            // processed value.
                            foreach (var item in lisReadParameter)
                            {
                                ITreeItem readItem;
                                if (dIddOnlineParameter.TryGetValue(item.id, out readItem))
                                {
                                    readItem.Value = item.data;

                                    foreach (var processedItem in lisDoppeltesEintraege.Where(i => i.communicationItem == readItem.communicationItem))
                                    {
                                        processedItem.Value = readItem.Value;
                                        (processedItem as IBaseParameter).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        ((IDisposable)adapter).Dispose();
                    }
                    // The timestamp is updated even when the read failed, so the next attempt
                    // waits another 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            // Independent of the online read, the exchange-file image is checked for a version
            // difference in the same way as in UpdateAfterUpload_200.
            Reglerabbild aktReglerabbild = new Reglerabbild(1);
            SpeicherabbildRegler RegelX = DatenabbildVonDateiAuslesen();
            aktReglerabbild.aDatentraegerabbild = RegelX.anSpeicherabbild;
            if (RegelX.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                Reglerabbild reglerTyp = new Reglerabbild(1);
                reglerTyp.aDatentraegerabbild = aktReglerabbild.aDatentraegerabbild;
                RENVOTIX_210.RENVOTIXVersionskonvertierung(ref reglerTyp);

                if (!AbbilderVergleichen(aktReglerabbild.aDatentraegerabbild, reglerTyp.aDatentraegerabbild))
                {
                    // The user is asked at most once per process, and later calls reuse
                    // m_bConversionOnline. Within the same decade no question is asked and the
                    // flag keeps its value. That value is true unless a refusal or a failed read
                    // cleared it, so the conversion is then applied.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem titem = a_data[0].database.currentParameterTable.parameters[2];
                        string strMessageTitle = CMain.GetVersionString(int.Parse(titem.defaultValue));

                        string strText = "";
                        string strMainText = "";
                        string strAccept = "";
                        string strDecline = "";

                        CWPFLanguageResourceManager lr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strMainText = lr.getString("strVersionConversionCompatible");
                        strText = lr.getString("strVersionConversionCompatibleDesc");
                        strAccept = lr.getString("strVersionConvertButton");
                        strDecline = lr.getString("strCancelButton");

                        string strDeviceVersion = CMain.GetVersionString((System.BitConverter.ToUInt16(aktReglerabbild.aDatentraegerabbild, 1578)));

                        if (!CMain.SameDecade(System.BitConverter.ToUInt16(aktReglerabbild.aDatentraegerabbild, 1578), int.Parse(titem.defaultValue)))
                        {
                            if (CMessageBox.Show(strMainText, strText.Replace("$DEVICEVERSION$", strDeviceVersion).Replace("$MODULVERSION$", strMessageTitle), a_applicationInfo.applicationTitle, new string[] { strAccept, strDecline }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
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
                    if (m_bConversionOnline)
                    {
                        aktReglerabbild.aDatentraegerabbild = reglerTyp.aDatentraegerabbild;
                        RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // A failed read leaves an empty image and turns conversion off for later calls.
                aktReglerabbild = new Reglerabbild(1);
                CWPFLanguageResourceManager lr = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string message = "";
                String strOK = lr.getString("strVersionConvertButton");
                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref message);
                CMessageBox.Show(message, strOK, MessageBoxButtons.OK);

                m_bConversionOnline = false;
            }
            // In every case the image is finally rebuilt from the items and imported again after
            // RENVOTIXGetVerriegelungen, so values imported by a conversion above flow through the
            // items into this pass.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktReglerabbild, m_dbSPPTabelle);
            RENVOTIX_210.RENVOTIXGetVerriegelungen(ref aktReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktReglerabbild, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }


        /// <summary>
        /// Online, a duplicated entry that is not disabled is reset to its default value before
        /// editing; offline nothing happens.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // der Parameter ist ein doppelter Eintrag und wird nicht ausgelesen.
            // before Editieren wird der Korrekturcode gestartet, der nix weiter macht als den Wert aus der 
            // Datenbank zu übernehmen. Dann stimmt auch der Anlagengrafikstatus (in den ICfgParam Funktionen)

            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode &&
                 ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0))
            {
                a_data[0].Value = a_data[0].defaultValue;
            }

            return true;
        }

        /// <summary>
        /// Shows the logic-value dialog, treating items with an id above 2360 as coils. Online the
        /// callback returns before showing anything or writing. Otherwise the pairs start at item
        /// 5. A value matching no second element and lying between 1 and 9999 is shifted by 40000
        /// for non-coil items, so 123 becomes 40123.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIstCOIL = (a_data[0] as IBaseParameter).id > 2360; // <2360 ist Logik

            CDataManager iter = new CDataManager(a_data);
            CLogParamDlg ce = new CLogParamDlg();
            ce.m_bCoil = bIstCOIL;

            iter.InitIterator();

            string val = iter.ExtractString();
            iter.ExtractString();
            iter.ExtractInt();
            bool isOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            iter.ExtractInt();
            string text = iter.ExtractString();
            if (isOnlineMode) return true;

            // count - 5 must be even for the countdown to reach zero. A repeated first element
            // replaces the earlier pair, so the last pair wins.
            Int32 i = iter.GetCount();
            i -= (5);
            String idx, choice;
            Boolean f = false;
            for (; i != 0; i -= 2)
            {
                idx = iter.ExtractString();
                choice = iter.ExtractString();
                try
                {
                    if (ce.m_dataMap.ContainsKey(idx))
                    {
                        ce.m_dataMap.Remove(idx);
                    }
                    ce.m_dataMap.Add(idx, choice);

                    if (String.Compare(choice, val) == 0) f = true;
                }
                catch (ArgumentException)
                {
                }
            }
            if (!f)
            {
                // A value that is neither matched nor numeric makes Convert.ToInt32 throw; nothing
                // here catches it.
                Int32 iValue = Convert.ToInt32(val);
                if ((iValue > 0) && (iValue < 10000) && !bIstCOIL)//Logikparameter werden mit LOGECO gestartet
                {
                    iValue = iValue + 40000;
                    val = string.Format("{0}", iValue);
                }
            }
            ce.m_strChoice = string.Format("{0}", val);
            ce.m_strText = string.Format("{0}", text);
            if (ce.ShowDialog() == true)
            {
                val = string.Format("{0}", ce.m_strChoice);
            }

            // The chosen or unchanged value is always written into item 0.
            iter.InitIterator();

            iter.AddString(val, 2, 0);

            return true;
        }

        /// <summary>
        /// Converts a raw logic value. Item 1's id decides coil or logic, and its icon index is
        /// returned. (count - 2) / 2 pairs are searched after the value, and a match returns the
        /// first element. Otherwise the value is normalised through Convert.ToInt32, so "007"
        /// becomes "7", and non-coil values from 1 to 9999 are shifted by 40000.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bIstCOIL = (a_data[1] as IBaseParameter).id > 2360;// <2360 ist Logik

            CDataManager iter = new CDataManager(a_data);
            TConvertInResult tcr = default(TConvertInResult);
            tcr.iconIndex = a_data[1].iconIndex;
            try
            {
                iter.InitIterator();
                string value = iter.ExtractString();
                iter.GetItem();
                string info;
                info = value + ", ";
                Int32 i = iter.GetCount();
                info += (i.ToString() + ", ");

                i = i - 2;
                String idx = String.Empty, choice = String.Empty;
                Boolean f = false;
                for (; i >= 2; i -= 2)
                {
                    idx = iter.ExtractString();
                    choice = iter.ExtractString();
                    info += ("(" + idx + ", " + choice + "), ");

                    if (String.Compare(choice, value) == 0)
                    {
                        f = true;
                        break;
                    }
                }
                if (f)
                {
                    tcr.Value = idx;
                }
                else
                {
                    Int32 iValue = Convert.ToInt32(value);
                    if ((iValue > 0) && (iValue < 10000) && !bIstCOIL)//Logikparameter werden mit LOGECO gestartet
                    {
                        iValue += 40000;
                        tcr.Value = string.Format("{0}", iValue);
                    }
                    else
                    {
                        tcr.Value = string.Format("{0}", iValue);
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception the message is shown and Value stays at its default.
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return tcr;
        }
        /// <summary>
        /// string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Same reverse lookup as ConvertVorrangToRaw: an odd item count is expected, and the
            // second element of the pair whose first equals the value is returned.
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            string value = iter.ExtractString();

            Int32 i = iter.GetCount();
            i = i - 1;
            String idx = String.Empty, choice = String.Empty;
            Boolean f = false;
            for (; i != 0; i -= 2)
            {
                idx = iter.ExtractString();
                choice = iter.ExtractString();
                if (String.Compare(idx, value) == 0)
                {
                    f = true;
                    break;
                }
            }
            if (f)
            {
                value = choice;
            }
            return value;
        }
        /// <summary>
        /// PostEditLogValue_200 
        /// Loop (Log98.. Log105):
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Sorts the ten logic values in ascending order and writes them back over the same
            // items. The eleventh item then receives all ten as one 40-digit hex string with each
            // value's bytes swapped, so 0x1234 gives "3412". PostEditLogArray_200 reads this
            // layout back.
            CDataManager iter = new CDataManager(a_data);
            int i;
            ushort[] Logik = new ushort[10];

            iter.InitIterator();
            for (i = 0; i < Logik.Length; i++)
            {
                // The casts keep only the low 16 bits of each value.
                Logik[i] = (ushort)iter.ExtractInt();
            }

            // After sorting, zero entries come first.
            Array.Sort<ushort>(Logik);

            iter.MoveIterator(-10);

            string valstr = string.Empty;
            string valstrLog = string.Empty;
            for (i = 0; i < Logik.Length; i++)
            {
                int swapped = Logik[i];
                swapped = (swapped & 0xFF) << 8 | (swapped & 0xFF00) >> 8;

                iter.AddString((int)Logik[i], 2, 0);
                valstrLog = string.Format("{0:X4}", swapped);
                valstr += valstrLog;
            }
            Trace.WriteLine(string.Format("PostEditLogValue_200 : {0}>>: {1}", a_data[a_data.Count - 1].name, valstr));

            iter.AddString(valstr, 2, 0);//für den schmierigen Dialog

            return true;
        }

        /// <summary>
        /// PostEditLogArray_200 
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Turns a hex string of up to 20 bytes into 16-bit values, low byte first, and writes
            // them into the items after item 0. "34121000" gives 0x1234 and 0x0010, undoing the
            // swap in PostEditLogValue_200. A trailing odd byte is not written, and more than 40
            // digits overrun the buffer.
            Int32 i;
            Byte[] cLogInfo = new Byte[20];
            char[] cTemp = new char[3];		// temporäre Daten für Berechnungen

            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();
            string val__ = iter.ExtractString(); // Bitarray liegt als Hexstring vor

            Int32 nLength = cLogInfo.Length;
            Utility.FillArray1<Byte>(cLogInfo, 0xFF);

            Int32 nCountOfParameters = val__.Length / 2;


            for (i = 0; i < nCountOfParameters; i++)
            {
                string strTemp = val__.Substring(i * 2, 2);
                cLogInfo[i] = Convert.ToByte(strTemp, 16);
            }

            for (i = 0; i < (nCountOfParameters / 2); i++)
            {
                iter.AddString(Convert.ToUInt16(cLogInfo[i * 2] | cLogInfo[i * 2 + 1] << 8), 2, 0);
            }

            iter.InitIterator();
            // Item 0 gets the hex string back after the values are written.
            iter.AddString(val__, 0, 1);//für den schmierigen Dialog


            return true;
        }
        /// <summary>
        /// PostReadID 
        /// Anlagen-Codier-Nr. (OM)
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Checks that the device ID in item 0 is 5573. IDs below 200 are converted by reading
            // their hex digits as decimal and adding 5500: 115 (0x73) gives 5573, while 74 (0x4A)
            // makes int.Parse throw. A mismatch needs confirmation when the protocol is
            // "Speichermodul", or on an import/export offline with useTrovisFile true. Otherwise
            // an error is shown and false returned.
            string strLog = string.Empty;
            
            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            int val__ = iter.ExtractInt();
            string val_ = iter.ExtractString();


            if (val__ < 200)
            {
                val__ = int.Parse(val__.ToString("X")) + 5500;
            }

            TTV4Action action = ((a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode)).getAction();
            Trace.WriteLine(string.Format("PostReadID action {0}", action));

            // Tests the ImportExport bits of the action value.
            bool skipChecking = ((int)action & ((int)TTV4Action.ImportExport)) != 0;//Komplettes Einlesen aller Parameter

            bool b_onlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

            int activeIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // useTrovisFile is false exactly when the active protocol is named "Speichermodul".
            bool useTrovisFile = !(a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[activeIndex].protocolName == "Speichermodul");

            if (5573 == val__)
            {
                return true;
            }
            else if ((skipChecking && useTrovisFile && !b_onlineMode) || //is ok if TROVIS file defined and OFFLINE MODE
                      (!useTrovisFile)//is ok if opening ID9999
                    )// No further action required
            {
                try
                {
                    CWPFLanguageResourceManager lr = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    lr.setLanguage(a_applicationInfo.language);

                    // Button1 (continue) accepts the other ID, while cancel, the default button,
                    // refuses. A failure while showing the box is traced and also refuses.
                    if (CMessageBox.Show(lr.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), lr.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"), a_applicationInfo.applicationTitle, new String[] { lr.getString("strContinueButton"), lr.getString("strCancelButton") }, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.Button1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ax)
                {
                    Trace.WriteLine(ax.Message);
                    return false;
                }
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strLog);
                // The message template receives the ID text, the converted ID and 5573.
                CMessageBox.Show(String.Format(strLog, val_, val__, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
        }

        /// <summary>
        /// When item 0 holds 216 and item 1 contains "..", item 0 is overwritten with the text
        /// after the first "..", so "5..120" gives "120". Any other value leaves the items
        /// unchanged.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int OM_start_trovisview_4_0 = 0;

            CDataManager iter = new CDataManager(a_data);
            iter.InitIterator();

            OM_start_trovisview_4_0 = iter.ExtractInt();
            string sHelp = iter.ExtractString();

            if (OM_start_trovisview_4_0 == 216)
            {
                int ind = sHelp.IndexOf("..");
                if (ind != -1)
                {
                    string text = sHelp.Substring(ind + 2);

                    iter.InitIterator();
                    iter.AddString(text, 0, 16389);
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Liest das Speicherabbild des Reglers aus der Abbilddatei, sofern diese nicht älter als 70 Sekunden ist
        /// </summary>
        /// <returns>Typ, Inhalt und Status des ausgelesenen Abbilds</returns>
        static public SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The result starts as a Direktverbindung image with status AllesOK and no data. A
            // missing file gives SonstigerFehler, and a file last written 70 or more seconds ago
            // gives ZeitstempelFehlerhaft. Both leave the image null.
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler RC;
            RC.nAbbildTyp = TypDatenabbild.Direktverbindung;
            RC.enStatus = StatusAbbildAuslesen.AllesOK;
            RC.anSpeicherabbild = null;
            if (File.Exists(strPath))
            {
                FileInfo info = new FileInfo(strPath);
                if ((DateTime.Now - info.LastWriteTime).TotalSeconds < 70)//70 == ZEITBASIS+EXTRA im AbbildAustausch.cs
                {
                    byte[] anAbbildBytes = new byte[4096 + 1];// 1 byte identifier + 4096 byte ram image
                    FileStream stream = new FileStream(strPath, FileMode.Open);
                    try
                    {
                        // The deserialised array may hold at most 4097 bytes. Its first byte
                        // selects the type (0 SpeichermodulKlein, 1 SpeichermodulGross, anything
                        // else Direktverbindung), and the rest is copied into a 4096-byte image.
                        BinaryFormatter bFormatter = new BinaryFormatter();
                        anAbbildBytes = (byte[])bFormatter.Deserialize(stream, anAbbildBytes.GetType());

                        switch (anAbbildBytes[0])
                        {
                            case 0:
                                RC.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                RC.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                            default:
                                RC.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        RC.anSpeicherabbild = new byte[4096];
                        Buffer.BlockCopy(anAbbildBytes, 1, RC.anSpeicherabbild, 0, anAbbildBytes.Length - 1);
                        // A version word at offset 1578 above 300 and below 10000 is multiplied by
                        // 100, and its low two bytes are written back, so 310 becomes 31000. From
                        // 328 on ToInt16 would read the product as negative, while the ToUInt16
                        // the callers use gives the intended value. From 656 on the product no
                        // longer fits 16 bits.
                        short anSpeicherabbildInt = System.BitConverter.ToInt16(RC.anSpeicherabbild, 1578);
                        if ((anSpeicherabbildInt > 300) && (anSpeicherabbildInt / 10000) == 0)
                            Buffer.BlockCopy(System.BitConverter.GetBytes(anSpeicherabbildInt * 100), 0, RC.anSpeicherabbild, 1578, 2);
                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        // Only a SerializationException becomes SonstigerFehler; the stream is
                        // closed in every case.
                        Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        RC.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
                else
                {
                    RC.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                RC.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return RC;
        }

        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen; callers use the image only with AllesOK.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler,
        }
        /// <summary>
        /// Writes m_dKonvertierungen to Konvertierungen.bin in the local application data folder,
        /// creating the folder first and replacing any earlier file. Only a SerializationException
        /// is reported as false.
        /// </summary>
        static public bool KonvertierungenSichern()
        {
            bool bOK = true;
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            strPath = Path.Combine(strPath, "Konvertierungen.bin");
            FileStream stream = new FileStream(strPath, FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();
            try
            {
                bFormatter.Serialize(stream, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bOK = false;
            }
            finally
            {
                stream.Close();
            }
            return bOK;
        }
        /// <summary>
        /// Loads the saved differences. Without a file m_dKonvertierungen becomes an empty
        /// dictionary and the result is true. A file that fails to deserialise leaves it null and
        /// returns false.
        /// </summary>
        static public bool KonvertierungenLaden()
        {
            bool bOK = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (File.Exists(strPath))
            {
                FileStream stream = new FileStream(strPath, FileMode.Open);
                try
                {
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)bFormatter.Deserialize(stream, m_dKonvertierungen.GetType());
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    bOK = false;
                }
                finally
                {
                    stream.Close();
                }
            }
            return bOK;
        }

        /// <summary>
        /// Compares an image with its converted form byte by byte, skipping offsets 512 to 749 and
        /// the single offsets 355–358, 608 and 1578. Every other differing offset is recorded with
        /// its converted byte, the set is saved at once, and true means no difference. Differences
        /// at 100 and 600 record only 100 and return false.
        /// </summary>
        static public bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bOK = true;
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();
            // Zum 29.10.2013 stellte sich heraus, dass oftmals doch nicht alle Pump- und Mischeranschlüsse 
            // usw. korrekt unter 2014 gelesen wurden. Differenzen wurden bis 535 festgestellt.
            for (int i = 0; i < AltesAbbild.Length; i++)
                if ((i < 512) || (i > 749))
                    if ((AltesAbbild[i] != KonvertiertesAbbild[i]) && (i != 608) && (i != 1578) && (i != 355) && (i != 356) && (i != 357) && (i != 358))
                    {
                        bOK = false;
                        m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                    }
            KonvertierungenSichern();
            return bOK;
        }

        /// <summary>
        /// Builds an image from the list, overwrites each offset recorded in m_dKonvertierungen
        /// with its converted byte and reads the values back into the list. m_dKonvertierungen must
        /// not be null, so this follows AbbilderVergleichen or a successful KonvertierungenLaden.
        /// </summary>
        static public void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            Reglerabbild aktReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, aktReglerabbild, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> p = (m_dKonvertierungen).ElementAt(i);
                aktReglerabbild.aDatentraegerabbild[p.Key] = p.Value;
            }
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, aktReglerabbild, m_dbSPPTabelle);
        }

        /// <summary>
        /// Liefert die Parameter mit Kommunikationseintrag in der Reihenfolge des Baums
        /// </summary>
        static public List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            // Returns the parameter entries that have a communication item, in the order of the
            // tree's linked list. The file is read twice: _PARAMETER rows into a dictionary by ID,
            // where a repeated ID throws, and _TREE210 rows into a list.
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liParameterEntries = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            Dictionary<String, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> dInfos = new Dictionary<String, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            XPathDocument doc = new XPathDocument(sPath);
            XPathNodeIterator xIterator = doc.CreateNavigator().Select("/*" + "/_PARAMETER");
            while (xIterator.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry pe = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator child = xIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (string.Compare(child.Current.Name, "_SDC_KTSPP_210") == 0)
                    {
                        pe.communicationItem = child.Current.Value;
                    }
                    else if (string.Compare(child.Current.Name, "NameD") == 0)
                    {
                        pe.name = child.Current.Value;
                    }
                    else if (string.Compare(child.Current.Name, "ID") == 0)
                    {
                        pe.Id = child.Current.Value;
                    }
                }
                dInfos.Add(pe.Id, pe);
            }

            List<CMain.TreeItemStruct> tilist = new List<CMain.TreeItemStruct>();
            XPathDocument docTree = new XPathDocument(sPath);
            xIterator = docTree.CreateNavigator().Select("/*" + "/_TREE210");
            while (xIterator.MoveNext())
            {
                CMain.TreeItemStruct tistruct = new CMain.TreeItemStruct();
                XPathNodeIterator child = xIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (string.Compare(child.Current.Name, "ID") == 0)
                    {
                        tistruct.sId = child.Current.Value;
                    }
                    if (string.Compare(child.Current.Name, "Item_x0020_ID") == 0)
                    {
                        tistruct.sItemId = child.Current.Value;
                    }
                    if (string.Compare(child.Current.Name, "Next_x0020_ID") == 0)
                    {
                        tistruct.sNextId = child.Current.Value;
                    }
                    if (string.Compare(child.Current.Name, "From_x0020_Table") == 0)
                    {
                        tistruct.sFromTable = child.Current.Value;
                    }
                    if (string.Compare(child.Current.Name, "READ") == 0)
                    {
                        tistruct.sRead = child.Current.Value;
                    }
                    if (string.Compare(child.Current.Name, "WRITE") == 0)
                    {
                        tistruct.sWrite = child.Current.Value;
                    }
                }
                tilist.Add(tistruct);
            }

            // The walk starts at the node with ID "0" and follows Next_x0020_ID links. It ends at
            // a node without a next ID, which is itself not examined, or at a link to no node. A
            // _PARAMETER node counts when READ or WRITE is not empty; an absent element leaves
            // null, which counts too. Its item ID must exist in dInfos.
            CMain.TreeItemStruct stNextdescItem;
            GetTreeItem("0", tilist, out stNextdescItem);
            while (stNextdescItem.sNextId != null)
            {
                if (stNextdescItem.sFromTable == "_PARAMETER")
                {
                    if (stNextdescItem.sRead != "" || stNextdescItem.sWrite != "")
                    {
                        if (dInfos[stNextdescItem.sItemId].communicationItem != "" && dInfos[stNextdescItem.sItemId].communicationItem != null)
                        {
                            liParameterEntries.Add(dInfos[stNextdescItem.sItemId]);
                        }
                    }
                }
                GetTreeItem(stNextdescItem.sNextId, tilist, out stNextdescItem);
            }

            return liParameterEntries;
        }

        /// <summary>
        /// Linear search for the first tree item with the given ID. When none matches, the out
        /// value is a default struct and the result is false.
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
            CMain.TreeItemStruct KR = default(CMain.TreeItemStruct);
            stFoundItem = KR;
            return false;
        }

        /// <summary>
        /// File name of the SPP database, resolved one folder above the module directory by
        /// SPPDictionaryErzeugen.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml";
        /// <summary>
        /// Same table name that SPPDictionaryErzeugen spells out in its XPath.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_1_210";
        /// <summary>
        /// Time of the last online pre-read; MinValue makes the first PreReadDirectoryOnline call
        /// read.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// One-shot switch: a callback that already ran the Verriegelungen pass sets it false. The
        /// next generic pass then skips its own computation and sets it back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set once the online conversion question has been answered; nothing in this class clears
        /// it again.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Whether the online conversion is applied; it starts true and is cleared by a refusal or
        /// a failed image read.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// Numeric SPP_ID to parsed row; null until SPPDictionaryErzeugen runs.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Position to the SPP_IDs stored there, in file order.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Image offset to converted byte, filled by AbbilderVergleichen and kept in
        /// Konvertierungen.bin.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Default values by parameter id, built once by GetDefaultValue.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Constant defaults used by GetDefaultValue only for ids the Kaltstart image leaves
        /// without a default.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
        {
            {10018, "10" },
            {10020, "50" },
            {10021, "10" },
            {10023, "50" },
            {10024, "10" },
            {10026, "50" }
        };



        /// <summary>
        /// True between the first and second call of a file load.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// True when the second load call found the marker still at "10", meaning the file did not
        /// contain it.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;

        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// Image source, taken from the first byte of the exchange file: 0, 1, or anything else.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung
        }
        /// <summary>
        /// Result of reading the exchange file: source type, 4096-byte image (null when the file
        /// was missing or too old) and status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }
    }
}
