/*
 * Converts between a controller's raw memory image and a flat list of tree items that carry
 * parameter values and visibility flags. Writing starts in ReglerAbbildGenerieren: it fills the
 * byte array with 255, clears fixed ranges and stores parameter 130 at an offset read from an XML
 * table. It then lets ParameterWerteInReglerabbildKopieren encode every mapped item, and
 * EinzelnenParameterWertInReglerabbildKopieren encodes a single item the same way. Reading runs
 * through ReglerdatenImportieren, which first decodes values with ParameterWerteAuslesen and then
 * applies the visibility structures with VerriegelungenAuslesen. Every encoder and decoder looks
 * up the item's numeric communicationItem in a dictionary to get a byte position, a type code and
 * a subtype string, and the visibility pass walks the list with one cursor that relies on the
 * items appearing in exactly the order and number the structure counts describe.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace IXRIRIO.RENVOTIXAnbindung_260
{
    /// <summary>
    /// This class comprises the API to read and write the device image by using the GUI containing the device parameters, 
    /// as well as checking and changing the visibility of the device parameters.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        #region Original Code of the Standard Tool for Setting Device Instructions-------------------------------------------------------------------------------------------                                  

        // Attention: The structures must be set tightly so that the device image can be correctly transferred directly by memcpy (Pack setting = 1).
        /// <summary>
        /// Structure for PA-Group.
        /// </summary>
        #region -> PA-Struktur + COStruktur + ZPs + HBStruktur + Verriegelungsstruktur (GUIParents zum abbilden der Sichtbarkeiten)        

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// One visibility record per PA group; with Pack = 1 the fields follow each other with
            /// no padding, so the marshaled size is 1 + 4 + 60 = 65 bytes. bSichtbar is compared
            /// against 1 in VerriegelungenAuslesen: 1 shows the group, any other value hides it.
            /// </summary>
            public byte bSichtbar;

            /// <summary>
            /// Number of leading entries of aPAParameterSichtbar that VerriegelungenAuslesen reads;
            /// it must not exceed 60, and each counted entry consumes exactly one tree item.
            /// </summary>
            public int nParameterAnzahl;
            /// <summary>Gets or sets aPAParameterSichtbar.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] // 60 = PA_PARAMETER_GROUP_MAX_ANZ
            public byte[] aPAParameterSichtbar;

            // Constructor 
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                // The count parameter is a byte, so counts passed here are limited to 0 to 255
                // before they widen into the int field.
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                // The array must have the SizeConst length of 60, since an array shorter than
                // SizeConst cannot be marshaled into the fixed layout; a struct left at default
                // has a null array instead.
                this.aPAParameterSichtbar = new byte[60]; //60 = PA_PARAMETER_GROUP_MAX_ANZ
            }
        }

        // Structure for FB-Group.        
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// Visibility record for one FB inside a CO group: bSichtbar decides FlagHide on the
            /// FB's own tree item, and the array holds one byte per FB parameter. Packed size is 1
            /// + 4 + 30 = 35 bytes.
            /// </summary>
            public byte bSichtbar;

            /// <summary>
            /// Count of used entries in aFBParameterSichtbar, at most 30. Zero has its own meaning
            /// in VerriegelungenAuslesen: the parameters are then not counted but scanned up to an
            /// item named FBPARAMETERENDE, and all of them are hidden.
            /// </summary>
            public int nFBParameterAnzahl;
            /// <summary>Gets or sets aFBParameterSichtbar.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)] // 30 = FB_PARAMETER_GROUP_MAX_ANZ
            public byte[] aFBParameterSichtbar;

            /// <summary>
            /// Allocates the 30-byte array so the struct can be marshaled; flag and count start at
            /// zero unless given.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new byte[30]; // 30 = FB_PARAMETER_GROUP_MAX_ANZ
            }
        }

        // Structure for CO-Group.        
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct // CO = ControlOptimizer
        {
            /// <summary>
            /// Group-level flag: 1 sets FlagVisible on the group's directory item and on the FB and
            /// parameter items below it, apart from the special cases in VerriegelungenAuslesen;
            /// any other value clears it.
            /// </summary>
            public byte bSichtbar;

            /// <summary>
            /// Number of FB slots VerriegelungenAuslesen walks for this group; values above 48 make
            /// astFBs[y] throw.
            /// </summary>
            public int nFBAnzahl;
            /// <summary>
            /// Fixed slots for 48 FB records of 35 bytes each, so one COStruct marshals to 1 + 4 +
            /// 48 × 35 = 1685 bytes; only the first nFBAnzahl slots are read.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                // Every slot is filled with a constructed FBStruct because a default element would
                // carry a null aFBParameterSichtbar array.
                this.astFBs = new FBStruct[48];
                for (int i = 0; i < 48; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        // Structure for Zeitprogramme-Group.
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Number of time program directories that VerriegelungenAuslesen updates, at most 10,
            /// the length of aSichtbar.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] // Hier ist es 10, da es 10 Zeitprogramme gibt nicht 12 
            /// <summary>Gets or sets aSichtbar.</summary>
            public byte[] aSichtbar;

            // Constructor 
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                // Allocated at the SizeConst length of 10 so the marshaled record stays 4 + 10 =
                // 14 bytes.
                this.aSichtbar = new byte[10];
            }
        }

        // Structure for Handbetrieb-Group.
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen processes only nAnzahlItems - 1 entries of aSichtbar, so a
            /// value of 51 still stays inside the 50-byte array and a value of 0 or 1 processes
            /// none.
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)] //HANDBETRIEB_MAX_ANAZAHL
            /// <summary>Gets or sets aSichtbar.</summary>
            public byte[] aSichtbar;

            // Constructor 
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                // Packed size of the record is 4 + 50 = 54 bytes.
                this.aSichtbar = new byte[50]; //HANDBETRIEB_MAX_ANAZAHL
            }
        }

        /// <summary>
        /// Structures that combine the structures of the visibility. Corresponds to the RENVOTIX GUIParent.
        /// </summary>        
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            // Control Optimizer
            public int nCOAnzahl;
            /// <summary>
            /// Room for 13 CO groups of 1685 bytes each; nCOAnzahl says how many are used and must
            /// not exceed 13.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;

            /// <summary>
            /// Number of PA groups, at most 13; VerriegelungenAuslesen processes them after all CO
            /// groups.
            /// </summary>
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;

            /// <summary>
            /// With Pack = 1 the whole structure marshals to 4 + 13 × 1685 + 4 + 13 × 65 + 14 + 54
            /// = 22826 bytes in the field order given here; moving a field changes the offset of
            /// every field after it.
            /// </summary>
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            // Constructor 
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                // Counts start at the given values, so a structure built as Verriegelungen(0, 0)
                // makes VerriegelungenAuslesen skip the CO and PA loops.
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
                // Each nested record is constructed rather than left at default, so that every
                // inner array exists at its declared length.
                this.astCOs = new COStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    this.astCOs[i] = new COStruct(0, 0);
                }
                this.astPAs = new PAStruct[13];
                for (int i = 0; i < 13; i++)
                {
                    this.astPAs[i] = new PAStruct(0, 0);
                }
                this.stZPs = new ZeitprogrammeStruct(0);
                this.stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// Global data of the device image.
        /// </summary>
        // Definition for the X5578 pipe tool        
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            /// <summary>
            /// 14 bytes with no count field beside them; the whole record marshals to 14 + 256 =
            /// 270 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)] //14 = MAX_ANZ_AA_SENSOREN
            public byte[] anAAInputList;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] //256 = MAX_ANZ_AR_COPIERTE_FB_PARAMETER
            public byte[] anInUseSensors;

            /// <summary>
            /// constructor
            /// </summary>
            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[14];
                this.anInUseSensors = new byte[256];
            }
        }

        // Device image structure, defined in the online operating instructions. Only contains parameter data, data changes must be performed after writing!
        // The structures must be tightly packed so that the device image can be correctly transferred directly by memcpy (pack setting = 1).
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// The raw memory image that the encoders write and the decoders read, addressed by the
            /// nPos values of the DB_ENTRY records; its length comes from
            /// Konstanten.cnGroesseDTAbbild, the same constant the fill loop in
            /// ReglerAbbildGenerieren runs to.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)] //8192 = MEMORY_MAX_GROESSE
            public byte[] aDatentraegerabbild;

            /// <summary>
            /// Decoded by VerriegelungenAuslesen; the methods in this class only read it.
            /// </summary>
            public Verriegelungen stSichtbarkeit;

            public GlobalsStruct stGlobals;

            //Default constructor to ensure all fields are initialized
            public Reglerabbild(byte dummy)
            {
                // Reglerabbild is a struct, but its fields are arrays or structs that hold arrays,
                // so a copy passed by value to the methods below still shares the same byte array,
                // and writes to it reach the caller's image.
                this.aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }
        #endregion
        #endregion                  
        /// <summary>
        /// Method that is called in the module and output of the data is managed.
        /// 
        /// </summary>
        /// <param name="a_data">Tree structure with all online operating instructions.</param>
        /// <param name="Regler">Structure with all device image details.</param>
        /// <param name="dbSPPTabelle">Dictionary containing the SDS parameter address pairs that have been edited for the current device type. Is formed from entire alignment file of the main directory.</param>     
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are decoded before visibility because VerriegelungenAuslesen may reset some
            // items to their default value when they carry range-error flags; the reverse order
            // would let the decoded image values overwrite those resets.
            try
            {
                // Writes the current values into the IXRIRIO-Datamodell for all with the Binding tree structure.    
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
                // Visibilities of the RENVOTIX
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception ex)
            {
                // A failure in VerriegelungenAuslesen reaches the caller after all values have
                // already been decoded into the items, so the list is then left with its
                // visibility only partly applied.
                throw ex;
            }
        }

        /// <summary>
        /// Method that calls all functions to derive the current device images from the alignment parameters.        
        /// </summary>
        /// <param name="a_data">Tree structure with all online operating instructions.</param>
        /// <param name="Regler">Structure with all device image details.</param>
        /// <param name="dbSPPTabelle">Dictionary containing the SDS parameter address pairs that have been edited for the current device type. Is formed from entire alignment file of the main directory.</param>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writing a default device image
            int i = 0;
            // Every byte starts as 255, so any position that is not cleared below and not covered
            // by a mapped parameter keeps that value in the generated image.
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;
            }

            // ##### Start of the default image #####

            Regler.aDatentraegerabbild[4] = 0;
            // Together with index 4 above, bytes 4 through 27 are set to 0, while bytes 0 to 3
            // keep 255.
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
            Regler.aDatentraegerabbild[25] = 0;
            Regler.aDatentraegerabbild[26] = 0;
            Regler.aDatentraegerabbild[27] = 0;

            // The second cleared range runs from 323 to 337 and the third, which begins in the
            // block after it, from 370 to 405; bytes 338 to 369 keep 255.
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;

            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;
            Regler.aDatentraegerabbild[329] = 0;
            Regler.aDatentraegerabbild[330] = 0;

            Regler.aDatentraegerabbild[331] = 0;
            Regler.aDatentraegerabbild[332] = 0;
            Regler.aDatentraegerabbild[333] = 0;
            Regler.aDatentraegerabbild[334] = 0;

            Regler.aDatentraegerabbild[335] = 0;
            Regler.aDatentraegerabbild[336] = 0;
            Regler.aDatentraegerabbild[337] = 0;
            Regler.aDatentraegerabbild[370] = 0;

            Regler.aDatentraegerabbild[371] = 0;
            Regler.aDatentraegerabbild[372] = 0;
            Regler.aDatentraegerabbild[373] = 0;
            Regler.aDatentraegerabbild[374] = 0;

            Regler.aDatentraegerabbild[375] = 0;
            Regler.aDatentraegerabbild[376] = 0;
            Regler.aDatentraegerabbild[377] = 0;
            Regler.aDatentraegerabbild[378] = 0;

            Regler.aDatentraegerabbild[379] = 0;
            Regler.aDatentraegerabbild[380] = 0;
            Regler.aDatentraegerabbild[381] = 0;
            Regler.aDatentraegerabbild[382] = 0;

            Regler.aDatentraegerabbild[383] = 0;
            Regler.aDatentraegerabbild[384] = 0;
            Regler.aDatentraegerabbild[385] = 0;
            Regler.aDatentraegerabbild[386] = 0;

            Regler.aDatentraegerabbild[387] = 0;
            Regler.aDatentraegerabbild[388] = 0;
            Regler.aDatentraegerabbild[389] = 0;
            Regler.aDatentraegerabbild[390] = 0;

            Regler.aDatentraegerabbild[391] = 0;
            Regler.aDatentraegerabbild[392] = 0;
            Regler.aDatentraegerabbild[393] = 0;
            Regler.aDatentraegerabbild[394] = 0;

            Regler.aDatentraegerabbild[395] = 0;
            Regler.aDatentraegerabbild[396] = 0;
            Regler.aDatentraegerabbild[397] = 0;
            Regler.aDatentraegerabbild[398] = 0;

            Regler.aDatentraegerabbild[399] = 0;
            Regler.aDatentraegerabbild[400] = 0;
            Regler.aDatentraegerabbild[401] = 0;
            Regler.aDatentraegerabbild[402] = 0;

            Regler.aDatentraegerabbild[403] = 0;
            Regler.aDatentraegerabbild[404] = 0;
            Regler.aDatentraegerabbild[405] = 0;
            // ##### End of the default image #####

            // In the next item to transfer, a device address is always included !            
            IBaseSdcTable currentSdcTable = a_data[0].database.currentMainTable.currentSdcProtocolTable;
            // The XML table file name comes from the protocol table of the first item's database,
            // so a_data must contain at least one item and only that first item's database is
            // consulted.
            string pipeFileName = currentSdcTable.getCommunicationParameterValue("DatabaseFilename");

            if (pipeFileName == null)
            {
                // Fallback when DatabaseFilename yields null: the DatabaseFile value with .xml
                // appended, so a value X becomes X.xml.
                pipeFileName = currentSdcTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            }

            // The Topic value selects the Geraeteliste element used in the query below.
            string topic = currentSdcTable.getCommunicationParameterValue("Topic");

            // Open pipe:            
            XmlDocument MasterDb = new XmlDocument();

            // The file is looked up one directory above the module directory, with the path joined
            // by backslashes.
            MasterDb.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + pipeFileName);

            XmlNode master = MasterDb.DocumentElement;
            // Finds the first Geraeteliste element anywhere below the root whose Topic child text
            // equals the topic; if there is none, topicNode is null and the next line throws
            // NullReferenceException.
            var topicNode = master.SelectSingleNode($"descendant::Geraeteliste[Topic='{topic}']");
            // The inner XML of its Tabelle child is used as an element name in the next query, so
            // it must be a plain element name.
            var tabelleNode = topicNode.SelectSingleNode("./Tabelle");

            // Looks for an element with that name whose ID child equals 130 and reads its Position
            // child; the text must parse as an integer byte offset into the image.
            string strPositionNamur = master.SelectSingleNode($"descendant::{tabelleNode.InnerXml}[ID='130']").SelectSingleNode("./Position").InnerXml;
            int nPositionNamur = int.Parse(strPositionNamur);

            // Reads parameter 130 from the parameter table and narrows it to 16 bits;
            // Convert.ToUInt16 throws OverflowException for negative values or values above 65535.
            UInt16 NamurVerhalten = System.Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);// contains ".parameters", because otherwise the priority level is not found.
            byte[] aNamurBytes = BitConverter.GetBytes(NamurVerhalten);
            // Copies the two bytes in BitConverter order, which is low byte first on little-endian
            // machines: 300 becomes 0x2C at nPositionNamur and 0x01 after it.
            Array.Copy(aNamurBytes, 0, Regler.aDatentraegerabbild, nPositionNamur, 2);

            // Runs after the fills above, so any mapped parameter whose nPos overlaps the cleared
            // ranges or the value at nPositionNamur overwrites them; its exceptions reach the
            // caller of this method.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        #region -> Original method
        /// <summary>
        /// Method that converts the contents of a device image into readable parameters.
        /// </summary>
        /// <param name="a_data">Tree structure with the data of the parameters.</param>
        /// <param name="regler">Structure with all device image details.</param>
        /// <param name="dbSPPTabelle">Dictionary containing the SDS parameter address pairs that have been edited for the current device type. Is formed from entire alignment file of the main directory.</param>        
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // The data is read and assigned to the DataModells. This also includes all special data such as bits, floats, etc.
            int i = 0;
            // Items are processed in list order, each in its own try block, so one malformed item
            // leaves its Value unchanged and the loop continues with the next.
            for (i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Type must be converted into a parameter. It can also be a dictionary.
                    if (a_data[i] is IBaseParameter)
                    {
                        // Only a null communicationItem is skipped here; an empty or non-numeric
                        // one makes GetXMLData throw, and the catch below absorbs it.
                        if (a_data[i].communicationItem != null)
                        {
                            // The database entry with all the values of the current parameter is fetched.
                            DB_ENTRY stDbZeile = GetXMLData(a_data[i], dbSPPTabelle);

                            // strType holds the numeric value of the DataType enum as text; the
                            // switch below decides from it how the bytes at nPos are decoded.
                            DataType sType = (DataType)int.Parse(stDbZeile.strType);
                            int Anzahl = 0;
                            int nBitPos = 0;
                            int nBitMaske = 0;
                            int nOffsetPos = 0;   // Second Byte for Offset addresses
                            double dRest = 0;
                            // 99999 is only the starting value; it is replaced for
                            // ErrMsgCodeFrom2Reg, the one type that reads nPos2.
                            int nPos2 = 99999; // Position of the second byte for bit areas divided over two bytes
                            // The meaning of strSubType depends on the type: a byte count for Text
                            // and ByteArray, a mode for ByteWMZ1ModeOrTariff, a bit position and a
                            // second position separated by a comma for ErrMsgCodeFrom2Reg, and a
                            // bit position otherwise. When it is empty all helpers stay 0, so the
                            // bit types read with mask 0 and yield 0, and Text reads zero bytes.
                            if (stDbZeile.strSubType != "")
                            {
                                if (sType == DataType.Text || sType == DataType.ByteArray)
                                {
                                    Anzahl = int.Parse(stDbZeile.strSubType);
                                }
                                else if (sType == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nOffsetPos = int.Parse(stDbZeile.strSubType); // Zweites byte sting substring
                                }
                                else if (sType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // Bit position and position of the second byte
                                    int nKomma = stDbZeile.strSubType.IndexOf(',');
                                    // For strSubType 4,120 the comma is at index 1, so nPos2 is
                                    // 120 and nBitPos is 4, giving mask 16. Without a comma
                                    // IndexOf returns -1, Substring(0) hands the whole string to
                                    // nPos2, and Substring(0, -1) then throws.
                                    nPos2 = int.Parse(stDbZeile.strSubType.Substring(nKomma + 1));
                                    nBitPos = int.Parse(stDbZeile.strSubType.Substring(0, nKomma));
                                    nBitMaske = 1 << nBitPos;
                                }
                                else
                                {
                                    // Default zero "not separably" one bit per adress 
                                    nBitPos = int.Parse(stDbZeile.strSubType);
                                    // Here the subtype is a plain bit position; for example 3
                                    // gives mask 8.
                                    nBitMaske = 1 << nBitPos;
                                    // END Default zero "not separably" one bit per adress 
                                }
                            }
                            int nWert = 0;
                            // Types without a case here leave the item's Value as it was.
                            switch (sType)
                            {
                                case DataType.Byte:
                                    // Byte and ByteNoOffset are decoded the same way, as the
                                    // unsigned byte at nPos.
                                    a_data[i].Value = Regler.aDatentraegerabbild[stDbZeile.nPos].ToString();
                                    break;
                                case DataType.ByteNoOffset:
                                    a_data[i].Value = Regler.aDatentraegerabbild[stDbZeile.nPos].ToString();
                                    break;
                                case DataType.BitsInByte: // like IntegerHandler but not unsigned. Covers cases like safety settings/BusActiveAfterShutdown 
                                    // Reads two bytes from nPos, so nPos + 1 must lie inside the
                                    // image even for bit positions below 8. With bit position 3
                                    // and a low byte of 0x0C, (0x0C & 8) >> 3 gives 1.
                                    nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stDbZeile.nPos) & nBitMaske) >> nBitPos;
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    nWert = 0;
                                    int nWert2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stDbZeile.nPos) & nBitMaske) >> nBitPos;
                                    // The same bit is read at nPos2: when it is 0 the item decodes
                                    // to 2 whatever the first bit is, otherwise to the first bit,
                                    // 0 or 1. This mirrors the encoders, which write 2 as 0 and 0,
                                    // 1 as 1 and 1, and 0 as 0 and 1.
                                    int nWert3 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nPos2) & nBitMaske) >> nBitPos;
                                    if (nWert3 == 0)
                                    {
                                        nWert = 2;
                                    }
                                    else
                                    {
                                        nWert = nWert2;
                                    }
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nOffsetPos == 1) //  For SDS Offset Values (Like Weather-Compensation-Limits)
                                    {
                                        // Mode 1 decodes the low seven bits: byte 0x85 gives 5.
                                        a_data[i].Value = ((Regler.aDatentraegerabbild[stDbZeile.nPos]) & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        // Any other mode keeps only the top bit, so the decoded
                                        // value is 0 or 128; byte 0x85 gives 128, not 1.
                                        a_data[i].Value = ((Regler.aDatentraegerabbild[stDbZeile.nPos]) & 0x80).ToString(); // For NetworkAddress (Value1)
                                    }
                                    break;
                                case DataType.Int16Intel: // For Unsigned Int Handling
                                case DataType.Int16IntelMDBReg:
                                    // Unsigned 16-bit value in BitConverter order, low byte first
                                    // on little-endian machines: bytes 0x2C 0x01 decode to 300.
                                    nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDbZeile.nPos);
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ByteTemp:
                                    nWert = Regler.aDatentraegerabbild[stDbZeile.nPos];
                                    // Two ranges share one byte: 0 to 234 map to -30 to 204, and
                                    // 235 to 255 map to -50 to -30, so -30 can come from 0 or from
                                    // 255. For example 20 decodes to -10 and 250 to -35.
                                    nWert = (nWert >= 0 && nWert <= 234) ? (nWert - 30) : (nWert - 285);
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half-step resolution: byte 41 decodes to 20.5. ToString uses
                                    // the current culture, so the decimal separator may be a
                                    // comma.
                                    dRest = Regler.aDatentraegerabbild[stDbZeile.nPos] / 2d;
                                    a_data[i].Value = dRest.ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The 16-bit value carries the month in the high byte and the
                                    // day in the low byte; SetDayOfYear turns them into a running
                                    // day number, so a stored month 3, day 1 reads as 60 when the
                                    // current year is not a leap year.
                                    nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stDbZeile.nPos);
                                    string strDatumx = "";
                                    SetDayOfYear(((nWert >> 8) & 0xFF), (nWert & 0xFF), ref strDatumx);
                                    a_data[i].Value = strDatumx;
                                    break;
                                case DataType.Text:
                                    // Reads exactly Anzahl bytes as ASCII and trims NUL characters
                                    // at both ends; bytes above 127 decode as question marks.
                                    string strBezeichnung = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stDbZeile.nPos, Anzahl).Trim('\0');
                                    a_data[i].Value = strBezeichnung;
                                    break;
                                case DataType.ByteArray:
                                    StringBuilder hexBuilder = new StringBuilder(Anzahl * 2);

                                    for (int y = 0; y < Anzahl; y++)
                                    {
                                        byte currentByte = Regler.aDatentraegerabbild[y + stDbZeile.nPos];
                                        // Each byte becomes two uppercase hex digits, high nibble
                                        // first, so bytes 0x1F 0xA0 give 1FA0.
                                        hexBuilder.Append(HEX_TABLE[currentByte >> 4]);
                                        hexBuilder.Append(HEX_TABLE[currentByte & 0x0F]);
                                    }

                                    a_data[i].Value = hexBuilder.ToString();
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
        #endregion

        #region -> Original method        
        /// <summary>
        /// Method that compiles and writes a block of memory from the parameters to read and write device.
        /// </summary>
        /// <param name="a_data">Tree structure with the data of the parameters.</param>
        /// <param name="Regler">Structure with all device image details.</param>
        /// <param name="dbSPPTabelle">Dictionary containing the SDS parameter address pairs that have been edited for the current device type. Is formed from entire alignment file of the main directory.</param>        
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Per-call bookkeeping for the duplicate check, one row per entry of
            // aDoppelteSDCEintraegeMitAndererRange: column 0 becomes 1 once an item with that
            // entry has been seen, and column 1 holds that first item's list index.
            int[,] anDoppelteSDCEintraegeOhneAndererRange = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            IBaseParameter baseParameter;
            // Write all data into the memory area by the data model
            int i = 0;
            // The first failure is kept and reported to the caller once all items are written.
            Exception ersterFehler = null;
            // Every item is attempted; the first exception is kept and rethrown wrapped after the
            // loop, so the image holds every value that could be encoded even when the call fails.
            for (i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Type must be converted into a parameter. It can also be a dictionary.
                    if (a_data[i] is IBaseParameter)
                    {
                        // Unlike the reader, this skips empty strings as well as null.
                        if (!string.IsNullOrEmpty(a_data[i].communicationItem))
                        {
                            // The database entry with all the values of the current parameter is fetched.
                            DB_ENTRY stDbZeile = new DB_ENTRY();
                            stDbZeile = GetXMLData(a_data[i], dbSPPTabelle);

                            // Parsed from the same communicationItem text as GetXMLData's lookup
                            // key; this copy serves the duplicate check below.
                            int sdcTableEntry = int.Parse(a_data[i].communicationItem);

                            DataType sType = (DataType)int.Parse(stDbZeile.strType);
                            int Anzahl = 0;
                            int nBitPos = 0;
                            int nBitMaske = 0;
                            int nOffsetPos = 0;

                            double dRest = 0;
                            int nPos2 = 99999; // Position of the second byte for bit areas divided over two bytes
                            if (stDbZeile.strSubType != "")
                            {
                                if (sType == DataType.Text || sType == DataType.ByteArray)
                                {
                                    Anzahl = int.Parse(stDbZeile.strSubType);
                                }
                                else if (sType == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nOffsetPos = int.Parse(stDbZeile.strSubType); // Zweites byte sting substring
                                }
                                else if (sType == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // Bit position and position of the second byte
                                    int nKomma = stDbZeile.strSubType.IndexOf(',');
                                    nPos2 = int.Parse(stDbZeile.strSubType.Substring(nKomma + 1));
                                    nBitPos = int.Parse(stDbZeile.strSubType.Substring(0, nKomma));
                                    nBitMaske = 1 << nBitPos;
                                }
                                else
                                {
                                    // Default zero "not separably" one bit per adress 
                                    nBitPos = int.Parse(stDbZeile.strSubType);
                                    nBitMaske = 1 << nBitPos;
                                    // END Default zero "not separably" one bit per adress 
                                }
                            }
                            // Write range

                            bool bCompare = true;
                            // By default the current item is encoded; the duplicate branch below
                            // may switch that off.
                            baseParameter = (IBaseParameter)a_data[i];
                            // Double entries are only written once
                            if ((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide
                                || (a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                            {
                                // The duplicate handling applies only to items that carry FlagHide
                                // or FlagVisible; other items are encoded directly. The values in
                                // aDoppelteSDCEintraegeMitAndererRange are distinct, so at most
                                // one o matches.
                                for (int o = 0; o < aDoppelteSDCEintraegeMitAndererRange.Length; o++)
                                {
                                    if (sdcTableEntry == aDoppelteSDCEintraegeMitAndererRange[o])
                                    {
                                        bCompare = false;
                                        // A matched item with a range or limit flag is reset to
                                        // its default value, and those three flags are cleared
                                        // before anything is compared.
                                        if ((a_data[i].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                        {
                                            a_data[i].Value = a_data[i].defaultValue;
                                            a_data[i].parameterFlags &= (~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)); // Remove readonly for all permanent locked parameters
                                        }

                                        // The first flagged item with this entry is only recorded
                                        // and not encoded, as bCompare stays false; if no second
                                        // one follows, the image keeps whatever bytes were there
                                        // before, such as the 255 fill from
                                        // ReglerAbbildGenerieren.
                                        if (anDoppelteSDCEintraegeOhneAndererRange[o, 0] == 0)
                                        {
                                            anDoppelteSDCEintraegeOhneAndererRange[o, 0] = 1;
                                            anDoppelteSDCEintraegeOhneAndererRange[o, 1] = i;
                                        }
                                        else
                                        {
                                            // Every later item with the same entry is encoded,
                                            // after values may have been adjusted between it and
                                            // the recorded first item.
                                            bCompare = true;
                                            baseParameter = (IBaseParameter)a_data[i];
                                            // Equal integer values need no adjustment.
                                            if (a_data[i].intValue == a_data[anDoppelteSDCEintraegeOhneAndererRange[o, 1]].intValue)
                                            {
                                            }
                                            else if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                            {
                                                // A later item still at its default takes over the
                                                // first item's value, unless the entry is also in
                                                // aDoppelteSDCEintraegeOhneAndererRange. This branch
                                                // is only reached for entries of the first list, so
                                                // the two Contains checks can only match 3052, the
                                                // one number both lists share.
                                                if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcTableEntry) == false)
                                                {
                                                    a_data[i].intValue = a_data[anDoppelteSDCEintraegeOhneAndererRange[o, 1]].intValue;
                                                }
                                            }
                                            else if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(sdcTableEntry))
                                            {
                                                // For an entry in both lists, a differing later
                                                // value is copied back to the first item when that
                                                // item lacks FlagVisible; the later item's own value
                                                // is encoded either way.
                                                if (((a_data[anDoppelteSDCEintraegeOhneAndererRange[o, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible) == false)
                                                {
                                                    a_data[anDoppelteSDCEintraegeOhneAndererRange[o, 1]].Value = a_data[i].Value;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            byte nSingleByteValue = 0;

                            if (bCompare)
                            {
                                switch (sType)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        // Convert.ToByte throws OverflowException for values
                                        // outside 0 to 255; the catch records it and the loop goes
                                        // on.
                                        nSingleByteValue = Convert.ToByte(baseParameter.intValue);
                                        Regler.aDatentraegerabbild[stDbZeile.nPos] = nSingleByteValue;
                                        break;
                                    case DataType.BitsInByte: // Wie IntegerHandler aber nicht unsigned. Abdeckung so für Fälle wie Sicherheitseinstellungen/BusActiveAfterShutdown 
                                        // Bit positions 8 to 15 lie in the second byte, so both
                                        // bytes are combined low byte first, edited, and split
                                        // again.
                                        if (nBitPos > 7)
                                        {
                                            int nChangingValue = 0;
                                            nSingleByteValue = Convert.ToByte(baseParameter.intValue);
                                            nChangingValue = Regler.aDatentraegerabbild[stDbZeile.nPos];
                                            nChangingValue += Regler.aDatentraegerabbild[stDbZeile.nPos + 1] << 8;
                                            // Only the one masked bit is cleared before the value
                                            // is ORed in, so the value must be 0 or 1; a value of
                                            // 3 at bit 9 would also set bit 10.
                                            nChangingValue = nChangingValue & (~nBitMaske);
                                            nChangingValue = nChangingValue | (nSingleByteValue << nBitPos);
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)nChangingValue;
                                            Regler.aDatentraegerabbild[stDbZeile.nPos + 1] = (byte)(nChangingValue >> 8);
                                        }
                                        else
                                        {
                                            // Below bit 8 only the byte at nPos changes; for
                                            // example byte 0xFF, bit 2 and value 0 give 0xFB.
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & (~nBitMaske)); // Danger: if all bit zero = disbled bit = "Aus"   
                                            nSingleByteValue = Convert.ToByte(baseParameter.intValue);
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | (nSingleByteValue << nBitPos));
                                        }
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg: // Bit spread over two bytes; strSubType holds "bit position,position of the second byte"
                                        int snSingleByteValue = 0;
                                        int snSingleByteValue2 = 0;
                                        // Maps the three-state value onto the two bits: 2 writes 0
                                        // and 0, 1 writes 1 and 1, and 0 writes 0 at nPos and 1 at
                                        // nPos2. Any other value leaves both at 0, which decodes
                                        // back as 2.
                                        if (Convert.ToByte(baseParameter.intValue) == 2)
                                        { snSingleByteValue = 0; snSingleByteValue2 = 0; }
                                        if (Convert.ToByte(baseParameter.intValue) == 1)
                                        { snSingleByteValue = 1; snSingleByteValue2 = 1; }
                                        if (Convert.ToByte(baseParameter.intValue) == 0)
                                        { snSingleByteValue = 0; snSingleByteValue2 = 1; }
                                        // The same bit position and mask apply to both locations;
                                        // above bit 7 both are treated as two-byte words, low byte
                                        // first.
                                        if (nBitPos > 7)
                                        {
                                            int nChangingValue = 0;
                                            nChangingValue = Regler.aDatentraegerabbild[stDbZeile.nPos];
                                            nChangingValue += Regler.aDatentraegerabbild[stDbZeile.nPos + 1] << 8;
                                            int nOneByte = 0;
                                            nOneByte = Regler.aDatentraegerabbild[nPos2];
                                            nOneByte += Regler.aDatentraegerabbild[nPos2 + 1] << 8;

                                            nChangingValue = nChangingValue & (~nBitMaske);
                                            nOneByte = nOneByte & (~nBitMaske);

                                            nChangingValue = nChangingValue | (snSingleByteValue << nBitPos);
                                            nOneByte = nOneByte | (snSingleByteValue2 << nBitPos);

                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)nChangingValue;
                                            Regler.aDatentraegerabbild[stDbZeile.nPos + 1] = (byte)(nChangingValue >> 8);

                                            Regler.aDatentraegerabbild[nPos2] = (byte)nOneByte;
                                            Regler.aDatentraegerabbild[nPos2 + 1] = (byte)(nOneByte >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & (~nBitMaske)); // Danger: if all bit zero = disbled bit = "Aus"   
                                            Regler.aDatentraegerabbild[nPos2] = (byte)(Regler.aDatentraegerabbild[nPos2] & (~nBitMaske)); // Danger: if all bit zero = disbled bit = "Aus"                                               
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | (snSingleByteValue << nBitPos));
                                            Regler.aDatentraegerabbild[nPos2] = (byte)(Regler.aDatentraegerabbild[nPos2] | (snSingleByteValue2 << nBitPos));
                                        }
                                        break;
                                    // Ende Bit über 2 Bytes
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        if (nOffsetPos == 1)//For the weather situation offset value
                                        {
                                            // Mode 1 keeps the top bit and ORs the new value into
                                            // the cleared low seven bits; the value must stay
                                            // within 0 to 127, because its bit 7 is ORed in as
                                            // well.
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & 0x80); // only the highest bit is kept
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | Convert.ToByte(baseParameter.intValue));
                                        }
                                        else
                                        {
                                            // Other modes keep the low seven bits and replace the
                                            // top bit, so the value must be 0 or 128; for example
                                            // byte 0x05 with value 128 becomes 0x85.
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & 0x7F); // only the lower seven bits are kept
                                            Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | Convert.ToByte(baseParameter.intValue));
                                        }
                                        break;
                                    case DataType.Int16Intel: // For entering and reading UnsignedInt values taking up two bytes 
                                    case DataType.Int16IntelMDBReg:
                                        // The UInt16 is widened back into an int, so GetBytes
                                        // returns four bytes and only the first two, the low word
                                        // on little-endian machines, are copied; negative values
                                        // or values above 65535 throw in Convert.ToUInt16.
                                        int uValue = Convert.ToUInt16(baseParameter.intValue);
                                        byte[] exampleIntBytes = BitConverter.GetBytes(uValue);
                                        Array.Copy(exampleIntBytes, 0, Regler.aDatentraegerabbild, stDbZeile.nPos, 2);
                                        break;
                                    case DataType.ByteTemp:
                                        int iValue = Convert.ToInt16(baseParameter.intValue);

                                        // Inverse of the decoder's mapping: -10 becomes 20 and -35
                                        // becomes 250. Sums outside 0 to 255, such as 205 + 285,
                                        // make Convert.ToByte throw.
                                        iValue = (iValue >= -30 && iValue <= 204) ? (iValue + 30) : (iValue + 285);
                                        Regler.aDatentraegerabbild[stDbZeile.nPos] = Convert.ToByte(iValue);
                                        break;
                                    case DataType.ByteRoomRef:
                                        double douzValue = baseParameter.doubleValue;
                                        // The cast truncates toward zero: 20.5 becomes 41, and
                                        // 20.3 becomes 40 because 20.3 × 2 = 40.6.
                                        iValue = (int)(douzValue * 2);
                                        Regler.aDatentraegerabbild[stDbZeile.nPos] = Convert.ToByte(iValue);
                                        break;
                                    case DataType.DayOfYear: // Can only be set and read in Format of byte1+byte2 
                                        // GetDate turns the running day number back into month and
                                        // day, for example 60 into 0x0301 when the current year is
                                        // not a leap year, stored day byte first on little-endian
                                        // machines.
                                        iValue = GetDate(baseParameter.Value);
                                        Array.Copy(BitConverter.GetBytes(iValue), 0, Regler.aDatentraegerabbild, stDbZeile.nPos, 2);
                                        break;
                                    case DataType.Text:
                                        // ASCII encoding turns characters outside ASCII into
                                        // question marks; longer strings are cut to Anzahl bytes
                                        // by the loop.
                                        byte[] aNewAsciibyteArray = Encoding.ASCII.GetBytes(baseParameter.Value);
                                        for (int n = 0; n < Anzahl; n++) // Remaining bytes are filled with zero
                                            Regler.aDatentraegerabbild[stDbZeile.nPos + n] = (n < aNewAsciibyteArray.Length) ? aNewAsciibyteArray[n] : (byte)0;
                                        break;
                                    case DataType.ByteArray:
                                        // Short hex strings are padded on the right: with Anzahl
                                        // 2, 1F becomes 1F00. Characters beyond Anzahl × 2 are
                                        // ignored, and a pair that is not hex makes Convert.ToByte
                                        // throw.
                                        int nLength = a_data[i].Value.Length; // Ein zu kurzer Wert wird mit '0' hinten aufgefüllt
                                        string strWert = a_data[i].Value;
                                        for (int f = nLength; f < Anzahl * 2; f++)
                                            strWert = strWert + "0";
                                        for (int n = 0; n < Anzahl; n++)
                                            Regler.aDatentraegerabbild[stDbZeile.nPos + n] = Convert.ToByte(strWert.Substring(n * 2, 2), 16);
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Later failures are not kept; only the first reaches the caller, as the inner
                    // exception.
                    if (ersterFehler == null)
                        ersterFehler = ex;
                }
            }
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }

        /// <summary>     
        /// Method that compiles and writes a block of memory from the a parameter value to read and write device.
        /// </summary>
        /// <param name="a_data">Tree structure with the data of the parameters.</param>
        /// <param name="Regler">Structure with all device image details.</param>
        /// <param name="dbSPPTabelle">Dictionary containing the SDS parameter address pairs that have been edited for the current device type. Is formed from entire alignment file of the main directory.</param>      
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Write all data into the memory area by the data model
            try
            {
                // Only null is skipped; an empty communicationItem makes GetXMLData throw, and the
                // empty catch at the end then returns without any sign to the caller, leaving the
                // image as it was at that point.
                if (a_data.communicationItem != null)
                {
                    // The database entry with all the values of the current parameter is fetched.
                    DB_ENTRY stDbZeile = new DB_ENTRY();
                    stDbZeile = GetXMLData(a_data, dbSPPTabelle);

                    int sdcTableEntry = int.Parse(a_data.communicationItem);

                    // Encodes with the same type rules as ParameterWerteInReglerabbildKopieren but
                    // without the duplicate-entry handling: bCompare is never set to false here,
                    // so the item is written whenever its lookup and parsing succeed.
                    bool bCompare = true;
                    DataType sType = (DataType)int.Parse(stDbZeile.strType);
                    int Anzahl = 0;
                    int nBitPos = 0;
                    int nOffsetPos = 0;
                    int nBitMaske = 0;
                    int nWert = 0;

                    double dRest = 0;
                    int nPos2 = 99999; // Position of the second byte for bit areas divided over two bytes
                    // Subtype parsing matches the bulk encoder: byte count, mode, bit position
                    // with second position, or plain bit position.
                    if (stDbZeile.strSubType != "")
                    {
                        if (sType == DataType.Text || sType == DataType.ByteArray)
                        {
                            Anzahl = int.Parse(stDbZeile.strSubType);
                        }
                        else if (sType == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nOffsetPos = int.Parse(stDbZeile.strSubType); // Zweites byte sting substring
                        }
                        else if (sType == DataType.ErrMsgCodeFrom2Reg)
                        {
                            // Bit position and position of the second byte
                            int nKomma = stDbZeile.strSubType.IndexOf(',');
                            nPos2 = int.Parse(stDbZeile.strSubType.Substring(nKomma + 1));
                            nBitPos = int.Parse(stDbZeile.strSubType.Substring(0, nKomma));
                            nBitMaske = 1 << nBitPos;
                        }
                        else
                        {
                            // Default zero "not separably" one bit per adress 
                            nBitPos = int.Parse(stDbZeile.strSubType);
                            nBitMaske = 1 << nBitPos;
                            // END Default zero "not separably" one bit per adress 
                        }
                    }
                    // Write range

                    byte nSingleByteValue = 0;

                    if (bCompare)
                    {
                        switch (sType)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                nSingleByteValue = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stDbZeile.nPos] = nSingleByteValue;
                                break;
                            case DataType.BitsInByte: // Wie IntegerHandler aber nicht unsigned. Abdeckung so für Fälle wie Sicherheitseinstellungen/BusActiveAfterShutdown 
                                // Same two-byte handling above bit 7 as in the bulk encoder, with
                                // the same need for a value of 0 or 1.
                                if (nBitPos > 7)
                                {
                                    int nChangingValue = 0;
                                    nSingleByteValue = Convert.ToByte(a_data.intValue);
                                    nChangingValue = Regler.aDatentraegerabbild[stDbZeile.nPos];
                                    nChangingValue += Regler.aDatentraegerabbild[stDbZeile.nPos + 1] << 8;
                                    nChangingValue = nChangingValue & (~nBitMaske);
                                    nChangingValue = nChangingValue | (nSingleByteValue << nBitPos);
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)nChangingValue;
                                    Regler.aDatentraegerabbild[stDbZeile.nPos + 1] = (byte)(nChangingValue >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & (~nBitMaske)); // Danger: if all bit zero = disbled bit = "Aus"   
                                    nSingleByteValue = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | (nSingleByteValue << nBitPos));
                                }
                                break;
                            // Same three-state mapping onto two bits as in the bulk encoder, so
                            // the decoder reads 2, 1 or 0 back.
                            case DataType.ErrMsgCodeFrom2Reg: // Bit spread over two bytes; strSubType holds "bit position,position of the second byte"
                                int snSingleByteValue = 0;
                                int snSingleByteValue2 = 0;
                                if (Convert.ToByte(a_data.intValue) == 2)
                                { snSingleByteValue = 0; snSingleByteValue2 = 0; }
                                if (Convert.ToByte(a_data.intValue) == 1)
                                { snSingleByteValue = 1; snSingleByteValue2 = 1; }
                                if (Convert.ToByte(a_data.intValue) == 0)
                                { snSingleByteValue = 0; snSingleByteValue2 = 1; }
                                if (nBitPos > 7)
                                {
                                    int nChangingValue = 0;
                                    nChangingValue = Regler.aDatentraegerabbild[stDbZeile.nPos];
                                    nChangingValue += Regler.aDatentraegerabbild[stDbZeile.nPos + 1] << 8;
                                    int nOneByte = 0;
                                    nOneByte = Regler.aDatentraegerabbild[nPos2];
                                    nOneByte += Regler.aDatentraegerabbild[nPos2 + 1] << 8;

                                    nChangingValue = nChangingValue & (~nBitMaske);
                                    nOneByte = nOneByte & (~nBitMaske);

                                    nChangingValue = nChangingValue | (snSingleByteValue << nBitPos);
                                    nOneByte = nOneByte | (snSingleByteValue2 << nBitPos);

                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)nChangingValue;
                                    Regler.aDatentraegerabbild[stDbZeile.nPos + 1] = (byte)(nChangingValue >> 8);

                                    Regler.aDatentraegerabbild[nPos2] = (byte)nOneByte;
                                    Regler.aDatentraegerabbild[nPos2 + 1] = (byte)(nOneByte >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & (~nBitMaske)); // Danger: if all bit zero = disbled bit = "Aus"   
                                    Regler.aDatentraegerabbild[nPos2] = (byte)(Regler.aDatentraegerabbild[nPos2] & (~nBitMaske)); // Danger: if all bit zero = disbled bit = "Aus"                                               
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | (snSingleByteValue << nBitPos));
                                    Regler.aDatentraegerabbild[nPos2] = (byte)(Regler.aDatentraegerabbild[nPos2] | (snSingleByteValue2 << nBitPos));
                                }
                                break;
                            // Ende Bit über 2 Bytes
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nOffsetPos == 1)//For the weather situation offset value
                                {
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & 0x80); // only the highest bit is kept
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] & 0x7F); // only the lower seven bits are kept
                                    Regler.aDatentraegerabbild[stDbZeile.nPos] = (byte)(Regler.aDatentraegerabbild[stDbZeile.nPos] | Convert.ToByte(a_data.intValue));
                                }
                                break;
                            case DataType.Int16Intel: // For entering and reading UnsignedInt values taking up two bytes 
                            case DataType.Int16IntelMDBReg:
                                // nWert is an int here too, so GetBytes yields four bytes and the
                                // copy takes the first two.
                                nWert = Convert.ToUInt16(a_data.intValue);
                                byte[] exampleIntBytes = BitConverter.GetBytes(nWert);
                                Array.Copy(exampleIntBytes, 0, Regler.aDatentraegerabbild, stDbZeile.nPos, 2);
                                break;
                            case DataType.ByteTemp:
                                int iValue = Convert.ToInt16(a_data.intValue);
                                // Same two-range mapping as the bulk encoder: -30 to 204 add 30,
                                // anything else adds 285.
                                nWert = (iValue >= -30 && iValue <= 204) ? (iValue + 30) : (iValue + 285);
                                Regler.aDatentraegerabbild[stDbZeile.nPos] = Convert.ToByte(nWert);
                                break;
                            case DataType.ByteRoomRef:
                                dRest = a_data.doubleValue;
                                nWert = (int)(dRest * 2);
                                Regler.aDatentraegerabbild[stDbZeile.nPos] = Convert.ToByte(nWert);
                                break;
                            case DataType.DayOfYear: // Can only be set and read in Format of byte1+byte2 
                                nWert = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes(nWert), 0, Regler.aDatentraegerabbild, stDbZeile.nPos, 2);
                                break;
                            case DataType.Text:
                                byte[] aNewAsciibyteArray = Encoding.ASCII.GetBytes(a_data.Value);
                                for (int n = 0; n < Anzahl; n++) // Remaining bytes are filled with zero
                                    Regler.aDatentraegerabbild[stDbZeile.nPos + n] = (n < aNewAsciibyteArray.Length) ? aNewAsciibyteArray[n] : (byte)0;
                                break;
                            case DataType.ByteArray:
                                int nLength = a_data.Value.Length; // Ein zu kurzer Wert wird mit '0' hinten aufgefüllt
                                string strWert = a_data.Value;
                                for (int f = nLength; f < Anzahl * 2; f++)
                                    strWert = strWert + "0";
                                for (int n = 0; n < Anzahl; n++)
                                    Regler.aDatentraegerabbild[stDbZeile.nPos + n] = Convert.ToByte(strWert.Substring(n * 2, 2), 16);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region -> private Methoden
        /// <summary>
        ///     Method that fetches the database entry containing the values of the parameter.
        /// </summary>
        /// <param name="stTreeItem">Parameter with all parameter values.</param>
        /// <param name="dbSPPTabelle">Dictionary containing the SDS parameter address pairs that have been edited for the current device type. Is formed from entire alignment file of the main directory.</param>        
        /// <returns>Database entry with all important parameter values.</returns>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Returns the DB_ENTRY stored under the item's communicationItem converted to an int.
            DB_ENTRY stDbZeile = new DB_ENTRY();
            try
            {
                // Convert.ToInt32 throws FormatException for text that is not a number, and
                // returns 0 for null, so a null communicationItem looks up key 0.
                int dbSPPTabellenpos = Convert.ToInt32(stTreeItem.communicationItem);
                // A missing key throws KeyNotFoundException, which is passed on unchanged to the
                // caller.
                stDbZeile = dbSPPTabelle[dbSPPTabellenpos];

                return stDbZeile;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Function that converts date format to the day of the year. (gleitender Tag im Jahr)
        /// </summary>
        /// <param name="nMonth">Month.</param>
        /// <param name="nDay">Day.</param>
        /// <param name="strDatex">Just a string output in the current view of the device.</param>
        /// <returns>Nothing.</returns>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            try
            {
                // Sums the days of all months before nMonth in the current calendar year, then
                // adds nDay. Month 3, day 1 gives 31 + 28 + 1 = 60, or 61 when the current year is
                // a leap year.
                int z = 1;
                int dayCount = 0;
                while (z < nMonth)
                {
                    // DateTime.Now.Year makes the result depend on the date the code runs, not on
                    // any year stored in the image.
                    dayCount += DateTime.DaysInMonth(DateTime.Now.Year, z);
                    z++;
                }
                dayCount += nDay;
                strDatex = dayCount.ToString();
            }
            catch (Exception)
            {
            }
            // The result is passed only through strDatex, and the return value is always 0. Month
            // 0 or 1 adds no month days, and a month of 14 or more throws inside DaysInMonth; the
            // catch absorbs that and leaves strDatex as the caller passed it.
            return 0;
        }

        /// <summary>
        /// Converts the day of the year into the month and day format the device understands.
        /// </summary>
        /// <param name="strDatum">Date.</param>        
        /// <returns>The date.</returns>
        private static int GetDate(string strDatum)
        {
            int nTag = 0;
            int z = 1;
            int nMonth = 0;
            int dayCount = 0;
            // Conversion of day in gliding day of the year to two bytes.
            int nDay = Convert.ToInt32(strDatum);
            // e.g. 59. 59 > Tage von Jan + Feb + März = 31 + 28 + 31 = 59 -> Ergibt 3 || ...
            while (true)
            {
                // Adds whole months until the running total reaches the requested day; for 60 in a
                // non-leap year, January gives 31, February 59 and March 90, so the loop stops
                // with z = 3. The input must be numeric text, or the conversion above throws.
                dayCount += DateTime.DaysInMonth(DateTime.Now.Year, z);
                if (dayCount >= nDay)
                    break;
                z++;
            }

            // Takes the last month off again to get the day within that month: 90 - 31 = 59, so
            // day 60 becomes day 1 of month 3.
            dayCount -= DateTime.DaysInMonth(DateTime.Now.Year, z);
            nDay = nDay - dayCount;
            nMonth = z; //Month
            // Month goes in the high byte and day in the low byte: (3 << 8) + 1 = 769 = 0x0301.
            // Day 0 yields month 1, day 0, and a day beyond the year's total makes DaysInMonth
            // throw once z reaches 13.
            nTag = ((nMonth << 8) + nDay);
            return nTag;
        }


        /// <summary>
        /// Method that read the visibility of renvotix to list
        /// </summary>
        /// <param name="a_data">All DataModelle as list</param>
        /// <param name="Regler">Device Datenimage</param>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            #region -> Decode Visibility
            // i is the single cursor for the whole method; each section continues where the
            // previous one stopped, so a count that does not match the tree shifts every later
            // section.
            int i = 0;
            int nQuelle = 0;
            int nSdcTableEntry = 0;
            int j = 0;
            int y = 0;

            // stSicht is a copy of the struct, but its arrays are shared with Regler, and the
            // method only reads them. The marker scan that follows has no end check, so an item
            // named STARTREGLERABBILD must be present; afterwards i points at the item after it.
            Verriegelungen stSicht = Regler.stSichtbarkeit;

            // Locate start of Datenimage structure
            while (a_data[i++].name != "STARTREGLERABBILD") ; // Search for the start of the device image structure in the module.

            byte[] aZeitprogramme;
            byte[] aHandbetrieb;

            try
            {
                // CO groups come first. Each group has one directory item, then one item whose
                // name is the numeric group entry, then for each FB one item whose flags are set,
                // one skipped item and the FB's parameter items. An nCOAnzahl above 13 makes
                // astCOs throw.
                for (nQuelle = 0; nQuelle < stSicht.nCOAnzahl; nQuelle++) // CO = ControlOptimizer - > Gruppe
                {
                    COStruct aktCO = stSicht.astCOs[nQuelle];

                    // Only the value 1 counts as visible; any other byte, including 255, hides.
                    if (aktCO.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i].directoryFlags &= (~TDirectoryFlags.FlagVisible);
                    }
                    i++;
                    // The item's name must be integer text; it is kept as nSdcTableEntry for the
                    // special cases further down.
                    nSdcTableEntry = Convert.ToInt32(a_data[i].name);
                    i++;
                    // For every FB, FlagVisible follows the group byte while FlagHide follows the
                    // FB's own byte, and its parameters are split the same way.
                    for (y = 0; y < aktCO.nFBAnzahl; y++) // FB CO-Matrix
                    {
                        if (aktCO.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                        }
                        FBStruct aktFB = aktCO.astFBs[y];
                        if (aktFB.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags &= (~TParameterFlags.FlagHide);
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        // Moves past the FB item and the item right after it to the FB's first
                        // parameter item.
                        i = i + 2;
                        // With a count of zero the parameters are not counted: every item up to
                        // FBPARAMETERENDE is hidden, then the marker itself is skipped. The scan
                        // has no end check.
                        if (aktFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (aktCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                                }
                                a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            i++;
                        }
                        else
                        {
                            // With a nonzero count exactly that many items are processed, each
                            // matched to aFBParameterSichtbar[j], so the count must not exceed 30.
                            for (j = 0; j < aktFB.nFBParameterAnzahl; j++)
                            {
                                if (aktCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                                }
                                if (aktFB.aFBParameterSichtbar[j] == 1)
                                {
                                    a_data[i].parameterFlags &= (~TParameterFlags.FlagHide);
                                }
                                else
                                {
                                    // Hidden parameters of FB 12 in the group whose entry is 4
                                    // also lose FlagVisible when their id is in this list, while
                                    // other hidden parameters keep the group's FlagVisible. Such
                                    // items must be IBaseParameter for the cast to yield an id.
                                    if (((nSdcTableEntry == 4) && (y == 12) && ((new List<int>() { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673 }.Contains((a_data[i] as IBaseParameter).id)))))
                                    {
                                        a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                                    }
                                    a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                i++;
                            }                            
                            // Only FB 19 of the group with entry 9 and exactly four counted
                            // parameters is followed by five further items; these get FlagHide and
                            // lose FlagVisible, and any with range or limit flags are reset to
                            // their default value.
                            if (y == 19 && aktFB.nFBParameterAnzahl == 4 && nSdcTableEntry == 9)                            
                            {
                                for (int o = 0; o < 5; o++) // Closed path control 5 Adjustement groups
                                {                   
                                    a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);                                    
                                    if ((a_data[i].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                    {
                                        a_data[i].Value = a_data[i].defaultValue;
                                        a_data[i].parameterFlags &= (~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)); // Remove readonly for all permanent locked parameters
                                    }
                                    i++;
                                }                                                              
                            }
                            // Skips the one item that closes the FB's parameter list in the
                            // counted case.
                            i++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Passes the failure on to the caller; flags already changed stay changed.
                Exception ex2 = ex;
                throw ex2;
            }

            //Now fulfilling the second group with the PAs
            try
            {
                // PA groups follow the CO groups in the list: a directory item, an item whose name
                // is the numeric group entry, then nParameterAnzahl parameter items.
                for (nQuelle = 0; nQuelle < stSicht.nPAAnzahl; nQuelle++) // PAGruppe
                {
                    PAStruct aktPA = stSicht.astPAs[nQuelle];
                    if (aktPA.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i].directoryFlags &= (~TDirectoryFlags.FlagVisible);
                    }

                    i++;// Group1                    
                    nSdcTableEntry = Convert.ToInt32(a_data[i].name);
                    // Exception for group 5                       
                    if (nSdcTableEntry == 5)
                    {
                        // The directory of the group with entry 5 is made visible even when
                        // bSichtbar is not 1; its parameters still follow their own flags.
                        a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    i++;
                    for (j = 0; j < aktPA.nParameterAnzahl; j++) // Group 2
                    {
                        #region // Make all parameters visible
                        // A parameter is shown only when both the group byte and its own byte
                        // equal 1; otherwise it gets FlagHide and loses FlagVisible.
                        if (aktPA.bSichtbar == 1 && aktPA.aPAParameterSichtbar[j] == 1)
                        {
                            a_data[i].parameterFlags &= (~TParameterFlags.FlagHide);
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                            TParameterFlags flagsForSomeParameter = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Items named PAPARAMETERDUMMY are hidden but skip the range handling,
                            // so they need no numeric communicationItem.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                nSdcTableEntry = int.Parse(a_data[i].communicationItem);

                                // For hidden items whose entry is in
                                // aDoppelteSDCEintraegeMitAndererRange, FlagVisible is cleared
                                // again, and a range error is resolved by restoring the default
                                // value and clearing the error and limit flags.
                                for (int k = 0; k < aDoppelteSDCEintraegeMitAndererRange.Length; k++)
                                {
                                    if (nSdcTableEntry == aDoppelteSDCEintraegeMitAndererRange[k])
                                    {
                                        a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                                        if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= (~flagsForSomeParameter);
                                            a_data[i].parameterFlags &= (~TParameterFlags.FlagRangeError);
                                            a_data[i].Value = a_data[i].defaultValue;
                                            // The default is then clamped into the item's range: a
                                            // default of -5 with minValue 0 sets doubleValue to 0.
                                            // double.Parse uses the current culture.
                                            if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            else if (double.Parse(a_data[i].Value) > a_data[i].maxValue)
                                                a_data[i].doubleValue = a_data[i].maxValue;
                                        }
                                    }
                                }

                            }
                        }
                        // Advances once per counted parameter, dummy or not.
                        i++;
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                Exception ex2 = ex;
                throw ex2;
            }

            #region // All other Visibilities have to be added hier
            // Time programs
            aZeitprogramme = Regler.stSichtbarkeit.stZPs.aSichtbar;

            // For each counted time program the cursor skips ahead to the next item whose runtime
            // type name contains DIRECTORYTABLE, ignoring case, sets that item's directory
            // visibility, and moves on. More than 10 programs make aZeitprogramme throw, and the
            // skip has no end check.
            for (nQuelle = 0; nQuelle < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; nQuelle++)
            {
                while ((a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    i++;  // Only Directory Entries for visibility for Time Programs  
                }
                // As with the groups, only the byte value 1 makes the time program directory
                // visible.
                if (aZeitprogramme[nQuelle] == 1)
                {
                    a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[i].directoryFlags &= (~TDirectoryFlags.FlagVisible);
                }
                i++;
            }

            // End Time programs            

            // Handbetrieb
            aHandbetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // Manual operation starts at the item named HANDBETRIEBANFANG; this scan has no end
            // check either.
            while (a_data[i].name != "HANDBETRIEBANFANG") // Start location of the manually operating structure
            {
                i++;
            }
            // The first item after the marker is skipped as well before the per-item flags are
            // applied.
            i++; //But one more directory setting!
            // Processes nAnzahlItems - 1 items: with 5, entries 0 to 3 are applied; with 0 or 1,
            // none.
            for (nQuelle = 0; nQuelle < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; nQuelle++)
            {
                if (aHandbetrieb[nQuelle] == 1)
                {
                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[i].parameterFlags &= (~TParameterFlags.FlagVisible);
                }
                i++;
            }
            #endregion

            // From here on the list may end early: reaching its end skips the conversion section
            // without an error.
            if (i >= a_data.Count)
                return;
            #region Code for ConvertType
            // Searches for the conversion block; if it is missing, the method returns with all
            // earlier flags applied.
            while (a_data[i].name != "ANFANGWMZCONVERSION") // Start location of the conversion structure
            {
                i++;
                if (i >= a_data.Count)
                    return;
            }
            // The four items after the marker act as switches, where any nonzero intValue means
            // on, and three type values follow them; items i + 8 to i + 19 form three blocks of
            // four whose flags are set below, so the list must reach at least i + 19.
            int nconvx = a_data[i + 1].intValue;
            bool _nConvert = true;
            if (nconvx == 0)
                _nConvert = false;

            int nconvy = a_data[i + 2].intValue;
            bool _nConvert2 = true;
            if (nconvy == 0)
                _nConvert2 = false;

            int nconvz = a_data[i + 3].intValue;
            bool _nConvert3 = true;
            if (nconvz == 0)
                _nConvert3 = false;

            int nconvt = a_data[i + 4].intValue;
            bool _nConvert4 = true;
            if (nconvt == 0)
                _nConvert4 = false;
            int nVWAutoType = a_data[i + 5].intValue;
            int nTW2Type = a_data[i + 6].intValue;
            int nTW3Type = a_data[i + 7].intValue;

            // Both target blocks, i + 12 to i + 15 and i + 16 to i + 19, start hidden and without
            // FlagVisible; only the flag copies below can show them again.
            for (int q = 0; q < 4; q++)
            {
                a_data[i + 12 + q].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + q].parameterFlags &= (~TParameterFlags.FlagVisible);
                a_data[(i + 12 + 4) + q].parameterFlags |= TParameterFlags.FlagHide;
                a_data[(i + 12 + 4) + q].parameterFlags &= (~TParameterFlags.FlagVisible);
            }
            if ((_nConvert & _nConvert3) && (nTW2Type == 0))
            {
                for (int q = 0; q < 4; q++)
                {
                    a_data[i + 12 + q].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + q].parameterFlags &= (~TParameterFlags.FlagVisible);
                    a_data[(i + 12 + 4) + q].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[(i + 12 + 4) + q].parameterFlags &= (~TParameterFlags.FlagVisible);
                }
            }
            // With switches 1 and 2 on and nVWAutoType 0, the first target block takes over the
            // flags of the source block i + 8 to i + 11, and then the source block and the second
            // target block are hidden.
            if ((_nConvert & _nConvert2) && (nVWAutoType == 0))
            {
                for (int q = 0; q < 4; q++)
                {
                    a_data[i + 12 + q].parameterFlags = a_data[i + 8 + q].parameterFlags;
                    a_data[(i + 8 + q)].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[(i + 8 + q)].parameterFlags &= (~TParameterFlags.FlagVisible);
                    a_data[(i + 12 + 4) + q].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[(i + 12 + 4) + q].parameterFlags &= (~TParameterFlags.FlagVisible);
                }
            }
            // Runs after the previous case, so when both apply, the second target block copies the
            // source flags after they were already hidden, and the first target block is hidden
            // too, leaving all three blocks hidden. The & on bool evaluates both operands but
            // gives the same result as &&.
            if ((_nConvert & _nConvert4) && (nTW3Type == 0))
            {
                for (int q = 0; q < 4; q++)
                {
                    a_data[(i + 12 + 4) + q].parameterFlags = a_data[i + 8 + q].parameterFlags;
                    a_data[i + 8 + q].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + q].parameterFlags &= (~TParameterFlags.FlagVisible);
                    a_data[i + 12 + q].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + q].parameterFlags &= (~TParameterFlags.FlagVisible);
                }
            }

            #endregion
        }

        /// <summary>
        /// Removes the error flags of the FB parameters listed in aSDCEintraegeFBParameterOhneRangeError.
        /// </summary>
        /// <param name="a_data">All DataModelle as list</param>
        /// <param name="ni">Index of the parameter to check.</param>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // Clears FlagRangeError and both limit flags of the item at index ni when its entry is
            // 117, 118 or 119 and a range error is set; the value itself is left unchanged. Any
            // failure, such as a communicationItem that is not a number or ni out of range, is
            // swallowed.
            try
            {
                int nSdcTableEntry = int.Parse(a_data[ni].communicationItem);
                TParameterFlags flagsForSomeParameter = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                for (int k = 0; k < aSDCEintraegeFBParameterOhneRangeError.Length; k++)
                {
                    if (nSdcTableEntry == aSDCEintraegeFBParameterOhneRangeError[k])
                    {
                        // Limit flags are only cleared together with a range error; an item that
                        // carries only a limit flag keeps it.
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= (~flagsForSomeParameter);
                            a_data[ni].parameterFlags &= (~TParameterFlags.FlagRangeError);
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        #endregion

        #region -> Pipe table for double entries with different range

        /// <summary>
        /// Array that holds all SDC double entries with different range.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[]
        {
            9, 10, 5, 22, 23, 24, 28, 29, 39, 40, 76, 129, 133, 134, 144,
            145, 3052, 3220, 3221, 3280, 3281, 3301, 3309, 3312, 3340,
            3341, 3361, 3369, 3372, 3391, 3394
        };

        #endregion

        #region -> Pipe table for double entries without different range

        /// <summary>
        /// Used only in the duplicate handling of ParameterWerteInReglerabbildKopieren, whose
        /// Contains checks run for entries of the first list, so among these values only the shared
        /// 3052 changes an outcome.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[]
            { 3041, 3042, 3052, 3099, 3100, 3101, 3107, 3108, 3310, 3313, 3370, 3373, 17,
              7193, 36, 7195, 141, 7197, 3242, 7199, 3302, 7201, 3362, 7203};

        #endregion

        /// <summary>
        /// Uppercase digits indexed by a nibble value from 0 to 15, used by the ByteArray decoder;
        /// the encoders parse upper and lower case alike through Convert.ToByte with base 16.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Table for SDC items whose error flags are removed.        
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[]
        {
            117, 118, 119
        };

        #endregion
    }
}
