/*
 * Converts a flat controller image (a 4096-byte array plus a packed visibility structure) to and
 * from a list of tree items that carry parameter values and flags. On import,
 * ReglerdatenImportieren first decodes each parameter's bytes into its Value, using the type and
 * offset of its table entry, and then VerriegelungenAuslesen walks the item list in a fixed
 * marker-delimited order and sets visible and hide flags. On export, ReglerAbbildGenerieren and
 * AltesReglerAbbildGenerieren preset the array and then encode values back into it; the second
 * works from ParameterEntry records with a string-keyed table. DefaultWerteAuslesen decodes the
 * same way but fills a dictionary instead of the items. The byte array is a reference inside the
 * struct, so methods that take Reglerabbild by value still change the caller's bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using static TrovisDllGemeinsameKlassen.CommonFunctions;
using System.Xml;
using System.Text;

namespace IXRIRIO.RENVOTIXAnbindung_240 {
    /// <summary>
    /// Static holder of the conversion routines; besides the tree items and image passed in, its
    /// only shared state is the static number lists below, which the write path and the visibility
    /// walk both consult.
    /// </summary>
    public static class RENVOTIXAnbindung {

        /// <summary>
        /// With Pack = 1 and sequential layout the marshalled form has no padding: 1 + 4 + 60 = 65
        /// bytes per entry. VerriegelungenAuslesen treats a value of 1 in bSichtbar or in a
        /// per-parameter byte as visible and anything else as hidden.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct {
            public byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The default struct value leaves the array null, so any entry that is indexed must
            /// come from this constructor; it allocates all 60 flag bytes as 0.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0) {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Packed layout of 1 + 4 + 30 = 35 bytes; nFBParameterAnzahl says how many leading entries
        /// of the 30-byte flag array the visibility walk reads, and 0 there means every parameter
        /// up to the end marker is hidden.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct {
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30 flag bytes, all 0, so the array can be indexed without a null
            /// check.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0) {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }
        /// <summary>
        /// Packed layout of 1 + 4 + 48 × 35 = 1685 bytes; only the first nFBAnzahl entries of
        /// astFBs are read, in order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct {
            public byte bSichtbar;
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            /// <summary>
            /// Each of the 48 nested entries is built through its own constructor so its flag array
            /// is allocated too; a plain new FBStruct[48] would hold entries with null arrays.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0) {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++) {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Packed layout of 4 + 10 = 14 bytes; the walk reads one visibility byte per time program,
        /// up to nAnzahlZeitprogramme.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0) {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Packed layout of 4 + 50 = 54 bytes; one visibility byte per manual-mode item, up to
        /// nAnzahlItems.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0) {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Whole visibility tree, 4 + 10 × 1685 + 4 + 10 × 65 + 14 + 54 = 17576 bytes when packed.
        /// The two counts give how many leading CO and PA entries are used, and
        /// VerriegelungenAuslesen consumes the parts in field order: COs, PAs, time programs, then
        /// manual mode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen {
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds all ten CO and ten PA entries and both sub-structures through their
            /// constructors, so every nested array is allocated and all flags start at 0.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0) {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++) {
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++) {
                    astPAs[i] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Complete image: 4096 data bytes followed by the 17576-byte visibility tree, 21672 bytes
        /// packed. Offsets stored in DB_ENTRY.nPos index aDatentraegerabbild directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;

            /// <summary>
            /// Allocates the 4096-byte array, initially all 0, and an empty visibility tree; the
            /// generate methods overwrite the bytes afterwards.
            /// </summary>
            public Reglerabbild(byte dummy) {
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
            }
        }

        /// <summary>
        /// Values are decoded before visibility is applied because the visibility walk can reset an
        /// item to its default value when it carries a range error; doing it the other way round
        /// would let the decoded value overwrite that reset.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle) {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Numbers of flag variables in the "consistent" set; the second pass of
        /// ParameterWerteInAltesReglerabbildKopieren prefixes each with "&amp;" and skips edited
        /// entries whose communication item matches one of them.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Parameter ids that ParameterWerteInAltesReglerabbildKopieren skips completely, so
        /// whatever the image already holds at their positions stays.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        /// <summary>
        /// Communication item numbers that belong to more than one parameter in the list; the write
        /// path keeps a seen-flag and index per entry, in this order, and the PA walk resets range
        /// errors for them.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// Further communication item numbers shared by several parameters; the write path checks
        /// them when choosing which of the duplicate parameters supplies the value.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };
        /// <summary>
        /// Communication item numbers of FB parameters whose range-error and limit flags
        /// ErrorFlagsFBParameterUeberpruefen clears.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };
        /// <summary>
        /// Builds the image from the current parameters. Every data byte starts as 255, a few flag
        /// bytes as 0, parameter 130 is placed at an offset read from the protocol XML file, and
        /// then each parameter is encoded by ParameterWerteInReglerabbildKopieren. The XML steps
        /// are not wrapped in a try, so a missing file or node raises an exception out of this
        /// method.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle) {
            int i = 0;
            // 255 is the fill for every byte that no parameter writes, so unmapped positions end
            // up as 0xFF.
            for (i = 0; i < 4096; i++) {
                Regler.aDatentraegerabbild[i] = 255;
            }
            //Ausnahmen (kein Datenwert)
            Regler.aDatentraegerabbild[4] = 0;
            // Together with byte 4 on the line above, bytes 4 to 24 and 323 to 328 start at 0
            // instead of 255. In the old-image path flag bits are ORed into exactly these bytes,
            // so they must start clear.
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
            // Bytes 323 to 325 receive the flag bits of ids 2413 to 2435 in the old-image path
            // (nPos = 323 + bit / 8); 326 to 328 are cleared along with them.
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            //Korrektur speichern LDS
            IBaseSdcTable sdcTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            // If the table has no DatabaseFilename, the name is DatabaseFile with ".xml" appended,
            // e.g. "SPP" becomes "SPP.xml".
            string strSdc = sdcTable.getCommunicationParameterValue("DatabaseFilename");
            strSdc = strSdc != null ? strSdc : sdcTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string strTopic = sdcTable.getCommunicationParameterValue("Topic");
            System.Xml.XmlDocument DBxmlLDS = new System.Xml.XmlDocument();
            // The file is looked up one level above the module directory. XmlDocument.Load throws
            // if it is missing or malformed, and nothing here catches that.
            DBxmlLDS.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + strSdc);
            System.Xml.XmlNode nodeRootLDS = DBxmlLDS.DocumentElement;
            // Finds the Geraeteliste whose Topic child equals this table's Topic and takes its
            // Tabelle child; the text of that child is the element name searched on the next line.
            // SelectSingleNode returns null when nothing matches, so a wrong Topic ends in a
            // NullReferenceException.
            System.Xml.XmlNode TabelleLDS = nodeRootLDS.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic)).SelectSingleNode("./Tabelle");
            // Among elements named by the Tabelle text, the one with ID 130 supplies the byte
            // offset in its Position child.
            string StrPositionLDS = nodeRootLDS.SelectSingleNode("descendant::" + TabelleLDS.InnerXml + "[ID='130']").SelectSingleNode("./Position").InnerXml;
            int nPositionLDS = int.Parse(StrPositionLDS);
            // Convert.ToUInt16 throws OverflowException for values below 0 or above 65535, and
            // that exception leaves this method.
            UInt16 x = Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
            Byte[] y = BitConverter.GetBytes(x);
            // Copies the two bytes in machine order, low byte first on little-endian hardware: 300
            // is written as 0x2C, 0x01 at nPositionLDS.
            Array.Copy(y, 0, Regler.aDatentraegerabbild, nPositionLDS, 2);

            // Runs after the offset write above, so any parameter mapped to the same offset
            // overwrites those two bytes.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Builds the image the same way as ReglerAbbildGenerieren but from ParameterEntry records
        /// and a string-keyed table, without the XML offset step.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle) {
            int i = 0;
            for (i = 0; i < 4096; i++) {
                Regler.aDatentraegerabbild[i] = 255;
            }
            //Ausnahmen (kein Datenwert)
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

            // All value and flag encoding happens in this call; the array must already hold the
            // 255/0 preset, since flag bits are ORed into the zeroed bytes.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        // i086 Parameter ablesen
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle) {
            // Decodes each parameter's bytes from the image into its Value as a string. The offset
            // and type come from the table entry keyed by the parameter's communication item or,
            // during conversion, by a number from the AppDomain map. Each item is handled in its
            // own try, so a missing key or bad sub type leaves that item unchanged and the loop
            // goes on.
            int nPos = -1;
            CBaseDatabase baseDatabase = (CBaseDatabase)a_data[0].database;
            bool bUebliche = false;
            Dictionary<int, string> dcConversionValues = null;
            // Without a current protocol there is no table to decode with, so nothing is read.
            if (baseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1) {
                return;
            }
            IDictionary<int, IBaseParameter> currentParameters = baseDatabase.versionTableInternal.currentParameterTable.parameters;
            TTV4Action Action = (baseDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            // The conversion map is only looked up when the operating mode reports Convert; it
            // maps parameter ids to table keys as strings.
            if (currentParameters != null && Action == TTV4Action.Convert) {
                dcConversionValues = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }
            bUebliche = true;
            for (int i = 0; i < a_data.Count; i++) {
                
                try {
                    if (!(a_data[i] is IBaseParameter)) {
                        continue;
                    }
                    int nParamId = ((IBaseParameter)a_data[i]).id;
                    // The communication item holds the table key as a decimal string; -1 marks a
                    // parameter without one.
                    nPos = ((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;

                    // Falls back to the conversion map only when the item has no own key, e.g. map
                    // entry 17 → "305" makes nPos 305.
                    if (nPos == -1 && dcConversionValues != null && dcConversionValues.ContainsKey(nParamId) && dcConversionValues[nParamId] != null) {
                        nPos = Convert.ToInt32(dcConversionValues[nParamId]);
                    }

                    // No key from either source: the parameter has nothing in the image.
                    if (nPos == -1 && a_data[i].communicationItem == null) {
                        continue;
                    }

                    // Looks the entry up in the integer-keyed table; a key not in the table throws
                    // KeyNotFoundException, which the item's catch absorbs.
                    DB_ENTRY dbEntry = nPos == -1 ? GetXMLData(a_data[i], dbSPPTabelle) : Utility.GetXMLData(nPos, dbSPPTabelle);
                    // strType holds the numeric value of the DataType enum as text.
                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                    int nBitLen = 0;
                    int nBit = 0;
                    int nBitMask = 0;
                    int nBitLenL = 0;
                    int nBit2L = 0;
                    double dValue = 0.0;
                    int nPosL = 99999;
                    // The sub type string means different things per type: a byte length for Text
                    // and ByteArray, a half selector for ByteWMZ1ModeOrTariff, "bit,offset" for
                    // ErrMsgCodeFrom2Reg, and a bit number otherwise. E.g. "5,120" gives nBit 5,
                    // nBitMask 0x20 and second offset 120.
                    if (dbEntry.strSubType != "") {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray) {
                            nBitLen = int.Parse(dbEntry.strSubType);
                        } else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff) {
                            nBitLenL = int.Parse(dbEntry.strSubType);
                        } else {
                            if (nDatentyp == DataType.ErrMsgCodeFrom2Reg) {
                                nBit2L = dbEntry.strSubType.IndexOf(',');
                                nPosL = int.Parse(dbEntry.strSubType.Substring(nBit2L + 1));
                                nBit = int.Parse(dbEntry.strSubType.Substring(0, nBit2L));
                                nBitMask = 1 << nBit;
                            } else {
                                nBit = int.Parse(dbEntry.strSubType);
                                nBitMask = 1 << nBit;
                            }
                        }
                    }
                    int iValue = 0;

                    switch (nDatentyp) {
                        case DataType.Byte:
                        case DataType.ByteNoOffset: {
                                ITreeItem ati = a_data[i];
                                // Byte types are shown as the raw unsigned byte, 0 to 255.
                                int nTmpData = Regler.aDatentraegerabbild[dbEntry.nPos];
                                ati.Value = nTmpData.ToString();	//byte einlesen, aus dt_Var(nPos)
                                break;
                            }
                        case DataType.BitsInByte: {
                                // Reads two bytes as a 16-bit value so bit numbers 8 to 15 reach
                                // the next byte. E.g. nBit 10, bytes 0x00, 0x04: value 0x0400,
                                // masked with 0x400 and shifted right by 10 gives 1.
                                iValue = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos)) & nBitMask) >> nBit;
                                a_data[i].Value = iValue.ToString();
                                break;
                            }
                        case DataType.ErrMsgCodeFrom2Reg: {
                                iValue = 0;
                                // The same bit is read at the entry offset and at the second
                                // offset. A clear second bit yields 2; otherwise the first bit
                                // gives 0 or 1. This mirrors the write side, where 2 clears both
                                // bits, 1 sets both and 0 sets only the second.
                                int iValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nBit;
                                int iValue2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nPosL) & nBitMask) >> nBit;
                                if (iValue2 == 0) {
                                    iValue = 2;
                                } else {
                                    iValue = iValue1;
                                }
                                a_data[i].Value = iValue.ToString();
                                break;
                            }
                        case DataType.ByteWMZ1ModeOrTariff: {
                                // Selector 1 returns the low seven bits; any other selector
                                // returns bit 7 alone, so the result is 0 or 128.
                                if (nBitLenL == 1) {
                                    a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
                                } else {
                                    a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                                }
                                break;
                            }
                        case DataType.Int16Intel:
                        case DataType.Int16IntelMDBReg: {
                                // Read as unsigned, so the Value range is 0 to 65535.
                                iValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                a_data[i].Value = iValue.ToString();
                                break;
                            }
                        case DataType.ByteTemp: {
                                int nTmpData = Regler.aDatentraegerabbild[dbEntry.nPos];
                                // Raw 0 to 234 maps to −30 to 204 by subtracting 30; raw 235 to
                                // 255 maps to −50 to −30 by subtracting 285. E.g. 50 gives 20 and
                                // 245 gives −40.
                                iValue = (0 <= nTmpData && nTmpData <= 234) ? nTmpData - 30 : nTmpData - 285;
                                a_data[i].Value = iValue.ToString();
                                break;
                            }
                        case DataType.ByteRoomRef: {
                                // The byte counts half steps: 43 becomes 21.5.
                                dValue = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                a_data[i].Value = dValue.ToString();
                                break;
                            }
                        case DataType.DayOfYear: {
                                    // The high byte is a month and the low byte a day;
                                    // SetDayOfYear turns them into a day number, e.g. 0x020E
                                    // (month 2, day 14) gives "45".
                                    iValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string strDatex = "";
                                    SetDayOfYear((iValue >> 8) & 0xFF, iValue & 0xFF, ref strDatex);
                                    a_data[i].Value = strDatex;
                                    break;
                                }
                        case DataType.Text: {
                                // Reads nBitLen bytes as ASCII and removes trailing and leading
                                // NUL padding, so "Hi\0\0" becomes "Hi".
                                string sTmpData = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nBitLen).Trim((char)0x00);
                                a_data[i].Value = sTmpData;
                                break;
                            }
                        case DataType.ByteArray: {
                                // Each byte becomes two uppercase hex digits, e.g. 0xAB, 0x10
                                // becomes "AB10".
                                var sb = new StringBuilder(nBitLen * 2);
                                for (int j = 0; j < nBitLen; j++) {
                                    byte b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
                                    sb.Append(HEX_TABLE[b >> 4]);
                                    sb.Append(HEX_TABLE[b & 15]);
                                }
                                a_data[i].Value = sb.ToString();
                                break;
                            }
                    }
                }
                catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Uppercase digits used by both ByteArray decoders, indexed by a 4-bit nibble.
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        //Parameter auf Regler in RA für XDL7000 übertragen
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle) {
            // Encodes each parameter into the image at the offset and type from its table entry.
            // Items mapped to a number in the duplicate lists are resolved so that one value per
            // offset is written, and each item runs in its own try so a conversion failure skips
            // only that item.
            IBaseParameter paramToBeCopied;

            int[,] pDLoppieltAdr;
            // One row per number in aDoppelteSDCEintraegeMitAndererRange: column 0 is 1 once a
            // first parameter with that number was seen, column 1 is that parameter's index in
            // a_data. Rows start at 0, so index tracking depends on the flag in column 0.
            pDLoppieltAdr = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            // The action is read before the protocol check because the Byte overflow handling
            // below depends on it.
            IOperatingMode om = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            TTV4Action Action = om.getAction();
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) {
                return;
            }

            for (int i = 0; i < a_data.Count; i++) {
                try {
                    if (!(a_data[i] is IBaseParameter)) {
                        continue;
                    }

                    // Parameters without a communication item have no place in the image.
                    if (a_data[i].communicationItem == null) {
                        continue;
                    }

                    DB_ENTRY dbEntry = new DB_ENTRY();
                    dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
                    // nParamId is the communication item number, not the parameter id, so the
                    // duplicate lists are matched against table keys.
                    int nParamId = int.Parse(a_data[i].communicationItem);

                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                    int nBitLen = 0;
                    int nBit = 0;
                    int nBitLenL = 0;
                    int nBit2L = 0;
                    int nBitMask = 0;
                    byte btMask = 0;
                    double dValue = 0.0;
                    int nPosL = 99999;
                    // Same sub type decoding as in ParameterWerteAuslesen: length, half selector,
                    // "bit,offset" or bit number.
                    if (dbEntry.strSubType != "") {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray) {
                            nBitLen = int.Parse(dbEntry.strSubType);
                        } else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff) {
                            nBitLenL = int.Parse(dbEntry.strSubType);
                        }
                        else {
                            if (nDatentyp == DataType.ErrMsgCodeFrom2Reg) {
                                //strSubType in xml , getrennt:
                                nBit2L = dbEntry.strSubType.IndexOf(',');
                                nPosL = int.Parse(dbEntry.strSubType.Substring(nBit2L + 1));
                                nBit = int.Parse(dbEntry.strSubType.Substring(0, nBit2L));
                                nBitMask = 1 << nBit;
                            } else {
                                nBit = int.Parse(dbEntry.strSubType);
                                nBitMask = 1 << nBit;
                            }
                        }
                    }

                    // True means this item is encoded below; the duplicate check can switch it off
                    // for the first of two parameters sharing a number.
                    bool bNichtSetzen = true;
                    paramToBeCopied = (IBaseParameter)a_data[i];
                    // Only items flagged hidden or visible take part in the first/second
                    // occurrence tracking; others go straight to encoding.
                    if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)) {
                        //Parameter bei einem doppeltem SPP_DATABASE.XML Eintrag suchen
                        for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++) {
                            // The first flagged item with this number is not written; its index is
                            // remembered so the second can compare against it.
                            if (nParamId == aDoppelteSDCEintraegeMitAndererRange[j]) {
                                bNichtSetzen = false;
                                if (pDLoppieltAdr[j, 0] == 0) {
                                    //erster SPP_DATABASE.XML Eintrag, Eintrag & Index merken
                                    pDLoppieltAdr[j, 0] = 1;

                                    pDLoppieltAdr[j, 1] = i;          //index des bereits mit einer RegPos beschriebenen Parameters merken.
                                }
                                else {
                                    //zweiter SPP_DATABASE.XML Eintrag, Wert im Regler ablegen.
                                    bNichtSetzen = true;
                                    // Second occurrence: this one is written. If both hold the
                                    // same intValue there is nothing to reconcile.
                                    if (a_data[i].intValue == a_data[pDLoppieltAdr[j, 1]].intValue) {
                                        //Wenn wertegleich vom bereits auf Ablage geschriebenen, dann nix zu tun !
                                    }
                                    else {
                                        // When the second item still holds its default but the
                                        // first was changed, the second takes the first's
                                        // intValue, so the changed value is what gets encoded.
                                        if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue)) {
                                            //Wert identisch mit defaultValue, verschieden zum bereits auf Ablage geschriebenen
                                            if (!aDoppelteSDCEintraegeOhneAndererRange.Contains(nParamId))
                                                a_data[i].intValue = a_data[pDLoppieltAdr[j, 1]].intValue;
                                        }
                                        else {
                                            //Wert ist verschieden vom schon auf Ablage geschriebenem und verschieden von defaultValue
                                            if (aDoppelteSDCEintraegeOhneAndererRange.Contains(nParamId)) {
                                                if (!((a_data[pDLoppieltAdr[j, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                                    a_data[pDLoppieltAdr[j, 1]].Value = a_data[i].Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // btMask is reused as the byte to store for the Byte types.
                    btMask = 0x00;
                    if (bNichtSetzen) {
                        // For any number in either duplicate list, a sibling parameter with the
                        // same communication item may be written instead of this one.
                        if (aDoppelteSDCEintraegeMitAndererRange.Contains(nParamId) || aDoppelteSDCEintraegeOhneAndererRange.Contains(nParamId)) //Verabeitung links
                        {
                            // Collects every parameter sharing this communication item, this one
                            // included; a count of 1 means there is no sibling and this item's own
                            // value is used.
                            IEnumerable<ITreeItem> findParameterTemp = a_data.Where(c => c is IBaseParameter && ((IBaseParameter)c).communicationItem == ((ITreeItem)paramToBeCopied).communicationItem);
                            if (findParameterTemp.Count() > 1)//ansonsten ist kein weiterer doppelter Eintrag vorhanden und es kann der Default verwendet werden
                            {
                                // Siblings whose Value text differs from this item's; with none,
                                // the values agree and nothing changes.
                                IEnumerable<ITreeItem> IVerschiedeneParams = findParameterTemp.Where(x => x.Value != (((ITreeItem)paramToBeCopied)).Value);
                                int nVerschiedenerWert = IVerschiedeneParams.Count();
                                if (nVerschiedenerWert > 0)
                                {
                                    // Keeps the differing siblings that have any flag besides
                                    // FlagHide set, and the first of them becomes the source of
                                    // the written value.
                                    IEnumerable<ITreeItem> IDefaultParams = IVerschiedeneParams.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                    int nDefaultVerschiedenerWert = IDefaultParams.Count();
                                    if (nDefaultVerschiedenerWert > 0) {
                                        try {
                                            paramToBeCopied = (IBaseParameter)IDefaultParams.First();     //dann muss der andere Parameter geschrieben werden.
                                        }
                                        catch {
                                        }
                                    }
                                }
                            }
                        }

                        switch (nDatentyp) {
                            case DataType.Byte:
                            case DataType.ByteNoOffset: {
                                    try {
                                        // Convert.ToByte throws OverflowException for values below
                                        // 0 or above 255, which leads to the fallback below.
                                        btMask = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = btMask;
                                    } catch (OverflowException) {
                                        // Only while loading a file, parameter id 6 may hold a
                                        // combined value. At 4096 or more the low byte is stored
                                        // and the bits from 12 up are the setpoint, e.g. 8197
                                        // (0x2005) gives byte 5 and setpoint 2. Below 4096 the
                                        // bits from 8 up are used, e.g. 773 (0x0305) gives byte 5
                                        // and setpoint 3.
                                        if (Action == TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255) {
                                            int nCurrentSetpoint = 0;
                                            if ((paramToBeCopied).intValue >= 4096) {
                                                btMask = Convert.ToByte((paramToBeCopied).intValue & 0xFF);
                                                nCurrentSetpoint = ((paramToBeCopied).intValue & ~0x0FFF) >> 12;
                                            } else {
                                                btMask = Convert.ToByte((paramToBeCopied).intValue & 0xFF);
                                                nCurrentSetpoint = ((paramToBeCopied).intValue & ~0xFF) >> 8;
                                            }
                                            
                                            // The split-off setpoint goes to the parameter with id
                                            // 8, if the list has one.
                                            IEnumerable<ITreeItem> findParameterTemp = a_data.Where(c => c is IBaseParameter && ((IBaseParameter)c).id == 8);
                                            if (findParameterTemp.Count() > 0) {
                                                findParameterTemp.First().intValue = nCurrentSetpoint;
                                            }
                                        }
                                        // Also runs for other overflowing parameters, in which
                                        // case btMask is still 0 from above and 0 is stored.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = btMask;
                                    }
                                    break;
                                }
                            case DataType.BitsInByte: {
                                    // Bit numbers above 7 are set inside a 16-bit little-endian
                                    // word built from nPos and nPos + 1. E.g. nBit 10 and value 1
                                    // clear mask 0x400, then OR 0x400, so only bit 2 of the second
                                    // byte changes.
                                    if (nBit > 7) {
                                        int iTemp = 0;
                                        btMask = Convert.ToByte(paramToBeCopied.intValue);
                                        iTemp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        iTemp += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                        iTemp = (iTemp & ~nBitMask) | ((btMask) << nBit);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)iTemp;
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(iTemp >> 8);
                                    }
                                    else {
                                        // The bit is cleared first and then ORed with the value,
                                        // so writing 0 over an earlier 1 really clears it.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos])& ~nBitMask);
                                        btMask = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | ((btMask) << nBit));
                                    }
                                    break;
                                }
                            case DataType.ErrMsgCodeFrom2Reg: {
                                    int btMask1 = 0;
                                    int btMask2 = 0;
                                    // Maps the three values to the bit in both registers: 2 →
                                    // clear, clear; 1 → set, set; 0 → clear, set. Any other value
                                    // leaves both masks at 0, like 2.
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 2) {
                                        btMask1 = 0x00;
                                        btMask2 = 0x00;
                                    }

                                    if (Convert.ToByte(paramToBeCopied.intValue) == 1) {
                                        btMask1 = 0x01;
                                        btMask2 = 0x01;
                                    }

                                    if (Convert.ToByte(paramToBeCopied.intValue) == 0) {
                                        btMask1 = 0x00;
                                        btMask2 = 0x01;
                                    }
                                    // The same bit is written in both registers, as part of a
                                    // 16-bit word for bit numbers above 7 and directly in the byte
                                    // otherwise.
                                    if (nBit > 7) {
                                        int iTemp = 0;
                                        iTemp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        iTemp += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                        int iTempL = 0;
                                        iTempL = Regler.aDatentraegerabbild[nPosL];
                                        iTempL += Regler.aDatentraegerabbild[nPosL + 1] << 8;
                                        iTemp = (iTemp & ~nBitMask) | ((btMask1) << nBit);
                                        iTempL = (iTempL & ~nBitMask) | ((btMask2) << nBit);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)iTemp;
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(iTemp >> 8);
                                        Regler.aDatentraegerabbild[nPosL] = (byte)iTempL;
                                        Regler.aDatentraegerabbild[nPosL + 1] = (byte)(iTempL >> 8);
                                    }
                                    else {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos])& ~nBitMask);
                                        Regler.aDatentraegerabbild[nPosL] = (byte)((Regler.aDatentraegerabbild[nPosL])& ~nBitMask);

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | ((btMask1) << nBit));
                                        Regler.aDatentraegerabbild[nPosL] = (byte)((Regler.aDatentraegerabbild[nPosL]) | ((btMask2) << nBit));
                                    }
                                    break;
                                }
                            case DataType.ByteWMZ1ModeOrTariff: {
                                    // Selector 1 keeps bit 7 and ORs the value into the low bits;
                                    // any other selector keeps the low seven bits and ORs the
                                    // value, expected to be 0 or 0x80, into bit 7.
                                    if (nBitLenL == 1) {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x80));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (Convert.ToByte(paramToBeCopied.intValue)));
                                    }
                                    else {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x7F));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (Convert.ToByte(paramToBeCopied.intValue)));
                                    }
                                    break;
                                }
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg: {
                                    // Values outside 0 to 65535 throw here. The int's bytes are
                                    // taken in machine order and only the first two are copied,
                                    // which on little-endian hardware are the low 16 bits.
                                    nBitLenL = Convert.ToUInt16(paramToBeCopied.intValue);
                                    Byte[] temp = BitConverter.GetBytes(nBitLenL);
                                    Array.Copy(temp, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                }
                            case DataType.ByteTemp: {
                                    // −30 to 204 is stored as value + 30 (20 → 50); other values
                                    // as value + 285 (−40 → 245). Results outside 0 to 255 make
                                    // Convert.ToByte throw and the item is skipped.
                                    int nTmpData = Convert.ToInt16(paramToBeCopied.intValue);
                                    nBitLenL = !(-30 <= nTmpData && nTmpData <= 204) ? nTmpData + 285 : nTmpData + 30;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nBitLenL);
                                    break;
                                }
                            case DataType.ByteRoomRef: {
                                    dValue = paramToBeCopied.doubleValue;
                                    // The value is stored in half steps and truncated: 21.5 and
                                    // 21.7 both become 43. Values above 127.5 do not fit in a byte
                                    // and throw.
                                    nBitLenL = (int)(dValue * 2);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nBitLenL);
                                    // Ablageung des Wertes in die Bitfolge
                                    break;
                                }
                            case DataType.DayOfYear: {
                                    // GetDate turns a day number into month << 8 plus day; the
                                    // first two bytes of the int are copied.
                                    nBitLenL = GetDate(paramToBeCopied.Value);
                                    Array.Copy(BitConverter.GetBytes(nBitLenL), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                }
                            case DataType.Text: {
                                    byte[] bTmp = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                    // Writes exactly nBitLen bytes: ASCII of the text, cut at
                                    // nBitLen and padded with 0. E.g. length 4 and "Hi" give 'H',
                                    // 'i', 0, 0.
                                    for (int j = 0; j < nBitLen; j++) Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < bTmp.Length) ? bTmp[j] : (byte)0;
                                    break;
                                }
                            case DataType.ByteArray: {
                                    int nTmp = paramToBeCopied.Value.Length;
                                    string xTmp = paramToBeCopied.Value;
                                    // Pads the hex text with '0' to two digits per byte, then
                                    // converts pairs. E.g. length 3 and "AB1" give "AB1000" →
                                    // 0xAB, 0x10, 0x00. A non-hex character throws and stops the
                                    // rest of this item.
                                    for (int j = nTmp; j < nBitLen * 2; j++)
                                        xTmp += "0";
                                    for (int j = 0; j < nBitLen; j++) {
                                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(xTmp.Substring(j * 2, 2), 16);
                                    }
                                    break;
                                }
                        }
                    }

                }
                catch (Exception) {
                }
            }
        }


        /// <summary>
        /// Encodes ParameterEntry records into the image in two passes. The first pass ORs flag
        /// bits for the numbered id ranges and encodes other entries found in the string-keyed
        /// table. The second pass rewrites entries listed as edited in the file, so on a shared
        /// offset their values win. Values always come from the current parameter table by id, not
        /// from the records.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle) {
            List<ParameterEntry> lisParameterEntry = new List<ParameterEntry>();
            List<ParameterEntry> lisEditierteWerteLautDateiEntry = new List<ParameterEntry>();
            int nPos;
            int nBit;
            int nBitLenL;

            for (int i = 0; i < Olda_data.Count; i++) {
                try {
                    // Looks the value up by the record's id; an id missing from the table throws
                    // and the record is skipped.
                    IBaseParameter pParameter = a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)];
                    string strValue = pParameter.Value;
                    string strValueOriginal = strValue;
                    // A decimal text is cut to an integer, and a fraction of .999 rounds up:
                    // "12.5" becomes "12" and "12.999" becomes "13". The untouched text is kept
                    // for the types that need the fraction.
                    if (strValue.Contains("."))
                        if (strValue.Contains(".999")) {
                            strValue = (int.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                        }
                        else {
                            strValue = strValue.Substring(0, strValue.IndexOf("."));
                        }

                    // Syncro-Flags nicht überschreiben
                    int p = int.Parse(Olda_data[i].Id);
                    // Ids in this list are skipped completely.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id)) {

                    }
                    else {
                        // Verrieglungen von außen für Externalentry und Flags einlesen
                        if (p > 300 && p < 324) {
                            // Ids 301 to 323 are flag bits from byte 4 on: bit index = id − 300,
                            // byte = 4 + index / 8, shift = index % 8. E.g. 311 gives index 11,
                            // byte 5, shift 3. Later ranges use the same scheme with start bytes
                            // 7, 10, 13, 16, 19 and 22.
                            nBit = p - 300;
                            nPos = 4 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            // ORed, not assigned, so several ids share a byte; this is why the
                            // generate method zeroes these bytes first. A value other than 0 or 1
                            // spills into neighbouring bits of the same byte.
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else if (p > 400 && p < 424) {
                            nBit = p - 400;
                            nPos = 7 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else if (p > 600 && p < 624) {
                            nBit = p - 600;
                            nPos = 10 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else if (p > 700 && p < 724) {
                            nBit = p - 700;
                            nPos = 13 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else if (p > 800 && p < 824) {
                            nBit = p - 800;
                            nPos = 16 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else if (p > 900 && p < 924) {
                            nBit = p - 900;
                            nPos = 19 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else if (p > 1000 && p < 1024) {
                            nBit = p - 1000;
                            nPos = 22 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        /*Eis Menü*/
                        else if (p > 2412 && p < 2436) {
                            // Ids 2413 to 2435 set bits in bytes 323 to 325 with the same scheme,
                            // bit index = id − 2412.
                            nBit = p - 2412;
                            nPos = 323 + (nBit / 8);
                            nBitLenL = nBit % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(int.Parse(strValue) << nBitLenL);
                        }
                        else {
                            // An edited id is remembered for the second pass and is also encoded
                            // here if its table entry allows it.
                            if (liEditierteWerteLautDatei.Contains(p.ToString())) {
                                lisEditierteWerteLautDateiEntry.Add(Olda_data[i]);
                            }
                            // The record's communication item is the string key of the table.
                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem)) {
                                DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[i].communicationItem];

                                // The first pass accepts entries marked for offline write or
                                // offline read; the second pass only accepts offline write.
                                if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead) {
                                    string strOffset = Olda_data[i].communicationItem;
                                    DB_ENTRY dbe = dbSPPTabelle[strOffset];
                                    DataType nDatentyp1 = (DataType)int.Parse(dbe.strType);
                                    // ByteRoomRef and Text get the unrounded text, since a half
                                    // step such as "21.5" or a dotted text must not be cut.
                                    InsertItemToOldAbbild(nDatentyp1, (nDatentyp1 == DataType.ByteRoomRef || nDatentyp1 == DataType.Text) ? strValueOriginal : strValue, dbe, Regler, Olda_data[i]);
                                }

                            }
                            else {
                                // Records without a table entry are collected here but not encoded
                                // in this pass.
                                lisParameterEntry.Add(Olda_data[i]);
                            }
                        }
                    }
                }
                catch (Exception) {
                }
            }
            // über die externalEntry laufen und in connectToVariable suchen
            List<string> liMitInlisKonsistenteFlagVarAnmeldungAdresse = new List<string>();
            // Communication items of the form "&<number>" refer to another record by id; the "&"
            // forms of the consistent flag numbers are collected so the second pass can skip them.
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++) {
                liMitInlisKonsistenteFlagVarAnmeldungAdresse.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
            }

            // Second pass over the edited records, each in its own try.
            for (int i = 0; i < lisEditierteWerteLautDateiEntry.Count; i++) {
                try {
                // Syncro-Flags nicht überschreiben

                if (!liMitInlisKonsistenteFlagVarAnmeldungAdresse.Contains(lisEditierteWerteLautDateiEntry[i].communicationItem)) {
                    // Fetches and rounds the value again exactly as the first pass does.
                    string strValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(lisEditierteWerteLautDateiEntry[i].Id)]).Value;
                    string strValueOriginal = strValue;
                    if (strValue.Contains("."))
                        if (strValue.Contains(".999")) {
                            strValue = (int.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                        }
                        else {
                            strValue = strValue.Substring(0, strValue.IndexOf("."));
                        }

                    // A direct table key is written again, which overwrites anything an earlier
                    // record wrote at that offset.
                    if (dbSPPTabelle.ContainsKey(lisEditierteWerteLautDateiEntry[i].communicationItem)) {
                        DB_ENTRY dbEntry = dbSPPTabelle[lisEditierteWerteLautDateiEntry[i].communicationItem];
                        if (dbEntry.bOfflineWrite) {
                            string strOffset = lisEditierteWerteLautDateiEntry[i].communicationItem;
                            DB_ENTRY dbe = dbSPPTabelle[strOffset];
                            DataType nDatentyp1 = (DataType)int.Parse(dbe.strType);
                            InsertItemToOldAbbild(nDatentyp1, (nDatentyp1 == DataType.ByteRoomRef || nDatentyp1 == DataType.Text) ? strValueOriginal : strValue, dbe, Regler, lisEditierteWerteLautDateiEntry[i]);
                        }
                    }
                    else {
                        //hier muss die externalEntry Parameterid aus der Anmeldeadresse ermittelt werden
                        string strwo = lisEditierteWerteLautDateiEntry[i].communicationItem.Replace("&", "");
                        // With the "&" removed, the communication item is the id of another
                        // record; that record's communication item is the table key used. E.g.
                        // "&305" finds the record with id "305" and writes at its key.
                        for (int j = 0; j < Olda_data.Count; j++) {
                            if (Olda_data[j].Id == strwo) {
                                string strOffset = Olda_data[j].communicationItem;
                                if (dbSPPTabelle.ContainsKey(strOffset)) {
                                    DB_ENTRY dbEntry = dbSPPTabelle[strOffset];
                                    if (dbEntry.bOfflineWrite) {
                                        DataType nDatentyp1 = (DataType)int.Parse(dbEntry.strType);
                                        InsertItemToOldAbbild(nDatentyp1, (nDatentyp1 == DataType.ByteRoomRef || nDatentyp1 == DataType.Text) ? strValueOriginal : strValue, dbEntry, Regler, lisEditierteWerteLautDateiEntry[i]);
                                    }
                                }
                                // Only the first record with a matching id is used.
                                break;
                            }
                        }
                    }

                }

                }
                catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Encodes one text value at the entry's offset by type. Every conversion may throw;
        /// callers catch per record. Types without a case, and the four empty cases at the end,
        /// leave the bytes untouched.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data) {
            byte btMask = 0x00;
            int nBit;
            int iTemp;
            byte[] temp;
            switch (nDatentyp) {
                case DataType.Byte:
                case DataType.ByteNoOffset: {
                        // Text with a letter a–f is read as hex, other text as decimal: "1A" gives
                        // 26, "10" gives 10.
                        if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1) {
                            btMask = Convert.ToByte(sValue, 16);
                        }
                        else {
                            btMask = Convert.ToByte(sValue);
                        }
                        Regler.aDatentraegerabbild[dbEntry.nPos] = btMask;
                        break;
                    }
                case DataType.BitsInByte: {
                        // The bit number comes straight from the sub type; above 7 the bit is set
                        // in the 16-bit word at nPos and nPos + 1, otherwise in the single byte,
                        // cleared first and then ORed.
                        nBit = int.Parse(dbEntry.strSubType);
                        int nBitMask = 1 << nBit;
                        if (nBit > 7) {
                            int iTemp1 = 0;
                            btMask = Convert.ToByte(sValue);
                            iTemp1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                            iTemp1 += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                            iTemp1 = (iTemp1 & ~nBitMask) | ((btMask) << nBit);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)iTemp1;
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(iTemp1 >> 8);
                        }
                        else {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & ~nBitMask);
                            btMask = Convert.ToByte(sValue);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | ((btMask) << nBit));
                        }
                        break;
                    }
                case DataType.ByteWMZ1ModeOrTariff: {
                        // The half is chosen by record id rather than the sub type: "832" keeps
                        // bit 7 and ORs the value into the low bits; "856" keeps the low seven
                        // bits and ORs the value into bit 7. Other ids write nothing.
                        if (Olda_data.Id == "832") {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x80));
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (Convert.ToByte(sValue)));
                        }
                        if (Olda_data.Id == "856") {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x7F));
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (Convert.ToByte(sValue)));
                        }
                        break;
                    }

                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg: {
                        // Text outside 0 to 65535 throws; the first two bytes of the int are
                        // copied, low byte first on little-endian hardware.
                        iTemp = Convert.ToUInt16(sValue);
                        temp = BitConverter.GetBytes(iTemp);
                        Array.Copy(temp, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                case DataType.ByteTemp: {
                        int nTmpData = Convert.ToInt16(sValue);
                        // Same mapping as the other writers: −30 to 204 → value + 30, other values
                        // → value + 285.
                        iTemp = (-30 <= nTmpData && nTmpData <= 204) ? nTmpData + 30 : nTmpData + 285;
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(iTemp);
                        break;
                    }
                case DataType.ByteRoomRef: {
                        // Parsed with the invariant culture, so "21.5" is read with a dot
                        // regardless of locale; stored as 43.
                        double dValue = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                        iTemp = (int)(dValue * 2);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(iTemp);
                        // Ablageung des Wertes in die Bitfolge
                        break;
                    }
                case DataType.DayOfYear: {
                        // The text is a day number; GetDate yields month << 8 plus day.
                        iTemp = GetDate(sValue);
                        Array.Copy(BitConverter.GetBytes(iTemp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                case DataType.Text: {
                        // Length from the sub type; ASCII bytes cut or zero-padded to that length.
                        int nBitLen_ = int.Parse(dbEntry.strSubType);
                        byte[] bTmp = System.Text.Encoding.ASCII.GetBytes(sValue);
                        for (int jj = 0; jj < nBitLen_; jj++) Regler.aDatentraegerabbild[dbEntry.nPos + jj] = (jj < bTmp.Length) ? bTmp[jj] : (byte)0;
                        break;
                    }
                case DataType.ByteArray: {
                        // Hex text padded with '0' to twice the length, then converted in pairs.
                        int nBitLen_ = int.Parse(dbEntry.strSubType);
                        int nTmp = sValue.Length;
                        string xTmp = sValue;
                        for (int jj = nTmp; jj < nBitLen_ * 2; jj++)
                            xTmp += "0";
                        for (int jj = 0; jj < nBitLen_; jj++) {
                            Regler.aDatentraegerabbild[dbEntry.nPos + jj] = Convert.ToByte(xTmp.Substring(jj * 2, 2), 16);
                        }
                        break;
                    }
                // These types have explicit cases but store nothing.
                case DataType.CoilByte: {
                        break;
                    }
                case DataType.Int16IntelElement: {
                        break;
                    }
                case DataType.Int16IntelMDBSollIst: {
                        break;
                    }
                case DataType.ArrayOf12Bytes: {
                        break;
                    }
            }
        }

        /// <summary>
        /// Encodes a single item into the image with the same type rules as the bulk writer, but
        /// without duplicate resolution and without the overflow fallback for parameter 6. Any
        /// exception, including a missing table key, ends the call with the image possibly
        /// unchanged.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data,
            Reglerabbild Regler,
          Dictionary<int, DB_ENTRY> dbSPPTabelle) {
            try {
                if (a_data.communicationItem == null) {
                    return;
                }

                DB_ENTRY dbEntry = new DB_ENTRY();
                dbEntry = GetXMLData(a_data, dbSPPTabelle);
                // Parsed to validate the communication item; a non-numeric item throws here and
                // nothing is written.
                int nParamId = int.Parse(a_data.communicationItem);
                bool bNichtSetzen = true;

                DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                int nBitLen = 0;
                int nBit = 0;
                int nBitLenL = 0;
                int nBit2L = 0;
                int nBitMask = 0;
                byte[] temp;
                int iTemp;
                double dValue = 0.0;
                int nPosL = 99999;
                if (dbEntry.strSubType != "") {
                    if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray) {
                        nBitLen = int.Parse(dbEntry.strSubType);
                    } else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff) {
                        nBitLenL = int.Parse(dbEntry.strSubType);
                    }
                    else {
                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg) {
                            //strSubType in xml , getrennt:
                            nBit2L = dbEntry.strSubType.IndexOf(',');
                            nPosL = int.Parse(dbEntry.strSubType.Substring(nBit2L + 1));
                            nBit = int.Parse(dbEntry.strSubType.Substring(0, nBit2L));
                            nBitMask = 1 << nBit;
                        } else {
                            nBit = int.Parse(dbEntry.strSubType);
                            nBitMask = 1 << nBit;
                        }
                    }
                }

                byte btTemp = 0;
                // bNichtSetzen is set to true just above, so encoding always runs.
                if (bNichtSetzen) {

                    switch (nDatentyp) {
                        case DataType.Byte:
                        case DataType.ByteNoOffset: {
                                // A value outside 0 to 255 throws and nothing is stored.
                                btTemp = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = btTemp;
                                break;
                            }

                        case DataType.BitsInByte: {
                                // Bit numbers above 7 use the 16-bit word at nPos and nPos + 1;
                                // lower ones clear and then OR the bit in the single byte.
                                if (nBit > 7) {
                                    int iTemp1 = 0;
                                    btTemp = Convert.ToByte(a_data.intValue);
                                    // unsigned short for MSB of int                      
                                    iTemp1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    iTemp1 += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                                    iTemp1 = (iTemp1 & ~nBitMask) | ((btTemp) << nBit);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)iTemp1;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(iTemp1 >> 8);
                                }
                                else {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & ~nBitMask);
                                    btTemp = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | ((btTemp) << nBit));
                                }
                                break;
                            }
                        case DataType.ErrMsgCodeFrom2Reg: {
                                int btMask1 = 0;
                                int btMask2 = 0;
                                // Same 2 / 1 / 0 mapping to the two registers as in the bulk
                                // writer.
                                if (Convert.ToByte(a_data.intValue) == 2) {
                                    btMask1 = 0x00;
                                    btMask2 = 0x00;
                                }

                                if (Convert.ToByte(a_data.intValue) == 1) {
                                    btMask1 = 0x01;
                                    btMask2 = 0x01;
                                }

                                if (Convert.ToByte(a_data.intValue) == 0) {
                                    btMask1 = 0x00;
                                    btMask2 = 0x01;
                                }
                                if (nBit > 7) {
                                    int iTemp1 = 0;
                                    iTemp1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    iTemp1 += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                    int iTempL = 0;
                                    iTempL = Regler.aDatentraegerabbild[nPosL];
                                    iTempL += Regler.aDatentraegerabbild[nPosL + 1] << 8;
                                    iTemp1 = (iTemp1 & ~nBitMask) | ((btMask1) << nBit);
                                    iTempL = (iTempL & ~nBitMask) | ((btMask2) << nBit);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)iTemp1;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(iTemp1 >> 8);
                                    Regler.aDatentraegerabbild[nPosL] = (byte)iTempL;
                                    Regler.aDatentraegerabbild[nPosL + 1] = (byte)(iTempL >> 8);
                                }
                                else {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & ~nBitMask);
                                    Regler.aDatentraegerabbild[nPosL] = (byte)((Regler.aDatentraegerabbild[nPosL]) & ~nBitMask);

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | ((btMask1) << nBit));
                                    Regler.aDatentraegerabbild[nPosL] = (byte)((Regler.aDatentraegerabbild[nPosL]) | ((btMask2) << nBit));
                                }
                                break;
                            }
                        case DataType.ByteWMZ1ModeOrTariff: {
                                if (nBitLenL == 1) {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x80));
                                    btTemp = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (btTemp));
                                }
                                else {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & (0x7F));
                                    btTemp = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | (btTemp));
                                }
                                break;
                            }

                        case DataType.Int16Intel:
                        case DataType.Int16IntelMDBReg: {
                                // nBit is reused to hold the 16-bit value; its first two bytes are
                                // copied.
                                nBit = Convert.ToUInt16(a_data.intValue);
                                temp = BitConverter.GetBytes(nBit);
                                Array.Copy(temp, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            }
                        case DataType.ByteTemp: {
                                // Convert.ToInt16 throws outside −32768 to 32767; the mapping then
                                // gives value + 30 for −30 to 204 and value + 285 otherwise.
                                nBit = Convert.ToInt16(a_data.intValue);
                                iTemp = (-30 <= nBit && nBit <= 204) ? nBit + 30 : nBit + 285;
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(iTemp);
                                break;
                            }
                        case DataType.ByteRoomRef: {
                                dValue = a_data.doubleValue;
                                // Truncated half steps: 19.5 becomes 39.
                                iTemp = (int)(dValue * 2);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(iTemp);
                                // Ablageung des Wertes in die Bitfolge
                                break;
                            }
                        case DataType.DayOfYear: {
                                // Day number to month << 8 plus day.
                                iTemp = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(iTemp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            }
                        case DataType.Text: {
                                // Writes nBitLen bytes, text first and then 0 padding.
                                byte[] bTmp = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                for (int j = 0; j < nBitLen; j++) Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < bTmp.Length) ? bTmp[j] : (byte)0;
                                break;
                            }
                        case DataType.ByteArray: {
                                int nTmp = a_data.Value.Length;
                                string xTmp = a_data.Value;
                                for (int j = nTmp; j < nBitLen * 2; j++)
                                    xTmp += "0";
                                for (int j = 0; j < nBitLen; j++) {
                                    Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(xTmp.Substring(j * 2, 2), 16);
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Looks up the entry by the item's communication item parsed as an integer; a key missing
        /// from the table throws KeyNotFoundException, which every caller catches per item.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle) {
            DB_ENTRY dbEntry = new DB_ENTRY();
            int nNummer = Convert.ToInt32(stTreeItem.communicationItem);
            dbEntry = dbSPPTabelle[nNummer];
            return dbEntry;
        }

        /// <summary>
        /// from int to string date
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex) {
            // Adds the lengths of all months before nMonth in the current year and then nDay, e.g.
            // month 3, day 1 gives 31 + 28 + 1 = 60 in a non-leap year and 61 in a leap year.
            // Month 0 or 1 adds nothing, so the result is just nDay. The result is returned
            // through strDatex and the return value is always 0.
            int i = 1;
            int nDaysOfYear = 0;
            while (i < nMonth) {
                // The current year decides February's length, so the same bytes can decode to
                // different day numbers in different years.
                nDaysOfYear += DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }

            nDaysOfYear += nDay;
            strDatex = nDaysOfYear.ToString();
            // Writes the computed day number to the trace listeners.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// from string date to short
        /// </summary>
        private static int GetDate(string strDatum) {
            // Inverse of SetDayOfYear: finds the month whose running total of days first reaches
            // the target and returns (month << 8) + day. E.g. "45": 31 < 45, 31 + 28 = 59 ≥ 45, so
            // month 2; day = 45 − 31 = 14; result 526 (0x020E). Lengths come from the current
            // year.
            int i = 0;
            int j = 1;
            int day = 0;
            int month = 0;
            int targetDay = Convert.ToInt32(strDatum);

            // A target beyond the year's last day keeps increasing the month until
            // DateTime.DaysInMonth is called with 13 and throws ArgumentOutOfRangeException, which
            // the callers catch.
            while (true) {
                month += DateTime.DaysInMonth(DateTime.Now.Year, j);
                if (month >= targetDay) {
                    break;
                }

                j++;
            }

            // Removes the found month again so month holds the days before it, which gives the day
            // within that month.
            month -= DateTime.DaysInMonth(DateTime.Now.Year, j);
            day = targetDay - month;
            i = (j << 8) + day;

            return i;
        }

        /// <summary>
        /// Applies the visibility tree to the items by walking a_data with one cursor, pientry. It
        /// relies on a fixed item order: a STARTREGLERABBILD marker, per CO a directory item, a
        /// number item and per FB a block ended by FBPARAMETERENDE, then PA blocks, time program
        /// directories, HANDBETRIEBANFANG and an optional ANFANGWMZCONVERSION block. Counts come
        /// from the struct, so an item list that does not match them shifts every later flag.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
         {
            int pientry = 0;
            int i = 0;
            int j = 0;
            int k = 0;
            int l = 0;
            int nPA = 0;


            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) {
                return;
            }
            // A struct copy; only its arrays and counts are read, and the nested arrays are the
            // same instances as in Regler.
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;

            while (!(a_data[pientry++].name == "STARTREGLERABBILD")) ;
            // The cursor stands on the first item after STARTREGLERABBILD; the walk relies on the
            // marker being present.
            try {
                // For each used CO: set its directory item's visibility, read the CO number from
                // the next item's name into j, then handle nFBAnzahl FB blocks.
                for (i = 0; i < stSichtbarkeit.nCOAnzahl; i++) {
                    COStruct stCOs = stSichtbarkeit.astCOs[i];
                    if (stCOs.bSichtbar == 1)
                        a_data[pientry].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[pientry].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    pientry++;		//CODirEntry mit Entry nicht mitzählen
                    // The item's name must be numeric; j is used only for the special case of CO 9
                    // below.
                    j = Convert.ToInt32(a_data[pientry].name);
                    pientry++;		//CoVar mit Reglernr nicht mitzählen

                    for (k = 0; k < stCOs.nFBAnzahl; k++) {

                        // The FB item inherits the CO's visibility, and its own bSichtbar decides
                        // the hide flag.
                        if (stCOs.bSichtbar == 1)
                            a_data[pientry].parameterFlags |= TParameterFlags.FlagVisible;
                        else
                            a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;

                        FBStruct stFBs = stCOs.astFBs[k];
                        if (stFBs.bSichtbar == 1)
                            a_data[pientry].parameterFlags &= ~TParameterFlags.FlagHide;
                        else
                            a_data[pientry].parameterFlags |= TParameterFlags.FlagHide;

                        // Two steps: past the FB item and past the following item, which has no
                        // counterpart in the struct.
                        pientry++;
                        pientry++;	//Wird nicht im entpackten Datenbild übertragen
                        // A count of 0 means every item up to FBPARAMETERENDE gets the CO's
                        // visibility and is hidden; the marker itself is then skipped.
                        if (stFBs.nFBParameterAnzahl == 0) {
                            while (!(a_data[pientry].name == "FBPARAMETERENDE")) {
                                if (stCOs.bSichtbar == 1)
                                    a_data[pientry].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;
                                a_data[pientry].parameterFlags |= TParameterFlags.FlagHide;
                                pientry++;
                            }

                            pientry++;
                        }
                        else {
                            // Exactly nFBParameterAnzahl items get the CO's visibility plus their
                            // own hide flag from aFBParameterSichtbar.
                            for (l = 0; l < stFBs.nFBParameterAnzahl; l++) {
                                if (stCOs.bSichtbar == 1)
                                    a_data[pientry].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;
                                if (stFBs.aFBParameterSichtbar[l] == 1)
                                    a_data[pientry].parameterFlags &= ~TParameterFlags.FlagHide;
                                else
                                    a_data[pientry].parameterFlags |= TParameterFlags.FlagHide;

                                pientry++;
                            }
                            // For CO 9, FB index 19 with three parameters, when more items follow
                            // before the end marker, the next five are hidden and invisible. Any
                            // of them with a lower-limit or range-error flag is reset to its
                            // default and those flags are cleared.
                            if (k == 19 && stFBs.nFBParameterAnzahl == 3 && j == 9)
                                if (a_data[pientry].name != "FBPARAMETERENDE") {
                                    for (int h = 0; h < 5; h++) {
                                        a_data[pientry].parameterFlags |= TParameterFlags.FlagHide;
                                        a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if ((a_data[pientry].parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagRangeError)) != 0) {
                                            a_data[pientry].Value = a_data[pientry].defaultValue;
                                            a_data[pientry].parameterFlags &= ~(TParameterFlags.FlagLowerLimit | TParameterFlags.FlagRangeError);
                                        }

                                        pientry++;
                                    }
                                }

                            // Skips the item after the counted parameters, expected to be the
                            // FBPARAMETERENDE marker.
                            pientry++;
                        }
                    }
                }
            }
            catch (Exception trex) {
                throw trex;
            }

            // Prozessausgänge
            try {
                // PA blocks follow the CO blocks directly: a directory item, a number item and
                // nParameterAnzahl parameter items.
                for (i = 0; i < stSichtbarkeit.nPAAnzahl; i++) {
                    PAStruct stPAs = stSichtbarkeit.astPAs[i];

                    if (stPAs.bSichtbar == 1)
                        a_data[pientry].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[pientry].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    pientry++;		//PADirEntry mit Entry nicht mitzählen
                    nPA = Convert.ToInt32(a_data[pientry].name);
                    // PA number 5 keeps its directory visible whatever bSichtbar says.
                    if (nPA == 5) {
                        a_data[pientry - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    pientry++;		//PADirEntry mit Reglernr nicht mitzählen
                    for (k = 0; k < stPAs.nParameterAnzahl; k++) {
                        // A PA parameter is visible only when both the PA and its own flag byte
                        // are 1; otherwise it is hidden and invisible.
                        if (stPAs.bSichtbar == 1 && stPAs.aPAParameterSichtbar[k] == 1) {
                            a_data[pientry].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[pientry].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else {
                            a_data[pientry].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;

                            // Limit flags that are cleared together with a range error.
                            TParameterFlags flagEXTERN =
                                TParameterFlags.FlagLowerLimit |
                                TParameterFlags.FlagUpperLimit;
                            // Dummy items have no numeric communication item, so they are excluded
                            // before parsing.
                            if (a_data[pientry].name != "PAPARAMETERDUMMY") {
                                nPA = int.Parse(a_data[pientry].communicationItem);
                                for (int i1 = 0; i1 < aDoppelteSDCEintraegeMitAndererRange.Length; i1++) {
                                    if (nPA == aDoppelteSDCEintraegeMitAndererRange[i1]) {
                                        a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // A hidden PA parameter whose number is in the duplicate
                                        // list loses a range error: the limit and error flags are
                                        // cleared and its value is reset to the default.
                                        if ((a_data[pientry].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError) {
                                            a_data[pientry].parameterFlags &= ~(flagEXTERN);

                                            a_data[pientry].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[pientry].Value = a_data[pientry].defaultValue;
                                            // The default itself is clamped into the range, e.g.
                                            // with min 5 a default of 2 becomes 5. double.Parse
                                            // uses the current culture.
                                            if (double.Parse(a_data[pientry].Value) < a_data[pientry].minValue)
                                                a_data[pientry].doubleValue = a_data[pientry].minValue;
                                            else if (double.Parse(a_data[pientry].Value) > a_data[pientry].maxValue)
                                                a_data[pientry].doubleValue = a_data[pientry].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        pientry++;
                    }
                }
            }
            catch (Exception trex) {
                throw trex;
            }

            // Zeitprogramme
            byte[] aSichtbarkeitenZP = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // For each time program the cursor moves to the next item whose runtime type name
            // contains "DIRECTORYTABLE" in any casing; that directory gets the program's
            // visibility and the cursor steps past it.
            for (i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++) {
                while (!(a_data[pientry].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))) {
                    pientry++;
                }

                if (aSichtbarkeitenZP[i] == 1)
                    a_data[pientry].directoryFlags |= TDirectoryFlags.FlagVisible;
                else
                    a_data[pientry].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                pientry++;
            }

            byte[] aSichtbarkeitenHB = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // Manual-mode items start right after the HANDBETRIEBANFANG marker, one visibility
            // byte each, in order.
            while (!(a_data[pientry].name == "HANDBETRIEBANFANG"))
                pientry++;
            pientry++;
            for (i = 0; i < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; i++) {
                if (aSichtbarkeitenHB[i] == 1)
                    a_data[pientry].parameterFlags |= TParameterFlags.FlagVisible;
                else
                    a_data[pientry].parameterFlags &= ~TParameterFlags.FlagVisible;
                pientry++;
            }

            // The WMZ conversion block is optional: when the list ends before ANFANGWMZCONVERSION,
            // the walk stops here.
            if (pientry >= a_data.Count)
                return;
            while (!(a_data[pientry].name == "ANFANGWMZCONVERSION")) {
                pientry++;
                if (pientry >= a_data.Count)
                    return;
            }
            // The seven items after the marker are project switches read by position; a value of 0
            // means off. The first one gates all three adjustments below.
            int intTemp = a_data[pientry + 1].intValue;
            bool boolY2Projekt = true;
            if (intTemp == 0) boolY2Projekt = false;
            int iSyncroSterRegAnalogProject = a_data[pientry + 2].intValue;
            bool boolSyncroAnalogProject = true;
            if (iSyncroSterRegAnalogProject == 0) boolSyncroAnalogProject = false;
            int iSyncroSterRegDigitalProject = a_data[pientry + 3].intValue;
            bool boolSyncroDigitalProject = true;
            if (iSyncroSterRegDigitalProject == 0) boolSyncroDigitalProject = false;

            int iSyncroPosiSterRegAnalogProject = a_data[pientry + 4].intValue;
            bool boolSyncroPosiAnalogProject = true;
            if (iSyncroPosiSterRegAnalogProject == 0) boolSyncroPosiAnalogProject = false;

            int intSIWE = a_data[pientry + 5].intValue; //Sicherheitswechsel
            int intZPW = a_data[pientry + 6].intValue; //Zeitprogramm->Wmz
            int intWZPIndex = a_data[pientry + 7].intValue; // Wmz->Zeitprogrammwert->Index		

            // Items at marker + 12 to + 15 and + 16 to + 19 always start hidden and invisible.
            for (i = 0; i < 4; i++) {
                a_data[pientry + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[pientry + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                //Anpassung Y1 MinMaxQ bei Y2 Projekt
                a_data[pientry + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[pientry + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
            }


            // With both switches on, items + 12 to + 19 stay hidden as set above.
            if (boolY2Projekt && boolSyncroDigitalProject) {
                for (i = 0; i < 4; i++) {
                    a_data[pientry + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[pientry + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    //Anpassung Y1 MinMaxQ bei Y2 Projekt
                    a_data[pientry + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[pientry + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // With the analog switch, items + 12 to + 15 take over the flags of + 8 to + 11, which
            // are then hidden. Because this runs before the next block, when both analog switches
            // are on, + 16 to + 19 copy flags that are already hidden.
            if (boolY2Projekt && boolSyncroAnalogProject) {
                for (i = 0; i < 4; i++) {
                    a_data[pientry + 12 + i].parameterFlags = a_data[pientry + 8 + i].parameterFlags;

                    a_data[pientry + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[pientry + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;

                    //Anpassung Y1 MinMaxQ bei Y2 Projekt
                    a_data[pientry + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[pientry + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // With the positioner switch, items + 16 to + 19 take over the flags of + 8 to + 11,
            // and both + 8 to + 11 and + 12 to + 15 end hidden.
            if (boolY2Projekt && boolSyncroPosiAnalogProject) {
                for (i = 0; i < 4; i++) {
                    //Anpassung Y1 MinMaxQ bei Y2 Projekt
                    a_data[pientry + 12 + 4 + i].parameterFlags = a_data[pientry + 8 + i].parameterFlags;

                    a_data[pientry + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[pientry + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[pientry + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[pientry + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }

        /// <summary>
        /// For the item at index ni whose communication item is 117, 118 or 119, a set range-error
        /// flag is cleared together with both limit flags; other items and parse failures change
        /// nothing.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni) {
            try  {
                int FBParam = int.Parse(a_data[ni].communicationItem);
                TParameterFlags flagEXTERN =
                    TParameterFlags.FlagLowerLimit |
                    TParameterFlags.FlagUpperLimit;
                for (int m = 0; m < aSDCEintraegeFBParameterOhneRangeError.Length; m++)  {
                    if (FBParam == aSDCEintraegeFBParameterOhneRangeError[m])  {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)  {
                            a_data[ni].parameterFlags &= ~(flagEXTERN);
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Decodes image values like ParameterWerteAuslesen but stores them in dcDefaults under the
        /// parameter id, leaving the items untouched. Without a current protocol it runs only in
        /// Convert mode and then takes every table key from the AppDomain conversion map. With a
        /// protocol it uses each item's communication item.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults) {
            int nPos = -1;
            CBaseDatabase baseDatabase = (CBaseDatabase)a_data[0].database;
            bool bUebliche = false;
            Dictionary<int, string> dcConversionValues = null;
            // No protocol and not converting means there is nothing to decode with.
            if (baseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1) {
                TTV4Action nAction = (baseDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
                if (nAction == TTV4Action.Convert) {
                    dcConversionValues = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                } else {
                    return;
                }
            } else {
                bUebliche = true;
            }
            for (int i = 0; i < a_data.Count; i++) {
                try {
                    if (!(a_data[i] is IBaseParameter)) {
                        continue;
                    }

                    int nParamId = ((IBaseParameter)a_data[i]).id;
                    // In conversion mode, parameters missing from the map are skipped even if they
                    // have a communication item.
                    if (!bUebliche) {
                        if (dcConversionValues != null && dcConversionValues.ContainsKey(nParamId) && dcConversionValues[nParamId] != null) {
                            nPos = Convert.ToInt32(dcConversionValues[nParamId]);
                        } else {
                            continue;
                        }
                    } else
                        nPos = ((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem != null ? Convert.ToInt32(((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem) : -1;

                    if (nPos == -1 && a_data[i].communicationItem == null) {
                        continue;
                    }

                    DB_ENTRY dbEntry = nPos == -1 ? GetXMLData(a_data[i], dbSPPTabelle) : Utility.GetXMLData(nPos, dbSPPTabelle);
                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                    int nBitLen = 0;
                    int nBit = 0;
                    int nBitMask = 0;
                    int nBitLenL = 0;
                    int nBit2L = 0;
                    double dValue = 0.0;
                    int nPosL = 99999;
                    if (dbEntry.strSubType != "") {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray) {
                            nBitLen = int.Parse(dbEntry.strSubType);
                        } else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff) {
                            nBitLenL = int.Parse(dbEntry.strSubType);
                        } else {
                            if (nDatentyp == DataType.ErrMsgCodeFrom2Reg) {
                                nBit2L = dbEntry.strSubType.IndexOf(',');
                                nPosL = int.Parse(dbEntry.strSubType.Substring(nBit2L + 1));
                                nBit = int.Parse(dbEntry.strSubType.Substring(0, nBit2L));
                                nBitMask = 1 << nBit;
                            } else {
                                nBit = int.Parse(dbEntry.strSubType);
                                nBitMask = 1 << nBit;
                            }
                        }
                    }
                    int iValue = 0;

                    switch (nDatentyp) {
                        case DataType.Byte:
                        case DataType.ByteNoOffset: {
                            // The indexer adds or replaces, so a parameter id already in
                            // dcDefaults gets the freshly decoded value.
                            dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos]).ToString();
                                break;
                            }
                        case DataType.BitsInByte: {
                            dcDefaults[(a_data[i] as IBaseParameter).id] = (((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos)) & nBitMask) >> nBit).ToString();
                                break;
                            }
                        case DataType.ErrMsgCodeFrom2Reg: {
                                int iValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nBit;
                                int iValue2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nPosL) & nBitMask) >> nBit;
                                if (iValue2 == 0) {
                                // Clear second register bit: stored as "2", the same rule as the
                                // value reader.
                                dcDefaults[(a_data[i] as IBaseParameter).id] = 2.ToString();
                            } else {
                                dcDefaults[(a_data[i] as IBaseParameter).id] = iValue1.ToString();
                            }
                                break;
                            }
                        case DataType.ByteWMZ1ModeOrTariff: {
                                if (nBitLenL == 1) {
                            dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
                                } else {
                                dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                            }
                                break;
                            }
                        case DataType.Int16Intel:
                        case DataType.Int16IntelMDBReg: {
                                iValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                            dcDefaults[(a_data[i] as IBaseParameter).id] = iValue.ToString();
                            break;
                            }
                        case DataType.ByteTemp: {
                                int nTmpData = Regler.aDatentraegerabbild[dbEntry.nPos];
                                iValue = (0 <= nTmpData && nTmpData <= 234) ? nTmpData - 30 : nTmpData - 285;
                            dcDefaults[(a_data[i] as IBaseParameter).id] = iValue.ToString();
                            break;
                            }
                        case DataType.ByteRoomRef: {
                                dValue = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                            dcDefaults[(a_data[i] as IBaseParameter).id] = dValue.ToString();
                            break;
                            }
                        case DataType.DayOfYear: {
                                iValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                string strDatex = "";
                                SetDayOfYear((iValue >> 8) & 0xFF, iValue & 0xFF, ref strDatex);
                            dcDefaults[(a_data[i] as IBaseParameter).id] = strDatex;
                                break;
                            }
                        case DataType.Text: {
                                string sTmpData = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nBitLen).Trim((char)0x00);
                            dcDefaults[(a_data[i] as IBaseParameter).id] = sTmpData;
                                break;
                            }
                        case DataType.ByteArray: {
                                var sb = new StringBuilder(nBitLen * 2);
                                for (int j = 0; j < nBitLen; j++) {
                                    byte b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
                                    sb.Append(HEX_TABLE[b >> 4]);
                                    sb.Append(HEX_TABLE[b & 15]);
                                }
                            dcDefaults[(a_data[i] as IBaseParameter).id] = sb.ToString();
                                break;
                            }
                    }
                }
                catch (Exception) {
                }
            }
        }
    }
}
