/*
 * Provides static hooks that a host application calls on lists of tree items: post-read,
 * post-edit, edit-dialog, value-conversion and pre-download actions. Each hook wraps the list in a
 * CDataManager and reads and writes items in list order through its iterator. Hooks that change
 * structure fill a controller image from the items with ReglerAbbildGenerieren, run a RENVOTIX_260
 * routine on it and import the result with ReglerdatenImportieren, keyed by the SPP table loaded
 * lazily from XML. Static fields carry state between hooks: a flag that lets one hook skip the
 * next recomputation, the analog-input list, and recorded conversion bytes kept in a local file.
 */
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xx;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using System.Windows;
using System.Xml.XPath;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TrovisView4Logic;
using System.Globalization;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.SdcMemoryModuleKT;
using System.Threading;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using System.Runtime.Serialization;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis5576_TV4
{
    /// <summary>
    /// All members are static, so the tables, flags and caches below persist across calls and are
    /// shared by all callers in the process.
    /// </summary>
    public static class CConfiguration_260
    {
        /// <summary>
        /// SPPDictionaryErzeugen joins this name to the parent of the module directory, so the file
        /// must sit one level above that directory.
        /// </summary>
        public static string m_strDataBase = "KTSPP5576.xml";
        /// <summary>
        /// Names the same table that both dictionary builders select under /_KTSPP5576.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5576_260";

        /// <summary>
        /// Rebuilds m_dbSPPTabelle, keyed by the numeric SPP_ID, and m_dbEEAdrSPPIds, which lists
        /// the SPP ids sharing one Position, from the SSP_SPP_5576_260 elements of the XML file.
        /// Child elements with other names are ignored, and absent ones leave the entry's field at
        /// its initial value. A non-numeric Position or SPP_ID, or a duplicate SPP_ID, throws and
        /// leaves the two dictionaries partly filled.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // For a module directory D the file opened is D/../KTSPP5576.xml, that is,
            // KTSPP5576.xml in D's parent folder.
            string sPath2 = sPath + "/../";

            XPathDocument doc = new XPathDocument(sPath2 + m_strDataBase);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator NodeIt = nav.Select("/_KTSPP5576/SSP_SPP_5576_260");
            // New dictionaries replace the old ones before parsing, so a second call discards
            // earlier contents rather than merging into them.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (NodeIt.MoveNext())
            {
                DB_ENTRY dbEntry = new DB_ENTRY();
                XPathNodeIterator chilren = NodeIt.Current.SelectChildren(XPathNodeType.Element);
                while (chilren.MoveNext())
                {
                    // String.Compare with two arguments is case-sensitive, so element names must
                    // match exactly; "position" would be skipped.
                    if (String.Compare(chilren.Current.Name, "Position") == 0)
                    {
                        dbEntry.nPos = Convert.ToInt32(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Typ_SPP") == 0)
                    {
                        dbEntry.strType = chilren.Current.Value;
                    }
                    else if (String.Compare(chilren.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws FormatException for other text such as "1".
                        dbEntry.bOnlineRead = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Offline-Read") == 0)
                    {
                        dbEntry.bOfflineRead = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Online-Write") == 0)
                    {
                        dbEntry.bOnlineWrite = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Offline-Write") == 0)
                    {
                        dbEntry.bOfflineWrite = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Online-Reset") == 0)
                    {
                        dbEntry.bOnlineReset = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "SPP_ID") == 0)
                    {
                        dbEntry.strSPP_ID = chilren.Current.Value;
                    }
                    else if (String.Compare(chilren.Current.Name, "ID") == 0)
                    {
                        dbEntry.strID = chilren.Current.Value;
                    }
                }
                // Typ_SPP may carry a subtype after the first colon: "A:B:C" gives strType "A" and
                // strSubType "B:C"; without a colon the subtype is the empty string.
                int iPos = dbEntry.strType.IndexOf(':');
                if (iPos == -1)
                {
                    dbEntry.strSubType = "";
                }
                else
                {
                    dbEntry.strSubType = dbEntry.strType.Substring(iPos + 1);
                    dbEntry.strType = dbEntry.strType.Substring(0, iPos);
                }
                // Dictionary.Add throws ArgumentException when the same SPP_ID appears twice in
                // the file.
                m_dbSPPTabelle.Add(Convert.ToInt32(dbEntry.strSPP_ID), dbEntry);
                // Groups ids by Position in document order: entries with Position 40 and SPP_IDs 7
                // and 9 give m_dbEEAdrSPPIds[40] = [7, 9].
                if (m_dbEEAdrSPPIds.ContainsKey(dbEntry.nPos))
                {
                    m_dbEEAdrSPPIds[dbEntry.nPos].Add(Int32.Parse(dbEntry.strSPP_ID));
                }
                else
                {
                    List<int> newList = new List<int>();
                    newList.Add(Int32.Parse(dbEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(dbEntry.nPos, newList);
                }
            }

        }
        /// <summary>
        /// Parses an older SPP table from the full file path given, with the same element rules and
        /// type/subtype split as SPPDictionaryErzeugen, but keys entries by the SPP_ID text, builds
        /// no position index and returns the table instead of storing it. UpdateAfterUpload_200
        /// uses it for loaded files handled as the older format.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator NodeIt = nav.Select("/_KTSPP5576/SSP_SPP_5576_260");
            Dictionary<string, DB_ENTRY> SPPTabelle = new Dictionary<string, DB_ENTRY>();
            while (NodeIt.MoveNext())
            {
                DB_ENTRY dbEntry = new DB_ENTRY();
                XPathNodeIterator chilren = NodeIt.Current.SelectChildren(XPathNodeType.Element);
                while (chilren.MoveNext())
                {
                    if (String.Compare(chilren.Current.Name, "Position") == 0)
                    {
                        dbEntry.nPos = Convert.ToInt32(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Typ_SPP") == 0)
                    {
                        dbEntry.strType = chilren.Current.Value;
                    }
                    else if (String.Compare(chilren.Current.Name, "Online-Read") == 0)
                    {
                        dbEntry.bOnlineRead = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Offline-Read") == 0)
                    {
                        dbEntry.bOfflineRead = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Online-Write") == 0)
                    {
                        dbEntry.bOnlineWrite = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Offline-Write") == 0)
                    {
                        dbEntry.bOfflineWrite = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "Online-Reset") == 0)
                    {
                        dbEntry.bOnlineReset = Convert.ToBoolean(chilren.Current.Value);
                    }
                    else if (String.Compare(chilren.Current.Name, "SPP_ID") == 0)
                    {
                        dbEntry.strSPP_ID = chilren.Current.Value;
                    }
                    else if (String.Compare(chilren.Current.Name, "ID") == 0)
                    {
                        dbEntry.strID = chilren.Current.Value;
                    }
                }
                int iPos = dbEntry.strType.IndexOf(':');
                if (iPos == -1)
                {
                    dbEntry.strSubType = "";
                }
                else
                {
                    dbEntry.strSubType = dbEntry.strType.Substring(iPos + 1);
                    dbEntry.strType = dbEntry.strType.Substring(0, iPos);
                }
                // Keys are the raw strings, so "07" and "7" are distinct entries; an exact
                // duplicate still throws.
                SPPTabelle.Add(dbEntry.strSPP_ID, dbEntry);
            }
            return SPPTabelle;
        }
        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// Time of the last online read in PreReadDirectoryOnline; MinValue lets the first call
        /// pass the 60-second gate.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// When a hook has just computed and imported the image it sets this false; the next pass
        /// through UpdateAfterUpload_200 then skips its own recomputation once and sets it back to
        /// true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set once PreReadDirectoryOnline has decided about a version conversion; while it is set,
        /// later calls reuse m_bConversionOnline without asking the user again.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Outcome of that decision: true applies the converted image in PreReadDirectoryOnline. A
        /// failed image read also sets it false.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP table keyed by numeric SPP_ID; null until SPPDictionaryErzeugen runs. Most
        /// RENVOTIXAnbindung calls here receive it; AltesReglerAbbildGenerieren gets the older
        /// table instead.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Position to the list of SPP ids stored at that position, built alongside m_dbSPPTabelle.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Byte offset to converted byte value for each offset where a version conversion changed
        /// the image. AbbilderVergleichen refills and saves it, KonvertierungenLaden restores it,
        /// KonvertierungenDurchfuehrenOnlineModus writes it into an image, and a new document sets
        /// it to null.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id, built on the first GetDefaultValue call and
        /// kept afterwards.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// When GetDefaultValue builds its cache, these values replace whatever the cold-start
        /// image gave for the same ids.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
        {
          { 10018, "10"},
          { 10020, "50"},
          { 10021, "10"},
          { 10023, "50"},
          { 10024, "10"},
          { 10026, "50"}
        };
        /// <summary>
        /// Recomputes plant-dependent data after the plant number was edited: reads the common
        /// block into a CObject5579_210, applies the preset routine for a changed plant number,
        /// derives the function settings and writes the blocks back in list order. Every Extract
        /// and Update call advances the same CDataManager iterator, so the order of these calls
        /// mirrors the item layout and must not change. An exception ends the remaining writes; the
        /// result is true in every case.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                string strLoggerMsg = String.Format("{0:d}", CGlobals.g_iUserLevel);

                // Passed by ref to each object_5579 step so that each continues from where the
                // previous one stopped.
                CDataManager dataLink = new CDataManager(a_data);

                CObject5579_210 object_5579 = new CObject5579_210();
                // The user level comes from the database here; the value read from the list
                // further down replaces it before UpdateTreeItems.
                object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                object_5579.ExtractCommonData(ref dataLink);
                // Presets run only when the internal plant number differs from the previous one;
                // an unchanged number leaves the values from ExtractCommonData in place.
                if (object_5579.conf.anlagen_nummer_intern != object_5579.conf.anlagen_nummer_vorherige)
                {
                    // Plant numbers without a case keep the presets from ExtractCommonData.
                    switch (object_5579.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            object_5579.anlagen_vorgabe_10();
                            break;
                        case 11:
                            object_5579.anlagen_vorgabe_11();
                            break;
                        case 12:
                            object_5579.anlagen_vorgabe_12();
                            break;
                        case 13:
                            object_5579.anlagen_vorgabe_13();
                            break;
                        case 15:
                            object_5579.anlagen_vorgabe_15();
                            break;
                        case 16:
                            object_5579.anlagen_vorgabe_16();
                            break;
                        case 19:
                            object_5579.anlagen_vorgabe_19();
                            break;
                        case 20:
                            object_5579.anlagen_vorgabe_20();
                            break;
                        case 21:
                            object_5579.anlagen_vorgabe_21();
                            break;
                        case 22:
                            object_5579.anlagen_vorgabe_22();
                            break;
                        case 23:
                            object_5579.anlagen_vorgabe_23();
                            break;
                        case 30:
                            object_5579.anlagen_vorgabe_30();
                            break;
                        case 31:
                            object_5579.anlagen_vorgabe_31();
                            break;
                        case 32:
                            object_5579.anlagen_vorgabe_32();
                            break;
                        case 33:
                            object_5579.anlagen_vorgabe_33();
                            break;
                        case 35:
                            object_5579.anlagen_vorgabe_35();
                            break;
                        case 40:
                            object_5579.anlagen_vorgabe_40();
                            break;
                        case 41:
                            object_5579.anlagen_vorgabe_41();
                            break;
                        case 45:
                            object_5579.anlagen_vorgabe_45();
                            break;
                        case 100:
                            object_5579.anlagen_vorgabe_100();
                            break;
                        case 101:
                            object_5579.anlagen_vorgabe_101();
                            break;
                        case 110:
                            object_5579.anlagen_vorgabe_110();
                            break;
                        case 111:
                            object_5579.anlagen_vorgabe_111();
                            break;
                        case 112:
                            object_5579.anlagen_vorgabe_112();
                            break;
                        case 116:
                            object_5579.anlagen_vorgabe_116();
                            break;
                        case 119:
                            object_5579.anlagen_vorgabe_119();
                            break;
                    }
                }

                // Called after the preset step and before the two setup calls; PostReadAnlage_200
                // runs the same sequence without this call.
                object_5579.SetzeAnlagenFunktionsweise();

                object_5579.setup_co_daten();
                object_5579.setup_pa_daten();

                object_5579.UpdateCommonData(ref dataLink);
                // Copies 166 consecutive items forward by 166 positions, relying on Extract and
                // Add each moving the iterator one item on: reading item p leaves it at p+1, +165
                // reaches p+166, the write moves to p+167, and -166 returns to p+1 for the next
                // pass. So item p goes to p+166, item p+1 to p+167, and the loop ends 166 items
                // past its start, where UpdateConfData continues.
                for (int i = 0; i < 166; i++)
                {
                    string feiertagBasis = dataLink.ExtractString();
                    dataLink.MoveIterator(165);
                    dataLink.AddString(feiertagBasis, 0, 2);
                    dataLink.MoveIterator(-166);
                }

                object_5579.UpdateConfData(ref dataLink);
                // Same forward copy with a stride of 90: item q goes to q+90 for 90 items, and the
                // iterator ends 90 items past the start before UpdatePA1Data.
                for (int i = 0; i < 90; i++)
                {
                    string abschaltParameterBasis = dataLink.ExtractString();
                    dataLink.MoveIterator(89);
                    dataLink.AddString(abschaltParameterBasis, 0, 2);
                    dataLink.MoveIterator(-90);
                }

                // The PA blocks and the sensor data follow in this fixed order; leaving one out
                // would shift every later write onto other items.
                object_5579.UpdatePA1Data(ref dataLink);
                object_5579.UpdatePA2Data(ref dataLink);
                object_5579.UpdatePA4Data(ref dataLink);
                object_5579.UpdatePA5Data(ref dataLink);

                object_5579.UpdateFuehlerData(ref dataLink);

                // Reads the user-level item that follows the sensor data, which both advances the
                // iterator and sets the level that UpdateTreeItems sees.
                object_5579.m_iUserLevel = dataLink.ExtractInt();
                object_5579.UpdateTreeItems(ref dataLink);
            }
            catch (Exception)
            {
            }
            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Same read, preset and write sequence as Set_Anlage_200, used after reading, but without
        /// SetzeAnlagenFunktionsweise, without the two forward-copy loops and without a try block,
        /// so exceptions reach the caller.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {

            string strLoggerMsg = String.Format("{0}", CGlobals.g_iUserLevel);
            CDataManager dataLink = new CDataManager(a_data);

            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            object_5579.ExtractCommonData(ref dataLink);
            // Same plant-number dispatch as in Set_Anlage_200; both switches have to be kept in
            // step when a plant number gets a preset.
            if (object_5579.conf.anlagen_nummer_intern != object_5579.conf.anlagen_nummer_vorherige)
            {
                switch (object_5579.conf.anlagen_nummer_intern)
                {
                    case 10:
                        object_5579.anlagen_vorgabe_10();
                        break;
                    case 11:
                        object_5579.anlagen_vorgabe_11();
                        break;
                    case 12:
                        object_5579.anlagen_vorgabe_12();
                        break;
                    case 13:
                        object_5579.anlagen_vorgabe_13();
                        break;
                    case 15:
                        object_5579.anlagen_vorgabe_15();
                        break;
                    case 16:
                        object_5579.anlagen_vorgabe_16();
                        break;
                    case 19:
                        object_5579.anlagen_vorgabe_19();
                        break;
                    case 20:
                        object_5579.anlagen_vorgabe_20();
                        break;
                    case 21:
                        object_5579.anlagen_vorgabe_21();
                        break;
                    case 22:
                        object_5579.anlagen_vorgabe_22();
                        break;
                    case 23:
                        object_5579.anlagen_vorgabe_23();
                        break;
                    case 30:
                        object_5579.anlagen_vorgabe_30();
                        break;
                    case 31:
                        object_5579.anlagen_vorgabe_31();
                        break;
                    case 32:
                        object_5579.anlagen_vorgabe_32();
                        break;
                    case 33:
                        object_5579.anlagen_vorgabe_33();
                        break;
                    case 35:
                        object_5579.anlagen_vorgabe_35();
                        break;
                    case 40:
                        object_5579.anlagen_vorgabe_40();
                        break;
                    case 41:
                        object_5579.anlagen_vorgabe_41();
                        break;
                    case 45:
                        object_5579.anlagen_vorgabe_45();
                        break;
                    case 100:
                        object_5579.anlagen_vorgabe_100();
                        break;
                    case 101:
                        object_5579.anlagen_vorgabe_101();
                        break;
                    case 110:
                        object_5579.anlagen_vorgabe_110();
                        break;
                    case 111:
                        object_5579.anlagen_vorgabe_111();
                        break;
                    case 112:
                        object_5579.anlagen_vorgabe_112();
                        break;
                    case 116:
                        object_5579.anlagen_vorgabe_116();
                        break;
                    case 119:
                        object_5579.anlagen_vorgabe_119();
                        break;
                }
            }

            object_5579.setup_co_daten();
            object_5579.setup_pa_daten();

            // No copy loops run here, so UpdateConfData starts right where UpdateCommonData stops,
            // unlike in Set_Anlage_200.
            object_5579.UpdateCommonData(ref dataLink);
            object_5579.UpdateConfData(ref dataLink);
            object_5579.UpdatePA1Data(ref dataLink);
            object_5579.UpdatePA2Data(ref dataLink);
            object_5579.UpdatePA4Data(ref dataLink);
            object_5579.UpdatePA5Data(ref dataLink);

            object_5579.UpdateFuehlerData(ref dataLink);

            // The list value is read to move the iterator past that item; the next line replaces
            // it with the database user level.
            object_5579.m_iUserLevel = dataLink.ExtractInt();
            object_5579.m_iUserLevel = object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            object_5579.UpdateTreeItems(ref dataLink);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Reloads the language file from the module directory when the database reports a language
        /// change; UpdateAfterUpload_200 registers it. The sender must be an IBaseDatabase,
        /// otherwise the cast throws InvalidCastException.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        { 
            IBaseDatabase _db = (IBaseDatabase)sender;
            CMain.setLanguageFile(_db.getAdditionalValue("ModuleDirectory").ToString(), _db.language);
        }

        /// <summary>
        /// Stores a compressed full copy of the controller image in parameter 9999: fills an image
        /// from the items, runs RENVOTIXGetVerriegelungen, imports the result back into the items,
        /// then compresses the image with a header. The LoadFile branch of UpdateAfterUpload_200
        /// reverses this when a loaded file carries only id 9999.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            // Header fields come from parameter 2, which UpdateAfterUpload_200 reads as the
            // firmware version, and parameter 3; the UInt16 casts keep the low 16 bits, so 70000
            // would become 4464.
            GalvaVio.AppDatenaustausch.CompleteAbbildHeader header = new GalvaVio.AppDatenaustausch.CompleteAbbildHeader();
            header.type = 5576;
            header.fwVersion = (UInt16)((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
            header.hwVersion = 0;
            header.serialLo = (UInt16)((ITreeItem)a_data[0].database.currentParameterTable.parameters[3]).intValue;
            header.serialHi = 0;
            ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = GalvaVio.AppDatenaustausch.GetCompressedStringForAbbild(abbild.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Main hook after data arrives or an operating step happens; it dispatches on the
        /// TTV4Action of the operating mode. Start wires events and, offline, fills the items from
        /// a cold-start image; Read or All with a pending whole-device read merges the image file,
        /// handles version conversion and recomputes; ReadMemoryModule adjusts a few values;
        /// LoadFile works in two calls; other actions recompute offline. Most paths end by storing
        /// the compressed image in parameter 9999.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            // Captured first so the end of the method can clear a modified state raised only by
            // the writes made here.
            bool bWasModified = (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).isModified();

            if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            { Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory); }

            TTV4Action action;

            Boolean bModified = false;

            // Loads the SPP table on first use; later calls reuse it.
            if (m_dbSPPTabelle == null) SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            try
            {
                IOperatingMode opMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int ulev = opMode.getUserLevel();
                action = opMode.getAction();
                IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool isOnlineMode = _RemoteControl.isOnlineMode;
                // This test stands apart from the chain below, so after the cold-start image is
                // saved the chain still runs for the same action.
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    // Conversions recorded for an earlier document are dropped.
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_260.RENVOTIXReglerKaltstart(ref abbild);
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(abbild.aDatentraegerabbild);
                }
                // Start connects the remote control's file-loading, read and write events to their
                // handlers before looking at the data.
                if (action == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);
                    bool isOfflineFile = false;

                    // Probes the first item; if the list is empty or the access throws, the method
                    // returns true at once, skipping the 9999 image, the language setup and the
                    // modified-state reset.
                    try
                    {
                        if (a_data[0].communicationItem != null)
                        {
                            isOfflineFile = false;
                        }
                    }
                    catch (Exception)
                    {
                        isOfflineFile = true;
                        return (CSimpleActionResult)true;
                    }

                    // Offline, the items are filled from a cold-start image and its analog-input
                    // list is copied into m_anAAInputList; online, nothing more happens in this
                    // branch.
                    if (!isOnlineMode)
                    {
                        bModified = true;
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_260.RENVOTIXReglerKaltstart(ref abbild);
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                    }
                }
                else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // Cleared so the merge below runs once per whole-device read request.
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

                    // The image comes from the file written by another component; see
                    // DatenabbildVonDateiAuslesen for the 70-second rule.
                    SpeicherabbildRegler stAbbild = DatenabbildVonDateiAuslesen();
                    int fwVersion = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
                    // For firmware parameter values below 132 the byte at offset 1578 is
                    // overwritten with 131 before any comparison; the status test keeps this off a
                    // null array.
                    if (stAbbild.enStatus == StatusAbbildAuslesen.AllesOK && fwVersion < 132)
                    {
                        stAbbild.anSpeicherabbild[1578] = 131;
                    }
                    abbild.aDatentraegerabbild = stAbbild.anSpeicherabbild;
                    if (stAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        bModified = true;
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild umgewandeltesAbbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                        // Direct-connection images are used as read; memory-module images first
                        // get parts replaced from a cold-start image.
                        if (stAbbild.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                        }
                        else
                        {
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild1 = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_260.RENVOTIXReglerKaltstart(ref abbild1);
                            // Offsets 512 to 749 (512 + 238 − 1) are refilled from the cold-start
                            // image except the listed ones, which keep the file's values;
                            // AbbilderVergleichen ignores the same range.
                            List<int> gausserfwerte = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                            for (int i = 0; i < 238; i++)
                            {
                                int offset = 512;
                                if (!gausserfwerte.Contains(i + offset))
                                {
                                    abbild.aDatentraegerabbild[i + offset] = abbild1.aDatentraegerabbild[i + offset];
                                }
                            }

                            if (stAbbild.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                            {
                            }
                            // Small memory modules also take bytes 2048 to 2199 (152 bytes) from
                            // the cold-start image.
                            if (stAbbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                Buffer.BlockCopy(abbild1.aDatentraegerabbild, 2048, abbild.aDatentraegerabbild, 2048, 152);
                            }
                            // Both module types take bytes 2200 to 4095 from the cold-start image;
                            // 2200 + 1896 = 4096, the full image length.
                            Buffer.BlockCopy(abbild1.aDatentraegerabbild, 2200, abbild.aDatentraegerabbild, 2200, 1896);
                            // Writes the merged image into the items before the version check.
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        }

                        // Both wrappers now share the same array object. After
                        // RENVOTIXVersionskonvertierung this comparison is meaningful only if the
                        // conversion replaces the array instead of editing it in place.
                        umgewandeltesAbbild.aDatentraegerabbild = abbild.aDatentraegerabbild;
                        RENVOTIX_260.RENVOTIXVersionskonvertierung(ref umgewandeltesAbbild);

                        // prüfen, ob nach dem o.a. Post-Processing etwas geändert wurde
                        if (AbbilderVergleichen(abbild.aDatentraegerabbild, umgewandeltesAbbild.aDatentraegerabbild))
                        {
                        }
                        else
                        {
                            // nach dem o.a. Post-Processing hat sich also was geändert, so dass ein Versionsproblem zu berücksichtigen ist
                            ITreeItem tiFW = a_data[0].database.currentParameterTable.parameters[2];
                            // The module's own version is the default of parameter 2 shown with
                            // two decimals, so 260 becomes "2.60"; the device version is the
                            // UInt16 at offset 1578, formatted the same way.
                            string FWversion = tiFW.defaultValue;
                            FWversion = String.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", (int.Parse(FWversion) / 100.0));
                            string strTitle = "";
                            string strMessageNote = "";
                            string strMessage = "";
                            string strButton2 = "";

                            CWPFLanguageResourceManager _TV4LanguageRM = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            strTitle = _TV4LanguageRM.getString("strVersionConversionCompatible");
                            strMessageNote = _TV4LanguageRM.getString("strVersionConversionCompatibleDesc");
                            strMessage = _TV4LanguageRM.getString("strVersionConvertButton");
                            strButton2 = _TV4LanguageRM.getString("strCancelButton");

                            string DevFW = String.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", (BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) / 100.0));

                            bool conversionLock = false;
                            // Versions that CMain.SameDecade does not accept as one decade need
                            // the user's consent: conversion runs only if the first button is
                            // pressed. Within one decade it runs without asking whenever the two
                            // version numbers differ, and not at all when they are equal.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578), int.Parse(tiFW.defaultValue)))
                            {
                                conversionLock = true;
                                if (CommonWPFControls.CMessageBox.Show(strTitle, strMessageNote.Replace("$DEVICEVERSION$", DevFW).Replace("$MODULVERSION$", FWversion), a_applicationInfo.applicationTitle, new string[] { strMessage, strButton2 }, MessageBoxIcon.Question) != MessageBoxResultEx.Button1)
                                {
                                    conversionLock = false;
                                }
                            }
                            else
                            {
                                conversionLock = !(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) == int.Parse(tiFW.defaultValue));
                            }
                            
                            // On conversion the converted image replaces the merged one, is
                            // computed and imported, and the flag is cleared so the recomputation
                            // below is skipped once.
                            if (conversionLock)
                            {
                                abbild.aDatentraegerabbild = umgewandeltesAbbild.aDatentraegerabbild;
                                RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild);

                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else   // Es liegt kein ordnungsgemaesses Abbild vor bzw. es kann nicht gelesen werden
                    {
                        // Without a usable image a fresh one is created, a message is shown and
                        // online conversion is switched off; the recomputation below then fills
                        // the image from the items.
                        abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

                        CWPFLanguageResourceManager _TV4LanguageRM = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                        string MsgError = "";
                        string LblButton = _TV4LanguageRM.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref MsgError);

                        CommonWPFControls.CMessageBox.Show(MsgError, LblButton, MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }

                    // ReglerAbbildGenerieren fills the image from the current items before
                    // computing. When a conversion has just been computed, the flag is only reset.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
                        RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild);
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    // Parameters flagged with a lower limit are set back to their defaults after
                    // the read.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    foreach (ITreeItem ti in a_data)
                    {
                        try
                        {
                            if (ti is IBaseParameter)
                            {
                                // For these six communication items a value of "0" is replaced by
                                // "2"; other values stay. Exceptions per item are ignored so one
                                // item cannot stop the rest.
                                if (ti.communicationItem == "178" || ti.communicationItem == "181" || ti.communicationItem == "184" ||
                                    ti.communicationItem == "361" || ti.communicationItem == "364" || ti.communicationItem == "367")
                                {
                                    if (ti.Value == "0")
                                        ti.Value = "2";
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
                    // The branch works in two calls told apart by m_bEventVorLadenAbgeschlossen.
                    // The first call marks the indicator item with "10" and suppresses
                    // recomputation; the second handles the loaded data and resets the flag for
                    // the next load.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem ti in a_data)
                        {
                            if (ti.name == "NEUEVERSION432INDIKATOR")
                            {
                                ti.Value = "10";
                                break;
                            }
                        }
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile stloadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> IdListInLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(stloadedFile);
                        // A file holding only id 9999 carries the compressed image made by
                        // ErzeugeKomplettesAbbildFuerID9999; it is decompressed into a new image,
                        // computed and imported directly.
                        if (IdListInLoadedFile[0] == "9999" && IdListInLoadedFile.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string sCompressedAbbild = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value;
                                byte[] vollstaendigesAbbild = GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString(sCompressedAbbild);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                                // BlockCopy needs the decompressed array to be no longer than the
                                // image buffer, or it throws ArgumentException.
                                Buffer.BlockCopy(vollstaendigesAbbild, 0, abbild.aDatentraegerabbild, 0, vollstaendigesAbbild.Length);
                                RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {
                            // If the indicator still holds the "10" set in the first call, nothing
                            // between the calls wrote another value, and the file is handled as
                            // the older format. The indicator then returns to its default in both
                            // cases.
                            foreach (ITreeItem ti in a_data)
                            {
                                if (ti.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (ti.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    ti.Value = ti.defaultValue;
                                    break;
                                }
                            }
                            if (m_bGeladeneDateiFormat422)
                            {
                                List<string> editedItems = TrovisDllGemeinsameKlassen.LoadFile.GetListOfEditedItems(stloadedFile);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildReglerNeu = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);

                                Dictionary<string, DB_ENTRY> SPPTabelle422;
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> ParameterList;
                                // Files with version 200 or higher use the old tables in the
                                // module directory; older files get their table and parameter list
                                // from the shared helpers.
                                if (Int32.Parse(stloadedFile.version) >= 200)
                                {
                                    SPPTabelle422 = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    ParameterList = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    SPPTabelle422 = TrovisDllGemeinsameKlassen.CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), stloadedFile.database, stloadedFile.version);
                                    ParameterList = TrovisDllGemeinsameKlassen.LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, stloadedFile);
                                }
                                // die Liste der auf der GUI inkonsistent dargestellten Parameter: gleiches Kommunikationsbyte verwendet (MwSt. und Flags)
                                List<string> inkonsistenteFlagVarDarstelung422 = new List<string>();
                                // in der XML-Datei der alten Datenbank wird geprüft, welche Parameter das gleiche Kommunikationsbyte haben
                                Dictionary<string, List<int>> allePara = new Dictionary<string, List<int>>();
                                // Groups parameters whose communication item contains '&' by that
                                // item with every '&' removed, storing indices into ParameterList:
                                // items "120&" and "&120" both land in group "120". The string
                                // list only records which keys already exist.
                                for (int i = 0; i < ParameterList.Count; i++)
                                {
                                    if (ParameterList[i].communicationItem.Contains('&') == true)
                                    {
                                        string sKommunikationsbyte = ParameterList[i].communicationItem.Replace("&", "");
                                        if (inkonsistenteFlagVarDarstelung422.Contains(sKommunikationsbyte) == false)
                                        {
                                            List<int> parListe = new List<int>();
                                            parListe.Add(i);
                                            inkonsistenteFlagVarDarstelung422.Add(sKommunikationsbyte);
                                            allePara.Add(sKommunikationsbyte, parListe);
                                        }
                                        else
                                        {
                                            allePara[sKommunikationsbyte].Add(i);
                                        }
                                    }
                                }
                                // die Parameter, die zwar das gleiche Kommunikationsbyte verwenden, werden, damit diese gleich dargestellt werden untereinander verglichen
                                // sind sie gleich, so wird dieser Wert für alle gleich kommunizierten Parameter verwendet
                                // sollen in der GUI immer unterschiedliche Parameter dargestellt werden, so darf keine Veränderung erfolgen
                                foreach (KeyValuePair<string, List<int>> pair in allePara)
                                {
                                    // Groups already known to the RENVOTIX link as consistent or
                                    // inconsistent are left untouched.
                                    if (!(RENVOTIXAnbindung_260.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(pair.Key) || RENVOTIXAnbindung_260.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(pair.Key)))
                                    {
                                        // A group is synchronised only if none of its members is
                                        // among the items edited in the loaded file.
                                        bool kannSychronisiert = false;
                                        for (int i = 0; i < pair.Value.Count; i++)
                                        {
                                            if (editedItems.Contains(ParameterList[pair.Value[i]].Id))
                                            {
                                                kannSychronisiert = true;
                                                break;
                                            }
                                        }
                                        if (kannSychronisiert == false)
                                        {
                                            // Compares neighbours, so a one-member group counts as
                                            // all equal. Example: members 301 and 302 both "1"
                                            // while parameter 120 holds "0" makes parameter 120
                                            // "1"; if 302 held "2", nothing changes.
                                            bool alleGleich = true;
                                            for (int i = 0; i < pair.Value.Count - 1; i++)
                                            {
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(ParameterList[pair.Value[i]].Id)]).Value !=
                                                    ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(ParameterList[pair.Value[i + 1]].Id)]).Value)
                                                {
                                                    alleGleich = false;
                                                    break;
                                                }
                                            }
                                            if (alleGleich)
                                            {
                                                // The group key itself is parsed as a parameter id;
                                                // that parameter receives the members' common value
                                                // when it differs.
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(pair.Key)]).Value != ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(ParameterList[pair.Value[0]].Id)]).Value)
                                                {
                                                    ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(pair.Key)]).Value = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(ParameterList[pair.Value[0]].Id)]).Value;
                                                }
                                            }
                                        }
                                    }
                                }
                                //  die ALTEN Parameterwerte werden in das NEUE Speicherabbild kopiert
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(
                                    a_data, ParameterList, editedItems, abbildReglerNeu, SPPTabelle422);

                                // Dateiversionsvergleich und ggf. Konvertierung
                                if (Int32.Parse(stloadedFile.version) < 200)
                                {
                                    // Files below version 200 get their firmware version copied
                                    // into the image and run through the version conversion; newer
                                    // old-format files skip this.
                                    TrovisDllGemeinsameKlassen.CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref abbildReglerNeu, stloadedFile);
                                    RENVOTIX_260.RENVOTIXVersionskonvertierung(ref abbildReglerNeu);
                                }
                                // Computes and imports the image built from the old values, then
                                // clears the flag so the generic recomputation below is skipped.
                                RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbildReglerNeu);
                                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildReglerNeu, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        // Reached for files that were neither a 9999 image nor the older format:
                        // the image is filled from the loaded items, computed and imported.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildReglerNeu = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildReglerNeu, m_dbSPPTabelle);
                            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbildReglerNeu);
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildReglerNeu, m_dbSPPTabelle);
                            abbildReglerNeu.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                {
                    // Online the values are left as they are; offline the image is recomputed
                    // unless a hook has just done it, in which case the flag is reset.
                    if (!isOnlineMode)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildReglerNeu = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildReglerNeu, m_dbSPPTabelle);
                            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbildReglerNeu);
                            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildReglerNeu, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }
                // Runs for every branch that gets here, so parameter 9999 reflects the items after
                // this update.
                ErzeugeKomplettesAbbildFuerID9999(a_data);
                // Language setup happens while no language code is set: it stores the application
                // info, loads the language file and subscribes to language changes.
                if (Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Clears the modified state only if it was clear on entry, so changes made before this
            // call stay marked.
            if (!bWasModified && (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Sets every parameter item whose flags include FlagLowerLimit back to its default value,
        /// whatever its current value; other items are untouched.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem ti in a_data)
            {
                if (ti is IBaseParameter)
                {
                    if ((ti.parameterFlags & TParameterFlags.FlagLowerLimit) == TParameterFlags.FlagLowerLimit)
                    {
                        ti.Value = ti.defaultValue;
                    }
                }
            }
        }
        /// <summary>
        /// Asks for confirmation, then prepares values for the download in list order: the
        /// conf.info bytes of eight CO blocks as one hex string, the CO9 bytes, a fixed 1, nine
        /// values copied from the block chosen by WWmitMischer, four-value blocks gathered per
        /// heating circuit, three edited texts and one byte. A No answer returns false before
        /// anything is written.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
         IList<IDelayedOperation> a_delayedOperation)
        {
            string sMsg = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref sMsg);
            // No is preselected; any answer other than Yes maps to 1 and aborts with false.
            int iSel = StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(sMsg, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes ? 0 : 1;
            if (iSel == 1) return (CSimpleActionResult)false;
            // true for Systems with transmixer
            bool haveTransmixer = true;
            const int NR_VALUES = 9;
            float[] rgdValues = new float[128];

            CDataManager dataLink = new CDataManager(a_data);

            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            object_5579.ExtractCommonData(ref dataLink);
            object_5579.setup_co_daten();

            string strValue;

            // download constant air coefficient here (KT-ID 225)
            byte[][] anLuftKoeffizient = Utility.CreateJaggedArray<byte[][]>(8, 3);

            // Rows are taken in the order CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3;
            // PostEditFBArray_210 parses the string back in the same order.
            int[] anCOIndexAll = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

            for (int i = 0; i < 8; i++)
            {
                Array.Copy(object_5579.conf.info[anCOIndexAll[i]], anLuftKoeffizient[i], 3);
            }

            strValue = string.Empty;

            // Each of the 24 bytes becomes two upper-case hex digits, row i/3 and column i%3:
            // bytes 0x01, 0x0A, 0xFF give "010AFF", and the full string has 48 characters.
            for (int i = 0; i < 24; i++)
            {
                string sPart = string.Empty;
                sPart = string.Format("{0:X2}", anLuftKoeffizient[i / 3][i % 3]);
                strValue += sPart;
            }

            // Steps back three items from where ExtractCommonData stopped and overwrites that item
            // with the hex string.
            dataLink.MoveIterator(-3);
            dataLink.AddString(strValue, 2, 0);

            // pump detection mode (KT-ID 226)

            strValue = string.Empty;

            // Row 0 is reused for the three CO9 bytes, giving a six-character hex string.
            Array.Copy(object_5579.conf.info[CGlobals.CO9], anLuftKoeffizient[0], 3);

            for (int i = 0; i < 3; i++)
            {
                string sPart = string.Empty;
                sPart = string.Format("{0:X2}", anLuftKoeffizient[i / 3][i % 3]);
                strValue += sPart;
            }

            dataLink.AddString(strValue, 2, 0);

            // CRC19 input digit number

            dataLink.MoveIterator(1);
            dataLink.AddString(1, 2, 0);

            // WWmitMischer picks the source of the nine values: 18 items ahead with a mixer, 9
            // without.
            haveTransmixer = object_5579.WWmitMischer();

            int iDownloadIndexInBytes = 0;

            if (haveTransmixer)
            {
                dataLink.MoveIterator(18);
                iDownloadIndexInBytes = 18;
            }
            else
            {
                dataLink.MoveIterator(9);
                iDownloadIndexInBytes = 9;
            }

            // From start s, the iterator goes to s+18 (or s+9), reads nine floats, steps back by
            // skip + 9 to s and writes them to s..s+8. The following move of 18 lands at s+27, the
            // start of the heating-circuit area.
            for (int i = 0; i < NR_VALUES; i++)
            {
                rgdValues[i] = (float)dataLink.ExtractFloat();
            }

            // download 22 replacement value for flow (KT-ID 226) here

            dataLink.MoveIterator(-iDownloadIndexInBytes - 9);

            for (int i = 0; i < NR_VALUES; i++)
            {
                dataLink.AddString(rgdValues[i], 2, 0);
            }

            dataLink.MoveIterator(18);                 // move over transmixer values for HK

            bool bHaveHeiz = false;
            bool bHaveHK0 = false;
            bool bHaveHK1 = false;
            bool bHaveHK2 = false;
            bool bHaveHK3 = false;

            // GetInfo bits on CO5 and CO6 decide which four-value blocks are gathered.
            bHaveHeiz = object_5579.GetInfo(CGlobals.CO5, 10);

            bHaveHK0 = object_5579.GetInfo(CGlobals.CO5, 11);
            bHaveHK1 = object_5579.GetInfo(CGlobals.CO5, 13);

            bHaveHK2 = object_5579.GetInfo(CGlobals.CO6, 11);
            bHaveHK3 = object_5579.GetInfo(CGlobals.CO6, 12);

            // With h the position after that move, the source blocks are h..h+3 (bHaveHeiz),
            // h+4..h+7 (bHaveHK0), h+8..h+11 (bHaveHK1), h+12..h+15 (bHaveHK2) and h+16..h+19
            // (bHaveHK3); every read returns to h. bHaveHeiz wins over bHaveHK3 for slots 0-3, and
            // bHaveHK1 overrides both when bHaveHK0 is set.
            if (bHaveHeiz)
            {
                for (int i = 0; i < 4; i++) rgdValues[i] = (float)dataLink.ExtractFloat();
                dataLink.MoveIterator(-4);
            }
            else if (bHaveHK3)
            {
                dataLink.MoveIterator(16);
                for (int i = 0; i < 4; i++) rgdValues[i] = (float)dataLink.ExtractFloat();
                dataLink.MoveIterator(-20);
            }
            if (bHaveHK0)
            {
                dataLink.MoveIterator(4);
                for (int i = 0; i < 4; i++) rgdValues[i + 4] = (float)dataLink.ExtractFloat();
                dataLink.MoveIterator(-8);
                if (bHaveHK1)
                {
                    dataLink.MoveIterator(8);
                    for (int i = 0; i < 4; i++) rgdValues[i] = (float)dataLink.ExtractFloat();
                    dataLink.MoveIterator(-12);
                }
            }
            else if (bHaveHK2)
            {
                dataLink.MoveIterator(12);
                for (int i = 0; i < 4; i++) rgdValues[i + 4] = (float)dataLink.ExtractFloat();
                dataLink.MoveIterator(-16);
            }

            // Slots 0-3 go to h+20..h+23 when bHaveHeiz, bHaveHK3 or bHaveHK1 is set, slots 4-7 to
            // h+24..h+27 when bHaveHK0 or bHaveHK2 is set. Example: bHaveHK0 and bHaveHK1 copy
            // h+8..h+11 to h+20 and h+4..h+7 to h+24.
            if (bHaveHeiz | bHaveHK3 | bHaveHK1)
            {
                dataLink.MoveIterator(20);
                for (int i = 0; i < 4; i++)
                {
                    dataLink.AddString(rgdValues[i], 2, 0);
                }
                dataLink.MoveIterator(-24);
            }
            if (bHaveHK0 | bHaveHK2)
            {
                dataLink.MoveIterator(24);
                for (int i = 0; i < 4; i++)
                {
                    dataLink.AddString(rgdValues[i + 4], 2, 0);
                }
                dataLink.MoveIterator(-28);
            }


            // output name default values for limiters, deadzone, pid and transmixer

            dataLink.MoveIterator(28);

            // Three texts at h+28..h+30 are upper-cased and 'P' becomes ',', each written back
            // over itself: "1p5" becomes "1,5".
            for (int i = 0; i < 3; i++)
            {
                strValue = dataLink.ExtractString();
                strValue = strValue.ToUpper();
                strValue = strValue.Replace('P', ',');

                dataLink.MoveIterator(-1);
                dataLink.AddString(strValue, 2, 0);             // download of default parameter values

            }

            // After the two ints the iterator steps back two items, so the first int, cut to its
            // low byte, is written back to its own item: 300 becomes 44.
            int iFlowValue = dataLink.ExtractInt();
            int iTemperaturValue = dataLink.ExtractInt();

            Byte iRebootValue = (Byte)iFlowValue;
            dataLink.MoveIterator(-2);
            dataLink.AddString(iRebootValue, 2, 0);
            // download keypad reboot (KT-ID 230)

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Checks the read software version against the range in the following items. The read
        /// version is first copied to the second item; if it lies outside [min, max], the first
        /// item gets the parsed default of a_data[0] instead. Example: version 250 with range
        /// 100-199 writes 250 to item 1 and the default to item 0. A default that does not parse
        /// yields 0.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);

            int iVerNum = dataLink.ExtractInt();  // read software version
            int iVerNumDefault = dataLink.ExtractInt();  // read software default
            int iMin = dataLink.ExtractInt();
            int iMax = dataLink.ExtractInt();
            int iXchg = dataLink.ExtractInt();

            dataLink.InitIterator();
            dataLink.MoveIterator(1);
            dataLink.AddString(iVerNum, 2, 0);

            if (iVerNum < iMin || iVerNum > iMax)
            {
                int.TryParse(a_data[0].defaultValue, out iVerNum);
                dataLink.InitIterator();
                dataLink.AddString(iVerNum, 2, 0);

                return (CSimpleActionResult)true;
            }
            else
                return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Variant of PostEditFBArray_210 that changes only the CO9 info: a hex string of up to
        /// five rows of three bytes is parsed, row 0 goes to CO9, and after setup_co_daten the info
        /// values and locks of seven function-block groups are written from the first item on.
        /// Whether UpdateConfData runs depends on the online mode, which replaces the value of the
        /// switch item.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] anLuftKoeffizient = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] aszOrtString = new char[3];

            CDataManager dataLink = new CDataManager(a_data);

            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.ExtractCommonData(ref dataLink);

            dataLink.InitIterator();
            // The hex text sits at item 334 (2 × 167) and the switch item follows it, counted from
            // the list start.
            dataLink.MoveIterator(2 * 167);
            string strValue = dataLink.ExtractString();        // get air coeff edit box content
            bool bInitSwitch = dataLink.ExtractInt() != 0;

            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bInitSwitch = _RemoteControl.isOnlineMode;

            int iFBSize = anLuftKoeffizient.Length * anLuftKoeffizient[0].Length;

            Utility.FillArray2<byte>(anLuftKoeffizient, 0, 5, 3);

            // Pairs of hex digits fill the grid row by row: "0A1B2C" gives row 0 = {0x0A, 0x1B,
            // 0x2C}. An odd trailing digit is ignored, non-hex text throws FormatException, and
            // the text may hold at most 15 bytes, the grid's capacity.
            int iCount = strValue.Length / 2;
            for (i = 0; i < iCount; i++)
            {
                string strPart = strValue.Substring(i * 2, 2);
                anLuftKoeffizient[i / 3][i % 3] = Convert.ToByte(strPart, 16);
            }

            Array.Copy(anLuftKoeffizient[0], 0, object_5579.conf.info[CGlobals.CO9], 0, 3);

            object_5579.setup_co_daten();

            // Restarts at the first item: for each function-block index the lock is set when
            // GetState is false, then the GetInfoInt value is written, one item per index in the
            // order CO1, CO2, CO4, CO5, CO6, CO7, CO9.
            dataLink.InitIterator();
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO1, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO2, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO4, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO5, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO6, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO7, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO9, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            // Skips five items before the sensor block.
            dataLink.MoveIterator(5);

            object_5579.UpdateFuehlerData(ref dataLink);

            // UpdateConfData runs only in online mode here.
            if (bInitSwitch)
            {
                object_5579.UpdateConfData(ref dataLink);
            }

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Parses the hex string into eight rows of three bytes and copies them into conf.info in
        /// the order CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3, the inverse of the string
        /// CheckBeforeDownload_190 builds. It then writes function-block info and locks, the sensor
        /// data and, if the switch item is non-zero, the configuration data.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] anLuftKoeffizient = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] aszOrtString = new char[3];

            CDataManager dataLink = new CDataManager(a_data);

            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.ExtractCommonData(ref dataLink);

            dataLink.InitIterator();
            // The hex text is at item 334 and the switch at item 335, counted from the list start.
            dataLink.MoveIterator(2 * 167);
            string strValue = dataLink.ExtractString();        // get air coeff edit box content
            bool bInitSwitch = dataLink.ExtractInt() != 0;

            int iFBSize = anLuftKoeffizient.Length * anLuftKoeffizient[0].Length;

            // Rows missing from a short string stay zero; at most 24 bytes (48 hex digits) fit the
            // grid.
            Utility.FillArray2<byte>(anLuftKoeffizient, 0, 8, 3);

            int iCount = strValue.Length / 2;
            for (i = 0; i < iCount; i++)
            {
                string strPart = strValue.Substring(i * 2, 2);
                anLuftKoeffizient[i / 3][i % 3] = Convert.ToByte(strPart, 16);
            }

            int[] anCOIndexAll = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };


            for (i = 0; i < 8; i++)
            {
                // Three bytes of each parsed row go into the target CO's info array.
                Array.Copy(anLuftKoeffizient[i], object_5579.conf.info[anCOIndexAll[i]], 3);
            }

            object_5579.setup_co_daten();

            dataLink.InitIterator();
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO1, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO2, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO4, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO5, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO6, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO7, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataLink.EnableLock(!object_5579.GetState(CGlobals.CO9, i));
                dataLink.AddString(object_5579.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            dataLink.MoveIterator(5);

            object_5579.UpdateFuehlerData(ref dataLink);

            if (bInitSwitch)
            {
                object_5579.UpdateConfData(ref dataLink);
            }

            return (CSimpleActionResult)true;
        }
        // methods for analog and binary input parameter

        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            // Combines a selection with the special-flags value and stores the result in the value
            // item and g_intSonderFlags_200. A selection of 0 clears bit 0x20 (0x25 becomes 0x05)
            // and leaves a value without that bit unchanged; any other selection is ORed in (0x10
            // with 0x05 gives 0x15).
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();

            int iWahl = dataLink.ExtractInt();
            int iValue = dataLink.ExtractInt();
            if (iWahl == 0)
            {
                if ((iValue & 0x20) == 0)
                    iValue |= iWahl;
                else
                    iValue &= ~0x20;
            }
            else
            {
                iValue |= iWahl;
            }
            string strValue = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iWahl, iValue);
            // After two reads the iterator is at item 2; stepping back one writes over the value
            // item.
            dataLink.MoveIterator(-1);
            dataLink.AddString(iValue, 2, 0);
            CGlobals.g_intSonderFlags_200 = iValue;
            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Spreads bits of the flags item into 0/1 items. The table maps an index to a bit number
        /// (index 6 maps to 15, index 13 to none), so indices 9, 16 and 10 select bits 8, 14 and 9
        /// for items 1-3; item 4 is skipped and items 5-7 get bits 8, 12 and 13. Example: 0x4100
        /// gives 1, 1, 0 and then 1, 0, 0.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            int[] anDigInBitKoordList = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();

            int iFlags = dataLink.ExtractInt();
            string strTemp = "";
            strTemp = string.Format("{0:X2}", iFlags);
            dataLink.AddString(((iFlags & (1 << anDigInBitKoordList[9])) == 0) ? 0 : 1, 2, 0);
            dataLink.AddString(((iFlags & (1 << anDigInBitKoordList[16])) == 0) ? 0 : 1, 2, 0);
            dataLink.AddString(((iFlags & (1 << anDigInBitKoordList[10])) == 0) ? 0 : 1, 2, 0);

            dataLink.MoveIterator(1);

            dataLink.AddString(((iFlags & (1 << anDigInBitKoordList[9])) == 0) ? 0 : 1, 2, 0);
            dataLink.AddString(((iFlags & (1 << 12)) == 0) ? 0 : 1, 2, 0);
            dataLink.AddString(((iFlags & (1 << 13)) == 0) ? 0 : 1, 2, 0);

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Edit dialog for a value whose choice list depends on the database version. Items in
        /// order: value, options (replaced by the version number), label, special flags, bit
        /// number, one more int, then the second flag set stored in g_intSonderFlags2_200. Below
        /// version 200 one dialog shows two pairs; from 200 on, choosing 0 sets bit 0 of the second
        /// flag set and opens a second dialog for bit iBit of the special flags.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strDataCount = string.Format("{0}", dataLink.GetCount());

            CComboEditDlg _Dlg = new CComboEditDlg();
            string strValue = dataLink.ExtractString();
            string strOptions = dataLink.ExtractString();
            strOptions = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strLabel = dataLink.ExtractString();
            int iSonderFlags = dataLink.ExtractInt();
            int iBit = dataLink.ExtractInt();
            int i3ptWegAdSrv = dataLink.ExtractInt();
            string strSonderFlags2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            // The global is replaced by the list value here; only the version-200 path below
            // changes it further.
            CGlobals.g_intSonderFlags2_200 = dataLink.ExtractInt();
            strSonderFlags2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            int iElementCount = 0;
            string strKey, strDataValue, strKeyValue;

            bool isInOptions = false;
            // After seven reads the iterator is at item 7; below version 200 four items are
            // skipped, so the pairs start at item 11 instead of item 7.
            if (Int32.Parse(strOptions) < 200)
            {
                dataLink.MoveIterator(4);
                iElementCount = 4;
                // iElementCount counts strings, two per pair, so exactly two pairs are read; a
                // duplicate label is skipped through the ArgumentException catch.
                while (iElementCount != 0)
                {
                    strKey = dataLink.ExtractString();
                    strDataValue = dataLink.ExtractString();
                    try
                    {
                        _Dlg.m_dataMap.Add(strKey, strDataValue);
                        if (String.Compare(strDataValue, strValue) == 0)
                        {
                            isInOptions = true;
                            strKeyValue = strKey;

                        }
                    }
                    catch (System.ArgumentException)
                    { }
                    iElementCount -= 2;
                }

                if (!isInOptions)
                {
                    int iWert = Int32.Parse(strValue);
                }

                _Dlg.m_strChoice = string.Format("{0}", strValue);
                _Dlg.m_strText = string.Format("{0}", strLabel);
                _Dlg.ShowDialog();
                // Only a true DialogResult takes the choice; false or null keeps the old value.
                bool? bValue = _Dlg.DialogResult;
                bool validFlag = true;
                if (bValue == validFlag)
                {
                    strValue = string.Format("{0}", _Dlg.m_strChoice);
                }
            }
            else
            {
                iElementCount = 4;
                while (iElementCount != 0)
                {
                    strKey = dataLink.ExtractString();
                    strDataValue = dataLink.ExtractString();
                    try
                    {
                        _Dlg.m_dataMap.Add(strKey, strDataValue);
                        if (String.Compare(strDataValue, strValue) == 0)
                        {
                            isInOptions = true;
                        }
                    }
                    catch (System.ArgumentException ex)
                    { System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace); }
                    iElementCount -= 2;
                }
                _Dlg.m_strChoice = string.Format("{0}", strValue);
                _Dlg.m_strText = string.Format("{0}", strLabel);
                _Dlg.ShowDialog();
                bool? bValue = _Dlg.DialogResult;
                bool validFlag = true;
                if (bValue == validFlag)
                {
                    strValue = string.Format("{0}", _Dlg.m_strChoice);
                    // A non-zero choice clears bit 0 of the second flag set; zero sets it and
                    // asks, from the next two pairs, whether bit iBit of the special flags is on.
                    if (Int32.Parse(strValue) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1;
                        string strMaskValue = string.Format("{0}", ((iSonderFlags & (1 << iBit)) == 0) ? 0 : 1);
                        string strTrace = string.Format("{0}  {1:X4}", strMaskValue, iSonderFlags);
                        iElementCount = 4;
                        isInOptions = false;
                        // A fresh dialog holds the second pair set for the bit choice.
                        _Dlg = new CComboEditDlg();
                        _Dlg.m_dataMap.Clear();
                        while (iElementCount != 0)
                        {
                            strKey = dataLink.ExtractString();
                            strDataValue = dataLink.ExtractString();
                            try
                            {
                                _Dlg.m_dataMap.Add(strKey, strDataValue);
                                if (String.Compare(strDataValue, strMaskValue) == 0)
                                {
                                    isInOptions = true;
                                }
                            }
                            catch (System.ArgumentException ex)
                            { System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace); }
                            iElementCount -= 2;
                        }
                        _Dlg.m_strChoice = string.Format("{0}", strMaskValue);
                        _Dlg.m_strText = string.Format("{0}", strLabel);
                        _Dlg.ShowDialog();
                        bValue = _Dlg.DialogResult;
                        if (bValue == validFlag)
                        {
                            strMaskValue = string.Format("{0}", _Dlg.m_strChoice);
                            strTrace = string.Format("user choice={0}", strMaskValue);
                            int iMask = Int32.Parse(strMaskValue);
                            // Sets or clears that bit: iBit 3 and flags 0x01 give 0x09 for choice
                            // 1 and 0x01 for choice 0. The result is written to the item at index
                            // 4.
                            iSonderFlags = (iMask == 0) ? iSonderFlags & ~(1 << iBit) : iSonderFlags | (1 << iBit);
                            dataLink.InitIterator();
                            dataLink.MoveIterator(4);
                            dataLink.AddString(iSonderFlags, 2, 0);
                        }

                    }
                }
            }
            // Item 0 receives the choice, or the old value if a dialog was cancelled, and the item
            // at index 6 receives the second flag set.
            dataLink.InitIterator();
            dataLink.AddString(strValue, 2, 0);
            dataLink.MoveIterator(5);
            dataLink.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            strSonderFlags2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return (CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Maps a raw value to its label. After the value and options items the iterator moves to
        /// item 3 (item 7 below version 200), then two pairs of label and raw value are searched
        /// and the label of the first raw match is returned. Example: pairs ("Off", "0"), ("On",
        /// "1") turn "1" into "On"; an unmatched value is returned unchanged, with icon index -1.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();
            string strOptions = dataLink.ExtractString();
            strOptions = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strTrace = string.Format("Value To Convert({0}", strValue);
            int iCount = dataLink.GetCount();
            dataLink.MoveIterator(1);
            if (Int32.Parse(strOptions) < 200)
            {
                dataLink.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }
            string strValue1 = "", strValue2 = "";
            string strVal2 = "";
            bool found = false;
            while (iCount != 0)
            {
                strValue1 = dataLink.ExtractString();
                strValue2 = dataLink.ExtractString();
                strVal2 = strValue2;
                if (strVal2.CompareTo(strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            if (found)
            {
                strTrace = string.Format("Value({0})   {1} --> {2}", strValue, strValue1, strValue2);
                strValue = strValue1;

            }
            TConvertInResult cTemp = new TConvertInResult();
            cTemp.iconIndex = -1;
            cTemp.Value = strValue;
            return cTemp;
        }
        /// <summary>
        /// Inverse of ConvertSchleichMengBegrToProcessed: the first string of each pair is matched
        /// and the second returned, so "On" gives "1"; a label not found is returned as is.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();
            string strOptions = dataLink.ExtractString();
            strOptions = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strTrace = string.Format("Value To Convert({0}", strValue);
            int iCount = dataLink.GetCount();
            dataLink.MoveIterator(1);
            if (Int32.Parse(strOptions) < 200)
            {
                dataLink.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }
            string strValue1 = "", strValue2 = "";
            string strVal1 = "";
            bool found = false;
            while (iCount != 0)
            {
                strValue1 = dataLink.ExtractString();
                strValue2 = dataLink.ExtractString();
                strVal1 = strValue1;
                if (strVal1.CompareTo(strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            strTrace = string.Format(" Reverse Value({0})  {1} --> {2}", strValue, strValue1, strValue2);
            if (found)
            {
                strValue = strValue2;

            }
            return strValue;
        }

        /// <summary>
        /// Sets or clears bit 0x02 of the special flags from an option: a non-zero option leaves
        /// the bit clear (0x03 becomes 0x01), zero sets it (0x01 becomes 0x03). The result is kept
        /// in g_intSonderFlags_200 and written one item past where UpdateCommonData leaves the
        /// iterator.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            object_5579.ExtractCommonData(ref dataLink);
            int iOption = dataLink.ExtractInt();
            int iSonderFlags = dataLink.ExtractInt();

            if (iOption != 0)
            {
                if ((iSonderFlags & 0x02) == 0)
                    iSonderFlags &= ~0x00;
                else
                    iSonderFlags &= ~0x02;
            }
            else
                iSonderFlags |= 0x02;
            CGlobals.g_intSonderFlags_200 = iSonderFlags;

            object_5579.setup_co_daten();
            object_5579.UpdateCommonData(ref dataLink);

            dataLink.MoveIterator(1);
            dataLink.AddString(iSonderFlags, 2, 0);
            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Propagates one selection to a run of items and to one bit of a flags word. Item 0 is
        /// replaced by the database version and item 1 is the selection; from version 200 a zero
        /// selection returns at once, and a non-zero one is replaced by bit DigInSrc of the flags.
        /// Items 3-6 give the bit number, the flags, another int and the count of following items
        /// that receive the selection.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            float fVersion = (float)dataLink.ExtractFloat();
            fVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int iIndex = dataLink.ExtractInt();

            if (iIndex == 0 && fVersion >= 200)
            {
                return (CSimpleActionResult)true;
            }

            // Skips item 2, which later receives the bit as 0 or 1.
            dataLink.MoveIterator(1);
            int DigInSrc = dataLink.ExtractInt();
            int iFlags = dataLink.ExtractInt();
            int Bit = dataLink.ExtractInt();
            int iWriteCount = dataLink.ExtractInt();
            if (fVersion >= 200)
            {
                iIndex = ((iFlags & (1 << DigInSrc)) == 0) ? 0 : 1;
            }
            string strTrace;
            if (iWriteCount != 0)
            {
                string strCountTrace = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, iIndex);
            }
            // Items from index 7 on receive the selection, iWriteCount of them; a count of zero
            // writes none.
            for (int i = 0; i < iWriteCount; i++)
            {
                dataLink.AddString(iIndex, 2, 0);
            }
            // Below version 200 the selection sets the bit: DigInSrc 3, flags 0x08 and selection 0
            // give 0x00. From 200 on the bit already equals the selection, so the flags stay as
            // read.
            if (iIndex == 0)
                iFlags &= ~(1 << DigInSrc);
            else
                iFlags |= (1 << DigInSrc);

            // Item 2 gets the bit as 0 or 1, item 3 is skipped and item 4 gets the flags.
            dataLink.InitIterator();
            dataLink.MoveIterator(2);

            dataLink.AddString(((iFlags & (1 << DigInSrc)) == 0) ? 0 : 1, 2, 0);

            dataLink.MoveIterator(1);
            dataLink.AddString(iFlags, 2, 0);

            dataLink.MoveIterator(2);
            strTrace = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iFlags, iIndex);


            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Keeps bit 0x20 of the value for item 2 and, for user level 1 or 3, sets bit 0 in item 0
        /// and g_intExtKurzAdap_200 to 1; other levels set the global to 0 and leave the value.
        /// Example: 0x24 at level 3 writes 0x20 to item 2 and 0x25 to item 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            int iValue = dataLink.ExtractInt();
            int iOption = dataLink.ExtractInt();
            iOption = a_applicationInfo.getDatabase().userLevel;
            int iWechselrichter = ((iValue & 0x20) != 0) ? 0x20 : 0;
            switch (iOption)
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
                iValue |= CGlobals.g_intExtKurzAdap_200;
            }

            dataLink.AddString(iWechselrichter, 2, 0);
            dataLink.InitIterator();
            dataLink.AddString(iValue, 2, 0);
            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Normalises the tariff switching value: 0x81 or 0x82 becomes 0x80 and 1 or 2 becomes 0,
        /// written back over the same item; other values are stored in the global unchanged and not
        /// rewritten.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            int iValue = dataLink.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = iValue;
            if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                dataLink.MoveIterator(-1);
                dataLink.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                dataLink.MoveIterator(-1);
                dataLink.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Reads the first item and returns true without writing anything.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Stores the second flag set and writes its bit 0 as 0 or 1 to the next item.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            CGlobals.g_intSonderFlags2_200 = dataLink.ExtractInt();
            dataLink.AddString(((CGlobals.g_intSonderFlags2_200 & 1) == 0) ? 0 : 1, 2, 0);
            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Stores start and stop times; EnableLock receives true when the two differ and false when
        /// they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            CGlobals.g_intStartZeit_200 = dataLink.ExtractInt();
            CGlobals.g_intStopZeit_200 = dataLink.ExtractInt();

            dataLink.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Stores a limit by selector: non-zero sets the flow limit, zero the power limit, both
        /// truncated toward zero (12.9 gives 12).
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            int iIndex = dataLink.ExtractInt();
            double dValue = dataLink.ExtractFloat();
            if (iIndex != 0) CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dValue;
            else CGlobals.g_intLeistungGrenzWertHk_200 = (int)dValue;

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr: the version comes from item 0 as
        /// read, a non-zero selection from version 200 on returns early, and the bit number is also
        /// written back after the flags. The other item writes match the edit hook.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            float fVersion = (float)dataLink.ExtractFloat();
            int iIndex = dataLink.ExtractInt();

            if (iIndex != 0 && fVersion >= 200)
            {
                return (CSimpleActionResult)true;
            }

            dataLink.MoveIterator(1);
            int DigInSrc = dataLink.ExtractInt();
            int iFlags = dataLink.ExtractInt();
            int Bit = dataLink.ExtractInt();
            int iWriteCount = dataLink.ExtractInt();
            if (fVersion >= 200)
            {
                iIndex = ((iFlags & (1 << DigInSrc)) == 0) ? 0 : 1;
            }
            if (iWriteCount != 0)
            {
                string strCountTrace = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), iIndex);
            }
            for (int i = 0; i < iWriteCount; i++)
            {
                dataLink.AddString(iIndex, 2, 0);
            }
            if (iIndex == 0)
                iFlags &= ~(1 << DigInSrc);
            else
                iFlags |= (1 << DigInSrc);

            dataLink.InitIterator();
            dataLink.MoveIterator(2);

            dataLink.AddString(((iFlags & (1 << DigInSrc)) == 0) ? 0 : 1, 2, 0);

            dataLink.MoveIterator(1);
            dataLink.AddString(iFlags, 2, 0);
            // After the flags at item 4 the iterator is at item 5, so the bit number is written
            // back over itself.
            dataLink.AddString(Bit, 2, 0);
            string strTrace = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iFlags, iIndex);


            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// After the common data, reads a version and a reading mode, keeps the low four bits of
        /// the mode (0x1F becomes 0x0F) and writes it back in place. The lock is lifted only for
        /// version 2, mode 1 and CO6 F10 set. An exception shows a message and returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataLink = new CDataManager(a_data);
                CObject5579_210 object_5579 = new CObject5579_210();
                object_5579.ExtractCommonData(ref dataLink);

                object_5579.setup_co_daten();
                object_5579.UpdateCommonData(ref dataLink);

                int iVersion = dataLink.ExtractInt();
                int iUserValue = dataLink.ExtractInt();
                iUserValue &= 0x0f;
                dataLink.MoveIterator(-1);
                dataLink.AddString(iUserValue, 0, 16388);

                dataLink.EnableLock(!(iVersion == 2 && iUserValue == 1) || !object_5579.GetInfo(CGlobals.CO6, CGlobals.F10));
                return (CSimpleActionResult)true;
            }
            catch (Exception ex)
            {
                string strMsg = "PostEditWMZ1ReadingMode_190: ";
                strMsg += ex.Message;
                System.Windows.MessageBox.Show(strMsg);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// With the enable item set, ORs the low bytes of the switching option and the stored value
        /// and writes the result over the value item: option 0x02 and value 0x80 give 0x82.
        /// Otherwise the value is normalised as in PostWriteWMZ1TarUmSchaltung_200. Exceptions show
        /// a message and return false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataLink = new CDataManager(a_data);
                dataLink.InitIterator();
                bool bVal = dataLink.ExtractInt() != 0;
                int iTarUm = dataLink.ExtractInt();
                int iValue = dataLink.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = iValue;
                if (bVal)
                {
                    iValue = (byte)iTarUm | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    dataLink.MoveIterator(-1);
                    dataLink.AddString(iValue, 2, 0);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                        dataLink.MoveIterator(-1);
                        dataLink.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }

                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                        dataLink.MoveIterator(-1);
                        dataLink.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return (CSimpleActionResult)true;
            }
            catch (Exception ex)
            {
                string sMsg = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                System.Windows.MessageBox.Show(sMsg);
                return (CSimpleActionResult)false;
            }
        }
        /// <summary>
        /// Spreads eight values into the per-circuit blocks, online or when the offline item is
        /// zero. With item 2 as base b, the values are read from b+20..b+27 and written to b..b+3
        /// (bHaveHeiz), b+4..b+7 (bHaveHK0), b+8..b+11 (bHaveHK0 and bHaveHK1, slots 0-3) or
        /// b+12..b+15 (bHaveHK2 without bHaveHK0). These are the relative offsets
        /// CheckBeforeDownload_190 gathers from.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool haveHeiz = false;
            bool bHaveHK0 = false;
            bool bHaveHK1 = false;
            bool bHaveHK2 = false;
            bool bHaveHK3 = false;
            bool bHaveOffline = false;
            bool bHaveOnline = false;
            int i;
            double[] rgdValues = new double[8];

            CDataManager dataLink = new CDataManager(a_data);
            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.m_iUserLevel = object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            object_5579.ExtractCommonData(ref dataLink);
            object_5579.setup_co_daten();
            haveHeiz = object_5579.GetInfo(CGlobals.CO5, 10);           // have heizkurve
            bHaveHK0 = object_5579.GetInfo(CGlobals.CO5, 11);             // have heizkreis v
            bHaveHK1 = object_5579.GetInfo(CGlobals.CO5, 13);
            bHaveHK2 = object_5579.GetInfo(CGlobals.CO6, 11);
            bHaveHK3 = object_5579.GetInfo(CGlobals.CO6, 12);

            bHaveOnline = dataLink.ExtractInt() != 0;
            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // The list value is replaced by the remote control's online state; the offline item
            // can still enable the copy.
            bHaveOnline = _RemoteControl.isOnlineMode;
            bHaveOffline = dataLink.ExtractInt() != 0;
            bHaveOnline = bHaveOnline || !bHaveOffline;
            if (bHaveOnline)
            {
                dataLink.MoveIterator(20);                 // move over transmixer values for HK

                for (i = 0; i < 8; i++)
                {
                    rgdValues[i] = (float)dataLink.ExtractFloat();
                }
                // Slot 1 becomes the power limit and slot 5 the flow limit, truncated to int.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)rgdValues[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)rgdValues[5];

                dataLink.MoveIterator(-28);
                if (haveHeiz)
                {
                    for (i = 0; i < 4; i++) dataLink.AddString(rgdValues[i], 2, 0);
                    dataLink.MoveIterator(-4);
                }
                if (bHaveHK0)
                {
                    dataLink.MoveIterator(4);
                    for (i = 0; i < 4; i++) dataLink.AddString(rgdValues[i + 4], 2, 0);
                    dataLink.MoveIterator(-8);
                    if (bHaveHK1)
                    {
                        dataLink.MoveIterator(8);
                        for (i = 0; i < 4; i++) dataLink.AddString(rgdValues[i], 2, 0);
                        dataLink.MoveIterator(-12);
                    }
                }
                else if (bHaveHK2)
                {
                    dataLink.MoveIterator(12);
                    for (i = 0; i < 4; i++) dataLink.AddString(rgdValues[i + 4], 2, 0);
                    dataLink.MoveIterator(-16);
                }
                return (CSimpleActionResult)true;
            }
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Reads an option and a model code after the common data. An option outside 2 to 5 is
        /// replaced by the model code, which is also written to item 142. The version is then read
        /// from item 145, and the lock is lifted only for option 2 with version 1 and CO6 F10 set.
        /// Exceptions show a message and return false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataLink = new CDataManager(a_data);
                CObject5579_210 object_5579 = new CObject5579_210();
                object_5579.ExtractCommonData(ref dataLink);

                object_5579.setup_co_daten();
                object_5579.UpdateCommonData(ref dataLink);

                int iOption = dataLink.ExtractInt();
                int iModelCode = dataLink.ExtractInt();

                if (iOption < 2 || iOption > 5)
                {
                    dataLink.InitIterator();
                    dataLink.MoveIterator(142);
                    dataLink.AddString(iModelCode, 2, 1);
                    iOption = iModelCode;
                }
                dataLink.InitIterator();
                dataLink.MoveIterator(143);

                dataLink.MoveIterator(2);
                int iVersion = dataLink.ExtractInt();
                dataLink.EnableLock(!(iOption == 2 && iVersion == 1) || !object_5579.GetInfo(CGlobals.CO6, CGlobals.F10));
                return (CSimpleActionResult)true;
            }
            catch (Exception ex)
            {
                string strMsg = "PostEditWMZ1ModelCode_190: ";
                strMsg += ex.Message;
                System.Windows.MessageBox.Show(strMsg);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// Copies nine floats between the start of the block and the area chosen by WWmitMischer,
        /// with s the item after the offline flag. With the offline item set, values at s+18
        /// (mixer) or s+9 (none) are copied to s..s+8; otherwise the values at s..s+8 are copied to
        /// s+18 or s+9.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            bool bMTR = true;       // true for Systems with transmixer
            bool bHaveOnline = false;
            bool bHaveOffline = false;
            float[] rgdValues = new float[9];

            CDataManager dataLink = new CDataManager(a_data);
            CObject5579_210 object_5579 = new CObject5579_210();
            object_5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            object_5579.ExtractCommonData(ref dataLink);
            object_5579.setup_co_daten();

            bool bMOD = object_5579.GetInfo(CGlobals.CO9, CGlobals.F08);          // have mod comp

            bMTR = object_5579.WWmitMischer();

            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bHaveOnline = _RemoteControl.isOnlineMode;

            bHaveOffline = dataLink.ExtractInt() != 0;
            int iDownloadIndexInBytes = 0;

            if (bHaveOffline)
            {
                if (bMTR)
                {
                    dataLink.MoveIterator(18);
                    iDownloadIndexInBytes = 18;
                }
                else
                {
                    dataLink.MoveIterator(9);
                    iDownloadIndexInBytes = 9;
                }

                for (int i = 0; i < 9; i++)
                {
                    rgdValues[i] = (float)dataLink.ExtractFloat();
                }

                // download 22 replacement value for flow (KT-ID 226) here

                dataLink.MoveIterator(-iDownloadIndexInBytes - 9);

                for (int i = 0; i < 9; i++)
                {
                    dataLink.AddString(rgdValues[i], 2, 0);
                }
            }
            else
            {
                for (int i = 0; i < 9; i++)
                {
                    rgdValues[i] = (float)dataLink.ExtractFloat();
                }
                if (bMTR)
                {
                    dataLink.MoveIterator(9);
                }
                else
                {
                    dataLink.MoveIterator(0);
                }
                for (int i = 0; i < 9; i++)
                {
                    dataLink.AddString(rgdValues[i], 2, 0);
                }
            }
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Accepts the edit without changes.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            return (CSimpleActionResult)true;
        }

        // EditVorrang | convEditVorrang | editIMvorrang
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            // Offers the combinations of control circuits allowed by the image.
            // RENVOTIXRangeVorrangRegelkreisBestimmen returns a bit mask, and every non-zero i
            // whose bits lie within it is listed with its label: mask 5 lists 1, 4 and 5 ("RK1",
            // "RK3", "RK1 + RK3"), mask 0 lists nothing. The mask must stay within 15, the last
            // key of the table. The choice, or the old value after cancel, goes back into the
            // first item.
            Dictionary<string, string> dictRegelkreisVerriegelungen = new Dictionary<string, string>()
            {
                { "1"		,"RK1"                     },
                { "2"		,"RK2"                     },
                { "3"		,"RK1 + RK2"               },
                { "4"		,"RK3"                     },
                { "5"		,"RK1 + RK3"               },
                { "6"		,"RK2 + RK3"               },
                { "7"		,"RK1 + RK2 + RK3"         },
                { "8"		,"TWW"                     },
                { "9"		,"RK1 + TWW"               },
                { "10"		,"RK2 + TWW"               },
                { "11"		,"RK1 + RK2 + TWW"         },
                { "12"		,"RK3 + TWW"               },
                { "13"		,"RK1 + RK3 + TWW"         },
                { "14"		,"RK2 + RK3 + TWW"         },
                { "15"		,"RK1 + RK2 + RK3 + TWW"   },

            };

            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strVal = dataLink.ExtractString();

            int iRegelKreisVerriegelung = 0;
            // The image is filled from the items only to obtain the allowed mask; it is not
            // imported back.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildRegler, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXRangeVorrangRegelkreisBestimmen(ref abbildRegler, ref iRegelKreisVerriegelung);
            CComboEditDlg _Dlg = new CComboEditDlg();


            for (int i = 0; i <= iRegelKreisVerriegelung; i++)
            {
                if ((i & iRegelKreisVerriegelung) > 0 && (i & (~iRegelKreisVerriegelung)) == 0)
                {
                    _Dlg.m_dataMap.Add(dictRegelkreisVerriegelungen[i.ToString()], i.ToString());
                }
            }


            _Dlg.m_strChoice = string.Format("{0}", strVal);
            _Dlg.m_strText = string.Format("{0}", a_data[0].name);
            _Dlg.ShowDialog();
            bool? bValue = _Dlg.DialogResult;
            bool validFlag = true;
            if (bValue == validFlag)
            {
                strVal = string.Format("{0}", _Dlg.m_strChoice);
            }

            dataLink.MoveIterator(-1);
            dataLink.AddString(strVal, 2, 0);

            return (CSimpleEditActionResult)true;
        }
        /// <summary>
        /// Turns the stored number into its label: after value and options, (label, number) pairs
        /// are searched while at least two items remain. Example: with ("RK1", "1") and ("RK3",
        /// "4"), the value "4" shows "RK3"; an unmatched value shows "Rk1". Errors show a message
        /// and return the result without a value; the icon comes from the second item.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataLink = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                dataLink.InitIterator();
                string sValue = dataLink.ExtractString();
                string sOpts = dataLink.ExtractString();
                string sTrace = sValue + ", " + sOpts;
                int iCount = dataLink.GetCount();
                sTrace = sTrace + iCount.ToString() + ", ";
                iCount -= 2;
                string sLabel, sSymbol;
                string sVal2 = "";
                sLabel = sSymbol = "";
                bool found = false;
                while (iCount >= 2)
                {
                    sLabel = dataLink.ExtractString();
                    sSymbol = dataLink.ExtractString();
                    sTrace = sTrace + "(" + sLabel + ", " + sSymbol + "), ";
                    sVal2 = sSymbol;
                    if (String.Compare(sVal2, sValue) == 0)
                    {
                        found = true;
                        break;
                    }
                    iCount -= 2;
                }
                if (found)
                {
                    result.Value = sLabel;
                }
                else
                    result.Value = string.Format("{0}", "Rk1");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return result;
        }
        /// <summary>
        /// Inverse lookup: after the value, (label, number) pairs are searched and the number of
        /// the first matching label returned, or the value itself if none matches. Without a match
        /// the loop ends only when the counter reaches zero, so the list must be the value followed
        /// by whole pairs.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();
            int iCount = dataLink.GetCount();
            iCount--;
            string strToFind, strNewValue;
            string strVal1 = "";
            strVal1 = strNewValue = strToFind = "";
            bool found = false;
            while (iCount != 0)
            {
                strToFind = dataLink.ExtractString();
                strNewValue = dataLink.ExtractString();
                strVal1 = strToFind;
                if (String.Compare(strVal1, strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            if (found)
            {
                strValue = strNewValue;

            }
            return strValue;
        }
        // ende EditVorrang
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
         IList<IDelayedOperation> a_delayedOperation)
        {
            // Copies the first item's integer to the second item.
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();

            int iValue = dataLink.ExtractInt();
            dataLink.AddString(iValue, 2, 0);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Runs the function-block change for the parameter passed first. That item is removed from
        /// the caller's list, the rest is searched past the STARTREGLERABBILD marker for the same
        /// id, and the enclosing block is found by walking back to the nearest directory-table
        /// item. If the id is not found the method returns true without computing. Results are
        /// imported and the analog-input list copied.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperation)
        {
            int iSegment = 0, iSegmentErster = 0, iCounter = 0, inameDirTable = 0, i;

            ITreeItem objRecieved = a_data[0];
            a_data.RemoveAt(0);
            IBaseParameter objCurrent = (IBaseParameter)objRecieved;
            // The marker must be present, as the loop has no other exit; inameDirTable ends one
            // past the marker.
            while (true)
            {
                if (a_data[inameDirTable++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            // find current item and object
            for (i = inameDirTable; i < a_data.Count; i++)
            {
                // Directory-table items are recognised by their type name; items without an id
                // throw on the cast and are skipped.
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (objCurrent.id == ((IBaseParameter)a_data[i]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Besonderer Parameter hat keine Adresse, keine Communication Id
                    }
                }
            }
            if (i == a_data.Count)
            {
                return (CSimpleActionResult)true;
            }


            iSegmentErster = i;
            // Walks back from the found item to the nearest directory table, counting
            // FBPARAMETERANFANG markers on the way. Example: table at 10, its number item at 11,
            // markers at 12 and 15, parameter at 17 give iSegment 2.
            while (true)
            {
                i--;
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    iSegment++;
                }
            }
            // The item right after the directory table carries the block number in its name; a
            // non-numeric name throws FormatException.
            iCounter = Convert.ToInt32(a_data[i + 1].name);

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildRegler, m_dbSPPTabelle);
            RENVOTIX_260.QCAFBAendern(ref abbildRegler, iCounter, iSegment);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildRegler, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Nachbereitung nach dem Berechnen des Abbildes
            abbildRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Starts from a cold-start image, fills it from the current items, runs
        /// RENVOTIXAnlageAendern and imports the result, then suppresses the next recomputation and
        /// copies the analog-input list.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_260.RENVOTIXReglerKaltstart(ref abbildRegler);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildRegler, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXAnlageAendern(ref abbildRegler);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildRegler, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            abbildRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Runs the change of a single function-block parameter. The passed item moves from the
        /// front to the end of the list. Parameters shown only under the hidden version-issue
        /// directory return at once. The parameter's index inside its block (iOffsetBiInc), the
        /// number of earlier block markers (iSegment) and the block number (iCounter) go with the
        /// image to QCAFBParameterAendern after the item's value was copied in.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperation)
        {
            int iSegment = 0, iCounter = 0;

            ITreeItem objRecieved = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(objRecieved);
            IBaseParameter objCurrent = (IBaseParameter)objRecieved;
            IList<IBaseTreeNode> pTreeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(objCurrent);
            if (pTreeNodes.Count == 1 && (pTreeNodes[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                // dieser Parameter existiert nur im offline-Modus
                return (CSimpleActionResult)true;
            }

            int iRegelKreisFKBInc = 0;
            while (true)
            {
                if (a_data[iRegelKreisFKBInc++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            int i = iRegelKreisFKBInc;
            // find current item and object
            for (; i < a_data.Count; i++)
            {
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (objCurrent.id == ((IBaseParameter)a_data[i]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            int iOff = i;
            int iOffsetBiInc = 0;

            // Counts the items between the block's FBPARAMETERANFANG marker and the parameter:
            // marker at 17 and parameter at 20 give 2.
            while (a_data[i - iOffsetBiInc - 1].name != "FBPARAMETERANFANG")
            {
                iOffsetBiInc++;
            }
            // Sets i to the item before the marker (20 − 4 = 16); the loop decrements before
            // testing, so the first index checked is 15 and neither the marker nor item 16 adds to
            // iSegment.
            i = i - (iOffsetBiInc + 2);
            while (true)
            {
                i--;
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    iSegment++;
                }
            }
            // As in FB_Aendern, the item after the directory table gives the block number.
            iCounter = Convert.ToInt32(a_data[i + 1].name);

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildRegler, m_dbSPPTabelle);
            // Copies the edited parameter's value into the freshly filled image before the block
            // routine runs.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(objCurrent, abbildRegler, m_dbSPPTabelle);
            RENVOTIX_260.QCAFBParameterAendern(ref abbildRegler, iCounter, iSegment, iOffsetBiInc);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildRegler, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Nachbereitung nach dem Berechnen des Abbildes
            abbildRegler.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return (CSimpleActionResult)true;
        }

        /// <summary>
        ///  Jetzt wird - im Gegensatz zu den Reglerinstanzen (ID > 10.000) der interne Wert eines Parameters (z.B. Anlagen- oder Verrigelungsnummer) behandelt
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
           IList<IDelayedOperation> a_delayedOperation)
        {
            // The edited item is taken out and its value kept; the image is filled from the other
            // items, the kept value is put back and copied in on its own, then the image is
            // computed and imported.
            ITreeItem objRecieved = a_data[0];
            string strValue = a_data[0].Value;
            a_data.RemoveAt(0);

            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbildRegler, m_dbSPPTabelle);
            objRecieved.Value = strValue;
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(objRecieved, abbildRegler, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbildRegler);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbildRegler, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // The query is deferred, so it reads flags and values after the import. Enabled items
            // with a lower or upper limit flag are clamped: max 90 with value 95 gives 90, min 5
            // with value 2 gives 5.
            var numericTreeItems = from c in a_data
                                   where c is IBaseParameter &&
                                   (c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0 &&
                                   (c.parameterFlags & TParameterFlags.FlagDisabled) == 0
                                   select c;
            foreach (ITreeItem ti in numericTreeItems)
            {
                bool bModifiziert = false;
                if (ti.doubleValue > ti.maxValue)

                {
                    ti.doubleValue = ti.maxValue;
                    bModifiziert = true;
                }
                else if (ti.doubleValue < ti.minValue)
                {
                    ti.doubleValue = ti.minValue;
                    bModifiziert = true;
                }
                if (bModifiziert)
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the default for the id of the first item from a cache built on the first call: a
        /// cold-start image is read into the passed list through ParameterWerteAuslesen, the items
        /// from index 1 on are collected with m_dFixDefaults overriding, the first value seen for
        /// an id wins and null values are left out. An unknown id or an empty default returns "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int id = ((IBaseParameter)a_data[0]).id;

            // Built once; later calls reuse the values gathered from the list passed the first
            // time.
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }
                RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_260.RENVOTIXReglerKaltstart(ref abbild);

                RENVOTIXAnbindung_260.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, abbild, m_dbSPPTabelle);
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int intId = ((IBaseParameter)a_data[i]).id;
                        string value = a_data[i].Value;
                        if (m_dFixDefaults.ContainsKey(intId))
                        {
                            value = m_dFixDefaults[intId];
                        }
                        if (value != null)
                        {
                            if (!m_dDefaults.ContainsKey(intId))
                            {
                                m_dDefaults.Add(intId, value);
                            }
                        }
                    }
                }
            }
            if (m_dDefaults.ContainsKey(id))
            {
                string strRetVal = m_dDefaults[id];
                return (strRetVal == "") ? "0" : strRetVal;
            }
            else
                return "0";
        }

        /// <summary>
        /// Analog-input list from the last computed image; 0xff ends the list, so all 0xff means
        /// empty. CopyTo into it needs a source of at most 16 bytes.
        /// </summary>
        public static byte[] m_anAAInputList = { 0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff };
        /// <summary>
        /// Distinguishes the first LoadFile call in UpdateAfterUpload_200 from the second.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second LoadFile call when the loaded file is handled as the older format.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Before an online directory read, refreshes a few parameters from the device at most once
        /// per 60 seconds, then reads the image file, applies a version conversion after a one-time
        /// decision, recomputes from the items and imports the result.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnlineMode = _RemoteControl.isOnlineMode;
            if (isOnlineMode)
            {
                // Modul ist online, lese höchstens einmal pro Minute Daten von der Regelung
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    bool bPerInit = false;
                    IEasyCommunicationAdapter _EasyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication iClientDeviceCommunication = _EasyCommunicationAdapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> group = new List<CReadWriteParameter>();
                    List<ITreeItem> _ParasToKopy = new List<ITreeItem>();

                    // Only the first item per communication item is requested; later items with
                    // the same id are collected so they receive the same value. Collection stops
                    // once three ids are queued, so later items are neither requested nor
                    // collected.
                    Dictionary<string, ITreeItem> _FastLookUp = new Dictionary<string, ITreeItem>();
                    ITreeItem dummy;
                    foreach (ITreeItem it in a_data)
                    {
                        if (it is IBaseParameter && it.communicationItem != null)
                        {
                            if (!_FastLookUp.TryGetValue(it.communicationItem, out dummy))
                            {
                                _FastLookUp.Add(it.communicationItem, it);
                            }
                            else
                            {
                                _ParasToKopy.Add(it);
                                continue;
                            }

                            CReadWriteParameter crw = new CReadWriteParameter();
                            crw.id = it.communicationItem;
                            crw.data = "0";
                            try
                            {
                                group.Add(crw);
                            }
                            catch (Exception) { }
                            // Count > 2 stops the scan after the third id.
                            if (group.Count > 2)
                                break;
                        }
                    }
                    try
                    {
                        bPerInit = false;
                        iClientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", group);
                        byte percent = 0;
                        RWParameterErrorEnum err = RWParameterErrorEnum.OK;
                        // Polls the async group every 100 ms until it reports 100 percent;
                        // bPerInit becomes true after the first poll.
                        while (percent < 100)
                        {
                            iClientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out err, out percent);
                            Thread.Sleep(100);
                            bPerInit = true;
                        }
                        if (bPerInit)
                        {
                            iClientDeviceCommunication.clearGroup("PreReadOnlineGroup");
                            // Uses the data placed in the same CReadWriteParameter objects by the
                            // async read; each value goes to its first item and to the collected
                            // duplicates, which are then processed.
                            foreach (CReadWriteParameter crw in group)
                            {
                                if (_FastLookUp.TryGetValue(crw.id, out dummy))
                                {
                                    dummy.Value = crw.data;
                                    IEnumerable<ITreeItem> melded = from item in _ParasToKopy
                                                                    where item.communicationItem == dummy.communicationItem
                                                                    select item;
                                    foreach (ITreeItem it in melded)
                                    {
                                        it.Value = dummy.Value;
                                        ((IBaseParameter)it).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    ((IDisposable)_EasyCommunicationAdapter).Dispose();
                    // The timestamp is set even when the read failed, so the next attempt waits
                    // another 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            else
            {
                // Modul ist offline, Abbild muss am Beginn des Workflows bereits existieren
            }

            // Runs online and offline alike: the image file is read and, if valid, compared with
            // its version-converted copy.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            SpeicherabbildRegler stAbbild = DatenabbildVonDateiAuslesen();
            abbild.aDatentraegerabbild = stAbbild.anSpeicherabbild;

            if (stAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild umgewandeltesAbbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                umgewandeltesAbbild.aDatentraegerabbild = abbild.aDatentraegerabbild;
                RENVOTIX_260.RENVOTIXVersionskonvertierung(ref umgewandeltesAbbild);

                if (AbbilderVergleichen(abbild.aDatentraegerabbild, umgewandeltesAbbild.aDatentraegerabbild))
                {
                    // Format des Abbildes ist passend, keine Behandlung von Versionsdiskrepanz erforderlich
                }
                else
                {
                    // Format des Abbildes hat sich in RENVOTIXVersionskonvertierung verändert
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        // Asked at most once: the first mismatch stores m_bConversionOnline and
                        // sets m_bConversionOnlineEntscheidung. Outside one decade the user
                        // decides; within one decade conversion follows whether the device version
                        // at offset 1578 differs from the module default.
                        ITreeItem tiFW = a_data[0].database.currentParameterTable.parameters[2];
                        string FWversion = tiFW.defaultValue;
                        FWversion = String.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", (int.Parse(FWversion) / 100.0));
                        string strTitle = "";
                        string strMessageNote = "";
                        string strMessage = "";
                        string strButton2 = "";

                        CWPFLanguageResourceManager _TV4LanguageRM = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                        strTitle = _TV4LanguageRM.getString("strVersionConversionCompatible");
                        strMessageNote = _TV4LanguageRM.getString("strVersionConversionCompatibleDesc");
                        strMessage = _TV4LanguageRM.getString("strVersionConvertButton");
                        strButton2 = _TV4LanguageRM.getString("strCancelButton");

                        string DevFW = String.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", (BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) / 100.0));

                        if (!CMain.SameDecade(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578), int.Parse(tiFW.defaultValue)))
                        {
                            if (CommonWPFControls.CMessageBox.Show(strTitle, strMessageNote.Replace("$DEVICEVERSION$", DevFW).Replace("$MODULVERSION$", FWversion), a_applicationInfo.applicationTitle, new string[] { strMessage, strButton2 }, MessageBoxIcon.Question) != MessageBoxResultEx.Button1)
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
                            m_bConversionOnline = !(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578) == int.Parse(tiFW.defaultValue));
                        }

                        m_bConversionOnlineEntscheidung = true;
                    }
                    // With conversion on, the converted image is computed and imported, and the
                    // later rebuild then starts from those item values.
                    if (m_bConversionOnline)
                    {
                        abbild.aDatentraegerabbild = umgewandeltesAbbild.aDatentraegerabbild;
                        RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild);
                        RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // Es liegt kein ordnungsgemaesses Abbild vor bzw. es kann nicht gelesen werden ==> Dann auch keine Nachbehandlung
                abbild = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
                // Without a usable image a fresh one replaces it, a message is shown and
                // conversion is switched off; the rebuild below still runs from the items.
                CWPFLanguageResourceManager _TV4LanguageRM = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                string MsgError = "";
                string LblButton = _TV4LanguageRM.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref MsgError);

                CommonWPFControls.CMessageBox.Show(MsgError, LblButton, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // Fills the image from the items, computes and imports it, then resets lower-limit
            // parameters to their defaults.
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            SanityCheckGeraetAusgelesen(a_data);

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Online, resets the first item to its default unless it is disabled; offline nothing
        /// changes.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnlineMode = _RemoteControl.isOnlineMode;
            if (isOnlineMode)
            {
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Edit dialog for a logged-value choice, offline only. After value, options, a flag
        /// (replaced by the online state), a start value and the label, the remaining items are
        /// (label, value) pairs; a later pair replaces an earlier one with the same label. A value
        /// not offered, numeric from 1 to 9999, gets 40000 added unless the parameter id is above
        /// 2360: 123 becomes 40123. The choice, or that value after cancel, goes to the first item.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            bool isInverterParameter = (a_data[0] as IBaseParameter).id > 2360;

            CDataManager dataLink = new CDataManager(a_data);
            CLogParamDlg _Dlg = new CLogParamDlg();
            _Dlg.m_bCoil = isInverterParameter;

            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();
            string strOptions = dataLink.ExtractString();
            bool isOnLoad = ((dataLink.ExtractInt() == 0) ? 0 : 1) != 0;
            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            isOnLoad = _RemoteControl.isOnlineMode;
            int iErstPosVal = dataLink.ExtractInt();
            string strLabel = dataLink.ExtractString();

            if (isOnLoad)
            {
                return (CSimpleEditActionResult)true;
            }

            // Five leading items are not pairs; the remaining count must be even, since the loop
            // stops only at zero.
            int iElementCount = dataLink.GetCount();
            iElementCount -= 5;
            string strKey, strDataValue;

            bool isInOptions = false;
            while (iElementCount != 0)
            {
                strKey = dataLink.ExtractString();
                strDataValue = dataLink.ExtractString();
                try
                {
                    if (_Dlg.m_dataMap.ContainsKey(strKey)) _Dlg.m_dataMap.Remove(strKey);
                    _Dlg.m_dataMap.Add(strKey, strDataValue);
                    if (String.Compare(strDataValue, strValue) == 0)
                    {
                        isInOptions = true;
                    }
                }
                catch (System.ArgumentException)
                { }
                iElementCount -= 2;
            }
            if (!isInOptions)
            {
                int iWert = Convert.ToInt32(strValue);

                if (iWert > 0 && iWert < 10000 && !isInverterParameter)
                {
                    iWert = iWert + 40000;
                    strValue = string.Format("{0}", iWert);
                }
            }
            _Dlg.m_strChoice = string.Format("{0}", strValue);
            _Dlg.m_strText = string.Format("{0}", strLabel);
            _Dlg.ShowDialog();
            bool? bValue = _Dlg.DialogResult;
            bool validFlag = true;
            if (bValue == validFlag)
            {
                strValue = string.Format("{0}", _Dlg.m_strChoice);
            }

            dataLink.InitIterator();
            dataLink.AddString(strValue, 2, 0);

            return (CSimpleEditActionResult)true;
        }
        /// <summary>
        /// Shows a logged value: after the value, (symbol, stored value) pairs are searched and the
        /// symbol of the first match shown. An unmatched numeric value from 1 to 9999 gets 40000
        /// added unless the id of the second item is above 2360; other numbers show unchanged.
        /// Non-numeric text throws inside the try, shows a message and leaves the result without a
        /// value.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool isInverterParameter = (a_data[1] as IBaseParameter).id > 2360;

            CDataManager dataLink = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex;
            try
            {

                dataLink.InitIterator();
                string sValue = dataLink.ExtractString();
                ITreeItem pLctEach = dataLink.GetItem();

                string _sTrace = sValue + ", ";
                int iCount = dataLink.GetCount();
                _sTrace = _sTrace + iCount.ToString() + ", ";
                iCount -= 2;
                string sSymbol, sLabel;
                string _cnv = string.Empty;
                sLabel = sSymbol = _cnv;
                bool found = false;
                while (iCount >= 2)
                {
                    sSymbol = dataLink.ExtractString();
                    sLabel = dataLink.ExtractString();
                    _sTrace = _sTrace + "(" + sSymbol + ", " + sLabel + "), ";
                    _cnv = sLabel;
                    if (String.Compare(_cnv, sValue) == 0)
                    {
                        found = true;
                        break;
                    }
                    iCount -= 2;
                }
                if (found)
                {
                    result.Value = sSymbol;
                }
                else
                {
                    int iWert = Convert.ToInt32(sValue);

                    if (iWert > 0 && iWert < 10000 && !isInverterParameter)
                    {
                        iWert = iWert + 40000;
                        result.Value = string.Format("{0}", iWert);
                    }
                    else
                    {
                        result.Value = string.Format("{0}", iWert);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return result;
        }
        /// <summary>
        /// Reverse lookup as in ConvertVorrangToRaw: the second string of the first pair whose
        /// first string equals the value, or the value itself; the list must be the value followed
        /// by whole pairs.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();
            int iCount = dataLink.GetCount();
            iCount--;
            string strToFind, strNewValue;
            string strVal1 = "";
            strVal1 = strNewValue = strToFind = "";
            bool found = false;
            while (iCount != 0)
            {
                strToFind = dataLink.ExtractString();
                strNewValue = dataLink.ExtractString();
                strVal1 = strToFind;
                if (String.Compare(strVal1, strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            if (found)
            {
                strValue = strNewValue;

            }
            return strValue;
        }
        /// <summary>
        /// Sorts the ten logged values in ascending order, writes them back to their items and
        /// writes to the eleventh item a hex string of the sorted values with bytes swapped. Each
        /// value is cut to 16 bits. Example: 40005 is 0x9C45 and contributes "459C"; ten values
        /// make 40 hex digits. PostEditLogArray_200 reads that string back.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager dataLink = new CDataManager(a_data);

            int i;
            ushort[] anLogData = new ushort[10];
            dataLink.InitIterator();
            for (i = 0; i < anLogData.Length; i++)
            {
                anLogData[i] = (ushort)dataLink.ExtractInt();
            }
            Array.Sort(anLogData);
            dataLink.MoveIterator(-10);
            string strValue = string.Empty;
            string strPart = string.Empty;
            for (i = 0; i < anLogData.Length; i++)
            {
                int temp = anLogData[i];
                // Only the hex text is byte-swapped; the items themselves receive the sorted
                // values unswapped.
                temp = ((temp & 0xff) << 8) | ((temp & 0xff00) >> 8);
                dataLink.AddString(anLogData[i], 2, 0);
                strPart = string.Format("{0:X4}", temp);
                strValue += strPart;
            }
            dataLink.AddString(strValue, 2, 0);
            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Inverse of PostEditLogValue_200: the hex string in the first item is split into bytes,
        /// unused bytes stay 0xff, and each byte pair is written little-endian as one value to the
        /// following items, so "459C" gives 0x45, 0x9C and thus 40005. The string may hold at most
        /// 40 hex digits; an odd trailing byte is not written. The string is then written back to
        /// the first item.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] abLogData = new byte[20];
            char[] acOrt = new char[3];

            CDataManager dataLink = new CDataManager(a_data);

            dataLink.InitIterator();
            string strValue = dataLink.ExtractString();
            int iMess = abLogData.Length;
            Utility.FillArray1<byte>(abLogData, 0xff);
            int iValueCnt = strValue.Length / 2;
            for (i = 0; i < iValueCnt; i++)
            {
                string strPart = strValue.Substring(i * 2, 2);
                abLogData[i] = Convert.ToByte(strPart, 16);
            }
            for (i = 0; i < (iValueCnt / 2); i++)
            {
                dataLink.AddString((UInt16)(abLogData[i * 2] | (abLogData[i * 2 + 1] << 8)), 2, 0);
            }
            dataLink.InitIterator();
            dataLink.AddString(strValue, 0, 1);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Checks the device id read against 5576. Ids below 200 are read as their hex digits taken
        /// as decimal plus 5500: 118 is 0x76, giving 76 + 5500 = 5576; an id whose hex form
        /// contains a letter makes Int32.Parse throw. A match returns true. In configuration mode,
        /// offline and not on the memory-module protocol, the user may continue anyway; otherwise
        /// an error naming both ids is shown and false returned.
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            string strt, strx;
            strt = strx = string.Empty;
            int iID;

            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            iID = dataLink.ExtractInt();
            string sName = dataLink.ExtractString();
            if (iID < 200)
            {
                string sIDvon6000 = iID.ToString("X");
                iID = Int32.Parse(sIDvon6000) + 5500;
            }

            IOperatingMode _OperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action _Action = _OperatingMode.getAction();
            // Configuration mode is read as bit 2048 of the action value.
            bool ConfigMode = ((int)_Action & 2048) != 0;

            IApplicationRemoteControl _RemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnlineMode = _RemoteControl.isOnlineMode;

            // checkName is false when the current protocol table is named "Speichermodul", which
            // leads to the error message instead of the continue dialog.
            int iActProtocol = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;

            bool checkName = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iActProtocol].protocolName != "Speichermodul";

            if (5576 == iID) return (CSimpleActionResult)true;
            else if (ConfigMode && checkName && !isOnlineMode)
            {
                try
                {
                    CWPFLanguageResourceManager _SdcLanguageRessource = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    _SdcLanguageRessource.setLanguage(a_applicationInfo.language);
                    // Resource texts hold the literal text \r\n, which is turned into real line
                    // breaks; the second button is preselected, and any answer but the first
                    // returns false.
                    int isFromDevice = (CommonWPFControls.CMessageBox.Show(_SdcLanguageRessource.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), _SdcLanguageRessource.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                        a_applicationInfo.applicationTitle, new string[] { _SdcLanguageRessource.getString("strContinueButton"), _SdcLanguageRessource.getString("strCancelButton") }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1) ? 0 : 1;
                    if (isFromDevice == 0)
                    {
                        return (CSimpleActionResult)true;
                    }
                    else
                        return (CSimpleActionResult)false;
                }
                catch (Exception)
                {
                    return (CSimpleActionResult)false;
                }
            }
            else
            {
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strt);
                strx = String.Format(strt, sName, iID, 5576);
                CommonWPFControls.CMessageBox.Show(strx, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// For id 216, replaces the item's text by the part after the first "..": "20..120" becomes
        /// "120". Without ".." or for other ids nothing changes.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
        IList<IDelayedOperation> a_delayedOperation)
        {
            int iID;
            CDataManager dataLink = new CDataManager(a_data);
            dataLink.InitIterator();
            iID = dataLink.ExtractInt();
            string hilfString = dataLink.ExtractString();
            if (iID == 216)
            {
                int pos = hilfString.IndexOf("..");

                if (!(pos == -1))
                {
                    string hilfString1 = hilfString.Substring(pos + 2);

                    dataLink.InitIterator();
                    // Text anstelle von Integer einfügen
                    dataLink.AddString(hilfString1, 0, 16389);
                }
            }
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen: the image kind from the file's first byte, the
        /// 4096-byte image (null on failure) and the read status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public Byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft = 1,   // Abbild zu alt
            SonstigerFehler = 2,
        }

        /// <summary>
        /// Values 0, 1 and 2 match the first byte of the image file.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross,
            Direktverbindung,
        }

        /// <summary>
        /// Restricts BinaryFormatter to the byte array of an image file and the Dictionary&lt;int,
        /// byte&gt; of the conversions file; a Dictionary's serialized form also names its comparer
        /// and KeyValuePair entries, so those types must resolve too. Other types throw
        /// SerializationException, which the two readers treat as a failed read.
        /// </summary>
        private sealed class AbbildSerializationBinder : SerializationBinder
        {
            private static readonly HashSet<Type> s_erlaubteTypen = new HashSet<Type>
            {
                typeof(byte[]),
                typeof(Dictionary<int, byte>),
                typeof(KeyValuePair<int, byte>),
                typeof(KeyValuePair<int, byte>[]),
                EqualityComparer<int>.Default.GetType()
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType with throwOnError false yields null for unknown names, which then
                // fails the set check.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && s_erlaubteTypen.Contains(type))
                    return type;
                throw new SerializationException("Unerwarteter Typ: " + typeName);
            }
        }

        /// <summary>
        /// Reads the controller image that another component leaves in the local application data
        /// folder. The file is used only if it was written less than 70 seconds ago; an older file
        /// gives ZeitstempelFehlerhaft and a null image. A missing file reports SonstigerFehler
        /// with a null image.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string strPathConnection = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
                                       + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler stSpeicherabbildRegler;
            stSpeicherabbildRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
            stSpeicherabbildRegler.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] innererAbbuch = null;
            stSpeicherabbildRegler.anSpeicherabbild = innererAbbuch;

            if (File.Exists(strPathConnection))
            {
                FileInfo theInfo = new FileInfo(strPathConnection);
                if ((DateTime.Now - theInfo.LastWriteTime).TotalSeconds < 70)
                {
                    innererAbbuch = new byte[4097];
                    FileStream fs = new FileStream(strPathConnection, FileMode.Open);
                    try
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new AbbildSerializationBinder();
                        innererAbbuch = (byte[])formatter.Deserialize(fs);
                        // Byte 0 gives the image kind, and a value other than 0, 1 or 2 keeps
                        // Direktverbindung. The rest is copied into a 4096-byte buffer: a shorter
                        // array leaves the tail zero, and the deserialized array must not exceed
                        // 4097 bytes for BlockCopy to fit.
                        switch (innererAbbuch[0])
                        {
                            case 0:
                                stSpeicherabbildRegler.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                stSpeicherabbildRegler.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                stSpeicherabbildRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }
                        stSpeicherabbildRegler.anSpeicherabbild = new byte[4096];
                        Buffer.BlockCopy(innererAbbuch, 1, stSpeicherabbildRegler.anSpeicherabbild, 0, innererAbbuch.Length - 1);
                    }
                    catch (SerializationException)
                    {
                        stSpeicherabbildRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    stSpeicherabbildRegler.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                stSpeicherabbildRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return stSpeicherabbildRegler;
        }
        // methods for reading, importing and use on stream files
        public static bool KonvertierungenSichern()
        {
            // Saves m_dKonvertierungen to Konvertierungen.bin in a folder under local application
            // data, creating the folder if needed and replacing an older file. Returns false only
            // on a SerializationException.
            bool bResult = true;

            string sStorePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
                            + "\\LandeBex\\TV4\\";
            if (!System.IO.Directory.Exists(sStorePath))
                System.IO.Directory.CreateDirectory(sStorePath);
            sStorePath = System.IO.Path.Combine(sStorePath, "Konvertierungen.bin");

            FileStream fs = new FileStream(sStorePath, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException)
            {
                bResult = false;
            }
            finally
            {
                fs.Close();
            }
            return (bResult);
        }
        /// <summary>
        /// Restores m_dKonvertierungen from that file. No file gives an empty dictionary and true;
        /// a file that fails to deserialize, or holds a type the binder rejects, gives null and
        /// false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bResult = true;

            m_dKonvertierungen = new Dictionary<int, byte>();
            string sStorePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
                                + "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (System.IO.File.Exists(sStorePath))

            {
                FileStream fs = new FileStream(sStorePath, FileMode.Open);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new AbbildSerializationBinder();
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs);
                }
                catch (SerializationException)
                {
                    m_dKonvertierungen = null;
                    bResult = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return (bResult);
        }
        /// <summary>
        /// Compares an image with its converted copy byte by byte over the first array's length,
        /// records each differing offset with its converted byte in m_dKonvertierungen and saves
        /// that table. Offsets 512 to 749, 355 to 358 and 1578 are ignored. Returns true when no
        /// other byte differs: a change only at 1578 gives true, while old[1000] = 5 with new[1000]
        /// = 7 gives false and the entry {1000: 7}. The second array must be at least as long as
        /// the first.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bXferResult = true;
            int i;
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            for (i = 0; i < AltesAbbild.Length; i++)
            {
                if (i >= 512 && i <= 749)
                {
                    // Feiertagsdaten sollen hier nicht betrachtet werden
                    continue;
                }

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
                            continue;
                    }
                    bXferResult = false;
                    m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                }
            }
            // Saved on every comparison, so when nothing differs the file holds an empty table.
            KonvertierungenSichern();
            return bXferResult;
        }
        /// <summary>
        /// Applies the recorded conversions to an image filled from the items and then runs
        /// ParameterWerteAuslesen on it. m_dKonvertierungen must not be null, so
        /// AbbilderVergleichen or a successful KonvertierungenLaden has to run first.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild abbildRegler = new RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, abbildRegler, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> xxx = m_dKonvertierungen.ElementAt(i);
                abbildRegler.aDatentraegerabbild[xxx.Key] = xxx.Value;
            }
            RENVOTIXAnbindung_260.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, abbildRegler, m_dbSPPTabelle);
        }
        /// <summary>
        /// Lists, in tree order, the parameters of an old XML database that have a communication
        /// item. _PARAMETER elements are indexed by ID; _TREE220 elements form a chain from ID "0"
        /// through Next ID, and each visited item from table _PARAMETER with READ or WRITE set and
        /// a non-empty communication item is added.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> newEntries = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lParameterDaten = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator NodeIt = nav.Select("/*/_PARAMETER");
            while (NodeIt.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry InkonsistentParameterDaten;
                InkonsistentParameterDaten = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator chilren = NodeIt.Current.SelectChildren(XPathNodeType.Element);
                while (chilren.MoveNext())
                {
                    if (String.Compare(chilren.Current.Name, "_SDC_KTSPP_260") == 0)
                    {
                        InkonsistentParameterDaten.communicationItem = chilren.Current.Value;
                    }
                    else if (String.Compare(chilren.Current.Name, "NameD") == 0)
                    {
                        InkonsistentParameterDaten.name = chilren.Current.Value;
                    }
                    else if (String.Compare(chilren.Current.Name, "ID") == 0)
                    {
                        InkonsistentParameterDaten.Id = chilren.Current.Value;
                    }
                }
                // A repeated parameter ID throws ArgumentException.
                lParameterDaten.Add(InkonsistentParameterDaten.Id, InkonsistentParameterDaten);
            }


            List<CMain.TreeItemStruct> lTreeItems = new List<CMain.TreeItemStruct>();
            doc = new XPathDocument(sPath);
            nav = doc.CreateNavigator();
            NodeIt = nav.Select("/*/_TREE220");
            while (NodeIt.MoveNext())
            {
                CMain.TreeItemStruct treeItem;
                treeItem = new CMain.TreeItemStruct();
                XPathNodeIterator chilren = NodeIt.Current.SelectChildren(XPathNodeType.Element);
                while (chilren.MoveNext())
                {
                    if (String.Compare(chilren.Current.Name, "ID") == 0)
                    {
                        treeItem.sId = chilren.Current.Value;
                    }
                    if (String.Compare(chilren.Current.Name, "Item_x0020_ID") == 0)
                    {
                        treeItem.sItemId = chilren.Current.Value;
                    }
                    if (String.Compare(chilren.Current.Name, "Next_x0020_ID") == 0)
                    {
                        treeItem.sNextId = chilren.Current.Value;
                    }
                    if (String.Compare(chilren.Current.Name, "From_x0020_Table") == 0)
                    {
                        treeItem.sFromTable = chilren.Current.Value;
                    }
                    if (String.Compare(chilren.Current.Name, "READ") == 0)
                    {
                        treeItem.sRead = chilren.Current.Value;
                    }
                    if (String.Compare(chilren.Current.Name, "WRITE") == 0)
                    {
                        treeItem.sWrite = chilren.Current.Value;
                    }
                }
                lTreeItems.Add(treeItem);
            }
            TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry thisParameter;
            CMain.TreeItemStruct structItem;
            structItem = new CMain.TreeItemStruct();
            GetTreeItem("0", lTreeItems, out structItem);
            // The walk ends at an item without Next ID, which is itself not examined, or when an
            // id is not found, since GetTreeItem then returns a struct whose fields are null. The
            // chain must not loop back on itself.
            while (structItem.sNextId != null)
            {
                if (structItem.sFromTable == "_PARAMETER")
                {
                    // A missing READ or WRITE element leaves null, which differs from "", so such
                    // items count as set. An item id absent from _PARAMETER throws
                    // KeyNotFoundException.
                    if (structItem.sRead != "" || structItem.sWrite != "")
                    {
                        if (lParameterDaten[structItem.sItemId].communicationItem != "" && lParameterDaten[structItem.sItemId].communicationItem != null)

                        {
                            thisParameter = lParameterDaten[structItem.sItemId];
                            newEntries.Add(thisParameter);
                        }
                    }

                }
                GetTreeItem(structItem.sNextId, lTreeItems, out structItem);
            }
            return newEntries;
        }
        /// <summary>
        /// Linear search for the first tree item with the given ID; on a miss it returns false and
        /// a struct with all fields at their defaults.
        /// </summary>
        static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct curItem in listTreeItems)

            {
                if (curItem.sId == sID)
                {
                    stFoundItem = curItem;
                    return true;
                }
            }
            CMain.TreeItemStruct stZero;
            stZero = new CMain.TreeItemStruct();
            stFoundItem = stZero;
            return false;
        }
        /// <summary>
        /// Joins the analog-input entries before the first 0xff with ";": {3, 7, 0xff, …} gives
        /// "3;7", and a list starting with 0xff gives an empty string.
        /// </summary>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string sResult = "";
            int inputIndex = 0;
            while (inputIndex < 16 && m_anAAInputList[inputIndex] != 0xff)
            {
                if (inputIndex != 0) sResult += ";";
                sResult += m_anAAInputList[inputIndex].ToString();
                inputIndex++;
            }
            return (sResult);
        }

    }
}
