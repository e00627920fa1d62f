/*
 * Converts between a controller's 4096-byte data-carrier image (Reglerabbild) and a flat list of
 * tree items that holds parameters, directory nodes and marker nodes. Each parameter's
 * communicationItem is parsed as a protocol number and looked up in a table of DB_ENTRY records,
 * whose strType, strSubType and nPos say how and where the value is encoded. The read routines
 * decode bytes into item values or into a defaults dictionary, and the copy routines encode item
 * values back into the bytes. ReglerdatenImportieren first reads the values and then applies the
 * visibility structures in stSichtbarkeit, walking the tree by position between marker nodes. The
 * two image builders fill the image with 0xFF, zero the status bytes and then copy parameters, one
 * from the live tree and one from an older parameter list. In the value routines each item has its
 * own try block, so a bad entry skips only itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;
using static TrovisDllGemeinsameKlassen.CommonFunctions;
using System.Diagnostics;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.SdcMemoryModuleKT;
using System.Linq;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.RENVOTIXAnbindung_250
{
    /// <summary>
    /// The class holds no instance state. The only shared state is the static lookup lists below,
    /// and every routine works on the Reglerabbild and tree list passed in. Reglerabbild is a
    /// struct, so callers pass a copy, but its array fields are references. Writes to
    /// aDatentraegerabbild made here therefore land in the caller's byte array.
    /// </summary>
    public static class RENVOTIXAnbindung
    {

        /// <summary>
        /// Flag-variable Ids treated as consistent. ParameterWerteInAltesReglerabbildKopieren turns
        /// each one into an '&amp;'-prefixed communicationItem ("10" becomes "&amp;10"). Entries
        /// that carry such an item are left out of its second, edit-value pass.
        /// </summary>
        public static List<String> lisKonsistenteFlagVar = new List<String> {"10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Ids from the old parameter list that ParameterWerteInAltesReglerabbildKopieren skips
        /// entirely in its first pass. An entry with such an Id writes nothing to the image and is
        /// not queued for the edit-value pass.
        /// </summary>
        public static List<String> lisInKonsistenteFlagVar = new List<String> { "9", "13", "15", "16", "17" };

        #region structs to interpret data from datacarrier

        /// <summary>
        /// Visibility record for one parameter block read from the data carrier. Sequential layout
        /// with Pack = 1 leaves no padding, so it marshals to 65 bytes: one visibility byte, a
        /// four-byte parameter count and 60 per-parameter visibility bytes. VerriegelungenAuslesen
        /// treats a byte value of 1 as visible and any other value as hidden, and uses
        /// nParameterAnzahl as the number of tree entries that follow the block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            public byte bSichtbar;
            public int nParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            // Initialisierungskonstruktor
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                // The parameter count arrives as a byte and is widened to the int field, so this
                // constructor cannot pass counts above 255.
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                // The array is sized to exactly SizeConst. A struct created with default(...)
                // would leave it null, so image structures are built through these constructors.
                this.aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// Visibility record for one function block: a visibility byte, a parameter count and 30
        /// per-parameter visibility bytes, which is 35 bytes when marshalled with Pack = 1. A count
        /// of 0 makes VerriegelungenAuslesen hide every parameter up to the FBPARAMETERENDE marker
        /// instead of reading aFBParameterSichtbar.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            public int nFBParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            // Initialisierungskonstruktor
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Visibility record for one configuration block that holds up to 48 function-block records
        /// inline. With 35 bytes per FBStruct it marshals to 1 + 4 + 48 × 35 = 1685 bytes.
        /// nFBAnzahl limits how many of the 48 entries VerriegelungenAuslesen visits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            public int nFBAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            // Initialisierungskonstruktor
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                this.astFBs = new FBStruct[48];
                // Every nested FBStruct gets its own allocated array. The default value of a
                // struct array element would carry a null aFBParameterSichtbar.
                for (int ui = 0; ui < 48; ui++)
                {
                    this.astFBs[ui] = new FBStruct(0, 0);
                }
            }
        }
        /// <summary>
        /// Visibility bytes for up to 10 time programs. nAnzahlZeitprogramme says how many of them
        /// VerriegelungenAuslesen applies, one to each directory-table node it finds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            // Initialisierungskonstruktor
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[10];
            }
        }
        /// <summary>
        /// Visibility bytes for up to 50 manual-operation entries. VerriegelungenAuslesen applies
        /// nAnzahlItems - 1 of them to the parameters after the HANDBETRIEBANFANG marker, so a
        /// count of 0 or 1 changes nothing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            // Initialisierungskonstruktor
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[50];
            }
        }
        /// <summary>
        /// All visibility data for the tree, in the order VerriegelungenAuslesen consumes it:
        /// configuration blocks, parameter blocks, time programs, then manual operation. nCOAnzahl
        /// and nPAAnzahl select how many of the ten inline records are used, so neither count may
        /// exceed 10.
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

            // Initialisierungskonstruktor
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
                // Both fixed arrays are filled with constructed elements so that every nested
                // array exists before the data is marshalled or read. The loop bounds match
                // SizeConst = 10.
                this.astCOs = new COStruct[10];
                for (int ui = 0; ui < 10; ui++)
                {
                    this.astCOs[ui] = new COStruct(0, 0);
                }
                this.astPAs = new PAStruct[10];
                for (int ui = 0; ui < 10; ui++)
                {
                    this.astPAs[ui] = new PAStruct(0, 0);
                }
                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Protocol numbers that appear on two tree entries with different ranges.
        /// ParameterWerteInReglerabbildKopieren holds back the first occurrence and resolves both
        /// when the second arrives. VerriegelungenAuslesen resets hidden parameter-block entries
        /// with these numbers to their defaults when they carry a range error.
        /// </summary>
        static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };

        /// <summary>
        /// Further protocol numbers shared by several entries. In
        /// ParameterWerteInReglerabbildKopieren they change how the differing values of a duplicate
        /// pair are reconciled. Together with the array above, they also trigger the search for a
        /// differing sibling whose value is written instead.
        /// </summary>
        static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };

        /// <summary>
        /// Protocol numbers for which ErrorFlagsFBParameterUeberpruefen clears a range error
        /// together with the lower and upper limit flags.
        /// </summary>
        static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };

        /// <summary>
        /// Fourteen bytes of global input data carried alongside the image. The constructor
        /// allocates exactly 14 bytes whatever value is passed to it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;

            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[14];
            }
        }

        /// <summary>
        /// The complete controller image: 4096 raw data-carrier bytes addressed by the nPos values
        /// of the DB_ENTRY records, followed by the visibility structures and the globals. Two-byte
        /// fields are read through BitConverter and written through BitConverter.GetBytes. Both use
        /// host byte order, so a value written and then read on the same host round-trips.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;

            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            // Initialisierungskonstruktor
            public Reglerabbild(byte dummy)
            {
                // The value of the byte argument has no effect. The constructor allocates the
                // 4096-byte array and the nested structures with all counts at zero.
                this.aDatentraegerabbild = new byte[4096];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }

        #endregion

        /// <summary>
        /// Reads parameter values out of the image first, then applies the visibility data. The
        /// order matters because VerriegelungenAuslesen can reset hidden duplicate or out-of-range
        /// entries to their defaults. If the values were read afterwards, they would overwrite
        /// those resets.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);

        }

        #region RENVOTIXAnbindung_ReglerAbbildGenerieren
        /// <summary>
        /// Builds a fresh image. Every byte starts at 0xFF and the status and reserved bytes are
        /// zeroed. The energy-saving parameter (id 130) is placed at a position looked up in an XML
        /// device list, and finally all tree parameters are encoded by
        /// ParameterWerteInReglerabbildKopieren. The first tree item must exist, because its
        /// database supplies both the protocol table and the parameter table.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            //im Reglerabbild alle Felder standardmäßig mit ffh füllen
            for (i = 0; i < 4096; i++)
            {
                // 0xFF marks every byte that no parameter writes; later steps overwrite only the
                // positions they own.
                Regler.aDatentraegerabbild[i] = 0xff;
            }

            //Byte 1 recent setpoint
            //Byte 2-3 checksum
            //Byte 4 Ende Setzen
            Regler.aDatentraegerabbild[4] = 0x00;
            //Byte 5 WID Unstetigkeit 1
            Regler.aDatentraegerabbild[5] = 0x00;
            //Byte 6 WID Unstetigkeit 2
            Regler.aDatentraegerabbild[6] = 0x00;
            //Byte 7 STAT ADR
            Regler.aDatentraegerabbild[7] = 0x00;
            //Byte 8 STAT COM
            Regler.aDatentraegerabbild[8] = 0x00;
            //Byte 9 STAT 2
            Regler.aDatentraegerabbild[9] = 0x00;
            //Byte 10 STAT 3
            Regler.aDatentraegerabbild[10] = 0x00;
            //Byte 11 STAT 4
            Regler.aDatentraegerabbild[11] = 0x00;
            //Byte 12 STAT 5
            Regler.aDatentraegerabbild[12] = 0x00;
            //Byte 13 STAT 6
            Regler.aDatentraegerabbild[13] = 0x00;
            //Byte 14 STAT 7
            Regler.aDatentraegerabbild[14] = 0x00;
            //Byte 15 STAT 8
            Regler.aDatentraegerabbild[15] = 0x00;
            //Byte 16 STAT 9
            Regler.aDatentraegerabbild[16] = 0x00;
            //Byte 17 STAT 10
            Regler.aDatentraegerabbild[17] = 0x00;
            //Byte 18 STAT 11
            Regler.aDatentraegerabbild[18] = 0x00;
            //Byte 19-21 Erweiterung STAT 2-10
            Regler.aDatentraegerabbild[19] = 0x00;
            // Bytes 4 to 24 are zeroed so the status and flag bytes start from a known state
            // instead of 0xFF. The old-image builder depends on the same zeroing, because it ORs
            // single bits into these bytes.
            Regler.aDatentraegerabbild[20] = 0x00;
            Regler.aDatentraegerabbild[21] = 0x00;
            //Byte 22 STAT 12
            Regler.aDatentraegerabbild[22] = 0x00;
            //Byte 23 STAT 13
            Regler.aDatentraegerabbild[23] = 0x00;
            //Byte 24 STAT 14
            Regler.aDatentraegerabbild[24] = 0x00;
            //Byte 323-328 reserviert
            Regler.aDatentraegerabbild[323] = 0x00;
            // Bytes 323 to 328 are zeroed for the same reason:
            // ParameterWerteInAltesReglerabbildKopieren ORs the further manual-operation bits into
            // bytes 323 to 325.
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            // Only the first protocol table of the current main table supplies the communication
            // parameters used to locate the XML device list.
            IBaseSdcTable table = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            // When no DatabaseFilename parameter is set, the next statement falls back to the
            // DatabaseFile value with ".xml" appended, so a value X gives "X.xml".
            string dbFilename = table.getCommunicationParameterValue("DatabaseFilename");

            //set default values for part of files, if no values from device present
            dbFilename = dbFilename ?? table.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topic = table.getCommunicationParameterValue("Topic");

            XmlDocument doc = new XmlDocument();

            // The XML file is resolved one directory above the ModuleDirectory value. Load throws
            // if the file is missing, and nothing in this method catches that exception.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + dbFilename);

            XmlNode nodeListData = doc.DocumentElement;

            // Selects the Geraeteliste element whose Topic child equals the configured topic, then
            // that element's Tabelle child. The Tabelle text is used as an element name in the
            // next query, so it must be a valid XML name. If no Geraeteliste matches,
            // SelectSingleNode returns null and the chained call throws.
            XmlNode nodeTabelle = nodeListData.SelectSingleNode((string.Format("descendant::Geraeteliste[Topic='{0}']", topic))).SelectSingleNode("./Tabelle");

            // Finds the entry with ID 130 inside the element named by Tabelle and reads its
            // Position, which is the byte offset of the energy-saving value in the image.
            string sPosition = nodeListData.SelectSingleNode(string.Format("descendant::{0}[ID='130']", nodeTabelle.InnerXml)).SelectSingleNode("./Position").InnerXml;

            int nPosition = Int32.Parse(sPosition);

            // Convert.ToUInt16 throws for values below 0 or above 65535, so parameter 130 must fit
            // in two bytes. GetBytes of a UInt16 yields exactly two bytes in host order.
            UInt16 nEnergySavingMode = System.Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);

            Byte[] abTempArray = BitConverter.GetBytes(nEnergySavingMode);

            // Copies both bytes to the looked-up offset. For example, value 300 on a little-endian
            // host writes 0x2C and then 0x01.
            Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, nPosition, 2);

            // All parameters are encoded last. Any parameter whose DB_ENTRY maps it to the same
            // bytes therefore overwrites the value placed above.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

        }
        #endregion

        #region  unsichtbare Konsistenzeinträge/Globals werden im Parameterabbild nicht überschrieben/Nacharbeit für unsichtbare Konsistenzeinträge/Globals nicht notwendig

        /// <summary>
        /// Builds an image from an older parameter list instead of the live tree. It applies the
        /// same 0xFF fill and zeroed status bytes, then calls
        /// ParameterWerteInAltesReglerabbildKopieren. The SPP table here is keyed by the
        /// communicationItem string.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;
            //im Reglerabbild alle Felder standardmäßig mit ffh füllen
            for (i = 0; i < 4096; i++)
            {
                // The same default fill as ReglerAbbildGenerieren. The status bytes zeroed next
                // must be 0, because the bit-group branches of the copy routine only OR bits in
                // and never clear them.
                Regler.aDatentraegerabbild[i] = 0xff;
            }

            //Byte 1 recent setpoint
            //Byte 2-3 checksum
            //Byte 4 Ende Setzen
            Regler.aDatentraegerabbild[4] = 0x00;
            //Byte 5 WID Unstetigkeit 1
            Regler.aDatentraegerabbild[5] = 0x00;
            //Byte 6 WID Unstetigkeit 2
            Regler.aDatentraegerabbild[6] = 0x00;
            //Byte 7 STAT ADR
            Regler.aDatentraegerabbild[7] = 0x00;
            //Byte 8 STAT COM
            Regler.aDatentraegerabbild[8] = 0x00;
            //Byte 9 STAT 2
            Regler.aDatentraegerabbild[9] = 0x00;
            //Byte 10 STAT 3
            Regler.aDatentraegerabbild[10] = 0x00;
            //Byte 11 STAT 4
            Regler.aDatentraegerabbild[11] = 0x00;
            //Byte 12 STAT 5
            Regler.aDatentraegerabbild[12] = 0x00;
            //Byte 13 STAT 6
            Regler.aDatentraegerabbild[13] = 0x00;
            //Byte 14 STAT 7
            Regler.aDatentraegerabbild[14] = 0x00;
            //Byte 15 STAT 8
            Regler.aDatentraegerabbild[15] = 0x00;
            //Byte 16 STAT 9
            Regler.aDatentraegerabbild[16] = 0x00;
            //Byte 17 STAT 10
            Regler.aDatentraegerabbild[17] = 0x00;
            //Byte 18 STAT 11
            Regler.aDatentraegerabbild[18] = 0x00;
            //Byte 19-21 Erweiterung STAT 2-10
            Regler.aDatentraegerabbild[19] = 0x00;
            Regler.aDatentraegerabbild[20] = 0x00;
            Regler.aDatentraegerabbild[21] = 0x00;
            //Byte 22 STAT 12
            Regler.aDatentraegerabbild[22] = 0x00;
            //Byte 23 STAT 13
            Regler.aDatentraegerabbild[23] = 0x00;
            //Byte 24 STAT 14
            Regler.aDatentraegerabbild[24] = 0x00;
            //Byte 323-328 reserviert
            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;

            // Everything that depends on the parameters, including the status bits, is written by
            // this call.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);



        }


        #endregion

        #region Gemeinsame Routinen zum Auslesen der relevanten Daten aus der Reglersoftware

        /// <summary>
        /// Parameterwerte aus den globalen Daten in einen Baum einlesen
        /// </summary>
        /// <param name="a_data">Baum mit Parametern</param>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            // Decodes each parameter's value from the image into its Value string. nValue holds a
            // protocol number, not a parameter value. It comes from the item's communicationItem
            // or, in Convert mode, from the converted-parameters dictionary keyed by parameter id.
            // Items that have neither are left untouched.
            int nValue = -1;

            // The cast fails for databases of any other type, and that exception is not caught
            // here.
            CBaseDatabase cBaseDatabase = (CBaseDatabase)a_data[0].database;

            //lose geladene .dat Werte konvertieren
            Dictionary<int, string> dictConvertedDatParameters = null;

            //nichts machen falls keine Reglerdaten gelesen wurden
            if (cBaseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // An index of -1 means no controller data was read, so the image holds nothing
                // meaningful and no item is changed.
                return;
            }

            IDictionary<int, IBaseParameter> parameters = cBaseDatabase.versionTableInternal.currentParameterTable.parameters;
            IOperatingMode ioA_Data = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            TTV4Action mode = ioA_Data.getAction();

            if (parameters != null && mode == TTV4Action.Convert)
            {
                // In Convert mode the AppDomain slot "convertParameters" may hold a map from
                // parameter id to a protocol-number string. The as-cast yields null when the slot
                // is empty or holds another type, which turns this fallback off.
                dictConvertedDatParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            // Each item is handled in its own try block. A missing table entry, a malformed
            // subtype or an offset outside the 4096 bytes skips only that item.
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    #region nur für Parameter-Einträge wird das folgende ausgeführt:
                    if (a_data[i] is IBaseParameter)
                    {
                        int spId = (a_data[i] as IBaseParameter).id;



                        //nValue kann ebenfalls für Datenbankeintrag aus Sim/odt/tsc File gefüllt sein
                        nValue = a_data[i] is ITreeItem && (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;

                        //wenn loses TSC file geladen wurde, existiert kein communicationItem
                        if (nValue == -1 && dictConvertedDatParameters != null && dictConvertedDatParameters.ContainsKey(spId) && dictConvertedDatParameters[spId] != null)
                        {
                            // Used only when the item had no communicationItem, so that data
                            // loaded from a loose file still maps to a table entry.
                            nValue = Convert.ToInt32(dictConvertedDatParameters[spId]);
                        }



                        if (nValue != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY dbEntry = new DB_ENTRY();
                            if (nValue != -1)
                            {
                                dbEntry = Utility.GetXMLData(nValue, dbSPPTabelle);
                            }
                            else
                            {
                                dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            }



                            // strType holds the numeric DataType, which selects the decoding
                            // below. A non-numeric value throws and the item is skipped.
                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                            int nSubTypeAnzahlSTR = 0;
                            int nSubTypeBitNummer = 0;
                            int nSubTypeBitPosition = 0;
                            int nSubTypeBit2Nummer = 0;
                            int nBit2Position = 0;
                            double nw = 0;
                            double scaleFactor = 99999;

                            // strSubType means something different for each type. It is a byte
                            // length for Text and ByteArray, a selector for ByteWMZ1ModeOrTariff,
                            // "bit,offset" for ErrMsgCodeFrom2Reg and a bit number otherwise. An
                            // empty subtype leaves all derived values at 0, so a bit type without
                            // one uses mask 0 and reads 0.
                            if (dbEntry.strSubType != "")
                            {
                                //nDatentyp-Fallunterscheidung: DT_STR, DT_HEXSTR, DT_BINBIT, DT_BIT2, ..., während DT_SPP das strSubType-Attribut leer ist
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nSubTypeAnzahlSTR = int.Parse(dbEntry.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nSubTypeBit2Nummer = int.Parse(dbEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            // For "3,200", IndexOf gives 1. The text after the
                                            // comma (200) becomes the offset of the second
                                            // register, and the text before it (3) becomes the bit
                                            // number, giving mask 1 << 3 = 8. The offset is kept
                                            // in scaleFactor and later cast back to int.
                                            nBit2Position = dbEntry.strSubType.IndexOf(',');
                                            scaleFactor = int.Parse(dbEntry.strSubType.Substring(nBit2Position + 1));
                                            nSubTypeBitNummer = int.Parse(dbEntry.strSubType.Substring(0, nBit2Position));
                                            nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                        }
                                        else
                                        {
                                            // Bit numbers 0 to 15 address the two-byte word read
                                            // with ToInt16 below. For example, bit 10 gives mask
                                            // 0x400.
                                            nSubTypeBitNummer = int.Parse(dbEntry.strSubType);
                                            nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                        }
                                    }
                                }
                            }

                            int nValue1;
                            int nValue2;
                            int nXvalue;
                            string strDate;
                            string strValue;
                            System.Text.StringBuilder sbHexResult;


                            switch (nDatentyp)
                            {

                                #region DT_BYTE DT_WORD 
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // One raw byte, reported unsigned in the range 0 to 255.
                                    a_data[i].Value = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                    break;
                                #endregion

                                #region DT_BIT
                                case DataType.BitsInByte:
                                    nValue1 = 0;
                                    // Reads two bytes at nPos so that bit numbers above 7 reach
                                    // the second byte. For example, word 0x0400 with bit 10 gives
                                    // (0x0400 & 0x400) >> 10 = 1. Reading two bytes requires nPos
                                    // + 1 to lie inside the image.
                                    nValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nSubTypeBitPosition) >> nSubTypeBitNummer;
                                    a_data[i].Value = nValue1.ToString();
                                    break;
                                #endregion

                                #region DT_BIT2
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nValue1 = 0;
                                    // The same bit is taken from two registers, the second at the
                                    // offset parsed from the subtype. A clear bit in the second
                                    // register means state 2, whatever the first holds; otherwise
                                    // the first bit gives 0 or 1. So the pair (1,1) reads 1, (0,1)
                                    // reads 0 and (x,0) reads 2, matching the encoding in the copy
                                    // routines.
                                    nValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nSubTypeBitPosition) >> nSubTypeBitNummer;
                                    nValue2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, (int)scaleFactor) & nSubTypeBitPosition) >> nSubTypeBitNummer;

                                    if (nValue2 == 0)
                                    {
                                        nValue1 = 2;
                                    }
                                    a_data[i].Value = nValue1.ToString();
                                    break;
                                #endregion

                                #region DT_BINBIT
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nSubTypeBit2Nummer == 1)
                                    {
                                        // Selector 1 returns the low seven bits (0 to 127). Any
                                        // other selector returns bit 7 unshifted, so that case
                                        // reads 0 or 128. The write routines OR these values back
                                        // unchanged.
                                        a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                                    }
                                    break;
                                #endregion

                                #region DT_WORDHBYTE DT_UWORD
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // An unsigned 16-bit value in host byte order, in the range 0
                                    // to 65535.
                                    nXvalue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    a_data[i].Value = (nXvalue).ToString();
                                    break;
                                #endregion

                                #region DT_WORDSHBYTE
                                case DataType.ByteTemp:
                                    nXvalue = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // A one-byte signed encoding with an offset. Bytes 0 to 234
                                    // map to -30 to 204, and bytes 235 to 255 map to -50 to -30.
                                    // For example, 50 reads 20 and 245 reads -40. The write side
                                    // adds 30 or 285 to reverse this.
                                    if ((0 <= nXvalue) && (nXvalue <= 234))
                                    {
                                        nXvalue = nXvalue - 30;
                                    }
                                    else
                                    {
                                        nXvalue = nXvalue - 285;
                                    }
                                    a_data[i].Value = (nXvalue).ToString();
                                    break;
                                #endregion

                                #region DT_BYTE2COMMA
                                case DataType.ByteRoomRef:
                                    // Half-unit resolution: byte 43 reads as 21.5. ToString uses
                                    // the current culture for the decimal separator.
                                    nw = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    a_data[i].Value = (nw).ToString();
                                    break;
                                #endregion

                                #region DT_DATE
                                case DataType.DayOfYear:
                                    // The high byte holds the month and the low byte the day. For
                                    // example, 0x020E (month 2, day 14) becomes day of year 45
                                    // through SetDayOfYear.
                                    nXvalue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    strDate = "";
                                    SetDayOfYear(nXvalue >> 8 & 0xff, nXvalue & 0xff, ref strDate);
                                    a_data[i].Value = strDate;
                                    break;
                                #endregion

                                #region DT_STR
                                case DataType.Text:
                                    // Decodes a fixed-length ASCII field of nSubTypeAnzahlSTR
                                    // bytes and trims the NUL padding from both ends.
                                    strValue = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nSubTypeAnzahlSTR).Trim('\0');
                                    a_data[i].Value = strValue;
                                    break;
                                #endregion

                                #region DT_HEXSTR
                                case DataType.ByteArray:
                                    // Each byte becomes two uppercase hex digits, high nibble
                                    // first, so the bytes 1A 05 give "1A05".
                                    sbHexResult = new StringBuilder(nSubTypeAnzahlSTR * 2);
                                    for (int j = 0; j < nSubTypeAnzahlSTR; j++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
                                        sbHexResult.Append(HEX_TABLE[b >> 4]);
                                        sbHexResult.Append(HEX_TABLE[b & 0x0F]);
                                    }
                                    a_data[i].Value = sbHexResult.ToString();
                                    break;
                                #endregion

                            }//switch (nDatentyp)
                        }//if (nValue != -1 || a_data[i].communicationItem != null)
                    }
                    #endregion
                }//try
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Nibble-to-character table used by the ByteArray decoders.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Parameterabbild mit den Daten der Parameter überschreiben
        /// </summary>
        /// <param name="a_data">Baum mit Parametern</param>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes every parameter that has a communicationItem into the image; this is the
            // inverse of ParameterWerteAuslesen. paramToBeCopied starts as the current item but
            // can be replaced by a sibling with the same communicationItem, so the written value
            // may come from another tree entry. Duplicate protocol numbers are resolved in tree
            // order, so the result depends on which entry comes first.
            IBaseParameter paramToBeCopied;
            // Row i belongs to aDoppelteSDCEintraegeMitAndererRange[i]. Column 0 becomes 1 once a
            // first occurrence has been seen, and column 1 holds that occurrence's index in
            // a_data. The array is created on each call, so registrations never carry over from
            // one image to the next.
            int[,] aDoppelteSDCEintraegeMitAndererRangeRegistriert = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];//alle aDoppelt-Einträge initial mit 0 initialisieren

            IOperatingMode ioA_Data = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            TTV4Action mode = ioA_Data.getAction();

            //nichts machen falls keine Reglerdaten gelesen wurden
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // Nothing is encoded when no controller data was read, and the image keeps
                // whatever it already holds.
                return;
            }



            for (int nNodePosition = 0; nNodePosition < a_data.Count; nNodePosition++)
            {
                try
                {
                    #region nur für Parameter-Einträge wird das folgende ausgeführt:
                    if (a_data[nNodePosition] is IBaseParameter)
                    {
                        // Items without a communicationItem have no place in the image and are
                        // skipped.
                        if (a_data[nNodePosition].communicationItem != null)
                        {
                            DB_ENTRY dbEntry = new DB_ENTRY();
                            dbEntry = GetXMLData(a_data[nNodePosition], dbSPPTabelle);
                            // int.Parse requires a plain number. A non-numeric communicationItem
                            // throws and the catch below skips the item.
                            int sdcProtokollNr = int.Parse(a_data[nNodePosition].communicationItem);

                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                            int nSubTypeAnzahlSTR = 0;
                            int nSubTypeBitNummer = 0;
                            int nSubTypeBitPosition = 0;
                            int nSubTypeBit2Nummer = 0;
                            int nBit2Position = 0;
                            double ndw = 0;
                            double scaleFactor = 99999;

                            if (dbEntry.strSubType != "")
                            {
                                //nDatentyp-Fallunterscheidung: DT_STR, DT_HEXSTR, DT_BINBIT, DT_BIT2, ..., während DT_SPP das strSubType-Attribut leer ist

                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nSubTypeAnzahlSTR = int.Parse(dbEntry.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nSubTypeBit2Nummer = int.Parse(dbEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {

                                            nBit2Position = dbEntry.strSubType.IndexOf(',');
                                            scaleFactor = int.Parse(dbEntry.strSubType.Substring(nBit2Position + 1));
                                            nSubTypeBitNummer = int.Parse(dbEntry.strSubType.Substring(0, nBit2Position));
                                            nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                        }
                                        else
                                        {
                                            nSubTypeBitNummer = int.Parse(dbEntry.strSubType);
                                            nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                        }
                                    }
                                }
                            }



                            // Stays true unless the item is the first occurrence of a duplicate
                            // protocol number. That first occurrence is not written itself but is
                            // remembered for the second.
                            bool bCopyToAAValue = true;
                            paramToBeCopied = (IBaseParameter)a_data[nNodePosition];

                            // Duplicate handling applies only to items whose flags include
                            // FlagHide or FlagVisible. Other items with a duplicate number are
                            // written directly.
                            if (((a_data[nNodePosition].parameterFlags) & TParameterFlags.FlagHide) == (TParameterFlags.FlagHide) || ((a_data[nNodePosition].parameterFlags) & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                            {
                                for (int i = 0; i < aDoppelteSDCEintraegeMitAndererRange.Length; i++)
                                {
                                    if (sdcProtokollNr == aDoppelteSDCEintraegeMitAndererRange[i])
                                    {
                                        //doppelte communicationItems abfangen
                                        bCopyToAAValue = false;    //für den Moment nicht kopieren
                                        // First occurrence: its position is registered and it is
                                        // not written. The entry is later compared with, and
                                        // possibly updated from, the second occurrence.
                                        if (aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 0] == 0)
                                        {    //also noch nicht registriert
                                            aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 0] = 1;
                                            aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 1] = nNodePosition;        //Merken, so kann auf den Parameter später zugegriffen werden
                                        }
                                        else
                                        {						//also schon registriert
                                            bCopyToAAValue = true;   //hier wird kopiert
                                            // Second occurrence: this entry is written. If both
                                            // entries hold the same intValue, nothing is
                                            // reconciled.
                                            if ((a_data[nNodePosition].intValue == a_data[aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 1]].intValue))
                                            {	//gleicher Wert für beide Einträge, nichts machen	
                                            }
                                            else
                                            {	//unterschiedliche Werte für Einträge	
                                                // When the second entry still holds its default and
                                                // the number is not in
                                                // aDoppelteSDCEintraegeOhneAndererRange, it takes
                                                // over the first entry's value. For example, with
                                                // the first at 5 and the second at its default of 3,
                                                // the second becomes 5. That value is written unless
                                                // the sibling search below picks another entry.
                                                if (a_data[nNodePosition].intValue == System.Convert.ToInt32(a_data[nNodePosition].defaultValue))
                                                {	//fester defaultwert
                                                    if (!(aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcProtokollNr)))
                                                        a_data[nNodePosition].intValue = a_data[aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 1]].intValue;		//merken, falls ungleich
                                                }
                                                else
                                                {  //variabler Defaultwert	
                                                    // When the second entry differs from its default and
                                                    // the number is in
                                                    // aDoppelteSDCEintraegeOhneAndererRange, its Value
                                                    // is pushed back to the first entry. This happens
                                                    // only if the first entry is not marked visible.
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcProtokollNr))
                                                    {	//Wert vom ersten Eintrag kopieren und danach wird das, was gerade bearbeitet wurde überschrieben
                                                        if (!(((a_data[aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 1]].parameterFlags) & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                                            a_data[aDoppelteSDCEintraegeMitAndererRangeRegistriert[i, 1]].Value = a_data[nNodePosition].Value;
                                                    }

                                                }

                                            }

                                        }
                                    }
                                }

                            }
                            // nValue is reset for each item. In the Byte case it is the value
                            // written after an overflow that gets no special handling, so such an
                            // item stores 0.
                            byte nValue = 0;
                            if (bCopyToAAValue)
                            {
                                // For any shared protocol number, a differing sibling can replace
                                // the source value. If more than one parameter has the same
                                // communicationItem and some have a Value that differs from the
                                // current one, the first of those carrying any flag besides
                                // FlagHide becomes paramToBeCopied.
                                if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(sdcProtokollNr) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcProtokollNr))
                                {
                                    //alle Parameter mit demselben communicationItem suchen
                                    var paramsGleichesCommItem = a_data.Where(c => c is IBaseParameter && c.communicationItem == paramToBeCopied.communicationItem);
                                    if (paramsGleichesCommItem.Count() > 1)
                                    {
                                        //davon die Parameter mit abweichendem Wert
                                        var paramsAndererWert = paramsGleichesCommItem.Where(x => x.Value != paramToBeCopied.Value);
                                        int nAnzahlAndererWert = paramsAndererWert.Count();
                                        if (nAnzahlAndererWert > 0)
                                        {
                                            var paramsMitFlags = paramsAndererWert.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                            try
                                            {
                                                // First throws when no such sibling exists. The
                                                // empty catch then keeps the current item as the
                                                // source.
                                                paramToBeCopied = (IBaseParameter)paramsMitFlags.First();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }

                                switch (nDatentyp)
                                {


                                    #region DT_BYTE DT_WORD
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        {
                                            try
                                            {
                                                // Convert.ToByte throws OverflowException outside 0
                                                // to 255, which leads to the handler below.
                                                nValue = System.Convert.ToByte(paramToBeCopied.intValue);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = nValue;
                                            }
                                            catch (OverflowException)
                                            {
                                                // Only parameter id 6 in LoadFile mode splits an
                                                // oversized value: the low byte goes to the image
                                                // and the higher bits to the parameter with id 8.
                                                // Every other overflow, including negative values,
                                                // leaves nValue at 0, so 0 is written at nPos.
                                                if (mode == TTV4Action.LoadFile && paramToBeCopied.id == 6)
                                                {
                                                    // throws this exception, if value exceeds byte max           
                                                    if (paramToBeCopied.intValue > 255)
                                                    {
                                                        int highOrderBits = 0;
                                                        // Values from 4096 upward keep bits 12 and above,
                                                        // and values from 256 to 4095 keep bits 8 and above.
                                                        // For example, 300 writes 0x2C and stores 1 in id 8.
                                                        // 5000 (0x1388) writes 0x88 and stores 1, because
                                                        // 0x1388 & ~0xFFF is 0x1000.
                                                        if (paramToBeCopied.intValue >= 4096)
                                                        {
                                                            nValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                            highOrderBits = (paramToBeCopied.intValue & -0x1000) >> 12;
                                                        }
                                                        else
                                                        {
                                                            nValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                            highOrderBits = (paramToBeCopied.intValue & -0x100) >> 8;
                                                        }

                                                        // die höherwertigen Bits werden im Parameter mit der id 8 abgelegt
                                                        var paramsId8 = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                                        // Only the first parameter with id 8 receives the
                                                        // high bits. If there is none, the high bits are
                                                        // dropped.
                                                        if (paramsId8.Count() > 0)
                                                        {
                                                            paramsId8.First().intValue = highOrderBits;// use intValue to avoid getter/setter validation 
                                                        }
                                                    }
                                                }
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = nValue;
                                            }

                                            break;
                                        }
                                    #endregion

                                    #region DT_BIT
                                    case DataType.BitsInByte:
                                        {
                                            // Bit numbers 8 to 15 need the two-byte word. It is
                                            // assembled little-endian, the target bit is cleared,
                                            // the new value is shifted in and both bytes are
                                            // stored back. For example, setting bit 10 to 1 turns
                                            // word 0x0000 into 0x0400, so byte nPos+1 becomes
                                            // 0x04. The value must be 0 or 1, because it is
                                            // shifted without masking.
                                            if (nSubTypeBitNummer > 7)
                                            {
                                                int nSpeicher = 0;
                                                nValue = Convert.ToByte(paramToBeCopied.intValue);
                                                nSpeicher = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                nSpeicher = nSpeicher + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                                nSpeicher &= ~(nSubTypeBitPosition);
                                                nSpeicher = nSpeicher | (nValue << nSubTypeBitNummer);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nSpeicher);
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nSpeicher >> 8);
                                            }
                                            else
                                            {
                                                // Clearing the bit before ORing lets a 0 overwrite a
                                                // previous 1, while the other bits in the byte are
                                                // kept.
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nSubTypeBitPosition));
                                                nValue = Convert.ToByte(paramToBeCopied.intValue);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nValue << nSubTypeBitNummer));
                                            }
                                            break;
                                        }
                                    #endregion

                                    #region DT_BIT2
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        {
                                            byte nValue1 = 0;
                                            byte nValue2 = 0;

                                            // Maps the three states to a bit pair (first register,
                                            // second register): 2 → (0,0), 1 → (1,1), 0 → (0,1).
                                            // Any other value up to 255 leaves both bits at 0, the
                                            // same as state 2. Values above 255 make
                                            // Convert.ToByte throw, and the item is skipped.
                                            if ((Convert.ToByte(paramToBeCopied.intValue) == 2))
                                            {
                                                nValue1 = 0;
                                                nValue2 = 0;
                                            }
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                            {
                                                nValue1 = 1;
                                                nValue2 = 1;
                                            }
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                            {
                                                nValue1 = 0;
                                                nValue2 = 1;
                                            }

                                            // The same clear-then-set sequence as BitsInByte,
                                            // carried out at nPos and at the second offset taken
                                            // from the subtype. Both locations use the same bit
                                            // number.
                                            if (nSubTypeBitNummer > 7)
                                            {
                                                int nSpeicher = 0;
                                                int nSpeicher2 = 0;
                                                nSpeicher = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                nSpeicher = nSpeicher + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                                nSpeicher2 = Regler.aDatentraegerabbild[(int)scaleFactor];
                                                nSpeicher2 = nSpeicher2 + (Regler.aDatentraegerabbild[(int)scaleFactor + 1] << 8);
                                                nSpeicher &= ~(nSubTypeBitPosition);
                                                nSpeicher2 &= ~(nSubTypeBitPosition);
                                                nSpeicher = nSpeicher | (nValue1 << nSubTypeBitNummer);
                                                nSpeicher2 = nSpeicher2 | (nValue2 << nSubTypeBitNummer);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nSpeicher);
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nSpeicher >> 8);
                                                Regler.aDatentraegerabbild[(int)scaleFactor] = (byte)(nSpeicher2);
                                                Regler.aDatentraegerabbild[(int)scaleFactor + 1] = (byte)(nSpeicher2 >> 8);
                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nSubTypeBitPosition));
                                                Regler.aDatentraegerabbild[(int)scaleFactor] = (byte)(Regler.aDatentraegerabbild[(int)scaleFactor] & ~(nSubTypeBitPosition));
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nValue1 << nSubTypeBitNummer));
                                                Regler.aDatentraegerabbild[(int)scaleFactor] = (byte)(Regler.aDatentraegerabbild[(int)scaleFactor] | (nValue2 << nSubTypeBitNummer));
                                            }
                                            break;
                                        }
                                    #endregion

                                    #region "DT_BINBIT"
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        {


                                            // Selector 1 keeps bit 7, clears the low seven bits
                                            // and ORs the value into them. Any other selector
                                            // keeps the low seven bits, clears bit 7 and ORs in
                                            // the value, which is expected to be 0 or 128. Each
                                            // branch clears its own field first, so an old value
                                            // does not linger.
                                            if (nSubTypeBit2Nummer == 1)
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(paramToBeCopied.intValue)));
                                            }

                                            break;
                                        }
                                    #endregion

                                    #region DT_WORDHBYTE DT_UWORD

                                    case DataType.Int16IntelMDBReg:
                                    case DataType.Int16Intel:
                                        {
                                            // Convert.ToUInt16 throws for negative values or
                                            // values above 65535, and the item is skipped.
                                            // GetBytes of the int gives four bytes; the two copied
                                            // here are the low word on a little-endian host.
                                            int nValue1 = Convert.ToUInt16(paramToBeCopied.intValue);
                                            byte[] abTempArray = BitConverter.GetBytes(nValue1);
                                            Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                            break;
                                        }
                                    #endregion

                                    #region DT_WORDSHBYTE
                                    case DataType.ByteTemp:
                                        {

                                            int nValue3 = Convert.ToInt16(paramToBeCopied.intValue);
                                            int nValue1;

                                            // The inverse of the ByteTemp read. Values from -30 to
                                            // 204 are stored as value + 30 (20 → 50), and other
                                            // values as value + 285 (-40 → 245). A result outside
                                            // 0 to 255, for example 205 → 490, makes
                                            // Convert.ToByte throw, and the item is skipped.
                                            if ((-30 <= nValue3) && (nValue3 <= 204))
                                            {
                                                nValue1 = nValue3 + 30;
                                            }
                                            else
                                            {
                                                nValue1 = nValue3 + 285;
                                            }

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue1);
                                            break;
                                        }
                                    #endregion

                                    #region DT_BYTE2COMMA
                                    case DataType.ByteRoomRef:
                                        {
                                            ndw = paramToBeCopied.doubleValue;
                                            // Doubles the value and truncates toward zero, so 21.5
                                            // stores 43 and 21.7 also stores 43.
                                            int nValue1 = (int)(ndw * 2);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue1);
                                            break;
                                        }
                                    #endregion

                                    #region DT_DATE
                                    case DataType.DayOfYear:
                                        {
                                            // GetDate turns a day-of-year string such as "45" into
                                            // (2 << 8) + 14 = 526. The two low bytes of that int
                                            // hold the day, then the month.
                                            int nValue1 = GetDate(paramToBeCopied.Value);
                                            byte[] abTempArray = BitConverter.GetBytes(nValue1);
                                            Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                            break;
                                        }
                                    #endregion

                                    #region DT_STR
                                    case DataType.Text:
                                        {
                                            // Copies exactly nSubTypeAnzahlSTR bytes: shorter text
                                            // is padded with 0 and longer text is cut. For
                                            // example, "AB" in a four-byte field gives 41 42 00
                                            // 00. ASCII encoding turns characters outside ASCII
                                            // into '?'.
                                            byte[] abStrTemp = Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                            for (int i = 0; i < nSubTypeAnzahlSTR; ++i)
                                                Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < abStrTemp.Length) ? abStrTemp[i] : (byte)0;

                                            break;
                                        }
                                    #endregion

                                    #region DT_HEXSTR
                                    case DataType.ByteArray:
                                        {
                                            int length = paramToBeCopied.Value.Length;
                                            string strDef = paramToBeCopied.Value;
                                            // Pads the hex string on the right with '0' to two
                                            // characters per byte, then parses each pair. For
                                            // example, "1A" in a three-byte field becomes "1A0000"
                                            // → 1A 00 00. Characters beyond the field are ignored.
                                            // A non-hex pair throws and leaves the bytes already
                                            // written in place.
                                            for (int i = length; i < nSubTypeAnzahlSTR * 2; ++i) strDef += "0";
                                            for (int i = 0; i < nSubTypeAnzahlSTR; ++i)
                                                Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strDef.Substring(i * 2, 2), 16);

                                            break;
                                        }
                                    #endregion

                                }//switch (nDatentyp)
                            }//if (bCopyToAAValue)
                        }//if (a_data[nNodePosition].communicationItem != null)
                    }//if (a_data[nNodePosition] is IBaseParameter)
                    #endregion
                }//try
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Test für Inkonsistenzen im alten Reg-File
        /// </summary>
        /// <param name="a_data">Baum mit Parametern</param>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Writes an older parameter list into the image in two passes. The first pass writes
            // the status bits and every entry whose record allows offline reading or writing, and
            // it collects the entries named in liEditierteWerteLautDatei. The second pass rewrites
            // those edited entries that have offline-writable records, following '&' references to
            // another entry's communicationItem. Values come from the current parameter table by
            // Id, never from the old entries themselves.
            List<ParameterEntry> liKonstanteInkonsistente = new List<ParameterEntry>();
            List<ParameterEntry> liKonstanteMitEditWert = new List<ParameterEntry>();
            List<String> liAblaufvariablen_flagvariable_Konsistent;

            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {

                    // The edit value is looked up by the old entry's numeric Id. A missing Id
                    // throws, and the entry is skipped.
                    string strEditValue = a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)].Value;
                    string strEditValueOriginal = strEditValue;
                    if (strEditValue.Contains("."))
                    {
                        // Decimal values are reduced to integers for the integer encodings:
                        // "12.999" rounds up to "13" and "12.5" is truncated to "12". The
                        // unreduced string is kept for ByteRoomRef and Text, which need the
                        // fraction or the exact text.
                        if (strEditValue.Contains(".999"))
                        {//Wert auf die nächste ganze Zahl aufrunden
                            strEditValue = (int.Parse(strEditValue.Substring(0, strEditValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strEditValue = strEditValue.Substring(0, strEditValue.IndexOf("."));
                        }
                    }
                    int indexParam = int.Parse(Olda_data[i].Id);
                    // Ids in lisInKonsistenteFlagVar are skipped entirely.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {//nichts machen
                    }
                    else if (indexParam > 300 && indexParam < 324)//Ereignisflag_bits
                    {
                        // Ids 301 to 323 are event-flag bits packed from byte 4 onward. Id 305
                        // gives linear index 5, so byte 4 + 5 / 8 = 4 and bit 5; Id 317 gives byte
                        // 6, bit 1. Because the range starts at 1, these Ids never set bit 0 of
                        // byte 4.
                        int linearIndex = indexParam - 300;
                        int indexUpdateReg = 4 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        // Bits are only ORed in, which relies on the status bytes having been
                        // zeroed. The value must be 0 or 1, because a 2 would set the next bit.
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 400 && indexParam < 424) //Schaltausgang_bits
                    {
                        // The remaining bit groups follow the same scheme, each with its own base
                        // Id and start byte and each covering three bytes: 401–423 from byte 7,
                        // 601–623 from byte 10, 701–723 from byte 13, 801–823 from byte 16,
                        // 901–923 from byte 19 and 1001–1023 from byte 22.
                        int linearIndex = indexParam - 400;
                        int indexUpdateReg = 7 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 600 && indexParam < 624) //Limitstatus1_bits
                    {
                        int linearIndex = indexParam - 600;
                        int indexUpdateReg = 10 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 700 && indexParam < 724) //Limitstatus2_bits
                    {
                        int linearIndex = indexParam - 700;
                        int indexUpdateReg = 13 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 800 && indexParam < 824) //Regeleinr_Fehler_bits
                    {
                        int linearIndex = indexParam - 800;
                        int indexUpdateReg = 16 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 900 && indexParam < 924) //Controloutput_Stati_bits
                    {
                        int linearIndex = indexParam - 900;
                        int indexUpdateReg = 19 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 1000 && indexParam < 1024) //Handbetriebsflag_bits
                    {
                        int linearIndex = indexParam - 1000;
                        int indexUpdateReg = 22 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else if (indexParam > 2412 && indexParam < 2436) //weitere Handbetriebsflag_bits
                    {
                        int linearIndex = indexParam - 2412;
                        // Ids 2413 to 2435 map to bytes 323 to 325, inside the reserved block that
                        // the image builders zero.
                        int indexUpdateReg = 323 + linearIndex / 8;
                        int indexBitNumber = linearIndex % 8;
                        Regler.aDatentraegerabbild[indexUpdateReg] |= (byte)((int.Parse(strEditValue)) << indexBitNumber);
                    }
                    else
                    {
                        // Entries edited according to the file are queued for the second pass,
                        // whether or not they are also written here.
                        if (liEditierteWerteLautDatei.Contains(indexParam.ToString()))
                        {
                            liKonstanteMitEditWert.Add(Olda_data[i]);
                        }
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            string spp_key = (Olda_data[i].communicationItem);
                            DB_ENTRY dbEntry = dbSPPTabelle[spp_key];
                            // Entries whose record allows offline read or write are written now.
                            // The second pass later rewrites the edited ones only if offline write
                            // is set.
                            if (dbEntry.bOfflineWrite == true || dbEntry.bOfflineRead == true)
                            {
                                string sdcProtokollNr = Olda_data[i].communicationItem;
                                DB_ENTRY dbEntry_SDCEintrag = dbSPPTabelle[sdcProtokollNr];
                                DataType nDatentyp = (DataType)int.Parse(dbEntry_SDCEintrag.strType);
                                // ByteRoomRef and Text receive the unreduced string, so "21.5"
                                // stays 21.5 and text keeps its dots.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strEditValueOriginal : strEditValue, dbEntry_SDCEintrag, Regler, Olda_data[i]);
                            }
                        }
                        else
                        {
                            // Entries with no record for their communicationItem are collected
                            // here, and nothing is written for them.
                            liKonstanteInkonsistente.Add(Olda_data[i]);
                        }


                    }
                }//try
                catch (Exception)
                {
                }
            }

            // Builds "&10", "&11" and so on. Entries whose communicationItem equals one of these
            // are not rewritten in the second pass.
            liAblaufvariablen_flagvariable_Konsistent = new List<string>();
            for (int j = 0; j < lisKonsistenteFlagVar.Count; j++)
            {
                liAblaufvariablen_flagvariable_Konsistent.Add(String.Format("&{0}", lisKonsistenteFlagVar[j]));//die Ablaufvariable und flagvariable hat ein &-Zeichen
            }
            for (int j = 0; j < liKonstanteMitEditWert.Count; j++)
            {//alle Parametereinträge mit Editwert
                try
                {
                // Second pass: the value is recomputed from the current table with the same
                // rounding as above. The edited value is written last, so it overrides anything
                // the first pass stored at the same position.
                if (!liAblaufvariablen_flagvariable_Konsistent.Contains(liKonstanteMitEditWert[j].communicationItem))//wir lassen Ablaufvariablen-Einträge und flagvariablenEinträge links liegen
                {
                    string strEditValue = a_data[0].database.currentParameterTable.parameters[int.Parse(liKonstanteMitEditWert[j].Id)].Value;
                    string strEditValueOriginal = strEditValue;
                    if (strEditValue.Contains("."))
                    {
                        if (strEditValue.Contains(".999"))
                        {//Wert auf die nächste ganze Zahl aufrunden
                            strEditValue = (int.Parse(strEditValue.Substring(0, strEditValue.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strEditValue = strEditValue.Substring(0, strEditValue.IndexOf("."));
                        }
                    }
                    string updateValue = strEditValue;
                    // When the communicationItem is itself a table key, the entry is written
                    // directly if offline write is allowed.
                    if (dbSPPTabelle.ContainsKey(liKonstanteMitEditWert[j].communicationItem))
                    {
                        string spp_key = (liKonstanteMitEditWert[j].communicationItem);
                        DB_ENTRY dbEntry = dbSPPTabelle[spp_key];
                        if (dbEntry.bOfflineWrite == true)
                        {
                            string sdcProtokollNr = liKonstanteMitEditWert[j].communicationItem;
                            DB_ENTRY dbEntry_SDCEintrag = dbSPPTabelle[sdcProtokollNr];
                            DataType nDatentyp = (DataType)int.Parse(dbEntry_SDCEintrag.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strEditValueOriginal : updateValue, dbEntry_SDCEintrag, Regler, liKonstanteMitEditWert[j]);
                        }
                    }
                    else//update value from data table with with communicationItem which is the id of the sibling with communication item
                    {
                        // Otherwise the item is read as a reference. "&57" becomes "57", the entry
                        // with Id 57 is found, and that entry's communicationItem selects the
                        // record used to write this entry's value. The search stops at the first
                        // match.
                        string communicationItemOriginal = liKonstanteMitEditWert[j].communicationItem.Replace("&", "");
                        for (int i = 0; i < Olda_data.Count; i++)
                        {
                            if (Olda_data[i].Id == communicationItemOriginal)
                            {
                                string communicationItemDefault = Olda_data[i].communicationItem;
                                //now write the value of the default to the regler image
                                if (dbSPPTabelle.ContainsKey(communicationItemDefault))
                                {

                                    DB_ENTRY dbEntry = dbSPPTabelle[communicationItemDefault];
                                    if (dbEntry.bOfflineWrite == true)
                                    {
                                        DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strEditValueOriginal : updateValue, dbEntry, Regler, liKonstanteMitEditWert[j]);

                                    }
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
        /// Encodes one string value into the image according to its type. It follows the copy
        /// routines but parses from text. The bit number and field length come straight from
        /// strSubType, and ErrMsgCodeFrom2Reg is not written. Failures propagate to the caller's
        /// try block.
        /// </summary>
        static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {

            byte aValue = 0;
            int nValue1;
            byte[] abTempArray;
            int nSubTypeAnzahlSTR;
            int sValueLength;
            string strDef;
            double ndefdoub;
            switch (nDatentyp)
            {

                #region DT_BYTE DT_WORD
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    {
                        // Any letter from a to f switches to hex parsing: "a0" stores 160, while
                        // "98" is parsed as decimal 98, not 0x98. Values above 255 throw
                        // OverflowException.
                        if (!(sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) == -1))
                        {
                            //im hexadezimalen System sind a.b.c.d.e.f drin: z.B. Olda_data.value = a0
                            aValue = System.Convert.ToByte(sValue, 16);
                        }
                        else
                        {
                            //im hexadezimalen System sind a.b.c.d.e.f NICHT drin: z.B. Olda_data.value = 98
                            aValue = System.Convert.ToByte(sValue);
                        }
                        Regler.aDatentraegerabbild[dbEntry.nPos] = aValue;
                        break;
                    }
                #endregion

                #region DT_BIT
                case DataType.BitsInByte:
                    {
                        // The subtype must be a plain bit number here. An empty strSubType makes
                        // int.Parse throw.
                        int nSubTypeBitNummer = int.Parse(dbEntry.strSubType);
                        int nSubTypeBitPosition = 1 << nSubTypeBitNummer;

                        // Bit numbers 8 to 15 update the little-endian word at nPos and nPos+1, as
                        // in the tree-based copy routines.
                        if (nSubTypeBitNummer > 7)
                        {
                            int nSpeicher = 0;
                            aValue = System.Convert.ToByte(sValue);
                            nSpeicher = Regler.aDatentraegerabbild[dbEntry.nPos];
                            nSpeicher = nSpeicher + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                            nSpeicher &= ~(nSubTypeBitPosition);
                            nSpeicher = nSpeicher | ((aValue << nSubTypeBitNummer));
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nSpeicher);
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nSpeicher >> 8);
                        }
                        else
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nSubTypeBitPosition));
                            aValue = System.Convert.ToByte(sValue);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ((aValue << nSubTypeBitNummer)));
                        }
                        break;
                    }
                #endregion

                #region DT_BINBIT

                case DataType.ByteWMZ1ModeOrTariff:
                    {

                        // The field is chosen by the entry Id, not the subtype. Id "832" writes
                        // the low seven bits and keeps bit 7; Id "856" writes bit 7 and keeps the
                        // low seven bits. Any other Id changes nothing.
                        if (Olda_data.Id == "832")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (System.Convert.ToByte(sValue)));
                        }
                        if (Olda_data.Id == "856")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (System.Convert.ToByte(sValue)));
                        }
                        break;
                    }
                #endregion

                #region DT_WORDHBYTE DT_UWORD
                case DataType.Int16IntelMDBReg:
                case DataType.Int16Intel:
                    {
                        // Parses the text to an unsigned 16-bit value; negative values or values
                        // above 65535 throw. The two low-order bytes are copied as in the other
                        // word cases.
                        nValue1 = System.Convert.ToUInt16(sValue);
                        abTempArray = BitConverter.GetBytes(nValue1);
                        Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                #endregion

                #region DT_WORDSHBYTE
                case DataType.ByteTemp:
                    {

                        // Uses the same offset scheme as the ByteTemp copy: "-40" stores 245 and
                        // "20" stores 50.
                        int nValueX = System.Convert.ToInt16(sValue);

                        if ((-30 <= nValueX) && (nValueX <= 204))
                        {
                            nValue1 = nValueX + 30;
                        }
                        else
                        {
                            nValue1 = nValueX + 285;
                        }
                        Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(nValue1);
                        break;
                    }
                #endregion

                #region DT_BYTE2COMMA
                case DataType.ByteRoomRef:
                    {
                        // Parsed with the invariant culture, so the decimal separator must be a
                        // dot: "21.5" stores 43.
                        ndefdoub = System.Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                        nValue1 = (int)(ndefdoub * 2);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(nValue1);
                        break;
                    }
                #endregion

                #region DT_DATE
                case DataType.DayOfYear:
                    {
                        nValue1 = GetDate(sValue);
                        abTempArray = BitConverter.GetBytes(nValue1);
                        Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                #endregion

                #region DT_STR
                case DataType.Text:
                    {
                        // The field length comes from strSubType. The text is padded with zeros or
                        // cut to that many bytes.
                        nSubTypeAnzahlSTR = int.Parse(dbEntry.strSubType);
                        byte[] abStrTemp = Encoding.ASCII.GetBytes(sValue);
                        for (int i = 0; i < nSubTypeAnzahlSTR; ++i)
                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < abStrTemp.Length) ? abStrTemp[i] : (byte)0;

                        break;
                    }
                #endregion

                #region DT_HEXSTR
                case DataType.ByteArray:
                    {
                        nSubTypeAnzahlSTR = int.Parse(dbEntry.strSubType);
                        sValueLength = sValue.Length;
                        strDef = sValue;
                        // Right-pads with '0' to two hex digits per byte, then parses each pair;
                        // text beyond the field is ignored.
                        for (int i = sValueLength; i < nSubTypeAnzahlSTR * 2; ++i) strDef += "0";
                        for (int i = 0; i < nSubTypeAnzahlSTR; ++i)
                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strDef.Substring(i * 2, 2), 16);

                        break;
                    }
                #endregion

                #region DT_BIT2
                // Two-register states are not encoded from the old list, so those bytes keep
                // whatever the image holds.
                case DataType.ErrMsgCodeFrom2Reg:
                    {
                        // wird im alten Reglerabbild nicht geschrieben
                        break;
                    }
                #endregion

            }//switch (nDatentyp)
        }
        #endregion



        #region Gemeinsame Routinen zum Schreiben eines einzelnen Parameters in das Reglerabbild

        /// <summary>
        /// Einzelnen Parameterwert in das Reglerabbild kopieren
        /// </summary>
        /// <param name="a_data">Parameter</param>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes one tree item into the image with the same per-type rules as
            // ParameterWerteInReglerabbildKopieren. It does no duplicate resolution, no sibling
            // substitution and no byte-overflow split: a Byte value above 255 throws, is
            // swallowed, and leaves the image unchanged. Unlike the bulk routine, it does not
            // check whether controller data was read.
            try
            {
                #region nur für Parameter-Einträge wird das folgende ausgeführt:
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY dbEntry = new DB_ENTRY();
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);
                    int sdcProtokollNr = int.Parse(a_data.communicationItem);

                    // Nothing in this method clears the flag, so the switch always runs.
                    bool bCopyToAAValue = true;

                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                    int nSubTypeAnzahlSTR = 0;
                    int nSubTypeBitNummer = 0;
                    int nSubTypeBitPosition = 0;
                    int nSubTypeBit2Nummer = 0;
                    int nBit2Position = 0;
                    double ndw = 0;
                    double scaleFactor = 99999;
                    if (dbEntry.strSubType != "")
                    {
                        //nDatentyp-Fallunterscheidung: DT_STR, DT_HEXSTR, DT_BINBIT, DT_BIT2, ..., während DT_SPP das strSubType-Attribut leer ist
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                        {
                            nSubTypeAnzahlSTR = int.Parse(dbEntry.strSubType);
                        }
                        else
                        {
                            if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nSubTypeBit2Nummer = int.Parse(dbEntry.strSubType);
                            }
                            else
                            {
                                if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {

                                    nBit2Position = dbEntry.strSubType.IndexOf(',');
                                    scaleFactor = int.Parse(dbEntry.strSubType.Substring(nBit2Position + 1));
                                    nSubTypeBitNummer = int.Parse(dbEntry.strSubType.Substring(0, nBit2Position));
                                    nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                }
                                else
                                {
                                    nSubTypeBitNummer = int.Parse(dbEntry.strSubType);
                                    nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                }
                            }
                        }
                    }

                    byte nValue = 0;
                    if (bCopyToAAValue)
                    {
                        switch (nDatentyp)
                        {

                            #region DT_BYTE DT_WORD
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    nValue = System.Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = nValue;
                                    break;
                                }
                            #endregion

                            #region DT_BIT
                            case DataType.BitsInByte:
                                {
                                    if (nSubTypeBitNummer > 7)
                                    {
                                        int nSpeicher = 0;
                                        nValue = Convert.ToByte(a_data.intValue);
                                        nSpeicher = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        nSpeicher = nSpeicher + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                        nSpeicher &= ~(nSubTypeBitPosition);
                                        nSpeicher = nSpeicher | ((nValue << nSubTypeBitNummer));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nSpeicher);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nSpeicher >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nSubTypeBitPosition));
                                        nValue = System.Convert.ToByte(a_data.intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ((nValue << nSubTypeBitNummer)));
                                    }
                                    break;
                                }
                            #endregion

                            #region DT_BIT2
                            case DataType.ErrMsgCodeFrom2Reg:
                                {

                                    byte nValue1 = 0;
                                    byte nValue2 = 0;

                                    if ((System.Convert.ToByte(a_data.intValue) == 2))
                                    {
                                        nValue1 = 0;
                                        nValue2 = 0;
                                    }
                                    if (System.Convert.ToByte(a_data.intValue) == 1)
                                    {
                                        nValue1 = 1;
                                        nValue2 = 1;
                                    }
                                    if (System.Convert.ToByte(a_data.intValue) == 0)
                                    {
                                        nValue1 = 0;
                                        nValue2 = 1;
                                    }

                                    if (nSubTypeBitNummer > 7)
                                    {
                                        int nSpeicher = 0;
                                        int nSpeicher2 = 0;
                                        nSpeicher = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        nSpeicher = nSpeicher + (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                                        nSpeicher2 = Regler.aDatentraegerabbild[(int)scaleFactor];
                                        nSpeicher2 = nSpeicher2 + (Regler.aDatentraegerabbild[(int)scaleFactor + 1] << 8);
                                        nSpeicher &= ~(nSubTypeBitPosition);
                                        nSpeicher2 &= ~(nSubTypeBitPosition);
                                        nSpeicher = nSpeicher | ((nValue1 << nSubTypeBitNummer));
                                        nSpeicher2 = nSpeicher2 | ((nValue2 << nSubTypeBitNummer));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nSpeicher);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nSpeicher >> 8);
                                        Regler.aDatentraegerabbild[(int)scaleFactor] = (byte)(nSpeicher2);
                                        Regler.aDatentraegerabbild[(int)scaleFactor + 1] = (byte)(nSpeicher2 >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~(nSubTypeBitPosition));
                                        Regler.aDatentraegerabbild[(int)scaleFactor] = (byte)(Regler.aDatentraegerabbild[(int)scaleFactor] & ~(nSubTypeBitPosition));
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ((nValue1 << nSubTypeBitNummer)));
                                        Regler.aDatentraegerabbild[(int)scaleFactor] = (byte)(Regler.aDatentraegerabbild[(int)scaleFactor] | ((nValue2 << nSubTypeBitNummer)));
                                    }
                                    break;
                                }
                            #endregion

                            #region DT_BINBIT

                            case DataType.ByteWMZ1ModeOrTariff:
                                {

                                    if (nSubTypeBit2Nummer == 1)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(a_data.intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(a_data.intValue));
                                    }
                                    break;

                                }
                            #endregion

                            #region DT_WORDHBYTE DT_UWORD
                            case DataType.Int16IntelMDBReg:
                            case DataType.Int16Intel:
                                {
                                    int nValue1 = Convert.ToUInt16(a_data.intValue);
                                    byte[] abTempArray = BitConverter.GetBytes(nValue1);
                                    Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                }
                            #endregion

                            #region DT_WORDSHBYTE

                            case DataType.ByteTemp:
                                {

                                    int nValue1 = Convert.ToInt16(a_data.intValue);
                                    if ((-30 <= nValue1) && (nValue1 <= 204))
                                    {
                                        nValue1 = nValue1 + 30;
                                    }
                                    else
                                    {
                                        nValue1 = nValue1 + 285;
                                    }
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(nValue1);
                                    break;

                                }
                            #endregion

                            #region DT_BYTE2COMMA
                            case DataType.ByteRoomRef:
                                {

                                    ndw = a_data.doubleValue;
                                    int nValue1 = (int)(ndw * 2);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue1);
                                    break;

                                }
                            #endregion

                            #region DT_DATE
                            case DataType.DayOfYear:
                                {
                                    int nValue1 = GetDate(a_data.Value);
                                    byte[] abTempArray = BitConverter.GetBytes(nValue1);
                                    Array.Copy(abTempArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;
                                }
                            #endregion

                            #region DT_STR
                            case DataType.Text:
                                {
                                    byte[] abStrTemp = Encoding.ASCII.GetBytes(a_data.Value);
                                    for (int i = 0; i < nSubTypeAnzahlSTR; ++i)
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < abStrTemp.Length) ? abStrTemp[i] : (byte)0;

                                    break;
                                }
                            #endregion

                            #region DT_HEXSTR
                            case DataType.ByteArray:
                                {
                                    int length = a_data.Value.Length;
                                    string strDef = a_data.Value;
                                    for (int i = length; i < nSubTypeAnzahlSTR * 2; ++i) strDef += "0";
                                    for (int i = 0; i < nSubTypeAnzahlSTR; ++i)
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strDef.Substring(i * 2, 2), 16);

                                    break;
                                }
                            #endregion

                        }//switch (nDatentyp)
                    }//if (bCopyToAAValue)
                }//if (a_data.communicationItem != null)
                #endregion
            }// try
            catch (Exception)
            {
            }
        }

        #endregion

        #region Funktionen zum Auslesen aus der Datenbank
        /// <summary>
        /// Liefert den Datenbankeintrag für einen StructModuleTreeIten
        /// </summary>
        /// <param name="stTreeItem">TreeItem, dessen Propertys genutzt werden.</param>
        /// <returns>den entsprechende Eintrag</returns>
        static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Parses the item's communicationItem as the protocol number and returns its table
            // record. A missing key throws KeyNotFoundException, which every caller catches for
            // each item.
            DB_ENTRY dbEntry = new DB_ENTRY();
            int sdcProtokollNr = Convert.ToInt32(stTreeItem.communicationItem);

            dbEntry = dbSPPTabelle[sdcProtokollNr];
            return dbEntry;
        }

        #endregion

        #region Nachfolgend folgen gesonderte Helderoutinen für Bytedarstellung von Datum

        /// <summary>
        /// Converts a month and day into a day-of-year string, passed back through strDatex; the
        /// return value is always 0. Month lengths use the current year, so month 3, day 1 gives 61
        /// in a leap year and 60 otherwise. Month 0 or 1 adds no preceding months.
        /// </summary>
        static int SetDayOfYear(int nMonth, int nDay, ref String strDatex)
        {
            int nCount;
            int nDaysInMonth;

            nDaysInMonth = 0;
            for (nCount = 1; nCount < nMonth; ++nCount) nDaysInMonth += DateTime.DaysInMonth(DateTime.Now.Year, nCount);
            nDaysInMonth += nDay;
            strDatex = nDaysInMonth.ToString();
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// The inverse of SetDayOfYear. It walks the months of the current year until the running
        /// total reaches the day number, then packs (month &lt;&lt; 8) + day. For example, "45"
        /// gives month 2, day 14, result 526, and "0" gives month 1, day 0. A number past the
        /// year's last day reaches month 13, where DateTime.DaysInMonth throws.
        /// </summary>
        static int GetDate(String strDatum)
        {
            int nDatum = 0;
            int nMonat = 1;
            int nTag = 0;
            int nTage = 0;
            int nDaysInMonth = System.Convert.ToInt32(strDatum);
            while (true)
            {
                nTage += DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                if (nTage >= nDaysInMonth) break;
                ++nMonat;
            }
            // Subtracting the found month again leaves the days before it, so the remainder is the
            // day within that month.
            nTage -= DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
            nTag = nDaysInMonth - nTage;
            nDatum = (nMonat << 8) + nTag;
            return nDatum;
        }

        #endregion

        #region Function VerriegelungenAuslesen
        /// <summary>
        /// Applies the visibility structures to the tree by walking it with a single cursor,
        /// nNodePosition. After STARTREGLERABBILD the tree must list exactly the nodes the counts
        /// describe: configuration blocks with their function blocks, parameter blocks, then time
        /// programs, manual operation and, optionally, the WMZ settings. Any mismatch shifts every
        /// later assignment. Exceptions in the first two stages are logged and rethrown.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int nNodePosition = 0;
            int sdcProtokollNr = 0;
            int nIDold;

            //nichts machen falls keine Reglerdaten gelesen wurden
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // A local copy of the visibility struct. Its arrays are shared references, and they
            // are only read here.
            Verriegelungen Verrieg = Regler.stSichtbarkeit;

            /* Reglersoftware aus einem Reglerabbildwert auf Verriegelungen hin untersuchen */
            while (true)
            {
                // Advances past the STARTREGLERABBILD marker. The loop has no bound of its own, so
                // the marker must be present.
                if (a_data[nNodePosition++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }
            /* CO's */
            try
            {
                // For each configuration block the tree holds a directory node and a node whose
                // name is the block's numeric ID. Then, for each function block, it holds a
                // function-block node, one further node, and that block's parameters.
                for (int i = 0; i < Verrieg.nCOAnzahl; ++i)
                {
                    COStruct strTempCo = Verrieg.astCOs[i];

                    // Block visibility goes on the directory node's directoryFlags. FlagVisible is
                    // set only for the value 1 and cleared otherwise.
                    if (strTempCo.bSichtbar == 1) { a_data[nNodePosition].directoryFlags |= TDirectoryFlags.FlagVisible; }
                    else { a_data[nNodePosition].directoryFlags &= ~TDirectoryFlags.FlagVisible; }
                    ++nNodePosition; //nächstes Element im Baum

                    // The ID node's name must parse as an int. It is kept in nIDold for the
                    // special case below.
                    nIDold = int.Parse(a_data[nNodePosition].name);
                    ++nNodePosition;

                    #region loop through function blocks at menue position x
                    for (int j = 0; j < strTempCo.nFBAnzahl; ++j)
                    {
                        // The function-block node takes FlagVisible from the enclosing block and
                        // FlagHide from its own visibility byte, so a block can be active while a
                        // single function block in it is hidden.
                        if (strTempCo.bSichtbar == 1) { a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagVisible; }          //aktiviert
                        else { a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible; }//nicht aktiviert

                        FBStruct strFb = strTempCo.astFBs[j];
                        if ((strFb.bSichtbar == 1))
                        {
                            a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        // Skips the function-block node and the node after it to reach the first
                        // parameter.
                        nNodePosition += 2;

                        // With no parameter count, every node up to FBPARAMETERENDE is hidden, and
                        // the cursor then steps past the marker. The loop depends on the marker
                        // existing.
                        if (strFb.nFBParameterAnzahl == 0)
                        {//falls keine Einträge bei nFBParameterAnzahl, Parameter sind schreibgeschützt
                            while (a_data[nNodePosition].name != "FBPARAMETERENDE")
                            {
                                if (strTempCo.bSichtbar == 1) { a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagVisible; }//aktiviert
                                else { a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible; } //nicht aktiviert
                                a_data[nNodePosition++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            ++nNodePosition;
                        }
                        else
                        {
                            // Otherwise exactly nFBParameterAnzahl nodes take their hide state
                            // from aFBParameterSichtbar, which is indexed 0 to 29, so the count
                            // must not exceed 30.
                            for (int k = 0; k < strFb.nFBParameterAnzahl; ++k)
                            {
                                if (strTempCo.bSichtbar == 1) { a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagVisible; }//aktiviert
                                else { a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible; }//nicht aktiviert

                                if ((strFb.aFBParameterSichtbar[k] == 1))
                                {
                                    a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                ++nNodePosition;
                            }
                            // Special case: the block whose ID node reads 9, its function block at
                            // index 19, which has three parameters, and a next node that is not
                            // FBPARAMETERENDE. The five entries that follow are hidden and lose
                            // FlagVisible. Any of them carrying a range or limit flag is reset to
                            // its default, and those flags are cleared.
                            if (j == 19 && strFb.nFBParameterAnzahl == 3 && nIDold == 9 && a_data[nNodePosition].name != "FBPARAMETERENDE")
                            {
                                for (int k = 0; k < 5; k++)
                                {
                                    a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible;
                                    if ((a_data[nNodePosition].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[nNodePosition].Value = a_data[nNodePosition].defaultValue;
                                        a_data[nNodePosition].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                    }
                                    ++nNodePosition;
                                }
                            }
                            // Steps over the FBPARAMETERENDE marker expected after the listed
                            // parameters.
                            ++nNodePosition;
                        }
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("error 2: " + ex.Message);
                throw ex;
            }
            /* PA's */
            try
            {
                // Parameter blocks: a directory node, an ID node, then nParameterAnzahl parameter
                // nodes with no end marker.
                for (int i = 0; i < Verrieg.nPAAnzahl; ++i)
                {
                    PAStruct strTempPa = Verrieg.astPAs[i];
                    if (strTempPa.bSichtbar == 1) //aktiviert
                    {
                        a_data[nNodePosition].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else //nicht aktiviert
                    {
                        a_data[nNodePosition].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    ++nNodePosition; //nächstes Element im Baum  (ID des Paragraphen)
                    nIDold = Convert.ToInt32(a_data[nNodePosition].name);
                    // A block whose ID is 5 is made visible, overriding the visibility byte
                    // applied just before.
                    if (nIDold == 5)
                    {
                        a_data[nNodePosition - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    ++nNodePosition;

                    for (int k = 0; k < strTempPa.nParameterAnzahl; ++k)
                    {
                        // A parameter is visible only when both its block byte and its own byte
                        // are 1. Otherwise it is hidden and cleared of FlagVisible.
                        if ((strTempPa.bSichtbar == 1) && (strTempPa.aPAParameterSichtbar[k] == 1)) //aktiviert
                        {
                            a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else //nicht aktiviert
                        {
                            a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags nones = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // PAPARAMETERDUMMY nodes have no protocol number to check. All other
                            // nodes need a numeric communicationItem, or the whole stage throws.
                            if (!(a_data[nNodePosition].name.ToString() == "PAPARAMETERDUMMY"))  //bei PAPARAMETERDUMMY nicht, da auf keinen SDC-Eintrag zu verweisen ist
                            {
                                sdcProtokollNr = Int32.Parse(a_data[nNodePosition].communicationItem);


                                // Hidden entries with a duplicate protocol number lose
                                // FlagVisible. If such an entry carries a range error, its range
                                // and limit flags are cleared and its value is reset to the
                                // default, then clamped into [minValue, maxValue]. For example, a
                                // default of 120 with a maximum of 100 ends at 100.
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    if (sdcProtokollNr == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        //doppelte communicationItems abfangen
                                        a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if (((a_data[nNodePosition].parameterFlags) & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[nNodePosition].parameterFlags &= ~nones;
                                            a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[nNodePosition].Value = a_data[nNodePosition].defaultValue; //Baumeintrag auf defaultwert setzen
                                            if ((Double.Parse(a_data[nNodePosition].Value) < a_data[nNodePosition].minValue)) { a_data[nNodePosition].doubleValue = a_data[nNodePosition].minValue; }
                                            else if ((Double.Parse(a_data[nNodePosition].Value) > a_data[nNodePosition].maxValue)) { a_data[nNodePosition].doubleValue = a_data[nNodePosition].maxValue; }
                                        }
                                    }
                                }
                            }
                        } ++nNodePosition;
                    }

                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("error 3: " + ex.Message);
                throw ex;
            }

            //ZPs
            Byte[] ureglerabbild_bl1_zpactive;
            // Time programs: for each one, the cursor skips forward to the next node whose type
            // name contains DIRECTORYTABLE, sets that node's visibility from the byte and moves
            // on. These loops have no catch around them.
            ureglerabbild_bl1_zpactive = Regler.stSichtbarkeit.stZPs.aSichtbar;
            int numberOfZp = Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme;
            for (int i = 0; i < numberOfZp; ++i)
            {
                while (!a_data[nNodePosition].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    ++nNodePosition;
                }

                if ((ureglerabbild_bl1_zpactive[i] == 1))
                {
                    a_data[nNodePosition].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[nNodePosition].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                ++nNodePosition;
            }

            //Handbetrieb
            int numberOfItems = Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems;
            Byte[] ureglerabbild_bl2_handbet;
            ureglerabbild_bl2_handbet = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Manual operation starts after the HANDBETRIEBANFANG marker. The nAnzahlItems - 1
            // nodes that follow get FlagVisible set or cleared from aSichtbar.
            while (a_data[nNodePosition].name != "HANDBETRIEBANFANG")
            {
                ++nNodePosition;
            }
            ++nNodePosition;
            for (int i = 0; i < (numberOfItems - 1); ++i)
            {
                if ((ureglerabbild_bl2_handbet[i] == 1))
                {
                    a_data[nNodePosition].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nNodePosition].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                ++nNodePosition;
            }
            // The WMZ settings are optional. Reaching the end of the list here or during the
            // marker search ends the method normally.
            if (nNodePosition >= a_data.Count)
            {
                return;
            }

            #region WMZ-Einstellungen: ignorieren, falls nicht gefunden
            {
                while (a_data[nNodePosition].name != "ANFANGWMZCONVERSION")
                {
                    nNodePosition++;
                    if (nNodePosition >= a_data.Count)
                    {
                        return;
                    }
                }
                // Offsets 1 to 7 after ANFANGWMZCONVERSION hold the settings, read as int values
                // where any nonzero value counts as true. Offsets 8 to 11 form a source group
                // whose flags can be copied into one of the target groups at 12 to 15 and 16 to
                // 19.
                int bIgnoreWarnings = a_data[nNodePosition + 1].intValue;
                bool ignoreWarnings = true;
                if (bIgnoreWarnings == 0)
                    ignoreWarnings = false;

                int bIgnoreWarnings2 = a_data[nNodePosition + 2].intValue;
                bool ignoreWarnings2 = true;
                if (bIgnoreWarnings2 == 0)
                    ignoreWarnings2 = false;

                int bFlowMeasurementCO = a_data[nNodePosition + 3].intValue;
                bool flowMeasurement = true;
                if (bFlowMeasurementCO == 0)
                    flowMeasurement = false;

                int bStopModulationFluidFan = a_data[nNodePosition + 4].intValue;
                bool stopModulationFluidFan = true;
                if (bStopModulationFluidFan == 0)
                    stopModulationFluidFan = false;

                int bConfigWMZ1 = a_data[nNodePosition + 5].intValue;
                int bConfigWMZ2 = a_data[nNodePosition + 6].intValue;
                int bSplitRangeFreeCooling = a_data[nNodePosition + 7].intValue;

                // Both target groups start hidden. The conditions below may then replace one of
                // them with the source group's flags.
                for (int i = 0; i < 4; i++)
                {
                    a_data[nNodePosition + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nNodePosition + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[nNodePosition + 12 + i + 4].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nNodePosition + 12 + i + 4].parameterFlags &= ~TParameterFlags.FlagVisible;
                }

                // When these conditions hold, the same eight entries are hidden again, which
                // leaves the state set above.
                if (ignoreWarnings && flowMeasurement && bConfigWMZ2 == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        a_data[nNodePosition + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nNodePosition + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nNodePosition + 12 + i + 4].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nNodePosition + 12 + i + 4].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }

                // When warnings are ignored in both settings and WMZ 1 is not configured, the
                // first target group takes the source flags, and the source group and the second
                // target group are hidden.
                if (ignoreWarnings && ignoreWarnings2 && bConfigWMZ1 == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        a_data[nNodePosition + 12 + i].parameterFlags = a_data[nNodePosition + 8 + i].parameterFlags;
                        a_data[nNodePosition + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nNodePosition + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nNodePosition + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nNodePosition + 12 + 4 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }

                // This block runs after the previous one. If both conditions hold, the source
                // group has already been hidden, so the second target copies hidden flags and all
                // three groups end up hidden.
                if (ignoreWarnings && stopModulationFluidFan && bSplitRangeFreeCooling == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        a_data[nNodePosition + 12 + 4 + i].parameterFlags = a_data[nNodePosition + 8 + i].parameterFlags;
                        a_data[nNodePosition + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nNodePosition + 8 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[nNodePosition + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[nNodePosition + 12 + i].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Only for protocol numbers 117 to 119, clears a range error together with both limit
        /// flags. Other items are left unchanged, and so are items with a non-numeric
        /// communicationItem, through the empty catch. The list is passed by ref, but only its
        /// items are changed, not the list reference.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int sdcProtokollNr = Int32.Parse(a_data[ni].communicationItem);
                TParameterFlags nones = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {  //falls es zum 117-119 SDC-Eintrag kommt
                    if (sdcProtokollNr == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == (TParameterFlags.FlagRangeError))
                        {
                            a_data[ni].parameterFlags &= ~nones;
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region Globale Routinen zum Definieren von DEFAULT Werten


        /// <summary>
        /// Defaultwerte aus dem Reglerabbild auslesen
        /// </summary>
        /// <param name="a_data">Baum mit Parametern</param>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {

            // Decodes the image as ParameterWerteAuslesen does, but stores each result in
            // dcDefaults under the parameter id instead of changing the tree item; an existing key
            // is overwritten. When controller data is present, each item's communicationItem is
            // used. Without it, protocol numbers come only from a converted-parameters map in
            // Convert mode.
            int nValue = -1;

            Boolean bCheckDataCarrier = false;

            IBaseDatabase iBaseDatabase = a_data[0].database;
            CBaseDatabase cBaseDatabase = (CBaseDatabase)iBaseDatabase;

            Dictionary<int, string> dictConvertedDatParameters = null;

            // An index of -1 means no data carrier was read. Outside Convert mode the map stays
            // null, and every parameter is skipped below.
            if (cBaseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // no data -> Parse Settings for Sim or DAT Scenario

                IOperatingMode ioA_Data = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
                TTV4Action mode = ioA_Data.getAction();

                if (mode == TTV4Action.Convert)
                {
                    dictConvertedDatParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;//abfangen, falls kein TSC-File eingelesen wurde

                }

            }
            else
            {
                bCheckDataCarrier = true;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    #region nur für Parameter-Einträge wird das folgende ausgeführt:
                    if (a_data[i] is IBaseParameter)
                    {
                        int spId = (a_data[i] as IBaseParameter).id;

                        if (!bCheckDataCarrier)
                        {
                            //wenn loses TSC file geladen wurde, existiert kein communicationItem
                            if (dictConvertedDatParameters != null && dictConvertedDatParameters.ContainsKey(spId) && dictConvertedDatParameters[spId] != null)
                            {
                                nValue = Convert.ToInt32(dictConvertedDatParameters[spId]);
                            }
                            else
                            {
                                // Parameters missing from the converted map contribute no default.
                                continue;
                            }
                        }
                        else
                        {
                            // With a data carrier, items without a communicationItem get -1 and
                            // fail the check below, so they get no default.
                            nValue = a_data[i] is ITreeItem && (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                        }



                        if (nValue != -1 || a_data[i].communicationItem != null)
                        {


                            DB_ENTRY dbEntry = new DB_ENTRY();
                            if (nValue != -1)
                            {
                                dbEntry = Utility.GetXMLData(nValue, dbSPPTabelle);
                            }
                            else
                            {
                                dbEntry = GetXMLData(a_data[i], dbSPPTabelle);
                            }



                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);

                            int nSubTypeAnzahlSTR = 0;
                            int nSubTypeBitNummer = 0;
                            int nSubTypeBitPosition = 0;
                            int nSubTypeBit2Nummer = 0;
                            int nBit2Position = 0;
                            double nw = 0;
                            double scaleFactor = 99999;
                            if (dbEntry.strSubType != "")
                            {
                                //nDatentyp-Fallunterscheidung: DT_STR, DT_HEXSTR, DT_BINBIT, DT_BIT2, ..., während DT_SPP das strSubType-Attribut leer ist
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nSubTypeAnzahlSTR = int.Parse(dbEntry.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nSubTypeBit2Nummer = int.Parse(dbEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            nBit2Position = dbEntry.strSubType.IndexOf(',');
                                            scaleFactor = int.Parse(dbEntry.strSubType.Substring(nBit2Position + 1));
                                            nSubTypeBitNummer = int.Parse(dbEntry.strSubType.Substring(0, nBit2Position));
                                            nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                        }
                                        else
                                        {
                                            nSubTypeBitNummer = int.Parse(dbEntry.strSubType);
                                            nSubTypeBitPosition = 1 << nSubTypeBitNummer;
                                        }
                                    }
                                }
                            }

                            int nValue1;
                            int nValue2;
                            int nXvalue;
                            string strDate;
                            string strValue;
                            System.Text.StringBuilder sbHexResult;


                            switch (nDatentyp)
                            {

                                #region DT_BYTE DT_WORD 
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                    break;
                                #endregion

                                #region DT_BIT
                                case DataType.BitsInByte:
                                    nValue1 = 0;
                                    nValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nSubTypeBitPosition) >> nSubTypeBitNummer;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nValue1.ToString();
                                    break;
                                #endregion

                                #region DT_BIT2
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nValue1 = 0;
                                    nValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nSubTypeBitPosition) >> nSubTypeBitNummer;
                                    nValue2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, (int)scaleFactor) & nSubTypeBitPosition) >> nSubTypeBitNummer;

                                    // The same three-state rule as the value reader: a clear bit
                                    // in the second register gives 2.
                                    if (nValue2 == 0)
                                    {
                                        nValue1 = 2;
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nValue1.ToString();
                                    break;
                                #endregion

                                #region DT_BINBIT
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nSubTypeBit2Nummer == 1)
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                                    }
                                    break;
                                #endregion

                                #region DT_WORDHBYTE DT_UWORD
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nXvalue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nXvalue).ToString();
                                    break;
                                #endregion

                                #region DT_WORDSHBYTE
                                case DataType.ByteTemp:
                                    nXvalue = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // The same offset mapping as the value reader, so byte 245
                                    // gives -40 and byte 50 gives 20.
                                    if ((0 <= nXvalue) && (nXvalue <= 234))
                                    {
                                        nXvalue = nXvalue - 30;
                                    }
                                    else
                                    {
                                        nXvalue = nXvalue - 285;
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nXvalue).ToString();
                                    break;
                                #endregion

                                #region DT_BYTE2COMMA
                                case DataType.ByteRoomRef:
                                    nw = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nw).ToString();
                                    break;
                                #endregion

                                #region DT_DATE
                                case DataType.DayOfYear:
                                    nXvalue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    strDate = "";
                                    SetDayOfYear(nXvalue >> 8 & 0xff, nXvalue & 0xff, ref strDate);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = strDate;
                                    break;
                                #endregion

                                #region DT_STR
                                case DataType.Text:
                                    strValue = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nSubTypeAnzahlSTR).Trim('\0');
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = strValue;
                                    break;
                                #endregion

                                #region DT_HEXSTR
                                case DataType.ByteArray:
                                    sbHexResult = new System.Text.StringBuilder(nSubTypeAnzahlSTR * 2);
                                    for (int j = 0; j < nSubTypeAnzahlSTR; j++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
                                        sbHexResult.Append(HEX_TABLE[b >> 4]);
                                        sbHexResult.Append(HEX_TABLE[b & 0x0F]);
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = sbHexResult.ToString();
                                    break;
                                #endregion

                            }//switch (nDatentyp)
                        }//if (nValue != -1 || a_data[i].communicationItem != null)
                    }
                    #endregion
                }//try
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
