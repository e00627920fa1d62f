/*
 * Static action handlers and converters for one controller configuration. They read and write
 * parameter tree items through a CDataManager cursor, or build a register image (Reglerabbild)
 * from the tree, let RENVOTIX_250 routines recompute interlocks, cold-start values or version
 * conversions, and import the result back into the tree. A lookup table parsed from an XML file,
 * built lazily by SPPDictionaryErzeugen, is passed to the image builds and imports.
 * UpdateAfterUpload_200 dispatches on the current action and then packs the whole image into
 * parameter 9999. Static fields carry state between calls: m_bVerriegelungenBerechnen lets a
 * handler that already updated the tree make the next interlock pass skip once,
 * m_bEventVorLadenAbgeschlossen splits a file load into a preparing and a processing call, and
 * m_dKonvertierungen holds the byte differences found by AbbilderVergleichen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.XPath;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;

using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcMemoryModuleKT; // die neue LayerDLL
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.GalvaVio;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xxGUIs;
using TrovisDllGemeinsameKlassen;
using MessageBox = System.Windows.MessageBox;

namespace IXRIRIO.Trovis5576_TV4
{
    public static class CConfiguration_250
    {
        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        public static short[] anFBNrSegment = { 0, 0, 24,168,48, 72, 96,120,144,192 };

        /// <summary>
        /// Name of the XML table file that SPPDictionaryErzeugen opens from the parent of the
        /// module directory it is given.
        /// </summary>
        public static string m_strDataBase = "KTSPP5576.xml";
        public static string m_strTable = "SSP_SPP_5576_250";

        /// <summary>
        /// Time of the last online device read in PreReadDirectoryOnline. Starting at
        /// DateTime.MinValue means the first online call sees far more than the 60 seconds it waits
        /// for, so that call reads from the device.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;

        /// <summary>
        /// One-shot skip switch for the interlock pass in UpdateAfterUpload_200. FB_Aendern,
        /// Anlage_Aendern, FB_Parameter_Aendern, PA_Parameter_Aendern and some branches of
        /// UpdateAfterUpload_200 clear it after importing their own image. The next offline pass
        /// then skips its own rebuild and sets the switch back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        public static bool m_bConversionOnlineEntscheidung = false;       // wird nur genau einmal durchlaufen: user selection online conversion
        /// <summary>
        /// Read only by PreReadDirectoryOnline. Both UpdateAfterUpload_200 and
        /// PreReadDirectoryOnline set it to false when the stored image cannot be read.
        /// </summary>
        public static bool m_bConversionOnline = true;                    // gespeicherte Entscheidung, ob online getauscht werden soll

        /// <summary>
        /// SPP table keyed by the numeric SPP_ID of each XML row. It stays null until
        /// SPPDictionaryErzeugen runs, which UpdateAfterUpload_200 and GetDefaultValue trigger on
        /// first use. The other handlers that pass it to the image builders rely on one of those
        /// having run first.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Reverse index from the Position value of a row to the SPP ids that share that position,
        /// in XML order. For example, rows with ids 10 and 11 both at position 600 give 600 with
        /// the list 10, 11.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Byte overrides found by AbbilderVergleichen, keyed by image offset and holding the
        /// converted byte. They are saved by KonvertierungenSichern, reloaded by
        /// KonvertierungenLaden and applied by KonvertierungenDurchfuehrenOnlineModus. The field is
        /// set to null for a new device and after a failed load.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values per parameter id. It is filled on the first GetDefaultValue call
        /// and then kept for the rest of the process.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// For these six ids, GetDefaultValue uses these defaults instead of the cold-start value.
        /// For example, id 10020 yields "50" whatever the cold-start image holds.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>() {
                { 10018, "10" },
                { 10020, "50" },
                { 10021, "10" },
                { 10023, "50" },
                { 10024, "10" },
                { 10026, "50" },
                };

        /// <summary>
        /// UpdateAfterUpload_200 flips this on each LoadFile action. False means the coming call is
        /// the preparing pass that marks the indicator item; true means it is the pass that
        /// processes the loaded file.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;    // indicator if these events are already called once so that the reading operation is
        public static bool m_bGeladeneDateiFormat422 = false;        // wird die aktuell geladene Datei im Format 422 abgespeichert
        public static bool m_bFileToLoad = false;                    // indicator if LoadFile() is executed (IXRIRIO side) or if a VLK-file is loaded (TV4 side)

        /// <summary>
        /// Up to 14 input numbers, copied from the image globals after several image imports. The
        /// value 255 ends the list, so the all-255 start value reads as an empty list in
        /// GetAAFunctionRange.
        /// </summary>
        public static byte[] m_anAAInputList = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen: the image kind taken from the stored first byte,
        /// the image bytes and a status. Whenever the status is not AllesOK, anSpeicherabbild is
        /// null, and callers replace the image before using it.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// Outcome of reading the stored image: success, a file whose last write is 70 seconds old
        /// or more (ZeitstempelFehlerhaft), or a missing or undeserializable file
        /// (SonstigerFehler).
        /// </summary>
        public enum StatusAbbildAuslesen : int
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft = 1,
            SonstigerFehler = 2,
        }

        /// <summary>
        /// Image kind. The values 0, 1 and 2 match the first byte of the stored file; any other
        /// first byte leaves Direktverbindung.
        /// </summary>
        public enum TypDatenabbild : int
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2,
        }

        /// <summary>
        /// Builds m_dbSPPTabelle and m_dbEEAdrSPPIds from the XML table above the module directory.
        /// Each selected row becomes one DB_ENTRY built from its known child elements. Its type is
        /// split at the first colon into type and subtype, and the entry is added under its numeric
        /// SPP_ID and grouped by its position. Convert.ToInt32 and Convert.ToBoolean throw on text
        /// they cannot parse, which stops the build part way.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // Appending a parent step makes the file come from the directory above sPath: for a
            // module directory D, the file opened is D\..\ followed by m_strDataBase.
            String sPath2 = sPath + "\\..\\";
            XPathDocument doc = new XPathDocument(sPath2 + m_strDataBase);
            XPathNavigator Navigator = doc.CreateNavigator();
            // Selects every row element of this name directly under the root element. Rows under
            // any other element name are not read.
            XPathNodeIterator Nodes = Navigator.Select("/_KTSPP5576/SSP_SPP_5576_250");

            // zuerst die SPP-Tabelle anlegen
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            // Together with the reset of the SPP table just before, this makes a repeated call
            // start both tables empty. Rows are therefore not added twice, and the Add calls below
            // do not throw on keys left from an earlier run.
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (Nodes.MoveNext())
            {
                DB_ENTRY DBEntry = new DB_ENTRY();
                // Only element children are visited, so text or comment nodes between them never
                // reach the name checks.
                XPathNodeIterator Children = Nodes.Current.SelectChildren(XPathNodeType.Element);

                while (Children.MoveNext())
                {
                    // Names are compared with String.Compare, which is case-sensitive. An element
                    // matching none of these names is skipped, and a field whose element is
                    // missing keeps the DB_ENTRY default.
                    if (String.Compare(Children.Current.Name, "Position") == 0)
                    {
                        DBEntry.nPos = Convert.ToInt32(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Typ_SPP") == 0)
                    {
                        DBEntry.strType = Children.Current.Value;
                    }
                    else if (String.Compare(Children.Current.Name, "Online-Read") == 0)
                    {
                        DBEntry.bOnlineRead = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Offline-Read") == 0)
                    {
                        DBEntry.bOfflineRead = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Online-Write") == 0)
                    {
                        DBEntry.bOnlineWrite = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Offline-Write") == 0)
                    {
                        DBEntry.bOfflineWrite = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Online-Reset") == 0)
                    {
                        DBEntry.bOnlineReset = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "SPP_ID") == 0)
                    {
                        DBEntry.strSPP_ID = Children.Current.Value;
                    }
                    else if (String.Compare(Children.Current.Name, "ID") == 0)
                    {
                        DBEntry.strID = Children.Current.Value;
                    }
                    else
                    {
                        // ignore it
                    }
                }

                // Splits on the first colon only: "A:B" gives type "A" and subtype "B", "A:B:C"
                // gives "A" and "B:C", and "A" gives an empty subtype.
                int iIndex = DBEntry.strType.IndexOf(':');

                if (iIndex == -1)
                {
                    DBEntry.strSubType = "";
                }
                else
                {
                    DBEntry.strSubType = DBEntry.strType.Substring(iIndex + 1);
                    DBEntry.strType = DBEntry.strType.Substring(0, iIndex);
                }

                // SPP_ID must be numeric and unique. A second row with the same id makes
                // Dictionary.Add throw ArgumentException, leaving both tables holding only the
                // rows read so far.
                m_dbSPPTabelle.Add(Convert.ToInt32(DBEntry.strSPP_ID), DBEntry);

                // Rows sharing a Position value are collected in one list in XML order, so several
                // SPP ids can map to the same address.
                if (m_dbEEAdrSPPIds.ContainsKey(DBEntry.nPos))
                {
                    m_dbEEAdrSPPIds[DBEntry.nPos].Add(int.Parse(DBEntry.strSPP_ID));
                }
                else
                {
                    List<int> list = new List<int>();
                    list.Add(int.Parse(DBEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(DBEntry.nPos, list);
                }
            }
        }

        /// <summary>
        /// Parses an older-format table file, given by its full path, the same way as
        /// SPPDictionaryErzeugen. It keys the rows by the SPP_ID text, builds no position index and
        /// returns the table. The local variable hides the static field of the same name, so the
        /// static table is not touched.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator Navigator = doc.CreateNavigator();
            XPathNodeIterator Nodes = Navigator.Select("/_KTSPP5576/SSP_SPP_5576_250");

            // zuerst die SPP-Tabelle anlegen
            Dictionary<string, DB_ENTRY> m_dbSPPTabelle = new Dictionary<string, DB_ENTRY>();
            while (Nodes.MoveNext())
            {
                DB_ENTRY DBEntry = new DB_ENTRY();
                XPathNodeIterator Children = Nodes.Current.SelectChildren(XPathNodeType.Element);

                while (Children.MoveNext())
                {
                    if (String.Compare(Children.Current.Name, "Position") == 0)
                    {
                        DBEntry.nPos = Convert.ToInt32(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Typ_SPP") == 0)
                    {
                        DBEntry.strType = Children.Current.Value;
                    }
                    else if (String.Compare(Children.Current.Name, "Online-Read") == 0)
                    {
                        DBEntry.bOnlineRead = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Offline-Read") == 0)
                    {
                        DBEntry.bOfflineRead = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Online-Write") == 0)
                    {
                        DBEntry.bOnlineWrite = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Offline-Write") == 0)
                    {
                        DBEntry.bOfflineWrite = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "Online-Reset") == 0)
                    {
                        DBEntry.bOnlineReset = Convert.ToBoolean(Children.Current.Value);
                    }
                    else if (String.Compare(Children.Current.Name, "SPP_ID") == 0)
                    {
                        DBEntry.strSPP_ID = Children.Current.Value;
                    }
                    else if (String.Compare(Children.Current.Name, "ID") == 0)
                    {
                        DBEntry.strID = Children.Current.Value;
                    }
                    else
                    {
                        // ignore it
                    }
                }

                int iIndex = DBEntry.strType.IndexOf(':');

                if (iIndex == -1)
                {
                    DBEntry.strSubType = "";
                }
                else
                {
                    DBEntry.strSubType = DBEntry.strType.Substring(iIndex + 1);
                    DBEntry.strType = DBEntry.strType.Substring(0, iIndex);
                }

                // Keyed by the raw SPP_ID string, so "7" and "07" are different keys and no
                // numeric parse happens for the key.
                m_dbSPPTabelle.Add(DBEntry.strSPP_ID, DBEntry);
            }

            return m_dbSPPTabelle;
        }


        /// <summary>
        /// Reads the plant data from the tree items into a CObject5579_210 and applies the preset
        /// for the internal plant number when it differs from the previous one. It then recomputes
        /// plant behaviour plus CO and PA data and writes all of it back. Every step shares one
        /// CDataManager cursor passed by ref, so the order of the Extract and Update calls fixes
        /// which items each one sees. Any exception is caught and dropped, and the result is true
        /// either way.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                string dummy = string.Format("{0:d}", CGlobals.g_iUserLevel);

                CDataManager Data = new CDataManager(a_data);
                CObject5579_210 AnlagenObj = new CObject5579_210();

                // Welches Adapterlevel wird benutzt? da das am TV4 gesetzt wird
                AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                // Reads the common data first; the plant numbers tested below come from what this
                // call loaded.
                AnlagenObj.ExtractCommonData(ref Data);

                // Presets run only when the internal plant number changed. A number without a case
                // here, such as 14, changes nothing, and the code continues with the values
                // already read.
                if (AnlagenObj.conf.anlagen_nummer_intern != AnlagenObj.conf.anlagen_nummer_vorherige)
                {
                    switch (AnlagenObj.conf.anlagen_nummer_intern)
                    {
                        case 10: AnlagenObj.anlagen_vorgabe_10(); break;
                        case 11: AnlagenObj.anlagen_vorgabe_11(); break;
                        case 12: AnlagenObj.anlagen_vorgabe_12(); break;
                        case 13: AnlagenObj.anlagen_vorgabe_13(); break;
                        case 15: AnlagenObj.anlagen_vorgabe_15(); break;
                        case 16: AnlagenObj.anlagen_vorgabe_16(); break;
                        case 19: AnlagenObj.anlagen_vorgabe_19(); break;
                        case 20: AnlagenObj.anlagen_vorgabe_20(); break;
                        case 21: AnlagenObj.anlagen_vorgabe_21(); break;
                        case 22: AnlagenObj.anlagen_vorgabe_22(); break;
                        case 23: AnlagenObj.anlagen_vorgabe_23(); break;
                        case 30: AnlagenObj.anlagen_vorgabe_30(); break;
                        case 31: AnlagenObj.anlagen_vorgabe_31(); break;
                        case 32: AnlagenObj.anlagen_vorgabe_32(); break;
                        case 33: AnlagenObj.anlagen_vorgabe_33(); break;
                        case 35: AnlagenObj.anlagen_vorgabe_35(); break;
                        case 40: AnlagenObj.anlagen_vorgabe_40(); break;
                        case 41: AnlagenObj.anlagen_vorgabe_41(); break;
                        case 45: AnlagenObj.anlagen_vorgabe_45(); break;
                        case 100: AnlagenObj.anlagen_vorgabe_100(); break;
                        case 101: AnlagenObj.anlagen_vorgabe_101(); break;
                        case 110: AnlagenObj.anlagen_vorgabe_110(); break;
                        case 111: AnlagenObj.anlagen_vorgabe_111(); break;
                        case 112: AnlagenObj.anlagen_vorgabe_112(); break;
                        case 116: AnlagenObj.anlagen_vorgabe_116(); break;
                        case 119: AnlagenObj.anlagen_vorgabe_119(); break;
                    }
                }

                // Behaviour, CO and PA setup come after the preset, so they work on the preset
                // values.
                AnlagenObj.SetzeAnlagenFunktionsweise();
                AnlagenObj.setup_co_daten();
                AnlagenObj.setup_pa_daten();

                AnlagenObj.UpdateCommonData(ref Data);
                // Each of the 166 passes reads one value, jumps 165 further items, writes the
                // value there with AddString(value, 0, 2) and steps back 166. The count 166 and
                // the offsets 165 and -166 belong together; they must change together if the block
                // written by UpdateCommonData changes length.
                for (Int32 j = 0; j < 166; j++)
                {
                    string szWert = Data.ExtractString(); // bisher letzter Wert im struct Register, empfängt muss jedoch an erster Stelle kommen.
                    Data.MoveIterator(165);
                    Data.AddString(szWert, 0, 2);
                    Data.MoveIterator(-166);
                }

                AnlagenObj.UpdateConfData(ref Data);
                // The same rearrangement for the 90 items written by UpdateConfData, with 89 and
                // -90 as the matching offsets.
                for (Int32 j = 0; j < 90; j++)
                {
                    string szWert = Data.ExtractString(); // bisher letzter Wert im struct Prog_Anl, empfängt muss jedoch an erster Stelle kommen.
                    Data.MoveIterator(89);
                    Data.AddString(szWert, 0, 2);
                    Data.MoveIterator(-90);
                }

                // The four PA blocks and the sensor data follow one another in the tree's item
                // order, continuing from where the configuration block left the cursor.
                AnlagenObj.UpdatePA1Data(ref Data);
                AnlagenObj.UpdatePA2Data(ref Data);
                AnlagenObj.UpdatePA4Data(ref Data);
                AnlagenObj.UpdatePA5Data(ref Data);
                AnlagenObj.UpdateFuehlerData(ref Data);

                // The item after the sensor data carries a user level, which replaces the database
                // level set at the start before the tree items are updated.
                AnlagenObj.m_iUserLevel = Data.ExtractInt();

                AnlagenObj.UpdateTreeItems(ref Data);
            }
            catch (Exception)
            {
            }
            // A bool converts to the action result here. True is returned even when the catch
            // above swallowed an error.
            return true;
        }

        /// <summary>
        /// Runs the same preset and update chain as Set_Anlage_200 for data that was just read. It
        /// differs in three ways: no SetzeAnlagenFunktionsweise, no rearranging loops, and no
        /// catch, so exceptions reach the caller.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            string dummy = string.Format("{0}", CGlobals.g_iUserLevel); 

            CDataManager Data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();

            AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            AnlagenObj.ExtractCommonData(ref Data);

            if (AnlagenObj.conf.anlagen_nummer_intern != AnlagenObj.conf.anlagen_nummer_vorherige)
            {
                switch (AnlagenObj.conf.anlagen_nummer_intern)
                {
                    case 10: AnlagenObj.anlagen_vorgabe_10(); break;
                    case 11: AnlagenObj.anlagen_vorgabe_11(); break;
                    case 12: AnlagenObj.anlagen_vorgabe_12(); break;
                    case 13: AnlagenObj.anlagen_vorgabe_13(); break;
                    case 15: AnlagenObj.anlagen_vorgabe_15(); break;
                    case 16: AnlagenObj.anlagen_vorgabe_16(); break;
                    case 19: AnlagenObj.anlagen_vorgabe_19(); break;
                    case 20: AnlagenObj.anlagen_vorgabe_20(); break;
                    case 21: AnlagenObj.anlagen_vorgabe_21(); break;
                    case 22: AnlagenObj.anlagen_vorgabe_22(); break;
                    case 23: AnlagenObj.anlagen_vorgabe_23(); break;
                    case 30: AnlagenObj.anlagen_vorgabe_30(); break;
                    case 31: AnlagenObj.anlagen_vorgabe_31(); break;
                    case 32: AnlagenObj.anlagen_vorgabe_32(); break;
                    case 33: AnlagenObj.anlagen_vorgabe_33(); break;
                    case 35: AnlagenObj.anlagen_vorgabe_35(); break;
                    case 40: AnlagenObj.anlagen_vorgabe_40(); break;
                    case 41: AnlagenObj.anlagen_vorgabe_41(); break;
                    case 45: AnlagenObj.anlagen_vorgabe_45(); break;
                    case 100: AnlagenObj.anlagen_vorgabe_100(); break;
                    case 101: AnlagenObj.anlagen_vorgabe_101(); break;
                    case 110: AnlagenObj.anlagen_vorgabe_110(); break;
                    case 111: AnlagenObj.anlagen_vorgabe_111(); break;
                    case 112: AnlagenObj.anlagen_vorgabe_112(); break;
                    case 116: AnlagenObj.anlagen_vorgabe_116(); break;
                    case 119: AnlagenObj.anlagen_vorgabe_119(); break;
                }
            }
            AnlagenObj.setup_co_daten();
            AnlagenObj.setup_pa_daten();

            AnlagenObj.UpdateCommonData(ref Data);
            AnlagenObj.UpdateConfData(ref Data);
            AnlagenObj.UpdatePA1Data(ref Data);
            AnlagenObj.UpdatePA2Data(ref Data);
            AnlagenObj.UpdatePA4Data(ref Data);
            AnlagenObj.UpdatePA5Data(ref Data);
            AnlagenObj.UpdateFuehlerData(ref Data);

            AnlagenObj.m_iUserLevel = Data.ExtractInt();

            // The level just read from the data is replaced by the database level before
            // UpdateTreeItems runs.
            AnlagenObj.m_iUserLevel = AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            AnlagenObj.UpdateTreeItems(ref Data);

            return true;
        }

        /// <summary>
        /// Reloads the language file for the module directory when the database reports a language
        /// change. The sender must be an IBaseDatabase, or the cast throws InvalidCastException.
        /// UpdateAfterUpload_200 attaches this handler.
        /// </summary>
        public static void languageChangedEventHandler(Object sender, EventArgs e)
        {
            IBaseDatabase database = (IBaseDatabase)sender;
            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(),
                database.language);
        }

        /// <summary>
        /// Packs the whole controller image into parameter 9999 as a compressed string. The image
        /// is built from the tree, interlocks are recomputed and imported back into the tree, and
        /// then the bytes plus a header go through AppDatenaustausch.GetCompressedStringForAbbild.
        /// The LoadFile branch of UpdateAfterUpload_200 reads the same parameter back with
        /// GetAbbildFromCompressedString.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);

            // CompleteDevice erzeugen
            AppDatenaustausch.CompleteAbbildHeader Header = new AppDatenaustausch.CompleteAbbildHeader();
            // Header fields: the fixed device type 5576, the firmware version from parameter 2 and
            // the low serial word from parameter 3. The hardware version and the high serial word
            // are zero.
            Header.type= 5576;
            // In an unchecked context the int to UInt16 casts keep only the low 16 bits, so 65537
            // would become 1.
            Header.fwVersion = (UInt16)a_data[0].database.currentParameterTable.parameters[2].intValue;
            Header.hwVersion = 0;
            Header.serialLo = (UInt16)a_data[0].database.currentParameterTable.parameters[3].intValue;
            Header.serialHi = 0;

            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(Abbild.aDatentraegerabbild, Header);
        }

        /// <summary>
        /// Runs after an upload and dispatches on the action from the operating mode. A new device
        /// saves a cold-start image; Start wires events and, offline, loads cold-start values; a
        /// whole-device read merges the stored image and may convert its version; a memory-module
        /// read patches a few values; a file load runs in two calls. Other actions only rerun the
        /// interlock pass offline. Except for the early return in the Start branch, the method then
        /// refreshes parameter 9999, sets up the language once and clears a modified state that
        /// this call itself raised.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Remembered so that the end of the method can undo a modified state caused only by
            // the writes below.
            bool bWasModified = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();
            // Creates the directory for binary copies of loaded files if it is missing;
            // Directory.CreateDirectory also creates missing parent folders.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }
            TTV4Action action;
            bool readpara = false;
            // Builds the SPP table on first use; later calls reuse it.
            if (m_dbSPPTabelle == null) SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            try
            {
                // The operating mode and remote control come from additional values of the
                // application info. If one is missing or of another type, the cast or call throws
                // and the exception leaves through the catch below.
                IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int iLevel = operatingMode.getUserLevel();
                action = operatingMode.getAction();
                IApplicationRemoteControl o_IApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool IsOnline = (o_IApplicationRemoteControl).isOnlineMode;
                // New device: the stored conversions are dropped, and a cold-start image is saved
                // through KaltstartabbildAustausch.
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_250.RENVOTIXReglerKaltstart(ref Abbild);
                    GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(Abbild.aDatentraegerabbild);
                }


                // Start: the three handlers are attached with +=, so each Start action adds them
                // once more.
                if (action == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    bool surgeVersion = false;
                    // Reading a_data[0] throws when the list is empty. The method then returns
                    // true at once, skipping the offline load, the image for parameter 9999 and
                    // the language setup.
                    try
                    {

                        if (a_data[0].communicationItem != null)
                        {
                            surgeVersion = false;
                        }
                    }
                    catch (Exception)
                    {
                        surgeVersion = true;
                        return true;
                    }
                    // Offline start: the tree gets the cold-start values, and the input list is
                    // copied from the image globals for GetAAFunctionRange.
                    if (!IsOnline)
                    {
                        readpara = true;
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_250.RENVOTIXReglerKaltstart(ref Abbild);
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                        Abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                    }
                }
                else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // The whole-device command is used up here. A later Read or All action without
                    // a new command falls through to the last branch.
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                    // The image comes from the stored file, not from the tree;
                    // DatenabbildVonDateiAuslesen applies the 70-second freshness rule.
                    SpeicherabbildRegler DatenRegler = DatenabbildVonDateiAuslesen();

                    // eine Sicherheitsabfrage, wenn unverhofft doch vorher das zweite EEProm mit gelesen wurde.
                    int iFWVersion = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // For firmware below 132, byte 1578 of a good image is set to 131.
                    // AbbilderVergleichen ignores this offset, so this write never counts as a
                    // version difference.
                    if (DatenRegler.enStatus == StatusAbbildAuslesen.AllesOK && iFWVersion < 132)
                    {
                        DatenRegler.anSpeicherabbild[1578] = 131;
                    }

                    // The image array is replaced by the stored bytes. When the status is not
                    // AllesOK these are null, and the else branch below replaces the whole image.
                    Abbild.aDatentraegerabbild = DatenRegler.anSpeicherabbild;

                    if (DatenRegler.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild2 = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                        // For a direct connection the stored image is used as it is, with no
                        // cold-start merge and no import at this point.
                        if (DatenRegler.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                            // interne Amtsparameter und Schattenregister würden noch fehlen.
                        }
                        else
                        {
                            // SPP-Parameter und Uhrenwerte kommen aus der Datei
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild3 = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_250.RENVOTIXReglerKaltstart(ref Abbild3);
                            // Within the 238 bytes from 0x200 (offsets 512 to 749), these 21
                            // addresses keep the stored value and all others get the cold-start
                            // value. Offsets 512 to 749 are also the range AbbilderVergleichen
                            // leaves out.
                            List<int> ZuErhaltendeAdressen = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                            for (int j = 0; j < 238; j++)
                            {
                                int iOffset = 0x0200; // erstes SPP-SSP-Register
                                if (!ZuErhaltendeAdressen.Contains(j + iOffset))
                                {
                                    Abbild.aDatentraegerabbild[j + iOffset] = Abbild3.aDatentraegerabbild[j + iOffset];
                                }
                            }

                            if (DatenRegler.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                            {
                            }

                            // For the small memory module, the 152 bytes from 0x800 (2048 to 2199)
                            // also come from the cold start. They end exactly where the following
                            // copy starts at 0x898 (2200), and that copy of 1896 bytes runs to
                            // offset 4095, the end of a 4096-byte image.
                            if (DatenRegler.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // alle bisher von RENVOTIX ausgelesenen Werte beibehalten: Amtsparameter und SSP+SPP 2009
                                Buffer.BlockCopy(Abbild3.aDatentraegerabbild, 0x800, Abbild.aDatentraegerabbild, 0x800, 152);
                                // Konsequenz: sonstige Uhrenwerte sind zurückgesetzt
                            }

                            // 200 und aufwärts: die Werte von der Uhr sollen so beibehalten werden, wie sie sind
                            Buffer.BlockCopy(Abbild3.aDatentraegerabbild, 0x898, Abbild.aDatentraegerabbild, 0x898, 1896);
                            // The merged image is imported before the version check, so the tree
                            // holds the unconverted values if conversion is declined.
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                        }

                        // Abbild2 receives the same array, not a copy. Whether the comparison then
                        // finds differences depends on RENVOTIXVersionskonvertierung giving
                        // Abbild2 a different array.
                        Abbild2.aDatentraegerabbild = Abbild.aDatentraegerabbild;
                        RENVOTIX_250.RENVOTIXVersionskonvertierung(ref Abbild2);
                        // The comparison also rebuilds m_dKonvertierungen and saves it to file.
                        // The empty true branch means the versions already match and nothing more
                        // happens here.
                        if (AbbilderVergleichen(Abbild.aDatentraegerabbild, Abbild2.aDatentraegerabbild))
                        {
                        }
                        else
                        {
                            // Versionen passen nicht. Ob gewandelt werden soll, ist manchmal auch bereits entschieden (z.B. Online-Modus)
                            ITreeItem tiFW = a_data[0].database.currentParameterTable.parameters[2];
                            // The module version comes from the default of parameter 2: a default
                            // of "250" becomes 2.50, and the en-US culture keeps the dot as
                            // separator.
                            string szFW = tiFW.defaultValue;
                            szFW = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(szFW) / 100.0);
                            string szDialog = "";
                            string szDialogText = "";
                            string szDialogYesButton = "";
                            string szDialogNoButton = "";
                            CWPFLanguageResourceManager csLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            szDialog = csLang.getString("strVersionConversionCompatible");
                            szDialogText = csLang.getString("strVersionConversionCompatibleDesc");
                            szDialogYesButton = csLang.getString("strVersionConvertButton");
                            szDialogNoButton = csLang.getString("strCancelButton");
                            // The device version is read with BitConverter.ToInt16 at offset
                            // 0x0632 of the stored image and formatted the same way, so 248
                            // becomes "2.48".
                            string szFW2 = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToInt16(Abbild.aDatentraegerabbild, 0x0632) / 100.0);
                            bool bAskForConversion = false;
                            // If CMain.SameDecade returns false for the two numbers, the user
                            // decides in a dialog. Otherwise conversion follows without asking
                            // whenever the two numbers differ at all.
                            if(!CMain.SameDecade(BitConverter.ToInt16(Abbild.aDatentraegerabbild, 0x0632), int.Parse(tiFW.defaultValue)))
                            {
                                bAskForConversion = true;
                                // Only the first button, the convert button, keeps
                                // bAskForConversion true; any other dialog result clears it.
                                if (CMessageBox.Show(szDialog,
                                        szDialogText.Replace("$DEVICEVERSION$", szFW2).Replace("$MODULVERSION$", szFW),
                                        a_applicationInfo.applicationTitle, new string[] { szDialogYesButton, szDialogNoButton }
                                        , MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                {
                                    bAskForConversion = false;
                                }
                            }
                            else
                            {
                                bAskForConversion = (BitConverter.ToInt16(Abbild.aDatentraegerabbild, 0x0632) != int.Parse(tiFW.defaultValue));
                            }
                            
                            // Conversion accepted: the converted array becomes the image,
                            // interlocks are recomputed and imported, and the common interlock
                            // pass below is skipped once.
                            if (bAskForConversion)
                            {
                                Abbild.aDatentraegerabbild = Abbild2.aDatentraegerabbild;
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // The stored image could not be used. A fresh image replaces it, a message
                        // is shown, and online conversion is switched off.
                        Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager csLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string szTitel = "";
                        string szButtonOk = csLang.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref szTitel);
                        CMessageBox.Show(szTitel, szButtonOk, MessageBoxButtons.OK);

                        m_bConversionOnline = false;
                    }

                    // Common pass: rebuild the image from the tree, recompute interlocks and
                    // import them. If a branch above already did this, the switch is only reset
                    // for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
                        RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // After the read, parameters flagged with a lower limit are reset to their
                    // defaults.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {

                    // Memory-module read: for the six listed communication items, a value of "0"
                    // is replaced by "2". An exception on one item is ignored, and the loop
                    // continues with the next.
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                if (item.communicationItem == "178" || item.communicationItem == "181" || item.communicationItem == "184" ||
                                    item.communicationItem == "361" || item.communicationItem == "364" || item.communicationItem == "367")
                                {
                                    if (item.Value == "0") item.Value = "2";
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }

                else if (action == TTV4Action.LoadFile) // wird sowohl beim Laden aus TV4 als auch vom Backend kommend (LoadFile-Senden)
                {
                    // A file load arrives as two calls. The first marks the indicator item and
                    // suppresses the interlock pass; the second processes the loaded file.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;

                        foreach (ITreeItem item in a_data)
                        {
                            // Only the first item with this name is changed.
                            if (item.name == "NEUEVERSION432INDIKATOR")
                            {
                                item.Value = "10";       // 10- Timer Zeitstempel vom Kernel aus gelöscht so dass datei immer geladen wird
                                break;
                            }
                        }
                        // Marks the preparing pass as done, so the next LoadFile call takes the
                        // processing branch.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // Resets both switches. The following load then starts again with the
                        // preparing pass, and the interlock pass is on unless a branch below turns
                        // it off.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        // The loaded file is fetched as processed data, together with the list of
                        // ids it contains.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile Datei = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> sliste = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(Datei);

                        // A file holding only id 9999 carries a full compressed image, which is
                        // unpacked and imported directly.
                        if (sliste[0] == "9999" && sliste.Count == 1)
                        {
                            // DatenabbildÜberschreiben
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string szAbbild = (a_data[0].database.currentParameterTable.parameters[9999] as ITreeItem).Value;
                                byte[] anAbbild = GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString(szAbbild);
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                                // Copies the unpacked bytes to the start of a fresh image; more
                                // bytes than the image holds make Buffer.BlockCopy throw
                                // ArgumentException.
                                Buffer.BlockCopy(anAbbild, 0, Abbild.aDatentraegerabbild, 0, anAbbild.Length);
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                                // This image was imported with interlocks already, so the pass at
                                // the end of this branch is skipped.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {

                            // The indicator still holds "10" only if the preparing pass set it and
                            // the load did not overwrite it, which marks the file as format 422.
                            // The indicator is then restored to its default.
                            foreach (ITreeItem item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10")  // 10 heißt, es wurde eine Datei geladen
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }

                            // Erst die alten SPPs besorgen, da diese unter Umständen gebraucht werden 
                            // (nehme also nur das, was es im alten Format gibt)
                            if (m_bGeladeneDateiFormat422)
                            {
                                // Format 422: the old-layout SPP table and the parameter list of
                                // the loaded file are needed to rebuild the image from the file's
                                // own values.
                                List<string> listEditedItems = TrovisDllGemeinsameKlassen.LoadFile.GetListOfEditedItems(Datei);
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                                Dictionary<string, DB_ENTRY> test = null;
                                List<CommonFunctions.ParameterEntry> parameterListOfLoadedFile = null;
                                
                                // Files of version 200 and up use the old table and tree files in
                                // the module directory. Older files get theirs from
                                // CommonFunctions, based on the file's database and version.
                                // int.Parse throws on a non-numeric version.
                                if (int.Parse(Datei.version) >= 200)                                
                                {
                                    test = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    parameterListOfLoadedFile = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    test = CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), Datei.database, Datei.version);
                                    parameterListOfLoadedFile = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, Datei);
                                }

                                // wegen der bitweisen Flagvariablen: gibt es dieselbe Bitspalte für mehrere Parameter, so besorge die datenmenge der parameter, die common data bitcodiert beinhalten
                                List<string> bitVarId = new List<string>();
                                // Groups the file's parameters whose communication item contains
                                // '&' under that item with every '&' removed. For example, entries
                                // at indices 4 and 7 that both read "300&" end up under "300" with
                                // the list 4, 7.
                                Dictionary<string, List<int>> bitVarsOfIdDictionary = new Dictionary<string, List<int>>();
                                for (int i = 0; i < parameterListOfLoadedFile.Count; i++)
                                {

                                    if (parameterListOfLoadedFile[i].communicationItem.Contains('&')) // Datenaddresse ist bitcodiert
                                    {
                                        string cItem = parameterListOfLoadedFile[i].communicationItem.Replace("&", "");
                                        if (!bitVarId.Contains(cItem))
                                        {
                                            List<int> tmpList = new List<int>();
                                            tmpList.Add(i);
                                            bitVarId.Add(cItem);
                                            bitVarsOfIdDictionary.Add(cItem, tmpList);
                                        }
                                        else
                                        {
                                            bitVarsOfIdDictionary[cItem].Add(i);
                                        }
                                    }
                                }

                                // gibt es einen Widerspruch? (z.B. Ursprungsparameter ist 1, alle bit-Parameter := 0) -> dann nehme Wert des Ursprungsparameters
                                foreach (KeyValuePair<string, List<int>> pair in bitVarsOfIdDictionary)
                                {
                                    // Variables listed as consistent or inconsistent by
                                    // RENVOTIXAnbindung are handled there and skipped here.
                                    if (!(RENVOTIXAnbindung_250.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(pair.Key) || RENVOTIXAnbindung_250.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(pair.Key)))
                                    {
                                        // A group is left alone if the user edited any of its
                                        // members in the file.
                                        bool isItemEdited = false;
                                        for (int i = 0; i < pair.Value.Count; i++)
                                        {
                                            if (listEditedItems.Contains(parameterListOfLoadedFile[pair.Value[i]].Id))
                                            {
                                                isItemEdited = true;
                                                break;
                                            }
                                        }
                                        if (!isItemEdited) // wenn man den Parameter nicht selbst manipuliert hat ...
                                        {
                                            // All members must hold the same current value: 1, 1,
                                            // 1 match, while 1, 0, 1 do not. A group with one
                                            // member always matches because the loop body does not
                                            // run.
                                            bool isMatching = true;
                                            for (int i = 0; i < pair.Value.Count - 1; i++) // wenn davon alle übereinstimmen und der Originalparameter einen anderen Wert hat, so gilt der aus der Datei
                                            {
                                                if ((a_data[0].database.currentParameterTable.parameters[int.Parse(parameterListOfLoadedFile[pair.Value[i]].Id)] as ITreeItem).Value !=
                                                    (a_data[0].database.currentParameterTable.parameters[int.Parse(parameterListOfLoadedFile[pair.Value[i+1]].Id)] as ITreeItem).Value)
                                                {
                                                    isMatching = false;
                                                    break;
                                                }
                                            }

                                            // When the members match and the parameter whose id is
                                            // the group key holds another value, that parameter
                                            // takes the members' value. int.Parse needs numeric
                                            // ids, and an id missing from the parameter table
                                            // throws KeyNotFoundException.
                                            if (isMatching) {
                                                if ((a_data[0].database.currentParameterTable.parameters[int.Parse(pair.Key)] as ITreeItem).Value != (a_data[0].database.currentParameterTable.parameters[int.Parse(parameterListOfLoadedFile[pair.Value[0]].Id)] as ITreeItem).Value)
                                                {
                                                    (a_data[0].database.currentParameterTable.parameters[int.Parse(pair.Key)] as ITreeItem).Value = (a_data[0].database.currentParameterTable.parameters[int.Parse(parameterListOfLoadedFile[pair.Value[0]].Id)] as ITreeItem).Value;
                                                }
                                            }
                                        }
                                   }
                                }
                                
                                // Abbild der alten Datei anhand der SPP Tabelle erstellen und dann die Register ermitteln
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, parameterListOfLoadedFile, listEditedItems, Abbild, test);
                                // wenn die Datei älter als 200 ist: FW-Version von Hand eintragen, da diese nicht in der Datei mitgeliefert wird
                                if (int.Parse(Datei.version) < 200)
                                {
                                    // Files older than 200 carry no firmware version, so it is
                                    // copied in before the version conversion runs.
                                    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref Abbild, Datei);
                                    RENVOTIX_250.RENVOTIXVersionskonvertierung(ref Abbild);
                                }

                                // Interlocks and import for the rebuilt image; the pass below is
                                // then skipped.
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
                                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        // Loads that were neither a 9999 image nor format 422 rebuild the image
                        // from the tree values and copy the input list.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
                            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                            Abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                {


                    // Any other action: offline, the interlock pass runs unless a handler already
                    // did it; online, nothing changes here.
                    if (!IsOnline)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
                            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Abbild); // wegen sondereinstellungen auch berechnen
                            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }


                // Reached after all action branches except the early Start return, so parameter
                // 9999 matches the tree as this call left it.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // Language setup runs while the global language code is still empty. A failure to
                // attach the language handler is shown in a message box and does not stop the
                // method.
                if ((Trovis55xx.Globals.g_strLangCode == string.Empty))
                {

                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(),
                        a_applicationInfo.language);
                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message + ":\r\n" + e.StackTrace);
                    }
                }

                CGlobals.g_bUpdatingAfterUploading = true;
            
            }
            catch (Exception e)
            {
                throw e;
            }
            // Only a change from unmodified to modified made inside this call is undone; a
            // document that was modified before the call keeps its state.
            if (!bWasModified && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified()) // rücksetzen wieder,
                // da es durch ein "faules" Editieren kaputt geht (bei einem Anlagenkontrollwechsel wird z.B. das FB-Archiv geladen, obwohl unverändert)
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }

        /// <summary>
        /// Resets every IBaseParameter that has FlagLowerLimit set to its default value; other
        /// flags, such as FlagDisabled, do not exempt it.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem item in a_data)
            {
                if (item is IBaseParameter)
                {
                    if ((item.parameterFlags & TParameterFlags.FlagLowerLimit) == TParameterFlags.FlagLowerLimit)
                    {
                        item.Value = item.defaultValue;
                    }
                }
            }
        }

        // wird direkt vor dem Download ausgeführt; jedoch rufen es manchmal andere Funktionen auf auch wenn der Download
        // gar nicht ausgelöst wurde: beim Konfigurationswechsel von Temperatur- oder Fühlerpfadmode geht bspw. eine Meldung los, die
        // im Gerät was umswitchen will
        public static CSimpleActionResult CheckBeforeDownload_190(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Asks the user to confirm the download and returns false on cancel, leaving the data
            // untouched. On OK it writes the CO info bytes as hex text, copies nine values from a
            // mixer-dependent offset, and moves four-value groups to their target slots according
            // to five info bits. It also rewrites three hysteresis strings and cuts one value to a
            // byte. All positions are relative moves of one CDataManager cursor, so the tree's
            // item order must match these offsets.
            string strText = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strText);

            // OK maps to 0 and any other result to 1; the dialog opens with the second button as
            // default.
            int iSelectedButton = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strText, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2)==ProviderMessageBoxResultEx.Button1?0:1;
            if (iSelectedButton == 1) return false;

            bool     bWmitMischer = false;
            int i;
            float[] fs = new float[128];


            CDataManager data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();

            AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            AnlagenObj.ExtractCommonData(ref data);
            AnlagenObj.setup_co_daten();

            string szInfo;

            byte[][] anCO1Info = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // CO order of the hex text: CO1, CO2, CO4 to CO8, then CO3. PostEditFBArray_210
            // decodes in the same order, so both lists must change together.
            int[] nCONr = {CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 } ;
            for (i = 0; i < 8; i++)
            {
                Array.Copy(AnlagenObj.conf.info[nCONr[i]], anCO1Info[i], 3);
            }

            szInfo = string.Empty;
            // Writes 8 by 3 bytes as two uppercase hex digits each, 48 characters in all. Row i/3
            // and column i%3 walk the rows in order; for example, a first row 0x0A, 0xFF, 0x00
            // starts the text with "0AFF00".
            for (i = 0; i < 8*3; i++)
            {
                string szBuffer = string.Empty;
                szBuffer = string.Format("{0:X2}", anCO1Info[i/3][i%3]);
                szInfo += szBuffer;
            }
            // The hex text goes three items before the position where the preceding calls left the
            // cursor.
            data.MoveIterator(-3);
            data.AddString(szInfo);

            // jetzt der CO9 Rest
            szInfo = string.Empty;
            // The CO9 bytes reuse the first row. With i below 3, i/3 is always 0, so the text has
            // six characters.
            Array.Copy(AnlagenObj.conf.info[CGlobals.CO9], anCO1Info[0], 3);
            for (i = 0; i < 3; i++)
            {
                string szBuffer = string.Empty;
                szBuffer = string.Format("{0:X2}", anCO1Info[i/3][i%3]);
                szInfo += szBuffer;
            }
            data.AddString(szInfo);

            // Skips one item and writes 1 into the next.
            data.MoveIterator(1);
            data.AddString(1);

            // The nine values start 18 items ahead with a hot-water mixer and 9 without. After
            // reading them, moving back iMove + 9 returns to where the skip began, so they
            // overwrite the nine items there. With a mixer, items 18 to 26 are copied onto 0 to 8.
            bWmitMischer = AnlagenObj.WWmitMischer();

            int iMove = 0;
            if (bWmitMischer)
            {
                data.MoveIterator(18);
                iMove = 18;
            }
            else
            {
                data.MoveIterator(9);
                iMove = 9;
            }

            // zur Sicherheit alle lesen ...
            for(i = 0; i < 9; i++ ) fs[i] = (float)data.ExtractFloat();

            data.MoveIterator(-iMove-9);

            // und alle gelesenen im Gerät beibehalten, im Abbild müssen sie natürllich abgeändert werden
            for (i = 0; i < 9; i++) data.AddString(fs[i]);


            // Skips 18 items to the four-value groups. Groups at relative offsets 0, 4, 8, 12 and
            // 16 are sources, 20 and 24 are targets, and each branch below moves back to offset 0
            // when done.
            data.MoveIterator(18);
            bool bAenderung1 = false, bAenderung2 = false, bAenderung3 = false, bAenderung4 = false, bAenderung5 = false;

            bAenderung1 = AnlagenObj.GetInfo(CGlobals.CO5,10);
            bAenderung2 = AnlagenObj.GetInfo(CGlobals.CO5,11);
            bAenderung3 = AnlagenObj.GetInfo(CGlobals.CO5,13);
            bAenderung4 = AnlagenObj.GetInfo(CGlobals.CO6,11);
            bAenderung5 = AnlagenObj.GetInfo(CGlobals.CO6,12);

            // The first target takes offset 0 when CO5 bit 10 is set, otherwise offset 16 when CO6
            // bit 12 is set. Offset 8 replaces it below when CO5 bits 11 and 13 are both set.
            if (bAenderung1) // kommt immer vor bAenderung2 - hat also Priorität
            {
                for(i = 0; i < 4; i++)   fs[i] = (float)data.ExtractFloat();
                data.MoveIterator(-4);
            }
            else if (bAenderung5) // kommt immer vor bAenderung4 - hat also Priorität
            {
                data.MoveIterator(4*4);
                for(i = 0; i < 4; i++)   fs[i] = (float)data.ExtractFloat();
                data.MoveIterator(-4*5);
            }

            // The second target takes offset 4 when CO5 bit 11 is set, otherwise offset 12 when
            // CO6 bit 11 is set.
            if (bAenderung2)
            {
                data.MoveIterator(4);
                for(i = 0; i < 4; i++)   fs[i+4] = (float)data.ExtractFloat();
                data.MoveIterator(-8);

                if (bAenderung3)
                {
                    data.MoveIterator(8);
                    for(i = 0; i < 4; i++)   fs[i] = (float)data.ExtractFloat();
                    data.MoveIterator(-12);
                }
            }
            else if (bAenderung4)
            {
                data.MoveIterator(4*3);
                for(i = 0; i < 4; i++)   fs[i+4] = (float)data.ExtractFloat();
                data.MoveIterator(-4*4);
            }

            // The first target, offsets 20 to 23, is written when one of its source bits was set;
            // the move back of 24 returns to offset 0.
            if (bAenderung1 || bAenderung5 || bAenderung3)
            {
                data.MoveIterator(20);
                for(i = 0; i < 4; i++)   
                {
                    data.AddString(fs[i]);
                }
                data.MoveIterator(-4*6);
            }

            // The second target, offsets 24 to 27, is written the same way, returning by 28.
            if (bAenderung2 || bAenderung4)
            {
                data.MoveIterator(24);
                for(i = 0; i < 4; i++)   
                {
                    data.AddString(fs[i+4]);
                }
                data.MoveIterator(-4*7);
            }

            // Offsets 28 to 30 hold three hysteresis strings. Each is rewritten in place in upper
            // case with 'P' turned into a comma, so "2p5" becomes "2,5".
            data.MoveIterator(28);
            for(i = 0; i < 3; i++) // das hintere der Hysteresen
            {
                string beh = data.ExtractString();
                beh = beh.ToUpper();
                beh = beh.Replace('P', ',');
                data.MoveIterator(-1);
                data.AddString(beh);
            }

            // Of the two following integers, the first is cut to its low byte and written back to
            // the first slot; for example, 300 becomes 44.
            int iErstesByteS1 = data.ExtractInt();
            int iErstesByteS2 = data.ExtractInt();
            int iErstesByte = (byte)iErstesByteS1;
            data.MoveIterator(-2);

            data.AddString(iErstesByte);

            return true;

        }

        public static CSimpleActionResult PostReadVersion(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Checks the last user value against a range read from the same data. The value is
            // first copied to the second item. If it lies outside the minimum and maximum, the
            // first item is reset to the default of a_data[0], or to 0 if that default is not an
            // integer. For example, minimum 1, maximum 3 and a last value of 5 lead to the reset;
            // both outcomes return true.
            CDataManager data = new CDataManager(a_data);
            int iLastUser = data.ExtractInt();
            int iUser = data.ExtractInt();
            int iMinValue = data.ExtractInt();
            int iMaxValue = data.ExtractInt();
            int iWaferValue = data.ExtractInt();
            
            data.InitIterator();
            data.MoveIterator(1);
            data.AddString(iLastUser);


            if (iLastUser < iMinValue || iLastUser > iMaxValue)
            {
                Int32.TryParse(a_data[0].defaultValue, out iLastUser);
                data.InitIterator();
                data.AddString(iLastUser);

                return true;
            }
            else
            {
                return true;
            }
        }


        // XMLeditfbArray = _FB248  wegen FB
        public static CSimpleActionResult PostEditFBArrayEx_210(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Takes hex text from item 334 and decodes up to five rows of three bytes; the first
            // row becomes the CO9 info. It then rewrites the function bits of CO1, CO2, CO4 to CO7
            // and CO9 from the start of the data, each preceded by EnableLock with the negated
            // state. After skipping five items it writes sensor data and, when online,
            // configuration data. The online state comes from the remote control.
            int i;

            byte[][] UWArray = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] cArray = new char[3];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();

            AnlagenObj.ExtractCommonData(ref data);

            data.InitIterator();
            data.MoveIterator(334);

            bool bOnlineMode;

            string onlineString = data.ExtractString();
            int iKonflikt = data.ExtractInt();

            IApplicationRemoteControl o_IApplicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnlineMode = (o_IApplicationRemoteControl).isOnlineMode;

            // setzt gewandeltes ex-ana-Array neu 
            // (inkl. auto-wandeln der alten Sonder-x-ex für Default - und Min- Max-Werten ausserhalb TreeItem)
            // - muss umgestellt werden wegen ADDITIONAL DATA des TreeItem
            int nCnt = UWArray.Length * UWArray[0].Length;
            // The array is zero-filled first, so bytes beyond the end of the text stay 0.
            Utility.FillArray2<byte>(UWArray, 0, 5, 3);

            // Two hex digits make one byte, and an odd last digit is dropped, so "0AFF0" decodes
            // as 0x0A, 0xFF. Thirty-two or more digits reach a sixth row and throw
            // IndexOutOfRangeException.
            int nCntE = onlineString.Length / 2;
            for (i = 0; i < nCntE; i++)
            {
                string sub = onlineString.Substring(i * 2, 2);
                UWArray[i / 3][i % 3] = Convert.ToByte(sub, 16);
            }

            // erhaltene Daten in AnlagenObj abspeichern 
            Array.Copy(UWArray[0], AnlagenObj.conf.info[CGlobals.CO9], 3);
            AnlagenObj.setup_co_daten();

            // Daten nachtragen
            data.InitIterator();

            // FB-Daten von der Kundenversion komplett ins Gerät übertragen
            
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                // Each loop writes one item per function index in its range, in this order. The
                // ranges fix how many items each CO takes, so they must match the tree layout.
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO1, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO1, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO2, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO2, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO4, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO4, i));
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO5, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO5, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO6, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO6, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO7, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO7, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO9, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO9, i));
            }


            // Skips five items between the function bits and the sensor data.
            data.MoveIterator(5);

            AnlagenObj.UpdateFuehlerData(ref data);

            if (bOnlineMode)
            {
                AnlagenObj.UpdateConfData(ref data);
            }
            return true;
        }

        // XMLeditfbArray = _FB248  wegen FB
        public static CSimpleActionResult PostEditFBArray_210(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Works like PostEditFBArrayEx_210, with two differences: it decodes up to eight rows
            // into CO1, CO2, CO4 to CO8 and CO3, and it takes the online flag from the integer
            // after the hex text, not from the remote control. The row order is the one
            // CheckBeforeDownload_190 writes, so text produced there decodes back to the same COs.
            int i;

            byte[][] UWArray = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] cArray = new char[3];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();
            
            AnlagenObj.ExtractCommonData(ref data);

            data.InitIterator();
            data.MoveIterator(334);

            bool bOnlineMode;

            string onlineString = data.ExtractString();
            bOnlineMode = (data.ExtractInt() != 0);



            // setzt gewandeltes ex-ana-Array neu 
            // (inkl. auto-wandeln der alten Sonder-x-ex für Default - und Min- Max-Werten ausserhalb TreeItem)
            // - muss umgestellt werden wegen ADDITIONAL DATA des TreeItem
            int nCnt = UWArray.Length * UWArray[0].Length;
            Utility.FillArray2<byte>(UWArray, 0, 8, 3);

            int nCntE = onlineString.Length / 2;
            for (i = 0; i < nCntE; i++)
            {
                string sub = onlineString.Substring(i * 2, 2);
                // Up to 48 digits fill 24 bytes. Fifty or more digits throw
                // IndexOutOfRangeException, and a non-hex digit makes Convert.ToByte throw
                // FormatException.
                UWArray[i / 3][i % 3] = Convert.ToByte(sub, 16);
            }

            // erhaltene Daten in AnlagenObj abspeichern 
            int[] nCONr = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(UWArray[i], AnlagenObj.conf.info[nCONr[i]], 3);
            }
            AnlagenObj.setup_co_daten();

            // Daten nachtragen
            data.InitIterator();

            // FB-Daten von der Kundenversion komplett ins Gerät übertragen
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO1, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO1, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO2, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO2, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO4, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO4, i));
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO5, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO5, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO6, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO6, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO7, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO7, i));
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                data.EnableLock(!AnlagenObj.GetState(CGlobals.CO9, i));
                data.AddString(AnlagenObj.GetInfoInt(CGlobals.CO9, i));
            }

            data.MoveIterator(5);

            AnlagenObj.UpdateFuehlerData(ref data);

            if (bOnlineMode)
            {
                AnlagenObj.UpdateConfData(ref data);
            }

            return true;
        }

        // FB-Array* = _FBARRAY, _FBARRAYSTD  FBFeld

        public static CSimpleActionResult PostEditAnaBin(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Merges a selection number into a flag word and stores the result both in the second
            // item and in CGlobals.g_intSonderFlags_200. A nonzero number is ORed in, so 4 with
            // flags 0x21 gives 0x25. A zero number clears bit value 32 when it is set, turning
            // 0x21 into 0x01; when that bit is not set, the flags stay as they are.
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();
            int iNr = data.ExtractInt();
            int iSonderFlags = data.ExtractInt();

            if (iNr == 0)
            {
                if ((iSonderFlags & 32) == 0)
                {
                    iSonderFlags = iSonderFlags | iNr;
                }
                else
                {
                    iSonderFlags = iSonderFlags & ~32;
                }
            }
            else
            {
                iSonderFlags = iSonderFlags | iNr;
            }

            string osz = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iNr, iSonderFlags);

            // After two reads the cursor is past the flags, so one step back lands on them.
            data.MoveIterator(-1);
            data.AddString(iSonderFlags);

            CGlobals.g_intSonderFlags_200 = iSonderFlags;

            return true;
        }


        // SaviX-BE = _SAVIXBE o ganz unten in der Felderliste
 
        public static CSimpleActionResult PostEditBEArray_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Spreads bits of the first item into the following items as 0 or 1. Through the index
            // table, items 1, 2 and 3 get bits 9, 14 and 10; item 4 is skipped; items 5, 6 and 7
            // get bits 9, 12 and 13. For example, a value of 0x0200 has only bit 9 set, so items 1
            // and 5 get 1 and the rest 0.
            int[] bs =      {0,1,2,3, 4,5,15, 6,7,8, 9,10,11, -1, 12,13,14 };

            CDataManager data = new CDataManager(a_data);

            data.InitIterator();
            int wahl = data.ExtractInt();

            string szInfo = "";
            szInfo = String.Format("{0:X2}", wahl);

            data.AddString(((wahl & (1 << bs[9])) == 0 ? 0 : 1));
            
            data.AddString(((wahl & (1 << bs[16])) == 0 ? 0 : 1));
            data.AddString(((wahl & (1 << bs[10])) == 0 ? 0 : 1));

            data.MoveIterator(1);
            data.AddString(((wahl & (1 << bs[9])) == 0 ? 0 : 1));
            data.AddString(((wahl & (1 << 12)) == 0 ? 0 : 1));
            data.AddString(((wahl & (1 << 13)) == 0 ? 0 : 1));


            return true;
        }

        /// <summary>
        /// Shows a selection dialog for the value in the first item, using text and raw pairs from
        /// the data, and writes the choice back. For 200 and up, a nonzero choice clears bit 0 of
        /// CGlobals.g_intSonderFlags2_200. A choice of 0 sets that bit and opens a second dialog,
        /// which sets or clears bit lcd0 of mop. The choice then goes to the first item and the
        /// flag word to the item it was read from.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr (
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);

            string s;
            data.InitIterator();
            s = string.Format("{0}", data.GetCount());

            CComboEditDlg SMB = new CComboEditDlg();

            string wahl = data.ExtractString();

            // Version holen
            string swf = data.ExtractString();
            // The version read from the data is replaced by the database version, which selects
            // the branch below.
            swf = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string title = data.ExtractString();
            int mop = data.ExtractInt();        
            int lcd0 = data.ExtractInt();
            int absMenge = data.ExtractInt(); 
            string si2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = data.ExtractInt();

            si2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            
            int count = 0;
            string strText, strRawValue, strFoundText;
            bool bFound = false;

            // Both branches read two pairs: count starts at 4 and drops by 2 per pair. Below 200,
            // the pairs start four items further on.
            if (Int32.Parse(swf) < 200) // 300 auf 200 umgenannt Für früher vorhandenes Elmessystem
            {
                data.MoveIterator(4); // mit data.InitIterator(); nicht mehr an den Anfang zurück

                count = 4;
                while(count != 0)
                {
                    strText = data.ExtractString();
                    strRawValue = data.ExtractString();

                    try
                    {
                        // A second pair with the same display text makes Dictionary.Add throw
                        // ArgumentException. Here it is ignored, and the first pair stays.
                        SMB.m_dataMap.Add(strText,strRawValue);  // first Value displayed, second on the stack

                        if (string.Compare(strRawValue, wahl) == 0)
                        {
                            bFound = true;
                            strFoundText = strText;
                        }

                    }
                    catch (System.ArgumentException)  {}

                    count -= 2;
                }
                if (!bFound)
                {
                    int i = Int32.Parse(wahl);
                }
                SMB.m_strChoice = string.Format("{0}",wahl);
                SMB.m_strText = string.Format("{0}",title);
      
                // A dialog result of true means confirmed; otherwise the old choice is kept.
                SMB.ShowDialog();
              
                if (SMB.DialogResult == true)
                {
                    wahl = string.Format("{0}", SMB.m_strChoice);
                }
            
            }
            else
            {
                count = 4;
                while(count != 0)
                {
                    strText = data.ExtractString();
                    strRawValue = data.ExtractString();
                    try
                    {
                        SMB.m_dataMap.Add(strText,strRawValue);
                        if (string.Compare(strRawValue, wahl) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (System.ArgumentException I)
                    {
                        // In this branch a duplicate display text is reported in a message box
                        // instead of being ignored.
                        MessageBox.Show(I.Message + ": "+I.StackTrace);
                    }
                    count -= 2;
                }

                SMB.m_strChoice = string.Format("{0}",wahl);
                SMB.m_strText = string.Format("{0}",title);
      
                SMB.ShowDialog();
                if (SMB.DialogResult == true)
                {
                    wahl = string.Format("{0}", SMB.m_strChoice);
                    // A nonzero choice is taken as an absolute value and clears bit 0; Int32.Parse
                    // throws on a non-numeric choice.
                    if ( Int32.Parse(wahl) != 0)
                    {
                        //Flag Grenzwert1000 off, absolute Werte
                        CGlobals.g_intSonderFlags2_200 &= ~0x01;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 0x01;

                        String sws = "{0}";
                        // The current state is bit lcd0 of mop as "0" or "1"; for example, mop
                        // 0x0005 with lcd0 2 gives "1".
                        string swsw = string.Format(sws, ((mop & (1<<lcd0)) == 0)? 0:1);
                        String sw = string.Format("{0}  {1:X4}",swsw, mop);
                        count = 4;
                        bFound = false;
                        SMB = new CComboEditDlg();
                        SMB.m_dataMap.Clear();
                        // The next two pairs from the data fill a fresh dialog for this bit.
                        while (count != 0)
                        {
                            strText = data.ExtractString();
                            strRawValue = data.ExtractString();
                            try
                            {
                                SMB.m_dataMap.Add(strText, strRawValue);
                                if (string.Compare(strRawValue, swsw) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (System.ArgumentException I)
                            {
                                MessageBox.Show(I.Message + ": " + I.StackTrace);
                            }
                            count -= 2;
                        }

                        SMB.m_strChoice = string.Format("{0}", swsw);
                        SMB.m_strText = string.Format("{0}", title);

                        SMB.ShowDialog();

                        if (SMB.DialogResult == true)
                        {
                            swsw = string.Format("{0}", SMB.m_strChoice);
                            sw = string.Format("user choice={0}", swsw);

                            // Writes the chosen bit: mop 0x0005, lcd0 2 and choice 0 give 0x0001.
                            // The new mop goes to the item four positions after the start.
                            if (Int32.Parse(swsw) == 0)
                            {
                                mop = mop & ~(1<<lcd0);
                            }
                            else
                            {
                                mop = mop | (1<<lcd0);
                            }

                            data.InitIterator();
                            data.MoveIterator(4);
                            data.AddString(mop);
                        }
			 
                    }

		 
                } 
            }


            // Written in every branch. The move of 5 after the first write reaches the seventh
            // item, the one the flag word was read from.
            data.InitIterator();

            // gleich im LOCAL_INT_ARRAY abspeichern!!!
            data.AddString(wahl);

            data.MoveIterator(5);
            data.AddString(CGlobals.g_intSonderFlags2_200);

            si2 = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }


        /// <summary>
        /// Turns a raw value into its display text by searching two text and raw pairs after the
        /// title; for version numbers below 200, the pairs start four items later. A raw value
        /// without a matching pair is returned unchanged. For example, raw "3" with pairs ("Off",
        /// "0") and ("On", "1") stays "3". The version comes from the database, not from the data.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed (
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            string sVtoC = data.ExtractString();

            // Version holen
            string swf = data.ExtractString();
            swf = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string si1 = string.Format("Value To Convert({0}",sVtoC);
            int count = data.GetCount();
            // der title
            data.MoveIterator(1);
            if (Int32.Parse(swf) < 200)
            {
                data.MoveIterator(4);
                count = 4;
            }
            else
            {
                count = 4;
            }

            string strText = string.Empty , strRawValue = string.Empty,  s1s = string.Empty;
            bool bFound = false;
            while(count != 0)
            {
                strText = data.ExtractString();
                strRawValue = data.ExtractString();
                s1s = strRawValue;
                // String.CompareTo matches on equal text, not on numeric value, so "01" does not
                // match "1".
                if( s1s.CompareTo(sVtoC) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }

            if (bFound)
            {
                si1 = string.Format("Value({0})   {1} --> {2}",sVtoC, strText, strRawValue);
                sVtoC = strText;
            }

            TConvertInResult convertIn = new TConvertInResult();
            convertIn.iconIndex = -1; // nicht verwendet
            convertIn.Value = sVtoC;
            return convertIn;
        }

        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed: searches the same pairs by display text
        /// and returns the raw value, or the input unchanged when no text matches.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(
            IList<ITreeItem> a_data,
	        IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            string sVtoC = data.ExtractString();

            // Version holen
            string swf = data.ExtractString();
            swf = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            string si1 = string.Format("Value To Convert({0}",sVtoC);
            int count = data.GetCount();
            // der title
            data.MoveIterator(1);
            if (Int32.Parse(swf) < 200)
            {
                data.MoveIterator(4);
                count = 4;
            }
            else
            {
                count = 4;
            }

            string strText = string.Empty , strRawValue = string.Empty,  s1s = string.Empty;
            bool bFound = false;
            while(count != 0)
            {
                strText = data.ExtractString();
                strRawValue = data.ExtractString();
                s1s = strText;
                if( s1s.CompareTo(sVtoC) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }

            si1 = string.Format(" Reverse Value({0})  {1} --> {2}",sVtoC, strText, strRawValue);

            if (bFound)
            {
                sVtoC = strRawValue;
            }

            return sVtoC;
        }


        /// <summary>
        /// Derives bit 1 of a flag word from a parameter and writes the word back after the common
        /// data. A parameter of 0 sets bit 1; a nonzero parameter clears it if set and otherwise
        /// leaves the word alone. For example, flags 0x03 with parameter 5 give 0x01, and flags
        /// 0x01 with parameter 0 give 0x03. The result also goes to CGlobals.g_intSonderFlags_200.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();
            
            AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            AnlagenObj.ExtractCommonData(ref data);

            int param = data.ExtractInt();
            int flags = data.ExtractInt();


            if (param != 0)
            {
                if ((flags & 0x0002) == 0)
                {
                    flags = flags | 0x0000;
                }
                else
                {
                    flags = flags & ~0x0002;
                }
            }
            else
            {
                flags = flags | 0x0002;
            }
            CGlobals.g_intSonderFlags_200 = flags;

            AnlagenObj.setup_co_daten();
            AnlagenObj.UpdateCommonData(ref data);

            // After the common data update, one item is skipped before the flag word is written.
            data.MoveIterator(1);
            data.AddString(flags);

            return true;
        }


        /// <summary>
        /// For database versions 200 and up, a choice of 0 returns at once. Otherwise it reads a
        /// bit number, a flag word, an id and a count. It writes the choice into that many
        /// following items, sets or clears that bit, and writes the bit and the word back to the
        /// third and fifth items. From 200 on, the choice is taken from the bit itself, so the word
        /// comes back unchanged. Below 200 the choice decides the bit: choice 1, bit 3 and flags
        /// 0x00 give 0x08.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
			CDataManager data = new CDataManager(a_data);

			data.InitIterator();
            float fVorher = (float)data.ExtractFloat();
            // The value read from the data is replaced by the database version number.
            fVorher = (float)a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int wahl1 = data.ExtractInt();


            if (wahl1 == 0 && fVorher >= 200) // Kommt nur wenn wieder 1000 eingestellt wird (abs.MMW)
			{
				return true;
			}
            else
            {
                data.MoveIterator(1);
                int i = data.ExtractInt();
                int flags = data.ExtractInt();
                int id = data.ExtractInt();
                int count = data.ExtractInt();

                if (fVorher >= 200)
                { 
                    wahl1 = ((flags & (1 << i)) == 0) ? 0 : 1;
                }
                if(count != 0)
                {
                    String s1 = string.Format("PostEditSchleichMengBegr {0} value {1}",a_data.Count,wahl1);
                }
                    // The choice is written into count items after the count field; a count of 0
                    // writes none.
                    for(int k = 0; k < count; k++)
                    {
                        data.AddString(wahl1);
                    }
                    if (wahl1 == 0)
                    {
                        flags = flags & ~(1<<i);
                    }
                    else
                    {
                        flags = flags | (1 << i);
                    }
                    data.InitIterator();
                    data.MoveIterator(2);
                    data.AddString(((flags & (1 << i)) == 0) ? 0 : 1);
                    data.MoveIterator(1);
                    data.AddString(flags);
                    data.MoveIterator(2);

                    String s2 = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}",flags,wahl1);


                return true;
            }
        }


        /// <summary>
        /// Reads a function word and a level, replacing the level with the database user level.
        /// Levels 1 and 3 set CGlobals.g_intExtKurzAdap_200 to 1 and OR bit 0 into the word; other
        /// levels set it to 0. Bit 5 of the original word, as 0 or 0x20, goes to the third item and
        /// the word to the first. For example, 0x24 at level 3 gives 0x20 and 0x25.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();
            int mop = data.ExtractInt();
            int mop1 = data.ExtractInt();

            mop1 = a_applicationInfo.getDatabase().userLevel; // Level selber bestimmt

            int SF2 = (mop & (1 << 5))!=0 ?(1 << 5):0;

            CGlobals.g_intExtKurzAdap_200 = 0;
            switch (mop1)
            {
                case  1:
				case  3:
                    CGlobals.g_intExtKurzAdap_200 = 1;
                    break;
                default:
                    CGlobals.g_intExtKurzAdap_200 = 0;
                    break;
            }

            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                mop = mop | CGlobals.g_intExtKurzAdap_200;
            }
  
            data.AddString(SF2);

            data.InitIterator();
            data.AddString(mop);
            return true;
        }


        /// <summary>
        /// Folds the tariff switch value read from the first item: 129 or 130 become 128, and 1 or
        /// 2 become 0. Each of these is written back over the same item with AddString(value, 0,
        /// 1). Other values are stored in CGlobals.g_intTarifUmSchaltung_200 unchanged and not
        /// written.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);

			data.InitIterator();
			int wahl = data.ExtractInt();
			//Umschaltung
			CGlobals.g_intTarifUmSchaltung_200 = wahl; // das geliefert STD=0:AUS  1:DT1>Woche+DT2  2:DT11>Woche+DT22 3:FP>CNT1 4:FP>CNT2 
															// es kommt das zum Filter
															// die zweite Zeile nur bei Max 52 Impulsen, wofür aber hier nichts interessiert .. (kommt ja immer so)
															// Die dritte Zeile - diese dürfen hier nicht im normalen TreeItem durchschlagen!     
															// 0x80 // Files mit 432 werden mit diesem Indiukator beschrieben 128


															//		Das wird einzeln mehr gesetzt, wenn der Geraetetyp eine Wasermenge mit
															//Max 52 Impules ist, also wenn nur Vorlauf-DT3-PROCESSED Geräte
															//	0x01
															//	0x02

				if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
				{
					CGlobals.g_intTarifUmSchaltung_200 = 128;
					data.MoveIterator(-1);
					data.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
				}
				else if (CGlobals.g_intTarifUmSchaltung_200 ==  1||CGlobals.g_intTarifUmSchaltung_200 == 2)
				{
					CGlobals.g_intTarifUmSchaltung_200 = 0;
					data.MoveIterator(-1);
					data.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
				}

            
            return true;
        }


        /// <summary>
        /// Reads the first item and writes nothing back; the edit is accepted as it is.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
			string szinfo;
			CDataManager data = new CDataManager(a_data);

			data.InitIterator();

			szinfo = data.ExtractString();
            return true;
        }


        // _VORRANG = SC Option Waltung
        public static CSimpleActionResult PostEditSpecialFunctions2_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Stores the first item in CGlobals.g_intSonderFlags2_200 and writes its bit 0 into
            // the second item; 0x07 gives 1 and 0x06 gives 0.
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            // Global Fühlerpfadcheck wurde nach CommonData verlegt 
            CGlobals.g_intSonderFlags2_200 = data.ExtractInt();
            data.AddString((CGlobals.g_intSonderFlags2_200 & 1));

            return true;
        }


        // VENTI START(CGlobals.g_intStartZeit_200/STOP(CGlobals.g_intStopZeit_200 = LEGIO_StartStop_200 
        // gibts explizit in CommonData - und muss extra abgespeichert werden
        public static CSimpleActionResult PostEditLegioStartStop_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
			// Stores the start and stop times in CGlobals, then calls EnableLock with true when
			// they differ and false when they are equal.
			CDataManager data = new CDataManager(a_data);

			data.InitIterator();
			CGlobals.g_intStartZeit_200 = data.ExtractInt();
			CGlobals.g_intStopZeit_200 = data.ExtractInt();
            data.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);
            return true;
        }


        // STS_Grenzwert1 = _GRENZ1000
        // STS_Grenzwert2 = _GRENZ1000L
        public static CSimpleActionResult PostEditGrenzWert_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Stores a limit from the second item, cut toward zero to an integer so that 12.9
            // gives 12. It becomes the flow limit when the first item is nonzero and the power
            // limit otherwise.
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();
            int mop = data.ExtractInt();
            double fgw = data.ExtractFloat();

            if( mop != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fgw;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fgw;

            return true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr, with three differences: the version
        /// comes from the first item, the early return at 200 and up is for a nonzero choice, and
        /// the id is written back after the flag word.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();
            float fVorher = (float)data.ExtractFloat();
            int wahl1 = data.ExtractInt();

            if (wahl1 != 0 && fVorher >= 200)
            {
                return true;
            }
            else
            {
                data.MoveIterator(1);
                int i = data.ExtractInt();
                int flags = data.ExtractInt();
                int id = data.ExtractInt();
                int count = data.ExtractInt();

                if (fVorher >= 200)
                {
                    wahl1 = ((flags & (1 << i)) == 0) ? 0 : 1;
                }
                if (count != 0)
                {
                    String s1 = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), wahl1);
                }
                for (int k = 0; k < count; k++)
                {
                    data.AddString(wahl1);
                }
                if (wahl1 == 0)
                {
                    flags = flags & ~(1 << i);
                }
                else
                {
                    flags = flags | (1 << i);
                }
                data.InitIterator();
                data.MoveIterator(2);
                data.AddString(((flags & (1 << i)) == 0) ? 0 : 1);
                data.MoveIterator(1);
                data.AddString(flags);
                data.AddString(id);

                String s2 = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flags, wahl1);


                return true;
            }
        }

        /// <summary>
        /// After refreshing the common data, reads the flow display mode and the tariff switch and
        /// keeps the switch's low four bits, so 0x13 becomes 0x03; the result is written back with
        /// mask 0x4004. EnableLock gets false only when the mode is 2, the switch is 1 and CO6
        /// function F10 is set. Errors are shown with a fixed prefix and return false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager data = new CDataManager(a_data);
                CObject5579_210 AnlagenObj = new CObject5579_210();
                
                AnlagenObj.ExtractCommonData(ref data);
                AnlagenObj.setup_co_daten();
                AnlagenObj.UpdateCommonData(ref data);

                int iFlowMengenanzeige = data.ExtractInt();
                int iTarifUmschalter = data.ExtractInt();
                iTarifUmschalter &= 0x0F;

                data.MoveIterator(-1);
                data.AddString(iTarifUmschalter, 0, 0x4004);
                data.EnableLock(!((iFlowMengenanzeige == 2) && (iTarifUmschalter == 1)) || !AnlagenObj.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception e)
            {
                String szError = "PostEditWMZ1ReadingMode_190: ";
                szError += e.Message;
                MessageBox.Show(szError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the tariff switch value, first storing the incoming value in
        /// CGlobals.g_intTarifUmSchaltung_200. With the first item nonzero, the low bytes of the
        /// stored and incoming values are ORed and written over the incoming item, so 0x80 and 0x01
        /// give 0x81. Otherwise 129 or 130 become 128 and 1 or 2 become 0, written back as in
        /// PostWriteWMZ1TarUmSchaltung_200, and other values are left as they are.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager data = new CDataManager(a_data);

                data.InitIterator();
                bool bOnlySetBit = (data.ExtractInt() != 0);
                int iStoredValue = data.ExtractInt();
                int iIncomingValue = data.ExtractInt();

                //Umschaltung
                CGlobals.g_intTarifUmSchaltung_200 = iIncomingValue; // das geliefert STD=0:AUS  1:DT1>Woche+DT2  2:DT11>Woche+DT22 3:FP>CNT1 4:FP>CNT2 
                // es kommt das zum Filter
                // die zweite Zeile nur bei Max 52 Impulsen, wofür aber hier nichts interessiert .. (kommt ja immer so)
                // Die dritte Zeile - diese dürfen hier nicht im normalen TreeItem durchschlagen!     
                // 0x80 // Files mit 432 werden mit diesem Indiukator beschrieben 128


                //		Das wird einzeln mehr gesetzt, wenn der Geraetetyp eine Wasermenge mit
                //Max 52 Impules ist, also wenn nur Vorlauf-DT3-PROCESSED Geräte
                //	0x01
                //	0x02

                if (bOnlySetBit)
                {
                    // Casting both values to byte drops their higher bits first, so a stored 0x180
                    // counts as 0x80.
                    iIncomingValue = (byte)iStoredValue | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    data.MoveIterator(-1);
                    data.AddString(iIncomingValue);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        data.MoveIterator(-1);
                        data.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        data.MoveIterator(-1);
                        data.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
            }
            catch (Exception e)
            {
                String szError = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show(szError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inverse of the group copy in CheckBeforeDownload_190. When online or not saving, it
        /// reads the eight values of the two target groups, 20 to 27 items after the two flag
        /// items. The second and sixth of them, cut to integers, become the power and flow limits,
        /// and all eight are written back into the source groups chosen by the CO5 and CO6 bits.
        /// Otherwise it only returns true. The online state comes from the remote control,
        /// replacing the flag first read from the data.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool bAenderung1 = false, bAenderung2 = false, bAenderung3 = false, bAenderung4 = false, bAenderung5 = false;
            bool bOnlineMode;
            bool bSpeichern;
            int i;
            double[] fs = new double[8];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();

            AnlagenObj.m_iUserLevel = AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            AnlagenObj.ExtractCommonData(ref data);
            AnlagenObj.setup_co_daten();

            bAenderung1 = AnlagenObj.GetInfo(CGlobals.CO5, 10);
            bAenderung2 = AnlagenObj.GetInfo(CGlobals.CO5, 11);
            bAenderung3 = AnlagenObj.GetInfo(CGlobals.CO5, 13);
            bAenderung4 = AnlagenObj.GetInfo(CGlobals.CO6, 11);
            bAenderung5 = AnlagenObj.GetInfo(CGlobals.CO6, 12);


            bOnlineMode = (data.ExtractInt() != 0);
            IApplicationRemoteControl o_IApplicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnlineMode = (o_IApplicationRemoteControl).isOnlineMode;

            bSpeichern = (data.ExtractInt() != 0);
            
            bOnlineMode = bOnlineMode || (!bSpeichern);

            if (bOnlineMode)
            {
                data.MoveIterator(4*5);
                for (i = 0; i < 8; i++)
                {
                    fs[i] = (float)data.ExtractFloat();
                }

                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fs[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fs[5];

                // Reading eight values leaves the cursor at offset 28, so moving back 28 returns
                // to offset 0, the first source group.
                data.MoveIterator(-4* 7);

                // The write-back mirrors the read in CheckBeforeDownload_190. The first four
                // values go to offset 0 for CO5 bit 10, and also to offset 8 when CO5 bits 11 and
                // 13 are set. The last four go to offset 4 for CO5 bit 11, or otherwise to offset
                // 12 for CO6 bit 11.
                if (bAenderung1)
                {
                    for (i = 0; i < 4; i++) data.AddString(fs[i]);
                    data.MoveIterator(-4);
                }

                if (bAenderung2)
                {
                    data.MoveIterator(4);
                    for (i = 0; i < 4; i++) data.AddString(fs[i + 4]);
                    data.MoveIterator(-8);

                    if (bAenderung3)
                    {
                        data.MoveIterator(8);
                        for (i = 0; i < 4; i++) data.AddString(fs[i]);
                        data.MoveIterator(-12);
                    }
                }
                else if (bAenderung4)
                {
                    data.MoveIterator(4 * 3);
                    for (i = 0; i < 4; i++) data.AddString(fs[i+4]);
                    data.MoveIterator(-4 * 4);
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// After refreshing the common data, reads the model code and the flow display value. A
        /// model code outside 2 to 5 makes item 142 take the flow display value, and the code takes
        /// it as well. The switch at item 145 then decides the lock: EnableLock gets false only for
        /// code 2, switch 1 and CO6 function F10 set.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager data = new CDataManager(a_data);
                CObject5579_210 AnlagenObj = new CObject5579_210();
                
                AnlagenObj.ExtractCommonData(ref data);
                AnlagenObj.setup_co_daten();
                AnlagenObj.UpdateCommonData(ref data);

                int iModelCode = data.ExtractInt();
                int iFlowMengenanzeige = data.ExtractInt();

                if ((iModelCode < 2) || (iModelCode > 5))
                {
                    data.InitIterator();
                    data.MoveIterator(142);
                    data.AddString(iFlowMengenanzeige, 2, 1);
                    iModelCode = iFlowMengenanzeige;
                }
                data.InitIterator();
                data.MoveIterator(143);
                data.MoveIterator(2);
                int iUmschalter = data.ExtractInt();
                data.EnableLock(!((iModelCode == 2) && (iUmschalter == 1)) || !AnlagenObj.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception e)
            {
                String szError = "PostEditWMZ1ModelCode_190: ";
                szError += e.Message;
                MessageBox.Show(szError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies nine values between two blocks, depending on the save flag in the first item and
        /// on whether hot water has a mixer. When saving, the nine items at offset 18 after the
        /// flag (mixer) or 9 (no mixer) are copied onto the nine at offset 0. When not saving, the
        /// nine at offset 0 go to offset 18 or 9. CheckBeforeDownload_190 does the same copy as the
        /// saving case.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool bOnlineMode;
            bool bSpeichern;
            bool bWmitMischer = true;

            int i;
            float[] fs = new float[9];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 AnlagenObj = new CObject5579_210();
                
            AnlagenObj.m_iUserLevel = AnlagenObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            AnlagenObj.ExtractCommonData(ref data);
            AnlagenObj.setup_co_daten();

            bool b2Richtungs = AnlagenObj.GetInfo(CGlobals.CO9, CGlobals.F08);
            bWmitMischer = AnlagenObj.WWmitMischer();

            IApplicationRemoteControl o_IApplicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnlineMode = (o_IApplicationRemoteControl).isOnlineMode;

            bSpeichern = (data.ExtractInt() != 0);

            int iMove = 0;
            if (bSpeichern)
            {
                if (bWmitMischer)
                {
                    data.MoveIterator(18);
                    iMove = 18;
                }
                else
                {
                    data.MoveIterator(0 + 9);
                    iMove = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    fs[i] = (float)data.ExtractFloat();
                }

                data.MoveIterator(-iMove - 9);

                for (i = 0; i < 9; i++)
                {
                    data.AddString(fs[i]);
                }
            }
            else
            {
                for (i = 0; i < 9; i++)
                {
                    fs[i] = (float)data.ExtractFloat();
                }
                if (bWmitMischer)
                {
                    data.MoveIterator(9);
                }
                else
                {
                    data.MoveIterator(0);
                }

                for (i = 0; i < 9; i++)
                {
                    data.AddString(fs[i]);
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts the edit without reading or writing any item.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        /// <summary>
        /// Offers the priority choices that the current image allows and writes the selection back
        /// to the first item. RENVOTIXRangeVorrangRegelkreisBestimmen returns a bit mask, and every
        /// nonzero subset of it becomes one entry. For example, mask 11 (values 1, 2 and 8) gives
        /// 1, 2, 3, 8, 9, 10 and 11 with their labels. A mask of 0 gives an empty list, and a
        /// subset above 15 has no label and throws KeyNotFoundException.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Konvertierungsdictionary
            Dictionary<string, string> Konvertierung = new Dictionary<string,string>()
                            {
                                { "1"    ,"RK1"               },
                                { "2"    ,"RK2"               },
                                { "3"    ,"RK1 + RK2"         },
                                { "4"    ,"RK3"               },
                                { "5"    ,"RK1 + RK3"         },
                                { "6"    ,"RK2 + RK3"         },
                                { "7"    ,"RK1 + RK2 + RK3"   },
                                { "8"    ,"TWW"               },
                                { "9"    ,"RK1 + TWW"         },
                                { "10"   ,"RK2 + TWW"         },
                                { "11"   ,"RK1 + RK2 + TWW"   },
                                { "12"   ,"RK3 + TWW"         },
                                { "13"   ,"RK1 + RK3 + TWW"   },
                                { "14"   ,"RK2 + RK3 + TWW"   },
                                { "15"   ,"RK1 + RK2 + RK3 + TWW" }
                            };

            // daten holen und Anlage holen
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string wahl = data.ExtractString();
            int vorrangmiermuss = 0;
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild ProgAbbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, ProgAbbild, m_dbSPPTabelle);
            RENVOTIX_250.RENVOTIXRangeVorrangRegelkreisBestimmen(ref ProgAbbild, ref vorrangmiermuss);

            CComboEditDlg SMB = new CComboEditDlg();
            for (int i = 0; i <= vorrangmiermuss; i++)
            {
                // (i & mask) > 0 excludes 0, and (i & ~mask) == 0 keeps only values made of mask
                // bits.
                if( (i & vorrangmiermuss) > 0 && (i&~vorrangmiermuss) == 0)
                {
                    SMB.m_dataMap.Add(Konvertierung[i.ToString()], i.ToString());
                }
            }

            SMB.m_strChoice = string.Format("{0}",wahl);
            SMB.m_strText = string.Format("{0}",a_data[0].name);

            if (SMB.ShowDialog() == true)
            {
                wahl = string.Format("{0}", SMB.m_strChoice);
            }

            // gleich im LOCAL_INT_ARRAY abspeichern!!!

            data.MoveIterator(-1);
            // The cursor is one past the first item after the read, so stepping back writes the
            // choice over it.
            data.AddString(wahl);

            return true;
        }

        public static TConvertInResult ConvertVorrangToProcessed(
            IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo)
        {
            // Turns the raw priority value into its label by scanning the pairs that follow the
            // first two items; an unknown value yields "Rk1". a_data[1] is read before the try, so
            // a list with fewer than two items throws ArgumentOutOfRangeException to the caller.
            // Other errors are shown in a message box and leave Value unset.
            CDataManager data = new CDataManager(a_data);
            TConvertInResult convertIn;
            convertIn = new TConvertInResult();
	        convertIn.iconIndex = a_data[1].iconIndex;

            try
            {
                data.InitIterator();

                string value = data.ExtractString();
                string values = data.ExtractString();
                string osz = value + ", " + values;
                
                int count = data.GetCount();
                osz = osz + count.ToString() + ", ";
                count = count - 2;
                string strRawValue = string.Empty;
                string strText = string.Empty;
                string strComparedValue = string.Empty;
              
                bool bFound = false;
                while(count >= 2)
                {
                    strText = data.ExtractString();
                    strRawValue = data.ExtractString();
                    osz = osz + "(" + strText + ", " + strRawValue + "), ";
                    strComparedValue = strRawValue;
                    if (string.Compare(strComparedValue, value) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    count -= 2;
                }

                if (bFound)
                {
                    convertIn.Value = strText;
                }
                else
                {
                    convertIn.Value = string.Format("{0}","Rk1");
                }
            }
            catch(Exception e)
            {
	            MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return convertIn;
        }

        public static string ConvertVorrangToRaw(
            IList<ITreeItem> a_data,
	        IApplicationInfo a_applicationInfo)
        {
            // Turns a label back into its raw value by scanning the text and raw pairs after the
            // first item; an unknown label is returned unchanged. With five items, the value plus
            // two pairs are scanned.
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();

            int count = data.GetCount();
            count--;
            string strTextCopy = string.Empty;
            string strRawValue = string.Empty;
            string strComparedText = string.Empty;
            string strText = string.Empty;
  
            bool bFound = false;
            while(count != 0)
            {
                strText = data.ExtractString();
                strRawValue = data.ExtractString();
                strTextCopy = strText;
                strComparedText = strTextCopy;
                if (string.Compare(strComparedText, value) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }

            if (bFound)
            {
                value = strRawValue;
            }
  
            return value;
        }


        public static CSimpleActionResult PostEditVorrang(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Copies the integer in the first item into the second.
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();

            int wahl = data.ExtractInt();

            data.AddString(wahl);

            return true;
        }

        public static CSimpleActionResult FB_Aendern(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // in data steht:
            // 1. BaseParameter, dessen Wert sich geändert hat
            // 2. ein Delimiter Chunk (geg.)
            // ungefähr in der Mitte gibt es eine Trennung zwischen Anlagendaten und den Archivparametern
            // mit dieser information kann bestimmt werden, welches FB-Archiv betroffen ist.

            int iEinsteigerIndex = 0;               // bis zu diesem Index enthält das Array Anlagen-Parameter, danach wird es komplizierter
            // Handles a changed parameter of an archive block. The changed parameter is removed
            // from the front of the caller's list, and the first item after the STARTREGLERABBILD
            // marker with the same id is located. Walking back to the nearest directory table
            // counts FBPARAMETERANFANG markers and takes the block number from the name of the
            // item after that table. The image is then rebuilt, QCAFBAendern is applied with the
            // number and count, and the result is imported.
            int iFBNr = 0;
            int iFBReadSemaphore = 0;
            int i;

            ITreeItem parameter = a_data[0];                // der geänderte Parameter ....
            a_data.RemoveAt(0);                             // ... wird aus dem Array herausgenommen
            IBaseParameter bParameter = (IBaseParameter)parameter;

            // bestimme den Einsteiger-Index:

            i = 0;
            // Stops one past the marker item. Without a marker the index runs past the end and
            // throws ArgumentOutOfRangeException.
            while(true)
            {
                if (a_data[i++].name == "STARTREGLERABBILD")
                    break;
            }
            iEinsteigerIndex = i;

            for (i = iEinsteigerIndex; i < a_data.Count; i++)
            {
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    // wenn dieser vergleich fehlschlägt, kann man davon ausgehen, dass man an der stelle gelandet ist, wo die Fehlerarchive 
                    // erstellt werden
                    try
                    {
                        // Items that are not IBaseParameter make the cast throw, and they are
                        // skipped.
                        if (bParameter.id == ((IBaseParameter)(a_data[i])).id)
                            break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // With no match after the marker, nothing changes and true is returned.
            if (i == a_data.Count)
            {
                return true;
            }
            iFBNr = i;
            // Example: for items table, "7", FBPARAMETERANFANG, a, FBPARAMETERANFANG, b and a
            // changed b, two markers are passed before the table, so the block number is 7 and the
            // count 2.
            while (true) // iteriere in die Subdirectorytable zurück
            {
                i--;
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;

                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    iFBReadSemaphore++;
                }
            }
            // Convert.ToInt32 throws FormatException if that item's name is not a number.
            iFBNr = Convert.ToInt32(a_data[i + 1].name);

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
            RENVOTIX_250.QCAFBAendern(ref Abbild, iFBNr, iFBReadSemaphore);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);

            // The tree now holds the recomputed values, so the next interlock pass in
            // UpdateAfterUpload_200 is skipped once.
            m_bVerriegelungenBerechnen = false;

            Abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }


        public static CSimpleActionResult Anlage_Aendern(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Recomputes the image after a plant change. The image starts from cold-start values,
            // ReglerAbbildGenerieren lays the tree values over it, and RENVOTIXAnlageAendern
            // applies the change before the result is imported into the tree. The input list is
            // copied, and the next interlock pass is skipped once.
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_250.RENVOTIXReglerKaltstart(ref Abbild);

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
            RENVOTIX_250.RENVOTIXAnlageAendern(ref Abbild);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            Abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }

        public static CSimpleActionResult FB_Parameter_Aendern(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // in data steht:
            // 1. BaseParameter, dessen Wert sich geändert hat (PARAMETER wird drei mal gefunden
            // ursprungsparameter, bit1, bit2
            // 2. ein Delimiter Chunk (geg.)
            // ungefähr in der Mitte gibt es eine Trennung zwischen Anlagendaten und den Archivparametern
            // mit dieser Information kann bestimmt werden, welches FB-Archiv betroffen ist.
            

            int iEinsteigerIndex = 0;               // bis zu diesem Index enthält das Array Anlagen-Parameter, danach wird es komplizierter
            // Variant of FB_Aendern for a parameter inside an archive block. The changed item
            // moves from the front to the end of the list, so the count stays the same. It counts
            // the items between the parameter and the FBPARAMETERANFANG marker before it, then the
            // earlier markers back to the directory table. It then copies the parameter's own
            // value into the rebuilt image and calls QCAFBParameterAendern with the block number,
            // the marker count and that offset.
            int iFBNr = 0;
            int iFBReadSemaphore = 0;
            int iStarts = 0;
            int iStart = 0;

            int i;

            ITreeItem parameter = a_data[0];                // der geänderte Parameter ....
            ITreeItem dummy = a_data[0];
            a_data.RemoveAt(0);                             // ... wird aus dem Array herausgenommen
            a_data.Add(dummy);
            IBaseParameter bParameter = (IBaseParameter)parameter;
            IList<IBaseTreeNode> ltreenodeListe = a_data[0].database.currentTreeTable.getParameterTreeNodes(bParameter);
            // A parameter whose only tree node is the hidden version-issue directory is left
            // alone.
            if (ltreenodeListe.Count == 1 && (ltreenodeListe[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_" + "IXRIRIO."))
            {
                return true;
            }

            // bestimme den Einsteiger-Index:

            i = 0;
            while (true)
            {
                if (a_data[i++].name == "STARTREGLERABBILD")
                    break;
            }
            iEinsteigerIndex = i;

            for (i = iEinsteigerIndex; i < a_data.Count; i++)
            {
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    // wenn dieser vergleich fehlschlägt, kann man davon ausgehen, dass man an der stelle gelandet ist, wo die Fehlerarchive 
                    // erstellt werden
                    try
                    {
                        if (bParameter.id == (a_data[i] as IBaseParameter).id)
                            break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            iStart = i;
            // iStarts counts the items between the match and the marker before it. For example, a
            // marker at 10 and a match at 13 give 2, and the next step puts i at 9, just before
            // the marker.
            while (a_data[i - iStarts - 1].name != "FBPARAMETERANFANG")
            {
                iStarts++;
            }
            i = i - iStarts - 2;

            iFBNr = i;
            // The walk back starts before the parameter's own marker, so that marker is not
            // counted.
            while (true) // iteriere in die Subdirectorytable zurück
            {
                i--;
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;

                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    iFBReadSemaphore++;
                }
            }
            iFBNr = Convert.ToInt32(a_data[i + 1].name);

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);

            // den eigenen Bereich am Schluss neu kopieren, denn dort sind Parameter enthalten, die abgeändert wurden
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(parameter, Abbild, m_dbSPPTabelle);

            RENVOTIX_250.QCAFBParameterAendern(ref Abbild, iFBNr, iFBReadSemaphore, iStarts);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            Abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }


        public static CSimpleActionResult PA_Parameter_Aendern(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Parameter holen
            ITreeItem param = a_data[0];
            // Recomputes interlocks after a single parameter edit. The edited item is taken off
            // the front, the image is built from the rest, the edited value is copied in, and
            // interlocks are recomputed and imported. Afterwards each enabled parameter with a
            // lower or upper limit flag is clamped to its range, so a value of 95 with maximum 90
            // becomes 90.
            string sWert = a_data[0].Value;
            a_data.RemoveAt(0);

            // Kernel erstellen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Kernel = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            // Kernel mit Adressen versehen
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Kernel, m_dbSPPTabelle);
            // Wert setzen
            param.Value = sWert;
            
            // The value saved before the removal is assigned again and then copied into the image,
            // so the image holds the edited value at that parameter's address.
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(param, Kernel, m_dbSPPTabelle); 

            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Kernel);

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Kernel, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            // The flags are tested as bit masks: a parameter needs at least one limit flag and no
            // FlagDisabled.
            IEnumerable<ITreeItem> wertebereichKlammerText = a_data.Where(c => c is IBaseParameter && (((IBaseParameter)c).parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0
                && (((IBaseParameter)c).parameterFlags & TParameterFlags.FlagDisabled) == 0);
            
            foreach (ITreeItem pkt in wertebereichKlammerText)
            {
                bool isValueIllegal = false;
                if (pkt.doubleValue > pkt.maxValue)
                {
                    pkt.doubleValue = pkt.maxValue;
                    isValueIllegal = true;
                }
                else if (pkt.doubleValue < pkt.minValue)
                {
                    pkt.doubleValue = pkt.minValue;
                    isValueIllegal = true;
                }
            }

            return true;
        }

        public static string GetDefaultValue( // nicht in der SampleVersion verwenden
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo)
        {
            // Returns the cold-start default of a_data[0] as text. On the first call,
            // ParameterWerteAuslesen fills the items from a cold-start image and their values are
            // cached, with the fixed defaults taking precedence. Null values are skipped, and the
            // first value seen for each id is kept. An id that is not cached, or is cached as
            // empty text, gives "0". Because the cache is built once, ids missing from the items
            // of that first call stay at "0" later.
            int iID = ((IBaseParameter)a_data[0]).id;
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }
                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_250.RENVOTIXReglerKaltstart(ref Abbild);
                RENVOTIXAnbindung_250.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, Abbild, m_dbSPPTabelle);
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int ii = ((IBaseParameter)a_data[i]).id;
                        string sValue = a_data[i].Value;

                        if (m_dFixDefaults.ContainsKey(ii))
                        {
                            sValue = m_dFixDefaults[ii];
                        }

                        if (sValue != null && !m_dDefaults.ContainsKey(ii)) 
                        {
                            m_dDefaults.Add(ii, sValue);
                        }
                    }
                }
            }
            if (m_dDefaults.ContainsKey(iID))
            {
                string szWert = m_dDefaults[iID];
                return szWert == "" ? "0" : szWert;
            }

            return "0";
        }


        public static CSimpleActionResult PreReadDirectoryOnline(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Before a directory is read, refreshes up to three items from the device, at most
            // once per 60 seconds, when online. It then loads the stored image and converts it if
            // its version differs. Offline, the device read and the timestamp are skipped, but the
            // image steps run. The last step rebuilds the image from the tree, recomputes
            // interlocks, imports them and resets lower-limit parameters.
            IApplicationRemoteControl o_IApplicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnlineMode = (o_IApplicationRemoteControl).isOnlineMode;

            if (bOnlineMode)
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication clientD = adapter.getClientDeviceCommunication();

                    List<CReadWriteParameter> rwParams = new List<CReadWriteParameter>();
                    List<ITreeItem> simParams = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> tmpParams = new Dictionary<string, ITreeItem>();
                    // Items sharing a communication item are read once: the first becomes the
                    // request, and later ones wait in simParams for the copied value.
                    foreach (ITreeItem item in a_data)
                    {
                        if ((item is IBaseParameter) && item.communicationItem != null)
                        {
                            ITreeItem dummy;
                            if (!tmpParams.TryGetValue(item.communicationItem, out dummy))
                            {
                                tmpParams.Add(item.communicationItem, item);
                            }
                            else
                            {
                                simParams.Add(item);
                                continue;
                            }
                            CReadWriteParameter rwParam = new CReadWriteParameter();
                            rwParam.id = item.communicationItem;
                            // The loop after the read copies the request's data back as the device
                            // value.
                            rwParam.data = "0"; // irgendein Dummy

                            try
                            {
                                rwParams.Add(rwParam);
                            }
                            catch (Exception) { }

                            // The loop stops once three requests are collected, so later items are
                            // neither read nor queued as duplicates.
                            if (rwParams.Count > 2)
                            {
                                break;
                            }
                        }
                    }
                    try
                    {
                        bool bSomethingInGroup = false;
                        clientD.readGroupAsync("PreReadOnlineGroup", rwParams);
                        byte ba = 0;
                        RWParameterErrorEnum ose;
                        // Polls the group state every 100 ms until the reported progress reaches
                        // 100.
                        while (ba < 100)
                        {
                            clientD.getAsyncGroupState("PreReadOnlineGroup", out ose, out ba);
                            System.Threading.Thread.Sleep(100);
                            bSomethingInGroup = true;
                        }

                        if (bSomethingInGroup)
                        {
                            // The group is cleared before the values are copied. Each duplicate
                            // item then gets the value and recomputes its processed form.
                            clientD.clearGroup("PreReadOnlineGroup");
                            foreach (var rwParam in rwParams)
                            {
                                ITreeItem dummyItem;
                                if (tmpParams.TryGetValue(rwParam.id, out dummyItem))
                                {
                                    dummyItem.Value = rwParam.data;
                                    var items = simParams.Where(item => item.communicationItem == dummyItem.communicationItem);
                                    foreach (var item in items)
                                    {
                                        item.Value = dummyItem.Value;
                                        (item as IBaseParameter).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    ((IDisposable)adapter).Dispose();
                    // The 60-second timer restarts only after a device read attempt, including one
                    // that failed inside the catch.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            // das Auslesen ist dem Prinzip des Datenraums (der Datenraum ist immer neuer als Kernel und Register) verpflichtet, 
            // also Abspeichern in den Datenraum (abei nicht die SimpleParameter und LocalData von TreeItem aktualisieren)

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Kernel = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            SpeicherabbildRegler DatenReglerAbbild;

            // als erstes wird das real existierende Abbild ausgelesen und später nachgeschaut, ob Konvertierung notwendig sind
            DatenReglerAbbild = DatenabbildVonDateiAuslesen();
            // The stored image replaces the kernel image. After a failed read this is null until
            // the else branch creates a new image.
            Kernel.aDatentraegerabbild = DatenReglerAbbild.anSpeicherabbild;

            if (DatenReglerAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild AbbildSollzustand = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                // This is an assignment of the same array, not a copy; whether the converted
                // result ends up separate from Kernel depends on RENVOTIXVersionskonvertierung.
                AbbildSollzustand.aDatentraegerabbild = Kernel.aDatentraegerabbild;
                RENVOTIX_250.RENVOTIXVersionskonvertierung(ref AbbildSollzustand);

                // The comparison also records the differing bytes in m_dKonvertierungen and saves
                // them to file.
                if (AbbilderVergleichen(Kernel.aDatentraegerabbild, AbbildSollzustand.aDatentraegerabbild))
                {
                    // im Gerät befindet sich schon der Sollzustand des Datensatzes
                }
                else
                {
                    // Versionen passen nicht. Ob gewandelt werden soll, ist manchmal auch bereits entschieden (z.B. Online-Modus)
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        // The question is asked once per process; later calls reuse
                        // m_bConversionOnline. The version texts are built the same way as in
                        // UpdateAfterUpload_200.
                        ITreeItem tiFW = a_data[0].database.currentParameterTable.parameters[2];
                        string szFW = tiFW.defaultValue;
                        szFW = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(szFW) / 100.0);
                        string szDialog = "";
                        string szDialogText = "";
                        string szDialogYesButton = "";
                        string szDialogNoButton = "";
                        CWPFLanguageResourceManager csLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        szDialog = csLang.getString("strVersionConversionCompatible");
                        szDialogText = csLang.getString("strVersionConversionCompatibleDesc");
                        szDialogYesButton = csLang.getString("strVersionConvertButton");
                        szDialogNoButton = csLang.getString("strCancelButton");
                        string szFW2 = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToInt16(Kernel.aDatentraegerabbild, 0x0632) / 100.0);
                        if(!CMain.SameDecade(BitConverter.ToInt16(Kernel.aDatentraegerabbild, 0x0632),  int.Parse(tiFW.defaultValue)))
                        {
                            if (CMessageBox.Show(szDialog,
                                    szDialogText.Replace("$DEVICEVERSION$", szFW2).Replace("$MODULVERSION$", szFW),
                                    a_applicationInfo.applicationTitle, new string[] { szDialogYesButton, szDialogNoButton }
                                    , MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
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
                            // Without a dialog, conversion is chosen whenever the device version
                            // differs from the module default at all.
                            m_bConversionOnline = !(BitConverter.ToInt16(Kernel.aDatentraegerabbild, 0x0632) == int.Parse(tiFW.defaultValue));
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    // With conversion chosen, the converted array replaces the kernel image and is
                    // imported with interlocks before the final pass below.
                    if (m_bConversionOnline)
                    {
                        Kernel.aDatentraegerabbild = AbbildSollzustand.aDatentraegerabbild;
                        RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Kernel);
                        RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Kernel, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // No usable image: a fresh image is used, a message is shown and online conversion
                // is switched off.
                Kernel = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager csLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string szTitel = "";
                string szButtonOk = csLang.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref szTitel);
                CMessageBox.Show(szTitel, szButtonOk, MessageBoxButtons.OK);

                m_bConversionOnline = false;
            }

            // Runs on both paths. The image is rebuilt from the tree values, so in the converted
            // case the values just imported are laid over the converted image again.
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Kernel, m_dbSPPTabelle);
            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref Kernel);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Kernel, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }

        // as a last chance check: if this config parameter is Online parameter (80 or 0 on flag bit 4)
        // and if it is written towards the device, then restore default to prevent harm. This setting
        // is targeted especially at those special parameters sets which save and restore kernel addresses
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Online, a first item without FlagDisabled is reset to its default value; offline,
            // nothing changes. Only a_data[0] is looked at.
            IApplicationRemoteControl o_IApplicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnlineMode = (o_IApplicationRemoteControl).isOnlineMode;
            if (bOnlineMode)
            {
                if((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) != TParameterFlags.FlagDisabled)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return true;
        }


        /// <summary>
        /// Shows the log value selection for the first item and writes the choice back; ids above
        /// 2360 count as coils. Online, the method returns before the dialog. The pairs after the
        /// first five items fill the dialog, and a later pair with the same text replaces an
        /// earlier one. A value with no pair that lies from 1 to 9999 is shown plus 40000 for
        /// non-coils, so 17 becomes 40017, while a coil's 17 stays 17.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool IsCoil = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager data = new CDataManager(a_data);

            CLogParamDlg SMB = new CLogParamDlg();
            SMB.m_bCoil = IsCoil;

            data.InitIterator();

            string wahl = data.ExtractString();

            string swf = data.ExtractString();
            int iConflict = data.ExtractInt() == 0 ? 0 : 1;
            bool IsOnline = iConflict != 0;

            IApplicationRemoteControl o_IApplicationRemoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // The online flag read from the data is replaced by the remote control's state.
            IsOnline = (o_IApplicationRemoteControl).isOnlineMode;

            int iLogId = data.ExtractInt();
            // dieser Title überprüfen, da das beim Laden der Datei kommt ...
            string title = data.ExtractString();

            if (IsOnline)
            {
                return true;
            }

            int count = data.GetCount();
            count -= 5;
            string strText, strRawValue;
            bool bFound = false;
            while(count != 0)
            {
                strText = data.ExtractString();
                strRawValue = data.ExtractString();

                try
                {
                    if (SMB.m_dataMap.ContainsKey(strText))
                        SMB.m_dataMap.Remove(strText);
                    SMB.m_dataMap.Add(strText,strRawValue);  // first Value displayed, second on the stack

                    if (string.Compare(strRawValue, wahl) == 0)
                    {
                        bFound = true;
                    }

                }
                catch (System.ArgumentException)  {}

                count -= 2;
            }
            if (!bFound)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric value.
                int i = Convert.ToInt32(wahl);
                if ((i > 0) && (i < 10000) && (!IsCoil))
                {
                    i += 40000;
                    wahl = string.Format("{0}" , i);
                }
            }
            SMB.m_strChoice = string.Format("{0}", wahl);
            SMB.m_strText = string.Format("{0}", title);

            SMB.ShowDialog();

            if (SMB.DialogResult == true)
            {
                wahl = string.Format("{0}", SMB.m_strChoice);
            }
            // gleich im LOCAL_INT_ARRAY abspeichern!!!
            data.InitIterator();
            // The dialog choice replaces the first item. If the dialog was not confirmed, the item
            // gets the value as shown, including the added 40000.
            data.AddString(wahl);

            return true;
        }

        /// <summary>
        /// Returns the display form of a log value: the label of a matching pair, or else the
        /// number itself, plus 40000 for non-coil values from 1 to 9999. The coil test uses the id
        /// of a_data[1]. A non-numeric value without a pair is reported in a message box and leaves
        /// Value unset.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(
            IList<ITreeItem> a_data,
	        IApplicationInfo a_applicationInfo)
        {
            bool IsCoil = (a_data[1] as IBaseParameter).id > 2360;
            CDataManager data = new CDataManager(a_data);
            TConvertInResult convertIn;
            convertIn = new TConvertInResult();
	        convertIn.iconIndex = a_data[1].iconIndex;

            try
            {
                data.InitIterator();

                string value = data.ExtractString();
                ITreeItem tItem = data.GetItem();
                string osz = value + ", ";
                int count = data.GetCount();
                osz = osz + count.ToString() + ", ";
                count = count - 2;
                string strRawValue = string.Empty;
                string strText = string.Empty;
                string strComparedValue = string.Empty;

                bool bFound = false;
                while(count >= 2)
                {
                    strText = data.ExtractString();
                    strRawValue = data.ExtractString();
                    osz = osz + "(" + strText + ", " + strRawValue + "), ";
                    strComparedValue = strRawValue;
                    if (string.Compare(strComparedValue, value) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    count -= 2;
                }

                if (bFound)
                {
                    convertIn.Value = strText;
                }
                else
                {
                    int i = Convert.ToInt32(value);
                    if ((i > 0) && (i < 10000) && (!IsCoil))
                    {
                        i += 40000;
                        convertIn.Value = string.Format("{0}" , i);
                    }
                    else
                    {
                        convertIn.Value = string.Format("{0}", i);
                    }
                }
            }
            catch(Exception e)
            {
	            MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return convertIn;
        }

        /// <summary>
        /// Reverse lookup from label to raw value. There is no step back from the plus-40000 form,
        /// so "40017" without a pair comes back as "40017".
        /// </summary>
        public static string ConvertLogValue_200ToRaw(
            IList<ITreeItem> a_data,
	        IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();

            int count = data.GetCount();
            count--;
            string strTextCopy = string.Empty;
            string strRawValue = string.Empty;
            string strComparedText = string.Empty;
            string strText = string.Empty;
  
            bool bFound = false;
            while(count != 0)
            {
                strText = data.ExtractString();
                strRawValue = data.ExtractString();
                strTextCopy = strText;
                strComparedText = strTextCopy;
                if (string.Compare(strComparedText, value) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }

            if (bFound)
            {
                value = strRawValue;
            }
  
            return value;
        }

        /// <summary>
        /// Sorts the values in the first ten items in ascending order, writes them back in that
        /// order, and then writes a hex text of all ten with the two bytes of each swapped. That
        /// text is the format PostEditLogArray_200 decodes: 0x1234 appears as "3412", and ten
        /// values give 40 characters. The ushort cast keeps the low 16 bits, so 70000 sorts as
        /// 4464.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            int i, j;

            ushort[] Values = new ushort[10];

            data.InitIterator();
            for (i = 0; i < Values.Length; i++)
            {
                Values[i] = (ushort)data.ExtractInt();
            }

            Array.Sort<ushort>(Values);            

            data.MoveIterator(-10);
            string test = string.Empty;
            string dummy = string.Empty;

            for (i = 0; i < Values.Length; i++)
            {
                j = Values[i];
                j = ((j & 0x00FF) << 8) | ((j & 0xFF00) >> 8);
                data.AddString((int)Values[i]);
                dummy = string.Format("{0:X4}", j);
                test += dummy;
            }

            data.AddString(test);

            return true;
        }

        /// <summary>
        /// Decodes the hex text in the first item into a 20-byte buffer prefilled with 0xFF. Each
        /// byte pair, low byte first, becomes one 16-bit value written into the following items, so
        /// "3412" gives 0x34, 0x12 and then 0x1234. The text is then written back into the first
        /// item with AddString(text, 0, 1). Non-hex digits throw FormatException, and 42 or more
        /// digits overflow the buffer and throw IndexOutOfRangeException.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] UWArray = new byte[20];
            char[] cArray = new char[3];
            
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();

            string onlineString = data.ExtractString();
            int nCnt = UWArray.Length;

            // setzt gewandeltes ex-ana-Array neu 
            // (inkl. auto-wandeln der alten Sonder-x-ex für  Default - und Min- Max-Werten ausserhalb TreeItem)
            // - muss umgestellt werden wegen ADDITIONAL DATA des TreeItem

            Utility.FillArray1<byte>(UWArray, 0xff);

            int nCntE = onlineString.Length / 2;
            for (i = 0; i < nCntE; i++)
            {
                string sub = onlineString.Substring(i * 2, 2);
                UWArray[i] = Convert.ToByte(sub, 16);
            }

            for (i = 0; i < nCntE / 2; i++)
            {
                // Only whole byte pairs are written, so six digits give three bytes but one value.
                data.AddString((int)Convert.ToUInt16(UWArray[i * 2] | UWArray[i * 2 + 1] << 8));
            }

            data.InitIterator();
            data.AddString(onlineString, 0, 1);
        
            return true;
        }

        /// <summary>
        /// Checks the device id read from the first item against 5576. Ids below 200 are written in
        /// hex, those digits are read as decimal, and 5500 is added; for example, 0x76 (118) gives
        /// "76" and then 5576. A hex id with letter digits makes Int32.Parse throw. On a match it
        /// returns true. For an offline import or export on a protocol other than the memory
        /// module, the user may continue or cancel, with cancel as the default. Otherwise an error
        /// naming the parameter title and both ids is shown, and false is returned.
        /// </summary>
        public static CSimpleActionResult PostReadID(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            string st;
            st = string.Empty;
            int iIDAuslesen;

            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            iIDAuslesen = data.ExtractInt();

            string sParameterTitel = data.ExtractString();

            if (iIDAuslesen < 200)
            {
                string s = iIDAuslesen.ToString("X");
                iIDAuslesen = Int32.Parse(s) + 5500;
            }

            IOperatingMode o_IOperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action iActionMode = o_IOperatingMode.getAction();

            bool bCompatibleCheck = (iActionMode & TTV4Action.ImportExport) != 0;
            IApplicationRemoteControl o_IApplicationRemoteControl =
               (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bIsOnline = (o_IApplicationRemoteControl).isOnlineMode;

            int iIndexModCh = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool bNotSpeichermodul = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iIndexModCh].protocolName != "Speichermodul";

            if (iIDAuslesen == 5576)
            {
                return true;
            }
            else if (bCompatibleCheck && bNotSpeichermodul && !bIsOnline)
            {
                // Auf die Kalkulation im Online-Modus wird verzichtet, damit hier keine Blockade vorliegt

                try
                {


                    CWPFLanguageResourceManager xLang = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");

                    xLang.setLanguage(a_applicationInfo.language);

                    bool bContinue = (CMessageBox.Show(
                            xLang.getString("strDeviceDiffID").Replace(@"\r\n", "\r\n"),
                            xLang.getString("strDeviceDiffIDDesc").Replace(@"\r\n", "\r\n"),
                            a_applicationInfo.applicationTitle,
                            new String[] { xLang.getString("strContinueButton"), xLang.getString("strCancelButton") },
                            MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, null)
                            == MessageBoxResultEx.Button1);

                    if (bContinue == (true))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref st);
                string szBuffer = string.Format(st, sParameterTitel, iIDAuslesen, 5576);
                CMessageBox.Show(szBuffer, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// When the first item is 216, the range text in the second item is cut to the part after
        /// "..", so "5..90" gives "90". The result is written into the first item with
        /// AddString(text, 0, 16389). Text without ".." is left as it is.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(
            IList<ITreeItem> a_data, 
            IApplicationInfo a_applicationInfo, 
            IList<IDelayedOperation> a_delayedOperation)
        {
            int i;

            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            i = data.ExtractInt();
            string mop = data.ExtractString();

            // hier kommt der string immer mit unter
            // also MinWert..MaxWert nur den MaxWert rauskloppen
            // beninhaltet TZone,kann aber auch ein NICHTZONE-Filter haben
            if (i == 216)
            {
                int j = mop.IndexOf("..");
                if (j != -1)
                {
                    string instr = mop.Substring(j+2);
                    data.InitIterator();  // aktuelle Pos leeren
                    data.AddString(instr,0,16389);
                }
            }
            return true;
        }

        #region TestAbbild

        // lässt beim Deserialisieren nur die erwarteten Typen zu
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            /// <summary>
            /// The types the binder accepts, matched by full type name and full assembly name.
            /// </summary>
            private readonly Type[] m_aErlaubteTypen;

            public ErlaubteTypenBinder(params Type[] aErlaubteTypen)
            {
                m_aErlaubteTypen = aErlaubteTypen;
            }

            /// <summary>
            /// BinaryFormatter calls this for each type in the stream. A type not on the list
            /// throws SerializationException, which the callers catch as a failed read. The full
            /// assembly name includes the assembly version, so data naming another assembly
            /// identity is refused as well.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type typ in m_aErlaubteTypen)
                {
                    if (typ.FullName == typeName && typ.Assembly.FullName == assemblyName)
                    {
                        return typ;
                    }
                }
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }

        /// <summary>
        /// Reads the controller image stored as a serialized byte array in a fixed file below the
        /// user's local application data folder. The file must exist and have been written less
        /// than 70 seconds ago; its first byte selects the image kind, and the rest becomes the
        /// image. A stale file gives ZeitstempelFehlerhaft, and a missing or undeserializable one
        /// gives SonstigerFehler; in those cases the image stays null.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string stempelordner = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            stempelordner += "\\LandeBex\\MibeTor\\Abbild.bin";

            SpeicherabbildRegler ReglerAbbild;
            ReglerAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
            ReglerAbbild.enStatus = StatusAbbildAuslesen.AllesOK;
            // If the file does not exist, the result gets status SonstigerFehler with a null
            // image.
            byte[] anSpeicherAbbild = null;
            ReglerAbbild.anSpeicherabbild = anSpeicherAbbild;

            // es muss eine gültige Datei existieren
            if (System.IO.File.Exists(stempelordner))
            {

                // Zeitpunkt kann von der Datei ausgelesen werden
                System.IO.FileInfo Stempel = new System.IO.FileInfo(stempelordner);
                // Es muss mindestens im Minutentakt ein Eintrag in die Datei gesetzt werden
                if ((System.DateTime.Now - Stempel.LastWriteTime).TotalSeconds < 70)
                {
                    // This buffer is replaced by the array that deserialization returns.
                    anSpeicherAbbild = new byte[4097];
                    System.IO.FileStream inDatei = new System.IO.FileStream(stempelordner, System.IO.FileMode.Open);
                    try
                    {
                        BinaryFormatter BinForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // Only byte[] is accepted from the stream.
                        BinForm.Binder = new ErlaubteTypenBinder(typeof(byte[]));
                        anSpeicherAbbild = (byte[])BinForm.Deserialize(inDatei);
                        // An empty array makes this index throw IndexOutOfRangeException, which is
                        // not caught here. A first byte other than 0, 1 or 2 keeps
                        // Direktverbindung.
                        switch (anSpeicherAbbild[0])
                        {
                            case 0: ReglerAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein; break;
                            case 1: ReglerAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross; break;
                            case 2: ReglerAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung; break;
                            default:
                                break;
                        }
                        ReglerAbbild.anSpeicherabbild = new byte[4096];
                        // Copies everything after the type byte into a new 4096-byte image. A
                        // stored array longer than 4097 bytes makes Buffer.BlockCopy throw
                        // ArgumentException, and a shorter one leaves the tail zero.
                        Buffer.BlockCopy(anSpeicherAbbild, 1, ReglerAbbild.anSpeicherabbild, 0, anSpeicherAbbild.Length - 1);
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                        ReglerAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        // Closing in finally releases the file even when deserialization fails.
                        inDatei.Close();
                    }
                }
                else
                {
                    // der Stempel war nicht gut
                    ReglerAbbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                ReglerAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return ReglerAbbild;
        }

        /// <summary>
        /// Writes m_dKonvertierungen with BinaryFormatter to a file in a subfolder of the local
        /// application data folder, creating the folder and replacing any earlier file. A
        /// SerializationException gives false; other exceptions, such as a failed file open, reach
        /// the caller.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            string s = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!System.IO.Directory.Exists(s)) System.IO.Directory.CreateDirectory(s);
            s = System.IO.Path.Combine(s, "Konvertierungen.bin");

            bool bReturn = true;
            System.IO.FileStream stOutDatei = new System.IO.FileStream(s, System.IO.FileMode.Create);
            BinaryFormatter BinForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                BinForm.Serialize(stOutDatei, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                bReturn = false;
            }
            finally
            {
                stOutDatei.Close();
            }
            return bReturn;
        }

        /// <summary>
        /// Loads the byte overrides saved by KonvertierungenSichern. A missing file leaves an empty
        /// table and returns true. A file that fails to deserialize or names other types leaves
        /// m_dKonvertierungen null and returns false. The binder list names the types a serialized
        /// Dictionary&lt;int, byte&gt; carries: the dictionary, its entries and its comparer.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bReturn = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            string s = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (System.IO.File.Exists(s))
            {
                System.IO.FileStream stInDatei = new System.IO.FileStream(s, System.IO.FileMode.Open);
                try
                {
                    BinaryFormatter BinForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    BinForm.Binder = new ErlaubteTypenBinder(
                        typeof(Dictionary<int, byte>),
                        typeof(KeyValuePair<int, byte>),
                        typeof(KeyValuePair<int, byte>[]),
                        EqualityComparer<int>.Default.GetType());
                    m_dKonvertierungen = (Dictionary<int, byte>)BinForm.Deserialize(stInDatei);
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    m_dKonvertierungen = null;
                    bReturn = false;
                }
                finally
                {
                    stInDatei.Close();
                }
            }
            return bReturn;
        }


        /// <summary>
        /// Compares the two images byte by byte and records each differing offset with its
        /// converted byte in m_dKonvertierungen, which is cleared first and saved afterwards.
        /// Offsets 512 to 749, and the offsets 608, 1578 and 0x163 to 0x166, are not counted. For
        /// example, a difference at 700 is ignored, while one at 1000 is recorded and makes the
        /// result false. The loop runs over the first array's length, so a shorter second array
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bSelbeVersion = true;

            if (m_dKonvertierungen == null) m_dKonvertierungen = new Dictionary<int, byte>(); else m_dKonvertierungen.Clear();

            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (i < 512 || i > 749)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        if (!(i == 608 || 
                                i == 1578 || 
                                i == 0x163 || 
                                i == 0x164 || 
                                i == 0x165 || 
                                i == 0x166
                                ))
                        {
                            bSelbeVersion = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            // Saves on every call, including when nothing differs, so the file then holds an empty
            // table.
            KonvertierungenSichern();
            return bSelbeVersion;
        }

        /// <summary>
        /// Applies the recorded overrides in online mode. The image is built from the tree, each
        /// recorded byte is written at its offset, and the values are read back into the items.
        /// m_dKonvertierungen must not be null here, or Count throws NullReferenceException.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild AbbildSollzustand = new RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, AbbildSollzustand, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> kvp = m_dKonvertierungen.ElementAt(i);
                AbbildSollzustand.aDatentraegerabbild[kvp.Key] = kvp.Value;
            }

            RENVOTIXAnbindung_250.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, AbbildSollzustand, m_dbSPPTabelle);
        }

        #endregion

        // Wird zum Laden einer Datei verwendet: Die Datei ist mit dem DB_ENTRY Eintrag, welches die VLK Datei erhalten hat
        // Für alte Dateien wird eine neue Methode benötigt, da
        // - Parameter mit 0 im Flag gibt es nicht
        // - die Navigationsstruktur auf der VLK Datei basiert, hier also auf gegebenen Anlagenstrukturen neu
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            // Collects, in tree order, the parameters of an old-format file that can be reached
            // from its navigation list. All _PARAMETER rows are read into a table by id, then all
            // _TREE220 rows. The walk starts at the row with id "0" and follows the Next ID links,
            // keeping rows from the parameter table that have READ or WRITE text and a non-empty
            // communication item. A duplicate parameter id throws on Add, and a link to an unknown
            // item id throws KeyNotFoundException.
            List<CommonFunctions.ParameterEntry> lst = new List<CommonFunctions.ParameterEntry>();
            Dictionary<string, CommonFunctions.ParameterEntry> dictParameterNachId = new Dictionary<string, CommonFunctions.ParameterEntry>();
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator Navigator = doc.CreateNavigator();
            XPathNodeIterator Nodes = Navigator.Select("/*/_PARAMETER");
            while (Nodes.MoveNext())
            {
                CommonFunctions.ParameterEntry Parameter = new CommonFunctions.ParameterEntry();
                XPathNodeIterator Children = Nodes.Current.SelectChildren(XPathNodeType.Element);
                while (Children.MoveNext())
                {
                    if (String.Compare(Children.Current.Name, "_SDC_KTSPP_250") == 0)
                    {
                        Parameter.communicationItem = Children.Current.Value;
                    }
                    else if (String.Compare(Children.Current.Name, "NameD") == 0)
                    {
                        Parameter.name = Children.Current.Value;
                    }
                    else if (String.Compare(Children.Current.Name, "ID") == 0)
                    {
                        Parameter.Id = Children.Current.Value;
                    }
                }
                dictParameterNachId.Add(Parameter.Id, Parameter);
            }
            
            List<CMain.TreeItemStruct> listTreeItems = new List<CMain.TreeItemStruct>();
            doc = new XPathDocument(sPath); 
            Navigator = doc.CreateNavigator();
            Nodes = Navigator.Select("/*/_TREE220");
            
            while (Nodes.MoveNext())
            {
                CMain.TreeItemStruct currentItem = new CMain.TreeItemStruct();
                XPathNodeIterator Children = Nodes.Current.SelectChildren(XPathNodeType.Element);
                while (Children.MoveNext())
                {
                    if (String.Compare(Children.Current.Name, "ID") == 0)
                    {
                        currentItem.sId = Children.Current.Value;
                    }
                    // Element names containing _x0020_ are XML-encoded spaces, so these match
                    // columns named with a space, such as Item ID.
                    if (String.Compare(Children.Current.Name, "Item_x0020_ID") == 0)
                    {
                        currentItem.sItemId = Children.Current.Value;
                    }
                    if (String.Compare(Children.Current.Name, "Next_x0020_ID") == 0)
                    {
                        currentItem.sNextId = Children.Current.Value;
                    }
                    if (String.Compare(Children.Current.Name, "From_x0020_Table") == 0)
                    {
                        currentItem.sFromTable = Children.Current.Value;
                    }
                    if (String.Compare(Children.Current.Name, "READ") == 0)
                    {
                        currentItem.sRead = Children.Current.Value;
                    }
                    if (String.Compare(Children.Current.Name, "WRITE") == 0)
                    {
                        currentItem.sWrite = Children.Current.Value;
                    }
                }
                listTreeItems.Add(currentItem);
            }
            
            CMain.TreeItemStruct tmpStruct;
            GetTreeItem("0", listTreeItems, out tmpStruct);
            // The walk ends at a row without a Next ID, and that row itself is not examined. For
            // links 0 to 5 to 9 with no next at 9, rows 0 and 5 are checked. A missing id yields
            // an empty row, which also ends the walk.
            while (tmpStruct.sNextId != null)
            {
                if (tmpStruct.sFromTable == "_PARAMETER")
                {
                    if (tmpStruct.sRead != "" || tmpStruct.sWrite != "")
                    {
                        if (dictParameterNachId[tmpStruct.sItemId].communicationItem != "" && dictParameterNachId[tmpStruct.sItemId].communicationItem != null)
                        {
                            lst.Add(dictParameterNachId[tmpStruct.sItemId]);
                        }
                    }
                }
                GetTreeItem(tmpStruct.sNextId, listTreeItems, out tmpStruct);
            }
            return lst;
        }

        /// <summary>
        /// Linear search that returns the first row with the given id. When none matches, the out
        /// value is a new empty row and the result is false.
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
            CMain.TreeItemStruct dummyStruct = new CMain.TreeItemStruct();
            stFoundItem = dummyStruct;
            return false;
        }

        /// <summary>
        /// Joins the input list into text separated by semicolons, stopping at the first 255 or
        /// after 14 entries. For example, 3, 7, 255 gives "3;7", and an all-255 list gives an empty
        /// string.
        /// </summary>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string s="";
            int i=0;
            while((i<14)&&(m_anAAInputList[i]!=255))
            {
                if (i != 0) s+=";";
                s+=m_anAAInputList[i].ToString();
                i++;
            }

            return s;
        }

    } // class CConfiguration_250

} // Namespace
