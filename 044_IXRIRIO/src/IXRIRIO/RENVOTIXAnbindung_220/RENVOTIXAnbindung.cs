/*
 * Converts parameter data in both directions between a list of tree items and the flat byte image
 * in Reglerabbild.aDatentraegerabbild, using DB_ENTRY records that give each communication item a
 * byte position, a numeric type code and a subtype. Reading runs through ReglerdatenImportieren:
 * ParameterWerteAuslesen decodes bytes into each item's Value string, then VerriegelungenAuslesen
 * walks the list by position and sets visibility and hide flags from the packed structs in
 * stSichtbarkeit. Writing starts in ReglerAbbildGenerieren or AltesReglerAbbildGenerieren, which
 * prefill the image with 255 and zero the bytes used for packed bit flags. They then encode values
 * from the current tree items or from an older ParameterEntry list, with encoders that mirror the
 * decoder. GetDate and SetDayOfYear convert between day-of-year numbers and month/day words.
 * Shared state is limited to static lookup arrays and lists; everything else lives in the caller's
 * image arrays and items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;

using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using static TrovisDllGemeinsameKlassen.CommonFunctions; 

namespace IXRIRIO.RENVOTIXAnbindung_220
{
    /// <summary>
    /// Every method works on the caller's tree items and on the arrays inside the Reglerabbild
    /// passed in. Reglerabbild is a struct and is copied on each call, but the copy refers to the
    /// same aDatentraegerabbild and nested arrays, so writes through it reach the caller.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// With Pack = 1 the fields follow each other without padding: the flag byte at offset 0,
        /// the count at 1 and the 60 per-parameter bytes at 5, 65 bytes in total.
        /// VerriegelungenAuslesen treats a value of 1 in bSichtbar or in an array slot as set and
        /// any other value as not set, and reads only the first nParameterAnzahl slots.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;
            public Int32 nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count parameter is a byte widened into the Int32 field, so this constructor can
            /// only set counts up to 255. The array is created at the declared SizeConst of 60; a
            /// default(PAStruct) has a null array instead.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        };

        /// <summary>
        /// Packed to 35 bytes: the flag byte, the Int32 count at offset 1 and 30 per-parameter
        /// bytes at offset 5. In VerriegelungenAuslesen a count of 0 hides every item up to the
        /// FBPARAMETERENDE marker; otherwise the first nFBParameterAnzahl bytes decide each item's
        /// hide flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public Int32 nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;
            public FBStruct(byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        };

        /// <summary>
        /// Packed to 845 bytes: the flag byte, the Int32 count and 24 embedded FBStruct records of
        /// 35 bytes each. In VerriegelungenAuslesen bSichtbar drives the directory item's
        /// visibility and the FlagVisible bit of every FB and FB parameter item below it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public Int32 nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public FBStruct[] astFBs;
            /// <summary>
            /// Fills all 24 slots with constructed FBStruct values so every nested byte array
            /// exists. A plain array allocation would leave default entries whose arrays are null.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[24];
                for (int i = 0; i < 24; i++)
                {
                    astFBs[i] = new FBStruct(0,0);
                }
            }
        };

        /// <summary>
        /// Packed to 14 bytes: an Int32 count followed by 10 flag bytes, one per time program
        /// directory in list order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public Int32 nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;
            public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        };

        /// <summary>
        /// Packed to 54 bytes: an Int32 count followed by 50 flag bytes, one per item after the
        /// HANDBETRIEBANFANG marker. These flags only set or clear FlagVisible.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public Int32 nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;
            public HandbetriebStruct(Int32 nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        };

        /// <summary>
        /// Packed to 9176 bytes: a count plus 10 COStruct records (4 + 8450), a count plus 10
        /// PAStruct records (4 + 650), then the 14-byte time program block and the 54-byte
        /// Handbetrieb block. Only the first nCOAnzahl and nPAAnzahl records are read, in order, so
        /// their sequence must match the order of sections in the tree item list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            public Int32 nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            public Int32 nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;
            /// <summary>
            /// Allocates every nested array down to FBStruct level, so the whole struct can be
            /// filled in place without null arrays.
            /// </summary>
            public Verriegelungen(Int32 nCOAnzahlPar = 0, Int32 nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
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
        };

        /// <summary>
        /// Pairs the raw image bytes with the visibility block; the byte array comes first because
        /// of the sequential layout. All image offsets used in this class, such as DB_ENTRY.nPos
        /// and the fixed bit-flag bytes, index into aDatentraegerabbild.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;

            public Verriegelungen stSichtbarkeit;
            /// <summary>
            /// The parameter only gives the allocations an explicit constructor to run in; its
            /// value is ignored.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
            }
        };

        /// <summary>
        /// Used only by ParameterWerteInAltesReglerabbildKopieren. Each id in the first list gets a
        /// "&amp;" prefix and then marks edited entries whose communicationItem is left out of the
        /// second pass. The first pass skips the ids in the second list entirely, so they get no
        /// bits, no bytes and no place in the edited list.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111" ,"131", "132"};
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15","16","17" };

        /// <summary>
        /// Communication items that occur more than once in the tree item list.
        /// ParameterWerteInReglerabbildKopieren writes only the second and later occurrences that
        /// carry a hide or visible flag. VerriegelungenAuslesen resets range errors on hidden PA
        /// parameters with these ids.
        /// </summary>
        static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3050, 3051, 3100, 3101 };



        // Lookup-Table zur kompakten hex->ascii Konvertierung
        private static readonly char[] HEX_TABLE = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};


        /// <summary>
        /// Decoding must come first. The range-error reset in VerriegelungenAuslesen puts the
        /// default back into Value, and a later decode would overwrite that default again.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }


        /// <summary>
        /// Builds a fresh image from the current tree items. Regler is a struct copy here, but
        /// aDatentraegerabbild is a shared array reference, so every write below lands in the
        /// caller's image. a_data needs at least one item, because the database, the protocol table
        /// and parameter 130 are reached through a_data[0].
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            // Every byte starts as 255, so positions that no item maps to end up as 0xFF in the
            // image.
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;
            }

            // Bytes 4 to 24 and 323 to 328 start at 0 instead. The bit-flag ranges in
            // ParameterWerteInAltesReglerabbildKopieren OR their bits into bytes 4 to 24 and 323
            // to 325, and OR can only set bits, so a start value of 255 would leave every flag
            // set. BitsInByte writes likewise keep neighbouring bits, which therefore read as 0
            // when no item sets them.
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

            // The XML file name comes from the SDC protocol table's communication parameters. When
            // DatabaseFilename is null, DatabaseFile plus ".xml" is used, so a DatabaseFile value
            // of "abc" gives "abc.xml".
            IBaseSdcTable validSdcProtocol = a_data[0].database.currentMainTable.currentSdcProtocolTable;
	        string DatabaseFilename = validSdcProtocol.getCommunicationParameterValue("DatabaseFilename");
            if (DatabaseFilename == null)
		        {
                    DatabaseFilename = validSdcProtocol.getCommunicationParameterValue("DatabaseFile") + ".xml";
		        }
            // Topic selects the Geraeteliste entry in the XML file whose table holds the station
            // address position.
            string Topic = validSdcProtocol.getCommunicationParameterValue("Topic");



            XmlDocument xmldoc = new System.Xml.XmlDocument();
            // The path is ModuleDirectory + "\..\" + file name, so the file is looked up in the
            // parent folder of the module directory. Load failures are not caught here and end the
            // whole call before any value is copied.
            xmldoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + DatabaseFilename);
            XmlNode rootNode = xmldoc.DocumentElement;
            // Two lookups. First, the Geraeteliste with a matching Topic child gives, through its
            // Tabelle child, the name of an element. Then the element of that name with ID 130
            // gives the byte offset in its Position child. A missing node makes SelectSingleNode
            // return null, and the chained call after it throws.
            XmlNode TabellenNamenNode = rootNode.SelectSingleNode("descendant::Geraeteliste[Topic='" + Topic  + "']").SelectSingleNode("./Tabelle");
            string strPosition = rootNode.SelectSingleNode("descendant::" + TabellenNamenNode.InnerXml + "[ID='130']").SelectSingleNode( "./Position").InnerXml;
            // Position must be a plain integer; it is used directly as the byte index of the
            // address.
            int nPos = int.Parse( strPosition);
            // Parameter 130's integer value must fit 0..65535, otherwise Convert.ToUInt16 throws.
            // GetBytes gives the host byte order, little-endian on common hardware, so 300 becomes
            // 0x2C at nPos and 0x01 at nPos + 1.
            UInt16 nStationsadresse = System.Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
            byte[] str = System.BitConverter.GetBytes(nStationsadresse);
            System.Array.Copy(str, 0, Regler.aDatentraegerabbild, nPos, 2);


            // Parameter values are encoded after the address, so an item whose DB entry points at
            // the same two bytes would overwrite it.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Uses the same prefill as ReglerAbbildGenerieren but writes no station address. The
        /// values come from the old ParameterEntry list and are looked up in a table keyed by
        /// communication item string instead of integer.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;
            }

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

            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes the image into item values. For every IBaseParameter with a communication item,
        /// the DB entry gives the byte offset nPos, the type code strType and the subtype, and the
        /// decoded result is stored as a string in Value. Any exception for an item, such as a
        /// missing table key or an unparsable subtype, is caught, and that item keeps its previous
        /// Value.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY stDBEntry = new DB_ENTRY();

            int i = 0;
            while ( i < a_data.Count )
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            stDBEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            // strType is a numeric code cast straight to DataType; codes without a
                            // case below leave the item unchanged.
                            DataType nDatentyp = (DataType)Int32.Parse(stDBEntry.strType);

                            int nStringLength = 0; // Stringlänge ermitteln -> kommt nach strSubType
                            int nWert_pos = 0;
                            int nLength = 0;
                            int nPosition = 0;
                            int nPosition_vorne = 0;
                            int nPosition_hinten = 0;
                            double dWert = 0;
                            int nGueltigkeitsbitLenge = 99999;

                            // The subtype's meaning depends on the type: a byte count for Text and
                            // ByteArray, a selector for ByteWMZ1ModeOrTariff, "bit,offset" for
                            // ErrMsgCodeFrom2Reg and a bit number otherwise. An empty subtype
                            // leaves all these values at 0, which gives mask 0 for the bit types.
                            if (stDBEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nStringLength = Int32.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nWert_pos = Int32.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // For "3,120" the comma is at index 1. The validity word then
                                    // starts at byte 120, the bit is 3 and the mask is 1 << 3 = 8.
                                    nPosition_hinten = stDBEntry.strSubType.IndexOf(',');
                                    nGueltigkeitsbitLenge = Int32.Parse(stDBEntry.strSubType.Substring(nPosition_hinten + 1));
                                    nPosition_vorne = Int32.Parse(stDBEntry.strSubType.Substring(0, nPosition_hinten));
                                    nLength = 1 << nPosition_vorne;
                                }
                                else
                                {
                                    // For subtype "10" the mask is 1 << 10 = 0x400, which falls in
                                    // the second byte of the 16-bit word read below.
                                    nPosition_vorne = Int32.Parse(stDBEntry.strSubType); // Bitposition
                                    nLength = 1 << nPosition_vorne;
                                }
                            }

                            int nWert = 0;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    ITreeItem stTreeitem = a_data[i];
                                    // Raw byte with no offset applied for either type, so 0xC8
                                    // gives "200".
                                    int nDatenbyte = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                    stTreeitem.Value = nDatenbyte.ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // Reads a little-endian 16-bit word at nPos, so bits 8 to 15
                                    // live in byte nPos + 1. For bytes 0x00, 0x04 and bit 10 the
                                    // result is (0x0400 & 0x400) >> 10 = 1. The word read needs
                                    // nPos + 1 inside the array, even for bits 0 to 7.
                                    nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stDBEntry.nPos) & nLength) >> nPosition_vorne;
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nWert = 0;
                                    // Three states. The data bit comes from the word at nPos, and
                                    // the validity bit from the same bit position in the word at
                                    // the subtype's second number. Validity 0 gives 2 whatever the
                                    // data bit is; otherwise the data bit gives 0 or 1. For bit 3,
                                    // data word 0x0008 and validity word 0x0000, the result is 2.
                                    int nDatenwert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stDBEntry.nPos) & nLength) >> nPosition_vorne;
                                    int nGueltigkeitsbit = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nGueltigkeitsbitLenge) & nLength) >> nPosition_vorne;
                                    if (nGueltigkeitsbit == 0)
                                        nWert = 2;
                                    else nWert = nDatenwert;
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 returns the low seven bits; any other selector
                                    // returns bit 7 unshifted, as 0 or 128. Byte 0x85 gives 5 with
                                    // selector 1 and 128 otherwise.
                                    if (nWert_pos == 1)
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x80).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Unsigned little-endian word, so bytes 0x2C, 0x01 give 300.
                                    // It is stored as an int, so values above 32767 stay positive.
                                    nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDBEntry.nPos);
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    // Bytes 0 to 234 are shifted down by 30 (20 becomes -10, 234
                                    // becomes 204). Bytes 235 to 255 are shifted down by 285 (240
                                    // becomes -45). Together they cover -50 to 204.
                                    nWert = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                    if (0 <= nWert && nWert <= 234)
                                    {
                                        nWert = nWert - 30;
                                    }
                                    else nWert = nWert - 285;
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half steps, so byte 41 gives 20.5. ToString here uses the
                                    // current culture, so the decimal separator can be a comma.
                                    dWert = Regler.aDatentraegerabbild[stDBEntry.nPos] / 2.0;
                                    a_data[i].Value = dWert.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The word holds the month in its high byte (nPos + 1) and the
                                    // day in its low byte (nPos). Bytes 0x01, 0x03 at nPos and
                                    // nPos + 1 mean March 1 and become "60" in a common year.
                                    nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stDBEntry.nPos);
                                    string StrWert = "";
                                    SetDayOfYear((nWert >> 8) & 0xFF, nWert & 0xFF, ref StrWert);
                                    a_data[i].Value = StrWert;
                                    break;
                                case DataType.Text:
                                    // Fixed-length ASCII field. Trim removes NUL padding from both
                                    // ends, so "AB" followed by NULs gives "AB".
                                    string strDummy = (System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stDBEntry.nPos, nStringLength)).Trim('\0');
                                    a_data[i].Value = strDummy;
                                    break;
                                case DataType.ByteArray:
                                	// Each byte becomes two uppercase hex digits through
                                	// HEX_TABLE, high nibble first, so 0x0A, 0xFF give "0AFF".
                                	StringBuilder sb = new StringBuilder(nStringLength * 2);
                                    for (int j = 0; j < nStringLength; j++)
						            {
						                byte b = Regler.aDatentraegerabbild[j+stDBEntry.nPos];
						                sb.Append(HEX_TABLE[(b >> 4) & 0x0F]);
						                sb.Append(HEX_TABLE[b & 0x0F]);
						            }
                                    a_data[i].Value = sb.ToString();
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                i++;
            }
        }

        /// <summary>
        /// Encodes every IBaseParameter with a communication item into the image, the reverse of
        /// ParameterWerteAuslesen, with extra rules for ids in
        /// aDoppelteSDCEintraegeMitAndererRange. Exceptions are caught per item and the item is
        /// skipped, so its bytes keep whatever they held, for example when Convert.ToByte meets a
        /// value above 255.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            // One row per duplicate id: column 0 marks that a flagged occurrence has been seen,
            // and column 1 stores its list index. The table is local, so each call starts fresh.
            int[,] szDoppelteSDCEintraegeMitAndererRangeFlags = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            int i = 0;
            while (i < a_data.Count)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stDBEntry = new DB_ENTRY();
                            stDBEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            // A non-numeric communication item throws here, and the catch below
                            // skips the item.
                            Int32 nCommItem = Int32.Parse(a_data[i].communicationItem);
                            DataType nDatentyp = (DataType)Int32.Parse(stDBEntry.strType);

                            int nStringLength = 0; // Stringlänge ermitteln -> kommt nach strSubType
                            int nWertPos = 0;
                            int nPosition = 0;
                            int nPositionVorne = 0;
                            int nPositionHinten = 0;
                            int dummy = 0;
                            double dWert = 0.0;
                            int nGueltigkeitsbitLenge = 99999;
                            if (stDBEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nStringLength = Int32.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nWertPos = Int32.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nPositionHinten = stDBEntry.strSubType.IndexOf(',');
                                    nGueltigkeitsbitLenge = Int32.Parse(stDBEntry.strSubType.Substring(nPositionHinten + 1));
                                    nPositionVorne = Int32.Parse(stDBEntry.strSubType.Substring(0, nPositionHinten));
                                    dummy = 1 << nPositionVorne;
                                }
                                else
                                {
                                    nPositionVorne = Int32.Parse(stDBEntry.strSubType); // Bitposition
                                    dummy = 1 << nPositionVorne;
                                }
                            }

                            bool bCopy = true;

                            byte nWert = 0;

                            // Duplicate handling applies only to items with FlagHide or
                            // FlagVisible set; other items are written directly and not recorded.
                            // The first flagged occurrence of a duplicate id is not written, only
                            // remembered. Each later one is written, and if its value still equals
                            // its own default while differing from the first, it takes the first
                            // occurrence's value. For example, first 5 and second 0 with default 0
                            // make the second 5, and 5 is written. A flagged id seen only once
                            // writes nothing.
                            if ((((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagHide) == (int)TParameterFlags.FlagHide) ||
                                (((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagVisible) == (int)TParameterFlags.FlagVisible))
                            {
                                for (int z = 0; z < aDoppelteSDCEintraegeMitAndererRange.Length; z++)
                                {
                                    if (nCommItem == aDoppelteSDCEintraegeMitAndererRange[z])
                                    {
                                        bCopy = false;
                                        if (szDoppelteSDCEintraegeMitAndererRangeFlags[z, 0] == 0)
                                        {
                                            szDoppelteSDCEintraegeMitAndererRangeFlags[z, 0] = 1;
                                            szDoppelteSDCEintraegeMitAndererRangeFlags[z, 1] = i;
                                        }
                                        else
                                        {
                                            bCopy = true;
                                            if (a_data[i].intValue == a_data[szDoppelteSDCEintraegeMitAndererRangeFlags[z, 1]].intValue)
                                            {
                                                // alles ok
                                            }
                                            else if (a_data[i].intValue == System.Convert.ToInt32(a_data[i].defaultValue))
                                            {
                                                // This changes the tree item itself, not only the
                                                // image byte.
                                                a_data[i].intValue = a_data[szDoppelteSDCEintraegeMitAndererRangeFlags[z, 1]].intValue;
                                            }
                                            else
                                            {
                                                // alles ok
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                            if (bCopy)
                            {
                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // Convert.ToByte throws for values outside 0..255, which
                                        // skips the item.
                                        nWert = System.Convert.ToByte(a_data[i].intValue);
                                        Regler.aDatentraegerabbild[stDBEntry.nPos] = nWert;
                                        break;
                                    case DataType.BitsInByte:
                                        // Bit positions above 7 need a read-modify-write of the
                                        // 16-bit word, so the bit lands in byte nPos + 1. For bit
                                        // 10, value 1 and bytes 0x00, 0x00, the word becomes
                                        // 0x0400: nPos stays 0x00 and nPos + 1 becomes 0x04.
                                        if (nPositionVorne > 7)
                                        {
                                            Int32 nWordDatenByte = 0;
                                            nWert = System.Convert.ToByte(a_data[i].intValue);
                                            nWordDatenByte = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                            nWordDatenByte += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);

                                            nWordDatenByte &= ~dummy;
                                            nWordDatenByte |= (nWert << nPositionVorne);

                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(nWordDatenByte);
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nWordDatenByte >> 8);
                                        }
                                        else
                                        {
                                            // Bits 0 to 7 touch only byte nPos: the mask bit is
                                            // cleared first, then the shifted value is ORed in.
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & ~(dummy));
                                            nWert = System.Convert.ToByte(a_data[i].intValue);
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | (nWert << nPositionVorne));
                                        }
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        Int32 nTriBoolWertVorne = 0;
                                        Int32 nTriBoolWertHinten = 0;
                                        // This is the inverse of the reader's three states. Value
                                        // 2 writes data 0 and validity 0, 1 writes 1 and 1, and 0
                                        // writes 0 and 1. Any other value leaves both bits at 0,
                                        // the same as 2, and values above 255 throw in
                                        // Convert.ToByte.
                                        if (System.Convert.ToByte(a_data[i].intValue) == 2)
                                        {
                                            nTriBoolWertVorne = 0;
                                            nTriBoolWertHinten = 0;
                                        }
                                        if (System.Convert.ToByte(a_data[i].intValue) == 1)
                                        {
                                            nTriBoolWertVorne = 1;
                                            nTriBoolWertHinten = 1;
                                        }
                                        if (System.Convert.ToByte(a_data[i].intValue) == 0)
                                        {
                                            nTriBoolWertVorne = 0;
                                            nTriBoolWertHinten = 1;
                                        }

                                        // Both words use the same bit position. For bits above 7
                                        // each word is read and written as two bytes, low byte
                                        // first, as in BitsInByte.
                                        if (nPositionVorne > 7)
                                        {
                                            Int32 nTriBoolDatenByte = 0;
                                            nTriBoolDatenByte = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                            nTriBoolDatenByte += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);
                                            Int32 nTriBoolDatenByteHinten = 0;
                                            nTriBoolDatenByteHinten = Regler.aDatentraegerabbild[nGueltigkeitsbitLenge];
                                            nTriBoolDatenByteHinten += (Regler.aDatentraegerabbild[nGueltigkeitsbitLenge + 1] << 8);

                                            nTriBoolDatenByte &= ~dummy;
                                            nTriBoolDatenByteHinten &= ~dummy;

                                            nTriBoolDatenByte |= (nTriBoolWertVorne << nPositionVorne);
                                            nTriBoolDatenByteHinten |= (nTriBoolWertHinten << nPositionVorne);

                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(nTriBoolDatenByte);
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nTriBoolDatenByte >> 8);
                                            Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] = (byte)(nTriBoolDatenByteHinten);
                                            Regler.aDatentraegerabbild[nGueltigkeitsbitLenge + 1] = (byte)(nTriBoolDatenByteHinten >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & ~(dummy));
                                            Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] = (byte)(Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] & ~(dummy));
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | (nTriBoolWertVorne << nPositionVorne));
                                            Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] = (byte)(Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] | (nTriBoolWertHinten << nPositionVorne));
                                        }
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:

                                        // Selector 1 keeps bit 7 and ORs the value into the low
                                        // bits. Any other selector keeps the low seven bits and
                                        // ORs the value in, so the 128 that ParameterWerteAuslesen
                                        // reads back restores bit 7.
                                        if (nWertPos == 1)
                                        {
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | System.Convert.ToByte(a_data[i].intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x7F);
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | System.Convert.ToByte(a_data[i].intValue));
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // ToUInt16 limits the value to 0..65535. GetBytes of the
                                        // Int32 gives four bytes, and only the first two, the low
                                        // word in little-endian order, are copied.
                                        Int32 nWordWert = System.Convert.ToUInt16(a_data[i].intValue);
                                        byte[] str = BitConverter.GetBytes(nWordWert);
                                        System.Array.Copy(str, 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                        break;
                                    case DataType.ByteTemp:
                                        // Inverse of the reader's mapping: -10 gives 20 and -45
                                        // gives 240. Values above 204 take the second branch and
                                        // exceed 255, so Convert.ToByte throws and the item is
                                        // skipped.
                                        Int16 nIn16 = System.Convert.ToInt16(a_data[i].intValue);
                                        if (-30 <= nIn16 && nIn16 <= 204)
                                        {
                                            nWert = System.Convert.ToByte(nIn16 + 30);
                                        }
                                        else nWert = System.Convert.ToByte(nIn16 + 285);
                                        Regler.aDatentraegerabbild[stDBEntry.nPos] = nWert;
                                        break;
                                    case DataType.ByteRoomRef:
                                        dWert = a_data[i].doubleValue;
                                        // Doubles the value and truncates toward zero, so 20.5
                                        // gives 41 and 20.7 also gives 41. Values of 128 or more
                                        // double past 255 and throw.
                                        Int32 nZeroOneWert = (Int32)(dWert * 2);
                                        Regler.aDatentraegerabbild[stDBEntry.nPos] = System.Convert.ToByte(nZeroOneWert);
                                        break;
                                    case DataType.DayOfYear:
                                        // GetDate turns the day-of-year string into (month << 8) +
                                        // day. The two low bytes put the day at nPos and the month
                                        // at nPos + 1, so "60" in a common year gives 0x01, 0x03.
                                        Int32 nDay = GetDate(a_data[i].Value);
                                        System.Array.Copy(System.BitConverter.GetBytes(nDay), 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                        break;
                                    case DataType.Text:
                                        // Copies exactly nStringLength bytes: longer text is cut
                                        // and shorter text is padded with 0. Encoding.ASCII
                                        // replaces characters outside ASCII with '?'.
                                        byte[] byTempString = System.Text.Encoding.ASCII.GetBytes(a_data[i].Value);
                                        for (int z = 0; z < nStringLength; z++)
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + z] = z < byTempString.Length ? byTempString[z] : (byte)0;
                                        break;
                                    case DataType.ByteArray:
                                        string strValue;
                						// The hex string is padded on the right with '0' to two
                						// digits per byte, then parsed in pairs. For 3 bytes,
                						// "0AF" becomes "0AF000" and yields 0x0A, 0xF0, 0x00;
                						// digits beyond 2 × nStringLength are ignored. A non-hex
                						// pair throws after the earlier bytes have already been
                						// written.
                						int nLength = a_data[i].Value.Length;
						                strValue = a_data[i].Value;
                                       	for (int j = nLength; j < (nStringLength*2); j++)
						                    strValue = strValue + "0";
                                        for (int j = 0; j < nStringLength; j++)
						                    Regler.aDatentraegerabbild[stDBEntry.nPos+j] = Convert.ToByte(strValue.Substring(j*2, 2), 16);  
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                i++;
            }
        }

        /// <summary>
        /// Builds the image from the old ParameterEntry list in two passes. The first pass handles
        /// every entry: packed bit flags for fixed id ranges, otherwise an encoded value when the
        /// table entry allows offline write or read. The second pass writes the entries listed in
        /// liEditierteWerteLautDatei again, so their values win over anything the first pass put in
        /// the same bytes. In both passes the values come from the current parameter table through
        /// a_data[0], looked up by the entry's Id.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<ParameterEntry> liOhneSDC = new List<ParameterEntry>();
            List<ParameterEntry> liEditiereWerteTemp = new List<ParameterEntry>();
            int i = 0;
            while (i < Olda_data.Count)
            {
                try
                {
                    // The entry's Id must parse as an integer and index the current parameter
                    // table; otherwise the exception skips the entry.
                    string sVal = a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[i].Id)].Value;
                    string sValOriginal = sVal;
                    // Decimal values are cut to their integer part, except that a fraction
                    // beginning with .999 rounds up: "12.5" gives "12" and "12.999" gives "13".
                    // sValOriginal keeps the unchanged text for the types that need it.
                    if (sVal.Contains("."))
                    {
                        if (sVal.Contains(".999"))
                        {
                            sVal = (System.Int32.Parse(sVal.Substring(0, sVal.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            sVal = sVal.Substring(0, sVal.IndexOf("."));
                        }
                    }

                    Int32 nCommItem = Int32.Parse(Olda_data[i].Id);
                    // This pass does nothing for ids in lisInKonsistenteFlagVar.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                    }
                    else
                        if (nCommItem > 300 && nCommItem < 324)
                        {
                            // Ids 301 to 323 are packed as single bits from byte 4: nNr = id -
                            // 300, byte 4 + nNr / 8, bit nNr % 8. Id 310 gives nNr 10, byte 5, bit
                            // 2. Bit 0 of byte 4 is never addressed because nNr starts at 1. The
                            // value is ORed in, which relies on the zeroed start bytes from
                            // AltesReglerAbbildGenerieren.
                            Int32 nNr = nCommItem - 300;
                            Int32 byteOffs = 4 + (nNr / 8);
                            Int32 bitOffs = nNr % 8;
                            Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                        }
                        else
                            if (nCommItem > 400 && nCommItem < 424)
                            {
                                // The same packing applies to ids 401 to 423 from byte 7, so id
                                // 409 gives byte 8, bit 1.
                                Int32 nNr = nCommItem - 400;
                                Int32 byteOffs = 7 + (nNr / 8);
                                Int32 bitOffs = nNr % 8;
                                Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                            }
                            else
                                if (nCommItem > 600 && nCommItem < 624)
                                {
                                    // Ids 601 to 623 start at byte 10, so id 623 gives nNr 23,
                                    // byte 12, bit 7.
                                    Int32 nNr = nCommItem - 600;
                                    Int32 byteOffs = 10 + (nNr / 8);
                                    Int32 bitOffs = nNr % 8;
                                    Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                                }
                                else
                                    if (nCommItem > 700 && nCommItem < 724)
                                    {
                                        // Ids 701 to 723 start at byte 13, so id 708 gives byte
                                        // 14, bit 0.
                                        Int32 nNr = nCommItem - 700;
                                        Int32 byteOffs = 13 + (nNr / 8);
                                        Int32 bitOffs = nNr % 8;
                                        Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                                    }
                                    else
                                        if (nCommItem > 800 && nCommItem < 824)
                                        {
                                            // Ids 801 to 823 start at byte 16, so id 815 gives
                                            // byte 17, bit 7.
                                            Int32 nNr = nCommItem - 800;
                                            Int32 byteOffs = 16 + (nNr / 8);
                                            Int32 bitOffs = nNr % 8;
                                            Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                                        }
                                        else
                                            if (nCommItem > 900 && nCommItem < 924)
                                            {
                                                // Ids 901 to 923 start at byte 19, so id 902 gives
                                                // byte 19, bit 2.
                                                Int32 nNr = nCommItem - 900;
                                                Int32 byteOffs = 19 + (nNr / 8);
                                                Int32 bitOffs = nNr % 8;
                                                Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                                            }
                                            else
                                                if (nCommItem > 1000 && nCommItem < 1024)
                                                {
                                                    // Ids 1001 to 1023 start at byte 22, so the last
                                                    // one, nNr 23, reaches byte 24, bit 7, the end of
                                                    // the zeroed block.
                                                    Int32 nNr = nCommItem - 1000;
                                                    Int32 byteOffs = 22 + (nNr / 8);
                                                    Int32 bitOffs = nNr % 8;
                                                    Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                                                }
                                                else
                                                    if (nCommItem > 2412 && nCommItem < 2436)
                                                    {
                                                        // Ids 2413 to 2435 use offset 2412 and start at byte
                                                        // 323, so id 2420 gives nNr 8, byte 324, bit 0.
                                                        Int32 nNr = nCommItem - 2412;
                                                        Int32 byteOffs = 323 + (nNr / 8);
                                                        Int32 bitOffs = nNr % 8;
                                                        Regler.aDatentraegerabbild[byteOffs] |= (byte)(System.Convert.ToInt32(sVal) << bitOffs);
                                                    }
                                                    else
                                                    {
                                                        // Entries listed as edited are remembered for the
                                                        // second pass, but this pass also writes them like
                                                        // any other.
                                                        if (liEditierteWerteLautDatei.Contains(nCommItem.ToString()))
                                                        {
                                                            liEditiereWerteTemp.Add(Olda_data[i]);
                                                        }

                                                        // Non-bit entries are encoded only when their table
                                                        // entry has offline write or read set. ByteRoomRef
                                                        // and Text receive the unrounded text because they
                                                        // need the decimals or the full string.
                                                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                                                        {
                                                            DB_ENTRY stDBEntry = dbSPPTabelle[Olda_data[i].communicationItem];
                                                            if (stDBEntry.bOfflineWrite || stDBEntry.bOfflineRead)
                                                            {
                                                                string str = Olda_data[i].communicationItem;
                                                                DB_ENTRY stDBEntry2 = dbSPPTabelle[str];
                                                                DataType nDatentyp = (DataType)Int32.Parse(stDBEntry2.strType);
                                                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValOriginal : sVal, stDBEntry2, Regler, Olda_data[i]);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Entries without a table entry get no bytes; they
                                                            // are only collected in liOhneSDC.
                                                            liOhneSDC.Add(Olda_data[i]);
                                                        }
                                                    }
                }
                catch (Exception)
                {
                }
                i++;
            }

            // Builds "&10", "&11" and so on; edited entries whose communicationItem equals one of
            // these are left out of the second pass.
            List<string> li = new List<string>();
            for (int i1 = 0; i1 < lisKonsistenteFlagVar.Count; i1++)
            {
                li.Add("&" + lisKonsistenteFlagVar[i1]);
            }

            // Second pass over the edited entries, each inside its own try, so a failure skips
            // only that entry. Unlike the first pass, it writes only when bOfflineWrite is set.
            for (int i1 = 0; i1 < liEditiereWerteTemp.Count; i1++)
            {
                try
                {
                if (!li.Contains(liEditiereWerteTemp[i1].communicationItem))
                {
                    string sVal = a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEditiereWerteTemp[i1].Id)].Value;
                    string sValOriginal = sVal;
                    if (sVal.Contains("."))
                    {
                        if (sVal.Contains(".999"))
                        {
                            sVal = (System.Int32.Parse(sVal.Substring(0, sVal.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            sVal = sVal.Substring(0, sVal.IndexOf("."));
                        }
                    }
                    // When the communicationItem is a table key, it is used directly, with the
                    // same rounding of the value as in the first pass.
                    if (dbSPPTabelle.ContainsKey(liEditiereWerteTemp[i1].communicationItem))
                    {
                        DB_ENTRY stDBEntry = dbSPPTabelle[liEditiereWerteTemp[i1].communicationItem];
                        if (stDBEntry.bOfflineWrite)
                        {
                            string str = liEditiereWerteTemp[i1].communicationItem;
                            DB_ENTRY stDBEntry2 = dbSPPTabelle[str];
                            DataType nDatentyp = (DataType)Int32.Parse(stDBEntry2.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValOriginal : sVal, stDBEntry2, Regler, liEditiereWerteTemp[i1]);
                        }
                    }
                    else
                    {
                        // Otherwise the communicationItem is treated as a reference: the "&" is
                        // removed and the first old entry with that Id supplies the table key.
                        // "&45" looks for the entry with Id "45" and uses its communicationItem,
                        // while the value still comes from the edited entry's own Id.
                        string str = liEditiereWerteTemp[i1].communicationItem.Replace("&", "");
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            if (Olda_data[j].Id == str)
                            {
                                string strSDC = Olda_data[j].communicationItem;
                                if (dbSPPTabelle.ContainsKey(strSDC))
                                {
                                    DB_ENTRY stDBEntry = dbSPPTabelle[strSDC];
                                    if (stDBEntry.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)Int32.Parse(stDBEntry.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValOriginal : sVal, stDBEntry, Regler, liEditiereWerteTemp[i1]);
                                    }
                                }
                                // Stops at the first matching Id, whether or not that match led to
                                // a write.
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
        /// Encodes one string value at dbEntry.nPos for the old-image path; the types listed at the
        /// end write nothing. Parsing exceptions are not caught here and reach the calling pass,
        /// which skips the entry.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            byte nWert = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    {
                        // A value containing any of the letters a to f is parsed as hex, otherwise
                        // as decimal: "1F" gives 31, but "10" gives 10, not 16.
                        if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                        {
                            nWert = System.Convert.ToByte(sValue, 16);
                        }
                        else
                        {
                            nWert = System.Convert.ToByte(sValue);
                        }

                        Regler.aDatentraegerabbild[dbEntry.nPos] = nWert;
                    }
                    break;
                case DataType.BitsInByte:
                    {
                        byte nWertVorne = 0;
                        Int32 nPositionVorne = 0;
                        Int32 nLength = 0;
                        // The subtype is read only as a bit number here. The word and byte paths
                        // below match ParameterWerteInReglerabbildKopieren.
                        nPositionVorne = Int32.Parse(dbEntry.strSubType); // Bitposition
                        nLength = 1 << nPositionVorne;

                        if (nPositionVorne > 7)
                        {
                            Int32 nWordDatenByte = 0;
                            nWertVorne = System.Convert.ToByte(sValue);
                            nWordDatenByte = Regler.aDatentraegerabbild[dbEntry.nPos];
                            nWordDatenByte += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                            nWordDatenByte &= ~(nLength);
                            nWordDatenByte |= (nWertVorne << nPositionVorne);

                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nWordDatenByte);
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nWordDatenByte >> 8);
                        }
                        else
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nLength));
                            nWertVorne = System.Convert.ToByte(sValue);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nWertVorne << nPositionVorne));
                        }

                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    {
                        // The low-bits or high-bit form is chosen here by Id, not by subtype. Id
                        // "832" keeps bit 7 and ORs the value into the low bits, and Id "856"
                        // keeps the low seven bits; any other Id writes nothing.
                        if (Olda_data.Id == "832")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(sValue));
                        }
                        if (Olda_data.Id == "856")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(sValue));
                        }
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // The value text must be an integer in 0..65535; only the two low-order bytes
                    // of the four from GetBytes are copied.
                    Int32 nWordWert = System.Convert.ToUInt16(sValue);
                    byte[] str2 = System.BitConverter.GetBytes(nWordWert);
                    System.Array.Copy(str2, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

                    break;
                case DataType.ByteTemp:
                    // Uses the same mapping as the tree-item encoder, so "-10" gives 20 and "-45"
                    // gives 240. Convert.ToInt16 needs an integer string, which is why the caller
                    // passes the integer-cut value for this type.
                    Int16 nIn16 = System.Convert.ToInt16(sValue);
                    if (-30 <= nIn16 && nIn16 <= 204)
                    {
                        nWert = System.Convert.ToByte(nIn16 + 30);
                    }
                    else nWert = System.Convert.ToByte(nIn16 + 285);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = nWert;
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with a dot as decimal separator, then stored in half steps with truncation.
                    double dWert = System.Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    Int32 nZeroOneWert = (Int32)(dWert * 2);
                    // Results outside 0..255, such as values of 128 or more, make Convert.ToByte
                    // throw.
                    Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(nZeroOneWert);
                    break;
                case DataType.DayOfYear:
                    // The day-of-year text becomes the month in byte nPos + 1 and the day in byte
                    // nPos.
                    Int32 nDay = GetDate(sValue);
                    System.Array.Copy(System.BitConverter.GetBytes(nDay), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // The subtype is the fixed field length; the text is cut or padded with 0 to
                    // that length.
                    Int32 nStringLength = Int32.Parse(dbEntry.strSubType);
                    byte[] byTempString = System.Text.Encoding.ASCII.GetBytes(sValue);
                    for (int z = 0; z < nStringLength; z++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + z] = z < byTempString.Length ? byTempString[z] : (byte)0;
                    break;
                case DataType.ByteArray:
                    string strValue;
                    // Hex text is padded with '0' to two digits per byte and parsed in pairs, so 2
                    // bytes from "ABC" give 0xAB, 0xC0.
                    Int32 nHexLength = Int32.Parse(dbEntry.strSubType);
                    Int32 nValueLength = sValue.Length;
                    strValue = sValue;
                    for (int j = nValueLength; j < (nHexLength*2); j++)
		                strValue = strValue + "0";
                    for (int j = 0; j < nHexLength; j++)
		                Regler.aDatentraegerabbild[dbEntry.nPos+j] = Convert.ToByte(strValue.Substring(j*2, 2), 16);  
                    break;
                // These types get no bytes in the old-image path.
                case DataType.ErrMsgCodeFrom2Reg:
                    break;
                case DataType.Int16IntelElement:
                    break;
                case DataType.ArrayOf12Bytes:
                    break;
                case DataType.CoilByte:
                    break;
                case DataType.Int16IntelMDBRegArray:
                    break;
                case DataType.ByteWMZAllBits:
                    break;
                case DataType.TypeUnknown:
                    break;
            }
        }

        /// <summary>
        /// Encodes one tree item with the same type handling as
        /// ParameterWerteInReglerabbildKopieren, but without the duplicate-id rules: bCopy stays
        /// true, so every mapped item is written. Any exception, from a missing table key to a
        /// value out of range, is caught, and the image keeps whatever was written up to that
        /// point.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stDBEntry = new DB_ENTRY();
                    stDBEntry = GetXMLData(a_data, dbSPPTabelle);
                    Int32 nCommItem = System.Convert.ToInt32(a_data.communicationItem);
                    bool bCopy = true;
                    DataType nDatentyp = (DataType)Int32.Parse(stDBEntry.strType);

                    int nStringLength = 0; // Stringlänge ermitteln -> kommt nach strSubType
                    int nWertPos = 0;
                    int nPosition = 0;
                    int nPositionVorne = 0;
                    int nPositionHinten = 0;
                    int dummy = 0;
                    double dWert = 0.0;
                    int nGueltigkeitsbitLenge = 99999;

                    // Subtype parsing matches the other two methods; an empty subtype leaves bit
                    // position and mask at 0.
                    if (stDBEntry.strSubType != "")
                    {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                        {
                            nStringLength = Int32.Parse(stDBEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nWertPos = Int32.Parse(stDBEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nPositionHinten = stDBEntry.strSubType.IndexOf(',');
                            nGueltigkeitsbitLenge = Int32.Parse(stDBEntry.strSubType.Substring(nPositionHinten + 1));
                            nPositionVorne = Int32.Parse(stDBEntry.strSubType.Substring(0, nPositionHinten));
                            dummy = 1 << nPositionVorne;
                        }
                        else
                        {
                            nPositionVorne = Int32.Parse(stDBEntry.strSubType); // Bitposition
                            dummy = 1 << nPositionVorne;
                        }
                    }
                    byte nWert = 0;
                    if (bCopy)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Values outside 0..255 throw and end the call through the catch.
                                nWert = System.Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stDBEntry.nPos] = nWert;
                                break;
                            case DataType.BitsInByte:
                                // Bits above 7 go through the 16-bit word so they land in byte
                                // nPos + 1; bit 9, for example, sets bit 1 of that byte.
                                if (nPositionVorne > 7)
                                {
                                    Int32 nWordDatenByte = 0;
                                    nWert = System.Convert.ToByte(a_data.intValue);
                                    nWordDatenByte = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                    nWordDatenByte += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);

                                    nWordDatenByte &= ~dummy;
                                    nWordDatenByte |= (nWert << nPositionVorne);

                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(nWordDatenByte);
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nWordDatenByte >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & ~(dummy));
                                    nWert = System.Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | (nWert << nPositionVorne));
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                Int32 nTriBoolWertVorne = 0;
                                Int32 nTriBoolWertHinten = 0;
                                // Values 2, 1 and 0 map to data/validity bits 0/0, 1/1 and 0/1,
                                // the three states ParameterWerteAuslesen reads back.
                                if (System.Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nTriBoolWertVorne = 0;
                                    nTriBoolWertHinten = 0;
                                }
                                if (System.Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nTriBoolWertVorne = 1;
                                    nTriBoolWertHinten = 1;
                                }
                                if (System.Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nTriBoolWertVorne = 0;
                                    nTriBoolWertHinten = 1;
                                }

                                // The data and validity words share the bit position; for bits
                                // above 7 both are updated as two-byte words.
                                if (nPositionVorne > 7)
                                {
                                    Int32 nTriBoolDatenByte = 0;
                                    nTriBoolDatenByte = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                    nTriBoolDatenByte += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);
                                    Int32 nTriBoolDatenByteHinten = 0;
                                    nTriBoolDatenByteHinten = Regler.aDatentraegerabbild[nGueltigkeitsbitLenge];
                                    nTriBoolDatenByteHinten += (Regler.aDatentraegerabbild[nGueltigkeitsbitLenge + 1] << 8);

                                    nTriBoolDatenByte &= ~dummy;
                                    nTriBoolDatenByteHinten &= ~dummy;

                                    nTriBoolDatenByte |= (nTriBoolWertVorne << nPositionVorne);
                                    nTriBoolDatenByteHinten |= (nTriBoolWertHinten << nPositionVorne);

                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(nTriBoolDatenByte);
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nTriBoolDatenByte >> 8);
                                    Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] = (byte)(nTriBoolDatenByteHinten);
                                    Regler.aDatentraegerabbild[nGueltigkeitsbitLenge + 1] = (byte)(nTriBoolDatenByteHinten >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & ~(dummy));
                                    Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] = (byte)(Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] & ~(dummy));
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | (nTriBoolWertVorne << nPositionVorne));
                                    Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] = (byte)(Regler.aDatentraegerabbild[nGueltigkeitsbitLenge] | (nTriBoolWertHinten << nPositionVorne));
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:

                                // Selector 1 keeps bit 7 and any other selector keeps bits 0 to 6
                                // before the value is ORed in.
                                if (nWertPos == 1)
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x7F);
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stDBEntry.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Only the low two bytes of the Int32 are copied, after
                                // Convert.ToUInt16 has limited the value to 0..65535.
                                Int32 dummy1 = System.Convert.ToUInt16(a_data.intValue);
                                byte[] str = System.BitConverter.GetBytes(dummy1);
                                System.Array.Copy(str, 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                // 204 gives 234 and -31 gives 254; values above 204 overflow the
                                // byte and throw.
                                Int16 nIn16 = System.Convert.ToInt16(a_data.intValue);
                                if (-30 <= nIn16 && nIn16 <= 204)
                                {
                                    nWert = System.Convert.ToByte(nIn16 + 30);
                                }
                                else nWert = System.Convert.ToByte(nIn16 + 285);
                                Regler.aDatentraegerabbild[stDBEntry.nPos] = nWert;
                                break;
                            case DataType.ByteRoomRef:
                                dWert = a_data.doubleValue;
                                // Half steps with truncation, so 21.4 gives 42.
                                Int32 nZeroOneWert = (Int32)(dWert * 2);
                                Regler.aDatentraegerabbild[stDBEntry.nPos] = System.Convert.ToByte(nZeroOneWert);
                                break;
                            case DataType.DayOfYear:
                                // The value is day-of-year text; GetDate builds the month and day
                                // word from it.
                                Int32 nDay = GetDate(a_data.Value);
                                System.Array.Copy(System.BitConverter.GetBytes(nDay), 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                // Fixed-length ASCII, cut or padded with 0 to nStringLength bytes.
                                byte[] byTempString = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int z = 0; z < nStringLength; z++)
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + z] = z < byTempString.Length ? byTempString[z] : (byte)0;
                                break;
                            case DataType.ByteArray:
                                string strValue;
                                // The hex text is padded on the right with '0' to 2 ×
                                // nStringLength digits before it is parsed in pairs.
                                Int32 nLength = a_data.Value.Length;
                                strValue = a_data.Value;
                               	for (int j = nLength; j < (nStringLength*2); j++)
                                    strValue = strValue + "0";
                                for (int j = 0; j < nStringLength; j++)
                                    Regler.aDatentraegerabbild[stDBEntry.nPos+j] = Convert.ToByte(strValue.Substring(j*2, 2), 16);                               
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
        /// Looks up the entry by the item's communication item parsed as Int32. An unknown key
        /// makes the dictionary indexer throw KeyNotFoundException, which each caller in this class
        /// catches.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY stDBEntry = new DB_ENTRY();

            Int32 lCommItem = System.Convert.ToInt32(stTreeItem.communicationItem);
            stDBEntry = dbSPPTabelle[lCommItem];

            return stDBEntry;
        }
	
	
	
	
        /****************************************************************************
        FUNCTION               : SetDayOfYear
	
        DESCRIPTION            : Rechnet Monat und Tag in den Tag des Jahres um 
								 und gibt ihn als String zurück (01.03 -> 60)
	
        PARAMETERS             : nMonth, nDay -> Datum; strDatex -> Ergebnis
	
        *****************************************************************************/
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            // Sums the lengths of the months before nMonth in the current year and adds nDay, so
            // the result depends on the year the code runs in: March 1 gives 60 in a common year
            // and 61 in a leap year. Months 0 and 1 add nothing, and months above 12 make
            // DaysInMonth throw. The return value is 0 on every path; the result is only in
            // strDatex.
            int i = 1;
            int wert = 0;
            while (i < nMonth)
            {
                wert += DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }
            wert += nDay;
            strDatex = wert.ToString();
            return 0;
        }

        /****************************************************************************
        FUNCTION				: GetDate

        DESCRIPTION				: Rechnet den Tag des Jahres in Monat (High-Byte) und 
        								Tag (Low-Byte) um
													
        PARAMETERS				: strDatum -> Tag des Jahres als String
	
        *****************************************************************************/
        private static Int32 GetDate(string strDatum)
        {
            // Walks the cumulative month lengths of the current year until they reach the day
            // number, then subtracts the last month again to get the day within that month. In a
            // common year, 60 stops at i = 3 with 90; 90 - 31 = 59 gives day 1, and the result is
            // (3 << 8) + 1 = 0x0301. A day beyond the year's length pushes i to 13 and DaysInMonth
            // throws, while 0 gives month 1, day 0.
            int nMonat = 0;
            int nTag = 0;
            int i = 1;
            int dummy = 0;
            int wert = System.Convert.ToInt32(strDatum);

            while (true)
            {
                dummy = dummy + DateTime.DaysInMonth(DateTime.Now.Year, i);
                if (dummy >= wert)
                    break;
                i++;
            }
            dummy = dummy - DateTime.DaysInMonth(DateTime.Now.Year, i);
            nTag = wert - dummy;
            nMonat = (i << 8) + nTag;
            return nMonat;
        }

        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Applies the visibility structs to the tree items by position. One shared index i
            // walks a_data from just after the STARTREGLERABBILD item through the CO sections, PA
            // sections, time program directories and Handbetrieb items, and finally the optional
            // WMZ block. The counts in stSichtbarkeit must match the list layout exactly, because
            // items are matched by position, not by name or id.
            int i = 0;
            int[] dummy = new int[4];
            int[,] szDoppelteSDCEintraegeOhneAndererRangeFlags = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int nCommItem = 0;
            int nPA = 0;
            int nFB = 0;
            int nFBant;
            int nPAant;
            int nZPant;
            int nCOant;
            // The marker search has no end check, so a list without STARTREGLERABBILD runs the
            // index past the end of the list.
            while (true)
            {
                if (a_data[i++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            // A copy of the struct whose arrays are the same instances as in Regler.
            Verriegelungen l_stSichtbarkeit = Regler.stSichtbarkeit;

            try
            {

                // Each CO section is laid out as a directory item, an item whose name must be a
                // number, and then the FB blocks. The CO flag sets the directory item's
                // FlagVisible and also sets or clears FlagVisible on every FB and FB parameter
                // item inside the section.
                for (nCOant = 0; nCOant < l_stSichtbarkeit.nCOAnzahl; nCOant++)
                {
                    COStruct stCO = l_stSichtbarkeit.astCOs[nCOant];
                    if (stCO.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= (TDirectoryFlags.FlagVisible);
                    }
                    else
                    {
                        a_data[i].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    i++;
                    // The name is only converted, so a non-numeric name throws and the exception
                    // is rethrown to the caller.
                    nCommItem = System.Convert.ToInt32(a_data[i].name);

                    i++;
                    for (nFB = 0; nFB < stCO.nFBAnzahl; nFB++)
                    {
                        if (stCO.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                        }
                        else
                        {
                            a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                        }
                        FBStruct stFB = stCO.astFBs[nFB];
                        // The FB flag works inversely on FlagHide: 1 clears it and any other value
                        // sets it.
                        if (stFB.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags &= ~(TParameterFlags.FlagHide);
                        }
                        else
                        {
                            a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                        }

                        // Skips the FB item and the item after it to reach the first FB parameter.
                        i += 2;
                        // A count of 0 hides every item up to the FBPARAMETERENDE marker; the i++
                        // after the loop steps past the marker itself.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }

                                a_data[i++].parameterFlags |= (TParameterFlags.FlagHide);
                            }
                            i++;
                        }
                        else
                        {
                            // Otherwise exactly nFBParameterAnzahl items follow, each hidden
                            // unless its byte in aFBParameterSichtbar is 1. The single i++
                            // afterwards skips the end item.
                            for (nPA = 0; nPA < stFB.nFBParameterAnzahl; nPA++)
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }
                                if (stFB.aFBParameterSichtbar[nPA] == 1)
                                {
                                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagHide);
                                }
                                else
                                {
                                    a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                                }
                                i++;
                            }
                            i++;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

            try
            {
                // Each PA section is a directory item, an item with a numeric name, and then
                // nParameterAnzahl parameter items.
                for (nPA = 0; nPA < l_stSichtbarkeit.nPAAnzahl; nPA++)
                {
                    PAStruct stPA = l_stSichtbarkeit.astPAs[nPA];
                    if (stPA.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= (TDirectoryFlags.FlagVisible);
                    }
                    else
                    {
                        a_data[i].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    i++;
                    nCommItem = System.Convert.ToInt32(a_data[i].name);
                    // A PA whose name item reads 5 has its directory made visible whatever its own
                    // flag says.
                    if (nCommItem == 5)
                    {
                        a_data[i - 1].directoryFlags |= (TDirectoryFlags.FlagVisible);
                    }
                    i++;
                    for (nCOant = 0; nCOant < stPA.nParameterAnzahl; nCOant++)
                    {
                        // A parameter is shown only when both the PA flag and its own byte are 1;
                        // otherwise it is hidden and FlagVisible is cleared.
                        if ((stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[nCOant] == 1))
                        {
                            a_data[i].parameterFlags &= ~(TParameterFlags.FlagHide);
                            a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                        }
                        else
                        {
                            a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                            a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                            TParameterFlags WhspnFaultPattern = TParameterFlags.FlagInvalid | TParameterFlags.FlagHide;
                            // Items named PAPARAMETERDUMMY skip the duplicate check. For all
                            // others, communicationItem must parse as an integer, or the exception
                            // is rethrown.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                nCommItem = Int32.Parse(a_data[i].communicationItem);
                                for (int z = 0; z < aDoppelteSDCEintraegeMitAndererRange.Length; z++)
                                {
                                    if (nCommItem == aDoppelteSDCEintraegeMitAndererRange[z])
                                    {
                                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                        // A hidden duplicate id with a range error loses
                                        // FlagInvalid, FlagHide and FlagRangeError, gets its
                                        // default value back and has that value clamped to
                                        // minValue or maxValue. A default of "0" with minValue 5
                                        // ends with doubleValue 5. Because FlagHide is cleared,
                                        // such an item is no longer hidden.
                                        if (((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~(WhspnFaultPattern);
                                            a_data[i].parameterFlags &= ~(TParameterFlags.FlagRangeError);
                                            a_data[i].Value = a_data[i].defaultValue;
                                            if (Double.Parse(a_data[i].Value) < a_data[i].minValue)
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            else if (Double.Parse(a_data[i].Value) > a_data[i].maxValue)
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
            catch (Exception exc)
            {
                throw exc;
            }
            // For each time program, the index moves to the next item whose runtime type name
            // contains DIRECTORYTABLE in any case, and that item's FlagVisible follows the flag
            // byte.
            Byte[] aZPSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;

            for (nZPant = 0; nZPant < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nZPant++)
            {
                while (!(a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
                {
                    i++;
                }
                if (aZPSichtbar[nZPant] == 1)
                {
                    a_data[i].directoryFlags |= (TDirectoryFlags.FlagVisible);
                }
                else
                {
                    a_data[i].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }
                i++;
            }


            Byte[] aHandSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The Handbetrieb items follow the HANDBETRIEBANFANG marker. Only FlagVisible changes
            // on them; FlagHide stays as it was.
            while (a_data[i].name != "HANDBETRIEBANFANG")
            {
                i++;
            }
            i++;

            for (nFBant = 0; nFBant < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; nFBant++)
            {
                if (aHandSichtbar[nFBant] == 1)
                {
                    a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                }
                else
                {
                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
                i++;
            }

            // The WMZ block is optional: reaching the end of the list before the
            // ANFANGWMZCONVERSION marker ends the method with no further changes.
            if (i >= a_data.Count)
            {
                return;
            }
            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i++;
                if (i >= a_data.Count)
                {
                    return;
                }
            }

            // The four items after the marker are checks, each true when its value is non-zero;
            // items i + 5 to i + 7 hold further switch values. Items i + 8, i + 12 and i + 16 each
            // start a group of four whose flags are set below.
            Int32 nIndexEinerPruefung = 0;
            nIndexEinerPruefung = System.Convert.ToInt32(a_data[i + 1].intValue);
            bool bV1 = true;
            if (nIndexEinerPruefung == 0)
                bV1 = false;
            Int32 nIndexZweiterPruefung = 0;
            nIndexZweiterPruefung = a_data[i + 2].intValue;
            bool bV2 = true;
            if (nIndexZweiterPruefung == 0)
                bV2 = false;
            Int32 nIndexDrittePruefung = 0;
            nIndexDrittePruefung = a_data[i + 3].intValue;
            bool bV3 = true;
            if (nIndexDrittePruefung == 0)
                bV3 = false;
            Int32 nIndexVierterPruefung = 0;
            nIndexVierterPruefung = a_data[i + 4].intValue;
            bool bV4 = true;
            if (nIndexVierterPruefung == 0)
                bV4 = false;



            Int32 nF4Bit = 0;
            nF4Bit = a_data[i + 5].intValue;
            Int32 nF5Bit = 0;
            nF5Bit = a_data[i + 6].intValue;
            Int32 nLebendigkeitV4Bit = 0;	// Wenn die V4Parameter nicht am Client anliegen steht hier eine 0
            nLebendigkeitV4Bit = a_data[i + 7].intValue;



            // The groups at i + 12 and i + 16 start hidden and not visible. The rules below can
            // give them other flags only by copying them from the group at i + 8.
            for (int NullSetzen = 0; NullSetzen < 4; NullSetzen++)
            {
                a_data[i + 12 + NullSetzen].parameterFlags |= (TParameterFlags.FlagHide);
                a_data[i + 12 + NullSetzen].parameterFlags &= ~(TParameterFlags.FlagVisible);
                a_data[i + 12 + 4 + NullSetzen].parameterFlags |= (TParameterFlags.FlagHide);
                a_data[i + 12 + 4 + NullSetzen].parameterFlags &= ~(TParameterFlags.FlagVisible);
            }

            // With checks 1 and 3 set and item i + 7 equal to 0, these two groups are hidden
            // again.
            if(bV1 & bV3 & (nLebendigkeitV4Bit == 0))
            {
                for (int a1b21 = 0; a1b21 < 4; a1b21++)
                {
                    a_data[i + 12 + a1b21].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 12 + a1b21].parameterFlags &= ~(TParameterFlags.FlagVisible);
                    a_data[i + 12 + 4 + a1b21].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 12 + 4 + a1b21].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }

            // With checks 1 and 4 set and item i + 6 equal to 1, the group at i + 8 moves its
            // flags to i + 12 when check 3 is 0, or to i + 16 when check 2 is 0, and is then
            // hidden. If both checks are 0, the second copy takes the already hidden flags of i +
            // 8, so all three groups end up hidden.
            if (bV1 & bV4 & (nF5Bit == 1))
            {
                if (!bV3)
                {
                    for (int a1 = 0; a1 < 4; a1++)
                    {
                        a_data[i + 12 + a1].parameterFlags = a_data[i + 8 + a1].parameterFlags;
                        a_data[i + 8 + a1].parameterFlags |= (TParameterFlags.FlagHide);
                        a_data[i + 8 + a1].parameterFlags &= ~(TParameterFlags.FlagVisible);
                        a_data[i + 12 + 4 + a1].parameterFlags |= (TParameterFlags.FlagHide);
                        a_data[i + 12 + 4 + a1].parameterFlags &= ~(TParameterFlags.FlagVisible);
                    }
                }

                if (!bV2)
                {
                    for (int a2 = 0; a2 < 4; a2++)
                    {
                        a_data[i + 12 + 4 + a2].parameterFlags = a_data[i + 8 + a2].parameterFlags;
                        a_data[i + 8 + a2].parameterFlags |= (TParameterFlags.FlagHide);
                        a_data[i + 8 + a2].parameterFlags &= ~(TParameterFlags.FlagVisible);
                        a_data[i + 12 + a2].parameterFlags |= (TParameterFlags.FlagHide);
                        a_data[i + 12 + a2].parameterFlags &= ~(TParameterFlags.FlagVisible);
                    }
                }
            }

            // With check 1 set and item i + 7 equal to 1, the group at i + 8 is hidden. This runs
            // after the copies, so flags already moved to i + 12 or i + 16 stay as they are.
            if (bV1 & (nLebendigkeitV4Bit == 1))
            {
                for (int a1 = 0; a1 < 4; a1++)
                {
                    a_data[i + 8 + a1].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 8 + a1].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }
        }

        /// <summary>
        /// For the item at ni whose communication item is 117, 118 or 119, a set FlagRangeError is
        /// cleared together with FlagInvalid and FlagHide. A non-numeric communication item throws
        /// inside the try and changes nothing.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                Int32 nCommItem = Int32.Parse(a_data[ni].communicationItem);
                    TParameterFlags WhpnFaultPattern = TParameterFlags.FlagInvalid | TParameterFlags.FlagHide;
                    for (int y = 0; y < aSDCEintraegeFBParameterOhneRangeError.Length; y++)
                    {
                        if (nCommItem == aSDCEintraegeFBParameterOhneRangeError[y])
                        {
                            if (((int)a_data[ni].parameterFlags & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                            {
                                a_data[ni].parameterFlags &= ~(WhpnFaultPattern);
                                a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError);
                            }
                        }
                    }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The ids whose range errors ErrorFlagsFBParameterUeberpruefen clears.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 } ;
    }
}
