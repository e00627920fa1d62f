/*
 * Moves parameter values between a list of tree items and a controller image. The image is a
 * 4096-byte buffer of encoded values plus a packed, marshalable visibility record. Each item's
 * communicationItem is a key into a table of DB_ENTRY records, and each record gives a byte
 * position, a numeric data type and a subtype string. The same type conversions appear in both
 * directions: bytes are decoded into item values or into a defaults dictionary, and item values or
 * old-list text are encoded back into bytes. ReglerAbbildGenerieren and
 * AltesReglerAbbildGenerieren prepare the buffer before the copy methods write into it, while
 * ReglerdatenImportieren decodes values and then walks the list between marker names to turn the
 * visibility record into item flags. The write methods change the buffer of the Reglerabbild
 * passed in, and the static duplicate and flag lists decide which items are written, skipped or
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;

//for comminterface
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis5573_1_TV4; //für Utility und CMain
using IXRIRIO.CoreDatabaseLogic; // für CBaseDatabase
using IXRIRIO.CoreObjects;

namespace IXRIRIO.RENVOTIXAnbindung_220
{
    /// <summary>
    /// Holds only static helpers and no per-instance state. Reglerabbild is a struct, so it is
    /// copied when passed, but its array fields are references. Every write to aDatentraegerabbild
    /// made here therefore lands in the caller's buffer, while assigning a value field of the
    /// struct would only change the local copy.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        //Flags die zeitlich konsistent sind.
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        //Flags die zeitlich nicht konsistent sind.
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        //SDC Einträge die doppelt vorkommen. Haben aber andere Range. hier wird anstelle der unten angegebenen Range, die der doppelten Einträge genommen.
        private static int[] aDoppelteSDCEintraegeMitAndererRange = {        5,    9,     10,
                                                                        22,   23,    24,
                                                                        28,   29,    39,   40 };
        //SDC Einträge die doppelt vorkommen. Haben auch  andere Range. Es wird aber nichts an der Range geändert.(da diese mit der oberen Range nicht verträglich ist)
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = {   3041, 3042,  3050,
                                                                        3051, 3052,  3099,
                                                                        3100, 3101 };
        //FB-Parameter, deren Fehler- und Sperrflags zurückgesetzt werden
        private static int[] aSDCEintraegeFBParameterOhneRangeError = { 117, 118, 119 };

        //Strukturdefinition des Reglerabbilds
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// With Pack = 1 this marshals as one visibility byte, a four-byte count and 60
            /// per-parameter bytes, 65 bytes in all. VerriegelungenAuslesen treats the value 1 as
            /// visible and any other value as hidden. It reads only the first nParameterAnzahl
            /// entries, so a count above 60 runs past the array and aborts that pass.
            /// </summary>
            public Byte bSichtbar;

            public Int32 nParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public Byte[] aPAParameterSichtbar;

            /// <summary>
            /// The count argument is typed Byte and widened to Int32, so only 0 to 255 can be
            /// passed here, unlike FBStruct. Writing new PAStruct() with no arguments runs the
            /// implicit default constructor instead of this one and leaves aPAParameterSichtbar
            /// null.
            /// </summary>
            public PAStruct(Byte bSichtbarPar = 0, Byte nParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nParameterAnzahl = nParameterAnzahlPar;
                this.aPAParameterSichtbar = new Byte[60];
            }
        }
        /// <summary>
        /// Uses the same packed layout as PAStruct but with 30 per-parameter bytes, 35 bytes
        /// marshaled. In VerriegelungenAuslesen a parameter count of 0 means the parameters are not
        /// listed one by one: every item up to the FBPARAMETERENDE marker is hidden instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            public Byte bSichtbar;

            public Int32 nFBParameterAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public Byte[] aFBParameterSichtbar;

            /// <summary>
            /// This constructor runs, and allocates the 30-byte array, only when at least one
            /// argument is given; new FBStruct() leaves the array null.
            /// </summary>
            public FBStruct(Byte bSichtbarPar = 0, Int32 nFBParameterAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBParameterAnzahl = nFBParameterAnzahlPar;
                this.aFBParameterSichtbar = new Byte[30];
            }
        }
        /// <summary>
        /// Holds a visibility byte, a count and 24 inline FBStruct records, marshaled as 1 + 4 + 24
        /// × 35 = 845 bytes. Only the first nFBAnzahl records are used when flags are applied.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            public Byte bSichtbar;

            public Int32 nFBAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public FBStruct[] astFBs;

            public COStruct(Byte bSichtbarPar = 0, Int32 nFBAnzahlPar = 0)
            {
                this.bSichtbar = bSichtbarPar;
                this.nFBAnzahl = nFBAnzahlPar;

                // Every slot gets a constructed FBStruct, so after this constructor reading
                // aFBParameterSichtbar on any of the 24 entries does not meet a null array.
                this.astFBs = new FBStruct[24];
                for (int i = 0; i < 24; i++)
                {
                    this.astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Holds a count plus ten visibility bytes, 14 bytes marshaled. Entry i is applied to the
        /// i-th directory-table item found after the PA section in VerriegelungenAuslesen.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            public Int32 nAnzahlZeitprogramme;

            //[0] = Zeitprogramm1, [1] = Zeitprogramm2...
            //0 = Unsichtbar , 1 = sichtbar
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public Byte[] aSichtbar;

            public ZeitprogrammeStruct(Int32 nAnzahlZeitprogrammePar = 0)
            {
                this.nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                this.aSichtbar = new Byte[10];
            }
        }

        /// <summary>
        /// Holds a count plus 50 visibility bytes, 54 bytes marshaled. The entries map in order
        /// onto the items that directly follow the HANDBETRIEBANFANG marker.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            public Int32 nAnzahlItems;

            //[0] = Handbetrieb1Item,der erste in der Liste der Variablen mit PATH im Ordner Handbetrieb,...
            //0 = Unsichtbar , 1 = sichtbar 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public Byte[] aSichtbar;

            public HandbetriebStruct(Int32 nAnzahlHandbetriebItems = 0)
            {
                this.nAnzahlItems = nAnzahlHandbetriebItems;
                this.aSichtbar = new Byte[50];
            }
        }

        /// <summary>
        /// The whole visibility record holds up to ten COStruct and ten PAStruct entries, then the
        /// time programs and the Handbetrieb list. It marshals as 4 + 8450 + 4 + 650 + 14 + 54 =
        /// 9176 bytes, and only the first nCOAnzahl and nPAAnzahl entries are walked.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            public Int32 nCOAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;

            public Int32 nPAAnzahl;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;

            public ZeitprogrammeStruct stZPs;

            public HandbetriebStruct stHandbetrieb;

            public Verriegelungen(Int32 nCOAnzahlPar = 0, Int32 nPAAnzahlPar = 0)
            {
                this.nCOAnzahl = nCOAnzahlPar;
                this.nPAAnzahl = nPAAnzahlPar;

                // Both arrays are filled with constructed elements, so the nested fixed-size
                // arrays exist before the record is read or marshaled.
                this.astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    this.astCOs[i] = new COStruct(0, 0);
                }

                this.astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    this.astPAs[i] = new PAStruct(0, 0);
                }

                this.stZPs = new ZeitprogrammeStruct(0);

                this.stHandbetrieb = new HandbetriebStruct(0);

            }
        }

        /// <summary>
        /// The whole controller image is the 4096-byte data buffer followed by the visibility
        /// record, 13272 bytes marshaled with Pack = 1. Every position taken from a DB_ENTRY must
        /// lie inside the buffer. An offset past its end throws, and the per-item loops catch that
        /// and skip the item.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public Byte[] aDatentraegerabbild;

            public Verriegelungen stSichtbarkeit;

            /// <summary>
            /// The argument is unused but must still be passed. A plain new Reglerabbild() runs the
            /// implicit constructor and leaves both the buffer and the nested record null.
            /// </summary>
            public Reglerabbild(Byte dummy)
            {
                this.aDatentraegerabbild = new Byte[4096];
                this.stSichtbarkeit = new Verriegelungen(0, 0);

            }
        }

        //Werte vom TAG in die Instanz kopieren
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Reads in two steps: item values are decoded from the buffer first, then the
            // visibility record is turned into flags. Both steps return without touching the items
            // when the protocol index is -1.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Builds a fresh image from the current items. Unused bytes become 0xFF and the flag areas
        /// become 0. One value is then placed at a position read from the XML description, and
        /// finally the items are encoded. Failures in the XML part, such as a missing file, node or
        /// ID 130 record, are not caught here and reach the caller before any parameter is copied.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {           
            int nIndex = 0;

            //Datenträgerabbild mit 0xFF initialisieren
            for (nIndex = 0; nIndex < 4096; ++nIndex)
            {
                // Bytes that no item writes keep 0xFF in the finished image.
                Regler.aDatentraegerabbild[nIndex] = 0xFF;
            }

            //Flags im Datenträgerabbild auf Null setzen
            for (nIndex = 4; nIndex <= 24; ++nIndex)
            {
                // Bytes 4 to 24 and 323 to 328 start at zero. Any bit in these ranges that no item
                // writes stays 0 instead of keeping the 1 from the fill.
                Regler.aDatentraegerabbild[nIndex] = 0;
            }
            for (nIndex = 323; nIndex <= 328; ++nIndex)
            {
                Regler.aDatentraegerabbild[nIndex] = 0;
            }

            // FB-Kommunikationsparameter #1 in das Datenträgerabbild schreiben (unter neuem Offset)
            var datei1Fb1 = a_data[0].database.currentMainTable.sdcProtcolTables[0]; //um name der xml-data-datei zu erhalten und topic (welche table der XML gelesen werden soll);   
            string dbFile1Fb1 = datei1Fb1.getCommunicationParameterValue("DatabaseFilename");
            // The file name comes from the first protocol table: DatabaseFilename if set,
            // otherwise DatabaseFile with ".xml" appended. If both are missing, string
            // concatenation of null yields just ".xml".
            dbFile1Fb1 = dbFile1Fb1 != null ? dbFile1Fb1 : datei1Fb1.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string tableZeichenwerke1Fb1 = datei1Fb1.getCommunicationParameterValue("Topic");
            XmlDocument document1Fb1 = new XmlDocument();
            // The file is loaded from one directory above the module directory.
            document1Fb1.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + dbFile1Fb1);
            XmlElement root1Fb1 = document1Fb1.DocumentElement;
            // Topic selects the Geraeteliste entry. The inner text of its Tabelle child is then
            // used as the element name under which the record with ID 130 is searched.
            XmlNode translationXml_node2 = root1Fb1.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", tableZeichenwerke1Fb1)).SelectSingleNode("./Tabelle");
            // The Position of that record is the byte offset in the buffer; for example, a
            // Position of 300 puts the value into bytes 300 and 301.
            int offsetStartreglerabbildfelder2 = int.Parse(root1Fb1.SelectSingleNode(string.Format("descendant::{0}[ID='130']", translationXml_node2.InnerXml)).SelectSingleNode("./Position").InnerXml);
            // Parameter 130's intValue is written as two bytes in BitConverter order, low byte
            // first on little-endian machines. A value outside 0 to 65535 makes Convert.ToUInt16
            // throw, and that exception is not caught here.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue)), 0, Regler.aDatentraegerabbild, offsetStartreglerabbildfelder2, 2);

            //Parameter im Reglerabbild aufbauen
            ParameterWerteInReglerabbildKopieren(a_data, Regler,dbSPPTabelle);
        }

        /// <summary>
        /// Builds the image for an older parameter list. It uses the same 0xFF fill and zeroed flag
        /// ranges as ReglerAbbildGenerieren, but takes its values from
        /// ParameterWerteInAltesReglerabbildKopieren, which uses string table keys and the old
        /// entries' Ids. No XML position lookup is done.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int nIndex = 0;

            //Datenträgerabbild mit 0xFF initialisieren
            for (nIndex = 0; nIndex < 4096; ++nIndex)
            {
                Regler.aDatentraegerabbild[nIndex] = 0xFF;
            }

            //Flags im Datenträgerabbild auf Null setzen
            for (nIndex = 4; nIndex <= 24; ++nIndex)
            {
                // The zeroing is needed here because the old-list copy ORs flag bits into these
                // bytes without clearing them first. A 1 left over from the fill would stay set
                // whatever the entry's value.
                Regler.aDatentraegerabbild[nIndex] = 0;
            }
            for (nIndex = 323; nIndex <= 328; ++nIndex)
            {
                Regler.aDatentraegerabbild[nIndex] = 0;
            }

            //Parameter im Reglerabbild aufbauen
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler,dbSPPTabelle);


        }


        //-------------------------------------------------------------------------------------------
        //Parameterwerte aus dem TAG auslesen und in die Regler-View schreiben
        //oder beim Datentransfer
        //-------------------------------------------------------------------------------------------
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
           // Decodes each parameter item's value from the buffer and writes the text into Value.
           // The position key comes from the item's own communicationItem or, in Convert mode,
           // from a default mapping; items with neither keep their value. A failure in one item,
           // such as a missing table key, a bad subtype or an offset past the buffer, is swallowed
           // and the loop continues with the next item.
           int nPos = -1;
           CBaseDatabase db = (CBaseDatabase)a_data[0].database;

            //read parameters with default values?
            Dictionary<int, string> dcDefaults = null;
            // Index -1 means no protocol is selected; nothing is read and every item keeps its
            // current value.
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            IDictionary<int, IBaseParameter> parameterTable = db.versionTableInternal.currentParameterTable.parameters;
            TTV4Action curAction = ((IOperatingMode)(db.getAdditionalValue("OperatingMode"))).getAction();
            // The convertParameters AppDomain data is used only while converting and only when a
            // parameter table exists. If the data has another type, the as-cast yields null and
            // only communicationItem counts.
            if (parameterTable != null && curAction == TTV4Action.Convert)
            {
                dcDefaults = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }
                

           for (int i = 0; i < a_data.Count; i++)
           {
               try
               {
                   if (a_data[i] is IBaseParameter)
                   {
                       //id as key
                       int id = (a_data[i] as IBaseParameter).id;

                       //already defined or use default
                       nPos = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                       // An item without a communicationItem falls back to the mapping; for
                       // example, id 42 mapped to "17" is read through table entry 17. nPos is
                       // declared outside the loop but is reassigned for every parameter item
                       // before it is used.
                       if (nPos == -1 && dcDefaults != null)
                       {
                           if (dcDefaults.ContainsKey(id) && dcDefaults[id] != null)
                            {
                                nPos = Convert.ToInt32(dcDefaults[id]);
                            }
                       }

                       if (nPos != -1 || a_data[i].communicationItem != null)
                       {
                           DB_ENTRY stBestWert;

                           if (nPos != -1)
                           {
                            // With a known number, Utility.GetXMLData is given it directly;
                            // otherwise the local GetXMLData converts the item's communicationItem
                            // itself.
                            stBestWert = Utility.GetXMLData(nPos, dbSPPTabelle);
                           }
                           else
                           {
                            stBestWert = GetXMLData(a_data[i], dbSPPTabelle);
                           }

                           // strType is parsed as the numeric DataType. A non-empty strSubType
                           // then carries a per-type extra: a byte length for Text and ByteArray,
                           // a selector for ByteWMZ1ModeOrTariff, "bit,position" for
                           // ErrMsgCodeFrom2Reg, and a bit number for every other type.
                           DataType nDatentyp = (DataType)(int.Parse(stBestWert.strType));
                           int nLenth = 0;
                           int nBitNo = 0;
                           int nBitMask = 0;
                           int nBitNoLeft = 0;
                           int nValue = 0;
                           int nFBparameterZeroFlagVarNr = 0;
                           double fValue = 0;
                           int nRestartVarNrPos = 99999;
                           //*
                           // * Byteanzahl evaluieren
                           // */
                           if (stBestWert.strSubType != "")
                           {
                               if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                               {
                                   nLenth = int.Parse(stBestWert.strSubType);
                               }
                               else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                               {
                                   nBitNoLeft = int.Parse(stBestWert.strSubType);
                               }
                               else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                               {
                                   // The comma index is reused. For subtype "3,200" the restart
                                   // position 200 is taken after the comma first, then nBitNo
                                   // becomes 3 and the mask 0x08. The same bit number is used in
                                   // both words.
                                   nBitNo = stBestWert.strSubType.IndexOf(',');
                                   nRestartVarNrPos = int.Parse(stBestWert.strSubType.Substring(nBitNo + 1));
                                   nBitNo = int.Parse(stBestWert.strSubType.Substring(0, nBitNo));
                                   nBitMask = 1 << nBitNo;
                               }
                               else
                               {
                                   // Types that need no bit number also land here if their subtype
                                   // is not empty, so such a subtype must be numeric or the item
                                   // is skipped by the catch.
                                   nBitNo = int.Parse(stBestWert.strSubType);
                                   nBitMask = 1 << nBitNo;
                               }
                           }
                           
                           switch (nDatentyp)
                           {
                               case DataType.Byte:
                               case DataType.ByteNoOffset:
                                   // A single byte is read as 0 to 255; both byte variants are
                                   // decoded the same way here.
                                   a_data[i].Value = (Regler.aDatentraegerabbild[stBestWert.nPos]).ToString();
                                   break;

                               case DataType.BitsInByte:
                                   nValue = 0;
                                   // Two bytes are read, low byte first, so bit numbers 8 to 15
                                   // reach the following byte. For example, bit 9 with bytes 0x00,
                                   // 0x02 gives (0x0200 & 0x0200) >> 9 = 1. Because a word is
                                   // read, a position at the buffer's last byte throws even for
                                   // bit 0.
                                   nValue = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, stBestWert.nPos) & nBitMask) >> nBitNo);
                                   a_data[i].Value = nValue.ToString();
                                   break;

                               case DataType.ErrMsgCodeFrom2Reg:
                                   nValue = 0;
                                   nFBparameterZeroFlagVarNr = 0;
                                   nFBparameterZeroFlagVarNr = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, stBestWert.nPos) & nBitMask) >> nBitNo);
                                   // A cleared bit in the word at the restart position yields 2
                                   // whatever the main bit holds; otherwise the main bit gives 0
                                   // or 1. This is the inverse of the 2/1/0 mapping used when
                                   // encoding.
                                   if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nRestartVarNrPos) & nBitMask) >> nBitNo) == 0)
                                   {
                                       nValue = 2; // -> 5nk passiv mit Restart = 0
                                   }
                                   else
                                   {
                                       nValue = nFBparameterZeroFlagVarNr;
                                   }

                                   a_data[i].Value = nValue.ToString();
                                   break;

                               case DataType.ByteWMZ1ModeOrTariff:
                                   // Subtype 1 selects the low seven bits, 0 to 127. Any other
                                   // subtype selects bit 7 alone, which is reported as 0 or 128
                                   // rather than 0 or 1.
                                   if (nBitNoLeft == 1)
                                   {
                                       a_data[i].Value = ((Regler.aDatentraegerabbild[stBestWert.nPos] & 0x7F)).ToString();  //Bit sieben löschen
                                   }
                                   else
                                   {
                                       a_data[i].Value = ((Regler.aDatentraegerabbild[stBestWert.nPos] & 0x80)).ToString(); //Bits sechs bis null löschen
                                   }
                                   break;

                               case DataType.Int16Intel:
                               case DataType.Int16IntelMDBReg:
                                   // The value is read as an unsigned 16-bit number, 0 to 65535,
                                   // in BitConverter byte order.
                                   nValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stBestWert.nPos);
                                   a_data[i].Value = nValue.ToString();
                                   break;

                               case DataType.ByteTemp:
                                   
                                   nValue = Regler.aDatentraegerabbild[stBestWert.nPos];
                                   // Bytes 0 to 234 map to -30 to 204, and bytes 235 to 255 map to
                                   // -50 to -30. For example, 50 gives 20 and 245 gives -40.
                                   if ((nValue >= 0x00) && (nValue <= 0xEA))
                                   {
                                       nValue = nValue - 30;
                                   }
                                   else
                                   {
                                       nValue = nValue - 285;
                                   }
                                   a_data[i].Value = nValue.ToString();
                                   break;

                               case DataType.ByteRoomRef:
                                   // The byte holds half steps, so byte 43 gives 21.5. The text is
                                   // formatted with the current culture's decimal separator.
                                   fValue = Regler.aDatentraegerabbild[stBestWert.nPos]/2.0;
                                   a_data[i].Value = fValue.ToString();
                                   break;

                               case DataType.DayOfYear:
                                   nValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, stBestWert.nPos);
                                   string strDatum = "";
                                   // The high byte is the month and the low byte the day.
                                   // SetDayOfYear turns them into a day number of the current
                                   // year; for example, month 3, day 5 gives 64 in a common year
                                   // and 65 in a leap year.
                                   SetDayOfYear((nValue >> 8) & 0xFF, (nValue & 0xFF), ref strDatum);
                                   a_data[i].Value = strDatum;
                                   break;

                               case DataType.Text:
                                   // The field is a fixed-length ASCII field of nLenth bytes. NUL
                                   // characters are trimmed at both ends, so the zero padding
                                   // written by the copy methods disappears.
                                   a_data[i].Value = Encoding.ASCII.GetString(Regler.aDatentraegerabbild,
                                       stBestWert.nPos, nLenth).Trim('\x0');
                                   break;

                               case DataType.ByteArray:
                                   // Each byte becomes two upper-case hex digits through
                                   // HEX_TABLE; for example, bytes A1 F0 give "A1F0".
                                   StringBuilder res = new StringBuilder(nLenth * 2);
                                   for (int nIndex = 0; nIndex < nLenth; nIndex++)
                                   {
                                       byte b = Regler.aDatentraegerabbild[nIndex + stBestWert.nPos];
                                       res.Append(HEX_TABLE[b >> 4]);
                                       res.Append(HEX_TABLE[b & 0x0F]);
                                   }
                                   a_data[i].Value = res.ToString();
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

        //-------------------------------------------------------------------------------------------
        //Werte vom TAG in den Reglerabbild kopieren
        //oder beim Datentransfer
        //-------------------------------------------------------------------------------------------
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            //Liste aus Varnrs mit doppelten Vorkommen, die aber eine andere Range haben (wird geändert)
            IBaseParameter paramToBeCopied;
            // Encodes every parameter item that has a communicationItem into the buffer at its
            // DB_ENTRY position. This array records, for each number in
            // aDoppelteSDCEintraegeMitAndererRange, whether a first flagged item with that number
            // has been seen ([j,0] = 1) and that item's list index ([j,1]). That first item is
            // held back, and a later item with the same number is written in its place.
            int[,] aDoppelteSDCEintraegeArray = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            TTV4Action curAction = ((IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"))).getAction();

            //Fehler, wenn Datentransfer ohne Verbindung passieren soll, dann CurrentTable == -1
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
                        DB_ENTRY stBestWert = new DB_ENTRY();

                        // The table is keyed by the integer form of communicationItem. A missing
                        // key throws and the outer catch skips the item, leaving its bytes
                        // unchanged.
                        stBestWert = GetXMLData(a_data[i], dbSPPTabelle);
                        int nVarErstelltOderNicht = 1;
                        // nZielPos is the item's number, used only for comparison with the
                        // duplicate lists; the bytes are written at stBestWert.nPos.
                        int nZielPos = int.Parse(a_data[i].communicationItem);
                        DataType nDatentyp = (DataType)(int.Parse(stBestWert.strType));
                        int nLenth = 0;
                        int nBitNo = 0;
                        int nBitMask = 0;
                        int nBitNoLeft = 0;
                        int nValue = 0;
                        int nRestartVarNrPos = 99999;
                        //*
                        // * Byteanzahl evaluieren
                        // */
                        if (stBestWert.strSubType != "")
                        {
                            if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                            {
                                nLenth = int.Parse(stBestWert.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nBitNoLeft = int.Parse(stBestWert.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nBitNo = stBestWert.strSubType.IndexOf(',');
                                nRestartVarNrPos = int.Parse(stBestWert.strSubType.Substring(nBitNo + 1));
                                nBitNo = int.Parse(stBestWert.strSubType.Substring(0, nBitNo));
                                nBitMask = 1 << nBitNo;
                            }
                            else
                            {
                                nBitNo = int.Parse(stBestWert.strSubType);
                                nBitMask = 1 << nBitNo;
                            }
                        }

                        //Nur Kopieren, wenn folgende Bedingung einzuhalten ist:
                        // A) Sichbarkeitsflag ist gesetzt
                        // B) kein Eintrag im Regler in der Tabelle
                        // C) doppelte Var-Nr mit anderer Range aber En/DI
                        // D) doppelte Var-Nr ohne andere Range im En/DI und andere Range von Fbparameter-Menü

                        paramToBeCopied = ((IBaseParameter)a_data[i]);
                        // Duplicate handling applies only to items with FlagVisible or FlagHide
                        // set; an item with neither is written directly even if its number is in
                        // the list. For two flagged items numbered 22, the first in list order is
                        // held back and the second is written. If the second still has its default
                        // value while the first differs, it takes the first item's value, which
                        // changes the item in the tree, not only the image.
                        if (((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible || (a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide))
                        {
                            for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                            {
                                if (nZielPos == aDoppelteSDCEintraegeMitAndererRange[j])
                                {
                                    nVarErstelltOderNicht = 0;
                                    if (aDoppelteSDCEintraegeArray[j, 0] == 0)
                                    {
                                        aDoppelteSDCEintraegeArray[j, 0] = 1;
                                        aDoppelteSDCEintraegeArray[j, 1] = i;
                                    }
                                    else
                                    {

                                        nVarErstelltOderNicht = 1;
                                        //falsch defaultEintrag &Defaultvariable setzen
                                        if (a_data[i].intValue != a_data[aDoppelteSDCEintraegeArray[j, 1]].intValue && a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                        {
                                            a_data[i].intValue = a_data[aDoppelteSDCEintraegeArray[j, 1]].intValue;

                                        }
                                    }
                                }
                            }
                        }
                        // A value of 0 marks the held-back first duplicate, which is not written
                        // in this iteration.
                        if (nVarErstelltOderNicht == 1)
                        {
                            //bei doppelten Var-Nrs den sichtbaren Eintrag mit abweichendem Wert verwenden
                            if (aDoppelteSDCEintraegeMitAndererRange.Contains<int>(nZielPos) || aDoppelteSDCEintraegeOhneAndererRange.Contains<int>(nZielPos))
                            {
                                IEnumerable<ITreeItem> listwherecommunicationItem =
                                    a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).communicationItem == paramToBeCopied.communicationItem);
                                if (listwherecommunicationItem.Count() > 1)
                                {
                                    IEnumerable<ITreeItem> listForValuesNotDefault = listwherecommunicationItem.Where(x => (x as IBaseParameter).Value != paramToBeCopied.Value);
                                    if (listForValuesNotDefault.Count() > 0)
                                    {
                                        IEnumerable<ITreeItem> listForValuesNotDefaultEnabled = listForValuesNotDefault.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);

                                        try
                                        { paramToBeCopied = (IBaseParameter)(listForValuesNotDefaultEnabled.First()); }
                                        catch
                                        { }
                                    }
                                }
                            }
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    try

                                    {
                                        // A value above 255 or below 0 makes Convert.ToByte throw
                                        // before nValue is assigned, so nValue is still 0. Unless
                                        // the id 6 case below applies, the byte is then written as
                                        // 0.
                                        nValue = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(nValue);
                                    }
                                    catch (OverflowException)
                                    {
                                        // In this split the high part is stored in the intValue of
                                        // the first item with id 8, changing that item in the
                                        // tree. That item is encoded on its own turn in this loop,
                                        // so the new value reaches the image only if id 8 comes
                                        // after id 6 in the list.
                                        if (curAction == TTV4Action.LoadFile && paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255)
                                        {
                                            int nHmin = 0;

                                            // Values of 4096 and above keep their low byte here and
                                            // give the part above 4096 to id 8. For example,
                                            // 8200 gives 8 here and 2 for id 8. Smaller values
                                            // split at 256. For example, 2620 (0x0A3C) gives 60
                                            // here and 10 for id 8.
                                            if (paramToBeCopied.intValue >= 1 << 12)
                                            {
                                                nValue = Convert.ToByte(paramToBeCopied.intValue % (1 << 8));
                                                nHmin = paramToBeCopied.intValue / (1 << 12);
                                            }
                                            else
                                            {
                                                nValue = Convert.ToByte(paramToBeCopied.intValue % (1 << 8));
                                                nHmin = (paramToBeCopied.intValue - paramToBeCopied.intValue % (1 << 8)) / (1 << 8);
                                            }
                                            IEnumerable<ITreeItem> cListToLookForH =
                                            a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                                            if (cListToLookForH.Count() > 0)
                                            {
                                                cListToLookForH.First().intValue = nHmin;
                                            }
                                        }
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(nValue);
                                    }
                                    break;

                                case DataType.BitsInByte:
                                    //Bitnummer > 7: Bitfeld liegt im Word (zwei Bytes)
                                    if (nBitNo > 7)
                                    {
                                        // For example, bit 9 with value 1 and bytes 0x00, 0x00
                                        // gives the word 0x0200, written back as 0x00, 0x02. The
                                        // value is expected to be 0 or 1; a value of 2 with bit 9
                                        // would set bit 10 instead.
                                        int nBackUpVar = 0;
                                        nValue = Convert.ToByte(paramToBeCopied.intValue);
                                        nBackUpVar = Regler.aDatentraegerabbild[stBestWert.nPos];
                                        nBackUpVar += Regler.aDatentraegerabbild[stBestWert.nPos + 1] << 8;
                                        nBackUpVar &= ~nBitMask; //Bitfeldmaske verunden, ersetzt das Bit durch null
                                        nBackUpVar |= nValue << nBitNo; //Bitfeld verodern, schreibt den Wert in das Bit
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(nBackUpVar);
                                        Regler.aDatentraegerabbild[stBestWert.nPos + 1] = (byte)(nBackUpVar >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & ~nBitMask); //Bitfeldmaske verunden, ersetzt das Bit durch null
                                        nValue = Convert.ToByte(paramToBeCopied.intValue);
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | nValue << nBitNo);
                                    }      
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    //2 -> beide Bits löschen, 1 -> beide Bits setzen, 0 -> nur Restart-Bit setzen
                                    int nBitWert = 0;
                                    int nRestartBitWert = 0;
                                    // Values other than 0, 1 and 2 leave both bits 0, the same as
                                    // 2. A value above 255 or below 0 makes Convert.ToByte throw,
                                    // and the item is skipped.
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                    {
                                        nBitWert = 0;
                                        nRestartBitWert = 0;
                                    }
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                    {
                                        nBitWert = 1;
                                        nRestartBitWert = 1;
                                    }
                                    if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                    {
                                        nBitWert = 0;
                                        nRestartBitWert = 1;
                                    }

                                    // Both words use the same bit number. For example, subtype
                                    // "3,200" with value 0 clears bit 3 at nPos and sets bit 3 of
                                    // byte 200.
                                    if (nBitNo > 7)
                                    {
                                        int nBackUpVar2 = Regler.aDatentraegerabbild[stBestWert.nPos];
                                        nBackUpVar2 += Regler.aDatentraegerabbild[stBestWert.nPos + 1] << 8;

                                        int nBackUpVar3 = Regler.aDatentraegerabbild[nRestartVarNrPos];
                                        nBackUpVar3 += Regler.aDatentraegerabbild[nRestartVarNrPos + 1] << 8;

                                        nBackUpVar2 &= ~nBitMask; //Bitfeldmaske verunden, ersetzt das Bit durch null
                                        nBackUpVar3 &= ~nBitMask; //Bitfeldmaske verunden, ersetzt das Bit durch null

                                        nBackUpVar2 |= nBitWert << nBitNo; //Bitfeld verodern
                                        nBackUpVar3 |= nRestartBitWert << nBitNo; //Bitfeld verodern

                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(nBackUpVar2);
                                        Regler.aDatentraegerabbild[stBestWert.nPos + 1] = (byte)(nBackUpVar2 >> 8);

                                        Regler.aDatentraegerabbild[nRestartVarNrPos] = (byte)(nBackUpVar3);
                                        Regler.aDatentraegerabbild[nRestartVarNrPos + 1] = (byte)(nBackUpVar3 >> 8);
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & ~nBitMask);
                                        Regler.aDatentraegerabbild[nRestartVarNrPos] = (byte)(Regler.aDatentraegerabbild[nRestartVarNrPos] & ~nBitMask);
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | nBitWert << nBitNo);
                                        Regler.aDatentraegerabbild[nRestartVarNrPos] = (byte)(Regler.aDatentraegerabbild[nRestartVarNrPos] | nRestartBitWert << nBitNo);
                                    }
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    // With subtype 1 the value replaces the low seven bits and bit
                                    // 7 is kept. Otherwise bit 7 is cleared and the value ORed in,
                                    // so 128 sets it and 0 clears it, matching the 0 or 128
                                    // reported on reading.
                                    if (nBitNoLeft == 1)
                                    {
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & 0x80); //Bits sechs bis null löschen
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & 0x7F); //Bit sieben löschen, die unteren Bits so lassen wie sind
                                        Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | Convert.ToByte(paramToBeCopied.intValue));
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    // Convert.ToUInt16 throws for negatives and values above
                                    // 65535, which skips the item. Only the low two of the four
                                    // bytes from GetBytes(int) are copied.
                                    nValue = Convert.ToUInt16(paramToBeCopied.intValue);
                                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, stBestWert.nPos, 2);
                                    break;

                                case DataType.ByteTemp:
                                    int nValue2 = Convert.ToInt16(paramToBeCopied.intValue);
                                    // This is the inverse of the read mapping: -30 to 204 become 0
                                    // to 234, and other values get 285 added, so -40 becomes 245.
                                    // A result outside 0 to 255, such as 205 (490) or -300 (-15),
                                    // throws and skips the item.
                                    if ((nValue2 >= -30) && (nValue2 <= 204))
                                    {
                                        nValue = nValue2 + 30;
                                    }
                                    else
                                    {
                                        nValue = nValue2 + 285;
                                    }
                                    Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(nValue);
                                    break;

                                case DataType.ByteRoomRef:
                                    // The value is doubled and truncated toward zero, so 21.5
                                    // gives 43 and 21.7 also gives 43 (from 43.4).
                                    nValue = (int)(paramToBeCopied.doubleValue * 2.0);
                                    Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(nValue);
                                    break;

                                case DataType.DayOfYear:
                                    // GetDate returns the month in the high byte and the day in
                                    // the low byte, and only the low two bytes of the int are
                                    // stored. For example, "64" in a common year gives 0x0305,
                                    // written as 05 03.
                                    nValue = GetDate((paramToBeCopied.Value));
                                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, stBestWert.nPos, 2);
                                    break;

                                case DataType.Text:
                                    byte[] bValue = Encoding.ASCII.GetBytes((paramToBeCopied.Value));
                                    // Longer text is cut and shorter text is padded with zero
                                    // bytes, so exactly nLenth bytes are written. Characters
                                    // outside ASCII become '?' through the ASCII encoder.
                                    for (int n = 0; n < nLenth; n++)
                                    {
                                        Regler.aDatentraegerabbild[stBestWert.nPos + n] = (n < bValue.Length) ? bValue[n] : (byte)0;
                                    }   
                                    break;

                                case DataType.ByteArray:
                                    int nLen2 = (paramToBeCopied.Value).Length;
                                    string strhValue = (paramToBeCopied.Value);
                                    // The hex string is padded on the right with '0' to 2 × nLenth
                                    // digits; for example, nLenth 3 and "A1F" give "A1F000", bytes
                                    // A1 F0 00. Extra digits are ignored. A non-hex pair throws
                                    // after the earlier bytes were already written.
                                    for (int n = nLen2; n < nLenth * 2; n++)
                                    {
                                        strhValue = strhValue + "0";
                                    }
                                    for (int n = 0; n < nLenth; n++)
                                    {
                                        Regler.aDatentraegerabbild[stBestWert.nPos + n] = Convert.ToByte(strhValue.Substring(n * 2, 2), 16);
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

        }


        /// <summary>
        /// Copies values for an older parameter list into the image in two passes. Each old entry's
        /// value is taken from the current parameter with the same Id. Flag entries in fixed Id
        /// ranges are ORed straight into bit positions. Other entries are encoded through
        /// InsertItemToOldAbbild when their communicationItem string is a table key with an offline
        /// read or write flag. The second pass encodes the entries listed as edited again, but only
        /// those with bOfflineWrite, so their values replace what the first pass stored.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> olda_dataTemp = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            // This list collects entries named in liEditierteWerteLautDatei for the second pass;
            // olda_dataTemp receives entries whose key is not in the table.
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> olda_data_Edit = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
                     
            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // The current parameter table is indexed by the old entry's Id parsed as an
                    // int. A missing or non-numeric Id throws, and the entry is skipped.
                    string a_dataTemp = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)]).Value;
                    string a_dataTempOriginal = a_dataTemp;
                    // Decimal text is reduced to an integer. "12.999" rounds up to "13", while any
                    // other fraction is cut, so "12.5" gives "12". The untruncated text is kept
                    // separately for the types that need it.
                    if (a_dataTemp.Contains("."))
                    {
                        if (a_dataTemp.Contains(".999"))
                        {
                            a_dataTemp = (int.Parse(a_dataTemp.Substring(0, a_dataTemp.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            a_dataTemp = (a_dataTemp.Substring(0, a_dataTemp.IndexOf(".")));
                        }
                    }
                     int nPosInTAG =  int.Parse(Olda_data[i].Id);

                    // Entries whose Id is in lisInKonsistenteFlagVar are not written at all.
                    if(!lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                 {
                      //Modulstatus
                      if (nPosInTAG > 300 && nPosInTAG < 324)
                      {
                          // Ids 301 to 323 map to bit (Id - 300) % 8 of byte 4 + (Id - 300) / 8;
                          // for example, 310 sets bit 2 of byte 5. The value is ORed without
                          // clearing, so a 0 cannot reset a bit, and a value other than 0 or 1
                          // reaches further bits.
                          int nRestartVar = nPosInTAG - 300;
                          int nValuePosInBytearray = 0x04 + nRestartVar/8;
                          int nOffSetP = nRestartVar % 8;
                          Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                      }

                      //Schwellwert-überschritten
                      else  if (nPosInTAG > 400 && nPosInTAG < 424)
                      {
                          // The same scheme starts at byte 7; for example, Id 417 gives index 17,
                          // which is bit 1 of byte 9.
                          int nRestartVar = nPosInTAG - 400;
                          int nValuePosInBytearray = 0x07 + nRestartVar/8;
                          int nOffSetP = nRestartVar % 8;
                          Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                      }

                      //ProzessBetriebe
                        else if (nPosInTAG > 2300 && nPosInTAG < 2324) 
                        { 
                            int nRestartVar = nPosInTAG - 500;
                            int nValuePosInBytearray = 0x19 + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8; 
                            // Unlike the neighbouring branches, this one clears the target bit
                            // before ORing, so a 0 resets a bit that is already set.
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)((Regler.aDatentraegerabbild[nValuePosInBytearray] & ~(1 << nOffSetP)) | (Int32.Parse(a_dataTemp) << nOffSetP));
                        }
                        //WmzZpBetriebe1
                        else if (nPosInTAG > 600 && nPosInTAG < 624)
                        {
                            // Ids 601 to 623 start at byte 10 and 701 to 723 at byte 13, and the
                            // three Zeitprogramm ranges start at bytes 16, 19 and 22. Each range
                            // spans three bytes, so the highest index, 23, lands in bit 7 of the
                            // third byte; for example, 1023 goes to byte 24.
                            int nRestartVar = nPosInTAG - 600;
                            int nValuePosInBytearray = 0x0a + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8; 
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                        }
                        //WmzZpBetriebe2
                        else if (nPosInTAG > 700 && nPosInTAG < 724)
                        {
                            int nRestartVar = nPosInTAG - 700;
                            int nValuePosInBytearray = 0x0d + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8; 
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                        }
                        //Zeitprogramm 1
                        else if (nPosInTAG > 800 && nPosInTAG < 824)
                        {
                            int nRestartVar = nPosInTAG - 800;
                            int nValuePosInBytearray = 0x10 + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8; 
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));    
                        }
                        //Zeitprogramm 2
                        else if (nPosInTAG > 900 && nPosInTAG < 924)
                        {
                            int nRestartVar = nPosInTAG - 900;
                            int nValuePosInBytearray = 0x13 + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8;
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                        }
                        //Zeitprogramm 3
                        else if (nPosInTAG > 1000 && nPosInTAG < 1024)
                        {
                            int nRestartVar = nPosInTAG - 1000;
                            int nValuePosInBytearray = 0x16 + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8;
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                        }
                        //Meter (Handbetrieb)
                        else if (nPosInTAG > 2412 && nPosInTAG < 2436) 
                        {
                            // Ids 2413 to 2435 start at byte 0x143 (323). For example, 2420 gives
                            // index 8, which is bit 0 of byte 324, inside the 323 to 328 range the
                            // caller zeroed.
                            int nRestartVar = nPosInTAG - 2412;
                            int nValuePosInBytearray = 0x143 + nRestartVar/8;
                            int nOffSetP = nRestartVar % 8;
                            Regler.aDatentraegerabbild[nValuePosInBytearray] = (byte)(Regler.aDatentraegerabbild[nValuePosInBytearray] | (Int32.Parse(a_dataTemp) << nOffSetP));
                        }
                        else
                        {
                            // Every other entry is noted for the second pass if its Id is in the
                            // edited list, and is also encoded now when its key allows it.
                            if (liEditierteWerteLautDatei.Contains(nPosInTAG.ToString()))
                            {
                                olda_data_Edit.Add(Olda_data[i]);
                            }
                            // Here the table is keyed by the communicationItem string. Entries
                            // absent from it are only collected and are not written in this pass.
                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                            {
                                DB_ENTRY t = dbSPPTabelle[Olda_data[i].communicationItem];

                                if (t.bOfflineWrite || t.bOfflineRead)
                                {
                                    string sComIt = Olda_data[i].communicationItem;
                                    DB_ENTRY dbEntry = dbSPPTabelle[sComIt];
                                    // ByteRoomRef and Text receive the untruncated text, so "21.5"
                                    // stays 21.5 (byte 43) and text containing a dot is kept
                                    // whole. All other types get the integer form.
                                    InsertItemToOldAbbild((DataType)int.Parse(dbEntry.strType), ((DataType)int.Parse(dbEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(dbEntry.strType) == DataType.Text) ? a_dataTempOriginal : a_dataTemp, dbEntry, Regler, Olda_data[i]);
                                }
                            }
                            else
                            {
                                olda_dataTemp.Add(Olda_data[i]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            
            // The list holds "&10", "&11" and so on, so an edited entry whose communicationItem is
            // one of these references is skipped in the second pass.
            List<string> ConsistentFlagList = new List<string>();
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                ConsistentFlagList.Add('&' + lisKonsistenteFlagVar[i]);
            }
            for (int i = 0; i < olda_data_Edit.Count; i++)
            {
                try
                {
                if (ConsistentFlagList.Contains(olda_data_Edit[i].communicationItem))
                {
                    continue;
                }
                // The value is read again from the current parameter table and reduced in the same
                // way as in the first pass.
                string a_dataTemp = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(olda_data_Edit[i].Id)]).Value;
                string a_dataTempOriginal = a_dataTemp;
                if (a_dataTemp.Contains("."))
                {
                    if (a_dataTemp.Contains(".999"))
                    {
                        a_dataTemp = (int.Parse(a_dataTemp.Substring(0, a_dataTemp.IndexOf("."))) + 1).ToString();
                    }
                    else
                    {
                         a_dataTemp= (a_dataTemp.Substring(0, a_dataTemp.IndexOf(".")));
                    }
                }

                if (dbSPPTabelle.ContainsKey(olda_data_Edit[i].communicationItem))
                {
                    // An edited entry with its own table key is written again only if
                    // bOfflineWrite is set, replacing what the first pass stored at that position.
                    // Entries that only have bOfflineRead keep the first-pass bytes.
                    if (dbSPPTabelle[olda_data_Edit[i].communicationItem].bOfflineWrite)
                    {
                        string sComIt = olda_data_Edit[i].communicationItem;
                        DB_ENTRY dbEntry = dbSPPTabelle[sComIt];
                        InsertItemToOldAbbild((DataType)int.Parse(dbEntry.strType), ((DataType)int.Parse(dbEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(dbEntry.strType) == DataType.Text) ? a_dataTempOriginal : a_dataTemp, dbEntry, Regler, olda_data_Edit[i]);
                    }
                }
                else
                {
                    // Otherwise the key is treated as a reference. The '&' is removed, and the old
                    // entry whose Id equals the rest supplies the table key; for example, "&57"
                    // uses the communicationItem of the entry with Id "57". The edited entry's own
                    // value is written there, and the search stops at the first match whether or
                    // not anything is written.
                    string sComIt = olda_data_Edit[i].communicationItem.Replace("&","");

                    for (int j = 0; j < Olda_data.Count; j++)
                    {
                        if (Olda_data[j].Id == sComIt)
                        {
                            string sOComIt = Olda_data[j].communicationItem;
                            if (!dbSPPTabelle.ContainsKey(sOComIt))
                            {
                                break;
                            }
                            DB_ENTRY dbEntry = dbSPPTabelle[sOComIt];
                            if (!dbEntry.bOfflineWrite)
                            {
                                break;
                            }
                            InsertItemToOldAbbild((DataType)int.Parse(dbEntry.strType), ((DataType)int.Parse(dbEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(dbEntry.strType) == DataType.Text) ? a_dataTempOriginal : a_dataTemp, dbEntry, Regler, olda_data_Edit[i]);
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

        //fügt einen übergebenen Wert aus einem Edit.olda an den richtigen Platz im Reglerabbild
        private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            // Encodes one text value at dbEntry's position with the same conversions as the
            // item-based copy, but parses strings and reads the bit number or length straight from
            // strSubType. It has no catch of its own, so a failed conversion throws to the calling
            // loop, which skips that entry.
            Byte val8 = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // Text containing a letter a to f is read as hex and anything else as decimal.
                    // "1F" gives 31, but "19" gives 19, not 25.
                    if (sValue.IndexOfAny(new[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                    {
                        val8 = Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        val8 = Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = val8;
                    break;

                case DataType.BitsInByte:
                    // The bit number comes from strSubType. Above 7 the bit is set in the word at
                    // nPos and nPos+1, low byte first; otherwise it is set in nPos alone. The
                    // target bit is cleared first in both paths, so 0 resets it.
                    int nBitMaske = 1 << (int.Parse(dbEntry.strSubType));
                    if (int.Parse(dbEntry.strSubType) > 7)
                    {

                        int nBackUpVar = 0;
                        val8 = Convert.ToByte(sValue);
                        nBackUpVar = Regler.aDatentraegerabbild[dbEntry.nPos];
                        nBackUpVar += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;
                        nBackUpVar &= ~nBitMaske; //Bitfeldmaske verunden, ersetzt das Bit durch null
                        nBackUpVar |= val8 << (int.Parse(dbEntry.strSubType)); //Bitfeld verodern, schreibt Startreglerabbildwert in die Bits
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(nBackUpVar);
                        Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nBackUpVar >> 8);
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMaske); //Bitfeldmaske verunden, ersetzt das Bit durch null
                        val8 = Convert.ToByte(sValue);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | val8 << (int.Parse(dbEntry.strSubType)));
                    }
                    break;

                case DataType.ByteWMZ1ModeOrTariff:
                    // The half of the byte is chosen by the entry's Id, not by its subtype. Id
                    // "832" writes the low seven bits and keeps bit 7, and Id "856" clears bit 7
                    // and ORs the value in. Any other Id leaves the byte unchanged.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80); //Bits sechs bis null löschen
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F); //Bit sieben löschen, die unteren Bits so lassen wie sind
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
                    }
                    break;
                     case DataType.Int16Intel:
                     case DataType.Int16IntelMDBReg:
                    // Convert.ToUInt16 accepts "0" to "65535" and throws otherwise; only the low
                    // two bytes of the int are copied.
                    int nValue = Convert.ToUInt16(sValue);
                    Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;

                     case DataType.ByteTemp:
                    // The same mapping as in the item-based copy applies, so "-40" becomes 245 and
                    // "20" becomes 50.
                    int nValue2 = Convert.ToInt16(sValue);
                    if ((nValue2 >= -30) && (nValue2 <= 204))
                    {
                        nValue = nValue2 + 30;
                    }
                    else
                    {
                        nValue = nValue2 + 285;
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue);
                    break;

                     case DataType.ByteRoomRef:
                    // The text is parsed with the invariant culture, so a dot is the decimal
                    // separator whatever the current culture is; "21.5" gives 43.
                    int nValue3 = (int)((Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture)) * 2.0);
                    Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nValue3);
                    break;

                case DataType.DayOfYear:
                    // The month and day word is the same as in the other copy methods, so "64" is
                    // stored as 05 03 in a common year.
                    int nValue4 = GetDate(sValue);
                    Array.Copy(BitConverter.GetBytes(nValue4), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    break;
                case DataType.Text:
                    // The text is cut or zero-padded to exactly the length given in strSubType.
                    int nLen = int.Parse(dbEntry.strSubType);
                    byte[] bValue = Encoding.ASCII.GetBytes(sValue);
                    for (int n = 0; n < nLen; n++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + n] = (n < bValue.Length) ? bValue[n] : (byte)0;
                    }
                    break;

                case DataType.ByteArray: //HexCode

                    int nLenh = int.Parse(dbEntry.strSubType);
                    int nLen2 = sValue.Length;
                    string strhValue = sValue;
                    // Hex digits are right-padded with '0' to twice the length; for example,
                    // length 2 and "F" give "F000", bytes F0 00.
                    for (int n = nLen2; n < nLenh * 2; n++)
                    {
                        strhValue = strhValue + "0";
                    }
                    for (int n = 0; n < nLenh; n++)
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos + n] = Convert.ToByte(strhValue.Substring(n * 2, 2), 16);
                    }
                    break;
            }
        }

        //-------------------------------------------------------------------------------------------
        //Wert eines einzelnen Parameters in das Reglerabbild kopieren
        //-------------------------------------------------------------------------------------------
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Encodes a single item with the same type handling as
            // ParameterWerteInReglerabbildKopieren, but without the duplicate checks, the
            // visibility test and the id 6 overflow split. Any failure, such as a value outside a
            // type's range, is swallowed, and the bytes not yet written stay as they were.
            try
            {
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stBestWert = GetXMLData(a_data, dbSPPTabelle);
                    DataType nDatentyp = (DataType)(int.Parse(stBestWert.strType));
                    int nLenth = 0;
                    int nBitNo = 0;
                    int nBitMask = 0;
                    int nBitNoLeft = 0;
                    int nValue = 0;
                    int nRestartVarNrPos = 99999;

                    // Byteanzahl evaluieren
                    if (stBestWert.strSubType != "")
                    {
                        if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                        {
                            nLenth = int.Parse(stBestWert.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nBitNoLeft = int.Parse(stBestWert.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nBitNo = stBestWert.strSubType.IndexOf(',');
                            nRestartVarNrPos = int.Parse(stBestWert.strSubType.Substring(nBitNo + 1));
                            nBitNo = int.Parse(stBestWert.strSubType.Substring(0, nBitNo));
                            nBitMask = 1 << nBitNo;
                        }
                        else
                        {
                            nBitNo = int.Parse(stBestWert.strSubType);
                            nBitMask = 1 << nBitNo;
                        }
                    }

                    switch (nDatentyp)
                    {
                        case DataType.Byte:
                        case DataType.ByteNoOffset:
                            // Unlike the bulk copy, an out-of-range value throws here before
                            // anything is stored, so the byte keeps its previous content instead
                            // of becoming 0.
                            Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(a_data.intValue);
                            break;

                        case DataType.BitsInByte:
                            if (nBitNo > 7)
                            {
                                int nBackUpVar = Regler.aDatentraegerabbild[stBestWert.nPos];
                                nBackUpVar += Regler.aDatentraegerabbild[stBestWert.nPos + 1] << 8;
                                nBackUpVar &= ~nBitMask;
                                nBackUpVar |= Convert.ToByte(a_data.intValue) << nBitNo;
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(nBackUpVar);
                                Regler.aDatentraegerabbild[stBestWert.nPos + 1] = (byte)(nBackUpVar >> 8);
                            }
                            else
                            {
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & ~nBitMask);
                                nValue = Convert.ToByte(a_data.intValue);
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | nValue << nBitNo);
                            }
                            break;

                        case DataType.ErrMsgCodeFrom2Reg:
                            //2 -> beide Bits löschen, 1 -> beide Bits setzen, 0 -> nur Restart-Bit setzen
                            int nBitWert = 0;
                            int nRestartBitWert = 0;
                            // Only 0, 1 and 2 are mapped; any other byte value leaves both bits
                            // cleared.
                            if (Convert.ToByte(a_data.intValue) == 2)
                            {
                                nBitWert = 0;
                                nRestartBitWert = 0;
                            }
                            if (Convert.ToByte(a_data.intValue) == 1)
                            {
                                nBitWert = 1;
                                nRestartBitWert = 1;
                            }
                            if (Convert.ToByte(a_data.intValue) == 0)
                            {
                                nBitWert = 0;
                                nRestartBitWert = 1;
                            }

                            if (nBitNo > 7)
                            {
                                int nBackUpVar2 = Regler.aDatentraegerabbild[stBestWert.nPos];
                                nBackUpVar2 += Regler.aDatentraegerabbild[stBestWert.nPos + 1] << 8;

                                int nBackUpVar3 = Regler.aDatentraegerabbild[nRestartVarNrPos];
                                nBackUpVar3 += Regler.aDatentraegerabbild[nRestartVarNrPos + 1] << 8;

                                nBackUpVar2 &= ~nBitMask;
                                nBackUpVar3 &= ~nBitMask;

                                nBackUpVar2 |= nBitWert << nBitNo;
                                nBackUpVar3 |= nRestartBitWert << nBitNo;

                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(nBackUpVar2);
                                Regler.aDatentraegerabbild[stBestWert.nPos + 1] = (byte)(nBackUpVar2 >> 8);

                                Regler.aDatentraegerabbild[nRestartVarNrPos] = (byte)(nBackUpVar3);
                                Regler.aDatentraegerabbild[nRestartVarNrPos + 1] = (byte)(nBackUpVar3 >> 8);
                            }
                            else
                            {
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & ~nBitMask);
                                Regler.aDatentraegerabbild[nRestartVarNrPos] = (byte)(Regler.aDatentraegerabbild[nRestartVarNrPos] & ~nBitMask);
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | nBitWert << nBitNo);
                                Regler.aDatentraegerabbild[nRestartVarNrPos] = (byte)(Regler.aDatentraegerabbild[nRestartVarNrPos] | nRestartBitWert << nBitNo);
                            }
                            break;

                        case DataType.ByteWMZ1ModeOrTariff:
                            if (nBitNoLeft == 1)
                            {
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & 0x80); //Bits sechs bis null löschen
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | Convert.ToByte(a_data.intValue));
                            }
                            else
                            {
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] & 0x7F); //Bit sieben löschen
                                Regler.aDatentraegerabbild[stBestWert.nPos] = (byte)(Regler.aDatentraegerabbild[stBestWert.nPos] | Convert.ToByte(a_data.intValue));
                            }
                            break;

                        case DataType.Int16Intel:
                        case DataType.Int16IntelMDBReg:
                            nValue = Convert.ToUInt16(a_data.intValue);
                            Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, stBestWert.nPos, 2);
                            break;

                        case DataType.ByteTemp:
                            int nValue2 = Convert.ToInt16(a_data.intValue);
                            if ((nValue2 >= -30) && (nValue2 <= 204))
                            {
                                nValue = nValue2 + 30;
                            }
                            else
                            {
                                nValue = nValue2 + 285;
                            }
                            Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(nValue);
                            break;

                        case DataType.ByteRoomRef:
                            // doubleValue is doubled and truncated, so 21.5 gives 43; a result
                            // above 255 or below 0 throws and leaves the byte unchanged.
                            nValue = (int)(a_data.doubleValue * 2.0);
                            Regler.aDatentraegerabbild[stBestWert.nPos] = Convert.ToByte(nValue);
                            break;

                        case DataType.DayOfYear:
                            nValue = GetDate(a_data.Value);
                            Array.Copy(BitConverter.GetBytes(nValue), 0, Regler.aDatentraegerabbild, stBestWert.nPos, 2);
                            break;

                        case DataType.Text:
                            byte[] bValue = Encoding.ASCII.GetBytes(a_data.Value);
                            for (int n = 0; n < nLenth; n++)
                            {
                                Regler.aDatentraegerabbild[stBestWert.nPos + n] = (n < bValue.Length) ? bValue[n] : (byte)0;
                            }
                            break;

                        case DataType.ByteArray:
                            int nLen2 = a_data.Value.Length;
                            string strhValue = a_data.Value;
                            for (int n = nLen2; n < nLenth * 2; n++)
                            {
                                strhValue = strhValue + "0";
                            }
                            for (int n = 0; n < nLenth; n++)
                            {
                                Regler.aDatentraegerabbild[stBestWert.nPos + n] = Convert.ToByte(strhValue.Substring(n * 2, 2), 16);
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //-------------------------------------------------------------------------------------------
        //Sichtbarkeit der Verriegelungen auswerten und im TAG setzen
        //-------------------------------------------------------------------------------------------
        static private void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // Applies the visibility record to the item list by walking it with one running index.
            // The list must follow a fixed order. After STARTREGLERABBILD come, for each CO, a
            // directory item, a numbered item and its FB groups, then, for each PA, a directory
            // item, a numbered item and its parameters. After those come the time-program
            // directories, the items after HANDBETRIEBANFANG and an optional ANFANGWMZCONVERSION
            // block. A count that does not match the list shifts every later flag onto the wrong
            // item.
            int nIndex = 0;
            int nVar = 0;

            int i2;
            int i3;
            int i4;

            //Fehlerabfrage beim Datenübergang
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                return;
            }

            //Tag verkürzen
            Verriegelungen stPos = Regler.stSichtbarkeit;

            // stPos is a copy of the record but is only read; flags are written to the items, not
            // back into the record. This search has no end bound, so the list must contain
            // STARTREGLERABBILD.
            while (a_data[nIndex].name != "STARTREGLERABBILD")
            {
                nIndex++;
            }

            // Steps past the marker, so nIndex points at the first CO directory item.
            nIndex++;

            try
            {
                for (i2 = 0; i2 < stPos.nCOAnzahl; i2++)
                {
                    COStruct CO = stPos.astCOs[i2];

                    // The CO's byte sets or clears FlagVisible on its directory item through
                    // directoryFlags, while the items below it use parameterFlags.
                    if (CO.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    nIndex++;

                    // The next item's name is converted to a number and the result is discarded. A
                    // non-numeric name throws, and the catch below passes that to the caller.
                    Convert.ToInt32(a_data[nIndex].name);

                    nIndex++;
                    for (i3 = 0; i3 < CO.nFBAnzahl; i3++)
                    {
                        // Each FB item takes FlagVisible from the CO byte and FlagHide from its
                        // own byte: 1 clears FlagHide, and any other value sets it. nIndex then
                        // moves two items on to the group's first parameter.
                        if (CO.bSichtbar == 1)
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagVisible);
                        }
                        FBStruct FB = CO.astFBs[i3];

                        if (FB.bSichtbar == 1)
                        {
                            a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagHide);
                        }
                        else
                        {
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                        }
                        nIndex += 2;

                        // With a count of 0, every item up to FBPARAMETERENDE is hidden but keeps
                        // the CO visibility, and the marker itself is stepped over.
                        if (FB.nFBParameterAnzahl == 0)
                        {
                            while (a_data[nIndex].name != "FBPARAMETERENDE")
                            {

                                if (CO.bSichtbar == 1)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }


                                a_data[nIndex++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            nIndex++;
                        }
                        else
                        {
                            for (i4 = 0; i4 < FB.nFBParameterAnzahl; i4++)
                            {
                                if (CO.bSichtbar == 1)
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagVisible);
                                }

                                if (FB.aFBParameterSichtbar[i4] == 1)
                                {
                                    a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagHide);
                                }
                                else
                                {
                                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                                }
                                nIndex++;
                            }
                            // Steps over one item after the listed parameters, just as the
                            // zero-count path steps over FBPARAMETERENDE.
                            nIndex++;
                        }
                    }
                }
            }
            catch (Exception ex)
            { throw ex; }

            try
            {
                for (i2 = 0; i2 < stPos.nPAAnzahl; i2++)
                {
                    PAStruct PA = stPos.astPAs[i2];

                    // The PA byte sets or clears FlagVisible on its directory item.
                    if (PA.bSichtbar == 1)
                    {
                        a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;

                    }
                    else
                    {
                        a_data[nIndex].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                    }
                    nIndex++;


                    // If the numbered item after it parses to 5, that directory is made visible
                    // whatever the PA byte says. A non-numeric name throws and ends the pass.
                    if (Convert.ToInt32(a_data[nIndex].name) == 5)
                    {
                        a_data[nIndex - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }

                    nIndex++;

                    for (i3 = 0; i3 < PA.nParameterAnzahl; i3++)
                    {
                        // A PA parameter is shown only when both the PA byte and its own byte are
                        // 1; otherwise it gets FlagHide and loses FlagVisible.
                        if (PA.bSichtbar == 1 && PA.aPAParameterSichtbar[i3] == 1)
                        {
                            a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagHide);
                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {

                            a_data[nIndex].parameterFlags |= TParameterFlags.FlagHide;
                            a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagVisible);

                            TParameterFlags readonlyflags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;

                            // Applies to hidden non-dummy items whose number is in
                            // aDoppelteSDCEintraegeMitAndererRange and that carry FlagRangeError.
                            // The error flag and both limit flags are cleared, the value is reset
                            // to defaultValue and then clamped; for example, a default of 5 with
                            // minValue 10 ends as 10. A null or non-numeric communicationItem
                            // throws and ends the pass.
                            if (a_data[nIndex].name != "PAPARAMETERDUMMY")
                            {
                                nVar = int.Parse(a_data[nIndex].communicationItem);

                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    //doppelter Eintrag gefunden
                                    if (nVar == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagVisible);

                                        if ((a_data[nIndex].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[nIndex].parameterFlags &= ~readonlyflags;
                                            a_data[nIndex].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                            a_data[nIndex].Value = a_data[nIndex].defaultValue;

                                            //Wert auf die Grenzen begrenzen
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
            }
            catch (Exception ex)
            {
                throw ex;
            }

            //Zeitprogramme 
            byte[] aSichtbarZP = Regler.stSichtbarkeit.stZPs.aSichtbar;

            // Time programs are matched by position. For each of the nAnzahlZeitprogramme entries,
            // the index advances to the next item whose runtime type name contains DIRECTORYTABLE
            // in any letter case, and that item's FlagVisible follows the entry's byte.
            for (int i = 0; i < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; i++)
            {
                while (!((a_data[nIndex]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")))
                {
                    nIndex++;
                }
                if (aSichtbarZP[i] == 1)
                {
                    a_data[nIndex].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].directoryFlags &= ~(TDirectoryFlags.FlagVisible);
                }

                nIndex++;
            }


            //Handbetrieb
            byte[] aSichtbarHandbetrieb = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;
            // The Handbetrieb items directly after the marker get FlagVisible from the record in
            // order; their FlagHide is left as it is.
            while (a_data[nIndex].name != "HANDBETRIEBANFANG")
            {
                nIndex++;
            }

            nIndex++;

            for (int i = 0; i < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems; i++)
            {
                if (aSichtbarHandbetrieb[i] == 1)
                {
                    a_data[nIndex].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[nIndex].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
                nIndex++;
            }

            //WMZ-Umschaltung auswerten
            if (nIndex >= a_data.Count)
            {
                return;
            }


            // The WMZ block is optional. If the list ends before this marker, the method returns
            // with the earlier flags already applied.
            while (a_data[nIndex].name != "ANFANGWMZCONVERSION")
            {
                nIndex++;
                if (nIndex >= a_data.Count)
                {
                    return;
                }
            }

            // Items +1 to +4 after the marker are switches, where 0 means off, and +5 to +7 are
            // status values. Three groups of four items follow at +8, +12 and +16.
            int nStatus = a_data[nIndex + 1].intValue;
            bool WmzZpEins = true;

            if (nStatus == 0)
            {
                WmzZpEins = false;
            }

            nStatus = a_data[nIndex + 2].intValue;
            bool WmzZpZwei = true;

            if (nStatus == 0)
            {
                WmzZpZwei = false;
            }

            nStatus = a_data[nIndex + 3].intValue;
            bool WmzZpDrei = true;

            if (nStatus == 0)
            {
                WmzZpDrei = false;
            }

            nStatus = a_data[nIndex + 4].intValue;
            bool WmzZpVier = true;

            if (nStatus == 0)
            {
                WmzZpVier = false;
            }

            int nStatus2 = a_data[nIndex + 5].intValue;
            int nStatus3 = a_data[nIndex + 6].intValue;
            int nStatus4 = a_data[nIndex + 7].intValue;

            // The +12 and +16 groups are hidden first; the checks below can then move the flags of
            // the +8 group onto one of them and hide +8.
            for (int i = 0; i < 4; i++)
            {
                a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                a_data[nIndex + 12 + 4 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);
            }

            if (WmzZpEins & WmzZpDrei & nStatus3 == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }

            // If switches 1 and 2 are on and the +5 status is 0, the +12 group takes the +8
            // group's flags and +8 is hidden. For example, a visible +8 item ends hidden, with its
            // counterpart at +12 visible.
            if (WmzZpEins & WmzZpZwei & nStatus2 == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    a_data[nIndex + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + 4 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }

            // Order matters here: when the previous condition also held, this block copies the +8
            // flags as that block left them.
            if (WmzZpEins & WmzZpVier & nStatus4 == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    a_data[nIndex + 12 + 4 + i].parameterFlags = a_data[nIndex + 8 + i].parameterFlags;
                    a_data[nIndex + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 8 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);

                    a_data[nIndex + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nIndex + 12 + i].parameterFlags &= ~(TParameterFlags.FlagVisible);
                }
            }
        }

        /// <summary>
        /// For the item at index ni whose number is 117, 118 or 119 and that has FlagRangeError,
        /// clears the error flag and the lower and upper limit flags; other items are left as they
        /// are. A non-numeric communicationItem or an index out of range is swallowed.
        /// </summary>
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            try
            {
                int nNr = int.Parse(a_data[ni].communicationItem);
                TParameterFlags noerrorandnoHide = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
            {

                if (nNr == aSDCEintraegeFBParameterOhneRangeError[i] && ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError))
                {
                        a_data[ni].parameterFlags &= ~noerrorandnoHide;
                        a_data[ni].parameterFlags &= ~(TParameterFlags.FlagRangeError);
                    }
                }
            }
            catch (Exception)
            { }
        }

        //-------------------------------------------------------------------------------------------
        //Default-Parameterwerte auslesen
        //-------------------------------------------------------------------------------------------
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            // Decodes the buffer like ParameterWerteAuslesen but stores each result in dcDefaults
            // under the item's id instead of changing the item. When a protocol is selected, the
            // position comes from each item's communicationItem. Otherwise it comes only from the
            // convertParameters mapping in Convert mode, so items without a mapping, and every
            // item outside Convert mode, are skipped.
            int nPos = -1;
            CBaseDatabase db = (CBaseDatabase)a_data[0].database;
            bool IsOnline = false;
            Dictionary<int, string> dcSelDefaults2 = null;

            //read parameters with default values?
            if (db.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                TTV4Action curAction = ((IOperatingMode)(db.getAdditionalValue("OperatingMode"))).getAction();
                if (curAction == TTV4Action.Convert)
                {
                    dcSelDefaults2 = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                IsOnline = true;
            }


            for (int i = 0; i < a_data.Count; i++)
            {
                try

                {
                    if (a_data[i] is IBaseParameter)
                    {
                        //id as key
                        int id = (a_data[i] as IBaseParameter).id;

                        if (IsOnline)
                        {
                            // When a protocol is selected, an item without a communicationItem
                            // gets -1 and falls through to the check below.
                            nPos = ((a_data[i] as IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1; //evaluate sdc var nr
                        }
                        else
                        {
                            // Without a protocol only mapped ids are read; for example, id 42
                            // mapped to "17" is decoded through table entry 17.
                            if (dcSelDefaults2 != null && dcSelDefaults2.ContainsKey(id) && dcSelDefaults2[id] != null)
                            {

                                nPos = Convert.ToInt32(dcSelDefaults2[id]);
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (nPos != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stBestWert;

                            if (nPos != -1)
                            {
                                stBestWert = Utility.GetXMLData(nPos, dbSPPTabelle);
                            }
                            else
                            {
                                stBestWert = GetXMLData(a_data[i], dbSPPTabelle);
                            }

                            DataType nDatentyp = (DataType)(int.Parse(stBestWert.strType));
                            int nLenth = 0;
                            int nBitNo = 0;
                            int nBitMask = 0;
                            int nBitNoLeft = 0;
                            int nValue = 0;
                            int nRestartVarNrPos = 99999;
                            double fValue = 0;

                            // Byteanzahl evaluieren
                            if (stBestWert.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nLenth = int.Parse(stBestWert.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nBitNoLeft = int.Parse(stBestWert.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBitNo = stBestWert.strSubType.IndexOf(',');
                                    nRestartVarNrPos = int.Parse(stBestWert.strSubType.Substring(nBitNo + 1));
                                    nBitNo = int.Parse(stBestWert.strSubType.Substring(0, nBitNo));
                                    nBitMask = 1 << nBitNo;
                                }
                                else
                                {
                                    nBitNo = int.Parse(stBestWert.strSubType); //Bitnummer
                                    nBitMask = 1 << nBitNo;
                                }
                            }
                            // The conversions match ParameterWerteAuslesen, so each stored string
                            // equals what that method would put into Value.
                            switch (nDatentyp)
                            {
                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    // The indexer adds a new entry or replaces an existing one. A
                                    // null dcDefaults throws for every item, and the catch leaves
                                    // nothing recorded.
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stBestWert.nPos]).ToString(); //Pos = Startreglerabbild-Position des Bytes
                                    break;

                                case DataType.BitsInByte:
                                    nValue = 0;
                                    nValue = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, stBestWert.nPos) & nBitMask) >> nBitNo); //Bit per Bitfeldmaske ausmaskieren und nach rechts schieben
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nValue.ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    nValue = 0;
                                    int nFBparameterZeroFlagValueaDatentraegerabbild = 0;
                                    nFBparameterZeroFlagValueaDatentraegerabbild = ((BitConverter.ToInt16(Regler.aDatentraegerabbild, stBestWert.nPos) & nBitMask) >> nBitNo);
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, nRestartVarNrPos) & nBitMask) >> nBitNo) == 0)
                                    {
                                        nValue = 2; // -> 5nk passiv mit Restart = 0
                                    }
                                    else
                                    {
                                        nValue = nFBparameterZeroFlagValueaDatentraegerabbild;
                                    }

                                    dcDefaults[(a_data[i] as IBaseParameter).id] = (nValue).ToString();


                                    break;


                                case DataType.ByteWMZ1ModeOrTariff:
                                    if (nBitNoLeft == 1)
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stBestWert.nPos] & 0x7F)).ToString();  //Bit sieben löschen
                                    }
                                    else
                                    {
                                        dcDefaults[(a_data[i] as IBaseParameter).id] = ((Regler.aDatentraegerabbild[stBestWert.nPos] & 0x80)).ToString(); //Bits sechs bis null löschen
                                    }
                                    break;

                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:
                                    nValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stBestWert.nPos);
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = nValue.ToString();
                                    break;

                            case DataType.ByteTemp:
                                nValue = Regler.aDatentraegerabbild[stBestWert.nPos];
                                if ((nValue >= 0x00) && (nValue <= 0xEA))
                                {
                                    nValue = nValue - 30;
                                }
                                else
                                {
                                    nValue = nValue - 285;
                                }
                                dcDefaults[(a_data[i] as IBaseParameter).id] = nValue.ToString();
                                break;

                            case DataType.ByteRoomRef:
                                fValue = Regler.aDatentraegerabbild[stBestWert.nPos] / 2.0;
                                dcDefaults[(a_data[i] as IBaseParameter).id] = fValue.ToString();
                                break;

                            case DataType.DayOfYear:
                                nValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, stBestWert.nPos);
                                string strDatum = "";
                                SetDayOfYear((nValue >> 8) & 0xFF, (nValue & 0xFF), ref strDatum);   //Tagnummer --> DatumString
                                dcDefaults[(a_data[i] as IBaseParameter).id] = strDatum;

                                break;

                            case DataType.Text:
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Encoding.ASCII.GetString(Regler.aDatentraegerabbild,
                                    stBestWert.nPos, nLenth).Trim('\x0');
                                break;

                            case DataType.ByteArray:
                                StringBuilder res = new StringBuilder(nLenth * 2);
                                for (int nIndex = 0; nIndex < nLenth; nIndex++)
                                {
                                    byte b = Regler.aDatentraegerabbild[nIndex + stBestWert.nPos];
                                    res.Append(HEX_TABLE[b >> 4]);
                                    res.Append(HEX_TABLE[b & 0x0F]);
                                }
                                dcDefaults[(a_data[i] as IBaseParameter).id] = res.ToString();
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

        #region Utility::
        /// <summary>
        /// Upper-case hex digits indexed by a 4-bit value, so byte 0xAB is formatted as "AB".
        /// </summary>
        private static readonly char[] HEX_TABLE = new[]
           {
                        '0', '1', '2', '3',
                        '4', '5', '6', '7',
                        '8', '9', 'A', 'B',
                        'C', 'D', 'E', 'F'
                    };

        /// <summary>
        /// extracts from the resource passport data information
        /// </summary>
        /// <param name="stTreeItem"></param>
        /// <returns></returns>
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Converts communicationItem to an int and returns the table entry under it.
            // Convert.ToInt32 turns a null string into 0, non-numeric text throws FormatException,
            // and a missing key throws KeyNotFoundException.
            int CoINr = Convert.ToInt32(stTreeItem.communicationItem);
            return dbSPPTabelle[CoINr];
        }

        //Tagesnummer aus Monat und Tag erzeugen
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            // Adds the lengths of the months before nMonth in the current calendar year, then
            // nDay, and passes the result out through strDatex; the return value is always 0.
            // Month 3, day 1 gives 60, or 61 in a leap year. An unwritten 0xFF word gives month
            // 255, which makes DaysInMonth throw, so the calling item keeps its value.
            int nIndex = 1;
            int nDayNrNew = 0;

            while (nIndex < nMonth)
            {
                nDayNrNew += DateTime.DaysInMonth(DateTime.Now.Year, nIndex);
                nIndex++;
            }
            nDayNrNew += nDay;
            strDatex = nDayNrNew.ToString();

            Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);
            return 0;
        }

        //Gibt ein Word aus Monat, Tag zurück
        private static int GetDate(string strDatum)
        {
            //calculate month and day of daynumber
            int i = 1;
            // Works as the inverse of SetDayOfYear: it adds month lengths of the current year
            // until the total reaches the day number, then returns (month << 8) + day. For "64" in
            // a common year, 31 and 59 stay below 64 and 90 does not, so the month is 3 and the
            // day is 64 - 59 = 5, giving 0x0305. A number beyond the year's total reaches month 13
            // and throws.
            int rday;
            int rday2 = 0;

            while (true)
            {
                var nDaysInM = DateTime.DaysInMonth(DateTime.Now.Year, i);
                rday2 = rday2 + nDaysInM;
                if (rday2 >= Convert.ToInt32(strDatum)) break;
                i += 1;
            }
            rday2 = rday2 - DateTime.DaysInMonth(DateTime.Now.Year, i);
            rday = Convert.ToInt32(strDatum) - rday2;

            return ((i << 8) + rday);
        }



        #endregion Utility::
    }
}
