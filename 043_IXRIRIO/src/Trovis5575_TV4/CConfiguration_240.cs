using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
/****************************************/
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.GalvaVio; //GalvaVio
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
/****************************************/
namespace IXRIRIO.Trovis5575_TV4
{
    /// <summary>
    /// Every member is static, so each field below is shared by every tree and every hook call in
    /// the process.
    /// </summary>
    public static class CConfiguration_240 
    {
        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen. AllesOK means a recent file was deserialized,
        /// ZeitstempelFehlerhaft means the file is 70 seconds old or older, and SonstigerFehler
        /// means the file is missing or failed to deserialize. Callers only tell AllesOK apart from
        /// the other two.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft = 1,
            SonstigerFehler = 2
        }

        /// <summary>
        /// Chosen from the first byte of the image file: 0, 1 and 2 select these members in order,
        /// and any other byte keeps the preset Direktverbindung. UpdateAfterUpload_200 merges
        /// cold-start bytes into the image only for the two memory-module types.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0x00,
            SpeichermodulGross = 0x01,
            Direktverbindung = 0x02
        }

        /// <summary>
        /// Returned by DatenabbildVonDateiAuslesen. anSpeicherabbild holds a 0x1000-byte image only
        /// when enStatus is AllesOK and is null for every other status, so callers must test the
        /// status before touching the array.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// SPPDictionaryErzeugen looks for this database file in the parent of the module
        /// directory, not in the module directory itself.
        /// </summary>
        public static String m_strDataBase = "KTSPP5575.xml";
        public static String m_strTable = "SSP_SPP_5575_240";
        /// <summary>
        /// Time of the last online group read in PreReadDirectoryOnline. DateTime.MinValue makes
        /// the first online call always pass the 60-second gap test.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// Handshake between hooks. Anlage_Aendern, FB_Aendern, FB_Parameter_Aendern,
        /// PA_Parameter_Aendern and several UpdateAfterUpload_200 paths set it false after
        /// importing freshly computed interlocks. The next general pass then skips recomputing once
        /// and sets it back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Once true, PreReadDirectoryOnline no longer asks the user and reuses the stored
        /// m_bConversionOnline answer. No code shown here sets it back to false.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Decides whether PreReadDirectoryOnline adopts the version-converted image. Both readers
        /// of the image file force it false when the file could not be read.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP entries keyed by the integer SPP_ID. SPPDictionaryErzeugen rebuilds it from scratch,
        /// and it is passed to every generate, import and single-value copy call on an image.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps an image byte position to the SPP IDs stored there. Several IDs can share one
        /// position; they are kept in file order.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Maps byte offset to converted value for each byte where the last AbbilderVergleichen
        /// found a difference. KonvertierungenSichern writes it to disk, KonvertierungenLaden
        /// restores it and KonvertierungenDurchfuehrenOnlineModus replays it. A new-device action
        /// in UpdateAfterUpload_200 resets it to null.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Per-id default values, filled completely on the first GetDefaultValue call and then
        /// reused for every later id, whichever list that later call passes.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Dictionary zur Definition fester default-Werte, wenn der default aus der Modulversion nicht 
        /// wie gewünscht funktioniert.
        /// Wird in <see cref="GetDefaultValue"/> abgefragt.
        /// Key: ParameterID ; Value: default für den Parameter
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
        {
            { 10018, "10" },
            { 10020, "50" },
            { 10021, "10" },
            { 10023, "50" },
            { 10024, "10" },
            { 10026, "50" }
        };

        /// <summary>
        /// Toggles on each LoadFile action in UpdateAfterUpload_200. False means the next call is
        /// the first pass, which plants the format marker; true means the next call is the second
        /// pass, which evaluates the loaded file.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set during the second LoadFile pass when the marker item still holds "10". It selects
        /// the path that rebuilds the image from the old tree layout and the old SPP table.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Lässt beim Deserialisieren nur die erwarteten Typen zu.
        /// </summary>
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            /// <summary>
            /// The binder accepts exactly these types: the byte array of the image file, and the
            /// parts a serialized Dictionary&lt;int, byte&gt; contains, namely its key/value pair
            /// type, the pair array and the default int comparer.
            /// </summary>
            private static readonly Type[] s_erlaubteTypen =
            {
                typeof(byte[]),
                typeof(Dictionary<int, byte>),
                typeof(KeyValuePair<int, byte>),
                typeof(KeyValuePair<int, byte>[]),
                EqualityComparer<int>.Default.GetType()
            };

            /// <summary>
            /// Compares only the full type name and ignores assemblyName, returning the first
            /// listed type with that name. Any other name throws SerializationException;
            /// DatenabbildVonDateiAuslesen and KonvertierungenLaden catch it and report failure.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type typ in s_erlaubteTypen)
                {
                    if (typ.FullName == typeName)
                        return typ;
                }
                throw new SerializationException("Unerlaubter Typ: " + typeName);
            }
        }

        /// <summary>
        /// Builds m_dbSPPTabelle and m_dbEEAdrSPPIds from every SSP_SPP_5575_240 element of the
        /// database XML. Child elements are matched by exact, case-sensitive name, and unknown ones
        /// fall into the empty else branch. Nothing is caught here. An entry without Typ_SPP fails
        /// at the colon split, a non-numeric Position or SPP_ID throws during conversion, and a
        /// repeated SPP_ID makes Dictionary.Add throw.
        /// </summary>
        private static void SPPDictionaryErzeugen(String sPath)
        {
            // Appending "\..\" to the module directory moves the lookup one level up. For example,
            // C:\X\Mod reads C:\X\Mod\..\KTSPP5575.xml, which is C:\X\KTSPP5575.xml.
            String FullPath = sPath + "\\..\\";
            System.Xml.XPath.XPathDocument xmlDoc = new System.Xml.XPath.XPathDocument(FullPath+m_strDataBase);
            System.Xml.XPath.XPathNavigator nav = xmlDoc.CreateNavigator();
            System.Xml.XPath.XPathNodeIterator selection = nav.Select("/_KTSPP5575/SSP_SPP_5575_240");
            // Both tables are replaced rather than merged, so calling this again drops every
            // earlier entry.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, System.Collections.Generic.List<int>>();
            while (selection.MoveNext()) // go to next node/element
            {
                DB_ENTRY stEntry = new DB_ENTRY();
                System.Xml.XPath.XPathNodeIterator dev = selection.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);
                while (dev.MoveNext())
                {
                    if (string.Compare(dev.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 and Convert.ToBoolean throw when the element text is not
                        // an integer, or not "True" or "False" in any letter case.
                        stEntry.nPos = Convert.ToInt32(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Typ_SPP") == 0)
                    {
                        stEntry.strType = dev.Current.Value;
                    }
                    else if (string.Compare(dev.Current.Name, "Online-Read") == 0)
                    {
                        stEntry.bOnlineRead = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Offline-Read") == 0)
                    {
                        stEntry.bOfflineRead = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Online-Write") == 0)
                    {
                        stEntry.bOnlineWrite = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Offline-Write") == 0)
                    {
                        stEntry.bOfflineWrite = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Online-Reset") == 0)
                    {
                        stEntry.bOnlineReset = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "SPP_ID") == 0)
                    {
                        stEntry.strSPP_ID = dev.Current.Value;
                    }
                    else if (string.Compare(dev.Current.Name, "ID") == 0)
                    {
                        stEntry.strID = dev.Current.Value;
                    }
                    else
                    {
                    }
                }
                // Splits the type at its first colon. "A:B:C" gives strType "A" and strSubType
                // "B:C"; a type without a colon gets the empty subtype.
                int nIndex = stEntry.strType.IndexOf(':');
                if (nIndex == -1)
                {
                    stEntry.strSubType = "";
                }
                else
                {
                    stEntry.strSubType = stEntry.strType.Substring(nIndex + 1);
                    stEntry.strType = stEntry.strType.Substring(0, nIndex);
                }
                m_dbSPPTabelle.Add(Convert.ToInt32(stEntry.strSPP_ID), stEntry);

                //"Position" als Key in Dictionary (Position = Byte im Abbild an dem der Wert des Parameters steht)
                if (m_dbEEAdrSPPIds.ContainsKey(stEntry.nPos))
                {
                    // The first ID at a position creates a one-element list; every later ID for
                    // that position is appended to it.
                    m_dbEEAdrSPPIds[stEntry.nPos].Add(int.Parse(stEntry.strSPP_ID));
                }
                else
                {
                    List<int> sppList = new List<int>();
                    sppList.Add(int.Parse(stEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(stEntry.nPos, sppList);
                }
            }
        }

        /// <summary>
        /// Parses the same element layout as SPPDictionaryErzeugen, but from the exact file path
        /// given. It keys entries by the SPP_ID text and returns a new dictionary without touching
        /// the static tables or building a position index. A repeated SPP_ID string makes
        /// Dictionary.Add throw. UpdateAfterUpload_200 uses it for the bundled old table when a
        /// loaded 422-format file has version 200 or higher.
        /// </summary>
        private static Dictionary<String, DB_ENTRY> AltesSPPDictionaryErzeugen(String sPath)
        {
            // The XPath query is fixed, so the file must use the same root and element names as
            // the current database.
            System.Xml.XPath.XPathDocument xmlDoc = new System.Xml.XPath.XPathDocument(sPath);
            System.Xml.XPath.XPathNavigator nav = xmlDoc.CreateNavigator();
            System.Xml.XPath.XPathNodeIterator selection = nav.Select("/_KTSPP5575/SSP_SPP_5575_240");
            Dictionary<String, DB_ENTRY> tmpSPPDict = new Dictionary<string, DB_ENTRY>();
            while (selection.MoveNext()) // go to next node/element
            {
                DB_ENTRY stEntry = new DB_ENTRY();
                System.Xml.XPath.XPathNodeIterator dev = selection.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);
                while (dev.MoveNext())
                {
                    if (string.Compare(dev.Current.Name, "Position") == 0)
                    {
                        stEntry.nPos = Convert.ToInt32(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Typ_SPP") == 0)
                    {
                        stEntry.strType = dev.Current.Value;
                    }
                    else if (string.Compare(dev.Current.Name, "Online-Read") == 0)
                    {
                        stEntry.bOnlineRead = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Offline-Read") == 0)
                    {
                        stEntry.bOfflineRead = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Online-Write") == 0)
                    {
                        stEntry.bOnlineWrite = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Offline-Write") == 0)
                    {
                        stEntry.bOfflineWrite = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "Online-Reset") == 0)
                    {
                        stEntry.bOnlineReset = Convert.ToBoolean(dev.Current.Value);
                    }
                    else if (string.Compare(dev.Current.Name, "SPP_ID") == 0)
                    {
                        stEntry.strSPP_ID = dev.Current.Value;
                    }
                    else if (string.Compare(dev.Current.Name, "ID") == 0)
                    {
                        stEntry.strID = dev.Current.Value;
                    }
                    else
                    {
                    }
                }
                int nIndex = stEntry.strType.IndexOf(':');
                if (nIndex == -1)
                {
                    stEntry.strSubType = "";
                }
                else
                {
                    stEntry.strSubType = stEntry.strType.Substring(nIndex + 1);
                    stEntry.strType = stEntry.strType.Substring(0, nIndex);
                }
                tmpSPPDict.Add(stEntry.strSPP_ID, stEntry);
            }
            return tmpSPPDict;
        }
        /// <summary>
        /// Input der Eingaben des Anwenders im Baum (Anlagenart)
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                String sUL = String.Format("{0:d}", CGlobals.g_iUserLevel);

                CDataManager cdm = new CDataManager(a_data);

                CObject5579_210 co = new CObject5579_210();
                co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

                co.ExtractCommonData(ref cdm);
                // Presets are loaded only when the plant number actually changed, so running the
                // hook again with the same number skips this step. A number without a case is
                // traced divided by ten: 25 appears as "unbekannte Anlage(2.50)", and no preset is
                // applied.
                if (co.conf.anlagen_nummer_intern != co.conf.anlagen_nummer_vorherige)
                {
                    switch (co.conf.anlagen_nummer_intern)
                    {
                        case 10: co.anlagen_vorgabe_10(); break;
                        case 11: co.anlagen_vorgabe_11(); break;
                        case 12: co.anlagen_vorgabe_12(); break;
                        case 13: co.anlagen_vorgabe_13(); break;
                        case 15: co.anlagen_vorgabe_15(); break;
                        case 16: co.anlagen_vorgabe_16(); break;
                        case 19: co.anlagen_vorgabe_19(); break;
                        case 20: co.anlagen_vorgabe_20(); break;
                        case 21: co.anlagen_vorgabe_21(); break;
                        case 22: co.anlagen_vorgabe_22(); break;
                        case 23: co.anlagen_vorgabe_23(); break;
                        case 30: co.anlagen_vorgabe_30(); break;
                        case 31: co.anlagen_vorgabe_31(); break;
                        case 32: co.anlagen_vorgabe_32(); break;
                        case 33: co.anlagen_vorgabe_33(); break;
                        case 35: co.anlagen_vorgabe_35(); break;
                        case 40: co.anlagen_vorgabe_40(); break;
                        case 41: co.anlagen_vorgabe_41(); break;
                        case 45: co.anlagen_vorgabe_45(); break;
                        case 100: co.anlagen_vorgabe_100(); break;
                        case 101: co.anlagen_vorgabe_101(); break;
                        case 110: co.anlagen_vorgabe_110(); break;
                        case 111: co.anlagen_vorgabe_111(); break;
                        case 112: co.anlagen_vorgabe_112(); break;
                        case 116: co.anlagen_vorgabe_116(); break;
                        case 119: co.anlagen_vorgabe_119(); break;
                        default: Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", co.conf.anlagen_nummer_intern / 10.0));
                            break;
                    }
                }
                // SetzeAnlagenFunktionsweise runs only in this hook; PostReadAnlage_200 goes
                // straight to setup_co_daten and setup_pa_daten.
                co.SetzeAnlagenFunktionsweise();
                co.setup_co_daten();
                co.setup_pa_daten();

                co.UpdateCommonData(ref cdm);

                // Copies 166 items into the 166 slots that follow them. The offsets only balance
                // if each Extract and Add call moves the cursor one item. The extract at item i
                // leaves the cursor at i+1, the move reaches i+166, AddString writes there and
                // steps to i+167, and moving back 166 returns to i+1. So item 0 lands in item 166,
                // and item 165 lands in item 331.
                for (int i = 0; i < 166; i++)
                {
                    String str = cdm.ExtractString();
                    cdm.MoveIterator(165); // Preview
                    cdm.AddString(str, 0, 0x2);
                    cdm.MoveIterator(-166);
                }
                // Same forward copy for the next 90 configuration items: item k of the block goes
                // to item k+90 with the same AddString arguments.
                co.UpdateConfData(ref cdm);
                for (int i = 0; i < 90; i++)
                {
                    String str = cdm.ExtractString();
                    cdm.MoveIterator(89); // Preview
                    cdm.AddString(str, 0, 0x2);
                    cdm.MoveIterator(-90);
                }
                co.UpdatePA1Data(ref cdm);
                co.UpdatePA2Data(ref cdm);
                co.UpdatePA4Data(ref cdm);
                co.UpdatePA5Data(ref cdm);
                co.UpdateFuehlerData(ref cdm);
                // The user level comes from the item after the sensor data, and UpdateTreeItems
                // continues from the cursor position after it.
                co.m_iUserLevel = cdm.ExtractInt();

                co.UpdateTreeItems(ref cdm);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            // Also returned after a traced exception, so the host treats the edit as accepted
            // either way.
            return true;
        }
        /// <summary>
        /// Methode wird im Baum beim Auslesen eingehängt
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            String sUL = String.Format("{0}", CGlobals.g_iUserLevel);

            CDataManager cdm = new CDataManager(a_data);

            CObject5579_210 co = new CObject5579_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            co.ExtractCommonData(ref cdm);
            if (co.conf.anlagen_nummer_intern != co.conf.anlagen_nummer_vorherige)
            {
                switch (co.conf.anlagen_nummer_intern)
                {
                    case 10: co.anlagen_vorgabe_10(); break;
                    case 11: co.anlagen_vorgabe_11(); break;
                    case 12: co.anlagen_vorgabe_12(); break;
                    case 13: co.anlagen_vorgabe_13(); break;
                    case 15: co.anlagen_vorgabe_15(); break;
                    case 16: co.anlagen_vorgabe_16(); break;
                    case 19: co.anlagen_vorgabe_19(); break;
                    case 20: co.anlagen_vorgabe_20(); break;
                    case 21: co.anlagen_vorgabe_21(); break;
                    case 22: co.anlagen_vorgabe_22(); break;
                    case 23: co.anlagen_vorgabe_23(); break;
                    case 30: co.anlagen_vorgabe_30(); break;
                    case 31: co.anlagen_vorgabe_31(); break;
                    case 32: co.anlagen_vorgabe_32(); break;
                    case 33: co.anlagen_vorgabe_33(); break;
                    case 35: co.anlagen_vorgabe_35(); break;
                    case 40: co.anlagen_vorgabe_40(); break;
                    case 41: co.anlagen_vorgabe_41(); break;
                    case 45: co.anlagen_vorgabe_45(); break;
                    case 100: co.anlagen_vorgabe_100(); break;
                    case 101: co.anlagen_vorgabe_101(); break;
                    case 110: co.anlagen_vorgabe_110(); break;
                    case 111: co.anlagen_vorgabe_111(); break;
                    case 112: co.anlagen_vorgabe_112(); break;
                    case 116: co.anlagen_vorgabe_116(); break;
                    case 119: co.anlagen_vorgabe_119(); break;
                    default: Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", co.conf.anlagen_nummer_intern / 10.0));
                        break;
                }
            }

            // Without SetzeAnlagenFunktionsweise, the CO and PA setup works from whatever
            // ExtractCommonData and the optional preset left in co.
            co.setup_co_daten();
            co.setup_pa_daten();

            co.UpdateCommonData(ref cdm);
            co.UpdateConfData(ref cdm);
            co.UpdatePA1Data(ref cdm);
            co.UpdatePA2Data(ref cdm);
            co.UpdatePA4Data(ref cdm);
            co.UpdatePA5Data(ref cdm);
            co.UpdateFuehlerData(ref cdm);
            // This value is overwritten on the next line, but the read still moves the cursor past
            // the user-level item before UpdateTreeItems. The final level comes from the database.
            co.m_iUserLevel = cdm.ExtractInt();
            co.m_iUserLevel = co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            co.UpdateTreeItems(ref cdm);

            return true;
        }
        /// <summary>
        /// This is the event handler if language changes
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(),
                                    db.language);
        }

        /// <summary>
        /// Refreshes the compressed full image held in parameter 9999. It builds an image from the
        /// tree, lets RENVOTIXGetVerriegelungen compute the interlocks and imports the result so
        /// the tree matches. It then compresses the image together with a header into the
        /// parameter's value. The LoadFile path of UpdateAfterUpload_200 does the reverse when a
        /// loaded file contained only 9999.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(System.Collections.Generic.IList<ITreeItem> a_data, int Ist5575_8)
        {
            // The image always starts empty here, so only values the tree maps through
            // m_dbSPPTabelle reach it before the interlock calculation.
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref abbild, Ist5575_8);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            //zusätzlich interessiert wieder der HeaderTyp im Kopf
            AppDatenaustausch.CompleteAbbildHeader sHeader = new AppDatenaustausch.CompleteAbbildHeader();
            // Header layout: type 5575, firmware version from parameter 2 and low serial word from
            // parameter 3, both cast to UInt16. The hardware version and the high serial word are
            // always zero.
            sHeader.type = 5575;
            sHeader.fwVersion = (UInt16)a_data[0].database.currentParameterTable.parameters[2].intValue;
            sHeader.hwVersion = 0;
            sHeader.serialLo = (UInt16)a_data[0].database.currentParameterTable.parameters[3].intValue;
            sHeader.serialHi = 0;
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(abbild.aDatentraegerabbild, sHeader);
        }

        /// <summary>
        /// Eventhandler nach dem Auslesen
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            // Snapshot taken before any change, so changes made only by this handler can be
            // cleared at the end while changes already pending stay marked.
            bool bWasModified = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();
            //prüfen notwendig, ob Verzeichnis existiert - ansonsten erstellen
            if (!System.IO.Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                System.IO.Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action action;

            bool bVerriegelungenBerechnen = false;
            if (m_dbSPPTabelle == null) SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            try
            {
                System.Diagnostics.Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                IOperatingMode mode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                action = mode.getAction();

                System.Diagnostics.Trace.WriteLine(String.Format("ccccc {0}", action));

                IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                Boolean bOnline = appRemote.isOnlineMode;

                //prüfen ob maximale Anlagennummer 8 ist (bzw. datenbank DIR1dd anlagenart geändert wurde)
                for (int i = 0; i < a_data.Count; i++)
                {
                    if ((a_data[i] is IBaseParameter))
                    {
                        if (((IBaseParameter)a_data[i]).id == 6)
                        {
                            if (((int)a_data[0].parameterFlags & 0x0001) == 1)
                            {
                                if (CMain.Anlagen5575_8.Contains(a_data[i].intValue))
                                {
                                    // A plant number listed in CMain.Anlagen5575_8 sets parameter
                                    // 8 to 1 and keeps the number.
                                    ITreeItem Anlagenart = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];
                                    Anlagenart.intValue = 1;
                                }
                                else
                                {
                                    // Any other plant number is forced to "10", and Anlage_Aendern
                                    // rebuilds the image for that plant and clears
                                    // m_bVerriegelungenBerechnen.
                                    a_data[i].Value = "10";
                                    Anlage_Aendern(a_data, a_applicationInfo, a_delayedOperation);
                                }
                                break;
                            }
                        }
                    }
                }


                if ((int)action == (int)TTV4Action.TV4_ACTION_NEW)
                {
                    // Drops the byte patches of any earlier comparison and stores a cold-start
                    // image built for the variant that CMain.Ist5575_8 reports.
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild ist = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_240.RENVOTIXReglerKaltstart(ref ist, CMain.Ist5575_8(a_applicationInfo));
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(ist.aDatentraegerabbild);
                }

                if (action == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);
                    bool bTest = false;
                    try
                    {
                        // If reading communicationItem of the first item throws, the handler
                        // returns immediately. That skips the offline cold start, the 9999 image,
                        // the language setup and the modified-state cleanup below.
                        if (a_data[0].communicationItem != null)
                        {
                            bTest = false;
                        }
                    }
                    catch (Exception)
                    {
                        bTest = true;

                        return true;
                    }

                    if (!bOnline)
                    {
                        bVerriegelungenBerechnen = true;
                        // An offline tree gets a fresh cold-start image imported into every
                        // parameter the SPP table maps.
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_240.RENVOTIXReglerKaltstart(ref abbild, CMain.Ist5575_8(a_applicationInfo));
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                    }
                }
                else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // The command flag is cleared first, so a later Read or All action without a
                    // new command falls through to the final else branch.
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                    SpeicherabbildRegler strSpeicherabbild = DatenabbildVonDateiAuslesen();

                    int nFWVersionen = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // für regehlhaft Version-Werte passend zurück setzen damit die Konvertierung durchgeführt wird
                    if (strSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK && nFWVersionen < 132)
                    {
                        // Only this one byte is overwritten. A later BitConverter read at offset
                        // 1578 also takes byte 1579, so it yields 131 only when that byte is zero.
                        strSpeicherabbild.anSpeicherabbild[1578] = 131;
                    }
                    // This shares the file's array instead of copying it. When the status is not
                    // AllesOK the array is null, and the else branch below replaces Abbild.
                    Abbild.aDatentraegerabbild = strSpeicherabbild.anSpeicherabbild;
                    if (strSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbildReal = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                        // A direct-connection image is used exactly as read, with no cold-start
                        // merge and no import before conversion.
                        if (strSpeicherabbild.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                        }
                        else
                        {
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild kaltAbbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_240.RENVOTIXReglerKaltstart(ref kaltAbbild, CMain.Ist5575_8(a_applicationInfo));
                            //
                            //Anpassungen zwischen Kalt- und Realabbild machen, um eine 
                            //komplette Konvertierung durchzuführen
                            //
                            List<int> lsp_id_list = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                            // Of the 238 bytes at offsets 512 to 749, a byte whose offset is in
                            // lsp_id_list keeps the device value, and every other byte takes the
                            // cold-start value. So offset 513 keeps the device byte while 516 is
                            // overwritten. AbbilderVergleichen ignores this same range.
                            for (int j = 0; j < 238; j++)
                            {
                                int nAbsIndex = 512;
                                if (!lsp_id_list.Contains(j + nAbsIndex))
                                {
                                    Abbild.aDatentraegerabbild[j + nAbsIndex] = kaltAbbild.aDatentraegerabbild[j + nAbsIndex];
                                }
                            }
                            if (strSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                            {
                            }
                            //
                            //falls Aufspielung Speichermodul (KT2), profitieren wir von den in TV4 berechneten Verriegelungen und 
                            //kopieren den gesamten Bereich in das zu verwendende Abbild, ist zwar nicht notwendigerweise "korrekt" 
                            //(profitieren wir doch vom KT-Zahn, denn die Versionen der SSP-Datenbank für KT2 und KT4 sind immer 
                            //identisch), aber ermöglicht die Übernahme der verriegelten Werte ins aktuelle Abbild.
                            if (strSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // Only small-module images take the 152 cold-start bytes at
                                // offsets 2048 to 2199. Large-module images keep those bytes as
                                // read.
                                Buffer.BlockCopy(kaltAbbild.aDatentraegerabbild, 512 + 1536, Abbild.aDatentraegerabbild, 512 + 1536, 152);
                            }
                            // Copies 1896 bytes (616 + 512 + 768) from offset 2200. That covers
                            // every byte up to 4095, the end of the 0x1000-byte image, and it
                            // applies to both module types.
                            Buffer.BlockCopy(kaltAbbild.aDatentraegerabbild, 512 + 1688, Abbild.aDatentraegerabbild, 512 + 1688, 616 + 512 + 768);
                            // The merged image is imported before the conversion check, so the
                            // tree holds the device values even if the user later declines
                            // conversion.
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                        }
                        //
                        // bei Versionssprung wird Versionskonvertierung aufgerufen
                        //
                        abbildReal.aDatentraegerabbild = Abbild.aDatentraegerabbild;
                        // AbbilderVergleichen compares the converted image with the merged one
                        // byte by byte. It also records and saves every byte that differs outside
                        // its excluded offsets.
                        RENVOTIX_240.RENVOTIXVersionskonvertierung(ref abbildReal, CMain.Ist5575_8(a_applicationInfo));
                        if (AbbilderVergleichen(Abbild.aDatentraegerabbild, abbildReal.aDatentraegerabbild))
                        { }
                        else
                        {
                            ITreeItem iti = a_data[0].database.currentParameterTable.parameters[2];//Versionstabelle
                            // The module version is the default of parameter 2 in hundredths. It
                            // is formatted with en-US so the separator is always a dot: "240"
                            // becomes "2.40". int.Parse throws if the default is not an integer.
                            string strversion = iti.defaultValue;
                            strversion = String.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(strversion) / 100.0);//Versionsnummer Zunächst in Prozessdaten umwandeln
                            //
                            //Text für Bestätigungsmeldung zusammensetzen
                            //
                            String strCompIssueHead = "";
                            String strCompIssueDetail = "";
                            String strYesButton = "";
                            String strNoButton = "";
                            CWPFLanguageResourceManager lrm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strCompIssueHead = lrm.getString("strVersionConversionCompatible"); //Kompatibilitätsproblem übergeordneter Text
                            strCompIssueDetail = lrm.getString("strVersionConversionCompatibleDesc");
                            strYesButton = lrm.getString("strVersionConvertButton");
                            strNoButton = lrm.getString("strCancelButton");

                            // The device version is the UInt16 that BitConverter reads at image
                            // offset 1578, also in hundredths: 131 becomes "1.31".
                            string strGeraeteversion = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", (Convert.ToDouble(BitConverter.ToUInt16(Abbild.aDatentraegerabbild, 1578) / 100.0)));
                            bool bAskUserForConversion = false;
                            // When CMain.SameDecade rejects the pair, the user decides. Only the
                            // first button, the convert button, keeps bAskUserForConversion true.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(Abbild.aDatentraegerabbild, 1578), int.Parse(iti.defaultValue)))
                            {
                                //Fehlerbox in Onlinemodus zeigen, Option: online konvertieren (ab 1.5.4)
                                bAskUserForConversion = true;
                                if (CMessageBox.Show(strCompIssueHead,
                                                    strCompIssueDetail.Replace("$DEVICEVERSION$", strGeraeteversion).Replace("$MODULVERSION$", strversion),
                                                    a_applicationInfo.applicationTitle,
                                                    new string[] { strYesButton, strNoButton },
                                                    MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Button1)
                                {
                                    bAskUserForConversion = false;
                                }
                            }
                            else
                            {
                                // Within the same decade, the image is converted without asking
                                // whenever the two numbers differ at all. For example, 131 against
                                // a module default of 131 leaves the merged image unchanged.
                                bAskUserForConversion = BitConverter.ToUInt16(Abbild.aDatentraegerabbild, 1578) != int.Parse(iti.defaultValue);
                            }
                            if (bAskUserForConversion)
                            {//automatisch konvertieren
                                // Adopts the converted image, computes its interlocks and imports
                                // it. Clearing the static flag makes the block below skip
                                // recomputing and only set the flag back to true.
                                Abbild.aDatentraegerabbild = abbildReal.aDatentraegerabbild;
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref Abbild, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Without a readable image file, the tree is processed against an empty
                        // image, the user is told that a consistency check is impossible, and
                        // m_bConversionOnline is forced false.
                        Abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager lrm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        String strTitle = "";
                        String strButton = lrm.getString("strVersionConvertButton");
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTitle);
                        CMessageBox.Show(strTitle, strButton, MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }
                    // Recomputes interlocks from the current tree values unless a step above
                    // already did so and cleared the flag.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, Abbild, m_dbSPPTabelle);
                        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref Abbild, CMain.Ist5575_8(a_applicationInfo));
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    //
                    //Plausichecks:
                    //
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    foreach (var item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                // On a memory-module read, parameters on communication items 178,
                                // 181, 184, 361, 364 and 367 that read as "0" are set to "2". An
                                // exception on one item is swallowed, so the remaining items are
                                // still checked.
                                if (item.communicationItem == "178" ||
                                    item.communicationItem == "181" ||
                                    item.communicationItem == "184" ||
                                    item.communicationItem == "361" ||
                                    item.communicationItem == "364" ||
                                    item.communicationItem == "367")
                                {
                                    if (item.Value == "0")
                                        item.Value = "2"; // default !
                                }
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if ((int)action == (int)TTV4Action.LoadFile)
                {

                    // First LoadFile call: plants "10" in the NEUEVERSION432INDIKATOR item, clears
                    // m_bVerriegelungenBerechnen and flips the toggle so the next LoadFile call
                    // takes the else branch.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        foreach (var item in a_data)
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
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        // Second LoadFile call: it asks the shared loader which IDs the loaded
                        // file contained and rebuilds the image on that basis.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile processedLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> geladeneIDList = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(processedLoadedFile);
                        //
                        //wenn nur 9999 verändert wurde, wird statt einer Konvertierung einfach nur das so geladene Abbild verwendet
                        //
                        if (geladeneIDList[0] == "9999" && geladeneIDList.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string compressed = a_data[0].database.currentParameterTable.parameters[9999].Value;//get compressed abbild string
                                byte[] abbild = AppDatenaustausch.GetAbbildFromCompressedString(compressed);
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                                // Copies exactly as many bytes as the unpacked image has, starting
                                // at offset 0. If parameter 9999 is missing, the flag stays true
                                // and the general recomputation below runs instead.
                                Buffer.BlockCopy(abbild, 0, Abbild.aDatentraegerabbild, 0, abbild.Length);
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref Abbild, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, Abbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else //ansonsten der normale Weg
                        {
                            foreach (var item in a_data)
                            {
                                // Reads and resets the marker. If it still holds "10", the loaded
                                // file left the value planted by the first call unchanged, and
                                // that marks the file as format 422.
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
                            if (m_bGeladeneDateiFormat422)
                            {

                                // IDs the loaded file actually set. Groups with any member in this
                                // list are not overwritten by the unification below.
                                List<string> DinHashListe = TrovisDllGemeinsameKlassen.LoadFile.GetListOfEditedItems(processedLoadedFile);

                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abb = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                                Dictionary<String, DB_ENTRY> alteSPPDict = null;
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> alteTreeListe = null;
                                if (int.Parse(processedLoadedFile.version) >= 200)
                                {
                                    // Files of version 200 or higher are mapped through the old
                                    // SPP table and tree layout bundled in the module directory.
                                    alteSPPDict = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    alteTreeListe = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    // Older files go through an SPP table built from the file's
                                    // own database name and version, and through the parameter
                                    // list read from the file itself.
                                    alteSPPDict = TrovisDllGemeinsameKlassen.CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), processedLoadedFile.database, processedLoadedFile.version);
                                    alteTreeListe = TrovisDllGemeinsameKlassen.LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, processedLoadedFile);
                                }

                                //wenn mehrere communicationIDs den gleichen Wert haben, werden alle vorhandenen in der 
                                //unten aufgebauten Struktur angelegt. 
                                //Bei Aufbau der Abbildstruktur wird dieser Wert in allen vorhandenen IDs geändert
                                //Dadurch kann der Tatsache begegnet werden, dass in der 1.14 aufgrund anderer
                                //PRM-Struktur bestimmte Verriegelungen geöffnet wurden, die vorher noch geschlossen waren
                                List<string> idZahlenGefunden = new List<string>();
                                // Groups old tree entries whose communicationItem contains '&'
                                // under that text with every '&' removed, storing their indices
                                // into alteTreeListe. Entries at indices 4 and 9 with "120&" and
                                // "&120" both end up under key "120" as [4, 9]. idZahlenGefunden
                                // mirrors the dictionary keys.
                                Dictionary<string, List<int>> IdApparituren = new Dictionary<string, List<int>>();
                                for (int i = 0; i < alteTreeListe.Count; i++)
                                {
                                    if (alteTreeListe[i].communicationItem.Contains('&'))
                                    {
                                        string IdWithoutAppariture = alteTreeListe[i].communicationItem.Replace("&", "");
                                        if (!idZahlenGefunden.Contains(IdWithoutAppariture))
                                        {
                                            List<int> alteIndizes = new List<int>();
                                            alteIndizes.Add(i);
                                            idZahlenGefunden.Add(IdWithoutAppariture);
                                            IdApparituren.Add(IdWithoutAppariture, alteIndizes);
                                        }
                                        else
                                        {
                                            IdApparituren[IdWithoutAppariture].Add(i);
                                        }
                                    }
                                }
                                //wenn gleiche ids gleiche Werte haben -> einheitliche Parameter
                                //wenn nicht -> Appariturparameter
                                //soll auch erkannt werden in KT422-Zielmodulen über die Flag-Variablen in KT 428
                                foreach (var apparitur in IdApparituren)
                                {
                                    // Groups named in either flag-variable list of
                                    // RENVOTIXAnbindung are left alone. For every other group with
                                    // no member from the loaded file, the parameter whose id is
                                    // the group key receives the members' common value, if they
                                    // share one. Values are looked up in the current parameter
                                    // table by integer ID, so the key and every member Id must
                                    // parse and exist.
                                    if (!RENVOTIXAnbindung_240.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(apparitur.Key) && !RENVOTIXAnbindung_240.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(apparitur.Key))
                                    {
                                        bool bGeladen = false;
                                        for (int i = 0; i < apparitur.Value.Count; i++)
                                        {
                                            if(DinHashListe.Contains(alteTreeListe[apparitur.Value[i]].Id))
                                            {
                                                bGeladen = true;
                                                break;
                                            }
                                        }
                                        //existieren mehrere Apparituren und wenn ja, sind sie alle identisch

                                        if (!bGeladen)
                                        {
                                            // Comparing neighbours is enough to prove that all
                                            // members are equal. Members holding 5, 5, 5 pass,
                                            // while 5, 7, 5 stops at the first pair.
                                            bool bEquals = true;
                                            for (int i = 0; i < apparitur.Value.Count - 1; i++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(alteTreeListe[apparitur.Value[i]].Id)].Value
                                                    != a_data[0].database.currentParameterTable.parameters[int.Parse(alteTreeListe[apparitur.Value[i + 1]].Id)].Value)
                                                {
                                                    bEquals = false;
                                                    break;
                                                }
                                            }
                                            //dann setzen wir deren Wert im Sollwertabbild auf diesen gemeinsamen Wert
                                            if (bEquals)
                                            {
                                                // The key parameter is only written when its value
                                                // actually differs.
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(apparitur.Key)].Value
                                                    != a_data[0].database.currentParameterTable.parameters[int.Parse(alteTreeListe[apparitur.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(apparitur.Key)].Value
                                                    = a_data[0].database.currentParameterTable.parameters[int.Parse(alteTreeListe[apparitur.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                
                                }

                                // Builds the image from the old tree layout, using the old SPP
                                // table and the list of loaded IDs.
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, alteTreeListe, DinHashListe, abb, alteSPPDict);
                                if (int.Parse(processedLoadedFile.version) < 200)
                                {
                                    // Only files older than version 200 get their firmware version
                                    // copied into the image and a version conversion. Newer
                                    // 422-format files go straight to the interlock calculation.
                                    TrovisDllGemeinsameKlassen.CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref abb, processedLoadedFile);
                                    RENVOTIX_240.RENVOTIXVersionskonvertierung(ref abb, CMain.Ist5575_8(a_applicationInfo));
                                }
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref abb, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abb, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }

                        }

                        // Runs for ordinary files, and when the 9999 shortcut found no parameter
                        // 9999. Both 422-format routes have already cleared the flag.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abb = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abb, m_dbSPPTabelle);
                            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref abb, CMain.Ist5575_8(a_applicationInfo));
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abb, m_dbSPPTabelle);
                        }
                        //
                        //Plausichecks:
                        //
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                {
                    // Other actions recompute interlocks only offline. A flag cleared by an
                    // earlier handler is just set back to true, and online trees are not touched
                    // here.
                    if (!bOnline)
                    {
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abb = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abb, m_dbSPPTabelle);
                            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref abb, CMain.Ist5575_8(a_applicationInfo));
                            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abb, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Every branch that did not return early ends by refreshing parameter 9999 from
                // the updated tree.
                ErzeugeKomplettesAbbildFuerID9999(a_data, CMain.Ist5575_8(a_applicationInfo));

                // Language setup runs while Globals.g_strLangCode is empty. It stores the
                // application info globally, loads the language file and subscribes
                // languageChangedEventHandler.
                if (Globals.g_strLangCode == string.Empty)
                {
                    Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(),
                                                        a_applicationInfo.language);

                    try
                    {
                        // A failure to subscribe only shows its message and stack trace; the hook
                        // continues.
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }

                CGlobals.g_bUpdatingAfterUploading = true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Clears the modified state only if it was clear on entry, so changes this handler
            // made do not leave the application marked modified, while earlier unsaved changes
            // stay marked.
            if (!bWasModified && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }

        /// <summary>
        /// Resets every IBaseParameter whose parameterFlags has bit 0 set to its default value. The
        /// same bit gates the plant-number check in UpdateAfterUpload_200. Comparing with 1 works
        /// because the mask keeps only bit 0.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(System.Collections.Generic.IList<ITreeItem> a_data)
        {
            foreach(var item in a_data)
            {
                if (item is IBaseParameter)
                {
                    if (((int)item.parameterFlags & 0x0001) == 1)
                    {
                        item.Value = item.defaultValue;
                    }
                }
            } 
        }



        /// <summary>
        /// Asks the user to confirm the download and rewrites derived items so they match the
        /// configuration; cancelling returns false. It packs CO info bytes into hex strings, moves
        /// the M2 values and flow-rate values into their transfer slots, turns 'P' into ',' in
        /// three number strings and reduces the hot-water value to its low byte. Every step assumes
        /// the fixed item order that follows ExtractCommonData.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            String strTxt = "";
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strTxt);

            // Only an OK answer lets the method continue; any other result maps to 1 and stops it.
            Int32 nCancel = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.@get(a_applicationInfo).Show(strTxt, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.OK ? 0 : 1;

            if (nCancel == 1)
                return false;

            bool bFehler = true;
            int n;
            float[] fPas = new float[128];

            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 co = new CObject5579_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            co.ExtractCommonData(ref cdm);
            co.setup_co_daten();

            //Weitwurfzonen
            byte[][] bInfo = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // Local order of the eight COs whose info bytes are packed. It hides the static
            // CONummern and puts CO3 last; row n of bInfo belongs to entry n.
            int[] CONummern = {CGlobals.CO1, CGlobals.CO2, CGlobals.CO4,
                               CGlobals.CO5, CGlobals.CO6, CGlobals.CO7,
                               CGlobals.CO8, CGlobals.CO3 };
            for (n = 0; n < 8; n++)
            {
                // Each row takes the first three info bytes of its CO.
                Array.Copy(co.conf.info[CONummern[n]], bInfo[n], 3);
            }
            strTxt = String.Empty;
            // Hex-encodes the 24 bytes row by row. n / 3 picks the row and n % 3 the byte, so n =
            // 7 reads row 2, byte 1. Each byte becomes two upper-case hex digits, giving a
            // 48-character string.
            for (n = 0; n < 24; n++)
            {
                String hexByte = String.Empty;
                hexByte = String.Format("{0:X2}", bInfo[n / 3][n % 3]);
                strTxt += hexByte;
            }
            cdm.MoveIterator(-3); // Back to Position after CO9 infos
            cdm.AddString(strTxt, 2, 0);

            strTxt = String.Empty;
            // CO9 reuses row 0. Because n stays below 3, n / 3 is always 0, and the result is a
            // 6-character string.
            Array.Copy(co.conf.info[CGlobals.CO9], bInfo[0], 3);
            for (n = 0; n < 3; n++)
            {
                String hexByte = String.Empty;
                hexByte = String.Format("{0:X2}", bInfo[n / 3][n % 3]);
                strTxt += hexByte;
            }
            cdm.AddString(strTxt, 2, 0);
            cdm.MoveIterator(1); // Jump over CO10-Enable Array
            cdm.AddString(1, 2, 0);//Prüfwert

            // WWmitMischer decides where the nine M2 source values are: 18 items ahead with a
            // mixer, 9 without.
            bFehler = co.WWmitMischer();
            System.Diagnostics.Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bFehler.ToString());
            int nData = 0;
            // Copies nine floats from the source block into the first nine slots. With a mixer,
            // the cursor at p moves to p+18, reads up to p+27, goes back 27 to p and writes p to
            // p+8. Without one, it reads p+9 to p+17 and goes back 18. The following move of 18
            // leaves the cursor at p+27 in both cases.
            if (bFehler) //bei MIschern
            {
                cdm.MoveIterator(18);
                nData = 18;
            }
            else  //bei Kein Mischer
            {
                cdm.MoveIterator(9);
                nData = 9;
            }
            for (n = 0; n < 9; n++)
            {
                fPas[n] = (float)cdm.ExtractFloat();
            }
            cdm.MoveIterator(-nData - 9);
            for (n = 0; n < 9; n++)
            {
                cdm.AddString(fPas[n], 2, 0);
            }
            cdm.MoveIterator(18);

            bool bC05f10 = false;
            bool bC05f11 = false;
            bool bC05f13 = false;
            bool bC06f11 = false;
            bool bC06f12 = false;
            bC05f10 = co.GetInfo(CGlobals.CO5, 10);
            bC05f11 = co.GetInfo(CGlobals.CO5, 11);
            bC05f13 = co.GetInfo(CGlobals.CO5, 13);
            bC06f11 = co.GetInfo(CGlobals.CO6, 11);
            bC06f12 = co.GetInfo(CGlobals.CO6, 12);

            // Collects flow-rate values starting from position q, moving back to q after each
            // read. fPas[0..3] comes from slots 0 to 3 under GetInfo(CO5, 10), otherwise from 16
            // to 19 under GetInfo(CO6, 12). fPas[4..7] comes from slots 4 to 7 under GetInfo(CO5,
            // 11), otherwise from 12 to 15 under GetInfo(CO6, 11). With CO5 bits 11 and 13 both
            // set, fPas[0..3] is reloaded from slots 8 to 11.
            if (bC05f10)
            {
                for (n = 0; n < 4; n++) fPas[n] = (float)cdm.ExtractFloat();
                cdm.MoveIterator(-4);
            }
            else if (bC06f12)
            {
                cdm.MoveIterator(16);
                for (n = 0; n < 4; n++) fPas[n] = (float)cdm.ExtractFloat();
                cdm.MoveIterator(-20);
            }
            if (bC05f11)
            {
                cdm.MoveIterator(4);
                for (n = 0; n < 4; n++) fPas[n + 4] = (float)cdm.ExtractFloat();
                cdm.MoveIterator(-8);
                if (bC05f13)
                {
                    cdm.MoveIterator(8);
                    for (n = 0; n < 4; n++) fPas[n] = (float)cdm.ExtractFloat();
                    cdm.MoveIterator(-12);
                }
            }
            else if (bC06f11)
            {
                cdm.MoveIterator(12);
                for (n = 0; n < 4; n++) fPas[n + 4] = (float)cdm.ExtractFloat();
                cdm.MoveIterator(-16);
            }

            // Writes fPas[0..3] into slots 20 to 23 and fPas[4..7] into slots 24 to 27 relative to
            // q, returning to q each time. PostEditFlowRate_200 reads these eight slots back.
            if (bC05f10 | bC06f12 | bC05f13)
            {
                cdm.MoveIterator(20);
                for (n = 0; n < 4; n++)
                {
                    cdm.AddString(fPas[n], 2, 0);
                    System.Diagnostics.Trace.WriteLine(String.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", n, fPas[n]));
                }
                cdm.MoveIterator(-24);
            }
            if (bC05f11 | bC06f11)
            {
                cdm.MoveIterator(24);
                for (n = 0; n < 4; n++)
                {
                    cdm.AddString(fPas[n + 4], 2, 0);
                    System.Diagnostics.Trace.WriteLine(String.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", n, fPas[n + 4]));
                }
                cdm.MoveIterator(-28);
            }
            // Skips the 28 flow-rate slots to three number strings. Each is rewritten in place in
            // upper case with 'P' replaced by ',', so "1p5" becomes "1,5".
            cdm.MoveIterator(28);
            for (n = 0; n < 3; n++)
            {
                strTxt = cdm.ExtractString();
                strTxt = strTxt.ToUpper();
                strTxt = strTxt.Replace('P', ',');
                cdm.MoveIterator(-1);
                cdm.AddString(strTxt, 2, 0);
                System.Diagnostics.Trace.WriteLine(String.Format("PostEditNumber  {0}", strTxt));
            }

            int nWW = cdm.ExtractInt();
            int nWWK1 = cdm.ExtractInt();
            // Keeps only the low byte of the hot-water value and writes it back over that item:
            // 0x0134 becomes 0x34, which is 52. The item read after it is not changed.
            int nCheck = (byte)nWW;
            cdm.MoveIterator(-2);
            cdm.AddString(nCheck, 2, 0);

            return true;
        }

        /// <summary>
        /// This method is called after reading device version
        /// you may alter the read version in the treeItem
        /// </summary>
        public static CSimpleActionResult PostReadVersion(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            // extract version of device
            CDataManager cdm = new CDataManager(a_data);// data out of all treeitems     
            int versionBit0 = cdm.ExtractInt();
            int versionBit1 = cdm.ExtractInt();
            int minVers = cdm.ExtractInt();
            int maxVers = cdm.ExtractInt();
            int defVers = cdm.ExtractInt();
            cdm.InitIterator();//go back to start
            cdm.MoveIterator(1);
            cdm.AddString(versionBit0, 2, 0);
            if (versionBit0 < minVers || versionBit0 > maxVers)
            {
                // If the default text does not parse, TryParse sets the value to 0, and 0 is
                // written.
                Int32.TryParse(a_data[0].defaultValue, out versionBit0);
                cdm.InitIterator();
                cdm.AddString(versionBit0, 2, 0);
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Rebuilds the function-block items after CO9's info string was edited. The hex string at
        /// item 334 is decoded into three-byte rows, but only row 0 is copied to CO9.
        /// setup_co_daten then recomputes every CO. From the start of the tree, each function-block
        /// item is written with its info value, and EnableLock receives the negated state. The
        /// ranges are CO1 F01–F20, CO2 F01–F17, CO4 F01–F21, CO5 F00–F23, CO6 F01–F12, and CO7 and
        /// CO9 F01–F22, in that order.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int n;
            byte[][] bInfos = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] cItem = new char[3];

            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 co = new CObject5579_210();
            co.ExtractCommonData(ref cdm);

            cdm.InitIterator();
            cdm.MoveIterator(334);
            String str = cdm.ExtractString();
            bool bOnline = (cdm.ExtractInt() != 0);

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // Online mode comes from the remote control; the tree value read above only moves the
            // cursor.
            bOnline = appRemote.isOnlineMode;

            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", str));

            int nCount = bInfos.Length * bInfos[0].Length;
            // All rows start at zero, so a short string leaves the remaining info bytes cleared.
            Utility.FillArray2<byte>(bInfos, 0, 5, 3); // Preset with 0x00
            int nLength = str.Length / 2;
            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
            // Uses two hex digits per byte, with byte n going to row n / 3 at position n % 3.
            // "0A1B2C" fills row 0 with 0x0A, 0x1B and 0x2C. A trailing odd digit is ignored, and
            // non-hex text throws.
            for (n = 0; n < nLength; n++)
            {
                String tmp = str.Substring(n * 2, 2);
                bInfos[n / 3][n % 3] = Convert.ToByte(tmp, 16);
            }
            Array.Copy(bInfos[0], co.conf.info[CGlobals.CO9], 3);
            co.setup_co_daten();
            cdm.InitIterator();
            for (n = CGlobals.F01; n <= CGlobals.F20; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO1, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO1, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F17; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO2, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO2, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F21; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO4, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO4, n), 2, 0);
            }
            for (n = CGlobals.F00; n <= CGlobals.F23; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO5, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO5, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F12; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO6, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO6, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F22; n++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0} = {1}", n, co.GetInfoInt(CGlobals.CO7, n)));
                cdm.EnableLock(!co.GetState(CGlobals.CO7, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO7, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F22; n++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO9->FB{0} = {1}", n, co.GetInfoInt(CGlobals.CO9, n)));
                cdm.EnableLock(!co.GetState(CGlobals.CO9, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO9, n), 2, 0);
            }

            // Skips five items after the function blocks to reach the sensor data. Configuration
            // data is written back only in online mode.
            cdm.MoveIterator(5);
            co.UpdateFuehlerData(ref cdm);
            if (bOnline)
            {
                co.UpdateConfData(ref cdm);
            }

            return true;
        }
        /// <summary>
        /// Same rebuild as PostEditFBArrayEx_210 for an info string covering eight COs. Hex pairs
        /// 0–2 go to CO1, 3–5 to CO2 and 6–8 to CO4, then CO5, CO6, CO7 and CO8 follow, and pairs
        /// 21–23 go to CO3. This matches the packing order of CheckBeforeDownload_190. Online mode
        /// is taken from the tree flag after the string.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int n;
            byte[][] bInfos = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] cItem = new char[3];
            int[] CONummern = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4,
                               CGlobals.CO5, CGlobals.CO6, CGlobals.CO7,
                               CGlobals.CO8, CGlobals.CO3 };

            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 co = new CObject5579_210();
            co.ExtractCommonData(ref cdm);

            cdm.InitIterator();
            cdm.MoveIterator(334);
            String str = cdm.ExtractString();
            // Unlike the Ex variant, this tree flag is the final online decision.
            bool bOnline = (cdm.ExtractInt() != 0);

            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", str));

            int nCount = bInfos.Length * bInfos[0].Length; // available measures = 24
            Utility.FillArray2<byte>(bInfos, 0, 8, 3); // Preset with 0x00
            int nLength = str.Length / 2;
            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
            for (n = 0; n < nLength; n++)
            {
                String tmp = str.Substring(n * 2, 2);
                bInfos[n / 3][n % 3] = Convert.ToByte(tmp, 16);
            }
            // Row n goes to the CO at the same index of the local CONummern.
            for (n = 0; n < 8; n++)
            {
                Array.Copy(bInfos[n], co.conf.info[CONummern[n]], 3);
            }
            co.setup_co_daten();
            cdm.InitIterator();
            for (n = CGlobals.F01; n <= CGlobals.F20; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO1, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO1, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F17; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO2, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO2, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F21; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO4, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO4, n), 2, 0);
            }
            for (n = CGlobals.F00; n <= CGlobals.F23; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO5, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO5, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F12; n++)
            {
                cdm.EnableLock(!co.GetState(CGlobals.CO6, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO6, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F22; n++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0}  = {1}  \n", n, co.GetInfoInt(CGlobals.CO7, n)));
                cdm.EnableLock(!co.GetState(CGlobals.CO7, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO7, n), 2, 0);
            }
            for (n = CGlobals.F01; n <= CGlobals.F22; n++)
            {
                Trace.WriteLine(String.Format("CO9->FB{0} = {1} \n", n, co.GetInfoInt(CGlobals.CO9, n)));
                cdm.EnableLock(!co.GetState(CGlobals.CO9, n));
                cdm.AddString(co.GetInfoInt(CGlobals.CO9, n), 2, 0);
            }

            cdm.MoveIterator(5);
            co.UpdateFuehlerData(ref cdm);
            if (bOnline)
            {
                co.UpdateConfData(ref cdm);
            }

            return true;
        }

        /// <summary>
        /// Merges the selection into the special flags, writes them over the flags item and stores
        /// them in CGlobals.g_intSonderFlags_200. With selection 0, bit 5 always ends up cleared:
        /// it stays clear if it was clear and is removed if it was set. Any other selection is ORed
        /// in as it is, so selection 0x20 with flags 0x03 gives 0x23.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            int nWahl = cdm.ExtractInt();
            int nFlags = cdm.ExtractInt();
            // Update only Special Flag Bit 5
            // all other flags remain untouched
            if (nWahl == 0)
                nFlags = (nFlags & 0x20) == 0x00 ? (nFlags | nWahl) : (nFlags & ~0x20);
            else
                nFlags = nFlags | nWahl;
            String str = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nWahl, nFlags);
            // The two extracts leave the cursor on item 2, so one step back targets the flags
            // item.
            cdm.MoveIterator(-1);
            cdm.AddString(nFlags, 2, 0);
            CGlobals.g_intSonderFlags_200 = nFlags;
            return true;
        }


        /// <summary>
        /// Splits the valve word in item 0 into single 0/1 items. InfoBitIdx maps index 9 to bit 9,
        /// index 16 to bit 14 and index 10 to bit 10; these go to items 1, 2 and 3. Item 4 is
        /// skipped, item 5 gets bit 9 again, and items 6 and 7 get bits 12 and 13. The word 0x4200
        /// sets items 1, 2 and 5 to 1 and items 3, 6 and 7 to 0.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int[] InfoBitIdx = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            int nVentile = cdm.ExtractInt();
            String str = "";
            str = String.Format("{0:X2}", nVentile);
            cdm.AddString((nVentile & (1 << InfoBitIdx[9])) == 0 ? 0 : 1, 2, 0);
            cdm.AddString((nVentile & (1 << InfoBitIdx[16])) == 0 ? 0 : 1, 2, 0);
            cdm.AddString((nVentile & (1 << InfoBitIdx[10])) == 0 ? 0 : 1, 2, 0);
            cdm.MoveIterator(1);
            cdm.AddString((nVentile & (1 << InfoBitIdx[9])) == 0 ? 0 : 1, 2, 0);
            cdm.AddString((nVentile & 0x1000) == 0 ? 0 : 1, 2, 0);// BEI3
            cdm.AddString((nVentile & 0x2000) == 0 ? 0 : 1, 2, 0);// BEI4

            return true;
        }

        /// <summary>
        /// Edit dialog whose item layout depends on the version. Items 0 to 6 hold the choice,
        /// version, caption, bit position, flag word, couple and special flags 2, followed by
        /// text/id pairs. Below version 200, four items are skipped and one dialog picks from two
        /// pairs. From 200 on, a nonzero choice clears bit 0 of special flags 2. Choice 0 sets that
        /// bit and opens a second dialog on the next two pairs, which sets or clears bit nWWPos of
        /// the flag word.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();

            String sCntBef = String.Format("{0}", cdm.GetCount());
            CComboEditDlg dlg = new CComboEditDlg();
            String choice = cdm.ExtractString();
            String stmp = cdm.ExtractString(); // Version
            // The version item is read only to move past it; the version actually used is the
            // database's current version number.
            stmp = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String textOut = cdm.ExtractString();
            int nWWPos = cdm.ExtractInt();
            int nWWFlags = cdm.ExtractInt();
            int nCouple = cdm.ExtractInt();
            String StrDebug = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = cdm.ExtractInt();
            StrDebug = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            int nCnt = 0;
            // Versions are compared as plain integers, so 200 is the boundary between the two item
            // layouts.
            if (Convert.ToInt32(stmp) < 200)
            {
                cdm.MoveIterator(4);
                nCnt = 4;//000 einfach überspringen
                bool bFound = false;
                while (nCnt != 0)
                {
                    String text = cdm.ExtractString();
                    String id = cdm.ExtractString();
                    try
                    {
                        // A duplicate text makes Dictionary.Add throw ArgumentException. Below
                        // version 200 it is ignored, and the first id for that text stays.
                        dlg.m_dataMap.Add(text, id);
                        if (string.Compare(id, choice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException)
                    { }
                    nCnt -= 2;
                }
                if (!bFound)
                {
                    int nChoice = int.Parse(choice);
                }
                dlg.m_strChoice = choice;
                dlg.m_strText = textOut;
                dlg.ShowDialog();

                if (dlg.DialogResult == true)
                {
                    choice = String.Format("{0}", dlg.m_strChoice);
                }
            }
            else
            {
                // From version 200 the pairs follow the special flags directly. A duplicate text
                // is reported in a message box instead of being ignored silently.
                nCnt = 4;
                while (nCnt != 0)
                {
                    String text = cdm.ExtractString();
                    String id = cdm.ExtractString();
                    try { dlg.m_dataMap.Add(text, id); }
                    catch (ArgumentException ex)
                    {
                        MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                    }
                    nCnt -= 2;
                }

                dlg.m_strChoice = choice;
                dlg.m_strText = textOut;
                dlg.ShowDialog();

                if (dlg.DialogResult == true)
                {
                    choice = String.Format("{0}", dlg.m_strChoice);
                    // A nonzero choice clears bit 0 of special flags 2, and no second dialog
                    // opens.
                    if (Int32.Parse(choice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~0x01;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 0x01;
                        // Presets the second dialog with the current state of bit nWWPos, so
                        // position 2 in flags 0x0004 gives "1".
                        String strChoice = String.Format("{0}", ((nWWFlags & (1 << nWWPos)) == 0 ? 0 : 1));
                        String strTxt = String.Format("{0}  {1:X4}", strChoice, nWWFlags);
                        nCnt = 4;
                        dlg = new CComboEditDlg();
                        dlg.m_dataMap.Clear();
                        while (nCnt != 0)
                        {
                            String text = cdm.ExtractString();
                            String id = cdm.ExtractString();
                            try { dlg.m_dataMap.Add(text, id); }
                            catch (ArgumentException ex)
                            {
                                MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                            }
                            nCnt -= 2;
                        }

                        dlg.m_strChoice = strChoice;
                        dlg.m_strText = textOut;
                        dlg.ShowDialog();

                        if (dlg.DialogResult == true)
                        {
                            strChoice = String.Format("{0}", dlg.m_strChoice);
                            strTxt = String.Format("user choice={0}", strChoice);
                            int nTmp = Int32.Parse(strChoice);
                            // Sets or clears bit nWWPos and writes the flag word back into item 4.
                            // Answer 0 at position 2 turns 0x0006 into 0x0002.
                            nWWFlags = (nTmp == 0 ? (nWWFlags & ~(1 << nWWPos)) : (nWWFlags | (1 << nWWPos)));
                            cdm.InitIterator();//vor Couple-Position
                            cdm.MoveIterator(4);//vor Couple-Position
                            cdm.AddString(nWWFlags, 2, 0);
                        }
                    }
                }
            }
            // Writes the choice into item 0. AddString leaves the cursor on item 1, so moving five
            // lands on item 6, the special-flags slot.
            cdm.InitIterator();
            cdm.AddString(choice, 2, 0);
            cdm.MoveIterator(5);
            cdm.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            StrDebug = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            return true;
        }

        /// <summary>
        /// Turns a raw value into its display text. After the value and version items, the cursor
        /// skips the flags item, and four more items below version 200, then scans two text/id
        /// pairs. The text of the first pair whose id equals the value is returned; otherwise the
        /// raw value itself is returned. Pairs (T0, "0") and (T1, "1") turn "1" into T1. The icon
        /// index is always -1.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();

            String strValue = cdm.ExtractString();
            String stmp = cdm.ExtractString(); // V
            // The tree's version item only moves the cursor; the version used comes from the
            // database.
            stmp = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String dbgStr = String.Format("Value To Convert({0}", strValue);
            int nCount = cdm.GetCount();
            cdm.MoveIterator(1); // Actual SPP Flags
            if (Int32.Parse(stmp) < 200)
            {
                cdm.MoveIterator(4);
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }

            string strCmp = "";
            string strResult = "";
            bool bFound = false;
            while (nCount != 0)
            {
                strCmp = cdm.ExtractString();
                strResult = cdm.ExtractString();
                String str = strResult;
                // CompareTo uses the current culture. For plain digit strings that gives an exact
                // match.
                if (str.CompareTo(strValue) == 0)
                {
                    bFound = true;
                    break;
                }
                nCount -= 2;
            }
            if (bFound)
            {
                dbgStr = String.Format("Value({0})   {1} --> {2}", strValue, strCmp, strResult);
                strValue = strCmp;
            }
            else
            {
                // Use Actual Value
            }
            return new TConvertInResult
            {
                iconIndex = -1,
                Value = strValue
            };
        }

        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed over the same layout. It returns the id of
        /// the first pair whose text equals the value, so T1 becomes "1"; without a match the value
        /// comes back unchanged.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            String strValue = cdm.ExtractString();
            String stmp = cdm.ExtractString(); // V
            stmp = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String dbgStr = String.Format("Value To Convert({0}", strValue);
            int nCount = cdm.GetCount();
            cdm.MoveIterator(1); // Actual SPP Flags
            if (Int32.Parse(stmp) < 200)
            {
                cdm.MoveIterator(4); // Warmwasservorrang ohne Anzeige
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }

            string strCmp = "";
            string strResult = "";
            bool bFound = false;
            while (nCount != 0)
            {
                strCmp = cdm.ExtractString();
                strResult = cdm.ExtractString();
                String str = strCmp;
                if (str.CompareTo(strValue) == 0)
                {
                    bFound = true;
                    break;
                }
                nCount -= 2;
            }
            dbgStr = String.Format(" Reverse Value({0})  {1} --> {2}", strValue, strCmp, strResult);
            if (bFound)
            {
                strValue = strResult;
            }
            return strValue;
        }

        /// <summary>
        /// Sets bit 1 of the special flags exactly when the selection is 0; a nonzero selection
        /// leaves the bit cleared whether or not it was set. The flags are stored in
        /// CGlobals.g_intSonderFlags_200 before setup_co_daten runs. They are then written to the
        /// item one past where UpdateCommonData leaves the cursor.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 co = new CObject5579_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            co.ExtractCommonData(ref cdm);

            int nWahl = cdm.ExtractInt();
            int nSonderFlags = cdm.ExtractInt();
            // Update only Special Flag Bit 1
            // all other flags remain untouched
            if (nWahl != 0)
                nSonderFlags = ((nSonderFlags & 0x02) == 0x00 ? (nSonderFlags | 0x00) : (nSonderFlags & ~0x02));
            else
                nSonderFlags = (nSonderFlags | 0x02);

            CGlobals.g_intSonderFlags_200 = nSonderFlags;
            co.setup_co_daten();
            co.UpdateCommonData(ref cdm);
            cdm.MoveIterator(1);
            cdm.AddString(nSonderFlags, 2, 0);
            return true;
        }

        /// <summary>
        /// Keeps a type value in step with one bit of a flag word and a run of items. The items are
        /// version, type, a slot skipped on reading, bit position, flag word, current value, count,
        /// and then count items to fill. From version 200 on, a type of 0 returns at once, and
        /// otherwise the type is re-derived from bit nPos; below 200 the type item decides. Every
        /// trailing item gets the type, and the bit is set or cleared to match. Item 2 receives the
        /// bit as 0 or 1, and item 4 receives the flag word.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();

            float fVers = (float)cdm.ExtractFloat();
            fVers = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            int nType = cdm.ExtractInt();
            // The version compared here is the database's, not the float read from item 0.
            if ((nType == 0) && (fVers >= 200))
            {
                return true;
            }

            cdm.MoveIterator(1);
            int nPos = cdm.ExtractInt();
            int nFlags = cdm.ExtractInt();
            int nCurrent = cdm.ExtractInt();
            int nCount = cdm.ExtractInt();

            if (fVers >= 200)
            {
                // At position 3 with flags 0x08 and version 240, the type becomes 1, so the
                // trailing items get 1 and the flags stay 0x08.
                nType = ((nFlags & (0x01 << nPos)) == 0 ? 0 : 1);
            }
            if (nCount != 0)
            {
                String strDbg = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), nType);
            }
            for (int i = 0; i < nCount; i++)
            {
                cdm.AddString(nType, 2, 0);
            }

            // Below version 200, the type item sets or clears bit nPos. From 200 on, this just
            // reproduces the flag word.
            nFlags = (nType == 0) ? (nFlags & ~(0x01 << nPos)) : (nFlags | (0x01 << nPos));

            cdm.InitIterator();
            cdm.MoveIterator(2); // Actual Flags
            cdm.AddString(((nFlags & (0x01 << nPos)) == 0 ? 0 : 1), 2, 0);
            cdm.MoveIterator(1); // Flags
            cdm.AddString(nFlags, 2, 0);
            cdm.MoveIterator(2); // Actual Text
            String dbgStr = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nFlags, nType);
            return true;
        }

        /// <summary>
        /// Item 0 holds the selection; item 1 is read only to advance the cursor. Item 2 receives
        /// 0x20 when bit 5 of the selection is set, and 0 otherwise.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            int nWahl = cdm.ExtractInt();
            int nSonder = cdm.ExtractInt();
            int nValue = a_applicationInfo.getDatabase().userLevel;
            int g_intTempSwitchMonitor6 = (nWahl & 0x20) != 0 ? 1 << 5 : 0;
            // For user levels 1 and 3, bit 0 of the selection is set before it is written back to
            // item 0. Other levels keep the selection as read.
            CGlobals.g_intExtKurzAdap_200 = (nValue == 1 || nValue == 3) ? 1 : 0;
            if (CGlobals.g_intExtKurzAdap_200 != 0) // not for User Level 0 and 2 (1 and 3)
            {
                nWahl |= CGlobals.g_intExtKurzAdap_200;
            }

            cdm.AddString(g_intTempSwitchMonitor6, 2, 0);
            cdm.InitIterator();
            cdm.AddString(nWahl, 2, 0);
            return true;
        }

        /// <summary>
        /// Collapses the tariff switch value after a write. 129 and 130 become 128, 1 and 2 become
        /// 0, and the result is written back over the same item. Any other value is stored in the
        /// global unchanged, and the item is left as it is.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            int nView = cdm.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = nView;
            if ((CGlobals.g_intTarifUmSchaltung_200 == 129) || (CGlobals.g_intTarifUmSchaltung_200 == 130))
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;//Display erzeugen
                cdm.MoveIterator(-1);
                cdm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if ((CGlobals.g_intTarifUmSchaltung_200 == 1) || (CGlobals.g_intTarifUmSchaltung_200 == 2))
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;//Display ersetzen
                cdm.MoveIterator(-1);
                cdm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        /// <summary>
        /// Only reads the first item's string; nothing is written back, and the result is always
        /// true.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            String str = cdm.ExtractString();
            return true;
        }

        /// <summary>
        /// Stores item 0 as special flags 2 and writes its bit 0 into item 1, so 0x05 gives 1.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            CGlobals.g_intSonderFlags2_200 = cdm.ExtractInt();
            cdm.AddString(CGlobals.g_intSonderFlags2_200 & 0x0001, 2, 0);
            return true;
        }

        /// <summary>
        /// Stores the start and stop times globally. EnableLock receives true when they differ and
        /// false when they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            CGlobals.g_intStartZeit_200 = cdm.ExtractInt();
            CGlobals.g_intStopZeit_200 = cdm.ExtractInt();
            cdm.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);
            return true;
        }

        /// <summary>
        /// A nonzero view stores into g_intDurchflussGrenzWertHk_200, and zero stores into
        /// g_intLeistungGrenzWertHk_200. The cast truncates toward zero, so 12.9 becomes 12.
        /// </summary>
        public static CSimpleActionResult PostEditGrenzWert_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            int nView = cdm.ExtractInt();
            double dValue = cdm.ExtractFloat();
            if (nView != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (Int32)dValue;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (Int32)dValue;
            return true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the same item layout. Here the
        /// version comes from the tree, and the early return happens when the type is nonzero at
        /// version 200 or higher. Reaching the rest at that version means the type read as 0, after
        /// which it is re-derived from bit nPos. After the flag word, it also writes item 5 back
        /// with its own current value.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();

            float fVers = (float)cdm.ExtractFloat();
            int nType = cdm.ExtractInt();
            if ((nType != 0) && (fVers >= 200))
            {
                return true;
            }
            cdm.MoveIterator(1);
            int nPos = cdm.ExtractInt();
            int nFlags = cdm.ExtractInt();
            int nCurrent = cdm.ExtractInt();
            int nCount = cdm.ExtractInt();

            if (fVers >= 200)
            {
                nType = ((nFlags & (0x01 << nPos)) == 0 ? 0 : 1);
            }
            if (nCount != 0)
            {
                String strDbg = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), nType);
            }
            for (int i = 0; i < nCount; i++)
            {
                cdm.AddString(nType, 2, 0);
            }
            nFlags = (nType == 0) ? (nFlags & ~(0x01 << nPos)) : (nFlags | (0x01 << nPos));

            cdm.InitIterator();
            cdm.MoveIterator(2); // Actual Flags
            cdm.AddString(((nFlags & (0x01 << nPos)) == 0 ? 0 : 1), 2, 0);
            cdm.MoveIterator(1); // Flags
            cdm.AddString(nFlags, 2, 0);
            cdm.AddString(nCurrent, 2, 0);
            String dbgStr = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nFlags, nType);
            return true;
        }

        /// <summary>
        /// Masks the selected reading mode to its low four bits and writes it back, so 0x21 becomes
        /// 1. EnableLock receives true unless the current mode is 2, the selection is 1 and
        /// GetInfo(CO6, F10) is set. Errors are shown in a message box, and the hook returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager cdm = new CDataManager(a_data);
                CObject5579_210 co = new CObject5579_210();
                co.ExtractCommonData(ref cdm);
                co.setup_co_daten();
                co.UpdateCommonData(ref cdm);

                int currentMode = cdm.ExtractInt();
                int selectedMode = cdm.ExtractInt();
                selectedMode &= 0x0F;
                cdm.MoveIterator(-1);
                cdm.AddString(selectedMode, 0, 0x4004);
                cdm.EnableLock((currentMode != 2) || (selectedMode != 1) || (!co.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return true;
            }
            catch (Exception ex)
            {
                String sMess = "PostEditWMZ1ReadingMode_190: ";
                sMess += ex.Message;
                MessageBox.Show(sMess);
                return false;
            }
        }
        /// <summary>
        /// When enabled, ORs the low bytes of the current and new values and writes the result over
        /// the new value, so 128 and 1 give 129. The global keeps the raw new value in this case.
        /// When disabled, the same collapse as in PostWriteWMZ1TarUmSchaltung_200 applies.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager cdm = new CDataManager(a_data);
                cdm.InitIterator();
                bool bEnable = cdm.ExtractInt() != 0;
                int nCur = cdm.ExtractInt();
                int nNew = cdm.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nNew;
                if (bEnable)
                {
                    nNew = (byte)nCur | (byte)CGlobals.g_intTarifUmSchaltung_200; // 1 or 2
                    cdm.MoveIterator(-1);
                    cdm.AddString(nNew, 2, 0);
                }
                else
                {
                    if ((CGlobals.g_intTarifUmSchaltung_200 == 129) || (CGlobals.g_intTarifUmSchaltung_200 == 130))
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;//Display erzeugen
                        cdm.MoveIterator(-1);
                        cdm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if ((CGlobals.g_intTarifUmSchaltung_200 == 1) || (CGlobals.g_intTarifUmSchaltung_200 == 2))
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;//Display ersetzen
                        cdm.MoveIterator(-1);
                        cdm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                String sMess = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                MessageBox.Show(sMess);
                return false;
            }
        }
        /// <summary>
        /// Spreads the eight transfer slots filled by CheckBeforeDownload_190 back into the
        /// flow-rate items. From q it reads slots 20 to 27, stores values 1 and 5 in the two limit
        /// globals and returns to q. Values 0–3 go to slots 0–3 under GetInfo(CO5, 10). Values 4–7
        /// go to slots 4–7 under GetInfo(CO5, 11), and with bit 13 also values 0–3 to slots 8–11.
        /// Otherwise values 4–7 go to slots 12–15 under GetInfo(CO6, 11).
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            bool bC05f10 = false;
            bool bC05f11 = false;
            bool bC05f13 = false;
            bool bC06f11 = false;
            bool bC06f12 = false;
            bool bOnline = false;
            bool bDownload = false;
            int n;
            double[] Pas = new double[8];

            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 co = new CObject5579_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            co.ExtractCommonData(ref cdm);
            co.setup_co_daten();
            bC05f10 = co.GetInfo(CGlobals.CO5, 10);
            bC05f11 = co.GetInfo(CGlobals.CO5, 11);
            bC05f13 = co.GetInfo(CGlobals.CO5, 13);
            bC06f11 = co.GetInfo(CGlobals.CO6, 11);
            bC06f12 = co.GetInfo(CGlobals.CO6, 12);
            bOnline = cdm.ExtractInt() != 0;
            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnline = appRemote.isOnlineMode;
            bDownload = cdm.ExtractInt() != 0;
            // The online state from the remote control also becomes true whenever the download
            // flag is 0, so only an offline download skips the copy and merely traces the flags.
            bOnline |= !bDownload;
            if (bOnline)
            {
                cdm.MoveIterator(20);
                for (n = 0; n < 8; n++)
                {
                    Pas[n] = (float)cdm.ExtractFloat();
                    Trace.WriteLine(String.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", n, Pas[n]));
                }
                // The casts truncate, so a stored limit of 12.7 becomes 12.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)Pas[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)Pas[5];
                cdm.MoveIterator(-28);

                if (bC05f10)
                {
                    for (n = 0; n < 4; n++) cdm.AddString(Pas[n], 2, 0);
                    cdm.MoveIterator(-4);
                }
                if (bC05f11)
                {
                    cdm.MoveIterator(4);
                    for (n = 0; n < 4; n++) cdm.AddString(Pas[n + 4], 2, 0);
                    cdm.MoveIterator(-8);
                    if (bC05f13)
                    {
                        cdm.MoveIterator(8);
                        for (n = 0; n < 4; n++) cdm.AddString(Pas[n], 2, 0);
                        cdm.MoveIterator(-12);
                    }
                }
                else if (bC06f11)
                {
                    cdm.MoveIterator(12);
                    for (n = 0; n < 4; n++) cdm.AddString(Pas[n + 4], 2, 0);
                    cdm.MoveIterator(-16);
                }
                return true;
            }
            else
            {
                Trace.WriteLine(String.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bC05f10, bC05f11, bC06f11, bC06f12, bDownload));
                return true;
            }
        }

        /// <summary>
        /// If the minimum type lies outside 2 to 5, the current type is written into item 142 and
        /// used as the minimum; a minimum of 0 with type 2 makes item 142 become 2. The selection
        /// is then read from item 145. EnableLock receives true unless minimum 2, selection 1 and
        /// GetInfo(CO6, F10) all hold. Errors end in a message box and false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager cdm = new CDataManager(a_data);
                CObject5579_210 co = new CObject5579_210();
                co.ExtractCommonData(ref cdm);
                co.setup_co_daten();
                co.UpdateCommonData(ref cdm);

                int nMinType = cdm.ExtractInt();
                int nType = cdm.ExtractInt();
                if ((nMinType < 2) || (nMinType > 5))
                {
                    cdm.InitIterator();
                    cdm.MoveIterator(142); // WMZ1-Minimum 
                    cdm.AddString(nType, 2, 1); // V200 = Ist-Zustand ( ProzessVariable )
                    nMinType = nType;
                }
                cdm.InitIterator();
                cdm.MoveIterator(143); // WMZ1-Ist
                cdm.MoveIterator(2); // WMZ1-Wahl 
                int currWahl = cdm.ExtractInt();
                cdm.EnableLock((nMinType != 2) || (currWahl != 1) || (!co.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return true;
            }
            catch (Exception ex)
            {
                String sMess = "PostEditWMZ1ModelCode_190: ";
                sMess += ex.Message;
                MessageBox.Show(sMess);
                return false;
            }
        }
        /// <summary>
        /// Moves the nine M2 values between their display slots and their source block. With the
        /// download flag set, it copies as CheckBeforeDownload_190 does, from p+18 or p+9 into
        /// p..p+8. Otherwise it copies the other way. The values at p..p+8 are read, leaving the
        /// cursor at p+9; with a mixer it skips 9 more, so the values land in p+18..p+26, and
        /// without one they land in p+9..p+17.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            bool bFehler = true;
            bool bOnline = false;
            bool bDownload = false;
            int n;
            float[] fPas = new float[9];

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            CDataManager cdm = new CDataManager(a_data);
            CObject5579_210 co = new CObject5579_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            co.ExtractCommonData(ref cdm);
            co.setup_co_daten();

            bool bC09f08 = co.GetInfo(CGlobals.CO9, CGlobals.F08);
            bFehler = co.WWmitMischer();
            bOnline = appRemote.isOnlineMode;
            bDownload = (cdm.ExtractInt() != 0);
            System.Diagnostics.Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bFehler.ToString());
            int nStart = 0;
            if (bDownload)
            {
                if (bFehler)          //bei Mischern
                {
                    cdm.MoveIterator(18);
                    nStart = 18;
                }
                else                //bei Kein Mischern
                {
                    cdm.MoveIterator(9);
                    nStart = 9;
                }
                for (n = 0; n < 9; n++)
                {
                    fPas[n] = (float)cdm.ExtractFloat();
                }
                cdm.MoveIterator(-nStart - 9);
                for (n = 0; n < 9; n++)
                {
                    cdm.AddString(fPas[n], 2, 0);
                }
            }
            else
            {
                for (n = 0; n < 9; n++)
                {
                    fPas[n] = (float)cdm.ExtractFloat();
                }
                // MoveIterator(0) keeps the cursor where the nine reads left it.
                if (bFehler)  //bei Mischern
                    cdm.MoveIterator(9);
                else         //bei Kein Mischern
                    cdm.MoveIterator(0);

                for (n = 0; n < 9; n++)
                {
                    cdm.AddString(fPas[n], 2, 0);
                }
            }
            return true;
        }
        /// <summary>
        /// Accepts the edit without changing anything.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        /// <summary>
        /// Offers only the combinations that RENVOTIXRangeVorrangRegelkreisBestimmen allows.
        /// nZeitglied is a bit mask over the table's keys 1, 2, 4 and 8, and every i from 1 to
        /// nZeitglied whose bits all lie inside the mask is listed, so 5 offers 1, 4 and 5. i = 0
        /// never passes the first test. The chosen key is written back over item 0.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<String, String> dicVorrang = new Dictionary<String, String>() {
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

            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            String strChoice = cdm.ExtractString();

            int nZeitglied = 0;
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXRangeVorrangRegelkreisBestimmen(ref abbild, ref nZeitglied, CMain.Ist5575_8(a_applicationInfo));


            CComboEditDlg dlg = new CComboEditDlg();
            // The test (i & ~nZeitglied) == 0 keeps only subsets of the mask. For mask 5, i = 3
            // fails because bit 1 lies outside it.
            for (int i = 0; i <= nZeitglied; i++)
            {
                if (((i & nZeitglied) > 0) && ((i & ~nZeitglied) == 0))
                {
                    dlg.m_dataMap.Add(dicVorrang[i.ToString()], i.ToString());
                }
            }
            dlg.m_strChoice = String.Format("{0}", strChoice);
            dlg.m_strText = String.Format("{0}", a_data[0].name);
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                strChoice = String.Format("{0}", dlg.m_strChoice);
            }

            cdm.MoveIterator(-1);
            cdm.AddString(strChoice, 2, 0);
            return true;
        }
        /// <summary>
        /// Maps a raw state to display text. Items 0 and 1 are the state and version, and the
        /// remaining items are text/id pairs scanned while at least two remain. The text of the
        /// first pair whose id equals the state is returned, otherwise "Rk1". An exception is shown
        /// in a message box and leaves Value unset. The icon index comes from item 1.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager cdm = new CDataManager(a_data);
            TConvertInResult cir = new TConvertInResult();
            cir.iconIndex = a_data[1].iconIndex;

            try
            {
                cdm.InitIterator();
                String str = cdm.ExtractString();   // Zustand
                String strVersion = cdm.ExtractString();    // Version
                String strHelp = str + ", " + strVersion;
                int nMax = cdm.GetCount();
                strHelp = strHelp + nMax.ToString() + ", ";
                // Discounts the state and version items, so five items leave three, which is room
                // for one pair.
                nMax -= 2;

                String strValue = string.Empty;
                String strIDValue;
                String strTBDValue = strValue;
                strIDValue = strValue;
                strValue = strValue;
                bool found = false;
                while (nMax >= 2)
                {
                    strValue = cdm.ExtractString();
                    strIDValue = cdm.ExtractString();
                    strHelp = strHelp + "(" + strValue + ", " + strIDValue + "), ";
                    strTBDValue = strIDValue;
                    if (string.Compare(strTBDValue, str) == 0)
                    {
                        found = true;
                        break;
                    }
                    nMax -= 2;
                }
                if (found == true)
                {
                    cir.Value = strValue;
                }
                else
                {
                    cir.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return cir;
        }

        /// <summary>
        /// Reverse of ConvertVorrangToProcessed, but here the pairs start right after item 0, and
        /// the loop only stops at exactly zero. A value without a match therefore needs an odd item
        /// count: five items give two pairs. A match returns its id; otherwise the input comes
        /// back.
        /// </summary>
        public static String ConvertVorrangToRaw(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            String str = cdm.ExtractString();    // Zustand
            int nMax = cdm.GetCount();
            nMax--;
            String strValue = string.Empty;
            String strIDValue;
            String strTBDValue = strValue;
            strIDValue = strValue;
            strValue = strValue;
            bool found = false;
            while (nMax != 0)
            {
                strValue = cdm.ExtractString();
                strIDValue = cdm.ExtractString();
                strTBDValue = strValue;
                if (string.Compare(strTBDValue, str) == 0)
                {
                    found = true;
                    break;
                }
                nMax -= 2;
            }
            if (found == true)
            {
                str = strIDValue;
            }
            return str;
        }

        /// <summary>
        /// Copies the integer in item 0 into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            int intVersion = cdm.ExtractInt();
            cdm.AddString(intVersion, 2, 0);
            return true;
        }

        /// <summary>
        /// Runs a function-block change through the image. The first item is the changed parameter
        /// and is removed from the caller's list. The method finds the STARTREGLERABBILD marker,
        /// then the first later item with the same id, then the nearest earlier directory-table
        /// item. FBPARAMETERANFANG markers passed on the way back count into BToleranz, and the
        /// name of the item after the directory entry gives the block number. An
        /// ANFANGWMZCONVERSION marker, or no matching id, ends the method without change.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int FBNummer = 0;
            int BToleranz = 0;
            int n = 0;
            int n2 = 0;
            int n3 = 0;

            ITreeItem Feedback = a_data[0];
            a_data.RemoveAt(0);
            IBaseParameter param = (IBaseParameter)Feedback;
            // The marker must be present, otherwise indexing runs past the list; n ends on the
            // item right after the marker.
            while (true)
            {
                if (a_data[n++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }
            n2 = n;
            for (; n2 < a_data.Count; n2++)
            {
                // Items whose type name contains DIRECTORYTABLE are skipped, and items that are
                // not IBaseParameter throw on the cast and are passed over.
                if (!a_data[n2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (param.id == ((IBaseParameter)a_data[n2]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            // No parameter with that id after the marker means there is nothing to recompute.
            if (n2 == a_data.Count)
            {
                return true;
            }
            n3 = n2;
            while (true)
            {
                n2--;
                if (a_data[n2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                if (a_data[n2].name == "FBPARAMETERANFANG")
                {
                    BToleranz++;
                }
                if (a_data[n2].name == "ANFANGWMZCONVERSION")
                {
                    return true;
                }
            }

            // A directory entry followed by an item named "7" selects block 7; a non-numeric name
            // throws.
            FBNummer = Convert.ToInt32(a_data[n2 + 1].name);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_240.QCAFBAendern(ref abbild, FBNummer, BToleranz, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Rebuilds the image for a changed plant type. It starts from a cold-start image rather
        /// than an empty one, copies the tree values in, lets RENVOTIXAnlageAendern adjust the
        /// image and imports the result. Clearing m_bVerriegelungenBerechnen makes the next general
        /// pass skip its interlock run once.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_240.RENVOTIXReglerKaltstart(ref abbild, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_240.RENVOTIXAnlageAendern(ref abbild, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }

        /// <summary>
        /// Like FB_Aendern, but for a single parameter inside a function block. The changed item
        /// moves from the front to the end of the list. A parameter whose only tree node's fullName
        /// contains the HiddenDirectoryVersionIssue prefix is ignored. Besides the block number and
        /// BToleranz, it measures the block size and copies the single changed value into the image
        /// before QCAFBParameterAendern runs.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int FBNummer = 0;
            int BToleranz = 0;
            int n = 0;
            int n2 = 0;
            int n3 = 0;

            ITreeItem Feedback = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(Feedback);
            IBaseParameter param = (IBaseParameter)Feedback;

            IList<IBaseTreeNode> tempList = a_data[0].database.currentTreeTable.getParameterTreeNodes(param);
            if (tempList.Count == 1 && (tempList[0] as IXRIRIO.TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                return true;

            while (true)
            {
                if (a_data[n++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }
            n2 = n;
            for (; n2 < a_data.Count; n2++)
            {
                if (!a_data[n2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (param.id == ((IBaseParameter)a_data[n2]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    { }
                }
            }

            //the following code is to determind the index of FB and the size of FB
            n3 = n2;
            // Counts the items between the matched parameter and the FBPARAMETERANFANG before it;
            // a marker three items back gives nFBSize 2. A count above 20 ends the method
            // unchanged.
            int nFBSize = 0;
            //in the 428, FBParameterAnfang means the end of the previous FB. 
            //wherease in the old 422, the FBParameterAnfang means the start of the new FB.
            while (a_data[n2 - nFBSize - 1].name != "FBPARAMETERANFANG")
            {
                nFBSize++;
            }

            if (nFBSize > 20)
            {
                return true;
            }
            // Steps back past that block's own marker, so the marker is not counted in BToleranz
            // during the backward search.
            n2 = n2 - nFBSize - 2;
            while (true)
            {
                n2--;
                if (a_data[n2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                if (a_data[n2].name == "FBPARAMETERANFANG")
                {
                    BToleranz++;
                }
            }
            FBNummer = Convert.ToInt32(a_data[n2 + 1].name);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            // The changed value is copied into the image on top of the generated one, so the block
            // routine sees the new value.
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(param, abbild, m_dbSPPTabelle);
            RENVOTIX_240.QCAFBParameterAendern(ref abbild, FBNummer, BToleranz, nFBSize, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return true;
        }
        /// <summary>
        /// Applies one PA parameter change. The first item carries the new value and is removed.
        /// The image is built from the remaining items, the new value is copied in, and interlocks
        /// are computed and imported.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            //hier wollen wir den veränderten Wert heraussaugen
            ITreeItem neuerWert = a_data[0];
            String neuerWertValue = a_data[0].Value;
            a_data.RemoveAt(0);

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            //übergibt den Wert in das Reglerabbild
            neuerWert.Value = neuerWertValue;
            // The single value overrides whatever the generation step wrote at its position.
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(neuerWert, abbild, m_dbSPPTabelle);

            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref abbild, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Wenn ein Parameter außerhalb der Min-Max-Werte steht, 
            // bitte mit dem ersten gültigen Parameter weitermachen

            IEnumerable<ITreeItem> params_to_process = a_data.Where(c => c is IBaseParameter && ((int)c.parameterFlags & 0x4004) != 0 && ((int)c.parameterFlags & 0x0008) == 0);
            bool bItemChecked = false;
            // Clamps every parameter that has a flag in 0x4004 and lacks 0x0008 to its range, so a
            // maximum of 90 turns 95 into 90. Each clamp is traced.
            foreach (var item in params_to_process)
            {
                bItemChecked = false;
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    bItemChecked = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    bItemChecked = true;
                }
                if (bItemChecked)
                {
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the default for the first item's id from a cache that is built once. On the
        /// first call, a cold-start image goes through ParameterWerteAuslesen, and the value each
        /// later item then holds becomes its default. m_dFixDefaults replaces listed ids, the first
        /// occurrence of an id wins, and null values are skipped. An id missing from the cache, or
        /// cached as an empty string, yields "0". Id 10020 returns "50" if it appeared in the first
        /// list.
        /// </summary>
        public static string GetDefaultValue(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int dbID = ((IBaseParameter)a_data[0]).id;

            // The cache is only filled from the list of the very first call; ids that appear only
            // in later lists always get "0".
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                //erst einmal kalt anlegen
                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abb = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_240.RENVOTIXReglerKaltstart(ref abb, CMain.Ist5575_8(a_applicationInfo));

                //Kaltabbild muss mit den Parametern befüllt werden
                RENVOTIXAnbindung_240.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, abb, m_dbSPPTabelle);

                // Starts at index 1, so the requesting item is only cached if it appears again
                // later in the list.
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = ((IBaseParameter)a_data[i]).id;
                        string defaultValue = a_data[i].Value;
                        //defaults für einzelne Parameter korrigieren
                        if(m_dFixDefaults.ContainsKey(id))
                        {
                            defaultValue = m_dFixDefaults[id];
                        }
                        if (defaultValue != null && !m_dDefaults.ContainsKey(id))
                        {
                            m_dDefaults.Add(id, defaultValue);
                        }
                    }
                }

            }
            if (m_dDefaults.ContainsKey(dbID))
            {
                string defaultString = m_dDefaults[dbID];
                return defaultString == "" ? "0" : defaultString;
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Before a directory is read online, refreshes a few values directly from the device, at
        /// most once per minute. It then reconciles the tree with the image file: a readable file
        /// image is converted and compared, and whether to adopt the converted image is asked once
        /// and remembered. In every case the image is then generated from the tree, interlocks are
        /// computed and imported, and flagged parameters are reset to their defaults.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            Boolean bIsOnline = appRemote.isOnlineMode;
            if (bIsOnline)
            {
                // The 60-second gap is measured from the end of the previous group read, whether
                // or not that read succeeded.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

                    IXRIRIO.BaseInterfacesAndTypes.IClientDeviceCommunication clientDevCom = adapter.getClientDeviceCommunication();

                    List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter> rwParameters = new List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter>();
                    List<ITreeItem> multiItems = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> uniqueItems = new Dictionary<string, ITreeItem>();

                    // Collects at most three distinct communication items for the group read.
                    // Items repeating an id that was already collected go into multiItems and
                    // later receive the same value, but only those met before the third distinct
                    // id ends the loop.
                    foreach (var item in a_data)
                    {
                        if (item is IBaseParameter && (item.communicationItem != null))
                        {
                            ITreeItem dummy;
                            if (!uniqueItems.TryGetValue(item.communicationItem, out dummy))
                            {
                                uniqueItems.Add(item.communicationItem, item);
                            }
                            else
                            {
                                multiItems.Add(item);
                                continue;
                            }

                            IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter readWriteParameter = new IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter();
                            readWriteParameter.id = item.communicationItem;
                            readWriteParameter.data = "0";

                            try
                            {
                                rwParameters.Add(readWriteParameter);
                            }
                            catch (Exception)
                            { }

                            if (rwParameters.Count > 2)
                            { break; }

                        }
                    }
                    try
                    {
                        bool bStart = false;
                        clientDevCom.readGroupAsync("PreReadOnlineGroup", rwParameters);

                        byte perc = 0;
                        IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum err = default(IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum);

                        // Polls the group state every 100 ms until it reports 100 percent.
                        while (perc < 100)
                        {
                            clientDevCom.getAsyncGroupState("PreReadOnlineGroup", out err, out perc);
                            System.Threading.Thread.Sleep(100);
                            System.Diagnostics.Trace.WriteLine("PreReadOnlineGroup " + perc);
                            bStart = true;
                        }
                        if (bStart)
                        {
                            // After the read, each value goes to its first item and to every
                            // duplicate, and getProcessed is called on the duplicates.
                            clientDevCom.clearGroup("PreReadOnlineGroup");

                            foreach (var item in rwParameters)
                            {
                                ITreeItem dummy;
                                if (uniqueItems.TryGetValue(item.id, out dummy))
                                {

                                    dummy.Value = item.data;
                                    IEnumerable<ITreeItem> items =
                                                                multiItems.Where(item1 => item1.communicationItem == dummy.communicationItem);
                                    foreach (var item1 in items)
                                    {
                                        item1.Value = dummy.Value;
                                        ((IBaseParameter)item1).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Read errors are swallowed. The adapter is still disposed and the
                        // timestamp advanced, so the next attempt waits another 60 seconds.
                        if (exc is ArgumentException)
                        { }
                        else
                        { }
                    }
                    adapter.Dispose();
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            else
            {
                //bei Verbindung mit dem Gerät über das Speichermodul wird natürlich ebenfalls angezeigt, um welches 
                //Gerät es sich am anderen Ende handelt, aus Komfortgründen soll jedoch TV4 keine Verbindung zu diesem 
                //suchen.
            }

            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild ist = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);

            //Datenabbild auslesen 
            SpeicherabbildRegler strSpeicherabbild = DatenabbildVonDateiAuslesen();

            //
            //nur falls das Abbild erfolgreich gelesen wurde, wird für einen Vergleich ein neue passende 
            //Version angelegt.
            //Ansonsten wird direkt in TV4 die normale Kaltstart-Abbild-Berechnung verwendet.
            //
            ist.aDatentraegerabbild = strSpeicherabbild.anSpeicherabbild;
            // With a recent image file, the converted copy is compared with it. On a difference
            // the user is asked at most once per process. A SameDecade mismatch needs the convert
            // button; within the same decade, any version difference converts automatically.
            if (strSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                Abbild.aDatentraegerabbild = ist.aDatentraegerabbild;
                // The converted copy starts from the same array as ist; AbbilderVergleichen then
                // decides whether they differ.
                RENVOTIX_240.RENVOTIXVersionskonvertierung(ref Abbild, CMain.Ist5575_8(a_applicationInfo));
                if (AbbilderVergleichen(ist.aDatentraegerabbild, Abbild.aDatentraegerabbild))
                { }
                else
                {
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem iti = a_data[0].database.currentParameterTable.parameters[2];//Versionstabelle
                        string strversion = iti.defaultValue;
                        strversion = String.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", int.Parse(strversion) / 100.0);//Versionsnummer Zunächst in Prozessdaten umwandeln
                        //
                        //Text für Bestätigungsmeldung zusammensetzen
                        //
                        String strCompIssueHead = "";
                        String strCompIssueDetail = "";
                        String strYesButton = "";
                        String strNoButton = "";
                        CWPFLanguageResourceManager lrm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strCompIssueHead = lrm.getString("strVersionConversionCompatible"); //Kompatibilitätsproblem übergeordneter Text
                        strCompIssueDetail = lrm.getString("strVersionConversionCompatibleDesc");
                        strYesButton = lrm.getString("strVersionConvertButton");
                        strNoButton = lrm.getString("strCancelButton");

                        //Geräteversion ermitteln
                        string strGeraeteversion = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", (Convert.ToDouble(BitConverter.ToUInt16(ist.aDatentraegerabbild, 1578) / 100.0)));
                        if (!CMain.SameDecade(BitConverter.ToUInt16(ist.aDatentraegerabbild, 1578), int.Parse(iti.defaultValue)))
                        {
                            //Fehlerbox in Onlinemodus zeigen, Option: online konvertieren (ab 1.5.4)
                            if (CMessageBox.Show(strCompIssueHead,
                                                strCompIssueDetail.Replace("$DEVICEVERSION$", strGeraeteversion).Replace("$MODULVERSION$", strversion),
                                                a_applicationInfo.applicationTitle,
                                                new string[] { strYesButton, strNoButton },
                                                MessageBoxIcon.Warning,
                                                MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Button1)
                            {
                                m_bConversionOnline = true;
                            }
                            else
                            {
                                m_bConversionOnline = false;
                            }
                        }
                        else
                        {
                            // Within the same decade, the decision is simply whether the two
                            // version numbers differ.
                            m_bConversionOnline = BitConverter.ToUInt16(ist.aDatentraegerabbild, 1578) != int.Parse(iti.defaultValue);
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    // The converted image replaces ist, which the generation step below then
                    // receives.
                    if (m_bConversionOnline)
                    {//automatisch konvertieren
                        ist.aDatentraegerabbild = Abbild.aDatentraegerabbild;
                        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ist, CMain.Ist5575_8(a_applicationInfo));
                        RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, ist, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // Without a usable file, the tree is processed against an empty image, and
                // m_bConversionOnline is forced false.
                ist = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager lrm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                String strTitle = "";
                String strButton = lrm.getString("strVersionConvertButton");
                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strTitle);
                CMessageBox.Show(strTitle, strButton, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            //Kaltabbild wird in Anlagenabbild kopiert, dabei nur die relevanten Anlageninfos und Parametervgaben (DIR1dd)
            //
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, ist, m_dbSPPTabelle);
            //
            //Verriegelungen bestimmen
            //
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ist, CMain.Ist5575_8(a_applicationInfo));

            //
            //Werte zurück in die GUI
            //
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, ist, m_dbSPPTabelle);
            //
            //Plausichecks:
            //
            SanityCheckGeraetAusgelesen(a_data);

            //it is essentiell that we return true to enable further post read actions
            return true;
        }

        /// <summary>
        /// Online only: resets the first item to its default unless bit 0x0008 of its flags is set.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            Boolean bIsOnline = appRemote.isOnlineMode;
            if (bIsOnline)
            {
                if (((int)a_data[0].parameterFlags & 0x0008) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return true;
        }

        /// <summary>
        /// Edit dialog for a log value. Ids above 2360 count as coils. The items are choice,
        /// version, online flag, database id and caption, followed by text/id pairs, and in online
        /// mode the method returns without editing. Offline, a later pair with the same text
        /// replaces an earlier one. A choice not among the ids that lies between 1 and 9999 gets
        /// 40000 added for non-coils, so "17" becomes "40017". The dialog answer is written to item
        /// 0.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIsCoil = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager cdm = new CDataManager(a_data);
            CLogParamDlg dlg = new CLogParamDlg();
            dlg.m_bCoil = bIsCoil;
            cdm.InitIterator();

            String choice = cdm.ExtractString();
            String stmp = cdm.ExtractString(); // Version
            bool bOnlineActive = (cdm.ExtractInt() == 0 ? false : true);

            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            // The tree flag only moves the cursor; the remote control decides online mode.
            bOnlineActive = appRemote.isOnlineMode;

            int DB_ID = cdm.ExtractInt();
            String textOut = cdm.ExtractString();
            if (bOnlineActive)
            {
                return true;
            }
            else
            {
                int ncount = cdm.GetCount();
                // The pair loop only stops at exactly zero, so the item count must be odd: seven
                // items give one pair.
                ncount -= 5;
                bool bFound = false;

                while (ncount != 0)
                {
                    String text = cdm.ExtractString();
                    String id = cdm.ExtractString();
                    try
                    {
                        // The old entry is removed first, so a repeated text keeps the id of its
                        // last pair.
                        if (dlg.m_dataMap.ContainsKey(text))
                            dlg.m_dataMap.Remove(text);
                        dlg.m_dataMap.Add(text, id);

                        if (string.Compare(id, choice) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException)
                    { }
                    ncount -= 2;
                }

                int iChoice;
                if (!bFound)
                {
                    iChoice = Convert.ToInt32(choice);
                    if (iChoice > 0 && iChoice < 10000 && bIsCoil == false)
                    {
                        iChoice = iChoice + 40000;
                        choice = String.Format("{0}", iChoice);
                    }
                }

                dlg.m_strChoice = String.Format("{0}", choice);
                dlg.m_strText = String.Format("{0}", textOut);
                dlg.ShowDialog();

                if (dlg.DialogResult == true)
                {
                    choice = String.Format("{0}", dlg.m_strChoice);
                }

                cdm.InitIterator();
                cdm.AddString(choice, 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Display conversion for log values; the coil test looks at item 1 here, whereas
        /// EditLogValue_200 looks at item 0. Pairs are scanned while at least two items remain, and
        /// a matching id returns its text. Otherwise the state is shown as a number with the same
        /// +40000 rule, so "5" becomes "40005" for a non-coil. A non-numeric state throws, is shown
        /// in a message box and leaves Value unset.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bIsCoil = (a_data[1] as IBaseParameter).id > 2360;
            CDataManager cdm = new CDataManager(a_data);
            TConvertInResult cir = new TConvertInResult();
            cir.iconIndex = a_data[1].iconIndex;

            try
            {
                cdm.InitIterator();
                String str = cdm.ExtractString();   // Zustand
                ITreeItem version = cdm.GetItem();
                String strHelp = str + ", ";
                int nMax = cdm.GetCount();
                strHelp = strHelp + nMax.ToString() + ", ";
                nMax -= 2;

                String strValue = string.Empty;
                String strIDValue;
                String strTBDValue = strValue;
                strIDValue = strValue;
                strValue = strValue;
                bool found = false;
                while (nMax >= 2)
                {
                    strValue = cdm.ExtractString();
                    strIDValue = cdm.ExtractString();
                    strHelp = strHelp + "(" + strValue + ", " + strIDValue + "), ";
                    strTBDValue = strIDValue;
                    if (string.Compare(strTBDValue, str) == 0)
                    {
                        found = true;
                        break;
                    }
                    nMax -= 2;
                }
                if (found == true)
                {
                    cir.Value = strValue;
                }
                else
                {
                    int iValue = Convert.ToInt32(str);
                    if (iValue > 0 && iValue < 10000 && bIsCoil == false)
                        iValue = iValue + 40000;
                    cir.Value = String.Format("{0}", iValue);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
            return cir;
        }

        /// <summary>
        /// Same text-to-id lookup as ConvertVorrangToRaw, with the same odd item count needed when
        /// nothing matches.
        /// </summary>
        public static String ConvertLogValue_200ToRaw(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            String str = cdm.ExtractString();   // Zustand
            int nMax = cdm.GetCount();
            nMax--;

            String strValue = string.Empty;
            String strIDValue;
            String strTBDValue = strValue;
            strIDValue = strValue;
            strValue = strValue;
            bool found = false;
            while (nMax != 0)
            {
                strValue = cdm.ExtractString();
                strIDValue = cdm.ExtractString();
                strTBDValue = strValue;
                if (string.Compare(strTBDValue, str) == 0)
                {
                    found = true;
                    break;
                }
                nMax -= 2;
            }
            if (found == true)
            {
                str = strIDValue;
            }
            return str;
        }

        /// <summary>
        /// Sorts the ten address items in ascending order, writes them back in that order and
        /// stores in item 10 a 40-character string of their byte-swapped hex words.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager cdm = new CDataManager(a_data);
            ushort[] number = new ushort[10];
            cdm.InitIterator();

            for (int i = 0; i < number.Length; i++)
            {
                number[i] = (ushort)cdm.ExtractInt();
            }
            Array.Sort<ushort>(number);
            cdm.MoveIterator(-10);
            String str = string.Empty;
            String strResult = string.Empty;
            for (int i = 0; i < number.Length; i++)
            {
                int value = number[i];
                // Swaps the two bytes for the string only; the item itself receives the unswapped
                // value. 0x1234 becomes "3412", and 40017 (0x9C51) becomes "519C".
                value = ((value & 0xFF) << 8) | ((value & 0xFF00) >> 8);
                cdm.AddString((int)number[i], 2, 0);
                strResult = String.Format("{0:X4}", value);
                str += strResult;
            }
            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + str);
            cdm.AddString(str, 2, 0);

            return true;
        }

        /// <summary>
        /// Inverse of the string built by PostEditLogValue_200. Hex pairs fill a 20-byte buffer
        /// preset to 0xFF, and each two bytes form a little-endian word written to the items from
        /// item 1 on, so "519C" gives 0x9C51, which is 40017. The string is finally rewritten into
        /// item 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int n;
            byte[] bInfos = new byte[10 * 2];
            char[] cItem = new char[3];

            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            String str = cdm.ExtractString();

            int nCount = bInfos.Length;

            Utility.FillArray1<byte>(bInfos, 0xFF);

            int nLength = str.Length / 2;
            for (n = 0; n < nLength; n++)
            {
                string tmp = str.Substring(n * 2, 2);
                bInfos[n] = Convert.ToByte(tmp, 16);
            }
            // Only complete words are written, so a string of three bytes yields one item.
            for (n = 0; n < nLength / 2; n++)
            {
                cdm.AddString((int)(Convert.ToUInt16(bInfos[(n * 2)] | (bInfos[(n * 2) + 1] << 8))), 2, 0);
            }
            cdm.InitIterator();
            cdm.AddString(str, 0, 1);
            return true;
        }

        /// <summary>
        /// Accepts the device only when its ID resolves to 5575. IDs below 200 are read as hex
        /// digits and reinterpreted as decimal plus 5500, so 0x75 gives "75" and then 5575.
        /// Otherwise, an offline memory-module read over a protocol other than "Speichermodul" asks
        /// the user whether to continue. Every other case shows the mismatch, with the raw version
        /// text, the computed ID and 5575, and returns false.
        /// </summary>
        public static CSimpleActionResult PostReadID(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            string str;
            string stmp;
            str = stmp = string.Empty;
            int nVersion;
            CDataManager cdm = new CDataManager(a_data);

            cdm.InitIterator();
            nVersion = cdm.ExtractInt();
            string v1nVersion = cdm.ExtractString();
            if (nVersion < 200)
            {
                string strV = nVersion.ToString("X");
                nVersion = int.Parse(strV) + 5500;
            }
            IOperatingMode om = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action action = om.getAction();
            Trace.WriteLine(String.Format("PostReadID action {0}", action));
            // isReadAll is true for any action that shares a bit with ReadMemoryModule.
            bool isReadAll = ((int)action & (int)TTV4Action.ReadMemoryModule) != 0;
            IApplicationRemoteControl appRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool isOnline = appRemote.isOnlineMode;

            // Prüfung auf Direktverbindung entfernen, 
            // Grund dafür ist die Möglichkeit, dass der TV4 eine KT4 Datenbank gewählt hat aber eine SCM Verbindung
            // haben will.
            int currentProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool isNotSCM = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[currentProtocolIndex].protocolName != "Speichermodul";
            if (5575 == nVersion)
                return true;
            else if (isReadAll && isNotSCM && !isOnline)
            {
                try
                {
                    CWPFLanguageResourceManager lrm = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    lrm.setLanguage(a_applicationInfo.language);
                    int answer = CMessageBox.Show(lrm.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                                            lrm.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                            a_applicationInfo.applicationTitle,
                                            new string[] { lrm.getString("strContinueButton"), lrm.getString("strCancelButton") },
                                            IXRIRIO.CommonWPFControls.MessageBoxIcon.Question,
                                            IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button2) == 
                                                IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1 ? 0 : 1;

                    // Continue is the first button and the second is the default; any exception
                    // ends with false.
                    bool ok = answer == 0;
                    if (ok)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return false;
                }
            }

            else
            {
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref str);
                stmp = String.Format(str, v1nVersion, nVersion, 5575);
                CMessageBox.Show(stmp, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
        }

        /// <summary>
        /// For version 216 only, keeps the text after the first ".." of the version string and
        /// writes it into item 0, so "100..150" becomes "150". Other versions, or strings without
        /// "..", change nothing.
        /// </summary>
        public static CSimpleActionResult PostReadVLGrenzTemp_150(System.Collections.Generic.IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, System.Collections.Generic.IList<IDelayedOperation> a_delayedOperation)
        {
            int nVersion;
            CDataManager cdm = new CDataManager(a_data);
            cdm.InitIterator();
            nVersion = cdm.ExtractInt();
            String str = cdm.ExtractString();//Version
            if (nVersion == 216)
            {
                int n = str.IndexOf("..");
                if (n != -1)
                {
                    string str1 = str.Substring(n + 2);
                    cdm.InitIterator();
                    cdm.AddString(str1, 0, 16389);
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two images byte by byte, records every converted byte in m_dKonvertierungen and
        /// always saves the table, even when it is empty. Offsets 512 to 749 are skipped entirely.
        /// Differences at 608, 1578 and 355 to 358 are not counted. Old 3 and new 5 at offset 1000
        /// add (1000, 5) and return false, while a difference only at 1578 returns true with an
        /// empty table. The converted image must be at least as long as the old one.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bOK = true;
            if (m_dKonvertierungen == null) m_dKonvertierungen = new Dictionary<int, byte>();
            else m_dKonvertierungen.Clear();

            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                if (i >= 512 && i <= 749) //Bereich FELU ... versionsabhängig
                { }
                else
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        //Versionsonly (nicht abbildrel.)
                        if (i != 608 && i != 1578 &&
                            i != 355 && i != 356 && i != 357 && i != 358)
                        {
                            bOK = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            KonvertierungenSichern();
            return bOK;
        }

        /// <summary>
        /// Loads the device image from Abbild.bin in the local application-data folder, accepting
        /// it only if it was written less than 70 seconds ago. The file holds one serialized byte
        /// array. Byte 0 selects the image type, and the remaining bytes are copied to offset 0 of
        /// a 0x1000-byte image, which a 0x1001-byte array fills exactly. Only
        /// SerializationException is caught, and the stream is closed in every case.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
            SpeicherabbildRegler tmpSpeicherabbild;
            tmpSpeicherabbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
            tmpSpeicherabbild.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] aRealterAbbildPuffer = null;
            // If the file does not exist, the result gets status SonstigerFehler with a null image
            // and type Direktverbindung.
            tmpSpeicherabbild.anSpeicherabbild = aRealterAbbildPuffer;
            if (File.Exists(sPath))
            {
                //Datum der Datei auslesen
                FileInfo fi = new FileInfo(sPath);
                if ((DateTime.Now - fi.LastWriteTime).TotalSeconds < 70)
                {
                    // This buffer is replaced by the deserialized array, so its size does not
                    // limit what the file may hold.
                    aRealterAbbildPuffer = new byte[0x1001];
                    Stream stream = new FileStream(sPath, FileMode.Open);

                    try
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        binaryFormatter.Binder = new ErlaubteTypenBinder();
                        aRealterAbbildPuffer = (byte[])binaryFormatter.Deserialize(stream);
                        switch (aRealterAbbildPuffer[0])
                        {
                            case 0: tmpSpeicherabbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein; break;
                            case 1: tmpSpeicherabbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross; break;
                            case 2: tmpSpeicherabbild.nAbbildTyp = TypDatenabbild.Direktverbindung; break;
                        }
                        tmpSpeicherabbild.anSpeicherabbild = new byte[0x1000];
                        Buffer.BlockCopy(aRealterAbbildPuffer, 1, tmpSpeicherabbild.anSpeicherabbild, 0, aRealterAbbildPuffer.Length - 1);
                    }
                    catch (SerializationException fileisnotValidSerialID)
                    {
                        Trace.WriteLine("Failed to deserialize. Reason: " + fileisnotValidSerialID.Message);
                        tmpSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
                else
                {
                    tmpSpeicherabbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                tmpSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return tmpSpeicherabbild;
        }
        /// <summary>
        /// Writes m_dKonvertierungen to Konvertierungen.bin in the application-data folder,
        /// creating the folder if needed and truncating any existing file. Only serialization
        /// errors are caught, and they are reported as false. AbbilderVergleichen always fills the
        /// table before calling it.
        /// </summary>
        static public bool KonvertierungenSichern()
        {
            bool bOK = true;
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!Directory.Exists(sPath)) Directory.CreateDirectory(sPath);
            sPath = System.IO.Path.Combine(sPath, "Konvertierungen.bin");
            Stream ms = new FileStream(sPath, FileMode.Create);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                bf.Serialize(ms, m_dKonvertierungen);
            }
            catch (SerializationException fileisnotValidSerialID)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + fileisnotValidSerialID.Message);
                bOK = false;
            }
            finally
            {
                ms.Close();
            }
            return bOK;
        }
        /// <summary>
        /// Restores m_dKonvertierungen from Konvertierungen.bin. A missing file leaves an empty
        /// table and returns true; a file that fails to deserialize leaves null and returns false.
        /// </summary>
        static public bool KonvertierungenLaden()
        {
            bool bOK = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";
            if (File.Exists(sPath))
            {
                Stream ms = new FileStream(sPath, FileMode.Open);
                try
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Binder = new ErlaubteTypenBinder();

                    m_dKonvertierungen = (Dictionary<int, byte>)bf.Deserialize(ms);
                }
                catch (SerializationException fileisnotValidSerialID)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + fileisnotValidSerialID.Message);
                    m_dKonvertierungen = null;
                    bOK = false;
                }
                finally
                {
                    ms.Close();
                }
            }
            return bOK;
        }
        /// <summary>
        /// Replays the recorded byte patches onto an image built from the given list, then reads
        /// the patched image back into the list. m_dKonvertierungen must not be null, and the
        /// patches override whatever the list wrote at those offsets.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(System.Collections.Generic.IList<ITreeItem> lDirectoryListe)
        {
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, abbild, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> kvp = m_dKonvertierungen.ElementAt(i);
                abbild.aDatentraegerabbild[kvp.Key] = kvp.Value;
            }
            RENVOTIXAnbindung_240.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, abbild, m_dbSPPTabelle);

        }

        /// <summary>
        /// Gets a list of ParameterEntries from directory tree entries
        /// </summary>
        /// <param name="sPath">Path to the file which contains the list of directory tree entries</param>
        /// <returns>List of CommonFunctions.ParameterEntry</returns>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> PListe = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> IdParameterEntryListMapping = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            System.Xml.XPath.XPathDocument xmlDoc = new System.Xml.XPath.XPathDocument(sPath);
            System.Xml.XPath.XPathNavigator nav = xmlDoc.CreateNavigator();
            System.Xml.XPath.XPathNodeIterator selection = nav.Select("/*/_PARAMETER");
            while (selection.MoveNext()) // go to next node/element
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry param = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                System.Xml.XPath.XPathNodeIterator dev = selection.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);
                while (dev.MoveNext())
                {
                    if (string.Compare(dev.Current.Name, "_SDC_KTSPP_240") == 0)
                    {
                        param.communicationItem = dev.Current.Value;
                    }
                    else if (string.Compare(dev.Current.Name, "NameD") == 0)
                    {
                        param.name = dev.Current.Value;
                    }
                    else if (string.Compare(dev.Current.Name, "ID") == 0)
                    {
                        param.Id = dev.Current.Value;
                    }
                }
                // Entries without an ID element have a null Id, and Dictionary.Add throws on it.
                IdParameterEntryListMapping.Add(param.Id, param);
            }


            //Logische Reihenfolgenbestimmung:
            List<CMain.TreeItemStruct> listTreeItems = new List<CMain.TreeItemStruct>();
            xmlDoc = new System.Xml.XPath.XPathDocument(sPath);
            nav = xmlDoc.CreateNavigator();
            selection = nav.Select("/*/_TREE220");
            while (selection.MoveNext()) // go to next node/element
            {
                CMain.TreeItemStruct tableEntry = new CMain.TreeItemStruct();
                System.Xml.XPath.XPathNodeIterator dev = selection.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);
                while (dev.MoveNext())
                {
                    if (string.Compare(dev.Current.Name, "ID") == 0)
                    {
                        tableEntry.sId = dev.Current.Value;
                    }
                    if (string.Compare(dev.Current.Name, "Item_x0020_ID") == 0)
                    {
                        tableEntry.sItemId = dev.Current.Value;
                    }
                    if (string.Compare(dev.Current.Name, "Next_x0020_ID") == 0)
                    {
                        tableEntry.sNextId = dev.Current.Value;
                    }
                    if (string.Compare(dev.Current.Name, "From_x0020_Table") == 0)
                    {
                        tableEntry.sFromTable = dev.Current.Value;
                    }
                    if (string.Compare(dev.Current.Name, "READ") == 0)
                    {
                        tableEntry.sRead = dev.Current.Value;
                    }
                    if (string.Compare(dev.Current.Name, "WRITE") == 0)
                    {
                        tableEntry.sWrite = dev.Current.Value;
                    }
                }
                listTreeItems.Add(tableEntry);
            }

            //get ID 0
            CMain.TreeItemStruct tempTreeItem = new CMain.TreeItemStruct();
            bool found = GetTreeItem("0", listTreeItems, out tempTreeItem);
            //while there is are more elements in list
            while (tempTreeItem.sNextId != null)
            {
                //if type of element is parameter and access is read or write
                if (tempTreeItem.sFromTable == "_PARAMETER")
                {
                    if (tempTreeItem.sRead != "" || tempTreeItem.sWrite != "")
                    {
                        if (IdParameterEntryListMapping[tempTreeItem.sItemId].communicationItem != "" && IdParameterEntryListMapping[tempTreeItem.sItemId].communicationItem != null)
                        {
                            PListe.Add(IdParameterEntryListMapping[tempTreeItem.sItemId]);
                        }
                    }
                }
                // When no node matches the next ID, GetTreeItem returns a newly constructed
                // struct, and the walk goes on only while its sNextId is not null. A node without
                // a Next_x0020_ID element is never examined itself, because the loop condition is
                // checked before its body.
                GetTreeItem(tempTreeItem.sNextId, listTreeItems, out tempTreeItem);
            }

            return PListe;
        }

        /// <summary>
        /// Linear search for the first node with the given ID. When none matches, it returns false
        /// together with a newly constructed TreeItemStruct.
        /// </summary>
        static private bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }
            stFoundItem = new CMain.TreeItemStruct();
            return false;
        }
    }
}
