/*
 * Converts between a flat byte image of a controller's data carrier and a list of tree items
 * holding parameter values, in both directions. Each parameter's communication number is looked up
 * in a table of DB_ENTRY records, which gives a byte position, a numeric data type code and a
 * subtype string. The value is then encoded or decoded by a rule chosen by that type: plain bytes,
 * single bits, two-byte words, offset temperature bytes, half-step bytes, month/day dates, ASCII
 * text and hex byte arrays. ReglerdatenImportieren reads values and then applies visibility flags
 * by walking the item list in a fixed order of marker entries. ReglerAbbildGenerieren presets the
 * image, stores a clock word located through an XML device database and copies every parameter in,
 * deciding which item wins when several share one communication number. The image and visibility
 * structs use sequential layout, packing 1 and fixed-size arrays, so they marshal as one
 * contiguous binary block.
 */
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Trovis5578_3_TV4;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.RENVOTIXAnbindung_308
{
    /// <summary>
    /// The methods share only the three ID tables and HEX_TABLE, which nothing here modifies; all
    /// other state travels in the Reglerabbild and item list passed in. The first table lists
    /// communication numbers whose copies may have different ranges; it is used when choosing among
    /// duplicates on write and when repairing range errors of hidden PA parameters. The second
    /// lists duplicated numbers whose chosen value is copied into every copy during Convert. The
    /// third lists the numbers whose range errors ErrorFlagsFBParameterUeberpruefen clears.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        // Array mit Doppelten SDC-Einträgen, bei denen der erste Wert in den anderen übernommen wird
        static int[] aDoppelteSDCEintraegeMitAndererRange =
        {
            5, // OPTIMIERUNG_Y2, 
            9, // STETIGREGLER_XP,
            10, // STETIGREGLER_TN,
            22, // STETIGREGLER_XP1,
            23, // STETIGREGLER_XP2,
            24, // STETIGREGLER_TN1,
            28, // ZWEIPUNKTREGLER_HPUNKT1,
            29, // ZWEIPUNKTREGLER_HPUNKT2,
            39, // MECHANISCHER_UMFORMER_STELLZEIT,
            40, // PULSREGLER_TN,
            117, // WMZ_DIFFERENZBETRAG,
            118, // WMZ_MINDEST_DURCHFLUSS,
            119, // WMZ_MAXIMAL_DURCHFLUSS,
            129, // MOTORANZAHL,
            133, // ASYMMETRIE_LASTABFALL_UEBERWACHUNG,
            134, // LASTABFALL_UEBERWACHUNG,
            144, // GRENZWERT_MAXIMUM,
            145, // GRENZWERT_MINIMUM,
            3220, // VARIABLE_KONSTANTE_V,
            3221, // STETIG_PULS_KONSTANTE_A,
            3280, // SCHRITTFOLGE_HPUNKT1,
            3281, // SCHRITTFOLGE_HPUNKT2,
            3301, // REGLER_UMFORMER_RWE,
            3313, // ANTISCHNEEKETTE_STELLZEIT,
            3340, // EINSTELLANZEIGE_X1,
            3341, // EINSTELLANZEIGE_X2,
            3361, // EINSTELLANZEIGE_EINHEIT,
            3369, // EINSTELLANZEIGE_SKALIERUNG_Y1,
            3372, // EINSTELLANZEIGE_SKALIERUNG_X1,
            3373, // EINSTELLANZEIGE_SKALIERUNG_X2,
            3391, // ANZEIGE_HPUNKT1,
            3394, // ANZEIGE_LASTABFALL,
            3395, // ANZEIGE_ASYMMETRIE,
        };

        // Array mit Doppelten SDC-Einträgen, bei denen der erste Wert in den anderen übernommen wird - aber keine Range existiert
        static int[] aDoppelteSDCEintraegeOhneAndererRange =
        {
            15, // VERZOEGERUNGSZEIT
            16, // EINSCHALTVERZOEGERUNG
            34, // GRENZEZWP
            35, // GRENZEDRP
            37, // UMSCHALTUNG_ZWEIPUNKT_DREIPUNKT
            49, // YR
            54, // DREIPUNKTREGLER_HPUNKT1
            55, // DREIPUNKTREGLER_HPUNKT2
            56, // DREIPUNKTREGLER_TN
            60, // PWM_TN
            70, // FUEHRUNGSGROESSE_NACHGEFUEHRT
            76, // SOLLWERT_NACHGEFUEHRT
            83, // SPEICHER_STETIGREGLER_STELLWERT
            121, // WMZ_STOERKONSTANTE_D
            139, // MOTORLEISTUNG
            140, // MOTOR_MAGNETISCH
            1830, // AUSWAHL_SOLLWERTKOMPENSATION1
            1831, // AUSWAHL_SOLLWERTKOMPENSATION2
            1833, // AUSWAHL_FERNVERSTELLUNG
            1839, // FUEHRUNGSGROESSE_KOMPENSIERT
            3041, // QUELLE_SIGNALWANDLER
            3042, // QUELLE_SIGNALWANDLER_ANZEIGE
            3051, // SIGNALWANDLERART
            3052, // SIGNALWANDLERART_ANZEIGE
            3053, // SIGNALWANDLERART_FASTCAL
            3099, // ZUORDNUNG_ANALOGEINGAENGE_AI1
            3100, // ZUORDNUNG_ANALOGEINGAENGE_AI2
            3101, // ZUORDNUNG_ANALOGAUSGAENGE_AO1
            3153, // FUEHRUNGSEGMENT
            3154, // SPEICHER_EIN
            3241, // STETIG_PULS_FUEHRUNGSGRÖSSE_VOREQ
            3310, // FUEHRUNGSGROESSE_REGLER_UMFORMER
            3370, // EINSTELLANZEIGE_EINHEIT_ZAEHLER
            3392, // ANZEIGE_UMFORMER
        };

        // Array mit SDC-Einträgen von FB-Parametern, deren Range-Error ignoriert wird
        static int[] aSDCEintraegeFBParameterOhneRangeError =
        {
            117, // WMZ_DIFFERENZBETRAG,
            118, // WMZ_MINDEST_DURCHFLUSS,
            119, // WMZ_MAXIMAL_DURCHFLUSS,
        };

        /// <summary>
        /// Maps a nibble 0 to 15 to its uppercase hex digit; the ByteArray readers index it with
        /// the high and the low nibble of each byte, so 0x3C becomes "3C". The write side parses
        /// such pairs back with Convert.ToByte(..., 16), so output of the readers round-trips.
        /// </summary>
        static readonly char[] HEX_TABLE = {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        // Struct für Parametergruppe
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// One parameter group. bSichtbar == 1 shows the group, nParameterAnzahl says how many
            /// of the 60 slots in aPAParameterSichtbar are used, and each slot is 1 for a visible
            /// parameter. Pack = 1 places the int directly after the byte with no padding, so the
            /// managed layout matches a packed block of 1 + 4 + 60 bytes.
            /// </summary>
            public byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count parameter is a byte although the field is an int, so this constructor
            /// accepts at most 255. The array is allocated here because default(PAStruct) leaves it
            /// null, and its length must match SizeConst for marshaling.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[60];
            }
            
        };
        // Struct für Funktionsblock
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// One function block inside a configuration output. bSichtbar == 1 marks the block as
            /// in use, and nFBParameterAnzahl tells how many leading entries of
            /// aFBParameterSichtbar are valid, at most 30. A count of 0 switches
            /// VerriegelungenAuslesen to walking the block's parameters up to an FBPARAMETERENDE
            /// marker and hiding them instead of reading slots.
            /// </summary>
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30-byte array so the struct can be indexed and marshaled without a
            /// null field.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30];
            }
        };
        // Struct für Con. Outputs
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// One configuration output holding up to 48 function blocks. VerriegelungenAuslesen
            /// reads the first nFBAnzahl entries of astFBs, so that count must not exceed 48.
            /// </summary>
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                this.astFBs = new FBStruct[48];
                // Every nested FBStruct is built through its own constructor so each carries its
                // own 30-byte array; a default(FBStruct) element would have a null array and fail
                // on the first slot access.
                for (int i = 0; i < 48; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
           
        };
        // Struct für Zeitprogramm-Sichtbarkeiten
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// The first nAnzahlZeitprogramme entries of aSichtbar (at most 10) are matched in
            /// order against successive directory-table items in the list; 1 means visible,
            /// anything else hidden.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[10];
            }
        };
        // Struct für Handbetrieb-Sichtbarkeiten
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// Holds up to 50 visibility bytes for manual-operation items; VerriegelungenAuslesen
            /// uses nAnzahlItems - 1 of them, one fewer than the count.
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[50];
            }
        };
        // Struct für Sichtbarkeiten der_Parameter
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Complete visibility state as read from the controller: up to 13 configuration
            /// outputs and 13 parameter groups, each with its used count, then the time program and
            /// manual operation blocks. Sequential layout makes the field order the byte order of
            /// the marshaled block, so reordering or resizing fields changes the binary format.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;

            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs;

            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds every nested struct through its constructor so all arrays down to the
            /// function block level exist. With default values the nested arrays would be null and
            /// VerriegelungenAuslesen would throw on its first index.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
                this.astCOs = new COStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    this.astCOs[i] = new COStruct(0, 0);
                }
                this.astPAs = new PAStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    this.astPAs[i] = new PAStruct(0, 0);
                }
                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        };
        // Struct für Globals
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            /*************Basis Kanäle*************************/
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (17))]
            public byte[] anAAInputList;

            /*************Standard Kanäle und Algorithmen******/
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (256))]
            public byte[] anInUseSensors;

            /// <summary>
            /// size is not used; the parameter only selects a constructor that allocates both
            /// arrays at their marshaled sizes of 17 and 256 bytes.
            /// </summary>
            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[17];
                this.anInUseSensors = new byte[256];
            }
        }
        // Struct für Reglerabbild
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// Raw data carrier image addressed by the byte positions from the DB_ENTRY table. Its
            /// length Konstanten.cnGroesseDTAbbild must exceed 405, because ReglerAbbildGenerieren
            /// zeroes indexes up to 405.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;

            /// <summary>
            /// Visibility state that VerriegelungenAuslesen applies to the item list after the
            /// values have been imported.
            /// </summary>
            public Verriegelungen stSichtbarkeit;

            public GlobalsStruct stGlobals;

            /// <summary>
            /// dummy is ignored; it only selects this constructor, which allocates the image and
            /// builds the nested structs, whereas default(Reglerabbild) would leave every array
            /// null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }

        /// <summary>
        /// Values are read before visibility. VerriegelungenAuslesen resets some hidden PA
        /// parameters to their defaults and reads the item with id 20802 for a special case, and
        /// running it first would let the value import overwrite those resets. Reglerabbild is a
        /// struct passed by value, but its arrays are references, so both steps see the same image
        /// bytes.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            

            // Per-item failures inside ParameterWerteAuslesen are dropped there, so exceptions
            // reaching this catch come from its setup lines or from the visibility walk, such as a
            // missing marker entry or no item with id 20802.
            try
            {


                // Daten aus Regler-Abbild auslesen
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);


                // Sichtbarkeit der Parameter und Bedingtpflichtwerte auslesen
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds a complete image for writing to the controller. Order matters: the 0xFF fill and
        /// the zeroed ranges only supply bytes that nothing else covers, because the clock word and
        /// then every parameter are written over them afterwards. Regler is a struct copy, but
        /// aDatentraegerabbild is a shared array, so the caller's image receives all writes.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            int i;
            // 0xFF als Default-Wert in Reglerabbild eintragen
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;
            }

            // Status- und Kommunikationsbereiche mit 0 vorbelegen
            for (i = 4; i <= 27; i++)
            {
                // The three zeroed ranges are inclusive: 4 to 27 is 24 bytes, 323 to 337 is 15
                // bytes and 370 to 405 is 36 bytes; every other byte keeps 0xFF until a parameter
                // is written to it.
                Regler.aDatentraegerabbild[i] = 0;
            }
            for (i = 323; i <= 337; i++)
            {
                Regler.aDatentraegerabbild[i] = 0;
            }
            for (i = 370; i <= 405; i++)
            {
                Regler.aDatentraegerabbild[i] = 0;
            }

            // The communication parameters come from the first SDC protocol table of the first
            // item's database, so a_data must not be empty.
            IBaseSdcTable SDC_table = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string datenbankDateiPfad = SDC_table.getCommunicationParameterValue("DatabaseFilename");
            // DatabaseFilename takes precedence; when it is null the name is built from
            // DatabaseFile plus ".xml", so "Daten" becomes "Daten.xml".
            datenbankDateiPfad = datenbankDateiPfad != null ? datenbankDateiPfad : SDC_table.getCommunicationParameterValue("DatabaseFile") + ".xml";
            String strTopic = SDC_table.getCommunicationParameterValue("Topic");

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // The path is the ModuleDirectory value followed by "\..\" and the file name, placing
            // the database file in the parent of the module directory; XmlDocument.Load throws if
            // the file is missing or not well-formed XML.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + datenbankDateiPfad);

            //Get the root element
            System.Xml.XmlElement root = doc.DocumentElement;

            // gibt es in der Datenbankdatei für diese Stellanlage einen Eintrag mit dem evtl. gefundenen Topic? 
            // (ein Datentraeger kann in mehreren GeraeteListen auftauchen)

            System.Xml.XmlNode geraeteListe = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic)).SelectSingleNode("./Tabelle");


            //Pos der Uhrzeit aus XML
            int nPosUhrzeit = Int32.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", geraeteListe.InnerXml)).SelectSingleNode("./Position").InnerXml);
            //Ableiten der Uhrzeit im 8051-Format
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue)), 0, Regler.aDatentraegerabbild, nPosUhrzeit, 2);

            // Parameterwerte in Reglerabbild übernehmen
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);


        }

        //Auslesen aller Parameterwerte aus dem Reglerabbild
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {


            // Decodes each parameter's bytes from the image into its Value string. The
            // communication number comes from the item itself or, in Convert mode, from the
            // id-to-number map stored under "convertParameters" in the AppDomain data. comItem is
            // reassigned on every pass, so no item inherits the previous item's position, and
            // items without a resolvable number keep their current value.
            int comItem = -1;

            CBaseDatabase database = (CBaseDatabase)a_data[0].database;
            Dictionary<int, string> studioD2STudioTV4TableCells = null;

            // With no SDC protocol selected (index -1) nothing is read and every item keeps its
            // value.
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }
            //Kanäle sind nicht über die sdc-Tabelle verknüpft> über PID beziehen, wenn im Studio nicht vorhanden
            IDictionary<int, IBaseParameter> studioCurrentParameters = database.versionTableInternal.currentParameterTable.parameters;
            //All Parameter values of the current database
            TTV4Action action = ((database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction());
            // The map is fetched only for Convert and only when the version table has a parameter
            // dictionary; in any other case an item must carry its own communicationItem to be
            // read. GetData returns null when nothing was stored under that name, and the as-cast
            // gives null for another type, so the map is then simply not used.
            if (studioCurrentParameters != null && action == TTV4Action.Convert)
            {
                studioD2STudioTV4TableCells = System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                // Each item is decoded inside its own try block: a missing table entry, a
                // malformed subtype or a position past the end of the image only skips that item,
                // and the empty catch below drops the exception.
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = (a_data[i] as IBaseParameter).id;
                        // A null communicationItem yields -1, which makes the next line try the
                        // convertParameters map by parameter id.
                        comItem = (a_data[i] as ITreeItem).communicationItem != null ? Convert.ToInt32((a_data[i] as ITreeItem).communicationItem) : -1;

                        //leite ID über configC-Parameter ab - die komm.relevanten id's sind eine teilmenge der configC-parameter
                        if (comItem == -1 && studioD2STudioTV4TableCells != null && studioD2STudioTV4TableCells.ContainsKey(id) && studioD2STudioTV4TableCells[id] != null)
                            comItem = Convert.ToInt32(studioD2STudioTV4TableCells[id]);

                        if (comItem != -1 || a_data[i].communicationItem != null)
                        {
                            //Parameter im Reglerabbild lokalisieren
                            DB_ENTRY dbEntry;
                            // A resolved number goes through Utility.GetXMLData; otherwise the
                            // local GetXMLData converts the item's own communicationItem and
                            // indexes the table with it.
                            if (comItem != -1)
                                dbEntry = Utility.GetXMLData(comItem, dbSPPTabelle);
                            else
                                dbEntry = GetXMLData(a_data[i], dbSPPTabelle);


                            // strType holds the numeric DataType code and strSubType its
                            // qualifier, whose meaning depends on the type. nLimit keeps 99999
                            // unless the type is ErrMsgCodeFrom2Reg, the only case that reads it.
                            DataType dbDataType = (DataType)int.Parse(dbEntry.strType);
                            Int32 nLenght = 0;
                            Int32 nIndex = 0;
                            Int32 nPos = 0;
                            Int32 nBit = 0;
                            Int32 nBitMask = 0;
                            Int32 nDezimal = 0;
                            Double dDblFormat = 0;
                            Int32 nLimit = 99999;
                            // Subtype forms: Text and ByteArray take a byte length,
                            // ByteWMZ1ModeOrTariff takes 1 for the low seven bits or anything else
                            // for the top bit, ErrMsgCodeFrom2Reg takes "bit,position" of a second
                            // word, and every other type with a subtype takes a bit number. For
                            // example "3,120" gives nIndex 3, nBitMask 8 and nLimit 120.
                            if (dbEntry.strSubType != "")
                            {
                                if (dbDataType == DataType.Text || dbDataType == DataType.ByteArray)
                                    nLenght = Int32.Parse(dbEntry.strSubType);
                                else if (dbDataType == DataType.ByteWMZ1ModeOrTariff)
                                    nDezimal = Int32.Parse(dbEntry.strSubType);
                                else if (dbDataType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // nPos here is only the comma index, not a byte position. A
                                    // subtype without a comma gives -1, Substring(0, -1) throws,
                                    // and the item is skipped.
                                    nPos = dbEntry.strSubType.IndexOf(',');
                                    nLimit = Int32.Parse(dbEntry.strSubType.Substring(nPos + 1));
                                    nIndex = Int32.Parse(dbEntry.strSubType.Substring(0, nPos));
                                    nBitMask = (1 << nIndex);
                                }
                                else
                                {
                                    nIndex = Int32.Parse(dbEntry.strSubType);
                                    nBitMask = (1 << nIndex);
                                }
                            }
                            switch (dbDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Byte and ByteNoOffset are read alike: the raw byte 0 to 255
                                    // as decimal text.
                                    a_data[i].Value = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:
                                    nBit = 0;
                                    // BitConverter.ToInt16 reads the byte at nPos and the one
                                    // after it, so bit numbers 8 to 15 reach into the next byte;
                                    // subtype 9 gives mask 0x200, which is bit 1 of byte nPos + 1
                                    // on a little-endian host. The read needs nPos + 1 inside the
                                    // image even for bits 0 to 7.
                                    nBit = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nIndex;
                                    a_data[i].Value = nBit.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nBit = 0;
                                    // Three-state value from two words: the bit at nPos gives 0 or
                                    // 1, but if the same bit in the word at byte nLimit is 0 the
                                    // result is 2. Bit clear at nLimit reads 2 whatever nPos
                                    // holds, bit set in both reads 1, set only at nLimit reads 0;
                                    // the write methods encode exactly these pairs.
                                    Int32 nValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nIndex;
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nLimit) & nBitMask) >> nIndex) == 0)
                                        nBit = 2;
                                    else
                                        nBit = nValue;
                                    a_data[i].Value = nBit.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Mode/tariff split of one byte: subtype 1 returns the low
                                    // seven bits, any other subtype returns only the top bit, so
                                    // 0x85 reads as 5 or as 128.
                                    if (nDezimal == 1)
                                        a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f).ToString();
                                    else
                                        a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();

                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // nIndex is reused to hold the value; ToUInt16 gives 0 to
                                    // 65535, so bytes 0x10 0x27 read as 10000 on a little-endian
                                    // host.
                                    nIndex = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    a_data[i].Value = nIndex.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    var b = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Byte-to-temperature mapping: 0 to 234 become -30 to 204, and
                                    // 235 to 255 become -50 to -30 by subtracting 285. So 50 reads
                                    // as 20 and 245 as -40, which is exactly what the write side
                                    // stores for those values.
                                    nIndex = (b >= 0 && b <= 234 ? b - 30 : b - 285);
                                    a_data[i].Value = nIndex.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half-step encoding: the stored byte is twice the value, so
                                    // 41 reads as 20.5; ToString uses the current culture's
                                    // decimal separator.
                                    dDblFormat = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    a_data[i].Value = dDblFormat.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The word holds the month in the high byte and the day in the
                                    // low byte; SetDayOfYear turns it into a day number as text,
                                    // so 0x0305 becomes "64" in a non-leap current year and "65"
                                    // in a leap year.
                                    nIndex = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string szBuffer = "";
                                    SetDayOfYear((nIndex >> 8) & 0xFF, nIndex & 0xFF, ref szBuffer);
                                    a_data[i].Value = szBuffer;
                                    break;
                                case DataType.Text:
                                    // Reads exactly nLenght ASCII bytes and strips NUL characters
                                    // from both ends, so a field zero-padded by the write methods
                                    // comes back as the original text. A missing subtype leaves
                                    // the length 0 and yields an empty string.
                                    String szBuffer2 = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nLenght).Trim('\0');
                                    a_data[i].Value = szBuffer2;
                                    break;
                                case DataType.ByteArray:
                                    //hex value
                                    StringBuilder sb = new StringBuilder(nLenght * 2);
                                    // Each byte becomes two uppercase hex digits, so nLenght 3
                                    // over bytes 0xA1 0xF0 0x00 gives "A1F000".
                                    for (Int32 i2 = 0; i2 < nLenght; i2++)
                                    {
                                        byte nAsciiValue = Regler.aDatentraegerabbild[i2 + dbEntry.nPos];
                                        sb.Append(HEX_TABLE[(nAsciiValue >> 4)]);
                                        sb.Append(HEX_TABLE[(nAsciiValue & 0x0F)]);
                                    }
                                    a_data[i].Value = (sb.ToString());
                                    break;
                                default:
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
        /// Encodes every parameter that has a communication number into the image. When several
        /// items share one number, only the first of them in list order is processed: it picks the
        /// item whose value is written and records the number so every later copy is skipped.
        /// Failures do not stop the loop; the first exception is kept and rethrown, wrapped, after
        /// all other parameters have been written.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IBaseParameter paramToBeCopied;

            // Betriebsmodus der aktuellen Datenbank holen
            IOperatingMode operatingMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            operatingMode.getUserLevel();
            var action = operatingMode.getAction();

            //liste mit doppelten kirs und kds-nr, um diese nur einmal zu bearbeiten
            List<int> doppelteKIRSNRListe = new List<int>();
            // Holds only the first failure; later failures are dropped. Throwing after the loop
            // means one bad parameter does not leave the rest of the image unwritten.
            Exception ersterFehler = null;

            // für jeden vorkommenden Parameter in der aktuellen Datenbank
            for (int ni = 0; ni < a_data.Count; ni++)
            {
                try
                {
                    // wenn es ein Parameter ist
                    if (a_data[ni] is IBaseParameter && !string.IsNullOrEmpty(a_data[ni].communicationItem))
                    {
                        //finde die dbtable komm_item nPos
                        var dbEntry = new DB_ENTRY();
                        // The table indexer throws KeyNotFoundException for a number that is not
                        // in the table; the catch at the end of the loop records that as a
                        // failure.
                        dbEntry = GetXMLData(a_data[ni], dbSPPTabelle);


                        var communicationItem = Int32.Parse(a_data[ni].communicationItem);

                        //schon gefundene doppelte kirs/kds-nr müssen nicht erneut durchlaufen werden!!!!!
                        if (doppelteKIRSNRListe.Contains(communicationItem))
                            continue;

                        // Same subtype rules as the readers, but the bit number goes to nBit,
                        // which the bit writers use both as the shift and to choose between the
                        // single-byte path for bits 0 to 7 and the two-byte path for 8 and above.
                        DataType dbDataType = (DataType)int.Parse(dbEntry.strType);
                        Int32 nLenght = 0;
                        Int32 nPos = 0;
                        Int32 nBit = 0;
                        Int32 nBitMask = 0;
                        Int32 nDezimal = 0;
                        Int32 nLimit = 99999;
                        if (dbEntry.strSubType != "")
                        {
                            if (dbDataType == DataType.Text || dbDataType == DataType.ByteArray)
                                nLenght = Int32.Parse(dbEntry.strSubType);
                            else if (dbDataType == DataType.ByteWMZ1ModeOrTariff)
                                nDezimal = Int32.Parse(dbEntry.strSubType);
                            else if (dbDataType == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nPos = dbEntry.strSubType.IndexOf(',');
                                nLimit = Int32.Parse(dbEntry.strSubType.Substring(nPos + 1));
                                nBit = Int32.Parse(dbEntry.strSubType.Substring(0, nPos));
                                nBitMask = (1 << nBit);
                            }
                            else
                            {
                                nBit = Int32.Parse(dbEntry.strSubType);
                                nBitMask = (1 << nBit);
                            }
                        }

                        bool write = true;

                        paramToBeCopied = (IBaseParameter)a_data[ni];

                        // Parameter holen (anhand der Komm.item := KIRS-Nr.)
                        var comItems = a_data.Where(c => (c is IBaseParameter) && c.communicationItem == a_data[ni].communicationItem);
                        // comItems is a lazy query over a_data: every Count, First and Where below
                        // enumerates the whole list again and sees the flags as they are at that
                        // moment. Distinct keeps the first occurrence and list order and uses the
                        // items' default equality.
                        comItems = comItems.Distinct();
                        // A number held by a single item is written from that item; duplicate
                        // handling only starts at two or more items.
                        if (comItems.Count() > 1)
                        {
                            // First table: copies may have different ranges. In Convert and
                            // ImportExport a copy counts as selectable when none of range error,
                            // lower limit or upper limit is flagged; every other action simply
                            // writes the first copy.
                            if (aDoppelteSDCEintraegeMitAndererRange.Contains(communicationItem)) //range muss geprüft werden
                            {
                                TParameterFlags blockedFlags = TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                                var selectable = comItems.Where(x => (x.parameterFlags & blockedFlags) == 0);

                                // FlagHide is what VerriegelungenAuslesen sets on parameters of
                                // hidden blocks and groups, so usedParameters are the copies still
                                // in use there.
                                var usedParameters = comItems.Where(x => (x.parameterFlags & TParameterFlags.FlagHide) == 0);


                                if (action == TTV4Action.Convert || action == TTV4Action.ImportExport)
                                {
                                    // When every copy is selectable the first copy without
                                    // FlagHide wins, falling back to the first copy; with copies A
                                    // hidden and B shown, B's value is written.
                                    if (selectable.Count() == comItems.Count())
                                    {
                                        paramToBeCopied = usedParameters.Count() != 0 ? (IBaseParameter)usedParameters.First() : (IBaseParameter)comItems.First();
                                    }
                                    else
                                    {
                                        // If no copy is selectable, First throws and the empty
                                        // catch keeps paramToBeCopied as a_data[ni], the item
                                        // currently being processed.
                                        try
                                        {
                                            paramToBeCopied = (IBaseParameter)selectable.First();
                                        }
                                        catch { }

                                        //gesperrte Parameter auf Default-Werte zurücksetzen
                                        foreach (ITreeItem param in comItems)
                                        {
                                            // Blocked copies are reset after the choice: each gets
                                            // its default value and loses all three blocking
                                            // flags, so later checks no longer see it as out of
                                            // range. The copy chosen above is selectable and
                                            // therefore untouched.
                                            IBaseParameter notAccessableParam = param as IBaseParameter;
                                            if ((notAccessableParam.parameterFlags & blockedFlags) != 0)
                                            {
                                                notAccessableParam.Value = notAccessableParam.defaultValue;
                                                notAccessableParam.parameterFlags &= ~blockedFlags;
                                            }
                                        }
                                    }
                                }
                                else
                                    paramToBeCopied = (IBaseParameter)comItems.First();

                                // Recording the number after the choice makes every later copy hit
                                // the continue above, so the image position is written once per
                                // communication number.
                                doppelteKIRSNRListe.Add(communicationItem);
                            }
                            else if (aDoppelteSDCEintraegeOhneAndererRange.Contains(communicationItem))
                            {
                                // Second table: copies share one range. In Convert the first copy
                                // without FlagHide, or else the first copy, wins and its Value is
                                // copied into every copy, so all copies end up equal; other
                                // actions write the first copy and leave the others unchanged.
                                var usedParameters = comItems.Where(x => (x.parameterFlags & TParameterFlags.FlagHide) == 0);

                                if (action == TTV4Action.Convert)
                                {
                                    paramToBeCopied = usedParameters.Count() != 0 ? (IBaseParameter)usedParameters.First() : (IBaseParameter)comItems.First();
                                    //alle gleichsetzen
                                    foreach (ITreeItem otherParameter in comItems)
                                    {
                                        otherParameter.Value = paramToBeCopied.Value;
                                    }
                                }
                                else
                                    paramToBeCopied = (IBaseParameter)comItems.First();
                                doppelteKIRSNRListe.Add(communicationItem);
                            }
                            else
                            {
                                //nimm den Wert des ersten Parameters, falls ein komm-item des Parameters doppelt/mehrfach in Tabelle vorkommt
                                paramToBeCopied = (IBaseParameter)comItems.First();
                                // Numbers in neither table: only the first copy's value reaches
                                // the image, and the other copies keep their own values.
                                doppelteKIRSNRListe.Add(communicationItem);
                            }
                        }

                        // sichtbare Parameter werden in das Datenträgerabbild geschrieben
                        if (write)
                        {
                            switch (dbDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        // Convert.ToByte throws OverflowException above 255 or
                                        // below 0; that exception is handled right here, so it
                                        // never reaches the outer catch or ersterFehler.
                                        byte nValue = 0;
                                        try
                                        {
                                            nValue = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = nValue;
                                        }
                                        catch (OverflowException)
                                        {
                                            // Overflow on a byte parameter is only recovered for
                                            // id 6 while reading from the station. There the value
                                            // carries extra bits that are split off into parameter
                                            // id 9. For example 0x1234 stores 0x34 and sets id 9
                                            // to 1. In all other cases nValue stays 0.
                                            if (action == TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255)
                                            {
                                                int validValueFlow = 0;
                                                // Values of 4096 and above keep the low byte and
                                                // give id 9 the bits from 12 upward, dropping bits 8
                                                // to 11; values 256 to 4095 give id 9 the bits from
                                                // 8 upward. Example: 0x0234 (564) stores 0x34 and
                                                // sets id 9 to 2.
                                                if (paramToBeCopied.intValue >= 4096)
                                                {
                                                    nValue = Convert.ToByte(paramToBeCopied.intValue & 0x00FF);
                                                    validValueFlow = (paramToBeCopied.intValue & ~0x0FFF) >> 12;
                                                }
                                                else
                                                {
                                                    nValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    validValueFlow = (paramToBeCopied.intValue & ~0xFF) >> 8;
                                                }

                                                // Id 9 is searched in the whole list; when several
                                                // items have it only the first receives the value,
                                                // and when none has it only the low byte is written.
                                                var validationParameter = a_data.Where(c => (c is IBaseParameter) &&
                                                                                        (c as IBaseParameter).id == 9);

                                                if (validationParameter.Count() > 0)
                                                {
                                                    validationParameter.First().intValue = validValueFlow;
                                                }
                                            }
                                            // Every overflow ends here, so an overflow outside the
                                            // id 6 case writes 0 to the position and is not
                                            // recorded as a failure.
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = nValue;
                                        }
                                        break;
                                    }
                                case DataType.BitsInByte:  //bitmaske
                                    {
                                        // Bits 8 and up live in the following byte: the two bytes
                                        // are joined low byte first into a word, the bit is
                                        // cleared, the value is shifted in, and both bytes are
                                        // written back. Example: nBit 10 and value 1 turn bytes
                                        // 0x00 0x00 into 0x00 0x04.
                                        if (nBit > 7)
                                        {

                                            int nWord = 0;
                                            byte nValue = Convert.ToByte(paramToBeCopied.intValue); // 1 oder 0 
                                            nWord = Regler.aDatentraegerabbild[dbEntry.nPos];
                                            nWord = nWord + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] * 256);

                                            nWord = nWord & ~nBitMask;
                                            nWord = nWord | (nValue << nBit);

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nWord);
                                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nWord >> 8);
                                        }
                                        else
                                        {

                                            // For bits 0 to 7 only the byte at nPos changes;
                                            // clearing first makes a value of 0 remove a
                                            // previously set bit, so byte 0xFF with nBit 3 and
                                            // value 0 becomes 0xF7.
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                            byte nValue = Convert.ToByte(paramToBeCopied.intValue); // 1 oder 0 
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nValue << nBit)); // Setze markiertes Bit (das äquivalent mit dem Index des SPPTable-Parameters für das betreffende Bitfeld ist)
                                        }
                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:  //bitmaske check
                                    {
                                        Int32 nVal1 = 0;
                                        Int32 nVal2 = 0;

                                        // Maps the three-state value to a bit pair (bit at nPos,
                                        // bit at nLimit): 2 gives (0,0), 1 gives (1,1), 0 gives
                                        // (0,1). The readers return 2 whenever the nLimit bit is
                                        // 0, so each state reads back unchanged; values 3 to 255
                                        // keep (0,0) and read back as 2.
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                        {
                                            nVal1 = 0;
                                            nVal2 = 0;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                        {
                                            nVal1 = 1;
                                            nVal2 = 1;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                        {
                                            nVal1 = 0;
                                            nVal2 = 1;
                                        }
                                        // Same word-versus-byte rule as BitsInByte, applied to
                                        // both locations; nLimit is the byte position of the
                                        // second word, taken from the subtype.
                                        if (nBit > 7)
                                        {

                                            int nWord1 = 0;
                                            int nWord2 = 0;
                                            nWord1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                            nWord1 = nWord1 + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] * 256);
                                            nWord2 = Regler.aDatentraegerabbild[nLimit];
                                            nWord2 = nWord2 + (Regler.aDatentraegerabbild[nLimit + 1] * 256);

                                            nWord1 = nWord1 & ~nBitMask;
                                            nWord2 = nWord2 & ~nBitMask;
                                            nWord1 = nWord1 | (nVal1 << nBit);
                                            nWord2 = nWord2 | (nVal2 << nBit);

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nWord1);
                                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nWord1 >> 8);
                                            Regler.aDatentraegerabbild[nLimit] = (byte)(nWord2);
                                            Regler.aDatentraegerabbild[nLimit + 1] = (byte)(nWord2 >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                            Regler.aDatentraegerabbild[nLimit] = (byte)(Regler.aDatentraegerabbild[nLimit] & ~nBitMask);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nVal1 << nBit));
                                            Regler.aDatentraegerabbild[nLimit] = (byte)(Regler.aDatentraegerabbild[nLimit] | (nVal2 << nBit));
                                        }
                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:  //ternary
                                    {
                                        // Subtype 1 keeps the top bit and ORs the value into the
                                        // low seven bits; any other subtype keeps the low seven
                                        // bits and ORs the value in, which the reader returns as 0
                                        // or 128. Example: byte 0x85, subtype 1, value 3 gives
                                        // 0x83.
                                        if (nDezimal == 1)
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                        }
                                        break;
                                    }
                                case DataType.Int16Intel:  //unsigned word
                                case DataType.Int16IntelMDBReg:
                                    {
                                        // nPos is reused to hold the value. Convert.ToUInt16
                                        // throws outside 0 to 65535, and only the first two of the
                                        // four bytes from GetBytes(int) are copied, which hold the
                                        // low word on a little-endian host.
                                        nPos = Convert.ToUInt16(paramToBeCopied.intValue);
                                        Array.Copy(BitConverter.GetBytes(nPos), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                        break;
                                    }
                                case DataType.ByteTemp:  //signed byte
                                    {
                                        // Inverse of the temperature read: -30 to 204 are stored
                                        // as value + 30, everything else as value + 285, so 20
                                        // becomes 50 and -40 becomes 245. Values from -50 to 204
                                        // round-trip; 210 gives 495, Convert.ToByte throws and the
                                        // catch records the failure.
                                        var wert = Convert.ToInt16(paramToBeCopied.intValue);
                                        nPos = wert >= -30 && wert <= 204 ? wert + 30 : wert + 285;

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nPos);

                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        // The double is doubled and truncated toward zero, so 20.7
                                        // becomes 41 and reads back as 20.5; results above 255 or
                                        // below 0 make Convert.ToByte throw.
                                        nPos = (Int32)(paramToBeCopied.doubleValue * 2.0);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nPos);
                                        break;
                                    }
                                case DataType.DayOfYear:  //uint date
                                    {
                                        // GetDate turns a day-of-year string into (month << 8) +
                                        // day, so "64" becomes 0x0305 in a non-leap current year;
                                        // the low two bytes of that int are copied.
                                        nPos = GetDate(paramToBeCopied.Value);
                                        Array.Copy(BitConverter.GetBytes(nPos), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

                                        break;
                                    }
                                case DataType.Text:  // text
                                    {
                                        // Text longer than nLenght is cut and shorter text is
                                        // padded with zero bytes; characters outside ASCII become
                                        // '?' under Encoding.ASCII.
                                        byte[] szBytes = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                        for (int i = 0; i < nLenght; i++)
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = i < szBytes.Length ? szBytes[i] : (byte)0; // Text mit 0 auffüllen
                                        }
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        // The hex string is padded on the right with '0' to 2 ×
                                        // nLenght digits and read two digits per byte, so "A1F"
                                        // with nLenght 3 becomes "A1F000", giving 0xA1 0xF0 0x00.
                                        // Digits beyond that length are ignored, and a non-hex
                                        // pair throws FormatException.
                                        int textLenght = paramToBeCopied.Value.Length;
                                        string szBytes = paramToBeCopied.Value;
                                        for (int i = textLenght; i < nLenght * 2; i++)
                                        {
                                            szBytes = szBytes + "0"; //mit '0' verlängern bis zur vorgeschriebenen Länge
                                        }
                                        for (int i = 0; i < nLenght; i++)
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(szBytes.Substring(i * 2, 2), 16);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ersterFehler == null)
                        ersterFehler = ex;
                }
            }
            // Thrown only after the whole list was processed, so the image already holds every
            // value that could be encoded; the caller finds the first failure as InnerException.
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }
        // kopiere einzelnen Parameterwert in das Reglerabbild
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            // Writes one item with the same encodings as the bulk copy, but without duplicate
            // resolution and without the id 6 overflow handling. Every exception, including a
            // missing table entry, is dropped by the catch at the end, so the caller gets no sign
            // when nothing was written.
            try
            {
                if (a_data.communicationItem != null)
                {

                    DB_ENTRY dbEntry = new DB_ENTRY();
                    // A communication number missing from the table throws here and the item is
                    // not written at all.
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);

                    int nIsVisible = 1;
                    DataType dbDataType = (DataType)int.Parse(dbEntry.strType);
                    Int32 nLenght = 0;
                    Int32 nPos = 0;
                    Int32 nBit = 0;
                    Int32 nBitMask = 0;
                    Int32 nDezimal = 0;
                    Int32 nLimit = 99999;
                    // Same subtype parsing as the bulk copy: length for Text and ByteArray, mode
                    // selector for ByteWMZ1ModeOrTariff, "bit,position" for ErrMsgCodeFrom2Reg, a
                    // bit number for the rest.
                    if (dbEntry.strSubType != "")
                    {
                        if (dbDataType == DataType.Text || dbDataType == DataType.ByteArray)
                            nLenght = Int32.Parse(dbEntry.strSubType);
                        else if (dbDataType == DataType.ByteWMZ1ModeOrTariff)
                            nDezimal = Int32.Parse(dbEntry.strSubType);
                        else if (dbDataType == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nPos = dbEntry.strSubType.IndexOf(',');
                            nLimit = Int32.Parse(dbEntry.strSubType.Substring(nPos + 1));
                            nBit = Int32.Parse(dbEntry.strSubType.Substring(0, nPos));
                            nBitMask = (1 << nBit);
                        }
                        else
                        {
                            nBit = Int32.Parse(dbEntry.strSubType);
                            nBitMask = (1 << nBit);
                        }
                    }

                    // sichtbare Parameter werden in das Datenträgerabbild geschrieben
                    if (nIsVisible != 0)
                    {
                        switch (dbDataType)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    // No overflow recovery here: a value above 255 throws before
                                    // the assignment and the byte keeps its old content.
                                    byte nValue = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = nValue;
                                    break;
                                }
                            case DataType.BitsInByte:  //bitmaske
                                {
                                    // Bits 8 to 15 are written into the byte after nPos through a
                                    // little-endian word; bits 0 to 7 touch only the byte at nPos.
                                    if (nBit > 7)
                                    {

                                        int nWord = 0;
                                        byte nValue = Convert.ToByte(a_data.intValue); // 1 oder 0 
                                        nWord = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        nWord = nWord + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] * 256);

                                        nWord = nWord & ~nBitMask;
                                        nWord = nWord | (nValue << nBit);

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nWord);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nWord >> 8);
                                    }
                                    else
                                    {

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                        byte nValue = Convert.ToByte(a_data.intValue); // 1 oder 0 
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nValue << nBit)); // Setze markiertes Bit (das äquivalent mit dem Index des SPPTable-Parameters für das betreffende Bitfeld ist)
                                    }
                                    break;
                                }
                            case DataType.ErrMsgCodeFrom2Reg:  //bitmaske check
                                {
                                    Int32 nVal1 = 0;
                                    Int32 nVal2 = 0;

                                    // Same three-state mapping as the bulk copy: value 0 clears
                                    // the bit at nPos and sets it at nLimit, which the readers
                                    // decode as 0.
                                    if (Convert.ToByte(a_data.intValue) == 2)
                                    {
                                        nVal1 = 0;
                                        nVal2 = 0;
                                    }
                                    if (Convert.ToByte(a_data.intValue) == 1)
                                    {
                                        nVal1 = 1;
                                        nVal2 = 1;
                                    }
                                    if (Convert.ToByte(a_data.intValue) == 0)
                                    {
                                        nVal1 = 0;
                                        nVal2 = 1;
                                    }
                                    if (nBit > 7)
                                    {

                                        int nWord1 = 0;
                                        int nWord2 = 0;
                                        nWord1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        nWord1 = nWord1 + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] * 256);
                                        nWord2 = Regler.aDatentraegerabbild[nLimit];
                                        nWord2 = nWord2 + (Regler.aDatentraegerabbild[nLimit + 1] * 256);

                                        nWord1 = nWord1 & ~nBitMask;
                                        nWord2 = nWord2 & ~nBitMask;
                                        nWord1 = nWord1 | (nVal1 << nBit);
                                        nWord2 = nWord2 | (nVal2 << nBit);

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nWord1);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nWord1 >> 8);
                                        Regler.aDatentraegerabbild[nLimit] = (byte)(nWord2);
                                        Regler.aDatentraegerabbild[nLimit + 1] = (byte)(nWord2 >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                        Regler.aDatentraegerabbild[nLimit] = (byte)(Regler.aDatentraegerabbild[nLimit] & ~nBitMask);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nVal1 << nBit));
                                        Regler.aDatentraegerabbild[nLimit] = (byte)(Regler.aDatentraegerabbild[nLimit] | (nVal2 << nBit));
                                    }
                                    break;
                                }
                            case DataType.ByteWMZ1ModeOrTariff:  //ternary
                                {
                                    // Example with subtype other than 1: byte 0x05 and value 128
                                    // give 0x85, leaving the low seven bits untouched.
                                    if (nDezimal == 1)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(a_data.intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(a_data.intValue));
                                    }
                                    break;
                                }
                            case DataType.Int16Intel:  //unsigned word
                            case DataType.Int16IntelMDBReg:
                                {
                                    // Values outside 0 to 65535 throw and nothing is written for
                                    // this item.
                                    nPos = Convert.ToUInt16(a_data.intValue);
                                    Array.Copy(BitConverter.GetBytes(nPos), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                }
                            case DataType.ByteTemp:  //signed byte
                                {
                                    var wert = Convert.ToInt16(a_data.intValue);
                                    // The two ends of the range are -50, stored as 235, and 204,
                                    // stored as 234; the readers map both back exactly.
                                    nPos = wert >= -30 && wert <= 204 ? wert + 30 : wert + 285;

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nPos);

                                    break;
                                }
                            case DataType.ByteRoomRef:
                                {
                                    // Example: 21.5 is stored as 43; 128.0 or more gives 256 or
                                    // more and Convert.ToByte throws.
                                    nPos = (Int32)(a_data.doubleValue * 2.0);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nPos);
                                    break;
                                }
                            case DataType.DayOfYear:  //uint date
                                {
                                    // A day number beyond the current year's length or a
                                    // non-numeric string makes GetDate throw, so the item is not
                                    // written.
                                    nPos = GetDate(a_data.Value);
                                    Array.Copy(BitConverter.GetBytes(nPos), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

                                    break;
                                }
                            case DataType.Text:  // text
                                {
                                    // Encoding.ASCII replaces characters it cannot represent with
                                    // '?', and the loop writes exactly nLenght bytes whatever the
                                    // text length.
                                    byte[] szBytes = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                    for (int i = 0; i < nLenght; i++)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = i < szBytes.Length ? szBytes[i] : (byte)0; // Text mit 0 auffüllen
                                    }
                                    break;
                                }
                            case DataType.ByteArray:
                                {
                                    // Example: value "7" with nLenght 2 is padded to "7000" and
                                    // stored as 0x70 0x00.
                                    int textLenght = a_data.Value.Length;
                                    string szBytes = a_data.Value;
                                    for (int i = textLenght; i < nLenght * 2; i++)
                                    {
                                        szBytes = szBytes + "0"; //mit '0' verlängern bis zur vorgeschriebenen Länge
                                    }
                                    for (int i = 0; i < nLenght; i++)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(szBytes.Substring(i * 2, 2), 16);
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region Funktionen

        // liefert den SDC-Tabelleneintrag zum Kommunikationsitem
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            // Converts the item's communicationItem string to an int and indexes the table. A null
            // string converts to 0, and a missing key throws KeyNotFoundException, which throw;
            // passes on with its stack trace to the caller's catch.
            try
            {
                int comItem = Convert.ToInt32(stTreeItem.communicationItem);
                return dbSPPTabelle[comItem];

            }
            catch (Exception)
            {
                throw;
            }


        }

        //wandelt Monat und Tag in den Tag des Jahres um
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {

            // Sums the lengths of the months before nMonth in the current calendar year, adds nDay
            // and writes the total as text into strDatex. Month 3, day 5 gives 31 + 28 + 5 = 64,
            // or 65 in a leap year. A month above 13 makes DaysInMonth throw, and the catch leaves
            // strDatex as it was, which is the empty string the callers pass. The return value is
            // always 0.
            try
            {
                Int32 nMonthCount, nTmpDay;
                for (nMonthCount = 1, nTmpDay = 0; nMonthCount < nMonth; nMonthCount++)
                {
                    nTmpDay += DateTime.DaysInMonth(DateTime.Now.Year, nMonthCount);
                }
                nTmpDay += nDay;
                strDatex = nTmpDay.ToString();
            }
            catch (Exception)
            {
            }

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }
        //wandelt den Tag des Jahres in codierte Ganzzahl (Monat << 8) + Tag um
        private static Int32 GetDate(String strDatum)
        {
            // Inverse of SetDayOfYear: adds month lengths of the current year until the running
            // total reaches the day number, then subtracts the last month to get the day. For 64
            // the totals are 31, 59 and 90 in March, so the day is 64 - 59 = 5 and the result is
            // (3 << 8) + 5 = 773. A number above the year's length reaches month 13 and
            // DaysInMonth throws; 0 or less returns 256 plus that number.
            Int32 nMonth = 1, nDay = 0, nTmpDays = 0, nDays = Convert.ToInt32(strDatum);
            while (true)
            {
                nTmpDays += DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
                if (nTmpDays >= nDays)
                    break;
                nMonth++;
            }

            nTmpDays -= DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
            nDay = nDays - nTmpDays;

            return  ((nMonth << 8) + nDay);
        }

        //Auslesen der Sichtbarkeiten der Parameter
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Applies the visibility state to the item list with one cursor i that moves in a
            // fixed order: configuration outputs, parameter groups, time programs, manual
            // operation, then the optional WMZ conversion block. Entries are consumed by position
            // and only a few marker names are checked, so the list must match the counts exactly;
            // one wrong count shifts every later flag. stVerr is a copy of the struct, but its
            // arrays are shared with Regler.
            int i = 0;
            int nParameterNr = 0;
            int nCoCounter = 0;
            int nCountCO = 0;
            int nFBCounter = 0;
            int nParameterCounter = 0;
            // The item with id 20802 drives the special case of output 6, block index 26 below;
            // First throws when no such item exists, so it must be present even when that case
            // never occurs.
            var paraList = a_data.Where(c => (c is IBaseParameter) && (c as IBaseParameter).id == 20802);
            var lektorParam = paraList.First();
            Verriegelungen stVerr = Regler.stSichtbarkeit;
            // Suche nach Beginn der Status/Monitorwerte-Liste
            while (a_data[i++].name != "STARTREGLERABBILD") ;


            // After the marker search i points at the item following STARTREGLERABBILD, because
            // the post-increment also steps past the match; a list without the marker ends in
            // ArgumentOutOfRangeException.
            try
            {
                // alle C.Os
                for (nCoCounter = 0; nCoCounter < stVerr.nCOAnzahl; nCoCounter++)
                {
                    // Per configuration output the list holds a directory entry, then an entry
                    // whose name is the output number as digits, then its blocks; the directory
                    // entry is shown or hidden by the output's bSichtbar.
                    if (stVerr.astCOs[nCoCounter].bSichtbar == 1)
                        a_data[i].directoryFlags = a_data[i].directoryFlags | TDirectoryFlags.FlagVisible;
                    else
                        a_data[i].directoryFlags = a_data[i].directoryFlags & ~TDirectoryFlags.FlagVisible;

                    i++;

                    // nCountCO is the number parsed from the entry's name, not the loop index, and
                    // it is what both special cases compare against; a non-numeric name throws
                    // FormatException.
                    nCountCO = Convert.ToInt32(a_data[i].name);
                    i++;

                    // Each block entry gets FlagVisible from its output and FlagHide from its own
                    // bSichtbar, so a hidden output's blocks lose visibility even when they are in
                    // use.
                    for (nFBCounter = 0; nFBCounter < stVerr.astCOs[nCoCounter].nFBAnzahl; nFBCounter++)
                    {
                        //bei sichtbarem C.O
                        if (stVerr.astCOs[nCoCounter].bSichtbar == 1)
                            a_data[i].parameterFlags = a_data[i].parameterFlags | TParameterFlags.FlagVisible;
                        else
                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagVisible;

                        // nicht sichtbare Funktionsblöcke werden als NOT_USED markiert
                        if (stVerr.astCOs[nCoCounter].astFBs[nFBCounter].bSichtbar == 1)
                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagHide;
                        else
                            a_data[i].parameterFlags = a_data[i].parameterFlags | TParameterFlags.FlagHide;

                        i += 2;//da jeder FB auch  FBEnde Eintrag hat

                        // A block with parameter count 0 is walked up to its FBPARAMETERENDE
                        // marker and every parameter in it is hidden, except in output 6, block
                        // index 26, where eight items at a time are shown when item 20802 has
                        // value 1 and hidden otherwise. Those eight are consumed without checking
                        // for the marker in between, so that block needs a multiple of eight
                        // parameters before its end marker.
                        if (stVerr.astCOs[nCoCounter].astFBs[nFBCounter].nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (stVerr.astCOs[nCoCounter].bSichtbar == 1)
                                    a_data[i].parameterFlags = a_data[i].parameterFlags | TParameterFlags.FlagVisible;
                                else
                                    a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagVisible;

                                //Sonderfall					 
                                if (nCountCO == 6 && nFBCounter == 26)
                                {
                                    for (int j = 0; j < 8; j++)
                                        if (lektorParam.intValue == 1)
                                            a_data[i++].parameterFlags &= ~TParameterFlags.FlagHide;
                                        else
                                            a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                else
                                    a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                            }

                            // Steps past the FBPARAMETERENDE marker itself.
                            i++;
                        }
                        else
                        {

                            //alle parameter des Funktionsblocks durchlaufen
                            for (nParameterCounter = 0; nParameterCounter < stVerr.astCOs[nCoCounter].astFBs[nFBCounter].nFBParameterAnzahl; nParameterCounter++)
                            {

                                if (stVerr.astCOs[nCoCounter].bSichtbar == 1)
                                    a_data[i].parameterFlags = a_data[i].parameterFlags | TParameterFlags.FlagVisible;
                                else
                                    a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagVisible;

                                // With a non-zero count exactly that many entries are matched slot
                                // by slot against aFBParameterSichtbar; the entry after them is
                                // skipped as the block's end marker without checking its name.
                                if (stVerr.astCOs[nCoCounter].astFBs[nFBCounter].aFBParameterSichtbar[nParameterCounter] == 1)
                                    a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagHide;
                                else
                                {
                                    //bestimmte Parameter zusätzlich unsichtbar schalten
                                    if (nCountCO == 4 && nFBCounter == 12)
                                    {
                                        // In output 4, block index 12, hidden parameters with
                                        // these ids additionally lose FlagVisible; every other
                                        // hidden parameter keeps the visibility of its output.
                                        List<int> ParameterIDs = new List<int>() { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673 };
                                        if (ParameterIDs.Contains((a_data[i] as IBaseParameter).id))
                                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagVisible;
                                    }
                                    a_data[i].parameterFlags = a_data[i].parameterFlags | TParameterFlags.FlagHide;
                                }
                                i++;
                            }
                            i++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            //nun die PA's
            try
            {
                // Parameter groups follow the same pattern: a directory entry, an entry named with
                // the group number, then nParameterAnzahl parameters. A group numbered 5 always
                // gets a visible directory entry, whatever its bSichtbar says.
                for (nCoCounter = 0; nCoCounter < stVerr.nPAAnzahl; nCoCounter++)
                {

                    if (stVerr.astPAs[nCoCounter].bSichtbar == 1)
                        a_data[i].directoryFlags = a_data[i].directoryFlags | TDirectoryFlags.FlagVisible;
                    else
                        a_data[i].directoryFlags = a_data[i].directoryFlags & ~TDirectoryFlags.FlagVisible;

                    i++;

                    if (Convert.ToInt32(a_data[i].name) == 5)
                        a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;

                    i++;
                    for (nParameterCounter = 0; nParameterCounter < stVerr.astPAs[nCoCounter].nParameterAnzahl; nParameterCounter++)
                    {
                        // A PA parameter is shown only when both the group and its own slot are 1;
                        // otherwise it gets FlagHide and loses FlagVisible.
                        if (stVerr.astPAs[nCoCounter].bSichtbar == 1 && stVerr.astPAs[nCoCounter].aPAParameterSichtbar[nParameterCounter] == 1)
                        {                            
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                            //muss sichtbar sein
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags = a_data[i].parameterFlags | TParameterFlags.FlagHide;
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags errorFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Entries named PAPARAMETERDUMMY are left out of the range repair;
                            // every other hidden entry needs a numeric communicationItem,
                            // otherwise int.Parse throws and the exception leaves the method.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                nParameterNr = int.Parse(a_data[i].communicationItem);

                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    // For hidden parameters whose number is in the first duplicate
                                    // table, a set range error is cleared together with both limit
                                    // flags and the value is reset to the default, then clamped to
                                    // the range. Default "150" with maxValue 100 ends as 100; a
                                    // default inside the range stays as it is. double.Parse uses
                                    // the current culture.
                                    if (nParameterNr == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagVisible;
                                        //falls Range_error im PA-Parameter gesetzt ist, den Error löschen
                                        if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {                                            
                                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~errorFlags;

                                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagRangeError;


                                            a_data[i].Value = a_data[i].defaultValue;
                                            //falls Wert außerhalb des Min-Max-Intervalls, dann Grenze übernehmen
                                            if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            else if (double.Parse(a_data[i].Value) > a_data[i].maxValue)
                                                a_data[i].doubleValue = a_data[i].maxValue;

                                        }
                                    }
                                }
                            }
                        }
                        i++;

                    }
                }
            }
            catch(Exception e)
            {
                throw e;
            }
            //nun die visibility der zeitprogramme abgleichen
            byte[] Zp_Sicht = Regler.stSichtbarkeit.stZPs.aSichtbar;
            nCoCounter = 0;
            // Each time program is matched to the next item whose runtime type name contains
            // DIRECTORYTABLE in any case; items in between are skipped, and too few such items run
            // the index past the end of the list.
            while (nCoCounter < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme)
            {
                // such nur noch in den DirectoryTableViewItem

                while (!a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    i++;
                }

                if (Zp_Sicht[nCoCounter] == 1)
                    a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;

                else
                    a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;

                i++;
                nCoCounter++;
            }

            //---------------Handbetrieb------------
            byte[] HB_Sicht = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Manual operation starts after the HANDBETRIEBANFANG marker; the loop covers
            // nAnzahlItems - 1 items, so a count of 0 or 1 changes nothing.
            while (a_data[i].name != "HANDBETRIEBANFANG")
                i++;

            i++;
            for (nCoCounter = 0; nCoCounter < (Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1); nCoCounter++)
            {

                if (HB_Sicht[nCoCounter] == 1)
                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                else
                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                i++;
            }

            // wenn es keine weiteren Einträge gibt
            if (i >= a_data.Count)
                return;

            // The WMZ conversion block is optional: reaching the end of the list while looking for
            // its marker just ends the method.
            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i++;

                if(i>=a_data.Count)
                    return;
            }

            // Fixed layout after ANFANGWMZCONVERSION: offsets 1 to 4 hold four switches where
            // non-zero means on, offsets 5 to 7 three values tested for zero, offsets 8 to 11 a
            // source group of four parameters, and offsets 12 to 15 and 16 to 19 two target
            // groups. The list must reach offset 19 past the marker.
            Int32 nSatcokgnOn = a_data[i + 1].intValue;
            bool bSatcokgn = true;
            if (nSatcokgnOn == 0)
            {
                bSatcokgn = false;
            }
            Int32 nReynoldsOn = a_data[i + 2].intValue;
            bool bReynolds = true;
            if (nReynoldsOn == 0)
            {
                bReynolds = false;
            }
            Int32 nKanalOn = a_data[i + 3].intValue;
            bool bFluid = true;
            if (nKanalOn == 0)
            {
                bFluid = false;
            }
            Int32 nUeberkritOn = a_data[i + 4].intValue;
            bool bUeberdruk = true;
            if (nUeberkritOn == 0)
            {
                bUeberdruk = false;
            }

            Int32 nSatcokgn_A2l = a_data[i + 5].intValue;
            Int32 nReynolds_A2l = a_data[i + 6].intValue;
            Int32 nFluid_A2l = a_data[i + 7].intValue;

            //Parameter vorab verbergen
            for (int j = 0; j < 4; j++)
            {
                // Both target groups start hidden; the later rules only ever copy flags into one
                // of them, so a group stays hidden unless its rule applies.
                a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            if (bSatcokgn & bFluid && nReynolds_A2l == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // When the first and second switches are on and the value at offset 5 is 0, group 12
            // to 15 takes over the source flags one by one, and the source and group 16 to 19 are
            // hidden.
            if (bSatcokgn & bReynolds && nSatcokgn_A2l == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    a_data[i + 12 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;
                    a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // When the first and fourth switches are on and the value at offset 7 is 0, group 16
            // to 19 takes over the source flags, and the source and group 12 to 15 are hidden. If
            // the previous rule also applied, the source is already hidden by then, so both groups
            // and the source end hidden.
            if (bSatcokgn & bUeberdruk && nFluid_A2l == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    a_data[i + 12 + 4 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;
                    a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }


        /// <summary>
        /// Clears the range error and both limit flags of item i when its communication number is
        /// in the third table and a range error is set; items without a range error keep their
        /// limit flags. A non-numeric number makes int.Parse throw and that is dropped. a_data is
        /// passed by ref, but only its elements change.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int i)
        {
            try
            {
                int nParameterNr = int.Parse(a_data[i].communicationItem);
                TParameterFlags errorFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int j = 0; j < aSDCEintraegeFBParameterOhneRangeError.Length; j++)                                                                               
                {
                    if (nParameterNr == aSDCEintraegeFBParameterOhneRangeError[j])
                    {
                        if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~errorFlags;

                            a_data[i].parameterFlags = a_data[i].parameterFlags & ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        // generell alle Default-Werte kopieren
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {

            // Decodes the image the same way as ParameterWerteAuslesen, but stores each result in
            // dcDefaults under the parameter id and leaves the items' values alone. With an SDC
            // protocol selected each item's own communicationItem is used; without one the numbers
            // come only from the convertParameters map, fetched only for action code 9. In any
            // other action the map stays null, every item is skipped and dcDefaults is unchanged.
            int comItem = -1;

            CBaseDatabase database = (CBaseDatabase)a_data[0].database;

            bool fromIXRIRIO = false;
            Dictionary<int, string> studioD2STudioTV4TableCells = null;

            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {

                if ((database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() == (TTV4Action)9)
                {
                    studioD2STudioTV4TableCells = System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;

                }
            }
            else
                fromIXRIRIO = true;

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = (a_data[i] as IBaseParameter).id;
                        // Without an SDC protocol an item missing from the map is skipped by
                        // continue, so its own communicationItem is never consulted.
                        if (!fromIXRIRIO)
                        {
                            //leite ID über configC-Parameter ab - die komm.relevanten id's sind eine teilmenge der configC-parameter
                            if (studioD2STudioTV4TableCells != null && studioD2STudioTV4TableCells.ContainsKey(id) && studioD2STudioTV4TableCells[id] != null)
                            {
                                comItem = Convert.ToInt32(studioD2STudioTV4TableCells[id]);
                            }
                            else continue;
                        }
                        else
                            comItem = ((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;

                        if (comItem != -1 || a_data[i].communicationItem != null)
                        {
                            //Parameter im Reglerabbild lokalisieren
                            DB_ENTRY dbEntry;
                            if (comItem != -1)
                                dbEntry = Utility.GetXMLData(comItem, dbSPPTabelle);
                            else
                                dbEntry = GetXMLData(a_data[i], dbSPPTabelle);

                            DataType dbDataType = (DataType)int.Parse(dbEntry.strType);
                            Int32 nLenght = 0;
                            Int32 nIndex = 0;
                            Int32 nPos = 0;
                            Int32 nBit = 0;
                            Int32 nBitMask = 0;
                            Int32 nDezimal = 0;
                            Double dDblFormat = 0;
                            Int32 nLimit = 99999;
                            if (dbEntry.strSubType != "")
                            {
                                if (dbDataType == DataType.Text || dbDataType == DataType.ByteArray)
                                    nLenght = Int32.Parse(dbEntry.strSubType);
                                else if (dbDataType == DataType.ByteWMZ1ModeOrTariff)
                                    nDezimal = Int32.Parse(dbEntry.strSubType);
                                else if (dbDataType == DataType.ErrMsgCodeFrom2Reg)
                                {

                                    // As in the reader, nPos is only the comma index here; the
                                    // byte position always comes from dbEntry.nPos.
                                    nPos = dbEntry.strSubType.IndexOf(',');

                                    nLimit = Int32.Parse(dbEntry.strSubType.Substring(nPos + 1));
                                    nIndex = Int32.Parse(dbEntry.strSubType.Substring(0, nPos));
                                    nBitMask = (1 << nIndex);
                                }
                                else
                                {
                                    nIndex = Int32.Parse(dbEntry.strSubType);
                                    nBitMask = (1 << nIndex);
                                }
                            }
                            switch (dbDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Indexer assignment adds a missing id or overwrites an
                                    // existing one, so when two items share an id the later one in
                                    // the list wins.
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                    break;

                                case DataType.BitsInByte:
                                    nBit = 0;
                                    // Same two-byte read as ParameterWerteAuslesen: subtype 12
                                    // with bytes 0x00 0x10 stores "1" on a little-endian host.
                                    nBit = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nIndex;
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nBit.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nBit = 0;
                                    Int32 nValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nIndex;
                                    // A bit set in the word at nPos but clear in the word at
                                    // nLimit still stores "2".
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nLimit) & nBitMask) >> nIndex) == 0)
                                        nBit = 2;
                                    else
                                        nBit = nValue;
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nBit.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nDezimal == 1)
                                        dcDefaults[((IBaseParameter)a_data[i]).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f).ToString();
                                    else
                                        dcDefaults[((IBaseParameter)a_data[i]).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();

                                    break;
                                case DataType.Int16Intel:  //uint
                                case DataType.Int16IntelMDBReg:
                                    nIndex = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nIndex.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    var b = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Byte 0 stores "-30", byte 234 stores "204" and byte 235
                                    // stores "-50".
                                    nIndex = (b >= 0 && b <= 234 ? b - 30 : b - 285);
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nIndex.ToString();
                                    break;
                                case DataType.ByteRoomRef://float coded as byte
                                    // Byte 45 stores "22.5", written with the current culture's
                                    // decimal separator.
                                    dDblFormat = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = dDblFormat.ToString();
                                    break;
                                case DataType.DayOfYear: //uint date
                                    nIndex = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string szBuffer = "";
                                    // Word 0x0C1F (month 12, day 31) stores "365", or "366" in a
                                    // leap current year.
                                    SetDayOfYear((nIndex >> 8) & 0xFF, nIndex & 0xFF, ref szBuffer);
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = szBuffer;
                                    break;
                                case DataType.Text://text
                                    // A missing subtype leaves the length 0 and stores an empty
                                    // string.
                                    String szBuffer2 = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nLenght).Trim('\0');
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = szBuffer2;
                                    break;
                                case DataType.ByteArray:
                                    //hex value
                                    StringBuilder sb = new StringBuilder(nLenght * 2);
                                    for (Int32 i2 = 0; i2 < nLenght; i2++)
                                    {
                                        // Bytes 0x0F 0xB2 with nLenght 2 store "0FB2"; the
                                        // position must leave nLenght bytes inside the image, or
                                        // the item is skipped.
                                        byte nAsciiValue = Regler.aDatentraegerabbild[i2 + dbEntry.nPos];
                                        sb.Append(HEX_TABLE[(nAsciiValue >> 4)]);
                                        sb.Append(HEX_TABLE[(nAsciiValue & 0x0F)]);

                                    }
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = sb.ToString();
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                }
                catch (Exception)
                {
                    //Dummies result in SPPTabelle index error                  
                }
            }
        }

        #endregion
    }
}
