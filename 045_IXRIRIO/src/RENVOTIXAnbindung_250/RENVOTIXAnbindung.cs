/*
 * Converts between a flat 8192-byte device image and a list of tree items that hold parameter
 * values and visibility flags. A table keyed by SPP number gives each parameter's data type,
 * sub-type and byte position, and values use it in both directions: ParameterWerteAuslesen decodes
 * image bytes into item values, while ParameterWerteInReglerabbildKopieren and
 * EinzelnenParameterWertInReglerabbildKopieren encode item values back into the image.
 * VerriegelungenAuslesen walks the same list through a fixed order of marker items and applies the
 * visibility blocks held in Reglerabbild.stSichtbarkeit to directory and parameter flags.
 * ReglerAbbildGenerieren first builds a fresh image and then copies values into it.
 * ReglerdatenImportieren reads values before it applies visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using System.Xml;
using IXRIRIO.SdcMemoryModuleKT;
using System.Runtime.InteropServices;

namespace IXRIRIO.RENVOTIXAnbindung_250
{
    /// <summary>
    /// Holds no instance state; the only shared data are the read-only lookup arrays below, so
    /// every method works solely on the list, image and table passed in. Reglerabbild is a struct
    /// passed by value, so the methods change the caller's data only through its arrays, such as
    /// aDatentraegerabbild, which are shared references. Assigning a new array or field to the
    /// Regler parameter itself would not reach the caller.
    /// </summary>
    public static class RENVOTIXAnbindung
    {

        //zusätzlich nachgerüstete SPPs ab 3041 in der Online/Download Sicht im TV4
        static int[] aDoppelteSDCEintraegeMitAndererRange = { 9, 10, 5, 22, 23, 24, 28, 29, 39, 40, 76, 129, 133, 134, 144, 145,
                                                            3052, 3220, 3221, 3280, 3281, 3301, 3309, 3312, 3340, 3341, 3361, 3369, 3372, 3391, 3394 };

        /// <summary>
        /// SPP numbers checked in ParameterWerteInReglerabbildKopieren only after an SPP has
        /// matched aDoppelteSDCEintraegeMitAndererRange a second time. For these, a default-valued
        /// second item keeps its own value instead of taking the first item's value, and a
        /// non-default second item may overwrite the first item when that first item lacks
        /// FlagVisible. Some numbers, such as 3052, appear in both lists. The list above drives the
        /// duplicate tracking itself and the range-flag reset for PA parameters in
        /// VerriegelungenAuslesen.
        /// </summary>
        static int[] aDoppelteSDCEintraegeOhneAndererRange = {  3041, 3042, 3052, 3099, 3100, 3101, 3107, 3108, 3310, 3313, 3370, 3373,
                                                                17, 7193, 36, 7195, 141, 7197, 3242, 7199, 3302, 7201, 3362, 7203 };
        

        /// <summary>
        /// Maps a nibble 0 to 15 to its upper-case hex digit when ByteArray parameters are turned
        /// into text; the byte 0x3C becomes "3C" from entries 3 and 12.
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        #region Strukturen
        /// <summary>
        /// Sequential layout with Pack = 1 removes all padding, so each struct below has the exact
        /// unmanaged size of its fields; PAStruct takes 1 + 4 + 60 = 65 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct 
        {
            /// <summary>
            /// VerriegelungenAuslesen treats the PA as visible only when this is exactly 1; any
            /// other value counts as hidden.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of leading entries of aPAParameterSichtbar that VerriegelungenAuslesen
            /// consumes, one list item each; it must not exceed 60.
            /// </summary>
            public int nParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// Allocates the full 60-byte array because ByValArray marshalling needs an array of
            /// the SizeConst length; a default PAStruct value has a null array. The count parameter
            /// is a byte, so counts above 255 cannot be passed here.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Packed to 1 + 4 + 30 = 35 bytes per FB; COStruct embeds 48 of them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct //Struktur die !! alle !! SPP eines FB enthaelt. Egal ob sie ein oder ausgeblender werden muessen
        {
            /// <summary>
            /// 1 clears FlagHide on the FB item in VerriegelungenAuslesen; any other value sets it.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Zero means no per-parameter data: VerriegelungenAuslesen then hides every item up to
            /// the FBPARAMETERENDE marker instead of reading aFBParameterSichtbar.
            /// </summary>
            public int nFBParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30-byte array so the value marshals at its declared size.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }


        /// <summary>
        /// One CO block, 1 + 4 + 48 × 35 = 1685 bytes when marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// Also decides FlagVisible for the FB items and every parameter item inside this CO.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// How many of the 48 astFBs entries VerriegelungenAuslesen walks.
            /// </summary>
            public int nFBAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            /// <summary>
            /// Fills all 48 FB slots with allocated arrays so nested marshalling finds no null
            /// array.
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
        /// Visibility of up to ten entries, each matched to a directory-table item in
        /// VerriegelungenAuslesen; packed to 4 + 10 = 14 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Count of aSichtbar entries used; more than 10 would index past the array.
            /// </summary>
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
        /// Visibility of the items that follow HANDBETRIEBANFANG; packed to 4 + 50 = 54 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen processes only nAnzahlItems - 1 entries, so a count of 0 or 1
            /// touches no item.
            /// </summary>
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
        /// Combines all visibility blocks; the packed size is 4 + 13 × 1685 + 4 + 13 × 65 + 14 + 54
        /// = 22826 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Number of leading astCOs entries used, at most 13.
            /// </summary>
            public int nCOAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;

            /// <summary>
            /// Number of leading astPAs entries used, at most 13.
            /// </summary>
            public int nPAAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Allocates all 13 CO entries, all 13 PA entries and both nested structs, so every
            /// embedded array exists before the value is marshalled or read.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    astPAs[i] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }


        }


        /// <summary>
        /// Packed to 14 bytes and laid out after stSichtbarkeit inside Reglerabbild.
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
        /// Whole exchange record: the 8192-byte image, then the visibility blocks, then the
        /// globals, giving 8192 + 22826 + 14 = 31032 bytes with Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// Byte positions from the SPP table index directly into this array, so every nPos plus
            /// the width of its type must stay below 8192.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)]
            public byte[] aDatentraegerabbild;

            /// <summary>
            /// Only VerriegelungenAuslesen reads this; the value methods never touch it.
            /// </summary>
            public Verriegelungen stSichtbarkeit;

            public GlobalsStruct stGlobals;


            /// <summary>
            /// Calling this constructor, with any byte, allocates the image and all nested arrays.
            /// A default Reglerabbild has a null image, and every method here dereferences the
            /// image.
            /// </summary>
            public Reglerabbild(byte dummy)	// dummy ist ein Dummy-Parameter
            {
                this.aDatentraegerabbild = new byte[8192];		// Mit dem new-Operator wird die 
                this.stSichtbarkeit = new Verriegelungen(0,0);		// Eingebettete struct korrekt instanziert
                this.stGlobals = new GlobalsStruct(0);		// Eingebettete struct korrekt instanziert
            }
        }

        #endregion Strukturen

      //----------------------------------------------------------------------
        //  Funktionname :			ReglerdatenImportieren
        //
        //  Kurzbeschreibung:		Datenträgerabbild anlegen
        //							mit Records vom Daten-Grid füllen
        //
        //  Parameter:				a_data	:		Daten des RENVOTIX Projekts
        //                          Regler  :       Datenträgerabbild + Verriegelungen
        //
        //  Rückgabewert
        //
        //----------------------------------------------------------------------
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // Values are decoded first and visibility applied second. VerriegelungenAuslesen
                // may replace just-read values with defaults when their items carry range flags,
                // and reading in the other order would overwrite those defaults again.
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
               
                // Expects the list to contain the marker items STARTREGLERABBILD and
                // HANDBETRIEBANFANG, laid out in the order VerriegelungenAuslesen walks them.
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Builds a device image from scratch. Every byte starts at 0xFF, three ranges are cleared
        /// to 0, parameter 130's value is placed at a position looked up in an XML description, and
        /// finally all parameter values are encoded. a_data must hold at least one item, because
        /// the database reached through a_data[0] supplies the protocol table, the module directory
        /// and parameter 130.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {


            int i = 0;

            // 0xFF is the filler left in every byte that no later step writes.
            for (i = 0; i < 8192; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }//end for

            // Konfigurationseingänge
            for (i = 4; i <= 27; i++) Regler.aDatentraegerabbild[i] = 0x00;
            // Together with the loop above, these clear bytes 4..27, 323..337 and 370..405
            // inclusive, that is 24, 15 and 36 bytes, before any value is encoded.
            for (i = 323; i <= 337; i++) Regler.aDatentraegerabbild[i] = 0x00;
            for (i = 370; i <= 405; i++) Regler.aDatentraegerabbild[i] = 0x00;

            // The XML file name and the topic come from the protocol table's communication
            // parameters.
            IBaseSdcTable sdcTable = a_data[0].database.currentMainTable.currentSdcProtocolTable;
            string fileName = sdcTable.getCommunicationParameterValue("DatabaseFilename");
            // When DatabaseFilename is absent, the name is DatabaseFile plus ".xml".
            if (fileName == null) fileName = sdcTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topic = sdcTable.getCommunicationParameterValue("Topic");
            XmlDocument doc = new XmlDocument();
            // The file is expected one directory above the module directory. If Load throws,
            // nothing below runs and the image stays filled but without parameter values.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + fileName);
            XmlNode root = doc.DocumentElement;
            // Selects the Geraeteliste element whose Topic child equals the topic, then that
            // element's Tabelle child; the child's text names the element type that holds the
            // positions. If no topic matches, the first SelectSingleNode returns null and the
            // chained call throws.
            XmlNode tableNode = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic)).SelectSingleNode("./Tabelle");
            // Looks up the element of that name with ID 130 anywhere below the root and reads its
            // Position text, a byte offset into the image. The topic and the table name are
            // inserted into the XPath text unchanged.
            string positionString = root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", tableNode.InnerXml)).SelectSingleNode("./Position").InnerXml;
            int nPos = Int32.Parse(positionString);
            // Parameter 130's integer value must lie in 0..65535, or Convert.ToUInt16 throws.
            UInt16 bitNumber = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
            Byte[] bytes = BitConverter.GetBytes(bitNumber);
            // Writes the two bytes in the machine's byte order, low byte first on little-endian
            // hosts; 0x0102 stores 0x02 at nPos and 0x01 at nPos + 1.
            Array.Copy(bytes, 0, Regler.aDatentraegerabbild, nPos, 2);
            //die Parameterwerte sind neu aus dem Mem ausgelesen worden. Diese bereits in den Gerätemanager geschriebenen
            //Werte in das Datenträgerabbild kopieren.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes every parameter item of a_data from the image using the item's SPP table entry
        /// and writes the result into the item's Value as text. Items that are not IBaseParameter
        /// or have a null communicationItem are skipped. An exception for one item, such as a
        /// missing table key, an unparsable type or a position past the image end, is caught and
        /// the loop continues with the next item, so that item keeps its old Value.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int ni = 0;		// Listenstelle zur Parameterstruktur
            while (ni < a_data.Count)
            {
                try
                {
                    if ((a_data[ni] is IBaseParameter))
                    {
                        if (a_data[ni].communicationItem != null)
                        {
                            DB_ENTRY stXmlEntry = GetXMLData(a_data[ni], dbSPPTabelle);

                            // strType holds the DataType enum's number as text; a non-numeric
                            // value throws and the item is skipped.
                            DataType eDataType = (DataType)Int32.Parse(stXmlEntry.strType);		// Datetype
                            int nBytes = 0;
                            int nBit = 0;
                            int nSubPos = 0;
                            int nSubTypeLength = 0;
                            int nBitMaske = 0;
                            int nBitPos2 = 0;
                            int nTemp = 0;
                            double dTemp = 0;
                            // 99999 marks that no second position was parsed; only
                            // ErrMsgCodeFrom2Reg replaces it.
                            int nBit2 = 99999;

                            // The sub-type is read according to the data type: a byte count for
                            // Text and ByteArray, a selector for ByteWMZ1ModeOrTariff,
                            // "bit,position" for ErrMsgCodeFrom2Reg, and a bit number for every
                            // other type. "3,120" gives nBit 3, mask 0x08 and second position 120.
                            // Types that need no sub-type ignore nBit and the mask.
                            if (stXmlEntry.strSubType != "")
                            {
                                if (eDataType == DataType.ByteArray || eDataType == DataType.Text) //alphanumerisch
                                {
                                    nBytes = Int32.Parse(stXmlEntry.strSubType);
                                }
                                else
                                {
                                    if (eDataType == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nSubTypeLength = Int32.Parse(stXmlEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (eDataType == DataType.ErrMsgCodeFrom2Reg) //Bit
                                        {
                                            nBitPos2 = stXmlEntry.strSubType.IndexOf(',');
                                            nBit2 = Int32.Parse(stXmlEntry.strSubType.Substring(nBitPos2 + 1));
                                            nBit = Int32.Parse(stXmlEntry.strSubType.Substring(0, nBitPos2));
                                            nBitMaske = 1 << nBit;
                                        }
                                        else
                                        {
                                            nBit = Int32.Parse(stXmlEntry.strSubType);
                                            nBitMaske = 1 << nBit;
                                        }
                                    }
                                }
                            }

                            int nTempValue = 0;
                            // Types without a case leave Value unchanged.
                            switch (eDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    //1 Byte
                                    a_data[ni].Value = (Convert.ToUInt32(Regler.aDatentraegerabbild[stXmlEntry.nPos])).ToString();
                                    break;

                                case DataType.BitsInByte:
                                    // Reads two bytes so that bit numbers 8..15 reach the second
                                    // byte; with nBit 9 and the bytes 0x00, 0x02 the result is 1.
                                    // Because two bytes are read, nPos + 1 must lie inside the
                                    // image even for bits 0..7.
                                    nTempValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlEntry.nPos) & nBitMaske) >> nBit;

                                    a_data[ni].Value = nTempValue.ToString();
                                    break;


                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        nTempValue = 0;
                                        // i is the bit at nPos, and x is the same bit in the word
                                        // at the position given after the comma. x = 0 decodes to
                                        // 2; otherwise the value is i, so the pairs (x, i) = (1,
                                        // 1) and (1, 0) decode to 1 and 0. This mirrors the
                                        // encoding in ParameterWerteInReglerabbildKopieren.
                                        int i = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlEntry.nPos) & nBitMaske) >> nBit;
                                        int x = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nBit2) & nBitMaske) >> nBit;

                                        if (x == 0)
                                        {
                                            nTempValue = 0x02;//Auswahl Öffner/Schliesser wird ignoriert --> SPP wird nicht im Geräte Manager angezeigt
                                        }
                                        else
                                        {
                                            nTempValue = i;
                                        }
                                        a_data[ni].Value = nTempValue.ToString();
                                        break;
                                    }

                                case DataType.ByteWMZ1ModeOrTariff://Bit fuer Kommando
                                    {
                                        // Sub-type 1 yields the low seven bits, and any other
                                        // sub-type yields only bit 7, as 0 or 128; for the byte
                                        // 0x85 these are 5 and 128.
                                        if ((nSubTypeLength == 1))
                                        {
                                            a_data[ni].Value = ((Int32)Regler.aDatentraegerabbild[stXmlEntry.nPos] & 0x7F).ToString();
                                        }
                                        else
                                        {
                                            a_data[ni].Value = ((Int32)Regler.aDatentraegerabbild[stXmlEntry.nPos] & 0x80).ToString();
                                        }
                                   }
                                   break;

                                // Both 16-bit types are read unsigned, so 0xFFFF shows as 65535
                                // and never as -1.
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    //2Byte
                                    nTemp = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stXmlEntry.nPos);
                                    a_data[ni].Value = nTemp.ToString();

                                    break;

                                case DataType.ByteTemp:
                                    //2Byte
                                    nSubPos = Regler.aDatentraegerabbild[stXmlEntry.nPos];
                                    // Bytes 0..234 map to -30..204, and bytes 235..255 map to
                                    // -50..-30, so 50 reads as 20 and 235 as -50. The value -30
                                    // therefore has two byte forms, 0 and 255.
                                    nTemp = (nSubPos >= 0 && nSubPos <= 234) ? (nSubPos - 30) : (nSubPos - 256 - 29);
                                    a_data[ni].Value = nTemp.ToString();

                                    break;

                                // The byte counts half steps, so 41 reads as 20.5; the text uses
                                // the current culture's decimal separator.
                                case DataType.ByteRoomRef://WORD entspricht den 3Bytes in der DB
                                    //2Byte
                                    dTemp = ((double)Regler.aDatentraegerabbild[stXmlEntry.nPos] / 2.0);
                                    a_data[ni].Value = dTemp.ToString();


                                    break;

                                case DataType.DayOfYear:
                                    //2 Byte
                                    string strDatex = "";

                                    // The word holds the month in the high byte and the day in the
                                    // low byte, in machine byte order; SetDayOfYear turns them
                                    // into a day number of the current year.
                                    nSubPos = BitConverter.ToInt16(Regler.aDatentraegerabbild, stXmlEntry.nPos);

                                    //Month
                                    SetDayOfYear((nSubPos >> 8) & 0xFF, nSubPos & 0xFF, ref strDatex);
                                    a_data[ni].Value = strDatex;


                                    break;

                                // Takes exactly nBytes bytes as ASCII and trims NUL characters at
                                // both ends.
                                case DataType.Text:
                                    //Text
                                    string txt = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stXmlEntry.nPos, nBytes).Trim('\0');
                                    a_data[ni].Value = txt;


                                    break;

                                case DataType.ByteArray:
                                    // Each byte becomes two upper-case hex digits, high nibble
                                    // first, so nBytes 2 over 0x0A, 0xFF gives "0AFF".
                                    StringBuilder hexinhalt = new StringBuilder(nBytes * 2);
                                    for (int i1 = 0; i1 < nBytes; i1++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[i1 + stXmlEntry.nPos];
                                        hexinhalt.Append(HEX_TABLE[b >> 4]);
                                        hexinhalt.Append(HEX_TABLE[b & 0x0F]);
                                    }
                                    a_data[ni].Value = hexinhalt.ToString();


                                    break;

                                default:
                                    break;
                            }//end switch
                        }
                    }
                }
                catch (Exception)
                {

                }
                // Advances outside the try, so an exception cannot stop the loop from moving on.
                ni++;
            }
        }


        /// <summary>
        /// Encodes every parameter item of a_data into the image at the byte position from its SPP
        /// table entry, keeping bits that other parameters share. Items whose SPP appears in
        /// aDoppelteSDCEintraegeMitAndererRange and that carry FlagHide or FlagVisible get special
        /// handling, because several items can share one SPP. A failure on one item does not stop
        /// the loop. The first exception is kept and rethrown, wrapped, after all items were tried,
        /// so the image holds every item that succeeded.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // fehlende sdc Eintraege als Sonderfall 
            int[,] nPositionDoppelteSPPs = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            IBaseParameter prm;
            int ni = 0;//Listenstelle zur Parameterstruktur
            // Only the first exception becomes the inner exception; later ones are dropped.
            Exception ersterFehler = null;

            while (ni < a_data.Count)
            {
                try
                {
                    if ((a_data[ni] is IBaseParameter))
                    {
                        // Unlike the reading method, this also skips an empty communicationItem,
                        // not only null.
                        if (!string.IsNullOrEmpty(a_data[ni].communicationItem))
                        {
                            DB_ENTRY stXmlEntry = new DB_ENTRY();
                            stXmlEntry = GetXMLData(a_data[ni], dbSPPTabelle); //Nimm den XML/TUB Eintrag aus dem SPPTabellenKombi aus de_ss_00.xml
                            // This is the same number used for the table lookup, so non-numeric
                            // communicationItem text fails either here or in GetXMLData.
                            int nSPP = Int32.Parse(a_data[ni].communicationItem);

                            // Cleared for the first item of a duplicated SPP, whose value is then
                            // not written.
                            bool paramBel = true;

                            // Unknown type numbers still pass the cast and reach the default case,
                            // so nothing is written for them.
                            DataType eDataType = (DataType)Int32.Parse(stXmlEntry.strType);
                            int nBytes = 0;
                            int nBit = 0;
                            int nBitPos2 = 0;
                            int nSubPos = 0;
                            int nSubTypeLength = 0;
                            int nBitMaske = 0;
                            int nRet = 0;
                            double dTemp = 0;
                            int nBit2 = 99999;

                            if (stXmlEntry.strSubType != "")
                            {
                                if (eDataType == DataType.ByteArray || eDataType == DataType.Text) //alphanumerisch
                                {
                                    nBytes = Int32.Parse(stXmlEntry.strSubType);
                                }
                                else
                                {
                                    if (eDataType == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nSubTypeLength = Int32.Parse(stXmlEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (eDataType == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            nBitPos2 = stXmlEntry.strSubType.IndexOf(',');
                                            nBit2 = Int32.Parse(stXmlEntry.strSubType.Substring(nBitPos2 + 1));
                                            nBit = Int32.Parse(stXmlEntry.strSubType.Substring(0, nBitPos2));
                                            nBitMaske = 1 << nBit;
                                        }
                                        else
                                        {
                                            nBit = Int32.Parse(stXmlEntry.strSubType);
                                            nBitMaske = 1 << nBit;
                                        }
                                    }
                                }
                            }


                            #region fehlende SPPs als Sonderfall
                            // Only items carrying FlagHide or FlagVisible take part; an item with
                            // neither flag is written even when its SPP is listed.
                            if ((a_data[ni].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide || (a_data[ni].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                            {
                                //Verhindert wird, dass der selbe Wert mehrmals in das Reglerabbild geschrieben wird. Möglich falsche Werte sind default.
                                for (int i1 = 0; i1 < aDoppelteSDCEintraegeMitAndererRange.Length; i1++)
                                {
                                    if (nSPP == aDoppelteSDCEintraegeMitAndererRange[i1])
                                    {
                                        paramBel = false;
                                        // A listed item with a range or limit flag falls back to
                                        // its default value and loses those flags before any
                                        // comparison.
                                        if ((a_data[ni].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                        {
                                            a_data[ni].Value = a_data[ni].defaultValue;
                                            a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                        }

                                        // First occurrence: its index is remembered and it is not
                                        // written, so a later item with the same SPP decides the
                                        // stored value.
                                        if (nPositionDoppelteSPPs[i1, 0] == 0)
                                        {
                                            nPositionDoppelteSPPs[i1, 0] = 1;
                                            nPositionDoppelteSPPs[i1, 1] = ni;// den Zählindex merken, die als erstes kamen
                                        }
                                        else
                                        {
                                            // Second and later occurrences are written, and each
                                            // is compared with the first item remembered above.
                                            paramBel = true; // Speicherung im Reglerabbild
                                            prm = a_data[ni] as IBaseParameter;
                                            // Equal values need no adjustment. continue only moves
                                            // to the next list entry, and paramBel stays true, so
                                            // this value is still written below.
                                            if (a_data[ni].intValue == a_data[nPositionDoppelteSPPs[i1, 1]].intValue) continue; //nichts machen
                                            // Suppose the first item holds 5, this item holds its
                                            // default 0, and the SPP is not in
                                            // aDoppelteSDCEintraegeOhneAndererRange: this item
                                            // takes 5, and 5 is written. defaultValue must convert
                                            // to an integer, or the item is recorded as failed.
                                            if (a_data[ni].intValue == Convert.ToInt32(a_data[ni].defaultValue)) //Wenn default, dann den 2.Wert nehmen, außer für die Ausnahmliste
                                            {
                                                if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSPP)) a_data[ni].intValue = a_data[nPositionDoppelteSPPs[i1, 1]].intValue;
                                            }
                                            else //ansonsten für die Ausnahmliste den 1.Wert nehmen
                                            {
                                                // For SPPs in aDoppelteSDCEintraegeOhneAndererRange
                                                // with a non-default value, this value is also
                                                // copied to the first item unless that item has
                                                // FlagVisible; the image receives this item's own
                                                // value.
                                                if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSPP))
                                                {
                                                    if ((a_data[nPositionDoppelteSPPs[i1, 1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible) a_data[nPositionDoppelteSPPs[i1, 1]].Value = a_data[ni].Value;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion


                            // Each case writes only the bytes or bits of its own type, so earlier
                            // writes to neighbouring bits of a shared byte stay intact.
                            if (paramBel)
                            {
                                switch (eDataType)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:

                                        // Values below 0 or above 255 throw OverflowException in
                                        // Convert.ToByte and are recorded as failures.
                                        nRet = Convert.ToByte(a_data[ni].intValue);
                                        Regler.aDatentraegerabbild[stXmlEntry.nPos] = Convert.ToByte(nRet);
                                        break;


                                    case DataType.BitsInByte:
                                        // Bits 8..15 lie in the second byte: the two bytes are
                                        // combined low byte first, the bit is cleared and set, and
                                        // both bytes are written back. With nBit 10, the mask is
                                        // 0x400, and a value of 1 changes only bit 2 of the byte
                                        // at nPos + 1.
                                        if (nBit > 7)
                                        {
                                            int nSubValue = 0;
                                            nRet = Convert.ToByte(a_data[ni].intValue);

                                            nSubValue = Regler.aDatentraegerabbild[stXmlEntry.nPos];
                                            nSubValue += (Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] << 8);
                                            nSubValue &= ~nBitMaske;
                                            nSubValue |= (nRet << nBit);

                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] = (byte)(nSubValue);
                                            Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] = (byte)(nSubValue >> 8);
                                        }
                                        else
                                        {
                                            // Bits 0..7 lie in the byte at nPos alone; the bit is
                                            // cleared first so that a value of 0 really clears it.
                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] &= (byte)~nBitMaske;
                                            nRet = Convert.ToByte(a_data[ni].intValue);

                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] |= (byte)(nRet << nBit);
                                        }
                                        break;

                                    case DataType.ErrMsgCodeFrom2Reg:
                                        {
                                            
                                                int Ret1 = 0x0;
                                                int Ret2 = 0x0;
                                                // Maps the item value to a bit pair for the two
                                                // words: 2 gives (0, 0), 1 gives (1, 1) and 0 gives
                                                // (0, 1). Any other value leaves both bits 0, the
                                                // same as 2.
                                                if (Convert.ToByte(a_data[ni].intValue) == 0x02)
                                                {
                                                    Ret1 = 0x0; //ignorieren  determinieren
                                                    Ret2 = 0x0; //also OPEN
                                                }
                                                if (Convert.ToByte(a_data[ni].intValue) == 0x01)
                                                {
                                                    Ret1 = 0x1; //schliessend
                                                    Ret2 = 0x1; //also schliesser
                                                }
                                                if (Convert.ToByte(a_data[ni].intValue) == 0x00)
                                                {
                                                    Ret1 = 0x00; //öffnend
                                                    Ret2 = 0x1;  //also Öffner
                                                }

                                            //in der anderen 1 stellen
                                            if (nBit > 7)
                                            {
                                                // For bits 8..15 both words are rebuilt low byte
                                                // first, and the same bit is replaced in each; the
                                                // second word starts at the offset parsed after the
                                                // comma of the sub-type.
                                                int nSubValue = 0;
                                                nSubValue = Regler.aDatentraegerabbild[stXmlEntry.nPos];
                                                nSubValue += (Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] << 8);

                                                int nSubValue2 = 0;
                                                nSubValue2 = Regler.aDatentraegerabbild[nBit2];
                                                nSubValue2 += (Regler.aDatentraegerabbild[nBit2 + 1] << 8);
                                                
                                                nSubValue &= ~nBitMaske;
                                                nSubValue2 &= ~nBitMaske;

                                                nSubValue |= Ret1 << nBit; //schliessend
                                                nSubValue2 |= Ret2 << nBit; //schliesser oder öffner
                                                 
                                                Regler.aDatentraegerabbild[stXmlEntry.nPos] = (byte)(nSubValue);
                                                Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] = (byte)(nSubValue >> 8);

                                                Regler.aDatentraegerabbild[nBit2] = (byte)(nSubValue2);
                                                Regler.aDatentraegerabbild[nBit2 + 1] = (byte)(nSubValue2 >> 8);
                                            }
                                            else
                                            {
                                                    // For bits 0..7 only the first byte of each word
                                                    // changes.
                                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] &= (byte)~nBitMaske;
                                                    Regler.aDatentraegerabbild[nBit2] &= (byte)~nBitMaske;

                                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] |= (byte)(Ret1 << nBit);
                                                    Regler.aDatentraegerabbild[nBit2] |= (byte)(Ret2 << nBit);
                                            }
                                        }
                                        break;

                                    case DataType.ByteWMZ1ModeOrTariff://Bit fuer Kommando
                                        // Sub-type 1 keeps bit 7 and replaces the low seven bits.
                                        // Any other sub-type keeps the low seven bits and ORs the
                                        // value into bit 7, which expects 0 or 128 there. A byte
                                        // of 0x85 with sub-type 1 and value 3 becomes 0x83.
                                        if (nSubTypeLength == 1)
                                        {
                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] &= 0x80;
                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] |= Convert.ToByte(a_data[ni].intValue);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] &= 0x7F;
                                            Regler.aDatentraegerabbild[stXmlEntry.nPos] |= Convert.ToByte(a_data[ni].intValue);

                                        }
                                        break;

                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        //in short
                                        nRet = Convert.ToUInt16(a_data[ni].intValue);

                                        // Convert.ToUInt16 rejects values outside 0..65535. The
                                        // int overload of GetBytes returns four bytes, and only
                                        // the first two are copied, which is the low half on
                                        // little-endian hosts.
                                        Byte[] bytes = BitConverter.GetBytes(nRet);
                                        Array.Copy(bytes, 0, Regler.aDatentraegerabbild, stXmlEntry.nPos, 2);

                                        break;

                                    case DataType.ByteTemp:
                                        //in byte   

                                        nSubPos = Convert.ToInt16(a_data[ni].intValue);
                                        // Values -30..204 are stored as value+30 (e.g. 20 -> 50).
                                        // Other values are stored as value+285, so -50 -> 235.
                                        // Anything outside -50..204 gives a byte overflow in
                                        // Convert.ToByte, which the surrounding catch keeps,
                                        // and the parameter is then skipped.
                                        nRet = (nSubPos >= -30 && nSubPos <= 204) ? (nSubPos + 30) : (nSubPos + 286 - 1);
                                        Regler.aDatentraegerabbild[stXmlEntry.nPos] = Convert.ToByte(nRet);

                                        break;

                                    case DataType.ByteRoomRef:
                                        //short entspricht einem Byte in der DB
                                        dTemp = a_data[ni].doubleValue;
                                        // Doubles the value and truncates toward zero, so 20.5
                                        // gives 41 and 20.7 also gives 41; results outside 0..255
                                        // throw in Convert.ToByte.
                                        nRet = (int)(dTemp * 2.0);
                                        Regler.aDatentraegerabbild[stXmlEntry.nPos] = Convert.ToByte(nRet);


                                        break;

                                    case DataType.DayOfYear:
                                        //in Word

                                        nRet = GetDate(a_data[ni].Value);
                                        // GetDate packs month and day as (month << 8) + day; as
                                        // with the 16-bit types, the first two of the four bytes
                                        // are stored.
                                        Byte[] datearr = BitConverter.GetBytes(nRet);
                                        Array.Copy(datearr, 0, Regler.aDatentraegerabbild, stXmlEntry.nPos, 2);



                                        break;

                                    case DataType.Text:
                                        //Text
                                        byte[] textarr = Encoding.ASCII.GetBytes(a_data[ni].Value);
                                        // Writes exactly nBytes bytes, padding shorter text with 0
                                        // bytes and cutting longer text. The ASCII encoder turns
                                        // characters outside ASCII into '?'.
                                        for (int i1 = 0; i1 < nBytes; i1++) Regler.aDatentraegerabbild[stXmlEntry.nPos + i1] = (i1 < textarr.Length) ? textarr[i1] : (byte)0;



                                        break;

                                    case DataType.ByteArray:
                                        int Length = a_data[ni].Value.Length; //Text in Zahlenform
                                        string hexinhalt = a_data[ni].Value;
                                        for (int i1 = Length; i1 < nBytes * 2; i1++) hexinhalt += "0";//das Array muss immer voll initialisiert weitergereicht werden
                                        // After right-padding, "AB1" with nBytes 3 becomes
                                        // "AB1000" and stores 0xAB, 0x10, 0x00. Text longer than
                                        // nBytes × 2 characters is cut, and a non-hex pair throws
                                        // in Convert.ToByte.
                                        for (int i1 = 0; i1 < nBytes; i1++) Regler.aDatentraegerabbild[stXmlEntry.nPos + i1] = Convert.ToByte(hexinhalt.Substring(i1 * 2, 2), 16);


                                        break;

                                    default:
                                        break;
                                }//end switch
                            }//end if read
                        }


                    }
                }
                catch (Exception ex)
                {
                    if (ersterFehler == null)
                        ersterFehler = ex;
                }
                ni++;//nächster Parameter
            }//end while
            // Thrown only after every item has been tried.
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }


        /// <summary>
        /// Encodes one item into the image using the same type rules as
        /// ParameterWerteInReglerabbildKopieren, but without the duplicate-SPP handling and without
        /// checking that the item is an IBaseParameter. Every exception is caught here and the call
        /// returns normally, so the caller cannot tell whether the value was written.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // Only null is skipped here; an empty communicationItem fails in GetXMLData and is
                // caught below.
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stXmlEntry = new DB_ENTRY();
                    stXmlEntry = GetXMLData(a_data, dbSPPTabelle);
                    int nSPP = Int32.Parse(a_data.communicationItem);
                    bool paramBel = true;
                    DataType eDataType = (DataType)Int32.Parse(stXmlEntry.strType);
                    int nBytes = 0;
                    int nBit = 0;
                    int nBitPos2 = 0;
                    int nSubPos = 0;
                    int nSubTypeLength = 0;
                    int nBitMaske = 0;
                    int nRet = 0;
                    double dTemp = 0;
                    int nBit2 = 99999;

                    // Reads the sub-type the same way as the bulk method: a byte count, a
                    // selector, "bit,position" or a bit number, depending on the type.
                    if (stXmlEntry.strSubType != "")
                    {
                        if (eDataType == DataType.ByteArray || eDataType == DataType.Text) //alphanumerisch
                        {
                            nBytes = Int32.Parse(stXmlEntry.strSubType);
                        }
                        else
                        {
                            if (eDataType == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nSubTypeLength = Int32.Parse(stXmlEntry.strSubType);
                            }
                            else
                            {
                                if (eDataType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBitPos2 = stXmlEntry.strSubType.IndexOf(',');
                                    nBit2 = Int32.Parse(stXmlEntry.strSubType.Substring(nBitPos2 + 1));
                                    nBit = Int32.Parse(stXmlEntry.strSubType.Substring(0, nBitPos2));
                                    nBitMaske = 1 << nBit;
                                }
                                else
                                {
                                    nBit = Int32.Parse(stXmlEntry.strSubType);
                                    nBitMaske = 1 << nBit;
                                }
                            }
                        }
                    }

                    if (paramBel)
                    {
                        byte bInhalt = 0;
                        switch (eDataType)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:

                                // Values outside 0..255 throw here, before the image is touched.
                                bInhalt = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stXmlEntry.nPos] = bInhalt;
                                break;


                            case DataType.BitsInByte:
                                // Same two-byte update for bits 8..15 as in the bulk method.
                                if (nBit > 7)
                                {
                                    int nSubValue = 0;
                                    bInhalt = Convert.ToByte(a_data.intValue);

                                    nSubValue = Regler.aDatentraegerabbild[stXmlEntry.nPos];
                                    nSubValue += (Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] << 8);
                                    nSubValue &= ~nBitMaske;
                                    nSubValue |= (bInhalt << nBit);

                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] = (byte)(nSubValue);
                                    Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] = (byte)(nSubValue >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] &= (byte)~nBitMaske;
                                    bInhalt = Convert.ToByte(a_data.intValue);

                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] |= (byte)(bInhalt << nBit);
                                }
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    int Ret1 = 0x0;
                                    int Ret2 = 0x0;
                                    // Same mapping as the bulk method: 2 gives (0, 0), 1 gives (1,
                                    // 1) and 0 gives (0, 1).
                                    if (Convert.ToByte(a_data.intValue) == 0x02)
                                    {
                                        Ret1 = 0x0; //ignorieren  determinieren
                                        Ret2 = 0x0; //also OPEN
                                    }
                                    if (Convert.ToByte(a_data.intValue) == 0x01)
                                    {
                                        Ret1 = 0x1; //schliessend
                                        Ret2 = 0x1; //also schliesser
                                    }
                                    if (Convert.ToByte(a_data.intValue) == 0x00)
                                    {
                                        Ret1 = 0x00; //öffnend
                                        Ret2 = 0x1;  //also Öffner
                                    }
                                    //in der anderen 1 stellen
                                    if (nBit > 7)
                                    {
                                        int nSubValue = 0;
                                        nSubValue = Regler.aDatentraegerabbild[stXmlEntry.nPos];
                                        nSubValue += (Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] << 8);

                                        int nSubValue2 = 0;
                                        nSubValue2 = Regler.aDatentraegerabbild[nBit2];
                                        nSubValue2 += (Regler.aDatentraegerabbild[nBit2 + 1] << 8);

                                        nSubValue &= ~nBitMaske;
                                        nSubValue2 &= ~nBitMaske;

                                        nSubValue |= Ret1 << nBit; //schliessend
                                        nSubValue2 |= Ret2 << nBit; //schliesser oder öffner

                                        Regler.aDatentraegerabbild[stXmlEntry.nPos] = (byte)(nSubValue);
                                        Regler.aDatentraegerabbild[stXmlEntry.nPos + 1] = (byte)(nSubValue >> 8);

                                        Regler.aDatentraegerabbild[nBit2] = (byte)(nSubValue2);
                                        Regler.aDatentraegerabbild[nBit2 + 1] = (byte)(nSubValue2 >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stXmlEntry.nPos] &= (byte)~nBitMaske;
                                        Regler.aDatentraegerabbild[nBit2] &= (byte)~nBitMaske;

                                        Regler.aDatentraegerabbild[stXmlEntry.nPos] |= (byte)(Ret1 << nBit);
                                        Regler.aDatentraegerabbild[nBit2] |= (byte)(Ret2 << nBit);
                                    }
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff://Bit fuer Kommando
                                // Sub-type 1 writes the low seven bits, and any other sub-type
                                // writes bit 7.
                                if (nSubTypeLength == 1)
                                {
                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[stXmlEntry.nPos] |= Convert.ToByte(a_data.intValue);

                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                //in short
                                nRet = Convert.ToUInt16(a_data.intValue);

                                Byte[] bytes = BitConverter.GetBytes(nRet);
                                Array.Copy(bytes, 0, Regler.aDatentraegerabbild, stXmlEntry.nPos, 2);

                                break;

                            case DataType.ByteTemp:
                                //in byte   

                                nSubPos = Convert.ToInt16(a_data.intValue);
                                // Same mapping as the bulk method: -30..204 are stored as value +
                                // 30, other values as value + 285.
                                nRet = (nSubPos >= -30 && nSubPos <= 204) ? (nSubPos + 30) : (nSubPos + 286 - 1);
                                Regler.aDatentraegerabbild[stXmlEntry.nPos] = Convert.ToByte(nRet);

                                break;

                            case DataType.ByteRoomRef:
                                //short entspricht einem Byte in der DB
                                dTemp = a_data.doubleValue;
                                // Half steps are truncated toward zero before the byte conversion.
                                nRet = (int)(dTemp * 2.0);
                                Regler.aDatentraegerabbild[stXmlEntry.nPos] = Convert.ToByte(nRet);


                                break;

                            case DataType.DayOfYear:
                                //in Word

                                nRet = GetDate(a_data.Value);
                                // Month in the high byte and day in the low byte, as packed by
                                // GetDate.
                                Byte[] datearr = BitConverter.GetBytes(nRet);
                                Array.Copy(datearr, 0, Regler.aDatentraegerabbild, stXmlEntry.nPos, 2);



                                break;

                            case DataType.Text:
                                //Text
                                byte[] textarr = Encoding.ASCII.GetBytes(a_data.Value);
                                // Pads with 0 bytes or cuts to exactly nBytes.
                                for (int i = 0; i < nBytes; i++) Regler.aDatentraegerabbild[stXmlEntry.nPos + i] = (i < textarr.Length) ? textarr[i] : (byte)0;



                                break;

                            case DataType.ByteArray:
                                int Length = a_data.Value.Length; //Text in Zahlenform
                                string hexinhalt = a_data.Value;
                                for (int i = Length; i < nBytes * 2; i++) hexinhalt += "0";//das Array muss immer voll initialisiert weitergereicht werden
                                // Right-padded with '0' to nBytes × 2 hex digits before
                                // conversion.
                                for (int i = 0; i < nBytes; i++) Regler.aDatentraegerabbild[stXmlEntry.nPos + i] = Convert.ToByte(hexinhalt.Substring(i * 2, 2), 16);


                                break;

                            default:
                                break;
                        }//end switch
                    }//end if read
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Finds an item's table entry by its communicationItem converted to an int.
        /// Convert.ToInt32 returns 0 for a null string, so a null item looks up key 0. A missing
        /// key throws KeyNotFoundException, and the catch passes it on unchanged to the caller.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY stEntryTemp = new DB_ENTRY();

            try
            {
                int iSDC = Convert.ToInt32(stTreeItem.communicationItem);
                stEntryTemp = dbSPPTabelle[iSDC];
                return stEntryTemp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Get/SetFunktionen
        /// <summary>
        /// Turns a month and day into a day number of the current year by adding the lengths of all
        /// earlier months: month 3, day 5 gives 31 + 28 + 5 = 64 in a common year and 65 in a leap
        /// year. The result goes out through strDatex, and the return value is always 0. A month
        /// above 13 makes DaysInMonth throw; the catch swallows it and strDatex keeps the text it
        /// came in with.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                int i = 1;
                int hs = 0;
                while (i < nMonth)
                {
                    // Uses the year at call time, so the same bytes can give day numbers one apart
                    // depending on whether the current year is a leap year.
                    hs += DateTime.DaysInMonth(DateTime.Now.Year, i);
                    i++;
                }
                hs += nDay;
                strDatex = hs.ToString();

            }
            catch (Exception)
            {


            }
            return 0;
        }

        /// <summary>
        /// Reverses SetDayOfYear: finds the first month whose cumulative day total reaches
        /// dayOfYear, then the day within that month, and packs them as (month &lt;&lt; 8) + day.
        /// For 64 in a common year, January and February sum to 59, which is less than 64, and
        /// March reaches 90, so the result is month 3, day 5, which is 0x0305 = 773. Non-numeric
        /// text throws in Convert.ToInt32, and a number beyond the year's length pushes month past
        /// 12, where DaysInMonth throws.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int monthAndDay = 0;
            int month = 1;
            int day = 0;
            int hs = 0;
            int dayOfYear = Convert.ToInt32(strDatum);
            while (true)
            {
                hs += DateTime.DaysInMonth(DateTime.Now.Year, month);
                if (hs >= dayOfYear) break;
                month++;
            }
            // Subtracts the month that reached the target, so hs becomes the total of the months
            // before it.
            hs -= DateTime.DaysInMonth(DateTime.Now.Year, month);
            day = dayOfYear - hs;
            monthAndDay = (month << 8) + day;
            return monthAndDay;
        }

        #endregion Get/SetFunktionen

        /// <summary>
        /// Applies the visibility blocks of Regler.stSichtbarkeit to item flags by walking a_data
        /// with one running index in a fixed order. The order is: the CO blocks after
        /// STARTREGLERABBILD, then the PA blocks, then directory tables for the time programs, then
        /// the items after HANDBETRIEBANFANG, and finally an optional block after
        /// ANFANGWMZCONVERSION. Each block advances the index by the number of items it consumes,
        /// so the list must follow exactly this layout; one item too many or too few shifts every
        /// later flag.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i = 0; //Listenstelle der Parameterstruktur der Datenbank
            int nSPP = 0;

            // A copy of the struct that shares Regler's arrays; it is only read.
            Verriegelungen sichtbareitsListenMitTextzahlBufferstruct = Regler.stSichtbarkeit;
            
            while (true)
            {
                // After this loop, i points at the item following STARTREGLERABBILD.
                if (a_data[i++].name == "STARTREGLERABBILD") break;
            }

            try
            {
            // Each CO consists of its directory item, then an item whose name is the CO's number
            // as text, then each FB.
            for (int co = 0; co < sichtbareitsListenMitTextzahlBufferstruct.nCOAnzahl; co++)
            {
                COStruct crntCO = sichtbareitsListenMitTextzahlBufferstruct.astCOs[co];
                if (crntCO.bSichtbar == 1)
                {
                    a_data[i].directoryFlags |= (TDirectoryFlags.FlagVisible);
                }
                else
                {
                    a_data[i].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }

                i++;
                // The name must be numeric text; the number selects the special cases for FB 12
                // and FB 19 below.
                nSPP = Convert.ToInt32(a_data[i].name);
                i++;

                for (int fb = 0; fb < crntCO.nFBAnzahl; fb++)
                {
                    // Every item of the CO, including the FB item, is visible only when the CO is;
                    // the FB's own bSichtbar decides FlagHide separately.
                    if (crntCO.bSichtbar == 1)
                        a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                    else
                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    FBStruct crntFB = crntCO.astFBs[fb];
                    if (crntFB.bSichtbar == 1)
                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagHide);
                    else
                        a_data[i].parameterFlags |= (TParameterFlags.FlagHide);

                    i += 2;//überspringen von Fb bezeichner und Zusatzbyte
                    if (crntFB.nFBParameterAnzahl == 0) //k.A.
                    {
                        // Without a parameter count, all items up to the FBPARAMETERENDE marker
                        // are consumed; the marker is stepped over after the loop.
                        while (a_data[i].name != "FBPARAMETERENDE")
                        {
                            if (crntCO.bSichtbar == 1)
                                a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                            else
                                a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                            // These items are hidden whatever the FB's bSichtbar is; only
                            // FlagVisible follows the CO.
                            a_data[i++].parameterFlags |= (TParameterFlags.FlagHide);
                        }
                        i++;
                    }
                    else
                    {
                        // Consumes exactly nFBParameterAnzahl items, one for each entry of
                        // aFBParameterSichtbar; counts above 30 index past that array.
                        for (int par = 0; par < crntFB.nFBParameterAnzahl; par++)
                        {

                            if (crntCO.bSichtbar == 1)
                                a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                            else
                                a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                            if (crntFB.aFBParameterSichtbar[par] == 1)
                            {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                            }
                            else
                            {
                                
                                #region Parameter im Stellantrieb Profil F fehlt unter FB 12 die Sichtbarkeit in RENVOTIXProDLL.dll
                                // In CO 4, FB 12, hidden items whose id is one of the listed
                                // values also lose FlagVisible, not only gain FlagHide.
                                if (nSPP == 4 && fb == 12)
                                {
                                    List<Int32> ausnahmenPAP = new List<Int32>();

                                    ausnahmenPAP.Add(635);
                                    ausnahmenPAP.Add(636);
                                    ausnahmenPAP.Add(637);
                                    ausnahmenPAP.Add(638);
                                    ausnahmenPAP.Add(639);
                                    ausnahmenPAP.Add(640);
                                    ausnahmenPAP.Add(641);
                                    ausnahmenPAP.Add(670);
                                    ausnahmenPAP.Add(671);
                                    ausnahmenPAP.Add(672);
                                    ausnahmenPAP.Add(673);

                                    // The item must be an IBaseParameter; otherwise parameter is
                                    // null, reading id throws, and the catch below rethrows.
                                    IBaseParameter parameter = (a_data[i] as IBaseParameter);
                                    if (ausnahmenPAP.Contains(parameter.id))
                                    {
                                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                    }
                                }
                                #endregion

                                a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                            }

                            i++;
                        }

                        #region spezialfall zweite Schaltdifferenz
                        // In CO 9, FB 19 with exactly four parameters, the next five items are
                        // hidden and reset to their defaults when they carry range or limit flags.
                        // They are consumed before the step past the FB's last item.
                        if (fb == 19 && crntFB.nFBParameterAnzahl == 4 && nSPP == 9)
                        {
                            for (int z = 0; z < 5; z++)
                            {
                                a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                                a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                if ((a_data[i].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                {
                                    a_data[i].Value = a_data[i].defaultValue;
                                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                }
                                i++;
                            }
                        }
                        #endregion

                        i++;//das letzte byte im string ist uninteressant, dann kommt der nächste FB Bezeichner
                    }

                }
            }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            //Paraschalter
            try
            {
            // Each PA consists of its directory item, then an item whose name is the PA's number,
            // then its parameters.
            for (int pa = 0; pa < sichtbareitsListenMitTextzahlBufferstruct.nPAAnzahl; pa++)
            {
                PAStruct crntPA = sichtbareitsListenMitTextzahlBufferstruct.astPAs[pa];
                if (crntPA.bSichtbar == 1)
                {
                    a_data[i].directoryFlags |= (TDirectoryFlags.FlagVisible);
                }
                else
                {
                    a_data[i].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }
                i++;
                nSPP = Convert.ToInt32(a_data[i].name);
                // PA 5's directory item is made visible regardless of its bSichtbar.
                if (nSPP == 5)
                {
                    a_data[i-1].directoryFlags |= (TDirectoryFlags.FlagVisible);
                }

                i++;
                // A parameter is visible only when both the PA and its own entry are 1; every
                // other case hides it.
                for (int parameter = 0; parameter < crntPA.nParameterAnzahl; parameter++)
                {

                    if (crntPA.bSichtbar == 1 && crntPA.aPAParameterSichtbar[parameter] == 1)
                    {
                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagHide);
                        a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                    }
                    else
                    {
                        a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                        TParameterFlags cTemp = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit; //Enum Flags: 16388
                        // Dummy items carry no SPP and keep the flags set just above.
                        if (a_data[i].name != "PAPARAMETERDUMMY")
                        {

                            // communicationItem must parse as an int, or the exception ends the PA
                            // pass through the catch below.
                            nSPP = Int32.Parse(a_data[i].communicationItem);

                            for (int i1 = 0; i1 < aDoppelteSDCEintraegeMitAndererRange.Length; i1++)
                            {
                                if (nSPP == aDoppelteSDCEintraegeMitAndererRange[i1])
                                {
                                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                    // A listed SPP with a range error falls back to its default
                                    // and is then clamped; a default of 120 with maxValue 100 ends
                                    // at 100 through doubleValue. The default text must parse as a
                                    // double in the current culture.
                                    if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                    {
                                        a_data[i].parameterFlags &= ~cTemp;
                                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagRangeError);
                                        a_data[i].Value = a_data[i].defaultValue;
                                        if (Double.Parse(a_data[i].Value) < a_data[i].minValue) a_data[i].doubleValue = a_data[i].minValue;
                                        else if (Double.Parse(a_data[i].Value) > a_data[i].maxValue) a_data[i].doubleValue = a_data[i].maxValue;
                                    }
                                }
                            }
                        }
                    }
                    i++;
                }
            } 
            }
            catch (Exception ex)
            {
                throw ex;
            }

            //Zeitpühne
            byte[] zpsAsByteValueArray = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // Each entry finds the next item whose runtime type name, in upper case, contains
            // DIRECTORYTABLE, and sets that item's visibility from aSichtbar. Stepping past it
            // makes the next search start after it.
            for (int co = 0; co < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; co++) //max 10 Zeitpühne
            {
                //bis zum nächsten DIR_TABLE laufen
                while (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false) i++;

                if (zpsAsByteValueArray[co] == 1)
                {
                    a_data[i].directoryFlags |= (TDirectoryFlags.FlagVisible);
                }
                else
                {
                    a_data[i].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }
                i++; //dann auf das anfolgende DIR_TABLE gehen
            }

            //im Programm zu verwendende Handbetriebpinnvektor-Indizies auf Sichtbarkeit prüfen
            byte[] hbAsByteValueArray = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            while (a_data[i].name != "HANDBETRIEBANFANG") i++;
            i++; //Da auf dem ersten Handbetriebparameter "HANDBETRIEBANFANG" zu stehen kommt, diesen ueberspringen und auf den ersten richtigen Handbetriebparameter gehen
            // With nAnzahlItems n, entries 0..n-2 are processed; for n = 5 these are the four
            // items right after HANDBETRIEBANFANG.
            for (int co = 0; co < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; co++) //max 50 Prüfungen, -1 wegen End of DIR_TABLE als letztem
            {
                if (hbAsByteValueArray[co] == 1)
                {
                    // FlagHide is left as it was; only FlagVisible follows the entry.
                    a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                }
                else
                {
                    a_data[i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
                i++;
            }

            // A list that ends after the manual-operation items has no conversion block, and the
            // method stops.
            if (i >= a_data.Count) return;

            //Verriegelungen für die WMZ-Conversion auslesen und anwenden
            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i++;
                if (i >= a_data.Count) return;
            }

            bool bUpdateRealTime, bUpdateDaylightSaving, bUpdateIso7168, bUpdateIso4817;
            
            // The four items after ANFANGWMZCONVERSION are switches, where nonzero means on; the
            // next three hold the settings tested below. Items i + 8..i + 11, i + 12..i + 15 and i
            // + 16..i + 19 form three groups of four, so the list must reach i + 19.
            int nTemp = a_data[i + 1].intValue;

            bUpdateRealTime = true;
            if (nTemp == 0) bUpdateRealTime = false;

            nTemp = a_data[i + 2].intValue;
            bUpdateDaylightSaving = true;
            if (nTemp == 0) bUpdateDaylightSaving = false;

            nTemp = a_data[i + 3].intValue;
            bUpdateIso7168 = true;
            if (nTemp == 0) bUpdateIso7168 = false;

            nTemp = a_data[i + 4].intValue;
            bUpdateIso4817 = true;
            if (nTemp == 0) bUpdateIso4817 = false;

            int DaylightSaving;
            int Iso7168;
            int Iso4817;

            DaylightSaving = a_data[i + 5].intValue;
            Iso7168 = a_data[i + 6].intValue;
            Iso4817 = a_data[i + 7].intValue;

            for (int nConv = 0; nConv < 4; nConv ++)
            {
                // Groups i + 12 and i + 16 start hidden, so only group i + 8 keeps its flags
                // unless a rule below moves them.
                a_data[i + 12 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                a_data[i + 12 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                a_data[i + 12 + 4 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                a_data[i + 12 + 4 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
            }

            if (bUpdateRealTime && bUpdateIso7168 && (Iso7168 == 0))
            {
                for (int nConv = 0; nConv < 4; nConv++)
                {
                    a_data[i + 12 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 12 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                    a_data[i + 12 + 4 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 12 + 4 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }

            // With the real-time and daylight-saving switches on and DaylightSaving 0, group i +
            // 12 takes group i + 8's flags, and groups i + 8 and i + 16 are hidden.
            if (bUpdateRealTime && bUpdateDaylightSaving && (DaylightSaving == 0))
            {
                for (int nConv = 0; nConv < 4; nConv++)
                {
                    a_data[i + 12 + nConv].parameterFlags = a_data[i + 8 + nConv].parameterFlags;
                    a_data[i + 8 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 8 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                    a_data[i + 12 + 4 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 12 + 4 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }

            // Moves group i + 8's flags into group i + 16 instead. This runs after the
            // daylight-saving rule, so when both rules apply, group i + 8 is already hidden, group
            // i + 16 copies hidden flags, and all three groups end hidden.
            if (bUpdateRealTime && bUpdateIso4817 && (Iso4817 == 0))
            {
                for (int nConv = 0; nConv < 4; nConv++)
                {
                    a_data[i + 12 + 4 + nConv].parameterFlags = a_data[i + 8 + nConv].parameterFlags;
                    a_data[i + 8 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 8 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                    a_data[i + 12 + nConv].parameterFlags |= (TParameterFlags.FlagHide);
                    a_data[i + 12 + nConv].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }
        }
        /// <summary>
        /// SPP numbers whose range and limit flags ErrorFlagsFBParameterUeberpruefen clears when a
        /// range error is set.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };//TGB_nachlauf,  TGB_Nachlaufzeit, 
        /// <summary>
        /// For the item at index ni, clears FlagRangeError and both limit flags when its SPP is
        /// listed and the range error is set; the value itself stays unchanged. Parse and index
        /// errors are swallowed. Only item flags change here; the list reference passed by ref is
        /// never reassigned.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {

                int nSPP = Int32.Parse(a_data[ni].communicationItem);
                TParameterFlags cTemp = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit; //Enum Flags: 16388


                for (int i1 = 0; i1 < aSDCEintraegeFBParameterOhneRangeError.Length; i1++)
                {
                    if (nSPP == aSDCEintraegeFBParameterOhneRangeError[i1])
                    {

                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~cTemp;
                            a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError);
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
