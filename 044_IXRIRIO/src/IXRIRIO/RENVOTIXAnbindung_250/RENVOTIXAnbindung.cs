/*
 * Converts parameter tree items to and from a fixed 4096-byte controller image (Reglerabbild), and
 * applies lock and visibility data to those items. Import runs in two steps:
 * ReglerdatenImportieren first decodes each parameter's bytes into its Value through
 * ParameterWerteAuslesen, then VerriegelungenAuslesen walks the item list by its marker names and
 * sets visibility and hide flags from Regler.stSichtbarkeit. Export prefills the image with 0xFF,
 * zeroes the lock-bit bytes and encodes every parameter at the position, type and subtype given by
 * its DB_ENTRY. ReglerAbbildGenerieren also writes a bootloader word from an XML database, while
 * AltesReglerAbbildGenerieren works from a list of ParameterEntry with a string-keyed table.
 * Reglerabbild is a struct passed by value, but its image is an array, so every write reaches the
 * caller's bytes.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using IXRIRIO.SdcMemoryModuleKT;
using ParameterEntry = TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry;

namespace IXRIRIO.RENVOTIXAnbindung_250
{
    /// <summary>
    /// Holds no state besides the static lookup tables and constants below. Each method reads or
    /// writes only the Reglerabbild and item list it is given, so callers decide the order of steps
    /// and own the image.
    /// </summary>
    public static class RENVOTIXAnbindung
    {

        #region Structs

        /// <summary>
        /// Visibility record for one PA group. Sequential layout with Pack = 1 gives a byte-exact
        /// layout with no padding between the one-byte flag and the int count that follows it.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// Group flag read by VerriegelungenAuslesen; only the value 1 counts as visible, and
            /// any other byte hides the group directory and all its parameters.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of entries of aPAParameterSichtbar that VerriegelungenAuslesen reads, and the
            /// number of list items it steps over for this group. It must not exceed
            /// PAParameterAnzahlConst (60), or the walk throws an IndexOutOfRangeException.
            /// </summary>
            public int nParameterAnzahl;

            /// <summary>
            /// The marshaller needs a fixed-length inline array, so SizeConst ties it to
            /// PAParameterAnzahlConst. Only the first nParameterAnzahl slots are read.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = PAParameterAnzahlConst)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// A default struct would leave the array null. The constructor allocates it at the
            /// size the MarshalAs attribute declares, so code can index it before any data is
            /// copied in. The count parameter is a byte, which limits callers to 0..255 here.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[PAParameterAnzahlConst];
            }
        }

        /// <summary>
        /// Visibility record for one FB inside a CO. It has the same byte-packed layout as
        /// PAStruct, with up to FBParameteranzahlConst (30) per-parameter flags.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// Number of parameter flags to apply. The value 0 has a special meaning in
            /// VerriegelungenAuslesen: the walk then runs to the FBPARAMETERENDE marker and hides
            /// every parameter it passes, instead of counting.
            /// </summary>
            public int nFBParameterAnzahl;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = FBParameteranzahlConst)]
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the flag array at its marshalled size so it is never null, even for FBs
            /// that a CO does not use.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[FBParameteranzahlConst];
            }
        }

        /// <summary>
        /// Visibility record for one CO: a group flag, the number of FBs in use and a fixed block
        /// of FBAnzahlConst (48) nested FB records.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// Upper bound for the FB loop in VerriegelungenAuslesen. Only astFBs[0] to
            /// astFBs[nFBAnzahl - 1] are applied.
            /// </summary>
            public int nFBAnzahl;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = FBAnzahlConst)]
            public FBStruct[] astFBs;

            /// <summary>
            /// Every nested FBStruct is constructed explicitly because an array of structs starts
            /// with default elements whose inner flag arrays are null.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                this.astFBs = new FBStruct[FBAnzahlConst];

                for (int i = 0; i < FBAnzahlConst; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Visibility of up to ZPAnzahlConst (10) time programs. Each flag maps to the next
        /// directory-table item that VerriegelungenAuslesen finds in the list.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Number of time programs whose flag is applied. Each one also makes the walk search
            /// forward for one more directory-table item.
            /// </summary>
            public int nAnzahlZeitprogramme;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = ZPAnzahlConst)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[ZPAnzahlConst];
            }
        }

        /// <summary>
        /// Visibility of the manual-operation items that follow the HANDBETRIEBANFANG marker, with
        /// up to HandbetriebAnzahlConst (50) flags.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen applies nAnzahlItems - 1 flags. For example, a value of 5
            /// sets the Visible flag of four items from aSichtbar[0..3].
            /// </summary>
            public int nAnzahlItems;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = HandbetriebAnzahlConst)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[HandbetriebAnzahlConst];
            }
        }

        /// <summary>
        /// Groups all visibility data in the order that VerriegelungenAuslesen consumes it: COs,
        /// then PAs, then time programs, then manual operation. The list items must be laid out in
        /// that same order.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Number of CO records to walk. It must stay at or below COAnzahlConst (10).
            /// </summary>
            public int nCOAnzahl;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = COAnzahlConst)]
            public COStruct[] astCOs;

            /// <summary>
            /// Number of PA records to walk. It must stay at or below PAAnzahlConst (10).
            /// </summary>
            public int nPAAnzahl;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = PAAnzahlConst)]
            public PAStruct[] astPAs;
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds every nested array and record so the whole tree can be marshalled or indexed
            /// right after construction. The counts start at the given values, which default to 0,
            /// so a freshly built record makes VerriegelungenAuslesen skip the CO and PA sections.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;

                this.astCOs = new COStruct[COAnzahlConst];
                for (int i = 0; i < COAnzahlConst; i++)
                {
                    this.astCOs[i] = new COStruct(0, 0);
                }

                this.astPAs = new PAStruct[PAAnzahlConst];
                for (int i = 0; i < PAAnzahlConst; i++)
                {
                    this.astPAs[i] = new PAStruct(0, 0);
                }

                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Fixed 14-byte block carried along in the image.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;

            /// <summary>
            /// The array is always 14 bytes, matching SizeConst. The argument has no effect on it.
            /// </summary>
            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[14];
            }
        }


        /// <summary>
        /// Complete controller image: the raw 4096-byte data block, followed by the visibility tree
        /// and the globals. Every value read and write in this class goes through
        /// aDatentraegerabbild by absolute byte position.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = AbbildGroesseConst)]
            public byte[] aDatentraegerabbild;

            public Verriegelungen stSichtbarkeit;

            public GlobalsStruct stGlobals;

            /// <summary>
            /// The byte argument is not read. The constructor exists so that the image array and
            /// all nested records are allocated, which default(Reglerabbild) would leave null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[AbbildGroesseConst];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);

            }
        }

        #endregion
        #region Konstanten

        /// <summary>
        /// When an entry in the second pass of ParameterWerteInAltesReglerabbildKopieren has a
        /// communication item of "&amp;" plus one of these ids, it is skipped. For example,
        /// "&amp;10" is skipped.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string> { "10", "11", "12", "100", "101", "111", "131", "132" };
        
        /// <summary>
        /// Old entries whose Id is listed here are passed over in the first pass of
        /// ParameterWerteInAltesReglerabbildKopieren. They are neither written to the image nor
        /// queued for the second pass.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string> { "9", "13", "15", "16", "17" };

        /// <summary>
        /// Communication item numbers that occur more than once in the parameter list. When
        /// encoding, only a later occurrence is written after both are reconciled. When applying
        /// locks, hidden PA parameters with these numbers have their range errors cleared and their
        /// defaults restored.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };

        /// <summary>
        /// Secondary list checked while duplicates are reconciled in
        /// ParameterWerteInReglerabbildKopieren. Membership decides whether a default-valued later
        /// occurrence takes the first occurrence's value, and whether the first item is
        /// overwritten.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3050, 3051, 3100, 3101, 17, 7193, 36, 7195 };

        /// <summary>
        /// Maps a nibble 0..15 to its uppercase hex digit for the ByteArray decoder. For example,
        /// 0x3C becomes '3' then 'C'.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// First image byte of the lock bit fields. Id groups 301..323, 401..423 and so on up to
        /// 1001..1023 each take three bytes from here, covering bytes 4 to 24, which are exactly
        /// the bytes the generators zero.
        /// </summary>
        private const int AdresseVerriegelung = 4;

        /// <summary>
        /// Size of aDatentraegerabbild. Every nPos, nPos + 1 and heatingOffsetValue used by the
        /// codecs must lie inside 0..4095, or the access throws and the per-item catch skips that
        /// item.
        /// </summary>
        public const int AbbildGroesseConst = 4096;
        public const int COAnzahlConst = 10;
        public const int FBAnzahlConst = 48;
        public const int FBParameteranzahlConst = 30;
        public const int PAAnzahlConst = 10;
        public const int PAParameterAnzahlConst = 60;
        public const int HandbetriebAnzahlConst = 50;
        public const int ZPAnzahlConst = 10;
        #endregion Konstanten

        /// <summary>
        /// Communication item numbers whose range error ErrorFlagsFBParameterUeberpruefen clears.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[]
                                { 117, 118, 119};


        /// <summary>
        /// Values are decoded before the locks are applied because VerriegelungenAuslesen reads the
        /// intValue of items after ANFANGWMZCONVERSION and resets some hidden items to their
        /// defaults. In the reverse order those resets would be overwritten by image values.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Builds a complete image from the current tree. It prefills the image, writes the
        /// bootloader word from the XML database and then encodes every parameter. No exception is
        /// caught here, so a missing XML node or a bad parameter 130 aborts the call before any
        /// parameter is encoded.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            for (i = 0; i < AbbildGroesseConst; i++) //Regler Abbild auf 0xFF (= nicht gelesen) setzen, bei 0x00 logg es Verriegelungen
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }
            // The lock bit bytes must start at 0 because the lock code ORs single bits into them.
            // With the 0xFF prefill left in place, every lock bit would read as set.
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
            // Bytes 323..325 receive the bits of ids 2413..2435 (offset / 8 gives 0..2). Bytes
            // 326..328 are zeroed along with them.
            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            // All configuration comes from the first item's database. An empty a_data therefore
            // throws ArgumentOutOfRangeException here.
            IBaseSdcTable sdc = a_data[0].database.currentMainTable.currentSdcProtocolTable;

            string nm = sdc.getCommunicationParameterValue("DatabaseFilename");
            // If DatabaseFilename is not set, the name is built from DatabaseFile plus ".xml". For
            // example, "Geraete" becomes "Geraete.xml".
            nm = nm != null ? nm : sdc.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topic = sdc.getCommunicationParameterValue("Topic");

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, XmlDocument does not load external DTDs or entities referenced by
            // the file.
            doc.XmlResolver = null;
            // The database file is looked up one directory above ModuleDirectory.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + nm);
            System.Xml.XmlNode root = doc.DocumentElement;
            // Picks the device entry whose Topic child equals the configured topic. If there is no
            // such entry, the result is null and the next line throws NullReferenceException.
            System.Xml.XmlNode geraet = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic));
            System.Xml.XmlNode tabelle = geraet.SelectSingleNode("./Tabelle");
            // The text of the device's Tabelle element names the element type to search for. The
            // Position child of the element of that type with ID 130 gives the image offset of
            // parameter 130.
            string strPos = root.SelectSingleNode(string.Format("descendant::{0}[ID='{1}']", tabelle.InnerXml, "130")).SelectSingleNode("./Position").InnerXml;
            int nPos = int.Parse(strPos);

            // Convert.ToUInt16 throws OverflowException for negative values or values above 65535,
            // so parameter 130 must fit in 16 bits.
            ushort Bootloader = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);

            byte[] bootval = BitConverter.GetBytes(Bootloader);
            // Two bytes are written in host byte order. On a little-endian machine, 0x1234 is
            // stored as 0x34 then 0x12.
            Array.Copy(bootval, 0, Regler.aDatentraegerabbild, nPos, 2);

            // Runs after the bootloader write, so if a parameter entry maps to the same bytes, its
            // encoded value replaces the bootloader word.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Builds an image from old ParameterEntry records instead of the live tree. The prefill
        /// and lock-byte zeroing are the same as in ReglerAbbildGenerieren, but no bootloader word
        /// and no XML database are involved.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler,
                                                       Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            for (i = 0; i < AbbildGroesseConst; i++) //Regler Abbild auf 0xFF (= nicht gelesen) setzen, bei 0x00 logg es Verriegelungen
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }
            // Zeroed for the same reason as in ReglerAbbildGenerieren: the lock ids in
            // ParameterWerteInAltesReglerabbildKopieren are ORed into bytes 4..24 and 323..325.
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

            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);

        }

        /// <summary>
        /// Alle Editierbaren Parameter im Trovis des gerade ge√∂ffenten SPP File im Kontrollbuch/Projektbaum werden ermittelt und ihre Werte
        /// nach a_data geladen.
        /// Jeder Entnommene Wert wird ins Reglerabbild geschrieben, welches anschlie√üend in eine Datei auf der SD-Karte geschrieben wird. 
        /// </summary>
        /// <param name="a_data">gerade ge√∂ffnetes SPP File im Kontrollbuch/Projektbaum</param>
        /// <param name="Regler">Referenz zu ParameterDialog1.cs/ Reglerabbild progRegler</param>
        /// <param name="dbSPPTabelle">Referenz zu ParameterDialog1.cs/ dbSPPTabelle</param>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Item values are set as strings in every case, so numeric results are converted with
            // ToString.
            string tempStr;

            int SppIndex = 0;
            // Walks every item once. A failure on one item, such as a missing DB_ENTRY, an
            // unparsable subtype or a position outside the image, is swallowed by the catch and
            // only that item keeps its old Value.
            while (SppIndex < a_data.Count)
            {
                try
                {
                    // Only parameter items that have a communication item are decoded.
                    // Directories, markers and unmapped parameters are skipped.
                    if (a_data[SppIndex] is IBaseParameter)
                    {
                        if (a_data[SppIndex].communicationItem != null)
                        {
                            // GetXMLData throws KeyNotFoundException when the number has no table
                            // entry. The catch below turns that into a skip.
                            DB_ENTRY stDBEntry = GetXMLData(a_data[SppIndex], dbSPPTabelle);
                            DataType nDatentyp = (DataType)int.Parse(stDBEntry.strType);

                            int stringLength = 0;
                            int nShift = 0;
                            int nBitMask = 0, nTemp = 0;
                            int nValue = 0;
                            double doubleValue = 0.0;
                            // 99999 lies outside the 4096-byte image. If an ErrMsgCodeFrom2Reg
                            // entry has no subtype, the read at this offset throws and the item is
                            // skipped.
                            int heatingOffsetValue = 99999;
                            // The subtype string means something different per type. For Text and
                            // ByteArray it is a byte length. For ByteWMZ1ModeOrTariff it selects
                            // which part of the byte is meant. For ErrMsgCodeFrom2Reg it is
                            // "shift,offset". For all other types it is a bit number.
                            if (stDBEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    stringLength = int.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nValue = int.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // For example, "3,200" gives nShift 3, mask 0x08 and a second
                                    // word at offset 200. The text before the comma is the bit
                                    // number and the text after it is the image offset.
                                    nTemp = stDBEntry.strSubType.IndexOf(',');
                                    heatingOffsetValue = int.Parse(stDBEntry.strSubType.Substring(nTemp + 1));
                                    nShift = int.Parse(stDBEntry.strSubType.Substring(0, nTemp));
                                    nBitMask = 1 << nShift;
                                }
                                else
                                {
                                    // A bit number of 0..15 addresses one of the two bytes at
                                    // nPos. For example, "10" gives mask 0x400, which is bit 2 of
                                    // byte nPos + 1.
                                    nShift = int.Parse(stDBEntry.strSubType);
                                    nBitMask = 1 << nShift;
                                }
                            }
                            int nRealBinaryValue;
                            int Wert;
                            int zerOrOTemp;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset: //ok wird genau wie UCHAR behandelt
                                    // Byte and ByteNoOffset are decoded the same way: the raw byte
                                    // 0..255 becomes its decimal text.
                                    int nAbbildValue = Convert.ToInt32(Regler.aDatentraegerabbild[stDBEntry.nPos]);
                                    a_data[SppIndex].Value = (nAbbildValue).ToString();
                                    break;
                                case DataType.BitsInByte:// processCO4ValveDirection in Trovis
                                    nRealBinaryValue = 0;
                                    // The bit is read from a 16-bit little-endian word, so shifts
                                    // above 7 reach byte nPos + 1. For example, bytes 0x00, 0x04
                                    // with shift 10 give 0x0400 & 0x400 >> 10 = 1. With an empty
                                    // subtype the mask is 0 and the result is always 0.
                                    nRealBinaryValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stDBEntry.nPos) & nBitMask) >> nShift;
                                    a_data[SppIndex].Value = (nRealBinaryValue).ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nRealBinaryValue = 0;
                                    // The same bit is read at nPos and at the second offset. If
                                    // the second bit is 0 the result is 2, otherwise it is the
                                    // first bit. This gives 1 for the pair (1,1) and 0 for the
                                    // pair (0,1), which is the inverse of the encoder's mapping.
                                    zerOrOTemp = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stDBEntry.nPos) & nBitMask) >> nShift;
                                    if ((BitConverter.ToInt16(Regler.aDatentraegerabbild, heatingOffsetValue) & nBitMask) >> nShift == 0)
                                        nRealBinaryValue = 0x02;
                                    else
                                        nRealBinaryValue = zerOrOTemp;
                                    a_data[SppIndex].Value = (nRealBinaryValue).ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff://Export
                                    // With selector 1 the low seven bits are the value (0..127).
                                    // Any other selector isolates bit 7 without shifting it, so
                                    // the text is either "0" or "128".
                                    if (nValue == 1)
                                    {
                                        a_data[SppIndex].Value = (Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        a_data[SppIndex].Value = (Regler.aDatentraegerabbild[stDBEntry.nPos] & 0x80).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel: //ok
                                case DataType.Int16IntelMDBReg:
                                    // The value is read unsigned in host byte order, so 0xFFFF
                                    // shows as 65535, not -1.
                                    Wert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDBEntry.nPos);
                                    a_data[SppIndex].Value = (Wert).ToString();
                                    break;
                                case DataType.ByteTemp:
                                    zerOrOTemp = Convert.ToInt16(Regler.aDatentraegerabbild[stDBEntry.nPos]);

                                    // Bytes 0..234 map to -30..204 and bytes 235..255 map to
                                    // -50..-30. For example, 50 gives 20 and 250 gives -35. This
                                    // is the inverse of the ByteTemp encoder.
                                    Wert = ((zerOrOTemp >= 0) && (zerOrOTemp <= 234) ? zerOrOTemp - 30 : zerOrOTemp - 285);
                                    a_data[SppIndex].Value = (Wert).ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Stored in half steps, so the byte 41 gives 20.5.
                                    // Double.ToString uses the current culture, so the decimal
                                    // separator may be a comma.
                                    doubleValue = Regler.aDatentraegerabbild[stDBEntry.nPos] / 2.0;
                                    a_data[SppIndex].Value = (doubleValue).ToString();
                                    break;
                                case DataType.DayOfYear:
                                    Wert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDBEntry.nPos);

                                    string DayValue = "";
                                    // The high byte is the month and the low byte is the day. For
                                    // example, 0x030F is month 3, day 15, which gives "74" in a
                                    // non-leap year and "75" in a leap year.
                                    SetDayOfYear((Wert >> 8 & 0x0FF), (Wert & 0x0FF), ref DayValue);
                                    a_data[SppIndex].Value = DayValue;
                                    break;
                                case DataType.Text:
                                    // Reads a fixed field of stringLength ASCII bytes and trims
                                    // NUL padding from both ends. Bytes above 127 become '?'.
                                    tempStr = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stDBEntry.nPos, stringLength).Trim(new char[] { '\0' });
                                    a_data[SppIndex].Value = tempStr;
                                    break;
                                case DataType.ByteArray:
                                    // Each image byte becomes two uppercase hex digits. For
                                    // example, 0x1A, 0x05 becomes "1A05".
                                    StringBuilder buffer = new StringBuilder(stringLength * 2);

                                    for (int i = 0; i < stringLength; ++i)
                                    {
                                        int value = Regler.aDatentraegerabbild[i + stDBEntry.nPos];

                                        buffer.Append(HEX_TABLE[value >> 4]);
                                        buffer.Append(HEX_TABLE[value & 0x0F]);
                                    }
                                    a_data[SppIndex].Value = buffer.ToString();
                                    break;
                                // Types without a decoder leave the item's Value unchanged.
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                SppIndex++;
            }
        }

        /// <summary>
        /// Alle im Trovis Editierten Werte werden ins progRegler-Reglerabbild kopiert
        /// Sie sollen anschlie√üend komplett ins SPP file im "Projektbaum" kopiert und editiert werden.
        /// Da diese Sekvenz unabh√§ngig von der aktuellen Verbindung ist, wird eine Datei auf der SD - Karte geschrieben (Reglerabb-226).
        /// </summary>
        /// <param name="a_data">gerade ge√∂ffnetes SPP File im Kontrollbuch/Projektbaum</param>
        /// <param name="Regler">Referenz zu ParameterDialog1.cs/ Reglerabild progRegler</param>
        /// <param name="dbSPPTabelle">Referenz zu ParameterDialog1.cs/ dbSPPTabelle</param>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes every mapped parameter into the image. Most types change only their own
            // bytes or bits, so bytes that no entry covers keep the caller's prefill.
            DB_ENTRY stDBEntry;

            byte bValue = 0x00;
            // One row per entry of aDoppelteSDCEintraegeMitAndererRange. Column 0 is set to 1 once
            // that number has been seen, and column 1 holds the list index of the first
            // occurrence, which is later compared against.
            int[,] ausnahmeNAredundant = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2]; //[Speicherstelle doppelte SDC] [ok wurde gefunden?]
            for (int index = 0; index < a_data.Count; index++)
            {
                try
                {
                    if (a_data[index] is IBaseParameter)
                    {
                        if (a_data[index].communicationItem != null)
                        {
                            stDBEntry = new DB_ENTRY();
                            stDBEntry = GetXMLData(a_data[index], dbSPPTabelle);
                            // The communication item must be an integer string. Otherwise
                            // int.Parse throws and the catch skips the item.
                            int communicationItemZahl = int.Parse(a_data[index].communicationItem); //sdc-Eintrag aka Parameternummer aus SPP File 
                            DataType nDatentyp = (DataType)int.Parse(stDBEntry.strType);
                            int stringLength = 0;
                            int nShift = 0;
                            int nBitMask = 0, nTemp = 0;
                            int nValue = 0;
                            double doubleValue = 0.0;
                            int heatingOffsetValue = 99999;
                            if (stDBEntry.strSubType != "")
                            {
                                if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                                {
                                    stringLength = int.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nValue = int.Parse(stDBEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nTemp = stDBEntry.strSubType.IndexOf(',');
                                    heatingOffsetValue = int.Parse(stDBEntry.strSubType.Substring(nTemp + 1));
                                    nShift = int.Parse(stDBEntry.strSubType.Substring(0, nTemp));
                                    nBitMask = 1 << nShift;
                                }
                                else
                                {
                                    nShift = int.Parse(stDBEntry.strSubType);
                                    nBitMask = 1 << nShift;
                                }
                            }
                            // True means "write this item". Only the duplicate handling below can
                            // turn it off.
                            bool letzteRedondateSDCvonAusnahmenKontrolle = true;

                            // Duplicate reconciliation only applies to items carrying FlagHide or
                            // FlagVisible. Items with neither flag are always written directly,
                            // even if their number is a duplicate.
                            if ((a_data[index].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide ||
                                (a_data[index].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                            {
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (communicationItemZahl == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        // The first occurrence of a duplicate number is recorded
                                        // but not written. If a number with these flags appears
                                        // only once, nothing is written for it here.
                                        letzteRedondateSDCvonAusnahmenKontrolle = false;
                                        //erste Feststellung
                                        if (ausnahmeNAredundant[i, 0] == 0)
                                        {
                                            ausnahmeNAredundant[i, 0] = 1;
                                            ausnahmeNAredundant[i, 1] = index;
                                        }
                                        else //halt schon vorhandend, jetzt werden Wertigkeiten gesetzt
                                        {
                                            // A second or later occurrence is always compared
                                            // against the first one recorded, and it is this
                                            // occurrence that gets written.
                                            letzteRedondateSDCvonAusnahmenKontrolle = true;
                                            if (a_data[index].intValue != a_data[ausnahmeNAredundant[i, 1]].intValue)
                                            {
                                                // If this occurrence still holds its default value,
                                                // it takes the first occurrence's value, unless its
                                                // number is also in
                                                // aDoppelteSDCEintraegeOhneAndererRange. A
                                                // non-default value set on either copy therefore
                                                // reaches the image.
                                                if (a_data[index].intValue == Convert.ToInt32(a_data[index].defaultValue))
                                                {
                                                    if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(communicationItemZahl))
                                                        a_data[index].intValue = a_data[ausnahmeNAredundant[i, 1]].intValue;
                                                }
                                                else //Die aktuellere Standardwerte bekommen den Vorrang
                                                {
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(communicationItemZahl))
                                                    {
                                                        // This copies the current value back to the first
                                                        // item only when that first item is not flagged
                                                        // visible.
                                                        if ((a_data[ausnahmeNAredundant[i, 1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
                                                            a_data[ausnahmeNAredundant[i, 1]].Value = a_data[index].Value;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            bValue = 0x00;
                            if (letzteRedondateSDCvonAusnahmenKontrolle)
                            {
                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // Convert.ToByte throws OverflowException for values
                                        // outside 0..255, and the catch then leaves the byte as it
                                        // was.
                                        bValue = Convert.ToByte(a_data[index].intValue);
                                        Regler.aDatentraegerabbild[stDBEntry.nPos] = bValue;
                                        break;
                                    case DataType.BitsInByte://processCO4ValveDirection in Trovis
                                        // Bit numbers above 7 are in byte nPos + 1, so both bytes
                                        // are combined into a little-endian word, changed and
                                        // split again. For example, shift 10 with value 1 sets bit
                                        // 2 of byte nPos + 1 and keeps all other bits.
                                        if (nShift > 7)
                                        {
                                            int nTempValueArgmActS2Cont = 0;
                                            bValue = Convert.ToByte(a_data[index].intValue);
                                            nTempValueArgmActS2Cont = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                            nTempValueArgmActS2Cont += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);		// korrigierte Adresse f√ºr DEC C auf HW-Bytes ge√§ndert

                                            nTempValueArgmActS2Cont &= ~nBitMask;
                                            // The value is not masked to one bit, so it must be 0
                                            // or 1. A larger value would also set bits above
                                            // nShift.
                                            nTempValueArgmActS2Cont |= bValue << nShift;

                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)nTempValueArgmActS2Cont;
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nTempValueArgmActS2Cont >> 8);
                                        }
                                        else
                                        {
                                            // Low bit numbers only touch byte nPos: the bit is
                                            // cleared first and then set from the value, so the
                                            // byte's other bits keep their contents.
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] &= (byte)~(nBitMask);
                                            bValue = Convert.ToByte(a_data[index].intValue);
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] |= (byte)(bValue << nShift);
                                        }
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        int l1 = 0;
                                        int l2 = 0;
                                        // Maps the item value to a pair of bits written at nPos
                                        // (l1) and at the second offset (l2): 2 gives (0,0), 1
                                        // gives (1,1) and 0 gives (0,1). Any other value up to 255
                                        // also gives (0,0). A value above 255 throws in
                                        // Convert.ToByte.
                                        if (Convert.ToByte(a_data[index].intValue) == 2)
                                        {
                                            l1 = 0;
                                            l2 = 0;
                                        }

                                        if (Convert.ToByte(a_data[index].intValue) == 1)
                                        {
                                            l1 = 1;
                                            l2 = 1;
                                        }
                                        if (Convert.ToByte(a_data[index].intValue) == 0)
                                        {
                                            l1 = 0;
                                            l2 = 1;
                                        }

                                        // Same split as for BitsInByte, but applied to both words.
                                        // Each word keeps all bits except the one addressed by
                                        // nShift.
                                        if (nShift > 7)
                                        {
                                            int nTemp10 = 0;
                                            nTemp10 = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                            nTemp10 += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);// korrigierte Adresse f√ºr DEC C auf HW-Bytes ge√§ndert
                                            int nTemp11 = 0;
                                            nTemp11 = Regler.aDatentraegerabbild[heatingOffsetValue];
                                            nTemp11 += (Regler.aDatentraegerabbild[heatingOffsetValue + 1] << 8);

                                            nTemp10 &= ~nBitMask;

                                            nTemp11 &= ~nBitMask;

                                            nTemp10 |= l1 << nShift;
                                            nTemp11 |= l2 << nShift;

                                            Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)nTemp10;
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nTemp10 >> 8);

                                            Regler.aDatentraegerabbild[heatingOffsetValue] = (byte)nTemp11;
                                            Regler.aDatentraegerabbild[heatingOffsetValue + 1] = (byte)(nTemp11 >> 8);

                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] &= (byte)~(nBitMask);
                                            Regler.aDatentraegerabbild[heatingOffsetValue] &= (byte)~(nBitMask);

                                            Regler.aDatentraegerabbild[stDBEntry.nPos] |= (byte)(l1 << nShift);
                                            Regler.aDatentraegerabbild[heatingOffsetValue] |= (byte)(l2 << nShift);
                                        }

                                        break;

                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // Selector 1 keeps bit 7 and ORs the value into the low
                                        // bits. Any other selector keeps the low seven bits and
                                        // ORs the value in, so that value should be 0 or 0x80.
                                        // Existing bits that are already set stay set in both
                                        // cases.
                                        if (nValue == 1)//derZeitraum
                                        {
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] &= 0x80;
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] |= Convert.ToByte(a_data[index].intValue);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] &= 0x7F;
                                            Regler.aDatentraegerabbild[stDBEntry.nPos] |= Convert.ToByte(a_data[index].intValue);
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        // Stored unsigned in host byte order. Negative values or
                                        // values above 65535 throw and the item is skipped.
                                        byte[] Temparr = BitConverter.GetBytes(Convert.ToUInt16(a_data[index].intValue));
                                        Array.Copy(Temparr, 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                        break;
                                    case DataType.ByteTemp:
                                        int tempNSdcValue;
                                        int temint;
                                        tempNSdcValue = Convert.ToInt16(a_data[index].intValue);
                                        // Inverse of the ByteTemp decoder. For example, -30..204
                                        // map to 0..234 and -35 maps to 250. A value outside
                                        // -50..204 gives a number Convert.ToByte rejects, so the
                                        // item is skipped.
                                        temint = (tempNSdcValue >= -30 && tempNSdcValue <= 204 ? tempNSdcValue + 30 : tempNSdcValue + 285);
                                        Regler.aDatentraegerabbild[stDBEntry.nPos] = Convert.ToByte(temint);
                                        break;
                                    case DataType.ByteRoomRef:
                                        doubleValue = a_data[index].doubleValue;
                                        // The value is doubled and truncated toward zero. For
                                        // example, 20.5 gives 41 and 20.7 also gives 41. The
                                        // result must fit in 0..255.
                                        temint = (int)(doubleValue * 2.0);
                                        Regler.aDatentraegerabbild[stDBEntry.nPos] = Convert.ToByte(temint);
                                        break;
                                    case DataType.DayOfYear:
                                        // GetDate turns the day-of-year text into month << 8 |
                                        // day. Only the low two bytes of the int are copied, which
                                        // is the month and day word in host order.
                                        temint = GetDate(a_data[index].Value);
                                        Array.Copy(BitConverter.GetBytes(temint), 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                        break;
                                    case DataType.Text:
                                        // The field always has exactly stringLength bytes: longer
                                        // text is cut off and shorter text is padded with 0.
                                        // Characters that are not ASCII become '?'.
                                        byte[] tempArray = Encoding.ASCII.GetBytes(a_data[index].Value);
                                        for (int i = 0; i < stringLength; i++)
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + i] = i < tempArray.Length ? tempArray[i] : (byte)0;
                                        break;
                                    case DataType.ByteArray:
                                        int hexStringLength = a_data[index].Value.Length;
                                        string hexString = a_data[index].Value;
                                        // Short hex text is padded on the right with '0' to 2 ×
                                        // stringLength digits. For example, length 3 and "1A" give
                                        // "1A0000", written as 0x1A, 0x00, 0x00. Longer text is
                                        // cut off. An invalid digit throws after the earlier bytes
                                        // have already been written.
                                        for (int i = hexStringLength; i < stringLength * 2; i++)
                                            hexString += "0";

                                        for (int i = 0; i < stringLength; i++)
                                            Regler.aDatentraegerabbild[stDBEntry.nPos + i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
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
        /// Alle im Trovis Editierten alten Werte werden ins progRegler-Reglerabbild kopiert
        /// Sie sollen anschlie√üend komplett ins SPP file im "Projektbaum" kopiert und editiert werden.
        /// Da diese Sekvenz unabh√§ngig von der aktuellen Verbindung ist, wird eine Datei auf der SD - Karte geschrieben (Reglerabb-226).
        /// </summary>
        /// <param name="a_data">gerade ge√∂ffnetes SPP File im Kontrollbuch/Projektbaum</param>
        /// <param name="Olda_data">0xFFFF entnommene Werte in der alten Version aus der Datei in der MemoryKarte</param>
        /// <param name="Regler">Referenz zu ParameterDialog1.cs/ Reglerabild progRegler</param>
        /// <param name="dbSPPTabelle">Referenz zu ParameterDialog1.cs/ dbSPPTabelle</param>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler,
                                                       Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {

            // Old entries without a table entry, which are neither lock ids nor skipped ids, are
            // gathered here.
            List<ParameterEntry> liverriegelugenchassisUndVorhanden = new List<ParameterEntry>();
            // Entries listed as edited in liEditierteWerteLautDatei are queued here and encoded
            // again in a second pass after all other entries. This lets them win over any other
            // entry that maps to the same bytes.
            List<ParameterEntry> liZukunftsplaner = new List<ParameterEntry>();
            // First pass over all old entries. Each one is wrapped in its own try, so a missing
            // parameter, a non-numeric Id or a bad value skips only that entry.
            for (int index = 0; index < Olda_data.Count; index++)
            {
                try
                {
                    // The value actually encoded is the current Value of the live parameter with
                    // this Id. The old entry supplies only the Id and the communication item.
                    string tempValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[index].Id)]).Value; //Wert im Trovis in der Datei

                    // The unrounded text is kept for ByteRoomRef, which needs the half step, and
                    // for Text, where a dot is an ordinary character.
                    string tempValueOriginal = tempValue;
                    // Decimal text is reduced to an integer for the numeric codecs. Text ending in
                    // ".999" is rounded up, so "19.999" gives "20", and anything else is
                    // truncated, so "19.5" gives "19".
                    if (tempValue.Contains("."))
                    {
                        if (tempValue.Contains(".999"))
                        {
                            tempValue = (int.Parse(tempValue.Substring(0, tempValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            tempValue = tempValue.Substring(0, tempValue.IndexOf("."));
                        }
                    }
                    int nId = int.Parse(Olda_data[index].Id);

                    if (lisInKonsistenteFlagVar.Contains(Olda_data[index].Id))
                    {
                    }
                    else if (nId > 300 && nId < 324)
                    {
                        // Each lock id group holds 23 bits. For example, id 317 gives offset 17,
                        // which is byte 4 + 2 = 6 and bit 1, so a value of 1 ORs 0x02 into byte 6.
                        // Bit 0 of each group's first byte is never used because the ranges
                        // exclude 300, 400 and so on.
                        int nOffset = nId - 300;

                        int nOffsetByte = AdresseVerriegelung + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        // Bits are only ORed in, so the value must be 0 or 1. A value of 0 leaves
                        // the bit at the 0 the generator set, and a larger value would spill into
                        // higher bits.
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 400 && nId < 424)
                    {
                        int nOffset = nId - 400;

                        // Each following group starts three bytes later: 400s at byte 7, 600s at
                        // 10, 700s at 13, 800s at 16, 900s at 19 and 1000s at 22.
                        int nOffsetByte = AdresseVerriegelung + 3 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 600 && nId < 624)
                    {
                        int nOffset = nId - 600;

                        int nOffsetByte = AdresseVerriegelung + 6 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 700 && nId < 724)
                    {
                        int nOffset = nId - 700;

                        int nOffsetByte = AdresseVerriegelung + 9 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 800 && nId < 824)
                    {
                        int nOffset = nId - 800;

                        int nOffsetByte = AdresseVerriegelung + 12 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 900 && nId < 924)
                    {
                        int nOffset = nId - 900;

                        int nOffsetByte = AdresseVerriegelung + 15 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 1000 && nId < 1024)
                    {
                        int nOffset = nId - 1000;

                        int nOffsetByte = AdresseVerriegelung + 18 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else if (nId > 2412 && nId < 2436)
                    {
                        int nOffset = nId - 2412;

                        // Ids 2413..2435 use their own field starting at byte 323, which the
                        // generators also zero.
                        int nOffsetByte = 323 + (nOffset / 8);
                        int nOffsetBit = nOffset % 8;
                        Regler.aDatentraegerabbild[nOffsetByte] |= (byte)(int.Parse(tempValue) << nOffsetBit);
                    }
                    else
                    {

                        if (liEditierteWerteLautDatei.Contains(nId.ToString()))
                        {
                            liZukunftsplaner.Add(Olda_data[index]);
                        }


                        // Mapped entries are written only if their table entry allows offline
                        // reading or writing. The second pass, in contrast, requires
                        // bOfflineWrite.
                        if (dbSPPTabelle.ContainsKey(Olda_data[index].communicationItem)) //Chassissequenz
                        {
                            DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[index].communicationItem];
                            if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
                            {
                                string communicationsItem = Olda_data[index].communicationItem;

                                DB_ENTRY stDBEntry = dbSPPTabelle[communicationsItem];
                                DataType nDatentyp = (DataType)int.Parse(stDBEntry.strType);

                                // ByteRoomRef and Text get the unrounded text. All other types get
                                // the rounded integer text.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? tempValueOriginal : tempValue, stDBEntry, Regler, Olda_data[index]);
                            }
                        }
                        else
                        {
                            liverriegelugenchassisUndVorhanden.Add(Olda_data[index]);

                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Builds "&10", "&11" and so on, so that edited entries referencing these ids through
            // an '&' communication item can be skipped.
            List<string> liOffsetCommunicationItems = new List<string>();
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                liOffsetCommunicationItems.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
            }
            // Second pass over the edited entries. It runs after the first pass so that these
            // writes come last.
            for (int i = 0; i < liZukunftsplaner.Count; i++)
            {
                try
                {
                if (liOffsetCommunicationItems.Contains(liZukunftsplaner[i].communicationItem))
                {
                    continue;
                }
                // The live value is looked up and rounded again exactly as in the first pass.
                string tempValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(liZukunftsplaner[i].Id)]).Value; //Wert im Trovis in der Datei

                string tempValueOriginal = tempValue;
                if (tempValue.Contains("."))
                {
                    if (tempValue.Contains(".999"))
                    {
                        tempValue = (int.Parse(tempValue.Substring(0, tempValue.IndexOf("."))) + 1).ToString();
                    }
                    else
                    {
                        tempValue = tempValue.Substring(0, tempValue.IndexOf("."));
                    }
                }
                if (dbSPPTabelle.ContainsKey(liZukunftsplaner[i].communicationItem)) //Chassissequenz
                {
                    DB_ENTRY dbEntry = dbSPPTabelle[liZukunftsplaner[i].communicationItem];

                    if (dbEntry.bOfflineWrite)
                    {
                        string communicationsItem = liZukunftsplaner[i].communicationItem;

                        DB_ENTRY stDBEntry = dbSPPTabelle[communicationsItem];
                        DataType nDatentyp = (DataType)int.Parse(stDBEntry.strType);

                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? tempValueOriginal : tempValue, stDBEntry, Regler, liZukunftsplaner[i]);
                    }
                }
                else
                {
                    //strDBEntry anders zu kontruieren
                    string strCIOffsetRE = liZukunftsplaner[i].communicationItem.Replace("&", "");
                    //search in paraEntry for this communication item
                    for (int j = 0; j < Olda_data.Count; j++)
                    {
                        if (Olda_data[j].Id == strCIOffsetRE)
                        {
                            string communicationsItem = Olda_data[j].communicationItem;
                            if (dbSPPTabelle.ContainsKey(communicationsItem)) //Chassissequenz
                            {
                                DB_ENTRY dbEntry = dbSPPTabelle[communicationsItem];
                                if (dbEntry.bOfflineWrite)
                                {
                                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                                    InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? tempValueOriginal : tempValue, dbEntry, Regler, liZukunftsplaner[i]);
                                }
                            }
                            // Only the first old entry with a matching Id is used.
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
        /// Encodes one item exactly like ParameterWerteInReglerabbildKopieren, but without
        /// duplicate reconciliation. Any failure, including a missing table entry or a value out of
        /// range, leaves the image unchanged for that item and is not reported.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            byte bValue = 0x00;
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stDBEntry = new DB_ENTRY();
                    stDBEntry = GetXMLData(a_data, dbSPPTabelle);
                    int communicationItemZahl = int.Parse(a_data.communicationItem);

                    // There is no duplicate check for a single item, so this always stays true and
                    // the item is always written.
                    bool letzteRedondateSDCvonAusnahmenKontrolle = true;


                    DataType nDatentyp = (DataType)int.Parse(stDBEntry.strType);

                    int stringLength = 0;
                    int nShift = 0;
                    int nBitMask = 0, nTemp = 0;
                    int nValue = 0;
                    double doubleValue = 0.0;
                    int heatingOffsetValue = 99999;
                    // Same subtype rules as in the list encoder. An empty subtype leaves the bit
                    // mask at 0 and the second offset at 99999.
                    if (stDBEntry.strSubType != "")
                    {
                        if (nDatentyp == DataType.ByteArray || nDatentyp == DataType.Text)
                        {
                            stringLength = int.Parse(stDBEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nValue = int.Parse(stDBEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nTemp = stDBEntry.strSubType.IndexOf(',');
                            heatingOffsetValue = int.Parse(stDBEntry.strSubType.Substring(nTemp + 1));
                            nShift = int.Parse(stDBEntry.strSubType.Substring(0, nTemp));
                            nBitMask = 1 << nShift;
                        }
                        else
                        {
                            nShift = int.Parse(stDBEntry.strSubType);
                            nBitMask = 1 << nShift;
                        }
                    }

                    // The cases below match the list encoder case by case. For example, a Byte
                    // item with intValue 300 throws in Convert.ToByte, and the catch leaves the
                    // byte unchanged.
                    if (letzteRedondateSDCvonAusnahmenKontrolle)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                bValue = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stDBEntry.nPos] = bValue;
                                break;
                            case DataType.BitsInByte://processCO4ValveDirection in Trovis
                                if (nShift > 7)
                                {
                                    int nTempValueArgmActS2Cont = 0;
                                    bValue = Convert.ToByte(a_data.intValue);
                                    nTempValueArgmActS2Cont = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                    nTempValueArgmActS2Cont += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);		// korrigierte Adresse f√ºr DEC C auf HW-Bytes ge√§ndert

                                    nTempValueArgmActS2Cont &= ~nBitMask;
                                    nTempValueArgmActS2Cont |= bValue << nShift;

                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)nTempValueArgmActS2Cont;
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nTempValueArgmActS2Cont >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] &= (byte)~(nBitMask);
                                    bValue = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] |= (byte)(bValue << nShift);
                                }
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int l1 = 0;
                                int l2 = 0;
                                if (Convert.ToByte(a_data.intValue) == 2)
                                {
                                    l1 = 0;
                                    l2 = 0;
                                }

                                if (Convert.ToByte(a_data.intValue) == 1)
                                {
                                    l1 = 1;
                                    l2 = 1;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                {
                                    l1 = 0;
                                    l2 = 1;
                                }

                                if (nShift > 7)
                                {
                                    int nTemp10 = 0;
                                    nTemp10 = Regler.aDatentraegerabbild[stDBEntry.nPos];
                                    nTemp10 += (Regler.aDatentraegerabbild[stDBEntry.nPos + 1] << 8);// korrigierte Adresse f√ºr DEC C auf HW-Bytes ge√§ndert
                                    int nTemp11 = 0;
                                    nTemp11 = Regler.aDatentraegerabbild[heatingOffsetValue];
                                    nTemp11 += (Regler.aDatentraegerabbild[heatingOffsetValue + 1] << 8);

                                    nTemp10 &= ~nBitMask;

                                    nTemp11 &= ~nBitMask;

                                    nTemp10 |= l1 << nShift;
                                    nTemp11 |= l2 << nShift;

                                    Regler.aDatentraegerabbild[stDBEntry.nPos] = (byte)nTemp10;
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + 1] = (byte)(nTemp10 >> 8);

                                    Regler.aDatentraegerabbild[heatingOffsetValue] = (byte)nTemp11;
                                    Regler.aDatentraegerabbild[heatingOffsetValue + 1] = (byte)(nTemp11 >> 8);

                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] &= (byte)~(nBitMask);
                                    Regler.aDatentraegerabbild[heatingOffsetValue] &= (byte)~(nBitMask);

                                    Regler.aDatentraegerabbild[stDBEntry.nPos] |= (byte)(l1 << nShift);
                                    Regler.aDatentraegerabbild[heatingOffsetValue] |= (byte)(l2 << nShift);
                                }

                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nValue == 1)//derZeitraum
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[stDBEntry.nPos] |= Convert.ToByte(a_data.intValue);
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // The value is converted to UInt16 first, so it must lie in
                                // 0..65535. The result is stored in an int, so
                                // BitConverter.GetBytes produces four bytes, of which only the low
                                // two are copied.
                                int nUInt16Value = Convert.ToUInt16(a_data.intValue);
                                byte[] Temparr = BitConverter.GetBytes(nUInt16Value);
                                Array.Copy(Temparr, 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                int tempNSdcValue;
                                int temint;
                                tempNSdcValue = Convert.ToInt16(a_data.intValue);
                                temint = (tempNSdcValue >= -30 && tempNSdcValue <= 204 ? tempNSdcValue + 30 : tempNSdcValue + 285);
                                Regler.aDatentraegerabbild[stDBEntry.nPos] = Convert.ToByte(temint);
                                break;
                            case DataType.ByteRoomRef:
                                doubleValue = a_data.doubleValue;
                                temint = (int)(doubleValue * 2.0);
                                Regler.aDatentraegerabbild[stDBEntry.nPos] = Convert.ToByte(temint);
                                break;
                            case DataType.DayOfYear:
                                temint = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(temint), 0, Regler.aDatentraegerabbild, stDBEntry.nPos, 2);
                                break;
                            case DataType.Text:
                                byte[] tempArray = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < stringLength; i++)
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + i] = i < tempArray.Length ? tempArray[i] : (byte)0;
                                break;
                            case DataType.ByteArray:
                                int hexStringLength = a_data.Value.Length;
                                string hexString = a_data.Value;
                                for (int i = hexStringLength; i < stringLength * 2; i++)
                                    hexString += "0";

                                for (int i = 0; i < stringLength; i++)
                                    Regler.aDatentraegerabbild[stDBEntry.nPos + i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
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
        /// String-based encoder for old entries. It takes the text prepared by
        /// ParameterWerteInAltesReglerabbildKopieren and reads the position and subtype straight
        /// from dbEntry. A parse failure throws to the caller's per-entry catch.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            byte bValue = new byte();
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // The text is read as hex only if it contains a letter a-f. For example, "1A"
                    // gives 26, but "12" is read as decimal 12.
                    if (sValue.IndexOfAny("abcdefABCDEF".ToCharArray()) != -1)
                    {
                        bValue = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        bValue = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = bValue;
                    break;
                case DataType.BitsInByte:// processCO4ValveDirection in Trovis
                    // The subtype must be a bit number here. Unlike the other encoders, an empty
                    // subtype makes int.Parse throw.
                    int nShift = int.Parse(dbEntry.strSubType);
                    int nBitMask = 1 << nShift;

                    if (nShift > 7)
                    {
                        int nTempValueArgmActS2Cont = 0;
                        bValue = Convert.ToByte(sValue);
                        nTempValueArgmActS2Cont = Regler.aDatentraegerabbild[dbEntry.nPos];
                        nTempValueArgmActS2Cont += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);		// korrigierte Adresse f√ºr DEC C auf HW-Bytes ge√§ndert

                        nTempValueArgmActS2Cont &= ~nBitMask;
                        nTempValueArgmActS2Cont |= bValue << nShift;

                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTempValueArgmActS2Cont;
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTempValueArgmActS2Cont >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)~(nBitMask);
                        bValue = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] |= (byte)(bValue << nShift);
                    }

                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    // The old entry's Id selects the part of the byte: "832" keeps bit 7 and sets
                    // the low bits, "856" keeps the low seven bits. For any other Id the byte is
                    // not changed.
                    if (Olda_data.Id == "832")//derZeitraum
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
                    // Parses the text as UInt16. For example, "70000" or "-1" throws
                    // OverflowException.
                    int nUInt16Value = Convert.ToUInt16(sValue);
                    byte[] Temparr = BitConverter.GetBytes(nUInt16Value);
                    Array.Copy(Temparr, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.ByteTemp:
                    int tempNSdcValue;
                    int temint;
                    tempNSdcValue = Convert.ToInt16(sValue);
                    temint = (tempNSdcValue >= -30 && tempNSdcValue <= 204 ? tempNSdcValue + 30 : tempNSdcValue + 285);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(temint);
                    break;
                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so the text must use a dot. For example,
                    // "20.5" becomes 41.
                    double doubleValue = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    temint = (int)(doubleValue * 2.0);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(temint);
                    break;
                case DataType.DayOfYear:
                    int nDatum = GetDate(sValue);
                    Array.Copy(BitConverter.GetBytes(nDatum), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // The subtype gives the fixed field length. The text is cut off or padded with
                    // 0 to that length.
                    int stringLength = int.Parse(dbEntry.strSubType);
                    byte[] tempArray = Encoding.ASCII.GetBytes(sValue);
                    for (int i = 0; i < stringLength; ++i)
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < tempArray.Length ? tempArray[i] : (byte)0);
                    break;
                case DataType.ByteArray:

                    // Here the subtype is the byte count. For example, "ABC" with a count of 2 is
                    // padded to "ABC0" and written as 0xAB, 0xC0.
                    int nValue = int.Parse(dbEntry.strSubType);
                    int hexStringLength = sValue.Length;
                    string hexString = sValue;
                    for (int i = hexStringLength; i < nValue * 2; ++i)
                        hexString += "0";
                    int i2;
                    for (i2 = 0; i2 < nValue; ++i2)
                        Regler.aDatentraegerabbild[dbEntry.nPos + i2] = Convert.ToByte(hexString.Substring(i2 * 2, 2), 16);

                    break;

                // These types have no encoder in this method, so their bytes keep the prefill.
                case DataType.Int16IntelElement:
                    break;
                case DataType.ArrayOf12Bytes:
                    break;
                case DataType.CoilByte:
                    break;
                case DataType.Int16IntelMDBRegArray:
                    break;
                case DataType.ErrMsgCodeFrom2Reg:
                    break;
                case DataType.ByteWMZAllBits:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the table entry for the item's communication item. A non-numeric item throws
        /// FormatException and an unknown number throws KeyNotFoundException, and every caller
        /// catches these.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY stDBEntry = new DB_ENTRY();
            int i = Convert.ToInt32(stTreeItem.communicationItem);
            stDBEntry = dbSPPTabelle[i];

            return stDBEntry;
        }

        /// <summary>
        /// Converts month and day to a day-of-year number using the month lengths of the current
        /// year, so the result depends on whether the year is a leap year. The return value is
        /// always 0, and the result comes back through strDatex.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            //neue Datum einsetzen
            int nCount = 1;
            int nDatum = 0;
            // Adds up the days of the months before nMonth. Month 0 or 1 adds nothing, so the
            // result is just nDay.
            while (nCount < nMonth)
            {
                nDatum += DateTime.DaysInMonth(DateTime.Now.Year, nCount);
                nCount++;
            }
            nDatum += nDay;
            strDatex = (nDatum).ToString();
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: finds the month in which the day-of-year falls and returns
        /// (month &lt;&lt; 8) + day. For example, 74 in a non-leap year passes 31 and 59, stops at
        /// 90 in March, and returns (3 &lt;&lt; 8) + 15 = 0x030F.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nVal = 0;
            int nCount = 1;
            int nReturn = 0;
            int nDiff = 0;
            int nOffset = Convert.ToInt32(strDatum);
            nDiff += DateTime.DaysInMonth(DateTime.Now.Year, nCount);
            // Stops at the first month whose running total reaches the offset. An offset above the
            // year's length runs past December, and DaysInMonth throws for month 13.
            while (nDiff < nOffset)
            {
                nCount++;
                nDiff += DateTime.DaysInMonth(DateTime.Now.Year, nCount);
            }

            // Subtracting the last month again gives the day count before that month. An offset of
            // 0 gives month 1, day 0 (0x0100).
            nDiff -= DateTime.DaysInMonth(DateTime.Now.Year, nCount);
            nReturn = nOffset - nDiff;
            nVal = (nCount << 8) + nReturn;
            return nVal;
        }
        #region Verriegelungen

        /// <summary>
        /// Sichtbarkeit aller Items im Trovis File wird aus dem Reglerabbild gelesen und in die Flags der
        /// <see cref="ITreeItem" /> geschrieben, welche im GUI als Checkleiste erscheinen.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // All steps below move one shared index through a_data, so the list must follow the
            // exact order and counts described by stSichtbarkeit. A wrong count shifts every later
            // flag onto the wrong item.
            int nIndex = 0; //Starten im Trovis SDC Tabellenindex
            int[] verriegelAngekreuzt = new int[4];

            // Allocated here but not read or written in this method.
            int[,] ausnahmeNAredundant = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2]; //[Speicherstelle doppelte SDC] [ok wurde gefunden?]
            int nValue = 0;
            int k = 0; //Hilfscounter
            int l = 0; //Hilfscounter
            int nCo = 0;
            int nFB = 0;
            int nFBIndex = 0;
            int nFBParameter = 0;
            int nPA = 0;
            int nPANummer = 0;
            int nPAParameter = 0;

            // A copy of the struct, but its arrays are the same objects as in Regler, so the flag
            // data read below is the caller's.
            Verriegelungen sichtbarkeit = Regler.stSichtbarkeit;

            //In Trovis File wird jeder Eintrag in verriegelung solange durchgesteppt, bis Anfangverriegung = "STARTREGLERABBILD" kommt
            while (a_data[nIndex++].name != "STARTREGLERABBILD")
            {
            }
            // Receives stHandbetrieb.aSichtbar for the manual-operation loop.
            byte[] spa8_vent1_cond_last_adapt_lookup;
            byte[] zpOffsets;
            // The flags x to x7 hold the values of the items following ANFANGWMZCONVERSION. The
            // bool ones mean nonzero, and the int ones hold the value itself.
            bool x;

            bool x2;
            int x3;
            bool x4;
            int x5;
            bool x6;
            int x7;


            try
            {
                // Expected layout per CO: a directory item, an item whose name is the CO number,
                // and then for each FB an FB item, one further item and its parameters.
                for (nCo = 0; nCo < sichtbarkeit.nCOAnzahl; nCo++)
                {
                    //1. Schritt lesen die Verriegelungsflage

                    COStruct stCO = sichtbarkeit.astCOs[nCo];

                    // Only 1 makes the CO directory visible. Any other byte clears FlagVisible.
                    if (stCO.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    nIndex++;

                    // The name must be an integer string, because it is used as the CO number in
                    // the special case below. Otherwise Convert.ToInt32 throws.
                    nFB = Convert.ToInt32(a_data[nIndex].name);


                    nIndex++;

                    for (nFBIndex = 0; nFBIndex < stCO.nFBAnzahl; nFBIndex++)
                    {

                        // The CO flag controls FlagVisible and the FB's own flag controls
                        // FlagHide, so an FB item can be visible but hidden, or the reverse.
                        if (stCO.bSichtbar == 1) //globale Sichtbarkeitsflag
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }


                        FBStruct stFB = stCO.astFBs[nFBIndex];

                        if (stFB.bSichtbar == 1) //Einzelne Flag 
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                        }

                        // Steps past the FB item and one more item before the first parameter.
                        nIndex++;

                        nIndex++;
                        // With a count of 0, the parameters are found by walking to the
                        // FBPARAMETERENDE marker. Every item passed is hidden and only follows the
                        // CO flag for visibility. If the marker is missing, the walk runs off the
                        // end of the list and throws.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            //In Trovis File wird jeder Eintrag in verriegelung solange durchgesteppt, bis FBParameter = "FBPARAMETERENDE" kommt
                            for (; a_data[nIndex].name != "FBPARAMETERENDE"; nIndex++)
                            {

                                if (stCO.bSichtbar == 1) //globale Sichtbarkeitsflag
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            // Steps over the FBPARAMETERENDE marker.
                            nIndex++;
                        }
                        else
                        {
                            for (nFBParameter = 0; nFBParameter < stFB.nFBParameterAnzahl; nFBParameter++)
                            {

                                if (stCO.bSichtbar == 1) //globale Sichtbarkeitsflag
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                // Flag 1 clears FlagHide for this parameter. Any other value hides
                                // it.
                                if (stFB.aFBParameterSichtbar[nFBParameter] == 1) // Einzelne Flags
                                {
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                nIndex++;
                            }
                            // Applies only to FB index 19 with exactly 3 parameters in CO number
                            // 9, and only when the next item is not the end marker. The five
                            // following items are then hidden, made not visible, and restored to
                            // their default value if they carry a range, invalid or upper-limit
                            // error.
                            if (nFBIndex == 19 && stFB.nFBParameterAnzahl == 3 && nFB == 9 && a_data[nIndex].name != "FBPARAMETERENDE")
                            {
                                for (k = 0; k < 5; k++)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    if ((a_data[nIndex].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                        a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit);
                                    }
                                    nIndex++;

                                }
                            }

                            // Steps over the one item that the layout places after the counted
                            // parameters.
                            nIndex++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while walking the CO section, such as a count that runs past the list
                // or a name that is not a number, is passed on to the caller instead of being
                // swallowed as in the value methods.
                throw ex;
            }

            try
            {
                // PA layout: a directory item, an item whose name is the PA number, and then
                // nParameterAnzahl parameter items.
                for (nPA = 0; nPA < sichtbarkeit.nPAAnzahl; nPA++)
                {
                    PAStruct stPA = sichtbarkeit.astPAs[nPA];

                    if (stPA.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    nIndex++;
                    nPANummer = Convert.ToInt32(a_data[nIndex].name);
                    // PA number 5 always gets a visible directory, whatever its group flag says.
                    if (nPANummer == 5)
                    {
                        a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    nIndex++;

                    for (nPAParameter = 0; nPAParameter < stPA.nParameterAnzahl; nPAParameter++)
                    {
                        // A parameter is shown only if both the group flag and its own flag are 1.
                        // Otherwise it is hidden and not visible.
                        if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[nPAParameter] == 1)
                        {
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags paData_error_filter = TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit;
                            // PAPARAMETERDUMMY items have no usable communication item, so the
                            // int.Parse below is not applied to them.
                            if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                            {
                                nValue = int.Parse(a_data[nIndex].communicationItem);
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (nValue == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // A hidden duplicate parameter with a range error loses
                                        // its invalid, upper-limit and range-error flags and gets
                                        // its default value back. If that default lies outside
                                        // minValue..maxValue, doubleValue is clamped to the nearer
                                        // limit. double.Parse uses the current culture.
                                        if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[nIndex].parameterFlags &= ~paData_error_filter; //keine Fehlerflags mehr
                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;//kein out of range
                                            a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                            if (double.Parse(a_data[nIndex].Value) < a_data[nIndex].minValue)
                                                a_data[nIndex].doubleValue = a_data[nIndex].minValue;
                                            else if (double.Parse(a_data[nIndex].Value) > a_data[nIndex].maxValue) a_data[nIndex].doubleValue = a_data[nIndex].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        nIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the PA section also go to the caller. The time-program and
                // manual-operation steps below have no handler at all.
                throw ex;
            }

            //dritte Verriegelungsflache beginnt

            zpOffsets = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // For each time program, the walk searches forward to the next item whose runtime type
            // name contains "DIRECTORYTABLE" in any casing and applies flag aSichtbar[l] to it. If
            // no such item is found, the search runs past the list and throws.
            for (l = 0; l < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; l++)
            {
                while (!a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    nIndex++;
                }
                if (zpOffsets[l] == 1)
                {
                    a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                nIndex++;
            }

            //vierte Verriegelungsflache: Handbetrieb
            spa8_vent1_cond_last_adapt_lookup = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Searches forward to the HANDBETRIEBANFANG marker and starts with the item after it.
            while (a_data[nIndex].name != "HANDBETRIEBANFANG")
            {
                nIndex++;
            }
            nIndex++;
            // Applies nAnzahlItems - 1 flags to consecutive items, setting only FlagVisible.
            // FlagHide is not touched here.
            for (l = 0; l < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; l++)
            {
                if (spa8_vent1_cond_last_adapt_lookup[l] == 1)
                {
                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                nIndex++;
            }

            // The WMZ section is optional. If the list ends before ANFANGWMZCONVERSION is found,
            // the method returns with all flags set so far.
            if (!(nIndex < a_data.Count))
            {
                return;
            }
            //zus√§tzliche Zeitprogrammsbedingungen
            while (a_data[nIndex].name != "ANFANGWMZCONVERSION")
            {
                nIndex++;
                if (!(nIndex < a_data.Count))
                {
                    return;
                }
            }
            // Items +1 to +4 after the marker become the bools x, x2, x4 and x6, which are true
            // when nonzero. Items +5 to +7 are read as the ints x3, x5 and x7. The list must hold
            // at least 19 items after the marker, or the accesses here and below throw.
            nValue = a_data[nIndex + 1].intValue;
            x = true;
            if (nValue == 0)
                x = false;
            nValue = a_data[nIndex + 2].intValue;
            x2 = true;
            if (nValue == 0)
                x2 = false;
            nValue = a_data[nIndex + 3].intValue;
            x4 = true;
            if (nValue == 0)
                x4 = false;
            nValue = a_data[nIndex + 4].intValue;
            x6 = true;
            if (nValue == 0)
                x6 = false;

            x3 = a_data[nIndex + 5].intValue;
            x5 = a_data[nIndex + 6].intValue;
            x7 = a_data[nIndex + 7].intValue;

            // Starts with both four-item blocks at +12..+15 and +16..+19 hidden and not visible.
            // The conditions below may then give one block the flags of the block at +8..+11.
            for (l = 0; l < 4; l++)
            {
                a_data[nIndex + 12 + l].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + l].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[nIndex + 12 + 4 + l].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + 4 + l].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            // When x and x4 are true and x5 is 0, items +12 to +19 are set hidden and not visible.
            if (x && x4 && x5 == 0)
            {
                for (l = 0; l < 4; l++)
                {
                    a_data[nIndex + 12 + l].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + l].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nIndex + 12 + 4 + l].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + l].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // When x and x2 are true and x3 is 0, the block at +12..+15 takes the flags of the
            // block at +8..+11 one to one. The block at +8..+11 and the block at +16..+19 are then
            // hidden.
            if (x && x2 && x3 == 0)
            {
                for (l = 0; l < 4; l++)
                {
                    a_data[nIndex + 12 + l].parameterFlags = a_data[nIndex + 8 + l].parameterFlags;

                    a_data[nIndex + 8 + l].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + l].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nIndex + 12 + 4 + l].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + l].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // When x and x6 are true and x7 is 0, the block at +16..+19 takes the flags of
            // +8..+11, and +8..+11 and +12..+15 are hidden. If the condition at 1563 also held,
            // +8..+11 was already hidden by then, so +16..+19 ends up hidden as well.
            if (x && x6 && x7 == 0)
            {
                for (l = 0; l < 4; l++)
                {
                    a_data[nIndex + 12 + 4 + l].parameterFlags = a_data[nIndex + 8 + l].parameterFlags;

                    a_data[nIndex + 8 + l].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + l].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[nIndex + 12 + l].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + l].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

        }


        /// <summary>
        /// For the item at index ni whose communication item is in
        /// aSDCEintraegeFBParameterOhneRangeError, clears the range-error, invalid and upper-limit
        /// flags if a range error is set. Unlike the PA path, the value is not reset. A non-numeric
        /// communication item or an index outside the list is swallowed by the catch.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int nValue = int.Parse(a_data[ni].communicationItem);
                TParameterFlags paData_error_filter = TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nValue == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~paData_error_filter; //keine Fehlerflags mehr
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;//kein out of range
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
