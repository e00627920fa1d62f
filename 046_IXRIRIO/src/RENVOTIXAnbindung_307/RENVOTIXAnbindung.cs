/*
 * Converts between a controller's data-carrier image and the flat list of parameter and directory
 * tree items. Each parameter's byte position, data type and subtype come from an SPP table keyed
 * by its numeric communication ID; the readers decode those bytes into item values or a defaults
 * dictionary, and the writers encode item values back. ReglerAbbildGenerieren presets a fresh
 * image before the bulk writer runs, while ReglerdatenImportieren decodes values and then applies
 * the visibility records. Visibility is applied by walking the item list in a fixed order guided
 * by marker items. All methods share the image through the arrays inside the Reglerabbild value.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Ext = IXRIRIO.Trovis5578_2_TV4.Utility;

namespace IXRIRIO.RENVOTIXAnbindung_307
{
    /// <summary>
    /// Holds the packed marshalling layouts for the image and its visibility data, together with
    /// static decode and encode routines; apart from the lookup tables below it keeps no state
    /// between calls.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Visibility record for one PA group: a group flag, the number of parameters in use and
        /// one flag byte per parameter, up to 60. Pack = 1 places the int directly after the first
        /// byte with no padding, so the unmanaged layout is 1 + 4 + 60 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// Compared with 1 in VerriegelungenAuslesen; any other value counts as hidden.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of entries of aPAParameterSichtbar that VerriegelungenAuslesen walks; a count
            /// above 60 would index past the flag array.
            /// </summary>
            public int nParameterAnzahl;
            /// <summary>
            /// The constructor allocates the array at this SizeConst, so the inline array in the
            /// unmanaged layout is fully backed.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;
            /// <summary>
            /// Allocates the flag array, which new PAStruct() without arguments would leave null;
            /// the count argument is a byte, so it is limited to 0..255 before it is widened to
            /// int.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Visibility record for one FB entry inside a CO: an FB flag, the number of FB parameters
        /// and up to 30 per-parameter flags. A count of 0 makes VerriegelungenAuslesen walk the
        /// sub-items up to the FBPARAMETERENDE marker instead of a fixed count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]

        public struct FBStruct
        {
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;
            /// <summary>
            /// Sets both scalars and allocates the 30-byte flag array; all flags start at 0, which
            /// reads as hidden.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Visibility record for one CO: its own flag, the number of FB entries in use and an
        /// inline array of 48 FBStruct records, each marshalled with the packed layout above.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;
            /// <summary>
            /// Fills all 48 slots with constructed FBStruct values so that each one has its flag
            /// array allocated; default FBStruct elements would carry null arrays.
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
        /// Time-program visibility: a count and up to 10 flag bytes, one per directory item that
        /// VerriegelungenAuslesen finds after the PA section.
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
        /// Manual-mode visibility: an item count and up to 50 flag bytes; VerriegelungenAuslesen
        /// applies only the first nAnzahlItems - 1 of them.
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
        /// All visibility data of an image: up to 13 CO and 13 PA records with their in-use counts,
        /// followed by the time-program and manual-mode records, in this field order for the packed
        /// unmanaged layout.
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
            /// Builds every nested record through its argument constructor so that all inner arrays
            /// exist; the counts start at the given values and every flag at 0.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[13];
                for (int j = 0; j < 13; j++)
                {
                    astCOs[j] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[13];
                for (int jj = 0; jj < 13; jj++)
                {
                    astPAs[jj] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Two fixed byte arrays of 17 and 256 entries that travel with the image in the packed
        /// layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;
            /// <summary>
            /// Allocates both arrays at their SizeConst lengths.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[17];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// Complete controller image: the raw data-carrier bytes of Konstanten.cnGroesseDTAbbild
        /// length, then the visibility records and the globals. Being a struct, it is copied when
        /// passed to the methods below, but each copy refers to the same arrays, so writes into
        /// aDatentraegerabbild and the flag arrays reach the caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;
            /// <summary>
            /// Its byte argument is not read; calling it with any value allocates the image and all
            /// nested records, whereas new Reglerabbild() leaves every array null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }

        /// <summary>
        /// Uppercase hex digits indexed by a 4-bit value; the ByteArray decoding turns each byte
        /// into two of these characters, high nibble first.
        /// </summary>
        private static readonly char[] HEX_TABLE = {
            '0','1','2','3','4','5','6','7',
            '8','9','A','B','C','D','E','F'
        };

        /// <summary>
        /// Communication IDs for which ErrorFlagsFBParameterUeberpruefen clears the range-error and
        /// limit flags; all three also appear in aDoppelteSDCEintraegeMitAndererRange.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 0x0075, 0x0076, 0x0077 };

        /// <summary>
        /// Communication IDs shared by several tree items that carry different ranges. The bulk
        /// writer uses this list to choose which duplicate is written, and VerriegelungenAuslesen
        /// resets hidden PA items with these IDs to their defaults when they carry a range error.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 0x0005, 0x0009, 0x000A, 0x0016, 0x0017, 0x0018, 0x001C, 0x001D, 0x0027, 0x0028, 0x0075, 0x0076, 0x0077, 0x0081, 0x0085, 0x0086, 0x0090, 0x0091, 0x0C94, 0x0C95, 0x0CD0, 0x0CD1, 0x0CE5, 0x0CF1, 0x0D0C, 0x0D0D, 0x0D21, 0x0D29, 0x0D2C, 0x0D2D, 0x0D3F, 0x0D42, 0x0D43 };

        /// <summary>
        /// Communication IDs shared by several tree items with the same range; in Convert mode the
        /// bulk writer copies the chosen duplicate's value onto every item with that ID.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 0x000F, 0x0010, 0x0022, 0x0023, 0x0025, 0x0031, 0x0036, 0x0037, 0x0038, 0x003C, 0x0046, 0x004C, 0x0053, 0x0079, 0x008B, 0x008C, 0x0726, 0x0727, 0x0729, 0x072F, 0x0BE1, 0x0BE2, 0x0BEB, 0x0BEC, 0x0BED, 0x0C1B, 0x0C1C, 0x0C1D, 0x0C51, 0x0C52, 0x0CA9, 0x0CEE, 0x0D2A, 0x0D40 };

        /// <summary>
        /// Fills the item list from an image: values first, then visibility. The order matters
        /// because the visibility pass resets some hidden duplicate parameters to their defaults,
        /// which the value pass would otherwise overwrite with decoded image values. The value pass
        /// swallows its own per-item failures, while exceptions from the visibility pass propagate
        /// to the caller.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        //Reglerabbild generieren
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Builds a fresh image from the item list: every byte starts as 0xFF, three fixed
            // ranges are zeroed, the value of parameter 130 is placed at a position read from an
            // XML device table, and then all parameter values are encoded by
            // ParameterWerteInReglerabbildKopieren. Bytes that no later step writes keep 0xFF.
            int i = 0;

            // Initializize values to not known
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xff;
            }

            // Vorbelegung bekannter Bereiche
            for (i = 4; i <= 27; i++)
            {
                // The bounds are inclusive: 24 bytes at 4..27, 15 at 323..337 and 36 at 370..405;
                // the encoder run at the end may overwrite any of them.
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

            // Takes the first protocol table of the current main table from the first item's
            // database; the list must be non-empty and this table must exist.
            IBaseSdcTable turboDataSet = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string tempString1 = turboDataSet.getCommunicationParameterValue("DatabaseFilename");
            // Prefers the DatabaseFilename setting as given; otherwise appends .xml to
            // DatabaseFile, so a DatabaseFile of X gives X.xml.
            string databaseFileName = tempString1 != null ? tempString1 : turboDataSet.getCommunicationParameterValue("DatabaseFile") + ".xml";

            string tempString2 = turboDataSet.getCommunicationParameterValue("Topic");
            // A missing Topic becomes the empty string, which then matches only a Geraeteliste
            // whose Topic element has empty text.
            string databaseTopic = tempString2 != null ? tempString2 : string.Empty;

            XmlDocument xmlDocument = new XmlDocument();
            // The file is looked up in the parent folder of the module directory, joined with
            // backslash separators.
            xmlDocument.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + databaseFileName);
            XmlElement root = xmlDocument.DocumentElement;
            // Finds the first Geraeteliste anywhere below the root whose Topic child equals the
            // topic, then its Tabelle child; if either is absent, SelectSingleNode returns null
            // and the chained call throws.
            XmlNode node = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", databaseTopic)).SelectSingleNode(@"./Tabelle");
            // The Tabelle text is used as an element name: with Tabelle text T the query becomes
            // descendant::T[ID='130'], and that element's Position child gives the byte offset of
            // the restart record. int.Parse throws if Position is not an integer.
            int startOfRestartRecord = int.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='{1}']", node.InnerXml, "130")).SelectSingleNode(@"./Position").InnerXml);

            // Writes parameter 130 as an unsigned 16-bit value in the machine's byte order, low
            // byte first on little-endian hosts; Convert.ToUInt16 throws for values below 0 or
            // above 65535. It follows the fill loops so that they cannot overwrite it.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue)), 0, Regler.aDatentraegerabbild, startOfRestartRecord, 2);

            // Encoding runs last so that parameter values replace the 0xFF and zero presets at
            // their positions; it throws after its loop if any item failed.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes each parameter's bytes from the image into its Value string. The communication
        /// ID comes from the item's communicationItem, or in Convert mode from the conversion map
        /// stored in the AppDomain; the SPP entry for that ID supplies position, type and subtype.
        /// Any exception for one item is swallowed, so that item keeps its previous value and the
        /// loop moves on.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int iCommIDtoUse = -1;

            // The first item's database must be a CBaseDatabase; otherwise db is null and the
            // protocol check below throws before any item is read.
            var db = a_data[0].database as CBaseDatabase;
            Dictionary<int, string> cDictionary = null;

            // Without a current protocol (index -1) nothing is decoded and all item values stay
            // unchanged.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            IDictionary<int, IBaseParameter> dictCurrParams = db.versionTableInternal.currentParameterTable.parameters;
            TTV4Action action = (db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

            // Only Convert mode uses the AppDomain entry convertParameters, a map from parameter
            // id to communication ID text; if that entry is absent or of another type, the as cast
            // yields null and items without their own communication item are skipped.
            if (dictCurrParams != null
                && action == TTV4Action.Convert)
            {
                // overtake to-be-copied data from global cdatastore
                cDictionary = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if ((a_data[i] as IBaseParameter) != null)
                    {
                        int parameterId = (a_data[i] as IBaseParameter).id;
                        // Recomputed for every item, so a value from the previous item never
                        // carries over; an item without communicationItem starts at -1.
                        iCommIDtoUse = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;

                        if (iCommIDtoUse == -1)
                        {
                            // Falls back to the conversion map only when the item has no own
                            // communication ID; for example an item with id 40 and a map entry 40
                            // to "123" is decoded from SPP entry 123.
                            if ((cDictionary != null) && (cDictionary.ContainsKey(parameterId)) && (cDictionary[parameterId] != null))
                            {
                                iCommIDtoUse = Convert.ToInt32(cDictionary[parameterId]);
                            }
                        }

                        if (iCommIDtoUse != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stTreeItem;

                            if (iCommIDtoUse != -1)
                            {
                                // The numeric ID is resolved through the utility helper against
                                // the same SPP table.
                                stTreeItem = Ext.GetXMLData(iCommIDtoUse, dbSPPTabelle);
                            }
                            else
                            {
                                stTreeItem = GetXMLData(a_data[i], dbSPPTabelle);
                            }

                            // strType holds the numeric DataType value as text; a non-numeric type
                            // string throws and the item is skipped.
                            DataType nDataType = (DataType)int.Parse(stTreeItem.strType);
                            int nStringLength = 0;
                            int nSubType = 0;
                            int nBitmask = 0;
                            int nKommaPos = 0;
                            int nTempValue = 0;
                            double dTempValue = 0;
                            int nFinalApply = 99999;

                            // An empty subtype leaves length, bit and second position at their
                            // defaults, so Text or ByteArray entries without a subtype decode as
                            // an empty string.
                            if (stTreeItem.strSubType != "")
                            {
                                if (nDataType == DataType.Text || nDataType == DataType.ByteArray)
                                {
                                    nStringLength = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDataType == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nStringLength = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDataType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // ErrMsgCodeFrom2Reg subtypes have the form bit,position: for
                                    // "9,120" the bit is 9, the mask 0x200 and the second register
                                    // starts at byte 120. Without a comma IndexOf returns -1, and
                                    // Substring(0, -1) throws.
                                    nKommaPos = stTreeItem.strSubType.IndexOf(',');
                                    nFinalApply = int.Parse(stTreeItem.strSubType.Substring(nKommaPos + 1));
                                    nSubType = int.Parse(stTreeItem.strSubType.Substring(0, nKommaPos));
                                    nBitmask = 1 << nSubType;
                                }
                                else
                                {
                                    // For the remaining types the subtype is a bit number; bit 10
                                    // gives the mask 0x400.
                                    nSubType = int.Parse(stTreeItem.strSubType);
                                    nBitmask = 1 << nSubType;
                                }
                            }
                            int nWert = 0;
                            switch (nDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Byte and ByteNoOffset both show the raw byte in decimal;
                                    // neither applies an offset.
                                    a_data[i].Value = Regler.aDatentraegerabbild[stTreeItem.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // Reads a 16-bit word at nPos with BitConverter, so bit
                                    // numbers 8 to 15 address the byte at nPos + 1 on
                                    // little-endian hosts. Example: bytes 0x12, 0x04 and bit 10
                                    // give (0x0412 & 0x400) >> 10 = 1. The word read needs nPos +
                                    // 1 inside the image even for bits 0 to 7.
                                    nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nBitmask) >> nSubType;
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        nWert = 0;
                                        int nRangeError = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nBitmask) >> nSubType;
                                        // The same bit is read in the word at nFinalApply; when it
                                        // is 0 the result is 2 regardless of the first register,
                                        // otherwise it is the bit from nPos, 0 or 1.
                                        if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nFinalApply) & nBitmask) >> nSubType) == 0)
                                        {
                                            nWert = 2;
                                        }
                                        else
                                        {
                                            nWert = nRangeError;
                                        }
                                        a_data[i].Value = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        // Length 1 selects the low seven bits; any other length
                                        // selects only the top bit, giving 0 or 128. Example: byte
                                        // 0x85 reads as 5 with length 1 and as 128 otherwise.
                                        if (nStringLength == 1)
                                        {
                                            a_data[i].Value = (Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x7f).ToString();
                                        }
                                        else
                                        {
                                            a_data[i].Value = (Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x80).ToString();
                                        }
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        // Both 16-bit types decode unsigned, 0 to 65535; bytes
                                        // 0x34, 0x12 give 4660 on a little-endian host.
                                        nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                        a_data[i].Value = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        nWert = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                        // Bytes 0..234 map to -30..204 by subtracting 30; bytes
                                        // 235..255 map to -50..-30 by subtracting 285. Example: 10
                                        // gives -20 and 240 gives -45.
                                        nWert = (0 <= nWert) && (nWert <= 234) ? (nWert - 30) : (nWert - 285);
                                        a_data[i].Value = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        // Stored in half units: byte 41 shows as 20.5. The text
                                        // uses the current culture's decimal separator.
                                        dTempValue = ((double)Regler.aDatentraegerabbild[stTreeItem.nPos]) / 2;
                                        a_data[i].Value = dTempValue.ToString();
                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                        string hh = "";
                                        // The high byte is the month and the low byte the day;
                                        // SetDayOfYear turns them into a day number of the current
                                        // year, so 0x0302 gives 61, or 62 in a leap year.
                                        SetDayOfYear((nWert >> 8) & 0xff, nWert & 0xff, ref hh);
                                        a_data[i].Value = hh;
                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        // Reads exactly nStringLength ASCII bytes and trims NUL
                                        // characters from both ends, so a shorter text padded with
                                        // zeros shows without them.
                                        string strOutput = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stTreeItem.nPos, nStringLength).Trim('\0');
                                        a_data[i].Value = strOutput;
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        var hex = new StringBuilder(nStringLength * 2);

                                        for (int k = 0; k < nStringLength; k++)
                                        {
                                            // Each byte becomes two uppercase hex digits, high
                                            // nibble first: bytes 0xA1, 0x0B give "A10B".
                                            byte diditnow = Regler.aDatentraegerabbild[k + stTreeItem.nPos];
                                            hex.Append(HEX_TABLE[diditnow >> 4]);
                                            hex.Append(HEX_TABLE[diditnow & 0xF]);
                                        }

                                        a_data[i].Value = hex.ToString();

                                        break;
                                    }
                                // Unknown types leave the item value untouched.
                                default:
                                    {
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

        //Descrambling von Parameterwerten
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes every parameter that has a communication ID into the image at the position
            // and type from the SPP table. When several items share one ID, only one of them is
            // written, chosen by the duplicate rules below, and the ID is recorded so later items
            // with it are skipped. A failure on one item does not stop the loop; the first
            // exception is kept and rethrown, wrapped, after all items were tried.
            ITreeItem paramToBeCopied;
            int i;

            // The operating mode must be present in the first item's database; its action steers
            // the duplicate rules and the parameter 6 split below.
            IOperatingMode iom = a_data[0].database.getAdditionalValue("OperatingMode") as IOperatingMode;
            int iLevel = iom.getUserLevel();
            TTV4Action iAction = iom.getAction();

            // Communication IDs already written through a duplicate group; IDs carried by a single
            // item are not recorded.
            List<int> parametersProcessed = new List<int>();
            // Holds only the first failure so that the remaining items are still encoded before
            // the method throws.
            Exception ersterFehler = null;

            for (i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Items that are not parameters, or have no communication ID, are not encoded;
                    // their positions keep whatever the image already holds.
                    if (a_data[i] as IBaseParameter != null && !string.IsNullOrEmpty(a_data[i].communicationItem))
                    {
                        DB_ENTRY stTreeItem = new DB_ENTRY();

                        // An ID missing from the table makes the lookup throw
                        // KeyNotFoundException, which is recorded as the first error if none came
                        // before.
                        stTreeItem = GetXMLData(a_data[i], dbSPPTabelle);

                        int nCommItem = int.Parse(a_data[i].communicationItem);

                        // Skips items whose ID group was already written by an earlier item of the
                        // same group.
                        if (parametersProcessed.Contains(nCommItem))
                        {
                            continue;
                        }

                        DataType nDataType = (DataType)int.Parse(stTreeItem.strType);
                        int nStringLength = 0;
                        int nSubType = 0;
                        int nBitmask = 0;
                        int nKommaPos = 0;
                        int nTempValue = 0;
                        int nFinalApply = 99999;


                        // Subtype parsing mirrors the reader: a length for Text, ByteArray and
                        // ByteWMZ1ModeOrTariff, a bit and second position for ErrMsgCodeFrom2Reg,
                        // a bit number otherwise.
                        if (stTreeItem.strSubType != "")
                        {
                            if (nDataType == DataType.Text || nDataType == DataType.ByteArray)
                            {
                                nStringLength = int.Parse(stTreeItem.strSubType);
                            }
                            else if (nDataType == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nStringLength = int.Parse(stTreeItem.strSubType);
                            }
                            else if (nDataType == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nKommaPos = stTreeItem.strSubType.IndexOf(',');
                                nFinalApply = int.Parse(stTreeItem.strSubType.Substring(nKommaPos + 1));
                                nSubType = int.Parse(stTreeItem.strSubType.Substring(0, nKommaPos));
                                nBitmask = 1 << nSubType;
                            }
                            else
                            {
                                nSubType = int.Parse(stTreeItem.strSubType);
                                nBitmask = 1 << nSubType;
                            }
                        }

                        bool isProcessedRange = true;

                        // Defaults to the current item; the group rules below may replace it with
                        // another item sharing the ID, whose value is then written to the shared
                        // position.
                        paramToBeCopied = a_data[i];

                        {
                            // Collects all parameter items whose communication ID text equals this
                            // one, the current item included; the query is deferred and runs again
                            // at each Count or First call, so flag changes made in between are
                            // seen.
                            var nCorresidingParams = a_data.Where(c => c is IBaseParameter && c.communicationItem == a_data[i].communicationItem);
                            nCorresidingParams = nCorresidingParams.Distinct();

                            // Only groups of two or more enter the duplicate rules, and only they
                            // are recorded in parametersProcessed.
                            if (nCorresidingParams.Count() > 1)
                            {
                                int nCnt = nCorresidingParams.Count();
                                if (aDoppelteSDCEintraegeMitAndererRange.Contains(nCommItem))
                                {
                                    // Items with none of the range-error, lower-limit or
                                    // upper-limit flags set.
                                    var visibleParams = nCorresidingParams.Where(x =>
                                        (x.parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) == 0);

                                    // Keeps the items whose hide flag is clear.
                                    var readOnlyParams = nCorresidingParams.Where(x =>
                                        (x.parameterFlags & TParameterFlags.FlagHide) == 0);

                                    // Im Konfigurierungsmodus wird der erste bzw. Readonly gefundene Parameter übernommen.
                                    if (iAction == TTV4Action.Convert || iAction == TTV4Action.ImportExport)
                                    {
                                        // Alle Parameter sind in Verwendung
                                        if (visibleParams.Count() == nCorresidingParams.Count())
                                        {
                                            // With no flagged item, the first unhidden item wins,
                                            // else the first of the group. Example: a hidden item
                                            // A followed by an unhidden item B gives B.
                                            paramToBeCopied = (readOnlyParams.Count() != 0) ? readOnlyParams.First() : nCorresidingParams.First();
                                        }
                                        else    /* einer der Parameter ist nicht in Verwendung 
                                                 * Dann hole ersten sichtbaren Parameter. Setze alle Parameter als in Verwendung und übernimm Sichbarkeit.
                                                 * Der Wert des Parameter welcher nicht in Verwendung ist, wird auf default zurück gesetzt.
                                                 */
                                        {
                                            try
                                            {
                                                // If every item is flagged, First throws, the empty
                                                // catch keeps paramToBeCopied at the current item,
                                                // and that item is still written.
                                                paramToBeCopied = visibleParams.First();
                                            }
                                            catch { }   // Kann vorkommen, wenn kein Parameter in Verwendung ist

                                            foreach (ITreeItem itmObj in nCorresidingParams)
                                            {
                                                IBaseParameter aParam = itmObj as IBaseParameter;

                                                // Each flagged item gets its default value and loses
                                                // the three flags before the write; if the fallback
                                                // item from above is flagged, it too is reset first,
                                                // so its default value is what reaches the image.
                                                if ((aParam.parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                                {
                                                    // Wert auf Default zurück setzen
                                                    aParam.Value = aParam.defaultValue;
                                                    // Sperrflags entfernen
                                                    aParam.parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Outside Convert and ImportExport the first item of the
                                        // group is written without looking at any flags.
                                        paramToBeCopied = nCorresidingParams.First();
                                    }

                                    parametersProcessed.Add(nCommItem);
                                }
                                // if parameterwert correnspondieren
                                else if (aDoppelteSDCEintraegeOhneAndererRange.Contains(nCommItem))
                                {
                                    var readOnlyParams = nCorresidingParams.Where(x =>
                                        (x.parameterFlags & TParameterFlags.FlagHide) == 0);

                                    // Im Konfigurierungsmodus wird der erste bzw. Readonly gefundene Parameter übernommen.
                                    if (iAction == TTV4Action.Convert)
                                    {
                                        // In Convert mode the first unhidden item, else the first
                                        // item, supplies the value, and that value is copied onto
                                        // every item of the group so the tree agrees with the
                                        // image.
                                        paramToBeCopied = (readOnlyParams.Count() != 0) ? readOnlyParams.First() : nCorresidingParams.First();
                                        foreach (ITreeItem iBItem in nCorresidingParams)
                                        {
                                            iBItem.Value = paramToBeCopied.Value;
                                        }
                                    }
                                    else
                                    {
                                        paramToBeCopied = nCorresidingParams.First();
                                    }

                                    parametersProcessed.Add(nCommItem);
                                }
                                else /* if no corresponding params shown from here */
                                {
                                    // IDs in neither list still write the group's first item once.
                                    paramToBeCopied = nCorresidingParams.First();
                                    parametersProcessed.Add(nCommItem);
                                }
                            }
                        }

                        // Stays 0 when the byte conversion below overflows, so an out-of-range
                        // byte value that is not split writes 0.
                        Byte btmpwert = 0;

                        if (isProcessedRange)
                        {

                            switch (nDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                {
                                    try
                                    {
                                        // Convert.ToByte throws OverflowException for values below
                                        // 0 or above 255, which leads into the handler below.
                                        btmpwert = Convert.ToByte((paramToBeCopied as IBaseParameter).intValue);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = btmpwert;
                                    }
                                    catch (System.OverflowException)
                                    {
                                        // Only in origin mode may parameter 6 exceed a byte. The
                                        // part above bit 8 (or above bit 12 from 4096 on) goes to
                                        // parameter 9, and the low bits stay here. Example: 0x345
                                        // gives 0x45 here and 3 for parameter 9.
                                        if (iAction == TTV4Action.LoadFile && (paramToBeCopied as IBaseParameter).id == 6 && (paramToBeCopied as IBaseParameter).intValue > 0xff)
                                        {
                                            int iHelpValue = 0;
                                            if ((paramToBeCopied as IBaseParameter).intValue >= 4096)
                                            {
                                                btmpwert = Convert.ToByte((paramToBeCopied as IBaseParameter).intValue & 0xff);
                                                // From 4096 on, the part given to parameter 9 starts
                                                // at bit 12: 0x1234 stores 0x34 here and gives 1 to
                                                // parameter 9.
                                                iHelpValue = ((paramToBeCopied as IBaseParameter).intValue & ~0xfff) >> 12;
                                            }
                                            else
                                            {
                                                btmpwert = Convert.ToByte((paramToBeCopied as IBaseParameter).intValue & 0xff);
                                                iHelpValue = ((paramToBeCopied as IBaseParameter).intValue & ~0xff) >> 8;
                                            }
                                            // Looks for parameter id 9 anywhere in the list and
                                            // sets the first match; if none exists only the low
                                            // byte is written here.
                                            var helpParams = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 9);
                                            if (helpParams.Count() > 0)
                                            {
                                                helpParams.First().intValue = iHelpValue;
                                            }
                                        }

                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = btmpwert;
                                    }
                                }
                                break;

                                case DataType.BitsInByte:
                                    {
                                        // Bits above 7 are written into the 16-bit word at nPos
                                        // and nPos + 1, assembled low byte first; bits 0 to 7
                                        // touch only the byte at nPos. Example: bit 9, bytes 0x00,
                                        // 0x00 and value 1 give the word 0x0200, written back as
                                        // 0x00, 0x02.
                                        if (nSubType > 7)
                                        {
                                            int nWordWert = 0;
                                            btmpwert = Convert.ToByte((paramToBeCopied as IBaseParameter).intValue);

                                            nWordWert = Regler.aDatentraegerabbild[stTreeItem.nPos + 0];
                                            nWordWert += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;

                                            // Bitmaske (nBitmask) löschen
                                            nWordWert &= ~nBitmask;
                                            // Wort ergänzen
                                            nWordWert |= (btmpwert << nSubType);
                                            // Wort zurückschreiben
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte) nWordWert;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (Byte) (nWordWert >> 8);
                                        }
                                        else
                                        {
                                            // Clears the bit before ORing in the shifted value, so
                                            // writing 0 resets a bit that was 1.
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte) (Regler.aDatentraegerabbild[stTreeItem.nPos + 0] & ~nBitmask);
                                            btmpwert = Convert.ToByte((paramToBeCopied as IBaseParameter).intValue);
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte) (Regler.aDatentraegerabbild[stTreeItem.nPos + 0] | btmpwert << nSubType);
                                        }
                                    }
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        int icbyte1 = 0, icbyte2 = 0;
                                        // Maps the three RangeError_Values codes to a pair of bits
                                        // for the two registers; any other value leaves both bits
                                        // 0, as for RB_NOT_SELECTABLE. Each comparison calls
                                        // Convert.ToByte again, which throws for values outside
                                        // 0..255.
                                        if (Convert.ToByte((paramToBeCopied as IBaseParameter).intValue) == (int)RangeError_Values.RB_NOT_SELECTABLE)
                                        {
                                            icbyte1 = 0;
                                            icbyte2 = 0;
                                        }
                                        if (Convert.ToByte((paramToBeCopied as IBaseParameter).intValue) == (int)RangeError_Values.RB_SELECTABLE_UNSEL)
                                        {
                                            icbyte1 = (int)RangeError_Values.RB_SELECTABLE;
                                            icbyte2 = (int)RangeError_Values.RB_SELECTABLE;
                                        }
                                        if (Convert.ToByte((paramToBeCopied as IBaseParameter).intValue) == (int)RangeError_Values.RB_SELECTABLE_SEL)
                                        {
                                            icbyte1 = 0;
                                            icbyte2 = (int)RangeError_Values.RB_SELECTABLE;
                                        }
                                        // The same bit position is cleared and set in both words,
                                        // at nPos and at nFinalApply, each with its own value from
                                        // the mapping above.
                                        if (nSubType > 7)
                                        {
                                            int nTempValue1 = 0;
                                            int nTempValue2 = 0;

                                            nTempValue1 = Regler.aDatentraegerabbild[stTreeItem.nPos + 0];
                                            nTempValue1 += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;
                                            nTempValue2 = Regler.aDatentraegerabbild[nFinalApply];
                                            nTempValue2 += Regler.aDatentraegerabbild[nFinalApply + 1] << 8;

                                            nTempValue1 &= ~nBitmask;
                                            nTempValue2 &= ~nBitmask;

                                            nTempValue1 |= (icbyte1 << nSubType);
                                            nTempValue2 |= (icbyte2 << nSubType);

                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte)nTempValue1;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (Byte)(nTempValue1 >> 8);
                                            Regler.aDatentraegerabbild[nFinalApply + 0] = (Byte)nTempValue2;
                                            Regler.aDatentraegerabbild[nFinalApply + 1] = (Byte)(nTempValue2 >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] & ~nBitmask);
                                            Regler.aDatentraegerabbild[nFinalApply] = (Byte)(Regler.aDatentraegerabbild[nFinalApply] & ~nBitmask);
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] | icbyte1 << nSubType);
                                            Regler.aDatentraegerabbild[nFinalApply] = (Byte)(Regler.aDatentraegerabbild[nFinalApply] | icbyte2 << nSubType);
                                        }
                                    }
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Length 1 keeps the top bit and ORs the value into the rest;
                                    // otherwise the low seven bits are kept and the value, 0 or
                                    // 128 as the reader gives it, is ORed on top. Example: byte
                                    // 0x05 written with 128 becomes 0x85.
                                    if (nStringLength == 1)
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] | Convert.ToByte((paramToBeCopied as IBaseParameter).intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x7f);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] | Convert.ToByte((paramToBeCopied as IBaseParameter).intValue));
                                    }

                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        // Convert.ToUInt16 rejects values outside 0..65535; the
                                        // result is widened to int and only the first two of its
                                        // four bytes are copied, which are the low bytes on a
                                        // little-endian host.
                                        nTempValue = Convert.ToUInt16((paramToBeCopied as IBaseParameter).intValue);
                                        Array.Copy(BitConverter.GetBytes(nTempValue), 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                    }
                                    break;

                                case DataType.ByteTemp:
                                    {
                                        int nValue = Convert.ToInt16((paramToBeCopied as IBaseParameter).intValue);
                                        // Inverse of the reader's mapping: -30..204 add 30 and
                                        // anything else adds 285, so -45 becomes 240.
                                        // Convert.ToByte throws when the result leaves 0..255, for
                                        // example 205 maps to 490.
                                        nTempValue = (-30 <= nValue) && (nValue <= 204) ? (nValue + 30) : (nValue + 285);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nTempValue);
                                    }
                                    break;

                                case DataType.ByteRoomRef:
                                    {
                                        // Doubles the value and truncates toward zero: 20.7
                                        // becomes 41, which reads back as 20.5.
                                        nTempValue = (int)(((paramToBeCopied as IBaseParameter).doubleValue) * 2);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nTempValue);
                                    }
                                    break;

                                case DataType.DayOfYear:
                                    {
                                        // GetDate turns a day-of-year number into month * 256 +
                                        // day; only its two low bytes are copied, day first on a
                                        // little-endian host.
                                        nTempValue = GetDate((paramToBeCopied as IBaseParameter).Value);
                                        Array.Copy(BitConverter.GetBytes(nTempValue), 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                    }
                                    break;

                                case DataType.Text:
                                    {
                                        // Non-ASCII characters become '?' under Encoding.ASCII.
                                        // The field is always nStringLength bytes: shorter text is
                                        // padded with zeros and longer text is cut.
                                        byte[] hexValue = Encoding.ASCII.GetBytes((paramToBeCopied as IBaseParameter).Value);
                                        for (int j = 0; j < nStringLength; j++)
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + j] = (j < hexValue.Length) ? hexValue[j] : (byte)0;
                                        }
                                    }
                                    break;

                                case DataType.ByteArray:
                                    {
                                        // The hex text is padded on the right with '0' up to two
                                        // digits per byte, then parsed pair by pair: "A1B" with
                                        // length 2 gives 0xA1, 0xB0. Characters beyond the field
                                        // are ignored, and a pair that is not hex throws.
                                        int nLenHex = (paramToBeCopied as IBaseParameter).Value.Length;

                                        string nHex = (paramToBeCopied as IBaseParameter).Value;

                                        for (int k = nLenHex; k < nStringLength * 2; k = k + 1)
                                        {
                                            nHex = nHex + "0";
                                        }

                                        for (int k = 0; k < nStringLength; k = k + 1)
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + k] = Convert.ToByte(nHex.Substring(k * 2, 2), 16);
                                        }

                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the first failure is kept; later ones are dropped.
                    if (ersterFehler == null)
                        ersterFehler = ex;
                }
            }
            // The wrapped exception is thrown only after the loop, so every item that could be
            // encoded is in the image by then.
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }

        /// <summary>
        /// Encodes a single item with the same position, type and subtype rules as the bulk writer,
        /// but without duplicate resolution and without the parameter 6 split. It reads intValue,
        /// doubleValue and Value from the item itself; any failure, such as a missing table entry
        /// or an out-of-range value, is swallowed and leaves the bytes as far as they were written.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stTreeItem = new DB_ENTRY();

                    stTreeItem = GetXMLData(a_data, dbSPPTabelle);

                    int nCommItem = int.Parse(a_data.communicationItem);

                    DataType nDataType = (DataType)int.Parse(stTreeItem.strType);
                    int nStringLength = 0;
                    int nSubType = 0;
                    int nBitmask = 0;
                    int nKommaPos = 0;
                    int nTempValue = 0;
                    int nFinalApply = 99999;

                    if (stTreeItem.strSubType != "")
                    {
                        if (nDataType == DataType.Text || nDataType == DataType.ByteArray)
                        {
                            nStringLength = int.Parse(stTreeItem.strSubType);
                        }
                        else if (nDataType == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nStringLength = int.Parse(stTreeItem.strSubType);
                        }
                        else if (nDataType == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nKommaPos = stTreeItem.strSubType.IndexOf(',');
                            nFinalApply = int.Parse(stTreeItem.strSubType.Substring(nKommaPos + 1));
                            nSubType = int.Parse(stTreeItem.strSubType.Substring(0, nKommaPos));
                            nBitmask = 1 << nSubType;
                        }
                        else
                        {
                            nSubType = int.Parse(stTreeItem.strSubType);
                            nBitmask = 1 << nSubType;
                        }
                    }

                    bool isProcessedRange = true;

                    if (isProcessedRange)
                    {
                        Byte btmpwert = 0;

                        switch (nDataType)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                            {
                                // An overflow here leaves the switch through the exception and
                                // nothing is written for this item.
                                btmpwert = Convert.ToByte((a_data as ITreeItem).intValue);
                                Regler.aDatentraegerabbild[stTreeItem.nPos] = btmpwert;
                            }

                            break;

                            case DataType.BitsInByte:
                                {
                                    // Same word-or-byte split as the bulk writer: bits 8 to 15 go
                                    // through the 16-bit word at nPos.
                                    if (nSubType > 7)
                                    {
                                        int nWordWert = 0;
                                        btmpwert = Convert.ToByte((a_data as ITreeItem).intValue);
                                        nWordWert = Regler.aDatentraegerabbild[stTreeItem.nPos + 0];
                                        nWordWert += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;
                                        // Bitmaske (nBitmask) löschen
                                        nWordWert &= ~nBitmask;
                                        // Wort ergänzen
                                        nWordWert |= (btmpwert << nSubType);
                                        // Wort zurückschreiben
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte)nWordWert;
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (Byte)(nWordWert >> 8);
                                    }
                                    else
                                    {
                                        // The bit is cleared before Convert.ToByte runs, so an
                                        // out-of-range value leaves the bit cleared.
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos + 0] & ~nBitmask);
                                        btmpwert = Convert.ToByte((a_data as ITreeItem).intValue);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos + 0] | btmpwert << nSubType);
                                    }
                                }

                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    int icbyte1 = 0, icbyte2 = 0;

                                    // Same three-way mapping to register bits as the bulk writer;
                                    // unmatched values leave both bits 0.
                                    if (Convert.ToByte((a_data as ITreeItem).intValue) == (int)RangeError_Values.RB_NOT_SELECTABLE)
                                    {
                                        icbyte1 = 0;
                                        icbyte2 = 0;
                                    }
                                    if (Convert.ToByte((a_data as ITreeItem).intValue) == (int)RangeError_Values.RB_SELECTABLE_UNSEL)
                                    {
                                        icbyte1 = (int)RangeError_Values.RB_SELECTABLE;
                                        icbyte2 = (int)RangeError_Values.RB_SELECTABLE;
                                    }
                                    if (Convert.ToByte((a_data as ITreeItem).intValue) == (int)RangeError_Values.RB_SELECTABLE_SEL)
                                    {
                                        icbyte1 = 0;
                                        icbyte2 = (int)RangeError_Values.RB_SELECTABLE;
                                    }

                                    // Both registers get the bit at the same position; nFinalApply
                                    // comes from the subtype text.
                                    if (nSubType > 7)
                                    {
                                        int nTempValue1 = 0;
                                        int nTempValue2 = 0;

                                        nTempValue1 = Regler.aDatentraegerabbild[stTreeItem.nPos + 0];
                                        nTempValue1 += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;
                                        nTempValue2 = Regler.aDatentraegerabbild[nFinalApply];
                                        nTempValue2 += Regler.aDatentraegerabbild[nFinalApply + 1] << 8;

                                        nTempValue1 &= ~nBitmask;
                                        nTempValue2 &= ~nBitmask;

                                        nTempValue1 |= (icbyte1 << nSubType);
                                        nTempValue2 |= (icbyte2 << nSubType);

                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 0] = (Byte)nTempValue1;
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (Byte)(nTempValue1 >> 8);
                                        Regler.aDatentraegerabbild[nFinalApply + 0] = (Byte)nTempValue2;
                                        Regler.aDatentraegerabbild[nFinalApply + 1] = (Byte)(nTempValue2 >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] & ~nBitmask);
                                        Regler.aDatentraegerabbild[nFinalApply] = (Byte)(Regler.aDatentraegerabbild[nFinalApply] & ~nBitmask);

                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] | icbyte1 << nSubType);
                                        Regler.aDatentraegerabbild[nFinalApply] = (Byte)(Regler.aDatentraegerabbild[nFinalApply] | icbyte2 << nSubType);
                                    }
                                }
                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                // Length 1 writes the low seven bits and other lengths the top
                                // bit, keeping the other part of the byte.
                                if (nStringLength == 1)
                                {
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] | Convert.ToByte((a_data as ITreeItem).intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x7f);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = (Byte)(Regler.aDatentraegerabbild[stTreeItem.nPos] | Convert.ToByte((a_data as ITreeItem).intValue));
                                }

                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                {
                                    // Values outside 0..65535 throw before any byte is copied.
                                    nTempValue = Convert.ToUInt16((a_data as ITreeItem).intValue);
                                    Array.Copy(BitConverter.GetBytes(nTempValue), 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                }

                                break;

                            case DataType.ByteTemp:
                                {
                                    int nValue = Convert.ToInt16((a_data as ITreeItem).intValue);
                                    // Same temperature offset as the bulk writer: 20 becomes 50
                                    // and -40 becomes 245.
                                    nTempValue = (-30 <= nValue) && (nValue <= 204) ? (nValue + 30) : (nValue + 285);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nTempValue);
                                }

                                break;

                            case DataType.ByteRoomRef:
                                {
                                    // Truncates twice the value: 21.5 becomes 43.
                                    nTempValue = (int)(((a_data as ITreeItem).doubleValue) * 2);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nTempValue);
                                }

                                break;

                            case DataType.DayOfYear:
                                {
                                    // GetDate expects a day number as text; 61 becomes 0x0302 in a
                                    // common year.
                                    nTempValue = GetDate((a_data as ITreeItem).Value);
                                    Array.Copy(BitConverter.GetBytes(nTempValue), 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                }

                                break;

                            case DataType.Text:
                                {
                                    // Pads or cuts to exactly nStringLength bytes, as the bulk
                                    // writer does.
                                    byte[] hexValue = Encoding.ASCII.GetBytes((a_data as ITreeItem).Value);
                                    for (int j = 0; j < nStringLength; j++)
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + j] = (j < hexValue.Length) ? hexValue[j] : (byte)0;
                                    }
                                }

                                break;

                            case DataType.ByteArray:
                                {
                                    // Pads the hex text with '0' to two digits per byte before
                                    // parsing the pairs.
                                    int nLenHex = (a_data as ITreeItem).Value.Length;
                                    string nHex = (a_data as ITreeItem).Value;

                                    for (int k = nLenHex; k < nStringLength * 2; k = k + 1)
                                    {
                                        nHex = nHex + "0";
                                    }

                                    for (int k = 0; k < nStringLength; k = k + 1)
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + k] = Convert.ToByte(nHex.Substring(k * 2, 2), 16);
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

        /// <summary>
        /// Resolves an item's SPP entry by its communication ID text. A non-numeric ID throws
        /// FormatException and an ID absent from the table throws KeyNotFoundException; both reach
        /// the caller unchanged.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                int commItem = Convert.ToInt32(stTreeItem.communicationItem);

                return dbSPPTabelle[commItem];
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns a month and day into a day-of-year number of the current year, returned through
        /// strDatex; the int result is always 0. Example: month 3, day 2 sums January and February,
        /// 31 + 28, plus 2, giving 61, or 62 in a leap year. Month 0 or 1 gives the day itself. A
        /// month of 14 or more makes DaysInMonth throw; the catch swallows it and strDatex keeps
        /// its incoming text.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                int nTempday = 1;
                int nTempvalue = 0;
                for (; nTempday < nMonth; nTempday++)
                {
                    // Months are counted in the current year, so results past February differ
                    // between leap and common years.
                    nTempvalue = nTempvalue + DateTime.DaysInMonth(DateTime.Now.Year, nTempday);
                }
                nTempvalue = nTempvalue + nDay;
                strDatex = nTempvalue.ToString();
            }
            catch (System.Exception)
            {
            }

            // Writes to the trace listeners whether or not the calculation succeeded.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: walks the current year's months until the running total reaches
        /// the day number, then returns month * 256 + day of month. Example: 61 passes January (31)
        /// and February (59), stops in March at 90, and gives day 61 - 59 = 2, so 3 * 256 + 2 =
        /// 770. Zero or negative numbers stop in January with day 0 or less; numbers beyond the
        /// year's length push the month past 12, where DaysInMonth throws. Non-numeric text throws
        /// in Convert.ToInt32.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int iMonat = 1;
            int iTag = 0;
            int iDaysOfMonth = 0;
            int number = Convert.ToInt32(strDatum);

            do
            {
                iDaysOfMonth += DateTime.DaysInMonth(DateTime.Now.Year, iMonat);
                if (iDaysOfMonth >= number)
                {
                    break;
                }
                iMonat++;
            }
            while (true);
            iDaysOfMonth -= DateTime.DaysInMonth(DateTime.Now.Year, iMonat);
            iTag = number - iDaysOfMonth;

            return (iMonat * 256) + iTag;
        }


        /// <summary>
        /// Auswerten der Daten für die Sichtbarkeit und die SPP-Freigabe 
        /// </summary>
        /// <param name="a_data">Parameterliste</param>
        /// <param name="Regler">Puffer des SPP</param>
        ///
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Applies the visibility records to the item list by position, not by ID: after the
            // STARTREGLERABBILD marker it expects for each CO a directory item, an item named with
            // the CO's numeric communication ID and then the FB items with their sub-parameters,
            // followed by the PA groups, the time-program directories, the manual-mode items after
            // HANDBETRIEBANFANG and a switch block after ANFANGWMZCONVERSION. A list that deviates
            // from this order gets flags on the wrong items or runs past its end.
            int nActiveData = 0;
            int nComPos = 0;
            int nCommID = 0;
            int nSubPos = 0;
            int nFBParamPos = 0;

            // First parameter with id 20802, or null when there is none; its value 1 unhides the
            // eight special sub-items handled further down.
            ITreeItem paramCO24003 = Array.Find(a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 20802).ToArray(), e => true);

            // A copy of the visibility record whose arrays are shared with Regler; it is only read
            // here.
            Verriegelungen verri = Regler.stSichtbarkeit;
            // zur RestartRecord-Position als Startpunkt springen
            while (a_data[nActiveData++].name != "STARTREGLERABBILD")
                ;
            // After the marker search nActiveData points one past the marker item; without a
            // marker the index leaves the list and throws before this block.
            try
            {
                // Walks only the first nCOAnzahl CO records; a CO flag of 1 sets the visible flag
                // on the CO directory and, further down, on all its FB items and sub-parameters,
                // while any other value clears it.
                for (nComPos = 0; nComPos < verri.nCOAnzahl; nComPos++)
                {
                    COStruct COEbene = verri.astCOs[nComPos];
                    if (COEbene.bSichtbar == 1)
                    {
                        a_data[nActiveData].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nActiveData].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    nActiveData++;

                    // The item after the CO directory carries the CO's communication ID as its
                    // name; a name that does not parse makes the exception propagate.
                    nCommID = Convert.ToInt32(a_data[nActiveData].name);

                    nActiveData++;
                    for (nSubPos = 0; nSubPos < COEbene.nFBAnzahl; nSubPos++)
                    {
                        if (COEbene.bSichtbar == 1)
                        {
                            a_data[nActiveData].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }

                        // Read from Regler rather than from COEbene; both refer to the same FB
                        // array.
                        FBStruct FBEbene = Regler.stSichtbarkeit.astCOs[nComPos].astFBs[nSubPos];

                        // The FB flag controls the hide flag of the FB item itself: 1 clears it,
                        // anything else sets it.
                        if (FBEbene.bSichtbar == 1)
                        {
                            a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[nActiveData].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        // Steps past the FB item and the item following it to reach the first
                        // sub-parameter.
                        nActiveData = nActiveData + 2;
                        // With a parameter count of 0 the sub-parameters are found by scanning to
                        // the FBPARAMETERENDE marker and are all hidden, except for the special
                        // case below.
                        if (FBEbene.nFBParameterAnzahl == 0)
                        {
                            // Let's deactivate subparameters
                            while (a_data[nActiveData].name != "FBPARAMETERENDE")
                            {
                                if (COEbene.bSichtbar == 1)
                                {
                                    a_data[nActiveData].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                // ATTENTION!!! Spezielle Auswertung Parameterwidersprüche
                                if (nCommID == 0x0006 && nSubPos == 26) // Merker 82
                                {
                                    // For CO ID 6, FB 26, the next eight items are hidden or
                                    // unhidden together by parameter 20802; only the first of them
                                    // gets the CO visible flag, and all eight are consumed before
                                    // the marker test runs again.
                                    for (int sh = 0; sh < 8; sh++)
                                    {
                                        if ((((paramCO24003 as IBaseParameter) != null) && (paramCO24003 as IBaseParameter).intValue == 1))
                                        {
                                            a_data[nActiveData++].parameterFlags &= ~TParameterFlags.FlagHide;
                                        }
                                        else
                                        {
                                            a_data[nActiveData++].parameterFlags |= TParameterFlags.FlagHide;
                                        }
                                    }
                                }
                                else
                                {
                                    a_data[nActiveData++].parameterFlags |= TParameterFlags.FlagHide;
                                }
                            }
                                // Steps past the FBPARAMETERENDE marker.
                                nActiveData++;
                        }
                        else
                        {
                            // With a positive count exactly that many sub-parameters follow; each
                            // gets the CO visible flag and is unhidden only if its own flag byte
                            // is 1.
                            for (nFBParamPos = 0; nFBParamPos < FBEbene.nFBParameterAnzahl; nFBParamPos++)
                            {
                                if (COEbene.bSichtbar == 1)
                                {
                                    a_data[nActiveData].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                if (FBEbene.aFBParameterSichtbar[nFBParamPos] == 1)
                                {
                                    a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    if (nCommID == 0x0004 && nSubPos == 12) // Spezialfall RB Einstellwert Festwert
                                    {
                                        // For CO ID 4, FB 12, the listed parameter ids also lose
                                        // the visible flag when their flag byte is not 1; every
                                        // other hidden item keeps the CO visible flag.
                                        if (new List<int>() { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673 }.Contains((a_data[nActiveData] as IBaseParameter).id))
                                        {
                                            a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        }
                                    }
                                    a_data[nActiveData].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                nActiveData++;
                            }
                            // Skips the one item that follows the counted sub-parameters.
                            nActiveData++;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            try
            {
                // PA groups follow the COs directly; only the first nPAAnzahl records are applied.
                for (nComPos = 0; nComPos < verri.nPAAnzahl; nComPos++)
                {
                    PAStruct PAEbene = verri.astPAs[nComPos];
                    if (PAEbene.bSichtbar == 1)
                    {
                        a_data[nActiveData].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nActiveData].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    nActiveData++; // <Obergruppe>

                    // A group item named 5 forces its PA directory visible, whatever the PA flag
                    // said; every group item name must parse as an integer.
                    if (Convert.ToInt32(a_data[nActiveData].name) == 5)
                    { // Spezialfall fehlender Prüfsumme != 0 entsprechend der Übergruppe wirkt auf die Configurationssymbolanzeige im Stationsbaum
                        a_data[nActiveData - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    nActiveData++; // </Obergruppe>

                    // A PA parameter is visible and unhidden only when both the group flag and its
                    // own flag are 1; otherwise it is hidden and not visible.
                    for (nSubPos = 0; nSubPos < PAEbene.nParameterAnzahl; nSubPos++)
                    {
                        if (PAEbene.bSichtbar == 1 && PAEbene.aPAParameterSichtbar[nSubPos] == 1)
                        {
                            a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nActiveData].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nActiveData].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;

                            TParameterFlags flagsToOverride = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Placeholder items named PAPARAMETERDUMMY are skipped; every other
                            // hidden item must have a numeric communication ID.
                            if (a_data[nActiveData].name != "PAPARAMETERDUMMY")
                            {
                                nCommID = int.Parse(a_data[nActiveData].communicationItem);

                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    // A hidden item whose ID is a duplicate with another range
                                    // loses its visible flag; if it also carries a range error,
                                    // its limit and error flags are cleared and its value is reset
                                    // to the default, clamped to its minimum and maximum. Example:
                                    // a default of 5 with minimum 10 ends as 10.
                                    if (nCommID == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // scrambled duplicate params

                                        if ((a_data[nActiveData].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[nActiveData].parameterFlags &= ~flagsToOverride;
                                            a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagRangeError;

                                            a_data[nActiveData].Value = a_data[nActiveData].defaultValue;

                                            if (double.Parse(a_data[nActiveData].Value) < a_data[nActiveData].minValue)
                                            {
                                                a_data[nActiveData].doubleValue = a_data[nActiveData].minValue;
                                            }
                                            else if (double.Parse(a_data[nActiveData].Value) > a_data[nActiveData].maxValue)
                                            {
                                                a_data[nActiveData].doubleValue = a_data[nActiveData].maxValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        nActiveData++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            //---------------------------------------Zeitprogramme-----------------------------------------//
            byte[] pbytZeitprogramme = Regler.stSichtbarkeit.stZPs.aSichtbar;

            // Each time program is matched to the next item whose runtime type name, upper-cased,
            // contains DIRECTORYTABLE, skipping the items in between; counts above 10 would index
            // past the flag array and throw.
            for (nComPos = 0; nComPos < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nComPos++)
            {
                while (a_data[nActiveData].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    nActiveData++;
                }
                if (pbytZeitprogramme[nComPos] == 1)
                {
                    a_data[nActiveData].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[nActiveData].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                nActiveData++;
            }

            //---------------------------------------Handbetrieb-Parameter-----------------------------------------//

            byte[] pbytHandebetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // Scans forward to the HANDBETRIEBANFANG marker and then steps past it; without the
            // marker the index leaves the list and throws.
            while (a_data[nActiveData].name != "HANDBETRIEBANFANG")
            {
                nActiveData++;
            }
            nActiveData++;

            // Applies nAnzahlItems - 1 flags to the items after the marker, so a count of 1 or
            // less changes nothing; a flag of 1 sets the visible flag and anything else clears it.
            for (nComPos = 0; nComPos < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nComPos++)
            {
                if (pbytHandebetrieb[nComPos] == 1)
                {
                    a_data[nActiveData].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nActiveData].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                nActiveData++;
            }
            //Ende Handbetrieb

            try
            {
                // Runs only while items remain; all failures in this block, including a missing
                // ANFANGWMZCONVERSION marker, are swallowed and leave the flags set so far.
                if (nActiveData < a_data.Count)
                {
                    //Wobbe-/Modbetriebsart-Umschaltung
                    while (a_data[nActiveData].name != "ANFANGWMZCONVERSION")
                    {
                        nActiveData++;

                        if (nActiveData >= a_data.Count)
                        {
                            break;
                        }
                    }

                    // The items after the marker are read by offset: offsets 1 to 4 are four
                    // on/off values and 5 to 7 three switch settings; offsets 8-11, 12-15 and
                    // 16-19 are three groups of four items whose flags are set below.
                    int wert1 = a_data[nActiveData + 1].intValue;
                    bool Kuehler1 = ((wert1 == 0)? false : true);
                    int wert2 = a_data[nActiveData + 2].intValue;
                    bool Kuehler2 = ((wert2 == 0) ? false : true);
                    int wert3 = a_data[nActiveData + 3].intValue;
                    bool Kuehler3 = ((wert3 == 0) ? false : true);
                    int wert4 = a_data[nActiveData + 4].intValue;
                    bool Kuehler4 = ((wert4 == 0) ? false : true);
                    int umschaltungManuell = a_data[nActiveData + 5].intValue;
                    int umschaltungfextern = a_data[nActiveData + 6].intValue;
                    int umschaltungTabelle = a_data[nActiveData + 7].intValue;

                    // The groups at offsets 12-15 and 16-19 start hidden and not visible; the
                    // group at 8-11 keeps its flags unless a case below moves them.
                    for (nComPos = 0; nComPos < 4; nComPos++)
                    {
                        a_data[nActiveData + 12 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nActiveData + 12 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nActiveData + 12 + 4 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nActiveData + 12 + 4 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }

                    // With values 1 and 3 set and the external setting 0, both later groups stay
                    // hidden as already set above.
                    if ((Kuehler1 == true) && (Kuehler3 == true) && umschaltungfextern == 0)
                    {
                        for (nComPos = 0; nComPos < 4; nComPos++)
                        {
                            a_data[nActiveData + 12 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData + 12 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                            a_data[nActiveData + 12 + 4 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData + 12 + 4 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                    }

                    // With values 1 and 2 set and the manual setting 0, the 12-15 group takes over
                    // the flags of the 8-11 group item by item, and the 8-11 and 16-19 groups are
                    // hidden.
                    if ((Kuehler1 == true) && (Kuehler2 == true) && umschaltungManuell == 0)
                    {
                        for (nComPos = 0; nComPos < 4; nComPos++)
                        {
                            a_data[nActiveData + 12 + nComPos].parameterFlags = a_data[nActiveData + 8 + nComPos].parameterFlags;
                            a_data[nActiveData + 8 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData + 8 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                            a_data[nActiveData + 12 + 4 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData + 12 + 4 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                    }

                    // With values 1 and 4 set and the table setting 0, the 16-19 group takes over
                    // the flags of the 8-11 group and the other two groups are hidden. When the
                    // previous case also applied, the 8-11 group is already hidden here, so all
                    // three groups end hidden.
                    if ((Kuehler1 == true) && (Kuehler4 == true) && umschaltungTabelle == 0)
                    {
                        for (nComPos = 0; nComPos < 4; nComPos++)
                        {
                            a_data[nActiveData + 12 + 4 + nComPos].parameterFlags = a_data[nActiveData + 8 + nComPos].parameterFlags;
                            a_data[nActiveData + 8 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData + 8 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;

                            a_data[nActiveData + 12 + nComPos].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nActiveData + 12 + nComPos].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                    }

                    //Ende Wobbe-/Modbetriebsart-Umschaltung
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Clears the range-error, lower-limit and upper-limit flags of the item at index ni when
        /// its communication ID is in aSDCEintraegeFBParameterOhneRangeError and its range-error
        /// flag is set; items without that flag keep their limit flags. A non-numeric ID or an
        /// index outside the list is swallowed.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int nComItem = int.Parse(a_data[ni].communicationItem);

                TParameterFlags flags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nComItem == aSDCEintraegeFBParameterOhneRangeError[i] 
                        && (a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                    {
                        a_data[ni].parameterFlags &= ~flags;
                        a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Spezialfunktion zum vorbelegen von Werten bedingt durch Funktionsdokumentation
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            // Decodes image values like ParameterWerteAuslesen but stores them in dcDefaults under
            // each parameter's id instead of touching the items. With a current protocol the ID
            // comes from each item's communicationItem; without one, only Convert mode supplies
            // IDs through the convertParameters map and items missing from it are skipped, so
            // outside Convert mode nothing is stored then.
            int iCommIDtoUse = -1;

            // The first item's database must be a CBaseDatabase; otherwise db is null and the
            // protocol check throws before any item is read.
            var db = a_data[0].database as CBaseDatabase;
            bool bOverread = false;
            Dictionary<int, string> cDictionary = null;

            // Reiner Neuaufbau über Master-DS.xml
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // Aufbau über DB-Communication-ID
                if ((db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() == TTV4Action.Convert)
                {
                    // overtake to-be-copied data from global cdatastore
                    cDictionary = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                // Marks the case with a current protocol, in which every parameter's own
                // communication ID is used.
                bOverread = true;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if ((a_data[i] as IBaseParameter) != null)
                    {
                        int parameterId = (a_data[i] as IBaseParameter).id;

                        if (bOverread)
                        {
                            // An item without communicationItem gets -1 and is then skipped by the
                            // check below.
                            iCommIDtoUse = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                        }
                        else
                        {
                            if ((cDictionary != null) && (cDictionary.ContainsKey(parameterId)) && (cDictionary[parameterId] != null))
                            {
                                iCommIDtoUse = Convert.ToInt32(cDictionary[parameterId]);
                            }
                            else
                            {
                                // Without a map entry the item contributes no default.
                                continue;
                            }
                        }

                        if (iCommIDtoUse != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stTreeItem;

                            if (iCommIDtoUse != -1)
                            {
                                stTreeItem = Ext.GetXMLData(iCommIDtoUse, dbSPPTabelle);
                            }
                            else
                            {
                                stTreeItem = GetXMLData(a_data[i], dbSPPTabelle);
                            }

                            DataType nDataType = (DataType)int.Parse(stTreeItem.strType);

                            int nStringLength = 0;
                            int nSubType = 0;
                            int nBitmask = 0;
                            int nKommaPos = 0;
                            int nTempValue = 0;
                            double dTempValue = 0;
                            int nFinalApply = 99999;
                            // Subtype parsing is the same as in ParameterWerteAuslesen.
                            if (stTreeItem.strSubType != "")
                            {
                                if (nDataType == DataType.Text || nDataType == DataType.ByteArray)
                                {
                                    nStringLength = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDataType == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nStringLength = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDataType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nKommaPos = stTreeItem.strSubType.IndexOf(',');
                                    nFinalApply = int.Parse(stTreeItem.strSubType.Substring(nKommaPos + 1));
                                    nSubType = int.Parse(stTreeItem.strSubType.Substring(0, nKommaPos));
                                    nBitmask = 1 << nSubType;
                                }
                                else
                                {
                                    nSubType = int.Parse(stTreeItem.strSubType);
                                    nBitmask = 1 << nSubType;
                                }
                            }
                            int nWert = 0;
                            switch (nDataType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // The indexer adds or replaces the entry, so a parameter id
                                    // seen twice keeps the later value.
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[stTreeItem.nPos].ToString();
                                    break;

                                case DataType.BitsInByte:
                                    nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nBitmask) >> nSubType;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        nWert = 0;
                                        int nRangeError = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nBitmask) >> nSubType;
                                        // When the bit in the second register is 0 the default
                                        // becomes RB_NOT_SELECTABLE, otherwise the bit from the
                                        // first register.
                                        if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nFinalApply) & nBitmask) >> nSubType) == 0)
                                        {
                                            nWert = (int)RangeError_Values.RB_NOT_SELECTABLE;
                                        }
                                        else
                                        {
                                            nWert = nRangeError;
                                        }
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        if (nStringLength == 1)
                                        {
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x7f).ToString();
                                        }
                                        else
                                        {
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stTreeItem.nPos] & 0x80).ToString();
                                        }
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        nWert = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                        // Same temperature mapping as the reader: byte 240 gives
                                        // -45.
                                        nWert = (0 <= nWert) && (nWert <= 234) ? (nWert - 30) : (nWert - 285);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        dTempValue = ((double)Regler.aDatentraegerabbild[stTreeItem.nPos]) / 2;
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = dTempValue.ToString();
                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                        string hh = "";
                                        // Month in the high byte and day in the low byte,
                                        // converted to a day number of the current year.
                                        SetDayOfYear((nWert >> 8) & 0xff, nWert & 0xff, ref hh);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = hh;
                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        string strOutput = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stTreeItem.nPos, nStringLength).Trim('\0');
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = strOutput;
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        var hex = new StringBuilder(nStringLength * 2);

                                        for (int k = 0; k < nStringLength; k++)
                                        {
                                            byte diditnow = Regler.aDatentraegerabbild[k + stTreeItem.nPos];
                                            // Two uppercase hex digits per byte, as in the reader.
                                            hex.Append(HEX_TABLE[diditnow >> 4]);
                                            hex.Append(HEX_TABLE[diditnow & 0xF]);
                                        }

                                        dcDefaults[(a_data[i] as IBaseParameter).id] = hex.ToString();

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
                catch (Exception)
                {
                }
            }
        }
    }
}
