/*
 * Converts between a flat 4096-byte controller image with its attached visibility structures and
 * the application's list of tree items. Importing with ReglerdatenImportieren first decodes each
 * parameter's bytes into its Value, using the position and type held in a DB_ENTRY table. It then
 * walks the tree items in a fixed order to set visibility and hide flags from the Verriegelungen
 * block. Generating an image fills the byte array with 0xFF, zeroes the bit-packed flag bytes,
 * places parameter 130 at a position read from an XML device table and encodes every bound
 * parameter; a second path builds the image from an older parameter list and a list of edited ids.
 * Reglerabbild is passed by value, but its fields are array references, so every write lands in
 * the caller's bytes. The value loops swallow exceptions per item, so one bad entry leaves its
 * bytes or Value unchanged and the loop carries on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis5573_1_TV4;
using System.Runtime.CompilerServices;



namespace IXRIRIO.RENVOTIXAnbindung_310
{
    /// <summary>
    /// Holds only static members. The lists and arrays below are shared by every call, and the two
    /// public lists are mutable, so changing them alters the id filtering of
    /// ParameterWerteInAltesReglerabbildKopieren for all later runs.
    /// </summary>
    public static class RENVOTIXAnbindung

    {
        /// <summary>
        /// Parameter ids whose "&amp;"-prefixed form marks a communicationItem that the second pass
        /// of ParameterWerteInAltesReglerabbildKopieren must not write. For example, a queued entry
        /// whose communicationItem is "&amp;10" is skipped there.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string> {
            "10","11","12",
            "100","101","111","131","132"
        };

        /// <summary>
        /// Parameter ids skipped entirely when an image is built from the older parameter list. An
        /// entry whose Id is "13", for example, sets no bits, writes no bytes and is not queued for
        /// the second pass.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string> {
            "9","13","15","16","17"
        };


        /// <summary>
        /// Entry numbers that several tree items may share. When writing, the first flagged item
        /// with such a number is held back and a later one is written. When reading visibility,
        /// hidden PA parameters with these numbers have range errors cleared and their value reset
        /// to the default.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[]
        {
            5,
            9,
            10,
            22,
            23,
            24,
            28,
            29,
            39,
            40
        };

        /// <summary>
        /// Further shared entry numbers. Membership here also makes
        /// ParameterWerteInReglerabbildKopieren look for another item with the same
        /// communicationItem and a different value, and it changes how two differing copies are
        /// reconciled.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[]
        {
            3041,
            3042,
            3050,
            3051,
            3052,
            3099,
            3100,
            3101,
            17,
            7193,
            36,
            7195
        };

        /// <summary>
        /// Maps a nibble 0–15 to its uppercase hex digit when ByteArray bytes are rendered; 0x3C
        /// becomes "3C".
        /// </summary>
        private static readonly char[] HEX_TABLE =
             {
             '0', '1', '2', '3', '4', '5', '6', '7',
             '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
            };

        /// <summary>
        /// Entry numbers for which ErrorFlagsFBParameterUeberpruefen clears the range-error and
        /// limit flags.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[]
        {
            117,
            118,
            119
        };

        /// <summary>
        /// Visibility record for one PA group: a visible byte, the number of used slots and up to
        /// 60 per-parameter visible bytes. With Pack=1 it marshals to 1 + 4 + 60 = 65 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]

        public struct PAStruct
        {
            /// <summary>
            /// 0x01 means the group and its parameters may be shown; VerriegelungenAuslesen treats
            /// any other value as hidden.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of array slots VerriegelungenAuslesen consumes and of tree items it walks for
            /// this group. A value above 60 makes the array index throw.
            /// </summary>
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count arrives as a byte, so this constructor can't set counts above 255. The
            /// array is allocated at the 60 entries the MarshalAs attribute declares, all zero,
            /// which reads as hidden.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Visibility record for one function block: a visible flag, a parameter count and 30
        /// per-parameter visible bytes, 35 bytes when marshalled with Pack=1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// Zero has its own meaning in VerriegelungenAuslesen: no per-parameter bytes are read,
            /// and every item up to the FBPARAMETERENDE marker is hidden.
            /// </summary>
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30-byte array so a constructed record never carries a null array,
            /// unlike default(FBStruct).
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Visibility record for one CO group with up to 48 function blocks. The nested FBStruct
        /// array marshals inline, so the record takes 1 + 4 + 48 × 35 = 1685 bytes.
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
                astFBs = new FBStruct[48];
                // Every slot is built with the FBStruct constructor so each nested array exists. A
                // default FBStruct would hold a null array that VerriegelungenAuslesen indexes.
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }

        }


        /// <summary>
        /// Visibility of up to 10 time programmes. VerriegelungenAuslesen pairs aSichtbar[m] with
        /// the m-th directory-table item after the PA groups.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;
            /// <summary>
            /// Counts start at the given value, and the byte array always gets the 10 slots the
            /// attribute declares.
            /// </summary>
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }


        /// <summary>
        /// Visibility of up to 50 items following the HANDBETRIEBANFANG marker.
        /// VerriegelungenAuslesen reads only the first nAnzahlItems − 1 of them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;
            /// <summary>
            /// The array always has 50 slots, independent of the count passed in.
            /// </summary>
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Complete visibility block read by VerriegelungenAuslesen: up to 10 CO groups, up to 10
        /// PA groups, the time programmes and the HANDBETRIEBANFANG items. The counts say how many
        /// slots are used, and the tree items are walked in this same order.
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
            /// The counts take the given values while all slots are filled with constructed
            /// records, so every nested array is allocated before the structure is filled or
            /// marshalled.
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
        /// Two fixed byte lists of 17 and 256 bytes, carried after the visibility block in the
        /// marshalled layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// The size argument is ignored; the arrays always get the lengths their MarshalAs
            /// attributes declare.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[17];
                anInUseSensors = new byte[256];
            }

        }
        /// <summary>
        /// Whole controller picture: the 4096-byte data-carrier image that every value method reads
        /// and writes at nPos, followed by the visibility block and the globals.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;
            /// <summary>
            /// The argument is ignored. Calling this constructor is what allocates the image and
            /// the nested arrays, whereas default(Reglerabbild) leaves them null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }
        /// <summary>
        /// Values are decoded before visibility on purpose. VerriegelungenAuslesen resets Value to
        /// the default for some hidden PA parameters, and reversing the order would let the decoded
        /// image value replace that reset.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);

        }
        /// <summary>
        /// Builds a fresh image from the current tree items. It starts from an all-0xFF image,
        /// zeroes the bit-packed flag bytes, places parameter 130 at a position looked up in the
        /// XML device table, then encodes every parameter that has a communicationItem.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            // 0xFF stays in every byte that no parameter writes.
            for (int i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Bytes 4–24 and 323–328 are cleared so that flag bits no parameter sets read as 0
            // rather than 1. The bit-packed ranges of the older-list path only OR bits into these
            // bytes: ids 301–323 go into bytes 4–6 and ids 2413–2435 into bytes 323–325.
            Regler.aDatentraegerabbild[4] = 0x0;
            Regler.aDatentraegerabbild[5] = 0x0;
            Regler.aDatentraegerabbild[6] = 0x0;
            Regler.aDatentraegerabbild[7] = 0x0;
            Regler.aDatentraegerabbild[8] = 0x0;
            Regler.aDatentraegerabbild[9] = 0x0;
            Regler.aDatentraegerabbild[10] = 0x0;
            Regler.aDatentraegerabbild[11] = 0x0;
            Regler.aDatentraegerabbild[12] = 0x0;
            Regler.aDatentraegerabbild[13] = 0x0;
            Regler.aDatentraegerabbild[14] = 0x0;
            Regler.aDatentraegerabbild[15] = 0x0;
            Regler.aDatentraegerabbild[16] = 0x0;
            Regler.aDatentraegerabbild[17] = 0x0;
            Regler.aDatentraegerabbild[18] = 0x0;
            Regler.aDatentraegerabbild[19] = 0x0;
            Regler.aDatentraegerabbild[20] = 0x0;
            Regler.aDatentraegerabbild[21] = 0x0;
            Regler.aDatentraegerabbild[22] = 0x0;
            Regler.aDatentraegerabbild[23] = 0x0;
            Regler.aDatentraegerabbild[24] = 0x0;
            Regler.aDatentraegerabbild[323] = 0x0;
            Regler.aDatentraegerabbild[324] = 0x0;
            Regler.aDatentraegerabbild[325] = 0x0;
            Regler.aDatentraegerabbild[326] = 0x0;
            Regler.aDatentraegerabbild[327] = 0x0;
            Regler.aDatentraegerabbild[328] = 0x0;

            // Connection settings come from the first protocol table of the first item's database,
            // so a_data must not be empty.
            IBaseSdcTable baseTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string sFilename = baseTable.getCommunicationParameterValue("DatabaseFilename");
            // The DatabaseFile value plus ".xml" is used only when DatabaseFilename is null; an
            // empty DatabaseFilename is used as it is.
            sFilename = (sFilename != null) ? sFilename : baseTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string nTopic = baseTable.getCommunicationParameterValue("Topic");
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // The XML file is resolved one directory above ModuleDirectory. Load throws if the
            // file is missing, and nothing here catches that, so the image then stays 0xFF-filled
            // with its zeroed flag bytes and no parameter is encoded.
            xmlDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + sFilename);
            System.Xml.XmlElement root = xmlDoc.DocumentElement;
            // Selects the Geraeteliste whose Topic child equals the Topic setting and takes its
            // Tabelle child, whose text names the element type that holds the positions. If no
            // Geraeteliste matches, SelectSingleNode returns null and the chained call throws.
            System.Xml.XmlNode tableNode = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", nTopic)).SelectSingleNode("./Tabelle");
            // Finds the element of that type with ID 130 and parses its Position child as the byte
            // offset; <Position>200</Position> puts the value into bytes 200 and 201.
            int Position = int.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", tableNode.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Parameter 130 takes its position from the XML rather than from dbSPPTabelle. Its
            // intValue must fit 0–65535 or Convert.ToUInt16 throws. The ushort's two bytes are
            // copied in machine order, low byte first on little-endian hosts, so 1000 becomes E8
            // 03.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, Position, 2);
            // Runs after parameter 130 is placed, so a table entry that maps to the same bytes
            // overwrites it.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

        }
        /// <summary>
        /// Builds an image from an older parameter list. It uses the same 0xFF fill and zeroed flag
        /// bytes as ReglerAbbildGenerieren but has no XML lookup, and values go through
        /// ParameterWerteInAltesReglerabbildKopieren with string-keyed table entries.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {

            for (int i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Zeroing is required here: the range branches of
            // ParameterWerteInAltesReglerabbildKopieren only OR bits into bytes 4–24 and 323–325,
            // so any bit not set by a parameter must already be 0.
            Regler.aDatentraegerabbild[4] = 0x0;
            Regler.aDatentraegerabbild[5] = 0x0;
            Regler.aDatentraegerabbild[6] = 0x0;
            Regler.aDatentraegerabbild[7] = 0x0;
            Regler.aDatentraegerabbild[8] = 0x0;
            Regler.aDatentraegerabbild[9] = 0x0;
            Regler.aDatentraegerabbild[10] = 0x0;
            Regler.aDatentraegerabbild[11] = 0x0;
            Regler.aDatentraegerabbild[12] = 0x0;
            Regler.aDatentraegerabbild[13] = 0x0;
            Regler.aDatentraegerabbild[14] = 0x0;
            Regler.aDatentraegerabbild[15] = 0x0;
            Regler.aDatentraegerabbild[16] = 0x0;
            Regler.aDatentraegerabbild[17] = 0x0;
            Regler.aDatentraegerabbild[18] = 0x0;
            Regler.aDatentraegerabbild[19] = 0x0;
            Regler.aDatentraegerabbild[20] = 0x0;
            Regler.aDatentraegerabbild[21] = 0x0;
            Regler.aDatentraegerabbild[22] = 0x0;
            Regler.aDatentraegerabbild[23] = 0x0;
            Regler.aDatentraegerabbild[24] = 0x0;
            Regler.aDatentraegerabbild[323] = 0x0;
            Regler.aDatentraegerabbild[324] = 0x0;
            Regler.aDatentraegerabbild[325] = 0x0;
            Regler.aDatentraegerabbild[326] = 0x0;
            Regler.aDatentraegerabbild[327] = 0x0;
            Regler.aDatentraegerabbild[328] = 0x0;


            // Every value written after the fill comes from this call; bytes it doesn't reach keep
            // 0xFF or 0.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }



        /// <summary>
        /// Decodes each parameter's bytes from the image into the tree item's Value string. The
        /// entry for a parameter is found through its communicationItem or, in Convert mode,
        /// through the convertParameters map kept in the AppDomain. The entry's strType picks the
        /// decoding, and strSubType supplies a length, a bit number or a second offset.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int Entrie_ind = -1;
            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            Dictionary<int, string> dcConvertValues = null;
            // With no protocol selected there is no entry table to decode against, and every Value
            // stays unchanged.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            IDictionary<int, IXRIRIO.CoreObjects.IBaseParameter> dcParam = db.versionTableInternal.currentParameterTable.parameters;
            // The OperatingMode value must implement IOperatingMode. Otherwise the as-cast yields
            // null and getAction throws outside the item loop, which ends the whole method.
            TV4Interfaces.TTV4Action operatingAction = (db.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();
            // The convert map is fetched only in Convert mode. In other modes, items without a
            // communicationItem are skipped below.
            if (dcParam != null && operatingAction == TV4Interfaces.TTV4Action.Convert)
            {
                dcConvertValues = System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }
            for (int anzahl = 0; anzahl < a_data.Count; anzahl++)
            {
                // Each item is handled in its own try. A missing table entry, a bad strSubType or
                // an offset past the image end leaves that item's Value as it was, and the loop
                // continues.
                try
                {
                    if (a_data[anzahl] is IBaseParameter)
                    {

                        int nParamID = (a_data[anzahl] as IBaseParameter).id;
                        // communicationItem holds the entry number as a decimal string.
                        // Convert.ToInt32 throws on other text, which the catch turns into a
                        // skipped item.
                        Entrie_ind = (a_data[anzahl].communicationItem != null) ? Convert.ToInt32(a_data[anzahl].communicationItem) : -1;
                        // The map is only a fallback, keyed by parameter id, and is consulted only
                        // when the item has no entry number of its own.
                        if (Entrie_ind == -1 && dcConvertValues != null && dcConvertValues.ContainsKey(nParamID) && dcConvertValues[nParamID] != null)
                        {
                            Entrie_ind = Convert.ToInt32(dcConvertValues[nParamID]);
                        }
                        // Reached only when neither source gave an entry number.
                        if (Entrie_ind == -1 && a_data[anzahl].communicationItem == null)
                        {
                            continue;
                        }
                        DB_ENTRY dbEntry;
                        if (Entrie_ind != -1)
                        {
                            // Entries found by number go through the external GetXMLData that
                            // takes the index. The local overload is used only when the
                            // communicationItem itself parses to −1.
                            dbEntry = Trovis5578_2_TV4.Utility.GetXMLData(Entrie_ind, dbSPPTabelle);
                        }
                        else
                        {
                            dbEntry = GetXMLData(a_data[anzahl], dbSPPTabelle);
                        }
                        // strType holds the DataType as its integer value; a non-numeric type
                        // throws and the item is skipped.
                        DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                        int nStrLength = 0, mask_shift = 0;
                        int mask = 0;
                        int temp_1 = 0, temp_3 = 0, temp_0 = 0;
                        int iTemperatureTemp = 0;
                        int iLowerRange = 99999;
                        // strSubType is read per type: a byte count for ByteArray and Text, a
                        // selector for ByteWMZ1ModeOrTariff, "shift,offset" for ErrMsgCodeFrom2Reg
                        // and a bit number for every other type. With an empty strSubType, mask
                        // stays 0, so the bit types decode as 0.
                        if (dbEntry.strSubType != "")
                        {
                            if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                            {
                                nStrLength = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                iTemperatureTemp = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                // For "3,120" the comma sits at index 1, so iLowerRange becomes
                                // 120, the offset of the second word, and mask_shift becomes 3,
                                // giving a mask of 8.
                                temp_1 = dbEntry.strSubType.IndexOf(',');
                                iLowerRange = int.Parse(dbEntry.strSubType.Substring(temp_1 + 1));
                                mask_shift = int.Parse(dbEntry.strSubType.Substring(0, temp_1));
                                mask = 1 << mask_shift;
                            }
                            else
                            {
                                // Every other type with a non-empty strSubType must hold an
                                // integer here, even types that never use the mask; a non-numeric
                                // value throws and the item keeps its old Value.
                                mask_shift = int.Parse(dbEntry.strSubType);
                                mask = 1 << mask_shift;
                            }
                        }
                        int IntberechnungValueTemp = 0, ret = 0;
                        switch (nDatentyp)
                        {

                            // Byte and ByteNoOffset decode the same way: the raw byte as a decimal
                            // string from 0 to 255.
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                a_data[anzahl].Value = (Regler.aDatentraegerabbild[dbEntry.nPos]).ToString();
                                break;
                            // Two bits form one of three codes. If the bit in the word at
                            // iLowerRange is 0, the code is 2; otherwise it is the bit at nPos. So
                            // the pair (nPos bit, iLowerRange bit) gives (1,1) → 1, (0,1) → 0 and
                            // (x,0) → 2, which matches what the writers store.
                            case DataType.ErrMsgCodeFrom2Reg:
                                IntberechnungValueTemp = 0;
                                temp_3 = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos)) & mask) >> mask_shift;

                                if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, iLowerRange) & mask) >> mask_shift) == 0)
                                {
                                    IntberechnungValueTemp = 2;
                                }
                                else
                                {
                                    IntberechnungValueTemp = temp_3;
                                }
                                a_data[anzahl].Value = IntberechnungValueTemp.ToString();
                                break;
                            case DataType.BitsInByte:
                                // Two bytes are read, so bit numbers 8–15 reach the following
                                // byte. On little-endian hosts mask_shift 10 tests bit 2 of byte
                                // nPos+1. The result is 0 or 1.
                                IntberechnungValueTemp = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & mask) >> mask_shift);
                                a_data[anzahl].Value = IntberechnungValueTemp.ToString();
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Selector 1 yields the low seven bits, 0–127. Any other selector
                                // keeps only bit 7, unshifted, so the Value is 0 or 128.
                                if (iTemperatureTemp == 1)
                                {
                                    a_data[anzahl].Value = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7F).ToString();
                                }
                                else
                                {
                                    a_data[anzahl].Value = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80).ToString();
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Read as unsigned, so the bytes FF FF give 65535, not −1.
                                ret = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                a_data[anzahl].Value = ret.ToString();
                                break;
                            case DataType.ByteTemp:
                                temp_0 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                // Bytes 0–234 map to −30…204, and bytes 235–255 wrap to −50…−30.
                                // For example, 80 gives 50 and 250 gives −35.
                                ret = 0 <= temp_0 && temp_0 <= 234 ? temp_0 - 30 : temp_0 - 285;
                                a_data[anzahl].Value = ret.ToString();
                                break;
                            case DataType.ByteRoomRef:
                                temp_1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                // Stored in half units, so byte 41 gives 20.5. ToString uses the
                                // current culture, so the decimal separator may be a comma.
                                double temp_2 = (double)temp_1;
                                a_data[anzahl].Value = (temp_2 / 2).ToString();
                                break;
                            // The word holds the month in its high byte and the day in its low
                            // byte. SetDayOfYear turns that into a day-of-year string using the
                            // current year's month lengths.
                            case DataType.DayOfYear:
                                ret = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                string strDX = "";
                                SetDayOfYear((ret >> 8) & 0xFF, ret & 0xFF, ref strDX);
                                a_data[anzahl].Value = strDX;
                                break;
                            case DataType.Text:
                                // Reads exactly nStrLength ASCII bytes and trims NUL padding from
                                // both ends. Bytes above 0x7F decode as '?'.
                                string strTemp = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nStrLength).Trim('\0');
                                a_data[anzahl].Value = strTemp;
                                break;
                            case DataType.ByteArray:
                                // Renders nStrLength bytes as two uppercase hex digits each; the
                                // bytes 1F A0 give "1FA0".
                                StringBuilder builder = new StringBuilder(nStrLength * 2);
                                for (int i = 0; i < nStrLength; i++)
                                {
                                    byte x = Regler.aDatentraegerabbild[i + dbEntry.nPos];
                                    builder.Append(HEX_TABLE[x >> 4]);
                                    builder.Append(HEX_TABLE[x & 0xF]);
                                }
                                a_data[anzahl].Value = builder.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Encodes every tree item that has a communicationItem into the image, the reverse of
        /// ParameterWerteAuslesen. Items sharing an entry number from the two duplicate lists are
        /// reconciled first, so only one value reaches the shared bytes; which one depends on item
        /// order, default state and flags.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IBaseParameter paramToBeCopied;
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange. Column 0 records whether
            // a flagged item with that number was already seen, and column 1 holds the a_data
            // index of that first item.
            int[,] aDoppelteSDCEintraegeMitAndererRangeTemperature = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            // The mode is read before the protocol check, so a missing or differently typed
            // OperatingMode throws even when nothing would be written.
            TV4Interfaces.TTV4Action operatingMode = ((TV4Interfaces.IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"))).getAction();
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            for (int anzahl = 0; anzahl < a_data.Count; anzahl++)
            {
                try
                {
                    // Only parameters bound to an entry number are written; directory items and
                    // unbound parameters leave the bytes untouched.
                    if (a_data[anzahl] is IBaseParameter && a_data[anzahl].communicationItem != null)
                    {
                        DB_ENTRY dbEntry = new DB_ENTRY();
                        dbEntry = GetXMLData(a_data[anzahl], dbSPPTabelle);
                        // The entry number is parsed again as an int for the duplicate lists; it
                        // is the same key that GetXMLData used.
                        int EntrieNr = int.Parse(a_data[anzahl].communicationItem);
                        DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                        int nStrLength = 0, mask_shift = 0;
                        int mask = 0;
                        int temp_1 = 0, temp_3 = 0, temp_0 = 0, second_Bit = 0;
                        int iTemperatureTemp = 0, iLowerRange = 99999;
                        if (dbEntry.strSubType != "")
                        {

                            if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                            {
                                nStrLength = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                iTemperatureTemp = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                temp_1 = dbEntry.strSubType.IndexOf(',');
                                iLowerRange = int.Parse(dbEntry.strSubType.Substring(temp_1 + 1));
                                mask_shift = int.Parse(dbEntry.strSubType.Substring(0, temp_1));
                                mask = 1 << mask_shift;
                            }
                            else
                            {
                                mask_shift = int.Parse(dbEntry.strSubType);
                                mask = 1 << mask_shift;
                            }
                        }
                        bool IstEintragRelevant = true;
                        paramToBeCopied = (IBaseParameter)a_data[anzahl];
                        byte Conversionbyte = 0;
                        // Duplicate handling applies only to items carrying FlagHide or
                        // FlagVisible. Items with neither flag are written directly, even if their
                        // entry number is listed.
                        if ((a_data[anzahl].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide || (a_data[anzahl].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                        {
                            for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                            {
                                // The first flagged item with a listed number is remembered but
                                // not written; each later one is written. A listed number that
                                // occurs only once among flagged items is therefore never written
                                // here.
                                if (EntrieNr == aDoppelteSDCEintraegeMitAndererRange[i])
                                {
                                    IstEintragRelevant = false;

                                    if (aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 0] == 0)
                                    {
                                        aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 0] = 1;
                                        aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 1] = anzahl;
                                    }
                                    else
                                    {
                                        IstEintragRelevant = true;
                                        if (a_data[anzahl].intValue != a_data[aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 1]].intValue)
                                        {
                                            // If the later copy still holds its default while the
                                            // first copy differs, the later copy takes the first
                                            // copy's value, unless its number is in the second
                                            // list. So a first copy of 5 and a later copy at
                                            // default 3 write 5.
                                            if (a_data[anzahl].intValue == Convert.ToInt32(a_data[anzahl].defaultValue))
                                            {
                                                ITreeItem maxOfEntries = a_data[anzahl];
                                                if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains<int>(EntrieNr))
                                                {
                                                    maxOfEntries.intValue = a_data[aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 1]].intValue;
                                                }
                                            }
                                            else
                                            {
                                                // If the later copy was edited and its number is in
                                                // the second list, the first copy takes the later
                                                // value, but only when the first copy lacks
                                                // FlagVisible.
                                                if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains<int>(EntrieNr) && (a_data[aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
                                                {
                                                    a_data[aDoppelteSDCEintraegeMitAndererRangeTemperature[i, 1]].Value = a_data[anzahl].Value;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Reset so that the Byte overflow path below writes 0 unless it computes a
                        // byte itself.
                        Conversionbyte = 0x0;

                        if (IstEintragRelevant)
                        {
                            // For listed numbers, another item with the same communicationItem and
                            // a different Value may supply the bytes instead. The first such item
                            // whose flags hold any bit besides FlagHide wins.
                            if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains<int>(EntrieNr) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains<int>(EntrieNr))
                            {
                                IEnumerable<ITreeItem> collection = from c in a_data
                                                                    where c is IBaseParameter && c.communicationItem == ((ITreeItem)paramToBeCopied).communicationItem
                                                                    select c;
                                // Count and the later First re-run the LINQ queries over a_data,
                                // so they see the values as changed by the reconciliation above.
                                if (collection.Count<ITreeItem>() > 1)
                                {
                                    IEnumerable<ITreeItem> collection2 = from x in collection
                                                                         where x.Value != ((ITreeItem)paramToBeCopied).Value
                                                                         select x;
                                    if (collection2.Count<ITreeItem>() > 0)
                                    {
                                        IEnumerable<ITreeItem> source = from s in collection2
                                                                        where (s.parameterFlags & ~TParameterFlags.FlagHide) != 0
                                                                        select s;
                                        source.Count<ITreeItem>();
                                        // First throws when no candidate has such a flag; the
                                        // empty catch then keeps the current item as the source.
                                        try
                                        {
                                            paramToBeCopied = (IBaseParameter)source.First<ITreeItem>();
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
                                        // Convert.ToByte throws OverflowException for values
                                        // outside 0–255, and the catch handles that case within
                                        // the same case label.
                                        Conversionbyte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = Conversionbyte;
                                        break;
                                    }
                                    catch (OverflowException)
                                    {
                                        // The value is split only in LoadFile mode, for parameter
                                        // id 6 above 255: the low byte goes here and the high part
                                        // into parameter id 8. 300 (0x12C) writes 44 and sets id 8
                                        // to 1; 5000 (0x1388) writes 136 and sets id 8 to 1. Any
                                        // other overflow writes 0.
                                        if (operatingMode == TV4Interfaces.TTV4Action.LoadFile && paramToBeCopied.id == 6 && ((ITreeItem)paramToBeCopied).intValue > 255)
                                        {
                                            int iZfBitMasked = 0;
                                            if (((ITreeItem)paramToBeCopied).intValue >= 4096)
                                            {
                                                // From 4096 upward the high part starts at bit 12
                                                // instead of 8.
                                                Conversionbyte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xFF);
                                                iZfBitMasked = (((ITreeItem)paramToBeCopied).intValue & (-4096)) >> 12;
                                            }
                                            else
                                            {
                                                Conversionbyte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xFF);
                                                iZfBitMasked = (((ITreeItem)paramToBeCopied).intValue & (-256)) >> 8;
                                            }
                                            // Parameter 8's bytes are written when the loop
                                            // reaches that item, so this new value gets into the
                                            // image only if that item comes after parameter 6 in
                                            // a_data.
                                            IEnumerable<ITreeItem> collection3 = from c in a_data
                                                                                 where c is IBaseParameter && (c as IBaseParameter).id == 8
                                                                                 select c;
                                            if (collection3.Count<ITreeItem>() > 0)
                                            {
                                                collection3.First<ITreeItem>().intValue = iZfBitMasked;
                                            }
                                        }
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = Conversionbyte;
                                        break;
                                    }
                                case DataType.BitsInByte:
                                    // Bits 0–7 stay within byte nPos: the target bit is cleared
                                    // and the value ORed in at that position. With mask_shift 3
                                    // and value 1, byte 0xF0 becomes 0xF8.
                                    if (mask_shift <= 7)
                                    {
                                        temp_0 = Regler.aDatentraegerabbild[dbEntry.nPos] & (~mask);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                        Conversionbyte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)Regler.aDatentraegerabbild[dbEntry.nPos] | (int)Conversionbyte << mask_shift);
                                        break;
                                    }
                                    else
                                    {
                                        // Bits 8–15 span two bytes. The pair is combined low byte
                                        // first, the bit is cleared and set, and both bytes are
                                        // written back. With mask_shift 10 and value 1, the bytes
                                        // 00 00 become 00 04.
                                        temp_0 = 0;
                                        Conversionbyte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                        temp_0 = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                        temp_0 += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                        temp_0 &= ~mask;
                                        temp_0 |= (Conversionbyte << mask_shift);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(temp_0 >> 8);
                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        temp_1 = 0;
                                        second_Bit = 0;

                                        // Maps the code to two bits, the inverse of the decoding:
                                        // 2 → (0,0), 1 → (1,1), 0 → (0,1). Any other value leaves
                                        // both bits 0, so it reads back as 2.
                                        if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 2)
                                        {
                                            temp_1 = 0;
                                            second_Bit = 0;
                                        }
                                        if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 1)
                                        {
                                            temp_1 = 1;
                                            second_Bit = 1;
                                        }
                                        if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 0)
                                        {
                                            temp_1 = 0;
                                            second_Bit = 1;
                                        }
                                        // The same shift and mask apply to both words, at nPos and
                                        // at iLowerRange, so this type needs a "shift,offset"
                                        // strSubType. Without it iLowerRange stays 99999, the
                                        // index throws and the item is skipped.
                                        if (mask_shift <= 7)
                                        {

                                            temp_0 = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]) & (~mask);
                                            temp_3 = (int)Regler.aDatentraegerabbild[iLowerRange] & (~mask);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                            Regler.aDatentraegerabbild[iLowerRange] = (byte)temp_3;
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(((int)Regler.aDatentraegerabbild[dbEntry.nPos]) | (temp_1 << mask_shift));
                                            Regler.aDatentraegerabbild[iLowerRange] = (byte)(((int)Regler.aDatentraegerabbild[iLowerRange]) | (second_Bit << mask_shift));
                                        }
                                        else
                                        {

                                            temp_0 = 0;
                                            temp_3 = 0;
                                            temp_0 = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                            temp_0 += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                                            temp_3 = (int)Regler.aDatentraegerabbild[iLowerRange];
                                            temp_3 += (int)Regler.aDatentraegerabbild[iLowerRange + 1] << 8;

                                            temp_0 &= ~mask;
                                            temp_3 &= ~mask;
                                            temp_0 |= (temp_1 << mask_shift);
                                            temp_3 |= (second_Bit << mask_shift);

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(temp_0 >> 8);

                                            Regler.aDatentraegerabbild[iLowerRange] = (byte)temp_3;
                                            Regler.aDatentraegerabbild[iLowerRange + 1] = (byte)(temp_3 >> 8);
                                        }
                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (iTemperatureTemp == 1)
                                    {
                                        // Selector 1 keeps bit 7 and puts the value into the low
                                        // seven bits. Otherwise bits 0–6 are kept and the value is
                                        // ORed in, which expects 0 or 128 to set bit 7.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = unchecked((byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) | (int)Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                        break;
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = unchecked((byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7F));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) | (int)Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Values outside 0–65535 throw and the item is skipped. temp_3
                                    // is an int, so GetBytes returns four bytes and only the first
                                    // two are copied, which are the low 16 bits on little-endian
                                    // hosts.
                                    temp_3 = Convert.ToUInt16(((ITreeItem)paramToBeCopied).intValue);
                                    Array.Copy(BitConverter.GetBytes(temp_3), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                case DataType.ByteTemp:
                                    // Values from −30 to 204 are shifted by +30 into 0–234,
                                    // anything else by +285; so −35 becomes 250 and 50 becomes 80.
                                    // Results outside 0–255 make Convert.ToByte throw, and the
                                    // item keeps its old byte.
                                    temp_0 = Convert.ToInt16(((ITreeItem)paramToBeCopied).intValue);
                                    temp_3 = -30 <= temp_0 && temp_0 <= 204 ? temp_0 + 30 : temp_0 + 285;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(temp_3);
                                    break;
                                case DataType.ByteRoomRef:
                                    // Stored in half units and truncated toward zero, so 20.5 and
                                    // 20.7 both become 41.
                                    temp_3 = (int)(((ITreeItem)paramToBeCopied).doubleValue * 2);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(temp_3);
                                    break;
                                case DataType.DayOfYear:
                                    // Value must be a day-of-year number. GetDate turns it into
                                    // month and day bytes; 64 becomes 0x0305, March 5, in a
                                    // non-leap year.
                                    temp_3 = GetDate(((ITreeItem)paramToBeCopied).Value);
                                    Array.Copy(BitConverter.GetBytes(temp_3), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                case DataType.Text:
                                    {
                                        // Writes exactly nStrLength bytes: longer text is cut and
                                        // shorter text is padded with NULs.
                                        byte[] bytes = Encoding.ASCII.GetBytes(((ITreeItem)paramToBeCopied).Value);
                                        for (int j = 0; j < nStrLength; j++)
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < bytes.Length) ? bytes[j] : (byte)0;
                                        }
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        int numEntriesToInsert = ((ITreeItem)paramToBeCopied).Value.Length;
                                        string Conversionstring = ((ITreeItem)paramToBeCopied).Value;
                                        // The hex string is padded with '0' to two digits per byte
                                        // and read pair by pair, so "1FA" for two bytes becomes 1F
                                        // A0. Extra digits are ignored, and a non-hex pair throws
                                        // and skips the item.
                                        for (int i = numEntriesToInsert; i < nStrLength * 2; i++)
                                        {
                                            Conversionstring = Conversionstring + "0";
                                        }
                                        for (int j = 0; j < nStrLength; j++)
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(Conversionstring.Substring(j * 2, 2), 16);
                                        }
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
        /// Builds the image from an older parameter list, taking each value from the current
        /// parameter table by Id. Ids in fixed ranges are packed as single bits into the zeroed
        /// flag bytes, and the rest are encoded through dbSPPTabelle, keyed by the
        /// communicationItem string. Ids listed in liEditierteWerteLautDatei are written again
        /// after the first loop, so their values are the last to reach the image.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, RENVOTIXAnbindung.Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> konsistenzparameter = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> relevanteEintraegenochNichtErledigt = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            for (int anzahl = 0; anzahl < Olda_data.Count; anzahl++)
            {
                try
                {
                    // The value comes from the current parameter table, not from the old entry; an
                    // Id missing there throws and the entry is skipped.
                    string strValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[anzahl].Id)]).Value;
                    string strValueOriginal = strValue;
                    // Decimals are reduced to integers. A ".999" fraction rounds the integer part
                    // up ("4.999" → "5"), and any other fraction is cut off ("4.5" → "4").
                    // strValueOriginal keeps the unreduced text.
                    if (strValue.Contains("."))
                    {
                        if (strValue.Contains(".999"))
                        {
                            strValue = (int.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strValue = strValue.Substring(0, strValue.IndexOf("."));
                        }
                    }
                    int Parameternummer = int.Parse(Olda_data[anzahl].Id);

                    // Ids in lisInKonsistenteFlagVar are dropped here, before the range checks and
                    // the queueing.
                    if (!lisInKonsistenteFlagVar.Contains(Olda_data[anzahl].Id))
                    {
                        // Ids 301–323 map to bit (id − 300) mod 8 of byte 4 + (id − 300) / 8, so
                        // 310 sets bit 2 of byte 5. The bits are only ORed in, so the value must
                        // be 0 or 1 on a byte that starts at 0. The ranges below follow the same
                        // pattern with their own base bytes.
                        if (Parameternummer > 300 && Parameternummer < 324)
                        {
                            int index = Parameternummer - 300;
                            int Abbildstelle = 4 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 400 && Parameternummer < 424)
                        {
                            // Ids 401–423 use bytes 7–9.
                            int index = Parameternummer - 400;
                            int Abbildstelle = 7 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 2300 && Parameternummer < 2324)
                        {
                            // The offset subtracted here is 500, not the 2300 of the range check.
                            // Ids 2301–2323 therefore compute byte 25 + 1801..1823 / 8, which is
                            // 250–252. These bytes are not zeroed beforehand, so the target bit is
                            // cleared before the OR.
                            int index = Parameternummer - 500;
                            int Abbildstelle = 25 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)(((int)Regler.aDatentraegerabbild[Abbildstelle] & ~(1 << second_Bit)) | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 600 && Parameternummer < 624)
                        {
                            // Ids 601–623 use bytes 10–12.
                            int index = Parameternummer - 600;
                            int Abbildstelle = 10 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 700 && Parameternummer < 724)
                        {
                            // Ids 701–723 use bytes 13–15.
                            int index = Parameternummer - 700;
                            int Abbildstelle = 13 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 800 && Parameternummer < 824)
                        {
                            // Ids 801–823 use bytes 16–18.
                            int index = Parameternummer - 800;
                            int Abbildstelle = 16 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 900 && Parameternummer < 924)
                        {
                            // Ids 901–923 use bytes 19–21.
                            int index = Parameternummer - 900;
                            int Abbildstelle = 19 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 1000 && Parameternummer < 1024)
                        {
                            // Ids 1001–1023 use bytes 22–24; 1023 gives index 23, which is byte
                            // 24, bit 7.
                            int index = Parameternummer - 1000;
                            int Abbildstelle = 22 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else if (Parameternummer > 2412 && Parameternummer < 2436)
                        {
                            // Ids 2413–2435 use bytes 323–325; 2413 gives index 1, which is byte
                            // 323, bit 1. The exclusive lower bound means bit 0 of the first base
                            // byte is never set in this or the other offset-matching ranges.
                            int index = Parameternummer - 2412;
                            int Abbildstelle = 323 + (index) / 8;
                            int second_Bit = (index) % 8;
                            Regler.aDatentraegerabbild[Abbildstelle] = (byte)((int)Regler.aDatentraegerabbild[Abbildstelle] | (int.Parse(strValue) << second_Bit));
                        }
                        else
                        {
                            // Ids named in liEditierteWerteLautDatei are queued for the second
                            // loop; they are still written now if the table allows it.
                            if (liEditierteWerteLautDatei.Contains<string>(Parameternummer.ToString()))
                            {
                                relevanteEintraegenochNichtErledigt.Add(Olda_data[anzahl]);

                            }
                            // Entries with a table entry carrying either offline flag are written
                            // now, with the type picking the encoding. ByteRoomRef and Text get
                            // the unreduced text, so half units and dots survive.
                            if (dbSPPTabelle.ContainsKey(Olda_data[anzahl].communicationItem))
                            {
                                DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[anzahl].communicationItem];
                                if (dbEntry.bOfflineWrite == true || dbEntry.bOfflineRead == true)
                                {
                                    string ItemKey = Olda_data[anzahl].communicationItem;
                                    DB_ENTRY dbEntry2 = dbSPPTabelle[ItemKey];
                                    InsertItemToOldAbbild((DataType)(int.Parse(dbEntry2.strType)), ((DataType)(int.Parse(dbEntry2.strType)) == DataType.ByteRoomRef || (DataType)(int.Parse(dbEntry2.strType)) == DataType.Text) ? strValueOriginal : strValue, dbEntry2, Regler, Olda_data[anzahl]);
                                }
                            }
                            else
                            {
                                konsistenzparameter.Add(Olda_data[anzahl]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Builds "&10", "&11" and so on from lisKonsistenteFlagVar. Queued entries whose
            // communicationItem equals one of these are not written again.
            List<string> sKonsistentVarNames = new List<string>();
            for (int anzahl = 0; anzahl < lisKonsistenteFlagVar.Count; anzahl++)
            {
                sKonsistentVarNames.Add(String.Format("&{0}", lisKonsistenteFlagVar[anzahl]));
            }
            // Second pass over the queued entries. It runs after the first loop, so these values
            // overwrite anything other entries wrote into the same bytes. Unlike the first pass,
            // only bOfflineWrite allows a write.
            for (int i = 0; i < relevanteEintraegenochNichtErledigt.Count; i++)
            {
                try
                {
                if (!sKonsistentVarNames.Contains(relevanteEintraegenochNichtErledigt[i].communicationItem))
                {
                    // Recomputes the reduced and original value exactly as the first loop does.
                    string strValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(relevanteEintraegenochNichtErledigt[i].Id)]).Value;
                    string strValueOriginal = strValue;
                    if (strValue.Contains("."))
                    {
                        if (strValue.Contains(".999"))
                        {
                            strValue = (int.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strValue = strValue.Substring(0, strValue.IndexOf("."));
                        }
                    }
                    if (dbSPPTabelle.ContainsKey(relevanteEintraegenochNichtErledigt[i].communicationItem))
                    {
                        if (dbSPPTabelle[relevanteEintraegenochNichtErledigt[i].communicationItem].bOfflineWrite == true)
                        {
                            string ItemKey = relevanteEintraegenochNichtErledigt[i].communicationItem;
                            DB_ENTRY dbEntry2 = dbSPPTabelle[ItemKey];
                            InsertItemToOldAbbild((DataType)(int.Parse(dbEntry2.strType)), ((DataType)(int.Parse(dbEntry2.strType)) == DataType.ByteRoomRef || (DataType)(int.Parse(dbEntry2.strType)) == DataType.Text) ? strValueOriginal : strValue, dbEntry2, Regler, relevanteEintraegenochNichtErledigt[i]);
                        }
                    }
                    else
                    {
                        // A communicationItem without a table entry is treated as a reference to
                        // an Id. Every '&' is removed, the old entry with that Id is found, and
                        // its communicationItem supplies the position and type. So "&1234" writes
                        // this value where entry 1234 lives, if that entry is offline-writeable.
                        String sConvertedName = relevanteEintraegenochNichtErledigt[i].communicationItem.Replace("&", "");
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            if (Olda_data[j].Id == sConvertedName)
                            {
                                string ItemKey = Olda_data[j].communicationItem;
                                // The search stops at the first matching Id; a missing table entry
                                // or one without bOfflineWrite ends it without a write.
                                if (!dbSPPTabelle.ContainsKey(ItemKey))
                                {
                                    break;
                                }
                                DB_ENTRY dbEntry2 = dbSPPTabelle[ItemKey];
                                if (!dbEntry2.bOfflineWrite)
                                {
                                    break;
                                }
                                // The queued entry is passed along, so the ByteWMZ1ModeOrTariff
                                // case checks its Id, not the Id of the entry whose slot is used.
                                InsertItemToOldAbbild((DataType)(int.Parse(dbEntry2.strType)), ((DataType)(int.Parse(dbEntry2.strType)) == DataType.ByteRoomRef || (DataType)(int.Parse(dbEntry2.strType)) == DataType.Text) ? strValueOriginal : strValue, dbEntry2, Regler, relevanteEintraegenochNichtErledigt[i]);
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
        /// Encodes one value, given as text, at dbEntry.nPos. Unlike the item-based writers it has
        /// no ErrMsgCodeFrom2Reg case, so that type writes nothing, and ByteWMZ1ModeOrTariff is
        /// chosen by the parameter Id instead of strSubType.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, RENVOTIXAnbindung.Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte Conversionbyte = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // Any hex letter switches to base 16, so "1A" gives 26 and "FF" gives 255,
                    // while "10" stays decimal 10.
                    if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1) //weil man Hex-Zugriffe manchmal auch sdcDatenbank wandeln muß
                    {
                        Conversionbyte = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        Conversionbyte = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Conversionbyte;
                    break;
                case DataType.BitsInByte:
                    // strSubType is the bit number. Bits 8–15 go into the second byte, as in
                    // ParameterWerteInReglerabbildKopieren.
                    int mask_shift = int.Parse(dbEntry.strSubType);
                    int mask = 1 << mask_shift;

                    if (mask_shift <= 7)
                    {
                        int temp_0 = (int)Regler.aDatentraegerabbild[dbEntry.nPos] & (~mask);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                        Conversionbyte = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)Regler.aDatentraegerabbild[dbEntry.nPos] | (int)Conversionbyte << mask_shift);
                    }
                    else
                    {
                        int temp_0 = 0;
                        Conversionbyte = Convert.ToByte(sValue);
                        temp_0 = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]);
                        temp_0 += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                        temp_0 &= ~mask;
                        temp_0 |= (Conversionbyte << mask_shift);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(temp_0 >> 8);
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    // Id 832 owns the low seven bits and id 856 owns bit 7 of the same byte, given
                    // as 0 or 128. Any other Id leaves the byte unchanged.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = unchecked((byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) | (int)Convert.ToByte(sValue));
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = unchecked((byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7F));
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) | (int)Convert.ToByte(sValue));
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Parsed as unsigned 16-bit text; "70000" or "-1" throws, and the caller's
                    // catch skips the entry.
                    int ret = Convert.ToUInt16(sValue);
                    Array.Copy(BitConverter.GetBytes(ret), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp:
                    ret = Convert.ToInt16(sValue);
                    // Same mapping as the item writer: "-35" becomes 250 and "50" becomes 80.
                    ret = -30 <= ret && ret <= 204 ? ret + 30 : ret + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(ret);
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so "20.5" means twenty and a half
                    // whatever the machine locale, and is stored as 41.
                    ret = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(ret);
                    break;
                case DataType.DayOfYear:
                    // GetDate expects a day of year, so "64" is stored as 0x0305 in a non-leap
                    // year.
                    ret = GetDate(sValue);

                    Array.Copy(BitConverter.GetBytes(ret), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // Text and ByteArray read their byte count from strSubType here, because no
                    // count was parsed beforehand.
                    int nStrLength = int.Parse(dbEntry.strSubType);
                    byte[] bytes = Encoding.ASCII.GetBytes(sValue);
                    for (int i = 0; i < nStrLength; i++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < bytes.Length) ? bytes[i] : (byte)0;
                    }
                    break;
                case DataType.ByteArray:
                    nStrLength = int.Parse(dbEntry.strSubType);
                    int numEntriesToInsert = sValue.Length;
                    string Conversionstring = sValue;
                    for (int i = numEntriesToInsert; i < nStrLength * 2; i++)
                    {
                        Conversionstring = Conversionstring + "0";
                    }
                    for (int i = 0; i < nStrLength; i++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(Conversionstring.Substring(i * 2, 2), 16);
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Encodes one tree item with the same per-type rules as
        /// ParameterWerteInReglerabbildKopieren. It does no duplicate reconciliation and has no
        /// id-6 overflow split, and any exception is swallowed.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY dbEntry = new DB_ENTRY();

                    // An item whose communicationItem has no table entry throws here, so nothing
                    // is written.
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);
                    int entryNr = int.Parse(a_data.communicationItem);
                    int DTSregNr = 1;

                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                    int nStrLength = 0, mask_shift = 0;
                    int mask = 0;
                    int temp_1 = 0, temp_3 = 0, temp_0 = 0, second_Bit = 0;
                    int iTemperatureTemp = 0, iLowerRange = 99999;
                    // Same strSubType parsing as the bulk reader and writer: a length, a selector,
                    // "shift,offset" or a bit number.
                    if (dbEntry.strSubType != "")
                    {
                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                        {
                            nStrLength = int.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            iTemperatureTemp = int.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            temp_1 = dbEntry.strSubType.IndexOf(',');
                            iLowerRange = int.Parse(dbEntry.strSubType.Substring(temp_1 + 1));
                            mask_shift = int.Parse(dbEntry.strSubType.Substring(0, temp_1));
                            mask = 1 << mask_shift;
                        }
                        else
                        {
                            mask_shift = int.Parse(dbEntry.strSubType);
                            mask = 1 << mask_shift;
                        }
                    }
                    byte Conversionbyte = 0;
                    if (DTSregNr != 0)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Values outside 0–255 throw here, before the byte is touched.
                                Conversionbyte = Convert.ToByte((a_data).intValue);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Conversionbyte;
                                break;
                            case DataType.BitsInByte:
                                if (mask_shift <= 7)
                                {
                                    temp_0 = Regler.aDatentraegerabbild[dbEntry.nPos] & (~mask);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                    Conversionbyte = Convert.ToByte((a_data).intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)Regler.aDatentraegerabbild[dbEntry.nPos] | (int)Conversionbyte << mask_shift);
                                }
                                else
                                {
                                    temp_0 = 0;
                                    Conversionbyte = Convert.ToByte((a_data).intValue);
                                    temp_0 = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]);
                                    temp_0 += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                                    temp_0 &= ~mask;
                                    temp_0 |= (Conversionbyte << mask_shift);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(temp_0 >> 8);
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                temp_1 = 0;
                                second_Bit = 0;

                                // Same code-to-bits table as the bulk writer: 2 → (0,0), 1 →
                                // (1,1), 0 → (0,1).
                                if (Convert.ToByte((a_data).intValue) == 2)
                                {
                                    temp_1 = 0;
                                    second_Bit = 0;
                                }
                                if (Convert.ToByte((a_data).intValue) == 1)
                                {
                                    temp_1 = 1;
                                    second_Bit = 1;
                                }
                                if (Convert.ToByte((a_data).intValue) == 0)
                                {
                                    temp_1 = 0;
                                    second_Bit = 1;
                                }
                                if (mask_shift <= 7)
                                {
                                    temp_0 = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]) & (~mask);
                                    temp_3 = (int)Regler.aDatentraegerabbild[iLowerRange] & (~mask);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                    Regler.aDatentraegerabbild[iLowerRange] = (byte)temp_3;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)Regler.aDatentraegerabbild[dbEntry.nPos] | (temp_1 << mask_shift));
                                    Regler.aDatentraegerabbild[iLowerRange] = (byte)((int)Regler.aDatentraegerabbild[iLowerRange] | (second_Bit << mask_shift));
                                }
                                else
                                {
                                    temp_0 = 0;
                                    temp_3 = 0;
                                    temp_0 = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]);
                                    temp_0 += (int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                                    temp_3 = ((int)Regler.aDatentraegerabbild[iLowerRange]);
                                    temp_3 += (int)Regler.aDatentraegerabbild[iLowerRange + 1] << 8;

                                    temp_0 &= ~mask;
                                    temp_3 &= ~mask;
                                    temp_0 |= (temp_1 << mask_shift);
                                    temp_3 |= (second_Bit << mask_shift);

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)temp_0;
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(temp_0 >> 8);

                                    Regler.aDatentraegerabbild[iLowerRange] = (byte)temp_3;
                                    Regler.aDatentraegerabbild[iLowerRange + 1] = (byte)(temp_3 >> 8);
                                }
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (iTemperatureTemp == 1)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = unchecked((byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80));
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) | (int)Convert.ToByte((a_data).intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = unchecked((byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7F));
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((int)(Regler.aDatentraegerabbild[dbEntry.nPos]) | (int)Convert.ToByte((a_data).intValue));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Values outside 0–65535 throw; otherwise the first two of the
                                // int's four bytes are copied.
                                temp_3 = Convert.ToUInt16((a_data).intValue);
                                Array.Copy(BitConverter.GetBytes(temp_3), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                temp_0 = Convert.ToInt16((a_data).intValue);
                                temp_3 = -30 <= temp_0 && temp_0 <= 204 ? temp_0 + 30 : temp_0 + 285;
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(temp_3);
                                break;
                            case DataType.ByteRoomRef:
                                // Half units, truncated: 20.5 and 20.7 both give 41.
                                temp_3 = (int)((a_data).doubleValue * 2);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(temp_3);
                                break;
                            case DataType.DayOfYear:
                                temp_3 = GetDate((a_data).Value);
                                Array.Copy(BitConverter.GetBytes(temp_3), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                // Exactly nStrLength bytes are written, cut or padded with NULs.
                                byte[] bytes = Encoding.ASCII.GetBytes((a_data).Value);
                                for (int i = 0; i < nStrLength; i++)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < bytes.Length) ? bytes[i] : (byte)0;
                                }
                                break;
                            case DataType.ByteArray:
                                {
                                    // Padded with '0' to two hex digits per byte before the pairs
                                    // are parsed.
                                    int numEntriesToInsert = (a_data).Value.Length;
                                    string Conversionstring = (a_data).Value;
                                    for (int i = numEntriesToInsert; i < nStrLength * 2; i++)
                                    {
                                        Conversionstring = Conversionstring + "0";
                                    }
                                    for (int i = 0; i < nStrLength; i++)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(Conversionstring.Substring(i * 2, 2), 16);
                                    }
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
        /// <summary>
        /// Looks up the table entry whose key is the item's communicationItem parsed as an int. An
        /// unknown key throws KeyNotFoundException, which the callers' catch blocks turn into a
        /// skipped item.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY dbEntry = new DB_ENTRY();
            int iTemp = Convert.ToInt32(stTreeItem.communicationItem);
            return dbSPPTabelle[iTemp];
        }
        /// <summary>
        /// Converts month and day to a day of year by adding the lengths of the months before
        /// nMonth in the current year. Month 3, day 5 gives 64, or 65 in a leap year. The result
        /// comes back through strDatex, the return value is always 0, and a month of 14 or more
        /// makes DaysInMonth throw.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int i = 1;
            int nDaySum = 0;

            while (i < nMonth)
            {
                nDaySum = nDaySum + DateTime.DaysInMonth(DateTime.Now.Year, i);
                i++;
            }
            nDaySum = nDaySum + nDay;
            strDatex = nDaySum.ToString();
            // Traces every decoded date.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: adds the current year's month lengths until they reach the day
        /// of year and returns (month &lt;&lt; 8) + day. For 64 the sums 31, 59, 90 stop in March,
        /// giving day 64 − 59 = 5 and 0x0305. Values of 0 or less give month 1 with day 0 or less,
        /// and values past the year's last day reach month 13 and throw.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int Month = 1;
            int Day = 0;
            int DaysSum = 0;

            int Date4Converison = System.Convert.ToInt32(strDatum);
            while (true)
            {
                DaysSum = DaysSum + DateTime.DaysInMonth(DateTime.Now.Year, Month);
                if (DaysSum >= Date4Converison)
                {
                    break;
                }
                Month++;
            }
            DaysSum = DaysSum - DateTime.DaysInMonth(DateTime.Now.Year, Month);
            Day = Date4Converison - DaysSum;

            // Month in the high byte and day in the low byte; the callers copy the low two bytes
            // of this int.
            return ((Month << 8) + Day);

        }


        /// <summary>
        /// Applies the visibility block to the tree items by walking a_data in a fixed order: the
        /// CO groups with their function blocks and parameters, the PA groups, the time-programme
        /// directories, the items after HANDBETRIEBANFANG and finally the group after
        /// ANFANGWMZCONVERSION. Positions come only from counts and marker names, so a_data must
        /// have exactly the layout those counts describe, or every later flag lands on the wrong
        /// item.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, RENVOTIXAnbindung.Reglerabbild Regler)
        {
            int j = 0, m = 0, i = 0, index = 0, iEntryNumber = 0;
            int temp = 0;
            int[] indices = new int[4];
            int[,] aDoppelteSDCEintraegeMitAndererRangeReal = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // A copy of the struct, but its arrays are the ones held by Regler.
            Verriegelungen Sichtbarkeit = Regler.stSichtbarkeit;
            //Blockkompatibel
            do
            {
                // Moves i to the item right after STARTREGLERABBILD. Without that marker the loop
                // runs past the list and throws.
                i = i + 1;
            }
            while (!(a_data[i - 1].name == "STARTREGLERABBILD"));


            try
            {
                //CO Parametergruppen
                for (m = 0; m < Sichtbarkeit.nCOAnzahl; m++)
                {

                    // Each CO group takes a directory item, an item named with the group number,
                    // and per function block two items before the block's parameters.
                    COStruct COSruct = Sichtbarkeit.astCOs[m];


                    // Directory visibility follows bSichtbar: 0x01 shows the directory, and
                    // anything else hides it.
                    if (COSruct.bSichtbar == 0x01)
                    {
                        a_data[i++].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i++].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    // The item after the directory carries the group number as its name. It must
                    // parse as an integer, or the exception reaches the caller; the number selects
                    // the special case further down.
                    index = Convert.ToInt32(a_data[i].name);
                    ++i;

                    //CO -> Parameter
                    for (int k = 0; k < COSruct.nFBAnzahl; k++)
                    {

                        // Group visibility drives FlagVisible on the block item, while the block's
                        // own bSichtbar drives FlagHide, so an item can be visible in its group
                        // yet hidden.
                        if (COSruct.bSichtbar == 0x01)
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                        FBStruct FBStruct = COSruct.astFBs[k];

                        if (FBStruct.bSichtbar == 0x01)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        i += 2;

                        // A count of 0 hides every item up to FBPARAMETERENDE, still applying the
                        // group's FlagVisible, and then steps past the marker.
                        if (FBStruct.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (COSruct.bSichtbar == 0x01)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            i++;
                        }
                        else
                        {
                            // With a count, each of the next nFBParameterAnzahl items takes its
                            // hide state from aFBParameterSichtbar[j]; j above 29 indexes past the
                            // array and throws.
                            for (j = 0; j < FBStruct.nFBParameterAnzahl; j++)
                            {
                                if (COSruct.bSichtbar == 0x01)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                if (FBStruct.aFBParameterSichtbar[j] == 0x01)
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                }

                                i++;
                            }
                            // For group 9, block index 19 with three listed parameters: unless the
                            // next item is FBPARAMETERENDE, the five items that follow are forced
                            // hidden. Any of them with a range or limit error is reset to its
                            // default, and those error flags are cleared.
                            if (k == 19 & FBStruct.nFBParameterAnzahl == 3 & index == 9)
                            {
                                if (a_data[i].name != "FBPARAMETERENDE")
                                {
                                    for (temp = 0; temp < 5; temp++)
                                    {
                                        a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                        a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        TParameterFlags errorFlags = TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                                        if ((a_data[i].parameterFlags & errorFlags) != 0)
                                        {
                                            a_data[i].Value = a_data[i].defaultValue;
                                            a_data[i].parameterFlags &= ~errorFlags;
                                        }
                                        i++;
                                    }
                                }
                            }
                            // Steps over one item after the block's parameters, the position the
                            // zero-count branch identifies as FBPARAMETERENDE.
                            i++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            try
            {
                //PA Parametergruppen
                for (m = 0; m < Sichtbarkeit.nPAAnzahl; m++)
                {

                    // PA groups follow the CO groups directly, each as a directory item, a
                    // numbered item and nParameterAnzahl parameter items.
                    PAStruct PAStruct = Sichtbarkeit.astPAs[m];

                    if (PAStruct.bSichtbar == 0x01)
                    {
                        a_data[i++].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i++].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    // The directory of PA group number 5 is made visible whatever bSichtbar says.
                    if (Convert.ToInt32(a_data[i].name) == 5)
                    {
                        a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    i++;


                    for (j = 0; j < PAStruct.nParameterAnzahl; j++)
                    {


                        // A PA parameter is shown only if both the group byte and its own byte are
                        // 0x01.
                        if (PAStruct.bSichtbar == 0x01 && PAStruct.aPAParameterSichtbar[j] == 0x01)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags erasureFlags1 = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                            // PAPARAMETERDUMMY items have no entry number, so they are excluded
                            // before int.Parse.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                iEntryNumber = int.Parse(a_data[i].communicationItem);

                                for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                {
                                    if (iEntryNumber == aDoppelteSDCEintraegeMitAndererRange[k])
                                    {
                                        a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // Hidden parameters whose entry number is in
                                        // aDoppelteSDCEintraegeMitAndererRange lose a range error:
                                        // the flags are cleared, Value is reset to the default and
                                        // then clamped into minValue…maxValue through doubleValue.
                                        // A default of 0 with a minValue of 5 ends at 5.
                                        if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~erasureFlags1;
                                            a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[i].Value = a_data[i].defaultValue;
                                            if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                            {
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            }
                                            else if (double.Parse(a_data[i].Value) > a_data[i].maxValue)
                                            {
                                                a_data[i].doubleValue = a_data[i].maxValue;
                                            }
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

            // For each time programme the walk moves to the next item whose runtime type name
            // contains DIRECTORYTABLE, compared case-insensitively, and sets its visibility from
            // aSichtbar[m].
            byte[] aSichtbarZP = Regler.stSichtbarkeit.stZPs.aSichtbar;
            for (m = 0; m < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; m++)
            {

                while (!((System.Object)a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    i++;
                }

                if (aSichtbarZP[m] == 0x01)
                {
                    a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }


                i++;
            }

            byte[] aSichtbarHand = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;


            // The items handled next start right after HANDBETRIEBANFANG; the marker must exist,
            // or the search runs past the list and throws.
            while (!(a_data[i].name == "HANDBETRIEBANFANG"))
            {
                ++i;
            }

            i++;

            // Only nAnzahlItems − 1 items are set, so a count of 5 sets four items and a count of
            // 0 or 1 sets none. Only FlagVisible changes here.
            for (m = 0; m < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; m++)
            {

                if (aSichtbarHand[m] == 0x01)
                {
                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {

                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                i++;
            }

            // From here on, a missing marker ends the method quietly instead of throwing.
            if (i >= a_data.Count) { return; }
            while (!(a_data[i].name == "ANFANGWMZCONVERSION"))
            {
                i++;
                if (i >= a_data.Count)
                {
                    return;
                }
            }

            // The seven items after ANFANGWMZCONVERSION are read as switches, where a nonzero
            // intValue counts as on. Three groups of four parameters follow, at i+8, i+12 and
            // i+16.
            int V841 = a_data[i + 1].intValue;
            bool bTGW = true;
            if (V841 == 0)
            {
                bTGW = false;
            }
            int V881 = a_data[i + 2].intValue;
            bool bSGW = true;
            if (V881 == 0)
            {
                bSGW = false;
            }
            int V882 = a_data[i + 3].intValue;
            bool bSOG1 = true;
            if (V882 == 0)
            {
                bSOG1 = false;
            }
            int V883 = a_data[i + 4].intValue;
            bool bSOG2 = true;
            if (V883 == 0)
            {
                bSOG2 = false;
            }
            int V992 = a_data[i + 5].intValue;
            int V993 = a_data[i + 6].intValue;
            int V994 = a_data[i + 7].intValue;

            //unsichtbare parameter der Wasserübertemperaturabschaltung setzen:
            for (j = 0; j < 4; j++)
            {
                // The groups at i+12 and i+16 start hidden; the blocks below may then copy the i+8
                // group's flags into one of them.
                a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
            }


            // With V841 and V882 nonzero and V993 at 0, the i+12 and i+16 groups stay hidden.
            if ((bTGW & bSOG1) & (V993 == 0))
            {
                for (j = 0; j < 4; j++)
                {
                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // With V841 and V883 nonzero and V992 at 0, the i+12 group takes over the i+8 group's
            // flags, and the i+8 and i+16 groups are hidden.
            if ((bTGW & bSOG2) & (V992 == 0))
            {
                for (j = 0; j < 4; j++)
                {
                    //aktive Parameterflags zurückkopieren des SOG-Status
                    a_data[i + 12 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;

                    //unsichtbare Parameter in SOG setzen:
                    a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    //unsichtbare Paramter in SPLIT setzen:
                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // With V841 and V881 nonzero and V994 at 0, the i+16 group takes over the i+8 flags
            // and the other two are hidden. This runs after the previous block, so if both
            // conditions hold, the flags copied here are the i+8 ones already hidden above, and
            // the i+12 group is hidden again.
            if ((bTGW & bSGW) & (V994 == 0))
            {
                for (j = 0; j < 4; j++)
                {
                    //aktive Parameterflags zurückkopieren des SGW-Status
                    a_data[i + 12 + 4 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;

                    //unsichtbare Parameter in SGW setzen:
                    a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    //unsichtbare Paramter in SPLIT setzen:
                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

        }

        /// <summary>
        /// Clears FlagRangeError together with the lower and upper limit flags on item ni, but only
        /// when its entry number is 117, 118 or 119 and a range error is set. A missing or
        /// non-numeric communicationItem throws inside the try and leaves the flags as they are.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int iItemNr = int.Parse(a_data[ni].communicationItem);
                TParameterFlags ErrorFlagstoCheck = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (iItemNr == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~ErrorFlagstoCheck;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes default values from an image into dcDefaults, keyed by parameter id, with the
        /// same per-type rules as ParameterWerteAuslesen. With a protocol selected, entry numbers
        /// come from communicationItem. Without one, they come only from the convertParameters map
        /// in Convert mode, and in other modes no item is decoded.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int Entrie_ind = -1;
            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            bool bFromSDC = false;
            Dictionary<int, string> dcConvertValues = null;
            // This is the reverse of ParameterWerteAuslesen, which uses the convert map only when
            // a protocol is selected.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                if ((db.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction() == TV4Interfaces.TTV4Action.Convert)
                {
                    dcConvertValues = System.AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                bFromSDC = true;
            }

            for (int anzahl = 0; anzahl < a_data.Count; anzahl++)
            {
                try
                {
                    if (a_data[anzahl] is IBaseParameter)
                    {
                        int nParamID = (a_data[anzahl] as IBaseParameter).id;

                        // With a protocol, an item without a communicationItem gets −1 and is
                        // skipped below.
                        if (bFromSDC)
                        {
                            Entrie_ind = (a_data[anzahl].communicationItem != null) ? Convert.ToInt32(a_data[anzahl].communicationItem) : -1;

                        }
                        else
                        {
                            // Without a protocol, only ids present in the map with a non-null
                            // entry are decoded.
                            if (dcConvertValues != null && dcConvertValues.ContainsKey(nParamID) && dcConvertValues[nParamID] != null)
                            {
                                Entrie_ind = Convert.ToInt32(dcConvertValues[nParamID]);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        if (Entrie_ind == -1 && a_data[anzahl].communicationItem == null)
                        {
                            continue;
                        }
                        DB_ENTRY dbEntry;
                        if (Entrie_ind != -1)
                        {
                            dbEntry = Trovis5578_2_TV4.Utility.GetXMLData(Entrie_ind, dbSPPTabelle);
                        }
                        else
                        {
                            dbEntry = GetXMLData(a_data[anzahl], dbSPPTabelle);
                        }
                        DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                        int nStrLength = 0, mask_shift = 0, mask = 0, temp_1 = 0, temp_3 = 0, temp_0 = 0, iTemperatureTemp = 0, iLowerRange = 99999;
                        if (dbEntry.strSubType != "")
                        {
                            if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                            {
                                nStrLength = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                iTemperatureTemp = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                temp_1 = dbEntry.strSubType.IndexOf(',');
                                iLowerRange = int.Parse(dbEntry.strSubType.Substring(temp_1 + 1));
                                mask_shift = int.Parse(dbEntry.strSubType.Substring(0, temp_1));
                                mask = 1 << mask_shift;
                            }
                            else
                            {
                                mask_shift = int.Parse(dbEntry.strSubType);
                                mask = 1 << mask_shift;
                            }
                        }
                        int IntberechnungValueTemp = 0, ret = 0;
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // The indexer adds or replaces the id's entry, so a later item
                                // with the same id overwrites an earlier default.
                                dcDefaults[((a_data[anzahl] as IBaseParameter)).id] = (Regler.aDatentraegerabbild[dbEntry.nPos]).ToString();
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                IntberechnungValueTemp = 0;
                                temp_3 = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos)) & mask) >> mask_shift;

                                if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, iLowerRange) & mask) >> mask_shift) == 0)
                                {
                                    IntberechnungValueTemp = 2;
                                }
                                else
                                {
                                    IntberechnungValueTemp = temp_3;
                                }
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = IntberechnungValueTemp.ToString();
                                break;
                            case DataType.BitsInByte:
                                IntberechnungValueTemp = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & mask) >> mask_shift);
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = IntberechnungValueTemp.ToString();
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (iTemperatureTemp == 1)
                                {
                                    dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x7F).ToString();
                                }
                                else
                                {
                                    dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = ((Regler.aDatentraegerabbild[dbEntry.nPos]) & 0x80).ToString();
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                ret = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = ret.ToString();
                                break;
                            case DataType.ByteTemp:
                                temp_0 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                // Same temperature mapping as ParameterWerteAuslesen: byte 250
                                // gives −35.
                                ret = 0 <= temp_0 && temp_0 <= 234 ? temp_0 - 30 : temp_0 - 285;
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = ret.ToString();
                                break;
                            case DataType.ByteRoomRef:
                                temp_1 = Regler.aDatentraegerabbild[dbEntry.nPos];
                                double temp_2 = (double)temp_1;
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = (temp_2 / 2).ToString();
                                break;
                            case DataType.DayOfYear:
                                ret = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                string strDX = "";
                                SetDayOfYear((ret >> 8) & 0xFF, ret & 0xFF, ref strDX);
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = strDX;
                                break;
                            case DataType.Text:
                                string strTemp = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nStrLength).Trim('\0');
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = strTemp;
                                break;
                            case DataType.ByteArray:
                                StringBuilder builder = new StringBuilder(nStrLength * 2);
                                for (int i = 0; i < nStrLength; i++)
                                {
                                    byte x = Regler.aDatentraegerabbild[i + dbEntry.nPos];
                                    builder.Append(HEX_TABLE[x >> 4]);
                                    builder.Append(HEX_TABLE[x & 0xF]);
                                }
                                dcDefaults[((a_data[anzahl]) as IBaseParameter).id] = builder.ToString();
                                break;
                            default:
                                break;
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
