/*
 * Converts between a controller's raw memory image and the tree of parameter items the program
 * edits. Reading decodes each parameter: its byte position, numeric data type and sub-type string
 * come from a table keyed by its communication item, and the decoded text goes into the item's
 * Value. VerriegelungenAuslesen then walks the same tree in a fixed order and sets visible and
 * hide flags from the packed visibility structure. Writing goes the other way: the image is filled
 * with 255, two bit-field regions are zeroed, and every parameter is encoded, either from the
 * current tree or from an older parameter list keyed by string. Reglerabbild is passed by value,
 * but its byte array is a shared reference, so every byte write lands in the caller's image.
 */
#region Using Directives
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using CommonFunctions = TrovisDllGemeinsameKlassen.CommonFunctions;
#endregion

#pragma warning disable CS1591

namespace IXRIRIO.RENVOTIXAnbindung_200
{
    /// <summary>
    /// Holds no per-call state; the static lists and arrays below are fixed ID and address sets
    /// that the methods consult, and every method works only on the image, tree and table passed to
    /// it.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        /// <summary>
        /// With sequential layout and Pack = 1 this marshals to 65 bytes: one visibility byte, a
        /// four-byte count and 60 per-parameter bytes. One instance exists per entry of
        /// Verriegelungen.astPAs. VerriegelungenAuslesen shows a parameter of the entry only when
        /// bSichtbar and that parameter's byte in aPAParameterSichtbar are both 1.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// A value of 1 makes this entry's directory item visible in VerriegelungenAuslesen.
            /// Any other value hides the directory, unless its numbered item is 5, and also hides
            /// every parameter of the entry.
            /// </summary>
            public byte bSichtbar;
            // beschreibt die Anzahl an aktuellen Parametern
            public int nParameterAnzahl;
            // beschreibt die Sichtbarkeit der Pausenzeiten im Hauptmenü
            // 0 = ausgeblendet, 1 = wird eingeblendet
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] aPAParameterSichtbar;
            /// <summary>
            /// Allocates the 60-byte array, which default(PAStruct) leaves null. Code that indexes
            /// aPAParameterSichtbar therefore depends on this constructor or on marshaling to fill
            /// it. The count argument is a byte, so only 0–255 can be passed here, although the
            /// field is an int.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0,
                            byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];

            }
        }

        /// <summary>
        /// Marshals to 35 bytes: a visibility byte, a four-byte parameter count and 30
        /// per-parameter visibility bytes. VerriegelungenAuslesen indexes aFBParameterSichtbar up
        /// to nFBParameterAnzahl − 1, so that count must stay at or below 30.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// A value of 1 clears FlagHide on the function block's item in the tree. Any other
            /// value sets FlagHide on it.
            /// </summary>
            public byte bSichtbar;
            // beschreibt die Anzahl an aktuellen FBParametern
            public int nFBParameterAnzahl;
            // beschreibt die einzelnen Parameter von dem CO der FB
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] aFBParameterSichtbar;
            /// <summary>
            /// Allocates the 30-byte array, which default(FBStruct) leaves null.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0,
                            int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }

        /// <summary>
        /// Marshals to 1 + 4 + 24 × 35 = 845 bytes, because the 24 FBStruct entries, including
        /// their byte arrays, are laid out inline. VerriegelungenAuslesen walks only the first
        /// nFBAnzahl of them, in array order.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// A value of 1 sets FlagVisible on the CO directory item and on every item of its
            /// function blocks. Any other value clears FlagVisible on all of them. Hiding of single
            /// items is decided separately by the FB bytes.
            /// </summary>
            public byte bSichtbar;
            // beschreibt die anzahl an aktuellen FBs
            public int nFBAnzahl;
            // beschreibt die Sichtbarkeit der FBs
            // 0 = ausgeblendet, 1 = wird eingeblendet
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public FBStruct[] astFBs;
            /// <summary>
            /// Fills all 24 slots with constructed FBStruct values, so each nested byte array
            /// exists. A plain new FBStruct[24] would hold entries whose arrays are null.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0,
                            int nFBAnzahlPar = 0)
            {

                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[24];
                for (int i = 0; i < 24; i++)
                {
                    // Each slot starts invisible, with zero parameters.
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }

        /// <summary>
        /// Marshals to 14 bytes. Entry r of aSichtbar sets the visibility of the r-th directory
        /// item that VerriegelungenAuslesen finds after the PA section. nAnzahlZeitprogramme must
        /// not exceed 10, the array length.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            // beschreibt wieviele Zeitprogramme aktuell existieren
            public int nAnzahlZeitprogramme;
            // beschreibt die Sichtbarkeit der Verzweigung zum Zeitprogammemenü im Hauptmenü
            // 0 = ausgeblendet, 1 = wird eingeblendet
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] aSichtbar;
            /// <summary>
            /// Allocates the 10-byte array, which the default struct value leaves null.
            /// </summary>
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }

        /// <summary>
        /// Marshals to 54 bytes. aSichtbar[r] == 1 sets FlagVisible on the r-th item after the
        /// HANDBETRIEBANFANG marker, so nAnzahlItems must not exceed 50.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            // beschreibt die Anzahl der Items im Hndbetriebsmenü
            public int nAnzahlItems;
            // beschreibt die Sichtbarkeit der Items im Handbetriebsmenü
            // 0 = ausgeblendet, 1 = wird eingeblendet
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] aSichtbar;
            /// <summary>
            /// Allocates the 50-byte array, which the default struct value leaves null.
            /// </summary>
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }

        /// <summary>
        /// The whole visibility block, 4 + 10 × 845 + 4 + 10 × 65 + 14 + 54 = 9176 bytes when
        /// marshaled with Pack = 1. Only the first nCOAnzahl COs and the first nPAAnzahl PA entries
        /// are read, in array order. That order and those counts must match the order of the items
        /// in the parameter tree.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            // beschreibt die Anzahl der Customer Options
            public int nCOAnzahl;
            // beschreibt die Sichtbarkeit der Customer Options
            // 0 = ausgeblendet, 1 = wird eingeblendet
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public COStruct[] astCOs;
            // beschreibt die Anzahl der Pausenzeiten (1-3)
            public int nPAAnzahl;
            // beschreibt die Sichtbarkeit der Pausenzeiten im Hauptmenü
            // 0 = ausgeblendet, 1 = wird eingeblendet
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public PAStruct[] astPAs;
            /// <summary>
            /// Read by the time-program section of VerriegelungenAuslesen, after all PA entries
            /// have been walked.
            /// </summary>
            public ZeitprogrammeStruct stZPs;
            /// <summary>
            /// Read after the time programs and before the optional WMZ block.
            /// </summary>
            public HandbetriebStruct stHandbetrieb;
            /// <summary>
            /// Builds every nested array, so a freshly constructed block can be indexed at any
            /// depth. The counts take the given values, 0 by default, and VerriegelungenAuslesen
            /// walks no CO or PA entry until they are set.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0,
                                  int nPAAnzahlPar = 0)
            {
                nCOAnzahl = nCOAnzahlPar;
                nPAAnzahl = nPAAnzahlPar;
                astCOs = new COStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    // Each CO is built through its constructor so that its 24 FB entries get their
                    // own arrays.
                    astCOs[i] = new COStruct(0, 0);
                }
                astPAs = new PAStruct[10];
                for (int i = 0; i < 10; i++)
                {
                    // Each PA entry is built through its constructor so that its 60-byte array
                    // exists.
                    astPAs[i] = new PAStruct(0, 0);
                }
                stZPs = new ZeitprogrammeStruct(0);
                stHandbetrieb = new HandbetriebStruct(0);
            }
        }

        /// <summary>
        /// The complete image: cnGroesseDTAbbild raw bytes followed by the 9176-byte visibility
        /// block. Because it is a struct it is copied on each call, but aDatentraegerabbild is an
        /// array reference. Byte writes inside the methods therefore reach the caller's array,
        /// while reassigning a field of the copy would not.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            // ehemalige Datenträgerabildstruktur
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
            public byte[] aDatentraegerabbild;
            // Sichtbarkeitsstruktur
            public Verriegelungen stSichtbarkeit;
            /// <summary>
            /// The argument is ignored. Calling this constructor is what allocates the byte array
            /// and all nested visibility arrays, which default(Reglerabbild) leaves null.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                stSichtbarkeit = new Verriegelungen(0, 0);
            }

        }

        /// <summary>
        /// Consistency parameter IDs. In the second pass of
        /// ParameterWerteInAltesReglerabbildKopieren, their "&amp;"-prefixed form ("&amp;10",
        /// "&amp;11", …) marks edited entries that are skipped.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Parameter IDs that the first pass of ParameterWerteInAltesReglerabbildKopieren skips
        /// entirely, so they are neither written nor queued.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

        // Bei der Ramp-funktion werden bei einigen Parametern nicht die kompletten Daten aus dem Reglerabbild gelesen, da der Operator R5.05 bzw. R5.06 keinen einmaligen Bytewert darstellt
        static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };
        static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3050, 3051, 3100, 3101 };

        /// <summary>
        /// Maps a nibble 0–15 to its uppercase hex digit when a ByteArray is shown as text; for
        /// example, byte 0xAB becomes "AB".
        /// </summary>
        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                'A', 'B', 'C', 'D', 'E', 'F' };

        // Folgende Parameter haben Defaultwerte die auf ungültige Konsistenzwerte abgebildet werden
        // Bei diesen Parametern wird innerhalb dieser Funktion der ErrorFlag entfernt
        static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119, };

        // ab hier die Funktionen, die bestehenden Regler einlesen und die Tabelle generieren

        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            // Values are decoded before flags are set. VerriegelungenAuslesen resets some hidden
            // duplicate parameters with range errors to their default, and running the decode
            // afterwards would overwrite that reset with the image bytes.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);

            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// Builds a fresh image from the current tree. The fill and the zeroing must come first,
        /// because several encoders change only some bits of a byte and keep the rest of what is
        /// already there.
        /// </summary>
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // 255 is the start value of every byte that no parameter writes.
            int i = 0;
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;
            }

            // Bytes 4–24 and 323–328 start at zero instead. In the old-image path, the ID-range
            // branches OR single bits into bytes 4–24 and 323–325, which only gives the intended
            // bits on a zero base.
            Regler.aDatentraegerabbild[4] = 0;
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
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;


            // The first tree item is the route to the shared database, so a_data must not be
            // empty.
            IXRIRIO.CoreObjects.IBaseSdcTable currentSdcProtocolTable = a_data[0].database.currentMainTable.currentSdcProtocolTable;

            string strDBName = currentSdcProtocolTable.getCommunicationParameterValue("DatabaseFilename");
            // If no DatabaseFilename parameter is set, the name is DatabaseFile with ".xml"
            // appended.
            strDBName = strDBName != null ? strDBName : currentSdcProtocolTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            // Topic selects the device entry in the XML file.
            string strGeraeteIDPar = currentSdcProtocolTable.getCommunicationParameterValue("Topic");

            XmlDocument DBDocument = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities.
            DBDocument.XmlResolver = null;

            // The file is looked up in the parent folder of the module directory. A missing file
            // throws, and this method has no catch.
            DBDocument.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "\\..\\" + strDBName);

            XmlNode root = DBDocument.DocumentElement;

            // Finds the Geraeteliste element whose Topic child equals the topic and takes its
            // Tabelle child. If nothing matches, SelectSingleNode returns null and the chained
            // call throws NullReferenceException out of this method.
            XmlNode Tabelle = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", strGeraeteIDPar)).SelectSingleNode("./Tabelle");

            // Tabelle's inner XML is used as an element name. The element of that name with ID 130
            // supplies the byte position at which parameter 130 is stored.
            string strPosition = root.SelectSingleNode(string.Format("descendant::{0}[ID='{1}']", Tabelle.InnerXml, "130")).SelectSingleNode("./Position").InnerXml;


            // int.Parse throws if Position is not a plain integer.
            int nPos = int.Parse(strPosition);

            // Convert.ToUInt16 throws for values below 0 or above 65535. The two bytes are written
            // in BitConverter's byte order, which is low byte first on little-endian machines.
            UInt16 usProgVersion = System.Convert.ToUInt16(a_data[0].database.currentParameterTable.parameters[130].intValue);
            byte[] aSDCBytes = BitConverter.GetBytes(usProgVersion);
            Array.Copy(aSDCBytes, 0, Regler.aDatentraegerabbild, nPos, 2);

            // Encodes all tree parameters on top of this base. Each one is handled in its own try,
            // unlike the steps above.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Builds the same 255/zero base as ReglerAbbildGenerieren, but without the XML lookup for
        /// parameter 130. The values then come from an old parameter list whose table is keyed by
        /// string communication items.
        /// </summary>
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            int i = 0;
            for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)
            {
                Regler.aDatentraegerabbild[i] = 255;
            }

            Regler.aDatentraegerabbild[4] = 0;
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
            Regler.aDatentraegerabbild[323] = 0;
            Regler.aDatentraegerabbild[324] = 0;
            Regler.aDatentraegerabbild[325] = 0;
            Regler.aDatentraegerabbild[326] = 0;
            Regler.aDatentraegerabbild[327] = 0;
            Regler.aDatentraegerabbild[328] = 0;

            // Bits, bytes and words are written over the base prepared above, so this call must
            // come after the fill.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Decodes every tree item that is an IBaseParameter with a communication item. The table
        /// entry gives the byte position nPos, a numeric data type and a sub-type string. Each item
        /// is handled in its own try, so a missing table key, a bad sub-type or a position past the
        /// array leaves that item's Value unchanged and the loop moves on.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if ((a_data[i] is IBaseParameter) == true)
                    {
                        if (a_data[i].communicationItem != null)
                        {

                            // Throws KeyNotFoundException when the address is not in the table,
                            // which ends work on this item only.
                            DB_ENTRY dbEntry = GetXMLData(a_data[i], dbSPPTabelle);

                            int nDatentyp = int.Parse(dbEntry.strType);

                            int nMaxLength = 0;      // aStringlaenge
                            int nBit = 0;            // aWordbit
                            int nBitMask = 0;        // Bitmaske des einzelnen Bits (aWordbit)
                            int nBit_H = 0;          // Low-Byte-Adresse des Bits bei bitweisen Merkern (aWordbitH)
                            int nRampMode = 0;       // nRampMerkerType
                            double dOffsetWertAusSDC = 0.0;
                            int nOffsetWert = 99999;
                            // Hilfsvariablen für die Laengen


                            if (dbEntry.strSubType != "")
                            {
                                // The sub-type string means a byte length for ByteArray and Text,
                                // a mode for ByteWMZ1ModeOrTariff, "bit,offset" for
                                // ErrMsgCodeFrom2Reg, and a bare bit number for all other types.
                                // An empty sub-type leaves all of these at 0.
                                if ((nDatentyp == (int)DataType.ByteArray) || (nDatentyp == (int)DataType.Text))
                                {
                                    nMaxLength = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == (int)DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nRampMode = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == (int)DataType.ErrMsgCodeFrom2Reg)
                                {
                                    // nBit holds the comma index here, not a bit number. With
                                    // sub-type "3,120" it is 1, which gives offset 120, bit 3 and
                                    // mask 8.
                                    nBit = dbEntry.strSubType.IndexOf(',');
                                    nOffsetWert = int.Parse(dbEntry.strSubType.Substring(nBit + 1, dbEntry.strSubType.Length - (nBit + 1)));
                                    nBit_H = int.Parse(dbEntry.strSubType.Substring(0, nBit));
                                    nBitMask = 1 << nBit_H;
                                }
                                else
                                {
                                    // A bit number of 8–15 addresses the high byte of the 16-bit
                                    // word that starts at nPos.
                                    nBit_H = int.Parse(dbEntry.strSubType);
                                    nBitMask = 1 << nBit_H;
                                }
                            }

                            int nValue = 0;
                            // A data type not listed below leaves the item's Value unchanged.
                            switch (nDatentyp)
                            {
                                case (int)DataType.Byte:
                                case (int)DataType.ByteNoOffset:
                                    {
                                        ITreeItem par = a_data[i];  // Hilfsvariable
                                        // Byte and ByteNoOffset both show the raw byte, 0–255,
                                        // with no offset applied.
                                        int nTmp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        par.Value = nTmp.ToString();
                                    }
                                    break;
                                case (int)DataType.BitsInByte:
                                    // Reads the 16-bit word at nPos, so bit numbers 8–15 reach
                                    // into byte nPos + 1. With bit 10 and word 0x0400, the value
                                    // is 1.
                                    nValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nBit_H;
                                    a_data[i].Value = nValue.ToString();
                                    break;
                                case (int)DataType.ErrMsgCodeFrom2Reg:
                                    nValue = 0;
                                    int nValueHigh = (BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos) & nBitMask) >> nBit_H;
                                    // Combines the bit at nPos and the same bit in the word at the
                                    // offset into three states: an offset bit of 0 gives 2,
                                    // otherwise the nPos bit gives 0 or 1. The writers store 2 as
                                    // 0/0, 1 as 1/1 and 0 as 0/1, so all three values round-trip.
                                    int nValueZero = (BitConverter.ToInt16(Regler.aDatentraegerabbild, nOffsetWert) & nBitMask) >> nBit_H;
                                    if (nValueZero == 0)
                                    {
                                        nValue = 2;
                                    }
                                    else
                                    {
                                        nValue = nValueHigh;
                                    }
                                    a_data[i].Value = nValue.ToString();
                                    break;
                                case (int)DataType.ByteWMZ1ModeOrTariff:
                                    // Mode 1 shows the low seven bits (0–127). Any other mode
                                    // shows only the top bit, so the value is 0 or 128.
                                    if (nRampMode == 1)
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F).ToString();
                                    }
                                    else
                                    {
                                        a_data[i].Value = (Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80).ToString();
                                    }
                                    break;
                                case (int)DataType.Int16Intel:
                                case (int)DataType.Int16IntelMDBReg:
                                    {
                                        // Read as unsigned, so bytes 0xFF 0xFF give 65535, not −1.
                                        UInt16 lTmp = BitConverter.ToUInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                        a_data[i].Value = lTmp.ToString();
                                    }
                                    break;
                                case (int)DataType.ByteTemp:
                                    {
                                        long lTmp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                        // Bytes 0–234 map to −30 … 204 (byte − 30), and bytes
                                        // 235–255 map to −50 … −30 (byte − 285). For example, 20
                                        // gives −10 and 250 gives −35.
                                        nValue = ((0 <= lTmp) && (lTmp <= 234)) ? ((int)lTmp - 30) : ((int)lTmp - 285);
                                        a_data[i].Value = nValue.ToString();
                                    }
                                    break;

                                case (int)DataType.ByteRoomRef:
                                    // Half steps: byte 41 gives 20.5.
                                    double dTmp = Regler.aDatentraegerabbild[dbEntry.nPos] / 2.0;
                                    a_data[i].Value = dTmp.ToString();
                                    break;

                                case (int)DataType.DayOfYear:
                                    // The high byte of the word is the month and the low byte the
                                    // day. SetDayOfYear turns them into a day number; month 3, day
                                    // 5 gives 64 in a year with a 28-day February.
                                    nValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, dbEntry.nPos);
                                    string strTime = "";
                                    SetDayOfYear(nValue >> 8 & 0xFF, nValue & 0xFF, ref strTime);
                                    a_data[i].Value = strTime;
                                    break;

                                case (int)DataType.Text:
                                    {
                                        // Takes exactly nMaxLength bytes and trims NUL characters
                                        // from both ends. The writers pad with NUL, so a short
                                        // text comes back without padding.
                                        String strTmp = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, dbEntry.nPos, nMaxLength).Trim('\0');
                                        a_data[i].Value = strTmp;
                                    }
                                    break;
                                case (int)DataType.ByteArray:
                                    {
                                        // Builds two hex digits per byte, high nibble first; bytes
                                        // 0x0A 0xFF with length 2 give "0AFF".
                                        StringBuilder hex = new StringBuilder(nMaxLength * 2);
                                        for (int j = 0; j < nMaxLength; j++)
                                        {
                                            byte b = Regler.aDatentraegerabbild[j + dbEntry.nPos];
                                            hex.Append(HEX_TABLE[b >> 4]);
                                            hex.Append(HEX_TABLE[b & 0x0F]);
                                        }
                                        a_data[i].Value = hex.ToString();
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
        /// Encodes tree values into the image using the same type scheme as ParameterWerteAuslesen.
        /// Each item runs in its own try, so a failed conversion, such as 300 into a Byte, skips
        /// only that item and leaves its bytes as they were. Duplicate addresses are handled
        /// through aDoppelpar2 across the loop.
        /// </summary>
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // One row per duplicate address. Column 0 marks that the first flagged item with that
            // address has been seen, and column 1 keeps its tree index. Rows start at 0.
            int[,] aDoppelpar2 = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if ((a_data[i] is IBaseParameter) == true)
                    {
                        if (a_data[i].communicationItem != null)
                        {
                            DB_ENTRY dbEntry = new DB_ENTRY();

                            dbEntry = GetXMLData(a_data[i], dbSPPTabelle);

                            // Throws FormatException for a non-numeric communication item, which
                            // skips the item.
                            int nAdresse = int.Parse(a_data[i].communicationItem);

                            int nDatentyp = int.Parse(dbEntry.strType);

                            int nMaxLength = 0;      // aStringlaenge
                            int nBit = 0;            // aWordbit
                            int nBitMask = 0;        // Bitmaske des einzelnen Bits (aWordbit)
                            int nBit_H = 0;          // Low-Byte-Adresse des Bits bei bitweisen Merkern (aWordbitH)
                            int nRampMode = 0;       // nRampMerkerType
                            double dOffsetWertAusSDC = 0.0;
                            int nOffsetWert = 99999;
                            // Hilfsvariablen für die Laengen


                            if (dbEntry.strSubType != "")
                            {
                                if ((nDatentyp == (int)DataType.ByteArray) || (nDatentyp == (int)DataType.Text))
                                {
                                    nMaxLength = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == (int)DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nRampMode = int.Parse(dbEntry.strSubType);
                                }
                                else if (nDatentyp == (int)DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBit = dbEntry.strSubType.IndexOf(',');
                                    nOffsetWert = int.Parse(dbEntry.strSubType.Substring(nBit + 1, dbEntry.strSubType.Length - (nBit + 1)));
                                    nBit_H = int.Parse(dbEntry.strSubType.Substring(0, nBit));
                                    nBitMask = 1 << nBit_H;
                                }
                                else
                                {
                                    nBit_H = int.Parse(dbEntry.strSubType);
                                    nBitMask = 1 << nBit_H;
                                }
                            }

                            bool bCopyValue = true;
                            // Only items with FlagHide or FlagVisible set take part in duplicate
                            // handling. Items with a listed address but neither flag are written
                            // directly, in tree order.
                            if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide) ||
                                ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                            {
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    if (nAdresse == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        // The first flagged item with a listed address is not
                                        // written; its index is remembered for its partner.
                                        bCopyValue = false;
                                        // Einser kopieren
                                        if (aDoppelpar2[j, 0] == 0)
                                        {
                                            aDoppelpar2[j, 0] = 1;
                                            aDoppelpar2[j, 1] = i;
                                        }
                                        // Zweier kopieren
                                        else
                                        {
                                            // The second flagged item is written. If it still
                                            // holds its default while the first differs, the
                                            // first's value is copied into it beforehand. For
                                            // example, with the first at 12 and the second at its
                                            // default 10, 12 is written and the second item now
                                            // reads 12.
                                            bCopyValue = true;
                                            // Wenn beide Parameter denselben IntWert haben, gibt es keine Probleme
                                            if (a_data[i].intValue == a_data[aDoppelpar2[j, 1]].intValue) { }
                                            // Wenn der Wert dem RangeDefaultWert entspricht, wird der erste Parameterwert in den zweiten kopiert
                                            else if (a_data[i].intValue == System.Convert.ToInt32(a_data[i].defaultValue))
                                            {
                                                a_data[i].intValue = a_data[aDoppelpar2[j, 1]].intValue;
                                            }
                                        }
                                    }
                                }
                            }

                            byte btTmp = 0;

                            if (bCopyValue == true)
                            {
                                switch (nDatentyp)
                                {
                                    case (int)DataType.Byte:
                                    case (int)DataType.ByteNoOffset:
                                        // Convert.ToByte throws for values outside 0–255.
                                        btTmp = System.Convert.ToByte(a_data[i].intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = btTmp;
                                        break;
                                    case (int)DataType.BitsInByte:
                                        // For bits 8–15, the two bytes are combined into one word,
                                        // the bit is cleared and then set from the value, and both
                                        // bytes are written back. The other bits of the word are
                                        // kept.
                                        if (nBit_H > 7)
                                        {
                                            {
                                                int nTmp = 0;
                                                btTmp = System.Convert.ToByte(a_data[i].intValue);
                                                nTmp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                nTmp += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                                                nTmp &= ~nBitMask;
                                                nTmp |= (btTmp << nBit_H);
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTmp;
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTmp >> 8);
                                            }
                                        }
                                        else
                                        {
                                            // For bits 0–7, only the byte at nPos is touched.
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (~nBitMask));
                                            btTmp = System.Convert.ToByte(a_data[i].intValue);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (btTmp << nBit_H));
                                        }
                                        break;

                                    case (int)DataType.ErrMsgCodeFrom2Reg:
                                        {
                                            int nTmpNum = 0;
                                            int nTmpNum0 = 0;

                                            // Values other than 0, 1 and 2 leave both bits at 0,
                                            // which reads back as 2. Values above 255 throw in
                                            // Convert.ToByte.
                                            if (System.Convert.ToByte(a_data[i].intValue) == 2)
                                            {
                                                nTmpNum = 0;
                                                nTmpNum0 = 0;
                                            }

                                            if (System.Convert.ToByte(a_data[i].intValue) == 1)
                                            {
                                                nTmpNum = 1;
                                                nTmpNum0 = 1;
                                            }
                                            if (System.Convert.ToByte(a_data[i].intValue) == 0)
                                            {
                                                nTmpNum = 0;
                                                nTmpNum0 = 1;
                                            }



                                            // Uses the same read-modify-write as BitsInByte,
                                            // applied to both words with one shared mask and bit
                                            // number.
                                            if (nBit_H > 7)
                                            {
                                                {
                                                    int nTmp = 0;
                                                    nTmp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                    nTmp += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                                                    int nTmp0 = 0;
                                                    nTmp0 = Regler.aDatentraegerabbild[nOffsetWert];
                                                    nTmp0 += (Regler.aDatentraegerabbild[nOffsetWert + 1] << 8);

                                                    nTmp &= ~nBitMask;
                                                    nTmp0 &= ~nBitMask;

                                                    nTmp |= (nTmpNum << nBit_H);
                                                    nTmp0 |= (nTmpNum0 << nBit_H);

                                                    Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTmp;
                                                    Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTmp >> 8);

                                                    Regler.aDatentraegerabbild[nOffsetWert] = (byte)nTmp0;
                                                    Regler.aDatentraegerabbild[nOffsetWert + 1] = (byte)(nTmp0 >> 8);
                                                }
                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (~nBitMask));
                                                Regler.aDatentraegerabbild[nOffsetWert] = (byte)(Regler.aDatentraegerabbild[nOffsetWert] & (~nBitMask));

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nTmpNum << nBit_H));
                                                Regler.aDatentraegerabbild[nOffsetWert] = (byte)(Regler.aDatentraegerabbild[nOffsetWert] | (nTmpNum0 << nBit_H));

                                            }
                                        }
                                        break;

                                    case (int)DataType.ByteWMZ1ModeOrTariff:
                                        if (nRampMode == 1)
                                        {
                                            // Mode 1 keeps the top bit and ORs the value into the
                                            // cleared low seven bits. Other modes keep the low
                                            // seven bits and OR the value in; only 0 or 128, the
                                            // values the reader returns, leave those low bits as
                                            // they were.
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(a_data[i].intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(a_data[i].intValue));
                                        }
                                        break;

                                    case (int)DataType.Int16Intel:
                                    case (int)DataType.Int16IntelMDBReg:
                                        {
                                            // Values outside 0–65535 throw, and the item is
                                            // skipped.
                                            UInt16 usTmp = System.Convert.ToUInt16(a_data[i].intValue);
                                            byte[] ausSDCBytes = BitConverter.GetBytes(usTmp);
                                            Array.Copy(ausSDCBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                        }
                                        break;

                                    case (int)DataType.ByteTemp:
                                        {
                                            Int16 nTmp = System.Convert.ToInt16(a_data[i].intValue);
                                            // Inverse of the reader: values −30 … 204 add 30, and
                                            // other values add 285, so −35 becomes 250. A value
                                            // such as 230 gives 515, which Convert.ToByte rejects,
                                            // so the item is skipped.
                                            UInt16 usTmp = ((-30 <= nTmp) && (nTmp <= 204)) ? (UInt16)(nTmp + 30) : (UInt16)(nTmp + 285);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(usTmp);
                                        }
                                        break;

                                    case (int)DataType.ByteRoomRef:
                                        {
                                            double dTmp = a_data[i].doubleValue;
                                            // The cast truncates: 20.5 becomes 41, and 20.7 also
                                            // becomes 41.
                                            UInt16 usTmp = (UInt16)(dTmp * 2);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(usTmp);
                                        }
                                        break;

                                    case (int)DataType.DayOfYear:
                                        {
                                            // GetDate turns the day number back into month and
                                            // day; 64 becomes 0x0305 (773) in a non-leap year.
                                            UInt16 usTmp = (UInt16)GetDate(a_data[i].Value);
                                            Array.Copy(BitConverter.GetBytes(usTmp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                        }
                                        break;

                                    // Beim String (technisch Char Array) wird der String von links an in den vordefinierten(nMaxLength) Bereich kopiert
                                    // Rest wird bis zum nMaxLength mit /0 aufgefüllt.
                                    case (int)DataType.Text:
                                        {
                                            // byte Array von String
                                            byte[] aBytearray = Encoding.ASCII.GetBytes(a_data[i].Value);
                                            // Produziert Datenmüll wenn der string länger als tatsächlich im Regler vorgesehen ist
                                            // deshalb zurechtgerundet
                                            for (int j = 0; j < nMaxLength; j++)
                                                Regler.aDatentraegerabbild[dbEntry.nPos + j] = j < aBytearray.Length ? aBytearray[j] : (byte)0;
                                        }
                                        // For example, "AB" with nMaxLength 4 writes 0x41 0x42
                                        // 0x00 0x00, and a longer string is cut to four bytes.
                                        break;

                                    // Beim ByteWise-String wird der Hex-String von links an, an die zu setzende Position kopiert.
                                    case (int)DataType.ByteArray:
                                        {
                                            // Länge des textfeldstrings
                                            int nStringLengthOfWertEingabe = a_data[i].Value.Length;
                                            // String mit '0' aufüllen bis maximaler Länge
                                            string sStringEingabeWert = a_data[i].Value;
                                            // Pads with '0' to 2 × nMaxLength digits, so "AB" with
                                            // length 2 becomes "AB00". A longer string is cut,
                                            // because only the first nMaxLength pairs are parsed.
                                            // Non-hex digits throw and skip the item.
                                            for (int j = nStringLengthOfWertEingabe; j < nMaxLength * 2; j++)
                                                sStringEingabeWert += "0";
                                            // Bytearray von String an erforderlicher Stelle
                                            for (int j = 0; j < nMaxLength; j++)
                                                Regler.aDatentraegerabbild[dbEntry.nPos + j] = Convert.ToByte(sStringEingabeWert.Substring(j * 2, 2), 16);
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
        /// Works in two passes over the old list. The first pass writes interlock bits for fixed ID
        /// ranges and, for other IDs, values whose table entry is readable or writable; it also
        /// queues IDs named in liEditierteWerteLautDatei. The second pass writes the queued entries
        /// again, but only where the entry is writable, so these edited values replace what the
        /// first pass wrote at the same position.
        /// </summary>
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Collects old entries whose communication item is not a key of the table.
            List<CommonFunctions.ParameterEntry> IgnorierteParameter = new List<CommonFunctions.ParameterEntry>();
            // Queue for the second pass, in old-list order.
            List<CommonFunctions.ParameterEntry> BeschriebeneParameter = new List<CommonFunctions.ParameterEntry>();

            // Each entry runs in its own try, so a parse error or an ID missing from the current
            // parameter table skips only that entry.
            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // Für Parameter mit erweiterter Anzeige muss der Anzeigewert auf die Genauigkeit des Regler-Parameterwerts gekürzt werden
                    string strWertParameterK = a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)].Value;

                    // The uncut text is kept for ByteRoomRef and Text, which need the decimal part
                    // or the dots.
                    string strWertParameterKOriginal = strWertParameterK;
                    // Cuts the shown value to a whole number: "12.999" becomes "13", and "12.5"
                    // becomes "12".
                    if ((strWertParameterK.Contains(".")))
                    {
                        if ((strWertParameterK.Contains(".999")))
                        {
                            strWertParameterK = (int.Parse(strWertParameterK.Substring(0, strWertParameterK.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strWertParameterK = (strWertParameterK.Substring(0, strWertParameterK.IndexOf(".")));
                        }
                    }

                    // Es werden die folgenden Parameter nach Klassenvariablen behandelt, bevorsie nach Adresse
                    int nOldParameterID = int.Parse(Olda_data[i].Id);

                    // Verriegelungen - Customer Operations(COs)

                    if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                        // Inkonsistenz-Parameter werden nicht übernommen
                    }
                    else if ((300 < nOldParameterID) && (nOldParameterID < 324))
                    {
                        // IDs 301–323 set bit (ID − 300) % 8 of byte 4 + (ID − 300) / 8; for
                        // example, ID 311 gives byte 5, bit 3. The bit is ORed in, so a value of 0
                        // leaves the zero base as it is. Each range reaches at most three bytes,
                        // so the ranges do not overlap.
                        int i_Off = nOldParameterID - 300;
                        int i_Abb = 4 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((400 < nOldParameterID) && (nOldParameterID < 424))
                    {
                        // IDs 401–423 map the same way, into bytes 7–9.
                        int i_Off = nOldParameterID - 400;
                        int i_Abb = 7 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((600 < nOldParameterID) && (nOldParameterID < 624))
                    {
                        // IDs 601–623 map into bytes 10–12.
                        int i_Off = nOldParameterID - 600;
                        int i_Abb = 10 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((700 < nOldParameterID) && (nOldParameterID < 724))
                    {
                        // IDs 701–723 map into bytes 13–15.
                        int i_Off = nOldParameterID - 700;
                        int i_Abb = 13 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((800 < nOldParameterID) && (nOldParameterID < 824))
                    {
                        // IDs 801–823 map into bytes 16–18.
                        int i_Off = nOldParameterID - 800;
                        int i_Abb = 16 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((900 < nOldParameterID) && (nOldParameterID < 924))
                    {
                        // IDs 901–923 map into bytes 19–21.
                        int i_Off = nOldParameterID - 900;
                        int i_Abb = 19 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((1000 < nOldParameterID) && (nOldParameterID < 1024))
                    {
                        // IDs 1001–1023 map into bytes 22–24.
                        int i_Off = nOldParameterID - 1000;
                        int i_Abb = 22 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    else if ((2412 < nOldParameterID) && (nOldParameterID < 2436))
                    {
                        // IDs 2413–2435 map into bytes 323–325, with ID 2413 as bit 1 of byte 323.
                        int i_Off = nOldParameterID - 2412;
                        int i_Abb = 323 + i_Off / 8;
                        int i_Bit = i_Off % 8;
                        Regler.aDatentraegerabbild[i_Abb] |= (byte)(int.Parse(strWertParameterK) << i_Bit);
                    }
                    // Alle Parameter die nicht die werte 300-324,400-424,600-624,... haben werden nach Adresse gesucht und gesetzt
                    else
                    {
                        // Ziehe die liEditierteWerteLautDatei Liste an einer gesonderten Stelle heran
                        if (liEditierteWerteLautDatei.Contains(nOldParameterID.ToString()))
                        {
                            // The entry is queued for the second pass but is still written here if
                            // its table entry allows it.
                            BeschriebeneParameter.Add(Olda_data[i]);
                        }

                        // Wenn die Klassenvariable bereits in dem DB vorkommt
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            // The entry is looked up by its string communication item, unlike the
                            // int-keyed table of the tree-based methods.
                            DB_ENTRY dbEntry = new DB_ENTRY();
                            dbEntry = dbSPPTabelle[Olda_data[i].communicationItem];
                            // und nur wenn der Eintrag als Lesbar ODER Schreibbar markiert ist, wird er tatsächlich gesetzt
                            if (dbEntry.bOfflineWrite || dbEntry.bOfflineRead)
                            {
                                string strParameterid = Olda_data[i].communicationItem;
                                DB_ENTRY dbEntryID = dbSPPTabelle[strParameterid];
                                int nDatentyp = int.Parse(dbEntryID.strType);
                                // ByteRoomRef and Text get the uncut value, so a half step such as
                                // "20.5" or a text containing dots stays intact.
                                InsertItemToOldAbbild(nDatentyp, (nDatentyp == (int)DataType.ByteRoomRef || nDatentyp == (int)DataType.Text) ? strWertParameterKOriginal : strWertParameterK, dbEntryID, Regler, Olda_data[i]);
                            }
                        }
                        else
                        {
                            // Entries without a table key are not written in this pass; if queued,
                            // the second pass may still resolve them through an "&ID" reference.
                            IgnorierteParameter.Add(Olda_data[i]);
                        }
                    }

                }
                catch (Exception)
                {
                }

            }

            // Wandle die Konsistenz Parameter in die Datenbank Communication Items um
            List<string> KonsistenzInItemsUmwandeln = new List<string>();
            // Builds "&10", "&11", … so they can be compared with the communication items of
            // queued entries.
            for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
            {
                KonsistenzInItemsUmwandeln.Add("&" + lisKonsistenteFlagVar[i]);
            }

            // Parameter im Reglerabbild setzen, die laut Datei editiert wurden
            for (int i = 0; i < BeschriebeneParameter.Count; i++)
            {
                // Queued entries whose communication item is one of these "&"-prefixed consistency
                // IDs are skipped. All others are written again from the current parameter value.
                try
                {
                // nur Parameter die nicht konsistenz Parameter sind, werden berücksichtigt
                if (!KonsistenzInItemsUmwandeln.Contains(BeschriebeneParameter[i].communicationItem))
                {

                    // Für Parameter mit erweiterter Anzeige muss der Anzeigewert auf die Genauigkeit des Regler-Parameterwerts gekürzt werden
                    string strWertParameterK = a_data[0].database.currentParameterTable.parameters[int.Parse(BeschriebeneParameter[i].Id)].Value;

                    string strWertParameterKOriginal = strWertParameterK;
                    // Applies the same whole-number cut as the first pass, with the uncut text
                    // kept for ByteRoomRef and Text.
                    if ((strWertParameterK.Contains(".")))
                    {
                        if ((strWertParameterK.Contains(".999")))
                        {
                            strWertParameterK = (int.Parse(strWertParameterK.Substring(0, strWertParameterK.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strWertParameterK = (strWertParameterK.Substring(0, strWertParameterK.IndexOf(".")));
                        }
                    }

                    // wenn das CommunicationItem im DB vorkommt, wird der Parameter direkt gesetzt
                    if (dbSPPTabelle.ContainsKey(BeschriebeneParameter[i].communicationItem))
                    {
                        DB_ENTRY dbEntry = new DB_ENTRY();
                        dbEntry = dbSPPTabelle[BeschriebeneParameter[i].communicationItem];
                        // Requires bOfflineWrite, which is stricter than the read-or-write test of
                        // the first pass.
                        if (dbEntry.bOfflineWrite)
                        {
                            string strParameterid = BeschriebeneParameter[i].communicationItem;
                            DB_ENTRY dbEntryID = dbSPPTabelle[strParameterid];
                            int nDatentyp = int.Parse(dbEntryID.strType);
                            InsertItemToOldAbbild(nDatentyp, (nDatentyp == (int)DataType.ByteRoomRef || nDatentyp == (int)DataType.Text) ? strWertParameterKOriginal : strWertParameterK, dbEntryID, Regler, BeschriebeneParameter[i]);
                        }
                    }
                    // wenn es nicht vorkommt, suche nach der Adresse zum gesetzten Parameter
                    else
                    {
                        // Speicher den Betroffenen Paramter in ein Extra-String
                        string strBetroffeneParameterAdresse = BeschriebeneParameter[i].communicationItem.Replace("&", "");
                        // Schleife über alle Parameter bis der gleiche Parameter gefunden wird
                        for (int j = 0; j < Olda_data.Count; j++)
                        {
                            // A communication item that is not in the table is treated as a
                            // reference "&ID". The "&" is removed, and the first old entry with
                            // that ID supplies the table key. The value written still comes from
                            // the queued entry's own ID.
                            if (Olda_data[j].Id == strBetroffeneParameterAdresse)
                            {
                                string strParameterid = Olda_data[j].communicationItem;
                                if (dbSPPTabelle.ContainsKey(strParameterid))
                                {
                                    DB_ENTRY dbEntryID = dbSPPTabelle[strParameterid];
                                    // und nur schreiben, wenn dieser Parameter im Speicher schreibbar ist
                                    if (dbEntryID.bOfflineWrite)
                                    {
                                        int nDatentyp = int.Parse(dbEntryID.strType);
                                        InsertItemToOldAbbild(nDatentyp, (nDatentyp == (int)DataType.ByteRoomRef || nDatentyp == (int)DataType.Text) ? strWertParameterKOriginal : strWertParameterK, dbEntryID, Regler, BeschriebeneParameter[i]);
                                    }
                                }
                                // Only the first old entry with the matching ID is used, whether
                                // or not its key was found or writable.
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
        /// Encodes one string value at dbEntry.nPos according to its data type. Unlike the
        /// tree-based writers, it reads the sub-type separately for each type and chooses the WMZ
        /// mode from the old parameter's ID. It writes nothing for ErrMsgCodeFrom2Reg or for
        /// unknown types. Conversion errors are not caught here and reach the caller's try, which
        /// skips that entry.
        /// </summary>
        private static void InsertItemToOldAbbild(int nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, CommonFunctions.ParameterEntry Olda_data)
        {
            int nMaxLength = 0;      // aStringlaenge
            int nBit = 0;            // aWordbit
            int nBitMask = 0;        // Bitmaske des einzelnen Bits (aWordbit)

            byte btTmp = 0;
            switch (nDatentyp)
            {
                case (int)DataType.Byte:
                case (int)DataType.ByteNoOffset:
                    // A value containing a hex letter is parsed as hex, so "1A" gives 26.
                    // Otherwise it is parsed as decimal, so "10" gives 10, not 16.
                    if ((((sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f',
                                                          'A', 'B', 'C', 'D', 'E', 'F' })) == -1) ? false : true))
                    {
                        btTmp = System.Convert.ToByte(sValue, 16);
                    }
                    else
                    {
                        btTmp = System.Convert.ToByte(sValue);
                    }
                    Regler.aDatentraegerabbild[dbEntry.nPos] = btTmp;
                    break;

                // hier werden die parameter mit pos, die aus datenbank kommt und bitmaske als integer vorliegt verlangt
                case (int)DataType.BitsInByte:

                    // auswertung des Bits eines bitweisen uchars
                    nBit = int.Parse(dbEntry.strSubType);
                    // The sub-type is parsed directly as the bit number; values 8–15 use the
                    // two-byte path below.
                    nBitMask = 1 << nBit;

                    // überprüfung, ob das Bit im High-Byte liegt. wenn ja arbeite mit short
                    if (nBit > 7)
                    {
                        {
                            int nTmpNum = 0;

                            btTmp = System.Convert.ToByte(sValue);

                            // Low-Byte aus dem Reglerabbild
                            nTmpNum = Regler.aDatentraegerabbild[dbEntry.nPos];

                            // High-Byte aus dem Reglerabbild
                            nTmpNum += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                            // Bit löschen
                            nTmpNum &= ~nBitMask;

                            // Clears and sets the bit in a 16-bit word, keeping the other 15 bits;
                            // both bytes are then written back.
                            nTmpNum |= (btTmp << nBit);

                            // inhalt von Regler.aDatentraegerabbild wird mit temp beschrieben.
                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTmpNum;
                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTmpNum >> 8);
                        }
                    }
                    // wenn das Bit im Low-Byte liegt, wird nur mit einem Byte gearbeitet
                    else
                    {
                        // Bit im Reglerabbild löschen
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (~nBitMask));

                        // Parameterwert wird in btTmp gespeichert.
                        btTmp = System.Convert.ToByte(sValue);

                        // inhalt von Regler.aDatentraegerabbild wird mit dem verschobenen Wert beschrieben.
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (btTmp << nBit));

                    }
                    break;

                // No bytes are written for this type in the old-image path.
                case (int)DataType.ErrMsgCodeFrom2Reg:

                    break;

                case (int)DataType.ByteWMZ1ModeOrTariff:
                    // der Ramp-Modus wird hier über die Id des Parameters bestimmt

                    if (Olda_data.Id == "832")
                    {
                        // ID 832 writes the low seven bits and keeps the top bit. ID 856 clears
                        // the top bit and ORs the value in. Any other ID leaves the byte
                        // unchanged.
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x80);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(sValue));
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & 0x7F);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | System.Convert.ToByte(sValue));
                    }

                    break;

                case (int)DataType.Int16Intel:
                case (int)DataType.Int16IntelMDBReg:
                    {
                        // Values outside 0–65535 throw, including negative text.
                        UInt16 usTmp = System.Convert.ToUInt16(sValue);
                        byte[] ausSDCBytes = BitConverter.GetBytes(usTmp);
                        Array.Copy(ausSDCBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    }
                    break;

                case (int)DataType.ByteTemp:
                    {
                        Int16 nTmp = System.Convert.ToInt16(sValue);
                        // Same mapping as the tree writers: −30 … 204 add 30, and other values add
                        // 285.
                        UInt16 usTmp = ((-30 <= nTmp) && (nTmp <= 204)) ? (UInt16)(nTmp + 30) : (UInt16)(nTmp + 285);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(usTmp);
                    }
                    break;

                case (int)DataType.ByteRoomRef:
                    {
                        // Parsed with the invariant culture, so "20.5" uses a dot regardless of
                        // the system setting; it becomes byte 41.
                        double dTmp = System.Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                        UInt16 usTmp = (UInt16)(dTmp * 2);
                        Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(usTmp);
                    }
                    break;

                case (int)DataType.DayOfYear:
                    {
                        // GetDate expects a day-of-year number; "64" gives month 3, day 5 in a
                        // non-leap year.
                        UInt16 usTmp = (UInt16)(GetDate(sValue));
                        Array.Copy(BitConverter.GetBytes(usTmp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                    }
                    break;

                case (int)DataType.Text:
                    {
                        // The length comes from the sub-type. Shorter strings are padded with NUL
                        // bytes, and longer ones are cut.
                        nMaxLength = int.Parse(dbEntry.strSubType);
                        byte[] aBytearray = Encoding.ASCII.GetBytes(sValue);
                        for (int i = 0; i < nMaxLength; i++)
                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = i < aBytearray.Length ? aBytearray[i] : (byte)0;
                    }
                    break;

                case (int)DataType.ByteArray:
                    {
                        // The length is read from the sub-type, then the same '0' padding and
                        // two-digit hex parsing as the tree writer are applied.
                        nMaxLength = int.Parse(dbEntry.strSubType);
                        int nStringLengthOfWertEingabe = sValue.Length;
                        string sStringEingabeWert = sValue;
                        for (int i = nStringLengthOfWertEingabe; i < nMaxLength * 2; i++)
                            sStringEingabeWert += "0";
                        for (int i = 0; i < nMaxLength; i++)
                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(sStringEingabeWert.Substring(i * 2, 2), 16);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Writes one tree item into the image with the same encodings as
        /// ParameterWerteInReglerabbildKopieren, but without duplicate-address handling, so the
        /// value is always written. A null item or a null communication item does nothing. Any
        /// exception, from lookup or conversion, is caught here and leaves the image as it was up
        /// to the failing write.
        /// </summary>
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            try
            {
                if ((a_data) != null)
                {
                    if (a_data.communicationItem != null)
                    {
                        DB_ENTRY dbEntry = new DB_ENTRY();

                        // Throws KeyNotFoundException if the address is not a table key; the
                        // exception is caught at the end of this method.
                        dbEntry = GetXMLData(a_data, dbSPPTabelle);

                        int nAdresse = int.Parse(a_data.communicationItem);

                        bool bCopyValue = true;

                        int nDatentyp = int.Parse(dbEntry.strType);

                        int nMaxLength = 0;      // aStringlaenge
                        int nBit = 0;            // aWordbit
                        int nBit_H = 0;          // Low-Byte-Adresse des Bits bei bitweisen Merkern (aWordbitH)
                        int nBitMask = 0;        // Bitmaske des einzelnen Bits (aWordbit)
                        int nRampMode = 0;       // nRampMerkerType
                        double dOffsetWertAusSDC = 0.0;
                        int nOffsetWert = 99999;

                        // Uses the same sub-type parsing as the bulk writer. For
                        // ErrMsgCodeFrom2Reg, nBit is the comma index and nBit_H the bit number.
                        if (dbEntry.strSubType != "")
                        {
                            if ((nDatentyp == (int)DataType.ByteArray) || (nDatentyp == (int)DataType.Text))
                            {
                                nMaxLength = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == (int)DataType.ByteWMZ1ModeOrTariff)
                            {
                                nRampMode = int.Parse(dbEntry.strSubType);
                            }
                            else if (nDatentyp == (int)DataType.ErrMsgCodeFrom2Reg)
                            {
                                nBit = dbEntry.strSubType.IndexOf(',');
                                nOffsetWert = int.Parse(dbEntry.strSubType.Substring(nBit + 1, dbEntry.strSubType.Length - (nBit + 1)));
                                nBit_H = int.Parse(dbEntry.strSubType.Substring(0, nBit));
                                nBitMask = 1 << nBit_H;
                            }
                            else
                            {
                                nBit_H = int.Parse(dbEntry.strSubType);
                                nBitMask = 1 << nBit_H;
                            }
                        }

                        byte btTmp = 0;
                        if (bCopyValue == true)
                        {
                            switch (nDatentyp)
                            {
                                case (int)DataType.Byte:
                                case (int)DataType.ByteNoOffset:
                                    // Values outside 0–255 throw and are caught below.
                                    btTmp = System.Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[dbEntry.nPos] = btTmp;
                                    break;

                                case (int)DataType.BitsInByte:
                                    // Bits 8–15 take the two-byte path, which keeps the other bits
                                    // of the word.
                                    if (nBit_H > 7)
                                    {
                                        {
                                            int nTmp = 0;
                                            btTmp = System.Convert.ToByte(a_data.intValue);
                                            nTmp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                            nTmp += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                                            nTmp &= ~nBitMask;
                                            nTmp |= (btTmp << nBit_H);
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTmp;
                                            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTmp >> 8);
                                        }
                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (~nBitMask));
                                        btTmp = System.Convert.ToByte(a_data.intValue);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (btTmp << nBit_H));
                                    }
                                    break;

                                case (int)DataType.ErrMsgCodeFrom2Reg:
                                    {
                                        int nTmpNum = 0;
                                        int nTmpNum0 = 0;

                                        // 2 clears both bits, 1 sets both, and 0 clears the nPos
                                        // bit while setting the offset bit. Any other value clears
                                        // both bits.
                                        if (System.Convert.ToByte(a_data.intValue) == 2)
                                        {
                                            nTmpNum = 0;
                                            nTmpNum0 = 0;
                                        }

                                        if (System.Convert.ToByte(a_data.intValue) == 1)
                                        {
                                            nTmpNum = 1;
                                            nTmpNum0 = 1;
                                        }
                                        if (System.Convert.ToByte(a_data.intValue) == 0)
                                        {
                                            nTmpNum = 0;
                                            nTmpNum0 = 1;
                                        }
                                        if (nBit_H > 7)
                                        {
                                            {
                                                int nTmp = 0;
                                                nTmp = Regler.aDatentraegerabbild[dbEntry.nPos];
                                                nTmp += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);

                                                int nTmp0 = 0;
                                                nTmp0 = Regler.aDatentraegerabbild[nOffsetWert];
                                                nTmp0 += (Regler.aDatentraegerabbild[nOffsetWert + 1] << 8);

                                                nTmp &= ~nBitMask;
                                                nTmp0 &= ~nBitMask;

                                                nTmp |= (nTmpNum << nBit_H);
                                                nTmp0 |= (nTmpNum0 << nBit_H);

                                                Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)nTmp;
                                                Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(nTmp >> 8);

                                                Regler.aDatentraegerabbild[nOffsetWert] = (byte)nTmp0;
                                                Regler.aDatentraegerabbild[nOffsetWert + 1] = (byte)(nTmp0 >> 8);
                                            }
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (~nBitMask));
                                            Regler.aDatentraegerabbild[nOffsetWert] = (byte)(Regler.aDatentraegerabbild[nOffsetWert] & (~nBitMask));

                                            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (nTmpNum << nBit_H));
                                            Regler.aDatentraegerabbild[nOffsetWert] = (byte)(Regler.aDatentraegerabbild[nOffsetWert] | (nTmpNum0 << nBit_H));

                                        }
                                    }
                                    break;

                                case (int)DataType.ByteWMZ1ModeOrTariff:
                                    // Mode 1 replaces the low seven bits. Other modes keep them
                                    // and OR the value into the cleared top bit.
                                    if (nRampMode == 1)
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

                                case (int)DataType.Int16Intel:
                                case (int)DataType.Int16IntelMDBReg:
                                    {
                                        UInt16 usTmp = System.Convert.ToUInt16(a_data.intValue);
                                        byte[] ausSDCBytes = BitConverter.GetBytes(usTmp);
                                        Array.Copy(ausSDCBytes, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                    }
                                    break;

                                case (int)DataType.ByteTemp:
                                    {
                                        Int16 nTmp = System.Convert.ToInt16(a_data.intValue);
                                        // Values −30 … 204 add 30, and other values add 285;
                                        // results above 255 throw.
                                        UInt16 usTmp = ((-30 <= nTmp) && (nTmp <= 204)) ? (UInt16)(nTmp + 30) : (UInt16)(nTmp + 285);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(usTmp);
                                    }
                                    break;

                                case (int)DataType.ByteRoomRef:
                                    {
                                        double dTmp = a_data.doubleValue;
                                        // Truncates: 20.7 becomes 41.
                                        UInt16 usTmp = (UInt16)(dTmp * 2);
                                        Regler.aDatentraegerabbild[dbEntry.nPos] = System.Convert.ToByte(usTmp);
                                        break;
                                    }
                                case (int)DataType.DayOfYear:
                                    {
                                        UInt16 usTmp = (UInt16)GetDate(a_data.Value);
                                        Array.Copy(BitConverter.GetBytes(usTmp), 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
                                        break;
                                    }
                                case (int)DataType.Text:
                                    {
                                        byte[] aBytearray = Encoding.ASCII.GetBytes(a_data.Value);
                                        for (int i = 0; i < nMaxLength; i++)
                                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = i < aBytearray.Length ? aBytearray[i] : (byte)0;
                                        break;
                                    }
                                case (int)DataType.ByteArray:
                                    {
                                        int nStringLengthOfWertEingabe = a_data.Value.Length;
                                        string sStringEingabeWert = a_data.Value;
                                        for (int i = nStringLengthOfWertEingabe; i < nMaxLength * 2; i++)
                                            sStringEingabeWert += "0";
                                        for (int i = 0; i < nMaxLength; i++)
                                            Regler.aDatentraegerabbild[dbEntry.nPos + i] = Convert.ToByte(sStringEingabeWert.Substring(i * 2, 2), 16);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads no XML. It returns the table entry for the item's communication item, converted to
        /// int. A missing key throws KeyNotFoundException, and a non-numeric item throws
        /// FormatException; both go to the caller.
        /// </summary>
        static private DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY dbEntry = new DB_ENTRY();

            int nAdresse = System.Convert.ToInt32(stTreeItem.communicationItem);

            dbEntry = dbSPPTabelle[nAdresse];

            return dbEntry;
        }

        /// <summary>
        /// Adds the lengths of the months before nMonth in the current year, then adds the day.
        /// Month 3, day 5 gives 31 + 28 + 5 = 64, or 65 in a leap year. Months 0 and 1 add no month
        /// lengths. The result goes out through strDatex, and the return value is always 0.
        /// </summary>
        private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
        {
            int nFor = 1, nFarTag = 0;

            while (nFor < nMonth)
            {
                nFarTag += DateTime.DaysInMonth(DateTime.Now.Year, nFor);
                nFor++;
            }

            nFarTag += nDay;

            strDatex = nFarTag.ToString();
            return 0;
        }

        /// <summary>
        /// Inverse of SetDayOfYear for the current year: finds the first month whose running total
        /// reaches the day number and returns (month &lt;&lt; 8) + day in month. For 64 in a
        /// non-leap year, January (31) and February (59) are below it and March reaches 90, so the
        /// month is 3, the day is 64 − 59 = 5, and the result is 773.
        /// </summary>
        private static int GetDate(string strDatum)
        {
            int nSFar = 0;
            int nFor = 1, nMonat = 0, nTag1 = 0;

            // Non-numeric text throws FormatException to the caller.
            int ncompDay = System.Convert.ToInt32(strDatum);

            while (true)
            {
                nTag1 += DateTime.DaysInMonth(DateTime.Now.Year, nFor);
                // A day number past the year's total lets the month pass 12, and DaysInMonth then
                // throws. Zero gives month 1, day 0, which is 256.
                if (nTag1 >= ncompDay) break;
                nFor++;
            }

            // Steps back one month so that nTag1 is the total before the found month.
            nTag1 -= DateTime.DaysInMonth(DateTime.Now.Year, nFor);

            nMonat = ncompDay - nTag1;
            nSFar = (nFor << 8) + nMonat;

            return nSFar;
        }

        /// <summary>
        /// Sets visibility flags by walking a_data with a single cursor i through a fixed layout.
        /// The layout is: the STARTREGLERABBILD marker; per CO, a directory item, an item named
        /// with the CO number and each function block's items; per PA entry, a directory, a
        /// numbered item and its parameters; then the time-program directories, the
        /// HANDBETRIEBANFANG block and an optional WMZ block. The counts in the visibility
        /// structure decide how far i moves, so a mismatch with the tree shifts every later flag.
        /// </summary>
        static private void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            int i = 0;
            int n = 0;
            int j = 0;
            int k = 0;
            int nTmp = 0;
            int nActualCOID = 0;
            // This is a copy of the struct, but its nested arrays are the same objects as in
            // Regler. Only reads are made through it.
            RENVOTIXAnbindung.Verriegelungen stSichtbarkeitTmp = Regler.stSichtbarkeit;

            // Wähle die Parameter im Hauptmenü aus, die sichtbar sind
            while (true)
            {
                // The search has no bound, so a missing marker runs past the list and throws. The
                // cursor ends on the item after the marker.
                if ((a_data[i++].name == "STARTREGLERABBILD") == true)
                {
                    break;
                }
            }
            //Iteriere durch alle COs
            try
            {
                // Exceptions in this CO section are rethrown to the caller rather than skipped.
                for (n = 0; n < stSichtbarkeitTmp.nCOAnzahl; n++)
                {
                    // 1. COStruct All Operations der verbundenen zu untersuchende Customeroptions
                    RENVOTIXAnbindung.COStruct CostructCOallopnummtoEvaluate = stSichtbarkeitTmp.astCOs[n];
                    if (CostructCOallopnummtoEvaluate.bSichtbar == 1)
                    {
                        // Sets the visibility of the CO's directory item.
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }

                    // 2. beachte 1. Parameter der Customeroption.
                    i++;

                    // nActualCOID ist die aktuelle CO-ID
                    nActualCOID = System.Convert.ToInt32(a_data[i].name);
                    // The item after the directory is parsed as the CO number and then skipped.
                    // Convert.ToInt32 throws if its name is not numeric.
                    i++;
                    // Untersuchung der einzelnen Function blocks im CO
                    for (j = 0; j < CostructCOallopnummtoEvaluate.nFBAnzahl; j++)
                    {
                        // Überprüfe ob die aktuelle Auswahl aller Custommeroptions sichtbar ist.
                        if (CostructCOallopnummtoEvaluate.bSichtbar == 1)
                        {
                            // Every FB item takes FlagVisible from the CO's byte and FlagHide from
                            // the FB's own byte.
                            a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                        }
                        // untersuche den j-ten Function Block
                        RENVOTIXAnbindung.FBStruct FbobjtoEvaluate = CostructCOallopnummtoEvaluate.astFBs[j];
                        // ist der Function Block sichtbar?
                        if (FbobjtoEvaluate.bSichtbar == 1)
                        {
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                        }
                        else
                        {
                            a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                        }
                        // Skips the FB item and the item after it, landing on the FB's first
                        // parameter.
                        i += 2;

                        // wenn der Function block keine Parameter beinhaltet
                        if (FbobjtoEvaluate.nFBParameterAnzahl == 0)
                        {
                            // alle Parameter bis zum Ende des Function Blocks werden ausgegraut
                            while (a_data[i].name != "FBPARAMETERENDE")
                            {
                                // With a parameter count of 0, every item up to the
                                // FBPARAMETERENDE marker is hidden, however many items there are.
                                // The list must contain that marker, or the index runs off the
                                // end.
                                if (CostructCOallopnummtoEvaluate.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                a_data[i++].parameterFlags |= (TParameterFlags.FlagHide);
                            }
                            // Steps over the FBPARAMETERENDE marker.
                            i++;
                        }
                        // Alle fälle in denen die Firmware lediglich parameter anbietet.
                        else
                        {
                            // Wenn es denn Firmware Parameter gibt gehe ueber diesen Operator und untersuche
                            // seine Einträge auf Sichtbarkeit.
                            for (k = 0; k < FbobjtoEvaluate.nFBParameterAnzahl; k++)
                            {
                                // Exactly nFBParameterAnzahl items follow. Each one is hidden
                                // unless its byte in aFBParameterSichtbar is 1.
                                if (CostructCOallopnummtoEvaluate.bSichtbar == 1)
                                {
                                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                                }
                                else
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                }
                                // Wenn die dem FirmwarePara zugehörige
                                // Sichtbarkeit 1 entspricht, räume den Ausgrauwert auf
                                if (FbobjtoEvaluate.aFBParameterSichtbar[k] == 1)
                                {
                                    a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                                }
                                // ansonsten 0
                                else
                                {
                                    a_data[i].parameterFlags |= (TParameterFlags.FlagHide);
                                }
                                i++;
                            }
                            // Steps over one closing item after the counted parameters.
                            i++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }






            // alle Verriegelungs-Daten für die Time Zones einlesen
            try
            {
                // Each PA entry consumes a directory item, a numbered item and nParameterAnzahl
                // parameter items. Exceptions here are also rethrown.
                for (int r = 0; r < stSichtbarkeitTmp.nPAAnzahl; r++)
                {
                    RENVOTIXAnbindung.PAStruct stPATmp = stSichtbarkeitTmp.astPAs[r];
                    if (stPATmp.bSichtbar == 1)
                    {
                        // Sets the visibility of the PA entry's directory item from bSichtbar.
                        a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    else
                    {
                        a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                    }
                    i++;
                    // TIMEZONE NAME
                    nTmp = System.Convert.ToInt32(a_data[i].name);
                    // An entry whose numbered item parses to 5 has its directory shown even when
                    // bSichtbar is not 1.
                    if (nTmp == 5)
                    {
                        // setze die directoryflags, i-1 ist der directoryflag der Directory Tabelle
                        a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                    }
                    // i++ fuehrt die Iteration in die variablen definiton fort
                    i++;
                    // untersuche stPAP
                    for (int z = 0; z < stPATmp.nParameterAnzahl; z++)
                    {
                        // ist stPA ausgewählt
                        if (stPATmp.bSichtbar == 1 && stPATmp.aPAParameterSichtbar[z] == 1)
                        {
                            // räume den Ausgrauwert auf
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;

                            // setze den Sichtbarkeitsflag auf sichtbar
                            a_data[i].parameterFlags |= (TParameterFlags.FlagVisible);
                        }
                        else
                        {
                            // ansonsten setze die Ausgrauwerte fuer das Paraemter auf grau
                            a_data[i].parameterFlags |= TParameterFlags.FlagHide;

                            // setze den Sichtbarkeitsflag auf unsichtbar
                            a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                            // Flags cleared together with FlagRangeError when a hidden duplicate
                            // is reset below.
                            TParameterFlags doppeltindenRLAflags = TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit;

                            // Verriegelungsparameter nun auch im Voll-Parameter-Modus verriegeln
                            if (a_data[i].name != "PAPARAMETERDUMMY")
                            {
                                // Duplikatsparameternummer einlesen, um sie auf unsichtbar zu schalten
                                n = int.Parse(a_data[i].communicationItem);
                                // Items named PAPARAMETERDUMMY are left out before their address
                                // is parsed. A hidden item whose address is one of the duplicate
                                // addresses loses FlagVisible. If it also has a range error, the
                                // error flags are cleared, its value is reset to the default and
                                // clamped to minValue … maxValue; for example, default 5 with
                                // range 10–30 becomes 10.
                                for (int j2 = 0; j2 < aDoppelteSDCEintraegeMitAndererRange.Length; j2++)
                                {
                                    if (n == aDoppelteSDCEintraegeMitAndererRange[j2])
                                    {
                                        // setze den Sichtbarkeitsflag auf unsichtbar
                                        a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                                        if ((a_data[i].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[i].parameterFlags &= ~doppeltindenRLAflags;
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
                        // Moves to the next PA parameter whether or not its flags changed.
                        i++;
                    }
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }

            // Zeitprogramme
            byte[] pa_zahlen = stSichtbarkeitTmp.stZPs.aSichtbar;
            // For each time program, the cursor moves to the next item whose type name contains
            // DIRECTORYTABLE in any case. That item's visibility follows aSichtbar[r]. The search
            // has no bound, so missing directories run off the list.
            for (int r = 0; r < stSichtbarkeitTmp.stZPs.nAnzahlZeitprogramme; r++)
            {
                while (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    i++;
                }
                if (pa_zahlen[r] == 1)
                {
                    a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                }
                else
                {
                    a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                }
                i++;
            }

            // Handbetrieb
            byte[] handzahlen = stSichtbarkeitTmp.stHandbetrieb.aSichtbar;
            // durchsuchen des a_datas für den einstieg in den Handbetrieb
            while (a_data[i].name != "HANDBETRIEBANFANG")
            {
                i++;
            }
            // Steps past the HANDBETRIEBANFANG marker to the first manual-mode item; the search
            // before it is unbounded too.
            i++;

            // nAnzahlItems consecutive items get FlagVisible from aSichtbar. FlagHide on these
            // items is not changed.
            for (int r = 0; r < stSichtbarkeitTmp.stHandbetrieb.nAnzahlItems; r++)
            {
                if (handzahlen[r] == 1)
                {
                    a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                    a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
                i++;
            }

            // Überprüfung ob der Regler der Fw.03+ angehört
            if (!(i < a_data.Count)) return;
            // The WMZ block is optional. Reaching the end of the list before ANFANGWMZCONVERSION
            // ends the method with the flags set so far.
            while (a_data[i].name != "ANFANGWMZCONVERSION")
            {
                i++;
                if (!(i < a_data.Count)) return;
            }

            // Abfrage, ob WMZ und deren Eingänge vorhanden sind.
            int wmz1DIenable = a_data[i + 1].intValue;
            // Items i+1 to i+4 hold four enable values, where 0 means off, and items i+5 to i+7
            // hold the three input values checked below. The code reaches up to i + 19, so the
            // block needs 20 items after the marker.
            bool wmz1enable = true;
            if (wmz1DIenable == 0)
                wmz1enable = false;
            int wmz2DIenable = a_data[i + 2].intValue;
            bool wmz2enable = true;
            if (wmz2DIenable == 0)
                wmz2enable = false;
            int wmz3DIenable = a_data[i + 3].intValue;
            bool wmz3enable = true;
            if (wmz3DIenable == 0)
                wmz3enable = false;
            int wmz4DIenable = a_data[i + 4].intValue;
            bool wmz4enable = true;
            if (wmz4DIenable == 0)
                wmz4enable = false;

            int Tmass = a_data[i + 5].intValue;     // Ablesen der Eingänge
            int Dmass = a_data[i + 6].intValue;
            int psatInput = a_data[i + 7].intValue;

            // Modbus-Eingänge und virtuelle Parameter zunächst ausgrauen
            for (j = 0; j < 4; j++)
            {
                // Modbus items are i+12 to i+15 and virtual items are i+16 to i+19. All eight
                // start hidden and not visible.
                a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;    //Modbus-inputs
                a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;

                a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;   //virtuel Parameter
                a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
            }




            if (wmz1enable && wmz3enable && Dmass == 0)
            {
                for (j = 0; j < 4; j++)
                {
                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // When WMZ 1 and 2 are on and Tmass is 0, the Modbus items copy the flags of items i+8
            // to i+11, which are then hidden.
            if (wmz1enable && wmz2enable && Tmass == 0)
            {
                for (j = 0; j < 4; j++)
                {
                    a_data[i + 12 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;
                    a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }
            // When WMZ 1 and 4 are on and psatInput is 0, the virtual items copy the flags of i+8
            // to i+11, which are then hidden, and the Modbus items are hidden. If the previous
            // branch also ran, i+8 to i+11 are already hidden at this point, so the copied flags
            // are hidden ones.
            if (wmz1enable && wmz4enable && psatInput == 0)
            {
                for (j = 0; j < 4; j++)
                {
                    a_data[i + 12 + 4 + j].parameterFlags = a_data[i + 8 + j].parameterFlags;
                    a_data[i + 8 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 8 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                    a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
                }
            }

        }

        /// <summary>
        /// Behebung des Invalid Displays nach Auswahl eines falschen Function Blocks
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="ni"></param>
        static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // Acts only on addresses 117, 118 and 119. If such an item has FlagRangeError, that
            // flag is cleared along with FlagInvalid and FlagUpperLimit, and the value is left
            // unchanged. Other addresses change nothing. A non-numeric item or an index out of
            // range is caught and also changes nothing.
            try
            {
                // Auslesen welche Parameter betrachtet werden müssen
                int nAdresse = System.Convert.ToInt32(a_data[ni].communicationItem);

                // The same pair of flags that VerriegelungenAuslesen clears for hidden duplicates.
                TParameterFlags Errorflags = (TParameterFlags.FlagInvalid | TParameterFlags.FlagUpperLimit);

                //  parameter flags kurze erklärung -> PARAMETERFLAGS_RANGE_ERROR //min max parameterwert bzw. !isValid
                //  PARAMETERFLAGS_ADD_13 // default wert für parameter
                for (int nSDCPara = 0; nSDCPara < aSDCEintraegeFBParameterOhneRangeError.Length; nSDCPara++)
                {
                    if (nAdresse == aSDCEintraegeFBParameterOhneRangeError[nSDCPara])
                    {
                        if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                        {
                            // lösche die parameterflags aus dem errorflags flag
                            a_data[ni].parameterFlags &= ~Errorflags;

                            // lösche den not editable flag im Gui
                            a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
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
