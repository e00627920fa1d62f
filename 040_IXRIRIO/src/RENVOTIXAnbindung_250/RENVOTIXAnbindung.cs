/*
 * Converts parameter values between a flat list of tree items and a 4096-byte controller
 * data-carrier image held in Reglerabbild. DB_ENTRY records give each address a byte position, a
 * type code and a subtype string. ReglerdatenImportieren decodes image bytes into item values and
 * then applies the visibility structure to item flags, walking the list from named marker items.
 * DefaultWerteAuslesen decodes the same way but fills a dictionary keyed by parameter id.
 * ReglerAbbildGenerieren and AltesReglerAbbildGenerieren first reset the image to 255 with zeroed
 * flag bytes and only then encode values: the first from the current items, the second from an
 * older entry list looked up by string address. The static address arrays decide how items that
 * share one address across several instances are merged before encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.CoreObjects;
using System.Xml;
using System.Diagnostics;
using IXRIRIO.SdcMemoryModuleKT;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using System.Runtime.InteropServices;
using IXRIRIO.Trovis5573_1_TV4;
using IXRIRIO.TV4Interfaces;
using ParameterEntry = TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry;

namespace IXRIRIO.RENVOTIXAnbindung_250
{
    /// <summary>
    /// All members are static and share only the read-only tables declared below. Reglerabbild is a
    /// struct passed by value, but its arrays are reference types. Writes into aDatentraegerabbild
    /// or the visibility arrays therefore land in the caller's image, while reassigning a field of
    /// the copy would not.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        //RENVOTIX-Liste für zuzulassende EditierbarkeitsFlagVar
        public static List<string> lisKonsistenteFlagVar = new List<string>()
        {
            "10",  // pa_10_Programmierfolge_TopfIO
            "11",  // pa_11_Programmierfolge_TopfMZ
            "12",  // pa_12_Programmierfolge_Energiesparschaltung

            "100", // pa_100_Testsignal_Messgroesse1
            "101", // pa_101_Testsignal_Messgroesse2
            "111", // pa_111_Simulation_MZ_Sollwert

            "131", // pa_131_Testsignal_Stellgroesse
            "132"  // pa_132 Testsignal_Rueckfuehrgroesse
        };

            //RENVOTIX-Liste für nicht zuzulassende EditierbarkeitsFlagVar
            public static List<string> lisInKonsistenteFlagVar = new List<string>()
        {
            "9",   // pa_09_Folgeregler_Art_IOMZ
            "13",  // pa_13_GetouchtsicherheitBinaereutputs
            "15",  // pa_15_Modus_aktiv,  es muss von offline nach online gewechselt werden
            "16",  // pa_16_Gesperrte_Handbedienung
            "17"   // pa_17_Zwangsstellung
        };

         // Anbindungsvalidierung bei doppelten Sdc-Adressen.
        // Nur bei Multiorginstanzierung.
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, // pa_05_Messgroesse1_Anzeige
                                                                     9, // pa_09_Folgeregler_Art_IOMZ
                                                                     10, // pa_10_Programmierfolge_TopfIO
                                                                     22, // pa_22_Modus_Frostschutz
                                                                     23, // pa_23_Modus_Absenken
                                                                     24, // pa_24_Modus_Sommer
                                                                     28, // pa_28_Modus_aktiv
                                                                     29, // pa_29_Modus_gesperrt
                                                                     39, // pa_39_Testbetrieb_Messgroesse1
                                                                     40  // pa_40_Testbetrieb_Aktiv
                                                                     
                                                                     }; // Achtung : wird verwaltet.

        // Bei der Multiorg-Wertsynchro interessiert nicht in welchem Range die SDC-Adresse auftritt. 
        // Doppelte Adressen werden blind synchronisiert.
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041,  // Zpgr 3
                                                                                 3042,  // Zpgr 4
                                                                                 3050,  // Zpgr 12
                                                                                 3051,  // Zpgr 13
                                                                                 3052,  // Zpgr 14
                                                                                 3099,  // Zpgr 61
                                                                                 3100,  // Zpgr 62
                                                                                 3101,  // Zpgr 63
                                                                                 17,    // pa_17_Zwangsstellung
                                                                                 7193,  // pa_36_
                                                                                 36,    // pa_36_
                                                                                 7195 }; // Uhrzeit
        /// <summary>
        /// Maps a nibble 0..15 to its uppercase hex digit for the ByteArray decoding. For example,
        /// byte 0x3C is split into 3 and 12 and becomes the two characters "3C".
        /// </summary>
        readonly static char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Decodes the values before the interlock flags. VerriegelungenAuslesen resets some hidden
        /// items with range errors to their default value, and with the order swapped, that reset
        /// would be overwritten again by the decoded values. Both steps return at once when the
        /// database has no current protocol (index -1), so offline this method changes nothing.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Fills item values from the image bytes at the positions given by dbSPPTabelle.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            // Applies the already loaded visibility structure Regler.stSichtbarkeit to directory
            // and parameter flags.
            VerriegelungenAuslesen(a_data, Regler);

        }

        /// <summary>
        /// Builds the image for a write to the controller. It resets all 4096 bytes, zeroes the
        /// flag areas, writes parameter 130 at a position read from an XML device file, and finally
        /// encodes every parameter item. The XML part has no catch, so a missing file, topic or row
        /// aborts the method after the reset but before any parameter is encoded.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            // Every byte not later covered by a parameter keeps 0xFF. The loop indexes up to 4095,
            // so the image array must hold at least 4096 bytes, which the Reglerabbild constructor
            // guarantees.
            for (i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;      // Wegen evtl. U-Lese/Schreib-Bug
            }
            // plausibilitätsdummies stellen
            Regler.aDatentraegerabbild[4] = 0;
            // Bytes 4 to 24 start at 0 instead of 255. The old-image copy sets bits in these bytes
            // with OR only, so they must begin cleared. For example, ids 301..323 land in bytes
            // 4..6 and ids 1001..1023 in bytes 22..24.
            Regler.aDatentraegerabbild[5] = 0;
            Regler.aDatentraegerabbild[6] = 0;
            Regler.aDatentraegerabbild[7] = 0;
            Regler.aDatentraegerabbild[8] = 0;
            Regler.aDatentraegerabbild[9] = 0;
            Regler.aDatentraegerabbild[10] = 0;
            Regler.aDatentraegerabbild[11] = 0;
            Regler.aDatentraegerabbild[12] = 0;
            Regler.aDatentraegerabbild[13] = 0;
            Regler.aDatentraegerabbild[14] = 0;
            Regler.aDatentraegerabbild[15] = 0;
            Regler.aDatentraegerabbild[16] = 0;
            Regler.aDatentraegerabbild[17] = 0;
            Regler.aDatentraegerabbild[18] = 0;
            Regler.aDatentraegerabbild[19] = 0;
            Regler.aDatentraegerabbild[20] = 0;
            Regler.aDatentraegerabbild[21] = 0;
            Regler.aDatentraegerabbild[22] = 0;
            Regler.aDatentraegerabbild[23] = 0;
            Regler.aDatentraegerabbild[24] = 0;

            // Bytes 323 to 328 are zeroed for the same reason. The flag range for ids 2413..2435
            // is ORed into bytes 323..325.
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // Uses the first protocol table of the main table of the first item's database, so
            // a_data must contain at least one item.
            IBaseSdcTable xmlProtocolTable = (a_data[0].database).currentMainTable.sdcProtcolTables[0];
            // The file name comes from the protocol's communication parameters.
            string stxmlDatabaseFilename = xmlProtocolTable.getCommunicationParameterValue("DatabaseFilename");

            // If "DatabaseFilename" is not set, the name is built from "DatabaseFile" plus ".xml".
            // In C#, concatenating null with ".xml" yields just ".xml", so a missing second key
            // still produces a name, which then fails to load.
            if (stxmlDatabaseFilename == null)
                stxmlDatabaseFilename = xmlProtocolTable.getCommunicationParameterValue("DatabaseFile") + ".xml";



            // The topic selects which device list entry in the XML file describes this controller.
            string strTopic = xmlProtocolTable.getCommunicationParameterValue("Topic");

            XmlDocument doc = new XmlDocument();
            // The file is resolved relative to the parent of the module directory, for example
            // ModuleDirectory + "/../" + name. XmlDocument.Load throws if the file cannot be read
            // or parsed.
            doc.Load(((a_data[0].database.getAdditionalValue("ModuleDirectory"))).ToString() + "/../" + stxmlDatabaseFilename);

            XmlElement root = doc.DocumentElement;
            // Finds the first Geraeteliste whose Topic child equals strTopic, then takes its
            // Tabelle child, whose text names the element type of the table rows. If no
            // Geraeteliste matches, SelectSingleNode returns null and the chained call throws a
            // NullReferenceException.
            XmlNode xmlNodeReglerTypTable = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic)).SelectSingleNode("./Tabelle");

            // Builds a second XPath from the table element name, for example
            // "descendant::X[ID='130']" when Tabelle contains X. It then parses that row's
            // Position text as the byte offset z. A non-numeric Position throws a FormatException.
            int z = (int.Parse(((root).SelectSingleNode(string.Format("descendant::{0}[ID='130']", xmlNodeReglerTypTable.InnerXml))).SelectSingleNode("./Position").InnerXml));
            // Stores parameter 130 as an unsigned 16-bit value at z and z+1, in the machine's byte
            // order (little-endian on common .NET platforms). For example, 1000 becomes the bytes
            // 0xE8, 0x03. Values below 0 or above 65535 make Convert.ToUInt16 throw.
            Array.Copy(BitConverter.GetBytes(
                Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, z, 2); ;



            // The per-parameter encoding runs last, after the fill and the fixed flag areas, so
            // its writes overwrite the 255 fill bytes.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

        }

        /// <summary>
        /// Builds the image from an older parameter list. It does the same reset as
        /// ReglerAbbildGenerieren but without the XML lookup of parameter 130, and uses a table
        /// keyed by the address string instead of an int.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            for (i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;      // Wegen evtl. U-Lese/Schreib-Bug
            }
            // plausibilitätsdummies stellen
            Regler.aDatentraegerabbild[4] = 0;
            Regler.aDatentraegerabbild[5] = 0;
            Regler.aDatentraegerabbild[6] = 0;
            Regler.aDatentraegerabbild[7] = 0;
            Regler.aDatentraegerabbild[8] = 0;
            Regler.aDatentraegerabbild[9] = 0;
            Regler.aDatentraegerabbild[10] = 0;
            Regler.aDatentraegerabbild[11] = 0;
            Regler.aDatentraegerabbild[12] = 0;
            Regler.aDatentraegerabbild[13] = 0;
            Regler.aDatentraegerabbild[14] = 0;
            Regler.aDatentraegerabbild[15] = 0;
            Regler.aDatentraegerabbild[16] = 0;
            Regler.aDatentraegerabbild[17] = 0;
            Regler.aDatentraegerabbild[18] = 0;
            Regler.aDatentraegerabbild[19] = 0;
            Regler.aDatentraegerabbild[20] = 0;
            Regler.aDatentraegerabbild[21] = 0;
            Regler.aDatentraegerabbild[22] = 0;
            Regler.aDatentraegerabbild[23] = 0;
            Regler.aDatentraegerabbild[24] = 0;

            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // Values are taken from the current database by the old entries' ids and written with
            // the old entries' addresses.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }
        /// <summary>
        /// Sequential layout with 1-byte packing means no padding, so the marshalled size is 1 + 4
        /// + 60 = 65 bytes. Marshalling a ByValArray field requires the array to be allocated with
        /// exactly SizeConst elements, which is why each constructor allocates the arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;                      // Boolsche Sichtbarkeit 
            /// <summary>
            /// The count tells VerriegelungenAuslesen how many consecutive parameter items of this
            /// group to visit. Only the first nParameterAnzahl entries of aPAParameterSichtbar are
            /// read.
            /// </summary>
            public int nParameterAnzahl;               // Anzahl Parameter (gefiltert)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;           // Bool-Flags

            /// <summary>
            /// The count parameter is typed byte here, unlike the int parameters of the other
            /// structs. The flag array always gets 60 zeroed entries.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];     // init muss gemacht sein
            }
        }
        /// <summary>
        /// Packed to 1 + 4 + 30 = 35 bytes per function block. In VerriegelungenAuslesen, a count
        /// of 0 switches to the empty-block walk that stops at the FBPARAMETERENDE marker instead
        /// of counting.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;        // Boolsche Sichtbarkeit
            public int nFBParameterAnzahl;      // Anzahl Parameter
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;   // Bool-Flags zur Anzeige

            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {

                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }

        }
        /// <summary>
        /// Packed to 1 + 4 + 48 * 35 = 1685 bytes, because the 48 FBStruct elements are marshalled
        /// inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;      // Boolsche Sichtbarkeit 
            public int nFBAnzahl;      // Anzahl Funktionsblöcke
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;       // Feld der Funktionsblöcke

            /// <summary>
            /// Each of the 48 FBStruct elements is constructed explicitly. default(FBStruct) would
            /// leave aFBParameterSichtbar null and break both marshalling and the flag lookup.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {

                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }
        /// <summary>
        /// Packed to 4 + 10 = 14 bytes. VerriegelungenAuslesen reads aSichtbar[i] for i below
        /// nAnzahlZeitprogramme, so that count must not exceed 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;      // Anzahl Parameter      
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar; 				// Bool-Flags zur Anzeige

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];     // init muss gemacht sein
            }

        }
        /// <summary>
        /// Packed to 4 + 50 = 54 bytes. Only the first nAnzahlItems - 1 flags are applied when
        /// reading.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;      // Anzahl Items      
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;                            // Bool-Flags zur Anzeige

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];     // init muss gemacht sein
            }
        }
        /// <summary>
        /// The full visibility container packs to 4 + 10 * 1685 + 4 + 10 * 65 + 14 + 54 = 17576
        /// bytes. The counts nCOAnzahl and nPAAnzahl bound how many of the ten array slots
        /// VerriegelungenAuslesen walks, so they must not exceed 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            public int nCOAnzahl;                       // Anzahl gesamte COs in Tabelle
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;             // Feld gesamte COs in Tabelle
            public int nPAAnzahl;                        // Anzahl Parametergruppen in Tabelle
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;            // Feld PAs in Tabelle
            public ZeitprogrammeStruct stZPs;    // Zeitprogrammverriegelungen
            public HandbetriebStruct stHandbetrieb;    // Handbetrieb  bzw. Zand-Verriegelungen

            /// <summary>
            /// Every nested struct is constructed so that all fixed-size arrays exist before
            /// marshalling or reading.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];       // init muss gemacht sein
                for (int i = 0; i < 10; i++)
                {
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[10];       // init muss gemacht sein
                for (int i = 0; i < 10; i++)
                {
                    astPAs[i] = new PAStruct(0, 0);
                }

                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }
        /// <summary>
        /// Packed to 14 bytes; the array is always allocated with 14 entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[14];
            }

        }
        /// <summary>
        /// Whole controller image: 4096 data bytes, 17576 bytes of visibility data and 14 global
        /// bytes, 21686 bytes in total when marshalled packed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild; // Datentraegerabbild  
            public Verriegelungen stSichtbarkeit;// Container f. Zustand der Verriegelung
            public GlobalsStruct stGlobals;

            /// <summary>
            /// Creating the image with new Reglerabbild(x) allocates every array.
            /// default(Reglerabbild) has null arrays, and each method in this class would then
            /// throw on first access.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);

            }
        }



        /// <summary>
        /// Decodes each parameter item from the image into its Value string. The type code and
        /// subtype of its DB_ENTRY choose how the bytes at nPos are interpreted. Offline it returns
        /// at once. Any failure on one item is swallowed, and that item keeps its previous value.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Reassigned for every parameter item before use, so a value from the previous item is
            // never carried over.
            int nCommunicationItem = -1;

            CBaseDatabase bd = (CBaseDatabase)a_data[0].database;

            Dictionary<int, string> conversionTable = null;
            // Index -1 means no protocol is active, and then no item value is touched.
            if (bd.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                //Offlinemodus

                return;
            }

            //Wenn diese Anweisungen abgearbeitet wird, dann ist das auf jeden Fall ein Update nach einem Versionswechsel /Treiberupdate:
            IDictionary<int, IBaseParameter> parameters = (bd).versionTableInternal.currentParameterTable.parameters;
            // The conversion table is only fetched while converting, and only if the version table
            // has parameters. It maps parameter ids to address strings and is stored as
            // application-domain data under "convertParameters".
            TTV4Action currAction = ((bd).getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            if (parameters != null && currAction == TTV4Action.Convert)
            {
                // The as-cast yields null if the stored data has another type or is absent, and
                // then no fallback addresses are used.
                conversionTable = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Only parameter items are decoded; directories and markers in the list are
                    // skipped.
                    if (a_data[i] is IBaseParameter)
                    {

                        //Da die "alte" Firmware im Regler uns extrem viele leere Strings übergibt, während das Werttabellenformat von IXRIRIO das nicht zuläßt...
                        int currentParamID = ((a_data[i] as IBaseParameter)).id;
                        // A null address gives -1. A non-numeric address makes Convert.ToInt32
                        // throw, and the catch below then skips the item.
                        nCommunicationItem = ((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;
                        // The conversion table is consulted only when the item itself has no
                        // address. For example, an item with id 42 and no address uses the address
                        // stored under key 42, if there is one.
                        if (nCommunicationItem == -1 && conversionTable != null && conversionTable.ContainsKey(currentParamID) && conversionTable[currentParamID] != null)
                        {
                            nCommunicationItem = Convert.ToInt32(conversionTable[currentParamID]);
                        }
                        // When both the item address and the table fallback are missing, the item
                        // is left untouched.
                        if (nCommunicationItem != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY nEntry;
                            if (nCommunicationItem != -1)
                            {
                                // A resolved number, whether from the item or the table, is looked
                                // up through Utility.
                                nEntry = Utility.GetXMLData(nCommunicationItem, dbSPPTabelle);
                            }
                            else
                            {
                                // This branch needs nCommunicationItem == -1 while the item has an
                                // address. The earlier assignment never produces that combination
                                // except for an address string that itself parses to -1.
                                nEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            }
                            // strType holds the numeric DataType code. A non-numeric value throws,
                            // and the item is skipped by the catch.
                            DataType nDatentyp = (DataType)int.Parse(nEntry.strType);
                            int nStrLen = 0;
                            int nBit = 0;
                            int nMask = 0;
                            int n2BitAdress = 0;
                            int nHelpInt = 0;
                            int nBa_bits = 0;
                            double lfParVal = 0.0;
                            // 99999 is only replaced for ErrMsgCodeFrom2Reg entries, whose subtype
                            // carries the second address.
                            int n2BitAdressForSpecialParams = 99999;

                            // x-tra Behandlung f. alle Parameter

                            if (nEntry.strSubType != "")
                            {
                                // For Text and ByteArray the subtype is the byte length; for
                                // example "8" reads 8 bytes.
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nStrLen = int.Parse(nEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    // For ByteWMZ1ModeOrTariff the subtype selects the part of the
                                    // byte: 1 means the low seven bits, anything else means bit 7.
                                    nBa_bits = int.Parse(nEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)  // Testbetrieb
                                {
                                    // The subtype has the form "bit,address". For example "6,210"
                                    // gives nBit 6, mask 0x40 and the second word at byte 210.
                                    // Without a comma, IndexOf returns -1 and the whole string is
                                    // parsed as the address, but Substring(0, -1) then throws and
                                    // the item is skipped.
                                    n2BitAdress = nEntry.strSubType.IndexOf(',');
                                    n2BitAdressForSpecialParams = int.Parse(nEntry.strSubType.Substring(n2BitAdress + 1));
                                    nBit = int.Parse(nEntry.strSubType.Substring(0, n2BitAdress));
                                    nMask = 0x01 << nBit;
                                }
                                else
                                {
                                    // For all other types the subtype is the bit number, for
                                    // example "3" gives mask 0x08. With an empty subtype, nBit and
                                    // nMask stay 0, so a BitsInByte value always reads as 0.
                                    nBit = int.Parse(nEntry.strSubType);
                                    nMask = 0x01 << nBit;
                                }
                            }

                            int value = 0;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Single byte written out as 0..255; Byte and ByteNoOffset are
                                    // decoded identically here.
                                    a_data[i].Value = Regler.aDatentraegerabbild[nEntry.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:

                                    // Reads a 16-bit word at nPos so that bit numbers 8..15 reach
                                    // the next byte. For example, nBit 9 (mask 0x200) yields bit 1
                                    // of byte nPos+1. At nPos 4095 the word read runs past the
                                    // array and throws.
                                    value = BitConverter.ToInt16(Regler.aDatentraegerabbild, nEntry.nPos) & nMask;
                                    value >>= nBit;
                                    a_data[i].Value = value.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    value = 0;

                                    // Three-state value spread over two words, using the same bit
                                    // number in both.
                                    int nHelpInt2 = BitConverter.ToInt16(Regler.aDatentraegerabbild, nEntry.nPos) & nMask;
                                    nHelpInt2 >>= nBit;

                                    // If the bit in the second word is clear, the result is 2
                                    // whatever the first word says; otherwise it is the first
                                    // word's bit. Second 1 and first 1 gives 1, second 1 and first
                                    // 0 gives 0, which mirrors the encoding in
                                    // ParameterWerteInReglerabbildKopieren.
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, n2BitAdressForSpecialParams)) & nMask) >> nBit == 0) // Teste Bit 6 in FGRegler_SPP
                                    {
                                        value = 2;
                                    }
                                    else
                                    {
                                        value = nHelpInt2;
                                    }

                                    a_data[i].Value = value.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // The two parts are returned unshifted. For byte 0xC5, subtype
                                    // 1 gives 69, and any other subtype gives 128 rather than 1.
                                    if (nBa_bits == 1)
                                        a_data[i].Value = ((Regler.aDatentraegerabbild[nEntry.nPos]) & 0x7F).ToString();
                                    else
                                        a_data[i].Value = ((Regler.aDatentraegerabbild[nEntry.nPos]) & 0x80).ToString();
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Unsigned read, so 0xFFFF gives 65535 and never a negative
                                    // number.
                                    nHelpInt = (BitConverter.ToUInt16(Regler.aDatentraegerabbild, nEntry.nPos));
                                    a_data[i].Value = nHelpInt.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    nHelpInt = (int)Regler.aDatentraegerabbild[nEntry.nPos];
                                    // Offset temperature code: bytes 0..234 map to -30..204, and
                                    // bytes 235..255 map to -50..-30. For example, byte 50 gives
                                    // 20 and byte 245 gives -40.
                                    nHelpInt = nHelpInt >= 0 && nHelpInt <= 234 ? nHelpInt - 30 : nHelpInt - 285;

                                    a_data[i].Value = nHelpInt.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half-degree steps, so byte 41 gives 20.5. The value is
                                    // formatted with the current culture and may therefore use a
                                    // comma as decimal separator.
                                    lfParVal = ((double)Regler.aDatentraegerabbild[nEntry.nPos]) / 2;
                                    a_data[i].Value = lfParVal.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // High byte is the month, low byte the day. For example,
                                    // 0x0305 (March 5) becomes 64 in a non-leap year and 65 in a
                                    // leap year, because the month lengths are taken from the
                                    // current year.
                                    nHelpInt = (System.BitConverter.ToInt16(Regler.aDatentraegerabbild, nEntry.nPos));
                                    string strDatex = "";
                                    SetDayOfYear((nHelpInt >> 8) & 0xFF, nHelpInt & 0xFF, ref strDatex);
                                    a_data[i].Value = strDatex;
                                    break;
                                case DataType.Text:
                                    // Reads exactly nStrLen ASCII bytes and trims NUL characters
                                    // from both ends, so a zero-padded field yields the shorter
                                    // text.
                                    string strPar = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, nEntry.nPos, nStrLen).Trim('\0');
                                    a_data[i].Value = strPar;
                                    break;
                                case DataType.ByteArray:  //VISIBLE_MEMORY
                                    // Two hex digits per byte, high nibble first. For example,
                                    // bytes 0x0A, 0xFF become "0AFF".
                                    char[] aString = new char[nStrLen * 2];
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        byte bytVal = Regler.aDatentraegerabbild[j + nEntry.nPos];
                                        aString[2 * j] = HEX_TABLE[bytVal >> 4];
                                        aString[2 * j + 1] = HEX_TABLE[bytVal & 0x0F];
                                    }
                                    a_data[i].Value = new string(aString);
                                    break;
                            }

                        }



                    }
                }
                catch (Exception)
                {

                }

            }
        }

        /// <summary>
        /// Encodes each parameter item with an address back into the image at its DB_ENTRY
        /// position. Items that share an address across several instances are merged first, so that
        /// one chosen value is written. Offline it returns before writing anything. An exception on
        /// one item skips only that item.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Holds the item whose value is actually encoded; the duplicate handling below may
            // switch it to another item sharing the address.
            IBaseParameter paramToBeCopied = null;

            // One row per entry of aDoppelteSDCEintraegeMitAndererRange: column 0 is 1 once the
            // address has been seen, and column 1 is the list index of that first item. The array
            // starts zeroed, so every address starts unseen.
            Int32[,] editedDoubleMultiorgSDCAdresses = new Int32[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            // Read before the offline check because the Byte overflow case below depends on
            // whether the action is LoadFile.
            TTV4Action currAction = ((a_data[0].database.getAdditionalValue("OperatingMode")) as IOperatingMode).getAction();
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Items without an address, including those that only have a conversion-table
                    // entry, are not encoded here.
                    if ((a_data[i] is IBaseParameter) && (a_data[i].communicationItem != null))
                    {
                        DB_ENTRY nEntry = new DB_ENTRY();

                        // A missing table key throws KeyNotFoundException, and the item is skipped
                        // by the catch.
                        nEntry = GetXMLData(a_data[i], dbSPPTabelle);

                        // Parsed again as int for comparison with the duplicate address arrays.
                        int nCommunicationItem = int.Parse(a_data[i].communicationItem);
                        // The subtype parsing below follows the same rules as in
                        // ParameterWerteAuslesen, so encoding and decoding agree on bit numbers
                        // and lengths.
                        DataType nDatentyp = (DataType)int.Parse(nEntry.strType);
                        int nStrLen = 0;
                        int nBit = 0;
                        int nMask = 0;
                        int n2BitAdress = 0;
                        int nSubType = 0;
                        int nBa_bits = 0;
                        int n2BitAdressForSpecialParams = 99999;

                        // x-tra Behandlung f. alle Parameter

                        if (nEntry.strSubType != "")
                        {
                            if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                            {
                                nStrLen = int.Parse(nEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nSubType = int.Parse(nEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)  // Testbetrieb
                            {
                                n2BitAdress = nEntry.strSubType.IndexOf(',');
                                n2BitAdressForSpecialParams = int.Parse(nEntry.strSubType.Substring(n2BitAdress + 1));
                                nBit = int.Parse(nEntry.strSubType.Substring(0, n2BitAdress));
                                nMask = 0x01 << nBit;
                            }
                            else
                            {
                                nBit = int.Parse(nEntry.strSubType);
                                nMask = 0x01 << nBit;
                            }
                        }
                        byte bytVal = 0;
                        bool boCopyOK = true;
                        // Reset for every item, so a replacement chosen for a previous item never
                        // leaks into this one.
                        paramToBeCopied = (IBaseParameter)a_data[i];
                        //Multiorganisationsinstanzierungen bei Multiorganregler beachten


                       if((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide ||(a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                        { 
                            
                            // Applies only when the item has the hide or the visible flag. The
                            // first item with a listed address is only remembered and not written.
                            // A later item with that address is written, comparing its value with
                            // the remembered first item. An address that occurs only once under
                            // these flags is therefore never encoded and keeps the byte it had
                            // before.
                            for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                            {
                                //Falls PA editierbar ist, doppelte Paramater aber unsichtbar sind
                                if (nCommunicationItem == aDoppelteSDCEintraegeMitAndererRange[k])
                                {
                                    
                                    // Deferred: writing waits until a second instance of the
                                    // address is reached.
                                    boCopyOK = false; // Zwischengespeichert
                                    if (editedDoubleMultiorgSDCAdresses[k,0] == 0)
                                    {
                                        //Bei der ersten Übertragung wird das Organ als Referenz gespeichert
                                        editedDoubleMultiorgSDCAdresses[k,0] = 1;
                                        // Every later instance compares with this first index, not
                                        // with the instance just before it. A third instance is
                                        // measured against the first one too.
                                        editedDoubleMultiorgSDCAdresses[k,1] = i;
                                    }
                                    else
                                    {
                                        boCopyOK = true;
                                        // Only differing values need merging; equal values are
                                        // written as they are.
                                        if (a_data[i].intValue != a_data[editedDoubleMultiorgSDCAdresses[k,1]].intValue)  // Wert vom aktuellen Org z.B. Org 3 
                                        {
                                          
                                            // A later instance still at its default value takes
                                            // the first instance's value, unless the address is
                                            // also in the blind-sync list. For example, first 3
                                            // and later at default 0: the later item becomes 3 and
                                            // 3 is written.
                                            if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue) ) 
                                            {
                                   
                                                // Besondere Behandlung im Falle Zustand des aktuellen Orgs ist invisible: 
                                                // DefaultDauerselbsttest_fr_OFF auf PB für Org3 editierbar aus Zustand
                                                // Zündung, Invisible PB für Org2,4,5
                                                // DefaultDauerselbsttest_fr_OFF auf PB für Org3 ist Eingefroren (gibt Defaultwert zurück) aus dem Zustand
                                                // Zündung im Aktionsmod Paramter -> Reglerdatenauswertung m. dont copy as blind values
                                                // Werden die Org-Daten lesend von der Maschine zurückgelesen ist das nicht einmal
                                                // zwingend notwendig.

                                              if(!(Array.Exists(aDoppelteSDCEintraegeOhneAndererRange, x=>x==nCommunicationItem)))
                                                a_data[i].intValue = a_data[editedDoubleMultiorgSDCAdresses[k,1]].intValue;
                                            }
                                            else
                                            {
                                                //Sonderbehandlung benötigt: Bei invisble-Parameter in pam.
                                                if (Array.Exists(aDoppelteSDCEintraegeOhneAndererRange, x=>x==nCommunicationItem) )
                                                {
                                                  
                                                    // When the later instance holds a non-default value
                                                    // and the first instance is not visible, the first
                                                    // item's Value is overwritten. Its image bytes are
                                                    // not re-encoded here, because the first instance
                                                    // was deferred.
                                                    if ((a_data[ editedDoubleMultiorgSDCAdresses[k,1] ].parameterFlags & TParameterFlags.FlagVisible)  != TParameterFlags.FlagVisible)
                                                    {
                                                        a_data[editedDoubleMultiorgSDCAdresses[k,1]].Value = a_data[i].Value;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        
                        // Reached by non-duplicate addresses, by second and later duplicates, and
                        // by items that carry neither hide nor visible flag.
                        if (boCopyOK)
                        {
                            //Wenn PA entweder in der Treedata im PAM invisible, oder disabled ist, den alten Wert für PA als Kopie verwenden:
                        if(Array.Exists(aDoppelteSDCEintraegeMitAndererRange, x=>x==nCommunicationItem) || Array.Exists(aDoppelteSDCEintraegeOhneAndererRange,x=>x==nCommunicationItem))
                        {
                              // For addresses in either list, collects every parameter item whose
                              // address string equals this one. The collection is a lazy LINQ
                              // query, re-evaluated on each Count or enumeration below.
                              var doppelteMultiorgSdcAdressenOrgX = 
                                   a_data.Where( c => c is IBaseParameter && ( (c as IBaseParameter).communicationItem == paramToBeCopied.communicationItem));
                          
                              if (doppelteMultiorgSdcAdressenOrgX.Count() > 1)
                              {    
                                    // Value strings are compared with the string operator, so "5"
                                    // and "5.0" count as different.
                                    var nonEqualValues = doppelteMultiorgSdcAdressenOrgX.Where(x=>(x as IBaseParameter).Value!= paramToBeCopied.Value);

                                    if(nonEqualValues.Count() > 0)         
                                    {
                                        // Keeps the items that have any flag other than FlagHide
                                        // set. The first of them becomes the source of the encoded
                                        // value.
                                        var visible = nonEqualValues.Where(s=> ( s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                        var visibleCount = visible.Count();
                                        try
                                        {
                                            // When no item qualifies, First throws
                                            // InvalidOperationException, the empty catch swallows
                                            // it, and the current item's own value is encoded.
                                            paramToBeCopied = (IBaseParameter)visible.First();
                                        }
                                        catch{}

                                    }  
                              }
                         }





                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                try
                                {
                                    // Convert.ToByte throws OverflowException for values below 0
                                    // or above 255; that case is handled below.
                                    bytVal = Convert.ToByte(paramToBeCopied.intValue);
                                    Regler.aDatentraegerabbild[nEntry.nPos] = bytVal;
                                }
                                catch (OverflowException)

                                {
                         
                                    // Only parameter id 6 is allowed to exceed a byte, and only
                                    // when downloading. The low part is written to this byte and
                                    // the high part to the parameter with id 8. Example: 300 gives
                                    // a low byte of 44 and a high part of 1. From 4096 upward the
                                    // high part starts at bit 12. In every other
                                    // overflow case bytVal is still 0, so 0 is written.
                                    if(currAction == TTV4Action.LoadFile && paramToBeCopied.id == 6 && (paramToBeCopied.intValue) > 0xFF)
                                    {
                                        int high = 0;
                                        if (paramToBeCopied.intValue >= 4096)
                                        {
 
                                            // For 4096 and above, the high part starts at bit 12.
                                            // For example, 5000 gives a low byte of 136 and a high
                                            // part of 1.
                                            bytVal = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                            high = ((paramToBeCopied.intValue & ~0xFFF) >> 12);
                                        }
                                        else
                                        {
                                            bytVal = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                            high = ((paramToBeCopied.intValue & ~0xFF) >> 8);
                                        }
                                       // Finds the items with parameter id 8, despite the variable
                                       // name. The high part is only set on the item, so it
                                       // reaches the image only when this loop reaches and encodes
                                       // that item afterwards.
                                       IEnumerable<ITreeItem> idFive = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                        if (idFive.Count() > 0)
                                           idFive.First().intValue = high;

                                  
                                    }
                                    Regler.aDatentraegerabbild[nEntry.nPos] = bytVal;

                                }

                                break;
                            case DataType.BitsInByte:
                                // Bit numbers above 7 need a 16-bit read-modify-write across nPos
                                // and nPos+1. For example, nBit 10 with value 1 clears 0x400 and
                                // sets it again, which is bit 2 of byte nPos+1.
                                if (nBit > 7)
                                {
                                    int nRelHelp = 0;
                                    bytVal = Convert.ToByte(paramToBeCopied.intValue);
                                    nRelHelp = Regler.aDatentraegerabbild[nEntry.nPos];
                                    nRelHelp += Regler.aDatentraegerabbild[nEntry.nPos + 1] << 8;
                                    nRelHelp &= ~nMask;
                                    nRelHelp |= bytVal << nBit;
                                    Regler.aDatentraegerabbild[nEntry.nPos] = (byte)nRelHelp;
                                    Regler.aDatentraegerabbild[nEntry.nPos + 1] = (byte)(nRelHelp >> 8);
                                }
                                else
                                {
                                    // Clears the target bit first, so the previous 255 fill does
                                    // not survive. The value is shifted without masking, so only 0
                                    // and 1 leave neighbouring bits untouched.
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= (byte)~nMask;
                                    bytVal = Convert.ToByte(paramToBeCopied.intValue);
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= (byte)(bytVal << nBit);
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:

                                int nRelHelpBit1 = 0; int nRelHelpBit2 = 0;

                                // Mapping back to the two bits: 2 gives (0,0), 1 gives (1,1) and 0
                                // gives (0,1). Any other value up to 255 keeps (0,0) and decodes
                                // as 2. Above 255, Convert.ToByte throws and nothing is written.
                                if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                {
                                    nRelHelpBit1 = 0;
                                    nRelHelpBit2 = 0;
                                }
                                if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                {
                                    nRelHelpBit1 = 1;
                                    nRelHelpBit2 = 1;
                                }
                                if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                {
                                    nRelHelpBit1 = 0;
                                    nRelHelpBit2 = 1;
                                }
                                // The same mask and bit number are applied at both addresses. With
                                // the 99999 default, the second address would be out of range, so
                                // only entries with a "bit,address" subtype can succeed.
                                if (nBit > 7)
                                {
                                    int nRelHelp1 = 0;
                                    nRelHelp1 = Regler.aDatentraegerabbild[nEntry.nPos];
                                    nRelHelp1 += Regler.aDatentraegerabbild[nEntry.nPos + 1] << 8;
                                    int nRelHelp2 = 0;
                                    nRelHelp2 = Regler.aDatentraegerabbild[n2BitAdressForSpecialParams];
                                    nRelHelp2 += Regler.aDatentraegerabbild[n2BitAdressForSpecialParams + 1] << 8;
                                    nRelHelp1 &= ~nMask;
                                    nRelHelp2 &= ~nMask;
                                    nRelHelp1 |= nRelHelpBit1 << nBit;
                                    nRelHelp2 |= nRelHelpBit2 << nBit;
                                    Regler.aDatentraegerabbild[nEntry.nPos] = (byte)nRelHelp1;
                                    Regler.aDatentraegerabbild[nEntry.nPos + 1] = (byte)(nRelHelp1 >> 8);
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams] = (byte)nRelHelp2;
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams + 1] = (byte)(nRelHelp2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= (byte)~nMask;
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams] &= (byte)~nMask;
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= (byte)(nRelHelpBit1 << nBit);
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams] |= (byte)(nRelHelpBit2 << nBit);
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Subtype 1 keeps bit 7 and ORs the value into the low bits.
                                // Otherwise the low seven bits are kept and the value is ORed in,
                                // so the value is expected as 0 or 128, as the decoding produces.
                                // For example, byte 0x85 with value 0 becomes 0x05.
                                if (nSubType == 1)
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // GetBytes receives an int here, producing four bytes. Only the
                                // first two are copied, which on little-endian machines are the
                                // low 16 bits.
                                nBa_bits = Convert.ToUInt16(paramToBeCopied.intValue);
                                Array.Copy(BitConverter.GetBytes(nBa_bits), 0, Regler.aDatentraegerabbild, nEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                int nHelp2 = Convert.ToInt16(paramToBeCopied.intValue);
                                // Inverse of the decoding. -30..204 add 30, other values add 285,
                                // so -50..-31 map to 235..254. A value such as 300 gives 585,
                                // Convert.ToByte throws, and the item is skipped.
                                nBa_bits = nHelp2 >= -30 && nHelp2 <= 204 ? nHelp2 + 30 : nHelp2 + 285;
                                Regler.aDatentraegerabbild[nEntry.nPos] = Convert.ToByte(nBa_bits);
                                break;
                            case DataType.ByteRoomRef:
                                // The double is doubled and truncated, so 20.5 gives 41 and 20.7
                                // also gives 41.
                                nBa_bits = (int)(paramToBeCopied.doubleValue * 2);
                                Regler.aDatentraegerabbild[nEntry.nPos] = Convert.ToByte(nBa_bits);
                                break;
                            case DataType.DayOfYear:
                                // GetDate turns a day-of-year number into month << 8 | day. For
                                // example, "64" gives 0x0305 in a non-leap year; only the low two
                                // bytes are copied.
                                nBa_bits = GetDate(paramToBeCopied.Value);

                                Array.Copy(BitConverter.GetBytes(nBa_bits), 0, Regler.aDatentraegerabbild, nEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                // ASCII encoding turns non-ASCII characters into '?'. The field is
                                // cut at nStrLen bytes or padded with zero bytes up to that
                                // length.
                                byte[] aString = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                for (int j = 0; j < nStrLen; j++)
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos + j] = (j < aString.Length) ? aString[j] : (byte)0;
                                }
                                break;
                            case DataType.ByteArray:  //VISIBLE_MEMORY
                                int nCurrValueLen = paramToBeCopied.Value.Length;
                                string strValue = paramToBeCopied.Value;
                                // Pads the hex string on the right with '0' to 2 * nStrLen digits.
                                // For example, "A1B" with length 2 becomes "A1B0", written as
                                // 0xA1, 0xB0. Longer strings are cut, and a non-hex digit throws.
                                for (int j = nCurrValueLen; j < nStrLen * 2; j++)
                                {
                                    strValue += "0";
                                }
                                for (int j = 0; j < nStrLen; j++)
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos + j] = Convert.ToByte(strValue.Substring(j * 2, 2), 16);
                                }
                                break;
                        }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Writes an older parameter list into the image. Each old entry's id selects the value
        /// from the current database. Flag ids in fixed ranges become single bits in the zeroed
        /// flag bytes; other entries are encoded through the string-keyed table. A second pass
        /// rewrites the values listed as edited in the file. Each entry's failure is caught and
        /// skipped.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int nIndex = 0;
            // Collects entries whose address is not in the table.
            List<ParameterEntry> liOhneSDCEintrag = new List<ParameterEntry>();
          

            // Entries whose id appears in liEditierteWerteLautDatei; the second loop writes them
            // again.
            List<ParameterEntry> liEditierteWerte = new List<ParameterEntry>();
            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {

                

                // The value comes from the current database parameter with the same id, not from
                // the old entry. An unknown id throws and the entry is skipped.
                string sValue = (a_data[0].database).currentParameterTable.parameters[int.Parse(Olda_data[i].Id)].Value;
                //Inhalt auf gueltige Zahl umwandeln
                string sValueOriginal = sValue;
                // Decimal strings are reduced to an integer string. "7.999" is rounded up to "8",
                // any other fraction is cut, so "12.5" gives "12". sValueOriginal keeps the
                // unchanged text for types that need decimals.
                if (sValue.Contains("."))
                {
                    if (sValue.Contains(".999"))
                        sValue = Convert.ToString(Convert.ToInt32(sValue.Substring(0, sValue.IndexOf("."))) + 1);
                    else
                        sValue = sValue.Substring(0, sValue.IndexOf("."));
                }
                int id = int.Parse(Olda_data[i].Id);
                // Ids in lisInKonsistenteFlagVar, for example "9" or "17", are never written from
                // the old list.
                if (!(lisInKonsistenteFlagVar.Contains(Olda_data[i].Id)))
                {
                    // Flag ids are packed bitwise from byte 4 on. For example, id 309 gives offset
                    // 9, byte 4 + 9 / 8 = 5 and bit 9 % 8 = 1. The value is ORed in, so only 0 or
                    // 1 is expected and a bit can only be set, never cleared.
                    if (id > 300 && id < 324)
                    {
                        nIndex = id - 300;
                        nIndex = 4 + nIndex / 8;
                        int nBit = (id - 300) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 400 && id < 424)
                    {
                        // Same packing for ids 401..423, starting at byte 7.
                        nIndex = id - 400;
                        nIndex = 7 + nIndex / 8;
                        int nBit = (id - 400) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 2300 && id < 2324)
                    {
                        // This range subtracts 500 and clears the bit before setting it. For
                        // example, id 2301 gives offset 1801, byte 25 + 225 = 250 and bit 1.
                        nIndex = id - 500;
                        nIndex = 25 + nIndex / 8;
                        int nBit = (id - 500) % 8;
                        Regler.aDatentraegerabbild[nIndex] &= (byte)~(1 << nBit);
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);

                    }
                    else if (id > 600 && id < 624)
                    {
                        // Ids 601..623 start at byte 10.
                        nIndex = id - 600;
                        nIndex = 10 + nIndex / 8;
                        int nBit = (id - 600) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 700 && id < 724)
                    {
                        // Ids 701..723 start at byte 13.
                        nIndex = id - 700;
                        nIndex = 13 + nIndex / 8;
                        int nBit = (id - 700) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 800 && id < 824)
                    {
                        // Ids 801..823 start at byte 16.
                        nIndex = id - 800;
                        nIndex = 16 + nIndex / 8;
                        int nBit = (id - 800) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 900 && id < 924)
                    {
                        // Ids 901..923 start at byte 19.
                        nIndex = id - 900;
                        nIndex = 19 + nIndex / 8;
                        int nBit = (id - 900) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 1000 && id < 1024)
                    {
                        // Ids 1001..1023 start at byte 22, so their highest bit lands in byte 24,
                        // the last zeroed byte of the first block.
                        nIndex = id - 1000;
                        nIndex = 22 + nIndex / 8;
                        int nBit = (id - 1000) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else if (id > 2412 && id < 2436)
                    {
                        // Ids 2413..2435 start at byte 323, inside the second zeroed block.
                        nIndex = id - 2412;
                        nIndex = 323 + nIndex / 8;
                        int nBit = (id - 2412) % 8;
                        Regler.aDatentraegerabbild[nIndex] |= (byte)(Int32.Parse(sValue) << nBit);
                    }
                    else
                    {
                        //Editierbar aber nicht in der Wertetabelle aufgeführt und nicht globales Flag
                        if ( liEditierteWerteLautDatei.Contains(id.ToString()))
                        {
                            // An entry can be both written here and queued for the second pass;
                            // the second write then overwrites the first.
                            liEditierteWerte.Add(Olda_data[i]);
                        }
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[i].communicationItem];
                            // Entries are written here when the table entry allows offline writing
                            // or offline reading.
                            if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
                            {
                                string communicationItem = Olda_data[i].communicationItem;
                                DB_ENTRY nEntry = dbSPPTabelle[communicationItem];
                                // ByteRoomRef and Text receive the untruncated text, for example
                                // "20.5", because truncation would lose the half degree or change
                                // the text. All other types receive the integer string.
                                InsertItemToOldAbbild((DataType)int.Parse(nEntry.strType), ((DataType)int.Parse(nEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(nEntry.strType) == DataType.Text) ? sValueOriginal : sValue, nEntry, Regler, Olda_data[i]);// bei OfflineRead ist es ein Wert mit Range
                            }
                        }
                        else
                        {
                            // Entries without a table entry get no image bytes.
                            liOhneSDCEintrag.Add(Olda_data[i]);
                        }
                    }
                }
               }
                catch (Exception)
                {

                }
            }
            //Jetzt noch die Besonderheiten behandeln, bezogen auf global editierbare Paramter. Das sind FlowParams und Verriegelungsparams die offline editiert werden können
            //Vorher erst die globalen Paramter, die inkonsistent sind wieder entfernen
            List<string> kFlagEditierteWerte = new List<string>();
            // Builds the addresses of the consistent flag ids with a leading '&', for example
            // "&10". Edited entries with such addresses are left out of the second pass.
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                kFlagEditierteWerte.Add("&" + lisKonsistenteFlagVar[i]);
            }
            for (int i = 0; i < liEditierteWerte.Count; i++)
            {
                try
                {
                bool boExistiertKFlag = false;
                // Compares the entry's full address string, so only addresses written with the '&'
                // prefix match.
                if (kFlagEditierteWerte.Contains(liEditierteWerte[i].communicationItem))
                    boExistiertKFlag = true;

                if (!boExistiertKFlag)
                {
                    // Value selection and decimal handling are the same as in the first loop.
                    string sValue = (a_data[0].database).currentParameterTable.parameters[int.Parse(liEditierteWerte[i].Id)].Value;
                    //Inhalt auf gueltige Zahl umwandeln
                    string sValueOriginal = sValue;
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                            sValue = Convert.ToString(Convert.ToInt32(sValue.Substring(0, sValue.IndexOf("."))) + 1);
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }

                    if (dbSPPTabelle.ContainsKey(liEditierteWerte[i].communicationItem))
                    {

                        // In this pass only offline writing counts; entries that only allow
                        // offline reading are not rewritten.
                        if (dbSPPTabelle[liEditierteWerte[i].communicationItem].bOfflineWrite)
                        {
                            string communicationItem = liEditierteWerte[i].communicationItem;
                            DB_ENTRY nEntry = dbSPPTabelle[communicationItem];

                            InsertItemToOldAbbild((DataType)int.Parse(nEntry.strType), ((DataType)int.Parse(nEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(nEntry.strType) == DataType.Text) ? sValueOriginal : sValue, nEntry, Regler, liEditierteWerte[i]); // wg Invisible Problem
                        }
                    }
                    else
                    {
                        // Special-case für die von WM trifft, da die SdcItems kopiert wurden: Gibt es eine entsprechende WMZ-Adresse im dbSDCORiginal, dann wieder der Treffer von WM
                        string orgSDCAdress = liEditierteWerte[i].communicationItem.Replace("&", "");
                        for (int u = 0; u < Olda_data.Count; u++)
                        {
                            if (Olda_data[u].Id == orgSDCAdress)
                            {
                                string strOrgSdc = Olda_data[u].communicationItem;
                                if (!dbSPPTabelle.ContainsKey(strOrgSdc))
                                    break;
                                DB_ENTRY nOrgEntry = dbSPPTabelle[strOrgSdc];
                                if (!nOrgEntry.bOfflineWrite)
                                    break;
                                InsertItemToOldAbbild((DataType)int.Parse(nOrgEntry.strType), ((DataType)int.Parse(nOrgEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(nOrgEntry.strType) == DataType.Text) ? sValueOriginal : sValue, nOrgEntry, Regler, liEditierteWerte[i]); // wg Invisible Problem
                                // Only the first old entry with a matching id is used. A missing
                                // table entry or one without offline writing ends the search
                                // without writing.
                                break;
                            }
                        }
                    }
                }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Encodes one string value into the image according to the type. It mirrors the per-type
        /// encoding of ParameterWerteInReglerabbildKopieren but parses from text, and it reads
        /// length and bit number directly from the entry's subtype. Parse and overflow errors
        /// propagate to the caller's catch.
        /// </summary>
        static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            byte bytVal = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A value containing any of the letters a-f is read as hex, otherwise as
                    // decimal. So "1F" gives 31, while "15" gives 15 and not 21.
                    if (sValue.IndexOfAny("abcdefABCDEF".ToCharArray()) != -1)
                    {
                        bytVal = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        bytVal = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = bytVal;
                    break;
                case DataType.BitsInByte:
                    // An empty subtype throws here, so BitsInByte entries need a bit number.
                    int nBit = int.Parse(dbEntry.strSubType);
                    int nMask = 0x01 << nBit;
                    // The bit handling matches the new-image encoder: a 16-bit read-modify-write
                    // above bit 7, otherwise a clear-then-set in one byte.
                    if (nBit > 7)
                    {
                        int nRelHelp = 0;
                        bytVal = Convert.ToByte(sValue);
                        nRelHelp = Regler.aDatentraegerabbild[dbEntry.nPos];
                        nRelHelp += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                        nRelHelp &= ~nMask;
                        nRelHelp |= bytVal << nBit;
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nRelHelp;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nRelHelp >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)~nMask;
                        bytVal = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= (byte)(bytVal << nBit);
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:

                    // The byte part is chosen by the entry's id, not by its subtype. Id "832"
                    // writes the low seven bits, id "856" writes bit 7 as 0 or 128, and any other
                    // id leaves the byte unchanged.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x80;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    //Für Flowparameter im Aufgabentyp 01 --> 16bit flag rechts
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x7F;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Convert.ToUInt16 parses the string, so negative or larger values throw.
                    int nHelp = Convert.ToUInt16(sValue);
                    Array.Copy(BitConverter.GetBytes(nHelp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp:
                    int nHelp2 = Convert.ToInt16(sValue);
                    // Same offset coding as elsewhere: for example "-40" becomes 245 and "20"
                    // becomes 50.
                    nHelp = nHelp2 >= -30 && nHelp2 <= 204 ? nHelp2 + 30 : nHelp2 + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nHelp);
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so "20.5" gives 41 whatever the system
                    // locale is.
                    nHelp = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nHelp);
                    break;
                case DataType.DayOfYear:
                    // The string must be a day-of-year number, as produced by the decoding.
                    nHelp = GetDate(sValue);
                    Array.Copy(BitConverter.GetBytes(nHelp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // Cut or padded with zero bytes to the subtype length.
                    int nLen = int.Parse(dbEntry.strSubType);
                    byte[] aString = System.Text.Encoding.ASCII.GetBytes(sValue);
                    for (int i = 0; i < nLen; i++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < aString.Length) ? aString[i] : (byte)0;
                    }
                    break;
                case DataType.ByteArray:
                    // Hex text padded with '0' to twice the byte count, as in the new-image
                    // encoder.
                    int nStrLen = int.Parse(dbEntry.strSubType);
                    int nCurrValueLen = sValue.Length;
                    string strValue = sValue;
                    for (int i = nCurrValueLen; i < nStrLen * 2; i++)
                    {
                        strValue += "0";
                    }
                    for (int i = 0; i < nStrLen; i++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strValue.Substring(i * 2, 2), 16);
                    }
                    break;
            }
        }

        /// <summary>
        /// Encodes a single item into the image without the duplicate merging, without the offline
        /// check and without the id 6 overflow split. An out-of-range Byte value therefore throws
        /// and is swallowed, and nothing is written for that item.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle) 
        {
            try
            {


                if (a_data.communicationItem != null)
                {
                    DB_ENTRY nEntry = new DB_ENTRY();
                    // A missing table key throws KeyNotFoundException, and the empty catch below
                    // ends the call silently.
                    nEntry = GetXMLData(a_data, dbSPPTabelle);
                    // The parsed address is not used further in this method.
                    int nCommunicationItem = int.Parse(a_data.communicationItem);
                    int nEditable = 1;
                    DataType nDatentyp = (DataType)int.Parse(nEntry.strType);
                    int nStrLen = 0;
                    int nBit = 0;
                    int nMask = 0;
                    int n2BitAdress = 0;
                    int nSubType = 0;
                    int nBa_bits = 0;
                    int n2BitAdressForSpecialParams = 99999;


                    // x-tra Behandlung f. alle Parameter

                    if (nEntry.strSubType != "")
                    {
                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                        {
                            nStrLen = int.Parse(nEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nSubType = int.Parse(nEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)  // Testbetrieb
                        {
                            n2BitAdress = nEntry.strSubType.IndexOf(',');
                            n2BitAdressForSpecialParams = int.Parse(nEntry.strSubType.Substring(n2BitAdress + 1));
                            nBit = int.Parse(nEntry.strSubType.Substring(0, n2BitAdress));
                            nMask = 0x01 << nBit;
                        }
                        else
                        {
                            nBit = int.Parse(nEntry.strSubType);
                            nMask = 0x01 << nBit;
                        }
                    }
                    byte bytVal = 0;

                    if (nEditable != 0)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Values above 255 throw here, leaving the image unchanged.
                                bytVal = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[nEntry.nPos] = bytVal;
                                break;
                            case DataType.BitsInByte:
                                // Same two-byte handling as in the bulk encoder for bit numbers 8
                                // to 15.
                                if (nBit > 7)
                                {
                                    int nRelHelp = 0;
                                    bytVal = Convert.ToByte(a_data.intValue);
                                    nRelHelp = Regler.aDatentraegerabbild[nEntry.nPos];
                                    nRelHelp += Regler.aDatentraegerabbild[nEntry.nPos + 1] << 8;
                                    nRelHelp &= ~nMask;
                                    nRelHelp |= bytVal << nBit;
                                    Regler.aDatentraegerabbild[nEntry.nPos] = (byte)nRelHelp;
                                    Regler.aDatentraegerabbild[nEntry.nPos + 1] = (byte)(nRelHelp >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= (byte)~nMask;
                                    bytVal = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= (byte)(bytVal << nBit);
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:

                                int nRelHelpBit1 = 0; int nRelHelpBit2 = 0;

                                // Same three-state mapping: 2 gives (0,0), 1 gives (1,1), 0 gives
                                // (0,1) for the bits at nPos and at the second address.
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nRelHelpBit1 = 0;
                                    nRelHelpBit2 = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nRelHelpBit1 = 1;
                                    nRelHelpBit2 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nRelHelpBit1 = 0;
                                    nRelHelpBit2 = 1;
                                }
                                if (nBit > 7)
                                {
                                    int nRelHelp1 = 0;
                                    nRelHelp1 = Regler.aDatentraegerabbild[nEntry.nPos];
                                    nRelHelp1 += Regler.aDatentraegerabbild[nEntry.nPos + 1] << 8;
                                    int nRelHelp2 = 0;
                                    nRelHelp2 = Regler.aDatentraegerabbild[n2BitAdressForSpecialParams];
                                    nRelHelp2 += Regler.aDatentraegerabbild[n2BitAdressForSpecialParams + 1] << 8;
                                    nRelHelp1 &= ~nMask;
                                    nRelHelp2 &= ~nMask;
                                    nRelHelp1 |= nRelHelpBit1 << nBit;
                                    nRelHelp2 |= nRelHelpBit2 << nBit;
                                    Regler.aDatentraegerabbild[nEntry.nPos] = (byte)nRelHelp1;
                                    Regler.aDatentraegerabbild[nEntry.nPos + 1] = (byte)(nRelHelp1 >> 8);
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams] = (byte)nRelHelp2;
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams + 1] = (byte)(nRelHelp2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= (byte)~nMask;
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams] &= (byte)~nMask;
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= (byte)(nRelHelpBit1 << nBit);
                                    Regler.aDatentraegerabbild[n2BitAdressForSpecialParams] |= (byte)(nRelHelpBit2 << nBit);
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Subtype 1 keeps bit 7 and fills the low bits; otherwise bit 7 is
                                // set from a value of 0 or 128.
                                if (nSubType == 1)
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[nEntry.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Only the first two bytes of the four-byte int are copied, the
                                // low 16 bits on little-endian machines.
                                nBa_bits = Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes(nBa_bits), 0, Regler.aDatentraegerabbild, nEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                int nHelp2 = Convert.ToInt16(a_data.intValue);
                                // -30..204 add 30, others add 285. For example, -40 gives 245;
                                // results above 255 throw.
                                nBa_bits = nHelp2 >= -30 && nHelp2 <= 204 ? nHelp2 + 30 : nHelp2 + 285;
                                Regler.aDatentraegerabbild[nEntry.nPos] = Convert.ToByte(nBa_bits);
                                break;
                            case DataType.ByteRoomRef:
                                // Half-degree steps with truncation, so 21.5 gives 43.
                                nBa_bits = (int)(a_data.doubleValue * 2);
                                Regler.aDatentraegerabbild[nEntry.nPos] = Convert.ToByte(nBa_bits);
                                break;
                            case DataType.DayOfYear:
                                // Day-of-year text becomes month << 8 | day for the current year.
                                nBa_bits = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nBa_bits), 0, Regler.aDatentraegerabbild, nEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                // Cut or zero-padded to nStrLen ASCII bytes.
                                byte[] aString = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < nStrLen; i++)
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos + i] = (i < aString.Length) ? aString[i] : (byte)0;
                                }
                                break;
                            case DataType.ByteArray:
                                // Hex text padded with '0' on the right to 2 * nStrLen digits,
                                // then two digits per byte.
                                int nCurrValueLen = a_data.Value.Length;
                                string strValue = a_data.Value;
                                for (int i = nCurrValueLen; i < nStrLen * 2; i++)
                                {
                                    strValue += "0";
                                }
                                for (int i = 0; i < nStrLen; i++)
                                {
                                    Regler.aDatentraegerabbild[nEntry.nPos + i] = Convert.ToByte(strValue.Substring(i * 2, 2), 16);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null address, so a null looks up key 0. A key that is
        /// not present throws KeyNotFoundException, which every caller handles in its catch.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY nEntry = new DB_ENTRY();
            int nCommunicationItem = Convert.ToInt32(stTreeItem.communicationItem);
            nEntry = dbSPPTabelle[nCommunicationItem];
            return nEntry;
        }

        /// <summary>
        /// Counts the days of the months before nMonth in the current year and adds nDay. For
        /// example, month 3, day 5 gives 64, or 65 in a leap year. The result is returned through
        /// strDatex, and the return value is always 0. A month above 12 makes DaysInMonth throw,
        /// and month 0 or 1 just returns the day.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int i = 1;
            int nDayOfYear = 0;
            for (; i < nMonth; i++)
            {
                nDayOfYear += DateTime.DaysInMonth(DateTime.Now.Year, i);
            }
            nDayOfYear += nDay;
            strDatex = nDayOfYear.ToString();


            // Writes the computed day number to the trace listeners.
            Trace.WriteLine(string.Format("SetDayOfYear >> {0} ", strDatex));
            return (0);
        }

        /// <summary>
        /// Inverse of SetDayOfYear. It sums month lengths of the current year until the sum reaches
        /// the day number, then subtracts the last month again. For example, 64: after March the
        /// sum is 90, minus 31 gives 59, day 5, result 3 &lt;&lt; 8 | 5 = 773. Numbers beyond the
        /// year's last day reach month 13, where DaysInMonth throws.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int i = 1;
            int nTage = 0;
            int nTageSumme = 0;
            int nDay = Convert.ToInt32(strDatum);
            for (; ; i++)
            {
                nTageSumme += DateTime.DaysInMonth(DateTime.Now.Year, i);
                if (nTageSumme >= nDay)
                    break;
            }
            nTageSumme -= DateTime.DaysInMonth(DateTime.Now.Year, i);
            nTage = nDay - nTageSumme;
            return (i << 8) + nTage;
        }

        //******************************************************
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {

            // Applies Regler.stSichtbarkeit to the item list by walking it as a fixed sequence. It
            // starts after the STARTREGLERABBILD marker, then covers CO groups with their function
            // blocks, then PA groups, timer program directories, manual operation items, and
            // finally an optional block after ANFANGWMZCONVERSION. The counts in the structure
            // must match the item layout exactly, because every step only advances nIndex.
            int i = 0;
            int nGruppenStart = 0;
            int nCommunicationItem = 0;
            int nGroupID = 0;
            int nIndex = 0;

            // Offline, no flags are changed.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // offline Modus
                return;
            }


            // A copy of the struct; its arrays are shared with Regler, but here they are only
            // read.
            Verriegelungen oldstruct = Regler.stSichtbarkeit;

            while (a_data[nIndex++].name != "STARTREGLERABBILD") ;

            //		Sichtbarkeitsstruktur mit Auswertungen packen                                                
            try
            {
                // The while loop before this advances nIndex to the item after the
                // STARTREGLERABBILD marker. Without that marker, the index runs off the list and
                // throws.
                for (i = 0; i < oldstruct.nCOAnzahl; i++)
                {
                    //	CO ist sichtbar
                    COStruct stCO = oldstruct.astCOs[i];
                    // The CO directory item takes its visibility from the CO flag.
                    if (stCO.bSichtbar == 1)
                        a_data[nIndex].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                    else
                        a_data[nIndex].directoryFlags &= ~IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;


                    // x-tra-Behandlung jedes CO

                    nIndex++; //	Name des CO übergehen
                    // The item after the CO directory must have a numeric name, the group id,
                    // which the special case below checks for group 9.
                    nGroupID = Convert.ToInt32(a_data[nIndex].name);
                    nIndex++; //	Startmarker CO übergehen

                    //	FBs Verriegelung auslesen
                    nGruppenStart = 0;
                    // The first item of each function block gets the CO visibility. It is hidden
                    // unless the block itself is visible, so both levels take effect.
                    for (nGruppenStart = 0; nGruppenStart < stCO.nFBAnzahl; nGruppenStart++)
                    {
                        if (stCO.bSichtbar == 1)
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        else
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                        FBStruct stFB = stCO.astFBs[nGruppenStart];

                        if (stFB.bSichtbar == 1)
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                        else
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;



                        // After the first item of the block, the next item is also passed over.
                        nIndex += 2; //		Anzeigebalken + FBStart übergehen							


                        //		Spezialfall: leerer FB
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            // A block with count 0 hides every item up to FBPARAMETERENDE, keeping
                            // only the CO visibility. A missing end marker runs off the list and
                            // throws.
                            while (a_data[nIndex].name != "FBPARAMETERENDE")
                            {
                                // geht nur mit Reglereditierbarkeit
                                if (stCO.bSichtbar == 1)
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                                a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            nIndex++;   // Endmarker FB übergehen (FBPARAMETERENDE)
                        }
                        else
                        {
                            //		FB Parameter durchlaufen						    		
                            int nFBParametersSeen = 0;
                            // Each of the nFBParameterAnzahl items uses its own flag from
                            // aFBParameterSichtbar; hidden means FlagHide is set.
                            for (nFBParametersSeen = 0; nFBParametersSeen < stFB.nFBParameterAnzahl; nFBParametersSeen++)
                            {

                                if (stCO.bSichtbar == 1)
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;


                                if (stFB.aFBParameterSichtbar[nFBParametersSeen] == 1)
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                else
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;

                                nIndex++;
                            }

                            // Block index 19 with three parameters in group 9: if an item other
                            // than the end marker follows, the next five items are hidden and set
                            // not visible. A limit or range error on any of them is cleared by
                            // falling back to the default value.
                            if (nGruppenStart == 19 && stFB.nFBParameterAnzahl == 3 && nGroupID == 9 && a_data[nIndex].name != "FBPARAMETERENDE")  // pam 5.2.4 Aktionsparameter
                            {
                                for (int k = 0; k < 5; k++)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;

                                    if ((a_data[nIndex].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                        a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                    }
                                    nIndex++;
                                }
                            }
                            // Skips the block's end item. This assumes a counted block is followed
                            // by exactly one end item.
                            nIndex++;// Übergang FBEnde
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error in the CO walk leaves the method here, so the PA and later sections
                // are not processed.
                throw ex;
            }

            //////////
            //- PAs nach Verriegelung befüllen
            try
            {
                // Each PA group takes three kinds of items: its directory, a numeric name item,
                // and then nParameterAnzahl parameter items.
                for (i = 0; i < oldstruct.nPAAnzahl; i++)
                {
                    PAStruct stPA = oldstruct.astPAs[i];
                    if (stPA.bSichtbar == 1)
                        a_data[nIndex].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                    else
                        a_data[nIndex].directoryFlags &= ~IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;

                    nIndex++;	// Name des PA übergehen

                    // Group 5 keeps its directory visible even when the PA flag says hidden.
                    if (Convert.ToInt32(a_data[nIndex].name) == 5)
                        a_data[nIndex - 1].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                    nIndex++;									// Startmarker PA Tabelle übergehen

                    //	jeden Parameter der sichtbaren PAs auf sichtbar stellen

                    for (int j = 0; j < stPA.nParameterAnzahl; j++)
                    {
                        // A parameter is shown only when both its group and its own flag are 1;
                        // every other case hides it.
                        if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[j] == 1)
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                            // The upper and lower limit flags are cleared together with the range
                            // error below.
                            TParameterFlags mask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            //Besondere Behandlung für nicht sichtbare Params, wenn sie editierbar sind:
                            if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                            {
                                //Multiorganbehandlung
                                nCommunicationItem = int.Parse(a_data[nIndex].communicationItem);
                                for(int k = 0;k < aDoppelteSDCEintraegeMitAndererRange.Length;k++)
                                {       
                                    if(nCommunicationItem == aDoppelteSDCEintraegeMitAndererRange[k] )
                                    {
                                        //Falls PA editierbar ist, doppelte Paramater aber unsichtbar sind
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;    
                                        // Only a hidden duplicate-address item with a range error
                                        // is reset. Limit and range flags are cleared and the
                                        // value falls back to the default, then it is clamped into
                                        // [minValue, maxValue]. For example, a default of 120 with
                                        // maxValue 100 ends as 100.
                                        if (((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError)) == TParameterFlags.FlagRangeError)
                                        {
                                            //!!!!!!!!!!!!!!!!!!!!! riskant
                                            a_data[nIndex].parameterFlags &= ~(mask);


                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;

                                            a_data[nIndex].Value = a_data[nIndex].defaultValue;

                                            // The default text is parsed with the current culture,
                                            // so its decimal separator must match that culture.
                                            if(double.Parse(a_data[nIndex].Value) < a_data[nIndex].minValue)
                                                a_data[nIndex].doubleValue = a_data[nIndex].minValue;
                                            else if (double.Parse(a_data[nIndex].Value) > a_data[nIndex].maxValue)
                                                a_data[nIndex].doubleValue = a_data[nIndex].maxValue;


                                        }
                                    }
                                }    
                            }
                        }
                        nIndex++;
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            //////////
            //- Zeitprogramm-CO-Visibility auslesen
            //////////

            byte[] visible;
            // The timer program flags are read from the shared structure directly.
            visible = Regler.stSichtbarkeit.stZPs.aSichtbar;  //Alle PAs sind Instanziert, deswegen kann dieser Teil so bleiben



            // For each timer program, nIndex moves to the next item whose runtime type name
            // contains "DIRECTORYTABLE", and that directory's visibility is set. At most 10 flags
            // exist.
            for (i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++)
            {
                while (!(a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))) nIndex++;

                if (visible[i] == 1)
                    a_data[nIndex].directoryFlags |= IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                else
                    a_data[nIndex].directoryFlags &= ~IXRIRIO.CoreObjects.TDirectoryFlags.FlagVisible;
                nIndex++;
            }
            //////////
            //- Handbetriebsberechtigungen und Zeitprogramm-Col-Parameter auslesen		
            //////////
            byte[] aCOParameterVisible;
            // The manual operation flags come from stHandbetrieb.
            aCOParameterVisible = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // Searches for the HANDBETRIEBANFANG marker and starts at the item after it; without
            // the marker, the index runs off the list and throws.
            for (; a_data[nIndex].name != "HANDBETRIEBANFANG"; nIndex++) ;
            nIndex++;
            // Only nAnzahlItems - 1 items are set. For example, 5 gives 4 items, and a count of 0
            // gives none.
            for (i = 0; i < (Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1); i++)
            {
                if (aCOParameterVisible[i] == 1)
                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                else
                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                nIndex++;
            }


            //////////
            //- Konvers. Temp. u. Anw. Type Visibilty setzen (eigenartiger Ursache)
            //////////
            for (; ; )
            {
                // If ANFANGWMZCONVERSION is missing, the method ends here without error.
                if (nIndex >= a_data.Count)
                    return;
                if (a_data[nIndex].name == "ANFANGWMZCONVERSION")
                    break;


                nIndex++;
            }

            // The items 1 to 7 after the marker hold the switch values read below; a value of 0
            // counts as off.
            int nUnitID = a_data[nIndex + 1].intValue;
            bool boUnitID = true;
            if (nUnitID == 0)
                boUnitID = false;

            int nMFU = a_data[nIndex + 2].intValue;
            bool boMFU = true;
            if (nMFU == 0)
                boMFU = false;

            int nCSU = a_data[nIndex + 3].intValue;
            bool boCSU = true;
            if (nCSU == 0)
                boCSU = false;

            int nTDU = a_data[nIndex + 4].intValue;
            bool boTDU = true;
            if (nTDU == 0)
                boTDU = false;

            // Parameter fuer die Freigabe der verschiedene Paramatergruppen
            int nTateNr_PA14 = a_data[nIndex + 5].intValue; // Temp.anw.  S.119
            // Items 6 and 7 after the marker each guard one of the two flag shifts below.
            int nComboToken = a_data[nIndex + 6].intValue;
            int nComboToken2 = a_data[nIndex + 7].intValue;

            // First hides both four-item groups at offsets 12..15 and 16..19 after the marker.
            for (i = 0; i < 4; i++)
            {
                a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            if (boUnitID && boCSU && nComboToken == 0)
            {
                for (i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // When items 1 and 2 are non-zero and item 5 is 0, the group at 12..15 copies the
            // flags of the group at 8..11, which is then hidden. The visible state thus moves from
            // 8..11 to 12..15.
            if (boUnitID && boMFU && nTateNr_PA14 == 0)
            {
                for (i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // Runs after the previous block. If both conditions hold, 8..11 are already hidden, so
            // 16..19 copy hidden flags, and 12..15 are hidden again. In that case all three groups
            // end hidden.
            if (boUnitID && boTDU && nComboToken2 == 0)
            {
                for (i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + 4 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }
        /// <summary>
        /// For items whose address is in aSDCEintraegeFBParameterOhneRangeError (117, 118, 119), a
        /// range error is cleared together with both limit flags; the value itself is not changed.
        /// A missing or non-numeric address is swallowed, and then nothing changes.
        /// </summary>
        static private void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            int nCommunicationItem = 0;
            TParameterFlags fbOffset = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
            try
            {
                nCommunicationItem = int.Parse(a_data[ni].communicationItem);

                for (int k = 0; k < aSDCEintraegeFBParameterOhneRangeError.Length; k++)
                {
                    if (nCommunicationItem == aSDCEintraegeFBParameterOhneRangeError[k])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~(fbOffset);
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;

                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        // SDC-Adressen von Inputparametern, die aus keinem FBs-Function-Block referenziert werden,
        // aber dennoch auslesemäßig zu behandeln sind.
        private static Int32[] aSDCEintraegeFBParameterOhneRangeError = new Int32[] {  117,		// dt_vb_pumpe_1;
                                                                             118,		// dt_vb_pumpe_2;
                                             119 };		// dt_vb_pumpe_3;

        /// <summary>
        /// Methode, welche die aktuellen Defaultparameter ausliest
        /// </summary>                               
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            // Decodes the image like ParameterWerteAuslesen, but stores the text under the
            // parameter id in dcDefaults instead of changing items. Existing keys are overwritten
            // by the indexer. Offline, only items with a conversion-table address are decoded, and
            // only while converting; online, each item's own address is used.
            int nCommunicationItem = -1;
            CBaseDatabase bd = (CBaseDatabase)a_data[0].database;
            bool onlineMode = false;

            Dictionary<int, string> conversionTable = null;
            if (bd.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                //Offlinemodus
                TTV4Action currAction = ((bd).getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
                // Outside a Convert action the table stays null, so offline every item is skipped
                // by the continue below.
                if (currAction == TTV4Action.Convert)
                {
                    conversionTable = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                //Onlinemodus, da existiert ein Protokoll
                onlineMode = true;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        //Da die "alte" Firmware im Regler uns extrem viele leere Strings übergibt, während das Werttabellenformat von IXRIRIO das nicht zuläßt...
                        int currentParamID = ((a_data[i] as IBaseParameter)).id;
                        if (!onlineMode)
                        {
                            if (conversionTable != null && conversionTable.ContainsKey(currentParamID) && conversionTable[currentParamID] != null)
                            {
                                // Offline the item's own address is ignored; only the table entry
                                // decides the position.
                                nCommunicationItem = Convert.ToInt32(conversionTable[currentParamID]);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Online a null address gives -1; with no other source, the item is
                            // then skipped.
                            nCommunicationItem = ((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;
                        }
                        if (nCommunicationItem != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY nEntry;
                            if (nCommunicationItem != -1)
                            {
                                // A resolved number is looked up through Utility, as in
                                // ParameterWerteAuslesen.
                                nEntry = Utility.GetXMLData(nCommunicationItem, dbSPPTabelle);
                            }
                            else
                            {
                                nEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            }
                            DataType nDatentyp = (DataType)int.Parse(nEntry.strType);
                            int nStrLen = 0;
                            int nBit = 0;
                            int nMask = 0;
                            int n2BitAdress = 0;
                            int nSubType = 0;
                            int nHelpInt = 0;
                            double lfParVal = 0.0;
                            int n2BitAdressForSpecialParams = 99999;

                            // x-tra Behandlung f. alle Parameter

                            if (nEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nStrLen = int.Parse(nEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    // Subtype handling is the same as in the reader, so defaults
                                    // and current values are decoded identically.
                                    nSubType = int.Parse(nEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)  // Testbetrieb
                                {
                                    n2BitAdress = nEntry.strSubType.IndexOf(',');
                                    n2BitAdressForSpecialParams = int.Parse(nEntry.strSubType.Substring(n2BitAdress + 1));
                                    nBit = int.Parse(nEntry.strSubType.Substring(0, n2BitAdress));
                                    nMask = 0x01 << nBit;
                                }
                                else
                                {
                                    nBit = int.Parse(nEntry.strSubType);
                                    nMask = 0x01 << nBit;
                                }
                            }

                            int value = 0;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = Regler.aDatentraegerabbild[nEntry.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:

                                    // A 16-bit read so that bits 8..15 come from byte nPos+1.
                                    value = BitConverter.ToInt16(Regler.aDatentraegerabbild, nEntry.nPos) & nMask;
                                    value >>= nBit;
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = value.ToString();

                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:

                                    value = 0;

                                    int nHelpInt2 = BitConverter.ToInt16(Regler.aDatentraegerabbild, nEntry.nPos) & nMask;
                                    nHelpInt2 >>= nBit;

                                    // Three-state decode: a clear bit in the second word gives 2,
                                    // otherwise the first word's bit.
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, n2BitAdressForSpecialParams)) & nMask) >> nBit == 0) // Teste Bit 6 in FGRegler_SPP
                                    {
                                        value = 2;
                                    }
                                    else
                                    {
                                        value = nHelpInt2;
                                    }

                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = value.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Subtype 1 gives the low seven bits, otherwise bit 7
                                    // unshifted as 0 or 128.
                                    if (nSubType == 1)
                                        dcDefaults[((a_data[i] as IBaseParameter)).id] = ((Regler.aDatentraegerabbild[nEntry.nPos]) & 0x7F).ToString();
                                    else
                                        dcDefaults[((a_data[i] as IBaseParameter)).id] = ((Regler.aDatentraegerabbild[nEntry.nPos]) & 0x80).ToString();
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nHelpInt = (BitConverter.ToUInt16(Regler.aDatentraegerabbild, nEntry.nPos));
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = nHelpInt.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    nHelpInt = (int)Regler.aDatentraegerabbild[nEntry.nPos];
                                    // Bytes 0..234 give -30..204, bytes 235..255 give -50..-30.
                                    nHelpInt = nHelpInt >= 0 && nHelpInt <= 234 ? nHelpInt - 30 : nHelpInt - 285;

                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = nHelpInt.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half-degree steps, formatted with the current culture.
                                    lfParVal = ((double)Regler.aDatentraegerabbild[nEntry.nPos]) / 2;
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = lfParVal.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    nHelpInt = (System.BitConverter.ToInt16(Regler.aDatentraegerabbild, nEntry.nPos));
                                    string strDatex = "";
                                    // Month in the high byte, day in the low byte, turned into a
                                    // day number of the current year.
                                    SetDayOfYear((nHelpInt >> 8) & 0xFF, nHelpInt & 0xFF, ref strDatex);
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = strDatex;
                                    break;
                                case DataType.Text:
                                    // nStrLen ASCII bytes, trimmed of NUL characters at both ends.
                                    string strPar = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, nEntry.nPos, nStrLen).Trim('\0');
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = strPar;
                                    break;
                                case DataType.ByteArray:  //VISIBLE_MEMORY
                                    // Two uppercase hex digits per byte, high nibble first.
                                    char[] aString = new char[nStrLen * 2];
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        byte bytVal = Regler.aDatentraegerabbild[j + nEntry.nPos];
                                        aString[2 * j] = HEX_TABLE[bytVal >> 4];
                                        aString[2 * j + 1] = HEX_TABLE[bytVal & 0x0F];
                                    }
                                    dcDefaults[((a_data[i] as IBaseParameter)).id] = new string(aString);
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

    }

}
