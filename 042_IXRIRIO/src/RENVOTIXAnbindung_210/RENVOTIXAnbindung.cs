/*
 * Converts between a controller memory image and a list of parameter tree items. The readers take
 * each item's position and data type from a lookup table and decode bytes of the 4096-byte image,
 * either into the item's value or into a defaults dictionary. The writers encode values back at
 * the same positions. A separate pass walks the item list in a fixed order, driven by the counts
 * in the nested visibility structs, and sets or clears visibility and hide flags. Reglerabbild is
 * passed by value, but its arrays are shared references, so every write lands in the caller's
 * image.
 */
using IXRIRIO.SdcMemoryModuleKT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Resources;
using System.Threading;
using System.Collections;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.RENVOTIXAnbindung_210
{
    public static class RENVOTIXAnbindung
    {
        #region Struct-Definitionen für die RENVOTIX-Anbindung
        /// <summary>
        /// Visibility record for one PA group. With Pack = 1 the marshaled layout is 1 + 4 + 60 =
        /// 65 bytes, with no padding between the byte and the int. A bSichtbar of 1 makes the
        /// group's directory item visible, and any other value hides it. Only the first
        /// nParameterAnzahl bytes of aPAParameterSichtbar are consulted, one per parameter item in
        /// list order, so a count above 60 makes the visibility pass index past the array and
        /// throw.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            //*******************
            // PAParameterFeld2
            //*******************
            public byte bSichtbar;                                              // 1 Byte
            public int nParameterAnzahl;                                        // 4 Bytes
            /// <summary>
            /// Inlined as exactly 60 bytes. Marshaling a ByValArray field needs an array of the
            /// declared length, so the constructor allocates SizeConst elements whatever the count
            /// is.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;                                 // 60 Bytes


            // Konstruktor
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                // The count arrives as a byte and widens to int, so this constructor can only set
                // counts from 0 to 255. Instances made as default(PAStruct), or as elements of a
                // new PAStruct array, bypass this constructor and have a null array.
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }
        /// <summary>
        /// Visibility record for one function block, 1 + 4 + 30 = 35 bytes when marshaled. A
        /// bSichtbar of 1 clears the hide flag on the block item. nFBParameterAnzahl says how many
        /// following items aFBParameterSichtbar governs, and zero switches the visibility pass to
        /// scanning forward for an FBPARAMETERENDE item instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            //*******************
            // FBParameterFeld3
            //*******************
            public byte bSichtbar;                                              // 1 Byte
            public int nFBParameterAnzahl;                                      // 4 Bytes
            /// <summary>
            /// One byte per parameter of the block, read at index k for k below nFBParameterAnzahl.
            /// A 1 clears that parameter item's hide flag, and anything else sets it. Counts above
            /// 30 run past the array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;                                 // 30 Bytes


            // Konstruktor
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                // Unlike PAStruct, the count is taken as an int here. The visibility pass still
                // only handles counts up to 30, because the flag array has that fixed size.
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }
        /// <summary>
        /// Visibility record for one configuration, 1 + 4 + 24 * 35 = 845 bytes when marshaled,
        /// because the 24 function-block records are inlined by value. nFBAnzahl tells the
        /// visibility pass how many of them to apply, in order, to consecutive groups of items
        /// after the configuration's directory and count items.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            //*******************
            // COFeld2
            //*******************
            public byte bSichtbar;                                              // 1 Byte
            public int nFBAnzahl;                                               // 4 Bytes
            /// <summary>
            /// Marshaled as 24 consecutive FBStruct records, each carrying its own inlined 30-byte
            /// flag array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public FBStruct[] astFBs;                                           // 24 'FBStruct'-Strukturen

            // Konstruktor
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                // Each element is built through the FBStruct constructor so that its nested array
                // exists. A plain new FBStruct[24] would hold 24 default records with null arrays,
                // which the pass would fail on as soon as it read a parameter flag.
                astFBs = new FBStruct[24];
                for (int i = 0; i < 24; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }
        /// <summary>
        /// Visibility of the Zeitprogramme directories: a 4-byte count followed by 10 flag bytes,
        /// 14 bytes when marshaled. The pass applies byte i to the i-th directory-table item it
        /// meets after the PA section, for i below nAnzahlZeitprogramme.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;                                   // 4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;
            // Konstruktor
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }
        /// <summary>
        /// Visibility of the Handbetrieb items: a 4-byte count followed by 50 flag bytes, 54 bytes
        /// when marshaled. Byte i sets or clears the visible flag of the i-th item after the
        /// HANDBETRIEBANFANG marker, for i below nAnzahlItems.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;                                   // 4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;
            // Konstruktor
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }
        /// <summary>
        /// The complete visibility block in marshaled order: CO count, 10 COStruct records, PA
        /// count, 10 PAStruct records, then the Zeitprogramme and Handbetrieb records. The size
        /// adds up to 4 + 10 * 845 + 4 + 10 * 65 + 14 + 54 = 9176 bytes. A CO or PA count above 10
        /// makes the visibility pass index past its record array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            //************************************
            // Anzahl CO's (Configurations)
            //************************************
            public int nCOAnzahl;                                               // 4 Bytes

            // Feld der zehn 'COStruct'-Strukturen
            //************************************
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;


            // Anzahl PA's (Parameters and Aggregates)
            //************************************
            public int nPAAnzahl;                                               // 4 Bytes

            // Feld der zehn 'PAStruct'-Strukturen
            //************************************
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;

            /// <summary>
            /// These two records follow the PA array directly. Field order is the byte order of the
            /// marshaled block, so moving a field shifts every later offset.
            /// </summary>
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            // Konstruktor
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                // All ten records of each array are built through their constructors, so their
                // nested arrays exist even while the counts are still zero.
                astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    astPAs[i] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }
        /// <summary>
        /// The whole controller image as one marshaled block: the 4096-byte data area first, then
        /// the 9176-byte visibility block, 13272 bytes in total. Every method here indexes
        /// aDatentraegerabbild directly at positions from the lookup table. A position plus the
        /// width of its data type must therefore stay below 4096, or the access throws.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            //*******************************************************************************
            // Datenträgerabbild vom RENVOTIX-Regler
            //*******************************************************************************
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;                                       // 4096 Bytes


            // Sichtbarkeitsdefinitionen des Reglers
            //*******************************************************************************
            public Verriegelungen stSichtbarkeit;


            // Konstruktor
            public Reglerabbild(byte dummy)
            {
                // Allocates the data area and a visibility block whose counts are all zero. The
                // visibility pass then applies no CO, PA, Zeitprogramme or Handbetrieb records,
                // although it still searches for its list markers.
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
            }
        }
        #endregion
        #region KONSTANTEN-Deklarationen
        /// <summary>
        /// Liste von Parametern, die im TV4-Sichtbarkeitsmodell als konsistentflagvarianten definiert sind.
        /// </summary>
        public static List<String> lisKonsistenteFlagVar = new List<string>()
                                                                                {
                                                                                   "10", "11", "12", "100", "101", "111", "131", "132"
                                                                                };

        /// <summary>
        /// Liste der Parameter die auch als 'inkonsistenz'-Var's in den Timer-Tracestatements auftauchen, die aber nicht im qcadb-File
        /// auftauchen bzw. einem in den generischen Sichtbarkeitsmodell 'keinen' wert haben
        /// </summary>
        public static List<String> lisInKonsistenteFlagVar = new List<string>()
                                                                                {
                                                                                     "9", "13", "15", "16", "17"
                                                                                };

        // Eintraege mit SDCArrayIndex und anderen SDCRanges (aber gleichem SDCArrayIndex)
        private static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        // nur diese Eintraege muessen separat behandelt werden
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };
        // Array von Hex-Ziffern
        private static readonly char[] HEX_TABLE = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        // SDC-Eintraege der FB-Parameter ohne Range-Fehler
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };
        #endregion

        #region Methoden
        // ************************************************************************************************************  
        //                                   ReglerdatenImportieren
        // ************************************************************************************************************  
        /// <summary> 
        /// befüllt beim Einlesen aus einer *.trf-Datei die Datenbankinfos und die CommunicationItems der Parameter
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are decoded first and visibility second. The visibility pass can reset some
            // hidden duplicate items to their defaults, and running it afterwards keeps the
            // decoded image values from overwriting those resets. Both steps return at once when
            // no protocol is active. Both walk the same item list, so it must already contain the
            // markers the visibility pass searches for.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }

        // ************************************************************************************************************  
        //                                   ReglerAbbildGenerieren
        // ************************************************************************************************************  
        /// <summary> 
        /// generiert beim Downloaden das Reglerabbild
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int x = 0;

            // Every byte starts as 255, so positions that no item writes keep that value. The
            // status and date bytes below are then set to 0 to give bit fields a clean start.
            // Items of type BitsInByte only change their own bit, so without the zeroing every
            // other bit in those bytes would read back as 1.
            for (x = 0; x < 4096; x++)
            {
                Regler.aDatentraegerabbild[x] = 255;
            }
            //Status-Bytes auf 0 setzen
            //FT
            Regler.aDatentraegerabbild[4] = 0;
            Regler.aDatentraegerabbild[5] = 0;
            Regler.aDatentraegerabbild[6] = 0;
            Regler.aDatentraegerabbild[7] = 0;
            Regler.aDatentraegerabbild[8] = 0;
            Regler.aDatentraegerabbild[9] = 0; //TSR

            //FW
            Regler.aDatentraegerabbild[10] = 0;
            Regler.aDatentraegerabbild[11] = 0;
            Regler.aDatentraegerabbild[12] = 0;
            Regler.aDatentraegerabbild[13] = 0;
            Regler.aDatentraegerabbild[14] = 0;
            Regler.aDatentraegerabbild[15] = 0;
            Regler.aDatentraegerabbild[16] = 0;
            //ZU
            Regler.aDatentraegerabbild[17] = 0;
            Regler.aDatentraegerabbild[18] = 0;
            Regler.aDatentraegerabbild[19] = 0;
            Regler.aDatentraegerabbild[20] = 0;
            Regler.aDatentraegerabbild[21] = 0;
            Regler.aDatentraegerabbild[22] = 0;//TZU
            //Versorgung
            Regler.aDatentraegerabbild[23] = 0;//TV
            Regler.aDatentraegerabbild[24] = 0; //TVK
            //Datum
            Regler.aDatentraegerabbild[323] = 0;
            // Bytes 323 to 328 are zeroed for the same reason. No other range outside 4 to 24 is
            // cleared, so a bit field elsewhere keeps all its untouched bits at 1.
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // bestimme Tabelle
            var pTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];

            // The first protocol table of the current main table supplies the communication
            // parameters that name the XML database file and the device topic.
            String stDBFilename = pTable.getCommunicationParameterValue("DatabaseFilename");
            // If DatabaseFilename is not set, DatabaseFile plus the .xml extension is used. When
            // neither is set, string concatenation with null leaves the file name as just .xml.
            stDBFilename = (stDBFilename != null) ? stDBFilename : (pTable.getCommunicationParameterValue("DatabaseFile") + ".xml");
            String stTopic = pTable.getCommunicationParameterValue("Topic");

            // Tabelle des ausgewählten Reglers auslesen
            //--------------------------------------------------------->
            XmlDocument doc = new XmlDocument();
            // The file is resolved relative to the parent of the module directory. A missing file
            // makes Load throw, and the exception leaves this method, because nothing here catches
            // it.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + stDBFilename);
            XmlNode pRoot = doc.DocumentElement;
            // Finds the Geraeteliste entry whose Topic child equals the topic. Its Tabelle child
            // holds the element name of the table searched next. When no entry matches,
            // SelectSingleNode returns null and the following line throws.
            XmlNode pDeviceNode = pRoot.SelectSingleNode(String.Format("descendant::Geraeteliste[Topic='{0}']", stTopic));
            XmlNode pTableName = pDeviceNode.SelectSingleNode("./Tabelle");

            //Tabellen-ID ins Datenträgerabbild kopieren
            String x1 = pRoot.SelectSingleNode(String.Format("descendant::{0}[ID='130']", pTableName.InnerXml)).SelectSingleNode("./Position").InnerXml;

            // The Position text of the table element with ID 130 is parsed as a decimal integer.
            // It is the byte offset where the table ID is stored in the image.
            int nPosition = int.Parse(x1);

            unchecked
            {
                // The unchecked block does not reach into Convert.ToUInt16, which still throws for
                // values below 0 or above 65535. GetBytes on a ushort returns two bytes in the
                // machine's byte order, so on little-endian hardware 0x1234 is stored as 0x34,
                // 0x12 starting at nPosition.
                ushort id = Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
                byte[] bytes = BitConverter.GetBytes(id);
                Buffer.BlockCopy(bytes, 0, Regler.aDatentraegerabbild, nPosition, sizeof(UInt16));  //2  x
            }

            // Values are copied after the table ID is written, so an item mapped to the same
            // position would overwrite it.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);// Parameterwerte ins Reglerabbild kopieren
        }
        // ************************************************************************************************************  
        //                                   AltesReglerAbbildGenerieren
        // ************************************************************************************************************  
        /// <summary> 
        /// generiert beim downloaden aus der alten Timer-Routine
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Olda_data">Parameterliste im alten Format</param>
        /// <param name="liEditierteWerteLautDatei">IDs der laut Datei editierten Werte</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data,
                                                        List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data,
                                                        List<String> liEditierteWerteLautDatei,
                                                        Reglerabbild Regler,
                                                        Dictionary<String, DB_ENTRY> dbSPPTabelle)
        {
            int x = 0;

            // Same prefill as in the new download path. Here the zeroed status bytes also receive
            // the old flag IDs, which are only ORed in bit by bit, so they have to start at 0 for
            // cleared flags to read back as 0.
            for (x = 0; x < 4096; x++)
            {
                Regler.aDatentraegerabbild[x] = 255;
            }
            //Status-Bytes auf 0 setzen
            //FT
            Regler.aDatentraegerabbild[4] = 0;
            Regler.aDatentraegerabbild[5] = 0;
            Regler.aDatentraegerabbild[6] = 0;
            Regler.aDatentraegerabbild[7] = 0;
            Regler.aDatentraegerabbild[8] = 0;
            Regler.aDatentraegerabbild[9] = 0; //TSR

            //FW
            Regler.aDatentraegerabbild[10] = 0;
            Regler.aDatentraegerabbild[11] = 0;
            Regler.aDatentraegerabbild[12] = 0;
            Regler.aDatentraegerabbild[13] = 0;
            Regler.aDatentraegerabbild[14] = 0;
            Regler.aDatentraegerabbild[15] = 0;
            Regler.aDatentraegerabbild[16] = 0;
            //ZU
            Regler.aDatentraegerabbild[17] = 0;
            Regler.aDatentraegerabbild[18] = 0;
            Regler.aDatentraegerabbild[19] = 0;
            Regler.aDatentraegerabbild[20] = 0;
            Regler.aDatentraegerabbild[21] = 0;
            Regler.aDatentraegerabbild[22] = 0;//TZU
            //Versorgung
            Regler.aDatentraegerabbild[23] = 0;//TV
            Regler.aDatentraegerabbild[24] = 0; //TVK
            //Datum
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // Unlike ReglerAbbildGenerieren, no table ID is written here. The lookup table passed
            // on is keyed by communication item strings, not by integers.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);// Parameterwerte ins Reglerabbild kopieren
        }
        // ************************************************************************************************************  
        //                                   ParameterWerteAuslesen
        // ************************************************************************************************************  
        /// <summary> 
        ///  Die Funktion holt die Parameterwerte aus den Bereichen der RENVOTIX-Datei, die ins Reglerabbild übertragen wurden.
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // nPos holds the position number of the current item. It is reassigned for every
            // parameter item before it is used.
            int nPos = -1;
            var x = (CBaseDatabase)a_data[0].database;

            // Auslesen nur, wenn ein Sdc-Protokoll aktiv ist
            if (x.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            var stParameters = x.versionTableInternal.currentParameterTable.parameters;
            // getAction decides whether conversion defaults are consulted. The AppDomain slot
            // convertParameters maps parameter IDs to position strings. The as cast yields null
            // when the slot is empty or holds another type, and then only items with their own
            // communication item are decoded.
            var stOpMode = (x.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();
            Dictionary<int, String> dcDefaults = null;

            // im Parametermodus werden die konvertierten Defaultwerte der lokalen Dateien herangezogen
            if (stParameters != null && stOpMode == TV4Interfaces.TTV4Action.Convert)
            {
                dcDefaults = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, String>;
            }

            // Every item is visited once, in list order. The decoded value replaces the item's
            // Value as text, so later readers of the item see the image's content rather than its
            // former value.
            for (int i = 0; i < a_data.Count; i++)
            {
                // Any exception for one item, whether from parsing, a missing table key or a
                // position past the image, is swallowed. That item keeps its previous value and
                // the loop moves on.
                try
                {
                    // Only parameter items carry values. Directories and marker items in the list
                    // are passed over.
                    if (!(a_data[i] is IBaseParameter))
                        continue;

                    int id = (a_data[i] as IBaseParameter).id;
                    // The item's own communication item takes precedence. The conversion default
                    // is only a fallback when the item has none. Convert.ToInt32 throws on a
                    // non-numeric string, and the catch then skips the item.
                    nPos = (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;

                    if (nPos == -1 && dcDefaults != null && dcDefaults.ContainsKey(id) && dcDefaults[id] != null)
                    {
                        nPos = Convert.ToInt32(dcDefaults[id]);
                    }

                    if (nPos != -1 || a_data[i].communicationItem != null)
                    {
                        DB_ENTRY stXmlData = new DB_ENTRY();
                        // A position number from either source is resolved through the helper that
                        // takes a number. Only when no number is available is the item's own
                        // communication item looked up directly.
                        if (nPos != -1)
                            stXmlData = Utility.GetXMLData(nPos, dbSPPTabelle);
                        else
                            stXmlData = GetXMLData(a_data[i], dbSPPTabelle);

                        // strType holds the numeric DataType. Every decoder below reads at
                        // stXmlData.nPos, so an entry whose position lies past the end of the
                        // image throws, and the item keeps its old value.
                        DataType nDatentyp = (DataType)int.Parse(stXmlData.strType);
                        int nLen = 0, nBitPos = 0, nPos2, nBitmask = 0, nWert, nMax = 0, nMonat, nTag;
                        double dWert;
                        int test = 99999;

                        // Ziffernanzahl oder Bitposition aus dem SubType
                        if (stXmlData.strSubType != "")
                        {
                            // The meaning of strSubType depends on the type: a byte count for Text
                            // and ByteArray, a selector for ByteWMZ1ModeOrTariff, "bit,position"
                            // for ErrMsgCodeFrom2Reg, and a bit number otherwise. For example,
                            // "3,120" gives nBitPos 3, nBitmask 8 and a second position of 120. An
                            // empty subtype leaves them at 0 and test at 99999.
                            if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                            {
                                nLen = int.Parse(stXmlData.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nMax = int.Parse(stXmlData.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nPos2 = stXmlData.strSubType.IndexOf(',');
                                test = int.Parse(stXmlData.strSubType.Substring(nPos2 + 1));
                                nBitPos = int.Parse(stXmlData.strSubType.Substring(0, nPos2));
                                nBitmask = 1 << nBitPos;
                            }
                            else
                            {
                                // Every type not named above takes the subtype as a bit number,
                                // including Byte and Int16 types that never use it. A non-numeric
                                // subtype on such an item throws, and the item is skipped.
                                nBitPos = int.Parse(stXmlData.strSubType);
                                nBitmask = 1 << nBitPos;
                            }
                        }

                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Byte and ByteNoOffset both return the raw byte, 0 to 255, with
                                // no offset applied.
                                nWert = Regler.aDatentraegerabbild[stXmlData.nPos];
                                a_data[i].Value = nWert.ToString();
                                break;
                            case DataType.BitsInByte:
                                // Two bytes are read, low byte first on little-endian hardware, so
                                // bit numbers 8 to 15 address the following byte. Example: bytes
                                // 0x00, 0x02 with bit 9 give 0x0200 & 0x0200 shifted right by 9,
                                // which is 1. A position at the last byte of the image throws,
                                // because two bytes are needed.
                                nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlData.nPos) & nBitmask) >> nBitPos;
                                a_data[i].Value = nWert.ToString();
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:	// 3-Punkt-Auto
                                nWert = 0;
                                // The same bit number is read at the item's position and at the
                                // second position from the subtype. A cleared second bit decodes
                                // as 2, whatever the first bit holds. Otherwise the first bit, 0
                                // or 1, is the value. This matches the writer, which stores 2 as
                                // both bits 0, 1 as both bits 1, and 0 as first 0, second 1.
                                int TestZwischenwert1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlData.nPos) & nBitmask) >> nBitPos;
                                int TestZwischenwert2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, test) & nBitmask) >> nBitPos;
                                if (TestZwischenwert2 == 0)
                                {
                                    nWert = 2;
                                }
                                else
                                {
                                    nWert = TestZwischenwert1;
                                }
                                a_data[i].Value = nWert.ToString();
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Selector 1 returns the low seven bits. Any other selector
                                // returns bit 7 in place, so that value is either 0 or 128. A byte
                                // of 0x85 gives 5 with selector 1 and 128 otherwise.
                                if (nMax == 1)
                                    a_data[i].Value = (Regler.aDatentraegerabbild[stXmlData.nPos] & 0x7F).ToString();
                                else
                                    a_data[i].Value = (Regler.aDatentraegerabbild[stXmlData.nPos] & 0x80).ToString();
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Read as unsigned, so 0xFF, 0xFF gives 65535 rather than -1, and
                                // 0x34, 0x12 gives 4660.
                                nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stXmlData.nPos);
                                a_data[i].Value = nWert.ToString();
                                break;
                            case DataType.ByteTemp:
                                nWert = Regler.aDatentraegerabbild[stXmlData.nPos];
                                // Raw bytes 0 to 234 map to -30 to 204, and bytes 235 to 255 map
                                // to -50 to -30. Example: 100 gives 70 and 250 gives -35. Both 0
                                // and 255 decode to -30.
                                nWert = (nWert >= 0 && nWert <= 234) ? nWert - 30 : (nWert - 285);
                                a_data[i].Value = nWert.ToString();
                                break;
                            case DataType.ByteRoomRef:
                                // The byte counts half steps, so 41 gives 20.5. ToString uses the
                                // current culture, so the decimal separator in the stored text
                                // follows it.
                                dWert = ((double)Regler.aDatentraegerabbild[stXmlData.nPos] / 2.0);
                                a_data[i].Value = dWert.ToString();
                                break;
                            case DataType.DayOfYear:
                                // The low byte holds the day and the high byte the month. Bytes
                                // 0x0F, 0x03 give month 3 and day 15, which SetDayOfYear turns
                                // into 74 in a non-leap year.
                                nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlData.nPos);
                                nMonat = nWert >> 8 & 0xFF;
                                nTag = nWert & 0xFF;
                                String strDate = "";
                                SetDayOfYear(nMonat, nTag, ref strDate);
                                a_data[i].Value = strDate;
                                break;
                            case DataType.Text:
                                // nLen bytes are decoded as ASCII, and NUL characters are trimmed
                                // at both ends. Bytes above 0x7F, such as the 255 prefill, come
                                // out as question marks.
                                var actual = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stXmlData.nPos, nLen).Trim('\0');
                                a_data[i].Value = actual;
                                break;
                            case DataType.ByteArray://CAN-Controller-Adr, Fernrohwert, Baukasten(32)
                                // Each byte becomes two upper-case hex digits, high nibble first,
                                // so 0x0A, 0xFF gives "0AFF". The writers parse this form back
                                // byte by byte.
                                StringBuilder builder = new StringBuilder(nLen * 2);
                                for (int l = 0; l < nLen; l++)
                                {
                                    byte b = Regler.aDatentraegerabbild[l + stXmlData.nPos];
                                    builder.Append(HEX_TABLE[b >> 4]);
                                    builder.Append(HEX_TABLE[b & 0x0F]);
                                }
                                a_data[i].Value = builder.ToString();
                                break;
                        }//switch
                    }//sdc

                }//try
                catch (Exception)
                {
                }//catch
            }//for i
        }
        // ************************************************************************************************************  
        //                                   ParameterWerteInReglerabbildKopieren
        // ************************************************************************************************************  
        /// <summary>
        /// Die Funktion befüllt das Reglerabbild mit den ausgewählten Parametern.
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // paramToBeCopied is the item whose value gets encoded. It starts as the current item
            // and may be replaced by another item that shares the same communication item.
            IBaseParameter paramToBeCopied;
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange: column 0 marks that the
            // item has been seen, and column 1 keeps the list index of its first occurrence. The
            // array is rebuilt on every call, so duplicate tracking never carries over from an
            // earlier call.
            int[,] aDoppeltUndSameValue = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];//{0,0} initialisiert

            // The operating mode is read before the protocol check. It only matters for the
            // overflow handling of Byte items below.
            var stOpMode = ((TV4Interfaces.IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode")).getAction();

            // ist das Sdc-Protokoll im Modus -1 = XML-Modus, sind wir in keinem Device, d.h. es werden
            // auch keine Params kopiert
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // Items are written in list order. When several items map to the same bytes, the last
            // one written wins, and a value changed on a later item during this loop is still
            // encoded when that item's turn comes.
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        // An item without a communication item has no table entry and is not
                        // written.
                        if (a_data[i].communicationItem != null)// BSH-216: wenn keine communicationItems existieren, muss es gar nicht mehr versucht werden
                        {
                            DB_ENTRY stXmlData = new DB_ENTRY();
                            stXmlData = GetXMLData(a_data[i], dbSPPTabelle);
                            // int.Parse throws for a non-numeric communication item. The outer
                            // catch then skips the item without writing anything.
                            int communicationItem = int.Parse(a_data[i].communicationItem);
                            bool bValidItem = true;
                            DataType nDatentyp = (DataType)int.Parse(stXmlData.strType);
                            int nLen = 0, nBitPos = 0, nAnzahl, nBitmask = 0, nPos2;
                            double dWert;

                            // Ziffernanzahl oder Bitposition aus dem SubType
                            int nMax = 0;
                            int test = 99999;
                            if (stXmlData.strSubType != "")
                            {
                                // Subtype parsing follows the same rules as in the readers, so
                                // both directions agree on byte counts, selectors and bit
                                // positions.
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                                {
                                    nLen = int.Parse(stXmlData.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nMax = int.Parse(stXmlData.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nPos2 = stXmlData.strSubType.IndexOf(',');
                                    test = int.Parse(stXmlData.strSubType.Substring(nPos2 + 1));
                                    nBitPos = int.Parse(stXmlData.strSubType.Substring(0, nPos2));
                                    nBitmask = 1 << nBitPos;
                                }
                                else
                                {
                                    nBitPos = int.Parse(stXmlData.strSubType);
                                    nBitmask = 1 << nBitPos;
                                }
                            }

                            byte ucTmp = 0;		// temporärer 1/2 Byte-Speicher

                            if (bValidItem)
                            {
                                //*******************************
                                // Sonder-RENVOTIX-Parameter ueberschreiben
                                //*******************************

                                paramToBeCopied = a_data[i] as IBaseParameter;
                                // Handles items that are either RENVOTIX or editable and whose
                                // communicationItem is listed as shared with a different range.
                                // The first such occurrence is not written. Each later one is
                                // written, and if it still holds its default while the first
                                // differs, it takes over the first occurrence's value.
                                if ((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide
                                    || (a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                                {
                                    // Example: communication item 22 appears at list indices 40
                                    // and 55, and both are flagged. At index 40 the row is still
                                    // empty, so it is marked, 40 is stored, and nothing is
                                    // written. At index 55 the item is written, and if its value
                                    // differs from item 40 while still equal to its own default,
                                    // it first takes item 40's value. Items with neither flag
                                    // bypass this block and are always written without being
                                    // recorded.
                                    for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                    {
                                        if (communicationItem == aDoppelteSDCEintraegeMitAndererRange[j])
                                        {
                                            bValidItem = false;
                                            if (aDoppeltUndSameValue[j, 0] == 0)
                                            {
                                                aDoppeltUndSameValue[j, 0] = 1;
                                                aDoppeltUndSameValue[j, 1] = i; //nPos in a_data
                                            }
                                            else
                                            {
                                                bValidItem = true;
                                                if (a_data[i].intValue == a_data[aDoppeltUndSameValue[j, 1]].intValue)
                                                {
                                                    //plaus-check überflüssig
                                                }
                                                else
                                                {
                                                    // The comparison with the default converts it to an
                                                    // integer. A default that cannot be converted
                                                    // throws, and the outer catch skips the whole item.
                                                    if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                                    {
                                                        a_data[i].intValue = a_data[aDoppeltUndSameValue[j, 1]].intValue;
                                                    }
                                                }
                                            }//else
                                        }
                                    }
                                }

                                ucTmp = 0;
                                if (bValidItem)
                                {

                                    // einen auf doppelte SDCItems mit verschiedener Range hinweisen
                                    if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(communicationItem) ||
                                        aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(communicationItem))
                                    {
                                        // Both duplicate lists are searched across the whole item
                                        // list, not only earlier items. When another item with the
                                        // same communication item holds a different value and
                                        // carries some flag besides FlagHide, the first such item
                                        // in list order becomes the source of the encoded value.
                                        // The entries share one communication item and so one
                                        // table entry, which means type and position still come
                                        // from the current item.
                                        var aDoppelteItems = a_data.Where(c => c is IBaseParameter && ((c as IBaseParameter).communicationItem) == paramToBeCopied.communicationItem);
                                        if (aDoppelteItems.Count() > 1)
                                        {
                                            var aDefaultVsValue = aDoppelteItems.Where(x => (x as IBaseParameter).Value != paramToBeCopied.Value);
                                            var count = aDefaultVsValue.Count();
                                            if (count > 0)
                                            {
                                                // Masking with ~FlagHide keeps every other flag bit.
                                                // An item whose only flag is FlagHide, or that has
                                                // no flags, is excluded as a source.
                                                var DoppelteItems = aDefaultVsValue.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);    //RENVOTIXParameter 16

                                                var numberCheck = DoppelteItems.Count();
                                                try
                                                {

                                                    // First throws when no item passes the filter. The
                                                    // empty catch then leaves paramToBeCopied as the
                                                    // current item.
                                                    paramToBeCopied = DoppelteItems.First() as IBaseParameter;

                                                }
                                                catch//es kann vorkommen dass in der selectlist items sind, die qcaparameter sind, und der default wert doch geaendert ist. hier wird mindestens ein
                                                // item ausgegeben das kein qcaparameter ist. falls mehrer existieren wird ohnehin das erste genommen.
                                                {
                                                }
                                            }//count
                                        } //doppelte, aber gleiche
                                    }

                                    switch (nDatentyp)
                                    {
                                        case DataType.Byte:
                                        case DataType.ByteNoOffset:
                                            try
                                            {
                                                // Convert.ToByte throws for values below 0 or above
                                                // 255. ucTmp is still 0 at that point, so outside
                                                // the special case below the position receives 0
                                                // instead of the value.
                                                ucTmp = Convert.ToByte(paramToBeCopied.intValue);
                                                Regler.aDatentraegerabbild[stXmlData.nPos] = ucTmp;
                                            }
                                            catch (OverflowException)//BSH-220
                                            {
                                                //bsh-251
                                                if (stOpMode == TV4Interfaces.TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255)//referenzeingang renvotix10 u5
                                                {
                                                    // Only when loading a file, and only for item ID 6
                                                    // with a value above 255, the low byte is kept here
                                                    // and the higher part goes to item ID 8. Example:
                                                    // 4660 (0x1234) is at least 4096, so 0x34 is written
                                                    // and item 8 receives 4660 >> 12 = 1. For 564
                                                    // (0x0234), 0x34 is written and item 8 receives 564
                                                    // >> 8 = 2.
                                                    int nResultValue = 0;
                                                    if (!(paramToBeCopied.intValue < 4096))
                                                    {
                                                        ucTmp = Convert.ToByte(paramToBeCopied.intValue & 255);
                                                        nResultValue = (paramToBeCopied.intValue & ~4095) >> 12;
                                                    }
                                                    else
                                                    {
                                                        ucTmp = Convert.ToByte(paramToBeCopied.intValue & 255);
                                                        nResultValue = (paramToBeCopied.intValue & ~255) >> 8;
                                                    }
                                                    // Item 8 is changed in the list itself. Its new
                                                    // value reaches the image only if item 8 is written
                                                    // after this item in the loop; if it came earlier,
                                                    // the image keeps its previous encoding.
                                                    var items = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                                    if (items.Count() > 0)
                                                    {
                                                        items.First().intValue = nResultValue;
                                                    }
                                                }
                                                Regler.aDatentraegerabbild[stXmlData.nPos] = ucTmp;
                                            }
                                            break;
                                        case DataType.BitsInByte:
                                            // For bits 8 to 15 the two bytes are combined low byte
                                            // first, the bit is cleared and the value shifted into
                                            // place, and then both bytes are stored back. Example:
                                            // bit 10 with value 1 sets bit 2 of the second byte.
                                            // The value is not masked, so anything other than 0 or
                                            // 1 spills into higher bits.
                                            if (nBitPos > 7)    //2 Byte
                                            {
                                                int val = 0;
                                                ucTmp = Convert.ToByte(paramToBeCopied.intValue);
                                                val = Regler.aDatentraegerabbild[stXmlData.nPos];
                                                val += (Regler.aDatentraegerabbild[stXmlData.nPos + 1] << 8);
                                                val &= ~nBitmask;
                                                val |= ((ucTmp) << nBitPos);
                                                Regler.aDatentraegerabbild[stXmlData.nPos] = (byte)val;
                                                Regler.aDatentraegerabbild[stXmlData.nPos + 1] = (byte)(val >> 8);
                                            }
                                            else
                                            {
                                                // For bits 0 to 7 the bit is cleared first, so that
                                                // a 0 takes effect, and then the shifted value is
                                                // ORed in.
                                                Regler.aDatentraegerabbild[stXmlData.nPos] &= (byte)(~nBitmask);
                                                ucTmp = Convert.ToByte(paramToBeCopied.intValue);
                                                Regler.aDatentraegerabbild[stXmlData.nPos] |= (byte)((ucTmp) << nBitPos);
                                            }
                                            break;
                                        case DataType.ErrMsgCodeFrom2Reg:	// 3-Punkt-Auto 1Whg.
                                            int pkt1 = 0, pkt2 = 0;
                                            // Value 2 clears both bits, 1 sets both, and 0 clears
                                            // the first and sets the second. Values 3 to 255 leave
                                            // both bits at 0, as 2 does. Values above 255 throw in
                                            // Convert.ToByte, and the item is skipped.
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 2)	// 2 ==> 2-Punkt-Matic ohne Tippschritt
                                            {
                                                pkt1 = 0;
                                                pkt2 = 0;
                                            }
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 1)	// 1 ==> 2-Punkt-Matic 
                                            {
                                                pkt1 = 1;
                                                pkt2 = 1;
                                            }
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 0)	// 0 ==> 3-Punkt-Matic
                                            {
                                                pkt1 = 0;
                                                pkt2 = 1;
                                            }
                                            // Both positions receive the same bit number, handled
                                            // as 16-bit words when the bit is above 7. The second
                                            // position comes only from the subtype, so without one
                                            // it stays 99999 and the indexing throws.
                                            if (nBitPos > 7)    //2 Byte
                                            {
                                                int val1 = 0;
                                                val1 = Regler.aDatentraegerabbild[stXmlData.nPos];
                                                val1 += (Regler.aDatentraegerabbild[stXmlData.nPos + 1] << 8);
                                                int val2 = 0;
                                                val2 = Regler.aDatentraegerabbild[test];
                                                val2 += (Regler.aDatentraegerabbild[test + 1] << 8);
                                                val1 &= ~nBitmask;
                                                val2 &= ~nBitmask;
                                                val1 |= ((pkt1) << nBitPos);
                                                val2 |= ((pkt2) << nBitPos);
                                                Regler.aDatentraegerabbild[stXmlData.nPos] = (byte)val1;
                                                Regler.aDatentraegerabbild[stXmlData.nPos + 1] = (byte)(val1 >> 8);
                                                Regler.aDatentraegerabbild[test] = (byte)val2;
                                                Regler.aDatentraegerabbild[test + 1] = (byte)(val2 >> 8);
                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[stXmlData.nPos] &= (byte)(~nBitmask);
                                                Regler.aDatentraegerabbild[test] &= (byte)(~nBitmask);
                                                Regler.aDatentraegerabbild[stXmlData.nPos] |= (byte)((pkt1) << nBitPos);
                                                Regler.aDatentraegerabbild[test] |= (byte)((pkt2) << nBitPos);
                                            }
                                            break;
                                        case DataType.ByteWMZ1ModeOrTariff:
                                            // Selector 1 keeps bit 7 and ORs the value into the
                                            // low seven bits. Any other selector keeps the low
                                            // seven bits and ORs the value in, so only 0 or 128
                                            // leaves those bits intact. Values are ORed unmasked,
                                            // so a value wider than the freed bits merges with the
                                            // kept ones.
                                            if (nMax == 1)
                                            {
                                                Regler.aDatentraegerabbild[stXmlData.nPos] &= 0x80;
                                                Regler.aDatentraegerabbild[stXmlData.nPos] |= Convert.ToByte((paramToBeCopied).intValue);
                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[stXmlData.nPos] &= 0x7F;
                                                Regler.aDatentraegerabbild[stXmlData.nPos] |= Convert.ToByte((paramToBeCopied).intValue);
                                            }
                                            break;
                                        case DataType.Int16Intel:
                                        case DataType.Int16IntelMDBReg:
                                            // Convert.ToUInt16 limits the value to 0 to 65535.
                                            // nAnzahl is an int, so GetBytes returns four bytes,
                                            // and only the first two are copied: the low word on a
                                            // little-endian machine.
                                            nAnzahl = Convert.ToUInt16(paramToBeCopied.intValue);
                                            byte[] bytes = BitConverter.GetBytes(nAnzahl);
                                            Buffer.BlockCopy(bytes, 0, Regler.aDatentraegerabbild, stXmlData.nPos, sizeof(UInt16));  //2
                                            break;
                                        case DataType.ByteTemp:
                                            nAnzahl = Convert.ToInt16(paramToBeCopied.intValue);
                                            // This inverts the reader: -30 to 204 become 0 to 234,
                                            // and other values get 285 added, so -50 to -31 become
                                            // 235 to 254. Values above 204 or below -285 fall
                                            // outside a byte and make Convert.ToByte throw,
                                            // leaving the byte as it was.
                                            nAnzahl = (nAnzahl >= -30 && nAnzahl <= 204) ? (nAnzahl + 30) : (nAnzahl + 285);
                                            Regler.aDatentraegerabbild[stXmlData.nPos] = Convert.ToByte(nAnzahl);
                                            break;
                                        case DataType.ByteRoomRef:
                                            dWert = (paramToBeCopied).doubleValue;
                                            // The cast truncates toward zero: 20.5 becomes 41, and
                                            // 20.7 also becomes 41. Results outside 0 to 255 throw
                                            // in Convert.ToByte.
                                            nAnzahl = (int)(dWert * 2);
                                            Regler.aDatentraegerabbild[stXmlData.nPos] = Convert.ToByte(nAnzahl);
                                            break;
                                        case DataType.DayOfYear: //TIME
                                            // GetDate turns a day-of-year string into the month in
                                            // the high byte and the day in the low byte, and the
                                            // first two of the four bytes are copied. Day 74 in a
                                            // non-leap year becomes 0x030F, stored as 0x0F, 0x03.
                                            nAnzahl = GetDate((paramToBeCopied).Value);
                                            bytes = BitConverter.GetBytes(nAnzahl);
                                            Buffer.BlockCopy(bytes, 0, Regler.aDatentraegerabbild, stXmlData.nPos, sizeof(UInt16));  //2
                                            break;
                                        case DataType.Text:
                                            // Exactly nLen bytes are written: shorter strings are
                                            // padded with 0 and longer ones are cut. Characters
                                            // outside ASCII are encoded as question marks. "AB"
                                            // with nLen 4 writes 0x41, 0x42, 0, 0.
                                            byte[] ucAscii = System.Text.Encoding.ASCII.GetBytes((paramToBeCopied).Value);
                                            for (int k = 0; k < nLen; k++)
                                                Regler.aDatentraegerabbild[stXmlData.nPos + k] = (k < ucAscii.Length) ? ucAscii[k] : (byte)0x00;
                                            break;
                                        case DataType.ByteArray:
                                            // Leerstellen mit '0'-Zeichen auffüllen, damit Umwandlung von Hex.-Zeichen in Byte das ganze String geht (s.u.)
                                            int nHexLen = (paramToBeCopied).Value.Length;
                                            String strHexString = (paramToBeCopied).Value;
                                            // Padding with "0" to 2 * nLen characters lets a short
                                            // or odd-length string still yield nLen bytes: "1A2"
                                            // with nLen 2 becomes "1A20" and writes 0x1A, 0x20.
                                            // Extra characters beyond 2 * nLen are ignored. A pair
                                            // that is not hex throws after the earlier bytes have
                                            // already been written.
                                            for (int k = nHexLen; k < nLen * 2; k++)
                                                strHexString += "0";
                                            for (int k = 0; k < nLen; k++)
                                                Regler.aDatentraegerabbild[stXmlData.nPos + k] = Convert.ToByte(strHexString.Substring(k * 2, 2), 16);
                                            break;
                                    }//Switch nArt>>s in Reglerabbild kopieren
                                }//if (bValidItem)
                            }//if doppelter communicationItem betroffen
                        }//sdc
                    }//IBaseParameter

                }//try
                catch (Exception)
                {
                }//catch
            }//for i
        }
        // ************************************************************************************************************  
        //                                   ParameterWerteInAltesReglerabbildKopieren
        // ************************************************************************************************************  
        /// <summary>
        /// Die alte Funktion auf neues Datenbankformat geändert. 
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Olda_data">Parameterliste im alten Format</param>
        /// <param name="liEditierteWerteLautDatei">IDs der laut Datei editierten Werte</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data,
                                                                      List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data,
                                                                      List<String> liEditierteWerteLautDatei,
                                                                      Reglerabbild Regler,
                                                                      Dictionary<String, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> neueParameterdesTrf = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            // Entries listed as edited in the file are collected here during the first pass and
            // written again in the second pass, after all other values.
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> alleVerfuegbarenUndEditiertenParameter = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            // First pass over the old-format list. Each entry takes its value from the current
            // parameter table by ID. Any failure, such as an ID that is not a number or not in the
            // table, skips just that entry.
            for (int i = 0; i < Olda_data.Count; i++)
            {

                try
                {
                    string strWert = (a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)] as IBaseParameter).Value;
                    string strWertOriginal = strWert;
                    // Integer parsers reject a fraction, so the value is cut to its integer part,
                    // and a fraction of .999 rounds up: "4.999" gives "5" and "12.5" gives "12".
                    // strWertOriginal keeps the full text for the types that need it.
                    if (strWert.Contains("."))
                    {
                        if (strWert.Contains(".999"))
                        {
                            strWert = (int.Parse(strWert.Substring(0, strWert.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strWert = (strWert.Substring(0, strWert.IndexOf(".")));
                        }
                    }

                    var parameterID = int.Parse(Olda_data[i].Id);
                    // IDs in lisInKonsistenteFlagVar are never written, neither as flag bits nor
                    // as values.
                    if (RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                        continue;
                    }
                    else if (parameterID > 300 && parameterID < 324)//FT (Flags)
                    {
                        // The flag groups map IDs to bits: the offset from the group base, divided
                        // by 8, gives the byte, and the remainder gives the bit. Example: ID 309
                        // gives offset 9, so byte 4 + 1 = 5, bit 1. Offsets run from 1 to 23, so
                        // bit 0 of a group's first byte is never set here. A value other than 0 or
                        // 1 sets higher bits as well.
                        int parameterBitmask = parameterID - 300;
                        int bitOffset = 4 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 400 && parameterID < 424)//FW (Flags)
                    {
                        // IDs 401 to 423 land in bytes 7 to 9, right after the three bytes of the
                        // previous group.
                        int parameterBitmask = parameterID - 400;
                        int bitOffset = 7 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 600 && parameterID < 624)//ZU (Flags)
                    {
                        // IDs 601 to 623 land in bytes 10 to 12.
                        int parameterBitmask = parameterID - 600;
                        int bitOffset = 10 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 700 && parameterID < 724)//VENTIL (Flags)
                    {
                        // IDs 701 to 723 land in bytes 13 to 15.
                        int parameterBitmask = parameterID - 700;
                        int bitOffset = 13 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 800 && parameterID < 824)//VK usw. (Flags) für VK, VK2, PFU_REGELUNG ... auch 822/823-Flags
                    {
                        // IDs 801 to 823 land in bytes 16 to 18.
                        int parameterBitmask = parameterID - 800;
                        int bitOffset = 16 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 900 && parameterID < 924)//TRMB usw. (Flags) für TRMB, TRMK, ...
                    {
                        // IDs 901 to 923 land in bytes 19 to 21.
                        int parameterBitmask = parameterID - 900;
                        int bitOffset = 19 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 1000 && parameterID < 1024)//TVK-KV usw. (Flags) für TVK-KV, TVKE ...
                    {
                        // IDs 1001 to 1023 land in bytes 22 to 24, the last of the zeroed status
                        // range.
                        int parameterBitmask = parameterID - 1000;
                        int bitOffset = 22 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else if (parameterID > 2412 && parameterID < 2436)//Speziallimits (Flags)
                    {
                        // IDs 2413 to 2435 land in bytes 323 to 325, inside the zeroed date range.
                        int parameterBitmask = parameterID - 2412;
                        int bitOffset = 323 + (parameterBitmask / 8);
                        int bitmask = (parameterBitmask) % 8;
                        Regler.aDatentraegerabbild[bitOffset] |= (byte)(int.Parse(strWert) << bitmask);
                    }
                    else///* Parameterwert */
                    {
                        // Edited entries are remembered for the second pass, but they are still
                        // written here as well.
                        if (liEditierteWerteLautDatei.Contains(parameterID.ToString()))//evtl für die UEbertragung spaeter
                        {
                            alleVerfuegbarenUndEditiertenParameter.Add(Olda_data[i]);
                        }
                        // The lookup table is keyed by the communication item string. Entries
                        // flagged for offline reading or writing are encoded. Entries not found in
                        // the table are collected as new parameters, and nothing is written for
                        // them.
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            DB_ENTRY stXmlData = dbSPPTabelle[Olda_data[i].communicationItem];

                            if (stXmlData.bOfflineWrite || stXmlData.bOfflineRead)
                            {
                                String nSDCItem = Olda_data[i].communicationItem;
                                DB_ENTRY stXmlData2 = dbSPPTabelle[nSDCItem];
                                DataType nDatentyp = (DataType)int.Parse(stXmlData2.strType);
                                // Room-reference and text values keep their original string. The
                                // room reference needs its half step, since "20.5" gives 41 while
                                // the cut "20" would give 40. Text must keep everything after a
                                // dot.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strWertOriginal : strWert, stXmlData2, Regler, Olda_data[i]);
                            }//if Offline
                        }//contains parameterid
                        else
                        {
                            //wenn der parameter tatsaechlich nicht vorhanden also neu ist
                            neueParameterdesTrf.Add(Olda_data[i]);
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }

            // Builds "&10", "&11" and so on from lisKonsistenteFlagVar. Edited entries whose
            // communication item is one of these references are not written in the second pass.
            var lisKonsistenteFlagVarVerweise = new List<String>();
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                lisKonsistenteFlagVarVerweise.Add(String.Format("&{0}", lisKonsistenteFlagVar[i]));
            }

            // Second pass over the edited entries. Because it runs after the first pass, an edited
            // value overwrites whatever the first pass stored at the same position.
            for (int i = 0; i < alleVerfuegbarenUndEditiertenParameter.Count; i++)
            {
                // As in the first pass, a failure for one entry is swallowed and the loop
                // continues with the next.
                try
                {
                if (!lisKonsistenteFlagVarVerweise.Contains(alleVerfuegbarenUndEditiertenParameter[i].communicationItem))
                {
                    string strWert = (a_data[0].database.currentParameterTable.parameters[int.Parse(alleVerfuegbarenUndEditiertenParameter[i].Id)] as IBaseParameter).Value;
                    string strWertOriginal = strWert;
                    if (strWert.Contains("."))
                    {
                        if (strWert.Contains(".999"))
                        {
                            strWert = (int.Parse(strWert.Substring(0, strWert.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strWert = (strWert.Substring(0, strWert.IndexOf(".")));
                        }
                    }

                    if (dbSPPTabelle.ContainsKey(alleVerfuegbarenUndEditiertenParameter[i].communicationItem))
                    {
                        DB_ENTRY stXmlData = dbSPPTabelle[alleVerfuegbarenUndEditiertenParameter[i].communicationItem];

                        // Only bOfflineWrite counts here. An entry that is only readable offline
                        // was written by the first pass but is not written again.
                        if (stXmlData.bOfflineWrite)
                        {
                            String nSDCItem = alleVerfuegbarenUndEditiertenParameter[i].communicationItem;
                            DB_ENTRY stXmlData2 = dbSPPTabelle[nSDCItem];
                            DataType nDatentyp = (DataType)int.Parse(stXmlData2.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strWertOriginal : strWert, stXmlData2, Regler, alleVerfuegbarenUndEditiertenParameter[i]);
                        }//if Offline
                    }//contains parameterid
                    else
                    {
                        /*Anlehnung an die Event-RENVOTIX und/oder Ausnahmebehandlungen. BSH 214*/
                        var strParameterId = alleVerfuegbarenUndEditiertenParameter[i].communicationItem.Replace("&", "");
                        // A communication item that is not a table key is taken as a reference.
                        // After removing "&", it names the ID of another old-format entry, and
                        // that entry's communication item supplies the table entry. The edited
                        // entry's own value is then encoded at that position. Only the first entry
                        // with a matching ID is used.
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            if (Olda_data[j].Id == strParameterId)
                            {
                                string strCommunicationItem = Olda_data[j].communicationItem;

                                if (dbSPPTabelle.ContainsKey(strCommunicationItem))
                                {
                                    DB_ENTRY stXmlData = dbSPPTabelle[strCommunicationItem];

                                    if (stXmlData.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)int.Parse(stXmlData.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strWertOriginal : strWert, stXmlData, Regler, alleVerfuegbarenUndEditiertenParameter[i]);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }// if !lisKonsistenteFlagVar.Contains
                }
                catch (Exception)
                {
                }
            }// for i<alleVerfuegbarenUndEditiertenParameter
        }
        // ************************************************************************************************************  
        //                                   InsertItemToOldAbbild
        // ************************************************************************************************************  
        /// <summary>
        /// Schreibt die SDC-Werte in das Reglerabbild (BSH-220)
        /// </summary>
        /// <param name="nDatentyp">Datentyp des Parameters</param>
        /// <param name="sValue">Wert des Parameters</param>
        /// <param name="dbEntry">DB_ENTRY des Parameters</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="Olda_data">Parametereintrag im alten Format</param>
        private static void InsertItemToOldAbbild(DataType nDatentyp, String sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            // Encodes one value given as a string. The first pass hands over integer strings for
            // numeric types and the original text only for room references and text, which is what
            // the parsing below expects.
            byte value = 0;
            int nBitNummer, nBitmask, nWert2;
            byte[] baWert;
            int nAnzahl;
            double dWert;
            int nLen;
            byte[] ucAscii;
            int nHexLen;
            String sHexString;

            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A string containing a hex letter is parsed as hex, and any other string as
                    // decimal: "1F" gives 31, but "10" gives 10. Out-of-range values throw, and
                    // the caller skips the entry.
                    if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1) // Hexkoordinaten
                    {
                        value = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        value = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = value;
                    break;


                case DataType.BitsInByte:
                    // The bit number is taken straight from the subtype here, so an empty subtype
                    // makes int.Parse throw.
                    nBitNummer = int.Parse(dbEntry.strSubType);
                    nBitmask = 1 << nBitNummer;
                    if (nBitNummer > 7)
                    {
                        int val = 0;
                        value = Convert.ToByte(sValue);
                        val = Regler.aDatentraegerabbild[dbEntry.nPos];
                        val += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                        val &= ~nBitmask;
                        val |= ((value) << nBitNummer);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)val;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(val >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)(~nBitmask);
                        value = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= (byte)((value) << nBitNummer);
                    }
                    break;
                // Values of this type are not encoded on this path, so their bytes keep whatever
                // was there before.
                case DataType.ErrMsgCodeFrom2Reg: // 3-Punkt-Auto
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    // The selector comes from the entry ID, not from the subtype. ID 832 keeps bit
                    // 7 and fills the low bits, and ID 856 keeps the low seven bits and fills bit
                    // 7. Other IDs of this type write nothing.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x80;//BSH 214
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x7F;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // A decimal string limited to 0 to 65535. The low two of the four bytes are
                    // then copied, as in the bulk writer.
                    nAnzahl = Convert.ToUInt16(sValue);
                    baWert = BitConverter.GetBytes(nAnzahl);
                    Buffer.BlockCopy(baWert, 0, Regler.aDatentraegerabbild, dbEntry.nPos, sizeof(UInt16));  //2  x
                    break;
                case DataType.ByteTemp:
                    // Convert.ToInt16 accepts -32768 to 32767, but after the offset only -285 to
                    // 204 fit into a byte, and anything else throws in Convert.ToByte.
                    nWert2 = Convert.ToInt16(sValue);
                    nWert2 = (nWert2 >= -30 && nWert2 <= 204) ? (nWert2 + 30) : (nWert2 + 285);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert2);
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so "20.5" means twenty and a half
                    // regardless of machine settings. Doubled and truncated, it gives 41.
                    dWert = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    nAnzahl = (int)(dWert * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nAnzahl);
                    break;
                case DataType.DayOfYear: //Date, TIME
                    // GetDate expects a day-of-year integer string. Month and day are stored in
                    // two bytes, as in the bulk writer.
                    nAnzahl = GetDate(sValue);
                    baWert = BitConverter.GetBytes(nAnzahl);
                    Buffer.BlockCopy(baWert, 0, Regler.aDatentraegerabbild, dbEntry.nPos, sizeof(UInt16));  //2  x
                    break;
                case DataType.Text://CPU-Bezeichnung, LCD-Anzeige
                    // The length comes from the subtype, and the string is padded with zeros or
                    // cut to it.
                    nLen = int.Parse(dbEntry.strSubType);
                    ucAscii = System.Text.Encoding.ASCII.GetBytes(sValue);
                    for (int k = 0; k < nLen; k++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + k] = (k < ucAscii.Length) ? ucAscii[k] : (byte)0x00;
                    break;
                case DataType.ByteArray: //CAN-Controller-Adr, Fernrohwert, Baukasten(32)
                    // Same padding with "0" and pair-wise hex parsing as in the bulk writer.
                    nLen = int.Parse(dbEntry.strSubType);
                    // Leerstellen mit '0'-Zeichen auffüllen, damit Umwandlung von Hex.-Zeichen in Byte das ganze String geht (s.u.)
                    nHexLen = (sValue).Length;
                    sHexString = (sValue);
                    for (int k = nHexLen; k < nLen * 2; k++)
                        sHexString += "0";
                    for (int k = 0; k < nLen; k++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + k] = Convert.ToByte(sHexString.Substring(k * 2, 2), 16);
                    break;
            }
        }
        // ************************************************************************************************************  
        //                                       EinzelnenParameterWertInReglerabbildKopieren
        // ************************************************************************************************************  
        /// <summary>
        /// Die Funktion entspricht der ParameterWerteInReglerabbildKopieren Methode, kopiert aber nur einen Parameterwert in das Reglerabbild.
        /// </summary>
        /// <param name="a_data">Parameter aus der z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes a single item with the same rules as the bulk writer, but without duplicate
            // handling and without the overflow special case. Any exception is swallowed, and a
            // failure stops the item at the point where it occurred.
            byte ucTmp = 0;		// temporärer 1/2 Byte-Speicher 

            try
            {
                // Without a communication item there is no table entry, so nothing is written.
                if (a_data.communicationItem != null)// BSH-216: wenn keine communicationItems existieren, muss es gar nicht mehr versucht werden
                {
                    DB_ENTRY stXmlData = new DB_ENTRY();
                    stXmlData = GetXMLData(a_data, dbSPPTabelle);
                    // A non-numeric communication item throws here, and the item is skipped.
                    int communicationItem = int.Parse(a_data.communicationItem);
                    bool bValidItem = true;

                    DataType nDatentyp = (DataType)int.Parse(stXmlData.strType);
                    int nLen = 0, nBitPos = 0, nMax = 0, nPos2, nBitmask = 0, nAnzahl;
                    double dWert;
                    int test = 99999;

                    // Ziffernanzahl oder Bitposition aus dem SubType
                    if (stXmlData.strSubType != "")
                    {
                        // The same subtype rules as in the bulk writer and the readers apply.
                        if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                        {
                            nLen = int.Parse(stXmlData.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nMax = int.Parse(stXmlData.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nPos2 = stXmlData.strSubType.IndexOf(',');
                            test = int.Parse(stXmlData.strSubType.Substring(nPos2 + 1));
                            nBitPos = int.Parse(stXmlData.strSubType.Substring(0, nPos2));
                            nBitmask = 1 << nBitPos;
                        }
                        else
                        {
                            nBitPos = int.Parse(stXmlData.strSubType);
                            nBitmask = 1 << nBitPos;
                        }
                    }

                    if (bValidItem)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // An out-of-range value throws before the write here, so the byte
                                // keeps its previous content, whereas the bulk writer stores 0 in
                                // that case.
                                ucTmp = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stXmlData.nPos] = ucTmp;
                                break;
                            case DataType.BitsInByte:
                                // Bit handling matches the bulk writer: bits 8 to 15 go through a
                                // 16-bit word, and lower bits are cleared and set within one byte.
                                if (nBitPos > 7)    //2 Byte
                                {
                                    int val = 0;
                                    ucTmp = Convert.ToByte(a_data.intValue);
                                    val = Regler.aDatentraegerabbild[stXmlData.nPos];
                                    val += (Regler.aDatentraegerabbild[stXmlData.nPos + 1] << 8);
                                    val &= ~nBitmask;
                                    val |= ((ucTmp) << nBitPos);
                                    Regler.aDatentraegerabbild[stXmlData.nPos] = (byte)val;
                                    Regler.aDatentraegerabbild[stXmlData.nPos + 1] = (byte)(val >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stXmlData.nPos] &= (byte)(~nBitmask);
                                    ucTmp = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stXmlData.nPos] |= (byte)((ucTmp) << nBitPos);
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg: // 3-Punkt-Auto
                                // Same three-way mapping as the bulk writer. Both positions
                                // receive the bit, and values above 255 throw.
                                int pkt1 = 0, pkt2 = 0;
                                if (Convert.ToByte(a_data.intValue) == 2)	// 2 ==> 2-Punkt-Matic ohne Tippschritt
                                {
                                    pkt1 = 0;
                                    pkt2 = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)	// 1 ==> 2-Punkt-Matic 
                                {
                                    pkt1 = 1;
                                    pkt2 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)	// 0 ==> 3-Punkt-Matic
                                {
                                    pkt1 = 0;
                                    pkt2 = 1;
                                }
                                if (nBitPos > 7)    //2 Byte
                                {
                                    int val1 = 0;
                                    val1 = Regler.aDatentraegerabbild[stXmlData.nPos];
                                    val1 += (Regler.aDatentraegerabbild[stXmlData.nPos + 1] << 8);
                                    int val2 = 0;
                                    val2 = Regler.aDatentraegerabbild[test];
                                    val2 += (Regler.aDatentraegerabbild[test + 1] << 8);
                                    val1 &= ~nBitmask;
                                    val2 &= ~nBitmask;
                                    val1 |= ((pkt1) << nBitPos);
                                    val2 |= ((pkt2) << nBitPos);
                                    Regler.aDatentraegerabbild[stXmlData.nPos] = (byte)val1;
                                    Regler.aDatentraegerabbild[stXmlData.nPos + 1] = (byte)(val1 >> 8);
                                    Regler.aDatentraegerabbild[test] = (byte)val2;
                                    Regler.aDatentraegerabbild[test + 1] = (byte)(val2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stXmlData.nPos] &= (byte)(~nBitmask);
                                    Regler.aDatentraegerabbild[test] &= (byte)(~nBitmask);
                                    Regler.aDatentraegerabbild[stXmlData.nPos] |= (byte)((pkt1) << nBitPos);
                                    Regler.aDatentraegerabbild[test] |= (byte)((pkt2) << nBitPos);
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Selector handling matches the bulk writer: selector 1 keeps bit
                                // 7, any other keeps the low seven bits, and the value is ORed in
                                // unmasked.
                                if (nMax == 1)
                                {
                                    Regler.aDatentraegerabbild[stXmlData.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[stXmlData.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stXmlData.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[stXmlData.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Limited to 0 to 65535, and the low two of the four bytes are
                                // copied.
                                nAnzahl = Convert.ToUInt16(a_data.intValue);
                                byte[] bytes = BitConverter.GetBytes(nAnzahl);
                                Buffer.BlockCopy(bytes, 0, Regler.aDatentraegerabbild, stXmlData.nPos, sizeof(UInt16));  //2  x
                                break;
                            case DataType.ByteTemp:
                                nAnzahl = Convert.ToInt16(a_data.intValue);
                                // Values from -30 to 204 gain 30, and all others gain 285 and must
                                // then fit into 0 to 255.
                                nAnzahl = (nAnzahl >= -30 && nAnzahl <= 204) ? (nAnzahl + 30) : (nAnzahl + 285);
                                Regler.aDatentraegerabbild[stXmlData.nPos] = Convert.ToByte(nAnzahl);
                                break;
                            case DataType.ByteRoomRef:
                                dWert = a_data.doubleValue;
                                // Doubled and truncated, so 21.5 is stored as 43.
                                nAnzahl = (int)(dWert * 2);
                                Regler.aDatentraegerabbild[stXmlData.nPos] = Convert.ToByte(nAnzahl);
                                break;
                            case DataType.DayOfYear: //Date, TIME
                                // Day of year to month and day: day 1 becomes 0x0101, stored as
                                // 0x01, 0x01.
                                nAnzahl = GetDate(a_data.Value);
                                bytes = BitConverter.GetBytes(nAnzahl);
                                Buffer.BlockCopy(bytes, 0, Regler.aDatentraegerabbild, stXmlData.nPos, sizeof(UInt16));  //2  x
                                break;
                            case DataType.Text://CPU-Bezeichnung, LCD-Anzeige
                                // Padded with zeros or cut to nLen bytes.
                                byte[] ucAscii = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int k = 0; k < nLen; k++)
                                    Regler.aDatentraegerabbild[stXmlData.nPos + k] = (k < ucAscii.Length) ? ucAscii[k] : (byte)0x00;
                                break;
                            case DataType.ByteArray://CAN-Controller-Adr, Fernrohwert, Baukasten(32)
                                // Leerstellen mit '0'-Zeichen auffüllen, damit Umwandlung von Hex.-Zeichen in Byte das ganze String geht (s.u.)
                                int nHexLen = a_data.Value.Length;
                                String strHexString = a_data.Value;
                                // The hex string is padded with "0" to two characters per byte, so
                                // "F" with nLen 1 becomes "F0" and is written as 0xF0.
                                for (int k = nHexLen; k < nLen * 2; k++)
                                    strHexString += "0";
                                for (int k = 0; k < nLen; k++)
                                    Regler.aDatentraegerabbild[stXmlData.nPos + k] = Convert.ToByte(strHexString.Substring(k * 2, 2), 16);
                                break;

                        }//Switch nArt>>s in Reglerabbild kopieren
                    }
                }//sdc
            }//try
            catch (Exception)
            {
            }//catch
        }
        // ************************************************************************************************************  
        //                                           GetXMLData
        // ************************************************************************************************************  
        /// <summary>
        /// Liefert den Datenbankeintrag zum communicationItem des Parameters.
        /// </summary>
        /// <param name="stTreeItem">Parameter aus der z4Library</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        /// <returns>DB_ENTRY von dem Parameter stTreeItem.</returns>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // The communication item is converted to int and used as the key. Convert.ToInt32
            // turns a null string into 0, so such an item looks up key 0. A missing key throws
            // KeyNotFoundException, and every caller here runs this inside a try block.
            DB_ENTRY stXmlData = new DB_ENTRY();
            int nItem = Convert.ToInt32(stTreeItem.communicationItem);
            stXmlData = dbSPPTabelle[nItem];
            return stXmlData;
        }
        // ************************************************************************************************************  
        //                                           SetDayOfYear  
        // ************************************************************************************************************  
        /// <summary>
        /// Rechnet Monat und Tag in den Tag des Jahres um.
        /// </summary>
        /// <param name="nMonth">Monat</param>
        /// <param name="nDay">Tag im Monat</param>
        /// <param name="strDatex">Tag des Jahres als Text</param>
        /// <returns>immer 0</returns>
        private static int SetDayOfYear(int nMonth, int nDay, ref String strDatex)
        {
            // Adds the lengths of all months before nMonth in the current year, then the day.
            // Month 3, day 15 gives 31 + 28 + 15 = 74, or 75 in a leap year. Month 0 or 1 yields
            // just the day. A month above 13 makes the loop reach month 13, and DaysInMonth
            // throws.
            int nDOY = 1, nCounter = 0;

            while (nDOY < nMonth)
            {
                nCounter += DateTime.DaysInMonth(DateTime.Now.Year, nDOY);
                nDOY++;
            }
            nCounter += nDay;
            strDatex = nCounter.ToString();
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }
        // ************************************************************************************************************  
        //                                                 GetDate  
        // ************************************************************************************************************  
        /// <summary>
        /// Rechnet den Tag des Jahres in Monat (High-Byte) und Tag (Low-Byte) um.
        /// </summary>
        /// <param name="strDatum">Tag des Jahres</param>
        /// <returns>Monat und Tag als Wortwert</returns>
        private static int GetDate(String strDatum)
        {
            // Inverse of SetDayOfYear. Convert.ToInt32 gives 0 for a null string and throws for
            // text that is not a number.
            int nDatum = 0, nMonate = 1, nTage = 0, nLetzte = 0;
            int nWert = Convert.ToInt32(strDatum);
            // Accumulates the month lengths of the current year until the sum reaches the day
            // number. For day 74 in a non-leap year the sums are 31, 59, then 90, which reaches 74
            // at month 3. Subtracting March again leaves 59, so the day is 15 and the result is (3
            // << 8) + 15 = 783. A day past the year's end reaches month 13, and DaysInMonth
            // throws.
            while (true)
            {
                nLetzte += DateTime.DaysInMonth(DateTime.Now.Year, nMonate);
                if (nLetzte >= nWert)
                    break;
                nMonate++;
            }
            nLetzte -= DateTime.DaysInMonth(DateTime.Now.Year, nMonate);
            nTage = nWert - nLetzte;
            // Month in the high byte and day in the low byte. The day never exceeds the found
            // month's length, so it cannot carry into the month byte.
            nDatum = (nMonate << 8) + nTage;
            return nDatum;
        }
        // ************************************************************************************************************  
        //                                           VerriegelungenAuslesen
        // ************************************************************************************************************  
        /// <summary>
        /// Liest die Sichtbarkeitsdefinitionen aus dem Reglerabbild aus 
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Walks the list with a single cursor c, in a fixed order: CO records, PA records,
            // Zeitprogramme, Handbetrieb, then the WMZ conversion block. Each section advances c
            // by as many items as its record says it covers, and c is never reset between
            // sections. The visibility block and the list layout must therefore match exactly,
            // because a miscount shifts every later section.
            int c = 0, Length0;

            // Auslesen nur, wenn ein Sdc-Protokoll aktiv ist
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // A copy of the visibility block, used only for reading.
            Verriegelungen stZeitVerriegelung = Regler.stSichtbarkeit;

            // bis hinter "STARTREGLERABBILD" vorgehen
            while (a_data[c++].name != "STARTREGLERABBILD")
            {
            }


            // c now points one past STARTREGLERABBILD, because the post-increment also steps over
            // the marker. The search has no bound, so the marker has to be in the list.
            try
            {
                // Expected layout per CO: a directory item, then an item whose name is a number,
                // then for each function block the block item, one more item, its parameter items
                // and an end item. A non-numeric name makes Convert.ToInt32 throw, and exceptions
                // in this section are passed on to the caller.
                for (int i = 0; i < stZeitVerriegelung.nCOAnzahl; i++)
                {
                    COStruct stZeitConfiguration = stZeitVerriegelung.astCOs[i];

                    //**********************
                    // Sichtbarkeit Configuration-Level
                    //**********************
                    if (stZeitConfiguration.bSichtbar == 1)
                    {
                        // The CO record drives the directory's visible flag: 1 sets it, and
                        // anything else clears it.
                        a_data[c].directoryFlags |= (TDirectoryFlags.FlagVisible);
                    }
                    else
                    {
                        a_data[c].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    c++; //<Z4ListIndex-Item>
                    Length0 = Convert.ToInt32(a_data[c].name);
                    c++; //<Cnt0-Item>

                    //**********************
                    // Sichtbarkeit der Functionblocks im Configuration-Level
                    //**********************
                    for (int j = 0; j < stZeitConfiguration.nFBAnzahl; j++)
                    {
                        // The CO's visibility decides whether the item is editable. The FB's own
                        // visibility below only sets or clears the RENVOTIXParameter flag.
                        if (stZeitConfiguration.bSichtbar == 1)
                        {
                            a_data[c].parameterFlags |= (TParameterFlags.FlagVisible);
                        }
                        else
                        {
                            a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);
                        }

                        //**********************
                        // Sichtbarkeit des Functionblocks
                        //**********************
                        FBStruct stZeitFunctionBlock = stZeitConfiguration.astFBs[j];

                        // A hidden block also loses its visible flag, which overrides the CO.
                        // Example: with the CO visible and the block hidden, the block item ends
                        // with FlagHide set and FlagVisible cleared.
                        if (stZeitFunctionBlock.bSichtbar == 1)
                        {
                            a_data[c].parameterFlags &= ~(TParameterFlags.FlagHide);		// RENVOTIXParameter
                        }
                        else
                        {
                            a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);//BSH-222
                            a_data[c].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        // Two items per block are consumed before its parameters: the block item
                        // itself and the one following it.
                        c += 2;  // 2x auf 'Group','<n>'-Item			// '<n>' muss Zahl sein, sonst Programmabsturz

                        //**********************
                        // Sichtbarkeit der Parameter im Functionblock
                        //**********************
                        if (stZeitFunctionBlock.nFBParameterAnzahl == 0)
                        {
                            // Zero parameters means the list is walked up to the end marker, and
                            // every item there is marked RENVOTIXParameter. A missing marker throws
                            // when the end of the list is reached.
                            while (a_data[c].name != "FBPARAMETERENDE")
                            {
                                if (stZeitConfiguration.bSichtbar == 1)
                                {
                                    a_data[c].parameterFlags |= (TParameterFlags.FlagVisible);
                                }
                                else
                                {
                                    a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }
                                a_data[c++].parameterFlags |= (TParameterFlags.FlagHide);
                            }

                            c += 1;  // 'FBPARAMETERENDE'
                        }
                        else
                        {
                            // With an explicit count, exactly that many items are taken as
                            // parameters. The end item after them is stepped over without checking
                            // its name, so a count that differs from the list misaligns everything
                            // after it.
                            for (int k = 0; k < stZeitFunctionBlock.nFBParameterAnzahl; k++)
                            {
                                if (stZeitConfiguration.bSichtbar == 1)
                                {
                                    a_data[c].parameterFlags |= (TParameterFlags.FlagVisible);
                                }
                                else
                                {
                                    a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }
                                // The visible flag follows the CO and the hide flag follows the
                                // parameter's own byte. A visible CO with a parameter byte of 0
                                // leaves the item visible but flagged hidden.
                                if (stZeitFunctionBlock.aFBParameterSichtbar[k] == 1)
                                {
                                    a_data[c].parameterFlags &= ~(TParameterFlags.FlagHide);
                                }
                                else
                                {
                                    a_data[c].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                c++;
                            }
                            c += 1;		// 'FBPARAMETERENDE'
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            try
            {
                // PA section layout: a directory item, an item whose name is a number, then
                // exactly nParameterAnzahl parameter items. Unlike the CO section, there is no end
                // item.
                for (int i = 0; i < stZeitVerriegelung.nPAAnzahl; i++)
                {
                    PAStruct stZeitPAConfiguration = stZeitVerriegelung.astPAs[i];

                    //**********************
                    // Sichtbarkeit Configuration-Level
                    //**********************
                    if (stZeitPAConfiguration.bSichtbar == 1)
                    {
                        a_data[c].directoryFlags |= (TDirectoryFlags.FlagVisible);
                    }
                    else
                    {
                        a_data[c].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    c++;

                    Length0 = Convert.ToInt32(a_data[c].name);
                    // A count item named 5 forces the directory visible, even when the PA record
                    // hides it.
                    if (Length0 == 5)//Timer
                    {
                        a_data[c - 1].directoryFlags |= (TDirectoryFlags.FlagVisible);
                    }
                    c++;

                    //**********************
                    // Sichtbarkeit der Parameter im Configuration-Level
                    //**********************
                    for (int j = 0; j < stZeitPAConfiguration.nParameterAnzahl; j++)
                    {
                        //**********************
                        // Sichtbarkeit des Parameters
                        //**********************
                        if (stZeitPAConfiguration.bSichtbar == 1 && stZeitPAConfiguration.aPAParameterSichtbar[j] == 1)
                        {
                            // A parameter is shown only when both the PA record and its own byte
                            // are 1. In every other case it is hidden and not visible.
                            a_data[c].parameterFlags &= ~(TParameterFlags.FlagHide);
                            a_data[c].parameterFlags |= (TParameterFlags.FlagVisible);
                        }
                        else
                        {

                            a_data[c].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);//BSH-222

                            //RENVOTIXParameter wird rausgenommen
                            TParameterFlags excludeRENVOTIXParameter = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                            // The PAPARAMETERDUMMY item is left out of the duplicate handling. For
                            // all others, int.Parse of the communication item throws on a null or
                            // non-numeric string, and that exception ends the whole pass.
                            if (!(a_data[c].name == "PAPARAMETERDUMMY"))//PaParameter Dummy ist immer dabei. der verfaelscht die variablen. deswegen ignorieren
                            {
                                int action = (int.Parse(a_data[c].communicationItem));
                                for (int i2 = 0; i2 < aDoppelteSDCEintraegeMitAndererRange.Length; i2++)
                                {
                                    //nicht ausgewaehlte parameter auf parameterflags ~(non editable) setzen
                                    if (action == aDoppelteSDCEintraegeMitAndererRange[i2])
                                    {
                                        a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);

                                        //so dass Übergabe und Equalitycheck klappt
                                        if ((a_data[c].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            // For hidden parameters that share an image position
                                            // with another range, the RENVOTIX marking is removed and
                                            // the value is reset to its default, limited to min
                                            // and max. The writer then treats them as unchanged
                                            // duplicates.
                                            a_data[c].parameterFlags &= ~excludeRENVOTIXParameter;
                                            a_data[c].parameterFlags &= ~TParameterFlags.FlagRangeError;//ausschliessen des forcing
                                            a_data[c].Value = a_data[c].defaultValue;
                                            // Double.Parse reads the default with the current
                                            // culture. Example: a default of "-5" with minimum 0
                                            // and maximum 10 ends as 0, while a default of "4"
                                            // stays as it is.
                                            if (Double.Parse(a_data[c].Value) < a_data[c].minValue)
                                                a_data[c].doubleValue = a_data[c].minValue;
                                            else if (Double.Parse(a_data[c].Value) > a_data[c].maxValue)
                                                a_data[c].doubleValue = a_data[c].maxValue;

                                        }
                                    }
                                }//for 2


                            }//if !Dummy
                        }//else
                        // c advances for every parameter, hidden or shown, so the items consumed
                        // always equal the count.
                        c++;
                    }//for j
                }//for i
            }
            catch (Exception ex)
            {
                throw ex;
            }

            //Zeitprogramme
            byte[] zpBytes = Regler.stSichtbarkeit.stZPs.aSichtbar;

            // For each of the first nAnzahlZeitprogramme flags, c skips forward to the next item
            // whose runtime type name contains DIRECTORYTABLE in any letter case. It sets that
            // directory's visible flag from the byte and then steps past it. This section has no
            // try block, so failures leave the method directly.
            for (int i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++)
            {
                while (((object)a_data[c]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    c++;
                }
                if (zpBytes[i] == 1)
                {
                    a_data[c].directoryFlags |= (TDirectoryFlags.FlagVisible);
                }
                else
                {
                    a_data[c].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }
                c++;
            }

            //Sichtbarkeit Handbetrieb
            byte[] bytesHandbetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // The search for HANDBETRIEBANFANG runs even when the count is zero, so the marker
            // must follow, or the search runs past the list. After the marker, the next
            // nAnzahlItems items take their visible flag from the bytes in order.
            while (a_data[c].name != "HANDBETRIEBANFANG")
            {
                c++;
            }

            c++; // HANDBETRIEBANFANG übergehen

            for (int i = 0; i < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; i++)
            {
                if (bytesHandbetrieb[i] == 1)
                {
                    a_data[c].parameterFlags |= (TParameterFlags.FlagVisible);
                }
                else
                {
                    a_data[c].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
                c++;
            }

            //Erkennung ob zu sein Zweipunkt- oder Dreipunkt-Regler is

            if (c >= a_data.Count)
            {
                return;
            }
            // Unlike the earlier sections, a missing ANFANGWMZCONVERSION marker is tolerated: the
            // method returns as soon as the cursor reaches the end.
            while (a_data[c].name != "ANFANGWMZCONVERSION")
            {
                c++;
                if (c >= a_data.Count)
                {
                    return;
                }
            }

            // The four items after the marker are tested for non-zero values, giving a0, b0, c0
            // and d0, and the next three supply ZUL0, WMZD0 and WMZ0. The items at offsets 8 to
            // 11, 12 to 15 and 16 to 19 form three groups of four, indexed without a bound check.
            int ZULPosition = a_data[c + 1].intValue;
            bool a0 = true;
            if (ZULPosition == 0) a0 = false;

            int WMZDPosition = a_data[c + 2].intValue;
            bool b0 = true;
            if (WMZDPosition == 0) b0 = false;

            int WMZPosition = a_data[c + 3].intValue;
            bool c0 = true;
            if (WMZPosition == 0) c0 = false;

            int VUPosition = a_data[c + 4].intValue;
            bool d0 = true;
            if (VUPosition == 0) d0 = false;

            //Position des Wertes 0
            int ZUL0 = a_data[c + 5].intValue;
            int WMZD0 = a_data[c + 6].intValue;
            int WMZ0 = a_data[c + 7].intValue;

            // The groups at offsets 12 and 16 start hidden and not visible. The group at offset 8
            // keeps its flags unless a branch below changes them.
            for (int ZL = 0; ZL < 4; ZL++)
            {
                a_data[c + 12 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                a_data[c + 12 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);

                a_data[c + 12 + 4 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                a_data[c + 12 + 4 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);
            }

            if (a0 & c0 && WMZD0 == 0)
            {
                for (int ZL = 0; ZL < 4; ZL++)
                {
                    a_data[c + 12 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[c + 12 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    a_data[c + 12 + 4 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[c + 12 + 4 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }

            // Example: with a0 and b0 set and ZUL0 equal to 0, each item at offsets 12 to 15
            // copies the full flags of its counterpart at 8 to 11. That counterpart is then
            // hidden, and the group at offset 16 stays hidden.
            if (a0 & b0 && ZUL0 == 0)
            {
                for (int ZL = 0; ZL < 4; ZL++)
                {
                    a_data[c + 12 + ZL].parameterFlags = a_data[c + 8 + ZL].parameterFlags;

                    a_data[c + 8 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[c + 8 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    a_data[c + 12 + 4 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[c + 12 + 4 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }
            // The group at offset 16 copies the group at offset 8 here. If the previous branch
            // also ran, the group at 8 is already hidden at this point, so the group at 16 ends
            // hidden too. The group at 12 is hidden last, which leaves all three groups hidden in
            // that case.
            if (a0 & d0 && WMZ0 == 0)
            {
                for (int ZL = 0; ZL < 4; ZL++)
                {
                    a_data[c + 12 + 4 + ZL].parameterFlags = a_data[c + 8 + ZL].parameterFlags;

                    a_data[c + 8 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[c + 8 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    a_data[c + 12 + ZL].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[c + 12 + ZL].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }
        }
        // ************************************************************************************************************  
        //                                           ErrorFlagsFBParameterUeberpruefen
        // ************************************************************************************************************  
        /// <summary>
        /// Nimmt bei den FB-Parametern ohne Range-Fehler die RENVOTIX-Flags zurück.
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="ni">nPos of parameter</param>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // For items whose communication item is 117, 118 or 119 and that carry FlagRangeError,
            // the lower-limit, upper-limit and range-error flags are all cleared. Other items are
            // left untouched. A non-numeric communication item or an index outside the list
            // throws, and the exception is swallowed.
            try
            {
                int communicationItem = int.Parse(a_data[ni].communicationItem);

                TParameterFlags stDiffParameter = (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (communicationItem == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~stDiffParameter;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        // ************************************************************************************************************  
        //                                   DefaultWerteAuslesen
        // ************************************************************************************************************  
        /// <summary> 
        /// Liest die Parameterwerte aus dem Reglerabbild aus und legt sie als Defaultwerte im übergebenen Dictionary ab.
        /// </summary>
        /// <param name="a_data">Liste aller Daten vom Regler aus z4Library</param>
        /// <param name="Regler">Reglerabbild mit den RENVOTIX-Parameterinformationen</param>
        /// <param name="dbSPPTabelle">Stellt eine Verbindung zwischen den Parametern in der Datenbank und in der z4Library her.</param>
        /// <param name="dcDefaults">Dictionary, das die ausgelesenen Defaultwerte aufnimmt</param>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, String> dcDefaults)
        {
            // Decodes the same data types as ParameterWerteAuslesen, but stores the text in
            // dcDefaults under the item's ID instead of changing the item. When an ID occurs
            // twice, the last decoded value is kept.
            int nPos = -1;
            var x = (a_data[0].database as CBaseDatabase);
            bool bRENVOTIXFileSelectedForParameter = false;
            Dictionary<int, String> convertedDefaults = null;

            // Without an active protocol, positions come only from the convertParameters slot, and
            // only in Convert mode. In any other mode convertedDefaults stays null and every item
            // is skipped. With an active protocol, each item's own communication item is used.
            if (x.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                var operatingmode = (x.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();
                if (operatingmode == TV4Interfaces.TTV4Action.Convert)
                {
                    convertedDefaults = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, String>;
                }
            }
            else
            {
                bRENVOTIXFileSelectedForParameter = true;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                // As in the reader, a failure only skips the current item, and the dictionary
                // keeps its earlier entries.
                try
                {
                    if (!(a_data[i] is IBaseParameter))
                        continue;

                    int id = (a_data[i] as IBaseParameter).id;

                    if (!bRENVOTIXFileSelectedForParameter)
                    {
                        // Items missing from the conversion dictionary are skipped rather than
                        // decoded from their own communication item.
                        if (convertedDefaults != null && convertedDefaults.ContainsKey(id) && convertedDefaults[id] != null)
                        {
                            nPos = Convert.ToInt32(convertedDefaults[id]);
                        }
                        else
                        {
                            continue;
                        }

                    }
                    else
                    {
                        // A null communication item gives -1, and the test below then skips the
                        // item unless the tree item's communicationItem is set.
                        nPos = (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                    }

                    if (nPos != -1 || a_data[i].communicationItem != null)// BSH-216: wenn keine communicationItems existieren, muss es gar nicht mehr versucht werden
                    {
                        DB_ENTRY stXmlData = new DB_ENTRY();
                        if (nPos != -1)
                        {
                            // A position number other than -1 is resolved through the helper that
                            // takes a number, just as in the reader.
                            stXmlData = Trovis5578_2_TV4.Utility.GetXMLData(nPos, dbSPPTabelle);
                        }
                        else
                            stXmlData = GetXMLData(a_data[i], dbSPPTabelle);

                        // strType selects the decoder, and a type string that is not a number
                        // throws and skips the item.
                        DataType nDatentyp = (DataType)int.Parse(stXmlData.strType);
                        int nLen = 0, nBitPos = 0, nPos2, nBitmask = 0, nWert, nMax, nMonat, nTag;
                        double dWert;
                        int test = 99999;

                        // Ziffernanzahl oder Bitposition aus dem SubType
                        nMax = 0;
                        if (stXmlData.strSubType != "")
                        {
                            if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                            {
                                nLen = int.Parse(stXmlData.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nMax = int.Parse(stXmlData.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nPos2 = stXmlData.strSubType.IndexOf(',');
                                test = int.Parse(stXmlData.strSubType.Substring(nPos2 + 1));
                                nBitPos = int.Parse(stXmlData.strSubType.Substring(0, nPos2));
                                nBitmask = 1 << nBitPos;
                            }
                            else
                            {
                                nBitPos = int.Parse(stXmlData.strSubType);
                                nBitmask = 1 << nBitPos;
                            }
                        }

                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // The dictionary indexer adds or replaces the entry. A null
                                // dcDefaults throws here, and the catch skips the item.
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[stXmlData.nPos].ToString();
                                break;
                            case DataType.BitsInByte:
                                // The bit is read over two bytes, as in the reader, so bits 8 to
                                // 15 come from the following byte.
                                nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlData.nPos) & nBitmask) >> nBitPos;
                                dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:	// 3-Punkt-Auto
                                nWert = 0;
                                // A cleared second bit gives 2, and otherwise the first bit is the
                                // value.
                                int TestZwischenwert1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlData.nPos) & nBitmask) >> nBitPos;
                                int TestZwischenwert2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, test) & nBitmask) >> nBitPos;
                                if (TestZwischenwert2 == 0)
                                {
                                    nWert = 2;
                                }
                                else
                                {
                                    nWert = TestZwischenwert1;
                                }
                                dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Selector 1 gives the low seven bits, and any other selector
                                // gives bit 7 as 0 or 128.
                                if (nMax == 1)
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stXmlData.nPos] & 0x7F).ToString();
                                else
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stXmlData.nPos] & 0x80).ToString();
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Read as unsigned, so values run from 0 to 65535.
                                nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stXmlData.nPos);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                break;
                            case DataType.ByteTemp:
                                nWert = Regler.aDatentraegerabbild[stXmlData.nPos];
                                // Same offsets as the reader: 0 to 234 minus 30, and higher bytes
                                // minus 285.
                                nWert = (nWert >= 0 && nWert <= 234) ? (nWert - 30) : (nWert - 285);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                break;
                            case DataType.ByteRoomRef:
                                // Half steps, formatted with the current culture.
                                dWert = ((double)Regler.aDatentraegerabbild[stXmlData.nPos] / 2.0);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = dWert.ToString();
                                break;
                            case DataType.DayOfYear:
                                // The month comes from the high byte and the day from the low
                                // byte, then both are converted to a day of the current year.
                                nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlData.nPos);
                                nMonat = nWert >> 8 & 0xFF;
                                nTag = nWert & 0xFF;
                                String strDate = "";
                                SetDayOfYear(nMonat, nTag, ref strDate);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = strDate;
                                break;
                            case DataType.Text:
                                // ASCII text of nLen bytes, with NUL characters trimmed at both
                                // ends.
                                var actual = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stXmlData.nPos, nLen).Trim('\0');
                                dcDefaults[(a_data[i] as IBaseParameter).id] = actual;
                                break;
                            case DataType.ByteArray://CAN-Controller-Adr, Fernrohwert, Baukasten(32)
                                // Upper-case hex, two digits per byte, high nibble first.
                                StringBuilder builder = new StringBuilder(nLen * 2);
                                for (int l = 0; l < nLen; l++)
                                {
                                    byte b = Regler.aDatentraegerabbild[l + stXmlData.nPos];
                                    builder.Append(HEX_TABLE[b >> 4]);
                                    builder.Append(HEX_TABLE[b & 0x0F]);
                                }
                                dcDefaults[(a_data[i] as IBaseParameter).id] = builder.ToString();
                                break;
                        }//switch
                    }//sdc

                }//try
                catch (Exception)
                {
                }//catch
            }//for i
        }
        #endregion
    }
}
