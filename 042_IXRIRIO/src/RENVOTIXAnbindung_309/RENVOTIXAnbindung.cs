/*
 * Converts between a controller's flat 4096-byte image (Reglerabbild.aDatentraegerabbild) and the
 * application's parameter tree. The copy methods encode each tree item's value into the image at
 * the byte position and data type given by its table row. The read methods decode image bytes back
 * into item values or into a defaults dictionary. ReglerdatenImportieren decodes values first and
 * then walks the tree in a fixed order between marker items, applying the visibility blocks in
 * Reglerabbild.stSichtbarkeit. Reglerabbild is a struct passed by value, but its arrays are
 * references, so every method writes through to the caller's image.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using TrovisDllGemeinsameKlassen;

namespace IXRIRIO.RENVOTIXAnbindung_309
{
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Visibility of one PA folder. bSichtbar equal to 1 shows the folder.
        /// VerriegelungenAuslesen reads the first nParameterAnzahl of the 60 per-parameter flags,
        /// and each must also be 1 for its parameter to show. Sequential layout with Pack = 1 gives
        /// a marshalled size of 1 + 4 + 60 = 65 bytes with no padding.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {

            public byte bSichtbar;
            /// <summary>
            /// Number of leading aPAParameterSichtbar entries applied; a count above 60 would index
            /// past the array during the walk.
            /// </summary>
            public Int32 nParameterAnzahl;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// Allocates the fixed 60-byte array. A default(PAStruct) leaves it null, and indexing
            /// it in VerriegelungenAuslesen would then throw.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }
        /// <summary>
        /// Visibility of one FB entry inside a CO folder: bSichtbar for the entry and one byte per
        /// parameter in aFBParameterSichtbar. The marshalled size is 1 + 4 + 30 = 35 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {

            public byte bSichtbar;
            /// <summary>
            /// A value of 0 makes VerriegelungenAuslesen hide every item up to the next
            /// FBPARAMETERENDE marker instead of counting items.
            /// </summary>
            public Int32 nFBParameterAnzahl;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30 parameter flags so the struct can be indexed and marshalled without
            /// a null array.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Visibility of one CO folder, holding up to 48 FBStruct entries of which the first
        /// nFBAnzahl are applied. The marshalled size is 1 + 4 + 48 × 35 = 1685 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {

            public byte bSichtbar;
            /// <summary>
            /// How many astFBs entries, and hence FB item groups in the tree, the walk consumes for
            /// this folder.
            /// </summary>
            public Int32 nFBAnzahl;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            /// <summary>
            /// Fills all 48 slots with constructed FBStruct values, so every nested
            /// aFBParameterSichtbar array exists before anything reads it.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; ++i)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// One visibility byte per directory item matched in the Zeitprogramme pass of
        /// VerriegelungenAuslesen, for at most 10 entries. The marshalled size is 4 + 10 = 14
        /// bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Number of directory items the Zeitprogramme pass looks for; values above 10 would
            /// index past aSichtbar.
            /// </summary>
            public Int32 nAnzahlZeitprogramme;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Visibility bytes for the items that follow the HANDBETRIEBANFANG marker in the tree. The
        /// marshalled size is 4 + 50 = 54 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen applies only nAnzahlItems - 1 of these flags, so a value of 1
            /// or 0 applies none.
            /// </summary>
            public Int32 nAnzahlItems;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(Int32 nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// All visibility data applied by VerriegelungenAuslesen, in the order the tree is walked:
        /// CO folders, PA folders, Zeitprogramme, then Handbetrieb. The marshalled size is 4 + 10 ×
        /// 1685 + 4 + 10 × 65 + 14 + 54 = 17576 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Number of leading astCOs entries applied; above 10 the walk indexes past the array.
            /// </summary>
            public Int32 nCOAnzahl;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            /// <summary>
            /// Number of leading astPAs entries applied, with the same upper limit of 10.
            /// </summary>
            public Int32 nPAAnzahl;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds every nested array down to the FB level. Calling this constructor instead of
            /// using default(Verriegelungen) is what makes astCOs, astPAs and the inner arrays
            /// non-null.
            /// </summary>
            public Verriegelungen(Int32 nCOAnzahlPar = 0, Int32 nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];
                for (int i = 0; i < 10; ++i)
                {
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; ++i)
                {
                    astPAs[i] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Two raw byte tables of 17 and 256 entries, 273 bytes when marshalled.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        { 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[17];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// The complete controller image: the 4096-byte area that every value conversion here
        /// addresses by absolute byte position, followed by the visibility and globals blocks. The
        /// marshalled size is 4096 + 17576 + 273 = 21945 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// Calling this constructor allocates every nested array. default(Reglerabbild) leaves
            /// them null, so any index into the image would throw.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }
        /// <summary>
        /// Flag ids that ParameterWerteInAltesReglerabbildKopieren prefixes with '&amp;' to form
        /// communicationItem strings. Edited entries whose communicationItem is one of those
        /// strings are not written in the second pass. The list is public and mutable, so changing
        /// it affects every later call.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Ids in this list are skipped entirely by ParameterWerteInAltesReglerabbildKopieren. They
        /// are compared as strings against ParameterEntry.Id, so "9" matches but "09" does not.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };
        /// <summary>
        /// SDC numbers that two tree items map to. ParameterWerteInReglerabbildKopieren writes each
        /// pair once with a reconciled value. VerriegelungenAuslesen keeps hidden items with these
        /// numbers invisible and resets them to their defaults when they carry a range error.
        /// </summary>
        static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };

        /// <summary>
        /// A second list of shared SDC numbers. In ParameterWerteInReglerabbildKopieren, membership
        /// in either list starts the search for another item with the same communicationItem whose
        /// value is written instead.
        /// </summary>
        static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };

        /// <summary>
        /// Maps a nibble to an uppercase hex digit: byte 0x3C is emitted as '3' (high nibble) and
        /// then 'C' (low nibble).
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// FB parameter SDC numbers whose range-error and limit flags
        /// ErrorFlagsFBParameterUeberpruefen removes.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };

        /// <summary>
        /// Encodes one textual value into the image at dbEntry.nPos according to nDatentyp. It is
        /// the string-based counterpart of the switch in ParameterWerteInReglerabbildKopieren,
        /// which takes numbers from tree items. Only the array inside Regler changes; the change
        /// reaches the caller because arrays are references even though Regler is a struct copy.
        /// Parse and overflow exceptions propagate, and the caller's catch then skips that entry.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte bWert = 0;
            Int32 iWert = 0;
            byte[] baWert; Int32 nBytePositions; double dWert;
            byte[] bValueBuffer; Int32 strLengh;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // Any hex letter makes the string parse as base 16, otherwise it parses as
                    // base 10. "1A" and "26" both store 26, while "10" stores 10, never 16.
                    if (sValue.IndexOfAny("abcdefABCDEF".ToCharArray()) == -1)
                    {
                        bWert = Convert.ToByte(sValue);
                    }
                    else
                    {
                        bWert = Convert.ToByte(sValue, 16);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = bWert;
                    break;
                case DataType.BitsInByte:
                    // strSubType holds the bit number and the mask is 1 shifted by it, so bit 10
                    // gives 0x400.
                    int nBitNr = Int32.Parse(dbEntry.strSubType);
                    int nBitValue = (1 << nBitNr);

                    // Bits 8 to 15 live in a 16-bit word stored low byte first at nPos and nPos +
                    // 1. The word is assembled, the bit cleared and set from the value, and both
                    // bytes written back. Example: bit 10, bytes 0x00 0x00, value 1 gives word
                    // 0x0400, stored as 0x00 0x04.
                    if (nBitNr > 7)
                    {
                        int nBitPos = 0;
                        bWert = Convert.ToByte(sValue);

                        nBitPos = (UInt16)(Regler.aDatentraegerabbild[dbEntry.nPos]);
                        nBitPos += (UInt16)(Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                        nBitPos &= (~nBitValue);
                        nBitPos |= bWert << nBitNr;

                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nBitPos;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nBitPos >> 8);
                    }
                    else
                    {
                        // The bit is cleared before the OR, so writing 0 after 1 really clears it.
                        // The value is shifted without masking, so it must be 0 or 1 to touch only
                        // this bit.
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitValue);
                        bWert = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (bWert << nBitNr));
                    }
                    break;
                // Two ids share one byte. Id 832 writes the low seven bits and keeps bit 7; id 856
                // keeps the low seven bits and ORs in its value, so that value supplies bit 7.
                // Example: byte 0x85, id 832 with value 3 gives 0x80 | 3 = 0x83. Any other Id
                // writes nothing.
                case DataType.ByteWMZ1ModeOrTariff:
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x80));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (Convert.ToByte(sValue)));
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x7F));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (Convert.ToByte(sValue)));
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // The value is range-checked as UInt16 (0..65535, otherwise OverflowException)
                    // and widened to Int32. Only the first two of the four BitConverter bytes are
                    // copied; on a little-endian host these are low then high, so 1000 becomes
                    // 0xE8 0x03.
                    iWert = Convert.ToUInt16(sValue);
                    baWert = BitConverter.GetBytes(iWert);
                    Array.Copy(baWert, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp:
                    iWert = Convert.ToInt16(sValue);
                    // Offset encoding: -30..204 maps to 0..234 by adding 30, and lower values add
                    // 285 so that they land above 234, for example -50 becomes 235. A result
                    // outside 0..255, such as 210 + 285 = 495, makes Convert.ToByte throw.
                    nBytePositions = (-30 <= iWert && iWert <= 204) ? iWert + 30 : iWert + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nBytePositions);
                    break;
                case DataType.ByteRoomRef:
                    // The invariant culture keeps '.' as the decimal separator. The value is
                    // stored in truncated half steps: 21.5 becomes 43 and 21.3 becomes 42.
                    dWert = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    nBytePositions = (int)(dWert * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nBytePositions);
                    break;
                case DataType.DayOfYear:
                    // GetDate packs the month and day as (month << 8) + day, and the low two bytes
                    // hold the day, then the month. Example: "45" gives 0x020E, stored as 0x0E
                    // 0x02.
                    nBytePositions = GetDate(sValue);
                    Array.Copy(BitConverter.GetBytes(nBytePositions), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // strSubType gives the field width. The ASCII bytes are copied and the rest is
                    // zero-filled, so "AB" in width 4 becomes 41 42 00 00; longer text is cut at
                    // the width.
                    strLengh = Int32.Parse(dbEntry.strSubType);
                    bValueBuffer = Encoding.ASCII.GetBytes(sValue);
                    for (int i = 0; i < strLengh; i++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < bValueBuffer.Length) ? bValueBuffer[i] : (byte)0;
                    break;
                case DataType.ByteArray:
                    // The hex string is right-padded with '0' to two digits per byte and read in
                    // pairs. "AB1" in width 3 becomes "AB1000", giving 0xAB 0x10 0x00. Digits
                    // beyond width × 2 are ignored, and a non-hex pair throws.
                    strLengh = Int32.Parse(dbEntry.strSubType);
                    int iWertLength = sValue.Length;
                    string strWert = sValue;
                    for (int i = iWertLength; i < strLengh * 2; i++)
                        strWert += "0";
                    for (int i = 0; i < strLengh; i++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strWert.Substring(i * 2, 2), 16);
                    break;
                // These types, and any unknown type, leave the image unchanged.
                case DataType.Int16IntelElement:
                    break;
                case DataType.Int16IntelMDBSollIst:
                    break;
                case DataType.ArrayOf12Bytes:
                    break;
                case DataType.CoilByte:
                    break;
                case DataType.ErrMsgCodeFrom2Reg:
                    break;
                case DataType.Int16IntelMDBRegArray:
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Order matters. Values are decoded first, then VerriegelungenAuslesen sets visibility and
        /// may reset hidden shared-number items with range errors to their defaults. In the reverse
        /// order, the decoded values would overwrite those resets.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }
        /// <summary>
        /// Builds an image from the current tree in four steps. Every byte is set to 0xFF, the flag
        /// bytes are zeroed, the value of parameter 130 is placed at the position found in the XML
        /// device database, and finally each mapped parameter is encoded. Bytes that no parameter
        /// maps to stay 0xFF.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            // 0xFF is the background for unmapped bytes. When such a byte is read back it gives,
            // for example, 255 for Byte, -30 for ByteTemp, and an exception for DayOfYear.
            for (i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xff;
            }
            // Bytes 4 to 24 and 323 to 328 must start at zero because flag bits are only ORed into
            // them. ParameterWerteInAltesReglerabbildKopieren places ids 301..323 in bytes 4..6
            // and 401..423 in bytes 7..9, and so on in steps of three up to ids 1001..1023 in
            // bytes 22..24. Ids 2413..2435 go to bytes 323..325.
            Regler.aDatentraegerabbild[4] = 0x00;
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

            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            // Erzeuge das Datenträgerabbild aus der Datenbank 
            IBaseSdcTable table = a_data[0].database.currentMainTable.sdcProtcolTables[0];

            // When no DatabaseFilename value is returned (null), the name is built from
            // DatabaseFile plus ".xml".
            String sDatabaseFilename = table.getCommunicationParameterValue("DatabaseFilename");
            if (sDatabaseFilename == null)
            {
                sDatabaseFilename = table.getCommunicationParameterValue("DatabaseFile") + ".xml";
            }
            String sTopic = table.getCommunicationParameterValue("Topic");

            System.Xml.XmlDocument docDatabase = new System.Xml.XmlDocument();
            // The file is resolved relative to the parent of the module directory. A missing file
            // throws here, after only the fill and zeroing have been done.
            docDatabase.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + sDatabaseFilename);
            System.Xml.XmlNode docRoot = docDatabase.DocumentElement;

            // Two-step lookup. The Geraeteliste whose Topic child equals sTopic names, in its
            // Tabelle child, the element type that holds the rows, and the row of that type with
            // ID 130 supplies Position. A missing node makes SelectSingleNode return null, so the
            // following call throws NullReferenceException.
            System.Xml.XmlNode nodeFoundTable = docRoot.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", sTopic)).SelectSingleNode("./Tabelle");
            String nPosition130 = docRoot.SelectSingleNode(string.Format("descendant::{0}[ID='130']", nodeFoundTable.InnerXml)).SelectSingleNode("./Position").InnerXml;
            Int32 nPos130 = Int32.Parse(nPosition130);

            // Parameter 130's intValue must fit UInt16. It is written as two bytes, low byte first
            // on a little-endian host, so 0x1234 becomes 0x34 0x12.
            ushort nSteuerwort = Convert.ToUInt16(((IXRIRIO.CoreObjects.ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
            byte[] baWertSteuerw = System.BitConverter.GetBytes(nSteuerwort);
            Array.Copy(baWertSteuerw, 0, Regler.aDatentraegerabbild, nPos130, 2);

            // Runs after the fill, so each per-parameter write lands on the prepared background. A
            // mapped parameter whose position overlaps nPos130 would overwrite the value written
            // above.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

        }
        /// <summary>
        /// Same background preparation as ReglerAbbildGenerieren, but no parameter 130 value is
        /// written. The values come from the ParameterEntry list Olda_data through the string-keyed
        /// table, and ids in liEditierteWerteLautDatei get a second, overriding write.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;
            for (i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xff;
            }
            Regler.aDatentraegerabbild[4] = 0x00;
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

            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            // Erzeuge das Datenträgerabbild aus der Datenbank 
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }
        /// <summary>
        /// Decodes image bytes back into each parameter item's Value string, mirroring the
        /// encoders: position and type come from the table row for the item's SDC number. In
        /// Convert mode, items without a communicationItem can still be resolved through the
        /// "convertParameters" dictionary held in AppDomain data. Each item runs in its own try
        /// block, so a failing item keeps its previous Value and the loop continues.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // cancel function when no database = upload/download not successfull because is currentIndex is -1 (sdc not available)
            int i = -1;
            IXRIRIO.CoreDatabaseLogic.CBaseDatabase db = a_data[0].database as IXRIRIO.CoreDatabaseLogic.CBaseDatabase;
            bool bFromSdc = false;
            Dictionary<int, string> myDictionaryFromDataBaseFile = null;

            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;

            System.Collections.Generic.IDictionary<int, IBaseParameter> btData;

            // btData is only tested for null before the conversion dictionary is fetched.
            btData = db.versionTableInternal.currentParameterTable.parameters;

            //**V4.76 Read Actiontype from device
            TTV4Action nAction = (db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            if ((btData != null) && (nAction == TTV4Action.Convert))
            {
                // Maps a parameter id to an SDC number string. The result is null if the AppDomain
                // holds no such entry or holds one of another type, and then no fallback is
                // possible.
                myDictionaryFromDataBaseFile = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            bFromSdc = true;
            for (int j = 0; j < a_data.Count; j++)
            {
                try
                {

                    if (a_data[j] is IBaseParameter)
                    {
                        int parameterID = (a_data[j] as IBaseParameter).id;

                        {
                            //use the sdc number
                            i = ((a_data[j] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[j] as IBaseParameter).communicationItem) : -1;

                            // The fallback applies only when the item has no communicationItem.
                            // The dictionary value must parse as an integer, otherwise the item is
                            // skipped through the catch.
                            if (i == -1 && myDictionaryFromDataBaseFile != null && myDictionaryFromDataBaseFile.ContainsKey(parameterID))
                            {
                                if (myDictionaryFromDataBaseFile[parameterID] != null)
                                {
                                    i = Convert.ToInt32(myDictionaryFromDataBaseFile[parameterID]);
                                }
                            }
                        }

                        // A non-negative i selects the row by number. Otherwise the row comes from
                        // the item's own communicationItem.
                        if (i != -1 || a_data[j].communicationItem != null)
                        {
                            DB_ENTRY db_Entry;
                            if (i != -1)
                            {
                                db_Entry = Utility.GetXMLData(i, dbSPPTabelle);
                            }
                            else
                            {
                                db_Entry = GetXMLData(a_data[j], dbSPPTabelle);
                            }
                            // strType holds the DataType as its integer value; a non-numeric
                            // string throws and the item is skipped.
                            DataType nDatentyp = (DataType)Int32.Parse(db_Entry.strType);
                            Int32 nStrLength = 0;
                            Int32 nBitNr = 0;
                            Int32 nBitValue = 0;
                            Int32 nBitPos = 0;
                            int nBitPos2 = 0;
                            double dWert = 0;
                            int nDoppelteSDCEigenschaft = 99999;

                            // The meaning of strSubType depends on the type: width for ByteArray
                            // and Text, selector for ByteWMZ1ModeOrTariff, "bit,position" for
                            // ErrMsgCodeFrom2Reg, and bit number otherwise. Example: "3,120" means
                            // bit 3 of the word at nPos and bit 3 of the word at byte 120.
                            if (db_Entry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nStrLength = Int32.Parse(db_Entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBitPos = Int32.Parse(db_Entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBitPos2 = db_Entry.strSubType.IndexOf(',');
                                    nDoppelteSDCEigenschaft = Int32.Parse(db_Entry.strSubType.Substring(nBitPos2 + 1));
                                    nBitNr = Int32.Parse(db_Entry.strSubType.Substring(0, nBitPos2));
                                    nBitValue = (1 << nBitNr);
                                }
                                else
                                {
                                    nBitNr = Int32.Parse(db_Entry.strSubType);
                                    nBitValue = (1 << nBitNr);
                                }

                            }
                            Int32 nWert = 0;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    a_data[j].Value = (Regler.aDatentraegerabbild[db_Entry.nPos]).ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // Two bytes are read even for bits 0 to 7, so nPos must leave
                                    // room for a second byte. The masked bit is shifted down to 0
                                    // or 1.
                                    nWert = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_Entry.nPos) & nBitValue) >> nBitNr);
                                    a_data[j].Value = nWert.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nWert = 0;
                                    // Inverse of the encoders. A second bit of 0 gives 2;
                                    // otherwise the first bit is the result. Example: first bit 0
                                    // and second bit 1 give 0; both bits 1 give 1.
                                    nBitPos = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_Entry.nPos) & nBitValue) >> nBitNr);
                                    nBitPos2 = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nDoppelteSDCEigenschaft) & nBitValue) >> nBitNr);
                                    if (nBitPos2 == 0)
                                    {
                                        nWert = 2;	// SPP_Ein
                                    }
                                    else
                                    {
                                        nWert = nBitPos;
                                    }
                                    a_data[j].Value = nWert.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 returns the low seven bits. Any other selector
                                    // returns bit 7 as 0 or 128, not as 0 or 1.
                                    if (nBitPos == 1)
                                    {
                                        a_data[j].Value = ((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x7F)).ToString();
                                    }
                                    else
                                    {
                                        a_data[j].Value = ((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x80)).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Unsigned read, so an unwritten 0xFF 0xFF gives 65535.
                                    nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_Entry.nPos);
                                    a_data[j].Value = nWert.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    nBitPos = (Regler.aDatentraegerabbild[db_Entry.nPos]);
                                    // Inverse of the ByteTemp encoding: 0..234 subtract 30 and
                                    // 235..255 subtract 285. So 235 gives -50, 64 gives 34, and
                                    // the 0xFF background gives -30.
                                    nWert = (0 <= nBitPos && nBitPos <= 234) ? nBitPos - 30 : nBitPos - 285;
                                    a_data[j].Value = nWert.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half steps are restored: 43 gives 21.5. ToString uses the
                                    // current culture, so the decimal separator may be a comma.
                                    dWert = ((Regler.aDatentraegerabbild[db_Entry.nPos]) / 2.0);
                                    a_data[j].Value = dWert.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The signed word is split into month (high byte) and day (low
                                    // byte) and turned into a day-of-year string. An unwritten
                                    // 0xFF 0xFF word gives month 255, which makes SetDayOfYear
                                    // throw, so the item keeps its old Value.
                                    nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, db_Entry.nPos);
                                    string strDatum = "";
                                    SetDayOfYear(((nWert >> 8) & 255), (nWert & 255), ref strDatum);
                                    a_data[j].Value = strDatum;
                                    break;
                                case DataType.Text:
                                    // Leading and trailing zero bytes are trimmed. With the
                                    // default ASCII encoding, bytes above 0x7F decode as '?'.
                                    string strASCII = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_Entry.nPos, nStrLength).Trim('\0');
                                    a_data[j].Value = strASCII;
                                    break;
                                case DataType.ByteArray:
                                    // Each byte becomes two uppercase hex digits, so 0xAB 0x10
                                    // gives "AB10".
                                    StringBuilder str = new StringBuilder(nStrLength * 2);

                                    for (var idx = 0; idx < nStrLength; idx++)
                                    {
                                        var b = Regler.aDatentraegerabbild[idx + db_Entry.nPos];
                                        str.Append(HEX_TABLE[b >> 4]);
                                        str.Append(HEX_TABLE[b & 0x0f]);
                                    }
                                    a_data[j].Value = str.ToString();
                                    break;
                                case DataType.Int16IntelElement:
                                    break;
                                case DataType.Int16IntelMDBSollIst:
                                    break;
                                case DataType.ArrayOf12Bytes:
                                    break;
                                case DataType.CoilByte:
                                    break;
                                case DataType.Int16IntelMDBRegArray:
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }
        /// <summary>
        /// Encodes each parameter item that has a communicationItem other than null or "0" into the
        /// image. Numbers come from intValue or doubleValue, and strings from Value. Items whose
        /// SDC number is in either shared-number list are reconciled, so that a pair sharing one
        /// position is written with one agreed value. Nothing happens when no SDC protocol is
        /// selected, and an exception in one item is swallowed before the loop moves to the next.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IBaseParameter paramToBeCopied = null;
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange. Column 0 becomes 1 once
            // the first item with that number is seen, and column 1 holds that item's index j. The
            // array is local, so pairing starts fresh on every call.
            int[,] doppelteSDCEintraegeMitUnterschiedlichenWerten = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            IOperatingMode opMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            TTV4Action nAction = opMode.getAction();

            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;
            for (int j = 0; j < a_data.Count; j++)
            {
                try
                {
                    if (a_data[j] is IBaseParameter)
                    {
                        // communicationItem "0" counts as unmapped. Any other value must parse as
                        // int, or the item is skipped through the catch.
                        if (a_data[j].communicationItem != null && a_data[j].communicationItem != "0")
                        {
                            DB_ENTRY db_Entry = new DB_ENTRY();
                            db_Entry = GetXMLData(a_data[j], dbSPPTabelle);
                            int nMainNum = int.Parse(a_data[j].communicationItem);
                            bool bConvert = true;
                            DataType nDatentyp = (DataType)Int32.Parse(db_Entry.strType);
                            Int32 nStrLength = 0;
                            Int32 nBitNr = 0;
                            Int32 bitNr2 = 0;
                            Int32 nBitValue = 0;
                            Int32 nKommaPos = 0;
                            double dWert = 0;
                            int nDoppelteSDCEigenschaft = 99999;
                            if (db_Entry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nStrLength = Int32.Parse(db_Entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    bitNr2 = Int32.Parse(db_Entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nKommaPos = db_Entry.strSubType.IndexOf(',');
                                    nDoppelteSDCEigenschaft = Int32.Parse(db_Entry.strSubType.Substring(nKommaPos + 1));
                                    nBitNr = Int32.Parse(db_Entry.strSubType.Substring(0, nKommaPos));
                                    nBitValue = (1 << nBitNr);
                                }
                                else
                                {
                                    nBitNr = Int32.Parse(db_Entry.strSubType);
                                    nBitValue = (1 << nBitNr);
                                }
                                
                            }
                            byte[] baWert;
                            byte bWert = 0;
                            Int32 iWert = 0;
                            Int32 nBytePositions;
                            Int32 iByteLength;
                            paramToBeCopied = (IBaseParameter)a_data[j];

                            // Only items carrying FlagHide or FlagVisible take part in the pairing
                            // below. Others with a shared number go straight to the write.
                            if (a_data[j].parameterFlags.HasFlag(TParameterFlags.FlagHide) || a_data[j].parameterFlags.HasFlag(TParameterFlags.FlagVisible))
                            {
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    // The first item of a pair is not written and is only
                                    // recorded; the second item decides the value. Example: items
                                    // 3 and 17 both map to SDC 9. Item 3 is recorded as [1, 3],
                                    // and item 17 is then compared against a_data[3].
                                    if (nMainNum == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        bConvert = false;
                                        if (doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 0] == 0)
                                        {
                                            doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 0] = 1;
                                            doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 1] = j;
                                        }
                                        else
                                        {
                                            bConvert = true;
                                            {
                                                // Equal values need no reconciliation. continue
                                                // moves on to the next list entry, and because the
                                                // numbers in the list are distinct, the item is then
                                                // written as it is.
                                                if (a_data[j].intValue == a_data[doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 1]].intValue)
                                                {
                                                    continue;
                                                }

                                                // If the second item still holds its default, it
                                                // takes the first item's intValue before writing, so
                                                // a changed value on the first item wins.
                                                // Convert.ToInt32 of defaultValue must succeed,
                                                // otherwise the item is skipped.
                                                if (a_data[j].intValue == Convert.ToInt32(a_data[j].defaultValue))
                                                {
                                                    if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nMainNum))
                                                        a_data[j].intValue = a_data[doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 1]].intValue;
                                                }
                                                else
                                                {
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nMainNum))
                                                    {
                                                        if (!((a_data[doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 1]].parameterFlags.HasFlag(TParameterFlags.FlagVisible))))
                                                            a_data[doppelteSDCEintraegeMitUnterschiedlichenWerten[i, 1]].Value = a_data[j].Value;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (bConvert)
                            {
                                // Second reconciliation, for both lists. Among the items sharing
                                // this communicationItem, the first one whose Value differs and
                                // whose flags include anything besides FlagHide becomes the source
                                // of the written value. If none qualifies, First() throws and the
                                // empty catch keeps paramToBeCopied as the item itself.
                                if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(nMainNum) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nMainNum))
                                {
                                    var allItemsWithSameCommunicationItem = a_data.Where(c => (c is IBaseParameter
                                                                                        && (c as IBaseParameter).communicationItem == paramToBeCopied.communicationItem));

                                    if (allItemsWithSameCommunicationItem.Count() > 1)
                                    {
                                        var allItemsWithSameCommunicationItemAndDifferentValues = allItemsWithSameCommunicationItem.Where(x => (x as IBaseParameter).Value != paramToBeCopied.Value);
                                        int numOfAllItemsWithSameCommunicationItemAndDifferentValues = allItemsWithSameCommunicationItemAndDifferentValues.Count();
                                        if (numOfAllItemsWithSameCommunicationItemAndDifferentValues > 0)
                                        {
                                            var allItemsWithSameCommunicationItemAndWritingPermissions = allItemsWithSameCommunicationItemAndDifferentValues.Where(s => ((s.parameterFlags) & (~TParameterFlags.FlagHide)) != 0);
                                            var numOfallItemsWithSameCommunicationItemAndWritingPermissions = allItemsWithSameCommunicationItemAndWritingPermissions.Count();
                                            try
                                            {
                                                paramToBeCopied = (IBaseParameter)allItemsWithSameCommunicationItemAndWritingPermissions.First();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }

                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        try
                                        {
                                            // A value below 0 or above 255 throws
                                            // OverflowException, which is handled below.
                                            bWert = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = bWert;
                                        }
                                        catch (OverflowException)
                                        {
                                            //**V4.76 Hack for parameter ATGZon
                                            if ((nAction == TTV4Action.LoadFile) && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255)
                                            {
                                                // Only for id 6 in LoadFile mode: the low byte is
                                                // stored here and the upper part moves to the item
                                                // with id 8. Values of 4096 and more contribute bits
                                                // 12 upward, and smaller values bits 8 upward.
                                                // Example: 0x1234 stores 0x34 and gives id 8 the
                                                // value 1; 0x234 stores 0x34 and gives id 8 the
                                                // value 2.
                                                int MWert = 0;
                                                if (paramToBeCopied.intValue >= 4096)
                                                {
                                                    bWert = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    MWert = (paramToBeCopied.intValue & ~0xFFF) >> 12;
                                                }
                                                else
                                                {
                                                    bWert = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    MWert = (paramToBeCopied.intValue & ~0xFF) >> 8;
                                                }
                                                var p = a_data.Where(c => ((c is IBaseParameter) && ((c as IBaseParameter).id == 8)));
                                                if (p.Count() > 0)
                                                {
                                                    p.First().intValue = MWert;
                                                }
                                            }
                                            // Reached for every overflow. Outside the id 6 case,
                                            // bWert still holds 0 from its declaration, so 0 is
                                            // written.
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = bWert;
                                        }
                                        break;
                                    case DataType.BitsInByte:
                                        // Same bit placement as in InsertItemToOldAbbild, with the
                                        // value taken from intValue.
                                        if (nBitNr > 7)
                                        {
                                            int nBitPos = 0;
                                            bWert = Convert.ToByte(paramToBeCopied.intValue);

                                            nBitPos = (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos]);
                                            nBitPos += (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos + 1] << 8);

                                            nBitPos &= (~nBitValue);
                                            nBitPos |= bWert << nBitNr;

                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)nBitPos;
                                            Regler.aDatentraegerabbild[db_Entry.nPos + 1] = (byte)(nBitPos >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] & ~nBitValue);
                                            bWert = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (bWert << nBitNr));
                                        }
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:

                                        int nBitPos0, nBitPos1;
                                        nBitPos0 = 0;
                                        nBitPos1 = 0;

                                        // Maps the value to two bits: 2 gives (0, 0), 1 gives (1,
                                        // 1) and 0 gives (0, 1). The first bit goes to nPos and
                                        // the second to the position taken from strSubType. Other
                                        // values leave both bits 0, which reads back as 2, and
                                        // values above 255 throw.
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 2)  // SPP_Ein   
                                        {
                                            nBitPos0 = 0;
                                            nBitPos1 = 0;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 1)  // SPP_Aus 
                                        {
                                            nBitPos0 = 1;
                                            nBitPos1 = 1;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 0)  // SPP_Auto
                                        {
                                            nBitPos0 = 0;
                                            nBitPos1 = 1;
                                        }

                                        // For bits 8 to 15, 16-bit words are used at both
                                        // positions, and both words are rebuilt the same way
                                        // before either is written back.
                                        if (nBitNr > 7)
                                        {
                                            int nBitPos = 0;

                                            nBitPos = (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos]);
                                            nBitPos += (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos + 1] << 8);

                                            int nBitPos2 = 0;
                                            nBitPos2 = (UInt16)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft]);
                                            nBitPos2 += (UInt16)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft + 1] << 8);

                                            nBitPos &= (~nBitValue);
                                            nBitPos2 &= (~nBitValue);

                                            nBitPos |= nBitPos0 << nBitNr;
                                            nBitPos2 |= nBitPos1 << nBitNr;

                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)nBitPos;
                                            Regler.aDatentraegerabbild[db_Entry.nPos + 1] = (byte)(nBitPos >> 8);

                                            Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] = (byte)nBitPos2;
                                            Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft + 1] = (byte)(nBitPos2 >> 8);
                                        }
                                        else
                                        {
                                            // Both bytes are cleared first, so no previous setting
                                            // survives. Example: bit 3 with value 0 leaves bit 3
                                            // at 0 in the first byte and sets bit 3 to 1 in the
                                            // second.
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] & ~nBitValue);
                                            Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] = (byte)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] & ~nBitValue);

                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (nBitPos0 << nBitNr));
                                            Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] = (byte)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] | (nBitPos1 << nBitNr));

                                        }
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // Selector 1 writes the low seven bits and keeps bit 7.
                                        // Otherwise bit 7 comes from the value and the low seven
                                        // bits are kept, so the value there must be 0 or 128.
                                        if (bitNr2 == 1)
                                        {
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x80)));
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x7F)));
                                            Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // The value must fit 0..65535. The first two bytes of its
                                        // Int32 form are stored, low byte first on a little-endian
                                        // host.
                                        iWert = Convert.ToUInt16(paramToBeCopied.intValue);
                                        baWert = BitConverter.GetBytes(iWert);
                                        Array.Copy(baWert, 0, Regler.aDatentraegerabbild, db_Entry.nPos, 2);
                                        break;
                                    case DataType.ByteTemp:
                                        iWert = Convert.ToInt16(paramToBeCopied.intValue);
                                        // Same offset encoding as in InsertItemToOldAbbild: 20
                                        // gives 50 and -50 gives 235.
                                        nBytePositions = (-30 <= iWert && iWert <= 204) ? iWert + 30 : iWert + 285;
                                        Regler.aDatentraegerabbild[db_Entry.nPos] = Convert.ToByte(nBytePositions);
                                        break;
                                    case DataType.ByteRoomRef:
                                        dWert = paramToBeCopied.doubleValue;
                                        // doubleValue is doubled and truncated, so 22.5 gives 45
                                        // and 22.4 gives 44.
                                        nBytePositions = (int)(dWert * 2);
                                        Regler.aDatentraegerabbild[db_Entry.nPos] = Convert.ToByte(nBytePositions);
                                        break;
                                    case DataType.DayOfYear:
                                        // Value must be a whole day-of-year string; for example
                                        // "45" is stored as 0x0E 0x02.
                                        nBytePositions = GetDate(paramToBeCopied.Value);
                                        Array.Copy(BitConverter.GetBytes(nBytePositions), 0, Regler.aDatentraegerabbild, db_Entry.nPos, 2);
                                        break;
                                    case DataType.Text:
                                        // Copies at most nStrLength ASCII bytes and zero-fills the
                                        // rest of the field.
                                        byte[] bValueBuffer = Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                        for (int i1 = 0; i1 < nStrLength; i1++)
                                            Regler.aDatentraegerabbild[db_Entry.nPos + i1] = (i1 < bValueBuffer.Length) ? bValueBuffer[i1] : (byte)0;
                                        break;
                                    case DataType.ByteArray:
                                        // Pads the hex string with '0' to two digits per byte and
                                        // stores it pairwise, exactly as in InsertItemToOldAbbild.
                                        iByteLength = paramToBeCopied.Value.Length;
                                        string strWert = paramToBeCopied.Value;
                                        for (int i = iByteLength; i < nStrLength * 2; i++)
                                            strWert += "0";
                                        for (int i = 0; i < nStrLength; i++)
                                            Regler.aDatentraegerabbild[db_Entry.nPos + i] = Convert.ToByte(strWert.Substring(i * 2, 2), 16);
                                        break;
                                    case DataType.Int16IntelElement:
                                        break;
                                    case DataType.Int16IntelMDBSollIst:
                                        break;
                                    case DataType.ArrayOf12Bytes:
                                        break;
                                    case DataType.CoilByte:
                                        break;
                                    case DataType.Int16IntelMDBRegArray:
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }
        /// <summary>
        /// Writes the values for each ParameterEntry into the image in two passes. The first pass
        /// reads each entry's current value from the parameter table by its numeric Id. Flag ids
        /// are written as single bits, and everything else goes through InsertItemToOldAbbild when
        /// its row allows offline read or write. The second pass rewrites the entries listed in
        /// liEditierteWerteLautDatei, for offline-write rows only, so they overwrite what another
        /// entry put at the same position.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {

            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liFehlendeWerte = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEditierteWerteLautDateiInKopiert = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            for (int j = 0; j < Olda_data.Count; j++)
            {
                try
                {
                    // The value is looked up by Id, not by communicationItem. An Id missing from
                    // the table throws, and that entry is skipped.
                    string sValue = ((a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[j].Id)]) as ITreeItem).Value;
                    string sValueOriginal = sValue;
                    // Numeric strings are cut to whole numbers, with ".999" rounding up: "12.5"
                    // gives "12" and "12.999" gives "13". ByteRoomRef and Text later receive the
                    // uncut sValueOriginal instead.
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                        {
                            sValue = (Int32.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                        }
                    }
                    int nPosInDB = Int32.Parse(Olda_data[j].Id);
                    // Ids in this list are skipped before any range test, so they are never
                    // written.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[j].Id))
                        continue;
                    else if ((nPosInDB > 300 && nPosInDB < 324))
                    {
                        // Flag ids are packed eight to a byte from a base byte for each hundred:
                        // nFlag = Id - 300, byte 4 + nFlag / 8, bit nFlag % 8. Example: Id 310
                        // gives nFlag 10, byte 5, bit 2. Bits are only ORed in, which relies on
                        // these bytes having been zeroed.
                        int nFlag = (nPosInDB - 300);
                        int nByte = (4 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 400 && nPosInDB < 424))
                    {
                        int nFlag = (nPosInDB - 400);
                        int nByte = (7 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 600 && nPosInDB < 624))
                    {
                        int nFlag = (nPosInDB - 600);
                        int nByte = (10 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 700 && nPosInDB < 724))
                    {
                        int nFlag = (nPosInDB - 700);
                        int nByte = (13 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 800 && nPosInDB < 824))
                    {
                        int nFlag = (nPosInDB - 800);
                        int nByte = (16 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 900 && nPosInDB < 924))
                    {
                        int nFlag = (nPosInDB - 900);
                        int nByte = (19 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 1000 && nPosInDB < 1024))
                    {
                        int nFlag = (nPosInDB - 1000);
                        int nByte = (22 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else if ((nPosInDB > 2412 && nPosInDB < 2436))
                    {
                        // Ids 2413..2435 use base byte 323: Id 2420 gives nFlag 8, byte 324, bit
                        // 0.
                        int nFlag = (nPosInDB - 2412);
                        int nByte = (323 + (nFlag / 8));
                        int nBit = nFlag % 8;
                        Regler.aDatentraegerabbild[nByte] = (byte)(Regler.aDatentraegerabbild[nByte] | (int.Parse(sValue) << nBit));
                    }
                    else
                    {
                        // The entry is remembered for the second pass. The string form of the
                        // parsed Id must match the list entry exactly.
                        if (liEditierteWerteLautDatei.Contains(nPosInDB.ToString()))
                        {
                            liEditierteWerteLautDateiInKopiert.Add(Olda_data[j]);
                        }
                        // Table keys are communicationItem strings here, unlike the int keys used
                        // by the tree-based methods.
                        if (dbSPPTabelle.ContainsKey(Olda_data[j].communicationItem))
                        {
                            string sDBKey = Olda_data[j].communicationItem;
                            DB_ENTRY db_Entry = dbSPPTabelle[sDBKey];
                            // Rows allowing neither offline read nor offline write leave the image
                            // at its background value.
                            if (db_Entry.bOfflineWrite || db_Entry.bOfflineRead)
                            {
                                string DBKey = Olda_data[j].communicationItem;
                                DB_ENTRY currentDBEntry = dbSPPTabelle[DBKey];
                                DataType nDatentyp = (DataType)Int32.Parse(currentDBEntry.strType);
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValueOriginal : sValue, currentDBEntry, Regler, Olda_data[j]);
                            }
                        }
                        else
                        {
                            // Entries without a table row are collected in liFehlendeWerte and not
                            // written.
                            liFehlendeWerte.Add(Olda_data[j]);
                        }

                    }

                }
                catch (Exception e)
                {
                }
            }
            // Builds "&10", "&11", and so on from lisKonsistenteFlagVar, for comparison with
            // communicationItem strings.
            List<string> liKonsistentFlagsInGeladenenSDC = new List<string>();
            for (int j = 0; j < lisKonsistenteFlagVar.Count; j++)
            {
                liKonsistentFlagsInGeladenenSDC.Add(string.Format("&{0}", lisKonsistenteFlagVar[j]));
            }
            for (int j = 0; j < liEditierteWerteLautDateiInKopiert.Count; j++)
            {
                try
                {
                // Edited entries whose communicationItem is one of those '&' references are not
                // written in this pass.
                if (!liKonsistentFlagsInGeladenenSDC.Contains(liEditierteWerteLautDateiInKopiert[j].communicationItem))
                {
                    // The value is read and cut exactly as in the first pass, so both passes write
                    // the same form.
                    string sValue = ((a_data[0].database.currentParameterTable.parameters[Int32.Parse(liEditierteWerteLautDateiInKopiert[j].Id)]) as ITreeItem).Value;
                    string sValueOriginal = sValue;
                    if (sValue.Contains("."))
                    {
                        if (sValue.Contains(".999"))
                        {
                            sValue = (Int32.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            sValue = sValue.Substring(0, sValue.IndexOf("."));
                        }
                    }
                    if (dbSPPTabelle.ContainsKey(liEditierteWerteLautDateiInKopiert[j].communicationItem))
                    {
                        string sDBKey = liEditierteWerteLautDateiInKopiert[j].communicationItem;
                        DB_ENTRY db_Entry = dbSPPTabelle[sDBKey];
                        // Unlike the first pass, only offline-write rows are rewritten here.
                        if (db_Entry.bOfflineWrite)
                        {
                            string DBKey = liEditierteWerteLautDateiInKopiert[j].communicationItem;
                            DB_ENTRY currentDBEntry = dbSPPTabelle[DBKey];
                            DataType nDatentyp = (DataType)Int32.Parse(currentDBEntry.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValueOriginal : sValue, currentDBEntry, Regler, liEditierteWerteLautDateiInKopiert[j]);
                        }
                    }
                    else
                    { 
                        // A communicationItem that is not a table key is treated as a reference.
                        // After removing '&', it names the Id of another entry, whose
                        // communicationItem selects the row, and the edited entry's own value is
                        // written there.
                        string communicationNumber = liEditierteWerteLautDateiInKopiert[j].communicationItem.Replace("&", "");
                        for (int jj = 0; jj < Olda_data.Count; jj++)
                        {
                            if (Olda_data[jj].Id == communicationNumber)
                            {
                                string DBKey = Olda_data[jj].communicationItem;
                                if (dbSPPTabelle.ContainsKey(DBKey))
                                {
                                    DB_ENTRY currentDBEntry = dbSPPTabelle[DBKey];
                                    if (currentDBEntry.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)Int32.Parse(currentDBEntry.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? sValueOriginal : sValue, currentDBEntry, Regler, liEditierteWerteLautDateiInKopiert[j]);
                                    }
                                }
                                // The search stops at the first entry with that Id, whether or not
                                // it led to a write.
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
        /// Encodes one tree item the way ParameterWerteInReglerabbildKopieren does, but without the
        /// shared-number reconciliation and without the id 6 overflow handling. It does not check
        /// sdcCurrentProtocolIndex. Any failure, such as an unknown SDC number or a value out of
        /// range, is swallowed and leaves the image unchanged.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // communicationItem null or "0" means the item has no image position, so nothing
                // is written.
                if (a_data.communicationItem != null && a_data.communicationItem != "0")
                {
                    DB_ENTRY db_Entry = new DB_ENTRY();
                    db_Entry = GetXMLData(a_data, dbSPPTabelle);
                    int nMainNum = int.Parse(a_data.communicationItem);
                    bool bConvert = true;
                    DataType nDatentyp = (DataType)Int32.Parse(db_Entry.strType);
                    Int32 nStrLength = 0;
                    Int32 nBitNr = 0;
                    Int32 nBitValue = 0;
                    Int32 nBitPos = 0;
                    Int32 nKommaPos = 0;
                    double dWert = 0;

                    int nDoppelteSDCEigenschaft = 99999;
                    if (db_Entry.strSubType != "")
                    {
                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                        {
                            nStrLength = Int32.Parse(db_Entry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nBitPos = Int32.Parse(db_Entry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nKommaPos = db_Entry.strSubType.IndexOf(',');
                            nDoppelteSDCEigenschaft = Int32.Parse(db_Entry.strSubType.Substring(nKommaPos + 1));
                            nBitNr = Int32.Parse(db_Entry.strSubType.Substring(0, nKommaPos));
                            nBitValue = (1 << nBitNr);
                        }
                        else
                        {
                            nBitNr = Int32.Parse(db_Entry.strSubType);
                            nBitValue = (1 << nBitNr);
                        }
                    }

                    byte[] baWert;
                    byte bWert = 0;
                    Int32 iWert = 0;
                    Int32 nBytePositions;
                    Int32 iByteLength;

                    if (bConvert)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // A value outside 0..255 throws here, and the catch leaves the
                                // byte unchanged.
                                bWert = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[db_Entry.nPos] = bWert;
                                break;
                            case DataType.BitsInByte:
                                if (nBitNr > 7)
                                {
                                    int nBitPos1 = 0;
                                    bWert = Convert.ToByte(a_data.intValue);

                                    nBitPos1 = (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos]);
                                    nBitPos1 += (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos + 1] << 8);

                                    nBitPos1 &= (~nBitValue);
                                    nBitPos1 |= bWert << nBitNr;

                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)nBitPos1;
                                    Regler.aDatentraegerabbild[db_Entry.nPos + 1] = (byte)(nBitPos1 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] & ~nBitValue);
                                    bWert = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (bWert << nBitNr));
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:

                                int nBitPos0, nBitPos11;
                                nBitPos0 = 0;
                                nBitPos11 = 0;

                                // Same two-bit mapping as in the bulk copy: 2 gives (0, 0), 1
                                // gives (1, 1) and 0 gives (0, 1).
                                if (Convert.ToByte(a_data.intValue) == 2) //SPP_Ein
                                {
                                    nBitPos0 = 0;
                                    nBitPos11 = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1) //SPP_Aus
                                {
                                    nBitPos0 = 1;
                                    nBitPos11 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0) //SPP_Auto
                                {
                                    nBitPos0 = 0;
                                    nBitPos11 = 1;
                                }

                                if (nBitNr > 7)
                                {
                                    int nBitPos1 = 0;

                                    nBitPos1 = (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos]);
                                    nBitPos1 += (UInt16)(Regler.aDatentraegerabbild[db_Entry.nPos + 1] << 8);

                                    int nBitPos2 = 0;
                                    nBitPos2 = (UInt16)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft]);
                                    nBitPos2 += (UInt16)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft + 1] << 8);

                                    nBitPos1 &= (~nBitValue);
                                    nBitPos2 &= (~nBitValue);

                                    nBitPos1 |= nBitPos0 << nBitNr;
                                    nBitPos2 |= nBitPos11 << nBitNr;

                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)nBitPos1;
                                    Regler.aDatentraegerabbild[db_Entry.nPos + 1] = (byte)(nBitPos1 >> 8);

                                    Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] = (byte)nBitPos2;
                                    Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft + 1] = (byte)(nBitPos2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] & ~nBitValue);
                                    Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] = (byte)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] & ~nBitValue);

                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (nBitPos0 << nBitNr));
                                    Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] = (byte)(Regler.aDatentraegerabbild[nDoppelteSDCEigenschaft] | (nBitPos11 << nBitNr));

                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // nBitPos holds the ByteWMZ1ModeOrTariff selector parsed from
                                // strSubType; selector 1 writes the low seven bits.
                                if (nBitPos == 1)
                                {
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x80)));
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (Convert.ToByte(a_data.intValue)));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x7F)));
                                    Regler.aDatentraegerabbild[db_Entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_Entry.nPos] | (Convert.ToByte(a_data.intValue)));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                iWert = Convert.ToUInt16(a_data.intValue);
                                baWert = BitConverter.GetBytes(iWert);
                                Array.Copy(baWert, 0, Regler.aDatentraegerabbild, db_Entry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                iWert = Convert.ToInt16(a_data.intValue);
                                nBytePositions = (-30 <= iWert && iWert <= 204) ? iWert + 30 : iWert + 285;
                                Regler.aDatentraegerabbild[db_Entry.nPos] = Convert.ToByte(nBytePositions);
                                break;
                            case DataType.ByteRoomRef:
                                dWert = a_data.doubleValue;
                                nBytePositions = (int)(dWert * 2);
                                Regler.aDatentraegerabbild[db_Entry.nPos] = Convert.ToByte(nBytePositions);
                                break;
                            case DataType.DayOfYear:
                                nBytePositions = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nBytePositions), 0, Regler.aDatentraegerabbild, db_Entry.nPos, 2);
                                break;
                            case DataType.Text:
                                byte[] bValueBuffer = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < nStrLength; i++)
                                    Regler.aDatentraegerabbild[db_Entry.nPos + i] = (i < bValueBuffer.Length) ? bValueBuffer[i] : (byte)0;
                                break;
                            case DataType.ByteArray:
                                iByteLength = a_data.Value.Length;
                                string strWert = a_data.Value;
                                for (int i = iByteLength; i < nStrLength * 2; i++)
                                    strWert += "0";
                                for (int i = 0; i < nStrLength; i++)
                                    Regler.aDatentraegerabbild[db_Entry.nPos + i] = Convert.ToByte(strWert.Substring(i * 2, 2), 16);
                                break;
                            case DataType.Int16IntelElement:
                                break;
                            case DataType.Int16IntelMDBSollIst:
                                break;
                            case DataType.ArrayOf12Bytes:
                                break;
                            case DataType.CoilByte:
                                break;
                            case DataType.Int16IntelMDBRegArray:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Finds the row by communicationItem parsed as int. A missing key throws
        /// KeyNotFoundException, and a null communicationItem converts to 0.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY db_Entry = new DB_ENTRY();
            Int32 nSDCNumber = Convert.ToInt32(stTreeItem.communicationItem);
            db_Entry = dbSPPTabelle[nSDCNumber];
            return db_Entry;
        }
        /// <summary>
        /// Turns a month and day into a day-of-year string in strDatex, using the month lengths of
        /// the current year; the return value is always 0. Example: month 3, day 1 gives 31 + 28 +
        /// 1 = 60 in a non-leap year and 61 in a leap year. Month 0 or 1 adds no full months, and
        /// month 13 or more throws ArgumentOutOfRangeException from DaysInMonth.
        /// </summary>
        private static Int32 SetDayOfYear(Int32 nMonth, Int32 nDay, ref string strDatex)
        {
            Int32 nReturn = 1;
            Int32 nSummDays = 0;

            while (nReturn < nMonth)
            {
                nSummDays += DateTime.DaysInMonth(DateTime.Now.Year, nReturn);
                nReturn = nReturn + 1;
            }
            nSummDays += nDay;
            strDatex = nSummDays.ToString();
            // Trace output only; the result is already in strDatex.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }
        /// <summary>
        /// Inverse of SetDayOfYear. It walks the months of the current year until the running total
        /// reaches the day number, then returns (month &lt;&lt; 8) + day. Example: "45" — January's
        /// 31 is below 45, February brings 59, so month 2, day 45 - 31 = 14, result 526 = 0x020E. A
        /// number past the year's last day reaches month 13 and throws.
        /// </summary>
        private static Int32 GetDate(string strDatum)
        {
            Int32 iReturn = 0;
            Int32 iMonat = 1;
            Int32 iTag = 0;
            Int32 nSummDays = 0;
            Int32 iWert = Convert.ToInt32(strDatum);
            do
            {
                nSummDays += DateTime.DaysInMonth(DateTime.Now.Year, iMonat);
                if (nSummDays >= iWert)
                {
                    break;
                }
                iMonat++;
            }
            while (true);
            // Subtracting the found month again leaves the number of days before it.
            nSummDays = nSummDays - DateTime.DaysInMonth(DateTime.Now.Year, iMonat);
            iTag = iWert - nSummDays;
            iReturn = (iMonat << 8) + iTag;
            return iReturn;
        }
        /// <summary>
        /// Applies the visibility blocks of Regler.stSichtbarkeit to the tree by walking a_data
        /// with one cursor, starting after STARTREGLERABBILD. The tree must list, in order, the CO
        /// folders with their FB items, the PA folders with their parameters, the Zeitprogramme
        /// directories, and the items after HANDBETRIEBANFANG, optionally followed by the
        /// ANFANGWMZCONVERSION block. Each count in the structures decides how many items are
        /// consumed, so a count that disagrees with the tree shifts every later flag onto the wrong
        /// item.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {

            Int32 iReihenfolgeNow = 0;
            Int32[] nDummy = new int[4];
            int[,] doppelteSDCEintraegeMitUnterschiedlichenWerten = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int nDoppelteSDCEigenschaft = 0;
            int nSDCNumber = 0;
            int nVSE = 0;
            int j = 0;
            int i = 0;
            int iReihenfolge = 0;

            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;


            // First create the datatables and directories
            Verriegelungen Sicht = Regler.stSichtbarkeit;

            // The post-increment leaves the cursor on the item after the marker. Without the
            // marker, indexing runs past the end of the list.
            while (a_data[iReihenfolgeNow++].name != "STARTREGLERABBILD")
            {
            }
            try
            {
                i = 0;

                // For each CO: a directory item, then an item whose name must parse as an integer,
                // then nFBAnzahl FB groups.
                for (i = 0; i < Sicht.nCOAnzahl; i++)
                {
                    COStruct stCOs = Sicht.astCOs[i];

                    if (stCOs.bSichtbar == 1)
                    {
                        a_data[iReihenfolgeNow].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[iReihenfolgeNow].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    iReihenfolgeNow++;
                    // A non-integer name here throws, and the exception is passed on to the
                    // caller.
                    iReihenfolge = System.Convert.ToInt32(a_data[iReihenfolgeNow].name);

                    iReihenfolgeNow++;
                    j = 0;

                    for (j = 0; j < stCOs.nFBAnzahl; j++)
                    {
                        if (stCOs.bSichtbar == 1)
                        {
                            a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                        // For a visible FB, FlagRangeError is removed from the header item;
                        // otherwise FlagHide is added.
                        FBStruct stFBs = stCOs.astFBs[j];
                        if (stFBs.bSichtbar == 1)
                        {
                            a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                        else
                        {
                            a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        // Skips the header item and the item after it, to reach the first FB
                        // parameter.
                        iReihenfolgeNow += 2;

                        // With a count of zero, every item up to FBPARAMETERENDE is hidden and the
                        // marker itself is skipped. With a count, exactly that many items follow
                        // and no end marker is consumed.
                        if (stFBs.nFBParameterAnzahl == 0)
                        {

                            while (a_data[iReihenfolgeNow].name != "FBPARAMETERENDE")
                            {
                                if (stCOs.bSichtbar == 1)
                                {
                                    a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                a_data[iReihenfolgeNow++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            iReihenfolgeNow++;
                        }
                        else
                        {

                            int k = 0;
                            for (; k < stFBs.nFBParameterAnzahl; k++)
                            {
                                {
                                    if (stCOs.bSichtbar == 1)
                                    {
                                        a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagVisible;
                                    }
                                    else
                                    {
                                        a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    }

                                    // A parameter is shown only when both its FB flag and its own
                                    // flag are 1. Either way, this overwrites the CO-based Visible
                                    // flag set just above.
                                    if (stFBs.bSichtbar == 1 && stFBs.aFBParameterSichtbar[k] == 1)
                                    {
                                        a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagHide;
                                        a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagVisible;
                                    }
                                    else
                                    {
                                        a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagHide;
                                        a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;

                                        TParameterFlags dontChangeOrSendFlag = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                                        // PAPARAMETERDUMMY items stay hidden without further
                                        // checks. Any other hidden item needs a numeric
                                        // communicationItem, otherwise the walk aborts with an
                                        // exception.
                                        if (a_data[iReihenfolgeNow].name != "PAPARAMETERDUMMY")
                                        {
                                            nSDCNumber = int.Parse(a_data[iReihenfolgeNow].communicationItem);

                                            for (int kk = 0; kk < aDoppelteSDCEintraegeMitAndererRange.Length; kk++)
                                            {
                                                // Hidden items with a shared SDC number are forced
                                                // invisible. If they carry a range error, the limit
                                                // and range-error flags are removed and the value is
                                                // reset to its default, clamped into
                                                // minValue..maxValue. Example: default "0" with
                                                // minValue 5 gives doubleValue 5.
                                                if (nSDCNumber == aDoppelteSDCEintraegeMitAndererRange[kk])
                                                {
                                                    a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                                                    if (a_data[iReihenfolgeNow].parameterFlags.HasFlag(TParameterFlags.FlagRangeError))
                                                    {
                                                        a_data[iReihenfolgeNow].parameterFlags &= ~(dontChangeOrSendFlag);
                                                        a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                                        a_data[iReihenfolgeNow].Value = a_data[iReihenfolgeNow].defaultValue;
                                                        if (double.Parse(a_data[iReihenfolgeNow].Value) < a_data[iReihenfolgeNow].minValue)
                                                            a_data[iReihenfolgeNow].doubleValue = a_data[iReihenfolgeNow].minValue;
                                                        else if (double.Parse(a_data[iReihenfolgeNow].Value) > a_data[iReihenfolgeNow].maxValue)
                                                            a_data[iReihenfolgeNow].doubleValue = a_data[iReihenfolgeNow].maxValue;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }

                                // Runs for every counted FB parameter, whether visible or not.
                                ErrorFlagsFBParameterUeberpruefen(ref a_data, iReihenfolgeNow);

                                iReihenfolgeNow++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any error in the CO pass aborts the whole walk and is passed on to the caller.
                throw e;

            }

            try
            {
                i = 0;
                // PA folders follow the CO folders directly in the tree; the cursor continues from
                // where the CO pass stopped.
                for (i = 0; i < Sicht.nPAAnzahl; i++)
                {
                    PAStruct stPAs = Sicht.astPAs[i];
                    if (stPAs.bSichtbar == 1)
                    {
                        a_data[iReihenfolgeNow].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[iReihenfolgeNow].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    iReihenfolgeNow++;
                    // The item after each PA folder must have an integer name, which is the order
                    // number tested below.
                    iReihenfolge = System.Convert.ToInt32(a_data[iReihenfolgeNow].name);
                    // Folders whose following item is 5 are always shown, whatever their own flag
                    // says.
                    if (iReihenfolge == 5)
                    {
                        a_data[iReihenfolgeNow - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    iReihenfolgeNow++;
                    j = 0;
                    // The first nParameterAnzahl items after the two folder items are this
                    // folder's parameters. Each is shown only when both the folder flag and its
                    // own flag are 1.
                    for (j = 0; j < stPAs.nParameterAnzahl; j++)
                    {
                        if ((stPAs.bSichtbar == 1) && (stPAs.aPAParameterSichtbar[j] == 1))
                        {
                            a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags dontChangeOrSendFlag = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                            if (a_data[iReihenfolgeNow].name != "PAPARAMETERDUMMY")
                            {
                                nSDCNumber = int.Parse(a_data[iReihenfolgeNow].communicationItem);
                                for (int idx = 0; idx < aDoppelteSDCEintraegeMitAndererRange.Length; idx++)
                                {
                                    if (nSDCNumber == aDoppelteSDCEintraegeMitAndererRange[idx])
                                    {
                                        a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if (a_data[iReihenfolgeNow].parameterFlags.HasFlag(TParameterFlags.FlagRangeError))
                                        {
                                            a_data[iReihenfolgeNow].parameterFlags &= ~(dontChangeOrSendFlag);
                                            a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[iReihenfolgeNow].Value = a_data[iReihenfolgeNow].defaultValue;
                                            if (double.Parse(a_data[iReihenfolgeNow].Value) < a_data[iReihenfolgeNow].minValue)
                                                a_data[iReihenfolgeNow].doubleValue = a_data[iReihenfolgeNow].minValue;
                                            else if (double.Parse(a_data[iReihenfolgeNow].Value) > a_data[iReihenfolgeNow].maxValue)
                                                a_data[iReihenfolgeNow].doubleValue = a_data[iReihenfolgeNow].maxValue;
                                        }
                                    }
                                }
                            }
                        }

                        iReihenfolgeNow++;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            byte[] baZeitprogramme = Sicht.stZPs.aSichtbar;
            for (j = 0; j < Sicht.stZPs.nAnzahlZeitprogramme; j++)
            {
                // Each Zeitprogramme flag goes to the next item whose runtime type name contains
                // DIRECTORYTABLE, compared case-insensitively. Items in between are passed over
                // untouched.
                while (!a_data[iReihenfolgeNow].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    iReihenfolgeNow++;
                }
                if (baZeitprogramme[j] == 1)
                {
                    a_data[iReihenfolgeNow].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[iReihenfolgeNow].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                iReihenfolgeNow++;

            }

            byte[] baHandbetrieb = Sicht.stHandbetrieb.aSichtbar;
            // Without HANDBETRIEBANFANG, the search runs past the end of the list.
            while (a_data[iReihenfolgeNow].name != "HANDBETRIEBANFANG")
            {
                iReihenfolgeNow++;
            }
            iReihenfolgeNow++;
            // Only nAnzahlItems - 1 items are set, and only their Visible flag changes.
            for (i = 0; i < Sicht.stHandbetrieb.nAnzahlItems - 1; i++)//wegen Timertable
            {
                if (baHandbetrieb[i] == 1)
                {
                    a_data[iReihenfolgeNow].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[iReihenfolgeNow].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                iReihenfolgeNow++;

            }

            // Trees that end here, or that lack the ANFANGWMZCONVERSION block, finish the walk
            // without further changes.
            if (iReihenfolgeNow >= a_data.Count)
            {
                return;
            }

            while (a_data[iReihenfolgeNow].name != "ANFANGWMZCONVERSION")
            {
                iReihenfolgeNow++;
                if (iReihenfolgeNow >= a_data.Count)
                {
                    return;
                }
            }

            // Items 1 to 7 after the marker are read as switches. Items 8 to 11, 12 to 15 and 16
            // to 19 form three groups of four whose flags are set below, so the tree must hold at
            // least 20 items from the marker on.
            Int32 nWahl = a_data[iReihenfolgeNow + 1].intValue;
            bool bWahl = true;
            if (nWahl == 0)
                bWahl = false;
            Int32 nXT = a_data[iReihenfolgeNow + 2].intValue;
            bool bXT = true;
            if (nXT == 0)
                bXT = false;
            Int32 nAxIn = a_data[iReihenfolgeNow + 3].intValue;
            bool bAxIn = true;
            if (nAxIn == 0)
                bAxIn = false;
            Int32 nBxIn = a_data[iReihenfolgeNow + 4].intValue;
            bool bBxIn = true;
            if (nBxIn == 0)
                bBxIn = false;
            Int32 nYS = a_data[iReihenfolgeNow + 5].intValue;
            Int32 nYG = a_data[iReihenfolgeNow + 6].intValue;
            Int32 nAT = a_data[iReihenfolgeNow + 7].intValue;
            i = 0;
            for (; i < 4; i++)
            {
                // Groups 12..15 and 16..19 start visible and unhidden whatever the switches say.
                a_data[iReihenfolgeNow + 12 + i].parameterFlags |= TParameterFlags.FlagVisible;
                a_data[iReihenfolgeNow + 12 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagVisible;
                a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagHide;
            }
            if ((bWahl & bXT) && nYS == 0)
            {
                i = 0;
                for (; i < 4; i++)
                {
                    a_data[iReihenfolgeNow + 12 + i].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[iReihenfolgeNow + 12 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                    a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                }
            }
            // When nWahl and nAxIn are non-zero and nAT is 0, the middle group takes the first
            // group's previous flags, and the first and last groups become visible.
            if ((bWahl & bAxIn) && nAT == 0)
            {
                i = 0;
                for (; i < 4; i++)
                {
                    a_data[iReihenfolgeNow + 12 + i].parameterFlags = a_data[iReihenfolgeNow + 8 + i].parameterFlags;
                    a_data[iReihenfolgeNow + 8 + i].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[iReihenfolgeNow + 8 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                    a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                }
            }
            // Runs after the block above. If both apply, the last group copies first-group flags
            // that have already been made visible.
            if ((bWahl & bBxIn) && nYG == 0)
            {
                i = 0;
                for (; i < 4; i++)
                {
                    a_data[iReihenfolgeNow + 12 + 4 + i].parameterFlags = a_data[iReihenfolgeNow + 8 + i].parameterFlags;
                    a_data[iReihenfolgeNow + 8 + i].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[iReihenfolgeNow + 8 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                    a_data[iReihenfolgeNow + 12 + i].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[iReihenfolgeNow + 12 + i].parameterFlags &= ~TParameterFlags.FlagHide;
                }
            }
        }
        /// <summary>
        /// For items whose SDC number is 117, 118 or 119, a set FlagRangeError is removed together
        /// with the lower-limit and upper-limit flags; other items are left unchanged. A
        /// communicationItem that does not parse is ignored through the catch.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                var communicationItem = int.Parse(a_data[ni].communicationItem);
                var errorFlag = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int idx = 0; idx < aSDCEintraegeFBParameterOhneRangeError.Length; idx++)
                {
                    if (communicationItem == aSDCEintraegeFBParameterOhneRangeError[idx])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~errorFlag; //dann FlagErrorCheck und FlagRangeCheck löschen
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError; // Flag FlagBitUnused löschen
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Decodes the image like ParameterWerteAuslesen, but stores each result in dcDefaults
        /// under the parameter id, adding or replacing entries, instead of changing the item. With
        /// an SDC protocol selected, SDC numbers come from communicationItem. Without one, they
        /// come only from the "convertParameters" dictionary in Convert mode. Outside Convert mode
        /// that dictionary stays null, so every item is skipped and dcDefaults is unchanged.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int i = -1;
            IXRIRIO.CoreDatabaseLogic.CBaseDatabase db = a_data[0].database as IXRIRIO.CoreDatabaseLogic.CBaseDatabase;
            bool bFromSdc = false;
            Dictionary<int, string> myDictionaryFromDataBaseFile = null;

            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {

                //**V4.82 Read Actiontype from device
                TTV4Action nAction = (db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
                if (nAction == (TTV4Action.Convert))
                {
                    myDictionaryFromDataBaseFile = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }

            }
            else
            {
                bFromSdc = true;
            }


            for (int j = 0; j < a_data.Count; j++)
            {
                try
                {

                    if (a_data[j] is IBaseParameter)
                    {
                        int parameterID = (a_data[j] as IBaseParameter).id;

                        // i is set again for each item in both branches, so no SDC number carries
                        // over from the previous item.
                        if (!bFromSdc)
                        {
                            if (myDictionaryFromDataBaseFile != null && myDictionaryFromDataBaseFile.ContainsKey(parameterID) && myDictionaryFromDataBaseFile[parameterID] != null)
                            {
                                i = Convert.ToInt32(myDictionaryFromDataBaseFile[parameterID]);
                            }
                            else
                                continue;
                        }
                        else
                        {
                            i = ((a_data[j] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[j] as IBaseParameter).communicationItem) : -1;
                        }

                        // Same row selection as in ParameterWerteAuslesen: a non-negative i
                        // selects by number, otherwise the item's own communicationItem is used.
                        if (i != -1 || a_data[j].communicationItem != null)
                        {
                            DB_ENTRY db_Entry;
                            if (i != -1)
                            {
                                db_Entry = Utility.GetXMLData(i, dbSPPTabelle);
                            }
                            else
                            {
                                db_Entry = GetXMLData(a_data[j], dbSPPTabelle);
                            }
                            DataType nDatentyp = (DataType)Int32.Parse(db_Entry.strType);
                            Int32 nStrLength = 0;
                            Int32 nBitNr = 0;
                            Int32 nBitValue = 0;
                            Int32 nBitPos = 0;
                            int nBitPos2 = 0;
                            double dWert = 0;
                            int nDoppelteSDCEigenschaft = 99999;

                            if (db_Entry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    nStrLength = Int32.Parse(db_Entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBitPos = Int32.Parse(db_Entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBitPos2 = db_Entry.strSubType.IndexOf(',');
                                    nDoppelteSDCEigenschaft = Int32.Parse(db_Entry.strSubType.Substring(nBitPos2 + 1));
                                    nBitNr = Int32.Parse(db_Entry.strSubType.Substring(0, nBitPos2));
                                    nBitValue = (1 << nBitNr);
                                }
                                else
                                {
                                    nBitNr = Int32.Parse(db_Entry.strSubType);
                                    nBitValue = (1 << nBitNr);
                                }

                            }
                            Int32 nWert = 0;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // The indexer adds a missing id or replaces the existing
                                    // default; the item's own Value is not touched.
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = (Regler.aDatentraegerabbild[db_Entry.nPos]).ToString();
                                    break;
                                case DataType.BitsInByte:
                                    nWert = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_Entry.nPos) & nBitValue) >> nBitNr);
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = nWert.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nWert = 0;
                                    nBitPos = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, db_Entry.nPos) & nBitValue) >> nBitNr);
                                    nBitPos2 = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nDoppelteSDCEigenschaft) & nBitValue) >> nBitNr);
                                    if (nBitPos2 == 0)
                                    {
                                        nWert = 2;	// SPP_Ein
                                    }
                                    else
                                    {
                                        nWert = nBitPos;
                                    }
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = nWert.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nBitPos == 1)
                                    {
                                        dcDefaults[(a_data[j] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x7F)).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[j] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[db_Entry.nPos]) & (0x80)).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_Entry.nPos);
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = nWert.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    nBitPos = (Regler.aDatentraegerabbild[db_Entry.nPos]);
                                    nWert = (0 <= nBitPos && nBitPos <= 234) ? nBitPos - 30 : nBitPos - 285;
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = nWert.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    dWert = ((Regler.aDatentraegerabbild[db_Entry.nPos]) / 2.0);
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = dWert.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, db_Entry.nPos);
                                    string strDatum = "";
                                    SetDayOfYear(((nWert >> 8) & 255), (nWert & 255), ref strDatum);
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = strDatum;
                                    break;
                                case DataType.Text:
                                    string strASCII = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_Entry.nPos, nStrLength).Trim('\0');
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = strASCII;
                                    break;
                                case DataType.ByteArray:
                                    StringBuilder str = new StringBuilder(nStrLength * 2);

                                    for (var idx = 0; idx < nStrLength; idx++)
                                    {
                                        var b = Regler.aDatentraegerabbild[idx + db_Entry.nPos];
                                        str.Append(HEX_TABLE[b >> 4]);
                                        str.Append(HEX_TABLE[b & 0x0f]);
                                    }
                                    dcDefaults[(a_data[j] as IBaseParameter).id] = str.ToString();
                                    break;
                                case DataType.Int16IntelElement:
                                    break;
                                case DataType.Int16IntelMDBSollIst:
                                    break;
                                case DataType.ArrayOf12Bytes:
                                    break;
                                case DataType.CoilByte:
                                    break;
                                case DataType.Int16IntelMDBRegArray:
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                }

            }
        }
    }
}
