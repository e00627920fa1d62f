using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime;
using System.Runtime.InteropServices;
using IXRIRIO.CoreObjects;
using System.Xml;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.RENVOTIXAnbindung_240
{
    /// <summary>
    /// Holds no instance state; the public static lists below are mutable and shared by every
    /// caller in the process.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Sequential with Pack = 1, so the layout has no padding and matches the byte layout
        /// expected by the native RENVOTIX side. Field order and sizes must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]                 //Für RENVOTIX-Anbindung notwendig
        public struct PAStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen shows the PA directory only for the value 1 and treats any
            /// other byte as hidden.
            /// </summary>
            public byte bSichtbar;              
            /// <summary>
            /// Number of leading entries of aPAParameterSichtbar in use; VerriegelungenAuslesen
            /// walks exactly this many tree items for the PA, so it must not exceed 60. The packed
            /// struct is 1 + 4 + 60 = 65 bytes.
            /// </summary>
            public Int32 nParameterAnzahl;     
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar; 

            /// <summary>
            /// The count parameter is a byte although the field is Int32, so counts above 255 have
            /// to be assigned to the field directly.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;               //0=Nicht Sichtbar ; 1= Sichtbar
                nParameterAnzahl = nParameterAnzahlPar; 
                aPAParameterSichtbar = new byte[60];    //array size muss sein wie [MarshalAs()]
            }
        }

        /// <summary>
        /// Visibility of one function block: its own flag plus one flag per parameter, of which the
        /// first nFBParameterAnzahl (at most 30) are read. Packed size is 1 + 4 + 30 = 35 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;                          //Für RENVOTIX-Anbindung notwendig
            public int nFBParameterAnzahl;                  //Für RENVOTIX-Anbindung notwendig
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;             //Für RENVOTIX-Anbindung notwendig

            public FBStruct(byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];        //array size muss sein wie [MarshalAs()]
            }
        }

        /// <summary>
        /// Visibility of one CO directory and up to 48 function blocks. The nested structs are
        /// marshalled inline, so the struct takes 5 + 48 × 35 = 1685 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;                          //Für RENVOTIX-Anbindung notwendig
            public int nFBAnzahl;                           //Für RENVOTIX-Anbindung notwendig
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;                       //Für RENVOTIX-Anbindung notwendig

            public COStruct(byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];                 //array size muss sein wie [MarshalAs()]
                // Every element is built with the constructor so its byte array exists; a default
                // FBStruct would leave aFBParameterSichtbar null, and the reader's index into it
                // would then throw.
                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);         //jede Struktur separat mit default werten initialieren
                }

            }
        }

        /// <summary>
        /// Up to 10 time programs; entry n of aSichtbar drives the n-th directory-table item that
        /// VerriegelungenAuslesen finds after the PA section. Packed size 4 + 10 = 14 bytes.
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
                aSichtbar = new byte[10];        //array size muss sein wie [MarshalAs()]
            }
        }

        /// <summary>
        /// Up to 50 items that follow the HANDBETRIEBANFANG marker in the tree; only their Visible
        /// flag is driven by aSichtbar. Packed size 4 + 50 = 54 bytes.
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
                aSichtbar = new byte[50];        //array size muss sein wie [MarshalAs()]
            }
        }


        /// <summary>
        /// The whole visibility block, laid out as CO count, 10 COs, PA count, 10 PAs, time
        /// programs and hand operation; VerriegelungenAuslesen walks the tree in the same order.
        /// Packed size 4 + 16850 + 4 + 650 + 14 + 54 = 17576 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Must be at most 10, the length of astCOs; the reader indexes the array with every
            /// value below it.
            /// </summary>
            public int nCOAnzahl;                           
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;                       

            /// <summary>
            /// Same rule as nCOAnzahl: at most 10, the length of astPAs.
            /// </summary>
            public int nPAAnzahl;                           
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;                      

            public ZeitprogrammeStruct stZPs;               
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Allocates every nested array so the whole block can be read or marshalled straight
            /// after construction.
            /// </summary>
            public Verriegelungen(Int32 nCOAnzahlPar = 0, Int32 nPAAnzahlPar = 0)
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
        /// The raw image bytes followed by the visibility block, packed without gaps so the layout
        /// matches what the native side expects byte for byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;   //ReglerAbbild (16*256 byte)

            public Verriegelungen stSichtbarkeit;       //Sichtbarkeitstruktur

            /// <summary>
            /// The byte argument is ignored; this constructor has to be used instead of
            /// default(Reglerabbild), which would leave both array fields null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];           //array size muss sein wie [MarshalAs()]
                stSichtbarkeit = new Verriegelungen(0, 0);
            }
        }


        /// <summary>
        /// ParameterWerteInAltesReglerabbildKopieren turns each ID here into "&amp;ID" and does not
        /// write again any queued entry whose communication item equals one of those strings.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };            //Id's der Parameter, die abhängig von anderen Parametern unsichtbar geschaltet sind(&)
        /// <summary>
        /// Entries with these IDs are dropped in the first loop of
        /// ParameterWerteInAltesReglerabbildKopieren and never queued, so the old-format path
        /// writes neither their value nor their bits.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };       //Id's der Parameter, die die Sichtbarkeit anderer parameter beinhaltet

        /// <summary>
        /// Communication addresses that occur more than once in the tree. The image writer holds
        /// back the first occurrence and writes a later one; VerriegelungenAuslesen resets hidden
        /// PA parameters at these addresses when they carry a range error.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        /// <summary>
        /// Consulted in the duplicate reconciliation of ParameterWerteInReglerabbildKopieren to
        /// decide whether a value is copied from the first occurrence to the later one, or the
        /// other way round.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = { 3050, 3051, 3100, 3101 };

        /// <summary>
        /// Indexed by nibble, so the byte 0xA7 yields 'A' then '7'; output is always uppercase.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };


        /// <summary>
        /// Order matters: VerriegelungenAuslesen reads the intValue of the WMZ flag items and may
        /// reset hidden values to their defaults, so it has to act on the freshly imported values
        /// rather than on the tree's previous ones.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)                 //In Trovisview-Datenbasis Werte aus dem Reglerabbild schreiben für die Anzeige im Projektfenster
        {
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);

        }


        /// <summary>
        /// a_data must not be empty, because element 0 supplies the database used for the XML
        /// lookup and for parameter 130. The image is reset before anything can fail, so an
        /// exception in the XML step leaves the caller's buffer at 0xFF with zeroed flag bytes.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)                   //ReglerAbbild aus der Trovisview-Datenbasis Werte generieren
        {
            Int32 i = 0;

            // Bytes that no parameter writes stay 0xFF.
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)            //initialisierungen in Speicherabbild der HEX-Datei            
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Bytes 4–24 and 323–328 hold bit flags and start at 0, so a flag nobody sets reads as
            // clear. The old-format path ORs bits into exactly these ranges; ID 310, for example,
            // sets bit 2 of byte 5, which only works on a zeroed byte.
            Regler.aDatentraegerabbild[4] = 0;  //Initialisierung von Überwachungen für die Bildschirmanzeige in einem Sollwertbildschirm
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

            // The old-format range for IDs 2413–2435 only reaches bytes 323–325 (offsets 1–23 give
            // 323 + 0…2); the other three bytes simply stay zero.
            Regler.aDatentraegerabbild[323] = 0;       //Initialisierung des Wertes für TRD-Regelkreis
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // The XML device list lies one directory above ModuleDirectory, named by
            // DatabaseFilename or, when that comes back null, by DatabaseFile with ".xml"
            // appended.
            string documentName = a_data[0].database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("DatabaseFilename");
            documentName = (documentName != null) ? documentName : a_data[0].database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topic = a_data[0].database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue("Topic");

            XmlDocument xdoc = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            xdoc.XmlResolver = null;
            // The path is joined with a backslash; a missing file throws out of this method and no
            // parameter values are copied.
            xdoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + documentName);

            XmlNode root = xdoc.DocumentElement;

            // Picks the Geraeteliste whose Topic child equals the protocol topic; its Tabelle text
            // names the element type that lists this device's parameters. If no node matches,
            // SelectSingleNode returns null and the following call throws NullReferenceException.
            XmlNode db = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic)).SelectSingleNode("./Tabelle");

            // Within that element type, the entry whose ID is 130 gives the byte Position where
            // the controller ID is stored.
            string pos = root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", db.InnerXml)).SelectSingleNode("./Position").InnerXml;

            int posInt = int.Parse(pos);

            // Parameter 130's value has to fit 0–65535, otherwise Convert.ToUInt16 throws
            // OverflowException and no parameter values are copied.
            ushort ReglerID = Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);

            // GetBytes uses machine byte order, little-endian on x86/x64: ID 300 (0x012C) is
            // stored as 0x2C at posInt and 0x01 at posInt + 1.
            byte[] ReglerID1 = BitConverter.GetBytes(ReglerID);
            Array.Copy(ReglerID1, 0, Regler.aDatentraegerabbild, posInt, 2);




            // Runs after the ID write, so a tree item mapped to the same position would overwrite
            // the ID.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

        }

        /// <summary>
        /// Builds the image from a saved entry list (Olda_data) and a string-keyed table, with the
        /// same reset as ReglerAbbildGenerieren but without the XML lookup or the controller ID
        /// write.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)                   //ReglerAbbild aus der Trovisview-Datenbasis Werte generieren
        {
            Int32 i = 0;

            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)            //initialisierungen in Speicherabbild der HEX-Datei            
            {
                Regler.aDatentraegerabbild[i] = 0xFF;
            }

            // Required here: ParameterWerteInAltesReglerabbildKopieren only ORs flag bits into
            // these bytes and never clears them, so on 0xFF every flag would read as set.
            Regler.aDatentraegerabbild[4] = 0;  //Initialisierung von Überwachungen für die Bildschirmanzeige in einem Sollwertbildschirm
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

            Regler.aDatentraegerabbild[323] = 0;       //Initialisierung des Wertes für TRD-Regelkreis
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;




            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);

        }


        /// <summary>
        /// Decodes every tree parameter that has a communication address from the image into its
        /// Value string. Each item runs in its own try, so a missing table entry, an unparsable
        /// type or sub-type, or a read past the image end skips that item and leaves its Value as
        /// it was.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;

            while (i < a_data.Count)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            // Throws KeyNotFoundException when the address is not in the table;
                            // the catch below turns that into a skip.
                            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = GetXMLData(a_data[i], dbSPPTabelle);

                            DataType nDatentyp = (DataType)(Int32.Parse(stXMLDBEntry.strType));
                            int nBitMaske = 0;
                            int nBitPos = 0;
                            int nInvMaske = 0;
                            int nseparator = 0;
                            int nBit = 0;
                            int nParaFlagIndex = 0;
                            double dValue = 0;
                            // With an empty sub-type this stays 99999, beyond the image, so an
                            // ErrMsgCodeFrom2Reg read throws and the item is skipped.
                            int nInvPos = 99999;

                            // The sub-type's meaning depends on the type: a byte length for
                            // ByteArray and Text, a field selector for ByteWMZ1ModeOrTariff,
                            // "bit,partnerPos" for ErrMsgCodeFrom2Reg, and a bit position for
                            // everything else. An empty sub-type leaves bit position 0 and mask 0.
                            if (stXMLDBEntry.strSubType != "")
                            {
                                if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                                {
                                    nParaFlagIndex = Int32.Parse(stXMLDBEntry.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nBit = Int32.Parse(stXMLDBEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            // Example "3,120": bit 3 (mask 0x08) in the word at
                                            // nPos and the same bit in the word at byte 120.
                                            // Without a comma IndexOf gives -1, Substring(0, -1)
                                            // throws and the item is skipped.
                                            nseparator = stXMLDBEntry.strSubType.IndexOf(',');
                                            nInvPos = Int32.Parse(stXMLDBEntry.strSubType.Substring(nseparator + 1));
                                            nBitPos = Int32.Parse(stXMLDBEntry.strSubType.Substring(0, nseparator));
                                            nBitMaske = 1 << nBitPos;
                                        }
                                        else
                                        {
                                            // Every other type with a non-empty sub-type is parsed
                                            // here too, so a non-numeric sub-type skips even a
                                            // plain Byte item.
                                            nBitPos = Int32.Parse(stXMLDBEntry.strSubType);
                                            nBitMaske = 1 << nBitPos;
                                        }
                                    }
                                }
                            }

                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        ITreeItem data = a_data[i];
                                        // Raw byte as a decimal string; an unwritten 0xFF reads as
                                        // "255".
                                        int value = Regler.aDatentraegerabbild[stXMLDBEntry.nPos];
                                        data.Value = value.ToString();


                                        break;
                                    }
                                case DataType.BitsInByte:
                                    {
                                        int bitValue = 0;

                                        // Reads a 16-bit little-endian word so bit positions 8–15
                                        // reach nPos + 1; this needs nPos + 1 inside the image
                                        // even for bits 0–7. Example: bytes 0x00 0x04 with bit 10
                                        // give (0x0400 & 0x0400) >> 10 = 1.
                                        bitValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXMLDBEntry.nPos) & nBitMaske) >> nBitPos;
                                        a_data[i].Value = bitValue.ToString();

                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        int bitValue = 0;
                                        int bitValue1 = 0;
                                        int bitValue2 = 0;

                                        // Decodes to a three-way code: partner bit 0 gives 2
                                        // whatever the main bit is, partner bit 1 gives the main
                                        // bit, 0 or 1. The writers map 2 → (0,0), 1 → (1,1) and 0
                                        // → (0,1), so each code reads back unchanged.
                                        bitValue1 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stXMLDBEntry.nPos) & nBitMaske) >> nBitPos;
                                        bitValue2 = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nInvPos) & nBitMaske) >> nBitPos;
                                        //Fallunterscheidung bitValue2 muss vorher eingelesen werden
                                        if (bitValue2 == 0) { bitValue = 2; }
                                        else { bitValue = bitValue1; }


                                        a_data[i].Value = bitValue.ToString();

                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 yields the low 7 bits; any other selector yields
                                    // bit 7 unshifted, so 0 or 128. Example byte 0x85: "5" for
                                    // selector 1, "128" otherwise.
                                    if (nBit == 1)
                                    { a_data[i].Value = ((Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & 0x7f)).ToString(); }
                                    else { a_data[i].Value = ((Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & 0x80)).ToString(); }

                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        // Read unsigned in machine order, so an erased 0xFFFF
                                        // shows as 65535.
                                        UInt16 value = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stXMLDBEntry.nPos);
                                        a_data[i].Value = value.ToString();

                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        int bitValue = 0;
                                        int value = 0;

                                        bitValue = Regler.aDatentraegerabbild[stXMLDBEntry.nPos];
                                        // Two-segment offset: bytes 0–234 map to -30…204, bytes
                                        // 235–255 to -50…-30. Example: 20 → -10, 240 → -45.
                                        value = ((bitValue >= 0) && (bitValue <= 234)) ? (bitValue - 30) : (bitValue - 285);
                                        a_data[i].Value = value.ToString();


                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        // The byte counts half steps, so 41 becomes 20.5. ToString
                                        // uses the current culture, so the decimal separator can
                                        // be a comma.
                                        dValue = (double)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos]) / 2.0;
                                        a_data[i].Value = dValue.ToString();


                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        // The low byte at nPos is the day and the high byte the
                                        // month. Erased bytes 0xFFFF give month 255; SetDayOfYear
                                        // then throws and the item is skipped.
                                        int value = BitConverter.ToInt16(Regler.aDatentraegerabbild, stXMLDBEntry.nPos);
                                        string strDatumReturn = "";
                                        SetDayOfYear((value >> 0x8) & 0xff, (value & 0xff), ref strDatumReturn);

                                        a_data[i].Value = strDatumReturn;

                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        // Reads exactly the sub-type length; NUL padding is
                                        // trimmed at both ends, inner NULs stay.
                                        string sValue = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stXMLDBEntry.nPos, nParaFlagIndex).Trim('\0');
                                        a_data[i].Value = sValue;
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        // Two uppercase hex digits per byte with no separators:
                                        // bytes 0x0A 0xFF give "0AFF".
                                        StringBuilder sb = new StringBuilder(nParaFlagIndex * 2);
                                        for (int ind = 0; ind < nParaFlagIndex; ind++)
                                        {
                                            byte b = Regler.aDatentraegerabbild[ind + stXMLDBEntry.nPos];
                                            sb.Append(HEX_TABLE[b >> 4]);
                                            sb.Append(HEX_TABLE[b & 0x0F]);
                                        }
                                        a_data[i].Value = sb.ToString();

                                        break;
                                    }
                                default: break;
                            }
                        }



                    }
                }
                catch (Exception ex) { }

                // Outside the try, so a failing item never stalls the loop.
                i++;
            }

        }




        /// <summary>
        /// Encodes every tree parameter with a communication address into the image, the inverse of
        /// ParameterWerteAuslesen. Items at a duplicated address are reconciled so that a later
        /// occurrence, not the first, is written. Bit-field types clear their own bits before
        /// setting them, so they do not depend on the zeroing done by the caller.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {          //In Reglerabbild Werte aus der Trovisview-Datenbasis kopieren
            // Row j tracks address aDoppelteSDCEintraegeMitAndererRange[j]: column 0 becomes 1
            // once an occurrence has been seen, column 1 holds that first occurrence's list index.
            // Local, so every call starts fresh.
            int[,] arrayOfDoppelteEintraege = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            int i = 0;


            while (i < a_data.Count)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
                            stXMLDBEntry = GetXMLData(a_data[i], dbSPPTabelle);

                            // Must be numeric; a non-numeric address throws here and the item is
                            // skipped before anything is written.
                            int ncommunicationsAdr = Int32.Parse(a_data[i].communicationItem);

                            DataType nDatentyp = (DataType)(Int32.Parse(stXMLDBEntry.strType));
                            int nBitMaske = 0;
                            int nBitPos = 0;
                            int nInvMaske = 0;
                            int nseparator = 0;
                            int nParaFlagIndex = 0;
                            int nBit = 0;
                            int nBitInv = 0;
                            int nInvPos = 0;
                            double dValue = 0;
                            int nValue = 0;
                            // Stays 99999 when the sub-type is empty, so an ErrMsgCodeFrom2Reg
                            // write then indexes past the image and the item is skipped.
                            int nInvPosOlder = 99999;

                            if (stXMLDBEntry.strSubType != "")
                            {
                                if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                                {
                                    nParaFlagIndex = Int32.Parse(stXMLDBEntry.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                    {
                                        nBit = Int32.Parse(stXMLDBEntry.strSubType);
                                    }
                                    else
                                    {
                                        if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                        {
                                            nseparator = stXMLDBEntry.strSubType.IndexOf(',');
                                            nInvPosOlder = Int32.Parse(stXMLDBEntry.strSubType.Substring(nseparator + 1));
                                            nBitPos = Int32.Parse(stXMLDBEntry.strSubType.Substring(0, nseparator));
                                            nBitMaske = 1 << nBitPos;
                                        }
                                        else
                                        {
                                            nBitPos = Int32.Parse(stXMLDBEntry.strSubType);
                                            nBitMaske = 1 << nBitPos;
                                        }
                                    }
                                }
                            }



                            bool ParameterSetInReglerabbild = true;   //=false dann überspringe das setzen in die HEX-Dateiabbilddatenbank

                            // Reconciliation applies only to items carrying FlagHide or
                            // FlagVisible; items with neither flag are written directly and never
                            // registered.
                            if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                            {
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {

                                    if (ncommunicationsAdr == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        // First sighting: record its index and hold back the
                                        // write.
                                        ParameterSetInReglerabbild = false;
                                        if (arrayOfDoppelteEintraege[j, 0] == 0)
                                        {
                                            arrayOfDoppelteEintraege[j, 0] = 1;
                                            arrayOfDoppelteEintraege[j, 1] = i;
                                        }
                                        else
                                        {
                                            // A later sighting is written. Example: address 9 at
                                            // index 40 (value 3) and index 120 (at its default):
                                            // index 40 is held back, index 120 takes 3 and writes
                                            // it, so the non-default value reaches the image. A
                                            // third occurrence is also written and compared
                                            // against the first.
                                            ParameterSetInReglerabbild = true;

                                            if (a_data[i].intValue == a_data[arrayOfDoppelteEintraege[j, 1]].intValue)
                                            { }
                                            else
                                            {
                                                if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                                {
                                                    // Unless the address is in
                                                    // aDoppelteSDCEintraegeOhneAndererRange, the
                                                    // default-valued later occurrence takes over the
                                                    // first occurrence's value before it is encoded.
                                                    if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(ncommunicationsAdr))
                                                        a_data[i].intValue = a_data[arrayOfDoppelteEintraege[j, 1]].intValue;
                                                }
                                                else
                                                {
                                                    // The later occurrence holds a non-default value:
                                                    // for addresses in the second list, a first
                                                    // occurrence that is not visible gets this Value in
                                                    // the tree. The image is unaffected, since the first
                                                    // occurrence was never written.
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(ncommunicationsAdr))
                                                        if (!((a_data[arrayOfDoppelteEintraege[j, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                                                            a_data[arrayOfDoppelteEintraege[j, 1]].Value = a_data[i].Value;

                                                }

                                            }
                                        }

                                    }

                                }
                            }


                            byte nValue1 = 0;
                            if (ParameterSetInReglerabbild)
                            {
                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        {
                                            // Overflows for values outside 0–255; the catch then
                                            // skips the item and the byte keeps its previous
                                            // content.
                                            nValue1 = Convert.ToByte(a_data[i].intValue);
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = nValue1;
                                            break;
                                        }
                                    case DataType.BitsInByte:
                                        {
                                            // Bits 8–15 live in nPos + 1: both bytes are combined
                                            // little-endian, the one bit replaced and both written
                                            // back. Example: bit 10 on 0x00 0xFF with value 0
                                            // gives 0xFF00 & ~0x400 = 0xFB00, stored as 0x00 0xFB.
                                            if (nBitPos > 7)
                                            {
                                                Int32 ValueInt = 0;

                                                nValue1 = Convert.ToByte(a_data[i].intValue);

                                                ValueInt = Regler.aDatentraegerabbild[stXMLDBEntry.nPos];
                                                ValueInt += (Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] << 8);
                                                ValueInt &= ~nBitMaske;
                                                ValueInt |= (nValue1 << nBitPos);

                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)ValueInt;
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] = (byte)(ValueInt >> 8);

                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & ~nBitMaske);
                                                nValue1 = Convert.ToByte(a_data[i].intValue);
                                                // The value is shifted in without masking, so it
                                                // must be 0 or 1; a larger value would also set the
                                                // bits above nBitPos.
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] | (nValue1 << nBitPos));

                                            }



                                            break;
                                        }
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        {
                                            int bitValue = 0;
                                            int bitValue1 = 0;
                                            int bitValue2 = 0;

                                            // Any value other than 0, 1 or 2 leaves both bits at
                                            // 0, which reads back as 2.
                                            if (Convert.ToByte(a_data[i].intValue) == 2)  //unterer Wert im ComboBox
                                            { bitValue1 = 0; bitValue2 = 0; }
                                            if (Convert.ToByte(a_data[i].intValue) == 1)  //oberer Wert im ComboBox
                                            { bitValue1 = 1; bitValue2 = 1; }
                                            if (Convert.ToByte(a_data[i].intValue) == 0)  //Mittlerer Wert im ComboBox
                                            { bitValue1 = 0; bitValue2 = 1; }


                                            // Both words use the same bit position; above 7 each
                                            // one is handled as a two-byte little-endian word.
                                            if (nBitPos > 7)
                                            {

                                                Int32 ValueInt1 = 0;
                                                Int32 nInvValueInt = 0;

                                                ValueInt1 = Regler.aDatentraegerabbild[stXMLDBEntry.nPos];
                                                ValueInt1 += (Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] << 8);
                                                nInvValueInt = Regler.aDatentraegerabbild[nInvPosOlder];
                                                nInvValueInt += (Regler.aDatentraegerabbild[nInvPosOlder + 1] << 8);

                                                ValueInt1 &= ~nBitMaske;
                                                nInvValueInt &= ~nBitMaske;

                                                ValueInt1 |= (bitValue1 << nBitPos);
                                                nInvValueInt |= (bitValue2 << nBitPos);

                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)ValueInt1;
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] = (byte)(ValueInt1 >> 8);

                                                Regler.aDatentraegerabbild[nInvPosOlder] = (byte)nInvValueInt;
                                                Regler.aDatentraegerabbild[nInvPosOlder + 1] = (byte)(nInvValueInt >> 8);

                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] &= (byte)~nBitMaske;
                                                Regler.aDatentraegerabbild[nInvPosOlder] &= (byte)~nBitMaske;
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] |= (byte)(bitValue1 << nBitPos);
                                                Regler.aDatentraegerabbild[nInvPosOlder] |= (byte)(bitValue2 << nBitPos);

                                            }


                                            break;
                                        }
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        {
                                            if (nBit == 1)
                                            {
                                                // Keeps bit 7 and ORs in the value unmasked, so the
                                                // value must be 0–127 to leave bit 7 untouched.
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & 0x80);
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] | Convert.ToByte(a_data[i].intValue));

                                            }
                                            else
                                            {
                                                // Keeps bits 0–6 and ORs in the value, which is
                                                // expected as 0 or 128, the form the reader produces
                                                // for this selector.
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & 0x7f);
                                                Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] | Convert.ToByte(a_data[i].intValue));

                                            }
                                            break;
                                        }
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        {
                                            // Negative values or values above 65535 throw
                                            // OverflowException and the item is skipped; stored in
                                            // machine order, as the reader expects.
                                            UInt16 nValueInt = Convert.ToUInt16(a_data[i].intValue);
                                            byte[] arrByteValue = BitConverter.GetBytes(nValueInt);

                                            Array.Copy(arrByteValue, 0, Regler.aDatentraegerabbild, stXMLDBEntry.nPos, 2);


                                            break;
                                        }
                                    case DataType.ByteTemp:
                                        {
                                            Int16 intValue = Convert.ToInt16(a_data[i].intValue);
                                            // Inverse of the reader's offset: -10 → 20, -45 → 240.
                                            // Values from -50 to 204 read back unchanged; results
                                            // above 255 fail Convert.ToByte and skip the item.
                                            UInt16 nValueInt = ((intValue >= -30) && (intValue <= 204)) ? (UInt16)(intValue + 30) : (UInt16)(intValue + 285);
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = Convert.ToByte(nValueInt);

                                            break;
                                        }
                                    case DataType.ByteRoomRef:
                                        {
                                            dValue = a_data[i].doubleValue;
                                            // The cast truncates to half steps: 20.5 → 41, 20.7 →
                                            // 41 (reads back as 20.5). Values above 127.5 exceed
                                            // 255 and the byte conversion throws.
                                            UInt16 nValueInt = (UInt16)(dValue * 2);
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = Convert.ToByte(nValueInt);

                                            break;
                                        }
                                    case DataType.DayOfYear:
                                        {
                                            // GetDate turns a day-number string into (month << 8)
                                            // + day; only the low two bytes of the int are copied,
                                            // day first, month second.
                                            int nValueInt = GetDate(a_data[i].Value);
                                            byte[] arrByteDate = BitConverter.GetBytes(nValueInt);
                                            Array.Copy(arrByteDate, 0, Regler.aDatentraegerabbild, stXMLDBEntry.nPos, 2);

                                            break;
                                        }
                                    case DataType.Text:
                                        {
                                            // The string is cut to the field length or
                                            // zero-padded; characters outside ASCII are encoded as
                                            // '?' by Encoding.ASCII.
                                            byte[] asciiArray = Encoding.ASCII.GetBytes(a_data[i].Value);

                                            for (int ind = 0; ind < nParaFlagIndex; ind++) Regler.aDatentraegerabbild[stXMLDBEntry.nPos + ind] = ind < asciiArray.Length ? asciiArray[ind] : (byte)0;
                                            break;
                                        }
                                    case DataType.ByteArray:
                                        {
                                            Int32 HexStringValue = a_data[i].Value.Length;

                                            string sValue = a_data[i].Value;

                                            // Right-pads with '0' to two digits per byte, so "AB1"
                                            // in a 2-byte field becomes "AB10" → 0xAB 0x10. Extra
                                            // digits are ignored; a non-hex pair throws after the
                                            // bytes before it have been written.
                                            for (int ind = HexStringValue; ind < (nParaFlagIndex * 2); ind++) sValue = sValue + '0';

                                            for (int ind = 0; ind < nParaFlagIndex; ind++) Regler.aDatentraegerabbild[stXMLDBEntry.nPos + ind] = Convert.ToByte(sValue.Substring(ind * 2, 2), 16);


                                            break;
                                        }
                                    default: break;
                                }
                            }

                        }


                    }

                }
                catch (Exception ex) { }

                // Like the reader, the increment sits outside the try so a failure moves on to the
                // next item.
                i++;
            }

        }







        /// <summary>
        /// Old-format writer: walks the saved entries (IDs and communication items as strings) but
        /// takes every value from the current parameter table by ID. IDs in fixed ranges are ORed
        /// as bits into the zeroed flag bytes; all others go through InsertItemToOldAbbild. Entries
        /// listed as edited in the file are written a second time in a later pass, so their values
        /// win over anything the first pass put at the same position.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {          //In Reglerabbild Werte aus der Trovisview-Datenbasis kopieren
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liInKonsistenteFlagVarNoalerVersion = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEditierteFlagVarNoalerVersion = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            int i = 0;

            while (i < Olda_data.Count)
            {

                try
                {
                    // int.Parse of the ID and the table lookup both throw for an unknown ID, which
                    // skips the entry.
                    string Value = a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)].Value;

                    // The cut Value feeds the integer encoders, while ValueOriginal keeps the
                    // fraction for ByteRoomRef and Text. Example: "19.999" becomes "20", "20.5"
                    // becomes "20".
                    string ValueOriginal = Value;
                    if (Value.Contains("."))  //ausschneiden des letzten Zeichens, wegen einem Bug im IXRIRIO Projekt, wo der Wert .999 oder .99 annehmen kann
                    {
                        if (Value.Contains(".999")) Value = (int.Parse(Value.Substring(0, Value.IndexOf("."))) + 1).ToString();          //Erhöhe Wert vor dem Punkt um 1
                        else Value = Value.Substring(0, Value.IndexOf("."));
                    }

                    int dParameterId = int.Parse(Olda_data[i].Id);

                    // IDs in lisInKonsistenteFlagVar are neither written nor queued for the second
                    // pass.
                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                    }
                    else
                        if ((dParameterId > 300) && (dParameterId < 324)) //figure-table für Blatt
                        {
                            // Each range of 23 IDs maps to three bytes after a fixed base: offset
                            // = ID − range start, byte = base + offset / 8, bit = offset % 8.
                            // Example ID 310: offset 10 → byte 5, bit 2. No ID in a range maps to
                            // bit 0 of its base byte.
                            int nAdressOffset = dParameterId - 300;
                            int nAdress = 4 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            // ORs only, so a 0 leaves the bit clear from initialisation; the value
                            // must be 0 or 1, since a larger one would set neighbouring bits as
                            // well.
                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 400) && (dParameterId < 424))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 400;
                            int nAdress = 7 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 600) && (dParameterId < 624))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 600;
                            int nAdress = 10 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 700) && (dParameterId < 724))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 700;
                            int nAdress = 13 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 800) && (dParameterId < 824))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 800;
                            int nAdress = 16 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 900) && (dParameterId < 924))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 900;
                            int nAdress = 19 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 1000) && (dParameterId < 1024))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 1000;
                            int nAdress = 22 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else if ((dParameterId > 2412) && (dParameterId < 2436))  //figure-table für Blatt
                        {
                            int nAdressOffset = dParameterId - 2412;
                            // Same scheme over IDs 2413–2435, landing in bytes 323–325.
                            int nAdress = 323 + ((nAdressOffset) / 8);
                            int nBitOffset = (nAdressOffset) % 8;

                            Regler.aDatentraegerabbild[nAdress] |= (byte)(int.Parse(Value) << nBitOffset);
                        }
                        else
                        {

                            // Queued for the second pass but still written now as well.
                            if (liEditierteWerteLautDatei.Contains(dParameterId.ToString()))
                            {
                                liEditierteFlagVarNoalerVersion.Add(Olda_data[i]);
                            }


                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                            {
                                IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = dbSPPTabelle[Olda_data[i].communicationItem];

                                // The first pass writes entries that may be read or written
                                // offline; the second pass accepts bOfflineWrite only.
                                if (stXMLDBEntry.bOfflineWrite || stXMLDBEntry.bOfflineRead)
                                {
                                    string communicationPara = Olda_data[i].communicationItem;

                                    IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry1 = dbSPPTabelle[communicationPara];

                                    DataType nDatentyp = (DataType)(Int32.Parse(stXMLDBEntry1.strType));

                                    // ByteRoomRef and Text get the uncut string, so 20.5 stays
                                    // 20.5 and text keeps any dots.
                                    InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? ValueOriginal : Value, stXMLDBEntry1, Regler, Olda_data[i]);
                                }
                            }
                            else
                            {
                                liInKonsistenteFlagVarNoalerVersion.Add(Olda_data[i]);
                            }

                        }

                }
                catch (Exception ex) { }

                i++;
            }


            // Example: "10" becomes "&10", matching the form a reference appears in as a
            // communication item.
            List<string> lisSearchElementInOld = new List<string>();

            for (Int32 j = 0; j < lisKonsistenteFlagVar.Count; j++)
            {
                lisSearchElementInOld.Add(String.Format("&{0}", lisKonsistenteFlagVar[j]));
            }

            // As in the first loop, a bad ID or value here skips only that entry.
            for (Int32 k = 0; k < liEditierteFlagVarNoalerVersion.Count; k++)
            {
                try
                {
                // Queued entries whose communication item is one of those "&ID" strings are not
                // written again.
                if (!lisSearchElementInOld.Contains(liEditierteFlagVarNoalerVersion[k].communicationItem))
                {
                    string Value = a_data[0].database.currentParameterTable.parameters[int.Parse(liEditierteFlagVarNoalerVersion[k].Id)].Value;

                    string ValueOriginal = Value;
                    if (Value.Contains("."))  //ausschneiden des letzten Zeichens, wegen einem Bug im IXRIRIO Projekt, wo der Wert .999 oder .99 annehmen kann
                    {
                        if (Value.Contains(".999")) Value = (int.Parse(Value.Substring(0, Value.IndexOf("."))) + 1).ToString();          //Erhöhe Wert vor dem Punkt um 1
                        else Value = Value.Substring(0, Value.IndexOf("."));
                    }

                    if (dbSPPTabelle.ContainsKey(liEditierteFlagVarNoalerVersion[k].communicationItem))
                    {
                        IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = dbSPPTabelle[liEditierteFlagVarNoalerVersion[k].communicationItem];

                        // Only bOfflineWrite counts here, unlike the first pass, which also
                        // accepts bOfflineRead.
                        if (stXMLDBEntry.bOfflineWrite)
                        {

                            string communicationPara = liEditierteFlagVarNoalerVersion[k].communicationItem;

                            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry1 = dbSPPTabelle[communicationPara];

                            DataType nDatentyp = (DataType)(Int32.Parse(stXMLDBEntry1.strType));

                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? ValueOriginal : Value, stXMLDBEntry1, Regler, liEditierteFlagVarNoalerVersion[k]);
                        }

                    }
                    else
                    {
                        // A communication item missing from the table is treated as a reference:
                        // "&45" is stripped to ID 45, the saved entry with that ID supplies the
                        // table entry, and this entry's value is written at that entry's position.
                        string withoutAUNDChars = liEditierteFlagVarNoalerVersion[k].communicationItem.Replace("&", "");
                        for (Int32 l = 0; l < Olda_data.Count; l++)
                        {
                            if (Olda_data[l].Id == withoutAUNDChars)
                            {
                                string communicationPara = Olda_data[l].communicationItem;
                                if (dbSPPTabelle.ContainsKey(communicationPara))
                                {
                                    IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = dbSPPTabelle[communicationPara];
                                    if (stXMLDBEntry.bOfflineWrite)
                                    {

                                        DataType nDatentyp = (DataType)(Int32.Parse(stXMLDBEntry.strType));

                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? ValueOriginal : Value, stXMLDBEntry, Regler, liEditierteFlagVarNoalerVersion[k]);


                                    }


                                }

                                // Only the first saved entry with a matching ID is used.
                                break;
                            }
                        }
                    }



                }
                }
                catch (Exception) { }
            }



        }





        /// <summary>
        /// String-based encoder for the old-format path; it mirrors the per-type writes of
        /// ParameterWerteInReglerabbildKopieren but parses sValue and reads bit positions and
        /// lengths directly from dbEntry.strSubType. Exceptions are not caught here and reach the
        /// caller's per-entry try, which skips the entry.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte nValue1 = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    {
                        // A string containing a letter a–f is parsed as hex, anything else as
                        // decimal: "1A" → 26, "10" → 10.
                        if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                        {
                            nValue1 = Convert.ToByte(sValue, 16);
                        }
                        else
                        {
                            nValue1 = Convert.ToByte(sValue);
                        }


                        Regler.aDatentraegerabbild[dbEntry.nPos] = nValue1;
                        break;
                    }
                case DataType.BitsInByte:
                    {
                        // An empty or non-numeric sub-type throws here, before any byte changes.
                        int nBitPos = Int32.Parse(dbEntry.strSubType);
                        int nBitMaske = 1 << nBitPos;

                        if (nBitPos > 7)
                        {
                            Int32 ValueInt = 0;

                            // Must be 0 or 1, as in the tree-based writer, because it is shifted
                            // in unmasked.
                            nValue1 = Convert.ToByte(sValue);

                            ValueInt = Regler.aDatentraegerabbild[dbEntry.nPos];
                            ValueInt += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
                            ValueInt &= ~nBitMaske;
                            ValueInt |= (nValue1 << nBitPos);

                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)ValueInt;
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(ValueInt >> 8);
                        }
                        else
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMaske);
                            nValue1 = Convert.ToByte(sValue);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nValue1 << nBitPos));
                        }

                        break;
                    }
                case DataType.ByteWMZ1ModeOrTariff:
                    {
                        // The field is chosen by parameter ID rather than by sub-type: 832 writes
                        // the low 7 bits, 856 writes bit 7, and any other ID writes nothing.
                        if (Olda_data.Id == "832")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));

                        }

                        if (Olda_data.Id == "856")
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7f);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));

                        }

                        break;
                    }
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    {
                        // Negative or out-of-range strings throw here and the entry is skipped by
                        // the caller.
                        UInt16 nValueInt = Convert.ToUInt16(sValue);

                        byte[] arrByteValue = BitConverter.GetBytes(nValueInt);

                        Array.Copy(arrByteValue, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);


                        break;
                    }
                case DataType.ByteTemp:
                    {
                        Int16 intValue = Convert.ToInt16(sValue);
                        // Same two-segment offset as the other writers: -10 → 20, -45 → 240.
                        UInt16 nValueInt = ((intValue >= -30) && (intValue <= 204)) ? (UInt16)(intValue + 30) : (UInt16)(intValue + 285);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValueInt);

                        break;
                    }
                case DataType.ByteRoomRef:
                    {
                        double dValue = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                        // Half steps, as in the tree path. "50.5" becomes 101 on every PC.
                        UInt16 nValueInt = (UInt16)(dValue * 2);
                        // Above 127.5 the doubled value exceeds 255 and Convert.ToByte throws.
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValueInt);


                        break;
                    }
                case DataType.DayOfYear:
                    {


                        // sValue is the cut integer string; a day number beyond the current year's
                        // length throws in GetDate.
                        int nValueInt = GetDate(sValue);
                        byte[] arrByteDate = BitConverter.GetBytes(nValueInt);

                        Array.Copy(arrByteDate, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

                        break;
                    }
                case DataType.Text:
                    {
                        // The sub-type is the field length in bytes; the string is cut or
                        // NUL-padded to it.
                        Int32 stringValueMaxLenth = Int32.Parse(dbEntry.strSubType);
                        byte[] asciiArray = Encoding.ASCII.GetBytes(sValue);


                        for (int ind = 0; ind < stringValueMaxLenth; ind++) Regler.aDatentraegerabbild[dbEntry.nPos + ind] = ind < asciiArray.Length ? asciiArray[ind] : (byte)0;
                        break;
                    }
                case DataType.ByteArray:
                    {
                        Int32 stringValueMaxLenth = Int32.Parse(dbEntry.strSubType);

                        Int32 HexStringValue = sValue.Length;

                        string sValue1 = sValue;

                        // Right-pads with '0' to two hex digits per byte, as in the tree-based
                        // writer.
                        for (int ind = HexStringValue; ind < (stringValueMaxLenth * 2); ind++) sValue1 = sValue1 + '0';

                        for (int ind = 0; ind < stringValueMaxLenth; ind++) Regler.aDatentraegerabbild[dbEntry.nPos + ind] = Convert.ToByte(sValue1.Substring(ind * 2, 2), 16);

                        break;
                    }
                default: break;
            }
        }







        /// <summary>
        /// Encodes one tree item into an existing image with the same per-type rules as
        /// ParameterWerteInReglerabbildKopieren, but without duplicate-address reconciliation, so a
        /// duplicated address is written from this item alone. The single try swallows every
        /// failure, and a failure midway can leave a multi-byte field partly written.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if (a_data.communicationItem != null)
                {
                    IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
                    // A missing table entry throws KeyNotFoundException and the catch ends the
                    // method with nothing written.
                    stXMLDBEntry = GetXMLData(a_data, dbSPPTabelle);

                    int ncommunicationsAdr = Int32.Parse(a_data.communicationItem);

                    bool ParameterSetInReglerabbild = true;   //=false dann überspringe das setzen in die HEX-Dateiabbilddatenbank

                    DataType nDatentyp = (DataType)(Int32.Parse(stXMLDBEntry.strType));
                    int nBitMaske = 0;
                    int nBitPos = 0;
                    int nInvMaske = 0;
                    int nseparator = 0;
                    int nBit = 0;
                    int nBitInv = 0;
                    int nInvPos = 0;
                    int nParaFlagIndex = 0;
                    double dValue = 0;
                    int nInvPosOlder = 99999;

                    if (ParameterSetInReglerabbild)
                    {
                        // Same sub-type parsing as in the list writer: length for ByteArray and
                        // Text, selector for ByteWMZ1ModeOrTariff, "bit,partnerPos" for
                        // ErrMsgCodeFrom2Reg, bit position otherwise.
                        if (stXMLDBEntry.strSubType != "")
                        {
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                nParaFlagIndex = Int32.Parse(stXMLDBEntry.strSubType);
                            }
                            else
                            {
                                if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBit = Int32.Parse(stXMLDBEntry.strSubType);
                                }
                                else
                                {
                                    if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                    {
                                        nseparator = stXMLDBEntry.strSubType.IndexOf(',');
                                        nInvPosOlder = Int32.Parse(stXMLDBEntry.strSubType.Substring(nseparator + 1));
                                        nBitPos = Int32.Parse(stXMLDBEntry.strSubType.Substring(0, nseparator));
                                        nBitMaske = 1 << nBitPos;
                                    }
                                    else
                                    {
                                        nBitPos = Int32.Parse(stXMLDBEntry.strSubType);
                                        nBitMaske = 1 << nBitPos;
                                    }
                                }
                            }
                        }


                        byte nValue = 0;

                        if (ParameterSetInReglerabbild)
                        {
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        // Values outside 0–255 throw and leave the byte as it was.
                                        nValue = Convert.ToByte(a_data.intValue);
                                        Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = nValue;
                                        break;
                                    }
                                case DataType.BitsInByte:
                                    {
                                        // Bits 8–15 reach into nPos + 1 through a little-endian
                                        // word, exactly as in the list writer.
                                        if (nBitPos > 7)
                                        {
                                            Int32 ValueInt = 0;

                                            nValue = Convert.ToByte(a_data.intValue);

                                            ValueInt = Regler.aDatentraegerabbild[stXMLDBEntry.nPos];
                                            ValueInt += (Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] << 8);
                                            ValueInt &= ~nBitMaske;
                                            ValueInt |= (nValue << nBitPos);

                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)ValueInt;
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] = (byte)(ValueInt >> 8);

                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & ~nBitMaske);
                                            nValue = Convert.ToByte(a_data.intValue);
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] | (nValue << nBitPos));

                                        }

                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        int bitValue = 0;
                                        int bitValue1 = 0;
                                        int bitValue2 = 0;

                                        // Codes 0, 1 and 2 select the bit pair; any other code
                                        // leaves both bits 0, which reads back as 2.
                                        if (Convert.ToByte(a_data.intValue) == 2)  //unterer Wert im ComboBox
                                        { bitValue1 = 0; bitValue2 = 0; }
                                        if (Convert.ToByte(a_data.intValue) == 1)  //oberer Wert im ComboBox
                                        { bitValue1 = 1; bitValue2 = 1; }
                                        if (Convert.ToByte(a_data.intValue) == 0)  //Mittlerer Wert im ComboBox
                                        { bitValue1 = 0; bitValue2 = 1; }


                                        if (nBitPos > 7)
                                        {

                                            Int32 ValueInt1 = 0;
                                            Int32 nInvValueInt = 0;

                                            ValueInt1 = Regler.aDatentraegerabbild[stXMLDBEntry.nPos];
                                            ValueInt1 += (Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] << 8);
                                            nInvValueInt = Regler.aDatentraegerabbild[nInvPosOlder];
                                            nInvValueInt += (Regler.aDatentraegerabbild[nInvPosOlder + 1] << 8);

                                            ValueInt1 &= ~nBitMaske;
                                            nInvValueInt &= ~nBitMaske;

                                            ValueInt1 |= (bitValue1 << nBitPos);
                                            nInvValueInt |= (bitValue2 << nBitPos);

                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)ValueInt1;
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos + 1] = (byte)(ValueInt1 >> 8);

                                            Regler.aDatentraegerabbild[nInvPosOlder] = (byte)nInvValueInt;
                                            Regler.aDatentraegerabbild[nInvPosOlder + 1] = (byte)(nInvValueInt >> 8);

                                        }
                                        else
                                        {
                                            // With an empty sub-type the partner position is
                                            // 99999, so the second statement throws after the
                                            // first one has left the main byte unchanged (mask 0).
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] &= (byte)~nBitMaske;
                                            Regler.aDatentraegerabbild[nInvPosOlder] &= (byte)~nBitMaske;
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] |= (byte)(bitValue1 << nBitPos);
                                            Regler.aDatentraegerabbild[nInvPosOlder] |= (byte)(bitValue2 << nBitPos);

                                        }



                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        // Selector 1 keeps bit 7 and ORs in a 0–127 value; any
                                        // other selector keeps bits 0–6 and expects 0 or 128.
                                        if (nBit == 1)
                                        {
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] | Convert.ToByte(a_data.intValue));

                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] & 0x7f);
                                            Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = (byte)(Regler.aDatentraegerabbild[stXMLDBEntry.nPos] | Convert.ToByte(a_data.intValue));

                                        }
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        UInt16 nValueInt = Convert.ToUInt16(a_data.intValue);
                                        byte[] arrByteValue = BitConverter.GetBytes(nValueInt);

                                        Array.Copy(arrByteValue, 0, Regler.aDatentraegerabbild, stXMLDBEntry.nPos, 2);


                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        Int16 intValue = Convert.ToInt16(a_data.intValue);
                                        // Values from -50 to 204 round-trip through the reader;
                                        // larger results fail Convert.ToByte.
                                        UInt16 nValueInt = ((intValue >= -30) && (intValue <= 204)) ? (UInt16)(intValue + 30) : (UInt16)(intValue + 285);
                                        Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = Convert.ToByte(nValueInt);

                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        dValue = a_data.doubleValue;
                                        // Truncated to half steps: 20.7 is stored as 41.
                                        UInt16 nValueInt = (UInt16)(dValue * 2);
                                        Regler.aDatentraegerabbild[stXMLDBEntry.nPos] = Convert.ToByte(nValueInt);

                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        // Day number to (month << 8) + day for the current year;
                                        // the low two bytes go to nPos and nPos + 1.
                                        int nValueInt = GetDate(a_data.Value);
                                        byte[] arrByteDate = BitConverter.GetBytes(nValueInt);
                                        Array.Copy(arrByteDate, 0, Regler.aDatentraegerabbild, stXMLDBEntry.nPos, 2);

                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        byte[] asciiArray = Encoding.ASCII.GetBytes(a_data.Value);

                                        for (int ind = 0; ind < nParaFlagIndex; ind++) Regler.aDatentraegerabbild[stXMLDBEntry.nPos + ind] = ind < asciiArray.Length ? asciiArray[ind] : (byte)0;
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        Int32 HexStringValue = a_data.Value.Length;

                                        string sValue = a_data.Value;

                                        // Pads to two hex digits per byte; a non-hex pair throws
                                        // after earlier bytes have been written.
                                        for (int ind = HexStringValue; ind < (nParaFlagIndex * 2); ind++) sValue = sValue + '0';

                                        for (int ind = 0; ind < nParaFlagIndex; ind++) Regler.aDatentraegerabbild[stXMLDBEntry.nPos + ind] = Convert.ToByte(sValue.Substring(ind * 2, 2), 16);


                                        break;
                                    }
                                default: break;
                            }

                        }
                    }

                }


            }
            catch (Exception ex) { }
        }




        #region private
        /// <summary>
        /// For addresses 117–119 only, clears FlagRangeError together with FlagInvalid and
        /// FlagUpperLimit when a range error is set; other items are left alone. The list is taken
        /// by ref but only its items change, and a non-numeric address is swallowed by the catch.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni) // ErrorFlag(bedeutet wenn Value.Text rot angezeigt wird) bei den FBParametern entfernen
        {
            try
            {
                int nCommunicationItemAdr = Int32.Parse(a_data[ni].communicationItem);

                TParameterFlags parameterFlagRangeErrorFBParam = TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit;
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                    if (nCommunicationItemAdr == aSDCEintraegeFBParameterOhneRangeError[i])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            a_data[ni].parameterFlags &= ~parameterFlagRangeErrorFBParam; //Error-Flag Range löschen
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                        }
                    }
            }

            catch (Exception ex) { }
        }


        /// <summary>
        /// Addresses whose range-error flags ErrorFlagsFBParameterUeberpruefen clears.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };  //wegen einem Ixririo Bug
        #endregion private




        #region private

        /// <summary>
        /// Looks up the entry by the item's address converted to int; a missing key throws
        /// KeyNotFoundException, which each caller's catch turns into a skip.
        /// </summary>
        private static IXRIRIO.SdcMemoryModuleKT.DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelle)
        {
            IXRIRIO.SdcMemoryModuleKT.DB_ENTRY stXMLDBEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();
            int nCommunicationItem = Convert.ToInt32(stTreeItem.communicationItem);
            stXMLDBEntry = dbSPPTabelle[nCommunicationItem];

            return stXMLDBEntry;
        }



        /// <summary>
        /// Converts month and day into a day number for the current year by summing the lengths of
        /// the preceding months; the result leaves through strDatex and the return value is always
        /// 0. Example: March 1 → 31 + 28 + 1 = 60, or 61 in a leap year. Month 0 or 1 adds nothing;
        /// month 13 or higher throws from DaysInMonth.
        /// </summary>
        static private int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int iCounter = 1; //von Januar beginnend
            int iReturnDay = 0;


            while (iCounter < nMonth)
            {
                iReturnDay = iReturnDay + DateTime.DaysInMonth(DateTime.Now.Year, iCounter);
                iCounter++;

            }

            iReturnDay = iReturnDay + nDay;

            strDatex = iReturnDay.ToString();

            return 0;
        }


        /// <summary>
        /// Inverse of SetDayOfYear: adds up the current year's month lengths until the running sum
        /// reaches the day number, then packs (month &lt;&lt; 8) + day. Example 60 in a non-leap
        /// year: sums 31, 59, 90 → March, 60 − 59 = 1, result 0x0301. Day numbers past the year's
        /// end reach month 13 and throw; a non-numeric string throws in Convert.ToInt32.
        /// </summary>
        static private int GetDate(string strDatum)
        {
            int nDate = 0;
            int Monat = 1;
            int Tag = 0;
            int Daysum = 0;
            int DayOfYear = Convert.ToInt32(strDatum);

            //mit Schaltjahrberechnung
            while (true)
            {
                Daysum = Daysum + DateTime.DaysInMonth(DateTime.Now.Year, Monat);
                if (Daysum >= DayOfYear) { break; }
                Monat++;
            }
            // Backs off the month that crossed the target so Tag is the day within that month.
            Daysum = Daysum - DateTime.DaysInMonth(DateTime.Now.Year, Monat);
            Tag = DayOfYear - Daysum;

            nDate = (Monat << 8) + Tag;

            return nDate;
        }



        #endregion private
        #region xml_to_reglerabbild
        /// <summary>
        /// Applies the visibility block to the tree's flags by walking a_data as a flat list whose
        /// layout must match the block: after STARTREGLERABBILD come the COs with their function
        /// blocks, then the PAs, the time-program directories, the hand-operation items after
        /// HANDBETRIEBANFANG and finally the block after ANFANGWMZCONVERSION. One index i is shared
        /// by all sections, so a miscounted section shifts every later one. Failures are rethrown
        /// rather than skipped.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i = 0;  //gesamt
            int[] j = new int[4];
            int[,] arrayOfDoppelteEintraege = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int nCommunicationItemAdr = 0;
            int m = 0;     //anz. pro CO Pos 1.
            int n = 0;
            int q = 0;
            int t = 0;
            int z = 0;
            int DTtemp = 0;


            // A copy of the struct, but its arrays are the same objects as in Regler; the method
            // only reads them. The scan below leaves i one past the STARTREGLERABBILD item, and
            // without that item the index runs off the list and throws.
            Verriegelungen stVerriegelungen = Regler.stSichtbarkeit;



            while (a_data[i++].name != "STARTREGLERABBILD") ;


            try //CO-Verriegelungen, 
            {
                // CO layout: the directory item, one item whose name is a number (kept in DTtemp),
                // then per FB an FB item and one more item, its parameters and an FBPARAMETERENDE
                // marker.
                for (n = 0; n < stVerriegelungen.nCOAnzahl; n++)
                {
                    COStruct stCO = stVerriegelungen.astCOs[n];

                    // A value of 1 shows; any other value hides.
                    if (stCO.bSichtbar == 1) { a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible; }
                    else { a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible; }
                    i = i + 1;
                    DTtemp = Convert.ToInt32(a_data[i].name);
                    i = i + 1;

                    for (m = 0; m < stCO.nFBAnzahl; m++) //FB`S
                    {
                        // Each FB item gets Visible from its CO and Hide from its own flag, so
                        // both must allow it for the item to show.
                        if (stCO.bSichtbar == 1) { a_data[i].parameterFlags |= TParameterFlags.FlagVisible; }
                        else { a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible; }

                        FBStruct stFB = stCO.astFBs[m];
                        if (stFB.bSichtbar == 1) { a_data[i].parameterFlags &= ~TParameterFlags.FlagHide; }
                        else { a_data[i].parameterFlags |= TParameterFlags.FlagHide; }

                        // Steps over the FB item and the item after it.
                        i = i + 2;

                        // With no parameter flags, every item up to the marker is hidden, then the
                        // marker is stepped over.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == 1) { a_data[i].parameterFlags |= TParameterFlags.FlagVisible; }
                                else { a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible; }

                                a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            i++;
                        }
                        else
                        {
                            // Exactly nFBParameterAnzahl items are expected before the marker; the
                            // i++ after this block steps over it.
                            for (j[0] = 0; j[0] < stFB.nFBParameterAnzahl; j[0]++) //FB-Parameter
                            {
                                if (stCO.bSichtbar == 1) { a_data[i].parameterFlags |= TParameterFlags.FlagVisible; }
                                else { a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible; }

                                if (stFB.aFBParameterSichtbar[j[0]] == 1) { a_data[i].parameterFlags &= ~TParameterFlags.FlagHide; }
                                else { a_data[i].parameterFlags |= TParameterFlags.FlagHide; }
                                i++;
                            }

                            // For FB index 19 with three parameters in the CO whose number is 9,
                            // when the marker does not follow yet, the next five items are
                            // force-hidden; any of them flagged invalid, over the limit or out of
                            // range gets its default value back and those flags cleared.
                            if ((m == 19) && (stFB.nFBParameterAnzahl == 3) && (DTtemp == 9) && (a_data[i].name != "FBPARAMETERENDE"))
                            {
                                for (int k = 0; k < 5; k++)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                                    if ((a_data[i].parameterFlags & (TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagRangeError)) != 0)
                                    {
                                        a_data[i].Value = a_data[i].defaultValue;
                                        a_data[i].parameterFlags &= ~(TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit | TParameterFlags.FlagRangeError);  //reset des Range Errorflags
                                    }
                                    i++;
                                }
                            }

                            i++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows the same exception object to the caller; its stack trace starts again
                // here.
                throw ex;
            }





            try //Plants Verriegelungen
            {
                // PA layout: the directory item, one item whose name is a number, then exactly
                // nParameterAnzahl parameter items, with no end marker.
                for (q = 0; q < stVerriegelungen.nPAAnzahl; q++)
                {
                    PAStruct stPA = stVerriegelungen.astPAs[q];

                    if (stPA.bSichtbar == 1) { a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible; }
                    else { a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible; }
                    i = i + 1;
                    nCommunicationItemAdr = Convert.ToInt32(a_data[i].name);
                    // PA number 5 keeps its directory visible even when its bSichtbar says hidden.
                    if (nCommunicationItemAdr == 5) { a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible; }
                    i = i + 1;

                    for (m = 0; m < stPA.nParameterAnzahl; m++)  //PA-parameter
                    {

                        // A parameter is shown only when both the PA flag and its own flag are 1.
                        if ((stPA.bSichtbar == 1) && (stPA.aPAParameterSichtbar[m] == 1))          
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;    
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;    //sonst
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;      

                            TParameterFlags parameterFlagRangeErrorPAParam = TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit; 

                            // PAPARAMETERDUMMY items have no numeric address and skip the
                            // duplicate check.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                nCommunicationItemAdr = Int32.Parse(a_data[i].communicationItem);

                                for (int w = 0; w < aDoppelteSDCEintraegeMitAndererRange.Length; w++)
                                {

                                    if (nCommunicationItemAdr == aDoppelteSDCEintraegeMitAndererRange[w])
                                    {
                                        a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;              //Sichtbarlegung nicht mehr im Projektbrowser möglich

                                        // For duplicated addresses, a hidden item with a range
                                        // error is reset: flags cleared, Value set to the default,
                                        // then doubleValue clamped into minValue–maxValue.
                                        // Example: default "0" with minValue 5 gives 5.
                                        // double.Parse uses the current culture.
                                        if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~parameterFlagRangeErrorPAParam; //Error-Flag Range maskieren
                                            a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;

                                            a_data[i].Value = a_data[i].defaultValue;

                                            if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                                a_data[i].doubleValue = a_data[i].minValue;
                                            else if (double.Parse(a_data[i].Value) > a_data[i].maxValue)
                                                a_data[i].doubleValue = a_data[i].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        i = i + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }





            byte[] pb;

            //ZP 
            pb = stVerriegelungen.stZPs.aSichtbar;
            // Time program n is the next item whose runtime type name contains DIRECTORYTABLE;
            // only its directory Visible flag changes. Needs nAnzahlZeitprogramme ≤ 10 and enough
            // such items, otherwise an index throws.
            for (n = 0; n < stVerriegelungen.stZPs.nAnzahlZeitprogramme; n++)
            {
                while (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    i = i + 1;
                }

                if (pb[n] == 1) { a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible; }
                else { a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible; }

                i = i + 1;
            }







            byte[] pb1;



            //handbetrieb 
            pb1 = stVerriegelungen.stHandbetrieb.aSichtbar;
            // Hand-operation items start right after the marker; the next nAnzahlItems items get
            // Visible from aSichtbar and their Hide flag is left alone.
            while (a_data[i].name != "HANDBETRIEBANFANG") { i = i + 1; } //Hier fängt ja der Handbetrieb an
            i = i + 1;


            for (n = 0; n < stVerriegelungen.stHandbetrieb.nAnzahlItems; n++)
            {
                if (pb1[n] == 1) { a_data[i].parameterFlags |= TParameterFlags.FlagVisible; }
                else { a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible; }

                i = i + 1;
            }


            // The WMZ section is optional: a list that ends here or lacks ANFANGWMZCONVERSION ends
            // the method without error.
            if (i >= a_data.Count) return;

            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i = i + 1;
                if (i >= a_data.Count) return;
            }


            // Layout after the marker: +1…+4 are the PU, RES, LF and PTRL flags (non-zero is
            // true), +5…+7 the PU, TF0 and PTRL combo values, then three groups of four items at
            // +8, +12 and +16. The list must reach i + 19, otherwise the indexing throws.
            Int32 nFlagPU = a_data[i + 1].intValue;
            bool b_PU = true; if (nFlagPU == 0) b_PU = false;
            Int32 nFlagRES = a_data[i + 2].intValue;
            bool b_RES = true; if (nFlagRES == 0) b_RES = false;
            Int32 nFlagLF = a_data[i + 3].intValue;
            bool b_LF = true; if (nFlagLF == 0) b_LF = false;
            Int32 nFlagPTRL = a_data[i + 4].intValue;
            bool b_PTRL = true; if (nFlagPTRL == 0) b_PTRL = false;
            Int32 nPUComboValue = a_data[i + 5].intValue;
            Int32 nTF0ComboValue = a_data[i + 6].intValue;
            Int32 nPTRLComboValue = a_data[i + 7].intValue;




            // Groups +12 and +16 start hidden; group +8 keeps its flags unless a block below hides
            // it.
            for (n = 0; n < 4; n++)
            {




                a_data[i + 12 + n].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + n].parameterFlags &= ~TParameterFlags.FlagVisible;




                a_data[i + 12 + 4 + n].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i + 12 + 4 + n].parameterFlags &= ~TParameterFlags.FlagVisible;
            }



            if ((b_PU & b_LF) && nTF0ComboValue == 0)
            {
                for (n = 0; n < 4; n++)
                {
                    a_data[i + 12 + n].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + n].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + 4 + n].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + n].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // PU and RES with PU combo 0: group +12 takes over group +8's whole flag set, error
            // flags included, then groups +8 and +16 are hidden.
            if ((b_PU & b_RES) && nPUComboValue == 0)
            {
                for (n = 0; n < 4; n++)
                {
                    a_data[i + 12 + n].parameterFlags = a_data[i + 8 + n].parameterFlags;
                    a_data[i + 8 + n].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + n].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + 4 + n].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + n].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // PU and PTRL with PTRL combo 0: group +16 takes group +8's flags, then groups +8 and
            // +12 are hidden. This runs after the RES block, so when both apply it copies the
            // already hidden +8 flags and all three groups end up hidden.
            if ((b_PU & b_PTRL) && nPTRLComboValue == 0)
            {
                for (n = 0; n < 4; n++)
                {
                    a_data[i + 12 + 4 + n].parameterFlags = a_data[i + 8 + n].parameterFlags;
                    a_data[i + 8 + n].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + n].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[i + 12 + n].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + n].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }


        }

        #endregion xml_to_reglerabbild
    }//public static class RENVOTIXAnbindung
}
