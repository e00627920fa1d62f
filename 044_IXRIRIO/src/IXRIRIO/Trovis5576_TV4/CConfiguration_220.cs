/*
 * Static hooks that a parameter-tree host calls around reading, editing, uploading and downloading
 * the configuration of a 5576 controller, all working on lists of ITreeItem. Most hooks wrap the
 * list in a CDataManager, walk it with a relative cursor and write values back with AddString. The
 * configuration hooks first rebuild a CObject5579_210 from the list and then push its derived
 * state back. The upload, edit and online hooks instead build a byte image (Reglerabbild) of the
 * controller from the tree through m_dbSPPTabelle, let RENVOTIX_220 routines run cold start,
 * version conversion or lock calculation on it, and import the result into the tree. Static fields
 * carry state between calls, such as the SPP table loaded once from XML, the recorded conversion
 * differences, the cached defaults and the flag that skips one lock pass after an import.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_220;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using TrovisDllGemeinsameKlassen;
using CWPFLanguageResourceManager = IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager;
using CMessageBox = IXRIRIO.CommonWPFControls.CMessageBox;
using Globals = IXRIRIO.Trovis55xx.Globals;


namespace IXRIRIO.Trovis5576_TV4
{
	/// <summary>
	/// All members are static, so every field below is shared by every hook in the process. What a
	/// hook finds in those fields therefore depends on the order in which the host has called the
	/// other hooks before it.
	/// </summary>
	public static class CConfiguration_220
	{
        /// <summary>
        /// Lädt ein XML-Dokument ohne DTD-Verarbeitung und ohne Auflösung externer Entitäten
        /// </summary>
        /// <param name="sPfad">Pfad des XML-Dokuments</param>
        private static XPathDocument XPathDokumentLaden(string sPfad)
        {
            // DTD processing is ignored and no resolver is set, so a DOCTYPE or an external entity
            // reference in the file is not fetched or expanded while the document is read.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(sPfad, settings))
            {
                // XPathDocument reads the whole document into memory while it is constructed, so
                // the reader can be disposed when the using block ends and the returned document
                // stays usable.
                return new XPathDocument(reader);
            }
        }

        /// <summary>
        /// Erstellung der Hilfstabelle aus der KTSPP Tabelle
        /// </summary>
        /// <param name="sPath">Pfad wo von der Tabelle gelesen wird</param>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // Create a navigator to query with XPath.
            string sPath_to_globals = sPath + @"\..\";
            // sPath is the module directory. The table file named by m_strDataBase is looked up
            // one level above it through the '..' segment, so for a module in dir\mod the file
            // read is dir\KTSPP5576.xml.
            XPathDocument SPPDoc = XPathDokumentLaden(sPath_to_globals + m_strDataBase);
            XPathNavigator nav = SPPDoc.CreateNavigator();
            // Each SSP_SPP_5576_220 element directly under the root _KTSPP5576 becomes one
            // DB_ENTRY. Elements with other names are never visited.
            XPathNodeIterator sppIterator = nav.Select("/_KTSPP5576/SSP_SPP_5576_220");
            // Both shared tables are replaced rather than merged, so any earlier contents are
            // dropped. Callers only invoke this while m_dbSPPTabelle is still null.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
            while (sppIterator.MoveNext())
            {
                // A fresh entry per element. Child elements missing from the XML leave the entry's
                // corresponding fields at their initial values.
                DB_ENTRY stEntry = new DB_ENTRY();
                XPathNodeIterator sppchildren = sppIterator.Current.SelectChildren(XPathNodeType.Element);
                while (sppchildren.MoveNext())
                {
                    // Children are matched by exact, case-sensitive element name, and unknown
                    // names fall through to continue. Convert.ToInt32 and Convert.ToBoolean throw
                    // on malformed text such as an empty Position, and that exception ends the
                    // whole load.
                    if (String.Compare(sppchildren.Current.Name, "Position") == 0)
                        stEntry.nPos = Convert.ToInt32(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Typ_SPP") == 0)
                        stEntry.strType = sppchildren.Current.Value;
                    else if (String.Compare(sppchildren.Current.Name, "Online-Read") == 0)
                        stEntry.bOnlineRead = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Offline-Read") == 0)
                        stEntry.bOfflineRead = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Online-Write") == 0)
                        stEntry.bOnlineWrite = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Offline-Write") == 0)
                        stEntry.bOfflineWrite = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Online-Reset") == 0)
                        stEntry.bOnlineReset = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "SPP_ID") == 0)
                        stEntry.strSPP_ID = sppchildren.Current.Value;
                    else if (String.Compare(sppchildren.Current.Name, "ID") == 0)
                        stEntry.strID = sppchildren.Current.Value;
                    else
                        continue;
                }

                // Find Postion of : to get the subtype
                int idoppelpunkt = stEntry.strType.IndexOf(':');
                // Typ_SPP may carry a subtype after the first colon. For example 'FLOAT:2' leaves
                // strType 'FLOAT' and strSubType '2', while a type with no colon gets an empty
                // subtype.
                if (idoppelpunkt == -1)
                    stEntry.strSubType = "";
                else
                {
                    stEntry.strSubType = stEntry.strType.Substring(idoppelpunkt + 1);
                    stEntry.strType = stEntry.strType.Substring(0, idoppelpunkt);
                }

                // Keyed by the numeric SPP_ID. Dictionary.Add throws on a duplicate key, so every
                // SPP_ID must occur only once in the file, and a non-numeric id throws in the
                // conversion.
                m_dbSPPTabelle.Add(Convert.ToInt32(stEntry.strSPP_ID), stEntry);

                // Reverse index from Position to every SPP_ID stored at that position, because
                // several entries may share one position. For example, ids 7 and 9 both at
                // Position 100 give m_dbEEAdrSPPIds[100] = [7, 9] in file order.
                if (m_dbEEAdrSPPIds.ContainsKey(stEntry.nPos))
                {
                    m_dbEEAdrSPPIds[stEntry.nPos].Add(int.Parse(stEntry.strSPP_ID));
                }
                else
                {
                    List<int> aList = new List<int>();
                    aList.Add(int.Parse(stEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(stEntry.nPos, aList);
                }
            }
        }

        /// <summary>
        /// Parses a given SPP file exactly like SPPDictionaryErzeugen, but returns a new table
        /// keyed by the SPP_ID text. It leaves the shared fields alone and builds no position
        /// index. UpdateAfterUpload_200 uses it for OldKTSPP422.xml when a file in the older format
        /// is loaded.
        /// </summary>
        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            // Here sPath is the full path of the file, not a directory, and no '..' step is added.
            XPathDocument SPPDoc = XPathDokumentLaden(sPath);
            XPathNavigator nav = SPPDoc.CreateNavigator();
            XPathNodeIterator sppIterator = nav.Select("/_KTSPP5576/SSP_SPP_5576_220");
            Dictionary<string, DB_ENTRY> dbSPPTabelleLokal = new Dictionary<string, DB_ENTRY>();
            while (sppIterator.MoveNext())
            {
                DB_ENTRY stEntry = new DB_ENTRY();
                XPathNodeIterator sppchildren = sppIterator.Current.SelectChildren(XPathNodeType.Element);
                while (sppchildren.MoveNext())
                {
                    if (String.Compare(sppchildren.Current.Name, "Position") == 0)
                        stEntry.nPos = Convert.ToInt32(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Typ_SPP") == 0)
                        stEntry.strType = sppchildren.Current.Value;
                    else if (String.Compare(sppchildren.Current.Name, "Online-Read") == 0)
                        stEntry.bOnlineRead = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Offline-Read") == 0)
                        stEntry.bOfflineRead = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Online-Write") == 0)
                        stEntry.bOnlineWrite = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Offline-Write") == 0)
                        stEntry.bOfflineWrite = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "Online-Reset") == 0)
                        stEntry.bOnlineReset = Convert.ToBoolean(sppchildren.Current.Value);
                    else if (String.Compare(sppchildren.Current.Name, "SPP_ID") == 0)
                        stEntry.strSPP_ID = sppchildren.Current.Value;
                    else if (String.Compare(sppchildren.Current.Name, "ID") == 0)
                        stEntry.strID = sppchildren.Current.Value;
                    else
                        continue;
                }

                // Find Postion of : to get the subtype
                int idoppelpunkt = stEntry.strType.IndexOf(':');
                if (idoppelpunkt == -1)
                    stEntry.strSubType = "";
                else
                {
                    stEntry.strSubType = stEntry.strType.Substring(idoppelpunkt + 1);
                    stEntry.strType = stEntry.strType.Substring(0, idoppelpunkt);
                }

                // The key is the SPP_ID text, so '007' and '7' would be different keys, unlike the
                // int keys of m_dbSPPTabelle. A duplicate text still makes Add throw.
                dbSPPTabelleLokal.Add(stEntry.strSPP_ID, stEntry);
            }
            return dbSPPTabelleLokal;
        }

        /// <summary>
        /// Rebuilds the configuration object from the list and applies the preset of a newly chosen
        /// plant number. It then writes all derived blocks back into the list in a fixed order,
        /// mirroring two blocks on the way. Every exception is caught and discarded, and true is
        /// returned in every case, so a failure part-way leaves the list partly updated.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                string sAddStr = string.Format("{0:d}", CGlobals.g_iUserLevel);            
                // The data manager keeps one cursor over a_data. Every Extract and AddString call
                // advances it by one entry, so each Update call below starts exactly where the
                // previous call left the cursor.
                CDataManager dataManager = new CDataManager(a_data);
                CObject5579_210 cObject_5579_210 = new CObject5579_210();
                //wegen beim Auslösen des EventHandlers erhält das Objekt die Benutzerebene über andere oder falsche Wege. 
                //Bsp erhält auf öffentlichem Rechner 2 oder bei reset das Objekt immer Ebene 8 
                //hier sicherheitshalber diese neu setzen
                cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                // Fills the object from the cursor position. The plant-number comparison that
                // follows reads conf values filled here, so this call has to come first.
                cObject_5579_210.ExtractCommonData(ref dataManager);
                //nur wenn sich die Anlagennummer geändert hat, werden Vorgabewerte geändert
                if (cObject_5579_210.conf.anlagen_nummer_intern != cObject_5579_210.conf.anlagen_nummer_vorherige)
                {
                    // Plant numbers without a case keep their current values.
                    switch (cObject_5579_210.conf.anlagen_nummer_intern)
                    {
                        // Each case calls the preset routine with the same number. The numbers are
                        // not contiguous: for example 14, 17, 18 and 24 to 29 have no case and
                        // keep their current values.
                        case 10:
                            cObject_5579_210.anlagen_vorgabe_10();
                            break;
                        case 11:
                            cObject_5579_210.anlagen_vorgabe_11();
                            break;
                        case 12:
                            cObject_5579_210.anlagen_vorgabe_12();
                            break;
                        case 13:
                            cObject_5579_210.anlagen_vorgabe_13();
                            break;
                        case 15:
                            cObject_5579_210.anlagen_vorgabe_15();
                            break;
                        case 16:
                            cObject_5579_210.anlagen_vorgabe_16();
                            break;
                        case 19:
                            cObject_5579_210.anlagen_vorgabe_19();
                            break;
                        case 20:
                            cObject_5579_210.anlagen_vorgabe_20();
                            break;
                        case 21:
                            cObject_5579_210.anlagen_vorgabe_21();
                            break;
                        case 22:
                            cObject_5579_210.anlagen_vorgabe_22();
                            break;
                        case 23:
                            cObject_5579_210.anlagen_vorgabe_23();
                            break;
                        case 30:
                            cObject_5579_210.anlagen_vorgabe_30();
                            break;
                        case 31:
                            cObject_5579_210.anlagen_vorgabe_31();
                            break;
                        case 32:
                            cObject_5579_210.anlagen_vorgabe_32();
                            break;
                        case 33:
                            cObject_5579_210.anlagen_vorgabe_33();
                            break;
                        case 35:
                            cObject_5579_210.anlagen_vorgabe_35();
                            break;
                        case 40:
                            cObject_5579_210.anlagen_vorgabe_40();
                            break;
                        case 41:
                            cObject_5579_210.anlagen_vorgabe_41();
                            break;
                        case 45:
                            cObject_5579_210.anlagen_vorgabe_45();
                            break;
                        // The three-digit plant numbers 100 to 119 have their own preset routines,
                        // separate from the two-digit ones above.
                        case 100:
                            cObject_5579_210.anlagen_vorgabe_100();
                            break;
                        case 101:
                            cObject_5579_210.anlagen_vorgabe_101();
                            break;
                        case 110:
                            cObject_5579_210.anlagen_vorgabe_110();
                            break;
                        case 111:
                            cObject_5579_210.anlagen_vorgabe_111();
                            break;
                        case 112:
                            cObject_5579_210.anlagen_vorgabe_112();
                            break;
                        case 116:
                            cObject_5579_210.anlagen_vorgabe_116();
                            break;
                        case 119:
                            cObject_5579_210.anlagen_vorgabe_119();
                            break;
                    }
                }
                
                // jetzt die Anlage in die FB - Parameter setzen
                
                cObject_5579_210.SetzeAnlagenFunktionsweise( );
                // setup_co_daten and setup_pa_daten derive the CO and PA data from the
                // configuration, including any preset just applied. They run before the Update
                // calls, so those calls write the derived state into the list.
                cObject_5579_210.setup_co_daten();
                cObject_5579_210.setup_pa_daten();
                // Writes the common block back. The cursor then stands at the first source entry
                // of the block that the following loop mirrors.
                cObject_5579_210.UpdateCommonData(ref dataManager);
                
                //um die kompletten Datei vor dem Speichern zu "aktualisieren" einmal alle Felder neu schreiben
				for(int i = 0; i < 166; ++i)
				{
                    // Copies 166 consecutive entries to the entries 166 positions further on. With
                    // the cursor at k, a pass reads k (cursor k+1), moves 165 to k+166, writes
                    // there (cursor k+167) and moves back 166 to k+1. After 166 passes the cursor
                    // sits on the first target entry, 166 entries past the start.
                    string tmp = dataManager.ExtractString();
                    dataManager.MoveIterator(165);
                    dataManager.AddString(tmp,0,2);
                    dataManager.MoveIterator(-166);
				}

                // Starts at the position where the copy loop left the cursor, 166 entries after
                // its first source entry.
                cObject_5579_210.UpdateConfData(ref dataManager);

                for( int i = 0; i < 90; ++i )
				{
                    // The same mirroring for a 90-entry block: entry k is copied to k+90, and the
                    // cursor ends 90 entries after the point where the loop began.
                    string tmp = dataManager.ExtractString();
                    dataManager.MoveIterator(89);
                    dataManager.AddString(tmp, 0, 2);
                    dataManager.MoveIterator(-90);
				}

                // The PA blocks and the sensor block follow in list order, so these calls must
                // keep this sequence for the cursor to land on the right entries.
                cObject_5579_210.UpdatePA1Data(ref dataManager);
                cObject_5579_210.UpdatePA2Data(ref dataManager);
                cObject_5579_210.UpdatePA4Data(ref dataManager);
                cObject_5579_210.UpdatePA5Data(ref dataManager);
                // After the sensor block the next entry holds a user level. It replaces the level
                // taken from the database at the start, and UpdateTreeItems then works with it.
                cObject_5579_210.UpdateFuehlerData(ref dataManager);
                // Benutzerebene wiederherstellen
                cObject_5579_210.m_iUserLevel = dataManager.ExtractInt();
                // Benutzerebene und falsch eingestellte Parameter korrigieren
                cObject_5579_210.UpdateTreeItems(ref dataManager);
            }
            catch (Exception)
            {
            }
            // Reached both after success and after a caught exception, so the host always receives
            // true from this hook.
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Post-read counterpart of Set_Anlage_200. It uses the same extraction and preset switch,
        /// but does not call SetzeAnlagenFunktionsweise and has no mirroring loops. It has no try
        /// block, so any exception reaches the host.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string sAddStr = string.Format("{0}", CGlobals.g_iUserLevel);

            CDataManager dataManager = new CDataManager(a_data);
            // A new configuration object per call, so nothing from another hook's object carries
            // over.
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            //wegen beim Auslösen des EventHandlers erhält das Objekt die Benutzerebene über andere oder falsche Wege. 
            //Bsp erhält auf öffentlichem Rechner 2 oder bei reset das Objekt immer Ebene 8 
            //hier sicherheitshalber diese neu setzen
            cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject_5579_210.ExtractCommonData(ref dataManager);
            //nur wenn sich die Anlagennummer geändert hat, werden Vorgabewerte geändert
            if (cObject_5579_210.conf.anlagen_nummer_intern != cObject_5579_210.conf.anlagen_nummer_vorherige)
            {
                // Same preset table as in Set_Anlage_200. A plant number added to one switch needs
                // the same case in the other, or the two hooks apply different presets.
                switch (cObject_5579_210.conf.anlagen_nummer_intern)
                {
                    case 10:
                        cObject_5579_210.anlagen_vorgabe_10();
                        break;
                    case 11:
                        cObject_5579_210.anlagen_vorgabe_11();
                        break;
                    case 12:
                        cObject_5579_210.anlagen_vorgabe_12();
                        break;
                    case 13:
                        cObject_5579_210.anlagen_vorgabe_13();
                        break;
                    case 15:
                        cObject_5579_210.anlagen_vorgabe_15();
                        break;
                    case 16:
                        cObject_5579_210.anlagen_vorgabe_16();
                        break;
                    case 19:
                        cObject_5579_210.anlagen_vorgabe_19();
                        break;
                    case 20:
                        cObject_5579_210.anlagen_vorgabe_20();
                        break;
                    case 21:
                        cObject_5579_210.anlagen_vorgabe_21();
                        break;
                    case 22:
                        cObject_5579_210.anlagen_vorgabe_22();
                        break;
                    case 23:
                        cObject_5579_210.anlagen_vorgabe_23();
                        break;
                    case 30:
                        cObject_5579_210.anlagen_vorgabe_30();
                        break;
                    case 31:
                        cObject_5579_210.anlagen_vorgabe_31();
                        break;
                    case 32:
                        cObject_5579_210.anlagen_vorgabe_32();
                        break;
                    case 33:
                        cObject_5579_210.anlagen_vorgabe_33();
                        break;
                    case 35:
                        cObject_5579_210.anlagen_vorgabe_35();
                        break;
                    case 40:
                        cObject_5579_210.anlagen_vorgabe_40();
                        break;
                    case 41:
                        cObject_5579_210.anlagen_vorgabe_41();
                        break;
                    case 45:
                        cObject_5579_210.anlagen_vorgabe_45();
                        break;
                    case 100:
                        cObject_5579_210.anlagen_vorgabe_100();
                        break;
                    case 101:
                        cObject_5579_210.anlagen_vorgabe_101();
                        break;
                    case 110:
                        cObject_5579_210.anlagen_vorgabe_110();
                        break;
                    case 111:
                        cObject_5579_210.anlagen_vorgabe_111();
                        break;
                    case 112:
                        cObject_5579_210.anlagen_vorgabe_112();
                        break;
                    case 116:
                        cObject_5579_210.anlagen_vorgabe_116();
                        break;
                    case 119:
                        cObject_5579_210.anlagen_vorgabe_119();
                        break;
                }
            }

            // Runs the setup and update sequence of Set_Anlage_200 without the two mirroring
            // loops, so the cursor moves straight from one block to the next.
            cObject_5579_210.setup_co_daten();
            cObject_5579_210.setup_pa_daten();
            cObject_5579_210.UpdateCommonData(ref dataManager);
            cObject_5579_210.UpdateConfData(ref dataManager);
            cObject_5579_210.UpdatePA1Data(ref dataManager);
            cObject_5579_210.UpdatePA2Data(ref dataManager);
            cObject_5579_210.UpdatePA4Data(ref dataManager);
            cObject_5579_210.UpdatePA5Data(ref dataManager);
            cObject_5579_210.UpdateFuehlerData(ref dataManager);
            // Benutzerebene wiederherstellen
            cObject_5579_210.m_iUserLevel = dataManager.ExtractInt();
            // The level read from the list is overwritten at once by the database user level, so
            // UpdateTreeItems sees the database value. The ExtractInt before it still matters,
            // because it moves the cursor past that entry.
            cObject_5579_210.m_iUserLevel = cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            // Benutzerebene und falsch eingestellte Parameter korrigieren
            cObject_5579_210.UpdateTreeItems(ref dataManager);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Send on change Language an den Languagemanager
        /// </summary>
        /// <param name="sender">Der IbaseDatabase wird übergeben</param>
        /// <param name="e"></param>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            // The sender must be the IBaseDatabase that raised languageChangedEvent; any other
            // type throws InvalidCastException. The module directory stored as an additional value
            // of the database locates the language file for the new language.
            var database = (IBaseDatabase)sender;
            CMain.setLanguageFile(database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
        }

        /// <summary>
        /// Builds the full controller image from the current tree and computes locks on it. It
        /// imports the result back and stores a compressed copy of the image with a header in
        /// parameter 9999. A file saved afterwards carries this snapshot, which the LoadFile path
        /// of UpdateAfterUpload_200 can expand again when the file holds only id 9999.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            // ReglerAbbildGenerieren places the tree values into the image through m_dbSPPTabelle,
            // so the table must already be loaded. UpdateAfterUpload_200 makes sure of this before
            // it calls this method.
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
            // Locks are computed on the image before import, so the tree receives the locked
            // states together with the values.
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
            IXRIRIO.GalvaVio.AppDatenaustausch.CompleteAbbildHeader cHeader = new IXRIRIO.GalvaVio.AppDatenaustausch.CompleteAbbildHeader();
            cHeader.type = 5576;
            // Firmware version and serial number come from parameters 2 and 3, cast to ushort.
            // Parameter 2 is also the version that the upload path compares with the image bytes
            // at offset 1578. hwVersion and serialHi stay 0.
            cHeader.fwVersion = (ushort)((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
            cHeader.hwVersion = 0;
            cHeader.serialLo = (ushort)((ITreeItem)a_data[0].database.currentParameterTable.parameters[3]).intValue;
            cHeader.serialHi = 0;
            ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = IXRIRIO.GalvaVio.AppDatenaustausch.GetCompressedStringForAbbild(stReglerAbbildTemp.aDatentraegerabbild, cHeader);
        }

        public static IXRIRIO.CoreObjects.CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Records whether the document already had edits before this hook. At the end, a
            // modified mark caused only by the imports below can then be cleared.
            bool bVorhandeneEditInfos = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // The binary directory used by LoadFile is created first, so later LoadFile calls can
            // write into it.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }
            TTV4Action action;
            bool bOflineAnalyze = false;
            try
            {
                // The SPP table is loaded lazily from the module directory on the first upload.
                // Every image call in the branches below depends on it.
                if (m_dbSPPTabelle == null)
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

                IOperatingMode iOperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int iUserLevel = iOperatingMode.getUserLevel();
                // The host's current action selects the branch below: new document, start,
                // whole-device read, memory-module read, file load, or anything else.
                action = iOperatingMode.getAction();
                IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool isOnline = iApplicationRemoteControl.isOnlineMode;

                // Cleanup die Konvertierungen
                if (action == TTV4Action.TV4_ACTION_NEW)
                {
                    // A new document drops the conversion offsets remembered for a previous
                    // device.
                    m_dKonvertierungen = null;

                    // Kaltstartabbild erzeugen und ablegen
                    IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stKaltstartabbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                    // The cold-start image is created and handed to
                    // KaltstartabbildAustausch.Speichern. NEW matches none of the actions tested
                    // next, so it also reaches the final else branch, which recomputes locks when
                    // offline.
                    RENVOTIX_220.RENVOTIXReglerKaltstart(ref stKaltstartabbild);
                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(stKaltstartabbild.aDatentraegerabbild);
                }

                // Start registers the file-loading and the parameter read and write handlers on
                // the remote control. Each call adds the handlers with +=.
                if (action == TTV4Action.Start)
                {
                    //Startevent für das Auslesen zum KTVersionsProvider schicken
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent);
                    //Im ApplicationRemoteControl die Anmeldungen für Lesen und Schreiben von Parametern an je eine Handlerfunktion anmelden. Der Handler geht dann in den Kernel des ApplicationRemoteControl
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    // Prüfung, ob nur die PortManagerKommunikation in der Liste ist
                    bool bOnlyPortManagerComm = false;
                    // The try block is used as a probe. Any exception while reading
                    // a_data[0].communicationItem, for example on an empty list, returns true at
                    // once. That early return skips the 9999 snapshot, the language setup and the
                    // modified-mark cleanup.
                    try
                    {
                        if (a_data[0].communicationItem != null)
                        {
                            bOnlyPortManagerComm = false;
                        }
                    }
                    catch (Exception)
                    {
                        bOnlyPortManagerComm = true;
                        return (CSimpleActionResult)true;
                    }
                    // An offline start fills the tree from a cold-start image, so the session
                    // begins with the factory values and their locks.
                    if (!isOnline)
                    {
                        bOflineAnalyze = true;

                        // Kaltstartabbild erzeugen und importieren
                        IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_220.RENVOTIXReglerKaltstart(ref stReglerAbbildTemp);
                        IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                    }
                }
                else if ((action == TTV4Action.All || action == TTV4Action.Read) && CMain.m_readWholeDeviceCommand) // Knopf Gesamtdaten
                {
                    // The flag is cleared first, so only this upload handles the whole-device read
                    // requested by the button.
                    CMain.m_readWholeDeviceCommand = false; // reset flag
                    IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);

                    // Reads the image that the communication program left on disk. Only a file
                    // written less than 70 seconds ago is accepted; otherwise the status reports
                    // the error.
                    SpeicherabbildRegler stAbbildRegler = DatenabbildVonDateiAuslesen();
                    // Parameter 2 gives the version offset. When the image was read and that value
                    // is below 132 or equals 255, the byte at image offset 1578 is set to 131
                    // before the conversion check. For example, a value of 120 causes 131 to be
                    // written.
                    int versionOffset = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
                    if (stAbbildRegler.enStatus == StatusAbbildAuslesen.AllesOK && (versionOffset < 132 || versionOffset == 255))
                    {
                        stAbbildRegler.anSpeicherabbild[1578] = 131;
                    }
                    // The temporary image now refers to the same array that was read from disk, so
                    // every write to it below changes that array.
                    stReglerAbbildTemp.aDatentraegerabbild = stAbbildRegler.anSpeicherabbild;
                    if (stAbbildRegler.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        // A second image object that will hold the version-converted bytes for the
                        // comparison.
                        IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildVersionskonvertierungCheck = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                        // Only memory-module images, not direct connections, are partly reset from
                        // a cold-start image. The existing comments describe which parameters are
                        // kept and which are reset.
                        if (stAbbildRegler.nAbbildTyp != TypDatenabbild.Direktverbindung)
                        {
                            // Anzeigeparameter mit Kaltstart initialisieren und Nicht vorhandene Parameter verriegeln
                            // Nicht Vorhandene Parameter sollen nach Upload initialisiert werden

                            // Nicht zu überschreibende Parameter
                            // 178 W5.Vorrang
                            // 179 W5.Edit
                            // 183 W6.Vorrang
                            // 184 W6.Edit
                            // 96 W.Vorrang
                            // 97 W.Edit
                            // Parameter die in die W.Vorsrang bzw W.Edit Geschrieben werden
                            // 361 W5.Vorrang
                            // 364 W6.Vorrang
                            // 367 W.Vorrang

                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stKaltstartAbbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_220.RENVOTIXReglerKaltstart(ref stKaltstartAbbild);
                            // Offsets inside the range 512 to 749 that keep the uploaded byte. The
                            // parameters they belong to are listed in the comments above.
                            List<int> aiNichtInitialisiereAbbildstellen = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531,
                                                                                            572, 573, 574, 578, 579, 580 };

                            // Copies cold-start bytes into offsets 512 to 749 (512 plus 0 to 237),
                            // except those in the keep list. For example, offset 516 is replaced
                            // and 517 is kept. This is the same range that AbbilderVergleichen
                            // leaves out of its comparison.
                            for (int i = 0; i < 238; i++)
                            {
                                int iOffset = 512;
                                if (!aiNichtInitialisiereAbbildstellen.Contains(i + iOffset))
                                {
                                    stReglerAbbildTemp.aDatentraegerabbild[i + iOffset] = stKaltstartAbbild.aDatentraegerabbild[i + iOffset];
                                }
                            }

                            // A small memory module gets the 152 cold-start bytes at 2048 to 2199,
                            // while a large one keeps them. After that, bytes 2200 to 4095 are
                            // replaced for either type: 2200 + 1896 = 4096, the image length set
                            // by DatenabbildVonDateiAuslesen.
                            if (stAbbildRegler.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // Der Bereich des SpeichermodulKlein darf überschrieben werden. 
                                // Zusatzparameter des SpeichermodulGross dürfen nicht überschrieben werden
                                Buffer.BlockCopy(stKaltstartAbbild.aDatentraegerabbild, 2048, stReglerAbbildTemp.aDatentraegerabbild, 2048, 152);
                            }

                            // Ab Offset 2200 dürfen Parameter überschrieben werden
                            Buffer.BlockCopy(stKaltstartAbbild.aDatentraegerabbild, 2200, stReglerAbbildTemp.aDatentraegerabbild, 2200, 1896);

                            // Parameter verriegeln
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                        }

                        // The check object is given the uploaded bytes, and
                        // RENVOTIXVersionskonvertierung converts them.
                        stReglerAbbildVersionskonvertierungCheck.aDatentraegerabbild = stReglerAbbildTemp.aDatentraegerabbild;
                        RENVOTIX_220.RENVOTIXVersionskonvertierung(ref stReglerAbbildVersionskonvertierungCheck);
                        // AbbilderVergleichen also records every differing offset in
                        // m_dKonvertierungen and saves that record to disk. A mismatch leads to
                        // the conversion decision below.
                        if (!AbbilderVergleichen(stReglerAbbildTemp.aDatentraegerabbild, stReglerAbbildVersionskonvertierungCheck.aDatentraegerabbild))
                        {
                            // The default value of parameter 2 is the module's version in
                            // hundredths. For example, '220' is shown as '2.20', and en-US
                            // formatting always gives a dot as the decimal separator.
                            ITreeItem versionItem = a_data[0].database.currentParameterTable.parameters[2];
                            string fwTrovisVersion = versionItem.defaultValue;
                            fwTrovisVersion = string.Format(new CultureInfo("en-US"), "{0:F2}", ((int.Parse(fwTrovisVersion)) / 100.0));
                            string prevVersionsCompatible = "";
                            string prevVersionsCompatibleDescription = "";
                            string prevVersionsCompatibleConvertButton = "";
                            string prevVersionsCompatibleCancelButton = "";
                            CWPFLanguageResourceManager _LMV4Standard = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            prevVersionsCompatible = _LMV4Standard.getString("strVersionConversionCompatible");
                            prevVersionsCompatibleDescription = _LMV4Standard.getString("strVersionConversionCompatibleDesc");
                            prevVersionsCompatibleConvertButton = _LMV4Standard.getString("strVersionConvertButton");
                            prevVersionsCompatibleCancelButton = _LMV4Standard.getString("strCancelButton");
                            // The device version is the UInt16 at image offset 1578, read with
                            // BitConverter and also in hundredths. For example, 215 is shown as
                            // '2.15'.
                            string deviceVersion = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(stReglerAbbildTemp.aDatentraegerabbild, 1578) / 100.0);

                            bool bConversionOnline = false;
                            // The user is asked only when CMain.SameDecade reports different
                            // decades. Within the same decade, conversion is applied without a
                            // prompt whenever the two numbers differ.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(stReglerAbbildTemp.aDatentraegerabbild, 1578), int.Parse(versionItem.defaultValue)))
                            {
                                bConversionOnline = true;
                                // Any result other than the first (convert) button, including
                                // closing the box, cancels the conversion.
                                if (CMessageBox.Show(prevVersionsCompatible, prevVersionsCompatibleDescription.Replace("$DEVICEVERSION$", deviceVersion).Replace("$MODULVERSION$", fwTrovisVersion), a_applicationInfo.applicationTitle, new string[] { prevVersionsCompatibleConvertButton, prevVersionsCompatibleCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                {
                                    bConversionOnline = false;
                                }
                            }
                            else
                            {
                                bConversionOnline = !(BitConverter.ToUInt16(stReglerAbbildTemp.aDatentraegerabbild, 1578) == int.Parse(versionItem.defaultValue));
                            }

                            // When converting, the converted bytes replace the image, locks are
                            // computed and the tree is updated. m_bVerriegelungenBerechnen is then
                            // cleared, so the generic lock pass below is skipped this time.
                            if (bConversionOnline)
                            {
                                stReglerAbbildTemp.aDatentraegerabbild = stReglerAbbildVersionskonvertierungCheck.aDatentraegerabbild;
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // If the image file could not be used, an empty image takes its place and
                        // a message is shown. m_bConversionOnline is cleared, and the lock pass
                        // below then works on an image built from the tree alone.
                        stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                        // je nach aufgetretenem Fehler eine andere Meldung geben
                        CWPFLanguageResourceManager _LMV4Standard = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        String MsgDateiDeviceDifferentTitle = "";
                        String MsgDateiDeviceDifferent = "";
                        MsgDateiDeviceDifferent = _LMV4Standard.getString("strVersionConvertButton");
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref MsgDateiDeviceDifferentTitle);
                        CMessageBox.Show(MsgDateiDeviceDifferentTitle, MsgDateiDeviceDifferent, MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }

                    // The generic pass rebuilds the image from the tree, computes locks and
                    // imports them. When an earlier step has already imported data, the flag is
                    // false: the pass is skipped and the flag is set back to true for the next
                    // call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        // verriegle die eingestellen Parameter
                        IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                        IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                    }
                    else
                    {
                        // von der Funktion PostEditVorrang wurde der Parameterlock mit 8 gesetzt
                        // Von nun an wieder Verrieglung durchführen - Böse Sache wegen der init Events entstehen
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Offline aus der Datei gelesen bzw Onlineauslesen
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    //der Entfall dieser Dateiprüfung (if (iOperatingMode.getLastFileAction() == TTV4Action.eSaveAndReadFromDevice))) konnte zum Fehler 136 führen. In diesem Fall war von Ebene 8 weg und wieder hin , die Datei war dann nicht mehr verändert, konnte aber auch nicht geladen werden, da sie ja schon geladen war.
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if ((item is IBaseParameter))
                            {
                                // For a memory-module read, parameters whose communication item is
                                // 178, 181, 184, 361, 364 or 367 and whose value is '0' get '2';
                                // other values are left as they are. Exceptions per item are
                                // ignored, so one failing item does not stop the loop.
                                if (
                                    item.communicationItem == "178" ||
                                    item.communicationItem == "181" ||
                                    item.communicationItem == "184" ||
                                    item.communicationItem == "361" ||
                                    item.communicationItem == "364" ||
                                    item.communicationItem == "367"
                                   )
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
                    // After the memory-module values are in, parameters flagged with
                    // FlagLowerLimit are reset to their defaults.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.LoadFile) // Daten aus Datei geladen
                {
                    // The file-load action arrives twice, and this flag toggles between the two
                    // calls. The first call marks the indicator item and turns locking off. The
                    // second call evaluates the loaded data. If one call of the pair is missing,
                    // the next call is treated as the other half.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        //das NEUEVERSION432INDIKATOR_IXRIRIO.xml wird geaendert
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem item in a_data)
                        {
                            if (item.name == "NEUEVERSION432INDIKATOR")  //NEUEVERSION432INDIKATOR
                            {
                                // The indicator is set to '10'. If the loaded file leaves it
                                // unchanged, the second call still finds '10' and treats the file
                                // as the 422 format.
                                item.Value = "10";
                                break;
                            }
                        }
                        m_bEventVorLadenAbgeschlossen = true;
                        // No locks are computed on this first call.
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // Second call: the toggle is reset and locking is turned back on by
                        // default.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        ProcessedLoadedFile ProcessedFile = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> listIdLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(ProcessedFile);
                        // A file whose only id is 9999 carries just the compressed snapshot
                        // written by ErzeugeKomplettesAbbildFuerID9999. It is expanded into an
                        // image and imported with locks.
                        if (listIdLoadedFile[0] == "9999" && listIdLoadedFile.Count == 1)
                        {
                            #region  Abbild aller Werte auslesen  Aus  .KTLX importieren
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string sAbbild = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value;
                                byte[] sDatenAbbild = IXRIRIO.GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString(sAbbild);
                                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                                // The decompressed bytes fill the start of a fresh image. A
                                // snapshot longer than the image array makes BlockCopy throw
                                // ArgumentException.
                                Buffer.BlockCopy(sDatenAbbild, 0, stReglerAbbildTemp.aDatentraegerabbild, 0, sDatenAbbild.Length);

                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                            #endregion
                        }
                        else
                        {
                            //das NEUEVERSION432INDIKATOR_IXRIRIO.xml wird auf Inhalt geprueft
                            foreach (ITreeItem item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    // After the check the indicator item goes back to its default
                                    // value.
                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }

                            // Files in the old format are mapped onto a fresh image through an old
                            // SPP table and parameter list. The image is then converted if needed,
                            // locked and imported.
                            if (m_bGeladeneDateiFormat422)
                            {
                                // Geaenderte Parameter ermitteln
                                List<string> listFileBearbeitet = LoadFile.GetListOfEditedItems(ProcessedFile);
                                // Temporäres Abbild erzeugen
                                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);

                                // Parameterliste der Datei holen
                                Dictionary<string, DB_ENTRY> dbSPPTabelleLokal = null;
                                List<CommonFunctions.ParameterEntry> parameterlist = null;

                                // From file version 200 on, OldKTSPP422.xml and Old422.xml in the
                                // module directory supply the tables. Lower versions take them
                                // from the CommonFunctions and LoadFile helpers, keyed by the
                                // file's database and version. int.Parse throws on a non-numeric
                                // version.
                                if (int.Parse(ProcessedFile.version) >= 200)
                                {
                                    // Für Trovis Versionen >= 2.0
                                    dbSPPTabelleLokal = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    parameterlist = CConfiguration_220.GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    dbSPPTabelleLokal = TrovisDllGemeinsameKlassen.CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), ProcessedFile.database, ProcessedFile.version);
                                    parameterlist = TrovisDllGemeinsameKlassen.LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, ProcessedFile);
                                }
                                // Groups the parameters whose communication item contains '&'. The
                                // item with every '&' removed is the group key, and the list holds
                                // positions in parameterlist. For example, '&354' at index 4 and
                                // '354&' at index 9 give group '354' with [4, 9].
                                List<string> tanisIds = new List<string>();
                                Dictionary<string, List<int>> tanisindexs = new Dictionary<string, List<int>>();
                                for (int i = 0; i < parameterlist.Count; i++)
                                {
                                    if (parameterlist[i].communicationItem.Contains('&'))
                                    {
                                        string tanicommu = parameterlist[i].communicationItem.Replace("&", "");
                                        if (!tanisIds.Contains(tanicommu))
                                        {
                                            List<int> indexs = new List<int>();
                                            indexs.Add(i);
                                            tanisIds.Add(tanicommu);
                                            tanisindexs.Add(tanicommu, indexs);
                                        }
                                        else
                                        {
                                            tanisindexs[tanicommu].Add(i);
                                        }
                                    }
                                }
                                // Groups that appear in either consistency list of the image layer
                                // are skipped. The non-short-circuit & evaluates both Contains
                                // calls.
                                foreach (KeyValuePair<string, List<int>> tani in tanisindexs)
                                {
                                    // Groups already handled by the consistency lists of the RENVOTIX
                                    // layer are skipped.
                                    if (!IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(tani.Key) & !IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(tani.Key))
                                    {
                                        // A group is left alone if the loaded file edited any of
                                        // its members.
                                        bool bOneTaniChanged = false;
                                        for (int i = 0; i < tani.Value.Count; i++)
                                        {
                                            if (listFileBearbeitet.Contains(parameterlist[tani.Value[i]].Id))
                                            {
                                                bOneTaniChanged = true;
                                                break;
                                            }
                                        }
                                        if (!bOneTaniChanged)
                                        {
                                            // bTaniValuesDiffer stays true only if all members
                                            // currently hold equal values: adjacent members are
                                            // compared and the first mismatch clears it. For a
                                            // one-member group the loop does not run and the flag
                                            // stays true.
                                            bool bTaniValuesDiffer = true;
                                            for (int i = 0; i < tani.Value.Count - 1; i++)
                                            {
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(parameterlist[tani.Value[i]].Id)]).Value
                                                     !=
                                                    ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(parameterlist[tani.Value[i + 1]].Id)]).Value)
                                                {
                                                    bTaniValuesDiffer = false;
                                                    break;
                                                }
                                            }
                                            if (bTaniValuesDiffer)
                                            {
                                                // When all members agree, the parameter whose id is
                                                // the group key receives their common value if it
                                                // differs. For example, members all at '10' and the
                                                // key parameter at '0' leave the key parameter at
                                                // '10'.
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(tani.Key)]).Value
                                                    !=
                                                   ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(parameterlist[tani.Value[0]].Id)]).Value)
                                                {
                                                    ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(tani.Key)]).Value =
                                                        ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(parameterlist[tani.Value[0]].Id)]).Value;
                                                }
                                            }

                                        }
                                    }
                                }

                                // Builds the image from the tree through the old parameter list,
                                // the list of edited items and the old SPP table.
                                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, parameterlist, listFileBearbeitet, stReglerAbbildTemp, dbSPPTabelleLokal);

                                // Falls die Datei komplett ist und nur die Version zu neuinitialisieren muss
                                // wird hier aber der ursprüngliche FW befehl benutzt
                                if (int.Parse(ProcessedFile.version) < 200)
                                {
                                    // For files older than version 200, the file's firmware
                                    // version is written into the image before the version
                                    // conversion runs on it.
                                    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref stReglerAbbildTemp, ProcessedFile);
                                    RENVOTIX_220.RENVOTIXVersionskonvertierung(ref stReglerAbbildTemp);
                                }
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);

                                // Locks were just computed, so the generic pass below is skipped
                                // and the flag stays false when the hook returns. The next hook
                                // that finds it false skips one lock pass and turns it back on.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // Runs for ordinary files, where neither special path imported an image.
                        if (m_bVerriegelungenBerechnen)
                        {
                            // verriegle die eingestellen Parameter
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                        }

                        // Offline aus der Datei gelesen
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                {
                    // For any other action, including NEW, nothing is recomputed while online.
                    if (!isOnline)
                    {
                        // Offline werden die Parameter initialisiert
                        if (m_bVerriegelungenBerechnen)
                        {
                            // verriegle die eingestellen Parameter
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                        }
                        else
                        {
                            // von der Funktion PostEditVorrang wurde der Parameterlock mit 8 gesetzt
                            // Von nun an wieder Verrieglung durchführen - Böse Sache wegen der init Events entstehen
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Das Abbild mit allen Werten in das ID 9999 schreiben
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // Update im LanguageManager, erst voll wenn alles vorhanden ist.
                if (Globals.g_strLangCode == string.Empty)
                {
                    // Runs while Globals.g_strLangCode is empty. Whether it runs again on a later
                    // upload depends on setLanguageFile filling that code. The host info is stored
                    // globally, and the database event is subscribed so later language changes
                    // reload the file.
                    Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);

                    // Update immer durch ein Event in der database auslösen.
                    try
                    {
                        // A failed subscription is reported in a message box with its stack trace
                        // and does not stop the hook.
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(CConfiguration_220.languageChangedEventHandler);
                    }
                    catch (Exception caughtexception)
                    {
                        MessageBox.Show(caughtexception.Message + ":\r\n" + caughtexception.StackTrace);
                    }
                }
                CGlobals.g_bUpdatingAfterUploading = true;
            }
            catch (Exception ex)
            {
                // The exception is passed on to the host, and the modified-mark cleanup below is
                // then skipped.
                throw ex;
            }

            // If the document was clean before this hook and is marked modified now, the mark is
            // cleared, so a read or load is not counted as a user edit.
            if (!bVorhandeneEditInfos && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Resets every IBaseParameter that carries FlagLowerLimit to its default value. Only that
        /// bit is tested, and other items are skipped.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem item in a_data)
            {
                if(item is IBaseParameter)
                {
                    if ((item.parameterFlags & TParameterFlags.FlagLowerLimit) == TParameterFlags.FlagLowerLimit)
                    {
                        item.Value = item.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the user to confirm the download and returns false only if the user declines. It
        /// then prepares the list: packs the CO function-block info into hex strings, copies the
        /// nine PA2 values from the active source set, copies flow limits from the selected sources
        /// and normalises a few text and int entries.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string sText = "";

            // The question text comes from the translation table under STR_CHECKDOWNLOAD.
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref sText);

            int result;
            // Abfrage, ob die  Daten so in Ordnung sind
            bool b = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(sText, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes;
            if (b)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }

            if (result == 1)
                return (CSimpleActionResult)false;

            bool bWW_vorhanden = true;
            float[] fWert = new float[128];

            CDataManager dataManager = new CDataManager(a_data);
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            // The object is filled from the start of the list. The relative moves below are
            // counted from the position the cursor has afterwards.
            cObject_5579_210.ExtractCommonData(ref dataManager);

            // anschluss CO1 - CO9 holen
            cObject_5579_210.setup_co_daten();

            string sbcd;

            // reihenfolge muss 1 2 3 stimmen
            // CO
            byte[][] ucCOInfo3 = Utility.CreateJaggedArray<byte[][]>(new int[] { 8, 3 }); // 3 bytes
            // The packed string holds the COs in the order CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3,
            // so row 7 is CO3. PostEditFBArray_210 unpacks the same order, so both lists must
            // match.
            int[] indCO = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (int idx = 0; idx < 8; idx++)  // 8 x 3 bytes
                Array.Copy(cObject_5579_210.conf.info[indCO[idx]], ucCOInfo3[idx], 3); // CO
            sbcd = String.Empty;
            // Each byte becomes two upper-case hex digits, so 8 x 3 bytes give 48 characters. For
            // example, the bytes 0x01, 0xA0, 0x00 give '01A000'.
            for (int ziel = 0; ziel < (8 * 3); ziel ++)
            {
                string sbcd1 = String.Empty;
                sbcd1 = String.Format("{0:X2}", ucCOInfo3[ziel / 3][ziel % 3]);
                sbcd += sbcd1;
            }

            // Moves back three entries from the current position, writes the CO string there, and
            // writes the CO9 string into the following entry.
            dataManager.MoveIterator(-3);
            dataManager.AddString(sbcd, 2, 0);

            // PA1
            sbcd = String.Empty;
            // Row 0 of the array is reused for CO9's three bytes, which gives a six-character hex
            // string.
            Array.Copy(cObject_5579_210.conf.info[CGlobals.CO9], ucCOInfo3[0], 3); // 3 bytes
            for (int i = 0; i < 3; i++)
            {
                string sbcd1 = String.Empty;
                sbcd1 = String.Format("{0:X2}", ucCOInfo3[0][i]);
                sbcd += sbcd1;
            }

            dataManager.AddString(sbcd, 2, 0);

            // Skips one entry and writes the int 1 into the next one. The following offsets are
            // counted from the entry after it (p).
            dataManager.MoveIterator(1);
            dataManager.AddString(1, 2, 0);

            // Chooses which stored PA2 set is copied: with a mixer the set 18 entries ahead,
            // otherwise the set 9 entries ahead.
            bWW_vorhanden = cObject_5579_210.WWmitMischer(); 

            int temp = 0;
            if (bWW_vorhanden) // 20-22
            {
                dataManager.MoveIterator(18);
                temp = 18;
            }
            else // 28-29
            {
                dataManager.MoveIterator(9);
                temp = 9;
            }

            // Werte holen
            for (int i = 0; i < 9; i++)
            {
                // Nine floats are read from p+temp. The move below returns to p and writes them
                // there, so with a mixer p+18 to p+26 lands on p to p+8, and without one p+9 to
                // p+17 does.
                fWert[i] = (float)dataManager.ExtractFloat(); // PA2
            }

            // vorrücken auf Quellposition
            dataManager.MoveIterator(-temp - 9);

            // und dieses auf QPA2EXT aktualisieren
            for (int i = 0; i < 9; i++)
            {
                dataManager.AddString(fWert[i], 2, 0);
            }

            // From p+9 the move of 18 reaches p+27, the base b for the flow-limit blocks. Every
            // branch below ends back at b.
            dataManager.MoveIterator(18); // auf 30

            // jetzt Grenzwerte im Durchfluss
            bool ueberExHk, ueberExTheor, ueberSoll, ueberTyp, ueberTheor;
            ueberExHk = ueberExTheor = ueberSoll = ueberTyp = ueberTheor = false;
            // Relative to b, the four-float source blocks are b (Ex.HK), b+4 (Ex.theor.), b+8
            // (Soll), b+12 (theor.) and b+16 (typical). The two targets are b+20 and b+24. CO5 and
            // CO6 function bits pick the sources.
            ueberExHk = cObject_5579_210.GetInfo(CGlobals.CO5, 10);
            ueberExTheor = cObject_5579_210.GetInfo(CGlobals.CO5, 11);
            ueberSoll = cObject_5579_210.GetInfo(CGlobals.CO5, 13);
            ueberTyp = cObject_5579_210.GetInfo(CGlobals.CO6, 12);
            ueberTheor = cObject_5579_210.GetInfo(CGlobals.CO6, 11);

            // Ex.HK
            if (ueberExHk)
            {
                // For the first target, Ex.HK takes precedence over typical.
                for (int i = 0; i < 4; i++)
                    fWert[i] = (float)dataManager.ExtractFloat();
                dataManager.MoveIterator(-4);
            }
            // typisch
            else if (ueberTyp)
            {
                dataManager.MoveIterator(16);
                for (int i = 0; i < 4; i++)
                    fWert[i] = (float)dataManager.ExtractFloat();
                dataManager.MoveIterator(-20);
            }

            // Ex.theor.
            if (ueberExTheor)
            {
                // With Ex.theor., the second target takes b+4. If Soll is set as well, the first
                // target is overwritten with b+8, replacing any Ex.HK or typical values read
                // above.
                dataManager.MoveIterator(4);
                for (int i = 0; i < 4; i++)
                    fWert[i + 4] = (float)dataManager.ExtractFloat();
                dataManager.MoveIterator(-8);

                // theoretisch
                if (ueberSoll)
                {
                    dataManager.MoveIterator(8);
                    for (int i = 0; i < 4; i++)
                        fWert[i] = (float)dataManager.ExtractFloat();
                    dataManager.MoveIterator(-12);
                }
            }
            // theoretisch
            else if (ueberTheor)
            {
                dataManager.MoveIterator(12);
                for (int i = 0; i < 4; i++)
                    fWert[i + 4] = (float)dataManager.ExtractFloat();
                dataManager.MoveIterator(-16);
            }

            // The first target at b+20 is written only if one of these flags is set; otherwise it
            // keeps its value.
            if (ueberExHk | ueberTyp | ueberSoll)
            {
                dataManager.MoveIterator(20); // auf QW.wert qexhkhagren qexholymax
                for (int i = 0; i < 4; i++)
                {
                    dataManager.AddString(fWert[i], 2, 0);
                }
                dataManager.MoveIterator(-24); // und zurück
            }

            // The second target at b+24 is written only when Ex.theor. or theor. is set.
            if (ueberExTheor | ueberTheor)
            {
                dataManager.MoveIterator(24); // auf QTHEXHKAGREN QTHEXHKAGRUMAX QW_THEOR_MAX
                for (int i = 0; i < 4; i++)
                {
                    dataManager.AddString(fWert[i + 4], 2, 0);
                }
                dataManager.MoveIterator(-28);
            }

            // immer dorthin zurückkehren
            dataManager.MoveIterator(28);

            string sbcdDHWMin;
            for (int i = 0; i < 3; i++)
            {
                // The three entries from b+28 on are upper-cased, and 'P' is replaced by a comma,
                // so '0p5' becomes '0,5'. Each entry is read and then rewritten in place through
                // MoveIterator(-1).
                sbcdDHWMin = dataManager.ExtractString();
                sbcdDHWMin = sbcdDHWMin.ToUpper();
                sbcdDHWMin = sbcdDHWMin.Replace('P', ',');
                dataManager.MoveIterator(-1);
                dataManager.AddString(sbcdDHWMin, 2, 0);
            }

            // Two ints are read, and the first, cut to its low byte, is written over the first
            // entry. For example, 0x1234 becomes 0x34. The second entry is only stepped over.
            int iL2DHW = dataManager.ExtractInt();
            int iL2TSekDHW = dataManager.ExtractInt();
            int iBSAusw_PA26 = (byte)iL2DHW;
            dataManager.MoveIterator(-2);
            dataManager.AddString(iBSAusw_PA26, 2, 0);

            return (CSimpleActionResult)true;
        }


        #region Scheinfunktionen_200
        /// <summary>
        /// Post-read check of the firmware version entry. The version read is written back into the
        /// next entry and is replaced by the default when it lies outside the permitted range.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            // Datei und Dialogwert holen
            int iVersGeld = dataManager.ExtractInt();
            // The third and fourth ints of the list are the lower and upper bounds used below.
            int iZusVersIn = dataManager.ExtractInt();
            int iZusVersVon = dataManager.ExtractInt();
            int iZusVersBis = dataManager.ExtractInt();
            int iLastVers = dataManager.ExtractInt();

            dataManager.InitIterator();
            // Entry 1, the one after the version, receives the version read from entry 0
            // unchanged.
            dataManager.MoveIterator(1);   // Zahl auf String (.Value) umschalten
            dataManager.AddString(iVersGeld, 2, 0);

            // wenn der Wert nicht im gültigen Bereich ist, dann den Defaultwert setzen
            if (iVersGeld < iZusVersVon || iVersGeld > iZusVersBis)
            {
                // A version outside the inclusive bounds, for example 150 with bounds 200 to 229,
                // is replaced in entry 0 by the default of a_data[0]. A non-numeric default
                // becomes 0 through TryParse.
                int resultFwversion;
                Int32.TryParse(a_data[0].defaultValue, out resultFwversion);
                dataManager.InitIterator();
                dataManager.AddString(resultFwversion, 2, 0);
                return (CSimpleActionResult)true;
            }
            return (CSimpleActionResult)true;
        }       

        /// <summary>
        /// Unpacks the hex string of free function blocks, here only for CO9, and recomputes the CO
        /// data. It then writes each function entry of CO1, CO2, CO4 to CO7 and CO9 into the list
        /// and locks the unavailable ones. When online, the configuration block is rewritten too.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) 
        {
            int i;
            byte[][] ucFW = Utility.CreateJaggedArray<byte[][]>(new int[] { 5, 3 }); // 5 x 3

            char[] cDummy = new char[3];

            CDataManager dataManager = new CDataManager(a_data);
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            cObject_5579_210.ExtractCommonData(ref dataManager);

            dataManager.InitIterator();
            // Entry 334 holds the hex string and the entry after it an online flag. The flag is
            // replaced at once by the remote control's mode, so reading it only moves the cursor.
            dataManager.MoveIterator(334);
            String ss = dataManager.ExtractString(); // freie FB
            bool isOnline = dataManager.ExtractInt() == 0 ? false : true;

            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            isOnline = iApplicationRemoteControl.isOnlineMode;

            int iSize = ucFW.Length * ucFW[0].Length; // 5 x 3
            // All 15 bytes start at zero, so bytes the string does not reach stay 0.
            Utility.FillArray2<byte>(ucFW, 0, new int[] { 5, 3 }); // init mit 0
            // Each pair of hex digits becomes one byte, and the bytes fill rows of three: digits
            // 0-1 go to [0][0], 2-3 to [0][1], 6-7 to [1][0]. An odd trailing digit is ignored.
            // More than 30 digits overrun the 5 x 3 array.
            int iLang = ss.Length / 2;
            for (i = 0; i < iLang; i++)
            {
                String hex_String = ss.Substring(i * 2, 2); // Zweier String nehmen
                ucFW[i / 3][i % 3] = (System.Convert.ToByte(hex_String, 16)); // und berechnen
            }

            // Only row 0 is used, as CO9's three info bytes; the other rows are decoded but not
            // copied.
            Array.Copy(ucFW[0], cObject_5579_210.conf.info[CGlobals.CO9], 3);
            cObject_5579_210.setup_co_daten();

            // The fill restarts at entry 0 in the order CO1, CO2, CO4, CO5, CO6, CO7, CO9, one
            // entry per function index from F01 (F00 for CO5) to the last index of each loop. Each
            // entry is locked when GetState is false and receives GetInfoInt's value.
            dataManager.InitIterator();
            // checkboxen setzen und werte anpassen
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO1, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO2, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO4, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO5, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO6, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO7, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO9, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            
            // Aktualisierung von PA5 ausserhalb des Trovis Regler Fabrikanteneinstellung einstellen nicht möglich
            // als wer auf PA5 Daten kommen will muss den Fabrikanteneinstellungsfreigabecode eingeben
            // Nach Versionswechsel müssen diese Werte aber korrekt sein. PA5 ist aber gerade dann nicht aktuell (alt Trovis 4.85) 
            // und neu (Trovis 5.76). Also: Liste holen, PA5 Werte in die Liste schreiben. 
            // Versionstausch ausserhalb Fabrikanteneinstellung durch richtigen Freigabecode ist doch selten.  
            
            dataManager.MoveIterator(5); // Quelle auf PA5 
            // After the function entries, the cursor skips five entries to the PA5 source. The
            // sensor block is read from there, and the configuration is written only when online.
            cObject_5579_210.UpdateFuehlerData(ref dataManager);
            if( isOnline )
                cObject_5579_210.UpdateConfData( ref dataManager );

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Same as PostEditFBArrayEx_210, except that the hex string carries eight CO rows in the
        /// order CheckBeforeDownload_190 packs them. The online flag that decides the configuration
        /// write is taken from the list entry itself.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] ucFW = Utility.CreateJaggedArray<byte[][]>(new int[] { 8, 3 }); // 8 x 3

            char[] cDummy = new char[3];

            CDataManager dataManager = new CDataManager(a_data);
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            cObject_5579_210.ExtractCommonData(ref dataManager);

            dataManager.InitIterator();
            dataManager.MoveIterator(334);
            String ss = dataManager.ExtractString(); // freie FB
            bool isOnline = dataManager.ExtractInt() == 0 ? false : true;

            int iSize = ucFW.Length * ucFW[0].Length; // 8 x 3
            Utility.FillArray2<byte>(ucFW, 0, new int[] { 8, 3 }); // init mit 0
            // Up to 24 bytes (48 hex digits) fit, so a string as long as CheckBeforeDownload_190
            // produces fills every row.
            int iLang = ss.Length / 2;
            for (i = 0; i < iLang; i++)
            {
                String hex_String = ss.Substring(i * 2, 2); // Zweier String nehmen
                ucFW[i / 3][i % 3] = (System.Convert.ToByte(hex_String, 16)); // und berechnen
            }

            // Must match the order in CheckBeforeDownload_190, where row 7 is CO3.
            int[] indCO = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5,
                                      CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
             for (i = 0; i < 8; i++)  // 8 x 3 bytes
                 Array.Copy(ucFW[i], cObject_5579_210.conf.info[indCO[i]], 3); // CO 

            cObject_5579_210.setup_co_daten();

            dataManager.InitIterator();
            // checkboxen setzen und werte anpassen
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO1, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO2, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO4, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO5, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO6, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO7, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dataManager.EnableLock(!cObject_5579_210.GetState(CGlobals.CO9, i));
                dataManager.AddString(cObject_5579_210.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            // Aktualisierung von PA5 ausserhalb des Trovis Regler Fabrikanteneinstellung einstellen nicht möglich
            // als wer auf PA5 Daten kommen will muss den Fabrikanteneinstellungsfreigabecode eingeben
            // Nach Versionswechsel müssen diese Werte aber korrekt sein. PA5 ist aber gerade dann nicht aktuell (alt Trovis 4.85) 
            // und neu (Trovis 5.76). Also: Liste holen, PA5 Werte in die Liste schreiben. 
            // Versionstausch ausserhalb Fabrikanteneinstellung durch richtigen Freigabecode ist doch selten.  

            dataManager.MoveIterator(5); // Quelle auf PA5 
            cObject_5579_210.UpdateFuehlerData(ref dataManager);
            // Here the flag read from the list after the hex string decides whether the
            // configuration block is written.
            if (isOnline)
                cObject_5579_210.UpdateConfData(ref dataManager);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        

        /// <summary>
        /// Combines a selection with the special-flags word, writes the result over the word and
        /// mirrors it in CGlobals.g_intSonderFlags_200.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int iWahl = dataManager.ExtractInt();

            int iVerz = dataManager.ExtractInt();
            // Selection 0 clears bit 5 (value 32) when it is set and otherwise leaves the word as
            // is. Any other selection is ORed in. For example, word 0x21 with selection 0 gives
            // 0x01, and word 0x01 with selection 4 gives 0x05.
            if (iWahl == 0)
            {
                iVerz = (iVerz & 32) == 0 ? iVerz | iWahl : iVerz & ~32;
            }
            else
            {
                iVerz |= iWahl;
            }

            String temp = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", iWahl, iVerz);

            // Steps back over the word just read so that the result overwrites it.
            dataManager.MoveIterator(-1);
            dataManager.AddString(iVerz, 2, 0);
            CGlobals.g_intSonderFlags_200 = iVerz;

            return (IXRIRIO.CoreObjects.CSimpleActionResult )true;
        }

        /// <summary>
        /// Splits a selection bitmask into single 0/1 entries, using a table that maps logical
        /// positions to bit numbers.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The index is the logical position and the value the bit number; -1 marks a position
            // without a bit. Only indices 9, 16 and 10 are used below, which are bits 8, 14 and 9.
            int[] iNeuBA = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int iWahl = dataManager.ExtractInt();
            String temp = String.Empty;
            temp = String.Format("{0:X2}", iWahl);

            // The three entries after the mask get bits 8, 14 and 9. For example, mask 0x4100
            // gives 1, 1, 0.
            dataManager.AddString(((iWahl & (1 << iNeuBA[9])) == 0 ? 0 : 1), 2, 0);
            dataManager.AddString(((iWahl & (1 << iNeuBA[16])) == 0 ? 0 : 1), 2, 0);
            dataManager.AddString(((iWahl & (1 << iNeuBA[10])) == 0 ? 0 : 1), 2, 0);

            // After one skipped entry, bit 8 is written again, followed by bits 12 (4096) and 13
            // (8192).
            dataManager.MoveIterator(1);
            dataManager.AddString(((iWahl & (1 << iNeuBA[9])) == 0 ? 0 : 1), 2, 0);
            dataManager.AddString(((iWahl & 4096) == 0 ? 0 : 1), 2, 0);
            dataManager.AddString(((iWahl & 8192) == 0 ? 0 : 1), 2, 0);

            return ( IXRIRIO.CoreObjects.CSimpleActionResult )true;
        }

        /// <summary>
        /// Choice dialog whose options are code/text pairs read from the list. From database
        /// version 200 on, choosing 0 sets bit 0 of the special-flags-2 word and opens a second
        /// dialog that sets or clears one bit of a mask. A non-zero choice clears bit 0. The chosen
        /// value and the word are written back at the end.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            String str = String.Format("{0}", dataManager.GetCount());

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg ced = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
            String strOld = dataManager.ExtractString(); // Inhalt vom Dialog
            String strProcessed = dataManager.ExtractString(); // Processed
            // The version read from entry 1 is replaced by the database's current version number,
            // and that number selects the list layout below.
            strProcessed = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String strDialog = dataManager.ExtractString(); // Comment
            // Entries 3 to 6 hold the bit position iUserLevelTest, the mask iUserLevelExpert,
            // iUserLevelHVACSpecialist and the special-flags-2 word. The word goes straight into
            // the global.
            int iUserLevelTest = dataManager.ExtractInt();
            int iUserLevelExpert = dataManager.ExtractInt();
            int iUserLevelHVACSpecialist = dataManager.ExtractInt();

            String sHex = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            CGlobals.g_intSonderFlags2_200 = dataManager.ExtractInt();
            sHex = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);  // siehe FG#62357
            int iiDummy = 0;
            // Before version 200, four entries are skipped and two code/text pairs follow. No
            // flags change, and the value is taken from the dialog as it stands.
            if (Int32.Parse(strProcessed) < 200)
            {
                String strC, strV;
                bool bFound = false;
                dataManager.MoveIterator(4); // von strc und strv auswandern
                iiDummy = 4;
                // iiDummy counts entries, two per pass, so exactly two pairs are read. A repeated
                // code makes Add throw ArgumentException, which is ignored here.
                while (iiDummy != 0) // insgesamt 4
                {
                    strC = dataManager.ExtractString();
                    strV = dataManager.ExtractString();

                    try
                    {
                        ced.m_dataMap.Add(strC, strV);
                        if (String.Compare(strV, strOld) == 0)
                        {
                            bFound = true;
                            strC = strV;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    iiDummy -= 2;
                }

                if (bFound == false)
                {
                    // A value that matches no pair is parsed as a number, and non-numeric text
                    // throws FormatException out of the hook.
                    int iCheck = Int32.Parse(strOld);
                }

                ced.m_strChoice = String.Format("{0}", strOld);
                ced.m_strText = String.Format("{0}", strDialog);
                ced.ShowDialog();

                bool? mb = ced.DialogResult;
                // Write back
                if (mb == true)
                {
                    strOld = String.Format("{0}", ced.m_strChoice);
                }
            }
            else
            {
                String strC, strV;
                bool bFound = false;
                // erst gleich testen ob der eingestellte wert mit den 3 konformen Werten uebereinstimmt
                iiDummy = 4;
                // From version 200 the pairs follow directly after the flags word, and a repeated
                // code is reported in a message box.
                while (iiDummy != 0) // insgesamt 4
                {
                    strC = dataManager.ExtractString();
                    strV = dataManager.ExtractString();

                    try
                    {
                        ced.m_dataMap.Add(strC, strV);
                        if (String.Compare(strV, strOld) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException e)
                    {
                        System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                    }
                    iiDummy -= 2;
                }

                // Dialogparamter setzen
                ced.m_strChoice = String.Format("{0}", strOld);
                ced.m_strText = String.Format("{0}", strDialog);
                ced.ShowDialog();

                bool? mb = ced.DialogResult;
                // Write back
                if (mb == true)// check for nullable
                {
                    strOld = String.Format("{0}", ced.m_strChoice);

                    // A non-zero choice clears bit 0 of the flags2 word. Choice 0 sets it and then
                    // asks for the mask bit.
                    if (Int32.Parse(strOld) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;

                    }
                    else
                    { 
                        CGlobals.g_intSonderFlags2_200 |= 1;
                        // The initial choice is the current state of bit iUserLevelTest in
                        // iUserLevelExpert. For example, position 3 with mask 0x0008 gives '1'.
                        String str2 = String.Format("{0}", (iUserLevelExpert & (1 << iUserLevelTest)) == 0 ? 0 : 1);
                        String str3 = String.Format("{0}  {1:X4}", str2, iUserLevelExpert);
                        iiDummy = 4;
                        bFound = false;

                        ced = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
                        ced.m_dataMap.Clear();
                        // The next two pairs in the list, following the first two, supply the
                        // choices of the second dialog.
                        while (iiDummy != 0) // insgesamt 4
                        {
                            strC = dataManager.ExtractString();
                            strV = dataManager.ExtractString();

                            try
                            {
                                ced.m_dataMap.Add(strC, strV);
                                if (String.Compare(strV, str2) == 0)
                                {
                                    bFound = true;
                                }
                            }
                            catch (ArgumentException e)
                            {
                                System.Windows.MessageBox.Show(e.Message + ": " + e.StackTrace);
                            }
                            iiDummy -= 2;
                        }

                        // Dialogparamter setzen
                        ced.m_strChoice = String.Format("{0}", str2);
                        ced.m_strText = String.Format("{0}", strDialog);
                        ced.ShowDialog();

                        // Sonderflags2 anpassen 
                        mb = ced.DialogResult;
                        // Write back
                        if (mb == true)// check for nullable
                        {
                            str2 = String.Format("{0}", ced.m_strChoice);
                            str3 = String.Format("user choice={0}", str2);
                            // Choice 0 clears the bit and any other choice sets it. The mask is
                            // then written back to entry 4, where it was read.
                            if (Int32.Parse(str2) == 0)
                            {
                                iUserLevelExpert &= ~(1 << iUserLevelTest);
                            }
                            else
                            {
                                iUserLevelExpert |= (1 << iUserLevelTest);
                            }
                            dataManager.InitIterator();
                            dataManager.MoveIterator(4);
                            dataManager.AddString(iUserLevelExpert, 2, 0);
                            
                        }
                    }
                }
            }
            // Final write-back: the chosen value goes into entry 0. After the move of 5 (cursor 1
            // to 6), the flags2 word goes into entry 6, its source entry.
            dataManager.InitIterator();
            dataManager.AddString(strOld, 2, 0);

            dataManager.MoveIterator(5);
            dataManager.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            sHex = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Maps a raw value to its display code: the first pair whose second string equals the
        /// value supplies its first string. A value without a match passes through unchanged.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            string strOld = dataManager.ExtractString();
            string strProcessed = dataManager.ExtractString();
            strProcessed = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String tempStr = String.Format("Value To Convert({0}", strOld);
            int iCount = dataManager.GetCount();
            // Skipping one entry passes the comment, so the pairs start at entry 3, or at entry 7
            // before version 200. Two pairs are read in either case.
            dataManager.MoveIterator(1);        // skip comment
            if (Int32.Parse(strProcessed) < 200)
            {
                dataManager.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }

            String strK = "";
            String strV = "";
            bool bFound = false;
            // Reads at most two pairs and stops at the first match. For example, pairs ('x', '1')
            // and ('y', '0') with value '0' give 'y'.
            while (iCount != 0)
            {
                strK = dataManager.ExtractString();
                strV = dataManager.ExtractString();

                if (strV.CompareTo(strOld) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount -= 2;
            }

            if (bFound)
            {
                tempStr = String.Format("Value({0})   {1} --> {2}", strOld, strK, strV);
                strOld = strK;
            }

            IXRIRIO.CoreObjects.TConvertInResult cinres = new IXRIRIO.CoreObjects.TConvertInResult();
            cinres.iconIndex = -1;
            cinres.Value = strOld;
            return cinres;
        }

        /// <summary>
        /// Reverse lookup with the same layout: the pair whose first string equals the value
        /// supplies its second string. Otherwise the value is returned unchanged.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            string strOld = dataManager.ExtractString();
            string strProcessed = dataManager.ExtractString();
            strProcessed = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String tempStr = String.Format("Value To Convert({0}", strOld);
            int iCount = dataManager.GetCount();
            dataManager.MoveIterator(1);        // skip comment
            if (Int32.Parse(strProcessed) < 200)
            {
                dataManager.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }

            String strK = "";
            String strV = "";
            bool bFound = false;
            while (iCount != 0)
            {
                strK = dataManager.ExtractString();
                strV = dataManager.ExtractString();

                if (strK.CompareTo(strOld) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount -= 2;
            }


            tempStr = String.Format(" Reverse Value({0})  {1} --> {2}", strOld, strK, strV);
            if (bFound)
            {
                strOld = strV;
            }
            return strOld;
        }

        /// <summary>
        /// Updates bit 1 of the special-flags word from a release selection, stores the word
        /// globally, rewrites the common block and writes the word back after it.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject_5579_210.ExtractCommonData(ref dataManager);

            int value = dataManager.ExtractInt();       // freig.
            int iFlags = dataManager.ExtractInt();      // orig.wert

            // A non-zero selection clears bit 1 (value 2) when it is set. An empty combo (0) sets
            // it. For example, flags 0x06 become 0x04 with a selection, or stay 0x06 without one.
            if (value != 0)
            {
                iFlags = (iFlags & 2) == 0 ? iFlags | 0 : iFlags & ~2;
            }
            else		// combo war leer
            {
                iFlags |= 2;
            }

            CGlobals.g_intSonderFlags_200 = iFlags;

            cObject_5579_210.setup_co_daten();

            // Überschreiben
            cObject_5579_210.UpdateCommonData(ref dataManager);
            // After the common block is rewritten, one entry is skipped and the new flags are
            // written to the next one.
            dataManager.MoveIterator(1);
            dataManager.AddString(iFlags, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Copies an open value into a given number of following entries and mirrors it as a bit in
        /// a flags word. From version 200 on, the value is taken from that bit instead.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;

            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            float fProcessed = (float)dataManager.ExtractFloat();      // prozessed
            // The version comes from the database, not from the list entry read just above.
            float fProcessed2 = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int fWert = dataManager.ExtractInt();      // offen
            if (fWert == 0 && fProcessed2 >= 200) // Setzen: weg mit dem Schleichmengenbeg oder MindestDurchflussMin neu kommt eh alles auf 0 bzw Durchfluss Min
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

            // The layout after the skip is: bit position (entry 3), flags word (4), special flag
            // (5) and the count of entries to overwrite (6).
            dataManager.MoveIterator(1); // freigabe
            int siBitPos_BA = dataManager.ExtractInt();      // bitarraypos
            int siFlagsBA = dataManager.ExtractInt();        // data Wort
            int siSonderFlagsBa = dataManager.ExtractInt();  // Sonderflag im Ba
            int siWertAnzahl = dataManager.ExtractInt();     // Anzahl auszutauschender Werte
            // From version 200, the value is replaced by the current state of the bit. For
            // example, position 3 with word 0x0008 gives 1.
            if (fProcessed2 >= 200)
            {
                //ab 200 immer auch den freig abrfragen
                int siTemp = siFlagsBA & (1 << siBitPos_BA);
                fWert = siTemp == 0 ? 0 : 1;
            }
            if (siWertAnzahl != 0)
            {
                string tempStr = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, fWert);
            }

            // Writes the value into the next siWertAnzahl entries after the count; a count of 0
            // writes none.
            for (i = 0; i < siWertAnzahl; i++)
            {
                dataManager.AddString(fWert, 2, 0);
            }

            // The bit is then set or cleared to match the value. For example, value 0 with
            // position 3 turns 0x000F into 0x0007.
            if (fWert == 0)
            {
                siFlagsBA &= ~(1 << siBitPos_BA);
            }
            else
            {
                siFlagsBA |= (1 << siBitPos_BA);
            }
            // From entry 0 the cursor moves to entry 2, which receives the bit state. One entry is
            // skipped, and entry 4, the source of the word, receives the whole word.
            dataManager.InitIterator();// Zeiger auf offen
            dataManager.MoveIterator(2);        // jetzt auf fertige parameter flags Keine activ Param  Keine editieren Displayparameter.
            dataManager.AddString((siFlagsBA & (1 << siBitPos_BA)) == 0 ? 0 : 1, 2, 0);

            dataManager.MoveIterator(1);                // jetzt auf den Parameterflagindex
            dataManager.AddString(siFlagsBA, 2, 0);     // Das Wort wird reingeschrieben

            dataManager.MoveIterator(2);

            string sHex = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", siFlagsBA, fWert);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Adds bit 0 to the selection for user levels 1 and 3 and writes the selection back to
        /// entry 0. The entry after the two values read receives the earlier state of bit 5.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int iWahl = dataManager.ExtractInt();     // aktuelle auswahl
            int iMaxBit = dataManager.ExtractInt();     // maximal gueltige bit pos

            int iUsrLvl =  a_applicationInfo.getDatabase().userLevel;
            // Keeps bit 5 of the selection, as 32 or 0, before the selection changes.
            int iFlags1 = (iWahl & 32) == 0 ? 0 : 32;   // aktuelle flagwerte sichern um Auswertung danach zu veraendern
            // The global is 1 for user levels 1 and 3 and 0 otherwise, so only those levels OR in
            // bit 0. For example, selection 0x20 becomes 0x21.
            switch (iUsrLvl)
            {
                case 1:
                case 3:
                    CGlobals.g_intExtKurzAdap_200 = 1;
                    break;
                default:
                    CGlobals.g_intExtKurzAdap_200 = 0;
                    break;
            }

            if (CGlobals.g_intExtKurzAdap_200 != 0) // aktuelle settings aus version 2 holen
            {
                iWahl |= CGlobals.g_intExtKurzAdap_200;
            }

            // This goes into entry 2, the one after the two reads. Entry 0 is then overwritten
            // with the selection.
            dataManager.AddString(iFlags1, 2, 0); // obsolete
            dataManager.InitIterator();
            dataManager.AddString(iWahl, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Normalises the tariff-switch word: 129 and 130 become 128, and 1 and 2 become 0. A
        /// cleaned value is written back over entry 0 and kept in the global; any other value stays
        /// as read.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int iWert = dataManager.ExtractInt();     // aktuelle auswahl
            CGlobals.g_intTarifUmSchaltung_200 = iWert;

            if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)//F_LINIAR_TEXT_MENGENZEICHEN_STAT
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128; // das wort bereinigen
                dataManager.MoveIterator(-1); // zurück auf vorher holen
                dataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0; // das wort bereinigen
                dataManager.MoveIterator(-1); // zurück auf vorher holen
                dataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }
      
        /// <summary>
        /// Reads the first entry and returns true without changing anything.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            String strProcessed = dataManager.ExtractString();

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Stores the whole word in the global and writes only bit 0 into the next entry, so 0x05
        /// gives 1 and 0x04 gives 0.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            CGlobals.g_intSonderFlags2_200 = dataManager.ExtractInt();     // aktuelle auswahl
            dataManager.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

        }

        /// <summary>
        /// Stores the start and stop times in globals. EnableLock receives true when the two differ
        /// and false when they are equal.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            CGlobals.g_intStartZeit_200 = dataManager.ExtractInt();
            CGlobals.g_intStopZeit_200 = dataManager.ExtractInt();
            //Sperrprozedur aktivieren
            dataManager.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200); //< NB 97606: PA3 3.10: 0 von 32K bekommen "legiostop vor Startzeit"

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Stores a limit value, truncated to int so that 12.9 becomes 12. It goes into
        /// g_intDurchflussGrenzWertHk_200 when the first entry is non-zero, and into
        /// g_intLeistungGrenzWertHk_200 when it is zero.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int iUntenOben = dataManager.ExtractInt();

            double fWert = dataManager.ExtractFloat();
            if (iUntenOben != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fWert;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fWert;

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr. The version comes from the list
        /// entry, and a non-zero value from version 200 on ends the hook. The layout has an extra
        /// address entry, which is written back in place after the flags word.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;

            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            float fProcessed = (float)dataManager.ExtractFloat();      // prozessed
            int fWert = dataManager.ExtractInt();     // offen
            if (fWert != 0 && fProcessed >= 200) // Setzen: weg mit dem Schleichmengenbeg oder MindestDurchflussMin neu kommt eh alles auf 0 bzw Durchfluss Min
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
                
            dataManager.MoveIterator(1); // freigabe
            int siBitPos_BA = dataManager.ExtractInt();      // bitarraypos    
            int siFlags = dataManager.ExtractInt(); // data Wort

            int siCO_Adresse_0 = dataManager.ExtractInt();      // flowmonmax ;

            int siWertAnzahl = dataManager.ExtractInt();     // Anzahl auszutauschender Werte
            // From version 200 the value, which is 0 at this point, is replaced by the state of
            // the bit.
            if (fProcessed >= 200)
            {
                //ab 200 immer auch den freig abrfragen
                int siTemp = siFlags & (1 << siBitPos_BA);
                fWert = siTemp == 0 ? 0 : 1;
            }
            if (siWertAnzahl != 0)
            {
                string tempStr = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), fWert);
            }

            for (i = 0; i < siWertAnzahl; i++)
            {
                dataManager.AddString(fWert, 2, 0);
            }

            if (fWert == 0)
            {
                siFlags &= ~(1 << siBitPos_BA);
            }
            else
            {
                siFlags |= (1 << siBitPos_BA);
            }
            dataManager.InitIterator();
            dataManager.MoveIterator(2);        // jetzt auf fertige parameter flags Keine activ Param  Keine editieren Displayparameter.
            dataManager.AddString((siFlags & (1 << siBitPos_BA)) == 0 ? 0 : 1, 2, 0);

            dataManager.MoveIterator(1);                // jetzt auf den Parameterflagindex
            dataManager.AddString(siFlags, 2, 0);     // Das Wort wird reingeschrieben

             // The address goes back into entry 5, its own entry, right after the flags word in
             // entry 4.
             dataManager.AddString(siCO_Adresse_0, 2, 0); 

            string sHex = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", siFlags, fWert);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Keeps only the low four bits of the reading mode and writes it back with both limit
        /// flags. The entry is locked unless the model code is 2, the mode is 1 and CO6 function
        /// F10 is set.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataManager = new CDataManager(a_data);
                CObject5579_210 cObject_5579_210 = new CObject5579_210();
                cObject_5579_210.ExtractCommonData(ref dataManager);
                cObject_5579_210.setup_co_daten();
                cObject_5579_210.UpdateCommonData(ref dataManager);

                // After the common block, the model-code entry comes first, followed by the mode
                // entry.
                int fptCO = dataManager.ExtractInt();

                int iMode = dataManager.ExtractInt();
                // For example, mode 0x13 becomes 3.
                iMode &= 0x0F; // 15
                dataManager.MoveIterator(-1);
                // EnableLock then gets false only when fptCO is 2, the masked mode is 1 and
                // GetInfo(CO6, F10) is true; in every other case it gets true.
                dataManager.AddString(iMode, 0, (int)(TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit));

                // if Modelcode=2 und Impuls frei ... dann wird die Pumpe erst nach 3 min eingeschaltet
                dataManager.EnableLock(
                    !(fptCO == 2 && iMode == 1) ||
                    !(cObject_5579_210.GetInfo(CGlobals.CO6, CGlobals.F10))
                );
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                // Errors are shown with this prefix and reported to the host as false.
                String strMain = "PostEditWMZ1ReadingMode_190: ";
                strMain += e.Message;
                MessageBox.Show(strMain);                
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// With the first flag set, ORs the low bytes of a bit value and the tariff word and writes
        /// the result. Otherwise it normalises the word the same way as
        /// PostWriteWMZ1TarUmSchaltung_200.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataManager = new CDataManager(a_data);
                dataManager.InitIterator();
                // Entry 0 is the flag and entry 1 the bit value. Resetting the cursor makes entry
                // 0 serve as the tariff word too, so flag and word are the same entry read twice.
                bool bUseTar3WithoutCal = dataManager.ExtractInt() != 0 ? true : false;
                int iBitVal = dataManager.ExtractInt();
                dataManager.InitIterator();
                int iWert = dataManager.ExtractInt();

                CGlobals.g_intTarifUmSchaltung_200 = iWert;

                if (bUseTar3WithoutCal)
                {

                    // Both operands are cut to a byte before the OR. For example, bit value 0x104
                    // and word 0x81 give 0x85, which replaces entry 0.
                    iWert = (byte)iBitVal | (byte)CGlobals.g_intTarifUmSchaltung_200;

                    dataManager.MoveIterator(-1);
                    dataManager.AddString(iWert, 2, 0);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)//F_LINIAR_TEXT_MENGENZEICHEN_STAT
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128; // das wort bereinigen
                        dataManager.MoveIterator(-1); // zurück auf vorher holen
                        dataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0; // das wort bereinigen
                        dataManager.MoveIterator(-1); // zurück auf vorher holen
                        dataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return (CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                String strMain = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show(strMain);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// Copies the limit values stored at the two target blocks back into the source blocks
        /// selected by the CO5 and CO6 function bits, and stores two of the values in the limit
        /// globals. This happens online, or offline when the old-value entry is 0.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool ueberExHk, ueberTyp, ueberExTheor, ueberTheor, ueberSoll;
            bool isOnline, oldExist;
            ueberExHk = ueberExTheor = ueberSoll = ueberTyp = ueberTheor = false;
            int i;
            double[] feWert = new double[8];

            CDataManager dataManager = new CDataManager(a_data);
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            cObject_5579_210.m_iUserLevel = cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject_5579_210.ExtractCommonData(ref dataManager);

            // anschluss CO1 - CO9 holen
            cObject_5579_210.setup_co_daten();

            ueberExHk = cObject_5579_210.GetInfo(CGlobals.CO5, 10);
            ueberExTheor = cObject_5579_210.GetInfo(CGlobals.CO5, 11);
            ueberSoll = cObject_5579_210.GetInfo(CGlobals.CO5, 13);
            ueberTyp = cObject_5579_210.GetInfo(CGlobals.CO6, 11);
            ueberTheor = cObject_5579_210.GetInfo(CGlobals.CO6, 12);

            // The first entry is only stepped over, because the online state comes from the remote
            // control.
            isOnline = dataManager.ExtractInt() == 0 ? false : true; // liegt unbenutzt in der Liste PA4Stellglied

            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            isOnline = iApplicationRemoteControl.isOnlineMode;

            oldExist = dataManager.ExtractInt() == 0 ? false : true; // liegt unbenutzt in der Liste PA4Stellglied
            // An old-value entry of 0 forces the copy even offline.
            isOnline = isOnline || (oldExist == false);
            if (isOnline == true)
            {

                // From base b, after the two flag entries, floats b+20 to b+27 are read: the first
                // target into feWert[0..3] and the second into feWert[4..7].
                dataManager.MoveIterator(20); // auf QW.wert qexhkhagren qexholymax
                for (i = 0; i < 8; i++)
                {
                    feWert[i] = (float)dataManager.ExtractFloat();
                }

                // feWert[1] and feWert[5], the second value of each target, go into
                // g_intLeistungGrenzWertHk_200 and g_intDurchflussGrenzWertHk_200, truncated to
                // int.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)feWert[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)feWert[5];

                // Reading eight floats from b+20 left the cursor at b+28, so -28 returns to b.
                dataManager.MoveIterator(-28); // und zurück
                                               // Ex.HK
                if (ueberExHk)
                {
                    // Ex.HK receives the first target at b, and the cursor returns to b.
                    for (i = 0; i < 4; i++)
                        dataManager.AddString(feWert[i], 2, 0);
                    dataManager.MoveIterator(-4); // und zurück
                }

                // Ex.theor.
                if (ueberExTheor)
                {
                    // Ex.theor. receives the second target at b+4. With Soll also set, the first
                    // target goes to b+8 as well.
                    dataManager.MoveIterator(4);
                    for (i = 0; i < 4; i++)
                        dataManager.AddString(feWert[i + 4], 2, 0);
                    dataManager.MoveIterator(-8);

                    // theoretisch
                    if (ueberSoll)
                    {
                        dataManager.MoveIterator(8);
                        for (i = 0; i < 4; i++)
                            dataManager.AddString(feWert[i], 2, 0);
                        dataManager.MoveIterator(-12);
                    }
                }
                // typisch
                else if (ueberTyp)
                {
                    // Otherwise, with the typical flag set, the second target goes to b+12.
                    dataManager.MoveIterator(12);
                    for (i = 0; i < 4; i++)
                        dataManager.AddString(feWert[i + 4], 2, 0);
                    dataManager.MoveIterator(-16);
                }
            } // isonline

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Normalises the model code, overwriting it with the next entry when it lies outside 2 to
        /// 5. The entry is then locked unless the code is 2, the buffer value is 1 and CO6 F10 is
        /// set.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dataManager = new CDataManager(a_data);
                CObject5579_210 cObject_5579_210 = new CObject5579_210();
                cObject_5579_210.ExtractCommonData(ref dataManager);
                cObject_5579_210.setup_co_daten();
                cObject_5579_210.UpdateCommonData(ref dataManager);

                // 142 ist der Quellabschnitt von 142 auf 143 kopieren
                // warum: weil diese Ausdrücke hintereinander stehen
                int fptCO = dataManager.ExtractInt();
                int iMode = dataManager.ExtractInt(); //Ziel freig bzw eine Stelle weiter
                // A code outside 2..5, for example 7, is replaced in entry 142 by the value read
                // after it, and that value is used in the lock test. Entry 142 is addressed from
                // the start of the list, so the code must sit there.
                if (fptCO < 2 || fptCO > 5)
                {
                    dataManager.InitIterator();//Aktuelle Zeigerposition wird nicht berücksichtigt. Der Pointer muss danach wiedere auf >142< gestellt werden
                    dataManager.MoveIterator(142);// Auf 142 stellen//breche auf die problematische Freigabestelle
                    dataManager.AddString(iMode, 2, 1); //Freigabestelle füllen
                    fptCO = iMode;
                }
                dataManager.InitIterator();
                dataManager.MoveIterator(143);//Auf 143 stellen//breche auf die problematische Quellstelle
                dataManager.MoveIterator(2);//zeiger steht auf 145 und nicht wie man erwarten muss auf 144
                int iPufferWwFpt = dataManager.ExtractInt();
                
                // The lock is lifted only when the code is 2, the buffer value is 1 and
                // GetInfo(CO6, F10) is true.
                dataManager.EnableLock(!(fptCO == 2 && iPufferWwFpt == 1) ||
                    !(cObject_5579_210.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            }

            catch (Exception e)
            {
                String strMain = "PostEditWMZ1ModelCode_190: ";
                strMain += e.Message;
                MessageBox.Show(strMain);                
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// Moves nine PA2 floats between the active entries and one of two stored sets, chosen by
        /// whether hot water with a mixer is present. The old-value flag decides the direction of
        /// the copy.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bWW_vorhanden = true;
            bool isOnline, oldExist;

            int i;
            float[] fWert = new float[9];

            CDataManager dataManager = new CDataManager(a_data);
            CObject5579_210 cObject_5579_210 = new CObject5579_210();
            cObject_5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            cObject_5579_210.ExtractCommonData(ref dataManager);
            // anschluss CO1 - CO9 holen
            cObject_5579_210.setup_co_daten();

            bool bWW_F08 = cObject_5579_210.GetInfo(CGlobals.CO9, CGlobals.F08);
            bWW_vorhanden = cObject_5579_210.WWmitMischer();

            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            isOnline = iApplicationRemoteControl.isOnlineMode;

            oldExist = dataManager.ExtractInt() == 0 ? false : true; // liegt unbenutzt in der Liste PA4Stellglied

            int temp = 0;
            // With the old entry set, the stored set (18 ahead with a mixer, 9 ahead without) is
            // copied back onto the nine active entries, as in CheckBeforeDownload_190.
            if (oldExist == true)
            {
                // Werte holen
                if (bWW_vorhanden) // 20-22
                {
                    dataManager.MoveIterator(18);
                    temp = 18;
                }
                else // 28-29
                {
                    dataManager.MoveIterator(9);
                    temp = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    fWert[i] = (float)dataManager.ExtractFloat();
                }

                // vorrücken auf Quellposition
                dataManager.MoveIterator(-temp - 9);

                for (i = 0; i < 9; i++)
                {
                    dataManager.AddString(fWert[i], 2, 0);
                }
            }
            else
            {
                // Werte holen
                for (i = 0; i < 9; i++)
                {
                    // Without it, the active nine are read first, which leaves the cursor at a+9.
                    // Moving 9 then writes them to a+18 (mixer), and moving 0 writes them to a+9
                    // (no mixer), the same sets as above.
                    fWert[i] = (float)dataManager.ExtractFloat();
                }

                if (bWW_vorhanden) // 20-22
                {
                    dataManager.MoveIterator(9); 
                }
                else // 28-29
                {
                    dataManager.MoveIterator(0); 
                }

                for (i = 0; i < 9; i++)
                {
                    dataManager.AddString(fWert[i], 2, 0);
                }
            }
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Does nothing and returns true.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Priority dialog whose choices are the combinations of control loops that the controller
        /// allows. RENVOTIXRangeVorrangRegelkreisBestimmen computes these from an image built from
        /// the current tree.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The key is a 4-bit mask and the value its text: bit 0 RK1, bit 1 RK2, bit 2 RK3, bit
            // 3 TWW. For example, 5 is RK1 + RK3.
            Dictionary<string, string> dict = new Dictionary<string, string>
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
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            String sVal = dataManager.ExtractString(); // Parameterwert in Schritten
            int iMaxBits = 0;
            
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
            // iMaxBits receives the mask of allowed bits.
            RENVOTIX_220.RENVOTIXRangeVorrangRegelkreisBestimmen(ref stReglerAbbildTemp, ref iMaxBits);
            IXRIRIO.Trovis55xxGUIs.CComboEditDlg ced = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();

            // Offers every non-zero i that uses only allowed bits. For example, iMaxBits 11 gives
            // 1, 2, 3, 8, 9, 10 and 11. A mask above 15 would look up text that does not exist and
            // throw KeyNotFoundException.
            for (int i = 0; i <= iMaxBits; i++)
            {
                if ((i & iMaxBits) > 0 && (i & ~(iMaxBits)) == 0)
                {
                    ced.m_dataMap.Add(dict[i.ToString()], i.ToString());
                }
            }

            ced.m_strChoice = String.Format("{0}", sVal);
            ced.m_strText = String.Format("{0}", a_data[0].name);

            ced.ShowDialog();
            bool? b = ced.DialogResult;

            // Write back
            if (b == true)
            {
                sVal = String.Format("{0}", ced.m_strChoice);
            }

            // Steps back to the entry that was read and writes the chosen or unchanged value
            // there.
            dataManager.MoveIterator(-1);
            dataManager.AddString(sVal, 2, 0);

            return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Finds the display text for the stored value among the pairs after the first two entries:
        /// a pair whose second string matches supplies its first string. An unmatched value is
        /// shown as 'Rk1'.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataManager = new CDataManager(a_data);
            IXRIRIO.CoreObjects.TConvertInResult cinres = new IXRIRIO.CoreObjects.TConvertInResult();
            cinres.iconIndex = a_data[1].iconIndex;
            try
            {
                dataManager.InitIterator();
                String strValue = dataManager.ExtractString();
                String strAdd = dataManager.ExtractString();
                String strDebug = strValue + ", " + strAdd;
                int iCount = dataManager.GetCount();
                strDebug+= iCount + ", ";
                // Two entries are already consumed. Each pass reads a pair, and the loop stops
                // when fewer than two entries remain, so an odd trailing entry is ignored.
                iCount -= 2;
                
                String strK = string.Empty;
                String strV = strK;
                String strStart = strK;
                bool bFound = false;
                while (iCount >=2)
                {
                    strK = dataManager.ExtractString();
                    strV = dataManager.ExtractString();

                    strDebug +="("+ strK + ", " + strV + "), ";

                    strStart = strV;
                    if (String.Compare(strStart, strValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    iCount -= 2;
                }

                if (bFound)
                {
                    cinres.Value = strK;
                }
                else
                {
                    cinres.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message+" "+e.StackTrace);
            }
            
            return cinres;
	    }

        /// <summary>
        /// Reverse lookup: the pair whose first string equals the value supplies its second string.
        /// Otherwise the value is returned unchanged.
        /// </summary>
        public static String ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            String strValue = dataManager.ExtractString();
            int iCount = dataManager.GetCount();
            iCount--;
            
            String strK = string.Empty;
            String strV = strK;
            String strStart = strK;
            bool bFound = false;
            while (iCount != 0)
            {
                strK = dataManager.ExtractString();
                strV = dataManager.ExtractString();
                strStart = strK;
                if (String.Compare(strStart, strValue) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount -= 2;
            }

            if (bFound)
            {
                strValue = strV;
            }


            return strValue;
        }

        /// <summary>
        /// Reads the priority as an int and writes it into the next entry.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult  PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int sVal = dataManager.ExtractInt(); // Parameterwert wird auf RAW zurückgeschrieben
            dataManager.AddString(sVal, 2, 0);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Handles a change of a function block. It finds the edited parameter after the
        /// STARTREGLERABBILD marker and works out its CO number and block index. QCAFBAendern
        /// applies the change to an image generated from the tree, and the result is imported.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iCO = 0;
            int i = 0;
            int j = 0;
            int index = 0;
            int siDummy = 0;

            ITreeItem pParameterZumSetzen = a_data[0];
            // The edited parameter is removed from the caller's list, so a_data is one entry
            // shorter afterwards.
            a_data.RemoveAt(0);
            IBaseParameter pDummyBaseParameter = (IBaseParameter)pParameterZumSetzen;

            // Scans to the marker, with i ending one past it. A list without the marker runs past
            // the end and throws.
            while (true)
            {
                if (a_data[i++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            //suche erst bis Ende der Datenliste nach dem Parameter, wenn nicht gefunden dann weiter danach im Directory
            j = i;

            // Searches from the entry after the marker for the same id. DirectoryTable entries are
            // recognised by their type name and skipped, and entries that fail the IBaseParameter
            // cast are passed over.
            for (; j < a_data.Count; j++)
            {
                if (a_data[j].GetType().ToString().ToUpper().Contains(("DirectoryTable").ToUpper()))
                    continue;
                try
                { 
                if (pDummyBaseParameter.id == ((IBaseParameter)a_data[j]).id)
                    break;
                }
                catch (Exception)
                {
                    // den letzten schritt im Direktory Will er als Iparameter casten und schei.t dann
                }
            }
            // Parameter nicht gefunden
            if(j == a_data.Count )
                   return (CSimpleActionResult)true;
            // Walks back to the nearest DirectoryTable entry and counts FBPARAMETERANFANG markers
            // on the way, including the parameter's own block, so three markers give index 3. The
            // entry after that directory entry has the CO number as its name, for example '5'.
            siDummy = j;
            while (true)
            {
                j--;
                // ENDE der Zeile
                if (a_data[j].GetType().ToString().ToUpper().Contains(("DirectoryTable").ToUpper()))
                    break;
                // hiermit wird der laufende FB gezählt     
                if (a_data[j].name == "FBPARAMETERANFANG")
                    index++;
            }

            // CoNummer
            iCO = System.Convert.ToInt32(a_data[j + 1].name);

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            // The image is generated from the tree without a cold start, so it holds the current
            // values.
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_220.QCAFBAendern(ref stReglerAbbild, iCO, index);

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            // Clearing the flag makes the next generic lock pass skip once and then re-enable
            // itself.
            m_bVerriegelungenBerechnen = false;

            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Applies a plant change. It starts from a cold-start image and overlays the tree values,
        /// so bytes the tree does not cover keep their factory values. RENVOTIXAnlageAendern then
        /// adjusts the image before it is imported.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reglerabbild hohln
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_220.RENVOTIXReglerKaltstart(ref stReglerAbbild);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_220.RENVOTIXAnlageAendern(ref stReglerAbbild);

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Handles a change of one parameter inside a function block. It works out the parameter's
        /// offset in its block, the block index and the CO number, copies the edited value into a
        /// generated image and lets QCAFBParameterAendern act on it.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iCO = 0;
            int i = 0;
            int j = 0;
            int index = 0;
            int indexOnFB = 0;
            int siDummy = 0;

            ITreeItem pAktuellBearbeitet = a_data[0];
            // The edited parameter moves from the front of the list to the end. The id search
            // below stops at the first entry after the marker that has the same id.
            a_data.RemoveAt(0);
            a_data.Add(pAktuellBearbeitet);

            IBaseParameter pDummyBaseParameter = (IBaseParameter)pAktuellBearbeitet;
            // A parameter whose only tree node lies in the hidden version-issue directory is left
            // untouched.
            IList<IBaseTreeNode> treeNodesOfParameter = a_data[0].database.currentTreeTable.getParameterTreeNodes(pDummyBaseParameter);
            if (treeNodesOfParameter.Count == 1 && treeNodesOfParameter[0] is CTV4ParameterTreeNode && ((CTV4ParameterTreeNode)treeNodesOfParameter[0]).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
                return (CSimpleActionResult)true;

            while (true)
            {
                if (a_data[i++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            //suche erst bis Ende der Datenliste nach dem Parameter, wenn nicht gefunden dann weiter danach im Directory
            j = i;
            for (; j < a_data.Count; j++)
            {
                if (a_data[j].GetType().ToString().ToUpper().Contains(("DirectoryTable").ToUpper()))
                    continue;
                try
                {
                    if (pDummyBaseParameter.id == ((IBaseParameter)a_data[j]).id)
                        break;
                }
                catch (Exception)
                {
                    // den letzten schritt im Direktory Will er als Iparameter casten und schei.t dann
                }
            }
            // indexOnFB counts the entries back to the nearest FBPARAMETERANFANG marker, which
            // gives the parameter's offset in its block. A parameter directly after the marker
            // gets 0, the next one 1.
            siDummy = j;
            // den index im FB errechnen
            while (a_data[j - indexOnFB - 1].name != "FBPARAMETERANFANG")
            {
                indexOnFB++;
            }
            // j lands one before that marker, so the backward walk does not count the current
            // block. Unlike in FB_Aendern, index here counts only the blocks before it.
            j = j - indexOnFB - 2;

            while (true)
            {
                j--;
                // ENDE der Zeile
                if (a_data[j].GetType().ToString().ToUpper().Contains(("DirectoryTable").ToUpper()))
                    break;
                // hiermit wird der laufende FB gezählt     
                if (a_data[j].name == "FBPARAMETERANFANG")
                    index++;
            }


            // CoNummer
            iCO = System.Convert.ToInt32(a_data[j + 1].name);
            

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            // After generation, the edited parameter's value is written into the image on its own.
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(pAktuellBearbeitet, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_220.QCAFBParameterAendern(ref stReglerAbbild, iCO, index, indexOnFB);

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            return (CSimpleActionResult)true;
        }
        /// <summary>
        /// Applies one PA parameter change. The parameter is taken off the list and the image is
        /// built from the rest. The parameter's value is reapplied and copied in, locks are
        /// computed and imported, and every enabled parameter with a limit flag is clamped into its
        /// range.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            ITreeItem iDummy = a_data[0];
            // The value is saved before removal and set on the item again after the image has been
            // generated.
            String strWert = a_data[0].Value;
            a_data.RemoveAt(0);

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            iDummy.Value = strWert;
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(iDummy, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbild);

            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // Selects IBaseParameter items with a lower or upper limit flag that are not disabled.
            // Clamping then forces doubleValue into [minValue, maxValue], so 120 with a maximum of
            // 100 becomes 100.
            IEnumerable<ITreeItem> pParametersToLimit = from c in a_data
                                                        where (c is IBaseParameter) && ((TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit) & c.parameterFlags) != 0
                                                        where (TParameterFlags.FlagDisabled & c.parameterFlags) == 0
                                                        select c;


            foreach (ITreeItem i in pParametersToLimit)
            {
                if (i.doubleValue > i.maxValue)
                {
                    i.doubleValue = i.maxValue;
                }
                else if (i.doubleValue < i.minValue)
                {
                    i.doubleValue = i.minValue;
                }
            }



            // The bool true is converted to the result type on return.
            return true;
        }

        /// <summary>
        /// Returns a parameter's default as text from a cache built on first use from a cold-start
        /// image. m_dFixDefaults overrides the image value for its ids, and an unknown id or an
        /// empty value gives '0'.
        /// </summary>
        public static String GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int iPNr = ((IBaseParameter)a_data[0]).id;
            // The cache is built once per process from whichever list the first call receives.
            // Later calls with other lists reuse it.
            if (m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int, string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                // tabelle bauen
                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_220.RENVOTIXReglerKaltstart(ref stReglerAbbildTemp);
                // Fills the Value of the items in a_data from the cold-start image, and those
                // values are then read back as defaults.
                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                // Starts at index 1. Only the first value per id is kept, and null values are
                // skipped.
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int iID = ((IBaseParameter)a_data[i]).id;
                        string sValue = a_data[i].Value;
                        if (m_dFixDefaults.ContainsKey(iID))
                        {
                            sValue = m_dFixDefaults[iID];
                        }
                        if (sValue != null && !m_dDefaults.ContainsKey(iID))
                            m_dDefaults.Add(iID, sValue);
                    }
                }
            }
            if (m_dDefaults.ContainsKey(iPNr))
            {
                string sVal = m_dDefaults[iPNr];
                // A stored empty default is reported as '0'.
                return (sVal == "") ? "0" : sVal;
            }
            else
                return "0";
        }

        /// <summary>
        /// Runs before a directory is shown. Online, and at most once per 60 seconds, it reads up
        /// to three parameters from the device. It then loads the image file, asks about version
        /// conversion at most once, computes locks on a tree-based image, imports it and resets
        /// limit-flagged parameters.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnline = iApplicationRemoteControl.isOnlineMode;

            if (bOnline)
            {
                // m_dtLetztesAuslesen starts at DateTime.MinValue, so the first online call always
                // reads from the device.
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
                {
                    IEasyCommunicationAdapter iEasyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication clientDeviceCommunication = iEasyCommunicationAdapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> lisReadAll = new List<CReadWriteParameter>();
                    List<ITreeItem> lisReservedIds = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dicUsedIds = new Dictionary<string, ITreeItem>();
                    foreach (ITreeItem item in a_data)
                    {
                        // Only the first item per communication id is read. Later items with the
                        // same id go to lisReservedIds and receive the read value afterwards.
                        if ((item is IBaseParameter) && item.communicationItem != null)
                        {
                            ITreeItem dummy;
                            if (!dicUsedIds.TryGetValue(item.communicationItem, out dummy))
                            {
                                dicUsedIds.Add(item.communicationItem, item);
                            }
                            else
                            {
                                lisReservedIds.Add(item);
                                continue;
                            }
                            CReadWriteParameter readParam = new CReadWriteParameter() { id = item.communicationItem, data = "0" };
                            try
                            {
                                lisReadAll.Add(readParam);
                            }
                            catch (Exception)
                            {
                            }
                            // Stops once three parameters are queued.
                            if (lisReadAll.Count > 2)
                                break;

                        }
                    }
                    try
                    {
                        bool bOkToRead = false;
                        clientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", lisReadAll);
                        byte grpPercDone = 0;
                        RWParameterErrorEnum grpStateError = RWParameterErrorEnum.OK;
                        // Polls the group state every 100 ms until it reports 100 percent.
                        while (grpPercDone < 100)
                        {
                            clientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out grpStateError, out grpPercDone);
                            System.Threading.Thread.Sleep(100);
                            bOkToRead = true;
                        }
                        if (bOkToRead)
                        {
                            clientDeviceCommunication.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter item in lisReadAll)
                            {
                                ITreeItem readItem;
                                if (dicUsedIds.TryGetValue(item.id, out readItem))
                                {
                                    // Each value read is set on its item and copied to every
                                    // reserved item with the same id, and getProcessed is called
                                    // on each of those.
                                    readItem.Value = item.data;
                                    // Falls ID doppelt auftaucht zurückschreiben
                                    IEnumerable<ITreeItem> sameIds = from ITreeItem item1 in lisReservedIds
                                                                     where item1.communicationItem == readItem.communicationItem
                                                                     select item1;
                                    foreach (ITreeItem item1 in sameIds)
                                    {
                                        item1.Value = readItem.Value;
                                        ((IBaseParameter)item1).getProcessed();
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The adapter is disposed and the timestamp updated even when the read failed.
                    iEasyCommunicationAdapter.Dispose();
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
      

            // From here the code runs both online and offline. The image file must be less than 70
            // seconds old.
            SpeicherabbildRegler stAbbildRegler = DatenabbildVonDateiAuslesen();
            stReglerAbbildTemp.aDatentraegerabbild = stAbbildRegler.anSpeicherabbild;
            if (stAbbildRegler.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbildVersionskonvertierungCheck = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                stReglerAbbildVersionskonvertierungCheck.aDatentraegerabbild = stReglerAbbildTemp.aDatentraegerabbild;
                RENVOTIX_220.RENVOTIXVersionskonvertierung(ref stReglerAbbildVersionskonvertierungCheck);
                if (!AbbilderVergleichen(stReglerAbbildTemp.aDatentraegerabbild, stReglerAbbildVersionskonvertierungCheck.aDatentraegerabbild))
                {
                    // The user is asked only while m_bConversionOnlineEntscheidung is false. After
                    // the answer, the stored m_bConversionOnline is applied on later calls without
                    // asking.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem versionItem = a_data[0].database.currentParameterTable.parameters[2];
                        string fwTrovisVersion = versionItem.defaultValue;
                        fwTrovisVersion = string.Format(new CultureInfo("en-US"), "{0:F2}", ((int.Parse(fwTrovisVersion)) / 100.0));
                        string prevVersionsCompatible = "";
                        string prevVersionsCompatibleDescription = "";
                        string prevVersionsCompatibleConvertButton = "";
                        string prevVersionsCompatibleCancelButton = "";
                        CWPFLanguageResourceManager _LMV4Standard = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        prevVersionsCompatible = _LMV4Standard.getString("strVersionConversionCompatible");
                        prevVersionsCompatibleDescription = _LMV4Standard.getString("strVersionConversionCompatibleDesc");
                        prevVersionsCompatibleConvertButton = _LMV4Standard.getString("strVersionConvertButton");
                        prevVersionsCompatibleCancelButton = _LMV4Standard.getString("strCancelButton");
                        string deviceVersion = string.Format(new CultureInfo("en-US"), "{0:F2}", BitConverter.ToUInt16(stReglerAbbildTemp.aDatentraegerabbild, 1578) / 100.0);

                        // Same decision rule as in the whole-device read of UpdateAfterUpload_200:
                        // a prompt only across decades, otherwise conversion whenever the numbers
                        // differ.
                        if (!CMain.SameDecade(BitConverter.ToUInt16(stReglerAbbildTemp.aDatentraegerabbild, 1578), int.Parse(versionItem.defaultValue)))
                        {
                            if (CMessageBox.Show(prevVersionsCompatible, prevVersionsCompatibleDescription.Replace("$DEVICEVERSION$", deviceVersion).Replace("$MODULVERSION$", fwTrovisVersion), a_applicationInfo.applicationTitle, new string[] { prevVersionsCompatibleConvertButton, prevVersionsCompatibleCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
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
                            m_bConversionOnline = !(BitConverter.ToUInt16(stReglerAbbildTemp.aDatentraegerabbild, 1578) == int.Parse(versionItem.defaultValue));
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    // The converted bytes and their locks are imported, and the pass below then
                    // runs as well.
                    if (m_bConversionOnline)
                    {
                        stReglerAbbildTemp.aDatentraegerabbild = stReglerAbbildVersionskonvertierungCheck.aDatentraegerabbild;
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
                        IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // je nach aufgetretenem Fehler eine andere Meldung geben
                stReglerAbbildTemp = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
                CWPFLanguageResourceManager _LMV4Standard = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                String MsgDateiDeviceDifferentTitle = "";
                String MsgDateiDeviceDifferent = "";
                MsgDateiDeviceDifferent = _LMV4Standard.getString("strVersionConvertButton");
                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref MsgDateiDeviceDifferentTitle);
                CMessageBox.Show(MsgDateiDeviceDifferentTitle, MsgDateiDeviceDifferent, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }


            // This lock pass always runs. It writes the tree values into the image, so the tree
            // wins over the raw file bytes wherever both define a value.
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref stReglerAbbildTemp);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbildTemp, m_dbSPPTabelle);

            // Online aus dem Gerät ausgelesen
            SanityCheckGeraetAusgelesen(a_data);
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Setzt im Online-Modus einen nicht editierbaren Parameter auf seinen Defaultwert zurück.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Online only, a_data[0] is reset to its default when its FlagDisabled bit is clear. A
            // disabled parameter, or offline mode, leaves it unchanged.
            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnline = iApplicationRemoteControl.isOnlineMode;

            if (bOnline){
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return (CSimpleActionResult)true;
        }


        /// <summary>
        /// Dialog for a logging address. Offline, it offers the code/text pairs from the list,
        /// shows a plain number as a 4xxxx address for non-coil parameters, and writes the choice
        /// to entry 0. Online, it returns at once.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Parameters with an id above 2360 count as coil entries and are never shifted by
            // 40000.
            bool bCoil = ((a_data[0]) as IBaseParameter).id > 2360 ? true : false;

            CDataManager dataManager = new CDataManager(a_data);

            CLogParamDlg logParamDlg = new CLogParamDlg();
            logParamDlg.m_bCoil = bCoil;

            dataManager.InitIterator();
            String strValue = dataManager.ExtractString(); // Parameterwert in Schritten
            String strProcessed = dataManager.ExtractString(); //Processed
            // Entries 2 and 3 only move the cursor, because the online state comes from the remote
            // control.
            bool isOnline = dataManager.ExtractInt() == 0 ? false : true; // nicht wirklich vorhanden

            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            isOnline = iApplicationRemoteControl.isOnlineMode;

            int iAdr = dataManager.ExtractInt(); // keine Funktion
            String strComment = dataManager.ExtractString();


            if (isOnline) // Dialog nicht aufbauen
            {
                return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
            }
            else
            {
                // Five entries are already consumed, and the rest are read as pairs. A later pair
                // with the same code replaces the earlier one in the map.
                int iiDummy = dataManager.GetCount();
                iiDummy -= 5;
                String strC, strV;
                bool bFound = false;
                while (iiDummy != 0)
                {
                    strC = dataManager.ExtractString();
                    strV = dataManager.ExtractString();

                    try
                    {
                        if (logParamDlg.m_dataMap.ContainsKey(strC))
                            logParamDlg.m_dataMap.Remove(strC);
                        logParamDlg.m_dataMap.Add(strC, strV);
                        if (String.Compare(strV, strValue) == 0)
                        {
                            bFound = true;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    iiDummy -= 2;
                }

                // A value matching no pair is treated as a number: 1 to 9999 become 40001 to 49999
                // for non-coil parameters, so 17 becomes 40017. Non-numeric text throws
                // FormatException.
                if (!bFound)
                {
                    int iCheck = Convert.ToInt32(strValue);
                    if (iCheck > 0 && iCheck < 10000 && bCoil == false)
                    {
                        iCheck += 40000;
                        strValue = String.Format("{0}", iCheck);
                    }

                }

                // Dialogparamter setzen
                logParamDlg.m_strChoice = String.Format("{0}", strValue);
                logParamDlg.m_strText = String.Format("{0}", strComment);
                logParamDlg.ShowDialog();
                bool? b = logParamDlg.DialogResult;

                // Write back
                if (b == true)
                {
                    strValue = String.Format("{0}", logParamDlg.m_strChoice);
                }

                // überschreiben
                dataManager.InitIterator();
                dataManager.AddString(strValue, 2, 0);
            }
            return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Display conversion for a logging address. A matching pair supplies its first string.
        /// Otherwise the number is shown, shifted by 40000 when it lies between 1 and 9999 and the
        /// parameter is not a coil.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Here the id of a_data[1] decides the coil case.
            bool bCoil = ((a_data[1]) as IBaseParameter).id > 2360 ? true : false;

            CDataManager dataManager = new CDataManager(a_data);
            IXRIRIO.CoreObjects.TConvertInResult cinres = new IXRIRIO.CoreObjects.TConvertInResult();
            cinres.iconIndex = a_data[1].iconIndex;
            try
            {
                dataManager.InitIterator();
                String strValue = dataManager.ExtractString();
                ITreeItem tItem = dataManager.GetItem();
                String strDebug = strValue + ", ";
                int iCount = dataManager.GetCount();
                strDebug+= iCount + ", ";
                iCount -= 2;
                
                String strK = string.Empty;
                String strV = strK;
                String strStart = strK;
                bool bFound = false;
                while (iCount >=2)
                {
                    strK = dataManager.ExtractString();
                    strV = dataManager.ExtractString();
                    strDebug +="("+ strK + ", " + strV + "), ";
                    strStart = strV;
                   
                    if (String.Compare(strStart, strValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    iCount -= 2;
                }

                if (bFound)
                {
                    cinres.Value = strK;
                }
                else
                {
                    // A non-numeric value throws inside the try block; the exception is shown, and
                    // Value is not assigned.
                    int iCheck = Convert.ToInt32(strValue);
                    if (iCheck > 0 && iCheck < 10000 && bCoil == false)
                    {
                        iCheck += 40000;
                        cinres.Value = String.Format("{0}", iCheck);
                    }


                    else
	                {
                        cinres.Value = String.Format("{0}", iCheck);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return cinres;
	    }

        /// <summary>
        /// Reverse lookup: the pair whose first string equals the value supplies its second string.
        /// Other values come back unchanged, so a shifted number such as '40017' stays '40017'.
        /// </summary>
        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            String strValue = dataManager.ExtractString();
            int iCount = dataManager.GetCount();
            iCount--;
            
            String strK = string.Empty;
            String strV = strK;
            String strStart = strK;
            bool bFound = false;
            while (iCount != 0)
            {
                strK = dataManager.ExtractString();
                strV = dataManager.ExtractString();

                strStart = strK;
                if (String.Compare(strStart, strValue) == 0)
                {
                    bFound = true;
                    break;
                }
                iCount -= 2;
            }

            if (bFound)
            {
                strValue = strV;
            }

            return strValue;
        }

        // Controleinrichtung -> Parameter ist send on change und wird auf comm raw geschrieben
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Sorts the ten address words, writes them back in ascending order and appends one hex
            // string of all ten with the two bytes of each word swapped.
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            ushort[] aui = new ushort[10];

            int i;
            for (i = 0; i < aui.Length; i++)
            {
                // The ushort cast cuts each value to 16 bits.
                aui[i] = (ushort)dataManager.ExtractInt(); // Code- bzw Kollektorwert in Schritten
            }
            // Ascending order puts any zero words first.
            Array.Sort(aui);

            dataManager.MoveIterator(-10);
            String temp = String.Empty;
            String s = String.Empty;
            for (i = 0; i < aui.Length; i++)
            {
                int iH = (int)aui[i];
                // Swaps the bytes, so 0x9C41 becomes 0x419C and the string holds each word low
                // byte first. Ten words give 40 hex digits.
                iH = ((iH & 0xFF) << 8) | ((iH & 0xFF00) >> 8);
                dataManager.AddString((int)(aui[i]), 2, 0);
                s = String.Format("{0:X4}", iH);
                temp += s;
            }
            // The string goes into the entry after the ten words.
            dataManager.AddString(temp, 2, 0);
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Decodes a hex string into bytes and writes each byte pair as one little-endian word into
        /// the following entries, then writes the string back to entry 0.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] ucArray = new byte[20];
            char[] cDummy = new char[3];

            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            String ss = dataManager.ExtractString(); // .raw

            int iSize = ucArray.Length;
            // Bytes that are not filled stay 0xFF. More than 20 bytes (40 digits) overrun the
            // array.
            Utility.FillArray1<byte>(ucArray, 0xFF); // init mit 0xff
            int iLang = ss.Length / 2;
            for (i = 0; i < iLang; i++)
            {
                String hex_String = ss.Substring(i * 2, 2);
                ucArray[i] = (System.Convert.ToByte(hex_String, 16));
            }

            // Word i is byte 2i plus byte 2i+1 shifted up by eight, so '419C' gives 0x9C41, the
            // reverse of PostEditLogValue_200's string. An odd final byte is not written.
            for (i = 0; i < iLang / 2; i++)
            {
                dataManager.AddString((ucArray[i * 2] | (ucArray[(i * 2) + 1]) << 8), 2, 0);
            }

            dataManager.InitIterator();
            dataManager.AddString(ss, 0, 1); // Datei: .raw und das setzen, was im Gerät ist
            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        /// <summary>
        /// Checks the device id read from the controller against 5576, and a match returns true.
        /// For a reading action on a non-memory-module protocol while the module is offline, the
        /// user may continue anyway. In any other case an error naming both ids is shown and false
        /// is returned.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String strTmp, strTmp2;
            strTmp = strTmp2 = String.Empty;
            int iSrc;
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            iSrc = dataManager.ExtractInt();    // .raw
            String strDecoded = dataManager.ExtractString(); // .Value
            // An id below 200 has its hex digits read as a decimal number, with 5500 added. For
            // example, 0x76 gives '76' and then 5576. Hex digits A to F make int.Parse throw.
            if (iSrc < 200)
            {
                string s = iSrc.ToString("X");
                iSrc = int.Parse(s) + 5500;
            }
            IOperatingMode iOperatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action action = ((IOperatingMode)iOperatingMode).getAction();

            // Any shared bit with TTV4Action.All counts as a reading action.
            bool bTrovisOnlineRead = ((int)(action) & (int)TTV4Action.All) != 0;
            IApplicationRemoteControl iApplicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bModulOnline = iApplicationRemoteControl.isOnlineMode;

            int fptversion = 
                a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;

            // Any protocol name other than 'Speichermodul' counts as a direct device.
            bool isTrovis = (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[fptversion].protocolName != "Speichermodul");
            if (((iSrc) == 5576)) // fpt_DeviceResponse code left
                return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
            else if (bTrovisOnlineRead && isTrovis && bModulOnline == false)
            {
                int result;
                try
                {
                    CWPFLanguageResourceManager switchLanguage = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    switchLanguage.setLanguage(a_applicationInfo.language);
                    // The default button is Cancel, and only the Continue button returns true.
                    // Literal '\\r\\n' sequences in the resource texts become real line breaks.
                    result = CMessageBox.Show(switchLanguage.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), (switchLanguage.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n")), a_applicationInfo.applicationTitle,  new string[]{ switchLanguage.getString("strContinueButton" ), switchLanguage.getString("strCancelButton" ) }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.Button1 ? 0 : 1;
                    if(result==0)
                    {
                        return (IXRIRIO.CoreObjects.CSimpleActionResult)true;

                    }
                    return (IXRIRIO.CoreObjects.CSimpleActionResult)false;

                }
                catch (Exception)
                {
                    return (IXRIRIO.CoreObjects.CSimpleActionResult)false;

                }
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref strTmp);

                // The message template receives the decoded text, the id read and the expected id
                // 5576.
                strTmp2 = String.Format(strTmp, strDecoded, iSrc, 5576);
                CMessageBox.Show(strTmp2, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                 return (IXRIRIO.CoreObjects.CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// When the raw choice is 0xD8, keeps only the text after the first '..' and writes it back
        /// to entry 0 with the limit flags, so '10..90' becomes '90'. Other choices, and text
        /// without '..', stay unchanged.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int iChoice;
            String strValue;
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            iChoice = dataManager.ExtractInt();    // .raw
            strValue = dataManager.ExtractString();
            if (iChoice == 0xd8)
            {
                int newPositionOfComma = strValue.IndexOf("..");
                if (newPositionOfComma != -1)
                {
                    String indexedValue = strValue.Substring(newPositionOfComma + 2);
                    dataManager.InitIterator();
                    dataManager.AddString(indexedValue, 0, (int)(TParameterFlags.FlagLowerLimit | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit));
                }
            }

            return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

        #endregion

        #region Abbild auslesen und Konvertierungen

        /// <summary>
        /// Liest das vom Kommunikationsprogramm abgelegte Speicherabbild des Reglers
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The image file is written by a separate communication program; a missing file gives
            // SonstigerFehler with a null image.
            string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
            // The defaults are a direct-connection image, status OK and a null array. Each failure
            // below changes only the status.
            SpeicherabbildRegler stAbbildRegler = new SpeicherabbildRegler();
            stAbbildRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
            stAbbildRegler.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] anDaten = null;
            stAbbildRegler.anSpeicherabbild = anDaten;
            if (File.Exists(sPfad))
            {
                // A file 70 seconds old or older gets ZeitstempelFehlerhaft and no data.
                FileInfo fileInfo = new FileInfo(sPfad);
                // Das Abbild darf nicht älter als 70 Sekunden sein
                if ((DateTime.Now - fileInfo.LastWriteTime).TotalSeconds < 70)
                {
                    // The stream is closed in finally, both on success and after a
                    // SerializationException.
                    FileStream fs = new FileStream(sPfad, FileMode.Open);
                    try
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new ErlaubteTypenBinder();
                        // Tags 0, 1 and 2 select small module, large module and direct connection;
                        // any other tag keeps Direktverbindung. An empty array throws
                        // IndexOutOfRangeException, which this catch does not handle.
                        anDaten = (byte[])formatter.Deserialize(fs);
                        // Das erste Byte kennzeichnet die Art des Abbildes
                        switch (anDaten[0])
                        {
                            case 0:
                                stAbbildRegler.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                stAbbildRegler.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                stAbbildRegler.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }
                        // The image is always 4096 bytes, with the bytes after the tag copied to
                        // offset 0. A shorter file leaves zeros at the end, and a file over 4097
                        // bytes makes BlockCopy throw ArgumentException.
                        stAbbildRegler.anSpeicherabbild = new byte[4096];
                        Buffer.BlockCopy(anDaten, 1, stAbbildRegler.anSpeicherabbild, 0, anDaten.Length - 1);
                    }
                    catch (SerializationException)
                    {
                        stAbbildRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    stAbbildRegler.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                stAbbildRegler.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return stAbbildRegler;
        }

        /// <summary>
        /// Speichert die ermittelten Konvertierungen in eine Datei
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            // Serialises m_dKonvertierungen to Konvertierungen.bin in the local application data
            // folder and returns false only on SerializationException.
            bool bErfolg = true;
            string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!Directory.Exists(sPfad))
                Directory.CreateDirectory(sPfad);
            sPfad = Path.Combine(sPfad, "Konvertierungen.bin");
            // FileMode.Create truncates any earlier file before writing.
            FileStream fs = new FileStream(sPfad, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException)
            {
                bErfolg = false;
            }
            finally
            {
                fs.Close();
            }
            return bErfolg;
        }

        /// <summary>
        /// Lädt die gespeicherten Konvertierungen aus der Datei
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            // Starts from an empty dictionary, so a missing file counts as success with no
            // conversions. A file that fails to deserialise leaves null and returns false.
            bool bErfolg = true;
            m_dKonvertierungen = new Dictionary<int, byte>();
            string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (File.Exists(sPfad))
            {
                FileStream fs = new FileStream(sPfad, FileMode.Open);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Only the dictionary, its key/value pair types and the int comparer may be
                    // bound, and any other type in the stream throws SerializationException.
                    formatter.Binder = new ErlaubteTypenBinder(typeof(Dictionary<int, byte>), typeof(KeyValuePair<int, byte>), typeof(KeyValuePair<int, byte>[]), EqualityComparer<int>.Default.GetType());
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs);
                }
                catch (SerializationException)
                {
                    m_dKonvertierungen = null;
                    bErfolg = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return bErfolg;
        }

        /// <summary>
        /// Vergleicht das alte mit dem konvertierten Abbild und merkt sich die abweichenden Stellen
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            // Compares two images byte by byte, records each differing offset with its converted
            // byte and saves the record. Returns true when no compared byte differs.
            bool bGleich = true;
            // The earlier record is cleared, so it reflects only the last comparison.
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            // Loops over the old image's length, so the converted image must be at least as long.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                // Konfigurationsbereich nicht vergleichen
                if (i < 512 || i > 749)
                {
                    // Offsets 512 to 749, 355 to 358, 608 and 1578 are not counted. A difference
                    // at those offsets alone, for example only at 1578, still returns true.
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        if (i != 608 && i != 1578 && i != 355 && i != 356 && i != 357 && i != 358)
                        {
                            bGleich = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            // The record is saved even when the images are equal, and it is empty then.
            KonvertierungenSichern();
            return bGleich;
        }

        /// <summary>
        /// Überträgt die gemerkten Konvertierungen in die Directory-Liste
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Builds an image from the directory list, overwrites the recorded offsets with their
            // converted bytes and reads the values back into the list. m_dKonvertierungen must be
            // set, for example by KonvertierungenLaden or AbbilderVergleichen.
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild(1);
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, stReglerAbbild, m_dbSPPTabelle);
            foreach (KeyValuePair<int, byte> konvertierung in m_dKonvertierungen)
            {
                stReglerAbbild.aDatentraegerabbild[konvertierung.Key] = konvertierung.Value;
            }
            IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, stReglerAbbild, m_dbSPPTabelle);
        }

        /// <summary>
        /// Liefert die Parameter einer alten Datenbank in der Reihenfolge des Baums
        /// </summary>
        /// <param name="sPath">Pfad der alten Datenbank</param>
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            // Reads an old database XML: first all _PARAMETER records into a map by ID, then all
            // _TREE220 records. It then follows the Next ID chain from the item with ID '0' and
            // collects the readable or writable parameters that have a communication item.
            List<CommonFunctions.ParameterEntry> lisParameter = new List<CommonFunctions.ParameterEntry>();
            Dictionary<string, CommonFunctions.ParameterEntry> dicParameter = new Dictionary<string, CommonFunctions.ParameterEntry>();
            XPathDocument doc = XPathDokumentLaden(sPath);
            XPathNavigator nav = doc.CreateNavigator();

            // Parameter einlesen
            XPathNodeIterator paramIterator = nav.Select("/*/_PARAMETER");
            while (paramIterator.MoveNext())
            {
                CommonFunctions.ParameterEntry stEntry = new CommonFunctions.ParameterEntry();
                XPathNodeIterator children = paramIterator.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    // _SDC_KTSPP_220 supplies the communication item and NameD the name.
                    if (String.Compare(children.Current.Name, "_SDC_KTSPP_220") == 0)
                        stEntry.communicationItem = children.Current.Value;
                    else if (String.Compare(children.Current.Name, "NameD") == 0)
                        stEntry.name = children.Current.Value;
                    else if (String.Compare(children.Current.Name, "ID") == 0)
                        stEntry.Id = children.Current.Value;
                }
                // A repeated parameter ID makes Add throw ArgumentException.
                dicParameter.Add(stEntry.Id, stEntry);
            }

            // Baum einlesen
            List<CMain.TreeItemStruct> lisTreeItems = new List<CMain.TreeItemStruct>();
            XPathNodeIterator treeIterator = nav.Select("/*/_TREE220");
            while (treeIterator.MoveNext())
            {
                CMain.TreeItemStruct stTreeItem = new CMain.TreeItemStruct();
                XPathNodeIterator children = treeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    string sName = children.Current.Name;
                    // _x0020_ is the XML encoding of a space, so Item_x0020_ID stands for the
                    // column 'Item ID'.
                    if (String.Compare(sName, "ID") == 0)
                        stTreeItem.sId = children.Current.Value;
                    if (String.Compare(sName, "Item_x0020_ID") == 0)
                        stTreeItem.sItemId = children.Current.Value;
                    if (String.Compare(sName, "Next_x0020_ID") == 0)
                        stTreeItem.sNextId = children.Current.Value;
                    if (String.Compare(sName, "From_x0020_Table") == 0)
                        stTreeItem.sFromTable = children.Current.Value;
                    if (String.Compare(sName, "READ") == 0)
                        stTreeItem.sRead = children.Current.Value;
                    if (String.Compare(sName, "WRITE") == 0)
                        stTreeItem.sWrite = children.Current.Value;
                }
                lisTreeItems.Add(stTreeItem);
            }

            // Baum ab der Wurzel durchlaufen und lesbare bzw. schreibbare Parameter sammeln
            CMain.TreeItemStruct stAktuell;
            GetTreeItem("0", lisTreeItems, out stAktuell);
            // The walk ends at an item without a Next ID element. An unknown ID also ends it,
            // because GetTreeItem then returns an empty struct whose sNextId is null.
            while (stAktuell.sNextId != null)
            {
                // An item counts when it comes from _PARAMETER and has a READ or WRITE value other
                // than an empty string. A missing element leaves null, which also passes this
                // test.
                if (stAktuell.sFromTable == "_PARAMETER" && (stAktuell.sRead != "" || stAktuell.sWrite != ""))
                {
                    // The referenced ID must exist among the parameters, or KeyNotFoundException
                    // is thrown.
                    CommonFunctions.ParameterEntry stEntry = dicParameter[stAktuell.sItemId];
                    if (stEntry.communicationItem != "" && stEntry.communicationItem != null)
                        lisParameter.Add(stEntry);
                }
                GetTreeItem(stAktuell.sNextId, lisTreeItems, out stAktuell);
            }
            return lisParameter;
        }

        /// <summary>
        /// Linear search by ID in which the first match wins. A miss returns false with a default
        /// struct.
        /// </summary>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct stItem in listTreeItems)
            {
                if (stItem.sId == sID)
                {
                    stFoundItem = stItem;
                    return true;
                }
            }
            stFoundItem = new CMain.TreeItemStruct();
            return false;
        }

        /// <summary>
        /// Lässt beim Deserialisieren nur die angegebenen Typen zu
        /// </summary>
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            private readonly Type[] m_aErlaubteTypen;

            public ErlaubteTypenBinder(params Type[] aErlaubteTypen)
            {
                m_aErlaubteTypen = aErlaubteTypen;
            }

            /// <summary>
            /// Resolves the type by name and assembly and returns it only when it is one of the
            /// allowed types, compared by exact Type identity. Anything unresolved or not listed
            /// throws SerializationException, which both callers catch.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typ = null;
                try
                {
                    // throwOnError false gives null for a type that is not found. The catch covers
                    // other failures, such as a malformed assembly name.
                    typ = Type.GetType(typeName + ", " + assemblyName, false);
                }
                catch (Exception)
                {
                    typ = null;
                }
                if (typ != null && Array.IndexOf(m_aErlaubteTypen, typ) >= 0)
                    return typ;
                throw new SerializationException("Unzulässiger Typ: " + typeName);
            }
        }

        #endregion

     #region Abbildstrukturen

        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        public static short[] anFBNrSegment = new short[] { 0x00, 0x00, 0x18, 0xA8, 0x30, 0x48, 0x60, 0x78, 0x90, 0xC0 };
        #endregion

        #region Globale Daten
        /// <summary>
        /// DataBase in der die Entsprechenden Tabellen liegen 
        /// </summary>
        public static string m_strDataBase = "KTSPP5576.xml";
        /// <summary>
        /// mit welcher Tabelle geladen
        /// </summary>
        public static string m_strTable = "SSP_SPP_5576_220";

        /// <summary>
        /// Used by PreReadDirectoryOnline to limit device reads to one per 60 seconds.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// True means the next generic lock pass runs. Hooks that import data clear it, and the
        /// next pass that finds it false skips itself and sets it to true again.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set once the user has answered the conversion question in PreReadDirectoryOnline; from
        /// then on m_bConversionOnline is reused without asking.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Whether the version conversion is applied. It is also cleared when the image file cannot
        /// be read.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// Tabelle mit den ersetzenden SPPs je nach Selbsepflegemodul
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Index from position to SPP ids, built together with m_dbSPPTabelle.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Offset to converted byte. AbbilderVergleichen fills it, KonvertierungenSichern persists
        /// it, and a new document clears it.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Lazy cache of default values by parameter id, used by GetDefaultValue.
        /// </summary>
        public static Dictionary<int,string> m_dDefaults = null;
        /// <summary>
        /// Fixe Defaultsetzung von TaNi Parametern
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>() {
                                                                                                { 10018, "10" }, // KTSPP 354  Tani SK18/19
                                                                                                { 10020, "50" }, // KTSPP 418 Tani SK20/21
                                                                                                { 10021, "10" }, // KTSPP 369  Tani SK22/23
                                                                                                { 10023, "50" }, // KTSPP 433  Tani SK24/25
                                                                                                { 10024, "10" }, // KTSPP 390  Tani SK26/27
                                                                                                { 10026, "50" } }; // KTSPP 448  Tani SK28/29

        /// <summary>
        /// Toggles between the two file-load calls of UpdateAfterUpload_200.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// True when the second file-load call found the indicator still at '10'.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;
        #endregion

        #region Hilfsstrukturen Abbild auslesen
        /// <summary>
        /// Outcome of DatenabbildVonDateiAuslesen: OK, file too old, or any other failure,
        /// including a missing file.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        /// <summary>
        /// Image kind taken from the first byte of the image file. Only images that are not a
        /// direct connection are partly reset from cold start in the whole-device read.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,    // Klassisch
            SpeichermodulGross,    
            Direktverbindung
        }

        /// <summary>
        /// Result of reading the image file. anSpeicherabbild stays null unless reading succeeded.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild     nAbbildTyp;
            public byte[]             anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        #endregion
    }
}
