/*
 * Converts parameter values between a flat list of tree items and an 8192-byte device image, and
 * sets the items' visibility flags from a packed visibility structure. A parameter finds its slot
 * through its communicationItem, which keys a DB_ENTRY in dbSPPTabelle. That entry holds a byte
 * position, a DataType code, and a subtype giving a length, a bit offset, or an offset plus a
 * second position. ReglerdatenImportieren decodes the image into item values and then applies
 * visibility, ReglerAbbildGenerieren builds a fresh image and encodes the values into it, and
 * DefaultWerteAuslesen decodes into a dictionary. The visibility walk needs the items in a fixed
 * order marked by named items.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis5578_3_TV4;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace IXRIRIO.RENVOTIXAnbindung_260
{
    /// <summary>
    /// Reglerabbild is a struct passed by value, but its arrays are references, so the bytes these
    /// static methods write into aDatentraegerabbild are the caller's own.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// Packed without padding, the marshalled layout is 1 + 4 + 60 = 65 bytes. The array must
        /// hold exactly 60 entries for ByValArray marshalling, which the constructor provides.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen treats only the value 1 as visible; any other byte counts as
            /// hidden.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of aPAParameterSichtbar entries, and of consecutive tree items, that
            /// VerriegelungenAuslesen walks for this block; a count above 60 runs past the array.
            /// </summary>
            public int nParameterAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;

            /// <summary>
            /// A default-initialised struct would leave the array null; this constructor allocates
            /// it so the struct can be indexed and marshalled. The count parameter is a byte
            /// widened into the int field.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new byte[60];
            }
        }

        /// <summary>
        /// The packed size is 1 + 4 + 30 = 35 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// When zero, VerriegelungenAuslesen ignores aFBParameterSichtbar and instead hides
            /// every item up to the next FBPARAMETERENDE marker.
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
        }

        /// <summary>
        /// The packed size is 1 + 4 + 48 × 35 = 1685 bytes, because each FBStruct is stored inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public byte bSichtbar;
            /// <summary>
            /// How many leading entries of astFBs VerriegelungenAuslesen walks; values above 48 run
            /// past the array.
            /// </summary>
            public int nFBAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public FBStruct[] astFBs;

            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;
                this.astFBs = new FBStruct[48];

                // Every slot is filled because a default FBStruct element would carry a null
                // array, failing both marshalling and indexing.
                for (int i = 0; i < 48; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// The packed size is 4 + 10 = 14 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Number of aSichtbar entries applied to time-program directories; each entry consumes
            /// the next directory table found in the list.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;

            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// The packed size is 4 + 50 = 54 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen applies nAnzahlItems − 1 entries, so a count of 5 uses
            /// aSichtbar[0] to aSichtbar[3].
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;

            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// Visibility layout read by VerriegelungenAuslesen: 13 CO blocks and 13 PA blocks stored
        /// inline, then time programs and manual-operation items. Packed, it comes to 4 + 13 × 1685
        /// + 4 + 13 × 65 + 14 + 54 = 22826 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Only the first nCOAnzahl of the 13 astCOs are walked; likewise only the first
            /// nPAAnzahl of astPAs.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public COStruct[] astCOs;

            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Allocates all nested arrays down to each FBStruct so every fixed-size array has its
            /// marshalled length; the two arguments only set the counters.
            /// </summary>
            public Verriegelungen(
                int nCOAnzahlPar = 0,
                int nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;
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
        /// The packed size is 14 + 256 = 270 bytes; the constructor allocates both arrays at their
        /// marshalled lengths.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] anAAInputList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] anInUseSensors;

            public GlobalsStruct(int size)
            {
                this.anAAInputList = new byte[14];
                this.anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// Full device image: the 8192 raw bytes followed by the visibility and global blocks, 8192
        /// + 22826 + 270 = 31288 bytes when marshalled. Positions into aDatentraegerabbild come
        /// from the DB_ENTRY nPos values in dbSPPTabelle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)]
            public byte[] aDatentraegerabbild;
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;
            
            /// <summary>
            /// Callers need this constructor rather than default(Reglerabbild), which leaves every
            /// array null so that the first index in any method here throws.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                this.aDatentraegerabbild = new byte[8192];
                this.stSichtbarkeit = new Verriegelungen(0, 0);
                this.stGlobals = new GlobalsStruct(0);
            }
        }

        /// <summary>
        /// Values are decoded before visibility because VerriegelungenAuslesen reads intValue of
        /// items, such as the one with id 20802 and those after ANFANGWMZCONVERSION, that
        /// ParameterWerteAuslesen has just set. An exception from either step reaches the caller.
        /// </summary>
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
                VerriegelungenAuslesen(a_data, Regler);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Erstellt ein Reglerabbild aus den Parameterwerten
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Filling with 0xFF leaves every byte that no parameter claims, and the unused bits of
            // shared bit words, set to 1.
            int nIndex = 0;
            for (nIndex = 0; nIndex < 8192; nIndex++)
            {
                Regler.aDatentraegerabbild[nIndex] = 0xFF;
            }
            // Three fixed ranges are then cleared to zero: 0x04 to 0x1B (24 bytes), 0x143 to 0x151
            // (15 bytes) and 0x172 to 0x195 (36 bytes). Parameters mapped into these bytes are
            // written later and replace the zeros, while bit parameters there keep zero in their
            // untouched bits.
            Regler.aDatentraegerabbild[0x4] = 0x0;
            Regler.aDatentraegerabbild[0x5] = 0x0;
            Regler.aDatentraegerabbild[0x6] = 0x0;
            Regler.aDatentraegerabbild[0x7] = 0x0;
            Regler.aDatentraegerabbild[0x8] = 0x0;
            Regler.aDatentraegerabbild[0x9] = 0x0;
            Regler.aDatentraegerabbild[0xa] = 0x0;
            Regler.aDatentraegerabbild[0xb] = 0x0;
            Regler.aDatentraegerabbild[0xc] = 0x0;
            Regler.aDatentraegerabbild[0xd] = 0x0;
            Regler.aDatentraegerabbild[0xe] = 0x0;
            Regler.aDatentraegerabbild[0xf] = 0x0;
            Regler.aDatentraegerabbild[0x10] = 0x0;
            Regler.aDatentraegerabbild[0x11] = 0x0;
            Regler.aDatentraegerabbild[0x12] = 0x0;
            Regler.aDatentraegerabbild[0x13] = 0x0;
            Regler.aDatentraegerabbild[0x14] = 0x0;
            Regler.aDatentraegerabbild[0x15] = 0x0;
            Regler.aDatentraegerabbild[0x16] = 0x0;
            Regler.aDatentraegerabbild[0x17] = 0x0;
            Regler.aDatentraegerabbild[0x18] = 0x0;
            Regler.aDatentraegerabbild[0x19] = 0x0;
            Regler.aDatentraegerabbild[0x1a] = 0x0;
            Regler.aDatentraegerabbild[0x1b] = 0x0;

            Regler.aDatentraegerabbild[0x143] = 0x0;
            Regler.aDatentraegerabbild[0x144] = 0x0;
            Regler.aDatentraegerabbild[0x145] = 0x0;
            Regler.aDatentraegerabbild[0x146] = 0x0;
            Regler.aDatentraegerabbild[0x147] = 0x0;
            Regler.aDatentraegerabbild[0x148] = 0x0;
            Regler.aDatentraegerabbild[0x149] = 0x0;
            Regler.aDatentraegerabbild[0x14a] = 0x0;
            Regler.aDatentraegerabbild[0x14b] = 0x0;
            Regler.aDatentraegerabbild[0x14c] = 0x0;
            Regler.aDatentraegerabbild[0x14d] = 0x0;
            Regler.aDatentraegerabbild[0x14e] = 0x0;
            Regler.aDatentraegerabbild[0x14f] = 0x0;
            Regler.aDatentraegerabbild[0x150] = 0x0;
            Regler.aDatentraegerabbild[0x151] = 0x0;

            Regler.aDatentraegerabbild[0x172] = 0x0;
            Regler.aDatentraegerabbild[0x173] = 0x0;
            Regler.aDatentraegerabbild[0x174] = 0x0;
            Regler.aDatentraegerabbild[0x175] = 0x0;
            Regler.aDatentraegerabbild[0x176] = 0x0;
            Regler.aDatentraegerabbild[0x177] = 0x0;
            Regler.aDatentraegerabbild[0x178] = 0x0;
            Regler.aDatentraegerabbild[0x179] = 0x0;
            Regler.aDatentraegerabbild[0x17a] = 0x0;
            Regler.aDatentraegerabbild[0x17b] = 0x0;
            Regler.aDatentraegerabbild[0x17c] = 0x0;
            Regler.aDatentraegerabbild[0x17d] = 0x0;
            Regler.aDatentraegerabbild[0x17e] = 0x0;
            Regler.aDatentraegerabbild[0x17f] = 0x0;
            Regler.aDatentraegerabbild[0x180] = 0x0;
            Regler.aDatentraegerabbild[0x181] = 0x0;
            Regler.aDatentraegerabbild[0x182] = 0x0;
            Regler.aDatentraegerabbild[0x183] = 0x0;
            Regler.aDatentraegerabbild[0x184] = 0x0;
            Regler.aDatentraegerabbild[0x185] = 0x0;
            Regler.aDatentraegerabbild[0x186] = 0x0;
            Regler.aDatentraegerabbild[0x187] = 0x0;
            Regler.aDatentraegerabbild[0x188] = 0x0;
            Regler.aDatentraegerabbild[0x189] = 0x0;
            Regler.aDatentraegerabbild[0x18a] = 0x0;
            Regler.aDatentraegerabbild[0x18b] = 0x0;
            Regler.aDatentraegerabbild[0x18c] = 0x0;
            Regler.aDatentraegerabbild[0x18d] = 0x0;
            Regler.aDatentraegerabbild[0x18e] = 0x0;
            Regler.aDatentraegerabbild[0x18f] = 0x0;
            Regler.aDatentraegerabbild[0x190] = 0x0;
            Regler.aDatentraegerabbild[0x191] = 0x0;
            Regler.aDatentraegerabbild[0x192] = 0x0;
            Regler.aDatentraegerabbild[0x193] = 0x0;
            Regler.aDatentraegerabbild[0x194] = 0x0;
            Regler.aDatentraegerabbild[0x195] = 0x0;

            // The database file name comes from the first protocol table: "DatabaseFilename" if
            // present, otherwise "DatabaseFile" plus ".xml", so "X" becomes "X.xml". A null
            // "DatabaseFile" gives just ".xml", since string concatenation treats null as empty.
            string strDbFileName = a_data[0].database.currentMainTable.sdcProtcolTables[0].getCommunicationParameterValue("DatabaseFilename");
            strDbFileName = (strDbFileName != null) ? strDbFileName : a_data[0].database.currentMainTable.sdcProtcolTables[0].getCommunicationParameterValue("DatabaseFile") + ".xml";
            string strTopic = a_data[0].database.currentMainTable.sdcProtcolTables[0].getCommunicationParameterValue("Topic");
            XmlDocument xmldoc = new XmlDocument();
            // The XML file is looked up in the parent of the module directory and is loaded again
            // on every call.
            xmldoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + @"\..\" + strDbFileName);
            XmlElement xmlelement = xmldoc.DocumentElement;
            // Selects the Geraeteliste whose Topic child equals the topic, then uses the text of
            // its Tabelle child as an element name. If nothing matches, SelectSingleNode returns
            // null and the chained call throws a NullReferenceException.
            XmlNode xmlnodeTables = xmlelement.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strTopic)).SelectSingleNode("./Tabelle");
            // Finds the element of that name whose ID child is 130 and reads its Position child as
            // a decimal int, which becomes the byte offset for the next write.
            int nPosTabelleAnlagenkennzeichen = int.Parse(xmlelement.SelectSingleNode(string.Format("descendant::{0}[ID='130']", xmlnodeTables.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Writes parameter 130's intValue as two unsigned bytes in BitConverter order, low
            // byte first on little-endian machines. Values outside 0–65535 make Convert.ToUInt16
            // throw an OverflowException. A mapped parameter sharing these bytes overwrites them
            // in the next step.
            Array.Copy(BitConverter.GetBytes(System.Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, nPosTabelleAnlagenkennzeichen, 2);
            // Runs last so mapped values replace the fill pattern; a parameter failure there
            // surfaces as its InvalidOperationException.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Liest die Parameterwerte beim Reinladen einer Datei aus dem SDC-Merker   
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nSDCID = -1;
            CBaseDatabase tmpBaseDatabase = (CBaseDatabase)a_data[0].database;
            Dictionary<int, string> toBeRevisedParameters = null;
            // With no current protocol (index −1), nothing is decoded and the item values stay as
            // they are; DefaultWerteAuslesen treats the same case as offline instead.
            if (tmpBaseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }
            IDictionary<int, IBaseParameter> tmpParameterTable = tmpBaseDatabase.versionTableInternal.currentParameterTable.parameters;
            // The operating mode must be an IOperatingMode; otherwise the as-cast yields null and
            // getAction throws before the loop starts.
            TTV4Action operatingMode = (tmpBaseDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            if (tmpParameterTable != null && operatingMode == TTV4Action.Convert)
            {
                // Only in Convert mode is the AppDomain entry "convertParameters" used. It maps
                // parameter ids to SDC ids as strings and supplies a slot for items that have no
                // communicationItem.
                toBeRevisedParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }

            for (int i = 0; i < a_data.Count; i++)
            {
                // Each item is decoded in its own try with an empty catch. A missing table entry,
                // bad subtype or out-of-range position leaves that item's Value unchanged, and the
                // loop moves on.
                try
                {
                    if (a_data[i] as IBaseParameter != null)
                    {
                        int id = (a_data[i] as IBaseParameter).id;
                        // An empty or non-numeric communicationItem makes Convert.ToInt32 throw
                        // here, which skips the item.
                        nSDCID = (a_data[i].communicationItem != null) ? Convert.ToInt32(a_data[i].communicationItem) : -1;
                        if (nSDCID == -1 && toBeRevisedParameters != null && toBeRevisedParameters.ContainsKey(id) && toBeRevisedParameters[id] != null)
                        {
                            nSDCID = Convert.ToInt32(toBeRevisedParameters[id]);
                        }
                        // The GetXMLData path below is taken only when communicationItem is
                        // present but parses to −1; it then looks up key −1.
                        if (nSDCID != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stParameter;
                            if (nSDCID != -1)
                            {
                                stParameter = Utility.GetXMLData(nSDCID, dbSPPTabelle);
                            }
                            else
                            {
                                stParameter = GetXMLData(a_data[i], dbSPPTabelle);
                            }
                            // strType holds the DataType code as decimal text; a non-numeric value
                            // throws and skips the item.
                            DataType tmpDataTypeEnumConstant = (DataType)int.Parse(stParameter.strType);
                            int nLength = 0;
                            int nOffset = 0;
                            int nBit = 0;
                            int nCommaPosition = 0;
                            int nMonatsByte = 0;
                            double doubleButtons;
                            // 99999 lies beyond the 8192-byte image, so an ErrMsgCodeFrom2Reg
                            // entry without a subtype fails at the backup read and the item is
                            // skipped.
                            int nPositionBackup = 99999;


                            // The subtype is a byte length for ByteArray and Text, and a selector
                            // for ByteWMZ1ModeOrTariff. For ErrMsgCodeFrom2Reg it is
                            // "offset,backupPosition": "3,512" gives nOffset 3, nBit 8 and
                            // nPositionBackup 512. Otherwise it is a bit offset, and an empty
                            // subtype leaves length, offset and mask at 0.
                            if (stParameter.strSubType != "")
                            {
                                if (tmpDataTypeEnumConstant == DataType.ByteArray || tmpDataTypeEnumConstant == DataType.Text)
                                {
                                    nLength = int.Parse(stParameter.strSubType);
                                }
                                else if (tmpDataTypeEnumConstant == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nMonatsByte = int.Parse(stParameter.strSubType);
                                }
                                else if (tmpDataTypeEnumConstant == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nCommaPosition = stParameter.strSubType.IndexOf(',');
                                    nPositionBackup = int.Parse(stParameter.strSubType.Substring(nCommaPosition + 1));
                                    nOffset = int.Parse(stParameter.strSubType.Substring(0, nCommaPosition));
                                    nBit = 1 << nOffset;
                                }
                                else
                                {
                                    nOffset = int.Parse(stParameter.strSubType);
                                    nBit = 1 << nOffset;
                                }
                            }

                            switch (tmpDataTypeEnumConstant)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // The raw byte is shown as its decimal value, 0–255.
                                    a_data[i].Value = Regler.aDatentraegerabbild[stParameter.nPos].ToString();
                                    break;
                                case DataType.BitsInByte:
                                    // A 16-bit word is read so that offsets 8 to 15 reach the
                                    // following byte. Bytes 0x00, 0x02 with offset 9 give word
                                    // 0x0200, mask 0x200 and value 1. The read needs nPos + 1
                                    // inside the image.
                                    int bitValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameter.nPos) & nBit) >> nOffset;
                                    a_data[i].Value = bitValue.ToString();
                                    break;
                                // Two bits combine into three states: a backup bit of 0 gives 2,
                                // otherwise the main bit gives 0 or 1. This matches the writer,
                                // which stores 2 as (0,0), 1 as (1,1) and 0 as (0,1).
                                case DataType.ErrMsgCodeFrom2Reg:
                                    int nTEMP = 0;
                                    int mainBit = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameter.nPos) & nBit) >> nOffset;
                                    if ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nPositionBackup) & nBit) >> nOffset == 0)
                                    {
                                        nTEMP = 2;
                                    }
                                    else
                                    {
                                        nTEMP = mainBit;
                                    }
                                    a_data[i].Value = nTEMP.ToString();
                                    break;
                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 gives the low seven bits; any other selector
                                    // gives the top bit unshifted, so byte 0x85 yields 5 or 128.
                                    if (nMonatsByte == 1)
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[stParameter.nPos] & 0x7f).ToString();
                                    }
                                    else
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[stParameter.nPos] & 0x80).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Read as unsigned, so the result is 0–65535.
                                    int nWERT2 = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stParameter.nPos);
                                    a_data[i].Value = nWERT2.ToString();
                                    break;
								// Bytes 0–234 map to −30…204 and bytes 235–255 map to −50…−30;
								// byte 20 gives −10 and byte 250 gives −35.
								case DataType.ByteTemp:
									int nOrigValue2 = Regler.aDatentraegerabbild[stParameter.nPos];
                                    nWERT2 = ((nOrigValue2 >= 0) && (nOrigValue2 <= 234)) ? nOrigValue2 - 30 : nOrigValue2 - 285;
                                    a_data[i].Value = nWERT2.ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half steps, so byte 45 gives 22.5. double.ToString follows
                                    // the current culture, so the decimal separator may be a
                                    // comma.
                                    doubleButtons = (Regler.aDatentraegerabbild[stParameter.nPos] & 0xFF);
									doubleButtons = (doubleButtons / 2.0);
                                    a_data[i].Value = doubleButtons.ToString();
                                    break;
                                case DataType.DayOfYear:
									// The high byte is the month and the low byte the day: word
									// 0x020F is 15 February, which SetDayOfYear turns into "46".
									int nCombinedValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameter.nPos);
                                    string strDate = "";
                                    SetDayOfYear((nCombinedValue >> 8) & 0xFF, (nCombinedValue & 0xFF), ref strDate);
                                    a_data[i].Value = strDate;
                                    break;
                                case DataType.Text:
                                    // nLength ASCII bytes are decoded and zero padding is trimmed
                                    // from both ends; bytes above 127 decode as '?'.
                                    string strArray = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stParameter.nPos, nLength).Trim((char)0x0);
                                    a_data[i].Value = strArray;
                                    break;
                                case DataType.ByteArray:
                                    int nPos = 0;
                                    // Each byte becomes two uppercase hex digits via HEX_TABLE, so
                                    // bytes 0x1F, 0xA0 give "1FA0".
                                    StringBuilder temp = new StringBuilder(nLength * 2);
                                    for (nPos = 0; nPos < nLength; nPos++)
                                    {
										int bv = Regler.aDatentraegerabbild[nPos + stParameter.nPos];
                                        temp.Append(HEX_TABLE[bv >> 4]);
                                        temp.Append(HEX_TABLE[bv & 0x0f]);
                                    }
                                    a_data[i].Value = temp.ToString();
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
        /// Werte aus TV4 Datenbasis lesen und in das Geraeteabbild kopieren
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // The item whose value is written. It starts as the current item and may be replaced
            // by one chosen among the parameters sharing its SDC id.
            IBaseParameter paramToBeCopied;
            IOperatingMode operatingMode = (IOperatingMode)a_data[0].database.getAdditionalValue("OperatingMode");
            operatingMode.getUserLevel();
			TTV4Action operatingModeAction = operatingMode.getAction();
			List<int> processedSDCIds = new List<int>();
            // The first failure is kept while the remaining items are still written, so one bad
            // value does not stop the rest. After the loop, that failure is thrown once as the
            // inner exception of an InvalidOperationException.
            Exception ersterFehler = null;
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    // Non-parameters and items without a communicationItem are skipped. A
                    // communicationItem absent from dbSPPTabelle makes GetXMLData throw, which
                    // counts as a failure.
                    if (a_data[i] as IBaseParameter != null && !string.IsNullOrEmpty(a_data[i].communicationItem))
                    {
                        DB_ENTRY stParameter = new DB_ENTRY();
                        stParameter = GetXMLData(a_data[i], dbSPPTabelle);
                        int communicationItem = int.Parse(a_data[i].communicationItem);
                        DataType tmpDataTypeEnumConstant = (DataType)int.Parse(stParameter.strType);
                        int nLength = 0;
                        int nOffset = 0;
                        int nWERT = 0;
                        int nMonatsByte = 0;
                        int nCommaPosition = 0;
                        int nBit = 0;
                        int nPositionBackup = 99999;
                        if (stParameter.strSubType != "")
                        {
                            if (tmpDataTypeEnumConstant == DataType.ByteArray || tmpDataTypeEnumConstant == DataType.Text)
                            {
                                nLength = int.Parse(stParameter.strSubType);
                            }
                            else if (tmpDataTypeEnumConstant == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nMonatsByte = int.Parse(stParameter.strSubType);
                            }
                            else if (tmpDataTypeEnumConstant == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nCommaPosition = stParameter.strSubType.IndexOf(',');
                                nPositionBackup = int.Parse(stParameter.strSubType.Substring(nCommaPosition + 1));
                                nOffset = int.Parse(stParameter.strSubType.Substring(0, nCommaPosition));
                                nBit = 1 << nOffset;
                            }
                            else
                            {
                                nOffset = int.Parse(stParameter.strSubType);
                                nBit = 1 << nOffset;
                            }
                        }
                        bool processItem = true;
                        paramToBeCopied = (IBaseParameter)a_data[i];
                        // Collects all parameters whose communicationItem text equals the current
                        // one, including the current item. The query is deferred, so every Count()
                        // or First() below scans a_data again.
                        var allItems_Pos = from c in a_data where ((c as IBaseParameter) != null) && (c.communicationItem == a_data[i].communicationItem) select c;
                        allItems_Pos = allItems_Pos.Distinct();
                        // Each duplicate is visited in turn and writes the same slot, so the image
                        // keeps the value chosen on the last visit. Flags and values changed on an
                        // earlier visit feed into later choices.
                        if (allItems_Pos.Count() > 1)
                        {
                            if (aDoppelteSDCEintraegeMitAndererRange.Contains(communicationItem))
                            {
								// validItems carry none of the range-error, lower-limit or
								// upper-limit flags; visibleItems lack FlagHide.
								var validItems = allItems_Pos.Where(x => (x.parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) == TParameterFlags.None);
								var visibleItems = allItems_Pos.Where(x => (x.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.None);
                                if (operatingModeAction == TTV4Action.Convert || operatingModeAction == TTV4Action.ImportExport)
                                {
                                    // When every duplicate is valid, the first visible one wins,
                                    // falling back to the first in list order.
                                    if (validItems.Count() == allItems_Pos.Count())
                                    {
                                        if (visibleItems.Count() != 0)
                                            paramToBeCopied = (IBaseParameter)visibleItems.First();
                                        else
                                            paramToBeCopied = (IBaseParameter)allItems_Pos.First();
                                    }
                                    else
                                    {
                                        // With no valid duplicate, First() throws and the empty
                                        // catch keeps the current item as the source.
                                        try
                                        {
                                            paramToBeCopied = (IBaseParameter)validItems.First();
                                        }
                                        catch { }
                                        // Every duplicate with a range or limit flag is reset to
                                        // its defaultValue and has those flags cleared, so it
                                        // counts as valid on later visits.
                                        foreach (var item in allItems_Pos)
                                        {
                                            IBaseParameter tempBaseParam = item as IBaseParameter;
                                            if (((tempBaseParam as ITreeItem).parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != TParameterFlags.None)
                                            {
                                                (tempBaseParam as ITreeItem).Value = (tempBaseParam as ITreeItem).defaultValue;
                                                (tempBaseParam as ITreeItem).parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                                            }
                                        }
                                    }
                                    
                                }
                                else
                                {
                                    // Outside Convert and ImportExport, the first duplicate in
                                    // list order is written, whatever its flags.
                                    paramToBeCopied = (IBaseParameter)allItems_Pos.First();
                                }
                                processedSDCIds.Add(communicationItem);
                            }
                            else if (aDoppelteSDCEintraegeOhneAndererRange.Contains(communicationItem))
                            {
								var visibleItems = allItems_Pos.Where(x => (x.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.None);
								// In Convert mode, the chosen value is copied into every
								// duplicate, hidden ones included, so all items sharing this SDC
								// id end with the same value.
								if (operatingModeAction == TTV4Action.Convert)
                                {
									if (visibleItems.Count() != 0)
                                        paramToBeCopied = (IBaseParameter)visibleItems.First();
                                    else
                                        paramToBeCopied = (IBaseParameter)allItems_Pos.First();
                                    foreach (var item in allItems_Pos)
                                    {
                                        item.Value = (paramToBeCopied as ITreeItem).Value;
                                    }
                                }
                                else
                                {
                                    paramToBeCopied = (IBaseParameter)allItems_Pos.First();
                                }
                                processedSDCIds.Add(communicationItem);
                            }
                            else
                            {
                                // Ids in neither list use the first duplicate in list order.
                                paramToBeCopied = (IBaseParameter)allItems_Pos.First();
                                processedSDCIds.Add(communicationItem);
                            }
                        }

                        byte nWert = 0;

                        if (processItem)
                        {
                            switch (tmpDataTypeEnumConstant)
                            {
                                // Convert.ToByte accepts 0–255 and throws OverflowException
                                // otherwise. In the catch, nWert is still 0 unless the special
                                // case below applies, so an out-of-range value is written as 0 and
                                // no failure is recorded.
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    try
                                    {
                                        nWert = System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue);
                                        Regler.aDatentraegerabbild[stParameter.nPos] = nWert;
                                    }
                                    catch (System.OverflowException)
                                    {
                                        // In LoadFile mode, parameter id 6 holding more than one
                                        // byte is split. 0x0234 gives low byte 0x34 and high part
                                        // 2. From 0x1000 on, the high part is taken from bits 12
                                        // and up, so 0x1234 gives 0x34 and 1.
                                        if (operatingModeAction == TTV4Action.LoadFile &&
                                            (paramToBeCopied as IBaseParameter).id == 6 &&
                                            ((paramToBeCopied as ITreeItem).intValue) > 0x00ff)
                                        {
                                            int tempValueHgih = 0;
                                            if ((paramToBeCopied as ITreeItem).intValue >= 0x1000)
                                            {
                                                nWert = System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue & 0x00ff);
                                                tempValueHgih = ((paramToBeCopied as ITreeItem).intValue & ~0x0fff) >> 12;
                                            }
                                            else
                                            {
                                                nWert = System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue & 0x00ff);
                                                tempValueHgih = ((paramToBeCopied as ITreeItem).intValue & ~0x00ff) >> 8;
                                            }
                                            // The high part goes into the intValue of the first
                                            // parameter with id 9; if that item comes later in
                                            // a_data, its own step then writes the new value.
                                            var currentItems = from c in a_data where ((c as IBaseParameter) != null) && ((c as IBaseParameter).id == 9) select c;
                                            if (currentItems.Count() > 0)
                                            {
                                                currentItems.First().intValue = tempValueHgih;
                                            }

                                        }
                                        Regler.aDatentraegerabbild[stParameter.nPos] = nWert;
                                    }
                                    break;
                                case DataType.BitsInByte:
                                    // Offsets above 7 need a read-modify-write of the
                                    // little-endian word at nPos and nPos + 1. For offset 10 and
                                    // value 1 on bytes 0xFF, 0x00, the word 0x00FF becomes 0x04FF,
                                    // stored as 0xFF, 0x04. Other bits keep their current content.
                                    if (nOffset > 7)
                                    {
                                        int wordValue = 0;
                                        nWert = System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue);
                                        wordValue = (int)Regler.aDatentraegerabbild[stParameter.nPos];
                                        wordValue += Regler.aDatentraegerabbild[stParameter.nPos + 1] << 8;
                                        wordValue &= ~nBit;
                                        wordValue |= nWert << nOffset;
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)wordValue;
                                        Regler.aDatentraegerabbild[stParameter.nPos + 1] = (byte)(wordValue >> 8);
                                    }
                                    else
                                    {
                                        // Offsets 0–7 touch only the byte at nPos: the target bit
                                        // is cleared first, then the value shifted to the offset
                                        // is ORed in.
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & ~nBit);
                                        nWert = System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue);
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | (nWert << nOffset));
                                    }

                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    int nWert1 = 0;
                                    int nWert2 = 0;

                                    // Values 2, 1 and 0 set the main and backup bits to (0,0),
                                    // (1,1) and (0,1). Other values up to 255 leave both bits at
                                    // 0, which reads back as 2, and values above 255 throw.
                                    if (System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue) == 2)
                                    {
                                        nWert1 = 0;
                                        nWert2 = 0;
                                    }
                                    if (System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue) == 1)
                                    {
                                        nWert1 = 1;
                                        nWert2 = 1;
                                    }
                                    if (System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue) == 0)
                                    {
                                        nWert1 = 0;
                                        nWert2 = 1;
                                    }

                                    // The same bit is cleared and set at both positions; above
                                    // offset 7, both positions are handled as 16-bit little-endian
                                    // words.
                                    if (nOffset > 7)
                                    {
                                        int wordValue = 0;
                                        wordValue = (int)Regler.aDatentraegerabbild[stParameter.nPos];
                                        wordValue += Regler.aDatentraegerabbild[stParameter.nPos + 1] << 8;
                                        int backupWordValue = 0;
                                        backupWordValue = (int)Regler.aDatentraegerabbild[nPositionBackup];
                                        backupWordValue += Regler.aDatentraegerabbild[nPositionBackup + 1] << 8;
                                        wordValue &= ~nBit;
                                        backupWordValue &= ~nBit;
                                        wordValue |= nWert1 << nOffset;
                                        backupWordValue |= nWert2 << nOffset;
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)wordValue;
                                        Regler.aDatentraegerabbild[stParameter.nPos + 1] = (byte)(wordValue >> 8);
                                        Regler.aDatentraegerabbild[nPositionBackup] = (byte)backupWordValue;
                                        Regler.aDatentraegerabbild[nPositionBackup + 1] = (byte)(backupWordValue >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & ~nBit);
                                        Regler.aDatentraegerabbild[nPositionBackup] = (byte)(Regler.aDatentraegerabbild[nPositionBackup] & ~nBit);
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | (nWert1 << nOffset));
                                        Regler.aDatentraegerabbild[nPositionBackup] = (byte)(Regler.aDatentraegerabbild[nPositionBackup] | (nWert2 << nOffset));
                                    }

                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 keeps the top bit and ORs the value into the
                                    // rest, so 0x85 with value 3 becomes 0x83. Any other selector
                                    // keeps the low seven bits and ORs in a value that the reader
                                    // returns as 0 or 128. The value is not masked before the OR.
                                    if (nMonatsByte == 1)
                                    {
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & 0x80);
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & 0x7f);
                                        Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | System.Convert.ToByte((paramToBeCopied as ITreeItem).intValue));
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // A value outside 0–65535 is swallowed here and nWERT stays 0,
                                    // so 0 is written.
                                    try
                                    {
                                        nWERT = System.Convert.ToUInt16((paramToBeCopied as ITreeItem).intValue);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // BitConverter produces machine byte order, low byte first on
                                    // little-endian platforms, matching how the reader decodes it.
                                    Array.Copy(BitConverter.GetBytes((UInt16)nWERT), 0, Regler.aDatentraegerabbild, stParameter.nPos, 2);
                                    break;
								case DataType.ByteTemp:
									// Inverse of the read mapping: −30…204 become 0…234 and other
									// values are shifted by 285, so −10 gives 20 and −40 gives
									// 245. Results outside 0–255, such as for 205, throw in
									// Convert.ToByte and count as a failure.
									int nOrigValue = System.Convert.ToInt16((paramToBeCopied as ITreeItem).intValue);
                                    nWERT = (((nOrigValue >= -30) && (nOrigValue <= 204)) ? nOrigValue + 30 : nOrigValue + 285);
                                    Regler.aDatentraegerabbild[stParameter.nPos] = System.Convert.ToByte(nWERT);
                                    break;
                                case DataType.ByteRoomRef:
                                    // The value is doubled and truncated toward zero, so 22.5
                                    // gives 45 and 22.7 also gives 45; values above 127.5 overflow
                                    // the byte.
                                    nWERT = (int)(((paramToBeCopied as ITreeItem).doubleValue) * 2.0);
									Regler.aDatentraegerabbild[stParameter.nPos] = System.Convert.ToByte(nWERT);
                                    break;

                                case DataType.DayOfYear:
                                    // GetDate turns a day-of-year string into month × 256 + day,
                                    // so "46" is stored as 0x020F.
                                    nWERT = GetDate((paramToBeCopied as ITreeItem).Value);
                                    Array.Copy(BitConverter.GetBytes((UInt16)nWERT), 0, Regler.aDatentraegerabbild, stParameter.nPos, 2);
                                    break;
                                case DataType.Text:
                                    // The text is zero-padded or cut to nLength, so "AB" with
                                    // length 4 becomes 41 42 00 00; characters outside ASCII are
                                    // encoded as '?'.
                                    byte[] text = Encoding.ASCII.GetBytes((paramToBeCopied as ITreeItem).Value);
                                    int i5;
                                    for (i5 = 0; i5 < nLength; i5++)
                                    {
                                        Regler.aDatentraegerabbild[stParameter.nPos + i5] = i5 < text.Length ? text[i5] : (byte)0;
                                    }
                                    break;
                                case DataType.ByteArray:
                                    // The hex string is padded with '0' to 2 × nLength characters
                                    // and read in pairs, so "1FA" with length 2 gives 0x1F, 0xA0.
                                    // Extra characters are ignored, and non-hex pairs throw.
                                    int lengthCurrentVal = (paramToBeCopied as ITreeItem).Value.Length;
                                    string tempValue = (paramToBeCopied as ITreeItem).Value;
                                    for (int j = lengthCurrentVal; j < nLength * 2; j++)
                                    {
                                        tempValue += "0";
                                    }
                                    int i4;
                                    for (i4 = 0; i4 < nLength; i4++)
                                    {
                                        Regler.aDatentraegerabbild[stParameter.nPos + i4] = System.Convert.ToByte(tempValue.Substring(i4 * 2, 2), 16);
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Later failures are dropped; only the first reaches the caller.
                    if (ersterFehler == null)
                        ersterFehler = ex;
				}
            }
            if (ersterFehler != null)
                throw new InvalidOperationException("At least one parameter value could not be written to the device image.", ersterFehler);
        }
        /// <summary>
        /// Writes one item into the image with the same encoding as the bulk copy, but without
        /// duplicate selection or the id 6 split. Every exception is swallowed, so a failed
        /// conversion leaves the slot as it was, except that Text or ByteArray bytes written before
        /// a failure stay.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                // Only a null communicationItem is filtered here; an empty one fails in int.Parse
                // and is swallowed.
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stParameter = new DB_ENTRY();
                    stParameter = GetXMLData(a_data, dbSPPTabelle);
                    int communicationItem = int.Parse(a_data.communicationItem);
                    int bTyp3_ENABLED = 1;
                    DataType tmpDataTypeEnumConstant = (DataType)int.Parse(stParameter.strType);
                    int nLength = 0;
                    int nOffset = 0;
                    int nWERT = 0;
                    int nMonatsByte = 0;
                    int nCommaPosition = 0;
                    int nBit = 0;
                    int nPositionBackup = 99999;
                    if (stParameter.strSubType != "")
                    {

                        if (tmpDataTypeEnumConstant == DataType.ByteArray || tmpDataTypeEnumConstant == DataType.Text)
                        {
                            nLength = int.Parse(stParameter.strSubType);
                        }
                        else if (tmpDataTypeEnumConstant == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nMonatsByte = int.Parse(stParameter.strSubType);
                        }
                        else if (tmpDataTypeEnumConstant == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nCommaPosition = stParameter.strSubType.IndexOf(',');
                            nPositionBackup = int.Parse(stParameter.strSubType.Substring(nCommaPosition + 1));
                            nOffset = int.Parse(stParameter.strSubType.Substring(0, nCommaPosition));
                            nBit = 1 << nOffset;
                        }
                        else
                        {
                            nOffset = int.Parse(stParameter.strSubType);
                            nBit = 1 << nOffset;
                        }
                    }
                    byte nWert = 0;
                    if (bTyp3_ENABLED != 0)
                    {
                        switch (tmpDataTypeEnumConstant)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Unlike in the bulk copy, an out-of-range value throws before the
                                // assignment, so the old byte stays.
                                nWert = System.Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stParameter.nPos] = nWert;
                                break;
                            case DataType.BitsInByte:
                                // Offsets 8–15 update nPos and nPos + 1 together as one
                                // little-endian word, as in the bulk copy.
                                if (nOffset > 7)
                                {
                                    int wordValue = 0;
                                    nWert = System.Convert.ToByte(a_data.intValue);
                                    wordValue = (int)Regler.aDatentraegerabbild[stParameter.nPos];
                                    wordValue += Regler.aDatentraegerabbild[stParameter.nPos + 1] << 8;
                                    wordValue &= ~nBit;
                                    wordValue |= nWert << nOffset;
                                    Regler.aDatentraegerabbild[stParameter.nPos] = (byte)wordValue;
                                    Regler.aDatentraegerabbild[stParameter.nPos + 1] = (byte)(wordValue >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & ~nBit);
                                    nWert = System.Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | (nWert << nOffset));
                                }

                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                int nWert1 = 0;
                                int nWert2 = 0;

                                if (System.Convert.ToByte(a_data.intValue) == 2)
                                {
                                    nWert1 = 0;
                                    nWert2 = 0;
                                }
                                if (System.Convert.ToByte(a_data.intValue) == 1)
                                {
                                    nWert1 = 1;
                                    nWert2 = 1;
                                }
                                if (System.Convert.ToByte(a_data.intValue) == 0)
                                {
                                    nWert1 = 0;
                                    nWert2 = 1;
                                }

                                if (nOffset > 7)
                                {
                                    int wordValue = 0;
                                    wordValue = (int)Regler.aDatentraegerabbild[stParameter.nPos];
                                    wordValue += Regler.aDatentraegerabbild[stParameter.nPos + 1] << 8;
                                    int backupWordValue = 0;
                                    backupWordValue = (int)Regler.aDatentraegerabbild[nPositionBackup];
                                    backupWordValue += Regler.aDatentraegerabbild[nPositionBackup + 1] << 8;
                                    wordValue &= ~nBit;
                                    backupWordValue &= ~nBit;
                                    wordValue |= nWert1 << nOffset;
                                    backupWordValue |= nWert2 << nOffset;
                                    Regler.aDatentraegerabbild[stParameter.nPos] = (byte)wordValue;
                                    Regler.aDatentraegerabbild[stParameter.nPos + 1] = (byte)(wordValue >> 8);
                                    Regler.aDatentraegerabbild[nPositionBackup] = (byte)backupWordValue;
                                    Regler.aDatentraegerabbild[nPositionBackup + 1] = (byte)(backupWordValue >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & ~nBit);
                                    Regler.aDatentraegerabbild[nPositionBackup] = (byte)(Regler.aDatentraegerabbild[nPositionBackup] & ~nBit);
                                    Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | (nWert1 << nOffset));
                                    Regler.aDatentraegerabbild[nPositionBackup] = (byte)(Regler.aDatentraegerabbild[nPositionBackup] | (nWert2 << nOffset));
                                }

                                break;

                            case DataType.ByteWMZ1ModeOrTariff:
								if (nMonatsByte == 1)
								{
									Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & 0x80);
									Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | System.Convert.ToByte(a_data.intValue));
								}
								else
								{
									Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] & 0x7f);
									Regler.aDatentraegerabbild[stParameter.nPos] = (byte)(Regler.aDatentraegerabbild[stParameter.nPos] | System.Convert.ToByte(a_data.intValue));
								}
								break;
							case DataType.Int16Intel:
							case DataType.Int16IntelMDBReg:
                                // A value outside 0–65535 throws here and the slot keeps its old
                                // content, whereas the bulk copy writes 0.
                                nWERT = System.Convert.ToUInt16(a_data.intValue);
                                Array.Copy(BitConverter.GetBytes((UInt16)nWERT), 0, Regler.aDatentraegerabbild, stParameter.nPos, 2);
                                break;
							case DataType.ByteTemp:
								nWERT = System.Convert.ToInt16(a_data.intValue);
								// −30…204 map to 0…234, and other values are shifted by 285 before
								// Convert.ToByte checks the range.
								nWERT = (((nWERT >= -30) && (nWERT <= 204)) ? nWERT + 30 : nWERT + 285);
								Regler.aDatentraegerabbild[stParameter.nPos] = System.Convert.ToByte(nWERT);
                                break;
                            case DataType.ByteRoomRef:
                                // Truncated toward zero after doubling, so 21.3 gives 42.
                                nWERT = (int)(((a_data.doubleValue) * 2.0));
                                Regler.aDatentraegerabbild[stParameter.nPos] = System.Convert.ToByte(nWERT);
                                break;

                            case DataType.DayOfYear:
                                nWERT = GetDate(a_data.Value);
                                Array.Copy(BitConverter.GetBytes((UInt16)nWERT), 0, Regler.aDatentraegerabbild, stParameter.nPos, 2);
                                break;
                            case DataType.Text:
                                byte[] text = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                int i;
                                for (i = 0; i < nLength; i++)
                                {
                                    Regler.aDatentraegerabbild[stParameter.nPos + i] = i < text.Length ? text[i] : (byte)0;
                                }
                                break;
                            case DataType.ByteArray:
                                int lengthCurrentVal = a_data.Value.Length;
                                string tempValue = a_data.Value;
                                for (int j = lengthCurrentVal; j < nLength * 2; j++)
                                {
                                    tempValue += "0";
                                }
                                for (i = 0; i < nLength; i++)
                                {
                                    Regler.aDatentraegerabbild[stParameter.nPos + i] = System.Convert.ToByte(tempValue.Substring(i * 2, 2), 16);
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

        /// <summary>
        /// Converts the communicationItem text to an int and indexes dbSPPTabelle. A non-numeric
        /// value throws FormatException and a missing key throws KeyNotFoundException; both pass on
        /// to the caller.
        /// </summary>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                int tempCode = System.Convert.ToInt32(stTreeItem.communicationItem);
                return dbSPPTabelle[tempCode];
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns a month and day into a day-of-year string through the ref parameter and returns 0
        /// in every case. Month lengths come from the current year, so 1 March gives 60, or 61 in a
        /// leap year. A month above 13 makes DaysInMonth throw at month 13; the catch leaves
        /// strDatex as passed in, so an unwritten 0xFFFF word (month 255) comes back as the
        /// callers' empty string.
        /// </summary>
        private static int SetDayOfYear(int nMonat, int nTag, ref string strDatex)
        {
            try
            {
                int i = 1;
                int nDayOfYear = 0;

                // Months 0 and 1 add nothing, so the result is just the day.
                for (; i < nMonat; i++)
                {
                    nDayOfYear += DateTime.DaysInMonth(DateTime.Now.Year, i);
                }
                nDayOfYear += nTag;
                strDatex = nDayOfYear.ToString();
            }
            catch (Exception)
            {
            }
            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear: month lengths of the current year are added until the running
        /// sum reaches the day number, which fixes the month. For 46, January gives 31 and February
        /// brings the sum to 59 ≥ 46, so the month is 2 and the day 15. It returns (2 &lt;&lt; 8) +
        /// 15 = 527.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int i = 1;
            int summedDays = 0;
            int nDaysOfYear = 0;
            // A non-numeric string throws FormatException. A value of 0 stops in January and
            // returns 256, and a value past the year's last day makes DaysInMonth throw at month
            // 13.
            int nWert = System.Convert.ToInt32(strDatum);


            do
            {
                summedDays += DateTime.DaysInMonth(DateTime.Now.Year, i);
                if ((summedDays >= nWert) == true)
                    break;
                i++;
            }
            while (true);

            // Subtracts the current month again so that summedDays holds the days before this month.
            summedDays -= DateTime.DaysInMonth(DateTime.Now.Year, i);
            nDaysOfYear = nWert - summedDays;
            return (i << 8) + nDaysOfYear;
        }


        /// <summary>
        /// Sets FlagVisible, FlagHide and directory visibility by walking a_data with one running
        /// index in a fixed order: CO blocks, PA blocks, time-program directories, manual-operation
        /// items and an optional WMZ section. Each block consumes exactly the items its counts in
        /// stSichtbarkeit say, so one item too many or too few shifts everything after it.
        /// </summary>
        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i = 0;

            int j = 0;
            int k = 0;
            int x = 0;
            int nTemp = 0;
            int coAlreadyVisited = 0;

            // The first parameter with id 20802 must exist, or First() throws; its intValue later
            // decides eight items in CO 6 at FB index 26.
            ITreeItem temp = a_data.Where(c => (c as IBaseParameter) != null && (c as IBaseParameter).id == 20802).First();
            IBaseParameter temp2 = temp.database.currentParameterTable.parameters[8] as IBaseParameter;
            // A copy of the struct, but its arrays are the image's own; it is only read here.
            Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;


            // The post-increment leaves i on the item after STARTREGLERABBILD; without that
            // marker, the index runs past the end and throws.
            while (a_data[i++].name != "STARTREGLERABBILD")
            {
            }

            try
            {
                // Each CO block starts with a directory item, followed by an item whose name is
                // the CO number as text, followed by its FB groups.
                for (k = 0; k < stSichtbarkeit.nCOAnzahl; k++)
                {
                    COStruct tempCO = stSichtbarkeit.astCOs[k];
                    if (tempCO.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    ++i;
                    // The name must be numeric text; it identifies the CO for the two special
                    // cases below.
                    coAlreadyVisited = System.Convert.ToInt32(a_data[i].name);
                    ++i;
                    for (j = 0; j < tempCO.nFBAnzahl; j++)
                    {
                        // The FB item gets FlagVisible from the CO and FlagHide from its own
                        // bSichtbar; i += 2 then moves past it and the next item to the FB's
                        // parameters.
                        if (tempCO.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                        FBStruct tempFB = tempCO.astFBs[j];
                        if (tempFB.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        i += 2;

                        // With a count of 0, every item up to FBPARAMETERENDE is hidden, except in
                        // CO 6 at zero-based FB index 26. There, the next eight items are shown
                        // when the id 20802 item holds 1 and hidden otherwise.
                        if (tempFB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                if (tempCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                if (coAlreadyVisited == 6 && j == 26)
                                {
                                    // This inner loop advances i by eight, so the end-marker test
                                    // runs again only after those eight items.
                                    for (int z = 0; z < 8; z++)
                                    {
                                        if (temp.intValue == 1)
                                        {
                                            a_data[i++].parameterFlags &= ~TParameterFlags.FlagHide;
                                        }
                                        else
                                        {
                                            a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                                        }
                                    }
                                }
                                else
                                {
                                    a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                                }
                            }

                            // Steps over the FBPARAMETERENDE item.
                            ++i;
                        }
                        else
                        {
                            // With an explicit count, each parameter's FlagHide comes from
                            // aFBParameterSichtbar[x]; after the last parameter, i skips one more
                            // item.
                            for (x = 0; x < tempFB.nFBParameterAnzahl; x++)
                            {
                                if (tempCO.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }

                                if (tempFB.aFBParameterSichtbar[x] == 1)
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                else
                                {
                                    // In CO 4 at FB index 12, hidden parameters whose id is in
                                    // this fixed list also lose FlagVisible.
                                    if (coAlreadyVisited == 4 && j == 12)
                                    {
                                        List<int> tempList = new List<int>() { 635, 636, 637, 638, 639, 640, 641, 670, 671, 672, 673};
                                        if (tempList.Contains((a_data[i] as IBaseParameter).id))
                                        {
                                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        }
                                    }
                                    a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                                }

                                ++i;
                            }
                            ++i;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            try
            {
                // PA blocks have the same shape: a directory item, an item whose name is a number,
                // then nParameterAnzahl parameters.
                for (k = 0; k < stSichtbarkeit.nPAAnzahl; k++)
                {
                    PAStruct tempPA = stSichtbarkeit.astPAs[k];
                    if (tempPA.bSichtbar == 1)
                    {
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    ++i;
                    // When that number is 5, the directory before it is made visible whatever
                    // bSichtbar says.
                    if (System.Convert.ToInt32(a_data[i].name) == 5)
                    {
                        a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    ++i;
                    for (j = 0; j < tempPA.nParameterAnzahl; j++)
                    {
                        // A PA parameter is shown only when both the block and its own entry are
                        // 1; otherwise it is hidden and loses FlagVisible.
                        if (tempPA.bSichtbar == 1 && tempPA.aPAParameterSichtbar[j] == 1)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;

                        }
                        else
                        {
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                            TParameterFlags dependBackup = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Items named PAPARAMETERDUMMY are not checked. For the others,
                            // communicationItem must parse, or the rethrown exception ends the
                            // walk.
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                nTemp = int.Parse(a_data[i].communicationItem);
                                for (int nIndex = 0; nIndex < aDoppelteSDCEintraegeMitAndererRange.Length; nIndex++)
                                {
                                    if (nTemp == aDoppelteSDCEintraegeMitAndererRange[nIndex])
                                    {
                                        a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                                        // A hidden item whose id is in
                                        // aDoppelteSDCEintraegeMitAndererRange and carries a range
                                        // error has that error and both limit flags cleared, and
                                        // its Value reset to defaultValue.
                                        if (((int)(a_data[i].parameterFlags) & (int)TParameterFlags.FlagRangeError) == (int)TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~dependBackup;
                                            a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[i].Value = a_data[i].defaultValue;

                                            // überprüfen ob der neue default in der alten range liegt
                                            if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                            {
                                                // The reset value is clamped: a default of 5 with
                                                // minValue 10 leaves doubleValue at 10. double.Parse
                                                // follows the current culture.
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
                        ++i;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            byte[] ZeitprogrammeSichtbar;
            ZeitprogrammeSichtbar = Regler.stSichtbarkeit.stZPs.aSichtbar;

            j = 0;
            // Each time program takes the next item whose runtime type name contains
            // DIRECTORYTABLE in any case, sets its directory visibility from aSichtbar[j], and
            // steps past it; running out of items throws.
            for (j = 0; j < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; j++)
            {
                while (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    ++i;
                }


                if (ZeitprogrammeSichtbar[j] == 1)
                {
                    a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;

                }
                ++i;
            }


            byte[] HandbetriebVisible;

            HandbetriebVisible = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The manual-operation items start right after the HANDBETRIEBANFANG marker.
            while (a_data[i].name != "HANDBETRIEBANFANG")
            {
                ++i;
            }
            ++i;

            // Only nAnzahlItems − 1 entries are applied, and only FlagVisible changes; a count of
            // 0 or 1 changes nothing.
            for (j = 0; j < (Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1); j++)
            {
                if (HandbetriebVisible[j] == 1)
                {
                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                }
                i++;
            }
            // The WMZ section is optional: reaching the end of the list or not finding
            // ANFANGWMZCONVERSION ends the walk without error.
            if (i >= a_data.Count)
            {
                return;
            }

            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i++;
                if (i >= a_data.Count)
                {
                    return;
                }
            }

            int bit0, bit1, bit2, bit3;

            // After the marker, items +1 to +4 are read as switches, where any non-zero value
            // counts as on, and items +5 to +7 as three values tested for zero.
            bit0 = a_data[i + 1].intValue;
            bool enabled0 = true;
            if (bit0 == 0)
            {
                enabled0 = false;
            }

            bit1 = a_data[i + 2].intValue;
            bool enableden1 = true;
            if (bit1 == 0)
            {
                enableden1 = false;
            }

            bit2 = a_data[i + 3].intValue;
            bool enabled2 = true;
            if (bit2 == 0)
            {
                enabled2 = false;
            }

            bit3 = a_data[i + 4].intValue;
            bool enabled3 = true;
            if (bit3 == 0)
            {
                enabled3 = false;
            }

            int inExt1Data = a_data[i + 5].intValue;
            int inExt2Data = a_data[i + 6].intValue;
            int inExt3Data = a_data[i + 7].intValue;

            // Items +8…+11, +12…+15 and +16…+19 form three groups of four, and the second and
            // third start hidden. The list must reach +19, since the null checks do not cover
            // running past the end.
            for (j = 0; j < 4; j++)
            {
                if (a_data[i + 12 + j] != null)
                {
                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

            // Switches 0 and 2 with a zero second value keep the second and third groups hidden,
            // as already set above.
            if ((enabled0 == true && enabled2 == true) && (inExt2Data == 0))
            {
                for (j = 0; j < 4; j++)
                {
                    if (a_data[i + 12 + j] != null)
                    {
                        a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
            }
            // Switches 0 and 1 with a zero first value move the first group's flags into the
            // second group and hide the first and third groups.
            if ((enabled0 == true && enableden1 == true) && (inExt1Data == 0))
            {
                for (j = 0; j < 4; j++)
                {
                    if (a_data[i + 12 + j] != null)
                    {
                        a_data[i + 12 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;
                        a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                    }
                }
            }
            // Switches 0 and 3 with a zero third value copy the first group's flags into the third
            // group and hide the first and second. The rules run in order, so this one sees the
            // flags the earlier rules left, including a first group they may have hidden.
            if ((enabled0 == true && enabled3 == true) && (inExt3Data == 0))
            {
                for (j = 0; j < 4; j++)
                {
                    if (a_data[i + 12 + 4 + j] != null)
                    {
                        a_data[i + 12 + 4 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;
                        a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                        a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                        a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    }
                }
            }
        }



        /// <summary>
        /// SDC ids whose duplicates are resolved by validity. In Convert or ImportExport, range
        /// flags choose the written duplicate and invalid duplicates are reset to defaults; the PA
        /// walk also resets hidden items with these ids.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[]
        {
			5, 9, 10, 22, 23, 24, 28, 29, 39, 40,
			117, 118, 119, 129, 133, 134, 144, 145,
			3220, 3221, 3280, 3281, 3301, 3313, 3340, 3341, 3361, 3369,
			3372, 3373, 3391, 3394, 3395
        };

        /// <summary>
        /// SDC ids whose duplicates all receive the chosen duplicate's value in Convert mode.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[]
        {
			15, 16, 34, 35, 37, 49, 54, 55, 56, 60,
			70, 76, 83, 121, 139, 140,
			1830, 1831, 1833, 1839,
			3041, 3042, 3051, 3052, 3053, 3099, 3100, 3101, 3153, 3154,
			3241, 3310, 3370, 3392
		};


        /// <summary>
        /// Indexed by a nibble from 0 to 15 to give one uppercase hex digit.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[]{
				'0', '1', '2', '3', '4', '5', '6', '7',
				'8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
		};


        /// <summary>
        /// The SDC ids checked by ErrorFlagsFBParameterUeberpruefen.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };
        /// <summary>
        /// Clears a set range error together with both limit flags on item i when its SDC id is
        /// 117, 118 or 119; other ids are left alone, and parse errors or a bad index are
        /// swallowed.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int i)
        {
            try
            {
                int communicationItem = int.Parse(a_data[i].communicationItem);
                TParameterFlags dependBackup = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                for (int x = 0; x < aSDCEintraegeFBParameterOhneRangeError.Length; x++)
                {
                    if ((communicationItem == aSDCEintraegeFBParameterOhneRangeError[x]) && ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError))
                    {
                        a_data[i].parameterFlags &= ~dependBackup;
                        a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes image values like ParameterWerteAuslesen but stores the strings in dcDefaults,
        /// keyed by parameter id, adding or overwriting entries and leaving the items untouched.
        /// With a current protocol, every item with a communicationItem is decoded; without one,
        /// only Convert mode decodes, and only for ids in "convertParameters".
        /// </summary>
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nSDCID = -1;
            CBaseDatabase tmpBaseDatabase = (CBaseDatabase)a_data[0].database;
            bool isOnlineMode = false;
            Dictionary<int, string> toBeRevisedParameters = null;
            if (tmpBaseDatabase.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                if ((tmpBaseDatabase.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() == TTV4Action.Convert)
                {
                    toBeRevisedParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                isOnlineMode = true;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                // Failures are swallowed per item, so an item that cannot be decoded simply gets
                // no new entry.
                try
                {
                    if (a_data[i] as IBaseParameter != null)
                    {
                        int id = (a_data[i] as IBaseParameter).id;
                        // Offline, items without an entry in the conversion map are skipped, and
                        // outside Convert mode the map is null, so every item is skipped.
                        if (!isOnlineMode)
                        {
                            if (toBeRevisedParameters != null && toBeRevisedParameters.ContainsKey(id) && toBeRevisedParameters[id] != null)
                            {
                                nSDCID = System.Convert.ToInt32(toBeRevisedParameters[id]);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Online, the item's own communicationItem decides the slot; when it
                            // is null, nSDCID is −1 and the check below skips the item.
                            nSDCID = (a_data[i].communicationItem != null) ? Convert.ToInt32(a_data[i].communicationItem) : -1;
                        }

                        if (nSDCID != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stParameter;
                            if (nSDCID != -1)
                            {
                                stParameter = Utility.GetXMLData(nSDCID, dbSPPTabelle);
                            }
                            else
                            {
                                stParameter = GetXMLData(a_data[i], dbSPPTabelle);
                            }
                            DataType tmpDataTypeEnumConstant = (DataType)int.Parse(stParameter.strType);
                            int nLength = 0;
                            int nOffset = 0;
                            int nBit = 0;
                            int nCommaPosition = 0;
                            int nMonatsByte = 0;
                            double doubleButtons;
                            int nPositionBackup = 99999;

                            if (stParameter.strSubType != "")
                            {
                                if (tmpDataTypeEnumConstant == DataType.ByteArray || tmpDataTypeEnumConstant == DataType.Text)
                                {
                                    nLength = int.Parse(stParameter.strSubType);
                                }
                                else if (tmpDataTypeEnumConstant == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nMonatsByte = int.Parse(stParameter.strSubType);
                                }
                                else if (tmpDataTypeEnumConstant == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nCommaPosition = stParameter.strSubType.IndexOf(',');
                                    nPositionBackup = int.Parse(stParameter.strSubType.Substring(nCommaPosition + 1));
                                    nOffset = int.Parse(stParameter.strSubType.Substring(0, nCommaPosition));
                                    nBit = 1 << nOffset;
                                }
                                else
                                {
                                    nOffset = int.Parse(stParameter.strSubType);
                                    nBit = 1 << nOffset;
                                }
                            }

                            int nWERT = 0;
                            switch (tmpDataTypeEnumConstant)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // A later item with the same id overwrites the entry stored
                                    // for an earlier one.
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stParameter.nPos].ToString());
                                    break;
                                case DataType.BitsInByte:
                                    int bitValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameter.nPos) & nBit) >> nOffset;
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (bitValue.ToString());
                                    break;
                                case DataType.ErrMsgCodeFrom2Reg:
                                    int nTEMP = 0;
                                    int mainBit = (BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameter.nPos) & nBit) >> nOffset;
                                    if ((BitConverter.ToInt16(Regler.aDatentraegerabbild, nPositionBackup) & nBit) >> nOffset == 0)
                                    {
                                        nTEMP = 2;
                                    }
                                    else
                                    {
                                        nTEMP = mainBit;
                                    }
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nTEMP.ToString());
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nMonatsByte == 1)
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stParameter.nPos] & 0x7f).ToString());
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stParameter.nPos] & 0x80).ToString());
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nWERT = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stParameter.nPos);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nWERT.ToString());
                                    break;
                                case DataType.ByteTemp:
                                    int nOrigValue2 = (int)Regler.aDatentraegerabbild[stParameter.nPos];
                                    nWERT = (((nOrigValue2 >= 0) && (nOrigValue2 <= 234)) ? nOrigValue2 - 30 : nOrigValue2 - 285);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nWERT.ToString());
                                    break;
                                case DataType.ByteRoomRef:
                                    doubleButtons = (Regler.aDatentraegerabbild[stParameter.nPos] & 0xFF);
									doubleButtons = (doubleButtons / 2.0);
									dcDefaults[(a_data[i] as IBaseParameter).id] = (doubleButtons.ToString());
                                    break;

                                case DataType.DayOfYear:
									int nCombinedValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, stParameter.nPos);
									string strDate = "";
									SetDayOfYear((nCombinedValue >> 8) & 0xFF, (nCombinedValue & 0xFF), ref strDate);
									dcDefaults[(a_data[i] as IBaseParameter).id] = (strDate);
									break;
                                case DataType.Text:
                                    string strArray = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stParameter.nPos, nLength).Trim((char)0x0);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (strArray);
                                    break;
                                case DataType.ByteArray:
                                    int nPos = 0;
                                    StringBuilder temp = new StringBuilder(nLength * 2);
                                    for (nPos = 0; nPos < nLength; nPos++)
                                    {
										int bv = Regler.aDatentraegerabbild[nPos + stParameter.nPos];
                                        temp.Append(HEX_TABLE[bv >> 4]);
                                        temp.Append(HEX_TABLE[bv & 0x0f]);
									}
									dcDefaults[(a_data[i] as IBaseParameter).id] = (temp.ToString());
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
    }
}
