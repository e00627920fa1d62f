/*
 * Static callbacks for one controller configuration, each working on a list of parameter tree
 * items (a_data) through a CDataManager cursor. The cursor arithmetic here treats every extract
 * and add as one step forward. Some callbacks rebuild values through a CObject5579_210 node.
 * Others build a byte image (Reglerabbild) from the tree with m_dbSPPTabelle, pass it through
 * RENVOTIX_230 routines and write it back with ReglerdatenImportieren. m_dbSPPTabelle must be
 * loaded first; UpdateAfterUpload_200 and GetDefaultValue load it when it is null. Static flags
 * carry decisions from one callback to the next, and differing image bytes are kept in
 * m_dKonvertierungen and saved to a file.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5575_TV4
{
    /// <summary>
    /// Holds no instance state: every field is static and shared by all callbacks, so a value set
    /// by one callback stays in place for whichever callback the host invokes next.
    /// </summary>
    public static class CConfiguration_230
    {
        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen. The image array is filled only when the file
        /// exists, is recent enough and deserializes; otherwise it stays null.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            /// <summary>
            /// Taken from the first byte of the stored array: 0, 1 and 2 select the three enum
            /// members, and any other byte keeps the initial Direktverbindung.
            /// </summary>
            public TypDatenabbild nAbbildTyp;
            /// <summary>
            /// After a successful read this is a fresh 4096-byte array holding the stored bytes
            /// from index 1 onward, shifted down by one.
            /// </summary>
            public byte[] anSpeicherabbild;
            /// <summary>
            /// Callers treat only AllesOK as a usable image and fall back to an empty image and a
            /// message for the other two states.
            /// </summary>
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// UpdateAfterUpload_200 uses this to decide which address ranges of a read image are
        /// replaced with cold-start bytes before import.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung
        }

        /// <summary>
        /// ZeitstempelFehlerhaft means the file is older than the 70-second window; SonstigerFehler
        /// covers a missing file and a SerializationException while reading it.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        /// <summary>
        /// Nine short values, 1 through 9 in ascending order.
        /// </summary>
        public static short[] CONummern = new short[]
             {1, 2, 3, 4, 5, 6, 7, 8, 9
            };

        /// <summary>
        /// Ten entries: the first two are 0 and the rest are multiples of 24 between 24 and 192,
        /// not in ascending order.
        /// </summary>
        public static short[] anFBNrSegment = new short[]    
            {0,  0,  24, 168, 48, 72, 96, 120, 144, 192
            };

        /// <summary>
        /// File name that SPPDictionaryErzeugen opens in the parent of the module directory it is
        /// given.
        /// </summary>
        public static string m_strDataBase = "KTSPP5575.xml";
        /// <summary>
        /// Same text as the element name that both dictionary builders use literally in their XPath
        /// queries, so editing this field does not change what they select.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5575_230";

        /// <summary>
        /// Fills m_dbSPPTabelle (integer SPP_ID to entry) and m_dbEEAdrSPPIds (Position to all SPP
        /// IDs at that position) from the XML table. Both dictionaries are replaced on every call.
        /// A duplicate SPP_ID makes Dictionary.Add throw ArgumentException, and a non-numeric
        /// Position or SPP_ID makes the conversions throw FormatException.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // Appending "\..\" climbs one directory, so for a module directory X\Mod the XML file
            // is expected in X.
            string strPathOfAssembly = sPath + "\\..\\";
            XPathDocument xmlDoc = new XPathDocument(strPathOfAssembly + m_strDataBase);
            XPathNavigator Nav = xmlDoc.CreateNavigator();
            // Each matched element is one table row; its child elements carry the column values.
            XPathNodeIterator iterator = Nav.Select("/_KTSPP5575/SSP_SPP_5575_230");
            // Both dictionaries are created before any row is read. Callers test m_dbSPPTabelle
            // for null to decide whether this method must run.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (iterator.MoveNext())
            {
                // A fresh entry per row. Columns that are absent keep the entry's initial values,
                // and unknown child elements fall into the empty else branch.
                DB_ENTRY stEntry = new DB_ENTRY();
                XPathNodeIterator children = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    // string.Compare with two arguments is case-sensitive, so an element named
                    // "position" would not match.
                    if (string.Compare(children.Current.Name, "Position") == 0)
                    {
                        stEntry.nPos = Convert.ToInt32(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Typ_SPP") == 0)
                    {
                        stEntry.strType = children.Current.Value;
                    }
                    else if (string.Compare(children.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean accepts "True" and "False" in any letter case; any
                        // other text throws FormatException and stops the whole load.
                        stEntry.bOnlineRead = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Offline-Read") == 0)
                    {
                        stEntry.bOfflineRead = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Online-Write") == 0)
                    {
                        stEntry.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Offline-Write") == 0)
                    {
                        stEntry.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Online-Reset") == 0)
                    {
                        stEntry.bOnlineReset = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "SPP_ID") == 0)
                    {
                        stEntry.strSPP_ID = children.Current.Value;
                    }
                    else if (string.Compare(children.Current.Name, "ID") == 0)
                    {
                        stEntry.strID = children.Current.Value;
                    }
                    else
                    {
                    }
                }
                // Splits Typ_SPP at the first colon: "A:B:C" gives type "A" and subtype "B:C";
                // text with no colon keeps the full type and an empty subtype.
                int nPos = stEntry.strType.IndexOf(':');
                if (nPos == -1)
                {
                    stEntry.strSubType = "";
                }
                else
                {
                    stEntry.strSubType = stEntry.strType.Substring(nPos + 1);
                    stEntry.strType = stEntry.strType.Substring(0, nPos);

                }

                // The key is the SPP_ID parsed as an integer, so "007" and "7" would collide and
                // throw on the second Add.
                m_dbSPPTabelle.Add(Convert.ToInt32(stEntry.strSPP_ID), stEntry);

                // Several rows may share one Position; their SPP IDs are collected in file order
                // in a single list.
                if (m_dbEEAdrSPPIds.ContainsKey(stEntry.nPos))
                {
                    m_dbEEAdrSPPIds[stEntry.nPos].Add(int.Parse(stEntry.strSPP_ID));
                }
                else
                {
                    List<int> newEntry = new List<int>();
                    newEntry.Add(int.Parse(stEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(stEntry.nPos, newEntry);
                }
            }
        }

        /// <summary>
        /// Same row parsing as SPPDictionaryErzeugen, but from a full file path, keyed by the
        /// SPP_ID text unchanged, and returned without touching any static field. The LoadFile
        /// branch uses it for files of version 200 and above.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument xmlDoc = new XPathDocument(sPath);
            XPathNavigator Nav = xmlDoc.CreateNavigator();
            XPathNodeIterator iterator = Nav.Select("/_KTSPP5575/SSP_SPP_5575_230");

            Dictionary<string, DB_ENTRY> AltesSPPDictionary = new Dictionary<string, DB_ENTRY>();

            while (iterator.MoveNext())
            {
                DB_ENTRY stEntry = new DB_ENTRY();
                XPathNodeIterator children = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (string.Compare(children.Current.Name, "Position") == 0)
                    {
                        stEntry.nPos = Convert.ToInt32(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Typ_SPP") == 0)
                    {
                        stEntry.strType = children.Current.Value;
                    }
                    else if (string.Compare(children.Current.Name, "Online-Read") == 0)
                    {
                        stEntry.bOnlineRead = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Offline-Read") == 0)
                    {
                        stEntry.bOfflineRead = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Online-Write") == 0)
                    {
                        stEntry.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Offline-Write") == 0)
                    {
                        stEntry.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "Online-Reset") == 0)
                    {
                        stEntry.bOnlineReset = Convert.ToBoolean(children.Current.Value);
                    }
                    else if (string.Compare(children.Current.Name, "SPP_ID") == 0)
                    {
                        stEntry.strSPP_ID = children.Current.Value;
                    }
                    else if (string.Compare(children.Current.Name, "ID") == 0)
                    {
                        stEntry.strID = children.Current.Value;
                    }
                    else
                    {
                    }
                }
                int nPos = stEntry.strType.IndexOf(':');
                if (nPos == -1)
                {
                    stEntry.strSubType = "";
                }
                else
                {
                    stEntry.strSubType = stEntry.strType.Substring(nPos + 1);
                    stEntry.strType = stEntry.strType.Substring(0, nPos);

                }

                // String keys: "007" and "7" are distinct here, unlike in the integer-keyed table.
                // A repeated SPP_ID text still throws ArgumentException.
                AltesSPPDictionary.Add(stEntry.strSPP_ID, stEntry);
            }

            return AltesSPPDictionary;
        }
        /**
        * \brief		Set parameters as temporary return variables, needed for online-view download data!
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads the node from the cursor, applies the preset for a changed Anlage number, then
            // writes every block back in a fixed order. Each Update call consumes its own block,
            // so reordering them would shift all later writes. Any exception is traced and the
            // method still returns true.
            try
            {
                string serial = string.Format("{0:d}", CGlobals.g_iUserLevel);

                IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
                CObject5579_210 ObjectNode = new CObject5579_210();

                // The user level is set from the database before ExtractCommonData, so the node
                // reads the common data with the current level in place.
                ObjectNode.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                ObjectNode.ExtractCommonData(ref dataIterator);

                // wenn sich die Anlagennummer geändert hat
                if (ObjectNode.conf.anlagen_nummer_intern != ObjectNode.conf.anlagen_nummer_vorherige)
                {
                    // The Anlage number is stored times ten, so 23 selects the 2.3 preset. Numbers
                    // without a case fall to the default branch and keep the node's data as read.
                    switch (ObjectNode.conf.anlagen_nummer_intern)
                    {
                        case 10:    // --> Anlage 1.0
                            ObjectNode.anlagen_vorgabe_10();
                            break;
                        case 11:    // --> Anlage 1.1
                            ObjectNode.anlagen_vorgabe_11();
                            break;
                        case 12:    // --> Anlage 1.2
                            ObjectNode.anlagen_vorgabe_12();
                            break;
                        case 13:    // --> Anlage 1.3
                            ObjectNode.anlagen_vorgabe_13();
                            break;
                        case 15:    // --> Anlage 1.5
                            ObjectNode.anlagen_vorgabe_15();
                            break;
                        case 16:    // --> Anlage 1.6
                            ObjectNode.anlagen_vorgabe_16();
                            break;
                        case 19:    // --> Anlage 1.9
                            ObjectNode.anlagen_vorgabe_19();
                            break;
                        case 20:    // --> Anlage 2.0
                            ObjectNode.anlagen_vorgabe_20();
                            break;
                        case 21:    // --> Anlage 2.1
                            ObjectNode.anlagen_vorgabe_21();
                            break;
                        case 22:    // --> Anlage 2.2
                            ObjectNode.anlagen_vorgabe_22();
                            break;
                        case 23:    // --> Anlage 2.3
                            ObjectNode.anlagen_vorgabe_23();
                            break;
                        case 30:    // --> Anlage 3.0
                            ObjectNode.anlagen_vorgabe_30();
                            break;
                        case 31:    // --> Anlage 3.1
                            ObjectNode.anlagen_vorgabe_31();
                            break;
                        case 32:    // --> Anlage 3.2
                            ObjectNode.anlagen_vorgabe_32();
                            break;
                        case 33:    // --> Anlage 3.3
                            ObjectNode.anlagen_vorgabe_33();
                            break;
                        case 35:    // --> Anlage 3.5
                            ObjectNode.anlagen_vorgabe_35();
                            break;
                        case 40:    // --> Anlage 4.0
                            ObjectNode.anlagen_vorgabe_40();
                            break;
                        case 41:    // --> Anlage 4.1
                            ObjectNode.anlagen_vorgabe_41();
                            break;
                        case 45:    // --> Anlage 4.5
                            ObjectNode.anlagen_vorgabe_45();
                            break;
                        case 100:   // --> Anlage 10.0
                            ObjectNode.anlagen_vorgabe_100();
                            break;
                        case 101:   // --> Anlage 10.1
                            ObjectNode.anlagen_vorgabe_101();
                            break;
                        case 110:   // --> Anlage 11.0
                            ObjectNode.anlagen_vorgabe_110();
                            break;
                        case 111:   // --> Anlage 11.1
                            ObjectNode.anlagen_vorgabe_111();
                            break;
                        case 112:   // --> Anlage 11.2
                            ObjectNode.anlagen_vorgabe_112();
                            break;
                        case 116:   // --> Anlage 11.6
                            ObjectNode.anlagen_vorgabe_116();
                            break;
                        case 119:   // --> Anlage 11.9
                            ObjectNode.anlagen_vorgabe_119();
                            break;
                        default:
                            // Logs the number divided by ten with two decimals, for example 57 as
                            // "5.70", with the current culture's decimal separator.
                            Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", (double)ObjectNode.conf.anlagen_nummer_intern / (double)10));
                            break;
                    }
                }
                // Runs after any preset and before the CO and PA setup, so the setup sees the
                // final way the Anlage works. PostReadAnlage_200 does not make this call.
                ObjectNode.SetzeAnlagenFunktionsweise();
                ObjectNode.setup_co_daten();
                ObjectNode.setup_pa_daten();
                // Writes the common block back; the cursor is left at the first item of the block
                // that the copy loop below duplicates.
                ObjectNode.UpdateCommonData(ref dataIterator);

                // Each pass reads item p, writes it to p+166 and returns to p+1. After 166 passes
                // the block p..p+165 has been copied onto p+166..p+331, and the cursor sits at
                // p+166, where UpdateConfData then reads the copy.
                for (int i = 0; i < 166; ++i)
                {
                    string temp = dataIterator.ExtractString();
                    dataIterator.MoveIterator(165);
                    dataIterator.AddString(temp, 0, 2);
                    dataIterator.MoveIterator(-166);
                }

                ObjectNode.UpdateConfData(ref dataIterator);

                // Same shifted copy for a 90-item block: item q goes to q+90, and the cursor ends
                // at the start of the copy, ready for the PA updates.
                for (int i = 0; i < 90; ++i)
                {
                    string temp = dataIterator.ExtractString();
                    dataIterator.MoveIterator(89);
                    dataIterator.AddString(temp, 0, 2);
                    dataIterator.MoveIterator(-90);
                }
                // The PA blocks follow each other in the list, so these calls must stay in this
                // order.
                ObjectNode.UpdatePA1Data(ref dataIterator);
                ObjectNode.UpdatePA2Data(ref dataIterator);
                ObjectNode.UpdatePA4Data(ref dataIterator);
                ObjectNode.UpdatePA5Data(ref dataIterator);

                ObjectNode.UpdateFuehlerData(ref dataIterator);
                // The item after the sensor block replaces the user level before UpdateTreeItems
                // reads the remaining items.
                ObjectNode.m_iUserLevel = dataIterator.ExtractInt();
                ObjectNode.UpdateTreeItems(ref dataIterator);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            // The bool converts to CSimpleActionResult, so the host always sees success, even when
            // the catch above ran.
            return true;
        }
        /**
        * \brief		Set parameters as temporary return variables, needed for online-view download data!
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Same preset and write-back sequence as Set_Anlage_200, but without the try block,
            // without SetzeAnlagenFunktionsweise and without the two block copies, so exceptions
            // reach the host.
            string serial = string.Format("{0}", CGlobals.g_iUserLevel);
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            CObject5579_210 ObjectNode = new CObject5579_210();

            ObjectNode.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            ObjectNode.ExtractCommonData(ref dataIterator);

            // wenn sich die Anlagennummer geändert hat
            if (ObjectNode.conf.anlagen_nummer_intern != ObjectNode.conf.anlagen_nummer_vorherige)
            {
                switch (ObjectNode.conf.anlagen_nummer_intern)
                {
                    case 10:    // --> Anlage 1.0
                        ObjectNode.anlagen_vorgabe_10();
                        break;
                    case 11:    // --> Anlage 1.1
                        ObjectNode.anlagen_vorgabe_11();
                        break;
                    case 12:    // --> Anlage 1.2
                        ObjectNode.anlagen_vorgabe_12();
                        break;
                    case 13:    // --> Anlage 1.3
                        ObjectNode.anlagen_vorgabe_13();
                        break;
                    case 15:    // --> Anlage 1.5
                        ObjectNode.anlagen_vorgabe_15();
                        break;
                    case 16:    // --> Anlage 1.6
                        ObjectNode.anlagen_vorgabe_16();
                        break;
                    case 19:    // --> Anlage 1.9
                        ObjectNode.anlagen_vorgabe_19();
                        break;
                    case 20:    // --> Anlage 2.0
                        ObjectNode.anlagen_vorgabe_20();
                        break;
                    case 21:    // --> Anlage 2.1
                        ObjectNode.anlagen_vorgabe_21();
                        break;
                    case 22:    // --> Anlage 2.2
                        ObjectNode.anlagen_vorgabe_22();
                        break;
                    case 23:    // --> Anlage 2.3
                        ObjectNode.anlagen_vorgabe_23();
                        break;
                    case 30:    // --> Anlage 3.0
                        ObjectNode.anlagen_vorgabe_30();
                        break;
                    case 31:    // --> Anlage 3.1
                        ObjectNode.anlagen_vorgabe_31();
                        break;
                    case 32:    // --> Anlage 3.2
                        ObjectNode.anlagen_vorgabe_32();
                        break;
                    case 33:    // --> Anlage 3.3
                        ObjectNode.anlagen_vorgabe_33();
                        break;
                    case 35:    // --> Anlage 3.5
                        ObjectNode.anlagen_vorgabe_35();
                        break;
                    case 40:    // --> Anlage 4.0
                        ObjectNode.anlagen_vorgabe_40();
                        break;
                    case 41:    // --> Anlage 4.1
                        ObjectNode.anlagen_vorgabe_41();
                        break;
                    case 45:    // --> Anlage 4.5
                        ObjectNode.anlagen_vorgabe_45();
                        break;
                    case 100:   // --> Anlage 10.0
                        ObjectNode.anlagen_vorgabe_100();
                        break;
                    case 101:   // --> Anlage 10.1
                        ObjectNode.anlagen_vorgabe_101();
                        break;
                    case 110:   // --> Anlage 11.0
                        ObjectNode.anlagen_vorgabe_110();
                        break;
                    case 111:   // --> Anlage 11.1
                        ObjectNode.anlagen_vorgabe_111();
                        break;
                    case 112:   // --> Anlage 11.2
                        ObjectNode.anlagen_vorgabe_112();
                        break;
                    case 116:   // --> Anlage 11.6
                        ObjectNode.anlagen_vorgabe_116();
                        break;
                    case 119:   // --> Anlage 11.9
						ObjectNode.anlagen_vorgabe_119();
                        break;
                    default:
                        Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", (double)ObjectNode.conf.anlagen_nummer_intern / (double)10));
                        break;
                }
            }
            // Without the SetzeAnlagenFunktionsweise step, setup starts from the preset or the
            // data just read.
            ObjectNode.setup_co_daten();
            ObjectNode.setup_pa_daten();
            ObjectNode.UpdateCommonData(ref dataIterator);
            ObjectNode.UpdateConfData(ref dataIterator);
            ObjectNode.UpdatePA1Data(ref dataIterator);
            ObjectNode.UpdatePA2Data(ref dataIterator);
            ObjectNode.UpdatePA4Data(ref dataIterator);
            ObjectNode.UpdatePA5Data(ref dataIterator);

            ObjectNode.UpdateFuehlerData(ref dataIterator);
            // This extract is still needed to move the cursor past the user-level item, although
            // the next line overwrites the value.
            ObjectNode.m_iUserLevel = dataIterator.ExtractInt();
            // The database user level wins over the value read from the list, so UpdateTreeItems
            // always runs with the current session's level.
            ObjectNode.m_iUserLevel = ObjectNode.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            ObjectNode.UpdateTreeItems(ref dataIterator);

            return true;
        }

        /**
        * \brief		set language
        */
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            // Registered at the end of UpdateAfterUpload_200 on the database's
            // languageChangedEvent; a sender that is not an IBaseDatabase makes this cast throw
            // InvalidCastException.
            IBaseDatabase database = (IBaseDatabase)sender;
            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
        }

        /// <summary>
        /// Rebuilds the image from the tree, applies the interlocks, writes the result back to the
        /// tree, and then stores the compressed full image in parameter 9999. The LoadFile branch
        /// decompresses that parameter again when a loaded file contains only ID 9999.
        /// m_dbSPPTabelle must already be loaded.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data, int Ist5575_8)
        {
            // A new image per call; no image is shared with other callbacks.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, Ist5575_8);
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            IXRIRIO.GalvaVio.AppDatenaustausch.CompleteAbbildHeader header = new IXRIRIO.GalvaVio.AppDatenaustausch.CompleteAbbildHeader();
            header.type = 5575;
            // Parameters 2 and 3 give the firmware version and the low serial word. The ushort
            // cast keeps only the low 16 bits, so 70000 would become 4464.
            header.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            header.hwVersion = 0;
            header.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            header.serialHi = 0;
            // Parameter 9999 must exist in the current table; the indexer decides what happens
            // when it does not.
            a_data[0].database.currentParameterTable.parameters[9999].Value = IXRIRIO.GalvaVio.AppDatenaustausch.GetCompressedStringForAbbild(lokalesAbbild.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Runs after data has reached the tree and branches on the operating mode's action: NEW,
        /// Start, Read or All, ReadMemoryModule, LoadFile (two calls per load) and the rest. Every
        /// path that does not return early then stores the 9999 image, sets up the language once,
        /// and undoes a "modified" mark that only this method caused.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {     
            // Captured before any value changes, so the check at the end can tell changes made
            // here from changes the user already had.
            bool bModifiedVorZugriffAufAdaptivWert = ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();
            
            // The loaded-file code works in this directory, so it is created here when missing.
            if (!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            IXRIRIO.TV4Interfaces.TTV4Action enAction;
            bool bDownload = false;

            // Lazy load of the SPP table; the image calls below pass it to every generate and
            // import call.
            if (m_dbSPPTabelle == null) SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            try
            {
                Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));
                IXRIRIO.TV4Interfaces.IOperatingMode opMode = (IXRIRIO.TV4Interfaces.IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                enAction = opMode.getAction();
                Trace.WriteLine(string.Format("ccccc {0}", enAction));
                IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControl = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool bOnline = remoteControl.isOnlineMode;
                IXRIRIO.CoreObjects.ITreeItem treeItem;

                #region Anlagenabfrage bei unbekannter Anlage
                // Looks for the parameter with id 6 and acts only when bit 0 of the first list
                // item's flags is set. A value listed in CMain.Anlagen5575_8 marks parameter 8
                // with 1. Any other value is replaced by 10, and the image is rebuilt for that
                // Anlage.
                for (int i = 0; i < a_data.Count; i++)
                {
                    if (a_data[i] is IXRIRIO.CoreObjects.IBaseParameter)
                    {
                        if (((IXRIRIO.CoreObjects.IBaseParameter)a_data[i]).id == 6)
                        {
                            // The flag is read from a_data[0], not from the item with id 6.
                            if (((int)a_data[0].parameterFlags & 1) == 1)
                            {

                                // Parameter 8 is taken from the database's current table, not from
                                // a_data.
                                if (CMain.Anlagen5575_8.Contains(a_data[i].intValue))
                                {
                                    treeItem = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];   // IDs: 8    Anlage
                                    treeItem.intValue = 1;
                                }
                                else
                                {
                                    // 10 is one of the numbers the Anlage switch in Set_Anlage_200
                                    // handles; Anlage_Aendern then cold-starts an image and
                                    // imports it for that number.
                                    a_data[i].Value = "10";
                                    Anlage_Aendern(a_data, a_applicationInfo, a_delayedOperation);
                                }

                                // Stops at the first id-6 item whose flag test passed, so only one
                                // such item is ever handled.
                                break;
                            }
                        }
                    }
                }
                #endregion Anlagenabfrage bei unbekannter Anlage

                // A new document: discards the recorded conversions and saves a freshly computed
                // cold-start image through KaltstartabbildAustausch.
                if ((int)enAction == (int)IXRIRIO.TV4Interfaces.TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                    // CMain.Ist5575_8 picks the device variant, and every RENVOTIX call in this
                    // file passes it.
                    RENVOTIX_230.RENVOTIXReglerKaltstart(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(lokalesAbbild.aDatentraegerabbild);
                }

                // Subscribes the load, read and write handlers on every call with the Start
                // action; the += adds one more subscription each time.
                if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.Start)
                {
                    ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<IXRIRIO.TV4Interfaces.CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<IXRIRIO.TV4Interfaces.CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<IXRIRIO.TV4Interfaces.CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    bool bOfflineMode = false;
                    try
                    {
                        // Only the access matters: any exception, for example from an empty list,
                        // is taken as offline mode and returns at once. That skips the 9999 image,
                        // the language setup and the modified-flag check below.
                        if (a_data[0].communicationItem != null)
                        {
                            bOfflineMode = false;
                        }
                    }
                    catch (Exception)
                    {
                        bOfflineMode = true;
                        // Returns before the cold-start import, so such a list gets none of the
                        // later steps.
                        return true;
                    }

                    //beim kaltstart berechnen, da nach dem Laden das Abbild im OnlineModus nicht ausgelesen wird
                    if (!bOnline)
                    {
                        // Offline: the tree is filled from a cold-start image right away, because
                        // the image is not read back after loading in online mode, as the comment
                        // above notes.
                        bDownload = true;
                        IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_230.RENVOTIXReglerKaltstart(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                        IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                    }
                }

                else if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.Read || enAction == IXRIRIO.TV4Interfaces.TTV4Action.All)
                {
                    // Read or All: the base is the image file written by a direct connection,
                    // merged with cold-start bytes, offered for version conversion and imported.
                    IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);

                    // The image from the file is used as the base when the status is AllesOK.
                    // See DatenabbildVonDateiAuslesen for the case of a missing file.
                    SpeicherabbildRegler DatenabbildDatei = DatenabbildVonDateiAuslesen();
                    // Parameter 2 holds the firmware version as an integer, for example 131 for
                    // 1.31.
                    int iSWVersion = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // For firmware below 132 only byte 1578 is set to 131. Bytes 1578 and 1579 are
                    // read as one UInt16 version further down, so with a zero high byte the
                    // version reads 131.
                    if (DatenabbildDatei.enStatus == CConfiguration_230.StatusAbbildAuslesen.AllesOK && iSWVersion < 132)
                    {
                        DatenabbildDatei.anSpeicherabbild[1578] = 131;
                    }

                    // When the status is not AllesOK this array may be null; the else branch below
                    // then replaces the whole image.
                    lokalesAbbild.aDatentraegerabbild = DatenabbildDatei.anSpeicherabbild;

                    if (DatenabbildDatei.enStatus == CConfiguration_230.StatusAbbildAuslesen.AllesOK)
                    {
                        IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild2 = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);

                        // A direct-connection image is taken as is, with no cold-start bytes
                        // merged in.
                        if (DatenabbildDatei.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {   // nur im VG möglich
                        }
                        else
                        {
                            // Cold-start reference whose bytes replace the parts of the file image
                            // that are taken from cold start.
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Kaltstartabbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_230.RENVOTIXReglerKaltstart(ref Kaltstartabbild, CMain.Ist5575_8(a_applicationInfo));

                            // Addresses in the 512..749 window that keep their bytes from the
                            // file; every other byte of the window is overwritten with cold-start
                            // data.
                            List<int> conNichtImSpeicherabbild = new List<int> {  513,514,515,517,518,519,521,
                                522,523,524,525,528,529,530,531,572,573,574,578,579,580};
                            // 238 bytes starting at 512, so addresses 512 through 749. For example
                            // 520 is not in the list and comes from cold start, while 513 is in
                            // the list and keeps the file's byte.
                            for (int i = 0; i < 238; i++)
                            {
                                int StartAdresse = 512;
                                if (!conNichtImSpeicherabbild.Contains(i + StartAdresse))
                                {
                                    lokalesAbbild.aDatentraegerabbild[i + StartAdresse] = Kaltstartabbild.aDatentraegerabbild[i + StartAdresse];
                                }
                            }

                            if (DatenabbildDatei.nAbbildTyp == TypDatenabbild.SpeichermodulGross)       // Version 1.9++ und 5580-02
                            {
                                // PA RefOut ist hier bereits enthalten
                            }
                            // A small memory-module image also takes the 152 bytes from 2048
                            // through 2199 from cold start; the large type skips this.
                            if (DatenabbildDatei.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)       // alle 1.5x und alle 5580-01
                            {
                                Buffer.BlockCopy(Kaltstartabbild.aDatentraegerabbild, Convert.ToInt32(2048), lokalesAbbild.aDatentraegerabbild, Convert.ToInt32(2048), 152);
                            }
                            // Bytes 2200 through 4095 always come from cold start: 2200 + 1896 =
                            // 4096, the end of a 4096-byte image.
                            Buffer.BlockCopy(Kaltstartabbild.aDatentraegerabbild, Convert.ToInt32((1024 + 1024 + 152)), lokalesAbbild.aDatentraegerabbild, Convert.ToInt32((1024 + 1024 + 152)), 1896);
                            // The merged image goes into the tree before the version comparison,
                            // so the unconverted values are in place even if the user declines.
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                        }

                        // Both wrappers share the same array. The conversion therefore works on
                        // lokalesAbbild's bytes too, unless RENVOTIXVersionskonvertierung replaces the
                        // array.
                        lokalesAbbild2.aDatentraegerabbild = lokalesAbbild.aDatentraegerabbild;
                        RENVOTIX_230.RENVOTIXVersionskonvertierung(ref lokalesAbbild2, CMain.Ist5575_8(a_applicationInfo));

                        // Besides comparing, this records every differing byte in
                        // m_dKonvertierungen and saves them to the conversions file.
                        if (AbbilderVergleichen(lokalesAbbild.aDatentraegerabbild, lokalesAbbild2.aDatentraegerabbild))
                        {
                            // look's identical
                        }
                        else
                        {
                            // The default value of parameter 2 is the module's own version,
                            // compared below with the version stored in the image.
                            IXRIRIO.CoreObjects.ITreeItem SW_Version5579 = a_data[0].database.currentParameterTable.parameters[2];

                            string sDefaultValue = SW_Version5579.defaultValue;
                            // The integer default is shown with two decimals in en-US format:
                            // "230" becomes "2.30".
                            sDefaultValue = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(sDefaultValue) / 100.0);

                            string strTitel = "";
                            string strBody = "";
                            string strOkay = "";
                            string strAbbruch = "";

                            /// <summary>
                            /// Dialog anzeigen
                            /// </summary>   
                            IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager languageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strTitel = languageResourceManager.getString("strVersionConversionCompatible");
                            strBody = languageResourceManager.getString("strVersionConversionCompatibleDesc");
                            strOkay = languageResourceManager.getString("strVersionConvertButton");
                            strAbbruch = languageResourceManager.getString("strCancelButton");

                            // The device version is the UInt16 at bytes 1578..1579 of the image,
                            // shown the same way, for example 228 as "2.28".
                            string sReadValue = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(lokalesAbbild.aDatentraegerabbild, 1578) / 100.0);

                            bool bUserChoice = false;
                            // When CMain.SameDecade returns false the user must confirm the
                            // conversion. When it returns true the conversion is applied whenever
                            // the two numbers differ, with no dialog.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(lokalesAbbild.aDatentraegerabbild, 1578), int.Parse(SW_Version5579.defaultValue)))
                            {
                                bUserChoice = true;
                                if (IXRIRIO.CommonWPFControls.CMessageBox.Show(strTitel, strBody.Replace("$DEVICEVERSION$", sReadValue).Replace("$MODULVERSION$", sDefaultValue),
                                    a_applicationInfo.applicationTitle, new string[] { strOkay, strAbbruch }, IXRIRIO.CommonWPFControls.MessageBoxIcon.Warning, IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button1) != IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1)
                                {
                                    bUserChoice = false;
                                }
                            }
                            else
                            {
                                // Equal versions leave bUserChoice false, so the converted image
                                // is not used.
                                bUserChoice = (BitConverter.ToUInt16(lokalesAbbild.aDatentraegerabbild, 1578)) != int.Parse(SW_Version5579.defaultValue);
                            }

                            // Adopting the converted image also recomputes interlocks and imports,
                            // so the later recomputation must be skipped once.
                            if (bUserChoice)
                            {
                                lokalesAbbild.aDatentraegerabbild = lokalesAbbild2.aDatentraegerabbild;
                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                                // Suppresses the recomputation from the tree further down for this
                                // call only; the else branch there sets the flag back to true.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // No readable file: the image starts empty, and the recomputation below
                        // fills it from the tree's current values.
                        lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);

                        IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager languageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strTitel = "";
                        string strOkay = languageResourceManager.getString("strVersionConvertButton");
                        IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTitel);
                        IXRIRIO.CommonWPFControls.CMessageBox.Show(strTitel, strOkay, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK);

                        // Also switches off online conversion for the session until something sets
                        // it again.
                        m_bConversionOnline = false;
                    }

                    // The flag is consumed once: when an import has already run, this call skips
                    // the recomputation and sets the flag to true for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                        RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                        IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        // Restores the default for the next call after one skipped recomputation.
                        m_bVerriegelungenBerechnen = true;
                    }
                    // Every read path ends by resetting the flagged input parameters to their
                    // defaults.
                    SanityCheckGeraetAusgelesen(a_data);
                }

                else if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.ReadMemoryModule)
                {
                    // Reading a memory module: parameters bound to six communication items get "2"
                    // in place of "0". Any exception for an item is ignored, and the loop goes on
                    // with the next one.
                    foreach (ITreeItem treeItemLocal in a_data)
                    {
                        try
                        {
                            if (treeItemLocal is IXRIRIO.CoreObjects.IBaseParameter)
                            {
                                // Comparison is on the exact communication item text; other items
                                // keep their value.
                                if (treeItemLocal.communicationItem == "178" || treeItemLocal.communicationItem == "181" || treeItemLocal.communicationItem == "184" ||
                                    treeItemLocal.communicationItem == "361" || treeItemLocal.communicationItem == "364" || treeItemLocal.communicationItem == "367")
                                {
                                    // Only a value of exactly "0" changes; "2" or any other value
                                    // stays as read.
                                    if (treeItemLocal.Value == "0")
                                        treeItemLocal.Value = "2";
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (enAction == IXRIRIO.TV4Interfaces.TTV4Action.LoadFile)
                {
                    // LoadFile calls arrive in pairs. The first call, before the file is applied,
                    // plants a marker and sets m_bEventVorLadenAbgeschlossen; the second call does
                    // the import work and clears it again.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // Reset on the first call; the second call sets it only if the marker
                        // still reads 10.
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem treeItemLocal in a_data)
                        {
                            if (treeItemLocal.name == "NEUEVERSION432INDIKATOR")
                            {
                                treeItemLocal.Value = "10"; //Wert auf 10 Setzen um Neue Ladelogik zu aktivieren ist zweite Anzahl Ladenvorgaenge nach Oeffnen
                                break;
                            }
                        }
                        // The next LoadFile call takes the else branch; interlocks are not
                        // computed on this first call.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // Second call: clear the pairing flag and, unless an import below clears
                        // it again, recompute interlocks at the end.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        // The processed file gives the ID list that decides between the
                        // direct-image path and the remapping path.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile TrovisFileToLoadProcesssed = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> lIdListofLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(TrovisFileToLoadProcesssed);

                        // Direktverbindung  9999 Speicherung, beim Laden wird keine raw value Logik angewendet 
                        if (lIdListofLoadedFile[0] == "9999" && lIdListofLoadedFile.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999)) // Parameter Direktverbindung vorhanden?
                            {
                                // The tree's parameter 9999 holds the compressed full image that
                                // ErzeugeKomplettesAbbildFuerID9999 writes.
                                string strKompletteReglerabbild = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] abuff = IXRIRIO.GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString(strKompletteReglerabbild);
                                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                                Buffer.BlockCopy(abuff, 0, lokalesAbbild.aDatentraegerabbild, 0, abuff.Length);
                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {
                            // Reads the marker planted by the first call and puts it back to its
                            // default so later tree logic sees a neutral value.
                            foreach (ITreeItem treeItemLocal in a_data)
                            {
                                if (treeItemLocal.name == "NEUEVERSION432INDIKATOR")
                                {
                                    // When the marker still reads "10" after the file was applied,
                                    // the remapping path below runs.
                                    if (treeItemLocal.Value == "10") //Neue Ladelogik bei Ver 4.32.2 und neuer
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    treeItemLocal.Value = treeItemLocal.defaultValue;   //Wert auf 0 setzen um Logik in Actstr.Temp in Treeview nicht unnoetig zu aktualisieren!
                                    break;
                                }
                            }

                            // Remaps an older file layout onto this image: flag variables are
                            // rebuilt from their bits, an image is generated from the file's old
                            // table and converted if needed, and the interlocks are then computed.
                            if (m_bGeladeneDateiFormat422)
                            {
                                List<string> ListEditedItem = TrovisDllGemeinsameKlassen.LoadFile.GetListOfEditedItems(TrovisFileToLoadProcesssed);

                                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                                Dictionary<string, DB_ENTRY> OldDicSppEntrys = null;
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lParameterList = null;

                                // The file's version text must parse as an integer; 200 or more
                                // uses the bundled old table and parameter list, lower versions
                                // use ones derived from the file itself.
                                if (int.Parse(TrovisFileToLoadProcesssed.version) >= 200)
                                {
                                    // OldKTSPP422.xml and Old422.xml are read from the module
                                    // directory.
                                    OldDicSppEntrys = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    lParameterList = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    // For versions below 200 the old SPP table is derived from the
                                    // file's database name and version.
                                    OldDicSppEntrys = TrovisDllGemeinsameKlassen.CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), TrovisFileToLoadProcesssed.database, TrovisFileToLoadProcesssed.version);
                                    lParameterList = TrovisDllGemeinsameKlassen.LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, TrovisFileToLoadProcesssed);
                                }

                                // FlagbitsToBehandle mirrors the keys of FlagbitsCorrelated, which
                                // maps each flag variable to the indexes of its bit entries in
                                // lParameterList.
                                List<string> FlagbitsToBehandle = new List<string>();
                                Dictionary<string, List<int>> FlagbitsCorrelated = new Dictionary<string, List<int>>();

                                // Entries whose communication item contains '&' are bits of a flag
                                // variable, grouped by that item without the '&'.
                                for (int i = 0; i < lParameterList.Count; i++)
                                {
                                    // For example "45&" and "&45" both yield the key "45".
                                    if (lParameterList[i].communicationItem.Contains('&'))
                                    {
                                        // Every '&' is removed, not only the first one.
                                        string sFlag = lParameterList[i].communicationItem.Replace("&", "");

                                        //falls FLagbit noch nicht behandelt wurde anlegen
                                        if (!FlagbitsToBehandle.Contains(sFlag))
                                        {
                                            // liste mit indexen anlegen
                                            List<int> ListIndexFlag = new List<int>();
                                            // The first bit seen opens a new list that holds its
                                            // index into lParameterList.
                                            ListIndexFlag.Add(i);

                                            //in Finallisten eintragen
                                            FlagbitsToBehandle.Add(sFlag);
                                            // The same key goes into both collections, so they
                                            // stay in step.
                                            FlagbitsCorrelated.Add(sFlag, ListIndexFlag);
                                        }
                                        else //falls schon vorhanden anhängen
                                        {
                                            // Later bits of the same flag variable are appended in
                                            // list order.
                                            FlagbitsCorrelated[sFlag].Add(i);
                                        }
                                    }
                                }

                                //urspungszustand der Flagbits wiederherstellen
                                foreach (KeyValuePair<string, List<int>> pair2 in FlagbitsCorrelated)
                                {
                                    // Flag variables that the RENVOTIX side handles as consistent or
                                    // inconsistent are skipped here. For the others, the flag
                                    // variable is copied from its bits only when none was edited
                                    // and all bits agree.
                                    if (!IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(pair2.Key) && !IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(pair2.Key))
                                    {
                                        // True when any bit of this flag variable is among the
                                        // items edited in the loaded file.
                                        bool bFlagSetMarked = false;
                                        for (int i = 0; i < pair2.Value.Count; i++)
                                        {
                                            if (ListEditedItem.Contains(lParameterList[pair2.Value[i]].Id))
                                            {
                                                bFlagSetMarked = true;
                                                break;
                                            }
                                        }

                                        // Bits edited in the file are left to the image
                                        // generation; the flag value is copied only for unedited
                                        // groups.
                                        if (!bFlagSetMarked)  //wenn das Bit noch nicht gestzt wurde muss geprüft werden ob alle Bits an Bitposition die gleiche Belegung haben
                                        {
                                            bool bFlagConsistent = true;

                                            // Compares neighbouring bit values: "1","1","0" fails
                                            // at the second pair. A group with a single bit counts
                                            // as consistent.
                                            for (int i = 0; i < pair2.Value.Count - 1; i++) //Prüfen ob alle Bits an derselben Position im Parameterfeld übereinstimmen, falls ja werden die Bits übernommen
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(lParameterList[pair2.Value[i]].Id)].Value != a_data[0].database.currentParameterTable.parameters[int.Parse(lParameterList[pair2.Value[i + 1]].Id)].Value)
                                                {
                                                    bFlagConsistent = false;
                                                    break;
                                                }
                                            }

                                            // The key and each bit Id are parsed as parameter ids,
                                            // so they must be numeric.
                                            if (bFlagConsistent)
                                            {
                                                // Writes only when the flag variable differs from
                                                // its first bit's value.
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(pair2.Key)].Value != a_data[0].database.currentParameterTable.parameters[int.Parse(lParameterList[pair2.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(pair2.Key)].Value = a_data[0].database.currentParameterTable.parameters[int.Parse(lParameterList[pair2.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Builds the image from the old layout, using the old SPP table
                                // and the list of edited items.
                                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, lParameterList, ListEditedItem, lokalesAbbild, OldDicSppEntrys);

                                // Files below version 200 get their firmware version copied into
                                // the image and then the version conversion.
                                if (int.Parse(TrovisFileToLoadProcesssed.version) < 200)
                                {
                                    TrovisDllGemeinsameKlassen.CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref lokalesAbbild, TrovisFileToLoadProcesssed);
                                    RENVOTIX_230.RENVOTIXVersionskonvertierung(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                                }

                                // Interlocks are computed on the final image before it is imported
                                // into the tree.
                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // Runs unless an import in this call already set the flag to false.
                        if (m_bVerriegelungenBerechnen)
                        {
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                        }

                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }

                else
                {
                    // Any other action recomputes only offline, with the same once-skip flag as
                    // the read branch.
                    if (!bOnline)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Every path that did not return early refreshes parameter 9999 from the current
                // tree.
                ErzeugeKomplettesAbbildFuerID9999(a_data, CMain.Ist5575_8(a_applicationInfo));

                // An empty language code means the language is set up for the first time. The
                // application info is then stored globally and the change handler is subscribed.
                if (IXRIRIO.Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        // A failed subscription is reported in a message box and does not stop the
                        // method.
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                // Set after every completed path; readers of this global elsewhere see that this
                // method has run.
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex)
            {
                // Any failure in the steps above reaches the host.
                throw ex;
            }
            // Clears the modified mark only when it was clear on entry and is set now, so changes
            // the user already had stay marked.
            if (!bModifiedVorZugriffAufAdaptivWert && ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            return true;
        }

        /// <summary>
        /// Walks every parameter in the list and sets each one whose flags have bit 0 set back to
        /// its default value.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            //Rückstellung des Parameters Geraet ausgelesen
            foreach (ITreeItem treeItemLocal in a_data)
            {
                // Non-parameter items such as directory entries are skipped.
                if (treeItemLocal is IXRIRIO.CoreObjects.IBaseParameter)
                {
                    // Bit 0 is the same bit UpdateAfterUpload_200 tests on the first list item
                    // before it looks at the Anlage.
                    if (((int)treeItemLocal.parameterFlags & 1) == 1) //Flag eines Input-Parameters zurücksetzen
                    {
                        treeItemLocal.Value = treeItemLocal.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the user before a download, with No as the default button. No returns false. Yes
        /// rewrites configuration strings and PA values in the list to the layout used for the
        /// download, then returns true.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string sMessageBoxBody = "";
            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref sMessageBoxBody);
            int nResult;
            // Yes maps to 0 and No to 1 for the switch below.
            bool bAgree = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(sMessageBoxBody, "", a_applicationInfo.applicationTitle,
                                                               IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.YesNo,
                                                               IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Warning, IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button2) == IXRIRIO.TV4Interfaces.ProviderMessageBoxResultEx.Yes;
            if (bAgree)
                nResult = 0;
            else
                nResult = 1;

            // Only case 0 changes the data; every other result returns false.
            switch (nResult)
            {
                case 0:
                    // Scratch area for up to nine floats copied between blocks; only the first
                    // nine slots are used.
                    float[] faArrayPaVariables = new float[128];
                    bool bCo4Active = true;
                    IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
                    CObject5579_210 Node = new CObject5579_210();
                    Node.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                    Node.ExtractCommonData(ref dataIterator);
                    Node.setup_co_daten();

                    /* setze die Konfigurationsinformationen */

                    string strKonfi;
                    // Eight rows of three bytes, one row per circuit in anKreisOrder.
                    byte[][] abBuffer = Utility.CreateJaggedArray<byte[][]>(8, 3);

                    // CO3 comes last in this order, and CO9 is handled separately below.
                    int[] anKreisOrder = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

                    // Each row copies the first three bytes of that circuit's configuration info.
                    for (int i = 0; i < 8; i++)
                    {
                        Array.Copy(Node.conf.info[anKreisOrder[i]], abBuffer[i], 3);
                    }
                    strKonfi = string.Empty;
                    // 24 bytes become 48 uppercase hex characters; for example bytes 01, A0, 00
                    // become "01A000".
                    for (int i = 0; i < 3 * 8; i++)
                    {
                        String strBuf = string.Empty;
                        // i / 3 selects the circuit row and i % 3 the byte within it.
                        strBuf = string.Format("{0:X2}", abBuffer[i / 3][i % 3]);
                        strKonfi += strBuf;
                    }

                    // Steps back three items from where ExtractCommonData left the cursor and
                    // writes the combined string there.
                    dataIterator.MoveIterator(-3);
                    dataIterator.AddString(strKonfi, 2, 0);

                    /* setze nun die Konfiguration WW */
                    strKonfi = string.Empty;

                    // CO9's three bytes reuse row 0 of the buffer and become six hex characters.
                    Array.Copy(Node.conf.info[CGlobals.CO9], abBuffer[0], 3);
                    for (int i = 0; i < 3; i++)
                    {
                        String strBuf = string.Empty;
                        strBuf = string.Format("{0:X2}", abBuffer[i / 3][i % 3]);
                        strKonfi += strBuf;
                    }

                    // Written right after the circuit string.
                    dataIterator.AddString(strKonfi, 2, 0);
                    dataIterator.MoveIterator(1);
                    // Skips one item, then writes the value 1 into the next.
                    dataIterator.AddString(1, 2, 0);

                    // WWmitMischer picks the source block: offset 18 when it returns true, 9
                    // otherwise.
                    bCo4Active = Node.WWmitMischer();
                    Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());

                    // At start p: read p+18..p+26 (or p+9..p+17), step back to p, write nine
                    // values to p..p+8, then skip 18 to p+27.
                    int nOffset = 0;
                    if (bCo4Active)
                    {
                        dataIterator.MoveIterator(18);
                        nOffset = 18;
                    }
                    else
                    {
                        dataIterator.MoveIterator(9);
                        nOffset = 9;
                    }
                    // The float values pass through float, so doubles lose precision before they
                    // are written again.
                    for (int i = 0; i < 9; i++)
                    {
                        faArrayPaVariables[i] = (float)dataIterator.ExtractFloat();
                    }
                    // Returns to the start p, because the reads left the cursor at p + nOffset +
                    // 9.
                    dataIterator.MoveIterator(-nOffset - 9);

                    for (int i = 0; i < 9; i++)
                    {
                        dataIterator.AddString((double)faArrayPaVariables[i], 2, 0);
                    }
                    // Moves from p+9 to p+27, the start q of the flow-rate PA block.
                    dataIterator.MoveIterator(18);

                    // Configuration bits of CO5 function blocks 10, 11 and 13 and CO6 blocks 11
                    // and 12 decide which 4-value block feeds which target.
                    bool bCO5FB10Input, bCO5FB11Input, bCO5FB13Input, bCO6FB11Input, bCO6FB12Input;
                    bCO5FB10Input = Node.GetInfo(CGlobals.CO5, 10);
                    bCO5FB11Input = Node.GetInfo(CGlobals.CO5, 11);
                    bCO5FB13Input = Node.GetInfo(CGlobals.CO5, 13);
                    bCO6FB11Input = Node.GetInfo(CGlobals.CO6, 11);
                    bCO6FB12Input = Node.GetInfo(CGlobals.CO6, 12);

                    // CO5 FB10 reads q..q+3 into slots 0..3; otherwise CO6 FB12 reads q+16..q+19.
                    // Either way the cursor returns to q.
                    if (bCO5FB10Input)
                    {
                        for (int i = 0; i < 4; i++) faArrayPaVariables[i] = (float)dataIterator.ExtractFloat();
                        dataIterator.MoveIterator(-4);
                    }
                    else if (bCO6FB12Input)
                    {
                        // 4 * 4 skips four groups of four items.
                        dataIterator.MoveIterator(4 * 4);
                        for (int i = 0; i < 4; i++) faArrayPaVariables[i] = (float)dataIterator.ExtractFloat();
                        dataIterator.MoveIterator(-(4 + 4 * 4));
                    }
                    // CO5 FB11 reads q+4..q+7 into slots 4..7 and, when FB13 is also set,
                    // q+8..q+11 into slots 0..3, replacing any FB10 values.
                    if (bCO5FB11Input)
                    {
                        dataIterator.MoveIterator(4);
                        for (int i = 0; i < 4; i++) faArrayPaVariables[i + 4] = (float)dataIterator.ExtractFloat();
                        dataIterator.MoveIterator(-8);

                        // With FB13 the second group overrides the first: slots 0..3 end up
                        // holding q+8..q+11.
                        if (bCO5FB13Input)
                        {
                            dataIterator.MoveIterator(2 * 4);
                            for (int i = 0; i < 4; i++) faArrayPaVariables[i] = (float)dataIterator.ExtractFloat();
                            dataIterator.MoveIterator(-12);
                        }
                    }
                    else if (bCO6FB11Input)
                    {
                        // Without CO5 FB11, CO6 FB11 reads q+12..q+15 into slots 4..7.
                        dataIterator.MoveIterator(3 * 4);
                        for (int i = 0; i < 4; i++) faArrayPaVariables[i + 4] = (float)dataIterator.ExtractFloat();
                        dataIterator.MoveIterator(-16);
                    }


                    // Slots 0..3 are written to q+20..q+23, and the cursor is returned to q.
                    if (bCO5FB10Input || bCO6FB12Input || bCO5FB13Input)
                    {
                        dataIterator.MoveIterator(5 * 4);
                        for (int i = 0; i < 4; i++)
                        {
                            dataIterator.AddString((double)faArrayPaVariables[i], 2, 0);
                            Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, faArrayPaVariables[i]));
                        }
                        dataIterator.MoveIterator(-(6 * 4));
                    }
                    // Slots 4..7 are written to q+24..q+27, and the cursor is returned to q.
                    if (bCO5FB11Input || bCO6FB11Input)
                    {
                        dataIterator.MoveIterator(6 * 4);
                        for (int i = 0; i < 4; i++)
                        {
                            dataIterator.AddString((double)faArrayPaVariables[i + 4], 2, 0);
                            Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, faArrayPaVariables[i + 4]));
                        }
                        dataIterator.MoveIterator(-(7 * 4));
                    }
                    // Skips the 28-item block to the three number strings.
                    dataIterator.MoveIterator(28);
                    string value;
                    // Each pass reads a string, steps back and writes it, so the cursor moves one
                    // item per pass.
                    for (int i = 0; i < 3; i++)
                    {
                        value = dataIterator.ExtractString();
                        value = value.ToUpper();
                        // Uppercases first so both 'p' and 'P' become commas: "1p5" becomes "1,5".
                        value = value.Replace('P', ',');
                        dataIterator.MoveIterator(-1);
                        dataIterator.AddString(value, 2, 0);
                        Trace.WriteLine(string.Format("PostEditNumber  {0}", value));
                    }
                    // Two integers; only the first is written back, as its low byte: 300 becomes
                    // 44.
                    int nValuesEditManually = dataIterator.ExtractInt();
                    int nMixerVerwendet = dataIterator.ExtractInt();

                    byte byte_nValuesEditManually = (byte)nValuesEditManually;
                    // Steps back over both integers so the byte replaces the first.
                    dataIterator.MoveIterator(-2);
                    dataIterator.AddString(byte_nValuesEditManually, 2, 0);

                    return true;
                default:	// Übertragen
                    // Case 1, the No answer, ends the download check with false.
                    return false;
            }

        }



        /// <summary>
        /// The first five items are current SW version, SW minimum, HW minimum, SW maximum and HW
        /// maximum. Item 1 receives the current version. When the version is outside the range,
        /// item 0 is reset to the first item's default.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            // The cursor reads the five items in list order, starting at item 0.
            int nSWVersion = dataIterator.ExtractInt();//aktueller Parameterwert
            int nSWMinVersion = dataIterator.ExtractInt();
            int nHWMinVersion = dataIterator.ExtractInt();
            int nSWMaxVersion = dataIterator.ExtractInt();
            int nHWMaxVersion = dataIterator.ExtractInt();
            dataIterator.InitIterator();
            dataIterator.MoveIterator(1);
            // Item 1 takes the current version unchanged, even if it is out of range.
            dataIterator.AddString(nSWVersion, 2, 0);//DefaultWert
            // The lower bound here is the HW minimum: with a HW minimum of 200 and SW maximum 240,
            // 190 and 250 both reset item 0.
            if (nSWVersion < nHWMinVersion || nSWVersion > nSWMaxVersion)
            {
                // A default that does not parse leaves nSWVersion at 0, and 0 is written.
                int.TryParse(a_data[0].defaultValue, out nSWVersion);
                dataIterator.InitIterator();
                dataIterator.AddString(nSWVersion, 2, 0);
                return true;
            }
            return true;
        }
        /// <summary>
        /// Decodes the hex bit field at item 334, copies its first three bytes into CO9's
        /// configuration only, recomputes the node and rewrites each function block's value and
        /// lock state from item 0 onward. The sensor data follows, and the configuration data too
        /// in online mode.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;
            byte[][] aBuffer = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] cBuffer = new char[3];

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            CObject5579_210 Node = new CObject5579_210();

            // Fills the node from the common data before the CO9 bytes are replaced.
            Node.ExtractCommonData(ref dataIterator);

            dataIterator.InitIterator();
            // Item 334 holds the hex string; the item after it is read as the online flag.
            dataIterator.MoveIterator(334);//auf BitFeld für Ex.Ki
            string strLine1_F20_2 = dataIterator.ExtractString();
            bool bOnline;
            // The extract must stay because it moves the cursor, even though the next lines
            // replace the value.
            bOnline = dataIterator.ExtractInt() != 0;
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // The remote control's online state decides whether configuration data is written at
            // the end.
            bOnline = remoteControlTemp.isOnlineMode;
            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strLine1_F20_2));
            // 5 rows times 3 bytes = 15; a string longer than 30 hex characters makes iIndex / 3
            // pass the last row and throw.
            int nElements = aBuffer.Length * aBuffer[0].Length;// = 15

            // Zeroes all fifteen bytes, so a short string leaves the remaining bytes at 0.
            Utility.FillArray2<byte>(aBuffer, 0, 5, 3);

            // An odd length drops the last hex character.
            int nLength = strLine1_F20_2.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
            // Two characters become one byte, filled row by row: byte index 4 lands in
            // aBuffer[1][1].
            for (iIndex = 0; iIndex < nLength; iIndex++)
            {
                String strBitTemp = strLine1_F20_2.Substring(iIndex * 2, 2);
                aBuffer[iIndex / 3][iIndex % 3] = System.Convert.ToByte(strBitTemp, 16);
            }

            // temporären Wert mit neuer Konfiguration belegen:
            Array.Copy(aBuffer[0], Node.conf.info[CGlobals.CO9], 3);

            // Recomputes the function-block states from the changed configuration before they are
            // written out.
            Node.setup_co_daten();
            dataIterator.InitIterator();


            int ID;
            // The writes fill consecutive items from item 0: CO1, CO2, CO4, CO5 (from F00), CO6,
            // CO7 and CO9. Each circuit's range must match the list layout.
            for (ID = CGlobals.F01; ID <= CGlobals.F20; ID++)
            {
                // The lock is set before each write, and a block whose state is false is written
                // locked.
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO1, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO1, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F17; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO2, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO2, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F21; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO4, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO4, ID), 2, 0);
            }

            for (ID = CGlobals.F00; ID <= CGlobals.F23; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO5, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO5, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F12; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO6, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO6, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F22; ID++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", ID, Node.GetInfoInt(CGlobals.CO7, ID)));
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO7, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO7, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F22; ID++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", ID, Node.GetInfoInt(CGlobals.CO9, ID)));
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO9, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO9, ID), 2, 0);
            }

            // Skips five items between the last function block and the sensor data.
            dataIterator.MoveIterator(5);

            // Sensor data follows the skipped items in the list.
            Node.UpdateFuehlerData(ref dataIterator);

            // The flag comes from the remote control, not from the list item read earlier.
            if (bOnline)
            {
                Node.UpdateConfData(ref dataIterator);
            }
            return true;
        }

        /// <summary>
        /// Same as PostEditFBArrayEx_210, but the bit field has eight rows, one for each circuit in
        /// anKreisOrder. The online flag is taken from the list item, not from the remote control.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;
            byte[][] aBuffer = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] cBuffer = new char[3];

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            CObject5579_210 Node = new CObject5579_210();

            Node.ExtractCommonData(ref dataIterator);

            dataIterator.InitIterator();
            dataIterator.MoveIterator(334);//auf BitFeld für Ex.Ki 
            bool bOnline;
            string strLine1_F20_2 = dataIterator.ExtractString();
            // Here the list item alone decides online mode.
            bOnline = dataIterator.ExtractInt() != 0;

            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", strLine1_F20_2));
            int nElements = aBuffer.Length * aBuffer[0].Length;// = 24

            Utility.FillArray2<byte>(aBuffer, 0, 8, 3);

            int nLength = strLine1_F20_2.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
            // Up to 48 hex characters fill the 24 bytes; a longer string throws when the row index
            // passes 7.
            for (iIndex = 0; iIndex < nLength; iIndex++)
            {
                String strBitTemp = strLine1_F20_2.Substring(iIndex * 2, 2);
                aBuffer[iIndex / 3][iIndex % 3] = System.Convert.ToByte(strBitTemp, 16);
            }

            // Row i of the decoded buffer goes to the circuit at position i, so row 7 is CO3.
            int[] anKreisOrder = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            // temporären Wert mit neuer Konfiguration belegen:
            for (iIndex = 0; iIndex < 8; iIndex++)
            {
                // Overwrites the first three bytes of each listed circuit's configuration; CO9
                // keeps what ExtractCommonData read.
                Array.Copy(aBuffer[iIndex], Node.conf.info[anKreisOrder[iIndex]], 3);
            }


            // The function-block loops that follow are the same as in PostEditFBArrayEx_210.
            Node.setup_co_daten();
            dataIterator.InitIterator();


            int ID;
            for (ID = CGlobals.F01; ID <= CGlobals.F20; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO1, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO1, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F17; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO2, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO2, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F21; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO4, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO4, ID), 2, 0);
            }

            for (ID = CGlobals.F00; ID <= CGlobals.F23; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO5, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO5, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F12; ID++)
            {
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO6, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO6, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F22; ID++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", ID, Node.GetInfoInt(CGlobals.CO7, ID)));
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO7, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO7, ID), 2, 0);
            }

            for (ID = CGlobals.F01; ID <= CGlobals.F22; ID++)
            {
                Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", ID, Node.GetInfoInt(CGlobals.CO9, ID)));
                dataIterator.EnableLock(!Node.GetState(CGlobals.CO9, ID));
                dataIterator.AddString(Node.GetInfoInt(CGlobals.CO9, ID), 2, 0);
            }

            dataIterator.MoveIterator(5);

            Node.UpdateFuehlerData(ref dataIterator);

            // Configuration data is written back only when the list item marks online mode.
            if (bOnline)
            {
                Node.UpdateConfData(ref dataIterator);
            }
            return true;
        }

        /// <summary>
        /// Item 0 is the chosen value and item 1 the special flags. A value of 0 clears bit 5 (32);
        /// a nonzero value is ORed in. With flags 0x25, a value of 0 gives 0x05, and a value of 4
        /// leaves 0x25.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            int nValue = dataIterator.ExtractInt();
            int nSonderFlags = dataIterator.ExtractInt();
            // With a value of 0, the OR in the first branch leaves the flags unchanged, so the
            // effect is clearing bit 5 only when it is set.
            if (nValue == 0)
            {
                nSonderFlags = ((nSonderFlags & 32) == 0 ? nSonderFlags | nValue : nSonderFlags & ~32);
            }
            else
            {
                // No bit is cleared for a nonzero value.
                nSonderFlags = (nSonderFlags | nValue);
            }
            string strValue = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nValue, nSonderFlags);
            // Steps back from item 2 to item 1 so the new flags replace the old ones; the global
            // copy is then updated too.
            dataIterator.MoveIterator(-1);
            dataIterator.AddString(nSonderFlags, 2, 0);
            CGlobals.g_intSonderFlags_200 = nSonderFlags;
            return true;
        }

        /// <summary>
        /// Splits the bit mask in item 0 into 0/1 values for items 1..3 and 5..7, and leaves item 4
        /// as is.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Position-to-bit table: positions 9, 16, 10, 14 and 15 give bits 8, 14, 9, 12 and 13.
            int[] anFlagOrder = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            int nValue = dataIterator.ExtractInt();
            string strValue = "";
            strValue = string.Format("{0:X2}", nValue);

            // Items 1, 2 and 3 receive bits 8, 14 and 9: with 0x0100 only item 1 becomes 1.
            dataIterator.AddString(((nValue & (1 << anFlagOrder[9])) == 0 ? 0 : 1), 2, 0);
            dataIterator.AddString(((nValue & (1 << anFlagOrder[16])) == 0 ? 0 : 1), 2, 0);
            dataIterator.AddString(((nValue & (1 << anFlagOrder[10])) == 0 ? 0 : 1), 2, 0);

            // Item 4 is skipped.
            dataIterator.MoveIterator(1); // Ku
            dataIterator.AddString(((nValue & (1 << anFlagOrder[9])) == 0 ? 0 : 1), 2, 0);    // update Kp (not changed if KpPa2 or KpWW)

            // Items 6 and 7 receive bits 12 and 13; item 5 repeats bit 8.
            dataIterator.AddString(((nValue & (1 << anFlagOrder[14])) == 0 ? 0 : 1), 2, 0);
            dataIterator.AddString(((nValue & (1 << anFlagOrder[15])) == 0 ? 0 : 1), 2, 0);

            return true;
        }
        /**
        * \brief		EditSchleichMengBegr
        *
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Items in order: default, choice, text, index, function-block bit mask, special
            // functions and second special flags, followed by label/value pairs. Below version 200
            // one dialog picks the value. From 200 on, choosing 0 sets flag bit 0 and opens a
            // second dialog for the function block's bit.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string strCount = string.Format("{0}", dataIterator.GetCount());

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg dlgChoice = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
            string strDefault = dataIterator.ExtractString();

            string strChoice = dataIterator.ExtractString();
            // The choice item is replaced by the database's current version number; the extract is
            // kept for the cursor position.
            strChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strText = dataIterator.ExtractString();
            int nIndex = dataIterator.ExtractInt();
            int nAnaOrBinFB = dataIterator.ExtractInt();
            int nSpecialFunctions = dataIterator.ExtractInt();
            // The global is read into the string before it is replaced from item 6.
            string strFlags = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            CGlobals.g_intSonderFlags2_200 = dataIterator.ExtractInt();
            strFlags = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            int nCount = 0;
            bool bFound = false;
            bool? bRetVal;

            // The version must format as an integer; 230 takes the else branch.
            if (int.Parse(strChoice) < 200)
            {
                // Below 200 the first two pairs are skipped, and the two pairs after them fill the
                // dialog.
                dataIterator.MoveIterator(2 * 2);
                nCount = 2 * 2;
                while (nCount != 0)
                {
                    string strDataMapFirst = dataIterator.ExtractString();
                    string strDataMapSecond = dataIterator.ExtractString();
                    try
                    {
                        // A repeated label throws ArgumentException, which is ignored here, so the
                        // first value for a label stays.
                        dlgChoice.m_dataMap.Add(strDataMapFirst, strDataMapSecond);
                        if (string.Compare(strDataMapSecond, strDefault) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (System.ArgumentException)
                    {
                    }
                    nCount -= 2;
                }
                // The parsed default is not used afterwards; a non-numeric default throws
                // FormatException here.
                if (!bFound)
                {
                    int nDefault = int.Parse(strDefault);
                }
                dlgChoice.m_strChoice = string.Format("{0}", strDefault);
                dlgChoice.m_strText = string.Format("{0}", strText);

                // The dialog returns true only on confirmation; otherwise the default is kept.
                dlgChoice.ShowDialog();
                bRetVal = dlgChoice.DialogResult;
                if (bRetVal == true)
                {
                    strDefault = string.Format("{0}", dlgChoice.m_strChoice);
                }
            }
            else
            {
                // From version 200 on, the first two pairs after item 6 fill the dialog.
                nCount = 2 * 2;
                while (nCount != 0)
                {
                    string strDataMapFirst = dataIterator.ExtractString();
                    string strDataMapSecond = dataIterator.ExtractString();
                    try
                    {
                        dlgChoice.m_dataMap.Add(strDataMapFirst, strDataMapSecond);
                        if (string.Compare(strDataMapSecond, strDefault) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (System.ArgumentException e1)
                    {
                        System.Windows.MessageBox.Show(e1.Message + ": " + e1.StackTrace);
                    }
                    nCount -= 2;
                }
                dlgChoice.m_strChoice = string.Format("{0}", strDefault);
                dlgChoice.m_strText = string.Format("{0}", strText);

                dlgChoice.ShowDialog();
                bRetVal = dlgChoice.DialogResult;
                if (bRetVal == true)
                {
                    strDefault = string.Format("{0}", dlgChoice.m_strChoice);
                    // A nonzero choice clears bit 0 of the second special flags; 0 sets it and
                    // opens the second dialog.
                    if (int.Parse(strDefault) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        // The next two pairs from the list become the options of the second
                        // dialog.
                        CGlobals.g_intSonderFlags2_200 |= 1;

                        // zweite Auswahl: Bit des Funktionsblocks
                        string strBitChoice = string.Format("{0}", (nAnaOrBinFB & (1 << nIndex)) == 0 ? 0 : 1);
                        // The preselection is the function block's current bit, for example "1"
                        // for mask 0b0100 and index 2.
                        nCount = 2 * 2;
                        bFound = false;
                        // A new dialog, so the first dialog's options do not remain.
                        dlgChoice = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
                        dlgChoice.m_dataMap.Clear();
                        while (nCount != 0)
                        {
                            string strDataMapFirst = dataIterator.ExtractString();
                            string strDataMapSecond = dataIterator.ExtractString();
                            try
                            {
                                dlgChoice.m_dataMap.Add(strDataMapFirst, strDataMapSecond);
                                if (string.Compare(strDataMapSecond, strBitChoice) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (System.ArgumentException e2)
                            {
                                System.Windows.MessageBox.Show(e2.Message + ": " + e2.StackTrace);
                            }
                            nCount -= 2;
                        }
                        dlgChoice.m_strChoice = string.Format("{0}", strBitChoice);
                        dlgChoice.m_strText = string.Format("{0}", strText);

                        dlgChoice.ShowDialog();
                        bRetVal = dlgChoice.DialogResult;
                        if (bRetVal == true)
                        {
                            strBitChoice = string.Format("{0}", dlgChoice.m_strChoice);
                            // 0 clears the bit at nIndex, and any other choice sets it.
                            if (int.Parse(strBitChoice) == 0)
                            {
                                nAnaOrBinFB = nAnaOrBinFB & ~(1 << nIndex);
                            }
                            else
                            {
                                nAnaOrBinFB = nAnaOrBinFB | (1 << nIndex);
                            }
                            // Item 4 holds the function-block bit mask read earlier.
                            dataIterator.InitIterator();
                            dataIterator.MoveIterator(4);
                            dataIterator.AddString(nAnaOrBinFB, 2, 0);
                        }
                    }
                }
            }
            // Item 0 always receives the final choice, whether or not a dialog was confirmed.
            dataIterator.InitIterator();
            dataIterator.AddString(strDefault, 2, 0);
            // After the write to item 0 the cursor is at item 1, so five steps reach item 6, the
            // second special flags.
            dataIterator.MoveIterator(5);
            dataIterator.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            strFlags = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            return true;
        }

        /// <summary>
        /// Maps a raw value to its label. Item 0 is the raw value, item 1 is replaced by the
        /// version, and item 2 is skipped. Two label/value pairs follow, from item 3 for version
        /// 200 and above or from item 7 below that. If no value matches, the raw text is returned.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string strRaw = dataIterator.ExtractString();
            string strChoice = dataIterator.ExtractString();
            // Only the version decides the layout; the list item is read just to move past it.
            strChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string str = string.Format("Value To Convert({0}", strRaw);
            int nCount = dataIterator.GetCount();
            // nCount from GetCount is replaced below by the fixed two pairs.
            dataIterator.MoveIterator(1);
            // Below 200 four more items are skipped before the pairs.
            if (int.Parse(strChoice) < 200)
            {
                dataIterator.MoveIterator(2 * 2);
                nCount = 2 * 2;
            }
            else
            {
                nCount = 2 * 2;
            }
            string strLine = "";
            string strFirstSelect = "";
            string strAktComboItem;
            bool bFoundData = false;
            // Two passes at most, one per pair; the first value equal to the raw text wins.
            while (nCount != 0)
            {
                strLine = dataIterator.ExtractString();
                strFirstSelect = dataIterator.ExtractString();
                strAktComboItem = strFirstSelect;
                if (strAktComboItem.CompareTo(strRaw) == 0)
                {
                    bFoundData = true;
                    break;
                }
                nCount -= 2;
            }
            // The label becomes the result; with no match the raw value is shown as is.
            if (bFoundData)
            {
                str = string.Format("Value({0})   {1} --> {2}", strRaw, strLine, strFirstSelect);
                strRaw = strLine;
            }
            else
            {
            }
            // Icon index -1 goes with every result.
            return new IXRIRIO.CoreObjects.TConvertInResult() { iconIndex = -1, Value = strRaw };
        }

        /// <summary>
        /// Reverse of the processed conversion: the same layout, but it matches on the label and
        /// returns the paired value, or the input unchanged when no label matches.
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string strRaw = dataIterator.ExtractString();
            string strChoice = dataIterator.ExtractString();
            strChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string str = string.Format("Value To Convert({0}", strRaw);
            int nCount = dataIterator.GetCount();
            dataIterator.MoveIterator(1);
            if (int.Parse(strChoice) < 200)
            {
                dataIterator.MoveIterator(2 * 2);
                nCount = 2 * 2;
            }
            else
            {
                nCount = 2 * 2;
            }
            string strLine = "";
            string strFirstSelect = "";
            string strAktComboItem;
            bool bFoundData = false;
            // The first label equal to the input wins; at most two pairs are checked.
            while (nCount != 0)
            {
                strLine = dataIterator.ExtractString();
                strFirstSelect = dataIterator.ExtractString();
                strAktComboItem = strLine;
                if (strAktComboItem.CompareTo(strRaw) == 0)
                {
                    bFoundData = true;
                    break;
                }
                nCount -= 2;
            }
            str = string.Format(" Reverse Value({0})  {1} --> {2}", strRaw, strLine, strFirstSelect);
            // With no match, the input text itself is returned as the raw value.
            if (bFoundData)
            {
                strRaw = strFirstSelect;
            }
            return strRaw;
        }

        /// <summary>
        /// After the common data, item pair value and special functions: a nonzero value clears bit
        /// 1 (2) and 0 sets it. For example, flags 6 become 4 for value 1 and stay 6 for value 0.
        /// The node is then recomputed and the flags are written back.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            CObject5579_210 ObjectNode = new CObject5579_210();
            ObjectNode.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            ObjectNode.ExtractCommonData(ref dataIterator);

            // These two items follow the common data in the list.
            int nValue = dataIterator.ExtractInt();//AktValue
            int nSpecialFunctions = dataIterator.ExtractInt();

            // For a nonzero value, the OR with 0 in the first branch leaves the flags unchanged,
            // so only a set bit 1 is cleared.
            if (nValue != 0)
            {
                nSpecialFunctions = ((nSpecialFunctions & 2) == 0 ? nSpecialFunctions | 0 : nSpecialFunctions & ~2);
            }
            else
            {
                nSpecialFunctions = (nSpecialFunctions | 2);
            }
            // The global is set before setup_co_daten.
            CGlobals.g_intSonderFlags_200 = nSpecialFunctions;
            ObjectNode.setup_co_daten();

            // sets the data according to internal adaption after PostEditWahlBA
            ObjectNode.UpdateCommonData(ref dataIterator);

            // Steps one item past where UpdateCommonData leaves the cursor and writes the new
            // flags there.
            dataIterator.MoveIterator(1);
            dataIterator.AddString(nSpecialFunctions, 2, 0);
            return true;
        }

        /**
        * \brief		Set func blocks Schleich. Status, after func blocks Mengenbegrenzung has changed 
        * 
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Items: version float, value, an item that is skipped, bit index, function-block bit
            // mask, special functions and number of function blocks, followed by that many value
            // items. From version 200 on, a value of 0 returns at once, and a nonzero value is
            // replaced by the mask's own bit.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            // The float item is replaced by the database version; the read only moves the cursor.
            float fAktVersion = (float)dataIterator.ExtractFloat();//aktueller SW-Version
            fAktVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int nValue = dataIterator.ExtractInt();//AktValue

            // From version 200 on, choosing 0 changes nothing here.
            if (nValue == 0 && fAktVersion >= 200)
            {
                return true;
            }

            // Skips item 2 to reach the index at item 3.
            dataIterator.MoveIterator(1);
            int nIndex = dataIterator.ExtractInt();
            int nAnaOrBinFB = dataIterator.ExtractInt();
            int nSpecialFunctions = dataIterator.ExtractInt();
            // The next nNumFB items receive the value as defaults; 0 writes none.
            int nNumFB = dataIterator.ExtractInt();//Anzahl Funktionsblöcke wird benötigt, wegen Defaultwerten

            // The value becomes the current bit, so in this branch the bit itself never changes:
            // with index 3 and mask 0b1000 the value stays 1.
            if (fAktVersion >= 200)
            {
                nValue = ((nAnaOrBinFB & (1 << nIndex)) == 0 ? 0 : 1);
            }

            string outer="";
            if (nNumFB != 0)
            {
                outer = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nValue);
            }
            // Writes start right after the count item, item 7.
            for (int i = 0; i < nNumFB; i++)
            {
                dataIterator.AddString(nValue, 2, 0);

            }

            // Below version 200 the value decides the bit: a value of 0 with index 3 turns 0b1000
            // into 0.
            if (nValue == 0)
            {
                nAnaOrBinFB = nAnaOrBinFB & ~(1 << nIndex);
            }
            else
            {
                nAnaOrBinFB = (nAnaOrBinFB | (1 << nIndex));
            }
            // Item 2 receives the resulting bit as 0 or 1.
            dataIterator.InitIterator();
            dataIterator.MoveIterator(2);//Value and StepNo
            dataIterator.AddString(((nAnaOrBinFB & (1 << nIndex)) == 0 ? 0 : 1), 2, 0);
            // Steps over item 3 to write the updated mask into item 4.
            dataIterator.MoveIterator(1);//nAnaOrBinFB
            dataIterator.AddString(nAnaOrBinFB, 2, 0);

            dataIterator.MoveIterator(2);//Value and StepNo
            string outer2 = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nAnaOrBinFB, nValue);

            return true;
        }

        /// <summary>
        /// Item 0 is the special functions and item 1 the user level, which is replaced by the
        /// database level. Levels 1 and 3 set the global to 1 and OR it into the flags. Item 2
        /// receives 32 or 0 from bit 5, and item 0 receives the flags.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            int nSpecialFunctions = dataIterator.ExtractInt();
            int nUserLevel = dataIterator.ExtractInt();

            // The database level decides, not the value stored in the list.
            nUserLevel = a_applicationInfo.getDatabase().userLevel;
            // Bit 5 as 32 or 0; for flags 0x20 this is 32.
            int nValue0 = ((nSpecialFunctions & 32) != 0 ? 32 : 0);

            // Cases 1 and 3 share the setting, and every other level sets the global to 0.
            switch (nUserLevel)
            {
                case 1:		// OEM
                case 3:		//		Service
                    //Use for SpecialFunctions "Erweiterten Kurzzeit-Adapt. abschalten"
                    CGlobals.g_intExtKurzAdap_200 = 1;
                    break;
                default:			// Enduser
                    CGlobals.g_intExtKurzAdap_200 = 0;
                    break;
            }
            // Only bit 0 can be added: flags 0x20 at level 3 become 0x21.
            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                nSpecialFunctions |= CGlobals.g_intExtKurzAdap_200;
            }
            //bitfield index 5
            dataIterator.AddString(nValue0, 2, 0);
            // Item 2 was written first, from the position after the two extracts; item 0 receives
            // the flags.
            dataIterator.InitIterator();
            dataIterator.AddString(nSpecialFunctions, 2, 0);
            return true;
        }

        /**
        * \brief		Set copy of TarUmSchaltung in process view
        * 
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Clears the low part of a tariff switch value: 129 or 130 become 128, 1 or 2 become
            // 0. The result is written back to item 0 and the global. Other values are stored in
            // the global only, and item 0 is left as is.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            int nValue = dataIterator.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = nValue; //Tarifumschaltung --> Dec 128 =Bit7
            // 128 + 1 and 128 + 2 are the only values with bit 7 that are rewritten.
            if (CGlobals.g_intTarifUmSchaltung_200 == (1 << 7) + 1 || CGlobals.g_intTarifUmSchaltung_200 == (1 << 7) + 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = (1 << 7);
                dataIterator.MoveIterator(-1);
                dataIterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                // 1 and 2 without bit 7 become 0.
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                dataIterator.MoveIterator(-1);
                dataIterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads item 0 and returns success without changing anything.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string nValue = dataIterator.ExtractString();
            return true;
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 becomes the global second special flags, and item 1 receives its bit 0.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            CGlobals.g_intSonderFlags2_200 = dataIterator.ExtractInt();
            // For example, flags 5 write 1 and flags 4 write 0.
            dataIterator.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);
            return true;
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Items 0 and 1 are the start and stop times, stored in globals.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            CGlobals.g_intStartZeit_200 = dataIterator.ExtractInt();
            CGlobals.g_intStopZeit_200 = dataIterator.ExtractInt();

            // The lock applies at the cursor, which is after the two times; equal times, for
            // example 120 and 120, pass false.
            dataIterator.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);

            return true;
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 picks the target: nonzero stores the float in item 1 as the flow limit, 0 as
            // the power limit.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            int nFlag = dataIterator.ExtractInt();
            double dValue = dataIterator.ExtractFloat();

            // The cast truncates toward zero, so 12.9 becomes 12.
            if (nFlag != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dValue;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dValue;

            return true;
        }
        /**
        * \brief		Set func blocks Schleich.Status, in case of Downloading
        * 
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Same layout as PostEditSchleichMengBegr. From version 200 on, a nonzero value
            // returns at once. The version comes from the list item, and after the bit mask the
            // special functions are written to item 5.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            float fAktVersion = (float)dataIterator.ExtractFloat();//aktueller SW-Version
            int nValue = dataIterator.ExtractInt();//AktValue

            // This is the reverse test of the edit variant: here a value of 0 goes on to rewrite
            // the defaults.
            if (nValue != 0 && fAktVersion >= 200)
            {
                return true;
            }

            dataIterator.MoveIterator(1);
            int nIndex = dataIterator.ExtractInt();
            int nAnaOrBinFB = dataIterator.ExtractInt();
            int nSpecialFunctions = dataIterator.ExtractInt();
            int nNumFB = dataIterator.ExtractInt();//Anzahl Funktionsblöcke wird benötigt, wegen Defaultwerten

            // For version 200 and above, the value becomes the current bit of the mask at nIndex.
            if (fAktVersion >= 200)
            {
                nValue = ((nAnaOrBinFB & (1 << nIndex)) == 0 ? 0 : 1);
            }

            string outer="";
            if (nNumFB != 0)
            {
                outer = string.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), nValue);
            }
            for (int i = 0; i < nNumFB; i++)
            {
                dataIterator.AddString(nValue, 2, 0);
            }

            if (nValue == 0)
            {
                nAnaOrBinFB = nAnaOrBinFB & ~(1 << nIndex);
            }
            else
            {
                nAnaOrBinFB = (nAnaOrBinFB | (1 << nIndex));
            }
            // Item 2 receives the bit, item 4 the mask, and item 5 the special functions, which
            // are passed through as read.
            dataIterator.InitIterator();
            dataIterator.MoveIterator(2);//Value and StepNo
            dataIterator.AddString(((nAnaOrBinFB & (1 << nIndex)) == 0 ? 0 : 1), 2, 0);
            dataIterator.MoveIterator(1);//nAnaOrBinFB
            dataIterator.AddString(nAnaOrBinFB, 2, 0);
            // The cursor is at item 5 after writing the mask into item 4.
            dataIterator.AddString(nSpecialFunctions, 2, 0);

            string outer2 = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nAnaOrBinFB, nValue);

            return true;
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Recomputes the common data and cuts the read value to 4 bits. The next item is
            // locked unless the mode is 2, the value is 1 and CO6 F10 is configured. Any exception
            // shows a message box and returns false.
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
                CObject5579_210 ObjectNode = new CObject5579_210();

                ObjectNode.ExtractCommonData(ref dataIterator);
                ObjectNode.setup_co_daten();
                ObjectNode.UpdateCommonData(ref dataIterator);

                // These two items follow the common data that UpdateCommonData has written.
                int nMode = dataIterator.ExtractInt();
                int nValue = dataIterator.ExtractInt();
                // Keeps the low four bits: 0x23 becomes 3.
                nValue &= 15;
                dataIterator.MoveIterator(-1);
                // Steps back and rewrites the trimmed value with flag argument 16388.
                dataIterator.AddString(nValue, 0, 16388);//aktueller Wert

                // The item stays unlocked only when all three conditions hold.
                dataIterator.EnableLock(!(nMode == 2 && nValue == 1) || !ObjectNode.GetInfo(CGlobals.CO6, CGlobals.F10));

                return true;
            }
            catch (Exception Ex)
            {
                // The message names a _190 method; this is the text the user sees.
                string sMessageBox = "PostEditWMZ1ReadingMode_190: ";
                sMessageBox += Ex.Message;
                System.Windows.MessageBox.Show(sMessageBox);
                return false;
            }
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Items: enabled flag, model and tariff value. When enabled, the model and tariff byte
            // are combined with OR and written to item 2. Otherwise the same normalization as
            // PostWriteWMZ1TarUmSchaltung_200 runs. Exceptions show a message and return false.
            try
            {
                IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
                dataIterator.InitIterator();
                // Any nonzero value counts as enabled.
                bool bEnabled = (dataIterator.ExtractInt() == 0) ? false : true;
                int nModel = dataIterator.ExtractInt();
                int nValue = dataIterator.ExtractInt();//Tarifumschaltung --> Dec 128 =Bit7
                CGlobals.g_intTarifUmSchaltung_200 = nValue;

                // The global keeps the raw tariff value, not the combined one.
                if (bEnabled)
                {
                  // Both parts are cut to a byte before the OR: model 2 and tariff 128 give 130.
                  nValue = (byte)nModel |(byte)CGlobals.g_intTarifUmSchaltung_200;
                  dataIterator.MoveIterator(-1);
                  dataIterator.AddString(nValue, 2, 0);
                }
                else
                {
                    // Disabled: 129 or 130 become 128 and 1 or 2 become 0, and the rewrite uses
                    // flag arguments 0 and 1.
                    if (CGlobals.g_intTarifUmSchaltung_200 == (1 << 7) + 1 || CGlobals.g_intTarifUmSchaltung_200 == (1 << 7) + 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = (1 << 7);
                        dataIterator.MoveIterator(-1);
                        dataIterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        dataIterator.MoveIterator(-1);
                        dataIterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                string sMessageBox = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                System.Windows.MessageBox.Show(sMessageBox);
                return false;

            }
        }

        /// <summary>
        /// After the common data, two flag items; the 8 user PA values follow 20 items later.
        /// Depending on the CO5 and CO6 function blocks, groups of four are copied into the PA
        /// slots at the start. Offline with download set, nothing is copied.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCO5FB10 = false;
            bool bCO5FB11 = false;
            bool bCO5FB13 = false;
            bool bCO6FB11 = false;
            bool bCO6FB12 = false;

            int nValue;
            double[] faArrayUserInput = new double[8];

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            CObject5579_210 ObjectNode = new CObject5579_210();
            ObjectNode.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            ObjectNode.ExtractCommonData(ref dataIterator);
            ObjectNode.setup_co_daten();

            //Query the state of the Inputs.
            bCO5FB10 = ObjectNode.GetInfo(CGlobals.CO5, 10);
            bCO5FB11 = ObjectNode.GetInfo(CGlobals.CO5, 11);
            bCO5FB13 = ObjectNode.GetInfo(CGlobals.CO5, 13);
            bCO6FB11 = ObjectNode.GetInfo(CGlobals.CO6, 11);
            bCO6FB12 = ObjectNode.GetInfo(CGlobals.CO6, 12);


            bool bOnline;

            // The extract moves the cursor; its value is replaced by the remote control state.
            bOnline = dataIterator.ExtractInt() != 0;
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // The online state comes from the remote control.
            bOnline = remoteControlTemp.isOnlineMode;
            // The next item is the download flag.
            bool bDownload = (dataIterator.ExtractInt() == 0 ? false : true);

            // Work is done online, or offline when not downloading; only offline with download
            // skips it.
            bOnline = bOnline || (bDownload == false);

            //At this point offline mode is handled normal. In online mode the calculation is only done if already
            //downloaded data is presend.
            if (bOnline)
            {
                // From start c: skip to c+20 and read eight floats, c+20..c+27.
                dataIterator.MoveIterator(20);
                for (nValue = 0; nValue < 8; nValue++)
                {
                    faArrayUserInput[nValue] = (float)dataIterator.ExtractFloat();
                    Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", nValue, faArrayUserInput[nValue]));
                }

                //store user entry for recalculation on first change in
                //kalibrated flow view.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)faArrayUserInput[1];
                // Slots 1 and 5 are truncated into the two global limits for later recalculation.
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)faArrayUserInput[5];

                // Returns to c, since reading left the cursor at c+28.
                dataIterator.MoveIterator(-28);
                // CO5 FB10: slots 0..3 go to c..c+3, and the cursor returns to c.
                if (bCO5FB10)	// Pa setup by primary sensor, and downloading data
                {
                    for (nValue = 0; nValue < 4; nValue++) dataIterator.AddString(faArrayUserInput[nValue], 2, 0);
                    dataIterator.MoveIterator(-4);
                }
                // CO5 FB11: slots 4..7 go to c+4..c+7. With FB13 as well, slots 0..3 go to
                // c+8..c+11.
                if (bCO5FB11)	//  	 Pa setup by second sensor, and mode of second user area is extended
                {
                    dataIterator.MoveIterator(4);
                    for (nValue = 0; nValue < 4; nValue++) dataIterator.AddString(faArrayUserInput[nValue + 4], 2, 0);
                    dataIterator.MoveIterator(-8);
                    // Every branch returns the cursor to c.
                    if (bCO5FB13) // Pa setup by second sensor, and start and end point are defined by temp, and downloading data
                    {
                        dataIterator.MoveIterator(8);
                        for (nValue = 0; nValue < 4; nValue++) dataIterator.AddString(faArrayUserInput[nValue], 2, 0);
                        dataIterator.MoveIterator(-12);
                    }
                }
                else if (bCO6FB11)		//  Pa setup pf Hk by second sensor
                {
                    // Without CO5 FB11, CO6 FB11 puts slots 4..7 into c+12..c+15.
                    dataIterator.MoveIterator(12);
                    for (nValue = 0; nValue < 4; nValue++) dataIterator.AddString(faArrayUserInput[nValue + 4], 2, 0);
                    dataIterator.MoveIterator(-16);
                }
                return true;
            }
            else
            {
                // Only a trace in this case; the list stays unchanged.
                Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bCO5FB10, bCO5FB11, bCO6FB11, bCO6FB12, bDownload));
                return true;
            }
        }

        /// <summary>
        /// After the common data, a model value and a compatible value. A model outside 2..5 is
        /// replaced by the compatible value, which is also written to item 142. The lock then
        /// depends on item 145, the model and CO6 F10. Exceptions show a message and return false.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
                CObject5579_210 ObjectNode = new CObject5579_210();

                ObjectNode.ExtractCommonData(ref dataIterator);
                ObjectNode.setup_co_daten();
                ObjectNode.UpdateCommonData(ref dataIterator);

                // These two items follow the common data in the list.
                int nValue = dataIterator.ExtractInt();
                int nCompatibleValue = dataIterator.ExtractInt();
                //Use this parameter for compatibility with 1.45
                if (nValue < 2 || nValue > 5)
                {
                    // Absolute position: item 142 receives the compatible value with flag
                    // arguments 2 and 1.
                    dataIterator.InitIterator();
                    dataIterator.MoveIterator(142);
                    dataIterator.AddString(nCompatibleValue, 2, 1); //silently adapt settings of WM without complaining
                    nValue = nCompatibleValue;
                }

                // 143 + 2 reaches item 145, whose value takes part in the lock test.
                dataIterator.InitIterator();
                dataIterator.MoveIterator(143);
                dataIterator.MoveIterator(2);
                int nNewValue = dataIterator.ExtractInt();

				// Unlocked only when the model is 2, item 145 is 1 and CO6 F10 is configured.
				dataIterator.EnableLock(!(nValue == 2 && nNewValue == 1) || !ObjectNode.GetInfo(CGlobals.CO6, CGlobals.F10));
				return true;
			}
			catch (Exception Ex)
			{
                string sMessageBox = "PostEditWMZ1ModelCode_190: ";
                sMessageBox += Ex.Message;
                System.Windows.MessageBox.Show(sMessageBox);
				return false;

			}
        }

        /// <summary>
        /// Copies nine M2 parameters between blocks. When downloading, the nine values at offset 18
        /// (CO4 with mixer) or 9 are copied to the start. Otherwise the nine values at the start
        /// are copied to offset 18 or 9.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCo4Active = true;
            bool bDownload = false;
            int nIndex;

            float[] faBuffer = new float[9];

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            CObject5579_210 ObjectNode = new CObject5579_210();
            ObjectNode.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            ObjectNode.ExtractCommonData(ref dataIterator);
            ObjectNode.setup_co_daten();

            // Read from the node after setup but not used below.
            bool bEditPa = ObjectNode.GetInfo(CGlobals.CO9, CGlobals.F08);

            bCo4Active = ObjectNode.WWmitMischer();


            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnline = remoteControlTemp.isOnlineMode;
            // The item after the common data is the download flag.
            bDownload = (dataIterator.ExtractInt() == 0 ? false : true);

            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());

            int nOffset = 0;
            // From start d: read d+18..d+26 (or d+9..d+17), step back to d, and write nine values
            // into d..d+8.
            if (bDownload)	//Usually only wm and wme are downloaded online
            {
                if (bCo4Active)		//isCo4Active is always referring to CO4.
                {
                    dataIterator.MoveIterator(18);
                    nOffset = 18;
                }
                else
                {
                    dataIterator.MoveIterator(9);
                    nOffset = 9;
                }

                // The floats pass through float, so doubles are rounded to float precision.
                for (nIndex = 0; nIndex < 9; nIndex++)
                {
                    faBuffer[nIndex] = (float)dataIterator.ExtractFloat();
                }
                // Reading ended at d + nOffset + 9, so this returns to d.
                dataIterator.MoveIterator(-nOffset - 9);

                for (nIndex = 0; nIndex < 9; nIndex++)
                {
                    dataIterator.AddString((double)faBuffer[nIndex], 2, 0);
                }
            }
            else
            {
                // Not downloading: read d..d+8; the cursor is then at d+9.
                for (nIndex = 0; nIndex < 9; nIndex++)
                {
                    faBuffer[nIndex] = (float)dataIterator.ExtractFloat();
                }

                // Skipping 9 more makes the target d+18..d+26; without CO4 the target is
                // d+9..d+17.
                if (bCo4Active)
                    dataIterator.MoveIterator(9);
                else
                    dataIterator.MoveIterator(0);

                // Writes the nine values read from the start into the target block.
                for (nIndex = 0; nIndex < 9; nIndex++)
                {
                    dataIterator.AddString((double)faBuffer[nIndex], 2, 0);
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts the edit and changes nothing.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        /**
        * \brief		Open dialog of vorrang, show string list of dataMap
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Labels for each combination of four bits: 1, 2, 4 and 8 name single members, and the
            // other keys are their sums, up to 15 for all four.
            Dictionary<string, string> dicRangeVorrang = new Dictionary<string, string>
			{
				{"1","RK1"},
				{"2","RK2"},
				{"3","RK1 + RK2"},
				{"4","RK3"},
				{"5","RK1 + RK3"},
				{"6","RK2 + RK3"},
				{"7","RK1 + RK2 + RK3"},
				{"8","TWW"},
				{"9","RK1 + TWW"},
				{"10","RK2 + TWW"},
				{"11","RK1 + RK2 + TWW"},
				{"12","RK3 + TWW"},
				{"13","RK1 + RK3 + TWW"},
				{"14","RK2 + RK3 + TWW"},
				{"15","RK1 + RK2 + RK3 + TWW"}
			};

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string nValue = dataIterator.ExtractString();
            int nRangeVorrang = 0;
            // The allowed mask is computed from an image generated from the current tree.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            // nRangeVorrang receives the mask of members that may take priority.
            RENVOTIX_230.RENVOTIXRangeVorrangRegelkreisBestimmen(ref lokalesAbbild, ref nRangeVorrang, CMain.Ist5575_8(a_applicationInfo));

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg dlgChoice = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
            // Offers every nonzero i up to the mask that uses only mask bits: mask 5 offers 1, 4
            // and 5. A mask above 15 would look up a key the table lacks and throw
            // KeyNotFoundException.
            for (int i = 0; i <= nRangeVorrang; i++)
            {
                // i = 0 fails the first test, so no empty choice is offered.
                if ((i & (nRangeVorrang)) > 0 && ((i & ~(nRangeVorrang)) == 0))
                {
                    // The dialog map goes from label to value text.
                    dlgChoice.m_dataMap.Add(dicRangeVorrang[i.ToString()], i.ToString());
                }
            }

            // The current value is the preselection; the item name is the dialog text.
            dlgChoice.m_strChoice = string.Format("{0}", nValue);
            dlgChoice.m_strText = string.Format("{0}", a_data[0].name);

            bool? bRetVal = dlgChoice.ShowDialog();
            if (bRetVal == true)
            {
                nValue = string.Format("{0}", dlgChoice.m_strChoice);
            }
            // Item 0 receives the choice, or the old value when the dialog is cancelled.
            dataIterator.MoveIterator(-1);
            dataIterator.AddString(nValue, 2, 0);

            return true;
        }

        /**
        * \brief		Convert mode value into string for shortname
        *
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        *
        * \return  iconIndex of tree item
        */

        public static IXRIRIO.CoreObjects.TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Maps a raw value to its label. Item 0 is the raw value and item 1 a range item,
            // followed by label/value pairs. The first pair whose value equals the raw text gives
            // the label. With no match "Rk1" is shown. Errors appear in a message box.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            IXRIRIO.CoreObjects.TConvertInResult retValue = new IXRIRIO.CoreObjects.TConvertInResult();
            // The icon comes from the second list item.
            retValue.iconIndex = a_data[1].iconIndex;
            try
            {
                dataIterator.InitIterator();
                string strRaw = dataIterator.ExtractString();
                string strRange = dataIterator.ExtractString();
                string str = strRaw + ", " + strRange;
                int nCount = dataIterator.GetCount();
                str = str + nCount.ToString() + ", ";
                // The raw and range items are not pairs, so they are subtracted from the count.
                nCount -= 2;//vorrangzykluszeit und raw value abziehen
                string strLine = string.Empty;
                string strFirstSelect = string.Empty;
                string strSecondSelect = string.Empty;
                string strAktComboItemSecond = strFirstSelect;
                strFirstSelect = strSecondSelect;
                strSecondSelect = strLine;
                bool bFoundData = false;

                // Pairs are read while two or more items remain.
                while (nCount >= 2)
                {
                    strLine = dataIterator.ExtractString();
                    strFirstSelect = dataIterator.ExtractString();
                    str = str + "(" + strLine + ", " + strFirstSelect + "), ";
                    strAktComboItemSecond = strFirstSelect;
                    if (string.Compare(strAktComboItemSecond, strRaw) == 0)
                    {
                        bFoundData = true;
                        break;
                    }
                    nCount -= 2;
                }
                // The label of the matching pair is shown.
                if (bFoundData)
                {
                    retValue.Value = strLine;
                }
                else
                {
                    // Any unmatched value shows "Rk1".
                    retValue.Value = string.Format("{0}", "Rk1");
                }
            }
            catch (Exception Ex)
            {
                System.Windows.MessageBox.Show(Ex.Message + " " + Ex.StackTrace);
            }
            return retValue;
        }

        /**
        * \brief		Convert String into Mode Value
        *
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        */
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Reverse mapping: item 0 is a label, compared with the first element of each
            // following pair, and the matching pair's value is returned. With no match the input
            // is returned.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string strRaw = dataIterator.ExtractString();
            int nCount = dataIterator.GetCount();
            // Only the first item is subtracted. The loop runs until nCount reaches zero, so the
            // items after item 0 must be whole pairs.
            nCount -= 1;
            string strLine = string.Empty;
            string strFirstSelect = string.Empty;
            string strSecondSelect = string.Empty;
            string strAktComboItemSecond = strFirstSelect;
            strFirstSelect = strSecondSelect;
            strSecondSelect = strLine;
            bool bFoundData = false;

            // Each pass reads one label and its value; the first match wins.
            while (nCount != 0)
            {
                strLine = dataIterator.ExtractString();
                strFirstSelect = dataIterator.ExtractString();
                strAktComboItemSecond = strLine;
                if (string.Compare(strAktComboItemSecond, strRaw) == 0)
                {
                    bFoundData = true;
                    break;
                }
                nCount -= 2;
            }
            // The matched value replaces the label; with no match the input text is returned.
            if (bFoundData)
            {
                strRaw = strFirstSelect;
            }
            return strRaw;
        }

        /// <summary>
        /// Copies item 0 to item 1 as an integer and returns.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            int nValue = dataIterator.ExtractInt();

            // The write lands on item 1, where the extract left the cursor.
            dataIterator.AddString(nValue, 2, 0);
            return true;
        }

        /**
        * \brief		Set all variable flagbits
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Removes the edited item from the caller's list, finds it again after the
            // STARTREGLERABBILD marker, then walks back to the nearest directory-table item. On
            // the way it counts FBPARAMETERANFANG markers. The name of the item after the
            // directory table gives the circuit number. The image is then recomputed with
            // QCAFBAendern and imported.
            int CONr = 0;
            int nII = 0; //laenge der Anlagenparameter
            int nn = 0; //StartIndex im Datenstring DES SELECTIERTEN PARAMETERS
            int FB_ONr = 0; //Anzahl der "FBPARAMETERANFANG"
            int x = 0; //Zähler

            // The edited item is kept as the key for the search below.
            IXRIRIO.CoreObjects.ITreeItem TreeItemAkt = a_data[0]; //Aktuellen Parameter retten
            // This changes the list the host passed in.
            a_data.RemoveAt(0); //Im Datenstring den Parameter löschen
            IXRIRIO.CoreObjects.IBaseParameter baseParameter = (IXRIRIO.CoreObjects.IBaseParameter)TreeItemAkt;

            // Leaves nn one past the marker; a list without it runs off the end and throws.
            while (a_data[nn++].name != "STARTREGLERABBILD")
            {
            }

            // Directory-table items are skipped by their type name.
            for (x = nn; x < a_data.Count; x++) //From here on search current item in Dataline
            {
                if (!a_data[x].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))  // Nach der gelöschten Parameter zeile suchen
                {
                    try
                    {
                        // Items that are not parameters make the cast throw; the empty catch skips
                        // them.
                        if (baseParameter.id == ((IXRIRIO.CoreObjects.IBaseParameter)a_data[x]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception ex) { }
                }
            }
            // No item with the same id after the marker: nothing changes and the method reports
            // success.
            if (x == a_data.Count)
            {
                return true;
            }
            nII = x;
            //FBNummer bestimmen indem die Parameternummer des CurrentItems bestimmt wird
            while (true) // Alle parameter die alle Regelkreise gelten von CurrentItem bis DirectoryTable des Wettes durchlaufen um die FB_Filter zu bestimmen
            {
                // Walks back from the found item; the first directory-table item ends the walk.
                x--;
                if (a_data[x].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                // Two markers between the directory table and the item give FB_ONr = 2.
                if (a_data[x].name == "FBPARAMETERANFANG")
                {
                    FB_ONr++;
                }

                // Items under this marker are left unchanged.
                if (a_data[x].name == "ANFANGWMZCONVERSION")
                {
                    return true;
                }
            }

            // The circuit number is the name of the item right after the directory table, for
            // example "3".
            CONr = Convert.ToInt32(a_data[x + 1].name); //Num of function block was stored into beginnig ElementName
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            // The circuit number and the marker count select the function block that QCAFBAendern
            // changes.
            RENVOTIX_230.QCAFBAendern(ref lokalesAbbild, CONr, FB_ONr, CMain.Ist5575_8(a_applicationInfo));
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            // The next UpdateAfterUpload_200 skips one recomputation, since this import is
            // current.
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_230.RENVOTIXReglerKaltstart(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXAnlageAendern(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /**
        * \brief		Set all variable flagbits
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Moves the edited item to the end of the list and returns early for hidden
            // version-issue nodes. It finds the item after STARTREGLERABBILD and measures its
            // distance to the preceding FBPARAMETERANFANG, then counts markers back to the
            // directory table. The edited value is copied into the image before
            // QCAFBParameterAendern runs.
            int CONr = 0;
            int nII = 0; //laenge der Anlagenparameter
            int nn = 0; //StartIndex im Datenstring DES SELECTIERTEN PARAMETERS
            int FB_ONr = 0; //Anzahl der "FBPARAMETERANFANG"
            int x = 0; //Zähler
            int FB_ONr_akt = 0;

            //aktuellen parameter an die liste anhängen
            IXRIRIO.CoreObjects.ITreeItem TreeItemAkt = a_data[0]; //Aktuellen Parameter retten
            // Removal and re-adding change the host's list; the item is now last.
            a_data.RemoveAt(0); //Im Datenstring den Parameter löschen
            // Because the item is now last, the search after the marker finds at least this copy.
            a_data.Add(TreeItemAkt);

            IXRIRIO.CoreObjects.IBaseParameter baseParameter = (IXRIRIO.CoreObjects.IBaseParameter)TreeItemAkt;

            // Tree nodes that show this parameter; a single hidden version-issue node means
            // nothing to compute.
            System.Collections.Generic.IList<IXRIRIO.CoreObjects.IBaseTreeNode> reverseMappingBaseTreeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(baseParameter);
            // The full-name test only runs when exactly one node shows the parameter.
            if (reverseMappingBaseTreeNodes.Count == 1 && (reverseMappingBaseTreeNodes[0] as IXRIRIO.TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return true;
            }

            // Leaves nn one past STARTREGLERABBILD.
            while (a_data[nn++].name != "STARTREGLERABBILD")
            {
            }

            // The first item after the marker with the same id is used; it may be an earlier item
            // with that id rather than the appended copy.
            for (x = nn; x < a_data.Count; x++) //From here on search current item in Dataline
            {
                if (!a_data[x].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))  // Nach der gelöschten Parameter zeile suchen
                {
                    try
                    {
                        if (baseParameter.id == ((IXRIRIO.CoreObjects.IBaseParameter)a_data[x]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception ex) { }
                }
            }

            //FB_Nummber and Number of Function Blocks with same parameters
            {
                // Counts the items between the preceding FBPARAMETERANFANG and the found item: an
                // item right after the marker gives 0.
                nII = x;

                // Each step looks one item further back from the found item.
                while (a_data[nII - FB_ONr_akt - 1].name != "FBPARAMETERANFANG")
                {
                    FB_ONr_akt++;
                }

                // More than 20 items after the marker ends the method without any change.
                if (FB_ONr_akt > 20)
                {
                    return true;
                }

                // Puts nII one before the marker; the loop below decrements first, so it first
                // tests the item two before the marker.
                nII = nII - FB_ONr_akt - 1 - 1;
            }

            // Counts earlier FBPARAMETERANFANG markers back to the directory-table item.
            while (true) // Alle parameter die alle Regelkreise gelten von CurrentItem bis DirectoryTable des Wettes durchlaufen um die FB_Filter zu bestimmen
            {
                nII--;
                if (a_data[nII].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[nII].name == "FBPARAMETERANFANG")
                {
                    FB_ONr++;
                }
            }

            // The item after the directory table names the circuit as an integer.
            CONr = Convert.ToInt32(a_data[nII + 1].name); //Num of function block was stored into beginnig ElementName
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            // The image is generated from the list, then the edited item's value is copied in on
            // top.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(TreeItemAkt, lokalesAbbild, m_dbSPPTabelle);
            // The position within the block (FB_ONr_akt) goes along with the circuit and block
            // counts.
            RENVOTIX_230.QCAFBParameterAendern(ref lokalesAbbild, CONr, FB_ONr, FB_ONr_akt, CMain.Ist5575_8(a_applicationInfo));
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Removes the edited item from the list, builds the image from the rest, puts the saved
        /// value onto the edited item and copies it into the image. Interlocks are applied and the
        /// result imported. Afterwards the affected parameters are clamped to their limits.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.CoreObjects.ITreeItem TreeItemAkt = a_data[0]; //Aktuellen Parameter retten
            string Value = a_data[0].Value;
            // This changes the host's list; the edited item is no longer in it.
            a_data.RemoveAt(0);
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            // The image reflects the other items only; the edited value is added on the next
            // lines.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            
            // The value saved before removal is put back onto the item.
            TreeItemAkt.Value = Value;
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(TreeItemAkt, lokalesAbbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Selects parameters with bit 2 or bit 14 of the flags (mask 16388) and without bit 3
            // (8).
            IEnumerable<IXRIRIO.CoreObjects.ITreeItem> lParameters = a_data.Where(c => c is IXRIRIO.CoreObjects.IBaseParameter && (((int)c.parameterFlags & 16388) != 0) && (((int)c.parameterFlags & 8) == 0));
            foreach (IXRIRIO.CoreObjects.ITreeItem item in lParameters)
            {
                bool bCorrectionNeeded = false;

                // Out-of-range values are set to the nearest limit: 95 with a maximum of 90
                // becomes 90.
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    bCorrectionNeeded = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    bCorrectionNeeded = true;
                }

                if (bCorrectionNeeded)
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
            }

            IXRIRIO.CoreObjects.CSimpleActionResult ActionResult = new IXRIRIO.CoreObjects.CSimpleActionResult();
            ActionResult = true;
            return ActionResult;
        }

        /// <summary>
        /// Returns the default for the id of item 0. On the first call a table is filled from a
        /// cold-start image for every parameter in the list, with the fixed defaults taking
        /// precedence. Ids that are missing or have an empty default give "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int ID = ((IXRIRIO.CoreObjects.IBaseParameter)a_data[0]).id;


            // The table is built once; the list of the first call decides which ids it holds.
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }
                // A cold-start image is the source of all defaults.
                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_230.RENVOTIXReglerKaltstart(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                
                // Writes the image's values into the list items, so their Value afterwards is the
                // cold-start value read below.
                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, lokalesAbbild, m_dbSPPTabelle);
                // Starts at 1; item 0 is the parameter being asked for.
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IXRIRIO.CoreObjects.IBaseParameter)
                    {
                        int nParaID = ((IXRIRIO.CoreObjects.IBaseParameter)a_data[i]).id;
                        string sParaDefault = a_data[i].Value;

                        // The fixed table overrides the cold-start value for its six ids.
                        if (m_dFixDefaults.ContainsKey(nParaID))
                        {
                            sParaDefault = m_dFixDefaults[nParaID];
                        }
                        // A null value is skipped, and the first value for an id is kept.
                        if (sParaDefault != null && (!m_dDefaults.ContainsKey(nParaID)))//check at least not null add to Dictionary
                        {
                            m_dDefaults.Add(nParaID, sParaDefault);
                        }
                    }
                }
            }

            // A known id with an empty default gives "0".
            if (m_dDefaults.ContainsKey(ID))
            {
                String val = m_dDefaults[ID];
                // Any non-empty stored text, "0" included, is returned unchanged.
                return val == "" ? "0" : val;
            }
            else
            {
                return "0";
            }
        }
        
        /// <summary>
        /// A shared flag, initially false.
        /// </summary>
        public static bool m_bFileToLoad = false;
        /// <summary>
        /// Starts at the minimum date, so the first online call always reads from the device.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// Online and at least 60 seconds after the last read, it reads up to three distinct
        /// communication items from the device and copies the results to every item bound to the
        /// same one. It then builds an image from the saved image file, decides once about version
        /// conversion, recomputes interlocks and imports the result.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnline = remoteControlTemp.isOnlineMode;

            // Offline mode skips the device read but still runs the image steps below.
            if (bOnline)
            {
                // More than 60 seconds since the last read; the timestamp is updated only after an
                // online read.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter easyAdapter = (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IXRIRIO.BaseInterfacesAndTypes.IClientDeviceCommunication easyAdapterComm = easyAdapter.getClientDeviceCommunication();

                    // lReadParameter holds the requests, and dItemsWithSamePPP the first item for
                    // each communication item.
                    List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter> lReadParameter = new List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter>();
                    List<IXRIRIO.CoreObjects.ITreeItem> lItemsWithSamePPP = new List<IXRIRIO.CoreObjects.ITreeItem>();
                    Dictionary<string, IXRIRIO.CoreObjects.ITreeItem> dItemsWithSamePPP = new Dictionary<string, IXRIRIO.CoreObjects.ITreeItem>();
                    // Only parameters with a communication item take part.
                    foreach (IXRIRIO.CoreObjects.ITreeItem item in a_data)
                    {
                        if (item is IXRIRIO.CoreObjects.IBaseParameter && item.communicationItem != null)
                        {
                            IXRIRIO.CoreObjects.ITreeItem dummy;
                            // The first item per communication item is read; later ones are
                            // remembered and updated from it.
                            if (!dItemsWithSamePPP.TryGetValue(item.communicationItem, out dummy))//Same PPPs reference same item
                            {
                                dItemsWithSamePPP.Add(item.communicationItem, item);
                            }
                            else
                            {
                                // A duplicate adds no request and does not count toward the limit
                                // of three.
                                lItemsWithSamePPP.Add(item);
                                continue;
                            }

                            // Each request starts with data "0"; the read fills in the device
                            // value.
                            IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter readWriteParameter = new IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter();
                            readWriteParameter.id = item.communicationItem;
                            readWriteParameter.data = "0";
                            try
                            {
                                lReadParameter.Add(readWriteParameter);
                            }
                            catch (Exception)
                            {
                            }

                            // Stops after the third distinct request.
                            if (lReadParameter.Count > 2)
                            {
                                break;
                            }
                        }
                    }
                    string sGroupname = "PreReadOnlineGroup";
                    try
                    {
                        bool bSomethingWasDone = false;

                        // An async group read, polled below until it reports 100 percent.
                        easyAdapterComm.readGroupAsync(sGroupname, lReadParameter);
                        byte bytePercentCompleted = 0;
                        IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum eRWErrorHandler = IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum.OK;
                        // Polls every 100 ms; the loop ends only when the reported percentage
                        // reaches 100.
                        while (bytePercentCompleted < 100)
                        {
                            easyAdapterComm.getAsyncGroupState(sGroupname, out eRWErrorHandler, out bytePercentCompleted);
                            System.Threading.Thread.Sleep(100);
                            Trace.WriteLine(sGroupname + " " + bytePercentCompleted);
                            bSomethingWasDone = true;
                        }

                        // Set on the first poll, so the results are applied whenever the loop ran.
                        if (bSomethingWasDone)
                        {
                            easyAdapterComm.clearGroup(sGroupname);

                            foreach (IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter item in lReadParameter)
                            {
                                IXRIRIO.CoreObjects.ITreeItem readItem;

                                // The result goes to the first item, and then to the duplicates
                                // with the same communication item.
                                if (dItemsWithSamePPP.TryGetValue(item.id, out readItem))
                                {
                                    readItem.Value = item.data;

                                    IEnumerable<IXRIRIO.CoreObjects.ITreeItem> lItemSamePPPWithCurrentItemInReadWriteParameter = lItemsWithSamePPP.Where(item2 => item2.communicationItem == readItem.communicationItem);
                                    // The duplicates take the first item's new value.
                                    foreach (IXRIRIO.CoreObjects.ITreeItem dummyPathItem in lItemSamePPPWithCurrentItemInReadWriteParameter)
                                    {
                                        dummyPathItem.Value = readItem.Value;
                                        String inner = ((IXRIRIO.CoreObjects.IBaseParameter)dummyPathItem).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex is System.ArgumentException)
                        {
                        }
                        else
                        {

                        }
                    }
						((IDisposable)easyAdapter).Dispose();

                    // Marks the time so the next 60 seconds skip the device read.
                    m_dtLetztesAuslesen = DateTime.Now;
                }

            }
            else
            {

            }

            // The image starts from the saved file, not from the device values read above.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);


            // The image file must be recent and readable, or the empty image and message below
            // take over.
            CConfiguration_230.SpeicherabbildRegler SpeicherabbildDatei = DatenabbildVonDateiAuslesen();
            lokalesAbbild.aDatentraegerabbild = SpeicherabbildDatei.anSpeicherabbild;

            // Same conversion check as the read branch of UpdateAfterUpload_200, but decided once
            // per session.
            if (SpeicherabbildDatei.enStatus == CConfiguration_230.StatusAbbildAuslesen.AllesOK)
            {
                IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild2 = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
                // Shares the array with lokalesAbbild, as in UpdateAfterUpload_200.
                lokalesAbbild2.aDatentraegerabbild = lokalesAbbild.aDatentraegerabbild;
                RENVOTIX_230.RENVOTIXVersionskonvertierung(ref lokalesAbbild2, CMain.Ist5575_8(a_applicationInfo));

                if (AbbilderVergleichen(lokalesAbbild.aDatentraegerabbild, lokalesAbbild2.aDatentraegerabbild))
                {
                    // look's identical
                }
                else
                {
                    // Once decided, later calls reuse m_bConversionOnline without asking again.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        IXRIRIO.CoreObjects.ITreeItem SW_Version5579 = a_data[0].database.currentParameterTable.parameters[2];

                        string sDefaultValue = SW_Version5579.defaultValue;
                        sDefaultValue = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(sDefaultValue) / 100.0);

                        string strTitel = "";
                        string strBody = "";
                        string strOkay = "";
                        string strAbbruch = "";

                        /// <summary>
                        /// Dialog anzeigen
                        /// </summary>   
                        IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager languageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strTitel = languageResourceManager.getString("strVersionConversionCompatible");
                        strBody = languageResourceManager.getString("strVersionConversionCompatibleDesc");
                        strOkay = languageResourceManager.getString("strVersionConvertButton");
                        strAbbruch = languageResourceManager.getString("strCancelButton");

                        string sReadValue = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(lokalesAbbild.aDatentraegerabbild, 1578) / 100.0);

                        // When CMain.SameDecade returns false the user decides; when it returns
                        // true, differing versions are converted without asking.
                        if (!CMain.SameDecade(BitConverter.ToUInt16(lokalesAbbild.aDatentraegerabbild, 1578), int.Parse(SW_Version5579.defaultValue)))
                        {
                            if (IXRIRIO.CommonWPFControls.CMessageBox.Show(strTitel, strBody.Replace("$DEVICEVERSION$", sReadValue).Replace("$MODULVERSION$", sDefaultValue),
                                a_applicationInfo.applicationTitle, new string[] { strOkay, strAbbruch }, IXRIRIO.CommonWPFControls.MessageBoxIcon.Warning, IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button1) != IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1)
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
                            m_bConversionOnline = (BitConverter.ToUInt16(lokalesAbbild.aDatentraegerabbild, 1578)) != int.Parse(SW_Version5579.defaultValue);
                        }
                        // Records that the decision has been made for the rest of the session.
                        m_bConversionOnlineEntscheidung = true;
                    }

                    // Applies the converted image and imports it before the common recomputation
                    // below.
                    if (m_bConversionOnline)
                    {
                        lokalesAbbild.aDatentraegerabbild = lokalesAbbild2.aDatentraegerabbild;
                        RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
                        IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // No usable file: an empty image, a message, and no online conversion.
                lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);

                IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager languageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strTitel = "";
                string strOkay = languageResourceManager.getString("strVersionConvertButton");
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTitel);
                IXRIRIO.CommonWPFControls.CMessageBox.Show(strTitel, strOkay, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK);

                m_bConversionOnline = false;
            }

            // Always regenerates the image from the tree, so any conversion imported above enters
            // through the tree values.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref lokalesAbbild, CMain.Ist5575_8(a_applicationInfo));
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, lokalesAbbild, m_dbSPPTabelle);
            // Resets the flagged input parameters, as after every read.
            SanityCheckGeraetAusgelesen(a_data);
            
            IXRIRIO.CoreObjects.CSimpleActionResult ActionResult = new IXRIRIO.CoreObjects.CSimpleActionResult();
            ActionResult = true;
            return ActionResult;
        }

        /// <summary>
        /// Online, item 0 is reset to its default unless bit 3 of its flags is set. Offline,
        /// nothing changes.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnline = remoteControlTemp.isOnlineMode;

            if (bOnline)
            {
                // Bit 3 (8) protects the item from the reset.
                if (((int)a_data[0].parameterFlags & 8) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            
            IXRIRIO.CoreObjects.CSimpleActionResult ActionResult = new IXRIRIO.CoreObjects.CSimpleActionResult();
            ActionResult = true;
            return ActionResult;
        }

        /// <summary>
        /// Offline only: shows a dialog built from label/value pairs after the first five items. A
        /// default found in no pair and between 1 and 9999 gets 40000 added, except for ids above
        /// 2360. The choice is written to item 0.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ids above 2360 are treated as coils and keep their number unchanged.
            bool bCoil = ((a_data[0] as IXRIRIO.CoreObjects.IBaseParameter).id > 2360);//360.loop

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            IXRIRIO.Trovis55xxGUIs.CLogParamDlg dlgChoice = new IXRIRIO.Trovis55xxGUIs.CLogParamDlg();

            dlgChoice.m_bCoil = bCoil;

            dataIterator.InitIterator();
            string strDefault = dataIterator.ExtractString();
            string strChoice = dataIterator.ExtractString();


            bool bOnline;

            // The extract moves the cursor; the remote control decides online mode.
            bOnline = dataIterator.ExtractInt() != 0;
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnline = remoteControlTemp.isOnlineMode;

            // Items 3 and 4 are the online value and the dialog text.
            int nOnlineValue = dataIterator.ExtractInt();
            string strText = dataIterator.ExtractString();

            // Online returns before any dialog, leaving the item unchanged.
            if (bOnline)
            {
                return true;
            }

            // Five items were read before the pairs; the rest must be whole pairs for the loop to
            // reach zero.
            int dd = dataIterator.GetCount();

            dd -= 5; //Ignore raw, online value, strChoice, strText.

            bool bfound = false;
            // A repeated label replaces the earlier entry, so the last value for a label wins.
            while (dd != 0)
            {
                string strDataMapFirst = dataIterator.ExtractString();
                string strDataMapSecond = dataIterator.ExtractString();
                try
                {
                    // The remove keeps Add from throwing on a repeated label.
                    if (dlgChoice.m_dataMap.ContainsKey(strDataMapFirst)) dlgChoice.m_dataMap.Remove(strDataMapFirst);
                    dlgChoice.m_dataMap.Add(strDataMapFirst, strDataMapSecond);
                    if (string.Compare(strDataMapSecond, strDefault) == 0)
                    {
                        bfound = true;
                    }
                }
                catch (System.ArgumentException)
                {
                }
                dd -= 2;
            }

            // Only values found in no pair are offset.
            if (!bfound)
            {
                // A non-numeric default throws FormatException here.
                int nValue = Convert.ToInt32(strDefault);
                // For example 17 becomes 40017; 0, 10000 and above, and coils stay unchanged.
                if (nValue > 0 && nValue < 10000 && !bCoil)
                {
                    nValue = nValue + 40000;
                    strDefault = string.Format("{0}", nValue);
                }
            }

            dlgChoice.m_strChoice = string.Format("{0}", strDefault);
            dlgChoice.m_strText = string.Format("{0}", strText);

            bool? bRetVal = dlgChoice.ShowDialog();
            if (bRetVal == true)
            {
                strDefault = string.Format("{0}", dlgChoice.m_strChoice);
            }

            // Item 0 receives the choice, or the offset default when the dialog is cancelled.
            dataIterator.InitIterator();
            dataIterator.AddString(strDefault, 2, 0);
            return true;
        }


        /// <summary>
        /// Maps a raw value to its label from the pairs after item 0. With no match it shows the
        /// number, with 40000 added when it is between 1 and 9999 and the second item's id is 2360
        /// or lower.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // The coil test uses the second list item's id.
            bool bCoil = ((a_data[1] as IXRIRIO.CoreObjects.IBaseParameter).id > 2360);

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            IXRIRIO.CoreObjects.TConvertInResult retValue = new IXRIRIO.CoreObjects.TConvertInResult();
            retValue.iconIndex = a_data[1].iconIndex;
            try
            {
                dataIterator.InitIterator();
                string strRaw = dataIterator.ExtractString();
                IXRIRIO.CoreObjects.ITreeItem curTreeItem = dataIterator.GetItem();
                string str = strRaw + ", ";
                int nCount = dataIterator.GetCount();
                str = str + nCount.ToString() + ", ";
                // Two are subtracted although only the raw item precedes the pairs; the loop stops
                // once fewer than two remain.
                nCount -= 2;//Raw-Wert abziehen
                string strLine = string.Empty;
                string strFirstSelect = string.Empty;
                string strSecondSelect = string.Empty;
                string strAktComboItemSecond = strFirstSelect;
                strFirstSelect = strSecondSelect;
                strSecondSelect = strLine;
                bool bFoundData = false;

                // The first pair whose value equals the raw text wins.
                while (nCount >= 2)
                {
                    strLine = dataIterator.ExtractString();
                    strFirstSelect = dataIterator.ExtractString();
                    str = str + "(" + strLine + ", " + strFirstSelect + "), ";
                    strAktComboItemSecond = strFirstSelect;
                    if (string.Compare(strAktComboItemSecond, strRaw) == 0)
                    {
                        bFoundData = true;
                        break;
                    }
                    nCount -= 2;
                }
                // A label found in the pairs is shown in place of the number.
                if (bFoundData)
                {
                    retValue.Value = strLine;
                }
                else
                {
                    // A non-numeric raw value throws, shows a message box, and leaves Value unset.
                    int nValue = Convert.ToInt32(strRaw);
                    // For example "5" shows as "40005"; for a coil it stays "5".
                    if (nValue > 0 && nValue < 10000 && !bCoil)
                    {
                        nValue = nValue + 40000;
                        retValue.Value = string.Format("{0}", nValue);
                    }
                    else
                    {
                        retValue.Value = string.Format("{0}", nValue);
                    }
                }
            }
            catch (Exception Ex)
            {
                System.Windows.MessageBox.Show(Ex.Message + " " + Ex.StackTrace);
            }
            return retValue;
        }

        /**
        * \brief		Convert 2.05s LogEingang raw value to string
        *
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        *
        * \return  string of tree item
        */
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Reverse mapping: the label in item 0 is compared with the first element of each
            // pair, and the matching value is returned, or the input when none matches.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            string strRaw = dataIterator.ExtractString();
            int nCount = dataIterator.GetCount();
            // The rest must be whole pairs for the count to reach zero.
            nCount -= 1; // assume the last parameter is local value
            string strLine = string.Empty;
            string strFirstSelect = string.Empty;
            string strSecondSelect = string.Empty;
            string strAktComboItemSecond = strFirstSelect;
            strFirstSelect = strSecondSelect;
            strSecondSelect = strLine;
            bool bFoundData = false;

            // The first matching label wins.
            while (nCount != 0)
            {
                strLine = dataIterator.ExtractString();
                strFirstSelect = dataIterator.ExtractString();
                strAktComboItemSecond = strLine;
                if (string.Compare(strAktComboItemSecond, strRaw) == 0)
                {
                    bFoundData = true;
                    break;
                }
                nCount -= 2;
            }
            // The matched value replaces the label; with no match the input is returned.
            if (bFoundData)
            {
                strRaw = strFirstSelect;
            }
            return strRaw;
        }
        
        /**
        * \brief		Sets values of Eingänge
        *
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads ten values, sorts them ascending and writes them back in place. It also writes
            // an 80-character hex string of the byte-swapped values into the item after them.
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            int nCount;
            // Ten 16-bit slots; the cast keeps the low 16 bits, so 70000 becomes 4464 and -1
            // becomes 65535.
            UInt16[] awStates = new UInt16[10];
            dataIterator.InitIterator();
            for (nCount = 0; nCount < awStates.Length; nCount++)
            {
                // Items 0..9 in list order.
                awStates[nCount] = (UInt16)dataIterator.ExtractInt();
            }
            // Ascending, so 0 values come first and 65535 last.
            Array.Sort(awStates);

            // Back to item 0 so the sorted values overwrite the originals.
            dataIterator.MoveIterator(-10); // skip back ;

            string strOutValue = string.Empty;
            string strBuf = string.Empty;
            // for the display only
            for (nCount = 0; nCount < awStates.Length; nCount++)
            {
                int nConvert = awStates[nCount];
                // Swaps the two bytes: 0x1234 becomes 0x3412 and is shown as "3412".
                nConvert = ((nConvert & 0xff) << 8 | (nConvert & 0xff00) >> 8);
                // The list item receives the unswapped sorted value.
                dataIterator.AddString(awStates[nCount], 2, 0);
                strBuf = string.Format("{0:X4}", nConvert);
                strOutValue += strBuf;
            }
            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + strOutValue);
            // Item 10 receives the hex text of all ten swapped values.
            dataIterator.AddString(strOutValue, 2, 0);

            return true;
        }

        /**
        * \brief		Sets values of Eingänge
        *
        * \param   a_data    (epl)
        * \param   a_applicationInfo   (epl)
        * \param   a_delayedOperation  (epl)
        */
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Decodes the hex string in item 0 into up to 20 bytes and writes each byte pair as a
            // little-endian 16-bit value into items 1 onward. "3412FFFF" writes 0x1234 and 0xFFFF.
            // The string is then written back into item 0.
            int nLength;
            byte[] abBuffer = new byte[20];
            char[] charBuffer = new char[3];

            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);

            dataIterator.InitIterator();
            string strTemp = dataIterator.ExtractString();

            nLength = abBuffer.Length;
            // Bytes the string does not reach stay 0xFF.
            Utility.FillArray1<byte>(abBuffer, 255);

            // Two hex characters per byte; an odd last character is ignored, and more than 40
            // characters overflow the buffer and throw.
            var nCount = strTemp.Length / 2;

            // Each pair of characters is parsed as one hex byte.
            for (nLength = 0; nLength < nCount; nLength++)
            {
                string strBitTemp = strTemp.Substring(nLength * 2, 2);
                abBuffer[nLength] = System.Convert.ToByte(strBitTemp, 16);
            }

            // nCount >> 1 word items: 8 hex characters give 4 bytes and 2 words.
            for (nLength = 0; nLength < (nCount >> 1); nLength++)
            {
            // The first byte is the low byte: 0x34 then 0x12 give 0x1234.
            dataIterator.AddString(System.Convert.ToUInt16(abBuffer[nLength * 2] | (abBuffer[nLength * 2 + 1] << 8)), 2, 0);
        }

            // Item 0 is written again with the original text and flag arguments 0 and 1.
            dataIterator.InitIterator();
            dataIterator.AddString(strTemp, 0, 1);
            return true;
        }

        /// <summary>
        /// Checks the device ID in item 0. Values below 200 are read as hex digits and 5500 is
        /// added. 5575 is accepted. An offline import/export on a non-memory-module protocol asks
        /// the user whether to continue. Every other case shows a mismatch message and fails.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strValue;
            string strDispValue;
            strValue = strDispValue = string.Empty;
            IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
            dataIterator.InitIterator();
            // Item 1 holds the name used in the mismatch message.
            int nActualValue = dataIterator.ExtractInt();//aktueller Parameterwert
            string strValueName = dataIterator.ExtractString();
            // For example 0x75 (117) becomes "75" and then 5575; a hex letter such as in 0x7A
            // makes int.Parse throw.
            if (nActualValue < 200)
            {
                string strBuf = nActualValue.ToString("X");
                nActualValue = int.Parse(strBuf) + 5500;
            }


            IXRIRIO.TV4Interfaces.IOperatingMode opMode = (IXRIRIO.TV4Interfaces.IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            IXRIRIO.TV4Interfaces.TTV4Action action = opMode.getAction();

            System.Diagnostics.Trace.WriteLine(string.Format("PostReadID action {0}", action));

            // True when the action has the ImportExport bit set.
            bool bIdMismatchInDownload = ((int)IXRIRIO.TV4Interfaces.TTV4Action.ImportExport & (int)action) != 0;
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl remoteControlTemp = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnline = remoteControlTemp.isOnlineMode;

            // The current protocol's name decides the prompt case below.
            int nCurrentProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // True whenever the protocol name is anything other than "Speichermodul".
            bool bIsStandaloneModule = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nCurrentProtocolIndex].protocolName != "Speichermodul";

            // The only ID accepted without asking.
            if (nActualValue == 5575)
                return true;
            else if (bIdMismatchInDownload && bIsStandaloneModule && !bOnline) // Offline Download und falsches Gerätemodul
            {
                // Continue returns true and Cancel false; any exception from the dialog is traced
                // and counts as Cancel.
                try
                {
                        IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager languageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                        languageResourceManager.setLanguage(a_applicationInfo.language);

                        var result = IXRIRIO.CommonWPFControls.CMessageBox.Show(languageResourceManager.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), languageResourceManager.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                            a_applicationInfo.applicationTitle, new string[] { languageResourceManager.getString("strContinueButton"), languageResourceManager.getString("strCancelButton") }, IXRIRIO.CommonWPFControls.MessageBoxIcon.Question, IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button2) == IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1 ? 0 : 1;
                        var bResult = (result == 0);
                        if (bResult)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    return false;
                }

            }
            else
            {

                // Any ID mismatch outside the prompt case ends here.
                string strMessage = string.Empty;
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strMessage);
                // The message template receives the name, the read ID and 5575.
                strValueName = string.Format(strMessage, strValueName, nActualValue, 5575);
                IXRIRIO.CommonWPFControls.CMessageBox.Show(strValueName, "", a_applicationInfo.applicationTitle, IXRIRIO.CommonWPFControls.MessageBoxButtons.OK, IXRIRIO.CommonWPFControls.MessageBoxIcon.Information);

                return false;
            }
        }

		/// <summary>
		/// When item 0 is 216, the text after ".." in item 1 replaces item 0 with flag arguments 0
		/// and 16389; otherwise nothing changes.
		/// </summary>
		public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int nActualValue;
			IXRIRIO.GalvaVio.CDataManager dataIterator = new IXRIRIO.GalvaVio.CDataManager(a_data);
			dataIterator.InitIterator();
			nActualValue = dataIterator.ExtractInt();//aktueller Parameterwert
			string strValue = dataIterator.ExtractString();

			// Only the value 216 triggers the rewrite.
			if (nActualValue == 216)
			{
				// For example "20..120" yields "120"; text without ".." changes nothing.
				int i = strValue.IndexOf("..");
				if (i != -1)
				{
					string str2 = strValue.Substring(i + 2);
					dataIterator.InitIterator();
					// Item 0 takes the text after the dots.
					dataIterator.AddString(str2, 0, 16389);
				}
			}
			return true;
		}

        /// <summary>
        /// Any type the formatter asks this binder to resolve makes deserialization fail with a
        /// SerializationException, which DatenabbildVonDateiAuslesen catches and reports as
        /// SonstigerFehler.
        /// </summary>
        private sealed class ByteArrayOnlyBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// No type name is ever accepted; the exception message carries the rejected name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in memory image file: " + typeName);
            }
        }

        /// <summary>
        /// When the file does not exist, the returned struct has enStatus SonstigerFehler with a null
        /// anSpeicherabbild.
        /// </summary>
        public static CConfiguration_230.SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The file's fixed path is under the user's local application data folder.
            string datei = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";

            // Initial state: direct connection, AllesOK, no array; the checks below change the
            // status.
            CConfiguration_230.SpeicherabbildRegler AbbildEinlesen;
            AbbildEinlesen.nAbbildTyp = CConfiguration_230.TypDatenabbild.Direktverbindung;
            AbbildEinlesen.enStatus = CConfiguration_230.StatusAbbildAuslesen.AllesOK;
            AbbildEinlesen.anSpeicherabbild = null;


            // A missing file leads to SonstigerFehler and a null array.
            if (File.Exists(datei))
            {
                FileInfo info = new FileInfo(datei);
                // Accepts files written less than 70 seconds ago: 69 seconds passes, 71 gives
                // ZeitstempelFehlerhaft.
                if ((DateTime.Now - info.LastWriteTime).TotalSeconds < (60 + 10))//Direktverbindung Smart2000++ für 60 sec aktiv nach letzem Download!
                {
                    // Placeholder array; the deserialized array replaces it.
                    var buf = new byte[4097];

                    System.IO.FileStream fs = new System.IO.FileStream(datei, System.IO.FileMode.Open);
                    try
                    {
                        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // Limits deserialization through the binder above.
                        formatter.Binder = new ByteArrayOnlyBinder();
                        buf = (byte[])formatter.Deserialize(fs);

                        // The first byte is the image type, and the image bytes follow it.
                        switch (buf[0])
                        {
                            case 0:
                                AbbildEinlesen.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                AbbildEinlesen.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                AbbildEinlesen.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        // Always 4096 bytes; a stored array of more than 4097 bytes would make the
                        // copy throw ArgumentException.
                        AbbildEinlesen.anSpeicherabbild = new byte[4096];
                        // Skips the type byte: a 4097-byte array fills the image exactly, and a
                        // shorter one leaves zeros at the end.
                        Buffer.BlockCopy(buf, 1, AbbildEinlesen.anSpeicherabbild, 0, buf.Length - 1);
                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        // Only SerializationException is caught; the status becomes
                        // SonstigerFehler and the array stays null.
                        Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        AbbildEinlesen.enStatus = CConfiguration_230.StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    // Too old: no image, and callers show the consistency message.
                    AbbildEinlesen.enStatus = CConfiguration_230.StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                // No file at all.
                AbbildEinlesen.enStatus = CConfiguration_230.StatusAbbildAuslesen.SonstigerFehler;
            }
            return AbbildEinlesen;
        }

        /// <summary>
        /// Writes the recorded conversions: an int count, or -1 for null, followed by an int key
        /// and a one-byte value per entry. Two entries give 4 + 5 * 2 = 14 bytes. Returns false on
        /// an IOException.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bSuccessful = true;
            string datei = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            // Creates the folder under local application data when missing.
            if (!Directory.Exists(datei)) Directory.CreateDirectory(datei);
            datei = Path.Combine(datei, "Konvertierungen.bin");
            // FileMode.Create empties any existing file first.
            System.IO.FileStream fs = new System.IO.FileStream(datei, System.IO.FileMode.Create);

            try
            {
                BinaryWriter writer = new BinaryWriter(fs);
                // -1 stands for "no conversions", which KonvertierungenLaden turns back into null.
                if (m_dKonvertierungen == null)
                {
                    writer.Write(-1);
                }
                else
                {
                    // The count is written first, so the loader can check the file length.
                    writer.Write(m_dKonvertierungen.Count);
                    foreach (KeyValuePair<int, byte> pair in m_dKonvertierungen)
                    {
                        writer.Write(pair.Key);
                        writer.Write(pair.Value);
                    }
                }
                writer.Flush();
            }
            catch (IOException e)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bSuccessful = false;
            }
            finally
            {
                fs.Close();
            }
            return bSuccessful;
        }

        /// <summary>
        /// Loads the recorded conversions. A missing file leaves an empty dictionary and returns
        /// true. A negative count gives null and true. A length other than 4 + 5 * count gives null
        /// and false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bSuccessful = true;
            // Starts empty, so a missing file means no conversions rather than null.
            m_dKonvertierungen = new Dictionary<int, byte>();
            string datei = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
            // Without the file the empty dictionary stays and true is returned.
            if (File.Exists(datei))
            {
                System.IO.FileStream fs = new System.IO.FileStream(datei, System.IO.FileMode.Open);

                try
                {
                    BinaryReader reader = new BinaryReader(fs);
                    int nCount = reader.ReadInt32();
                    // The -1 written for null comes back as null.
                    if (nCount < 0)
                    {
                        m_dKonvertierungen = null;
                    }
                    else if (fs.Length != 4 + 5L * nCount)
                    {
                        // For example a count of 2 needs exactly 14 bytes.
                        Trace.WriteLine("Failed to deserialize. Reason: unexpected file length");
                        m_dKonvertierungen = null;
                        bSuccessful = false;
                    }
                    else
                    {
                        // A repeated key keeps the last value read.
                        for (int i = 0; i < nCount; i++)
                        {
                            int nKey = reader.ReadInt32();
                            byte nValue = reader.ReadByte();
                            m_dKonvertierungen[nKey] = nValue;
                        }
                    }
                }
                catch (IOException e)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    bSuccessful = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return bSuccessful;
        }

        /// <summary>
        /// Compares two images byte by byte, outside the window 512..749 and the six listed
        /// offsets. Every other difference is recorded as offset and converted byte. The record is
        /// saved to the file on every call. Returns true when no such difference exists.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bIdentical = true;
            // The record is rebuilt from scratch for each comparison.
            if (m_dKonvertierungen == null) m_dKonvertierungen = new Dictionary<int, byte>();
            else m_dKonvertierungen.Clear();

            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                // 512 + 237 = 749, the same window that UpdateAfterUpload_200 fills from cold
                // start, so bytes in it never count.
                if (i < 512 || i > 512 + 237)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        // Differences at 608, 1578 (the version word read elsewhere) and 355..358
                        // are ignored. A difference at 1000 is recorded and makes the result
                        // false.
                        if(i != 608 &&
                           i != 1578 &&
                           i != 355 &&
                           i != 356 &&
                           i != 357 &&
                           i != 358)
                        {
                            bIdentical = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            // Saved even when nothing differs, so the file always matches the last comparison.
            KonvertierungenSichern();
            return bIdentical;
        }

        /// <summary>
        /// Builds an image from the directory list, overwrites the recorded offsets with their
        /// converted bytes, and reads the values back into the list. m_dKonvertierungen must not be
        /// null here.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<IXRIRIO.CoreObjects.ITreeItem> lDirectoryListe)
        {
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild lokalesAbbild = new IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild(1);
            // The image reflects the list's current values before the bytes are patched.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, lokalesAbbild, m_dbSPPTabelle);
            // Each recorded offset gets the byte from the converted image.
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                var v = m_dKonvertierungen.ElementAt(i);
                lokalesAbbild.aDatentraegerabbild[v.Key] = v.Value;
            }
            // The list items take the values from the patched image.
            IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, lokalesAbbild, m_dbSPPTabelle);
        }

        /// <summary>
        /// Reads the _PARAMETER rows into a table by ID, then follows the _TREE220 rows as a chain
        /// from ID "0" through each Next ID. Parameter entries are collected where READ or WRITE is
        /// set and the communication item is not empty. Used for the bundled parameter list of
        /// version 200 and newer files.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {

            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> l = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> dParameterEntries = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            // Reading a missing or malformed file throws here.
            XPathDocument xmlDoc = new XPathDocument(sPath);
            XPathNavigator Nav = xmlDoc.CreateNavigator();
            // Any root element matches; only its _PARAMETER children are read.
            XPathNodeIterator iterator = Nav.Select("/*/_PARAMETER");
            while (iterator.MoveNext())
            {

                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry treeParameterEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();

                XPathNodeIterator children = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (string.Compare(children.Current.Name, "_SDC_KTSPP_230") == 0)
                    {
                        treeParameterEntry.communicationItem = children.Current.Value;
                    }
                    else if (string.Compare(children.Current.Name, "NameD") == 0)
                    {
                        treeParameterEntry.name = children.Current.Value;
                    }
                    else if (string.Compare(children.Current.Name, "ID") == 0)
                    {
                        treeParameterEntry.Id = children.Current.Value;
                    }
                }
                // A repeated ID throws ArgumentException.
                dParameterEntries.Add(treeParameterEntry.Id, treeParameterEntry);
            }

            List<CMain.TreeItemStruct> TreeTable = new List<CMain.TreeItemStruct>();

            xmlDoc = new XPathDocument(sPath);
            Nav = xmlDoc.CreateNavigator();
            // The same file is opened again, this time for the tree rows.
            iterator = Nav.Select("/*/_TREE220");
            while (iterator.MoveNext())
            {
                CMain.TreeItemStruct TreeEntryVar = new CMain.TreeItemStruct();

                XPathNodeIterator children = iterator.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (string.Compare(children.Current.Name, "ID") == 0)
                    {
                        TreeEntryVar.sId = children.Current.Value;
                    }
                    if (string.Compare(children.Current.Name, "Item_x0020_ID") == 0)
                    {
                        TreeEntryVar.sItemId = children.Current.Value;
                    }
                    if (string.Compare(children.Current.Name, "Next_x0020_ID") == 0)
                    {
                        TreeEntryVar.sNextId = children.Current.Value;
                    }
                    if (string.Compare(children.Current.Name, "From_x0020_Table") == 0)
                    {
                        TreeEntryVar.sFromTable = children.Current.Value;
                    }
                    if (string.Compare(children.Current.Name, "READ") == 0)
                    {
                        TreeEntryVar.sRead = children.Current.Value;
                    }
                    if (string.Compare(children.Current.Name, "WRITE") == 0)
                    {
                        TreeEntryVar.sWrite = children.Current.Value;
                    }
                }
                TreeTable.Add(TreeEntryVar);
            }

            CMain.TreeItemStruct CurrentItem = new CMain.TreeItemStruct();

            // The chain starts at the tree row with ID "0".
            GetTreeItem("0", TreeTable, out CurrentItem);

            // The loop ends at the first row without a Next ID, and that row is not itself
            // examined.
            while (CurrentItem.sNextId != null)
            {
                if (CurrentItem.sFromTable == "_PARAMETER")
                {
                    // A null READ or WRITE also counts as set, since null differs from "".
                    if (CurrentItem.sRead != "" || CurrentItem.sWrite != "")
                    {
                        // An item ID missing from the parameter table throws KeyNotFoundException.
                        if (dParameterEntries[CurrentItem.sItemId].communicationItem != "" && dParameterEntries[CurrentItem.sItemId].communicationItem != null)
                        {
                            l.Add(dParameterEntries[CurrentItem.sItemId]);
                        }
                    }
                }
                // An unknown Next ID yields a fresh TreeItemStruct from GetTreeItem.
                GetTreeItem(CurrentItem.sNextId, TreeTable, out CurrentItem);
            }

            return l;
        }

        /// <summary>
        /// Linear search; the first row with the ID wins. With no match it returns false and a new
        /// empty item.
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
            // Callers see the returned empty item, not only the false result.
            CMain.TreeItemStruct dummy = new CMain.TreeItemStruct();
            stFoundItem = dummy;
            return false;
        }

        /// <summary>
        /// True means the next UpdateAfterUpload_200 regenerates the image from the tree and
        /// recomputes interlocks. Methods that have just imported a current image set it to false,
        /// and UpdateAfterUpload_200 then skips one recomputation and sets it back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set once PreReadDirectoryOnline has decided about conversion; later calls reuse
        /// m_bConversionOnline.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Whether a converted image is adopted online; set by PreReadDirectoryOnline and cleared
        /// when no image file is usable.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// Integer SPP_ID to table entry; null until SPPDictionaryErzeugen runs, which happens on
        /// first need.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Position to SPP IDs, built together with m_dbSPPTabelle.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Image offset to converted byte from the last comparison. It is null after a NEW action,
        /// after a stored -1, and after a failed load.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of defaults built on the first GetDefaultValue call.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Fixed defaults that take precedence over cold-start values for six parameter ids.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>(){ 
		 { 10018, "10" } , { 10020, "50" } , { 10021, "10" } , { 10023, "50" } , { 10024, "10" } , { 10026, "50" } 
	};
        /// <summary>
        /// Alternates between the two LoadFile calls of one load: set by the first, cleared by the
        /// second.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// True when the second LoadFile call found the marker still at 10, which selects the
        /// remapping path.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
	}
}
