/*
 * Translates between a list of parameter tree items and a fixed-size byte image held in
 * Reglerabbild.aDatentraegerabbild. A dictionary of DB_ENTRY records gives each communication
 * item's byte offset, data type and subtype. ReglerAbbildGenerieren and
 * AltesReglerAbbildGenerieren prefill the image, zero the bit-field bytes and call the per-row
 * encoders; ReglerdatenImportieren runs the reverse, decoding every value and then applying the
 * visibility structs to the tree. Encoders and decoders share one set of per-type byte rules, so a
 * change on one side must be mirrored in the others. Reglerabbild is a struct passed by value, but
 * its arrays are shared references, so every write reaches the caller's buffer.
 */
namespace IXRIRIO.RENVOTIXAnbindung_210
{
    using IXRIRIO.CoreObjects;
    using IXRIRIO.SdcMemoryModuleKT;
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;
    using static TrovisDllGemeinsameKlassen.CommonFunctions;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Holds no state apart from the static lookup lists; every method works only on the a_data
    /// list, the Regler image and the table passed to it.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Ids that the second pass of ParameterWerteInAltesReglerabbildKopieren turns into
        /// "&amp;id" strings. An edited entry whose communication item equals one of them is left
        /// as the first pass wrote it. They are strings so they can be built into that form by
        /// plain concatenation.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>()
        {
            "10",
            "11",
            "12",
            "100",
            "101",
            "111",
            "131",
            "132"
        };

        /// <summary>
        /// Ids that the first pass of ParameterWerteInAltesReglerabbildKopieren skips outright: an
        /// old entry with one of these Ids writes nothing to the image and is not collected for the
        /// second pass either.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>()
        {
            "9",
            "13",
            "15",
            "16",
            "17"
        };

        /// <summary>
        /// Communication item numbers with special handling. In
        /// ParameterWerteInReglerabbildKopieren the first flagged row carrying one of them is not
        /// written, and later rows with the same number are compared against it. In
        /// VerriegelungenAuslesen hidden PA rows carrying one lose Visible and are reset on a range
        /// error. The array length also sizes the per-number tracking tables.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3050, 3051, 3100, 3101 };
        /// <summary>
        /// Item numbers for which ErrorFlagsFBParameterUeberpruefen clears the visibility, hide and
        /// invalid flags of a row that has FlagRangeError set.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] {117, 118, 119};

        /// <summary>
        /// Reads a filled image back into the tree: first the value of every parameter row, then
        /// the visibility flags from Regler.stSichtbarkeit. The second step walks the same a_data
        /// list by marker rows and counts, so the row layout must match what VerriegelungenAuslesen
        /// expects.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            // Runs after the value pass and mostly changes flags only. For some hidden PA rows
            // with a range error it resets the value to the default, which overrides what the
            // value pass just decoded.
            VerriegelungenAuslesen(a_data, Regler);            
        }

        /// <summary>
        /// Builds a fresh image from the current tree. Every byte starts as 0xFF and the bit-field
        /// bytes start at zero. One 16-bit word comes from parameter 130 at an offset looked up in
        /// the device XML, and then each parameter row is encoded by
        /// ParameterWerteInReglerabbildKopieren. Errors in the XML part are not caught and reach
        /// the caller.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nPos = 0;

            // Bytes that no parameter writes keep 0xFF in the finished image.
            for(nPos = 0; nPos < Konstanten.cnGroesseDTAbbild; nPos++)
            {
                Regler.aDatentraegerabbild[nPos] = 0xff;
            }

            // Bytes 4 to 24 and 323 to 328 are cleared because values in them are merged bit by
            // bit, either OR'ed in or cleared and set one bit at a time. Starting from 0xFF, every
            // bit that no parameter touches would stay set.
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

            //Holen des .xml-Dateinamens aetuellen Topics
            IBaseSdcTable oClientTopicITEM = a_data[0].database.currentMainTable.currentSdcProtocolTable;
            string strXmlName = oClientTopicITEM.getCommunicationParameterValue("DatabaseFilename");
            // The XML name is the "DatabaseFilename" communication parameter. When that returns
            // null, the "DatabaseFile" value with ".xml" appended is used instead, so a
            // DatabaseFile of X gives X.xml.
            strXmlName = (strXmlName != null) ? strXmlName : oClientTopicITEM.getCommunicationParameterValue("DatabaseFile")+".xml";
            string strXmlTopic = oClientTopicITEM.getCommunicationParameterValue("Topic");
            
            XmlDocument xmlDoc = new XmlDocument();
            // The file is read from the parent of the "ModuleDirectory" folder. A missing or
            // malformed file makes Load throw, and nothing in this method catches it.
            xmlDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + strXmlName);

            XmlNode xmlnode_AllgemeineDaten = xmlDoc.DocumentElement;

            // Finds the Geraeteliste element whose Topic child equals the topic, then its Tabelle
            // child; that child's inner XML is the element name used in the next query. If either
            // lookup finds nothing, SelectSingleNode returns null and the chained call throws
            // NullReferenceException.
            XmlNode xmlInfotabelleNode = xmlnode_AllgemeineDaten.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strXmlTopic)).SelectSingleNode("./Tabelle");

            // Selects the first descendant element with that name whose ID child is 130 and takes
            // its Position child, the byte offset of the word written below.
            XmlNode xmlNodeVerriegelungStartpos = xmlnode_AllgemeineDaten.SelectSingleNode(string.Format("descendant::{0}[ID='130']", xmlInfotabelleNode.InnerXml)).SelectSingleNode("./Position");

            string strPos = xmlNodeVerriegelungStartpos.InnerXml;
            // int.Parse throws when Position is not a plain integer, so the XML must hold a
            // decimal offset here.
            int nPosition = int.Parse(strPos);

            // Parameter 130's intValue is narrowed to 16 bits; Convert.ToUInt16 throws
            // OverflowException for values below 0 or above 65535.
            ushort nSichtbarkeiten = System.Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);

            // GetBytes on a ushort yields exactly two bytes in host byte order, so the copy fills
            // Position and Position+1; on a little-endian host 0x1234 is stored as 34 12.
            byte[] x2 = BitConverter.GetBytes(nSichtbarkeiten);
            Array.Copy(x2, 0, Regler.aDatentraegerabbild, nPosition, 2);

            // Runs after the word is placed, so any parameter row whose table entry points at
            // those same bytes overwrites it.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Builds an image for an older parameter set with the same initial fill as
        /// ReglerAbbildGenerieren but no XML lookup. Values come from
        /// ParameterWerteInAltesReglerabbildKopieren, which finds each Olda_data entry's current
        /// value by Id. The table here is keyed by the communication item string, not by an int.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int nPos = 0;

            for (nPos = 0; nPos < Konstanten.cnGroesseDTAbbild; nPos++)
            {
                Regler.aDatentraegerabbild[nPos] = 0xff;
            }

            // Clearing these bytes is essential on this path: the id ranges 301..323, 401..423 and
            // the others are only ever OR'ed into bytes 4 to 24 and 323 to 325. Any bit not set by
            // a value must start at zero.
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

            // Fills the image after the clearing above; the method itself catches per-entry
            // errors, so this call writes what it can.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// With Pack=1 the marshaled layout has no padding: a 1-byte flag, a 4-byte count and 60
        /// flag bytes, 65 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct PAStruct
        {
			/// <summary>
			/// A value of 1 makes the PA directory row visible in VerriegelungenAuslesen. Any other
			/// value hides it, unless the row after it names range 5.
			/// </summary>
			public byte bSichtbar;
			/// <summary>
			/// Number of rows after the range row that VerriegelungenAuslesen treats as this PA's
			/// parameters; it must not exceed 60, the length of aPAParameterSichtbar.
			/// </summary>
			public int nParameterAnzahl;
			/// <summary>
			/// One flag per parameter row, where 1 means shown; only the first nParameterAnzahl
			/// entries are read.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
			public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count is taken as a byte, so at most 255 can be passed. new PAStruct() with no
            /// arguments zero-initialises the struct without running this constructor and leaves
            /// the array null.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }
        
        /// <summary>
        /// Marshaled as 35 bytes: flag byte, 4-byte parameter count and 30 per-parameter flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct FBStruct
        {
			public byte bSichtbar;
			/// <summary>
			/// Zero means no fixed parameter list: VerriegelungenAuslesen then hides every row up
			/// to the FBPARAMETERENDE marker. Otherwise exactly this many rows are matched against
			/// aFBParameterSichtbar, so the count must stay at or below 30.
			/// </summary>
			public int nFBParameterAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
			public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30-byte flag array; calling with no arguments would bypass this and
            /// leave it null.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }
        
        /// <summary>
        /// Holds up to 24 FB entries; its marshaled size is 1 + 4 + 24 × 35 = 845 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct COStruct
        {
			public byte bSichtbar;
			/// <summary>
			/// Number of astFBs entries VerriegelungenAuslesen walks for this CO; above 24 the
			/// array index throws.
			/// </summary>
			public int nFBAnzahl;
			
			/// <summary>
			/// SizeConst matches the 24 entries the constructor allocates, keeping the marshaled
			/// size fixed.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
			public FBStruct[] astFBs;

            /// <summary>
            /// Builds every FB slot through the FBStruct constructor so each one has its own
            /// 30-byte flag array.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[24];
                for(int i = 0; i < 24; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Visibility of up to 10 time program directory rows; 4 + 10 = 14 bytes when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// How many entries of aSichtbar VerriegelungenAuslesen applies; each one consumes the
            /// next DIRECTORYTABLE row in the tree.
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
        /// Visibility of up to 50 rows after the HANDBETRIEBANFANG marker; 4 + 50 = 54 bytes when
        /// marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// Number of rows after the marker that take their Visible flag from aSichtbar; must
            /// not exceed 50.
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
        /// Whole visibility block: 10 CO entries, 10 PA entries, the time programs and the
        /// Handbetrieb list. With Pack=1 it marshals as 4 + 8450 + 4 + 650 + 14 + 54 = 9176 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct Verriegelungen
        {
			/// <summary>
			/// Only the first nCOAnzahl of the 10 astCOs entries are walked.
			/// </summary>
			public int nCOAnzahl;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public COStruct[] astCOs;

            /// <summary>
            /// Only the first nPAAnzahl of the 10 astPAs entries are walked, after all CO blocks.
            /// </summary>
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs;

            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// An argument is needed for this constructor to run; new Verriegelungen() without one
            /// zero-initialises the struct and leaves every nested array null.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];
                for(int i=0; i < 10; i++)
                {
                    astCOs[i] = new COStruct(0,0);
                }

                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    astPAs[i] = new PAStruct(0,0);
                }

                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }
        
        /// <summary>
        /// Pairs the raw image with the visibility block; marshaled as Konstanten.cnGroesseDTAbbild
        /// bytes followed by the 9176-byte Verriegelungen.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct Reglerabbild
        {
            /// <summary>
            /// SizeConst and the constructor's allocation both come from
            /// Konstanten.cnGroesseDTAbbild, so the marshaled size and the buffer agree.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            /// <summary>
            /// Read only by VerriegelungenAuslesen; none of the image encoders write to it.
            /// </summary>
            public Verriegelungen stSichtbarkeit;

            /// <summary>
            /// The byte argument is not read; it exists only so that a constructor runs and
            /// allocates the image buffer and all nested arrays.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0,0);
            }
        }

        /// <summary>
        /// Decodes each parameter row's value from the image into a_data[n].Value as a string. For
        /// each IBaseParameter row with a communication item, GetXMLData gives offset, type and
        /// subtype; the subtype is parsed per type, then the switch reads and converts the bytes. A
        /// row that throws, such as a missing table key or an offset past the buffer, is skipped
        /// and keeps its old Value.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nRow = 0;
            byte bValue;
            ushort usValue;
            short sValue;
            string stValue;
            StringBuilder hex;
            while (nRow < a_data.Count)
            {
                try
                {
                    if (a_data[nRow] is IBaseParameter)
                    {
                        if (a_data[nRow].communicationItem != null)
                        {
                            DB_ENTRY stTreeItem = GetXMLData(a_data[nRow], dbSPPTabelle);
                            // strType holds the numeric DataType value as text; a non-numeric
                            // entry throws and skips the row.
                            DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);

                            int nBlanks = 0;
                            int nPos2 = 0;
                            int nBit = 0;
                            int nPos = 0;
                            int nValue = 0;
                            int nSubTyp = 0;
                            double dblValue = 0;
                            // Default for the enable register offset; only the ErrMsgCodeFrom2Reg
                            // subtype replaces it.
                            int nRange = 99999;
                            // Subtype meaning depends on type: a byte count for Text and
                            // ByteArray, a selector for ByteWMZ1ModeOrTariff, "bit,offset" for
                            // ErrMsgCodeFrom2Reg, and a bit number otherwise. With an empty
                            // subtype nBit stays 0, so a BitsInByte row reads as 0.
                            if (stTreeItem.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nBlanks = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nSubTyp = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // Example: subtype "3,200" gives nPos2 3, nBit 8 and nRange
                                    // 200, the byte offset of the enable register. Without a comma
                                    // IndexOf returns -1, and Substring(0, -1) throws, skipping
                                    // the row.
                                    nPos = stTreeItem.strSubType.IndexOf(',');
                                    nRange = int.Parse(stTreeItem.strSubType.Substring(nPos + 1));
                                    nPos2 = int.Parse(stTreeItem.strSubType.Substring(0, nPos));
                                    nBit = 1 << nPos2;
                                }
                                else
                                {
                                    // Example: subtype "10" gives nBit 0x400, bit 2 of the second
                                    // byte, because the reads below always take 16 bits.
                                    nPos2 = int.Parse(stTreeItem.strSubType);
                                    nBit = 1 << nPos2;
                                }
                            }
                            int value = 0;
                            int nWert;
                            int nFreigabe;
                            int nTemp;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Raw byte 0..255, shown unchanged as a decimal string.
                                    bValue = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                    a_data[nRow].Value = ((int)bValue).ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // Reads 16 bits from nPos and nPos+1 in host byte order, masks
                                    // the chosen bit and shifts it down, giving 0 or 1.
                                    value = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nBit) >> nPos2;
                                    a_data[nRow].Value = value.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    value = 0;
                                    // The value bit comes from nPos and the enable bit, at the
                                    // same position, from the register at nRange. Enable 0 gives 2
                                    // regardless of the value bit; enable 1 gives the value bit.
                                    // This inverts the write side, where 2 clears both bits, 1
                                    // sets both, and 0 sets only the enable bit.
                                    nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nBit) >> nPos2;
                                    nFreigabe = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nRange) & nBit) >> nPos2;
                                    if (nFreigabe == 0)
                                    {
                                        value = 2;
                                    }
                                    else
                                    {
                                        value = nWert;
                                    }

                                    a_data[nRow].Value = value.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff: // nur im Projekt ueberprueft
                                    // Subtype 1 shows the low seven bits; any other subtype shows
                                    // only the top bit, so the string is "0" or "128".
                                    if (nSubTyp == 1)
                                    {
                                        a_data[nRow].Value = (Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x7f).ToString();
                                    }
                                    else
                                    {
                                        a_data[nRow].Value = (Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x80).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Unsigned 16-bit read, giving 0..65535 in host byte order.
                                    usValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                    a_data[nRow].Value = ((int)usValue).ToString();
                                    break;
                                case DataType.ByteTemp: // nur im Projekt ueberprueft
                                    nTemp = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                    // Bytes 0..234 stand for -30..204, so byte 50 shows 20. Bytes
                                    // 235..255 become -50..-30, so byte 250 shows -35. This
                                    // matches the +30 and +285 offsets on the write side.
                                    if ((nTemp >= 0) && (nTemp <= 234))
                                    {
                                        nValue = nTemp - 30;
                                    }
                                    else
                                    {
                                        nValue = nTemp - 285;
                                    }

                                    a_data[nRow].Value = nValue.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half-unit steps: byte 41 shows as 20.5. The double is
                                    // formatted with the current culture, so the decimal separator
                                    // can differ from a dot.
                                    dblValue = ((double)Regler.aDatentraegerabbild[stTreeItem.nPos]) / 2;
                                    a_data[nRow].Value = dblValue.ToString();
                                    break;
                                case DataType.DayOfYear: // nur im Projekt ueberprueft
                                    // The high byte is the month and the low byte the day.
                                    // SetDayOfYear turns them into a day number of the current
                                    // year: month 3, day 5 gives 64 in a non-leap year and 65 in a
                                    // leap year.
                                    sValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                    stValue = "";
                                    SetDayOfYear((sValue >> 8) & 0x00ff, (sValue & 0x00ff), ref stValue);
                                    a_data[nRow].Value = stValue;
                                    break;
                                case DataType.Text: // nur im Projekt ueberprueft  
                                    // Takes exactly nBlanks bytes as ASCII and strips NUL padding
                                    // from both ends; spaces are not removed by Trim((char)0).
                                    stValue = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stTreeItem.nPos, nBlanks).Trim((char)0);
                                    a_data[nRow].Value = stValue;
                                    break;
                                case DataType.ByteArray: // nur im Projekt ueberprueft
                                    // Each byte becomes two uppercase hex digits from HEX_TABLE,
                                    // high nibble first, so bytes 0xA1 0xB0 0x00 give "A1B000".
                                    hex = new StringBuilder(nBlanks * 2);
                                    for (int i = 0; i < nBlanks; i++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[i + stTreeItem.nPos];
                                        hex.Append(HEX_TABLE[b >> 4]);
                                        hex.Append(HEX_TABLE[b & 0x0F]);
                                    }
                                    a_data[nRow].Value = hex.ToString();
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                nRow++;
            }
        }
        /// <summary>
        /// Digits indexed by nibble value for the ByteArray read.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Encodes every parameter row of a_data into the image, the reverse of
        /// ParameterWerteAuslesen. Each row's table entry is found by communication item and the
        /// subtype is parsed as on the read side. The duplicate-item rule applies to rows flagged
        /// Hide or Visible, then the value is written by type. An exception, such as Convert.ToByte
        /// overflowing or a missing key, skips only that row.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // One slot per number in aDoppelteSDCEintraegeMitAndererRange: column 0 becomes 1 once
            // a row with that number has been seen, and column 1 holds that first row's index.
            int[,] lastIDActiveValues = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int nRow = 0;
            while (nRow < a_data.Count)
            {
                try
                {
                    if (a_data[nRow] is IBaseParameter)
                    {
                        if (a_data[nRow].communicationItem != null)
                        {
                            DB_ENTRY stTreeItem = new DB_ENTRY();
                            stTreeItem = GetXMLData(a_data[nRow], dbSPPTabelle);
                            
                            // The communication item is parsed as the number matched against the
                            // duplicate list; non-numeric text throws and skips the row.
                            int value = int.Parse(a_data[nRow].communicationItem);

                            DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);
                            int nBlanks = 0;
                            int nPos2 = 0;
                            int nHandbetrieb = 0;
                            int nPos = 0;
                            int nRange = 0;
                            int nValue = 0;
                            double dblValue = 0;
                            int nNr = 99999;
                            // Same subtype parsing as the read side, except nNr is the enable
                            // register offset and nRange is the bit mask here.
                            if (stTreeItem.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nBlanks = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nHandbetrieb = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // Example: subtype "3,200" gives mask 8 at bit 3 and the
                                    // enable register at byte 200.
                                    nPos = stTreeItem.strSubType.IndexOf(',');
                                    nNr = int.Parse(stTreeItem.strSubType.Substring(nPos + 1));
                                    nPos2 = int.Parse(stTreeItem.strSubType.Substring(0, nPos));
                                    nRange = 1 << nPos2;
                                }
                                else
                                {
                                    nPos2 = int.Parse(stTreeItem.strSubType);
                                    nRange = 1 << nPos2;
                                }
                            }

                            bool SetValue = true;
                            byte cData = 0;

                            // Only rows with FlagHide or FlagVisible set take part in the
                            // duplicate rule; all other rows are written directly.
                            if ((a_data[nRow].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide ||
                                (a_data[nRow].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                            {
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (value == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        SetValue = false;

                                        // First row with this number: remembered and not written,
                                        // so the image gets the value from a later row with the
                                        // same number. If no later row carries it, those bytes
                                        // keep their initial fill.
                                        if (lastIDActiveValues[i,0] == 0)
                                        {
                                            lastIDActiveValues[i, 0] = 1;
                                            lastIDActiveValues[i, 1] = nRow;
                                        }
                                        else
                                        {
                                            // Later row: it is written. If its value differs from
                                            // the first row's and equals its own default, it first
                                            // takes the first row's value, changing it in the tree
                                            // too. For example, first row 7 and this row 0 with
                                            // default 0 writes 7. A non-default value is written
                                            // as it is.
                                            SetValue = true;
                                            if (a_data[nRow].intValue == a_data[lastIDActiveValues[i, 1]].intValue)
                                            {
                                                //Dont change value
                                            }
                                            else
                                            {
                                                if (a_data[nRow].intValue == System.Convert.ToInt32(a_data[nRow].defaultValue))
                                                {
                                                    a_data[nRow].intValue = a_data[lastIDActiveValues[i, 1]].intValue;
                                                }
                                                else
                                                {
                                                    //Dont change value
                                                }
                                            }
                                        }
                                    } 
                                }
                            }
                            
                            cData = 0;
                            if (SetValue)
                            {
                                int nTemp0;
                                int nTemp1;
                                byte[] x;
                                int nTemp;
                                byte[] bArr;
                                int nnLen;
                                string strHelp;

                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // Convert.ToByte throws OverflowException outside 0..255,
                                        // which skips the row and leaves the byte as it was.
                                        cData = Convert.ToByte(a_data[nRow].intValue);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = cData;
                                        break;
                                    case DataType.BitsInByte:
                                        // Bits 8 and above sit in the second byte, so both bytes
                                        // are combined little-endian, the bit cleared and set, and
                                        // split back. With nPos2 10 and value 1, mask 0x400 is
                                        // cleared and 1 << 10 OR'ed, changing bit 2 of nPos+1.
                                        if (nPos2 > 7)
                                        {
                                            int idata = 0;
                                            cData = Convert.ToByte(a_data[nRow].intValue);
                                            idata = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                            idata += Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] << 8;
                                            idata &= ~nRange;
                                            idata |= (int)cData << nPos2;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)idata;
                                            Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] = (byte)(idata >> 8);
                                        }
                                        else
                                        {
                                            // Bits 0..7: the bit is cleared in the single byte,
                                            // then the value is OR'ed in shifted to it. Only 0 and
                                            // 1 stay within that one bit.
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)~nRange;
                                            cData = Convert.ToByte(a_data[nRow].intValue);
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)(((int)cData << nPos2));
                                        }
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        nTemp0 = 0;
                                        nTemp1 = 0;
                                        // Maps the shown value to the two bits: 2 gives value 0
                                        // and enable 0; 1 gives both 1; 0 gives value 0 and enable
                                        // 1. Any other value leaves both at 0, as 2 does.
                                        if (Convert.ToByte(a_data[nRow].intValue) == 2)
                                        {
                                            nTemp0 = 0;
                                            nTemp1 = 0;
                                        }
                                        if (Convert.ToByte(a_data[nRow].intValue) == 1)
                                        {
                                            nTemp0 = 1;
                                            nTemp1 = 1;
                                        }
                                        if (Convert.ToByte(a_data[nRow].intValue) == 0)
                                        {
                                            nTemp0 = 0;
                                            nTemp1 = 1;
                                        }

                                        // Both registers are edited at the same bit position,
                                        // using 16 bits each when the bit is 8 or higher.
                                        if (nPos2 > 7)
                                        {
                                            int idata = 0;
                                            idata = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                            idata += Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] << 8;

                                            int idata2 = 0;
                                            idata2 = Regler.aDatentraegerabbild[nNr];
                                            idata2 += Regler.aDatentraegerabbild[(nNr + 1)] << 8;

                                            idata &= ~nRange;
                                            idata2 &= ~nRange;

                                            idata |= nTemp0 << nPos2;
                                            idata2 |= nTemp1 << nPos2;

                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)idata;
                                            Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] = (byte)(idata >> 8);
                                            Regler.aDatentraegerabbild[nNr] = (byte)idata2;
                                            Regler.aDatentraegerabbild[(nNr + 1)] = (byte)(idata2 >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)~nRange;
                                            Regler.aDatentraegerabbild[nNr] &= (byte)~nRange;

                                            Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)((nTemp0 << nPos2));
                                            Regler.aDatentraegerabbild[nNr] |= (byte)((nTemp1 << nPos2));
                                        }
                                        break;
                                    case DataType.ByteWMZ1ModeOrTariff: // nur im Projekt ueberprueft
                                        // Subtype 1 keeps the top bit and ORs the value into the
                                        // low seven. Otherwise the low seven bits are kept and the
                                        // value is OR'ed in, so only 0 or 128 leaves those low
                                        // bits as they were.
                                        if (nHandbetrieb == 1)
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] &= 0x80;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] |= Convert.ToByte(a_data[nRow].intValue);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] &= 0x7f;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] |= Convert.ToByte(a_data[nRow].intValue);
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // The value is range-checked to 0..65535 and then stored
                                        // as an int. GetBytes on an int gives four bytes, and only
                                        // the first two are copied, which is the low word on a
                                        // little-endian host.
                                        nValue = System.Convert.ToUInt16(a_data[nRow].intValue);
                                        bArr = BitConverter.GetBytes(nValue);
                                        Array.Copy(bArr, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                        break;
                                    case DataType.ByteTemp: // nur im Projekt ueberprueft
                                        // -30..204 map to bytes 0..234, so 20 becomes 50; other
                                        // values get +285, so -50..-31 become 235..254. A result
                                        // outside 0..255, such as 205 giving 490, throws in ToByte
                                        // and skips the row.
                                        nTemp = System.Convert.ToInt16(a_data[nRow].intValue);
                                        if ((nTemp >= -30) && (nTemp <= 204))
                                        {
                                            nValue = nTemp + 30;
                                        }
                                        else
                                        {
                                            nValue = nTemp + 285;
                                        }
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = System.Convert.ToByte(nValue);
                                        break;
                                    case DataType.ByteRoomRef: // nur im Projekt ueberprueft
                                        // Doubles and truncates toward zero: 20.5 gives 41, and
                                        // 20.7 also gives 41, so the value reads back as 20.5.
                                        dblValue = a_data[nRow].doubleValue;
                                        nValue = (int)(dblValue * 2);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = System.Convert.ToByte(nValue);
                                        break;
                                    case DataType.DayOfYear: // nur im Projekt ueberprueft
                                        // GetDate packs the date as (month << 8) + day; on a
                                        // little-endian host the day goes to nPos and the month to
                                        // nPos+1.
                                        nValue = GetDate(a_data[nRow].Value);
                                        x = BitConverter.GetBytes(nValue);
                                        Array.Copy(x, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                        break;
                                    case DataType.Text: // nur im Projekt ueberprueft
                                        // Writes exactly nBlanks bytes: the string's ASCII bytes,
                                        // cut off if longer and padded with 0 if shorter.
                                        // Characters outside ASCII become '?'.
                                        bArr = System.Text.Encoding.ASCII.GetBytes(a_data[nRow].Value);
                                        for (int i = 0; i < nBlanks; i++) Regler.aDatentraegerabbild[stTreeItem.nPos + i] = (i < bArr.Length) ? bArr[i] : (byte)0;
                                        break;
                                    case DataType.ByteArray: // nur im Projekt ueberprueft
                                        // The hex string is padded on the right with '0' to 2 ×
                                        // nBlanks digits, then read two digits per byte. With
                                        // nBlanks 3, "A1B" becomes "A1B000" and writes A1 B0 00.
                                        // Extra digits are ignored, and a non-hex pair throws.
                                        nnLen = a_data[nRow].Value.Length;
                                        strHelp = a_data[nRow].Value;
                                        for (int i = nnLen; i < nBlanks * 2; i++)
                                        {
                                            strHelp += "0";
                                        }
                                        for (int i = 0; i < nBlanks; i++) Regler.aDatentraegerabbild[stTreeItem.nPos + i] = System.Convert.ToByte(strHelp.Substring(i * 2, 2), 16);
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                nRow++;
            }
        }

        /// <summary>
        /// Fills the image from an older parameter list in two passes. The first takes each old
        /// entry's current value by Id as an integer string and sets a bit in a bit-field range,
        /// skips the entry, or writes it through InsertItemToOldAbbild when the table allows
        /// offline read or write. Entries named in liEditierteWerteLautDatei are collected. The
        /// second pass rewrites those after all first-pass writes when offline write is allowed.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<ParameterEntry> NichtgefundeneKonsistenteItems = new List<ParameterEntry>();
            List<ParameterEntry> GefundeneEditierbareItems = new List<ParameterEntry>();

            for (int nRow = 0; nRow < Olda_data.Count; nRow++)
            {
                try
                {
                    // The current value comes from the parameter table indexed by the old entry's
                    // Id; an Id that is not an integer throws and skips the entry.
                    string valueString = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[nRow].Id)]).Value;
                    string valueStringOriginal = valueString;
                    // Decimals are dropped so the integer writes can parse the string: "12.5"
                    // becomes "12", while a .999 fraction rounds up, so "12.999" becomes "13".
                    // Only ByteRoomRef and Text later get the untouched string.
                    if (valueString.Contains("."))
                    {
                        if (valueString.Contains(".999"))
                        {
                            valueString = (int.Parse(valueString.Substring(0, valueString.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            valueString = valueString.Substring(0, valueString.IndexOf("."));
                        }
                    }
                    
                    int currentId = int.Parse(Olda_data[nRow].Id);
                    // Entries with these Ids write nothing in either pass.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[nRow].Id))
                    {
                        //Nothing
                    }
                    else if (currentId > 300 && currentId < 324)
                    {
                        // Ids 301..323 set bits 1..23 of the three bytes starting at 4. For curPos
                        // 10, the byte is 4 + 10 / 8 = 5 and the bit 10 % 8 = 2, so a value of 1
                        // ORs 0x04 into byte 5. The ranges below use the same rule with their own
                        // base id and start byte.
                        int curPos = currentId - 300;
                        int bytepos = 4 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 400 && currentId < 424)
                    {
                        int curPos = currentId - 400;
                        int bytepos = 7 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 600 && currentId < 624)
                    {
                        int curPos = currentId - 600;
                        int bytepos = 10 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 700 && currentId < 724)
                    {
                        int curPos = currentId - 700;
                        int bytepos = 13 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 800 && currentId < 824)
                    {
                        int curPos = currentId - 800;
                        int bytepos = 16 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 900 && currentId < 924)
                    {
                        int curPos = currentId - 900;
                        int bytepos = 19 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 1000 && currentId < 1024)
                    {
                        int curPos = currentId - 1000;
                        int bytepos = 22 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else if (currentId > 2412 && currentId < 2436)
                    {
                        int curPos = currentId - 2412;
                        int bytepos = 323 + curPos / 8;
                        int bitpos = curPos % 8;
                        Regler.aDatentraegerabbild[bytepos] |= (byte)(int.Parse(valueString) << bitpos);
                    }
                    else
                    {
                        // Collected for the second pass; the entry is still written below in this
                        // pass when the table allows it.
                        if(liEditierteWerteLautDatei.Contains(currentId.ToString()))
                        {
                            GefundeneEditierbareItems.Add(Olda_data[nRow]);
                        }
                        if (dbSPPTabelle.ContainsKey(Olda_data[nRow].communicationItem))
                        {
                            DB_ENTRY stTreeItem = dbSPPTabelle[Olda_data[nRow].communicationItem];
                            // Either offline flag is enough in this pass, whereas the second pass
                            // requires bOfflineWrite.
                            if (stTreeItem.bOfflineWrite || stTreeItem.bOfflineRead)
                            {
                                string SDCItemToGet = Olda_data[nRow].communicationItem;
                                DB_ENTRY keyval = dbSPPTabelle[SDCItemToGet];
                                DataType nDatentyp = (DataType)int.Parse(keyval.strType);

                                // ByteRoomRef needs the fraction and Text the full string, so
                                // these two types get the value before decimals were stripped.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? valueStringOriginal : valueString, keyval, Regler, Olda_data[nRow]);
                            }
                        }
                        else
                        {
                            NichtgefundeneKonsistenteItems.Add(Olda_data[nRow]);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }

            //Pruefung auf noetige Konsistenz mit anderen Parametern
            List<string> listVarToTest = new List<string>();
            // The consistency ids become "&id" strings so they compare directly with communication
            // items written as "&" plus an Id.
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                listVarToTest.Add("&"+lisKonsistenteFlagVar[i]);
            }
            for (int i = 0; i < GefundeneEditierbareItems.Count; i++)
            {
                try
                {
                // Edited entries whose communication item is one of these "&id" strings keep what
                // the first pass wrote.
                if(!listVarToTest.Contains(GefundeneEditierbareItems[i].communicationItem))
                {
                    string valueString = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(GefundeneEditierbareItems[i].Id)]).Value;
                    string valueStringOriginal = valueString;
                    if (valueString.Contains("."))
                    {
                        if (valueString.Contains(".999"))
                        {
                            valueString = (int.Parse(valueString.Substring(0, valueString.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            valueString = valueString.Substring(0, valueString.IndexOf("."));
                        }
                    }
                    
                    
                    // Direct table hit: the entry is written again when it allows offline write,
                    // overwriting any earlier write at the same offset.
                    if(dbSPPTabelle.ContainsKey(GefundeneEditierbareItems[i].communicationItem))
                    {
                        DB_ENTRY stTreeItem = dbSPPTabelle[GefundeneEditierbareItems[i].communicationItem];
                        if (stTreeItem.bOfflineWrite)
                        {
                            string SDCItemToGet = GefundeneEditierbareItems[i].communicationItem;
                            DB_ENTRY keyval = dbSPPTabelle[SDCItemToGet];
                            DataType nDatentyp = (DataType)int.Parse(keyval.strType);

                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? valueStringOriginal : valueString, keyval, Regler, GefundeneEditierbareItems[i]);
                        }
                    }
                    else
                    {
                        // No table entry: an item such as "&512" refers to the old entry with Id
                        // "512". That entry's communication item selects the table entry, while
                        // the value still comes from the edited entry's own Id.
                        string tempStrItemNr = GefundeneEditierbareItems[i].communicationItem.Replace("&", "");

                        for (int tempItemCnt = 0; tempItemCnt < Olda_data.Count; tempItemCnt++)
                        {
                            if (Olda_data[tempItemCnt].Id == tempStrItemNr)
                            {
                                string SDCItemToGet = Olda_data[tempItemCnt].communicationItem;
                                if (dbSPPTabelle.ContainsKey(SDCItemToGet))
                                {
                                    DB_ENTRY keyval = dbSPPTabelle[SDCItemToGet];
                                    if (keyval.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)int.Parse(keyval.strType);

                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? valueStringOriginal : valueString, keyval, Regler, GefundeneEditierbareItems[i]);
                                    }
                                }

                                // Only the first old entry with a matching Id is used, whether or
                                // not it led to a write.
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
        /// Writes one string value into the image at dbEntry.nPos by type, parsing text instead of
        /// reading typed tree values. The encodings match ParameterWerteInReglerabbildKopieren, but
        /// this method parses the subtype itself and picks the ByteWMZ1ModeOrTariff half by Id.
        /// Parse and overflow errors reach the caller's catch.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            byte cData = 0;
         
            int nPos2;
            int nRange;
            int nValue;
            byte[] bArr;
            int nTemp;
            double dblVal;
            int nBlanks;
            int nnLen;
            string strHelp;

            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A string containing any letter a-f or A-F is read as hex, any other as
                    // decimal: "1F" gives 31, but "10" gives 10, not 16.
                    if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                    {
                        cData = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        cData = Convert.ToByte(sValue);
                    }

                    Regler.aDatentraegerabbild[dbEntry.nPos] = cData;
                    break;
                case DataType.BitsInByte:
                    // The subtype is the bit number, e.g. "3" gives mask 8; a non-numeric subtype
                    // throws before any byte is changed.
                    nPos2 = int.Parse(dbEntry.strSubType);
                    nRange = 1 << nPos2;
                    // Same single-byte or two-byte bit update as the tree path.
                    if (nPos2 > 7)
                    {
                        int idata = 0;
                        cData = Convert.ToByte(sValue);
                        idata = Regler.aDatentraegerabbild[dbEntry.nPos];
                        idata += Regler.aDatentraegerabbild[(dbEntry.nPos + 1)] << 8;
                        idata &= ~nRange;
                        idata |= (int)cData << nPos2;
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)idata;
                        Regler.aDatentraegerabbild[(dbEntry.nPos + 1)] = (byte)(idata >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)~nRange;
                        cData = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= (byte)(((int)cData << nPos2));
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff: // nur im Projekt ueberprueft
                    // Only Ids "832" and "856" write here: "832" keeps the top bit and ORs the
                    // value into the low seven, and "856" keeps the low seven bits and ORs the
                    // value in. Any other Id leaves the byte untouched.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)0x80;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)0x7f;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Convert.ToUInt16 accepts "0" to "65535"; the low two bytes of the int are
                    // copied in host byte order.
                    nValue = Convert.ToUInt16(sValue);
                    bArr = BitConverter.GetBytes(nValue);
                    Array.Copy(bArr, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp: // nur im Projekt ueberprueft
                    // Same temperature encoding as the tree path: "-35" gives 250 and "20" gives
                    // 50; a result outside 0..255 throws.
                    nTemp = Convert.ToInt16(sValue);
                    if ((nTemp >= -30) && (nTemp <= 204))
                    {
                        nValue = (nTemp + 30);
                    }
                    else
                    {
                        nValue = (nTemp + 285);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                    break;
                case DataType.ByteRoomRef: // nur im Projekt ueberprueft
                    // Parsed with the invariant culture, so "20.5" must use a dot; it gives byte
                    // 41.
                    dblVal = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);

                    nValue = (int)(dblVal * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                    break;
                case DataType.DayOfYear: // nur im Projekt ueberprueft
                    nValue = GetDate(sValue);
                    bArr = BitConverter.GetBytes(nValue);
                    Array.Copy(bArr, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text: // nur im Projekt ueberprueft
                    // The subtype is the fixed byte count; longer text is cut off and shorter text
                    // padded with 0.
                    nBlanks = int.Parse(dbEntry.strSubType);

                    bArr = System.Text.Encoding.ASCII.GetBytes(sValue);
                    for (int i = 0; i < nBlanks; i++) Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < bArr.Length) ? bArr[i] : (byte)0;
                    break;
                case DataType.ByteArray: // nur im Projekt ueberprueft
                    // The subtype is the byte count; the hex string is padded with '0' to twice
                    // that length and read two digits per byte.
                    nBlanks = int.Parse(dbEntry.strSubType);
                    nnLen = sValue.Length;
                    strHelp = sValue;
                    for (int i = nnLen; i < nBlanks * 2; i++)
                    {
                        strHelp += "0";
                    }
                    for (int i = 0; i < nBlanks; i++) Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strHelp.Substring(i * 2, 2), 16);
                    break;
                // These types get no bytes from the old parameter list.
                case DataType.ErrMsgCodeFrom2Reg:
                    //nix
                    break;
                case DataType.Int16IntelElement:
                    //nix
                    break;
                case DataType.ArrayOf12Bytes:
                    //nix
                    break;
                case DataType.CoilByte:
                    //nix
                    break;
                case DataType.Int16IntelMDBRegArray:
                    //nix
                    break;
                case DataType.TypeUnknown:
                    //nix
                    break;
            }
        }

        /// <summary>
        /// Encodes one tree item into the image with the same per-type rules as
        /// ParameterWerteInReglerabbildKopieren, but without the duplicate-item rule, so a
        /// duplicate item is written regardless of other rows. Any exception, such as a key missing
        /// from dbSPPTabelle or a value too large for its byte, is caught and ends the method
        /// without further writes.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {            
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stTreeItem = new DB_ENTRY();
                    stTreeItem = GetXMLData(a_data, dbSPPTabelle);
                    int nid = int.Parse(a_data.communicationItem);
                    
                    bool v_console = true;

                    DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);
                    int nBlanks = 0;
                    int nPos2 = 0;
                    int nHandbetrieb = 0;
                    int nPos = 0;
                    int nRange = 0;
                    int nValue = 0;
                    double dblValue = 0;
                    int nNr = 99999;
                    // Subtype parsing as in the list version: nBlanks for text and hex,
                    // nHandbetrieb as the selector, and nNr plus nRange for the "bit,offset" form.
                    if (stTreeItem.strSubType != "")
                    {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                        {
                            nBlanks = int.Parse(stTreeItem.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nHandbetrieb = int.Parse(stTreeItem.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nPos = stTreeItem.strSubType.IndexOf(',');
                            nNr = int.Parse(stTreeItem.strSubType.Substring(nPos + 1));
                            nPos2 = int.Parse(stTreeItem.strSubType.Substring(0, nPos));
                            nRange = 1 << nPos2;
                        }
                        else
                        {
                            nPos2 = int.Parse(stTreeItem.strSubType);
                            nRange = 1 << nPos2;
                        }
                    }
                    byte cData = 0;

                    if (v_console)
                    {
                        int nTemp0;
                        int nTemp1;
                        byte[] x = new byte[2];
                        int nTemp;
                        byte[] bArr;
                        int nnLen;
                        string strHelp;

                        // Each case encodes exactly as the matching case of the list version; the
                        // worked examples there apply unchanged.
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                cData = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stTreeItem.nPos] = cData;
                                break;
                            case DataType.BitsInByte:
                                if (nPos2 > 7)
                                {
                                    int idata = 0;
                                    cData = Convert.ToByte(a_data.intValue);
                                    idata = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                    idata += Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] << 8;
                                    idata &= ~nRange;
                                    idata |= (int)cData << nPos2;
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)idata;
                                    Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] = (byte)(idata >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)~nRange;
                                    cData = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)(((int)cData << nPos2));
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                nTemp0 = 0;
                                nTemp1 = 0;
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nTemp0 = 0;
                                    nTemp1 = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nTemp0 = 1;
                                    nTemp1 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nTemp0 = 0;
                                    nTemp1 = 1;
                                }

                                if (nPos2 > 7)
                                {
                                    int idata = 0;
                                    idata = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                    idata += Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] << 8;

                                    int idata2 = 0;
                                    idata2 = Regler.aDatentraegerabbild[nNr];
                                    idata2 += Regler.aDatentraegerabbild[(nNr + 1)] << 8;

                                    idata &= ~nRange;
                                    idata2 &= ~nRange;

                                    idata |= nTemp0 << nPos2;
                                    idata2 |= nTemp1 << nPos2;

                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)idata;
                                    Regler.aDatentraegerabbild[(stTreeItem.nPos + 1)] = (byte)(idata >> 8);
                                    Regler.aDatentraegerabbild[nNr] = (byte)idata2;
                                    Regler.aDatentraegerabbild[(nNr + 1)] = (byte)(idata2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)~nRange;
                                    Regler.aDatentraegerabbild[nNr] &= (byte)~nRange;

                                    Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)((nTemp0 << nPos2));
                                    Regler.aDatentraegerabbild[nNr] |= (byte)((nTemp1 << nPos2));
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff: // nur im Projekt ueberprueft
                                if (nHandbetrieb == 1)
                                {
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)0x80;
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)0x7f;
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                nValue = Convert.ToUInt16(a_data.intValue);
                                bArr = BitConverter.GetBytes(nValue);
                                Array.Copy(bArr, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                break;
                            case DataType.ByteTemp: // nur im Projekt ueberprueft
                                nTemp = Convert.ToInt16(a_data.intValue);
                                if ((nTemp >= -30) && (nTemp <= 204))
                                {
                                    nValue = (nTemp + 30);
                                }
                                else
                                {
                                    nValue = (nTemp + 285);
                                }
                                Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nValue);
                                break;
                            case DataType.ByteRoomRef: // nur im Projekt ueberprueft
                                dblValue = a_data.doubleValue;

                                nValue = (int)(dblValue * 2);
                                Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nValue);
                                break;
                            case DataType.DayOfYear: // nur im Projekt ueberprueft
                                nValue = GetDate(a_data.Value);
                                x = BitConverter.GetBytes(nValue);
                                Array.Copy(x, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                break;
                            case DataType.Text: // nur im Projekt ueberprueft
                                bArr = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < nBlanks; i++) Regler.aDatentraegerabbild[stTreeItem.nPos + i] = (i < bArr.Length) ? bArr[i] : (byte)0;
                                break;
                            case DataType.ByteArray: // nur im Projekt ueberprueft
                                nnLen = a_data.Value.Length;
                                strHelp = a_data.Value;
                                for (int i = nnLen; i < nBlanks * 2; i++)
                                {
                                    strHelp += "0";
                                }
                                for (int i = 0; i < nBlanks; i++) Regler.aDatentraegerabbild[stTreeItem.nPos + i] = Convert.ToByte(strHelp.Substring(i * 2, 2), 16);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Looks up a row's table entry by its communication item parsed as an int. Convert.ToInt32
        /// returns 0 for null and throws on non-numeric text, and a missing key throws
        /// KeyNotFoundException. Each caller here catches these.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY curSDCDef = new DB_ENTRY();

            int nKey = Convert.ToInt32(stTreeItem.communicationItem);
            
            curSDCDef = dbSPPTabelle[nKey];
            
            return curSDCDef;
        }

        /// <summary>
        /// Sums the days of months 1 to nMonth-1 of the current year, adds nDay, and writes the
        /// total to strDatex; the return value is always 0. Month 3, day 5 gives 31 + 28 + 5 = 64
        /// in a non-leap year. Month 0 or 1 adds no months, and a month above 13 makes DaysInMonth
        /// throw.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int nI;
            int nRes = 0;

            nI = 1;
            while (nI < nMonth)
            {
                nRes += DateTime.DaysInMonth(DateTime.Now.Year, nI);
                nI++;
            }

            nRes += nDay;

            strDatex = nRes.ToString();

            return 0;
        }

        /// <summary>
        /// Umrechnen des angezeigten Tages im Jahr in das Format wie es fier den RENVOTIX verwendet wird. ( Hoeherwertiges Byte: Monat ( Januar = 1 ), niederwertiges Byte: Tag ( 1.Januar = 1 ) )
        /// </summary>
        /// <param name="strDatum">angzeigter Tag im Jahr ( 1.Januar = 1 )</param>
        /// <returns>RENVOTIX-Format - Monat, Tag</returns>
        private static int GetDate(string strDatum)
        {
            int nRes;      // Ergebniswert
            int nMonat = 1;
            int nTag;
            int nStartDay;
            int nValue = System.Convert.ToInt32(strDatum);

            nStartDay = 0;

            // Adds month lengths of the current year until the running total reaches the day
            // number; that month holds the day. For 64 in a non-leap year: 31, then 59, then 90 ≥
            // 64, giving month 3. A number past the year's end makes DaysInMonth throw for month
            // 13, and 0 or less stops at January.
            while (true)
            {
                nStartDay = nStartDay + DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                if (nStartDay >= nValue) break;
                nMonat++;
            }
            // Subtracting that month's length gives the days before it: 90 - 31 = 59, so the day
            // is 64 - 59 = 5.
            nStartDay = nStartDay - DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
            nTag = nValue - nStartDay;

            // Month in the high byte: (3 << 8) + 5 = 773, which is 0x0305.
            nRes = (nMonat << 8) + nTag;
            return nRes;
        }
        
        /// <summary>
        /// Applies the visibility block in Regler.stSichtbarkeit to the tree by walking a_data in a
        /// fixed order: CO entries, PA entries, time programs, the Handbetrieb list, then an
        /// optional WMZ conversion section. The walk relies on named marker rows and on rows
        /// sitting where the counts put them, so a wrong count shifts every later row. CO and PA
        /// errors are rethrown to the caller.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
	    {
		    int nDataRow = 0;
		    int[] anValue = new int[4];

            int[,] lastIDActiveValues = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
		    int nI = 0;
		    int nJ = 0;
		    int nK = 0;
		    int nCOKlasse = 0;
		    int nPARange = 0;
		    int nNr = 0;
		    
		    // A copy of the struct, but its arrays are the same ones held by Regler; the method
		    // only reads them.
		    Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;
		    
		    // Moves past the STARTREGLERABBILD row: the post-increment leaves nDataRow on the row
		    // after it. The marker must exist, or indexing runs past the list.
		    while(a_data[nDataRow++].name != "STARTREGLERABBILD") {}
		    try
            {
			    // Per CO: its directory row, then a row whose name must be an integer, then
			    // nFBAnzahl FB blocks.
			    for(nI = 0; nI < stSichtbarkeit.nCOAnzahl; nI++)
			    {
				    COStruct stCO = stSichtbarkeit.astCOs[nI];
				    if(stCO.bSichtbar == 1)
				    {
					    a_data[nDataRow].directoryFlags |= TDirectoryFlags.FlagVisible;
				    }
				    else
				    {
					    a_data[nDataRow].directoryFlags &= ~TDirectoryFlags.FlagVisible;
				    }
				    nDataRow++;
				    // Convert.ToInt32 throws if this row's name is not numeric, and the catch
				    // below passes that on.
				    nCOKlasse = Convert.ToInt32(a_data[nDataRow].name);
				    nDataRow++;
				    // Each FB row gets Visible from the CO flag and Hide from the FB's own flag,
				    // so a visible CO with a hidden FB ends with both flags set.
				    for(nJ = 0; nJ < stCO.nFBAnzahl; nJ++)
				    {
					    if(stCO.bSichtbar == 1)
					    {
						    a_data[nDataRow].parameterFlags |= TParameterFlags.FlagVisible;
					    }
					    else
					    {
						    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagVisible;
					    }
					    FBStruct stFB = stCO.astFBs[nJ];
					    if(stFB.bSichtbar == 1)
					    {
						    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagHide;
					    }
					    else
					    {
						    a_data[nDataRow].parameterFlags |= TParameterFlags.FlagHide;
					    }
					    // Skips the FB row and the row after it; the FB's parameter rows start
					    // there.
					    nDataRow += 2;
					    // With no parameter count, every row up to FBPARAMETERENDE is hidden and
					    // takes Visible from the CO, and the marker row itself is then skipped.
					    if(stFB.nFBParameterAnzahl == 0)
					    {
					        while (a_data[nDataRow].name != "FBPARAMETERENDE")
					        {
						        if(stCO.bSichtbar == 1)
						        {
							        a_data[nDataRow].parameterFlags |= TParameterFlags.FlagVisible;
						        }
						        else
						        {
							        a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagVisible;
						        }
						                a_data[nDataRow++].parameterFlags |= TParameterFlags.FlagHide;
					        }
					        nDataRow++;
					    }
					    else
					    {
						    // Exactly nFBParameterAnzahl rows are matched against
						    // aFBParameterSichtbar, and then one following row is skipped.
						    for(nK = 0; nK < stFB.nFBParameterAnzahl; nK++)
						    {
							    if(stCO.bSichtbar == 1)
							    {
								    a_data[nDataRow].parameterFlags |= TParameterFlags.FlagVisible;
							    }
							    else
							    {
								    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagVisible;
							    }
							    if(stFB.aFBParameterSichtbar[nK] == 1)
							    {
							        a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagHide;
							    }
							    else
							    {
							        a_data[nDataRow].parameterFlags |= TParameterFlags.FlagHide;
							    }
							    nDataRow++;
						    }
						    nDataRow++;
					    }
				    }
			    }
            }
	        catch (Exception e)
            {
                throw e;
            }
            try
            {
			    // Per PA: directory row, a row whose name is the range number, then
			    // nParameterAnzahl parameter rows with no closing row.
			    for(nI = 0; nI < stSichtbarkeit.nPAAnzahl; nI++)
			    {
				    PAStruct stPA = stSichtbarkeit.astPAs[nI];
				    if(stPA.bSichtbar == 1)
				    {
					    a_data[nDataRow].directoryFlags |= TDirectoryFlags.FlagVisible;
				    }
				    else
				    {
					    a_data[nDataRow].directoryFlags &= ~TDirectoryFlags.FlagVisible;
				    }
				    nDataRow++;
				    nPARange = Convert.ToInt32(a_data[nDataRow].name);
				    // Range 5 forces the PA directory row visible even when bSichtbar is not 1.
				    if(nPARange == 5)
				    {
					    a_data[nDataRow - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
				    }
				    nDataRow++;
				    for(nJ = 0; nJ < stPA.nParameterAnzahl; nJ++)
				    {
					    // A parameter is shown only when both the PA flag and its own flag are 1;
					    // otherwise Hide is set and Visible cleared.
					    if((stPA.bSichtbar == 1) && (stPA.aPAParameterSichtbar[nJ] == 1))
					    {
						    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagHide;
						    a_data[nDataRow].parameterFlags |= TParameterFlags.FlagVisible;
					    }
					    else
					    {
						    a_data[nDataRow].parameterFlags |= TParameterFlags.FlagHide;
						    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagVisible;
						    TParameterFlags neededFlags = TParameterFlags.FlagVisible | TParameterFlags.FlagHide;
						    // For rows not named PAPARAMETERDUMMY the communication item is parsed
						    // as an integer and checked against
						    // aDoppelteSDCEintraegeMitAndererRange; non-numeric text throws.
						    if(a_data[nDataRow].name != "PAPARAMETERDUMMY")
						    {
						        nNr = int.Parse(a_data[nDataRow].communicationItem);
						        for(int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
						        {
						            if (nNr == aDoppelteSDCEintraegeMitAndererRange[i])
						            {
						                a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagVisible;
						                // A hidden duplicate with a range error has Visible, Hide
						                // and Invalid cleared and its value reset to the default,
						                // clamped to minValue..maxValue. For example, default 120
						                // with maxValue 100 sets doubleValue to 100.
						                if ((a_data[nDataRow].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
						                {
						                    a_data[nDataRow].parameterFlags &= ~neededFlags;
						                    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagInvalid;
						                    a_data[nDataRow].Value = a_data[nDataRow].defaultValue;
						                    if (double.Parse(a_data[nDataRow].Value) < a_data[nDataRow].minValue) a_data[nDataRow].doubleValue = a_data[nDataRow].minValue;
						                    else if (double.Parse(a_data[nDataRow].Value) > a_data[nDataRow].maxValue) a_data[nDataRow].doubleValue = a_data[nDataRow].maxValue;
						                }
						            }

						        }
						    }
						    
					    }
					    nDataRow++;
				    }
			    }
            }
	        catch (Exception e)
            {
                throw e;
            }


            //Zeitprogramme
            byte[] tempZP = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // Each time program takes the next row whose runtime type name contains
            // DIRECTORYTABLE, scanning forward from the current row. The flag comes from
            // aSichtbar, which has 10 entries.
            for (nI = 0; nI < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nI++)
            {
                while (!a_data[nDataRow].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    nDataRow++;
                }

                if (tempZP[nI] == 1)
                {
                    a_data[nDataRow].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[nDataRow].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                nDataRow++;
            }
            //Handbetrieb
            byte[] tempHandbetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The Handbetrieb rows start after the HANDBETRIEBANFANG row, which must come after
            // the time programs in the list.
            while (a_data[nDataRow].name != "HANDBETRIEBANFANG")
            {
                nDataRow++;
            }
            nDataRow++;
            // Only Visible is set or cleared for these rows; Hide keeps whatever it had.
            for (nI = 0; nI < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; nI++)
            {              
                if (tempHandbetrieb[nI] == 1)
                {
                    a_data[nDataRow].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nDataRow].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                nDataRow++;
            }

            //WMZ-Conversion
            if (nDataRow >= a_data.Count)
            {
                return;
            }
            while (a_data[nDataRow].name != "ANFANGWMZCONVERSION")
            {
                nDataRow++;
                if (nDataRow >= a_data.Count)
                {
                    return;
                }
            }

            // Fixed offsets after the marker: rows +1..+4 are switches, where non-zero means on;
            // +5..+7 are input selectors; and +8..+11, +12..+15 and +16..+19 are three groups of
            // four rows. At least 19 rows must follow the marker.
            int nstatus = a_data[nDataRow + 1].intValue;
            bool status1 = true; if (nstatus == 0) status1 = false;
            int nwmvolflow = a_data[nDataRow + 2].intValue; bool wmvolflow = true; if (nwmvolflow == 0) wmvolflow = false;
            int nwmpikur = a_data[nDataRow + 3].intValue; bool wmpikur = true; if (nwmpikur == 0) wmpikur = false;
            int nwmpikru = a_data[nDataRow + 4].intValue; bool wmpikru = true; if (nwmpikru == 0) wmpikru = false;
            int ninpwork = a_data[nDataRow + 5].intValue;
            int ninpvolw = a_data[nDataRow + 6].intValue;
            int ninpkur = a_data[nDataRow + 7].intValue;
            // Both groups +12..+15 and +16..+19 start hidden before the checks below.
            for (nI = 0; nI < 4; nI++)
            {
                a_data[nDataRow + 12 + nI].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nDataRow + 12 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[nDataRow + 12 + 4 + nI].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nDataRow + 12 + 4 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;
            }
            if (status1 && wmpikur && ninpkur == 0)
            {
                for (nI = 0; nI < 4; nI++)
                {
                    a_data[nDataRow + 12 + nI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nDataRow + 12 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nDataRow + 12 + 4 + nI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nDataRow + 12 + 4 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // When the status switch and the +2 switch are on and the +6 input is 0, group
            // +12..+15 takes the flags of +8..+11, and the groups +8..+11 and +16..+19 are hidden.
            if (status1 && wmvolflow && ninpvolw == 0)
            {
                for (nI = 0; nI < 4; nI++)
                {
                    a_data[nDataRow + 12 + nI].parameterFlags = a_data[nDataRow + 8 + nI].parameterFlags;

                    a_data[nDataRow + 8 + nI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nDataRow + 8 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nDataRow + 12 + 4 + nI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nDataRow + 12 + 4 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // When the status switch and the +4 switch are on and the +5 input is 0, group
            // +16..+19 takes the flags of +8..+11 and the other two groups are hidden. This runs
            // after the previous check and reads the flags that check left.
            if (status1 && wmpikru && ninpwork == 0)
            {
                for (nI = 0; nI < 4; nI++)
                {
                    a_data[nDataRow + 12 + 4 + nI].parameterFlags = a_data[nDataRow + 8 + nI].parameterFlags;

                    a_data[nDataRow + 8 + nI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nDataRow + 8 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nDataRow + 12 + nI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nDataRow + 12 + nI].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

        }      

        /// <summary>
        /// For row ni, clears Visible, Hide and Invalid when its communication item is in
        /// aSDCEintraegeFBParameterOhneRangeError and the row has FlagRangeError. Only the row's
        /// flags change. A non-numeric item is caught and leaves the row as it was.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int nid = int.Parse(a_data[ni].communicationItem);
                TParameterFlags neededFlags = TParameterFlags.FlagVisible | TParameterFlags.FlagHide;
                // The loop compares against every listed number; since they are distinct, at most
                // one can match.
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nid == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~neededFlags;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagInvalid;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
