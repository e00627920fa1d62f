using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;

namespace IXRIRIO.RENVOTIXAnbindung_308
{
  /// <summary>
  /// All members are static. Apart from the lookup tables declared below, the class keeps no state,
  /// and every method works only on the image and item list passed to it.
  /// </summary>
  public static class RENVOTIXAnbindung
  {
    /// <summary>
    /// Visibility record for one PA block. With Pack = 1 it marshals as 65 bytes: one flag byte, a
    /// four-byte count and 60 per-parameter flag bytes. VerriegelungenAuslesen treats a value of 1
    /// as visible and any other value as hidden, and reads only the first nParameterAnzahl flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PAStruct
    {
      public byte bSichtbar;
      public int nParameterAnzahl;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
      public byte[] aPAParameterSichtbar;

      /// <summary>
      /// Allocates the 60-byte array so the struct can be marshalled with its declared length,
      /// since default(PAStruct) would leave it null. The count parameter is typed byte, so this
      /// constructor cannot take counts above 255, although the field is an int.
      /// </summary>
      public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
      {
        bSichtbar = bSichtbarPar;
        nParameterAnzahl = nParameterAnzahlPar;
        aPAParameterSichtbar = new byte[60];
      }
    }
    /// <summary>
    /// Visibility record for one FB, 35 bytes when marshalled (1 + 4 + 30). Only the first
    /// nFBParameterAnzahl of the 30 flags are read. A count of 0 makes VerriegelungenAuslesen hide
    /// every item up to the FBPARAMETERENDE marker instead of using the flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FBStruct
    {
      public byte bSichtbar;
      public int nFBParameterAnzahl;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
      public byte[] aFBParameterSichtbar;

      /// <summary>
      /// Allocates the 30-byte flag array so marshalling always finds an array of the declared
      /// size.
      /// </summary>
      public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
      {
        bSichtbar = bSichtbarPar;
        nFBParameterAnzahl = nFBParameterAnzahlPar;
        aFBParameterSichtbar = new byte[30];
      }
    }
    /// <summary>
    /// Visibility record for one CO. bSichtbar drives FlagVisible of the CO directory item and of
    /// every FB and parameter item below it, while each FBStruct drives FlagHide. Only the first
    /// nFBAnzahl of the 48 entries are read, so a larger count indexes past the array and the
    /// resulting exception is rethrown by VerriegelungenAuslesen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct COStruct
    {
      public byte bSichtbar;
      public int nFBAnzahl;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
      public FBStruct[] astFBs;

      /// <summary>
      /// Fills all 48 entries with constructed FBStructs, so every nested flag array exists before
      /// marshalling or reading.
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
    /// Visibility flags for up to ten time programs. VerriegelungenAuslesen applies aSichtbar[b] to
    /// the b-th directory item it finds after the CO and PA sections.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZeitprogrammeStruct
    {
      public int nAnzahlZeitprogramme;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
      public byte[] aSichtbar;

      /// <summary>
      /// Allocates the 10-byte flag array so marshalling always has the declared size.
      /// </summary>
      public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
      {
        nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
        aSichtbar = new byte[10];
      }
    }
    /// <summary>
    /// Visibility flags for the manual-mode items. VerriegelungenAuslesen applies only the first
    /// nAnzahlItems - 1 flags, so a count of 5 touches four items and a count of 0 touches none.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HandbetriebStruct
    {
      public int nAnzahlItems;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
      public byte[] aSichtbar;

      /// <summary>
      /// Allocates the 50-byte flag array.
      /// </summary>
      public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
      {
        nAnzahlItems = nAnzahlHandbetriebItems;
        aSichtbar = new byte[50];
      }
    }

    /// <summary>
    /// Groups all visibility data in the order VerriegelungenAuslesen consumes it: first nCOAnzahl
    /// CO blocks, then nPAAnzahl PA blocks, then time programs, then manual mode. The counts must
    /// not exceed the fixed array sizes of 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Verriegelungen
    {
      public int nCOAnzahl;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
      public COStruct[] astCOs;
      public int nPAAnzahl;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
      public PAStruct[] astPAs;
      public ZeitprogrammeStruct stZPs;
      public HandbetriebStruct stHandbetrieb;

      /// <summary>
      /// Builds all ten CO and ten PA entries plus the two sub-records up front, so nested arrays
      /// are never null whatever counts are later set.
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
    /// Two fixed-size byte tables marshalled back to back with Pack = 1, 17 bytes followed by 256
    /// bytes. None of the methods here read them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GlobalsStruct
    {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
      public byte[] anAAInputList;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
      public byte[] anInUseSensors;

      /// <summary>
      /// Allocates both arrays at their marshalled sizes.
      /// </summary>
      public GlobalsStruct(int size)
      {
        anAAInputList = new byte[17];
        anInUseSensors = new byte[256];
      }
    }

    /// <summary>
    /// Because Reglerabbild is a struct, passing it by value copies its fields, but
    /// aDatentraegerabbild is an array reference, so every method that writes into the image
    /// changes the caller's bytes. Assigning a new array or altering stSichtbarkeit inside a method
    /// would not reach the caller.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Reglerabbild
    {
      /// <summary>
      /// Every DB_ENTRY.nPos and every hard-coded offset below indexes straight into this array. An
      /// out-of-range position throws IndexOutOfRangeException, which the per-item catch blocks
      /// swallow.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
      public byte[] aDatentraegerabbild;

      public Verriegelungen stSichtbarkeit;
      public GlobalsStruct stGlobals;

      /// <summary>
      /// Allocates the image and all nested structures. An instance made with default(Reglerabbild)
      /// has a null image array, so instances must come from this constructor.
      /// </summary>
      public Reglerabbild(byte dummy)
      {
        aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
        stSichtbarkeit = new Verriegelungen(0, 0);
        stGlobals = new GlobalsStruct(0);
      }
    }

    /// <summary>
    /// SDC flag numbers stored without their '&amp;' prefix.
    /// ParameterWerteInAltesReglerabbildKopieren prefixes each one with '&amp;' and skips edited
    /// entries whose communicationItem equals one of the results, e.g. "&amp;10".
    /// </summary>
    public static List<string> lisKonsistenteFlagVar = new List<string> {
     "10",
     "11",
     "12",
     "100",
     "101",
     "111",
     "131",
     "132"
    };

    /// <summary>
    /// Old-entry Ids that the first pass of ParameterWerteInAltesReglerabbildKopieren skips
    /// entirely: no bit packing, no direct write and no queuing for the second pass.
    /// </summary>
    public static List<string> lisInKonsistenteFlagVar = new List<string> {
     "9",
     "13",
     "15",
     "16",
     "17"
    };

    /// <summary>
    /// SDC numbers that several items share with different ranges. Its length (10) also sizes the
    /// two-column bookkeeping tables that record the first item seen per SDC, and
    /// VerriegelungenAuslesen uses it to reset hidden PA parameters that carry a range error.
    /// </summary>
    private static int[] aDoppelteSDCEintraegeMitAndererRange =
    new int[] { 5, 9, 10, 22, 23, 24, 28, 29, 39, 40 };

    /// <summary>
    /// SDC numbers shared by several items with the same range.
    /// ParameterWerteInReglerabbildKopieren consults it, together with the list above, when
    /// deciding which duplicate's value gets written.
    /// </summary>
    private static int[] aDoppelteSDCEintraegeOhneAndererRange =
    new int[] { 3041, 3042, 3050, 3051, 3052, 3099, 3100, 3101, 17, 7193, 36, 7195 };

    /// <summary>
    /// Maps a nibble 0..15 to its uppercase hex digit, e.g. byte 0x3C becomes "3C", when ByteArray
    /// values are turned into text.
    /// </summary>
    private static readonly char[] HEX_TABLE =
      { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

    /// <summary>
    /// SDC numbers whose range-error and limit flags ErrorFlagsFBParameterUeberpruefen clears.
    /// </summary>
    private static int[] aSDCEintraegeFBParameterOhneRangeError =
    new int[] { 117, 118, 119 };

    /// <summary>
    /// Values are decoded before flags are set, so when the flag pass reads item values (the
    /// conversion switches after ANFANGWMZCONVERSION) it sees the ones just taken from the image.
    /// </summary>
    public static void ReglerdatenImportieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
    {
      ParameterWerteAuslesen(a_data, Regler, dbSPPTabelle);
      VerriegelungenAuslesen(a_data, Regler);
    }

    /// <summary>
    /// Reglerabbild nachbilden
    /// 
    /// </summary>
    /// <param name="a_data"></param>
    /// <param name="Regler"></param>
    /// <param name="dbSPPTabelle"></param>
    public static void ReglerAbbildGenerieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
    {
      // Fills every byte with 0xFF first, so any byte no item maps to keeps that fill value in the
      // exported image.
      int i = 0;

      for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)  // loeschen
      {
        Regler.aDatentraegerabbild[i] = 0xFF;
      }
      //Zeitprogramme =  0
      Regler.aDatentraegerabbild[0x04] = 0x00;
      Regler.aDatentraegerabbild[0x05] = 0x00;
      Regler.aDatentraegerabbild[0x06] = 0x00;
      Regler.aDatentraegerabbild[0x07] = 0x00;
      Regler.aDatentraegerabbild[0x08] = 0x00;
      Regler.aDatentraegerabbild[0x09] = 0x00;
      Regler.aDatentraegerabbild[0x0A] = 0x00;
      Regler.aDatentraegerabbild[0x0B] = 0x00;
      Regler.aDatentraegerabbild[0x0C] = 0x00;
      Regler.aDatentraegerabbild[0x0D] = 0x00;
      Regler.aDatentraegerabbild[0x0E] = 0x00;
      Regler.aDatentraegerabbild[0x0F] = 0x00;
      Regler.aDatentraegerabbild[0x10] = 0x00;
      Regler.aDatentraegerabbild[0x11] = 0x00;
      Regler.aDatentraegerabbild[0x12] = 0x00;
      Regler.aDatentraegerabbild[0x13] = 0x00;
      Regler.aDatentraegerabbild[0x14] = 0x00;
      Regler.aDatentraegerabbild[0x15] = 0x00;
      Regler.aDatentraegerabbild[0x16] = 0x00;
      Regler.aDatentraegerabbild[0x17] = 0x00;
      Regler.aDatentraegerabbild[0x18] = 0x00;

      // Bytes 0x143..0x148 (323..328) are zeroed as well. The old-image path ORs bits into bytes
      // 323..325, so these bytes must start at zero.
      Regler.aDatentraegerabbild[0x143] = 0;
      Regler.aDatentraegerabbild[0x144] = 0;
      Regler.aDatentraegerabbild[0x145] = 0;
      Regler.aDatentraegerabbild[0x146] = 0;
      Regler.aDatentraegerabbild[0x147] = 0;
      Regler.aDatentraegerabbild[0x148] = 0;

      // The XML file name comes from the first SDC protocol table's communication parameters. When
      // DatabaseFilename is absent, DatabaseFile with ".xml" appended is used instead.
      string path = a_data[0].database.currentMainTable.sdcProtcolTables[0].getCommunicationParameterValue("DatabaseFilename");
      if (path == null)
      {
        path = a_data[0].database.currentMainTable.sdcProtcolTables[0].getCommunicationParameterValue("DatabaseFile") + ".xml";
      }
      string topic = a_data[0].database.currentMainTable.sdcProtcolTables[0].getCommunicationParameterValue("Topic");


      XmlDocument xmlDoc = new XmlDocument();

      // The path is resolved one directory above ModuleDirectory. There is no catch in this
      // method, so a missing file or a missing XML node below stops the export before any item
      // value is copied.
      xmlDoc.Load(a_data[0].database.getAdditionalValue("ModuleDirectory").ToString() + "/../" + path);


      XmlNode root = xmlDoc.DocumentElement;
      // Selects the Geraeteliste whose Topic child equals the protocol's Topic. Its Tabelle child
      // holds the element name of the device table to search next.
      XmlNode geraeteliste = root.SelectSingleNode(string.Format("descendant::Geraeteliste[Topic='{0}']", topic));
      XmlNode tabelle = geraeteliste.SelectSingleNode("./Tabelle");
      // Inside that table, the entry with ID 130 supplies the byte position of the serial type.
      string serieltyppos =root.SelectSingleNode(string.Format("descendant::{0}[ID='130']", tabelle.InnerXml)).SelectSingleNode("./Position").InnerXml;
      int serieltpos = int.Parse(serieltyppos);
      // The value of parameter 130 is narrowed to UInt16, so a value outside 0..65535 throws
      // OverflowException here.
      UInt16 seriellType= Convert.ToUInt16(((ITreeItem)a_data[0].database.currentParameterTable.parameters[130]).intValue);
      byte[] aString = BitConverter.GetBytes(seriellType);
      // Writes the two bytes in the machine's byte order (low byte first on little-endian hosts),
      // matching how Int16Intel values are written.
      Array.Copy(aString, 0, Regler.aDatentraegerabbild, serieltpos, 2);

      // Item values are copied last, so any item whose position overlaps the bytes set above
      // overwrites them.
      ParameterWerteInReglerabbildKopieren(a_data, Regler, dbSPPTabelle);
    }

    public static void AltesReglerAbbildGenerieren(IList<ITreeItem> a_data, List<CommonFunctions.ParameterEntry> Olda_data,
      List<string> liEditierteWerteLautDatei, Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
    {
      // Performs the same 0xFF fill and zeroing as ReglerAbbildGenerieren, but skips the XML
      // serial-type step. Bytes 4..24 and 323..325 are the ones the old path ORs packed bits into,
      // so they must start at zero.
      int i = 0;

      for (i = 0; i < Konstanten.cnGroesseDTAbbild; i++)  // loeschen
      {
        Regler.aDatentraegerabbild[i] = 0xFF;
      }
      //Zeitprogramme =  0
      Regler.aDatentraegerabbild[0x04] = 0x00;
      Regler.aDatentraegerabbild[0x05] = 0x00;
      Regler.aDatentraegerabbild[0x06] = 0x00;
      Regler.aDatentraegerabbild[0x07] = 0x00;
      Regler.aDatentraegerabbild[0x08] = 0x00;
      Regler.aDatentraegerabbild[0x09] = 0x00;
      Regler.aDatentraegerabbild[0x0A] = 0x00;
      Regler.aDatentraegerabbild[0x0B] = 0x00;
      Regler.aDatentraegerabbild[0x0C] = 0x00;
      Regler.aDatentraegerabbild[0x0D] = 0x00;
      Regler.aDatentraegerabbild[0x0E] = 0x00;
      Regler.aDatentraegerabbild[0x0F] = 0x00;
      Regler.aDatentraegerabbild[0x10] = 0x00;
      Regler.aDatentraegerabbild[0x11] = 0x00;
      Regler.aDatentraegerabbild[0x12] = 0x00;
      Regler.aDatentraegerabbild[0x13] = 0x00;
      Regler.aDatentraegerabbild[0x14] = 0x00;
      Regler.aDatentraegerabbild[0x15] = 0x00;
      Regler.aDatentraegerabbild[0x16] = 0x00;
      Regler.aDatentraegerabbild[0x17] = 0x00;
      Regler.aDatentraegerabbild[0x18] = 0x00;

      Regler.aDatentraegerabbild[0x143] = 0;
      Regler.aDatentraegerabbild[0x144] = 0;
      Regler.aDatentraegerabbild[0x145] = 0;
      Regler.aDatentraegerabbild[0x146] = 0;
      Regler.aDatentraegerabbild[0x147] = 0;
      Regler.aDatentraegerabbild[0x148] = 0;

      // Hands the old entries, the list of ids edited in the file and the string-keyed SDC
      // dictionary to the old-format copier.
      ParameterWerteInAltesReglerabbildKopieren(a_data, Olda_data, liEditierteWerteLautDatei, Regler, dbSPPTabelle);
    }

    /// <summary>
    /// ParameterWerteAuslesen
    /// </summary>
    /// <param name="a_data"></param>
    /// <param name="Regler"></param>
    /// <param name="dbSPPTabelle"></param>
    public static void ParameterWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
    {
      // Holds the SDC number resolved for the current item, or -1 when neither the item nor a
      // replacement gives one.
      int currentSDC = -1;
      CBaseDatabase database = (CBaseDatabase)a_data[0].database;
      Dictionary<int,string> Replacements = null;
      // Without a selected main protocol there are no positions to read, so item values stay as
      // they are.
      if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
      {
        return;
      }
      IDictionary<int, IBaseParameter> parameters = database.versionTableInternal.currentParameterTable.parameters;
      // In Convert mode a replacement table stored in the AppDomain maps parameter id to SDC
      // number. It is used for items that lack their own communicationItem.
      TTV4Action action = (database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
      if (parameters != null && action == TTV4Action.Convert)
      {
        //Replacements des Datentraegerabbilds bei Geraetedatei->tv4 Konvertierung
        Replacements = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
      }
      // Each item is handled inside its own try block, so a missing dictionary key, a bad subtype
      // or an out-of-range position skips only that item and leaves its Value unchanged.
      for (int i = 0; i < a_data.Count; i++)
      {
        try
        {
          if (a_data[i] is IBaseParameter)
          {
            int id = (a_data[i] as IBaseParameter).id;
            // The item's own communicationItem takes precedence, and the replacement table is
            // consulted only when it is null. Items with neither are skipped.
            currentSDC = a_data[i].communicationItem != null ? Convert.ToInt32(a_data[i].communicationItem) : -1;
            if (currentSDC == -1 && Replacements != null && Replacements.ContainsKey(id) && Replacements[id] != null)
              currentSDC = Convert.ToInt32(Replacements[id]);
            if(currentSDC != -1 || a_data[i].communicationItem != null)
            { 
              DB_ENTRY stDb;

              if (currentSDC != -1)
                stDb = Utility.GetXMLData(currentSDC, dbSPPTabelle);
              else
                stDb = GetXMLData(a_data[i], dbSPPTabelle); //SDC Eintrag holen
              // strType is stored as text and parsed into the DataType enum, which selects the
              // decoding case below.
              DataType nDatentyp = (DataType)(int.Parse(stDb.strType)); //Datentyp holen
              int ByteSize = 0;                    //fuer Ascii-Format
              int BitNumIdxBool = 0;               //fuer Bit-Format.
              int BitMask = 0;                     //fuer Bit-Format
              int wPosIdx = 0;                     //fuer Bit-Format/wMaskenIdx
              int week = 0;
              double doubleData = 0;               //fuer Bit-Format
              int DayOfYearMaskPosIdx = 99999;      //fuer Schaltuhr, OffsetaktiveTage,Tage


              // The subtype string means different things per type: a byte length for Text and
              // ByteArray, a selector for ByteWMZ1ModeOrTariff, "bit,position" for
              // ErrMsgCodeFrom2Reg, and a bit index for everything else.
              if (stDb.strSubType != "") // fuer alle, die weitere Infos haben => ASCII/Hex, Bit
              {
                if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                  ByteSize = int.Parse(stDb.strSubType);
                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)  //OfsetAktiveTage.Tage
                  week = int.Parse(stDb.strSubType);
                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                {
                  // Here wPosIdx only holds the comma's index. For subtype "3,120" it yields bit 3
                  // (mask 8) and a second word at position 120.
                  wPosIdx = stDb.strSubType.IndexOf(',');
                  DayOfYearMaskPosIdx = int.Parse(stDb.strSubType.Substring(wPosIdx + 1));
                  BitNumIdxBool = int.Parse(stDb.strSubType.Substring(0, wPosIdx));
                  BitMask = 0x1 << BitNumIdxBool;
                }
                else
                {
                  // Bit indexes up to 15 work, because the bit cases below read a 16-bit word
                  // starting at nPos.
                  BitNumIdxBool = int.Parse(stDb.strSubType);
                  BitMask = 0x1 << BitNumIdxBool;
                }
              }
              short myDouble = 0;
              switch (nDatentyp)
              {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                  // The raw byte becomes the decimal value string, e.g. 0x2A gives "42".
                  a_data[i].Value = Regler.aDatentraegerabbild[stDb.nPos].ToString();
                  break;
                case DataType.BitsInByte:
                  // Reads two bytes as a little-endian short, masks and shifts. With bit 9 and
                  // bytes 0x00, 0x02 the word is 0x0200, and (0x0200 & 0x200) >> 9 gives 1. nPos
                  // must therefore not be the last byte of the image.
                  myDouble = (short)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stDb.nPos) & BitMask) >> BitNumIdxBool);
                  a_data[i].Value = myDouble.ToString();
                  break;
                case DataType.ErrMsgCodeFrom2Reg:
                  {
                    myDouble = 0;
                    // Combines the same bit from two words: a clear bit at the second position
                    // gives 2, otherwise the result is the bit at nPos. This mirrors the encoder,
                    // which writes 2 as (0,0), 1 as (1,1) and 0 as (0,1).
                    short nValSperr = (short)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stDb.nPos) & BitMask) >> BitNumIdxBool);
                    short nValEntsperr = (short)((BitConverter.ToInt16(Regler.aDatentraegerabbild, DayOfYearMaskPosIdx) & BitMask) >> BitNumIdxBool);
                    if (nValEntsperr == 0)
                      myDouble = 2;
                    else
                      myDouble = nValSperr;
                    a_data[i].Value = myDouble.ToString();
                    break;
                  }
                case DataType.ByteWMZ1ModeOrTariff:   //OfsetaktiveTage.Tag
                  {
                    // A selector of 1 returns the low seven bits. Any other selector returns bit 7
                    // unshifted, so that value is either 0 or 128.
                    if (week == 1)//Tage
                      a_data[i].Value = (Regler.aDatentraegerabbild[stDb.nPos] & 0x7F).ToString();
                    else//OfsetaktiveTage
                      a_data[i].Value = (Regler.aDatentraegerabbild[stDb.nPos] & 0x80).ToString();
                  }
                  break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg: //same as UNI16
                  // Read as unsigned, so 0xFFFF gives "65535" rather than -1.
                  int data = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDb.nPos);
                  a_data[i].Value = data.ToString();
                  break;
                case DataType.ByteTemp:
                  int ndata = Regler.aDatentraegerabbild[stDb.nPos];
                  // Bytes 0..234 map to -30..204 and bytes 235..255 wrap to -50..-30. For example
                  // 40 gives 10 and 250 gives -35, and the encoders invert this exactly.
                  data = ((ndata >= 0) && (ndata <= 234)) ? (ndata - 30) : (ndata - 285);
                  a_data[i].Value = data.ToString();
                  break;
                case DataType.ByteRoomRef: //same as UNI16/2
                  // Stored in half units, e.g. 41 gives 20.5. ToString uses the current culture,
                  // so the decimal separator can be a comma.
                  doubleData = Regler.aDatentraegerabbild[stDb.nPos] / 2.0;
                  a_data[i].Value = doubleData.ToString();
                  break;

                case DataType.DayOfYear:  //  same as uni16
                  uint uidatum = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDb.nPos);
                  string strDatePar = "";
                  // High byte is the month and low byte is the day, converted to a day-of-year
                  // count. For 0x0305 that is 31 + 28 + 5 = 64 in a non-leap current year.
                  SetDayOfYear((int)((uidatum >> 8) & 0x00FF), (int)(uidatum & 0x00FF), ref strDatePar);
                  a_data[i].Value = strDatePar;
                  break;

                case DataType.Text: //bei Datentyp 15 im sdc-Eintrag wird subType die Buchstaben mitgeliefert
                  // Decodes ByteSize ASCII bytes and trims NUL characters from both ends, which
                  // undoes the zero padding the encoders add.
                  string strAscii = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stDb.nPos, ByteSize).Trim(new char[] { '\0' });
                  a_data[i].Value = strAscii;
                  break;

                case DataType.ByteArray:  //bei Datentyp 16 im sdc-Eintrag wird subType auch die Buchstaben mitgeliefert
                  // Produces two uppercase hex digits per byte, e.g. bytes 0x01, 0xAB give "01AB".
                  StringBuilder dataString = new StringBuilder(ByteSize * 2);
                  for (int k = 0; k < ByteSize; k++)
                  {
                    byte valueByte = Regler.aDatentraegerabbild[k + stDb.nPos];
                    dataString.Append(HEX_TABLE[valueByte >> 4]);
                    dataString.Append(HEX_TABLE[valueByte & 0x0F]);
                  }
                  a_data[i].Value = dataString.ToString();
                  break;
                // Types without a case here leave the item's value unchanged.
                default:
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
    /// ParameterWerteInReglerabbildKopieren
    /// </summary>
    /// <param name="a_data"></param>
    /// <param name="Regler"></param>
    /// <param name="dbSPPTabelle"></param>
    public static void ParameterWerteInReglerabbildKopieren(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
    {
      // Holds the item whose value is finally written. For duplicated SDC numbers it can be
      // replaced by another item with the same SDC.
      IBaseParameter paramToBeCopied;
      // Column 0 marks that an item with the j-th duplicated SDC has already been seen, and column
      // 1 stores that item's index in a_data, so later items with the same SDC can be compared
      // with it.
      int[,] saParameterIndexArraywerte = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];
      IOperatingMode opmode = (IOperatingMode)(a_data[0].database.getAdditionalValue("OperatingMode"));
      TTV4Action action = opmode.getAction();
      // With no main protocol selected there are no positions, so the image is left as it is.
      if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)//nothing to copy if no main device selected
      {
        return;
      }
      for (int i = 0; i < a_data.Count; i++)
      {
        try
        {
          if (a_data[i] is IBaseParameter)
          {
            // Items without an SDC, or with SDC "0", have no place in the image.
            if (a_data[i].communicationItem != null && a_data[i].communicationItem != "0")
            {
              DB_ENTRY stDb = new DB_ENTRY();
              stDb = GetXMLData(a_data[i], dbSPPTabelle); //SDC Eintrag holen
              // int.Parse throws on a non-numeric communicationItem. The catch below then skips
              // the item.
              int SDC = int.Parse(a_data[i].communicationItem);
              DataType nDatentyp = (DataType)(int.Parse(stDb.strType)); //Datentyp holen
              int ByteSize = 0;                    //fuer Ascii-Format
              int BitNumIdxBool = 0;               //fuer Bit-Format.
              int BitMask = 0;                     //fuer Bit-Format
              int wPosIdx = 0;                     //fuer Bit-Format/wMaskenIdx
              int week = 0;
              double doubleData = 0;               //fuer Bit-Format
              int DayOfYearMaskPosIdx = 99999;      //fuer Schaltuhr, OffsetaktiveTage,Tage


              if (stDb.strSubType != "") // fuer alle, die weitere Infos haben => ASCII/Hex, Bit
              {
                if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                  ByteSize = int.Parse(stDb.strSubType);
                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)  //OfsetAktiveTage.Tage
                  week = int.Parse(stDb.strSubType);
                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                {
                  // Unlike the decoders, wPosIdx holds the bit index here, and the comma position
                  // is kept separately. For "3,120" the bit is 3 and the second word starts at
                  // 120.
                  int commaPos = stDb.strSubType.IndexOf(',');
                  DayOfYearMaskPosIdx = int.Parse(stDb.strSubType.Substring(commaPos + 1));
                  wPosIdx = int.Parse(stDb.strSubType.Substring(0, commaPos));
                  BitMask = 0x1 << wPosIdx;
                }
                else
                {
                  wPosIdx = int.Parse(stDb.strSubType);
                  BitMask = 0x1 << wPosIdx;
                }
              }

              // Only the duplicate handling below can clear this flag. Items with unique SDCs are
              // always written.
              bool editable = true;
              paramToBeCopied = (IBaseParameter)(a_data[i]);
              byte newByte = 0;

              // Duplicate bookkeeping applies only to items that carry FlagHide or FlagVisible.
              // Other items skip it and keep editable true.
              if (((a_data[i].parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
                || ((a_data[i].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
              {
                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                {

                  if (SDC == aDoppelteSDCEintraegeMitAndererRange[j])
                  {//if double entry
                    editable = false;
                    // The first such item with a duplicated SDC is not written. Its index is
                    // remembered so that the next item with the same SDC decides what goes into
                    // the image.
                    if (saParameterIndexArraywerte[j, 0] == 0)
                    {//type
                      saParameterIndexArraywerte[j, 0] = 1;
                      saParameterIndexArraywerte[j, 1] = i;
                    }
                    else
                    {
                      // A later item with the same SDC is written. A third or later item is again
                      // compared with the first one recorded.
                      editable = true;
                      if (a_data[i].intValue != (a_data[saParameterIndexArraywerte[j, 1]]).intValue)//compare values
                      {
                        // When the later item still holds its default while the first differs, it
                        // takes over the first item's value before encoding, provided the SDC is
                        // not in the same-range list.
                        if (a_data[i].intValue == Convert.ToInt32(a_data[i].defaultValue))
                        {
                          if (!aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(SDC))
                            a_data[i].intValue = (a_data[saParameterIndexArraywerte[j, 1]]).intValue;
                        }
                        else
                        {//if a_data[i] not default but value contained in not valid array so use myListTreeItems value
                          if (aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(SDC))
                          {
                            if (!((a_data[saParameterIndexArraywerte[j, 1]].parameterFlags & TParameterFlags.FlagVisible) == TParameterFlags.FlagVisible))
                              (a_data[saParameterIndexArraywerte[j, 1]]).Value = (a_data[i]).Value;
                          }
                        }
                      }
                    }
                  }
                }
              }

              // Both duplicate lists route through a search over all items with the same
              // communicationItem string.
              if (editable)
              {
                if (aDoppelteSDCEintraegeMitAndererRange.AsEnumerable().Contains(SDC) || aDoppelteSDCEintraegeOhneAndererRange.AsEnumerable().Contains(SDC))
                {
                  //bei mehrfach vorhandenem SDC-Eintrag den abweichenden, aenderbaren Wert verwenden
                  IEnumerable<ITreeItem> sameSdcItems = a_data.Where(c => c is IBaseParameter && ((ITreeItem)(c as IBaseParameter)).communicationItem == ((ITreeItem)paramToBeCopied).communicationItem);
                  // When more than one item shares the SDC and some hold a different Value, the
                  // first of those with any flag other than FlagHide set is written instead. If
                  // none qualifies, First() throws, the exception is ignored and the current item
                  // stays the source.
                  if (sameSdcItems.Count() > 1)
                  {
                    IEnumerable<ITreeItem> differentValues = sameSdcItems.Where(x => ((ITreeItem)(x as IBaseParameter)).Value != ((ITreeItem)paramToBeCopied).Value);
                    if (differentValues.Count() > 0)
                    {
                      IEnumerable<ITreeItem> changeableItems = differentValues.Where(s => (s.parameterFlags & ~TParameterFlags.FlagHide) != 0);
                      try
                      {
                        paramToBeCopied = (IBaseParameter)changeableItems.First();
                      }
                      catch
                      {
                      }
                    }
                  }
                }
                switch (nDatentyp)
                {
                  case DataType.Byte:
                  case DataType.ByteNoOffset:
                    // Values 0..255 go straight in.
                    try
                    {
                      newByte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                      Regler.aDatentraegerabbild[stDb.nPos] = newByte;
                    }
                    catch (OverflowException)
                    {
                      int intValue = ((ITreeItem)paramToBeCopied).intValue;
                      // An overflowing value is split only in LoadFile mode for parameter id 6. In
                      // every other overflow case newByte is still 0, so 0 is written.
                      if ((action == TTV4Action.LoadFile) && (paramToBeCopied.id == 6) && (intValue > 255))
                      {
                        int highPart = 0;
                        if (intValue >= 4096)
                        {
                          // For 4096 and above, the low byte is taken and the bits from 12 up shifted by
                          // 12. For example, 5000 gives 136 and a high part of 1.
                          newByte = Convert.ToByte(intValue & 0xFF);
                          highPart = (intValue & ~0xFFF) >> 12;
                        }
                        else
                        {
                          newByte = Convert.ToByte(intValue & 0xFF);
                          // Values 256..4095 keep the low byte and move bits 8 and up into the
                          // high part, e.g. 300 gives 44 and a high part of 1.
                          highPart = (intValue & ~0xFF) >> 8;
                        }
                        // The high part goes into the intValue of the item with id 8. That item's
                        // own byte reflects it in this pass only if it comes after this item in
                        // a_data.
                        IEnumerable<ITreeItem> highItems = a_data.Where(c => c is IBaseParameter && (c as IBaseParameter).id == 8);
                        if (highItems.Count() > 0)
                        {
                          highItems.First().intValue = highPart;
                        }
                      }
                      Regler.aDatentraegerabbild[stDb.nPos] = newByte;
                    }
                    break;
                  case DataType.BitsInByte:
                    // Bits above 7 need a 16-bit read-modify-write across nPos and nPos + 1. Lower
                    // bits change only the byte at nPos. In both cases the target bit is cleared
                    // first, so the value is expected to be 0 or 1.
                    if (wPosIdx > 7)
                    {
                      int wTempMask = 0;
                      newByte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                      wTempMask = Regler.aDatentraegerabbild[stDb.nPos];
                      wTempMask += (Regler.aDatentraegerabbild[stDb.nPos + 1] << 8);
                      wTempMask &= (~BitMask);
                      wTempMask |= (newByte << wPosIdx);
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)wTempMask;
                      Regler.aDatentraegerabbild[stDb.nPos + 1] = (byte)(wTempMask >> 8);
                    }
                    else
                    {
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & ~BitMask);
                      newByte = Convert.ToByte(((ITreeItem)paramToBeCopied).intValue);
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | (newByte << wPosIdx));
                    }
                    break;
                  case DataType.ErrMsgCodeFrom2Reg:
                    {
                      int connectBit1 = 0;
                      int connectBit2 = 0;

                      // The three checks map a value of 2, 1 or 0 to the bit pair for the two
                      // words. Any other byte value leaves both bits 0, which reads back as 2.
                      if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 2)//if aktivbefehl==2 => clear both bits
                      {
                        connectBit1 = 0;
                        connectBit2 = 0;
                      }

                      if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 1)//if aktivbefehl==1 => set both bits
                      {
                        connectBit1 = 1;
                        connectBit2 = 1;
                      }

                      if (Convert.ToByte(((ITreeItem)paramToBeCopied).intValue) == 0)//if aktivbefehl==0 => clear first bit and set second bit
                      {
                        connectBit1 = 0;
                        connectBit2 = 1;
                      }

                      // The same bit index is cleared and set in both the word at nPos and the
                      // word at the second position from the subtype.
                      if (wPosIdx > 7)
                      {
                        int wTempMask1 = 0;
                        int wTempMask2 = 0;

                        wTempMask1 = Regler.aDatentraegerabbild[stDb.nPos];
                        wTempMask1 += (Regler.aDatentraegerabbild[stDb.nPos + 1] << 8);

                        wTempMask2 = Regler.aDatentraegerabbild[DayOfYearMaskPosIdx];
                        wTempMask2 += (Regler.aDatentraegerabbild[DayOfYearMaskPosIdx + 1] << 8);

                        wTempMask1 &= (~BitMask);
                        wTempMask2 &= (~BitMask);


                        wTempMask1 |= (connectBit1 << wPosIdx);
                        wTempMask2 |= (connectBit2 << wPosIdx);

                        Regler.aDatentraegerabbild[stDb.nPos] = (byte)wTempMask1;
                        Regler.aDatentraegerabbild[stDb.nPos + 1] = (byte)(wTempMask1 >> 8);
                        Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] = (byte)wTempMask2;
                        Regler.aDatentraegerabbild[DayOfYearMaskPosIdx + 1] = (byte)(wTempMask2 >> 8);
                      }
                      else
                      {
                        Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & ~BitMask);
                        Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] = (byte)(Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] & ~BitMask);

                        Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | (connectBit1 << wPosIdx));
                        Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] = (byte)(Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] | (connectBit2 << wPosIdx));
                      }

                      break;
                    }
                  case DataType.ByteWMZ1ModeOrTariff:  //OfsetaktiveTage.Tag
                    // Selector 1 keeps bit 7 and ORs the value into the rest. Otherwise the low
                    // seven bits are kept and the value is ORed in as given, so it must be 0 or
                    // 128 to read back unchanged.
                    if (week == 1) // Tage
                    {
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & 0x80);
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                    }
                    else//offsetaktivetage
                    {
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & 0x7F);
                      Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | Convert.ToByte(((ITreeItem)paramToBeCopied).intValue));
                    }
                    break;

                  case DataType.Int16Intel:
                  case DataType.Int16IntelMDBReg: //-    same as UNI16
                    // Negative values or values above 65535 throw here, and the catch leaves both
                    // bytes untouched.
                    UInt16 MyWord = Convert.ToUInt16(((ITreeItem)paramToBeCopied).intValue);
                    byte[] aString = BitConverter.GetBytes(MyWord);
                    Array.Copy(aString, 0, Regler.aDatentraegerabbild, stDb.nPos, 2);
                    break;
                  case DataType.ByteTemp:
                    // Inverse of the decoder: -30..204 map to 0..234 and lower values wrap, e.g.
                    // -35 gives 250. Values outside -50..204 produce a number that is not a byte,
                    // so Convert.ToByte throws and the byte stays as it was.
                    int ofs = Convert.ToInt16(((ITreeItem)paramToBeCopied).intValue);
                    int nVal = ((ofs >= -30) && (ofs <= 204)) ? (ofs + 30) : (ofs + 285);
                    Regler.aDatentraegerabbild[stDb.nPos] = Convert.ToByte(nVal);
                    break;

                  case DataType.ByteRoomRef:  //same as UNI16/2
                    // Doubles the value and truncates toward zero, e.g. 20.7 gives 41, which reads
                    // back as 20.5. Values above 127.5 overflow the byte and are skipped.
                    doubleData = ((ITreeItem)paramToBeCopied).doubleValue;
                    int nVa = (int)(doubleData * 2);
                    Regler.aDatentraegerabbild[stDb.nPos] = Convert.ToByte(nVa);
                    break;
                  case DataType.DayOfYear:    //same as uni16
                    // GetDate turns a day-of-year number into month << 8 | day. Only the two low
                    // bytes of the four-byte int are copied.
                    int wPara = GetDate(((ITreeItem)paramToBeCopied).Value);
                    byte[] wParaArr = BitConverter.GetBytes(wPara);
                    Array.Copy(wParaArr, 0, Regler.aDatentraegerabbild, stDb.nPos, 2);
                    break;

                  case DataType.Text:
                    // Non-ASCII characters become '?' in the encoding. The loop writes exactly
                    // ByteSize bytes, padding with zero.
                    byte[] bufferString = Encoding.ASCII.GetBytes(((ITreeItem)paramToBeCopied).Value);
                    for (int k = 0; k < ByteSize; k++)
                    {
                      // Fehler abgefangen [6.10.9.7-1], war ueber ((ITreeItem)paramToBeCopied).Value.Length
                      Regler.aDatentraegerabbild[stDb.nPos + k] = (k < bufferString.Length) ? bufferString[k] : (byte)0;
                    }
                    break;
                  case DataType.ByteArray:
                    // Short hex strings are padded with '0' on the right to ByteSize * 2 digits,
                    // and longer ones are cut off, e.g. "1A" with ByteSize 2 becomes "1A00". An
                    // invalid pair throws partway through, and bytes already written stay.
                    var hex = ((ITreeItem)paramToBeCopied).Value;
                    var l = hex.Length;
                    for(int k = l; k < ByteSize * 2; ++k)
                    {
                      hex += "0";
                    }
                    for (int k = 0; k < ByteSize; k++)
                    {
                      Regler.aDatentraegerabbild[stDb.nPos + k] = Convert.ToByte(hex.Substring(k * 2, 2), 16);
                    }
                    break;
                  default:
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
    /// Methode für rueckwaertskompatiblen OFFLINE betrieb
    /// Specific method for old OFFLINE mode
    /// Kopie der vorhergehenden Methode
    /// Originaly - copy of the upper method
    /// Mit Anpassungen in den Berechnungen ,
    /// da die Aktuell im Sdc eingetrageen Werte und Positionen nicht mehr mit den alten Version dieses Files kompatibel sind.
    /// With modifications to psoitions calculations
    /// because current values and positions from Sdc are not compatibles with old data. 
    /// </summary>
    /// <param name="a_data"></param>
    /// <param name="Regler"></param>
    /// <param name="dbSPPTabelle"></param>
    public static void ParameterWerteInAltesReglerabbildKopieren(IList<ITreeItem> a_data, List<CommonFunctions.ParameterEntry> Olda_data, List<string> liEditierteWerteLautDatei,
      Reglerabbild Regler, Dictionary<string, DB_ENTRY> dbSPPTabelle)
    {
      List<CommonFunctions.ParameterEntry> myListType1 = new List<CommonFunctions.ParameterEntry>(); //for type !char[]
      List<CommonFunctions.ParameterEntry> myListType2 = new List<CommonFunctions.ParameterEntry>();
      // First pass: entries are either packed as bits into fixed bytes, written directly when
      // their SDC entry allows offline access, or queued for the second pass when the file marks
      // them as edited.
      for (int i = 0; i < Olda_data.Count; i++)
      {
        try
        {
          // The value comes from the current parameter table, looked up by the old entry's Id. An
          // unknown Id throws and the catch skips the entry.
          string myValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(Olda_data[i].Id)]).Value;
          string myValueOriginal = myValue;
          // Integer types get the integer part of a decimal string. A ".999" fraction rounds up,
          // e.g. "12.999" gives "13" and "12.5" gives "12". The untouched string is kept for
          // ByteRoomRef and Text.
          if (myValue.Contains("."))
          {
            if (myValue.Contains(".999"))
            {
              myValue = (int.Parse(myValue.Substring(0, myValue.IndexOf("."))) + 1).ToString();
            }
            else
            {
              myValue = myValue.Substring(0, myValue.IndexOf("."));
            }
          }
          int index = int.Parse(Olda_data[i].Id);

          // Ids in this list fall into the empty branch and are not written.
          if (lisInKonsistenteFlagVar.Contains(Olda_data[i].Id))
          {
          }
          else
          
          if ((index > 300) && (index < 324))
          {
            // Ids 301..323 give bit offsets 1..23 starting at byte 4. For example 309 gives offset
            // 9, byte 4 + 9 / 8 = 5, bit 9 % 8 = 1. The other ranges below follow the same scheme
            // with their own base bytes.
            int wPosIdx = (index - 300);
            int wGlobalsBytePos = 4 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;

            // Bits are only ORed in and never cleared, so the target bytes must start at zero.
            // Values other than 0 and 1 spill into neighbouring bits.
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 400) && (index < 424))
          {
            int wPosIdx = (index - 400);
            int wGlobalsBytePos = (7 + (wPosIdx) / 8);
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 600) && (index < 624))
          {
            int wPosIdx = (index - 600);
            int wGlobalsBytePos = 10 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 700) && (index < 724))
          {
            int wPosIdx = (index - 700);
            int wGlobalsBytePos = 13 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 800) && (index < 824))
          {
            int wPosIdx = (index - 800);
            int wGlobalsBytePos = 16 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 900) && (index < 924))
          {
            int wPosIdx = (index - 900);
            int wGlobalsBytePos = 19 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 1000) && (index < 1024))
          {
            int wPosIdx = (index - 1000);
            int wGlobalsBytePos = 22 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else if ((index > 2412) && (index < 2436))
          {
            int wPosIdx = (index - 2412);
            // Ids 2413..2435 pack into bytes 323..325, the zeroed bytes starting at 0x143.
            int wGlobalsBytePos = 323 + (wPosIdx) / 8;
            int wGlobalsBitPos = (wPosIdx) % 8;
            Regler.aDatentraegerabbild[wGlobalsBytePos] |= (byte)((int.Parse(myValue)) << (wGlobalsBitPos));
          }
          else
          {
            // Entries edited in the file are queued for the second pass. They can still be written
            // here as well, and the later write wins.
            if (liEditierteWerteLautDatei.Contains(index.ToString()))
            {
              myListType2.Add(Olda_data[i]);
            }
            // The old path keys its dictionary by the communicationItem string, not by an int.
            if (dbSPPTabelle.ContainsKey(Olda_data[i].communicationItem))
            {
              DB_ENTRY stDb = dbSPPTabelle[Olda_data[i].communicationItem];
              if (stDb.bOfflineWrite || stDb.bOfflineRead)
              {
                string SDCbits = Olda_data[i].communicationItem;
                DB_ENTRY stDbBits = dbSPPTabelle[SDCbits];
                DataType nDatentypBits = (DataType)(int.Parse(stDbBits.strType)); //Datentyp holen
                // ByteRoomRef and Text get the unrounded string, so "20.5" keeps its half and text
                // keeps any dots.
                InsertItemToOldAbbild(nDatentypBits, (nDatentypBits == DataType.ByteRoomRef || nDatentypBits == DataType.Text) ? myValueOriginal : myValue, stDbBits, Regler, Olda_data[i]);
              }
            }
            else
            {
              myListType1.Add(Olda_data[i]);
            }
          }
        }
        catch (Exception)
        {

        }
      }
      // Builds "&10", "&11" and so on, matching the '&'-prefixed form that edited entries use when
      // they refer to another entry.
      List<string> FlagsKonsistenetVarStrings = new List<string>();
      for (int i = 0; i < lisKonsistenteFlagVar.Count; i++)
      {
        FlagsKonsistenetVarStrings.Add(string.Format("&{0}", lisKonsistenteFlagVar[i]));
      }
      // Second pass: rewrites each edited entry after all first-pass writes, so an edited value
      // overrides anything written earlier at the same position.
      for (int i = 0; i < myListType2.Count; i++)
      {
        try
        {
        if (!FlagsKonsistenetVarStrings.Contains(myListType2[i].communicationItem))
        {
          // Recomputes the value string exactly as in the first pass.
          string myValue = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[int.Parse(myListType2[i].Id)]).Value;
          string myValueOriginal = myValue;
          if (myValue.Contains("."))
          {
            if (myValue.Contains(".999"))
            {
              myValue = (int.Parse(myValue.Substring(0, myValue.IndexOf("."))) + 1).ToString();
            }
            else
            {
              myValue = myValue.Substring(0, myValue.IndexOf("."));
            }
          }
          // Direct SDC entries are written again only when offline write is allowed. Offline read
          // alone is not enough here.
          if (dbSPPTabelle.ContainsKey(myListType2[i].communicationItem))
          {
            DB_ENTRY stDb = dbSPPTabelle[myListType2[i].communicationItem];
            if (stDb.bOfflineWrite)
            {
              string SDCbits = myListType2[i].communicationItem;
              DB_ENTRY stDbBits = dbSPPTabelle[SDCbits];
              DataType nDatentypBits = (DataType)(int.Parse(stDbBits.strType)); //Datentyp holen
              InsertItemToOldAbbild(nDatentypBits, (nDatentypBits == DataType.ByteRoomRef || nDatentypBits == DataType.Text) ? myValueOriginal : myValue, stDbBits, Regler, myListType2[i]);
            }
          }
          else
          {
            // A communicationItem such as "&123" refers to the old entry with Id "123". That
            // entry's SDC supplies position and type, while the value still comes from this entry.
            string Id_new = myListType2[i].communicationItem.Replace("&", "");
            for (int j = 0; j < Olda_data.Count; j++)
            {
              if (Olda_data[j].Id == Id_new)
              {
                string Id_new_sdc = Olda_data[j].communicationItem;
                if (dbSPPTabelle.ContainsKey(Id_new_sdc))
                {
                  DB_ENTRY stDb = dbSPPTabelle[Id_new_sdc];
                  if (stDb.bOfflineWrite)
                  {
                    DataType nDatentypBits = (DataType)(int.Parse(stDb.strType)); //Datentyp holen
                    InsertItemToOldAbbild(nDatentypBits, (nDatentypBits == DataType.ByteRoomRef || nDatentypBits == DataType.Text) ? myValueOriginal : myValue, stDb, Regler, myListType2[i]);
                  }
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
    /// Encodes one value string into the image at dbEntry.nPos according to nDatentyp. Unlike the
    /// item-based encoders, it parses the value from text and reads lengths and bit indexes from
    /// dbEntry itself.
    /// </summary>
    private static void InsertItemToOldAbbild(DataType nDatentyp, string sValue, DB_ENTRY dbEntry, Reglerabbild Regler, CommonFunctions.ParameterEntry Olda_data)
    {
      byte newByte = 0;
      switch (nDatentyp)
      {
        case DataType.Byte:
        case DataType.ByteNoOffset:
          // A string containing any letter a-f or A-F is parsed as hex, otherwise as decimal. So
          // "1A" gives 26, while "10" stays decimal 10.
          if (!(sValue.IndexOfAny(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F' }) == -1))
          {
            newByte = Convert.ToByte(sValue, 16);
          }
          else
          {
            newByte = Convert.ToByte(sValue);
          }
          Regler.aDatentraegerabbild[dbEntry.nPos] = newByte;
          break;
        case DataType.BitsInByte:
          // The bit index is parsed from the subtype on every call. Bits above 7 use a 16-bit
          // read-modify-write across two bytes.
          int wPosIdx = int.Parse(dbEntry.strSubType);
          int BitMask = 0x1 << wPosIdx;
          if (wPosIdx > 7)
          {
            int wTempMask = 0;
            newByte = Convert.ToByte(sValue);
            wTempMask = Regler.aDatentraegerabbild[dbEntry.nPos];
            wTempMask += (Regler.aDatentraegerabbild[dbEntry.nPos + 1] << 8);
            wTempMask &= (~BitMask);
            wTempMask |= (newByte << wPosIdx);
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)wTempMask;
            Regler.aDatentraegerabbild[dbEntry.nPos + 1] = (byte)(wTempMask >> 8);
          }
          else
          {
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & ~BitMask);
            newByte = Convert.ToByte(sValue);
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | (newByte << wPosIdx));
          }
          break;
        // Only old Ids 832 and 856 are encoded. 832 keeps bit 7 and ORs into the low bits, 856
        // keeps the low seven bits and ORs into bit 7. Any other Id leaves the byte unchanged.
        case DataType.ByteWMZ1ModeOrTariff:
          // negativer Aktivbefehl = 1, positiver Aktivbefehl = 0          
          if (Olda_data.Id == "832")
          {
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (0x80));
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
          }

          // aktiv bei Wochentag 1/2... = 1, nicht aktiv = 0          
          if (Olda_data.Id=="856")
          {
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] & (0x7F));
            Regler.aDatentraegerabbild[dbEntry.nPos] = (byte)(Regler.aDatentraegerabbild[dbEntry.nPos] | Convert.ToByte(sValue));
          }
          
          break;

        case DataType.Int16Intel:
        case DataType.Int16IntelMDBReg: //same as UNI16
          // The value is range-checked as UInt16 but stored in an int, so GetBytes returns four
          // bytes, of which the first two (low word on little-endian hosts) are copied.
          int MyWord = Convert.ToUInt16(sValue);
          byte[] aString = BitConverter.GetBytes(MyWord);
          Array.Copy(aString, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
          break;

        case DataType.ByteTemp:
          int newVal = Convert.ToInt16(sValue);
          // Same temperature offset mapping as the item encoders, e.g. "-35" gives 250.
          int newValue1 = ((newVal >= -30) && (newVal <= 204)) ? (newVal + 30) : (newVal + 285);
          Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(newValue1);
          break;

        case DataType.ByteRoomRef: //same as UNI16/2
          // Parsed with the invariant culture, so "20.5" gives 41 regardless of the user's locale.
          double fVal = Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
          int myValue1 = (int)(fVal * 2);
          Regler.aDatentraegerabbild[dbEntry.nPos] = Convert.ToByte(myValue1);
          break;
        case DataType.DayOfYear:    //same as uni16
          int wFinalValue = GetDate(sValue);
          byte[] arrTemp = BitConverter.GetBytes(wFinalValue);
          Array.Copy(arrTemp, 0, Regler.aDatentraegerabbild, dbEntry.nPos, 2);
          break;
        case DataType.Text:
          // Byte count comes from the subtype. Shorter text is zero-padded and longer text is cut.
          int wLength = int.Parse(dbEntry.strSubType);
          byte[] bufferString = System.Text.Encoding.ASCII.GetBytes(sValue);
          for (int k = 0; k < wLength; k++)
          {
            Regler.aDatentraegerabbild[dbEntry.nPos + k] = (k < bufferString.Length) ? bufferString[k] : (byte)0;
          }
          break;
        case DataType.ByteArray:
          // Same right-padding with '0' and pairwise hex parsing as in the item encoders.
          wLength = int.Parse(dbEntry.strSubType);
          var hex = sValue;
          var l = hex.Length;
          for(int k = l; k < wLength * 2; ++k)
          {
            hex += "0";
          }
          for (int k = 0; k < wLength; k++)
          {
            Regler.aDatentraegerabbild[dbEntry.nPos + k] = Convert.ToByte(hex.Substring(k * 2, 2), 16);
          }
          break;
        // This includes ErrMsgCodeFrom2Reg, which has no case here, so such entries leave the
        // image unchanged on this path.
        default:
          // no export
          break;
      }
    }

    /// <summary>
    /// Encodes one item using the same subtype parsing and DataType cases as the bulk copier, but
    /// without duplicate-SDC handling or the id-6 overflow split. An overflowing Byte value
    /// therefore throws and leaves the byte unchanged instead of writing 0.
    /// </summary>
    public static void EinzelnenParameterWertInReglerabbildKopieren(ITreeItem a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle)
    {
      try
      {
        // Items without an SDC, or with SDC "0", are ignored. Any failure inside is swallowed, so
        // the caller gets no signal.
        if (a_data.communicationItem != null && a_data.communicationItem != "0")
        {
          DB_ENTRY stDb = new DB_ENTRY();
          stDb = GetXMLData(a_data, dbSPPTabelle); //SDC Eintrag holen
          int SDC = int.Parse(a_data.communicationItem);
          bool editable = true;
          DataType nDatentyp = (DataType)(int.Parse(stDb.strType)); //Datentyp holen
          int ByteSize = 0;                    //fuer Ascii-Format
          int BitNumIdxBool = 0;               //fuer Bit-Format.
          int BitMask = 0;                     //fuer Bit-Format
          int wPosIdx = 0;                     //fuer Bit-Format/wMaskenIdx
          int week = 0;
          double doubleData = 0;               //fuer Bit-Format
          int DayOfYearMaskPosIdx = 99999;

          if (stDb.strSubType != "") // fuer alle, die weitere Infos haben => ASCII/Hex, Bit
          {
            if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
              ByteSize = int.Parse(stDb.strSubType);
            else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)  //OfsetAktiveTage.Tage
              week = int.Parse(stDb.strSubType);
            else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
            {
              int commaPos = stDb.strSubType.IndexOf(',');
              DayOfYearMaskPosIdx = int.Parse(stDb.strSubType.Substring(commaPos + 1));
              wPosIdx = int.Parse(stDb.strSubType.Substring(0, commaPos));
              BitMask = 0x1 << wPosIdx;
            }
            else
            {
              wPosIdx = int.Parse(stDb.strSubType);
              BitMask = 0x1 << wPosIdx;
            }
          }

          byte newByte = 0;
          switch (nDatentyp)
          {
            case DataType.Byte:
            case DataType.ByteNoOffset:
              // Values outside 0..255 throw before the write.
              newByte = Convert.ToByte(a_data.intValue);
              Regler.aDatentraegerabbild[stDb.nPos] = newByte;
              break;
            case DataType.BitsInByte:
              if (wPosIdx > 7)
              {
                int wTempMask = 0;
                newByte = Convert.ToByte(a_data.intValue);
                wTempMask = Regler.aDatentraegerabbild[stDb.nPos];
                wTempMask += (Regler.aDatentraegerabbild[stDb.nPos + 1] << 8);
                wTempMask &= (~BitMask);
                wTempMask |= (newByte << wPosIdx);
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)wTempMask;
                Regler.aDatentraegerabbild[stDb.nPos + 1] = (byte)(wTempMask >> 8);
              }
              else
              {
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & ~BitMask);
                newByte = Convert.ToByte(a_data.intValue);
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | (newByte << wPosIdx));
              }
              break;
            case DataType.ErrMsgCodeFrom2Reg:
              {
                int connectBit1 = 0;
                int connectBit2 = 0;

                // Same mapping as the bulk copier: 2 gives (0,0), 1 gives (1,1), 0 gives (0,1),
                // and any other byte leaves both bits 0.
                if (Convert.ToByte(a_data.intValue) == 2)//if aktivbefehl==2 => clear both bits
                {
                  connectBit1 = 0;
                  connectBit2 = 0;
                }

                if (Convert.ToByte(a_data.intValue) == 1)//if aktivbefehl==1 => set both bits
                {
                  connectBit1 = 1;
                  connectBit2 = 1;
                }

                if (Convert.ToByte(a_data.intValue) == 0)//if aktivbefehl==0 => clear first bit and set second bit
                {
                  connectBit1 = 0;
                  connectBit2 = 1;
                }

                if (wPosIdx > 7)
                {
                  int wTempMask1 = 0;
                  int wTempMask2 = 0;

                  wTempMask1 = Regler.aDatentraegerabbild[stDb.nPos];
                  wTempMask1 += (Regler.aDatentraegerabbild[stDb.nPos + 1] << 8);

                  wTempMask2 = Regler.aDatentraegerabbild[DayOfYearMaskPosIdx];
                  wTempMask2 += (Regler.aDatentraegerabbild[DayOfYearMaskPosIdx + 1] << 8);

                  wTempMask1 &= (~BitMask);
                  wTempMask2 &= (~BitMask);


                  wTempMask1 |= (connectBit1 << wPosIdx);
                  wTempMask2 |= (connectBit2 << wPosIdx);

                  Regler.aDatentraegerabbild[stDb.nPos] = (byte)wTempMask1;
                  Regler.aDatentraegerabbild[stDb.nPos + 1] = (byte)(wTempMask1 >> 8);

                  Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] = (byte)wTempMask2;
                  Regler.aDatentraegerabbild[DayOfYearMaskPosIdx + 1] = (byte)(wTempMask2 >> 8);
                }
                else
                {
                  Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & ~BitMask);
                  Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] = (byte)(Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] & ~BitMask);

                  Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | (connectBit1 << wPosIdx));
                  Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] = (byte)(Regler.aDatentraegerabbild[DayOfYearMaskPosIdx] | (connectBit2 << wPosIdx));
                }

                break;
              }
            case DataType.ByteWMZ1ModeOrTariff:  //OfsetaktiveTage.Tag
              if (week == 1) // Tage
              {
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & 0x80);
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | Convert.ToByte(a_data.intValue));
              }
              else//offsetaktivetage
              {
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] & 0x7F);
                Regler.aDatentraegerabbild[stDb.nPos] = (byte)(Regler.aDatentraegerabbild[stDb.nPos] | Convert.ToByte(a_data.intValue));
              }
              break;

            case DataType.Int16Intel:
            case DataType.Int16IntelMDBReg: //-    same as UNI16
              UInt16 MyWord = Convert.ToUInt16(a_data.intValue);
              byte[] aString = BitConverter.GetBytes(MyWord);
              Array.Copy(aString, 0, Regler.aDatentraegerabbild, stDb.nPos, 2);
              break;
            case DataType.ByteTemp:
              // Same offset mapping as elsewhere, e.g. 10 gives 40.
              int ofs = Convert.ToInt16(a_data.intValue);
              int nVal = ((ofs >= -30) && (ofs <= 204)) ? (ofs + 30) : (ofs + 285);
              Regler.aDatentraegerabbild[stDb.nPos] = Convert.ToByte(nVal);
              break;

            case DataType.ByteRoomRef:  //same as UNI16/2
              doubleData = a_data.doubleValue;
              int nVa = (int)(doubleData * 2);
              Regler.aDatentraegerabbild[stDb.nPos] = Convert.ToByte(nVa);
              break;
            case DataType.DayOfYear:    //same as uni16
              // Expects a day-of-year number as text. Non-numeric text makes Convert.ToInt32
              // throw, and the catch leaves the bytes unchanged.
              int wPara = GetDate(a_data.Value);
              byte[] wParaArr = BitConverter.GetBytes(wPara);
              Array.Copy(wParaArr, 0, Regler.aDatentraegerabbild, stDb.nPos, 2);
              break;

            case DataType.Text:
              byte[] bufferString = Encoding.ASCII.GetBytes(a_data.Value);
              for (int i = 0; i < ByteSize; i++)
              {
                Regler.aDatentraegerabbild[stDb.nPos + i] = (i < bufferString.Length) ? bufferString[i] : (byte)0;
              }
              break;
            case DataType.ByteArray:
              var hex = a_data.Value;
              var l = hex.Length;
              for (int i = l; i < ByteSize * 2; ++i)
              {
                hex += "0";
              }
              for (int i = 0; i < ByteSize; i++)
              {
                Regler.aDatentraegerabbild[stDb.nPos + i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
              }
              break;
            default:
              break;
          }
        }
      }
      catch (Exception)
      {
      }
    }

    //Auslesen der Grundeinstellung aus SDC-Tabelle
    private static DB_ENTRY GetXMLData(ITreeItem stTreeItem,
      Dictionary<int, DB_ENTRY> dbSPPTabelle)
    {
      DB_ENTRY stXmlData = new DB_ENTRY();
      // The dictionary is keyed by SDC number. A missing key throws KeyNotFoundException, which
      // every caller catches and treats as a skipped item.
      int nSDC = Convert.ToInt32(stTreeItem.communicationItem);

      // Parameterindex in Dictionary ist SDC-Wert !!!
      stXmlData = dbSPPTabelle[nSDC];

      return stXmlData;
    }

    /// <summary>
    /// Offset-Tage aus berechneten Wert bestimmen
    /// </summary>
    /// <param name="nMonth"></param>
    /// <param name="nDay"></param>
    /// <param name="strDatex"></param>
    /// <returns></returns>    
    private static int SetDayOfYear(int nMonth, int nDay, ref string strDatex)
    {
      // The result is returned through strDatex, and the return value is always 0. Month 0 or 1
      // adds no month lengths, so month 1 day 5 gives 5.
      int i = 1;
      int nWerte = 0;
      while (i < nMonth)
      {
        // Month lengths come from the current calendar year, so February counts 29 in leap years
        // and the same bytes give different numbers in different years.
        nWerte += DateTime.DaysInMonth(DateTime.Now.Year, i);
        i++;
      }
      nWerte = nWerte + nDay;
      strDatex = nWerte.ToString();
      Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "SetDayOfYear >> {0} ", strDatex));
      return 0;
    }

    //Datumseingabe in Tag und Monat-Variable umwandeln
    private static int GetDate(string strDatum)
    {
      // Inverse of SetDayOfYear. For 64 in a non-leap year, the running sum goes 31, 59, 90; 90 is
      // the first sum not below 64, so the month is 3, the day is 64 - 59 = 5, and the result is
      // (3 << 8) + 5 = 773.
      int RuecklieferWert = 0;
      int i = 1, nday = 0, nWerte = 0;
      int wDatex = Convert.ToInt32(strDatum);

      while (true)
      {
        // A number beyond the days of the year pushes the month past 12, and DaysInMonth then
        // throws. Strings that are not numbers throw earlier, in Convert.ToInt32.
        nWerte = nWerte + DateTime.DaysInMonth(DateTime.Now.Year, i);
        if (!(nWerte < wDatex))
        {
          break;
        }
        i++;
      }
      // Subtracting the last month again leaves the total before that month. The day is then the
      // remainder, and 0 yields day 0 of month 1.
      nWerte = nWerte - DateTime.DaysInMonth(DateTime.Now.Year, i);
      nday = wDatex - nWerte; RuecklieferWert = ((i << 8) + nday);
      return RuecklieferWert;

    }

    /// <summary>
    /// Applies the visibility records to the items by walking a_data with a single cursor. The list
    /// must follow the exact sequence this method expects: STARTREGLERABBILD, then CO blocks, PA
    /// blocks, time-program directories, HANDBETRIEBANFANG and ANFANGWMZCONVERSION. Any mismatch
    /// shifts every later flag onto the wrong item.
    /// </summary>
    private static void VerriegelungenAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler)
    {
      // The cursor is shared by all sections below, so each section starts where the previous one
      // stopped.
      int nix = 0;//pointer to stepthrough the Treeview
      int[] nFBAnzahlVar = new int[4];

      int[,] saParameterIndexArraywerte = new int[aDoppelteSDCEintraegeMitAndererRange.Length, 2];

      int nDoppelteSDCAddr = 0;
      int nSDCAddr = 0;
      int c = 0;
      int d = 0;
      int nInt32Addr = 0;

      // Without a main protocol there is no visibility data to apply.
      if (a_data[0].database.currentMainTable.sdcCurrentProtocolIndex == -1)
      {
        return;
      }

      // A copy of the struct, which is enough because the method only reads from it.
      Verriegelungen stSichtbarkeit = Regler.stSichtbarkeit;

      // Skips to the item just after the start marker. Without the marker, the cursor runs off the
      // list and the indexer throws.
      while (true)
      {
        if (a_data[nix++].name == "STARTREGLERABBILD")
        {
          break;
        }
      }

      try
      {
        // Each CO block is its directory item, then an item whose name is a number, then its FB
        // groups.
        for (c = 0; c < stSichtbarkeit.nCOAnzahl; c++)
        {
          COStruct stCO = stSichtbarkeit.astCOs[c];

          if (stCO.bSichtbar == 1)
          {
            a_data[nix].directoryFlags |= TDirectoryFlags.FlagVisible;
          }
          else
          {
            a_data[nix].directoryFlags = a_data[nix].directoryFlags & ~TDirectoryFlags.FlagVisible;
          }
          nix++;


          // The number in this item's name identifies the block and is checked below for the FB
          // special case.
          nInt32Addr = Convert.ToInt32(a_data[nix].name);
          nix++;

          // Every FB item takes FlagVisible from its CO and FlagHide from its own FBStruct.
          for (d = 0; d < stCO.nFBAnzahl; d++)
          {
            if (stCO.bSichtbar == 1)
            {
              a_data[nix].parameterFlags |= TParameterFlags.FlagVisible;
            }
            else
            {
              a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;
            }

            FBStruct stFB = stCO.astFBs[d];
            if (stFB.bSichtbar == 1)
            {
              a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagHide;
            }
            else
            {
              a_data[nix].parameterFlags = a_data[nix].parameterFlags | TParameterFlags.FlagHide;
            }

            // Moves past the FB item and one following item to the first parameter.
            nix += 2; //springen vor den ersten Wert

            // With no parameter count, every item up to FBPARAMETERENDE is hidden, and the cursor
            // then steps over the marker itself.
            if (stFB.nFBParameterAnzahl == 0)
            {
              while (a_data[nix].name != "FBPARAMETERENDE") //Name of the item which contains data
              {
                if (stCO.bSichtbar == 1)
                {
                  a_data[nix].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                  a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;
                }

                a_data[nix++].parameterFlags |= TParameterFlags.FlagHide;   // if FB is not visible all parameters are readonly
              }
              nix++;
            }
            else
            {
              // Otherwise exactly nFBParameterAnzahl items get their hide state from the
              // per-parameter flags, so the flag count must match the number of items in the list.
              for (nSDCAddr = 0; nSDCAddr < stFB.nFBParameterAnzahl; nSDCAddr++)
              {
                if (stCO.bSichtbar == 1)
                {
                  a_data[nix].parameterFlags |= TParameterFlags.FlagVisible;
                }
                else
                {
                  a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;
                }

                if (stFB.aFBParameterSichtbar[nSDCAddr] == 1)
                {
                  a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagHide;
                }
                else
                {
                  a_data[nix].parameterFlags = a_data[nix].parameterFlags | TParameterFlags.FlagHide;
                }
                nix++;
              }
              // For the 20th FB (d == 19) of the block numbered 9, when it has three parameters,
              // the next five items are also hidden and invisible. Any of them flagged with a
              // range or limit error is reset to its default and the flags are cleared.
              if ((d == 19) && (stFB.nFBParameterAnzahl == 3) && (nInt32Addr == 9))
              {
                if (a_data[nix].name != "FBPARAMETERENDE")
                {
                  for (int i = 0; i < 5; i++)
                  {
                    a_data[nix].parameterFlags |= TParameterFlags.FlagHide;
                    a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;

                    if ((a_data[nix].parameterFlags & (TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0)//if RO or hideValue = true
                    {
                      a_data[nix].Value = a_data[nix].defaultValue;
                      a_data[nix].parameterFlags &= ~(TParameterFlags.FlagRangeError | TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit);
                    }
                    nix++;
                  }
                }
              }
              nix++;//den Name der Int32-Items nicht ueberlesen
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw (ex);
      }

      try
      {
        // Each PA block is its directory item, then an item whose name is a number, then
        // nParameterAnzahl parameter items.
        for (c = 0; c < stSichtbarkeit.nPAAnzahl; c++)
        {
          PAStruct stPA = stSichtbarkeit.astPAs[c];
          if (stPA.bSichtbar == 1)
          {
            a_data[nix].directoryFlags |= TDirectoryFlags.FlagVisible;
          }
          else
          {
            a_data[nix].directoryFlags = a_data[nix].directoryFlags & ~TDirectoryFlags.FlagVisible;
          }
          nix++;

          string strVal = a_data[nix].name;
          nInt32Addr = Convert.ToInt32(strVal);
          // The directory before the item named 5 is always made visible, whatever bSichtbar says.
          if (nInt32Addr == 5)
          {
            a_data[nix - 1].directoryFlags |= TDirectoryFlags.FlagVisible;//Ordner für Konsistenzparameter ist anzuzeigen

          }
          nix++;

          for (nSDCAddr = 0; nSDCAddr < stPA.nParameterAnzahl; nSDCAddr++)
          {

            // A parameter is shown only when both the PA and its own flag are 1.
            if ((stPA.bSichtbar == 1) && (stPA.aPAParameterSichtbar[nSDCAddr] == 1))
            {
              a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagHide;
              a_data[nix].parameterFlags |= TParameterFlags.FlagVisible;
            }
            else
            {
              // Hidden parameters with a duplicated SDC and a range error lose their error and
              // limit flags, and their value is reset to the default. PAPARAMETERDUMMY items are
              // left alone because they have no numeric SDC.
              a_data[nix].parameterFlags |= TParameterFlags.FlagHide;
              a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;
              TParameterFlags myMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
              if (a_data[nix].name != "PAPARAMETERDUMMY")
              {
                nDoppelteSDCAddr = int.Parse(a_data[nix].communicationItem);
                for (int j = 0; j < aDoppelteSDCEintraegeMitAndererRange.Length; j++)
                {
                  if (nDoppelteSDCAddr == aDoppelteSDCEintraegeMitAndererRange[j]) //Wie SDC-Grenxwert, aber ist ein anderer, oder kein Grenzwert
                  {//if double entry
                    a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;//if is not visible cancel that flag
                    if ((a_data[nix].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                    {
                      a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~myMask;
                      a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagRangeError;//if ro cancel that
                      // After the reset, a default outside min..max is moved to the nearer bound,
                      // e.g. a default of 0 with a minimum of 5 gives 5. double.Parse uses the
                      // current culture.
                      a_data[nix].Value = a_data[nix].defaultValue;
                      if (double.Parse(a_data[nix].Value) < a_data[nix].minValue)
                        a_data[nix].doubleValue = a_data[nix].minValue;
                      else if (double.Parse(a_data[nix].Value) > a_data[nix].maxValue)
                        a_data[nix].doubleValue = a_data[nix].maxValue;
                    }
                  }
                }
              }
            }
            ++nix;
          }
        }
      }
      catch (Exception ex)
      {
        throw (ex);
      }



      //Hier beginnen die einzelnen Abschnitte
      //Zunaechst einmal das schaltzeitprogramm
      byte[] NotVisible;
      // The same flag array variable is reused for the manual-mode section further down.
      NotVisible = Regler.stSichtbarkeit.stZPs.aSichtbar;
      int b = 0;
      for (b = 0; b < Regler.stSichtbarkeit.stZPs.nAnzahlZeitprogramme; b++)//Zeitprogr: b durchlaeuft alle ZP=1,2,3,4,5
      {
        // Each time program is the next item whose runtime type name contains DIRECTORYTABLE,
        // compared case-insensitively, so items of other types in between are skipped.
        while (!a_data[nix].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
        {
          nix++;
        }
        if (NotVisible[b] == 1)
        {
          a_data[nix].directoryFlags |= TDirectoryFlags.FlagVisible;
        }
        else
        {
          a_data[nix].directoryFlags = a_data[nix].directoryFlags & ~TDirectoryFlags.FlagVisible;
        }
        nix++;
      }

      //als zweites kommt das handbetrieb
      NotVisible = Regler.stSichtbarkeit.stHandbetrieb.aSichtbar;

      // Searches forward for the manual-mode start marker. If it is missing, the cursor runs off
      // the list and the indexer throws, and nothing catches it here.
      while (a_data[nix].name != "HANDBETRIEBANFANG")
      {
        nix++;
      }
      nix++;//innerhalb des abschnitts handbetrieb folgen jetzt werte

      int i1;
      // Applies flags 0..nAnzahlItems - 2 to consecutive items, so the last flag entry is never
      // used.
      for (i1 = 0; i1 < Regler.stSichtbarkeit.stHandbetrieb.nAnzahlItems - 1; i1++)//Handbetrieb:i1 durchlaeuft alle 12xKanal,KanalH,..
      {
        if (NotVisible[i1] == 1)
        {

          a_data[nix].parameterFlags |= TParameterFlags.FlagVisible;
        }
        else
        {
          a_data[nix].parameterFlags = a_data[nix].parameterFlags & ~TParameterFlags.FlagVisible;
        }
        nix++;
      }
      //Wassermengenkonvertierung Parameter umgestalten
      if (nix >= a_data.Count)
      {
        return;
      }
      // The conversion section is optional. Reaching the end of the list returns without changing
      // anything more.
      while (a_data[nix].name != "ANFANGWMZCONVERSION")
      {
        nix++;
        if (nix >= a_data.Count)
        {
          return;
        }
      }
      // Relative to the marker, items +1..+4 are switches where 0 means off, +5..+7 are values
      // tested against 0, and +8..+11, +12..+15 and +16..+19 are three groups of four items whose
      // flags are rearranged below.
      int wmzKonversion = a_data[nix + 1].intValue;
      bool bwmzKonversion = true;
      if (wmzKonversion == 0)
      {
        bwmzKonversion = false;
      }
      int wmzPulse = a_data[nix + 2].intValue;
      bool bwmzPulse = true;
      if (wmzPulse == 0)
      {
        bwmzPulse = false;
      }
      int zwmIntervall = a_data[nix + 3].intValue;
      bool bzwmIntervall = true;
      if (zwmIntervall == 0)
      {
        bzwmIntervall = false;
      }
      int zeitbasierteEnergiebilanz = a_data[nix + 4].intValue;
      bool bzeitbasierteEnergiebilanz = true;
      if (zeitbasierteEnergiebilanz == 0)
      {
        bzeitbasierteEnergiebilanz = false;
      }
      int wmzMediumBase = a_data[nix + 5].intValue;
      int wmzInhibitTime = a_data[nix + 6].intValue;
      int wmzMinMenge = a_data[nix + 7].intValue;
      // Hides the +12 and +16 groups first, so each later rule starts from those two groups being
      // hidden.
      for (i1 = 0; i1 < 4; i1++)
      {
        a_data[nix + 12 + i1].parameterFlags |= TParameterFlags.FlagHide;
        a_data[nix + 12 + i1].parameterFlags = a_data[nix + 12 + i1].parameterFlags & ~TParameterFlags.FlagVisible;
        a_data[nix + 12 + 4 + i1].parameterFlags |= TParameterFlags.FlagHide;
        a_data[nix + 12 + 4 + i1].parameterFlags = a_data[nix + 12 + 4 + i1].parameterFlags & ~TParameterFlags.FlagVisible;
      }

      if ((bwmzKonversion) && (bzwmIntervall) && (wmzInhibitTime == 0))
      {
        for (int i = 0; i < 4; i++)
        {
          a_data[nix + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
          a_data[nix + 12 + i].parameterFlags = a_data[nix + 12 + i].parameterFlags & ~TParameterFlags.FlagVisible;
          a_data[nix + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
          a_data[nix + 12 + 4 + i].parameterFlags = a_data[nix + 12 + 4 + i].parameterFlags & ~TParameterFlags.FlagVisible;
        }
      }

      // With conversion and pulse on and wmzMediumBase 0, the +12 group takes over the flags of
      // the +8 group, and the +8 and +16 groups are hidden.
      if ((bwmzKonversion) && (bwmzPulse) && (wmzMediumBase == 0))
      {
        for (int i = 0; i < 4; i++)
        {
          a_data[nix + 12 + i].parameterFlags = a_data[nix + 8 + i].parameterFlags;
          a_data[nix + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
          a_data[nix + 8 + i].parameterFlags = a_data[nix + 8 + i].parameterFlags & ~TParameterFlags.FlagVisible;
          a_data[nix + 12 + 4 + i].parameterFlags |= TParameterFlags.FlagHide;
          a_data[nix + 12 + 4 + i].parameterFlags = a_data[nix + 12 + 4 + i].parameterFlags & ~TParameterFlags.FlagVisible;
        }
      }
      // This rule runs after the previous one. When both apply, the +8 group has already been
      // hidden, so the +16 group copies hidden flags and all three groups end up hidden.
      if ((bwmzKonversion) && (bzeitbasierteEnergiebilanz) && (wmzMinMenge == 0))
      {
        for (int i = 0; i < 4; i++)
        {
          a_data[nix + 12 + 4 + i].parameterFlags = a_data[nix + 8 + i].parameterFlags;
          a_data[nix + 8 + i].parameterFlags |= TParameterFlags.FlagHide;
          a_data[nix + 8 + i].parameterFlags = a_data[nix + 8 + i].parameterFlags & ~TParameterFlags.FlagVisible;
          a_data[nix + 12 + i].parameterFlags |= TParameterFlags.FlagHide;
          a_data[nix + 12 + i].parameterFlags = a_data[nix + 12 + i].parameterFlags & ~TParameterFlags.FlagVisible;
        }
      }
    }

    /// <summary>
    /// nur um dder Uebersichtlichkeit ein biserl Raum zu schaffen
    /// </summary>
    /// <param name="a_data"></param>
    /// <param name="ni"></param>
    private static void ErrorFlagsFBParameterUeberpruefen(ref IList<ITreeItem> a_data, int ni)

    {
      // Clears the limit and range-error flags of item ni when its SDC is 117, 118 or 119 and it
      // carries FlagRangeError. A non-numeric SDC throws and is ignored.
      try
      {
        int nSDCAddr = int.Parse(a_data[ni].communicationItem);
        TParameterFlags myMask = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
        for (int j = 0; j < aSDCEintraegeFBParameterOhneRangeError.Length; j++)
        {
          if (nSDCAddr == aSDCEintraegeFBParameterOhneRangeError[j]) //Wie SDC-Grenxwert, aber ist ein anderer, oder kein Grenzwert
          {//if double entry
            if ((a_data[ni].parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
            {
              a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~myMask;
              a_data[ni].parameterFlags = a_data[ni].parameterFlags & ~TParameterFlags.FlagRangeError;
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Decodes the image exactly as ParameterWerteAuslesen does, but writes each result into
    /// dcDefaults under the parameter id and leaves item values untouched. Existing keys are
    /// overwritten.
    /// </summary>
    public static void DefaultWerteAuslesen(IList<ITreeItem> a_data, Reglerabbild Regler, Dictionary<int, DB_ENTRY> dbSPPTabelle, Dictionary<int, string> dcDefaults)
    {
      int currentSDC = -1;
      CBaseDatabase database = (CBaseDatabase)a_data[0].database;
      bool isMainDevice = false;
      Dictionary<int, string> Replacements = null;
      // Without a main protocol, only Convert mode gives SDC numbers, through the replacement
      // table. In any other mode Replacements stays null, every item is skipped and dcDefaults is
      // left unchanged.
      if (database.currentMainTable.sdcCurrentProtocolIndex == -1)
      {
        TTV4Action action = (database.getAdditionalValue("OperatingMode") as IOperatingMode).getAction();
        if (action == TTV4Action.Convert)
        {
          //Replacements des Datentraegerabbilds bei Geraetedatei->tv4 Konvertierung
          Replacements = AppDomain.CurrentDomain.GetData("convertParameters") as Dictionary<int, string>;
        }
      }
      else
        isMainDevice = true;
      for (int i = 0; i < a_data.Count; i++)
      {
        try
        {
          if (a_data[i] is IBaseParameter)
          {

            int id = (a_data[i] as IBaseParameter).id;
            // On the main-device path the item's communicationItem alone decides the SDC.
            // Elsewhere only items with a replacement entry are decoded.
            if (!isMainDevice)
            {
              if (Replacements != null && Replacements.ContainsKey(id) && Replacements[id] != null)
                currentSDC = Convert.ToInt32(Replacements[id]);
              else
                continue;
            }
            else
              currentSDC = a_data[i].communicationItem != null ? Convert.ToInt32(a_data[i].communicationItem) : -1;
            if (currentSDC != -1 || a_data[i].communicationItem != null)
            {
              DB_ENTRY stDb;
              if (currentSDC != -1)
                stDb = Utility.GetXMLData(currentSDC, dbSPPTabelle);
              else
                stDb = GetXMLData(a_data[i], dbSPPTabelle); //SDC Eintrag holen
              DataType nDatentyp = (DataType)(int.Parse(stDb.strType)); //Datentyp holen
              int ByteSize = 0;                    //fuer Ascii-Format
              int BitNumIdxBool = 0;               //fuer Bit-Format.
              int BitMask = 0;                     //fuer Bit-Format
              int wPosIdx = 0;                     //fuer Bit-Format/wMaskenIdx
              int week = 0;
              double doubleData = 0;               //fuer Bit-Format
              int DayOfYearMaskPosIdx = 99999;     //fuer Schaltuhr, OffsetaktiveTage,Tage

              if (stDb.strSubType != "") // fuer alle, die weitere Infos haben => ASCII/Hex, Bit
              {
                if ((nDatentyp == DataType.ByteArray) || (nDatentyp == DataType.Text))
                  ByteSize = int.Parse(stDb.strSubType);
                else if (nDatentyp == DataType.ByteWMZ1ModeOrTariff)  //OfsetAktiveTage.Tage
                  week = int.Parse(stDb.strSubType);
                else if (nDatentyp == DataType.ErrMsgCodeFrom2Reg)
                {
                  wPosIdx = stDb.strSubType.IndexOf(',');
                  DayOfYearMaskPosIdx = int.Parse(stDb.strSubType.Substring(wPosIdx + 1));
                  BitNumIdxBool = int.Parse(stDb.strSubType.Substring(0, wPosIdx));
                  BitMask = 0x1 << BitNumIdxBool;
                }
                else
                {
                  BitNumIdxBool = int.Parse(stDb.strSubType);
                  BitMask = 0x1 << BitNumIdxBool;
                }
              }
              short myDouble = 0;
              switch (nDatentyp)
              {
                case DataType.Byte:
                case DataType.ByteNoOffset:
                  // Each case produces the same string as the matching case in
                  // ParameterWerteAuslesen, so defaults and read values can be compared as text.
                  dcDefaults[(a_data[i] as IBaseParameter).id] = Regler.aDatentraegerabbild[stDb.nPos].ToString();
                  break;
                case DataType.BitsInByte:
                  myDouble = (short)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stDb.nPos) & BitMask) >> BitNumIdxBool);
                  dcDefaults[(a_data[i] as IBaseParameter).id] = myDouble.ToString();
                  break;
                case DataType.ErrMsgCodeFrom2Reg:
                  {
                    myDouble = 0;
                    short nValSperr = (short)((BitConverter.ToInt16(Regler.aDatentraegerabbild, stDb.nPos) & BitMask) >> BitNumIdxBool);
                    short nValEntsperr = (short)((BitConverter.ToInt16(Regler.aDatentraegerabbild, DayOfYearMaskPosIdx) & BitMask) >> BitNumIdxBool);
                    if (nValEntsperr == 0)
                      myDouble = 2;
                    else
                      myDouble = nValSperr;
                    dcDefaults[(a_data[i] as IBaseParameter).id] = 
                    myDouble.ToString();
                    break;
                  }
                case DataType.ByteWMZ1ModeOrTariff:   //OfsetaktiveTage.Tag
                  {
                    if (week == 1)//Tage
                      dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stDb.nPos] & 0x7F).ToString();
                    else//OfsetaktiveTage
                      dcDefaults[(a_data[i] as IBaseParameter).id] = (Regler.aDatentraegerabbild[stDb.nPos] & 0x80).ToString();
                  }
                  break;
                case DataType.Int16Intel:
                case DataType.Int16IntelMDBReg: //same as UNI16
                  int data = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDb.nPos);
                  dcDefaults[(a_data[i] as IBaseParameter).id] = data.ToString();
                  break;
                case DataType.ByteTemp:
                  int ofs = Regler.aDatentraegerabbild[stDb.nPos];
                  data = ((ofs >= 0) && (ofs <= 234)) ? (ofs - 30) : (ofs - 285);
                  dcDefaults[(a_data[i] as IBaseParameter).id] = data.ToString();
                  break;
                case DataType.ByteRoomRef: //same as UNI16/2
                  doubleData = Regler.aDatentraegerabbild[stDb.nPos] / 2.0;
                  dcDefaults[(a_data[i] as IBaseParameter).id] = doubleData.ToString();
                  break;

                case DataType.DayOfYear:  //  same as uni16
                  // Same month and day split as in the item decoder, e.g. 0x0305 gives "64" in a
                  // non-leap current year.
                  data = BitConverter.ToUInt16(Regler.aDatentraegerabbild, stDb.nPos);
                  string strDatePar = "";
                  SetDayOfYear(((data >> 8) & 0x00FF), (data & 0x00FF), ref strDatePar);
                  dcDefaults[(a_data[i] as IBaseParameter).id] = strDatePar;
                  break;

                case DataType.Text: //bei Datentyp 15 im sdc-Eintrag wird subType die Buchstaben mitgeliefert
                  string strAscii = Encoding.ASCII.GetString(Regler.aDatentraegerabbild, stDb.nPos, ByteSize).Trim(new char[] { '\0' });
                  dcDefaults[(a_data[i] as IBaseParameter).id] = strAscii;
                  break;

                case DataType.ByteArray:  //bei Datentyp 16 im sdc-Eintrag wird subType auch die Buchstaben mitgeliefert
                  StringBuilder dataString = new StringBuilder(ByteSize * 2);
                  for (int k = 0; k < ByteSize; k++)
                  {
                    byte valueByte = Regler.aDatentraegerabbild[k + stDb.nPos];
                    dataString.Append(HEX_TABLE[valueByte >> 4]);
                    dataString.Append(HEX_TABLE[valueByte & 0x0F]);
                  }
                  dcDefaults[(a_data[i] as IBaseParameter).id] =  dataString.ToString();
                  break;
                default:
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
