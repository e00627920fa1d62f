/*
 * Converts in both directions between a flat list of tree items and a fixed-layout byte image of a
 * controller's data memory, and also sets the items' visibility flags from the same image.
 * ReglerAbbildGenerieren and AltesReglerAbbildGenerieren fill the image with a default and then
 * copy parameter values into it. The first uses the int-keyed SPP table and each item's SDC index;
 * the second uses a parameter file's entries and a string-keyed table.
 * EinzelnenParameterWertInReglerabbildKopieren writes a single item. ReglerdatenImportieren goes
 * the other way: it decodes each item's bytes into its Value, then walks the list by marker names
 * to set visibility and hide flags from the Verriegelungen block. DefaultWerteAuslesen decodes the
 * same bytes into a dictionary instead. All paths share a per-DataType encoding in which the table
 * entry's position is the byte offset and its subtype is a byte count, a bit number or a selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;
using System.Diagnostics;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.RENVOTIXAnbindung_300;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis5573_TV4;
using ParameterEntry = TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry;

namespace IXRIRIO.RENVOTIXAnbindung_300
{
    public static class RENVOTIXAnbindung
    {
        #region Strukturen
        /// <summary>
        /// Pack = 1 removes all padding, so a PAStruct marshals to 1 + 4 + 60 = 65 bytes, with
        /// nParameterAnzahl directly after the flag byte. The structs below use the same packing,
        /// so their field order and SizeConst values fix the unmanaged layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen treats only the value 1 as visible. Any other byte, including
            /// the 0 the constructor sets, hides the PA directory item and all its parameters.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// The number of leading entries of aPAParameterSichtbar that VerriegelungenAuslesen
            /// consumes, one list item each. A count above 60 would index past the array and throw.
            /// </summary>
            public Int32 nParameterAnzahl;
            // nPAParameteranzahl Bytes mit Parametersichtbarkeitsflag.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;
            /// <summary>
            /// The array is allocated only here, so default(PAStruct) or new PAStruct() leaves
            /// aPAParameterSichtbar null. Its length must stay equal to SizeConst so the marshaled
            /// layout matches. The byte parameter widens into the Int32 field.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Marshals to 1 + 4 + 30 = 35 bytes, and COStruct embeds 48 of these inline.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// In VerriegelungenAuslesen, 1 clears FlagHide on the FB's own item and any other
            /// value sets it.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Zero has a special meaning in VerriegelungenAuslesen: every following item up to the
            /// FBPARAMETERENDE marker is hidden instead of being read from aFBParameterSichtbar. A
            /// nonzero count must match the parameter items in the list and be at most 30.
            /// </summary>
            public Int32 nFBParameterAnzahl;
            // nPAParameteranzahl Bytes mit Parametersichtbarkeitsflag.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;
            /// <summary>
            /// Allocates the 30-byte flag array that marshaling expects; a default-constructed
            /// FBStruct leaves it null.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Marshals to 1 + 4 + 48 * 35 = 1685 bytes, because the FB array is embedded by value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// The value 1 gives the CO directory item, and every FB item and FB parameter under
            /// it, FlagVisible. Any other value clears it on all of them.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// The number of astFBs entries that VerriegelungenAuslesen walks for this CO; it must
            /// not exceed 48.
            /// </summary>
            public Int32 nFBAnzahl;
            // Es können max. 48 FBs angezeigt werden.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;
            /// <summary>
            /// Each of the 48 embedded FBStructs is built through its own constructor, so every
            /// nested flag array exists before the struct is marshaled.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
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
        /// Marshals to 4 + 10 = 14 bytes: a count followed by one visibility byte per time program.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen handles this many directory tables after the PA section. More
            /// than 10 would index past aSichtbar.
            /// </summary>
            public Int32 nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst =10)]
            public byte[] aSichtbar;
            public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Marshals to 4 + 50 = 54 bytes: a count followed by 50 visibility bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen applies flags to nAnzahlItems - 1 items after the
            /// HANDBETRIEBANFANG marker. A count of 5 updates 4 items; a count of 0 or 1 updates
            /// none.
            /// </summary>
            public Int32 nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray,SizeConst= 50)]
            public byte[] aSichtbar;
            public HandbetriebStruct(Int32 nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// The complete visibility block marshals to 4 + 10 * 1685 + 4 + 10 * 65 + 14 + 54 = 17576
        /// bytes, with each count placed before its fixed array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// The number of astCOs entries VerriegelungenAuslesen walks, at most 10.
            /// </summary>
            public Int32 nCOAnzahl;
            //Es können nur maximal 10 COs angezeigt werden.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            /// <summary>
            /// The number of astPAs entries walked after all COs, at most 10.
            /// </summary>
            public Int32 nPAAnzahl;
            // Es können max. 10 PA-Parameter angezeigt werden.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;


            public ZeitprogrammeStruct stZPs;

            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds every nested array through the element constructors, so the whole tree is
            /// allocated. The two top-level counts come from the arguments, while all embedded
            /// counts start at zero.
            /// </summary>
            public Verriegelungen( Int32 nCOAnzahlPar=0, Int32 nPAAnzahlPar=0)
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
        /// Marshals to 14 + 256 = 270 bytes and follows the visibility block inside Reglerabbild.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// Allocates both arrays at their SizeConst lengths; a default GlobalsStruct would
            /// leave them null.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[14];
                anInUseSensors = new byte[256];
            }
        };

        /// <summary>
        /// Bundles the raw data-carrier image with the visibility and global blocks. The methods
        /// here take this struct by value, yet their byte writes still reach the caller, because
        /// only the reference to aDatentraegerabbild is copied. Assigning any other field inside
        /// such a method would not affect the caller's copy.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// The image length comes from Konstanten.cnGroesseDTAbbild. Every position taken from
            /// the SPP table, or computed in ParameterWerteInAltesReglerabbildKopieren, must lie
            /// below it; a larger one throws and that item is skipped by the caller's catch.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;
            /// <summary>
            /// The byte argument only selects this constructor. The constructor allocates the image
            /// and builds the nested visibility and global structs, so none of their arrays is
            /// null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        };
        #endregion

        /// <summary>
        /// The read direction: item values are filled from the image first, then visibility is
        /// applied. The order matters because VerriegelungenAuslesen resets some hidden items with
        /// range errors to their defaults, and reading values afterwards would overwrite those
        /// resets.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle); //SPP

            VerriegelungenAuslesen(a_data, Regler); //SPP
        }

        /// <summary>
        /// The write direction for the current parameter set. Every byte becomes 255 and a few
        /// fixed ranges become 0. Then the bus address is placed at a position read from the XML
        /// database file, and finally ParameterWerteInReglerabbildKopieren overwrites the bytes of
        /// every mapped item.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)

        {

            // 255 is what every byte keeps when no parameter writes it.
            for (int c = 0; c < Konstanten.cnGroesseDTAbbild; c++)
            {
                Regler.aDatentraegerabbild[c] = 255;
            }
            // In the old-format path, bytes 4 to 24 and 323 to 325 receive single bits ORed in for
            // indices 301-323, 401-423 up to 1001-1023, and 2413-2435. OR can only set bits, so
            // these bytes must start at 0. Bytes 326 to 328 are cleared as well.
            // AltesReglerAbbildGenerieren repeats the same block.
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

            // The communication settings come from the first protocol table of the first item's
            // main table, so a_data must not be empty.
            var dbComm = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string strDatabaseFilename = dbComm.getCommunicationParameterValue("DatabaseFilename");
            // When DatabaseFilename is null, the name is DatabaseFile plus ".xml". If both are
            // null the name is just ".xml" and the Load below fails.
            strDatabaseFilename = (strDatabaseFilename != null) ? strDatabaseFilename : dbComm.getCommunicationParameterValue("DatabaseFile") + ".xml"; //falls es noch alte alu configurationen gibt

            // The Topic value selects which Geraeteliste entry of the XML file describes this
            // device.
            string strChannel = dbComm.getCommunicationParameterValue("Topic");
            // Musterdatei einlesen
            XmlDocument srcXMLDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            srcXMLDoc.XmlResolver = null;
            // The file lies one directory above the module directory. A load or parse error
            // propagates to the caller, since this method has no catch.
            srcXMLDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + strDatabaseFilename);
            XmlNode XMLNodeRoot = srcXMLDoc.DocumentElement;
            // Finds the Geraeteliste whose Topic child equals the channel and takes its Tabelle
            // child. If there is no such entry, SelectSingleNode returns null and the chained call
            // throws.
            XmlNode XMLNodeTabelle = XMLNodeRoot.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strChannel)).SelectSingleNode("./Tabelle");

            // The inner XML of Tabelle is used as an element name. The first descendant with that
            // name whose ID child is 130 supplies its Position, which is the byte offset for the
            // bus address.
            string strModulePosition = XMLNodeRoot.SelectSingleNode(string.Format("descendant::{0}[ID='130']", XMLNodeTabelle.InnerXml)).SelectSingleNode("./Position").InnerXml;
            int nPosition = int.Parse(strModulePosition);
            // Parameter 130's value is written as a 16-bit bus address. A missing key, or a value
            // outside 0 to 65535, throws uncaught from here.
            UInt16 shortBusAdresse = Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
            // GetBytes returns the two bytes in host order, which is little-endian on usual
            // hardware. For example, 0x0102 is stored as 02 at nPosition and 01 at nPosition + 1.
            byte[] bytBusAdresse = BitConverter.GetBytes(shortBusAdresse);
            Array.Copy(bytBusAdresse, 0, Regler.aDatentraegerabbild, nPosition, 2);

            // Runs after the prefill and the address write, so any item mapped to the same bytes
            // overwrites them.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Variant for values taken from a parameter file. It does the same prefill, but the copy
        /// is driven by the file's entries and a string-keyed SPP table, and no bus address is
        /// placed.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {

            for (int c = 0; c < Konstanten.cnGroesseDTAbbild; c++)
            {
                Regler.aDatentraegerabbild[c] = 255;
            }
            // The same zeroed ranges as in ReglerAbbildGenerieren. Here they are needed directly,
            // because ParameterWerteInAltesReglerabbildKopieren ORs bits into bytes 4 to 24 and
            // 323 to 325.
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
        /// Decodes each parameter item's value from the image. The SDC index is the item's
        /// communicationItem or, during a convert action, the index stored for its id in the
        /// AppDomain data "convertParameters". The table entry gives type, byte position and
        /// subtype, and the switch turns the bytes into the string stored in Value. Any exception
        /// for one item, such as a missing table key or a position past the image, skips only that
        /// item.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Keeps its value between iterations, but is reassigned for every parameter item
            // before it is used.
            int nSDCIndex = -1;
            var dbTable = (a_data[0].database as CBaseDatabase);

            Dictionary<int, string> Aenderungen = null;
            // A protocol index of -1 leaves every item unchanged.
            if ((dbTable.currentMainTable.sdcCurrentProtocolIndex == -1))
            {
                return;
            }

            IDictionary<int, IBaseParameter> pars = dbTable.versionTableInternal.currentParameterTable.parameters;
            // getAction is called on the result of an "as" cast. A missing or differently typed
            // OperatingMode value therefore throws here, outside the per-item catch.
            TTV4Action curAct = (dbTable.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            if ((null != pars) && (TTV4Action.Convert == curAct))
            {
                // The convert map is fetched only when a parameter table exists and the action is
                // Convert. Otherwise Aenderungen stays null and only items with their own
                // communicationItem are decoded.
                Aenderungen = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int nBaseID = (a_data[i] as IBaseParameter).id;
                        // A non-numeric communicationItem makes Convert.ToInt32 throw, which skips
                        // the item.
                        nSDCIndex = a_data[i].communicationItem != null ? Convert.ToInt32(a_data[i].communicationItem) : -1;
                        // Falls back to the convert map only for items without their own
                        // communicationItem, and only when the map holds a non-null entry for the
                        // item's id.
                        if ((nSDCIndex == -1) && (Aenderungen != null) && (Aenderungen.ContainsKey(nBaseID)) && (Aenderungen[nBaseID] != null))
                            nSDCIndex = Convert.ToInt32(Aenderungen[nBaseID]);
                        if ((nSDCIndex != -1) || (a_data[i].communicationItem != null))
                        {

                            DB_ENTRY stSdcItem;
                            if (nSDCIndex != -1)
                            {

                                // A numeric index is resolved through Utility.GetXMLData; the
                                // local GetXMLData below converts communicationItem itself.
                                stSdcItem = Utility.GetXMLData(nSDCIndex, dbSPPTabelle);

                            }
                            else
                            {

                                stSdcItem = GetXMLData(a_data[i], dbSPPTabelle);

                            }

                            // strType holds the numeric value of the DataType enum as text. A
                            // non-numeric entry throws and the item is skipped.
                            DataType nDatentyp = (DataType)int.Parse(stSdcItem.strType);

                            // Defaults for the subtype-derived values; each data type reads only
                            // the one its subtype sets.
                            int nAnzahlBytes = 0;
                            int nSelektor = 0;
                            int nBitWert = 0;
                            int nBitNummer = 0;

                            double nFliesskomma = 0;
                            // Replaced from the subtype for ErrMsgCodeFrom2Reg. With an empty
                            // subtype every default stays, so nBitWert remains 0 and BitsInByte
                            // decodes to 0.
                            int nNegativerRic = 99999;

                            // An empty subtype keeps all defaults. For Text and ByteArray that
                            // means a length of 0, so Value becomes empty.
                            if (stSdcItem.strSubType != "")
                            {
                                // The subtype is a byte count for Text and ByteArray, a selector
                                // for ByteWMZ1ModeOrTariff, and a bit number (plus a second offset
                                // for ErrMsgCodeFrom2Reg) for all other types.
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                                {
                                    nAnzahlBytes = int.Parse(stSdcItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nSelektor = int.Parse(stSdcItem.strSubType);
                                }
                                else
                                {
                                    int n = stSdcItem.strSubType.IndexOf(',');
                                    if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        // For "3,512" this gives nBitNummer = 3, nBitWert = 8 and a second
                                        // word at byte 512. Without a comma, IndexOf returns -1,
                                        // so Substring(0, -1) throws and the item is skipped by
                                        // the catch.
                                        nNegativerRic = int.Parse(stSdcItem.strSubType.Substring(n + 1));
                                        nBitNummer = int.Parse(stSdcItem.strSubType.Substring(0, n));
                                        nBitWert = 1 << nBitNummer;
                                    }
                                    else
                                    {
                                        // Any other type parses the subtype as a bit number, so
                                        // "9" gives mask 0x200. Types that ignore bits still need
                                        // a numeric subtype, because a parse error skips the item.
                                        nBitNummer = int.Parse(stSdcItem.strSubType);
                                        nBitWert = 1 << nBitNummer; 
                                    }
                                }
                            }
                            int nVal = 0;
                            switch (nDatentyp)
                            {

                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // One byte is shown unchanged, as 0 to 255.
                                    a_data[i].Value = (Regler.aDatentraegerabbild[stSdcItem.nPos]).ToString();
                                    break;

                                case DataType.BitsInByte:
                                    // Reads 16 bits so that bit numbers 8 to 15 address the
                                    // following byte. With bit 9 and bytes 00 02 the word is
                                    // 0x0200; masked it stays 0x0200, and shifted it gives 1.
                                    // Because two bytes are read, nPos + 1 must also lie inside
                                    // the image, even for bits 0 to 7.
                                    nVal = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stSdcItem.nPos) & nBitWert) >> nBitNummer;
                                    a_data[i].Value = nVal.ToString();
                                    break;
                                // Two words carry one bit each. A cleared bit in the second word
                                // yields 2 regardless of the first; otherwise the first word's bit
                                // is the value. Bit pairs (0,0) read 2, (1,1) read 1 and (0,1)
                                // read 0, which inverts the mapping used by the writers; (1,0)
                                // also reads 2.
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nVal = 0;
                                    int nValSperr = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stSdcItem.nPos) & nBitWert) >> nBitNummer;
                                    int nValEntsperr = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nNegativerRic) & nBitWert) >> nBitNummer;
                                    if(nValEntsperr == 0)
                                    {
                                        nVal = 2;
                                    }
                                    else
                                    {
                                        nVal = nValSperr;
                                    }
                                    a_data[i].Value = (nVal).ToString();
                                    break;
                                // Selector 1 shows the low seven bits, 0 to 127. Any other
                                // selector shows bit 7 as 0 or 128, not as 0 or 1. A byte 0x85
                                // gives 5 for selector 1 and 128 otherwise.
                                case DataType.ByteWMZ1ModeOrTariff:

                                    if (nSelektor == 1)
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[stSdcItem.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[stSdcItem.nPos] & 0x80).ToString();
                                    }
                                    break;
                            

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Read unsigned, so 0xFFFF shows as 65535 and never as a
                                    // negative number.
                                    nVal = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stSdcItem.nPos);
                                    a_data[i].Value = nVal.ToString();
                                    break;

                                // One byte covers -30 to 204 as byte - 30, so byte 50 gives 20.
                                // Bytes 235 to 255 wrap to byte - 285, which is -50 to -30, so
                                // byte 240 gives -45.
                                case DataType.ByteTemp:
                                    int vl = Regler.aDatentraegerabbild[stSdcItem.nPos];
                                    nVal = ((0 <= vl) && (vl <= 234)) ? vl - 30 : vl - 285; //von 0 bis 234 , echte Werte von - 30 bis +204
                                    a_data[i].Value = nVal.ToString();
                                    break;

                                // Half-degree steps: byte 41 shows as 20.5. ToString uses the
                                // current culture, so the decimal separator may be a comma.
                                case DataType.ByteRoomRef:
                                    nFliesskomma = (double)Regler.aDatentraegerabbild[stSdcItem.nPos] / 2;
                                    a_data[i].Value = nFliesskomma.ToString();
                                    break;

                                // The word holds the month in its high byte and the day in its low
                                // byte. SetDayOfYear turns them into a day number of the current
                                // year: 0x020E, February 14, becomes 45. A prefilled 0xFFFF gives
                                // month 255, which throws and skips the item.
                                case DataType.DayOfYear:
                                    nVal = BitConverter.ToInt16(Regler.aDatentraegerabbild, stSdcItem.nPos);
                                    string strDate = "";
                                    SetDayOfYear(((nVal >> 8) & 0xFF), nVal & 0xFF, ref strDate);
                                    a_data[i].Value = strDate;
                                    break;

                                case DataType.Text:// altes ASCII SPP

                                    // Exactly nAnzahlBytes bytes are decoded as ASCII and NULs are
                                    // trimmed from both ends, so a zero-padded string reads back
                                    // without its padding. Bytes above 0x7F become "?".
                                    string sVal = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stSdcItem.nPos, nAnzahlBytes).Trim('\0');
                                    a_data[i].Value = sVal;
                                    break;
                                // Renders nAnzahlBytes bytes as uppercase hex, two characters per
                                // byte, so bytes A1 F0 00 give "A1F000".
                                case DataType.ByteArray:
                                    StringBuilder sSpp = new StringBuilder(nAnzahlBytes * 2);
                                    for (int k = 0; k < nAnzahlBytes; k++)
                                    {
                                        byte nTemp = Regler.aDatentraegerabbild[k + stSdcItem.nPos];
                                        sSpp.Append(HEX_TABLE[(nTemp >> 4) & 0xF]);
                                        sSpp.Append(HEX_TABLE[(nTemp >> 0) & 0xF]);
                                    }
                                    a_data[i].Value = sSpp.ToString();

                                    break;

                            }


                        }
                    }
                }
                catch (Exception er)
                {
                }
            }
        }

        /// <summary>
        /// Encodes every parameter item that has a communicationItem into the image, using the read
        /// rules in reverse. Before writing, it resolves items that share an SDC index from
        /// aDoppelteSDCEintraegeMitAndererRange: the first flagged item is held back and the second
        /// decides the stored value. Any failure for one item, such as a missing table key or an
        /// out-of-range value, skips that item.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Row j belongs to the j-th shared index: column 0 marks that a flagged item was seen,
            // and column 1 holds that item's list position. The array starts all zero in each
            // call, so tracking never carries over between calls.
            int[,] aDoppelSDC = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            // The action is read once, for the LoadFile case of parameter id 6 below. A missing
            // OperatingMode value throws outside the per-item catch.
            IOperatingMode currentMode = a_data[0].database.getAdditionalValue("OperatingMode") as IOperatingMode;
            TTV4Action curAct = currentMode.getAction();
            // With no active protocol nothing is written, and the prefilled image stays as it is.
            if ((a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1))
            {
                return;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stSdcItem = new DB_ENTRY();
                            stSdcItem = GetXMLData(a_data[i], dbSPPTabelle);
                            // The SDC index that is compared with the two shared-index lists
                            // below.
                            int nSDCIndex = int.Parse(a_data[i].communicationItem);

                            DataType nDatentyp = (DataType)int.Parse(stSdcItem.strType);

                            int nAnzahlBytes = 0;
                            int nSelektor = 0;
                            int nBitWert = 0;
                            int nBitNummer = 0;

                            int nNegativerRic = 99999;

                            if (stSdcItem.strSubType != "")
                            {
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                                {
                                    nAnzahlBytes = int.Parse(stSdcItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nSelektor = int.Parse(stSdcItem.strSubType);
                                }
                                else
                                {
                                    int n = stSdcItem.strSubType.IndexOf(',');
                                    if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        nNegativerRic = int.Parse(stSdcItem.strSubType.Substring(n + 1));
                                        nBitNummer = int.Parse(stSdcItem.strSubType.Substring(0, n));
                                        nBitWert = 1 << nBitNummer;
                                    }
                                    else
                                    {
                                        nBitNummer = int.Parse(stSdcItem.strSubType);
                                        nBitWert = 1 << nBitNummer;
                                    }
                                }
                            }
                            // Stays true unless the item is the first flagged one for a shared
                            // index.
                            bool bSchreibenBitMaske = true;
                            IBaseParameter paramToBeCopied = (IBaseParameter)a_data[i];
                            // Duplicate resolution applies only to items with FlagHide or
                            // FlagVisible set; other items are written straight away.
                            if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                            {
                                
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    if (nSDCIndex == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        bSchreibenBitMaske = false;
                                        // The first occurrence is remembered and not written, so
                                        // its index is written when the partner item is reached.
                                        // If no second flagged item follows, the shared index gets
                                        // no write from either.
                                        if (aDoppelSDC[j, 0] == 0)
                                        {
                                            aDoppelSDC[j, 0] = 1;
                                            aDoppelSDC[j, 1] = i;
                                        }
                                        else
                                        {
                                            // From the second occurrence on, the item is written.
                                            // Example of the conflict below: first item 3, second
                                            // item 0 with default 0. The second item's intValue
                                            // becomes 3 before the write step.
                                            bSchreibenBitMaske = true;
                                            if (a_data[i].intValue == a_data[aDoppelSDC[j, 1]].intValue)
                                            {
                                            }
                                            else
                                            {
                                                //Konflikt, 2ter Wert gleich Default, dann wird der erste Wert übernommen
                                                if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                                {
                                                    if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSDCIndex))
                                                        a_data[i].intValue = a_data[aDoppelSDC[j, 1]].intValue;

                                                }
                                                else
                                                {
                                                    //wir ersten Wert nimmt wert von 2ter

                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSDCIndex))
                                                    {
                                                        if (!((a_data[aDoppelSDC[j, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                                            a_data[aDoppelSDC[j, 1]].Value = a_data[i].Value;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            byte nVal = 0;
                            if (bSchreibenBitMaske)
                            {
                                // For indices in either shared list, the written value may come
                                // from another item. Among all parameter items with the same
                                // communicationItem, the first one whose Value differs from this
                                // item's, and which has any flag besides FlagHide, replaces
                                // paramToBeCopied.
                                if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(nSDCIndex) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSDCIndex))
                                {
                                    // Where is evaluated lazily, so Count and the later filters
                                    // each rescan the whole list.
                                    var gleicheEintraege = a_data.Where(c => c is IBaseParameter && c.communicationItem == paramToBeCopied.communicationItem);
                                    if (gleicheEintraege.Count() > 1)
                                    {
                                        var abweichendeEintraege = gleicheEintraege.Where(x => x.Value != paramToBeCopied.Value);
                                        if (abweichendeEintraege.Count() > 0)
                                        {
                                            var gesetzteEintraege = abweichendeEintraege.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                            try
                                            {
                                                // If no differing item carries a flag besides
                                                // FlagHide, First throws and the empty catch keeps
                                                // the current item.
                                                paramToBeCopied = (IBaseParameter)gesetzteEintraege.First();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                switch (nDatentyp)
                                {
                                    // Byte types accept 0 to 255, and Convert.ToByte throws
                                    // OverflowException outside that range. Apart from the case
                                    // handled in the catch, nVal then keeps its initial 0, so 0 is
                                    // stored.
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        try
                                        {
                                            nVal = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] = nVal;
                                        }
                                        catch (OverflowException oe)
                                        {
                                            // The one exception to the byte range: during offline
                                            // import, parameter id 6 with a value above 255 is
                                            // split. The low 8 bits go into the byte; the bits from
                                            // 12 up (value of at least 0x1000), otherwise from 8
                                            // up, go into parameter id 8. For example, 0x0345 writes
                                            // byte 0x45 and sets id 8 to 3.
                                            if (curAct == TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255)
                                            {
                                                int highval = 0;
                                                if (paramToBeCopied.intValue >= 0x1000)
                                                {
                                                    nVal = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    highval = (paramToBeCopied.intValue & ~0xFFF) >> 12;
                                                }
                                                else
                                                {
                                                    nVal = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    highval = (paramToBeCopied.intValue & ~0xFF) >> 8;
                                                }
                                                // Only the first item with id 8 receives the high
                                                // part. If there is none, the high part is dropped
                                                // and only the low byte is written.
                                                var cpardst = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                                if (cpardst.Count() > 0)
                                                {
                                                    cpardst.First().intValue = highval;
                                                }

                                            }
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] = nVal;
                                        }

                                        break;
                                    case DataType.BitsInByte:
                                        // Bits 8 to 15 live in the next byte. The two bytes are
                                        // combined little-endian, the bit is cleared and then set,
                                        // and both bytes are written back. For example, bit 9 with
                                        // value 1 turns bytes 00 00 into 00 02.
                                        if (nBitNummer > 7)
                                        {
                                            int val = 0;
                                            nVal = Convert.ToByte(paramToBeCopied.intValue);
                                            val = Regler.aDatentraegerabbild[stSdcItem.nPos];
                                            val += Regler.aDatentraegerabbild[stSdcItem.nPos + 1] << 8;
                                            val &= ~nBitWert;
                                            val |= nVal << nBitNummer;
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] = (Byte)(val);
                                            Regler.aDatentraegerabbild[stSdcItem.nPos + 1] = (Byte)(val >> 8);
                                        }
                                        else
                                        {
                                            // Bits 0 to 7 are cleared and set within the one byte,
                                            // leaving the other seven bits unchanged; value 1 at
                                            // bit 3 turns 0xF0 into 0xF8.
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] &= (Byte)(~nBitWert);
                                            nVal = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] |= (Byte)(nVal << nBitNummer);
                                        }
                                        break;
                                    // Maps the three states onto a bit pair (first word, second
                                    // word): 2 gives (0,0), 1 gives (1,1) and 0 gives (0,1).
                                    // Values 3 to 255 leave both bits 0 and read back as 2; values
                                    // above 255 throw.
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        byte nValSperr = 0;
                                        byte nValEntsperr = 0;
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                        {
                                            nValSperr = 0;
                                            nValEntsperr = 0;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                        {
                                            nValSperr = 1;
                                            nValEntsperr = 1;
                                        }
                                        if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                        {
                                            nValSperr = 0;
                                            nValEntsperr = 1;
                                        }
                                        // For bit numbers above 7, both words are updated as
                                        // 16-bit little-endian pairs: one at nPos and one at the
                                        // second offset taken from the subtype.
                                        if (nBitNummer > 7)
                                        {
                                            int val = 0;
                                            val = Regler.aDatentraegerabbild[stSdcItem.nPos];
                                            val += Regler.aDatentraegerabbild[stSdcItem.nPos + 1] << 8;
                                            int val2 = 0;
                                            val2 = Regler.aDatentraegerabbild[nNegativerRic];
                                            val2 += Regler.aDatentraegerabbild[nNegativerRic + 1] << 8;
                                            val &= ~nBitWert;
                                            val2 &= ~nBitWert;
                                            val |= nValSperr << nBitNummer;
                                            val2 |= nValEntsperr << nBitNummer;
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] = (Byte)(val);
                                            Regler.aDatentraegerabbild[stSdcItem.nPos + 1] = (Byte)(val >> 8);
                                            Regler.aDatentraegerabbild[nNegativerRic] = (Byte)(val2);
                                            Regler.aDatentraegerabbild[nNegativerRic + 1] = (Byte)(val2 >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] &= (Byte)(~nBitWert);
                                            Regler.aDatentraegerabbild[nNegativerRic] &= (Byte)(~nBitWert);

                                            Regler.aDatentraegerabbild[stSdcItem.nPos] |= (Byte)(nValSperr << nBitNummer);
                                            Regler.aDatentraegerabbild[nNegativerRic] |= (Byte)(nValEntsperr << nBitNummer);
                                        }

                                        break;

                                    // Selector 1 keeps bit 7 and ORs the value into the low bits.
                                    // Any other selector keeps the low seven bits and ORs the
                                    // value in whole, so a value of 128 read earlier writes bit 7
                                    // back.
                                    case DataType.ByteWMZ1ModeOrTariff:

                                        if (nSelektor == 1)
                                        {
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] &= 0x80;
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] &= 0x7F;
                                            Regler.aDatentraegerabbild[stSdcItem.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
                                        }
                                        break;

                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // Convert.ToUInt16 limits the value to 0 to 65535. The
                                        // first two bytes of the int's byte array hold it in host
                                        // order.
                                        int nWert16 = Convert.ToUInt16(paramToBeCopied.intValue);
                                        byte[] wert = BitConverter.GetBytes(nWert16);
                                        Array.Copy(wert, 0, Regler.aDatentraegerabbild, stSdcItem.nPos, 2); /*value need to be written into Reglerabild as a 2 byte integer*/
                                        break;

                                    // The inverse of the read mapping: -30 to 204 become value +
                                    // 30, and values below -30 become value + 285, so -45 becomes
                                    // 240. Values above 204 give more than 255 and throw.
                                    case DataType.ByteTemp:
                                        int vl = Convert.ToInt16(paramToBeCopied.intValue);
                                        int nVal1 = ((-30 <= vl) && (vl <= 204)) ? vl + 30 : vl + 285;
                                        Regler.aDatentraegerabbild[stSdcItem.nPos] = Convert.ToByte(nVal1);
                                        break;
                                    case DataType.ByteRoomRef:
                                        // Doubles the value and truncates toward zero, so 20.5
                                        // gives 41 and 20.3 gives 40. Results outside 0 to 255
                                        // throw.
                                        double nFloat = paramToBeCopied.doubleValue;
                                        int nVal2 = (int)(nFloat * 2);
                                        Regler.aDatentraegerabbild[stSdcItem.nPos] = Convert.ToByte(nVal2);
                                        break;
                                    // GetDate turns the day number into month and day for the
                                    // current year, so "45" becomes 0x020E. Only the low two bytes
                                    // of the int are copied.
                                    case DataType.DayOfYear:
                                        int nDate = GetDate(paramToBeCopied.Value);
                                        byte[] date = BitConverter.GetBytes(nDate);
                                        Array.Copy(date, 0, Regler.aDatentraegerabbild, stSdcItem.nPos, 2); /*value need to be written into Reglerabild as a 2 byte integer*/

                                        break;
                                    // Writes exactly nAnzahlBytes bytes: the ASCII text, truncated
                                    // or padded with 0. "AB" in 4 bytes becomes 41 42 00 00.
                                    // Non-ASCII characters are encoded as "?".
                                    case DataType.Text:
                                        byte[] tmp = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);

                                        for (int j = 0; j < nAnzahlBytes; j++)
                                            Regler.aDatentraegerabbild[stSdcItem.nPos + j] = (j < tmp.Length) ? tmp[j] : (byte)0;

                                        break;
                                    // Pads the hex string with "0" to two characters per byte and
                                    // then parses the pairs, so "A1F" in 3 bytes becomes A1 F0 00.
                                    // Characters beyond 2 * nAnzahlBytes are ignored, and a
                                    // non-hex pair throws.
                                    case DataType.ByteArray:
                                        int l = paramToBeCopied.Value.Length;
                                        string sVal = paramToBeCopied.Value;
                                        for (int j = l; j < nAnzahlBytes * 2; j++)
                                            sVal += "0";
                                        for (int j = 0; j < nAnzahlBytes; j++)
                                            Regler.aDatentraegerabbild[stSdcItem.nPos + j] = Convert.ToByte(sVal.Substring(j * 2, 2), 16);
                                        break;
                                }
                            }
                        }
                    }
                    
                }
                catch (Exception er)
                {
                }
            }
        }

        /// <summary>
        ///  Flagvariablen konsistent zu den Flagbits : Parameterwert kommt zu erst Regler nach einer Änderung
        ///  Flagvariablen nicht konsistent zu den Flagbits : Reglerbit kommt zuerst, da Berechnung im Regler
        /// </summary>
        /// 
        public static List<string> lisKonsistenteFlagVar = new List<string>(new string[] {"10", "11", "12", "100", "101",
            "111","131", "132" });
        /// <summary>
        /// Flag variable ids that the first pass of ParameterWerteInAltesReglerabbildKopieren
        /// leaves untouched. The ids in lisKonsistenteFlagVar above become "&amp;10", "&amp;11" and
        /// so on, and edited entries with those names are not written in the second pass.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>(new string[] { "9", "13", "15", "16",
            "17"});

        /// <summary>
        /// SDC indices that more than one parameter item may map to.
        /// ParameterWerteInReglerabbildKopieren decides which item is written, and
        /// VerriegelungenAuslesen resets hidden PA items on these indices that carry a range error.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// More shared indices. Together with the list above, they allow a differing, flagged item
        /// to supply the written value.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };
        /// <summary>
        /// Uppercase hex digits used when rendering ByteArray values.
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Writes one item with the same type rules as ParameterWerteInReglerabbildKopieren, but
        /// without duplicate resolution or the id 6 split. An out-of-range value throws before the
        /// write and is swallowed, so the image byte stays as it was. An item without a
        /// communicationItem changes nothing.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {

                if (a_data.communicationItem != null)
                {

                    DB_ENTRY stSdcItem = new DB_ENTRY();
                    stSdcItem = GetXMLData(a_data, dbSPPTabelle);
                    int nSDCIndex = int.Parse(a_data.communicationItem);

                    bool bSchreibenBitMaske = true;

                    DataType nDatentyp = (DataType)int.Parse(stSdcItem.strType);

                    int nAnzahlBytes = 0;
                    int nSelektor = 0;
                    int nBitWert = 0;
                    int nBitNummer = 0;

                    int nNegativerRic = 99999;

                    if (stSdcItem.strSubType != "")
                    {
                        if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                        {
                            nAnzahlBytes = int.Parse(stSdcItem.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nSelektor = int.Parse(stSdcItem.strSubType);
                        }
                        else
                        {
                            int n = stSdcItem.strSubType.IndexOf(',');
                            if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nNegativerRic = int.Parse(stSdcItem.strSubType.Substring(n + 1));
                                nBitNummer = int.Parse(stSdcItem.strSubType.Substring(0, n));
                                nBitWert = 1 << nBitNummer;
                            }
                            else
                            {
                                nBitNummer = int.Parse(stSdcItem.strSubType);
                                nBitWert = 1 << nBitNummer;
                            }
                        }
                    }

                    byte nVal = 0;
                    if (bSchreibenBitMaske)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Unlike the bulk copy, an overflow here leaves the existing byte
                                // in place instead of storing 0.
                                nVal = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stSdcItem.nPos] = nVal;
                                break;
                            case DataType.BitsInByte:
                                if (nBitNummer > 7)
                                {
                                    int val = 0;
                                    nVal = Convert.ToByte(a_data.intValue);
                                    val = Regler.aDatentraegerabbild[stSdcItem.nPos];
                                    val += Regler.aDatentraegerabbild[stSdcItem.nPos + 1] << 8;
                                    val &= ~nBitWert;
                                    val |= nVal << nBitNummer;
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] = (Byte)(val);
                                    Regler.aDatentraegerabbild[stSdcItem.nPos + 1] = (Byte)(val >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] &= (Byte)(~nBitWert);
                                    nVal = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] |= (Byte)(nVal << nBitNummer);
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                byte nValSperr = 0;
                                byte nValEntsperr = 0;
                                // Same three-state mapping as in the bulk copy: 2 gives (0,0), 1
                                // gives (1,1), 0 gives (0,1).
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nValSperr = 0;
                                    nValEntsperr = 0;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nValSperr = 1;
                                    nValEntsperr = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nValSperr = 0;
                                    nValEntsperr = 1;
                                }
                                if (nBitNummer > 7)
                                {
                                    int val = 0;
                                    val = Regler.aDatentraegerabbild[stSdcItem.nPos];
                                    val += Regler.aDatentraegerabbild[stSdcItem.nPos + 1] << 8;
                                    int val2 = 0;
                                    val2 = Regler.aDatentraegerabbild[nNegativerRic];
                                    val2 += Regler.aDatentraegerabbild[nNegativerRic + 1] << 8;
                                    val &= ~nBitWert;
                                    val2 &= ~nBitWert;
                                    val |= nValSperr << nBitNummer;
                                    val2 |= nValEntsperr << nBitNummer;
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] = (Byte)(val);
                                    Regler.aDatentraegerabbild[stSdcItem.nPos + 1] = (Byte)(val >> 8);
                                    Regler.aDatentraegerabbild[nNegativerRic] = (Byte)(val2);
                                    Regler.aDatentraegerabbild[nNegativerRic + 1] = (Byte)(val2 >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] &= (Byte)(~nBitWert);
                                    Regler.aDatentraegerabbild[nNegativerRic] &= (Byte)(~nBitWert);

                                    Regler.aDatentraegerabbild[stSdcItem.nPos] |= (Byte)(nValSperr << nBitNummer);
                                    Regler.aDatentraegerabbild[nNegativerRic] |= (Byte)(nValEntsperr << nBitNummer);
                                }

                                break;

                            case DataType.ByteWMZ1ModeOrTariff:

                                if (nSelektor == 1)
                                {
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[stSdcItem.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                int nWert16 = Convert.ToUInt16(a_data.intValue);
                                byte[] wert = BitConverter.GetBytes(nWert16);
                                Array.Copy(wert, 0, Regler.aDatentraegerabbild, stSdcItem.nPos, 2); /*value need to be written into Reglerabild as a 2 byte integer*/
                                break;

                            case DataType.ByteTemp:
                                int vl = Convert.ToInt16(a_data.intValue);
                                int nVal1 = ((-30 <= vl) && (vl <= 204)) ? vl + 30 : vl + 285;
                                Regler.aDatentraegerabbild[stSdcItem.nPos] = Convert.ToByte(nVal1);
                                break;
                            case DataType.ByteRoomRef:
                                double nFloat = a_data.doubleValue;
                                int nVal2 = (int)(nFloat * 2);
                                Regler.aDatentraegerabbild[stSdcItem.nPos] = Convert.ToByte(nVal2);
                                break;
                            case DataType.DayOfYear:
                                int nDate = GetDate(a_data.Value);
                                byte[] date = BitConverter.GetBytes(nDate);
                                Array.Copy(date, 0, Regler.aDatentraegerabbild, stSdcItem.nPos, 2); /*value need to be written into Reglerabild as a 2 byte integer*/

                                break;
                            case DataType.Text:
                                byte[] tmp = System.Text.Encoding.ASCII.GetBytes(a_data.Value);

                                for (int j = 0; j < nAnzahlBytes; j++)
                                    Regler.aDatentraegerabbild[stSdcItem.nPos + j] = (j < tmp.Length) ? tmp[j] : (byte)0;

                                break;
                            case DataType.ByteArray:
                                int l = a_data.Value.Length;
                                string sVal = a_data.Value;
                                for (int j = l; j < nAnzahlBytes * 2; j++)
                                    sVal += "0";
                                for (int j = 0; j < nAnzahlBytes; j++)
                                    Regler.aDatentraegerabbild[stSdcItem.nPos + j] = Convert.ToByte(sVal.Substring(j * 2, 2), 16);
                                break;
                        }
                    }

                }

            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Parameterwerte aus der Parameterdatei in das Reglerabbild kopieren unter Berücksichtigung der Datentypen und Subtypen.
        /// </summary>
        /// <param name="a_data">Einstellparameterliste</param>
        /// <param name="Olda_data">ParameterEntry aus der Parameterdatei.</param>
        /// <param name="liEditierteWerteLautDatei"> Liste mit Parameterindices die in der Datei als editierte Werte aufgeführt sind.</param>
        /// <param name="Regler">Reglerabbild Struktur für alle Speicherbereiche des Reglers</param>
        /// <param name="dbSPPTabelle">SPP-Tabelle</param>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {

            // Works in two passes over the entries of a parameter file. The first pass sets info
            // bits, skips inconsistent flag variables, and writes each entry whose
            // communicationItem is an SPP key that is readable or writable offline; it also
            // collects entries listed as edited. The second pass writes the edited entries again,
            // only to offline-writable keys, and resolves "&"-prefixed references through the
            // entry whose Id they name.
            List<ParameterEntry> lisFlagCorrektVar = new List<ParameterEntry>();
            List<ParameterEntry> lisEditVar = new List<ParameterEntry>();
            // Each entry runs in its own try, so a failing entry does not stop the rest.
            for (int n = 0; n < Olda_data.Count; n++)
            {
                try
                {
                    // The value written is the current parameter table's value for the entry's Id,
                    // not a value carried in the file entry. An Id missing from the table throws
                    // and skips the entry.
                    string strValue = ((a_data[0].database.currentParameterTable.parameters as IDictionary<int,IBaseParameter>)[Int32.Parse(Olda_data[n].Id)]).Value;
                    string strValueOriginal = strValue;
                    // Integer types keep only the part before the decimal point, except that a
                    // ".999" fraction rounds up: "12.999" becomes "13" and "12.5" becomes "12".
                    // strValueOriginal keeps the full text for ByteRoomRef and Text.
                    if (strValue.Contains("."))
                    {
                        if (strValue.Contains(".999"))
                        {
                            strValue = (Int32.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strValue = strValue.Substring(0, strValue.IndexOf("."));
                        }
                    }
                    int nIndex = Int32.Parse(Olda_data[n].Id);

                    if (lisInKonsistenteFlagVar.Contains(Olda_data[n].Id))
                    { //nichts ändern Flagvariablen
                    }
                    else if (nIndex > 300 && nIndex < 324)
                    {
                        // Indices 301 to 323 each set one bit, starting at byte 4: index 309 gives
                        // offset 9, which lands in byte 5, bit 1. The value is ORed in, so 1 sets
                        // the bit and 0 leaves the prefilled 0. Offset 0 never occurs, so bit 0 of
                        // the range's first byte is never set.
                        int nIndexPos = nIndex - 300;
                        int nInfoByte = 4 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);

                    }
                    else if (nIndex > 400 && nIndex < 424)
                    {
                        // The same scheme starting at byte 7: index 412 gives offset 12, which is
                        // byte 8, bit 4.
                        int nIndexPos = nIndex - 400;
                        int nInfoByte = 7 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else if (nIndex > 600 && nIndex < 624)
                    {
                        // Starting at byte 10: index 623 gives offset 23, which is byte 12, bit 7.
                        int nIndexPos = nIndex - 600;
                        int nInfoByte = 10 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else if (nIndex > 700 && nIndex < 724)
                    {
                        // Starting at byte 13: index 701 gives byte 13, bit 1.
                        int nIndexPos = nIndex - 700;
                        int nInfoByte = 13 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else if (nIndex > 800 && nIndex < 824)
                    {
                        // Starting at byte 16, covering bytes 16 to 18.
                        int nIndexPos = nIndex - 800;
                        int nInfoByte = 16 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else if (nIndex > 900 && nIndex < 924)
                    {
                        // Starting at byte 19, covering bytes 19 to 21.
                        int nIndexPos = nIndex - 900;
                        int nInfoByte = 19 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else if (nIndex > 1000 && nIndex < 1024)
                    {
                        // Starting at byte 22, covering bytes 22 to 24.
                        int nIndexPos = nIndex - 1000;
                        int nInfoByte = 22 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else if (nIndex > 2412 && nIndex < 2436)
                    {
                        // Indices 2413 to 2435 fill bytes 323 to 325, which both generator methods
                        // zero first.
                        int nIndexPos = nIndex - 2412;
                        int nInfoByte = 323 + (nIndexPos / 8);
                        int nInfoBit = nIndexPos - (8 * (nIndexPos / 8));
                        Regler.aDatentraegerabbild[nInfoByte] |= (Byte)(Int32.Parse(strValue) << nInfoBit);
                    }
                    else
                    {
                        // Recorded for the second pass regardless of whether it is written now.
                        if (liEditierteWerteLautDatei.Contains(nIndex.ToString()))
                            lisEditVar.Add(Olda_data[n]);

                        // communicationItem is used as a string key. Entries that are not SPP keys
                        // are not written in this pass.
                        if (dbSPPTabelle.ContainsKey(Olda_data[n].communicationItem)) // checken ob Flagvariable in SPP vorkommt
                        {//Flagvariable

                            DB_ENTRY sppEntry = dbSPPTabelle[Olda_data[n].communicationItem];
                            // Offline read access is enough in this pass; the second pass requires
                            // offline write.
                            if ((sppEntry.bOfflineWrite || sppEntry.bOfflineRead))
                            {

                                string key = Olda_data[n].communicationItem;
                                DB_ENTRY val = (dbSPPTabelle)[key];
                                DataType nDatentyp = (DataType)int.Parse(val.strType);

                                // ByteRoomRef and Text get the unshortened string, so "20.5" keeps
                                // its half and text keeps any dot.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strValueOriginal : strValue, val, Regler, Olda_data[n]);
                            }
                        }
                        else //SPP
                        {
                            lisFlagCorrektVar.Add(Olda_data[n]);
                        }
                    }
                }
                catch (Exception er)
                {
                }
            }

            // Lauf für Flagvariablen
            List<string> lisWerteUndEditVar = new List<string>();
            // Builds the names "&10", "&11" and so on from lisKonsistenteFlagVar. Edited entries
            // whose communicationItem is one of these are not written again.
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                lisWerteUndEditVar.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
            }
            for (int i = 0; i < lisEditVar.Count; i++)
            {
                try
                {
                if (!lisWerteUndEditVar.Contains(lisEditVar[i].communicationItem))
                {
                    // Reads and shortens the value exactly as the first pass does.
                    string strValue = ((a_data[0].database.currentParameterTable.parameters as IDictionary<int, IBaseParameter>)[Int32.Parse(lisEditVar[i].Id)]).Value;
                    string strValueOriginal = strValue;
                    if (strValue.Contains("."))
                    {
                        if (strValue.Contains(".999"))
                        {
                            strValue = (Int32.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strValue = strValue.Substring(0, strValue.IndexOf("."));
                        }
                    }
                    // An edited entry with its own offline-writable SPP key is written again after
                    // all first-pass writes. It therefore wins wherever entries share bytes.
                    if (dbSPPTabelle.ContainsKey(lisEditVar[i].communicationItem)) // checken ob Flagvariable in SPP vorkommt
                    {//SPP
                        DB_ENTRY sppEntry = dbSPPTabelle[lisEditVar[i].communicationItem];
                        if (sppEntry.bOfflineWrite)
                        {
                            string key = lisEditVar[i].communicationItem;
                            DB_ENTRY val = (dbSPPTabelle)[key];
                            DataType nDatentyp = (DataType)int.Parse(val.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strValueOriginal : strValue, val, Regler, lisEditVar[i]);
                        }
                    }
                    else
                    {
                        // Otherwise communicationItem names another entry: "&57" becomes "57", the
                        // first entry with Id "57" supplies the SPP key, and this entry's value is
                        // written there.
                        string communicationItemEdit = lisEditVar[i].communicationItem.Replace("&", "");
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            if (Olda_data[j].Id == communicationItemEdit)
                            {
                                string key = Olda_data[j].communicationItem;
                                if (dbSPPTabelle.ContainsKey(key))
                                {
                                    DB_ENTRY val = (dbSPPTabelle)[key];
                                    if (val.bOfflineWrite)
                                    {
                                        DataType nDatentyp = (DataType)int.Parse(val.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strValueOriginal : strValue, val, Regler, lisEditVar[i]);
                                    }
                                }
                                // Stops at the first matching Id, whether or not anything was
                                // written.
                                break;
                            }
                        }
                    }
                }
                }
                catch (Exception er)
                {
                }
            }
        }

        /// <summary>
        /// Writes one string value for the old-format path. Unlike the other writers, a byte may be
        /// given in hex, the half of the WMZ byte is chosen by the entry's Id, and the bit number
        /// is parsed from the subtype here. Several data types, ErrMsgCodeFrom2Reg among them,
        /// write nothing.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            byte nVal = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A string containing a-f or A-F is parsed as hex, so "1F" gives 31. Otherwise
                    // it is parsed as decimal, so "10" gives 10, not 16.
                    if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                    {
                        nVal = Convert.ToByte(sValue,16);
                    }
                    else
                    {
                        nVal = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = nVal;

                    break;
                case DataType.BitsInByte:
                    // The subtype is parsed as the bit number: "9" gives mask 0x200 and takes the
                    // two-byte path. An empty subtype throws to the caller's catch.
                    int nAnzBits = int.Parse(dbEntry.strSubType);
                    int nBitMask = 1 << nAnzBits;
                    if (nAnzBits > 7)
                    {
                        int val = 0;
                        nVal = Convert.ToByte(sValue);
                        val = Regler.aDatentraegerabbild[dbEntry.nPos];
                        val += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                        val &= ~nBitMask;
                        val |= nVal << nAnzBits;
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (Byte)(val);
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (Byte)(val >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (Byte)(~nBitMask);
                        nVal = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= (Byte)(nVal << nAnzBits);
                    }
                    break;

                case DataType.ByteWMZ1ModeOrTariff:
                    // Id 832 writes the low seven bits and keeps bit 7; Id 856 writes bit 7 and
                    // keeps the low seven. Any other Id writes nothing.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x80;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x7F;
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Accepts 0 to 65535; a negative or larger value throws to the caller's catch.
                    int nWert16 = Convert.ToUInt16(sValue);
                    byte[] wert = BitConverter.GetBytes(nWert16);
                    Array.Copy(wert, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2); /*value need to be written into Reglerabild as a 2 byte integer*/
                    break;

                case DataType.ByteTemp:
                    int vl = Convert.ToInt16(sValue);
                    int nVal1 = ((-30 <= vl) && (vl <= 204)) ? vl + 30 : vl + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nVal1);
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so "20.5" with a dot gives 41 whatever
                    // the system locale.
                    double nFloat = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    int nVal2 = (int)(nFloat * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nVal2);
                    break;
                case DataType.DayOfYear:
                    int nDate = GetDate(sValue);
                    byte[] date = BitConverter.GetBytes(nDate);
                    Array.Copy(date, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // Text and ByteArray take their byte count from the subtype here, so an empty
                    // subtype throws.
                    int nAnzahlBytes = int.Parse(dbEntry.strSubType);
                    byte[] tmp = System.Text.Encoding.ASCII.GetBytes(sValue);

                    for (int j = 0; j < nAnzahlBytes; j++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < tmp.Length) ? tmp[j] : (byte)0;

                    break;
                case DataType.ByteArray:
                    nAnzahlBytes = int.Parse(dbEntry.strSubType);
                    int nLaenge = sValue.Length;
                    string strHex = sValue;
                    for (int j = nLaenge; j < nAnzahlBytes * 2; j++)
                        strHex += "0";
                    for (int j = 0; j < nAnzahlBytes; j++)
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(strHex.Substring(j * 2, 2), 16);

                    break;
                case DataType.ErrMsgCodeFrom2Reg:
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
                case DataType.ByteWMZAllBits:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A plain dictionary lookup by the numeric communicationItem. A missing key throws
        /// KeyNotFoundException, which each caller's catch turns into a skipped item or call.
        /// </summary>
        static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY stSdcItem = new DB_ENTRY();
            int nSDCIndex = Convert.ToInt32(stTreeItem.communicationItem);
            stSdcItem = dbSPPTabelle[nSDCIndex];

            return stSdcItem;
        }
        /// <summary>
        /// Adds the lengths of all months before nMonth in the current year to nDay: month 3, day 1
        /// gives 61 in a leap year and 60 otherwise. The result goes out through strDatex, and the
        /// return value is always 0. Months 0 and 1 add nothing; a month above 13 asks DaysInMonth
        /// for month 13 and throws.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int nDayOfYear = 1;
            int nCounter = 0;

            while (nDayOfYear < nMonth)
            {
                nCounter = nCounter + DateTime.DaysInMonth(DateTime.Now.Year, nDayOfYear);
                nDayOfYear++;
            }

            nCounter = nCounter + nDay;

            strDatex = nCounter.ToString();
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
        /// The inverse of SetDayOfYear. It walks the months of the current year until the running
        /// total reaches the day number, then packs month &lt;&lt; 8 plus the day within that
        /// month. "45" ends in February with 31 days before it, which gives day 14 and 0x020E =
        /// 526. "0" gives 0x0100. A day number beyond the year's last day runs into month 13 and
        /// throws, as does a non-numeric string.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nDate = 0;
            int nMonth = 1;

            int nDayOfYear;
            int nDay;
            int nDaysRunning = 0;

            nDayOfYear = Convert.ToInt32(strDatum);

            while (true)
            {
                nDaysRunning = nDaysRunning + DateTime.DaysInMonth(DateTime.Now.Year, nMonth); // DaysInMonth() ist auch das Schaltjahr berücksichtigt
                if (nDaysRunning >= nDayOfYear)
                {
                    break;
                }
                nMonth++;
            }
            nDaysRunning = nDaysRunning - DateTime.DaysInMonth(DateTime.Now.Year, nMonth);

            nDay = nDayOfYear - nDaysRunning;

            nDate = (nMonth << 8) + nDay;

            return nDate;
        }

        /// <summary>
        /// Applies the visibility block to the item list, treating it as a flat sequence of fixed
        /// shape. After the STARTREGLERABBILD marker come the CO groups, the PA groups, the time
        /// program directories, the Handbetrieb section and, optionally, an ANFANGWMZCONVERSION
        /// block. Inside the CO and PA groups positions are counted, not searched for, so the
        /// counts in the structs must match the list exactly. Errors in those two parts propagate
        /// to the caller.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data,Reglerabbild Regler)
        {
            int ni = 0;
            int nSDCIndexDouble;
            int nFBGroup;
            int nFBID;
            int nFBWert;
            int nCOIndex;
            if ((a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1))
            {
                return;
            }
            // sichtbarkeiten is a copy of the struct whose arrays are shared with Regler. The scan
            // that follows leaves ni on the item after STARTREGLERABBILD, because the
            // post-increment also runs on the matching test; without the marker it runs past the
            // end and throws.
            Verriegelungen sichtbarkeiten = Regler.stSichtbarkeit;
            while (a_data[ni++].name != "STARTREGLERABBILD");

            try
            {
                // Per CO, the list holds the CO directory item, then an item whose name is the
                // numeric CO index. Then, for each FB, it holds the FB item, one further item, the
                // FB's parameters, and finally one item that is stepped over.
                for (nFBGroup = 0; nFBGroup < sichtbarkeiten.nCOAnzahl; nFBGroup++)
                {
                    COStruct stCO = sichtbarkeiten.astCOs[nFBGroup];
                    if (stCO.bSichtbar == 1)
                    {
                        a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[ni].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    ni++;
                    // The CO index is read from the item name; a non-numeric name throws and the
                    // exception is rethrown to the caller.
                    nCOIndex = Convert.ToInt32(a_data[ni].name);
                    
                    ni++;
                    for (nFBID = 0; nFBID < stCO.nFBAnzahl; nFBID++)
                    {
                        // FB items take FlagVisible from the CO and FlagHide from the FB's own
                        // flag.
                        if (stCO.bSichtbar == 1)
                        {
                            a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[ni].parameterFlags &= ~(TParameterFlags.FlagVisible);
                        }
                        FBStruct stFB = stCO.astFBs[nFBID];
                        if (stFB.bSichtbar == 1)
                        {
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide; // alle sichtbaren parameter muessen im parameter-changed-event gesetzt werden. somit ist dieses flag nicht nötig
                        }
                        else
                        {
                            a_data[ni].parameterFlags |= TParameterFlags.FlagHide; // alle unsichtbaren parameter muessen keinen wert im parameter-changed-event gesetzt werden. somit ist dieses flag nötig
                        }
                        // Steps over the FB item and the one item after it.
                        ni += 2;
                        // With a count of zero, every item up to FBPARAMETERENDE is hidden but
                        // keeps the CO's visibility, and then the marker is stepped over. A
                        // missing marker runs past the list and throws.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[ni].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[ni].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }
                                // Sets FlagHide and advances to the next item in the same
                                // statement.
                                a_data[ni++].parameterFlags |= TParameterFlags.FlagHide;
                                
                            }
                            ni++;
                        }
                        else
                        {
                            // Exactly nFBParameterAnzahl items get FlagHide from
                            // aFBParameterSichtbar: 1 means not hidden, any other value hidden.
                            for (nFBWert = 0; nFBWert < stFB.nFBParameterAnzahl; nFBWert++)
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[ni].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }
                                if (stFB.aFBParameterSichtbar[nFBWert] == 1)
                                {
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide; // alle sichtbaren parameter muessen im parameter-changed-event gesetzt werden. somit ist dieses flag nicht nötig
                                }
                                else
                                {
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagHide; // alle unsichtbaren parameter muessen keinen wert im parameter-changed-event gesetzt werden. somit ist dieses flag nötig
                                }

                                ni++;
                            }
                            // In one layout, FB index 19 of CO 9 with 3 listed parameters, 5 more
                            // items follow before the marker. They are made hidden and not
                            // visible, and any of them with a range or limit flag is reset to its
                            // default.
                            if ((nFBID == 19) && (stFB.nFBParameterAnzahl == 3) && (nCOIndex == 9) && (a_data[ni].name != "FBPARAMETERENDE"))//sondervariante
                            {
                                for (var i = 0; i < 5; i++)
                                {
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagHide; //setze auf Unsichtbar
                                                                                                 
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    TParameterFlags resetFlags = TParameterFlags.FlagRangeError | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagLowerLimit;
                                    if ((a_data[ni].parameterFlags & resetFlags) != 0)
                                    {
                                        // Value is reset before the flags are cleared; the item
                                        // still ends up hidden.
                                        a_data[ni].Value = a_data[ni].defaultValue;
                                        a_data[ni].parameterFlags &= ~resetFlags;
                                    }
                                    ni++;
                                }
                            }
                            // Steps over the item that ends the FB's parameters.
                            ni++;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            try
            {
                // Per PA group, the list holds the directory item, an item whose name is the
                // numeric group id, and then exactly nParameterAnzahl parameter items with no end
                // marker.
                for (nFBGroup = 0; nFBGroup < sichtbarkeiten.nPAAnzahl; nFBGroup++)
                {
                    PAStruct stPA = sichtbarkeiten.astPAs[nFBGroup];
                    if (stPA.bSichtbar == 1)
                    {
                        a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[ni].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }

                    ni++;
                    // nFBID is reused here for the PA group id read from the item name.
                    nFBID = Convert.ToInt32(a_data[ni].name);

                    //Status bei optimiertem Anfahren
                    if (nFBID == 5)
                    {
                        // For group id 5, the directory item one position back becomes visible
                        // even when the PA is not. Its parameters still follow the PA flag.
                        a_data[ni - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    ni++;
                    for (nFBWert = 0; nFBWert < stPA.nParameterAnzahl; nFBWert++)
                    {
                        // A parameter is visible only when both its PA and its own flag are 1.
                        // Otherwise it is hidden and FlagVisible is cleared.
                        if ((stPA.bSichtbar == 1) && (stPA.aPAParameterSichtbar[nFBWert] == 1))
                        {
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags &= ~(TParameterFlags.FlagVisible);

                            TParameterFlags andFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Items named PAPARAMETERDUMMY are not checked. Any other hidden item
                            // needs a numeric communicationItem, or int.Parse throws and the
                            // exception reaches the caller.
                            if (a_data[ni].name != "PAPARAMETERDUMMY")
                            {
                                nSDCIndexDouble = int.Parse(a_data[ni].communicationItem);
                                for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                {
                                    if (nSDCIndexDouble == aDoppelteSDCEintraegeMitAndererRange[k])


                                    {
                                        a_data[ni].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                        // A hidden item on a shared index that has a range error
                                        // loses its limit and range flags and goes back to its
                                        // default. The default is then clamped, so a default below
                                        // minValue becomes minValue.
                                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[ni].parameterFlags &= ~andFlags;
                                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[ni].Value = a_data[ni].defaultValue;

                                            if (double.Parse(a_data[ni].Value) < a_data[ni].minValue)
                                                a_data[ni].doubleValue = a_data[ni].minValue;
                                            else if (double.Parse(a_data[ni].Value) > a_data[ni].maxValue)
                                                a_data[ni].doubleValue = a_data[ni].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        ni++;
                    }
                }

            }
            catch (Exception er)
            {
                throw er;
            }

            // Zeitprogramme auswerten

            byte[] stSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // Each time program is the next item whose runtime type name contains DIRECTORYTABLE,
            // searched forward from the current position. Running out of items throws, and nothing
            // here catches it.
            for (nFBGroup = 0; nFBGroup < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nFBGroup++)
            {
                while (!a_data[ni].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    ni++;
                }
                // Only 1 makes the directory visible; any other byte clears the flag.
                if (stSichtbar[nFBGroup] == 1)
                {
                    a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[ni].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }
                ni++;
            }

            // Handbetrieb

            stSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Searches forward for the HANDBETRIEBANFANG marker; if it is missing, the index runs
            // past the list and throws.
            while (a_data[ni].name != "HANDBETRIEBANFANG")
            {
                ni++;
            }
            // Steps past the marker so the flags start at the first Handbetrieb item.
            ni++;
            for (nFBGroup = 0; nFBGroup < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nFBGroup++)
            {
                if (stSichtbar[nFBGroup] == 1)
                {
                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[ni].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
                ni++;
            }
            // A list that ends after the Handbetrieb items has no conversion block, and the method
            // returns here.
            if (!(ni < a_data.Count))
            {
                // nur für disp konfig.
                return;
            }
            while (a_data[ni].name != "ANFANGWMZCONVERSION")
            {
                ni++;
                if (!(ni < a_data.Count))
                {
                    // nur für disp konfig.
                    return;
                }
            }

            // The seven items after the ANFANGWMZCONVERSION marker are read as switches. Offsets 1
            // to 4 count as true when nonzero; offsets 5 to 7 are compared with 0 below. Three
            // groups of four items follow, at offsets 8 to 11, 12 to 15 and 16 to 19.
            int nParamDefaults = a_data[ni + 1].intValue;

            bool bDefaultTypAppKnx = true;
            if (nParamDefaults == 0)
                bDefaultTypAppKnx = false;

            int nParamWerteEingAenderung = a_data[ni + 2].intValue;
            bool bEingangAenderung = true;
            if (nParamWerteEingAenderung == 0)
                bEingangAenderung = false;

            int nParamObsoletSPP = a_data[ni + 3].intValue;
            bool bObsoletSPP = true;
            if (nParamObsoletSPP == 0)
                bObsoletSPP = false;

            int nParamSensorWertAenderung = a_data[ni + 4].intValue;
            bool bSensorAenderung = true;
            if (nParamSensorWertAenderung == 0)
                bSensorAenderung = false;

            int nPreTemp = a_data[ni + 5].intValue;
            int nSubInteger = a_data[ni + 6].intValue;
            int nMaximum = a_data[ni + 7].intValue;

            // Offsets 12 to 15 and 16 to 19 start out visible and not hidden in every case.
            // Offsets 8 to 11 keep their flags unless a block below changes them.
            for (int j = 0; j < 4; j++)
            {
                a_data[ni + 12 + j].parameterFlags |= TParameterFlags.FlagVisible;
                a_data[ni + 12 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                a_data[ni + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagVisible;
                a_data[ni + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagHide;
            }
            if ((bObsoletSPP &&bSensorAenderung && (nSubInteger == 0)))
            {
                for (int j = 0; j < 4; j++)
                {
                    a_data[ni + 12 + j].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[ni + 12 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[ni + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                }
            }

            // When offsets 3 and 2 are nonzero and offset 7 is 0, items 12 to 15 copy the flags of
            // items 8 to 11, and items 8 to 11 and 16 to 19 become visible.
            if ((bObsoletSPP && bEingangAenderung && (nMaximum == 0)))
            {
                for (int j = 0; j < 4; j++)
                {
                    a_data[ni + 12 + j].parameterFlags = a_data[ni + 8 + j].parameterFlags;
                    a_data[ni + 8 + j].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[ni + 8 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[ni + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                }
            }
            // When offsets 3 and 1 are nonzero and offset 5 is 0, items 16 to 19 copy the flags of
            // items 8 to 11. If the block above also applied, the copied flags are the already
            // visible ones. Items 12 to 15 are then forced visible again, replacing the copy the
            // block above made.
            if ((bObsoletSPP && bDefaultTypAppKnx && (nPreTemp == 0)))
            {
                for (int j = 0; j < 4; j++)
                {
                    a_data[ni + 12 + 4 + j].parameterFlags = a_data[ni + 8 + j].parameterFlags;
                    a_data[ni + 8 + j].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[ni + 8 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                    a_data[ni + 12 + j].parameterFlags |= TParameterFlags.FlagVisible;
                    a_data[ni + 12 + j].parameterFlags &= ~TParameterFlags.FlagHide;
                }
            }
        }

        /// <summary>
        /// SDC indices whose range error ErrorFlagsFBParameterUeberpruefen clears.
        /// </summary>
        static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        /// <summary>
        ///  einen Fehler aufgrund fehlender Messwerte lösen, die von anderen FB-Parametern verwendet werden.
        /// </summary>
        /// <param name="ni"></param>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // For the item at position ni, clears FlagRangeError, FlagLowerLimit and
            // FlagUpperLimit when its SDC index is 117, 118 or 119; its value stays. A failed
            // conversion or a bad position is swallowed.
            try
            {
                int nSDCIndex = Convert.ToInt32(a_data[ni].communicationItem);

                TParameterFlags andFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nSDCIndex == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~andFlags;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Lesen Defaultwert für Converterbaustein parameterchange aus dem Reglerabbild.
        /// </summary>
        /// <param name="a_data">Einstellungselementelist.</param>
        /// <param name="Regler">Reglerabbild.</param>
        /// <param name="dbSPPTabelle">SPP-Tabelle</param>
        /// <param name="dcDefaults">Ermittelte Defaultwerte je Parameter-ID</param>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string>dcDefaults)
        {
            // Decodes like ParameterWerteAuslesen, but stores each result in dcDefaults under the
            // parameter id, overwriting any existing entry, and leaves the items unchanged.
            int nSDCIndex = -1; // Index in der SDC-Tabellenspalte
            var dbTable = (a_data[0].database as CBaseDatabase);
            bool bAnsKuld = false;
            Dictionary<int, string> Aenderungen = null;
            TTV4Action curAct;
            // Without an active protocol, only a convert action supplies SDC indices, taken from
            // the "convertParameters" map, and items without a map entry are skipped. With no
            // protocol and another action, nothing is stored. With an active protocol, each item's
            // own communicationItem is used.
            if ((dbTable.currentMainTable.sdcCurrentProtocolIndex == -1))
            {
                IOperatingMode currentMode = dbTable.getAdditionalValue("OperatingMode") as IOperatingMode;
                curAct = currentMode.getAction();
                if (curAct == TTV4Action.Convert)
                {
                    Aenderungen = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }

            }
            else
            {
                // bAnsKuld marks the active-protocol case.
                bAnsKuld = true;

            }


            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int nBaseID = (a_data[i] as IBaseParameter).id;
                        if (!bAnsKuld)
                        {
                        if ((Aenderungen != null) && (Aenderungen.ContainsKey(nBaseID)) && (Aenderungen[nBaseID] != null))
                            nSDCIndex = Convert.ToInt32(Aenderungen[nBaseID]);
                        else
                            continue;
                        }
                        else
                        {
                            nSDCIndex = a_data[i].communicationItem == null ? -1 : Convert.ToInt32(a_data[i].communicationItem);

                        }
                        // In the convert case the mapped index decides, even when the item also
                        // has a communicationItem.
                        if ((nSDCIndex != -1) || (a_data[i].communicationItem != null))
                        {
                            DB_ENTRY stSdcItem;
                            if (nSDCIndex != -1)
                            {
                                stSdcItem = Utility.GetXMLData(nSDCIndex, dbSPPTabelle);
                            }
                            else
                            {
                                stSdcItem = GetXMLData(a_data[i], dbSPPTabelle);
                            }

                            DataType nDatentyp = (DataType)int.Parse(stSdcItem.strType);

                            int nAnzahlBytes = 0;
                            int nSelektor = 0;
                            int nBitWert = 0;
                            int nBitNummer = 0;

                            double nFliesskomma = 0;
                            int nNegativerRic = 99999;

                            if (stSdcItem.strSubType != "")
                            {
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                                {
                                    nAnzahlBytes = int.Parse(stSdcItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nSelektor = int.Parse(stSdcItem.strSubType);
                                }
                                else
                                {
                                    int n = stSdcItem.strSubType.IndexOf(',');
                                    if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        nNegativerRic = int.Parse(stSdcItem.strSubType.Substring(n + 1));
                                        nBitNummer = int.Parse(stSdcItem.strSubType.Substring(0, n));
                                        nBitWert = 1 << nBitNummer;
                                    }
                                    else
                                    {
                                        nBitNummer = int.Parse(stSdcItem.strSubType);
                                        nBitWert = 1 << nBitNummer;
                                    }
                                }
                            }
                            
                            int nVal = 0;
                            // Results are the same strings ParameterWerteAuslesen would put into
                            // Value: byte 41 for ByteRoomRef gives "20.5", and bytes A1 F0 for a
                            // 2-byte ByteArray give "A1F0".
                            switch (nDatentyp)
                            {

                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                   dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[stSdcItem.nPos].ToString();
                                break;

                                case DataType.BitsInByte:
                                    nVal = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, stSdcItem.nPos) & nBitWert) >> nBitNummer);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nVal.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nVal = 0;
                                    int nValSperr = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stSdcItem.nPos) & nBitWert) >> nBitNummer;
                                    int nValEntsperr = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nNegativerRic) & nBitWert) >> nBitNummer;
                                    // A cleared bit in the second word yields 2, exactly as in the
                                    // value read.
                                    if (nValEntsperr == 0)
                                    {
                                        nVal = 2;
                                    }
                                    else
                                    {
                                        nVal = nValSperr;
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nVal.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:

                                    if ((nSelektor == 1))
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stSdcItem.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stSdcItem.nPos] & 0x80).ToString();
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nVal = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stSdcItem.nPos);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nVal.ToString();
                                    break;

                                // Byte 50 gives "20" and byte 240 gives "-45", as in the value
                                // read.
                                case DataType.ByteTemp:
                                    int vl = Regler.aDatentraegerabbild[stSdcItem.nPos];
                                    nVal = ((0 <= vl) && (vl <= 234)) ? vl - 30 : vl - 285; //von 0 bis 234 , echte Werte von - 30 bis +204
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nVal.ToString();
                                    break;

                                case DataType.ByteRoomRef:
                                    nFliesskomma = (double)(Regler.aDatentraegerabbild[stSdcItem.nPos]) / 2;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nFliesskomma.ToString();

                                    break;
                                case DataType.DayOfYear:
                                    nVal = BitConverter.ToInt16(Regler.aDatentraegerabbild, stSdcItem.nPos);
                                    string strDate = "";
                                    SetDayOfYear((nVal >> 8) & 0xFF, nVal & 0xFF, ref strDate);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = strDate;
                                    break;

                                case DataType.Text:// altes ASCII SPP

                                    string sVal = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stSdcItem.nPos, nAnzahlBytes).Trim('\0');
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = sVal;
                                    break;
                                case DataType.ByteArray:
                                    StringBuilder sSpp = new StringBuilder(nAnzahlBytes * 2);
                                    for (int k = 0; k < nAnzahlBytes; k++)
                                    {
                                        byte nTemp = Regler.aDatentraegerabbild[k + stSdcItem.nPos];
                                        sSpp.Append(HEX_TABLE[(nTemp >> 4) & 0xF]);
                                        sSpp.Append(HEX_TABLE[(nTemp >> 0) & 0xF]);
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = sSpp.ToString();

                                    break;

                            }


                        }
                    }
                }
                catch (Exception er)
                {
                }
            }
        }


    }

}
