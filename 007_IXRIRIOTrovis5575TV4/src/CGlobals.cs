/*
 * Shared settings for a controller configuration tool: index tables that map heating circuits,
 * curve corners and terminal inputs to array slots, bit flags for pending actions and data
 * elements, and process-wide values such as user level and special flags. Nearly every member is a
 * public static field and not a constant, so any code can reassign it at run time. Initializers
 * that copy another field read it once, in textual order, and never follow later changes. The
 * nested configuration record sizes its byte table from the level and data counts declared further
 * down.
 */
using System;

namespace IXRIRIO.Trovis5575_TV4
{
    public static class CGlobals
    {
        public static Double DEL = 15;
        /// <summary>
        /// Computed once during static initialization as floating-point division, so 15 / 60 gives
        /// 0.25 and not 0. Reassigning DEL later leaves FRAC at its old value.
        /// </summary>
        public static Double FRAC = CGlobals.DEL / 60;

        public static String STR_PARAMETER_NOTUSED = "0:0";

        public static Int32 MAX_DAYSOFF = 20;
        public static Int32 MAX_HOL_RANGE = 10;
        public static Int32 VALUE_EMPTY = 400;

        //Datenhaltung für Anlagen-Download
        public class tagKONFIGURATION
        {
            public Int16 anlagen_nummer;
            public Int16 anlagen_nummer_intern;
            /// <summary>
            /// Only the outer array, with CONFIG_EBENEN rows, is created here. Each row stays null
            /// until the constructor fills it.
            /// </summary>
            public Byte[][] info = new Byte[CGlobals.CONFIG_EBENEN][];
            public Int16 optimierart;
            public Int16 anlagen_nummer_vorherige;

            /// <summary>
            /// Gives every row CONFIG_DATA bytes, so 9 rows of 3 make 27 bytes with the current
            /// values. Without this loop, indexing info[i][j] would throw.
            /// </summary>
            public tagKONFIGURATION()
            {
                for (Int32 i = 0; i < CGlobals.CONFIG_EBENEN; i++)
                {
                    info[i] = new Byte[CGlobals.CONFIG_DATA];
                }
            }
        }

        /// <summary>
        /// Read each time a configuration record is built, so changing these counts affects only
        /// records created afterwards.
        /// </summary>
        public static Int32 CONFIG_EBENEN = 9;
        public static Int32 CONFIG_DATA = 3;

        /// <summary>
        /// Data counts per parameter group. Groups 3, 7 and 8 have no entry here.
        /// </summary>
        public static Int32 PARAM_1_DATA = 6;
        public static Int32 PARAM_2_DATA = 5;
        public static Int32 PARAM_4_DATA = 2;
        public static Int32 PARAM_5_DATA = 1;
        public static Int32 PARAM_6_DATA = 2;
        public static Int32 PARAM_9_DATA = 2;


        //////////////////////Indizes der Heizkurvendefinitionsecken://////////////////
        public static Int32 CO3 = 7;
        /// <summary>
        /// The corner indices run downward from CO3 = 7 to CO8 = 0, with CO9 at 8. COS and CO8
        /// share index 0.
        /// </summary>
        public static Int32 CO1 = 6;
        public static Int32 CO2 = 5;
        public static Int32 CO4 = 4;
        public static Int32 CO5 = 3;
        public static Int32 CO6 = 2;
        public static Int32 CO7 = 1;
        public static Int32 CO8 = 0;
        public static Int32 COS = 0;
        public static Int32 CO9 = 8;

        /// <summary>
        /// Each Fnn holds its own number, so F17 is 17.
        /// </summary>
        public static Int32 F00 = 0;
        public static Int32 F01 = 1;
        public static Int32 F02 = 2;
        public static Int32 F03 = 3;
        public static Int32 F04 = 4;
        public static Int32 F05 = 5;
        public static Int32 F06 = 6;
        public static Int32 F07 = 7;
        public static Int32 F08 = 8;
        public static Int32 F09 = 9;

        public static Int32 F10 = 10;
        public static Int32 F11 = 11;
        public static Int32 F12 = 12;
        public static Int32 F13 = 13;
        public static Int32 F14 = 14;
        public static Int32 F15 = 15;
        public static Int32 F16 = 16;
        public static Int32 F17 = 17;
        public static Int32 F18 = 18;
        public static Int32 F19 = 19;

        public static Int32 F20 = 20;
        public static Int32 F21 = 21;
        public static Int32 F22 = 22;
        public static Int32 F23 = 23;
        public static Int32 F24 = 24;

        //Indizes der Heizanlagen

        public static Int32 HK1 = 0;
        public static Int32 PTK = 1;
        public static Int32 HK2 = 2;
        public static Int32 NHK = 3;
        public static Int32 TWK = 4;
        public static Int32 ZP = 5;
        public static Int32 HK3 = 6;
        public static Int32 NHK3 = 7;
        /// <summary>
        /// The last two entries are combined circuits, taking slots 8 and 9 after the eight single
        /// ones.
        /// </summary>
        public static Int32 HK1ZP = 8;      //HK1+ZP
        public static Int32 PTKZP = 9;     //PTK+ZP

        public static Int32 ADUINDEX_KLEMME1 = 0;
        public static Int32 ADUINDEX_KLEMME2 = 1;
        public static Int32 ADUINDEX_KLEMME3 = 2;
        public static Int32 ADUINDEX_KLEMME4 = 3;
        public static Int32 ADUINDEX_KLEMME5 = 4;
        public static Int32 ADUINDEX_KLEMME6 = 5;
        /// <summary>
        /// Terminal order and slot order differ. Terminals 7 and 14 take slots 15 and 16, and the
        /// others fill 0 to 14 in order, so terminal 8 lands in slot 6.
        /// </summary>
        public static Int32 ADUINDEX_KLEMME7 = 15;
        public static Int32 ADUINDEX_KLEMME8 = 6;
        public static Int32 ADUINDEX_KLEMME9 = 7;
        public static Int32 ADUINDEX_KLEMME10 = 8;
        public static Int32 ADUINDEX_KLEMME11 = 9;
        public static Int32 ADUINDEX_KLEMME12 = 10;
        public static Int32 ADUINDEX_KLEMME13 = 11;
        public static Int32 ADUINDEX_KLEMME14 = 16;
        public static Int32 ADUINDEX_KLEMME15 = 12;
        public static Int32 ADUINDEX_KLEMME16 = 13;
        public static Int32 ADUINDEX_KLEMME17 = 14;

        /// <summary>
        /// Fifteen is the count of slots 0 to 14. The controller temperature slot (15) equals
        /// terminal 7's slot, and DS1 (16) equals terminal 14's slot.
        /// </summary>
        public static Int32 ANZAHL_ADUMESSWERTE = 15;
        public static Int32 ADUINDEX_REGLERTEMP = 15;
        public static Int32 ADUINDEX_DS1 = 16;
        public static Int32 ADUINDEX_DS2 = 17;
        public static Int32 ADUINDEX_DS3 = 18;


        /// <summary>
        /// Each alias copies a terminal index once at startup. Changing an ADUINDEX field
        /// afterwards does not move the alias.
        /// </summary>
        public static Int32 AUSSEN_HK1_INDEX = CGlobals.ADUINDEX_KLEMME1;
        public static Int32 AUSSEN_HK2_INDEX = CGlobals.ADUINDEX_KLEMME2;
        public static Int32 RAUM_HK2_INDEX = CGlobals.ADUINDEX_KLEMME6;
        public static Int32 SF1_INDEX = CGlobals.ADUINDEX_KLEMME3;
        public static Int32 SF2_INDEX = CGlobals.ADUINDEX_KLEMME4;
        /// <summary>
        /// SF3 resolves to terminal 17, which is slot 14.
        /// </summary>
        public static Int32 SF3_INDEX = CGlobals.ADUINDEX_KLEMME17;
        public static Int32 RUECKLAUF_HK1_INDEX = CGlobals.ADUINDEX_KLEMME12;
        public static Int32 RUECKLAUF_HK2_INDEX = CGlobals.ADUINDEX_KLEMME13;
        public static Int32 VORLAUF_HK1_INDEX = CGlobals.ADUINDEX_KLEMME8;
        public static Int32 VORLAUF_HK2_INDEX = CGlobals.ADUINDEX_KLEMME9;
        public static Int32 VORLAUF3_INDEX = CGlobals.ADUINDEX_KLEMME10;
        /// <summary>
        /// This copy depends on VORLAUF3_INDEX being declared above it. Declared below, it would
        /// read the default 0.
        /// </summary>
        public static Int32 VORLAUF_HK3_INDEX = CGlobals.VORLAUF3_INDEX;
        public static Int32 RAUM_HK1_INDEX = CGlobals.ADUINDEX_KLEMME5;
        public static Int32 FERNGEBER_HK1_INDEX = CGlobals.ADUINDEX_KLEMME15;
        public static Int32 FERNGEBER_HK2_INDEX = CGlobals.ADUINDEX_KLEMME16;
        /// <summary>
        /// Chains through SF3_INDEX, so it also resolves to slot 14 and shares that slot with SF3.
        /// </summary>
        public static Int32 FERNGEBER_HK3_INDEX = CGlobals.SF3_INDEX;
        public static Int32 VORLAUF4_INDEX = CGlobals.ADUINDEX_KLEMME11;
        public static Int32 RAUM_HK3_INDEX = CGlobals.ADUINDEX_KLEMME7;
        public static Int32 RUECKLAUF_HK3_INDEX = CGlobals.ADUINDEX_KLEMME14;

        //Indizes für aktuell anstehende Aktionen
        public static Int32 ACT_NONE = 0;      //Keine Aktion
        /// <summary>
        /// Apart from ACT_NONE, each action is a distinct power of two, so actions can be combined
        /// with bitwise OR and tested with AND. For example, USB read plus module read gives 2 | 4
        /// = 6.
        /// </summary>
        public static Int32 ACT_RESV1 = 1;      //Reserv1
        public static Int32 ACT_DEV_READ = 2;     //Lesen vom Regelgerät per USB
        public static Int32 ACT_MM_READ = 4;      //Lesen aus Mess-Modul
        public static Int32 ACT_RESV2 = 8;      //Reserv2
        public static Int32 ACT_RESV3 = 16;     //Reserv3
        public static Int32 ACT_DEV_WRITE = 32;     //Schreiben zum Regelgerät per USB
        public static Int32 ACT_MM_WRITE = 64;     //Schreiben in Mess-Modul

        //Tarifumschaltung:
        public static Int32 g_intTarifUmSchaltung_200 = 0;

        //Außentemperaturadaption (externe Kurvendatei):
        public static Int32 g_intExtKurzAdap_200 = 0;

        //Start-/Stopzeit:
        public static Int32 g_intStartZeit_200 = 0;
        public static Int32 g_intStopZeit_200 = 0;

        //Sonderflags:
        public static Int32 g_intSonderFlags_200 = 0;
        /// <summary>
        /// Unlike the other settings, this one starts with all eight low bits set (255) rather than
        /// 0.
        /// </summary>
        public static Int32 g_intSonderFlags2_200 = 255;

        //Grenzwert Leistung (HK)
        public static Int32 g_intLeistungGrenzWertHk_200 = 0;

        //Grenzwert Durchfluss (HK)
        public static Int32 g_intDurchflussGrenzWertHk_200 = 0;

        //Variable für Benutzerpasswortabfrage.
        //Zu Beginn ist der Anwender
        //als Benutzer 0 angemeldet.
        public static Int32 g_iUserLevel = 0;

        //Zustandsbits der Datenaustauschelemente (CDataManager.AddString): schreibgeschützt,
        //individuell eingestellt
        public static Int32 READONLY = 16;
        /// <summary>
        /// Each of these is a single bit (16 = 1 &lt;&lt; 4, 1024 = 1 &lt;&lt; 10), so they can be
        /// combined in one state value.
        /// </summary>
        public static Int32 PRIVATE = 1024;

        //Bereichsgrenzen (untere und obere), die nach einer Verriegelungsberechnung begrenzt werden
        public static Int32 NormalReadOnlyFlags = 16388;

        //Zustandsbits beim Eintragen eines Rohwerts (CDataManager.AddString): geändert setzen;
        //entfernt wird nichts (INSERT) oder die Markierung geändert (REPLACE); Schritt zum
        //nächsten Element
        public static Int32 RAW_DATASIZE = 2;
        /// <summary>
        /// These two are const, so their values are compiled into the code that uses them. Any
        /// change takes effect there only after that code is rebuilt.
        /// </summary>
        public static class ADDSTRINGFLAGS
        {
            public const Int32 INSERT = 0;
            public const Int32 REPLACE = 2;
        }
        public static Int32 MOVEITERATOR_NEXT = 1;

        //Rohwerte als Hex-Text: Zeichen eines Bytes und Basis der Umwandlung
        public static Int32 VALUE_WIDTH = 2;
        /// <summary>
        /// Two hex characters per byte cover 0 to 255. For example, the byte 255 is written as "FF"
        /// in base 16.
        /// </summary>
        public static Int32 BASE_HEX = 16;

        //Tage eines Jahres (Tag des Jahres)
        public static Int32 MIN_DAYYEAR = 1;
        /// <summary>
        /// An upper bound of 366 leaves room for the leap day.
        /// </summary>
        public static Int32 MAX_DAYYEAR = 366;

        //Bits der Sonderflags
        public static Int32 SPECIALFLAGS_BIT0 = 1;
        /// <summary>
        /// The names give the bit position, and the values are 1 &lt;&lt; 0, 1 &lt;&lt; 1 and 1
        /// &lt;&lt; 5.
        /// </summary>
        public static Int32 SPECIALFLAGS_BIT1 = 2;
        public static Int32 SPECIALFLAGS_BIT5 = 32;

        //Ab dieser Modulversion werden Parameterdateien mit den mitgelieferten alten Tabellen
        //(OldKTSPP422.xml, Old422.xml) konsistent bearbeitet
        public static Int32 ModulversionToBeEditedConsistentlyFromNow = 422;

        //Variable für Erkennung, ob gerade nach einem Upload der
        //Inhalt der Konfigseiten neu angezeigt wird.
        public static Boolean g_bUpdatingAfterUploading = false;
    }
}
