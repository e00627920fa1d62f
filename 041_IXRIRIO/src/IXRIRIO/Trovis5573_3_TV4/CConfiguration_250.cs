/*
 * Connects a host parameter tree with a controller memory image, all through static members. Event
 * handlers receive slices of IList<ITreeItem> and walk them with the CDataManager iterator. They
 * either rewrite single items in place, or turn the whole tree into a byte image through
 * RENVOTIXAnbindung, process it with RENVOTIX_250 (cold start, interlocks, version conversion,
 * block changes) and import it back. The SPP table read from XML by SPPDictionaryErzeugen is
 * passed to every such round trip, and UpdateAfterUpload_200 and GetDefaultValue build it when it
 * is still null. Static flags carry decisions between calls, and many handlers hardcode item
 * offsets, so the item order of a_data is part of their contract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Windows;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TurboDataSet;
using IXRIRIO.RENVOTIXAnbindung_250;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xxGUIs;


namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// All members are static, so the tables, caches and flags below are shared by all handler
    /// calls and keep their values from one call to the next.
    /// </summary>
    public static class CConfiguration_250
    {

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen: the image kind taken from the file's first byte,
        /// the image bytes and a status. anSpeicherabbild is non-null only when the status is
        /// AllesOK, so callers test enStatus before indexing it.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        #region static object fields

        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// File name of the XML parameter table. SPPDictionaryErzeugen opens it in the parent of
        /// the module directory.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_3.xml";
        /// <summary>
        /// Name of the table element. The XPath query in SPPDictionaryErzeugen spells the same name
        /// as a literal, so renaming the table means changing both places.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_3_250";
        /// <summary>
        /// Time of the last online pre-read. MinValue lets the 60-second gate in
        /// PreReadDirectoryOnline open on the first online call.
        /// </summary>
        public static System.DateTime m_dtLetztesAuslesen = System.DateTime.MinValue;
        /// <summary>
        /// One-shot switch. A handler that has already computed interlocks sets it to false. The
        /// next UpdateAfterUpload_200 path that would recompute them skips the recompute once and
        /// sets the flag back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// m_bConversionOnlineEntscheidung records that PreReadDirectoryOnline has already decided
        /// about a version conversion. m_bConversionOnline holds that decision, and it is also
        /// cleared when the image file cannot be read.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        public static bool m_bConversionOnline = true;

        /// <summary>
        /// Parameter table keyed by SPP_ID, built by SPPDictionaryErzeugen. Every tree-to-image and
        /// image-to-tree call in this class is handed this table.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each Position value of the XML table to all SPP_IDs that share it, in file order.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps a byte offset in the image to its converted byte value. AbbilderVergleichen fills
        /// it, KonvertierungenSichern and KonvertierungenLaden move it to and from a file, and
        /// KonvertierungenDurchfuehrenOnlineModus replays it.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default value strings per parameter id. GetDefaultValue fills it on its first
        /// call and afterwards only reads it.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Default strings for these parameter ids; GetDefaultValue uses them instead of the values
        /// it computes.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
        {
            {10018, "10"},
            {10020, "50"},
            {10021, "10"},
            {10023, "50"},
            {10024, "10"},
            {10026, "50"}
        };

        /// <summary>
        /// Toggle for the two-call LoadFile sequence in UpdateAfterUpload_200. False means the next
        /// LoadFile call is the first call of a new load.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;

        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;

        #endregion

        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen. AllesOK follows a successful read.
        /// ZeitstempelFehlerhaft means the file was written 70 seconds or more ago. SonstigerFehler
        /// means the file is missing or its content fails to deserialize.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        /// <summary>
        /// Image kind. DatenabbildVonDateiAuslesen maps the file's first byte 0, 1 and 2 to these
        /// values in declaration order; any other byte leaves the default Direktverbindung.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross,
            Direktverbindung
        }

        /// <summary>
        /// Limits BinaryFormatter to a fixed set of types. BindToType resolves each type name the
        /// stream requests and throws SerializationException for any type not in m_aErlaubteTypen.
        /// The two readers in this class catch that exception as a failed read.
        /// </summary>
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            /// <summary>
            /// Covers what the readers deserialize. The image file holds a byte array. The
            /// conversions file holds a Dictionary&lt;int, byte&gt;, whose serialized form also
            /// refers to its KeyValuePair array and to the default int comparer, so those types
            /// must be listed as well.
            /// </summary>
            private static readonly Type[] m_aErlaubteTypen =
            {
                typeof(byte[]),
                typeof(Dictionary<int, byte>),
                typeof(KeyValuePair<int, byte>),
                typeof(KeyValuePair<int, byte>[]),
                EqualityComparer<int>.Default.GetType()
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType with false returns null for a name it cannot resolve instead of
                // throwing, and the check below rejects that null like an unlisted type.
                Type typ = Type.GetType(typeName + ", " + assemblyName, false);
                if (typ == null || Array.IndexOf(m_aErlaubteTypen, typ) < 0)
                    throw new SerializationException("Unerlaubter Typ: " + typeName);
                return typ;
            }
        }

        /// <summary>
        /// Builds m_dbSPPTabelle and m_dbEEAdrSPPIds from the XML file next to the module
        /// directory. Within each record, child elements are matched by exact, case-sensitive name,
        /// and unknown elements are ignored. Both dictionaries are replaced before parsing begins.
        /// An exception part way through therefore leaves them non-null and only partly filled, and
        /// the null checks of the callers will not rebuild them.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // Appending "/../" goes one directory up from the module directory. For a module
            // directory X\Modules, the file is opened as X\Modules/../KTSPP5573_3.xml, which lies
            // in X.
            string sFullPath = sPath + "/../";

            XPathDocument xmlDoc = new XPathDocument(sFullPath + CConfiguration_250.m_strDataBase);
            XPathNavigator navigator = xmlDoc.CreateNavigator();
            XPathNodeIterator Iterator = navigator.Select("/_KTSPP5579/SSP_SPP_5573_3_250");

            CConfiguration_250.m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            CConfiguration_250.m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (Iterator.MoveNext())
            {
                DB_ENTRY db = new DB_ENTRY();

                XPathNodeIterator Nodes = Iterator.Current.SelectChildren(XPathNodeType.Element);
                while (Nodes.MoveNext())
                {
                    if (string.Compare(Nodes.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 and Convert.ToBoolean throw FormatException for text
                        // they cannot parse. The boolean fields accept True or False in any letter
                        // case.
                        db.nPos = Convert.ToInt32(Nodes.Current.Value);
                    }
                    else if (string.Compare(Nodes.Current.Name, "Typ_SPP") == 0)
                    {
                        db.strType = Nodes.Current.Value;
                    }
                    else if (string.Compare(Nodes.Current.Name, "Online-Read") == 0)
                    {
                        db.bOnlineRead = Convert.ToBoolean(Nodes.Current.Value);
                    }
                    else if (string.Compare(Nodes.Current.Name, "Offline-Read") == 0)
                    {
                        db.bOfflineRead = Convert.ToBoolean(Nodes.Current.Value);
                    }
                    else if (string.Compare(Nodes.Current.Name, "Online-Write") == 0)
                    {
                        db.bOnlineWrite = Convert.ToBoolean(Nodes.Current.Value);
                    }
                    else if (string.Compare(Nodes.Current.Name, "Offline-Write") == 0)
                    {
                        db.bOfflineWrite = Convert.ToBoolean(Nodes.Current.Value);
                    }
                    else if (string.Compare(Nodes.Current.Name, "Online-Reset") == 0)
                    {
                        db.bOnlineReset = Convert.ToBoolean(Nodes.Current.Value);
                    }
                    else if (string.Compare(Nodes.Current.Name, "SPP_ID") == 0)
                    {
                        db.strSPP_ID = Nodes.Current.Value;
                    }
                    else if (string.Compare(Nodes.Current.Name, "ID") == 0)
                    {
                        db.strID = Nodes.Current.Value;
                    }
                }

                // Splits the type at its first colon, so "A:B" gives strType "A" and strSubType
                // "B", and "A:B:C" gives "A" and "B:C". Without a colon the subtype is the empty
                // string.
                int pos = db.strType.IndexOf(':');
                if (pos == -1)
                {
                    db.strSubType = "";
                }
                else
                {
                    db.strSubType = db.strType.Substring(pos + 1);
                    db.strType = db.strType.Substring(0, pos);
                }


                // Dictionary.Add throws ArgumentException when two records carry the same SPP_ID,
                // so SPP_ID must be unique across the XML file.
                CConfiguration_250.m_dbSPPTabelle.Add(Convert.ToInt32(db.strSPP_ID), db);

                // Several SPP_IDs may share one position. They are collected in one list per
                // position, in the order of the file.
                if(CConfiguration_250.m_dbEEAdrSPPIds.ContainsKey(db.nPos))
                {
                    CConfiguration_250.m_dbEEAdrSPPIds[db.nPos].Add(Int32.Parse(db.strSPP_ID));
                }
                else
                {
                    List<int> idList = new List<int>();
                    idList.Add(Int32.Parse(db.strSPP_ID));
                    CConfiguration_250.m_dbEEAdrSPPIds.Add(db.nPos, idList);
                }
            }
        }


        /// <summary>
        /// Recomputes the plant configuration after the plant was changed in the tree. The common
        /// data are read into a CObject5573_3_210, and a preset is applied when the internal plant
        /// number differs from the previous one. Then each data block is written back in a fixed
        /// order through the same iterator. Any exception is caught and discarded, so the method
        /// returns true even when the update stopped halfway.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string s_io = string.Format("{0:d}", CGlobals.g_iUserLevel);
            

            CDataManager dm;
            try
            {
                dm = new CDataManager(a_data);
                var anlage = new CObject5573_3_210();
                anlage.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                anlage.ExtractCommonData(ref dm);
                // Presets run only when the plant number changed. A number without a case here,
                // for example 14, applies no preset, and the remaining steps still run.
                if (anlage.conf.anlagen_nummer_intern != anlage.conf.anlagen_nummer_vorherige)
                {
                    switch (anlage.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            anlage.anlagen_vorgabe_10();
                            break;
                        case 11:
                            anlage.anlagen_vorgabe_11();
                            break;
                        case 12:
                            anlage.anlagen_vorgabe_12();
                            break;
                        case 13:
                            anlage.anlagen_vorgabe_13();
                            break;
                        case 15:
                            anlage.anlagen_vorgabe_15();
                            break;
                        case 16:
                            anlage.anlagen_vorgabe_16();
                            break;
                        case 19:
                            anlage.anlagen_vorgabe_19();
                            break;
                        case 20:
                            anlage.anlagen_vorgabe_20();
                            break;
                        case 21:
                            anlage.anlagen_vorgabe_21();
                            break;
                        case 22:
                            anlage.anlagen_vorgabe_22();
                            break;
                        case 23:
                            anlage.anlagen_vorgabe_23();
                            break;
                        case 30:
                            anlage.anlagen_vorgabe_30();
                            break;
                        case 31:
                            anlage.anlagen_vorgabe_31();
                            break;
                        case 32:
                            anlage.anlagen_vorgabe_32();
                            break;
                        case 33:
                            anlage.anlagen_vorgabe_33();
                            break;
                        case 35:
                            anlage.anlagen_vorgabe_35();
                            break;
                        case 40:
                            anlage.anlagen_vorgabe_40();
                            break;
                        case 41:
                            anlage.anlagen_vorgabe_41();
                            break;
                        case 45:
                            anlage.anlagen_vorgabe_45();
                            break;
                        case 100:
                            anlage.anlagen_vorgabe_100();
                            break;
                        case 101:
                            anlage.anlagen_vorgabe_101();
                            break;
                        case 110:
                            anlage.anlagen_vorgabe_110();
                            break;
                        case 111:
                            anlage.anlagen_vorgabe_111();
                            break;
                        case 112:
                            anlage.anlagen_vorgabe_112();
                            break;
                        case 116:
                            anlage.anlagen_vorgabe_116();
                            break;
                        case 119:
                            anlage.anlagen_vorgabe_119();
                            break;
                    }
                }
                // The Update calls below consume the iterator in sequence, so their order must
                // match the item order in a_data. Adding or reordering one call shifts the
                // position of every value that follows.
                anlage.SetzeAnlagenFunktionsweise();
                anlage.setup_co_daten();
                anlage.setup_pa_daten();
                anlage.UpdateCommonData(ref dm);
                // Copies a block of 166 items onto the 166 items that follow it, assuming each
                // extract and each AddString advances the iterator by one item. A pass reads item
                // k (iterator now at k+1), jumps 165 to k+166, writes there (now k+167) and steps
                // back 166 to k+1. Pass 0 thus copies k to k+166, and pass 165 copies k+165 to
                // k+331.
                for (int i = 0; i < 166; i++)
                {
                    string ss = dm.ExtractString();
                    dm.MoveIterator(165);
                    dm.AddString(ss,0,2);
                    dm.MoveIterator(-166);
                }
                anlage.UpdateConfData(ref dm);
                // The same copy for 90 items: item k goes to k+90. After the loop the iterator
                // stands on the first written item, where UpdatePA1Data starts.
                for (int i = 0; i < 90; i++)
                {
                    string ss = dm.ExtractString();
                    dm.MoveIterator(89);
                    dm.AddString(ss, 0, 2);
                    dm.MoveIterator(-90);
                }
                anlage.UpdatePA1Data(ref dm);
                anlage.UpdatePA2Data(ref dm);
                anlage.UpdatePA4Data(ref dm);
                anlage.UpdatePA5Data(ref dm);
                anlage.UpdateFuehlerData(ref dm);
                // The stored user level is read after the sensor data so that the iterator moves
                // past its item before UpdateTreeItems runs.
                anlage.m_iUserLevel = dm.ExtractInt();
                anlage.UpdateTreeItems(ref dm);
            }
            catch (Exception)
            {
            }

            return true;
        }


        /// <summary>
        /// The read-back counterpart of Set_Anlage_200, running the same preset and update
        /// sequence. It omits SetzeAnlagenFunktionsweise and the two block copies, and it has no
        /// catch, so exceptions reach the host.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string s_io = string.Format("{0}", CGlobals.g_iUserLevel);

            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 anlage = new CObject5573_3_210();

            anlage.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            anlage.ExtractCommonData(ref dm);
            if (anlage.conf.anlagen_nummer_intern != anlage.conf.anlagen_nummer_vorherige)
            {
                switch (anlage.conf.anlagen_nummer_intern)
                {
                    case 10:
                        anlage.anlagen_vorgabe_10();
                        break;
                    case 11:
                        anlage.anlagen_vorgabe_11();
                        break;
                    case 12:
                        anlage.anlagen_vorgabe_12();
                        break;
                    case 13:
                        anlage.anlagen_vorgabe_13();
                        break;
                    case 15:
                        anlage.anlagen_vorgabe_15();
                        break;
                    case 16:
                        anlage.anlagen_vorgabe_16();
                        break;
                    case 19:
                        anlage.anlagen_vorgabe_19();
                        break;
                    case 20:
                        anlage.anlagen_vorgabe_20();
                        break;
                    case 21:
                        anlage.anlagen_vorgabe_21();
                        break;
                    case 22:
                        anlage.anlagen_vorgabe_22();
                        break;
                    case 23:
                        anlage.anlagen_vorgabe_23();
                        break;
                    case 30:
                        anlage.anlagen_vorgabe_30();
                        break;
                    case 31:
                        anlage.anlagen_vorgabe_31();
                        break;
                    case 32:
                        anlage.anlagen_vorgabe_32();
                        break;
                    case 33:
                        anlage.anlagen_vorgabe_33();
                        break;
                    case 35:
                        anlage.anlagen_vorgabe_35();
                        break;
                    case 40:
                        anlage.anlagen_vorgabe_40();
                        break;
                    case 41:
                        anlage.anlagen_vorgabe_41();
                        break;
                    case 45:
                        anlage.anlagen_vorgabe_45();
                        break;
                    case 100:
                        anlage.anlagen_vorgabe_100();
                        break;
                    case 101:
                        anlage.anlagen_vorgabe_101();
                        break;
                    case 110:
                        anlage.anlagen_vorgabe_110();
                        break;
                    case 111:
                        anlage.anlagen_vorgabe_111();
                        break;
                    case 112:
                        anlage.anlagen_vorgabe_112();
                        break;
                    case 116:
                        anlage.anlagen_vorgabe_116();
                        break;
                    case 119:
                        anlage.anlagen_vorgabe_119();
                        break;
                }
            }
            anlage.setup_co_daten();
            anlage.setup_pa_daten();
            anlage.UpdateCommonData(ref dm);

            anlage.UpdateConfData(ref dm);

            anlage.UpdatePA1Data(ref dm);
            anlage.UpdatePA2Data(ref dm);
            anlage.UpdatePA4Data(ref dm);
            anlage.UpdatePA5Data(ref dm);
            anlage.UpdateFuehlerData(ref dm);
            // The user level item must still be extracted to move the iterator past it. Its value
            // is then replaced by the database user level before UpdateTreeItems runs.
            anlage.m_iUserLevel = dm.ExtractInt();
            anlage.m_iUserLevel =anlage.m_iUserLevel = a_applicationInfo.getDatabase().userLevel ;
            anlage.UpdateTreeItems(ref dm);

            return true;
        }

        /// <summary>
        /// UpdateAfterUpload_200 subscribes this handler to the database's languageChangedEvent.
        /// The sender must be the IBaseDatabase; its ModuleDirectory value and its current language
        /// select the language file to reload.
        /// </summary>
        public static void languageChangedEventHandler(Object sender, EventArgs e)
        {
            IBaseDatabase database = (IBaseDatabase)sender;

            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
        }

        #region Kaltstart
        
        /// <summary>
        /// Packs the whole parameter set into parameter 9999 as a compressed string. The tree is
        /// turned into an image, interlocks are recomputed on that image and imported back into the
        /// tree, and the image is compressed together with a header. The LoadFile branch of
        /// UpdateAfterUpload_200 reverses this when a loaded file contains only parameter 9999.
        /// </summary>
        static public void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            // Trägerabbild für Kaltstart erzeugen, conversion von BYTE auf UINT WORDS
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

            // Verriegelungen aktualisieren
            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

            //currentParameterTable akkutalisieren
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);
            
            // Versions und Seriennummer auslesen
            AppDatenaustausch.CompleteAbbildHeader Abbildheader = new AppDatenaustausch.CompleteAbbildHeader();

            Abbildheader.type = 5578;
            // Parameters 2 and 3 supply the firmware version and the low serial word. The casts
            // keep only the low 16 bits, so an int value of 70000 is stored as 4464.
            Abbildheader.fwVersion = (UInt16)a_data[0].database.currentParameterTable.parameters[2].intValue;
            Abbildheader.hwVersion = 0;
            Abbildheader.serialLo = (UInt16)a_data[0].database.currentParameterTable.parameters[3].intValue;
            Abbildheader.serialHi = 0;

            // ID:9999 belegen
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(tReglerabbild.aDatentraegerabbild, Abbildheader);
        }

        /// <summary>
        /// Dispatches on the host's current action after an upload or read. NEW stores a cold-start
        /// image, and Start hooks host events and, offline, imports cold-start values. A
        /// whole-device Read or All merges the file image with a fresh cold-start image and may
        /// apply a version conversion. ReadMemoryModule patches filter values, LoadFile runs a
        /// two-call sequence, and other actions recompute interlocks offline. A successful pass
        /// then refreshes parameter 9999, sets up the language file once and clears a modified mark
        /// that only this call caused.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Taken before anything changes, so that the check before the return can tell whether
            // the modified mark was caused by this handler alone.
            bool bModifiedVorher = ((TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).isModified();

            if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TV4Interfaces.TTV4Action _action;
            bool KaltstartAusgefuehrt = false;

            // The SPP table is built once per process, either here or in GetDefaultValue, and is
            // reused by every image conversion below.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            #region Kaltstart

            try
            {
                var operatingMode = (TV4Interfaces.IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int usr = operatingMode.getUserLevel();
                _action = operatingMode.getAction();

                var remoteControl = (TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool bOnlineMode = remoteControl.isOnlineMode;
                int index = 0;
                // Searches for the ONLINEINDIKATOR item by name. If a_data has no such item, the
                // index runs past the end, the indexer throws, and the outer catch rethrows the
                // exception.
                while (a_data[index].name != "ONLINEINDIKATOR")
                   index ++;
                // The indicator item mirrors the connection mode: 1 when online, 0 when offline.
                if (bOnlineMode)
                {
                    if (a_data[index].intValue == 0)
                    {
                        
                    }
                    a_data[index].intValue = 1;
                }
                else
                {
                    a_data[index].intValue = 0;
                }

                // For a new document the in-memory conversion list is dropped, and a cold-start
                // image is computed here and passed to the module data exchange.
                if (_action == TV4Interfaces.TTV4Action.TV4_ACTION_NEW)
                {
                    // Beim Ausliefern wird dieser Speicher angelegt, falls der User die Daten im OFFLINE-Modus lädt.
                    m_dKonvertierungen = null;

                    // TV4 versucht beim Kaltstart den Speicher anzulegen 
                    // Ist im TV4 nicht vorhanden, also hier berechnen
                    RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_250.RENVOTIXReglerKaltstart(ref tReglerabbild);

                    // in den Speicher legen
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(tReglerabbild.aDatentraegerabbild);
                }

                // Start adds the load, read and write handlers to the remote control's events.
                // Each call with Start adds another subscription to each event.
                if (_action == TV4Interfaces.TTV4Action.Start)
                {
                    ((TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    ((TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // Im KT-Kaltstart den Trägerabdruck für Kaltstart erzeugen
                    if( ! bOnlineMode)
                    {

                        // Offline, the tree takes the values of a fresh cold-start image.
                        KaltstartAusgefuehrt = true;

                        // Trägerabbild für Kaltstart erzeugen 
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);

                        RENVOTIX_250.RENVOTIXReglerKaltstart(ref tReglerabbild);

                        //currentParameterTable akkutalisieren
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);
                    }
                }
                else if ((_action == TV4Interfaces.TTV4Action.Read || _action == TV4Interfaces.TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // The whole-device request flag is cleared first, so each request lets exactly
                    // one Read or All action into this branch.
                    CMain.m_readWholeDeviceCommand = false;

                    RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);

                    // Trägerabbild aus Datei auslesen
                    SpeicherabbildRegler data = CConfiguration_250.DatenabbildVonDateiAuslesen();

                    // für 5572_1-TV4-2...3_250.bin Versions- und Kompatibilitätsprüfug
                    // Wenn Kompatible Anlage nur für Kompatible HW
                    int nDeviceVersion = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // Guarded by AllesOK because anSpeicherabbild is null after a failed read.
                    // Byte 1578 is one of the offsets AbbilderVergleichen ignores, so this change
                    // is never recorded as a conversion difference.
                    if (data.enStatus == StatusAbbildAuslesen.AllesOK && (nDeviceVersion < 132 || nDeviceVersion == 255 ))
                    {
                        data.anSpeicherabbild[1578] = 131;
                    }

                    // After a failed read this assigns null. The failure branch further down
                    // replaces tReglerabbild with a new image before the array is used.
                    tReglerabbild.aDatentraegerabbild = data.anSpeicherabbild;

                    if (data.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild alterReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);

                        // For Direktverbindung the file image is used as read. The two memory
                        // module kinds are merged with a fresh cold-start image first.
                        if (data.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                        }
                        else
                        {
                            // aktuelles Rahmenlosabbild erzeugen
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild TemporaererReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_250.RENVOTIXReglerKaltstart(ref TemporaererReglerabbild);

                            // Rahmenlosspeicher aktualisieren
                            List<int> Ausnahmen = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

                            // i runs from 0 to 237, so pos covers 512 to 749. This is the same
                            // range, 0x200..0x2ED, that AbbilderVergleichen skips when it compares
                            // images.
                            for (int i = 0; i < 0 + 238; i++)
                            {
                                int pos = i + 512;
                                if (!Ausnahmen.Contains(pos + 0))
                                {
                                    tReglerabbild.aDatentraegerabbild[pos + 0] = TemporaererReglerabbild.aDatentraegerabbild[pos + 0];
                                }
                            }

                            // Speichermodul Groß-Abbild erzeugen
                            if (data.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                            {
                                // Speichermodul Groß
                            }

                            // Speichermodul Klein-Abbild erzeugen
                            if (data.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // Speichermodul Klein
                                Buffer.BlockCopy(TemporaererReglerabbild.aDatentraegerabbild, 0x800, tReglerabbild.aDatentraegerabbild, 0x800, 0x098);
                            }

                            // Anlagenabbild erzeugen
                            Buffer.BlockCopy(TemporaererReglerabbild.aDatentraegerabbild, 0x898, tReglerabbild.aDatentraegerabbild, 0x898, 0x768);

                            // At this point the image holds the file bytes, with these cold-start
                            // values copied over them. The range 512..749 takes cold-start values
                            // outside the exception list. For the small memory module, bytes
                            // 0x800..0x897 (0x98 = 152 bytes) also come from the cold-start image.
                            // For both module kinds, bytes 0x898..0xFFF come from it too, since
                            // 0x898 + 0x768 = 0x1000, the end of a 4096-byte image. The merged
                            // image is then imported into the tree.
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);
                        }

                        // The version conversion runs on alterReglerabbild. AbbilderVergleichen
                        // then compares the two arrays byte by byte and records every counted
                        // difference in m_dKonvertierungen.
                        alterReglerabbild.aDatentraegerabbild = tReglerabbild.aDatentraegerabbild;

                        // Versionskonvertierung
                        RENVOTIX_250.RENVOTIXVersionskonvertierung(ref alterReglerabbild);

                        // True means no counted difference, so the merged image stands as it is.
                        if (AbbilderVergleichen(tReglerabbild.aDatentraegerabbild, alterReglerabbild.aDatentraegerabbild))
                        {
                        }
                        else
                        {
                            ITreeItem DeviceVersion = a_data[0].database.currentParameterTable.parameters[2];
                            // Both versions are shown with two decimals in en-US format, so a
                            // stored 231 reads as 2.31 whatever the UI culture is. One version is
                            // the default of parameter 2; the other is read with BitConverter from
                            // offset 0x62A of the image.
                            string s = DeviceVersion.defaultValue;
                            s = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(s) / 100.0);
                            string sml = "";
                            string unten = "";
                            string ja = "";
                            string nein = "";
                            CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            sml = lm.getString("strVersionConversionCompatible");
                            unten = lm.getString("strVersionConversionCompatibleDesc");
                            ja = lm.getString("strVersionConvertButton");
                            nein = lm.getString("strCancelButton");
                            string _s = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(tReglerabbild.aDatentraegerabbild, 0x62A) / 100.0);
                            bool result = false;

                            // When CMain.SameDecade reports different decades, the user decides,
                            // and only the first button applies the conversion. Within one decade
                            // the conversion is applied without asking whenever the two numbers
                            // differ, and it is skipped when they are equal.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(tReglerabbild.aDatentraegerabbild, 0x62A), int.Parse(DeviceVersion.defaultValue)))
                            {
                                result = true;

                                if (CMessageBox.Show(sml, unten.Replace("$DEVICEVERSION$", _s).Replace("$MODULVERSION$", s), a_applicationInfo.applicationTitle, new string[] { ja, nein }, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                result = BitConverter.ToUInt16(tReglerabbild.aDatentraegerabbild, 0x62A) != int.Parse(DeviceVersion.defaultValue);
                            }

                            // Applying the conversion imports the converted image with fresh
                            // interlocks. It also sets m_bVerriegelungenBerechnen to false, so the
                            // recompute block below is skipped once and only re-arms the flag.
                            if (result)
                            {
                                tReglerabbild.aDatentraegerabbild = alterReglerabbild.aDatentraegerabbild;
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

                                //currentParameterTable akkutalisieren
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

                                // Die für online bereits berechneten Verriegelungen wie beim Uploaden 
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Fehler beim Laden, Konsistenzprüfung
                        tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                        // The file could not be read, so no conversion check is possible. The user
                        // is told, and m_bConversionOnline is cleared.
                        CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strTitle = "";
                        string TeilMeldung = lm.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTitle);
                        // Die Überprüfung der Bedienparameter-Werte ist nicht möglich. Bitte Mittelkonfiguration initiieren!
                        CMessageBox.Show(strTitle, TeilMeldung, MessageBoxButtons.OK);

                        m_bConversionOnline = false;
                    }
                    // Either rebuilds the image from the tree, recomputes interlocks and imports
                    // them, or, when an earlier step already did this, only re-arms the flag for
                    // the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);
                        RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

                        //currentParameterTable akkutalisieren
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    // Last, parameters flagged with a range error are reset to their defaults.
                    CConfiguration_250.SanityCheckGeraetAusgelesen(a_data);
                    
                }
                else if (_action == TV4Interfaces.TTV4Action.ReadMemoryModule)
                {
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // For these six communication items a value of "0" is replaced by
                                // "2"; other values and other items stay as they are. An exception
                                // on one item is discarded, so the loop continues with the next
                                // item.
                                if (item.communicationItem == "178" || // TSCNetzFilter
                                    item.communicationItem == "181" || // WebGuardNetzFilter
                                    item.communicationItem == "184" || // PubNetzFilter
                                    item.communicationItem == "361" || // TransDmmxFilter_1
                                    item.communicationItem == "364" || // TransDmmxFilter_2
                                    item.communicationItem == "367")   // TransDmmxFilter_3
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
                    CConfiguration_250.SanityCheckGeraetAusgelesen(a_data);
                }
                else if (_action == TV4Interfaces.TTV4Action.LoadFile)
                {
                    // LoadFile arrives twice per load. The first call only marks the sequence and
                    // suppresses the recompute. The second call resets both flags and does the
                    // actual work.
                    if (!CConfiguration_250.m_bEventVorLadenAbgeschlossen)
                    {
                        CConfiguration_250.m_bEventVorLadenAbgeschlossen = true;
                        // Die für online bereits berechneten Verriegelungen wie beim Uploaden 
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                        CConfiguration_250.m_bEventVorLadenAbgeschlossen = false;

                        // The processed file is loaded on the second call to learn which ids it
                        // contains.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile pllf = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> idStringList = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(pllf);
                        // A file whose only id is 9999 carries the full image in compressed form.
                        // The image is unpacked, given fresh interlocks and imported, and the
                        // recompute below is then skipped. idStringList[0] is read before the
                        // Count test, so an empty list throws here.
                        if (idStringList[0] == "9999" && idStringList.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string str = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] Compressed = AppDatenaustausch.GetAbbildFromCompressedString(str);
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Anlagenabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                                // Copies Compressed.Length bytes into a fresh image. A decoded
                                // image longer than the target array makes BlockCopy throw.
                                Buffer.BlockCopy(Compressed, 0, Anlagenabbild.aDatentraegerabbild, 0, Compressed.Length);
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Anlagenabbild);

                                //currentParameterTable aktualisieren
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Anlagenabbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        // Without a file that holds only id 9999, the image is rebuilt from the
                        // loaded tree values instead.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);
                            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);
                        }
                        CConfiguration_250.SanityCheckGeraetAusgelesen(a_data);
                    }


                    
                }
                else
                {
                    // Other actions act only offline, where either the interlocks are recomputed
                    // or a pending skip from an earlier handler is consumed by re-arming the flag.
                    if (! bOnlineMode)          // Offline
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

                            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

                        }
                        else
                        {
                            // Im KT-Kaltstart-Modus Verriegelungen, Meldeparameter und PA4 Konsistenz beibehalten
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }
                // Runs after each branch that completes, so parameter 9999 reflects the tree as
                // that branch left it.
                CConfiguration_250.ErzeugeKomplettesAbbildFuerID9999(a_data);

                // An empty language code marks the first pass. The application info is stored
                // globally, the language file is loaded and the change handler is subscribed.
                if (Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);

                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                // Any exception in the block above is rethrown to the host, so the modified-state
                // cleanup below runs only when this block succeeds.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

            // Clears the modified mark only when it was not set before this call, so edits the
            // user made earlier stay marked.
            if( !bModifiedVorher && ((TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).isModified())
                ((TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).clearModified();

            return true;
        }


        /// <summary>
        /// Resets every parameter that carries FlagRangeError to its default value and clears the
        /// range error and both limit flags. Values read from a device that lie outside their
        /// limits are thus replaced rather than flagged. Items that are not IBaseParameter are
        /// skipped.
        /// </summary>
        static public void SanityCheckGeraetAusgelesen( IList<ITreeItem> a_data)
        {
            TParameterFlags eFilterAttribute = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

            foreach (ITreeItem item in a_data)
            {
                if (item is IBaseParameter)
                {
                    if ((item.parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                    {
                        item.parameterFlags &= ~eFilterAttribute;
                        item.parameterFlags &= ~TParameterFlags.FlagRangeError;
                        item.Value = item.defaultValue;
                    }
                }
            }
        }

        #endregion


        #region Einstellungen Download prüfen


        /// <summary>
        /// Asks for confirmation, then rewrites derived items before a download. These are the
        /// configuration bytes of eight circuits as one hex string, those of CO9 as a second
        /// string, the active group of M2 parameters, the power and flow limits, three texts and
        /// one byte value. Each step addresses items by iterator offset, so these offsets fix the
        /// item order of a_data. The method returns false only when the message box result is not
        /// OK.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strMsg = "";

            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strMsg);
            bool bJaClicked = StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strMsg, "", a_applicationInfo.applicationTitle, TV4Interfaces.ProviderMessageBoxButtons.OK, TV4Interfaces.ProviderMessageBoxIcon.Warning, TV4Interfaces.ProviderMessageBoxDefaultButton.Button2) == TV4Interfaces.ProviderMessageBoxResultEx.OK;
            int iJaClicked;
            if (bJaClicked)
            {
                iJaClicked = 0;
            }
            else
            {
                iJaClicked = 1; //Notok
            }

            if (iJaClicked == 1)
            {
                return false;
            }
            else
            {
                bool c3 = true;
                int i;
                float[] aHelp = new float[128];

                CDataManager dm = new CDataManager(a_data);
                CObject5573_3_210 anlage_5573_3_210 = new CObject5573_3_210();
                anlage_5573_3_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                anlage_5573_3_210.ExtractCommonData(ref dm);
                anlage_5573_3_210.setup_co_daten();

                string sHelp;
                byte[][] bHardConfArray = Utility.CreateJaggedArray<byte[][]>(8, 3);
                // This circuit order, CO1, CO2, CO4 to CO8 and then CO3, is the order in which
                // PostEditFBArray_210 parses the same hex string back, so both lists must stay
                // identical.
                int[] TechArray = new int[8] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

                // Konfigurationsbytes der Regelkreise als Hex-String zurückschreiben
                for (i = 0; i < 8; i++)
                {
                    Array.Copy(anlage_5573_3_210.conf.info[TechArray[i]], bHardConfArray[i], 3);
                }

                strMsg = string.Empty;
                // The 24 bytes become 48 hex characters. Byte i comes from row i/3, column i%3, so
                // i = 7 reads row 2, column 1, which is the second byte of CO4.
                for (i = 0; i < 24; i++)
                {
                    sHelp = string.Format("{0:X2}", bHardConfArray[i / 3][i % 3]);
                    strMsg += sHelp;
                }
                // Steps back three items from where ExtractCommonData left the iterator, so that
                // the strings land on the configuration items.
                dm.MoveIterator(-3);
                dm.AddString(strMsg, 2, 0);

                strMsg = string.Empty;
                Array.Copy(anlage_5573_3_210.conf.info[CGlobals.CO9], bHardConfArray[0], 3);
                for (i = 0; i < 3; i++)
                {
                    sHelp = string.Format("{0:X2}", bHardConfArray[i / 3][i % 3]);
                    strMsg += sHelp;
                }
                dm.AddString(strMsg, 2, 0);

                // Skips one item and writes 1 into the item after it.
                dm.MoveIterator(1);
                dm.AddString(1, 2, 0);

                // M2-Parameter übernehmen
                c3 = anlage_5573_3_210.WWmitMischer();
                // Copies the active group of nine M2 values onto the base group. With the iterator
                // at item p, it skips 18 items (with mixer) or 9, reads nine floats and returns to
                // p. It writes them to p..p+8, then skips 18 more and ends at p+27, past all three
                // groups.
                int bytes = 0;
                if (c3)
                {
                    dm.MoveIterator(18);
                    bytes = 18;
                }
                else
                {
                    dm.MoveIterator(9);
                    bytes = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    aHelp[i] = (float)dm.ExtractFloat();
                }

                dm.MoveIterator(-bytes - 9);

                for (i = 0; i < 9; i++)
                {
                    dm.AddString(aHelp[i], 2, 0);
                }

                dm.MoveIterator(18);

                // Grenzwerte für Leistung und Durchfluss übernehmen
                bool co1 = false;
                bool co2 = false;
                bool co4 = false;
                bool co5 = false;
                bool co6 = false;

                // These five flags decide which source groups feed the two limit groups. With the
                // iterator at q, the sources are four values each, starting at q (co1), q+4 (co2),
                // q+8 (co4), q+12 (co5) and q+16 (co6). Every move returns to q.
                co1 = anlage_5573_3_210.GetInfo(CGlobals.CO5, 10);
                co2 = anlage_5573_3_210.GetInfo(CGlobals.CO5, 11);
                co4 = anlage_5573_3_210.GetInfo(CGlobals.CO5, 13);
                co5 = anlage_5573_3_210.GetInfo(CGlobals.CO6, 11);
                co6 = anlage_5573_3_210.GetInfo(CGlobals.CO6, 12);

                // The first target, q+20..q+23, comes from co1, otherwise from co6. If co2 and co4
                // are both set, co4 overwrites it. The second target, q+24..q+27, comes from co2,
                // otherwise from co5. A target whose flags are all clear is not written.
                if (co1)
                {
                    for (i = 0; i < 4; i++)
                        aHelp[i] = (float)dm.ExtractFloat();

                    dm.MoveIterator(-4);
                }
                else if (co6)
                {
                    dm.MoveIterator(16);

                    for (i = 0; i < 4; i++)
                        aHelp[i] = (float)dm.ExtractFloat();

                    dm.MoveIterator(-20);
                }

                if (co2)
                {
                    dm.MoveIterator(4);

                    for (i = 0; i < 4; i++)
                        aHelp[i + 4] = (float)dm.ExtractFloat();

                    dm.MoveIterator(-8);
                    if (co4)
                    {
                        dm.MoveIterator(8);

                        for (i = 0; i < 4; i++)
                            aHelp[i] = (float)dm.ExtractFloat();

                        dm.MoveIterator(-12);
                    }
                }
                else if (co5)
                {
                    dm.MoveIterator(12);

                    for (i = 0; i < 4; i++)
                        aHelp[i + 4] = (float)dm.ExtractFloat();

                    dm.MoveIterator(-16);
                }

                if (co1 | co6 | co4)
                {
                    dm.MoveIterator(20);

                    for (i = 0; i < 4; i++)
                        dm.AddString(aHelp[i], 2, 0);

                    dm.MoveIterator(-24);
                }

                if (co2 | co5)
                {
                    dm.MoveIterator(24);

                    for (i = 0; i < 4; i++)
                        dm.AddString(aHelp[i + 4], 2, 0);

                    dm.MoveIterator(-28);
                }

                // q+28 lies past both target groups.
                dm.MoveIterator(28);

                // Dezimaltrenner in Texten ersetzen
                for (i = 0; i < 3; i++)
                {
                    // Each of the three texts is upper-cased and every P becomes a comma, so "1p5"
                    // is written back as "1,5". The iterator steps back one after the read, so the
                    // text is rewritten in its own item.
                    strMsg = dm.ExtractString();
                    strMsg = strMsg.ToUpper();
                    strMsg = strMsg.Replace('P', ',');
                    dm.MoveIterator(-1);
                    dm.AddString(strMsg, 2, 0);
                }

                // The second value is read only to move past it. Stepping back two then writes the
                // first value, cut to its low byte, into its own item, so 300 becomes 44.
                int iWert = dm.ExtractInt();
                int iWert2 = dm.ExtractInt();
                int iByte = (byte)iWert;
                dm.MoveIterator(-2);
                dm.AddString(iByte, 2, 0);

                return true;
            }
        }
        #endregion


        #region  Nach dem SM-Einlesen Versions- und Seriennummer aktualisieren

        /// <summary>
        /// Validates the module version read from a memory module. Five integers are read in order,
        /// and Major is copied into the second item. If Major lies outside Minimum..Maximum, the
        /// first item receives the default value of a_data[0] instead; with Minimum 100, Maximum
        /// 199 and Major 205, the default is written. A default that is not numeric becomes 0
        /// through TryParse.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            int Major = dm.ExtractInt();
            int Minor = dm.ExtractInt();
            int Minimum = dm.ExtractInt();
            int Maximum = dm.ExtractInt();
            int Compatibility = dm.ExtractInt();

            dm.InitIterator();
            dm.MoveIterator(1);
            dm.AddString(Major, 2, 0);

            if (Major < Minimum || Major > Maximum)
            {
                int versionNumber;

                int.TryParse(a_data[0].defaultValue, out versionNumber);
                dm.InitIterator();
                dm.AddString(versionNumber, 2, 0);
            }
            return true;
        }

        #endregion


        #region EGM-Bedienparameter Fb-Array Ex wird von EditFbArray_Ex gerufen


        /// <summary>
        /// Rebuilds the function-block items of all circuits after the CO9 configuration was
        /// edited. The hex string at item 334 is parsed into bytes, and the first three become the
        /// CO9 configuration. setup_co_daten recomputes the states, and each function item is
        /// written back, locked where GetState is false. The remote control's online mode decides
        /// whether the configuration data are updated as well.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] bHardConfArray = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] cHelpArray = new char[3];

            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 o = new CObject5573_3_210();
            o.ExtractCommonData(ref dm);

            dm.InitIterator();
            dm.MoveIterator(334);
            string ArrayWert = dm.ExtractString();
            // The flag item after the string is read only to move past it; its value is replaced
            // by the remote control's online mode on the next line.
            bool bClient = dm.ExtractInt() != 0;

            TV4Interfaces.IApplicationRemoteControl remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bClient = remoteControl.isOnlineMode;


            int ilArrayGroesse = bHardConfArray.Length * bHardConfArray[0].Length;
            Utility.FillArray2<byte>(bHardConfArray, 0, 5, 3);

            int length = ArrayWert.Length;

            // Hex pairs are parsed in order into row i/3, column i%3, so "0A1B2C" yields 0x0A,
            // 0x1B and 0x2C in row 0. An odd trailing character is ignored. More than 15 pairs
            // reach row 5, which does not exist, and throw.
            for (i = 0; i < (length / 2); i++)
            {
                string sHelpArray = ArrayWert.Substring(2 * i, 2);
                bHardConfArray[i / 3][i % 3] = Convert.ToByte(sHelpArray, 16);
            }

            // Only row 0 is used: the first three bytes of the string become the CO9
            // configuration.
            Array.Copy(bHardConfArray[0], o.conf.info[CGlobals.CO9], 3);
            o.setup_co_daten();
            dm.InitIterator();

            // The write order is CO1, CO2, CO4, CO5 (starting at F00), CO6, CO7 and CO9, each up
            // to the named F constant. This order must match the item order in a_data.
            for (i = CGlobals.F01; i < (CGlobals.F20 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO1, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F17 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO2, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F21 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO4, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i < (CGlobals.F23 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO5, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F12 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO6, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F22 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO7, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F22 + 1); i++)
            {
                dm.EnableLock(!o.GetState(CGlobals.CO9, i));
                dm.AddString(o.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            // Skips five items to reach the sensor data.
            dm.MoveIterator(5);
            o.UpdateFuehlerData(ref dm);

            if (bClient)
            {
                o.UpdateConfData(ref dm);
            }
            return true;
        }

        /// <summary>
        /// The same rebuild as PostEditFBArrayEx_210, here for an edit of all eight circuits. The
        /// hex string holds 24 bytes, three per circuit, mapped through the circuit order that
        /// CheckBeforeDownload_190 uses to build the string. Here the client flag comes from the
        /// item after the string, not from the remote control.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            int[] TechArray;

            byte[][] bHardConfArray = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] cHelpArray = new char[3];
            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 anlage_5573_3_210 = new CObject5573_3_210();

            anlage_5573_3_210.ExtractCommonData(ref dm);

            dm.InitIterator();
            dm.MoveIterator(334);
            string ArrayWert = dm.ExtractString();
            bool bClient = dm.ExtractInt() != 0;

            int ilArrayGroesse = bHardConfArray.Length * bHardConfArray[0].Length;

            Utility.FillArray2<byte>(bHardConfArray, 0, 8, 3);
            int length = ArrayWert.Length;


            // Up to 24 pairs fit the eight rows. A longer string throws once i/3 reaches 8.
            for (i = 0; i < (length / 2); i++)
            {
                string sHelpArray = ArrayWert.Substring(2 * i, 2);
                bHardConfArray[i / 3][i % 3] = Convert.ToByte(sHelpArray, 16);
            }

            TechArray = new int[8] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

            for (i = 0; i < 8; i++)
            {
                // Row i becomes the configuration of circuit TechArray[i].
                Array.Copy(bHardConfArray[i], anlage_5573_3_210.conf.info[TechArray[i]], 3);
            }

            anlage_5573_3_210.setup_co_daten();
            dm.InitIterator();

            for (i = CGlobals.F01; i < (CGlobals.F20 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO1, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F17 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO2, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F21 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO4, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i < (CGlobals.F23 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO5, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F12 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO6, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F22 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO7, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (i = CGlobals.F01; i < (CGlobals.F22 + 1); i++)
            {
                dm.EnableLock(!anlage_5573_3_210.GetState(CGlobals.CO9, i));
                dm.AddString(anlage_5573_3_210.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            dm.MoveIterator(5);
            anlage_5573_3_210.UpdateFuehlerData(ref dm);

            if (bClient)
            {
                anlage_5573_3_210.UpdateConfData(ref dm);
            }
            return true;
        }

        #endregion

        #region PostEditAnaBin


        /// <summary>
        /// Combines the selection value with the flag word and writes the result to the flag item
        /// and to g_intSonderFlags_200. A nonzero selection is ORed in, so 4 with flags 0x01 gives
        /// 0x05. A zero selection clears bit 0x20 when it is set (0x25 gives 0x05) and otherwise
        /// leaves the flags as they are.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int i = dm.ExtractInt();
            int sflags = dm.ExtractInt();

            if (i == 0)
            {
                if ((sflags & 32) == 0)
                {
                    sflags |= i;
                }
                else
                {
                    sflags &= ~32;
                }
            }
            else
                sflags |= i;

            string field1 = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", i, sflags);

            dm.MoveIterator(-1);
            dm.AddString(sflags, 2, 0);
            CGlobals.g_intSonderFlags_200 = sflags;

            return true;
        }
        #endregion


        #region PostEditBEArray_200 wird von EditBEArray_200 gerufen


        /// <summary>
        /// Splits one flag word into lock items. Indices 9, 16 and 10 of tBitPositions give bits 8,
        /// 14 and 9, which are written to items 1 to 3. Item 4 is skipped, and then bit 8 again and
        /// the direct bits 12 and 13 go to items 5 to 7. Each item gets 1 when its bit is set and 0
        /// otherwise, so 0x2100 writes 1, 0, 0 and then 1, 0, 1.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            //                        0  1  2  3  4  5  6  7  8  9  10  11   12  13  14  15   16
            int[] tBitPositions = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int i = dm.ExtractInt();

            string strArrayList = "";
            strArrayList = string.Format("{0:X2}", i);

            // INT10: Nachtabsenkung sperren
            dm.AddString((i & (1 << tBitPositions[9])) == 0x0 ? 0 : 1, 2, 0);

            // INT17: Anlagenschutz sperren
            dm.AddString((i & (1 << tBitPositions[16])) == 0x0 ? 0 : 1, 2, 0);

            // INT11: Urlaubsabsenkung sperren
            dm.AddString((i & (1 << tBitPositions[10])) == 0x0 ? 0 : 1, 2, 0);

            dm.MoveIterator(1);

            // INT10: Nachtabsenkung sperren
            dm.AddString((i & (1 << tBitPositions[9])) == 0x0 ? 0 : 1, 2, 0);

            // Fernverstellung sperren
            dm.AddString((i & (1 << 12)) == 0x0 ? 0 : 1, 2, 0);

            // AutomKommandoanschluss sperren
            dm.AddString((i & (1 << 13)) == 0x0 ? 0 : 1, 2, 0);

            return true;
        }
        #endregion


        #region Parameterdialog Schleichmengenbegrenzung

        /// <summary>
        /// Edits the choice with a combo dialog filled from value pairs in a_data. The version item
        /// is replaced by the database version. Below 200 the pairs start four items further on,
        /// and only one dialog runs. From 200 on, a zero choice sets bit 0 of g_intSonderFlags2_200
        /// and opens a second dialog for bit iBitPos of the flag item, while any other choice
        /// clears bit 0. Finally item 0 receives the choice and item 6 the global flags.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string strCount = string.Format("{0}", dm.GetCount());

            CComboEditDlg cEditDlg = new CComboEditDlg();
            string strField1 = dm.ExtractString();
            string strVersionNo = dm.ExtractString();
            strVersionNo = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strText = dm.ExtractString();
            int iBitPos = dm.ExtractInt();
            int iFlags = dm.ExtractInt();
            int iAnz = dm.ExtractInt();

            string hs1 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            // Item 6 seeds the global flag word that the dialogs modify and that is written back
            // at the end.
            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();

            hs1 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int count = 0;
            bool bFond = false;

            // Vorbelegung holen
            if (int.Parse(strVersionNo) < 200)    // und damit offline
            {
                // 1. Offline Selection
                // ignoriere den 0x0A Wert
                dm.MoveIterator(4);
                // A count of 4 means two key/value pairs; each pass consumes one pair and
                // subtracts 2.
                count = 4;

                // fülle OFFLINE selection
                while (count != 0)
                {
                    string strHelp3 = dm.ExtractString();
                    string strHelp4 = dm.ExtractString();

                    try
                    {
                        // A duplicate key throws ArgumentException, which is ignored below, so the
                        // first pair with a given key is the one kept.
                        cEditDlg.m_dataMap.Add(strHelp3, strHelp4);
                        if (string.Compare(strHelp4, strField1) == 0)
                        {
                            bFond = true;
                        }
                    }
                    catch (System.ArgumentException)
                    {
                    }
                    count = count - 2;
                }

                if (!bFond)
                {
                    // A current value that is not among the pairs must still be numeric, or
                    // int.Parse throws FormatException.
                    int value = int.Parse(strField1);
                }


                cEditDlg.m_strChoice = string.Format("{0}", strField1);
                cEditDlg.m_strText = string.Format("{0}", strText);
                cEditDlg.ShowDialog();

                bool? result = cEditDlg.DialogResult;
                bool bCheck = true;

                // nur bei OK
                if ((result == bCheck) && (result.HasValue))
                {
                    // Only an OK result, that is DialogResult true, takes the new choice. Cancel
                    // or closing the dialog keeps the old value.
                    strField1 = string.Format("{0}", cEditDlg.m_strChoice);
                }
            }

            else
            {
                // 2. Process Selection
                // 5573.3 muss an dieser Stelle Offlineauswahl und Onlineauswahl unterscheiden

                count = 4;

              // insgesamt vier Einträge
                while (count != 0)
                {
                    string strKey = dm.ExtractString();
                    string strWert = dm.ExtractString();

                    try
                    {
                        // In this branch a duplicate key is reported in a message box and then
                        // skipped.
                        cEditDlg.m_dataMap.Add(strKey, strWert);

                        if (string.Compare(strWert, strField1) == 0)
                        {
                            bFond = true;
                        }
                    }
                    catch (System.ArgumentException conValue)
                    {
                        MessageBox.Show(conValue.Message + ": " + conValue.StackTrace);
                    }

                    count = count - 2;
                }

                cEditDlg.m_strChoice = string.Format("{0}", strField1);
                cEditDlg.m_strText = string.Format("{0}", strText);
                cEditDlg.ShowDialog();

                bool? result = cEditDlg.DialogResult;
                bool bCheck = true;

                // nur bei OK
                if ((result == bCheck) && (result.HasValue))
                {
                    strField1 = string.Format("{0}", cEditDlg.m_strChoice);
                    // A nonzero choice clears bit 0 of the global flags. Zero sets bit 0 and then
                    // asks for the bit in iFlags.
                    if (int.Parse(strField1) != 0)
                    {
                        // Schleichmengenbegrenzung
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        // Eingabe
                        CGlobals.g_intSonderFlags2_200 |= 1;

                        string strFormat = "{0}";      // eintragen
                        int cm;
                        // The second dialog starts at "0" or "1" according to bit iBitPos. With
                        // iBitPos 3 and iFlags 0x08 it starts at "1".
                        if ((iFlags & (1 << iBitPos)) == 0)
                        {
                            cm = 0;
                        }
                        else
                        {
                            cm = 1;
                        }
                        string ds = string.Format(strFormat, cm);
                        string ff = string.Format("{0}  {1:X4}", ds, iFlags);

                        count = 4;
                        bFond = false;
                        cEditDlg = new CComboEditDlg();
                        cEditDlg.m_dataMap.Clear();

                        // The next two pairs on the iterator, following the ones the first loop
                        // consumed, fill the second dialog.
                        while (count != 0)
                        {
                            string hs0 = dm.ExtractString();
                            string hs2 = dm.ExtractString();

                            try
                            {
                                cEditDlg.m_dataMap.Add(hs0, hs2);

                                if (string.Compare(hs2, ds) == 0)
                                {
                                    bFond = true;
                                }
                            }
                            catch (System.ArgumentException ex)
                            {
                                System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                            }
                            count = count - 2;
                        }

                        cEditDlg.m_strChoice = string.Format("{0}", ds);
                        cEditDlg.m_strText = string.Format("{0}", strText);
                        cEditDlg.ShowDialog();

                        result = cEditDlg.DialogResult;
                        bCheck = true;
                        if ((result == bCheck) && (result.HasValue))
                        {
                            ds = string.Format("{0}", cEditDlg.m_strChoice);
                            ff = string.Format("user choice={0}", ds);

                            // Sets or clears bit iBitPos and writes iFlags back to item 4, the
                            // item it was read from. Choosing 0 with iBitPos 3 turns 0x0C into
                            // 0x04.
                            int bb = int.Parse(ds);
                            if (bb == 0)
                                iFlags = iFlags & (~(1 << iBitPos));
                            else
                                iFlags = iFlags | (1 << iBitPos);

                            dm.InitIterator();
                            dm.MoveIterator(4);
                            dm.AddString(iFlags, 2, 0);

                        }
                    }
                }
            }

            // Item 0 takes the choice. After that write, skipping five reaches item 6, where the
            // global flags were read.
            dm.InitIterator();
            dm.AddString(strField1, 2, 0);

            dm.MoveIterator(5);
            dm.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);

            hs1 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }

        /// <summary>
        /// Maps a raw value to its display text. The second element of each of two pairs is
        /// compared with item 0, and on a match the first element is returned; otherwise the raw
        /// value comes back unchanged. With pairs ("A","0") and ("B","1"), "1" becomes "B". Below
        /// version 200 the pairs start four items later.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string strField1 = dm.ExtractString();
            string strVersionNo = dm.ExtractString();
            strVersionNo = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strHelp = string.Format("Value To Convert({0}", strField1);

            int count = dm.GetCount();
            dm.MoveIterator(1);
            if (int.Parse(strVersionNo) < 200)    // und damit offline
            {
                dm.MoveIterator(4);
                count = 4;
            }
            else
            {
                count = 4;
            }
            string strHelpSource = "";
            string strHelpResult = "";

            bool bFond = false;
            while (count != 0)
            {
                strHelpSource = dm.ExtractString();
                strHelpResult = dm.ExtractString();
                string strHelpKompare = strHelpResult;
                if (strHelpKompare.CompareTo(strField1) == 0)
                {
                    bFond = true;
                    break;
                }
                count = count - 2;
            }

            if (bFond)
            {
                strHelp = string.Format("Value({0})   {1} --> {2}", strField1, strHelpSource, strHelpResult);
                strField1 = strHelpSource;
            }

            return new TConvertInResult { iconIndex = -1, Value = strField1 };
        }

        /// <summary>
        /// Inverse of ConvertSchleichMengBegrToProcessed. The first element of each pair is
        /// compared and the second returned, so with the pairs above "B" maps back to "1". An
        /// unmatched value is returned unchanged.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string strField1 = dm.ExtractString();
            string strVersionNo = dm.ExtractString();
            strVersionNo = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string strHelp = string.Format("Value To Convert({0}", strField1);

            int count = dm.GetCount();
            dm.MoveIterator(1);
            if (int.Parse(strVersionNo) < 200)    // und damit offline
            {
                dm.MoveIterator(4);
                count = 4;
            }
            else
            {
                count = 4;
            }
            string strHelpSource = "";
            string strHelpResult = "";

            bool bFond = false;
            while (count != 0)
            {
                strHelpSource = dm.ExtractString();
                strHelpResult = dm.ExtractString();
                string strHelpKompare = strHelpSource;
                if (strHelpKompare.CompareTo(strField1) == 0)
                {
                    bFond = true;
                    break;
                }
                count = count - 2;
            }

            strHelp = string.Format(" Reverse Value({0})  {1} --> {2}", strField1, strHelpSource, strHelpResult);

            if (bFond)
            {
                strField1 = strHelpResult;
            }

            return strField1;
        }

        #endregion


        #region  Parameterdialog WM.Zähler wahl_ba

        /// <summary>
        /// Updates the flag word from the selection and writes it back. A nonzero selection clears
        /// bit 2, so flags 3 become 1 and flags 1 stay 1. A zero selection sets bit 2. The result
        /// is stored in g_intSonderFlags_200 before the common data are rewritten.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            CObject5573_3_210 anlage_5573_3_210 = new CObject5573_3_210();
            anlage_5573_3_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;


            anlage_5573_3_210.ExtractCommonData(ref dm);

            int i = dm.ExtractInt();

            int sflags = dm.ExtractInt();

            if (i != 0)
            {
                if ((sflags & 2) == 0)
                {
                    sflags |= 0;
                }
                else
                {
                    sflags &= ~2;
                }
            }
            else
                sflags |= 2;

            CGlobals.g_intSonderFlags_200 = sflags;

            anlage_5573_3_210.setup_co_daten();
            anlage_5573_3_210.UpdateCommonData(ref dm);

            dm.MoveIterator(1);
            dm.AddString(sflags, 2, 0);

            return true;
        }

        /// <summary>
        /// Keeps a value in step with bit bitIndex of a flag word. From version 200 on, a nonzero
        /// value is replaced by the stored bit, which leaves the flag word unchanged. Below 200 the
        /// value sets or clears the bit: version 150, value 1, bitIndex 3 and flag word 0 give flag
        /// word 8. The value is written flg times from item 7 on, item 2 receives the bit and item
        /// 4 the flag word.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            float strVal = (float)dm.ExtractFloat();    // kommt als Float

            // The float in item 0 is read only to move past it. The comparisons below use the
            // database version instead.
            strVal = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int i = dm.ExtractInt();    // wird auf 0 gesetzt 

            // From version 200 on, a zero value ends the edit immediately; otherwise the value is
            // taken from bit bitIndex of the flag word.
            if (i == 0 && strVal >= 200)
            {
                return true;
            }
         
            dm.MoveIterator(1);

            int bitIndex = dm.ExtractInt();
            int flagWord = dm.ExtractInt();
            int anz = dm.ExtractInt();
            int flg = dm.ExtractInt();

            if (strVal >=200)
            { 
                i = (flagWord & (1 << bitIndex)) == 0 ? 0 : 1;
            }

            // tracen
            string DebugValue;
            if (flg != 0)
            {
                DebugValue = string.Format("PostEditSchleichMengBegr {0} value {1}",a_data.Count,i);
            }

            for (int x = 0; x < flg; x++)
            {
                dm.AddString(i, 2, 0);
            }

            if (i == 0)
            {
                flagWord = flagWord & (~(1 << bitIndex));
            }
            else
            {
                flagWord = flagWord | (1 << bitIndex);
            }
            dm.InitIterator();
            dm.MoveIterator(2);
            
            // Synonymes NG-Bit schreiben!
            dm.AddString((flagWord & (1 << bitIndex))==0 ? 0 : 1, 2, 0);


            dm.MoveIterator(1);
            dm.AddString(flagWord, 2, 0);
            dm.MoveIterator(2);
            
            string DebugNG = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flagWord, i);

            return true;
        }


        #endregion


        #region PostEditSpecialFunctions_200 wird von EditSpecialFunctions gerufen

        /// <summary>
        /// Item 2 receives 32 or 0, taken from bit 5 of the first item. Users at level 1 or 3 set
        /// g_intExtKurzAdap_200 to 1, which also sets bit 0 of the value written back to item 0. So
        /// 0x20 at level 3 gives 32 in item 2 and 0x21 in item 0. The second item is read only to
        /// move past it; its value is replaced by the user level.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int i = dm.ExtractInt();
            int t = dm.ExtractInt();

            t = a_applicationInfo.getDatabase().userLevel;
            int t1 = ((i & 32) != 0) ? 32 : 0;

            switch (t)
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
                i |= CGlobals.g_intExtKurzAdap_200;
            }

            dm.AddString(t1, 2, 0);

            dm.InitIterator();
            dm.AddString(i, 2, 0);

            return true;
        }


        /// <summary>
        /// Stores the tariff switch value globally and normalises it in its own item. 129 and 130
        /// become 128, 1 and 2 become 0, and other values are kept. Once the first rule has
        /// produced 128, the second rule no longer matches.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            int i = dm.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = i;


            // beim Zurückschreiben einen Wert ungleich Null ohne das Bit 7  (SW = 81 PW = 80) muss aussortiert werden

            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            // beim Zurückschreiben einen Wert ungleich Null ohne Setzung des Bit 7 (1/2)

            if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        /// <summary>
        /// Reads the first string and returns true; a_data is left unchanged.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strHlp;

            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            strHlp = dm.ExtractString();

            return true;
        }

        /// <summary>
        /// Stores the first item as g_intSonderFlags2_200 and writes its bit 0 to the next item, so
        /// 5 gives 1 and 4 gives 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int i = dm.ExtractInt();

            CGlobals.g_intSonderFlags2_200 = i;

            dm.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);

            return true;
        }


        /// <summary>
        /// Stores the start and stop times globally. EnableLock is called with true when the times
        /// differ and with false when they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            CGlobals.g_intStartZeit_200 = dm.ExtractInt();
            CGlobals.g_intStopZeit_200 = dm.ExtractInt();

            dm.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return true;
        }

        /// <summary>
        /// Stores the float truncated toward zero, so 12.9 is stored as 12. A nonzero first item
        /// selects the flow limit global, and zero selects the power limit global.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int i = dm.ExtractInt();        // 0x00000000 == Durchfluss
            double d = dm.ExtractFloat();

            if (i != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)d;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)d;

            return true;
        }

        #endregion


        #region PostReadSchleichMengBegr wird von Initialisierung gerufen


        /// <summary>
        /// Read-time counterpart of PostEditSchleichMengBegr with the early return reversed: it
        /// returns at once when the value is nonzero and the number in item 0 is 200 or more.
        /// Unlike the edit handler, item 0 is used as read rather than replaced by the database
        /// version. anz is also written back after the flag word, into item 5.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            float strVal = (float)dm.ExtractFloat();    // kommt als Float

            int i = dm.ExtractInt();    // wird auf 0 gesetzt 

            if (i != 0 && strVal >= 200)
            {
                return true;
            }
            
            dm.MoveIterator(1);

            int bitIndex = dm.ExtractInt();
            int flagWord = dm.ExtractInt();
            int anz = dm.ExtractInt();
            int flg = dm.ExtractInt();

            // From 200 on, only a zero value gets here, and it is replaced by the stored bit, so
            // the flag word stays unchanged.
            if (strVal >= 200)
            {
                i = (flagWord & (1 << bitIndex)) == 0 ? 0 : 1;
            }

            // tracen
            string DebugValue;
            if (flg != 0)
            {
                DebugValue = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), i);
            }

            for (int x = 0; x < flg; x++)
            {
                dm.AddString(i, 2, 0);
            }

            if (i == 0)
            {
                flagWord = flagWord & (~(1 << bitIndex));
            }
            else
            {
                flagWord = flagWord | (1 << bitIndex);
            }
            dm.InitIterator();
            dm.MoveIterator(2);

            // Synonymes NG-Bit schreiben!
            dm.AddString((flagWord & (1 << bitIndex)) == 0 ? 0 : 1, 2, 0);

            dm.MoveIterator(1);
            dm.AddString(flagWord, 2, 0);
            dm.AddString(anz, 2, 0);

            string DebugNG = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flagWord, i);

            return true;
        }

        #endregion


        #region EGM-Bedienparameter WM.Zähler WM1 Ablesen - Darstellung

        /// <summary>
        /// zugehöriger Eventhandler: PostWriteWMZ1ReadingMode
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Keeps only the low four bits of the mode item, so 0x23 becomes 3, and writes the
            // result back to that item. The lock is released only when the first item is 2, the
            // mode is 1 and F10 of CO6 is set. An exception is shown in a message box, and the
            // handler then returns false.
            try
            {
                CDataManager dm = new CDataManager(a_data);
                CObject5573_3_210 anlage_5573_3_210 = new CObject5573_3_210();
                anlage_5573_3_210.ExtractCommonData(ref dm);
                anlage_5573_3_210.setup_co_daten();
                anlage_5573_3_210.UpdateCommonData(ref dm);

                int i = dm.ExtractInt();

                int ret = dm.ExtractInt();

                ret &= 15;

                dm.MoveIterator(-1);
                dm.AddString(ret, 0, 16388);

                dm.EnableLock(!((i == 2) && (ret == 1) && anlage_5573_3_210.GetInfo(CGlobals.CO6, CGlobals.F10)));

                return true;
            }
            catch (Exception ex)
            {
                string exText = "PostEditWMZ1ReadingMode_190: ";
                exText += ex.Message;
                MessageBox.Show(exText);
                return false;
            }
        }

        #endregion


        #region PostEditWMZ1TarUmSchaltung_200 wird von EditWMZ1TarUmSchaltung geruft

        /// <summary>
        /// When bca is set, the low bytes of the value and of the flag are ORed and written to the
        /// flag item, so 0x80 and 0x02 give 0x82. Otherwise the flag goes through the same
        /// normalisation as in PostWriteWMZ1TarUmSchaltung_200. In both cases the flag is first
        /// stored in g_intTarifUmSchaltung_200.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dm = new CDataManager(a_data);

                dm.InitIterator();

                bool bca = dm.ExtractInt() != 0;
                int i = dm.ExtractInt();
                int widmeters_flag = dm.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = widmeters_flag;

                if (bca)
                {
                    widmeters_flag = (byte)i | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    dm.MoveIterator(-1);
                    dm.AddString(widmeters_flag, 2, 0);
                }
                else
                {
                    // beim Zurückschreiben einen Wert ungleich Null ohne das Bit 7  (SW = 81 PW = 80) muss aussortiert werden
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        dm.MoveIterator(-1);
                        dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }

                    // beim Zurückschreiben einen Wert ungleich Null ohne Setzung des Bit 7 (1/2)
                    if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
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
                string exText = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                MessageBox.Show(exText);
                return false;
            }
        }

        #endregion


        #region EGM_Bedienparameter WM.Zähler WM1   32 Strömungsgeschwindigkeiten, 33-34 Durchfluss

        /// <summary>
        /// Writes stored limit values back into their source groups. Online, or when the offline
        /// item is zero, the eight values at offsets 20..27 from item 2 are read, and values 1 and
        /// 5 go to the power and flow limit globals. The two groups of four are then written to the
        /// positions selected by co1, co2, co4 and co5. This mirrors CheckBeforeDownload_190, which
        /// fills the same two groups from the same source positions.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool co1 = false;
            bool co2 = false;
            bool co4 = false;
            bool co5 = false;
            bool co6 = false;
            bool client = false;
            int i;
            double[] aHelp = new double[8];

            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 anlage_3510 = new CObject5573_3_210();

            anlage_3510.m_iUserLevel = anlage_3510.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;


            anlage_3510.ExtractCommonData(ref dm);
            anlage_3510.setup_co_daten();

            co1 = anlage_3510.GetInfo(CGlobals.CO5, 10);
            co2 = anlage_3510.GetInfo(CGlobals.CO5, 11);
            co4 = anlage_3510.GetInfo(CGlobals.CO5, 13);
            co5 = anlage_3510.GetInfo(CGlobals.CO6, 11);
            co6 = anlage_3510.GetInfo(CGlobals.CO6, 12);
            
            // The item value is read only to move past it; the remote control's online mode
            // replaces it.
            client = dm.ExtractInt() != 0;
            TV4Interfaces.IApplicationRemoteControl remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            client = remoteControl.isOnlineMode;

            bool bOffline = dm.ExtractInt() != 0;
            client = client || !bOffline;

            if (client)
            {
                dm.MoveIterator(20);

                // Grenzwerte holen, alle
                for (i = 0; i < 8; i++)
                {
                    aHelp[i] = (float)dm.ExtractFloat();
                }

                CGlobals.g_intLeistungGrenzWertHk_200   = (int)aHelp[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)aHelp[5];
            

                // Returns to item 2, the base of the source groups; each branch below returns
                // there after writing.
                dm.MoveIterator(-28);
                // first write Q
                if (co1)
                {
                    // write qvmin und qvmax for CO1
                    for (i = 0; i < 4; i++)
                        dm.AddString(aHelp[i], 2, 0);

                    dm.MoveIterator(-4);
                }

                // co4 is written only together with co2, and co5 only when co2 is clear.
                if (co2)
                {
                    //write qvo_min und qvo_max for CO2
                    dm.MoveIterator(4);

                    for (i = 0; i < 4; i++)
                        dm.AddString(aHelp[i + 4], 2, 0);

                    dm.MoveIterator(-8);
                    if (co4)
                    {
                        //write potenz_min und potenz_max for CO4
                        dm.MoveIterator(8);

                        for (i = 0; i < 4; i++)
                            dm.AddString(aHelp[i], 2, 0);

                        dm.MoveIterator(-12);
                    }
                }
                else
                    if (co5)
                    {
                        dm.MoveIterator(12);

                        for (i = 0; i < 4; i++)
                            dm.AddString(aHelp[i + 4], 2, 0);

                        dm.MoveIterator(-16);
                    }
            }
            return true;
        }

        #endregion


        #region PostEditWMZ1ModelCode_210 wird von EditWMZ1ModelCode_210 gerufen

        /// <summary>
        /// Checks the model code and updates the lock. A first value outside 2..5 is replaced by
        /// the second value, which is also written to item 142, so 7 with a stored 3 becomes 3.
        /// Item 145 is then read, and the lock is released only when the code is 2, that item is 1
        /// and F10 of CO6 is set.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dm = new CDataManager(a_data);

                CObject5573_3_210 anlage_5552_3_210 = new CObject5573_3_210();
                anlage_5552_3_210.ExtractCommonData(ref dm);
                anlage_5552_3_210.setup_co_daten();
                anlage_5552_3_210.UpdateCommonData(ref dm);

                int client = dm.ExtractInt();
                int ret = dm.ExtractInt();

                // Range-Check 2...5
                if (client < 2 || client > 5)
                {
                    // From Anlage
                    dm.InitIterator();
                    dm.MoveIterator(142);
                    dm.AddString(ret, 2, 1); // Mit CDataModified Blockade beim Senden.
                    client = ret;
                }

                dm.InitIterator();
                dm.MoveIterator(143);
                dm.MoveIterator(2);
                int ii = dm.ExtractInt();
                dm.EnableLock(!((client == 2) && (ii == 1) && anlage_5552_3_210.GetInfo(CGlobals.CO6, CGlobals.F10)));

                return true;
            }
            catch (Exception ex)
            {
                string exText = "PostEditWMZ1ModelCode_190: ";
                exText += ex.Message;
                MessageBox.Show(exText);
                return false;
            }
        }

        #endregion


        #region PostEditM2Param_210 wird von PostEditM2Param gerufen

        /// <summary>
        /// Copies one group of nine M2 parameters onto another. With the first item nonzero, the
        /// active group is copied to items 1..9; that group lies at items 10..18, or at 19..27 when
        /// WWmitMischer is true. With the first item zero, items 1..9 are copied onto the active
        /// group instead.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool c3;
            bool client = false;
            bool bOnlineMode = false;
            int i;
            int bytes;
            float[] aHelp = new float[9];


            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 anlage_5608_210 = new CObject5573_3_210();

            anlage_5608_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;


            anlage_5608_210.ExtractCommonData(ref dm);
            anlage_5608_210.setup_co_daten();

            bool b36 = anlage_5608_210.GetInfo(CGlobals.CO9, CGlobals.F08);

            c3 = anlage_5608_210.WWmitMischer();

            TV4Interfaces.IApplicationRemoteControl remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bOnlineMode = remoteControl.isOnlineMode;

            int i1 = dm.ExtractInt() != 0 ? 1 : 0;
            client = i1 != 0;


            bytes = 0;

            if (client)            // Eingabe
            {
                if (c3)
                {
                    dm.MoveIterator(18);
                    bytes = 18;
                }
                else
                {
                    dm.MoveIterator(9);
                    bytes = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    aHelp[i] = (float)dm.ExtractFloat();
                }

                dm.MoveIterator(-bytes - 9);

                for (i = 0; i < 9; i++)
                {
                    dm.AddString(aHelp[i], 2, 0);
                }
            }

            else
            {
                // Anzeige
                for (i = 0; i < 9; i++)
                {
                    aHelp[i] = (float)dm.ExtractFloat();
                }


                if (c3)
                {
                    dm.MoveIterator(9);
                }
                else
                {
                    dm.MoveIterator(0);
                }

                for (i = 0; i < 9; i++)
                {
                    dm.AddString(aHelp[i], 2, 0);
                }
            }
            return true;
        }


        #endregion


        #region PostEditAnaBin_200 wird von EditAnaBin gerufen


        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }


        #endregion


        #region EGM-Bedienparameter Ausgänge Regelkreisabhängigkeit

        /// <summary>
        /// Offers only the circuit combinations that the controller image allows. The image built
        /// from the tree yields the bit mask iVor. Every nonzero i whose bits all lie within iVor
        /// is offered, so iVor 5 offers 1 (RK1), 4 (RK3) and 5 (RK1 + RK3). The map is keyed by
        /// display text with the number as value, and the chosen number is written back to item 0.
        /// An iVor above 15 reaches numbers missing from dAdaption and throws KeyNotFoundException.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<string, string> dAdaption = new Dictionary<string, string>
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

            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string hs1 = dm.ExtractString();
            int iVor = 0;
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            // The image is built from the whole tree so that RENVOTIX_250 can derive which
            // circuits may take priority.
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

            RENVOTIX_250.RENVOTIXRangeVorrangRegelkreisBestimmen(ref tReglerabbild, ref iVor);

            CComboEditDlg cEditDlg = new CComboEditDlg();

            for (int i = 0; i <= iVor; i++)
            {
                if (((i & iVor) > 0) && (i & ~iVor) == 0)
                {
                    cEditDlg.m_dataMap.Add(dAdaption[i.ToString()], i.ToString());
                }
            }

            cEditDlg.m_strChoice = string.Format("{0}", hs1);
            cEditDlg.m_strText = string.Format("{0}", a_data[0].name);
            cEditDlg.ShowDialog();

            bool? result = cEditDlg.DialogResult;
            bool bCheck = true;

            if ((result == bCheck) && (result.HasValue))
            {
                hs1 = string.Format("{0}", cEditDlg.m_strChoice);
            }

            dm.MoveIterator(-1);
            dm.AddString(hs1, 2, 0);

            return true;
        }

        #endregion


        #region ConvertVorrangToProcessed wird von UpdateAfterUpload bzw. von ModuleLoader_250 gerufen


        /// <summary>
        /// Turns a stored number into its display text. After the value and one more item, the
        /// remaining items are read as pairs of text and number. The first pair whose number equals
        /// the value supplies the text, and a value without a pair yields "Rk1". With seven items
        /// count starts at 5, and two pairs are checked. An exception is shown in a message box,
        /// and the result is returned as far as it was filled.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            TConvertInResult tConvertInResult = new TConvertInResult();
            // The icon index is taken from the second item.
            tConvertInResult.iconIndex = a_data[1].iconIndex;

            try
            {
            dm.InitIterator();

            string strHlp = dm.ExtractString();
            string hs0 = dm.ExtractString();

                string sDataLog = strHlp + ", " + hs0;

                int count = dm.GetCount();
                sDataLog = sDataLog + count.ToString() + ", ";
                count = count - 2;

            string hs2 = string.Empty;
                string hs3, hs1;
                string strHelpSource = hs2;
                hs3 = hs2;
                hs1 = hs2;

            bool bFond = false;
            while (count >= 2)
            {
                hs1 = dm.ExtractString();
                hs3 = dm.ExtractString();
                    sDataLog = sDataLog + "(" + hs1 + ", " + hs3 + "), ";
                    
                    // compare werte
                strHelpSource = hs3;
                if (string.Compare(strHelpSource, strHlp) == 0)
                {
                    bFond = true;
                    break;
                }
                count = count - 2;
            }

            if (bFond)
            {
                    tConvertInResult.Value = hs1;
                }
                else
                {
                    tConvertInResult.Value = string.Format("{0}", "Rk1");
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return tConvertInResult;
        }


        /// <summary>
        /// Inverse lookup: the first element of each pair is compared with the value, and the
        /// second element is returned. An unmatched value is returned unchanged. count starts at
        /// GetCount - 1 and drops by 2 per pair, so the loop ends at zero only when the items are
        /// the value plus whole pairs; five items give two pairs.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string strHlp = dm.ExtractString();

            int count = dm.GetCount();
            count--;

            string strHelpSource = string.Empty;
            string hs2;
            string hs0 = strHelpSource;
            hs2 = strHelpSource;
            string strHelpResult = strHelpSource;

            bool bFond = false;
            while (count != 0)
            {
                strHelpResult = dm.ExtractString();
                hs2 = dm.ExtractString();

                // compare werte
                strHelpSource = strHelpResult;
                if (string.Compare(strHelpSource, strHlp) == 0)
                {
                    bFond = true;
                    break;
                }
                count -= 2;
            }

            if (bFond)
            {
                strHlp = hs2;
            }
            
            return strHlp;
        }


        /// <summary>
        /// PostEditVorrang
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Copies the first value into the second item.
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();


            int i = dm.ExtractInt();

            dm.AddString(i, 2, 0);

            return true;
        }

        #endregion


        #region Reglerabbildfunktionen 


        /// <summary>
        /// Handles a changed function block. The first item is the edited parameter, and it is
        /// removed from the caller's list. Its match is searched by id after the STARTREGLERABBILD
        /// marker, skipping directory table items; without a match the handler returns. A walk back
        /// to the enclosing directory table counts the FBPARAMETERANFANG markers on the way, and
        /// the name of the item after that table gives the block number. RENVOTIX_250 then changes
        /// the block in an image of the tree, and the image is imported back.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Alle Anlagenparameter wie EE und EEReset holen

            int apos_Fbit = 0;
            int wf_Fbit = 0;
            int ii = 0;
            int z = 0;
            int o = 0;

            // eigene Werte anpoppen
            ITreeItem serverptr = a_data[0];
            // RemoveAt changes the caller's list, and the image below is generated from the list
            // without this item.
            a_data.RemoveAt(0);

            IBaseParameter teilptr = (IBaseParameter)serverptr;

            while (a_data[ii++].name != "STARTREGLERABBILD") ;     // Anlagenteil erkennen

            // Baustein suchen
            int o2 = ii;
            // ii stands one past the marker. A list without the marker makes the while loop above
            // run past the end and throw.
            for (o = o2; o < a_data.Count; o++)
            {
                if (!a_data[o].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    // Items that are not IBaseParameter throw InvalidCastException, which is
                    // ignored, so only parameters are compared by id.
                    try
                    {
                        if (teilptr.id == ((IBaseParameter)a_data[o]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

            }

            if (o == a_data.Count)
                return true;

            apos_Fbit = o;

            // Bausteinnr anhand Integerparameter bestimmen
            while (true)
            {
                // Stops at the nearest directory table before the match. z counts the markers
                // between that table and the match, so two markers give z = 2.
                o--;

                if (a_data[o].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;

                if (a_data[o].name == "FBPARAMETERANFANG")
                    z++;
            }
            // The item after the directory table must have a numeric name, or Convert.ToInt32
            // throws.
            wf_Fbit = Convert.ToInt32(a_data[o + 1].name);

            // neue Reglerabbild erzeugen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

            // FB_ aendern 
            RENVOTIX_250.QCAFBAendern(ref tReglerabbild, wf_Fbit, z);

            // neue Bedienparameter schreiben, alle anderen bleiben wie gehabt
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

            // The interlocks were handled with the block change, so the next UpdateAfterUpload_200
            // pass skips its recompute once.
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Applies a plant change. The image starts from cold-start values and is overlaid with the
        /// tree. RENVOTIXAnlageAendern then changes it, and the result is imported back.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // neue Reglerabbild erzeugen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_250.RENVOTIXReglerKaltstart(ref tReglerabbild);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

            // Anlage aendern
            RENVOTIX_250.RENVOTIXAnlageAendern(ref tReglerabbild);

            // neue Bedienparameter schreiben, alle anderen bleiben wie gehabt
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Handles one changed parameter inside a function block. Like FB_Aendern, it locates the
        /// matching item after STARTREGLERABBILD, but it moves the edited item to the end of the
        /// list instead of dropping it. Besides the block number and the count of earlier blocks,
        /// it also passes the parameter's position within its block.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Change einzelner Parameter ausgelöst nach PreEditFbParameter

            // Alle Anlagenparameter wie EE und EEReset holen

            int apos_Fbit = 0;
            int wf_Fbit = 0;

            int ii = 0;
            int z = 0;
            int o = 0;
            int iOffset = 0;

            // eigene Werte anpoppen
            ITreeItem serverptr = a_data[0];
            a_data.RemoveAt(0);
            // Re-appended, so the list keeps the item, now at its end.
            a_data.Add(serverptr);

            IBaseParameter teilptr = (IBaseParameter)serverptr;

            while (a_data[ii++].name != "STARTREGLERABBILD") ;     // Anlagenteil erkennen

            // Baustein suchen
            int o2 = ii;
            for (o = o2; o < a_data.Count; o++)
            {
                if (!a_data[o].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (teilptr.id == ((IBaseParameter)a_data[o]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            

            // jetzt die Parameternummer innerhalb des Fb markieren
            apos_Fbit = o;

            // iOffset counts back to the FBPARAMETERANFANG marker. With the marker at 40 and the
            // match at 43, items 42 and 41 are checked first, and iOffset ends at 2, the
            // zero-based position of the parameter after the marker.
            while (a_data[(o - iOffset) - 1].name != "FBPARAMETERANFANG")
                iOffset++;

            // In that example o becomes 39, so the backward walk starts at 38 and does not count
            // the block's own marker. z then holds the number of earlier blocks in this directory.
            o = (o - iOffset) - 2;

            while (true)
            {
                o--;


                if (a_data[o].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;

                if (a_data[o].name == "FBPARAMETERANFANG")
                    z++;
            }

            wf_Fbit = Convert.ToInt32(a_data[o + 1].name);


            // neue Reglerabbild erzeugen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

            // The edited value is copied into the image after the image was generated from the
            // tree, so the block change works with the new value.
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(teilptr, tReglerabbild, m_dbSPPTabelle);

            // FB_Parameter_aendern 
            RENVOTIX_250.QCAFBParameterAendern(ref tReglerabbild, wf_Fbit, z, iOffset);

            // neue Bedienparameter schreiben, alle anderen bleiben wie gehabt
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            return true;
        }

        /// <summary>
        /// Applies one edited parameter and clamps the results. The first item is removed from the
        /// caller's list, and the image is built from the remaining items. The item's value is
        /// copied in, interlocks are recomputed and the result is imported. Then each enabled
        /// parameter with a limit flag is moved inside [minValue, maxValue]; with a maximum of 90,
        /// a value of 95 becomes 90.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // eigene Werte anpoppen
            ITreeItem serverptr = a_data[0];
            string ClientAuslese = a_data[0].Value;
            a_data.RemoveAt(0);

            // ClientAusleseWert besetzen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);

            serverptr.Value = ClientAuslese;

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(serverptr, tReglerabbild, m_dbSPPTabelle);

            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

            // neue Bedienparameter schreiben, alle anderen bleiben wie gehabt
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            // jetzt die Werte in die Min/Max-Grenzen zurückführen

            IEnumerable<ITreeItem> lBaseParameterListe = from itr in a_data
                                                          where itr is IBaseParameter && ((itr.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0) && ((itr.parameterFlags & TParameterFlags.FlagDisabled) == 0)
                                                          select itr;
            foreach (ITreeItem itr in lBaseParameterListe)
            {
                // für die Clientwertänderungen werden Min/Max Werte von der DLL nicht übergeben 
                bool bWertGeaendert = false;
                {
                    if (itr.doubleValue > itr.maxValue)
                    {
                        itr.doubleValue = itr.maxValue;
                        bWertGeaendert = true;
                    }
                    else
                        if (itr.doubleValue < itr.minValue)
                        {
                            itr.doubleValue = itr.minValue;
                            bWertGeaendert = true;
                        }
                }
            }

            return true;
        }

        #endregion


        #region GetDefaultValue wird von der Offlinebedienung gerufen ( Aufruf s.CFactory ) als PreEditFbParameter

        /// <summary>
        /// Returns the default value string for the parameter in a_data[0]. The first call builds
        /// the cache from the list it receives. A fresh image is changed by RENVOTIXAnlageAendern,
        /// ParameterWerteAuslesen is called with the list, and the items' Value strings are then
        /// taken as defaults. m_dFixDefaults overrides them, null values are skipped and the first
        /// occurrence of an id wins. Later calls only use the cache, and an empty or missing entry
        /// gives "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int ptrpara = ((IBaseParameter)a_data[0]).id;

            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tDefaultReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);

                // Regler-Default-Abbild erzeugen 
                RENVOTIX_250.RENVOTIXAnlageAendern(ref tDefaultReglerabbild);

                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, tDefaultReglerabbild, m_dbSPPTabelle);

                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int iParaId = ((IBaseParameter)a_data[i]).id;
                        string sValue = a_data[i].Value;

                        if (m_dFixDefaults.ContainsKey(iParaId))
                        {
                            sValue = m_dFixDefaults[iParaId];
                        }

                        if (sValue != null)
                        {
                            if (!m_dDefaults.ContainsKey(iParaId))
                            {
                                m_dDefaults.Add(iParaId, sValue);
                            }
                        }
                    }
                }

            }
            if (m_dDefaults.ContainsKey(ptrpara))
            {
                string sDefault = m_dDefaults[ptrpara];
                return sDefault == "" ? "0" : sDefault;
            }
            else
                return "0";
        }



        #endregion


        #region Abgang der Parameterdaten aus der Offline- in eine Online-Liste vorbereiten

        /// <summary>
        /// Online, and at most once per 60 seconds, reads a few parameters from the device and
        /// copies each value to all items that share its communication item. Then, online or
        /// offline, the image file is read, and a version conversion may be applied. The user is
        /// asked only while no decision is stored in m_bConversionOnlineEntscheidung. Finally the
        /// image is rebuilt from the tree with fresh interlocks, and range errors are reset.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            TV4Interfaces.IApplicationRemoteControl remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bool bOnlineMode = remoteControl.isOnlineMode;

            if (bOnlineMode)
            {
                if((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    TV4Interfaces.IEasyCommunicationAdapter easyCommunicationAdapter = (TV4Interfaces.IEasyCommunicationAdapter)(a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
                    BaseInterfacesAndTypes.IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();

                    List<BaseInterfacesAndTypes.CReadWriteParameter> lReadWriteParameterListe = new List<BaseInterfacesAndTypes.CReadWriteParameter>();
                    List<ITreeItem> DuplicatedItems = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> Ids = new Dictionary<string, ITreeItem>();

                    //Create parameter list out of tree items that have a communication item
                    foreach (ITreeItem tItem in a_data)
                    {
                        // Only the first item per communication item is requested. Later items
                        // with the same communication item go into DuplicatedItems and receive the
                        // read value afterwards.
                        if (tItem is IBaseParameter && tItem.communicationItem != null)
                        {
                            ITreeItem dummy;

                            if (!Ids.TryGetValue(tItem.communicationItem, out dummy))
                                Ids.Add(tItem.communicationItem, tItem);
                            else
                            {
                                DuplicatedItems.Add(tItem);
                                continue;
                            }

                            BaseInterfacesAndTypes.CReadWriteParameter readWrite = new BaseInterfacesAndTypes.CReadWriteParameter
                            {
                                id = tItem.communicationItem,
                                data = "0"
                            };

                            try
                            {
                                //Add the parameter to the device communication
                                lReadWriteParameterListe.Add(readWrite);
                            }
                            catch (Exception)
                            {
                                
                            }

                            //Check whether to read the first parameter
                            if( lReadWriteParameterListe.Count > 2)
                            {
                                // Collection stops as soon as three parameters are listed. Only
                                // the first three unique communication items are read, and
                                // duplicates met after that point are not collected.
                                break;
                            }
                        }
                    }

                    try
                    {
                        bool bTimeOut = false;

                        //Read the parameter group
                        clientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", lReadWriteParameterListe);

                        byte ubGroupProgress = 0;
                        BaseInterfacesAndTypes.RWParameterErrorEnum eXRD4000State = BaseInterfacesAndTypes.RWParameterErrorEnum.OK;

                        // Polls every 100 ms until the group progress reaches 100. The loop has no
                        // other exit than an exception, which the catch below absorbs.
                        while (ubGroupProgress < 100)
                        {
                            //Get the reading state
                            clientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out eXRD4000State, out ubGroupProgress);

                            System.Threading.Thread.Sleep(100);
                            // Progress starts at 0, so the body runs at least once, and the values
                            // are assigned whenever polling ended without an exception.
                            bTimeOut = true;
                        }

                        if (bTimeOut)
                        {
                            //Clear the parameter group after successful reading
                            clientDeviceCommunication.clearGroup("PreReadOnlineGroup");

                            //Assign values to all tree items
                            foreach (BaseInterfacesAndTypes.CReadWriteParameter par in lReadWriteParameterListe)
                            {
                                //Find corresponding tree item
                                ITreeItem dummy;
                                if (Ids.TryGetValue(par.id, out dummy))
                                {
                                    //Assign read value to tree item
                                    dummy.Value = par.data;

                                    IEnumerable<ITreeItem> lBaseParameterListe = from item in DuplicatedItems
                                                                              where item.communicationItem == dummy.communicationItem
                                                                              select item;
                                    foreach (ITreeItem itr in lBaseParameterListe)
                                    {
                                        //Assign read value to the double tree item
                                        itr.Value = dummy.Value;

                                        //Trigger the processed value setter in task
                                        ((IBaseParameter)itr).getProcessed();
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                     ((IDisposable)easyCommunicationAdapter).Dispose();

                    // The timestamp is set after the adapter is disposed, also when reading
                    // failed, so the next attempt waits another 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
 
            }

            // Trägerabbild aus Datei auslesen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);

            // The file image is read on every call, online or offline.
            SpeicherabbildRegler data = CConfiguration_250.DatenabbildVonDateiAuslesen();
            tReglerabbild.aDatentraegerabbild = data.anSpeicherabbild;

            if (data.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild alterReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);

                alterReglerabbild.aDatentraegerabbild = tReglerabbild.aDatentraegerabbild;

                // Versionskonvertierung
                RENVOTIX_250.RENVOTIXVersionskonvertierung(ref alterReglerabbild);

                if (AbbilderVergleichen(tReglerabbild.aDatentraegerabbild, alterReglerabbild.aDatentraegerabbild))
                {
                }
                else
                {
                    // The decision is made once. The first difference found asks the user, or
                    // compares the versions, and stores the answer; later calls reuse
                    // m_bConversionOnline as long as the decision flag stays set.
                    if (! m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem DeviceVersion = a_data[0].database.currentParameterTable.parameters[2];
                        string s = DeviceVersion.defaultValue;
                        s = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(s) / 100.0);
                        string sml = "";
                        string unten = "";
                        string ja = "";
                        string nein = "";
                        CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                        sml = lm.getString("strVersionConversionCompatible");
                        unten = lm.getString("strVersionConversionCompatibleDesc");
                        ja = lm.getString("strVersionConvertButton");
                        nein = lm.getString("strCancelButton");
                        string _s = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(tReglerabbild.aDatentraegerabbild, 0x62A) / 100.0);

                        // The same rule as in UpdateAfterUpload_200: different decades ask the
                        // user, and within one decade the conversion applies whenever the numbers
                        // differ.
                        if (!CMain.SameDecade(BitConverter.ToUInt16(tReglerabbild.aDatentraegerabbild, 0x62A), int.Parse(DeviceVersion.defaultValue)))
                        {
                            if (CMessageBox.Show(sml, unten.Replace("$DEVICEVERSION$", _s).Replace("$MODULVERSION$", s), a_applicationInfo.applicationTitle, new string[] { ja, nein }, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                            {
                                m_bConversionOnline= false;
                            } 
                            else
                            {
                                m_bConversionOnline = true;
                            }

                        }
                        else
                        {
                            m_bConversionOnline = BitConverter.ToUInt16(tReglerabbild.aDatentraegerabbild, 0x62A) != int.Parse(DeviceVersion.defaultValue);
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    if (m_bConversionOnline)
                    {
                        tReglerabbild.aDatentraegerabbild = alterReglerabbild.aDatentraegerabbild;
                        RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

                        //currentParameterTable akkutalisieren
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // Fehler beim Laden, Konsistenzprüfung
                tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager lm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strTitle = ""; 
                string TeilMeldung = lm.getString("strVersionConvertButton");
                // Die Überprüfung der Bedienparameter-Werte ist nicht möglich. Bitte Mittelkonfiguration initiieren!
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTitle);
                CMessageBox.Show(strTitle, TeilMeldung, MessageBoxButtons.OK);
     
                m_bConversionOnline = false;
            }

            // This rebuild runs in every case: on the file image, on the converted image, or on
            // the fresh image after a failed read.
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, tReglerabbild, m_dbSPPTabelle);
            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref tReglerabbild);

            //currentParameterTable akkutalisieren
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tReglerabbild, m_dbSPPTabelle);

            CConfiguration_250.SanityCheckGeraetAusgelesen(a_data);

            return true;
        }
        #endregion


        #region OnlineKorrekturDoppelteEintraege (0xFF in BA4 durch default im Gerät ersetzen)

        /// <summary>
        /// Online, replaces the value of a_data[0] with its default unless the item is disabled.
        /// Offline nothing changes.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            TV4Interfaces.IApplicationRemoteControl remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bool bOnlineMode = remoteControl.isOnlineMode;

            if (bOnlineMode) 
            {
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0 )
                    a_data[0].Value = a_data[0].defaultValue;
            }

            return true;
        }
        #endregion


        #region Parametrierlogik

        #region EditLogValue_200 wird von EditLogValue gerufen

        /// <summary>
        /// Offline-only combo edit of a log value. Ids above 2360 mark the coil case, which changes
        /// the display and suppresses the 40000 offset. Online, the handler returns without showing
        /// a dialog. The pairs after the first five items fill the map, and a later duplicate key
        /// replaces an earlier one. A value not in the map that lies between 1 and 9999 is shown as
        /// value + 40000, so 123 becomes 40123. The choice is written back to item 0.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIstSpuleBa4 = ((IBaseParameter)a_data[0]).id > 2360;

            CDataManager dm = new CDataManager(a_data);
            CLogParamDlg cEditDlg = new CLogParamDlg();
            cEditDlg.m_bCoil = bIstSpuleBa4;            // Spule BA4 anders darstellen 
            

            dm.InitIterator();
            
            string strField1 = dm.ExtractString();
            string strHelp1 = dm.ExtractString();
            bool b = (dm.ExtractInt() == 0 ? 0 : 1) != 0;
            TV4Interfaces.IApplicationRemoteControl remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            b = remoteControl.isOnlineMode;


            int strBitFlags = dm.ExtractInt();
            string strText = dm.ExtractString();

            if (b)
            {
                return true;
            }

            int count = dm.GetCount();
            // After the five head items are subtracted, count must be even for the loop to reach
            // zero.
            count = count - 5;

            // Vorbelegung holen

            string hs1;
            string hs2;
            bool m_bFond = false;

            // fülle OFFLINE selection

            while (count != 0)
            {
                hs1 = dm.ExtractString();
                hs2 = dm.ExtractString();

                try
                {
                    // Ausblendung doppelter Einträgen für BA1
                    if (cEditDlg.m_dataMap.ContainsKey(hs1))
                        cEditDlg.m_dataMap.Remove(hs1);

                    cEditDlg.m_dataMap.Add(hs1, hs2);
                    if (string.Compare(hs2, strField1) == 0)
                    {
                        m_bFond = true;
                    }

                }
                catch (System.ArgumentException)
                {
                }

                count = count - 2;
            }

            if (!m_bFond)
            {
                // A value that is not in the map must be numeric, or Convert.ToInt32 throws
                // FormatException.
                int iWert= System.Convert.ToInt32(strField1);
                if ((iWert > 0) && (iWert< 10000 ) && !bIstSpuleBa4)
                {
                    iWert += 40000; 
                    strField1 = string.Format("{0}", iWert);
                }   
            }

            cEditDlg.m_strChoice = string.Format("{0}", strField1);
            cEditDlg.m_strText = string.Format("{0}", strText);
            cEditDlg.ShowDialog();

            bool? result = cEditDlg.DialogResult;
            bool bCheck = true;

            // nur bei OK
            if ((result == bCheck) && (result.HasValue))
            {
                strField1 = string.Format("{0}", cEditDlg.m_strChoice);
            }

            dm.InitIterator();
            dm.AddString(strField1, 2, 0);

            return true;
        }

        /// <summary>
        /// Display form of a log value. The second element of each pair is matched, and the first
        /// element is returned. Without a match the number itself is returned, plus 40000 when it
        /// lies between 1 and 9999 and is not a coil, so "5" becomes "40005". The coil test uses
        /// a_data[1] here. An exception is shown in a message box, and the result is returned as
        /// far as it was filled.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bIstSpuleBa4 = ((IBaseParameter)a_data[1]).id > 2360;


            CDataManager dm = new CDataManager(a_data);
            TConvertInResult tConvertInResult = new TConvertInResult();
            tConvertInResult.iconIndex = a_data[1].iconIndex;

            try
            { 
            dm.InitIterator();

            string strHlp = dm.ExtractString();
            ITreeItem parapt = dm.GetItem();

                string sDataLog = strHlp + ", ";

            int count = dm.GetCount();
                sDataLog = sDataLog + count.ToString() + ", ";
            count = count - 2;

            string hs2 = string.Empty;
                string hs3, hs1;
                string strHelpSource = hs2;
                hs3 = hs2;
                hs1 = hs2;

            bool bFond = false;
            while (count >= 2)
            {
                hs1 = dm.ExtractString();
                hs3 = dm.ExtractString();

                    sDataLog = sDataLog + "(" + hs1 + ", " + hs3 + "), ";

                // compare werte
                strHelpSource = hs3;
                if (string.Compare(strHelpSource, strHlp) == 0)
                {
                    bFond = true;
                    break;
                }
                count = count - 2;
            }
            
            if (bFond)
            {
                    tConvertInResult.Value = hs1;
            }
            else
            {
                    int Wert = System.Convert.ToInt32(strHlp);
                    
                    if ((Wert > 0) && (Wert < 10000) && ! bIstSpuleBa4 )
                    {
                        Wert += 40000;
                        tConvertInResult.Value = string.Format("{0}", Wert);
                    }
                    else
                    {
                        tConvertInResult.Value = string.Format("{0}", Wert);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return tConvertInResult;
        }


        /// <summary>
        /// Inverse lookup in the same way as ConvertVorrangToRaw. An unmatched value, such as 40005
        /// produced by the offset, is returned unchanged.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            string strHlp = dm.ExtractString();

            int count = dm.GetCount();
            count--;

            string strHelpSource = string.Empty;
            string hs2;
            string hs0 = strHelpSource;
            hs2 = strHelpSource;
            string strHelpResult = strHelpSource;

            bool bFond = false;
            while (count != 0)
            {
                strHelpResult = dm.ExtractString();
                hs2 = dm.ExtractString();

                // compare werte
                strHelpSource = strHelpResult;
                if (string.Compare(strHelpSource, strHlp) == 0)
                {
                    bFond = true;
                    break;
                }
                count -= 2;
            }

            if (bFond)
            {
                strHlp = hs2;
            }

            return strHlp;
        }

        #endregion


        #region PostEditLogValue_200 wird von PostEditLogValue gerufen

        /// <summary>
        /// Sorts ten values in ascending order and writes them back to the same ten items. It then
        /// writes a string of their byte-swapped hex forms to item 10, so 0x0102 appears as "0201".
        /// The values are cut to 16 bits first, so 70000 sorts as 4464.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int z;

            ushort[] work = new ushort[10];
            for (z = 0; z < work.Length; z++)
            {
                work[z] = (ushort)(dm.ExtractInt());
            }

            Array.Sort(work);

            dm.MoveIterator(-10);

            string ss = string.Empty;
            string ss1 = string.Empty;
            for (z = 0; z < work.Length; z++)
            {
                int z1 = work[z];

                // Swaps the two bytes, so 0x1234 becomes 0x3412.
                z1 = ((z1 & 0x00FF) << 8) | ((z1 & 0xFF00) >> 8) ;
                dm.AddString(work[z], 2, 0);
                ss1 = string.Format("{0:X4}", z1);
                ss += ss1;
            }
            dm.AddString(ss, 2, 0);

            return true;
        }

        #endregion


        #region PostEditLogArray_200 wird von EditLogArray gerufen

        /// <summary>
        /// Unpacks a hex string into 16-bit values. Bytes are parsed from character pairs and
        /// combined two at a time with the first byte as the low byte, so "3412" writes 0x1234 to
        /// item 1. Bytes not supplied stay 0xFF, an odd final byte is not written, and more than 20
        /// bytes throw. The string itself is written back to item 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] bHardConfArray = new byte[20];
            char[] cHelpArray = new char[3];
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            string ArrayWert = dm.ExtractString();

            int length = bHardConfArray.Length;
            Utility.FillArray1<byte>(bHardConfArray, 0xff);

            int length1 = ArrayWert.Length/2;        

            for (i = 0; i < length1; i++)
            {
                string hs1 = ArrayWert.Substring(2 * i, 2);
                bHardConfArray[i ] = Convert.ToByte(hs1, 16);
            }

            for (i = 0; i < length1 / 2; i++)
            {
                dm.AddString(Convert.ToUInt16(bHardConfArray[i * 2] | (bHardConfArray[i * 2 + 1] << 8)), 2, 0);
            }

            dm.InitIterator();
            dm.AddString(ArrayWert, 0, 1);

            return true;
        }

        #endregion

        #endregion

        /// <summary>
        /// Checks that the device id matches the expected station type: 5578 when the protocol is
        /// not named Speichermodul, 5579 otherwise. An id below 200 is converted by reading its hex
        /// digits as a decimal number and adding 5500, so 65 (0x41) becomes 5541. An id whose hex
        /// form contains a letter, such as 122 ("7A"), makes int.Parse throw. On a mismatch, an
        /// offline import or export with an automation station asks whether to continue; any other
        /// mismatch shows a message and returns false.
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int iID = 0;
            string sTyp="";

            iID = dm.ExtractInt();
            sTyp = dm.ExtractString();

            // Ergänzung, die keine Typversion enthält:
            if(iID < 200)
            {
                string sHex = iID.ToString("X");
                iID = int.Parse(sHex) + 5500;
            }

            TV4Interfaces.IOperatingMode operatingMode = (TV4Interfaces.IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");

            int usr = operatingMode.getUserLevel();
            TV4Interfaces.TTV4Action _action = operatingMode.getAction();
            // ImportExport is tested as a bit of the action value, so combined actions that
            // include it count as well.
            bool resetToDefaults = ((_action & TV4Interfaces.TTV4Action.ImportExport) != 0);

            var remoteControl = (TV4Interfaces.IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bool bOnlineMode = remoteControl.isOnlineMode;

            int CurrentProtokollIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            string ProtokolName = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[CurrentProtokollIndex].protocolName;
            // The protocol name of the current main table decides which station type is expected.
            bool AutomationStationUsed = ProtokolName != "Speichermodul";

            int ButtonPressed = 1;
            int stationType = 5578; 

            if (AutomationStationUsed)
            {
                stationType = 5578; 
            }
            else
            {                               
                stationType = 5579;
            }
            if (iID == stationType)
                return true;

            else 
            {  
                 if ((resetToDefaults == true) && (AutomationStationUsed) && ! bOnlineMode)
                 {
                    try
                    {
                       CWPFLanguageResourceManager languageManager = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                       languageManager.setLanguage(a_applicationInfo.language);

                       if (CMessageBox.Show(languageManager.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                                  languageManager.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                  a_applicationInfo.applicationTitle, 
                                  new string[] { languageManager.getString("strContinueButton"), languageManager.getString("strCancelButton") },
                                  MessageBoxIcon.Warning,
                                  MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
                            ButtonPressed = 0;
                        else
                            ButtonPressed = 1;

                        if (ButtonPressed == 0)
                        {
                            // Continue, 
                            return true;
                        }
                        else
                        {
                            // Operation was canceled
                            return false;
                        }
                                
                    }
                    catch (Exception)
                    {
                        // Operation was canceled
                        return false;
                    }


                } 
                else
                {
                     string sTitle = string.Empty;
                     string sTextTemplate;
                     Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref sTitle);
                     sTextTemplate = string.Format(sTitle, sTyp, iID, stationType);

                     StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(sTextTemplate, "", a_applicationInfo.applicationTitle, TV4Interfaces.ProviderMessageBoxButtons.OK, TV4Interfaces.ProviderMessageBoxIcon.Warning, TV4Interfaces.ProviderMessageBoxDefaultButton.Button2);
                     return false;
                }
            }
        }


        /// <summary>
        /// For id 216, the text after the first ".." replaces item 0, so "A..B" becomes "B". Other
        /// ids, and texts without "..", leave the item unchanged.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) 
        {
            int id;


            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            id = dm.ExtractInt();

            string hs1 = dm.ExtractString();

            if (id == 216)
            {
                // WMZ1/WMZ2...
                int iPos = hs1.IndexOf("..");
                if (iPos != -1)
                {
                    string txt = hs1.Substring(iPos + "..".Length);
                    dm.InitIterator();
                    dm.AddString(txt, 0, 16389);
                }
            }

            return true;
        }

        #region Parametersatz laden/schreiben

        /// <summary>
        /// Reads the image file from a fixed path under the local application data folder, allowing
        /// only the types of ErlaubteTypenBinder. Only a file written less than 70 seconds ago is
        /// read. Its first byte selects the image kind, and the remaining bytes are copied into an
        /// array of Konstanten.cnGroesseDTAbbild bytes, so a 4097-byte array yields 4096 image
        /// bytes. Only SerializationException becomes a status; other exceptions, such as a failed
        /// cast or a source longer than the target, propagate.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

            // Feste Dateiname an dieser Stelle

            string FileName = "Abbild.bin";         

            path += "\\LandeBex\\MibeTor\\";
            path += FileName;

            SpeicherabbildRegler data;
            // Defaults: Direktverbindung, AllesOK and a null image. A missing file gives
            // SonstigerFehler.
            data.nAbbildTyp = TypDatenabbild.Direktverbindung;  // Wenn die Datei nicht vorhanden ist, wird Direktverbindung angenommen 
            data.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] AbbildOrDummy = null;
            data.anSpeicherabbild = AbbildOrDummy;

            if (File.Exists(path))
            {
                FileInfo fi = new FileInfo(path);

                // LastWriteTime is given in local time, the same clock as DateTime.Now.
                if ((DateTime.Now - fi.LastWriteTime).TotalSeconds < 70)
                {
                    // This array is only a placeholder; Deserialize replaces it.
                    AbbildOrDummy = new byte[4097];
                    FileStream d = new FileStream(path, FileMode.Open);
                    try
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new ErlaubteTypenBinder();
                        AbbildOrDummy = (byte[])formatter.Deserialize(d);

                        switch (AbbildOrDummy[0])
                        {
                            case 0:
                                data.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                data.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                data.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        // das Anlagenabbild sind die letzten 4096 Bytes
                        data.anSpeicherabbild = new byte[Konstanten.cnGroesseDTAbbild];
                        Buffer.BlockCopy(AbbildOrDummy, 1, data.anSpeicherabbild, 0, AbbildOrDummy.Length - 1);
                    }
                    catch (SerializationException)
                    {
                        data.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        // The stream is closed in every case, including exceptions that are not
                        // caught here.
                        d.Close();
                    }
                }
                else
                {
                    data.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                data.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }


            return data;
        }


        /// <summary>
        /// Writes m_dKonvertierungen to a fixed file under the local application data folder. The
        /// folder is created if needed, and FileMode.Create overwrites an existing file. Returns
        /// false only for a SerializationException.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bRet = true;

            string Pfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            Pfad += "\\LandeBex\\TV4\\";

            if (!Directory.Exists(Pfad))
                Directory.CreateDirectory(Pfad);

            Pfad = Path.Combine(Pfad, "Konvertierungen.bin");

            FileStream fs = new FileStream(Pfad, FileMode.Create);

            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException)
            {
                bRet = false;
            }
            finally
            {
                fs.Close();
            }

            return bRet;
        }

        /// <summary>
        /// Loads the conversions file into m_dKonvertierungen. A missing file leaves an empty
        /// dictionary and returns true. A stream that the binder rejects, or that cannot be
        /// deserialized, sets the field to null and returns false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bRet = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            string Pfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            Pfad += "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (File.Exists(Pfad))
            {
                FileStream fs = new FileStream(Pfad, FileMode.Open);
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new ErlaubteTypenBinder();
                    m_dKonvertierungen = (Dictionary<int, byte>)bf.Deserialize(fs);
                }
                catch (SerializationException)
                {
                    m_dKonvertierungen = null;
                    bRet = false;
                }
                finally
                {
                    fs.Close();
                }
            }

            return bRet;
        }

        /// <summary>
        /// Compares two images byte by byte and records every differing offset, with its converted
        /// value, in m_dKonvertierungen, which is then written to file. Offsets 0x200..0x2ED
        /// (512..749) and the single offsets listed below are not counted, and any other difference
        /// makes the result false. KonvertiertesAbbild must be at least as long as AltesAbbild.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bRet = true;

            // The dictionary is reset on each call, so it holds only the differences of the latest
            // comparison.
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            for (int i=0; i<AltesAbbild.Length; i++)
            {
                //Rahmenlospositionen, die immer von der Versionskonvertierung veraendert werden, Ausnahmen
                // VL-GrenzeTemp Byte  1578 eigene Filterlogik für Anzeige
                if (i >= 0x200 && i <= 0x2ed)
                {
                    continue;
                }

                if (AltesAbbild[i] != KonvertiertesAbbild[i])
                {
                    // Hinweis nur wegen Meldeparameter, welche sich konvertierungsbedingt anpassen

                    if ( (i == 608) || (i == 1578) || (i == 355) || (i == 356) || (i == 357) || (i == 358))
                        continue;

                    bRet = false;
                    // Add cannot collide, because the dictionary was emptied above and each offset
                    // is visited once.
                    m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                }
            }
            // The result of the save is not checked; the comparison result is returned either way.
            KonvertierungenSichern();
            return bRet;
        }

        /// <summary>
        /// Replays the stored conversions on the current tree. The image is built from the list,
        /// each recorded offset receives its converted byte, and the values are read back into the
        /// list. m_dKonvertierungen must not be null, which is what KonvertierungenLaden leaves
        /// behind after a failed load.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild tReglerabbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, tReglerabbild, m_dbSPPTabelle);

            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> p = m_dKonvertierungen.ElementAt(i);

                tReglerabbild.aDatentraegerabbild[p.Key] = p.Value;
            }

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, tReglerabbild, m_dbSPPTabelle);
        }
        #endregion
    }
}
