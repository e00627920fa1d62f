/*
 * Converts parameter values between a flat list of tree items and a fixed 4096-byte controller
 * image, and applies the image's nested visibility structure to the same list. On import,
 * ReglerdatenImportieren first decodes each parameter's bytes using the position, type and subtype
 * of its DB_ENTRY, found by communication item number. VerriegelungenAuslesen then walks the list
 * in a fixed order of marker names and counts to set visible and hide flags. On export,
 * ReglerAbbildGenerieren and AltesReglerAbbildGenerieren fill the image with 0xFF, zero bytes 4 to
 * 24 and 323 to 328, and encode every parameter back; the second works from a list of older
 * entries and a string-keyed table. DefaultWerteAuslesen repeats the decoding into a dictionary of
 * default texts, and most loops catch errors per item so one bad entry leaves the rest intact.
 */
using concrete = IXRIRIO.CoreObjects.ITreeItem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Trovis5573_1_TV4;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.RENVOTIXAnbindung_200
{
   /// <summary>
   /// All members are static and the class keeps no per-call state. The tables below are shared by
   /// every caller. The structs are passed by value, but their arrays are references, so writes
   /// through Regler.aDatentraegerabbild reach the caller's buffer.
   /// </summary>
   public static class RENVOTIXAnbindung
   {
      /// <summary>
      /// Numbers are kept as strings because they are compared with string ids and communication
      /// items. ParameterWerteInAltesReglerabbildKopieren turns each into "&amp;10", "&amp;11" and
      /// so on, and does not write deferred entries whose communication item equals one of these.
      /// The list is public and mutable, so changes affect later calls.
      /// </summary>
      public static List<string> lisKonsistenteFlagVar = new List<string>() { "10", "11", "12", "100", "101", "111", "131", "132" };
      /// <summary>
      /// Old entries whose Id is in this list are skipped completely in the first pass of
      /// ParameterWerteInAltesReglerabbildKopieren. They neither set flag bits nor reach the
      /// deferred second pass.
      /// </summary>
      public static List<string> lisInKonsistenteFlagVar = new List<string>() { "9", "13", "15", "16", "17" };

       //SDC-Einträge welche im Parameterset doppelt vorkommen und zu anderen Range gehören (z.B. ID 5, SDC 22->3, 23->1, 24->5, 28->3, 29->1, 39->3 oder 40->5)
       // (Die SDC-Nummern welche zu keinen Parameter-IDs gehören sind in diesem Array nicht enthalten)
       static int[] aDoppelteSDCEintraegeMitAndererRange = new int[] { 5,9, 10, 22, 23, 24, 28, 29, 39, 40 }; 
       //SDC-Einträge welche im Parameterset doppelt vorkommen und zu der gleichen Range gehören (z.B. ID 3042) und ungleich der Zustand bzw. Wert sind 
       // (Die SDC-Nummern welche zu keinen Parameter-IDs gehören sind in diesem Array nicht enthalten)
       static int[] aDoppelteSDCEintraegeOhneAndererRange = new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101 };

       /// <summary>
       /// Maps a nibble 0 to 15 to its uppercase hex digit. The ByteArray decoders index it with
       /// the high and low four bits of each byte, so 0x1A becomes "1A".
       /// </summary>
       readonly static char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

      #region StructPackSize

      //zu den Ausnahmeparametern ohne Rangeerror gehörende SDC-Einträge (= 3099, 3100, 3101)
      static int[] aSDCEintraegeFBParameterOhneRangeError =  { 117, 118, 119};   //sonderlocken für 3099,3100,3101

       /// <summary>
       /// Pack = 1 with sequential layout puts the fields back to back when marshalled: a 1-byte
       /// flag, a 4-byte count and 60 flag bytes, 65 bytes in all. The same packing holds for every
       /// struct below, so their sizes add up exactly inside Reglerabbild.
       /// </summary>
       [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct PAStruct
      {
         /// <summary>
         /// VerriegelungenAuslesen treats only the value 1 as visible; any other value, not just 0,
         /// counts as not visible.
         /// </summary>
         public byte bSichtbar;                        //Sichtbare PARAMETER Blöcke auf "1", nicht sichtbare PARAMETER Blöcke auf "0"
         /// <summary>
         /// Number of entries of aPAParameterSichtbar that VerriegelungenAuslesen reads, and also
         /// the number of list items it advances over. A count above 60 makes it index past the
         /// array and throw.
         /// </summary>
         public int nParameterAnzahl;                    //Anzahl <Kanalabhängig> Blöcke
         /// <summary>
         /// SizeConst must match the length allocated in the constructor so the marshalled struct
         /// has a fixed size.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10 * 6)]//60
         public byte[] aPAParameterSichtbar;                //{0,1} for true or false

         /// <summary>
         /// Only calls that pass at least one argument reach this constructor. new PAStruct() with
         /// no arguments gives the struct default and leaves aPAParameterSichtbar null. The second
         /// argument is a byte widened into the int field.
         /// </summary>
         public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
         {
            bSichtbar = bSichtbarPar;
            nParameterAnzahl = nParameterAnzahlPar;
            // A fresh array is all zeros, so every parameter of the block starts as not visible.
            aPAParameterSichtbar = new byte[10 * 6];
         }
      }

      /// <summary>
      /// Packed size 1 + 4 + 30 = 35 bytes; 24 of these sit inside each COStruct.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct FBStruct
      {
         /// <summary>
         /// Read with the same rule as the other flags: 1 clears FlagHide on the function block
         /// item, and any other value sets it.
         /// </summary>
         public byte bSichtbar;                        //Sichtbare FUNKTIONAL BAUSTEIN Blöcke auf "1", nicht sichtbare FUNKTIONAL BAUSTEIN Blöcke auf "0"
         /// <summary>
         /// Number of entries of aFBParameterSichtbar used. A count of 0 selects a different path
         /// in VerriegelungenAuslesen that hides every item up to the FBPARAMETERENDE marker
         /// instead of counting.
         /// </summary>
         public int nFBParameterAnzahl;                  //Anzahl Blöcke
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
         public byte[] aFBParameterSichtbar;                    //{0,1} for rue or false
         
         /// <summary>
         /// Allocates the 30-byte flag array. As with PAStruct, the no-argument form skips this
         /// constructor and leaves the array null.
         /// </summary>
         public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
         {
            bSichtbar = bSichtbarPar;
            nFBParameterAnzahl = nFBParameterAnzahlPar;
            aFBParameterSichtbar = new byte[30];
         }
      }

      /// <summary>
      /// Packed size 1 + 4 + 24 × 35 = 845 bytes for each controller program.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct COStruct
      {
         public byte bSichtbar;                        //Sichtbare REGLERPROGRAMM Blöcke auf "1", nicht sichtbare REGLERPROGRAMM Blöcke auf "0"
         /// <summary>
         /// Count of leading entries of astFBs that VerriegelungenAuslesen visits; the remaining
         /// entries keep their zeroed defaults.
         /// </summary>
         public int nFBAnzahl;                        //Anzahl Blöcke
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
         public FBStruct[] astFBs;                    //Funktionalbaustein struct, in einem Regelprogramm bis zu 24 Funktionalbausteine

         /// <summary>
         /// Builds all 24 nested FBStruct values through their constructor, so each one has a
         /// non-null flag array before it is marshalled or read.
         /// </summary>
         public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)

         {
            bSichtbar = bSichtbarPar;
            nFBAnzahl = nFBAnzahlPar;
            astFBs = new FBStruct[24];
            for (int i = 0; i < 24; i++)
            {
               // The explicit assignment is needed because the default elements of a struct array
               // carry null arrays.
               astFBs[i] = new FBStruct(0, 0);
            }
         }
      }

      /// <summary>
      /// Packed size 4 + 10 = 14 bytes. The count comes first, and this struct has no leading
      /// visibility byte.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct ZeitprogrammeStruct
      {
         /// <summary>
         /// Number of directory items that VerriegelungenAuslesen visits after the parameter
         /// blocks, each taking one flag from aSichtbar. A count above 10 reads past the array.
         /// </summary>
         public int nAnzahlZeitprogramme;                    //Anzahl Zeitprogramme
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
         public byte[] aSichtbar;                        //{0,1} for rue or false
         
        /// <summary>
        /// Allocates the 10 visibility bytes, all zero and therefore not visible.
        /// </summary>
        public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
        {
            nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
            aSichtbar = new byte[10];
        }
      }

      /// <summary>
      /// Packed size 4 + 50 = 54 bytes.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct HandbetriebStruct
      {
         /// <summary>
         /// Number of list items after the HANDBETRIEBANFANG marker whose FlagVisible is set from
         /// aSichtbar, one byte per item.
         /// </summary>
         public int nAnzahlItems;                      //Anzahl Items Handbetrieb
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
         public byte[] aSichtbar;                 //{0,1} for rue or false

         /// <summary>
         /// Allocates the 50 visibility bytes; the argument only fills nAnzahlItems.
         /// </summary>
         public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
         {
            nAnzahlItems = nAnzahlHandbetriebItems;
            aSichtbar = new byte[50];
         }
      }

      /// <summary>
      /// Packed size 4 + 10 × 845 + 4 + 10 × 65 + 14 + 54 = 9176 bytes. VerriegelungenAuslesen
      /// reads it in field order: programs, then parameter blocks, then time programs, then manual
      /// items. That order must match the order of sections in the item list.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct Verriegelungen
      {
         /// <summary>
         /// Only the first nCOAnzahl entries of astCOs are visited; the count must not exceed 10.
         /// </summary>
         public int nCOAnzahl;                          //Anzahl von REGLERPROGRAMM
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
         public COStruct[] astCOs;                    //Regelprogrammstruct, in der Anlage bis zu 10 COs

         /// <summary>
         /// Only the first nPAAnzahl entries of astPAs are visited; the count must not exceed 10.
         /// </summary>
         public int nPAAnzahl;                    //Anzahl von Parametern
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
         public PAStruct[] astPAs;                    //Parameterstruct, in der Anlage bis zu 10 PAs
         
         public ZeitprogrammeStruct stZPs;
         public HandbetriebStruct stHandbetrieb;

        /// <summary>
        /// Fills both fixed arrays element by element so that every nested array exists. The counts
        /// passed in are stored without any check against the array lengths.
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

      /// <summary>
      /// Packed size 4096 + 9176 = 13272 bytes: the raw data image followed by the visibility
      /// structure.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct Reglerabbild
      {
         /// <summary>
         /// Every DB_ENTRY.nPos, every flag byte position and the range 323 to 328 index into this
         /// array. A position at or past 4096 throws IndexOutOfRangeException, which the per-item
         /// catches turn into a skipped item.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
         public byte[] aDatentraegerabbild;           //E-Grunddaten (Datenträger)

         /// <summary>
         /// Only VerriegelungenAuslesen reads this field; none of the export methods write it.
         /// </summary>
         public Verriegelungen stSichtbarkeit;

         /// <summary>
         /// The byte argument only selects this constructor over the struct default; its value is
         /// ignored.
         /// </summary>
         public Reglerabbild(byte dummy)
         {
            aDatentraegerabbild = new byte[4096];
            stSichtbarkeit = new Verriegelungen(0, 0);
         }
      }
      #endregion

      #region MemoryImport

      /// <summary>
      /// Decodes values first, then sets visibility flags from stSichtbarkeit; both steps return at
      /// once when no protocol is selected. Errors in the value pass are swallowed per item, while
      /// errors in the flag pass reach the caller.
      /// </summary>
      public static void ReglerdatenImportieren(IList<concrete> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
      {
         ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
         VerriegelungenAuslesen(a_data, Regler);

      }

      #endregion

      #region MemoryExport


         /// <summary>
         /// Always starts from a blank image, so nothing from earlier Regler content survives.
         /// a_data must be non-empty, because its first item supplies the database, the SDC table
         /// and parameter 130. Failures in the XML lookup here are not caught and reach the caller,
         /// unlike errors in the per-parameter copy that follows.
         /// </summary>
         public static void ReglerAbbildGenerieren(IList<concrete> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
      {
         int i = 0;
         // **** Datenträgerabbild löschen **********************
         for (i = 0; i < 4096; ++i)
         {
            // 0xFF is the blank value for every byte that no parameter writes.
            Regler.aDatentraegerabbild[i] = 0xFF;
         }

         // Bytes 4 to 24, and 323 to 328 below, start at 0 instead of 0xFF. The flag-bit branches
         // of ParameterWerteInAltesReglerabbildKopieren only OR bits into bytes 4 to 24 and 323 to
         // 325. Those bytes must be cleared first, or every flag would read as set.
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

         // Uhr (4 Bytes)
         Regler.aDatentraegerabbild[323] = 0x00;
         Regler.aDatentraegerabbild[324] = 0x00;
         Regler.aDatentraegerabbild[325] = 0x00;
         Regler.aDatentraegerabbild[326] = 0x00;

         // Flankenzaehler (2 Bytes)
         Regler.aDatentraegerabbild[327] = 0x00;
         Regler.aDatentraegerabbild[328] = 0x00;

         // Only the first SDC protocol table of the current main table is used. Its communication
         // parameters name the XML file and the topic.
         IXRIRIO.CoreObjects.IBaseSdcTable l_pcSDCTable = a_data[0].database.currentMainTable.sdcProtcolTables[0];
         String l_strDatabaseFilename = l_pcSDCTable.getCommunicationParameterValue("DatabaseFilename");
         // Because + binds tighter than ??, ".xml" is appended only to the fallback. A
         // DatabaseFilename of "a.xml" is used as given, while a missing one with DatabaseFile "b"
         // gives "b.xml".
         l_strDatabaseFilename = l_strDatabaseFilename ?? l_pcSDCTable.getCommunicationParameterValue("DatabaseFile") + ".xml";
         String l_strTopic = l_pcSDCTable.getCommunicationParameterValue("Topic");

         XmlDocument l_xmlConfigFile = new XmlDocument();
         // With no resolver, external DTDs and entities referenced by the file are not fetched
         // during Load.
         l_xmlConfigFile.XmlResolver = null;
         // The file is looked up in the parent of the module directory. A missing file throws from
         // Load and aborts the export.
         l_xmlConfigFile.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + l_strDatabaseFilename);

         XmlElement l_xmlRoot = l_xmlConfigFile.DocumentElement;

         // Finds the first Geraeteliste whose Topic child equals the topic, then its Tabelle
         // child. If either is absent, SelectSingleNode returns null and the chained call throws
         // NullReferenceException. The topic text is placed between single quotes as it is.
         XmlNode l_xmlSPPNode = l_xmlRoot.SelectSingleNode(String.Format("descendant::Geraeteliste[Topic='{0}']", l_strTopic)).SelectSingleNode("./Tabelle");
         // The inner XML of Tabelle is used as an element name in a second query. That query finds
         // the entry with ID 130 and parses its Position text as a decimal byte offset into the
         // image.
         Int32 nSPPAddress = int.Parse(l_xmlRoot.SelectSingleNode(String.Format("descendant::{0}[ID='130']", l_xmlSPPNode.InnerXml)).SelectSingleNode("./Position").InnerXml);

         // Parameter 130 is written as an unsigned 16-bit value; Convert.ToUInt16 throws
         // OverflowException outside 0 to 65535. BitConverter uses the machine byte order, so on
         // little-endian hosts the value 300 puts 0x2C at nSPPAddress and 0x01 after it.
         Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(((concrete)a_data[0].database.currentParameterTable.parameters[130]).intValue)),
                     0, Regler.aDatentraegerabbild, nSPPAddress, 2);

         // Runs after the fixed writes above, so any parameter whose DB_ENTRY points at those
         // bytes overwrites them.
         ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);

      }

      /// <summary>
      /// Produces the same blank image as ReglerAbbildGenerieren but skips the XML lookup and the
      /// parameter 130 write. Values come from the current parameter table, matched through the Ids
      /// of Olda_data. Positions come from a table keyed by communication item text.
      /// </summary>
      public static void AltesReglerAbbildGenerieren(IList<concrete> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data,
         List<String> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<String, DB_ENTRY> dbSPPTabelle)
      {
         int i = 0;
         // **** Datenträgerabbild löschen **********************
         for (i = 0; i < 4096; ++i)
         {
            Regler.aDatentraegerabbild[i] = 0xFF;
         }

         // The same bytes 4 to 24 and 323 to 328 are cleared as in ReglerAbbildGenerieren, because
         // the flag-bit branches of the copy below OR into them without clearing.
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

         // Uhr (4 Bytes)
         Regler.aDatentraegerabbild[323] = 0x00;
         Regler.aDatentraegerabbild[324] = 0x00;
         Regler.aDatentraegerabbild[325] = 0x00;
         Regler.aDatentraegerabbild[326] = 0x00;

         // Flankenzaehler (2 Bytes)
         Regler.aDatentraegerabbild[327] = 0x00;
         Regler.aDatentraegerabbild[328] = 0x00;

         // A bad single entry is caught and skipped inside the copy; the remaining entries are
         // still written.
         ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
      }
      #endregion

      #region ParameterValues

       /// <summary>
       /// Fills the Value text of each parameter from the image. The SDC number comes from the
       /// item's communication item or, in Convert mode, from the convertParameters map for items
       /// without one. DB_ENTRY then gives position, type and subtype, and the switch decodes the
       /// bytes. Items of unknown type, items with no SDC number and items whose decoding fails
       /// keep their old Value.
       /// </summary>
       public static void ParameterWerteAuslesen(IList<concrete> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
      {
         int nSDCnumber = -1;
         // The cast to CBaseDatabase sits outside the loop's try, so a database of another type
         // throws to the caller.
         var l_database = (CBaseDatabase)a_data[0].database;
         Dictionary<int, string> convertEngineering = null;

         // With no protocol selected, the method returns at once and no value changes.
         if (l_database.currentMainTable.sdcCurrentProtocolIndex == -1) { return; }
         System.Collections.Generic.IDictionary<int, IXRIRIO.CoreObjects.IBaseParameter> parameters = l_database.versionTableInternal.currentParameterTable.parameters;
         // The map is taken from the application domain only in Convert mode and only when the
         // parameter table exists. Otherwise convertEngineering stays null and only communication
         // items count.
         var mode = ((IOperatingMode)l_database.getAdditionalValue("OperatingMode")).getAction();

		 // check if it is  configuration changing from standard to engineering
         if (parameters != null && mode == TTV4Action.Convert)
         { convertEngineering = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>; }

         for (int i = 0; i < a_data.Count; i++)
         {
             // Any exception for one item skips that item, and the loop goes on. Examples are a
             // missing key in dbSPPTabelle, a bad number or a position past the image.
             try
             {
                 if (a_data[i] is IXRIRIO.CoreObjects.IBaseParameter)
                 {
                     int id = (a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id;
                     // Convert.ToInt32 parses the communication item text, and non-numeric text
                     // throws and skips the item. nSDCnumber is reassigned for every parameter, so
                     // no value carries over from the previous item.
                     nSDCnumber = ((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem != null) ? Convert.ToInt32((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem) : -1;

                     // if engineering configuration do not have SDC item, try to find converted one
                     if (nSDCnumber == -1 && convertEngineering != null && convertEngineering.ContainsKey(id) &&
                         convertEngineering[id] != null)
                     {                 
                         // The map is keyed by parameter id and gives the SDC number as text. It
                         // is consulted only when the item has no communication item of its own.
                         nSDCnumber = Convert.ToInt32(convertEngineering[id]); 
                     }

                     // if we can find one, then get value from memory

                     if (nSDCnumber != -1 || a_data[i].communicationItem != null)
                     {

                         DB_ENTRY db_entry;
                         // A known number goes through the Utility.GetXMLData helper of another
                         // namespace. Otherwise the local GetXMLData parses the communication item
                         // again.
                         if (nSDCnumber != -1) { db_entry = Trovis5578_2_TV4.Utility.GetXMLData(nSDCnumber, dbSPPTabelle); }
                         else { db_entry = GetXMLData(a_data[i], dbSPPTabelle); }

                         // strType holds the enum value as decimal text; non-numeric text throws
                         // and skips the item.
                         DataType nDatentyp = (DataType)Int32.Parse(db_entry.strType);
                         int nStringLaenge = 0;
                         int nBitMask = 0;
                         int nOtherBytePos = 0;
                         int nByte = 0;
                         int nBit = 0;
                         double dWert = 0;
                         // 99999 lies past the 4096-byte image, so an ErrMsgCodeFrom2Reg entry
                         // without a subtype throws on the read below and is skipped.
                         int lNotSet = 99999;

                         // The subtype means something different for each type. It is a byte
                         // length for Text and ByteArray, a part selector for
                         // ByteWMZ1ModeOrTariff, "bit,position" for ErrMsgCodeFrom2Reg, and a bit
                         // index for every other type. An empty subtype leaves length, bit and
                         // mask at 0.
                         if (db_entry.strSubType != "")
                         {
                             if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                             {
                                 nStringLaenge = Int32.Parse(db_entry.strSubType);
                             }
                             else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                             {
                                 nOtherBytePos = Int32.Parse(db_entry.strSubType);
                             }
                             else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                             {
                                 // nBit only holds the comma index here. For subtype "3,200" the
                                 // bit is 3, the mask is 0x08 and the second word is read at
                                 // position 200.
                                 nBit = db_entry.strSubType.IndexOf(',');
                                 lNotSet = Int32.Parse(db_entry.strSubType.Substring(nBit + 1));
                                 nByte = Int32.Parse(db_entry.strSubType.Substring(0, nBit));
                                 nBitMask = 1 << nByte;
                             }
                             else
                             {
                                 // Bit indexes up to 15 are valid because the reads below take a
                                 // 16-bit word. Index 10 gives mask 0x400, which is bit 2 of the
                                 // byte after nPos.
                                 nByte = Int32.Parse(db_entry.strSubType);
                                 nBitMask = 1 << nByte;
                             }

                         } //substype != ""

                         int inSet = 0;
                         int nMonat, nTag;
                         string strDatum;
                         System.Text.StringBuilder l_sHex;

                         switch (nDatentyp)
                         {

                            case DataType.Byte:
                            case DataType.ByteNoOffset:
                               // The raw byte becomes decimal text from 0 to 255; Byte and
                               // ByteNoOffset decode the same way.
                               a_data[i].Value = (Regler.aDatentraegerabbild[db_entry.nPos]).ToString();
                               break;

                            case DataType.BitsInByte:
                               // Reads two bytes, so bit indexes 8 to 15 reach the next byte, then
                               // masks out one bit. With bytes 0x00 0x04 at nPos and bit 10, the
                               // result is 1. Because two bytes are read, nPos must be at most
                               // 4094 even for low bits.
                               inSet = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nByte;
                               a_data[i].Value = (inSet).ToString();
                               break;

                            // Produces a three-state value. If the flag bit in the word at lNotSet
                            // is 0, the result is 2. Otherwise the bit at nPos gives 0 or 1. The
                            // same bit index and mask apply to both words.
                            case DataType.ErrMsgCodeFrom2Reg:
                               inSet = 0;
                               int lValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nByte;
                               if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, lNotSet) & nBitMask) >> nByte) == 0)
                                   inSet = 2;
                               else inSet = lValue;
                               a_data[i].Value = (inSet).ToString();
                               break;

                            case DataType.ByteWMZ1ModeOrTariff:
                               // Selector 1 yields the low seven bits, 0 to 127. Any other
                               // selector yields bit 7 in place, so the result is 0 or 128, not 0
                               // or 1. A byte of 0xC5 gives 69 with selector 1 and 128 otherwise.
                               if (nOtherBytePos == 1)
                               {
                                   a_data[i].Value = (Regler.aDatentraegerabbild[db_entry.nPos] & (0xFF ^ 0x80)).ToString();
                               }
                               else
                               {
                                   a_data[i].Value = (Regler.aDatentraegerabbild[db_entry.nPos] & 0x80).ToString();
                               }
                               break;
                            case DataType.Int16Intel:
                            case DataType.Int16IntelMDBReg:

                               // An unsigned 16-bit value in host byte order, 0 to 65535. On
                               // little-endian hosts, bytes 0xE8 0x03 give 1000.
                               int iWert = BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_entry.nPos);
                               a_data[i].Value = (iWert).ToString();

                               break;
                            case DataType.ByteTemp:

                               int iClockWert = Regler.aDatentraegerabbild[db_entry.nPos];
                               // Bytes 0 to 234 map to -30 to 204, and bytes 235 to 255 map to -50
                               // to -30. So 20 gives -10 and 250 gives -35. Both 0 and 255 decode
                               // to -30.
                               iWert = (0 <= iClockWert && iClockWert <= 234)?iClockWert - 30:iClockWert - 256 - 29;

                               a_data[i].Value = (iWert).ToString();
                               break;
                         case DataType.ByteRoomRef:
                               // The byte counts half steps, so 45 gives 22.5. ToString uses the
                               // current culture, so the decimal separator may be a comma.
                               dWert = Regler.aDatentraegerabbild[db_entry.nPos] / 2.0;
                               a_data[i].Value = (dWert).ToString();
                               break;
                            case DataType.DayOfYear:
                               // The high byte is the month and the low byte the day. SetDayOfYear
                               // turns them into a day number for the current year. 0x030A gives
                               // month 3, day 10, which is day 69, or 70 in a leap year.
                               iWert = BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos);
                               strDatum = "";
                               nMonat = (iWert >> 8) & 0xff;
                               nTag = iWert & 0x0ff;
                               SetDayOfYear(nMonat, nTag, ref strDatum);
                               a_data[i].Value = (strDatum).ToString();
                               break;
                            case DataType.Text:
                               // Reads exactly nStringLaenge bytes as ASCII and strips NUL
                               // characters at both ends. Bytes above 0x7F decode as '?', and a
                               // zero length gives an empty string.
                               String strEingabe = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_entry.nPos, nStringLaenge).Trim('\0');
                               a_data[i].Value = (strEingabe).ToString();
                               break;
                            case DataType.ByteArray:
                               // Each byte becomes two uppercase hex digits, so the text is twice
                               // nStringLaenge long: bytes 0x1A 0x05 give "1A05".
                               l_sHex = new System.Text.StringBuilder(nStringLaenge * 2);
                               for (int j = 0; j < nStringLaenge; j++)
                               {
                                  byte l_byte = Regler.aDatentraegerabbild[j + db_entry.nPos];
                                  l_sHex.Append(HEX_TABLE[l_byte >> 4]);
                                  l_sHex.Append(HEX_TABLE[l_byte & 0xF]);
                               }
                               a_data[i].Value = l_sHex.ToString(); ;
                               break;
                            // Unknown types leave Value untouched.
                            default:
                               break;

                         } // switch
                     }// if nSDCnumber != -1 || a_data[i].communicationItem != null)
                 }
             }

             catch (Exception )
             {
             }
         } //for
      }

      /// <summary>
      /// Encodes every parameter with a communication item into the image, the reverse of
      /// ParameterWerteAuslesen. Two extra rules cover SDC numbers that several parameters share.
      /// For numbers in aDoppelteSDCEintraegeMitAndererRange, the first flagged occurrence is held
      /// back and a later one is written. For numbers in either duplicate list, the value may come
      /// from another parameter with the same item. Later items overwrite earlier ones at the same
      /// position.
      /// </summary>
      public static void ParameterWerteInReglerabbildKopieren(IList<concrete> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
      {
         // Starts as the current item and may be replaced by another item with the same
         // communication item before encoding. Every case of the switch reads from it, not from
         // a_data[i].
         IBaseParameter paramToBeCopied;
         // Row j belongs to entry j of aDoppelteSDCEintraegeMitAndererRange. Column 0 becomes 1
         // once a first occurrence is seen, and column 1 holds that occurrence's index in a_data.
         // The array is local, so each call starts with nothing seen.
         int[,] aDoppelteSDCEintraegeMitAndererRangeContainer = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

          
         // Read before the protocol check; only the overflow handling for parameter 6 uses it.
         TTV4Action mode = ((IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"))).getAction();

         // With no protocol selected, nothing is written.
         if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) { return; }

         for (int i = 0; i < a_data.Count; i++)
         {
             try
             { 
            // Only parameters with a communication item are encoded; directories and items without
            // one are skipped.
            if (a_data[i] is IXRIRIO.CoreObjects.IBaseParameter && ((IXRIRIO.CoreObjects.IBaseParameter)a_data[i]).communicationItem != null)
            {
                   DB_ENTRY db_entry = new DB_ENTRY();
                   // A missing key throws KeyNotFoundException, and the catch at the end of the
                   // loop skips the item.
                   db_entry = GetXMLData(a_data[i], dbSPPTabelle);
                   int nSDCnummer = Int32.Parse(((IXRIRIO.CoreObjects.IBaseParameter)a_data[i]).communicationItem);

                   // get datatype 
                   DataType nDatentyp = (DataType)Int32.Parse(db_entry.strType);

                   int nStringLaenge = 0;
                   int nByte = 0;
                   int nBitMask = 0;
                   int nWord = 0;
                   int nBit = 0;
                   // Uses the same placeholder as the reader. Without a subtype, the
                   // ErrMsgCodeFrom2Reg write indexes past the image and the item is skipped.
                   int lNotSetPos = 99999;

                   // Parsed the same way as in ParameterWerteAuslesen; nWord plays the part of the
                   // selector used there.
                   if (db_entry.strSubType != "")
                   {
                       if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                       {
                           nStringLaenge = Int32.Parse(db_entry.strSubType);
                       }
                       else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                       {
                           nWord = Int32.Parse(db_entry.strSubType);
                       }
                       else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                       {
                           nBit = db_entry.strSubType.IndexOf(',');
                           lNotSetPos = int.Parse(db_entry.strSubType.Substring(nBit + 1));
                           nByte = Int32.Parse(db_entry.strSubType.Substring(0, nBit));
                           nBitMask = 1 << nByte;
                       }
                       else
                       {
                           nByte = Int32.Parse(db_entry.strSubType);
                           nBitMask = 1 << nByte;
                       }
                   }


                   bool bCopied = true;

                   paramToBeCopied = (IBaseParameter)a_data[i];

                   // Duplicate handling applies only to items with FlagHide or FlagVisible set;
                   // other items are written directly.
                   if ((paramToBeCopied.parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagHide) == IXRIRIO.CoreObjects.TParameterFlags.FlagHide ||
                        (paramToBeCopied.parameterFlags & IXRIRIO.CoreObjects.TParameterFlags.FlagVisible) == IXRIRIO.CoreObjects.TParameterFlags.FlagVisible)
                   {
                       for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                       {
                           // The first flagged item with one of these SDC numbers is not written,
                           // and its index is stored. Every later one is written. If a later one
                           // differs from the first and still holds its default, it takes the
                           // first one's value. Example: SDC 22 at index 5 with value 3, and at
                           // index 40 with default and value 1. Index 5 is skipped, and index 40
                           // becomes 3 and is written.
                           if (nSDCnummer == aDoppelteSDCEintraegeMitAndererRange[j])
                           {
                               bCopied = false;
                               if (aDoppelteSDCEintraegeMitAndererRangeContainer[j, 0] == 0)
                               {
                                   aDoppelteSDCEintraegeMitAndererRangeContainer[j, 0] = 1;
                                   aDoppelteSDCEintraegeMitAndererRangeContainer[j, 1] = i;
                               }
                               else
                               {
                                   bCopied = true;

                                   // Both conditions are required: a later item whose value
                                   // differs from its own default keeps that value.
                                   if (a_data[i].intValue != a_data[aDoppelteSDCEintraegeMitAndererRangeContainer[j, 1]].intValue &&
                                       a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                                   {
                                       a_data[i].intValue = a_data[aDoppelteSDCEintraegeMitAndererRangeContainer[j, 1]].intValue;
                                   }
                               }
                           }
                       }
                   }

                   //wenn alle weiteren Kriterien wie „Verriegelung“ bzw. „Vorhanden“ keinen Ausschluss der Übertragung erfordern, wird der Wert in die entsprechende Stelle im Reglerabbild
                   //mit dem SDC-Eintrag, dem BIT- bzw. BYTE-Offset kopiert. Nicht in allen Sets enthaltene Parameter mit gleichem SDC-Eintrag: „identische“ Werte, default unverändert.

                   // copy data into memory
                   byte nBitValue = 0;
                   if (bCopied)
                    {                                                     

                       // For SDC numbers in either duplicate list, all parameters sharing this
                       // communication item are gathered. If there are several and some hold a
                       // different Value, the first of those with any flag other than FlagHide set
                       // becomes the source of the written value.
                       if (aDoppelteSDCEintraegeMitAndererRange.Contains(nSDCnummer) || aDoppelteSDCEintraegeOhneAndererRange.Contains(nSDCnummer))
                       {
                           IEnumerable<concrete> a_dataAsEnumerable = a_data.Where( c => c is IXRIRIO.CoreObjects.IBaseParameter && ((IXRIRIO.CoreObjects.IBaseParameter)c).communicationItem == paramToBeCopied.communicationItem);
                           if (a_dataAsEnumerable.Count() > 1)
                           {
                               IEnumerable<concrete> linq = a_dataAsEnumerable.Where(x => ((IXRIRIO.CoreObjects.IBaseParameter)x).Value != paramToBeCopied.Value);

                               if (linq.Count() > 0)
                               {
                                   IEnumerable<concrete> foundedITreeItems = linq.Where(s => 
                                                                    (((int)s.parameterFlags & 
                                                                             ~(int)IXRIRIO.CoreObjects.TParameterFlags.FlagHide) != 0));
                                   int iCount = foundedITreeItems.Count();

                                   // First throws when no item matches, and the empty catch then
                                   // keeps paramToBeCopied unchanged.
                                   try
                                   {
                                       paramToBeCopied = (IBaseParameter)foundedITreeItems.First();
                                   }

                                   catch {}
                              
                               }
                           }
                       }

                       switch (nDatentyp)
                       {
                           case DataType.Byte:
                           case DataType.ByteNoOffset:

                               try
                               {

                                   // Convert.ToByte throws OverflowException for values below 0 or
                                   // above 255; the handler below deals with it.
                                   nBitValue = Convert.ToByte(paramToBeCopied.intValue);
                                   Regler.aDatentraegerabbild[db_entry.nPos] = nBitValue;
                               }

                               catch (OverflowException)
                               {
                                   // An oversized value is split only in LoadFile mode and only
                                   // for parameter 6. The low byte goes into the image and the
                                   // high part into parameter 8. So 564 (0x234) writes 0x34 and
                                   // sets parameter 8 to 2, and 5000 (0x1388) writes 0x88 and sets
                                   // it to 1.
                                   if (mode == TTV4Action.LoadFile && paramToBeCopied.id == 6)
                                   {
                                     if (paramToBeCopied.intValue> 0xFF)
                                     {
                                       Int32 l_nValue = 0;
                                       if (paramToBeCopied.intValue >= 4096)
                                       {
                                          // For values of 4096 and above the high part starts at
                                          // bit 12 instead of bit 8.
                                          nBitValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                          l_nValue = (paramToBeCopied.intValue & ~0xFFF) >> 12;
                                       } else
                                       {
                                          nBitValue = Convert.ToByte(paramToBeCopied.intValue & 0xFF);
                                          l_nValue = (paramToBeCopied.intValue & ~0xFF) >> 8;
                                       }
                                       // Searches the whole list for parameter 8; if none exists,
                                       // the high part is dropped.
                                       var q = a_data.Where(c => c is IXRIRIO.CoreObjects.IBaseParameter && (c as IXRIRIO.CoreObjects.IBaseParameter).id == 8);
                                       if (q.Count() > 0) { q.First().intValue = l_nValue; }
                                     }
                                   }
                                   // In every other overflow case nBitValue is still 0, so 0 is
                                   // written at the position.
                                   Regler.aDatentraegerabbild[db_entry.nPos] = nBitValue;
                               }
                               break;

                           case DataType.BitsInByte:
                               // Bit indexes above 7 need a read-modify-write on two bytes, low
                               // byte first. Only the target bit is cleared before the OR, so a
                               // value of 1 sets it and larger values also set the bits above it.
                               if (nByte > 7)
                               {   //16bit manipulation
                                   int m = 0;
                                   nBitValue = Convert.ToByte(paramToBeCopied.intValue);
                                   m = Regler.aDatentraegerabbild[db_entry.nPos];
                                   m += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;

                                   m &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                                   m |= nBitValue << nByte;   // schreibe bits aSDCItem.nByte, STRING.

                                   Regler.aDatentraegerabbild[db_entry.nPos] = (byte)m;
                                   Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(m >> 8);
                               }
                               else
                               {   //8bit
                                   // Clears the target bit, then ORs in the value shifted to it;
                                   // values above 255 throw and skip the item.
                                   Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask);
                                   nBitValue = Convert.ToByte(paramToBeCopied.intValue);
                                   Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (nBitValue << nByte));
                               }
                               break;

                           case DataType.ErrMsgCodeFrom2Reg:

                               int iBitValue = 0;
                               int iNotSetBit = 0;

                               // Maps the three-state value back to two bits. 2 clears both, 1
                               // sets the value and flag bits, and 0 sets only the flag bit. Any
                               // other value up to 255 leaves both at 0, like 2, and values above
                               // 255 throw.
                               if (Convert.ToByte(paramToBeCopied.intValue) == 2)
                               {
                                   iBitValue = 0;
                                   iNotSetBit = 0; //not set
                               }

                               if (Convert.ToByte(paramToBeCopied.intValue) == 1)
                               {
                                   iBitValue = 1; //Wert[1]
                                   iNotSetBit = 1; //set
                               }

                               if (Convert.ToByte(paramToBeCopied.intValue) == 0)
                               { 
                                   iBitValue = 0; //Wert[0]
                                   iNotSetBit = 1; //set                                           
                               }

                               // The same bit index and mask serve both the value word at nPos and
                               // the flag word at lNotSetPos.
                               if (nByte > 7)
                               {   //16bit manipulation
                                   int m = 0;
                                   m = Regler.aDatentraegerabbild[db_entry.nPos];
                                   m += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;

                                   //unset bit
                                   int n = 0;
                                   n = Regler.aDatentraegerabbild[lNotSetPos];

                                   n += Regler.aDatentraegerabbild[lNotSetPos + 1] << 8;

                                   m &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                                   n &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                                   m |= iBitValue << nByte;   // schreibe bits aSDCItem.nByte, STRING.
                                   n |= iNotSetBit << nByte;   // schreibe bits aSDCItem.nByte, STRING.

                                   Regler.aDatentraegerabbild[db_entry.nPos] = (byte)m;
                                   Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(m >> 8);
                                   Regler.aDatentraegerabbild[lNotSetPos] = (byte)n;
                                   Regler.aDatentraegerabbild[lNotSetPos + 1] = (byte)(n >> 8);
                               }
                               else
                               {   //8bit
                                   Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask);
                                   Regler.aDatentraegerabbild[lNotSetPos] = (byte)(Regler.aDatentraegerabbild[lNotSetPos] & ~nBitMask);
                                   Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (iBitValue << nByte));

                                   Regler.aDatentraegerabbild[lNotSetPos] = (byte)(Regler.aDatentraegerabbild[lNotSetPos] | (iNotSetBit << nByte));
                               }
                               break;

                           // Pairs with the reader. Selector 1 keeps bit 7 and ORs the value into
                           // the low bits. Any other selector keeps bits 0 to 6 and ORs the value
                           // in, so 128 sets bit 7 and 0 leaves it clear.
                           case DataType.ByteWMZ1ModeOrTariff:

                               // Bit 0-6  unveränderbar
                               if (nWord == 1)
                               {
                                   Regler.aDatentraegerabbild[db_entry.nPos] &= 0x80;
                                   Regler.aDatentraegerabbild[db_entry.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
                               }
                               // Bit 7 unveränderbar
                               else
                               {
                                   Regler.aDatentraegerabbild[db_entry.nPos] &= 0x7F;
                                   Regler.aDatentraegerabbild[db_entry.nPos] |= Convert.ToByte(paramToBeCopied.intValue);
                               }
                               break;
                           case DataType.Int16Intel:
                           case DataType.Int16IntelMDBReg:

                               // Convert.ToUInt16 throws outside 0 to 65535 and skips the item.
                               // GetBytes of an int gives four bytes and only the first two are
                               // copied, which on little-endian hosts are the low 16 bits: 1000
                               // writes 0xE8 0x03.
                               int nWert = Convert.ToUInt16(paramToBeCopied.intValue);

                               Array.Copy(BitConverter.GetBytes(nWert),
                                           0, Regler.aDatentraegerabbild, db_entry.nPos, 2);

                               break;
                           case DataType.ByteTemp:

                               int iWert = Convert.ToInt16(paramToBeCopied.intValue);
                               // Inverts the reader's mapping: -30 to 204 become 0 to 234, and -50
                               // to -31 become 235 to 254. Values of 205 and above give more than
                               // 255, so Convert.ToByte throws and the item is skipped.
                               nWert = (-30 <= iWert && iWert <= 204)?iWert + 30:iWert + 285;

                               Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nWert);
                               break;
                           case DataType.ByteRoomRef:
                               // Doubles the value and truncates toward zero, so 22.7 gives 45,
                               // which reads back as 22.5. Results above 255 or below 0 throw.
                               int a = (int)(((double)paramToBeCopied.doubleValue) * 2);
                               Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(a);
                               break;
                            case DataType.DayOfYear:
                                // GetDate turns the day number text into month × 256 + day for the
                                // current year. Day 69 becomes 778 (0x030A) in a non-leap year.
                                // Two bytes are copied, as for Int16Intel.
                                nWert = GetDate(paramToBeCopied.Value);

                                Array.Copy(BitConverter.GetBytes(nWert),
                                           0, Regler.aDatentraegerabbild, db_entry.nPos, 2);
                            break;
                            case DataType.Text:
                               // ASCII encoding turns characters outside it into '?'. The field is
                               // filled to exactly nStringLaenge bytes: shorter text is padded
                               // with 0 and longer text is cut.
                               byte[] sEingabe = System.Text.Encoding.ASCII.GetBytes(paramToBeCopied.Value);

                               for (int k = 0; k < nStringLaenge; k++)
                               {
                                  Regler.aDatentraegerabbild[db_entry.nPos + k] = (k < sEingabe.Length) ? sEingabe[k] : (byte)0;
                               }
                               break;

                            case DataType.ByteArray:
                               // The hex text is padded on the right with '0' to two digits per
                               // byte, then parsed in pairs. With length 3, "1A5" becomes "1A5000"
                               // and writes 0x1A 0x50 0x00. Digits beyond the length are ignored,
                               // and a non-hex pair throws after the earlier bytes are already
                               // written.
                               int iValueLen = paramToBeCopied.Value.Length;
                               string strValWithTrailingNull = paramToBeCopied.Value;

                               for (int j = iValueLen; j < nStringLaenge * 2; j++)
                               {
                                  strValWithTrailingNull = strValWithTrailingNull + '0';
                               }

                               for (int j = 0; j < nStringLaenge; j++)
                               {
                                  Regler.aDatentraegerabbild[db_entry.nPos + j] = 
                                                   Convert.ToByte(strValWithTrailingNull.Substring(j * 2, 2), 16) ;
                               }
                               break;
                           default:
                               break;
                       }
                   }
            }// if type
           }
           catch (Exception)
           {
           }

         } // for



      }

      /// <summary>
      /// Handles the older entries in two passes. The first pass writes every entry directly. Ids
      /// in fixed numeric ranges set single flag bits in bytes 4 to 24, 250 to 252 and 323 to 325.
      /// The rest go through InsertItemToOldAbbild when dbSPPTabelle has their communication item
      /// with an offline read or write flag. Entries whose Id is listed in
      /// liEditierteWerteLautDatei are also collected and written again in the second pass.
      /// </summary>
      public static void ParameterWerteInAltesReglerabbildKopieren(IList<concrete> a_data, List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> Olda_data,
         List<String> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<String, DB_ENTRY> dbSPPTabelle)
      {
         // in erster schleife alle spp items ins Regleraabild kopieren
         // zweite schleife für restlichen stoff

         List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lOldaData = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
         // Holds entries listed in liEditierteWerteLautDatei, which are processed again after all
         // direct writes, so their later writes overwrite shared positions.
         List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lNotEditedData = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

         for (int i = 0; i < Olda_data.Count; i++)
         {
             try
             { 
                // The value always comes from the current parameter table by the entry's Id, not
                // from the entry itself. A missing or non-numeric Id throws and skips the entry.
                string strEingabe = a_data[0].database.currentParameterTable.parameters[Int32.Parse(Olda_data[i].Id)].Value;
                string strRoh = strEingabe;
                // A decimal text is reduced to an integer text: any text containing ".999" rounds
                // up, and any other fraction is cut. So "12.999" gives "13" and "12.5" gives "12",
                // while strRoh keeps the original for types that need the fraction.
                if (strEingabe.Contains("."))
                {
                    if (strEingabe.Contains(".999"))
                    {
                        strEingabe = (Int32.Parse(strEingabe.Substring(0, strEingabe.IndexOf("."))) + 1).ToString();
                    }
                    else
                    {
                        strEingabe = strEingabe.Substring(0, strEingabe.IndexOf("."));
                    }
                }

                // The range tests below use the entry's Id, not its communication item.
                int nOldSDCnummer = Int32.Parse(Olda_data[i].Id);

                //Verriegelungen beachten:
                if (!(lisInKonsistenteFlagVar.Contains(Olda_data[i].Id)))  //RWFlagVar aus Verriegelung um das Reglerabbild nicht damit zu belegen.
                {
                    // Ids 301 to 323 map to offsets 1 to 23 from byte 4: byte 4 + offset / 8, bit
                    // offset % 8. Id 311 gives byte 5, bit 3. The value is ORed in without
                    // clearing, so it relies on the zeroed bytes, and a value of 0 leaves the bit
                    // clear.
                    if (nOldSDCnummer > 300 && nOldSDCnummer < 324)   //FlagVar(RW)
                    {
                        int Offset = nOldSDCnummer - 300;
                        int pos = 4 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 400 && nOldSDCnummer < 424)   //FlagVar(RW)
                    {
                        // Uses the same scheme with Ids 401 to 423 counted from byte 7, covering
                        // bytes 7 to 9.
                        int Offset = nOldSDCnummer - 400;
                        int pos = 7 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 2300 && nOldSDCnummer < 2324) //FlagVar(R)
                    {
                        // Ids 2301 to 2323 subtract 500, so offsets 1801 to 1823 land in bytes 250
                        // to 252; Id 2305 gives byte 250, bit 5. These bytes lie outside the
                        // zeroed range and start at 0xFF, so the bit is cleared before the OR.
                        int Offset = nOldSDCnummer - 500;
                        int pos = 25 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] &= (byte)~(1 << shift);
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 600 && nOldSDCnummer < 624)    //WOffsetFlagVar
                    {
                        // Ids 601 to 623 counted from byte 10, covering bytes 10 to 12.
                        int Offset = nOldSDCnummer - 600;
                        int pos = 10 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 700 && nOldSDCnummer < 724)    //JahresOffsetFlagVar
                    {
                        // Ids 701 to 723 counted from byte 13, covering bytes 13 to 15.
                        int Offset = nOldSDCnummer - 700;
                        int pos = 13 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 800 && nOldSDCnummer < 824)    //AuspraegungsFlagVar
                    {
                        // Ids 801 to 823 counted from byte 16, covering bytes 16 to 18.
                        int Offset = nOldSDCnummer - 800;
                        int pos = 16 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 900 && nOldSDCnummer < 924)    //GebaeudeTypFlagVar
                    {
                        // Ids 901 to 923 counted from byte 19, covering bytes 19 to 21.
                        int Offset = nOldSDCnummer - 900;
                        int pos = 19 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 1000 && nOldSDCnummer < 1024)
                    {
                        // Ids 1001 to 1023 counted from byte 22, reaching byte 24, the last zeroed
                        // byte of the first block.
                        int Offset = nOldSDCnummer - 1000;
                        int pos = 22 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else if (nOldSDCnummer > 2412 && nOldSDCnummer < 2436)
                    {
                        // Ids 2413 to 2435 map to bytes 323 to 325, which were cleared before this
                        // call.
                        int Offset = nOldSDCnummer - 2412;
                        int pos = 323 + Offset / 8;
                        int shift = Offset % 8;
                        Regler.aDatentraegerabbild[pos] |= (byte)(Int32.Parse(strEingabe) << shift);
                    }
                    else
                    {
                        // Collecting an entry for the second pass does not stop the direct write
                        // below.
                        if (liEditierteWerteLautDatei.Contains(nOldSDCnummer.ToString()))
                        {
                            lNotEditedData.Add(Olda_data[i]);
                        }

                        // Here dbSPPTabelle is keyed by communication item text. Entries with
                        // neither offline flag are ignored, and unknown items are gathered in
                        // lOldaData.
                        if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
                        {
                            DB_ENTRY db_entry = dbSPPTabelle[Olda_data[i].communicationItem];
                            if (db_entry.bOfflineWrite || db_entry.bOfflineRead)
                            {

                                var communicationItem = Olda_data[i].communicationItem;
                                var currentDb_entry = dbSPPTabelle[communicationItem];

                                // Hands the entry's type, its raw or integer value and its
                                // DB_ENTRY to InsertItemToOldAbbild. Olda_data[i] is only used
                                // there to pick the ByteWMZ1ModeOrTariff part.
                                InsertItemToOldAbbild((DataType)Int32.Parse(currentDb_entry.strType), WertFuerTyp((DataType)Int32.Parse(currentDb_entry.strType), strRoh, strEingabe), currentDb_entry, Regler, Olda_data[i]);

                            }
                        }
                        else
                        {
                            lOldaData.Add(Olda_data[i]);
                        }
                    }
                }
                }
             catch (Exception)
             {
             }
         } //for

         // Builds "&10", "&11" and so on; deferred entries whose communication item is one of
         // these are not written again.
         List<string> lEditedFlags = new List<string>();
         for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
         {
            lEditedFlags.Add(String.Format("&{0}", lisKonsistenteFlagVar[i]));
         }

         // The second pass over deferred entries recomputes the value as in the first pass. An
         // item found in dbSPPTabelle is written again only if it allows offline write, a stricter
         // test than the first pass. Otherwise the "&" is removed, and the first old entry with
         // that Id supplies the DB_ENTRY while the deferred entry supplies the value. For example,
         // "&245" uses the table entry of the entry with Id "245".
         for (int i = 0; i < lNotEditedData.Count; i++)
         {
            try
            {
            if (!(lEditedFlags.Contains(lNotEditedData[i].communicationItem)))
            {
               string strValue = a_data[0].database.currentParameterTable.parameters[Int32.Parse(lNotEditedData[i].Id)].Value;
               string strRoh = strValue;
               if (strValue.Contains("."))
               {
                  if (strValue.Contains(".999"))
                  {
                     strValue = (Int32.Parse(strValue.Substring(0, strValue.IndexOf("."))) + 1).ToString();
                  }
                  else
                  {
                     strValue = strValue.Substring(0, strValue.IndexOf("."));
                  }
               }

            
               if (dbSPPTabelle.ContainsKey(lNotEditedData[i].communicationItem))
               {
                     if (dbSPPTabelle[lNotEditedData[i].communicationItem].bOfflineWrite)
                     {
                         var communicationItem = lNotEditedData[i].communicationItem;
                         var currentDb_entry = dbSPPTabelle[communicationItem];

                         InsertItemToOldAbbild((DataType)Int32.Parse(currentDb_entry.strType), WertFuerTyp((DataType)Int32.Parse(currentDb_entry.strType), strRoh, strValue), currentDb_entry, Regler, lNotEditedData[i]);

                     }
               }
               else
               {
                  string tmpItem = lNotEditedData[i].communicationItem.Replace("&", "");

                  for (int j = 0; j < Olda_data.Count; j++)
                  {
                     if (Olda_data[j].Id == tmpItem)
                     {
                        string communicationItem = Olda_data[j].communicationItem;
                        // The search stops at the first matching Id whether or not that entry can
                        // be written.
                        if (!dbSPPTabelle.ContainsKey(communicationItem)) break;
                        DB_ENTRY db_entry = dbSPPTabelle[communicationItem];
                        if (!db_entry.bOfflineWrite) break;
                        InsertItemToOldAbbild((DataType)Int32.Parse(db_entry.strType), WertFuerTyp((DataType)Int32.Parse(db_entry.strType), strRoh, strValue), db_entry, Regler, lNotEditedData[i]);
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
      /// Half-step room reference values and texts keep their full text; all other types use the integer text.
      /// </summary>
      private static string WertFuerTyp(DataType nDatentyp, string strRoh, string strGanzzahl)
      {
         // For a ByteRoomRef value "12.5", this returns "12.5", so the encoder can store 25. For
         // Int16Intel it returns the caller's integer text, "12".
         return (nDatentyp == DataType.ByteRoomRef || nDatentyp == DataType.Text) ? strRoh : strGanzzahl;
      }

      /// <summary>
      /// Writes one text value at its DB_ENTRY, the string-based counterpart of the encoding switch
      /// in ParameterWerteInReglerabbildKopieren. Subtypes are parsed inside each case. Types
      /// without a case here, including ErrMsgCodeFrom2Reg, write nothing. Exceptions go to the
      /// caller's catch.
      /// </summary>
      private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry Olda_data)
      {
         byte byBitValue = 0;
         int nWert, nStringLaenge, nBitMask;
         byte[] sEingabe;

         switch (nDatentyp)
         {

            case DataType.Byte:
            case DataType.ByteNoOffset:

               // Any hex letter makes the text parse as base 16; otherwise it parses as decimal.
               // So "1F" gives 31 but "15" gives 15.
               if (sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) != -1)
               {
                  byBitValue = Convert.ToByte(sValue, 16);
               }
               else
               {
                  byBitValue = Convert.ToByte(sValue);
               }
               Regler.aDatentraegerabbild[dbEntry.nPos] = byBitValue;

               break;

            case DataType.BitsInByte:

               // An empty or non-numeric subtype throws FormatException, and the caller skips the
               // entry.
               int nByte = int.Parse(dbEntry.strSubType);
               nBitMask = (1 << nByte);

               if (nByte > 7)
               {   //16bit manipulation
                  int m = 0;
                  byBitValue = Convert.ToByte(sValue);
                  m = Regler.aDatentraegerabbild[dbEntry.nPos];
                  m += Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8;

                  m &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                  m |= byBitValue << nByte;   // schreibe bits aSDCItem.nByte, STRING.

                  Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)m;
                  Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(m >> 8);
               }
               else
               {   //8bit
                  Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~nBitMask);
                  byBitValue = Convert.ToByte(sValue);
                  Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (byBitValue << nByte));
               }

               break;

            // The part is chosen by the entry's Id, not by the subtype. Id "832" keeps bit 7 and
            // ORs the value into the low bits. Id "856" keeps bits 0 to 6 and ORs the value into
            // the byte. Any other Id writes nothing.
            case DataType.ByteWMZ1ModeOrTariff:

               // Bit 0-6  unveränderbar
               if (Olda_data.Id == "832")  //Freigabe Wirtschaftsgebäude
               {
                  Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x80;
                  Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
               }

               // Bit 7 unveränderbar
               if (Olda_data.Id == "856")    //Freigabe WRG
               {
                  Regler.aDatentraegerabbild[dbEntry.nPos] &= 0x7F;
                  Regler.aDatentraegerabbild[dbEntry.nPos] |= Convert.ToByte(sValue);
               }

               break;
            case DataType.Int16Intel:
            case DataType.Int16IntelMDBReg:

               // The same 16-bit write as the bulk encoder; text outside 0 to 65535 throws.
               nWert = Convert.ToUInt16(sValue);
               System.Array.Copy(BitConverter.GetBytes(nWert),
                           0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

               break;
            case DataType.ByteTemp:
               // The same mapping as the bulk encoder: -30 to 204 add 30, and lower values add
               // 285.
               int iWert = Convert.ToInt16(sValue);
               nWert = (-30 <= iWert && iWert <= 204)?iWert + 30:iWert + 285;
               Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert);
               break;
         case DataType.ByteRoomRef:
               // Parses with the invariant culture. 22.5 gives 45.
               nWert = (int)(Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture) * 2);
               // Text above 127.5 or below 0 gives a value outside a byte, and Convert.ToByte
               // throws.
               Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(nWert);
               break;
            case DataType.DayOfYear:
            // sValue must be a whole day number; GetDate uses the current year's month lengths.
            nWert = GetDate(sValue);
               System.Array.Copy(BitConverter.GetBytes(nWert),
                  0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);

            break;
            case DataType.Text:
               // The length comes from the subtype, and the field is padded with 0 or cut to that
               // length.
               nStringLaenge = Int32.Parse(dbEntry.strSubType);
               sEingabe = System.Text.Encoding.ASCII.GetBytes(sValue);

               for (int l = 0; l < nStringLaenge; l++)
               {
                  Regler.aDatentraegerabbild[dbEntry.nPos + l] = (l < sEingabe.Length) ? sEingabe[l] : (byte)0;
               }
               break;

            case DataType.ByteArray:
               // Right-padded with '0' to two hex digits per byte and parsed pair by pair, as in
               // the bulk encoder.
               nStringLaenge = Int32.Parse(dbEntry.strSubType);
               int iValueLen = sValue.Length;
               string strValWithTrailingNull = sValue;

               for (int l = iValueLen; l < nStringLaenge * 2; l++)
               {
                  strValWithTrailingNull = strValWithTrailingNull + '0';
               }

               for (int l = 0; l < nStringLaenge; l++)
               {
                  Regler.aDatentraegerabbild[dbEntry.nPos + l] = Convert.ToByte(strValWithTrailingNull.Substring(l * 2, 2), 16);
               }
               break;
            default:

               break;
         } // switch
      }

      /// <summary>
      /// Encodes a single item at its DB_ENTRY without the duplicate rules or the parameter 6 split
      /// of the bulk method. Any failure is swallowed, such as a missing table entry or a value
      /// outside the target range. Text and byte array writes may then be left partly done.
      /// </summary>
      public static void EinzelnenParameterWertInReglerabbildKopieren(concrete a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
      {
         try
         {
            if (a_data.communicationItem != null)
            {
               DB_ENTRY db_entry = new DB_ENTRY();
               db_entry = GetXMLData(a_data, dbSPPTabelle);

               // Set once and never cleared here, so the switch always runs.
               Boolean bContinue = true;

               int nSDCnummer = Int32.Parse(a_data.communicationItem);

               // get datatype 
               DataType nDatentyp = (DataType)Int32.Parse(db_entry.strType);
               int nStringLaenge = 0;
               int nByte = 0;
               int nWord = 0;
               int nBit = 0;
               int nBitMask = 0;
               int lNotSetPos = 99999;
               if (db_entry.strSubType != "")
               {
                  if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                  {
                     nStringLaenge = Int32.Parse(db_entry.strSubType);
                  }
                  else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                  {
                     nWord = Int32.Parse(db_entry.strSubType);
                  }
                  else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                  {
                     nBit = db_entry.strSubType.IndexOf(',');
                     lNotSetPos = Int32.Parse(db_entry.strSubType.Substring(nBit + 1));
                     nByte = Int32.Parse(db_entry.strSubType.Substring(0, nBit));
                     nBitMask = 1 << nByte;
                  }
                  else
                  {
                     nByte = Int32.Parse(db_entry.strSubType);
                     nBitMask = 1 << nByte;
                  }
               }
               byte nBitValue = 0;
               if (bContinue)
               {
                  switch (nDatentyp)
                  {
                     case DataType.Byte:
                     case DataType.ByteNoOffset:

                        // Values outside 0 to 255 throw and leave the position unchanged.
                        nBitValue = Convert.ToByte(a_data.intValue);
                        Regler.aDatentraegerabbild[db_entry.nPos] = nBitValue;

                        break;


                     case DataType.BitsInByte:
                        // As in the bulk encoder, bit indexes 8 to 15 land in the byte after nPos
                        // through a two-byte read-modify-write.
                        if (nByte > 7)
                        {   //16bit manipulation
                           int m = 0;
                           nBitValue = Convert.ToByte(a_data.intValue);
                           m = Regler.aDatentraegerabbild[db_entry.nPos];
                           m += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;

                           m &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                           m |= nBitValue << nByte;   // schreibe bits aSDCItem.nByte, STRING.

                           Regler.aDatentraegerabbild[db_entry.nPos] = (byte)m;
                           Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(m >> 8);
                        }
                        else
                        {   //8bit
                           Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask);
                           nBitValue = Convert.ToByte(a_data.intValue);
                           Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (nBitValue << nByte));
                        }

                        break;

                     case DataType.ErrMsgCodeFrom2Reg:

                        int iBitValue = 0;
                        int iNotSetBit = 0;

                        // The same mapping as the bulk encoder: 2 clears the value and flag bits,
                        // 1 sets both, 0 sets only the flag bit, and other values up to 255 clear
                        // both.
                        if (Convert.ToByte(a_data.intValue) == 2)
                        {
                           iBitValue = 0;
                           iNotSetBit = 0; //not set
                        }

                        if (Convert.ToByte(a_data.intValue) == 1)
                        {
                           iBitValue = 1; //Wert[1]
                           iNotSetBit = 1; //set
                        }

                        if (Convert.ToByte(a_data.intValue) == 0)
                        {
                           iBitValue = 0; //Wert[0]
                           iNotSetBit = 1; //set

                        }

                        if (nByte > 7)
                        {   //16bit manipulation
                           int m = 0;
                           m = Regler.aDatentraegerabbild[db_entry.nPos];
                           m += Regler.aDatentraegerabbild[db_entry.nPos + 1] << 8;

                           //unset bit
                           int n = 0;
                           n = Regler.aDatentraegerabbild[lNotSetPos];

                           n += Regler.aDatentraegerabbild[lNotSetPos + 1] << 8;

                           m &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                           n &= ~nBitMask;   // lösche alle Bits , bear: nBitMask
                           m |= iBitValue << nByte;   // schreibe bits aSDCItem.nByte, iBitValue.
                           n |= iNotSetBit << nByte;   // schreibe bits aSDCItem.nByte, iNotSetBit.

                           Regler.aDatentraegerabbild[db_entry.nPos] = (byte)m;
                           Regler.aDatentraegerabbild[db_entry.nPos + 1] = (byte)(m >> 8);

                           Regler.aDatentraegerabbild[lNotSetPos] = (byte)n;
                           Regler.aDatentraegerabbild[lNotSetPos + 1] = (byte)(n >> 8);
                           
                        }
                        else
                        {   //8bit
                           Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] & ~nBitMask);

                           Regler.aDatentraegerabbild[lNotSetPos] = (byte)(Regler.aDatentraegerabbild[lNotSetPos] & ~nBitMask);

                           Regler.aDatentraegerabbild[db_entry.nPos] = (byte)(Regler.aDatentraegerabbild[db_entry.nPos] | (iBitValue << nByte));

                           Regler.aDatentraegerabbild[lNotSetPos] = (byte)(Regler.aDatentraegerabbild[lNotSetPos] | (iNotSetBit << nByte));
                        }

                        break;

                     case DataType.ByteWMZ1ModeOrTariff:

                        // Bit 0-6  unveränderbar
                        if (nWord == 1)
                        {
                           Regler.aDatentraegerabbild[db_entry.nPos] &= 0x80;
                           Regler.aDatentraegerabbild[db_entry.nPos] |= Convert.ToByte(a_data.intValue);
                        }
                        else
                        {
                           // Bit 7 unveränderbar
                           Regler.aDatentraegerabbild[db_entry.nPos] &= 0x7F;
                           Regler.aDatentraegerabbild[db_entry.nPos] |= Convert.ToByte(a_data.intValue);
                        }

                        break;
                     case DataType.Int16Intel:
                     case DataType.Int16IntelMDBReg:

                        int nWert = Convert.ToUInt16(a_data.intValue);
                        System.Array.Copy(BitConverter.GetBytes(nWert),
                                    0, Regler.aDatentraegerabbild, db_entry.nPos, 2);

                        break;
                     case DataType.ByteTemp:

                        int iWert = Convert.ToInt16(a_data.intValue);
                        nWert = (-30 <= iWert && iWert <= 204)?iWert + 30:iWert + 285;
                        Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nWert);
                        break;
                  case DataType.ByteRoomRef:
                        // doubleValue is doubled and truncated, so 22.7 writes 45.
                        nWert = (int)(a_data.doubleValue * 2);
                        Regler.aDatentraegerabbild[db_entry.nPos] = Convert.ToByte(nWert);
                        break;
                     case DataType.DayOfYear:
                        nWert = GetDate(a_data.Value);
                        System.Array.Copy(BitConverter.GetBytes(nWert),
                           0, Regler.aDatentraegerabbild, db_entry.nPos, 2);

                     break;
                     case DataType.Text:

                        byte[]sEingabe = System.Text.Encoding.ASCII.GetBytes(a_data.Value);

                        for (int i = 0; i < nStringLaenge; i++)
                        {
                           Regler.aDatentraegerabbild[db_entry.nPos + i] = (i < sEingabe.Length) ? sEingabe[i] : (byte)0;
                        }
                        break;

                     case DataType.ByteArray:
                        int iValueLen = a_data.Value.Length;
                        string strValWithTrailingNull = a_data.Value;

                        for (int j = iValueLen; j < nStringLaenge * 2; j++)
                        {
                           strValWithTrailingNull = strValWithTrailingNull + '0';
                        }

                        for (int j = 0; j < nStringLaenge; j++)
                        {
                           Regler.aDatentraegerabbild[db_entry.nPos + j] = Convert.ToByte(strValWithTrailingNull.Substring(j*2, 2),16);
                        }

                        break;
                     default:
                        break;

                  } // switch
               } //if continue            
            }// if type

         }
         catch (Exception)
         {

         }

      } // funktion

      /// <summary>
      /// Converts the communication item text with Convert.ToInt32, which gives 0 for null. A
      /// missing key throws KeyNotFoundException, which the callers' handlers catch.
      /// </summary>
      private static DB_ENTRY  GetXMLData(concrete stTreeItem, Dictionary<int, DB_ENTRY> dbSPPTabelle)
      {
         DB_ENTRY db_entry = new DB_ENTRY();
         int nSDCnumber = Convert.ToInt32((stTreeItem).communicationItem);
         db_entry = dbSPPTabelle[nSDCnumber];
         return db_entry;

      }//GetXMLData

      /// <summary>
      /// Sums the lengths of all months before nMonat in the current year and adds nTag. Month 3,
      /// day 10 gives 31 + 28 + 10 = 69, or 70 in a leap year. Month 0 or 1 adds no months. A blank
      /// 0xFF month makes DaysInMonth throw, and the caller catches it. The result goes out through
      /// strDatex, and the return value is always 0.
      /// </summary>
      private static int SetDayOfYear(int nMonat, int nTag, ref string strDatex)
      {

         int nMonat01 = 1;
         int nDayInt = 0;
         for (; nMonat01 < nMonat; ++nMonat01)
         {
            nDayInt += DateTime.DaysInMonth(DateTime.Now.Year, nMonat01);
         }
         nDayInt += nTag;
         strDatex = nDayInt.ToString();
         Trace.WriteLine(String.Format("SetDayOfYear >> {0} ", strDatex));

         return 0;
      }

      /// <summary>
      /// Inverts SetDayOfYear: adds month lengths until the sum reaches n, then subtracts the last
      /// month. For day 69 in a non-leap year, the sums 31, 59, 90 stop at March; 90 - 31 = 59, so
      /// the day is 10 and the result is 3 × 256 + 10 = 778. An n of 0 or less gives month 1 and
      /// day n. An n beyond the year's last day runs into month 13, and DaysInMonth throws.
      /// </summary>
      private static int GetDate(string strDatum)
      {
         int nMonat = 1;
         int nMonat01 = 0;
         int nTag = 0;
         int n = Convert.ToInt32(strDatum);
         for (; ; )
         {
            nMonat01 = nMonat01 + DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
            if (nMonat01 >= n)
            {
               break;
            }
            nMonat++;
         }
         nMonat01 = nMonat01 - DateTime.DaysInMonth(DateTime.Now.Year, nMonat);
         nTag = n - nMonat01;

         return (256 * nMonat + nTag);
      }
      #endregion

      #region Verriegelungen
      /// <summary>
      /// Walks a_data with one cursor i through fixed sections in order. These are controller
      /// programs with their function blocks and parameters, parameter blocks, time program
      /// directories, manual items, and finally the group after ANFANGWMZCONVERSION. Every step
      /// assumes the list holds exactly the items the counts in stSichtbarkeit describe. A mismatch
      /// flags the wrong items or runs past the end and throws.
      /// </summary>
      private static void VerriegelungenAuslesen(IList<concrete> a_data, Reglerabbild Regler)
      {
         int i = 0;
         int nOldSDCnummer = 0;
         int j = 0;
         int k = 0;
         int l = 0;

         if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1) { return; }

         Verriegelungen stSichtbarkeit;
         // A copy of the struct, but its arrays are the same objects as in Regler.
         stSichtbarkeit = Regler.stSichtbarkeit;

         // Navigate to the start of the Reglerabbild within the parameter view tree. 
         while (a_data[i++].name != "STARTREGLERABBILD") { }

         try
         {
            //SichtbarkeitParameter
            //Wichtig: Interne Logik für Parametersichtbarkeiten ist:
            //    Sichtbarkeit überträgt sich von oben nach unten.
             for (j = 0; j < stSichtbarkeit.nCOAnzahl; j++)
             {
                 COStruct stCO;
                 stCO = stSichtbarkeit.astCOs[j];

                 // Each program starts with a directory item whose visibility follows bSichtbar.
                 // The next item's name must be a number, and the cursor then moves to the first
                 // function block.
                 if (stCO.bSichtbar == 1)
                 {
                     a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                 }
                 else
                 {
                     a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                 }
                 i++;
                 // The parsed number is only stored; a non-numeric name throws and is rethrown
                 // below.
                 nOldSDCnummer = Convert.ToInt32(a_data[i].name);
                 i++;
                 //Für j-tes CO alle FBs durchlaufen.
                 for (k = 0; k < stCO.nFBAnzahl; k++)
                 {
                     // Visibility comes from the program and hiding from the block itself, so a
                     // visible program can still hide individual blocks.
                     if (stCO.bSichtbar == 1)
                     {
                         //der FB darf Sichtbar sein.
                         a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                     }
                     else
                     {
                         a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                     }

                     FBStruct stFB;
                     stFB = stCO.astFBs[k];

                     if (stFB.bSichtbar == 1)
                     {
                         a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                     }
                     else
                     {
                         a_data[i].parameterFlags |= TParameterFlags.FlagHide;//d.h. ist in Reglerabbild nicht vorhanden oder verriegelt
                     }

                     // Moves past the function block item and the one after it to the block's
                     // first parameter.
                     i += 2;

                     // With no parameter flags, every item up to FBPARAMETERENDE is hidden and
                     // then the marker itself is skipped. Otherwise exactly nFBParameterAnzahl
                     // items take their hide flag from aFBParameterSichtbar, and one more item is
                     // skipped.
                     if (stFB.nFBParameterAnzahl == 0)
                     {
                         //es existieren keine Sichberkeits FBParameter. d.h. keine weiteren FBPARAMETER zu setzen
                         while (a_data[i].name != "FBPARAMETERENDE")
                         {
                             if (stCO.bSichtbar == 1)
                             {
                                 //der Parameter darf Sichtbar sein.
                                 a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                             }
                             else
                             {
                                 a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                             }
                             //es existieren keine Sichberkeits FBParameter. d.h. Parameter wären auch verriegelt
                             a_data[i++].parameterFlags |= TParameterFlags.FlagHide;
                         }
                         i++;
                     }
                     else
                     {
                         for (l = 0; l < stFB.nFBParameterAnzahl; l++)
                         {
                             //FBParameter durchgehen und setzen.
                             if (stCO.bSichtbar == 1)
                             {
                                 //der Parameter darf Sichtbar sein.
                                 a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                             }
                             else
                             {
                                 a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                             }
                             if (stFB.aFBParameterSichtbar[l] == 1)
                             {
                                 a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                             }
                             else
                             {
                                 a_data[i].parameterFlags |= TParameterFlags.FlagHide; //d.h. ist in Reglerabbild nicht vorhanden oder verriegelt
                             }
                             i++;
                         }
                         i++;
                     }
                 }
             }
         }
         // Handle any exceptions
         catch (Exception e)
         {
            // Rethrown to the caller; flags set before the failure stay set.
            throw e;
         }

         try
         {
             // Each parameter block starts with a directory item. It is followed by an item whose
             // name must be numeric, then nParameterAnzahl parameter items.
             for (j = 0; j < stSichtbarkeit.nPAAnzahl; j++)
             {
                 //PA
                 PAStruct stPA;
                 stPA = stSichtbarkeit.astPAs[j];

                 //alle PA-Überschriften sichtbar setzen.
                 if (stPA.bSichtbar == 1)
                 {
                     a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
                 }
                 else
                 {
                     a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
                 }
                 i++;
                 // A following item named 5 forces the block's directory visible whatever
                 // bSichtbar says. A non-numeric name throws and is rethrown.
                 if (Convert.ToInt32(a_data[i].name) == 5)
                 {
                     a_data[i - 1].directoryFlags |= TDirectoryFlags.FlagVisible;
                 }
                 i++;

                 //Für j-tes PA alle Parameter durchlaufen.
                 for (k = 0; k < stPA.nParameterAnzahl; k++)
                 {
                     // A parameter is shown only when both its block flag and its own flag are 1;
                     // otherwise it is hidden and made not visible.
                     if (stPA.bSichtbar == 1 && stPA.aPAParameterSichtbar[k] == 1)
                     {
                         a_data[i].parameterFlags &= ~TParameterFlags.FlagHide;
                         a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
                     }
                     else
                     {
                         a_data[i].parameterFlags |= TParameterFlags.FlagHide; //d.h. ist in Reglerabbild nicht vorhanden oder verriegelt
                         a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
                         TParameterFlags tpfError = (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);

                         // Hidden items that are not PAPARAMETERDUMMY, and whose SDC number is in
                         // aDoppelteSDCEintraegeMitAndererRange, lose a range error. The limit and
                         // range flags are cleared, Value is reset to the default, and doubleValue
                         // is then clamped into minValue to maxValue. A default of 0 with minValue
                         // 5 ends as 5.
                         if (a_data[i].name != "PAPARAMETERDUMMY")
                         {
                             // communicationItem must be numeric here; otherwise the exception is
                             // rethrown below.
                             nOldSDCnummer = Int32.Parse(a_data[i].communicationItem);

                             for (l = 0; l < aDoppelteSDCEintraegeMitAndererRange.Length; l++)
                             {
                                 if (nOldSDCnummer == aDoppelteSDCEintraegeMitAndererRange[l])
                                 {
                                     a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;

                                     if ((((int)a_data[i].parameterFlags) & ((int)TParameterFlags.FlagRangeError)) == ((int)TParameterFlags.FlagRangeError))
                                     {
                                         a_data[i].parameterFlags &= ~tpfError;
                                         a_data[i].parameterFlags &= ~TParameterFlags.FlagRangeError;
                                         a_data[i].Value = a_data[i].defaultValue;

                                         if (double.Parse(a_data[i].Value) < a_data[i].minValue)
                                         {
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
                     i++;
                 }

             }
         }

         // Handle any exceptions
         catch (Exception e)
         {
            throw e;
         }

         byte[] aSichtbarkeitZeitprogramme = stSichtbarkeit.stZPs.aSichtbar;  //  Temp Collector
         // Each time program takes the next item whose runtime type name contains DIRECTORYTABLE
         // in upper case. If too few such directories follow, the scan runs past the end and
         // throws outside any try.
         for (j = 0; j < stSichtbarkeit.stZPs.nAnzahlZeitprogramme; j++)
         {
            //  Go to the next directory and make it visible.
             while (((object)a_data[i]).GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false) { i++; }

            if (aSichtbarkeitZeitprogramme[j] == 1)
            {
               a_data[i].directoryFlags |= TDirectoryFlags.FlagVisible;
            }
            else
            {
               a_data[i].directoryFlags &= ~TDirectoryFlags.FlagVisible;
            }
            i++;
         }


         byte[] aSichtbarkeitHanbetrieb = stSichtbarkeit.stHandbetrieb.aSichtbar;  //  Temp Collector

         // navigate to HANDBETRIEB table
         while (a_data[i].name != "HANDBETRIEBANFANG") { i++; }
         // Skips the marker so the first manual item gets aSichtbar[0].
         i++;

         // Only FlagVisible changes for manual items; FlagHide is left as it is.
         for (j = 0; j < stSichtbarkeit.stHandbetrieb.nAnzahlItems; j++)
         {
             if (aSichtbarkeitHanbetrieb[j] == 1)
             {
                 a_data[i].parameterFlags |= TParameterFlags.FlagVisible;
             }
             else
             {
                 a_data[i].parameterFlags &= ~TParameterFlags.FlagVisible;
             }
            i++;
         }

          // Lists that end after the manual items have no conversion group, so the method returns
          // here.
          if (i >= a_data.Count) { return; }

          //InterpolationIndicator Integration
          while (a_data[i].name != "ANFANGWMZCONVERSION") { i++; if (i >= a_data.Count) { return; }}
        // The conversion group is addressed by fixed offsets from the marker. Items 1 to 4 are
        // read as on/off switches, where any nonzero intValue counts as on. Items 5 to 7 are MA1
        // to MA3. Items 8 to 11, 12 to 15 and 16 to 19 are three groups of four. At least 19 items
        // must follow the marker, or the access throws.
        int inSet = a_data[i+1].intValue;
        bool MODE_A_IsActive = true;
        if(inSet==0) { MODE_A_IsActive = false; }
        int inSet2 = a_data[i+2].intValue;
        bool MODE_B_IsActive = true;
        if(inSet2==0) { MODE_B_IsActive = false; }
        int inSet3 = a_data[i+3].intValue;
        bool PROGRAM_1_IsActive = true;
        if(inSet3==0) { PROGRAM_1_IsActive = false; }
        int inSet4 = a_data[i+4].intValue;
        bool PROGRAM_2_IsActive = true;
        if(inSet4==0) { PROGRAM_2_IsActive = false; }
        int intSetMA1 = a_data[i+5].intValue;
        int intSetMA2 = a_data[i+6].intValue;
        int intSetMA3 = a_data[i+7].intValue;
        // Both target groups, at offsets 12 and 16, start hidden; the conditions below can only
        // bring the flags of group 8 into one of them.
        for (j = 0; j < 4; j++)
        {
            a_data[i + 12 + j].parameterFlags |= TParameterFlags.FlagHide;
            a_data[i + 12 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
            a_data[i + 12 + 4 + j].parameterFlags |= TParameterFlags.FlagHide;
            a_data[i + 12 + 4 + j].parameterFlags &= ~TParameterFlags.FlagVisible;
        }
        if(MODE_A_IsActive && PROGRAM_1_IsActive && intSetMA2==0)
        {
            for (j = 0; j < 4; j++) 
            {
                a_data[i+12+j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i+12+j].parameterFlags &= ~TParameterFlags.FlagVisible;
                a_data[i+12+4+j].parameterFlags |= TParameterFlags.FlagHide;
                a_data[i+12+4+j].parameterFlags &= ~TParameterFlags.FlagVisible;
            }
        }
        // With A, B and MA1 = 0, group 12 takes over the flags of group 8, group 8 is hidden, and
        // group 16 stays hidden.
        if(MODE_A_IsActive && MODE_B_IsActive && intSetMA1==0)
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
        // This runs after the previous block. If both conditions hold, group 8 is already hidden
        // when its flags are copied, so all three groups end hidden. When only this condition
        // holds, group 8's flags move to group 16.
        if (MODE_A_IsActive && PROGRAM_2_IsActive && intSetMA3==0)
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
      /// For the item at ni whose SDC number is 117, 118 or 119, clears a set range error together
      /// with the lower and upper limit flags; other items are left alone. Any exception, such as a
      /// non-numeric communication item, is swallowed.
      /// </summary>
      private static void ErrorFlagsFBParameterUeberpruefen(ref IList<concrete> a_data, int ni)
      {
         try
         {
            int nOldSDCnummer = Int32.Parse(a_data[ni].communicationItem);

            TParameterFlags tpfError = (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
             for (int l = 0; l < aSDCEintraegeFBParameterOhneRangeError.Length; l++)
             {

                if (nOldSDCnummer == aSDCEintraegeFBParameterOhneRangeError[l])
                {
                   if ((((int)a_data[ni].parameterFlags) & ((int)TParameterFlags.FlagRangeError)) == ((int)TParameterFlags.FlagRangeError))
                   {
                      a_data[ni].parameterFlags &= ~tpfError;
                      a_data[ni].parameterFlags &= ~TParameterFlags.FlagRangeError;
                   }
                }

             }

         }
         catch (Exception) { }
      }
        #endregion

        #region DefaultValues
        /// <summary>
        /// Decodes the image the same way as ParameterWerteAuslesen but stores each text in
        /// dcDefaults under the parameter id, adding or replacing the entry, and leaves the items
        /// untouched. With a protocol selected, the communication item gives the SDC number.
        /// Without one, only Convert mode does anything, and then only for ids found in the
        /// convertParameters map.
        /// </summary>
        public static void DefaultWerteAuslesen(IList<concrete> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
        {
            int nSDCnumber = -1;
            var l_database = (CBaseDatabase)a_data[0].database;
            bool moduleParameterLoaded = false;
            Dictionary<int, string> convertEngineering = null;

            if (l_database.currentMainTable.sdcCurrentProtocolIndex == -1) 
            {
                // Without a protocol and outside Convert mode, convertEngineering stays null, so
                // every parameter is skipped by the continue below.
                if ((l_database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction() ==
                    TTV4Action.Convert)
                {
                    convertEngineering = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
                }
            }
            else
            {
                moduleParameterLoaded = true;
            }
            // Don't copy Default parameters there are no values written because they are excluded, but try to find an analog parameter
            for (int i = 0; i < a_data.Count; i++)
            {
                try
                {
                    if (a_data[i] is IXRIRIO.CoreObjects.IBaseParameter)
                    {
                        int id = (a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id;

                        //normal parameter editor opened for changind hardware version
                        if (moduleParameterLoaded)
                        {
                            // The communication item decides; items without one get -1 and are
                            // passed over below.
                            nSDCnumber = ((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem != null) ?
                            Convert.ToInt32((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).communicationItem) : -1;
                        }
                        else
                        {
                            if (convertEngineering != null 
                                && convertEngineering.ContainsKey(id)
                                && convertEngineering[id] != null)
                            {
                                // In the converted case the map is the only source; items not in
                                // it move on to the next parameter.
                                nSDCnumber = Convert.ToInt32(convertEngineering[id]);
                            }
                            else { continue; }
                        }
                        // if we can find one, then get value from memory
                        if (nSDCnumber != -1 || a_data[i].communicationItem != null)
                        {
                            DB_ENTRY db_entry;
                            {
                                if (nSDCnumber != -1)
                                {
                                    db_entry = Trovis5578_2_TV4.Utility.GetXMLData(nSDCnumber, dbSPPTabelle);
                                }
                                else { db_entry = GetXMLData(a_data[i], dbSPPTabelle); }
                            }

                            DataType nDatentyp = (DataType)Int32.Parse(db_entry.strType);
                            int nStringLaenge = 0;
                            int nBitMask = 0;
                            int nOtherBytePos = 0;
                            int nByte = 0;
                            int nBit = 0;
                            double dWert = 0;
                            // Past the image, as in the reader, so a missing ErrMsgCodeFrom2Reg
                            // subtype throws and skips the item.
                            int lNotSet = 99999;

                            if (db_entry.strSubType != "")
                            {
                                if (nDatentyp == DataType.Text || nDatentyp == DataType.ByteArray)
                                {
                                    nStringLaenge = Int32.Parse(db_entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)
                                {
                                    nOtherBytePos = Int32.Parse(db_entry.strSubType);
                                }
                                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                                {
                                    nBit = db_entry.strSubType.IndexOf(',');
                                    lNotSet = Int32.Parse(db_entry.strSubType.Substring(nBit + 1));
                                    nByte = Int32.Parse(db_entry.strSubType.Substring(0, nBit));
                                    nBitMask = 1 << nByte;
                                }
                                else
                                {
                                    nByte = Int32.Parse(db_entry.strSubType);
                                    nBitMask = 1 << nByte;
                                }
                            }

                            int nBitValue = 0;
                            int inSet, nMonat, nTag;
                            string strDatum;
                            System.Text.StringBuilder l_sHex;

                            switch (nDatentyp)
                            {

                                case DataType.Byte:
                                case DataType.ByteNoOffset:
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (Regler.aDatentraegerabbild[db_entry.nPos]).ToString();
                                    break;

                                case DataType.BitsInByte:
                                    // Uses the same two-byte read and one-bit mask as
                                    // ParameterWerteAuslesen; the result is 0 or 1.
                                    nBitValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nByte;
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (nBitValue).ToString();
                                    break;

                                case DataType.ErrMsgCodeFrom2Reg:
                                    inSet = 0;
                                    nBitValue = (BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos) & nBitMask) >> nByte;
                                    // Gives 2 when the flag bit at lNotSet is clear, and otherwise
                                    // the value bit.
                                    if (((BitConverter.ToInt16(Regler.aDatentraegerabbild, lNotSet) & nBitMask) >> nByte) == 0)
                                    { inSet = 2; }
                                    else { inSet = nBitValue; }
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (inSet).ToString();
                                    break;

                                case DataType.ByteWMZ1ModeOrTariff:
                                    // Selector 1 gives the low seven bits; any other selector
                                    // gives bit 7 in place, as 0 or 128.
                                    if (nOtherBytePos == 1)
                                    {
                                        dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (Regler.aDatentraegerabbild[db_entry.nPos] & (0xFF ^ 0x80)).ToString();
                                    }
                                    else
                                    {
                                        dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (Regler.aDatentraegerabbild[db_entry.nPos] & 0x80).ToString();
                                    }
                                    break;
                                case DataType.Int16Intel:
                                case DataType.Int16IntelMDBReg:

                                    nBitValue = BitConverter.ToUInt16(Regler.aDatentraegerabbild, db_entry.nPos);
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (nBitValue).ToString();
                                    break;

                                case DataType.ByteTemp:

                                    int iUhrzeitWert = Regler.aDatentraegerabbild[db_entry.nPos];
                                    // The same mapping as the reader: bytes 0 to 234 minus 30,
                                    // bytes 235 to 255 minus 285.
                                    nBitValue = (0 <= iUhrzeitWert && iUhrzeitWert <= 234)?iUhrzeitWert - 30:iUhrzeitWert - 256 - 29;

                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (nBitValue).ToString();
                                    break;
                                case DataType.ByteRoomRef:
                                    // Half steps written as text in the current culture, so 45
                                    // gives 22.5.
                                    dWert = ((double)Regler.aDatentraegerabbild[db_entry.nPos]) / 2.0;
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (dWert).ToString();
                                    break;
                                case DataType.DayOfYear:
                                    // The month is in the high byte and the day in the low byte;
                                    // they are converted to a day number of the current year.
                                    nBitValue = BitConverter.ToInt16(Regler.aDatentraegerabbild, db_entry.nPos);
                                    strDatum = "";
                                    nMonat = (nBitValue >> 8) & 0xff;
                                    nTag = nBitValue & 0x0ff;
                                    SetDayOfYear(nMonat, nTag, ref strDatum);
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (strDatum).ToString();
                                    break;
                                case DataType.Text:
                                    // Reads nStringLaenge bytes as ASCII and strips NUL characters
                                    // at both ends.
                                    string strEingabe = System.Text.Encoding.ASCII.GetString(Regler.aDatentraegerabbild, db_entry.nPos, nStringLaenge).Trim('\0');
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = (strEingabe).ToString();
                                    break;
                                case DataType.ByteArray:
                                    // Writes two uppercase hex digits per byte through HEX_TABLE.
                                    l_sHex = new System.Text.StringBuilder(nStringLaenge * 2);
                                    for (int j = 0; j < nStringLaenge; j++)
                                    {
                                        byte l_byte = Regler.aDatentraegerabbild[j + db_entry.nPos];
                                        l_sHex.Append(HEX_TABLE[l_byte >> 4]);
                                        l_sHex.Append(HEX_TABLE[l_byte & 0xF]);
                                    }
                                    dcDefaults[((a_data[i] as IXRIRIO.CoreObjects.IBaseParameter).id)] = l_sHex.ToString(); ;
                                    break;
                                default:
                                    break;

                            } // switch
                        }// if nSDCnumber != -1 || a_data[i].communicationItem != null)
                    } //if type
                }
                catch (Exception)
                {    }
            } // for
        }
        #endregion
    }
}
