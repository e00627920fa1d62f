/*
 * Converts between a fixed 4096-byte controller image and a list of HMI tree items, in both
 * directions. For reading, each parameter's communication item is looked up in an SPP table to get
 * a byte position, a data type and a subtype. The bytes are decoded into text and stored in the
 * item or in a defaults map, and VerriegelungenAuslesen then walks the tree by position and marker
 * names to apply the visibility held in the lock structures. For writing, the image is first
 * filled with 0xFF and its bit-field bytes are zeroed, then every parameter is encoded back at its
 * position, with extra rules for communication items that several parameters share. Reglerabbild
 * is a struct, but its arrays are references, so the writing methods change the caller's image
 * even though the struct is passed by value.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Diagnostics;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces; 

using Microsoft.Win32;
using IXRIRIO.Trovis5573_1_TV4;
using System.Linq.Expressions;

using CMain = IXRIRIO.Trovis5573_1_TV4.CMain;



namespace IXRIRIO.RENVOTIXAnbindung_260
{
    /// <summary>
    /// Holds no instance state; the methods get the tree, the image and the lookup table as
    /// arguments and share only the static lists and arrays declared below, so a change to those
    /// lists affects every later call.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        #region Zugriff auf das binäre Datenträgerabbild

        #region Variablen und Defines

        /// <summary>
        /// Ids are kept as strings because they are compared with ParameterEntry.Id and
        /// communicationItem strings. ParameterWerteInAltesReglerabbildKopieren prefixes each with
        /// '&amp;' (for example "&amp;10") to recognise reference items, which it leaves out of its
        /// second pass.
        /// </summary>
        public static List<string> lisKonsistenteFlagVar = new List<string> { "10", "11", "12", "100", "101", "111", "131", "132" };
        /// <summary>
        /// Old entries whose Id is in this list are skipped entirely by the first pass of
        /// ParameterWerteInAltesReglerabbildKopieren: they are not bit-packed, not looked up in the
        /// SPP table and not recorded as edited, so the second pass never sees them either.
        /// </summary>
        public static List<string> lisInKonsistenteFlagVar = new List<string> { "9", "13", "15", "16", "17"};


        #region Die SDC-Communicationsitems die mehrfach im Datensatz mit anderer Range vorkommen (ACHTUNG: Parameter wird so oft wie der count liefert im Datensatz geschrieben)
        /// <summary>
        /// Communication items that several tree parameters map to.
        /// ParameterWerteInReglerabbildKopieren holds back the first such parameter and lets later
        /// ones write, and VerriegelungenAuslesen unhides and resets hidden PA parameters with
        /// these items. Its length also sizes the per-call table anEintraegeGesetzt, so a new entry
        /// here gets its own bookkeeping row automatically.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeMitAndererRange = new int[]
        {
            5,
            9,
            10,
            22,
            23,
            24,
            28,
            29,
            39,
            40
        };
        #endregion

        #region Die SDC-Communicationsitems die mehrfach im Datensatz ohne andere Range vorkommen
        /// <summary>
        /// Membership here, as in the list above, makes ParameterWerteInReglerabbildKopieren search
        /// the other parameters with the same communication item for a differing value to write. It
        /// also guards the default-value exchange between duplicates.
        /// </summary>
        private static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[]
        {
            3041, //LP[0]
            3042, //LP[1]
            3050, //OC[1]
            3051, //OC[2]
            3052, //OC[3]
            3099, //PutzFkt
            3100, //PutzZeitBegin
            3101, //PutzZeitEnde
            17,   // cont. limit upper Threshold
            7193, // Steigung der Abfahrrampe iStpCPHRamp
            36,   // Anti-Windup Limit iWindupLim    
            7195  // Anzahl der Schwingungen iStprOscCnt	
        };
        #endregion


        /// <summary>
        /// Maps a nibble 0..15 to its uppercase hex digit. The ByteArray readers index it with byte
        /// &gt;&gt; 4 and byte &amp; 15, so 0x3C becomes "3C"; the writers parse such pairs back
        /// with base 16.
        /// </summary>
        private static readonly char[] HEX_TABLE =
        {
             '0', '1', '2', '3', '4', '5', '6', '7',
             '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        #region Konstanten und Variablen für FB-Parameter welch bei FBs ohne rangeError auf default-Wert gesetzt werden müssen
        /// <summary>
        /// Read only by ErrorFlagsFBParameterUeberpruefen: for hidden parameters carrying one of
        /// these communication items, it clears the range-error and upper-limit flags.
        /// </summary>
        private static int[] aSDCEintraegeFBParameterOhneRangeError = new int[] { 117, 118, 119 };
        #endregion

        #region Structs für Sichtbarkeiten der Zeitprogramme, der Handbetriebvariablen und den Verriegelungen allgemein
        
        /// <summary>
        /// Die Sturktur enthält die Anzahl an Parametern in einem PA (Parameterauswahl) und ein Array mit 
        /// Sichtbarkeitsflags für jeden Parameter des PAs
        /// </summary>
        /// 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAStruct
        {
            /// <summary>
            /// Only the value 1 counts as visible; VerriegelungenAuslesen treats every other value
            /// as hidden, both for the PA's directory entry and for each of its parameters.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Number of leading entries of aPAParameterSichtbar that VerriegelungenAuslesen
            /// applies. The walk also advances its tree index once per parameter, so this count
            /// must match the number of parameter items the tree holds for this PA.
            /// </summary>
            public int nParameterAnzahl;
            /// <summary>
            /// Per-parameter flag where 1 means visible. It must stay exactly 60 long, because a
            /// ByValArray whose length differs from SizeConst cannot be marshaled; with Pack = 1 a
            /// PAStruct occupies 1 + 4 + 60 = 65 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] public byte[] aPAParameterSichtbar;// max 24 parameter -> 60       

            /// <summary>
            /// default(PAStruct) leaves the array null; this constructor allocates it at the
            /// declared size, and the Verriegelungen constructor builds all ten PA slots through
            /// it.
            /// </summary>
            public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nParameterAnzahl = nParameterAnzahlPar;
                aPAParameterSichtbar = new byte[60];
            }
        }
        /// <summary>
        /// Die Sturktur enthält die Anzahl an Parametern in einem FB (Funktionsblock) und ein Array mit 
        /// Sichtbarkeitsflags für jeden Parameter des FBs
        /// </summary>
        /// 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FBStruct
        {
            /// <summary>
            /// 1 clears FlagHide on the function block's tree item in VerriegelungenAuslesen; any
            /// other value sets FlagHide.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Zero means the tree holds an open-ended run of parameters up to the FBPARAMETERENDE
            /// marker, and all of them are hidden. A positive count makes VerriegelungenAuslesen
            /// take exactly that many items and then step over one marker item, so a wrong count
            /// shifts every later CO, PA and section of the walk.
            /// </summary>
            public int nFBParameterAnzahl;
            /// <summary>
            /// Only the first nFBParameterAnzahl entries are read. With Pack = 1 an FBStruct is 1 +
            /// 4 + 30 = 35 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)] public byte[] aFBParameterSichtbar;//max 15 parameter -> 30

            /// <summary>
            /// Allocates the flag array at its declared size so the struct can be marshaled and
            /// indexed; COStruct builds its 48 slots with it.
            /// </summary>
            public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBParameterAnzahl = nFBParameterAnzahlPar;
                aFBParameterSichtbar = new byte[30];
            }
        }
        /// <summary>
        /// Die Sturktur enthält die Anzahl an Funktionsblöcken in einem CO (Configurationsobject) und ein Array mit 
        /// FBStrukten für jeden Funktionsblock des COs
        /// </summary>
        /// 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COStruct
        {
            /// <summary>
            /// 1 sets FlagVisible on the CO's directory entry and on every FB item and FB parameter
            /// below it; any other value clears FlagVisible on all of them.
            /// </summary>
            public byte bSichtbar;
            /// <summary>
            /// Loop bound for the FB walk in VerriegelungenAuslesen. astFBs has 48 slots, so a
            /// larger count ends in an index error inside that walk.
            /// </summary>
            public int nFBAnzahl;//kann bis zu 48 betragen
            /// <summary>
            /// 48 FBStructs of 35 bytes each give a COStruct of 1 + 4 + 1680 = 1685 bytes when
            /// packed.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)] public FBStruct[] astFBs;//ds array enthält einen FBStruct für jeden vorhandenen Funktionsblock in diesem CO
            /// <summary>
            /// Fills all 48 slots with fresh FBStructs, so each nested flag array exists before the
            /// structure is marshaled or indexed.
            /// </summary>
            public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
            {
                bSichtbar = bSichtbarPar;
                nFBAnzahl = nFBAnzahlPar;
                astFBs = new FBStruct[48];

                for (int i = 0; i < 48; i++)
                {
                    astFBs[i] = new FBStruct(0, 0);
                }
            }
        }
        /// <summary>
        /// Die Sturktur enthält die Anzahl an Zeitprogrammen und ein Array mit Sichtbarkeitsflags für jedes Zeitprogramm
        /// </summary>
        /// 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ZeitprogrammeStruct
        {
            /// <summary>
            /// Number of time programs VerriegelungenAuslesen walks. Its local copy of these flags
            /// has 10 entries, so a count above 10 runs out of range there.
            /// </summary>
            public int nAnzahlZeitprogramme;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public byte[] aSichtbar;//max 10 Zeitprogramme -> 10 Eintraege nötig

            /// <summary>
            /// Allocates the ten flags; the count starts at the argument, which is 0 when
            /// Verriegelungen builds it.
            /// </summary>
            public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
            {
                nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                aSichtbar = new byte[10];
            }
        }
        /// <summary>
        /// Die Sturktur enthält die Anzahl an Handbetriebvariablen und ein Array mit Sichtbarkeitsflags für jede Handbetriebvariable
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HandbetriebStruct
        {
            /// <summary>
            /// VerriegelungenAuslesen applies only the first nAnzahlItems - 1 flags, so a value of
            /// 5 touches four tree items, and 0 or 1 touches none.
            /// </summary>
            public int nAnzahlItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)] public byte[] aSichtbar;//50 Eintraege

            /// <summary>
            /// Allocates all 50 flags regardless of the count; with Pack = 1 the struct is 4 + 50 =
            /// 54 bytes.
            /// </summary>
            public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
            {
                nAnzahlItems = nAnzahlHandbetriebItems;
                aSichtbar = new byte[50];
            }
        }
        /// <summary>
        /// Die Sturktur enthält die Anzahl an Configurationsobjecten und an Parameterauswahlbereichen, 
        /// und jeweils ein Array mit CO- und PA-Strukturen
        /// außerdem eine Struktur für Zeitprogramme und eine für Handbetriebvariablen
        /// </summary>  
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Verriegelungen
        {
            /// <summary>
            /// Count of leading astCOs entries VerriegelungenAuslesen walks. Only 10 slots exist,
            /// so values above 10 fail with an index error.
            /// </summary>
            public int nCOAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public COStruct[] astCOs;//max 10 COs -> 10 Eintraege
            /// <summary>
            /// Same role for astPAs: the PA walk reads this many slots, in order, after all COs.
            /// </summary>
            public int nPAAnzahl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public PAStruct[] astPAs;//max 10 PAs -> 10 Eintraege
            public ZeitprogrammeStruct stZPs;
            public HandbetriebStruct stHandbetrieb;

            /// <summary>
            /// Allocates all ten CO slots, all ten PA slots and both nested structs, so every
            /// fixed-size array is present. With Pack = 1 the whole structure takes 4 + 16850 + 4 +
            /// 650 + 14 + 54 = 17576 bytes.
            /// </summary>
            public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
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
        #endregion

        /// <summary>
        /// Die Sturktur enthält ein Array für die IN-Liste des AA und ein Array für die SONDEnliste für den Nauf2018
        /// </summary>
        /// 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GlobalsStruct
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)] public byte[] anAAInputList;//(16*3)/8=6 Bytes + CheckBytes=8Bytes (CMain: anAAInputList[16*3])
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] anInUseSensors;//256 Bytes (CMain: isNAuf2018UsedSensors[SensorsNAuf2018.Length])
            /// <summary>
            /// size is not used; the constructor only allocates both arrays at their declared
            /// lengths, 14 and 256 bytes, which is 270 bytes in all.
            /// </summary>
            public GlobalsStruct(int size)
            {
                anAAInputList = new byte[14];
                anInUseSensors = new byte[256];
            }
        }

        /// <summary>
        /// Die Sturktur enthält ein Array, welches das Reglerabbild im serialisierten Zustand repräsentiert
        /// außerdem eine Struktur für Verrieglungen und eine für globale Einstellungen der Controller, die nicht der SPP angehört
        /// </summary>  
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reglerabbild
        {
            /// <summary>
            /// Every position that is read or written comes from DB_ENTRY.nPos, plus one more byte
            /// for 16-bit and bit types, or plus nMin for Text and ByteArray, and must lie inside
            /// these 4096 bytes, otherwise the array access throws.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)] public byte[] aDatentraegerabbild;
            /// <summary>
            /// Read by VerriegelungenAuslesen; none of the image-building methods here write to it.
            /// </summary>
            public Verriegelungen stSichtbarkeit;
            public GlobalsStruct stGlobals;

            /// <summary>
            /// dummy is not used. The call allocates the image and the nested structures, giving a
            /// packed total of 4096 + 17576 + 270 = 21942 bytes.
            /// </summary>
            public Reglerabbild(byte dummy)
            {
                aDatentraegerabbild = new byte[4096];
                stSichtbarkeit = new Verriegelungen(0, 0);
                stGlobals = new GlobalsStruct(0);
            }

        }


        #endregion

        #endregion

        #region Kopie des Reglerabbildes in den HMI-Datensatz

        #region Auslesen der Parameterwerte aus dem Reglerabbild und Umwandeln in die HMI-Formate

        /// <summary>
        /// 
        /// In diese Funktion wird das Reglerabbild gegeben,
        /// welche umgehend die betreffenden Werte aus dem Reglerabbild ausliest
        /// und anschließend die Verrieglungsinformationen ausliest
        /// </summary>
        /// <param name="a_data">Der a_data-Tree, in welchen die Werte zurück geschrieben werden</param>
        /// <param name="Regler">Das Reglerabbild, aus welchem die Werte gelesen werden</param>
        /// 
        public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Values are read first because VerriegelungenAuslesen may afterwards overwrite some
            // of them with defaults: hidden PA parameters with a range error, and the five extra
            // parameters of FB 19 in CO 9. In the opposite order, the raw image values would
            // replace those resets.
            ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);

            VerriegelungenAuslesen(a_data, Regler);
        }

        /// <summary>
        /// 
        /// In diese Funktion wird das Reglerabbild gegeben,
        /// welche die Werte der Parameter aus dem Reglerabbild ausliest
        /// und als Default-Werte in dcDefaults einträgt
        /// </summary>
        /// <param name="a_data">Der a_data-Tree, dessen Parameter ausgewertet werden</param>
        /// <param name="Regler">Das Reglerabbild, aus welchem die Werte gelesen werden</param>
        /// 
        public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nCommunicationItem = -1;
            int nMin = 0, nMax = 0, nOffset = -1, nMaske = -1, nSubTyp = -1, nDataTyp = -1, maxLen = 99999;
            int nTempWert = 0;

            // a_data must not be empty; its first item supplies the database for the whole list,
            // and a database that is not a CBaseDatabase makes the next line throw before any item
            // is read.
            CBaseDatabase myDB = a_data[0].database as CBaseDatabase;

            // A protocol index of -1 is treated as a non-header data set. There, values are read
            // only for parameters listed in the "convertParameters" map stored in the app domain,
            // and only during a Convert action. Any other index reads every parameter through its
            // own communication item.
            bool isHeader = false;
            Dictionary<int, string> dicConvertParameters = null;
            if (myDB.currentMainTable.sdcCurrentProtocolIndex == -1)
            {
                // getAdditionalValue must return an IOperatingMode; otherwise the cast gives null
                // and getAction throws before the loop starts.
                TV4Interfaces.TTV4Action action = (myDB.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
                if (action == TV4Interfaces.TTV4Action.Convert)
                    dicConvertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
            }
            else isHeader = true;

            // Each item is handled on its own. An exception from a missing table entry, a
            // non-numeric string or a position beyond the image is caught at the end of the
            // iteration, so the rest of the list is still read; with DEBUG defined the assertion
            // shows the exception text.
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int nHMIParameterID = (a_data[i] as IBaseParameter).id;
                        // Outside header mode, an item without a convert mapping is skipped, so
                        // dcDefaults gets no entry for it and keeps whatever it already held under
                        // that id.
                        if (!isHeader)
                        {
                            if (dicConvertParameters != null && dicConvertParameters.ContainsKey(nHMIParameterID) && dicConvertParameters[nHMIParameterID] != null)
                            {
                                // The mapped string is taken as the communication item number;
                                // text that is not a number throws and only this item is lost.
                                nCommunicationItem = Convert.ToInt32(dicConvertParameters[nHMIParameterID]);
                            }
                            else continue;
                        }
                        else
                            nCommunicationItem = (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;

                        // Items that still have no communication item have no position in the
                        // image and are passed over.
                        if (nCommunicationItem == -1 && a_data[i].communicationItem == null)
                            continue;

                        DB_ENTRY stEntry;

                        // Explicit numbers go through Utility.GetXMLData; the fallback reads the
                        // item's own communicationItem through the local helper, which throws
                        // KeyNotFoundException for unknown numbers.
                        if (nCommunicationItem != -1)
                        {
                            stEntry = Utility.GetXMLData(nCommunicationItem, dbSPPTabelle);
                        }
                        else
                            stEntry = GetXMLData(a_data[i], dbSPPTabelle);

                        // strType holds the DataType as a decimal number; a non-numeric type text
                        // throws, and the item is skipped.
                        DataType nDatentyp = (DataType)int.Parse(stEntry.strType);
                        // Reset for every item so that subtype values of the previous parameter
                        // never leak into the next one.
                        nMin = 0; nMax = 0; nOffset = -1; nMaske = -1; nSubTyp = -1; nDataTyp = -1; maxLen = 99999;
                        double dblTempWert = 0.0;
                        // The subtype string is read per type: a byte count for ByteArray and
                        // Text, a selector for ByteWMZ1ModeOrTariff, "bit,position" for
                        // ErrMsgCodeFrom2Reg, and otherwise a bit number. For bit types nMax is a
                        // single-bit mask: subtype "3" gives 8, and "10" gives 0x400.
                        if (stEntry.strSubType != "")
                        {
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                nMin = int.Parse(stEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nSubTyp = int.Parse(stEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                // For the subtype "4,120" the comma is at index 1, so maxLen
                                // becomes 120, which is used as the byte position of the second
                                // bit and not as a length, nMin becomes bit 4, and nMax 0x10.
                                nOffset = stEntry.strSubType.IndexOf(',');
                                maxLen = int.Parse(stEntry.strSubType.Substring(nOffset + 1));
                                nMin = int.Parse(stEntry.strSubType.Substring(0, nOffset));
                                nMax = 1 << nMin;
                            }
                            else
                            {
                                nMin = int.Parse(stEntry.strSubType);
                                nMax = 1 << nMin;
                            }
                        }

                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // Unsigned byte as decimal text; ByteNoOffset is read exactly like
                                // Byte.
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString(Regler.aDatentraegerabbild[stEntry.nPos]);
                                break;
                            case DataType.BitsInByte:
                                nTempWert = 0;
                                // Two bytes are always read so that bit numbers 8..15 reach into
                                // the following byte. With subtype 3 and image bytes 0x0C, 0x00
                                // the result is (0x000C & 8) >> 3 = 1. A position of 4095 throws,
                                // because the second byte lies outside the image.
                                nTempWert = (byte)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nMax) >> nMin);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString(nTempWert);
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                nTempWert = 0;
                                // The same bit is taken at nPos and at the second position maxLen.
                                // If the second bit is 0 the value is 2; otherwise it is the first
                                // bit. So (0,0) reads 2, (1,1) reads 1 and (0,1) reads 0, which is
                                // the inverse of the encoding used by the writing methods.
                                byte nTempSubWert = (byte)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nMax) >> nMin);
                                if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, maxLen) & nMax) >> nMin) == 0)
                                    nTempWert = 2;
                                else
                                    nTempWert = nTempSubWert;

                                dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString(nTempWert);
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Subtype 1 exposes the low seven bits; any other subtype exposes
                                // only bit 7, so that value is 0 or 128. The byte 0x85 reads 5
                                // with subtype 1 and 128 otherwise.
                                if (nSubTyp == 1)
                                {
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString((Regler.aDatentraegerabbild[stEntry.nPos] & 0x7F));
                                }
                                else
                                {
                                    dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString((Regler.aDatentraegerabbild[stEntry.nPos] & 0x80));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // Unsigned 16-bit value, low byte first as BitConverter reads it
                                // on a little-endian machine: bytes 0x34, 0x12 give 4660.
                                nTempWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stEntry.nPos);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString(nTempWert);
                                break;
                            case DataType.ByteTemp:
                                nTempWert = 0;
                                byte bTemp = Regler.aDatentraegerabbild[stEntry.nPos];
                                // Bytes 0..234 map to byte - 30, a range of -30..204; bytes
                                // 235..255 map to byte - 285, a range of -50..-30. So 0x50 (80)
                                // reads 50, and 245 reads -40.
                                nTempWert = bTemp >= 0x00 && bTemp <= 0xEA ? (bTemp - 30) : (bTemp - 285);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString(nTempWert);
                                break;
                            case DataType.ByteRoomRef:
                                // Half steps: byte 43 reads 21.5. Convert.ToString uses the
                                // current culture, so the decimal separator follows it.
                                dblTempWert = (Regler.aDatentraegerabbild[stEntry.nPos] / 2.0);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = Convert.ToString(dblTempWert);
                                break;
                            case DataType.DayOfYear:
                                // The low byte, at nPos, is the day and the high byte, at nPos +
                                // 1, is the month. Bytes 0x05, 0x03 give month 3, day 5, which
                                // SetDayOfYear turns into "64" in a non-leap year.
                                nTempWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos);
                                string strDatum = "";
                                SetDayOfYear((nTempWert & 0xFF00) >> 8, (nTempWert & 0x00FF), ref strDatum);
                                dcDefaults[(a_data[i] as IBaseParameter).id] = strDatum;
                                break;
                            case DataType.Text:
                                // Exactly nMin bytes are read as ASCII, and NUL characters are
                                // trimmed at both ends; the writers pad short texts with NUL
                                // bytes, which this removes again.
                                string strWert = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stEntry.nPos, nMin).Trim('\0');
                                dcDefaults[(a_data[i] as IBaseParameter).id] = strWert;
                                break;
                            case DataType.ByteArray:
                                // Two uppercase hex digits per byte, high nibble first: bytes
                                // 0xA1, 0x0F give "A10F". nMin comes from the subtype; a missing
                                // subtype leaves it 0 and yields an empty string.
                                StringBuilder sbByteStringHex = new StringBuilder(nMin * 2);
                                for (int pos = 0; pos < nMin; ++pos)
                                {
                                    byte byteToConvert = Regler.aDatentraegerabbild[pos + stEntry.nPos];
                                    sbByteStringHex.Append(HEX_TABLE[byteToConvert >> 4]);
                                    sbByteStringHex.Append(HEX_TABLE[byteToConvert & 15]);
                                }

                                dcDefaults[(a_data[i] as IBaseParameter).id] = sbByteStringHex.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception exep) { Debug.Assert(false, exep.ToString()); }
            }
        }

        /// <summary>
        /// Decodes each parameter's bytes from the image into its Value text with the same per-type
        /// rules as DefaultWerteAuslesen. The communication item comes from the parameter itself,
        /// and a convert mapping only fills in for parameters that have none.
        /// </summary>
        public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int nCommunicationItem = -1;
            int nMin = 0, nMax = 0, nOffset = -1, nMaske = -1, nSubTyp = -1, nDataTyp = -1, maxLen = 99999;
            int nTempWert = 0;

            // Same precondition as above: a non-empty list whose first item carries a
            // CBaseDatabase.
            CBaseDatabase myDB = a_data[0].database as CBaseDatabase;

            // The gate is the opposite of DefaultWerteAuslesen's: with no current protocol (-1)
            // nothing is read, and every item keeps its current value.
            if (myDB.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;

            IDictionary<int, IBaseParameter> parameters = myDB.versionTableInternal.currentParameterTable.parameters;
            TV4Interfaces.TTV4Action action = (myDB.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

            Dictionary<int, string> dicConvertParameters = null;
            // The convert map is consulted only during a Convert action and only when a current
            // parameter table exists.
            if (parameters != null && action == TV4Interfaces.TTV4Action.Convert)
                dicConvertParameters = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int nHMIParameterID = (a_data[i] as IBaseParameter).id;
                        nCommunicationItem = (a_data[i] as IBaseParameter).communicationItem != null ? Convert.ToInt32((a_data[i] as IBaseParameter).communicationItem) : -1;
                        // A parameter's own communication item always wins; the map is used only
                        // when that item is missing and the map has a non-null entry for the
                        // parameter's id.
                        if (nCommunicationItem == -1 && dicConvertParameters != null && dicConvertParameters.ContainsKey(nHMIParameterID) && dicConvertParameters[nHMIParameterID] != null)
                        {
                            nCommunicationItem = Convert.ToInt32(dicConvertParameters[nHMIParameterID]);
                        }
                        if (nCommunicationItem == -1 && a_data[i].communicationItem == null)
                            continue;

                        DB_ENTRY stEntry;

                        if (nCommunicationItem != -1)
                        {
                            stEntry = Utility.GetXMLData(nCommunicationItem, dbSPPTabelle);
                        }
                        else
                            stEntry = GetXMLData(a_data[i], dbSPPTabelle);

                        DataType nDatentyp = (DataType)int.Parse(stEntry.strType);
                        nMin = 0; nMax = 0; nOffset = -1; nMaske = -1; nSubTyp = -1; nDataTyp = -1; maxLen = 99999;
                        double dblTempWert = 0.0;
                        if (stEntry.strSubType != "")
                        {
                            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                            {
                                nMin = int.Parse(stEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                            {
                                nSubTyp = int.Parse(stEntry.strSubType);
                            }
                            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                            {
                                nOffset = stEntry.strSubType.IndexOf(',');
                                maxLen = int.Parse(stEntry.strSubType.Substring(nOffset + 1));
                                nMin = int.Parse(stEntry.strSubType.Substring(0, nOffset));
                                nMax = 1 << nMin;
                            }
                            else
                            {
                                nMin = int.Parse(stEntry.strSubType);
                                nMax = 1 << nMin;
                            }
                        }

                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                // The raw byte as decimal text, for example "200" for 0xC8.
                                a_data[i].Value = (Regler.aDatentraegerabbild[stEntry.nPos]).ToString();
                                break;
                            case DataType.BitsInByte:
                                nTempWert = 0;
                                // Same single-bit extraction as in DefaultWerteAuslesen; the cast
                                // to byte keeps values 0 or 1, since the mask holds one bit.
                                nTempWert = (byte)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nMax) >> nMin);
                                a_data[i].Value = nTempWert.ToString();
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                nTempWert = 0;
                                // Three-state decoding over the two positions; see the worked
                                // cases in DefaultWerteAuslesen.
                                byte nTempSubWert = (byte)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos) & nMax) >> nMin);
                                if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, maxLen) & nMax) >> nMin) == 0)
                                    nTempWert = 2;
                                else
                                    nTempWert = nTempSubWert;

                                a_data[i].Value = nTempWert.ToString();
                                break;
                            case DataType.ByteWMZ1ModeOrTariff:
                                if (nSubTyp == 1)
                                {
                                    // 0x7F keeps the low seven bits for subtype 1; the other
                                    // branch yields 0 or 128.
                                    a_data[i].Value = (Regler.aDatentraegerabbild[stEntry.nPos] & 0x7F).ToString();
                                }
                                else
                                {
                                    a_data[i].Value = (Regler.aDatentraegerabbild[stEntry.nPos] & 0x80).ToString();
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                // ToUInt16 keeps values 0..65535 positive, so 0xFFFF reads 65535
                                // and not -1.
                                nTempWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stEntry.nPos);
                                a_data[i].Value = nTempWert.ToString();
                                break;
                            case DataType.ByteTemp:
                                nTempWert = 0;
                                byte bTemp = Regler.aDatentraegerabbild[stEntry.nPos];
                                // Same two-range mapping as above: 0xEA (234) is the highest byte
                                // giving a positive reading, 204.
                                nTempWert = bTemp >= 0x00 && bTemp <= 0xEA ? (bTemp - 30) : (bTemp - 285);
                                a_data[i].Value = nTempWert.ToString();
                                break;
                            case DataType.ByteRoomRef:
                                dblTempWert = (Regler.aDatentraegerabbild[stEntry.nPos] / 2.0);
                                // int.ToString and double.ToString use the current culture, so
                                // 21.5 may appear with a comma as the separator.
                                a_data[i].Value = dblTempWert.ToString();
                                break;
                            case DataType.DayOfYear:
                                nTempWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, stEntry.nPos);
                                string strDatum = "";
                                // The packed month and day become a day-of-year number counted in
                                // the current calendar year.
                                SetDayOfYear((nTempWert & 0xFF00) >> 8, (nTempWert & 0x00FF), ref strDatum);
                                a_data[i].Value = strDatum;
                                break;
                            case DataType.Text:
                                // Trimmed ASCII text of fixed length nMin; non-ASCII bytes are
                                // decoded as '?'.
                                string strWert = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stEntry.nPos, nMin).Trim('\0');
                                a_data[i].Value = strWert;
                                break;
                            case DataType.ByteArray:
                                // Builds 2 * nMin hex digits, the form
                                // ParameterWerteInReglerabbildKopieren parses back.
                                StringBuilder sbByteStringHex = new StringBuilder(nMin * 2);
                                for (int pos = 0; pos < nMin; ++pos)
                                {
                                    byte byteToConvert = Regler.aDatentraegerabbild[pos + stEntry.nPos];
                                    sbByteStringHex.Append(HEX_TABLE[byteToConvert >> 4]);
                                    sbByteStringHex.Append(HEX_TABLE[byteToConvert & 15]);
                                }

                                a_data[i].Value = sbByteStringHex.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception exep) { Debug.Assert(false, exep.ToString()); }
            }
        }

        #endregion

        #region Kopieren der geänderten Parameter in das Reglerabbild (SDC-Format)

        /// <summary>
        /// In diese Funktion wird das Reglerabbild gegeben,
        /// und es werden dann die von der HMI geänderten Werte in das Reglerabbild kopiert
        /// </summary>
        /// <param name="Regler">Das Reglerabbild, welches mit Werten aus dem HMI-Datensatz gefüllt wird</param>
        /// <param name="a_data">Der a_data-Tree, aus welchem die SDCEinträge zurück gelesen werden</param>
        /// 
        public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            IBaseParameter paramToBeCopied;

            int nCommunicationItem = -1;
            // Per call, row j belongs to aDoppelteSDCEintraegeMitAndererRange[j]: column 0 becomes
            // 1 once a parameter with that item has been seen, and column 1 holds that parameter's
            // index in a_data.
            int[,] anEintraegeGesetzt = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int nMin = 0, nMax = 0, nOffset = -1, nMaske = -1, nSubTyp = -1, nDataTyp = -1, maxLen = 99999;

            // The action is needed later only for the overflow case of Byte parameters; reading it
            // requires an IOperatingMode as the "OperatingMode" value.
            TV4Interfaces.TTV4Action action = (a_data[0].database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
            // With no current protocol nothing is written, and the image keeps what the caller put
            // there.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;

            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        // Parameters without a communication item have no position in the image
                        // and are left out.
                        if (a_data[i].communicationItem != null)
                        {
                            DB_ENTRY stEntry = new DB_ENTRY();
                            // The SPP entry comes from the parameter's own item; an unknown item
                            // throws KeyNotFoundException, and the parameter is skipped by the
                            // catch at the end.
                            stEntry = GetXMLData(a_data[i], dbSPPTabelle);

                            nCommunicationItem = int.Parse(a_data[i].communicationItem);   //welcher Datensatzname steckt hinter diesem Parameter
                            DataType nDatentyp = (DataType)int.Parse(stEntry.strType);
                            nMin = 0; nMax = 0; nOffset = -1; nMaske = -1; nSubTyp = -1; nDataTyp = -1; maxLen = 99999;
                            if (stEntry.strSubType != "")
                            {
                                if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                                {
                                    nMin = int.Parse(stEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nSubTyp = int.Parse(stEntry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nOffset = stEntry.strSubType.IndexOf(',');
                                    maxLen = int.Parse(stEntry.strSubType.Substring(nOffset + 1));
                                    nMin = int.Parse(stEntry.strSubType.Substring(0, nOffset));
                                    nMax = 1 << nMin;
                                }
                                else
                                {
                                    nMin = int.Parse(stEntry.strSubType);
                                    nMax = 1 << nMin;
                                }
                            }

                            // Starts true; only the duplicate handling below can hold a parameter
                            // back.
                            bool bDarfKopiertWerden = true;
                            // Source of the written value; it may be replaced below by another
                            // parameter with the same communication item.
                            paramToBeCopied = (IBaseParameter)a_data[i];
                            // Starts at 0 for every parameter; when a Byte conversion overflows,
                            // this 0 is what gets written unless the id 6 rule sets it.
                            byte nTempWert = 0;
                            // Duplicate handling applies only to parameters carrying FlagHide or
                            // FlagVisible; a parameter with neither flag always writes.
                            if (((a_data[i].parameterFlags) & TParameterFlags.FlagHide) == TParameterFlags.FlagHide ||
                                ((a_data[i].parameterFlags) & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible)
                            {
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    if (nCommunicationItem == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        bDarfKopiertWerden = false;
                                        // The first parameter seen with a listed item is only
                                        // recorded and not written. Later ones write, and because
                                        // they share one table entry and so one position, with
                                        // three such parameters the last in list order decides the
                                        // bytes.
                                        if (anEintraegeGesetzt[j, 0] == 0)
                                        {
                                            anEintraegeGesetzt[j, 0] = 1;
                                            anEintraegeGesetzt[j, 1] = i;
                                        }
                                        else
                                        {
                                            bDarfKopiertWerden = true;
                                            // When a later duplicate differs from the first one
                                            // but still holds its own default value, it takes over
                                            // the first one's value, unless its item is also in
                                            // the second list. So a default never replaces a value
                                            // edited on the first occurrence; the tree item itself
                                            // is changed, not only the image.
                                            if (a_data[i].intValue != a_data[anEintraegeGesetzt[j, 1]].intValue)
                                            {
                                                if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                                {
                                                    if (!(aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nCommunicationItem)))
                                                        a_data[i].intValue = a_data[anEintraegeGesetzt[j, 1]].intValue;
                                                }
                                                else
                                                    if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nCommunicationItem))
                                                {
                                                    if (((a_data[anEintraegeGesetzt[j, 1]].parameterFlags) & TParameterFlags.FlagVisible) != TParameterFlags.FlagVisible)
                                                        a_data[anEintraegeGesetzt[j, 1]].Value = a_data[i].Value;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (bDarfKopiertWerden)
                            {
                                // For items in either list, another parameter with the same
                                // communication item may supply the value: among those whose Value
                                // differs from this one, the first with any flag other than
                                // FlagHide is used.
                                if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(nCommunicationItem) ||
                                    aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(nCommunicationItem))
                                {
                                    // Matches on the communicationItem strings, so the current
                                    // parameter is part of the set; a count of 1 means no other
                                    // parameter shares the item.
                                    IEnumerable<ITreeItem> AnzahlCommunicationItems = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).communicationItem == paramToBeCopied.communicationItem);
                                    if (AnzahlCommunicationItems.Count() > 1)
                                    {
                                        IEnumerable<ITreeItem> NotVisParameters = AnzahlCommunicationItems.Where(x => (x as IBaseParameter).Value != paramToBeCopied.Value);
                                        if (NotVisParameters.Count() > 0)
                                        {
                                            // (flags & ~FlagHide) != 0 keeps parameters with any
                                            // other flag set, such as FlagVisible; a parameter
                                            // whose only flag is FlagHide is passed over.
                                            IEnumerable<ITreeItem> VisParameters = NotVisParameters.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                                            int nr = VisParameters.Count();
                                            try
                                            {
                                                // When no candidate exists, First throws; the empty
                                                // catch keeps the current parameter as the source.
                                                paramToBeCopied = (IBaseParameter)VisParameters.First();
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                switch (nDatentyp)
                                {
                                    case DataType.Byte:
                                    case DataType.ByteNoOffset:
                                        try
                                        {
                                            // Convert.ToByte throws OverflowException for values
                                            // below 0 or above 255; the handler below deals with
                                            // that case.
                                            nTempWert = System.Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = nTempWert;
                                        }
                                        catch (System.OverflowException)
                                        {
                                            // Only while loading a file does parameter id 6 carry
                                            // a second value in its upper bits: the low byte goes
                                            // into the image, and the upper part goes into the
                                            // parameter with id 8.
                                            if (action == TV4Interfaces.TTV4Action.LoadFile && (paramToBeCopied.id == 6 && paramToBeCopied.intValue > 255))//HMI Id 6 enthält zusätzlich die scaling_unit
                                            {
                                                int nVierteByte = 0;
                                                // Worked cases: 0x1234 (4660) writes 0x34 and gives
                                                // id 8 the value (0x1234 & ~0xFFF) >> 12 = 1; 0x234
                                                // (564) writes 0x34 and gives id 8 the value (0x234
                                                // & ~0xFF) >> 8 = 2.
                                                if (paramToBeCopied.intValue >= 4096)
                                                {
                                                    nTempWert = System.Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    nVierteByte = ((paramToBeCopied.intValue & ~0xFFF) >> 12);
                                                }
                                                else
                                                {
                                                    nTempWert = System.Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                                    nVierteByte = ((paramToBeCopied.intValue & ~0xFF) >> 8);
                                                }
                                                // If no parameter with id 8 exists, the upper part
                                                // is dropped and only the low byte is written.
                                                IEnumerable<ITreeItem> ScalingUnitParameter = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);//scaling_unit_parameter holen
                                                if (ScalingUnitParameter.Count() > 0)
                                                    ScalingUnitParameter.First().intValue = nVierteByte;
                                            }
                                            // In every other overflow case nTempWert is still 0,
                                            // so the byte at nPos becomes 0.
                                            Regler.aDatentraegerabbild[stEntry.nPos] = nTempWert;
                                        }
                                        break;
                                    case DataType.BitsInByte:
                                        // Bit numbers above 7 lie in the following byte, so both
                                        // bytes are combined low byte first, the selected bit is
                                        // cleared and the value shifted in. Subtype 9 with value 1
                                        // sets 0x02 in byte nPos + 1 and leaves byte nPos
                                        // unchanged.
                                        if (nMin > 7)
                                        {
                                            int nEntry = 0;
                                            nTempWert = Convert.ToByte(paramToBeCopied.intValue);
                                            nEntry = Regler.aDatentraegerabbild[stEntry.nPos];
                                            nEntry += (Regler.aDatentraegerabbild[stEntry.nPos + 1]) << 8;
                                            nEntry &= ~nMax;
                                            // The value is ORed in unmasked, so it has to be 0 or
                                            // 1 to change only the selected bit; a 2 at bit 3
                                            // would also set bit 4.
                                            nEntry |= (nTempWert << nMin);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(nEntry);
                                            Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nEntry >> 8);
                                        }
                                        else
                                        {
                                            // Clearing before ORing lets a 0 remove a previously
                                            // set bit while the other seven bits keep their
                                            // values.
                                            Regler.aDatentraegerabbild[stEntry.nPos] &= (byte)~nMax;
                                            nTempWert = Convert.ToByte(paramToBeCopied.intValue);
                                            Regler.aDatentraegerabbild[stEntry.nPos] |= (byte)(nTempWert << nMin);
                                        }
                                        break;
                                    case DataType.ErrMsgCodeFrom2Reg:
                                        {
                                            int nWert0 = 0, nWert1 = 0;

                                            // Encodes the three states over two bits, as (first
                                            // position, second position maxLen): 2 gives (0,0), 1
                                            // gives (1,1), 0 gives (0,1). Any other value in
                                            // 0..255 leaves both bits 0 and therefore reads back
                                            // as 2.
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                                            {
                                                nWert0 = 0;
                                                nWert1 = 0;
                                            }
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                                            {
                                                nWert0 = 1;
                                                nWert1 = 1;
                                            }
                                            if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                                            {
                                                nWert0 = 0;
                                                nWert1 = 1;
                                            }

                                            // Same two-byte handling as BitsInByte, applied to
                                            // both positions with the same bit number.
                                            if (nMin > 7)
                                            {
                                                int nEntry0 = 0, nEntry1 = 0;

                                                nEntry0 = Regler.aDatentraegerabbild[stEntry.nPos];
                                                nEntry0 += (Regler.aDatentraegerabbild[stEntry.nPos + 1]) << 8;
                                                nEntry1 = Regler.aDatentraegerabbild[maxLen];
                                                nEntry1 += (Regler.aDatentraegerabbild[maxLen + 1]) << 8;
                                                nEntry0 &= ~nMax;
                                                nEntry1 &= ~nMax;
                                                nEntry0 |= nWert0 << nMin;
                                                nEntry1 |= nWert1 << nMin;
                                                Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(nEntry0);
                                                Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nEntry0 >> 8);
                                                Regler.aDatentraegerabbild[maxLen] = (byte)(nEntry1);
                                                Regler.aDatentraegerabbild[maxLen + 1] = (byte)(nEntry1 >> 8);

                                            }
                                            else
                                            {
                                                Regler.aDatentraegerabbild[stEntry.nPos] &= (byte)~nMax;
                                                Regler.aDatentraegerabbild[maxLen] &= (byte)~nMax;
                                                Regler.aDatentraegerabbild[stEntry.nPos] |= (byte)(nWert0 << nMin);
                                                Regler.aDatentraegerabbild[maxLen] |= (byte)(nWert1 << nMin);
                                            }
                                            break;
                                        }
                                    case DataType.ByteWMZ1ModeOrTariff:
                                        // Subtype 1 keeps bit 7 and ORs the value into the low
                                        // bits. Otherwise the low seven bits are kept and the
                                        // value, 0 or 128 as read, is ORed in, so writing 0 clears
                                        // bit 7.
                                        if (nSubTyp == 1)
                                        {
                                            Regler.aDatentraegerabbild[stEntry.nPos] &= 0x80;
                                            Regler.aDatentraegerabbild[stEntry.nPos] |= (System.Convert.ToByte(paramToBeCopied.intValue));
                                        }
                                        else
                                        {
                                            Regler.aDatentraegerabbild[stEntry.nPos] &= 0x7F;
                                            Regler.aDatentraegerabbild[stEntry.nPos] |= (System.Convert.ToByte(paramToBeCopied.intValue));
                                        }
                                        break;
                                    case DataType.Int16Intel:
                                    case DataType.Int16IntelMDBReg:
                                        {
                                            int uitempWert = 0;

                                            // Convert.ToUInt16 throws for negative values or
                                            // values above 65535. GetBytes of the int yields four
                                            // bytes, of which only the low two are copied, low
                                            // byte first.
                                            uitempWert = System.Convert.ToUInt16(paramToBeCopied.intValue);
                                            System.Array.Copy(BitConverter.GetBytes(uitempWert), 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                        }
                                        break;
                                    case DataType.ByteTemp:
                                        {
                                            int nTempval = System.Convert.ToInt16(paramToBeCopied.intValue);
                                            // Inverse of the ByteTemp read: values -30..204 get 30
                                            // added and values below -30 get 285 added, so -40
                                            // becomes 245 and 20 becomes 50. Results outside
                                            // 0..255 make Convert.ToByte throw, and the parameter
                                            // is skipped.
                                            nTempval = nTempval >= -30 && nTempval <= 0xcc ? (nTempval + 30) : (nTempval + 285);

                                            Regler.aDatentraegerabbild[stEntry.nPos] = System.Convert.ToByte(nTempval);
                                        }
                                        break;
                                    case DataType.ByteRoomRef:
                                        {
                                            int uitempWert = 0 ;

                                            // The double is doubled and truncated: 21.5 becomes
                                            // 43, and 21.7 also becomes 43.
                                            uitempWert = (int)(paramToBeCopied.doubleValue * 2);
                                            Regler.aDatentraegerabbild[stEntry.nPos] = System.Convert.ToByte(uitempWert);
                                        }
                                        break;
                                    case DataType.DayOfYear:
                                        {
                                            int uitempWert = 0;

                                            // GetDate turns the day-of-year text into (month << 8)
                                            // + day; copying two bytes puts the day at nPos and
                                            // the month at nPos + 1.
                                            uitempWert = GetDate(paramToBeCopied.Value);
                                            System.Array.Copy(BitConverter.GetBytes(uitempWert), 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                        }
                                        break;
                                    case DataType.Text:
                                        {
                                            // Texts longer than nMin are cut and shorter ones are
                                            // padded with 0 bytes up to nMin, so no earlier
                                            // content survives in the field.
                                            byte[] kopie = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);
                                            for (int zaehler = 0; zaehler < nMin; zaehler++)
                                            {
                                                Regler.aDatentraegerabbild[stEntry.nPos + zaehler] = (zaehler < kopie.Length) ? kopie[zaehler] : (byte)0;
                                            }
                                        }
                                        break;
                                    case DataType.ByteArray:
                                        // The hex string is padded on the right with '0' up to 2 *
                                        // nMin digits and then parsed in pairs. With nMin 3, "A1F"
                                        // becomes A1 F0 00. Extra digits are ignored; non-hex
                                        // digits throw.
                                        int lenOfAsStr = paramToBeCopied.Value.Length;
                                        string pAsStr = paramToBeCopied.Value;
                                        for (int i1 = lenOfAsStr; i1 < nMin * 2; i1++)
                                        {
                                            pAsStr += "0";
                                        }

                                        for (int pos = 0; pos < nMin; ++pos)
                                        {
                                            Regler.aDatentraegerabbild[stEntry.nPos + pos] = Convert.ToByte(pAsStr.Substring(pos * 2, 2), 16);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exep) { Debug.Assert(false, exep.ToString()); }
            }
        }

        //kopiert ALLE geänderten Parameter aus alten Datensätzen ausgehend von a_data(muss!!! aktuellen (Name2023) Header enthalten) in den Binären array des Reglerabbildes
        public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lisOhneSimatic_communicationItem = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lisEditierteAltSDC = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();//enthält alle Altdatensatzparameter, welche in liEditierteWerteLautDatei enthalten sind

            // First pass over the old entries: bit-packed ids are ORed into their bytes, and other
            // ids are written through their SPP entry, looked up here by the communicationItem
            // string. Ids named in liEditierteWerteLautDatei are also collected for a second pass.
            for (int i = 0; i < Olda_data.Count; i++)
            {
                try
                {
                    // The value always comes from the current parameter table, looked up by the
                    // old entry's Id; an Id missing there throws, and that entry is skipped.
                    string strBereinigterParamWert = ((a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)])).Value;
                    string strParamWertUngekuerzt = strBereinigterParamWert;
                    // Numbers are cut to their integer part, except that a fraction containing
                    // ".999" rounds the integer part up: "12.999" becomes "13" and "7.25" becomes
                    // "7". The uncut text is kept for Text and ByteRoomRef.
                    if (strBereinigterParamWert.Contains("."))
                    {
                        if (strBereinigterParamWert.Contains(".999"))
                        {
                            strBereinigterParamWert = (int.Parse(strBereinigterParamWert.Substring(0, strBereinigterParamWert.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strBereinigterParamWert = strBereinigterParamWert.Substring(0, strBereinigterParamWert.IndexOf("."));
                        }
                    }

                    
                    int nIntegerRepraesentationHmiParameter = int.Parse(Olda_data[i].Id);
                    if (!lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
                    {
                        // Ids 301..323 address bits 1..23 counted from byte 4: id 310 gives bit
                        // position 10, byte 4 + 10 / 8 = 5 and bit 10 % 8 = 2. The value is only
                        // ORed in, so it must be 0 or 1, and the byte must have been zeroed
                        // beforehand, as AltesReglerAbbildGenerieren does.
                        if(nIntegerRepraesentationHmiParameter > 300 && nIntegerRepraesentationHmiParameter < 324)
                        {
                            int nBitpos1 = nIntegerRepraesentationHmiParameter - 300;
                            int nBytepos1 = 4 + (nBitpos1/8);
                            int nBitoffsetinbyte1 = (nBitpos1 % 8);
                            Regler.aDatentraegerabbild[nBytepos1] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte1);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 400 && nIntegerRepraesentationHmiParameter < 424)
                        {
                            // The other ranges use the same scheme with other base bytes: 401..423
                            // from byte 7, 2301..2323 from 25, 601..623 from 10, 701..723 from 13,
                            // 801..823 from 16, 901..923 from 19, 1001..1023 from 22, and
                            // 2413..2435 from 323.
                            int nBitpos2 = nIntegerRepraesentationHmiParameter - 400;
                            int nBytepos2 = 7 + (nBitpos2/8);
                            int nBitoffsetinbyte2 = (nBitpos2 % 8);
                            Regler.aDatentraegerabbild[nBytepos2] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte2);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 2300 && nIntegerRepraesentationHmiParameter < 2324)
                        {
                            int nBitpos3 = nIntegerRepraesentationHmiParameter - 2300;
                            int nBytepos3 = 25 + (nBitpos3 / 8);
                            int nBitoffsetinbyte3 = (nBitpos3 % 8);
                            Regler.aDatentraegerabbild[nBytepos3] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte3);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 600 && nIntegerRepraesentationHmiParameter < 624)
                        {
                            int nBitpos4 = nIntegerRepraesentationHmiParameter - 600;
                            int nBytepos4 = 10 + (nBitpos4 / 8);
                            int nBitoffsetinbyte4 = (nBitpos4 % 8);
                            Regler.aDatentraegerabbild[nBytepos4] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte4);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 700 && nIntegerRepraesentationHmiParameter < 724)
                        {
                            int nBitpos5 = nIntegerRepraesentationHmiParameter - 700;
                            int nBytepos5 = 13 + (nBitpos5 / 8);
                            int nBitoffsetinbyte5 = (nBitpos5 % 8);
                            Regler.aDatentraegerabbild[nBytepos5] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte5);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 800 && nIntegerRepraesentationHmiParameter < 824)
                        {
                            int nBitpos6 = nIntegerRepraesentationHmiParameter - 800;
                            int nBytepos6 = 16 + (nBitpos6 / 8);
                            int nBitoffsetinbyte6 = (nBitpos6 % 8);
                            Regler.aDatentraegerabbild[nBytepos6] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte6);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 900 && nIntegerRepraesentationHmiParameter < 924)
                        {
                            int nBitpos7 = nIntegerRepraesentationHmiParameter - 900;
                            int nBytepos7 = 19 + (nBitpos7 / 8);
                            int nBitoffsetinbyte7 = (nBitpos7 % 8);
                            Regler.aDatentraegerabbild[nBytepos7] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte7);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 1000 && nIntegerRepraesentationHmiParameter < 1024)
                        {
                            int nBitpos8 = nIntegerRepraesentationHmiParameter - 1000;
                            int nBytepos8 = 22 + (nBitpos8 / 8);
                            int nBitoffsetinbyte8 = (nBitpos8 % 8);
                            Regler.aDatentraegerabbild[nBytepos8] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte8);
                        }
                        else if (nIntegerRepraesentationHmiParameter > 2412 && nIntegerRepraesentationHmiParameter < 2436)
                        {
                            int nBitpos0 = nIntegerRepraesentationHmiParameter - 2412;
                            int nBytepos0 = 323 + (nBitpos0 / 8);
                            int nBitoffsetinbyte0 = (nBitpos0 % 8);
                            Regler.aDatentraegerabbild[nBytepos0] |= (byte)(int.Parse(strBereinigterParamWert) << nBitoffsetinbyte0);

                        }
                        else
                        {
                            // Edited ids are collected even when their communication item is not a
                            // key of the SPP table, such as the "&Id" references that the second
                            // pass resolves.
                            if (liEditierteWerteLautDatei.Contains(nIntegerRepraesentationHmiParameter.ToString()))//wenn altdatensatz den parameter enthält, welcher auch in der geänderten liste enthalten ist:
                                lisEditierteAltSDC.Add(Olda_data[i]);

                            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                            {
                                string nTemp = Olda_data[i].communicationItem;
                                DB_ENTRY stEntry = dbSPPTabelle[nTemp];

                                // The first pass writes entries that are readable or writable
                                // offline; the second pass writes edited ones only when
                                // bOfflineWrite is set. ByteRoomRef and Text receive the uncut
                                // string, so "21.5" keeps its fraction and text containing dots
                                // stays whole.
                                if (stEntry.bOfflineWrite || stEntry.bOfflineRead)
                                    InsertItemToOldAbbild((DataType)int.Parse(stEntry.strType), ((DataType)int.Parse(stEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(stEntry.strType) == DataType.Text) ? strParamWertUngekuerzt : strBereinigterParamWert, stEntry, Regler, Olda_data[i]);
                            }
                            else lisOhneSimatic_communicationItem.Add(Olda_data[i]);
                        }
                    }
                }
                catch (Exception exep) { Debug.Assert(false, exep.ToString()); }
            }
            //in die liste der geänderten parameter steht auch noch die sdc von flag-var-
            //oder flaginkonsistent drin, welche oben nicht berücksichtigt werden. --> jetzt noch nachziehen
            List<string> flaginkonsistenteVariablengeaendert = new List<string>();
            // Builds "&10", "&11" and so on from lisKonsistenteFlagVar; edited entries whose
            // communicationItem is one of these references are left out of the second pass.
            for(int i = 0; i < lisKonsistenteFlagVar.Count; i++)        
                flaginkonsistenteVariablengeaendert.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));

            // Second pass: edited entries are written again after all first-pass writes, so their
            // values win where they share a position with another entry. An item that is a "&Id"
            // reference writes the edited value at the position of the entry with that Id.
            for (int i = 0; i < lisEditierteAltSDC.Count; i++)
            {
                try
                {
                if(!flaginkonsistenteVariablengeaendert.Contains(lisEditierteAltSDC[i].communicationItem))
                {    
                    // Same value cleaning as in the first pass, repeated because each pass reads
                    // the current table independently.
                    string strBereinigterParamWert = ((a_data[0].database.currentParameterTable.parameters[int.Parse(lisEditierteAltSDC[i].Id)])).Value;
                    string strParamWertUngekuerzt = strBereinigterParamWert;
                    if (strBereinigterParamWert.Contains("."))
                    {
                        if (strBereinigterParamWert.Contains(".999"))
                        {
                            strBereinigterParamWert = (int.Parse(strBereinigterParamWert.Substring(0, strBereinigterParamWert.IndexOf("."))) + 1).ToString();
                        }
                        else
                        {
                            strBereinigterParamWert = strBereinigterParamWert.Substring(0, strBereinigterParamWert.IndexOf("."));
                        }
                    }
                    // A key present in the table but not writable offline is not written in this
                    // pass.
                    if (dbSPPTabelle.ContainsKey(lisEditierteAltSDC[i].communicationItem))
                    {
                        if (dbSPPTabelle[lisEditierteAltSDC[i].communicationItem].bOfflineWrite)
                        {
                            string nTemp = lisEditierteAltSDC[i].communicationItem;
                            DB_ENTRY stEntry = dbSPPTabelle[nTemp];
                            InsertItemToOldAbbild((DataType)int.Parse(stEntry.strType), ((DataType)int.Parse(stEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(stEntry.strType) == DataType.Text) ? strParamWertUngekuerzt : strBereinigterParamWert, stEntry, Regler, lisEditierteAltSDC[i]);
                        }
                    }
                    else
                    {
                        //verweist der communicationItem auf einen anderen Parameter (&Id), dessen communicationItem verwenden
                        string strVerweisId = lisEditierteAltSDC[i].communicationItem.Replace("&", "");
                        // Only the first old entry with the referenced Id is used; if none exists
                        // or its item is not writable offline, nothing is written for this edited
                        // entry.
                        for (int k = 0; k < Olda_data.Count; k++)
                        {
                            if (Olda_data[k].Id == strVerweisId)
                            {
                                string strVerweisCommunicationItem = Olda_data[k].communicationItem;
                                if (dbSPPTabelle.ContainsKey(strVerweisCommunicationItem) && dbSPPTabelle[strVerweisCommunicationItem].bOfflineWrite)
                                {
                                    DB_ENTRY stEntry = dbSPPTabelle[strVerweisCommunicationItem];
                                    InsertItemToOldAbbild((DataType)int.Parse(stEntry.strType), ((DataType)int.Parse(stEntry.strType) == DataType.ByteRoomRef || (DataType)int.Parse(stEntry.strType) == DataType.Text) ? strParamWertUngekuerzt : strBereinigterParamWert, stEntry, Regler, lisEditierteAltSDC[i]);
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
        /// Encodes one text value at the position of stEntry with the same type rules as
        /// ParameterWerteInReglerabbildKopieren, but taking the value from a string.
        /// ErrMsgCodeFrom2Reg and unknown types write nothing, and conversion errors go to the
        /// caller's catch.
        /// </summary>
        private static void InsertItemToOldAbbild( DataType nDatentyp, string strBereinigterParamWert, DB_ENTRY stEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
        {
            byte nTempWert = 0;
            switch (nDatentyp)
            {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                    // A value containing a hex letter is parsed as hexadecimal, any other value as
                    // decimal: "1F" gives 31, but "15" gives 15 and not 21.
                    if (strBereinigterParamWert.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
                    {
                        nTempWert = Convert.ToByte(strBereinigterParamWert, 16);
                        Regler.aDatentraegerabbild[stEntry.nPos] = nTempWert;
                    }
                    else
                    {
                        Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(strBereinigterParamWert);
                    }
                    break;
                case DataType.BitsInByte:
                    {
                        int nMin = 0; int nMax = 0;
                        // The subtype is the bit number and the mask a single bit; subtype 3 gives
                        // nMax 8, and an empty subtype makes int.Parse throw.
                        nMin = int.Parse(stEntry.strSubType);
                        nMax = 1 << nMin;
                        if (nMin > 7)//höherwertige Maske liegt im nächsten Byte
                        {
                            int nEntry = 0;
                            nTempWert = Convert.ToByte(strBereinigterParamWert);
                            nEntry = Regler.aDatentraegerabbild[stEntry.nPos];
                            nEntry += (Regler.aDatentraegerabbild[stEntry.nPos + 1]) << 8;
                            nEntry &= ~nMax;
                            nEntry |= (nTempWert << nMin);
                            Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(nEntry);
                            Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nEntry >> 8);
                        }
                        else
                        {
                            Regler.aDatentraegerabbild[stEntry.nPos] &= (byte)~nMax;
                            nTempWert = Convert.ToByte(strBereinigterParamWert);
                            Regler.aDatentraegerabbild[stEntry.nPos] |= (byte)(nTempWert << nMin);

                        }
                    }
                    break;
                case DataType.ByteWMZ1ModeOrTariff:
                    // The bit range is chosen by the old entry's Id rather than by the subtype:
                    // "832" writes the low seven bits and "856" bit 7; any other Id leaves the
                    // byte as it is.
                    if (Olda_data.Id == "832")
                    {
                        Regler.aDatentraegerabbild[stEntry.nPos] &= 0x80;
                        Regler.aDatentraegerabbild[stEntry.nPos] |= (Convert.ToByte(strBereinigterParamWert));
                    }
                    if (Olda_data.Id == "856")
                    {
                        Regler.aDatentraegerabbild[stEntry.nPos] &= 0x7F;
                        Regler.aDatentraegerabbild[stEntry.nPos] |= (Convert.ToByte(strBereinigterParamWert));
                    }
                    break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg:
                    {
                        int uitempWert = 0;
                        // Convert.ToUInt16 parses the decimal text and throws for negatives,
                        // values above 65535 and non-numeric text.
                        uitempWert = Convert.ToUInt16(strBereinigterParamWert);
                        Array.Copy(BitConverter.GetBytes(uitempWert), 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                    }
                    break;
                case DataType.ByteTemp:
                    {
                        int nTempval = Convert.ToInt16(strBereinigterParamWert);
                        // Same mapping as the ByteTemp write above; 204 is the same bound as 0xcc
                        // there. "-40" becomes 245.
                        nTempval = nTempval >= -30 && nTempval <= 204 ? (nTempval + 30) : (nTempval + 285);
                        Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(nTempval);
                    }
                    break;
                case DataType.ByteRoomRef:
                    {
                        int uitempWert = 0;
                        // Parsed with the invariant culture, so "21.5" becomes 43 whatever the
                        // current culture; this is why the callers pass the uncut text.
                        uitempWert = (int)(Convert.ToDouble(strBereinigterParamWert, System.Globalization.CultureInfo.InvariantCulture) * 2);
                        Regler.aDatentraegerabbild[stEntry.nPos] = Convert.ToByte(uitempWert);
                    }
                    break;
                case DataType.DayOfYear:
                    {
                        int uitempWert = 0;
                        // GetDate reads the text as a day-of-year number: "64" becomes 0x0305 in a
                        // non-leap year, written as day byte 5 followed by month byte 3.
                        uitempWert = GetDate(strBereinigterParamWert);
                        Array.Copy(BitConverter.GetBytes(uitempWert), 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                    }
                    break;
                case DataType.Text:
                    {
                        int nMin = int.Parse(stEntry.strSubType);
                        // nMin bytes are written in any case: the first ones from the ASCII text
                        // and the rest as 0.
                        byte[] kopie = System.Text.Encoding.ASCII.GetBytes(strBereinigterParamWert);
                        for (int zaehler = 0; zaehler < nMin; zaehler++)
                        {
                            Regler.aDatentraegerabbild[stEntry.nPos + zaehler] = (zaehler < kopie.Length) ? kopie[zaehler] : (byte)0;
                        }
                    }
                    break;
                case DataType.ByteArray:
                    int nMin_bs = int.Parse(stEntry.strSubType);
                    int lenOfAsStr = strBereinigterParamWert.Length;
                    string pAsStr = strBereinigterParamWert;
                    // Right-padding with '0' to twice the byte count, then pairwise base-16
                    // parsing, as in the tree-based copy.
                    for (int i1 = lenOfAsStr; i1 < nMin_bs * 2; i1++)
                    {
                        pAsStr += "0";
                    }

                    for (int pos = 0; pos < nMin_bs; ++pos)
                    {
                        Regler.aDatentraegerabbild[stEntry.nPos + pos] = Convert.ToByte(pAsStr.Substring(pos * 2, 2), 16);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Kopieren der geänderten Datenträgerinformationen in das QuarkReglerabbild

        /// <summary>
        /// In diese Funktion wird das Reglerabbild eines Parameters gegeben,
        /// und es werden dann die von der HMI geänderten Werte in das Reglerabbild kopiert
        /// </summary>
        /// <param name="Regler">Das Reglerabbild, welches mit Werten aus dem HMI-Datensatz gefüllt wird</param>
        /// <param name="a_data">Der treeItem, aus welchem der SDCEintrag zurück gelesen wird</param>
        /// 
        public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            // Writes a single item with the per-type rules of
            // ParameterWerteInReglerabbildKopieren, but without the protocol-index gate, the
            // duplicate rules or the Byte overflow handling. A value outside 0..255 throws, is
            // caught at the end, and leaves the byte unchanged.
            int nCommunicationItem = -1;
            int nMin = 0, nMax = 0, nOffset = -1, nMaske = -1, nSubTyp = -1, nDataTyp = -1, maxLen = 99999;

            try
            {
                // Items without a communication item are left alone; a number missing from the
                // table throws and is caught below.
                if (a_data.communicationItem != null)
                {
                    DB_ENTRY stEntry = new DB_ENTRY();
                    stEntry = GetXMLData(a_data, dbSPPTabelle);

                    nCommunicationItem = int.Parse(a_data.communicationItem);

                    DataType nDatentyp = (DataType)int.Parse(stEntry.strType);
                    nMin = 0; nMax = 0; nOffset = -1; nMaske = -1; nSubTyp = -1; nDataTyp = -1; maxLen = 99999;
                    if (stEntry.strSubType != "")
                    {
                        if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                        {
                            nMin = int.Parse(stEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                        {
                            nSubTyp = int.Parse(stEntry.strSubType);
                        }
                        else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                        {
                            nOffset = stEntry.strSubType.IndexOf(',');
                            maxLen = int.Parse(stEntry.strSubType.Substring(nOffset + 1));
                            nMin = int.Parse(stEntry.strSubType.Substring(0, nOffset));
                            nMax = 1 << nMin;
                        }
                        else
                        {
                            nMin = int.Parse(stEntry.strSubType);
                            nMax = 1 << nMin;
                        }
                    }

                    bool bDarfKopiertWerden = true;
                    byte nTempWert = 0;

                    if (bDarfKopiertWerden)
                    {
                        switch (nDatentyp)
                        {
                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                                {
                                    // Convert.ToByte throws before the assignment, so on overflow
                                    // the byte in the image keeps its previous value.
                                    nTempWert = System.Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = nTempWert;
                                }
                                break;
                            case DataType.BitsInByte:
                                // Bit numbers above 7 reach into the next byte; the value is
                                // expected to be 0 or 1, since it is ORed in unmasked.
                                if (nMin > 7)
                                {
                                    int nEntry = 0;
                                    nTempWert = Convert.ToByte(a_data.intValue);
                                    nEntry = Regler.aDatentraegerabbild[stEntry.nPos];
                                    nEntry += (Regler.aDatentraegerabbild[stEntry.nPos + 1]) << 8;
                                    nEntry &= ~nMax;
                                    nEntry |= (nTempWert << nMin);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(nEntry);
                                    Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nEntry >> 8);
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos] &= (byte)~nMax;
                                    nTempWert = Convert.ToByte(a_data.intValue);
                                    Regler.aDatentraegerabbild[stEntry.nPos] |= (byte)(nTempWert << nMin);
                                }
                                break;
                            case DataType.ErrMsgCodeFrom2Reg:
                                {
                                    int nWert0 = 0, nWert1 = 0;

                                    // Same three-state encoding: 2 gives (0,0), 1 gives (1,1), 0
                                    // gives (0,1) at nPos and maxLen.
                                    if (Convert.ToByte(a_data.intValue) == 2)
                                    {
                                        nWert0 = 0;
                                        nWert1 = 0;
                                    }
                                    if (Convert.ToByte(a_data.intValue) == 1)
                                    {
                                        nWert0 = 1;
                                        nWert1 = 1;
                                    }
                                    if (Convert.ToByte(a_data.intValue) == 0)
                                    {
                                        nWert0 = 0;
                                        nWert1 = 1;
                                    }

                                    if (nMin > 7)
                                    {
                                        int nEntry0 = 0, nEntry1 = 0;

                                        nEntry0 = Regler.aDatentraegerabbild[stEntry.nPos];
                                        nEntry0 += (Regler.aDatentraegerabbild[stEntry.nPos + 1]) << 8;
                                        nEntry1 = Regler.aDatentraegerabbild[maxLen];
                                        nEntry1 += (Regler.aDatentraegerabbild[maxLen + 1]) << 8;
                                        nEntry0 &= ~nMax;
                                        nEntry1 &= ~nMax;
                                        nEntry0 |= nWert0 << nMin;
                                        nEntry1 |= nWert1 << nMin;
                                        Regler.aDatentraegerabbild[stEntry.nPos] = (byte)(nEntry0);
                                        Regler.aDatentraegerabbild[stEntry.nPos + 1] = (byte)(nEntry0 >> 8);
                                        Regler.aDatentraegerabbild[maxLen] = (byte)(nEntry1);
                                        Regler.aDatentraegerabbild[maxLen + 1] = (byte)(nEntry1 >> 8);

                                    }
                                    else
                                    {
                                        Regler.aDatentraegerabbild[stEntry.nPos] &= (byte)~nMax;
                                        Regler.aDatentraegerabbild[maxLen] &= (byte)~nMax;
                                        Regler.aDatentraegerabbild[stEntry.nPos] |= (byte)(nWert0 << nMin);
                                        Regler.aDatentraegerabbild[maxLen] |= (byte)(nWert1 << nMin);
                                    }
                                    break;
                                }
                            case DataType.ByteWMZ1ModeOrTariff:
                                // Subtype 1 writes into the low seven bits and keeps bit 7;
                                // otherwise bit 7 is replaced and the low bits are kept.
                                if (nSubTyp == 1)
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos] &= 0x80;
                                    Regler.aDatentraegerabbild[stEntry.nPos] |= (System.Convert.ToByte(a_data.intValue));
                                }
                                else
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos] &= 0x7F;
                                    Regler.aDatentraegerabbild[stEntry.nPos] |= (System.Convert.ToByte(a_data.intValue));
                                }
                                break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:
                                {
                                    int uitempWert = 0;

                                    // Two bytes, low byte first; values outside 0..65535 throw.
                                    uitempWert = System.Convert.ToUInt16(a_data.intValue);
                                    System.Array.Copy(BitConverter.GetBytes(uitempWert), 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                }
                                break;
                            case DataType.ByteTemp:
                                {
                                    int nTempval = System.Convert.ToInt16(a_data.intValue);
                                    // Same offset mapping as in the tree-based copy: 0 becomes 30,
                                    // and -45 becomes 240.
                                    nTempval = nTempval >= -30 && nTempval <= 204 ? (nTempval + 30) : (nTempval + 285);

                                    Regler.aDatentraegerabbild[stEntry.nPos] = System.Convert.ToByte(nTempval);
                                }
                                break;
                            case DataType.ByteRoomRef:
                                {
                                    int uitempWert = 0;

                                    // doubleValue times two, truncated: 19.5 becomes 39.
                                    uitempWert = (int)(a_data.doubleValue * 2);
                                    Regler.aDatentraegerabbild[stEntry.nPos] = System.Convert.ToByte(uitempWert);
                                }
                                break;
                            case DataType.DayOfYear:
                                {
                                    int uitempWert = 0;

                                    // The item's text must be a day-of-year number for GetDate.
                                    uitempWert = GetDate(a_data.Value);
                                    System.Array.Copy(BitConverter.GetBytes(uitempWert), 0, Regler.aDatentraegerabbild, stEntry.nPos, 2);
                                }
                                break;
                            case DataType.Text:
                                {
                                    // Exactly nMin bytes are written: text bytes first, then zero
                                    // padding.
                                    byte[] kopie = System.Text.Encoding.ASCII.GetBytes(a_data.Value);
                                    for (int zaehler = 0; zaehler < nMin; zaehler++)
                                    {
                                        Regler.aDatentraegerabbild[stEntry.nPos + zaehler] = (zaehler < kopie.Length) ? kopie[zaehler] : (byte)0;
                                    }
                                }
                                break;
                            case DataType.ByteArray:
                                int lenOfAsStr = a_data.Value.Length;
                                string pAsStr = a_data.Value;
                                // With nMin 2, "7" becomes "7000" and is written as 0x70, 0x00.
                                for (int i1 = lenOfAsStr; i1 < nMin*2; i1++)
                                {
                                    pAsStr += "0";
                                }

                                for (int pos = 0; pos < nMin; ++pos)
                                {
                                    Regler.aDatentraegerabbild[stEntry.nPos + pos] = Convert.ToByte(pAsStr.Substring(pos*2, 2), 16);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception exep) { Debug.Assert(false, exep.ToString()); }
        }
        #endregion

        #region Hilfsfunktionen

        /// <summary>
        /// Holt den a_data-Inhalt für einen Parameter anhand seines treeItems
        /// 
        /// </summary>
        /// <param name="stTreeItem">Das treeItem für dessen Parameter der a_data-Inhalt zurück gegeben wird</param>
        /// <returns>Der Datensatzeintrag für treeItemPar</returns>
        /// 
        private static DB_ENTRY GetXMLData(ITreeItem stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            DB_ENTRY db_entry = new DB_ENTRY();
            // Convert.ToInt32 of a null string returns 0, so an item without a communication item
            // would look up key 0; the callers check for null first. A missing key throws
            // KeyNotFoundException.
            int nCommunicationItem = System.Convert.ToInt32(stTreeItem.communicationItem);

            return dbSPPTabelle[nCommunicationItem];
        }

        /// <summary>
        /// Funktion welche die Tag- und Monatswerte von HMI-Datensatz zum Reglerabbild kopiert
        /// 
        /// </summary>
        /// <param name="nMonth">der Monat</param>
        /// <param name="nDay">der Tag</param>
        /// <param name="strDatex">der HMI-Datensatzeintrag als String</param>
        /// 0 bei fehlerfreier Funktionsauführung
        /// 
        //Rechnet den aktuellen Monat zu den vorherigen Tagen hinzu
        private static Int32 SetDayOfYear(int nMonth, int nDay, ref String strDatex)
        {
            Int32 nCounter = 1;
            Int32 nSumDay = 0;
            // Adds the lengths of all months before nMonth in the current calendar year, then the
            // day: month 3, day 5 gives 31 + 28 + 5 = 64, or 65 in a leap year. Months 0 and 1 add
            // nothing, and a month above 13 makes DaysInMonth throw.
            while (nCounter < nMonth)
            {
                nSumDay = nSumDay + DateTime.DaysInMonth(DateTime.Now.Year, nCounter);
                nCounter = nCounter + 1;
            }
            nSumDay = nSumDay + nDay;

            strDatex = nSumDay.ToString();
            // Each result is traced; the return value is always 0, and only strDatex carries the
            // day number.
            System.Diagnostics.Trace.WriteLine("SetDayOfYear >> {0} ", strDatex);

            return 0;
        }

        /// <summary>
        /// Funktion welche den Inhalt des HMI-Datensatzes für das Datum konvertiert und das Ergebnis in den Binären part des Reglerabbildes schreibt
        /// </summary>
        /// <param name="strDatum">der Int-Wert aus dem HMI-Datensatz</param>
        /// <returns>2 Byte Wert, mit dem Monat im höherwertigen Byte und dem Tag im niederwertigen Byte</returns>
        /// 
        private static int GetDate(String strDatum)
        {
            int nEins = 1;
            int niMon = 0;
            int nSum = 0;

            int day = Convert.ToInt32(strDatum);
            // Adds month lengths of the current year until the sum reaches the day number. Day 64
            // stops at month 3 with a sum of 90. Day 0 gives month 1, day 0. A number beyond the
            // year's days makes DaysInMonth throw at month 13, and non-numeric text throws
            // FormatException.
            while (true)
            {
                nSum = nSum + DateTime.DaysInMonth(DateTime.Now.Year, nEins);

                if (nSum >= day) break;

                nEins++;
            }
            // Removes the last month again: 90 - 31 = 59, so the day within month 3 is 64 - 59 =
            // 5, and the result is (3 << 8) + 5 = 0x0305.
            nSum = nSum - DateTime.DaysInMonth(DateTime.Now.Year, nEins);
            niMon = day - nSum;

            return (nEins << 8) + niMon;
        }


        #endregion


        #endregion

        #region Generieren des RENVOTIX-Reglerabbildes

        /// <summary>
        /// Erzeugt ein RENVOTIX-Reglerabbild aus dem betreffenden Datensatz
        /// Falls Parameter aus der Parameterdefinitionsdatei anbindungsrelevant (SDC) sind, 
        /// werden sie auch in das Reglerabbild geschrieben
        /// </summary>
        /// <param name="a_data">HMI-Datensatz in a-data-table</param>
        /// <param name="Regler">Reglerabbild Struktur, die in das binäre Reglerabbild im RENVOTIX-Format eingetragen wird</param>
        /// 
        public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            int anz = 0;

            //Alle bekannten Felder auf Zero Setzen
            anz = 0;
            // Every byte starts as 0xFF; only positions written later get other values.
            while (anz < 4096)
            {
                Regler.aDatentraegerabbild[anz] = 0xFF;
                anz++;
            }

            // Bytes 0x04..0x18 and 0x143..0x148 are zeroed because their bits are written one at a
            // time, and bit writes clear only the selected bit; without this, bits no parameter
            // writes would read as 1.
            Regler.aDatentraegerabbild[0x04] = (byte)0x00;//['18'] BITFIELD8
            Regler.aDatentraegerabbild[0x05] = (byte)0x00;//['19'] BITFIELD8
            Regler.aDatentraegerabbild[0x06] = (byte)0x00;//['20'] STATE
            Regler.aDatentraegerabbild[0x07] = (byte)0x00;//['21'] BITFIELD8
            Regler.aDatentraegerabbild[0x08] = (byte)0x00;//['22'] BITFIELD8
            Regler.aDatentraegerabbild[0x09] = (byte)0x00;//['23'] BITFIELD8
            Regler.aDatentraegerabbild[0x0a] = (byte)0x00;//['24'] BITFIELD8
            Regler.aDatentraegerabbild[0x0b] = (byte)0x00;//['25'] BITFIELD8
            Regler.aDatentraegerabbild[0x0c] = (byte)0x00;//['26'] BITFIELD8
            Regler.aDatentraegerabbild[0x0d] = (byte)0x00;//['30'] BITFIELD8
            Regler.aDatentraegerabbild[0x0e] = (byte)0x00;//['31'] BITFIELD8
            Regler.aDatentraegerabbild[0x0f] = (byte)0x00;//['32'] BITFIELD8
            Regler.aDatentraegerabbild[0x10] = (byte)0x00;//['34'] STATE
            Regler.aDatentraegerabbild[0x11] = (byte)0x00;//['36'] STATE
            Regler.aDatentraegerabbild[0x12] = (byte)0x00;//['39'] BITFIELD8
            Regler.aDatentraegerabbild[0x13] = (byte)0x00;//['40'] BITFIELD8
            Regler.aDatentraegerabbild[0x14] = (byte)0x00;//['43'] BITFIELD8
            Regler.aDatentraegerabbild[0x15] = (byte)0x00;//['44'] BITFIELD8
            Regler.aDatentraegerabbild[0x16] = (byte)0x00;//['6'] BITFIELD
            Regler.aDatentraegerabbild[0x17] = (byte)0x00;//['7'] BITFIELD
            Regler.aDatentraegerabbild[0x18] = (byte)0x00;//['8'] BITFIELD

            Regler.aDatentraegerabbild[0x143] = (byte)0x00;//['320'] BITFIELD8
            Regler.aDatentraegerabbild[0x144] = (byte)0x00;//['321'] BITFIELD8
            Regler.aDatentraegerabbild[0x145] = (byte)0x00;//['322'] BITFIELD8
            Regler.aDatentraegerabbild[0x146] = (byte)0x00;//['323'] BITFIELD8
            Regler.aDatentraegerabbild[0x147] = (byte)0x00;//['324'] BITFIELD8
            Regler.aDatentraegerabbild[0x148] = (byte)0x00;//['325'] BITFIELD8

            // nur bei header!
            IXRIRIO.CoreObjects.IBaseSdcTable m_profitable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
            // The database file name comes from DatabaseFilename, or else from DatabaseFile with
            // ".xml" appended; the first protocol table supplies both, and the file is loaded from
            // the parent of ModuleDirectory.
            string sdcDatenbank = m_profitable.getCommunicationParameterValue("DatabaseFilename");
            sdcDatenbank = sdcDatenbank != null ? sdcDatenbank : m_profitable.getCommunicationParameterValue("DatabaseFile") + ".xml";
            string topicValue = m_profitable.getCommunicationParameterValue("Topic");
            XmlDocument doc = new XmlDocument();
            // With no resolver set, the load does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(((a_data[0].database.getAdditionalValue("ModuleDirectory")).ToString() + @"\..\" + sdcDatenbank));
            // Finds the Geraeteliste whose Topic equals the communication parameter "Topic"; the
            // text of its Tabelle child names the element type that holds the device's entries. A
            // missing node makes SelectSingleNode return null and the next access throw, and this
            // method does not catch that.
            XmlElement root = doc.DocumentElement; XmlNode topicTable = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topicValue)).SelectSingleNode("./Tabelle");
            // In that table, the entry with ID 130 supplies the byte position at which parameter
            // 130 is stored.
            int addressModus = int.Parse((root.SelectSingleNode((string.Format("descendant::{0}[ID='130']", topicTable.InnerXml)))).SelectSingleNode("./Position").InnerXml);
            // Parameter 130's intValue is written as two bytes, low byte first, before the general
            // copy; values outside 0..65535 make Convert.ToUInt16 throw.
            System.Array.Copy(BitConverter.GetBytes(Convert.ToUInt16((a_data[0].database.currentParameterTable.parameters[130] as IBaseParameter).intValue)), 0, Regler.aDatentraegerabbild, addressModus, 2);
            // Runs after the 0xFF fill and the zeroing, so bit fields start from 0 and unused
            // positions stay 0xFF; it returns without writing if the protocol index is -1.
            ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
        }

        /// <summary>
        /// Erzeugt ein RENVOTIX-Reglerabbild aus einem alten Datensatz
        /// und kopiert die Parameterwerte des alten Datensatzes hinein
        /// </summary>
        /// <param name="a_data">HMI-Datensatz in a-data-table</param>
        /// <param name="Olda_data">Die Parameter des alten Datensatzes</param>
        /// <param name="liEditierteWerteLautDatei">Die Ids der geänderten Parameter</param>
        /// <param name="Regler">Reglerabbild Struktur, die in das binäre Reglerabbild im RENVOTIX-Format eingetragen wird</param>
        /// 
        public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // Prepares the image for old data sets: there is no XML lookup and no separate write
            // of parameter 130, and the SPP table is keyed by communication item strings.
            int anz = 0;

            //Alle bekannten Felder auf Zero Setzen
            while (anz < 4096)
            {
                Regler.aDatentraegerabbild[anz] = 0xFF;
                anz++;
            }

            // Zeros 0x04..0x1B and 0x143..0x148: the bytes that ReglerAbbildGenerieren clears
            // individually, plus 0x19..0x1B, which hold the packed bits of ids 2301..2323.
            for (anz = 0x04; anz <= 0x1B; anz++)
            {
                Regler.aDatentraegerabbild[anz] = (byte)0x00;
            }

            for (anz = 0x143; anz <= 0x148; anz++)
            {
                Regler.aDatentraegerabbild[anz] = (byte)0x00;
            }

            // Must come after the zeroing, since the bit-packed ids are only ORed into bytes
            // 0x04..0x1B and 0x143..0x145.
            ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
        }
        #endregion
    
        #region Modellanbindung

        

        #region Funktionen

        /// <summary>
        /// Diese Funktion untersucht die Verriegelungen, welche im Reglerabbild enthalten sind
        /// und füllt die Verriegelungsstruktur entsprechend aus
        /// Sie benutzt dazu die Strukturen aus der CVerriegelung.h
        /// Siehe Beschreibung Verriegelungsstruktur
        /// </summary>
        /// <param name="Regler">Das Reglerabbild im RENVOTIX-Format
        /// mit zugehöriger Verriegelungsstruktur</param>
        /// <param name="a_data">Der TreeItem es HMI-Datensatzes</param>
        /// 

        private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
        {
            // ni is a cursor into a_data that every section below advances. The sections read the
            // tree strictly in order (COs, PAs, time programs, manual items, the WMZ block), so
            // the tree layout must match the counts in Regler.stSichtbarkeit exactly.
            int ni = 0;
            int[] vitalAccuracyBits = new int[4];
            int[,] anEintraegeGesetzt = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
            int comId = 0, fbCounter = 0, paCounter = 0, paParamterCounter = 0, fbId = 0;
            //Den Startwert von ni in a_data finden
            while (a_data[ni++].name != "STARTREGLERABBILD")
            { }

            // The post-increment leaves ni on the item after STARTREGLERABBILD; without that
            // marker, the search runs past the end and throws. The search runs before the
            // protocol-index check below.
            Verriegelungen verriegelungen = Regler.stSichtbarkeit;
            // With no current protocol, no flags are changed.
            if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
                return;
          

            //COs durchgehen
            try
            {
                // For each CO: its directory item, then one item whose name is the CO number, then
                // its function blocks.
                for (int anzCOsDurchlaufen = 0; anzCOsDurchlaufen < verriegelungen.nCOAnzahl; anzCOsDurchlaufen++)
                {
                    //CO Struktur holen, Sichtbarkeit aus dem bSichtbarkeits-Feld prüfen
                    //und den Directory-Eintrag im HMI-Datensatz sichtbar / unsichtbar setzen
                    
                    COStruct tempCO = verriegelungen.astCOs[anzCOsDurchlaufen];
                    
                    // Only 1 makes the directory entry visible; any other value clears
                    // FlagVisible.
                    if (tempCO.bSichtbar == 1)
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags | TDirectoryFlags.FlagVisible;
                    else
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags & ~(TDirectoryFlags.FlagVisible);
                    
                    ni++;
                    // The name must parse as a number; it is compared with 9 for the special case
                    // further down.
                    comId = System.Convert.ToInt32(a_data[ni].name);
                    ++ni;
                    
                    //FBs des aktuellen COs durchgehen
                    for (int anzFBsDurchlaufen = 0; anzFBsDurchlaufen < tempCO.nFBAnzahl; anzFBsDurchlaufen++)
                    {
                        //FB Struktur holen, Sichtbarkeit aus dem bSichtbarkeits-Feld prüfen
                        //und den Directory-Eintrag im HMI-Datensatz sichtbar / unsichtbar setzen
                        if (tempCO.bSichtbar == 1)
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                        else
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagVisible);
                        
                        // The FB item gets FlagVisible from its CO and FlagHide from its own flag,
                        // so a visible CO can still hold hidden blocks.
                        FBStruct tempFB = tempCO.astFBs[anzFBsDurchlaufen];
                        if (tempFB.bSichtbar == 1)
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagHide);
                        else
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;
                        
                        // Steps over the FB item and the item that follows it, landing on the
                        // first parameter.
                        ni += 2;

                        // An FB with a parameter count of 0 hides every item up to
                        // FBPARAMETERENDE; the marker itself is not flagged, only stepped over
                        // afterwards.
                        if (tempFB.nFBParameterAnzahl == 0)
                        {
                            // kein Parameter vorhanden
                            while (!(a_data[ni].name == "FBPARAMETERENDE"))// alle Parameter bis einschließlich FBParameterEnde zählen
                            {
                                if (tempCO.bSichtbar == 1)
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                                else
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagVisible);

                                a_data[ni++].parameterFlags |= TParameterFlags.FlagHide;
                            }
                            // Moves past the FBPARAMETERENDE marker to the next FB item.
                            ni++;
                        }
                        else
                        {
                            //FB-Parameter Sichtbarkeit setzen
                            for (int anzParamtersDurchlaufen = 0; anzParamtersDurchlaufen < tempFB.nFBParameterAnzahl; anzParamtersDurchlaufen++)
                            {
                                if (tempCO.bSichtbar == 1)
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                                else
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagVisible);

                                // Each parameter's own flag decides FlagHide while FlagVisible
                                // follows the CO, so a parameter can carry FlagVisible and
                                // FlagHide together.
                                if (tempFB.aFBParameterSichtbar[anzParamtersDurchlaufen] == 1)
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagHide);
                                else
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;

                                ni++;
                            }


                            // FB index 19 of CO 9 with three counted parameters may be followed by
                            // five more items before the marker. Those five are forced hidden, and
                            // after them ni is expected to stand on FBPARAMETERENDE.
                            if (anzFBsDurchlaufen == 19 && tempFB.nFBParameterAnzahl == 3 && comId == 0x9 && a_data[ni].name != "FBPARAMETERENDE")
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;
                                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagVisible);

                                    // Items flagged at the lower limit are reset to their default
                                    // and lose FlagUpperLimit; FlagLowerLimit itself stays set.
                                    if ( (a_data[ni].parameterFlags & TParameterFlags.FlagLowerLimit) != 0)
                                    {
                                        a_data[ni].Value = a_data[ni].defaultValue;
                                        a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagUpperLimit);
                                    }

                                    ni++;
                                }
                            }
                            //FBParamterEnde überspringen
                            ni++;
                        }
                    }
                }
            }
            catch (System.Exception exep)
            {
                throw exep;
            }

            //PAs durchgehen
            try
            {
                // For each PA: its directory item, an item whose name is the PA number, then
                // nParameterAnzahl parameter items.
                for (int anzPAsDurchlaufen = 0; anzPAsDurchlaufen < verriegelungen.nPAAnzahl; anzPAsDurchlaufen++)
                {
                    PAStruct tempPA = verriegelungen.astPAs[anzPAsDurchlaufen];
                    
                    if (tempPA.bSichtbar == 1)
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags | TDirectoryFlags.FlagVisible;
                    else
                        a_data[ni].directoryFlags = a_data[ni].directoryFlags & ~(TDirectoryFlags.FlagVisible);
                    
                    ni++;
                    // PA number 5 keeps its directory entry visible even when its own flag says
                    // hidden.
                    if (System.Convert.ToInt32(a_data[ni].name) == 5)
                    {
                        a_data[ni-1].directoryFlags = a_data[ni-1].directoryFlags | TDirectoryFlags.FlagVisible;
                    }
                    ++ni;

                    for (int i = 0; i < tempPA.nParameterAnzahl; i++)
                    {
                        // A parameter is shown only when both the PA flag and its own flag are 1;
                        // otherwise it gets FlagHide and loses FlagVisible.
                        if ((tempPA.bSichtbar == 1) && (tempPA.aPAParameterSichtbar[i] == 1))
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagHide);
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                        }
                        else
                        {
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagHide;
                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagVisible);

                            //alle Parameter die ausgeblendet werden müssen und einen Range Error haben müssen zurückgesetzt werden!
                            TParameterFlags ParamErrorFlags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
                            // Placeholder items named PAPARAMETERDUMMY have no communication item
                            // and are passed over.
                            if (a_data[ni].name != "PAPARAMETERDUMMY")
                            {
                                int nTemp = int.Parse(a_data[ni].communicationItem);
                                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                                {
                                    // Hidden PA parameters whose item occurs elsewhere with
                                    // another range lose FlagHide again, while FlagVisible stays
                                    // cleared. If they carry a range error, the limit and error
                                    // flags are cleared and the value is reset to its default,
                                    // then clamped into minValue..maxValue: a default of "5" with
                                    // minValue 10 gives 10.
                                    if (nTemp == aDoppelteSDCEintraegeMitAndererRange[j])
                                    {
                                        a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagHide);
                                        if (((a_data[ni].parameterFlags) & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                                        {
                                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~ParamErrorFlags);
                                            a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagRangeError);
                                            a_data[ni].Value = a_data[ni].defaultValue;
                                            if (Double.Parse(a_data[ni].Value) < a_data[ni].minValue)
                                                a_data[ni].doubleValue = a_data[ni].minValue;
                                            else
                                                if (Double.Parse(a_data[ni].Value) > a_data[ni].maxValue)
                                                    a_data[ni].doubleValue = a_data[ni].maxValue;
                                        }
                                    }
                                }
                            }
                        }
                        ni++;
                    }
                }
            }
            catch (System.Exception exep)
            {
                throw exep;
            }
            
            //Zeitprogramme
            
            bool[] abSichtbarkeitZP = new bool[10];

            //Sichtbarkeit der Zeitprogramme für nachfolgende Prüfungen rausschreiben
            for (int i = 0; i < 10; ++i)
            {
                if (verriegelungen.stZPs.aSichtbar[i] == 1)
                    abSichtbarkeitZP[i] = true;
                else
                    abSichtbarkeitZP[i] = false;
            }

            // Each time program is matched to the next item whose runtime type name contains
            // "DirectoryTable", compared case-insensitively, so items of other types between them
            // are skipped.
            for (int i = 0; i < verriegelungen.stZPs.nAnzahlZeitprogramme; ++i )
            {
                while (!(a_data[ni].GetType().ToString().ToUpper().Contains("DirectoryTable".ToUpper()))) ++ni;

                if(abSichtbarkeitZP[i])
                    a_data[ni].directoryFlags = a_data[ni].directoryFlags | TDirectoryFlags.FlagVisible;
                else
                    a_data[ni].directoryFlags = a_data[ni].directoryFlags & ~(TDirectoryFlags.FlagVisible);

                ++ni;
            }

            //Handbetrieb Variablen
            byte[] abSichtbarkeitHand = verriegelungen.stHandbetrieb.aSichtbar;

            while (!(a_data[ni].name == "HANDBETRIEBANFANG")) ++ni;

            // Steps over the HANDBETRIEBANFANG marker; if the marker is missing, the search above
            // runs past the end and throws.
            ++ni;
            // Applies nAnzahlItems - 1 flags: with 5 items, flags 0..3 go to the four items after
            // the marker, and with 0 or 1 no item is touched.
            for (int j = 0; j < (verriegelungen.stHandbetrieb.nAnzahlItems -1); ++j)
            {
                if (abSichtbarkeitHand[j] == 1)
                    a_data[ni].parameterFlags = a_data[ni].parameterFlags | TParameterFlags.FlagVisible;
                else
                    a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagVisible);

                ++ni;
            }

            // The WMZ section is optional: if ANFANGWMZCONVERSION is not found before the end of
            // the list, the method returns without changing anything there.
            if (ni < a_data.Count)
            {
                while (!(a_data[ni].name == "ANFANGWMZCONVERSION"))
                {
                    ni++;
                    if (ni >= a_data.Count)
                    {
                        return;
                    }
                }

                // Offsets after the marker: +1..+4 are four on/off flags, where nonzero means on;
                // +5..+7 are three counts; then come three groups of four items at +8, +12 and
                // +16.
                int nFlagWert = a_data[ni + 1].intValue;
                bool wmz1 = true; if (nFlagWert == 0) { wmz1 = false; }
                nFlagWert = a_data[ni + 2].intValue;
                bool wmz2 = true; if (nFlagWert == 0) { wmz2 = false; }
                nFlagWert = a_data[ni + 3].intValue;
                bool wmz3 = true; if (nFlagWert == 0) { wmz3 = false; }
                nFlagWert = a_data[ni + 4].intValue;
                bool wmz4 = true; if (nFlagWert == 0) { wmz4 = false; }
                int nKopieMenge1 = a_data[ni + 5].intValue;
                int nKopieMenge2 = a_data[ni + 6].intValue;
                int nKopieMenge3 = a_data[ni + 7].intValue;

                // Both groups at +12 and +16 start hidden; the blocks below may copy flags into
                // one of them from the group at +8.
                for (int i = 0; i < 4; i++)
                {
                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags | TParameterFlags.FlagHide;
                    a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                }
                if (wmz1 && wmz4 && nKopieMenge3 == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags | TParameterFlags.FlagHide;
                        a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                        a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags | TParameterFlags.FlagHide;
                        a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                    }
                }
                // With flags 1 and 2 on and the first count at 0, the group at +12 takes the flags
                // of the group at +8, then the groups at +8 and +16 are hidden.
                if (wmz1 && wmz2 && nKopieMenge1 == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        a_data[ni + 12 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags;
                        a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags | TParameterFlags.FlagHide;
                        a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                        a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags | TParameterFlags.FlagHide;
                        a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 12 + 4 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                    }
                }
                // Runs after the block above: if both conditions hold, the group at +8 is already
                // hidden when it is copied, so the group at +16 ends up hidden too.
                if (wmz1 && wmz3 && nKopieMenge2 == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        a_data[ni + 12 + 4 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags;
                        a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags | TParameterFlags.FlagHide;
                        a_data[ni + 8 + i].parameterFlags = a_data[ni + 8 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                        a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags | TParameterFlags.FlagHide;
                        a_data[ni + 12 + i].parameterFlags = a_data[ni + 12 + i].parameterFlags & ~(TParameterFlags.FlagVisible);
                    }                  
                }
            }
        }

        /// <summary>
        /// Prüft anhand communicationItem, ob bei dem Parameter die NOT_VISIBLE_DEFAULT-Flags gesetzt werden müssen
        /// und prüft, ob die NOT_VISIBLE gesetzt sind - falls ja, dann werden RANGE_ERROR und NOT_VISIBLE_DEFAULT gelöscht
        /// </summary>
        /// <param name="a_data">TreeItem vom HMI-Datensatz, mit dem gearbeitet wird</param>
        /// <param name="ni">Der Index im TreeItem</param>
        /// 
        private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)
        {
            // Clears FlagRangeError and FlagUpperLimit on the item at ni when its communication
            // item is 117, 118 or 119 and FlagHide is set. A non-numeric item or an index out of
            // range is caught and ignored, and the list is only changed through its items.
            try
            {
                int nCommunicationItem = int.Parse(a_data[ni].communicationItem);
                TParameterFlags FBparamFlags = TParameterFlags.FlagRangeError | TParameterFlags.FlagUpperLimit;
                for (int i = 0; i < aSDCEintraegeFBParameterOhneRangeError.Length; i++)
                {
                    if ((nCommunicationItem == aSDCEintraegeFBParameterOhneRangeError[i]) && (((a_data[ni].parameterFlags & TParameterFlags.FlagHide )) == TParameterFlags.FlagHide))
                    {
                        a_data[ni].parameterFlags = a_data[ni].parameterFlags & (~FBparamFlags);
                        a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~(TParameterFlags.FlagRangeError);
                    }
                }
            }
            catch (System.Exception)
            {
            } 
        }
        #endregion


        #endregion
    }
}
