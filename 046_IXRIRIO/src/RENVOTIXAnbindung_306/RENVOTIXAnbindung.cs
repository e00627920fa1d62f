/*
 * Converts parameter values between a list of tree items and a flat byte image held in a
 * Reglerabbild, and sets visibility flags on the same items. Each item whose communicationItem
 * holds a numeric id is looked up in the dbSPPTabelle dictionary, whose DB_ENTRY gives a DataType,
 * a subtype string and a byte position; one encoder or decoder per DataType then moves the value
 * between the item and those bytes. The import path (ReglerdatenImportieren) decodes every value
 * first and then walks the tree in a fixed order, using the nested Verriegelungen structs to set
 * FlagVisible and FlagHide. The export path (ReglerAbbildGenerieren) resets the image, writes a
 * timestamp at a position read from an XML table, and encodes every value back.
 * DefaultWerteAuslesen uses the same decoders but fills a dictionary instead of the items. All
 * methods work on the image through the Reglerabbild's shared array references, so the caller's
 * buffers are changed.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis5578_3_TV4;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace IXRIRIO.RENVOTIXAnbindung_306
{
    public static class RENVOTIXAnbindung
    {
        #region strukturen

        // Struktur für Parameter in Spezialparameter
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// Only the value 1 counts as visible in VerriegelungenAuslesen; any other value hides
            /// the special parameter's directory and every parameter below it. With Pack = 1 this
            /// struct marshals to 65 bytes: this byte, a 4-byte count and 60 flag bytes, with no
            /// padding.
            /// </summary>
            public byte bSichtbar; // Parameter ist sichtbar: 1
            /// <summary>
            /// VerriegelungenAuslesen reads exactly this many flags and steps over exactly this
            /// many tree items for the special parameter, so the value must match the tree and stay
            /// at or below 60.
            /// </summary>
            public int nParameterAnzahl; // Parameteranzahl im sichtbaren Spezialparameter
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar; // Parameter innerhalb eines Spezialparameters sichtbar: 1
            /// <summary>
            /// The count parameter is a byte although the field is an int, so this constructor
            /// cannot set more than 255. The flag array is allocated at its fixed marshaling
            /// length, so indexes 0 to 59 are always valid.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }

        // Struktur für Parameter in einer Funktionsbaugruppe/Steuerkomponente
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// A 1 clears FlagHide on the function block item; any other value sets it. Packed, one
            /// FBStruct takes 1 + 4 + 30 = 35 bytes.
            /// </summary>
            public byte bSichtbar; // FB ist sichtbar: 1
            /// <summary>
            /// A value of 0 makes VerriegelungenAuslesen ignore aFBParameterSichtbar and instead
            /// scan forward to the item named "FBPARAMETERENDE". Any other value is the exact
            /// number of parameter items it walks, so it must not exceed 30.
            /// </summary>
            public int nFBParameterAnzahl; // Parameteranzahl im sichtbaren FB
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar; // Parameter innerhalb eines FB sichtbar: 1
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        // Struktur für Variablentufen
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// A 1 sets FlagVisible on the level's directory item and on every function block and
            /// parameter item below it; any other value clears FlagVisible on all of them.
            /// </summary>
            public byte bSichtbar; // Variablenstufe ist sichtbar: 1
            /// <summary>
            /// Bounds the function block loop in VerriegelungenAuslesen and must not exceed 48.
            /// Packed, one COStruct takes 1 + 4 + 48 * 35 = 1685 bytes.
            /// </summary>
            public int nFBAnzahl; // FB/SKAnzahl in der Variablenstufe
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                // Every FBStruct is built through its constructor so that each of its flag arrays
                // exists. A default FBStruct would hold a null array.
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++) { astFBs[i] = new FBStruct(0, 0); }
            }
        }

        // Struktur Zeitprogramme
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Each of these programs consumes the next tree item whose type name contains
            /// "DIRECTORYTABLE", so the count must not exceed 10 or the number of such items left
            /// in the tree.
            /// </summary>
            public int nAnzahlZeitprogramme; // Anzahl an Zeitprogrammen
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar; // Zeitprogramm ist sichtbar: 1
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        // Struktur Handbetrieb
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen handles only nAnzahlItems - 1 entries, so the last counted
            /// entry is never applied. A value of 0 or 1 touches no item, and the highest index
            /// read is nAnzahlItems - 2.
            /// </summary>
            public int nAnzahlItems; // Anzahl items im Handbetrieb
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar; // Item ist sichtbar: 1
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        // Struktur Verriegelungen
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Bounds the variable-level loop in VerriegelungenAuslesen; values above 13 run past
            /// astCOs and throw.
            /// </summary>
            public int nCOAnzahl; // Anzahl an Variablenstufen
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs; // Array an Variablenstufen
            /// <summary>
            /// Bounds the special-parameter loop in the same way; values above 13 throw.
            /// </summary>
            public int nPAAnzahl; // Anzahl an PAs
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs; // Array an PAs
            public ZeitprogrammeStruct stZPs; // Sichtbarkeit Zeitprogramme
            public HandbetriebStruct stHandbetrieb; // Sichtbarkeit Handbetrieb
            /// <summary>
            /// Allocates every nested array, so the whole structure can be indexed right after
            /// construction. Packed, it takes 4 + 13 * 1685 + 4 + 13 * 65 + 14 + 54 = 22826 bytes.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[13];
                for (int i = 0; i < 13; i++) { astCOs[i] = new COStruct(0, 0); }
                astPAs = new PAStruct[13];
                for (int i = 0; i < 13; i++) { astPAs[i] = new PAStruct(0, 0); }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        // Strutkur AA-Einstellungen, sämtliche IN/OUT; Sensoren; usw.
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            // AA-Einstellungen
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] anAAInputList;

            // Sensoren
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            /// <summary>
            /// The array lengths come from the marshaling sizes, not from the argument. The
            /// argument only separates this constructor from the implicit parameterless one, and a
            /// default GlobalsStruct would leave both arrays null.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[17];
                anInUseSensors = new byte[256];
            }
        }

        // Beinhaltet Datenträgerabbild, Verriegelungen, AA-Einstellungen, usw.
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// Every read and write in this class indexes this array with the nPos values from
            /// dbSPPTabelle. Positions at or beyond its length throw IndexOutOfRangeException,
            /// which the per-item catch blocks absorb or collect.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild; // 8 KB
            /// <summary>
            /// Only VerriegelungenAuslesen reads this; the value methods never touch it.
            /// </summary>
            public Verriegelungen stSichtbarkeit; // Sichtbarkeit Funktionsbaugruppen, Parameter, usw.
            public GlobalsStruct stGlobals; // AA, Sensortypen, usw.
            /// <summary>
            /// The struct is passed by value to every method here, but each copy shares these array
            /// references. Writes into aDatentraegerabbild and reads of the flag arrays therefore
            /// reach the caller's data. Assigning a new array to a field inside a method would not
            /// reach the caller.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }
        }

        #endregion strukturen

        /// <summary>
        /// SDC ids (communicationItem values) that appear more than once in the tree with different
        /// limits. ParameterWerteInReglerabbildKopieren picks an error-free duplicate for them, and
        /// VerriegelungenAuslesen resets hidden special parameters among them that carry a range
        /// error.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40, 117, 118, 119, 129, 133, 134, 144, 145, 3220, 3221, 3280, 3281, 3301, 3313, 3340, 3341, 3361, 3369, 3372, 3373, 3391, 3394, 3395 };
        /// <summary>
        /// SDC ids that appear more than once with the same limits. Under action 8 all their
        /// duplicates are set to the value of the one that gets copied.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 15, 16, 34, 35, 37, 49, 54, 55, 56, 60, 70, 76, 83, 121, 139, 140, 1830, 1831, 1833, 1839, 3041, 3042, 3051, 3052, 3053, 3099, 3100, 3101, 3153, 3154, 3241, 3310, 3370, 3392 };
        /// <summary>
        /// Maps a nibble to an uppercase hex digit. For example, byte 0x3C gives HEX_TABLE[3] = '3'
        /// and HEX_TABLE[12] = 'C'.
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// SDC ids checked by ErrorFlagsFBParameterUeberpruefen, where a range error leads to
        /// clearing the limit and range-error flags.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };
           
        /// <summary>
        /// Entry point for filling the tree from an image. The order matters:
        /// VerriegelungenAuslesen may reset the values of hidden special parameters to their
        /// defaults, and it has to do so after the decoded values have been written.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // Decodes every value into the items; errors for single items are swallowed
                // inside.
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
                // Applies visibility afterwards. A missing item with id 20802 or a missing
                // "STARTREGLERABBILD" marker throws here.
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Erstellt timestamp, platziert einzelne Werte an richtigen Stellen im Reglerabbild
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            // alle Offline-Werte
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                // Every byte that is not written explicitly later keeps 0xFF.
                Regler.aDatentraegerabbild[i] = 0xff;
            }

            // Bytes 4 to 27 (24 bytes) start at zero instead of 0xFF.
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
            Regler.aDatentraegerabbild[25] = 0x00;
            Regler.aDatentraegerabbild[26] = 0x00;
            Regler.aDatentraegerabbild[27] = 0x00;

            // Bytes 323 to 337 (15 bytes) start at zero.
            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;
            Regler.aDatentraegerabbild[329] = 0x00;
            Regler.aDatentraegerabbild[330] = 0x00;
            Regler.aDatentraegerabbild[331] = 0x00;
            Regler.aDatentraegerabbild[332] = 0x00;
            Regler.aDatentraegerabbild[333] = 0x00;
            Regler.aDatentraegerabbild[334] = 0x00;
            Regler.aDatentraegerabbild[335] = 0x00;
            Regler.aDatentraegerabbild[336] = 0x00;
            Regler.aDatentraegerabbild[337] = 0x00;

            // Bytes 370 to 405 (36 bytes) start at zero.
            Regler.aDatentraegerabbild[370] = 0x00;
            Regler.aDatentraegerabbild[371] = 0x00;
            Regler.aDatentraegerabbild[372] = 0x00;
            Regler.aDatentraegerabbild[373] = 0x00;
            Regler.aDatentraegerabbild[374] = 0x00;
            Regler.aDatentraegerabbild[375] = 0x00;
            Regler.aDatentraegerabbild[376] = 0x00;
            Regler.aDatentraegerabbild[377] = 0x00;
            Regler.aDatentraegerabbild[378] = 0x00;
            Regler.aDatentraegerabbild[379] = 0x00;
            Regler.aDatentraegerabbild[380] = 0x00;
            Regler.aDatentraegerabbild[381] = 0x00;
            Regler.aDatentraegerabbild[382] = 0x00;
            Regler.aDatentraegerabbild[383] = 0x00;
            Regler.aDatentraegerabbild[384] = 0x00;
            Regler.aDatentraegerabbild[385] = 0x00;
            Regler.aDatentraegerabbild[386] = 0x00;
            Regler.aDatentraegerabbild[387] = 0x00;
            Regler.aDatentraegerabbild[388] = 0x00;
            Regler.aDatentraegerabbild[389] = 0x00;
            Regler.aDatentraegerabbild[390] = 0x00;
            Regler.aDatentraegerabbild[391] = 0x00;
            Regler.aDatentraegerabbild[392] = 0x00;
            Regler.aDatentraegerabbild[393] = 0x00;
            Regler.aDatentraegerabbild[394] = 0x00;
            Regler.aDatentraegerabbild[395] = 0x00;
            Regler.aDatentraegerabbild[396] = 0x00;
            Regler.aDatentraegerabbild[397] = 0x00;
            Regler.aDatentraegerabbild[398] = 0x00;
            Regler.aDatentraegerabbild[399] = 0x00;
            Regler.aDatentraegerabbild[400] = 0x00;
            Regler.aDatentraegerabbild[401] = 0x00;
            Regler.aDatentraegerabbild[402] = 0x00;
            Regler.aDatentraegerabbild[403] = 0x00;
            Regler.aDatentraegerabbild[404] = 0x00;
            Regler.aDatentraegerabbild[405] = 0x00;

            // The communication parameters come from the first protocol table of the first item's
            // database, so a_data must not be empty.
            var cParameters = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            string strFile = cParameters.getCommunicationParameterValue("DatabaseFilename");
            // If "DatabaseFilename" is absent, the name is built from "DatabaseFile" plus ".xml".
            strFile = strFile != null ? strFile : cParameters.getCommunicationParameterValue("DatabaseFile") + ".xml";
            var strTopic = cParameters.getCommunicationParameterValue("Topic");
            XmlDocument xml = new XmlDocument();
            // The XML file is loaded from one directory above the database's "ModuleDirectory"; a
            // missing file throws from Load.
            xml.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + strFile);
            XmlElement root = xml.DocumentElement;
            // Picks the Geraeteliste element whose Topic child equals the protocol topic, then its
            // Tabelle child. That child's inner text is used as an element name in the next query.
            // If either node is missing, SelectSingleNode returns null and the chained call throws
            // NullReferenceException.
            XmlNode node = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic)).SelectSingleNode("./Tabelle");
            // Position des Übertragungszeitstempels (Parameter 130)
            int nPosUebertragungszeitstempel = int.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", node.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Writes parameter 130's intValue as two bytes at the position taken from the XML.
            // Convert.ToUInt16 throws OverflowException for negative values or values above 65535,
            // and BitConverter writes in host byte order.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, nPosUebertragungszeitstempel, 2);

            // Values are copied after the timestamp. If any item fails, that method throws after
            // processing all items, so this method ends with the image fully written but the
            // exception still raised.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
           
        }

        /// <summary>
        /// Decodes bytes of the image into the Value strings of the tree items. Items are matched
        /// to image positions through their communicationItem or, during conversion, through an
        /// id-to-csd map. The method returns without changes if no protocol is selected.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int csd = -1;

            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            // Liste mit Parameter/Depedent Werte
            Dictionary<int, string> skipItems = null;
            // A protocol index of -1 means no protocol table is active, so nothing is decoded.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1) //165565
            {
                return;
            }

            IDictionary<int, IBaseParameter> paramTab = db.versionTableInternal.currentParameterTable.parameters;
            // The as-cast yields null if "OperatingMode" is missing or of another type, and
            // getAction then throws NullReferenceException outside the per-item try.
            var action = (db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            if (paramTab != null && action == TTV4Action.Convert)
            {
                // DepWerteList holen/ prüfen
                skipItems = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            for (int k = 0; k < a_data.Count; k++)
            {
                // Any exception for one item is swallowed, so that item keeps its old Value and
                // the loop goes on with the next one.
                try
                {
                    if (a_data[k] is IBaseParameter)
                    {
                        int id = (a_data[k] as IBaseParameter).id;
                        // A non-numeric communicationItem throws FormatException here, and the
                        // whole item is skipped.
                        csd = a_data[k].communicationItem != null ? Convert.ToInt32(a_data[k].communicationItem) : -1;

                        // The map is used only when the item has no communicationItem of its own.
                        // A null string in the map leaves csd at -1.
                        if (csd == -1 && skipItems != null && skipItems.ContainsKey(id) && skipItems[id] != null)
                        {
                            csd = Convert.ToInt32(skipItems[id]);
                        }

                        // Nur falls es sich um Parameter handelt welche im Protokoll angezeigt werden sollen
                        if (csd != -1 || a_data[k].communicationItem != null)
                        {
                            DB_ENTRY stParameterData;

                            if (csd != -1)
                            {
                                // Entries found through csd are fetched with Utility.GetXMLData; a
                                // missing key ends the item through the catch.
                                stParameterData = Utility.GetXMLData(csd, dbSPPTabelle);
                            }
                            else
                            {
                                stParameterData = GetXMLData(a_data[k], dbSPPTabelle);
                            }

                            // strType holds the numeric DataType value as text.
                            DataType enumType = (DataType)(int.Parse(stParameterData.strType));
                            // falls Parameter Längenproblem hat muss Subtyp Länge hier eingetragen sein
                            int nLength = 0;

                            // zur Berechnung von byte offset und bit offset ben. Variablen
                            int nMaskMultiUse = 0;
                            int nByteOffsetMultiUse = 0;
                            int nZweitePosMultiUse = 99999; // Position des zweiten Bitfeldes bei ondata_bitscene
                            int nTrennPosMultiUse = 0;

                            // How the subtype is read depends on the type. It is a byte length for
                            // ByteArray and Text, a mode for ByteWMZ1ModeOrTariff,
                            // "bit,secondPosition" for ErrMsgCodeFrom2Reg, and otherwise a bit
                            // number. An empty subtype leaves length, mask and offset at 0.
                            if (stParameterData.strSubType != "")
                            {
                                if (enumType == DataType.ByteArray || enumType == DataType.Text)
                                {
                                    nLength = int.Parse(stParameterData.strSubType);
                                }
                                else if (enumType == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nMaskMultiUse = int.Parse(stParameterData.strSubType);
                                }
                                else if (enumType == DataType.ErrMsgCodeFrom2Reg) //48399
                                {
                                    // For example, "3,120" gives a separator at index 1, a second
                                    // position of 120 and bit 3, so the mask is 1 << 3 = 8. A
                                    // subtype without a comma gives IndexOf -1, so Substring(0,
                                    // -1) throws and the item is skipped.
                                    nTrennPosMultiUse = stParameterData.strSubType.IndexOf(',');
                                    nZweitePosMultiUse = int.Parse(stParameterData.strSubType.Substring(nTrennPosMultiUse + 1));
                                    nByteOffsetMultiUse = int.Parse(stParameterData.strSubType.Substring(0, nTrennPosMultiUse));
                                    // Maske bilden
                                    nMaskMultiUse = 1 << nByteOffsetMultiUse;
                                }
                                else
                                {
                                    // For example, "9" gives offset 9 and mask 0x200. Because the
                                    // mask has a single bit, the decoded BitsInByte value can only
                                    // be 0 or 1.
                                    nByteOffsetMultiUse = int.Parse(stParameterData.strSubType);
                                    // Maske bilden
                                    nMaskMultiUse = 1 << nByteOffsetMultiUse;

                                }
                            }
                            
                            int nByteEntry = 0;
                            switch (enumType)
                            {
                                //48399 ondata_enum und ondata_vnumber
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // Byte and ByteNoOffset are both decoded as the raw unsigned
                                    // byte.
                                    a_data[k].Value = Regler.aDatentraegerabbild[stParameterData.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // Two bytes are read in host order even for bit numbers below
                                    // 8. On a little-endian host, bit 9 means bit 1 of the byte at
                                    // nPos + 1. A position at the last byte of the image throws
                                    // ArgumentException.
                                    nByteEntry = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameterData.nPos) & nMaskMultiUse) >> nByteOffsetMultiUse;
                                    a_data[k].Value = nByteEntry.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    // The bit in the first field gives the value, and the same bit
                                    // in the second field at nZweitePosMultiUse says whether it is
                                    // defined. The pairs map as (1,1) to 1, (0,1) to 0, and (x,0)
                                    // to 2. If the subtype was empty, the second position stays
                                    // 99999 and the read throws.
                                    nByteEntry = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameterData.nPos) & nMaskMultiUse) >> nByteOffsetMultiUse;
                                    // Wert 2 ist "nichts definiert", wenn das Bit im zweiten Bitfeld nicht gesetzt ist
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nZweitePosMultiUse) & nMaskMultiUse) >> nByteOffsetMultiUse) == 0)
                                    {
                                        nByteEntry = 2;
                                    }
                                    a_data[k].Value = nByteEntry.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    switch (nMaskMultiUse)
                                    {
                                        case 1:
                                            // Mode 1 yields the low seven bits, 0 to 127.
                                            a_data[k].Value = (Regler.aDatentraegerabbild[stParameterData.nPos] & 0x7F).ToString(); // nur die ersten 7 Bit interessieren
                                            break;
                                        default:
                                            // Any other mode yields the masked top bit unshifted,
                                            // so the result is "0" or "128", not 0 or 1.
                                            a_data[k].Value = (Regler.aDatentraegerabbild[stParameterData.nPos] & 0x80).ToString(); // nur das oberste Bit interessiert
                                            break;
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg: //48399 ondata_ushort aufgenommen
                                    // Unsigned 16-bit read in host byte order, so the result is 0
                                    // to 65535.
                                    nByteEntry = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stParameterData.nPos);
                                    a_data[k].Value = nByteEntry.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    int nAngepassterTempwert = Regler.aDatentraegerabbild[stParameterData.nPos];
                                    // Reverses the ByteTemp encoding. A byte from 0 to 234 maps to
                                    // -30 to 204, and a byte from 235 to 255 maps to -50 to -30.
                                    // For example, 245 gives -40 and 100 gives 70.
                                    nByteEntry = 0 <= nAngepassterTempwert && nAngepassterTempwert <= 234
                                        ? nAngepassterTempwert - 30
                                        : nAngepassterTempwert - 285;
                                    a_data[k].Value = nByteEntry.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    double nPercentWert;
                                    // Half steps: a stored 43 reads as 21.5, in the current
                                    // culture's number format.
                                    nPercentWert = Regler.aDatentraegerabbild[stParameterData.nPos] / 2.0;
                                    a_data[k].Value = nPercentWert.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    nByteEntry = BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameterData.nPos);
                                    string strDatum = "";
                                    // The high byte is taken as the month and the low byte as the
                                    // day. SetDayOfYear turns them into a day number, using the
                                    // current year's month lengths.
                                    SetDayOfYear(nByteEntry >> 8 & 0xFF, nByteEntry & 0xFF, ref strDatum);
                                    a_data[k].Value = strDatum;
                                    break;
                                case DataType.Text:
                                    // Reads exactly nLength ASCII bytes and trims NUL characters
                                    // from both ends. A length of 0 yields an empty string.
                                    a_data[k].Value = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stParameterData.nPos, nLength).Trim(new char[] { '\0' });
                                    break;
                                // HEX-String ohne delimiter zusammsetzen
                                case DataType.ByteArray:
                                    // Each byte becomes two uppercase hex digits with no
                                    // separator. For example, the bytes 0x0A 0xFF give "0AFF".
                                    StringBuilder sb = new StringBuilder(nLength * 2);
                                    for (int i = 0; i < nLength; i++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[i + stParameterData.nPos];
                                        sb.Append(HEX_TABLE[b >> 4]);
                                        sb.Append(HEX_TABLE[b & 0xF]);
                                    }
                                    a_data[k].Value = sb.ToString();
                                    break;
                            }
                        }
                    }
                }
                catch (Exception){ }
            }
        }
        
        /// <summary>
        /// Encodes the tree items' values into the image. Each SDC id is written once even when
        /// several tree items share it. Failures of single items do not stop the loop; the first
        /// one is rethrown wrapped at the end, after every other item has been written.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // doppelte Parameter im Baum (gleiche SDC-Id) werden nur einmal kopiert, Priorität: fehlerfrei und sichtbar
            IBaseParameter paramToBeCopied = null;
            // A missing or mistyped "OperatingMode" throws here, outside the per-item try.
            var operatingMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            var action = operatingMode.getAction();
            // An item counts as faulty if any of these three flags is set; that decides which
            // duplicate gets written.
            TParameterFlags errorFlags = TParameterFlags.FlagRangeError | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagLowerLimit;
            // für doppelte Parameter um "Dopplung zu verhindern"
            List<int> gefundenen = new List<int>();
            // Only the first failure is kept as the inner exception; later ones are dropped.
            Exception ersterFehler = null;
            // Überläuft Paramtereinträge im Baum und kopiert Parameter in Reglerabbild
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Es werden nur relevanten Parameter kopiert
                    if (a_data[i] is IBaseParameter && !string.IsNullOrEmpty(a_data[i].communicationItem))
                    {
                        DB_ENTRY stParameterData = new DB_ENTRY();
                        // The table lookup happens before the duplicate check, so a missing entry
                        // fails even for an id that has already been handled.
                        stParameterData = GetXMLData(a_data[i], dbSPPTabelle);
                        int csdPosition = int.Parse(a_data[i].communicationItem);
                        // An id is added to this list only after a duplicate group has been
                        // resolved, so every later member of that group is skipped. Ids that
                        // appear once are never added.
                        if (gefundenen.Contains(csdPosition))
                        {
                            continue;
                        }
                        DataType enumType = (DataType)(int.Parse(stParameterData.strType));

                        // falls Parameter Längenproblem hat muss Subtyp Länge hier eingetragen sein
                        var nLength = 0; // falls ondata_bytes oder ondata_string

                        // zur Berechnung von byte offset und bit offset ben. Variablen
                        int nMaskMultiUse = 0;
                        int nByteOffsetMultiUse = 0;
                        int nZweitePosMultiUse = 99999; // Position des zweiten Bitfeldes bei ondata_bitscene
                        int nTrennPosMultiUse = 0;

                        if (stParameterData.strSubType != "")
                        {
                            if (enumType == DataType.ByteArray || enumType == DataType.Text)
                            {
                                nLength = int.Parse(stParameterData.strSubType);
                            }
                            else if (enumType == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nMaskMultiUse = int.Parse(stParameterData.strSubType);
                            }
                            else if (enumType == DataType.ErrMsgCodeFrom2Reg) //48399
                            {
                                nTrennPosMultiUse = stParameterData.strSubType.IndexOf(',');
                                nZweitePosMultiUse = int.Parse(stParameterData.strSubType.Substring(nTrennPosMultiUse + 1));
                                nByteOffsetMultiUse = int.Parse(stParameterData.strSubType.Substring(0, nTrennPosMultiUse));
                                // Maske bilden
                                nMaskMultiUse = 1 << nByteOffsetMultiUse;
                            }
                            else
                            {
                                nByteOffsetMultiUse = int.Parse(stParameterData.strSubType);
                                // Maske bilden
                                nMaskMultiUse = 1 << nByteOffsetMultiUse;

                            }
                        }
                        bool needsCopy = true; // Entscheidung, ob ein Wert kopiert wird

                        paramToBeCopied = (IBaseParameter)a_data[i];
                        // Gathers every parameter item with the same communicationItem string,
                        // including the current one. The query is lazy, so each Count and First
                        // below scans a_data again.
                        IEnumerable<ITreeItem> gleicheParameter = a_data.Where(c => c is IBaseParameter && c.communicationItem == a_data[i].communicationItem);
                        gleicheParameter = gleicheParameter.Distinct();
                        if (gleicheParameter.Count() > 1)
                        {
                            // For ids with differing limits under action 8 or 2, the first
                            // hidden-free item wins when no item is faulty. Otherwise the first
                            // error-free item wins, and every faulty duplicate is reset to its
                            // default with its error flags cleared.
                            if (aDoppelteSDCEintraegeMitAndererRange.Contains(csdPosition))
                            {
                                IEnumerable<ITreeItem> fehlerfreie = gleicheParameter.Where(x => (x.parameterFlags & errorFlags) == 0);
                                IEnumerable<ITreeItem> nichtGegraute = gleicheParameter.Where(x => (x.parameterFlags & TParameterFlags.FlagHide) == 0);
                                if ((int)action == 8 || (int)action == 2)
                                {
                                    if (fehlerfreie.Count() == gleicheParameter.Count())
                                    {
                                        paramToBeCopied = nichtGegraute.Count() != 0 ? (IBaseParameter)nichtGegraute.First() : (IBaseParameter)gleicheParameter.First();
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // If every duplicate is faulty, First throws and the
                                            // empty catch keeps paramToBeCopied at the current
                                            // item. The reset loop below then sets that item to
                                            // its default, so the default value is what gets
                                            // written.
                                            paramToBeCopied = (IBaseParameter)fehlerfreie.First();
                                        }
                                        catch { }
                                        // fehlerhafte Parameter auf Defaultwert zurücksetzen
                                        foreach (ITreeItem item in gleicheParameter)
                                        {
                                            if ((item.parameterFlags & errorFlags) != 0)
                                            {
                                                item.Value = item.defaultValue;
                                                // Only the three error flags are cleared; FlagHide
                                                // and the other flags stay.
                                                item.parameterFlags &= ~errorFlags;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Under any other action, the first duplicate in tree order is
                                    // written.
                                    paramToBeCopied = (IBaseParameter)gleicheParameter.First();
                                }
                                gefundenen.Add(csdPosition);
                            }
                            else if (aDoppelteSDCEintraegeOhneAndererRange.Contains(csdPosition))
                            {
                                IEnumerable<ITreeItem> nichtGegraute = gleicheParameter.Where(x => (x.parameterFlags & TParameterFlags.FlagHide) == 0);
                                if ((int)action == 8)
                                {
                                    // Under action 8 the first item that is not hidden (or else
                                    // the first item) is written, and its Value is pushed to every
                                    // duplicate, so they all agree afterwards.
                                    paramToBeCopied = nichtGegraute.Count() != 0 ? (IBaseParameter)nichtGegraute.First() : (IBaseParameter)gleicheParameter.First();
                                    foreach (ITreeItem item in gleicheParameter)
                                    {
                                        item.Value = ((ITreeItem)paramToBeCopied).Value;
                                    }
                                }
                                else
                                {
                                    paramToBeCopied = (IBaseParameter)gleicheParameter.First();
                                }
                                gefundenen.Add(csdPosition);
                            }
                            else
                            {
                                // Duplicated ids that are in neither list take the first item in
                                // tree order.
                                paramToBeCopied = (IBaseParameter)gleicheParameter.First();
                                gefundenen.Add(csdPosition);
                            }
                        }

                        byte nByteEntry = 0;
                        if (needsCopy)
                        {
                            switch (enumType)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    try
                                    {
                                        // Convert.ToByte throws OverflowException for values below
                                        // 0 or above 255, which leads to the split handling below.
                                        nByteEntry = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = nByteEntry;
                                    }
                                    catch (OverflowException)
                                    {
                                        // Zeitkorrektur: Minutenanteil in eigenen Parameter übertragen
                                        if ((int)action == 0x80
                                            && paramToBeCopied.id == 6
                                            && ((ITreeItem)paramToBeCopied).intValue > 0xFF)
                                        {
                                            // Under action 0x80, parameter 6 with a value above
                                            // 0xFF is split into a low byte and a minute count.
                                            // For example, 0x2A05 is at least 0x1000, so it gives
                                            // byte 0x05 and minutes 0x2000 >> 12 = 2. By contrast,
                                            // 0x305 gives byte 0x05 and minutes 3.
                                            int nMinutes = 0;
                                            if (((ITreeItem)paramToBeCopied).intValue >= 0x1000)
                                            {
                                                nByteEntry = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0x00FF);
                                                nMinutes = (((ITreeItem)paramToBeCopied).intValue & ~0x0FFF) >> 12;
                                            }
                                            else
                                            {
                                                nByteEntry = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue & 0xFF);
                                                nMinutes = (((ITreeItem)paramToBeCopied).intValue & ~0xFF) >> 8;
                                            }
                                            // The minutes go into the intValue of the first
                                            // parameter with id 9, if one exists.
                                            IEnumerable<ITreeItem> oReturn = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 9);
                                            if (oReturn.Count() > 0)
                                            {
                                                oReturn.First().intValue = nMinutes;
                                            }
                                        }
                                        // If the split conditions do not hold, nByteEntry is still
                                        // 0 from its initialisation, so 0 is written at the
                                        // position.
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = nByteEntry;
                                    }
                                    break;

                                case DataType.BitsInByte:
                                    // 2 Byte Bitfeld, falls Bitnummer > 7
                                    if (nByteOffsetMultiUse > 0x7)
                                    {
                                        int nNumerischeInformation = 0;
                                        // For bit numbers 8 and above, the two bytes are combined
                                        // with nPos as the low byte, the bit is cleared, and the
                                        // value is OR-ed in shifted. For example, bit 9 with value
                                        // 1 turns 0x00 0x00 into 0x00 0x02.
                                        nByteEntry = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                        nNumerischeInformation = Regler.aDatentraegerabbild[stParameterData.nPos];
                                        nNumerischeInformation += Regler.aDatentraegerabbild[stParameterData.nPos + 1] << 8;
                                        nNumerischeInformation &= ~nMaskMultiUse;
                                        nNumerischeInformation |= nByteEntry << nByteOffsetMultiUse; // show bits
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(nNumerischeInformation);
                                        Regler.aDatentraegerabbild[stParameterData.nPos + 1] = (byte)(nNumerischeInformation >> 8);
                                        break;
                                    }
                                    else
                                    {
                                        // reset bits
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & ~nMaskMultiUse);
                                        // For bit numbers 0 to 7, only the byte at nPos is
                                        // changed. The whole value is OR-ed in shifted by the bit
                                        // number, after the single mask bit has been cleared.
                                        nByteEntry = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | nByteEntry << nByteOffsetMultiUse); // show bits
                                    }
                                    break;

                                /// <summary>       
                                /// Enum transferred in a Bit-Field.
                                /// </summary>
                                case DataType.ErrMsgCodeFrom2Reg:
                                    // 2 ist "nichts definiert"; 0 ist "AUS"; 1 ist "EIN"
                                    int nBitErstePos = 0;
                                    int nBitZweitePos = 0;
                                    // Encodes 2 as (0,0), 1 as (1,1) and 0 as (0,1) in the first
                                    // and second field, which is the reverse of the decoding. Any
                                    // other byte value keeps (0,0) and so reads back as 2.
                                    byte nAuswahl = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                                    if (nAuswahl == 2)
                                    {
                                        nBitErstePos = 0;
                                        nBitZweitePos = 0;
                                    }
                                    if (nAuswahl == 1)
                                    {
                                        nBitErstePos = 1;
                                        nBitZweitePos = 1;
                                    }
                                    if (nAuswahl == 0)
                                    {
                                        nBitErstePos = 0;
                                        nBitZweitePos = 1;
                                    }
                                    // For bit numbers 8 and above, both fields are treated as
                                    // two-byte little-endian words, and the same bit is set in
                                    // each.
                                    if (nByteOffsetMultiUse > 0x7)
                                    {
                                        int nErstesFeld = Regler.aDatentraegerabbild[stParameterData.nPos];
                                        nErstesFeld += Regler.aDatentraegerabbild[stParameterData.nPos + 1] << 8;
                                        int nZweitesFeld = Regler.aDatentraegerabbild[nZweitePosMultiUse];
                                        nZweitesFeld += Regler.aDatentraegerabbild[nZweitePosMultiUse + 1] << 8;
                                        nErstesFeld &= ~nMaskMultiUse;
                                        nZweitesFeld &= ~nMaskMultiUse;
                                        nErstesFeld |= nBitErstePos << nByteOffsetMultiUse;
                                        nZweitesFeld |= nBitZweitePos << nByteOffsetMultiUse;
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)nErstesFeld;
                                        Regler.aDatentraegerabbild[stParameterData.nPos + 1] = (byte)(nErstesFeld >> 8);
                                        Regler.aDatentraegerabbild[nZweitePosMultiUse] = (byte)nZweitesFeld;
                                        Regler.aDatentraegerabbild[nZweitePosMultiUse + 1] = (byte)(nZweitesFeld >> 8);
                                        break;
                                    }
                                    // Below bit 8, the mask bit is cleared and then set in one
                                    // byte of each field.
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & ~nMaskMultiUse);
                                    Regler.aDatentraegerabbild[nZweitePosMultiUse] = (byte)(Regler.aDatentraegerabbild[nZweitePosMultiUse] & ~nMaskMultiUse);
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | nBitErstePos << nByteOffsetMultiUse);
                                    Regler.aDatentraegerabbild[nZweitePosMultiUse] = (byte)(Regler.aDatentraegerabbild[nZweitePosMultiUse] | nBitZweitePos << nByteOffsetMultiUse);
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    switch (nMaskMultiUse)
                                    {
                                        case 1:
                                            // Mode 1 keeps the top bit and ORs in the value, so
                                            // values above 127 also set the top bit.
                                            Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                            break;
                                        default:
                                            // Other modes keep the low seven bits and OR in the
                                            // value. A value of 128 sets the top bit, matching the
                                            // "128" the decoders return.
                                            Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & 0x7F);
                                            Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                                            break;
                                    }
                                    break;

                                // 2 Byte Einträge

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg: //48399 ondata_ushort ergänzt
                                    // Einfacher Standardwert
                                    int nReturn = Convert.ToUInt16(((ITreeItem)paramToBeCopied).intValue);
                                    // Negative values or values above 65535 throw
                                    // OverflowException. Only the first two of the four int bytes
                                    // are copied, which is the low word on little-endian hosts.
                                    Array.Copy(BitConverter.GetBytes(nReturn), 0, Regler.aDatentraegerabbild, stParameterData.nPos, 2);
                                    break;

                                case DataType.ByteTemp:
                                    //----------------------
                                    // Spezialbehandlung
                                    //----------------------

                                    int nTemperaturWert = Convert.ToInt16(((ITreeItem)paramToBeCopied).intValue);
                                    // Temperatures from -30 to 204 are stored as value + 30,
                                    // giving 0 to 234. Anything else is stored as value + 285, so
                                    // -40 becomes 245. For example, 205 gives 490 and makes
                                    // Convert.ToByte throw.
                                    nReturn = -30 <= nTemperaturWert && nTemperaturWert <= 204
                                        ? nTemperaturWert + 30
                                        : nTemperaturWert + 285;
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = Convert.ToByte(nReturn);
                                    break;

                                case DataType.ByteRoomRef:
                                    //----------------------
                                    // Spezialbehandlung
                                    //----------------------

                                    // 1 byte * 2 = Wert
                                    nReturn = (int)(((ITreeItem)paramToBeCopied).doubleValue * 2);
                                    // The double is doubled and truncated, so 21.5 stores 43 and
                                    // 21.3 stores 42, which reads back as 21. Values that double
                                    // to above 255 throw.
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = Convert.ToByte(nReturn);
                                    break;

                                case DataType.DayOfYear:
                                    //----------------------
                                    // Spezialbehandlung
                                    //----------------------
                                    nReturn = GetDate(((ITreeItem)paramToBeCopied).Value);
                                    // GetDate returns 0x100 * month + day, so day 40 of a non-leap
                                    // year is stored as 0x0209.
                                    Array.Copy(BitConverter.GetBytes(nReturn), 0, Regler.aDatentraegerabbild, stParameterData.nPos, 2);
                                    break;

                                // String-Einträge
                                case DataType.Text:
                                    // Text aus Textfeld an entsprechende Position schreiben, Auffüllen je nach Länge mit Null
                                    byte[] anInput = Encoding.ASCII.GetBytes(((ITreeItem)paramToBeCopied).Value);

                                    for (int j = 0; j < nLength; j++)
                                    {
                                        // Writes exactly nLength bytes. Longer text is cut off,
                                        // and shorter text is padded with zero bytes.
                                        Regler.aDatentraegerabbild[stParameterData.nPos + j] = j < anInput.Length ? anInput[j] : (byte)0;
                                    }
                                    break;

                                // HEX-String korrigieren und schreiben
                                case DataType.ByteArray:

                                    // Reading Value.Length on a null Value throws
                                    // NullReferenceException, which is collected as an item
                                    // failure.
                                    int nStringLength = ((ITreeItem)paramToBeCopied).Value.Length; // Länge ist immer nLength * 2
                                    string strTemp = ((ITreeItem)paramToBeCopied).Value;


                                    // Falsche eingabe korrigiert
                                    for (int n = nStringLength; n < nLength * 2; n++)
                                    {
                                        // Short input is padded on the right with '0'. With
                                        // nLength 3, "AB1" becomes "AB1000" and is written as 0xAB
                                        // 0x10 0x00. Characters beyond nLength * 2 are ignored.
                                        strTemp += '0';
                                    }

                                    // Parameter als HEX String an entsprechende Position schreiben
                                    for (int n = 0; n < nLength; n++)
                                    {
                                        // A pair of characters that is not hex throws
                                        // FormatException, which is recorded as a failure. Bytes
                                        // written before that pair stay in the image.
                                        Regler.aDatentraegerabbild[stParameterData.nPos + n] = Convert.ToByte(strTemp.Substring(n * 2, 2), 16);
                                    }

                                    break;
                            }
                        }
                    }
                }// end try
                catch (Exception ex) { if (ersterFehler == null) ersterFehler = ex; }
            }
            // The wrapped exception is thrown only after the loop, so a caller that catches it
            // still gets an image with all successful items written.
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }
        /// <summary>
        /// Kopiert Werte eines ASIP Items in das Reglerabbild.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes one item into the image with the same type rules as
            // ParameterWerteInReglerabbildKopieren. It has no duplicate selection and no minute
            // split for overflowing bytes, and every exception is swallowed, so a failed write
            // leaves the image bytes as they were at the point of failure.
            try
            {
                // Es werden nur relevanten Parameter kopiert
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stParameterData = new DB_ENTRY();
                    // A communicationItem that is not numeric or not in the table ends the method
                    // silently through the catch.
                    stParameterData = GetXMLData(a_data, dbSPPTabelle);

                    bool needsCopy = true; // Entscheidung ob ein Wert kopiert wird

                    // Kopie von ParameterWerteInReglerabbildKopieren
                    int csdPosition = int.Parse(a_data.communicationItem);
                    DataType enumType = (DataType)(int.Parse(stParameterData.strType));
                    // falls Parameter Längenproblem hat muss Subtyp Länge hier eingetragen sein
                    var nLength = 0; // falls ondata_bytes oder ondata_string

                    // zur Berechnung von byte offset und bit offset ben. Variablen
                    int nMaskMultiUse = 0;
                    int nByteOffsetMultiUse = 0;
                    int nZweitePosMultiUse = 99999; // Position des zweiten Bitfeldes bei ondata_bitscene
                    int nTrennPosMultiUse = 0;

                    if (stParameterData.strSubType != "")
                    {
                        if (enumType == DataType.ByteArray || enumType == DataType.Text)
                        {
                            nLength = int.Parse(stParameterData.strSubType);
                        }
                        else if (enumType == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nMaskMultiUse = int.Parse(stParameterData.strSubType);
                        }
                        else if (enumType == DataType.ErrMsgCodeFrom2Reg) //48399
                        {
                            nTrennPosMultiUse = stParameterData.strSubType.IndexOf(',');
                            nZweitePosMultiUse = int.Parse(stParameterData.strSubType.Substring(nTrennPosMultiUse + 1));
                            nByteOffsetMultiUse = int.Parse(stParameterData.strSubType.Substring(0, nTrennPosMultiUse));
                            // Maske bilden
                            nMaskMultiUse = 1 << nByteOffsetMultiUse;
                        }
                        else
                        {
                            nByteOffsetMultiUse = int.Parse(stParameterData.strSubType);
                            // Maske bilden
                            nMaskMultiUse = 1 << nByteOffsetMultiUse;

                        }
                    }
                    // ENDE : Kopie von ParameterWerteInReglerabbildKopieren
                    Byte nByteEntry = 0x00;
                    if (needsCopy)
                    {
                        switch (enumType)
                        {
                            // Single-Byte Einträge

                            //48399 ondata_enum und ondata_vnumber 
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Byte nachträglich im Reglerabbild überschreiben
                                nByteEntry = Convert.ToByte(a_data.intValue);
                                // A value outside 0 to 255 throws before the write, so the old
                                // byte stays.
                                Regler.aDatentraegerabbild[stParameterData.nPos] = nByteEntry;
                                break;

                            case DataType.BitsInByte:
                                // 2 Byte Bitfeld, falls Bitnummer > 7
                                if (nByteOffsetMultiUse > 0x7)
                                {
                                    int nNumerischeInformation = 0;
                                    // Same two-byte bit handling as in the bulk copy; bits 8 and
                                    // above go into the byte at nPos + 1.
                                    nByteEntry = Convert.ToByte(a_data.intValue);
                                    nNumerischeInformation = Regler.aDatentraegerabbild[stParameterData.nPos];
                                    nNumerischeInformation += Regler.aDatentraegerabbild[stParameterData.nPos + 1] << 8;
                                    nNumerischeInformation &= ~nMaskMultiUse;
                                    nNumerischeInformation |= nByteEntry << nByteOffsetMultiUse; // show bits
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(nNumerischeInformation);
                                    Regler.aDatentraegerabbild[stParameterData.nPos + 1] = (byte)(nNumerischeInformation >> 8);
                                    break;
                                }
                                else
                                {
                                    // reset bits
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & ~nMaskMultiUse);
                                    nByteEntry = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | nByteEntry << nByteOffsetMultiUse); // show bits
                                }
                                break;

                            /// <summary>       
                            /// Enum transferred in a Bit-Field.
                            /// </summary>
                            case DataType.ErrMsgCodeFrom2Reg:
                                // 2 ist "nichts definiert"; 0 ist "AUS"; 1 ist "EIN"
                                int nBitErstePos = 0;
                                int nBitZweitePos = 0;
                                // Same three-state encoding: 2 as (0,0), 1 as (1,1) and 0 as
                                // (0,1).
                                byte nAuswahl = Convert.ToByte(a_data.intValue);
                                if (nAuswahl == 2)
                                {
                                    nBitErstePos = 0;
                                    nBitZweitePos = 0;
                                }
                                if (nAuswahl == 1)
                                {
                                    nBitErstePos = 1;
                                    nBitZweitePos = 1;
                                }
                                if (nAuswahl == 0)
                                {
                                    nBitErstePos = 0;
                                    nBitZweitePos = 1;
                                }
                                if (nByteOffsetMultiUse > 0x7)
                                {
                                    int nErstesFeld = Regler.aDatentraegerabbild[stParameterData.nPos];
                                    nErstesFeld += Regler.aDatentraegerabbild[stParameterData.nPos + 1] << 8;
                                    int nZweitesFeld = Regler.aDatentraegerabbild[nZweitePosMultiUse];
                                    nZweitesFeld += Regler.aDatentraegerabbild[nZweitePosMultiUse + 1] << 8;
                                    nErstesFeld &= ~nMaskMultiUse;
                                    nZweitesFeld &= ~nMaskMultiUse;
                                    nErstesFeld |= nBitErstePos << nByteOffsetMultiUse;
                                    nZweitesFeld |= nBitZweitePos << nByteOffsetMultiUse;
                                    Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)nErstesFeld;
                                    Regler.aDatentraegerabbild[stParameterData.nPos + 1] = (byte)(nErstesFeld >> 8);
                                    Regler.aDatentraegerabbild[nZweitePosMultiUse] = (byte)nZweitesFeld;
                                    Regler.aDatentraegerabbild[nZweitePosMultiUse + 1] = (byte)(nZweitesFeld >> 8);
                                    break;
                                }
                                Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & ~nMaskMultiUse);
                                Regler.aDatentraegerabbild[nZweitePosMultiUse] = (byte)(Regler.aDatentraegerabbild[nZweitePosMultiUse] & ~nMaskMultiUse);
                                Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | nBitErstePos << nByteOffsetMultiUse);
                                Regler.aDatentraegerabbild[nZweitePosMultiUse] = (byte)(Regler.aDatentraegerabbild[nZweitePosMultiUse] | nBitZweitePos << nByteOffsetMultiUse);
                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
                                switch (nMaskMultiUse)
                                {
                                    case 1:
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | Convert.ToByte(a_data.intValue));
                                        break;
                                    default:
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] & 0x7F);
                                        Regler.aDatentraegerabbild[stParameterData.nPos] = (byte)(Regler.aDatentraegerabbild[stParameterData.nPos] | Convert.ToByte(a_data.intValue));
                                        break;
                                }
                                break;

                            // 2 Byte Einträge

                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg: //48399 ondata_ushort hinzugefügt
                                // Einfacher Standardwert
                                int nReturn = Convert.ToUInt16(a_data.intValue);
                                // Same low-word write; negative or oversized values throw and are
                                // swallowed.
                                Array.Copy(BitConverter.GetBytes(nReturn), 0, Regler.aDatentraegerabbild, stParameterData.nPos, 2);
                                break;

                            case DataType.ByteTemp:
                                int nTemperaturWert = Convert.ToInt16(a_data.intValue);
                                // Same temperature mapping; -40 stores 245 and 70 stores 100.
                                nReturn = -30 <= nTemperaturWert && nTemperaturWert <= 204
                                    ? nTemperaturWert + 30
                                    : nTemperaturWert + 285;
                                Regler.aDatentraegerabbild[stParameterData.nPos] = Convert.ToByte(nReturn);
                                break;

                            case DataType.ByteRoomRef:
                                //----------------------
                                // Spezialbehandlung
                                //----------------------

                                // 1 byte * 2 = Wert
                                nReturn = (int)(a_data.doubleValue * 2);
                                // Same half-step encoding; 21.5 stores 43.
                                Regler.aDatentraegerabbild[stParameterData.nPos] = Convert.ToByte(nReturn);

                                break;

                            case DataType.DayOfYear:
                                //----------------------
                                // Spezialbehandlung
                                //----------------------
                                nReturn = GetDate(a_data.Value);
                                // Same month and day word as in the bulk copy.
                                Array.Copy(BitConverter.GetBytes(nReturn), 0, Regler.aDatentraegerabbild, stParameterData.nPos, 2);


                                break;

                            // String-Einträge
                            case DataType.Text:
                                // Text aus Textfeld an entsprechende Position schreiben, Auffüllen je nach Länge mit Null
                                byte[] anInput = Encoding.ASCII.GetBytes(a_data.Value);

                                for (int j = 0; j < nLength; j++)
                                {
                                    // Same fixed-length write with zero padding.
                                    Regler.aDatentraegerabbild[stParameterData.nPos + j] = j < anInput.Length ? anInput[j] : (byte)0;
                                }
                                break;

                            // HEX-String korrigieren und schreiben
                            case DataType.ByteArray:

                                int nStringLength = a_data.Value.Length; // Länge ist immer nLength * 2
                                string strTemp = a_data.Value;


                                // Falsche eingabe korrigiert
                                for (int i = nStringLength; i < nLength * 2; i++)
                                {
                                    // Same right padding with '0' up to twice the byte length.
                                    strTemp += '0';
                                }

                                // Parameter als HEX String an entsprechende Position schreiben
                                for (int i = 0; i < nLength; i++)
                                {
                                    Regler.aDatentraegerabbild[stParameterData.nPos + i] = Convert.ToByte(strTemp.Substring(i * 2, 2), 16);
                                }

                                break;
                        }
                    }
                }
            }// end try
            catch (Exception) { }
        }
        /// <summary>
        /// Liefert die Defaultwerte des angeschlossenen Reglers.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            // Decodes image values into dcDefaults, keyed by parameter id, instead of into the
            // items. The decoding matches ParameterWerteAuslesen, but the choice of items depends
            // on whether a protocol is active.
            int csd = -1;

            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            bool useCsd = false;
            // Liste mit Parameter/Depedent Werte
            Dictionary<int, string> skipItems = null;
            // Without an active protocol, only items listed in the "convertParameters" map during
            // Convert are decoded. With a protocol, every item's own communicationItem is used.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1) //165565
            {
                if ((db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() == TTV4Action.Convert)
                {
                    // DepWerteList holen/ prüfen
                    skipItems = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                useCsd = true;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int id = ((IBaseParameter)a_data[i]).id;
                        if (!useCsd)
                        {
                            if (skipItems != null && skipItems.ContainsKey(id) && skipItems[id] != null)
                            {
                                csd = Convert.ToInt32(skipItems[id]);
                            }
                            else
                            {
                                // Items not in the map are skipped without touching dcDefaults.
                                continue;
                            }
                        }
                        else
                        {
                            // A non-numeric communicationItem throws here, and the item is dropped
                            // by the catch.
                            csd = a_data[i].communicationItem != null ? Convert.ToInt32(a_data[i].communicationItem) : -1;
                        }

                        // Nur falls es sich um Parameter handelt welche im Protokoll angezeigt werden sollen
                        if (csd != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stParameterData;

                            if (csd != -1)
                            {
                                stParameterData = Utility.GetXMLData(csd, dbSPPTabelle);
                            }
                            else
                            {
                                stParameterData = GetXMLData(a_data[i], dbSPPTabelle);
                            }
                            DataType enumType = (DataType)(int.Parse(stParameterData.strType));

                            // falls Parameter Längenproblem hat muss Subtyp Länge hier eingetragen sein
                            var nLength = 0; // falls ondata_bytes oder ondata_string

                            // zur Berechnung von byte offset und bit offset ben. Variablen
                            int nMaskMultiUse = 0;
                            int nByteOffsetMultiUse = 0;
                            int nZweitePosMultiUse = 99999; // Position des zweiten Bitfeldes bei ondata_bitscene
                            int nTrennPosMultiUse = 0;

                            if (stParameterData.strSubType != "")
                            {
                                if (enumType == DataType.ByteArray || enumType == DataType.Text)
                                {
                                    nLength = int.Parse(stParameterData.strSubType);
                                }
                                else if (enumType == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nMaskMultiUse = int.Parse(stParameterData.strSubType);
                                }
                                else if (enumType == DataType.ErrMsgCodeFrom2Reg) //48399
                                {
                                    nTrennPosMultiUse = stParameterData.strSubType.IndexOf(',');
                                    nZweitePosMultiUse = int.Parse(stParameterData.strSubType.Substring(nTrennPosMultiUse + 1));
                                    nByteOffsetMultiUse = int.Parse(stParameterData.strSubType.Substring(0, nTrennPosMultiUse));
                                    // Maske bilden
                                    nMaskMultiUse = 1 << nByteOffsetMultiUse;
                                }
                                else
                                {
                                    nByteOffsetMultiUse = int.Parse(stParameterData.strSubType);
                                    // Maske bilden
                                    nMaskMultiUse = 1 << nByteOffsetMultiUse;

                                }
                            }
                            int nByteEntry = 0;
                            switch (enumType)
                            {
                                //48399 enum und vnumber eingefügt
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // The indexer overwrites earlier entries, so when two items
                                    // share an id the last one in tree order wins.
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = Regler.aDatentraegerabbild[stParameterData.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // Single-bit read over two host-order bytes, giving 0 or 1.
                                    nByteEntry = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameterData.nPos) & nMaskMultiUse) >> nByteOffsetMultiUse;
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nByteEntry.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    // Same three-state decoding: (1,1) is 1, (0,1) is 0, and (x,0)
                                    // is 2.
                                    nByteEntry = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameterData.nPos) & nMaskMultiUse) >> nByteOffsetMultiUse;
                                    // Wert 2 ist "nichts definiert", wenn das Bit im zweiten Bitfeld nicht gesetzt ist
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nZweitePosMultiUse) & nMaskMultiUse) >> nByteOffsetMultiUse) == 0)
                                    {
                                        nByteEntry = 2;
                                    }
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nByteEntry.ToString();
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    switch (nMaskMultiUse)
                                    {
                                        case 1:
                                            dcDefaults[((IBaseParameter)a_data[i]).id] = (Regler.aDatentraegerabbild[stParameterData.nPos] & 0x7F).ToString(); // nur die ersten 7 Bit interessieren
                                            break;
                                        default:
                                            // Yields "0" or "128" for the top bit.
                                            dcDefaults[((IBaseParameter)a_data[i]).id] = (Regler.aDatentraegerabbild[stParameterData.nPos] & 0x80).ToString(); // nur das oberste Bit interessiert
                                            break;
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg: //48399 ondata_ushort hinzugefügt
                                    nByteEntry = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stParameterData.nPos);
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nByteEntry.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    int nAngepassterTempwert = Regler.aDatentraegerabbild[stParameterData.nPos];
                                    // A byte from 0 to 234 maps to -30 to 204, and a byte from 235
                                    // to 255 maps to -50 to -30.
                                    nByteEntry = 0 <= nAngepassterTempwert && nAngepassterTempwert <= 234
                                        ? nAngepassterTempwert - 30
                                        : nAngepassterTempwert - 285;
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nByteEntry.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    double nPercentWert;
                                    // A stored 43 gives 21.5.
                                    nPercentWert = Regler.aDatentraegerabbild[stParameterData.nPos] / 2.0;
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = nPercentWert.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    nByteEntry = BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameterData.nPos);
                                    string strDatum = "";
                                    // The high byte is the month and the low byte the day, turned
                                    // into a day number of the current year.
                                    SetDayOfYear(nByteEntry >> 8 & 0xFF, nByteEntry & 0xFF, ref strDatum);
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = strDatum;
                                    break;
                                case DataType.Text:
                                    // Fixed-length ASCII with NUL characters trimmed from both
                                    // ends.
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stParameterData.nPos, nLength).Trim(new char[] { '\0' });
                                    break;
                                // HEX-String ohne delimiter zusammsetzen
                                case DataType.ByteArray:
                                    // Two uppercase hex digits per byte, with no separator.
                                    StringBuilder sb = new StringBuilder(nLength * 2);
                                    for (int i2 = 0; i2 < nLength; i2++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[i2 + stParameterData.nPos];
                                        sb.Append(HEX_TABLE[b >> 4]);
                                        sb.Append(HEX_TABLE[b & 0xF]);
                                    }
                                    dcDefaults[((IBaseParameter)a_data[i]).id] = sb.ToString();
                                    break;
                            }
                        }
                    }

                }
                catch (Exception) { }
            }
        }
        
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // Convert.ToInt32 of a null string returns 0, so an item without a
                // communicationItem looks up key 0.
                int nCsd = Convert.ToInt32(stTreeItem.communicationItem);
                // A missing key throws KeyNotFoundException, which the callers' per-item catch
                // blocks handle.
                return dbSPPTabelle[nCsd];
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns a month and day into a day number of the current year and passes it out through
        /// strDatex; the int result is always 0.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                int nNewNumber = 1;
                int nReturn = 0;
                // Adds the days of every month before nMonth. For month 2 and day 9 that is 31 + 9
                // = 40. Month 0 or 1 adds nothing.
                for (; nNewNumber < nMonth; ++nNewNumber)
                {
                    // Month lengths come from the current year, so the same bytes give a result
                    // one higher from March on in a leap year.
                    nReturn += DateTime.DaysInMonth(DateTime.Now.Year, nNewNumber);
                }
                // A month above 12 makes DaysInMonth throw ArgumentOutOfRangeException. The catch
                // then leaves strDatex unchanged, so callers store an empty string.
                nReturn += nDay;
                strDatex = nReturn.ToString();
            }
            catch (Exception) { }
            // The trace output is written even when the conversion failed.
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }
       
        /// <summary>
        /// Inverse of SetDayOfYear: turns a day-number string into 0x100 * month + day for the
        /// current year.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nMonat = 1;
            int nTag = 0;
            int nSum = 0;
            // Non-numeric text throws FormatException to the caller.
            int nDayOfYear = Convert.ToInt32(strDatum);
            while (true)
            {
                nSum = nSum + DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
                // Adds month lengths until the running total reaches the day number. Day 40 stops
                // at month 2 with a total of 59. A day above the year's length moves on to month
                // 13, and DaysInMonth then throws.
                if (nSum >= nDayOfYear)
                {
                    break;
                }
                ++nMonat;
            }
            nSum = nSum - DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
            // Removes the last month again to get the day within that month: 40 - 31 = 9.
            nTag = nDayOfYear - nSum;
            // Day 40 gives 0x209 = 521. Day 0 gives month 1 and day 0, so 0x100.
            return 0x100 * nMonat + nTag;
        }
        /// <summary>
        /// Walks a_data with one cursor in a fixed layout: the "STARTREGLERABBILD" marker, then
        /// variable levels with function blocks, then special parameters, then time programs, then
        /// the "HANDBETRIEBANFANG" section, then the optional "ANFANGWMZCONVERSION" block. Each
        /// section moves the cursor by counts from Regler.stSichtbarkeit or by scanning for marker
        /// names. A count that does not match the tree shifts every later section.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int iZeitsVar = 0;
            int nCsd = 0;
            int nCO = 0;
            int nFB = 0;
            int nParam = 0;
            int nTempWert = 0;
            // First throws InvalidOperationException if no parameter has id 20802. Its intValue
            // later decides whether one special block is shown.
            ITreeItem TrennungslegerBearbeitungAktiv = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 20802).First();
            IBaseParameter stParameter = TrennungslegerBearbeitungAktiv.database.currentParameterTable.parameters[8];
            Verriegelungen stVerr = Regler.stSichtbarkeit;
            // Parameter ids that lose FlagVisible, in addition to getting FlagHide, when they are
            // marked invisible in level 4, function block 12.
            var paraItemsToHide = new List<int> { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673 };

            // The post-increment leaves the cursor on the item right after the marker. A missing
            // marker runs off the list and throws.
            while (a_data[iZeitsVar++].name != "STARTREGLERABBILD")
            {
            }

            // Variablenstufen und Funktionsbaugruppen
            try
            {
                // For each level, the cursor first sits on the level's directory item, then on an
                // item whose name is the level number, then on its function blocks.
                for (nCO = 0; nCO < stVerr.nCOAnzahl; nCO++)
                {
                    COStruct stCO = stVerr.astCOs[nCO];
                    if (stCO.bSichtbar == 1)
                    {
                        a_data[iZeitsVar].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[iZeitsVar].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    iZeitsVar++; // jetzt wird der Name der Verteilerebene bestimmt
                    // The level number parsed from the name selects the special cases below. A
                    // non-numeric name throws FormatException.
                    nTempWert = Convert.ToInt32(a_data[iZeitsVar].name);
                    iZeitsVar++;

                    for (nFB = 0; nFB < stCO.nFBAnzahl; nFB++)
                    {
                        // The level's visibility is copied onto the function block item, while
                        // FlagHide comes from the block's own flag.
                        if (stCO.bSichtbar == 1)
                        {
                            a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                        FBStruct stFB = stCO.astFBs[nFB];
                        if (stFB.bSichtbar == 1)
                        {
                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        // Steps over the block item and the item after it to reach the first
                        // parameter.
                        iZeitsVar += 2;
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            // With a count of 0, every item up to the "FBPARAMETERENDE" marker is
                            // hidden, and visibility follows the level.
                            while (a_data[iZeitsVar].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                if (nTempWert == 6 && nFB == 26)
                                {
                                    // In level 6, function block 26, items are handled in groups
                                    // of eight. They are shown only while item 20802's intValue is
                                    // 1. The marker is checked only between groups of eight, not
                                    // inside one.
                                    for (int j = 0; j < 8; j++)
                                    {
                                        if (TrennungslegerBearbeitungAktiv.intValue == 1)
                                        {
                                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagHide;
                                        }
                                        else
                                        {
                                            a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagHide;
                                        }
                                        iZeitsVar++;
                                    }
                                }
                                else
                                {
                                    a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagHide;
                                    iZeitsVar++;
                                }
                            }
                            // Steps over the "FBPARAMETERENDE" marker.
                            iZeitsVar++;
                        }
                        else
                        {
                            for (nParam = 0; nParam < stFB.nFBParameterAnzahl; nParam++)
                            {
                                if (stCO.bSichtbar == 1)
                                {
                                    a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                // Each parameter's FlagHide follows its own entry in
                                // aFBParameterSichtbar, index by index.
                                if (stFB.aFBParameterSichtbar[nParam] == 1)
                                {
                                    a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    // For level 4, block 12, hidden parameters in paraItemsToHide
                                    // also lose FlagVisible. The as-cast assumes the item is a
                                    // parameter; for any other item it is null and the id access
                                    // throws.
                                    if (nTempWert == 4 && nFB == 12)
                                    {
                                        if (paraItemsToHide.Contains((a_data[iZeitsVar] as IBaseParameter).id))
                                        {
                                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        }
                                    }
                                    a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                iZeitsVar++;
                            }
                            // Steps over the single item that follows the counted parameters.
                            iZeitsVar++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Spezialparameter
            try
            {
                // Special parameters use the same layout: a directory item, an item named by a
                // number, then nParameterAnzahl parameter items.
                for (nCO = 0; nCO < stVerr.nPAAnzahl; nCO++)
                {
                    PAStruct stPA = stVerr.astPAs[nCO];
                    if (stPA.bSichtbar == 1)
                    {
                        a_data[iZeitsVar].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[iZeitsVar].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    iZeitsVar++;
                    if (Convert.ToInt32(a_data[iZeitsVar].name) == 5)
                    {
                        // A special parameter numbered 5 gets its directory made visible even when
                        // bSichtbar is not 1.
                        a_data[iZeitsVar - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    iZeitsVar++;

                    for (nFB = 0; nFB < stPA.nParameterAnzahl; nFB++)
                    {
                        // A parameter is shown only if both the special parameter and its own flag
                        // are 1; otherwise it is hidden and made invisible.
                        if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[nFB] == 1)
                        {
                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags Flags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Items named "PAPARAMETERDUMMY" are skipped, because they are not
                            // parsed as an SDC id.
                            if (a_data[iZeitsVar].name != "PAPARAMETERDUMMY")
                            {
                                nCsd = int.Parse(a_data[iZeitsVar].communicationItem);
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    if (nCsd == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        // A hidden parameter whose id has differing limits and
                                        // that carries a range error is reset to its default
                                        // value, with the limit and error flags cleared. If the
                                        // default lies outside minValue and maxValue, it is then
                                        // clamped to the nearer bound, so a default below minValue
                                        // becomes minValue.
                                        if ((a_data[iZeitsVar].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[iZeitsVar].parameterFlags &= ~Flags;
                                            a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[iZeitsVar].Value = a_data[iZeitsVar].defaultValue;
                                            if (double.Parse(a_data[iZeitsVar].Value) < a_data[iZeitsVar].minValue)
                                            {
                                                a_data[iZeitsVar].doubleValue = a_data[iZeitsVar].minValue;
                                            }
                                            else
                                            {
                                                if (double.Parse(a_data[iZeitsVar].Value) > a_data[iZeitsVar].maxValue)
                                                {
                                                    a_data[iZeitsVar].doubleValue = a_data[iZeitsVar].maxValue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        iZeitsVar++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Sichtbarkeit Zeitprogramme
            byte[] zpSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
            // Each time program takes the next item whose runtime type name contains
            // "DIRECTORYTABLE" in any case. Items in between are skipped untouched.
            for (nCO = 0; nCO < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nCO++)
            {
                while (a_data[iZeitsVar].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    iZeitsVar++;
                }
                if (zpSichtbar[nCO] == 1)
                {
                    a_data[iZeitsVar].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[iZeitsVar].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                iZeitsVar++;
            }

            // Sichtbarkeit Handbetrieb
            byte[] abySichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            // Scans forward to the "HANDBETRIEBANFANG" marker and then steps past it. A missing
            // marker runs off the list and throws.
            while (a_data[iZeitsVar].name != "HANDBETRIEBANFANG")
            {
                iZeitsVar++;
            }
            iZeitsVar++;

            // Sets only FlagVisible on the manual-mode items, one per flag, for nAnzahlItems - 1
            // entries.
            for (nCO = 0; nCO < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nCO++) // der letzte Eintrag ist Dummy
            {
                if (abySichtbar[nCO] == 1)
                {
                    a_data[iZeitsVar].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[iZeitsVar].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                iZeitsVar++;
            }

            while (true)
            {
                // The WMZ block is optional; if its marker is missing, the method ends here.
                if (iZeitsVar >= a_data.Count)
                {
                    return;
                }
                if (a_data[iZeitsVar].name == "ANFANGWMZCONVERSION")
                {
                    break;
                }
                iZeitsVar++;
            }
            // The seven items after the marker hold, in order: the active switch, the MessDB, MBUS
            // and MBUSZWA switches (nonzero means on), then the energy units, the capture method
            // and the device count.
            nTempWert = a_data[iZeitsVar + 1].intValue;
            bool bAktiv = true;
            if (nTempWert == 0)
            {
                bAktiv = false;
            }
            nTempWert = a_data[iZeitsVar + 2].intValue;
            bool bAktivMessDB = true;
            if (nTempWert == 0)
            {
                bAktivMessDB = false;
            }
            nTempWert = a_data[iZeitsVar + 3].intValue;
            bool bAktivMBUS = true;
            if (nTempWert == 0)
            {
                bAktivMBUS = false;
            }
            nTempWert = a_data[iZeitsVar + 4].intValue;
            bool bAktivMBUSZWA = true;
            if (nTempWert == 0)
            {
                bAktivMBUSZWA = false;
            }
            int nEnergieEinheiten = a_data[iZeitsVar + 5].intValue;
            int nErfassungsmethode = a_data[iZeitsVar + 6].intValue;
            int nAnzGeraete = a_data[iZeitsVar + 7].intValue;
            // Hides both groups of four items at offsets 12 to 15 and 16 to 19 before the
            // conditions below decide what to show.
            for (nParam = 0; nParam < 4; nParam++)
            {
                a_data[iZeitsVar + 12 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                a_data[iZeitsVar + 12 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;
            }

            if (bAktiv && bAktivMBUS && nErfassungsmethode == 0)
            {
                for (nParam = 0; nParam < 4; nParam++)
                {
                    a_data[iZeitsVar + 12 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[iZeitsVar + 12 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            if (bAktiv && bAktivMessDB && nEnergieEinheiten == 0)
            {
                for (nParam = 0; nParam < 4; nParam++)
                {
                    // With MessDB on and energy units 0, the four items at offsets 12 to 15 take
                    // the flags of the items at 8 to 11, which are then hidden together with 16 to
                    // 19.
                    a_data[iZeitsVar + 12 + nParam].parameterFlags = a_data[iZeitsVar + 8 + nParam].parameterFlags;

                    a_data[iZeitsVar + 8 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[iZeitsVar + 8 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            if (bAktiv && bAktivMBUSZWA && nAnzGeraete == 0)
            {
                for (nParam = 0; nParam < 4; nParam++)
                {
                    // With MBUSZWA on and device count 0, the items at 16 to 19 take the flags of
                    // those at 8 to 11, and 8 to 15 are hidden. If the MessDB case above also
                    // applied, 8 to 11 are already hidden by now, so 16 to 19 receive hidden flags
                    // as well.
                    a_data[iZeitsVar + 12 + 4 + nParam].parameterFlags = a_data[iZeitsVar + 8 + nParam].parameterFlags;

                    a_data[iZeitsVar + 8 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[iZeitsVar + 8 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[iZeitsVar + 12 + nParam].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[iZeitsVar + 12 + nParam].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
        }

        // Fehlerflag entfernen bei doppelten Parameter mit 255 Bereiches oder bei krassen Dependentgeschichten
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int nTempWert)
        {
            // Looks at the single item at index nTempWert. If its SDC id is 117, 118 or 119 and
            // FlagRangeError is set, it clears that flag and both limit flags. A non-numeric id or
            // an index outside the list is swallowed.
            try
            {
                int nParameterAAktuelleZeitstufe = int.Parse(a_data[nTempWert].communicationItem);
                TParameterFlags eFlag = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int j = 0; j < aSDCEintraegeFBParameterOhneRangeError.Length; j++)
                {
                    if (nParameterAAktuelleZeitstufe == aSDCEintraegeFBParameterOhneRangeError[j])
                    {
                        if ((a_data[nTempWert].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[nTempWert].parameterFlags &= ~eFlag;
                            a_data[nTempWert].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
