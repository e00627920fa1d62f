/*
 * Converts parameter values between a list of tree items and the byte array aDatentraegerabbild
 * inside a Reglerabbild, and applies visibility flags from the packed Verriegelungen data to that
 * list. Each item's communicationItem selects a DB_ENTRY whose nPos, strType and strSubType give
 * the byte offset, the encoding and an extra argument. ReglerdatenImportieren decodes the image
 * into item values and then walks the list by marker names to set flags. ReglerAbbildGenerieren
 * and AltesReglerAbbildGenerieren pre-fill the image and then encode values into it. Per-item
 * failures are caught and skip only that item, while exceptions from the flag walk reach the
 * caller.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace IXRIRIO.RENVOTIXAnbindung_260
{
    /// <summary>
    /// Holds no instance state. The static arrays and lists below are only read by the methods
    /// here, and every method works on the Reglerabbild and item list passed in.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// With Pack = 1 the int follows the byte with no padding, so the marshaled size is 1 + 4 +
        /// 60 = 65 bytes. VerriegelungenAuslesen reads bSichtbar, nParameterAnzahl and the first
        /// nParameterAnzahl entries of aPAParameterSichtbar, where 1 means shown.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// nParameterAnzahlPar is a byte widened into the int field. Allocating the array here
            /// gives it the 60 elements SizeConst declares; default(PAStruct) leaves it null.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Marshaled size is 1 + 4 + 30 = 35 bytes. bSichtbar 1 clears FlagHide on the FB item and
        /// aFBParameterSichtbar[k] == 1 clears it on the k-th parameter. If nFBParameterAnzahl is
        /// 0, VerriegelungenAuslesen hides every parameter up to the end marker instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Marshaled size is 1 + 4 + 48 × 35 = 1685 bytes, because the 48 FBStruct entries are laid
        /// out inline. Only the first nFBAnzahl entries are read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                // Each element is built with the FBStruct constructor so its byte array exists;
                // the array default would leave all 48 with null arrays.
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Marshaled size is 4 + 10 = 14 bytes. nAnzahlZeitprogramme must not exceed 10, because
        /// VerriegelungenAuslesen indexes aSichtbar by that count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Marshaled size is 4 + 50 = 54 bytes. VerriegelungenAuslesen uses only nAnzahlItems - 1
        /// entries of aSichtbar, so a count of 0 or 1 changes no item.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Marshaled size with Pack = 1 is 4 + 10 × 1685 + 4 + 10 × 65 + 14 + 54 = 17576 bytes.
        /// nCOAnzahl and nPAAnzahl choose how many of the ten inline entries VerriegelungenAuslesen
        /// walks, so both must stay at or below 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Fills both arrays element by element so every nested byte array is allocated, which
            /// lets the whole tree be marshaled or indexed without null checks.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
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
        }

        /// <summary>
        /// Marshaled size is 14 + 256 = 270 bytes. Neither array is read or written by the methods
        /// in this class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// The size argument is not read; both arrays always get their fixed lengths.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[14];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// aDatentraegerabbild is the byte image that every encoder and decoder here indexes by
        /// DB_ENTRY.nPos, and it must hold at least 0x1000 bytes for the pre-fill loops. The struct
        /// holds array references, so a copy passed by value still writes into the caller's arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// The dummy argument is not read; it only selects this constructor, which allocates
            /// all nested arrays.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }

        /// <summary>
        /// Used only in ParameterWerteInAltesReglerabbildKopieren. Each entry gets a leading
        /// "&amp;", and edited entries whose communicationItem equals one of those strings are not
        /// written again.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };

        /// <summary>
        /// Ids listed here are skipped completely in the first pass of
        /// ParameterWerteInAltesReglerabbildKopieren. The comparison is by string, so "9" does not
        /// match "09".
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        /// <summary>
        /// communicationItem numbers that may occur on more than one item.
        /// ParameterWerteInReglerabbildKopieren pairs later occurrences with the first one by the
        /// position of the number in this array. VerriegelungenAuslesen strips FlagVisible and
        /// range errors from hidden PA parameters that carry one of these numbers.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };

        /// <summary>
        /// Checked only for items already matched in aDoppelteSDCEintraegeMitAndererRange. It
        /// decides whether a later duplicate takes the first item's value or the first item takes
        /// the later value.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3050, 3051, 3100, 3101, 17, 7193, 36, 7195 };

        /// <summary>
        /// Maps a nibble to its uppercase hex digit: byte 0x3C becomes "3C" by indexing with b
        /// &gt;&gt; 4 and with b &amp; 0xF.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// ErrorFlagsFBParameterUeberpruefen clears FlagRangeError, FlagHide and FlagInvalid on
        /// items with these communicationItem numbers.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        /*--------------------------------------------------------------------------
|* Übernehme Reglerdaten
|*--------------------------------------------------------------------------
|* Parameter:
|*  IList<ITreeItem> a_data         : Verzeichnis-Struktur
|*  Reglerabbild Regler             : Abbild der Regler-Verriegelungs-Struktur
|*  dbSPPTabelle                    : Tabelle mit allen SPP-Messages der DB für Trovis20
|* Rueckgabewerte:
|*-------------------------------------------------------------------------*/
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values must be decoded before the flag walk. VerriegelungenAuslesen reads intValue
            // of the items after ANFANGWMZCONVERSION to choose which groups to hide, and it resets
            // some hidden PA parameters to their defaults, which a later decode would overwrite.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Builds a new image from the items in four steps: 0xFF in the first 0x1000 bytes, zeros
        /// in two byte ranges, a 16-bit start address at an offset read from the XML database file,
        /// then every item value. A missing XML file or node throws to the caller, since this
        /// method has no catch.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int ProgrammadressenLaenge = 0;

            ProgrammadressenLaenge = 0x1000;

            // Every byte not written later keeps 0xFF. The image array must hold at least 0x1000
            // bytes or this loop throws IndexOutOfRangeException.
            for (int i = 0; i < ProgrammadressenLaenge; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Bytes der Differenzmeldungen ausnullen
            for (int i = 4; i <= 24; i++)
            {
                // The same zero ranges as in AltesReglerAbbildGenerieren: bytes 4 to 24 are 21
                // bytes, bytes 323 to 328 are six.
                Regler.aDatentraegerabbild[i] = 0;
            }
            for (int i = 323; i <= 328; i++)
            {
                Regler.aDatentraegerabbild[i] = 0;
            }

            // The file name comes from the DatabaseFilename parameter or, if that returns null,
            // from DatabaseFile with ".xml" appended.
            string strDBName = a_data[0].database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("DatabaseFilename");
            if (strDBName == null) strDBName = a_data[0].database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            // The XML file is looked up one directory above the module directory by appending
            // "/../" to it.
            string strDBFullName = a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + strDBName;
            string strTopicNummer = a_data[0].database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("Topic");
            XmlDocument docSDCKony = new XmlDocument();
            docSDCKony.Load(strDBFullName);
            XmlNode rootSDCKony = docSDCKony.DocumentElement;
            // Finds the first Geraeteliste element below the root whose Topic child equals the
            // topic string, and takes the inner XML of its Tabelle child as the element name for
            // the next query. If either node is absent, SelectSingleNode returns null and the
            // chained call throws NullReferenceException.
            XmlNode nodLowerLayer = rootSDCKony.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopicNummer)).SelectSingleNode("./Tabelle");
            string Tabellename = nodLowerLayer.InnerXml;
            // Looks for an element named after that table whose ID child is 130. Its Position
            // child, parsed as an integer, becomes the byte offset Messagenummer1 in the image.
            XmlNode nodMessageNumberInTable = rootSDCKony.SelectSingleNode(string.Format("descendant::{0}[ID='{1}']", Tabellename, 130));
            String strMessageNumber = nodMessageNumberInTable.SelectSingleNode("./Position").InnerXml;
            int Messagenummer1 = Int32.Parse(strMessageNumber);

            // Parameter 130's intValue is the value stored at that offset. Convert.ToUInt16 throws
            // OverflowException for negative values and for values above 65535.
            UInt16 uiStartProgrammadressenDB40189 = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);

            //Array mit der DBX-Location füllen
            byte[] ai_Bytes = BitConverter.GetBytes(uiStartProgrammadressenDB40189);

            // BitConverter uses machine byte order, so on a little-endian machine 0x1234 puts 0x34
            // at Messagenummer1 and 0x12 right after it. ParameterWerteInReglerabbildKopieren runs
            // afterwards, so an item mapped to the same bytes would overwrite them.
            System.Array.Copy(ai_Bytes, 0, Regler.aDatentraegerabbild, Messagenummer1, 2);

            //Messagedata einfüllen
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Same pre-fill as ReglerAbbildGenerieren, but without the XML start address. Values come
        /// from the ParameterEntry list and from a DB_ENTRY table keyed by the communicationItem
        /// string.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int ProgrammadressenLaenge = 0;

            ProgrammadressenLaenge = 0x1000;

            for (int i = 0; i < ProgrammadressenLaenge; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Bytes der Differenzmeldungen ausnullen
            for (int i = 4; i <= 24; i++)
            {
                // ParameterWerteInAltesReglerabbildKopieren sets bits of the Differenzmeldungen
                // groups here only with |=, so these bytes must start at 0. Left at 0xFF, every
                // bit would already read 1.
                Regler.aDatentraegerabbild[i] = 0;
            }
            for (int i = 323; i <= 328; i++)
            {
                Regler.aDatentraegerabbild[i] = 0;
            }

            //Messagedata einfüllen
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }


        /*--------------------------------------------------------------------------
|* Lese Werte aus, und speichere sie in Regler.aDatentraegerabbild
|*--------------------------------------------------------------------------
|* Parameter:
|*  IList<ITreeItem> a_data         :
|*  Reglerabbild Regler             :
|*
|* Rueckgabewerte:
|*
|*-------------------------------------------------------------------------*/
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Decodes each item from the image in list order. Only items that implement
            // IBaseParameter and have a communicationItem are touched. Any exception, such as
            // KeyNotFoundException from GetXMLData or a parse error, ends only that item and the
            // loop goes on.
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            DB_ENTRY db_data = new DB_ENTRY();
                            // The DB_ENTRY created on the line above is replaced by the table
                            // entry.
                            db_data = GetXMLData(a_data[i], dbSPPTabelle);

                            int nStrLen = 0;
                            int bitPos = 0;
                            int bitMask = 0;
                            int nFirst = 0;
                            int Pre1;
                            double d = 0;
                            int Index;
                            Index = 99999;

                            // strSubType holds the argument for the type: a byte count for
                            // ByteArray and Text, a selector for ByteWMZ1ModeOrTariff,
                            // "bit,offset" for ErrMsgCodeFrom2Reg, and a bit position for every
                            // other type. The last branch also covers Byte and the remaining
                            // types, so a non-empty subtype there must parse as an integer or the
                            // item is skipped.
                            if (db_data.strSubType != "")
                            {
                                if ((DataType)Int32.Parse(db_data.strType) == DataType.ByteArray || (DataType)Int32.Parse(db_data.strType) == DataType.Text)
                                {
                                    nStrLen = int.Parse(db_data.strSubType);
                                }
                                else if ((DataType)Int32.Parse(db_data.strType) == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nFirst = int.Parse(db_data.strSubType);
                                }
                                else if ((DataType)Int32.Parse(db_data.strType) == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // A subtype "3,120" splits at the comma into bitPos 3, bitMask
                                    // 8 and Index 120, the second byte offset. Without a comma,
                                    // Substring(0, -1) throws and the item is skipped.
                                    Pre1 = db_data.strSubType.IndexOf(',');
                                    Index = int.Parse(db_data.strSubType.Substring(Pre1 + 1));
                                    bitPos = int.Parse(db_data.strSubType.Substring(0, Pre1));
                                    bitMask = 1 << bitPos;
                                }
                                else { bitPos = int.Parse(db_data.strSubType); bitMask = 1 << bitPos; }    //Bitdefinition
                            }


                            int i_wert = 0;


                            // strType is parsed again for the switch; types not listed leave Value
                            // unchanged.
                            switch ((DataType)Int32.Parse(db_data.strType))
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    ITreeItem aa_data = a_data[i];
                                    // One raw byte, 0 to 255, written as a decimal string.
                                    int Wert = Regler.aDatentraegerabbild[db_data.nPos];
                                    aa_data.Value = Wert.ToString();
                                    break;

                                case DataType.BitsInByte:
                                    // ToInt16 reads two bytes in machine order, so on a
                                    // little-endian machine bitPos 0 to 15 spans nPos and nPos +
                                    // 1, and nPos + 1 must exist even for a low bit. Bytes 0x00,
                                    // 0x02 with bitPos 9 give (0x0200 & 0x0200) >> 9 = 1.
                                    i_wert = (System.BitConverter.ToInt16(Regler.aDatentraegerabbild, db_data.nPos) & bitMask) >> bitPos;
                                    a_data[i].Value = i_wert.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    i_wert = 0;
                                    // The same bit is read at nPos and at Index. As pairs (nPos,
                                    // Index), (0,0) and (1,0) give 2, (0,1) gives 0 and (1,1)
                                    // gives 1, which inverts the encoding used when writing.
                                    int i_wert1 = (System.BitConverter.ToInt16(Regler.aDatentraegerabbild, db_data.nPos) & bitMask) >> bitPos;
                                    int i_wert2 = (System.BitConverter.ToInt16(Regler.aDatentraegerabbild, Index) & bitMask) >> bitPos;

                                    if (i_wert2 == 0)
                                    { i_wert = 2; }
                                    else
                                    { i_wert = i_wert1; }

                                    a_data[i].Value = i_wert.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // nFirst 1 keeps the low seven bits. Any other value keeps
                                    // only bit 7 and does not shift it, so 0x85 reads as 5 in the
                                    // first case and as 128 in the second.
                                    if (nFirst == 1) //Die Erste Abbildung von den Gültigkeiten
                                        a_data[i].Value = (Regler.aDatentraegerabbild[db_data.nPos] & 127).ToString();
                                    else  //2.Abbildung von den Gültigkeiten
                                        a_data[i].Value = (Regler.aDatentraegerabbild[db_data.nPos] & 128).ToString();
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    int sWerteUINT16;
                                    // An unsigned 16-bit read, so the result is 0 to 65535 and
                                    // never negative.
                                    sWerteUINT16 = System.BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_data.nPos);
                                    a_data[i].Value = sWerteUINT16.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    int Wert4;
                                    Wert4 = Regler.aDatentraegerabbild[db_data.nPos];
                                    // Stored bytes 0 to 234 give -30 to 204, and bytes 235 to 255
                                    // give -50 to -30 through the 285 offset. Byte 20 gives -10
                                    // and byte 250 gives -35.
                                    if (0 <= Wert4 && Wert4 <= 234)
                                        sWerteUINT16 = Wert4 - 30;
                                    else
                                        sWerteUINT16 = Wert4 - 285;
                                    a_data[i].Value = sWerteUINT16.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half steps: byte 43 becomes 21.5. ToString uses the current
                                    // culture, so the decimal separator may be a comma.
                                    d = Regler.aDatentraegerabbild[db_data.nPos] / 2.0;
                                    a_data[i].Value = d.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The high byte is the month and the low byte the day. Bytes
                                    // 0x0F, 0x03 give 0x030F, month 3 day 15, which SetDayOfYear
                                    // turns into "74" in a non-leap current year or "75" in a leap
                                    // year.
                                    int datumAsInt16 = System.BitConverter.ToInt16(Regler.aDatentraegerabbild, db_data.nPos);
                                    string strDateSaetze = "";
                                    SetDayOfYear(datumAsInt16 >> 8 & 0xff, datumAsInt16 & 0xff, ref strDateSaetze);
                                    a_data[i].Value = strDateSaetze;
                                    break;
                                case DataType.Text:
                                    string strString;
                                    // Takes exactly nStrLen bytes and trims NUL characters from
                                    // both ends only, so a NUL in the middle stays in the string.
                                    strString = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_data.nPos, nStrLen).Trim(new char[] { (char)0x0 });
                                    a_data[i].Value = strString;
                                    break;
                                case DataType.ByteArray:
                                    // Two uppercase hex digits per byte over nStrLen bytes, so a
                                    // length of 3 yields six characters such as "A1B000".
                                    StringBuilder sb = new StringBuilder(nStrLen * 2);
                                    for (int j = 0; j < nStrLen; j++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[j + db_data.nPos];
                                        sb.Append(HEX_TABLE[b >> 4]);
                                        sb.Append(HEX_TABLE[b & 0xF]);
                                    }
                                    a_data[i].Value = sb.ToString();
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
        /*--------------------------------------------------------------------------
|* Übernehme Werte zurück in den Regler.aDatentraegerabbild
|*--------------------------------------------------------------------------
|* Parameter:
|*  IList<ITreeItem> a_data         :
|*  Reglerabbild Regler             :
|*
|* Rueckgabewerte:
|*
|*-------------------------------------------------------------------------*/
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Row j belongs to aDoppelteSDCEintraegeMitAndererRange[j]. Column 0 becomes 1 once a
            // first flagged item with that number has been seen, and column 1 holds that item's
            // list index. The table is local, so pairing only spans one call.
            int[,] aDoppelteSDCEintrageMitIndizes = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            DB_ENTRY db_data = new DB_ENTRY();
                            db_data = GetXMLData(a_data[i], dbSPPTabelle);
                            // communicationItem must be a decimal integer; otherwise int.Parse
                            // throws and the item is skipped.
                            int msgCommunicationItem = int.Parse(a_data[i].communicationItem);
                            DataType type = (DataType)Int32.Parse(db_data.strType);

                            int nStrLen = 0;
                            int bitPos = 0;
                            int bitMask = 0;
                            int nFirst = 0;
                            int Pre1;
                            double d = 0;
                            int Index;
                            Index = 99999;
                            if (db_data.strSubType != "")
                            {
                                if ((DataType)Int32.Parse(db_data.strType) == DataType.ByteArray || (DataType)Int32.Parse(db_data.strType) == DataType.Text)
                                {
                                    nStrLen = int.Parse(db_data.strSubType);
                                }
                                else if ((DataType)Int32.Parse(db_data.strType) == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nFirst = int.Parse(db_data.strSubType);
                                }
                                else if ((DataType)Int32.Parse(db_data.strType) == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    Pre1 = db_data.strSubType.IndexOf(',');
                                    Index = int.Parse(db_data.strSubType.Substring(Pre1 + 1));
                                    bitPos = int.Parse(db_data.strSubType.Substring(0, Pre1));
                                    bitMask = 1 << bitPos;
                                }
                                else
                                {
                                    bitPos = int.Parse(db_data.strSubType);
                                    bitMask = 1 << bitPos;
                                }    //Bitdefinition
                            }
                            // zzz decides whether the value is written to the image at the end. It
                            // is cleared only for the first flagged occurrence of a duplicated
                            // number.
                            bool zzz = true;
                            // Only items that carry FlagHide or FlagVisible take part in duplicate
                            // handling; items with neither flag are always written.
                            if (((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagHide) == (int)TParameterFlags.FlagHide ||
                                 ((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagVisible) == (int)TParameterFlags.FlagVisible)
                            {
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    if (msgCommunicationItem == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        zzz = false;
                                        // First occurrence: its index is remembered and nothing is
                                        // written for it. If a number occurs only once among
                                        // flagged items, this method never writes its image bytes.
                                        if (aDoppelteSDCEintrageMitIndizes[j, 0] == 0)
                                        {
                                            aDoppelteSDCEintrageMitIndizes[j, 0] = 1;
                                            aDoppelteSDCEintrageMitIndizes[j, 1] = i;
                                        }
                                        else
                                        {
                                            // Every later occurrence is written. When its value
                                            // differs, it is reconciled against the first
                                            // occurrence before encoding, so the image gets the
                                            // reconciled value. Column 1 keeps the first index, so
                                            // a third occurrence is also compared with the first.
                                            zzz = true;
                                            if (a_data[i].intValue == a_data[aDoppelteSDCEintrageMitIndizes[j, 1]].intValue)
                                            {
                                            }
                                            else
                                            {
                                                // defaultValue goes through Convert.ToInt32. If the
                                                // later item still holds its default and its number
                                                // is not in aDoppelteSDCEintraegeOhneAndererRange,
                                                // it takes the first item's intValue.
                                                if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                                {
                                                    if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(msgCommunicationItem))
                                                        a_data[i].intValue = a_data[aDoppelteSDCEintrageMitIndizes[j, 1]].intValue;
                                                }
                                                else
                                                {
                                                    // Otherwise, for numbers in
                                                    // aDoppelteSDCEintraegeOhneAndererRange and only if
                                                    // the first item lacks FlagVisible, the first item
                                                    // takes the later item's Value string. The later
                                                    // value is written unchanged.
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(msgCommunicationItem))
                                                        if ((((int)a_data[aDoppelteSDCEintrageMitIndizes[j, 1]].parameterFlags & (int)TParameterFlags.FlagVisible) != (int)TParameterFlags.FlagVisible))
                                                            a_data[aDoppelteSDCEintrageMitIndizes[j, 1]].Value = a_data[i].Value;
                                                }
                                            }
                                        }

                                    }
                                }

                            }

                            byte Wert1 = 0;
                            if (zzz == true)
                            {
                                switch ((DataType)Int32.Parse(db_data.strType))
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // Convert.ToByte throws OverflowException for values
                                        // outside 0 to 255, which skips the item and leaves the
                                        // byte as it was.
                                        Wert1 = System.Convert.ToByte(a_data[i].intValue);
                                        Regler.aDatentraegerabbild[db_data.nPos] = Wert1;
                                        break;
                                    case (DataType.BitsInByte):
                                        // Bits 8 to 15 live in the next byte. The two bytes are
                                        // combined little-endian, the bit is cleared and set, and
                                        // both bytes are written back. For bitPos 10 and value 1
                                        // the mask is 0x400, and bit 2 of nPos + 1 becomes 1.
                                        if (bitPos > 7)
                                        {
                                            ushort aa;
                                            Wert1 = System.Convert.ToByte(a_data[i].intValue);
                                            aa = Regler.aDatentraegerabbild[db_data.nPos];
                                            aa += (ushort)(Regler.aDatentraegerabbild[db_data.nPos + 1] << 8);
                                            aa = (ushort)(aa & ~bitMask);
                                            aa = (ushort)(aa | (Wert1 << bitPos));
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)aa;
                                            Regler.aDatentraegerabbild[db_data.nPos + 1] = (byte)(aa >> 8);
                                        }
                                        else
                                        {
                                            // Single-byte case: the bit is cleared, then the value
                                            // shifted to bitPos is ORed in. The value is not
                                            // masked, so only 0 and 1 leave the neighbouring bits
                                            // untouched.
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & ~bitMask);
                                            Wert1 = System.Convert.ToByte(a_data[i].intValue);
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | (Wert1 << bitPos));
                                        }
                                        break;
                                    case (DataType.ErrMsgCodeFrom2Reg):
                                        int i_wert1 = 0;
                                        int i_wert2 = 0;
                                        // Maps the item value to a pair of bits at nPos and Index:
                                        // 2 gives (0,0), 1 gives (1,1) and 0 gives (0,1). Any
                                        // other value from 3 to 255 leaves both at 0, which reads
                                        // back as 2.
                                        if (System.Convert.ToByte(a_data[i].intValue) == 2)
                                        { i_wert1 = 0; i_wert2 = 0; }

                                        if (System.Convert.ToByte(a_data[i].intValue) == 1)
                                        { i_wert1 = 1; i_wert2 = 1; }

                                        if (System.Convert.ToByte(a_data[i].intValue) == 0)
                                        { i_wert1 = 0; i_wert2 = 1; }

                                        // For bitPos above 7, both locations are handled as 16-bit
                                        // little-endian words, so Index + 1 is written too.
                                        if (bitPos > 7)
                                        {
                                            // Erste Abbildung
                                            ushort sWert;
                                            sWert = Regler.aDatentraegerabbild[db_data.nPos];
                                            sWert += (ushort)(Regler.aDatentraegerabbild[db_data.nPos + 1] << 8);

                                            //Zweite Abbildung
                                            ushort sWert2;
                                            sWert2 = Regler.aDatentraegerabbild[Index];
                                            sWert2 += (ushort)(Regler.aDatentraegerabbild[Index + 1] << 8);

                                            sWert = (ushort)(sWert & ~bitMask);
                                            sWert2 = (ushort)(sWert2 & ~bitMask);
                                            sWert = (ushort)(sWert | (i_wert1 << bitPos));
                                            sWert2 = (ushort)(sWert2 | (i_wert2 << bitPos));
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)sWert;
                                            Regler.aDatentraegerabbild[db_data.nPos + 1] = (byte)(sWert >> 8);
                                            Regler.aDatentraegerabbild[Index] = (byte)sWert2;
                                            Regler.aDatentraegerabbild[Index + 1] = (byte)(sWert2 >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & ~bitMask);
                                            Regler.aDatentraegerabbild[Index] = (byte)(Regler.aDatentraegerabbild[Index] & ~bitMask);
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | (i_wert1 << bitPos));
                                            Regler.aDatentraegerabbild[Index] = (byte)(Regler.aDatentraegerabbild[Index] | (i_wert2 << bitPos));
                                        }
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // nFirst 1 keeps bit 7 and ORs the value into the low
                                        // bits. Otherwise the low seven bits are kept and the
                                        // value is ORed in, so only 0 or 128 change nothing but
                                        // bit 7.
                                        if (nFirst == 1)
                                        {
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | System.Convert.ToByte(a_data[i].intValue));

                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & 0x7F);
                                            Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | System.Convert.ToByte(a_data[i].intValue));
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // sWert1 is an int, so GetBytes returns four bytes and
                                        // only the first two are copied; on a little-endian
                                        // machine 0x1234 stores 0x34 then 0x12. ToUInt16 throws
                                        // for negative values and for values above 65535.
                                        int sWert1 = System.Convert.ToUInt16(a_data[i].intValue);
                                        byte[] bWerte1 = BitConverter.GetBytes(sWert1);
                                        System.Array.Copy(bWerte1, 0, Regler.aDatentraegerabbild, db_data.nPos, 2);
                                        break;
                                    case (DataType.ByteTemp):
                                        int sWert3 = System.Convert.ToInt16(a_data[i].intValue);
                                        // Inverse of the ByteTemp decode: -30 to 204 are stored
                                        // plus 30 and all others plus 285, so -10 becomes 20 and
                                        // -35 becomes 250. A result outside 0 to 255, such as 205
                                        // giving 490, makes ToByte throw and the item is skipped.
                                        if (-30 <= sWert3 && sWert3 <= 204)
                                            sWert1 = sWert3 + 30;
                                        else
                                            sWert1 = sWert3 + 285;
                                        Regler.aDatentraegerabbild[db_data.nPos] = System.Convert.ToByte(sWert1);
                                        break;
                                    case (DataType.ByteRoomRef):
                                        d = a_data[i].doubleValue;
                                        // The cast truncates toward zero, so 21.5 and 21.7 both
                                        // give 43. Values of 128 or more, and of -0.5 or less,
                                        // make ToByte throw.
                                        sWert1 = (int)(d * 2);
                                        Regler.aDatentraegerabbild[db_data.nPos] = System.Convert.ToByte(sWert1);
                                        break;
                                    case (DataType.DayOfYear):
                                        // GetDate packs the date as (month << 8) + day. Copying
                                        // the low two bytes puts the day at nPos and the month at
                                        // nPos + 1, which matches the DayOfYear decode.
                                        sWert1 = GetDate(a_data[i].Value);
                                        System.Array.Copy(BitConverter.GetBytes(sWert1), 0, Regler.aDatentraegerabbild, db_data.nPos, 2);
                                        break;
                                    case (DataType.Text):
                                        byte[] asciiBytes;
                                        // Encoding.ASCII replaces characters outside ASCII with
                                        // '?'. The field always gets exactly nStrLen bytes: longer
                                        // text is cut and shorter text padded with zeros.
                                        asciiBytes = Encoding.ASCII.GetBytes(a_data[i].Value);
                                        for (int j = 0; j < nStrLen; j++)
                                            Regler.aDatentraegerabbild[db_data.nPos + j] = j < asciiBytes.Length ? asciiBytes[j] : (byte)0;
                                        break;
                                    case (DataType.ByteArray):
                                        {
                                            int Dummy;
                                            Dummy = a_data[i].Value.Length;
                                            String strHexData = a_data[i].Value;
                                            // Right-pads the hex string with '0' to 2 × nStrLen
                                            // characters. With nStrLen 3, "A1B" becomes "A1B000"
                                            // and is stored as 0xA1, 0xB0, 0x00; characters beyond
                                            // that length are ignored.
                                            for (int j = Dummy; j < nStrLen * 2; j++)
                                                strHexData = strHexData + "0";
                                            // A non-hex pair throws FormatException. Bytes before
                                            // it are already written, and the rest of the item is
                                            // skipped.
                                            for (int j = 0; j < nStrLen; j++)
                                                Regler.aDatentraegerabbild[db_data.nPos + j] = Convert.ToByte(strHexData.Substring(j * 2, 2), 16);
                                        }
                                        break;
                                    default:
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
        /// Writes a ParameterEntry list into the image in two passes. The first pass skips some
        /// Ids, sets bits in the zeroed Differenzmeldungen bytes for Ids in eight ranges, and
        /// encodes all other entries through InsertItemToOldAbbild. Entries listed in
        /// liEditierteWerteLautDatei are collected and written again in a second pass, which runs
        /// last so their values win over anything the first pass put in the same bytes.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liOldElemsToInsert = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liOldElemsToChange = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // The current value comes from the parameter table of the first tree item,
                    // indexed by the entry's Id parsed as an int. A missing or non-numeric Id
                    // throws and skips the entry.
                    String sValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)]).Value;

                    // decimale stellen weg, da im alten abbild nur ints gehen
                    String sValueOriginal = sValue;
                    // Strings containing '.' are cut to their integer part, but any that contain
                    // ".999" are rounded up: "12.7" gives "12" and "12.999" gives "13".
                    // sValueOriginal keeps the uncut text for ByteRoomRef and Text.
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                            sValue = (int.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString();
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }



                    int iItem = int.Parse(Olda_data[i].Id);


                    // Compared as strings against the Id.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                        //tue nichts
                    }
                    else if (iItem > 300 && iItem < 324) // differenzmeldungen 1
                    {
                        // Ids 301 to 323 map to index 1 to 23, to byte 4 + index / 8 and to bit
                        // index % 8, so Id 311 gives index 11, byte 5, bit 3. The parsed value is
                        // shifted in with |=, so bits are only ever set and the byte must start at
                        // 0.
                        int iIndexDerDiffMsg = iItem - 300;
                        int posBits = 4 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else if (iItem > 400 && iItem < 424) // differenzmeldungen 2
                    {
                        // Same scheme with base byte 7. Each group of Ids spans three bytes,
                        // giving bases 4, 7, 10, 13, 16, 19, 22 and finally 323.
                        int iIndexDerDiffMsg = iItem - 400;
                        int posBits = 7 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);
                    }
                    else if (iItem > 600 && iItem < 624) // differenzmeldungen 3
                    {
                        int iIndexDerDiffMsg = iItem - 600;
                        int posBits = 10 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else if (iItem > 700 && iItem < 724) // differenzmeldungen 4
                    {
                        int iIndexDerDiffMsg = iItem - 700;
                        int posBits = 13 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else if (iItem > 800 && iItem < 824) // differenzmeldungen 5
                    {
                        int iIndexDerDiffMsg = iItem - 800;
                        int posBits = 16 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else if (iItem > 900 && iItem < 924) // differenzmeldungen 6
                    {
                        int iIndexDerDiffMsg = iItem - 900;
                        int posBits = 19 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else if (iItem > 1000 && iItem < 1024) // differenzmeldungen 7
                    {
                        int iIndexDerDiffMsg = iItem - 1000;
                        int posBits = 22 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else if (iItem > 2412 && iItem < 2436) // differenzmeldungen 8
                    {
                        // Ids 2413 to 2435 set bits in bytes 323 to 325, inside the second range
                        // that AltesReglerAbbildGenerieren zeroes.
                        int iIndexDerDiffMsg = iItem - 2412;
                        int posBits = 323 + iIndexDerDiffMsg / 8;
                        int index = iIndexDerDiffMsg % 8;
                        Regler.aDatentraegerabbild[posBits] |= (byte)(int.Parse(sValue) << index);

                    }
                    else
                    {
                        // The Id is compared as its decimal string. A match queues the entry for
                        // the second pass in addition to the write below.
                        if (liEditierteWerteLautDatei.Contains(iItem.ToString()))
                        {
                            liOldElemsToChange.Add(Olda_data[i]);
                        }


                        // dbSPPTabelle is keyed by the communicationItem string; an entry without
                        // a key is not written in this pass.
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {

                            DB_ENTRY rgrdata = dbSPPTabelle[Olda_data[i].communicationItem];
                            if (rgrdata.bOfflineWrite || rgrdata.bOfflineRead) //if offlineread/write=false sollten wir ohnehin nichts anfassen => dann müsste man den datentyp nicht auslesen
                            {
                                String strCommItem = Olda_data[i].communicationItem;
                                DB_ENTRY db_data = dbSPPTabelle[strCommItem];
                                DataType datentyp = (DataType)Int32.Parse(db_data.strType);
                                // ByteRoomRef and Text get the uncut string, so half steps and
                                // text characters are kept; every other type gets the integer-cut
                                // value.
                                InsertItemToOldAbbild(datentyp, (datentyp == DataType.ByteRoomRef || datentyp == DataType.Text) ? sValueOriginal : sValue, db_data, Regler, Olda_data[i]);
                            }
                        }
                        else
                        {
                            liOldElemsToInsert.Add(Olda_data[i]);
                        }
                    }

                }
                catch (Exception)
                {

                }
            }
            // Builds "&10", "&11" and so on, to compare against communicationItem strings in the
            // second pass.
            List<string> liKonsistentRepl = new List<string>();
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                liKonsistentRepl.Add("&" + lisKonsistenteFlagVar[i]);
            }

            for (int i = 0; i < liOldElemsToChange.Count; i++)
            {
                try
                {

                // Edited entries whose communicationItem is one of those strings are not
                // rewritten.
                if (!liKonsistentRepl.Contains(liOldElemsToChange[i].communicationItem))
                {
                    // The value is read and cut to an integer the same way as in the first pass.
                    String sValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(liOldElemsToChange[i].Id)]).Value;

                    // decimale stellen weg, da im alten abbild nur ints gehen
                    String sValueOriginal = sValue;
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                            sValue = (int.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString();
                        else
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                    }

                    if (dbSPPTabelle.ContainsKey(liOldElemsToChange[i].communicationItem))
                    {
                        DB_ENTRY rgrdata = dbSPPTabelle[liOldElemsToChange[i].communicationItem];

                        // Here only bOfflineWrite allows the write, whereas the first pass also
                        // accepted bOfflineRead.
                        if (rgrdata.bOfflineWrite) //if offlineread/write=false sollten wir ohnehin nichts anfassen => dann müsste man den datentyp nicht auslesen
                        {
                            String strCommItem = liOldElemsToChange[i].communicationItem;
                            DB_ENTRY db_data = dbSPPTabelle[strCommItem];
                            DataType datentyp = (DataType)Int32.Parse(db_data.strType);

                            InsertItemToOldAbbild(datentyp, (datentyp == DataType.ByteRoomRef || datentyp == DataType.Text) ? sValueOriginal : sValue, db_data, Regler, liOldElemsToChange[i]);
                        }
                    }
                    else
                    {
                        // A communicationItem that is not a key, such as "&57", is treated as a
                        // reference. The "&" is removed, the first entry whose Id equals the rest
                        // supplies the DB_ENTRY, and the value written is the edited entry's
                        // value.
                        String strRENVOTIXSensorVariableName = liOldElemsToChange[i].communicationItem.Replace("&", "");

                        for (int j = 0; j < Olda_data.Count; j++)
                            if (Olda_data[j].Id == strRENVOTIXSensorVariableName)
                            {
                                String strCommItem = Olda_data[j].communicationItem;

                                if (dbSPPTabelle.ContainsKey(strCommItem))
                                {
                                    DB_ENTRY rgrdata = dbSPPTabelle[strCommItem];

                                    if (rgrdata.bOfflineWrite) //if offlineread/write=false sollten wir ohnehin nichts anfassen => dann müsste man den datentyp nicht auslesen
                                    {
                                        DataType datentyp = (DataType)Int32.Parse(rgrdata.strType);

                                        InsertItemToOldAbbild(datentyp, (datentyp == DataType.ByteRoomRef || datentyp == DataType.Text) ? sValueOriginal : sValue, rgrdata, Regler, liOldElemsToChange[i]);
                                    }
                                }
                                // The search stops at the first Id match, whether or not anything
                                // was written.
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
        /// Encodes one string value at dbEntry.nPos. Unlike the item-based writers, it parses
        /// strings and reads the length or bit position straight from dbEntry.strSubType.
        /// Exceptions reach the caller's catch, which skips the entry.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, String sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte nWert1 = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A string that contains any letter a to f is parsed as hex, otherwise as
                    // decimal, so "1F" gives 31 but "10" gives 10.
                    if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                        nWert1 = System.Convert.ToByte(sValue, 16);
                    else
                        nWert1 = System.Convert.ToByte(sValue);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = nWert1;
                    break;
                case (DataType.BitsInByte): //kommt immer einzeln, ohne zusamenhang zu anderen bits im abbild
                    // The bit position is read from the subtype on each call. Bits 8 to 15 go into
                    // nPos + 1 through a 16-bit little-endian read-modify-write.
                    int bitPos = int.Parse(dbEntry.strSubType);
                    int bitMask = 1 << bitPos;    //Bitdefinition
                    if (bitPos > 7)
                    {
                        ushort aa;
                        nWert1 = System.Convert.ToByte(sValue);
                        aa = Regler.aDatentraegerabbild[dbEntry.nPos];
                        aa += (ushort)(Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                        aa = (ushort)(aa & ~bitMask);
                        aa = (ushort)(aa | (nWert1 << bitPos));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)aa;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(aa >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~bitMask);
                        nWert1 = System.Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nWert1 << bitPos));
                    }
                    break;
                case (DataType.ByteWMZ1ModeOrTariff):
                    // The entry Id chooses the half: "832" keeps bit 7 and ORs into the low bits,
                    // and "856" keeps the low seven bits. Any other Id leaves the byte unchanged.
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
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Parses the decimal string as an unsigned 16-bit value and stores its low two
                    // bytes in machine order.
                    int sWert1 = System.Convert.ToUInt16(sValue);
                    byte[] bWerte1 = BitConverter.GetBytes(sWert1);
                    System.Array.Copy(bWerte1, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case (DataType.ByteTemp):
                    // Same offset rule as the item-based writers: "-10" is stored as 20 and "-35"
                    // as 250.
                    int sWert3 = System.Convert.ToInt16(sValue);
                    if (-30 <= sWert3 && sWert3 <= 204)
                        sWert1 = sWert3 + 30;
                    else
                        sWert1 = sWert3 + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(sWert1);
                    break;
                case (DataType.ByteRoomRef):
                    // Parsed with a dot as decimal separator on every PC. The caller passes this
                    // type uncut, so "21.5" gives 43.
                    double d = System.Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    sWert1 = (int)(d * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(sWert1);
                    break;
                case (DataType.DayOfYear):
                    // Expects a day-of-year string. In a non-leap current year, "74" is stored as
                    // day 15 at nPos and month 3 at nPos + 1.
                    sWert1 = GetDate(sValue);
                    System.Array.Copy(BitConverter.GetBytes(sWert1), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case (DataType.Text):
                    int nstrLen;
                    // The byte count comes from the subtype, and the field is padded with zeros or
                    // cut to that length.
                    nstrLen = int.Parse(dbEntry.strSubType);
                    byte[] asciiBytes;
                    asciiBytes = Encoding.ASCII.GetBytes(sValue);
                    for (int j = 0; j < nstrLen; j++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = j < asciiBytes.Length ? asciiBytes[j] : (byte)0;
                    break;
                case (DataType.ByteArray):
                    {
                        int nstrLen1;
                        nstrLen1 = int.Parse(dbEntry.strSubType);
                        int Dummy;
                        Dummy = sValue.Length;
                        String strHexData = sValue;
                        // Pads with '0' to twice the byte count and parses each character pair as
                        // hex, as in ParameterWerteInReglerabbildKopieren.
                        for (int j = Dummy; j < nstrLen1 * 2; j++)
                            strHexData = strHexData + "0";
                        for (int j = 0; j < nstrLen1; j++)
                            Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(strHexData.Substring(j * 2, 2), 16);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes one item with the same encoding for each type as
        /// ParameterWerteInReglerabbildKopieren, but without the IBaseParameter check and without
        /// duplicate pairing, so an item whose number is in aDoppelteSDCEintraegeMitAndererRange is
        /// written too. Any exception leaves the image as far as it got and returns without error.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY db_data = new DB_ENTRY();
                    db_data = GetXMLData(a_data, dbSPPTabelle);
                    //Kopieren der Werte in das Datenabbild
                    int msgCommunicationItem = int.Parse(a_data.communicationItem);
                    bool zzz = true;
                    DataType type = (DataType)Int32.Parse(db_data.strType);

                    int nStrLen = 0;
                    int bitPos = 0;
                    int bitMask = 0;
                    int nFirst = 0;
                    int Pre1;
                    double d = 0;
                    int Index;
                    Index = 99999;
                    if (db_data.strSubType != "")
                    {
                        if ((DataType)Int32.Parse(db_data.strType) == DataType.ByteArray || (DataType)Int32.Parse(db_data.strType) == DataType.Text)
                        {
                            nStrLen = int.Parse(db_data.strSubType);
                        }
                        else if ((DataType)Int32.Parse(db_data.strType) == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nFirst = int.Parse(db_data.strSubType);
                        }
                        else if ((DataType)Int32.Parse(db_data.strType) == DataType.ErrMsgCodeFrom2Reg)
                        {
                            Pre1 = db_data.strSubType.IndexOf(',');
                            Index = int.Parse(db_data.strSubType.Substring(Pre1 + 1));
                            bitPos = int.Parse(db_data.strSubType.Substring(0, Pre1));
                            bitMask = 1 << bitPos;
                        }
                        else
                        {
                            bitPos = int.Parse(db_data.strSubType);
                            bitMask = 1 << bitPos;
                        }    //Bitdefinition
                    }

                    byte Wert1 = 0;
                    // zzz is never cleared here, so the switch always runs.
                    if (zzz == true)
                    {
                        switch ((DataType)Int32.Parse(db_data.strType))
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                Wert1 = System.Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[db_data.nPos] = Wert1;
                                break;
                            case (DataType.BitsInByte):
                                // Bits 8 to 15 are written into nPos + 1 through a 16-bit
                                // read-modify-write; lower bits change only nPos.
                                if (bitPos > 7)
                                {
                                    ushort aa;
                                    Wert1 = System.Convert.ToByte(a_data.intValue);
                                    aa = Regler.aDatentraegerabbild[db_data.nPos];
                                    aa += (ushort)(Regler.aDatentraegerabbild[db_data.nPos + 1] << 8);
                                    aa = (ushort)(aa & ~bitMask);
                                    aa = (ushort)(aa | (Wert1 << bitPos));
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)aa;
                                    Regler.aDatentraegerabbild[db_data.nPos + 1] = (byte)(aa >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & ~bitMask);
                                    Wert1 = System.Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | (Wert1 << bitPos));
                                }
                                break;
                            case (DataType.ErrMsgCodeFrom2Reg):
                                int i_wert1 = 0;
                                int i_wert2 = 0;
                                // Same mapping as the bulk writer: 2 gives bits (0,0), 1 gives
                                // (1,1) and 0 gives (0,1) at nPos and Index.
                                if (System.Convert.ToByte(a_data.intValue) == 2)
                                { i_wert1 = 0; i_wert2 = 0; }

                                if (System.Convert.ToByte(a_data.intValue) == 1)
                                { i_wert1 = 1; i_wert2 = 1; }

                                if (System.Convert.ToByte(a_data.intValue) == 0)
                                { i_wert1 = 0; i_wert2 = 1; }

                                if (bitPos > 7)
                                {
                                    // Erste Abbildung
                                    ushort sWert;
                                    sWert = Regler.aDatentraegerabbild[db_data.nPos];
                                    sWert += (ushort)(Regler.aDatentraegerabbild[db_data.nPos + 1] << 8);

                                    //Zweite Abbildung
                                    ushort sWert2;
                                    sWert2 = Regler.aDatentraegerabbild[Index];
                                    sWert2 += (ushort)(Regler.aDatentraegerabbild[Index + 1] << 8);

                                    sWert = (ushort)(sWert & ~bitMask);
                                    sWert2 = (ushort)(sWert2 & ~bitMask);
                                    sWert = (ushort)(sWert | (i_wert1 << bitPos));
                                    sWert2 = (ushort)(sWert2 | (i_wert2 << bitPos));
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)sWert;
                                    Regler.aDatentraegerabbild[db_data.nPos + 1] = (byte)(sWert >> 8);
                                    Regler.aDatentraegerabbild[Index] = (byte)sWert2;
                                    Regler.aDatentraegerabbild[Index + 1] = (byte)(sWert2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & ~bitMask);
                                    Regler.aDatentraegerabbild[Index] = (byte)(Regler.aDatentraegerabbild[Index] & ~bitMask);
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | (i_wert1 << bitPos));
                                    Regler.aDatentraegerabbild[Index] = (byte)(Regler.aDatentraegerabbild[Index] | (i_wert2 << bitPos));
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nFirst == 1)
                                {
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | System.Convert.ToByte(a_data.intValue));

                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] & 0x7F);
                                    Regler.aDatentraegerabbild[db_data.nPos] = (byte)(Regler.aDatentraegerabbild[db_data.nPos] | System.Convert.ToByte(a_data.intValue));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Only the low two bytes of the int are copied; values outside 0
                                // to 65535 throw.
                                int sWert1 = System.Convert.ToUInt16(a_data.intValue);
                                byte[] bWerte1 = BitConverter.GetBytes(sWert1);
                                System.Array.Copy(bWerte1, 0, Regler.aDatentraegerabbild, db_data.nPos, 2);
                                break;
                            case (DataType.ByteTemp):
                                int sWert3 = System.Convert.ToInt16(a_data.intValue);
                                if (-30 <= sWert3 && sWert3 <= 204)
                                    sWert1 = sWert3 + 30;
                                else
                                    sWert1 = sWert3 + 285;
                                Regler.aDatentraegerabbild[db_data.nPos] = System.Convert.ToByte(sWert1);
                                break;
                            case (DataType.ByteRoomRef):
                                d = a_data.doubleValue;
                                // Half-step encoding with truncation: 21.5 gives 43.
                                sWert1 = (int)(d * 2);
                                Regler.aDatentraegerabbild[db_data.nPos] = System.Convert.ToByte(sWert1);
                                break;
                            case (DataType.DayOfYear):
                                sWert1 = GetDate(a_data.Value);
                                System.Array.Copy(BitConverter.GetBytes(sWert1), 0, Regler.aDatentraegerabbild, db_data.nPos, 2);
                                break;
                            case (DataType.Text):
                                byte[] asciiBytes;
                                asciiBytes = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int j = 0; j < nStrLen; j++)
                                    Regler.aDatentraegerabbild[db_data.nPos + j] = j < asciiBytes.Length ? asciiBytes[j] : (byte)0;
                                break;
                            case (DataType.ByteArray):
                                {
                                    int Dummy;
                                    Dummy = a_data.Value.Length;
                                    String strHexData = a_data.Value;
                                    // Short hex strings are padded with '0' up to 2 × nStrLen
                                    // characters before each pair is parsed.
                                    for (int j = Dummy; j < nStrLen * 2; j++)
                                        strHexData = strHexData + "0";
                                    for (int j = 0; j < nStrLen; j++)
                                        Regler.aDatentraegerabbild[db_data.nPos + j] = Convert.ToByte(strHexData.Substring(j * 2, 2), 16);
                                }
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

        /// <summary>
        /// Converts communicationItem to an int and returns the table entry for it. A non-numeric
        /// item throws FormatException and a missing key throws KeyNotFoundException; callers catch
        /// both and skip the item.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY db_data = new DB_ENTRY();
            int GDefpNr = System.Convert.ToInt32(stTreeItem.communicationItem);
            db_data = dbSPPTabelle[GDefpNr];
            return db_data;
        }

        /**********************************************************************
        * @function    : SetDayOfYear
        * @Parameters  :
        * <parameter name = «nMonth»> The month of year 1/2/... </parameter>
        * <parameter name = «nDay»> The day of month 1/2/... </parameter>
        * <parameter name = «strDatex»> The day of year as string </parameter>
        *
        * @Comment     : day of year from month and day
        *
        * @Return      : 0
        **********************************************************************/
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int i = 1;
            int nDayofYear = 0;

            // Adds the lengths of all months before nMonth, then the day, so month 3 day 15 gives
            // 31 + 28 + 15 = 74. Month 0 or 1 adds nothing. A month of 14 or more, such as 0xFF
            // from the pre-filled image, makes DaysInMonth throw when i reaches 13.
            while (i < nMonth)
            {
                // Month lengths come from DateTime.Now.Year, so the same month and day give 75
                // instead of 74 in a leap year.
                nDayofYear += DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }

            nDayofYear += nDay;

            strDatex = nDayofYear.ToString();

            return 0;
        }

        /**********************************************************************
        * @function    : GetDate
        * @Parameters  :
        * <parameter name = «strDatum»> The day of year as string </parameter>
        *
        * @Comment     : month (high byte) and day (low byte) from the day of year
        *
        * @Return      : The packed date
        **********************************************************************/
        private static int GetDate(String strDatum)
        {
            int nDateT = 0;
            int i = 1;
            int DayData = 0;
            int DayCount = 0;
            int nDate = System.Convert.ToInt32(strDatum);

            // Adds month lengths until the running total reaches nDate, and i is then the month.
            // For "74" in a non-leap year the totals are 31, 59 and 90, so i ends at 3.
            while (true)
            {
                DayCount += DateTime.DaysInMonth(DateTime.Now.Year, i);
                if (DayCount >= nDate) { break; }
                i++;
            }

            // Taking off the last month leaves the days before it: 90 - 31 = 59, day 74 - 59 = 15,
            // result (3 << 8) + 15 = 0x030F. A day past the year's length drives i to 13 and
            // DaysInMonth throws. A value of 0 or less stops in month 1 and is added to 256.
            DayCount -= DateTime.DaysInMonth(DateTime.Now.Year, i);
            DayData = nDate - DayCount;
            nDateT = (i << 8) + DayData;

            return nDateT;
        }

        /// <summary>
        /// Walks a_data with one cursor, i1, and expects the items after the STARTREGLERABBILD
        /// marker in a fixed order: CO blocks, PA blocks, time program directories, the
        /// HANDBETRIEBANFANG section, then the ANFANGWMZCONVERSION group. Counts in
        /// Regler.stSichtbarkeit decide how many items each block consumes, so counts and list
        /// layout must match or flags land on the wrong items. Exceptions from the walk reach the
        /// caller.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i1 = 0;
            int i4 = 0, i5 = 0, i6 = 0, i7 = 0, i8 = 0, i9 = 0;
            // A copy of the struct, but its arrays are shared with Regler; the walk only reads
            // them.
            Verriegelungen st = Regler.stSichtbarkeit;

            while (true)
            {
                // Leaves i1 just past the marker. Without the marker the loop runs off the end and
                // throws ArgumentOutOfRangeException.
                if (a_data[i1++].name == "STARTREGLERABBILD") //es wird erst ab aussen positioniert nach anfang
                    break;
            }

            ///Control operation level
            try
            {
                // Each CO block is a directory item, an item whose name is a number (kept in i8),
                // and then for each FB an FB item, one more item, its parameters and a closing
                // item.
                for (i5 = 0; i5 < st.nCOAnzahl; i5++) //nCO anzahl der level
                {
                    COStruct co = st.astCOs[i5];

                    // bSichtbar 1 sets FlagVisible in the directory flags; any other value clears
                    // it.
                    if (co.bSichtbar == 1)
                        a_data[i1].directoryFlags = a_data[i1].directoryFlags | TDirectoryFlags.FlagVisible;
                    else
                        a_data[i1].directoryFlags = a_data[i1].directoryFlags & ~TDirectoryFlags.FlagVisible;
                    i1++;

                    // The name must parse as an int, or Convert.ToInt32 throws and the walk stops
                    // with the exception.
                    i8 = Convert.ToInt32(a_data[i1].name);
                    i1++;
                    for (i4 = 0; i4 < co.nFBAnzahl; i4++)
                    {
                        // The CO's visibility sets or clears FlagVisible on the FB item, while the
                        // FB's own bSichtbar controls FlagHide, so the two flags are set
                        // independently.
                        if (co.bSichtbar == 1)
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagVisible;    //für abschließende Container
                        else
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;

                        FBStruct fb = co.astFBs[i4];

                        if (fb.bSichtbar == 1)
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagHide;
                        else
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagHide;

                        // Steps over the FB item and the item after it to reach the first
                        // parameter.
                        i1 += 2;


                        if (fb.nFBParameterAnzahl == 0)
                        {
                            // With no parameter count, every item up to FBPARAMETERENDE is hidden
                            // and takes the CO's FlagVisible state, then the cursor steps past the
                            // marker. A missing marker runs off the list and throws.
                            while (
                                 a_data[i1].name != "FBPARAMETERENDE")
                            {
                                if (co.bSichtbar == 1)
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagVisible;    //für abschließende Container
                                else
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;

                                a_data[i1++].parameterFlags |= TParameterFlags.FlagHide;

                            }
                            i1++;
                        }
                        else
                        {
                            // Exactly nFBParameterAnzahl items are flagged, each hidden unless
                            // aFBParameterSichtbar holds 1 at its position; the count must be 30
                            // or less.
                            for (i6 = 0; i6 < fb.nFBParameterAnzahl; i6++)
                            {
                                if (co.bSichtbar == 1)
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagVisible;    //für abschließende Container
                                else
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;

                                if (fb.aFBParameterSichtbar[i6] == 1)
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagHide;
                                else
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagHide;
                                i1++;


                            }

                            #region Sonderfall: Algo-Einstellungen mit mehr als den FBParametern

                            // If the FB index, parameter count and i8 match the listed enum values
                            // and the next item is not FBPARAMETERENDE, a fixed number of further
                            // items belong to the same FB. They are hidden and lose FlagVisible,
                            // and any that were read-only or status items get their default value
                            // and lose both flags.
                            if (i4 == (int)TrovisDllGemeinsameKlassen.Globals.TrovisView4Globals.enErlaubteEinstellungenCO4ReglerAlgorithmus.e1_REGLERALGORITHMEN
                                && fb.nFBParameterAnzahl == (int)TrovisDllGemeinsameKlassen.Globals.TrovisView4Globals.enErlaubteEinstellungenCO4ReglerAlgorithmus.e1_AnzahlAngezeigteFBAlgorithmenParameter
                                && i8 == (int)TrovisDllGemeinsameKlassen.COParameterIDs.enImCO4ParamterID.eAlgorithmus_Typ
                                && a_data[i1].name != "FBPARAMETERENDE")
                            {
                                for (int iTemp = 0; iTemp < (int)TrovisDllGemeinsameKlassen.Globals.TrovisView4Globals.enErlaubteEinstellungenCO4ReglerAlgorithmus.e9_AnzahlAngezeigteVerwendeteAlgorithmenParameter; iTemp++)
                                {
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagHide;
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;
                                    if ((a_data[i1].parameterFlags & (TParameterFlags.FlagReadOnly | TParameterFlags.FlagStatus)) != 0)
                                    {
                                        a_data[i1].Value = a_data[i1].defaultValue;
                                        a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~(TParameterFlags.FlagStatus | TParameterFlags.FlagReadOnly);
                                    }
                                    i1++;
                                }
                            }

                            #endregion Sonderfall: Algo-Einstellungen mit mehr als den FBParametern

                            #region Sonderfall: Algo-Einstellungen mit mehr als den FBParametern

                            // Same handling for the second enum combination; both checks use the
                            // same count of extra items.
                            if (i4 == (int)TrovisDllGemeinsameKlassen.Globals.TrovisView4Globals.enErlaubteEinstellungenCO4ReglerAlgorithmus.e3_REGLERALGORITHMEN3
                                && fb.nFBParameterAnzahl == (int)TrovisDllGemeinsameKlassen.Globals.TrovisView4Globals.enErlaubteEinstellungenCO4ReglerAlgorithmus.e3_AnzahlAngezeigteFBAlgorithmenParameter3
                                && i8 == (int)TrovisDllGemeinsameKlassen.COParameterIDs.enImCO4ParamterID.eAlgorithmus_Typ
                                && a_data[i1].name != "FBPARAMETERENDE")
                            {
                                for (int iTemp = 0; iTemp < (int)TrovisDllGemeinsameKlassen.Globals.TrovisView4Globals.enErlaubteEinstellungenCO4ReglerAlgorithmus.e9_AnzahlAngezeigteVerwendeteAlgorithmenParameter; iTemp++)
                                {
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagHide;
                                    a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;
                                    if ((a_data[i1].parameterFlags & (TParameterFlags.FlagReadOnly | TParameterFlags.FlagStatus)) != 0)
                                    {
                                        a_data[i1].Value = a_data[i1].defaultValue;
                                        a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~(TParameterFlags.FlagStatus | TParameterFlags.FlagReadOnly);
                                    }
                                    i1++;
                                }
                            }
                            #endregion Sonderfall: Algo-Einstellungen mit mehr als den FBParametern

                            // Steps one item further, past the item that ends this FB's
                            // parameters.
                            i1++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            ///Programmaufrufe
            try
            {
                // Each PA block is a directory item, an item whose name is a number (i9), and then
                // nParameterAnzahl parameter items; no closing item follows.
                for (i5 = 0; i5 < st.nPAAnzahl; i5++)
                {
                    PAStruct pa = st.astPAs[i5];

                    if (pa.bSichtbar == 1)
                        a_data[i1].directoryFlags = a_data[i1].directoryFlags | TDirectoryFlags.FlagVisible;
                    else
                        a_data[i1].directoryFlags = a_data[i1].directoryFlags & ~TDirectoryFlags.FlagVisible;
                    i1++;

                    // The name must parse as an int. For 5, the PA directory item above is made
                    // visible whatever bSichtbar says, while its parameters are still flagged
                    // below.
                    i9 = Convert.ToInt32(a_data[i1].name);
                    if (i9 == 5)  ///beim biasprogramm ist das Wegblenden der parameter gewünscht , aber das programm aufruf  im 5sec takt 
                    {
                        a_data[i1 - 1].directoryFlags = a_data[i1 - 1].directoryFlags | TDirectoryFlags.FlagVisible;
                    }

                    i1++;

                    i7 = 0;
                    for (i4 = 0; i4 < pa.nParameterAnzahl; i4++)
                    {
                        // A parameter is shown only when the PA flag and its own entry are both 1;
                        // otherwise it gets FlagHide and loses FlagVisible.
                        if (pa.bSichtbar == 1 && pa.aPAParameterSichtbar[i4] == 1)
                        {
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagHide;
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagHide;
                            a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;

                            #region Error Flags setzen, wenn Parameter noupload ist

                            // nTestError covers FlagHide and FlagInvalid so that both can be
                            // cleared in one step.
                            TParameterFlags nTestError = TParameterFlags.FlagHide | TParameterFlags.FlagInvalid; ;

                            // PAPARAMETERDUMMY items are only hidden. All others must have a
                            // numeric communicationItem, or int.Parse throws out of the walk.
                            if (a_data[i1].name != "PAPARAMETERDUMMY")
                            {
                                i7 = int.Parse(a_data[i1].communicationItem);
                                // Clears the range error, hide and invalid flags for numbers 117
                                // to 119.
                                ErrorFlagsFBParameterUeberpruefen(ref a_data, i1);

                                int nTemp = 0;
                                // Items whose numbers are in aDoppelteSDCEintraegeMitAndererRange
                                // lose FlagVisible. If a range error is also set, the error flags
                                // and FlagHide are cleared and Value is reset to its default, so
                                // the item ends with neither FlagHide nor FlagVisible and
                                // ParameterWerteInReglerabbildKopieren leaves it out of duplicate
                                // pairing.
                                for (nTemp = 0; nTemp < aDoppelteSDCEintraegeMitAndererRange.Length; nTemp++)
                                {
                                    if (i7 == aDoppelteSDCEintraegeMitAndererRange[nTemp])
                                    {
                                        a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;

                                        if ((a_data[i1].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            // errors löschen
                                            a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~nTestError;
                                            a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagRangeError;

                                            a_data[i1].Value = a_data[i1].defaultValue;

                                            // After the reset, values below minValue or above
                                            // maxValue are clamped through doubleValue;
                                            // double.Parse uses the current culture.
                                            if (double.Parse(a_data[i1].Value) < a_data[i1].minValue)
                                                a_data[i1].doubleValue = a_data[i1].minValue;
                                            else if (double.Parse(a_data[i1].Value) > a_data[i1].maxValue)
                                                a_data[i1].doubleValue = a_data[i1].maxValue;
                                        }
                                    }
                                }
                            }

                            #endregion Error Flags setzen, wenn Parameter noupload ist
                        }
                        i1++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            ///Anzahl Zeitprogramme
            byte[] aZP = st.stZPs.aSichtbar;
            // For each time program, the cursor skips to the next item whose runtime type name
            // contains DIRECTORYTABLE in any case, sets or clears its FlagVisible from aSichtbar,
            // and steps past it.
            for (i5 = 0; i5 < st.stZPs.nAnzahlZeitprogramme; i5++)
            {
                //Verzeichnis leicht anpassen
                while (a_data[i1].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    i1++;
                }

                if (aZP[i5] == 1)
                {
                    a_data[i1].directoryFlags = a_data[i1].directoryFlags | TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[i1].directoryFlags = a_data[i1].directoryFlags & ~TDirectoryFlags.FlagVisible;
                }
                i1++;
            }

            ///Handbetrieb
            while (a_data[i1].name != "HANDBETRIEBANFANG")
            {
                i1++;
            }
            // Steps past the HANDBETRIEBANFANG marker; if the marker is missing, the cursor leaves
            // the list and throws.
            i1++;
            byte[] aHand = st.stHandbetrieb.aSichtbar;
            // Only nAnzahlItems - 1 items are set. Each gains or loses FlagVisible, and FlagHide
            // is left alone.
            for (i5 = 0; i5 < st.stHandbetrieb.nAnzahlItems - 1; i5++)
            {
                //Parameter leicht anpassen

                if (aHand[i5] == 1)
                {
                    a_data[i1].parameterFlags = a_data[i1].parameterFlags | TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[i1].parameterFlags = a_data[i1].parameterFlags & ~TParameterFlags.FlagVisible;
                }
                i1++;
            }

            ///Wert Konvertierung

            if (i1 >= a_data.Count)
            {
                // Returns without error here if the sections above used up the list, or below if
                // ANFANGWMZCONVERSION is absent.
                return;
            }


            while (a_data[i1].name != "ANFANGWMZCONVERSION") //wert konversion Re-77
            {
                i1++;
                if (i1 >= a_data.Count)
                {
                    return;
                }
            }

            // Reads seven values at fixed offsets after the marker: +1 to +4 are switches, where
            // any nonzero value counts as on, and +5 to +7 are counters. Three groups of four
            // items follow at +8, +12 and +16, so at least 19 items must follow the marker.
            int ns = a_data[i1 + 1].intValue;
            bool bEnabledNOMKorrSek1 = true;
            if (ns == 0) bEnabledNOMKorrSek1 = false;
            int s = a_data[i1 + 2].intValue;
            bool bEnabledNOMKorrSek2 = true;
            if (s == 0) bEnabledNOMKorrSek2 = false;
            int n = a_data[i1 + 3].intValue;
            bool bEnabledNOMKorrSek3 = true;
            if (n == 0) bEnabledNOMKorrSek3 = false;
            int e = a_data[i1 + 4].intValue;
            bool bEnabledNOMKorrSek4 = true;
            if (e == 0) bEnabledNOMKorrSek4 = false;
            int count = a_data[i1 + 5].intValue;
            int countNS = a_data[i1 + 6].intValue;
            int countE = a_data[i1 + 7].intValue;

            //NOM
            for (i4 = 0; i4 < 4; i4++)
            {
                // The +12 and +16 groups start hidden and without FlagVisible; the +8 group keeps
                // its flags.
                a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 12 + i4].parameterFlags | TParameterFlags.FlagHide;
                a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 12 + i4].parameterFlags & ~TParameterFlags.FlagVisible;

                a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 12 + 4 + i4].parameterFlags | TParameterFlags.FlagHide;
                a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 12 + 4 + i4].parameterFlags & ~TParameterFlags.FlagVisible;
            }

            if (countNS == 0 && bEnabledNOMKorrSek1 && bEnabledNOMKorrSek3)
                for (i4 = 0; i4 < 4; i4++)
                {
                    a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 12 + i4].parameterFlags | TParameterFlags.FlagHide;
                    a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 12 + i4].parameterFlags & ~TParameterFlags.FlagVisible;

                    a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 12 + 4 + i4].parameterFlags | TParameterFlags.FlagHide;
                    a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 12 + 4 + i4].parameterFlags & ~TParameterFlags.FlagVisible;
                }

            // With count 0 and switches 1 and 2 on, the +12 group takes over the flags of the +8
            // group, the +8 group is then hidden, and the +16 group stays hidden.
            if (count == 0 && bEnabledNOMKorrSek1 && bEnabledNOMKorrSek2)
                for (i4 = 0; i4 < 4; i4++)
                {
                    a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 8 + i4].parameterFlags;
                    a_data[i1 + 8 + i4].parameterFlags = a_data[i1 + 8 + i4].parameterFlags | TParameterFlags.FlagHide;
                    a_data[i1 + 8 + i4].parameterFlags = a_data[i1 + 8 + i4].parameterFlags & ~TParameterFlags.FlagVisible;

                    a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 12 + 4 + i4].parameterFlags | TParameterFlags.FlagHide;
                    a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 12 + 4 + i4].parameterFlags & ~TParameterFlags.FlagVisible;
                }


            // With countE 0 and switches 1 and 4 on, the +16 group takes the +8 flags instead. If
            // the previous block also ran, the +8 group is already hidden at this point, so all
            // three groups end hidden.
            if (countE == 0 && bEnabledNOMKorrSek1 && bEnabledNOMKorrSek4)
                for (i4 = 0; i4 < 4; i4++)
                {
                    a_data[i1 + 12 + 4 + i4].parameterFlags = a_data[i1 + 8 + i4].parameterFlags;
                    a_data[i1 + 8 + i4].parameterFlags = a_data[i1 + 8 + i4].parameterFlags | TParameterFlags.FlagHide;
                    a_data[i1 + 8 + i4].parameterFlags = a_data[i1 + 8 + i4].parameterFlags & ~TParameterFlags.FlagVisible;

                    a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 12 + i4].parameterFlags | TParameterFlags.FlagHide;
                    a_data[i1 + 12 + i4].parameterFlags = a_data[i1 + 12 + i4].parameterFlags & ~TParameterFlags.FlagVisible;
                }
        }
        /// <summary>
        /// Überprüft Parametern ob es nicht als NoUploadParameter bei der Folgendebedingung angezeigt werden sollte
        /// </summary>
        /// <param name="ni">blockindex</param>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // Acts only when the item's number is in aSDCEintraegeFBParameterOhneRangeError and
            // FlagRangeError is set, and then clears FlagRangeError, FlagHide and FlagInvalid. A
            // non-numeric communicationItem is swallowed by the empty catch and leaves the flags
            // unchanged.
            try
            {
                int iTemp = int.Parse(a_data[ni].communicationItem);
                TParameterFlags nTestError = TParameterFlags.FlagHide | TParameterFlags.FlagInvalid;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (iTemp == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~nTestError;
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch 
            { }
        }
    }
}
