/*
 * Converts parameter values between a tree of ITreeItem parameters and a 4096-byte controller
 * memory image, and applies visibility data held next to that image to the same tree. Each
 * communication item maps to a DB_ENTRY whose position, type and subtype select one byte encoding.
 * The writers and the readers share these encodings, so a change on one side must be mirrored on
 * the other. Both generators fill the image with 0xFF, zero some flag bytes, then copy values in.
 * The importer reads values first, then sets visibility flags. Reglerabbild is passed by value,
 * but its arrays are shared references, so writes reach the caller's image.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis5573_1_TV4;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace IXRIRIO.RENVOTIXAnbindung_240
{
    #region RENVOTIXAnbindung

    /// <summary>
    /// The class holds no per-call state; its static fields are lookup lists of communication items
    /// and the hex digit table. Every method receives the image as a Reglerabbild value and changes
    /// its arrays in place. This works because array fields are copied as references when the
    /// struct is copied. Assigning a new array to a field such as aDatentraegerabbild inside a
    /// method would not reach the caller.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        #region Enums
        #endregion

        #region DoppelteDeklarierung
        //DoppelteDeklarierung
        public static List<string> lisKonsistenteFlagVar = new List<string>()
        {
            "10", "11", "12", "100", "101", "111", "131", "132"
        };

        /// <summary>
        /// ParameterWerteInAltesReglerabbildKopieren skips the ids in this list entirely, so they
        /// are never written to an old-format image. lisKonsistenteFlagVar above is compared, with
        /// a leading '&amp;', against the communicationItem of edited entries in the second pass of
        /// that method, and matching entries are not rewritten there. Matching is by exact string,
        /// so "09" would not match "9".
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>()
        {
            "9", "13", "15", "16", "17"
        };
        #endregion

        #region Variables & Defines
        //DoppelteDeklarierung
        private static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// These are communication items that occur more than once in the parameter tree. The first
        /// array drives the first-occurrence bookkeeping in ParameterWerteInReglerabbildKopieren
        /// and the range-error reset in VerriegelungenAuslesen. Both arrays together decide when
        /// the writer searches all copies of an item for a differing value to write instead. The
        /// two arrays share no numbers.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };

        /// <summary>
        /// Maps a nibble 0..15 to its uppercase hex digit. The ByteArray decoders emit two
        /// characters per byte from it, high nibble first, so 0xA7 becomes "A7".
        /// </summary>
        private static readonly char[] HEX_TABLE = {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };
        //RangeError
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };
        #endregion

        #region Structures
        /// <summary>
        /// Sequential layout with Pack = 1 places the fields back to back with no padding when
        /// marshalled, so this struct marshals to 1 + 4 + 60 = 65 bytes. Changing SizeConst changes
        /// that size and every enclosing struct's layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// This is the number of leading aPAParameterSichtbar entries that
            /// VerriegelungenAuslesen applies. It is also the number of tree items the walk steps
            /// over for this block, so it must match the tree and must not exceed 60.
            /// </summary>
            public int nParameterAnzahl;
            /// <summary>
            /// A value of 1 at index k makes the k-th parameter of this block visible in
            /// VerriegelungenAuslesen, provided the block itself is visible. Any other value hides
            /// it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// The byte count parameter is widened into the int field. The array is allocated here
            /// because a default-constructed struct leaves it null, and VerriegelungenAuslesen
            /// would then fail on the first indexed read.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        };

        /// <summary>
        /// This struct marshals to 1 + 4 + 30 = 35 bytes with Pack = 1. bSichtbar == 1 unhides the
        /// sub-block's head item. nFBParameterAnzahl == 0 hides every item up to the
        /// FBPARAMETERENDE marker; any other count applies that many entries of
        /// aFBParameterSichtbar in order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the fixed 30-entry visibility array, which a default struct would leave
            /// null.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        };

        /// <summary>
        /// This struct marshals to 1 + 4 + 48 × 35 = 1685 bytes. The constructor fills all 48
        /// nested FBStruct elements so that each has its own array. Elements left as
        /// default(FBStruct) would carry a null aFBParameterSichtbar.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// Gives the number of astFBs entries that VerriegelungenAuslesen walks for this block;
            /// it must not exceed 48.
            /// </summary>
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs; // WICHTIG!!

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        };

        /// <summary>
        /// This struct marshals to 4 + 10 = 14 bytes. aSichtbar[m] == 1 makes the m-th directory
        /// table found after the parameter blocks visible. nAnzahlZeitprogramme must not exceed 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        };

        /// <summary>
        /// This struct marshals to 4 + 50 = 54 bytes. The nAnzahlItems parameters after the
        /// HANDBETRIEBANFANG marker take their FlagVisible from aSichtbar; a count above 50 indexes
        /// past the array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        };

        /// <summary>
        /// Roots the visibility data: up to 10 comfort blocks, up to 10 parameter blocks, the time
        /// programs and the manual-operation items. VerriegelungenAuslesen consumes the tree in
        /// this same order. With Pack = 1 the struct marshals to 4 + 10 × 1685 + 4 + 10 × 65 + 14 +
        /// 54 = 17576 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Sets how many of the 10 astCOs entries VerriegelungenAuslesen applies; the remaining
            /// entries are ignored.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs; // WICHTIG!!
            /// <summary>
            /// Sets how many of the 10 astPAs entries are applied, in index order after all comfort
            /// blocks.
            /// </summary>
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs; // WICHTIG!!
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds every nested element through its own constructor so that all arrays down to
            /// the FBStruct level exist. The two counts take the given values, and all visibility
            /// bytes start at 0, which VerriegelungenAuslesen treats as hidden.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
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
        /// Couples the raw 4096-byte image with its visibility data. The encoders and decoders here
        /// touch only aDatentraegerabbild; stSichtbarkeit is only read, by VerriegelungenAuslesen.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// Every table position indexes into this raw controller memory. A position plus field
            /// width beyond 4096 throws on write or read, and the caller's per-item catch then
            /// skips that item.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;

            /// <summary>
            /// The dummy argument is not read. Calling this constructor is what allocates the
            /// 4096-byte array and the nested visibility structs, which default(Reglerabbild) would
            /// leave null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
            }
        };
        #endregion

        #region Reglerabbild

        #region Uebernahme
        /// <summary>
        /// The visibility pass runs second because it can reset parameters to their defaults, both
        /// in the range-error cleanup and in the five-item special case. Running the value read
        /// afterwards would overwrite those resets with image values. Regler.stSichtbarkeit must
        /// already be filled, since nothing here derives it from the byte image.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }
        #endregion

        #region Generieren
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
#region Init
            // Every byte starts as 0xFF, so any position that no table entry covers keeps that
            // value in the finished image.
            int i = 0;

            //Init
            for (i = 0; i < 4096; i++)
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }
            // Flags für parameteravailable auf 0 setzen
            Regler.aDatentraegerabbild[4] = 0; //119;
            // Bytes 4..24 and 323..328 start at 0 instead of 0xFF, the same as in
            // AltesReglerAbbildGenerieren. The later copy overwrites them only where a table
            // position points into these ranges.
            Regler.aDatentraegerabbild[5] = 0; //120;
            Regler.aDatentraegerabbild[6] = 0; //121;

            Regler.aDatentraegerabbild[7] = 0; //200;
            Regler.aDatentraegerabbild[8] = 0; //201;
            Regler.aDatentraegerabbild[9] = 0; //202;

            Regler.aDatentraegerabbild[10] = 0; //300;
            Regler.aDatentraegerabbild[11] = 0; //301;
            Regler.aDatentraegerabbild[12] = 0; //302;

            Regler.aDatentraegerabbild[13] = 0; //400;
            Regler.aDatentraegerabbild[14] = 0; //401;
            Regler.aDatentraegerabbild[15] = 0; //402;

            Regler.aDatentraegerabbild[16] = 0; //500;
            Regler.aDatentraegerabbild[17] = 0; //501;
            Regler.aDatentraegerabbild[18] = 0; //502;

            Regler.aDatentraegerabbild[19] = 0; //600;
            Regler.aDatentraegerabbild[20] = 0; //601;
            Regler.aDatentraegerabbild[21] = 0; //602;

            Regler.aDatentraegerabbild[22] = 0; //700;
            Regler.aDatentraegerabbild[23] = 0; //701;
            Regler.aDatentraegerabbild[24] = 0; //702;

            // Six more bytes are zeroed, 323..328. In the old-format copy, ids 2413..2435 land in
            // bytes 323..325.
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;
#endregion

            #region Adresse vorbelegen
            // The address lookup uses only the first tree item's database and that database's
            // first protocol table, so a_data must not be empty.
            IBaseSdcTable table = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string filename = table.getCommunicationParameterValue("DatabaseFilename");
            // The + operator binds tighter than ??, so the fallback is the DatabaseFile value with
            // ".xml" appended. A DatabaseFilename value is used exactly as given.
            filename = filename ?? table.getCommunicationParameterValue("DatabaseFile") + ".xml";

            string topic = table.getCommunicationParameterValue("Topic");
            XmlDocument doc = new System.Xml.XmlDocument();
            // The XML file is resolved in the parent of ModuleDirectory. A missing file makes Load
            // throw, and nothing in this method catches it.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory") + "\\" + @"..\" + filename);
            XmlElement root = doc.DocumentElement;

            // Three lookups run in turn: the Geraeteliste element whose Topic child equals topic,
            // then its Tabelle child, which names an element type, then the element of that type
            // anywhere in the document with ID 130. Its Position child is the byte offset;
            // Position 300 means bytes 300 and 301. A missing node at any step yields null, and
            // the next member access throws.
            XmlNode node1 = root.SelectSingleNode("descendant::Geraeteliste[Topic='" + topic + "']");
            XmlNode node2 = node1.SelectSingleNode("./Tabelle");
            XmlNode node3 = root.SelectSingleNode("descendant::" + node2.InnerXml + "[ID='130']");
            int adrInt = int.Parse(node3.SelectSingleNode("./Position").InnerXml);
            // Parameter 130's value is written as two bytes in BitConverter's machine byte order,
            // low byte first on little-endian hardware. The general copy runs after this, so a
            // table entry pointing at the same bytes would overwrite them. A value outside
            // 0..65535 makes Convert.ToUInt16 throw.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, adrInt, 2);
            #endregion //Adresse vorbelegen

            // This call must follow the fill: the copy writes only positions that have a table
            // entry, so every byte it skips keeps the 0xFF or 0 set above.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

        }
        #endregion

        #region Konvertieren
        /// <summary>
        /// Builds an old-format image. Olda_data lists the old layout's ids and communication
        /// items, while the written values come from the current parameter table at those ids.
        /// liEditierteWerteLautDatei names ids that get a second write pass. The lookup table here
        /// is keyed by communication item string, unlike the int-keyed table of the current format.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            #region Init
            int i = 0;

            //Init
            for (i = 0; i < 4096; i++)
            {
                // Same 0xFF fill as ReglerAbbildGenerieren; unlike that method, no address slot is
                // filled from the XML file.
                Regler.aDatentraegerabbild[i] = 0xFF;
            }
            // Flags für parameteravailable auf 0 setzen
            Regler.aDatentraegerabbild[4] = 0; //119;
            // These bytes must start at 0 because ParameterWerteInAltesReglerabbildKopieren builds
            // them by OR-ing single bits without clearing first. From 0xFF every bit would already
            // read as 1.
            Regler.aDatentraegerabbild[5] = 0; //120;
            Regler.aDatentraegerabbild[6] = 0; //121;

            Regler.aDatentraegerabbild[7] = 0; //200;
            Regler.aDatentraegerabbild[8] = 0; //201;
            Regler.aDatentraegerabbild[9] = 0; //202;

            Regler.aDatentraegerabbild[10] = 0; //300;
            Regler.aDatentraegerabbild[11] = 0; //301;
            Regler.aDatentraegerabbild[12] = 0; //302;

            Regler.aDatentraegerabbild[13] = 0; //400;
            Regler.aDatentraegerabbild[14] = 0; //401;
            Regler.aDatentraegerabbild[15] = 0; //402;

            Regler.aDatentraegerabbild[16] = 0; //500;
            Regler.aDatentraegerabbild[17] = 0; //501;
            Regler.aDatentraegerabbild[18] = 0; //502;

            Regler.aDatentraegerabbild[19] = 0; //600;
            Regler.aDatentraegerabbild[20] = 0; //601;
            Regler.aDatentraegerabbild[21] = 0; //602;

            Regler.aDatentraegerabbild[22] = 0; //700;
            Regler.aDatentraegerabbild[23] = 0; //701;
            Regler.aDatentraegerabbild[24] = 0; //702;

            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;
            #endregion

            // All value writing happens in this call. Its per-entry failures are swallowed, so
            // this method returns normally even when entries were skipped.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);


        }
        #endregion

        #region Auslesen
        /// <summary>
        /// Decodes each parameter's value from the image into its Value string, using the position
        /// and type of its communication item. It is the inverse of
        /// ParameterWerteInReglerabbildKopieren for every type in the switch. A parameter whose
        /// type has no case keeps its value.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            int commItem = -1;
            CoreDatabaseLogic.CBaseDatabase myDatabase = (CoreDatabaseLogic.CBaseDatabase)a_data[0].database;
            Dictionary<int, string> convertParameters = null;

            // Without a current protocol (index -1) nothing is read and the tree keeps its values.
            if (myDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            IDictionary<int, IBaseParameter> parameters = myDatabase.versionTableInternal.currentParameterTable.parameters;
            // The operating mode matters here only for whether the convert mapping is loaded.
            TV4Interfaces.TTV4Action myAction = (myDatabase.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();

            // Only in Convert mode are parameters without a communication item mapped through the
            // convertParameters dictionary stored in the AppDomain. In any other mode such
            // parameters are skipped.
            if (parameters != null && myAction == TV4Interfaces.TTV4Action.Convert)
            {
                convertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;

            }

            for (int i = 0; i < a_data.Count; i++)
            {
                // Each parameter gets its own try. A missing table key, a malformed subtype or an
                // index outside the image skips only that parameter, and the loop continues with
                // the next.
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = (a_data[i] as IBaseParameter).id;
                        // A non-null communicationItem string becomes the lookup key, so "42"
                        // gives 42. A missing one leaves -1, which sends the lookup to the convert
                        // mapping below.
                        commItem = (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;

                        if (commItem == -1 && convertParameters != null && convertParameters.ContainsKey(id) && convertParameters[id] != null)
                        {
                            commItem = Convert.ToInt32(convertParameters[id]);
                        }

                        // With no key from either source the parameter has no image location and
                        // keeps its current value.
                        if (commItem == -1 && a_data[i].communicationItem == null)
                        {
                            continue;
                        }

                        SdcMemoryModuleKT.DB_ENTRY dbEntry;
                        if (commItem != -1)
                        {
                            // A numeric key, whether from the tree or from the convert mapping,
                            // goes through Utility.GetXMLData. The local GetXMLData instead reads
                            // the key from the tree item.
                            dbEntry = Trovis5578_2_TV4.Utility.GetXMLData(commItem, dbSPPTabelle);
                        }
                        else
                        {
                            dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
                        }

                        // The subtype's meaning depends on the type. It is a byte count for
                        // ByteArray and Text, and a selector for ByteWMZ1ModeOrTariff. For
                        // ErrMsgCodeFrom2Reg it is "bit,address", so "3,250" gives bit 3, mask 8
                        // and a second word at byte 250. For every other type it is a bit number.
                        // An empty subtype leaves size 0, bit 0 and mask 0, so a BitsInByte read
                        // then yields 0.
                        int nDatentyp = int.Parse(dbEntry.strType);
                        int size = 0;
                        int nBitAdress = 0;
                        int nBit = 0;
                        int nMinutenBit = 0;
                        int nMinutenAdress = 0;
                        int nSchaltAdress = 0;
                        double nWert = 0;
                        // 99999 lies outside the 4096-byte image. An ErrMsgCodeFrom2Reg entry
                        // without a "bit,address" subtype therefore throws on its second read, and
                        // the catch skips it.
                        int nPlanungsStatusAdress = 99999;

                        if (dbEntry.strSubType != "")
                        {
                            if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteArray || nDatentyp == (int)SdcMemoryModuleKT.DataType.Text)
                            {
                                size = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff)
                            {
                                nBitAdress = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg)
                            {
                                int pos = dbEntry.strSubType.IndexOf(',');
                                nPlanungsStatusAdress = int.Parse(dbEntry.strSubType.Substring(pos + 1));
                                nBit = int.Parse(dbEntry.strSubType.Substring(0, pos));
                                nMinutenBit = (1 << nBit);
                            }
                            else
                            {
                                nBit = int.Parse(dbEntry.strSubType);
                                nMinutenBit = (1 << nBit);
                            }
                        }

                        int schalt = 0;
                        switch (nDatentyp)
                        {
                            case (int)SdcMemoryModuleKT.DataType.Byte:
                            case (int)SdcMemoryModuleKT.DataType.ByteNoOffset:
                                // The raw byte is returned as a decimal string; Byte and
                                // ByteNoOffset decode identically here.
                                a_data[i].Value = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]).ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.BitsInByte:
                                // A 16-bit word is read so that bit numbers 8..15 reach the next
                                // byte. Bytes 0x00, 0x04 at nPos with bit 10 give (0x0400 &
                                // 0x0400) >> 10 = 1.
                                schalt = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nMinutenBit) >> nBit;
                                a_data[i].Value = schalt.ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg:
                                schalt = 0;
                                // Two bits form one three-state value: a clear bit at the second
                                // address gives 2, otherwise the bit at nPos decides. As (bit at
                                // nPos, bit at second address), the pairs (0,0) and (1,0) read as
                                // 2, (1,1) as 1 and (0,1) as 0. This matches the writers' encoding
                                // of 2, 1 and 0.
                                int x = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nMinutenBit) >> nBit;
                                if ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nPlanungsStatusAdress) & nMinutenBit) >> nBit == 0)
                                {
                                    schalt = 2;
                                }
                                else
                                {
                                    schalt = x;
                                }
                                a_data[i].Value = schalt.ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff:
                                // Selector 1 returns the low seven bits; any other selector
                                // returns bit 7 unshifted, as 0 or 128. For raw 0x85 that is 5 or
                                // 128.
                                if (nBitAdress == 1)
                                    a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)127).ToString();
                                else
                                    a_data[i].Value = ((int)((uint)Regler.aDatentraegerabbild[dbEntry.nPos] & 128U)).ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.Int16Intel:
                            case (int)SdcMemoryModuleKT.DataType.Int16IntelMDBReg:
                                // The read is unsigned, so 0xFFFF gives 65535, not -1.
                                // BitConverter uses the machine byte order.
                                int nZahl2 = (int)BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                a_data[i].Value = nZahl2.ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteTemp:
                                int nRohwert = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                // Raw 0..234 maps to raw - 30, so 0 gives -30 and 234 gives 204.
                                // Raw 235..255 maps to raw - 285, so 235 gives -50 and 255 gives
                                // -30. The writers apply the inverse split at -30 and 204.
                                int nZahl4 = 0 > nRohwert || nRohwert > 234 ? nRohwert - 285 : nRohwert - 30;
                                a_data[i].Value = nZahl4.ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteRoomRef:
                                // The value is in half-unit steps, so raw 41 gives 20.5. ToString
                                // uses the current culture, so the decimal separator follows it.
                                double dHalbwert = (double)Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                a_data[i].Value = dHalbwert.ToString();
                                break;
                            case (int)SdcMemoryModuleKT.DataType.DayOfYear:
                                // The high byte is the month and the low byte the day. 0x0305
                                // becomes day-of-year "64" in a non-leap year (31 + 28 + 5).
                                int nZahl = (int)BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                string strDate = "";
                                SetDayOfYear(nZahl >> 8 & (int)byte.MaxValue, nZahl & (int)byte.MaxValue, ref strDate);
                                a_data[i].Value = strDate;
                                break;
                            case (int)SdcMemoryModuleKT.DataType.Text:
                                // Reads exactly size bytes. Trim removes NUL padding at both ends,
                                // so a text shorter than its slot comes back without the zeros the
                                // writers append.
                                string charString = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, size).Trim('\0');
                                a_data[i].Value = charString;
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteArray:
                                StringBuilder strHex1 = new StringBuilder(size * 2);
                                // Each byte becomes two uppercase hex digits, so bytes 0x1F, 0xA0
                                // with size 2 give "1FA0". The writers parse the same form back.
                                for (int k = 0; k < size; ++k)
                                {
                                    byte by = Regler.aDatentraegerabbild[k + dbEntry.nPos];
                                    strHex1.Append(HEX_TABLE[by >> 4]).Append(HEX_TABLE[(int)by & 15]);
                                }
                                a_data[i].Value = strHex1.ToString();
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion

        #region Einbauen
        /// <summary>
        /// Encodes every parameter that has a communication item into the image. Items listed in
        /// aDoppelteSDCEintraegeMitAndererRange may occur twice in the tree. Their first occurrence
        /// is only recorded, and the later one writes after the two values are reconciled. An
        /// exception in one parameter skips only that parameter.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            int len = aDoppelteSDCEintraegeMitAndererRange.Length;
            // For each duplicated item n, column 0 becomes 1 once the first occurrence has been
            // seen, and column 1 holds that occurrence's index in a_data. The array is created
            // fresh on each call, so a pair is never matched across two calls.
            int[,] aDoppelteCommItemsArray = new int[len, 2];

            TV4Interfaces.TTV4Action myAction = (a_data[0].database.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();

            // Without an active protocol nothing is written, and the image keeps its fill.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter && a_data[i].communicationItem != null)
                    {
                        SdcMemoryModuleKT.DB_ENTRY dbEntry = new SdcMemoryModuleKT.DB_ENTRY();
                        // A communication item missing from the table makes the lookup throw, and
                        // the catch at the end of the loop skips the parameter.
                        dbEntry = GetXMLData(a_data[i], dbSPPTabelle);

                        // int.Parse needs a plain integer string here; the same string also served
                        // as the table key above.
                        int comm_item = int.Parse(a_data[i].communicationItem);

                        int nDatentyp = int.Parse(dbEntry.strType);
                        int size = 0;
                        int nDaten = 0;
                        int nBitAdress = 0;
                        int nBit = 0;
                        int nPlanungsStatusAdress = 99999;
                        // The subtype is parsed the same way as in the reader, with the bit mask
                        // named nDaten. For ErrMsgCodeFrom2Reg the same mask applies at both
                        // addresses.
                        if (dbEntry.strSubType != "")
                        {
                            if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteArray || nDatentyp == (int)SdcMemoryModuleKT.DataType.Text)
                            {
                                size = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff)
                            {
                                nBitAdress = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg)
                            {
                                int pos = dbEntry.strSubType.IndexOf(',');
                                nPlanungsStatusAdress = int.Parse(dbEntry.strSubType.Substring(pos + 1));
                                nBit = int.Parse(dbEntry.strSubType.Substring(0, pos));
                                nDaten = (1 << nBit);
                            }
                            else
                            {
                                nBit = int.Parse(dbEntry.strSubType);
                                nDaten = (1 << nBit);
                            }
                        }

                        // True means this entry writes. The duplicate check below can hold the
                        // write back for a first occurrence.
                        bool boVerrieglung = true;

                        IBaseParameter paramToBeCopied;
                        paramToBeCopied = (IBaseParameter)a_data[i];
                        byte wert = 0;

                        // Hidden or visible parameters take part: a comm item may appear twice in
                        // the tree. The first occurrence of each listed comm item is only
                        // recorded, and its write is postponed (boVerrieglung false). A later
                        // occurrence performs the write. This way a pair is written once, by
                        // whichever entry comes later.
                        if ((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide || (a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                        {
                            // This loop runs only for entries with FlagHide or FlagVisible. An
                            // entry with neither flag keeps boVerrieglung true and writes at once,
                            // even for a duplicated item.
                            for (int n = 0; n < aDoppelteSDCEintraegeMitAndererRange.Length; n++)
                            {
                                if (comm_item == aDoppelteSDCEintraegeMitAndererRange[n])
                                {
                                    boVerrieglung = false;
                                    // A zero in column 0 marks the first sighting. Index i is
                                    // stored so that the later copy can compare against it.
                                    if (aDoppelteCommItemsArray[n, 0] == 0)
                                    {
                                        aDoppelteCommItemsArray[n, 0] = 1;
                                        aDoppelteCommItemsArray[n, 1] = i;
                                    }
                                    else
                                    {
                                        boVerrieglung = true;
                                        // The values are compared as integers. Equal values need
                                        // no reconciling, and the later entry simply writes.
                                        if (a_data[i].intValue != a_data[aDoppelteCommItemsArray[n, 1]].intValue)
                                        {
                                            // A later copy that still holds its default takes the
                                            // earlier copy's value, so an edit on the first copy
                                            // is not overwritten by the untouched default of the
                                            // second. With the first at 12 and the second at 5
                                            // with default 5, the second becomes 12 and 12 is
                                            // written.
                                            if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                            {
                                                if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(comm_item))
                                                {
                                                    a_data[i].intValue = a_data[aDoppelteCommItemsArray[n, 1]].intValue;
                                                }
                                            }
                                            else if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(comm_item) && (a_data[aDoppelteCommItemsArray[n, 1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
                                            {
                                                a_data[aDoppelteCommItemsArray[n, 1]].Value = a_data[i].Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        wert = 0;

                        if (boVerrieglung)
                        {
                            // For a duplicated item, all parameters sharing its communication item
                            // string are gathered. If there is more than one and some hold a
                            // different Value, the first differing parameter whose flags have any
                            // bit other than 16 set supplies the written value.
                            if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(comm_item) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(comm_item))
                            {
                                IEnumerable<ITreeItem> doubleCommntemsList = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).communicationItem == ((ITreeItem)paramToBeCopied).communicationItem);
                                if (doubleCommntemsList.Count() > 1)
                                {
                                    IEnumerable<ITreeItem> differentValuesList = doubleCommntemsList.Where(x => (x as IBaseParameter).Value != ((ITreeItem)paramToBeCopied).Value);
                                    if (differentValuesList.Count() > 0)
                                    {
                                        // A parameter whose flags are 16 alone, or empty, cannot
                                        // be chosen as the source.
                                        IEnumerable<ITreeItem> paramsWithoutRange = differentValuesList.Where(s => ((uint)s.parameterFlags & ~16U) != 0);
                                        try
                                        {
                                            // First throws when no parameter qualifies. The empty
                                            // catch then keeps the current entry as the source.
                                            paramToBeCopied = (IBaseParameter)paramsWithoutRange.First();
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }


                            switch (nDatentyp)
                            {
                                case (int)SdcMemoryModuleKT.DataType.Byte:
                                case (int)SdcMemoryModuleKT.DataType.ByteNoOffset:
                                    {
                                        try
                                        {
                                            // Convert.ToByte throws OverflowException for values
                                            // below 0 or above 255, and the handler below catches
                                            // it. Other exceptions fall through to the loop's
                                            // catch.
                                            wert = Convert.ToByte((paramToBeCopied).intValue);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = wert;
                                        }
                                        catch (OverflowException ex)
                                        {
                                            // With database defaults, a value above 255 for
                                            // parameter id 6 is split. If it is 4096 or more, the
                                            // low byte stays here and the bits above 12 go to
                                            // parameter 8. Otherwise the low byte stays and the
                                            // upper bits go to 8. For example, 0x0305 stores 5 and
                                            // sets id 8 to 3. In every other case the byte keeps
                                            // the value set before the failed conversion, which is
                                            // 0.
                                            if (myAction == TV4Interfaces.TTV4Action.LoadFile && paramToBeCopied.id == 6 && (paramToBeCopied).intValue > 255)
                                            {
                                                int minuten = 0;
                                                if ((paramToBeCopied).intValue >= 4096)
                                                {
                                                    // For the first branch, 0x3005 (12293) stores 5 here
                                                    // and sets id 8 to 3, since (0x3005 & -4096) >> 12 =
                                                    // 3.
                                                    wert = Convert.ToByte((paramToBeCopied).intValue & (int)byte.MaxValue);
                                                    minuten = ((paramToBeCopied).intValue & -4096) >> 12;
                                                }
                                                else
                                                {
                                                    wert = Convert.ToByte((paramToBeCopied).intValue & (int)byte.MaxValue);
                                                    minuten = ((paramToBeCopied).intValue & -256) >> 8;
                                                }
                                                // Only the first tree item with id 8 is updated. Its
                                                // new value reaches the image only if that item
                                                // comes later in a_data, because items are written
                                                // in list order during this same loop.
                                                IEnumerable<ITreeItem> minutenList = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                                if (minutenList.Count() > 0)
                                                {
                                                    minutenList.First().intValue = minuten;
                                                }
                                            }
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = wert;
                                        }
                                        break;
                                    }
                                case (int)SdcMemoryModuleKT.DataType.BitsInByte:
                                    // Bits 8..15 live in the second byte. The two bytes are
                                    // combined low byte first into a word, the target bit is
                                    // cleared, the value is shifted in, and both bytes are written
                                    // back. Clearing matters because the image starts at 0xFF: bit
                                    // 10 with value 0 turns 0xFF, 0xFF into 0xFF, 0xFB.
                                    if (nBit > 7)
                                    {
                                        int nZahl = 0;
                                        wert = Convert.ToByte((paramToBeCopied).intValue);

                                        nZahl = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                        nZahl = nZahl + ((int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                        nZahl &= ~nDaten;
                                        nZahl = nZahl | (wert << nBit);

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nZahl);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nZahl >> 8);
                                    }
                                    else
                                    {
                                        // In the single-byte case the bit is cleared, then the
                                        // shifted value is OR-ed in, so bit 3 with value 1 on 0x00
                                        // gives 0x08. The clear happens before the conversion, so
                                        // a value that Convert.ToByte rejects leaves the bit
                                        // cleared.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nDaten);
                                        wert = Convert.ToByte((paramToBeCopied).intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (wert << nBit));
                                    }
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg:
                                    {


                                        // Any value from 3 to 255 matches none of the three tests
                                        // and keeps both bits at 0, so it reads back as 2. A value
                                        // above 255 makes Convert.ToByte throw, and the parameter
                                        // is skipped.
                                        int nPlanungAuschalten = 0;
                                        int nPlanungAnschalten = 0;

                                        // Auswertung Auto vs. Ein/Aus
                                        if (Convert.ToByte((paramToBeCopied).intValue) == 2) // Schalten in Automatik
                                        {
                                            nPlanungAuschalten = 0;
                                            nPlanungAnschalten = 0;
                                        }

                                        if (Convert.ToByte((paramToBeCopied).intValue) == 1) // Manueller Einschaltbefehl
                                        {
                                            nPlanungAuschalten = 1;
                                            nPlanungAnschalten = 1;
                                        }

                                        if (Convert.ToByte((paramToBeCopied).intValue) == 0) // Dauerhaft AUS
                                        {
                                            nPlanungAuschalten = 0;
                                            nPlanungAnschalten = 1;
                                        }


                                        // nPos receives nPlanungAuschalten and the second address
                                        // receives nPlanungAnschalten, each at the same bit
                                        // position. For bits 8..15 both addresses are handled as
                                        // little-endian words.
                                        if (nBit > 7)
                                        {
                                            int nZahl = 0;

                                            nZahl = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                            nZahl = nZahl + ((int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                            int nZahl2 = 0;
                                            nZahl2 = (int)Regler.aDatentraegerabbild[nPlanungsStatusAdress];
                                            nZahl2 = nZahl2 + ((int)Regler.aDatentraegerabbild[nPlanungsStatusAdress + 1] << 8);

                                            nZahl &= ~nDaten;
                                            nZahl2 &= ~nDaten;
                                            nZahl = nZahl | (nPlanungAuschalten << nBit);
                                            nZahl2 = nZahl2 | (nPlanungAnschalten << nBit);

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nZahl);
                                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nZahl >> 8);

                                            Regler.aDatentraegerabbild[nPlanungsStatusAdress] = (byte)(nZahl2);
                                            Regler.aDatentraegerabbild[nPlanungsStatusAdress + 1] = (byte)(nZahl2 >> 8);

                                        }
                                        else
                                        {
                                            // This is the single-byte variant of the same paired
                                            // write, for bits 0..7.
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nDaten);
                                            Regler.aDatentraegerabbild[nPlanungsStatusAdress] = (byte)(Regler.aDatentraegerabbild[nPlanungsStatusAdress] & ~nDaten);

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nPlanungAuschalten << nBit));
                                            Regler.aDatentraegerabbild[nPlanungsStatusAdress] = (byte)(Regler.aDatentraegerabbild[nPlanungsStatusAdress] | (nPlanungAnschalten << nBit));
                                        }



                                        break;
                                    }
                                // Selector 1 keeps bit 7 and ORs the value into the low seven
                                // bits. Any other selector keeps bits 0..6 and ORs the value in
                                // unchanged, so there the value is expected to be 0 or 128. Byte
                                // 0x85 with selector 1 and value 3 gives 0x83.
                                case (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff:
                                    // Auswertung Planungsart
                                    if (nBitAdress == 1)
                                    {

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)128);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte((paramToBeCopied).intValue));
                                    }
                                    else
                                    {

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)127);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte((paramToBeCopied).intValue));
                                    }
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.Int16Intel:
                                case (int)SdcMemoryModuleKT.DataType.Int16IntelMDBReg:
                                    // A negative value or one above 65535 makes Convert.ToUInt16
                                    // throw. The value 300 is stored as 0x2C, 0x01 on
                                    // little-endian hardware.
                                    UInt16 nWortWert = Convert.ToUInt16((paramToBeCopied).intValue);

                                    Array.Copy(BitConverter.GetBytes(nWortWert), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ByteTemp:
                                    int nTextWert;
                                    int nTemp = Convert.ToInt16((paramToBeCopied).intValue);
                                    // This is the inverse of the reader: -30..204 is stored as
                                    // value + 30, anything else as value + 285, so -40 becomes
                                    // 245. A result outside 0..255, such as 490 from 205, makes
                                    // Convert.ToByte throw, and the parameter is skipped.
                                    nTextWert = -30 > nTemp || nTemp > 204 ? nTemp + 285 : nTemp + 30;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nTextWert);
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ByteRoomRef:
                                    int nHalbwert;
                                    // The cast truncates toward zero: 20.5 gives 41, and 20.7
                                    // gives 41.4 and thus 41.
                                    nHalbwert = (int)((paramToBeCopied).doubleValue * 2.0);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nHalbwert);
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.DayOfYear:
                                    // GetDate turns a day-of-year string into (month << 8) + day,
                                    // so "64" becomes 0x0305 in a non-leap year.
                                    UInt16 nZahl3 = (UInt16)GetDate((paramToBeCopied).Value);
                                    Array.Copy(BitConverter.GetBytes(nZahl3), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.Text:
                                    // Encoding.ASCII replaces non-ASCII characters with '?'. The
                                    // slot is exactly size bytes: longer text is cut and shorter
                                    // text is padded with zeros.
                                    byte[] asciiData = Encoding.ASCII.GetBytes((paramToBeCopied).Value);
                                    for (int j = 0; j < size; j++)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < asciiData.Length) ? asciiData[j] : (byte)0;
                                    }
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ByteArray:
                                    int len2 = (paramToBeCopied).Value.Length;
                                    string strHex = (paramToBeCopied).Value;
                                    // The hex string is right-padded with '0' to two digits per
                                    // byte, so "1FA" with size 2 becomes "1FA0" and is stored as
                                    // 0x1F, 0xA0. Characters beyond size * 2 are ignored. A
                                    // non-hex pair throws after the bytes before it have already
                                    // been written.
                                    for (int k = len2; k < size * 2; ++k)
                                        strHex += "0";
                                    for (int j = 0; j < size; j++)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos + j] =
                                        Convert.ToByte(strHex.Substring(j * 2, 2), 16);
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Works in two passes over the old-format entries. Pass one writes the month and date bit
        /// fields at fixed byte offsets and every other entry through its table entry, while
        /// collecting the ids named in liEditierteWerteLautDatei. Pass two rewrites those edited
        /// entries and resolves '&amp;'-prefixed communication items through the entry whose Id
        /// they name. Pass two runs later, so its writes win.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> rest = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> neuEditiert = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // The value comes from the current parameter table at the old entry's id, not
                    // from Olda_data. An id missing from that table throws, and this entry is
                    // skipped.
                    string strAfterRange = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)]).Value;
                    string strAfterRangeOriginal = strAfterRange;
                    // Produces integer text for the bit and byte writers: "3.999" rounds up to
                    // "4", "3.5" truncates to "3", and a value without a dot is kept.
                    // strAfterRangeOriginal keeps the full text for the types that need it.
                    if (strAfterRange.Contains("."))
                    {
                        if (strAfterRange.Contains(".999"))
                        {
                            strAfterRange = (int.Parse(strAfterRange.Substring(0, strAfterRange.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strAfterRange = strAfterRange.Substring(0, strAfterRange.IndexOf("."));
                        }
                    }

                    //Schalten
                    int id = int.Parse(Olda_data[i].Id);
                    // Ids in lisInKonsistenteFlagVar match none of the branches below, so they are
                    // neither written nor collected.
                    if (!lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                        // Each 23-id range packs one bit per id into three consecutive bytes. Id
                        // 300 + p sets bit p % 8 of byte 4 + p / 8, so id 309 sets bit 1 of byte
                        // 5. Bits are only OR-ed in, which relies on the zeroed bytes prepared by
                        // AltesReglerAbbildGenerieren.
                        if ((id > 300 && id < 324))//Heizkreis1 - Monat 1
                        {
                            int pos = id - 300;
                            int zaehler = 4 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 400 && id < 424))//Heizkreis1 - Monat 2
                        {
                            // Ids 401..423 pack into bytes 7..9 the same way; id 415 gives p 15,
                            // byte 8, bit 7.
                            int pos = id - 400;
                            int zaehler = 7 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 2300 && id < 2324))//Heizkreis3 - Monat 1
                        {
                            // Ids 2301..2323 subtract 500, not 2300, so pos is 1801..1823 and the
                            // byte index is far beyond 25 + 2. These bytes keep the 0xFF fill, so
                            // the bit is cleared before the OR; the branch is tested before the
                            // 600 range.
                            int pos = id - 500;
                            // For example, id 2309 gives pos 1809, byte 25 + 226 = 251, bit 1.
                            int zaehler = 25 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)((Regler.aDatentraegerabbild[zaehler] & ~(1 << bit)) | (int.Parse(strAfterRange) << bit));
                        }

                        else if ((id > 600 && id < 624))//Heizkreis2 - Monat 1
                        {
                            int pos = id - 600;
                            // Ids 601..623 pack into bytes 10..12; id 617 gives p 17, byte 12, bit
                            // 1.
                            int zaehler = 10 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 700 && id < 724))//Heizkreis2 - Monat 2
                        {
                            int pos = id - 700;
                            // Ids 701..723 pack into bytes 13..15; id 708 gives byte 14, bit 0.
                            int zaehler = 13 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 800 && id < 824))//Heizkreis3 - Monat 1
                        {
                            int pos = id - 800;
                            // Ids 801..823 pack into bytes 16..18; id 823 gives byte 18, bit 7.
                            int zaehler = 16 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 900 && id < 924))//Heizkreis3 - Monat 2
                        {
                            int pos = id - 900;
                            // Ids 901..923 pack into bytes 19..21; id 901 sets bit 1 of byte 19.
                            int zaehler = 19 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 1000 && id < 1024))//Heizkreis3 - Monat 2
                        {
                            int pos = id - 1000;
                            // Ids 1001..1023 pack into bytes 22..24, the last of the zeroed block
                            // at the start of the image.
                            int zaehler = 22 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else if ((id > 2412 && id < 2436))//Winterdatum
                        {
                            int pos = id - 2412;
                            // Ids 2413..2435 pack into bytes 323..325; id 2420 gives p 8, byte
                            // 324, bit 0.
                            int zaehler = 323 + (pos) / 8;
                            int bit = (pos) % 8;
                            Regler.aDatentraegerabbild[zaehler] = (byte)(Regler.aDatentraegerabbild[zaehler] | (int.Parse(strAfterRange) << bit));
                        }
                        else// Restliche Werte in Reglerabbild kopieren
                        {
                            //editiert auch nicht Sichtbar Konsitente Flag var zwischenspeichern => Werte werden auch übernommen
                            if (liEditierteWerteLautDatei.Contains(id.ToString()))
                            {
                                // The entry is collected for pass two even though it is also
                                // written just below when its item is in the table.
                                neuEditiert.Add(Olda_data[i]);
                            }
                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                            {
                                SdcMemoryModuleKT.DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[i].communicationItem];
                                // Pass one writes entries marked for offline read or offline
                                // write; pass two requires offline write.
                                if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
                                {
                                    string communicationItem = Olda_data[i].communicationItem;
                                    SdcMemoryModuleKT.DB_ENTRY dbEntryTemp = dbSPPTabelle[communicationItem];
                                    // ByteRoomRef and Text receive the untouched text, so 20.5
                                    // keeps its half step and a text containing a dot is not cut.
                                    // All other types get the integer form.
                                    InsertItemToOldAbbild((SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType), ((SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType) == SdcMemoryModuleKT.DataType.ByteRoomRef || (SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType) == SdcMemoryModuleKT.DataType.Text) ? strAfterRangeOriginal : strAfterRange, dbEntryTemp, Regler, Olda_data[i]);
                                }
                            }
                            else
                            {
                                rest.Add(Olda_data[i]);
                            }
                        }
                    }

                }
                catch (Exception e) { }
            }

            //rest Einbauen
            List<string> logik = new List<string>();
            // Builds "&10", "&11" and so on. Edited entries whose communicationItem equals one of
            // these strings are not rewritten in pass two.
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                logik.Add("&" + lisKonsistenteFlagVar[i]);
            }
            for (int i = 0; i < neuEditiert.Count; i++)
            {
                try
                {
                if (!logik.Contains(neuEditiert[i].communicationItem))
                {
                    // The current value is rounded the same way as in pass one.
                    string strAfterRange = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(neuEditiert[i].Id)]).Value;
                    string strAfterRangeOriginal = strAfterRange;
                    if (strAfterRange.Contains("."))
                    {
                        if (strAfterRange.Contains(".999"))
                        {
                            strAfterRange = (int.Parse(strAfterRange.Substring(0, strAfterRange.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strAfterRange = strAfterRange.Substring(0, strAfterRange.IndexOf("."));
                        }
                    }
                    if (dbSPPTabelle.ContainsKey(neuEditiert[i].communicationItem))
                    {
                        if (dbSPPTabelle[neuEditiert[i].communicationItem].bOfflineWrite)
                        {
                            string communicationItem = neuEditiert[i].communicationItem;
                            SdcMemoryModuleKT.DB_ENTRY dbEntryTemp = dbSPPTabelle[communicationItem];
                            InsertItemToOldAbbild((SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType), ((SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType) == SdcMemoryModuleKT.DataType.ByteRoomRef || (SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType) == SdcMemoryModuleKT.DataType.Text) ? strAfterRangeOriginal : strAfterRange, dbEntryTemp, Regler, neuEditiert[i]);
                        }
                    }
                    else
                    {
                        // An item missing from the table is treated as a reference to another
                        // entry: stripping '&' leaves an Id, so "&245" names Id "245". That
                        // entry's communication item supplies the position and type, while the
                        // value still comes from the edited entry.
                        string strOhneAndereZeichen = neuEditiert[i].communicationItem.Replace("&", "");
                        for (int k = 0; k < Olda_data.Count; k++)
                        {
                            if (Olda_data[k].Id == strOhneAndereZeichen)
                            {
                                string kommunikationsitem = Olda_data[k].communicationItem;
                                if (dbSPPTabelle.ContainsKey(kommunikationsitem))
                                {
                                    SdcMemoryModuleKT.DB_ENTRY dbEntryTemp = dbSPPTabelle[kommunikationsitem];
                                    if (dbEntryTemp.bOfflineWrite)
                                    {
                                        InsertItemToOldAbbild((SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType), ((SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType) == SdcMemoryModuleKT.DataType.ByteRoomRef || (SdcMemoryModuleKT.DataType)int.Parse(dbEntryTemp.strType) == SdcMemoryModuleKT.DataType.Text) ? strAfterRangeOriginal : strAfterRange, dbEntryTemp, Regler, neuEditiert[i]);

                                    }
                                }
                                // Only the first Olda_data entry with that Id is used.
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
        /// Writes one string value into the old-format image according to its type. Unlike the
        /// tree-based writers it parses text. Only ByteWMZ1ModeOrTariff looks at the entry's Id,
        /// choosing the low-seven-bit or the bit-7 half for Ids 832 and 856. Types without a case,
        /// such as ErrMsgCodeFrom2Reg, leave the image unchanged.
        /// </summary>
        private static void InsertItemToOldAbbild(SdcMemoryModuleKT.DataType nDatentyp, string sValue, SdcMemoryModuleKT.DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte wert = 0;
            switch (nDatentyp)
            {
                case SdcMemoryModuleKT.DataType.Byte:
                case SdcMemoryModuleKT.DataType.ByteNoOffset:
                    // Any letter a..f switches parsing to hexadecimal, so "1A" gives 26. Text made
                    // only of digits is read as decimal, so "10" gives ten.
                    if (sValue.IndexOfAny("abcdefABCDEF".ToCharArray()) != -1)
                    {
                        wert = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        wert = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = wert;
                    break;
                case SdcMemoryModuleKT.DataType.BitsInByte:

                    // The bit number comes from the subtype. An empty subtype makes int.Parse
                    // throw, and the caller's catch skips the entry.
                    int nBit = int.Parse(dbEntry.strSubType);
                    int nBit2 = (1 << nBit);
                    if (nBit > 7)
                    {
                        int nZahl = 0;
                        wert = Convert.ToByte(sValue);

                        nZahl = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                        nZahl = nZahl + ((int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                        nZahl &= ~nBit2;
                        nZahl = nZahl | (wert << nBit);

                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nZahl);
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nZahl >> 8);
                    }
                    else
                    {
                        // The bit is cleared before the conversion, so a value that Convert.ToByte
                        // rejects leaves this bit cleared.
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBit2);
                        wert = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (wert << nBit));
                    }
                    break;
                case SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff:
                    // Any other Id leaves the byte untouched. Id 832 keeps bit 7 and ORs into bits
                    // 0..6; Id 856 keeps bits 0..6 and ORs the value in unchanged.
                    if (Olda_data.Id == "832")//Kalibrierung - Planungsart
                    {
                        // Auswertung Planungsart
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)128);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                    }
                    if (Olda_data.Id == "856")//Kalibrierung - Planungsart2
                    {
                        // Auswertung Planungsart
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)127);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                    }
                    break;
                case SdcMemoryModuleKT.DataType.Int16Intel:
                case SdcMemoryModuleKT.DataType.Int16IntelMDBReg:
                    // sValue has already lost its decimals, so "1.999" arrives as "2". A negative
                    // or too large value throws.
                    UInt16 nZahl2 = Convert.ToUInt16(sValue);

                    Array.Copy(BitConverter.GetBytes(nZahl2), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case SdcMemoryModuleKT.DataType.ByteTemp:
                    int nTextWert;
                    int nTemp = Convert.ToInt16(sValue);
                    nTextWert = -30 > nTemp || nTemp > 204 ? nTemp + 285 : nTemp + 30;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nTextWert);
                    break;
                case SdcMemoryModuleKT.DataType.ByteRoomRef:
                    int nZahl3;
                    // The text is parsed with the invariant culture, so "20.5" means twenty and a
                    // half whatever the system culture, and is stored as 41.
                    nZahl3 = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nZahl3);
                    break;
                case SdcMemoryModuleKT.DataType.DayOfYear:
                    // Same encoding as the tree writers. A day number beyond the current year's
                    // length throws inside GetDate.
                    UInt16 nZahl4 = (UInt16)GetDate(sValue);
                    Array.Copy(BitConverter.GetBytes(nZahl4), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case SdcMemoryModuleKT.DataType.Text:
                    // Same fixed-slot rule as the tree writers, with the byte count read directly
                    // from the subtype.
                    int nCount2 = int.Parse(dbEntry.strSubType);
                    byte[] result2 = Encoding.ASCII.GetBytes(sValue);
                    for (int k = 0; k < nCount2; k++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + k] = (k < result2.Length) ? result2[k] : (byte)0;
                    }
                    break;
                case SdcMemoryModuleKT.DataType.ByteArray:
                    int nCount = int.Parse(dbEntry.strSubType);
                    int len2 = sValue.Length;
                    string strHex = sValue;
                    for (int k = len2; k < nCount * 2; ++k)
                        strHex += "0";
                    for (int j = 0; j < nCount; j++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + j] =
                        Convert.ToByte(strHex.Substring(j * 2, 2), 16);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes one tree item with the same encodings as ParameterWerteInReglerabbildKopieren,
        /// but without duplicate reconciliation and without the id 6 overflow split. A failed
        /// conversion is swallowed. Most types convert before writing, but the single-byte
        /// BitsInByte path clears its bit first, and Text and ByteArray may have written part of
        /// their slot.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    SdcMemoryModuleKT.DB_ENTRY dbEntry = new SdcMemoryModuleKT.DB_ENTRY();
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);

                    int comm_item = int.Parse(a_data.communicationItem);

                    int nDatentyp = int.Parse(dbEntry.strType);
                    int size = 0;
                    int nDaten = 0;
                    int nBitAdress = 0;
                    int nBit = 0;
                    int nPlanungsStatusAdress = 99999;
                    if (dbEntry.strSubType != "")
                    {
                        if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteArray || nDatentyp == (int)SdcMemoryModuleKT.DataType.Text)
                        {
                            size = int.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff)
                        {
                            nBitAdress = int.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg)
                        {
                            int pos = dbEntry.strSubType.IndexOf(',');
                            nPlanungsStatusAdress = int.Parse(dbEntry.strSubType.Substring(pos + 1));
                            nBit = int.Parse(dbEntry.strSubType.Substring(0, pos));
                            nDaten = (1 << nBit);
                        }
                        else
                        {
                            nBit = int.Parse(dbEntry.strSubType);
                            nDaten = (1 << nBit);
                        }
                    }

                    // nErlaubt is fixed at 1, so the switch below always runs.
                    int nErlaubt = 1;

                    if (nErlaubt == 1)
                    {
                        switch (nDatentyp)
                        {
                            case (int)SdcMemoryModuleKT.DataType.Byte:
                            case (int)SdcMemoryModuleKT.DataType.ByteNoOffset:
                                byte wert = 0;
                                wert = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = wert;
                                break;
                            case (int)SdcMemoryModuleKT.DataType.BitsInByte:
                                // Same clear-then-set bit write as in the bulk writer, with the
                                // word form for bits 8..15.
                                if (nBit > 7)
                                {
                                    int nZahl = 0;
                                    wert = Convert.ToByte(a_data.intValue);

                                    nZahl = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                    nZahl = nZahl + ((int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                    nZahl &= ~nDaten;
                                    nZahl = nZahl | (wert << nBit);

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nZahl);
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nZahl >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nDaten);
                                    wert = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (wert << nBit));
                                }
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg:
                                {


                                    int nPlanungAuschalten = 0;
                                    int nPlanungAnschalten = 0;

                                    // Auswertung Auto vs. Ein/Aus
                                    if (Convert.ToByte(a_data.intValue) == 2) // Schalten in Automatik
                                    {
                                        nPlanungAuschalten = 0;
                                        nPlanungAnschalten = 0;
                                    }

                                    if (Convert.ToByte(a_data.intValue) == 1) // Manueller Einschaltbefehl
                                    {
                                        nPlanungAuschalten = 1;
                                        nPlanungAnschalten = 1;
                                    }

                                    if (Convert.ToByte(a_data.intValue) == 0) // Dauerhaft AUS
                                    {
                                        nPlanungAuschalten = 0;
                                        nPlanungAnschalten = 1;
                                    }


                                    // Same paired write as in the bulk writer; both addresses use
                                    // the same bit.
                                    if (nBit > 7)
                                    {
                                        int nZahl = 0;

                                        nZahl = (int)Regler.aDatentraegerabbild[dbEntry.nPos];
                                        nZahl = nZahl + ((int)Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                        int nZahl2 = 0;
                                        nZahl2 = (int)Regler.aDatentraegerabbild[nPlanungsStatusAdress];
                                        nZahl2 = nZahl2 + ((int)Regler.aDatentraegerabbild[nPlanungsStatusAdress + 1] << 8);

                                        nZahl &= ~nDaten;
                                        nZahl2 &= ~nDaten;
                                        nZahl = nZahl | (nPlanungAuschalten << nBit);
                                        nZahl2 = nZahl2 | (nPlanungAnschalten << nBit);

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nZahl);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nZahl >> 8);

                                        Regler.aDatentraegerabbild[nPlanungsStatusAdress] = (byte)(nZahl2);
                                        Regler.aDatentraegerabbild[nPlanungsStatusAdress + 1] = (byte)(nZahl2 >> 8);

                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nDaten);
                                        Regler.aDatentraegerabbild[nPlanungsStatusAdress] = (byte)(Regler.aDatentraegerabbild[nPlanungsStatusAdress] & ~nDaten);

                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nPlanungAuschalten << nBit));
                                        Regler.aDatentraegerabbild[nPlanungsStatusAdress] = (byte)(Regler.aDatentraegerabbild[nPlanungsStatusAdress] | (nPlanungAnschalten << nBit));
                                    }



                                    break;
                                }
                            // Same selector handling as in the bulk writer: 1 keeps bit 7, any
                            // other value keeps bits 0..6.
                            case (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff:
                                // Auswertung Planungsart
                                if (nBitAdress == 1)
                                {

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)128);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                else
                                {

                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)127);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                break;
                            case (int)SdcMemoryModuleKT.DataType.Int16Intel:
                            case (int)SdcMemoryModuleKT.DataType.Int16IntelMDBReg:
                                // Same range rule as in the bulk writer: a value outside 0..65535
                                // throws, and the word stays unchanged.
                                UInt16 nWortWert = Convert.ToUInt16(a_data.intValue);

                                Array.Copy(BitConverter.GetBytes(nWortWert), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteTemp:
                                int nTextWert;
                                // Same -30..204 split as in the bulk writer, so 0 is stored as 30.
                                int nTemp = Convert.ToInt16(a_data.intValue);
                                nTextWert = -30 > nTemp || nTemp > 204 ? nTemp + 285 : nTemp + 30;
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nTextWert);
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteRoomRef:
                                int nZahl3;
                                // The cast truncates, as in the bulk writer, so 19.5 becomes 39.
                                nZahl3 = (int)(a_data.doubleValue * 2);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nZahl3);
                                break;
                            case (int)SdcMemoryModuleKT.DataType.DayOfYear:
                                UInt16 nZahl4 = (UInt16)GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nZahl4), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;
                            case (int)SdcMemoryModuleKT.DataType.Text:
                                // Same fixed-size slot as in the bulk writer: text is cut or
                                // zero-padded to size bytes.
                                byte[] result2 = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int k = 0; k < size; k++)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos + k] = (k < result2.Length) ? result2[k] : (byte)0;
                                }
                                break;
                            case (int)SdcMemoryModuleKT.DataType.ByteArray:
                                int len2 = a_data.Value.Length;
                                string strHex = a_data.Value;
                                // Same right-padding with '0' as in the bulk writer.
                                for (int k = len2; k < size * 2; ++k)
                                    strHex += "0";
                                for (int j = 0; j < size; j++)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos + j] =
                                    Convert.ToByte(strHex.Substring(j * 2, 2), 16);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion
        #endregion

        #region Verriegelungen

        #region Allgemein
        /// <summary>
        /// Looks up the tree item's communication item in the int-keyed table. A key that is not
        /// present makes the Dictionary indexer throw KeyNotFoundException, which each caller's
        /// catch turns into a skipped item.
        /// </summary>
        private static SdcMemoryModuleKT.DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            SdcMemoryModuleKT.DB_ENTRY dbEntry = new SdcMemoryModuleKT.DB_ENTRY();

            int nr = Convert.ToInt32(stTreeItem.communicationItem);
            dbEntry = dbSPPTabelle[nr];
            return dbEntry;
        }

        /// <summary>
        /// Converts a month and day into a day-of-year string using the current year's month
        /// lengths. Dates after February therefore shift by one in leap years: month 3, day 5 gives
        /// "64" normally and "65" in a leap year. The return value is always 0, and the result is
        /// passed back only through strDatex.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int nCount = 1;
            int x = 0;

            for (; nCount < nMonth; ++nCount)
                x = x + DateTime.DaysInMonth(DateTime.Now.Year, nCount);
            x = x + nDay;

            strDatex = x.ToString();


            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }


        /// <summary>
        /// The inverse of SetDayOfYear, again with the current year's month lengths. For "64" in a
        /// non-leap year, x climbs 31, 59, 90 and stops at March, then steps back to 59, so the day
        /// is 5 and the result is 0x0305 = 773. "0" gives month 1, day 0. A number past the last
        /// day of the year reaches month 13, and DateTime.DaysInMonth throws.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nMonth = 1;
            int nDay = 0;
            int x = 0;
            int nDatum = Convert.ToInt32(strDatum);
            while (true)
            {
                x = x + DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
                if (x >= nDatum)
                    break;
                ++nMonth;
            }

            x = x - DateTime.DaysInMonth(DateTime.Now.Year, nMonth);
            nDay = nDatum - x;
            return (nMonth << 8) + nDay;
        }
        #endregion

        #region FBParameterFlagsAnpassen
        /// <summary>
        /// Acts only on communication items 117, 118 and 119: a set FlagRangeError is cleared
        /// together with the lower- and upper-limit flags. Other items, and items without that
        /// flag, keep their flags. A non-numeric communication item is swallowed by the catch.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int comm_item = int.Parse(a_data[ni].communicationItem);
                TParameterFlags rangeError = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (comm_item == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~rangeError;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Verriegelungen
        /// <summary>
        /// Applies the visibility data in Regler.stSichtbarkeit to the tree by position. It relies
        /// on a fixed order after the STARTREGLERABBILD marker: comfort blocks, parameter blocks,
        /// time programs, manual items, then the conversion block. A single index ni walks that
        /// order, so a count in the structs that does not match the tree shifts every later flag.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int ni = 0;

            int nPAU = 0;
            int nTemp = 0;
            int nComm_item = 0;

            int nCOAnzahl;
            int nParameterAnzahl;
            int nPAParameterAnzahl;

            // Without an active protocol the tree's flags are left as they are.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // This is a copy of the struct, but its arrays are shared with Regler; nothing here
            // writes to them.
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;

            // The loop body is empty: the post-increment leaves ni on the item right after
            // STARTREGLERABBILD. Without that marker the index runs past the end of a_data, and no
            // catch surrounds this loop.
            do
            {
            }
            while (!(a_data[ni++].name == "STARTREGLERABBILD"));

            //Verr. Komforttemp.
            try
            {
                for (nCOAnzahl = 0; nCOAnzahl < stSichtbarkeit.nCOAnzahl; ++nCOAnzahl)
                {
                    RENVOTIXAnbindung.COStruct comfortTemp = stSichtbarkeit.astCOs[nCOAnzahl]; //Klasse komforttemp


                    // Each block starts with a directory item whose FlagVisible follows the
                    // block's bSichtbar.
                    if (comfortTemp.bSichtbar == 1) // ist Komforttemperatur sichtbar? (strTemp[0])
                        a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[ni].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    ++ni;

                    // The item after the directory carries a number in its name. Convert.ToInt32
                    // throws on anything else, which ends the whole method through the rethrow
                    // below.
                    nTemp = Convert.ToInt32(a_data[ni].name); //offset 0
                    ni++;

                    // For each sub-block, the head item's FlagVisible follows the whole block and
                    // its FlagHide follows the sub-block's own bSichtbar.
                    for (nParameterAnzahl = 0; nParameterAnzahl < comfortTemp.nFBAnzahl; ++nParameterAnzahl)
                    {
                        //sichtbares Nacht-EROT ueberpruefen
                        if (comfortTemp.bSichtbar == 1)
                            a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                        else
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;

                        RENVOTIXAnbindung.FBStruct FBStruct = comfortTemp.astFBs[nParameterAnzahl]; //Klasse Nachtraum

                        if (FBStruct.bSichtbar == 1)
                        {
                            //ist Nacht-EROT sichtbar? (strTemp[8 + b])
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        // Steps past the head item and the item after it; the sub-block's
                        // parameters start two items on.
                        ni += 2;

                        // A count of 0 hides every item up to the FBPARAMETERENDE marker, however
                        // many there are, and then steps over the marker.
                        if (FBStruct.nFBParameterAnzahl == 0)
                        {
                            while (a_data[ni].name != "FBPARAMETERENDE")
                            {
                                if (comfortTemp.bSichtbar == 1)
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;

                                a_data[ni++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            ni++;
                        }
                        else
                        {
                            // Otherwise exactly nFBParameterAnzahl items are set from
                            // aFBParameterSichtbar. The ni++ below then steps over one more item,
                            // taken to be the end marker, without checking its name.
                            for (nPAParameterAnzahl = 0; nPAParameterAnzahl < FBStruct.nFBParameterAnzahl; ++nPAParameterAnzahl)
                            {
                                if (comfortTemp.bSichtbar == 1)
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                                else
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;

                                if (FBStruct.aFBParameterSichtbar[nPAParameterAnzahl] == 1)
                                {
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                ni++;

                            }

                            // Sub-block 19 of the block whose number item reads 9, with 3
                            // parameters, may be followed by five extra items before the marker.
                            // These are hidden and made invisible. Any of them with a range flag
                            // set is reset to its default, and its range flags are cleared.
                            if (nParameterAnzahl == 19 && FBStruct.nFBParameterAnzahl == 3 && nTemp == 9 && a_data[ni].name != "FBPARAMETERENDE")
                            {
                                TParameterFlags undefiniert = TParameterFlags.FlagRangeError | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagLowerLimit;
                                for (int j = 0; j < 5; ++j)
                                {
                                    a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    if ((a_data[ni].parameterFlags & undefiniert) != 0)
                                    {
                                        a_data[ni].Value = a_data[ni].defaultValue;
                                        a_data[ni].parameterFlags &= ~undefiniert;
                                    }
                                    ++ni;
                                }
                            }

                            ni++;
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                // Errors are rethrown to the caller instead of being swallowed, unlike in the
                // value-copying methods.
                throw ex;
            }

            //Verr. Komforttemp. Ende

            #region Verriegeln Parameterabteilung
            try
            {
                // Each parameter block consists of a directory item, then an item whose numeric
                // name, if 5, forces that directory visible even when bSichtbar is 0, then
                // nParameterAnzahl parameters.
                for (nPAU = 0; nPAU < stSichtbarkeit.nPAAnzahl; ++nPAU)
                {
                    PAStruct PAStruct = stSichtbarkeit.astPAs[nPAU]; //Klasse pau

                    if (PAStruct.bSichtbar == 1)
                        a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                    else
                        a_data[ni].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    ++ni;


                    if (Convert.ToInt32(a_data[ni].name) == 5)
                        a_data[ni - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    ++ni;


                    for (nParameterAnzahl = 0; nParameterAnzahl < PAStruct.nParameterAnzahl; ++nParameterAnzahl)
                    {
                        // A parameter is shown only when both the block and its own entry are 1;
                        // every other combination hides it.
                        if ((PAStruct.bSichtbar == 1) && (PAStruct.aPAParameterSichtbar[nParameterAnzahl] == 1))
                        {
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;

                        }
                        else
                        {
                            a_data[ni].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags isbEtNotRange = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                            // PAPARAMETERDUMMY items count toward nParameterAnzahl but have no
                            // communication item to parse.
                            if (a_data[ni].name != "PAPARAMETERDUMMY")
                            {
                                nComm_item = int.Parse(a_data[ni].communicationItem);

                                // A hidden duplicated item with a range error is reset to its
                                // default, and its error flags are cleared. Its doubleValue is
                                // then clamped into minValue..maxValue, so a default of 0 with
                                // minValue 5 ends at 5. double.Parse uses the current culture.
                                for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                {
                                    if (nComm_item == aDoppelteSDCEintraegeMitAndererRange[k])
                                    {
                                        a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[ni].parameterFlags &= ~isbEtNotRange;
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
                        ++ni;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion //Verriegeln Parameterabteilung




            #region Verriegeln Zeitprogramme
            // For each time program, ni moves forward to the next item whose runtime type name
            // contains DIRECTORYTABLE in any letter case. That item's visibility is set from
            // aSichtbar, and ni steps past it so the next search finds the following table.
            byte[] pbSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
            for (int mi = 0; mi < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; mi++)
            {
                while (!((a_data[ni]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
                    ++ni;
                if (pbSichtbar[mi] == 1)
                    a_data[ni].directoryFlags |= TDirectoryFlags.FlagVisible;
                else
                    a_data[ni].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                ++ni;
            }
            #endregion Verriegeln Zeitprogramme

            #region Verriegeln Handbetrieb

            byte[] pbHandbetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The manual items start right after the HANDBETRIEBANFANG marker. The search has no
            // end check, so a tree without the marker runs out of range.
            while (!(a_data[ni].name == "HANDBETRIEBANFANG"))
                ++ni;
            ++ni;
            // A count above 50 indexes past aSichtbar and throws; this section has no catch.
            for (int mi = 0; mi < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; ++mi)
            {
                if (pbHandbetrieb[mi] == 1)
                    a_data[ni].parameterFlags |= TParameterFlags.FlagVisible;
                else
                    a_data[ni].parameterFlags &= ~TParameterFlags.FlagVisible;
                ++ni;
            }

            #endregion Verriegeln Handbetrieb

            #region Quickstart-Zeug

            // Only the first ANFANGWMZCONVERSION marker is processed, and the loop breaks after
            // it. The marker is followed by seven control values at ni+1..ni+7, then three groups
            // of four items starting at ni+8, ni+12 and ni+16.
            while (ni < a_data.Count)
            {
                //Flags-Wert aendern:
                if (a_data[ni].name == "ANFANGWMZCONVERSION")
                {
                    // The seven control values are read as ints from the items after the marker;
                    // the marker itself carries none.
                    int nPlanungsdaten = a_data[ni + 1].intValue;
                    bool boPlanungsdaten = true; //wenn Angaben nicht in Ordnung sind wird Konvertierung übersprungen.
                    // A zero control value turns its condition off. With nPlanungsdaten 0 none of
                    // the three conditions below runs, and the two later groups stay hidden.
                    if (nPlanungsdaten == 0)
                        boPlanungsdaten = false;//Konvertierung überspringen. Keine Daten vorhanden oder in falschem Format.

                    int nMinutenLuft = a_data[ni + 2].intValue;
                    bool boMinutenLuft = true;
                    if (nMinutenLuft == 0)
                        boMinutenLuft = false;		

                    int nMinutenSonder = a_data[ni + 3].intValue;
                    bool boMinutenSonder = true;
                    if (nMinutenSonder == 0)
                        boMinutenSonder = false;

                    int nZeitstart = a_data[ni + 4].intValue;
                    bool boZeitstart = true;
                    if (nZeitstart == 0)
                        boZeitstart = false;

                    int nIndizesLuft = a_data[ni + 5].intValue; 
                    int nIndizesSonder = a_data[ni + 6].intValue;
                    int nIndexRaumPowermeterAnwesend = a_data[ni + 7].intValue; 

                    // The groups at ni+12 and ni+16 start hidden and invisible. The conditions
                    // below may hand one of them the flags of the ni+8 group.
                    for (int i = 0; i < 4; ++i)
                    {
                        a_data[(ni + 12) + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[(ni + 12) + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[(ni + 12) + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[(ni + 12) + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }

                    //wenn Indizes der Planungsart falsch, dann auch alle Zeiten durchwühlen wg Parameteranzeige
                    if (boPlanungsdaten && boMinutenSonder && nIndizesSonder == 0)
                    {
                        // Repeats exactly the hiding done above, so this case leaves both later
                        // groups hidden.
                        for (int i = 0; i < 4; ++i)
                        {
                            a_data[(ni + 12) + i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[(ni + 12) + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                            a_data[(ni + 12) + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[(ni + 12) + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                    }
                    // When nMinutenLuft is set and nIndizesLuft is 0, the ni+12 group takes over
                    // the ni+8 group's flags, and then the ni+8 and ni+16 groups are hidden.
                    if (boPlanungsdaten && boMinutenLuft && nIndizesLuft == 0)
                    {
                        for (int i = 0; i < 4; ++i)
                        {
                            a_data[(ni + 12) + i].parameterFlags = a_data[(ni + 8) + i].parameterFlags;
                            a_data[(ni + 8) + i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[(ni + 8) + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                            a_data[(ni + 12) + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[(ni + 12) + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                    }
                    // When nZeitstart is set and nIndexRaumPowermeterAnwesend is 0, the ni+16
                    // group takes the ni+8 flags instead, and the other two groups are hidden. If
                    // the previous case also ran, the ni+8 flags copied here are already hidden,
                    // so all three groups end up hidden.
                    if (boPlanungsdaten && boZeitstart && nIndexRaumPowermeterAnwesend == 0)
                    {
                        for (int i = 0; i < 4; ++i)
                        {
                            a_data[(ni + 12) + 4 + i].parameterFlags = a_data[(ni + 8) + i].parameterFlags;
                            a_data[(ni + 8) + i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[(ni + 8) + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                            a_data[(ni + 12) + i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[(ni + 12) + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                    }
                    break;
                }
                ++ni;
            }
            #endregion Quickstart-Zeug

        }
        #endregion
        #endregion

        /// <summary>
        /// Reads default values from an image into dcDefaults, keyed by parameter id, using the
        /// same decodings as ParameterWerteAuslesen. When offline, only ids mapped in
        /// convertParameters are read, and only for ACTION_CONVERT_RENVOTIX_TO_SDC. Otherwise every
        /// entry is skipped.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int commItem = -1;
            CoreDatabaseLogic.CBaseDatabase myDatabase = (CoreDatabaseLogic.CBaseDatabase)a_data[0].database;
            Boolean isOnline = false;
            Dictionary<int, string> convertParameters = null;

            // The gate is the opposite of ParameterWerteAuslesen. Here an index of -1 is the
            // offline case, which still reads through the convert mapping, while an active
            // protocol reads through each item's own communication item.
            if (myDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                var action = (myDatabase.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();
                if (action == TV4Interfaces.TTV4Action.Convert)
                    convertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }
            else
            {
                isOnline = true;            
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                // Each item has its own try, as in ParameterWerteAuslesen, so one bad entry only
                // leaves its default unset.
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = (a_data[i] as IBaseParameter).id;
                       
                        // Offline, an id without a convert mapping is skipped even when it has a
                        // communication item of its own.
                        if (!isOnline)
                        {
                            if (convertParameters != null && convertParameters.ContainsKey(id) && convertParameters[id] != null)
                            {
                                commItem = Convert.ToInt32(convertParameters[id]);
                            }
                            else
                                continue;
                        }
                        else
                        {
                            commItem = (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;                            
                        }

                        // Online, an item without a communication item ends with commItem -1 and a
                        // null item, so it is skipped.
                        if (commItem != -1 || a_data[i].communicationItem != null)
                        {
                            SdcMemoryModuleKT.DB_ENTRY dbEntry;
                            if (commItem != -1)
                            {
                                dbEntry = Trovis5578_2_TV4.Utility.GetXMLData(commItem, dbSPPTabelle);
                            }
                            else
                            {
                                dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            }

                            int nDatentyp = int.Parse(dbEntry.strType);
                            int size = 0;
                            int nBitAdress = 0;
                            int nBit = 0;
                            int nMinutenBit = 0;
                            int nMinutenAdress = 0;
                            int nSchaltAdress = 0;
                            double nWert = 0;
                            int nPlanungsStatusAdress = 99999;

                            if (dbEntry.strSubType != "")
                            {
                                if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteArray || nDatentyp == (int)SdcMemoryModuleKT.DataType.Text)
                                {
                                    size = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBitAdress = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg)
                                {
                                    int pos = dbEntry.strSubType.IndexOf(',');
                                    nPlanungsStatusAdress = int.Parse(dbEntry.strSubType.Substring(pos + 1));
                                    nBit = int.Parse(dbEntry.strSubType.Substring(0, pos));
                                    nMinutenBit = (1 << nBit);
                                }
                                else
                                {
                                    nBit = int.Parse(dbEntry.strSubType);
                                    nMinutenBit = (1 << nBit);
                                }
                            }

                            int schalt = 0;
                            switch (nDatentyp)
                            {                                
                                case (int)SdcMemoryModuleKT.DataType.Byte:
                                case (int)SdcMemoryModuleKT.DataType.ByteNoOffset:                                    
                                    // neu 03.12.2021 Zusatzcode für Konvertierung von alter .RENVOTIX
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = ((int)Regler.aDatentraegerabbild[dbEntry.nPos]).ToString();
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.BitsInByte:
                                    // Same word-based bit read as in ParameterWerteAuslesen, so
                                    // bit numbers 8..15 reach the next byte.
                                    schalt = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nMinutenBit) >> nBit;

                                    dcDefaults[(a_data[i] as IBaseParameter).id] = schalt.ToString();
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        // Same three-state decoding as in ParameterWerteAuslesen:
                                        // a clear bit at the second address gives 2.
                                        int wert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nMinutenBit) >> nBit;
                                        if ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nPlanungsStatusAdress) & nMinutenBit) >> nBit == 0)
                                        {
                                            // Auswertung Auto vs. Ein/Aus
                                            schalt = 2; // Schalten in Automatik
                                        }
                                        else
                                        {
                                            // Auswertung Auto vs. Ein/Aus
                                            schalt = wert;
                                        }
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = schalt.ToString();
                                        break;
                                    }
                                case (int)SdcMemoryModuleKT.DataType.ByteWMZ1ModeOrTariff:
                                    if (nBitAdress == 1)
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & (byte)127).ToString();
                                    }
                                    else
                                    {

                                        dcDefaults[(a_data[i] as IBaseParameter).id] = ((int)((uint)Regler.aDatentraegerabbild[dbEntry.nPos] & 128U)).ToString();
                                    }
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.Int16Intel:
                                case (int)SdcMemoryModuleKT.DataType.Int16IntelMDBReg:
                                    Int32 nZahl2 = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);

                                    // neu 03.12.2021 Zusatzcode für Konvertierung von alter .RENVOTIX
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nZahl2.ToString();
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ByteTemp:
                                    int nZahl = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Same split as in the value reader: raw 240 gives -45 and raw
                                    // 60 gives 30.
                                    int nZahl4 = 0 > nZahl || nZahl > 234 ? nZahl - 285 : nZahl - 30;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nZahl4.ToString();
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ByteRoomRef:
                                    // The current culture supplies the decimal separator, as in
                                    // the value reader; raw 41 gives 20.5.
                                    double nZahl3 = (double)Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nZahl3.ToString();
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.DayOfYear:
                                    int nValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string strDate = "";
                                    // Builds the day-of-year string from the month and day bytes,
                                    // as in ParameterWerteAuslesen, using the current year's month
                                    // lengths.
                                    SetDayOfYear((nValue >> 8) & 0xff, nValue & 0xff, ref strDate);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = strDate;
                                    break;

                                case (int)SdcMemoryModuleKT.DataType.Text:
                                    string charString = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, size).Trim('\0');
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = charString;
                                    break;
                                case (int)SdcMemoryModuleKT.DataType.ByteArray:
                                    StringBuilder strHex1 = new StringBuilder(size * 2);
                                    for (int k = 0; k < size; ++k)
                                    {
                                        byte by = Regler.aDatentraegerabbild[k + dbEntry.nPos];
                                        strHex1.Append(HEX_TABLE[by >> 4]).Append(HEX_TABLE[by & 0xF]);
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = strHex1.ToString();
                                    break;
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
    #endregion
}
