/*
 * Converts between a flat controller byte image and a list of parameter tree items, and applies
 * the controller's visibility tables to the items' flags. Export starts in ReglerAbbildGenerieren:
 * it presets the image, patches in a count whose position comes from an XML device list, then
 * ParameterWerteInReglerabbildKopieren encodes each parameter. Import starts in
 * ReglerdatenImportieren: ParameterWerteAuslesen decodes values, then VerriegelungenAuslesen walks
 * the list in order and sets visibility flags. Every encode and decode finds its byte position,
 * type and subtype by looking the item's SDC number up in the caller's dictionary through
 * GetXMLData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using System.Xml;
using System.Linq;

namespace IXRIRIO.RENVOTIXAnbindung_300
{
    /// <summary>
    /// All members are static, and the static SDC number tables below are only read by these
    /// methods. A caller therefore needs no setup beyond the call order that each public entry
    /// point enforces for itself.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Marshalled with Pack=1, so the layout has no padding: 1 + 4 + 60 = 65 bytes per entry,
        /// and 845 bytes for the 13 entries in Verriegelungen. The visibility reader treats a byte
        /// of 1 as visible and any other value as hidden.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar; // 1
            public int nParameterAnzahl; // 4
            /// <summary>
            /// Indexed by parameter number from 0 to nParameterAnzahl - 1. A count above 60 makes
            /// the visibility reader index past the array, which throws and aborts the PA pass.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;// 60

            /// <summary>
            /// Allocates the array at exactly its SizeConst length so the struct can be marshalled
            /// as declared. The byte count parameter widens to the int field.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;

                aPAParameterSichtbar = new byte[60];
            }
        };

        /// <summary>
        /// Packed layout of 1 + 4 + 30 = 35 bytes; 48 of these make up most of a COStruct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar; // 1
            public int nFBParameterAnzahl; // 4
            /// <summary>
            /// One visibility byte per function block parameter. The CO pass reads entries 0 to
            /// nFBParameterAnzahl - 1, so that count must stay at or below 30.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar; // 30

            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;

                aFBParameterSichtbar = new byte[30];
            }
        };

        /// <summary>
        /// Packed size is 1 + 4 + 48 × 35 = 1685 bytes. Verriegelungen holds 13 of them, 21905
        /// bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar; // 1
            public int nFBAnzahl; // 4

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            /// <summary>
            /// Fills every one of the 48 slots with a zeroed FBStruct, so each nested array exists
            /// before marshalling or indexing.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;

                astFBs = new FBStruct[48];

                for (int index = 0; index < 48; index++)
                {
                    astFBs[index] = new FBStruct(0, 0);
                }
            }
        };

        /// <summary>
        /// Packed size 4 + 10 = 14 bytes. The reader applies aSichtbar[0] through
        /// aSichtbar[nAnzahlZeitprogramme - 1], so the count must not exceed 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme; // 4

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar; // 10

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;

                aSichtbar = new byte[10];
            }
        };

        /// <summary>
        /// Packed size 4 + 50 = 54 bytes. The reader uses only nAnzahlItems - 1 entries of
        /// aSichtbar, for example 4 of them when the count is 5.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems; // 4

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar; // 50

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;

                aSichtbar = new byte[50];
            }
        };

        /// <summary>
        /// Total packed size is 4 + 21905 + 4 + 845 + 14 + 54 = 22826 bytes. The counts nCOAnzahl
        /// and nPAAnzahl tell the visibility reader how many of the 13 slots in each array are in
        /// use, so neither may exceed 13.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct Verriegelungen
        {
            public int nCOAnzahl; // 4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;

            public int nPAAnzahl; // 4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs; // 4  + 10                 =   14 
            public HandbetriebStruct stHandbetrieb; // 4 + 50            =   54  

            /// <summary>
            /// Builds every nested array and sub-struct, because struct array fields start out null
            /// in C#. A freshly created value can then be filled, indexed or marshalled without
            /// null references.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;

                astCOs = new COStruct[13];

                for (int index = 0; index < 13; index++)
                {
                    astCOs[index] = new COStruct(0, 0);
                }

                astPAs = new PAStruct[13];

                for (int index = 0; index < 13; index++)
                {
                    astPAs[index] = new PAStruct(0, 0);
                }

                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        };

        /// <summary>
        /// 14 + 256 = 270 packed bytes, placed after the visibility tables in Reglerabbild.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;    // 14x1Byte

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;   // 256x1Byte

            /// <summary>
            /// Allocates both arrays at their marshalled lengths of 14 and 256 bytes.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[14];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// The arrays inside are references, so passing a Reglerabbild by value to the methods
        /// below still lets them write into the caller's aDatentraegerabbild; only plain fields
        /// such as the counts are copied. Marshalled size is Konstanten.cnGroesseDTAbbild + 22826 +
        /// 270 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// The attribute needs a compile-time constant, so the image length is fixed by
            /// Konstanten.cnGroesseDTAbbild. Every position taken from the SDC table must lie
            /// inside it, and so must the following byte for two-byte types.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;

            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// Creates the image array at its fixed length plus freshly built visibility and global
            /// structs. All bytes stay zero until ReglerAbbildGenerieren presets them or an import
            /// fills them.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }

        // Doppelte Einträge in der sdc, deren Ranges voneinander abhängig sind und deshalb überprüft werden müssen
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[]
        {
            009,
            010,
            005,
            022,
            023,
            024,
            028,
            029,
            039,
            040,
            076,
            129,
            133,
            134,
            144,
            145,
            3052,
            3220,
            3221,
            3280,
            3281,
            3301,
            3309,
            3312,
            3340,
            3341,
            3361,
            3369,
            3372,
            3391,
            3394
            };
        //Range hat sich geändert, darf deshalb aber in der neuen Variante keine Range mehr voneinander abhängig sind
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[]
            {
                3041, // Range wird Manuell gesetzt(überprüft) Empfehlung 0/3
                3042, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3052, // Range wird Manuell gesetzt(überprüft) Empfehlung 0/3
                3099, // Range wird Manuell gesetzt(überprüft) Empfehlung 0/3
                3100, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3101, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3107, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3108, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3310, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3313, // Range wird Manuell gesetzt(überprüft) Empfehlung 0/3
                3370, // Range wird in der Ranges.csv gesetzt Empfehlung 0/3
                3373, // Range wird Manuell gesetzt(überprüft) Empfehlung 0/3
                //neuer Autorisierungscode Range DP3,4 muss wie bei den anderen Parametern aussehen, hat die Range 0 stimmt wie bei den anderen auch nicht. 
                17, 7193,   //DP3
                36, 7195,   //PV_Regler    
                141, 7197,  //SW_Regler    
                3242, 7199, //DP2          //Range hat sich geändert, des wegen Doppeleintrag Auslesen
                3302, 7201, //DP3          //Range hat sich geändert, des wegen Doppeleintrag Auslesen
                3362, 7203, //DP4          //Range hat sich geändert, des wegen Doppeleintrag Auslesen
            };

        /// <summary>
        /// Maps a nibble value from 0 to 15 to its uppercase hex digit. The ByteArray decoder
        /// indexes it with the high nibble and then the low nibble of each byte.
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        // SDC Einträge die eine Range besitzen (Hier dürfen diese nur geschrieben werden, wenn man gültige Werte schreibt, damit keine Grössere Range Geschrieben wird als in der SDC Eingetragen ist).
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[]
        {   // DP2 auf 3242 Range prüfen wegen I-D
            117, //Kp
            118, //TN
            119, //TV
        };

        /// <summary>
        /// Values are decoded before visibility is applied because VerriegelungenAuslesen can
        /// replace some items' Value with their defaults. In the opposite order the decoder would
        /// overwrite those replacements with raw image values. Any exception from either step
        /// reaches the caller.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);               //Aufruf der Parameterauslese Prozedur
                VerriegelungenAuslesen(a_data, Regler);                             //Aufruf der Auslese Prozedur der Verriegelungen
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Builds the export image from scratch. Every byte starts at 0xFF, selected ranges are
        /// zeroed, and the count from parameters[130] is placed at the position named in the device
        /// list file. Only then are parameter values encoded, so any parameter mapped onto a preset
        /// byte or onto that count slot overwrites it.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int index = 0;

            //Reglerabbild vorbereiten
            for (index = 0; index < Konstanten.cnGroesseDTAbbild; index++)
                Regler.aDatentraegerabbild[index] = 0xFF;

            //Defaultwert für Globale Eingänge in Feldbus ist 0xFF das wird hier geändert
            Regler.aDatentraegerabbild[4] = 0x00;
            // Bytes 4 through 27, 24 in all, start at zero rather than 0xFF.
            Regler.aDatentraegerabbild[5] = 0x00;
            Regler.aDatentraegerabbild[6] = 0x00;
            Regler.aDatentraegerabbild[7] = 0x00;
            Regler.aDatentraegerabbild[8] = 0x00;
            Regler.aDatentraegerabbild[9] = 0x00;
            Regler.aDatentraegerabbild[10] = 0x00;
            Regler.aDatentraegerabbild[11] = 0x00;
            Regler.aDatentraegerabbild[12] = 0x00;
            Regler.aDatentraegerabbild[13] = 0x00;
            Regler.aDatentraegerabbild[14] = 0x00;
            Regler.aDatentraegerabbild[15] = 0x00;
            Regler.aDatentraegerabbild[16] = 0x00;
            Regler.aDatentraegerabbild[17] = 0x00;
            Regler.aDatentraegerabbild[18] = 0x00;
            Regler.aDatentraegerabbild[19] = 0x00;
            Regler.aDatentraegerabbild[20] = 0x00;
            Regler.aDatentraegerabbild[21] = 0x00;
            Regler.aDatentraegerabbild[22] = 0x00;
            Regler.aDatentraegerabbild[23] = 0x00;
            Regler.aDatentraegerabbild[24] = 0x00;
            Regler.aDatentraegerabbild[25] = 0x00;
            Regler.aDatentraegerabbild[26] = 0x00;
            Regler.aDatentraegerabbild[27] = 0x00;

            // Bytes 323 through 337, 15 in all, also start at zero. Any of them that no SDC entry
            // maps to stay zero in the finished image.
            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;
            Regler.aDatentraegerabbild[329] = 0x00;
            Regler.aDatentraegerabbild[330] = 0x00;
            Regler.aDatentraegerabbild[331] = 0x00;
            Regler.aDatentraegerabbild[332] = 0x00;
            Regler.aDatentraegerabbild[333] = 0x00;
            Regler.aDatentraegerabbild[334] = 0x00;
            Regler.aDatentraegerabbild[335] = 0x00;
            Regler.aDatentraegerabbild[336] = 0x00;
            Regler.aDatentraegerabbild[337] = 0x00;

            // Bytes 370 through 405, 36 in all, start at zero as well.
            Regler.aDatentraegerabbild[370] = 0x00;
            Regler.aDatentraegerabbild[371] = 0x00;
            Regler.aDatentraegerabbild[372] = 0x00;
            Regler.aDatentraegerabbild[373] = 0x00;
            Regler.aDatentraegerabbild[374] = 0x00;
            Regler.aDatentraegerabbild[375] = 0x00;
            Regler.aDatentraegerabbild[376] = 0x00;
            Regler.aDatentraegerabbild[377] = 0x00;
            Regler.aDatentraegerabbild[378] = 0x00;
            Regler.aDatentraegerabbild[379] = 0x00;
            Regler.aDatentraegerabbild[380] = 0x00;
            Regler.aDatentraegerabbild[381] = 0x00;
            Regler.aDatentraegerabbild[382] = 0x00;
            Regler.aDatentraegerabbild[383] = 0x00;
            Regler.aDatentraegerabbild[384] = 0x00;
            Regler.aDatentraegerabbild[385] = 0x00;
            Regler.aDatentraegerabbild[386] = 0x00;
            Regler.aDatentraegerabbild[387] = 0x00;
            Regler.aDatentraegerabbild[388] = 0x00;
            Regler.aDatentraegerabbild[389] = 0x00;
            Regler.aDatentraegerabbild[390] = 0x00;
            Regler.aDatentraegerabbild[391] = 0x00;
            Regler.aDatentraegerabbild[392] = 0x00;
            Regler.aDatentraegerabbild[393] = 0x00;
            Regler.aDatentraegerabbild[394] = 0x00;
            Regler.aDatentraegerabbild[395] = 0x00;
            Regler.aDatentraegerabbild[396] = 0x00;
            Regler.aDatentraegerabbild[397] = 0x00;
            Regler.aDatentraegerabbild[398] = 0x00;
            Regler.aDatentraegerabbild[399] = 0x00;
            Regler.aDatentraegerabbild[400] = 0x00;
            Regler.aDatentraegerabbild[401] = 0x00;
            Regler.aDatentraegerabbild[402] = 0x00;
            Regler.aDatentraegerabbild[403] = 0x00;
            Regler.aDatentraegerabbild[404] = 0x00;
            Regler.aDatentraegerabbild[405] = 0x00;

            //Aktualisieren der Datenstruktur count_register_2 aus 00_TableGeraeteliste_2.xml (SDC_BASIC_TABLE_CONFIG)
            var sdc_table = a_data[0].database.currentMainTable.currentSdcProtocolTable;
            // Falls back to the DatabaseFile value with ".xml" appended when DatabaseFilename is
            // null. If both are null, the concatenation yields just ".xml".
            var sdc_filename = sdc_table.getCommunicationParameterValue("DatabaseFilename");
            sdc_filename = sdc_filename ?? sdc_table.getCommunicationParameterValue("DatabaseFile") + ".xml";
            var sdc_topic = sdc_table.getCommunicationParameterValue("Topic");

            XmlDocument doc = new XmlDocument();
            // The device list file is resolved relative to the parent of the module directory. A
            // missing file makes Load throw, which ends the export before any parameter is
            // written.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + sdc_filename);
            XmlNode rootNode = doc.DocumentElement;

            // The first Geraeteliste whose Topic child equals the table's topic supplies a Tabelle
            // element. If none matches, SelectSingleNode returns null and the chained call throws.
            // The Tabelle text is then used as an element name in the next query.
            XmlNode sdcTableNode = (rootNode.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", sdc_topic)))
                                    .SelectSingleNode("./Tabelle");
            // Looks for any descendant element named by that text whose ID child is 130, and takes
            // its Position child as a decimal byte offset into the image.
            var menuPosition = rootNode.SelectSingleNode(string.Format("descendant::{0}[ID='130']", sdcTableNode.InnerXml))
                                    .SelectSingleNode("./Position").InnerXml;

            int pos = Int32.Parse(menuPosition);
            // Convert.ToUInt16 throws for values outside 0 to 65535. GetBytes returns the low byte
            // first on little-endian machines, so 300 becomes 0x2C at pos and 0x01 at pos + 1, the
            // same order the Int16 decoders read back.
            ushort aggreg_count_target_2 = Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
            var btt = BitConverter.GetBytes(aggreg_count_target_2);
            Array.Copy(btt, 0, Regler.aDatentraegerabbild, pos, 2);

            //Kopieren der Parameterwerte in das Reglerabbild
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes each parameter item that carries an SDC number from the image into its Value
        /// string. Errors are caught per item: a missing dictionary key, an unparsable type or
        /// subtype, or a position beyond the image skips that item and leaves its old Value. One
        /// bad entry therefore does not stop the rest.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            for (int index = 0; index < a_data.Count; index++)
            {
                try
                {
                    if (a_data[index] as IBaseParameter != null)									            // ist a_data Parameter?
                    {
                        if (a_data[index].communicationItem != null)                                           // Hat a_data eine SDC-Nummer?
                        {
                            var dbEntry = GetXMLData(a_data[index], dbSPPTabelle);                              // sdc-Tabelle entnehmen
                            // strType holds the numeric value of the DataType enum. A non-numeric
                            // string throws, and the item is skipped.
                            var usDataType = (DataType)Int32.Parse(dbEntry.strType);                            // Daten-Typ entnehmen
                            int usLength = 0;                                                                   // Länge
                            int bitPosition = 0;                                                                // Position des Bits
                            int quatschTest = 0;                                                                // Position des Kommas im Sub-Typ
                            int schritt = 0;                                                                    // Bitmaske
                            int stepPos = 0;                                                                    // Schritte
                            int unitPos = 0;                                                                    // Einheit
                            // 99999 only marks the second position as unset. It is replaced by the
                            // parsed second position for ErrMsgCodeFrom2Reg, the only type that
                            // reads it.
                            int bitPosAdd = 99999;                                                              // Position des zweiten Bytes
                            // The subtype means different things per type. It is a byte length for
                            // ByteArray and Text, a half selector for ByteWMZ1ModeOrTariff,
                            // "bit,position" for ErrMsgCodeFrom2Reg, and a single bit number
                            // otherwise. For example, "3,120" gives bit 3, mask 8 and a second
                            // word at byte 120. An empty subtype leaves all of these at zero.
                            if (dbEntry.strSubType != "")                                                       // Sub-type entnehmen
                            {                                                                                    // [bitpos & Length or step or decimal_places or bitmask or 3 array digits]
                                if (usDataType == DataType.ByteArray || usDataType == DataType.Text)   // 16 ist hex, 15 ASCII
                                    usLength = Int32.Parse(dbEntry.strSubType);
                                else
                                {
                                    if (usDataType == DataType.ByteWMZ1ModeOrTariff)
                                        unitPos = Int32.Parse(dbEntry.strSubType);
                                    else
                                    {
                                        if (usDataType == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            quatschTest = dbEntry.strSubType.IndexOf(',');
                                            bitPosAdd = (Int32.Parse(dbEntry.strSubType.Substring(quatschTest + 1)));
                                            bitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, quatschTest));
                                            schritt = 1 << bitPosition;
                                        }
                                        else
                                        {
                                            // For Byte, Int16 and similar types the subtype is
                                            // still parsed as a bit number here, though only
                                            // BitsInByte uses the mask. A non-numeric subtype on
                                            // any such type throws and skips the item.
                                            bitPosition = Int32.Parse(dbEntry.strSubType);
                                            schritt = 1 << bitPosition;
                                        }
                                    }
                                }
                            }

                            int nVal = 0;

                            switch (usDataType)                                                                 // Datum auslesen
                            {                                                                                   // nach Typ
                                case DataType.Byte:                                                  // shift nicht
                                // Both variants read the raw byte unchanged; for example, 0xC8
                                // becomes "200".
                                case DataType.ByteNoOffset:                                                   // shift nicht
                                    {
                                        a_data[index].Value = (Regler.aDatentraegerabbild[dbEntry.nPos]).ToString();
                                        break;
                                    }
                                case DataType.BitsInByte:
                                    {
                                        // Reads two bytes low-first, so bit numbers 8 to 15 reach
                                        // into the following byte, and the result is 0 or 1. With
                                        // bytes 0x00, 0x02 and bit 9, the word is 0x0200, the mask
                                        // keeps 0x0200, and the shift gives 1. A position at the
                                        // last image byte throws and skips the item.
                                        nVal = (BitConverter.ToInt16(Regler.aDatentraegerabbild, (dbEntry.nPos)) & schritt) >> bitPosition;
                                        a_data[index].Value = nVal.ToString();
                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        nVal = 0;
                                        // The same bit is read from two words, one at nPos and one
                                        // at the second position. A clear bit in the second word
                                        // gives 2; otherwise the first word's bit, 0 or 1, is
                                        // used. This mirrors the writer, which stores 2 as (0,0),
                                        // 1 as (1,1) and 0 as (0,1).
                                        int anzBits = (BitConverter.ToInt16(Regler.aDatentraegerabbild, (dbEntry.nPos)) & schritt) >> bitPosition;
                                        // The second position must leave room for two bytes inside
                                        // the image, or the read throws and the item keeps its old
                                        // Value.
                                        int ifSchritt = (BitConverter.ToInt16(Regler.aDatentraegerabbild, (bitPosAdd)) & schritt) >> bitPosition;
                                        if (ifSchritt == 0)
                                            nVal = 2;
                                        else
                                            nVal = anzBits;
                                        a_data[index].Value = (nVal).ToString();

                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:                                                   // if unitPos = 1
                                    {
                                        // With selector 1 the low seven bits are the value.
                                        // Otherwise only the top bit is kept, without shifting, so
                                        // the result is "0" or "128"; the writer ORs 128 back in
                                        // as the top bit.
                                        if (unitPos == 1)
                                        {
                                            a_data[index].Value = ((Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f)).ToString();
                                        }
                                        else
                                        {
                                            a_data[index].Value = ((Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80)).ToString();
                                        }

                                        break;
                                    }
                                case DataType.Int16Intel:                                                 // shift nicht
                                case DataType.Int16IntelMDBReg:                                                // shift nicht
                                    {
                                        // Unsigned 16-bit value, low byte first: 0x10, 0x27 reads
                                        // as 10000.
                                        nVal = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                        a_data[index].Value = (nVal).ToString();
                                        break;
                                    }
                                case DataType.ByteTemp:                                               // wenn 0 <= nVal <= 234; dann shift -30; else shift: -285; dann ans Datum weitergegeben.
                                    {
                                        nVal = (Int32)Regler.aDatentraegerabbild[dbEntry.nPos];
                                        // Bytes 0 to 234 map to -30 to 204, and bytes 235 to 255
                                        // map to -50 to -30; for example, 250 becomes -35.
                                        nVal = (0 <= nVal && nVal <= 234) ? (nVal - 30) : (nVal - 285);
                                        a_data[index].Value = (nVal).ToString();
                                        break;
                                    }
                                case DataType.ByteRoomRef:                                                 // aDatentraegerabbild[dbEntry.nPos] durch 2 geteilt. 
                                    {
                                        double douVal;
                                        // Stored in half units, so 41 reads as 20.5. The string
                                        // uses the current culture's decimal separator.
                                        douVal = (((Double)(Regler.aDatentraegerabbild[dbEntry.nPos])) / 2);
                                        a_data[index].Value = douVal.ToString();
                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        // The high byte is the month and the low byte the day.
                                        // SetDayOfYear turns them into a day-of-year count for the
                                        // current year, so 0x030A (March 10) reads as "69" in a
                                        // non-leap year and "70" in a leap year. For a month above
                                        // 13 the string stays empty.
                                        var aggreg_count_target_2 = BitConverter.ToInt16(Regler.aDatentraegerabbild, (dbEntry.nPos));
                                        var varDatex = "";
                                        SetDayOfYear((aggreg_count_target_2 >> 8) & 0x00ff, aggreg_count_target_2 & 0x00ff, ref varDatex);
                                        a_data[index].Value = varDatex;
                                        break;
                                    }
                                case DataType.Text:                                                  // wird nicht geshiftet
                                    {
                                        // Reads exactly usLength bytes as ASCII and trims NUL
                                        // characters from both ends, so the zero padding written
                                        // by the encoder disappears. Bytes above 127 decode as
                                        // '?'.
                                        var t = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, usLength).Trim('\x00');
                                        a_data[index].Value = t;
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        // Each byte becomes two uppercase hex digits, so 0x1F,
                                        // 0xA0 gives "1FA0". The encoder parses this form back.
                                        var sb = new StringBuilder(usLength * 2);
                                        for (int j = 0; j < usLength; ++j)
                                        {
                                            byte value = Regler.aDatentraegerabbild[j + dbEntry.nPos];
                                            sb.Append(HEX_TABLE[value >> 4]);
                                            sb.Append(HEX_TABLE[value & 0xF]);
                                        }
                                        a_data[index].Value = sb.ToString();    // Parameterwert anzeigen
                                        break;
                                    }
                                // Types not handled here leave the item's Value unchanged.
                                default:
                                    {
                                        break;
                                    }
                            }//switch
                        }//if (a_data[index].communicationItem != null)
                    }//if (a_data[index] as IBaseParameter != null)
                }
                catch (Exception)
                {
                }
            }//for
        }

        /// <summary>
        /// Encodes every parameter item into the image. SDC numbers in
        /// aDoppelteSDCEintraegeMitAndererRange are treated as pairs: for flagged items, the first
        /// occurrence only records its index and is not written, while the second is reconciled
        /// with it and written. Encoding errors do not stop the loop. The first one is kept and
        /// rethrown, wrapped, once all items are done, so callers see a failure even though every
        /// other item was written.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // One row per listed SDC number. Column 0 becomes 1 once a first occurrence has been
            // seen, and column 1 holds that occurrence's list index. The table lives only for this
            // call, so pairing restarts on each export.
            int[,] bDoppelteEintraegeMitAndererRange = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            IBaseParameter par;
            Exception ersterFehler = null;
            for (int index = 0; index < a_data.Count; index++)
            {
                try
                {
                    if (a_data[index] as IBaseParameter != null)
                    {
                        // Unlike the decoder, an empty SDC number is skipped silently here,
                        // instead of throwing and being recorded as the first error.
                        if (!string.IsNullOrEmpty(a_data[index].communicationItem))
                        {
                            var dbEntry = new DB_ENTRY();
                            dbEntry = GetXMLData(a_data[index], dbSPPTabelle);

                            //SDC-Eintrag auslesen
                            var sdcEintrag = Int32.Parse(a_data[index].communicationItem);
                            var usDataType = (DataType)Int32.Parse(dbEntry.strType);

                            int usBitPosition = 0;
                            int unitPosOffset = 0;
                            int nBitMask = 0;
                            int usLength = 0;
                            // Holds the index of the comma in an ErrMsgCodeFrom2Reg subtype; the
                            // text before it is the bit number and the text after it is the second
                            // byte position.
                            int andererBit = 0;
                            double douWert = 0;
                            int bitPosAdd = 99999;
                            if (dbEntry.strSubType != "")
                            {
                                if (usDataType == DataType.ByteArray || usDataType == DataType.Text)
                                    usLength = Int32.Parse(dbEntry.strSubType);
                                else
                                {
                                    if (usDataType == DataType.ByteWMZ1ModeOrTariff)
                                        unitPosOffset = Int32.Parse(dbEntry.strSubType);
                                    else
                                    {
                                        if (usDataType == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            andererBit = dbEntry.strSubType.IndexOf(',');
                                            bitPosAdd = (Int32.Parse(dbEntry.strSubType.Substring(andererBit + 1)));
                                            usBitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, andererBit));
                                            nBitMask = 1 << usBitPosition;
                                        }
                                        else
                                        {
                                            usBitPosition = Int32.Parse(dbEntry.strSubType);
                                            nBitMask = 1 << usBitPosition;
                                        }
                                    }
                                }
                            }
                            // datenOk gates the write below. It starts true and is cleared only
                            // for the first member of a pair.
                            bool datenOk = true;
                            par = (IBaseParameter)a_data[index];
                            //Prüfen ob die Daten sich wiederholen. Wenn sie sich wiederholen, werden die einzelnen werte verglichen und angenähert.
                            if (((int)a_data[index].parameterFlags & (int)TParameterFlags.FlagVisible) == (int)TParameterFlags.FlagVisible
                               || ((int)a_data[index].parameterFlags & (int)TParameterFlags.FlagHide) == (int)TParameterFlags.FlagHide)
                            {
                                // Only items carrying FlagVisible or FlagHide take part in
                                // pairing; other items with a listed number are written directly.
                                // Numbers written as 009 in the table are plain decimal in C#, so
                                // 9.
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (sdcEintrag == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        // The first occurrence stops here without writing. If a
                                        // listed number occurs only once, its bytes keep the
                                        // preset from ReglerAbbildGenerieren.
                                        datenOk = false;
                                        //Wenn der Parameter versteckt im dashboard ist, wird die Fehlermeldung mit dem neuen Default wert überschrieben
                                        if (((int)a_data[index].parameterFlags & 0x4005) != 0)
                                        {
                                            // This reset happens before the pair comparison below,
                                            // so the comparison sees the default rather than the
                                            // imported value.
                                            a_data[index].Value = a_data[index].defaultValue;
                                            a_data[index].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                        }
                                        // First occurrence: its index is remembered for the second
                                        // one.
                                        if (bDoppelteEintraegeMitAndererRange[i, 0] == 0)
                                        {
                                            bDoppelteEintraegeMitAndererRange[i, 0] = 1;
                                            bDoppelteEintraegeMitAndererRange[i, 1] = index;
                                        }
                                        else
                                        {
                                            // Second occurrence: it is written, after its value
                                            // has been reconciled with the first.
                                            datenOk = true;
                                            par = (IBaseParameter)a_data[index];
                                            // hier werden verglichen und angenähert, wenn nötig oder überhaupt möglich.
                                            if (a_data[index].intValue == a_data[bDoppelteEintraegeMitAndererRange[i, 1]].intValue)
                                            {
                                                //hier ist alles gleich --> bedeutet alles ok.
                                            }
                                            else
                                            {
                                                // If the values differ and the second still holds
                                                // its default, it takes the first one's value,
                                                // unless its SDC number is also in
                                                // aDoppelteSDCEintraegeOhneAndererRange (3052 is in
                                                // both tables). Example: for number 9, first value 5
                                                // and second at its default of 3, the second becomes
                                                // 5, and 5 is written.
                                                if (a_data[index].intValue == Convert.ToInt32(a_data[index].defaultValue))
                                                {
                                                    if (!(aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcEintrag)))
                                                        // Wert des ersten Eintrags übernehmen
                                                        a_data[index].intValue = a_data[bDoppelteEintraegeMitAndererRange[i, 1]].intValue;
                                                }
                                                else
                                                {
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcEintrag))
                                                    {
                                                        // If the second differs from its default and its
                                                        // number is in the second table, its Value is copied
                                                        // back to the first occurrence, but only when the
                                                        // first lacks FlagVisible. The first occurrence was
                                                        // not written, so this copy changes the item list,
                                                        // not the image.
                                                        if (!((a_data[bDoppelteEintraegeMitAndererRange[i, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                                            a_data[bDoppelteEintraegeMitAndererRange[i, 1]].Value = a_data[index].Value;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            byte ucByte = 0;

                            if (datenOk)
                            {
                                switch (usDataType)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        {
                                            // Convert.ToByte throws for values outside 0 to 255.
                                            // The item is then left unwritten, and its exception
                                            // becomes the first error if none was kept yet.
                                            ucByte = Convert.ToByte(par.intValue);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = ucByte;
                                            break;
                                        }
                                    case DataType.BitsInByte:
                                        {
                                            // Both bytes are combined low-first, the masked bit is
                                            // cleared and the new value ORed in, then both bytes
                                            // are written back. Example: bit 10 with value 1 sets
                                            // 0x04 in byte nPos + 1. Only that one bit is cleared,
                                            // so the value must be 0 or 1 for neighbouring bits to
                                            // keep their state.
                                            if (usBitPosition > 7) //Da v24 Parameter über 2 Byte geht müssen hier Immer die Bits shiften und manuell ins Datentraegerabbild geschrieben werden
                                            {
                                                int bitholder = 0;
                                                ucByte = Convert.ToByte(par.intValue);
                                                bitholder = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                bitholder += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                                bitholder &= ~nBitMask;
                                                bitholder |= (ucByte << usBitPosition);

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)bitholder;
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(bitholder >> 8);
                                            }
                                            else
                                            {//Normal ablauf wenn v24Parity keine Bits platz eins davor in der doppelbelegung belegt
                                                // Clears the target bit, then ORs the value in at
                                                // that position. The byte cast drops anything
                                                // shifted beyond bit 7.
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                                ucByte = Convert.ToByte(par.intValue);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ucByte << usBitPosition);
                                            }
                                            break;
                                        }
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        {
                                            int anzBitsholder = 0;
                                            int anzBitsholder2 = 0;
                                            // The three checks encode 2 as (0,0), 1 as (1,1) and 0
                                            // as (0,1) across the two words, matching what the
                                            // decoder reads back. Any other value up to 255 falls
                                            // through to (0,0), like 2.
                                            if (Convert.ToByte(par.intValue) == 2)
                                            {
                                                anzBitsholder = 0;
                                                anzBitsholder2 = 0;
                                            }
                                            if (Convert.ToByte(par.intValue) == 1)
                                            {
                                                anzBitsholder = 1;
                                                anzBitsholder2 = 1;
                                            }
                                            if (Convert.ToByte(par.intValue) == 0)
                                            {
                                                anzBitsholder = 0;
                                                anzBitsholder2 = 1;
                                            }
                                            // Bit numbers above 7 are handled as two-byte words at
                                            // both positions; otherwise each single byte is
                                            // updated. The same mask and bit number apply at both
                                            // positions, and the second position needs two bytes
                                            // of room in the image.
                                            if (usBitPosition > 7) //Da Modbusparity Parameter über 2 Byte geht müssen hier Immer die Bits shiften und manuell ins Datentraegerabbild geschrieben werden
                                            {
                                                int bitholder = 0;
                                                bitholder = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                bitholder += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                                                int bitholder2 = 0;
                                                bitholder2 = Regler.aDatentraegerabbild[bitPosAdd];
                                                bitholder2 += Regler.aDatentraegerabbild[bitPosAdd + 1] << 8;

                                                bitholder &= ~nBitMask;
                                                bitholder2 &= ~nBitMask;
                                                bitholder |= (anzBitsholder << usBitPosition);
                                                bitholder2 |= (anzBitsholder2 << usBitPosition);

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)bitholder;
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(bitholder >> 8);
                                                Regler.aDatentraegerabbild[bitPosAdd] = (byte)bitholder2;
                                                Regler.aDatentraegerabbild[bitPosAdd + 1] = (byte)(bitholder2 >> 8);
                                            }
                                            else
                                            {// normale verarbeiten
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                                Regler.aDatentraegerabbild[bitPosAdd] = (byte)(Regler.aDatentraegerabbild[bitPosAdd] & ~nBitMask);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (anzBitsholder << usBitPosition));
                                                Regler.aDatentraegerabbild[bitPosAdd] = (byte)(Regler.aDatentraegerabbild[bitPosAdd] | (anzBitsholder2 << usBitPosition));
                                            }
                                            break;
                                        }
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        {
                                            // Selector 1 keeps the top bit and ORs the value into
                                            // the low bits. Otherwise the low seven bits are kept,
                                            // and the value (0 or 128 as decoded) sets the top
                                            // bit.
                                            if (unitPosOffset == 1)
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(par.intValue));
                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(par.intValue));
                                            }
                                            break;
                                        }
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        {
                                            // GetBytes on a uint returns four bytes, and only the
                                            // first two are copied. On a little-endian machine
                                            // these are the low 16 bits, so 10000 writes 0x10,
                                            // 0x27. Values outside 0 to 65535 throw before
                                            // anything is copied.
                                            uint usData = Convert.ToUInt16(par.intValue);
                                            byte[] usByte = BitConverter.GetBytes(usData);
                                            Array.Copy(usByte, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                            break;
                                        }
                                    case DataType.ByteTemp:
                                        {
                                            Int32 nDecimal = Convert.ToInt16(par.intValue);
                                            // Inverse of the read mapping: -30..204 become bytes
                                            // 0..234, and values below -30 add 285. Example: -40
                                            // gives 245, which reads back as 245 - 285 = -40. A
                                            // value outside -50..204 leaves Convert.ToByte out of
                                            // range, so it throws and the parameter is skipped.
                                            nDecimal = (-30 <= nDecimal && nDecimal <= 204) ? (nDecimal + 30) : (nDecimal + 285);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nDecimal);
                                            break;
                                        }
                                    case DataType.ByteRoomRef:
                                        {

                                            // The value is doubled and truncated toward zero, so
                                            // 20.5 and 20.7 both store 41. unchecked covers only
                                            // the cast; Convert.ToByte still throws for results
                                            // outside 0 to 255, such as any negative value.
                                            douWert = par.doubleValue;
                                            unchecked
                                            {
                                                Int32 douW = (Int32)(douWert * 2);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(douW);
                                            }
                                            break;
                                        }
                                    case DataType.DayOfYear:
                                        {
                                            // GetDate turns the day-of-year string into month << 8
                                            // plus day, so "69" becomes 0x030A in a non-leap year
                                            // and is stored low byte first as 0x0A, 0x03.
                                            Int32 aggreg_count_target_2 = GetDate(par.Value);
                                            uint usData = Convert.ToUInt16(aggreg_count_target_2);
                                            byte[] usByte = BitConverter.GetBytes(usData);
                                            Array.Copy(usByte, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                            break;
                                        }
                                    case DataType.Text:
                                        {
                                            // ASCII encoding replaces non-ASCII characters with
                                            // '?'. The loop writes exactly usLength bytes,
                                            // truncating longer text and padding shorter text with
                                            // zeros, so "AB" with length 4 stores 41 42 00 00.
                                            Byte[] ascTxt = System.Text.Encoding.ASCII.GetBytes(par.Value);
                                            for (int i = 0; i < usLength; i++) Regler.aDatentraegerabbild[dbEntry.nPos + i] = i < ascTxt.Length ? ascTxt[i] : (byte)0;
                                            break;
                                        }
                                    case DataType.ByteArray:
                                        {
                                            // The hex string is padded on the right with '0' up to
                                            // two digits per byte, so with length 2, "1F" becomes
                                            // "1F00" and "1" becomes "1000" (0x10, 0x00). Longer
                                            // strings are cut to usLength bytes. A non-hex pair
                                            // throws after the earlier bytes have already been
                                            // written.
                                            int wertLen = par.Value.Length;
                                            String hexText = par.Value;
                                            for (int i = wertLen; i < usLength * 2; i++) hexText += "0";
                                            for (int j = 0; j < usLength; j++) Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(hexText.Substring(j * 2, 2), 16);
                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the earliest failure is kept as the inner exception. Later failures are
                    // dropped, though their items also stay unwritten.
                    if (ersterFehler == null)
                        ersterFehler = ex;
                }
            }
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }

        /// <summary>
        /// Encodes a single item with the same per-type rules as the full pass, but without pair
        /// handling, so listed duplicate numbers are written directly. It skips the IBaseParameter
        /// check and reads the item's own intValue, doubleValue or Value. Every exception is
        /// swallowed: a failed write leaves that item's bytes unchanged, except for ByteArray or
        /// Text writes that stop part-way.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            try
            {
                // Only null is excluded here; an empty SDC number throws in GetXMLData and is
                // swallowed by the catch below.
                if (a_data.communicationItem != null)
                {
                    var dbEntry = new DB_ENTRY();
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);

                    //SDC-Eintrag auslesen
                    var sdcEintrag = Int32.Parse(a_data.communicationItem);

                    bool datenOk = true;
                    var usDataType = (DataType)Int32.Parse(dbEntry.strType);

                    int usBitPosition = 0;
                    int unitPosOffset = 0;
                    int nBitMask = 0;
                    int usLength = 0;
                    int andererBit = 0;
                    double douWert = 0;
                    int bitPosAdd = 99999;
                    if (dbEntry.strSubType != "")
                    {
                        if (usDataType == DataType.ByteArray || usDataType == DataType.Text)
                            usLength = Int32.Parse(dbEntry.strSubType);
                        else
                        {
                            if (usDataType == DataType.ByteWMZ1ModeOrTariff)
                                unitPosOffset = Int32.Parse(dbEntry.strSubType);
                            else
                            {
                                if (usDataType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    andererBit = dbEntry.strSubType.IndexOf(',');
                                    bitPosAdd = (Int32.Parse(dbEntry.strSubType.Substring(andererBit + 1)));
                                    usBitPosition = Int32.Parse(dbEntry.strSubType.Substring(0, andererBit));
                                    nBitMask = 1 << usBitPosition;
                                }
                                else
                                {
                                    usBitPosition = Int32.Parse(dbEntry.strSubType);
                                    nBitMask = 1 << usBitPosition;
                                }
                            }
                        }
                    }
                    byte ucByte = 0;
                    if (datenOk)
                    {
                        switch (usDataType)
                        {
                            // Values outside 0 to 255 throw into the swallowing catch and leave
                            // the byte as it was.
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                ucByte = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = ucByte;          //Parameterwert ins Datentraegerabbild schreiben
                                break;
                            case DataType.BitsInByte:
                                // Same two-byte read, clear and write-back as in the full pass;
                                // the value must be 0 or 1 to leave neighbouring bits untouched.
                                if (usBitPosition > 7) //Da v24 Parameter über 2 Byte geht müssen hier Immer die Bits shiften und manuell ins Datentraegerabbild geschrieben werden
                                {
                                    int bitholder = 0;
                                    ucByte = Convert.ToByte(a_data.intValue);
                                    bitholder = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    bitholder += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                    bitholder &= ~nBitMask;
                                    bitholder |= (ucByte << usBitPosition);

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)bitholder;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(bitholder >> 8);
                                }
                                else
                                {//Normal ablauf wenn v24Parity keine Bits platz eins davor in der doppelbelegung belegt
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                    ucByte = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ucByte << usBitPosition);
                                }
                                break;
                            // Same encoding of 2, 1 and 0 into the bit pair at the two positions
                            // as in the full pass.
                            case DataType.ErrMsgCodeFrom2Reg:
                                int anzBitsholder = 0;
                                int anzBitsholder2 = 0;
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    anzBitsholder = 0;
                                    anzBitsholder2 = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    anzBitsholder = 1;
                                    anzBitsholder2 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    anzBitsholder = 0;
                                    anzBitsholder2 = 1;
                                }
                                if (usBitPosition > 7) //Da Modbusparity Parameter über 2 Byte geht müssen hier Immer die Bits shiften und manuell ins Datentraegerabbild geschrieben werden
                                {
                                    int bitholder = 0;
                                    bitholder = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    bitholder += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                                    int bitholder2 = 0;
                                    bitholder2 = Regler.aDatentraegerabbild[bitPosAdd];
                                    bitholder2 += Regler.aDatentraegerabbild[bitPosAdd + 1] << 8;

                                    bitholder &= ~nBitMask;
                                    bitholder2 &= ~nBitMask;
                                    bitholder |= (anzBitsholder << usBitPosition);
                                    bitholder2 |= (anzBitsholder2 << usBitPosition);

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)bitholder;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(bitholder >> 8);
                                    Regler.aDatentraegerabbild[bitPosAdd] = (byte)bitholder2;
                                    Regler.aDatentraegerabbild[bitPosAdd + 1] = (byte)(bitholder2 >> 8);
                                }
                                else
                                {// normale verarbeiten
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                                    Regler.aDatentraegerabbild[bitPosAdd] = (byte)(Regler.aDatentraegerabbild[bitPosAdd] & ~nBitMask);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (anzBitsholder << usBitPosition));
                                    Regler.aDatentraegerabbild[bitPosAdd] = (byte)(Regler.aDatentraegerabbild[bitPosAdd] | (anzBitsholder2 << usBitPosition));
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (unitPosOffset == 1)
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
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                uint usData = Convert.ToUInt16(a_data.intValue);
                                byte[] usByte = BitConverter.GetBytes(usData);
                                Array.Copy(usByte, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                // Same mapping as the full pass, inverse of the decoder; results
                                // outside 0 to 255 throw and are swallowed, leaving the byte
                                // unchanged.
                                Int32 nDecimal = Convert.ToInt16(a_data.intValue);
                                nDecimal = (-30 <= nDecimal && nDecimal <= 204) ? (nDecimal + 30) : (nDecimal + 285);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nDecimal);
                                break;
                            case DataType.ByteRoomRef:

                                douWert = a_data.doubleValue;
                                unchecked
                                {
                                    Int32 douW = (Int32)(douWert * 2);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(douW);
                                }
                                break;
                            // Day-of-year text is converted back to month and day; a day number
                            // beyond the current year's length throws in GetDate and nothing is
                            // written.
                            case DataType.DayOfYear:
                                Int32 aggreg_count_target_2 = GetDate(a_data.Value);
                                uint usData2 = Convert.ToUInt16(aggreg_count_target_2);
                                byte[] usByte2 = BitConverter.GetBytes(usData2);
                                Array.Copy(usByte2, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                Byte[] ascTxt = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < usLength; i++) Regler.aDatentraegerabbild[dbEntry.nPos + i] = i < ascTxt.Length ? ascTxt[i] : (byte)0;
                                break;
                            case DataType.ByteArray:
                                int wertLen = a_data.Value.Length;
                                String hexText = a_data.Value;
                                for (int i = wertLen; i < usLength * 2; i++) hexText += "0";
                                for (int j = 0; j < usLength; j++) Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(hexText.Substring(j * 2, 2), 16);
                                break;
                            default:
                                break;
                        }//switch (usDataType)
                    }//if (datenOk)
                }//if (a_data.communicationItem != null)
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only a dictionary lookup by the item's SDC number, parsed as an integer; no XML is read
        /// here. A missing key throws KeyNotFoundException and a non-numeric number throws
        /// FormatException. The bare throw passes either one, with its stack trace, to the caller's
        /// catch.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY dbTXTSPPEntry = new DB_ENTRY();
            try
            {
                var key = Convert.ToInt32(stTreeItem.communicationItem);
                dbTXTSPPEntry = dbSPPTabelle[key];
                return dbTXTSPPEntry;
            }
            catch (Exception)
            {
                throw ;
            }
        }

        /// <summary>
        /// Sums the day counts of all months before nMonth in the current calendar year, then adds
        /// the day, so February counts 29 days in a leap year. Month 0 or 1 adds nothing before the
        /// day. A month above 13 makes DaysInMonth throw, which is swallowed and leaves strDatex as
        /// it was. The return value is always 0.
        /// </summary>
        static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                int nCount = 1;
                int nCopyDay = 0;
                while (nCount < nMonth)
                {
                    // DateTime.Now.Year makes the result depend on the year the import runs in;
                    // the image itself stores only month and day.
                    nCopyDay += DateTime.DaysInMonth(DateTime.Now.Year, nCount);
                    nCount++;
                }
                nCopyDay += nDay;
                strDatex = nCopyDay.ToString();
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear for the current year: months are added until the running total
        /// reaches the day number, and the remainder is the day in that month. Trace for 69 in a
        /// non-leap year: 31 &lt; 69, 59 &lt; 69, 90 &gt;= 69, so month 3 and day 69 - 59 = 10,
        /// giving (3 &lt;&lt; 8) + 10 = 778. Input above the year's length reaches month 13, where
        /// DaysInMonth throws to the caller.
        /// </summary>
        static Int32 GetDate(string strDatum)
        {

            // Non-numeric text throws here; zero or a negative number stops in January with that
            // number as the day.
            var unDate = Convert.ToInt32(strDatum);
            int nMonth = 1;
            int nDay = 0;
            int nCop = 0;
            int nCop2 = 0;

            while (true)
            {
                nCop += DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
                if (nCop >= unDate)
                {
                    break;
                }
                nMonth++;
            }

            nCop2 = nCop - DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
            nDay = unDate - nCop2;

            int retVal = (nMonth << 8) + nDay;

            return retVal;
        }

        /// <summary>
        /// Walks the item list in the order the controller structures describe, starting after
        /// "STARTREGLERABBILD", and sets directory and parameter visibility flags from the
        /// visibility tables. Apart from a few marker names it searches for, nothing is looked up:
        /// each step advances index by a fixed amount, so one extra or missing item shifts all
        /// following assignments. The CO and PA passes rethrow errors; the later passes have no
        /// catch of their own.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int[] sdcArray = new int[4] { 3241, 3264, 3249, 3250 };
            int[,] doppelteEintraege = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            int nSDCData = 0;
            int index = 0;
            int nPA = 0;
            int nCO = 0;
            int nFB = 0;
            int nPara_DE = 0;
            int nParaFB = 0;

            // A copy of the struct, but its arrays are shared with Regler, so reads see the
            // imported tables.
            Verriegelungen Verriegelung = Regler.stSichtbarkeit;

            while (a_data[index++].name != "STARTREGLERABBILD") ; //Hier vor der Schleife wird index hoch gezählt und an die Schleife weiter gegeben.

            try
            {
                // Per CO, the list holds a directory item, then an item whose name is a decimal
                // block number, then the CO's function blocks. Inside a block, CO visibility sets
                // or clears FlagVisible, while FB or parameter visibility clears or sets FlagHide;
                // the two flags are tracked independently.
                for (nCO = 0; nCO < Verriegelung.nCOAnzahl; nCO++)
                {
                    // A copy of the CO entry; its FB array is still shared with the table.
                    var stCO = Verriegelung.astCOs[nCO];                                                        // stCO ist eine Struktur Variable, in der CO abgespeichert wird.

                    if (stCO.bSichtbar == 1)                                                                    // Checkt ob CO sichtbar ist. 1 = sichtbar, 0 = unsichtbar.
                    {
                        // Directories carry TDirectoryFlags, a separate flag set from the
                        // parameter flags used for the items below.
                        a_data[index].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[index].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    index++;
                    // A non-numeric name throws FormatException, which aborts the CO pass through
                    // the catch below.
                    nPara_DE = Convert.ToInt32(a_data[index].name);                                             // Alle Parameter, die im Reglerabbild sind, besitzen einen Index (ID) im Programm. 
                    index++;

                    for (nFB = 0; nFB < stCO.nFBAnzahl; nFB++)
                    {
                        if (stCO.bSichtbar == 1)  //  Checkt ob CO sichtbar ist (Soll, wenn 1).
                        {
                            a_data[index].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }

                        // Only the first nFBAnzahl of the 48 FB slots are read.
                        var stFB = stCO.astFBs[nFB];                                                            // stFB ist eine Struktur Variable, in der FB abgespeichert wird.

                        if (stFB.bSichtbar == 1)  //  Checkt ob FB sichtbar ist (Soll, wenn 1).
                        {
                            a_data[index].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[index].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        // Steps over the FB item and the one after it to reach the FB's first
                        // parameter.
                        index += 2;

                        // An FB with no declared parameters hides every item up to the
                        // "FBPARAMETERENDE" marker, whatever their number, then steps past the
                        // marker.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[index].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1)  //  Checkt ob CO sichtbar ist (Soll, wenn 1).
                                {
                                    a_data[index].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                // Every item in such a block is hidden regardless of the table;
                                // the post-increment moves on to the next item.
                                a_data[index++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            index++;
                        }
                        else
                        {
                            // Otherwise exactly nFBParameterAnzahl items are flagged, and one
                            // trailing item is skipped by the increment at the end of this branch.
                            // A count that differs from the number of items in the list misaligns
                            // everything after it.
                            for (nParaFB = 0; nParaFB < stFB.nFBParameterAnzahl; nParaFB++) //stFB.nFBParameterAnzahl ist Anzahl der FBParameter.
                            {
                                if (stCO.bSichtbar == 1)  //  Checkt ob CO sichtbar ist (Soll, wenn 1).
                                {
                                    a_data[index].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                if (stFB.aFBParameterSichtbar[nParaFB] == 1)// Checkt ob FB-Parameter sichtbar ist (Soll, wenn 1).
                                {
                                    a_data[index].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    // For block 4, FB 12, hidden parameters whose id is one of the
                                    // listed values also lose FlagVisible. The item here must be
                                    // an IBaseParameter, because its id is read through that cast.
                                    if (nPara_DE == 4 && nFB == 12 && new List<int> { 635, 636, 637, 638, 639, 640, 641,
                                                                                670, 671, 672, 673}.Contains((a_data[index] as IBaseParameter).id))

                                    {
                                        a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    }
                                    a_data[index].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                index++;
                            }

                            // For block 9, FB 19 with exactly 4 parameters, five more items
                            // follow. They are hidden and made invisible regardless of the tables,
                            // and any with a range or limit flag is reset to its default with
                            // those flags cleared.
                            if (nFB == 19 && stFB.nFBParameterAnzahl == 4 && nPara_DE == 9)
                            {

                                for (int ABFB = 0; ABFB < 5; ABFB++)
                                {
                                    a_data[index].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    if (((int)a_data[index].parameterFlags & (int)(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[index].Value = a_data[index].defaultValue;
                                        a_data[index].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                    }
                                    index++;
                                }
                            }
                            index++;
                        }
                    }//for FB
                }//for CO
            }

            catch (Exception ex)
            {
                Exception eValue = ex;
                throw eValue;
            }

            try
            {
                // Per PA, the list holds a directory item, then an item whose name is a decimal
                // block number, then the PA's parameters. A parameter is shown only when both the
                // PA byte and its own byte are 1; otherwise it is hidden and made invisible.
                for (nPA = 0; nPA < Verriegelung.nPAAnzahl; nPA++)
                {
                    var stPA = Verriegelung.astPAs[nPA];                                                        // stPA ist eine Struktur Variable, in der PA abgespeichert wird.

                    if (stPA.bSichtbar == 1)  //  Checkt ob PA sichtbar ist (Soll, wenn 1).
                    {
                        a_data[index].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[index].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    index++;
                    // Same decimal block number item as in the CO pass; a parse failure aborts the
                    // PA pass.
                    nPara_DE = Convert.ToInt32(a_data[index].name);

                    // Block 5 keeps its directory visible even when its PA byte is 0.
                    if (nPara_DE == 5)
                    {
                        a_data[index - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    index++;

                    for (nParaFB = 0; nParaFB < stPA.nParameterAnzahl; nParaFB++)
                    {
                        if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[nParaFB] == 1)
                        {
                            a_data[index].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[index].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[index].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;

                            //Wenn der Parameter versteckt im dashboard ist, wird die Fehlermeldung mit dem neuen Default wert überschrieben (Autorisierungscode)
                            TParameterFlags auszuschlissendeFlags = (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit) & ~TParameterFlags.FlagRangeError;
                            // Items named "PAPARAMETERDUMMY" skip the SDC check. Any other hidden
                            // item must carry a numeric SDC number, or Int32.Parse throws and
                            // aborts the PA pass through the catch below.
                            if (a_data[index].name != "PAPARAMETERDUMMY")
                            {
                                nSDCData = Int32.Parse(a_data[index].communicationItem);                            //function to get the SDC int value

                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (nSDCData == aDoppelteSDCEintraegeMitAndererRange[i]) // checkt ob Parameter DE Eintrag doppelt ist, wenn ja, dann soll der Par. nicht schreibbar sein.
                                    {
                                        //Wenn hier vorher Hidden gesetzt wird, kann des es geschehen, dass es wegen der Errorflags CHKsum rechnet -> hier wird Hidden rausgenommen
                                        a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;

                                        // A hidden paired parameter with a range error is reset:
                                        // its limit and range flags are cleared, its Value is set
                                        // to the default, and that default is clamped into
                                        // minValue..maxValue. A default of 0 with a minimum of 1
                                        // therefore ends up as 1. double.Parse follows the current
                                        // culture.
                                        if ((a_data[index].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[index].parameterFlags &= ~auszuschlissendeFlags;
                                            a_data[index].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[index].Value = a_data[index].defaultValue;
                                            if (double.Parse(a_data[index].Value) < a_data[index].minValue)
                                                a_data[index].doubleValue = a_data[index].minValue;
                                            else if (double.Parse(a_data[index].Value) > a_data[index].maxValue)
                                                a_data[index].doubleValue = a_data[index].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                Exception eValue = ex;
                throw eValue;
            }

            // Each time program takes the next item, from the current position on, whose runtime
            // type name contains "DIRECTORYTABLE", and that directory's visibility follows
            // aSichtbar. Stepping past it makes the next search find the following table. If none
            // remains, the list indexer fails, and nothing here catches that.
            var visZp = Regler.stSichtbarkeit.stZPs.aSichtbar;

            for (nPA = 0; nPA < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nPA++)
            {
                //Hier wird sichergestellt das die Indexierung in a_data auch passt zuerst wird geschaut wo die Action Directory liegen und ab da wird in den if loop gegangen wo die entsprechende Tabelle auch dran hängt.

                while (!a_data[index].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    index++;
                }

                if (visZp[nPA] == 1)
                {
                    a_data[index].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[index].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                index++;
            }

            var visHb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // Moves to the "HANDBETRIEBANFANG" marker, then to the first manual-mode item after
            // it.
            while (a_data[index].name != "HANDBETRIEBANFANG")
            {
                index++;
            }

            index++;

            // Loops nAnzahlItems - 1 times, so with 5 items only aSichtbar[0] to aSichtbar[3] are
            // applied to four consecutive items. A count of 0 or 1 runs no iterations.
            for (nPA = 0; nPA < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nPA++)
            {
                if (visHb[nPA] == 1)
                {
                    a_data[index].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[index].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                index++;
            }

            //Hier beginnt der Teil der den ModType Ansatz nutzt um auf die Parameter in der Devicemaintable zuzugreifen

            if (index >= a_data.Count) return;

            // Unlike the earlier searches, this one checks the list end and returns quietly when
            // "ANFANGWMZCONVERSION" is absent.
            while (a_data[index].name != "ANFANGWMZCONVERSION")
            {
                index++;
                if (index >= a_data.Count) return;
            }

            // The seven items after the marker hold switches read through intValue, where 0 means
            // off. The items at offsets 8 to 11, 12 to 15 and 16 to 19 form three groups of four
            // parameters handled below.
            var visGewichtsModul = a_data[index + 1].intValue;
            var gewicht1Sichtbar = true;
            if (visGewichtsModul == 0) gewicht1Sichtbar = false;

            var visBdanfang2 = a_data[index + 2].intValue;
            var bdanfang2Sichtbar = true;
            if (visBdanfang2 == 0) bdanfang2Sichtbar = false;

            var visBdanfang3 = a_data[index + 3].intValue;
            var bdanfang3Sichtbar = true;
            if (visBdanfang3 == 0) bdanfang3Sichtbar = false;

            var visBdanfang4 = a_data[index + 4].intValue;
            var bdanfang4Sichtbar = true;
            if (visBdanfang4 == 0) bdanfang4Sichtbar = false;

            var visBdende2 = a_data[index + 5].intValue;
            var bdende2Sichtbar = true;
            if (visBdende2 == 0) bdende2Sichtbar = false;

            var visBdende3 = a_data[index + 6].intValue;
            var bdende3Sichtbar = true;
            if (visBdende3 == 0) bdende3Sichtbar = false;

            var visBdende4 = a_data[index + 7].intValue;
            var bdende4Sichtbar = true;
            if (visBdende4 == 0) bdende4Sichtbar = false;

            // The groups at offsets 12 and 16 start hidden and invisible; the group at offset 8
            // keeps its current flags.
            for (int i = 0; i < 4; i++)
            {
                a_data[index + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[index + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[index + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[index + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            if (gewicht1Sichtbar && bdanfang3Sichtbar && (bdende3Sichtbar == false))
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[index + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[index + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[index + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[index + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // With this condition, the group at offset 12 takes over the flags of the group at
            // offset 8, which is then hidden, and the group at offset 16 stays hidden.
            if (gewicht1Sichtbar && bdanfang2Sichtbar && (bdende2Sichtbar == false))       //checkt ob gewicht1Sichtbar == true, Bedienebene2 Anfang an und Bedienebene2 Ende aus ist.
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[index + 12 + i].parameterFlags = a_data[index + 8 + i].parameterFlags;

                    a_data[index + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[index + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[index + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[index + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // Runs after the block above. When both conditions hold, it copies the offset-8 flags
            // after they have already been set hidden there, so all three groups end up hidden.
            // Otherwise, the offset-16 group takes over the offset-8 flags and the other two
            // groups are hidden.
            if (gewicht1Sichtbar && bdanfang4Sichtbar && (bdende4Sichtbar == false))       //checkt ob gewicht1Sichtbar == true, Bedienebene4 Anfang an und Bedienebene4 Ende aus ist.
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[index + 12 + 4 + i].parameterFlags = a_data[index + 8 + i].parameterFlags;

                    a_data[index + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[index + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[index + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[index + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }

        /// <summary>
        /// For FB parameters whose SDC number is 117, 118 or 119, clears the range-error and limit
        /// flags when bit 0 of the flags value is set. A non-numeric SDC number or an index outside
        /// the list is swallowed and changes nothing.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int nSDCData = Int32.Parse(a_data[ni].communicationItem);
                TParameterFlags auszuschlissendeFlags = (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit) & ~TParameterFlags.FlagRangeError;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nSDCData == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if (((int)a_data[ni].parameterFlags & 0x0001) == 1)
                        {
                            a_data[ni].parameterFlags &= ~auszuschlissendeFlags;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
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
