/*
 * Converts parameter values between a list of ITreeItem objects and a packed controller image,
 * Reglerabbild, whose byte array aDatentraegerabbild is addressed through DB_ENTRY records (byte
 * position, numeric type code and subtype) looked up by an item's communicationItem number.
 * ReglerdatenImportieren decodes the image into the items' Value strings and then applies the
 * visibility data in stSichtbarkeit by walking the item list from a STARTREGLERABBILD marker.
 * ReglerAbbildGenerieren and AltesReglerAbbildGenerieren go the other way: they first reset the
 * byte array and then encode values, the latter from ParameterEntry records and current database
 * values. EinzelnenParameterWertInReglerabbildKopieren encodes a single item, and
 * DefaultWerteAuslesen decodes an image into a dictionary keyed by parameter id. Reglerabbild is a
 * struct passed by value, but its array fields are references, so every byte written here lands in
 * the caller's arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SdcMemoryModuleKT;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using ParameterEntry = TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry;

namespace IXRIRIO.RENVOTIXAnbindung_302
{
    /// <summary>
    /// Packing of 1 makes the marshalled layout of these structs byte-for-byte the same as the RENVOTIX
    /// side. Field order and array sizes must match it exactly. Reordering a field, or changing a
    /// SizeConst, shifts every later byte.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /*Durch NET, pack =1 hat die Struktur von C# die selben Paddings wie RENVOTIX*/
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// Visibility record for one Anwenderparameter area. VerriegelungenAuslesen treats
            /// bSichtbar and each aPAParameterSichtbar byte as visible only when it equals 1, and
            /// reads the first nParameterAnzahl bytes of the array; a count above 60 would index
            /// past it.
            /// </summary>
            public byte bSichtbar;
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;  //Maximale Parameteranzahl in einem Anwenderparameter-Bereich

            /// <summary>
            /// Calling this constructor is what allocates the 60-byte array; a default-initialised
            /// PAStruct has a null array, so any code that indexes it fails. The count parameter is
            /// a byte, so this constructor cannot set a count above 255.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            } //Ende PAStruct
        } //Ende PAStruct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// Visibility record for one function block. bSichtbar and each aFBParameterSichtbar
            /// entry count as visible only when equal to 1. A zero nFBParameterAnzahl makes
            /// VerriegelungenAuslesen hide every parameter up to the FBPARAMETERENDE marker instead
            /// of reading this array.
            /// </summary>
            public byte bSichtbar;
            public int nFBParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;  // 30 Maximale Parameteranzahl in einem Funktionsbaustein

            /// <summary>
            /// Allocates the 30-byte array that the fixed ByValArray size expects;
            /// default(FBStruct) would leave it null.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            } //Ende FBStruct
        } // Ende FBStruct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// Visibility record for one Konfig.-Omega. VerriegelungenAuslesen uses bSichtbar for
            /// the CO directory item and for the FlagVisible bit of every function block and
            /// parameter below it, and reads the first nFBAnzahl records of astFBs.
            /// </summary>
            public byte bSichtbar;

            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;  //48 in RENVOTIX Maximale Anzahl FBs in einem Konfig.-Omega

            /// <summary>
            /// Fills all 48 slots with constructed FBStruct values, so each nested byte array
            /// exists even for slots beyond nFBAnzahl. Those unused slots still occupy their full
            /// size in the marshalled layout.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];
                for (int i = 0; i < 48; ++i)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            } //Ende COStruct
        } //Ende COStruct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// One visibility byte per Zeitprogramm directory. The bytes are matched in order to
            /// the directory tables that follow the parameter areas. An nAnzahlZeitprogramme above
            /// 10 would index past aSichtbar.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            } //Ende ZeitprogrammeStruct
        } // Ende ZeitprogrammeStruct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// Visibility bytes for the Handbetrieb items. VerriegelungenAuslesen reads only
            /// nAnzahlItems - 1 of them, starting with the item right after the HANDBETRIEBANFANG
            /// marker.
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            } // Ende Konstruktor
        } // Ende HandbetriebStruct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            //COs
            public int nCOAnzahl;
            /// <summary>
            /// Aggregates all visibility data of the image in marshalled order: the CO count and
            /// array, the PA count and array, then the Zeitprogramme and Handbetrieb blocks. Counts
            /// above 10 would make VerriegelungenAuslesen read past astCOs or astPAs.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs; //Maximale Anzahl an Konfig.-Omega's

            /// Anwenderparameter
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs; // 10 Maximale Anzahl an Anwenderbereiche

            public ZeitprogrammeStruct stZPs;

            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Builds every nested struct through its constructor, so all fixed-size arrays are
            /// allocated. That includes the 30-byte arrays inside each of the 10 × 48 = 480
            /// FBStruct slots.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];
                for (int i = 0; i < 10; ++i)
                {
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; ++i)
                {
                    astPAs[i] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            } //Ende Konstruktor
        } // Ende Verriegelungen

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            /// <summary>
            /// Two fixed-size raw byte tables of 14 and 256 bytes. They follow the visibility data
            /// in the marshalled layout of Reglerabbild.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            public GlobalsStruct(int size)
            {
                anAAInputList    = new byte[14];
                anInUseSensors   = new byte[256];
            } //Ende Konstruktor
        } // Ende GlobalsStruct

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            //Datenabbild
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;

            // Verriegelungen,...
            public Verriegelungen stSichtbarkeit;

            // Globalvariablen
            public GlobalsStruct stGlobals;

            /// <summary>
            /// Calling this constructor, with any byte, allocates the
            /// Konstanten.cnGroesseDTAbbild-byte image and the nested structs. new Reglerabbild()
            /// without an argument leaves every array null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            } //Ende Konstruktor
        } // Ende Reglerabbild

        //Folgende Werte in den angegebenen Parameters immer Konsistent sein müssen
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Ids in this list are skipped by the first loop of
        /// ParameterWerteInAltesReglerabbildKopieren, so they are neither written nor queued on
        /// their own. The list above, lisKonsistenteFlagVar, is turned into "&amp;n" strings there;
        /// queued entries whose communicationItem equals one of those strings are not written in
        /// the second pass.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        //Folgende SDC Eintraege in den angegebenen Parameters immer Konsistent sein müssen(1 I flag in parameterFlags)
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };

        //Alle SDc Eintraege in den angegebenen Parameters müssen die selben Werte haben
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };

        /// <summary>
        /// Nibble-to-character table for ByteArray decoding. b &gt;&gt; 4 and b &amp; 0x0F each
        /// index 0..15, so byte 0x3C becomes "3C", with letters in upper case.
        /// </summary>
        private static readonly char[] HEX_TABLE = {
                    '0', '1', '2', '3', '4', '5', '6', '7',
                    '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

        // Alle SDC Einträge von FB QA die einen ErrorFlag gesetzt bekommen nicht übernehmen
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };

        /// <summary>
        /// Hier werden die Parameter in das Regler und Altes Regler Datenbild geschrieben.
        /// </summary>
        /// <param name="a_data">Editierte Parameterwerte des Reglers</param>
        /// <param name="Regler">Regler Abbild</param>
        /// <param name="dbSPPTabelle">XML Datenbank für die SPP Tabellen</param>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are decoded before the visibility pass. VerriegelungenAuslesen therefore sees
            // the values just read from the image in the WMZ switch items, and the default values
            // it restores for flagged items are not overwritten afterwards by this read.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }
        /// <summary>
        /// Reglerabbild erzeugen
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="Regler"></param>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            //Alles auf 0xff setzen
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; ++i)
            {
                // Every byte starts as 0xff, and then only bytes 4..24 and 323..328 are cleared.
                // AltesReglerAbbildGenerieren clears the same bytes because it fills them with
                // bitwise OR, which would have no effect on 0xff.
                Regler.aDatentraegerabbild[i] = 0xff;
            }

            //Freigegebene Sensoren
            Regler.aDatentraegerabbild[04] = 0x00;
            Regler.aDatentraegerabbild[05] = 0x00;
            Regler.aDatentraegerabbild[06] = 0x00;
            Regler.aDatentraegerabbild[07] = 0x00;
            Regler.aDatentraegerabbild[08] = 0x00;
            Regler.aDatentraegerabbild[09] = 0x00;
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
            
            // In the old image, ids 2413..2435 merge their bits into bytes 323..325 of this
            // cleared block.
            Regler.aDatentraegerabbild[323] = 0x00;
            Regler.aDatentraegerabbild[324] = 0x00;
            Regler.aDatentraegerabbild[325] = 0x00;
            Regler.aDatentraegerabbild[326] = 0x00;
            Regler.aDatentraegerabbild[327] = 0x00;
            Regler.aDatentraegerabbild[328] = 0x00;
            
            // Only the first SDC protocol table of the first item's database supplies the XML file
            // name and topic, so a_data must not be empty.
            IBaseSdcTable dbPara = a_data[0].database.currentMainTable.sdcProtcolTables[0];

            // zum auslesen der AA Globals muss den File vorhanden sein
            string strXMLName = dbPara.getCommunicationParameterValue("DatabaseFilename");
            // When DatabaseFilename is not set, the name is built from DatabaseFile plus ".xml",
            // so "abc" becomes "abc.xml".
            if (strXMLName == null)
                strXMLName = dbPara.getCommunicationParameterValue("DatabaseFile") + ".xml";

            string strXMLTopic = dbPara.getCommunicationParameterValue("Topic");

           
            XmlDocument doc = new XmlDocument();
            // The XML file is expected one directory above ModuleDirectory, with the path joined
            // by backslashes.
            doc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\" + ".." + "\\" + strXMLName);
            XmlElement root = doc.DocumentElement;
            // Selects the Geraeteliste element whose Topic child equals the topic and takes its
            // Tabelle child; that child's inner XML is used as an element name in the next query.
            // A missing match makes SelectSingleNode return null, and the chained call then
            // throws. Nothing in this method catches that exception.
            XmlNode sdc_table = root.SelectSingleNode(string.Format("descendant::{0}[Topic='{1}']", "Geraeteliste", strXMLTopic)).SelectSingleNode("./Tabelle");
            // Finds the element named by the Tabelle text whose ID child is 130 and parses its
            // Position child as the byte offset of the checksum. For example, Tabelle text T
            // together with an element T holding ID 130 and Position 40 gives offset 40.
            int nChecksumPosition = int.Parse(root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", sdc_table.InnerXml.ToString())).SelectSingleNode("./Position").InnerXml);

            // Parameter 130 of the current parameter table supplies the checksum, and
            // Convert.ToUInt16 throws for values outside 0..65535. BitConverter returns the bytes
            // in machine order, low byte first on little-endian hosts, so 0x1234 is stored as
            // 0x34, 0x12.
            UInt16 checksum = Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
            byte[] shortArray = BitConverter.GetBytes(checksum);

            // Das Byte Array daten in byteArray schreiben.
            Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, nChecksumPosition, 2);
            
            // Values are copied after the checksum is placed, so a DB entry whose bytes overlap
            // the checksum position would replace it.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }//Ende ReglerAbbildGenerieren

        /// <summary>
        /// Rebuilds the image for the older parameter set. It applies the same reset as
        /// ReglerAbbildGenerieren (0xff everywhere, bytes 4..24 and 323..328 zero) but skips the
        /// checksum step, then lets ParameterWerteInAltesReglerabbildKopieren fill the image. The
        /// zeroing matters here because the range parameters are merged in with |=, which cannot
        /// clear a bit that is already set. The DB dictionary is keyed by communicationItem string
        /// here, not by int.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            //Alles auf 0xff setzen
            for (int i = 0; i < Konstanten.cnGroesseDTAbbild; ++i)
            {
                Regler.aDatentraegerabbild[i] = 0xff;
            }
            Regler.aDatentraegerabbild[04] = 0x00;
            Regler.aDatentraegerabbild[05] = 0x00;
            Regler.aDatentraegerabbild[06] = 0x00;
            Regler.aDatentraegerabbild[07] = 0x00;
            Regler.aDatentraegerabbild[08] = 0x00;
            Regler.aDatentraegerabbild[09] = 0x00;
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
        /// Decodes the image into Value strings for each item that is an IBaseParameter with a
        /// communicationItem; all other items are left alone. Every step for an item sits inside
        /// one try with an empty catch, so a missing DB entry, a bad subtype or an offset past the
        /// array leaves that item's Value as it was, and the loop moves on.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter && a_data[i].communicationItem != null)
                    {
                        DB_ENTRY stTreeItem = GetXMLData(a_data[i], dbSPPTabelle);
                        // strType holds the numeric DataType code; strSubType is interpreted per
                        // type in the block below.
                        DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);
                        int nAnzBytes = 0;
                        int nPos = 0;
                        int nPosInVB = 0;
                        int nLength = 0;
                        //Eintrag beim Subtype, Viertypisch
                        int nDatumTDT = 0;
                        double dWert = 0;
                        // nInd is the offset of the second word used by ErrMsgCodeFrom2Reg. It
                        // keeps 99999 unless the subtype supplies a value.
                        int nInd = 99999;// Dynamische Arrays sonst gibt es den Error: Index was outside the bounds of the array

                        // The subtype format depends on the type: a byte count for Text and
                        // ByteArray, a mask selector for ByteWMZ1ModeOrTariff, "bit,offset" for
                        // ErrMsgCodeFrom2Reg, and a bit number otherwise. For "3,120", nPos is 3,
                        // nInd is 120 and nPosInVB is 8. An empty subtype leaves all of these at
                        // their defaults.
                        if (stTreeItem.strSubType != "")
                        {
                            if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                            {
                                nAnzBytes = int.Parse(stTreeItem.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nDatumTDT = int.Parse(stTreeItem.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nLength = stTreeItem.strSubType.IndexOf(',');
                                nInd = int.Parse(stTreeItem.strSubType.Substring(nLength + 1));
                                nPos = int.Parse(stTreeItem.strSubType.Substring(0, nLength));
                                nPosInVB = 1 << nPos;
                            }
                            else
                            {
                                nPos = int.Parse(stTreeItem.strSubType);
                                nPosInVB = 1 << nPos;
                            }
                        }

                        int nWert = 0;
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    // Byte and ByteNoOffset are both read as the raw byte in
                                    // decimal; neither applies an offset here.
                                    a_data[i].Value = (Regler.aDatentraegerabbild[stTreeItem.nPos]).ToString();
                                    break;
                                }
                            case DataType.BitsInByte:
                                {
                                    // Reads a 16-bit word, low byte first on little-endian hosts,
                                    // so bit numbers 8..15 reach into the following byte. With
                                    // bytes 0x00, 0x02 and subtype 9, the word is 0x0200, the mask
                                    // is 0x0200, and shifting right by 9 gives 1. The result is
                                    // always 0 or 1.
                                    nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nPosInVB) >> nPos;
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                }
                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    nWert = 0;
                                    // Tri-state decoding: the same bit is read from the word at
                                    // nPos and from the word at nInd. A cleared bit at nInd yields
                                    // 2 regardless of the value bit; otherwise the result is the
                                    // value bit, 0 or 1. This inverts the writer, where 2 clears
                                    // both bits, 1 sets both and 0 sets only the bit at nInd.
                                    int nWertA = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nPosInVB) >> nPos;
                                    if ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nInd) & nPosInVB) >> nPos == 0)// Nur den Index/Linksposition des Binaerbits ueberpruefen
                                    {
                                        nWert = 2;
                                    }
                                    else
                                    {
                                        nWert = nWertA;
                                    }
                                    a_data[i].Value = nWert.ToString();
                                    break;
                                }
                            case DataType.ByteWMZ1ModeOrTariff:
                                {
                                    // Subtype 1 yields the low seven bits (0..127). Any other
                                    // subtype yields bit 7 as 0 or 128, not as 0 or 1. Byte 0x85
                                    // therefore gives 5 for subtype 1 and 128 otherwise.
                                    if (nDatumTDT == 1)
                                        a_data[i].Value = ((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 127).ToString();
                                    else
                                        a_data[i].Value = ((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 128).ToString();
                                    break;
                                }
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                {
                                    // The read is unsigned, so bytes 0xFF, 0xFF give 65535 rather
                                    // than -1.
                                    nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                    a_data[i].Value = (nWert).ToString();
                                    break;
                                }
                            case DataType.ByteTemp:
                                {
                                    // Raw values 0..234 map to -30..204 by subtracting 30. Raw
                                    // values 235..255 map to -50..-30 by subtracting 285, so raw
                                    // 250 reads as -35.
                                    byte nBvHoch = Regler.aDatentraegerabbild[stTreeItem.nPos];

                                    if (nBvHoch >= 0 && nBvHoch <= 234)
                                        nWert = nBvHoch - 30;
                                    else//255 oder auch anderer Wert
                                        nWert = nBvHoch - 285;
                                    a_data[i].Value = (nWert).ToString();
                                    break;
                                }
                            case DataType.ByteRoomRef:
                                {
                                    // Values are stored in half-unit steps, so raw 41 becomes
                                    // 20.5. ToString uses the current culture, so the decimal
                                    // separator depends on the machine settings.
                                    dWert = (Regler.aDatentraegerabbild[stTreeItem.nPos] / 2.0);
                                    a_data[i].Value = dWert.ToString();
                                    break;
                                }
                            case DataType.DayOfYear:
                                {
                                    nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                    string strDatum = "";
                                    // The high byte is the month and the low byte the day;
                                    // SetDayOfYear turns them into a day of the year. Bytes 0x05,
                                    // 0x03 (word 0x0305) give month 3, day 5, which is 64 in a
                                    // non-leap current year and 65 in a leap year.
                                    SetDayOfYear((nWert >> 8) & 0xFF, (nWert & 0xFF), ref strDatum);
                                    a_data[i].Value = strDatum;
                                    break;
                                }
                            case DataType.Text:
                                {
                                    // Decodes exactly nAnzBytes ASCII bytes and strips NUL padding
                                    // from both ends. Bytes above 0x7F decode to '?'.
                                    string sValue = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stTreeItem.nPos, nAnzBytes);
                                    sValue = sValue.Trim('\0');
                                    a_data[i].Value = sValue;
                                    break;
                                }
                            case DataType.ByteArray:
                                {
                                    // Each byte becomes two upper-case hex characters, so the
                                    // three bytes 0x0A, 0xFF, 0x10 read as "0AFF10".
                                    StringBuilder hexString = new StringBuilder(nAnzBytes * 2);
                                    for (int j = 0; j < nAnzBytes; j++)
                                    {
                                        byte b = Regler.aDatentraegerabbild[j + stTreeItem.nPos];
                                        hexString.Append(HEX_TABLE[b >> 4]);
                                        hexString.Append(HEX_TABLE[b & 0x0F]);
                                    }
                                    a_data[i].Value = hexString.ToString();
                                    break;
                                }
                            // An unknown type code leaves the item's Value unchanged.
                            default:
                                {
                                    break;
                                }
                        }//Ende Switch
                    }//Ende if
                }//Ende try
                catch (Exception ex)
                {

                }
            } //Ende for

        }//Ende ParameterWerteAuslesen

        /// <summary>
        /// Encodes item values into the image for items with a communicationItem, parsing subtypes
        /// the same way as ParameterWerteAuslesen. aDoppelts has one row per number in
        /// aDoppelteSDCEintraegeMitAndererRange: column 0 marks that a hidden or visible item with
        /// that number has been seen, and column 1 stores that item's index in a_data. Failures are
        /// swallowed per item, so a bad entry simply leaves its image bytes as they were.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int[,] aDoppelts = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Only parameters with a communicationItem are encoded; directories and marker
                    // items are passed over.
                    if (a_data[i] is IBaseParameter && a_data[i].communicationItem != null)
                    {
                        DB_ENTRY stTreeItem = new DB_ENTRY();
                        stTreeItem = GetXMLData(a_data[i], dbSPPTabelle);

                        int nSdcNr = Int32.Parse(a_data[i].communicationItem);

                        DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);
                        int nAnzBytes = 0;
                        int nPos = 0;
                        int nPosInVB = 0;
                        int nLength = 0;
                        //Eintrag beim Subtype, Viertypisch
                        int nDatumTDT = 0;
                        // nRedWert is the offset of the enable word for ErrMsgCodeFrom2Reg. It
                        // stays 99999 unless the subtype supplies a value.
                        int nRedWert = 99999;// Dynamische Arrays sonst gibt es den Error: Index was outside the bounds of the array
                        if (stTreeItem.strSubType != "")
                        {
                            if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                            {
                                nAnzBytes = int.Parse(stTreeItem.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nDatumTDT = int.Parse(stTreeItem.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nLength = stTreeItem.strSubType.IndexOf(',');
                                nRedWert = int.Parse(stTreeItem.strSubType.Substring(nLength + 1));
                                nPos = int.Parse(stTreeItem.strSubType.Substring(0, nLength));
                                nPosInVB = 1 << nPos;
                            }
                            else
                            {
                                nPos = int.Parse(stTreeItem.strSubType);
                                nPosInVB = 1 << nPos;
                            }
                        }

                        // bTrue decides whether this item is written. It turns false only for the
                        // first hidden or visible occurrence of a listed duplicate number.
                        bool bTrue = true;
                        byte nNeuerWert = 0;
                        // Only hidden or visible items take part in the duplicate handling. All
                        // other items are written directly.
                        if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                        {
                            //Doppelts Byteeintraege 
                            for (int c = 0; c < aDoppelteSDCEintraegeMitAndererRange.Length; c++)
                            {
                                // The first occurrence in list order is remembered but not
                                // written, and every later occurrence is written. A listed number
                                // that appears on only one hidden or visible item is therefore
                                // never written by this method, and its bytes keep their previous
                                // content.
                                if (nSdcNr == aDoppelteSDCEintraegeMitAndererRange[c])
                                {
                                    bTrue = false;
                                    if (aDoppelts[c,0] == 0)
                                    {
                                        aDoppelts[c,0] = 1;
                                        aDoppelts[c,1] = i;
                                    }
                                    else
                                    {
                                        bTrue = true;
                                        // Duplicates whose values already agree need no
                                        // adjustment; the later item is then written as it is.
                                        if (a_data[i].intValue != a_data[aDoppelts[c,1]].intValue)
                                        {
                                            // An unedited later item, whose intValue equals its
                                            // default, is aligned to the first item's value before
                                            // being written. This changes intValue on the tree
                                            // item itself, not just the bytes in the image.
                                            if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))//Nicht editiert
                                            {//Anstattdessen auf Gleichstand richten
                                                // The value copy applies only to numbers absent from
                                                // aDoppelteSDCEintraegeOhneAndererRange.
                                                if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSdcNr))
                                                {//Alle Sdc Einträge die zueinander passen sollten haben zueinender den gleichen Wert
                                                    a_data[i].intValue = a_data[aDoppelts[c,1]].intValue;
                                                }
                                            }
                                            else
                                            {
                                                // An edited later item pushes its text value back
                                                // onto the first item. This happens only for numbers
                                                // in both lists, and only while the first item lacks
                                                // FlagVisible.
                                                if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nSdcNr) && ((a_data[aDoppelts[c,1]].parameterFlags & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible))
                                                {//Alle Sdc Einträge die zueinander passen sollten haben zueinender den gleichen Wert
                                                    a_data[aDoppelts[c,1]].Value = a_data[i].Value;
                                                }
                                            }
                                        }
                                    }//Ende else
                                }//Ende if
                            }//Ende for
                        }//Umgehung Problem Doppelte SDC Parameter
                        if (bTrue)
                        {
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        // Convert.ToByte throws for values outside 0..255, and the
                                        // catch then skips the item.
                                        nNeuerWert = Convert.ToByte(a_data[i].intValue);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = nNeuerWert;
                                        break;
                                    }
                                case DataType.BitsInByte:
                                    {
                                        // Bit numbers 8..15 are handled on a 16-bit little-endian
                                        // byte pair, and bit numbers 0..7 on the single byte. For
                                        // subtype 10 the mask is 0x400, so bit 2 of the following
                                        // byte is cleared and then set from the value.
                                        if (nPos > 7)// 0-7 1.Byte
                                        {
                                            int nByte = 0;
                                            nNeuerWert = Convert.ToByte(a_data[i].intValue);
                                            nByte = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                            nByte += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;
                                            nByte &= ~(nPosInVB); // erstmal loeschen
                                            // The value is shifted without masking, so it must be
                                            // 0 or 1 to touch only the addressed bit; a value of 2
                                            // would also set the next higher bit.
                                            nByte |= nNeuerWert << nPos;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)nByte;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (byte)(nByte >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)(~(nPosInVB)); // erstmal loeschen
                                            nNeuerWert = Convert.ToByte(a_data[i].intValue);
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)(nNeuerWert << nPos);
                                        }
                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        //Defaultwert fuer Flagbedingungen
                                        int nBit = 0;
                                        // Maps the tri-state value onto a value bit and an enable
                                        // bit: 2 gives 0/0, 1 gives 1/1 and 0 gives 0/1. Any other
                                        // value keeps the 0/0 default, the same as 2.
                                        int nBVjNein = 0;
                                        //Viertypische Bezeichnung auf physikalische Werte repektive Reglerwerte bringen
                                        if (Convert.ToByte(a_data[i].intValue) == 2)
                                        {
                                            nBit = 0;
                                            nBVjNein = 0;
                                        }

                                        if (Convert.ToByte(a_data[i].intValue) == 1)
                                        {
                                            nBit = 1;
                                            nBVjNein = 1;
                                        }

                                        if (Convert.ToByte(a_data[i].intValue) == 0)
                                        {
                                            nBit = 0;
                                            nBVjNein = 1;
                                        }

                                        // Both words are updated at the same bit position: the
                                        // value bit goes to the word at nPos and the enable bit to
                                        // the word at nRedWert. With subtype "3,120", value 0
                                        // clears bit 3 at nPos and sets bit 3 of byte 120.
                                        if (nPos > 7)// 0-7 1.Byte
                                        {
                                            int nByte = 0, nByteUt = 0;
                                            nByte = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                            nByte += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;

                                            nByteUt = Regler.aDatentraegerabbild[nRedWert];
                                            nByteUt += Regler.aDatentraegerabbild[nRedWert + 1] << 8;

                                            nByte &= ~(nPosInVB); // erstmal loeschen
                                            nByteUt &= ~(nPosInVB); // erstmal loeschen

                                            nByte |= nBit << nPos;
                                            nByteUt |= nBVjNein << nPos;

                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)nByte;
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (byte)(nByte >> 8);

                                            Regler.aDatentraegerabbild[nRedWert] = (byte)nByteUt;
                                            Regler.aDatentraegerabbild[nRedWert + 1] = (byte)(nByteUt >> 8);
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)(~(nPosInVB)); // erstmal loeschen
                                            Regler.aDatentraegerabbild[nRedWert] &= (byte)(~(nPosInVB));// erstmal loeschen   

                                            Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)(nBit << nPos);
                                            Regler.aDatentraegerabbild[nRedWert] |= (byte)(nBVjNein << nPos);
                                        }
                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        // Subtype 1 keeps bit 7 and replaces the low seven bits.
                                        // Any other subtype keeps the low seven bits and ORs in
                                        // the value, which ParameterWerteAuslesen reports as 0 or
                                        // 128. The OR is not masked, so a value above 127 in the
                                        // first branch also sets bit 7.
                                        if (nDatumTDT == 1)
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 128);
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) | Convert.ToByte(a_data[i].intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 127);
                                            Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) | Convert.ToByte(a_data[i].intValue));
                                        }
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        int nWert = 0;
                                        // Convert.ToUInt16 limits the value to 0..65535. GetBytes
                                        // on the int yields four bytes, and only the first two are
                                        // copied, which are the low word on little-endian hosts.
                                        // 300 is therefore stored as 0x2C, 0x01.
                                        nWert = (Convert.ToUInt16(a_data[i].intValue));
                                        byte[] shortArray = BitConverter.GetBytes(nWert);
                                        // Das Byte Array daten in byteArray schreiben.
                                        Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        int nWert = 0;
                                        int nEingabeWert = 0;
                                        // Inverts the ByteTemp read: -30..204 become 0..234 by
                                        // adding 30, and other values get 285 added, so -35
                                        // becomes 250. Only -50..-31 land in 235..254, the range
                                        // the read maps back. Values above 204 exceed 255, and
                                        // Convert.ToByte throws.
                                        nEingabeWert = Convert.ToInt16(a_data[i].intValue);
                                        if (nEingabeWert >= -30 && nEingabeWert <= 204)
                                            nWert = nEingabeWert + 30;
                                        else
                                            nWert = nEingabeWert + 285;
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nWert);
                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        // Doubles the value and truncates toward zero: 20.5
                                        // becomes 41, and 20.7 also becomes 41 because 41.4 is
                                        // truncated. Negative values or values above 127.5 make
                                        // Convert.ToByte throw.
                                        int nWert = (int)((a_data[i].doubleValue) * 2.0);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nWert);
                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        // GetDate turns the day of the year back into (month << 8)
                                        // + day, and its low two bytes are copied. Day 64 of a
                                        // non-leap current year is therefore stored as 0x05, 0x03.
                                        int nDate = GetDate(a_data[i].Value);

                                        byte[] shortArray = BitConverter.GetBytes(nDate);
                                        Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        // Bytes beyond the end of the string are zero-filled, and
                                        // text longer than nAnzBytes is cut off. Characters
                                        // outside ASCII are encoded as '?'.
                                        byte[] bData = Encoding.ASCII.GetBytes(a_data[i].Value);
                                        for (int j = 0; j < nAnzBytes; j++)
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + j] = (j < bData.Length) ? bData[j] : (byte)0;
                                        }
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        // Pads the hex text on the right with '0' to two
                                        // characters per byte, then parses each pair. For three
                                        // bytes, "1A2" becomes "1A2000" and is stored as 0x1A,
                                        // 0x20, 0x00. Characters beyond nAnzBytes pairs are
                                        // ignored, and a non-hex pair throws.
                                        int nLengthValue = a_data[i].Value.Length;
                                        string sNewValue = a_data[i].Value;
                                        for (int j = nLengthValue; j < nAnzBytes * 2; j++)
                                        {
                                            sNewValue = sNewValue + "0";
                                        }
                                        for (int j = 0; j < nAnzBytes; j++)
                                        {
                                            Regler.aDatentraegerabbild[stTreeItem.nPos + j] = Convert.ToByte(sNewValue.Substring(j * 2, 2), 16);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }//Ende switch
                        }
                    }//Ende if
                }//Ende try
                catch (Exception ex)
                {

                }
            } //Ende for

        }//Ende ParameterWerteInReglerabbildKopieren


        /// <summary>
        /// Fills the image from Olda_data in two passes. The first pass takes each entry's current
        /// value from the database by Id, skips ids in lisInKonsistenteFlagVar, and merges ids in
        /// fixed ranges as single bits into flag bytes. Other entries are written through
        /// InsertItemToOldAbbild when their DB entry allows offline read or write. Entries whose id
        /// is in liEditierteWerteLautDatei are also queued for the second pass, which runs after
        /// every first-pass write and so has the final say for the bytes it writes.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data,
                                                                    List<ParameterEntry> Olda_data,
                                                                    List<string> liEditierteWerteLautDatei,
                                                                    Reglerabbild Regler,
                                                                    Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            //Parameterentries die nicht zugewiesen werden koennen
            List<ParameterEntry> aNichtZuzuweisendeParameter = new List<ParameterEntry>();

            //Parameterentries die nicht aenderbar sind, aber von anderen Wert haben
            List<ParameterEntry> aNichtAenderbareParameterEntries = new List<ParameterEntry>();

            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {//Wert aktuell                 
                    // Olda_data supplies only Id and communicationItem; the value written is the
                    // current Value of the database parameter with that Id. An Id that is not
                    // numeric or does not lead to an ITreeItem throws, and the catch skips the
                    // entry.
                    ITreeItem para = a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[i].Id)] as ITreeItem;
                    string strAltesDatenbildValue = para.Value;
                    string strAltesDatenbildValueOriginal = strAltesDatenbildValue;
                    // Decimal text is reduced to an integer string. A ".999" fraction rounds the
                    // integer part up, so "4.999" becomes "5"; any other fraction is cut, so "4.5"
                    // becomes "4". strAltesDatenbildValueOriginal keeps the full text for
                    // ByteRoomRef and Text.
                    if (strAltesDatenbildValue.Contains("."))
                    {
                        if (strAltesDatenbildValue.Contains(".999"))
                        {
                            strAltesDatenbildValue = ((Int32.Parse(strAltesDatenbildValue.Substring(0, strAltesDatenbildValue.IndexOf('.'))))+1).ToString();
                        }
                        else
                        {
                            strAltesDatenbildValue = strAltesDatenbildValue.Substring(0, strAltesDatenbildValue.IndexOf('.'));
                        }
                    }


                    int nParaNr =  Int32.Parse( Olda_data[i].Id);

                    if (!lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))//Check Konsistente Bits im Aldeb
                    {
                        //Hier muessen noch ein paar Bits für die Sensoren begehbar manipuliert werden
                        if (nParaNr > 300 && nParaNr < 324)
                        {//Eingabebytes in einen speziellen Bytebereich kopieren
                            // Range ids are merged bit by bit with |=, which relies on the bytes
                            // zeroed by AltesReglerAbbildGenerieren. Ids 301..323 go to bytes
                            // 4..6: id 309 gives count 9, byte 4 + 9 / 8 = 5 and bit 9 % 8 = 1.
                            // The value is shifted without masking, so it must be 0 or 1.
                            int nCount = (nParaNr - 300);
                            int nPos = 4 + (nCount / 8);
                            int nShifting = nCount % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(Int32.Parse(strAltesDatenbildValue) << nShifting);
                        }
                        else if (nParaNr > 400 && nParaNr < 424)
                        {//Binservbyte
                            // Ids 401..423 land in bytes 7..9 in the same way; id 401 is byte 7,
                            // bit 1.
                            int nCount = (nParaNr - 400);
                            int nPos = 7 + (nCount / 8);
                            int nShifting = nCount % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(Int32.Parse(strAltesDatenbildValue) << nShifting);
                        }
                        else if (nParaNr > 2300 && nParaNr < 2324)
                        {//Virt Selekteelemente
                            // nIndex is the id minus 500, so id 2301 gives nIndex 1801, byte 25 +
                            // 1801 / 8 = 250 and bit 1801 % 8 = 1. The bit is cleared before it is
                            // set because byte 250 is not among the bytes zeroed beforehand.
                            int nIndex = (nParaNr - 500);
                            int nPos = 25 + (nIndex / 8);
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] &= (byte)~(1 << nShifting);
                            Regler.aDatentraegerabbild[nPos] |= (byte)(Int32.Parse(strAltesDatenbildValue) << nShifting);
                        }
                        else if (nParaNr > 600 && nParaNr < 624)
                        {//Zeitprogramme
                            // Ids 601..623 fill bytes 10..12, ids 701..723 bytes 13..15, ids
                            // 801..823 bytes 16..18, ids 901..923 bytes 19..21 and ids 1001..1023
                            // bytes 22..24. In each range the byte offset is (id minus the range
                            // start) / 8 and the bit is that difference % 8, so id 617 becomes
                            // byte 12, bit 1.
                            int nIndex = (nParaNr - 600);
                            int nPos = 10 + (nIndex / 8);//  10 aldeb index der beim Datenbild 0->ab hier die Zeitprogrammbytes sind
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)(Int32.Parse(strAltesDatenbildValue) << nShifting);
                        }
                        else if (nParaNr > 700 && nParaNr < 724)
                        {//Handbetriebsflags
                            int nIndex = (nParaNr - 700);
                            int nPos = 13 + (nIndex / 8);
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)((Int32.Parse(strAltesDatenbildValue)) << nShifting);
                        }
                        else if (nParaNr > 800 && nParaNr < 824)
                        {//Antriebdflags
                            int nIndex = (nParaNr - 800);
                            int nPos = 16 + (nIndex / 8);
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)((Int32.Parse(strAltesDatenbildValue)) << nShifting);
                        }
                        else if (nParaNr > 900 && nParaNr < 924)
                        {//OT Zustaende
                            int nIndex = (nParaNr - 900);
                            int nPos = 19 + (nIndex / 8);
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)((Int32.Parse(strAltesDatenbildValue)) << nShifting);
                        }
                        else if (nParaNr > 1000 && nParaNr < 1024)
                        {//WMZ
                            int nIndex = (nParaNr - 1000);
                            int nPos = 22 + (nIndex / 8);
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)((Int32.Parse(strAltesDatenbildValue)) << nShifting);
                        }
                        else if (nParaNr > 2412 && nParaNr < 2436)
                        { //Sensorunterdrueckung
                            // Ids 2413..2435 map to bytes 323..325 with bit (id - 2412) % 8. Id
                            // 2420 gives index 8, which is byte 324, bit 0.
                            int nIndex = (nParaNr - 2412);
                            int nPos = 323 + (nIndex / 8);
                            int nShifting = nIndex % 8;
                            Regler.aDatentraegerabbild[nPos] |= (byte)((Int32.Parse(strAltesDatenbildValue)) << nShifting);
                        }
                        else
                        {//Sdc Eintraege
                            // Any other id is treated as an SDC entry. Ids listed in
                            // liEditierteWerteLautDatei are queued for the second pass whether or
                            // not they are written now.
                            if (liEditierteWerteLautDatei.Contains(nParaNr.ToString()))
                            {
                                aNichtAenderbareParameterEntries.Add(Olda_data[i]);
                            }

                            // The DB lookup uses the communicationItem string. Entries without a
                            // DB entry are collected in aNichtZuzuweisendeParameter and are not
                            // written.
                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                            {
                                DB_ENTRY aktDb = dbSPPTabelle[Olda_data[i].communicationItem];
                                if (aktDb.bOfflineWrite || aktDb.bOfflineRead)
                                {
                                    string strComItemSensor = Olda_data[i].communicationItem;
                                    DB_ENTRY stTreeItem = dbSPPTabelle[strComItemSensor];
                                    // ByteRoomRef and Text receive the unrounded text, and every
                                    // other type the integer form. "20.5" therefore stays 20.5 for
                                    // a room reference but becomes "20" for a plain byte.
                                    InsertItemToOldAbbild((DataType)Int32.Parse(stTreeItem.strType), ((DataType)Int32.Parse(stTreeItem.strType) == DataType.ByteRoomRef || (DataType)Int32.Parse(stTreeItem.strType) == DataType.Text) ? strAltesDatenbildValueOriginal : strAltesDatenbildValue, stTreeItem, Regler, Olda_data[i]);
                                }
                            }
                            else
                                aNichtZuzuweisendeParameter.Add(Olda_data[i]);
                        }
                    }                    
                }//Ende try
                catch (Exception ex)
                {

                }

            }//Ende for

            // The consistent-flag ids are turned into "&n" strings, so "10" becomes "&10", for
            // comparison with the communicationItem of queued entries.
            List<string> lisAktuelleKonsistenteSDCEintraege = new List<string>();

            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                lisAktuelleKonsistenteSDCEintraege.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
            }

            for (int i = 0; i < aNichtAenderbareParameterEntries.Count; i++)
            {
                try
                {
                // Queued entries that refer to one of those flags through "&n" are not rewritten
                // in the second pass.
                if (lisAktuelleKonsistenteSDCEintraege.Contains(aNichtAenderbareParameterEntries[i].communicationItem))
                {
                    continue;
                }

                // The value is read and rounded again exactly as in the first pass.
                ITreeItem para = a_data[0].database.currentParameterTable.parameters[Int32.Parse(aNichtAenderbareParameterEntries[i].Id)] as ITreeItem;
                string strAltesDatenbildValue = para.Value;
                string strAltesDatenbildValueOriginal = strAltesDatenbildValue;
                if (strAltesDatenbildValue.Contains("."))
                {
                    if (strAltesDatenbildValue.Contains(".999"))
                    {
                        strAltesDatenbildValue = ((Int32.Parse(strAltesDatenbildValue.Substring(0, strAltesDatenbildValue.IndexOf('.')))) + 1).ToString();
                    }
                    else
                    {
                        strAltesDatenbildValue = strAltesDatenbildValue.Substring(0, strAltesDatenbildValue.IndexOf('.'));
                    }
                }
                if (dbSPPTabelle.ContainsKey(aNichtAenderbareParameterEntries[i].communicationItem))
                {
                    // In this pass only bOfflineWrite permits a write; bOfflineRead alone, which
                    // was enough in the first pass, is not.
                    if (dbSPPTabelle[aNichtAenderbareParameterEntries[i].communicationItem].bOfflineWrite)
                    {
                        string strComItemSensor = aNichtAenderbareParameterEntries[i].communicationItem;
                        DB_ENTRY stTreeItem = dbSPPTabelle[strComItemSensor];
                        InsertItemToOldAbbild((DataType)Int32.Parse(stTreeItem.strType), ((DataType)Int32.Parse(stTreeItem.strType) == DataType.ByteRoomRef || (DataType)Int32.Parse(stTreeItem.strType) == DataType.Text) ? strAltesDatenbildValueOriginal : strAltesDatenbildValue, stTreeItem, Regler, aNichtAenderbareParameterEntries[i]);
                    }
                }
                else
                {
                    //Parameters die im .nce auf einen SDC wert verweisen
                    string strcommItem = aNichtAenderbareParameterEntries[i].communicationItem.Replace("&", "");
                    // A communicationItem that is not a DB key is read as "&id", pointing at
                    // another Olda_data entry. That entry's communicationItem selects the DB slot,
                    // but the value written is the queued entry's own value. Only the first entry
                    // with a matching Id is used.
                    for (int j = 0; j < Olda_data.Count; j++)
                    {
                        if (Olda_data[j].Id == strcommItem)
                        {
                            string strSensorDaten = Olda_data[j].communicationItem;
                            if (dbSPPTabelle.ContainsKey(strSensorDaten))
                            {
                                if (dbSPPTabelle[strSensorDaten].bOfflineWrite)
                                {
                                    DB_ENTRY stTreeItem = dbSPPTabelle[strSensorDaten];
                                    InsertItemToOldAbbild((DataType)Int32.Parse(stTreeItem.strType), ((DataType)Int32.Parse(stTreeItem.strType) == DataType.ByteRoomRef || (DataType)Int32.Parse(stTreeItem.strType) == DataType.Text) ? strAltesDatenbildValueOriginal : strAltesDatenbildValue, stTreeItem, Regler, aNichtAenderbareParameterEntries[i]);
                                }
                            }
                            break;
                        }
                    }
                }        
                }
                catch (Exception)
                {
                }
            }
        }//Ende ParameterWerteInAltesReglerabbildKopieren

        /// <summary>
        /// Writes one string value at dbEntry.nPos according to nDatentyp. Unlike the tree-item
        /// writers, it parses strings and takes lengths and bit numbers straight from strSubType.
        /// ErrMsgCodeFrom2Reg and types without a case below write nothing. Exceptions are not
        /// caught here; they end in the caller's per-entry catch.
        /// </summary>
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, ParameterEntry Olda_data)
        {
            byte nNeuerWert = 0;
            switch (nDatentyp)
            {
                case (DataType.Byte):
                case (DataType.ByteNoOffset):
                    {
                        // A string containing any hex letter is parsed as hexadecimal, and every
                        // other string as decimal. "1F" becomes 31, while "10" stays 10, not 16.
                        if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                        {
                            nNeuerWert = Convert.ToByte(sValue, 16);
                        }
                        else
                        {
                            nNeuerWert = Convert.ToByte(sValue);
                        }
                        Regler.aDatentraegerabbild[dbEntry.nPos] = nNeuerWert;
                        break;
                    }
                case (DataType.BitsInByte):
                    {

                        // strSubType is the bit number, so an empty subtype makes Int32.Parse
                        // throw. Bits 8..15 are set in a little-endian byte pair, as in the other
                        // writers.
                        int nSubType = Int32.Parse(dbEntry.strSubType);
                        int nPosInVB = 1 << nSubType;
                        if (nSubType > 7)// 0-7 1.Byte
                        {
                            int nByte = 0;
                            nNeuerWert = Convert.ToByte(sValue);
                            nByte = Regler.aDatentraegerabbild[dbEntry.nPos];
                            nByte += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                            nByte &= ~(nPosInVB); // erstmal loeschen
                            nByte |= nNeuerWert << nSubType;
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nByte;
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nByte >> 8);
                        }
                        else
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos] &= (byte)(~(nPosInVB)); // erstmal loeschen
                            nNeuerWert = Convert.ToByte(sValue);
                            Regler.aDatentraegerabbild[dbEntry.nPos] |= (byte)(nNeuerWert << nSubType);
                        }
                        break;
                    }
                // The parameter id, not the subtype, selects which part of the byte changes. Id
                // 832 keeps bit 7 and sets the low seven bits from the value; id 856 keeps the low
                // seven bits and ORs in the value. Any other id writes nothing.
                case (DataType.ByteWMZ1ModeOrTariff):
                    {
                        //Flag 856 soll von wintrovis nach alte gestartet werde und 832 soll von alte nach wintrovis gehen
                        if (Olda_data.Id == "832")
                        {
                            //meist nur ueberschreibung Bit7 
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & 128);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | Convert.ToByte(sValue));
                        }
                        if (Olda_data.Id == "856")
                        {
                            //meist nur ueberschreibung Bit7 856->Bitanzahl4
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) & 127);
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)((Regler.aDatentraegerabbild[dbEntry.nPos]) | Convert.ToByte(sValue));
                        }
                        break;
                    }
                case (DataType.ErrMsgCodeFrom2Reg):
                    {
                        break;
                    }
                case (DataType.Int16Intel):
                case (DataType.Int16IntelMDBReg):
                    {
                        int nWert = 0;
                        // Convert.ToUInt16 parses the string as decimal and throws outside
                        // 0..65535.
                        nWert = (Convert.ToUInt16(sValue));
                        byte[] shortArray = BitConverter.GetBytes(nWert);
                        // Das Byte Array daten in byteArray schreiben.
                        Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                case (DataType.ByteTemp):
                    {
                        int nWert = 0;
                        int nEingabeWert = 0;
                        // Uses the same mapping as for tree items: values -30..204 get 30 added,
                        // and other values get 285 added before the byte conversion.
                        nEingabeWert = Convert.ToInt16(sValue);
                        if (nEingabeWert >= -30 && nEingabeWert <= 204)
                            nWert = nEingabeWert + 30;
                        else
                            nWert = nEingabeWert + 285;

                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert);
                        break;
                    }
                case (DataType.ByteRoomRef):
                    {
                        // The string is parsed with the invariant culture, so it must use '.' as
                        // its decimal separator; "20.5" becomes 41.
                        int nWert = (int)((Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture)) * 2.0);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert);
                        break;
                    }
                case (DataType.DayOfYear):
                    {
                        // sValue must be a day of the current year; GetDate throws for days past
                        // the end of the year.
                        int nDate = GetDate(sValue);    
                        byte[] shortArray = BitConverter.GetBytes(nDate);
                        Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                        break;
                    }
                case (DataType.Text):
                    {
                        // The length comes from strSubType; shorter text is zero-padded and longer
                        // text is cut off.
                        int nLaenge = Int32.Parse(dbEntry.strSubType);

                        byte[] bData = Encoding.ASCII.GetBytes(sValue);
                        for (int j = 0; j < nLaenge; j++)
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos + j] = (j < bData.Length) ? bData[j] : (byte)0;
                        }
                        break;
                    }
                case (DataType.ByteArray):
                    {
                        // Uses the same right-padding with '0' and pairwise hex parsing as
                        // ParameterWerteInReglerabbildKopieren.
                        int nLaenge = Int32.Parse(dbEntry.strSubType);

                        int nLengthValue = sValue.Length;
                        string sNewValue = sValue;
                        for (int j = nLengthValue; j < nLaenge * 2; j++)
                        {
                            sNewValue = sNewValue + "0";
                        }
                        for (int j = 0; j < nLaenge; j++)
                        {
                            Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(sNewValue.Substring(j * 2, 2), 16);
                        }
                        break;
                    }
            }
        }//Ende InsertItemToOldAbbild

        #region EinzelnerParameter
        /// <summary>
        /// Hier wird ein einzelner Parameterwert editiert
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="Regler"></param>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler,Dictionary<int,DB_ENTRY> dbSPPTabelle)
        {
            // Encodes one item like ParameterWerteInReglerabbildKopieren, but without the
            // IBaseParameter test, the flag test and the duplicate handling, so listed duplicate
            // numbers are written directly. Every exception is swallowed, so the caller gets no
            // signal of a failed write.
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stTreeItem = new DB_ENTRY();
                    stTreeItem = GetXMLData(a_data, dbSPPTabelle);

                    int nSdcNr = Int32.Parse(a_data.communicationItem);

                    int nNormaleint = 1;
                    
                    DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);
                    int nAnzBytes = 0;
                    int nPos = 0;
                    int nPosInVB = 0;
                    int nLength = 0;
                    //Eintrag beim Subtype, Viertypisch
                    int nDatumTDT = 0;
                    int nRedWert = 99999;// Dynamische Arrays sonst gibt es den Error: Index was outside the bounds of the array
                    if (stTreeItem.strSubType != "")
                    {
                        if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                        {
                            nAnzBytes = int.Parse(stTreeItem.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nDatumTDT = int.Parse(stTreeItem.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nLength = stTreeItem.strSubType.IndexOf(',');
                            nRedWert = int.Parse(stTreeItem.strSubType.Substring(nLength + 1));
                            nPos = int.Parse(stTreeItem.strSubType.Substring(0, nLength));
                            nPosInVB = 1 << nPos;
                        }
                        else
                        {
                            nPos = int.Parse(stTreeItem.strSubType);
                            nPosInVB = 1 << nPos;
                        }
                    }


                    byte nNeuerWert = 0;
                    if (nNormaleint != 0)
                    {
                        // These cases repeat the encodings of
                        // ParameterWerteInReglerabbildKopieren. A change to one format has to be
                        // made here, there, in InsertItemToOldAbbild and in the matching readers.
                        switch (nDatentyp)
                        {

                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    nNeuerWert = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = nNeuerWert;
                                    break;
                                }
                            case DataType.BitsInByte:
                                {
                                    if (nPos > 7)// 0-7 1.Byte
                                    {
                                        int nByte = 0;
                                        nNeuerWert = Convert.ToByte(a_data.intValue);
                                        nByte = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                        nByte += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;
                                        nByte &= ~(nPosInVB); // erstmal loeschen
                                        nByte |= nNeuerWert << nPos;
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)nByte;
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (byte)(nByte >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)(~(nPosInVB)); // erstmal loeschen
                                        nNeuerWert = Convert.ToByte(a_data.intValue);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)(nNeuerWert << nPos);
                                    }
                                    break;
                                }
                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    //Defaultwert fuer Flagbedingungen
                                    int nBit = 0;
                                    int nBVjNein = 0;
                                    //Viertypische Bezeichnung auf physikalische Werte repektive Reglerwerte bringen
                                    if (Convert.ToByte(a_data.intValue) == 2)
                                    {
                                        nBit = 0;
                                        nBVjNein = 0;
                                    }

                                    if (Convert.ToByte(a_data.intValue) == 1)
                                    {
                                        nBit = 1;
                                        nBVjNein = 1;
                                    }

                                    if (Convert.ToByte(a_data.intValue) == 0)
                                    {
                                        nBit = 0;
                                        nBVjNein = 1;
                                    }

                                    if (nPos > 7)// 0-7 1.Byte
                                    {
                                        int nByte = 0, nByteUt = 0;
                                        nByte = Regler.aDatentraegerabbild[stTreeItem.nPos];
                                        nByte += Regler.aDatentraegerabbild[stTreeItem.nPos + 1] << 8;

                                        nByteUt = Regler.aDatentraegerabbild[nRedWert];
                                        nByteUt += Regler.aDatentraegerabbild[nRedWert + 1] << 8;

                                        nByte &= ~(nPosInVB); // erstmal loeschen
                                        nByteUt &= ~(nPosInVB); // erstmal loeschen

                                        nByte |= nBit << nPos;
                                        nByteUt |= nBVjNein << nPos;

                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)nByte;
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + 1] = (byte)(nByte >> 8);

                                        Regler.aDatentraegerabbild[nRedWert] = (byte)nByteUt;
                                        Regler.aDatentraegerabbild[nRedWert + 1] = (byte)(nByteUt >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] &= (byte)(~(nPosInVB)); // erstmal loeschen
                                        Regler.aDatentraegerabbild[nRedWert] &= (byte)(~(nPosInVB));// erstmal loeschen   

                                        Regler.aDatentraegerabbild[stTreeItem.nPos] |= (byte)(nBit << nPos);
                                        Regler.aDatentraegerabbild[nRedWert] |= (byte)(nBVjNein << nPos);
                                    }
                                    break;
                                }
                            case DataType.ByteWMZ1ModeOrTariff:
                                {
                                    if (nDatumTDT == 1)
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 128);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) | Convert.ToByte(a_data.intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 127);
                                        Regler.aDatentraegerabbild[stTreeItem.nPos] = (byte)((Regler.aDatentraegerabbild[stTreeItem.nPos]) | Convert.ToByte(a_data.intValue));
                                    }
                                    break;
                                }
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                {
                                    int nWert = 0;
                                    nWert = (Convert.ToUInt16(a_data.intValue));
                                    byte[] shortArray = BitConverter.GetBytes(nWert);
                                    // Das Byte Array daten in byteArray schreiben.
                                    Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                    break;
                                }
                            case DataType.ByteTemp:
                                {
                                    int nWert = 0;
                                    int nEingabeWert = 0;
                                    nEingabeWert = Convert.ToInt16(a_data.intValue);
                                    if (nEingabeWert >= -30 && nEingabeWert <= 204)
                                        nWert = nEingabeWert + 30;
                                    else
                                        nWert = nEingabeWert + 285;

                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nWert);
                                    break;
                                }
                            case DataType.ByteRoomRef:
                                {
                                    int nWert = (int)((a_data.doubleValue) * 2.0);
                                    Regler.aDatentraegerabbild[stTreeItem.nPos] = Convert.ToByte(nWert);
                                    break;
                                }
                            case DataType.DayOfYear:
                                {
                                    int nDate = GetDate(a_data.Value);

                                    byte[] shortArray = BitConverter.GetBytes(nDate);
                                    Array.Copy(shortArray, 0, Regler.aDatentraegerabbild, stTreeItem.nPos, 2);
                                    break;
                                }
                            case DataType.Text:
                                {
                                    byte[] bData = Encoding.ASCII.GetBytes(a_data.Value);
                                    for (int j = 0; j < nAnzBytes; j++)
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + j] = (j < bData.Length) ? bData[j] : (byte)0;
                                    }
                                    break;
                                }
                            case DataType.ByteArray:
                                {
                                    //nAnzBytes = Byteanazahl
                                    int nLengthValue = a_data.Value.Length;
                                    string sNewValue = a_data.Value;
                                    for (int j = nLengthValue; j < nAnzBytes * 2; j++)
                                    {
                                        sNewValue = sNewValue + "0";
                                    }
                                    for (int j = 0; j < nAnzBytes; j++)
                                    {
                                        Regler.aDatentraegerabbild[stTreeItem.nPos + j] = Convert.ToByte(sNewValue.Substring(j * 2, 2), 16);
                                    }
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }//Ende switch
                    }
                }//Ende if
            }//Ende try
            catch (Exception ex)
            {
            }//Ende try catch em
        }//Ende EinzelnenParameterWertInReglerabbildKopieren
        #endregion

        #region HilfsmethodenInsertItemWerte
        /// <summary>
        /// Looks up the DB entry by the numeric communicationItem. A non-numeric item throws
        /// FormatException and a missing key throws KeyNotFoundException; every caller shown here
        /// runs it inside a try.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nCommItem = Convert.ToInt32(stTreeItem.communicationItem);
            return dbSPPTabelle[nCommItem];
        }

        /// <summary>
        /// Adds the lengths of the months before nMonth in the current calendar year to nDay and
        /// passes the sum back through strDatex; the return value is always 0. Month 3, day 5 gives
        /// 31 + 28 + 5 = 64, or 65 in a leap year. Month 0 or 1 returns just the day, and month 14
        /// or above makes DaysInMonth throw.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {

            int iCounter = 1, nDays = 0;
            for (; iCounter < nMonth; iCounter++)
            {
                nDays += DateTime.DaysInMonth(DateTime.Now.Year, iCounter);
            }
            nDays += nDay;
            strDatex = nDays.ToString();
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// Inverts SetDayOfYear. It sums the current year's month lengths until the total reaches
        /// the day, subtracts the last month again to get the day within that month, and packs the
        /// result as (month &lt;&lt; 8) + day. For day 64 in a non-leap year, the totals 31, 59, 90
        /// first reach 64 at month 3; 90 - 31 = 59 leaves day 5, giving 0x0305. A day past the end
        /// of the year walks to month 13, where DaysInMonth throws. Day 0 yields 0x0100.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nCounter = 1, nDay = 0, nTest = 0;
            int nTageImJahr = Convert.ToInt32(strDatum);

            // Im Prinzip nach der Methode Try&Error vorgehen am Ende ist der aCounter der Monat
            // und nDay ist der Tag im Monat der Monat wird dafür benutzt vom Regler aus month und day zu  errechnen
            for (; ; )
            {
                nTest += DateTime.DaysInMonth(DateTime.Now.Year, nCounter);

                if (nTest >= nTageImJahr)
                    break;

                ++nCounter;
            }
            //zuviel subtrahieren
            nTest -= DateTime.DaysInMonth(DateTime.Now.Year, nCounter);
            //tage im Monat
            nDay = nTageImJahr - nTest;
            //Monat und Tag zu einem Integer konvertieren
            return (nCounter << 8) + nDay;
        }//GetDate
        #endregion

        #region Verriegelungen
        /// <summary>
        /// Metode sorgt für die Verriegelungen 
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="Regler"></param>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Applies the visibility data to the tree items by walking a_data with one cursor,
            // action, through a fixed layout. After the STARTREGLERABBILD marker come the CO
            // blocks, then the PA blocks, the Zeitprogramm directories, the HANDBETRIEBANFANG
            // block and the WMZ conversion block. The counts in Regler.stSichtbarkeit decide how
            // many items each block consumes, so they must match the item list exactly; a mismatch
            // shifts every later assignment. stVer is a copy of the struct and is only read.
            int action = 0;

            int i, j, k, nCONr = 0;
            int nParameterID = 0;

            Verriegelungen stVer = Regler.stSichtbarkeit;

            // The loop stops one item past the marker because of the post-increment. Without a
            // marker, the indexer throws past the end of the list, outside any try.
            while (a_data[action++].name != "STARTREGLERABBILD"){}

            try
            {
                for (i = 0; i < stVer.nCOAnzahl; ++i)
                {
                    // A CO with bSichtbar 1 sets FlagVisible on its directory item; any other
                    // value clears it.
                    COStruct stCO = stVer.astCOs[i];

                    if (stCO.bSichtbar == (byte)1)
                    {
                        a_data[action].directoryFlags = a_data[action].directoryFlags | TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[action].directoryFlags = a_data[action].directoryFlags & ~TDirectoryFlags.FlagVisible;
                    }

                    ++action;

                    // The item after the directory carries the CO number in its name, which is
                    // used below for the CO 9 special case. A name that does not parse as an
                    // integer throws, and the catch rethrows it.
                    nCONr = Convert.ToInt32(a_data[action].name);

                    ++action;

                    // Each FB item gets FlagVisible from its CO, and FlagHide is cleared only when
                    // the FB itself is visible. The cursor then skips two items, the FB item and
                    // the one after it, to reach the FB's parameters.
                    for (j = 0; j < stCO.nFBAnzahl; ++j)
                    {
                        if (stCO.bSichtbar == (byte)1)
                        {
                            a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagVisible;
                        }
                        FBStruct stFB = stCO.astFBs[j];

                        if (stFB.bSichtbar == (byte)1)
                        {
                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagHide;
                        }

                        action += 2;

                        // With no parameter count, every item up to FBPARAMETERENDE takes the CO's
                        // visibility and is hidden, and the marker itself is then skipped.
                        if (stFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[action].name != "FBPARAMETERENDE")
                            {
                                if (stCO.bSichtbar == (byte)1)
                                {
                                    a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagVisible;
                                }
                                a_data[action++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            ++action; //FBParameterENDE übergehen
                        }
                        else
                        {
                            // Otherwise exactly nFBParameterAnzahl items are taken, each hidden
                            // unless its aFBParameterSichtbar byte is 1. The item right after them
                            // is skipped as the FBPARAMETERENDE marker, so apart from the case
                            // below, no further parameters may sit there.
                            for (k = 0; k < stFB.nFBParameterAnzahl; ++k)
                            {
                                if (stCO.bSichtbar == (byte)1)
                                {
                                    a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagVisible;
                                }

                                if (stFB.aFBParameterSichtbar[k] == (byte)1)
                                {
                                    a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagHide;
                                }
                                ++action;
                            } // for k

                            //da der FB Kanalfunktion nicht alle Parameter beschrieben hat 
                            //HIER NOCH DEN REST BESCHREIBEN

                            if ((j == 19) && (stFB.nFBParameterAnzahl == 3) && (nCONr == 9))
                            {
                                // For FB index 19 of CO 9 with three parameters, the next five
                                // items, if the end marker has not been reached yet, are hidden
                                // and made invisible. Any of them carrying a range-error or limit
                                // flag gets its Value reset to the default, and then those flags
                                // are cleared.
                                if (a_data[action].name != "FBPARAMETERENDE")
                                {
                                    for (int a = 0; a < 5; ++a)
                                    {//FB anzahl weitere showpara  
                                        a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagHide;
                                        a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagVisible;
                                        if ((a_data[action].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)
                                        {
                                            a_data[action].Value = a_data[action].defaultValue;
                                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                        }
                                        ++action;
                                    }
                                }
                            }
                            ++action; //FBParameterENDE übergehen
                        }
                    } // for j
                }  //for i
            }//Ende try
            catch (Exception ex)
            {
                // Rethrowing ends the whole method, so no later block is processed after a failure
                // in the CO blocks.
                throw ex;
            }                        
                                      
           
            try
            { /*Hier nur die Anwenderbaumtabellen*/
                /*---------- Anwenderparameter ----------*/
                for (i = 0; i < stVer.nPAAnzahl; ++i)
                {
                    // PA blocks start right after the last CO block. Each consists of a directory
                    // item, an item whose name is the area number, and then nParameterAnzahl
                    // parameter items.
                    PAStruct stPA = stVer.astPAs[i];

                    if (stPA.bSichtbar == (byte)1)
                    {
                        a_data[action].directoryFlags = a_data[action].directoryFlags | TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[action].directoryFlags = a_data[action].directoryFlags & ~TDirectoryFlags.FlagVisible;
                    }

                    ++action;

                    // Area number 5 forces its directory visible regardless of bSichtbar. A name
                    // that is not an integer throws and is rethrown below.
                    if (Convert.ToInt32(a_data[action].name) == 5)
                    {
                        a_data[action - 1].directoryFlags = a_data[action - 1].directoryFlags | TDirectoryFlags.FlagVisible;
                    }

                    ++action;

                    for (j = 0; j < stPA.nParameterAnzahl; ++j)
                    {
                        // A parameter is shown only when both its area byte and its own byte are
                        // 1; otherwise it is hidden and made invisible.
                        if ((stPA.bSichtbar == (byte)1) && (stPA.aPAParameterSichtbar[j] == (byte)1))
                        {
                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagHide;
                            a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagVisible;

                        }
                        else
                        {
                            a_data[action].parameterFlags = a_data[action].parameterFlags | TParameterFlags.FlagHide;
                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagVisible;
                            TParameterFlags colorgreen = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Items named PAPARAMETERDUMMY are left as they are at this point. For
                            // a hidden parameter whose SDC number is in
                            // aDoppelteSDCEintraegeMitAndererRange and that carries
                            // FlagRangeError, the error and limit flags are cleared, Value is
                            // reset to the default, and doubleValue is clamped to
                            // minValue..maxValue. A default of 120 with maxValue 100 ends as 100.
                            if (a_data[action].name != "PAPARAMETERDUMMY")
                            {
                                nParameterID = Int32.Parse(a_data[action].communicationItem);

                                for (int a = 0; a < aDoppelteSDCEintraegeMitAndererRange.Length; a++)
                                {
                                    if (nParameterID == aDoppelteSDCEintraegeMitAndererRange[a])
                                    {
                                        a_data[action].parameterFlags = a_data[action].parameterFlags & ~TParameterFlags.FlagVisible;

                                        if (((int)a_data[action].parameterFlags & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                                        {//readonly
                                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~colorgreen;
                                            a_data[action].parameterFlags = a_data[action].parameterFlags & ~(TParameterFlags.FlagRangeError);
                                            a_data[action].Value = a_data[action].defaultValue;
                                            if (double.Parse(a_data[action].Value) < a_data[action].minValue)
                                            {
                                                a_data[action].doubleValue = a_data[action].minValue;
                                            }
                                            else if (double.Parse(a_data[action].Value) > a_data[action].maxValue)
                                            {
                                                a_data[action].doubleValue = a_data[action].maxValue;
                                            }
                                        }
                                    }
                                }
                            }//Ende if
                        }//Ende else
                        ++action;
                    }//Ende for j
                } //Ende for i
            
            }//Ende try
            catch (Exception ex)
            {
                throw ex;
            }

            // Each Zeitprogramm byte is applied to the next item, searched from the current
            // cursor, whose runtime type name contains DIRECTORYTABLE when compared in upper case.
            // An nAnzahlZeitprogramme above 10 indexes past aSichtbar and throws, and these loops
            // are not inside a try.
            byte[] Zeitprogrammsichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;
            for (i = 0; i < (Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme); ++i)
            {
                while (!a_data[action].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) ++action;

                if (Zeitprogrammsichtbar[i] == (byte)1)
                {
                    a_data[action].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[action].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }

                ++action;
            }//Ende for
            // The loop covers nAnzahlItems - 1 items after HANDBETRIEBANFANG, where byte i belongs
            // to the i-th item after the marker. Only FlagVisible changes here; FlagHide is left
            // as it was.
            byte[] Handbetriebsichtbar = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

            while (a_data[action].name != "HANDBETRIEBANFANG") ++action;
            ++action;
            //Ueberspringen des Handbetriebeintrags(Directorytable)
            for (i = 0; i < (Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems-1); ++i)
            {
                if (Handbetriebsichtbar[i] == (byte)1)
                {
                    a_data[action].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else

                {
                    a_data[action].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                ++action;
            }//Ende for


            //Einheiten fuer Wmz(Menge 99)
            if (action < a_data.Count)
            {
                // The WMZ block is optional: if no ANFANGWMZCONVERSION item follows, the method
                // returns without changing anything further.
                while (a_data[action].name != "ANFANGWMZCONVERSION")
                {
                    ++action;
                    if (action >= a_data.Count)
                        return;
                }

                // Items 1..4 after the marker are read as on/off switches, where any non-zero
                // intValue counts as on, and items 5..7 as visibility values. Items 8..11, 12..15
                // and 16..19 form three groups of four parameters, so at least 19 items must
                // follow the marker or the indexer throws.
                int enableWMZ = a_data[(action) + 1].intValue;
                bool enableWMZ1 = true;
                if (enableWMZ == 0)
                    enableWMZ1 = false;

                int enableWMZ2 = a_data[(action) + 2].intValue;
                bool enableWMZ2x = true;
                if (enableWMZ2 == 0)
                    enableWMZ2x = false;

                int enableWMZ3 = a_data[(action) + 3].intValue;
                bool enableWMZ3x = true;
                if (enableWMZ3 == 0)
                    enableWMZ3x = false;

                int enableWMZ4 = a_data[(action) + 4].intValue;
                bool enableWMZ4x = true;
                if (enableWMZ4 == 0)
                    enableWMZ4x = false;

                int visibilityWMZ1 = a_data[(action) + 5].intValue;
                int visibilityWMZ2 = a_data[(action) + 6].intValue;
                int visibilityWMZ3 = a_data[(action) + 7].intValue;

                // Groups 12..15 and 16..19 start hidden and invisible; group 8..11 keeps its flags
                // unless a branch below moves them.
                for (int c = 0; c < 4; c++)
                {
                    a_data[(action) + 12 + c].parameterFlags |= TParameterFlags.FlagHide; //alt
                    a_data[(action) + 12 + c].parameterFlags &= ~TParameterFlags.FlagVisible;

                    a_data[(action) + 12 + 4 + c].parameterFlags |= TParameterFlags.FlagHide; //neu
                    a_data[(action) + 12 + 4 + c].parameterFlags &= ~TParameterFlags.FlagVisible;

                }


                // With switches 1 and 3 on and visibility 2 equal to 0, both groups stay hidden.
                if ((enableWMZ1 && enableWMZ3x) && (visibilityWMZ2 == 0))
                {
                    for (int c = 0; c < 4; c++)
                    {
                        a_data[(action) + 12 + c].parameterFlags |= TParameterFlags.FlagHide; //alt
                        a_data[(action) + 12 + c].parameterFlags &= ~TParameterFlags.FlagVisible;

                        a_data[(action) + 12 + 4 + c].parameterFlags |= TParameterFlags.FlagHide; //neu
                        a_data[(action) + 12 + 4 + c].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
                // With switches 1 and 2 on and visibility 1 equal to 0, group 12..15 takes the
                // flags of group 8..11, which is then hidden together with group 16..19.
                if ((enableWMZ1 && enableWMZ2x) && (visibilityWMZ1 == 0))
                {
                    for (int c = 0; c < 4; c++)
                    {
                        a_data[(action) + 12 + c].parameterFlags = a_data[(action) + 8 + c].parameterFlags;

                        a_data[(action) + 8 + c].parameterFlags |= TParameterFlags.FlagHide; //alt
                        a_data[(action) + 8 + c].parameterFlags &= ~TParameterFlags.FlagVisible;

                        a_data[(action) + 12 + 4 + c].parameterFlags |= TParameterFlags.FlagHide; //neu
                        a_data[(action) + 12 + 4 + c].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
                // With switches 1 and 4 on and visibility 3 equal to 0, group 16..19 takes the
                // flags of group 8..11 instead, and the other two groups are hidden. If the
                // previous branch also ran, group 8..11 is already hidden at this point, so all
                // three groups end hidden.
                if ((enableWMZ1 && enableWMZ4x) && (visibilityWMZ3 == 0))
                {
                    for (int c = 0; c < 4; c++)
                    {
                        a_data[(action) + 12 + 4 + c].parameterFlags = a_data[(action) + 8 + c].parameterFlags;
                        a_data[(action) + 8 + c].parameterFlags |= TParameterFlags.FlagHide; //alt
                        a_data[(action) + 8 + c].parameterFlags &= ~TParameterFlags.FlagVisible;

                        a_data[(action) + 12 + c].parameterFlags |= TParameterFlags.FlagHide; //neu
                        a_data[(action) + 12 + c].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
            }//Ende if

        }//End VerriegelungenAuslesen()

        /// <summary>
        /// Methode für das begehbar machen(readonly un sichtbarmachung von Parameters) von ungewollten Menge 44 Invalidwerten
        /// </summary>
        /// <param name="a_data">irgendeine Liste von Parameters</param>
        /// <param name="ni">der zu editierende Parameter als Int32 Wert in der Liste zu finden</param>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // For SDC numbers in aSDCEintraegeFBParameterOhneRangeError, an item carrying
            // FlagRangeError loses that flag and both limit flags, while its value is not changed.
            // Any other item is left untouched, and a non-numeric communicationItem ends in the
            // swallowed exception.
            try
            {
                int nSdcEintrag = Int32.Parse(a_data[ni].communicationItem);

                TParameterFlags colorgreen = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int a = 0; a < aSDCEintraegeFBParameterOhneRangeError.Length; a++)
                {
                    if (nSdcEintrag == aSDCEintraegeFBParameterOhneRangeError[a])
                    {
                        // The read-only mark (FlagRangeError, as in the later versions).
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {//Read-only schreiben

                            //readonly(bit 0) und icon 0Bit14+Bit08 farblich aendern
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~colorgreen;
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~TParameterFlags.FlagRangeError;
                        }
                    }
                }//Ende for
            }
            catch (Exception ex)
            {

            }//Ende try catch
        }//ErrorFlagsFBParameterUeberpruefen
        #endregion


        #region DefaultParameterAuslesen
        /// <summary>
        /// Lese Methode, die die Parameter informationen auf ein Dictionary dcDefaults auftraegt.
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="Regler"></param>
        /// <param name="dbSPPTabelle"></param>
        /// <param name="dcDefaults"></param>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<Int32, DB_ENTRY> dbSPPTabelle, Dictionary<Int32, string> dcDefaults)
        {
            // Decodes an image into dcDefaults, keyed by parameter id, with the same per-type
            // rules as ParameterWerteAuslesen; existing keys are overwritten. In normal protocol
            // mode, the DB entry comes from the item's own communicationItem. Without a current
            // protocol (index -1), only a Convert operation uses the convertParameters dictionary
            // stored in the AppDomain, which maps parameter id to SDC number; in any other
            // operation every item is skipped.
            int Compare = -1;
            // The cast and the operating-mode lookup run before the loop's try, so their failures
            // reach the caller.
            CBaseDatabase db = (CBaseDatabase)a_data[0].database;

            bool normalProtocoll = false;
            Dictionary<int, string> convertedParaDict = null;
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                if ((db.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() == TTV4Action.Convert)
                {
                    convertedParaDict = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                normalProtocoll = true;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int paranr = (a_data[i] as IBaseParameter).id;
                        if (!normalProtocoll)
                        {
                            // An id missing from the dictionary, or mapped to null, is skipped; a
                            // mapped value must parse as an integer.
                            if (convertedParaDict != null && convertedParaDict.ContainsKey(paranr))
                            {
                                if (convertedParaDict[paranr] != null)
                                {
                                    Compare = Convert.ToInt32(convertedParaDict[paranr]);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Items without a communicationItem get -1 and are then skipped by the
                            // test below.
                            Compare = a_data[i].communicationItem != null ? Convert.ToInt32(a_data[i].communicationItem) : -1;
                        }

                        if (Compare != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stTreeItem;
                            if (Compare != -1)
                            {
                                // A mapped number is resolved through the Utility.GetXMLData
                                // overload from the other namespace, which takes the number
                                // directly. A mapped value of -1 falls back to the item's own
                                // communicationItem.
                                stTreeItem = Trovis5578_2_TV4.Utility.GetXMLData(Compare, dbSPPTabelle);
                            }
                            else
                            {
                                stTreeItem = GetXMLData(a_data[i], dbSPPTabelle);
                            }

                            DataType nDatentyp = (DataType)int.Parse(stTreeItem.strType);
                            int nAnzBytes = 0;
                            int nPos = 0;
                            int nPosInVB = 0;
                            int nLength = 0;
                            int nDatumTDT = 0;
                            double dWert = 0;
                            int nRedWert = 99999;// Dynamische Arrays sonst gibt es den Error: Index was outside the bounds of the array

                            if (stTreeItem.strSubType != "")
                            {
                                if ((nDatentyp == DataType.Text) || (nDatentyp == DataType.ByteArray))
                                {
                                    nAnzBytes = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nDatumTDT = int.Parse(stTreeItem.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nLength = stTreeItem.strSubType.IndexOf(',');
                                    nRedWert = int.Parse(stTreeItem.strSubType.Substring(nLength + 1));
                                    nPos = int.Parse(stTreeItem.strSubType.Substring(0, nLength));
                                    nPosInVB = 1 << nPos;
                                }
                                else
                                {
                                    nPos = int.Parse(stTreeItem.strSubType);
                                    nPosInVB = 1 << nPos;
                                }
                            }
                            int nWert = 0;
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    {
                                        // Each case mirrors the matching case of
                                        // ParameterWerteAuslesen, but stores the text in
                                        // dcDefaults instead of the item's Value.
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[stTreeItem.nPos].ToString();
                                        break;
                                    }
                                case DataType.BitsInByte:
                                    {
                                        nWert = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nPosInVB) >> nPos;
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                        break;
                                    }
                                case DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        //Defaultwert fuer Flagbedingungen
                                        nWert = 0;
                                        // As in the reader, a cleared enable bit at nRedWert
                                        // yields 2 regardless of the value bit.
                                        int bitvalue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos) & nPosInVB) >> nPos;
                                        // Nur den Index(vierarg)/Linksposition des Binaerbits ueberpruefen
                                        if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nRedWert) & nPosInVB) >> nPos) == 0)
                                        {
                                            nWert = 2;
                                        }
                                        else
                                        {
                                            nWert = bitvalue;
                                        }
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = nWert.ToString();
                                        break;
                                    }
                                case DataType.ByteWMZ1ModeOrTariff:
                                    {
                                        if (nDatumTDT == 1)
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 127).ToString();
                                        else
                                            dcDefaults[(a_data[i] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stTreeItem.nPos]) & 128).ToString();
                                        break;
                                    }
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    {
                                        nWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (nWert).ToString();
                                        break;
                                    }
                                case DataType.ByteTemp:
                                    {
                                        byte nBvHoch = Regler.aDatentraegerabbild[stTreeItem.nPos];

                                        if (nBvHoch >= 0 && nBvHoch <= 234)
                                            nWert = nBvHoch - 30;
                                        else
                                            nWert = nBvHoch - 285;
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = (nWert).ToString();
                                        break;
                                    }
                                case DataType.ByteRoomRef:
                                    {
                                        dWert = (Regler.aDatentraegerabbild[stTreeItem.nPos] / 2.0);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = dWert.ToString();
                                        break;
                                    }
                                case DataType.DayOfYear:
                                    {
                                        nWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stTreeItem.nPos);
                                        string strDatum = "";
                                        SetDayOfYear((nWert >> 8) & 0xFF, (nWert & 0xFF), ref strDatum);
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = strDatum;
                                        break;
                                    }
                                case DataType.Text:
                                    {
                                        string sValue = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stTreeItem.nPos, nAnzBytes);
                                        sValue = sValue.Trim('\0');
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = sValue;
                                        break;
                                    }
                                case DataType.ByteArray:
                                    {
                                        StringBuilder hexString = new StringBuilder(nAnzBytes * 2);
                                        for (int j = 0; j < nAnzBytes; j++)
                                        {
                                            byte b = Regler.aDatentraegerabbild[j + stTreeItem.nPos];
                                            hexString.Append(HEX_TABLE[b >> 4]);
                                            hexString.Append(HEX_TABLE[b & 0x0F]);
                                        }
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = hexString.ToString();
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }//Ende switch
                        }
                    }//Ende if
                }//Ende try
                catch (Exception ex)
                {

                }
            } //Ende for

        }//Ende DefaultWerteAuslesen
        #endregion
    }//Ende class
}//Ende namespace
