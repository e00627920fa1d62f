using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Reflection;
using System.Xml.XPath;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Runtime.Serialization;
using IXRIRIO.SdcMemoryModuleKT;

using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.GalvaVio;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TroFileManager;
using IXRIRIO.Trovis55xxGUIs;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using CMessageBox = IXRIRIO.CommonWPFControls.CMessageBox;

namespace IXRIRIO.Trovis5576_TV4
{
    /// <summary>
    /// Every member is static, so the flags and caches below are process-wide: what one handler
    /// sets, such as the lock-recalculation flag or the cached defaults, carries over to the next
    /// call of any handler, and nothing here resets them between documents.
    /// </summary>
    public static class CConfiguration_240
    {
        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen. AllesOK means the image file was recent and
        /// deserialized. ZeitstempelFehlerhaft means the file exists but was last written 70
        /// seconds or more ago. SonstigerFehler covers a missing file or a SerializationException
        /// during reading. Callers use the image only when the status is AllesOK.
        /// </summary>
        public enum StatusAbbildAuslesen : int {AllesOK, ZeitstempelFehlerhaft, SonstigerFehler };
        /// <summary>
        /// Taken from the first byte of the image file: 0, 1 and 2 in declaration order, and any
        /// other byte leaves the default Direktverbindung. UpdateAfterUpload_200 merges no
        /// cold-start data into a Direktverbindung image, and for SpeichermodulKlein it also
        /// refills offsets 2048 to 2199 from the cold-start image.
        /// </summary>
        public enum TypDatenabbild : int { SpeichermodulKlein, SpeichermodulGross, Direktverbindung };
        /// <summary>
        /// Returned by value from DatenabbildVonDateiAuslesen; the array is its only reference-type
        /// member, so copies of the struct share the same image bytes.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            /// <summary>
            /// A 4096-byte image when enStatus is AllesOK and null in every other case, so callers
            /// must check the status before they index it.
            /// </summary>
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// File name of the parameter table; SPPDictionaryErzeugen opens it in the folder one level
        /// above the module directory it is given.
        /// </summary>
        public static string m_strDataBase = "KTSPP5576.xml";
        /// <summary>
        /// Both table loaders spell this element name literally in their XPath expressions, so
        /// changing this field alone does not change which records are read.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5576_240";
        /// <summary>
        /// Time of the last online quick read in PreReadDirectoryOnline. Because it starts at
        /// MinValue, the first online call reads at once; after that, a read happens only when more
        /// than 60 seconds have passed.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// One-shot skip flag. A handler that has already built the image, computed the locks and
        /// imported them sets it to false. The next UpdateAfterUpload_200 branch that tests it then
        /// skips its own recalculation and sets it back to true, so the costly step is not repeated
        /// right after a change.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Becomes true once PreReadDirectoryOnline has decided whether to apply an online version
        /// conversion. While it is true, the decision stored in m_bConversionOnline is reused and
        /// the user is not asked again; nothing in this class sets it back to false.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Decides whether PreReadDirectoryOnline applies the converted image. It is also forced to
        /// false whenever the image file cannot be read, both in the online pre-read and in the
        /// device read of UpdateAfterUpload_200.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// Table entries keyed by the integer SPP_ID. It stays null until SPPDictionaryErzeugen
        /// runs, which only UpdateAfterUpload_200 and GetDefaultValue trigger. Every other handler
        /// passes the field on as it is, so one of those two must have run before any image round
        /// trip.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps a Position value to the SPP ids that share it. Several table entries can have the
        /// same position, so each value is a list in file order.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps a byte offset to its converted byte value. AbbilderVergleichen fills it with every
        /// byte the version conversion changed outside the excluded areas. The NEW action resets it
        /// to null, and KonvertierungenLaden sets it to null when the saved file is refused.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Default values by parameter id, built once on the first GetDefaultValue call and only
        /// read after that.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Values that replace the cold-start value of these ids when GetDefaultValue builds its
        /// cache.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>() { { 10018, "10" }, { 10020, "50" }, { 10021, "10" }, { 10023, "50" }, { 10024, "10" }, { 10026, "50" } };
        /// <summary>
        /// Alternates between the two LoadFile calls of UpdateAfterUpload_200: false means the next
        /// LoadFile call is the preparation pass, and true means it is the pass that processes the
        /// loaded file.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second LoadFile pass when the indicator item still holds the marker value 10
        /// written in the first pass. It selects the path that rebuilds the image from an
        /// older-format parameter list.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Builds m_dbSPPTabelle and m_dbEEAdrSPPIds from the table XML. Both dictionaries are
        /// replaced at the start, so a second call discards their earlier content, and an exception
        /// part-way leaves them partly filled. In each record the known child elements are matched
        /// by exact, case-sensitive name and all others are ignored. Every record needs Typ_SPP and
        /// SPP_ID, because the type is split and the id is parsed without a null check. A repeated
        /// SPP_ID makes Dictionary.Add throw ArgumentException.
        /// </summary>
        static void SPPDictionaryErzeugen( string sPath)
        {
            // The separator and double dot step out of the module directory: for a module
            // directory C:\A\M, Windows resolves the file to C:\A\KTSPP5576.xml.
            string strPath = sPath + "\\..\\";
            XPathDocument doc = new XPathDocument(strPath + m_strDataBase);
            XPathNavigator nav = doc.CreateNavigator();

            // Compile a standard XPath expression
            XPathNodeIterator iter = nav.Select("/_KTSPP5576/SSP_SPP_5576_240");

            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            // Iterate on the node set
            while (iter.MoveNext())
            {
                // Each record gets a fresh entry, so a field that a record does not supply keeps
                // its default value rather than the value of the previous record.
                DB_ENTRY dbEintrag = new DB_ENTRY();
                XPathNodeIterator children = iter.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (String.Compare(children.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text, which aborts
                        // the whole load.
                        dbEintrag.nPos = Convert.ToInt32(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Typ_SPP") == 0)
                    {
                        dbEintrag.strType = children.Current.Value;

                    }
                    else if (String.Compare(children.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean on a string accepts only True or False, in any case
                        // and with surrounding white space; texts such as 1 or 0 throw
                        // FormatException.
                        dbEintrag.bOnlineRead = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Offline-Read") == 0)
                    {
                        dbEintrag.bOfflineRead = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Online-Write") == 0)
                    {
                        dbEintrag.bOnlineWrite = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Offline-Write") == 0)
                    {
                        dbEintrag.bOfflineWrite = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Online-Reset") == 0)
                    {
                        dbEintrag.bOnlineReset = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "SPP_ID") == 0)
                    {
                        dbEintrag.strSPP_ID = children.Current.Value;

                    }
                    else if (String.Compare(children.Current.Name, "ID") == 0)
                    {
                        dbEintrag.strID = children.Current.Value;

                    }
                    else
                    {
                    }
                }

                // Typ_SPP may carry a subtype after the first colon: "A:B:C" gives strType "A" and
                // strSubType "B:C", and a text without a colon gives an empty subtype.
                int pos = dbEintrag.strType.IndexOf(':');
                if (pos == -1)
                {
                    dbEintrag.strSubType = "";
                }
                else
                {
                    dbEintrag.strSubType = dbEintrag.strType.Substring(pos + 1);
                    dbEintrag.strType = dbEintrag.strType.Substring(0, pos);
                }

                // The key is the numeric id, so "007" and "7" collide and the second of them
                // throws.
                m_dbSPPTabelle.Add(Convert.ToInt32(dbEintrag.strSPP_ID), dbEintrag);

                // Groups ids by position: a second record at the same position is appended to the
                // existing list instead of replacing it.
                if (m_dbEEAdrSPPIds.ContainsKey(dbEintrag.nPos))
                {
                    m_dbEEAdrSPPIds[dbEintrag.nPos].Add(Int32.Parse(dbEintrag.strSPP_ID));
                }
                else
                {
                    List<int> NewList = new List<int>();
                    NewList.Add(Int32.Parse(dbEintrag.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(dbEintrag.nPos, NewList);
                }
            }
        }

        /// <summary>
        /// Parses the same record layout as SPPDictionaryErzeugen, but from a full file path and
        /// into a new dictionary keyed by the SPP_ID text; the static tables are left untouched.
        /// UpdateAfterUpload_200 uses it for old-format files of version 200 or higher. Because the
        /// key is the raw text, "07" and "7" are distinct here, while an exactly repeated text
        /// still throws ArgumentException.
        /// </summary>
        static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();

            // Compile a standard XPath expression
            XPathNodeIterator iter = nav.Select("/_KTSPP5576/SSP_SPP_5576_240");

            Dictionary<string, DB_ENTRY> listdb = new Dictionary<string, DB_ENTRY>();

            // Iterate on the node set
            while (iter.MoveNext())
            {
                // Each record gets a new entry, so values do not leak from one record into the
                // next.
                DB_ENTRY dbEintrag = new DB_ENTRY();
                XPathNodeIterator children = iter.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (String.Compare(children.Current.Name, "Position") == 0)
                    {
                        dbEintrag.nPos = Convert.ToInt32(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Typ_SPP") == 0)
                    {
                        dbEintrag.strType = children.Current.Value;

                    }
                    else if (String.Compare(children.Current.Name, "Online-Read") == 0)
                    {
                        dbEintrag.bOnlineRead = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Offline-Read") == 0)
                    {
                        dbEintrag.bOfflineRead = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Online-Write") == 0)
                    {
                        dbEintrag.bOnlineWrite = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Offline-Write") == 0)
                    {
                        dbEintrag.bOfflineWrite = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "Online-Reset") == 0)
                    {
                        dbEintrag.bOnlineReset = Convert.ToBoolean(children.Current.Value);

                    }
                    else if (String.Compare(children.Current.Name, "SPP_ID") == 0)
                    {
                        dbEintrag.strSPP_ID = children.Current.Value;

                    }
                    else if (String.Compare(children.Current.Name, "ID") == 0)
                    {
                        dbEintrag.strID = children.Current.Value;

                    }
                    else
                    {
                    }
                }

                // Same split as in SPPDictionaryErzeugen: the text after the first colon becomes
                // the subtype.
                int pos = dbEintrag.strType.IndexOf(':');
                if (pos == -1)
                {
                    dbEintrag.strSubType = "";
                }
                else
                {
                    dbEintrag.strSubType = dbEintrag.strType.Substring(pos + 1);
                    dbEintrag.strType = dbEintrag.strType.Substring(0, pos);
                }

                listdb.Add(dbEintrag.strSPP_ID, dbEintrag);
            }

            return listdb;
        }

        #region Set-Part
        //-----------------------
        //Set-Part
        //-----------------------


        // ------------------------
        // ----- Anlage 200 -------
        // ------------------------

        #region Set_ActionItems

        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {

            // Set handler. It rebuilds the configuration object from the items, applies the plant
            // defaults when the plant number has changed, and writes every block back in order.
            // All Extract and Update calls share one CDataManager iterator, so each call starts
            // where the previous one stopped, and the item list must match that order exactly. The
            // catch discards any exception, so the host gets true even when only part of the data
            // was written.
            try
            {
                string strTemp = String.Format("{0:d}", CGlobals.g_iUserLevel);


                CDataManager data = new CDataManager(a_data);
                CObject5579_210 oTemp = new CObject5579_210();
                oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                // The common block is read first; the pair of plant numbers compared next comes
                // from this extraction.
                oTemp.ExtractCommonData(ref data);

                // Defaults are applied only when the plant number changes. A number without a case
                // leaves the object as extracted, because the switch has no default branch.
                if (oTemp.conf.anlagen_nummer_intern != oTemp.conf.anlagen_nummer_vorherige)
                {
                    switch (oTemp.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            oTemp.anlagen_vorgabe_10();
                            break;
                        case 11:
                            oTemp.anlagen_vorgabe_11();
                            break;
                        case 12:
                            oTemp.anlagen_vorgabe_12();
                            break;
                        case 13:
                            oTemp.anlagen_vorgabe_13();
                            break;
                        case 15:
                            oTemp.anlagen_vorgabe_15();
                            break;
                        case 16:
                            oTemp.anlagen_vorgabe_16();
                            break;
                        case 19:
                            oTemp.anlagen_vorgabe_19();
                            break;
                        case 20:
                            oTemp.anlagen_vorgabe_20();
                            break;
                        case 21:
                            oTemp.anlagen_vorgabe_21();
                            break;
                        case 22:
                            oTemp.anlagen_vorgabe_22();
                            break;
                        case 23:
                            oTemp.anlagen_vorgabe_23();
                            break;
                        case 30:
                            oTemp.anlagen_vorgabe_30();
                            break;
                        case 31:
                            oTemp.anlagen_vorgabe_31();
                            break;
                        case 32:
                            oTemp.anlagen_vorgabe_32();
                            break;
                        case 33:
                            oTemp.anlagen_vorgabe_33();
                            break;
                        case 35:
                            oTemp.anlagen_vorgabe_35();
                            break;
                        case 40:
                            oTemp.anlagen_vorgabe_40();
                            break;
                        case 41:
                            oTemp.anlagen_vorgabe_41();
                            break;
                        case 45:
                            oTemp.anlagen_vorgabe_45();
                            break;
                        case 100:
                            oTemp.anlagen_vorgabe_100();
                            break;
                        case 101:
                            oTemp.anlagen_vorgabe_101();
                            break;
                        case 110:
                            oTemp.anlagen_vorgabe_110();
                            break;
                        case 111:
                            oTemp.anlagen_vorgabe_111();
                            break;
                        case 112:
                            oTemp.anlagen_vorgabe_112();
                            break;
                        case 116:
                            oTemp.anlagen_vorgabe_116();
                            break;
                        case 119:
                            oTemp.anlagen_vorgabe_119();
                            break;
                    }
                }
                // Runs after the plant defaults, so the operating mode is derived from the new
                // plant settings, and before setup_co_daten and setup_pa_daten.
                oTemp.SetzeAnlagenFunktionsweise();

                oTemp.setup_co_daten();
                oTemp.setup_pa_daten();

                // Writes the common block back; the copy loop that follows starts where this write
                // stopped.
                oTemp.UpdateCommonData(ref data);

                #region mit globalem u.level;

                // Copies the 166 items just written into the block 166 items further on. The steps
                // balance only if ExtractString and AddString each advance by one item: read item
                // p, jump 165 to p+166, write the copy there, then step back 166 to p+1. For p = 0
                // the value of item 0 ends up in item 166.
                for (int i = 0; i < 166; i++)
                {
                    string value = data.ExtractString();
                    data.MoveIterator(165);
                    data.AddString(value, 0, 2);	// Index 2 ist CStorage. Enable DataEntry nur, wenn Wert geändert
                    data.MoveIterator((-1) * 166);

                }

                // Configuration block, followed by the same kind of copy over 90 items, so item p
                // goes to p+90.
                oTemp.UpdateConfData(ref data);
                for (int i = 0; i < 90; i++)
                {
                    string value = data.ExtractString();
                    // ExtractString has left the iterator at p+1, so 89 more steps reach p+90.
                    data.MoveIterator(89);
                    data.AddString(value, 0, 2);	// Index 2 ist CStorage. Enable DataEntry nur, wenn Wert geändert
                    data.MoveIterator((-1) * 90);
                }

                // Parameter blocks 1, 2, 4 and 5 follow in this order, each one continuing where
                // the previous update stopped.
                oTemp.UpdatePA1Data(ref data);
                oTemp.UpdatePA2Data(ref data);
                oTemp.UpdatePA4Data(ref data);
                oTemp.UpdatePA5Data(ref data);

                oTemp.UpdateFuehlerData(ref data);

				// The user level stored in the item list replaces the database level read at the
				// start, just before the tree items are refreshed with it.
				oTemp.m_iUserLevel = data.ExtractInt();
				
                oTemp.UpdateTreeItems(ref data);

                #endregion

            }
            catch (Exception ex)
            {
            }

            // Returned on every path, even after a caught exception; the bool converts implicitly
            // to CSimpleActionResult.
            return true;
        }

        #endregion Set_ActionItems


        #endregion // SetPart

        #region PreReadPart
        /// <summary>
        /// Same sequence as Set_Anlage_200 but without exception handling and without
        /// SetzeAnlagenFunktionsweise or the mirror copies.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strTemp = String.Format("{0}", CGlobals.g_iUserLevel);


            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            oTemp.ExtractCommonData(ref data);
            if (oTemp.conf.anlagen_nummer_intern != oTemp.conf.anlagen_nummer_vorherige)
            {
                switch (oTemp.conf.anlagen_nummer_intern)
                {
                    case 10:
                        oTemp.anlagen_vorgabe_10();
                        break;
                    case 11:
                        oTemp.anlagen_vorgabe_11();
                        break;
                    case 12:
                        oTemp.anlagen_vorgabe_12();
                        break;
                    case 13:
                        oTemp.anlagen_vorgabe_13();
                        break;
                    case 15:
                        oTemp.anlagen_vorgabe_15();
                        break;
                    case 16:
                        oTemp.anlagen_vorgabe_16();
                        break;
                    case 19:
                        oTemp.anlagen_vorgabe_19();
                        break;
                    case 20:
                        oTemp.anlagen_vorgabe_20();
                        break;
                    case 21:
                        oTemp.anlagen_vorgabe_21();
                        break;
                    case 22:
                        oTemp.anlagen_vorgabe_22();
                        break;
                    case 23:
                        oTemp.anlagen_vorgabe_23();
                        break;
                    case 30:
                        oTemp.anlagen_vorgabe_30();
                        break;
                    case 31:
                        oTemp.anlagen_vorgabe_31();
                        break;
                    case 32:
                        oTemp.anlagen_vorgabe_32();
                        break;
                    case 33:
                        oTemp.anlagen_vorgabe_33();
                        break;
                    case 35:
                        oTemp.anlagen_vorgabe_35();
                        break;
                    case 40:
                        oTemp.anlagen_vorgabe_40();
                        break;
                    case 41:
                        oTemp.anlagen_vorgabe_41();
                        break;
                    case 45:
                        oTemp.anlagen_vorgabe_45();
                        break;
                    case 100:
                        oTemp.anlagen_vorgabe_100();
                        break;
                    case 101:
                        oTemp.anlagen_vorgabe_101();
                        break;
                    case 110:
                        oTemp.anlagen_vorgabe_110();
                        break;
                    case 111:
                        oTemp.anlagen_vorgabe_111();
                        break;
                    case 112:
                        oTemp.anlagen_vorgabe_112();
                        break;
                    case 116:
                        oTemp.anlagen_vorgabe_116();
                        break;
                    case 119:
                        oTemp.anlagen_vorgabe_119();
                        break;
                }
            }


            oTemp.setup_co_daten();
            oTemp.setup_pa_daten();

            oTemp.UpdateCommonData(ref data);
            oTemp.UpdateConfData(ref data);
            oTemp.UpdatePA1Data(ref data);
            oTemp.UpdatePA2Data(ref data);
            oTemp.UpdatePA4Data(ref data);
            oTemp.UpdatePA5Data(ref data);

            oTemp.UpdateFuehlerData(ref data);

            // The stored user level is read only to move the iterator past it; the next line
            // replaces it with the database user level before the tree items are updated.
            oTemp.m_iUserLevel = data.ExtractInt();
            oTemp.m_iUserLevel = oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            oTemp.UpdateTreeItems(ref data);

            return true;
        }

        #endregion // PreReadPart

        #region Languages
        /// <summary>
        /// Reloads the module language file when the database language changes. The sender must be
        /// an IBaseDatabase that supplies ModuleDirectory, otherwise the cast or ToString throws.
        /// UpdateAfterUpload_200 subscribes it once, on the first call that finds no language code
        /// set.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase senderDatabase = (IBaseDatabase)sender;
            object o = senderDatabase.getAdditionalValue("ModuleDirectory");
            CMain.setLanguageFile(o.ToString(), senderDatabase.language);
        }
        #endregion

        /// <summary>
        /// Post-upload handler, dispatched on the current action. NEW stores a cold-start image.
        /// Start hooks the file and parameter events and, offline, loads cold-start values. Read or
        /// All with a pending whole-device command merges the device image file and may convert its
        /// version. ReadMemoryModule adjusts a few values, LoadFile runs in two passes, and any
        /// other action recomputes the locks offline. Afterwards parameter 9999 is rebuilt, the
        /// language is set up once, and a document that was clean before is made clean again.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                 IList<IDelayedOperation> a_delayedOperation)
        {
            bool bOldKernelState;
            bool bForceExtractLoadedFile = false;

            // Hier wird der Status abgefragt bevor die Daten evtl. geladen werden. Wenn die DInge nicht modifiziert wurden, so
            // darf der Status auch nicht geändert werden (wen es schon vorher nicht modified war)
            bOldKernelState = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // LoadFile.m_sPathLoadedFileBinaryDirectory must exist before the load handlers use
            // it; CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action act;

            // Built lazily on the first call, because every image import and export below needs
            // the table.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            try
            {
                #region Determining the current action
                IOperatingMode oInfo = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int userLevel = oInfo.getUserLevel();
                act = oInfo.getAction();

                IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");


                bool bKernelIstOnline = appRemote.isOnlineMode;

                // NEW: conversions recorded for an earlier device no longer apply, and a
                // cold-start image is handed to KaltstartabbildAustausch as the base for the new
                // document.
                if (act == TTV4Action.TV4_ACTION_NEW)
                {
                    #region Vor dem Laden alle Daten auf 0 setzen


                    m_dKonvertierungen = null;

                    # region Bereinigen der Datenstrukturen (Setze das Reglerabbild auf Kaltstart)

                    RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbildKaltstart = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_240.RENVOTIXReglerKaltstart(ref reglerAbbildKaltstart);

                    # endregion

                    #endregion

                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(reglerAbbildKaltstart.aDatentraegerabbild);
                }

                #endregion

                // ------------------------------
                // NORMAL
                // ------------------------------
                if (act == TTV4Action.Start)
                {
                    #region Laden einer Datei

                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new
                        EventHandler<IXRIRIO.TV4Interfaces.CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new
                        EventHandler<IXRIRIO.TV4Interfaces.CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new
                        EventHandler<IXRIRIO.TV4Interfaces.CParameterCommunicationEventArgs>(CMain.OnWriteParams);


                    #region Prüfen, ob Bus bereits verbunden ist -> dann B04 abfragen

                    bool fileNeedsConvert = false;

                    // Reading a_data[0] throws when the list is empty. The catch then returns true
                    // at once: after the three event subscriptions above, but before the
                    // cold-start import, the rebuild of parameter 9999 and the restore of the
                    // modified state.
                    try
                    {
                        if (a_data[0].communicationItem != null)
                        {
                            fileNeedsConvert = false;
                        }

                    }
                    catch (Exception ex)
                    {
                        fileNeedsConvert = true;
                        return true;
                    }

                    #endregion

                    // Offline Start: the tree receives the cold-start values, so a new offline
                    // document starts from the controller's cold-start state.
                    if (bKernelIstOnline == false)
                    {
                        bForceExtractLoadedFile = true;
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbildKaltstart = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_240.RENVOTIXReglerKaltstart(ref reglerAbbildKaltstart);
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbildKaltstart, m_dbSPPTabelle);
                    }

                    #endregion
                    // ------------------------------
                    // ------------------------------
                }
                else if ((act == TTV4Action.Read || act == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // Cleared first, so a later Read or All without a fresh whole-device command
                    // skips this branch.
                    CMain.m_readWholeDeviceCommand = false;

                    #region Auslesen vom Gerät

                    RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

                    SpeicherabbildRegler aSpeicherabbild;
                    // The image left by the communication side; DatenabbildVonDateiAuslesen
                    // decides whether it counts.
                    aSpeicherabbild = DatenabbildVonDateiAuslesen();

                    // Parameter 2 is used twice in this branch: its current value decides the
                    // forcing below, and its default value is the module version compared with the
                    // device version later.
                    int nEeAdrAnlagenversion = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // Versions below 132, and 255 (which looks like unwritten memory), are forced
                    // to 131 in the low byte of the version field at 1578 before conversion, so
                    // conversion starts from a known baseline. A failed read skips this.
                    if (aSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK && ((nEeAdrAnlagenversion < 132) || (nEeAdrAnlagenversion == 255)))
                    {
                        aSpeicherabbild.anSpeicherabbild[1578] = 131;
                    }

                    // When the read failed this is null; the else branch further down replaces the
                    // whole image before anything indexes it.
                    reglerAbbild.aDatentraegerabbild = aSpeicherabbild.anSpeicherabbild;

                    if (aSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        // Receives the conversion result so that it can be compared with
                        // reglerAbbild.
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbildKonvertierungen = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

                        if (aSpeicherabbild.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                            // übernehmen (müssen nachher in die ParameterTreelist geschrieben werden)
                            // -> ist bereits passiert, aber es muss 1 Mess-Takt lang gewartet werden, damit die ADAP die Daten aktualisieren kann.
                        }
                        else
                        {
                            #region  Kaltstart Reglerabbild zur Initialisierung erstellen

                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbildKaltstart = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_240.RENVOTIXReglerKaltstart(ref reglerAbbildKaltstart);

                            #endregion

                            #region Übernahme des KTSPP-Abbildes in den Datenträger (nicht EEPROM-Bereich)

                            // In offsets 512 to 749 every byte is replaced by its cold-start
                            // value, except at the offsets listed here, which keep what the device
                            // image holds. AbbilderVergleichen skips the same range when it looks
                            // for conversions.
                            List<int> lIgnore = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

                            // i from 0 to 237 covers offsets 512 to 749, which is 238 bytes.
                            for (int i = 0; i < 238; i++)
                            {
                                int nOffset = 512;
                                if (!lIgnore.Contains(i + nOffset))
                                {
                                    reglerAbbild.aDatentraegerabbild[i + nOffset] = reglerAbbildKaltstart.aDatentraegerabbild[i + nOffset];
                                }
                            }

                            if (aSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                            {
                            }

                            // Small memory module images also take offsets 2048 to 2199 (152
                            // bytes) from the cold-start image.
                            if (aSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                Buffer.BlockCopy(reglerAbbildKaltstart.aDatentraegerabbild, 2048, reglerAbbild.aDatentraegerabbild, 2048, 152);
                            }

                            // For every image that is not a direct connection, offsets 2200 to
                            // 4095 (4096 - 2200 = 1896 bytes) come from the cold-start image, so
                            // only the lower part is taken from the file.
                            Buffer.BlockCopy(reglerAbbildKaltstart.aDatentraegerabbild, 2200, reglerAbbild.aDatentraegerabbild, 2200, 4096 - 2200);

                            #endregion

                            // The merged image is imported before conversion, so the tree shows
                            // the unconverted device values if no conversion follows.
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        }
                        // Both variables point to the same array, and conversion runs on it in
                        // place. The comparison below is therefore only meaningful if
                        // RENVOTIXVersionskonvertierung replaces the array rather than editing it.
                        reglerAbbildKonvertierungen.aDatentraegerabbild = reglerAbbild.aDatentraegerabbild;
                        RENVOTIX_240.RENVOTIXVersionskonvertierung(ref reglerAbbildKonvertierungen);

                        //Prüfen, ob die gelesenen Daten konvertiert wurden -> dann Verriegelungen neu berechnen
                        if (AbbilderVergleichen(reglerAbbild.aDatentraegerabbild, reglerAbbildKonvertierungen.aDatentraegerabbild))
                        {
                            //keine Konvertierungen notwendig
                        }
                        else
                        {
                            ITreeItem eeAdrAnlagenversion = a_data[0].database.currentParameterTable.parameters[2];
                            string strAnlagenVersion = eeAdrAnlagenversion.defaultValue;


                            // Module version text with two decimals and a dot, whatever the UI
                            // culture: a default of "123" becomes 1.23 and prints as "1.23".
                            // Int32.Parse throws if the default is not an integer.
                            strAnlagenVersion = String.Format(new CultureInfo("en-US"), "{0:F2}", Int32.Parse(strAnlagenVersion) / (double)100);





                            // Meldung an Benutzer --> Benutzer wählt Konvertierung oder nicht
                            string strTitle = "";
                            string strMsg = "";
                            string strBtnl = "";
                            string strBtnr = "";
                            CWPFLanguageResourceManager oLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            strTitle = oLang.getString("strVersionConversionCompatible");
                            strMsg = oLang.getString("strVersionConversionCompatibleDesc");
                            strBtnl = oLang.getString("strVersionConvertButton");
                            strBtnr = oLang.getString("strCancelButton");

                            // Device version from the two bytes at offsets 1578 and 1579, read as
                            // UInt16 in machine byte order and formatted like the module version.
                            string strDeviceVersion = String.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578) / (double)100);

                            bool bConvert = false;

                            // When CMain.SameDecade returns false, bConvert stays true only if the
                            // dialog returns MessageBoxResultEx.Cancel; any other result sets it
                            // to false.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578), Int32.Parse(eeAdrAnlagenversion.defaultValue)))
                            {
                                bConvert = true;
                                if (CMessageBox.Show(strTitle, strMsg.Replace("$DEVICEVERSION$", strDeviceVersion).Replace("$MODULVERSION$", strAnlagenVersion),
                                    a_applicationInfo.applicationTitle, new string[] { strBtnl, strBtnr }, MessageBoxIcon.Question) != MessageBoxResultEx.Cancel)
                                {
                                    bConvert = false;
                                }
                            }
                            else
                            {
                                // Within the same decade no dialog is shown: conversion runs
                                // whenever the device and module versions differ, and is skipped
                                // when they are equal.
                                bConvert = (BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578) == Int32.Parse(eeAdrAnlagenversion.defaultValue)) ? false : true;
                            }

                            if (bConvert == true)
                            {
                                // Takes the converted bytes, computes the locks on them and
                                // imports the result. Clearing m_bVerriegelungenBerechnen makes
                                // the block below use up the flag instead of recomputing.
                                reglerAbbild.aDatentraegerabbild = reglerAbbildKonvertierungen.aDatentraegerabbild;
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref reglerAbbild);

                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                    }
                    else
                    {
                        // No usable image: a fresh image replaces the null one, so the lock
                        // calculation below builds it purely from the tree items.
                        reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

                        CWPFLanguageResourceManager oLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        string strTextboxtoUser = "";
                        string strTitle = "";

                        strTitle = oLang.getString("strVersionConvertButton");

                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTextboxtoUser);
                        CMessageBox.Show(strTextboxtoUser, strTitle, MessageBoxButtons.OK);

                        // Stops the online pre-read from applying a conversion for this device.
                        m_bConversionOnline = false;

                    }

                    // Either recompute the locks from the current tree or, when a step above has
                    // already done so, reset the flag for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        // Die Erzeugung des Abbildes ist überflüssig. Die Verriegelungen und Funktionen werden zwar überschrieben,  verändern aber
                        // deren Ergebnisse nicht. Die Zeit, die mit übrigen Blockberechnungen aufgelaufen wäre, passiert aber keine mehr. So sind 
                        // die Peaks deutlich gedämpft.
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref reglerAbbild);

                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Items whose flags have bit 0 set go back to their default after every device
                    // read, so their values never come from the device.
                    SanityCheckGeraetAusgelesen(a_data);
                    #endregion
                }
                else if (act == TTV4Action.ReadMemoryModule)
                {
                    // Memory module read: for the six listed communication items a value of "0"
                    // becomes "2", and other values stay. Each item has its own try, so a failure
                    // on one item does not stop the loop.
                    foreach (ITreeItem oTemp in a_data)
                    {
                        try
                        {
                            if (oTemp is IBaseParameter)
                            {
                                switch (oTemp.communicationItem)
                                {
                                    case "178":
                                    case "181":
                                    case "184":
                                    case "361":
                                    case "364":
                                    case "367":
                                        if (oTemp.Value == "0")
                                            oTemp.Value = "2";
                                        break;
                                    default:
                                        break;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (act == TTV4Action.LoadFile)
                {
                    // First LoadFile pass, before the file is applied: the indicator item is set
                    // to the marker value 10, so the second pass can tell whether the loaded file
                    // overwrote it.
                    if (m_bEventVorLadenAbgeschlossen == false)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem oTemp in a_data)
                        {
                            if (oTemp.name == "NEUEVERSION432INDIKATOR")
                            {
                                oTemp.Value = "10";
                                break;
                            }
                        }

                        // The next LoadFile call takes the processing branch, and clearing the
                        // lock flag stops a call between the passes from recomputing.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        #region Laden einer Datei

                        // Wichtig: Die .tro werden beim Öffnen und beim SaveAs immer auf den aktuellsten Stand gebracht!

                        m_bEventVorLadenAbgeschlossen = false;
                        // Second pass: the flag goes back to true, so the final block recomputes
                        // the locks unless one of the paths below has already done so.
                        m_bVerriegelungenBerechnen = true;

                        ProcessedLoadedFile oFile = LoadFile.LoadProcessedFile();
                        List<string> geladenIDs = LoadFile.GetIdListOfLoadedFile(oFile);

                        // A file whose only id is 9999 carries just the compressed complete image:
                        // it is unpacked, the locks are computed, and all items are imported from
                        // it. If parameter 9999 is missing, nothing is imported here and the final
                        // block recomputes from the tree.
                        if (geladenIDs[0] == "9999" && geladenIDs.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string strAbbildComprimiert = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] abAbbild = AppDatenaustausch.GetAbbildFromCompressedString(strAbbildComprimiert);

                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                                // The unpacked image must fit into the image array; BlockCopy
                                // throws ArgumentException when it is longer.
                                Buffer.BlockCopy(abAbbild, 0, reglerAbbild.aDatentraegerabbild, 0, abAbbild.Length);
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {
                            // The indicator goes back to its default in any case; only a value
                            // still equal to the marker from the first pass marks the file as
                            // older format.
                            foreach (ITreeItem oTemp in a_data)
                            {
                                if (oTemp.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (oTemp.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;

                                    }
                                    oTemp.Value = oTemp.defaultValue;
                                    break;
                                }
                            }

                            // Older format: the image is rebuilt from the old parameter list and
                            // the old table, not from the current ids.
                            if (m_bGeladeneDateiFormat422)
                            {
                                List<string> geaendert = LoadFile.GetListOfEditedItems(oFile);

                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild oOldReglerabbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                                Dictionary<string, DB_ENTRY> AltesSPPDict = null;
                                List<CommonFunctions.ParameterEntry> OldParameterList = null;

                                // A file of version 200 or higher uses the old table and parameter
                                // list stored next to the module; lower versions derive both from
                                // the loaded file. Int32.Parse throws on a non-numeric version
                                // text.
                                if (Int32.Parse(oFile.version) >= 200)
                                {
                                    AltesSPPDict = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    OldParameterList = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    AltesSPPDict = CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), oFile.database, oFile.version);
                                    OldParameterList = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, oFile);
                                }

                                List<string> ltIdAlle = new List<string>();
                                Dictionary<string, List<int>> dtIdIndizes = new Dictionary<string, List<int>>();

                                #region Konsistenzprüfung Illegale Flags und Variablenzustände

                                // Groups the old parameters whose communication item contains an
                                // ampersand. The key is that item with the ampersands removed, and
                                // the value lists the positions of all members: "&12" and "12&"
                                // both go to key "12".
                                for (int nCount = 0; nCount < OldParameterList.Count; nCount++)
                                {

                                    if (OldParameterList[nCount].communicationItem.Contains('&'))
                                    {
                                        string strId = OldParameterList[nCount].communicationItem.Replace("&", "");
                                        if (!ltIdAlle.Contains(strId))
                                        {
                                            List<int> ltIndizes = new List<int>();
                                            ltIndizes.Add(nCount);

                                            ltIdAlle.Add(strId);
                                            dtIdIndizes.Add(strId, ltIndizes);
                                        }
                                        else
                                        {
                                            dtIdIndizes[strId].Add(nCount);
                                        }
                                    }
                                }

                                // For groups in neither consistency list: if no member was edited
                                // in the file and all members now hold the same value, that value
                                // is copied into the parameter whose id is the group key. The key
                                // and the member ids must parse as integers and exist in the
                                // current parameter table.
                                foreach (KeyValuePair<string, List<int>> obj in dtIdIndizes)
                                {
                                    if (!RENVOTIXAnbindung_240.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(obj.Key)
                                        && !RENVOTIXAnbindung_240.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(obj.Key))
                                    {
                                        //Wenn wert geändert, dann bleibt ass.
                                        bool bAllAsEdited = false;

                                        for (int nCount = 0; nCount < obj.Value.Count; nCount++)
                                        {

                                            // One edited member is enough to leave the whole group
                                            // as loaded.
                                            if (geaendert.Contains(OldParameterList[obj.Value[nCount]].Id))
                                            {
                                                bAllAsEdited = true;
                                                break;
                                            }

                                        }

                                        if (!bAllAsEdited)
                                        {
                                            //ganz normale Behandlung

                                            //Prüfung, ob alle Id Property gleich sind
                                            bool bAllSame = true;

                                            // Compares neighbours only, so a group with one member
                                            // counts as all the same.
                                            for (int nCount = 0; nCount < obj.Value.Count - 1; nCount++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[Int32.Parse(OldParameterList[obj.Value[nCount]].Id)].Value
                                                != a_data[0].database.currentParameterTable.parameters[Int32.Parse(OldParameterList[obj.Value[nCount + 1]].Id)].Value)
                                                {
                                                    bAllSame = false;
                                                    break;
                                                }
                                            }

                                            if (bAllSame)
                                            {

                                                if (a_data[0].database.currentParameterTable.parameters[Int32.Parse(obj.Key)].Value
                                                != a_data[0].database.currentParameterTable.parameters[Int32.Parse(OldParameterList[obj.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[Int32.Parse(obj.Key)].Value
                                                    = a_data[0].database.currentParameterTable.parameters[Int32.Parse(OldParameterList[obj.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                }


                                #endregion


                                // Builds the image from the old list, keeping edited items. For
                                // versions below 200 the firmware version is copied in first and
                                // the image converted, so the conversion starts from the file's
                                // own version.
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, OldParameterList, geaendert, oOldReglerabbild, AltesSPPDict);
                                if (Int32.Parse(oFile.version) < 200)
                                {
                                    //38xx Version
                                    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref oOldReglerabbild, oFile);
                                    RENVOTIX_240.RENVOTIXVersionskonvertierung(ref oOldReglerabbild);
                                }

                                // The resulting image becomes the tree content, and the final
                                // block then skips its recalculation.
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref oOldReglerabbild);
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, oOldReglerabbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;

                            }
                        }

                        // Files in the current format, and the 9999 case without parameter 9999,
                        // get their locks computed from the tree here.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref reglerAbbild);

                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        }


                        SanityCheckGeraetAusgelesen(a_data);

                        #endregion
                    }
                }
                else
                {
                    // Any other action: offline the locks are recomputed; online the tree is left
                    // as read and the skip flag is not used up.
                    if (bKernelIstOnline == false)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Die Erzeugung des Abbildes ist überflüssig. Die Verriegelungen und Funktionen werden zwar überschrieben,  verändern aber
                            // deren Ergebnisse nicht. Die Zeit, die mit übrigen Blockberechnungen aufgelaufen wäre, passiert aber keine mehr. So sind 
                            // die Peaks deutlich gedämpft.

                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref reglerAbbild);


                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);


                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }




                    }
                }

                // Runs after every branch except the early return in Start, so parameter 9999
                // holds the image of the current tree.
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                #region Spracheinstellung

                // An empty language code marks the first call: the global application info is
                // stored, the language file loaded, and languageChangedEventHandler subscribed
                // once.
                if (IXRIRIO.Trovis55xx.Globals.g_strLangCode == String.Empty)
                {
                    IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                    }
                    catch (Exception ex)
                    {
                        // A failed subscription is shown with its stack trace but does not stop
                        // the handler.
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }

                #endregion

                CGlobals.g_bUpdatingAfterUploading = true;


                // Abfangen einer eventuellen Exception
            }
            catch (Exception ex)
            {
                // Any exception inside the block reaches the host, and the restore of the modified
                // state below does not run in that case.
                throw ex;
            }

            // Only a document that was clean before this handler is set back to clean; a document
            // that was already modified keeps its state.
            if (bOldKernelState == false && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }

        /// <summary>
        /// Builds the image from the tree, computes the locks and imports them back, so the tree
        /// and the stored image agree. It then packs the image with a header into the value of
        /// parameter 9999. The header type is the fixed number 5576, the firmware version and
        /// serial low part come from parameters 2 and 3, and the hardware version and serial high
        /// part are zero.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            //ADAP-ID & Version in den Abbild schreiben
            AppDatenaustausch.CompleteAbbildHeader oAbbildHeader = new AppDatenaustausch.CompleteAbbildHeader();

            oAbbildHeader.type = 5576;
            // Casting the int to ushort keeps only the low 16 bits: 65537 becomes 1.
            oAbbildHeader.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            oAbbildHeader.hwVersion = (byte)0;
            oAbbildHeader.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            oAbbildHeader.serialHi = (byte)0;

            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(reglerAbbild.aDatentraegerabbild, oAbbildHeader);

        }

        /// <summary>
        /// Resets every parameter whose flags have bit 0 set to its default value; items that are
        /// not IBaseParameter are skipped.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem oTemp in a_data)
            {
                if (oTemp is IBaseParameter)
                {
                    if (((int)oTemp.parameterFlags & 1) == 1)
                    {
                        oTemp.Value = oTemp.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Download check. After the user confirms, the function-block bytes are packed into hex
        /// strings, and several parameter groups are copied from source slots into the slots
        /// written to the device. Any answer other than OK returns false, which stops the download.
        /// Every step moves the shared iterator by fixed offsets, so the item list must match this
        /// layout.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            string strText = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strText);

            bool bWeiter = StandardTrovisCommonTools3.CMessageBox.@get(a_applicationInfo).Show(strText, "", a_applicationInfo.applicationTitle,
                ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.OK;

            if (!bWeiter)
                return false;

            int iIndex;
            // Scratch values for the copies; only the first eight entries are used.
            float[] afWerte = new float[128];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            oTemp.ExtractCommonData(ref data);

            // setup_co_daten fills conf.info, which is packed next.
            oTemp.setup_co_daten();

            // Funktionsblock-Arrays als Hex-String zurückschreiben
            byte[][] localDummy = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // The order CO1, CO2, CO4 to CO8, CO3 defines the layout of the 24-byte string.
            // PostEditFBArray_210 unpacks in the same order, so the two lists must change
            // together.
            int[] c02 = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (iIndex = 0; iIndex < 8; iIndex++)
            {
                // Copies three info bytes per block into the scratch rows.
                Array.Copy(oTemp.conf.info[c02[iIndex]], localDummy[iIndex], 3);
            }

            strText = string.Empty;
            for (iIndex = 0; iIndex < 24; iIndex++)
            {
                // Byte iIndex comes from row iIndex / 3, column iIndex % 3, so index 7 is row 2,
                // column 1. Each byte gives two upper-case hex digits, 48 characters in all.
                strText += String.Format("{0:X2}", localDummy[iIndex / 3][iIndex % 3]);
            }
            // Steps back over the last three items read by ExtractCommonData, so the two strings
            // overwrite those positions.
            data.MoveIterator(-3);
            data.AddString(strText, 2, 0);

            strText = string.Empty;
            Array.Copy(oTemp.conf.info[CGlobals.CO9], localDummy[0], 3);
            for (iIndex = 0; iIndex < 3; iIndex++)
            {
                strText += String.Format("{0:X2}", localDummy[0][iIndex]);
            }
            // CO9 on its own as six hex digits: bytes 1, 160 and 0 give "01A000".
            data.AddString(strText, 2, 0);

            data.MoveIterator(1);
            data.AddString(1, 2, 0);

            // The nine mixer values are read from 18 items ahead when WWmitMischer is true and
            // from 9 ahead otherwise, then written into the nine items right here. Stepping back
            // nOffset + 9 after the nine reads returns exactly to the first target slot.
            bool bWWmitMischer = oTemp.WWmitMischer();
            int nOffset = 0;
            if (bWWmitMischer)
            {
                data.MoveIterator(18);
                nOffset = 18;
            }
            else
            {
                data.MoveIterator(9);
                nOffset = 9;
            }

            for (iIndex = 0; iIndex < 9; iIndex++)
            {
                afWerte[iIndex] = (float)data.ExtractFloat();
            }
            data.MoveIterator(-nOffset - 9);
            for (iIndex = 0; iIndex < 9; iIndex++)
            {
                data.AddString(afWerte[iIndex], 2, 0);
            }

            // The iterator now sits after the nine targets. Moving 18 sets the base for the
            // four-value slots: sources at base+0, +4, +8, +12 and +16, targets at +20 and +24.
            data.MoveIterator(18);

            // Info bits of CO5 and CO6 that choose which source slot feeds each target slot.
            bool bM2NotUsed_PA1 = oTemp.GetInfo(CGlobals.CO5, 10);
            bool bM2NotUsed_PA4 = oTemp.GetInfo(CGlobals.CO5, 11);
            bool bWWNotUsed = oTemp.GetInfo(CGlobals.CO5, 13);
            bool bM2NotUsed_PA2 = oTemp.GetInfo(CGlobals.CO6, 11);
            bool bM2NotUsed_PA5 = oTemp.GetInfo(CGlobals.CO6, 12);

            // First group into afWerte[0..3]: slot +0 when the PA1 bit is set, otherwise slot +16
            // when the PA5 bit is set. Each branch steps back, so the iterator returns to the
            // base.
            if (bM2NotUsed_PA1)
            {
                for (iIndex = 0; iIndex < 4; iIndex++)
                    afWerte[iIndex] = (float)data.ExtractFloat();
                data.MoveIterator(-4);
            }
            else if (bM2NotUsed_PA5)
            {
                data.MoveIterator(16);
                for (iIndex = 0; iIndex < 4; iIndex++)
                    afWerte[iIndex] = (float)data.ExtractFloat();
                data.MoveIterator(-20);
            }

            // Second group into afWerte[4..7]: slot +4 when the PA4 bit is set, otherwise slot +12
            // when the PA2 bit is set. With the PA4 bit and the WW bit both set, the first group
            // is taken from slot +8 instead.
            if (bM2NotUsed_PA4)
            {
                data.MoveIterator(4);
                for (iIndex = 0; iIndex < 4; iIndex++)
                    afWerte[iIndex + 4] = (float)data.ExtractFloat();
                data.MoveIterator(-8);
                if (bWWNotUsed)
                {
                    data.MoveIterator(8);
                    for (iIndex = 0; iIndex < 4; iIndex++)
                        afWerte[iIndex] = (float)data.ExtractFloat();
                    data.MoveIterator(-12);
                }
            }
            else if (bM2NotUsed_PA2)
            {
                data.MoveIterator(12);
                for (iIndex = 0; iIndex < 4; iIndex++)
                    afWerte[iIndex + 4] = (float)data.ExtractFloat();
                data.MoveIterator(-16);
            }

            // Non-short-circuit OR: the first group goes to slot +20 when any of these three bits
            // is set.
            if (bM2NotUsed_PA1 | bM2NotUsed_PA5 | bWWNotUsed)
            {
                data.MoveIterator(20);
                for (iIndex = 0; iIndex < 4; iIndex++)
                {
                    data.AddString(afWerte[iIndex], 2, 0);
                }
                data.MoveIterator(-24);
            }

            // The second group goes to slot +24 when either of these bits is set.
            if (bM2NotUsed_PA4 | bM2NotUsed_PA2)
            {
                data.MoveIterator(24);
                for (iIndex = 0; iIndex < 4; iIndex++)
                {
                    data.AddString(afWerte[iIndex + 4], 2, 0);
                }
                data.MoveIterator(-28);
            }

            // The three strings at base+28 are upper-cased and every P becomes a comma, so "1p5"
            // is written back as "1,5".
            data.MoveIterator(28);
            for (iIndex = 0; iIndex < 3; iIndex++)
            {
                strText = data.ExtractString();
                strText = strText.ToUpper();
                strText = strText.Replace('P', ',');
                data.MoveIterator(-1);
                data.AddString(strText, 2, 0);
            }

            // Reads two integers and writes the low byte of the first back over it: 0x1234 becomes
            // 0x34 (52), and 300 becomes 44. The second read only moves the iterator, so that the
            // step back of two lands on the first.
            int nInd = data.ExtractInt();
            data.ExtractInt();
            int nLowByte = (byte)nInd;
            data.MoveIterator(-2);
            data.AddString(nLowByte, 2, 0);

            return true;
        }

        /// <summary>
        /// Takes the version, minimum and maximum from the first, third and fourth values read. The
        /// version is written into item 1. When it lies outside [minimum, maximum], item 0 also
        /// receives the parsed default value of item 0: version 250 with range 200 to 240 puts the
        /// default into item 0. A default that does not parse gives 0, because TryParse sets its
        /// out value to zero on failure.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            int nVersion = data.ExtractInt();
            data.ExtractInt();
            int nMinVersion = data.ExtractInt();
            int nMaxVersion = data.ExtractInt();
            data.ExtractInt();

            data.InitIterator();
            data.MoveIterator(1);
            data.AddString(nVersion, 2, 0);

            // Version ausserhalb des gültigen Bereichs -> Vorgabewert verwenden
            if (nVersion < nMinVersion || nVersion > nMaxVersion)
            {
                Int32.TryParse(a_data[0].defaultValue, out nVersion);
                data.InitIterator();
                data.AddString(nVersion, 2, 0);
            }

            return true;
        }

        #region PreRead_CheckActionItems

        #endregion PreRead_CheckActionItems


        #region EditPart


        #region Set_EditActionItems


        #region Edit_ExecuteItems

        #endregion Edit_ExecuteItems

        #region Edit_EditFbArrayItems_With_View

        /// <summary>
        /// Edit handler for the CO9 function-block field when it is edited with a view. The hex
        /// string at item 334 is unpacked and only its first three bytes replace the CO9 info. Then
        /// the lock state and value of every function in each block are written from item 0 on,
        /// followed by the sensor data and, when the application is online, the configuration data.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;

            // Five rows of three bytes: a hex string longer than 30 characters would index past
            // the last row and throw IndexOutOfRangeException.
            byte[][] localDummy = Utility.CreateJaggedArray<byte[][]>(5, 3);

            char[] cDelimiters = new char[3];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.ExtractCommonData(ref data);

            data.InitIterator();
            data.MoveIterator(334);

            bool bOnline = false;
            string strBuffer = data.ExtractString();

            // The flag item is read only to move past it; the next lines take the online state
            // from the remote control instead.
            bOnline = data.ExtractInt() != 0;

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnline = appRemote.isOnlineMode;

            int nLength = localDummy.Length * localDummy[0].Length;

            // Filled with 0 first, so a short string leaves the remaining bytes at zero.
            Utility.FillArray2<byte>(localDummy, 0, 5, 3);
            // Two hex digits per byte, and an odd trailing digit is ignored: "ABC" gives one byte,
            // 0xAB.
            int nStrLength = strBuffer.Length / 2;
            for (iIndex = 0; iIndex < nStrLength; iIndex++)
            {
                String strTemp = strBuffer.Substring(iIndex * 2, 2);
                // Byte iIndex goes to row iIndex / 3, column iIndex % 3, so byte 4 lands in row 1,
                // column 1. Convert.ToByte with base 16 throws FormatException on a non-hex digit.
                localDummy[iIndex / 3][iIndex % 3] = Convert.ToByte(strTemp, 16);
            }

            // update the intern array dependend on edit				
            Array.Copy(localDummy[0], oTemp.conf.info[CGlobals.CO9], 3);

            //Setup allg. Verriegelung und malpha von den Regelschaltern
            oTemp.setup_co_daten();

            // Lock and value pairs are written from the first item on, block by block, with the
            // same per-block ranges in both FBArray handlers.
            data.InitIterator();

            // update the locks
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F20; iIndex++)
            {
                // Each function writes two things: EnableLock receives true where GetState is
                // false, and AddString writes the info value.
                data.EnableLock(oTemp.GetState(CGlobals.CO1, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO1, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F17; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO2, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO2, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F21; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO4, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO4, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F00; iIndex <= CGlobals.F23; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO5, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO5, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F12; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO6, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO6, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO7, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO7, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO9, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO9, iIndex), 2, 0);
            }

            // Skips the five items between the last block and the sensor data.
            data.MoveIterator(5);

            oTemp.UpdateFuehlerData(ref data);

            //Im Online-Betrieb dürfen die anderen Blöcke nicht aktualisiert werden,
            //da das dort bestehende Verhalten nicht nachgebildet werden kann.
            if (bOnline)
                oTemp.UpdateConfData(ref data);

            return true;
        }

        #endregion  Edit_EditFbArrayItems_With_View

        #region Edit_EditFbArrayItems_Without_View

        /// <summary>
        /// Counterpart for the full field: all 24 bytes are unpacked into eight blocks in the order
        /// CO1, CO2, CO4 to CO8, CO3, matching CheckBeforeDownload_190. Unlike the view variant,
        /// the online decision here is the flag item read from the list, not the remote control's
        /// online mode.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            int iIndex;

            // Eight rows of three bytes; more than 48 hex characters would index past the last
            // row.
            byte[][] localDummy = Utility.CreateJaggedArray<byte[][]>(8, 3);

            char[] cDelimiters = new char[3];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.ExtractCommonData(ref data);

            data.InitIterator();
            data.MoveIterator(334);

            bool bOnline = false;
            string strBuffer = data.ExtractString();

            // Used directly as the online flag for the configuration update at the end.
            bOnline = data.ExtractInt() != 0;

            int nLength = localDummy.Length * localDummy[0].Length;

            Utility.FillArray2<byte>(localDummy, 0, 8, 3);
            int nStrLength = strBuffer.Length / 2;
            for (iIndex = 0; iIndex < nStrLength; iIndex++)
            {
                String strTemp = strBuffer.Substring(iIndex * 2, 2);
                localDummy[iIndex / 3][iIndex % 3] = Convert.ToByte(strTemp, 16);
            }

            // update the intern array dependend on edit
            int[] c02 = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (iIndex = 0; iIndex < 8; iIndex++)
            {
                // Row iIndex goes into the block at c02[iIndex]; this list must keep the same
                // order as in CheckBeforeDownload_190.
                Array.Copy(localDummy[iIndex], oTemp.conf.info[c02[iIndex]], 3);
            }

            // The locks are recomputed from the new info arrays before they are written out.
            oTemp.setup_co_daten();

            data.InitIterator();

            // update the locks
            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F20; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO1, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO1, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F17; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO2, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO2, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F21; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO4, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO4, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F00; iIndex <= CGlobals.F23; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO5, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO5, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F12; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO6, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO6, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO7, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO7, iIndex), 2, 0);
            }

            for (iIndex = CGlobals.F01; iIndex <= CGlobals.F22; iIndex++)
            {
                data.EnableLock(oTemp.GetState(CGlobals.CO9, iIndex) == false);
                data.AddString(oTemp.GetInfoInt(CGlobals.CO9, iIndex), 2, 0);
            }

            data.MoveIterator(5);

            oTemp.UpdateFuehlerData(ref data);

            //Im Online-Betrieb dürfen die anderen Blöcke nicht aktualisiert werden,
            //da das dort bestehende Verhalten nicht nachgebildet werden kann.
            if (bOnline)
                oTemp.UpdateConfData(ref data);

            return true;
        }

        #endregion Edit_EditFbArrayItems_Without_View


        #region Edit_EditFBPArrayItems

        #endregion Edit_EditFBPArrayItems

        #region Edit_EditPAPArrayItems

        #endregion Edit_EditPAPArrayItems


        #region Edit_EditOptionWithConvertItems


        #region Edit_EditAnaBin

        /// <summary>
        /// Combines the user's choice with the current special flags, writes the result back into
        /// item 1 and stores it in CGlobals.g_intSonderFlags_200. Choice 0 clears bit 0x20 if it is
        /// set and otherwise keeps the value; any other choice is ORed in. Current 0x25 with choice
        /// 0 gives 0x05, and current 0x05 with choice 0x20 gives 0x25.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            int iUserChoise = data.ExtractInt();
            int iCurrentValue = data.ExtractInt();
            int iRetWert = 0;

            if (iUserChoise == 0)
            {
                if ((iCurrentValue & 32) == 0)
                {
                    // iUserChoise is 0 here, so the OR leaves the current value unchanged.
                    iRetWert = iCurrentValue | iUserChoise;
                }
                else
                {
                    iRetWert = iCurrentValue & (~32);
                }
            }
            else
            {
                iRetWert = iCurrentValue | iUserChoise;
            }

            String strKommentar = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iUserChoise, iRetWert);

            // sent requested value back
            data.MoveIterator(-1);
            // After two reads the iterator is at item 2, so the step back of one writes into item
            // 1, where the current value was read.
            data.AddString(iRetWert, 2, 0);

            CGlobals.g_intSonderFlags_200 = iRetWert;
            return true;
        }

        #endregion Edit_EditAnaBin

        #region Edit_EditBEArray

        /// <summary>
        /// Spreads single bits of the input flags over six items. paraTranslate maps an index to a
        /// bit number: [9] is 8, [16] is 14 and [10] is 9. Items 1 to 3 receive bits 8, 14 and 9,
        /// item 4 is skipped, and items 5 to 7 receive bits 8, 12 and 13. Input 0x4100 writes 1, 1,
        /// 0 and then 1, 0, 0.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            int[] paraTranslate = {
					0, 1, 2, 3, 4, 5, 15,
					6, 7, 8, 9, 10, 11,
					-1, 12, 13, 14
				};
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            int iInputIcon = data.ExtractInt();
            String strKommentar = "";
            strKommentar = String.Format("{0:X2}", iInputIcon);

            data.AddString(((iInputIcon & (1 << paraTranslate[9])) == 0) ? (0) : (1), 2, 0);
            data.AddString(((iInputIcon & (1 << paraTranslate[16])) == 0) ? (0) : (1), 2, 0);
            data.AddString(((iInputIcon & (1 << paraTranslate[10])) == 0) ? (0) : (1), 2, 0);

            data.MoveIterator(1);

            data.AddString(((iInputIcon & (1 << paraTranslate[9])) == 0) ? (0) : (1), 2, 0);
            data.AddString(((iInputIcon & (1 << 12)) == 0) ? (0) : (1), 2, 0);
            data.AddString(((iInputIcon & (1 << 13)) == 0) ? (0) : (1), 2, 0);


            return true;
        }

        #endregion Edit_EditBEArray

        #region Edit_EditSpecial

        /// <summary>
        /// Edit dialog for a setting whose layout depends on the database version. Below 200 a
        /// single dialog offers two key/text pairs. From 200 on, a non-zero choice clears bit 0 of
        /// the second special flags, while a zero choice sets that bit and opens a second dialog
        /// for one bit of the stored value, whose result is written into item 4. At the end the
        /// choice goes to item 0 and the flags to item 6, counting from 0.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string strAnz = String.Format("{0}", data.GetCount());



            CComboEditDlg dlgChoice = new CComboEditDlg();
            String strChoice = data.ExtractString();
            String strDefaultChoice = data.ExtractString();
            // The default read from the item is replaced by the database's current version number,
            // which selects the branch below.
            strDefaultChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String strTitle = data.ExtractString();

            int oldValue = data.ExtractInt();
            int first = data.ExtractInt();
            int second = data.ExtractInt();
            String strTemp = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            // The second special flags are taken from item 6 into the global before they are
            // changed.
            CGlobals.g_intSonderFlags2_200 = data.ExtractInt();
            strTemp = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            int nCount = 0;

            #region Luefter ACtive Inhibit

            // Below version 200, four items are skipped first and the pairs are read from there.
            if (Int32.Parse(strDefaultChoice) < 200)
            {
                data.MoveIterator(4);
                nCount = 4;
                bool wasSet = false;
                String wasSetText = "";
                // nCount starts at 4 and drops by 2 per pass, so exactly two key/text pairs are
                // read. A repeated key makes Add throw ArgumentException, which is ignored here.
                while (nCount != 0)
                {
                    String tmpKey = data.ExtractString();
                    String tmpText = data.ExtractString();
                    try
                    {
                        dlgChoice.m_dataMap.Add(tmpKey, tmpText);
                        if (String.Compare(tmpText, strChoice) == 0)
                        {
                            wasSet = true;
                            wasSetText = tmpKey;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                    }
                    nCount -= 2;
                }

                if (!wasSet)
                {
                    // A choice that matches no text only has to parse as an integer; a non-numeric
                    // choice throws FormatException here.
                    int nTmp = Int32.Parse(strChoice);
                }
                dlgChoice.m_strChoice = String.Format("{0}", strChoice);
                dlgChoice.m_strText = String.Format("{0}", strTitle);
                dlgChoice.ShowDialog();
                bool? tmpShowDlg;
                tmpShowDlg = dlgChoice.DialogResult;
                // Same as DialogResult == true; when the dialog does not return true, the previous
                // choice stays.
                if ((tmpShowDlg == true) ? tmpShowDlg.HasValue : false)
                {
                    // User selected an item

                    strChoice = String.Format("{0}", dlgChoice.m_strChoice);
                }
            }
            #endregion Luefter ACtive Inhibit
            else
            {
                #region Aktive Klappe bei 3034
                // From version 200 on, the pairs start right after the flags, with no skip.
                nCount = 4;
                bool wasSet = false;
                String wasSetText = "";
                while (nCount != 0)
                {
                    String tmpKey = data.ExtractString();
                    String tmpText = data.ExtractString();
                    try
                    {
                        dlgChoice.m_dataMap.Add(tmpKey, tmpText);
                        if (String.Compare(tmpText, strChoice) == 0)
                        {
                            wasSet = true;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                    }
                    nCount -= 2;
                }

                dlgChoice.m_strChoice = String.Format("{0}", strChoice);
                dlgChoice.m_strText = String.Format("{0}", strTitle);
                dlgChoice.ShowDialog();
                bool? tmpShowDlg;
                tmpShowDlg = dlgChoice.DialogResult;
                if ((tmpShowDlg == true) ? tmpShowDlg.HasValue : false)
                {
                    // User selected an item

                    strChoice = String.Format("{0}", dlgChoice.m_strChoice);
                    // A non-zero choice clears bit 0 of the flags; zero sets it and asks for the
                    // bit below.
                    if (Int32.Parse(strChoice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~(1);
                    }
                    else
                    {
                        String userChoice = "";
                        String userChoice_2 = "";

                        CGlobals.g_intSonderFlags2_200 |= 1;
                        // Preselects the current state of bit first in oldValue: oldValue 0x0005
                        // with first 2 gives "1".
                        userChoice = String.Format("{0}", ((oldValue & (1 << first)) == 0) ? (0) : (1));
                        userChoice_2 = String.Format("{0}  {1:X4}", userChoice, oldValue);
                        nCount = 4;
                        wasSet = false;
                        wasSetText = "";
                        dlgChoice = new CComboEditDlg();
                        dlgChoice.m_dataMap.Clear();
                        // Two more pairs follow the first two in the item list.
                        while (nCount != 0)
                        {
                            String tmpKey = data.ExtractString();
                            String tmpText = data.ExtractString();
                            try
                            {
                                dlgChoice.m_dataMap.Add(tmpKey, tmpText);
                                if (String.Compare(tmpText, userChoice) == 0)
                                {
                                    wasSet = true;
                                    wasSetText = tmpKey;
                                }
                            }
                            catch (ArgumentException ex)
                            {
                                MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                            }
                            nCount -= 2;
                        }
                        dlgChoice.m_strChoice = String.Format("{0}", userChoice);
                        dlgChoice.m_strText = String.Format("{0}", strTitle);
                        dlgChoice.ShowDialog();

                        tmpShowDlg = dlgChoice.DialogResult;
                        if ((tmpShowDlg == true) ? tmpShowDlg.HasValue : false)
                        {
                            userChoice = String.Format("{0}", dlgChoice.m_strChoice);
                            userChoice_2 = String.Format("user choice={0}", userChoice);


                            int nCheck = Int32.Parse(userChoice);
                            // Sets or clears that bit: choice 0 with oldValue 0x0005 and first 2
                            // gives 0x0001.
                            oldValue = (nCheck == 0) ? (oldValue & ~(1 << first)) : (oldValue | (1 << first));


                            data.InitIterator();
                            data.MoveIterator(4);
                            data.AddString(oldValue, 2, 0);
                        }
                    }
                }
                #endregion Aktive Klappe bei 3034
            }

            data.InitIterator();
            // AddString moves on by one, so the step of five below writes the flags into item 6,
            // where they were read.
            data.AddString(strChoice, 2, 0);
            data.MoveIterator(5);
            data.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            strTemp = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return CSimpleEditActionResult.Processed;
        }

        /// <summary>
        /// Looks up the raw value among the second strings of the pairs and returns the first
        /// string of the matching pair; with no match the value comes back unchanged. The icon
        /// index is always -1. The pairs start after a one-item marker, plus four more items below
        /// version 200, and exactly two pairs are searched.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();
            String strDefaultChoice = data.ExtractString();
            // The version comes from the database, not from the item just read.
            strDefaultChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String errMsg = "Value To Convert(" + value;

            int nListCount = data.GetCount();
            //Start-Marker überspringen
            data.MoveIterator(1);

            #region Luefter ACtive Inhibit
            if (Int32.Parse(strDefaultChoice) < 200)
            {
                data.MoveIterator(4);
                nListCount = 4;
            }
            else
            {
                #region Aktive Klappe bei 3034
                nListCount = 4;
                #endregion Aktive Klappe bei 3034
            }


            String strKey = "", strValue = "";

            bool lbValidValue = false;
            while (nListCount != 0)
            {
                strKey = data.ExtractString();
                strValue = data.ExtractString();

                string checkValue = strValue;
                if (String.Compare(checkValue, value) == 0)
                {
                    lbValidValue = true;
                    break;
                }
                nListCount -= 2;
            }



            if (lbValidValue)
            {
                errMsg = String.Format("Value({0})   {1} --> {2}", value, strKey, strValue);
                value = strKey;
            }
            else
            {
            }
            #endregion Luefter ACtive Inhibit

            return new TConvertInResult() { iconIndex = -1, Value = value };
        }

        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed: matches the value against the first
        /// string of each pair and returns the second string; an unmatched value passes through
        /// unchanged.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();
            String strDefaultChoice = data.ExtractString();
            strDefaultChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String errMsg = "Value To Convert(" + value;

            int nListCount = data.GetCount();
            //Start-Marker überspringen
            data.MoveIterator(1);

            #region Luefter ACtive Inhibit
            if (Int32.Parse(strDefaultChoice) < 200)
            {
                data.MoveIterator(4);
                nListCount = 4;
            }
            else
            {
                #region Aktive Klappe bei 3034
                nListCount = 4;
                #endregion Aktive Klappe bei 3034
            }

            String strKey = "", strValue = "";

            bool lbValidValue = false;
            while (nListCount != 0)
            {
                strKey = data.ExtractString();
                strValue = data.ExtractString();

                string checkValue = strKey;
                if (String.Compare(checkValue, value) == 0)
                {
                    lbValidValue = true;
                    break;
                }
                nListCount -= 2;
            }

            errMsg = String.Format(" Reverse Value({0})  {1} --> {2}", value, strKey, strValue);

            if (lbValidValue)
            {
                value = strValue;
            }
            #endregion Luefter ACtive Inhibit

            return value;
        }

        /// <summary>
        /// Stores bit 0x02 of the special flags inverted: a non-zero choice clears it and a zero
        /// choice sets it. Current 0x07 with choice 1 gives 0x05, and current 0x05 with choice 0
        /// gives 0x07. The global is updated before setup_co_daten and UpdateCommonData run, and
        /// the result is written one item past where UpdateCommonData stopped.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            oTemp.ExtractCommonData(ref data);
            int iUserChoise = data.ExtractInt();
            int iCurrentValue = data.ExtractInt();

            int iRetWert = 0;

            if (iUserChoise != 0)
            {
                if ((iCurrentValue & 2) == 0)
                {
                    // The bit is already clear, so the OR with 0 keeps the value.
                    iRetWert = iCurrentValue | 0;
                }
                else
                {
                    iRetWert = iCurrentValue & (~2);
                }
            }
            else
            {
                iRetWert = iCurrentValue | 2;
            }

            CGlobals.g_intSonderFlags_200 = iRetWert;
            oTemp.setup_co_daten();
            oTemp.UpdateCommonData(ref data);

            // send requested value back
            data.MoveIterator(1);
            data.AddString(iRetWert, 2, 0);
            return true;
        }

        /// <summary>
        /// Copies one bit decision into several items and into a bit of a stored word. At version
        /// 200 or higher, a choice of 0 returns without change. Below 200 the user's choice is
        /// used. From 200 on, the choice is replaced by the current state of bit fk_index, so the
        /// word keeps its value and only the copies are refreshed. The choice is written nMaxLength
        /// times after the four parameters, then the bit goes to item 2 and the whole word to item
        /// 4.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            float defaultVersion = (float)data.ExtractFloat();
            // The float in item 0 is read only to move the iterator; the database version replaces
            // it.
            defaultVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int iUserChoise = data.ExtractInt();
            if (iUserChoise == 0 && (defaultVersion >= 200))
            {
                return true;
            }
            //Integer-Marker überspringen
            data.MoveIterator(1);

            int fk_index = data.ExtractInt();
            int iCurrentValue = data.ExtractInt();
            int paraId = data.ExtractInt();
            int nMaxLength = data.ExtractInt();
            int iRetWert = 0;
            if (defaultVersion >= 200)
            {
                iUserChoise = ((iCurrentValue & (1 << fk_index)) == 0) ? (0) : (1);
            }

            for (int i = 0; i < nMaxLength; i++)
            {
                data.AddString(iUserChoise, 2, 0);
            }



            if (iUserChoise == 0)
            {
                // Clears bit fk_index: current 0x000C with fk_index 3 gives 0x0004.
                iRetWert = iCurrentValue & (~((1) << fk_index));
            }
            else
            {
                // Sets bit fk_index: current 0x0000 with fk_index 3 gives 0x0008.
                iRetWert = iCurrentValue | (((1) << fk_index));
            }



            iCurrentValue = iRetWert;
            data.InitIterator();

            //Ausgang Master Abspeichern
            data.MoveIterator(2);

            // After InitIterator and a step of two this writes item 2; the step of one that
            // follows puts the whole word into item 4, where it was read.
            data.AddString(((iCurrentValue & ((1) << fk_index)) == 0) ? (0) : (1), 2, 0);	// operation variable
            data.MoveIterator(1);
            data.AddString(iCurrentValue, 2, 0);	// operation variable
            data.MoveIterator(2);
            String strKommentar = string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", iCurrentValue, iUserChoise);

            return true;
        }

        /// <summary>
        /// Derives two flags from the special-function word. Bit 0x20 alone is written into item 2.
        /// For user levels 1 and 3, bit 0 is set in the word, which goes back into item 0: word
        /// 0x20 at level 3 writes 0x20 to item 2 and 0x21 to item 0. The level stored in item 1 is
        /// read only to advance the iterator; the database level decides.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            int allSpecial = data.ExtractInt();
            int nUserLevel = data.ExtractInt();
            nUserLevel = a_applicationInfo.getDatabase().userLevel;

            // Regelung durch Begrenzer ausschließen
            int nBegrenzerFlag = ((allSpecial & 0x20) != 0) ? 0x20 : 0;

            // Set to 1 for user level 1 or 3 and to 0 otherwise, so the global is refreshed on
            // every call.
            CGlobals.g_intExtKurzAdap_200 = (nUserLevel == 1 || nUserLevel == 3) ? 1 : 0;
            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                allSpecial |= CGlobals.g_intExtKurzAdap_200;
            }

            data.AddString(nBegrenzerFlag, 2, 0);


            data.InitIterator();
            data.AddString(allSpecial, 2, 0);

            return true;
        }

        /// <summary>
        /// Normalises the tariff switch word after a write: 129 and 130 become 128, 1 and 2 become
        /// 0, and the corrected value is written back into item 0. Any other value is only stored
        /// in the global.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();

            int iCurrentValue = data.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = iCurrentValue;

            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;

                // ExtractInt has moved past item 0, so the step back writes over it.
                data.MoveIterator(-1);
                data.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                data.MoveIterator(-1);
                data.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            string value;
            CDataManager data = new CDataManager(a_data);

            data.InitIterator();

            value = data.ExtractString();

            return true;
        }

        /// <summary>
        /// Stores the second special flags and writes only their bit 0 into item 1: 0x07 writes 1
        /// and 0x06 writes 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();

            CGlobals.g_intSonderFlags2_200 = data.ExtractInt();

            data.AddString(CGlobals.g_intSonderFlags2_200 & 0x1, 2, 0);

            return true;
        }

        /// <summary>
        /// Stores the start and stop times; EnableLock, called where the iterator stands after both
        /// reads, receives true when the two times differ.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();

            CGlobals.g_intStartZeit_200 = data.ExtractInt();
            CGlobals.g_intStopZeit_200 = data.ExtractInt();

            data.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);

            return true;
        }

        /// <summary>
        /// Stores the limit in one of two globals, depending on the source item: non-zero fills the
        /// flow limit and zero the power limit. The cast to int drops the fraction toward zero, so
        /// 12.9 becomes 12 and -3.7 becomes -3.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();

            int iSource = data.ExtractInt();
            double dValue = data.ExtractFloat();

            if (iSource != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dValue;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dValue;

            return true;
        }

        /// <summary>
        /// Read-side twin of PostEditSchleichMengBegr. The version comes from item 0 instead of the
        /// database, and the early return happens for a non-zero choice at version 200 or higher.
        /// Otherwise it writes the choice nMaxLength times, the bit to item 2, the word to item 4
        /// and the parameter value to item 5, where it was read.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            float fVersion = (float)data.ExtractFloat();

            int iUserChoise = data.ExtractInt();
            if (iUserChoise != 0 && fVersion >= 200)
            {
                return true;
            }
            //Integer-Marker überspringen
            data.MoveIterator(1);

            int fk_index = data.ExtractInt();
            int iCurrentValue = data.ExtractInt();
            int nParaWert = data.ExtractInt();
            int nMaxLength = data.ExtractInt();

            if (fVersion >= 200)
            {
                iUserChoise = ((iCurrentValue & (1 << fk_index)) == 0) ? (0) : (1);
            }

            for (int i = 0; i < nMaxLength; i++)
            {
                data.AddString(iUserChoise, 2, 0);
            }

            if (iUserChoise == 0)
                iCurrentValue &= ~(1 << fk_index);
            else
                iCurrentValue |= (1 << fk_index);

            data.InitIterator();
            data.MoveIterator(2);

            data.AddString(((iCurrentValue & (1 << fk_index)) == 0) ? (0) : (1), 2, 0);
            data.MoveIterator(1);
            data.AddString(iCurrentValue, 2, 0);
            // Writing item 4 has left the iterator at item 5, so the parameter value goes back to
            // where it was read.
            data.AddString(nParaWert, 2, 0);

            return true;
        }

        #endregion Edit_EditSpecial

        #region EditWMZParameters
        /// <summary>
        /// Copies nine values between two blocks, depending on the first item. With a non-zero
        /// first item, the nine values 18 items ahead (with mixer) or 9 ahead (without) are copied
        /// into items 1 to 9. With a zero first item, items 1 to 9 are copied forward into items 19
        /// to 27 with mixer, or 10 to 18 without. CheckBeforeDownload_190 performs the non-zero
        /// direction.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIsEnabled = true;
            bool bWWactive = false;
            bool bOnline = false;
            int iIndex;
            float[] malalle = new float[9];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            oTemp.ExtractCommonData(ref data);

            //Setup allg. Verriegelung und malpha von den Regelschaltern
            oTemp.setup_co_daten();

            bool bIsModif = oTemp.GetInfo(CGlobals.CO9, CGlobals.F08);
            bIsEnabled = oTemp.WWmitMischer();

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnline = appRemote.isOnlineMode;

            // MD ModulData angelegt
            bWWactive = (data.ExtractInt() == 0) ? (false) : (true);
            int index = 0;
            if (bWWactive)
            {
                if (bIsEnabled == true)
                {
                    data.MoveIterator(18);
                    index = 18;
                }
                else
                {
                    data.MoveIterator(9);
                    index = 9;
                }
                //MD für Grafik muss immer aktualisiert werden
                for (iIndex = 0; iIndex < 9; iIndex++)
                {
                    malalle[iIndex] = (float)data.ExtractFloat();
                }
                // The nine reads leave the iterator index + 9 items past the targets' start, so
                // this step returns to item 1.
                data.MoveIterator(-1 * index - 9);

                for (iIndex = 0; iIndex < 9; iIndex++)
                {
                    data.AddString(malalle[iIndex], 2, 0);
                }
            }
            else
            {
                for (iIndex = 0; iIndex < 9; iIndex++)
                {
                    malalle[iIndex] = (float)data.ExtractFloat();
                }

                if (bIsEnabled == true)
                    data.MoveIterator(9);
                else
                    data.MoveIterator(0);

                for (iIndex = 0; iIndex < 9; iIndex++)
                {
                    data.AddString(malalle[iIndex], 2, 0);
                }
            }

            return true;
        }
        #endregion EditWMZParameters

        #region Edit_EditWMZ1Model

        /// <summary>
        /// Masks the active-bit value to its low four bits and writes it back over its own item, so
        /// 0x13 is written back as 0x03. EnableLock then receives true unless the output setting is
        /// 2, the active value is 1 and CO6 info F10 is set. Any exception is shown in a message
        /// box and false is returned to the host.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager data = new CDataManager(a_data);
                CObject5579_210 oTemp = new CObject5579_210();

                oTemp.ExtractCommonData(ref data);

                //Setup allg. Verriegelung und malpha von den Regelschaltern
                oTemp.setup_co_daten();
                oTemp.UpdateCommonData(ref data);

                int nAktuelleEinstellungAusgang = data.ExtractInt();
                int nAktivesBit = data.ExtractInt();

                nAktivesBit &= (0x0F);

                data.MoveIterator(-1);

                data.AddString(nAktivesBit, 0, 16388);

                data.EnableLock(((nAktuelleEinstellungAusgang != 2) || (nAktivesBit != 1)) || !oTemp.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception ex)
            {
                String strMessage = "PostEditWMZ1ReadingMode_190: ";
                strMessage += ex.Message;
                MessageBox.Show(strMessage);
                return false;
            }

            return true;
        }
        #endregion Edit_EditWMZ1Model

        #region Edit_EditWMZ1TarUmChaltung

        /// <summary>
        /// When the visible flag is set, the user's choice is ORed into the current tariff word and
        /// written back into item 2: choice 0x01 with current 0x80 gives 0x81 (129). When it is not
        /// set, the same normalisation as in PostWriteWMZ1TarUmSchaltung_200 applies. The global
        /// keeps the value that was read, not the ORed result.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {

            try
            {
                CDataManager data = new CDataManager(a_data);
                data.InitIterator();


                bool bVisibleState;
                int nUserChoise;
                int nCurrentValue;

                bVisibleState = data.ExtractInt() != 0;
                nUserChoise = data.ExtractInt();
                nCurrentValue = data.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nCurrentValue;

                if (bVisibleState)
                {
                    // Both operands are cast to byte, so only their low eight bits count: 0x101
                    // ORed with 0x80 gives 0x81.
                    nCurrentValue = (byte)nUserChoise | (byte)CGlobals.g_intTarifUmSchaltung_200;

                    data.MoveIterator(-1);
                    data.AddString(nCurrentValue, 2, 0);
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

                return true;
            }
            catch (Exception ex)
            {
                String strMessage = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                MessageBox.Show(strMessage);
                return false;
            }
        }
        #endregion Edit_EditWMZ1TarUmChaltung

        #region Edit_EditFlowRate
        /// <summary>
        /// When online or when the second item is zero, copies limit values from source slots into
        /// target slots; otherwise nothing changes. The eight sources are items 22 to 29, and
        /// foo[1] and foo[5] also fill the power and flow limit globals. Items 2 to 5 take
        /// foo[0..3] when CO5 bit 10 is set. Items 6 to 9 take foo[4..7] when bit 11 is set, and
        /// items 10 to 13 then take foo[0..3] if bit 13 is set; without bit 11, items 14 to 17 take
        /// foo[4..7] when CO6 bit 11 is set.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool c1ist_1 = false;
            bool co5_0 = false;
            bool co5_1 = false;
            bool co5_2 = false;
            bool co5_3 = false;
            bool co6_0 = false;
            bool co6_1 = false;
            int iIndex;
            double[] foo = new double[8];

            CDataManager data = new CDataManager(a_data);
            CObject5579_210 oTemp = new CObject5579_210();
            oTemp.m_iUserLevel = oTemp.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            oTemp.ExtractCommonData(ref data);

            //Setup allg. Verriegelung und malpha von den Regelschaltern
            oTemp.setup_co_daten();

            co5_0 = oTemp.GetInfo(CGlobals.CO5, 10);
            co5_1 = oTemp.GetInfo(CGlobals.CO5, 11);
            co5_2 = oTemp.GetInfo(CGlobals.CO5, 13);
            co6_0 = oTemp.GetInfo(CGlobals.CO6, 11);
            co6_1 = oTemp.GetInfo(CGlobals.CO6, 12);

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            c1ist_1 = data.ExtractInt() != 0;
            // The item value only moves the iterator and the online mode replaces it; the OR below
            // adds the case of a zero second item.
            c1ist_1 = appRemote.isOnlineMode;
            co5_3 = data.ExtractInt() != 0;
            c1ist_1 |= !co5_3;

            if (c1ist_1)

            {
                data.MoveIterator(20);
                for (iIndex = 0; iIndex < 8; iIndex++)
                {
                    // Each value passes through float, so it keeps only float precision.
                    foo[iIndex] = (float)data.ExtractFloat();
                }
                // Casting to int drops the fraction: 45.8 is stored as 45.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)foo[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)foo[5];

                data.MoveIterator(-28);
                if (co5_0)
                {
                    for (iIndex = 0; iIndex < 4; iIndex++)
                        data.AddString(foo[iIndex], 2, 0);
                    data.MoveIterator(-4);
                }


                if (co5_1)
                {
                    data.MoveIterator(4);
                    for (iIndex = 0; iIndex < 4; iIndex++)
                        data.AddString(foo[iIndex + 4], 2, 0);
                    data.MoveIterator(-8);
                    if (co5_2)
                    {
                        data.MoveIterator(8);
                        for (iIndex = 0; iIndex < 4; iIndex++)
                        {
                            data.AddString(foo[iIndex], 2, 0);
                        }
                        data.MoveIterator(-12);
                    }
                }
                else if (co6_0)
                {
                    data.MoveIterator(12);
                    for (iIndex = 0; iIndex < 4; iIndex++)
                        data.AddString(foo[iIndex + 4], 2, 0);
                    data.MoveIterator(-16);
                }
                return true;
            }
            return true;
        }

        #endregion Edit_EditFlowRate

        #region Edit_EditWMZ1ModelCode_200

        /// <summary>
        /// Checks the model code read after the common data. A value outside 2 to 5 is replaced by
        /// the software value, which is written into item 142 with flags (2, 1) and used instead.
        /// Then item 145 is read, and EnableLock receives true unless the model is 2, that value is
        /// 1 and CO6 info F10 is set. An exception shows a message and returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager data = new CDataManager(a_data);
                CObject5579_210 oTemp = new CObject5579_210();

                oTemp.ExtractCommonData(ref data);

                //Setup allg. Verriegelung und malpha von den Regelschaltern
                oTemp.setup_co_daten();
                oTemp.UpdateCommonData(ref data);

                int nCurrentValueModel, nCurrentValueSoftware, nCurrentValue;

                nCurrentValueModel = data.ExtractInt();
                nCurrentValueSoftware = data.ExtractInt();

                if (nCurrentValueModel < 2 || nCurrentValueModel > 5)
                {
                    data.InitIterator();
                    data.MoveIterator(142);
                    data.AddString(nCurrentValueSoftware, 2, 1);
                    nCurrentValueModel = nCurrentValueSoftware;
                }

                data.InitIterator();
                // InitIterator followed by 143 and then 2 reaches item 145.
                data.MoveIterator(143);
                data.MoveIterator(2);

                nCurrentValue = data.ExtractInt();



                data.EnableLock(((nCurrentValueModel != 2) || (nCurrentValue != 1)) || !oTemp.GetInfo(CGlobals.CO6, CGlobals.F10));


                return true;
            }
            catch (Exception ex)
            {
                String strMessage = "PostEditWMZ1ModelCode_190: ";
                strMessage += ex.Message;
                MessageBox.Show(strMessage);
                return false;
            }



        }

        #endregion Edit_EditWMZ1ModelCode_200

        #endregion Edit_EditOptionWithConvertItems

        #endregion  EditActionItems

        #region  Edit_ConfirmItem

        #endregion Edit_ConfirmItem

        #region Edit_CheckItem

        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        #endregion Edit_CheckItem

        #region Edit_OverviewItems

        /// <summary>
        /// Offers only the circuit combinations the controller allows. The image is built from the
        /// tree, and RENVOTIXRangeVorrangRegelkreisBestimmen returns a bit code in which 1, 2, 4
        /// and 8 stand for the four names. Every number from 1 up to that code whose bits all lie
        /// inside it becomes an option: code 5 offers 1, 4 and 5, labelled RK1, RK3 and RK1 + RK3.
        /// The chosen number goes back into item 0.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Labels for every sum of the four bits. A code above 15 would yield numbers without a
            // label and make the lookup throw KeyNotFoundException.
            Dictionary<string, string> dRKFolgenMitBitwerten = new Dictionary<string, string>()
            {
                {"1", "RK1" },
                {"2", "RK2" },
                {"3", "RK1 + RK2" },
                {"4", "RK3" },
                {"5", "RK1 + RK3" },
                {"6", "RK2 + RK3" },
                {"7", "RK1 + RK2 + RK3" },
                {"8", "TWW" },
                {"9", "RK1 + TWW" },
                {"10", "RK2 + TWW" },
                {"11", "RK1 + RK2 + TWW" },
                {"12", "RK3 + TWW" },
                {"13", "RK1 + RK3 + TWW" },
                {"14", "RK2 + RK3 + TWW" },
                {"15", "RK1 + RK2 + RK3 + TWW" },
            };

            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();

            int nRegelkreisBitCode = 0;

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXRangeVorrangRegelkreisBestimmen(ref reglerAbbild, ref nRegelkreisBitCode);

            CComboEditDlg dlgChoice = new CComboEditDlg();

            for (int nBit = 0; nBit <= nRegelkreisBitCode; nBit++)
            {
                // nBit is offered when it has at least one bit set and none outside the code.
                if ((nBit & nRegelkreisBitCode) > 0 && (nBit & (~nRegelkreisBitCode)) == 0)
                {
                    dlgChoice.m_dataMap.Add(dRKFolgenMitBitwerten[nBit.ToString()], nBit.ToString());
                }
            }

            dlgChoice.m_strChoice = String.Format("{0}", value);
            dlgChoice.m_strText = String.Format("{0}", a_data[0].name);
            bool? bShowDlg = dlgChoice.ShowDialog();
            if ((bShowDlg == true) ? bShowDlg.HasValue : false)
            {
                // User selected an item

                value = String.Format("{0}", dlgChoice.m_strChoice);
            }

            // ExtractString has moved past item 0, so the step back writes the choice over it.
            data.MoveIterator(-1);
            data.AddString(value, 2, 0);

            return CSimpleEditActionResult.Processed;
        }

        /// <summary>
        /// Turns a stored number into its label by searching the key/text pairs after the first two
        /// items for a text equal to the value; the key of that pair becomes the result. With no
        /// match the fixed text "Rk1" is returned. The icon index comes from item 1. On an
        /// exception a message box is shown and the result is returned with whatever was set so
        /// far.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                data.InitIterator();
                string value = data.ExtractString();
                String strTemp = data.ExtractString();
                strTemp = value + ", " + strTemp;

                int nListCount = data.GetCount();
                strTemp = strTemp + nListCount.ToString() + ", ";

                // The first two items are not pairs. With seven items the count runs 5, 3, 1, so
                // at most two full pairs are checked.
                nListCount -= 2;
                string strKey = string.Empty, strValue = String.Empty;
                string checkValue = strValue;
                bool lbValidValue = false;
                while (nListCount >= 2)
                {
                    strKey = data.ExtractString();
                    strValue = data.ExtractString();

                    strTemp = strTemp + "(" + strKey + ", " + strValue + "), ";
                    checkValue = strValue;
                    if (String.Compare(checkValue, value) == 0)
                    {
                        lbValidValue = true;
                        break;
                    }
                    nListCount -= 2;
                }

                if (lbValidValue)
                {
                    result.Value = strKey;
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

        /// <summary>
        /// Reverse lookup: matches the value against the key of each pair and returns its text, or
        /// returns the value unchanged when nothing matches. After the decrement the loop reaches
        /// zero only when the item count is odd: 5 items give 4, 2, 0, which is two pairs.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();

            int nListCount = data.GetCount();

            nListCount--;     //need 2 values: e.g. 16 16
            string strKey = string.Empty, strValue = String.Empty;
            string checkValue = strValue;
            bool lbValidValue = false;
            while (nListCount != 0)
            {
                strKey = data.ExtractString();
                strValue = data.ExtractString();

                checkValue = strKey;
                if (String.Compare(checkValue, value) == 0)
                {
                    lbValidValue = true;
                    break;
                }
                nListCount -= 2;
            }

            if (lbValidValue)
            {
                value = strValue;
            }

            return value;
        }

        #endregion Edit_OverviewItems

        /// <summary>
        /// Copies the integer in item 0 unchanged into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            //use intern values
            int value;

            value = data.ExtractInt();

            data.AddString(value, 2, 0);

            return true;
        }

        #endregion // EditPart
        #region PreWrite
        #endregion // PreWrite


        #region ParameterModificationPart


        #region FB_ParameterAendern

        /// <summary>
        /// Function-block change. The edited parameter arrives as item 0 and is removed from the
        /// caller's list. The method finds the STARTREGLERABBILD marker, then the first later item
        /// with the same id, and walks back from that item to the nearest directory-table item,
        /// counting FBPARAMETERANFANG markers; the item after the directory table names the block's
        /// start address in the image. The image is rebuilt, changed by QCAFBAendern with that
        /// address and count, imported back, and the lock skip flag is set.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            Int32 EEaddrStartFB = 0;        // Hier kommt die EEAdresse des Startes des FBs im Reglerabbild
            Int32 Anzahl_FBs = 0;


            ITreeItem rootElement = a_data[0];
            // RemoveAt changes the list the host passed, so the root item is not part of the image
            // built below.
            a_data.RemoveAt(0);


            IBaseParameter parameter = (IBaseParameter)rootElement;

            Int32 j = 0;
            while (true)
            {
                // j ends one past the marker; without a marker the index runs out of range and the
                // list indexer throws.
                if (a_data[j++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            Int32 i = j;

            for (; i < a_data.Count; i++)
            {
                // Directory-table items are recognised by their runtime type name. Items that are
                // not IBaseParameter throw InvalidCastException in the cast below, which is caught
                // so the search continues.
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (parameter.id == ((IBaseParameter)a_data[i]).id)// prüft immer den ausgewählten Parameter und soucht diesen im Buffer
                        {
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                    }
                }


            }

            // Ende des FB des gesuchten Parameters (die Nummer des FBs kann noch nicht bestimmt werden)
            if (i == a_data.Count)
            {
                // Parameter not found after the marker: nothing is changed.
                return true;
            }

            // I ist immer ungleich "DIRECTORYTABLE" , j geht alle Einträge im Buffer durch, bis kein "DIRECTORYTABLE" mehr dazwischen kommt

            int nFBParamEnde = i;

            // Counts every FBPARAMETERANFANG between the parameter and the nearest directory-table
            // item before it, including the marker of the parameter's own block. The list
            // DirectoryTable, "300", FBPARAMETERANFANG, a, FBPARAMETERANFANG, b (the parameter)
            // gives a count of 2 and start address 300.
            for (; ; ) // durch eine For-Schleife wird die Parameteranzahl von dem gesuchten FB bestimmt  
            {
                --i;
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))  // wenn DIRECTORYTABLE gefunden wird
                {
                    break;
                }

                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    Anzahl_FBs++;    // Anzahl der FBs ab dem Start des Buffers(Wert 0)              
                }

            }

            // Hier wird die EE-Adresse im Reglerabbild des Startes des gesuchten FBs ausgelesen
            EEaddrStartFB = Convert.ToInt32(a_data[i + 1].name);


            // -----------------------------------------------------
            //               Reglerabbild / Abbild

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);    // Da wird das Reglerabbild neu erstellt


            // The block routine works on the freshly generated image, and the import writes its
            // result back into the tree.
            RENVOTIX_240.QCAFBAendern(ref reglerAbbild, EEaddrStartFB, Anzahl_FBs);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);      // Das Reglerabbild wird mit einem eventuell neuen Buffer durchsucht

            m_bVerriegelungenBerechnen = false;
            // -----------------------------------------------------


            return true;
        }

        #endregion FB_ParameterAendern

        #region Anlage_Aendern

        /// <summary>
        /// Plant change: the cold-start image is overlaid with the tree values, so bytes the table
        /// does not map keep their cold-start content. RENVOTIXAnlageAendern then adapts the image
        /// and the result is imported. Clearing the skip flag keeps the next update handler from
        /// recomputing the locks straight away.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                         IList<IDelayedOperation> a_delayedOperation)
        {
            // -----------------------------------------------------
            //                    Reglerabbild / Abbild

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_240.RENVOTIXReglerKaltstart(ref reglerAbbild);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);    // Da wird das Reglerabbild neu erstellt


            RENVOTIX_240.RENVOTIXAnlageAendern(ref reglerAbbild);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);      // Das Reglerabbild wird mit einem eventuell neuen Buffer durchsucht


            m_bVerriegelungenBerechnen = false;
            // -----------------------------------------------------


            return true;
        }

        #endregion Anlage_Aendern



        #region FB_Parameter_Aendern

        /// <summary>
        /// Variant of FB_Aendern for a single parameter inside a block. The edited item is moved
        /// from the front to the end of the list instead of being dropped, and nothing is done when
        /// its only tree node lies in the hidden version-issue directory. Besides the block address
        /// and count, the parameter's position inside its block is passed to QCAFBParameterAendern,
        /// and its value is copied into the image first.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {

            Int32 EEaddrStartFB = 0;        // Hier kommt die EEAdresse des Startes des FBs im Reglerabbild
            Int32 Anzahl_FBs = 0;
            Int32 Position_im_FB = 0;

            ITreeItem rootElement = a_data[0];
            a_data.RemoveAt(0);

            // Kept in the list, so the image generation and the import below still include the
            // edited item.
            a_data.Add(rootElement);


            IBaseParameter parameter = (IBaseParameter)rootElement;

            IList<IBaseTreeNode> nodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(parameter);
            // The as-cast gives null for a node of another type, and fullName then throws
            // NullReferenceException.
            if (nodes.Count == 1 && (nodes[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                return true;


            Int32 j = 0;
            while (true)
            {
                if (a_data[j++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            Int32 i = j;

            for (; i < a_data.Count; i++)
            {
                if (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (parameter.id == ((IBaseParameter)a_data[i]).id)// prüft immer den ausgewählten Parameter und soucht diesen im Buffer
                        {
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                    }
                }


            }

            // Ende des FB des gesuchten Parameters (die Nummer des FBs kann noch nicht bestimmt werden)

            int nFBParamEnde = i;

            // Position des Parameters im FB wird bestimmt
            while (a_data[i - Position_im_FB - 1].name != "FBPARAMETERANFANG")
            {
                // Counts the items between the block's marker and the parameter: with the marker
                // three items before the parameter, the position is 2, counting from 0.
                Position_im_FB++;
            }
            // Moves i to the item just before the block's marker. The loop below decrements first,
            // so it starts two items before the marker: this block's own marker and the item
            // directly before it are not examined. For the same layout the count is therefore
            // normally one lower than in FB_Aendern; the example given there yields 1 here.
            i = i - Position_im_FB - 2;


            for (; ; ) // durch eine For-Schleife wird die Parameteranzahl von dem gesuchten FB bestimmt  
            {
                --i;
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))  // wenn DIRECTORYTABLE gefunden wird
                {
                    break;
                }

                if (a_data[i].name == "FBPARAMETERANFANG")
                {
                    Anzahl_FBs++;    // Anzahl der FBs ab dem Start des Buffers(Wert 0)              
                }

            }

            // Hier wird die EE-Adresse im Reglerabbild des Startes des gesuchten FBs ausgelesen
            EEaddrStartFB = Convert.ToInt32(a_data[i + 1].name);


            // -----------------------------------------------------
            //               Reglerabbild / Abbild

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);    // Da wird das Reglerabbild neu erstellt
            // The edited value is copied into the image on its own, after the bulk generation and
            // before the block routine runs.
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(parameter, reglerAbbild, m_dbSPPTabelle);


            RENVOTIX_240.QCAFBParameterAendern(ref reglerAbbild, EEaddrStartFB, Anzahl_FBs, Position_im_FB);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);      // Das Reglerabbild wird mit einem eventuell neuen Buffer durchsucht

            m_bVerriegelungenBerechnen = false;
            // -----------------------------------------------------


            return true;
        }

        #endregion FB_Parameter_Aendern

        #region PA_Parameter_Aendern

        /// <summary>
        /// Parameter change with range clamping. The edited item 0 is removed, the image is built
        /// from the rest, its value is copied in on its own, the locks are computed and everything
        /// is imported. Afterwards every parameter whose flags share any bit with mask 16388 and
        /// lack bit value 8 is clamped into [minValue, maxValue]: 105 with a maximum of 100 becomes
        /// 100.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            ITreeItem item = a_data[0];
            String value = a_data[0].Value;

            a_data.RemoveAt(0);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild aktuellerReglerBuffer = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellerReglerBuffer, m_dbSPPTabelle);

            // item still refers to the removed object; the value saved before the removal is
            // assigned to it before it is copied into the image.
            item.Value = value;
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(item, aktuellerReglerBuffer, m_dbSPPTabelle);

            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref aktuellerReglerBuffer);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellerReglerBuffer, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            // Where is evaluated lazily during the foreach, after the import, so it sees the
            // imported values.
            var parameterRange = a_data.Where(c => c is IBaseParameter && (((int)c.parameterFlags & 16388) != 0) && (((int)c.parameterFlags & 8) == 0));
            foreach (ITreeItem elem in parameterRange)
            {
            
                bool bFehler = false;
                if (elem.doubleValue > elem.maxValue)
                {
                    elem.doubleValue = elem.maxValue;
                    bFehler = true;
                }
                else if (elem.doubleValue < elem.minValue)
                {
                    elem.doubleValue = elem.minValue;
                    bFehler = true;
                }

                if (bFehler)
                {
                }

            }

            return true;
        }

        #endregion PA_Parameter_Aendern

        /// <summary>
        /// Returns the default value for the id of item 0. The first call builds the cache:
        /// ParameterWerteAuslesen writes the cold-start image into the passed items, overwriting
        /// their values, and every parameter from item 1 on adds its id and value, with
        /// m_dFixDefaults taking precedence and the first occurrence of an id winning. Later calls
        /// only look up the id. Missing ids and empty values return "0", so an id absent from the
        /// first list always gives "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int key = ((IBaseParameter)a_data[0]).id;

            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild aktuellerReglerBuffer = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_240.RENVOTIXReglerKaltstart(ref aktuellerReglerBuffer);

                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, aktuellerReglerBuffer, m_dbSPPTabelle);

                // Starts at 1, so item 0 contributes only if its id appears again later in the
                // list.
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int nId = ((IBaseParameter)a_data[i]).id;
                        String nValue = a_data[i].Value;

                        if (m_dFixDefaults.ContainsKey(nId))
                        {
                            nValue = m_dFixDefaults[nId];
                        }

                        // Null values are not stored, so such ids also fall back to "0".
                        if (nValue != null && !m_dDefaults.ContainsKey(nId))
                        {
                            m_dDefaults.Add(nId, nValue);
                        }
                    }
                }
            }

            if (m_dDefaults.ContainsKey(key))
            {
                String strReturn = m_dDefaults[key];
                return (strReturn == "") ? "0" : strReturn;
            }

            return "0";
        }

        /// <summary>
        /// Pre-read for the directory. Online, and at most once per 60 seconds, a few values are
        /// read straight from the device. Then, online and offline alike, the image file is checked
        /// for a version conversion, which is decided once per process and applied when chosen.
        /// Finally the image is rebuilt from the tree, the locks computed and imported, and flagged
        /// items reset to their defaults.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bKernelIstOnline = appRemote.isOnlineMode;

            if (bKernelIstOnline)
            {
                //Prüfen, ob letzte Ausleseaktion kürzer als 60 Sekunden her ist

                DateTime dtNow = DateTime.Now;
                double dtDiff = (dtNow - m_dtLetztesAuslesen).TotalSeconds;
                // More than 60 seconds since the last quick read; because m_dtLetztesAuslesen
                // starts at MinValue, the first online call always passes.
                if (dtDiff > 60)
                {
                    IEasyCommunicationAdapter ezAdap = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication cdCom = ezAdap.getClientDeviceCommunication();
                    List<CReadWriteParameter> lstParms = new List<CReadWriteParameter>();

                    //Schnell-Read: nur Werte, für die eine DLL existiert UND ohne Verwendung von B04

                    Dictionary<string, ITreeItem> vorhandeneIDs = new Dictionary<string, ITreeItem>();
                    List<ITreeItem> doppelteParameter = new List<ITreeItem>();

                    foreach (ITreeItem elem in a_data)
                    {
                        // Only the first item for each communication item is requested; later
                        // items with the same communication item are collected and receive its
                        // value after the read.
                        if (elem is IBaseParameter && elem.communicationItem != null)
                        {
                            if (!vorhandeneIDs.TryGetValue(elem.communicationItem, out ITreeItem dummy))
                            {
                                vorhandeneIDs.Add(elem.communicationItem, elem);
                            }
                            else
                            {
                                doppelteParameter.Add(elem);
                                continue;
                            }
                        
                            // Each request starts with data "0", and the read replaces data with
                            // the device value.
                            CReadWriteParameter rw = new CReadWriteParameter()
                            {
                                id = elem.communicationItem,
                                data = "0"
                            };
                            try
                            {
                                lstParms.Add(rw);
                            }
                            catch (Exception ex)
                            {
                            }
                            // Stops after three parameters, so at most three values are requested.
                            if (lstParms.Count > 2)
                            {
                                break; //wir wollen, wenn überhaupt, dann im Testbetrieb die ersten 3 Read ausführen
                            }
                        }
                    }
                    try
                    {
                        bool bWorked = false;
                        cdCom.readGroupAsync("PreReadOnlineGroup", lstParms);
                        byte nProgress = 0;
                        RWParameterErrorEnum eErrEnum = default(RWParameterErrorEnum);
                        // Polls the group state every 100 ms and ends only when the reported
                        // progress reaches 100.
                        while (nProgress < 100)
                        {
                            cdCom.getAsyncGroupState("PreReadOnlineGroup", out eErrEnum, out nProgress);
                            System.Threading.Thread.Sleep(100);
                            bWorked = true;
                        }

                        if (bWorked)
                        {
                            cdCom.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter elem in lstParms)
                            {
                                // Results are matched by id through vorhandeneIDs; the collected
                                // duplicates receive the same value and getProcessed is called on
                                // each of them.
                                if(vorhandeneIDs.TryGetValue(elem.id, out ITreeItem readItem))
                                {
                                    readItem.Value = elem.data;
                                    
                                    var additonalItems = doppelteParameter.Where( item => item.communicationItem == readItem.communicationItem);
                                    foreach(ITreeItem addItem in additonalItems)
                                    {
                                        addItem.Value = readItem.Value;
                                        ((IBaseParameter)addItem).getProcessed();
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception from the group read is discarded, so disposing the adapter
                        // and updating the timestamp still run.
                        if (ex is ArgumentException)
                        {
                            //ok
                        }
                        else
                        {
                        }
                    }
                    ezAdap.Dispose();
                    // The timestamp is taken after the read, so the next online read starts at
                    // least 60 seconds after this one finished.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            else
            {
            }

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild aktuellerReglerBuffer = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

            SpeicherabbildRegler aSpeicherabbild;
            // From here on the code runs online and offline alike.
            aSpeicherabbild = DatenabbildVonDateiAuslesen();
            aktuellerReglerBuffer.aDatentraegerabbild = aSpeicherabbild.anSpeicherabbild;

            if (aSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild aktuellerReglerBufferKonvertiert = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                aktuellerReglerBufferKonvertiert.aDatentraegerabbild = aktuellerReglerBuffer.aDatentraegerabbild;

                RENVOTIX_240.RENVOTIXVersionskonvertierung(ref aktuellerReglerBufferKonvertiert);

                //Prüfen, ob die gelesenen Daten konvertiert wurden --> dann versuche, neues Abbild zu speichern (nicht ganz einfach...)
                if (AbbilderVergleichen(aktuellerReglerBuffer.aDatentraegerabbild, aktuellerReglerBufferKonvertiert.aDatentraegerabbild))
                {
                    //keine Konvertierungen notwendig
                }
                else
                {
                    // The user is asked only for the first image that differs; later calls reuse
                    // the answer stored in m_bConversionOnline.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem eeAdrAnlagenversion = a_data[0].database.currentParameterTable.parameters[2];
                        string strAnlagenVersion = eeAdrAnlagenversion.defaultValue;


                        strAnlagenVersion = String.Format(new CultureInfo("en-US"), "{0:F2}", Int32.Parse(strAnlagenVersion) / (double)100);



                        // Meldung an Benutzer --> Benutzer wählt Konvertierung oder nicht
                        string strTitle = "";
                        string strMsg = "";
                        string strBtnl = "";
                        string strBtnr = "";
                        CWPFLanguageResourceManager oLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");


                        strTitle = oLang.getString("strVersionConversionCompatible");
                        strMsg = oLang.getString("strVersionConversionCompatibleDesc");
                        strBtnl = oLang.getString("strVersionConvertButton");
                        strBtnr = oLang.getString("strCancelButton");

                        string strDeviceVersion = String.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(aktuellerReglerBuffer.aDatentraegerabbild, 1578) / (double)100);

                        // Same rule as in the device read: outside the same decade, a Cancel
                        // result sets m_bConversionOnline to true and any other result sets it to
                        // false; within the decade it is true exactly when the versions differ.
                        if (!CMain.SameDecade(BitConverter.ToUInt16(aktuellerReglerBuffer.aDatentraegerabbild, 1578), Int32.Parse(eeAdrAnlagenversion.defaultValue)))
                        {
                            if (CMessageBox.Show(strTitle, strMsg.Replace("$DEVICEVERSION$", strDeviceVersion).Replace("$MODULVERSION$", strAnlagenVersion),
                                a_applicationInfo.applicationTitle, new string[] { strBtnl, strBtnr }, MessageBoxIcon.Question) != MessageBoxResultEx.Cancel)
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
                            if (BitConverter.ToUInt16(aktuellerReglerBuffer.aDatentraegerabbild, 1578) == Int32.Parse(eeAdrAnlagenversion.defaultValue))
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

                    // The converted image is taken and imported, so the rebuild below starts from
                    // a tree that already contains it.
                    if (m_bConversionOnline)
                    {
                        aktuellerReglerBuffer.aDatentraegerabbild = aktuellerReglerBufferKonvertiert.aDatentraegerabbild;
                        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref aktuellerReglerBuffer);
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellerReglerBuffer, m_dbSPPTabelle);
                    }

                }
            }

            else
            {
                // Unreadable image: a fresh image is used and conversion is switched off; the
                // rebuild below fills it from the tree.
                aktuellerReglerBuffer = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager oLang = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strTextboxtoUser = "";
                string strTitle = "";

                strTitle = oLang.getString("strVersionConvertButton");

                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTextboxtoUser);
                CMessageBox.Show(strTextboxtoUser, strTitle, MessageBoxButtons.OK);

                m_bConversionOnline = false;
            }

            // Runs on every path; after an imported conversion it starts from the converted tree
            // values.
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellerReglerBuffer, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref aktuellerReglerBuffer);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellerReglerBuffer, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }

        /// <summary>
        /// Online only: resets item 0 to its default unless its flags have bit value 8 set; offline
        /// the value stays.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                                           IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bKernelIstOnline = appRemote.isOnlineMode;
            if (bKernelIstOnline)
            {
                if (((int)a_data[0].parameterFlags & 8) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return true;
        }

        /// <summary>
        /// Edit dialog for a log channel address, where ids above 2360 count as coils. Online the
        /// dialog is skipped. Offline the key/text pairs after the first five items are loaded; a
        /// choice that matches no text and lies between 1 and 9999 is shown with 40000 added for
        /// non-coils, so 17 becomes 40017. The chosen value goes back into item 0.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIsCoil = (((a_data[0] as IBaseParameter).id > 2360) ? true : false);

            CDataManager data = new CDataManager(a_data);

            CLogParamDlg dlgChoice = new CLogParamDlg();

            dlgChoice.m_bCoil = bIsCoil;


            data.InitIterator();
            String strChoice = data.ExtractString();
            String strDefaultChoice = data.ExtractString();

            // The dirty item only moves the iterator; the online mode replaces it.
            bool isDirty = ((data.ExtractInt() == 0)  ? (false) : (true));

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            isDirty = appRemote.isOnlineMode;

            int variableId = data.ExtractInt();
            string strSubTitle = data.ExtractString();
            if (isDirty)
            {
                return CSimpleEditActionResult.Processed;
            }


            int nCnt = data.GetCount();
            // The first five items are not pairs, and the remaining count must be even for the
            // loop to reach zero.
            nCnt -= 5;
            string tmpKey, tmpText;
            bool wasSet = false;
            while (nCnt != 0)
            {
                tmpKey = data.ExtractString();
                tmpText = data.ExtractString();
                try
                {
                    // An existing key is removed first, so a repeated key replaces the earlier
                    // text instead of throwing.
                    if (dlgChoice.m_dataMap.ContainsKey(tmpKey)) dlgChoice.m_dataMap.Remove(tmpKey); // if resources are added dynamically, a duplicated key would fatal-fail the DLL

                    dlgChoice.m_dataMap.Add(tmpKey, tmpText);
                    if (String.Compare(tmpText, strChoice) == 0)
                    {
                        wasSet = true;
                    }
                }
                catch (ArgumentException ex)
                {
                }
                nCnt -= 2;
            }

            if (!wasSet)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric choice.
                int strValue = Convert.ToInt32(strChoice);

                if (strValue > 0 && strValue < 10000 && !bIsCoil)
                {
                    strValue += 40000;
                    strChoice = String.Format("{0}", strValue);
                }
            }
            dlgChoice.m_strChoice = String.Format("{0}", strChoice);
            dlgChoice.m_strText = String.Format("{0}", strSubTitle);
            bool? tmpShowDlg = dlgChoice.ShowDialog();
            if ((tmpShowDlg == true) ? tmpShowDlg.HasValue : false)
            {
                // User selected an item

                strChoice = String.Format("{0}", dlgChoice.m_strChoice);
            }

            data.InitIterator();
            data.AddString(strChoice, 2, 0);
            return CSimpleEditActionResult.Processed;
        }

        /// <summary>
        /// Display conversion for the log channel: returns the key of the pair whose text equals
        /// the value. Without a match, a numeric value from 1 to 9999 gets 40000 added for
        /// non-coils, so 17 becomes "40017", and other numbers are shown as they are. Coils are
        /// recognised by the id of item 1. A non-numeric value throws inside the try: a message box
        /// is shown and Value stays unset.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bIsCoil = (((a_data[1] as IBaseParameter).id > 2360) ? true : false);

            CDataManager data = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex;
            try
            {
                data.InitIterator();
                string value = data.ExtractString();
                ITreeItem temp = data.GetItem();
                String strTemp = value + ", ";

                int nListCount = data.GetCount();
                strTemp = strTemp + nListCount.ToString() + ", ";

                // Skips the value item and the one after it; the pairs follow.
                nListCount -= 2;
                string checkValue = string.Empty;
                string strKey = string.Empty, strValue = string.Empty;
                bool lbValidValue = false;
                while (nListCount >= 2)
                {
                    strKey = data.ExtractString();
                    strValue = data.ExtractString();

                    strTemp = strTemp + "(" + strKey + ", " + strValue + "), ";
                    checkValue = strValue;
                    if (String.Compare(checkValue, value) == 0)
                    {
                        lbValidValue = true;
                        break;
                    }
                    nListCount -= 2;
                }

                if (lbValidValue)
                {
                    result.Value = strKey;
                }
                else
                {
                    int nWert = Convert.ToInt32(value);

                    if (nWert > 0 && nWert < 10000 && !bIsCoil)
                    {
                        nWert += 40000;
                        result.Value = String.Format("{0}", nWert);
                    }
                    else
                    {
                        result.Value = String.Format("{0}", nWert);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Reverse lookup: returns the text of the pair whose key equals the value, or the value
        /// unchanged; the 40000 offset added for display is not removed here. The item count must
        /// be odd for the loop to reach zero.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            string value = data.ExtractString();

            int nListCount = data.GetCount();

            nListCount--;     //need 2 values: e.g. 16 16

            string strKey = string.Empty, strValue = String.Empty;
            string checkValue = strValue;
            bool lbValidValue = false;
            while (nListCount != 0)
            {
                strKey = data.ExtractString();
                strValue = data.ExtractString();

                checkValue = strKey;
                if (String.Compare(checkValue, value) == 0)
                {
                    lbValidValue = true;
                    break;
                }
                nListCount -= 2;
            }

            if (lbValidValue)
            {
                value = strValue;
            }
            return value;
        }

        /// <summary>
        /// Sorts the ten log channel values in items 0 to 9 in ascending order and writes them
        /// back. Item 10 then receives a 40-digit hex string built from the sorted values with the
        /// two bytes of each value swapped: sorted values 0x0012 and 0x1234 produce "1200" and
        /// "3412", in that order.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager data = new CDataManager(a_data);
            int newInt;
            ushort[] sortArray = new ushort[10]; // Dieses Array speichert die Werte für CO12...CO21

            data.InitIterator();
            for (int i = 0; i < sortArray.Length; i++)
            {
                // The cast keeps the low 16 bits, so 70000 becomes 4464.
                sortArray[i] = (ushort)data.ExtractInt(); // Die Werte des LogArray-Feldes speichern  
            }

            // Ascending order, so zeros come first.
            Array.Sort(sortArray); // Die Werte werden der Größe nach geordnet, das kleinste Element nach vorn, das größte nach hinten
            data.MoveIterator(-10); // Iterator muss 10 positionen zurück um wieder die ersten 10 Positionen im LogArray zu treffen

            string zielString = string.Empty; // Zielstring für die spätere Ausgabe in CO_LOG
            string teilString = string.Empty; // Teil welcher aller 10 ausgelesenen Werte aus CO12...CO21 später Kommentarfeld verwendet werden

            for (int k = 0; k < sortArray.Length; k++)
            {
                newInt = sortArray[k];
                // Swaps the low and high byte: 0x1234 becomes 0x3412.
                newInt = ((newInt & 0xFF) << 8) | ((newInt & 0xFF00) >> 8); // Die Bits im Byte müssen gedreht werden

                // The sorted value itself, not the swapped one, goes back into the item.
                data.AddString((int)sortArray[k], 2, 0); // Das geordnete LogArray-Feld wiedr zurückschreiben

                teilString = string.Format("{0:X4}", newInt);
                zielString += teilString;                                               // Daraus wird der Hex-String aus den sortierten 10 CO_LOG-Werten für die Ausgabe
            }

            data.AddString(zielString, 2, 0);



            return true;
        }

        /// <summary>
        /// Inverse of PostEditLogValue_200. The hex string in item 0 is split into bytes, each pair
        /// is read low byte first, and the values are written into the following items, so "3412"
        /// gives 0x1234. Finally the string itself is written back into item 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            int ind;
            byte[] localDummy = new byte[20]; // Array für die 10 CO_LOG-Werte im Hexcode 

            char[] cDelimiters = new char[3];

            CDataManager data = new CDataManager(a_data);
            data.InitIterator();


            string strBuffer = data.ExtractString(); // Es wird ein String vom Bus geholt
            int nLength = localDummy.Length;
            // Filled with 255 first, but only bytes parsed from the string are used below.
            Utility.FillArray1<byte>(localDummy, 255);
            // A string longer than 40 hex digits would overflow the 20-byte array and throw.
            int nStrLength = (strBuffer.Length / 2); // die gelesenen Werte in 4-Elemente-Byte zerlegen, da der Wert im wHx-Code vorliegt 
            for (ind = 0; ind < nStrLength; ind++) // Für jede Zahl im String wird localDummy die zugehörige Hex-Zahl zugeordnet
            {
                String strTemp = strBuffer.Substring(ind * 2, 2);
                localDummy[ind] = Convert.ToByte(strTemp, 16);
            }

            // update the intern array dependend on edit
            for (ind = 0; ind < nStrLength / 2; ind++)  // Von localDummy wird der aktuallisierte Wert übergeben
            {
                // The shift binds tighter than the OR, so this is low | (high << 8); with an odd
                // number of bytes the last byte is not used.
                data.AddString(Convert.ToUInt16(localDummy[ind * 2] | localDummy[ind * 2 + 1] << 8), 2, 0); //adding in processed handling powers
            }

            data.InitIterator();
            // no back conversion in _LOG editing dialog 
            data.AddString(strBuffer, 0, 1);

            return true;
        }

        #endregion // ParameterModification

        #region PostRead_CheckActionItems


        /// <summary>
        /// Checks the device id against 5576. Values below 200 are taken as hex digits and read
        /// again as decimal plus 5500: 118 is hex 76, which gives 5576. A match returns true.
        /// Otherwise, in the memory-module test action, offline, and with a protocol not named
        /// "Speichermodul", a dialog decides: Cancel returns true and the other button false. In
        /// every other case a warning is shown and false is returned.
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            string strCompleteMessage, strMessageNum;
            strCompleteMessage = strMessageNum = string.Empty;


            int nIDAnlage;
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            nIDAnlage = data.ExtractInt();
            string typeName = data.ExtractString();

            if (nIDAnlage < 200)
            {
                string strTemp = nIDAnlage.ToString("X");
                // Int32.Parse throws when the hex text contains letters, as for 171, which is AB.
                nIDAnlage = Int32.Parse(strTemp) + 5500;
            }

            IOperatingMode oInfo = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");

            TTV4Action act = oInfo.getAction();
            bool bMemorizingModuleTest;

            bMemorizingModuleTest = (0x800 & (int)act) != 0;    // Gucken, ob es das Speichermodul-Testmodell ist

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

            bool bKernelIstOnline = appRemote.isOnlineMode;

            Int32 dataBaseIdx = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // True when the name of the active protocol differs from "Speichermodul".
            bool protokollIsMemModule = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[dataBaseIdx].protocolName != "Speichermodul";

            if (nIDAnlage == 5576)
            {
                return true;
            }
            else if (bMemorizingModuleTest & protokollIsMemModule && !bKernelIstOnline)
            {
                try
                {
                    CWPFLanguageResourceManager oLang = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    oLang.setLanguage(a_applicationInfo.language);

                    if (CMessageBox.Show(
                        oLang.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                        oLang.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                        a_applicationInfo.applicationTitle,
                        new string[] { oLang.getString("strContinueButton"), oLang.getString("strCancelButton")},
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Cancel)
                        return (CSimpleActionResult)true;

                    else
                        return (CSimpleActionResult)false;   // Vorerst das richtige Protokoll laden, noch nicht den gewünschten Bus anzeigen
                }
                catch (Exception ex)
                {
                    // A failure while showing the dialog returns false, as the second button does.
                    return (CSimpleActionResult)false;
                }
            }
            else
            {
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strCompleteMessage);

                // Format arguments: {0} is the type name, {1} the converted id and {2} the
                // expected 5576.
                strMessageNum = String.Format(strCompleteMessage, typeName, nIDAnlage, 5576);


                CMessageBox.Show(strMessageNum, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (CSimpleActionResult)false;
            }
        }

        // ----------------------------
        // Parameter mit Converter
        // ----------------------------

        #region PostRead_CheckConverterItems

        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            // For parameter 216, the text after the first ".." in the second item is written into
            // item 0: "20..120" becomes "120". A text without ".." or any other parameter leaves
            // the items unchanged.
            int iParameter;
            CDataManager data = new CDataManager(a_data);
            data.InitIterator();
            iParameter = data.ExtractInt();
            string strTemp = data.ExtractString();

            if (iParameter == 216)
            {
                int iTablePos = strTemp.IndexOf("..");
                if (iTablePos != -1)
                {
                    string Ablstr = strTemp.Substring(iTablePos + 2);
                    data.InitIterator();
                    data.AddString(Ablstr, 0, 16389);
                }

            }

            return true;
        }
        #endregion //Parameter mit Converter

        // ---------------------
        // Parameter mit Descisions abhängig von EE-Adresse
        // ---------------------

        #region PostRead_CheckDecisionItems

        #endregion // Parameter mit Descisions abhängig von EE-Adresse

        #endregion PostRead_CheckActionItems

        #region Konvertierungen

        /// <summary>Lässt beim Deserialisieren nur die angegebenen Typen zu.</summary>
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            /// <summary>
            /// Exact types only: Array.IndexOf compares Type objects, so a derived type or a
            /// generic type with other arguments is refused.
            /// </summary>
            private readonly Type[] m_aErlaubteTypen;

            public ErlaubteTypenBinder(params Type[] aErlaubteTypen)
            {
                m_aErlaubteTypen = aErlaubteTypen;
            }

            /// <summary>
            /// Resolves the assembly-qualified name without throwing. An unknown or unlisted type
            /// throws SerializationException, which both readers below catch and turn into a
            /// failure result.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type oTyp = Type.GetType(typeName + ", " + assemblyName, false);
                if (oTyp == null || Array.IndexOf(m_aErlaubteTypen, oTyp) < 0)
                    throw new SerializationException("Typ nicht erlaubt: " + typeName);
                return oTyp;
            }
        }

        /// <summary>
        /// Reads the memory image left by the communication component. The file only counts if it
        /// was written less than 70 seconds ago; an older file gives ZeitstempelFehlerhaft with a
        /// null image, and a missing file gives SonstigerFehler with a null image
        /// and type Direktverbindung.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // Fixed file below the local application data folder, where the communication side
            // leaves its image.
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
            SpeicherabbildRegler Ergebnis;
            Ergebnis.nAbbildTyp = TypDatenabbild.Direktverbindung;
            Ergebnis.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] abData = null;
            Ergebnis.anSpeicherabbild = abData;

            if (File.Exists(strPath))
            {
                FileInfo fiTemp = new FileInfo(strPath);
                DateTime dtTemp = fiTemp.LastWriteTime;
                DateTime dtNow = DateTime.Now;
                // Age is measured from the last write time in local time; 70 seconds or more
                // counts as stale.
                if ((dtNow - dtTemp).TotalSeconds < 70)
                {
                    abData = new byte[4096 + 1];
                    // FileMode.Open throws if the file disappears after the existence check, and
                    // that exception is not caught here.
                    FileStream fs = new FileStream(strPath, FileMode.Open);
                    try
                    {
                        //4096 Byte: Speichermodul klein

                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        binaryFormatter.Binder = new ErlaubteTypenBinder(typeof(byte[]));
                        abData = (byte[])binaryFormatter.Deserialize(fs);
                        // The first byte is the image type: 0, 1 and 2 map to the enum, and other
                        // values keep Direktverbindung.
                        switch (abData[0])
                        {
                            case 0: Ergebnis.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1: Ergebnis.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2: Ergebnis.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }

                        Ergebnis.anSpeicherabbild = new byte[4096];
                        // Everything after the type byte is copied. A payload of 4097 bytes fills
                        // the array exactly, a shorter one leaves zeros at the end, and a longer
                        // one makes BlockCopy throw ArgumentException, which is not caught here.
                        Buffer.BlockCopy(abData, 1, Ergebnis.anSpeicherabbild, 0, abData.Length - 1);
                    }
                    catch (System.Runtime.Serialization.SerializationException ex)
                    {
                        // Only a SerializationException, including a type refused by the binder,
                        // becomes SonstigerFehler; the image stays null.
                        Ergebnis.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        // Closed in every case, also when an exception leaves the method.
                        fs.Close();
                    }
                   
                }
                else
                {
                    Ergebnis.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                Ergebnis.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }

            

            return Ergebnis;
        }

        /// <summary>
        /// Saves m_dKonvertierungen as Konvertierungen.bin in a folder below local application
        /// data, creating the folder first. FileMode.Create replaces any earlier file. Only a
        /// SerializationException gives false; IO errors reach the caller.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bRet = true;

            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!Directory.Exists(strPath))
                Directory.CreateDirectory(strPath);

            strPath = System.IO.Path.Combine(strPath, "Konvertierungen.bin");

            FileStream fs = new FileStream(strPath, FileMode.Create);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            try
            {
                binaryFormatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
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
        /// Loads the saved conversions. It starts from an empty dictionary, so a missing file gives
        /// an empty map and true. A file the binder refuses, or that cannot be deserialized, sets
        /// the map to null and returns false, so callers that iterate the map must check for null.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bRet = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";

            if (File.Exists(strPath))
            {

                FileStream fs = new FileStream(strPath, FileMode.Open);

                try
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    // A serialized Dictionary<int, byte> also carries its entries as a
                    // KeyValuePair array and its comparer, so those types must be allowed for the
                    // dictionary to load.
                    binaryFormatter.Binder = new ErlaubteTypenBinder(
                        typeof(Dictionary<int, byte>),
                        typeof(KeyValuePair<int, byte>),
                        typeof(KeyValuePair<int, byte>[]),
                        EqualityComparer<int>.Default.GetType());
                    m_dKonvertierungen = (Dictionary<int, byte>)binaryFormatter.Deserialize(fs);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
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
        /// Compares the images before and after conversion byte by byte over the length of the
        /// first, skipping offsets 512 to 749 as well as 608, 1578 and 355 to 358. Every other
        /// differing byte is recorded in m_dKonvertierungen with its converted value, the map is
        /// saved on every call, and true means nothing was recorded. If only 1578 differs, the
        /// result is true with an empty map; if byte 1000 changes from 3 to 7, it is false with the
        /// entry (1000, 7). The second array must be at least as long as the first.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bRet = true;

            // Cleared rather than replaced when it exists, so references held elsewhere see the
            // new content.
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (!(i >= 512 && i <= 749))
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
                                bRet = false;
                                m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                                break;
                        }
                    }
                }
            }

            // Saved even when nothing differs, so an empty map replaces an older file.
            KonvertierungenSichern();

            return bRet;
        }

        /// <summary>
        /// Applies the recorded conversions to the tree: the image is built from the list, each
        /// recorded byte overwrites its offset, and the parameters are read back into the list.
        /// m_dKonvertierungen must not be null, as it is after a refused load.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild oTemp = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, oTemp, m_dbSPPTabelle);

            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> elem = m_dKonvertierungen.ElementAt(i);
                oTemp.aDatentraegerabbild[elem.Key] = elem.Value;
            }
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, oTemp, m_dbSPPTabelle);     //Parameter neu schreiben
        }

        /// <summary>
        /// Reads an old parameter database and returns its readable or writable parameters in tree
        /// order. Parameters come from _PARAMETER elements, keyed by ID, and a repeated ID makes
        /// Add throw. The nodes under _TREE220 form a chain through Next_x0020_ID, starting at the
        /// node whose ID is "0". Each node that points into _PARAMETER, has READ or WRITE not
        /// empty, and names a parameter with a non-empty communication item adds that parameter.
        /// </summary>
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(String sPath)
        {
            List<CommonFunctions.ParameterEntry> rt = new List<CommonFunctions.ParameterEntry>();
            Dictionary<String, CommonFunctions.ParameterEntry> parameterDict = new Dictionary<string, CommonFunctions.ParameterEntry>();

            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();

            //working with "_PARAMETER" is as it should be as the models database doesn't do weird directory stupidities
            XPathNodeIterator iter = nav.Select("/*/_PARAMETER");
            while (iter.MoveNext())
            {
                CommonFunctions.ParameterEntry tmpParam = new CommonFunctions.ParameterEntry();
                XPathNodeIterator children = iter.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (String.Compare(children.Current.Name, "_SDC_KTSPP_240") == 0)
                        tmpParam.communicationItem = children.Current.Value;
                    else if (String.Compare(children.Current.Name, "NameD") == 0)
                        tmpParam.name = children.Current.Value;
                    else if (String.Compare(children.Current.Name, "ID") == 0)
                        tmpParam.Id = children.Current.Value;
                }
                // Every parameter element needs a distinct ID.
                parameterDict.Add(tmpParam.Id, tmpParam);
            }

            List<CMain.TreeItemStruct> treeItems = new List<CMain.TreeItemStruct>();

            //Now populate treelist to get sorted list
            doc = new XPathDocument(sPath);
            nav = doc.CreateNavigator();

            iter = nav.Select("/*/_TREE220");
            while (iter.MoveNext())
            {
                CMain.TreeItemStruct tmpParam = new CMain.TreeItemStruct();
                XPathNodeIterator children = iter.Current.SelectChildren(XPathNodeType.Element);

                while (children.MoveNext())
                {
                    if (String.Compare(children.Current.Name, "ID") == 0)
                        tmpParam.sId = children.Current.Value;

                    if (String.Compare(children.Current.Name, "Item_x0020_ID") == 0)
                        tmpParam.sItemId = children.Current.Value;

                    if (String.Compare(children.Current.Name, "Next_x0020_ID") == 0)
                        tmpParam.sNextId = children.Current.Value;

                    if (String.Compare(children.Current.Name, "From_x0020_Table") == 0)
                        tmpParam.sFromTable = children.Current.Value;

                    if (String.Compare(children.Current.Name, "READ") == 0)
                        tmpParam.sRead = children.Current.Value;

                    if (String.Compare(children.Current.Name, "WRITE") == 0)
                        tmpParam.sWrite = children.Current.Value;

                }
                treeItems.Add(tmpParam);
            }

            CMain.TreeItemStruct currentTi2 = new CMain.TreeItemStruct();
            GetTreeItem("0", treeItems, out currentTi2);
            // The walk ends when a node has no Next_x0020_ID element; the chain must end, since
            // next ids that form a loop would never finish.
            while (currentTi2.sNextId != null)
            {
                if (currentTi2.sFromTable == "_PARAMETER")
                {
                    // A missing READ or WRITE element leaves null, which differs from "" and so
                    // also passes this test. The node's Item_x0020_ID must name an existing
                    // parameter, or the dictionary lookup below throws KeyNotFoundException.
                    if (currentTi2.sRead != "" || currentTi2.sWrite != "")
                    {
                        //only subset of parameter (not FB not monitor data)
                        if (parameterDict[currentTi2.sItemId].communicationItem != "" && parameterDict[currentTi2.sItemId].communicationItem != null)
                        {
                            rt.Add(parameterDict[currentTi2.sItemId]);
                        }
                    }
                }
                GetTreeItem(currentTi2.sNextId, treeItems, out currentTi2);
            }

            return rt;
        }

        /// <summary>
        /// Linear search for the first node with the given ID. When none matches, it returns false
        /// and a newly constructed TreeItemStruct; the caller ignores the return value and
        /// continues with that item.
        /// </summary>
        private static Boolean GetTreeItem(String sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct element in listTreeItems)
            {
                if (element.sId == sID)
                {
                    stFoundItem = element;
                    return true;
                }
            }
            CMain.TreeItemStruct tmpTi = new CMain.TreeItemStruct();
            stFoundItem = tmpTi;
            return false;
        }

        #endregion
    }
}
