/*
 * Static hooks for one device type that keep a parameter tree (a_data) and a byte image in step.
 * They generate an image from the tree with RENVOTIXAnbindung, run RENVOTIX_305 routines on it
 * (cold start, locks, version conversion, function-block changes) and import the result back.
 * Shared static fields tie the calls together: m_dbSPPTabelle must be built before any generate or
 * import call, and m_bVerriegelungenBerechnen lets one handler skip the next lock recalculation.
 * UpdateAfterUpload_200 is the main entry after reads, loads and new databases, while the
 * PostEdit, Edit and Convert methods walk their item lists through a CDataManager iterator in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.GalvaVio;
using TrovisDllGemeinsameKlassen;
using System.IO;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.RENVOTIXAnbindung_305;
using System.Xml.XPath;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using System.Linq;
using CMessageBox = IXRIRIO.CommonWPFControls.CMessageBox;

namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// Every field is static, so one process-wide state is shared by all hooks. Handlers pass
    /// results to each other through these fields, such as the lock flag, the conversion dictionary
    /// and the input list.
    /// </summary>
    public static class CConfiguration_305
    {
        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// File name of the SPP table. SPPDictionaryErzeugen opens it one folder above the path it
        /// is given, by joining that path, "/../" and this name.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml";
        /// <summary>
        /// Name of the repeated element under the _KTSPP5573_1 root. SPPDictionaryErzeugen turns
        /// each such element into one table row.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_1_305";
        /// <summary>
        /// When true, the generic paths in UpdateAfterUpload_200 rebuild the image and recompute
        /// locks. FB_Aendern, Anlage_Aendern, FB_Parameter_Aendern, PA_Parameter_Aendern and the
        /// conversion paths already did this themselves and set it to false. The next update that
        /// sees false skips the recomputation once and sets the flag back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set to true once PreReadDirectoryOnline has shown its conversion question. While it
        /// stays true, later calls reuse m_bConversionOnline and do not ask again.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Holds the conversion decision. PreReadDirectoryOnline applies the converted image only
        /// while this is true. It starts true, and any failed image read clears it.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP table keyed by the numeric SPP_ID. It stays null until SPPDictionaryErzeugen runs,
        /// which UpdateAfterUpload_200 and GetDefaultValue trigger on demand. Every generate and
        /// import call passes it, so it must be filled before them.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each Position value to the SPP ids found at it. Several rows may share a position,
        /// so each key holds a list in file order.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps a byte index in the image to its converted byte value. AbbilderVergleichen fills
        /// it, KonvertierungenSichern and KonvertierungenLaden store and restore it, and
        /// KonvertierungenDurchfuehrenOnlineModus replays it onto a generated image.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id. GetDefaultValue builds it on its first call and
        /// reuses it on every later call.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Defaults for six ids. GetDefaultValue adds them only when the cold-start read produced
        /// no value for that id; an id that already has a value keeps it.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
        {
            { 10018, "10" },
            { 10020, "50" },
            { 10021, "10" },
            { 10023, "50" },
            { 10024, "10" },
            { 10026, "50" },
        };
        /// <summary>
        /// Alternates between the two LoadFile calls of UpdateAfterUpload_200. False means the next
        /// call is the first one, which sets it to true; the second call sets it back to false.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set during the second LoadFile call when the marker item still holds "10". It routes the
        /// load through the older path that reads the 422 tables.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;
        /// <summary>
        /// Seventeen input values copied from the image globals after a generate or change. The
        /// value 255 marks unused slots, and GetAAFunctionRange stops at the first 255 or after 16
        /// entries.
        /// </summary>
        public static byte[] m_anAAInputList = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };

        /// <summary>
        /// Reads every table row from the XML file into m_dbSPPTabelle and the position index,
        /// replacing both dictionaries. Child elements are matched by exact name, and unknown ones
        /// are ignored. A Typ_SPP value such as "A:B" is split into type "A" and subtype "B"; a
        /// value without a colon gets an empty subtype. A duplicate SPP_ID makes Dictionary.Add
        /// throw, and a non-numeric SPP_ID or Position makes the conversions throw.
        /// </summary>
        static void SPPDictionaryErzeugen(string sPath)
        {
            XPathDocument lDoc = new XPathDocument(sPath + "/../" + m_strDataBase);
            XPathNodeIterator itemIterator = lDoc.CreateNavigator().Select("/_KTSPP5573_1/" + m_strTable);
            // Both dictionaries are replaced before reading, so a repeated call drops earlier
            // contents rather than merging with them.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (itemIterator.MoveNext())
            {
                DB_ENTRY newItem = new DB_ENTRY();
                XPathNodeIterator itemEntries = itemIterator.Current.SelectChildren(XPathNodeType.Element);
                while (itemEntries.MoveNext())
                {
                    if (String.Compare(itemEntries.Current.Name, "Position") == 0)
                    {
                        newItem.nPos = Convert.ToInt32(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Typ_SPP") == 0)
                    {
                        newItem.strType = itemEntries.Current.Value;
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Online-Read") == 0)
                    {
                        newItem.bOnlineRead = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Offline-Read") == 0)
                    {
                        newItem.bOfflineRead = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Online-Write") == 0)
                    {
                        newItem.bOnlineWrite = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Offline-Write") == 0)
                    {
                        newItem.bOfflineWrite = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Online-Reset") == 0)
                    {
                        newItem.bOnlineReset = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "SPP_ID") == 0)
                    {
                        newItem.strSPP_ID = itemEntries.Current.Value;
                    }
                    else if (String.Compare(itemEntries.Current.Name, "ID") == 0)
                    {
                        newItem.strID = itemEntries.Current.Value;
                    }
                }
                // Only the first colon splits the value: "A:B:C" gives type "A" and subtype "B:C".
                int nDenumer = newItem.strType.IndexOf(':');
                if (nDenumer == -1)
                {
                    newItem.strSubType = "";
                }
                else
                {
                    newItem.strSubType = newItem.strType.Substring(nDenumer + 1);
                    newItem.strType    = newItem.strType.Substring(0, nDenumer);
                }
                // The same SPP_ID text is converted twice, once with Convert.ToInt32 and once with
                // int.Parse, so it must be a plain integer string.
                m_dbSPPTabelle.Add(Convert.ToInt32(newItem.strSPP_ID), newItem);

                // Example: two rows at Position 40 with SPP ids 7 and 9 produce the entry 40 ->
                // [7, 9], in the order the rows appear in the file.
                if (m_dbEEAdrSPPIds.ContainsKey(newItem.nPos))
                {
                    m_dbEEAdrSPPIds[newItem.nPos].Add(int.Parse(newItem.strSPP_ID));
                }
                else
                {
                    List<int> newList = [];
                    newList.Add(int.Parse(newItem.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(newItem.nPos, newList);
                }
            }
        }

        /// <summary>
        /// Builds an SPP table from an older file with the same row parsing as
        /// SPPDictionaryErzeugen. It uses a fixed element path, keys rows by the SPP_ID string and
        /// builds no position index. UpdateAfterUpload_200 uses it for the 422 format together with
        /// GetTreeListeParameterEntries.
        /// </summary>
        static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument lDoc2 = new XPathDocument(sPath);
            // The element path is fixed here and does not depend on m_strTable.
            XPathNodeIterator itemIterator2 = lDoc2.CreateNavigator().Select("/_KTSPP5573/" + "SSP_SPP_5573" + "_305");

            Dictionary<string, DB_ENTRY> sppTable = new Dictionary<string, DB_ENTRY>();
            while (itemIterator2.MoveNext())
            {
                DB_ENTRY newItem = new DB_ENTRY();
                XPathNodeIterator itemEntries = itemIterator2.Current.SelectChildren(XPathNodeType.Element);
                while (itemEntries.MoveNext())
                {
                    if (String.Compare(itemEntries.Current.Name, "Position") == 0)
                    {
                        newItem.nPos = Convert.ToInt32(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Typ_SPP") == 0)
                    {
                        newItem.strType = itemEntries.Current.Value;
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Online-Read") == 0)
                    {
                        newItem.bOnlineRead = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Offline-Read") == 0)
                    {
                        newItem.bOfflineRead = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Online-Write") == 0)
                    {
                        newItem.bOnlineWrite = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Offline-Write") == 0)
                    {
                        newItem.bOfflineWrite = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "Online-Reset") == 0)
                    {
                        newItem.bOnlineReset = Convert.ToBoolean(itemEntries.Current.Value);
                    }
                    else if (String.Compare(itemEntries.Current.Name, "SPP_ID") == 0)
                    {
                        newItem.strSPP_ID = itemEntries.Current.Value;
                    }
                    else if (String.Compare(itemEntries.Current.Name, "ID") == 0)
                    {
                        newItem.strID = itemEntries.Current.Value;
                    }
                }
                int nDenumer2 = newItem.strType.IndexOf(':');
                if (nDenumer2 == -1)
                {
                    newItem.strSubType = "";
                }
                else
                {
                    newItem.strSubType = newItem.strType.Substring(nDenumer2 + 1);
                    newItem.strType = newItem.strType.Substring(0, nDenumer2);
                }
                // Keys stay strings, so "07" and "7" would be separate entries here, unlike the
                // integer keys of m_dbSPPTabelle.
                sppTable.Add(newItem.strSPP_ID, newItem);
            }

            return sppTable;
        }

        /// <summary>
        /// Applies a change of the Anlage number. It loads the common data into a CObject5573_1_210
        /// and runs the preset for the new internal number when that differs from the previous one.
        /// It then derives function, CO and PA data and writes everything back through the same
        /// CDataManager. Any exception is only traced, and the method returns true in every case.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            string UserLevel = string.Format("{0:d}", CGlobals.g_iUserLevel);

            try
            {
                // One CDataManager iterator is passed by reference through every Extract and
                // Update call, so each call continues where the previous one stopped. The order of
                // calls must therefore follow the order of the items in a_data.
                CDataManager lCDataListe = new CDataManager(a_data);
                CObject5573_1_210 newObject = new CObject5573_1_210();
                // The user level set here serves ExtractCommonData and the presets. It is replaced
                // later by a value read from the list, just before UpdateTreeItems.
                newObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                newObject.ExtractCommonData(ref   lCDataListe);

                // A preset runs only when the number really changes, so confirming the current
                // number keeps the current configuration.
                if (newObject.conf.anlagen_nummer_intern != newObject.conf.anlagen_nummer_vorherige)
                {
                    switch (newObject.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            newObject.anlagen_vorgabe_10();
                            break;
                        case 11:
                            newObject.anlagen_vorgabe_11();
                            break;
                        case 12:
                            newObject.anlagen_vorgabe_12();
                            break;
                        case 13:
                            newObject.anlagen_vorgabe_13();
                            break;
                        case 15:
                            newObject.anlagen_vorgabe_15();
                            break;
                        case 16:
                            newObject.anlagen_vorgabe_16();
                            break;
                        case 19:
                            newObject.anlagen_vorgabe_19();
                            break;
                        case 20:
                            newObject.anlagen_vorgabe_20();
                            break;
                        case 21:
                            newObject.anlagen_vorgabe_21();
                            break;
                        case 22:
                            newObject.anlagen_vorgabe_22();
                            break;
                        case 23:
                            newObject.anlagen_vorgabe_23();
                            break;
                        case 30:
                            newObject.anlagen_vorgabe_30();
                            break;
                        case 31:
                            newObject.anlagen_vorgabe_31();
                            break;
                        case 32:
                            newObject.anlagen_vorgabe_32();
                            break;
                        case 33:
                            newObject.anlagen_vorgabe_33();
                            break;
                        case 35:
                            newObject.anlagen_vorgabe_35();
                            break;
                        case 40:
                            newObject.anlagen_vorgabe_40();
                            break;
                        case 41:
                            newObject.anlagen_vorgabe_41();
                            break;
                        case 45:
                            newObject.anlagen_vorgabe_45();
                            break;
                        case 100:
                            newObject.anlagen_vorgabe_100();
                            break;
                        case 101:
                            newObject.anlagen_vorgabe_101();
                            break;
                        case 110:
                            newObject.anlagen_vorgabe_110();
                            break;
                        case 111:
                            newObject.anlagen_vorgabe_111();
                            break;
                        case 112:
                            newObject.anlagen_vorgabe_112();
                            break;
                        case 116:
                            newObject.anlagen_vorgabe_116();
                            break;
                        case 119:
                            newObject.anlagen_vorgabe_119();
                            break;
                        default:
                            // An unknown number is traced divided by ten with two decimals: 14
                            // appears as 1.40, with the decimal separator of the current culture.
                            // No preset runs, and processing continues with the existing
                            // configuration.
                            Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", newObject.conf.anlagen_nummer_intern / 10.0));
                            break;
                    }// switch
                }

                // The function settings are derived after any preset so that they reflect it.
                // setup_co_daten and setup_pa_daten then build CO and PA data from them before any
                // Update call writes back.
                newObject.SetzeAnlagenFunktionsweise();

                newObject.setup_co_daten();
                newObject.setup_pa_daten();

                newObject.UpdateCommonData(ref lCDataListe);

                // Copies 166 consecutive string values to the slots 166 items further on. Each
                // pass reads one value, jumps 165 ahead, writes it and steps back 166. If each
                // read and each write advances the iterator by one, a pass moves it one item net,
                // so pass i copies item i to item i + 166.
                for (int i = 0; i < 166; i++)
                {
                    string lStrKommentar = lCDataListe.ExtractString();
                    lCDataListe.MoveIterator(165);
                    lCDataListe.AddString(lStrKommentar, 0, 2);
                    lCDataListe.MoveIterator(-(165 + 1));
                }

                // After that loop the iterator stands 166 items past where the loop began.
                // UpdateConfData continues from there.
                newObject.UpdateConfData(ref lCDataListe);

                // Same mirror pattern for 90 items: a jump of 89 and a step back of 90 copy item i
                // to item i + 90 in pass i.
                for (int i = 0; i < 90; i++)
                {
                    string lStrKommentar = lCDataListe.ExtractString();
                    lCDataListe.MoveIterator(89);
                    lCDataListe.AddString(lStrKommentar, 0, 2);
                    lCDataListe.MoveIterator(-(89 + 1));
                }


                newObject.UpdatePA1Data(ref lCDataListe);
                newObject.UpdatePA2Data(ref lCDataListe);
                newObject.UpdatePA4Data(ref lCDataListe);
                newObject.UpdatePA5Data(ref lCDataListe);
                newObject.UpdateFuehlerData(ref lCDataListe);

                // The user level is read from the list at this point, after the sensor data, and
                // used by UpdateTreeItems.
                newObject.m_iUserLevel = lCDataListe.ExtractInt();
                newObject.UpdateTreeItems(ref lCDataListe);
            }
            catch (Exception e)
            {
                // An exception anywhere above is traced only. Items already written before the
                // failure keep their new values.
                Trace.WriteLine(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Registered in UpdateAfterUpload_200 on the database's languageChangedEvent. The sender
        /// must be the database, because it is cast to IBaseDatabase to read the module directory
        /// and the new language.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase lBDataBase = (IBaseDatabase)sender;

            CMain.setLanguageFile(lBDataBase.getAdditionalValue("ModuleDirectory").ToString(), lBDataBase.language);
        }

        /// <summary>
        /// Erzeugt ein Komplettes abbild, direkt auf ID 9999 ohne über die
        /// Datei gehen zu müssen
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            // Generates the image from the tree, computes locks on it and imports the results back
            // before compressing. This way the stored image and the tree agree.
            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
            RENVOTIX_305.RENVOTIXGetVerriegelungen(ref a_StructAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);

            // The header carries the type 5573, the firmware version from parameter 2 and the low
            // serial word from parameter 3. Both values are cast to ushort, so anything above
            // 65535 loses its upper bits.
            AppDatenaustausch.CompleteAbbildHeader header = new AppDatenaustausch.CompleteAbbildHeader();
            header.type = 5573;
            header.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            header.hwVersion = 0;
            header.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            header.serialHi = 0;
            // The compressed image becomes the value of parameter 9999. The LoadFile branch of
            // UpdateAfterUpload_200 reverses this with GetAbbildFromCompressedString when a file
            // holds only that id.
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(a_StructAbbild.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Main hook after an upload-type action. It branches on the operating mode's action (new,
        /// start, device read, memory-module read, file load, import/export, other offline actions)
        /// and brings tree and image in step for each. Unless it returns early on import/export or
        /// on a failed start probe, it then stores the compressed image in parameter 9999, sets up
        /// language handling once and clears a modified flag that this call raised.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Records whether the document was modified before any work. At the end the flag is
            // cleared only if it was clear here and became set during this call.
            bool origCommSnap = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // The directory for binary data of loaded files is created on demand before any branch
            // can use it.
            if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            // The SPP table is built from the module directory on the first call. Every branch
            // below passes m_dbSPPTabelle to its generate and import calls.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            }

            try
            {
                Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                // The action of the operating mode selects one branch below. Online mode further
                // decides the start branch and the final else branch.
                IOperatingMode lOp = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                short lUserLevel = (short)lOp.getUserLevel();
                TTV4Action lApplicationAction = lOp.getAction();

                Trace.WriteLine(string.Format("ccccc {0}", lApplicationAction));
                bool isOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

                // Create open values factory setting after deletion of database
                if (lApplicationAction == IXRIRIO.TV4Interfaces.TTV4Action.TV4_ACTION_NEW)
                {
                    // A new database drops all recorded conversions. It then stores a cold-start
                    // image through ModulDatenaustausch as the reference image.
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung.Reglerabbild lStructKaltStart = new RENVOTIXAnbindung.Reglerabbild(1);
                    IXRIRIO.Trovis5573_1_TV4.RENVOTIX_305.RENVOTIXReglerKaltstart(ref lStructKaltStart);
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(lStructKaltStart.aDatentraegerabbild);
                }

                // Datei öffnen
                if (lApplicationAction == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new System.EventHandler<CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);

                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new System.EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new System.EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // Reading communicationItem of the first item serves as a probe. If the read
                    // throws, the method returns true at once, after the three event handlers
                    // above have been attached.
                    try
                    {
                        _ = a_data[0].communicationItem;
                    }
                    catch (Exception ee)
                    {
                        return true;
                    }

                    // Offline start: the tree is filled from a cold-start image, and the input
                    // list is copied to m_anAAInputList. The shadow Anlage parameter 9 is then set
                    // from parameters 2, 8, 6 and 5.
                    if (!isOnlineMode)
                    {
                        RENVOTIXAnbindung.Reglerabbild aRegler = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_305.RENVOTIXReglerKaltstart(ref aRegler);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aRegler, m_dbSPPTabelle);
                        aRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                        IBaseParameter lParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                        int nFirmWareVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                        int nFuehlerKanalKonf = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                        int nFuehlerlosigkeitSWG = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                        int nAblInputSigFunktion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                        Utility.SetShadowAnlage(lParameter, nFirmWareVersion, nFuehlerKanalKonf, nFuehlerlosigkeitSWG, nAblInputSigFunktion);
                    }
                }
                else if ((lApplicationAction == TTV4Action.Read || lApplicationAction == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // The whole-device flag is consumed here, so this branch runs once per read
                    // command even if Read or All arrives again.
                    CMain.m_readWholeDeviceCommand = false;

                    RENVOTIXAnbindung.Reglerabbild functionBuffer = new RENVOTIXAnbindung.Reglerabbild(1);

                    // The image comes from the file that DatenabbildVonDateiAuslesen reads. Its
                    // anSpeicherabbild is null unless the status is AllesOK.
                    IXRIRIO.Trovis5573_1_TV4.CConfiguration_305.SpeicherabbildRegler lStructAbbild = DatenabbildVonDateiAuslesen();

                    // For firmware parameter 2 below 132, only the single byte at 1578 is set to
                    // 131. The following byte keeps its value.
                    if (lStructAbbild.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                    {
                        lStructAbbild.anSpeicherabbild[1578] = 131;
                    }

                    // functionBuffer now refers to the file image. When the status is not AllesOK,
                    // that image is null and the else branch below replaces it with a fresh image.
                    functionBuffer.aDatentraegerabbild = lStructAbbild.anSpeicherabbild;

                    if (lStructAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild lStructAbbild5573 = new RENVOTIXAnbindung.Reglerabbild(1);

                        // For images that do not come from a direct connection, ranges are reset
                        // to cold-start values before import. These are bytes 512 to 749 except
                        // the listed addresses, bytes 2048 to 2199 for the small memory module,
                        // and bytes 2200 to 4095 in every case.
                        if (lStructAbbild.nAbbildTyp != TypDatenabbild.Direktverbindung)
                        {
                            //Historische Version des Graphen erzwingen
                            RENVOTIXAnbindung.Reglerabbild HistVersionAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            // The cold-start image supplies the values that overwrite the ranges
                            // below.
                            RENVOTIX_305.RENVOTIXReglerKaltstart(ref HistVersionAbbild);

                            // Von den Feldern bei denen es vorher noch funktioniert hat, die Inhalte übernehmen
                            List<Int32> lisHistoricValue = new List<Int32> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

                            // relativeWert 0 to 237 maps to absolute addresses 512 to 749, the
                            // same range that AbbilderVergleichen leaves out of its comparison.
                            for (int relativeWert = 0; relativeWert < 238; relativeWert++)
                            {
                                int absoluteWert = (relativeWert + 512);

                                if (!lisHistoricValue.Contains(Convert.ToInt32(absoluteWert)))
                                {
                                    functionBuffer.aDatentraegerabbild[absoluteWert] = HistVersionAbbild.aDatentraegerabbild[absoluteWert];
                                }
                            }

                            switch (lStructAbbild.nAbbildTyp)
                            {
                                // Bitfeldwerte werden auch im Sp-Modul übersichert, also auch rauskopieren…
                                case TypDatenabbild.SpeichermodulKlein:
                                    // 152 bytes from 2048 means addresses 2048 to 2199, which are
                                    // reset only for the small memory module.
                                    Buffer.BlockCopy(HistVersionAbbild.aDatentraegerabbild, 2048, functionBuffer.aDatentraegerabbild, 2048, 152);
                                    break;
                            }

                            // 2200 + 1896 = 4096, so this resets everything from 2200 to the end
                            // of the 4096-byte image.
                            Buffer.BlockCopy(HistVersionAbbild.aDatentraegerabbild, 2200, functionBuffer.aDatentraegerabbild, 2200, 1896);

                            // Parameter importieren
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, functionBuffer, m_dbSPPTabelle);
                        }

                        lStructAbbild5573.aDatentraegerabbild = functionBuffer.aDatentraegerabbild;

                        // The version conversion runs on lStructAbbild5573. AbbilderVergleichen
                        // then records every differing byte in m_dKonvertierungen and saves the
                        // result.
                        RENVOTIX_305.RENVOTIXVersionskonvertierung(ref lStructAbbild5573);

                        if (!AbbilderVergleichen(functionBuffer.aDatentraegerabbild, lStructAbbild5573.aDatentraegerabbild))
                        {
                            ITreeItem lCompatibleVersionItem = a_data[0].database.currentParameterTable.parameters[2];
                            string lSPPVersionString = CMain.GetVersionString(int.Parse(lCompatibleVersionItem.defaultValue));

                            // strVersionConversionCompatible = Kompatible Gerätesoftware
                            string strVersionConversionCompatibleTitle = "";
                            // strVersionConversionCompatibleDesc = Konfiguration ist kompatibel, aber möglicherweise sind einige Einstellungen verloren. Möchten Sie dennoch mit der Konversion fortfahren?\n\nVermutliche Ursache:\n\nDie Gerätesoftware ist verändert worden und die alte Software enthält weniger Softwarebausteine, als die neue.
                            string strVersionConversionCompatibleDesc = "";
                            // strVersionConvertButton = Konvertieren
                            string strVersionConvertButton = "";
                            // strCancelButton = Abbrechen
                            string strCancelButton = "";
                            CWPFLanguageResourceManager cLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            // The dialog texts come from the language resource. The description's
                            // $DEVICEVERSION$ and $MODULVERSION$ placeholders are replaced with
                            // the two version strings.
                            strVersionConversionCompatibleTitle = cLang.getString("strVersionConversionCompatible");
                            strVersionConversionCompatibleDesc = cLang.getString("strVersionConversionCompatibleDesc");
                            strVersionConvertButton = cLang.getString("strVersionConvertButton");
                            strCancelButton = cLang.getString("strCancelButton");

                            // The device version is the 16-bit value starting at byte 1578 of the
                            // image.
                            string strDeviceSPPVersion = CMain.GetVersionString(BitConverter.ToUInt16(functionBuffer.aDatentraegerabbild, 1578));
                            bool convert = false;

                            // The dialog appears only when SameDecade reports different decades
                            // for the device version and the module's compatible version. In the
                            // same decade, convert stays false and the converted image is not
                            // applied. Any answer other than the first button also keeps it false.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(functionBuffer.aDatentraegerabbild, 1578), int.Parse(lCompatibleVersionItem.defaultValue)))
                            {
                                convert = true;

                                if (CMessageBox.Show(strVersionConversionCompatibleTitle,strVersionConversionCompatibleDesc.Replace("$DEVICEVERSION$", strDeviceSPPVersion).Replace("$MODULVERSION$", lSPPVersionString), a_applicationInfo.applicationTitle, new string[] { strVersionConvertButton, strCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1) 
                                {
                                    convert = false;
                                }
                            }

                            // On conversion, the converted image replaces the buffer and locks are
                            // computed and imported. m_bVerriegelungenBerechnen is cleared so the
                            // generic recomputation below is skipped once.
                            if (convert)
                            {
                                functionBuffer.aDatentraegerabbild = lStructAbbild5573.aDatentraegerabbild;
                                RENVOTIX_305.RENVOTIXGetVerriegelungen(ref functionBuffer);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, functionBuffer, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Without a usable image, a blank image is used and the user is told that
                        // the consistency check is not possible. Online conversion is also
                        // switched off.
                        functionBuffer = new RENVOTIXAnbindung.Reglerabbild(1);

                        CWPFLanguageResourceManager cLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strConsistencyCheckImpossible = "";
                        string strVersionConvertButton = cLang.getString("strVersionConvertButton");

                        // The message text is the translation of DLG_CONSISTENCY_CHECK_IMPOSSIBLE
                        // from the global database, shown with the convert button text.
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref  strConsistencyCheckImpossible);

                        CMessageBox.Show(strConsistencyCheckImpossible, strVersionConvertButton, MessageBoxButtons.OK);

                        m_bConversionOnline = false;
                    }

                    // Regenerating the image from the tree makes the locks follow the imported
                    // values. After a conversion the flag is false, so this step is skipped and
                    // the flag is restored for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, functionBuffer, m_dbSPPTabelle);
                        RENVOTIX_305.RENVOTIXGetVerriegelungen(ref functionBuffer);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, functionBuffer, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Hidden parameters are reset to their defaults at the end of the read branch.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (lApplicationAction == TTV4Action.ReadMemoryModule)
                {
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // For these six communication items, a value of "0" is replaced by
                                // "2". An exception from one item is swallowed, so the loop still
                                // reaches the others.
                                if (item.communicationItem == "178" || item.communicationItem == "181" || item.communicationItem == "184" ||
                                    item.communicationItem == "361" || item.communicationItem == "364" || item.communicationItem == "367")
                                {
                                    if (item.Value == "0") item.Value = "2";
                                }
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (lApplicationAction == TTV4Action.LoadFile)
                {
                    // Nach zwei Events können wir endlich loslegen
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // First LoadFile call: clears the 422 flag and writes "10" into the marker
                        // item NEUEVERSION432INDIKATOR. The second call checks whether the marker
                        // still holds that value. Locks are not recomputed between the two calls.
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
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // Second LoadFile call: the toggle is reset so the next load starts with a
                        // first call again, and lock recomputation is enabled unless a branch
                        // below handles locks itself.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        // Prüfen ob neues Format vorliegt
                        ProcessedLoadedFile lProcessedFile = LoadFile.LoadProcessedFile();
                        // The id list of the loaded file decides the format. lProcessedFile is
                        // reused by the 422 path below. The list must hold at least one entry for
                        // the test that follows.
                        List<string> lIdList = LoadFile.GetIdListOfLoadedFile(lProcessedFile);
                        // A file containing only id 9999 carries the whole image, compressed, in
                        // that one parameter. It is decompressed into a fresh image, locks are
                        // computed and imported, and the generic recomputation is skipped.
                        if ((lIdList[0] == "9999") && (lIdList.Count == 1))
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // Bearbeiten des Compressed-Abbilds für ID 9999
                                byte[] lBinaryAbbild = AppDatenaustausch.GetAbbildFromCompressedString(a_data[0].database.currentParameterTable.parameters[9999].Value);
                                RENVOTIXAnbindung.Reglerabbild lStructAbbild5573 = new RENVOTIXAnbindung.Reglerabbild(1);
                                // Exactly lBinaryAbbild.Length bytes are copied. A shorter stored
                                // image leaves the rest of the new image at its initial contents,
                                // and a longer one makes BlockCopy throw.
                                Buffer.BlockCopy(lBinaryAbbild, 0, lStructAbbild5573.aDatentraegerabbild, 0, lBinaryAbbild.Length);
                                RENVOTIX_305.RENVOTIXGetVerriegelungen(ref lStructAbbild5573);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lStructAbbild5573, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                                // As on an offline start, the shadow Anlage parameter is derived
                                // from parameters 2, 8, 6 and 5 after the import.
                                IBaseParameter lParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                                int nFirmWareVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                                int nFuehlerKanalKonf = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                                int nFuehlerlosigkeitSWG = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                                int nAblInputSigFunktion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                                Utility.SetShadowAnlage(lParameter, nFirmWareVersion, nFuehlerKanalKonf, nFuehlerlosigkeitSWG, nAblInputSigFunktion);
                            }
                        }
                        else
                        {
                            // Prüfen ob altes Format vorliegt und flag gesetzt wurde
                            foreach (ITreeItem item in a_data)
                            {
                                // The marker is checked and reset to its default in one pass. A
                                // value of "10" means nothing between the two calls changed it,
                                // and that marks the file as format 422.
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    // Zurücksetzen
                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }
                            if (m_bGeladeneDateiFormat422)
                            {
                                int intIndexCommItem = 0;
                                int intIndexStateEx = 0;
                                // Row 0 of the loaded parameter items is the header, and its
                                // column positions of StateEx and Item are used for every row. A
                                // missing column leaves index 0.
                                for (int index = 0; index < lProcessedFile.lilisParameterItems[0].Count; index++)
                                {
                                    if (lProcessedFile.lilisParameterItems[0][index] == "StateEx")
                                    {
                                        intIndexStateEx = index;
                                    }
                                    else if (lProcessedFile.lilisParameterItems[0][index] == "Item")
                                    {
                                        intIndexCommItem = index;
                                    }
                                }
                                // Alle StateEx einlesen, welche edit sind
                                List<string> lEditStates = new List<string>();
                                // Collects the communication items of all rows whose state is
                                // "edit". The header row is scanned too, but its StateEx cell
                                // holds the column name, so it never matches.
                                foreach (List<string> sndParameterEntry in lProcessedFile.lilisParameterItems)
                                {
                                    if (sndParameterEntry[intIndexStateEx] == "edit")
                                    {
                                        lEditStates.Add(sndParameterEntry[intIndexCommItem]);
                                    }
                                }

                                RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // Both older tables come from the module directory:
                                // OldKTSPP422.xml for the SPP entries and Old422.xml for the
                                // parameter list.
                                Dictionary<string, DB_ENTRY> sppTable = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> sppParaTable = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");

                                List<string> attachedBytesList = new List<string>();
                                Dictionary<string, List<int>> attachedFBs = new Dictionary<string, List<int>>();
                                // Dopplungen löschen
                                for (int i = 0; i < sppParaTable.Count; i++)
                                {
                                    // Entries whose communication item contains '&' are grouped
                                    // under that item with every '&' removed. For example, "&120"
                                    // and "120&" both fall under key "120". Each group keeps its
                                    // table indexes in order.
                                    if (sppParaTable[i].communicationItem.Contains('&'))
                                    {
                                        string keyname = sppParaTable[i].communicationItem.Replace("&", "");
                                        if (!attachedBytesList.Contains(keyname))
                                        {
                                            List<int> dummyList = new List<int>();
                                            dummyList.Add(i);
                                            attachedBytesList.Add(keyname);
                                            attachedFBs.Add(keyname, dummyList);
                                        }
                                        else
                                        {
                                            attachedFBs[keyname].Add(i);
                                        }
                                    }
                                }
                                // Each group outside both consistency-flag lists and without an
                                // edited member is checked. If all its members hold the same value
                                // and the parameter whose id equals the group key differs, that
                                // parameter takes the common value. A group with any edited member
                                // is left untouched.
                                foreach (KeyValuePair<string, List<int>> keyVal in attachedFBs)
                                {
                                    if (!(RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(keyVal.Key) || RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(keyVal.Key)))
                                    {
                                        bool isEdit = false;
                                        for (int i = 0; i < keyVal.Value.Count; i++)
                                        {
                                            //Wenn eines edit ist, dann deaktivieren wir die Kopierfunktion (erstes wäre unverändert solange rechter Parameter inaktiv,
                                            // und zweites wäre durch Lock des Rechten Parameter weggeschützt
                                            if (lEditStates.Contains(sppParaTable[keyVal.Value[i]].Id))
                                            {
                                                isEdit = true;
                                                break;
                                            }
                                        }
                                        if (!isEdit)
                                        {
                                            bool allTheSame = true;
                                            // Neighbours are compared pairwise, which is enough to
                                            // show that all members are equal. A group of one is
                                            // always treated as equal.
                                            for (int i = 0; i < keyVal.Value.Count - 1; i++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(sppParaTable[keyVal.Value[i]].Id)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(sppParaTable[keyVal.Value[i + 1]].Id)].Value)
                                                {
                                                    allTheSame = false;
                                                    break;
                                                }
                                            }
                                            if (allTheSame && (a_data[0].database.currentParameterTable.parameters[int.Parse(keyVal.Key)].Value !=
                                                a_data[0].database.currentParameterTable.parameters[int.Parse(sppParaTable[keyVal.Value[0]].Id)].Value))
                                            {
                                                a_data[0].database.currentParameterTable.parameters[int.Parse(keyVal.Key)].Value =
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(sppParaTable[keyVal.Value[0]].Id)].Value;
                                            }
                                        }
                                    }
                                }
                                // End Dopplungen löschen
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, sppParaTable, lEditStates, a_StructAbbild, sppTable);
                                // The image built from the 422 tables gets its locks computed and
                                // is imported with the current SPP table. The generic
                                // recomputation is then skipped.
                                RENVOTIX_305.RENVOTIXGetVerriegelungen(ref a_StructAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
                            RENVOTIX_305.RENVOTIXGetVerriegelungen(ref a_StructAbbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);
                            a_StructAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                            int nFirmWareVersion;
                            int nFuehlerKanalKonf;
                            int nFuehlerlosigkeitSWG;
                            int nAblInputSigFunktion;

                            // Files without id 8 carry both values packed into item 6. The low
                            // byte goes to parameter 6 and the high byte to parameter 8, so 0x0203
                            // gives 3 and 2. Parameter 9 then runs postRead with the delayed
                            // operations.
                            if (!lIdList.Contains("8"))
                            {
                                // The packed value is read from the loaded file object stored in
                                // the application domain under "TroFile", not from the tree.
                                ushort Value = System.Convert.ToUInt16((AppDomain.CurrentDomain.GetData("TroFile") as CTroFile).parameterData.getByTroItem("6").Value);
                                ushort NewValue1 = (ushort)(Value & 0xff);
                                ushort NewValue2 = (ushort)((Value & 0xff00) >> 8);
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue = NewValue1;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue = NewValue2;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                            }

                            // am Ende Geräteauslesen wird der Anlagenparameter natürlich auch ausgelesen und weil wir vorher die Sonderfunktionen geladen haben,
                            // kann es eine Inkonsistenz mit der Anlagennummer geben, sodass uns diese ungültige Kombination von Anlage und Sonderfunktion angezeigt wird.
                            // deswegen machen wir hier jetzt einen postreadauslesen vom Anlagenparameter.
                            // Dieses Problem stellt sich erst nach dem Laden der GerätePlusSonderfunktionen

                            IBaseParameter lParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                            // Parameters 2, 8, 6 and 5 are read after the split above, so the
                            // shadow Anlage parameter sees the new values. Parameter 4 becomes 1
                            // for firmware 304 or later and 0 otherwise, the same rule
                            // PostReadVersion applies on a read.
                            nFirmWareVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                            nFuehlerKanalKonf = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                            nFuehlerlosigkeitSWG = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                            nAblInputSigFunktion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                            ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4].intValue = nFirmWareVersion >= 304 ? 1 : 0;
                            Utility.SetShadowAnlage(lParameter, nFirmWareVersion, nFuehlerKanalKonf, nFuehlerlosigkeitSWG, nAblInputSigFunktion);

                            // Ablesung setzen: Ist ein Ablesewert in der Folge0 enthalten, der wird mit EAPULS gleichgesetzt
                            IBaseParameter b_enableSchw = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5];
                            IBaseParameter b_ablValue = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6];

                            // Parameters 5 and 6 are made equal. Parameter 5 takes the value of 6
                            // when the file lacks id 8 or when 5 is "0" or "65535"; otherwise 6
                            // takes the value of 5.
                            if (lIdList.Contains("8") == false
                                 || b_enableSchw.Value == "0" || b_enableSchw.Value == "65535"
                               )
                            {
                                b_enableSchw.Value = b_ablValue.Value;
                            }
                            else
                            {
                                b_ablValue.Value = b_enableSchw.Value;
                            }
                        }

                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else if (lApplicationAction == TTV4Action.ImportExport)
                {
                    // Import/export returns before the image for id 9999, the language setup and
                    // the modified-flag handling.
                    SanityCheckGeraetAusgelesen(a_data);
                    return true;
                }
                else if (!isOnlineMode)
                {
                    // Any other action in offline mode recomputes locks, unless a previous handler
                    // already did; in that case only the flag is reset.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
                        RENVOTIX_305.RENVOTIXGetVerriegelungen(ref a_StructAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                }

                // Every branch that did not return early reaches this call, so parameter 9999
                // reflects the tree after the update.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // ============ Init Language-handling ==========================================  

                if (Globals.g_strLangCode == string.Empty)
                {
                    // Language setup runs only while the global language code is still empty. It
                    // stores the application info globally and subscribes to language changes, and
                    // an exception from the subscription is shown in a message box.
                    Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);

                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception eE)
                    {
                        MessageBox.Show(eE.Message + ":\r\n" + eE.StackTrace);
                    }
                }
                // Set after every successful pass through the branches above, so later code can
                // see that an update after upload has run.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex5)
            {
                throw ex5;
            }
            // The modified flag is cleared only if it was clear at entry and became set during
            // this call.
            if ((!origCommSnap && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified()))
            {
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            }
            return true;
        }

        /// <summary>
        /// Resets every hidden parameter (FlagHide set) to its default value. Visible parameters
        /// and non-parameter items are not touched.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem item in a_data)
            {
                if (item is IBaseParameter && ((item.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide))
                {
                    item.Value = item.defaultValue;
                }
            }
            return;
        }

        /// <summary>
        /// Asks for confirmation before a download, with No as the default button, and returns
        /// false on No. On Yes it rebuilds the configuration and writes the function-block bytes
        /// and the hydraulic scheme as hex strings. It also copies the M2 block and the flow-rate
        /// blocks into their target slots, rewrites three number strings and cuts one value down to
        /// its low byte.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string lMessage = "";
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref  lMessage);
            if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(lMessage, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes)
            {
                bool co4_aktiv = true;
                int n;
                float[] fPa = new float[128];

                CDataManager a_CDataList = new CDataManager(a_data);
                CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
                lObj5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                lObj5573_1.ExtractCommonData(ref  a_CDataList);
          
                lObj5573_1.setup_co_daten();

                // ***************************** Anlagenbeschreibung generieren *************************************
                byte[][] nValue = Utility.CreateJaggedArray<byte[][]>(8, 3);
                // The rows of nValue follow this CO order: CO1, CO2, CO4 to CO8, then CO3. Each
                // row takes the first three bytes of that CO's info.
                int[] n_cof = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
                for (n = 0; n < 8; n++)
                {
                    Array.Copy(lObj5573_1.conf.info[n_cof[n]], nValue[n], 3);
                }
                string strEditString = "";
                // Each byte becomes two upper-case hex digits, row by row, giving 48 characters.
                // For example, row bytes 1, 160, 0 give "01A000".
                for (n = 0; n < 8 * 3; n++)// Hex-Wert bilden
                {
                    string sCharacter = "";
                    sCharacter = string.Format("{0:X2}", nValue[n / 3][n % 3]);
                    strEditString = strEditString + sCharacter;
                }
                // Stepping back three items before the write makes the string land three positions
                // behind the current iterator position.
                a_CDataList.MoveIterator(-(3 * 1));
                a_CDataList.AddString(strEditString, 2);
                // Hydraulikschema
                strEditString = "";
                // The hydraulic scheme uses CO9's three bytes, placed in row 0 of nValue. In the
                // loop below n / 3 is always 0, so it yields six hex digits.
                Array.Copy(lObj5573_1.conf.info[CGlobals.CO9], nValue[0], 3);
                for (n = 0; n < 3; n++)// Hex-Wert bilden
                {
                    string sCharacter = "";
                    sCharacter = string.Format("{0:X2}", nValue[n / 3][n % 3]);
                    strEditString = strEditString + sCharacter;
                }
                a_CDataList.AddString(strEditString, 2);
                // zusätzlicher UMschaltzustand
                a_CDataList.MoveIterator(1);
                a_CDataList.AddString(1, 2);

                // ***************************** Parameterwerte je nach Anlagenvariante generieren *************************************
                co4_aktiv = lObj5573_1.WWmitMischer();
                Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", co4_aktiv.ToString());
                int ltest = 0;
                // The nine source values lie 18 items ahead when WWmitMischer is true, otherwise 9
                // ahead. After reading them, stepping back ltest + 9 returns to the block start,
                // where they are written. With ltest 9, for example, the values at offsets 9 to 17
                // are copied to offsets 0 to 8.
                if (co4_aktiv)
                {
                    a_CDataList.MoveIterator(18);
                    ltest = 18;
                }
                else
                {
                    a_CDataList.MoveIterator(9);
                    ltest = 9;
                }
                for (n = 0; n < 9; n++)
                {
                    fPa[n] = (float)a_CDataList.ExtractFloat();
                }
                a_CDataList.MoveIterator(-(ltest + 9));

                for (n = 0; n < 9; n++)
                {
                    a_CDataList.AddString(fPa[n], 2);
                }
                // After nine writes the iterator is at offset 9 of the M2 block. The jump of 18
                // moves it to the start of the flow-rate area, which the code below addresses at
                // offsets 0 to 27.
                a_CDataList.MoveIterator(18);

                bool lFlowRateEnB10W = false;
                bool lFlowRateEnB11W = false;
                bool lFlowRateEnB13W = false;

                bool lFlowRateEnB11 = false;
                bool lFlowRateEnB12 = false;

                // These function blocks decide which four-value blocks feed fPa. fPa[0..3] comes
                // from offset 0 for CO5 block 10 or offset 16 for CO6 block 12. fPa[4..7] comes
                // from offset 4 for CO5 block 11 or offset 12 for CO6 block 11. CO5 block 13,
                // together with block 11, reloads fPa[0..3] from offset 8.
                lFlowRateEnB10W = lObj5573_1.GetInfo(CGlobals.CO5, 10);             
                lFlowRateEnB11W = lObj5573_1.GetInfo(CGlobals.CO5, 11);
                lFlowRateEnB13W = lObj5573_1.GetInfo(CGlobals.CO5, 13);

                lFlowRateEnB11 = lObj5573_1.GetInfo(CGlobals.CO6, 11);
                lFlowRateEnB12 = lObj5573_1.GetInfo(CGlobals.CO6, 12);

                // Each backward step equals its forward step plus the four values read, for
                // example +16, four reads, then -20. Every branch therefore returns to offset 0.
                if (lFlowRateEnB10W)
                {
                    for (n = 0; n < 4; n ++)
                    {
                        fPa[n] = (float)a_CDataList.ExtractFloat();
                    }
                    a_CDataList.MoveIterator(-4);
                }
                else if (lFlowRateEnB12)
                {
                    a_CDataList.MoveIterator(16);
                    for (n = 0; n < 4; n ++)
                    {
                        fPa[n] = (float)a_CDataList.ExtractFloat();
                    }
                    a_CDataList.MoveIterator(-20);
                }

                if (lFlowRateEnB11W)
                {
                    a_CDataList.MoveIterator(4);
                    for (n = 0; n < 4; n ++)
                    {
                        fPa[n+4] = (float)a_CDataList.ExtractFloat();
                    }
                    a_CDataList.MoveIterator(-8);

                    if (lFlowRateEnB13W)
                    {
                        a_CDataList.MoveIterator(8);
                        for (n = 0; n < 4; n ++)
                        {
                            fPa[n] = (float)a_CDataList.ExtractFloat();
                        }
                        a_CDataList.MoveIterator(-12);
                    }
                }
                else if (lFlowRateEnB11)
                {
                    a_CDataList.MoveIterator(12);
                    for (n = 0; n < 4; n ++)
                    {
                        fPa[n+4] = (float)a_CDataList.ExtractFloat();
                    }
                    a_CDataList.MoveIterator(-16);
                }

                // fPa[0..3] are written to offset 20 and fPa[4..7] to offset 24. Each write is
                // followed by a step back to offset 0, so the jump of 28 below is measured from
                // the same base.
                if (lFlowRateEnB10W | lFlowRateEnB12 | lFlowRateEnB13W)
                {
                    a_CDataList.MoveIterator(20);
                    for (n = 0; n < 4; n ++)
                    {
                        a_CDataList.AddString(fPa[n], 2);
                        Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", n, fPa[n]));
                    }
                    a_CDataList.MoveIterator(-24);
                }

                if (lFlowRateEnB11W | lFlowRateEnB11)
                {
                    a_CDataList.MoveIterator(24);
                    for (n = 0; n < 4; n ++)
                    {
                        a_CDataList.AddString(fPa[n+4], 2);
                        Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", n, fPa[n+4]));
                    }
                    a_CDataList.MoveIterator(-28);
                }

                // From offset 28, three strings are rewritten in place. Each is read, upper-cased
                // with every 'P' turned into ',', and written back one step behind, so "1p5"
                // becomes "1,5".
                a_CDataList.MoveIterator(28);
                for (n = 0; n < 3; n ++)
                {
                    strEditString = a_CDataList.ExtractString();
                    strEditString = strEditString.ToUpper();
                    strEditString = strEditString.Replace('P',',');
                    a_CDataList.MoveIterator(-1);
                    a_CDataList.AddString(strEditString, 2);
                    Trace.WriteLine(string.Format("PostEditNumber  {0}", strEditString));
                }
                // Only the low byte of the first value is kept and written over it: 0x1234 becomes
                // 0x34 (52). The second value is read only to move past it, and the step back of
                // two undoes both reads.
                int an01 = a_CDataList.ExtractInt();
                int an02 = a_CDataList.ExtractInt();
                int sh = (byte)an01;
                a_CDataList.MoveIterator(-2);
                a_CDataList.AddString(sh,2);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// After the version is read, this sets parameter 4 (only on a Read action) and replaces
        /// the displayed version text. Versions below 300 are shown as the plain number, so 210
        /// becomes "210". The text is written into the second item after the iterator is reset.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager lCDataList = new CDataManager(a_data);
            int version = lCDataList.ExtractInt();
            string versionString = lCDataList.ExtractString();

            TTV4Action lApplicationAction = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            Trace.WriteLine("PostReadVersion: action " + lApplicationAction.ToString());

            // Parameter 4 changes only on a Read action; other actions leave it as it is.
            IBaseParameter lParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];
            if (lApplicationAction == TTV4Action.Read)
            {
                lParameter.intValue = version >= 304 ? 1 : 0;
            }

            // Früher (vor 200) waren das noch Versionsnummern. Aus Kompatibilitätsgründen geben wir hier die Versionsnummer statt dem reinem Integer im Baum aus
            if (version < 300)
            {
                // Wir übergeben den Integer als String im GUI und überschreiben das hier.
                versionString = version.ToString();
            }

            // These three reads do not affect the result, because InitIterator resets the position
            // immediately after them.
            lCDataList.ExtractInt();
            lCDataList.ExtractInt();
            lCDataList.ExtractInt();
            lCDataList.InitIterator();
            lCDataList.MoveIterator(1);
            lCDataList.AddString(versionString, 2);

            return true;
        }

        /// <summary>
        /// Decodes the function-block hex string found 334 items from the start and loads its first
        /// three bytes into CO9. After recomputing CO data, it writes one value per function block
        /// for CO1, CO2, CO4 to CO7 and CO9, in that order, each preceded by a lock decision.
        /// Sensor data follows after five skipped items, and configuration data is written only in
        /// online mode.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            byte[][] dwBuffer = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] buffer = new char[3];
            CDataManager a_CDataList = new CDataManager(a_data);
            CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
            lObj5573_1.ExtractCommonData(ref  a_CDataList);
            a_CDataList.InitIterator();
            a_CDataList.MoveIterator(334);
            bool downLoad;
            string sFlag = a_CDataList.ExtractString();
            downLoad = a_CDataList.ExtractInt() != 0;
            // The value read from the list is immediately replaced by the online-mode state; the
            // read still advances the iterator past that item.
            downLoad = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", sFlag));
            int dim1 = dwBuffer.Length;
            int dim2 = dwBuffer[0].Length;
            Utility.FillArray2<byte>(dwBuffer, 0, new int[] { 5, 3 });
            // Wert analysieren: 
            int nLength = sFlag.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
            // Each pair of characters is one hex byte, placed three per row: k / 3 picks the row
            // and k % 3 the column. For example, "0A1B2C" gives row 0 = {0x0A, 0x1B, 0x2C}. A
            // trailing odd character is ignored because nLength rounds down.
            for (int k = 0; k < nLength; k++)
            {
                string line = sFlag.Substring(k * 2, 2);
                dwBuffer[k / 3][k % 3] = Convert.ToByte(line, 16);

            }


            // Only row 0 is used here, and it goes to CO9.
            Array.Copy(dwBuffer[0], lObj5573_1.conf.info[CGlobals.CO9], 3);// Array neu rüberkopieren mit neuem Index!!!
            lObj5573_1.setup_co_daten();
            // Writing starts again at the first item. The order of the loops below decides which
            // item receives which function block, so it must match the item list.
            a_CDataList.InitIterator();
            for (int x = CGlobals.F01; x <= CGlobals.F20; x++)// CO1
            {
                // EnableLock receives the negation of GetState for the block, and then AddString
                // writes the block's value and moves on.
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO1, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO1, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F17; x++)// CO2
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO2, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO2, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F21; x++)// CO4
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO4, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO4, x), 2);
            }

            // CO5 starts at F00 instead of F01, so it occupies one more item than the range of its
            // last block number suggests.
            for (int x = CGlobals.F00; x <= CGlobals.F23; x++)// CO5
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO5, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO5, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F12; x++)// CO6
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO6, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO6, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F22; x++)// CO7
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", x, lObj5573_1.GetInfoInt(CGlobals.CO7, x)));
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO7, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO7, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F22; x++)// CO9
            {
                Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", x, lObj5573_1.GetInfoInt(CGlobals.CO9, x)));

                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO9, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO9, x), 2);

            }

            // Five items separate the last CO9 block from the sensor data.
            a_CDataList.MoveIterator(5);
            lObj5573_1.UpdateFuehlerData(ref a_CDataList);

            if (downLoad)
            {
                lObj5573_1.UpdateConfData(ref a_CDataList);
            }

            return (true);
        }

        /// <summary>
        /// Works like PostEditFBArrayEx_210 with two differences. The hex string fills eight rows,
        /// which go to CO1, CO2, CO4 to CO8 and CO3 in the order of lN_CO, the same order
        /// CheckBeforeDownload_190 uses to build the string. Configuration data is written when the
        /// integer after the flag string is nonzero.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            byte[][] dwBuffer = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] buffer = new char[3];

            CDataManager a_CDataList = new CDataManager(a_data);

            CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
            lObj5573_1.ExtractCommonData(ref  a_CDataList);


            a_CDataList.InitIterator();
            a_CDataList.MoveIterator(334);

            bool downLoad;
            string sFlag = a_CDataList.ExtractString();

            downLoad = a_CDataList.ExtractInt() != 0;
            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", sFlag));

            int dim1 = dwBuffer.Length;
            int dim2 = dwBuffer[0].Length;
            Utility.FillArray2<byte>(dwBuffer, 0, new int[] { 8, 3 });

            // Wert analysieren: 
            int nLength = sFlag.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));

            // 48 hex digits give 24 bytes, three per row across rows 0 to 7. More digits would
            // index past row 7 and throw.
            for (int k = 0; k < nLength; k++)
            {
                string line = sFlag.Substring(k * 2, 2);
                dwBuffer[k / 3][k % 3] = Convert.ToByte(line, 16);
            }
            int[] lN_CO = {CGlobals.CO1,CGlobals.CO2,	CGlobals.CO4,CGlobals.CO5,
                CGlobals.CO6,CGlobals.CO7,	CGlobals.CO8,CGlobals.CO3};

            // Row i goes to CO lN_CO[i]; for example, row 7 (hex digits 43 to 48) goes to CO3.
            for (int i = 0; i < 8; i ++)
            {
                Array.Copy(dwBuffer[i], lObj5573_1.conf.info[lN_CO[i]], 3);
            }
            lObj5573_1.setup_co_daten();
            a_CDataList.InitIterator();
            for (int x = CGlobals.F01; x <= CGlobals.F20; x++)// CO1
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO1, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO1, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F17; x++)// CO2
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO2, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO2, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F21; x++)// CO4
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO4, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO4, x), 2);
            }

            for (int x = CGlobals.F00; x <= CGlobals.F23; x++)// CO5
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO5, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO5, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F12; x++)// CO6
            {
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO6, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO6, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F22; x++)// CO7
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", x, lObj5573_1.GetInfoInt(CGlobals.CO7, x)));
                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO7, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO7, x), 2);
            }

            for (int x = CGlobals.F01; x <= CGlobals.F22; x++)// CO9
            {
                Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", x, lObj5573_1.GetInfoInt(CGlobals.CO9, x)));

                a_CDataList.EnableLock(!lObj5573_1.GetState(CGlobals.CO9, x));
                a_CDataList.AddString(lObj5573_1.GetInfoInt(CGlobals.CO9, x), 2);

            }

            a_CDataList.MoveIterator(5);
            lObj5573_1.UpdateFuehlerData(ref a_CDataList);

            if (downLoad)
            {
                lObj5573_1.UpdateConfData(ref a_CDataList);
            }

            return true;
        }


        //Called for AnaBin Parameter
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Merges the global SonderFlags in item 0 into the SonderFlags in item 1, then writes
            // the result back to item 1 and to CGlobals.g_intSonderFlags_200. With no global
            // flags, bit 5 (value 32) is cleared and the other bits are kept. Otherwise the global
            // flags are ORed in.
            int intSoFlag;

            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            int nGlobaleSonderFlags = a_CDataList.ExtractInt();
            int intSoFlags = a_CDataList.ExtractInt();

            if (nGlobaleSonderFlags == 0)
            {
                // Examples: global 0 with flags 0x25 gives 0x05; global 0 with 0x05 stays 0x05;
                // global 0x20 with 0x05 gives 0x25.
                if ((intSoFlags & 32) == 0)
                {
                    intSoFlag = intSoFlags | nGlobaleSonderFlags;
                }
                else
                {
                   intSoFlag = intSoFlags & ~32; 
                }
                intSoFlags = intSoFlag;
            }
            else
            {
                intSoFlag = intSoFlags | nGlobaleSonderFlags;
                intSoFlags = intSoFlag;
            }

            string sTestMessage;
            sTestMessage = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nGlobaleSonderFlags, intSoFlags);

            // One step back after the two reads makes the result overwrite item 1.
            a_CDataList.MoveIterator(-1);
            a_CDataList.AddString(intSoFlags, 2);

            CGlobals.g_intSonderFlags_200 = intSoFlags;

            return true;
        }

        //BE-Sonderfunktionen
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Spreads single bits of item 0 over the following items as 0 or 1. Through nFlagInt,
            // index 9 is bit 8, index 16 is bit 14 and index 10 is bit 9. One item is then
            // skipped, bit 8 is written again, and bits 12 (4096) and 13 (8192) follow. For
            // example, 0x1100 writes 1, 0, 0, skip, 1, 1, 0.
            int[] nFlagInt = {0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14};

            CDataManager a_CDataList = new CDataManager(a_data);

            a_CDataList.InitIterator();

            int intBezugZust = a_CDataList.ExtractInt();
            string sIntBezugZust = string.Format("{0:X2}", intBezugZust);
            a_CDataList.AddString(((intBezugZust & (1 << nFlagInt[9])) != 0) ? 1 : 0, 2);
            a_CDataList.AddString(((intBezugZust & (1 << nFlagInt[16])) != 0) ? 1 : 0, 2);
            a_CDataList.AddString(((intBezugZust & (1 << nFlagInt[10])) != 0) ? 1 : 0, 2);
            a_CDataList.MoveIterator(1);
            a_CDataList.AddString(((intBezugZust & (1 << nFlagInt[9])) != 0) ? 1 : 0, 2);
            a_CDataList.AddString(((intBezugZust & 4096) != 0) ? 1 : 0, 2);
            a_CDataList.AddString(((intBezugZust & 8192) != 0) ? 1 : 0, 2);

            return true;
        }

        //Hide M3-Pa
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Shows a choice dialog for the value in item 0, with options taken from text/value
            // pairs later in the list. Items are read in a fixed order: 0 value, 2 text, 3 bit
            // number, 4 enable mask, 6 SonderFlags 2. From version 200, a choice of 0 sets bit 0
            // of the SonderFlags 2 and opens a second dialog for bit lBitNum of the mask, while
            // any other choice clears bit 0.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            string sIntBezugZust = string.Format("{0}", a_CDataList.GetCount());

            CComboEditDlg lDlg = new CComboEditDlg();
            string sDataItem = a_CDataList.ExtractString();
            a_CDataList.ExtractString();
            // The version comes from the database's version table. Item 1 is read only to move
            // past it.
            string lVersion = (a_applicationInfo.getDatabase() as CBaseDatabase).versionTable.currentVersionNr.ToString();
            string szText = a_CDataList.ExtractString();

            int lBitNum = a_CDataList.ExtractInt();

            int lEnableMask = a_CDataList.ExtractInt();

            int lAn02 = a_CDataList.ExtractInt();

            string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = a_CDataList.ExtractInt();
            string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int iCount = 0;
            string lsText = null, sData = null;
            bool bFound = false;
            // Before version 200, four more items are skipped, so the options start at item 11
            // instead of 7. Both branches read two text/value pairs (iCount 4, then 2). A
            // duplicate text is silently ignored here, while from version 200 on it shows a
            // message box.
            if (int.Parse(lVersion) < 200)
            {
                a_CDataList.MoveIterator(4);
                iCount = 4;
                while (iCount != 0)
                {
                    lsText = a_CDataList.ExtractString();
                    sData = a_CDataList.ExtractString();
                    try
                    {
                        lDlg.m_dataMap.Add(lsText, sData);
                        if (String.Compare(sData, sDataItem) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }

                    iCount = iCount - 2;
                }

                // A value not found among the options must still parse as an integer, or int.Parse
                // throws.
                if (!bFound)
                {
                    int.Parse(sDataItem);
                }

                lDlg.m_strChoice = string.Format("{0}", sDataItem);
                lDlg.m_strText = string.Format("{0}", szText);
                lDlg.ShowDialog();
                if (lDlg.DialogResult.GetValueOrDefault())
                {
                    sDataItem = string.Format("{0}", lDlg.m_strChoice);
                }
            }
            else // FW Version >= 200
            {
                iCount = 4;
                while (iCount != 0)
                {
                    lsText = a_CDataList.ExtractString();
                    sData = a_CDataList.ExtractString();

                    try
                    {
                        lDlg.m_dataMap.Add(lsText, sData);
                        if (String.Compare(sData, sDataItem) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException e)
                    {
                        MessageBox.Show(e.Message + ": " + e.StackTrace);
                    }

                    iCount = iCount - 2;
                }

                lDlg.m_strChoice = string.Format("{0}", sDataItem);
                lDlg.m_strText = string.Format("{0}", szText);
                lDlg.ShowDialog();
                if (lDlg.DialogResult.GetValueOrDefault())
                {
                    sDataItem = string.Format("{0}", lDlg.m_strChoice);
                    // A nonzero choice clears bit 0 of the SonderFlags 2. A choice of 0 sets it
                    // and goes on to the enable-bit dialog.
                    if (int.Parse(sDataItem) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 & ~(1 << 0);
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 | (1 << 0);  // Heizung - Flag muss gesetzt werden

                        // The second dialog starts on the current state of bit lBitNum. With
                        // lBitNum 3 and mask 0x0008 it shows "1", and choosing "0" writes mask
                        // 0x0000 to item 4.
                        string sEnable = string.Format("{0}", ((lEnableMask & (1 << lBitNum)) != 0) ? 1 : 0);

                        string sLogging;
                        sLogging = string.Format("{0}  {1:X4}", sEnable, lEnableMask);

                        iCount = 4;
                        bFound = false;

                        // A new dialog is used for the enable choice. Its options are the next two
                        // text/value pairs in the list.
                        lDlg = new CComboEditDlg();
                        lDlg.m_dataMap.Clear();

                        while (iCount != 0)
                        {
                            lsText = a_CDataList.ExtractString();
                            sData = a_CDataList.ExtractString();

                            try
                            {
                                lDlg.m_dataMap.Add(lsText, sData);
                                if (String.Compare(sData, sEnable) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (ArgumentException e)
                            {
                                MessageBox.Show(e.Message + ": " + e.StackTrace);
                            }

                            iCount = iCount - 2;
                        }

                        lDlg.m_strChoice = string.Format("{0}", sEnable);
                        lDlg.m_strText = string.Format("{0}", szText);
                        lDlg.ShowDialog();
                        if (lDlg.DialogResult.GetValueOrDefault())
                        {
                            sEnable = string.Format("{0}", lDlg.m_strChoice);
                            string.Format("user choice={0}", sEnable);

                            if (int.Parse(sEnable) != 0)
                            {
                                lEnableMask = lEnableMask | (1 << lBitNum);
                            }
                            else
                            {
                                lEnableMask = lEnableMask & ~(1 << lBitNum);
                            }

                            // The mask is written back to item 4, the position it was read from.
                            a_CDataList.InitIterator();
                            a_CDataList.MoveIterator(4); // Offset = "Bitmaske für Heizmenge/-Leistung"
                            a_CDataList.AddString(lEnableMask, 2);
                        }
                    }
                }
            }

            // If each write advances the iterator by one, the skip of five after writing item 0
            // puts the SonderFlags 2 back at item 6, where they were read.
            a_CDataList.InitIterator();
            a_CDataList.AddString(sDataItem, 2);
            a_CDataList.MoveIterator(5);
            a_CDataList.AddString(CGlobals.g_intSonderFlags2_200, 2);
            string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }

        //Hide M3-Pa
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Turns the raw value in item 0 into its display text by searching text/value pairs.
            // Items 1 and 2 are passed over, and before version 200 four more. At most two pairs
            // are examined. Without a match the raw value is returned unchanged, and the icon
            // index is always -1.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            string sValue = a_CDataList.ExtractString();
            a_CDataList.ExtractString();
            string lVersion = (a_applicationInfo.getDatabase() as CBaseDatabase).versionTable.currentVersionNr.ToString();
            string formatter1 = string.Format("Value To Convert({0}", sValue);
            int iCount = a_CDataList.GetCount();
            a_CDataList.MoveIterator(1);
            if (int.Parse(lVersion) < 200)
            {
                a_CDataList.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }
            string lsText = "";
            string sRaw = "";
            bool bFound = false;
            while (iCount != 0)
            {
                lsText = a_CDataList.ExtractString();
                sRaw = a_CDataList.ExtractString();
                if (sRaw.CompareTo(sValue) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount = iCount - 2;
            }

            if (bFound)
            {
                string formatter3 = string.Format("Value({0})   {1} --> {2}", sValue, lsText, sRaw);
                sValue = lsText;
            }

            TConvertInResult result = default(TConvertInResult);
            result.Value = sValue;
            result.iconIndex = -1;
            return result;
        }

        //Hide M3-Pa (unused)
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Reverse of ConvertSchleichMengBegrToProcessed. It looks up the display text in item
            // 0 among the same pairs and returns the matching raw value, or the input unchanged
            // when no text matches.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            string sValue = a_CDataList.ExtractString();
            a_CDataList.ExtractString();
            string lVersion = (a_applicationInfo.getDatabase() as CBaseDatabase).versionTable.currentVersionNr.ToString();
            string formatter1 = string.Format("Value To Convert({0}", sValue);
            int iCount = a_CDataList.GetCount();

            a_CDataList.MoveIterator(1);

            if (int.Parse(lVersion) < 200)
            {
                a_CDataList.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }

            string sProcessed = "";
            string sRaw = "";
            bool bFound = false;
            while (iCount != 0)
            {
                sProcessed = a_CDataList.ExtractString();
                sRaw = a_CDataList.ExtractString();
                if (sProcessed.CompareTo(sValue) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount = iCount - 2;
            }

            string formatter3 = string.Format(" Reverse Value({0})  {1} --> {2}", sValue, sProcessed, sRaw);

            if (bFound)
            {
                sValue = sRaw;
            }

            return sValue;
        }

        /// <summary>
        /// Sets or clears bit 1 (value 2) of the SonderFlags from the choice. A nonzero choice
        /// clears it and a choice of 0 sets it: choice 0 with 0x05 gives 0x07, and choice 1 with
        /// 0x07 gives 0x05. The result goes to CGlobals.g_intSonderFlags_200 before CO data is
        /// recomputed, and is written one item further on afterwards.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
            lObj5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            lObj5573_1.ExtractCommonData(ref  a_CDataList);

            int lChoice = a_CDataList.ExtractInt();
            int lSpecFlags = a_CDataList.ExtractInt();

            if (lChoice != 0)
            {
                if ((lSpecFlags & 2) == 0)
                {
                    // ORing 0 changes nothing, so a nonzero choice with bit 1 already clear keeps
                    // the flags as they are.
                    lSpecFlags = lSpecFlags | 0;
                }
                else
                {
                    lSpecFlags = lSpecFlags & ~2; // Bit zurücksetzen
                }
            }
            else
            {
                lSpecFlags = lSpecFlags | 2; // Bit rübersetzen
            }

            CGlobals.g_intSonderFlags_200 = lSpecFlags;

            lObj5573_1.setup_co_daten();
            lObj5573_1.UpdateCommonData(ref a_CDataList);

            a_CDataList.MoveIterator(1);
            a_CDataList.AddString(lSpecFlags, 2);

            return true;
        }

        //Hide M3-Pa
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Applies the choice in item 1 to a run of items and to bit lBitNum of the enable
            // mask. The items read are: 1 choice, 3 bit number, 4 mask, 5 limit, 6 number of items
            // to fill. From version 200, a choice of 0 returns at once, and any other choice is
            // replaced by the current mask bit, so the mask keeps its value. Only older versions
            // let the choice set or clear the bit.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            // The float read only moves the iterator past item 0. The version itself comes from
            // the database.
            float lVersionNr = (float)a_CDataList.ExtractFloat();
            lVersionNr = (a_applicationInfo.getDatabase() as CBaseDatabase).versionTable.currentVersionNr;

            int lChoice = a_CDataList.ExtractInt();
            if (lChoice == 0 && lVersionNr >= 200)
            {
                return true;
            }

            a_CDataList.MoveIterator(1);
            int lBitNum = a_CDataList.ExtractInt();
            int lEnableMask = a_CDataList.ExtractInt();
            int lBegrenzung = a_CDataList.ExtractInt();
            int lItemCount = a_CDataList.ExtractInt();

            if (lVersionNr >= 200)
            {
                lChoice = (lEnableMask & (1 << lBitNum)) != 0 ? 1 : 0;
            }

            if (lItemCount != 0)
            {
                string formatter2 = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, lChoice);
            }

            // Writes the choice into lItemCount items directly after the count item; a count of 3
            // fills items 7, 8 and 9.
            for (int x = 0; x < lItemCount; x++)
            {
                a_CDataList.AddString(lChoice, 2);
            }

            if (lChoice == 0)
            {
                lEnableMask = lEnableMask & ~(1 << lBitNum); // das Bit rücksetzen
            }
            else
            {
                lEnableMask = lEnableMask | (1 << lBitNum);
            }

            // Item 2 then receives the bit as 0 or 1. If each write advances by one, the following
            // skip of one lands on item 4 for the mask.
            a_CDataList.InitIterator();
            a_CDataList.MoveIterator(2);
            a_CDataList.AddString(((lEnableMask & (1 << lBitNum)) != 0) ? 1 : 0, 2);
            a_CDataList.MoveIterator(1);
            a_CDataList.AddString(lEnableMask, 2);
            a_CDataList.MoveIterator(2);
            string formatter3 = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", lEnableMask, lChoice);

            return true;
        }

        //Called for SpecialFunction
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Updates the special-function flags in item 0 from the database user level. For
            // levels 1 and 3, g_intExtKurzAdap_200 becomes 1 and is ORed in as bit 0. For other
            // levels it becomes 0, and the flags keep their bits. Bit 5 of the original flags (0
            // or 32) is written to item 2, and the flags to item 0.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            int lSFKT = a_CDataList.ExtractInt();
            int lUserLevel = a_CDataList.ExtractInt();
            // The user level read from the list is replaced by the database user level; the read
            // only advances the iterator.
            lUserLevel = a_applicationInfo.getDatabase().userLevel;
            int nLast = (lSFKT & 32) != 0 ? 32 : 0;

            switch (lUserLevel)
            {
                case 1:
                case 3:
                    CGlobals.g_intExtKurzAdap_200 = 1;
                    break;
                default:

                    // wenn nicht Installateur und nicht Experte, dann automatisch die Extremschnellanhebung aus
                    CGlobals.g_intExtKurzAdap_200 = 0;
                    break;
            }
            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                lSFKT = lSFKT | CGlobals.g_intExtKurzAdap_200;
            }
            a_CDataList.AddString(nLast, 2);
            a_CDataList.InitIterator();
            a_CDataList.AddString(lSFKT, 2);

            return true;
        }

        //Umschaltung des WMZ1 Tarife
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Maps manual tariff switch values back to automatic: 129 or 130 become 128, and 1 or
            // 2 become 0, each overwriting item 0. Every other value is stored in
            // CGlobals.g_intTarifUmSchaltung_200 exactly as read.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            CGlobals.g_intTarifUmSchaltung_200 = a_CDataList.ExtractInt();
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                // wieder nur automatische Umschaltung des WMZ1-Tarifs
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                // One step back undoes the read, so the write hits item 0.
                a_CDataList.MoveIterator(-1);
                a_CDataList.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                // Betriebsweisenumschaltung Thermostat: wieder nur automatische Umschaltung des WMZ1-Tarifs
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                a_CDataList.MoveIterator(-1);
                a_CDataList.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        //NO SONDERFUNKTION
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads item 0 and changes nothing; the result is always true.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            a_CDataList.ExtractString();
            return true;
        }
  
        /// <summary>
        /// Stores item 0 as SonderFlags 2 and writes only its bit 0 to item 1, so 0x0B gives 1 and
        /// 0x0A gives 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            CGlobals.g_intSonderFlags2_200 = a_CDataList.ExtractInt();
            a_CDataList.AddString(CGlobals.g_intSonderFlags2_200 & (1 << 0), 2);
            return true;
        }

        /// <summary>
        /// Stores the start and stop times globally. EnableLock is called with true when they
        /// differ and false when they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            CGlobals.g_intStartZeit_200 = a_CDataList.ExtractInt();
            CGlobals.g_intStopZeit_200 = a_CDataList.ExtractInt();
            a_CDataList.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return true;
        }

        /// <summary>
        /// A nonzero item 0 selects g_intDurchflussGrenzWertHk_200, and zero selects
        /// g_intLeistungGrenzWertHk_200. The value is cut toward zero when stored, so 12.9 becomes
        /// 12.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            int noAM = a_CDataList.ExtractInt();
            double dGrenzWert = a_CDataList.ExtractFloat();
            if (noAM != 0)
            {
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dGrenzWert;
            }
            else
            {
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dGrenzWert;
            }

            return true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the same item layout. Item 0 is
        /// read as a float and compared with 200, and item 1 as a flag. A nonzero flag from 200 on
        /// returns at once; otherwise the mask bit (from 200) or item 1 is written to the following
        /// items. Item 2, the mask at item 4 and the limit at item 5 are then written back.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            float lDisplay = (float)a_CDataList.ExtractFloat();
            int nReadOnly = a_CDataList.ExtractInt();
            if (nReadOnly != 0 && lDisplay >= 200)
            {
                return true;
            }
            a_CDataList.MoveIterator(1);

            int lBitNum = a_CDataList.ExtractInt();
            int lEnableMask = a_CDataList.ExtractInt();
            int lBegrenzung = a_CDataList.ExtractInt();
            int lItemCount = a_CDataList.ExtractInt();
            if (lDisplay >= 200)
            {
                nReadOnly = ((lEnableMask & (1 << lBitNum)) != 0) ? 1 : 0;
            }

            if (lItemCount != 0)
            {
                string formatter2 = string.Format("PostEditSchleichMengBegr {0} value {1}", 
                    Enumerable.Count<ITreeItem>(a_data), nReadOnly);
            }

            for (int x = 0; x < lItemCount; x++)
            {
                a_CDataList.AddString(nReadOnly, 2);
            }

            if (nReadOnly == 0)
            {
                lEnableMask = lEnableMask & ~(1 << lBitNum); //das Bit rücksetzen
            }
            else
            {
                lEnableMask = lEnableMask | (1 << lBitNum);
            }

            a_CDataList.InitIterator();

            a_CDataList.MoveIterator(2);

            a_CDataList.AddString(((lEnableMask & (1 << lBitNum)) != 0) ? 1 : 0, 2);
            a_CDataList.MoveIterator(1);
            a_CDataList.AddString(lEnableMask, 2);
            a_CDataList.AddString(lBegrenzung, 2);


            string formatter3 = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", lEnableMask, nReadOnly);

            return true;
        }

        /// <summary>
        /// Recomputes common data, then keeps only the low four bits of the reading mode, so 0x23
        /// becomes 3. EnableLock is called with true unless the card number is 2, the mode is 1 and
        /// CO6 block F10 is active. Any exception shows a message box and returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager a_CDataList = new CDataManager(a_data);

                CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
                lObj5573_1.ExtractCommonData(ref  a_CDataList);
                lObj5573_1.setup_co_daten();
                lObj5573_1.UpdateCommonData(ref a_CDataList);

                int nCardNr = a_CDataList.ExtractInt();
                int nReadingMode = a_CDataList.ExtractInt();

                nReadingMode &= 0x0f;

                // One step back makes the masked mode overwrite the item it was read from.
                a_CDataList.MoveIterator(-1);
                a_CDataList.AddString(nReadingMode, 0, 16388);
                a_CDataList.EnableLock(nCardNr != 2 || nReadingMode != 0x1 || !lObj5573_1.GetInfo(CGlobals.CO6, CGlobals.F10));
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("PostEditWMZ1ReadingMode_190: " + e.Message);
                return false;
            }
        }

        //Called for WMZ1 TarUmSchaltung
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // For an import (nonzero item 0), the tariff and the switch value are ORed as bytes
            // and written over the switch item: tariff 1 with switch 128 gives 129. Otherwise the
            // mapping of PostWriteWMZ1TarUmSchaltung_200 applies, turning 129 or 130 into 128 and
            // 1 or 2 into 0. Any exception shows a message box and returns false.
            try
            {
                CDataManager a_CDataList = new CDataManager(a_data);
                a_CDataList.InitIterator();

                bool isImport = a_CDataList.ExtractInt() != 0;
                int nTarif = a_CDataList.ExtractInt();
                int nTarXChange = a_CDataList.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nTarXChange;

                if (isImport)
                {
                    // The byte casts keep only the low eight bits of each operand before the OR.
                    nTarXChange = (byte)nTarif | (byte)CGlobals.g_intTarifUmSchaltung_200;

                    a_CDataList.MoveIterator(-1);
                    a_CDataList.AddString(nTarXChange, 2);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        // wieder nur automatische Umschaltung des WMZ1-Tarifs
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        a_CDataList.MoveIterator(-1);
                        a_CDataList.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        // Betriebsweisenumschaltung Thermostat: wieder nur automatische Umschaltung des WMZ1-Tarifs
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        a_CDataList.MoveIterator(-1);
                        a_CDataList.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + e.Message);
                return false;
            }
        }

        //Called for FlowRate
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // When online, or when the download flag is zero, it reads eight flow-rate values 20
            // items ahead and stores values 1 and 5 as the power and flow limits. It then copies
            // the values into the blocks selected by the CO5 and CO6 function blocks, the reverse
            // of the selection in CheckBeforeDownload_190. Otherwise it only traces the flags.
            bool lFlowRateEnB10W = false;
            bool lFlowRateEnB11 = false;
            bool lFlowRateEnB11W = false;
            bool lFlowRateEnB12 = false;
            bool lFlowRateEnB13W = false;
            bool lDownload = false;

            int n;
            double[] x = new double[8];

            CDataManager a_CDataList = new CDataManager(a_data);
            CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
            lObj5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            lObj5573_1.ExtractCommonData(ref  a_CDataList);

            lObj5573_1.setup_co_daten();
            lFlowRateEnB10W = lObj5573_1.GetInfo(CGlobals.CO5, 10);
            lFlowRateEnB11W = lObj5573_1.GetInfo(CGlobals.CO5, 11);
            lFlowRateEnB13W = lObj5573_1.GetInfo(CGlobals.CO5, 13);
            lFlowRateEnB11 = lObj5573_1.GetInfo(CGlobals.CO6, 11);
            lFlowRateEnB12 = lObj5573_1.GetInfo(CGlobals.CO6, 12);

            a_CDataList.ExtractInt();

            bool lOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            lDownload = a_CDataList.ExtractInt() != 0;
            // Prüfen ob Datei geladen oder online ausgelesen wird

            if (lOnlineMode | !lDownload)
            {
                // The source values sit 20 items past the download flag. Stepping back 28 after
                // the eight reads returns to the first target block.
                a_CDataList.MoveIterator(20);

                for (n = 0; n < 8; n++)
                {
                    x[n] = (float)a_CDataList.ExtractFloat(); // für jeden Geber einen Wert bilden
                    Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", n, x[n]));

                }

                // Read Grenzlast DHW and Heat
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)x[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)x[5];

                // Each target block holds four items. Offset 0 gets x[0..3] for CO5 block 10, and
                // offset 4 gets x[4..7] for CO5 block 11. Offset 8 gets x[0..3] when CO5 block 13
                // is set as well, and offset 12 gets x[4..7] for CO6 block 11 only without CO5
                // block 11.
                a_CDataList.MoveIterator(-28);  // zurück
                if (lFlowRateEnB10W)
                {
                    for (n = 0; n < 4; n++)
                    {
                        a_CDataList.AddString(x[n], 2);
                    }
                    a_CDataList.MoveIterator(-4);  // zurück
                }

                if (lFlowRateEnB11W)
                {
                    a_CDataList.MoveIterator(4);
                    for (n = 0; n < 4; n++)
                    {
                        a_CDataList.AddString(x[n + 4], 2);
                    }
                    a_CDataList.MoveIterator(-8);  // zurück

                    if (lFlowRateEnB13W)
                    {
                        a_CDataList.MoveIterator(8);
                        for (n = 0; n < 4; n++)
                        {
                            a_CDataList.AddString(x[n], 2);
                        }
                        a_CDataList.MoveIterator(-12);  // zurück
                    }
                }
                else if (lFlowRateEnB11)
                {
                    // Sekundärkreis CO6 nur anzeigen, wenn Primkärkreis nicht angezeigt wird
                    a_CDataList.MoveIterator(12);
                    for (n = 0; n < 4; n++)
                    {
                        a_CDataList.AddString(x[n + 4], 2);
                    }
                    a_CDataList.MoveIterator(-16);  // zurück
                }
            }
            else
            {
                Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", lFlowRateEnB10W, lFlowRateEnB11W, lFlowRateEnB11, lFlowRateEnB12, lDownload));

            }
            return true;
        }

        //Called for WMZ1ModelCode
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Recomputes common data first. A card number outside 2 to 5 is then replaced: the
            // reading mode is written to item 142 and used as the card number. EnableLock is
            // called with true unless the card is 2, the value at item 145 is 1 and CO6 block F10
            // is active. Any exception shows a message box and returns false.
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager a_CDataList = new CDataManager(a_data);

                CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
                lObj5573_1.ExtractCommonData(ref  a_CDataList);
                lObj5573_1.setup_co_daten();
                lObj5573_1.UpdateCommonData(ref a_CDataList);

                int nCardNr = a_CDataList.ExtractInt();
                int nReadingMode = a_CDataList.ExtractInt();

                if (nCardNr < 2 || nCardNr > 5)
                {
                    a_CDataList.InitIterator();
                    a_CDataList.MoveIterator(142);
                    a_CDataList.AddString(nReadingMode, 2, 1);
                    nCardNr = nReadingMode;
                }

                a_CDataList.InitIterator();
                a_CDataList.MoveIterator(143);
                a_CDataList.MoveIterator(2);
                int n2 = a_CDataList.ExtractInt();
                a_CDataList.EnableLock(nCardNr != 2 || n2 != 0x1 || !lObj5573_1.GetInfo(CGlobals.CO6, CGlobals.F10));
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("PostEditWMZ1ModelCode_190: " + e.Message);
                return false;
            }
        }

        //Called for M2-Parameter
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Copies nine M2 parameters between blocks, depending on direction and WWmitMischer.
            // For a download, the block 18 items ahead (with mixer) or 9 ahead is copied to the
            // first block. Otherwise the first block is copied to offset 18 with mixer or to
            // offset 9 without, since the nine reads already end at offset 9.
            bool co4_aktiv = true;
            int n;
            float[] fPa = new float[9];

            CDataManager a_CDataList = new CDataManager(a_data);
            CObject5573_1_210 lObj5573_1 = new CObject5573_1_210();
            lObj5573_1.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            lObj5573_1.ExtractCommonData(ref  a_CDataList);
            lObj5573_1.setup_co_daten();

            lObj5573_1.GetInfo(CGlobals.CO9, CGlobals.F08);  // Mischer-Heizung CO9 in Anlage 40
            co4_aktiv = lObj5573_1.WWmitMischer();

            bool lOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            bool lDownload = a_CDataList.ExtractInt() != 0;

            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", co4_aktiv.ToString());

            int ltest = 0;
            if (lDownload)
            {
                if (co4_aktiv)
                {
                    a_CDataList.MoveIterator(18);
                    ltest = 18;
                }
                else
                {
                    a_CDataList.MoveIterator(9);
                    ltest = 9;
                }
                for (n = 0; n < 9; n++)
                {
                    fPa[n] = (float)a_CDataList.ExtractFloat();
                }
                a_CDataList.MoveIterator(-(ltest + 9));

                for (n = 0; n < 9; n++)
                {
                    a_CDataList.AddString(fPa[n], 2);
                }
            }
            else
            {
                for (n = 0; n < 9; n ++)
                {
                    fPa[n] = (float)a_CDataList.ExtractFloat();
                }
                if (co4_aktiv)
                {
                    a_CDataList.MoveIterator(9);
                }
                else
                {
                    a_CDataList.MoveIterator(0);
                }
                for (n = 0; n < 9; n ++)
                {
                    a_CDataList.AddString(fPa[n], 2);
                }
            }

            return true;
        }

        //Called for AnaBin
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Does nothing and always returns true.
            return true;
        }

        //Called for Vorrang
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            //Text Tabelle
            Dictionary<string, string> sOptions = new Dictionary<string, string> {
                { "1", "RK1" },// Bit 0
                { "2", "RK2" },// Bit 1
                { "3", "RK1 + RK2" },// Bit 0+1
                { "4", "RK3" },// Bit 2

                { "5", "RK1 + RK3" },// Bit0+2
                { "6", "RK2 + RK3" },// Bit1+2
                { "7", "RK1 + RK2 + RK3" },// Bit 0+1+2

               { "8", "TWW" },// Bit 3
               { "9", "RK1 + TWW" },// Bit 0+3
               { "10", "RK2 + TWW" },// Bit 1+3
               { "11", "RK1 + RK2 + TWW" }, // Bit 0+1+3
               { "12", "RK3 + TWW" },// Bit 2+3
               { "13", "RK1 + RK3 + TWW" },// Bit 0+2+3
               { "14", "RK2 + RK3 + TWW" },// Bit 1+2+3
               { "15", "RK1 + RK2 + RK3 + TWW" }, // Bit 0+1+2+3
            };
            // Offers only the Vorrang values allowed by the enable mask from
            // RENVOTIXRangeVorrangRegelkreisBestimmen. A value i is listed when it is nonzero and
            // uses no bit outside the mask; mask 5 lists 1 (RK1), 4 (RK3) and 5 (RK1 + RK3). The
            // mask must stay within 15, because sOptions holds only keys 1 to 15. The choice is
            // written to item 0; cancelling keeps the current value.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            string szStateEx = a_CDataList.ExtractString();

            int nEnableMask = 0;

            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
            RENVOTIX_305.RENVOTIXRangeVorrangRegelkreisBestimmen(ref a_StructAbbild, ref nEnableMask);
        
            CComboEditDlg lDlg = new CComboEditDlg();

            // i runs from 0 up to the mask inclusive. The first test drops 0, and the second drops
            // any i with a bit outside the mask.
            for (int i = 0; i <= nEnableMask; i++)
            {
                if (((i & nEnableMask) > 0) && ((i & (~nEnableMask)) == 0))
                {
                    lDlg.m_dataMap.Add(sOptions[i.ToString()], i.ToString());
                }
            }

            lDlg.m_strChoice = string.Format("{0}", szStateEx);
            lDlg.m_strText = string.Format("{0}", a_data[0].name);
            if (lDlg.ShowDialog().GetValueOrDefault())
            {
                szStateEx = string.Format("{0}", lDlg.m_strChoice);
            }

            // One step back after the single read makes the write land on item 0.
            a_CDataList.MoveIterator(-1);
            a_CDataList.AddString(szStateEx, 2);

            return true;
        }

        /// <summary>
        /// Finds the display text for the raw value in item 0 among text/value pairs from item 2
        /// on, scanning count - 2 items in pairs. Without a match the text "Rk1" is returned. On an
        /// exception a message box appears and the value stays unset. The icon index always comes
        /// from item 1.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            TConvertInResult result = default(TConvertInResult);
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                a_CDataList.InitIterator();
                string sValue = a_CDataList.ExtractString();
                string tempName = a_CDataList.ExtractString();
                
                string sDbg = sValue + ", " + tempName;
                int iCount = a_CDataList.GetCount();
                sDbg = sDbg + iCount + ", ";
                iCount = iCount - 2;
                string lSz = string.Empty;
                string raw = string.Empty;
                bool bFound = false;
                while (iCount != 0 && iCount >= 2)
                {
                    lSz = a_CDataList.ExtractString();
                    raw = a_CDataList.ExtractString();
                    sDbg = sDbg + "(" + lSz + ", " + raw + "), ";
                    if (string.Compare(raw, sValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    iCount = iCount - 2;
                }
                if (bFound)
                {
                    result.Value = lSz;
                }
                else
                {
                    result.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (Exception eXc)
            {
                MessageBox.Show(eXc.Message + " " + eXc.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Looks up the display text in item 0 among text/value pairs from item 1 on. It returns
        /// the raw value of the first match, or the input text unchanged.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            string sValue = a_CDataList.ExtractString();

            int iCount = a_CDataList.GetCount();
            iCount = iCount - 1;
            string sProcessed = string.Empty;
            string sRaw = string.Empty;
            bool bFound = false;
            while (iCount != 0)
            {
                sProcessed = a_CDataList.ExtractString();
                sRaw = a_CDataList.ExtractString();
                if (string.Compare(sProcessed, sValue) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount = iCount - 2;
            }
            if (bFound)
            {
                sValue = sRaw;
            }

            return sValue;
        }

        /// <summary>
        /// Copies the integer value of item 0 into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            int szRaw = a_CDataList.ExtractInt();

            a_CDataList.AddString(szRaw, 2);

            return true;
        }

        //Tell all of this, that we have a change here...
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Handles a change of a function-block number. The changed parameter is taken from the
            // front of a_data and found again after the STARTREGLERABBILD marker. Walking back to
            // the enclosing directory gives the block number (the name of the item after the
            // directory) and the block index (the FBPARAMETERANFANG markers passed). The image is
            // then generated, changed by QCAFBAendern and imported, and the next generic lock
            // recalculation is skipped.
            int nSpFBNummer = 0;
            int nFBNrIdx = 0;
            int nCounter = 0;
            int nReturn = 0;
            ITreeItem lOrigItem = a_data[0];
            // Removing the first item shifts every later index down by one. It also leaves a_data
            // without the edited parameter for the generate and import calls.
            a_data.RemoveAt(0);
            IBaseParameter a_Parameter = (IBaseParameter)lOrigItem;

            while (a_data[nCounter++].name != @"STARTREGLERABBILD") ;

            // Beginn der Reglerparameter auf a_data-Ebene
            for (nReturn = nCounter; nReturn < a_data.Count; nReturn++)
            {
                // Directory tables are skipped by a check on the type name. Items that are not
                // IBaseParameter throw on the cast and are passed over by the empty catch.
                if (!a_data[nReturn].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (a_Parameter.id == ((IBaseParameter)a_data[nReturn]).id)
                            break;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            // If the parameter does not appear after the marker, nothing changes and true is
            // returned.
            if (nReturn == a_data.Count)
            {
                return true;
            }

            while (true) // Parameterindex ermitteln, um zu prüfen, ob eine externe FB-Nr über den MAX_FB_Wert kommt
            {
                nReturn--;
                if (a_data[nReturn].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                // Each FBPARAMETERANFANG marker passed on the way back to the directory adds one
                // to nFBNrIdx; two markers above the parameter give index 2.
                if (a_data[nReturn].name == "FBPARAMETERANFANG")
                {
                    nFBNrIdx++;
                }
            }
            // The item right after the directory must have a numeric name, or Convert.ToInt32
            // throws.
            nSpFBNummer = System.Convert.ToInt32(a_data[nReturn + 1].name);
            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
            RENVOTIX_305.QCAFBAendern(ref a_StructAbbild, nSpFBNummer, nFBNrIdx);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;
            a_StructAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return true;
        }

        //Tell all of this, that we have a change here...
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Starts from a cold-start image and overlays the tree values. RENVOTIXAnlageAendern
            // then applies the Anlage change and the result is imported. Image bytes that the tree
            // does not cover keep their cold-start values. The input list is refreshed, and the
            // next generic lock recalculation is skipped.
            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.Trovis5573_1_TV4.RENVOTIX_305.RENVOTIXReglerKaltstart(ref a_StructAbbild);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
            RENVOTIX_305.RENVOTIXAnlageAendern(ref a_StructAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;
            a_StructAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return true;
        }

        //Tell all of this, that we have a change here...
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Handles a change of a parameter inside a function block. The edited parameter moves
            // from the front to the end of a_data and is found after STARTREGLERABBILD. Its
            // distance from the FBPARAMETERANFANG marker above it becomes nOverlapCounter. Walking
            // back to the directory then gives block number and index as in FB_Aendern, and the
            // edited value is copied into the generated image before QCAFBParameterAendern runs.
            int nSpFBNummer = 0;
            int nFBNrIdx = 0;
            int nCounter = 0;
            int nReturn = 0;
            int nOverlapCounter = 0;
            ITreeItem lOrigItem = a_data[0];
            a_data.RemoveAt(0);
            // Appending the item keeps it in a_data. The search below can then still find a
            // parameter with its id.
            a_data.Add(lOrigItem);
            IBaseParameter a_Parameter = (IBaseParameter)lOrigItem;

            var parentNodeList = a_data[0].database.currentTreeTable.getParameterTreeNodes(a_Parameter);

            // A parameter whose only tree node lies in the hidden version-issue directory is
            // ignored.
            if (parentNodeList.Count == 1 && (parentNodeList[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return true;
            }

            while (a_data[nCounter++].name != @"STARTREGLERABBILD") ;

            // Beginn der Reglerparameter auf a_data-Ebene
            for (nReturn = nCounter; nReturn < a_data.Count; nReturn++)
            {
                if (!a_data[nReturn].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (a_Parameter.id == ((IBaseParameter)a_data[nReturn]).id)
                            break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Counts the items between the found parameter and the marker above it; a marker three
            // items above gives 2.
            while (a_data[nReturn - nOverlapCounter - 1].name != "FBPARAMETERANFANG")
            {
                nOverlapCounter++;
            }

            if (nOverlapCounter > 20)
            {
                // Gleichheit müsste bei 11 stopen, zusätzlich Fluggang wäre 11+8 = 19, also bis zu 20 ist alles möglich
                return true;
            }
            nReturn = nReturn - nOverlapCounter - 2;  // das zählt a_data[i] entgegen, darum suchen wir bei -2 Ab
            while (true) // Parameterindex ermitteln, um zu prüfen, ob eine externe FB-Nr über den MAX_FB_Wert kommt
            {
                nReturn--;
                if (a_data[nReturn].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[nReturn].name == "FBPARAMETERANFANG")
                {
                    nFBNrIdx++;
                }
            }
            nSpFBNummer = System.Convert.ToInt32(a_data[nReturn + 1].name);
            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);
            // The edited value is copied into the generated image separately, so
            // QCAFBParameterAendern works on it together with the rest of the tree.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(lOrigItem, a_StructAbbild, m_dbSPPTabelle);
            RENVOTIX_305.QCAFBParameterAendern(ref a_StructAbbild, nSpFBNummer, nFBNrIdx, nOverlapCounter);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;
            a_StructAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return true;
        }

        /// <summary>
        /// Applies one PA parameter change. The first item's value is saved, the item is removed
        /// and the image is generated from the rest. The saved value is then copied in before locks
        /// are computed and imported. Afterwards every enabled parameter with a lower or upper
        /// limit flag is clamped to its range, so 95 with maximum 80 becomes 80.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            ITreeItem lOrigItem = a_data[0];
            string stringValue = a_data[0].Value;
            a_data.RemoveAt(0);

            RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_StructAbbild, m_dbSPPTabelle);

            // The value is set again after generation, so the value copied into the image is the
            // one the item held on entry.
            lOrigItem.Value = stringValue;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(lOrigItem, a_StructAbbild, m_dbSPPTabelle);

            RENVOTIX_305.RENVOTIXGetVerriegelungen(ref a_StructAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_StructAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            // Either limit flag selects a parameter for checking, and both bounds are then
            // applied.
            foreach (ITreeItem item in a_data.Where(c => c is IBaseParameter && ((c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0) && ((c.parameterFlags & TParameterFlags.FlagDisabled) == 0)))
            {
                bool limited = false;
                if (((item.doubleValue) > ((item.maxValue))))
                {
                    item.doubleValue = item.maxValue;
                    limited = true;
                }
                else if ((item.doubleValue) < ((item.minValue)))
                {
                    item.doubleValue = item.minValue;
                    limited = true;
                }
                if (limited)
                {
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns the default for the parameter in item 0 from m_dDefaults. A missing id, an empty
        /// default or any exception gives "0". The cache is filled once from a cold-start image and
        /// completed from m_dFixDefaults for the ids in a_data. Later calls reuse it, whatever list
        /// they pass.
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            try
            {
                int a_dId = ((IBaseParameter)a_data[0]).id;
                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string>();

                    if (m_dbSPPTabelle == null)
                    {
                        SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                    }

                    RENVOTIXAnbindung.Reglerabbild a_StructAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    IXRIRIO.Trovis5573_1_TV4.RENVOTIX_305.RENVOTIXReglerKaltstart(ref a_StructAbbild);
                    RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, a_StructAbbild, m_dbSPPTabelle, m_dDefaults);

                    // Starts at index 1, so item 0 is not completed from m_dFixDefaults by this
                    // loop.
                    for (int i = 1; i < a_data.Count; i++)
                    {
                        if (a_data[i] is IBaseParameter)
                        {
                            int id = ((IBaseParameter)a_data[i]).id;
                            string sVal = (m_dDefaults.ContainsKey(id)) ? m_dDefaults[id] : null;
                            if (m_dFixDefaults.ContainsKey(id))
                            {
                                sVal = m_dFixDefaults[id];
                            }
                            // A value from m_dFixDefaults is added only for ids still missing. An
                            // id already filled by the cold-start read keeps that value.
                            if (sVal != null && !m_dDefaults.ContainsKey(id))
                                m_dDefaults.Add(id, sVal);
                        }
                    }
                }

                if (m_dDefaults.ContainsKey(a_dId))
                {
                    string val = m_dDefaults[a_dId];
                    // An empty stored default is reported as "0".
                    return val == "" ? "0" : val;
                }
                else
                    return "0";

            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Time of the last online pre-read. DateTime.MinValue makes the first call read at once.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;

        //Called for PreReadOnline
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // In online mode, and at most once per 60 seconds, reads up to three distinct
            // communication items from the device. Each result is copied to every item sharing its
            // id. The method then loads the file image and applies a version conversion if
            // allowed. In every case it regenerates the image from the tree, computes locks,
            // imports the result and resets hidden parameters.
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter lEasyCommAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication lCom = lEasyCommAdapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> lCommParams = new List<CReadWriteParameter>();
                    List<ITreeItem> lTreeItems = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> lUsedIds = new Dictionary<string, ITreeItem>();
                    // The first item with a given communication id is queued for reading, and
                    // later items with the same id go to lTreeItems to receive the value
                    // afterwards. Collection stops once three ids are queued.
                    foreach (ITreeItem b_data in a_data)
                    {
                        if (b_data is IBaseParameter && b_data.communicationItem != null)
                        {
                            ITreeItem lExisting;
                            if (!lUsedIds.TryGetValue(b_data.communicationItem, out lExisting))
                            {
                                lUsedIds.Add(b_data.communicationItem, b_data);
                            }
                            else 
                            { 
                                lTreeItems.Add(b_data);
                                continue;
                            }
                            CReadWriteParameter cwParam = new CReadWriteParameter();
                            cwParam.id = b_data.communicationItem; 
                            cwParam.data = "0";
                            try
                            {
                                lCommParams.Add(cwParam);
                            }
                            catch (Exception e)
                            { 
                            }
                            if (lCommParams.Count > 2)
                            {
                                break;
                            }
                        }
                    }

                    try
                    {
                        bool bDone = false;
                        lCom.readGroupAsync("PreReadOnlineGroup", lCommParams);
                        byte returnedProgress = 0;
                        RWParameterErrorEnum rwGroupErr = 0;
                        // Polls the group state every 100 ms until the reported progress reaches
                        // 100.
                        while (returnedProgress < 100)
                        {
                            lCom.getAsyncGroupState("PreReadOnlineGroup", out rwGroupErr, out returnedProgress);
                            System.Threading.Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + returnedProgress.ToString());
                            bDone = true;
                        }
                        if (bDone)
                        {
                            lCom.clearGroup("PreReadOnlineGroup");

                            foreach (CReadWriteParameter fEntry in lCommParams)
                            {
                                ITreeItem readItem;
                                if (lUsedIds.TryGetValue(fEntry.id, out readItem)) 
                                {
                                    readItem.Value = fEntry.data;

                                    // Each duplicate gets the value just read and refreshes its
                                    // processed form.
                                    foreach (ITreeItem item in lTreeItems.Where(item => item.communicationItem == readItem.communicationItem))
                                    {
                                        item.Value = readItem.Value;
                                        ((IBaseParameter)item).getProcessed();
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception jE)
                    {
                        ArgumentException jEE = jE as ArgumentException;
                    }
                    ((IDisposable)lEasyCommAdapter).Dispose();
                    // The timestamp is set after the adapter is disposed, even when the group read
                    // threw, so the next attempt waits 60 seconds either way.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            RENVOTIXAnbindung.Reglerabbild lStructAbbild5573 = new RENVOTIXAnbindung.Reglerabbild(1);
            // The file image is read whether or not the online read above ran.
            SpeicherabbildRegler lStructAbbild = DatenabbildVonDateiAuslesen();
            lStructAbbild5573.aDatentraegerabbild = lStructAbbild.anSpeicherabbild;


            if (lStructAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild lStructAbbild5573Abgleich = new RENVOTIXAnbindung.Reglerabbild(1);
                lStructAbbild5573Abgleich.aDatentraegerabbild = lStructAbbild5573.aDatentraegerabbild;
                RENVOTIX_305.RENVOTIXVersionskonvertierung(ref lStructAbbild5573Abgleich);
                
                if (!AbbilderVergleichen(lStructAbbild5573.aDatentraegerabbild, lStructAbbild5573Abgleich.aDatentraegerabbild))
                {
                    // The question appears only until m_bConversionOnlineEntscheidung is set, and
                    // only when SameDecade reports different decades. Otherwise
                    // m_bConversionOnline keeps its current value, and since it starts true, a
                    // difference within one decade is applied without asking.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem lCompatibleVersionItem = a_data[0].database.currentParameterTable.parameters[2];
                        string lSPPVersionString = CMain.GetVersionString(int.Parse(lCompatibleVersionItem.defaultValue));
                        // strVersionConversionCompatible = Kompatible Gerätesoftware
                        string strVersionConversionCompatibleTitle = "";
                        // strVersionConversionCompatibleDesc = Konfiguration ist kompatibel, aber möglicherweise sind einige Einstellungen verloren. Möchten Sie dennoch mit der Konversion fortfahren?\n\nVermutliche Ursache:\n\nDie Gerätesoftware ist verändert worden und die alte Software enthält weniger Softwarebausteine, als die neue.
                        string strVersionConversionCompatibleDesc = "";
                        // strVersionConvertButton = Konvertieren
                        string strVersionConvertButton = "";
                        // strCancelButton = Abbrechen
                        string strCancelButton = "";
                        CWPFLanguageResourceManager cLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strVersionConversionCompatibleTitle = cLang.getString("strVersionConversionCompatible");
                        strVersionConversionCompatibleDesc = cLang.getString("strVersionConversionCompatibleDesc");
                        strVersionConvertButton = cLang.getString("strVersionConvertButton");
                        strCancelButton = cLang.getString("strCancelButton");
                        string strDeviceSPPVersion = CMain.GetVersionString(BitConverter.ToUInt16(lStructAbbild5573.aDatentraegerabbild, 1578));


                        if (!CMain.SameDecade(BitConverter.ToUInt16(lStructAbbild5573.aDatentraegerabbild, 1578), int.Parse(lCompatibleVersionItem.defaultValue)))
                        {
                            if (CMessageBox.Show(strVersionConversionCompatibleTitle, strVersionConversionCompatibleDesc.Replace("$DEVICEVERSION$", strDeviceSPPVersion).Replace("$MODULVERSION$", lSPPVersionString), a_applicationInfo.applicationTitle, new string[] { strVersionConvertButton, strCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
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
                    if(m_bConversionOnline)
                    {
                        lStructAbbild5573.aDatentraegerabbild = lStructAbbild5573Abgleich.aDatentraegerabbild;
                        RENVOTIX_305.RENVOTIXGetVerriegelungen(ref lStructAbbild5573);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lStructAbbild5573, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // With no usable image, a blank image takes its place, the consistency-check
                // message is shown and online conversion is disabled.
                lStructAbbild5573 = new RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager cLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string access = "";
                string ok = cLang.getString("strVersionConvertButton");
                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref  access);
                CMessageBox.Show(access, ok, MessageBoxButtons.OK);
                m_bConversionOnline = false;

            }
            // Runs on every path, so locks always follow the current tree values, whether or not a
            // conversion was applied.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lStructAbbild5573, m_dbSPPTabelle);
            RENVOTIX_305.RENVOTIXGetVerriegelungen(ref lStructAbbild5573);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lStructAbbild5573, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);
            return true;
        }

        //Stope doing something at online auslesen
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // In online mode, resets item 0 to its default unless the item is disabled. Offline it
            // changes nothing.
            bool isOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            if (isOnlineMode && (a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
            {
                a_data[0].Value = a_data[0].defaultValue;
            }
            return true;
        }

        //Hide m3 Parameter
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Edits a logging value through CLogParamDlg, offline only: online mode returns before
            // any dialog. Ids above 2360 set isCoil. Options are text/value pairs from item 5 on,
            // and a later duplicate text replaces the earlier one. A current value not among the
            // options, between 1 and 9999 and not isCoil, is shown with 40000 added, so 250
            // becomes 40250. The result goes to item 0.
            bool isCoil = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager a_CDataList = new CDataManager(a_data);
            CLogParamDlg lDlg = new CLogParamDlg();

            lDlg.m_bCoil = isCoil;

            a_CDataList.InitIterator();
            string sValue = a_CDataList.ExtractString();

            a_CDataList.ExtractString();
            a_CDataList.ExtractInt();
            bool isOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;


            a_CDataList.ExtractInt();
            string lsLogText = a_CDataList.ExtractString();
            if (isOnlineMode)
            {
                return true;
            }

            int iCount = a_CDataList.GetCount();
            // count - 5 items are read in text/value pairs; nine items give two pairs.
            iCount = iCount - 5;
            bool bFound = false;

            while (iCount != 0)
            {
                string szKey = a_CDataList.ExtractString();
                string szValue = a_CDataList.ExtractString();
                try
                {
                    if (lDlg.m_dataMap.ContainsKey(szKey))
                    {
                        lDlg.m_dataMap.Remove(szKey);
                    }
                    lDlg.m_dataMap.Add(szKey, szValue);
                    if (String.Compare(szValue, sValue) == 0)
                    {
                        bFound = true;
                    }
                }
                catch (ArgumentException)
                {
                }

                iCount = iCount - 2;
            }

            if (!bFound)
            {
                // A value found neither among the options nor parsable as an integer makes
                // Convert.ToInt32 throw.
                int testLogLen = Convert.ToInt32(sValue);
                if (testLogLen > 0 && testLogLen < 10000 && !isCoil)
                {
                    testLogLen += 40000;
                    sValue = string.Format("{0}", testLogLen);

                }
            }

            lDlg.m_strChoice = string.Format("{0}", sValue);
            lDlg.m_strText = string.Format("{0}", lsLogText);
            if (lDlg.ShowDialog().GetValueOrDefault())
            {
                sValue = string.Format("{0}", lDlg.m_strChoice);
            }

            a_CDataList.InitIterator();
            a_CDataList.AddString(sValue, 2);

            return true;
        }

        //Hide m3 Parameter
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Gives the display form of a logging value: the text of the pair whose raw value
            // matches item 0. Without a match, values from 1 to 9999 get 40000 added unless
            // isCoil, which depends on the id of item 1, and all other values are shown as plain
            // numbers. Any error shows a message box and leaves the value unset.
            bool isCoil = (a_data[1] as IBaseParameter).id > 2360;

            CDataManager a_CDataList = new CDataManager(a_data);
            TConvertInResult result = default(TConvertInResult);
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                a_CDataList.InitIterator();
                string sValue = a_CDataList.ExtractString();
                ITreeItem item = a_CDataList.GetItem();
                string sDbg = sValue + ", ";
                int cnt = a_CDataList.GetCount();
                sDbg = sDbg + cnt.ToString() + ", ";
                // count - 2 items are scanned in pairs, and the loop stops when fewer than two
                // remain.
                cnt = cnt - 2;
                string sZS, raw;
                sZS = raw = string.Empty;
                bool bFound = false;
                while (cnt >= 2)
                {
                    sZS = a_CDataList.ExtractString();
                    raw = a_CDataList.ExtractString();
                    sDbg = sDbg + "(" + sZS + ", " + raw + "), ";
                    if (string.Compare(raw, sValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    cnt = cnt - 2;
                }
                if (bFound)
                {
                    result.Value = sZS;
                }
                else
                {
                    int testLogLen = Convert.ToInt32(sValue);
                    if (testLogLen > 0 && testLogLen < 10000 && !isCoil)
                    {
                        testLogLen += 40000;
                        result.Value = string.Format("{0}", testLogLen);

                    }
                    else
                    {
                        result.Value = string.Format("{0}", testLogLen);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return result;
        }

        //Hide m3 (unused)
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Looks up the display text in item 0 among text/value pairs. It returns the raw value
            // of the first match, or the input unchanged.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            string sValue = a_CDataList.ExtractString();

            int iCount = a_CDataList.GetCount();
            iCount = iCount - 1;
            string sProcessed = string.Empty;
            string sRaw = string.Empty;
            bool bFound = false;
            while (iCount != 0)
            {
                sProcessed = a_CDataList.ExtractString();
                sRaw = a_CDataList.ExtractString();
                if (string.Compare(sProcessed, sValue) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount = iCount - 2;
            }
            if (bFound)
            {
                sValue = sRaw;
            }

            return sValue;
        }

        //Hide M3 (unused)
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads ten values, sorts them in ascending order and writes them back. It then adds a
            // hex string of all ten with their bytes swapped, so 0x1234 contributes "3412"; the
            // string goes to the item after the ten values. PostEditLogArray_200 decodes this
            // layout back into values.
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            ushort[] n = new ushort[10];
            int nSwap;
            for (int x = 0; x < n.Length; x += 1)
            {
                n[x] = (ushort)a_CDataList.ExtractInt();
            }
            // Values are cast to ushort when read, so only their low 16 bits are sorted and
            // written.
            Array.Sort(n);
            a_CDataList.MoveIterator(-10);
            string sTmp = string.Empty;
            string sStr = string.Empty;
            for (int x = 0; x < n.Length; x += 1)
            {
                nSwap = n[x];
                nSwap = ((nSwap & 0x00ff) << 8) | ((nSwap & 0xff00) >> 8);
                a_CDataList.AddString((int)n[x], 2);
                sStr = string.Format("{0:X4}", nSwap);
                sTmp += sStr;
            }
            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + sTmp);

            a_CDataList.AddString(sTmp, 2);

            return true;
        }

        //Calculate Logger Value
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Decodes the hex string in item 0 into byte pairs, low byte first, and writes each
            // pair as one value to the following items. For example, "3412" becomes 0x1234 (4660).
            // The string is then written back to item 0 unchanged. Unused buffer bytes are 0xFF,
            // and 20 bytes give at most ten values.
            byte[] dwBuffer = new byte[20];
            char[] buffer = new char[3];
            int i;

            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            string lsFlag = a_CDataList.ExtractString();
            int dim1 = dwBuffer.Length;
            Utility.FillArray1<byte>(dwBuffer, 0xff);
            int wertLänge = lsFlag.Length / 2;
            for (i = 0; i < wertLänge; i++)
            {
                string line = lsFlag.Substring(i * 2, 2);
                dwBuffer[i] = Convert.ToByte(line, 16);
            }
            // wertLänge / 2 values are written, so an odd final byte is left out.
            for (i = 0; i < (wertLänge / 2); i++)
            {
                a_CDataList.AddString((int)Convert.ToUInt16(((dwBuffer[i * 2 + 0] | (dwBuffer[i * 2 + 1] << 8)))), 2);
            }

            a_CDataList.InitIterator();
            a_CDataList.AddString(lsFlag, 0, 1);

            return true;
        }

        //Test if modul and device are ok to work with
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Checks the device type in item 0 against 5573. A value below 200 is read as hex
            // digits plus 5500: 0x73 (115) gives "73", and 73 + 5500 = 5573. A match returns true.
            // Otherwise a memory-module protocol, or a single read/write offline on another
            // protocol, shows a continue/cancel dialog whose answer decides the result. Any other
            // case shows a mismatch warning and returns false.
            string szTitle = string.Empty;
            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();
            int nSPP_Count = a_CDataList.ExtractInt();
            string sSPP_Par_Count = a_CDataList.ExtractString();

            if (nSPP_Count < 200)
            {
                // A value whose hex digits include A to F, such as 0x5A, gives text that int.Parse
                // rejects with an exception.
                nSPP_Count = int.Parse(nSPP_Count.ToString("X")) + 5500;
            }

            TTV4Action lApplicationAction = ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getAction();
            Trace.WriteLine(string.Format("PostReadID action {0}", 
                lApplicationAction));
            // bSingleRWMode tests the ImportExport bit of the action with a bitwise AND, so any
            // action value sharing that bit counts.
            bool bSingleRWMode = (((int)lApplicationAction & (int)TTV4Action.ImportExport) != 0);
            bool isOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            // a_lft is true for every protocol other than the one named "Speichermodul".
            bool a_lft = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex].protocolName != "Speichermodul";

            if(nSPP_Count == 5573)
            {
                return true;
            }
            else if ((bSingleRWMode & a_lft) && !isOnlineMode || (!a_lft))
            {
                try
                {
                    CWPFLanguageResourceManager lLangResMgr = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    lLangResMgr.setLanguage(a_applicationInfo.language);
                    if (CMessageBox.Show(lLangResMgr.getString("strDeviceDiffID").Replace(@"\r\n", "\r\n"), lLangResMgr.getString("strDeviceDiffIDDesc").Replace(@"\r\n", "\r\n"), a_applicationInfo.applicationTitle, new string[] { lLangResMgr.getString("strContinueButton"), lLangResMgr.getString("strCancelButton") }, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.Button1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception infoException)
                {
                    Trace.WriteLine(infoException.Message);
                    return false;
                }

            }
            else
            {
                string sMessage = string.Empty;
                // The warning text is formatted with the parameter count text, the value read and
                // 5573.
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref sMessage);
                CMessageBox.Show(string.Format(sMessage, sSPP_Par_Count, nSPP_Count, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;

            }

        }


        /// <summary>
        /// When item 0 equals 216, the text after the first ".." in item 1 is written to item 0, so
        /// "40..95" gives "95". Any other value, or a text without "..", leaves the items
        /// unchanged.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int lMinDV;

            CDataManager a_CDataList = new CDataManager(a_data);
            a_CDataList.InitIterator();

            lMinDV = a_CDataList.ExtractInt();
            string sCompleteTextString = a_CDataList.ExtractString();

            if (lMinDV == 216) //mache gleich ein Ableitung der VLGrenze aus dem Textstring des aktuellen Logbucheintrags			
            {
                int n = sCompleteTextString.IndexOf("..");
                if (n != -1) //der Text enthält '..'
                {
                    string sTempValue = sCompleteTextString.Substring(n + 2); //der zweite Teil des Textstrings ist der gesuchte Wert
                    a_CDataList.InitIterator();
                    a_CDataList.AddString(sTempValue, 0, 16389);
                }
            }
            return true;
        }

        #region DecompressAbbild

        /// <summary>
        /// Loads the device image from a fixed file under the user's local application data folder.
        /// The file is accepted only if it was written less than 70 seconds ago. Its first byte
        /// selects the image type (0 small module, 1 large module, 2 or any other value direct
        /// connection), and the rest becomes a 4096-byte image. A missing file or failed
        /// deserialization gives SonstigerFehler, and an older file gives ZeitstempelFehlerhaft; in
        /// both cases the image stays null.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string sDatei = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";

            SpeicherabbildRegler lStructRegler = default(SpeicherabbildRegler);
            // The defaults are direct connection and AllesOK with a null image. The checks below
            // overwrite the status on failure.
            lStructRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
            lStructRegler.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] lBufferByteArray = null;
            lStructRegler.anSpeicherabbild = lBufferByteArray;

            if (File.Exists(sDatei))
            {
                FileInfo fInfo = new FileInfo(sDatei);

                // Files older than 70 seconds count as stale, so only an image written shortly
                // before is used.
                if ((DateTime.Now - fInfo.LastWriteTime).TotalSeconds < 70)
                {
                    lBufferByteArray = new byte[4096 + 1]; //Eins mehr für den Typ
                    FileStream fs = new FileStream(sDatei, FileMode.Open);

                    try
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        lBufferByteArray = (byte[])formatter.Deserialize(fs, lBufferByteArray.GetType());
                        // A first byte other than 0, 1 or 2 keeps the default direct-connection
                        // type.
                        switch(lBufferByteArray[0])
                        {
                            case (byte)0:
                                lStructRegler.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case (byte)1:
                                lStructRegler.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case (byte)2:
                                lStructRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        lStructRegler.anSpeicherabbild = new byte[4096];
                        // The stored buffer may hold at most 4097 bytes. A longer one makes
                        // BlockCopy throw, and a shorter one leaves the end of the image at zero.
                        Buffer.BlockCopy(lBufferByteArray, 1, lStructRegler.anSpeicherabbild, 0, lBufferByteArray.Length - 1);
                        Int16 firmChk = BitConverter.ToInt16(lStructRegler.anSpeicherabbild, 1578);
                        // A version above 300 with at most four digits is scaled by 100, so 305
                        // becomes 30500. Only the low two bytes of the product are written back.
                        if (firmChk > 300 && (firmChk / 10000) == 0)
                        {
                            Buffer.BlockCopy(BitConverter.GetBytes(firmChk * 100), 0, lStructRegler.anSpeicherabbild, 1578, 2);
                        }
                    }
                    catch (System.Runtime.Serialization.SerializationException ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                        lStructRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    lStructRegler.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                lStructRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }

            return lStructRegler;
        }
        #endregion DecompressAbbild

        #region Konvertierungen

        /// <summary>
        /// Serializes m_dKonvertierungen to Konvertierungen.bin in a folder under local application
        /// data. It creates the folder first and replaces any earlier file. It returns false only
        /// when serialization fails.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bFehlerfrei = true;
            string sDateiPfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!System.IO.Directory.Exists(sDateiPfad))
            {
                System.IO.Directory.CreateDirectory(sDateiPfad);
            }
            sDateiPfad = System.IO.Path.Combine(sDateiPfad, "Konvertierungen.bin");

            FileStream lFStreamKonvStream = new FileStream(sDateiPfad, FileMode.Create);

            BinaryFormatter lKonvSerialisiererFormatter = new BinaryFormatter();
            try
            {
                lKonvSerialisiererFormatter.Serialize(lFStreamKonvStream, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bFehlerfrei = false;
            }
            finally
            {
                lFStreamKonvStream.Close();
            }

            return bFehlerfrei;
        }

        /// <summary>
        /// Replaces m_dKonvertierungen with the dictionary stored in that file. A missing file
        /// leaves an empty dictionary and returns true. A failed deserialization sets the field to
        /// null and returns false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bFehlerfrei = true;

            m_dKonvertierungen = new Dictionary<int, byte>();

            string sDateiPfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";
            if (System.IO.File.Exists(sDateiPfad))
            {
                FileStream fs = new FileStream(sDateiPfad, FileMode.Open);

                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs, m_dKonvertierungen.GetType());
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    bFehlerfrei = false;
                }
                finally
                {
                    fs.Close();
                }
            }

            return bFehlerfrei;
        }

        /// <summary>
        /// Records each byte where the converted image differs from the old one, as index -&gt; new
        /// value in m_dKonvertierungen. Bytes 512 to 749 and indexes 355 to 358, 608 and 1578 are
        /// not compared. Previous entries are cleared first, and the dictionary is saved
        /// afterwards. Returns true only when nothing was recorded. KonvertiertesAbbild must be at
        /// least as long as AltesAbbild.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bFehlerfrei = true;
            if (m_dKonvertierungen == null)
            {
                m_dKonvertierungen = new Dictionary<int, byte>();
            }
            else
            {
                m_dKonvertierungen.Clear();
            }

            for (int index = 0; index < AltesAbbild.Length; index++)
            {
                // Bytes 512 to 749 are the range that UpdateAfterUpload_200 resets to cold-start
                // values, so differences there are not recorded.
                if (index < 512 || index > 749)
                {
                    if (AltesAbbild[index] != KonvertiertesAbbild[index] &&
                        index != 608 && index != 1578 && index != 355 && index != 356 && index != 357 && index != 358)
                    {
                        bFehlerfrei = false;
                        m_dKonvertierungen.Add(index, KonvertiertesAbbild[index]);
                    }
                }
            }

            // The file is saved even when nothing differs, which replaces an earlier file with an
            // empty dictionary.
            KonvertierungenSichern();

            return bFehlerfrei;

        }

        /// <summary>
        /// Generates the image from the tree and overwrites each byte recorded in
        /// m_dKonvertierungen with its converted value. The parameter values are then read back
        /// into the tree. m_dKonvertierungen must not be null here.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung.Reglerabbild lStructAbbild5573 = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, lStructAbbild5573, m_dbSPPTabelle);

            for (int index = 0; index < m_dKonvertierungen.Count; index++)
            {
                // Each entry's key is a byte index into the image, and its value is the byte to
                // place there.
                KeyValuePair<int, byte> lKonvertierung = m_dKonvertierungen.ElementAt(index);
                lStructAbbild5573.aDatentraegerabbild[lKonvertierung.Key] = lKonvertierung.Value;
            }

            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, lStructAbbild5573, m_dbSPPTabelle);

        }
        #endregion Konvertierungen
        #region ReadOldDLL


        /// <summary>
        /// Reads an older parameter file in three steps. First every _PARAMETER element goes into a
        /// dictionary by ID, then every _TREE220 element into a list. Then the tree is followed as
        /// a chain from ID "0" through the Next IDs. A node from the _PARAMETER table with READ or
        /// WRITE set contributes its parameter when that parameter has a communication item. The
        /// result keeps tree order.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Ret = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> parameterDictionary = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            XPathDocument lDoc = new XPathDocument(sPath);
            XPathNodeIterator parameterItemIterator = lDoc.CreateNavigator().Select("/*/_PARAMETER");
            while (parameterItemIterator.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry newItem = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();

                XPathNodeIterator itemEntries = parameterItemIterator.Current.SelectChildren(XPathNodeType.Element);
                while (itemEntries.MoveNext())
                {
                    if (string.Compare(itemEntries.Current.Name, "_SDC_KTSPP_305") == 0)
                    {
                        newItem.communicationItem = itemEntries.Current.Value;
                    }
                    else if (string.Compare(itemEntries.Current.Name, "NameD") == 0)
                    {
                        newItem.name = itemEntries.Current.Value;
                    }
                    else if (string.Compare(itemEntries.Current.Name, "ID") == 0)
                    {
                        newItem.Id = itemEntries.Current.Value;
                    }
                }

                // A duplicate parameter ID makes Add throw. A tree node that points to an unknown
                // ID makes the dictionary lookup below throw.
                parameterDictionary.Add(newItem.Id, newItem);
            }

            List<CMain.TreeItemStruct> treeItemList = new List<CMain.TreeItemStruct>();
            parameterItemIterator = lDoc.CreateNavigator().Select("/*/_TREE220");
            while (parameterItemIterator.MoveNext())
            {
                CMain.TreeItemStruct newItem = new CMain.TreeItemStruct();

                XPathNodeIterator itemEntries = parameterItemIterator.Current.SelectChildren(XPathNodeType.Element);
                while (itemEntries.MoveNext())
                {
                    if (string.Compare(itemEntries.Current.Name, "ID") == 0)
                    {
                        newItem.sId = itemEntries.Current.Value;
                    }

                    if (string.Compare(itemEntries.Current.Name, "Item_x0020_ID") == 0)
                    {
                        newItem.sItemId = itemEntries.Current.Value;
                    }

                    if (string.Compare(itemEntries.Current.Name, "Next_x0020_ID") == 0)
                    {
                        newItem.sNextId = itemEntries.Current.Value;
                    }

                    if (string.Compare(itemEntries.Current.Name, "From_x0020_Table") == 0)
                    {
                        newItem.sFromTable = itemEntries.Current.Value;
                    }

                    if (string.Compare(itemEntries.Current.Name, "READ") == 0)
                    {
                        newItem.sRead = itemEntries.Current.Value;
                    }

                    if (string.Compare(itemEntries.Current.Name, "WRITE") == 0)
                    {
                        newItem.sWrite = itemEntries.Current.Value;
                    }
                }

                treeItemList.Add(newItem);
            }

            CMain.TreeItemStruct lActiveTreeItem;
            GetTreeItem("0", treeItemList, out lActiveTreeItem);

            // The walk ends at a node without a Next ID, and that node is not examined. It also
            // ends when GetTreeItem finds no node, because the default struct has a null Next ID.
            while (lActiveTreeItem.sNextId != null)
            {
                if (lActiveTreeItem.sFromTable == "_PARAMETER")
                {
                    if (lActiveTreeItem.sRead != "" || lActiveTreeItem.sWrite != "")
                    {
                        if (parameterDictionary[lActiveTreeItem.sItemId].communicationItem != "" && parameterDictionary[lActiveTreeItem.sItemId].communicationItem != null)
                        {
                            Ret.Add(parameterDictionary[lActiveTreeItem.sItemId]);
                        }
                    }
                }
                GetTreeItem(lActiveTreeItem.sNextId, treeItemList, out lActiveTreeItem);
            }
            return Ret;
        }

        /// <summary>
        /// Linear search by ID in which the first match wins. When none matches, the default struct
        /// is returned together with false.
        /// </summary>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct structItem in listTreeItems)
            {
                if (structItem.sId == sID)
                {
                    stFoundItem = structItem;
                    return true;
                }
            }
            stFoundItem = default(CMain.TreeItemStruct);
            return false;
        }

        #endregion

        #region AAFRUnction Listbox

        /// <summary>
        /// Lists the values of m_anAAInputList separated by semicolons, up to the first 255 or 16
        /// entries. For example, 3, 7, 255 gives "3;7", and a leading 255 gives an empty string.
        /// Neither argument is read.
        /// </summary>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string szResult = "";

            for (int n = 0; n < 16 && m_anAAInputList[n] != 255; n++)
            {
                if (n != 0)
                {
                    szResult += ";";
                }
                szResult += m_anAAInputList[n];
            }

            return szResult;
        }
        #endregion

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen: the image type, the 4096-byte image (null unless
        /// the status is AllesOK) and the read status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// Outcome of reading the image file: success, a file too old to use, or any other failure
        /// such as a missing file or a deserialization error.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft = 1,
            SonstigerFehler = 2,
        }

        /// <summary>
        /// Source of the image, taken from the first byte of the file. UpdateAfterUpload_200 resets
        /// cold-start ranges for both memory-module types, and the block from 2048 only for the
        /// small one.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2,
        }
    }
}
