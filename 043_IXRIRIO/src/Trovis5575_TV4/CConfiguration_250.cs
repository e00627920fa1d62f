/*
 * Links the parameter items of a 5575 controller to a byte image of the controller. Handlers build
 * the image from the items with RENVOTIXAnbindung, let RENVOTIX_250 compute cold-start values,
 * locks, plant or block changes and version conversions, and import the result back. Most handlers
 * walk a_data with a CDataManager cursor, so they depend on the fixed order of the items they
 * receive. UpdateAfterUpload_200 dispatches on the current TTV4Action. Static state ties the calls
 * together: m_dbSPPTabelle must be loaded before any image is built, m_bVerriegelungenBerechnen
 * makes the next pass skip lock recalculation once, and m_dKonvertierungen keeps image differences
 * in a binary file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using System.Windows;
using System.Xml.XPath;
using TrovisDllGemeinsameKlassen;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_250;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xx;
using IXRIRIO.BaseInterfacesAndTypes;

// definition of global variabeles

namespace IXRIRIO.Trovis5575_TV4
{
    /// <summary>
    /// All members are static, so the tables, flags and lists below are shared by every handler
    /// call in the process and keep their values from one call to the next.
    /// </summary>
    public static class CConfiguration_250
    {
        public static short[] CONummern = { (short)1, (short)2, (short)3, (short)4, (short)5, (short)6, (short)7, (short)8, (short)9 };

        /// <summary>
        /// Holds only the file name. SPPDictionaryErzeugen puts the module directory plus a
        /// parent-folder step in front of it, so the XML is read from the folder above the module
        /// directory.
        /// </summary>
        public static string m_strDataBase = "KTSPP5575.xml";
        /// <summary>
        /// Row element selected under /_KTSPP5575/ by both SPPDictionaryErzeugen and
        /// AltesSPPDictionaryErzeugen, so the current table and the old table files must use the
        /// same row name.
        /// </summary>
        public static String m_strTable = "SSP_SPP_5575_250";     // SPP-Table for SPP_5575

        /// <summary>
        /// Starts at DateTime.MinValue, so the first online call of PreReadDirectoryOnline always
        /// finds more than 60 seconds elapsed and reads the first parameters from the device.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// One-shot switch. Handlers that have just imported a locked image (Anlage_Aendern,
        /// FB_Aendern, FB_Parameter_Aendern, PA_Parameter_Aendern and several UpdateAfterUpload_200
        /// branches) set it false. The next pass that would recalculate locks then skips that step
        /// and sets the flag back to true.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true; //statisch, Verriegelungen bei der PostRead nicht berechnen!

        /// <summary>
        /// Set true once PreReadDirectoryOnline has decided whether to convert. Later calls reuse
        /// m_bConversionOnline and do not ask the user again.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Holds the outcome of that decision. UpdateAfterUpload_200 and PreReadDirectoryOnline
        /// also clear it when the image file cannot be read.
        /// </summary>
        public static bool m_bConversionOnline = true;

        /// <summary>
        /// Keyed by the numeric SPP_ID. It stays null until SPPDictionaryErzeugen runs, which
        /// UpdateAfterUpload_200 and GetDefaultValue start on first use. Every RENVOTIXAnbindung
        /// call in this class receives it.
        /// </summary>
        public static Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each Position value to all SPP_IDs stored there. Example: two rows with Position 10
        /// and SPP_IDs 5 and 6 give entry 10 holding the list {5, 6}.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen. Callers use the image only for AllesOK; for the
        /// other values they fall back to an empty image and show a message.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            /// <summary>
            /// The file exists but was last written 70 seconds or more ago.
            /// </summary>
            ZeitstempelFehlerhaft = 1,
            /// <summary>
            /// The file is missing, or deserialization failed, for example on an unexpected type.
            /// </summary>
            SonstigerFehler = 2
        }

        /// <summary>
        /// Chosen from the first byte of the deserialized array: 0, 1 and 2 map in order to these
        /// members, and any other value leaves the default Direktverbindung.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2
        }

        /// <summary>
        /// Returned by value from DatenabbildVonDateiAuslesen. anSpeicherabbild holds a new
        /// 4096-byte array for AllesOK and stays null for every other status, so callers must check
        /// enStatus before they touch the bytes.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public Byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// Lässt beim Deserialisieren nur die angegebenen Typen zu
        /// </summary>
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            /// <summary>
            /// Types the binder accepts. They are compared only by FullName; the assembly name
            /// written in the stream is not checked.
            /// </summary>
            private readonly Type[] m_aErlaubteTypen;

            public ErlaubteTypenBinder(params Type[] aErlaubteTypen)
            {
                m_aErlaubteTypen = aErlaubteTypen;
            }

            /// <summary>
            /// Returns the first allowed type whose FullName equals typeName. Any other name throws
            /// SerializationException, which DatenabbildVonDateiAuslesen and KonvertierungenLaden
            /// catch and turn into a failure status or a false result.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type erlaubterTyp in m_aErlaubteTypen)
                {
                    if (erlaubterTyp.FullName == typeName)
                    {
                        return erlaubterTyp;
                    }
                }
                throw new SerializationException("Unerwarteter Typ im Datenstrom: " + typeName);
            }
        }


        /// <summary>
        /// Alternates on each LoadFile pass of UpdateAfterUpload_200. The pass that finds it false
        /// prepares the load and sets it true; the next pass finds it true, resets it and processes
        /// the loaded data. The two passes must therefore come in this order.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        
        /// <summary>
        /// Set in the second LoadFile pass when NEUEVERSION432INDIKATOR still reads "10", the value
        /// written in the first pass. It then selects the branch that rebuilds the image from the
        /// old parameter tables.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;
        /// <summary>
        /// Dictionary für die Konvertierung vom alten Offline-Abbild zum neuen Offlineabbild bei der Versionsumstellung
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;

        /// <summary>
        /// UpdateAfterUpload_200, FB_Aendern, FB_Parameter_Aendern and Anlage_Aendern refresh it by
        /// copying stGlobals.anAAInputList from index 0. GetAAFunctionRange reads it up to the
        /// first 255.
        /// </summary>
        public static byte[] m_anAAInputList = { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };       //einzelner Bus mit max 14 Teilnehmern + 0xFF Terminierung

        /// <summary>
        /// Filled once, on the first GetDefaultValue call, from a cold-start image, and then reused
        /// for every later lookup.
        /// </summary>
        public static Dictionary<int, String> m_dDefaults = null;

        /// <summary>
        /// For these six parameter ids GetDefaultValue takes the fixed text instead of the
        /// cold-start value; for example id 10018 always reports "10".
        /// </summary>
        public static Dictionary<int, String> m_dFixDefaults = new Dictionary<int, string>() { { 10018, "10" }, { 10020, "50" }, { 10021, "10" }, { 10023, "50" }, { 10024, "10" }, { 10026, "50" } };

        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// überprüft ob die offline gelesenen Daten im Speicherabbild identisch mit dem Ergebnis der RENVOTIX ist
        /// Gibt es bei einem überlappenden Parameter Konflikte so wird false zurück gegeben und die Unterschiede 
        /// im Dictionary m_dKonvertierungen ergänzt
        /// </summary>
        /// <param name="AltesAbbild"></param>
        /// <param name="KonvertiertesAbbild"></param>
        /// <returns></returns>
        public static bool AbbilderVergleichen( byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            // Returns true only when every compared byte matches or differs only at one of the
            // excluded indices. AltesAbbild sets the loop length, so KonvertiertesAbbild must be
            // at least as long.
            bool bRueckgabe = true;

            // Cleared on each call, so the dictionary holds only the differences of this
            // comparison, and the Add below cannot meet a duplicate key because each index is
            // visited once.
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();


            //Nur die Bytes unter 512 und über 749 überprüfen, die anderen können keine Konvertierungsunterschiede haben und müssen nicht getestet werden
            for (int i = 0; i < AltesAbbild.Length; i++ )
            {
                // The skipped window, 512 to 749 inclusive, is the same 238-byte range that the
                // Read branch of UpdateAfterUpload_200 replaces from the cold-start image before
                // it converts.
                if (i < 512 || i > 749)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        if (i != 608 && i != 1578 && i != 355 && i != 356 && i != 357 && i != 358)          //immer anders! gleichschatungn 608 fb starten daher ausnehmen 
                                                                                                            // 1578-1579 live offline--> failsafe auf 131 online überbügeln
                                                                                                            // fbdirbeart.2 syn tar 21 bzw. fbdirbeart.3 syn tar 31 ausnehmen 
                        {
                            bRueckgabe = false;
                            // Example: old byte 100 is 5 and the converted byte is 7, so index 100
                            // is recorded with value 7 and the method will return false.
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }

            // Runs whether or not differences were found, so an equal comparison leaves an empty
            // dictionary in the file. The save result is not passed on to the caller.
            KonvertierungenSichern();
            return bRueckgabe;
        }
        /// <summary>
        /// Speicher lesen Daten importieren, Konvertierung der alten Daten vorher Prüfung ob Konvertierung notwendig
        /// </summary>
        /// <param name="lDirectoryListe"></param>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Builds a fresh image from the tree, overlays each recorded conversion byte, then
            // writes the image values back to the tree with ParameterWerteAuslesen.
            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, stReglerAbbild, m_dbSPPTabelle);

            // Needs m_dKonvertierungen to be non-null, as it is after AbbilderVergleichen or a
            // successful KonvertierungenLaden. The NEW action sets it to null, and a failed load
            // leaves it null.
            for (int i = 0; i < m_dKonvertierungen.Count; i++ )
            {
                var item = m_dKonvertierungen.ElementAt(i);
                // Each key is used as a byte index, so it must lie inside aDatentraegerabbild. An
                // entry 100 with value 7 sets byte 100 to 7.
                stReglerAbbild.aDatentraegerabbild[item.Key] = item.Value;
            }

            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, stReglerAbbild,m_dbSPPTabelle);

        }
        /// <summary>
        /// In der SPP-Tabelle stehen alle Parameter drinne inkl. Unterführungszeichen
        /// hier extrahieren
        /// </summary>
        /// <param name="sPath"></param>
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(String sPath)
        {

            // The result keeps tree order; the dictionary below only serves as a lookup from ID to
            // entry.
            List<CommonFunctions.ParameterEntry> PARAMETERLISTE = new List<CommonFunctions.ParameterEntry>();
            Dictionary<String, CommonFunctions.ParameterEntry> dictPARAMETERLISTE = new Dictionary<string, CommonFunctions.ParameterEntry>();

            // The XML is read twice: first for the _PARAMETER rows, then again for the _TREE220
            // rows that give the walk order.
            XPathDocument xpdTrovisBaum = new XPathDocument(sPath);

            XPathNavigator xpnImportTreeAllgemein = xpdTrovisBaum.CreateNavigator();

            // Matches _PARAMETER children of the root element, whatever the root is called.
            XPathNodeIterator xpnRootChildrenAllgemein = xpnImportTreeAllgemein.Select("/*/_PARAMETER");
            //Alle Einträge der SPPTabelle im Dictionary speichern
            while (xpnRootChildrenAllgemein.MoveNext())
            {
                CommonFunctions.ParameterEntry dbEntry = new CommonFunctions.ParameterEntry();

                XPathNodeIterator xpnCurrentChildrenAllgemein = xpnRootChildrenAllgemein.Current.SelectChildren(XPathNodeType.Element);

                while (xpnCurrentChildrenAllgemein.MoveNext())
                {
                    // Only these three child elements are kept. An entry that lacks one of them
                    // keeps null in that field.
                    if (String.Compare(xpnCurrentChildrenAllgemein.Current.Name, "_SDC_KTSPP_250") == 0)
                    {
                        dbEntry.communicationItem = xpnCurrentChildrenAllgemein.Current.Value;
                    }
                    else if (String.Compare(xpnCurrentChildrenAllgemein.Current.Name, "NameD") == 0)
                    {
                        dbEntry.name = xpnCurrentChildrenAllgemein.Current.Value;
                    }
                    else if (String.Compare(xpnCurrentChildrenAllgemein.Current.Name, "ID") == 0) //TreeId bzw Id des Elements
                    {
                        dbEntry.Id = xpnCurrentChildrenAllgemein.Current.Value;
                    }
                }

                // Keyed by ID. A duplicate ID throws ArgumentException, and a row without ID gives
                // a null key, which Dictionary rejects.
                dictPARAMETERLISTE.Add(dbEntry.Id, dbEntry);
            }
           

            List<CMain.TreeItemStruct> TreeItemList                         = new List<CMain.TreeItemStruct>();

            xpdTrovisBaum = new XPathDocument(sPath);

            xpnImportTreeAllgemein = xpdTrovisBaum.CreateNavigator();

            // Each _TREE220 row is one node of a singly linked list: ID names the node,
            // Next_x0020_ID names the following node, and Item_x0020_ID names the _PARAMETER row
            // it points to.
            XPathNodeIterator xpnRootChildren = xpnImportTreeAllgemein.Select("/*/_TREE220");

            XPathNodeIterator xpnCurrentChildrenTree;
            while (xpnRootChildren.MoveNext())
            {
                CMain.TreeItemStruct tiltItem = new CMain.TreeItemStruct();

                xpnCurrentChildrenTree = xpnRootChildren.Current.SelectChildren(XPathNodeType.Element);
                // Plain if tests rather than else-if; the result is the same, since each child
                // element has one name.
                while (xpnCurrentChildrenTree.MoveNext())
                {
                    if (String.Compare(xpnCurrentChildrenTree.Current.Name, "ID") == 0)
                    {
                        tiltItem.sId = xpnCurrentChildrenTree.Current.Value;
                    }
                    if (String.Compare(xpnCurrentChildrenTree.Current.Name, "Item_x0020_ID") == 0)
                    {
                        tiltItem.sItemId = xpnCurrentChildrenTree.Current.Value;
                    }
                    if (string.Compare(xpnCurrentChildrenTree.Current.Name, "Next_x0020_ID") == 0)
                    {
                        tiltItem.sNextId = xpnCurrentChildrenTree.Current.Value;
                    }
                    if (String.Compare(xpnCurrentChildrenTree.Current.Name, "From_x0020_Table") == 0)
                    {
                        tiltItem.sFromTable = xpnCurrentChildrenTree.Current.Value;
                    }
                    if (String.Compare(xpnCurrentChildrenTree.Current.Name, "READ") == 0)
                    {
                        tiltItem.sRead = xpnCurrentChildrenTree.Current.Value;
                    }
                    if (String.Compare(xpnCurrentChildrenTree.Current.Name, "WRITE") == 0)
                    {
                        tiltItem.sWrite = xpnCurrentChildrenTree.Current.Value;
                    }
                }
              
                TreeItemList.Add(tiltItem);
            }

            CMain.TreeItemStruct tiItem = new CMain.TreeItemStruct(); //Temporäres Element

           

            // The walk starts at the node with ID "0", and that node itself is not stored. Without
            // such a node GetTreeItem returns an empty struct, sNextId is null and the result
            // stays empty.
            GetTreeItem("0", TreeItemList, out tiItem); //Erstes Element des Baums holen, aber nicht als Parameter abspeichern -> Produkt bezeichnung

            // The test is on the current node's next id, so the walk stops at the first node with
            // no Next_x0020_ID, and that node is not examined. A next id that matches no row also
            // ends the walk through the empty struct GetTreeItem returns.
            while (tiItem.sNextId != null) //solange mir der Baum sagt das es ein Folgeelement gibt wird das element weiterverarbeitet.
            {
                
                // Only nodes that point into the _PARAMETER table are candidates; nodes from other
                // tables are passed over.
                if (tiItem.sFromTable == "_PARAMETER")
                {
                    // A node with no READ or WRITE element keeps null, and null also counts as
                    // different from "" here, so such a node passes this test.
                    if (tiItem.sRead != "" || tiItem.sWrite != "") //Eigenschaft wurde mit Bearbeitet Js/n versehen,kann aber auch überschrieben sein
                    {
                        // The lookup throws KeyNotFoundException when sItemId names no _PARAMETER
                        // row. Entries whose communication item is null or empty are left out.
                        if (dictPARAMETERLISTE[tiItem.sItemId].communicationItem != "" && dictPARAMETERLISTE[tiItem.sItemId].communicationItem != null) //Relevanz prüfen
                        {
                            PARAMETERLISTE.Add(dictPARAMETERLISTE[tiItem.sItemId]);
                        }
                    }
                }

                // Moves to the next node. The found flag is ignored because a miss returns an
                // empty struct whose null sNextId ends the loop.
                GetTreeItem(tiItem.sNextId, TreeItemList, out tiItem);
            }
            return PARAMETERLISTE;
        }
        /// <summary>
        /// Sucht in der Liste der Baumelemente das Element mit der angegebenen Id
        /// </summary>
        /// <param name="sID"></param>
        /// <param name="listTreeItems"></param>
        /// <param name="stFoundItem"></param>
        /// <returns>
        /// True -> Next Id gefunden false ->Next id nicht gefunden
        /// </returns>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            // Linear search in which the first match wins, so duplicate IDs resolve to the
            // earliest row.
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return (true);
                }
            }
            // On a miss the out value is a default struct with all string fields null, and the
            // method returns false.
            CMain.TreeItemStruct dummy = new CMain.TreeItemStruct();
            stFoundItem = dummy;
            return false;

        }
                
        private static void SPPDictionaryErzeugen(String sPath)
        {
            // sPath is the module directory; the SPP XML is looked up in its parent folder.
            string m_sProductConfigTable = "";
            
            m_sProductConfigTable = sPath + "\\..\\";
            
            XPathDocument xpdKTDBase = new XPathDocument(m_sProductConfigTable + m_strDataBase);
            XPathNavigator xpnImportTree = xpdKTDBase.CreateNavigator();
            // One DB_ENTRY is built per table row; child element names below must match exactly,
            // including case.
            XPathNodeIterator xpnRootChildren = xpnImportTree.Select("/_KTSPP5575/" + m_strTable);

            // Both tables are replaced on each call, so a rebuild discards every entry added
            // earlier.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (xpnRootChildren.MoveNext())
            {
                DB_ENTRY dbEntry = new DB_ENTRY();
                XPathNodeIterator xpnCurrentChildren = xpnRootChildren.Current.SelectChildren(XPathNodeType.Element);

                while (xpnCurrentChildren.MoveNext())
                {
                    if (string.Compare(xpnCurrentChildren.Current.Name, "Position") == 0)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text; a row
                        // without Position keeps nPos at 0.
                        dbEntry.nPos = Convert.ToInt32(xpnCurrentChildren.Current.Value);
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "Typ_SPP") == 0)
                    {
                        dbEntry.strType = xpnCurrentChildren.Current.Value;
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean on text accepts only True or False, in any letter
                        // case, so text such as "1" throws FormatException.
                        dbEntry.bOnlineRead = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "Offline-Read") == 0)
                    {
                        dbEntry.bOfflineRead = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "Online-Write") == 0)
                    {
                        dbEntry.bOnlineWrite = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "Offline-Write") == 0)
                    {
                        dbEntry.bOfflineWrite = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "Online-Reset") == 0)
                    {
                        dbEntry.bOnlineReset = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "SPP_ID") == 0)
                    {
                        dbEntry.strSPP_ID = xpnCurrentChildren.Current.Value;
                    }
                    else if (string.Compare(xpnCurrentChildren.Current.Name, "ID") == 0) //TreeId bzw Id des Elements
                    {
                        dbEntry.strID = xpnCurrentChildren.Current.Value;
                    }
                }
                // Splits Typ_SPP at the first colon: "A:B" gives strType "A" and strSubType "B";
                // without a colon strSubType is empty. Every row needs Typ_SPP, since a null
                // strType throws here.
                int nPos = dbEntry.strType.IndexOf(':');
                if (nPos == -1)
                {
                    dbEntry.strSubType = "";
                }
                else
                {
                    dbEntry.strSubType = dbEntry.strType.Substring(nPos + 1);
                    dbEntry.strType = dbEntry.strType.Substring(0, nPos);
                }
                /* Achtung bei doppelten SPP-IDs wird eine exception bzw. ein Programmabsturz geworfen!!!*/
                m_dbSPPTabelle.Add(Convert.ToInt32(dbEntry.strSPP_ID), dbEntry);
                // Groups the ids by position; the else branch creates the list when the first id
                // at a position is seen.
                if (m_dbEEAdrSPPIds.ContainsKey(dbEntry.nPos))
                {
                    m_dbEEAdrSPPIds[dbEntry.nPos].Add(Int32.Parse(dbEntry.strSPP_ID));
                }
                else
                {
                    List<int> lSPPIds = new List<int>();
                    lSPPIds.Add(Int32.Parse(dbEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(dbEntry.nPos, lSPPIds);
                }
                
            }

        }

        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {

            // Same row parsing as SPPDictionaryErzeugen, but sPath is the full XML path, the
            // result is keyed by the SPP_ID text, no position index is built and no static field
            // is changed.
            XPathDocument xpdKTDBase = new XPathDocument(sPath);
            XPathNavigator xpnImportTree = xpdKTDBase.CreateNavigator();
            XPathNodeIterator xpnRootChildren = xpnImportTree.Select("/_KTSPP5575/" + m_strTable);
            Dictionary<string, DB_ENTRY> dicResult = new Dictionary<string, DB_ENTRY>();

            while (xpnRootChildren.MoveNext())
            {
                DB_ENTRY dbEntry = new DB_ENTRY();
                XPathNodeIterator xpnCurrentChildren = xpnRootChildren.Current.SelectChildren(XPathNodeType.Element);

                while (xpnCurrentChildren.MoveNext())
                {
                    if (String.Compare(xpnCurrentChildren.Current.Name, "Position") == 0)
                    {
                        dbEntry.nPos = Convert.ToInt32(xpnCurrentChildren.Current.Value);
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "Typ_SPP") == 0)
                    {
                        dbEntry.strType = xpnCurrentChildren.Current.Value;
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "Online-Read") == 0)
                    {
                        dbEntry.bOnlineRead = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "Offline-Read") == 0)
                    {
                        dbEntry.bOfflineRead = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "Online-Write") == 0)
                    {
                        dbEntry.bOnlineWrite = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "Offline-Write") == 0)
                    {
                        dbEntry.bOfflineWrite = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "Online-Reset") == 0)
                    {
                        dbEntry.bOnlineReset = Convert.ToBoolean(xpnCurrentChildren.Current.Value);
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "SPP_ID") == 0)
                    {
                        dbEntry.strSPP_ID = xpnCurrentChildren.Current.Value;
                    }
                    else if (String.Compare(xpnCurrentChildren.Current.Name, "ID") == 0) //TreeId bzw Id des Elements
                    {
                        dbEntry.strID = xpnCurrentChildren.Current.Value;
                    }
                }

                // Same colon split as in SPPDictionaryErzeugen.
                int nPos = dbEntry.strType.IndexOf(':');
                if (nPos == -1)
                {
                    dbEntry.strSubType = "";
                }
                else
                {
                    dbEntry.strSubType = dbEntry.strType.Substring(nPos + 1);
                    dbEntry.strType = dbEntry.strType.Substring(0, nPos);
                }
                /* Achtung bei doppelten SPP-IDs wird eine exception bzw. ein Programmabsturz geworfen!!!*/
                dicResult.Add(dbEntry.strSPP_ID, dbEntry);
            }
            // Returned to UpdateAfterUpload_200, which passes it to AltesReglerAbbildGenerieren
            // when a file in the old layout is loaded.
            return dicResult;
        }

        /// <summary>
        /// Handler for a plant selection. It reads the common data, applies the preset for a newly
        /// chosen plant, recalculates the configuration objects and writes every block back through
        /// one CDataManager cursor. The Update calls share that cursor and run in a fixed order,
        /// which the layout of a_data has to match.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            try
            {
                String sUserLevelDBG = String.Format("{0:d}", CGlobals.g_iUserLevel);

                CDataManager DataManager = new CDataManager(a_data);
                CObject5579_210 o5579_210 = new CObject5579_210();
                // The database user level is set before ExtractCommonData; it is later replaced by
                // the level read from the data, just before UpdateTreeItems.
                o5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                o5579_210.ExtractCommonData( ref DataManager);


                // Presets run only when the plant number differs from the previous one.
                // Re-selecting the same plant keeps any values the user edited.
                if (o5579_210.conf.anlagen_nummer_intern != o5579_210.conf.anlagen_nummer_vorherige)
                {
                    // Plant numbers from 10 to 119 that have a preset method; any other number is
                    // only traced, divided by 10, so 17 is logged as 1.70 with the current
                    // culture's decimal sign.
                    switch (o5579_210.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            o5579_210.anlagen_vorgabe_10();
                            break;
                        case 11:
                            o5579_210.anlagen_vorgabe_11();
                            break;
                        case 12:
                            o5579_210.anlagen_vorgabe_12();
                            break;
                        case 13:
                            o5579_210.anlagen_vorgabe_13();
                            break;
                        case 15:
                            o5579_210.anlagen_vorgabe_15();
                            break;
                        case 16:
                            o5579_210.anlagen_vorgabe_16();
                            break;
                        case 19:
                            o5579_210.anlagen_vorgabe_19();
                            break;
                        case 20:
                            o5579_210.anlagen_vorgabe_20();
                            break;
                        case 21:
                            o5579_210.anlagen_vorgabe_21();
                            break;
                        case 22:
                            o5579_210.anlagen_vorgabe_22();
                            break;
                        case 23:
                            o5579_210.anlagen_vorgabe_23();
                            break;
                        case 30:
                            o5579_210.anlagen_vorgabe_30();
                            break;
                        case 31:
                            o5579_210.anlagen_vorgabe_31();
                            break;
                        case 32:
                            o5579_210.anlagen_vorgabe_32();
                            break;
                        case 33:
                            o5579_210.anlagen_vorgabe_33();
                            break;
                        case 35:
                            o5579_210.anlagen_vorgabe_35();
                            break;
                        case 40:
                            o5579_210.anlagen_vorgabe_40();
                            break;
                        case 41:
                            o5579_210.anlagen_vorgabe_41();
                            break;
                        case 45:
                            o5579_210.anlagen_vorgabe_45();
                            break;
                        case 100:
                            o5579_210.anlagen_vorgabe_100();
                            break;
                        case 101:
                            o5579_210.anlagen_vorgabe_101();
                            break;
                        case 110:
                            o5579_210.anlagen_vorgabe_110();
                            break;
                        case 111:
                            o5579_210.anlagen_vorgabe_111();
                            break;
                        case 112:
                            o5579_210.anlagen_vorgabe_112();
                            break;
                        case 116:
                            o5579_210.anlagen_vorgabe_116();
                            break;
                        case 119:
                            o5579_210.anlagen_vorgabe_119();
                            break;
                        default:
                            Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", (double)(o5579_210.conf.anlagen_nummer_intern) / 10.0));
                            break;
                    }
                }
                
                // SetzeAnlagenFunktionsweise runs only in this handler; PostReadAnlage_200 goes
                // straight to setup_co_daten.
                o5579_210.SetzeAnlagenFunktionsweise();
                
                // setup_co_daten and setup_pa_daten work on the values the preset has just set, so
                // they must come after it.
                o5579_210.setup_co_daten();
                
                o5579_210.setup_pa_daten();

                
                o5579_210.UpdateCommonData(ref DataManager);

                // Die Felder sind auf 2 Bereiche verteilt, deshalb werden die Werte in den zweiten Bereich kopiert
                for (int l = 0; l < 166; l++)
                {
                    // Each pass reads one item, jumps 165 further, writes the text there and steps
                    // back 166, which leaves the cursor one past where the pass began. The 166
                    // passes thus copy 166 consecutive items onto the items 166 positions further
                    // on.
                    string s = DataManager.ExtractString();
                    DataManager.MoveIterator(165);
                    DataManager.AddString(s, 0, 2);
                    DataManager.MoveIterator(-166);

                }

                o5579_210.UpdateConfData(ref DataManager);

                for (int l = 0; l < 90; l++)
                {
                    // Same scheme with a stride of 90: 90 consecutive items are copied to the
                    // items 90 positions further on.
                    string s = DataManager.ExtractString();
                    DataManager.MoveIterator(89);
                    DataManager.AddString(s, 0, 2);
                    DataManager.MoveIterator(-90);
                }

                 

                // The parameter blocks and then the sensor block follow the configuration block on
                // the same cursor, in this order.
                o5579_210.UpdatePA1Data(ref DataManager);

                o5579_210.UpdatePA2Data(ref DataManager);

                o5579_210.UpdatePA4Data(ref DataManager);

                o5579_210.UpdatePA5Data(ref DataManager);

                o5579_210.UpdateFuehlerData(ref DataManager);
				
				
				// The item after the sensor block holds a user level, which replaces the database
				// level for UpdateTreeItems.
				o5579_210.m_iUserLevel = DataManager.ExtractInt();
				
                o5579_210.UpdateTreeItems(ref DataManager);
            }
            catch (Exception e)
            {
                // Any exception is only traced and the handler still returns true; items written
                // before the exception keep their new values.
                Trace.WriteLine(e.Message);
            }

            return true;
        }

        /// <summary>
        /// Same flow as Set_Anlage_200 but run after a read. It has no SetzeAnlagenFunktionsweise
        /// step, no copying between the two data areas and no exception handler, so exceptions
        /// reach the caller.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            String sUserLevelDBG = String.Format("{0}", CGlobals.g_iUserLevel);

            CDataManager DataManager = new CDataManager(a_data);
            CObject5579_210 o5579_210 = new CObject5579_210();


            o5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            o5579_210.ExtractCommonData( ref DataManager);


            // As in Set_Anlage_200, presets apply only when the plant number differs from the
            // previous one.
            if (o5579_210.conf.anlagen_nummer_intern != o5579_210.conf.anlagen_nummer_vorherige)
            {
                switch (o5579_210.conf.anlagen_nummer_intern)
                {
                    case 10:
                        o5579_210.anlagen_vorgabe_10();
                        break;
                    case 11:
                        o5579_210.anlagen_vorgabe_11();
                        break;
                    case 12:
                        o5579_210.anlagen_vorgabe_12();
                        break;
                    case 13:
                        o5579_210.anlagen_vorgabe_13();
                        break;
                    case 15:
                        o5579_210.anlagen_vorgabe_15();
                        break;
                    case 16:
                        o5579_210.anlagen_vorgabe_16();
                        break;
                    case 19:
                        o5579_210.anlagen_vorgabe_19();
                        break;
                    case 20:
                        o5579_210.anlagen_vorgabe_20();
                        break;
                    case 21:
                        o5579_210.anlagen_vorgabe_21();
                        break;
                    case 22:
                        o5579_210.anlagen_vorgabe_22();
                        break;
                    case 23:
                        o5579_210.anlagen_vorgabe_23();
                        break;
                    case 30:
                        o5579_210.anlagen_vorgabe_30();
                        break;
                    case 31:
                        o5579_210.anlagen_vorgabe_31();
                        break;
                    case 32:
                        o5579_210.anlagen_vorgabe_32();
                        break;
                    case 33:
                        o5579_210.anlagen_vorgabe_33();
                        break;
                    case 35:
                        o5579_210.anlagen_vorgabe_35();
                        break;
                    case 40:
                        o5579_210.anlagen_vorgabe_40();
                        break;
                    case 41:
                        o5579_210.anlagen_vorgabe_41();
                        break;
                    case 45:
                        o5579_210.anlagen_vorgabe_45();
                        break;
                    case 100:
                        o5579_210.anlagen_vorgabe_100();
                        break;
                    case 101:
                        o5579_210.anlagen_vorgabe_101();
                        break;
                    case 110:
                        o5579_210.anlagen_vorgabe_110();
                        break;
                    case 111:
                        o5579_210.anlagen_vorgabe_111();
                        break;
                    case 112:
                        o5579_210.anlagen_vorgabe_112();
                        break;
                    case 116:
                        o5579_210.anlagen_vorgabe_116();
                        break;
                    case 119:
                        o5579_210.anlagen_vorgabe_119();
                        break;
                    default:
                        Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", (double)(o5579_210.conf.anlagen_nummer_intern) / 10.0));
                        break;
                }
            }

            o5579_210.setup_co_daten();

            o5579_210.setup_pa_daten();

            
            o5579_210.UpdateCommonData(ref DataManager);

            o5579_210.UpdateConfData(ref DataManager);         

            o5579_210.UpdatePA1Data(ref DataManager);

            o5579_210.UpdatePA2Data(ref DataManager);

            o5579_210.UpdatePA4Data(ref DataManager);

            o5579_210.UpdatePA5Data(ref DataManager);

            o5579_210.UpdateFuehlerData(ref DataManager);


            // The level read from the data is replaced at once by the database level, so
            // UpdateTreeItems here works with the database level, unlike Set_Anlage_200. The read
            // still moves the cursor past that item.
            o5579_210.m_iUserLevel = DataManager.ExtractInt();


            o5579_210.m_iUserLevel = o5579_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            o5579_210.UpdateTreeItems(ref DataManager);
            return true;
        }


        /// <summary>
        /// Registered on the database's languageChangedEvent by UpdateAfterUpload_200. The sender
        /// must be an IBaseDatabase, since the cast throws otherwise.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            // Reloads the language file from the module directory stored on the database, in the
            // database's new language.
            CMain.setLanguageFile((db.getAdditionalValue("ModuleDirectory")).ToString(), db.language);
        }

         /// <summary>
        /// Erzeugt das komprimierte Komplettabbild des Reglers und legt es im Parameter 9999 ab.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="Ist5575_8"></param>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data,int Ist5575_8)
        {
            // The tree is turned into an image, locks are applied and written back to the tree,
            // and only then is the image compressed, so parameter 9999 and the tree hold the same
            // values.
            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);


            // Ist5575_8 is passed through to RENVOTIX unchanged; callers pass
            // CMain.Ist5575_8(a_applicationInfo).
            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild,Ist5575_8);   

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            AppDatenaustausch.CompleteAbbildHeader CompleteAbbildHeaderImport = new AppDatenaustausch.CompleteAbbildHeader();
            CompleteAbbildHeaderImport.type = 5575;
            // Firmware version from parameter 2, cast to ushort, so only its low 16 bits are kept.
            CompleteAbbildHeaderImport.fwVersion = (ushort)((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
            CompleteAbbildHeaderImport.hwVersion = 0;                                                                                                                       //nicht benötigt, wird ignoriert
            // Only the low 16 bits of the serial number from parameter 3 are stored; serialHi is
            // always 0.
            CompleteAbbildHeaderImport.serialLo = (ushort)((ITreeItem)a_data[0].database.currentParameterTable.parameters[3]).intValue;  
            CompleteAbbildHeaderImport.serialHi = 0;

            ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(stReglerAbbild.aDatentraegerabbild, CompleteAbbildHeaderImport); // Speicherabbild im Custom-Abbild-Feld 9999
        }

        /// <summary>
        /// Central handler after an upload. After the common checks it takes one path per
        /// TTV4Action: NEW saves a cold-start image, Start registers events and imports a
        /// cold-start image offline, Read checks a device image for version conversion,
        /// ReadMemoryModule patches sensor values, LoadFile runs in two passes, and any other
        /// action recalculates locks offline. Every path that does not return early ends by
        /// refreshing parameter 9999.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
           
            // Taken before any change, so the modified flag raised by this automatic recalculation
            // can be cleared at the end when the document was unmodified before.
            bool applicationIsModified = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();
            
            // LoadFile works in this directory, so it is created here when absent.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            bool bIstGelandet = false;
       
            // m_dbSPPTabelle is built on first use. Nearly every path below passes it to
            // RENVOTIXAnbindung.
            if (null == m_dbSPPTabelle)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            try
            {

                Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));
                // The action of the running operation selects the branch below.
                IOperatingMode myMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                TTV4Action myAction = myMode.getAction();

                Trace.WriteLine(String.Format("ccccc {0}", myAction));

                IApplicationRemoteControl myRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                // Used by the Start branch and the final else branch to pick the offline path.
                bool isOnlineMode = myRemote.isOnlineMode;


                // Looks for parameter id 6, but the invalid test reads the flags of a_data[0], not
                // of that item. The loop stops at the first id 6 item once a_data[0] is flagged
                // invalid.
                foreach (var item in a_data)
                {
                    if(item is IBaseParameter)
                    {
                        if((item as IBaseParameter).id == 6)
                        {
                            if (((a_data[0].parameterFlags)&(TParameterFlags.FlagInvalid)) ==(TParameterFlags.FlagInvalid))
                            {
                                // Plant values listed in CMain.Anlagen5575_8 keep their value and
                                // set parameter 8 to 1; any other value is reset to plant "10" and
                                // the image is rebuilt for it by Anlage_Aendern.
                                if (CMain.Anlagen5575_8.Contains(item.intValue))//SM kann für die 5575.8 Anlagen >= 10 benutzen
                                {    
                                    ITreeItem item_137_Availability = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];
                                    item_137_Availability.intValue = 1;
                                }
                                else
                                {                                                                          
                                    item.Value = "10";
                                    Anlage_Aendern(a_data, a_applicationInfo, a_delayedOperation);
                                }

                                break;
                            }
                        }
                    }
                }



                if (myAction == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null; // Beim Programmstart darf noch keine Konvertierung vom alten Offline-Abbild zum aktuellen Decoder durchgeführt werden

                    // A cold-start image is computed and handed to
                    // KaltstartabbildAustausch.Speichern; the tree is not changed on this path.
                    RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                    RENVOTIX_250.RENVOTIXReglerKaltstart(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(stReglerAbbild.aDatentraegerabbild);

                }

                if (myAction == TTV4Action.Start) // Parameter werden aktuell vom Bild geladen
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);
                    
                    bool Offlinemodus = false;
                    

                    // If reading a_data[0] throws, for example on an empty list, the handler
                    // returns true at once and skips everything after it, including parameter 9999
                    // and the modified-flag reset.
                    try
                    {
                        if(a_data[0].communicationItem != null)
                        {
                            Offlinemodus = false;
                        }
                    }

                    catch(Exception)
                    {
                        Offlinemodus = true;
                        return true;
                    }

                    // Offline: the tree takes the cold-start values and the AA input list is
                    // refreshed from that image.
                    if (!isOnlineMode)
                    {
                        bIstGelandet = true;

                        RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_250.RENVOTIXReglerKaltstart(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));                              
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);

                        stReglerAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                    }
                }
                else if ((myAction == TTV4Action.Read || myAction == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    // One-shot request: cleared here, so only the first Read or All pass after a
                    // whole-device read command runs this branch.
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                    // Reads the image that another program left in the file;
                    // DatenabbildVonDateiAuslesen sets the status rules.
                    SpeicherabbildRegler stSpeicherabbild = DatenabbildVonDateiAuslesen();

                    int EEversion = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;

                    if(stSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK && EEversion < 132) //Ist das Gerät kleiner 132, dann ergibt die Konvertierung sonst ein falsches Ergebnis
                    {
                        stSpeicherabbild.anSpeicherabbild[1578] = 131; //Die Versionsnummer.
                    }

                    // For any status other than AllesOK this array is null; the failure branch
                    // below replaces the whole Reglerabbild before it is used.
                    stReglerAbbild.aDatentraegerabbild = stSpeicherabbild.anSpeicherabbild;

                    if (stSpeicherabbild.enStatus == StatusAbbildAuslesen.AllesOK) // Abbilddaten Deserialisiert und ohne Fehler
                    {

                        // A direct-connection image is used as it was read; the patching below
                        // applies only to memory-module images.
                        if (stSpeicherabbild.nAbbildTyp == TypDatenabbild.Direktverbindung) // Reglerabbild von Direktverbindung wurde nicht im Modul gespeichert
                        {

                        }
                        else
                        {
                            // Cold-start image that supplies every area a memory-module image must
                            // not override.
                            RENVOTIXAnbindung.Reglerabbild stPlatzhalterAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_250.RENVOTIXReglerKaltstart(ref stPlatzhalterAbbild, CMain.Ist5575_8(a_applicationInfo));

                            // Bytes in the 512 to 749 window that are kept from the module image;
                            // every other byte of that window is taken from the cold-start image.
                            List<int> anZuKopierendeAdressen = new List<int>() { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };

                            // i runs from 0 to 237, that is addresses 512 to 749. For i = 0
                            // address 512 is replaced; for i = 1 address 513 is kept because it is
                            // listed.
                            for (int i = 0; i < 238; i++)
                            {
                                int iAdressVersatz = 512;
                                if (anZuKopierendeAdressen.Contains(i + iAdressVersatz) == false)
                                {
                                    stReglerAbbild.aDatentraegerabbild[i + iAdressVersatz] = stPlatzhalterAbbild.aDatentraegerabbild[i + iAdressVersatz];
                                }
                            }

                            if (stSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulGross) // von Speichermodul wurde Kompaktabbild gelesen
                            {

                            }
                            // Small module images also take bytes 2048 to 2199, 152 bytes, from
                            // the cold-start image.
                            if (stSpeicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein) // von Speichermodul wurde Komplett-Abbild gelesen
                            {
                                // FB_STARTADRESSE an FB_ENDADRESSE Slavenummer, Funktionsbausteinparameter unverändert lassen
                                Buffer.BlockCopy(stPlatzhalterAbbild.aDatentraegerabbild, 2048, stReglerAbbild.aDatentraegerabbild, 2048, 152);
                            }
                            // va,ap,tar,dat unverändert lassen wie im Plathalter, da nicht im Betrieb geändert!
                            Buffer.BlockCopy(stPlatzhalterAbbild.aDatentraegerabbild, 2200, stReglerAbbild.aDatentraegerabbild, 2200, 1896);

                            // Bytes 2200 to 4095 (1896 bytes) have just been taken from the
                            // cold-start image for both module types, and the patched image is
                            // imported into the tree before the conversion.
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
                        }
                        RENVOTIXAnbindung.Reglerabbild stKonvertiertesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        // stKonvertiertesAbbild shares the array with stReglerAbbild, so
                        // RENVOTIXVersionskonvertierung works on the same bytes that
                        // AbbilderVergleichen then compares against itself.
                        stKonvertiertesAbbild.aDatentraegerabbild = stReglerAbbild.aDatentraegerabbild;
                        // Converts in place for the device type; the comparison that follows
                        // records the differing bytes in m_dKonvertierungen and writes them to its
                        // file.
                        RENVOTIX_250.RENVOTIXVersionskonvertierung(ref stKonvertiertesAbbild, CMain.Ist5575_8(a_applicationInfo));
                        
                        if(!AbbilderVergleichen(stReglerAbbild.aDatentraegerabbild, stKonvertiertesAbbild.aDatentraegerabbild))
                        {
                            // The default value of parameter 2 is the version this module expects.
                            ITreeItem i16Geraeteversion = a_data[0].database.currentParameterTable.parameters[2];


                            string sModulGeraeteversionInt = i16Geraeteversion.defaultValue;
                            
                            // Example: default "250" becomes "2.50"; the en-US culture always
                            // gives a point as separator.
                            sModulGeraeteversionInt = (Int32.Parse(sModulGeraeteversionInt) / 100.0).ToString("F2", new System.Globalization.CultureInfo("en-US"));

                            string sBoxTitel = "";
                            string sBoxMessage = "";
                            string sBoxYesButton = "";
                            string sBoxNoButton = "";

                            CWPFLanguageResourceManager LangResMan = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                            sBoxTitel = LangResMan.getString("strVersionConversionCompatible");
                            sBoxMessage = LangResMan.getString("strVersionConversionCompatibleDesc");
                            sBoxYesButton = LangResMan.getString("strVersionConvertButton");
                            sBoxNoButton = LangResMan.getString("strCancelButton");


                            // Reads the two bytes at 1578 as one UInt16 in machine byte order; on
                            // a little-endian machine bytes 0x83 and 0x00 give 131, shown as
                            // "1.31".
                            string sDeviceVersion = (BitConverter.ToUInt16(stReglerAbbild.aDatentraegerabbild, 1578) / 100.0).ToString("F2", new System.Globalization.CultureInfo("en-US"));

                            bool bDoConversion = false;

                            // When CMain.SameDecade reports a mismatch the user is asked, and only
                            // the first button, which returns OK, converts. Otherwise conversion
                            // runs exactly when the two versions are not equal.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(stReglerAbbild.aDatentraegerabbild, 1578), Int32.Parse(i16Geraeteversion.defaultValue))) //1x konvertieren reicht
                            {
                                bDoConversion = true;

                                if (IXRIRIO.CommonWPFControls.CMessageBox.Show(sBoxTitel, sBoxMessage.Replace("$DEVICEVERSION$", sDeviceVersion).Replace("$MODULVERSION$", sModulGeraeteversionInt), a_applicationInfo.applicationTitle,
                                    new string[] { sBoxYesButton, sBoxNoButton }, CommonWPFControls.MessageBoxIcon.Question, CommonWPFControls.MessageBoxDefaultButton.Button1, null) != CommonWPFControls.MessageBoxResultEx.OK)
                                {
                                    bDoConversion = false;
                                }
                            }

                            else
                                {
                                    bDoConversion = (BitConverter.ToUInt16(stReglerAbbild.aDatentraegerabbild, 1578) == Int32.Parse(i16Geraeteversion.defaultValue)) ? false : true; //Überschneidung
                                }

                            if (bDoConversion)
                            {
                                // From here the converted bytes are locked and imported, and the
                                // flag makes the general lock step below skip once.
                                stReglerAbbild.aDatentraegerabbild = stKonvertiertesAbbild.aDatentraegerabbild;
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);

                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                    }
                    else // Abbilddaten Deserialisierung abgebrochen
                    {
                        // The image could not be read: an empty Reglerabbild is used instead and
                        // the user is told that the consistency check is impossible.
                        stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager LangResMan = new CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                        
                        string sAbbruch = "";
                        string sYes = LangResMan.getString("strVersionConvertButton");
                        
                        Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref sAbbruch);
                        
                        IXRIRIO.CommonWPFControls.CMessageBox.Show(sAbbruch, sYes, CommonWPFControls.MessageBoxButtons.OK);

                        // Records that no online conversion is to be applied.
                        m_bConversionOnline = false;

                    }

                    // Runs unless a conversion above has already imported a locked image; in that
                    // case the flag is only reset for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

                        RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }

                    // Every parameter flagged invalid, for example after a read error, falls back
                    // to its default value.
                    SanityCheckGeraetAusgelesen(a_data);

                }
                else if (myAction == TTV4Action.ReadMemoryModule) //Während dem Upload werden Parameter im TV4View geändert, diese werden vom Bild hoch intepretiert!
                {
                    // Memory-module upload: the six listed communication items are patched before
                    // the sanity check. An exception on any item is ignored and the loop moves on
                    // to the next one.
                    foreach (var item in  a_data)
                    {
                        try
                        {
                            if(item is IBaseParameter)
                            {
                                if(item.communicationItem == "178" ||
                                   item.communicationItem == "181" ||
                                   item.communicationItem == "184" ||
                                   item.communicationItem == "361" ||
                                   item.communicationItem == "364" ||
                                   item.communicationItem == "367")
                                {
                                    if (item.Value == "0") item.Value = "2"; //Draht geknickt bzw nicht angesteckt
                                }
                            }
                        }

                        catch(Exception)
                        {
                        }
                    }
                    // Invalid-flagged values then fall back to their defaults, as in the Read
                    // branch.
                    SanityCheckGeraetAusgelesen(a_data);

                }
                else if (myAction == TTV4Action.LoadFile) // Einlesen einer .TRO-File
                {

                    // First LoadFile pass, before the file's values arrive: it marks the indicator
                    // and suppresses the lock step of this pass.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;

                        foreach (var item in a_data)
                        {
                            // Only the first item with this name is set.
                            if (item.name == "NEUEVERSION432INDIKATOR")
                            {
                                item.Value = "10"; //10 = Flag Datei ist im Format 432
                                break;
                            }
                        }



                        // The next LoadFile call takes the else branch.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // Second pass: both flags are reset, so the next load starts again with
                        // the first pass and locks are recalculated unless a branch below imports
                        // an image itself.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;

                        ProcessedLoadedFile loadedFile = LoadFile.LoadProcessedFile();
                        List<string> tIdList = LoadFile.GetIdListOfLoadedFile(loadedFile);


                        // The file carries only the compressed complete image, so the tree is
                        // rebuilt from parameter 9999 alone.
                        if ((tIdList.Count == 1) && (tIdList[0] == "9999")) //Prozessbild-Laden nur wenn genau eine 9999 dabei ist
                        {
                            // If the parameter table has no 9999, nothing happens here and the
                            // flag stays true, so the general lock step runs on the tree.
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string f = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value;

                                Byte[] ImportSpeicherAbbild = IXRIRIO.GalvaVio.AppDatenaustausch.GetAbbildFromCompressedString(f);

                                RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                                // Copies the decoded bytes from index 0; bytes past the decoded
                                // length keep the values of the new Reglerabbild.
                                Buffer.BlockCopy(ImportSpeicherAbbild, 0, stReglerAbbild.aDatentraegerabbild, 0, ImportSpeicherAbbild.Length);


                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {
                            // A value of "10" here selects the old-layout branch below; the
                            // indicator is then reset to its default either way.
                            foreach (var item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10") //Die Flag im Baum wird gesetzt wenn die Datei im Format432 ist.
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }

                                    item.Value = item.defaultValue; //setze auf kleiner 400 um ein erneutes konvertieren zu verhindern
                                    break;
                                }
                            }


                            if (m_bGeladeneDateiFormat422) //Im Format 422 geladen, also hat das Bild die 432 Farben der TV4View fehlerhaft ins 4.22 Abbild geschrieben
                            {
                                // Ids the user changed in the loaded file; the groups that contain
                                // them are left alone below.
                                List<string> lEditedItems = LoadFile.GetListOfEditedItems(loadedFile);

                                RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);


                                Dictionary<string, DB_ENTRY> dbOldKTSPP = null;
                                List<CommonFunctions.ParameterEntry> PARAMETERLISTE = null;

                                // From version 200 the fixed old KTSPP and tree tables in the
                                // module directory are used; older versions get tables built for
                                // the file's own database and version. Int32.Parse throws on a
                                // non-numeric version.
                                if (Int32.Parse(loadedFile.version) >= 200) // verhindert das 190 Brainfiles nochmals umgerechnet werden im Falle der 4.22
                                {
                                    dbOldKTSPP = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    PARAMETERLISTE = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {

                                    dbOldKTSPP = CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), loadedFile.database, loadedFile.version);
                                    PARAMETERLISTE = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, loadedFile);
                                }

                                //Beginn Positionsparameter verriegeln gelicher verriegelungen aufheben----------------------------------
                                List<string> m_anConsistentKKEntries = new List<string>();

                                // Groups PARAMETERLISTE indices by communication item with every
                                // '&' removed: entries "&120" at index 4 and at index 9 give key
                                // "120" with the list {4, 9}. Items without '&' take no part.
                                Dictionary<string, List<int>> m_dicPositionsParameterWerte = new Dictionary<string, List<int>>();

                                for (int q = 0; q < PARAMETERLISTE.Count; q++)
                                {
                                    if (PARAMETERLISTE[q].communicationItem.Contains('&'))
                                    {
                                        string keyfilter = PARAMETERLISTE[q].communicationItem.Replace("&", "");

                                        if (!m_anConsistentKKEntries.Contains(keyfilter))
                                        {
                                            List<int> lister = new List<int>() { };
                                            lister.Add(q);
                                            m_anConsistentKKEntries.Add(keyfilter);
                                            m_dicPositionsParameterWerte.Add(keyfilter, lister);
                                        }
                                        else
                                        {
                                            m_dicPositionsParameterWerte[keyfilter].Add(q);
                                        }
                                    }
                                }

                                foreach (KeyValuePair<string, List<int>> actualKeyValuePair in m_dicPositionsParameterWerte)
                                {
                                    // Keys found in either FLAGVAR list are not touched.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(actualKeyValuePair.Key) //Ausnahme FLAGVAR aufheben, diese wird nicht mehr verriegelt
                                        && !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(actualKeyValuePair.Key))
                                    {
                                        // If the user edited any member of the group, the group
                                        // keeps its loaded values.
                                        bool bEintragUeberschreiben = false;
                                        for (int i = 0; i < actualKeyValuePair.Value.Count; i++)
                                        {
                                            if (lEditedItems.Contains(PARAMETERLISTE[actualKeyValuePair.Value[i]].Id)) //Gesuchtes item
                                            {
                                                bEintragUeberschreiben = true;
                                                break;
                                            }
                                        }

                                        if (!bEintragUeberschreiben)
                                        {
                                            // Compares neighbouring members in the current
                                            // parameter table, and one difference ends the check.
                                            // Example: members with ids 300 and 301 both at "2"
                                            // and parameter 120 at "0" set parameter 120 to "2".
                                            // The key and every member Id must parse as int and
                                            // exist in the table.
                                            bool bAlleSindGleich = true;
                                            for (int i = 0; i < actualKeyValuePair.Value.Count - 1; i++)
                                            {
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(PARAMETERLISTE[actualKeyValuePair.Value[i]].Id)]).Value
                                                    != ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(PARAMETERLISTE[actualKeyValuePair.Value[i + 1]].Id)]).Value)
                                                {
                                                    bAlleSindGleich = false;
                                                    break;
                                                }
                                            }

                                            if (bAlleSindGleich)
                                            {
                                                if (((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(actualKeyValuePair.Key)]).Value
                                                    != ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(PARAMETERLISTE[actualKeyValuePair.Value[0]].Id)]).Value)
                                                {
                                                    ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(actualKeyValuePair.Key)]).Value
                                                        = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[Int32.Parse(PARAMETERLISTE[actualKeyValuePair.Value[0]].Id)]).Value;

                                                }
                                            }
                                        }
                                    }
                                }
                                //Ende Positionsparameter verriegeln gelicher verriegelungen aufheben----------------------------------


                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, PARAMETERLISTE, lEditedItems, stReglerAbbild, dbOldKTSPP);

                                //Die Version muss vor der Konvertierung von 4.22 auf 5.4 gesetzt sein
                                if (Int32.Parse(loadedFile.version) < 200)
                                {
                                    // Files older than 200 need the firmware version written into
                                    // the image first, because RENVOTIXVersionskonvertierung works from
                                    // the version stored in the image.
                                    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref stReglerAbbild, loadedFile);

                                    RENVOTIX_250.RENVOTIXVersionskonvertierung(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                                }

                                // Locks and the import finish the old-layout branch, and the flag
                                // stops the general step below from recomputing from the tree.
                                RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // General step for a normal load, also reached when the 9999 or old-layout
                        // branch did not run: tree to image, locks, back to the tree, then the AA
                        // input list.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

                            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);

                            stReglerAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                        }

                        SanityCheckGeraetAusgelesen(a_data);

                    }
                }
                else
                {
                    // Any other action: online mode changes nothing here; offline, locks are
                    // recalculated unless a handler has just done so.
                    if (!isOnlineMode)
                    {
                        if (m_bVerriegelungenBerechnen) //Excel-Input  oder Verriegelungenflag
                        {
                            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

                            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true; //kommt vom Reset auf Default, da funzts nicht!
                        }
                    }
                }

                //Komplettabbild im Parameter 9999 aktualisieren
                ErzeugeKomplettesAbbildFuerID9999(a_data,CMain.Ist5575_8(a_applicationInfo));

                //Wir brauchen für einige Probleme, die wegen der fehlenden Sprache auftreten einen Hook, damit ein reload der Sprachdatei passiert.
                if (Globals.g_strLangCode == string.Empty)
                {
                    // Stored before the language file is set, for code that reads the global
                    // application info.
                    Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString(), a_applicationInfo.language);
                    try
                    {
                        // Subscribes languageChangedEventHandler so later language switches reload
                        // the file; a failure is shown with its stack trace.
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }

                // Global marker, set at the end of each pass that gets this far.
                CGlobals.g_bUpdatingAfterUploading = true;

            }
            catch (Exception ex)
            {
                throw ex;
            }

            // If the document was unmodified before this call and is modified now, the change came
            // from this recalculation, so the flag is cleared.
            if (!applicationIsModified && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();

            return true;
        }

        /// <summary>
        /// Used after reads and loads so that values marked invalid do not stay in the tree.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (var item in a_data)
            {
                if (item is IBaseParameter)
                {
                    if (((item.parameterFlags & TParameterFlags.FlagInvalid) == TParameterFlags.FlagInvalid)) // Schutz vor Fehlern Drahtbruch,...
                    {
                        item.Value = item.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Fragt vor dem Download nach und bereitet die Daten für das Gerät auf
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // Asks for confirmation first; any answer other than OK returns false before the data
            // is prepared.
            String str = "";
            Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref str);

            bool iResult;
            iResult = (StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(str, "", a_applicationInfo.applicationTitle,
                ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.OK);
            int iRes;
            // iRes only mirrors the answer: 0 for OK, 1 otherwise.
            if (iResult)
                iRes = 0;
            else
                iRes = 1;

            if (iRes == 1)
                return false;

            bool newDevicePar = true;       // ti CE-552/555-520-A: WW-Strings für Mischer (Pumpe oder Ventil)
            int i;
            // Only the first nine entries are used.
            float[] Pa = new float[128];

            CDataManager m_DataManager = new CDataManager(a_data);
            CObject5579_210 m_Obj5579 = new CObject5579_210();
            m_Obj5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            // The offsets used below all count from where ExtractCommonData leaves the cursor.
            m_Obj5579.ExtractCommonData( ref m_DataManager);

            m_Obj5579.setup_co_daten();

            // DHW MIXPUMP and MIXVALVE CONSTRAINT word arr l 2 = MIXER [6;7]
            String sTmp;

            byte[][] color = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // Byte triples go into the hex text in this order, with CO3 last; PostEditFBArray_210
            // parses them back in the same order.
            int[] cInfo =
			{
                CGlobals.CO1,
				CGlobals.CO2,
				CGlobals.CO4,
				CGlobals.CO5,
				CGlobals.CO6,
				CGlobals.CO7,
				CGlobals.CO8,
				CGlobals.CO3
			};

            for (i = 0; i < 8; i++)
            {
                Array.Copy(m_Obj5579.conf.info[cInfo[i]], color[i], 3);
            }

            sTmp = string.Empty;

            // 24 bytes give 48 hex digits, three bytes per controller; for example bytes 0x01,
            // 0xA0, 0x00 give "01A000".
            for (i = 0; i < 24; i++)
            {
                String hexByte = string.Empty;
                hexByte = String.Format("{0:X2}", color[i / 3][i % 3]);

                sTmp += hexByte;
            }

            // The text goes to the item three places before the cursor.
            m_DataManager.MoveIterator(-3);
            m_DataManager.AddString(sTmp, 2, 0);


            sTmp = string.Empty;


            // CO9's three bytes are turned into a six-digit text of their own; with i below 3,
            // color[i / 3][i % 3] is color[0][i].
            Array.Copy(m_Obj5579.conf.info[CGlobals.CO9], color[0], 3);

            for (i = 0; i < 3; i++)
            {
                String hexByte = string.Empty;
                hexByte = String.Format("{0:X2}", color[i / 3][i % 3]);
                sTmp += hexByte;
            }

            m_DataManager.AddString(sTmp, 2, 0);
            m_DataManager.MoveIterator(1);
            // One item is skipped and the next one gets the value 1.
            m_DataManager.AddString(1, 2, 0);         // Program start   Programm-Start Variablen  read, but not effect.

            // Flow rate constraints and limitations
            // flow rate various for mixpump and mixvalve

            newDevicePar = m_Obj5579.WWmitMischer();

            System.Diagnostics.Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", newDevicePar.ToString());

            int total = 0;


            // With a mixer (WWmitMischer true) the nine values are taken from offset 18, otherwise
            // from offset 9, and copied to offsets 0 to 8 of this block; moving back by total plus
            // 9 returns to offset 0.
            if (newDevicePar)
            {
                m_DataManager.MoveIterator(18);
                total = 18;
            }
            else
            {
                m_DataManager.MoveIterator(9);
                total = 9;
            }
            for (i = 0; i < 9; i++)
            {
                Pa[i] = (float)m_DataManager.ExtractFloat();

            }

            m_DataManager.MoveIterator(-total - 9);

            for (i = 0; i < 9; i++)
            {
                m_DataManager.AddString(Pa[i], 2, 0);

            }

            // The cursor now stands 27 items past the block start; call this F. All flow-rate
            // offsets below count from F, and every step ends back at F.
            m_DataManager.MoveIterator(18);

            bool CO5FB10, CO5FB11, CO5FB13, CO6FB11, CO6FB12;

            CO5FB10 = m_Obj5579.GetInfo(CGlobals.CO5, 10);
            CO5FB11 = m_Obj5579.GetInfo(CGlobals.CO5, 11);
            CO5FB13 = m_Obj5579.GetInfo(CGlobals.CO5, 13);
            CO6FB11 = m_Obj5579.GetInfo(CGlobals.CO6, 11);
            CO6FB12 = m_Obj5579.GetInfo(CGlobals.CO6, 12);

            // CO5 block 10 gathers F to F+3 into Pa[0..3]; if it is not set, CO6 block 12 gathers
            // F+16 to F+19 instead.
            if (CO5FB10)
            {
                for (i = 0; i < 4; i++) Pa[i] = (float)m_DataManager.ExtractFloat();

                m_DataManager.MoveIterator(-4);
            }
            else if (CO6FB12)
            {
                m_DataManager.MoveIterator(16);
                for (i = 0; i < 4; i++) Pa[i] = (float)m_DataManager.ExtractFloat();

                m_DataManager.MoveIterator(-20);
            }

            // CO5 block 11 gathers F+4 to F+7 into Pa[4..7], and with CO5 block 13 also F+8 to
            // F+11 into Pa[0..3], replacing what was read before. If block 11 is not set, CO6
            // block 11 gathers F+12 to F+15 into Pa[4..7].
            if (CO5FB11)
            {
                m_DataManager.MoveIterator(4);
                for (i = 0; i < 4; i++) Pa[i + 4] = (float)m_DataManager.ExtractFloat();

                m_DataManager.MoveIterator(-8);

                if (CO5FB13)
                {
                    m_DataManager.MoveIterator(8);
                    for (i = 0; i < 4; i++) Pa[i] = (float)m_DataManager.ExtractFloat();

                    m_DataManager.MoveIterator(-12);
                }
            }
            else if (CO6FB11)
            {
                m_DataManager.MoveIterator(12);
                for (i = 0; i < 4; i++) Pa[i + 4] = (float)m_DataManager.ExtractFloat();

                m_DataManager.MoveIterator(-16);
            }


            // The gathered values go to F+20 to F+23 and to F+24 to F+27, where
            // PostEditFlowRate_200 reads them back. A group that was not gathered keeps its old
            // slot values.
            if (CO5FB10 | CO6FB12 | CO5FB13)
            {
                m_DataManager.MoveIterator(20);
                for (i = 0; i < 4; i++)
                {
                    m_DataManager.AddString(Pa[i], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", i, Pa[i]));
                }

                m_DataManager.MoveIterator(-24);
            }

            if (CO5FB11 | CO6FB11)
            {
                m_DataManager.MoveIterator(24);
                for (i = 0; i < 4; i++)
                {
                    m_DataManager.AddString(Pa[i + 4], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", i, Pa[i + 4]));
                }

                m_DataManager.MoveIterator(-28);
            }

            // The three text items from F+28 on are upper-cased with every 'P' replaced by a
            // comma, so "1p5" becomes "1,5"; each one is written back in place.
            m_DataManager.MoveIterator(28);
            for (i = 0; i < 3; i++)
            {
                sTmp = m_DataManager.ExtractString();
                sTmp = sTmp.ToUpper();
                sTmp = sTmp.Replace('P', ',');
                m_DataManager.MoveIterator(-1);
                m_DataManager.AddString(sTmp, 2, 0);
                Trace.WriteLine(string.Format("PostEditNumber  {0}", sTmp));
            }

            // The next two ints are read; only the low byte of the first is written back over it,
            // so 300 becomes 44. The second value is not written.
            int step1Down = m_DataManager.ExtractInt();
            int step2Down = m_DataManager.ExtractInt();
            int iNum = (byte)step1Down;

            m_DataManager.MoveIterator(-2);
            m_DataManager.AddString(iNum, 2, 0);




            return true;
        }
        /// <summary>
        /// Reads five version ints, copies the SDC version to item 1, and resets item 0 to its
        /// default when the version lies outside the range from minimum to current.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_DataManager = new CDataManager(a_data);
            int m_iSDCVersion;
            int m_iIdent;
            int m_iMinHardVersion;
            int m_iCurrHardVersion;
            int m_iMaxHardVersion;

            m_iSDCVersion = m_DataManager.ExtractInt();
            m_iIdent = m_DataManager.ExtractInt();
            m_iMinHardVersion = m_DataManager.ExtractInt();
            m_iCurrHardVersion = m_DataManager.ExtractInt();
            m_iMaxHardVersion = m_DataManager.ExtractInt();

            m_DataManager.InitIterator();
            m_DataManager.MoveIterator(1);
            // The SDC version is copied into item 1 on every call.
            m_DataManager.AddString(m_iSDCVersion, 2, 0);

            // Adjust hardware version if value is not valid
            if ((m_iSDCVersion < m_iMinHardVersion) || (m_iSDCVersion > m_iCurrHardVersion))
            {
                // Example: minimum 100, current 131 and a read value of 140 fall outside the
                // range, so item 0 gets its default. A default that does not parse gives 0. The
                // maximum is read but not compared.
                Int32.TryParse(a_data[0].defaultValue, out m_iSDCVersion);

                m_DataManager.InitIterator();
                m_DataManager.AddString(m_iSDCVersion, 2, 0);
                return true;
            }

            return true;

        }
        ///<summary>
        /// Übernimmt die Funktionsbausteinbelegung von CO9 aus dem Bitarray und aktualisiert alle Funktionsbausteine
        ///</summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] color = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] oneByte = new char[3];
            CDataManager DataManager = new CDataManager(a_data);
            CObject5579_210 m_Obj5579 = new CObject5579_210();

            m_Obj5579.ExtractCommonData(ref DataManager);

            // The hex text sits at item 334, and the int right after it is read as Variante.
            DataManager.InitIterator();
            DataManager.MoveIterator(334);
            string bitArray = DataManager.ExtractString();

			//hier sicherheitshalber  Variante einlesen

			
			bool IstOnline;            
			IXRIRIO.TV4Interfaces.IApplicationRemoteControl myRemote = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			
			int Variante = DataManager.ExtractInt(); //nicht verwendet falls online, bei offline noch nicht wirklich genutzt
            
			// The online state comes from the remote control here, not from the data.
			IstOnline = myRemote.isOnlineMode;


            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", bitArray));

            int total = color.Length * color[0].Length;
            // All 15 bytes start at 0, so a short text leaves the remaining bytes zero.
            Utility.FillArray2<byte>(color, 0, 5, 3);

            // Two hex digits per byte, filled row by row: "0A1F" gives 0x0A and 0x1F in color[0].
            // At most 30 digits fit the 5 by 3 array; an odd last digit is dropped, and a non-hex
            // digit throws FormatException.
            int nLength = bitArray.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
            for (i = 0; i < nLength; i++)
            {
                string hexByte = bitArray.Substring(i * 2, 2);
                // 16 base convert
                color[i / 3][i % 3] = Convert.ToByte(hexByte, 16);
            }
        

            // Only the first three bytes are used, and only CO9's info changes.
            Array.Copy(color[0], m_Obj5579.conf.info[CGlobals.CO9], 3);

            m_Obj5579.setup_co_daten();

            // From item 0 each function block of CO1, CO2, CO4, CO5, CO6, CO7 and CO9 gets its
            // info value, in that order. Before each write the lock is set when the block's state
            // is false. CO5 starts at F00, the others at F01.
            DataManager.InitIterator();

            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO1, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO2, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO4, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO5, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO6, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0} = {1}", i, m_Obj5579.GetInfoInt(CGlobals.CO7, i)));
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO7, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO9->FB{0} = {1}", i, m_Obj5579.GetInfoInt(CGlobals.CO9, i)));

                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO9, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            // Five items are skipped, then the sensor data follows.
            DataManager.MoveIterator(5);
            m_Obj5579.UpdateFuehlerData(ref DataManager);

            
            if(IstOnline)	// bestimmte Funktionsbausteine sollen im Online-Modus nicht die CO-Konfiguration  ändern
			{
				m_Obj5579.UpdateConfData(ref DataManager);
			}

            return true;
        }

        /// <summary>
        /// Variant of PostEditFBArrayEx_210 that takes all eight byte triples in cInfo order and
        /// reads the online state from the data.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[][] color = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] oneByte = new char[3];
            CDataManager DataManager = new CDataManager(a_data);
            CObject5579_210 m_Obj5579 = new CObject5579_210();

            m_Obj5579.ExtractCommonData(ref DataManager);

            DataManager.InitIterator();
            DataManager.MoveIterator(334);
            string bitArray = DataManager.ExtractString();
			bool IstOnline;            
			// The online state is the int right after the hex text, whereas PostEditFBArrayEx_210
			// asks the remote control.
			IstOnline = DataManager.ExtractInt() != 0;

            Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", bitArray));

            // bitArray[0] till bitArray[i-1] are eight heating circuit direct activation.
            int total = color.Length * color[0].Length;
            Utility.FillArray2<byte>(color, 0, 8, 3);

            int nLength = bitArray.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
            // Up to 48 hex digits fit the 8 by 3 array; digit pairs fill color[0] first, then
            // color[1], and so on.
            for (i = 0; i < nLength; i++)
            {
                string hexByte = bitArray.Substring(i * 2, 2);
                // 16 base convert
                color[i / 3][i % 3] = Convert.ToByte(hexByte, 16);
            }

            int[] cInfo =
			{
                CGlobals.CO1,
				CGlobals.CO2,
				CGlobals.CO4,
				CGlobals.CO5,
				CGlobals.CO6,
				CGlobals.CO7,
				CGlobals.CO8,
				CGlobals.CO3
			};

            for (i = 0; i < 8; i++)
            {
                // Each triple replaces the info bytes of the controller listed at the same index;
                // CheckBeforeDownload_190 builds the text in the same order.
                Array.Copy(color[i], m_Obj5579.conf.info[cInfo[i]], 3);
            }

            m_Obj5579.setup_co_daten();

            // Same write-back order and locking as in PostEditFBArrayEx_210.
            DataManager.InitIterator();

            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO1, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO2, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO4, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }

            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO5, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO6, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, m_Obj5579.GetInfoInt(CGlobals.CO7, i)));
                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO7, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }

            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(String.Format("CO9->FB{0} = {1} \n", i, m_Obj5579.GetInfoInt(CGlobals.CO9, i)));

                DataManager.EnableLock(!m_Obj5579.GetState(CGlobals.CO9, i));
                DataManager.AddString(m_Obj5579.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            DataManager.MoveIterator(5);
            m_Obj5579.UpdateFuehlerData(ref DataManager);
            
            if(IstOnline)	// bestimmte Funktionsbausteine sollen im Online-Modus nicht die CO-Konfiguration  ändern
			{
				m_Obj5579.UpdateConfData(ref DataManager);
			}

            return true;
        }

        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();
            // choice is item 0 and the flags are item 1.
            int choice = DataManager.ExtractInt();
            int flagsVal = DataManager.ExtractInt();
            
            if (choice == 0)            // analog channel
            {
                // Analog: a set bit 5 (32) is cleared, and a clear one leaves the flags as they
                // are, since choice is 0. Example: 0x25 becomes 0x05.
                flagsVal = (flagsVal & 32) == 0 ? flagsVal | choice : flagsVal & (~32);
            }
            else                        // digital channel
            {        
                // Digital: choice is OR-ed in, so choice 32 on flags 1 gives 33.
                flagsVal = flagsVal | choice;
            }

            String debug = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", choice, flagsVal);
            // Steps back onto the flags item to overwrite it; the global keeps a copy.
            DataManager.MoveIterator(-1);
            DataManager.AddString(flagsVal, 2, 0);
            CGlobals.g_intSonderFlags_200 = flagsVal;
           

            return true;
        }

        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // modified by slider bar control
            int[] exIndices =
			{
                0,
            
			    1,
				2,
				3,
				4,
				5,
				15,
				6,
				7,
				8,
				9,
				10,
				11,
				-1,
				12,
				13,
				14
			};
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();
            // exIndices[9], [16] and [10] are 8, 14 and 9, so items 1 to 3 get bits 8, 14 and 9 as
            // 0 or 1.
            int status = DataManager.ExtractInt();
            string debug = "";

            debug = String.Format("{0:X2}", status);
            DataManager.AddString((status & (1 << exIndices[9])) == 0 ? 0 : 1, 2, 0);
            DataManager.AddString((status & (1 << exIndices[16])) == 0 ? 0 : 1, 2, 0);
            DataManager.AddString((status & (1 << exIndices[10])) == 0 ? 0 : 1, 2, 0);
            // fill siged value to eeprom
            DataManager.MoveIterator(1);

            // After item 4 is skipped, item 5 gets bit 8 again and items 6 and 7 get bits 12 and
            // 13. Example: status 0x1100 writes 1, 0, 0, then 1, 1, 0.
            DataManager.AddString((status & (1 << exIndices[9])) == 0 ? 0 : 1, 2, 0);

            DataManager.AddString((status & (4096)) == 0 ? 0 : 1, 2, 0);

            DataManager.AddString((status & (8192)) == 0 ? 0 : 1, 2, 0);
            return true;
        }



        /// <summary>
        /// Combo dialog fed by two value pairs from the data. From version 200, a choice of 0 also
        /// sets bit 0 of the second special flags and opens a second dialog for the cost flag bit.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_DataManager = new CDataManager(a_data);

            m_DataManager.InitIterator();

            String MAPLen = String.Format("{0}", m_DataManager.GetCount());

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg MyDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();

            // Item order: choice, version (replaced by the database version), parameter text, cost
            // flag index, flags, function, then the second special flags.
            string sChoice = m_DataManager.ExtractString();
            string sVersion = m_DataManager.ExtractString();

            sVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();


            string sParId = m_DataManager.ExtractString();
            int iKostenFlagIndex = m_DataManager.ExtractInt();
            int iSchleichMengFlags = m_DataManager.ExtractInt();
            int iSchleichfunkt = m_DataManager.ExtractInt();

            String str = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            CGlobals.g_intSonderFlags2_200 = m_DataManager.ExtractInt();   // special2 flags

            str = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            int iMapLen = 0;
            bool bFind = false;

            // The database version number decides the layout; below 200 four extra items come
            // before the value pairs.
            if (Int32.Parse(sVersion) < 200)          // dbase 190
            {
                m_DataManager.MoveIterator(4);
                iMapLen = 4;
                // iMapLen 4, lowered by 2 per pass, reads exactly two key/value pairs; a duplicate
                // key is skipped.
                while (iMapLen != 0)
                {
                    string I = m_DataManager.ExtractString();          // biss number
                    string V = m_DataManager.ExtractString();          // choice value
                    try
                    {
                        MyDlg.m_dataMap.Add(I, V);
                        if (String.Compare(V, sChoice) == 0)
                        {
                            bFind = true;
                        }
                    }

                    catch (ArgumentException)
                    {
                    }

                    iMapLen -= 2;
                }

                if (!bFind)
                {
                    int iSchleichMengeGW = Int32.Parse(sChoice);        // GW for schmleicmenge
                }

                MyDlg.m_strChoice = String.Format("{0}", sChoice);
                MyDlg.m_strText = String.Format("{0}", sParId);
                MyDlg.ShowDialog();

                bool? result = MyDlg.DialogResult;
                const bool value_1 = true;
                // True only when the dialog returned true; false or null keeps the old choice.
                if (result.GetValueOrDefault() == value_1 ? result.HasValue : false)
                {
                    sChoice = String.Format("{0}", MyDlg.m_strChoice);
                }
            }
            else
            {
                iMapLen = 4;
                while (iMapLen != 0)
                {
                    string I = m_DataManager.ExtractString();          // biss number
                    string V = m_DataManager.ExtractString();          // choice value
                    try
                    {
                        MyDlg.m_dataMap.Add(I, V);
                        if (String.Compare(V, sChoice) == 0)
                        {
                            bFind = true;
                        }
                    }

                    catch (ArgumentException oEx)
                    {
                        MessageBox.Show(oEx.Message + ": " + oEx.StackTrace);
                    }

                    iMapLen -= 2;
                }
                MyDlg.m_strChoice = String.Format("{0}", sChoice);
                MyDlg.m_strText = String.Format("{0}", sParId);
                MyDlg.ShowDialog();

                bool? result = MyDlg.DialogResult;
                const bool value_1 = true;
                if (result.GetValueOrDefault() == value_1 ? result.HasValue : false)
                {
                    sChoice = String.Format("{0}", MyDlg.m_strChoice);

                    // A nonzero choice clears bit 0 of the second special flags; 0 sets it and
                    // asks for the cost flag.
                    if (Int32.Parse(sChoice) != 0) // not EN1434
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else // EN1434
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1;       // EN 1434 flag

                        string sCOSTFLAG = "{0}";
                        // The current cost flag is bit iKostenFlagIndex of the flags: index 3 with
                        // flags 0x0008 gives "1".
                        sCOSTFLAG = String.Format(sCOSTFLAG, (iSchleichMengFlags & (1 << iKostenFlagIndex)) == 0 ? 0 : 1);

                        string REsp = String.Format("{0}  {1:X4}", sCOSTFLAG, iSchleichMengFlags);

                        iMapLen = 4;
                        bFind = false;
                        // A new dialog is filled from the next two pairs in the data, which follow
                        // the first two.
                        MyDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();
                        MyDlg.m_dataMap.Clear();
                        while (iMapLen != 0)
                        {
                            string I = m_DataManager.ExtractString();          // biss number
                            string V = m_DataManager.ExtractString();          // choice value
                            try
                            {
                                MyDlg.m_dataMap.Add(I, V);
                                if (String.Compare(V, sCOSTFLAG) == 0)
                                {
                                    bFind = true;
                                }
                            }

                            catch (ArgumentException oEx)
                            {
                                MessageBox.Show(oEx.Message + ": " + oEx.StackTrace);
                            }

                            iMapLen -= 2;
                        }

                        MyDlg.m_strChoice = String.Format("{0}", sCOSTFLAG);
                        MyDlg.m_strText = String.Format("{0}", sParId);
                        MyDlg.ShowDialog();

                        result = MyDlg.DialogResult;
                        if (result.GetValueOrDefault() == value_1 ? result.HasValue : false)
                        {
                            sCOSTFLAG = String.Format("{0}", MyDlg.m_strChoice);
                            REsp = String.Format("user choice={0}", sCOSTFLAG);

                            // The chosen flag sets or clears the bit, and the flags are written
                            // back to item 4, where they were read.
                            int COSTFLAG = Int32.Parse(sCOSTFLAG);
                            if (COSTFLAG == 0)
                            {
                                iSchleichMengFlags &= ~(1 << iKostenFlagIndex);
                            }
                            else
                            {
                                iSchleichMengFlags |= (1 << iKostenFlagIndex); // COST adjust
                            }

                            m_DataManager.InitIterator();
                            m_DataManager.MoveIterator(4);
                            m_DataManager.AddString(iSchleichMengFlags, 2, 0);

                        }

                    }

                }
            }

            // The choice goes to item 0; the cursor then stands at item 1, so moving 5 writes the
            // second special flags to item 6, their read position.
            m_DataManager.InitIterator();
            m_DataManager.AddString(sChoice, 2, 0);
            m_DataManager.MoveIterator(5);
            m_DataManager.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);          // new special function 2

            str = String.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return true;
        }


        /// <summary>
        /// Maps a raw value to its display key by searching the value pairs for a matching value;
        /// without a match the raw text is returned unchanged.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            string ValueToConvert = DataManager.ExtractString();

            string sVersion = DataManager.ExtractString();

            sVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String MAPText = String.Format("Value To Convert({0}", ValueToConvert);

            int cnt = DataManager.GetCount();
            // Item 2 is skipped; below version 200 four more items are skipped, then two pairs are
            // searched.
            DataManager.MoveIterator(1);

            if (Int32.Parse(sVersion) < 200)
            {
                DataManager.MoveIterator(4);
                cnt = 4;
            }
            else
            {
                cnt = 4;
            }

            String I = "";
            String V = "";
            bool bFind = false;
            while (cnt != 0)
            {
                I = DataManager.ExtractString();
                V = DataManager.ExtractString();

                string A = V;

                // Example: pairs ("10", "a") and ("20", "b") turn "b" into "20".
                if (A.CompareTo(ValueToConvert) == 0)
                {
                    bFind = true;
                    break;
                }

                cnt -= (2);
            }

            if (bFind)
            {
                MAPText = String.Format("Value({0})   {1} --> {2}", ValueToConvert, I, V);

                ValueToConvert = I;
            }

            TConvertInResult returnValue = new TConvertInResult();

            returnValue.iconIndex = -1;
            returnValue.Value = ValueToConvert;

            return returnValue;
        }

        /// <summary>
        /// Reverse of ConvertSchleichMengBegrToProcessed: it matches the key and returns its value,
        /// or the input unchanged.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            string ValueToConvert = DataManager.ExtractString();

            string sVersion = DataManager.ExtractString();

            sVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            String MAPText = String.Format("Value To Convert({0}", ValueToConvert);


            int cnt = DataManager.GetCount();
            DataManager.MoveIterator(1);

            if (Int32.Parse(sVersion) < 200)
            {
                DataManager.MoveIterator(4);
                cnt = 4;
            }
            else
            {
                cnt = 4;
            }

            String I = "";
            String V = "";
            bool bFind = false;
            while (cnt != 0)
            {
                I = DataManager.ExtractString();
                V = DataManager.ExtractString();

                string A = I;

                if (A.CompareTo(ValueToConvert) == 0)
                {
                    bFind = true;
                    break;
                }

                cnt -= (2);
            }

            MAPText = String.Format(" Reverse Value({0})  {1} --> {2}", ValueToConvert, I, V);

            if (bFind)
            {
                ValueToConvert = V;
            }

            return ValueToConvert;
        }

        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);
            CObject5579_210 m_Obj5579 = new CObject5579_210();

            m_Obj5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_Obj5579.ExtractCommonData( ref DataManager);

            // choice and flags are the two items after the common data.
            int choice = DataManager.ExtractInt();
            int flags = DataManager.ExtractInt();

            // A nonzero choice clears bit 1 (value 2) and a zero choice sets it: flags 3 with
            // choice 1 give 1, flags 0 with choice 0 give 2.
            if (choice != 0)
            {
                flags = (flags & 2) == 0 ? flags | 0 : flags & (~2);
            }
            else
            {
                flags |= 2;
            }

            CGlobals.g_intSonderFlags_200 = flags;

            // The configuration is recomputed and the common data written back before the flags
            // are written, one item further on.
            m_Obj5579.setup_co_daten();

            m_Obj5579.UpdateCommonData(ref DataManager);

            DataManager.MoveIterator(1);
            DataManager.AddString(flags, 2, 0);
            return true;
        }


        /// <summary>
        /// Keeps the flag bit, the copies of the choice and the flags item of this function in
        /// step.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);
            DataManager.InitIterator();

            float ValueToConvert = (float)DataManager.ExtractFloat();

            // The first item is read only to advance; its value is replaced by the database
            // version number.
            ValueToConvert = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

            // SFA-powered const flow selected and send to device
            int userChoice = DataManager.ExtractInt();

            // From version 200, a choice of 0 leaves everything unchanged.
            if (userChoice == 0 && ValueToConvert >= 200)
            {
                return true;
            }

            DataManager.MoveIterator(1); //Id in das Flow-Array mitlesen

            // Items 3 to 6 hold the flag index, the flags, the function and the number of copies
            // that follow.
            int flagIndex = DataManager.ExtractInt();
            int flowFlags = DataManager.ExtractInt();
            int flowFunction = DataManager.ExtractInt();
            int total = DataManager.ExtractInt();

            // From version 200 the choice is taken from the flag bit: index 2 with flags 0x0004
            // gives 1, and flags 0 give 0.
            if (ValueToConvert >= 200)
                userChoice = (flowFlags & (1 << flagIndex)) == 0 ? 0 : 1;


            if (total != 0)
            {
                String sTst = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, userChoice);
            }

            // Writes the choice to the total items that follow, from item 7 on.
            for (int i = 0; i < total; i++)
            {
                DataManager.AddString(userChoice, 2, 0);
            }

            if (userChoice == 0)
            {
                flowFlags = flowFlags & ~(1 << flagIndex);           // clear choice bit
            }
            else
            {
                flowFlags = flowFlags | (1 << flagIndex);            // set choice bit
            }

            DataManager.InitIterator();   // EE-Data write to SDC
            DataManager.MoveIterator(2);
            // Item 2 gets the bit; after item 3 is skipped, item 4 gets the updated flags.
            DataManager.AddString((flowFlags & (1 << flagIndex)) == 0 ? 0 : 1, 2, 0);


            DataManager.MoveIterator(1);
            DataManager.AddString(flowFlags, 2, 0);


            DataManager.MoveIterator(2);

            string Tst = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flowFlags, userChoice);

            return true;
        }

        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);
            DataManager.InitIterator();

            // flags is item 0; the int read from item 1 is replaced by the database user level.
            int flags = DataManager.ExtractInt();
            int acc = DataManager.ExtractInt();
            acc = a_applicationInfo.getDatabase().userLevel;

            // Bit 5 of the flags, as 32 or 0.
            int steady = ((flags & 32) != 0 ? 32 : 0);
            // User levels 1 and 3 set the global to 1, which is OR-ed into bit 0 of the flags;
            // other levels set it to 0 and leave the flags as they are.
            switch (acc)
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
                flags |= CGlobals.g_intExtKurzAdap_200;
            }

            // steady goes to item 2, where the cursor stands after two reads, then the flags go
            // back to item 0. Example: flags 0x24 at level 3 write 32 and 0x25.
            DataManager.AddString(steady, 2, 0);
            DataManager.InitIterator();


            DataManager.AddString(flags, 2, 0);


            return true;
        }
        /// <summary>
        /// Normalizes the tariff switch value in item 0: 129 and 130 become 128, and 1 and 2 become
        /// 0, and the result is written back. Other values stay and nothing is written. The global
        /// always takes the final value.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager m_DataManager = new CDataManager(a_data);
            m_DataManager.InitIterator();

            int tmp = m_DataManager.ExtractInt();

            CGlobals.g_intTarifUmSchaltung_200 = tmp;
            // easy fix for nan error on R
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                m_DataManager.MoveIterator(-1);
                m_DataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                     CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                m_DataManager.MoveIterator(-1);
                m_DataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        /// <summary>
        /// Reads item 0 and writes nothing.
        /// </summary>
        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);
            DataManager.InitIterator();

            string tmp = DataManager.ExtractString();
            return true;
        }


        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);
            DataManager.InitIterator();

            // Item 1 gets bit 0 of the flags read from item 0, so 5 gives 1.
            CGlobals.g_intSonderFlags2_200 = DataManager.ExtractInt();

            DataManager.AddString((CGlobals.g_intSonderFlags2_200 & 1), 2, 0);
            return true;
        }

        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // lock on FB2
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            // Start and stop times from items 0 and 1 go to globals; EnableLock receives true when
            // they differ, so 22 and 22 give false.
            CGlobals.g_intStartZeit_200 = DataManager.ExtractInt();
            CGlobals.g_intStopZeit_200 = DataManager.ExtractInt();

            DataManager.EnableLock(!((CGlobals.g_intStartZeit_200) == (CGlobals.g_intStopZeit_200)));

            return true;
        }

        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            // Only the integer part is stored, so 12.7 becomes 12. A nonzero choice sets the flow
            // limit, 0 the power limit.
            int iChoice = DataManager.ExtractInt();
            double fThreshold = DataManager.ExtractFloat();

            // load as absolute value in HW-unit   'Power kW' --> 'Flow m³/h'

            if (iChoice != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fThreshold;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fThreshold;

            return true;
        }

        /// <summary>
        /// Read-side twin of PostEditSchleichMengBegr. It keeps the first item's value as the
        /// version, skips all work for a nonzero choice from version 200 on, and also writes the
        /// function value after the flags.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);
            DataManager.InitIterator();

            float ValueToConvert = (float)DataManager.ExtractFloat();
            int userChoice = DataManager.ExtractInt();

            // The reverse of the edit handler's test: from version 200 a nonzero choice returns at
            // once.
            if (userChoice != 0 && ValueToConvert >= 200)
            {
                return true;
            }

            DataManager.MoveIterator(1); //Id in das Flow-Array mitlesen

            int flagIndex = DataManager.ExtractInt();
            int flowFlags = DataManager.ExtractInt();
            int flowFunction = DataManager.ExtractInt();
            int total = DataManager.ExtractInt();

            if (ValueToConvert >= 200)
                userChoice = (flowFlags & (1 << flagIndex)) == 0 ? 0 : 1;

            if (total != 0)
            {
                String sTst = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), userChoice);
            }

            for (int i = 0; i < total; i++)
            {
                DataManager.AddString(userChoice, 2, 0);
            }

            if (userChoice == 0)
            {
                flowFlags = flowFlags & ~(1 << flagIndex);           // clear choice bit
            }
            else
            {
                flowFlags = flowFlags | (1 << flagIndex);            // set choice bit
            }

            DataManager.InitIterator();   // EE-Data write to SDC

            DataManager.MoveIterator(2);
            DataManager.AddString((flowFlags & (1 << flagIndex)) == 0 ? 0 : 1, 2, 0);

            DataManager.MoveIterator(1);
            DataManager.AddString(flowFlags, 2, 0);

            // Unlike PostEditSchleichMengBegr, the function value is written right after the
            // flags, to item 5.
            DataManager.AddString(flowFunction, 2, 0);

            string Tst = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", flowFlags, userChoice);

            return true;
        }

        /// <summary>
        /// Recomputes the configuration, masks the availability item and locks it unless reading
        /// mode 2, availability 1 and CO6 block F10 all hold.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager DataManager = new CDataManager(a_data);
                CObject5579_210 m_Obj5579 = new CObject5579_210();

                m_Obj5579.ExtractCommonData( ref DataManager);

                m_Obj5579.setup_co_daten();

                m_Obj5579.UpdateCommonData(ref DataManager);

                // returning reading data availability and number
                int readingMode = DataManager.ExtractInt();
                int availibilityDate = DataManager.ExtractInt();

                // Datenzeitraum 16 Tage im Minutenschritt, 7 Tage im Stundenschritt, 10 Jahre im Tagesschritt 

                availibilityDate = availibilityDate & 0xF;

                // Only the low four bits are kept and written back over the availability item, so
                // 0x13 becomes 3.
                DataManager.MoveIterator(-1);
                DataManager.AddString(availibilityDate, 0, 16388);

                // ro is true if these constraints fulfilled
                DataManager.EnableLock(!(readingMode == 2 && availibilityDate == 1) || !m_Obj5579.GetInfo(CGlobals.CO6, CGlobals.F10));

                return true;
            }
            catch (Exception e)
            {
                // Any exception shows a message and returns false; the message text names _190.
                string ErrStr = "PostEditWMZ1ReadingMode_190: ";
                ErrStr += e.Message;
                MessageBox.Show(ErrStr);
                return false;
            }
        }

        /// <summary>
        /// Handles the tariff switch item with a choice flag and a constant value in front of it.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager DataManager = new CDataManager(a_data);
                DataManager.InitIterator();
                // Item order: choice, constant value, previous value.
                bool CO7FB10 = DataManager.ExtractInt() != 0;     // choice
                int val = DataManager.ExtractInt();            // constant value
                int tmp = DataManager.ExtractInt();           // prev value

                CGlobals.g_intTarifUmSchaltung_200 = tmp;
                // easy fix for nan error on R
                if (CO7FB10)    // not userdefined factor
                {
                    // With a choice, the low bytes of the constant and the previous value are
                    // OR-ed and written over the previous value: 0x05 and 0x80 give 0x85. The
                    // global keeps the previous value.
                    tmp = (byte)val | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    DataManager.MoveIterator(-1);
                    DataManager.AddString(tmp, 2, 0);
                }
                else
                {
                    // Without a choice the same mapping as PostWriteWMZ1TarUmSchaltung_200
                    // applies: 129 and 130 go to 128, 1 and 2 go to 0.
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                    CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        DataManager.MoveIterator(-1);
                        DataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                             CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        DataManager.MoveIterator(-1);
                        DataManager.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                string ErrStr = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show(ErrStr);
                return false;
            }
        }

        /// <summary>
        /// Copies the gathered flow-rate values back into the slots of each function block when
        /// online or not downloading; an offline download only traces.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool choice_1, choice_2, choice_3, choice_11, choice_12;
            choice_1 = choice_2 = choice_3 = choice_11 = choice_12 = false;

            bool bIstOnline;
            int i;
            double[] Pa = new double[8];

            CDataManager DataManager = new CDataManager(a_data);
            CObject5579_210 m_Obj5579 = new CObject5579_210();

            m_Obj5579.m_iUserLevel = m_Obj5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_Obj5579.ExtractCommonData(ref DataManager);
            m_Obj5579.setup_co_daten();

            choice_1 = m_Obj5579.GetInfo(CGlobals.CO5, 10);
            choice_2 = m_Obj5579.GetInfo(CGlobals.CO5, 11);
            choice_3 = m_Obj5579.GetInfo(CGlobals.CO5, 13);
            choice_11 = m_Obj5579.GetInfo(CGlobals.CO6, 11);
            choice_12 = m_Obj5579.GetInfo(CGlobals.CO6, 12);

            // Istzustand Online-Status abfragen
            bIstOnline = DataManager.ExtractInt() != 0;                 // currnt state (online or offline)

            // The first item is read only to advance; the online state comes from the remote
            // control.
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl myRemote = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bIstOnline = myRemote.isOnlineMode;


            bool bDownload = DataManager.ExtractInt() != 0;             // download state (download or Decoder)
            // The copy runs when online, or when the second item reports no download.
            bIstOnline = bIstOnline || !bDownload;

            if (bIstOnline)
            {
                // From item 2 (F) the values at F+20 to F+27 are read, where
                // CheckBeforeDownload_190 stores them; after the read, moving back 28 returns to
                // F.
                DataManager.MoveIterator(20);

                for (i = 0; i < 8; i++)
                {
                    Pa[i] = (float)DataManager.ExtractFloat();
                    Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, Pa[i]));
                }

                // in case of change of mixing type EE data are written to SDC directly  
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)(Pa[1]);             // Antipendel
                // Pa[1] and Pa[5] also go to the global limits, cut to int.
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)(Pa[5]);            // Rückstrom

                DataManager.MoveIterator(-28);

                // Mirror of the gather in CheckBeforeDownload_190: CO5 block 10 gets Pa[0..3] at
                // F, CO5 block 11 gets Pa[4..7] at F+4 and, with block 13, Pa[0..3] at F+8;
                // otherwise CO6 block 11 gets Pa[4..7] at F+12.
                if (choice_1)
                {
                    for (i = 0; i < 4; i++) DataManager.AddString(Pa[i], 2, 0);

                    DataManager.MoveIterator(-4);
                }

                if (choice_2)
                {
                    DataManager.MoveIterator(4);            // pump time
                    for (i = 0; i < 4; i++) DataManager.AddString(Pa[i + 4], 2, 0);

                    DataManager.MoveIterator(-8);

                    if (choice_3)
                    {
                        DataManager.MoveIterator(8);
                        for (i = 0; i < 4; i++) DataManager.AddString(Pa[i], 2, 0);

                        DataManager.MoveIterator(-12);
                    }
                }
                else if (choice_11)
                {
                    DataManager.MoveIterator(12);          // valve time

                    for (i = 0; i < 4; i++) DataManager.AddString(Pa[i + 4], 2, 0);

                    DataManager.MoveIterator(-16);
                }

                return true;
            }

            else System.Diagnostics.Trace.WriteLine(String.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n",
                        choice_1, choice_2, choice_11, choice_12, bDownload));

            return true;
        }

        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager DataManager = new CDataManager(a_data);
                CObject5579_210 m_Obj5579 = new CObject5579_210();

                m_Obj5579.ExtractCommonData( ref DataManager);

                m_Obj5579.setup_co_daten();

                m_Obj5579.UpdateCommonData(ref DataManager);

                // returning reading data availability and number
                int wmodel = DataManager.ExtractInt();
                // wmodel and readingMode are the two items after the common data.
                int readingMode = DataManager.ExtractInt();

                // A model outside 2 to 5 is replaced by readingMode, which is written to item 142
                // and used for the lock test.
                if (wmodel < 2 || wmodel > 5)     // ungueltiger Wert, default wird gesetzt
                {
                    DataManager.InitIterator();
                    DataManager.MoveIterator(142);
                    DataManager.AddString(readingMode, 2, 1);
                    wmodel = readingMode;
                }

                DataManager.InitIterator();
                // Item 143 plus 2, that is item 145, holds the availability.
                DataManager.MoveIterator(143);
                DataManager.MoveIterator(2);

                int availibilityDate = DataManager.ExtractInt();
                // Locks unless model 2, availability 1 and CO6 block F10 all hold.
                DataManager.EnableLock(!(wmodel == 2 && availibilityDate == 1) || !m_Obj5579.GetInfo(CGlobals.CO6, CGlobals.F10));

                return true;
            }
            catch (Exception e)
            {
                string ErrStr = "PostEditWMZ1ModelCode_190: ";
                ErrStr += e.Message;
                MessageBox.Show(ErrStr);
                return false;
            }
        }


        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool newDevice = true;      // ti CE-552/555-520-A: WW-Strings für Mischer (Pumpe oder Ventil)
            bool bIstOnline = false;
            int i;
            float[] Pa = new float[9];

            CDataManager DataManager = new CDataManager(a_data);
            CObject5579_210 m_Obj5579 = new CObject5579_210();

            m_Obj5579.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            m_Obj5579.ExtractCommonData( ref DataManager);

            m_Obj5579.setup_co_daten();

            bool CO9FB8 = m_Obj5579.GetInfo(CGlobals.CO9, CGlobals.F08);
            newDevice = m_Obj5579.WWmitMischer();

            IXRIRIO.TV4Interfaces.IApplicationRemoteControl myRemote = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bIstOnline = myRemote.isOnlineMode;
            // The item after the common data tells whether a download is running.
            bool bDownload = (DataManager.ExtractInt() != 0 ? true : false);


            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", newDevice.ToString());

            int total = 0;
            // Download: with a mixer, offsets 18 to 26 after the flag are copied to offsets 0 to
            // 8; without one, offsets 9 to 17.
            if (bDownload)
            {
                if (newDevice)
                {
                    DataManager.MoveIterator(18);    // ti CE-552/555-520-A: zunaechst conditional mapping ueberspringen
                    total = 18;
                }
                else
                {
                    DataManager.MoveIterator(9);          // ti CE-552/555-520-A: zunächst conditional mapping ueberspringen
                    total = 9;
                }

                for (i = 0; i < 9; i++)
                {
                    Pa[i] = (float)DataManager.ExtractFloat();
                }

                DataManager.MoveIterator(-total - 9);           // ti CE-552/555-520-A: re-adjust pointer to onset

                for (i = 0; i < 9; i++)
                {
                    DataManager.AddString(Pa[i], 2, 0);
                }
            }
            else                                        // not download
            {
                // Not downloading: the reverse copy, from offsets 0 to 8 to offsets 18 to 26 with
                // a mixer, or to 9 to 17 without.
                for (i = 0; i < 9; i++)
                {
                    Pa[i] = (float)DataManager.ExtractFloat();
                }

                if (newDevice)
                {
                    DataManager.MoveIterator(9);

                }
                else
                {
                    DataManager.MoveIterator(0);
                }

                for (i = 0; i < 9; i++)
                {
                    DataManager.AddString(Pa[i], 2, 0);
                }
            }

            return true;
        }

        /// <summary>
        /// Does nothing and returns true.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }

        /// <summary>
        /// Combo dialog for the priority circuits. Values are 4-bit masks: bit 0 RK1, bit 1 RK2,
        /// bit 2 RK3, bit 3 TWW. Only nonzero subsets of the mask allowed by RENVOTIX are offered: a
        /// mask of 5 offers 1, 4 and 5.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<string, string> vorrangMap = new Dictionary<string, string>()
            {   { "1","RK1" },
                { "2","RK2" },
                { "3","RK1 + RK2"  },
                { "4","RK3" },
                { "5","RK1 + RK3"  },
                { "6","RK2 + RK3"  },
                { "7","RK1 + RK2 + RK3"},
                { "8","TWW" },
                { "9","RK1 + TWW"  },
                { "10","RK2 + TWW"  },
                { "11","RK1 + RK2 + TWW"},
                { "12","RK3 + TWW" },
                { "13","RK1 + RK3 + TWW"  },
                { "14","RK2 + RK3 + TWW"  },
                { "15","RK1 + RK2 + RK3 + TWW"} };



            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            string sValue = DataManager.ExtractString();

            int i8VorrangMaske = 0;

            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            // The tree is turned into an image so RENVOTIX can report which circuits may take
            // priority.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_250.RENVOTIXRangeVorrangRegelkreisBestimmen(ref stReglerAbbild, ref i8VorrangMaske, CMain.Ist5575_8(a_applicationInfo));

            IXRIRIO.Trovis55xxGUIs.CComboEditDlg MyDlg = new IXRIRIO.Trovis55xxGUIs.CComboEditDlg();



            // Mask 0 offers nothing, and masks above 15 would ask for labels the map lacks. Dialog
            // keys are the labels and values the numbers.
            for (int i = 0; i <= i8VorrangMaske; i++)
            {
                // Filtern der gültigen Kombinationen in einem 4 bit Feld
                if ((i & i8VorrangMaske) > 0 && (i & ~i8VorrangMaske) == 0)
                {
                    MyDlg.m_dataMap.Add(vorrangMap[i.ToString()], i.ToString());
                }
            }

            MyDlg.m_strChoice = String.Format("{0}", sValue);
            MyDlg.m_strText = string.Format("{0}", a_data[0].name);

            bool? result = MyDlg.ShowDialog();
            const bool value_1 = true;

            if (result.GetValueOrDefault() == value_1 ? result.HasValue : false)
            {
                sValue = String.Format("{0}", MyDlg.m_strChoice);
            }

            // Steps back onto item 0 to store the choice as text.
            DataManager.MoveIterator(-1);
            DataManager.AddString(sValue, 2, 0);
            return true;
        }


        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager DataManager = new CDataManager(a_data);

            TConvertInResult result = new TConvertInResult();

            // The icon is taken from the second item; if an exception occurs it is shown and Value
            // stays unset.
            result.iconIndex = a_data[1].iconIndex;

            try
            {
                DataManager.InitIterator();

                string ValueToConvert = DataManager.ExtractString();

                string sZweiterWert = DataManager.ExtractString();

                string MAPText = ValueToConvert + ", " + sZweiterWert;

                int cnt = DataManager.GetCount();

                MAPText = MAPText + cnt.ToString() + ", ";

                // The first two items are values and the rest key/value pairs; a match on the
                // value returns its key.
                cnt -= (2);

                string I = string.Empty;
                string V = string.Empty;


                string A = I;
                bool bFind = false;


                while (cnt >= (2))
                {
                    I = DataManager.ExtractString();
                    V = DataManager.ExtractString();

                    MAPText = MAPText + "(" + I + ", " + V + "), ";

                    A = V;

                    if (string.Compare(A, ValueToConvert) == 0)
                    {
                        bFind = true;
                        break;
                    }

                    cnt -= (2);
                }

                if (bFind)
                {
                    result.Value = I;
                }
                else
                {
                    // No match gives "Rk1".
                    result.Value = String.Format("{0}", "Rk1");
                }

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Reverse lookup from key to value. The loop counts down from the item count minus 1 in
        /// steps of 2, so it expects an even number of pair items.
        /// </summary>
        public static String ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            string ValueToConvert = DataManager.ExtractString();

            int cnt = DataManager.GetCount();
            cnt -= 1;

            string I = string.Empty;
            string V = string.Empty;


            string A = I;
            bool bFind = false;

            while (cnt != 0)
            {
                I = DataManager.ExtractString();
                V = DataManager.ExtractString();

                A = I;



                if (string.Compare(A, ValueToConvert) == 0)
                {
                    bFind = true;
                    break;
                }

                cnt -= 2;
            }

            if (bFind)
            {
                ValueToConvert = V;
            }

            return ValueToConvert;
        }


        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            int ValueToConvert = DataManager.ExtractInt();

            // Copies item 0's int into item 1.
            DataManager.AddString(ValueToConvert, 2, 0);

            return true;
        }

        /// <summary>
        /// Finds the function block the changed parameter belongs to, lets RENVOTIX apply the
        /// change for that block and imports the result. a_data[0] is the changed parameter and is
        /// removed from the list, and a_data must contain an item named STARTREGLERABBILD.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int fbNr = 0;
            int segCnt = 0;
            int m = 0;
            int k = 0;
            int l = 0;


            ITreeItem it = a_data[0];
            a_data.RemoveAt(0);

            IBaseParameter pPar = (IBaseParameter)it;




            // m ends one past the STARTREGLERABBILD item; the loop has no other exit.
            do
            {
                if (a_data[m++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }
            while (true);


            // Directory tables are skipped; items that are not IBaseParameter throw on the cast
            // and are passed over.
            for (k = m; k < a_data.Count; k++)
            {
                if (!a_data[k].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (pPar.id == ((IBaseParameter)a_data[k]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception) { }
                }
            }

            // No matching parameter after the start marker: nothing is computed, and a_data stays
            // one item shorter.
            if (k == a_data.Count)
            {
                return true;
            }

            l = k;
            // Walks back to the nearest directory table and counts the FBPARAMETERANFANG markers
            // on the way; meeting ANFANGWMZCONVERSION first ends the handler without a change.
            do
            {
                k--;

                if (a_data[k].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[k].name == "FBPARAMETERANFANG")
                {

                    segCnt++;
                }

                if (a_data[k].name == "ANFANGWMZCONVERSION")
                {
                    return true;
                }

            }
            while (true);


            // The item after the directory table names the block number. Example: directory, "7",
            // marker, x, marker, y, parameter gives fbNr 7 and segCnt 2.
            fbNr = System.Convert.ToInt32(a_data[k + 1].name);

            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_250.QCAFBAendern(ref stReglerAbbild, fbNr, segCnt, CMain.Ist5575_8(a_applicationInfo));

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            // RENVOTIX has applied the locks, so the next UpdateAfterUpload_200 pass skips them.
            m_bVerriegelungenBerechnen = false;

            stReglerAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return true;
        }


        /// <summary>
        /// Rebuilds the image for a new plant. It starts from the cold-start image, overlays the
        /// tree values, lets RENVOTIX apply the plant change, and imports everything back. Values that
        /// ReglerAbbildGenerieren does not write keep their cold-start values.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIX_250.RENVOTIXReglerKaltstart(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_250.RENVOTIXAnlageAendern(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));
            
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            // Also called by UpdateAfterUpload_200 after it resets parameter 6 to "10".
            m_bVerriegelungenBerechnen = false;

            stReglerAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

            return true;
        }


        /// <summary>
        /// Applies one changed function block parameter: it finds the block and the parameter's
        /// offset inside it, copies the value into the image and lets RENVOTIX recalculate.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int fbNr = 0;
            int segCnt = 0;
            int m = 0;
            int k = 0;
            int l = 0;

            int RezenteStartParameterNummer = 0;

            // The changed item moves to the end instead of being removed, so it stays part of the
            // image and is found by the id search.
            ITreeItem it = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(it);

            IBaseParameter pPar = (IBaseParameter)it;

            IList<IBaseTreeNode> tn = a_data[0].database.currentTreeTable.getParameterTreeNodes(pPar);

            // A parameter that appears only under the hidden version-issue directory is ignored.
            if (tn.Count == 1 && (tn[0] as IXRIRIO.TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return true;
            }

            // Same start marker search as in FB_Aendern.
            do
            {
                if (a_data[m++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }
            while (true);


            for (k = m; k < a_data.Count; k++)
            {
                if (!a_data[k].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (pPar.id == ((IBaseParameter)a_data[k]).id)
                        {
                            break;
                        }
                    }
                    catch (Exception) { }
                }
            }

            RezenteStartParameterNummer = k;

            int LoopInfinityProtection = 0;
            // Counts the items between the parameter and the nearest FBPARAMETERANFANG before it.
            // The check comes only after the loop, so the loop itself has no limit. An offset
            // above 20 returns without change; the count is also passed to RENVOTIX as the parameter's
            // offset within the block.
            while (a_data[k - LoopInfinityProtection - 1].name != "FBPARAMETERANFANG")
            {
                // Example: marker, a, b, parameter gives a count of 2.
                LoopInfinityProtection++;
            }

            // A parameter more than 20 items from its marker is not handled, and a_data keeps the
            // moved item at its end.
            if(LoopInfinityProtection>20)
            {
                return true;
            }

            // k lands one before the block's own marker, and the loop decrements before it tests,
            // so neither that item nor the marker is examined and segCnt counts only earlier
            // markers. Example: directory, "7", marker, a, parameter gives fbNr 7 and segCnt 0.
            k = k - LoopInfinityProtection-2;
            do
            {
                k--;
                if (a_data[k].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }

                if (a_data[k].name == "FBPARAMETERANFANG")
                {
                    segCnt++;
                }
            }
            while (true);


            fbNr = System.Convert.ToInt32(a_data[k + 1].name);

            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            // The full tree image is built first, then the changed parameter is copied on its own,
            // so its value is the one the image holds.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(it, stReglerAbbild, m_dbSPPTabelle);

            // The count from above is passed as the parameter's position inside its block.
            RENVOTIX_250.QCAFBParameterAendern(ref stReglerAbbild, fbNr, segCnt, LoopInfinityProtection, CMain.Ist5575_8(a_applicationInfo));

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            stReglerAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
            return true;
        }

        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            // The changed parameter is taken off the list: the image is built from the other
            // items, its value is copied in afterwards, and the import writes only to the
            // remaining items.
            ITreeItem Parameter = a_data[0];
            string PAValue = a_data[0].Value;
            a_data.RemoveAt(0);

            RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            Parameter.Value = PAValue;

            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(Parameter, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;


            //Nach jeder Änderung werden die Ausnahmeparameter begrenzt
            IEnumerable<ITreeItem> BegrenzeListe = a_data.Where(c => c is IBaseParameter &&
                                                                    (((int)c.parameterFlags & ((int)TParameterFlags.FlagLowerLimit | (int)TParameterFlags.FlagUpperLimit)) != 0) &&
                                                                    (((int)c.parameterFlags & (int)TParameterFlags.FlagDisabled)==0));

            //Excel darf grenzwerte verletzen bzw LESO erfüllte Kommunikation mit dem Gerät
            foreach (ITreeItem Grenzwertverletzung in BegrenzeListe)
            {
                // Clamps each enabled parameter that has a lower or upper limit flag: a value of
                // 95 with limits 5 to 90 becomes 90. Both limits are checked whichever flag is
                // set.
                bool bGrenzwertverletzt = false;
                if(Grenzwertverletzung.doubleValue>Grenzwertverletzung.maxValue)
                {
                    Grenzwertverletzung.doubleValue = Grenzwertverletzung.maxValue;
                    bGrenzwertverletzt = true;
                }
                else if (Grenzwertverletzung.doubleValue < Grenzwertverletzung.minValue)
                {
                    Grenzwertverletzung.doubleValue = Grenzwertverletzung.minValue;
                    bGrenzwertverletzt = true;
                }

                if(bGrenzwertverletzt) //Trace-Msg
                {
                    Trace.WriteLine("Parameter " + Grenzwertverletzung.name + " : wurde begrenzt ###############################################");
                }
            }

            return true;

        }


        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Id of the parameter asked about, a_data[0].
            int PAParID = ((a_data[0])as IBaseParameter).id;
            
            // Built only on the first call, from that call's list; later calls only look up.
            if(m_dDefaults == null)
            {
                m_dDefaults = new Dictionary<int,string>();
                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                RENVOTIXAnbindung.Reglerabbild stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                RENVOTIX_250.RENVOTIXReglerKaltstart(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));
                // The defaults are then read from the items' Value, which ParameterWerteAuslesen
                // has just filled from the cold-start image.
                RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, stReglerAbbild, m_dbSPPTabelle);
               
                // Starts at index 1. The first item seen with a given id wins, and the fixed
                // defaults replace the cold-start value.
                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int ParID = (a_data[i] as IBaseParameter).id;
                        string ParValue = a_data[i].Value;

                        if(m_dFixDefaults.ContainsKey(ParID))
                        {
                            ParValue = m_dFixDefaults[ParID];
                        }

                        if (ParValue != null)
                        {
                            if(!m_dDefaults.ContainsKey(ParID))
                                m_dDefaults.Add(ParID, ParValue);
                        }
                    }
                }
            }

            if (m_dDefaults.ContainsKey(PAParID))
            {
                string ParValue = m_dDefaults[PAParID];
                // An empty default and an unknown id both give "0".
                return (ParValue == "") ? "0" : ParValue;
            }
            else
            {
                return "0";
            }
        }



        /// <summary>
        /// Online, it reads the first three distinct parameters from the device at most once a
        /// minute. Then, online or offline, it checks the image file for a version conversion and
        /// finally recalculates locks from the tree.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            
            bool bOnlineModeInitiert = false;
            CConfiguration_250.SpeicherabbildRegler brotedDingsBrain;
            IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild stReglerAbbild;

            IXRIRIO.TV4Interfaces.IApplicationRemoteControl myRemote = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bOnlineModeInitiert = myRemote.isOnlineMode;

            if (bOnlineModeInitiert)
            {
				
				if((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)		// höchstens einmal pro Minute die ersten Parameter online nachlesen
				{
					IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter tst = (IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
					IXRIRIO.BaseInterfacesAndTypes.IClientDeviceCommunication myCDC = tst.getClientDeviceCommunication();
					
					// Parameterliste aufbauen
					List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter> rParList = new List<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter>();
					List<ITreeItem> doubles = new List<ITreeItem>();
					
					Dictionary<string, ITreeItem> SpotCheck = new Dictionary<string, ITreeItem>();


					// Collects the first three distinct communication items; a repeat met before
					// then goes into doubles and is filled from its first item after the read.
					foreach (ITreeItem I in a_data)
					{
						if (I is IBaseParameter)
						{
							if (I.communicationItem != null)
							{
								ITreeItem dummy;
								if (!SpotCheck.TryGetValue(I.communicationItem, out dummy))	// schaut nach ob Parameter bereits vorhanden sind
								{
									SpotCheck.Add(I.communicationItem, I);
								}
								else
								{
									doubles.Add(I);
									continue;
								}
							
								IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter item = new IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter() { id = I.communicationItem, data = "0" };

								try
								{
									rParList.Add(item);
								}
								catch (Exception)
								{
								}

								// The loop stops once three items are collected.
								if (rParList.Count > 2)
									break;
							}
						}
					}

					try
					{
						bool bPolled = false;
						// Starts an asynchronous group read and polls every 100 ms until
						// getAsyncGroupState reports 100; cPer starts at 0, so bPolled is set on
						// every call that reaches the loop.
						myCDC.readGroupAsync("PreReadOnlineGroup", rParList);

						byte cPer = 0;
						IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum rVplo = default(IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum);
						while (cPer < 100)
						{
							myCDC.getAsyncGroupState("PreReadOnlineGroup", out rVplo, out cPer);
							System.Threading.Thread.Sleep(100);
							Trace.WriteLine("PreReadOnlineGroup " + cPer);
							bPolled = true;
						}

						if (bPolled)
						{
							myCDC.clearGroup("PreReadOnlineGroup");

							foreach (IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter parameter in rParList)
							{
								ITreeItem readItem;
								if (SpotCheck.TryGetValue(parameter.id, out readItem))
								{
									readItem.Value = parameter.data;
									// Duplicates take the same value and their display value is
									// recalculated.
									IEnumerable<ITreeItem> res = doubles.Where(item => item.communicationItem == readItem.communicationItem);
									foreach (ITreeItem doppelterEintrag in res)
									{
										doppelterEintrag.Value = readItem.Value;
										(doppelterEintrag as IBaseParameter).getProcessed();
									}
								}
							}
						}
					}
					catch (Exception)
					{
					}
					((IDisposable)tst).Dispose();

					// Set even if the read failed, so the next attempt waits another minute.
					m_dtLetztesAuslesen = DateTime.Now;
				}
				
                
            }

            // The rest runs online and offline: the image file is checked for a version mismatch.
            stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

            brotedDingsBrain = DatenabbildVonDateiAuslesen();
            stReglerAbbild.aDatentraegerabbild = brotedDingsBrain.anSpeicherabbild;

            if (brotedDingsBrain.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild stKonvertiertesAbbild = new IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild(1);
                stKonvertiertesAbbild.aDatentraegerabbild = stReglerAbbild.aDatentraegerabbild;

                RENVOTIX_250.RENVOTIXVersionskonvertierung(ref stKonvertiertesAbbild, CMain.Ist5575_8(a_applicationInfo));

                if (!AbbilderVergleichen(stReglerAbbild.aDatentraegerabbild, stKonvertiertesAbbild.aDatentraegerabbild))
                {
                    // The user is asked at most once per process; later calls reuse
                    // m_bConversionOnline.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        ITreeItem i16Geraeteversion = a_data[0].database.currentParameterTable.parameters[2];

                        string sModulGeraeteversionInt = i16Geraeteversion.defaultValue;

                        sModulGeraeteversionInt = (Int32.Parse(sModulGeraeteversionInt) / 100.0).ToString("F2",new System.Globalization.CultureInfo("en-US"));

                        string sBoxTitel = "";
                        string sBoxMessage = "";
                        string sBoxYesButton = "";
                        string sBoxNoButton = "";

                        CWPFLanguageResourceManager LangResMan = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                        sBoxTitel = LangResMan.getString("strVersionConversionCompatible");
                        sBoxMessage = LangResMan.getString("strVersionConversionCompatibleDesc");
                        sBoxYesButton = LangResMan.getString("strVersionConvertButton");
                        sBoxNoButton = LangResMan.getString("strCancelButton");

                        string sDeviceVersion = (BitConverter.ToUInt16(stReglerAbbild.aDatentraegerabbild, 1578)/ 100.0).ToString("F2", new System.Globalization.CultureInfo("en-US"));

                        // Same decision as in UpdateAfterUpload_200: a decade mismatch asks the
                        // user; otherwise conversion applies when the versions differ.
                        if (!CMain.SameDecade(BitConverter.ToUInt16(stReglerAbbild.aDatentraegerabbild, 1578), Int32.Parse(i16Geraeteversion.defaultValue)))//Regler ist anders, Fehlerfall
                        {
                            if (IXRIRIO.CommonWPFControls.CMessageBox.Show(sBoxTitel, sBoxMessage.Replace("$DEVICEVERSION$", sDeviceVersion).Replace("$MODULVERSION$",sModulGeraeteversionInt), a_applicationInfo.applicationTitle,
                                new string[] { sBoxYesButton, sBoxNoButton }, CommonWPFControls.MessageBoxIcon.Question, CommonWPFControls.MessageBoxDefaultButton.Button1, null) != CommonWPFControls.MessageBoxResultEx.OK)
                            {
                                m_bConversionOnline = false;
                            }
                            else
                            {
                                m_bConversionOnline = true;
                            }
                        }
                        else //1x konvertieren reicht
                        {
                            m_bConversionOnline = (BitConverter.ToUInt16(stReglerAbbild.aDatentraegerabbild, 1578) != Int32.Parse(i16Geraeteversion.defaultValue)) ? true : false; //Überschneidung
                        }

                        m_bConversionOnlineEntscheidung = true;

                    }

                    // Applies only when AbbilderVergleichen found differences and conversion was
                    // chosen.
                    if (m_bConversionOnline)
                    {
                        stReglerAbbild.aDatentraegerabbild = stKonvertiertesAbbild.aDatentraegerabbild;


                        RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);
                    }
                }
                
            }
            else // Abbilddaten Deserialisierung abgebrochen
            {
                // Failure: an empty image, a message, and no online conversion.
                stReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

                IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager LangResMan = new CommonWPFControls.CWPFLanguageResourceManager("TrovisView4Language.xml");
                string sAbbruch = "";
                string sYes = LangResMan.getString("strVersionConvertButton");

                Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref sAbbruch);

                IXRIRIO.CommonWPFControls.CMessageBox.Show(sAbbruch, sYes, CommonWPFControls.MessageBoxButtons.OK);

                m_bConversionOnline = false;
            }
            
            // In every case the image is then rebuilt from the tree, locked and imported back, and
            // invalid values are reset to their defaults.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            RENVOTIX_250.RENVOTIXGetVerriegelungen(ref stReglerAbbild, CMain.Ist5575_8(a_applicationInfo));

            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, stReglerAbbild, m_dbSPPTabelle);

            SanityCheckGeraetAusgelesen(a_data);

            CSimpleActionResult myResult = (CSimpleActionResult)true;

            return myResult;
        }

        /// <summary>
        /// Online, resets the first item to its default unless it carries FlagDisabled; offline it
        /// does nothing.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IXRIRIO.TV4Interfaces.IApplicationRemoteControl myRemote = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnlineModeInitiert = myRemote.isOnlineMode;

            if (bOnlineModeInitiert)
            {
                if (((a_data[0].parameterFlags) & (TParameterFlags.FlagDisabled)) == 0)		//Überspring Code falls ReadProtection (Sonderparameter Reset) gesetzt, da sonst Readprotection solcher Parameter aufgehoben wird
                {
                    a_data[0].Value = a_data[0].defaultValue;                                   // RWprotection ist für manche Excelparameter nötig
                }
            }
            return true;
        }


        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ids above 2360 count as I/O inputs, which are never offset by 40000.
            bool bIOInput = (((a_data[0] as IBaseParameter).id > 2360) ? true : false);
            CDataManager DataManager = new CDataManager(a_data);
            IXRIRIO.Trovis55xxGUIs.CLogParamDlg MyDlg = new IXRIRIO.Trovis55xxGUIs.CLogParamDlg();

            MyDlg.m_bCoil = bIOInput;

            DataManager.InitIterator();

            // Item order: choice, parameter id, online flag (replaced by the remote control
            // state), maximum, description, then key/value pairs.
            string sChoice = DataManager.ExtractString();
            string sParId = DataManager.ExtractString();

            bool bIstOnline = (DataManager.ExtractInt() != 0 ? true : false);

            IXRIRIO.TV4Interfaces.IApplicationRemoteControl myRemote = (IXRIRIO.TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bIstOnline = myRemote.isOnlineMode;

            int LADlgMax_200 = DataManager.ExtractInt(); // log parameter max

            string LADlgtext = DataManager.ExtractString(); // Description

            // Online, no dialog is shown and nothing is written.
            if (bIstOnline)
            {
                return true;
            }

            int iMapLen = DataManager.GetCount();
            iMapLen -= (5); //no need to read max value and dialog text here

            bool bFind = false;

            while (iMapLen != 0)
            {
                string I = DataManager.ExtractString();
                string V = DataManager.ExtractString();

                try
                {
                    // A repeated key replaces the earlier entry, so the last pair wins.
                    if (MyDlg.m_dataMap.ContainsKey(I))
                        MyDlg.m_dataMap.Remove(I);

                    MyDlg.m_dataMap.Add(I, V);

                    if (String.Compare(V, sChoice) == 0)
                    {
                        bFind = true;
                    }
                }

                catch (ArgumentException)
                {
                }

                iMapLen = iMapLen - 2;
            }


            // A choice that is not among the values, lies between 1 and 9999 and is not an I/O
            // input is shown as 40000 plus the number: "123" becomes "40123". Non-numeric text
            // throws here.
            if (!bFind)
            {
                int add = System.Convert.ToInt32(sChoice);
                if ((add > 0 && add < 10000) && !bIOInput)
                {
                    add += 40000;
                    sChoice = string.Format("{0}", add);

                }
            }

            MyDlg.m_strChoice = String.Format("{0}", sChoice);
            MyDlg.m_strText = String.Format("{0}", LADlgtext);
            bool? result = MyDlg.ShowDialog();
            const bool value_1 = true;
            if (result.GetValueOrDefault() == value_1 ? result.HasValue : false)
            {
                sChoice = String.Format("{0}", MyDlg.m_strChoice);
            }


            // The choice goes back to item 0.
            DataManager.InitIterator();
            DataManager.AddString(sChoice, 2, 0);

            return true;
        }

        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // The I/O test uses the second item, since the first holds the value.
            bool bIOInput = (((a_data[1] as IBaseParameter).id>2360) ? true : false);
            CDataManager DataManager = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();

            result.iconIndex = a_data[1].iconIndex;

            try
            {
                DataManager.InitIterator();

                string ValueToConvert = DataManager.ExtractString();

                ITreeItem p = DataManager.GetItem();

                string MAPText = ValueToConvert+", ";

                int cnt = DataManager.GetCount();

                MAPText = MAPText + cnt.ToString()+", ";

                // After the value, the remaining items are key/value pairs; a match on the value
                // returns its key.
                cnt -= (2);

                string I = string.Empty;
                string V = string.Empty;


                string A=string.Empty;
                bool bFind=false;


                while ((cnt >= (2)))
                {
                    I = DataManager.ExtractString();
                    V = DataManager.ExtractString();

                    MAPText = MAPText + "(" + I + ", " + V + "), ";

                    A = V;

                    if (string.Compare(A, ValueToConvert) == 0)
                    {
                         bFind=true;
                         break;
                    }

                    cnt -= (2);
                }

                if(bFind)
                {
                    result.Value = I;
                }
                else
                {
                    // Without a match the value is shown as a number, plus 40000 when it lies
                    // between 1 and 9999 and is not an I/O input: "123" gives "40123" and "0"
                    // stays "0".
                    int add = System.Convert.ToInt32(ValueToConvert);
                    if ((add > 0 && add < 10000) && (!bIOInput))
                    {
                        add += 40000;
                        result.Value = string.Format("{0}", add);

                    }
                    else
                    {
                        result.Value = string.Format ("{0}", add);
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
        /// Lookup from key to value; a value without a key, such as "40123", is returned unchanged.
        /// </summary>
        public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            string ValueToConvert = DataManager.ExtractString();

            int cnt = DataManager.GetCount();

            cnt -= 1;

            string I = string.Empty;
            string V = string.Empty;


            string A = string.Empty;
            bool bFind = false;

            while (cnt != 0)
            {
                I = DataManager.ExtractString();
                V = DataManager.ExtractString();

                A = I;

                if (string.Compare(A, ValueToConvert) == 0)
                {
                    bFind = true;
                    break;
                }

                cnt -= (2);
            }

            if (bFind)
            {
                ValueToConvert = V;
            }

            return ValueToConvert;
        }


        /// <summary>
        /// Sorts ten register ids in ascending order, writes them back in that order, then stores
        /// their byte-swapped hex text in the eleventh item.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {

            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();
            ushort[] input = new ushort[10];
            int s;
            for (s = 0; s < input.Length; s++)
            {
                // Each int is cut to ushort.
                input[s] = (ushort)DataManager.ExtractInt();
            }

            //sort the array
            Array.Sort(input);
            DataManager.MoveIterator(-1 * input.Length);

            string debug = string.Empty;
            string idDebug = string.Empty;

            for (s = 0; s < input.Length; s++)
            {
                int val = input[s];
                // Swaps the two bytes for the text only: 0x1234 becomes "3412". The items get the
                // unswapped values.
                val = ((val & 0xff) << 8) | ((val & 0xff00) >> 8);
                DataManager.AddString((int)input[s], 2, 0);
                idDebug = String.Format("{0:X4}", val);
                debug += idDebug;
            }

            System.Diagnostics.Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + debug);
            // Ten values give 40 hex digits, which PostEditLogArray_200 turns back into the same
            // ushorts.
            DataManager.AddString(debug, 2, 0);

            return true;
        }


        /// <summary>
        /// Decodes a hex text of register ids into items 1 onward and writes the text back to item
        /// 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            byte[] temp = new byte[20];
            char[] oneByte = new char[3];
            CDataManager DataManager = new CDataManager(a_data);
            DataManager.InitIterator();
            string bitArray = DataManager.ExtractString();
            int total = temp.Length;

            // Unused bytes stay 0xFF.
            Utility.FillArray1<byte>(temp, 0xff);

            // At most 40 digits fit the 20 bytes; an odd last digit is dropped.
            int nLength = bitArray.Length / 2;

            for (i = 0; i < nLength; i++)
            {
                string hexByte = bitArray.Substring(i * 2, 2);
                // 16 base convert
                temp[i] = Convert.ToByte(hexByte, 16);
            }

            for (i = 0; i < nLength / 2; i++)
            {
                // Each byte pair is little endian: "3412" gives bytes 0x34 and 0x12 and the value
                // 0x1234. An odd byte at the end is not written.
                DataManager.AddString((int)(Convert.ToUInt16(temp[i * 2] | temp[i * 2 + 1] << 8)), 2, 0);
            }

            DataManager.InitIterator();
            DataManager.AddString(bitArray, 0, 1);
            return true;
        }


        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string tiSDCErr = string.Empty;
            string tiErrMSG = string.Empty;

            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            // Item 0 holds the numeric device id, item 1 its text.
            int devID = DataManager.ExtractInt();

            string strDevID = DataManager.ExtractString();

            // Ids below 200 are taken as hex digits read as decimal and offset by 5500: 0x75 is
            // 117, its text "75" gives 5575. A hex form containing a letter, such as 0x7A, makes
            // Int32.Parse throw.
            if (devID < 200)                          //converted from dec to hex............
            {
                String read = devID.ToString("X");
                devID = Int32.Parse(read) + 5500;      // looking for 5579 ...
            }

            IOperatingMode pUpdateMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action myAction = pUpdateMode.getAction();

            Trace.WriteLine(string.Format("PostReadID action {0}", myAction));

            // True only when all ImportExport bits are set in the action.
            bool b_update = (myAction & TTV4Action.ImportExport) == TTV4Action.ImportExport;

            IApplicationRemoteControl myRemote = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bIstOnline = myRemote.isOnlineMode;

            int CurrentProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;         //Speichermodul ändert den Protocol switch!
            bool bIsSpeichermodul = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[CurrentProtocolIndex].protocolName == "Speichermodul";

            // A 5575 passes. Otherwise an offline import or export that is not via memory module
            // asks whether to continue, and every other case shows an error with both ids and
            // returns false.
            if (5575 == devID)
            {
                return true;
            }
            else if (b_update && !bIsSpeichermodul && !bIstOnline)

            {
                try
                {
                    CWPFLanguageResourceManager myLanguageResMan = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    myLanguageResMan.setLanguage(a_applicationInfo.language);

                    int temp = (IXRIRIO.CommonWPFControls.CMessageBox.Show(
                    myLanguageResMan.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                    myLanguageResMan.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                    a_applicationInfo.applicationTitle,
                    new string[] { myLanguageResMan.getString("strContinueButton"), myLanguageResMan.getString("strCancelButton") },
                    IXRIRIO.CommonWPFControls.MessageBoxIcon.Warning,
                    IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button2, null) == IXRIRIO.CommonWPFControls.MessageBoxResultEx.OK) ? 1 : 0;

                    bool bContinue = ((temp == 1) ? true : false);
                    if (bContinue)
                    {
                        return true;
                    }
                
                    return false;
                }
                catch(Exception e)
                {
                    // A failure while asking counts as cancel.
                    Trace.WriteLine(e.Message);
                    return false;
                }

            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref tiSDCErr);

                tiErrMSG = string.Format(tiSDCErr, strDevID, devID, 5575);

                CMessageBox.Show(tiErrMSG, "", a_applicationInfo.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);

                return false;
            }
        }

        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int Id;

            CDataManager DataManager = new CDataManager(a_data);

            DataManager.InitIterator();

            Id = DataManager.ExtractInt();
            string inVal = DataManager.ExtractString();

            // Only for id 216: the text after ".." is written to item 0, so "20..90" gives "90";
            // text without ".." leaves the item as it was.
            if (Id == 216)
            {
                int index = inVal.IndexOf("..");
                if (index != -1)
                {
                    string reVal = inVal.Substring(index + 2);
                    DataManager.InitIterator();
                    DataManager.AddString(reVal, 0, 16389);
                }
            }
            return true;
        }

        //Aus Kompatibilitätsgründen bleibt das binäre Format
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {

            // Fixed path under the user's local application data folder.
            string sAbbildDateiPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";

            SpeicherabbildRegler brain;

            // Defaults: direct connection, status OK and no array.
            brain.nAbbildTyp = TypDatenabbild.Direktverbindung;
            brain.enStatus = StatusAbbildAuslesen.AllesOK;

            Byte[] anSpeicherabbild = null;
            brain.anSpeicherabbild = anSpeicherabbild;
          
            
            if (File.Exists(sAbbildDateiPfad))
            {
                
                
                FileInfo mibeTorFileInfo = new FileInfo(sAbbildDateiPfad);
                // Only a file written less than 70 seconds ago is read.
                if ((DateTime.Now - mibeTorFileInfo.LastWriteTime).TotalSeconds < 70)	// should be MibeTor.exe data
                {
                    anSpeicherabbild = new byte[4096 + 1];

                    FileStream fs = new FileStream(sAbbildDateiPfad, FileMode.Open);
                    try
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        // Only byte[] may be deserialized; any other type in the stream ends as
                        // SonstigerFehler.
                        formatter.Binder = new ErlaubteTypenBinder(typeof(byte[]));
                        anSpeicherabbild = (Byte[])formatter.Deserialize(fs);
                        // Byte 0 gives the image type.
                        switch (anSpeicherabbild[0])
                        {
                            case 0:
                                brain.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                brain.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                brain.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                            default:
                                break;
                        }

                        // Bytes from index 1 on become the image: a 4097-byte array fills all 4096
                        // bytes, and a shorter one leaves the tail zero.
                        brain.anSpeicherabbild = new byte[4096];
                        Buffer.BlockCopy(anSpeicherabbild, 1, brain.anSpeicherabbild, 0, anSpeicherabbild.Length - 1);
                    }
                    catch (SerializationException e)
                    {
                        Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        brain.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        // Other exception types are not caught here; the finally block still
                        // closes the stream.
                        fs.Close();
                    }
                }
                else
                {
                    brain.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                brain.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }

            return brain;
        }

        /// <summary>
        /// Speichert dictionary von alten Abbild auf neues Abbild
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bRueckgabe = true;

            // The same folder KonvertierungenLaden reads from; it is created when absent.
            string sAbbildKonvertierungPfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";

            if (!Directory.Exists(sAbbildKonvertierungPfad)) Directory.CreateDirectory(sAbbildKonvertierungPfad);

            sAbbildKonvertierungPfad = Path.Combine(sAbbildKonvertierungPfad, "Konvertierungen.bin");

            // FileMode.Create replaces any earlier file.
            FileStream fs = new FileStream(sAbbildKonvertierungPfad, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                formatter.Serialize(fs, m_dKonvertierungen);
            }

            catch (SerializationException e)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                // Only a SerializationException turns into false; other exceptions reach the
                // caller after the stream is closed.
                bRueckgabe = false;
            }

            finally
            {

                fs.Close();

            }

            return bRueckgabe;
        }

        /// <summary>
        /// lädt dictionary für die Konvertierung vom alten Abbild auf das Neue falls es im Pfad systemseitig erzeugt wurde
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bRueckgabe = true;

            // Starts empty, so an absent file leaves an empty dictionary and returns true.
            m_dKonvertierungen = new Dictionary<int, byte>();

            string sAbbildKonvertierungPfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";

            if (File.Exists(sAbbildKonvertierungPfad))
            {

                FileStream fs = new FileStream(sAbbildKonvertierungPfad, FileMode.Open);

                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Lists the dictionary, its int comparer and the key/value pair types, which
                    // the formatter also asks for when it rebuilds a Dictionary<int, byte>.
                    formatter.Binder = new ErlaubteTypenBinder(typeof(Dictionary<int, byte>), EqualityComparer<int>.Default.GetType(), typeof(KeyValuePair<int, byte>[]), typeof(KeyValuePair<int, byte>));
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs);



                }
                catch (SerializationException e)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    // A failed read leaves null, which KonvertierungenDurchfuehrenOnlineModus
                    // cannot use.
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
        /// Builds a semicolon list of the AA inputs up to the first 255 and appends the current
        /// value when it is not among them: {3, 7, 255, ...} with value 9 gives "3;7;9".
        /// </summary>
        public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string sRange = "";
            for (int i = 0; i < 14; i++)
            {
                if (m_anAAInputList[i] != 255)
                {
                    if(i != 0)
                        sRange = sRange + ";";
                    sRange = sRange + m_anAAInputList[i].ToString();
                }
                else
                    break;
            }

            // Contains scans all 14 bytes, so a value of 255 counts as present, and the cast to
            // byte tests 260 as 4. With an empty list the result starts with ";".
            if (!m_anAAInputList.Contains((byte)a_data[0].intValue))
            {
                sRange = sRange + ";" + a_data[0].Value;
            }

            return sRange;
        }

    } 

}
