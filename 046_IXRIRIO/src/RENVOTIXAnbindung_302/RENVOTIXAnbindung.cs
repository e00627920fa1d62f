/*
 * Translates between a controller's flat byte image and a list of parameter tree items in both
 * directions, and applies the image's visibility records to that tree. Reglerabbild bundles the
 * raw byte image with fixed-size, byte-packed visibility records for the CO, FB and PA levels, the
 * Zeitprogramme and the Handbetrieb items. ReglerdatenImportieren first decodes each mapped
 * parameter out of the image through its SDC table entry, then walks the tree in a fixed order to
 * set visibility flags. ReglerAbbildGenerieren pre-fills an image, writes one value located
 * through an XML database file and encodes every mapped parameter into it. Each table entry
 * supplies a data type, a byte position and a subtype string that selects a length, a bit or a
 * partner offset, and the same decoding also fills a defaults dictionary.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis5578_3_TV4;
using System.Runtime.InteropServices;
using IXRIRIO.TurboDataSet;
using System.Collections;
using System.Xml;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.RENVOTIXAnbindung_302
{
    /// <summary>
    /// Holds no per-call state: every method works on the Reglerabbild and tree list it is given,
    /// and the only shared fields are the SDC number arrays and the hex digit table.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Byte-packed sequential layout, so the struct marshals field after field without padding:
        /// one visibility byte, a four-byte count, then 60 per-parameter flag bytes, 65 bytes in
        /// all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// A value of 1 marks the PA as visible; VerriegelungenAuslesen treats every other
            /// value as not visible.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of leading entries in aPAParameterSichtbar that VerriegelungenAuslesen
            /// applies; it also decides how many tree items the walk consumes for this PA.
            /// </summary>
            public int nParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// Allocates the flag array at its declared marshalling size; the count parameter is a
            /// byte although the field is an int, so only 0 to 255 can be passed through it.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Same packed shape as PAStruct with 30 flags, 1 + 4 + 30 = 35 bytes per FB; 48 of these
        /// are embedded in each COStruct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// When zero, VerriegelungenAuslesen ignores the flag array and instead hides every
            /// tree item up to the FBPARAMETERENDE marker.
            /// </summary>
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
        /// Packed as one visibility byte, a four-byte count and 48 embedded FBStruct records, so 5
        /// + 48 × 35 = 1685 bytes per CO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public int nFBAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;
            /// <summary>
            /// Fills all 48 FB slots with freshly built records, so each slot owns a flag array of
            /// the declared size instead of the null array a default struct element would carry.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                int x;
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (x = 0; x < 48; x++)
                {
                    astFBs[x] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Visibility for up to ten Zeitprogramme: a count followed by one flag byte per program, 4
        /// + 10 = 14 bytes.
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
        /// Visibility for Handbetrieb items: a count and 50 flag bytes, of which
        /// VerriegelungenAuslesen applies the first count minus one.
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
        /// Top-level visibility record: up to 13 CO and 13 PA records, each array preceded by the
        /// number of slots in use, followed by the Zeitprogramme and Handbetrieb records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            public int nCOAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;
            public int nPAAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;
            /// <summary>
            /// Builds every CO and PA slot through its own constructor, so all nested arrays down
            /// to the FB flag bytes exist before the struct is marshalled or read.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                int x;
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[13];
                for (x = 0; x < 13; x++)
                {
                    astCOs[x] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[13];
                for (x = 0; x < 13; x++)
                {
                    astPAs[x] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[14];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// Complete controller snapshot: the raw data carrier image followed by the visibility and
        /// globals records. Because the struct holds array references, passing it by value still
        /// lets every method write into the caller's byte image and read its nested flag arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// Size comes from Konstanten.cnGroesseDTAbbild; every position read from the SDC table
            /// or the XML database must fall inside this array, including the second byte of 16-bit
            /// values.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// Allocates the image and all nested records; the image starts as all zeros, and
            /// ReglerAbbildGenerieren replaces that with its own fill pattern.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }


        /// <summary>
        /// Decoding must run before the visibility walk, because VerriegelungenAuslesen reads
        /// intValue of items such as parameter 20802 and the values after ANFANGWMZCONVERSION,
        /// which the first step has just set from the image. Exceptions from either step reach the
        /// caller; an empty list fails on its first element access.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
                VerriegelungenAuslesen(a_data, Regler);
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a fresh image for writing: every byte is set to 0xFF, three ranges are cleared to
        /// zero, one 16-bit value is placed at a position found in the XML device database, and
        /// then every mapped parameter is encoded. Bytes that no table entry covers keep the 0xFF
        /// or 0 from this fill.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            int x = 0;

            for (x = 0; x < Konstanten.cnGroesseDTAbbild; x++)
            {
                Regler.aDatentraegerabbild[x] = 0xFF;
            }

            // Offsets 0x4 through 0x1B, 24 bytes, are zeroed one by one; the two loops below clear
            // 0x143..0x151 (15 bytes) and 0x172..0x195 (36 bytes), both bounds inclusive.
            Regler.aDatentraegerabbild[0x4] = 0x0;
            Regler.aDatentraegerabbild[0x5] = 0x0;
            Regler.aDatentraegerabbild[0x6] = 0x0;
            Regler.aDatentraegerabbild[0x7] = 0x0;
            Regler.aDatentraegerabbild[0x8] = 0x0;
            Regler.aDatentraegerabbild[0x9] = 0x0;
            Regler.aDatentraegerabbild[0xA] = 0x0;
            Regler.aDatentraegerabbild[0xB] = 0x0;
            Regler.aDatentraegerabbild[0xC] = 0x0;
            Regler.aDatentraegerabbild[0xD] = 0x0;
            Regler.aDatentraegerabbild[0xE] = 0x0;
            Regler.aDatentraegerabbild[0xF] = 0x0;
            Regler.aDatentraegerabbild[0x10] = 0x0;
            Regler.aDatentraegerabbild[0x11] = 0x0;
            Regler.aDatentraegerabbild[0x12] = 0x0;
            Regler.aDatentraegerabbild[0x13] = 0x0;
            Regler.aDatentraegerabbild[0x14] = 0x0;
            Regler.aDatentraegerabbild[0x15] = 0x0;
            Regler.aDatentraegerabbild[0x16] = 0x0;
            Regler.aDatentraegerabbild[0x17] = 0x0;
            Regler.aDatentraegerabbild[0x18] = 0x0;
            Regler.aDatentraegerabbild[0x19] = 0x0;
            Regler.aDatentraegerabbild[0x1A] = 0x0;
            Regler.aDatentraegerabbild[0x1B] = 0x0;

            for (x = 0x143; x <= 0x151; x++)
            {
                Regler.aDatentraegerabbild[x] = 0x0;
            }

            for (x = 0x172; x <= 0x195; x++)
            {
                Regler.aDatentraegerabbild[x] = 0x0;
            }

            // Only the first SDC protocol table of the main table is consulted; its communication
            // parameters name the database file and the device topic.
            IBaseSdcTable sdcTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string databaseFileName = sdcTable.getCommunicationParameterValue("DatabaseFilename");
            // When DatabaseFilename is not set, the name is built from DatabaseFile plus .xml; the
            // file is then looked up one directory above the ModuleDirectory value.
            databaseFileName = databaseFileName != null ? databaseFileName : sdcTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topic = sdcTable.getCommunicationParameterValue("Topic");

            XmlDocument document = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external DTDs or entities while loading
            // the database file.
            document.XmlResolver = null;
            document.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + databaseFileName);
            XmlElement root = document.DocumentElement;
            // The Geraeteliste entry whose Topic child equals the topic names, in its Tabelle
            // child, the element type that holds the parameter rows; without a match
            // SelectSingleNode returns null and the chained call throws NullReferenceException.
            XmlNode tableNode = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic)).SelectSingleNode("./Tabelle");
            // Within that element type the row with ID 130 gives the byte Position, parsed as a
            // decimal integer; InnerXml is taken as text, so the element must contain plain digits
            // only.
            int position = Int32.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", tableNode.InnerXml)).SelectSingleNode("./Position").InnerXml);

            // Convert.ToUInt16 throws OverflowException outside 0..65535; GetBytes of the ushort
            // yields two bytes in machine order, low byte first on little-endian machines.
            UInt16 value130 = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
            Array.Copy(BitConverter.GetBytes(value130), 0, Regler.aDatentraegerabbild, position, 2);

            // The bulk copy runs after the fixed write, so a table entry whose position overlaps
            // the ID 130 position would replace those two bytes.
            RENVOTIXAnbindung.ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes each mapped parameter's value from the image into its Value string. The SDC
        /// number comes from the item's communicationItem or, in Convert mode when the item has
        /// none, from the convertParameters dictionary stored in the AppDomain under the parameter
        /// ID. Nothing is decoded when the main table has no current protocol (index −1).
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            int xsdc = -1;

            #region SPP_Umschaltung
            CBaseDatabase database = (CBaseDatabase)a_data[0].database;

            Dictionary<Int32, String> convertedParameters = null;

            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }
            System.Collections.Generic.IDictionary<Int32, IXRIRIO.CoreObjects.IBaseParameter> baseParameter = database.versionTableInternal.currentParameterTable.parameters;

            TV4Interfaces.TTV4Action currentAction = (database.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();

            // Only TTV4Action.Convert enables the converted-parameter mapping, and only when the
            // version table has a parameter dictionary; otherwise convertedParameters stays null
            // and the fallback below is never taken.
            if (baseParameter != null && currentAction == TTV4Action.Convert)
            {
                convertedParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<Int32, String>;
            }
            #endregion

            // Items are handled in list order; items mapped to the same SDC number read the same
            // image bytes and therefore receive the same decoded value.
            for (int it = 0; it < a_data.Count; it++)
            {
                // Any exception for this item, such as a missing table entry, an unparsable
                // subtype or a read past the end of the image, is discarded and the item keeps the
                // Value it had.
                try
                {
                    if (a_data[it] is IXRIRIO.CoreObjects.IBaseParameter)
                    {
                        int paramID = (a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id;
                        // Convert.ToInt32 parses the communicationItem string; −1 stands for no
                        // SDC entry and opens the lookup in the converted-parameter mapping below.
                        xsdc = (a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem) : -1;

                        // V3.0.3: Neue Spezial Parameter aus V2 werden aktualisiert mit V3 Werten
                        if (xsdc == -1 && convertedParameters != null && convertedParameters.ContainsKey(paramID) && convertedParameters[paramID] != null)
                        {
                            xsdc = Convert.ToInt32(convertedParameters[paramID]);
                        }

                        if (xsdc != -1 || a_data[it].communicationItem != null)
                        {
                            DB_ENTRY db;

                            // A number from either source is resolved through
                            // Trovis5578_2_TV4.Utility.GetXMLData; the local GetXMLData path is
                            // reached only when xsdc stayed −1 while communicationItem is set.
                            if (xsdc != -1)
                                db = Trovis5578_2_TV4.Utility.GetXMLData(xsdc, dbSPPTabelle);
                            else
                                db = GetXMLData(a_data[it], dbSPPTabelle);
                            // strType holds the DataType as a decimal number; the position and
                            // subtype of the entry are used without range checks against the image
                            // size.
                            DataType datatype = (DataType)Int32.Parse(db.strType);
                            int Laenge = 0;
                            int AktFBOffset = 0;
                            int nBit = 0;
                            int Mask = 0;
                            int Index = 0;
                            int Hi = 0;
                            double FWert = 0.0;
                            int offset = 99999;
                            // The subtype means something different per type: a byte count for
                            // ByteArray and Text, a selector for ByteWMZ1ModeOrTariff,
                            // "bit,offset" for ErrMsgCodeFrom2Reg and a bit number otherwise. For
                            // example "3,120" gives nBit 3, Mask 8 and a partner word at offset
                            // 120; offset keeps 99999 unless such a pair is parsed.
                            if (db.strSubType != "")
                            {
                                if (datatype == DataType.ByteArray || datatype == DataType.Text)
                                {
                                    Laenge = Int32.Parse(db.strSubType);
                                }
                                else if (datatype == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    AktFBOffset = Int32.Parse(db.strSubType);
                                }
                                else if (datatype == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    Index = db.strSubType.IndexOf(',');
                                    offset = Int32.Parse(db.strSubType.Substring(Index + 1));
                                    nBit = Int32.Parse(db.strSubType.Substring(0, Index));
                                    Mask = (1 << nBit);
                                }
                                else
                                {
                                    nBit = Int32.Parse(db.strSubType);
                                    Mask = (1 << nBit);
                                }
                            }

                            switch (datatype)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    Hi = Regler.aDatentraegerabbild[db.nPos];
                                    a_data[it].Value = Hi.ToString();
                                    break;

                                // Reads a 16-bit word at nPos so bit numbers 8 to 15 reach the
                                // following byte; Mask has a single bit, so the result is 0 or 1.
                                // Example: bytes 0x00, 0x02 with nBit 9 give (0x0200 & 0x0200) >>
                                // 9 = 1.
                                case DataType.BitsInByte:
                                    Hi = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db.nPos) & Mask) >> nBit;
                                    a_data[it].Value = Hi.ToString();
                                    break;

                                // Two words carry one code: when the bit at offset is clear the
                                // value is 2, otherwise it is the bit at nPos, 0 or 1. This is the
                                // inverse of the bit pairs that the copy methods write for codes
                                // 0, 1 and 2.
                                case DataType.ErrMsgCodeFrom2Reg:
                                    Hi = 0;
                                    int res1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db.nPos) & Mask) >> nBit;

                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, offset) & Mask) >> nBit) == 0)
                                    {
                                        Hi = 2;
                                    }
                                    else
                                    {
                                        Hi = res1;
                                    }

                                    a_data[it].Value = Hi.ToString();
                                    break;

                                // Selector 1 returns the low seven bits; any other selector
                                // returns bit 7 as 0 or 128, not as 0 or 1. Example: byte 0x85
                                // yields 5 for selector 1 and 128 otherwise.
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (AktFBOffset == 1)
                                    {
                                        a_data[it].Value = ((Regler.aDatentraegerabbild[db.nPos] & 0x7f)).ToString();
                                    }
                                    else
                                    {
                                        a_data[it].Value = ((Regler.aDatentraegerabbild[db.nPos]) & 0x80).ToString();
                                    }
                                    break;

                                // Read as unsigned, so 0xFFFF appears as 65535; BitConverter uses
                                // the machine byte order.
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    Hi = BitConverter.ToUInt16(Regler.aDatentraegerabbild, db.nPos);
                                    a_data[it].Value = Hi.ToString();
                                    break;

                                // Offset encoding with two ranges: raw 0..234 maps to −30..204 and
                                // raw 235..255 maps to −50..−30 by subtracting 285. Example: raw
                                // 20 gives −10, raw 245 gives −40.
                                case DataType.ByteTemp:
                                    int rawByte = Regler.aDatentraegerabbild[db.nPos];
                                    Hi = ((rawByte >= 0) && (rawByte <= 234)) ? (rawByte - 30) : (rawByte - 285);
                                    a_data[it].Value = Hi.ToString();
                                    break;

                                // Half-unit steps: raw 41 becomes 20.5, and ToString formats it
                                // with the current culture's decimal separator.
                                case DataType.ByteRoomRef:
                                    FWert = (((double)(Regler.aDatentraegerabbild[db.nPos]) / 2));
                                    a_data[it].Value = (((double)(Regler.aDatentraegerabbild[db.nPos]) / 2)).ToString();
                                    break;

                                // The high byte holds the month and the low byte the day;
                                // SetDayOfYear turns them into a day number of the current year.
                                // Example: 0x020E is month 2, day 14, giving 45.
                                case DataType.DayOfYear:
                                    Hi = BitConverter.ToInt16(Regler.aDatentraegerabbild, db.nPos);
                                    string dayOfYear = "";
                                    SetDayOfYear(((Hi >> 8) & 0xff), (Hi & 0xff), ref dayOfYear);
                                    a_data[it].Value = dayOfYear;
                                    break;

                                // Reads exactly Laenge ASCII bytes and trims NUL characters at
                                // both ends, so a fully padded field yields an empty string.
                                case DataType.Text:
                                    string strTemp = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db.nPos, Laenge);
                                    a_data[it].Value = strTemp.Trim(Convert.ToChar(0x00));
                                    break;

                                // Each byte becomes two uppercase hex digits through HEX_TABLE;
                                // Laenge 3 with bytes 0x0A, 0xFF, 0x10 gives 0AFF10.
                                case DataType.ByteArray:
                                    StringBuilder sb = new StringBuilder(Laenge * 2);
                                    for (var i2 = 0; i2 < Laenge; i2++)
                                    {
                                        var b = Regler.aDatentraegerabbild[i2 + db.nPos];
                                        sb.Append(HEX_TABLE[b >> 4]);
                                        sb.Append(HEX_TABLE[b & 0xF]);
                                    }
                                    a_data[it].Value = sb.ToString();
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
        /// Encodes parameter values into the image, the inverse of ParameterWerteAuslesen. Only
        /// IBaseParameter items with a non-empty communicationItem are written, and when several
        /// items share an SDC number one of them is chosen by the rules below and written once. The
        /// first exception is kept while the loop goes on, and it is rethrown after every other
        /// item has been written.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            #region ParameterWerteInReglerabbildKopieren
            ITreeItem paramToBeCopied = null;

            IOperatingMode operatingMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");

            TV4Interfaces.TTV4Action currentAction = operatingMode.getAction();

            // SDC numbers whose duplicate group has been resolved; later items with the same
            // number are skipped, so the chosen value is written only once.
            List<int> alreadyProcessedSDCEntries = new List<int>();
            Exception ersterFehler = null;

            for (int it = 0; it < a_data.Count; it++)
            {
                try
                {
                    if (a_data[it] is IXRIRIO.CoreObjects.IBaseParameter && !string.IsNullOrEmpty((a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem))
                    {
                        DB_ENTRY db = new DB_ENTRY();
                        db = GetXMLData(a_data[it], dbSPPTabelle);

                        int xsdc = Int32.Parse(a_data[it].communicationItem);

                        // Only duplicate groups are added to this list; a number used by a single
                        // item never needs the check, since no other item can carry it.
                        if (alreadyProcessedSDCEntries.Contains(xsdc))
                            continue;

                        DataType datatype = (DataType)Int32.Parse(db.strType);
                        int Laenge = 0;
                        int AktFBOffset = 0;
                        int nBit = 0;
                        int Mask = 0;
                        int Index = 0;
                        int Hi = 0;
                        int offset = 99999;
                        if ((db.strSubType != ""))
                        {
                            if ((datatype == DataType.ByteArray) || (datatype == DataType.Text))
                            {
                                Laenge = Int32.Parse(db.strSubType);
                            }
                            else if (datatype == DataType.ByteWMZ1ModeOrTariff)
                            {
                                AktFBOffset = Int32.Parse(db.strSubType);
                            }
                            else if (datatype == DataType.ErrMsgCodeFrom2Reg)
                            {
                                Index = db.strSubType.IndexOf(',');
                                offset = Int32.Parse(db.strSubType.Substring(Index + 1));
                                nBit = Int32.Parse(db.strSubType.Substring(0, Index));
                                Mask = (1 << nBit);
                            }
                            else
                            {
                                nBit = Int32.Parse(db.strSubType);
                                Mask = (1 << nBit);
                            }
                        }

                        bool doParametersExist = true;

                        
                        paramToBeCopied = a_data[it];

                        #region allparams
                        // Collects every parameter in the whole list whose communicationItem
                        // string equals the current one, the current item included; the query is
                        // lazy and runs again at each Count or First.
                        var allParams = a_data.Where(c => c is IBaseParameter && c.communicationItem == a_data[it].communicationItem);

                        allParams = allParams.Distinct();

                        // With a single match the current item is written as is; with several, one
                        // value has to be picked for the shared image position.
                        if (allParams.Count() > 1)
                        {
                            // For numbers in aDoppelteSDCEintraegeMitAndererRange the choice
                            // depends on flags: nonHidden holds matches with neither FlagInvisible
                            // nor FlagHide, hidden holds matches without FlagInvisible.
                            if (aDoppelteSDCEintraegeMitAndererRange.Contains(xsdc))
                            {
                                var nonHidden = allParams.Where(x => (x.parameterFlags & (TParameterFlags.FlagInvisible | TParameterFlags.FlagHide)) == 0);

                                var hidden = allParams.Where(x => (x.parameterFlags & TParameterFlags.FlagInvisible) == 0);

                                // Only Convert and ImportExport apply the flag rules; any other
                                // action writes the first match without changing flags.
                                if (currentAction == TTV4Action.Convert || currentAction == TTV4Action.ImportExport)
                                {


                                    // When every match carries neither flag, hidden contains all
                                    // of them as well, so the first match in list order is taken.
                                    if (nonHidden.Count() == allParams.Count())
                                    {
                                        if (hidden.Count() == 0)
                                        {
                                            paramToBeCopied = nonHidden.First();
                                        }
                                        else
                                        {
                                            paramToBeCopied = hidden.First();
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the first match without both flags is used if
                                        // there is one; when there is none First throws, the
                                        // exception is dropped and the current item stays
                                        // selected. The loop then resets each flagged match to its
                                        // default value and clears both flags, so those items show
                                        // again.
                                        try
                                        {
                                            paramToBeCopied = nonHidden.First();
                                        }
                                        catch
                                        {

                                        }
                                        foreach (var param in allParams)
                                        {
                                            if ((param.parameterFlags & (TParameterFlags.FlagInvisible | TParameterFlags.FlagHide)) == 0)
                                            {
                                                continue;
                                            }
                                            param.Value = param.defaultValue;
                                            param.parameterFlags &= ~(TParameterFlags.FlagInvisible | TParameterFlags.FlagHide);
                                        }
                                    }
                                }
                                else
                                {
                                    paramToBeCopied = allParams.First();
                                }

                                alreadyProcessedSDCEntries.Add(xsdc);
                            }
                            else if (aDoppelteSDCEintraegeOhneAndererRange.Contains(xsdc))
                            {
                                // In Convert mode the first match without FlagInvisible wins,
                                // falling back to the first match, and its Value is copied into
                                // every match so all items sharing the number agree; other actions
                                // take the first match unchanged.
                                var hidden = allParams.Where(x => (x.parameterFlags & TParameterFlags.FlagInvisible) == 0);

                                if (currentAction == TTV4Action.Convert)
                                {
                                    paramToBeCopied = hidden.Count() > 0 ? hidden.First() : allParams.First();
                                    foreach (var param in allParams)
                                    {
                                        param.Value = paramToBeCopied.Value;
                                    }
                                }
                                else
                                {
                                    paramToBeCopied = allParams.First();
                                }

                                alreadyProcessedSDCEntries.Add(xsdc);
                            }
                            else
                            {
                                // Numbers in neither list simply take the first match in list
                                // order.
                                paramToBeCopied = allParams.First();

                                alreadyProcessedSDCEntries.Add(xsdc);
                            }
                        }
                        #endregion allparams

                        // b stays 0 when the byte conversion below throws, which decides what the
                        // overflow handler writes.
                        byte b = 0x00;

                        if (!doParametersExist)
                        {
                            continue;
                        }

                        switch (datatype)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                try
                                {
                                    // Convert.ToByte throws OverflowException for values below 0
                                    // or above 255.
                                    b = Convert.ToByte(paramToBeCopied.intValue);
                                    Regler.aDatentraegerabbild[db.nPos] = b;
                                }
                                catch (OverflowException)
                                {
                                    // The special case applies only during import and only for
                                    // parameter id 6 with a value above one byte. The value is
                                    // split into a low part written here and a high part handed to
                                    // parameter id 9. For example, 0x0305 writes 0x05 and sets
                                    // parameter 9 to 3. From 4096 on, the high part is taken from
                                    // bit 12 on and the low byte is written.
                                    if ((currentAction == TTV4Action.LoadFile) && ((paramToBeCopied as IBaseParameter).id == 0x0006) && paramToBeCopied.intValue > 0xff)
                                    {
                                        //Sonderbehandlung WM1_TW1_FROSTSTARTTEMP
                                        // es ist DIESER Parameter und er wird beim Import erstmalig gesetzt
                                        // Der Wert ist vermutlich ein Defaultwert der audch für ein anderes Produkt benutzt wird

                                        // wir transformieren das erste Byte auf dem entsprechenden SDC-Wert und 
                                        // schieben das zweite Byte hinten an
                                        // Reihenfolge ist wichtig da auf Paramterebene von dem Default abgeleitet wird
                                        int first = 0;
                                        if (paramToBeCopied.intValue >= 4096)
                                        {
                                            b = Convert.ToByte(paramToBeCopied.intValue & 0xff);
                                            first = (paramToBeCopied.intValue & ~0xfff) >> 12;
                                        }
                                        else
                                        {
                                            b = Convert.ToByte(paramToBeCopied.intValue & 0xff);
                                            first = (paramToBeCopied.intValue & ~0xff) >> 8;
                                        }
                                        // Parameter 9 is looked up by ID across the whole list;
                                        // when no such item exists the high part is dropped and
                                        // only the low byte is written.
                                        var listOfFirst = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 9);
                                        if (listOfFirst.Count() > 0)
                                        {
                                            listOfFirst.First().intValue = first;
                                        }
                                    }
                                    // Outside the special case b is still 0, so an out-of-range
                                    // value writes 0 at nPos and no error is reported for it.
                                    Regler.aDatentraegerabbild[db.nPos] = b;
                                }
                                break;

                            case DataType.BitsInByte:
                                // Bit numbers above 7 are handled as a 16-bit little-endian pair
                                // at nPos and nPos + 1, assembled and split by hand, so this path
                                // does not depend on machine byte order.
                                if (nBit > 7)
                                {
                                    int bitFieldIntTemp = 0;
                                    b = (Convert.ToByte(paramToBeCopied.intValue));

                                    bitFieldIntTemp = Regler.aDatentraegerabbild[db.nPos];

                                    bitFieldIntTemp += Regler.aDatentraegerabbild[db.nPos + 1] << 8;

                                    // Empty all bits that will be set next
                                    bitFieldIntTemp &= ~Mask;

                                    // Set according bits in int var
                                    bitFieldIntTemp |= (b << nBit);

                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(bitFieldIntTemp);
                                    Regler.aDatentraegerabbild[db.nPos + 1] = (byte)(bitFieldIntTemp >> 8);
                                }
                                else
                                {
                                    // The mask covers one bit, so only values 0 and 1 stay inside
                                    // it; Convert.ToByte still accepts anything up to 255.
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & ~Mask);
                                    b = (Convert.ToByte(paramToBeCopied.intValue));
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (b << nBit));
                                }
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int gases = 0;
                                int re = 0;

                                // Maps the code to two bits, gases at nPos and re at offset: 2
                                // gives (0,0), 1 gives (1,1), 0 gives (0,1). Any other value from
                                // 3 to 255 leaves both at 0 and therefore reads back as 2.
                                if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                {
                                    gases = 0;
                                    re = 0;
                                }
                                if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                {
                                    gases = 1;
                                    re = 1;
                                }
                                if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                {
                                    gases = 0;
                                    re = 1;
                                }

                                // Both words use the same bit number; the partner word at offset
                                // gets the same read-modify-write as the word at nPos, each
                                // assembled little-endian by hand.
                                if (nBit > 7)
                                {
                                    int bitFieldIntMergedTemp = 0;

                                    bitFieldIntMergedTemp = Regler.aDatentraegerabbild[db.nPos];

                                    bitFieldIntMergedTemp += Regler.aDatentraegerabbild[db.nPos + 1] << 8;

                                    int bitFieldIntMergedTemp2 = 0;

                                    bitFieldIntMergedTemp2 = Regler.aDatentraegerabbild[offset];

                                    bitFieldIntMergedTemp2 += Regler.aDatentraegerabbild[offset + 1] << 8;


                                    // Empty all bits that will be set next
                                    bitFieldIntMergedTemp &= ~Mask;
                                    bitFieldIntMergedTemp2 &= ~Mask;


                                    // Set according bits in int var
                                    bitFieldIntMergedTemp |= (gases << nBit);
                                    bitFieldIntMergedTemp2 |= (re << nBit);

                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(bitFieldIntMergedTemp);
                                    Regler.aDatentraegerabbild[db.nPos + 1] = (byte)(bitFieldIntMergedTemp >> 8);

                                    Regler.aDatentraegerabbild[offset] = (byte)(bitFieldIntMergedTemp2);
                                    Regler.aDatentraegerabbild[offset + 1] = (byte)(bitFieldIntMergedTemp2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & ~Mask);
                                    Regler.aDatentraegerabbild[offset] = (byte)(Regler.aDatentraegerabbild[offset] & ~Mask);
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (gases << nBit));
                                    Regler.aDatentraegerabbild[offset] = (byte)(Regler.aDatentraegerabbild[offset] | (re << nBit));
                                }
                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                // Selector 1 keeps bit 7 and ORs the value into the low bits;
                                // other selectors keep the low seven bits and OR the value in, so
                                // a read value of 0 or 128 writes back unchanged.
                                if (AktFBOffset == 1)
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & 0x7F);
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                }
                                break;

                            // Convert.ToUInt16 throws OverflowException outside 0..65535; GetBytes
                            // on the int Hi returns four bytes, of which the first two, the low
                            // half on little-endian machines, are copied.
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                Hi = Convert.ToUInt16(paramToBeCopied.intValue);
                                Array.Copy(BitConverter.GetBytes(Hi), 0, Regler.aDatentraegerabbild, db.nPos, 2);
                                break;

                            case DataType.ByteTemp:

                                //Dummy-Variable mit einer Konstanten von 30 Raddaddieren um den folgenden Vergleich zu vereinfachen                            
                                int temp = Convert.ToInt16(paramToBeCopied.intValue);
                                // Example: 21 is stored as 51 and −40 as 245; values above 204
                                // overflow the byte and make Convert.ToByte throw.
                                Hi = ((-30 <= temp) && (temp <= 204)) ? (temp + 30) : (temp + 285);
                                Regler.aDatentraegerabbild[db.nPos] = Convert.ToByte(Hi);
                                break;

                            case DataType.ByteRoomRef:
                                // Doubles the value and truncates toward zero, so both 20.5 and
                                // 20.7 store 41.
                                Hi = (int)(paramToBeCopied.doubleValue * 2);
                                Regler.aDatentraegerabbild[db.nPos] = Convert.ToByte(Hi);
                                break;

                            case DataType.DayOfYear:
                                // GetDate packs the day number as month << 8 plus day of month,
                                // the layout the reader unpacks.
                                Hi = GetDate(paramToBeCopied.Value);

                                Array.Copy(BitConverter.GetBytes(Hi), 0, Regler.aDatentraegerabbild, db.nPos, 2);
                                break;

                            case DataType.Text:
                                // Text longer than Laenge is cut off and shorter text is padded
                                // with NUL bytes; characters outside ASCII become '?' under
                                // Encoding.ASCII.
                                var values = Encoding.ASCII.GetBytes(paramToBeCopied.Value);

                                for (int i2 = 0; i2 < Laenge; i2++)
                                {
                                    Regler.aDatentraegerabbild[db.nPos + i2] = (i2 < values.Length) ? values[i2] : (byte)0x00;
                                }
                                break;

                            case DataType.ByteArray:
                                // The hex string is padded on the right with '0' to 2 × Laenge
                                // digits, so Laenge 2 with "A1" writes 0xA1, 0x00; longer input is
                                // read only up to that many digits, and a non-hex pair throws.
                                var stringLengt = paramToBeCopied.Value.Length;

                                var hexText = paramToBeCopied.Value;
                                for (int i2 = stringLengt; i2 < Laenge * 2; i2++)
                                {
                                    hexText += "0";
                                }
                                for (int i2 = 0; i2 < Laenge; i2++)
                                {
                                    Regler.aDatentraegerabbild[db.nPos + i2] = Convert.ToByte(hexText.Substring(i2 * 2, 2), 16);
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Later failures are dropped after the first is kept, but their items are
                    // still skipped rather than ending the loop.
                    if (ersterFehler == null)
                        ersterFehler = ex;
                    continue;
                }

            }
            // Raised after the loop, so every item that could be encoded is already in the image
            // when the caller sees the error.
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);

            #endregion
        }

        /// <summary>
        /// Copies Value from a_data to Regler Object. a_data must be IBaseParameter and must have Communication Item (SDC #)
        /// </summary>
        /// <param name="a_data">IBaseParameter for Converting</param>
        /// <param name="Regler">Regler Struct where the data will be copied into</param>
        /// <param name="dbSPPTabelle">Dictionary of SDCItems</param>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            #region ParameterWerteInReglerabbildKopieren
            // Uses the same conversions as the bulk copy, without duplicate resolution and without
            // the parameter 6 handling. Every exception, including a missing table entry or an
            // overflowing value, is discarded, so the image simply keeps its earlier bytes for
            // whatever was not written.
            try
            {
                // Only null is excluded here; an empty string fails during the lookup, and that
                // failure is swallowed by the outer catch.
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY db = new DB_ENTRY();
                    db = GetXMLData(a_data, dbSPPTabelle);

                    int xsdc = Int32.Parse(a_data.communicationItem);

                    bool doParametersExist = true;

                    DataType datatype = (DataType)Int32.Parse(db.strType);
                    int Laenge = 0;
                    int AktFBOffset = 0;
                    int nBit = 0;
                    int Mask = 0;
                    int Index = 0;
                    int Hi = 0;
                    int offset = 99999;
                    if ((db.strSubType != ""))
                    {
                        if ((datatype == DataType.ByteArray) || (datatype == DataType.Text))
                        {
                            Laenge = Int32.Parse(db.strSubType);
                        }
                        else if (datatype == DataType.ByteWMZ1ModeOrTariff)
                        {
                            AktFBOffset = Int32.Parse(db.strSubType);
                        }
                        else if (datatype == DataType.ErrMsgCodeFrom2Reg)
                        {
                            Index = db.strSubType.IndexOf(',');
                            offset = Int32.Parse(db.strSubType.Substring(Index + 1));
                            nBit = Int32.Parse(db.strSubType.Substring(0, Index));
                            Mask = (1 << nBit);
                        }
                        else
                        {
                            nBit = Int32.Parse(db.strSubType);
                            Mask = (1 << nBit);
                        }
                    }



                    byte b = 0x00;

                    if (doParametersExist)
                    {
                        switch (datatype)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                try
                                {
                                    b = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[db.nPos] = b;
                                }
                                catch (Exception)
                                {
                                }
                                break;
                            case DataType.BitsInByte:
                                if (nBit > 7)
                                {
                                    int bitFieldIntTemp = 0;
                                    b = (Convert.ToByte(a_data.intValue));

                                    bitFieldIntTemp = Regler.aDatentraegerabbild[db.nPos];

                                    bitFieldIntTemp += Regler.aDatentraegerabbild[db.nPos + 1] << 8;

                                    // Empty all bits that will be set next
                                    bitFieldIntTemp &= ~Mask;

                                    // Set according bits in int var
                                    bitFieldIntTemp |= (b << nBit);

                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(bitFieldIntTemp);
                                    Regler.aDatentraegerabbild[db.nPos + 1] = (byte)(bitFieldIntTemp >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & ~Mask);
                                    b = (Convert.ToByte(a_data.intValue));
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (b << nBit));
                                }
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int gases = 0;
                                int re = 0;

                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    gases = 0;
                                    re = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    gases = 1;
                                    re = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    gases = 0;
                                    re = 1;
                                }

                                if (nBit > 7)
                                {
                                    int bitFieldIntMergedTemp = 0;

                                    bitFieldIntMergedTemp = Regler.aDatentraegerabbild[db.nPos];

                                    bitFieldIntMergedTemp += Regler.aDatentraegerabbild[db.nPos + 1] << 8;

                                    int bitFieldIntMergedTemp2 = 0;

                                    bitFieldIntMergedTemp2 = Regler.aDatentraegerabbild[offset];

                                    bitFieldIntMergedTemp2 += Regler.aDatentraegerabbild[offset + 1] << 8;

                                    // Empty all bits that will be set next
                                    bitFieldIntMergedTemp &= ~Mask;
                                    bitFieldIntMergedTemp2 &= ~Mask;


                                    // Set according bits in int var
                                    bitFieldIntMergedTemp |= (gases << nBit);
                                    bitFieldIntMergedTemp2 |= (re << nBit);

                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(bitFieldIntMergedTemp);
                                    Regler.aDatentraegerabbild[db.nPos + 1] = (byte)(bitFieldIntMergedTemp >> 8);

                                    Regler.aDatentraegerabbild[offset] = (byte)(bitFieldIntMergedTemp2);
                                    Regler.aDatentraegerabbild[offset + 1] = (byte)(bitFieldIntMergedTemp2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & ~Mask);
                                    Regler.aDatentraegerabbild[offset] = (byte)(Regler.aDatentraegerabbild[offset] & ~Mask);
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (gases << nBit));
                                    Regler.aDatentraegerabbild[offset] = (byte)(Regler.aDatentraegerabbild[offset] | (re << nBit));
                                }
                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                if (AktFBOffset == 1)
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (Convert.ToByte(a_data.intValue)));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] & 0x7F);
                                    Regler.aDatentraegerabbild[db.nPos] = (byte)(Regler.aDatentraegerabbild[db.nPos] | (Convert.ToByte(a_data.intValue)));
                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                Hi = Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes(Hi), 0, Regler.aDatentraegerabbild, db.nPos, 2);

                                break;

                            case DataType.ByteTemp:

                                //Dummy-Variable mit einer Konstanten von 30 Raddaddieren um den folgenden Vergleich zu vereinfachen                            
                                int temp = Convert.ToInt16(a_data.intValue);
                                Hi = ((-30 <= temp) && (temp <= 204)) ? (temp + 30) : (temp + 285);
                                Regler.aDatentraegerabbild[db.nPos] = Convert.ToByte(Hi);
                                break;

                            case DataType.ByteRoomRef:
                                Hi = (int)(a_data.doubleValue * 2);
                                Regler.aDatentraegerabbild[db.nPos] = Convert.ToByte(Hi);
                                break;

                            case DataType.DayOfYear:
                                Hi = GetDate(a_data.Value);

                                Array.Copy(BitConverter.GetBytes(Hi), 0, Regler.aDatentraegerabbild, db.nPos, 2);
                                break;

                            case DataType.Text:
                                var values = Encoding.ASCII.GetBytes(a_data.Value);

                                for (int i2 = 0; i2 < Laenge; i2++)
                                {
                                    Regler.aDatentraegerabbild[db.nPos + i2] = (i2 < values.Length) ? values[i2] : (byte)0x00;
                                }
                                break;

                            case DataType.ByteArray:
                                var stringLengt = a_data.Value.Length;

                                var hexText = a_data.Value;
                                for (int i2 = stringLengt; i2 < Laenge * 2; i2++)
                                {
                                    hexText += "0";
                                }
                                for (int i2 = 0; i2 < Laenge; i2++)
                                {
                                    Regler.aDatentraegerabbild[db.nPos + i2] = Convert.ToByte(hexText.Substring(i2 * 2, 2), 16);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion
        }

        /// <summary>
        /// Resolves the table entry for an item's SDC number; Convert.ToInt32 throws
        /// FormatException on non-numeric text and the dictionary throws KeyNotFoundException for
        /// an unknown number, both rethrown with their stack trace intact.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<Int32, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                int nIdx = Convert.ToInt32(stTreeItem.communicationItem);
                return dbSPPTabelle[nIdx];
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns month and day into a day number of the current calendar year and stores it as text
        /// in strDatex; the return value is always 0. Example: month 3, day 1 gives 31 + 28 + 1 =
        /// 60, or 61 in a leap year. Month 0 skips the loop and yields the day alone; a month above
        /// 12 makes DaysInMonth throw, which is caught, so strDatex keeps its incoming value.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                int i;
                int sum_day = 0;

                for (i = 1; i < nMonth; i++)
                {
                    //Anzahl der Tage im Monat an i anhängen
                    sum_day += DateTime.DaysInMonth(DateTime.Now.Year, i);
                }

                //Anzahl der Tage im letzten Monat addieren
                sum_day += nDay;

                strDatex = sum_day.ToString();
            }
            catch (Exception)
            {
            }

            // Logged on every call, also when the conversion failed.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: walks the months of the current year until the running total
        /// reaches the day number, then returns (month &lt;&lt; 8) + day of month. Example: 45
        /// passes January (31) and stops in February, 45 − 31 = 14, giving 0x020E = 526. A
        /// non-numeric string throws FormatException.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nMonth = 1;
            int dummy = 0;
            int nfalscheStelle = 0;

            int nDay = Convert.ToInt32(strDatum);
            // A day number beyond the year pushes nMonth past 12, where DaysInMonth throws
            // ArgumentOutOfRangeException; zero or negative input stops in January and returns 256
            // plus that value.
            while (true)
            {
                nfalscheStelle += DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
                if (nfalscheStelle >= nDay)
                    break;
                nMonth++;
            }

            nfalscheStelle -= DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
            dummy = nDay - nfalscheStelle;

            return (nMonth << 8) + dummy;
        }

        /// <summary>
        /// Uppercase hex digits indexed by a nibble value 0 to 15.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[]{'0','1','2','3','4','5','6','7',
                                                            '8','9','A','B','C','D','E','F'};
        /// <summary>
        /// Applies the visibility records to the tree by walking it with one running index i from
        /// the item after STARTREGLERABBILD. The walk relies on a fixed item order: per CO a
        /// directory item and an item named with the CO number; per FB a frame item, one more item,
        /// then either a list closed by FBPARAMETERENDE or exactly nFBParameterAnzahl items plus
        /// one trailing item; then the PA groups, Zeitprogramme directories, the Handbetrieb block
        /// and an optional WMZ block. A count that does not match the tree shifts every later
        /// assignment.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i = 0;
            int j = 0;
            int k = 0;
            int l = 0;

            int tmpI = 0;


            // Parameter 20802 steers the eight items of CO 6, FB 26; First throws
            // InvalidOperationException when it is missing, before any flag is changed.
            ITreeItem comboMoWW = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 20802).First();

            // The post-increment leaves i on the item right after the marker; without the marker
            // the index runs past the list and throws.
            while (a_data[i++].name != "STARTREGLERABBILD")
            {
            }


            byte[] aSichtbar;

            try
            {
                // A copy of the struct, but its arrays still refer to the caller's data, so
                // reading through it sees the same flags.
                RENVOTIXAnbindung.Verriegelungen stSichtbarkeitCopy = Regler.stSichtbarkeit;
                //Die Namen der Verriegelungscodierer zum dazugehörigen SDC-Parameter
                //Kapitel die etwas anpassen müssen werden gesondert behandelt
                for (j = 0; j < stSichtbarkeitCopy.nCOAnzahl; j++)
                {
                    COStruct currCO = stSichtbarkeitCopy.astCOs[j];
                    if (currCO.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else {
                        a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    i++;

                    //store the number of the CO in a variable
                    tmpI = Convert.ToInt32(a_data[i].name);

                    // Steps past the item holding the CO number; i now points at the first FB
                    // frame item.
                    i++;

                    k = 0;

                    for (k = 0; k < currCO.nFBAnzahl; k++)
                    {
                        #region common treeItem manipulation

                        /******************/
                        /* Rahmenelemente */
                        /******************/
                        if (currCO.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }

                        // Display
                        FBStruct currFB = currCO.astFBs[k];
                        // FlagVisible follows the CO flag and FlagHide the FB flag, so an FB
                        // inside a visible CO can still be hidden.
                        if (currFB.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        // Steps past the frame item and the item after it to the first FB
                        // parameter.
                        i = i + 2;

                        // With no parameter count every item up to FBPARAMETERENDE is hidden; the
                        // loop stops on the marker and the increment after it steps past.
                        if (currFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (currCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                // For CO 6, FB 26 eight consecutive items are shown when parameter
                                // 20802 equals 1 and hidden otherwise; each pass of this branch
                                // consumes eight items before the marker is tested again.
                                if (tmpI == 6 && k == 26) //WW_SONDERFUNCTIONEN
                                {
                                    for (int it_ww = 0; it_ww < 8; it_ww++)
                                    {
                                        if (comboMoWW.intValue == 1) //WW_SONDERFUNKTIONEN // wenn mehrere Funktionen
                                        {
                                            a_data[i++].parameterFlags &= ~TParameterFlags.FlagHide;
                                        }
                                        else
                                        {
                                            a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                                        }
                                    }
                                }
                                else
                                {
                                    a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                                }
                            }
                            i++;
                        }
                        else
                        {
                            // Each of the nFBParameterAnzahl items is paired with the flag at the
                            // same index, and one trailing item is skipped after them.
                            for (l = 0; l < currFB.nFBParameterAnzahl; l++)
                            {
                                if (currCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                if (currFB.aFBParameterSichtbar[l] == 1)
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    // For CO 4, FB 12 a hidden item whose ID is in this list also
                                    // loses FlagVisible, so it stays invisible even when its CO is
                                    // visible.
                                    if (tmpI == 4 && k == 12)//Verriegelungscodierer KA_ProgramStep
                                    {
                                        List<int> lp = new List<int>() { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673 };

                                        if (lp.Contains((a_data[i] as IBaseParameter).id))
                                        {
                                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        }
                                    }
                                    a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                }

                                i++;
                            }

                            i++;
                        }

                        #endregion

                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            try
            {
                // PA groups follow directly after the last CO in the tree, with i still pointing
                // there.
                RENVOTIXAnbindung.Verriegelungen stSichtbarkeitCopy = Regler.stSichtbarkeit;
                for (j = 0; j < stSichtbarkeitCopy.nPAAnzahl; j++)
                {
                    PAStruct currPA = stSichtbarkeitCopy.astPAs[j];
                    if (currPA.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else {
                        a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    i = i + 1;
                    // The item after each PA directory holds the PA number as its name; for number
                    // 5 the directory is made visible regardless of bSichtbar. A non-numeric name
                    // throws and ends the walk.
                    if (Convert.ToInt32(a_data[i].name) == 5) // Regelparameter Kesseltemperatur
                    {
                        a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    i = i + 1;

                    // An item is shown only when both the PA and its own flag are 1; otherwise
                    // FlagHide is set and FlagVisible cleared.
                    for (k = 0; k < currPA.nParameterAnzahl; k++)
                    {
                        if (currPA.bSichtbar == 1 && currPA.aPAParameterSichtbar[k] == 1)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags exceptionParameterFlags = TParameterFlags.FlagHide | TParameterFlags.FlagUpperLimit;

                            #region PA ErrorFlags
                            // Placeholder items named PAPARAMETERDUMMY carry no SDC number and are
                            // skipped; other hidden items whose number is in
                            // aDoppelteSDCEintraegeMitAndererRange get the range-error handling
                            // below.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                tmpI = Int32.Parse(a_data[i].communicationItem);
                                for (int it = 0; it < aDoppelteSDCEintraegeMitAndererRange.Length; it++)
                                {
                                    if (tmpI == aDoppelteSDCEintraegeMitAndererRange[it])
                                    {
                                        a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // A range error is cleared together with FlagHide and
                                        // FlagUpperLimit, while FlagVisible stays cleared; the
                                        // value falls back to the default, clamped to
                                        // minValue..maxValue. Example: default 5 with minValue 10
                                        // ends as 10.
                                        if (((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~exceptionParameterFlags;
                                            a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[i].Value = a_data[i].defaultValue;
                                            if (Double.Parse(a_data[i].Value) < a_data[i].minValue)
                                            {
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            }
                                            else if (Double.Parse(a_data[i].Value) > a_data[i].maxValue)
                                            {
                                                a_data[i].doubleValue = a_data[i].maxValue;
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion PA ErrorFlags

                        }
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Zeitprogramme
            aSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;

            // For each time program the walk advances to the next item whose runtime type name
            // contains DIRECTORYTABLE, in any case, sets its visibility from the program's flag
            // and steps past it.
            for (j = 0; j < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; j++)
            {
                while (!(a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
                {
                    i++;
                }

                if (aSichtbar[j] == 1)
                {
                    a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                }

                else {
                    a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                i = i + 1;
            }

            // Items between the time programs and the HANDBETRIEBANFANG marker are skipped without
            // changes.
            aSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            //Handbetrieb
            while (a_data[i].name != "HANDBETRIEBANFANG")
            {
                i = i + 1;
            }
            i = i + 1;

            // Applies nAnzahlItems − 1 flags starting right after the marker; a count of 0 or 1
            // changes nothing. Only FlagVisible is touched here, FlagHide stays as it was.
            for (k = 0; k < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; k++)
            {
                if (aSichtbar[k] == 1)
                {
                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else {

                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }

                i = i + 1;

            }

#region Anfang_WMZ_Conversion

            // The WMZ block is optional: reaching the end of the list, before or while searching
            // for ANFANGWMZCONVERSION, ends the walk without error.
            if (i >= a_data.Count)
            {
                return;
            }

            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i=i+1;
                if (i >= a_data.Count)
                {
                    return;
                }
            }

            // Items after the marker are read by position: i+1..i+4 switch four groups on when
            // non-zero, i+5..i+7 are counts, and i+8..i+11, i+12..i+15 and i+16..i+19 are three
            // groups of four items whose flags are moved below.
            int intTmpWW_Kaskade = a_data[i + 1].intValue;
            int intTmpWW_Kessel_Pumpen = a_data[i + 2].intValue;
            int intTmpWW_Zirkulations_Pumpen = a_data[i + 3].intValue;
            int intTmpWWunabhängigeKesselkreisPumpe = a_data[i + 4].intValue;

            bool createKap11;
            bool createKap12;
            bool createKap13;
            bool createKap14;
            if (intTmpWW_Kaskade == 0)
            {
                createKap11 = false;
            }
            else {
                createKap11 = true;
            }
            if (intTmpWW_Kessel_Pumpen == 0)
            {
                createKap12 = false;
            }
            else {
                createKap12 = true;
            }
            if (intTmpWW_Zirkulations_Pumpen == 0)
            {
                createKap13 = false;
            }
            else {
                createKap13 = true;
            }
            if (intTmpWWunabhängigeKesselkreisPumpe == 0)
            {
                createKap14 = false;
            }
            else {
                createKap14 = true;
            }

            int intKskPuAnzahl = a_data[i + 5].intValue;
            int intWwKPuAnzahl = a_data[i + 6].intValue;
            int intWwZPuAnzahl = a_data[i + 7].intValue;

            // The groups at i+12 and i+16 start hidden and not visible in every case; the
            // conditions below decide whether the flags of the group at i+8 move into one of them.
            for (tmpI = 0; tmpI < 4; tmpI++)
            {
                a_data[i + 12 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                a_data[i + 12 + 4 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + 4 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            if (createKap11 && createKap13 && intWwKPuAnzahl == 0)
            {
                for (tmpI = 0; tmpI < 4; tmpI++)
                {

                    a_data[i + 12 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // Moves the flags of the group at i+8 to i+12 and hides i+8 and i+16, so the group at
            // i+12 takes over the first group's visibility.
            if (createKap11 && createKap12 && intKskPuAnzahl == 0)
            {
                for (tmpI = 0; tmpI < 4; tmpI++)
                {
                    a_data[i + 12 + tmpI].parameterFlags = a_data[i + 8 + tmpI].parameterFlags;
                    a_data[i + 8 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // Moves the i+8 flags to i+16 and hides i+8 and i+12. When the previous condition also
            // held, i+8 is already hidden at this point, so all three groups end up hidden.
            if (createKap11 && createKap14 && intWwZPuAnzahl == 0)
            {
                for (tmpI = 0; tmpI < 4; tmpI++)
                {
                    a_data[i + 12 + 4 + tmpI].parameterFlags = a_data[i + 8 + tmpI].parameterFlags;
                    a_data[i + 8 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + tmpI].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + tmpI].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            #endregion Anfang_WMZ_Conversion
        }

        /// <summary>
        /// Clears FlagHide, FlagUpperLimit and FlagRangeError on the item at index i when its SDC
        /// number is in aSDCEintraegeFBParameterOhneRangeError and it carries a range error; other
        /// items are left alone. Parse errors and bad indexes are swallowed, and only item flags
        /// change although the list is passed by ref.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int i)
        {
            #region ErrorFlagsFBParameter
            try
            {
                int tmpI;
                tmpI = Int32.Parse(a_data[i].communicationItem);
                TParameterFlags exceptionParameterFlags = TParameterFlags.FlagHide | TParameterFlags.FlagUpperLimit;
                for (int it = 0; it < aSDCEintraegeFBParameterOhneRangeError.Length; it++)
                {
                    if (tmpI == aSDCEintraegeFBParameterOhneRangeError[it] && ((int)a_data[i].parameterFlags & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                    {
                        a_data[i].parameterFlags &= ~exceptionParameterFlags; // Löschen des Flags der Ausnahmebehandlung
                        a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError; // Löschen des ErrorFlags
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion ErrorFlagsFBParameter
        }

        /// <summary>
        /// SDC numbers shared by several tree parameters with differing ranges; they get the
        /// flag-based selection in the bulk copy and the range-error reset for hidden PA items.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] {
                5, 9, 10, 22, 23, 24, 28, 29, 39, 40, 117, 118, 119, 129, 133, 134, 144, 145, 3220, 3221, 3280, 3281, 3301, 3313, 3340, 3341, 3361, 3369, 3372, 3373, 3391, 3394, 3395
        };


        /// <summary>
        /// Vorhandene  (nicht behaltene) SDC-Einträge im Parameterbaum
        /// Hier wird einfach der Wert vom ersten SDC-Eintrag im Parameterbaum übernommen
        /// </summary>		
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] {
				15, 16, 34, 35, 37, 49, 54, 55, 56, 60, 70, 76, 83, 121, 139, 140, 1830, 1831, 1833, 1839, 3041, 3042, 3051, 3052, 3053, 3099, 3100, 3101, 3153, 3154, 3241, 3310, 3370, 3392
			};

        /// <summary>
        /// SDC numbers for which ErrorFlagsFBParameterUeberpruefen clears a range error.
        /// </summary>
        static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] {
				117, 118, 119
			};

        /// <summary>
        /// Decodes the same image values as ParameterWerteAuslesen but stores them as strings in
        /// dcDefaults under the parameter ID, leaving each item's Value untouched. With a current
        /// protocol the SDC number comes only from communicationItem; without one, only parameters
        /// found in the convertParameters mapping in Convert mode are decoded and all others
        /// skipped. Existing keys are overwritten, and per-item failures are swallowed.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle, Dictionary<Int32, String> dcDefaults)
        {
            int xsdc = -1;

            #region SPP_Umschaltung
            CBaseDatabase database = (CBaseDatabase)a_data[0].database;

            bool isSDCAvailable = false;
            Dictionary<Int32, String> convertedParameters = null;

            // The mapping is used exactly when no protocol is active, the opposite of
            // ParameterWerteAuslesen, which returns early in that case.
            if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                var matTType = (database.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();
                if (matTType == TTV4Action.Convert)
                {
                    convertedParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<Int32, String>;
                }

            }
            else {
                isSDCAvailable = true;
            }
            #endregion

            for (int it = 0; it < a_data.Count; it++)
            {
                try
                {
                    if (a_data[it] is IXRIRIO.CoreObjects.IBaseParameter)
                    {
                        int paramID = (a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id;
                        if (!isSDCAvailable)
                        {
                            if (convertedParameters != null && convertedParameters.ContainsKey(paramID) && convertedParameters[paramID] != null)
                            {
                                xsdc = Convert.ToInt32(convertedParameters[paramID]);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else {
                            xsdc = (a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem) : -1;
                        }

                        if (xsdc != -1 || a_data[it].communicationItem != null)
                        {
                            DB_ENTRY db;

                            if (xsdc != -1)
                                db = Trovis5578_2_TV4.Utility.GetXMLData(xsdc, dbSPPTabelle);
                            else
                                db = GetXMLData(a_data[it], dbSPPTabelle);
                            DataType datatype = (DataType)Int32.Parse(db.strType);
                            int Laenge = 0;
                            int AktFBOffset = 0;
                            int nBit = 0;
                            int Mask = 0;
                            int Index = 0;
                            int Hi = 0;
                            double FWert = 0.0;
                            int offset = 99999;
                            if (db.strSubType != "")
                            {
                                if (datatype == DataType.ByteArray || datatype == DataType.Text)
                                {
                                    Laenge = Int32.Parse(db.strSubType);
                                }
                                else if (datatype == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    AktFBOffset = Int32.Parse(db.strSubType);
                                }
                                else if (datatype == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    Index = db.strSubType.IndexOf(',');
                                    offset = Int32.Parse(db.strSubType.Substring(Index + 1));
                                    nBit = Int32.Parse(db.strSubType.Substring(0, Index));
                                    Mask = (1 << nBit);
                                }
                                else
                                {
                                    nBit = Int32.Parse(db.strSubType);
                                    Mask = (1 << nBit);
                                }
                            }

                            // Decoding per type matches ParameterWerteAuslesen case by case,
                            // including the ByteTemp ranges and the month and day split for
                            // DayOfYear.
                            switch (datatype)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    Hi = Regler.aDatentraegerabbild[db.nPos];
                                    // A null dictionary makes each assignment throw, which the
                                    // item's catch discards, so nothing is stored.
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = Hi.ToString();
                                    break;

                                case DataType.BitsInByte:
                                    Hi = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db.nPos) & Mask) >> nBit;
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = Hi.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    Hi = 0;
                                    int res1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db.nPos) & Mask) >> nBit;

                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, offset) & Mask) >> nBit) == 0)
                                    {
                                        Hi = 2;
                                    }
                                    else {
                                        Hi = res1;
                                    }
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = Hi.ToString();
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (AktFBOffset == 1)
                                    {
                                        dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = (Regler.aDatentraegerabbild[db.nPos] & 0x7f).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = ((Regler.aDatentraegerabbild[db.nPos]) & 0x80).ToString();
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    Hi = BitConverter.ToUInt16(Regler.aDatentraegerabbild, db.nPos);
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = Hi.ToString();
                                    break;

                                case DataType.ByteTemp:
                                    int rawByte = Regler.aDatentraegerabbild[db.nPos];
                                    Hi = ((rawByte >= 0) && (rawByte <= 234)) ? (rawByte - 30) : (rawByte - 285);
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = Hi.ToString();
                                    break;

                                case DataType.ByteRoomRef:
                                    FWert = (((double)(Regler.aDatentraegerabbild[db.nPos]) / 2));
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = (((double)(Regler.aDatentraegerabbild[db.nPos]) / 2)).ToString();
                                    break;

                                case DataType.DayOfYear:
                                    Hi = BitConverter.ToInt16(Regler.aDatentraegerabbild, db.nPos);
                                    string dayOfYear = "";
                                    SetDayOfYear(((Hi >> 8) & 0xff), (Hi & 0xff), ref dayOfYear);
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = dayOfYear;
                                    break;

                                case DataType.Text:
                                    string strTemp = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db.nPos, Laenge);
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = strTemp.Trim(Convert.ToChar(0x00));
                                    break;

                                case DataType.ByteArray:
                                    StringBuilder sb = new StringBuilder(Laenge * 2);
                                    for (var i2 = 0; i2 < Laenge; i2++)
                                    {
                                        var b = Regler.aDatentraegerabbild[i2 + db.nPos];
                                        sb.Append(HEX_TABLE[b >> 4]);
                                        sb.Append(HEX_TABLE[b & 0xF]);
                                    }
                                    dcDefaults[(a_data[it] as IXRIRIO.CoreObjects.IBaseParameter).id] = sb.ToString();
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
