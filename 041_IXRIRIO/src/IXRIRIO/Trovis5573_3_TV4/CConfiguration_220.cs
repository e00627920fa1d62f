/*
 * Action handlers for one controller model, called by the host application with a list of tree
 * items. Most handlers walk that list with a CDataManager cursor, where each Extract or AddString
 * call reads or writes the next item. Many rebuild state through CObject5573_3_210 or run the
 * sequence ReglerAbbildGenerieren, a RENVOTIX_220 call on a Reglerabbild byte image, then
 * ReglerdatenImportieren. Static fields hold state shared across calls: the SPP table from the XML
 * catalog, a byte-offset conversion map that is also written to a file, and flags that let one
 * handler skip the next interlock recalculation. Image-based handlers need m_dbSPPTabelle, which
 * only UpdateAfterUpload_200 and GetDefaultValue create on demand.
 * KonvertierungenDurchfuehrenOnlineModus needs the map that AbbilderVergleichen fills.
 */
using IXRIRIO.GalvaVio;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using static IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using System;
using System.Windows;
using System.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using System.Windows.Controls;
using System.Globalization;
using System.Reflection;

namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// Every member is static, so the tables and flags below keep their values between handler
    /// calls and are shared by all of them.
    /// </summary>
    public static class CConfiguration_220
    {
        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Ten entries. From index 2 on, the values are multiples of 24 but not in ascending order
        /// (168 is at index 3 and 192 at index 9), so read this table by index and never by search.
        /// </summary>
        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        // Tabelle mit nach SPP_ID sortiertem Dictionary
        public static string m_strDataBase = "KTSPP5573_3.xml";
        /// <summary>
        /// SPPDictionaryErzeugen selects the elements with a literal XPath and does not read this
        /// field, so changing only this value does not change which table is loaded.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_3_220";
        /// <summary>
        /// MinValue means the first online PreReadDirectoryOnline call always passes its 60-second
        /// check and reads from the device.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// True means the next UpdateAfterUpload_200 pass rebuilds the image and recalculates
        /// interlocks. Handlers that already ran RENVOTIX_220 set it to false, and that pass then
        /// only sets it back to true, so one skip covers exactly one following pass.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set to true after the first conversion question in PreReadDirectoryOnline. While it is
        /// true, later calls reuse m_bConversionOnline and do not ask again.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Holds whether PreReadDirectoryOnline applies the converted image. It is forced to false
        /// whenever the memory image cannot be read.
        /// </summary>
        public static bool m_bConversionOnline = false;
        /// <summary>
        /// Keyed by the numeric SPP_ID. It stays null until SPPDictionaryErzeugen runs, and every
        /// image handler passes it on as it is, so one of the two lazy builders must have run
        /// first.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;

        // Speicher-Adresse zu Liste von SPP_IDs
        // Wird bei Kaskadierter Anlage benötigt 
        // da ein Parameter unter derselben SPP-Adresse
        // in zwei verschiedenen Regelkreisen vorkommen kann
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps a byte offset in the 4096-byte image to the byte value the conversion produced
        /// there. AbbilderVergleichen rebuilds it and saves it, KonvertierungenLaden restores it,
        /// and the TV4_ACTION_NEW branch of UpdateAfterUpload_200 sets it to null.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id. GetDefaultValue fills it on its first call and
        /// never rebuilds it while it is non-null.
        /// </summary>
        public static Dictionary<Int32, String> m_dDefaults = null;

        // Fix defaults for these parameterIds
        public static Dictionary<Int32, String> m_dFixDefaults = new Dictionary<int, string>{ 
            { 10018, "10" },
            { 10020, "50" },
            { 10021, "10" },
            { 10023, "50" }, 
            { 10024, "10" },
            { 10026, "50" }
        };

        /// <summary>
        /// Toggles on every LoadFile action in UpdateAfterUpload_200. The first call of a pair only
        /// arms it and suppresses recalculation. The second call resets it and does the actual
        /// work, so LoadFile notifications must arrive in pairs.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        // Lässt beim Einlesen der Binärdateien nur die erwarteten Typen zu
        private sealed class EingeschraenkterBinder : SerializationBinder
        {
            /// <summary>
            /// These are prefixes of the full type name the formatter reports. The generic entries
            /// end at the first type argument, so only instantiations whose first argument is Int32
            /// match, e.g. a name starting "System.Collections.Generic.Dictionary`2[[System.Int32,"
            /// followed by the rest of the argument list.
            /// </summary>
            private static readonly string[] s_aErlaubteTypen = new string[]
            {
                "System.Byte[]",
                "System.Collections.Generic.Dictionary`2[[System.Int32,",
                "System.Collections.Generic.KeyValuePair`2[[System.Int32,",
                "System.Collections.Generic.GenericEqualityComparer`1[[System.Int32,"
            };

            /// <summary>
            /// Called by BinaryFormatter for every type in the stream, including nested ones such
            /// as the comparer and key-value pairs inside a Dictionary. Every type must therefore
            /// match one prefix, or the whole read fails.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (string sErlaubt in s_aErlaubteTypen)
                {
                    // Ordinal comparison, so the match is case-sensitive and ignores culture. A
                    // null type name matches no entry and reaches the throw below.
                    if (typeName != null && typeName.StartsWith(sErlaubt, StringComparison.Ordinal))
                    {
                        // throwOnError is true, so a matching name whose assembly cannot be
                        // resolved throws here instead of returning null.
                        return Type.GetType(typeName + ", " + assemblyName, true);
                    }
                }
                // Callers catch SerializationException: DatenabbildVonDateiAuslesen turns it into
                // SonstigerFehler, and KonvertierungenLaden returns false with a null map.
                throw new SerializationException("Unzulässiger Typ: " + typeName);
            }
        }


        // Initialisiert das Dictionary / Dictionaries aus dem .xml-Support-Point-Katalog
        // Aufruf einmalig ganz am Anfang beim Einlesen von offline parametrierten Daten
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // The catalog is looked up one folder above the given directory. For sPath "X\mod" the
            // path becomes "X\mod\..\KTSPP5573_3.xml", which the file system resolves to
            // "X\KTSPP5573_3.xml".
            string sDataBaseName = sPath + @"\..\";
            XPathDocument oXmlDoc = new XPathDocument(sDataBaseName + m_strDataBase);
            XPathNavigator nav = oXmlDoc.CreateNavigator();
            // Both the root element name and the table element name are fixed here. A catalog with
            // a different root yields no rows, and the two dictionaries are left empty.
            XPathNodeIterator it = nav.Select("/_KTSPP5579/SSP_SPP_5573_3_220");

            // Both dictionaries are replaced rather than cleared, so a second call discards all
            // earlier rows.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (it.MoveNext())
            {
                // One DB_ENTRY per table element. A child element that is missing leaves its field
                // as new DB_ENTRY() sets it. Typ_SPP must be present, because strType is searched
                // with IndexOf below.
                DB_ENTRY fbParam = new DB_ENTRY();
                XPathNodeIterator children = it.Current.SelectChildren(XPathNodeType.Element);

                // Child elements are matched by exact, case-sensitive name. Unknown names are
                // ignored, and a repeated name overwrites the earlier value.
                while (children.MoveNext())
                {
                    // String.Compare uses the current culture. This only matters for names outside
                    // plain ASCII.
                    if (0 == String.Compare(children.Current.Name, "Position"))
                    {
                        // Convert.ToInt32 throws FormatException on a non-numeric Position, which
                        // ends the whole load.
                        fbParam.nPos = Convert.ToInt32(children.Current.Value);
                    }
                    else if (0 == String.Compare(children.Current.Name, "Typ_SPP"))
                    {
                        fbParam.strType = children.Current.Value;
                    }
                    else if (0 == String.Compare(children.Current.Name, "Online-Read"))
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws FormatException on "1" or "0". The catalog must use the word
                        // forms in all four read/write columns.
                        fbParam.bOnlineRead = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (0 == String.Compare(children.Current.Name, "Offline-Read"))
                    {
                        fbParam.bOfflineRead = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (0 == String.Compare(children.Current.Name, "Online-Write"))
                    {
                        fbParam.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (0 == String.Compare(children.Current.Name, "Offline-Write"))
                    {
                        fbParam.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (0 == String.Compare(children.Current.Name, "Online-Reset"))
                    {
                        fbParam.bOnlineReset = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (0 == String.Compare(children.Current.Name, "SPP_ID"))
                    {
                        fbParam.strSPP_ID = children.Current.Value;
                    }
                    else if (0 == String.Compare(children.Current.Name, "ID"))
                    {
                        fbParam.strID = children.Current.Value;
                    }
                }

                // Subtyp abspalten (Format im XML: <Type>:<SubType>)
                Int32 nIndex = fbParam.strType.IndexOf(':');
                // Splits at the first colon: "INT:ENUM" gives strType "INT" and strSubType "ENUM",
                // and "INT" gives an empty subtype. A type with two colons keeps the second one in
                // the subtype.
                if (-1 == nIndex)
                {
                    fbParam.strSubType = "";
                }
                else
                {
                    fbParam.strSubType = fbParam.strType.Substring(nIndex + 1);
                    fbParam.strType = fbParam.strType.Substring(0, nIndex);
                }

                // Add throws ArgumentException on a duplicate SPP_ID. The load then stops with
                // m_dbSPPTabelle already non-null and partly filled, so the lazy builders do not
                // try again.
                m_dbSPPTabelle.Add(Convert.ToInt32(fbParam.strSPP_ID), fbParam);

                // FBNr + Tabellenindex einfügen (für Verriegelungen)
                if (m_dbEEAdrSPPIds.ContainsKey(fbParam.nPos))
                {
                    // Several SPP_IDs can share one Position. They collect in one list in document
                    // order, which the image routines then see for that address.
                    m_dbEEAdrSPPIds[fbParam.nPos].Add(Int32.Parse(fbParam.strSPP_ID));
                }
                else
                {
                    // First SPP_ID at this Position starts a new list.
                    List<Int32> lIds = new List<Int32>();
                    lIds.Add(Int32.Parse(fbParam.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(fbParam.nPos, lIds);
                }
            } // while (it.MoveNext())
        }

        // Adaption der Anlagentypen
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Every exception in the body is caught and discarded, and true is returned anyway, so
            // the caller cannot tell a failed update from a successful one.
            try
            {
                string sLevelInfo = string.Format("{0:d}", CGlobals.g_iUserLevel);

                // The manager keeps one cursor over a_data. Every call below moves it, so the
                // order of the calls fixes which items each step reads or writes.
                CDataManager dataMgr = new CDataManager(a_data);
                // ExtractCommonData reads the leading items into the configuration object. The
                // later Update* calls write sections back at the cursor positions that follow.
                CObject5573_3_210 conf = new CObject5573_3_210();
                conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                conf.ExtractCommonData(ref dataMgr);

                // Presets run only when the internal plant number differs from the previous one. A
                // number not listed in the switch leaves the configuration as extracted, without
                // any message.
                if (conf.conf.anlagen_nummer_intern != conf.conf.anlagen_nummer_vorherige)
                {
                    switch (conf.conf.anlagen_nummer_intern)
                    {
                        case 10: conf.anlagen_vorgabe_10(); break;
                        case 11: conf.anlagen_vorgabe_11(); break;
                        case 12: conf.anlagen_vorgabe_12(); break;
                        case 13: conf.anlagen_vorgabe_13(); break;
                        case 15: conf.anlagen_vorgabe_15(); break;
                        case 16: conf.anlagen_vorgabe_16(); break;
                        case 19: conf.anlagen_vorgabe_19(); break;
                        case 20: conf.anlagen_vorgabe_20(); break;
                        case 21: conf.anlagen_vorgabe_21(); break;
                        case 22: conf.anlagen_vorgabe_22(); break;
                        case 23: conf.anlagen_vorgabe_23(); break;
                        case 30: conf.anlagen_vorgabe_30(); break;
                        case 31: conf.anlagen_vorgabe_31(); break;
                        case 32: conf.anlagen_vorgabe_32(); break;
                        case 33: conf.anlagen_vorgabe_33(); break;
                        case 35: conf.anlagen_vorgabe_35(); break;
                        case 40: conf.anlagen_vorgabe_40(); break;
                        case 41: conf.anlagen_vorgabe_41(); break;
                        case 45: conf.anlagen_vorgabe_45(); break;
                        case 100: conf.anlagen_vorgabe_100(); break;
                        case 101: conf.anlagen_vorgabe_101(); break;
                        case 110: conf.anlagen_vorgabe_110(); break;
                        case 111: conf.anlagen_vorgabe_111(); break;
                        case 112: conf.anlagen_vorgabe_112(); break;
                        case 116: conf.anlagen_vorgabe_116(); break;
                        case 119: conf.anlagen_vorgabe_119(); break;
                    }
                }

                // This step runs before setup_co_daten and setup_pa_daten, so those see the
                // plant-dependent operating mode. PostReadAnlage_200 leaves this step out.
                conf.SetzeAnlagenFunktionsweise();
                conf.setup_co_daten();
                conf.setup_pa_daten();
                conf.UpdateCommonData(ref dataMgr);

                // Each pass reads one item, jumps 165 ahead, writes, and steps back 166, so the
                // net move is one item. Over 166 passes, the 166 items starting at the cursor are
                // copied onto the 166 items that follow them. For example, the item at offset 0
                // goes to offset 166 and the item at offset 165 to offset 331.
                for (Int32 i = 0; i < 166; i++)
                {
                    String str = dataMgr.ExtractString();
                    dataMgr.MoveIterator(165);
                    dataMgr.AddString(str, 0, 2);
                    dataMgr.MoveIterator(-166);
                }

                // Runs after the copy loop, so its section starts right after the 166 copied
                // items.
                conf.UpdateConfData(ref dataMgr);

                // Same pattern as above with 90: the 90 items at the cursor are copied onto the
                // next 90.
                for (Int32 i = 0; i < 90; i++)
                {
                    String str = dataMgr.ExtractString();
                    dataMgr.MoveIterator(89);
                    dataMgr.AddString(str, 0, 2);
                    dataMgr.MoveIterator(-90);
                }

                // The four parameter blocks and the sensor block are written in this fixed order,
                // each continuing from where the previous one left the cursor.
                conf.UpdatePA1Data(ref dataMgr);
                conf.UpdatePA2Data(ref dataMgr);
                conf.UpdatePA4Data(ref dataMgr);
                conf.UpdatePA5Data(ref dataMgr);
                conf.UpdateFuehlerData(ref dataMgr);

                // The next item holds the user level. It replaces the database value set on the
                // configuration earlier, before the tree items are updated.
                conf.m_iUserLevel = dataMgr.ExtractInt();
                conf.UpdateTreeItems(ref dataMgr);
            }
            catch (Exception ) { }

            // A bool converts implicitly to CSimpleActionResult. Every path through this method
            // ends here with true.
            return true;
        }

        /// <summary>
        /// Same sequence as Set_Anlage_200 without the rotations and without
        /// SetzeAnlagenFunktionsweise.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string sLevelInfo = string.Format ("{0}", CGlobals.g_iUserLevel);

            // This method has no try block, so an exception from any step reaches the caller.
            // Set_Anlage_200, by contrast, discards it.
            CDataManager dataMgr = new CDataManager(a_data);
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            conf.ExtractCommonData(ref dataMgr);

            if (conf.conf.anlagen_nummer_intern != conf.conf.anlagen_nummer_vorherige)
            {
                switch (conf.conf.anlagen_nummer_intern)
                {
                    case 10: conf.anlagen_vorgabe_10(); break;
                    case 11: conf.anlagen_vorgabe_11(); break;
                    case 12: conf.anlagen_vorgabe_12(); break;
                    case 13: conf.anlagen_vorgabe_13(); break;
                    case 15: conf.anlagen_vorgabe_15(); break;
                    case 16: conf.anlagen_vorgabe_16(); break;
                    case 19: conf.anlagen_vorgabe_19(); break;
                    case 20: conf.anlagen_vorgabe_20(); break;
                    case 21: conf.anlagen_vorgabe_21(); break;
                    case 22: conf.anlagen_vorgabe_22(); break;
                    case 23: conf.anlagen_vorgabe_23(); break;
                    case 30: conf.anlagen_vorgabe_30(); break;
                    case 31: conf.anlagen_vorgabe_31(); break;
                    case 32: conf.anlagen_vorgabe_32(); break;
                    case 33: conf.anlagen_vorgabe_33(); break;
                    case 35: conf.anlagen_vorgabe_35(); break;
                    case 40: conf.anlagen_vorgabe_40(); break;
                    case 41: conf.anlagen_vorgabe_41(); break;
                    case 45: conf.anlagen_vorgabe_45(); break;
                    case 100: conf.anlagen_vorgabe_100(); break;
                    case 101: conf.anlagen_vorgabe_101(); break;
                    case 110: conf.anlagen_vorgabe_110(); break;
                    case 111: conf.anlagen_vorgabe_111(); break;
                    case 112: conf.anlagen_vorgabe_112(); break;
                    case 116: conf.anlagen_vorgabe_116(); break;
                    case 119: conf.anlagen_vorgabe_119(); break;
                }
            }

            // Without SetzeAnlagenFunktionsweise, the setup calls work with whatever operating
            // mode ExtractCommonData and the presets left in the configuration.
            conf.setup_co_daten();
            conf.setup_pa_daten();
            conf.UpdateCommonData(ref dataMgr);

            conf.UpdateConfData(ref dataMgr);
            conf.UpdatePA1Data(ref dataMgr);
            conf.UpdatePA2Data(ref dataMgr);
            conf.UpdatePA4Data(ref dataMgr);
            conf.UpdatePA5Data(ref dataMgr);
            conf.UpdateFuehlerData(ref dataMgr);

            // The int is read only to move the cursor past the user-level item. The line below
            // replaces the value with the database user level before UpdateTreeItems runs.
            conf.m_iUserLevel = dataMgr.ExtractInt();

            conf.m_iUserLevel = conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            conf.UpdateTreeItems(ref dataMgr);

            return true;
        }

        /// <summary>
        /// The sender must be the database object, otherwise the cast throws InvalidCastException.
        /// UpdateAfterUpload_200 subscribes this handler to languageChangedEvent, so every language
        /// change reloads the language file from the module directory.
        /// </summary>
        public static void languageChangedEventHandler (Object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue ("ModuleDirectory").ToString(), db.language);
        }

        // Erzeugt das komplette Reglerabbild und legt es komprimiert im Parameter 9999 ab
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data )
        {
            // The image is built from the items, interlocks are added, and the result is imported
            // back. The tree items and the compressed image then carry the same values.
            Reglerabbild regler = new Reglerabbild(1);
            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);

            // The header takes firmware and serial values from parameters 2 and 3. The cast to
            // UInt16 keeps only the low 16 bits, e.g. an intValue of 70000 becomes 4464.
            AppDatenaustausch.CompleteAbbildHeader header = new AppDatenaustausch.CompleteAbbildHeader();
            header.type = 5578;
            header.fwVersion = (UInt16)((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
            header.hwVersion = 0;
            header.serialLo = (UInt16)((ITreeItem)a_data[0].database.currentParameterTable.parameters[3]).intValue;
            header.serialHi = 0;
            ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(regler.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Called after the host has processed an upload. The branch taken depends on the action
        /// the operating mode reports. Every branch that does not throw ends by rebuilding
        /// parameter 9999 from the current items.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The modified state is captured before anything changes. If the document was clean,
            // the end of the method clears any modified flag this handler raised.
            bool bWasModified = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // Creates the folder for loaded binary files before any LoadFile branch writes there.
            if (false == Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action action;
            bool isOnline;
            bool bGeladeneDateiFormat422 = false;

            // Must run before any branch below, because all of them pass m_dbSPPTabelle to the
            // image routines.
            if (m_dbSPPTabelle == null) SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());

            try
            {
                IOperatingMode o = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                Int32 OperatingMode = o.getUserLevel();
                action = o.getAction();

                IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                isOnline = remoteControl.isOnlineMode;

                Int32 IDFoundInTable = 0;
                // Linear search by name with no end check. If no item is named ONLINEINDIKATOR,
                // the list indexer throws, and the exception leaves the method through the outer
                // catch.
                while (a_data[IDFoundInTable].name != "ONLINEINDIKATOR")
                    IDFoundInTable++;
                // The indicator item mirrors the remote control's online mode: 1 when online, 0
                // when offline.
                if (isOnline)
                {
                    a_data[IDFoundInTable].intValue = 1;
                }
                else
                {
                    a_data[IDFoundInTable].intValue = 0;
                }

                // A new document drops any stored conversions and hands a fresh cold-start image
                // to KaltstartabbildAustausch. This branch is a separate if, so the checks below
                // still run.
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;

                    Reglerabbild regler = new Reglerabbild(1);
                    RENVOTIX_220.RENVOTIXReglerKaltstart(ref regler);

                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(regler.aDatentraegerabbild);
                }
                // Subscribes the load, read and write handlers. Each Start action adds one more
                // subscription of each handler.
                if (action == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // When starting offline, the items are filled from a cold-start image instead
                    // of being rebuilt from themselves.
                    if (!isOnline)
                    {
                        bGeladeneDateiFormat422 = true;

                        Reglerabbild regler = new Reglerabbild(1);
                        RENVOTIX_220.RENVOTIXReglerKaltstart(ref regler);
                        ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);
                    }
                }
                else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // The whole-device flag is consumed here, so this branch runs only once for
                    // each read command set by CMain.
                    CMain.m_readWholeDeviceCommand = false;
                    Reglerabbild regler = new Reglerabbild(1);
                    // The image file counts only if it was written less than 70 seconds ago.
                    // Otherwise the status is not AllesOK and the else branch further down runs.
                    CConfiguration_220.SpeicherabbildRegler speicherabbild = DatenabbildVonDateiAuslesen();
                    int iSlaveFBNumber = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
                    // The overwrite happens only when the image was read without error and
                    // parameter 2 is below 132 or equal to 255. It sets the low byte of the
                    // two-byte value at offset 1578 that is compared below.
                    if (speicherabbild.enStatus == CConfiguration_220.StatusAbbildAuslesen.AllesOK && (iSlaveFBNumber < 132 || 255 == iSlaveFBNumber))
                    {
                        speicherabbild.anSpeicherabbild[1578] = 0x83;
                    }

                    // On a failed read this array is null. In that case the else branch below
                    // replaces regler before it is used.
                    regler.aDatentraegerabbild = speicherabbild.anSpeicherabbild;

                    if (speicherabbild.enStatus == CConfiguration_220.StatusAbbildAuslesen.AllesOK)
                    {
                        Reglerabbild konvertiertes_regler_abbild = new Reglerabbild(1);
                        // For images from a memory module, only selected ranges keep the device
                        // values. The loop covers offsets 512 to 749 (512 plus 0 to 237), the same
                        // range AbbilderVergleichen skips.
                        if (speicherabbild.nAbbildTyp != CConfiguration_220.TypDatenabbild.Direktverbindung)
                        {
                            Reglerabbild reglerDefaultAbbild = new Reglerabbild(1);
                            RENVOTIX_220.RENVOTIXReglerKaltstart(ref reglerDefaultAbbild);

                            // Diese Bytestellen liefern online ungültige Ergebnisse bzw. sind regelkreisindividuell; sie behalten den gelesenen Wert
                            List<Int32> listIgnorierteBytestellenOnlineEinlesen = new List<Int32> {513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580};

                            // Alle übrigen Bytestellen des Bereichs mit den Kaltstartwerten belegen
                            Int32 iAdressenVersatz = 512;
                            for (Int32 i = 0; i < 238; ++i)
                            {
                                // Offsets in the list keep the device value, all other offsets in
                                // the range take the cold-start value. For example, 512 is
                                // replaced and 513 is kept.
                                if (!listIgnorierteBytestellenOnlineEinlesen.Contains(i + iAdressenVersatz))
                                {
                                    regler.aDatentraegerabbild[i + iAdressenVersatz] = reglerDefaultAbbild.aDatentraegerabbild[i + iAdressenVersatz];
                                }
                            }

                            // For a small module, bytes 2048 to 2199 (152 bytes) also come from
                            // the cold-start image.
                            if (speicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                Buffer.BlockCopy(reglerDefaultAbbild.aDatentraegerabbild, 2048, regler.aDatentraegerabbild, 2048, 152);
                            }

                            // Bytes 2200 to 4095 (1896 bytes, up to the end of the 4096-byte
                            // image) are always taken from the cold-start image for module images.
                            Buffer.BlockCopy(reglerDefaultAbbild.aDatentraegerabbild, 2200, regler.aDatentraegerabbild, 2200, 1896);

                            // The items take the merged image before the version conversion, so
                            // they are current even if the conversion below is declined.
                            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);
                        }

                        // The two Reglerabbild objects now share one array. The conversion below
                        // works on the same bytes, so the comparison afterwards only shows
                        // differences if RENVOTIXVersionskonvertierung assigns a new array.
                        konvertiertes_regler_abbild.aDatentraegerabbild = regler.aDatentraegerabbild;

                        // RENVOTIX_220 converts the image in place through the shared array, and
                        // the result is compared with regler below.
                        RENVOTIX_220.RENVOTIXVersionskonvertierung(ref konvertiertes_regler_abbild);

                        // AbbilderVergleichen also rebuilds m_dKonvertierungen and writes the
                        // conversions file, even when the user then declines.
                        if (!AbbilderVergleichen(regler.aDatentraegerabbild, konvertiertes_regler_abbild.aDatentraegerabbild))
                        {
                            // Parameter 2's default value is a version times 100. The en-US
                            // culture always gives a decimal point, so "220" shows as "2.20"
                            // whatever the user's language.
                            String textKtVersion = a_data[0].database.currentParameterTable.parameters[2].defaultValue;
                            textKtVersion = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(textKtVersion) / 100.0);
                            String strCaption = "";
                            String strMessage = "";
                            String strOkButton = "";
                            String strCancelButton = "";
                            CWPFLanguageResourceManager strings = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            strCaption = strings.getString("strVersionConversionCompatible");
                            strMessage = strings.getString("strVersionConversionCompatibleDesc");
                            strOkButton = strings.getString("strVersionConvertButton");
                            strCancelButton = strings.getString("strCancelButton");

                            // The two bytes at offset 1578 are read as a little-endian UInt16 and
                            // shown the same way, so 215 stored there shows as "2.15".
                            String textLastTrovisVersion = string.Format(new CultureInfo("en-US"), "{0:F2}",BitConverter.ToUInt16(regler.aDatentraegerabbild, 1578) /100.0);
                            bool bConvert = false;
                            // The dialog appears only when CMain.SameDecade reports different
                            // decades. Within one decade the conversion is applied without asking,
                            // whenever the two numbers differ at all.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(regler.aDatentraegerabbild, 1578), Int32.Parse(a_data[0].database.currentParameterTable.parameters[2].defaultValue)))
                            {
                                // different decades                            
                                bConvert = true;
                                // Conversion is kept only when the first button is chosen, which
                                // this dialog reports as Button1. Any other result cancels
                                // it.
                                if (CMessageBox.Show(strCaption, strMessage.Replace("$DEVICEVERSION$", textLastTrovisVersion).Replace("$MODULVERSION$", textKtVersion), a_applicationInfo.applicationTitle, new String[] { strOkButton, strCancelButton }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                {
                                    bConvert = false;
                                }
                            }
                            else
                            {
                                // same decade                            
                                bConvert = BitConverter.ToUInt16(regler.aDatentraegerabbild, 1578) != Int32.Parse(a_data[0].database.currentParameterTable.parameters[2].defaultValue);
                            }

                            // Accepting imports the converted image with fresh interlocks. The
                            // flag set to false makes the block at 516 only reset it, so the
                            // calculation is not repeated in this call.
                            if (bConvert)
                            {
                                regler.aDatentraegerabbild = konvertiertes_regler_abbild.aDatentraegerabbild;
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
                                ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // The read failed: the image is replaced by an empty one and the user is
                        // told the consistency check is impossible. Online conversion is then
                        // switched off.
                        regler = new Reglerabbild(1);

                        CWPFLanguageResourceManager strings = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strCaption = "", strCancelButton = strings.getString("strVersionConvertButton");

                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strCaption);

                        CMessageBox.Show(strCaption, strCancelButton, MessageBoxButtons.OK);

                        m_bConversionOnline = false;
                    }

                    // Runs after the branches above: either a full rebuild from the items, or,
                    // after an accepted conversion, only a reset of the flag for the next pass.
                    if (m_bVerriegelungenBerechnen)
                    {
                        ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
                        ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Sanity-Check für die "Geräte ausgelesen"-Parameter
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if ((int)action == (int)TTV4Action.ReadMemoryModule)
                {
                    // After a memory-module read, each of six communication ids that carries "0"
                    // is set to "2". Any exception from one item, for example a null
                    // communicationItem, is caught so that the remaining items are still checked.
                    foreach (ITreeItem dataItem in a_data)
                    {
                        try
                        {
                            if (dataItem is IBaseParameter)
                            {
                                // CompareTo is culture-sensitive, but the fixed numeric ids
                                // compare the same in every culture.
                                if (0 == (dataItem.communicationItem).CompareTo("178") || 0 == (dataItem.communicationItem).CompareTo("181")
                                    || 0 == (dataItem.communicationItem).CompareTo("184") || 0 == (dataItem.communicationItem).CompareTo("361")
                                    || 0 == (dataItem.communicationItem).CompareTo("364") || 0 == (dataItem.communicationItem).CompareTo("367"))
                                {
                                    if (dataItem.Value == "0")
                                        dataItem.Value = "2";
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if ((int)action == (int)TTV4Action.LoadFile)
                {
                    // The first LoadFile call only arms the toggle and suppresses recalculation.
                    // The second call below does the processing.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                        m_bEventVorLadenAbgeschlossen = false;
                        // enthält die geladene Datei nur das komplette Abbild (ID 9999), wird dieses angewendet
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile LoadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        // The id list comes from the loaded file. It must hold at least one entry,
                        // because the check below reads lIDs[0] before looking at Count.
                        List<string> lIDs = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(LoadedFile);

                        // A file holding only id 9999 carries a complete compressed image. That
                        // image is applied directly instead of being rebuilt from the loaded
                        // values.
                        if (lIDs[0] == "9999" && lIDs.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string sItem9999Value = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value;
                                byte[] sAbbild = AppDatenaustausch.GetAbbildFromCompressedString(sItem9999Value);

                                Reglerabbild regler = new Reglerabbild(1);
                                // Copies as many bytes as the decompressed image holds. That
                                // length must not exceed the Reglerabbild buffer, or BlockCopy
                                // throws.
                                Buffer.BlockCopy(sAbbild, 0, regler.aDatentraegerabbild, 0, sAbbild.Length);
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
                                ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);
                                // The flag set to false skips the rebuild at 583, because the
                                // image already supplied interlocks and values.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        // Files with ordinary parameters, or a 9999 entry the current table lacks,
                        // are rebuilt from the items.
                        if (m_bVerriegelungenBerechnen)
                        {
                            Reglerabbild regler = new Reglerabbild(1);
                            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
                            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);
                        }
                        // Sanity-Check für die "Geräte ausgelesen"-Parameter
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                {
                    // Any other action recalculates only offline. Online, the items keep the
                    // device values.
                    if (!isOnline)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            Reglerabbild regler = new Reglerabbild(1);
                            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
                            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Runs after every branch, online or offline, so parameter 9999 always matches the
                // items when the method returns normally.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // Language setup runs only while the global language code is empty, so the event
                // handler is normally subscribed once.
                if (Globals.g_strLangCode == string.Empty)
                {
                    Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue ("ModuleDirectory").ToString(), a_applicationInfo.language);

                    try
                    {
                         // data bind with new language
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler (languageChangedEventHandler);
                    }
                    catch (Exception e)
                    {
                        System.Windows.MessageBox.Show(e.Message + ":\r\n" + e.StackTrace);
                    }
                }
                // Set only on the normal path. An exception skips it together with the
                // modified-flag handling below.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception e)
            {
                // Every exception leaves the method here, so the clearModified step below does not
                // run on failure.
                throw e;
            }
            // Clears the modified mark only if it was not set on entry, so changes made by the
            // user before the upload stay marked.
            if (false == bWasModified)
                if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }
		
        /// <summary>
        /// For each base parameter whose flags contain both FlagRangeError and FlagRead, this
        /// clears both limit flags and the range error and puts the default value back. Items with
        /// only one of the two flags stay unchanged.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            var readBit = TParameterFlags.FlagRangeError | TParameterFlags.FlagRead;
            var clearBits = (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
            foreach (var item in a_data)
            {
                var bp = (item as IBaseParameter);
                if (bp != null)
                {
                    // Both bits must be set; a range error on an item without FlagRead is left
                    // alone.
                    if ((bp.parameterFlags & readBit) == readBit)
                    {
                        item.parameterFlags &= ~clearBits;
                        item.parameterFlags &= ~TParameterFlags.FlagRangeError;
                        item.Value = item.defaultValue;
                    }
                }
            }
        }
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Download bestätigen lassen
            {
                // The user must confirm the download first. "No", which is the default button,
                // returns false, and the caller takes that as a cancel.
                String strWarnText = "";
                Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strWarnText);
                int dlgResult;
                bool yesno = (ProviderMessageBoxResultEx.Yes == StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strWarnText, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2));
                if (yesno)
                {
                    dlgResult = 0;
                }
                else
                {
                    dlgResult = 1;
                }

                if (1 == dlgResult)
                    return false;
            }

            Boolean bOK = true;
            Int32 nCount;
            float[] fMin = new float[128];
            CDataManager dataMgr = new CDataManager(a_data);


            // Bearbeiterstatusregister erzeugen + laden
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            conf.ExtractCommonData(ref dataMgr);
            conf.setup_co_daten();





            String str;
            // Eight rows of three bytes. CONr fixes the order CO1, CO2, CO4, CO5, CO6, CO7, CO8,
            // CO3, and PostEditFBArray_210 decodes the string in the same order. Both arrays must
            // stay in step.
            Byte[][] Ber = Utility.CreateJaggedArray<Byte[][]>(8, 3);
            Int32[] CONr = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4,
                                           CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, 
                                           CGlobals.CO8, CGlobals.CO3 };
            for (nCount = 0; nCount < 8; nCount++)
            {
                Array.Copy(conf.conf.info[CONr[nCount]], Ber[nCount], 3);
            }


            // Bearbeiterstatusregister zurück suchen und aktualisieren 
            str = String.Empty;
            // Row nCount / 3, column nCount % 3, two hex digits per byte: 24 bytes give 48
            // characters. A row {0x01, 0xA0, 0x00} adds "01A000".
            for (nCount = 0; nCount < 3 * 8; nCount++)
            {
                String hex = String.Empty;
                hex = String.Format("{0:X2}", Ber[nCount / 3][nCount % 3]);
                str += hex;
            }
            // The cursor steps back three items from where ExtractCommonData left it, and the hex
            // string replaces that item.
            dataMgr.MoveIterator(-3);
            dataMgr.AddString(str, 2, 0);


            str = String.Empty;
            // CO9 is encoded separately into six hex digits in the next item. After skipping one
            // item, the value 1 is written.
            Array.Copy(conf.conf.info[CGlobals.CO9], Ber[0], 3);
            for (nCount = 0; nCount < 3; nCount++)
            {
                String hex = String.Empty;
                hex = String.Format("{0:X2}", Ber[nCount / 3][nCount % 3]);
                str += hex;
            }
            dataMgr.AddString(str, 2, 0);
            dataMgr.MoveIterator(1);
            dataMgr.AddString(1, 2, 0);

            //================

            // Min.-Leistung... zurück suchen
            bOK = conf.WWmitMischer();
            Int32 movepos=0;
            if (bOK)
            {
                dataMgr.MoveIterator(2*3*3);
                movepos = 2 * 3 * 3;
            }
            else
            {
                dataMgr.MoveIterator(3 * 3);
                movepos = 3 * 3;
            }

            // Trace with cursor p and mixer: move to p+18, read nine floats up to p+27, move back
            // 27 to p, write nine. Without mixer the source is p+9 and the move back is 18. In
            // both cases p to p+8 receive the source group.
            for (nCount = 0; nCount < 3 * 3; nCount++)
            {
                fMin[nCount] = (float)dataMgr.ExtractFloat();
            }
            dataMgr.MoveIterator(-movepos-3*3);
            for (nCount = 0; nCount < 3 * 3; nCount++)
            {
                dataMgr.AddString(fMin[nCount], 2, 0);
            }


            // Durchfluss zurück suchen
            dataMgr.MoveIterator(2*3*3);
            // From here the cursor q sits 27 items past p. The flow values are groups of four at
            // q, q+4, q+8, q+12 and q+16, and the targets at q+20 and q+24.
            Boolean c5_wut = false;
            Boolean c5_hmax = false;
            Boolean c5_wint = false;
            Boolean c6_ww = false;
            Boolean c6_wwbufint = false;
            c5_wut = conf.GetInfo(CGlobals.CO5, 10);
            c5_hmax = conf.GetInfo(CGlobals.CO5, 11);
            c5_wint = conf.GetInfo(CGlobals.CO5, 13);
            c6_ww = conf.GetInfo(CGlobals.CO6, 11);
            c6_wwbufint = conf.GetInfo(CGlobals.CO6, 12);

            // Each branch reads four floats and returns the cursor to q. With c5_wut the first
            // group comes from q, otherwise with c6_wwbufint from q+16.
            if (c5_wut == true)
            {
                for (nCount = 0; nCount < 4; nCount++)
                    fMin[nCount] = (float)dataMgr.ExtractFloat();
                dataMgr.MoveIterator(-4);
            }
            else
            {
                if (c6_wwbufint == true)
                {
                    dataMgr.MoveIterator(2 * 2 * 2 * 2);
                    for (nCount = 0; nCount < 4; nCount++)
                        fMin[nCount] = (float)dataMgr.ExtractFloat();
                    dataMgr.MoveIterator(-20);
                }
            }

            // With c5_hmax, fMin[4..7] come from q+4, and with c5_wint as well, fMin[0..3] are
            // replaced from q+8. Otherwise, with c6_ww, fMin[4..7] come from q+12.
            if (c5_hmax == true)
            {
                dataMgr.MoveIterator(4);
                for (nCount = 0; nCount < 4; nCount++)
                    fMin[nCount + 4] = (float)dataMgr.ExtractFloat();
                dataMgr.MoveIterator(-8);

                if (c5_wint == true)
                {
                    dataMgr.MoveIterator(8);
                    for (nCount = 0; nCount < 4; nCount++)
                        fMin[nCount] = (float)dataMgr.ExtractFloat();
                    dataMgr.MoveIterator(-12);
                }
            }
            else
            {
                if (c6_ww == true)
                {
                    dataMgr.MoveIterator(3 * 2 * 2);
                    for (nCount = 0; nCount < 4; nCount++)
                        fMin[nCount + 4] = (float)dataMgr.ExtractFloat();
                    dataMgr.MoveIterator(-16);
                }
            }

            // fMin[0..3] go to q+20 to q+23 and the cursor returns to q. PostEditFlowRate_200
            // reads this group back from there.
            if ((c5_wut == true) || (c6_wwbufint == true) || (c5_wint == true))
            {
                dataMgr.MoveIterator(5 * 2 * 2);
                for (nCount = 0; nCount < 4; nCount++)
                {
                    dataMgr.AddString(fMin[nCount], 2, 0);
                }
                dataMgr.MoveIterator(-24);
            }

            // fMin[4..7] go to q+24 to q+27. Without any matching bit, both targets keep their
            // values.
            if ((c5_hmax == true) || (c6_ww == true))
            {
                dataMgr.MoveIterator(6 * 2 * 2);
                for (nCount = 0; nCount < 4; nCount++)
                {
                    dataMgr.AddString(fMin[nCount + 4], 2, 0);
                }
                dataMgr.MoveIterator(-28);
            }

            //================

            dataMgr.MoveIterator(7*2*2);
            // The three strings after the flow block are upper-cased, and every P becomes a comma,
            // so "1p5" is written back as "1,5". Each read and write covers the same item.
            for (nCount = 0; nCount < 3; nCount++)
            {
                str = dataMgr.ExtractString();
                str = str.ToUpper();
                str = str.Replace('P', ',');
                dataMgr.MoveIterator(-1);
                dataMgr.AddString(str, 2, 0);
            }

            // Parameter für Hand-/Auto-Betrieb lesend zurücksetzen
            int iWert1 = dataMgr.ExtractInt();
            // The second value is read only to move the cursor. The first is cut to its low byte
            // (0x1FF becomes 255) and written back to its own item.
            int iWert2 = dataMgr.ExtractInt();
            iWert1 = (Byte)iWert1;
            dataMgr.MoveIterator(-2);
            dataMgr.AddString(iWert1, 2, 0);
            return true;
        }

        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            // Five ints in order: value, an unused item, minimum, maximum, default. The value is
            // first copied into item 1.
            int iWert = dataMgr.ExtractInt();
            int iWert2 = dataMgr.ExtractInt();
            int iMin = dataMgr.ExtractInt();
            int iMax = dataMgr.ExtractInt();
            int iDefault = dataMgr.ExtractInt();
            dataMgr.InitIterator();
            dataMgr.MoveIterator(1);
            dataMgr.AddString(iWert, 2, 0);

            // An out-of-range value makes item 0 take its own default value. With min 100, max 300
            // and value 50, item 0 gets its default. A default that is not a number gives 0.
            if ((iWert < iMin) || (iWert > iMax))
            {
                // Parameterbereich überschritten
                int.TryParse(a_data[0].defaultValue, out iWert);
                dataMgr.InitIterator();
                dataMgr.AddString(iWert, 2, 0);
                return true;
            }
            return true;
        }
		
		
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Fühler werden über Panel Diagnose im Anlagenmonitor angezeigt
            int nCount;
            // Only row 0 is copied out, into CO9. The hex string may hold at most 30 digits (15
            // bytes), otherwise the row index passes 4 and throws. An odd last digit is ignored
            // because of the division by two.
            Byte[][] Ber = Utility.CreateJaggedArray<Byte[][]>(5, 3);
            char[] ch = new char[3];

            CDataManager dataMgr = new CDataManager(a_data);
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.ExtractCommonData(ref dataMgr);
            dataMgr.InitIterator();
            // Item 334 holds the hex register string. The following item's online flag is read
            // only to move the cursor; the value is replaced by the remote control's mode.
            dataMgr.MoveIterator(334);
            String strHex = dataMgr.ExtractString();
            Boolean bOnline = dataMgr.ExtractInt() != 0;


            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnline = remoteControl.isOnlineMode;

            // String in Byte wandeln (Puffer löschen, dann Werte umwandeln)
            int iSize = Ber.Length * Ber[0].Length;
            Utility.FillArray2<Byte>(Ber, 0, 5, 3);
            Int32 len = strHex.Length / 2;
            for (nCount = 0; nCount < len; nCount++)
            {
                String hex = strHex.Substring(nCount * 2, 2);
                Ber[nCount / 3][nCount % 3] = Convert.ToByte(hex, 16);
            }

            // Only CO9 takes the decoded register. The other COs keep what ExtractCommonData read.
            Array.Copy(Ber[0], conf.conf.info[CGlobals.CO9], 3);

            // The CO data is set up after CO9 is updated, so the GetState and GetInfoInt results
            // below reflect the new register.
            conf.setup_co_daten();

            // Anzeigen: Fehlerregister
            dataMgr.InitIterator();

            // One item per function number, in block order CO1, CO2, CO4, CO5, CO6, CO7, CO9. Each
            // item is locked when GetState returns false for that function.
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F20; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO1, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO1, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F17; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO2, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO2, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F21; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO4, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO4, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F00; fb <= CGlobals.F23; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO5, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO5, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F12; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO6, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO6, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F22; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO7, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO7, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F22; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO9, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO9, fb), 2, 0);
            }


            // Fühlerbits im Monitor aktualisieren
            dataMgr.MoveIterator(1 + 4);
            // After five more items, the sensor section is written from the same configuration.
            conf.UpdateFuehlerData(ref dataMgr);


            // The configuration items are written back only online.
            if (bOnline)
            {
                conf.UpdateConfData(ref dataMgr);
            }
            return true;
        }


        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Fühler werden über Panel Diagnose im Anlagenmonitor angezeigt
            int nCount;
            // Eight rows, so the hex string may carry up to 48 digits. A longer string makes the
            // row index pass 7 and throw.
            Byte[][] Ber = Utility.CreateJaggedArray<Byte[][]>(8, 3);
            char[] ch = new char[3];

            CDataManager dataMgr = new CDataManager(a_data);
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.ExtractCommonData(ref dataMgr);
            dataMgr.InitIterator();
            dataMgr.MoveIterator(334);
            String strHex = dataMgr.ExtractString();
            // Unlike PostEditFBArrayEx_210, the online flag here comes from the item itself and is
            // not taken from the remote control.
            Boolean bOnline = dataMgr.ExtractInt() != 0;


            // String in Byte wandeln (Puffer löschen, dann Werte umwandeln)
            int iSize = Ber.Length * Ber[0].Length;
            Utility.FillArray2<Byte>(Ber, 0, 8, 3);
            Int32 len = strHex.Length / 2;
            for (nCount = 0; nCount < len; nCount++)
            {
                String hex = strHex.Substring(nCount * 2, 2);
                Ber[nCount / 3][nCount % 3] = Convert.ToByte(hex, 16);
            }
            // Same order as in CheckBeforeDownload_190, so row n of the string returns to the CO
            // it was encoded from.
            Int32[] CONr = {CGlobals.CO1, CGlobals.CO2, CGlobals.CO4,
                                        CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, 
                                        CGlobals.CO8, CGlobals.CO3 };

            for (nCount = 0; nCount < 8; nCount++)
            {
                Array.Copy(Ber[nCount], conf.conf.info[CONr[nCount]], 3);
            }

            conf.setup_co_daten();

            // Anzeigen: Fehlerregister
            dataMgr.InitIterator();

            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F20; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO1, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO1, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F17; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO2, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO2, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F21; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO4, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO4, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F00; fb <= CGlobals.F23; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO5, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO5, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F12; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO6, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO6, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F22; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO7, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO7, fb), 2, 0);
            }
            for (Int32 fb = CGlobals.F01; fb <= CGlobals.F22; fb++)
            {
                dataMgr.EnableLock(!conf.GetState(CGlobals.CO9, fb));
                dataMgr.AddString(conf.GetInfoInt(CGlobals.CO9, fb), 2, 0);
            }


            // Fühlerbits im Monitor aktualisieren
            dataMgr.MoveIterator(5);
            // Moves five items, the same distance as the 1 + 4 in PostEditFBArrayEx_210.
            conf.UpdateFuehlerData(ref dataMgr);


            if (bOnline)
            {
                conf.UpdateConfData(ref dataMgr);
            }
            return true;
        }


        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // w is the selection and j the special-flag word. Without a selection, bit 5 (32) is
            // cleared if set. With a selection, w is ORed into j. For example w 0 and j 0x25 give
            // 0x05, and w 0x20 and j 0x05 give 0x25.
            int w = dataMgr.ExtractInt();
            int j = dataMgr.ExtractInt();

            if (w == 0)
            {
                if ((j & 32) == 0)
                {
                    j = (j | w);
                }
                else
                {
                    j = (j & ~32);
                }
            }
            else
            {
                j = (j | w);
            }

            String msg;
            msg = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", w, j);
            // After the two reads the cursor is at item 2, so stepping back one writes j over item
            // 1. The global keeps the same value for later handlers.
            dataMgr.MoveIterator(-1);
            dataMgr.AddString(j, 2, 0);
            CGlobals.g_intSonderFlags_200 = j;

            return true;
        }


        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // nOrder maps a position to a bit number: nOrder[9] is 8, nOrder[10] is 9 and
            // nOrder[16] is 14.
            Int32[] nOrder = {0,1,2,3,4,5,15,6,7,8,9,10,11,-1,12,13,14};
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            int w = dataMgr.ExtractInt();
            String msg = "";
            msg = string.Format("{0:X2}", w);

            // Items 1 to 3 get bits 8, 14 and 9 of w as 0 or 1. For example w 0x0100 writes 1, 0,
            // 0.
            dataMgr.AddString(((w & (1 << nOrder[9])) == 0) ? 0 : 1, 2, 0);
            dataMgr.AddString(((w & (1 << nOrder[16])) == 0) ? 0 : 1, 2, 0);
            dataMgr.AddString(((w & (1 << nOrder[10])) == 0) ? 0 : 1, 2, 0);

            // Item 4 is skipped. Items 5 to 7 get bit 8 again, then bits 12 and 13.
            dataMgr.MoveIterator(1);
            dataMgr.AddString(((w & (1 << nOrder[9])) == 0) ? 0 : 1, 2, 0);
            dataMgr.AddString(((w & (1 << 12)) == 0) ? 0 : 1, 2, 0);
            dataMgr.AddString(((w & (1 << 13)) == 0) ? 0 : 1, 2, 0);

            return true;
        }


        /// <summary>
        /// Item layout: 0 value, 1 table (replaced by the database version), 2 dialog text, 3 bit
        /// index, 4 bit word, 5 mask, 6 special flags 2, followed by (value, text) pairs.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();

            String dbg = string.Format("{0}", dataMgr.GetCount());

            CComboEditDlg dlg = new CComboEditDlg();

            String szInitialValue = dataMgr.ExtractString();

            // The item is read only to move the cursor. The branch below depends on the database
            // version number, not on the stored table name.
            String sTable_200 = dataMgr.ExtractString();
            // Versionsnummer der Datenbank
            sTable_200 = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString ();

            String sTable_8_0_1 = dataMgr.ExtractString();

            Int32 nIdx = dataMgr.ExtractInt();
            Int32 nCount = dataMgr.ExtractInt();
            Int32 nMask = dataMgr.ExtractInt();

            String szSonderFlags = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            // The global takes the value of item 6, which the end of the method writes back,
            // possibly changed.
            CGlobals.g_intSonderFlags2_200 = dataMgr.ExtractInt();
            szSonderFlags = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            Int32 l = 0;
            String szNewValue, szText1, szText2;
            Boolean bOK_200 = false;

            // Versions below 200 skip four items and offer the next two pairs. l starts at 4 and
            // drops by 2, so exactly two pairs are read.
            if (Int32.Parse(sTable_200) < 200)
            {
                dataMgr.MoveIterator(4);
                l = 4;
                while (l > 0)
                {

                    szNewValue = dataMgr.ExtractString();
                    szText1 = dataMgr.ExtractString();

                    try
                    {
                        // Maps value to text. A duplicate value throws ArgumentException, which is
                        // ignored, so the first text for a value wins.
                        dlg.m_dataMap.Add(szNewValue, szText1);
                        if (0 == String.Compare(szText1, szInitialValue))
                        {
                            bOK_200 = true;
                            szText2 = szNewValue;
                        }
                    }
                    catch (ArgumentException)
                    { }

                    l -= 2;
                }

                if (!bOK_200)
                {
                    Int32 FehlerWert = Int32.Parse(szInitialValue);
                }

                dlg.m_strChoice = String.Format("{0}", szInitialValue);
                dlg.m_strText = String.Format("{0}", sTable_8_0_1);

                dlg.ShowDialog();
                Boolean? bResult = dlg.DialogResult;

                // GetValueOrDefault() is true only when the nullable holds true, so only OK takes
                // over the choice.
                if (bResult.GetValueOrDefault() == true && bResult.HasValue)
                {
                    szInitialValue = String.Format("{0}", dlg.m_strChoice);
                }
            }
            else
            {
                // Fuer Aussenkuehlerkorrektur
                l = 4;
                // From version 200 on, the two pairs directly after item 6 are offered.
                while (l > 0)
                {
                    szNewValue = dataMgr.ExtractString();
                    szText1 = dataMgr.ExtractString();

                    try
                    {
                        dlg.m_dataMap.Add(szNewValue, szText1);
                        if (0 == String.Compare(szText1, szInitialValue))
                        {
                            bOK_200 = true;
                        }
                    }
                    catch (ArgumentException e1)
                    {
                        MessageBox.Show(e1.Message + ": " + e1.StackTrace);
                    }

                    l -= 2;
                }

                dlg.m_strChoice = String.Format("{0}", szInitialValue);
                dlg.m_strText = String.Format("{0}", sTable_8_0_1);

                dlg.ShowDialog();
                Boolean? bResult = dlg.DialogResult;

                if (bResult.GetValueOrDefault() == true && bResult.HasValue)
                {
                    szInitialValue = String.Format("{0}", dlg.m_strChoice);
                    // A nonzero choice clears bit 0 of special flags 2. Zero sets that bit and
                    // opens a second dialog for bit nIdx of the bit word from item 4.
                    if (Int32.Parse(szInitialValue) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1;

                        String temput;
                        // The current bit as "0" or "1": with nIdx 2 and word 0x05 this gives "1".
                        temput = string.Format("{0}", (((nCount & (1 << nIdx)) == 0) ? 0 : 1));

                        String strDebug = String.Format("{0}  {1:X4}", temput, nCount);

                        l = 4;
                        bOK_200 = false;
                        // A fresh dialog with the next two pairs, so the second choice uses its
                        // own option list.
                        dlg = new CComboEditDlg();
                        dlg.m_dataMap.Clear();

                        while (l > 0)
                        {
                            szNewValue = dataMgr.ExtractString();
                            szText1 = dataMgr.ExtractString();

                            try
                            {
                                dlg.m_dataMap.Add(szNewValue, szText1);
                                if (0 == String.Compare(szText1, temput))
                                {
                                    bOK_200 = true;
                                }
                            }
                            catch (ArgumentException e1)
                            {
                                MessageBox.Show(e1.Message + ": " + e1.StackTrace);
                            }

                            l -= 2;
                        }

                        dlg.m_strChoice = String.Format("{0}", temput);
                        dlg.m_strText = String.Format("{0}", sTable_8_0_1);

                        dlg.ShowDialog();
                        bResult = dlg.DialogResult;

                        if (bResult.GetValueOrDefault() == true && bResult.HasValue)
                        {
                            temput = String.Format("{0}", dlg.m_strChoice);
                            strDebug = String.Format("user choice={0}", dlg.m_strChoice);


                            int defaultSetting;
                            // Clears or sets bit nIdx. With nIdx 2 and word 0x05, choosing 0 gives
                            // 0x01 and choosing 1 keeps 0x05.
                            if (Int32.Parse(temput) == 0)
                                defaultSetting = (nCount & ~((0x0001) << nIdx));
                            else
                                defaultSetting = (nCount | (0x0001 << nIdx));
                            nCount = defaultSetting;

                            // write back for use in next offline edit
                            dataMgr.InitIterator();
                            // Item 4, where the bit word was read, so the next edit starts from
                            // the new word.
                            dataMgr.MoveIterator(4);
                            dataMgr.AddString(nCount, 2, 0);
                        }
                    }
                }
            }

            // Item 0 takes the chosen value. The cursor is then at item 1, and moving 5 lands on
            // item 6, where special flags 2 were read.
            dataMgr.InitIterator();
            dataMgr.AddString(szInitialValue, 2, 0);
            dataMgr.MoveIterator(5);
            dataMgr.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);

            szSonderFlags = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }


        /// <summary>
        /// Pairs are (processed, raw). The stored raw value is compared with the second entry and
        /// replaced by the first, so with pair ("A", "7") the value "7" becomes "A". A value
        /// without a match is returned unchanged.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            String szValue_200 = dataMgr.ExtractString();

            // As in the edit handler, the table item is replaced by the database version number.
            String sTable_200 = dataMgr.ExtractString();
            // Versionsnummer der Datenbank
            sTable_200 = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString ();


            String szMsg = String.Format("Value To Convert({0}", szValue_200);

            Int32 l = dataMgr.GetCount();
            // After two reads the cursor is at item 2. Moving 1 starts the pairs at item 3, and
            // for versions below 200 four more items are skipped, so they start at item 7.
            dataMgr.MoveIterator(1);

            if (Int32.Parse(sTable_200) < 200)
            {
                dataMgr.MoveIterator(4);
                l = 4;
            }
            else
            {
                l = 4;
            }

            String szNewValue = "";
            String szText = "";

            String Le;
            Boolean bOK;

            bOK = false;
            // At most two pairs are tried; l starts at 4 whatever GetCount returned.
            while (l != 0)
            {
                szNewValue = dataMgr.ExtractString();
                szText = dataMgr.ExtractString();
                Le = szText;
                if (Le.CompareTo(szValue_200) == 0)
                {
                    bOK = true;
                    break;
                }
                l -= 2;
            }

            if (bOK)
            {
                szMsg = string.Format("Value({0})   {1} --> {2}", szValue_200, szNewValue, szText);
                szValue_200 = szNewValue;
            }

            TConvertInResult retVal = new TConvertInResult();
            // -1 leaves the icon unset.
            retVal.iconIndex = -1;
            retVal.Value = szValue_200;
            return retVal;
        }


        /// <summary>
        /// The reverse of ConvertSchleichMengBegrToProcessed, with the same start positions. Here
        /// the first pair entry is compared and the second returned, so "A" becomes "7" for pair
        /// ("A", "7").
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            String szValue_200Raw = dataMgr.ExtractString();

            String sTable_200 = dataMgr.ExtractString();
            // Versionsnummer der Datenbank
            sTable_200 = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString ();


            String szMsg = String.Format("Value To Convert({0}", szValue_200Raw);


            Int32 l = dataMgr.GetCount();
            dataMgr.MoveIterator(1);

            if (Int32.Parse(sTable_200) < 200)
            {
                dataMgr.MoveIterator(4);
                l = 4;
            }
            else
            {
                l = 4;
            }

            String szText = "";
            String szNewValue = "";
            Boolean bOK;
            String Le;

            bOK = false;
            while (l != 0)
            {
                szText = dataMgr.ExtractString();
                szNewValue = dataMgr.ExtractString();
                Le = szText;
                if (Le.CompareTo(szValue_200Raw) == 0)
                {
                    bOK = true;
                    break;
                }
                l -= 2;
            }

            szMsg = string.Format(" Reverse Value({0})  {1} --> {2}", szValue_200Raw, szText, szNewValue);

            if (bOK)
            {
                szValue_200Raw = szNewValue;
            }

            return szValue_200Raw;
        }


        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            conf.ExtractCommonData(ref dataMgr);        // Anlagendaten rausholen

            // w is the mode choice and j the special-flag word. A nonzero w clears bit 1 (2), and
            // zero sets it: w 1 with j 3 gives 1, and w 0 with j 1 gives 3.
            int w = dataMgr.ExtractInt();
            int j = dataMgr.ExtractInt();

            if (w != 0)
            {
                if ((j & 2) == 0)
                {
                    j = (j | 0);
                }
                else
                {
                    j = (j & ~2);
                }
            }
            else
            {
                j = (j | 2);
            }

            // The global is updated before setup_co_daten and UpdateCommonData run.
            CGlobals.g_intSonderFlags_200 = j;

            conf.setup_co_daten();
            conf.UpdateCommonData(ref dataMgr); // Für Anzeige Hand-/Autobetrieb

            // Skips one item past where UpdateCommonData left the cursor and writes j there.
            dataMgr.MoveIterator(1);
            dataMgr.AddString(j, 2, 0);
            return true;
        }


        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 is read only to move the cursor. The version used below is the database
            // version.
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            float szDebugValue = (float)dataMgr.ExtractFloat();

            // Versionsnummer der Datenbank
            szDebugValue = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            // Without a value on version 200 or later, nothing is written.
            int w = dataMgr.ExtractInt();
            // Abwaertskompatibilitaet
            if (w == 0 && szDebugValue >= 200)
            {
                return true;
            }

            // Item 2 is skipped. Items 3 to 6 are bit number, flag word, an unused value and the
            // count of target items written below.
            dataMgr.MoveIterator(1);
            Int32 Bit = dataMgr.ExtractInt();
            Int32 Flagge = dataMgr.ExtractInt();
            Int32 movePos =dataMgr.ExtractInt();
            Int32 Byte = dataMgr.ExtractInt();


            //==========
            if (szDebugValue >= 200)
            {
                // From version 200 the value is replaced by the current state of the bit, so any
                // nonzero w becomes 0 or 1 according to the flag word.
                w = ((Flagge & (1 << Bit)) == 0) ? 0 : 1;
            }


            if (Byte != 0)
            {
                String strDebug = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, w);
            }
            // Items 7 and following take w, as many items as item 6 says.
            for (Int32 nCount = 0; nCount < Byte; nCount++)
            {
                dataMgr.AddString(w, 2, 0);
            }

            // With Bit 3 and Flagge 0x00, a w of 1 gives 0x08, and a w of 0 clears bit 3.
            if (w == 0)
            {
                Flagge = (Flagge & ~((0x0001) << Bit));
            }
            else
            {
                Flagge = (Flagge | (0x0001 << Bit));
            }

            // Item 2 takes the bit as 0 or 1 and item 4 the new flag word. The last move has no
            // effect on the items.
            dataMgr.InitIterator();
            dataMgr.MoveIterator(2);
            dataMgr.AddString(((Flagge & (1 << Bit)) == 0) ? 0 : 1, 2, 0);
            dataMgr.MoveIterator(1);
            dataMgr.AddString(Flagge, 2, 0);
            dataMgr.MoveIterator(2);

            String msg = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", Flagge, w);
            return true;
        }


        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // Item 2 takes bit 5 of w as 32 or 0. User levels 1 and 3 also set bit 0 of w. For
            // example w 0x20 at level 3 writes 32 to item 2 and 0x21 to item 0.
            int w = dataMgr.ExtractInt();
            int j = dataMgr.ExtractInt();

            Int32 usrlevel = a_applicationInfo.getDatabase().userLevel;
            Int32 temp = ((w & 32) != 0) ? 32 : 0;

            switch (usrlevel)
            {
                case 1: case 3: CGlobals.g_intExtKurzAdap_200 = 1; break;
                default: CGlobals.g_intExtKurzAdap_200 = 0; break;
            }

            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                w |= CGlobals.g_intExtKurzAdap_200;
            }

            dataMgr.AddString(temp, 2, 0);
            dataMgr.InitIterator();
            dataMgr.AddString(w, 2, 0);
            return true;
        }


        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // The tariff switch value 129 or 130 becomes 128, and 1 or 2 becomes 0. Other values
            // are written neither to the item nor normalised in the global.
            Int32 szCurWMZTable = dataMgr.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = szCurWMZTable;
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                // Steps back to item 0, the item just read, and writes the normalised value.
                dataMgr.MoveIterator(-1);
                dataMgr.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                dataMgr.MoveIterator(-1);
                dataMgr.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }


        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // Only item 0 is read; nothing is written and true is returned.
            String FEstr = dataMgr.ExtractString();


            return true;
        }


        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // The global keeps the whole word, while item 1 gets only bit 0.
            CGlobals.g_intSonderFlags2_200 = dataMgr.ExtractInt();

            dataMgr.AddString((CGlobals.g_intSonderFlags2_200 & 0x01), 2, 0);
            return true;
        }


        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // The global start and stop times are refreshed on every edit. EnableLock is called
            // after both reads with a different start and stop.
            CGlobals.g_intStartZeit_200 = dataMgr.ExtractInt();
            CGlobals.g_intStopZeit_200 = dataMgr.ExtractInt();

            dataMgr.EnableLock((CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200));
            return true;
        }


        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // A nonzero first item stores the value as the flow limit, zero as the power limit.
            // The cast cuts toward zero, so 12.9 becomes 12.
            Int32 nCO = dataMgr.ExtractInt();
            double nGrenzWert = dataMgr.ExtractFloat();

            if (nCO != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (Int32)(nGrenzWert);
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (Int32)(nGrenzWert);

            return true;
        }


        /// <summary>
        /// Same steps as PostEditSchleichMengBegr, with two differences: the early return happens
        /// when w is nonzero on version 200 or later, and the version is the float in item 0 rather
        /// than the database version.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            float szDebugValue = (float)dataMgr.ExtractFloat();
            int w = dataMgr.ExtractInt();
            // Abwaertskompatibilitaet
            if (w != 0 && szDebugValue >= 200)
            {
                // A read value with version 200 or later is left as the device sent it.
                return true;
            }

            dataMgr.MoveIterator(1);
            Int32 Bit = dataMgr.ExtractInt();
            Int32 Flagge = dataMgr.ExtractInt();
            Int32 movePos = dataMgr.ExtractInt();
            Int32 Byte = dataMgr.ExtractInt();

            //==========
            if (szDebugValue >= 200)
            {
                // Reaching this line on version 200 or later means w was 0. w is then taken from
                // the current bit of the flag word.
                w = ((Flagge & (1 << Bit)) == 0) ? 0 : 1;
            }

            if (Byte != 0)
            {
                String strDebug = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, w);
            }
            for (Int32 nCount = 0; nCount < Byte; nCount++)
            {
                dataMgr.AddString(w, 2, 0);
            }

            if (w == 0)
            {
                Flagge = (Flagge & ~((0x0001) << Bit));
            }
            else
            {
                Flagge = (Flagge | (0x0001 << Bit));
            }

            dataMgr.InitIterator();
            dataMgr.MoveIterator(2);
            dataMgr.AddString(((Flagge & (1 << Bit)) == 0) ? 0 : 1, 2, 0);
            dataMgr.MoveIterator(1);
            dataMgr.AddString(Flagge, 2, 0);
            // Item 5 is written back unchanged, so the cursor ends after it.
            dataMgr.AddString(movePos, 2, 0);

            String msg = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", Flagge, w);
            return true;
        }
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataMgr = new CDataManager(a_data);
                CObject5573_3_210 conf = new CObject5573_3_210();
                conf.ExtractCommonData(ref dataMgr);        // Anlagendaten rausholen
                conf.setup_co_daten();
                conf.UpdateCommonData(ref dataMgr); // Für Anzeige Hand-/Autobetrieb

                // Only the low four bits of the reading mode are kept: 0x31 becomes 1. The masked
                // value is written back over the same item.
                int szModelCode = dataMgr.ExtractInt();
                int szReadingMode = dataMgr.ExtractInt();
                szReadingMode &= 0xF;
                dataMgr.MoveIterator(-1);
                dataMgr.AddString(szReadingMode, 0, 16388);

                // The item at the cursor is unlocked only for model code 2, reading mode 1 and an
                // active CO6 F10 bit.
                dataMgr.EnableLock(!(((szModelCode == 2) && (szReadingMode == 1)) && (conf.GetInfo(CGlobals.CO6, CGlobals.F10))));
                return true;
            }
            catch (System.Exception e)
            {
                string eMsg = "PostEditWMZ1ReadingMode_190: ";
                eMsg += e.Message;
                MessageBox.Show(eMsg);
                return false;
            }
        }


        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataMgr = new CDataManager(a_data);
                dataMgr.InitIterator();
                // Item 0 is a switch. When set, item 2 takes the OR of the low bytes of items 1
                // and 2, e.g. 0x80 and 0x01 give 0x81.
                Boolean szQvon = dataMgr.ExtractInt() != 0;
                Int32 szCurWMZTable = dataMgr.ExtractInt();
                Int32 szCurWMZTable1 = dataMgr.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = szCurWMZTable1;

                if (szQvon)
                {
                    szCurWMZTable1 = (Byte)szCurWMZTable | (Byte)CGlobals.g_intTarifUmSchaltung_200;
                    dataMgr.MoveIterator(-1);
                    dataMgr.AddString(szCurWMZTable1, 2, 0);
                }
                else
                {
                    // When not set, item 2 is normalised as in PostWriteWMZ1TarUmSchaltung_200:
                    // 129 or 130 become 128, 1 or 2 become 0.
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        dataMgr.MoveIterator(-1);
                        dataMgr.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        dataMgr.MoveIterator(-1);
                        dataMgr.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                string eMsg = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show(eMsg);
                return false;
            }
        }
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Boolean cc1u = false;
            Boolean cc2u = false;
            Boolean cc3u = false;
            Boolean cc4 = false;
            Boolean cc5u = false;

            CDataManager dataMgr = new CDataManager(a_data);
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.m_iUserLevel = conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            conf.ExtractCommonData(ref dataMgr);        // Anlagendaten rausholen
            conf.setup_co_daten();

            // The same CO5 and CO6 bits that CheckBeforeDownload_190 reads, under other names.
            cc1u = conf.GetInfo(CGlobals.CO5, 10);
            cc2u = conf.GetInfo(CGlobals.CO5, 11);
            cc3u = conf.GetInfo(CGlobals.CO5, 13);
            cc4 = conf.GetInfo(CGlobals.CO6, 11);
            cc5u = conf.GetInfo(CGlobals.CO6, 12);

            Boolean onLine = dataMgr.ExtractInt() != 0;
            Boolean Valid = dataMgr.ExtractInt() != 0;

            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onLine = remoteControl.isOnlineMode;
            // Offline, a set valid flag leaves everything unchanged. Online always proceeds.
            Valid = (onLine || !Valid);

            if (Valid)
            {
                // With base b (the cursor after the two flags), the eight floats come from b+20 to
                // b+27, which CheckBeforeDownload_190 filled. Elements 1 and 5 also refresh the
                // global power and flow limits.
                dataMgr.MoveIterator(20);
                int nCount;
                double[] temp = new double[8];
                for (nCount = 0; nCount < 8; nCount++)
                {
                    temp[nCount] = (float)dataMgr.ExtractFloat();
                }

                CGlobals.g_intLeistungGrenzWertHk_200 = (Int32)temp[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (Int32)temp[5];

                dataMgr.MoveIterator(-28);
                // Writes the first four floats back to b, the second four to b+4, and with the
                // third bit the first four also to b+8. Otherwise, with the fourth bit, the second
                // four go to b+12. The cursor returns to b after each group.
                if (cc1u)
                {
                    for (nCount = 0; nCount < 4; nCount++)
                        dataMgr.AddString(temp[nCount], 2, 0);

                    dataMgr.MoveIterator(-4);
                }

                if (cc2u)
                {
                    dataMgr.MoveIterator(4);
                    for (nCount = 0; nCount < 4; nCount++)
                        dataMgr.AddString(temp[nCount + 4], 2, 0);

                    dataMgr.MoveIterator(-8);

                    if (cc3u)
                    {
                        dataMgr.MoveIterator(8);
                        for (nCount = 0; nCount < 4; nCount++)
                            dataMgr.AddString(temp[nCount], 2, 0);

                        dataMgr.MoveIterator(-12);
                    }
                }
                else
                {
                    if (cc4)
                    {
                        dataMgr.MoveIterator(12);
                        for (nCount = 0; nCount < 4; nCount++)
                            dataMgr.AddString(temp[nCount + 4], 2, 0);

                        dataMgr.MoveIterator(-16);
                    }
                }
                return true;
            }
            else
                return true;
        }
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataMgr = new CDataManager(a_data);
                CObject5573_3_210 conf = new CObject5573_3_210();
                conf.ExtractCommonData(ref dataMgr);        // Anlagendaten rausholen
                conf.setup_co_daten();
                conf.UpdateCommonData(ref dataMgr); // Für Anzeige Hand-/Autobetrieb

                int szModelCode = dataMgr.ExtractInt();
                int szReadingMode = dataMgr.ExtractInt();
                // A model code outside 2 to 5 is replaced: the reading mode value goes into item
                // 142 and becomes the model code used for the lock.
                if (szModelCode < 2 || szModelCode > 5)
                {
                    dataMgr.InitIterator();
                    dataMgr.MoveIterator(142);
                    dataMgr.AddString(szReadingMode, 2, 1);
                    szModelCode = szReadingMode;
                }

                dataMgr.InitIterator();
                // Item 145 holds the reading mode that is tested for the lock, read after the
                // possible rewrite above.
                dataMgr.MoveIterator(143);
                dataMgr.MoveIterator(2);
                Int32 szTempReadingMode = dataMgr.ExtractInt();
                dataMgr.EnableLock(!(((szModelCode == 2) && (szTempReadingMode == 1)) && (conf.GetInfo(CGlobals.CO6, CGlobals.F10))));
                return true;
            }
            catch (System.Exception e)
            {
                string eMsg = "PostEditWMZ1ModelCode_190: ";
                eMsg += e.Message;
                MessageBox.Show(eMsg);
                return false;
            }
        }


        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Boolean bOK = true;
            Boolean OnlineValid = false;
            Boolean bOnLine = false;
            Int32 nCount, Byte;
            float[] fMin = new float[9];

            CDataManager dataMgr = new CDataManager(a_data);
            CObject5573_3_210 conf = new CObject5573_3_210();
            conf.m_iUserLevel = conf.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            conf.ExtractCommonData(ref dataMgr);        // Anlagendaten rausholen
            conf.setup_co_daten();

            Boolean a_wve = conf.GetInfo(CGlobals.CO9, CGlobals.F08);
            bOK = conf.WWmitMischer();
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnLine = remoteControl.isOnlineMode;
            // The flag after the common data picks the direction of the copy.
            OnlineValid = ((dataMgr.ExtractInt() != 0) ? true : false);

            Byte = 0;
            // With the flag set, the source group of nine starts 18 (with mixer) or 9 items past
            // the cursor and is copied onto the nine items at the cursor, as in
            // CheckBeforeDownload_190.
            if (OnlineValid)
            {
                if (bOK)
                {
                    dataMgr.MoveIterator(2 * 3 * 3);
                    Byte = 2 * 3 * 3;
                }
                else
                {
                    dataMgr.MoveIterator(3 * 3);
                    Byte = 3 * 3;
                }

                for (nCount = 0; nCount < 3 * 3; nCount++)
                {
                    fMin[nCount] = (float)dataMgr.ExtractFloat();
                }

                dataMgr.MoveIterator(-Byte - 3 * 3);
                for (nCount = 0; nCount < 3 * 3; nCount++)
                {
                    dataMgr.AddString(fMin[nCount], 2, 0);
                }
            }
            else
            {
                // Without the flag, the direction is reversed: the nine items at the cursor are
                // copied 18 items ahead with mixer, or 9 without.
                for (nCount = 0; nCount < 3 * 3; nCount++)
                {
                    fMin[nCount] = (float)dataMgr.ExtractFloat();
                }

                if (bOK)
                {
                    dataMgr.MoveIterator(3 * 3);
                }
                else
                {
                    dataMgr.MoveIterator(0);
                }

                for (nCount = 0; nCount < 3 * 3; nCount++)
                {
                    dataMgr.AddString(fMin[nCount], 2, 0);
                }
            }
            return true;
        }


        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The codes combine bits 1, 2, 4 and 8, one for each of RK1, RK2, RK3 and TWW, so "5"
            // is RK1 + RK3.
            Dictionary<String, String> mapRueckmeldungen = new Dictionary<string, string> { { "1", "RK1" }, { "2", "RK2" }, { "3", "RK1 + RK2" }, { "4", "RK3" }, { "5", "RK1 + RK3" }, { "6", "RK2 + RK3" }, { "7", "RK1 + RK2 + RK3" }, { "8", "TWW" }, { "9", "RK1 + TWW" }, { "10", "RK2 + TWW" }, { "11", "RK1 + RK2 + TWW" }, { "12", "RK3 + TWW" }, { "13", "RK1 + RK3 + TWW" }, { "14", "RK2 + RK3 + TWW" }, { "15", "RK1 + RK2 + RK3 + TWW" } };

            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            string aktuellerWert = dataMgr.ExtractString();


            int iMask = 0;

            Reglerabbild regler = new Reglerabbild(1);
            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
            // RENVOTIX_220 fills iMask with the bits allowed for this configuration.
            RENVOTIX_220.RENVOTIXRangeVorrangRegelkreisBestimmen(ref regler, ref iMask);

            CComboEditDlg dlg = new CComboEditDlg();

            // Every nonzero code made only of mask bits is offered. With iMask 5, codes 1, 4 and 5
            // appear. iMask must stay within 0 to 15, or the lookup throws KeyNotFoundException,
            // and a mask of 0 gives an empty list.
            for (int i = 0; i <= iMask; i++)
            {
                if (((i & iMask) > 0 && (i & ~iMask) == 0))
                {
                    // Unlike the other dialogs, this map goes from label to code.
                    dlg.m_dataMap.Add(mapRueckmeldungen[i.ToString()], i.ToString());
                }
            }
            dlg.m_strChoice = String.Format("{0}", aktuellerWert);
            dlg.m_strText = String.Format("{0}", a_data[0].name);
            dlg.ShowDialog();
            Nullable<Boolean> bResult = dlg.DialogResult;
            if (bResult.GetValueOrDefault() == true && bResult.HasValue)
            {
                aktuellerWert = String.Format("{0}", dlg.m_strChoice);
            }

            // After one read the cursor is at item 1, so this writes the choice over item 0.
            dataMgr.MoveIterator(-1);
            dataMgr.AddString(aktuellerWert, 2, 0);
            return true;
        }


        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMgr = new CDataManager(a_data);

            // Anzeige bei falschem Wert
            TConvertInResult retVal = new TConvertInResult();
            // The icon comes from item 1 and is kept even when the lookup fails.
            retVal.iconIndex = a_data[1].iconIndex;
            try
            {
                dataMgr.InitIterator();
                String szValue_210 = dataMgr.ExtractString();
                String rt = dataMgr.ExtractString();

                String temporary = szValue_210 + ", " + rt;
                // Items 0 and 1 hold the value and another field, so GetCount minus 2 items form
                // the (label, code) pairs. Pairs are read while at least two items remain.
                int l = dataMgr.GetCount();
                temporary = temporary + l.ToString() + ", ";
                l -= 2;

                String szDefaultValue = String.Empty;
                String szNewValue = szDefaultValue;
                String dbgLine = szDefaultValue;
                String dbg = szDefaultValue;
                String szDescriptorValue = szDefaultValue;
                Boolean found = false;

                while (!(l < 2))
                {
                    szDescriptorValue = dataMgr.ExtractString();
                    dbgLine = dataMgr.ExtractString();

                    temporary = temporary + "(" + szDescriptorValue + ", " + dbgLine + "), ";
                    szNewValue = dbgLine;

                    if (string.Compare(szNewValue, szValue_210) == 0)
                    {
                        found = true;
                        break;
                    }
                    l -= 2;
                }
                // A matched code gives its label. An unmatched code shows "Rk1". An exception
                // leaves Value unset and shows a message.
                if (found)
                {
                    retVal.Value = szDescriptorValue;
                }
                else
                {
                    retVal.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return retVal;
        }


        public static String ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            String szValue_210 = dataMgr.ExtractString();
            // The loop ends only when count minus 1 reaches 0 in steps of 2, so the item count
            // must be odd: the value plus whole pairs.
            int l = dataMgr.GetCount();
            l--;
            String szDefaultValue = String.Empty;
            String szNewValue = szDefaultValue;
            String dbgLine = szDefaultValue;
            String dbg = szDefaultValue;
            String szDescriptorValue = szDefaultValue;
            Boolean found = false;

            while (l != 0)
            {
                szDescriptorValue = dataMgr.ExtractString();
                dbgLine = dataMgr.ExtractString();
                szNewValue = szDescriptorValue;

                // The label is compared with the first entry and replaced by the code in the
                // second; without a match the value passes through.
                if (String.Compare(szNewValue, szValue_210) == 0)
                {
                    found = true;
                    break;
                }

                l -= 2;
            }

            if (found)
            {
                szValue_210 = dbgLine;
            }

            return szValue_210;
        }


        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // Copies item 0 into item 1 as an int.
            int w = dataMgr.ExtractInt();
            dataMgr.AddString(w, 2, 0);
            return true;
        }
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iFehlerregisterAdresse = 0;
            int ifbInstanz = 0;
            int ixAuswahl = 0;
            int iAnlagenindex = 0;
            int iFBAnfang = 0;
            // The changed parameter is taken out of a_data and not put back, so the caller's list
            // is one item shorter afterwards.
            ITreeItem o = a_data[0];



            a_data.RemoveAt(0);
            IBaseParameter oBaseParameter = (IBaseParameter)o;

            while (a_data[ixAuswahl++].name != "STARTREGLERABBILD") ;

            // The search starts right after the STARTREGLERABBILD marker, because of the
            // post-increment above. It looks for another item with the same id and skips directory
            // tables. Items that are not base parameters throw on the cast, and that exception is
            // ignored.
            for (iAnlagenindex = ixAuswahl; iAnlagenindex < a_data.Count; iAnlagenindex++)
            {
                if (!((a_data[iAnlagenindex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))))
                {
                    try
                    {
                        if (oBaseParameter.id == ((IBaseParameter)a_data[iAnlagenindex]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Without a matching item, nothing is recalculated.
            if (iAnlagenindex == a_data.Count)
                return true;

            iFBAnfang = iAnlagenindex;


            // Bytepos der Anlagenvorgabe ermitteln
            do
            {
                // Walks back to the nearest directory table and counts FBPARAMETERANFANG markers
                // on the way. Two markers in between give instance 2. A directory table must lie
                // before the match, or the index goes below zero and throws.
                iAnlagenindex--;
                if (((a_data[iAnlagenindex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))))
                {
                    break;
                }

                if (a_data[iAnlagenindex].name == "FBPARAMETERANFANG")
                {
                    ifbInstanz++;
                }
            }
            while (true);

            // Nummer des Parameterblocks der FB holen
            iFehlerregisterAdresse = Convert.ToInt32(a_data[iAnlagenindex + 1].name);

            // Regleradbild erstellen
            Reglerabbild regler = new Reglerabbild(1);
            // The item that follows that directory table names the parameter block, and its name
            // must be numeric for Convert.ToInt32. The flag set to false afterwards tells the next
            // UpdateAfterUpload_200 pass to skip its own recalculation.
            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
            RENVOTIX_220.QCAFBAendern(ref regler, iFehlerregisterAdresse, ifbInstanz);
            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);

            // Verriegelungen sind bereits berechnet
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Regleradbild erstellen
            Reglerabbild regler = new Reglerabbild(1);
            // Unlike the other handlers, the image is cold-started before the items are applied,
            // so bytes the items do not cover hold cold-start values.
            RENVOTIX_220.RENVOTIXReglerKaltstart(ref regler);
            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXAnlageAendern(ref regler);
            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);

            // Verriegelungen sind bereits berechnet
            m_bVerriegelungenBerechnen = false;

            return true;
        }

        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iFehlerregisterAdresse = 0;
            int ifbInstanz = 0;
            int ixAnfang = 0;
            int iAnlagenindex = 0;
            int iFBAnfang = 0;
            int iPositionImFB = 0;
            ITreeItem o = a_data[0];
            // The changed parameter is moved to the end of the list, so the id search finds an
            // earlier item with the same id if there is one, and this one otherwise.
            a_data.RemoveAt(0);
            a_data.Add(o);
            IBaseParameter oBaseParameter = (IBaseParameter)o;

            while (a_data[ixAnfang++].name != "STARTREGLERABBILD") ;

            for (iAnlagenindex = ixAnfang; iAnlagenindex < a_data.Count; iAnlagenindex++)
            {
                if (!((a_data[iAnlagenindex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))))
                {
                    try
                    {
                        if (oBaseParameter.id == ((IBaseParameter)a_data[iAnlagenindex]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            iFBAnfang = iAnlagenindex;

            // Counts the items back to the block's FBPARAMETERANFANG marker. With the marker at 40
            // and the match at 43, the test reaches a_data[40] when iPositionImFB is 2.
            while (a_data[iAnlagenindex - iPositionImFB - 1].name != "FBPARAMETERANFANG")
                iPositionImFB++;

            // Bytepos der Anlagenvorgabe ermitteln
            iAnlagenindex = iAnlagenindex - iPositionImFB - 2;
            // The index was set to one before the marker (43 - 2 - 2 = 39 in the example), so the
            // backward count of instances leaves out this block's own marker.
            do
            {
                iAnlagenindex--;
                if (((a_data[iAnlagenindex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))))
                {
                    break;
                }

                if (a_data[iAnlagenindex].name == "FBPARAMETERANFANG")
                {
                    ifbInstanz++;
                }
            }
            while (true);

            // Nummer des Parameterblocks der FB holen
            iFehlerregisterAdresse = Convert.ToInt32(a_data[iAnlagenindex + 1].name);

            // Regleradbild erstellen
            Reglerabbild regler = new Reglerabbild(1);
            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
            // The changed value is copied into the image after generation, so it wins over the
            // value held by the list item.
            EinzelnenParameterWertInReglerabbildKopieren(o, regler, m_dbSPPTabelle);
            RENVOTIX_220.QCAFBParameterAendern(ref regler, iFehlerregisterAdresse, ifbInstanz, iPositionImFB);
            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);

            // Verriegelungen sind bereits berechnet
            m_bVerriegelungenBerechnen = false;
            return true;
        }
        

        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The first item is taken out of a_data. Its value is saved and set on it again before
            // it is copied into the image over the generated content.
            ITreeItem oBaseParameter = a_data[0];
            String aWert = a_data[0].Value;
            a_data.RemoveAt(0);
            Reglerabbild regler = new Reglerabbild(1);

            // Regleradbild erstellen
            ReglerAbbildGenerieren(a_data, regler, m_dbSPPTabelle);
            oBaseParameter.Value = aWert;
            EinzelnenParameterWertInReglerabbildKopieren(oBaseParameter, regler, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler);
            ReglerdatenImportieren(a_data, regler, m_dbSPPTabelle);

            // Verriegelungen sind bereits berechnet
            m_bVerriegelungenBerechnen = false;


            // Werte der betroffenen Parameter auf ihren Wertebereich begrenzen
            IEnumerable<ITreeItem> lZuPruefen = a_data.Where(el => (el is IBaseParameter)
                && (el.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0
                && (el.parameterFlags & TParameterFlags.FlagDisabled) == 0);

            // Only items with a limit flag and without FlagDisabled are clamped: with max 80 a
            // value of 95 becomes 80, and with min 10 a value of 3 becomes 10.
            foreach (ITreeItem elNeu in lZuPruefen)
            {
                if (elNeu.doubleValue > elNeu.maxValue)
                {
                    elNeu.doubleValue = elNeu.maxValue;
                }
                else if (elNeu.doubleValue < elNeu.minValue)
                {
                    elNeu.doubleValue = elNeu.minValue;
                }
            }

            return true;
        }

        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int iParameterId = ((IBaseParameter)a_data[0]).id;
            // The cache is created before it is filled. If filling throws, it stays empty but
            // non-null, and every later call returns "0".
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());
                }

                Reglerabbild regler = new Reglerabbild(1);
                RENVOTIX_220.RENVOTIXReglerKaltstart(ref regler);
                // The item values are read from a cold-start image, so the defaults are cold-start
                // values, not current settings.
                ParameterWerteAuslesen(a_data, regler, m_dbSPPTabelle);

                // erste ITreeItem in der Liste ist der Anfrageparameter
                for (int i = 1; i < a_data.Count; ++i)
                {
                    // Only items from the first call land in the cache. An id first asked for
                    // later, and not present then, always gets "0".
                    if (a_data[i] is IBaseParameter)
                    {
                        int iId = ((IBaseParameter)a_data[i]).id;
                        String sValue = a_data[i].Value;

                        // Ist der Parameter in der Ausnahmeliste der Default-Werten?
                        if (m_dFixDefaults.ContainsKey(iId))
                        {
                            // A fixed default replaces the cold-start value for these ids.
                            sValue = m_dFixDefaults[iId];
                        }

                        if (null != sValue)
                        {
                            // The first value seen for an id wins. Later duplicates and null
                            // values are not stored.
                            if (!m_dDefaults.ContainsKey(iId))
                            {
                                m_dDefaults.Add(iId, sValue);
                            }
                        }
                    }
                }
            }

            if (m_dDefaults.ContainsKey(iParameterId))
            {
                String strTemp = m_dDefaults[iParameterId];
                // An empty cached value is reported as "0", the same as an unknown id.
                if (strTemp == "")
                {
                    return "0";
                }
                return strTemp;
            }

            return "0";
        }

        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            Boolean onLine = remoteControl.isOnlineMode;

            if (onLine)
            {
                // Parameter nur vorab lesen, wenn die letzte Auslesung länger als 60 Sekunden zurückliegt
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    // Runs only online and at most once per 60 seconds. The adapter is disposed
                    // after the read.
                    IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication communication = adapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> lSollIstwerte = new List<CReadWriteParameter>();
                    List<ITreeItem> lDoppelteEintraege = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dParameterNachCommId = new Dictionary<string, ITreeItem>();

                    // Gathers up to three distinct communication ids. An item whose id was already
                    // seen goes to the duplicate list instead. Items after the third id is reached
                    // are not examined.
                    foreach (ITreeItem item in a_data)
                    {
                        if ((item is IBaseParameter) && (item.communicationItem != null))
                        {
                            ITreeItem vorhanden;
                            if (!dParameterNachCommId.TryGetValue(item.communicationItem, out vorhanden))
                            {
                                dParameterNachCommId.Add(item.communicationItem, item);
                            }
                            else
                            {
                                lDoppelteEintraege.Add(item);
                                continue;
                            }

                            CReadWriteParameter oReadWriteParam = new CReadWriteParameter();
                            oReadWriteParam.id = item.communicationItem;
                            // "0" is sent as a placeholder; the read replaces data with the device
                            // value.
                            oReadWriteParam.data = "0";
                            try
                            {
                                lSollIstwerte.Add(oReadWriteParam);
                            }
                            catch (Exception)
                            {
                            }
                            if (lSollIstwerte.Count > 2)
                            {
                                break;
                            }
                        }
                    }

                    try
                    {
                        bool bGelesen = false;
                        byte bPercentDone;
                        RWParameterErrorEnum error;

                        // The loop ends only when the adapter reports 100 percent, polling every
                        // 100 ms. The error result is not checked. bGelesen turns true on the
                        // first poll, so it is true whenever the loop finishes.
                        communication.readGroupAsync("PreReadOnlineGroup", lSollIstwerte);
                        bPercentDone = 0;
                        error = RWParameterErrorEnum.OK;
                        while (bPercentDone < 100)
                        {
                            communication.getAsyncGroupState("PreReadOnlineGroup", out error, out bPercentDone);
                            Thread.Sleep(100);
                            bGelesen = true;
                        }

                        if (bGelesen)
                        {
                            communication.clearGroup("PreReadOnlineGroup");

                            foreach (CReadWriteParameter element in lSollIstwerte)
                            {
                                ITreeItem dummy;
                                if (dParameterNachCommId.TryGetValue(element.id, out dummy))
                                {
                                    // The first item with each id takes the device value, and
                                    // every duplicate of it takes the same value and is processed
                                    // again.
                                    dummy.Value = element.data;
                                    foreach (ITreeItem doppelt in lDoppelteEintraege.Where(eintrag => eintrag.communicationItem == dummy.communicationItem))
                                    {
                                        doppelt.Value = dummy.Value;
                                        ((IBaseParameter)doppelt).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // kommt bei CPUs vor, die den entsprechenden Parameter noch nicht kennen
                    }
                    ((IDisposable)adapter).Dispose();
                    // The timestamp is set even when the read threw, so a failing device is also
                    // not asked again for 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            // Pruefung, ob sich im Datenabbild im Online-Modus etwas geändert hat
            // Wenn ja, dann wird das gelesene Datenabbild konvertiert
            // und die Parameter neu berechnet.
            Reglerabbild regler_klein = new Reglerabbild(1);

            // The module image is read again whether or not the device read above took place.
            SpeicherabbildRegler speicherabbild = DatenabbildVonDateiAuslesen ();
            regler_klein.aDatentraegerabbild = speicherabbild.anSpeicherabbild;

            if (speicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                Reglerabbild convertedRegler = new Reglerabbild(1);
                convertedRegler.aDatentraegerabbild = regler_klein.aDatentraegerabbild;
                RENVOTIX_220.RENVOTIXVersionskonvertierung(ref convertedRegler);

                if (!AbbilderVergleichen(regler_klein.aDatentraegerabbild, convertedRegler.aDatentraegerabbild))
                {
                    // The decision is made once per process and reused by all later calls.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        String versionText = a_data[0].database.currentParameterTable.parameters[2].defaultValue;
                         versionText = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(versionText) / 100.0);
                        String strKtVersion = versionText;

                        String strCaption = "", strMessage = "", strOkButton = "", strCancelButton = "";
                        CWPFLanguageResourceManager strings = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                        strCaption = strings.getString("strVersionConversionCompatible");
                        strMessage = strings.getString("strVersionConversionCompatibleDesc");
                        strOkButton = strings.getString("strVersionConvertButton");
                        strCancelButton = strings.getString("strCancelButton");

                        String trTmp = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(regler_klein.aDatentraegerabbild, 1578) / 100.0);
                        String strLastTrovisVersion = trTmp;
                        // wenn die Versionen in derselben Dekade liegen, muss nicht nachgefragt werden
                        if (!CMain.SameDecade(BitConverter.ToUInt16(regler_klein.aDatentraegerabbild, 1578), Int32.Parse(a_data[0].database.currentParameterTable.parameters[2].defaultValue)))
                        {
                            // Different decades ask the user, and only the first button enables
                            // conversion. Within one decade the conversion is applied whenever the
                            // stored and module versions differ.
                            if (CMessageBox.Show(strCaption, strMessage.Replace("$DEVICEVERSION$", strLastTrovisVersion).Replace("$MODULVERSION$", strKtVersion), a_applicationInfo.applicationTitle, new String[] { strOkButton, strCancelButton }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                            {
                                m_bConversionOnline = false;
                            }
                            else
                            {
                                m_bConversionOnline = true;
                            }
                        }
                        else
                        {
                            // gleiche Dekade: konvertieren, wenn sich die Versionen unterscheiden
                            m_bConversionOnline = BitConverter.ToUInt16(regler_klein.aDatentraegerabbild, 1578) != Int32.Parse(a_data[0].database.currentParameterTable.parameters[2].defaultValue);
                        }                        
                        m_bConversionOnlineEntscheidung = true;
                    }

                    if (m_bConversionOnline)
                    {
                        // The converted image is imported right away. The final block below then
                        // rebuilds it from the items.
                        regler_klein.aDatentraegerabbild = convertedRegler.aDatentraegerabbild;
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler_klein);
                        ReglerdatenImportieren(a_data, regler_klein, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // Fehler beim Auslesen des Speichermoduls

                regler_klein = new Reglerabbild(1);
                // The image could not be read: an empty image is used and online conversion is
                // switched off. The one-time decision flag keeps its value.
                CWPFLanguageResourceManager strings = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                String strCaption = "", strCancelButton = strings.getString("strVersionConvertButton");

                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strCaption);

                CMessageBox.Show(strCaption, strCancelButton, MessageBoxButtons.OK);

                m_bConversionOnline = false;
            }

            // eigentliches Einlesen der Parameter
            ReglerAbbildGenerieren(a_data, regler_klein, m_dbSPPTabelle);
            // Always runs. The image is rebuilt from the items, interlocks are added, the items
            // are updated again, and range-error defaults are reset.
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref regler_klein);
            ReglerdatenImportieren(a_data, regler_klein, m_dbSPPTabelle);
            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }

        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            Boolean onLine = remoteControl.isOnlineMode;

            if (onLine)
            {
                // Only online; offline the item is left alone.
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0) // Parameter wurde nicht gelesen
                {
                    // Defaultwert setzen
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return true;
        }

        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ids above 2360 are handled as coils and never get the 40000 offset below.
            Boolean bCoil = ((a_data[0] as IBaseParameter).id > 2360);

            CDataManager dataMgr = new CDataManager(a_data);

            CLogParamDlg dlg = new CLogParamDlg();
            dlg.m_bCoil = bCoil;

            dataMgr.InitIterator();
            String szInitialValue = dataMgr.ExtractString();
            String szSkipValue = dataMgr.ExtractString();
            // Items 2 and 3 only move the cursor. The online mode comes from the remote control,
            // and online the method returns before the dialog.
            Boolean bOnline = dataMgr.ExtractInt() != 0 ? true : false;

            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnline = remoteControl.isOnlineMode;

            Int32 nUseless = dataMgr.ExtractInt();
            String strName = dataMgr.ExtractString();

            if (bOnline)
                return true;

            // The five leading items are not pairs. The rest must be an even count, or l never
            // reaches 0.
            Int32 l = dataMgr.GetCount();
            l -= 5;
            String szNewValue, szText1;
            Boolean bOK = false;

            while (l != 0)
            {
                szNewValue = dataMgr.ExtractString();
                szText1 = dataMgr.ExtractString();
                try
                {
                    // A repeated value replaces its earlier text, so the last text for a value
                    // wins.
                    if (dlg.m_dataMap.ContainsKey(szNewValue))
                        dlg.m_dataMap.Remove(szNewValue);
                    dlg.m_dataMap.Add(szNewValue, szText1);
                    if (0 == String.Compare(szText1, szInitialValue))
                    {
                        bOK = true;
                    }
                }
                catch (ArgumentException)
                { }

                l -= 2;
            }

            if (!bOK)
            {
                Int32 temp = Convert.ToInt32(szInitialValue);
                // A numeric value between 1 and 9999 that is not in the list gets 40000 added for
                // non-coils: "17" becomes "40017". A non-numeric value throws FormatException
                // here.
                if (temp > 0 && temp < 10000 && !bCoil)
                {
                    temp = temp + 40000;
                    szInitialValue = String.Format("{0}", temp);
                }
            }

            dlg.m_strChoice = String.Format("{0}", szInitialValue);
            dlg.m_strText = String.Format("{0}", strName);
            dlg.ShowDialog();
            Nullable<Boolean> bResult = dlg.DialogResult;
            if (bResult.GetValueOrDefault() == true && bResult.HasValue)
            {
                szInitialValue = String.Format("{0}", dlg.m_strChoice);
            }


            dataMgr.InitIterator();
            // Item 0 takes the chosen or adjusted value.
            dataMgr.AddString(szInitialValue, 2, 0);

            return true;
        }


        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // The coil test uses item 1 here, while EditLogValue_200 uses item 0.
            Boolean bCoil = ((a_data[1] as IBaseParameter).id > 2360);

            CDataManager dataMgr = new CDataManager(a_data);
            TConvertInResult retVal = new TConvertInResult();
            retVal.iconIndex = a_data[1].iconIndex;
            try
            {
                dataMgr.InitIterator();
                String szValue_210 = dataMgr.ExtractString();
                ITreeItem t = dataMgr.GetItem();

                String szMsg = szValue_210 + ", ";

                int l = dataMgr.GetCount();
                szMsg = szMsg + l.ToString() + ", ";
                // Two leading items, then (value, text) pairs while at least two items remain.
                l -= 2;

                String szDefaultValue = String.Empty;
                String szNewValue = szDefaultValue;
                String szText = szDefaultValue;
                String szDbgLine = szDefaultValue;
                String szDbg = szDefaultValue;
                Boolean Found_OK = false;
                while (!(l < 2))
                {
                    szNewValue = dataMgr.ExtractString();
                    szText = dataMgr.ExtractString();
                    szMsg = szMsg + "(" + szNewValue + ", " + szText + "), ";

                    szDbgLine = szText;
                    if (string.Compare(szDbgLine, szValue_210) == 0)
                    {
                        Found_OK = true;
                        break;
                    }

                    l -= 2;
                }

                // A match gives the pair's value. Otherwise the number gets the same 40000 offset
                // as in EditLogValue_200. An exception leaves Value unset and shows a message.
                if (Found_OK)
                {
                    retVal.Value = szNewValue;
                }
                else
                {
                    Int32 temp = Convert.ToInt32(szValue_210);
                    if (temp > 0 && temp < 10000 && !bCoil)
                    {
                        temp = temp + 40000;
                        retVal.Value = String.Format("{0}", temp);
                    }
                    else
                    {
                        retVal.Value = String.Format("{0}", temp);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }

            return retVal;
        }


        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            String szValue_210 = dataMgr.ExtractString();
            // As in ConvertVorrangToRaw, the item count must be odd for the loop to end. The first
            // pair entry is compared and the second returned.
            int l = dataMgr.GetCount();
            l--;
            String szDefaultValue = String.Empty;
            String szNewValue = szDefaultValue;
            String szText = szDefaultValue;
            String szDbgLine = szDefaultValue;
            String szDbg = szDefaultValue;
            Boolean Found_OK = false;
            while (l != 0)
            {
                szText = dataMgr.ExtractString();
                szNewValue = dataMgr.ExtractString();

                szDbgLine = szText;
                if (string.Compare(szDbgLine, szValue_210) == 0)
                {
                    Found_OK = true;
                    break;
                }

                l -= 2;
            }

            if (Found_OK)
            {
                szValue_210 = szNewValue;
            }

            return szValue_210;
        }


        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMgr = new CDataManager(a_data);

            Int32 i;
            UInt16 w;
            UInt16[] AutoSortList = new UInt16[10];

            dataMgr.InitIterator();
            // Ten values cut to 16 bits are sorted ascending and written back to items 0 to 9.
            for (i = 0; i < AutoSortList.Length; i++)
            {
                AutoSortList[i] = (UInt16)dataMgr.ExtractInt();
            }

            Array.Sort(AutoSortList);
            dataMgr.MoveIterator(-10);

            String str = String.Empty;
            String hex;
            for (i = 0; i < AutoSortList.Length; i++)
            {
                w = AutoSortList[i];
                // Swaps the two bytes: 0x0102 becomes 0x0201 and adds "0201". The ten values give
                // a 40-digit string in item 10.
                w = (UInt16)(((w & 0x00FF) << 8) | ((w & 0xFF00) >> 8));
                dataMgr.AddString((int)AutoSortList[i], 2, 0);
                hex = String.Format("{0:X4}", w);
                str += hex;
            }
            dataMgr.AddString(str, 2, 0);
            return true;
        }


        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Int32 nCount;
            Byte[] Ber = new Byte[20];
            char[] ch = new char[3];

            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            // Reverses PostEditLogValue_200: the hex string is read as bytes, and each pair forms
            // a value low byte first, so "0201" gives 0x0102 again.
            String szNewValue2_200 = dataMgr.ExtractString();

            Int32 iLen = Ber.Length;
            Utility.FillArray1<Byte>(Ber, 0xff);

            // At most 40 digits fit into the 20-byte buffer; a longer string throws.
            Int32 len = szNewValue2_200.Length / 2; // Size of Byte or Short
            for (nCount = 0; nCount < len; nCount++)
            {
                String hex = szNewValue2_200.Substring(nCount * 2, 2);
                Ber[nCount] = Convert.ToByte(hex, 16);
            }
            // Whole values only, written to items 1 and following. Item 0 then gets the string
            // again.
            for (nCount = 0; nCount < len / 2; nCount++)
            {
                dataMgr.AddString((int)Convert.ToUInt16(Ber[nCount * 2 + 0] | (Ber[nCount * 2 + 1] << 8)), 2, 0);
            }
            dataMgr.InitIterator();
            dataMgr.AddString(szNewValue2_200, 0, 1);

            return true;
        }


        // Prueft und aendert ggfs ID (fuer hier TV4)
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String szNewData5579, szMsg;
            szNewData5579 = szMsg = string.Empty;
            Int32 szCurID, FetchedID;

            CDataManager dataMgr = new CDataManager(a_data);
            dataMgr.InitIterator();
            szCurID = dataMgr.ExtractInt();

            String sModuleID = dataMgr.ExtractString();

            {
                // Ids below 200 have their hex digits read as decimal and 5500 added: 0x73 (115)
                // gives "73", so 5573. A hex form with letters, such as "7A", throws
                // FormatException.
                if (szCurID < 200)
                {
                    String hexString = szCurID.ToString ("X");
                    szCurID = Int32.Parse(hexString) + 5500;
                }

                IOperatingMode oM = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                TTV4Action action = oM.getAction();

                Boolean bEvent = (action & TTV4Action.ImportExport) != 0;
                IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                Boolean onLine = remoteControl.isOnlineMode;

                Int32 szTableNrActConfig = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
                // The active protocol decides the expected id: 5579 when its name is
                // "Speichermodul", otherwise 5578.
                Boolean bLinePortIsActive = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[szTableNrActConfig].protocolName != "Speichermodul";

                if (bLinePortIsActive)
                    FetchedID = 5578;
                else FetchedID = 5579;

                if (FetchedID == szCurID)
                    return true;
                // Only an offline import or export over the line port may continue after a
                // mismatch, and only when the user picks the first button.
                if ((bEvent && bLinePortIsActive) && !onLine)
                {
                    try
                    {
                        CWPFLanguageResourceManager strings = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                        strings.setLanguage(a_applicationInfo.language);

                        int dlgResult;
                        // The resource texts hold literal backslash-r-backslash-n sequences, which
                        // are replaced here by real line breaks.
                        if (CMessageBox.Show(strings.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), strings.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"), a_applicationInfo.applicationTitle, new String[] { strings.getString("strContinueButton"), strings.getString("strCancelButton") }, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.Button1)
                            dlgResult = 0;
                        else dlgResult = 1;

                        Boolean rb = dlgResult == 0;
                        if (rb)
                        {
                            return true;
                        }

                        return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    // The message is filled with the module id, the current id and the fixed
                    // number 5578. The answer is not read, and false is always returned.
                    Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref szMsg);
                    szMsg = string.Format(szMsg, sModuleID, szCurID, 5578);
                    StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(szMsg, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2);
                    return false;
                }
            }
        }


        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Int32 szData;
            CDataManager dataMgr = new CDataManager(a_data);

            dataMgr.InitIterator();
            szData = dataMgr.ExtractInt();
            String Ho = dataMgr.ExtractString();

            // For this one SPP id, the text after the first ".." replaces item 0: "..45" and
            // "12..45" both become "45". Text without ".." leaves the item unchanged.
            if (szData == 0xD8)         //SPP-ID for CIVLock2
            {
                Int32 Pos = Ho.IndexOf("..");        //delete the leading points
                if (Pos != -1)
                {
                    String szTemp = Ho.Substring(Pos + 2);
                    dataMgr.InitIterator();
                    dataMgr.AddString(szTemp, 0, 16389);
                }
            }
            return true;
        }
        /// <summary>
        /// Only AllesOK is told apart by the callers in this class; both error states lead to the
        /// same fallback.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        /// <summary>
        /// Taken from the first byte of the image file: 0, 1 or 2. Any other byte leaves
        /// Direktverbindung in place.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung  // Im Direktverbindungsmodus wird kein Datenabbild geschrieben
        }

        /// <summary>
        /// Returned by value. anSpeicherabbild holds a 4096-byte array exactly when enStatus is
        /// AllesOK, and is null otherwise.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public Byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// Reads the controller memory image that the communication layer left in Abbild.bin. A
        /// file older than 70 seconds counts as stale and yields ZeitstempelFehlerhaft. A missing
        /// file yields SonstigerFehler with a null image and type Direktverbindung.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // A fixed file under the local application data folder, shared with the communication
            // layer that writes it.
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
                                  
            SpeicherabbildRegler rueckgabe;
            rueckgabe.nAbbildTyp = TypDatenabbild.Direktverbindung;
            rueckgabe.enStatus = StatusAbbildAuslesen.AllesOK;
            Byte[] anSpeicherabbild = null;
            rueckgabe.anSpeicherabbild = anSpeicherabbild;

            if (File.Exists(strPath))
            {
                FileInfo fi = new FileInfo(strPath);

                // Age is measured from the local last-write time. A timestamp in the future gives
                // a negative age and also passes.
                if (((DateTime.Now) - (fi.LastWriteTime)).TotalSeconds < 70)
                {
                    anSpeicherabbild = new Byte[4096 + 1];
                    FileStream fs = new FileStream(strPath, FileMode.Open);
                    try
                    {
                        try
                        {
                            BinaryFormatter bf = new BinaryFormatter();
                            bf.Binder = new EingeschraenkterBinder();
                            // The payload must be a byte array; other allowed types pass the
                            // binder but fail this cast with InvalidCastException, which is not
                            // caught here.
                            anSpeicherabbild = (Byte[])bf.Deserialize(fs);
                            
                            // Byte 0 is the type tag and is not part of the image.
                            switch (anSpeicherabbild[0])
                            {
                                case 0:
                                    rueckgabe.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                    break;
                                case 1:
                                    rueckgabe.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                    break;
                                case 2:
                                    rueckgabe.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                    break;
                            }
                            
                            rueckgabe.anSpeicherabbild = new Byte[4096];
                            // Bytes from offset 1 on are copied, so a 4097-byte payload fills the
                            // image exactly. A shorter payload leaves zeros at the end. A longer
                            // one makes BlockCopy throw ArgumentException, which reaches the
                            // caller after the stream is closed.
                            Buffer.BlockCopy(anSpeicherabbild, 1, rueckgabe.anSpeicherabbild, 0, anSpeicherabbild.Length - 1);
                        }
                        catch (SerializationException)
                        {
                            // A rejected type or a broken stream becomes SonstigerFehler, and the
                            // image stays null.
                            rueckgabe.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                        }
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    rueckgabe.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                rueckgabe.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return rueckgabe;
        }

        public static Boolean KonvertierungenSichern()
        {
            bool bRueckgabe = true;
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";

            if (!Directory.Exists(strPath))
                Directory.CreateDirectory(strPath);

            strPath = Path.Combine(strPath, "Konvertierungen.bin");
            // FileMode.Create replaces any earlier file. Only SerializationException is turned
            // into false; other I/O errors reach the caller.
            FileStream fs = new FileStream(strPath, FileMode.Create);
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                
                bf.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException)
            {
                bRueckgabe = false;
            }
            finally
            {
                fs.Close();
            }
            return bRueckgabe;
        }


        public static Boolean KonvertierungenLaden()
        {
            bool bRueckgabe = true;
            // A missing file yields an empty map and true. A rejected file yields null and false.
            m_dKonvertierungen = new Dictionary<Int32, Byte>();

            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";

            if (File.Exists(strPath))
            {
                FileStream fs = new FileStream(strPath, FileMode.Open);
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new EingeschraenkterBinder();
                    m_dKonvertierungen = (Dictionary<int, byte>)bf.Deserialize(fs);
                }
                catch (SerializationException)
                {
                    m_dKonvertierungen = null;
                    bRueckgabe = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return bRueckgabe;
        }

        /// <summary>
        /// Builds the conversion map from scratch. A difference counts only outside offsets 512 to
        /// 749 and at offsets other than the excluded ones listed in the switch. Old 3 against
        /// converted 5 at offset 1000 records {1000: 5} and returns false.
        /// </summary>
        public static Boolean AbbilderVergleichen(Byte[] AltesAbbild, Byte[] KonvertiertesAbbild)
        {
            Boolean bRueckgabe = true;
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<Int32, Byte>();
            else
                m_dKonvertierungen.Clear();

            // The loop runs over the old image's length, so the converted array must be at least
            // as long.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (((i < 512) || (i > 749)))
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        switch (i)
                        {
                            case 608:
                            case 1578:
                            case 355:
                            case 356:
                            case 357:
                            case 358:
                                break;
                            default:
                                bRueckgabe = false;
                                m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                                break;
                        }
                    }
                }
            }
            // The map is written to disk on every comparison, including an empty map.
            KonvertierungenSichern();
            return bRueckgabe;
        }

        /// Diese Funktion muss aufgerufen werden, nachdem im Online-Modus das Schreiben der Parameter beendet wurde!!!!
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // The map must be non-null, so AbbilderVergleichen or KonvertierungenLaden must have
            // run since the last TV4_ACTION_NEW.
            Reglerabbild regler = new Reglerabbild(1);
            ReglerAbbildGenerieren(lDirectoryListe, regler, m_dbSPPTabelle);

            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                var d = m_dKonvertierungen.ElementAt(i);
                // Each recorded byte overwrites the image built from the current items. The items
                // are then read back from the patched image.
                regler.aDatentraegerabbild[d.Key] = d.Value;
            }
            ParameterWerteAuslesen(lDirectoryListe, regler, m_dbSPPTabelle);
        }
    }
}
