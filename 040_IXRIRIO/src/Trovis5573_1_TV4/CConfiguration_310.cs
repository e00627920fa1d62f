/*
 * Static callbacks for one controller configuration module, mostly working on an ordered list of
 * tree items. SPPDictionaryErzeugen loads the SPP database into m_dbSPPTabelle, which every image
 * routine needs. The change handlers build a controller image from the items, let RENVOTIX_310
 * recompute it, import it back, and clear m_bVerriegelungenBerechnen so that UpdateAfterUpload_200
 * skips one recalculation. The edit, convert and post-edit handlers move a CDataManager iterator
 * through the items, read values and write derived values back; their item offsets must match the
 * item layout configured for each parameter. Another group reads a recent image file, records and
 * saves byte conversions in m_dKonvertierungen, pre-reads values in online mode, parses an old
 * tree file and checks data before a download.
 */
using System;
using System.Collections;
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.Xml.XPath;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.RENVOTIXAnbindung_310;
using System.Diagnostics;
using System.Linq; //For Converter
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis5573_1_TV4
{
    public static partial class CConfiguration_310
    {

        #region SSP-Helferlein

        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// Name of the SPP database file. SPPDictionaryErzeugen opens it in the parent of the
        /// module directory.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml";
        public static string m_strTable = "SSP_SPP_5573_1_310";
        /// <summary>
        /// Time of the last online pre-read. MinValue makes the first call of
        /// PreReadDirectoryOnline read from the device; afterwards it reads at most once every 60
        /// seconds.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// One-shot switch. Change handlers set it to false after importing their own interlocks,
        /// and the upload handler then skips one recalculation and sets it back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// In this document it is only set to true, by PreReadDirectoryOnline after its first
        /// conversion decision, so the question is asked once.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Decides whether PreReadDirectoryOnline applies the converted image. It starts true, is
        /// set by the user's answer, and is set to false when no valid image file exists.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP entries keyed by numeric SPP_ID. It stays null until SPPDictionaryErzeugen runs.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each Position value to all SPP ids that share that position.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Byte offset to converted byte value, filled by AbbilderVergleichen and applied by
        /// KonvertierungenDurchfuehrenOnlineModus. The upload handler sets it to null for a new
        /// document.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Cache of default values by parameter id, built on the first call of GetDefaultValue.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Fixed default values for six parameter ids. GetDefaultValue uses them only for ids that
        /// the computed defaults do not already contain.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
        {
            { 10018, "10" }, { 10020, "50" }, { 10021, "10" }, { 10023, "50" }, { 10024, "10" }, { 10026, "50" }
        };
        /// <summary>
        /// True between the first and second LoadFile call of UpdateAfterUpload_200.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set during the second LoadFile phase when the loaded file is treated as the older
        /// format.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;
        /// <summary>
        /// 255 marks an unused input. GetAAFunctionRange stops at the first 255 and reads at most
        /// the first 16 of these 17 entries.
        /// </summary>
        public static byte[] m_anAAInputList = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
        

        /// <summary>
        /// Liest die gesamte SPP-Datenbank in einmalig ein. Dadurch ist der schnelle Zugriff auf den SPP-Bereich gewährleistet. 
        /// </summary>
        /// <param name="sPath"></param>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // The path adds "/../", so the file is read from the parent directory of the module
            // directory.
            XPathDocument xpath = new XPathDocument(sPath + "/../" + m_strDataBase);
            // Each element selected here is one SPP record; its child elements are copied into one
            // DB_ENTRY below.
            XPathNodeIterator nodesSSP_SPP_5573_1 = xpath.CreateNavigator().Select("/_KTSPP5573_1/SSP_SPP_5573_1_310");

            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (nodesSSP_SPP_5573_1.MoveNext())
            {
                // Definition Datenbank-Eintrag
                DB_ENTRY stDBEntry = new DB_ENTRY();
                XPathNodeIterator nodesDBEntry = nodesSSP_SPP_5573_1.Current.SelectChildren(XPathNodeType.Element);
                while (nodesDBEntry.MoveNext())
                {
                    // Child elements are matched by exact name; unknown names are ignored.
                    // Convert.ToInt32 and Convert.ToBoolean throw on values they cannot parse.
                    if (string.Compare(nodesDBEntry.Current.Name, "Position") == 0)
                    {
                        stDBEntry.nPos = Convert.ToInt32(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Typ_SPP") == 0)
                    {
                        stDBEntry.strType = nodesDBEntry.Current.Value;
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Online-Read") == 0)
                    {
                        stDBEntry.bOnlineRead = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Offline-Read") == 0)
                    {
                        stDBEntry.bOfflineRead = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Online-Write") == 0)
                    {
                        stDBEntry.bOnlineWrite = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Offline-Write") == 0)
                    {
                        stDBEntry.bOfflineWrite = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Online-Reset") == 0)
                    {
                        stDBEntry.bOnlineReset = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "SPP_ID") == 0)
                    {
                        stDBEntry.strSPP_ID = nodesDBEntry.Current.Value;
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "ID") == 0)
                    {
                        stDBEntry.strID = nodesDBEntry.Current.Value;
                    }

                } // End of while (nodesDBEntry.MoveNext())

                // Typdefinition des Datenbank-Eintrages in Typ und Subtyp zerlegen
                int nDoppelpunktIndex = stDBEntry.strType.IndexOf(':');
                // The type is split at the first colon. For example, "A:B:C" gives type "A" and
                // subtype "B:C", and a type without a colon gets an empty subtype.
                if (nDoppelpunktIndex == -1)
                {
                    stDBEntry.strSubType = "";
                }
                else
                {
                    stDBEntry.strSubType = stDBEntry.strType.Substring(nDoppelpunktIndex + 1);
                    stDBEntry.strType = stDBEntry.strType.Substring(0, nDoppelpunktIndex);

                } // End of if (nDoppelpunktIndex == -1)

                // Eintrag in der Datenbank anlegen
                m_dbSPPTabelle.Add(Convert.ToInt32(stDBEntry.strSPP_ID), stDBEntry);

                //Falls bereits eine SPPId-Liste zu der entsprechenden Parameterstartadresse besteht, SPPId anfügen. Ansonsten Liste erstellen.
                if (m_dbEEAdrSPPIds.ContainsKey(stDBEntry.nPos))
                {
                    m_dbEEAdrSPPIds[stDBEntry.nPos].Add(int.Parse(stDBEntry.strSPP_ID));
                }
                else
                {
                    List<int> liIds = new List<int>();
                    liIds.Add(int.Parse(stDBEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(stDBEntry.nPos, liIds);
                }

            } // End of while (nodesSSP_SPP_5573_1.MoveNext())

        } // End of SPPDictionaryErzeugen

        /// <summary>
        /// Liest die gesamte SPP-Datenbank Einzeln ein. Deswegen nur beim TV4 422 nutzen! 
        /// </summary>
        /// <param name="sPath"></param>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            // Unlike SPPDictionaryErzeugen, this takes the full file path, selects a different
            // root and record element, keys entries by the SPP_ID text and builds no position
            // index.
            XPathDocument xpath = new XPathDocument(sPath);
            XPathNodeIterator nodesSSP_SPP_5573_1 = xpath.CreateNavigator().Select("/_KTSPP5573/SSP_SPP_5573_310");
            Dictionary<string, DB_ENTRY> tempdbSPPTabelle = new Dictionary<string, DB_ENTRY>();

            while (nodesSSP_SPP_5573_1.MoveNext())
            {
                // Definition Datenbank-Eintrag
                DB_ENTRY stDBEntry = new DB_ENTRY();
                XPathNodeIterator nodesDBEntry = nodesSSP_SPP_5573_1.Current.SelectChildren(XPathNodeType.Element);
                while (nodesDBEntry.MoveNext())
                {
                    if (string.Compare(nodesDBEntry.Current.Name, "Position") == 0)
                    {
                        stDBEntry.nPos = Convert.ToInt32(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Typ_SPP") == 0)
                    {
                        stDBEntry.strType = nodesDBEntry.Current.Value;
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Online-Read") == 0)
                    {
                        stDBEntry.bOnlineRead = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Offline-Read") == 0)
                    {
                        stDBEntry.bOfflineRead = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Online-Write") == 0)
                    {
                        stDBEntry.bOnlineWrite = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Offline-Write") == 0)
                    {
                        stDBEntry.bOfflineWrite = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "Online-Reset") == 0)
                    {
                        stDBEntry.bOnlineReset = Convert.ToBoolean(nodesDBEntry.Current.Value);
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "SPP_ID") == 0)
                    {
                        stDBEntry.strSPP_ID = nodesDBEntry.Current.Value;
                    }
                    else if (string.Compare(nodesDBEntry.Current.Name, "ID") == 0)
                    {
                        stDBEntry.strID = nodesDBEntry.Current.Value;
                    }

                } // End of while (nodesDBEntry.MoveNext())

                // Typdefinition des Datenbank-Eintrages in Typ und Subtyp zerlegen
                int nDoppelpunktIndex = stDBEntry.strType.IndexOf(':');
                if (nDoppelpunktIndex == -1)
                {
                    stDBEntry.strSubType = "";
                }
                else
                {
                    stDBEntry.strSubType = stDBEntry.strType.Substring(nDoppelpunktIndex + 1);
                    stDBEntry.strType = stDBEntry.strType.Substring(0, nDoppelpunktIndex);

                } // End of if (nDoppelpunktIndex == -1)

                // Eintrag in der Datenbank anlegen
                tempdbSPPTabelle.Add(stDBEntry.strSPP_ID, stDBEntry);

            } // End of while (nodesSSP_SPP_5573_1.MoveNext())
            return tempdbSPPTabelle;
        } // End of AltesSPPDictionaryErzeugen



        #endregion

        #region SPP-Funktionen

        #region SPP-Funktionen Setzen

        /// <summary>
        /// Erzeugt alle Parameterstartadressen für die gewählte Anlage
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        #region Set_Anlage_190
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Every exception is only written to the trace, and the method reports success in all
            // cases.
            try
            {
                string s;

                s = string.Format("{0:d}", CGlobals.g_iUserLevel);
                // All reads and writes below go through one CDataManager over a_data, so the
                // Extract and Update calls must follow the item layout in this exact order.
                CDataManager dmCommon = new CDataManager(a_data);
                CObject5573_1_210 clObj = new CObject5573_1_210();
                clObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                clObj.ExtractCommonData(ref dmCommon);
                // The plant defaults are applied only when the internal plant number differs from
                // the previous one.
                if (clObj.conf.anlagen_nummer_intern != clObj.conf.anlagen_nummer_vorherige)
                {
                    switch (clObj.conf.anlagen_nummer_intern)
                    {

                        case 10: clObj.anlagen_vorgabe_10(); break;
                        case 11: clObj.anlagen_vorgabe_11(); break;
                        case 12: clObj.anlagen_vorgabe_12(); break;
                        case 13: clObj.anlagen_vorgabe_13(); break;

                        case 15: clObj.anlagen_vorgabe_15(); break;

                        case 16: clObj.anlagen_vorgabe_16(); break;
                        case 19: clObj.anlagen_vorgabe_19(); break;
                        case 20: clObj.anlagen_vorgabe_20(); break;
                        case 21: clObj.anlagen_vorgabe_21(); break;
                        case 22: clObj.anlagen_vorgabe_22(); break;
                        case 23: clObj.anlagen_vorgabe_23(); break;

                        case 30: clObj.anlagen_vorgabe_30(); break;
                        case 31: clObj.anlagen_vorgabe_31(); break;
                        case 32: clObj.anlagen_vorgabe_32(); break;
                        case 33: clObj.anlagen_vorgabe_33(); break;

                        case 35: clObj.anlagen_vorgabe_35(); break;

                        case 40: clObj.anlagen_vorgabe_40(); break;
                        case 41: clObj.anlagen_vorgabe_41(); break;

                        case 45: clObj.anlagen_vorgabe_45(); break;

                        case 100: clObj.anlagen_vorgabe_100(); break;
                        case 101: clObj.anlagen_vorgabe_101(); break;
                        case 110: clObj.anlagen_vorgabe_110(); break;
                        case 111: clObj.anlagen_vorgabe_111(); break;
                        case 112: clObj.anlagen_vorgabe_112(); break;
                        case 116: clObj.anlagen_vorgabe_116(); break;
                        case 119: clObj.anlagen_vorgabe_119(); break;

                        // An unknown number is traced divided by 10 with the "F" format, for
                        // example 125 as "12.50".
                        default: Trace.WriteLine(String.Format("unbekannte Anlage({0:F})",
                                                                    clObj.conf.anlagen_nummer_intern / 10.0)); break;
                    }
                }

                // Runs after the optional defaults, so both a changed and an unchanged plant
                // number get the function setup and the CO and PA data rebuilt before the
                // write-back.
                clObj.SetzeAnlagenFunktionsweise();
                clObj.setup_co_daten();
                clObj.setup_pa_daten();
                clObj.UpdateCommonData(ref dmCommon);

                // Each pass reads one item and writes it 166 positions further on, then steps back
                // so the next pass reads the following item. The 166 items after UpdateCommonData
                // are thereby copied into the next block of 166.
                for (int i = 0; i < 166; i++)
                {
                    String strKomma = dmCommon.ExtractString();
                    dmCommon.MoveIterator(165);
                    dmCommon.AddString(strKomma, 0, 2);
                    dmCommon.MoveIterator(-166);
                }
                clObj.UpdateConfData(ref dmCommon);
                // The same copy for 90 items after UpdateConfData.
                for (int i = 0; i<90; i++)
                {
                    String strKomma = dmCommon.ExtractString();
                    dmCommon.MoveIterator(89);
                    dmCommon.AddString(strKomma, 0, 2);
                    dmCommon.MoveIterator(-90);
                }
                clObj.UpdatePA1Data(ref dmCommon);
                clObj.UpdatePA2Data(ref dmCommon);
                clObj.UpdatePA4Data(ref dmCommon);
                clObj.UpdatePA5Data(ref dmCommon);
                clObj.UpdateFuehlerData(ref dmCommon);
                // The user level is taken from the item that follows the sensor data, before the
                // tree items are updated.
                clObj.m_iUserLevel = dmCommon.ExtractInt();
                clObj.UpdateTreeItems(ref dmCommon);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return true;
        } // End of Set_Anlage()
        #endregion


        #endregion

        #region Konvertierungsfunktionen wegen RangeVorrangTypen
        /// <summary>
        /// Bestimmt welchen Bereich der RangeVorrang darstellen kann 
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The numbers are bit masks: 1 RK1, 2 RK2, 4 RK3, 8 TWW. Every combination from 1 to
            // 15 has a label.
            Dictionary<string, string> swMap = new Dictionary<string, string>();
            swMap.Add("1", "RK1");
            swMap.Add("2", "RK2");
            swMap.Add("3", "RK1 + RK2");
            swMap.Add("4", "RK3");
            swMap.Add("5", "RK1 + RK3");
            swMap.Add("6", "RK2 + RK3");
            swMap.Add("7", "RK1 + RK2 + RK3");
            swMap.Add("8", "TWW");
            swMap.Add("9", "RK1 + TWW");
            swMap.Add("10", "RK2 + TWW");
            swMap.Add("11", "RK1 + RK2 + TWW");
            swMap.Add("12", "RK3 + TWW");
            swMap.Add("13", "RK1 + RK3 + TWW");
            swMap.Add("14", "RK2 + RK3 + TWW");
            swMap.Add("15", "RK1 + RK2 + RK3 + TWW");

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            String strChoice = dm.ExtractString();
            int nVorrangType = 0;
            var abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The mask of selectable circuits is computed from an image built from the current
            // items.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_310.RENVOTIXRangeVorrangRegelkreisBestimmen(ref abbild, ref nVorrangType);

            CComboEditDlg dlg = new CComboEditDlg();
            // Only non-empty subsets of the mask are offered: i must share a bit with the mask and
            // have no bit outside it. For a mask of 5 this gives 1, 4 and 5. A mask of 0 offers
            // nothing, and a mask above 15 would look up a missing key and throw.
            for (int i = 0; i <= nVorrangType; i++)
            {
                if ((i & nVorrangType) > 0 && (i & ~nVorrangType) == 0)
                {
                    dlg.m_dataMap.Add(swMap[i.ToString()], i.ToString());
                }
            }
            dlg.m_strChoice = String.Format("{0}", strChoice);
            dlg.m_strText = String.Format("{0}", a_data[0].name);

            // If the dialog is cancelled, the previous choice is written back unchanged.
            if (dlg.ShowDialog() == true)
            {
                strChoice = String.Format("{0}", dlg.m_strChoice);
            }

            // Steps back onto the item read first, so the choice overwrites it.
            dm.MoveIterator(-1);
            dm.AddString(strChoice, 2, 0);
            return true;

        }

        /// <summary>
        /// Konvertiert einen RangeVorrangType zu einem Prozessierten Wert 
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);

            TConvertInResult cir = new TConvertInResult();
            // The icon index comes from the second item, so a_data needs at least two items.
            cir.iconIndex = a_data[1].iconIndex;

            try
            {
                dm.InitIterator();
                string s = dm.ExtractString();
                string dbg = s;
                string strItem = dm.ExtractString();
                dbg = dbg + ", " + strItem;
                // GetCount covers all items. The value and the item already read leave count - 2
                // items for raw/processed pairs. For example, 8 items give three pairs.
                int count = dm.GetCount();
                dbg = dbg + count.ToString() + ", ";
                count -= 2; // not last item

                String strRaw = String.Empty;
                String strProc = String.Empty;

                bool bFound = false;
                while (count >= 2)
                {

                    strRaw = dm.ExtractString();
                    strProc = dm.ExtractString();
                    dbg = dbg + "(" + strRaw + ", " + strProc + "), ";

                    // The first pair whose processed text equals the value supplies the raw value.
                    if (string.Compare(strProc, s) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    count -= 2;
                }

                if (bFound)
                {
                    cir.Value = strRaw;
                }
                else
                {
                    // If no pair matches, the fixed text "Rk1" is returned.
                    cir.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception ex)
            {
                // An exception is shown to the user, and the result keeps whatever was set before.
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }

            return cir;
        }

        /// <summary>
        /// konvertiert einen prozessierten VorrangType in einen "Roh-Wert"
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            string s = dm.ExtractString(); // Value to convert
            // After the value, count - 1 items remain, read in raw/processed pairs. The count must
            // make this odd number reach zero, for example 7 items giving three pairs.
            int count = dm.GetCount();
            count--;
            string strProc, strRaw;
            strProc = strRaw = String.Empty;
            bool bFound = false;
            while (count != 0)
            {
                strRaw = dm.ExtractString();
                strProc = dm.ExtractString();
                if (string.Compare(strRaw, s) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }
            // Returns the processed text for a matching raw value, otherwise the input unchanged.
            if (bFound)
            {
                s = strProc;
            }
            return s;
        }

        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            // Copies the first item's integer value into the next item.
            int nVorrangType = dm.ExtractInt();
            dm.AddString(nVorrangType, 2, 0);
            Utility.debugOut(string.Format("PostEditVorrang VorrangTyp={0}", nVorrangType));  
            return true;
        }
        #endregion
        #region Funktionsblock-Funktionen


        /// <summary>
        /// Übernehmen der geänderten Funktionsblöcke in das Parameter-Abbild
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        #region FB_Aendern
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int nFBNummer = 0;
            int nSuchIndex = 0;
            int nFunktionsblockLaenge;
            int nParameterDatei_Start = 0;
            int nParameterStartAdresse = 0;
            // The first item is the edited parameter. It is removed from the caller's list, so the
            // rest starts with the parameter file.
            ITreeItem onlineItem = a_data[0];
            a_data.RemoveAt(0);
            IBaseParameter op = (IBaseParameter)onlineItem;

            // Looks for the STARTREGLERABBILD marker. Afterwards nSuchIndex points just after it;
            // a list without the marker makes the indexer throw.
            while (a_data[nSuchIndex++].name != "STARTREGLERABBILD")
            {
            }
            nParameterDatei_Start = nSuchIndex;

            // Finds the edited parameter by id, skipping directory tables. Items that are not
            // IBaseParameter make the cast throw, and that exception is ignored.
            for (nParameterStartAdresse = nParameterDatei_Start; nParameterStartAdresse < a_data.Count; nParameterStartAdresse++)
            {
                if (!((object)(a_data[nParameterStartAdresse])).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (op.id == ((IBaseParameter)a_data[nParameterStartAdresse]).id)
                            break;
                    }
                    catch (Exception) {}
                }
            }
            // If the parameter is not found, nothing is changed.
            if (nParameterStartAdresse == a_data.Count)
            {
                return true;
            }
            // Walks back from the parameter to the nearest directory table, counting
            // FBPARAMETERANFANG markers. The count includes the marker of the parameter's own
            // block; for example, a parameter in the third block after the directory gives 3.
            while (true)
            {
                nParameterStartAdresse--;
                if (((object)(a_data[nParameterStartAdresse])).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                
                if (a_data[nParameterStartAdresse].name == "FBPARAMETERANFANG")
                {
                    nFBNummer++;
                }
                
            }  
            // The item right after the directory table carries the function block length as its
            // name.
            nFunktionsblockLaenge = Convert.ToInt32(a_data[nParameterStartAdresse + 1].name);


            var abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The current items form the image, the block change is applied to it, and the result
            // is imported back.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);

            RENVOTIX_310.QCAFBAendern(ref abbild, nFunktionsblockLaenge, nFBNummer);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            // Stops the upload handler from recalculating over the interlocks just imported.
            m_bVerriegelungenBerechnen = false;
            // Keeps the AA input list current for GetAAFunctionRange.
            abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }
        #endregion
        #region Anlage_Aendern

        /// <summary>
        /// Übernehmen der geänderten Anlage in das Parameter-Abbild
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // Starts from the cold-start image. ReglerAbbildGenerieren then writes the current
            // item values over it before the plant change is applied.
            RENVOTIX_310.RENVOTIXReglerKaltstart(ref abbild);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_310.RENVOTIXAnlageAendern(ref abbild);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }
        #endregion


        #region FB_Parameter_Aendern

        /// <summary>
        /// Übernehmen der geänderten Funktionsblockparameter in das Parameter-Abbild
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int nFBNummer = 0;
            int nSuchIndex = 0;
            int nFunktionsblockLaenge = 0;
            int nParameterDatei_Start = 0;
            int nParameterStartAdresseAktuell = 0;
            int nParaAdrNachSPPId = 0;

            ITreeItem onlineItem = a_data[0];

            // The edited item is moved from the front to the end of the list, so the search by id
            // below meets the file's copy of the parameter first.
            a_data.RemoveAt(0);
            a_data.Add(onlineItem);
            IBaseParameter op = (IBaseParameter)onlineItem;

            // where is this parameter located
            IList<IBaseTreeNode> parameterTreeNode = a_data[0].database.currentTreeTable.getParameterTreeNodes(op);
            // A parameter found only under a tree node whose full name contains the hidden version
            // directory name is left unchanged.
            if (parameterTreeNode.Count == 1)
            {
                if ((parameterTreeNode[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                    return true;
            }

            while (a_data[nSuchIndex++].name != "STARTREGLERABBILD")
            {
            }
            nParameterDatei_Start = nSuchIndex;

            for (nParameterStartAdresseAktuell = nParameterDatei_Start; nParameterStartAdresseAktuell < a_data.Count; nParameterStartAdresseAktuell++)
            {
                if (!((object)(a_data[nParameterStartAdresseAktuell])).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (op.id == ((IBaseParameter)a_data[nParameterStartAdresseAktuell]).id)
                            break;
                    }
                    catch (Exception)
                    { 
                    }
                }
            }
            // Counts the items between the parameter and the FBPARAMETERANFANG marker in front of
            // it. A marker at index 100 and the parameter at 103 give 2.
            while (a_data[nParameterStartAdresseAktuell - nParaAdrNachSPPId - 1].name != "FBPARAMETERANFANG")
            {
                ++nParaAdrNachSPPId;
            }
            // More than 20 items means the parameter is taken as not belonging to a function
            // block, and nothing is recomputed.
            if (nParaAdrNachSPPId > 20)
            {
                return true;
            }
            // In the example, the position becomes 103 - 2 - 2 = 99, one before the marker. The
            // loop decrements before checking, so it starts at 98 and counts only the markers of
            // earlier blocks.
            nParameterStartAdresseAktuell = nParameterStartAdresseAktuell - nParaAdrNachSPPId - 2;

            while (true)
            {
                nParameterStartAdresseAktuell--;
                if (((object)(a_data[nParameterStartAdresseAktuell])).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                if (a_data[nParameterStartAdresseAktuell].name == "FBPARAMETERANFANG")
                {
                    nFBNummer++;
                }
            }
            // As in FB_Aendern, the block length is the name of the item after the directory
            // table.
            nFunktionsblockLaenge = Convert.ToInt32(a_data[nParameterStartAdresseAktuell + 1].name);
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            // The edited value is put into the image before the parameter change is computed.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(onlineItem, abbild, m_dbSPPTabelle);

            RENVOTIX_310.QCAFBParameterAendern(ref abbild, nFunktionsblockLaenge, nFBNummer, nParaAdrNachSPPId);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }
        #endregion
        #region PA_Parameter_Aendern

        /// <summary>
        /// Übernehmen der geänderten Anlagenparameter in das Parameter-Abbild
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            ITreeItem onlineItem = a_data[0];
            // The new value is kept before the edited item is removed, so it can be written back
            // after the image has been built from the remaining items.
            string newValue = a_data[0].Value;
            a_data.RemoveAt(0); // because start of progressed values is missing

            var abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            onlineItem.Value = newValue;

            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(onlineItem, abbild, m_dbSPPTabelle);
            // Only the interlocks are recomputed for a plant parameter; no function block routine
            // runs.
            RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Clamps parameters that have any bit of mask 16388 (bits 2 and 14) set and bit 3
            // (value 8) clear. A value above maxValue becomes maxValue, a value below minValue
            // becomes minValue, and each clamp is traced.
            foreach(ITreeItem item in a_data.Where(c => c is IBaseParameter && (((int)c.parameterFlags & 16388) != 0) && (((int)c.parameterFlags & 8) == 0)))
            {
                bool bBegrenzt = false;

                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    bBegrenzt = true;
                }


                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    bBegrenzt = true;
                }

                if(bBegrenzt)
                {
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
                }
            }

            return true;
        }
        #endregion

        #endregion

        #endregion

        #region Standardwerte-Verwaltung

        /// <summary>
        /// Liefert im DownLoad-Modus den Default-Wert des Parameters, sonst "0"
        /// </summary>
        /// <param name="a_data"> Parameter, dessen Default-Wert ermittelt werden soll</param>
        /// <param name="a_applicationInfo">Enthält Informationen wie der DownLoad-Modus gerade aktiv ist</param>
        /// <returns></returns>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            try
            {
                // The requested id is read from the first item, so a_data[0] must be an
                // IBaseParameter; otherwise the cast throws and the catch returns "0".
                int nComItem = ((IBaseParameter)a_data[0]).id;

                // The cache is built once, from the item list passed on the first call. Later
                // calls only look up ids.
                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string>();

                    if (m_dbSPPTabelle == null)
                    {
                        SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                    }

                    RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    // The default values are taken from a cold-start image of the device.
                    RENVOTIX_310.RENVOTIXReglerKaltstart(ref abbild);
                    RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, abbild, m_dbSPPTabelle, m_dDefaults);

                    // Index 0 is the requested parameter; the remaining items are checked against
                    // the fixed default values.
                    for (int i = 1; i < a_data.Count; i++)
                    {
                        if (a_data[i] is IBaseParameter)
                        {
                            int id = ((IBaseParameter)a_data[i]).id;
                            //Defaultwert des Ids-Paars aus dem "globalen" Dictionary holen, falls möglich
                            string value = m_dDefaults.ContainsKey(id) ? m_dDefaults[id] : null;

                            //für die angegebenen Parameter werden Default Werte überschrieben. In der m_dhDefaults sind diese nicht enthalten
                            if (m_dFixDefaults.ContainsKey(id))
                            {
                                value = m_dFixDefaults[id];
                            }

                            // A fixed value is stored only for ids that the cold-start defaults
                            // lack, so a computed default is kept when both exist.
                            if (value != null && !m_dDefaults.ContainsKey(id))
                            {
                                m_dDefaults.Add(id, value);
                            }
                        } // End of if (a_data[i] is IBaseParameter)

                    } // End of for (int i = 1; i < a_data.Count; i++)
                }

                // Missing ids, empty defaults and any exception all return "0".
                if (m_dDefaults.ContainsKey(nComItem))
                {
                    string returnValue = m_dDefaults[nComItem];
                    return returnValue == "" ? "0" : returnValue;
                }
                else
                    return "0";
            }

            catch (Exception er)
            {
                Utility.debugOut("GetDefaultValue CallStack: " + er.StackTrace);
                return "0";
            }
        }


        /// <summary>
        /// Liest die Version aus und konvertiert die Versionskodierung der Anlagennummer passend für die TV3
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager clCommon = new CDataManager(a_data);
            // The first item holds the version number and the second its text.
            int nVersion = clCommon.ExtractInt();
            string strVersion = clCommon.ExtractString();

            TTV4Action action = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            Trace.WriteLine("PostReadVersion: action " + action.ToString());

            IBaseParameter pVersion = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];
            // Parameter 4 is set only for a read action: 1 when the version is at least 304,
            // otherwise 0.
            if (action == TTV4Action.Read)
                pVersion.intValue = (nVersion >= 304 ? 1 : 0);

            // Below 300 the text is replaced by the plain number, for example "251".
            if (nVersion < 300)
                strVersion = nVersion.ToString();

            clCommon.ExtractInt();
            clCommon.ExtractInt();
            clCommon.ExtractInt();
            // The three integers read before are not used; the iterator is reset and the version
            // text is written into item 1.
            clCommon.InitIterator();
            clCommon.MoveIterator(1);
            clCommon.AddString(strVersion, 2, 0);
            return true;
        }
        #endregion

        #region Sonstige-Funktionen

        #region Konvertierung-Funktionen


        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The array has five rows of three bytes, but only row 0 (CO9) is used below.
            byte[][] anBitArray = Utility.CreateJaggedArray<byte[][]>(5, 3);

            CDataManager dm = new CDataManager(a_data);
            CObject5573_1_210 clObj = new CObject5573_1_210();
            clObj.ExtractCommonData(ref dm);
            dm.InitIterator();
            // The hex string of function block bits is at item 334, followed by the download flag.
            dm.MoveIterator(334);

            bool download;


            String strBitArray = dm.ExtractString(); //Zeichenkette CGlobals.F01[0..5]
            download = dm.ExtractInt() != 0;

            // The download flag read from the item is replaced by the online state.
            download = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

            //einlesen UDATA (Parameter der Funktionsbloecke);
            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", strBitArray));


            Utility.FillArray2<byte>(anBitArray, 0, 5, 3);

            // Each pair of hex characters is one byte, placed at row i/3, column i%3. For example,
            // "0A1B2C" fills row 0 with 0x0A, 0x1B and 0x2C. More than 30 characters overrun the
            // five rows and throw.
            int nZeilen_laenge = strBitArray.Length / 2;
            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nZeilen_laenge));
            for (int i = 0; i < nZeilen_laenge; i++)
            {
                string s = strBitArray.Substring(i * 2, 2);
                anBitArray[i / 3][i % 3] = Convert.ToByte(s, 16);
            }


            // Only the first three bytes are taken, as the CO9 configuration.
            Array.Copy(anBitArray[0], clObj.conf.info[CGlobals.CO9], 3);
            clObj.setup_co_daten();

            // From the first item on, each function block's lock and value are written in the
            // fixed order CO1, CO2, CO4, CO5, CO6, CO7, CO9, each over its own F range.
            dm.InitIterator();

            for (int i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                // The lock is enabled when GetState is false, before the block's value is written.
                dm.EnableLock(!clObj.GetState(CGlobals.CO1, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO2, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO4, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (int i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO5, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO6, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0} = {1}", i, clObj.GetInfoInt(CGlobals.CO7, i)));
                dm.EnableLock(!clObj.GetState(CGlobals.CO7, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO9->FB{0} = {1}", i, clObj.GetInfoInt(CGlobals.CO9, i)));
                dm.EnableLock(!clObj.GetState(CGlobals.CO9, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO9, i), 2, 0);

            }
            // Autooptimierung(2) +Kommunikation(4)+Sonderfunktionen(5)
            dm.MoveIterator(5);
            // The sensor data follows after skipping five items. The configuration data is written
            // only online.
            clObj.UpdateFuehlerData(ref dm);

            if (download)
                clObj.UpdateConfData(ref dm);

            return true;
        } // End of PostEditFBArrayEx_210




        /// <summary>
        /// Liest die Versionsnummer des Eintrages nicht aus dem aktuellen Parameterabbild, sondern arbeitet auf dem eingegangenen Parameterwert
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>       
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Eight rows of three bytes hold up to 24 bytes, so the string may have at most 48 hex
            // characters.
            byte[][] anBitArray = Utility.CreateJaggedArray<byte[][]>(8, 3);

            CDataManager dm = new CDataManager(a_data);
            CObject5573_1_210 clObj = new CObject5573_1_210();
            clObj.ExtractCommonData(ref dm);
            dm.InitIterator();
            dm.MoveIterator(334);


            bool download;

            String strBitArray = dm.ExtractString(); //Zeichenkette CGlobals.F01[0..5]
            // Unlike PostEditFBArrayEx_210, the download flag is used as read from the item.
            download = dm.ExtractInt() != 0;
            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", strBitArray));

            Utility.FillArray2<byte>(anBitArray, 0, 8, 3);

            int nZeilen_laenge = strBitArray.Length / 2;
            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nZeilen_laenge));
            for (int i = 0; i < nZeilen_laenge; i++)
            {
                string s = strBitArray.Substring(i * 2, 2);
                anBitArray[i / 3][i % 3] = Convert.ToByte(s, 16);
            }


            // Row order of the hex string. Row 7 (characters 42 to 47) goes to CO3, and CO9 takes
            // no bytes from the string.
            int[] anCO = new int[8] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

            for (int i = 0; i < 8; i++)
            {
                // Each row copies exactly three bytes into the group's information.
                Array.Copy(anBitArray[i], clObj.conf.info[anCO[i]], 3);
            }

            clObj.setup_co_daten();

            dm.InitIterator();

            for (int i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO1, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO2, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO4, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (int i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO5, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dm.EnableLock(!clObj.GetState(CGlobals.CO6, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, clObj.GetInfoInt(CGlobals.CO7, i)));
                dm.EnableLock(!clObj.GetState(CGlobals.CO7, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (int i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CO9->FB{0} = {1} \n", i, clObj.GetInfoInt(CGlobals.CO9, i)));
                dm.EnableLock(!clObj.GetState(CGlobals.CO9, i));
                dm.AddString(clObj.GetInfoInt(CGlobals.CO9, i), 2, 0);

            }
            // Autooptimierung(2) +Kommunikation(4)+Sonderfunktionen(5)
            dm.MoveIterator(5);
            clObj.UpdateFuehlerData(ref dm);

            if (download)
                clObj.UpdateConfData(ref dm);

            return true;
        } // End of PostEditFBArray_210



        /// <summary>
        /// Liest / schreibt die Anzeige-Flags
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int bFlagEdit, nFlagsAKu;

            // The first item is the new selection, the second the current special flags.
            bFlagEdit = dm.ExtractInt();
            nFlagsAKu = dm.ExtractInt(); // alt nFlagsOld


            // With a selection of 0, bit 5 (value 32) is cleared if it is set; otherwise the flags
            // stay unchanged. A non-zero selection is ORed in. For example, 0x25 with selection 0
            // becomes 0x05, and 0x01 with selection 4 becomes 0x05.
            if (bFlagEdit == 0)
            {
                nFlagsAKu = (nFlagsAKu & 32) == 0 ? nFlagsAKu | bFlagEdit : nFlagsAKu & ~32;
            }
            else
            {
                nFlagsAKu |= bFlagEdit;
            }

            string s = string.Format("Wahl={0:X2}-SonderFlags={1:X2}x", bFlagEdit, nFlagsAKu);

            // The result overwrites the flags item and is also kept in the global special flags.
            dm.MoveIterator(-1);
            dm.AddString(nFlagsAKu, 2, 0);

            

            CGlobals.g_intSonderFlags_200 = nFlagsAKu;

            return true;
        }


        /// <summary>
        /// Liest den Wert ein, wer noch nicht initialisiert worden ist (nach programmierung) positioniert den Lesekopf auf den Anfang für schreibende Zugriffe
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Maps positions to bit numbers; index 13 has no bit. Only entries 9, 16 and 10 are
            // used, which give bits 9, 14 and 10.
            int[] offsets = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            int nFlags;

            nFlags = dm.ExtractInt();

            string s = string.Format("{0:X2}", nFlags);
            // Writes bits 9, 14 and 10 into items 1 to 3, skips item 4, then writes bits 9, 12 and
            // 13 into items 5 to 7. For example, flags 0x2200 give 1, 0, 0 and 1, 0, 1.
            dm.AddString((nFlags & (1 << offsets[9])) != 0 ? 1 : 0, 2, 0);
            dm.AddString((nFlags & (1 << offsets[16])) != 0 ? 1 : 0, 2, 0);
            dm.AddString((nFlags & (1 << offsets[10])) != 0 ? 1 : 0, 2, 0);

            dm.MoveIterator(1);
            dm.AddString((nFlags & (1 << offsets[9])) != 0 ? 1 : 0, 2, 0);
            dm.AddString((nFlags & (1 << 12)) != 0 ? 1 : 0, 2, 0);
            dm.AddString((nFlags & (1 << 13)) != 0 ? 1 : 0, 2, 0);

            return true;
        }

        /// <summary>
        /// Berechnet den Wert fuer die SchleichMengenBegrenzung und schreibt ihn in die Earray
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            String s = String.Format("{0}", dm.GetCount());

            CComboEditDlg dlg = new CComboEditDlg();

            String strChoice;
            String strOption;
            String strText;
            String strInfo;
            int nBit;
            int nFlags;
            bool found = false;

            // nannte Parameternamen als "choice"
            strChoice = dm.ExtractString();
            // The items read in order are: 0 choice, 1 skipped, 2 info text, 3 bit number, 4
            // flags, 5 skipped, 6 the global special flags 2.
            dm.ExtractString();     // kein languageresource

            // The dialog layout depends on the current version number of the version table.
            String strVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            strInfo = dm.ExtractString();
            nBit = dm.ExtractInt();
            nFlags = dm.ExtractInt();
            dm.ExtractInt();
            string strDebug = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();
            strDebug = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            // prüfen, ob eine Konvertierung notwendig ist
            int nConvert = 0;
            // Version kleiner 2.0 ? 
            if (int.Parse(strVersion) < 200)
            {
                // Below version 200, four more items are skipped before the two text/option pairs.
                dm.MoveIterator(4);
                nConvert = 4;
                while (nConvert != 0)
                {
                    strText = dm.ExtractString();   // animation
                    strOption = dm.ExtractString();
                    try 
                    {
                        dlg.m_dataMap.Add(strText, strOption);
                        if (0 == String.Compare(strOption, strChoice)) 
                        {
                            found = true;
                        }   
                    }
                    catch (ArgumentException) 
                    {
                        // ignore: add twice
                    }
                    nConvert -= 2;
                }
                // A choice that matches no option must be numeric; otherwise int.Parse throws and
                // ends the edit.
                if (!found)
                    int.Parse(strChoice);
                dlg.m_strChoice = String.Format("{0}", strChoice);
                dlg.m_strText = String.Format("{0}", strInfo);

                dlg.ShowDialog();

                if (dlg.DialogResult.GetValueOrDefault())
                {
                    strChoice = String.Format("{0}", dlg.m_strChoice);
                }
            }
            else
            {
                nConvert = 4;
                while (nConvert != 0)
                {
                    strText = dm.ExtractString();   // animation
                    strOption = dm.ExtractString();
                    try
                    {
                        dlg.m_dataMap.Add(strText, strOption);
                        if (0 == String.Compare(strOption, strChoice))
                        {
                            found = true;
                        }

                    }
                    catch (ArgumentException ae)
                    {
                        MessageBox.Show(ae.Message + ": " + ae.StackTrace);
                    }
                    nConvert -= 2;
                }
                dlg.m_strChoice = String.Format("{0}", strChoice);
                dlg.m_strText = String.Format("{0}", strInfo);
                dlg.ShowDialog();
                if (dlg.DialogResult.GetValueOrDefault())
                {
                    strChoice = String.Format("{0}", dlg.m_strChoice);
                    // A non-zero choice clears bit 0 of the special flags 2. A choice of 0 sets it
                    // and opens a second dialog for bit nBit of the flags.
                    if (int.Parse(strChoice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1;

                        // The second dialog starts from the current state of bit nBit, as "1" or
                        // "0".
                        String strRaw = String.Format("{0}", ((nFlags & (1 << nBit)) != 0 ? 1 : 0));
                        strDebug = String.Format("{0}  {1:X4}", strRaw, nFlags);

                        nConvert = 4;
                        found = false;
                        dlg = new CComboEditDlg();
                        dlg.m_dataMap.Clear();
                        while (nConvert != 0)
                        {
                            strText = dm.ExtractString();
                            strOption = dm.ExtractString();
                            try
                            {
                                dlg.m_dataMap.Add(strText, strOption);
                                if (0 == String.Compare(strOption, strRaw))
                                {
                                    found = true;
                                }
                            }
                            catch (ArgumentException ae)
                            {
                                MessageBox.Show(ae.Message + ": " + ae.StackTrace);
                            }
                            nConvert -= 2;
                        }
                        dlg.m_strChoice = String.Format("{0}", strRaw);
                        dlg.m_strText = String.Format("{0}", strInfo);
                        dlg.ShowDialog();
                        if (dlg.DialogResult.GetValueOrDefault())
                        {
                            strRaw = String.Format("{0}", dlg.m_strChoice);
                            strDebug = String.Format("user choice={0}", strRaw);
                            // speichern processter Wert im Sonderflag (Wmz hat Wert)
                            nFlags = int.Parse(strRaw) == 0
                                ? nFlags & ~(1 << nBit)
                                : nFlags | (1 << nBit);
                            dm.InitIterator();
                            dm.MoveIterator(4);
                            dm.AddString(nFlags, 2, 0);
                        }
                    }
                }
            }
            // Order: strChoice raw (2+2 Bytes)
            // nFlags: SpeicherUm Processed (non-Raw)

            dm.InitIterator();
            // The choice goes into item 0. Skipping five items then reaches item 6, which receives
            // the special flags 2.
            dm.AddString(strChoice, 2, 0);
            dm.MoveIterator(5);  // text(2) (skip) value(2+2 bytes[=raw]) -> Raw, non-Raw for Sonderflag2-Speicherkennung
            dm.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            strDebug = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }




        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            string s = dm.ExtractString(); // Value to convert
            dm.ExtractString(); // language resource
            string dbg = s;
            String strVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            dbg = String.Format("Value To Convert({0}", s);

            int count = dm.GetCount();
            // Skips item 2, and four more items below version 200, so the two raw/processed pairs
            // are read from the same place EditSchleichMengBegr uses.
            dm.MoveIterator(1);
            if (int.Parse(strVersion) < 200)
            {
                dm.MoveIterator(4);
                // Both branches fix the count at 4, so exactly two pairs are compared, whatever
                // GetCount returned.
                count = 4;
            }
            else
            {
                count = 4;
            }

            string strRaw = "";
            string strProc = "";

            bool bFound = false;
            while (count != 0)
            {
                strRaw = dm.ExtractString();
                strProc = dm.ExtractString();
                // The first pair whose processed text equals the value supplies the raw value;
                // otherwise the value is returned unchanged.
                if (strProc.CompareTo(s) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }

            if (bFound)
            {
                dbg = String.Format("Value({0})   {1} --> {2}", s, strRaw, strProc);
                s = strRaw;
            }


            TConvertInResult cir = new TConvertInResult();
            cir.iconIndex = -1;
            cir.Value = s;
            return cir;
        }

        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            String s;

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            s = dm.ExtractString(); // Value to convert
            dm.ExtractString(); // language resource

            String strVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String dbg = String.Format("Value To Convert({0}", s);

            int count = dm.GetCount();
            dm.MoveIterator(1);
            if (int.Parse(strVersion) < 200)
            {
                dm.MoveIterator(4);
                count = 4;
            }
            else
            {
                count = 4;
            }

            string strRaw = "";
            string strProc = "";

            bool bFound = false;
            while (count != 0)
            {
                strRaw = dm.ExtractString();
                strProc = dm.ExtractString();
                // The reverse lookup: a matching raw text is replaced by its processed text.
                if (strRaw.CompareTo(s) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }
            dbg = String.Format(" Reverse Value({0})  {1} --> {2}", s,  strRaw, strProc);            
            if (bFound)
            {
                s = strProc;
            }
            return s;
        }

        /// <summary>
        /// Liest den Wert ein, wer noch nicht initialisiert worden ist (nach programmierung) positioniert den Lesekopf auf den Anfang für schreibende Zugriffe
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditWahlBA_200(
                     IList<ITreeItem> a_data,
                     IApplicationInfo a_applicationInfo,
                     IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager dm = new CDataManager(a_data);

            CObject5573_1_210 clObj = new CObject5573_1_210();
            clObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            clObj.ExtractCommonData(ref dm);

            // The two items after the common data are the selection value and the special flags.
            int nValue = dm.ExtractInt();
            int nSonderFlags = dm.ExtractInt();

            // A non-zero value ends with bit 1 (value 2) cleared; a value of 0 sets it.
            if (nValue != 0)
            {
                if ((nSonderFlags & 2) == 0)
                {
                    nSonderFlags = (nSonderFlags | 0);
                }
                else
                {
                    nSonderFlags = (nSonderFlags & ~2);
                }
            }
            else
            {
                nSonderFlags = (nSonderFlags | 2);
            }

            // Stored globally before the CO data is set up, so the setup sees the new special
            // flags.
            CGlobals.g_intSonderFlags_200 = nSonderFlags;
            clObj.setup_co_daten();
            clObj.UpdateCommonData(ref dm);

            dm.MoveIterator(1);
            dm.AddString(nSonderFlags, 2, 0);
            return true;
        }

        /// <summary>
        /// Setzt das Bit der Schleichmengenbegrenzung in den Sonderflags
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>                    
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            int nVal;
            int nSonderFlag;
            int nBit;
            int nSpeicher2Bits;
            int count;
            float fVersion;

            dm.InitIterator();
            fVersion = (float)dm.ExtractFloat();

            // The version read from the item is replaced by the database's current version number.
            fVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            nVal = dm.ExtractInt();

            // From version 200 on, a value of 0 leaves everything unchanged.
            if (nVal == 0 && fVersion >= 200)
                return true;

            // Items 3 to 6 hold the bit number, the special flags, a second flag set and the
            // number of follower items.
            dm.MoveIterator(1);
            nBit = dm.ExtractInt();
            nSonderFlag = dm.ExtractInt();
            nSpeicher2Bits = dm.ExtractInt();
            count = dm.ExtractInt();

            if (fVersion >= 200)    // Versions-Konvertierung 2.00
            {
                // From version 200 on the value is taken from the flag bit itself, so setting or
                // clearing the bit below leaves the flags unchanged.
                nVal = (nSonderFlag & (1 << nBit)) != 0 ? 1 : 0;
            }

            // manipulate checkbox (VisiComboBox)
            if (count != 0)
            {
                string strDebug = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nVal);
            }

            // The value is copied into each of the count items that follow item 6.
            for (int index = 0; index < count; index++)   // 2 * Multi-Value Array
            {
                dm.AddString(nVal, 2, 0);
            }
            if (nVal == 0)
            {
                nSonderFlag &= ~(1 << nBit);
            }
            else
            {
                nSonderFlag |= (1 << nBit);
            }

            // The state of the bit goes into item 2 and the updated flags into item 4.
            dm.InitIterator();
            dm.MoveIterator(2);
            dm.AddString((nSonderFlag & (1 << nBit)) != 0 ? 1 : 0, 2, 0);
            dm.MoveIterator(1);
            dm.AddString(nSonderFlag, 2, 0);

            dm.MoveIterator(2);
            string strDebugEnde = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nSonderFlag, nVal);

            return true;
        }



        /// <summary>
        /// Übernimmt die Sonderfunktionen und setzt abhängig vom Benutzerlevel die Kurzadaption
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>        
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            int nVal = dm.ExtractInt();
            int nFlags = dm.ExtractInt();
            // The second item's value is replaced by the user level, which decides the short
            // adaptation.
            nFlags = a_applicationInfo.getDatabase().userLevel;
            // Bit 5 (value 32) of the value is kept separately for item 2.
            int bitVal = ((nVal & 32) != 0 ? 32 : 0);
            // User levels 1 and 3 enable it, and bit 0 of the value is then set. For example, 0x24
            // at level 3 gives item 0 = 0x25 and item 2 = 32.
            CGlobals.g_intExtKurzAdap_200 = (nFlags == 1 || nFlags == 3) ? 1 : 0;
            if (CGlobals.g_intExtKurzAdap_200 != 0)
                nVal |= CGlobals.g_intExtKurzAdap_200;

            dm.AddString(bitVal, 2, 0);  // free bits
            dm.InitIterator();
            dm.AddString(nVal, 2, 0);

            return true;
        }


        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            CGlobals.g_intTarifUmSchaltung_200 = dm.ExtractInt();

            // Values 129 and 130 become 128, and 1 and 2 become 0, so the low bits are cleared
            // while bit 7 is kept. The item is rewritten only in these four cases.
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                dm.MoveIterator(-1);
                dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return true;
        }

        #region unrelated
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            // Only reads past the first item; nothing is written.
            dm.InitIterator();
            dm.ExtractString();

            return true;
        }

        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();

            // Item 1 receives bit 0 of the flags just read from item 0.
            dm.AddString((CGlobals.g_intSonderFlags2_200 & 1), 2, 0);

            return true;
        }



        /// <summary>
        /// Begrenzung für Legionellenfunktion
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();


            CGlobals.g_intStartZeit_200 = dm.ExtractInt();
            CGlobals.g_intStopZeit_200 = dm.ExtractInt();

            // The lock state is set from whether the start and stop times differ.
            dm.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);

            return true;
        }

        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();

            int nPmax;
            double dDrmax;

            nPmax = dm.ExtractInt();
            dDrmax = dm.ExtractFloat();

            // The limit is truncated to an int. A non-zero first item stores it as the flow limit,
            // otherwise as the power limit.
            if (nPmax != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dDrmax;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dDrmax;

            Utility.debugOut(String.Format("Leistung Grenzwert {0}-- Durchfluss {1}", CGlobals.g_intLeistungGrenzWertHk_200, CGlobals.g_intDurchflussGrenzWertHk_200));

            return true;
        }



        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);
            int nVal;
            int nSonderFlag;
            int nBit;
            int nSpeicher2Bits;
            int count;
            float fVersion;

            dm.InitIterator();
            // Unlike PostEditSchleichMengBegr, the version is taken from item 0 itself.
            fVersion = (float)dm.ExtractFloat();

            nVal = dm.ExtractInt();

            // From version 200 on, a non-zero value returns at once, the opposite condition to
            // PostEditSchleichMengBegr.
            if (nVal != 0 && fVersion >= 200)
                return true;

            dm.MoveIterator(1);
            nBit = dm.ExtractInt();
            nSonderFlag = dm.ExtractInt();
            nSpeicher2Bits = dm.ExtractInt();
            count = dm.ExtractInt();

            if (fVersion >= 200)    // Versions-Konvertierung 2.00
            {
                nVal = (nSonderFlag & (1 << nBit)) != 0 ? 1 : 0;
            }

            // manipulate checkbox (VisiComboBox)
            if (count != 0)
            {
                string strDebug = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), nVal);
            }
            for (int index = 0; index < count; index++)   // 2 * Multi-Value Array
            {
                dm.AddString(nVal, 2, 0);
            }
            if (nVal == 0)
            {
                nSonderFlag &= ~(1 << nBit);
            }
            else
            {
                nSonderFlag |= (1 << nBit);
            }

            dm.InitIterator();

            dm.MoveIterator(2);
            dm.AddString((nSonderFlag & (1 << nBit)) != 0 ? 1 : 0, 2, 0);
            dm.MoveIterator(1);
            dm.AddString(nSonderFlag, 2, 0);
            // Besides the bit state and the flags, the second flag set is written back unchanged
            // into item 5.
            dm.AddString(nSpeicher2Bits, 2, 0);

            string strDebugEnde = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nSonderFlag, nVal);

            return true;
        }
        #endregion


        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");

                CDataManager dm = new CDataManager(a_data);

                CObject5573_1_210 clObj = new CObject5573_1_210();
                // The common data is read, set up and written back before the sensor selection and
                // flags are read.
                clObj.ExtractCommonData(ref dm);
                clObj.setup_co_daten();
                clObj.UpdateCommonData(ref dm);

                int iSensorwahl = dm.ExtractInt();
                int nFlags1 = dm.ExtractInt();
                // Only the low four bits of the flags are kept and written back into the same
                // item.
                nFlags1 &= 15;
                dm.MoveIterator(-1);
                dm.AddString(nFlags1, 0, 16388);

                // The lock stays on unless the sensor selection is 2, the flags equal 1, and CO6
                // has F10 set.
                dm.EnableLock(2 != iSensorwahl || 1 != nFlags1 || !clObj.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception ex)
            {
                // An exception is shown to the user and reported as failure.
                MessageBox.Show("PostEditWMZ1ReadingMode_190: " + ex.Message);
                return false;
            }
            return true;
        }

        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            try
            {
                CDataManager dm = new CDataManager(a_data);

                dm.InitIterator();
                bool iSensorwahl = dm.ExtractInt() != 0;
                int iTarif = dm.ExtractInt();
                int nRetCode = dm.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nRetCode;
                // With a sensor selected, the low bytes of the tariff and of the current value are
                // ORed and written into the third item.
                if (iSensorwahl)
                {
                    nRetCode = (byte)iTarif | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    dm.MoveIterator(-1);
                    dm.AddString(nRetCode, 2, 0);
                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 128;
                    dm.MoveIterator(-1);
                    dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0;
                    dm.MoveIterator(-1);
                    dm.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + ex.Message);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Begrenzung der Funktion Durchflussrate für den START-Online-Zustand
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCO5FB10 = false;
            bool bCO5FB11 = false;
            bool bCO5FB13 = false;

            bool bCO6FB11 = false;
            bool bCO6FB12 = false;

            int i;
            double[] tdbl = new double[8];
            string s;

            CDataManager dm = new CDataManager(a_data);
            CObject5573_1_210 clObj = new CObject5573_1_210();
            CObject5573_1_210 pObj = clObj;

            pObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            clObj.ExtractCommonData(ref dm);
            clObj.setup_co_daten();
            // The flow rate slots depend on which of these function blocks are set.
            bCO5FB10 = clObj.GetInfo(CGlobals.CO5, 10);
            bCO5FB11 = clObj.GetInfo(CGlobals.CO5, 11);
            bCO5FB13 = clObj.GetInfo(CGlobals.CO5, 13);
            bCO6FB11 = clObj.GetInfo(CGlobals.CO6, 11);
            bCO6FB12 = clObj.GetInfo(CGlobals.CO6, 12);
            dm.ExtractInt();

            bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

            bool bDownload = dm.ExtractInt() != 0;

            // Online, or when no download is pending, the eight stored values are copied into the
            // slots of the active function blocks.
            if (bOnlineMode || !bDownload)
            {
                // Taking P as the position after the two integers, the eight source values are at
                // P+20 to P+27. Stepping back 28 returns to P, where four groups of four slots
                // start at P, P+4, P+8 and P+12.
                dm.MoveIterator(20);
                for (i = 0; i < 8; i++)
                {
                    tdbl[i] = (float)dm.ExtractFloat();
                    Trace.WriteLine(String.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, tdbl[i]));
                }

                // The power limit comes from value 1 and the flow limit from value 5, both
                // truncated to int.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)tdbl[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)tdbl[5];
                Utility.debugOut(String.Format("Leistung Grenzwert {0}-- Durchfluss {1}", CGlobals.g_intLeistungGrenzWertHk_200, CGlobals.g_intDurchflussGrenzWertHk_200));

                dm.MoveIterator(-28);
                // FB10 of CO5 takes values 0 to 3 into the group at P.
                if (bCO5FB10)
                {
                    for (i = 0; i < 4; i++)
                    {
                        dm.AddString(tdbl[i], 2, 0);
                    }
                    dm.MoveIterator(-4);
                }
                // FB11 of CO5 takes values 4 to 7 into the group at P+4, and with FB13 values 0 to
                // 3 also go into the group at P+8. Without FB11, FB11 of CO6 writes values 4 to 7
                // into the group at P+12.
                if (bCO5FB11)
                {
                    dm.MoveIterator(4);
                    for (i = 0; i < 4; i++)
                    {
                        dm.AddString(tdbl[i + 4], 2, 0);
                    }

                    dm.MoveIterator(-8);
                    if (bCO5FB13)
                    {
                        dm.MoveIterator(8);
                        for (i = 0; i < 4; i++)
                        {
                            dm.AddString(tdbl[i], 2, 0);
                        }
                        dm.MoveIterator(-12);
                    }

                }
                else if (bCO6FB11)
                {
                    dm.MoveIterator(12);
                    for (i = 0; i < 4; i++)
                    {
                        dm.AddString(tdbl[i + 4], 2, 0);
                    }
                    dm.MoveIterator(-16);
                }

                return true;
            }

            s = string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n",
                               bCO5FB10, bCO5FB11, bCO6FB11, bCO6FB12, bDownload);
            Trace.WriteLine(s);
            return true;
        }



        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");

                CDataManager dm = new CDataManager(a_data);

                CObject5573_1_210 clObj = new CObject5573_1_210();
                clObj.ExtractCommonData(ref dm);
                clObj.setup_co_daten();
                clObj.UpdateCommonData(ref dm);

                int m_iSensorWahl = dm.ExtractInt();
                int iNoOfSensors = dm.ExtractInt();
                // A sensor selection outside 2 to 5 is replaced by the sensor count, which is also
                // written into item 142.
                if (2 > m_iSensorWahl || 5 < m_iSensorWahl)
                {
                    dm.InitIterator();
                    dm.MoveIterator(142);
                    dm.AddString(iNoOfSensors, 2, 1);
                    m_iSensorWahl = iNoOfSensors;
                }

                dm.InitIterator();
                // Items 143 and 144 are skipped, so the limit flag comes from item 145.
                dm.MoveIterator(143);   // Port (+ 1 byte)
                dm.MoveIterator(2);   // N_W_Menge (+ 1 byte)
                int m_iWmeGrenzeAktiv = dm.ExtractInt();

                // The lock stays on unless the selection is 2, the limit flag is 1, and CO6 has
                // F10 set.
                dm.EnableLock(m_iSensorWahl != 2 || m_iWmeGrenzeAktiv != 1 || !clObj.GetInfo(CGlobals.CO6, CGlobals.F10));
            }
            catch (Exception ex)
            {
                MessageBox.Show("PostEditWMZ1ModelCode_190: " + ex.Message);
                return false;
            }
            return true;
        }



        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCO4Active = true;
            int i;
            float[] tdbl = new float[9];

            CDataManager dm = new CDataManager(a_data);
            CObject5573_1_210 clObj = new CObject5573_1_210();
            clObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            clObj.ExtractCommonData(ref dm);
            clObj.setup_co_daten();
            clObj.GetInfo(CGlobals.CO9, CGlobals.F08);
            // Whether CO4 is active decides which of two blocks of nine values is used. The
            // GetInfo call before it does not change the result.
            bCO4Active = clObj.WWmitMischer();




            bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;


            bool bDownload = dm.ExtractInt() != 0;

            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCO4Active.ToString());
            int offset = 0;
            // Taking P as the position after the download flag: with a download, nine values are
            // read from P+18 (CO4 active) or P+9 and written into P to P+8.
            if (bDownload)
            {
                if (bCO4Active)
                {
                    dm.MoveIterator(18);    // move to raw readings -2values
                    offset = 18;
                }
                else
                {
                    dm.MoveIterator(9);     // move to raw readings -1values
                    offset = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    tdbl[i] = (float)dm.ExtractFloat();
                }

                dm.MoveIterator(-offset - 9);
                for (i = 0; i < 9; i++)
                {
                    dm.AddString(tdbl[i], 2, 0);
                }
            }
            else
            {
                // Without a download, the values at P to P+8 are copied into P+18 to P+26 (CO4
                // active) or P+9 to P+17, the opposite direction.
                for (i = 0; i < 9; i++)
                {
                    tdbl[i] = (float)dm.ExtractFloat();
                }

                if (bCO4Active)
                {
                    dm.MoveIterator(9);    // move to raw readings (- process values of OTHER behaviour)
                }
                else
                {
                    dm.MoveIterator(0);     // move to raw readings (- process values of OTHER behaviour)
                }

                for (i = 0; i < 9; i++)
                {
                    dm.AddString(tdbl[i], 2, 0);
                }
            }
            return true;
        }


        public static CSimpleActionResult PostEditAnaBin_200(
                 IList<ITreeItem> a_data,
                 IApplicationInfo a_applicationInfo,
                 IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        #endregion




        #region Funktionen im Zusammenhang mit Funktionsblöcken
        #region PostEditLogValue_200
        /// <summary>
        /// Wandelt Bitarray <32 in einen Hexwert + AnaBin
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bCoil = false;

            // Parameter ids above 2360 are handled as coils, which leaves out the 40000 offset
            // below.
            bCoil = ((a_data[0]) as IBaseParameter).id > 2360;

            CDataManager dm = new CDataManager(a_data);

            CLogParamDlg dlg = new CLogParamDlg();
            dlg.m_bCoil = bCoil;

            dm.InitIterator();
            String strChoice = dm.ExtractString();
            dm.ExtractString();
            dm.ExtractInt();
            bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;

            dm.ExtractInt();
            String strInfo = dm.ExtractString();

            // Online the dialog is not shown, and the item keeps its value.
            if (bOnlineMode)
            {
                return true;
            }

            int count = dm.GetCount();
            // After the five items already read, the rest are raw/processed pairs. Their number
            // must be even for count to reach zero.
            count -= 5;

            string strProc, strRaw;
            bool bFound = false;
            while (count != 0)
            {
                strRaw = dm.ExtractString();
                strProc = dm.ExtractString();



                try
                {
                    // A raw key that appears twice keeps only its last processed text.
                    if (dlg.m_dataMap.ContainsKey(strRaw))
                    {
                        dlg.m_dataMap.Remove(strRaw);
                    }

                    dlg.m_dataMap.Add(strRaw, strProc);

                    if (0 == String.Compare(strProc, strChoice))
                    {
                        bFound = true;
                    }


                }
                catch (ArgumentException)
                {
                    // ignore: add twice
                }
                count -= 2;
            }

            if (!bFound)
            {
                // A choice that matches no pair must be numeric; otherwise Convert.ToInt32 throws.
                // A value from 1 to 9999 for a non-coil gets 40000 added, for example 123 becomes
                // 40123.
                int nAnalogIndex = Convert.ToInt32(strChoice);
                // Falls es sich um einen Analogparameter handelt <10000,Uploadwert muss >40000 sein
                if ((nAnalogIndex > 0) && (nAnalogIndex < 10000) && (!bCoil))
                {
                    nAnalogIndex += 40000;
                    strChoice = String.Format("{0}", nAnalogIndex);
                }

            }

            dlg.m_strChoice = String.Format("{0}", strChoice);
            dlg.m_strText = String.Format("{0}", strInfo);

            if (dlg.ShowDialog() == true)
            {
                strChoice = String.Format("{0}", dlg.m_strChoice);
            }

            dm.InitIterator();
            dm.AddString(strChoice, 2, 0);

            return true;
        }


        /// <summary>
        /// Wandelt Text in KommunikationsWert
        /// 
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bCoil = false;

            // The coil test uses the second item's id, since the first item holds the value to
            // convert.
            bCoil = ((a_data[1]) as IBaseParameter).id > 2360;

            CDataManager dm = new CDataManager(a_data);

            TConvertInResult cir = new TConvertInResult();
            cir.iconIndex = a_data[1].iconIndex;

            try
            {

                dm.InitIterator();
                string s = dm.ExtractString();  // Value To Convert
                dm.GetItem();  // recurring value
                string dbg = s + ", ";

                int count = dm.GetCount();
                dbg += count.ToString() + ", ";
                // The value and the recurring item leave count - 2 items, read in pairs while at
                // least two remain.
                count -= 2; // not last item

                string strRaw, strProc;
                strProc = strRaw = String.Empty;
                bool bFound = false;
                while (count >= 2)
                {

                    strRaw = dm.ExtractString();
                    strProc = dm.ExtractString();
                    dbg += "(" + strRaw + ", " + strProc + "), ";

                    if (string.Compare(strProc, s) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    count -= 2;
                }


                // bei <10000 ist der Anzeigewert nicht < 10000, sondern +40.000 mit nAnaBin = 0
                if (bFound)
                {
                    cir.Value = strRaw;
                }
                else
                {
                    // An unmatched value must be numeric. For a non-coil, 1 to 9999 gets 40000
                    // added, for example "55" becomes "40055"; any other number is returned as it
                    // is.
                    int nAnalogIndex =	Convert.ToInt32(s);
                    if ((nAnalogIndex > 0) && (nAnalogIndex < 10000) && (!bCoil))
                    {
                        nAnalogIndex += 40000;
                        cir.Value = String.Format("{0}", nAnalogIndex);
                    }
                    else
                    {
                        cir.Value = String.Format("{0}", nAnalogIndex);
                    }
                  
                     
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }


            return cir;
        }


        /// <summary>
        /// Wandelt KommunikationsWert in Text
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            String s;

            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            s = dm.ExtractString(); // Value to convert
            int count = dm.GetCount();
            // After the value, the pairs are read until count reaches zero, so GetCount must
            // return an odd number.
            count--;

            string strProc, strRaw;
            strProc = strRaw = String.Empty;
            bool bFound = false;
            while (count != 0)
            {
                strRaw = dm.ExtractString();
                strProc = dm.ExtractString();
                if (string.Compare(strRaw, s) == 0)
                {
                    bFound = true;
                    break;
                }
                count -= 2;
            }
            if (bFound)
            {
                s = strProc;
            }

            return s;
        }
        #endregion




        /// <summary>
        /// Konvertiert Wandelt den KommunikationsWert(2 + 2 Bytes) in eine Zeichenkette
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager dm = new CDataManager(a_data);
            int i;
            ushort val;
            ushort[] readEntries = new ushort[10];

            dm.InitIterator();

            // The first ten items are read as ushort, which keeps only the low 16 bits of each
            // value.
            for (i = 0; i < readEntries.Length; i++)
            {
                readEntries[i] = (ushort)dm.ExtractInt();
            }

            // Sorting ascending puts the lowest value first before the values are written back
            // into the same ten items.
            Array.Sort(readEntries);     // LOW first, high next
            dm.MoveIterator(-10);

            string strFullHex = string.Empty;
            string strHex = string.Empty;

            for (i = 0; i < readEntries.Length; i++)
            {
                val = readEntries[i];  // little / big endian conversions 
                // Each value is byte-swapped for the hex text, for example 0x1234 gives "3412".
                // The ten values give a 40-character string, which goes into the item after them.
                ushort val2 = ((ushort)(((val & 0xFF) << 8) | ((val & 0xFF00) >> 8)));
                dm.AddString((int)readEntries[i], 2, 0);

                strHex = string.Format("{0:X4}", val2);
                strFullHex += strHex;
            }

            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + strFullHex);
            dm.AddString(strFullHex, 2, 0);
            return true;
        }




        #region PostEditLogArray_200
        /// <summary>
        /// Konvertiert Wandelt eine Zeichenkette in den KommunikationsWert(2+2 Bytes) (LED-Liste)
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            byte[] anBitArray = new byte[20];
            int i;

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();

            String strBitArray = dm.ExtractString(); //Zeichenkette in Unported

            // Bytes not given by the string stay 0xFF. The array holds 20 bytes, so more than 40
            // hex characters throw.
            Utility.FillArray1<byte>(anBitArray, 0xFF);

            int nZeilen_laenge = strBitArray.Length / 2;

            for (i = 0; i < nZeilen_laenge; i++)
            {
                string s = strBitArray.Substring(i * 2, 2);
                anBitArray[i] = Convert.ToByte(s, 16);
            }

            // Each byte pair is combined as little-endian: "3412" gives the bytes 0x34 and 0x12
            // and the value 0x1234 (4660). An odd last byte is not written.
            for (i = 0; i < nZeilen_laenge / 2; i++) // byte swapping of hex-hex-dbl
            {
                dm.AddString((int)Convert.ToUInt16(anBitArray[i * 2] | anBitArray[i * 2 + 1] << 8), 2, 0);
            }
            // iHEX 16 bit into Raw String
            dm.InitIterator();
            // Finally the hex string is written back into the first item.
            dm.AddString(strBitArray, 0, 1);  // little/big endian iHex

            return true;

        }
        #endregion
        #endregion

        #region IDTabellenfunktionnen
        /// <summary>
        /// Liest die ID des Reglers aus und vergleicht sie mit den TV4_ID's
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String strInfo = String.Empty;
            int intType;
            String strIDName;



            CDataManager dc = new CDataManager(a_data);
            dc.InitIterator();
            intType = dc.ExtractInt();
            strIDName = dc.ExtractString();
            // A type below 200 is read as hex digits taken as decimal, plus 5500. For example, 73
            // is "49" in hex and becomes 5549; hex digits with letters make int.Parse throw.
            if (200 > intType) intType = int.Parse((intType).ToString("X")) + 5500;

            IOperatingMode activeMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;
            TTV4Action action = activeMode.getAction();
            Trace.WriteLine(string.Format("PostReadID action {0}", action));
            // The action counts as an upload when it shares any bit with the ImportExport value.
            bool bUploadAction = ((int)TTV4Action.ImportExport & (int)action) != 0;
            bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
            int iDeviceProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool isSpeichermodulProtocol =
                (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iDeviceProtocolIndex].protocolName == "Speichermodul");

            // A matching device type is accepted without a message.
            if (5573 == intType)
            {
                return true;
            }

            // An upload neither online nor over the memory module protocol, and any memory module
            // transfer, lets the user continue despite the different type. Every other case ends
            // with an error message and failure.
            if ((bUploadAction && !isSpeichermodulProtocol && !bOnlineMode) || isSpeichermodulProtocol)
            {
                try
                {
                    CWPFLanguageResourceManager mDiffIDResources = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    mDiffIDResources.setLanguage(a_applicationInfo.language);

                    // Only the first button continues; any other answer or an exception cancels.
                    if (CMessageBox.Show(
                        mDiffIDResources.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                        mDiffIDResources.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                        a_applicationInfo.applicationTitle,
                        new string[]{mDiffIDResources.getString("strContinueButton"),mDiffIDResources.getString("strCancelButton")},
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, null) ==
                        MessageBoxResultEx.Button1)       //'&Fortsetzen, &Abbrechen'
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    return false;
                }
            }
            else
            {
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strInfo);
                CMessageBox.Show(string.Format(strInfo, strIDName, intType, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        } // End of PostReadID


        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int intVal;
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            intVal = dm.ExtractInt();
            String s = dm.ExtractString();
            // For a value of 216, the text after ".." becomes the new value of the first item, for
            // example "5..120" gives "120".
            if (intVal == 216)
            {
                int comma = s.IndexOf("..");
                if (comma != -1)
                {
                    string strGrenze = s.Substring(comma + 2);
                    dm.InitIterator();
                    dm.AddString(strGrenze, 0, 16389);
                }
            }
            return true;
        }

        #endregion


        #region 776043_TV3.1_Speicherabbild

        /// <summary>
        /// Read status of the image file used by DatenabbildVonDateiAuslesen.
        /// </summary>
        public enum StatusAbbildAuslesen { AllesOK, ZeitstempelFehlerhaft, SonstigerFehler };
        /// <summary>
        /// Image source, taken from the first byte of the image file.
        /// </summary>
        public enum TypDatenabbild { SpeichermodulKlein, SpeichermodulGross, Direktverbindung };
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public Byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// Reads the image file from the local application data folder. It is used only if it was
        /// written less than 70 seconds ago; an older file sets ZeitstempelFehlerhaft, a missing
        /// one SonstigerFehler.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string sFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler sPWert;
            // The defaults are a direct connection with status AllesOK and no image, so a missing
            // file returns a null image.
            sPWert.nAbbildTyp = TypDatenabbild.Direktverbindung;
            sPWert.enStatus = StatusAbbildAuslesen.AllesOK;
            Byte[] abyTempArray = null;
            sPWert.anSpeicherabbild = abyTempArray;

            if (System.IO.File.Exists(sFilename))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(sFilename);
                if ((DateTime.Now - fileInfo.LastWriteTime).TotalSeconds < 70)
                {
                    // This array only supplies the type for Deserialize; it is replaced by the
                    // deserialized result.
                    abyTempArray = new Byte[4096 + 1];
                    System.IO.FileStream fs = new System.IO.FileStream(sFilename, System.IO.FileMode.Open);
                    try
                    {
                        IXRIRIO.GalvaVio.BinaryFormatter formatter = new IXRIRIO.GalvaVio.BinaryFormatter();
                        abyTempArray = (Byte[])formatter.Deserialize(fs, abyTempArray.GetType());
                        // The first byte selects the image type: 0 small module, 1 large module, 2
                        // direct connection. Any other value keeps the default.
                        switch (abyTempArray[0])
                        {
                            case 0:
                                sPWert.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                sPWert.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                sPWert.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;

                        }
                        sPWert.anSpeicherabbild = new Byte[4096];
                        // The remaining bytes fill a 4096-byte image. A file with more than 4097
                        // bytes makes BlockCopy throw, which the catch below does not handle.
                        Buffer.BlockCopy(abyTempArray, 1, sPWert.anSpeicherabbild, 0, abyTempArray.Length - 1);
                        Int16 nVersion = BitConverter.ToInt16(sPWert.anSpeicherabbild, 1578);
                        // Versions from 301 to 9999 are multiplied by 100, and the low 16 bits are
                        // written back, for example 310 becomes 31000.
                        if (nVersion > 300 && nVersion / 10000 == 0) //DIe TV3.1+ muss differenziert werden.
                        {
                            Buffer.BlockCopy(BitConverter.GetBytes(nVersion * 100), 0, sPWert.anSpeicherabbild, 1578, 2);
                        }
                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        sPWert.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    sPWert.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft; // Abbild aelter als 70 sekunden
                }

            }
            else
            {
                sPWert.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return sPWert;
        }

        /// <summary>
        /// Liest alle Konvertierungen worauf zugegriffen wird an im Abbild und speichern sie im globalen Dictionary
        /// </summary>
        /// <param name="AltesAbbild"></param>
        /// <param name="KonvertiertesAbbild"></param>
        /// <returns></returns>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bAbbilderGleich = true;
            // Each comparison starts with an empty conversion table, reusing the dictionary when
            // it already exists.
            if (m_dKonvertierungen == null)
            {
                m_dKonvertierungen = new Dictionary<int, byte>();
            }
            else
            {
                m_dKonvertierungen.Clear();
            }

            // Bytes 512 to 749 and offsets 1578 and 355 to 358 are ignored. Each other byte that
            // differs is recorded with its converted value, for example byte 100 changing from 5
            // to 7 adds (100, 7) and makes the result false. The converted array must be at least
            // as long as the old one.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                //Es wird nicht der Fehlerspeicher, der Zeitstempel und das Kommunikationsbyte verglichen
                if (i < 512 || i > 749)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        if (!(i == 608 || i == 1578 || i == 355 || i == 356 || i == 357 || i == 358)) //transparent
                        {
                            bAbbilderGleich = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            // The table is saved on every call, even when it is empty.
            KonvertierungenSichern();
            return bAbbilderGleich;
        }

        public static bool KonvertierungenSichern()
        {
            bool bGespeichert = true;
            // The file goes into a folder under local application data, which is created if
            // missing; FileMode.Create replaces an existing file.
            string sFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!System.IO.Directory.Exists(sFilename))
            {
                System.IO.Directory.CreateDirectory(sFilename);
            }
            sFilename = System.IO.Path.Combine(sFilename, "Konvertierungen.bin");
            System.IO.FileStream fs = new System.IO.FileStream(sFilename, System.IO.FileMode.Create);
            IXRIRIO.GalvaVio.BinaryFormatter formatter = new IXRIRIO.GalvaVio.BinaryFormatter();
            // Only serialization errors are caught, and they return false.
            try
            {
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bGespeichert = false;
            }
            finally
            {
                fs.Close();
            }
            return bGespeichert;
        }

        public static bool KonvertierungenLaden()
        {
            bool bGeladen = true;
            // Without a saved file, the table stays empty and the result is true. A failed read
            // sets it to null and returns false.
            m_dKonvertierungen = new Dictionary<int, byte>();
            string sFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (System.IO.File.Exists(sFilename))
            {
                System.IO.FileStream fs = new System.IO.FileStream(sFilename, System.IO.FileMode.Open);
                try
                {
                    IXRIRIO.GalvaVio.BinaryFormatter formatter = new IXRIRIO.GalvaVio.BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs, m_dKonvertierungen.GetType());
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    bGeladen = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return bGeladen;
        }

        /// <summary>
        /// Wendet die vorher in der Variable m_dKonvertierungen gespeicherten Konvertierungen auf den Regler ab
        /// </summary>
        /// <param name="lDirectoryListe"></param>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // m_dKonvertierungen must not be null, or reading Count throws. The recorded bytes
            // overwrite the image built from the items, and ParameterWerteAuslesen then copies the
            // image values back into the items.
            RENVOTIXAnbindung.Reglerabbild Abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, Abbild, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> element = m_dKonvertierungen.ElementAt(i);
                Abbild.aDatentraegerabbild[element.Key] = element.Value;
            }

            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, Abbild, m_dbSPPTabelle);
        }


        /// <summary>
        /// Liest im Online-Modus einige Parameter vorab aus und übernimmt gegebenenfalls die Versionskonvertierung des Reglerabbilds
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            RENVOTIXAnbindung.Reglerabbild abbild;
            SpeicherabbildRegler abbildDatei;

            // Online, at most three parameters are read from the device, no more than once every
            // 60 seconds.
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode)
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication deviceCommunication = adapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> liLeseParameter = new List<CReadWriteParameter>();
                    List<ITreeItem> liDoppelteEintraege = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dEintraege = new Dictionary<string, ITreeItem>();

                    foreach (ITreeItem item in a_data)
                    {
                        // Only the first item for each communication item is read. Later items
                        // with the same communication item are set from that value after the read.
                        if (item is IBaseParameter && item.communicationItem != null)
                        {
                            ITreeItem vorhandenerEintrag;
                            if (!dEintraege.TryGetValue(item.communicationItem, out vorhandenerEintrag))
                            {
                                dEintraege.Add(item.communicationItem, item);
                            }
                            else
                            {
                                liDoppelteEintraege.Add(item);
                                continue;
                            }

                            CReadWriteParameter neuerParameter = new CReadWriteParameter() { id = item.communicationItem, data = "0" };
                            try
                            {
                                liLeseParameter.Add(neuerParameter);
                            }
                            catch (Exception)
                            {
                            }
                            // Collection stops after three parameters, so duplicates are found
                            // only among the items scanned up to that point.
                            if (liLeseParameter.Count > 2)
                            {
                                break;
                            }
                        }
                    }

                    try
                    {
                        bool bGelesen = false;
                        deviceCommunication.readGroupAsync("PreReadOnlineGroup", liLeseParameter);
                        byte nFortschritt = 0;
                        RWParameterErrorEnum enFehler = default(RWParameterErrorEnum);
                        // Polls the group state every 100 ms until progress reaches 100. bGelesen
                        // becomes true once the loop has run at least once.
                        while (nFortschritt < 100)
                        {
                            deviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out enFehler, out nFortschritt);
                            Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + nFortschritt.ToString());
                            bGelesen = true;
                        }
                        if (bGelesen)
                        {
                            deviceCommunication.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter gelesenerParameter in liLeseParameter)
                            {
                                ITreeItem gelesenerEintrag;
                                if (dEintraege.TryGetValue(gelesenerParameter.id, out gelesenerEintrag))
                                {
                                    gelesenerEintrag.Value = gelesenerParameter.data;
                                    // Duplicates take the value just read and recompute their
                                    // processed form.
                                    foreach (ITreeItem doppelterEintrag in liDoppelteEintraege.Where(c => c.communicationItem == gelesenerEintrag.communicationItem))
                                    {
                                        doppelterEintrag.Value = gelesenerEintrag.Value;
                                        ((IBaseParameter)doppelterEintrag).getProcessed();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    ((IDisposable)adapter).Dispose();
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            abbildDatei = DatenabbildVonDateiAuslesen();
            abbild.aDatentraegerabbild = abbildDatei.anSpeicherabbild;
            // A valid image file is converted and compared; any difference is recorded in
            // m_dKonvertierungen.
            if (abbildDatei.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                konvertiertesAbbild.aDatentraegerabbild = abbild.aDatentraegerabbild;
                RENVOTIX_310.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild);
                if (!AbbilderVergleichen(abbild.aDatentraegerabbild, konvertiertesAbbild.aDatentraegerabbild))
                {
                    // The question is asked only once. When the versions are in the same decade,
                    // no dialog appears and the current m_bConversionOnline value decides, which
                    // starts as true.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem versionTreeItem = a_data[0].database.currentParameterTable.parameters[2];
                        string MsgVersion = CMain.GetVersionString(int.Parse(versionTreeItem.defaultValue));
                        string strCaption = "";
                        string strText = "";
                        string strConv = "";
                        string strSonst = "";
                        CWPFLanguageResourceManager mResources = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strCaption = mResources.getString("strVersionConversionCompatible");
                        strText = mResources.getString("strVersionConversionCompatibleDesc");
                        strConv = mResources.getString("strVersionConvertButton");
                        strSonst = mResources.getString("strCancelButton");

                        string DeviceVersion = CMain.GetVersionString(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578));
                        if (!CMain.SameDecade(BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578), int.Parse(versionTreeItem.defaultValue)))
                        {
                            if (CMessageBox.Show(strCaption, strText.Replace("$DEVICEVERSION$", DeviceVersion).Replace("$MODULVERSION$", MsgVersion),
                                a_applicationInfo.applicationTitle, new string[] { strConv, strSonst }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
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
                        abbild.aDatentraegerabbild = konvertiertesAbbild.aDatentraegerabbild;
                        RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // Without a valid image, a fresh image is used, the user is told that no
                // consistency check is possible, and online conversion is switched off.
                abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager mResources = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                string strText = "";
                string strConv = mResources.getString("strVersionConvertButton");
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strText);
                CMessageBox.Show(strText, strConv, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            //Regler-Abbild generieren, um Verriegelungen und Min-/Max-Werte zu setzen
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
            RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
            SanityCheckGeraetAusgelesen(a_data);
            return true;
        }


        /// <summary>
        /// Reads the old tree definition from one XML file: the parameter records and the tree
        /// records. It walks the tree as a chain of next ids, starting at id "0", and keeps the
        /// parameters in tree order.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liGefilterterTreeEintrag = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> dLookUp = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            XPathDocument xpath = new XPathDocument(sPath);
            // Parameter records are indexed by ID; a duplicate ID makes Add throw.
            XPathNodeIterator nodes = xpath.CreateNavigator().Select("/*/_PARAMETER");
            while (nodes.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry stCurrentParameterEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator nodesChidren = nodes.Current.SelectChildren(XPathNodeType.Element);
                while (nodesChidren.MoveNext())
                {
                    if (string.Compare(nodesChidren.Current.Name, "_SDC_KTSPP_310") == 0)
                    {
                        stCurrentParameterEntry.communicationItem = nodesChidren.Current.Value;
                    }
                    else if (string.Compare(nodesChidren.Current.Name, "NameD") == 0)
                    {
                        stCurrentParameterEntry.name = nodesChidren.Current.Value;
                    }
                    else if (string.Compare(nodesChidren.Current.Name, "ID") == 0)
                    {
                        stCurrentParameterEntry.Id = nodesChidren.Current.Value;
                    }
                }
                dLookUp.Add(stCurrentParameterEntry.Id, stCurrentParameterEntry);
            }
            List<CMain.TreeItemStruct> liTreeItems = new List<CMain.TreeItemStruct>();

            XPathDocument xpathOLD = new XPathDocument(sPath);
            // Tree records are linked through their Next ID element and point to a parameter
            // through Item ID and From Table.
            XPathNodeIterator nodesOLD = xpathOLD.CreateNavigator().Select("/*/_TREE220");
            while (nodesOLD.MoveNext())
            {
                CMain.TreeItemStruct stTreeItem = new CMain.TreeItemStruct();
                XPathNodeIterator nodesChidren = nodesOLD.Current.SelectChildren(XPathNodeType.Element);
                while (nodesChidren.MoveNext())
                {
                    if (string.Compare(nodesChidren.Current.Name, "ID") == 0)
                    {
                        stTreeItem.sId = nodesChidren.Current.Value;
                    }
                    if (string.Compare(nodesChidren.Current.Name, "Item_x0020_ID") == 0)
                    {
                        stTreeItem.sItemId = nodesChidren.Current.Value;
                    }
                    if (string.Compare(nodesChidren.Current.Name, "Next_x0020_ID") == 0)
                    {
                        stTreeItem.sNextId = nodesChidren.Current.Value;
                    }
                    if (string.Compare(nodesChidren.Current.Name, "From_x0020_Table") == 0)
                    {
                        stTreeItem.sFromTable = nodesChidren.Current.Value;
                    }
                    if (string.Compare(nodesChidren.Current.Name, "READ") == 0)
                    {
                        stTreeItem.sRead = nodesChidren.Current.Value;
                    }
                    if (string.Compare(nodesChidren.Current.Name, "WRITE") == 0)
                    {
                        stTreeItem.sWrite = nodesChidren.Current.Value;
                    }
                }
                liTreeItems.Add(stTreeItem);
            }
            CMain.TreeItemStruct currentTreeItem = new CMain.TreeItemStruct();
            GetTreeItem("0", liTreeItems, out currentTreeItem);

            // The walk ends at the first item without a next id, and that item itself is not
            // added. GetTreeItem returns a new, empty TreeItemStruct for an id it cannot find.
            while (currentTreeItem.sNextId != null)
            {
                if (currentTreeItem.sFromTable == "_PARAMETER")
                {
                    // Only parameter entries that can be read or written and have a communication
                    // item are kept. An Item ID missing from the lookup makes the indexer throw.
                    if (currentTreeItem.sRead != "" || currentTreeItem.sWrite != "")
                    {
                        if (dLookUp[currentTreeItem.sItemId].communicationItem != "" &&
                            dLookUp[currentTreeItem.sItemId].communicationItem != null)
                        {
                            liGefilterterTreeEintrag.Add(dLookUp[currentTreeItem.sItemId]);
                        }
                    }
                }
                GetTreeItem(currentTreeItem.sNextId, liTreeItems, out currentTreeItem);
            }
            return liGefilterterTreeEintrag;
        }

        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            // Linear search that returns the first item with the id.
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }
            CMain.TreeItemStruct stDummyItem = new CMain.TreeItemStruct();
            stFoundItem = stDummyItem;
            return false;
        }
        #endregion




        /// <summary>
        /// Liefert die verfügbaren Eingänge der AA-Funktion als Bereichs-Zeichenkette
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            String strRange = "";

            // Joins inputs with ";" up to the first 255 or the sixteenth entry, for example 3, 5,
            // 255 gives "3;5".
            for (int i = 0; i < 16 && m_anAAInputList[i] != 255 /* PHYS_NONE */; i++)
            {
                if (i != 0)
                    strRange += ";";
                strRange += m_anAAInputList[i].ToString();
            }

            return strRange;
        }

        public static CSimpleActionResult CheckBeforeDownload_190(
                               IList<ITreeItem> a_data,
                               IApplicationInfo a_applicationInfo,
                               IList<IDelayedOperation> a_delayedOperation)
        {
            string strMeldung = "";
            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strMeldung);

            int nAntwort;
            // Cancel or any answer other than OK stops the download by returning false.
            if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strMeldung, "", a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.OK)
            {
                nAntwort = 0;
            }
            else
            {
                nAntwort = 1;
            }
            if (nAntwort == 1)
            {
                return false;
            }

            bool bCO4Active = true;
            int i;
            float[] tdbl = new float[128];

            CDataManager dm = new CDataManager(a_data);
            CObject5573_1_210 clObj = new CObject5573_1_210();
            clObj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            clObj.ExtractCommonData(ref dm);
            clObj.setup_co_daten();

            // Funktionsblock-Konfiguration als Hex-Zeichenkette zurückschreiben
            byte[][] anBitArray = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // The current configuration of eight groups is written back as 24 bytes, 48 hex
            // characters, in the same row order PostEditFBArray_210 reads.
            int[] anCO = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(clObj.conf.info[anCO[i]], anBitArray[i], 3);
            }

            string strBitArray = string.Empty;
            for (i = 0; i < 24; i++)
            {
                strBitArray += string.Format("{0:X2}", anBitArray[i / 3][i % 3]);
            }
            // The string goes into the item three places before the current position. The CO9
            // bytes follow as a six-character string, then one item is skipped and the value 1 is
            // written.
            dm.MoveIterator(-3);
            dm.AddString(strBitArray, 2, 0);

            strBitArray = string.Empty;
            Array.Copy(clObj.conf.info[CGlobals.CO9], anBitArray[0], 3);
            for (i = 0; i < 3; i++)
            {
                strBitArray += string.Format("{0:X2}", anBitArray[i / 3][i % 3]);
            }
            dm.AddString(strBitArray, 2, 0);
            dm.MoveIterator(1);
            dm.AddString(1, 2, 0);

            // M2-Parameter
            bCO4Active = clObj.WWmitMischer();
            Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCO4Active.ToString());
            int offset = 0;
            if (bCO4Active)
            {
                dm.MoveIterator(18);
                offset = 18;
            }
            else
            {
                dm.MoveIterator(9);
                offset = 9;
            }
            for (i = 0; i < 9; i++)
            {
                tdbl[i] = (float)dm.ExtractFloat();
            }
            dm.MoveIterator(-offset - 9);
            for (i = 0; i < 9; i++)
            {
                dm.AddString(tdbl[i], 2, 0);
            }
            dm.MoveIterator(18);

            // Durchflussrate
            bool bCO5FB10 = false;
            bool bCO5FB11 = false;
            bool bCO5FB13 = false;
            bool bCO6FB11 = false;
            bool bCO6FB12 = false;
            bCO5FB10 = clObj.GetInfo(CGlobals.CO5, 10);
            bCO5FB11 = clObj.GetInfo(CGlobals.CO5, 11);
            bCO5FB13 = clObj.GetInfo(CGlobals.CO5, 13);
            bCO6FB11 = clObj.GetInfo(CGlobals.CO6, 11);
            bCO6FB12 = clObj.GetInfo(CGlobals.CO6, 12);

            // Taking Q as the position after the M2 section: FB10 of CO5 reads Q to Q+3, otherwise
            // FB12 of CO6 reads Q+16 to Q+19. FB11 of CO5 reads Q+4 to Q+7 into values 4 to 7, and
            // with FB13 Q+8 to Q+11 replaces values 0 to 3; otherwise FB11 of CO6 reads Q+12 to
            // Q+15.
            if (bCO5FB10)
            {
                for (i = 0; i < 4; i++)
                {
                    tdbl[i] = (float)dm.ExtractFloat();
                }
                dm.MoveIterator(-4);
            }
            else if (bCO6FB12)
            {
                dm.MoveIterator(16);
                for (i = 0; i < 4; i++)
                {
                    tdbl[i] = (float)dm.ExtractFloat();
                }
                dm.MoveIterator(-20);
            }

            if (bCO5FB11)
            {
                dm.MoveIterator(4);
                for (i = 0; i < 4; i++)
                {
                    tdbl[i + 4] = (float)dm.ExtractFloat();
                }
                dm.MoveIterator(-8);
                if (bCO5FB13)
                {
                    dm.MoveIterator(8);
                    for (i = 0; i < 4; i++)
                    {
                        tdbl[i] = (float)dm.ExtractFloat();
                    }
                    dm.MoveIterator(-12);
                }
            }
            else if (bCO6FB11)
            {
                dm.MoveIterator(12);
                for (i = 0; i < 4; i++)
                {
                    tdbl[i + 4] = (float)dm.ExtractFloat();
                }
                dm.MoveIterator(-16);
            }

            // The collected values go into the slots that PostEditFlowRate_200 reads: values 0 to
            // 3 into Q+20 to Q+23, values 4 to 7 into Q+24 to Q+27.
            if (bCO5FB10 | bCO6FB12 | bCO5FB13)
            {
                dm.MoveIterator(20);
                for (i = 0; i < 4; i++)
                {
                    dm.AddString(tdbl[i], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, tdbl[i]));
                }
                dm.MoveIterator(-24);
            }

            if (bCO5FB11 | bCO6FB11)
            {
                dm.MoveIterator(24);
                for (i = 0; i < 4; i++)
                {
                    dm.AddString(tdbl[i + 4], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, tdbl[i + 4]));
                }
                dm.MoveIterator(-28);
            }
            dm.MoveIterator(28);

            // Zahlenwerte
            string s;
            // The three number texts are upper-cased, and each 'P' becomes ',', for example "12p5"
            // gives "12,5".
            for (i = 0; i < 3; i++)
            {
                s = dm.ExtractString();
                s = s.ToUpper();
                s = s.Replace('P', ','); // . of dec numbers --> TV
                dm.MoveIterator(-1);
                dm.AddString(s, 2, 0);
                Trace.WriteLine(String.Format("PostEditNumber  {0}", s));
            }

            int rc = dm.ExtractInt();
            dm.ExtractInt();
            // Only the low byte is kept, for example 511 becomes 255. It is written back into the
            // item read two steps earlier.
            int shortValue = (byte)rc;
            dm.MoveIterator(-2);
            dm.AddString(shortValue, 2, 0);    // processed representation (-1)

            return true;
        }
        #endregion
    }
}
