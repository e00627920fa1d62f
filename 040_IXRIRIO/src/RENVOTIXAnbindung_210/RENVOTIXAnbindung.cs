/*
 * Converts between a controller's flat 4096-byte memory image and the parameter tree of the
 * configuration tool, in both directions. Each parameter's communication item number is the key of
 * a DB_ENTRY, and that entry's position, type code and subtype string decide which bytes or bits
 * are read or written and how they are encoded. ReglerdatenImportieren first decodes values into
 * the tree and then walks the same tree between named marker items to apply the visibility data
 * held in Reglerabbild. ReglerAbbildGenerieren and AltesReglerAbbildGenerieren prefill the image
 * and then encode either the current parameters or an older device's entry list into it.
 * Reglerabbild is a struct passed by value, but its arrays are references, so each method writes
 * into the caller's arrays. Most loops catch and drop per-item exceptions, so an item whose entry
 * is missing or whose value does not fit keeps its previous state.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TurboDataSet;
using IXRIRIO.Trovis5573_1_TV4;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace IXRIRIO.RENVOTIXAnbindung_210
{
    /// <summary>
    /// All members are static. The only shared state is the lookup lists, arrays and constants
    /// declared here, and the shown code only reads them, so calls share no mutable data apart from
    /// the arguments passed in.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        #region Struktur
        //Port 1 Anbindung
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen tests for exactly 1: that value makes the group's directory
            /// item visible and allows its parameters to be shown, and any other value hides them.
            /// With Pack = 1 the struct marshals to 1 + 4 + 60 = 65 bytes with no padding.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of leading aPAParameterSichtbar slots the tree walk consumes, one tree item
            /// per slot and no end marker after them. A count above 60 makes the walk throw
            /// IndexOutOfRangeException when it reaches slot 60.
            /// </summary>
            public int nParameterAnzahl;
            /// <summary>
            /// ByValArray fixes the marshalled array at 60 bytes, and the constructor allocates
            /// exactly that length. A default-constructed struct, as from default(PAStruct), leaves
            /// the reference null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// Produces a fully allocated entry with every visibility byte 0, so an entry that is
            /// never filled reads as hidden. The byte argument widens into the int count field.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[60];
            }
        };

        //Funktionsblock Anbindung
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// The value 1 clears HIDDEN on the function-block item itself during the tree walk,
            /// and any other value sets it. With Pack = 1 the struct marshals to 1 + 4 + 30 = 35
            /// bytes.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Zero has a special meaning for the tree walk: every item up to the FBPARAMETERENDE
            /// marker is then hidden, however many there are. A positive count instead consumes
            /// exactly that many items, each governed by one aFBParameterSichtbar slot, of which
            /// there are at most 30.
            /// </summary>
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;

            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30];
            }
        };

        //Control Overview Anbindung
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// The value 1 makes the directory item visible and sets ENABLED on every function
            /// block and parameter beneath it. Any other value clears ENABLED on all of them,
            /// whatever their own visibility bytes say.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of astFBs entries the walk visits for this overview. It must not exceed 24,
            /// the fixed array length.
            /// </summary>
            public int nFBAnzahl;
            /// <summary>
            /// Struct elements of a ByValArray marshal inline, so this array adds 24 × 35 bytes and
            /// the whole struct marshals to 1 + 4 + 840 = 845 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                // Each slot gets an FBStruct built with its constructor, because a plain new
                // FBStruct[24] would hold default structs whose aFBParameterSichtbar arrays are
                // null.
                this.astFBs = new FBStruct[24];

                for (int i = 0; i < 24; i++)
                    astFBs[i] = new FBStruct(0, 0);
            }
        };
        //Zeitprogramme Anbindung
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Number of time-program directory items the walk visits. Each one uses one aSichtbar
            /// byte, and 1 means visible.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                // Ten slots, so a count above 10 makes the walk throw when it reaches slot 10.
                this.aSichtbar = new byte[10];
            }
        };
        //Handbetrieb Anbindung
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// Number of items after the HANDBETRIEBANFANG marker whose ENABLED flag the walk sets
            /// from aSichtbar. Their HIDDEN flag is not touched, and at most 50 slots exist.
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[50];
            }
        };

        //Alle Verriegelungen
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Number of astCOs entries the walk visits, at most 10. The overviews are processed
            /// before any PAStruct entry, in array order, because the walk's tree position only
            /// ever advances.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;

            /// <summary>
            /// Number of astPAs entries visited after all overviews, at most 10.
            /// </summary>
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds the whole nested tree with every array allocated down to FBStruct level, so
            /// the struct can be marshalled or indexed without null checks. With Pack = 1 it
            /// marshals to 4 + 8450 + 4 + 650 + 14 + 54 = 9176 bytes.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
                this.astCOs = new COStruct[10];
                // Each of the 10 overview slots gets its own constructed COStruct, which in turn
                // allocates its 24 FBStructs.
                for (int i = 0; i < 10; i++)
                    this.astCOs[i] = new COStruct(0, 0);
                this.astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                    this.astPAs[i] = new PAStruct(0, 0);
                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        };

        //Reglerabbild
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// The 4096-byte memory image. DB_ENTRY.nPos values index it directly, and multi-byte
            /// fields are stored low byte first. Because the array is a reference, every method
            /// that receives Reglerabbild by value still changes the caller's bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] aDatentraegerabbild;

            /// <summary>
            /// Read only by VerriegelungenAuslesen. The methods that build or read the byte image
            /// do not touch it.
            /// </summary>
            public Verriegelungen stSichtbarkeit;

            /// <summary>
            /// Allocates the 4096-byte image and the full visibility tree. The resulting struct
            /// marshals to 4096 + 9176 = 13272 bytes.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[4096];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
            }
        };

        /// <summary>
        /// Old-device item numbers without the leading '&amp;'. The second pass of
        /// ParameterWerteInAltesReglerabbildKopieren prefixes each with '&amp;' and skips collected
        /// entries whose communicationItem matches one of them.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>()
        { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Old-device Ids in this list are skipped entirely in the first pass of
        /// ParameterWerteInAltesReglerabbildKopieren, so they never reach the image or the second
        /// pass.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>()
        { "9", "13", "15", "16", "17" };

        /// <summary>
        /// Item numbers that several tree items can share. The bulk copy links their values,
        /// VerriegelungenAuslesen resets their range errors when hidden, and the bulk copy may take
        /// the written value from another tree item with the same number.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// Further shared item numbers. Only the bulk copy uses them, and only to choose which of
        /// the tree items sharing the number supplies the written value.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };

        /// <summary>
        /// Flag masks are tested by casting to int and comparing the AND with the mask, so a test
        /// is true only when every bit of the mask is set.
        /// </summary>
        private const TParameterFlags PARAMETER_ERROR = TParameterFlags.FlagRangeError;
        private const TParameterFlags PARAMETER_ENABLED = TParameterFlags.FlagVisible;
        private const TParameterFlags PARAMETER_HIDDEN = TParameterFlags.FlagHide;
        /// <summary>
        /// Both limit flags together, cleared along with PARAMETER_ERROR when a hidden linked
        /// parameter is reset to its default.
        /// </summary>
        private const TParameterFlags PARAMETER_RANGE_ERRORS = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
        private const TDirectoryFlags DIRECTORY_VISIBLE = TDirectoryFlags.FlagVisible;
        /// <summary>
        /// The offline-convert action as the default-value reader compares it.
        /// </summary>
        private const TV4Interfaces.TTV4Action ACTION_OFFLINE_CONVERT = TV4Interfaces.TTV4Action.Convert;

        #endregion

        #region Importieren
        //Import des mis Mehrliniendialog geschickten .idit Scratch-Auszugs
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            
            //erst werden alle Parameter, die dann nach dem Komprimieren in den Reglerabbildern vorkommen, importiert
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            

            //erst wenn alle Parameter importiert wurden, dann noch die Verriegelungen einlesen. Der Reglerabbild-Start wurde vom vorhergehenden Schritt gesetzt
            VerriegelungenAuslesen(a_data, Regler);

        }
        #endregion



        #region Exportieren

        //Reglerabbild aus den Parametern erzeugen
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Builds a complete image for writing: fills it with a base pattern, stamps the value
            // of parameter 130 at the position the device database gives, and then encodes every
            // tree parameter with ParameterWerteInReglerabbildKopieren. Unlike the copy loop, the
            // XML lookup has no try, so a missing file or node ends the call with an exception.
            int i;

            //erst wird das Reglerabbild pauschal gefüllt mit einem statischen Wert
            for (i = 0; i < 4096; i++)
                Regler.aDatentraegerabbild[i] = 255;

            //dann die Flags für Grenzwertueberschreitungen, die zwar in der .idit sind, aber in diesem Reglerabbild eine andere Position haben, davor setzen
            for (i = 4; i < 25; i++) Regler.aDatentraegerabbild[i] = 0;
            // Bytes 4–24 and 323–328 must start at 0 because the old-device copy ORs single bits
            // into them. Every other byte keeps 255 unless a parameter overwrites it.
            for (i = 323; i < 329; i++) Regler.aDatentraegerabbild[i] = 0;

            //dann die Version einlesen von index 130 (RD_DVC_SW_CRC_FLSH1) aus dem TreeItem möglichst robust ohne tableposition 
            IBaseSdcTable communicationTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            // The file name comes from the first protocol table's DatabaseFilename parameter. When
            // that is null, DatabaseFile plus ".xml" is used instead, for example "Geraete"
            // becomes "Geraete.xml".
            string xmlFile = communicationTable.getCommunicationParameterValue("DatabaseFilename");
            if (xmlFile == null) xmlFile = communicationTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            // The topic selects which device list in the XML applies. It is inserted into the
            // XPath literal between single quotes.
            string strTopic = communicationTable.getCommunicationParameterValue("Topic");

            XmlDocument xmlDig = new XmlDocument();
            var moduleDir = a_data[0].database.getAdditionalValue("ModuleDirectory").ToString();   // Verzeichnis des Moduls, die Datenbankdatei liegt eine Ebene darüber
            // The database file is resolved one directory above the module directory, for example
            // ModuleDir/../Geraete.xml.
            xmlDig.Load(moduleDir + "/../"+xmlFile);
            XmlElement xmlFileRoot = xmlDig.DocumentElement;

            // Finds the first Geraeteliste element anywhere below the root whose Topic child
            // equals the topic. If none matches, the next line throws NullReferenceException.
            var geraeteListe = xmlFileRoot.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']",strTopic));
            var tabelleEntry = geraeteListe.SelectSingleNode("./Tabelle");
            // The inner XML of that list's Tabelle child is used as an element name. The Position
            // text of the first such element whose ID child is 130 gives the byte offset.
            int pos = int.Parse(xmlFileRoot.SelectSingleNode(string.Format("descendant::{0}[ID='130']",tabelleEntry.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Parameter 130's intValue must fit into 0–65535, otherwise Convert.ToUInt16 throws.
            // The two bytes land at pos before the parameter copy runs, so a parameter mapped to
            // the same bytes would overwrite them.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, pos, 2);

            // The parameter copy runs last, so its values take precedence over both the fill
            // pattern and the stamped value.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        //Reglerabbild aus den Parametern des Altgeraets erzeugen
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Same base fill as ReglerAbbildGenerieren, but with no version stamp. The values come
            // from the old device's entry list through a table keyed by communication item string
            // instead of by int.
            int i;

            //erst wird das Reglerabbild pauschal gefüllt mit einem statischen Wert
            for (i = 0; i < 4096; i++)
                Regler.aDatentraegerabbild[i] = 255;

            //dann die Flags für Grenzwertueberschreitungen, die zwar in der .idit sind, aber in diesem Reglerabbild eine andere Position haben, davor setzen
            for (i = 4; i < 25; i++) Regler.aDatentraegerabbild[i] = 0;
            // The zeroed ranges cover every byte the bit-range branches of the old copy touch:
            // bytes 4–24 for the 3xx to 10xx Ids and 323–325 for the 2413–2435 Ids.
            for (i = 323; i < 329; i++) Regler.aDatentraegerabbild[i] = 0;

            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }
        #endregion

        #region ParameterWerteAuslesen
        //Parameterwerte aus dem Reglerabbild in idit lesen
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Decodes each tree parameter's value from the image using its DB_ENTRY. Reading never
            // changes the image, so the call can be repeated. nLaufvariable is reassigned on every
            // iteration before use, so no value carries over between parameters.
            int nLaufvariable = -1;

            CBaseDatabase currentDatabase = (CBaseDatabase)a_data[0].database;

            Dictionary<int, string> htConvert = null;

            // A protocol index of -1 makes the method return at once, so no value in the tree
            // changes.
            if (currentDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // If the parameters of the current device in the RuntimeCategory CONVERT are imported from, prepare the helper dictionary 
            var allParameters = currentDatabase.versionTableInternal.currentParameterTable.parameters;

            // Fetched outside the per-item try. If the OperatingMode value is not an
            // IOperatingMode, the as-cast yields null and the call throws to the caller.
            var uiOperatingModeMenuActions = (currentDatabase.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction();

            // Only in the Convert action is the AppDomain dictionary consulted. It maps parameter
            // ids to item numbers as strings and supplies numbers for parameters that have no
            // communicationItem.
            if (allParameters != null && uiOperatingModeMenuActions == TV4Interfaces.TTV4Action.Convert)
            {
                htConvert = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            // Each iteration runs in its own try, so a failing item is skipped and later items are
            // still read.
            for (int iParameter = 0; iParameter < a_data.Count; iParameter++)
            {
                try
                {
                    if (a_data[iParameter] is IBaseParameter)
                    {
                        var iParameterId = (a_data[iParameter] as IBaseParameter).id;


                        // Paramter in conversion dictionary?
                        nLaufvariable = a_data[iParameter].communicationItem != null ? Convert.ToInt32(a_data[iParameter].communicationItem) : -1;
                        // The dictionary is used only when the parameter has no communicationItem
                        // and its id maps to a non-null string. For example, id 42 mapped to "117"
                        // decodes item 117.
                        if (nLaufvariable == -1 && htConvert != null && htConvert.ContainsKey(iParameterId) && htConvert[iParameterId] != null)
                        {
                            nLaufvariable = Convert.ToInt32(htConvert[iParameterId]);
                        }


                        // nLaufvariable is -1 with a non-null communicationItem only when that
                        // item parses to -1. That case falls to the local GetXMLData, which then
                        // looks up key -1.
                        if (nLaufvariable != -1 || a_data[iParameter].communicationItem != null)
                        {
                            #region SPP or dbSPPTabelle
                            DB_ENTRY dbEntry;

                            // Paramter in conversion dictionary?
                            if (nLaufvariable != -1)
                            {
                                dbEntry = Trovis5578_2_TV4.Utility.GetXMLData(nLaufvariable, dbSPPTabelle);
                            }
                            else  // reguläres Parameterfenster
                            {
                                dbEntry = GetXMLData(a_data[iParameter], dbSPPTabelle);
                            }
                            #endregion

                            #region DataType, nPos
                            // strType holds the DataType enum number as text, so a non-numeric
                            // type throws and the item is skipped by the catch.
                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                            int nSubtype = 0;

                            int nSubtypeBit = 0;
                            int nBitValue = 0;

                            int nFirstComma = 0;
                            int nBitSubtype = 0;

                            double nTemperatureValue = 0;

                            // This default lies far outside the 4096-byte image, so an
                            // ErrMsgCodeFrom2Reg entry whose subtype lacks the second number
                            // throws on access and is skipped.
                            int nBitValueConfig = 99999;


                            // strSubType means different things per type: a byte count for Text
                            // and ByteArray, a selector for ByteWMZ1ModeOrTariff, "bit,offset" for
                            // ErrMsgCodeFrom2Reg, and otherwise a bit number. A null subtype
                            // passes this test and then throws in int.Parse.
                            if (dbEntry.strSubType != "")
                            {
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))   //String-Value
                                {
                                    nSubtype = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBitSubtype = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // For a subtype of "3,210" the value bit is 3 (mask 8), and
                                    // the second flag bit is read from offset 210, where the same
                                    // bit mask is applied.
                                    nFirstComma = dbEntry.strSubType.IndexOf(',');
                                    nBitValueConfig = int.Parse(dbEntry.strSubType.Substring(nFirstComma + 1));
                                    nSubtypeBit = int.Parse(dbEntry.strSubType.Substring(0, nFirstComma));
                                    nBitValue = (1 << nSubtypeBit);
                                }
                                else
                                {
                                    // For subtype "10" the mask is 1 << 10 = 0x400, which is bit 2
                                    // of the byte following nPos.
                                    nSubtypeBit = int.Parse(dbEntry.strSubType);
                                    nBitValue = (1 << nSubtypeBit);
                                }
                            }
                            #endregion

                            #region Items aus dem Reglerabbild lesen

                            int iModusControl = 0;

                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Byte and ByteNoOffset are decoded the same way: the raw byte
                                    // 0–255 as a decimal string.
                                    int ByteWert = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    a_data[iParameter].Value = ByteWert.ToString();
                                    break;

                                case DataType.BitsInByte:
                                    // Reads two bytes in host order, which matches the
                                    // low-byte-first assembly on the write side on little-endian
                                    // hosts, so bits 8–15 address the byte after nPos. The result
                                    // is 0 or 1.
                                    iModusControl = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitValue) >> nSubtypeBit;
                                    a_data[iParameter].Value = iModusControl.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    iModusControl = 0;
                                    int coded = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitValue) >> nSubtypeBit;
                                    int starred = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nBitValueConfig) & nBitValue) >> nSubtypeBit;
                                    // The result depends on both bits: a flag bit of 0 gives 2
                                    // whatever the value bit is, and a flag bit of 1 passes the
                                    // value bit through. So (value 0, flag 1) gives 0, (1, 1)
                                    // gives 1, and (0 or 1, 0) gives 2.
                                    if (starred == 0)
                                    {
                                        iModusControl = 2;
                                    }
                                    else
                                    {
                                        iModusControl = coded;
                                    }
                                    a_data[iParameter].Value = iModusControl.ToString();  //0 = CONTROL, 1 = STOP, 2 = CONFIG

                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Subtype 1 reads the low seven bits (0x85 gives 5). Any other
                                    // subtype reads the top bit unshifted, so 0x85 gives 128, not
                                    // 1.
                                    if (nBitSubtype == 1)
                                    {
                                        a_data[iParameter].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f).ToString();
                                    }
                                    else
                                    {
                                        a_data[iParameter].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // An unsigned 16-bit value from two bytes, 0–65535.
                                    int nValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    a_data[iParameter].Value = nValue.ToString();
                                    break;

                                case DataType.ByteTemp: // Value [-30, 204], save [0,234]
                                    int iValue = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Stored 0–234 decodes to −30 to 204 (0 gives −30, 234 gives
                                    // 204). Stored 235–255 decodes by subtracting 285, so 245
                                    // gives −40, covering −50 to −30.
                                    nValue = (0 <= iValue && iValue <= 234) ? iValue - 30 : iValue - 285;
                                    a_data[iParameter].Value = nValue.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // The byte counts half degrees: 41 decodes to 20.5. ToString
                                    // uses the current culture, so the decimal separator may be a
                                    // comma.
                                    nTemperatureValue = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    a_data[iParameter].Value = (nTemperatureValue).ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The two bytes hold month in the high byte and day in the low
                                    // byte. 0x0305 passes month 3 and day 5, which SetDayOfYear
                                    // turns into a day number of the current year.
                                    nValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string strDatum = "";
                                    //Monat und Tag werden separat umgerechnet
                                    SetDayOfYear((nValue >> 8) & 0xff, nValue & 0xff, ref strDatum);
                                    a_data[iParameter].Value = strDatum;
                                    break;

                                case DataType.Text:
                                    // Reads exactly nSubtype bytes as ASCII and trims NUL
                                    // characters from both ends. A subtype of 0 gives an empty
                                    // string.
                                    string str = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nSubtype).Trim('\0');
                                    a_data[iParameter].Value = str;
                                    break;

                                case DataType.ByteArray:
                                    // Each byte becomes two upper-case hex digits, so bytes 0x0A,
                                    // 0xFF give "0AFF". The string is always 2 × nSubtype
                                    // characters long.
                                    StringBuilder builder = new StringBuilder(nSubtype * 2); // each byte -> 2 Hex letter
                                    for (int i = 0; i < nSubtype; ++i)
                                    {
                                        // Convert bytes to 2 Hex letters of 'HEX_TABLE' and add it to the string
                                        byte value = Regler.aDatentraegerabbild[i + dbEntry.nPos];
                                        builder.Append(HEX_TABLE[value >> 4]);
                                        builder.Append(HEX_TABLE[value & 0x0F]);
                                    }
                                    a_data[iParameter].Value = builder.ToString();
                                    break;

                                // Types with no branch, such as Int16IntelElement, leave the tree
                                // value unchanged.
                                default:
                                    break;
                            }
                            #endregion
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region ParameterWerteInReglerabbildKopieren
        //werte werden aus dem dialog ins reglerabbild kopiert, reglerabbild wird danach geschrieben
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes every tree parameter that has a communicationItem into the image at its
            // DB_ENTRY position. For bit and flag types it changes only the target bits, keeping
            // the rest of each byte. Tree items that share an item number are reconciled first, so
            // which tree item's value reaches the image depends on their order in a_data.
            IBaseParameter paramToBeCopied;

            // One row per entry of the linked-number list: column 0 is 1 once a first tree item
            // with that number has been seen, and column 1 holds that item's index in a_data.
            var arrayLinkedParaCounter = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            TV4Interfaces.IOperatingMode operatingModeModule = (TV4Interfaces.IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            // The action is read before the protocol check and is used only by the Byte overflow
            // branch. A missing or wrong OperatingMode value throws here, outside any try.
            TV4Interfaces.TTV4Action action = operatingModeModule.getAction();

            // Returns without writing anything when no protocol is selected.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            for (int iParameter = 0; iParameter < a_data.Count; iParameter++)
            {
                try
                {
                    // Only parameters with a communicationItem are written. Directory and marker
                    // items are skipped because they are not IBaseParameter.
                    if ((a_data[iParameter] is IBaseParameter) && a_data[iParameter].communicationItem != null)
                    {
                        //zuerst die entsprechenden Informationen aus der dbSPPTabelle holen, decl. im Memory-Modul
                        DB_ENTRY dbEntry = new DB_ENTRY();
                        // The lookup throws KeyNotFoundException when the number has no entry, and
                        // the catch then skips the item.
                        dbEntry = GetXMLData(a_data[iParameter], dbSPPTabelle);

                        //ein gültiges Item holen
                        int nLaufvariable = int.Parse(a_data[iParameter].communicationItem);

                        #region DataType, nPos
                        // The subtype decoding below matches ParameterWerteAuslesen, so a value
                        // read and then written back lands on the same bits.
                        DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                        int nSubtype = 0;

                        int nSubtypeBit = 0;
                        int nBitValue = 0;

                        int nFirstComma = 0;
                        int nBitSubtype = 0;

                        int nBitValueConfig = 99999;

                        if (dbEntry.strSubType != "")
                        {
                            if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))   //String-Value
                            {
                                nSubtype = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nBitSubtype = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nFirstComma = dbEntry.strSubType.IndexOf(',');
                                nBitValueConfig = int.Parse(dbEntry.strSubType.Substring(nFirstComma + 1));
                                nSubtypeBit = int.Parse(dbEntry.strSubType.Substring(0, nFirstComma));
                                nBitValue = (1 << nSubtypeBit);
                            }
                            else
                            {
                                nSubtypeBit = int.Parse(dbEntry.strSubType);
                                nBitValue = (1 << nSubtypeBit);
                            }
                        }
                        #endregion

                        #region Paramater Requestlist Clone Link Sonderlogik
                        // Starts true, and is turned false only for the first tree item of a
                        // linked number. That first occurrence is not written itself; a later one
                        // with the same number writes the shared bytes.
                        bool blValueNotSetSpecials = true;
                        paramToBeCopied = (IBaseParameter)a_data[iParameter];

                        // Linking applies only to items that have HIDDEN or ENABLED set. An item
                        // with neither is written directly even when its number is in the linked
                        // list.
                        if (((int)a_data[iParameter].parameterFlags & (int)PARAMETER_HIDDEN) == (int)PARAMETER_HIDDEN ||
                            ((int)a_data[iParameter].parameterFlags & (int)PARAMETER_ENABLED) == (int)PARAMETER_ENABLED)
                        {
                            for (int iLinkParameterID = 0; iLinkParameterID < aDoppelteSDCEintraegeMitAndererRange.Length; iLinkParameterID++)
                            {
                                if (nLaufvariable == aDoppelteSDCEintraegeMitAndererRange[iLinkParameterID])
                                {
                                    blValueNotSetSpecials = false;
                                    // Example with item number 9 at a_data indexes 40 and 75: at
                                    // 40 the row is still 0, so it is marked and 40 is remembered
                                    // and nothing is written. At 75 the else branch runs.
                                    if (arrayLinkedParaCounter[iLinkParameterID, 0] == 0)  // first run, register first parameter
                                    {
                                        arrayLinkedParaCounter[iLinkParameterID, 0] = 1; // count this round #
                                        arrayLinkedParaCounter[iLinkParameterID, 1] = iParameter;  // store the position to be used on second run
                                    }
                                    else    // 2nd round with an actually linked parameter
                                    {
                                        // Every later occurrence, not only the second, compares
                                        // itself with the remembered first item, because the row
                                        // stays at 1.
                                        blValueNotSetSpecials = true;
                                        int iFirstParameter = arrayLinkedParaCounter[iLinkParameterID, 1];
                                        // a linked parameter still at its default value takes over the value of the first one
                                        if (a_data[iParameter].intValue != a_data[iFirstParameter].intValue && a_data[iParameter].intValue == Convert.ToInt32(a_data[iParameter].defaultValue))
                                        {
                                            a_data[iParameter].intValue = a_data[iFirstParameter].intValue;
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // Abbild-Schreiberei on
                        byte byValue = 0;

                        // False only for a first linked occurrence, which then skips the write
                        // entirely.
                        if (blValueNotSetSpecials)
                        {
                            // For numbers in either shared list, another tree item with the same
                            // communicationItem can supply the value to write.
                            if (aDoppelteSDCEintraegeMitAndererRange.Contains(nLaufvariable) || aDoppelteSDCEintraegeOhneAndererRange.Contains(nLaufvariable))
                            {
                                var foundParameter = a_data.Where(c => c is IBaseParameter && c.communicationItem == ((ITreeItem)paramToBeCopied).communicationItem);
                                if (foundParameter.Count() > 1)
                                {
                                    // Only items whose Value differs from the current one are
                                    // candidates. When all sharing items agree, the current item
                                    // is written unchanged.
                                    var unequalParameter = foundParameter.Where(x => x.Value != ((ITreeItem)paramToBeCopied).Value);
                                    if (unequalParameter.Count() > 0)
                                    {
                                        // A candidate qualifies when its flags contain any bit
                                        // other than HIDDEN. First throws when none qualifies, and
                                        // the empty catch keeps the current item as the source.
                                        var changeableUnequalParameter = unequalParameter.Where(s => ((int)s.parameterFlags & ~(int)PARAMETER_HIDDEN) != 0);

                                        try
                                        {
                                            paramToBeCopied = (IBaseParameter)changeableUnequalParameter.First();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                            ITreeItem itemToBeCopied = (ITreeItem)paramToBeCopied;

                            #region switch
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    //einfach der Wert kopiert
                                    try
                                    {
                                        // Convert.ToByte accepts only 0–255. A negative or larger
                                        // value throws OverflowException and goes to the special
                                        // handling below.
                                        byValue = Convert.ToByte(itemToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = byValue;
                                    }
                                    catch (OverflowException)  // 135, 255 out of range
                                    {
                                        // Only in the device-configuration action does parameter
                                        // id 6 accept values above 255. The low 8 bits go into the
                                        // byte, and the part above bit 12 (values ≥ 4096) or bit 8
                                        // is written to parameter id 8. For example, 0x0305 →
                                        // byte 0x05, status 3.
                                        if ((action == TV4Interfaces.TTV4Action.LoadFile) && ((paramToBeCopied.id == 6) && (itemToBeCopied.intValue > 0xFF)))  // SensorConfig
                                        {
                                            // For 0x1234 (at least 0x1000), the byte becomes 0x34
                                            // and the status becomes 0x1000 >> 12 = 1.
                                            int ChannelStatus = 0;
                                            if (itemToBeCopied.intValue >= 0x1000) // > 4095
                                            {
                                                byValue = Convert.ToByte(itemToBeCopied.intValue & 0xFF);
                                                ChannelStatus = (itemToBeCopied.intValue & ~0xFFF) >> 12;
                                            }
                                            else // 256 - 4095        
                                            {
                                                byValue = Convert.ToByte(itemToBeCopied.intValue & 0xFF);
                                                ChannelStatus = (itemToBeCopied.intValue & ~0xFF) >> 8;
                                            }
                                            var foundIDs = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                            if (foundIDs.Count() > 0)
                                            {
                                                // The status is stored only on the tree item. It
                                                // reaches the image only if parameter 8's own
                                                // iteration comes after this one in a_data.
                                                foundIDs.First().intValue = ChannelStatus;  // Write channel status into Parameter 8
                                            }
                                        }
                                        // When the special case does not apply, byValue is still 0
                                        // from its initialisation, so an out-of-range Byte value
                                        // writes 0 into the image.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = byValue;
                                    }
                                    break;

                                case DataType.BitsInByte:
                                    // For bits 8–15 the two bytes are combined low byte first, the
                                    // bit is cleared and set again, and both bytes are written
                                    // back. A 0 or 1 value changes only that bit.
                                    if (nSubtypeBit > 7)
                                    {
                                        int modValue = 0;
                                        byValue = Convert.ToByte(itemToBeCopied.intValue);
                                        modValue = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        modValue += ((Regler.aDatentraegerabbild[dbEntry.nPos + 1]) << 8);
                                        modValue &= ~nBitValue;
                                        modValue |= byValue << nSubtypeBit;
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(modValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(modValue >> 8);
                                    }
                                    else
                                    {
                                        // For bits 0–7 only the byte at nPos changes: the bit is
                                        // cleared first, so writing 0 really resets it.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitValue);
                                        byValue = Convert.ToByte(itemToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (byValue << nSubtypeBit));
                                    }
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    int bitValueToWriteCoded = 0;
                                    int bitValueToWriteStarred = 0;
                                    // The tree value maps to the two bits as 2 → (0, 0), 1 → (1,
                                    // 1) and 0 → (0, 1). Any other value 3–255 keeps both at 0,
                                    // the same as 2. A value above 255 throws and nothing is
                                    // written.
                                    if (Convert.ToByte(itemToBeCopied.intValue) == 2)  //config = starred = 0
                                    {
                                        bitValueToWriteCoded = 0x00;
                                        bitValueToWriteStarred = 0x00;
                                    }
                                    if (Convert.ToByte(itemToBeCopied.intValue) == 1)  // Stop
                                    {
                                        bitValueToWriteCoded = 0x01;
                                        bitValueToWriteStarred = 0x01;
                                    }
                                    if (Convert.ToByte(itemToBeCopied.intValue) == 0)  // Control
                                    {
                                        bitValueToWriteCoded = 0x00;
                                        bitValueToWriteStarred = 0x01;
                                    }
                                    // Both the value bytes at nPos and the flag bytes at the
                                    // subtype offset are updated with the same bit number, each
                                    // pair combined low byte first.
                                    if (nSubtypeBit > 7)
                                    {
                                        int modValueCoded = 0;
                                        int modValueStarred = 0;

                                        modValueCoded = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        modValueCoded += ((Regler.aDatentraegerabbild[dbEntry.nPos + 1]) << 8);
                                        modValueStarred += Regler.aDatentraegerabbild[nBitValueConfig];
                                        modValueStarred += ((Regler.aDatentraegerabbild[nBitValueConfig + 1]) << 8);
                                        modValueCoded &= ~nBitValue;
                                        modValueStarred &= ~nBitValue;
                                        modValueCoded |= bitValueToWriteCoded << nSubtypeBit;
                                        modValueStarred |= bitValueToWriteStarred << nSubtypeBit;
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(modValueCoded);
                                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(modValueCoded >> 8);
                                        Regler.aDatentraegerabbild[nBitValueConfig] = (byte)(modValueStarred);
                                        Regler.aDatentraegerabbild[nBitValueConfig + 1] = (byte)(modValueStarred >> 8);
                                    }
                                    else
                                    {
                                        // For bits 0–7, one byte at each of the two positions is
                                        // cleared and then set.
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitValue);
                                        Regler.aDatentraegerabbild[nBitValueConfig] = (byte)(Regler.aDatentraegerabbild[nBitValueConfig] & ~nBitValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (bitValueToWriteCoded << nSubtypeBit));
                                        Regler.aDatentraegerabbild[nBitValueConfig] = (byte)(Regler.aDatentraegerabbild[nBitValueConfig] | (bitValueToWriteStarred << nSubtypeBit));
                                    }
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Subtype 1 keeps the top bit and ORs the value into the low
                                    // seven bits. Any other subtype keeps the low seven bits and
                                    // ORs the value unshifted, so only 0 or 128 lands on the top
                                    // bit.
                                    if (nBitSubtype == 1)
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(itemToBeCopied.intValue)));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(itemToBeCopied.intValue)));
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Values outside 0–65535 throw, and the catch skips the item.
                                    // GetBytes of the int gives four bytes, and only the first two
                                    // are copied.
                                    int nValue = Convert.ToUInt16(itemToBeCopied.intValue);
                                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;

                                case DataType.ByteTemp: // value [-30, 204], save [0,234]
                                    int iValue = Convert.ToInt16(itemToBeCopied.intValue);
                                    // Inverse of the read mapping: −30 to 204 adds 30, so −30
                                    // becomes 0. Lower values add 285, so −40 becomes 245. A value
                                    // that lands outside 0–255, such as 250 + 285, throws in
                                    // Convert.ToByte.
                                    nValue = (-30 <= iValue && iValue <= 204) ? iValue + 30 : iValue + 285;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                                    break;

                                case DataType.ByteRoomRef:
                                    // Doubles and truncates toward zero: 20.5 gives 41, and 20.7
                                    // also gives 41.
                                    nValue = (int)(itemToBeCopied.doubleValue * 2);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                                    break;

                                case DataType.DayOfYear:
                                    //konvertieren von Datum zu nTag-nr
                                    nValue = GetDate(itemToBeCopied.Value);
                                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    break;

                                case DataType.Text:
                                    //Encoding string to byte[]
                                    byte[] byStrText = Encoding.ASCII.GetBytes(itemToBeCopied.Value);
                                    //kopieren des string-inhalt in dbEntry aus dbSPPTabelle
                                    for (int i = 0; i < nSubtype; i++)
                                    {
                                        // Exactly nSubtype bytes are written: a longer text is cut
                                        // off, and a shorter one is padded with 0 bytes.
                                        // Characters outside ASCII are encoded by Encoding.ASCII
                                        // as '?'.
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < byStrText.Length) ? byStrText[i] : (byte)0;
                                    }
                                    break;

                                case DataType.ByteArray:
                                    int nLen = itemToBeCopied.Value.Length;
                                    string strTemp = itemToBeCopied.Value;
                                    //auffüllen mit 0 
                                    for (int i = nLen; i < (nSubtype * 2); i++)
                                    {
                                        // Pads on the right with '0' up to two digits per byte, so
                                        // "ABC" with nSubtype 2 becomes "ABC0" and writes 0xAB,
                                        // 0xC0. Characters beyond 2 × nSubtype are ignored.
                                        strTemp += "0";
                                    }
                                    //kopieren des string-inhalts (strTemp) in dbEntry aus dbSPPTabelle
                                    for (int i = 0; i < nSubtype; i++)
                                    {
                                        // A non-hex pair throws FormatException and the catch
                                        // skips the rest of this item, but bytes already written
                                        // stay changed.
                                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strTemp.Substring(i * 2, 2), 16);
                                    }
                                    break;
                            }

                            #endregion switch
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion


        #region ParameterWerteInAltesReglerabbildKopieren (old device generation copy)
        //Alte Parameterwerte aus dem Altgeraet ins Reglerabbild kopieren
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Copies an older device's entries into the image in two passes. The first writes bit
            // ranges and table-mapped values and collects entries listed in
            // liEditierteWerteLautDatei. The second writes those collected entries again, so their
            // values win over the first pass.
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liOld2No = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();  //Parameter ohne Eintrag in der dbSPPTabelle
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liOld2New = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();  //Parameter zur Nachbearbeitung

            // Each entry runs in its own try, so an Id that does not parse or has no current
            // parameter is skipped.
            for (int iOldParameter = 0; iOldParameter < Olda_data.Count; iOldParameter++)
            {
                try
                {
                    //den aktuellen Wert zur id aus dem alten Modell(.cda) holen
                    string sValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[iOldParameter].Id)]).Value;
                    // The unrounded text is kept because ByteRoomRef needs its half step and Text
                    // needs the full string.
                    string sValueOriginal = sValue;
                    if (sValue.Contains(".") == true)
                    {
                        // Values from the old model can arrive as float text. Anything containing
                        // ".999" is rounded up (4.999 → 5); any other fraction is cut off (4.5 →
                        // 4). Only the integer part goes into the image, except that a half-step room
                        // value (ByteRoomRef) keeps its half and a text (Text) all of it.
                        if (sValue.Contains(".999") == true)  //round up float-values, casting error
                        { sValue = (int.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString(); }  //Parameter Rundungsfehler: 0.999 wird zu 1
                        else { sValue = sValue.Substring(0, sValue.IndexOf(".")); }  //Parameter Rundungsfehler: Wert wird abgeschnitten 1.999 wird zu 1
                    }

                    //wert für jedes Item aus dem alten Generator(.cda) in Reglerabbild kopieren
                    if (!lisInKonsistenteFlagVar.Contains(Olda_data[iOldParameter].Id))
                    {
                        //"Dauerfunktion" St.3xx
                        if ((int.Parse(Olda_data[iOldParameter].Id) > 300) && (int.Parse(Olda_data[iOldParameter].Id) < 324))
                        {
                            // Example Id 310: bit position 10, so bit 10 % 8 = 2 of byte 4 + 10 /
                            // 8 = 5. Ids 301–323 cover bytes 4–6. The value is ORed in, so the
                            // byte must start at 0.
                            int peSt = 300;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 4 + (peBitPos / 8);

                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Startfunktion" St.4xx
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 400) && (int.Parse(Olda_data[iOldParameter].Id) < 424))
                        {
                            // Ids 401–423 use the same scheme starting at byte 7 and covering
                            // bytes 7–9. Id 409 sets bit 1 of byte 8.
                            int peSt = 400;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 7 + (peBitPos / 8);

                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"ControlHold" St.500
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 2300) && (int.Parse(Olda_data[iOldParameter].Id) < 2324))
                        {
                            // Ids 2301–2323 are offset by 500, so Id 2305 gives position 1805, bit
                            // 5 of byte 25 + 225 = 250. The bit is cleared before ORing because
                            // that byte is outside the zeroed ranges.
                            int peSt = 500;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 25 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] &= (byte)~(1 << iBit);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Grenzwert 1 SET" St.600
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 600) && (int.Parse(Olda_data[iOldParameter].Id) < 624))
                        {
                            // Ids 601–623 map to bytes 10–12 in the same way, ORed into zeroed
                            // bytes.
                            int peSt = 600;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 10 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Grenzwert 2 SET" St.700
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 700) && (int.Parse(Olda_data[iOldParameter].Id) < 724))
                        {
                            // Ids 701–723 map to bytes 13–15.
                            int peSt = 700;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 13 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Grenzwert 3 SET" St.800
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 800) && (int.Parse(Olda_data[iOldParameter].Id) < 824))
                        {
                            // Ids 801–823 map to bytes 16–18.
                            int peSt = 800;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 16 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Grenzwert 4 SET" St.900
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 900) && (int.Parse(Olda_data[iOldParameter].Id) < 924))
                        {
                            // Ids 901–923 map to bytes 19–21.
                            int peSt = 900;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 19 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Grenzwert 5 SET" St.1000
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 1000) && (int.Parse(Olda_data[iOldParameter].Id) < 1024))
                        {
                            // Ids 1001–1023 map to bytes 22–24, the end of the first zeroed range.
                            int peSt = 1000;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 22 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        //"Grenzwert E1 NOT CLOSED ENABLE 4xx
                        else if ((int.Parse(Olda_data[iOldParameter].Id) > 2412) && (int.Parse(Olda_data[iOldParameter].Id) < 2436))
                        {
                            // Ids 2413–2435 map to bytes 323–325 of the second zeroed range. Id
                            // 2420 gives position 8, bit 0 of byte 324.
                            int peSt = 2412;
                            int peBitPos = Convert.ToInt32(Olda_data[iOldParameter].Id) - peSt;
                            int iBit = peBitPos % 8;
                            int iByte = 323 + (peBitPos / 8);
                            Regler.aDatentraegerabbild[iByte] |= (byte)((Convert.ToInt32(sValue) << iBit) & 0xFF);
                        }
                        else
                        {
                            // The Id is normalised through int.Parse, so "0042" is looked up as
                            // "42". Bit-range Ids never get here, so they are never collected.
                            if (liEditierteWerteLautDatei.Contains(int.Parse(Olda_data[iOldParameter].Id).ToString()))  // nur die seltenen Werte von Interesse holen fuer eine potentielle Nachbearbeitung
                            {
                                liOld2New.Add(Olda_data[iOldParameter]);
                            }


                            //ist die .cda-ID im SPPTabelle enthalten, und wird dieses ID auf den Regler geschrieben
                            if (dbSPPTabelle.ContainsKey(Olda_data[iOldParameter].communicationItem))
                            {
                                DB_ENTRY dbEntry = dbSPPTabelle[Olda_data[iOldParameter].communicationItem];
                                // The first pass writes entries marked for offline writing or
                                // reading. The second pass requires offline writing.
                                if ((dbEntry.bOfflineWrite == true) || (dbEntry.bOfflineRead == true))
                                {
                                    //Bus1-Datentyp = strType auf Speicher mappen
                                    string strID = Olda_data[iOldParameter].communicationItem;
                                    DB_ENTRY dbEntryNew = dbSPPTabelle[strID];
                                    // The type code is parsed three times from the same entry.
                                    // Only ByteRoomRef and Text receive the unrounded text, all
                                    // other types the rounded or cut integer text.
                                    InsertItemToOldAbbild((DataType)int.Parse(dbEntryNew.strType), ((DataType)int.Parse(dbEntryNew.strType) == DataType.ByteRoomRef || (DataType)int.Parse(dbEntryNew.strType) == DataType.Text) ? sValueOriginal : sValue, dbEntryNew, Regler, Olda_data[iOldParameter]);
                                }
                            }
                            else
                            {
                                liOld2No.Add(Olda_data[iOldParameter]);  // Parameter ohne Eintrag in der dbSPPTabelle sammeln
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            List<string> liOld2NoID = new List<string>();

            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                // Builds "&10", "&11" and so on, the communicationItem form that marks an entry
                // for skipping in the second pass.
                liOld2NoID.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
            }

            //Nachbearbeitung
            for (int i = 0; i < liOld2New.Count; i++)
            {
                try
                {
                // Entries whose item is one of the '&' flag strings are not written again.
                if (!liOld2NoID.Contains(liOld2New[i].communicationItem))
                {
                    //Parameter.Value suchen
                    int id = int.Parse(liOld2New[i].Id);
                    // The value is read afresh from the current parameter table and rounded with
                    // the same rule as in the first pass.
                    string sValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[id]).Value;
                    string sValueOriginal = sValue;
                    if (sValue.Contains(".") == true)
                    {
                        if (sValue.Contains(".999") == true)
                        { sValue = (int.Parse(sValue.Substring(0, sValue.IndexOf("."))) + 1).ToString(); }
                        else { sValue = sValue.Substring(0, sValue.IndexOf(".")); }
                    }

                    //Bus1-Address (in CommunicationItem)
                    if (dbSPPTabelle.ContainsKey(liOld2New[i].communicationItem))
                    {
                        // Unlike the first pass, an entry marked only for offline reading is not
                        // written here.
                        if (dbSPPTabelle[liOld2New[i].communicationItem].bOfflineWrite == true)
                        {
                            //Bus1-Datentyp = strType auf Speicher mappen
                            string strID = liOld2New[i].communicationItem;
                            DB_ENTRY dbEntryNew = dbSPPTabelle[strID];

                            InsertItemToOldAbbild((DataType)int.Parse(dbEntryNew.strType), ((DataType)int.Parse(dbEntryNew.strType) == DataType.ByteRoomRef || (DataType)int.Parse(dbEntryNew.strType) == DataType.Text) ? sValueOriginal : sValue, dbEntryNew, Regler, liOld2New[i]);
                        }
                    }
                    else
                    {
                        // An item such as "&57" not found in the table is resolved through the old
                        // entry whose Id is "57", and that entry's communicationItem selects the
                        // DB_ENTRY.
                        string flagIDStr = liOld2New[i].communicationItem.Replace("&", "");
                        for (int iSearchId = 0; iSearchId < Olda_data.Count; iSearchId++)
                        {
                            if (Olda_data[iSearchId].Id == flagIDStr)
                            {
                                //If yes, get DB_ENTRY
                                string strID = Olda_data[iSearchId].communicationItem;
                                // A referenced entry without a table row or without offline write
                                // ends the search, and nothing is written.
                                if (!dbSPPTabelle.ContainsKey(strID)) break;

                                DB_ENTRY dbEntryFlag = dbSPPTabelle[strID];

                                if (!dbEntryFlag.bOfflineWrite) break;

                                //Bus1-Datentyp = strType auf Speicher mappen
                                InsertItemToOldAbbild((DataType)int.Parse(dbEntryFlag.strType), ((DataType)int.Parse(dbEntryFlag.strType) == DataType.ByteRoomRef || (DataType)int.Parse(dbEntryFlag.strType) == DataType.Text) ? sValueOriginal : sValue, dbEntryFlag, Regler, liOld2New[i]);

                                // Only the first old entry with that Id is used.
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
        /// Upper-case hex digits indexed by a nibble value 0–15, used by both hex encoders.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Writes one text value from the old device into the image, according to the entry's type.
        /// Parse failures throw to the caller's try, which skips the entry, and bytes written
        /// before the failure stay changed.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte byValue = 0;

            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A value containing any of the letters a–f is parsed as hex, for example "1A"
                    // gives 26 and "FF" gives 255. Digits-only text is decimal, so "12" gives 12,
                    // not 18.
                    if (sValue.IndexOfAny(new[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)  // Hex-String-Value
                    {
                        byValue = Convert.ToByte(sValue, 16);//"FF"
                    }
                    else  // Normaler Wert
                    {
                        byValue = Convert.ToByte(sValue);
                    }

                    Regler.aDatentraegerabbild[dbEntry.nPos] = byValue;
                    break;

                case DataType.BitsInByte:
                    // The bit number is parsed here. An empty subtype throws FormatException and
                    // nothing is written.
                    int nSubtypeBit = int.Parse(dbEntry.strSubType);
                    int nBitValue = (1 << nSubtypeBit);
                    if (nSubtypeBit > 7)
                    {
                        int modValueCoded = 0;
                        byValue = Convert.ToByte(sValue);
                        modValueCoded = Regler.aDatentraegerabbild[dbEntry.nPos];
                        modValueCoded += ((Regler.aDatentraegerabbild[dbEntry.nPos + 1]) << 8);
                        modValueCoded &= ~nBitValue;
                        modValueCoded |= byValue << nSubtypeBit;
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(modValueCoded);
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(modValueCoded >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitValue);
                        byValue = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (byValue << nSubtypeBit));
                    }
                    break;

                case DataType.ByteWMZ1ModeOrTariff:
                    // The half of the byte is chosen by the old entry's Id instead of by the
                    // subtype. Id 832 keeps the top bit and ORs into the low bits, 856 does the
                    // reverse, and any other Id leaves the byte unchanged.
                    if (Olda_data.Id == "832")  // rd_adapt_fast_guard_2_disable
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(sValue)));
                    }
                    else if (Olda_data.Id == "856")  // rd_input3_lock_sensor_fail Fühlerbruch Eing 3
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (Convert.ToByte(sValue)));
                    }
                    break;

                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    // Decimal text 0–65535 only, and the two low bytes of the int are stored.
                    int nValue = Convert.ToUInt16(sValue);
                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;

                case DataType.ByteTemp: // Value [-30, 204], save [0,234]
                    int iValue = Convert.ToInt16(sValue);
                    // Same temperature mapping as in the tree copy: "−40" is stored as 245.
                    nValue = (-30 <= iValue && iValue <= 204) ? iValue + 30 : iValue + 285;
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                    break;

                case DataType.ByteRoomRef:
                    // Parsed with the invariant culture, so "21.5" gives 43. A comma-decimal text
                    // would not parse that way.
                    nValue = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                    break;

                case DataType.DayOfYear:
                    //konvertieren von Datum zu nTag-nr
                    nValue = GetDate(sValue);
                    // The text must be a day-of-year number. GetDate converts it for the current
                    // year, so 64 is stored as March 5 in a non-leap year.
                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;

                case DataType.Text:
                    // Same fixed-length ASCII write as the tree copy, with the length taken from
                    // the subtype.
                    int nSubtype = int.Parse(dbEntry.strSubType);
                    //Encoding string to byte[]
                    byte[] byStrText = Encoding.ASCII.GetBytes(sValue);
                    //kopieren des string-inhalts in dbEntry aus dbSPPTabelle
                    for (int i = 0; i < nSubtype; i++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < byStrText.Length) ? byStrText[i] : (byte)0;
                    }
                    break;

                case DataType.ByteArray:
                    // Same right-padded hex write as the tree copy.
                    nSubtype = int.Parse(dbEntry.strSubType);
                    int nLen = sValue.Length;
                    string strTemp = sValue;
                    //auffüllen mit 0
                    for (int i = nLen; i < (nSubtype * 2); i++)
                    {
                        strTemp += "0";
                    }
                    //kopieren des string-inhalts (strTemp) in dbEntry aus dbSPPTabelle
                    for (int i = 0; i < nSubtype; i++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strTemp.Substring(i * 2, 2), 16);
                    }
                    break;

                // These types are not written for old-device entries.
                case DataType.ErrMsgCodeFrom2Reg:
                case DataType.Int16IntelElement:
                default:
                    break;
            }
        }
        #endregion

        #region ParameterWerteInReglerabbildKopierenEinzeln
        //Parameterwert aus dem dialog ins reglerabbild kopieren, reglerabbild wird danach geschrieben
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes one tree item into the image, the same way the bulk copy does. There is no
            // linking of shared numbers and no LoadFile overflow handling, and every exception is
            // swallowed, so a failing value leaves the image unchanged from that point.
            try
            {
                if (a_data.communicationItem != null)
                {

                    //zuerst die entsprechenden Informationen aus der dbSPPTabelle holen, decl. im Memory-Modul
                    DB_ENTRY dbEntry = new DB_ENTRY();
                    // A missing table entry throws here, and the empty catch makes the call a
                    // no-op.
                    dbEntry = GetXMLData(a_data, dbSPPTabelle);

                    //ein gültiges Item holen
                    int nLaufvariable = int.Parse(a_data.communicationItem);

                    // Abbild-Schreiberei on
                    int bOK = 1;

                    #region DataType, nPos
                    DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                    int nSubtype = 0;

                    int nSubtypeBit = 0;
                    int nBitValue = 0;

                    int nFirstComma = 0;
                    int nBitSubtype = 0;

                    int nBitValueConfig = 99999;

                    if (dbEntry.strSubType != "")
                    {
                        if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))   //String-Value
                        {
                            nSubtype = int.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nBitSubtype = int.Parse(dbEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nFirstComma = dbEntry.strSubType.IndexOf(',');
                            nBitValueConfig = int.Parse(dbEntry.strSubType.Substring(nFirstComma + 1));
                            nSubtypeBit = int.Parse(dbEntry.strSubType.Substring(0, nFirstComma));
                            nBitValue = (1 << nSubtypeBit);
                        }
                        else
                        {
                            nSubtypeBit = int.Parse(dbEntry.strSubType);
                            nBitValue = (1 << nSubtypeBit);
                        }
                    }
                    #endregion
                    byte byValue = 0;

                    if (bOK != 0)
                    {
                        #region switch

                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                //einfach der Wert kopiert
                                byValue = Convert.ToByte(a_data.intValue);
                                // An out-of-range value throws before the assignment, so the byte
                                // keeps its previous content instead of becoming 0 as in the bulk
                                // copy.
                                Regler.aDatentraegerabbild[dbEntry.nPos] = byValue;
                                break;

                            case DataType.ErrMsgCodeFrom2Reg:
                                int bitValueToWriteCoded = 0;
                                int bitValueToWriteStarred = 0;
                                // Same three-way mapping to value and flag bits as in the bulk
                                // copy.
                                if (Convert.ToByte(a_data.intValue) == 2)  //config = starred = 0
                                {
                                    bitValueToWriteCoded = 0x00;
                                    bitValueToWriteStarred = 0x00;
                                }
                                if (Convert.ToByte(a_data.intValue) == 1)  // Stop
                                {
                                    bitValueToWriteCoded = 0x01;
                                    bitValueToWriteStarred = 0x01;
                                }
                                if (Convert.ToByte(a_data.intValue) == 0)  // Control
                                {
                                    bitValueToWriteCoded = 0x00;
                                    bitValueToWriteStarred = 0x01;
                                }
                                if (nSubtypeBit > 7)
                                {
                                    int modValueCoded = 0;
                                    int modValueStarred = 0;

                                    modValueCoded = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    modValueCoded += ((Regler.aDatentraegerabbild[dbEntry.nPos + 1]) << 8);
                                    modValueStarred += Regler.aDatentraegerabbild[nBitValueConfig];
                                    modValueStarred += ((Regler.aDatentraegerabbild[nBitValueConfig + 1]) << 8);
                                    modValueCoded &= ~nBitValue;
                                    modValueStarred &= ~nBitValue;
                                    modValueCoded |= bitValueToWriteCoded << nSubtypeBit;
                                    modValueStarred |= bitValueToWriteStarred << nSubtypeBit;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(modValueCoded);
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(modValueCoded >> 8);
                                    Regler.aDatentraegerabbild[nBitValueConfig] = (byte)(modValueStarred);
                                    Regler.aDatentraegerabbild[nBitValueConfig + 1] = (byte)(modValueStarred >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitValue);
                                    Regler.aDatentraegerabbild[nBitValueConfig] = (byte)(Regler.aDatentraegerabbild[nBitValueConfig] & ~nBitValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (bitValueToWriteCoded << nSubtypeBit));
                                    Regler.aDatentraegerabbild[nBitValueConfig] = (byte)(Regler.aDatentraegerabbild[nBitValueConfig] | (bitValueToWriteStarred << nSubtypeBit));
                                }
                                break;

                            case DataType.BitsInByte:
                                if (nSubtypeBit > 7)
                                {
                                    int modValue = 0;
                                    byValue = Convert.ToByte(a_data.intValue);
                                    modValue = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    modValue += ((Regler.aDatentraegerabbild[dbEntry.nPos + 1]) << 8);
                                    modValue &= ~nBitValue;
                                    modValue |= byValue << nSubtypeBit;
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(modValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(modValue >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitValue);
                                    byValue = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (byValue << nSubtypeBit));
                                }
                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nBitSubtype == 1)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ((Convert.ToByte(a_data.intValue))));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | ((Convert.ToByte(a_data.intValue))));
                                }
                                break;

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Throws for negative values or values above 65535, and nothing is
                                // written.
                                int nValue = Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;

                            case DataType.ByteTemp: // Value [-30, 204], save [0,234]
                                int iValue = Convert.ToInt16(a_data.intValue);
                                // Same −30 to 204 offset mapping as the other writers.
                                nValue = (-30 <= iValue && iValue <= 204) ? iValue + 30 : iValue + 285;
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                                break;

                            case DataType.ByteRoomRef:
                                // Half-degree encoding: 19.5 is stored as 39.
                                nValue = (int)(a_data.doubleValue * 2);
                                Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                                break;

                            case DataType.DayOfYear:
                                // Converts a day-of-year number back to month and day for the
                                // current year.
                                nValue = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                break;

                            case DataType.Text:
                                // Fixed-length ASCII, truncated or padded with 0 bytes.
                                byte[] byStrText = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int i = 0; i < nSubtype; i++)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos + i] = (i < byStrText.Length) ? byStrText[i] : (byte)0;
                                }
                                break;

                            case DataType.ByteArray:
                                // Right-padded with '0' to two hex digits per byte before parsing.
                                int nLen = a_data.Value.Length;
                                string strTemp = a_data.Value;
                                for (int i = nLen; i < (nSubtype * 2); ++i)
                                {
                                    strTemp += "0";
                                }
                                for (int i = 0; i < nSubtype; ++i)
                                {
                                    Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(strTemp.Substring(i * 2, 2), 16);
                                }
                                break;
                        }

                        #endregion switch
                    }
                }
                
            }
            catch (Exception)
            {
            }
        }
        #endregion




        #region typconvert - DB_ENTRY - dbSPPTabelle

        /// <summary>
        /// The item's communicationItem is converted to an int key. A key missing from the table
        /// throws KeyNotFoundException, which each caller's catch turns into skipping the item.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int index = Convert.ToInt32(stTreeItem.communicationItem);

            return dbSPPTabelle[index];
        }

        /// <summary>
        /// Turns a month and day into a day-of-year string for the current year. Month 3, day 5
        /// gives 31 + 28 + 5 = 64, or 65 in a leap year. It always returns 0, and the result is
        /// passed back through strDatex.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            //konvertieren von Monat und Tag zu Tag-nr in strDatex
            for (int index = 1; index < nMonth; index++)
            {
                // Months before nMonth are added, so month 1 adds nothing. A month above 13 makes
                // DaysInMonth throw, which the caller's catch handles.
                nDay += System.DateTime.DaysInMonth(System.DateTime.Now.Year, index);
            }
            strDatex = nDay.ToString();

            // Writes the computed day number to the trace listeners on every decode.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear for the current year. It returns month &lt;&lt; 8 plus day, for
        /// example 64 gives (3 &lt;&lt; 8) + 5 = 773 in a non-leap year.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nMonth = 1;
            int nDay = 0;
            int nSum = 0;
            int nGetDay = Convert.ToInt32(strDatum);

            while (true)
            {
                // Adds whole months until the running total reaches the day number. A number
                // beyond the year's last day pushes the month to 13, and DaysInMonth then throws.
                nSum += System.DateTime.DaysInMonth(System.DateTime.Now.Year, nMonth);
                if (nSum >= nGetDay) { break; }
                ++nMonth;
            }
            // Subtracting the last month again leaves the days before it. Day 64 gives 90 − 31 =
            // 59, so the day is 64 − 59 = 5. Day number 0 yields month 1, day 0.
            nSum -= System.DateTime.DaysInMonth(System.DateTime.Now.Year, nMonth);
            nDay = nGetDay - nSum;
            return (nMonth << 8) + nDay;
        }

        #endregion


        #region Sichtbarkeit und Defaultwerte
        //dabei darauf achten, dass Ids mehrmals auftreten

        static private int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        //Verriegelungen (Sichtbarkeiten) aus dem Reglerabbild auf die Parameter übertragen
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Applies the visibility structs to the tree by advancing one index in a fixed order:
            // overviews, PA groups, time programs, manual items and finally the WMZ block. There
            // is no try here, so a tree that does not match that layout throws out of
            // ReglerdatenImportieren.
            int nIndex = 0;
            int nLaufvariable = 0;

            // No protocol selected: no flags change.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            // The struct copy shares its arrays with Regler, and the method only reads them.
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;

            //Anfang des Reglerabbildes suchen
            while (a_data[nIndex++].name != "STARTREGLERABBILD")
            {
            }

            //Control Overviews
            for (int iCO = 0; iCO < stSichtbarkeit.nCOAnzahl; iCO++)
            {
                // Each overview starts at a directory item, followed by one numeric-named item,
                // then its function blocks.
                COStruct stCO = stSichtbarkeit.astCOs[iCO];
                if (stCO.bSichtbar == 1)
                    a_data[nIndex].directoryFlags |= DIRECTORY_VISIBLE;
                else
                    a_data[nIndex].directoryFlags &= ~DIRECTORY_VISIBLE;
                nIndex++;
                // The parse result is discarded, but a non-numeric name throws FormatException and
                // stops the walk.
                Convert.ToInt32(a_data[nIndex].name);
                nIndex++;

                // Every function-block item gets ENABLED from its overview and HIDDEN from its own
                // byte, so an enabled overview can still contain hidden blocks.
                for (int iFB = 0; iFB < stCO.nFBAnzahl; iFB++)
                {
                    if (stCO.bSichtbar == 1)
                        a_data[nIndex].parameterFlags |= PARAMETER_ENABLED;
                    else
                        a_data[nIndex].parameterFlags &= ~PARAMETER_ENABLED;

                    FBStruct stFB = stCO.astFBs[iFB];
                    if (stFB.bSichtbar == 1)
                        a_data[nIndex].parameterFlags &= ~PARAMETER_HIDDEN;
                    else
                        a_data[nIndex].parameterFlags |= PARAMETER_HIDDEN;
                    // Skips the block item and the item following it, landing on the first block
                    // parameter.
                    nIndex += 2;

                    // A count of 0 hides every item up to the FBPARAMETERENDE marker and then
                    // steps past the marker. If that marker is missing, the index runs past the
                    // list and throws.
                    if (stFB.nFBParameterAnzahl == 0)
                    {
                        //alle Parameter des Funktionsblocks ausblenden
                        while (a_data[nIndex].name != "FBPARAMETERENDE")
                        {
                            if (stCO.bSichtbar == 1)
                                a_data[nIndex].parameterFlags |= PARAMETER_ENABLED;
                            else
                                a_data[nIndex].parameterFlags &= ~PARAMETER_ENABLED;
                            a_data[nIndex++].parameterFlags |= PARAMETER_HIDDEN;
                        }
                        nIndex++;
                    }
                    else
                    {
                        // A positive count consumes exactly that many items and then one more,
                        // assumed to be the end marker. A count that disagrees with the tree
                        // shifts everything after it.
                        for (int iFBParameter = 0; iFBParameter < stFB.nFBParameterAnzahl; iFBParameter++)
                        {
                            if (stCO.bSichtbar == 1)
                                a_data[nIndex].parameterFlags |= PARAMETER_ENABLED;
                            else
                                a_data[nIndex].parameterFlags &= ~PARAMETER_ENABLED;

                            if (stFB.aFBParameterSichtbar[iFBParameter] == 1)
                                a_data[nIndex].parameterFlags &= ~PARAMETER_HIDDEN;
                            else
                                a_data[nIndex].parameterFlags |= PARAMETER_HIDDEN;
                            nIndex++;
                        }
                        nIndex++;
                    }
                }
            }

            //PA-Parameter
            for (int iPA = 0; iPA < stSichtbarkeit.nPAAnzahl; iPA++)
            {
                // Each PA group is a directory item, one numeric-named item, and then
                // nParameterAnzahl parameter items with no end marker.
                PAStruct stPA = stSichtbarkeit.astPAs[iPA];
                if (stPA.bSichtbar == 1)
                    a_data[nIndex].directoryFlags |= DIRECTORY_VISIBLE;
                else
                    a_data[nIndex].directoryFlags &= ~DIRECTORY_VISIBLE;
                nIndex++;
                // When the numeric item parses to 5, the directory before it is made visible even
                // if bSichtbar is not 1.
                if (Convert.ToInt32(a_data[nIndex].name) == 5)
                {
                    a_data[nIndex - 1].directoryFlags |= DIRECTORY_VISIBLE;
                }
                nIndex++;

                for (int iPAParameter = 0; iPAParameter < stPA.nParameterAnzahl; iPAParameter++)
                {
                    // A parameter is shown and enabled only when both the group byte and its own
                    // slot are 1. Otherwise it is hidden and disabled.
                    if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[iPAParameter] == 1)
                    {
                        a_data[nIndex].parameterFlags &= ~PARAMETER_HIDDEN;
                        a_data[nIndex].parameterFlags |= PARAMETER_ENABLED;
                    }
                    else
                    {
                        a_data[nIndex].parameterFlags |= PARAMETER_HIDDEN;
                        a_data[nIndex].parameterFlags &= ~PARAMETER_ENABLED;

                        // Items named PAPARAMETERDUMMY are hidden without the linked-number check,
                        // which needs a numeric communicationItem.
                        if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                        {
                            // For a hidden parameter with a linked number, a set range-error flag
                            // is cleared and its value is put back to the default, clamped into
                            // the limits. A default of "120" with maxValue 100 ends as 100.
                            nLaufvariable = int.Parse(a_data[nIndex].communicationItem);
                            for (int iLinkParameterID = 0; iLinkParameterID < aDoppelteSDCEintraegeMitAndererRange.Length; iLinkParameterID++)
                            {
                                if (nLaufvariable == aDoppelteSDCEintraegeMitAndererRange[iLinkParameterID])
                                {
                                    a_data[nIndex].parameterFlags &= ~PARAMETER_ENABLED;
                                    //Fehlerflags zurücksetzen und Defaultwert in die Grenzen setzen
                                    if (((int)a_data[nIndex].parameterFlags & (int)PARAMETER_ERROR) == (int)PARAMETER_ERROR)
                                    {
                                        a_data[nIndex].parameterFlags &= ~PARAMETER_RANGE_ERRORS;
                                        a_data[nIndex].parameterFlags &= ~PARAMETER_ERROR;
                                        a_data[nIndex].Value = a_data[nIndex].defaultValue;
                                        // The default is parsed with double.Parse in the current
                                        // culture before the clamping comparisons.
                                        if (double.Parse(a_data[nIndex].Value) < a_data[nIndex].minValue)
                                        {
                                            a_data[nIndex].doubleValue = a_data[nIndex].minValue;
                                        }
                                        else if (double.Parse(a_data[nIndex].Value) > a_data[nIndex].maxValue)
                                        {
                                            a_data[nIndex].doubleValue = a_data[nIndex].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    nIndex++;
                }
            }

            //Zeitprogramme
            byte[] aZPSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // Each time program takes the next item whose runtime type name, in upper case,
            // contains DIRECTORYTABLE, so items of other types between them are skipped.
            for (int iZP = 0; iZP < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; iZP++)
            {
                while (!a_data[nIndex].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    nIndex++;
                }
                if (aZPSichtbar[iZP] == 1)
                    a_data[nIndex].directoryFlags |= DIRECTORY_VISIBLE;
                else
                    a_data[nIndex].directoryFlags &= ~DIRECTORY_VISIBLE;
                nIndex++;
            }

            //Handbetrieb
            byte[] aHandSichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Searches for the HANDBETRIEBANFANG marker without a bound. If it is missing, the
            // walk throws.
            while (a_data[nIndex].name != "HANDBETRIEBANFANG")
            {
                nIndex++;
            }
            nIndex++;
            // Only ENABLED is set here, so the manual items keep whatever HIDDEN state they
            // already have.
            for (int iHand = 0; iHand < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; iHand++)
            {
                if (aHandSichtbar[iHand] == 1)
                    a_data[nIndex].parameterFlags |= PARAMETER_ENABLED;
                else
                    a_data[nIndex].parameterFlags &= ~PARAMETER_ENABLED;
                nIndex++;
            }

            //WMZ-Konvertierung
            while (nIndex < a_data.Count && a_data[nIndex].name != "ANFANGWMZCONVERSION")
            {
                nIndex++;
            }
            // The WMZ block is optional: without its marker the method ends after the manual
            // items.
            if (nIndex >= a_data.Count)
            {
                return;
            }

            // Items +1 to +7 after the marker hold the active switch, three variant switches and
            // three selections. Nonzero counts as true.
            bool blWMZAktiv = a_data[nIndex + 1].intValue != 0;
            bool blVariante1 = a_data[nIndex + 2].intValue != 0;
            bool blVariante2 = a_data[nIndex + 3].intValue != 0;
            bool blVariante3 = a_data[nIndex + 4].intValue != 0;
            int nAuswahl1 = a_data[nIndex + 5].intValue;
            int nAuswahl2 = a_data[nIndex + 6].intValue;
            int nAuswahl3 = a_data[nIndex + 7].intValue;

            // Items +8 to +11, +12 to +15 and +16 to +19 form three groups of four. The last two
            // groups are hidden and disabled first, so by default only the +8 group keeps its
            // flags.
            for (int i = 0; i < 4; i++)
            {
                a_data[nIndex + 12 + i].parameterFlags |= PARAMETER_HIDDEN;
                a_data[nIndex + 12 + i].parameterFlags &= ~PARAMETER_ENABLED;
                a_data[nIndex + 16 + i].parameterFlags |= PARAMETER_HIDDEN;
                a_data[nIndex + 16 + i].parameterFlags &= ~PARAMETER_ENABLED;
            }
            if (blWMZAktiv && blVariante2 && nAuswahl2 == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags |= PARAMETER_HIDDEN;
                    a_data[nIndex + 12 + i].parameterFlags &= ~PARAMETER_ENABLED;
                    a_data[nIndex + 16 + i].parameterFlags |= PARAMETER_HIDDEN;
                    a_data[nIndex + 16 + i].parameterFlags &= ~PARAMETER_ENABLED;
                }
            }
            // Variant 1 with selection 0 moves the +8 group's flags onto the +12 group and hides
            // the +8 and +16 groups.
            if (blWMZAktiv && blVariante1 && nAuswahl1 == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= PARAMETER_HIDDEN;
                    a_data[nIndex + 8 + i].parameterFlags &= ~PARAMETER_ENABLED;
                    a_data[nIndex + 16 + i].parameterFlags |= PARAMETER_HIDDEN;
                    a_data[nIndex + 16 + i].parameterFlags &= ~PARAMETER_ENABLED;
                }
            }
            // Runs after the variant 1 block. If both apply, the +8 flags copied here have already
            // been hidden, so the +16 group also ends hidden.
            if (blWMZAktiv && blVariante3 && nAuswahl3 == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 16 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= PARAMETER_HIDDEN;
                    a_data[nIndex + 8 + i].parameterFlags &= ~PARAMETER_ENABLED;
                    a_data[nIndex + 12 + i].parameterFlags |= PARAMETER_HIDDEN;
                    a_data[nIndex + 12 + i].parameterFlags &= ~PARAMETER_ENABLED;
                }
            }
        }

        //Fehlerflags bei FB-Parametern ohne Bereichsfehler zurücksetzen
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // For a parameter whose number is 117, 118 or 119 and whose error flag is set, clears
            // both limit flags and the error flag. A non-numeric communicationItem is ignored
            // through the catch.
            try
            {
                int nLaufvariable = int.Parse(a_data[ni].communicationItem);
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if (nLaufvariable == aSDCEintraegeFBParameterOhneRangeError[i] && ((int)a_data[ni].parameterFlags & (int)PARAMETER_ERROR) == (int)PARAMETER_ERROR)
                    {
                        a_data[ni].parameterFlags &= ~PARAMETER_RANGE_ERRORS;
                        a_data[ni].parameterFlags &= ~PARAMETER_ERROR;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes the image the same way ParameterWerteAuslesen does, but stores each result in
        /// dcDefaults under the parameter id instead of changing the tree. The dictionary indexer
        /// adds missing ids and overwrites existing ones.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nLaufvariable = -1;

            CBaseDatabase currentDatabase = (CBaseDatabase)a_data[0].database;
            bool bReadDefaultsFromRegler = false;

            Dictionary<int, string> htConvert = null;

            // When offline, only the Convert action supplies item numbers, via the AppDomain
            // dictionary. In any other offline action htConvert stays null, so every parameter is
            // skipped and dcDefaults is unchanged.
            if (currentDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)   // offline mode, reads no values 
            {
                if ((currentDatabase.getAdditionalValue("OperatingMode") as TV4Interfaces.IOperatingMode).getAction() == ACTION_OFFLINE_CONVERT)
                {
                    htConvert = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                bReadDefaultsFromRegler = true;
            }

            for (int iParameter = 0; iParameter < a_data.Count; iParameter++)  // Paramater
            {
                try
                {
                    if (a_data[iParameter] is IBaseParameter)
                    {
                        var iParameterId = (a_data[iParameter] as IBaseParameter).id;

                        // Offline, a parameter without a non-null mapping in htConvert is skipped.
                        // Its communicationItem is not used as a fallback here.
                        if (!bReadDefaultsFromRegler)
                        {
                            if (htConvert != null &&
                                htConvert.ContainsKey(iParameterId) &&
                                htConvert[iParameterId] != null)
                            {
                                nLaufvariable = Convert.ToInt32(htConvert[iParameterId]);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Online, the number comes from the parameter's own communicationItem,
                            // and a parameter without one gets -1 and is then skipped.
                            nLaufvariable = a_data[iParameter].communicationItem != null ? Convert.ToInt32(a_data[iParameter].communicationItem) : -1;
                        }

                        // Offline-converted numbers go through the Utility lookup, and online
                        // numbers other than -1 do as well. The local GetXMLData is reached only
                        // for an item that parses to -1.
                        if (nLaufvariable != -1 || a_data[iParameter].communicationItem != null)
                        {
                            #region DB_ENTRY
                            DB_ENTRY dbEntry;

                            if (nLaufvariable != -1)
                            {
                                dbEntry = Trovis5578_2_TV4.Utility.GetXMLData(nLaufvariable, dbSPPTabelle);
                            }
                            else  // reguläres Parameterfenster
                            {
                                dbEntry = GetXMLData(a_data[iParameter], dbSPPTabelle);
                            }
                            #endregion

                            #region DataType, nPos
                            DataType nDatentyp = (DataType)int.Parse(dbEntry.strType);
                            int nSubtype = 0;

                            int nSubtypeBit = 0;
                            int nBitValue = 0;

                            int nFirstComma = 0;
                            int nBitSubtype = 0;

                            double nTemperatureValue = 0;

                            int nBitValueConfig = 99999;


                            if (dbEntry.strSubType != "")
                            {
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))   //String-Value
                                {
                                    nSubtype = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBitSubtype = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nFirstComma = dbEntry.strSubType.IndexOf(',');
                                    nBitValueConfig = int.Parse(dbEntry.strSubType.Substring(nFirstComma + 1));
                                    nSubtypeBit = int.Parse(dbEntry.strSubType.Substring(0, nFirstComma));
                                    nBitValue = (1 << nSubtypeBit);
                                }
                                else
                                {
                                    nSubtypeBit = int.Parse(dbEntry.strSubType);
                                    nBitValue = (1 << nSubtypeBit);
                                }
                            }
                            #endregion

                            #region Defaultwerte aus dem Reglerabbild lesen

                            int iModusControl = 0;

                            // Each case produces the same text as the matching case in
                            // ParameterWerteAuslesen, so a default compares directly with a value
                            // read into the tree.
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // The raw byte as decimal text, 0–255.
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = Regler.aDatentraegerabbild[dbEntry.nPos].ToString();
                                    break;

                                case DataType.BitsInByte:
                                    iModusControl = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitValue) >> nSubtypeBit;
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = iModusControl.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    iModusControl = 0;
                                    // Value bit and flag bit combine as in the reader: a flag bit
                                    // of 0 gives "2", otherwise the value bit is passed through.
                                    int coded = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitValue) >> nSubtypeBit;
                                    int starred = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nBitValueConfig) & nBitValue) >> nSubtypeBit;
                                    if (starred == 0)
                                    {
                                        iModusControl = 2;
                                    }
                                    else
                                    {
                                        iModusControl = coded;
                                    }
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = iModusControl.ToString();  //0 = CONTROL, 1 = STOP, 2 = CONFIG

                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nBitSubtype == 1)
                                    {
                                        // Subtype 1 gives the low seven bits, and other subtypes
                                        // give 0 or 128 from the top bit.
                                        dcDefaults[(a_data[iParameter] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[iParameter] as IBaseParameter).id] = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    int nValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = nValue.ToString();
                                    break;

                                case DataType.ByteTemp: // Value [-30, 204], save [0,234]
                                    int iValue = Regler.aDatentraegerabbild[dbEntry.nPos];
                                    // Stored 0–234 gives −30 to 204, and 235–255 gives −50 to −30.
                                    nValue = (0 <= iValue && iValue <= 234) ? iValue - 30 : iValue - 285;
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = nValue.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    nTemperatureValue = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = (nTemperatureValue).ToString();
                                    break;

                                case DataType.DayOfYear:
                                    nValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string strDatum = "";
                                    //Monat und Tag werden separat umgerechnet
                                    SetDayOfYear((nValue >> 8) & 0xff, nValue & 0xff, ref strDatum);
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = strDatum;
                                    break;

                                case DataType.Text:
                                    string str = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nSubtype).Trim('\0');
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = str;
                                    break;

                                case DataType.ByteArray:
                                    StringBuilder builder = new StringBuilder(nSubtype * 2); // each byte -> 2 Hex letter
                                    for (int i = 0; i < nSubtype; ++i)
                                    {
                                        // Convert bytes to 2 Hex letters of 'HEX_TABLE' and add it to the string
                                        byte value = Regler.aDatentraegerabbild[i + dbEntry.nPos];
                                        builder.Append(HEX_TABLE[value >> 4]);
                                        builder.Append(HEX_TABLE[value & 0x0F]);
                                    }
                                    dcDefaults[(a_data[iParameter] as IBaseParameter).id] = builder.ToString();
                                    break;

                                // Types with no branch add nothing to dcDefaults.
                                default:
                                    break;

                            }
                            #endregion
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
    }
}
