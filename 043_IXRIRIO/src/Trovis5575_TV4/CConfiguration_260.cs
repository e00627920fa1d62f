/*
 * Supplies the static callbacks that a parameter-tree host calls around reading, editing, loading
 * and writing controller parameters: post-read and post-edit handlers, edit dialogs, raw/display
 * converters, default values and value ranges. Most handlers wrap the passed item list in a
 * CDataManager and walk it with a cursor, so each one depends on a fixed order of items in a_data.
 * The heavier paths build a byte image of the controller from the items through the SPP table
 * loaded from XML, run a RENVOTIX_260 routine on that image (cold start, interlocks, version
 * conversion, plant or function-block change) and import the image back into the items. Static
 * state ties the calls together: the SPP table is loaded lazily, m_bVerriegelungenBerechnen lets
 * one handler skip the next interlock pass, m_dKonvertierungen carries image differences between
 * comparison, disk and online conversion, and m_anAAInputList caches the AA input list that
 * GetAAFunctionRange reports.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_260;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.XPath;
using TrovisDllGemeinsameKlassen;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using static TrovisDllGemeinsameKlassen.CommonFunctions;

namespace IXRIRIO.Trovis5575_TV4
{
  /// <summary>
  /// Every member is static, so the flags, tables and caches below are shared by all callers in the
  /// process and keep their values from one callback to the next.
  /// </summary>
  public static class CConfiguration_260
  {
    /// <summary>
    /// Nine short values, 1 through 9, in ascending order.
    /// </summary>
    public static short[] CONummern = new short[9]
    {
      (short) 1,
      (short) 2,
      (short) 3,
      (short) 4,
      (short) 5,
      (short) 6,
      (short) 7,
      (short) 8,
      (short) 9
    };
    /// <summary>
    /// Ten segment values; entries 0 and 1 are both 0 and the rest are multiples of 24 up to 192,
    /// not stored in ascending order (168 sits at index 3).
    /// </summary>
    public static short[] anFBNrSegment = new short[10]
    {
      (short) 0,
      (short) 0,
      (short) 24,
      (short) 168,
      (short) 48,
      (short) 72,
      (short) 96,
      (short) 120,
      (short) 144,
      (short) 192
    };
    /// <summary>
    /// File name of the SPP database, resolved by SPPDictionaryErzeugen against the parent folder
    /// of the module directory.
    /// </summary>
    public static string m_strDataBase = "KTSPP5575.xml";
    /// <summary>
    /// Table name; both SPP loaders select the same element name through their hard-coded XPath
    /// expressions.
    /// </summary>
    public static string m_strTable = "SSP_SPP_5575_260";
    /// <summary>
    /// Time of the last online group read in PreReadDirectoryOnline; MinValue makes the very first
    /// call exceed the 60-second throttle and read at once.
    /// </summary>
    public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
    /// <summary>
    /// True means the next UpdateAfterUpload_200 pass rebuilds the image from the items and
    /// recomputes interlocks. Handlers that have just imported a computed image set it to false,
    /// and that pass then consumes the skip by setting it back to true.
    /// </summary>
    public static bool m_bVerriegelungenBerechnen = true;
    /// <summary>
    /// Set once PreReadDirectoryOnline has decided about version conversion, so later pre-reads
    /// reuse m_bConversionOnline instead of asking again.
    /// </summary>
    public static bool m_bConversionOnlineEntscheidung = false;
    /// <summary>
    /// Whether the online image is replaced by its version-converted copy; forced to false when the
    /// image file cannot be read.
    /// </summary>
    public static bool m_bConversionOnline = true;
    /// <summary>
    /// SPP records keyed by numeric SPP_ID; stays null until SPPDictionaryErzeugen runs and is
    /// passed to every image generate and import call, so those calls need it loaded first.
    /// </summary>
    public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = (Dictionary<int, DB_ENTRY>) null;
    /// <summary>
    /// Groups SPP ids by their Position value, so all ids that share one position can be found from
    /// it.
    /// </summary>
    public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = (Dictionary<int, List<int>>) null;
    /// <summary>
    /// Byte offset to converted byte value, filled by AbbilderVergleichen, written to and read from
    /// disk, and applied by KonvertierungenDurchfuehrenOnlineModus; reset to null when a new
    /// document is created.
    /// </summary>
    public static Dictionary<int, byte> m_dKonvertierungen = (Dictionary<int, byte>) null;
    /// <summary>
    /// Default value text per parameter id, built on the first GetDefaultValue call and kept for
    /// the rest of the process.
    /// </summary>
    public static Dictionary<int, string> m_dDefaults = (Dictionary<int, string>) null;
    /// <summary>
    /// Six parameter ids whose defaults replace the cold-start values when the m_dDefaults cache is
    /// built.
    /// </summary>
    public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
    {
      {
        10018,
        "10"
      },
      {
        10020,
        "50"
      },
      {
        10021,
        "10"
      },
      {
        10023,
        "50"
      },
      {
        10024,
        "10"
      },
      {
        10026,
        "50"
      }
    };
    /// <summary>
    /// The LoadFile action reaches UpdateAfterUpload_200 twice; this flag tells the first pass
    /// (false) from the second (true) and is flipped on each.
    /// </summary>
    public static bool m_bEventVorLadenAbgeschlossen = false;
    /// <summary>
    /// True when, on the second LoadFile pass, the marker item still holds the "10" that the first
    /// pass wrote; it selects the old-format import path.
    /// </summary>
    public static bool m_bGeladeneDateiFormat422 = false;
    public static bool m_bFileToLoad = false;
    /// <summary>
    /// Sixteen AA input entries, where 255 marks the end of the used part; refreshed from the
    /// image's stGlobals after plant, function-block or parameter changes and read by
    /// GetAAFunctionRange.
    /// </summary>
    public static byte[] m_anAAInputList = new byte[16]
    {
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue,
      byte.MaxValue
    };

    /// <summary>
    /// Loads the SPP table and the position index from XML. Each record's child elements fill one
    /// DB_ENTRY, the type text is split at its first colon into type and subtype, and the entry is
    /// stored under its SPP_ID. A non-numeric Position or SPP_ID makes Convert.ToInt32 throw, and a
    /// repeated SPP_ID makes Dictionary.Add throw.
    /// </summary>
    private static void SPPDictionaryErzeugen(string sPath)
    {
      // The path goes one folder up from sPath; for a module folder "C:\m\mod" it becomes
      // "C:\m\mod/../KTSPP5575.xml", which resolves to the file in "C:\m".
      string filename = sPath + "/../" + CConfiguration_260.m_strDataBase;
      XPathNavigator navigator = new XPathDocument(filename).CreateNavigator();
      XPathNodeIterator xpathNodeIterator = navigator.Select("/_KTSPP5575/SSP_SPP_5575_260");
      // Both tables are replaced, not merged, so a repeated call drops all entries of the previous
      // load.
      CConfiguration_260.m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
      CConfiguration_260.m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();
      while (xpathNodeIterator.MoveNext())
      {
        DB_ENTRY dbEntry = new DB_ENTRY();
        // Element names are matched exactly and unknown names are skipped; if an element appears
        // twice, the later one overwrites the earlier.
        foreach (XPathNavigator xpathNavigator in xpathNodeIterator.Current.SelectChildren(XPathNodeType.Element))
        {
          if (string.Compare(xpathNavigator.Name, "Position") == 0)
            dbEntry.nPos = Convert.ToInt32(xpathNavigator.Value);
          else if (string.Compare(xpathNavigator.Name, "Typ_SPP") == 0)
            dbEntry.strType = xpathNavigator.Value;
          else if (string.Compare(xpathNavigator.Name, "Online-Read") == 0)
            dbEntry.bOnlineRead = Convert.ToBoolean(xpathNavigator.Value);
          else if (string.Compare(xpathNavigator.Name, "Offline-Read") == 0)
            dbEntry.bOfflineRead = Convert.ToBoolean(xpathNavigator.Value);
          else if (string.Compare(xpathNavigator.Name, "Online-Write") == 0)
            dbEntry.bOnlineWrite = Convert.ToBoolean(xpathNavigator.Value);
          else if (string.Compare(xpathNavigator.Name, "Offline-Write") == 0)
            dbEntry.bOfflineWrite = Convert.ToBoolean(xpathNavigator.Value);
          else if (string.Compare(xpathNavigator.Name, "Online-Reset") == 0)
            dbEntry.bOnlineReset = Convert.ToBoolean(xpathNavigator.Value);
          else if (string.Compare(xpathNavigator.Name, "SPP_ID") == 0)
            dbEntry.strSPP_ID = xpathNavigator.Value;
          else if (string.Compare(xpathNavigator.Name, "ID") == 0)
            dbEntry.strID = xpathNavigator.Value;
        }
        // "A:B" becomes type "A" with subtype "B"; a type without a colon keeps its full text and
        // gets an empty subtype.
        int colonIndex = dbEntry.strType.IndexOf(':');
        if (colonIndex == -1)
        {
          dbEntry.strSubType = "";
        }
        else
        {
          dbEntry.strSubType = dbEntry.strType.Substring(colonIndex + 1);
          dbEntry.strType = dbEntry.strType.Substring(0, colonIndex);
        }
        // Dictionary.Add throws ArgumentException on a second record with the same SPP_ID, which
        // ends the load part-way with both tables partly filled.
        CConfiguration_260.m_dbSPPTabelle.Add(Convert.ToInt32(dbEntry.strSPP_ID), dbEntry);
        // The first id at a position creates the list; every later id at that position is
        // appended, so list order follows file order.
        if (CConfiguration_260.m_dbEEAdrSPPIds.ContainsKey(dbEntry.nPos))
          CConfiguration_260.m_dbEEAdrSPPIds[dbEntry.nPos].Add(int.Parse(dbEntry.strSPP_ID));
        else
          CConfiguration_260.m_dbEEAdrSPPIds.Add(dbEntry.nPos, new List<int>()
          {
            int.Parse(dbEntry.strSPP_ID)
          });
      }
    }

    /// <summary>
    /// Parses an older SPP file with the same rules as SPPDictionaryErzeugen, but takes the full
    /// file path, keys entries by the SPP_ID text and returns the table instead of storing it in
    /// static state; the LoadFile path uses it to rebuild images from older files.
    /// </summary>
    private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
    {
      XPathNavigator navigator = new XPathDocument(sPath).CreateNavigator();
      XPathNodeIterator xpathNodeIterator = navigator.Select("/_KTSPP5575/SSP_SPP_5575_260");
      Dictionary<string, DB_ENTRY> dictionary = new Dictionary<string, DB_ENTRY>();
      while (xpathNodeIterator.MoveNext())
      {
        DB_ENTRY dbEntry = new DB_ENTRY();
        foreach (XPathNavigator xp in xpathNodeIterator.Current.SelectChildren(XPathNodeType.Element))
        {
          if (string.Compare(xp.Name, "Position") == 0)
            dbEntry.nPos = Convert.ToInt32(xp.Value);
          else if (string.Compare(xp.Name, "Typ_SPP") == 0)
            dbEntry.strType = xp.Value;
          else if (string.Compare(xp.Name, "Online-Read") == 0)
            dbEntry.bOnlineRead = Convert.ToBoolean(xp.Value);
          else if (string.Compare(xp.Name, "Offline-Read") == 0)
            dbEntry.bOfflineRead = Convert.ToBoolean(xp.Value);
          else if (string.Compare(xp.Name, "Online-Write") == 0)
            dbEntry.bOnlineWrite = Convert.ToBoolean(xp.Value);
          else if (string.Compare(xp.Name, "Offline-Write") == 0)
            dbEntry.bOfflineWrite = Convert.ToBoolean(xp.Value);
          else if (string.Compare(xp.Name, "Online-Reset") == 0)
            dbEntry.bOnlineReset = Convert.ToBoolean(xp.Value);
          else if (string.Compare(xp.Name, "SPP_ID") == 0)
            dbEntry.strSPP_ID = xp.Value;
          else if (string.Compare(xp.Name, "ID") == 0)
            dbEntry.strID = xp.Value;
        }
        int colonIndex = dbEntry.strType.IndexOf(':');
        if (colonIndex == -1)
        {
          dbEntry.strSubType = "";
        }
        else
        {
          dbEntry.strSubType = dbEntry.strType.Substring(colonIndex + 1);
          dbEntry.strType = dbEntry.strType.Substring(0, colonIndex);
        }
        // Keys are compared as text here, so "07" and "7" are two different entries.
        dictionary.Add(dbEntry.strSPP_ID, dbEntry);
      }
      return dictionary;
    }

    /// <summary>
    /// Applies a plant preset when the plant number has changed, then recomputes the configuration
    /// and writes the common, configuration, PA and sensor blocks back into the item list in a
    /// fixed order. Any exception is only traced and the method still reports success.
    /// </summary>
    public static CSimpleActionResult Set_Anlage_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      try
      {
        CDataManager dataManager = new CDataManager(a_data);
        CObject5579_210 configuration = new CObject5579_210();
        configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
        configuration.ExtractCommonData(ref dataManager);
        // Presets run only when the internal plant number differs from the previous one, so
        // re-applying the same plant keeps the user's function settings.
        if (configuration.conf.anlagen_nummer_intern != configuration.conf.anlagen_nummer_vorherige)
        {
          switch (configuration.conf.anlagen_nummer_intern)
          {
            case 10:
              configuration.anlagen_vorgabe_10();
              break;
            case 11:
              configuration.anlagen_vorgabe_11();
              break;
            case 12:
              configuration.anlagen_vorgabe_12();
              break;
            case 13:
              configuration.anlagen_vorgabe_13();
              break;
            case 15:
              configuration.anlagen_vorgabe_15();
              break;
            case 16:
              configuration.anlagen_vorgabe_16();
              break;
            case 19:
              configuration.anlagen_vorgabe_19();
              break;
            case 20:
              configuration.anlagen_vorgabe_20();
              break;
            case 21:
              configuration.anlagen_vorgabe_21();
              break;
            case 22:
              configuration.anlagen_vorgabe_22();
              break;
            case 23:
              configuration.anlagen_vorgabe_23();
              break;
            case 30:
              configuration.anlagen_vorgabe_30();
              break;
            case 31:
              configuration.anlagen_vorgabe_31();
              break;
            case 32:
              configuration.anlagen_vorgabe_32();
              break;
            case 33:
              configuration.anlagen_vorgabe_33();
              break;
            case 35:
              configuration.anlagen_vorgabe_35();
              break;
            case 40:
              configuration.anlagen_vorgabe_40();
              break;
            case 41:
              configuration.anlagen_vorgabe_41();
              break;
            case 45:
              configuration.anlagen_vorgabe_45();
              break;
            case 100:
              configuration.anlagen_vorgabe_100();
              break;
            case 101:
              configuration.anlagen_vorgabe_101();
              break;
            case 110:
              configuration.anlagen_vorgabe_110();
              break;
            case 111:
              configuration.anlagen_vorgabe_111();
              break;
            case 112:
              configuration.anlagen_vorgabe_112();
              break;
            case 116:
              configuration.anlagen_vorgabe_116();
              break;
            case 119:
              configuration.anlagen_vorgabe_119();
              break;
            default:
              // Unknown numbers are traced divided by ten with two decimals, so 215 is written as
              // "21.50".
              Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", (object) ((double) configuration.conf.anlagen_nummer_intern / 10.0)));
              break;
          }
        }
        // Unlike PostReadAnlage_200, this path also sets the plant mode of operation before the CO
        // and PA setup.
        configuration.SetzeAnlagenFunktionsweise();
        configuration.setup_co_daten();
        configuration.setup_pa_daten();
        configuration.UpdateCommonData(ref dataManager);
        // Each pass copies the item at the cursor 166 places further on: one extract, a jump of
        // 165, one add and a jump back of 166 leave the cursor one item past where it started, so
        // items 0 to 165 of this block land on items 166 to 331.
        for (int index = 0; index < 166; ++index)
        {
          string value = dataManager.ExtractString();
          dataManager.MoveIterator(165);
          dataManager.AddString(value, 0, (ushort) 2);
          dataManager.MoveIterator(-166);
        }
        configuration.UpdateConfData(ref dataManager);
        // Same copy pattern after the configuration block: each of the 90 items is duplicated 90
        // places further on.
        for (int index = 0; index < 90; ++index)
        {
          string value = dataManager.ExtractString();
          dataManager.MoveIterator(89);
          dataManager.AddString(value, 0, (ushort) 2);
          dataManager.MoveIterator(-90);
        }
        configuration.UpdatePA1Data(ref dataManager);
        configuration.UpdatePA2Data(ref dataManager);
        configuration.UpdatePA4Data(ref dataManager);
        configuration.UpdatePA5Data(ref dataManager);
        configuration.UpdateFuehlerData(ref dataManager);
        // Takes the user level from the next item in the list, replacing the database level set at
        // the start, before the tree items are updated.
        configuration.m_iUserLevel = dataManager.ExtractInt();
        configuration.UpdateTreeItems(ref dataManager);
      }
      catch (Exception ex)
      {
        // Failures are swallowed here; the true below is returned even when the writes stopped
        // part-way.
        Trace.WriteLine(ex.Message);
      }
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Same preset and write-back sequence as Set_Anlage_200, but without the plant mode step,
    /// without the two block copies and without a catch, so exceptions reach the caller.
    /// </summary>
    public static CSimpleActionResult PostReadAnlage_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager dataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
      configuration.ExtractCommonData(ref dataManager);
      // The preset runs only on a change of plant number, as in Set_Anlage_200.
      if (configuration.conf.anlagen_nummer_intern != configuration.conf.anlagen_nummer_vorherige)
      {
        switch (configuration.conf.anlagen_nummer_intern)
        {
          case 10:
            configuration.anlagen_vorgabe_10();
            break;
          case 11:
            configuration.anlagen_vorgabe_11();
            break;
          case 12:
            configuration.anlagen_vorgabe_12();
            break;
          case 13:
            configuration.anlagen_vorgabe_13();
            break;
          case 15:
            configuration.anlagen_vorgabe_15();
            break;
          case 16:
            configuration.anlagen_vorgabe_16();
            break;
          case 19:
            configuration.anlagen_vorgabe_19();
            break;
          case 20:
            configuration.anlagen_vorgabe_20();
            break;
          case 21:
            configuration.anlagen_vorgabe_21();
            break;
          case 22:
            configuration.anlagen_vorgabe_22();
            break;
          case 23:
            configuration.anlagen_vorgabe_23();
            break;
          case 30:
            configuration.anlagen_vorgabe_30();
            break;
          case 31:
            configuration.anlagen_vorgabe_31();
            break;
          case 32:
            configuration.anlagen_vorgabe_32();
            break;
          case 33:
            configuration.anlagen_vorgabe_33();
            break;
          case 35:
            configuration.anlagen_vorgabe_35();
            break;
          case 40:
            configuration.anlagen_vorgabe_40();
            break;
          case 41:
            configuration.anlagen_vorgabe_41();
            break;
          case 45:
            configuration.anlagen_vorgabe_45();
            break;
          case 100:
            configuration.anlagen_vorgabe_100();
            break;
          case 101:
            configuration.anlagen_vorgabe_101();
            break;
          case 110:
            configuration.anlagen_vorgabe_110();
            break;
          case 111:
            configuration.anlagen_vorgabe_111();
            break;
          case 112:
            configuration.anlagen_vorgabe_112();
            break;
          case 116:
            configuration.anlagen_vorgabe_116();
            break;
          case 119:
            configuration.anlagen_vorgabe_119();
            break;
          default:
            Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", (object) ((double) configuration.conf.anlagen_nummer_intern / 10.0)));
            break;
        }
      }
      configuration.setup_co_daten();
      configuration.setup_pa_daten();
      configuration.UpdateCommonData(ref dataManager);
      configuration.UpdateConfData(ref dataManager);
      configuration.UpdatePA1Data(ref dataManager);
      configuration.UpdatePA2Data(ref dataManager);
      configuration.UpdatePA4Data(ref dataManager);
      configuration.UpdatePA5Data(ref dataManager);
      configuration.UpdateFuehlerData(ref dataManager);
      // The extract moves the cursor past the user-level item; the next line then replaces the
      // read value with the current database user level before the tree update.
      configuration.m_iUserLevel = dataManager.ExtractInt();
      configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
      configuration.UpdateTreeItems(ref dataManager);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// The sender is cast to IBaseDatabase, so this handler only works when subscribed to a
    /// database's language event; it reloads the language file from that database's module folder.
    /// </summary>
    public static void languageChangedEventHandler(object sender, EventArgs e)
    {
      IBaseDatabase ibaseDatabase = (IBaseDatabase) sender;
      CMain.setLanguageFile(ibaseDatabase.getAdditionalValue("ModuleDirectory").ToString(), ibaseDatabase.language);
    }

    /// <summary>
    /// Rebuilds the complete controller image from the items, recomputes interlocks, imports them
    /// back and stores the compressed image with a header in parameter 9999. It needs
    /// m_dbSPPTabelle loaded and parameters 2, 3 and 9999 present in the current table.
    /// </summary>
    public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data, int Ist5575_8)
    {
      // Building from the items, computing interlocks and importing again keeps items and image
      // consistent before the image is compressed.
      RENVOTIXAnbindung.Reglerabbild reglerabbild = new RENVOTIXAnbindung.Reglerabbild(1);
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerabbild, CConfiguration_260.m_dbSPPTabelle);
      RENVOTIX_260.RENVOTIXGetVerriegelungen(ref reglerabbild, Ist5575_8);
      RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerabbild, CConfiguration_260.m_dbSPPTabelle);
      AppDatenaustausch.CompleteAbbildHeader abbildHeader = new AppDatenaustausch.CompleteAbbildHeader();
      abbildHeader.type = (ushort) 5575;
      // Firmware version and serial number come from parameters 2 and 3 and are cut to 16 bits by
      // the ushort casts; hardware version and high serial word are always 0.
      abbildHeader.fwVersion = (ushort) ((ITreeItem) a_data[0].database.currentParameterTable.parameters[2]).intValue;
      abbildHeader.hwVersion = (ushort) 0;
      abbildHeader.serialLo = (ushort) ((ITreeItem) a_data[0].database.currentParameterTable.parameters[3]).intValue;
      abbildHeader.serialHi = (ushort) 0;
      ((ITreeItem) a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(reglerabbild.aDatentraegerabbild, abbildHeader);
    }

    /// <summary>
    /// Central handler run after every upload-type action; it branches on the host's current action
    /// (new, start, read, memory-module read, file load, other) and ends by refreshing the 9999
    /// image and clearing modifications it caused.
    /// </summary>
    public static CSimpleActionResult UpdateAfterUpload_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      // The modified state before any change is kept so that, at the end, only modifications made
      // by this handler are cleared.
      bool wasModified = ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();
      if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
        Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
      // Lazy load of the SPP table; every image call below needs it.
      if (CConfiguration_260.m_dbSPPTabelle == null)
        CConfiguration_260.SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
      Trace.WriteLine(">>>>>> UpdateAfterUpload_200 <<<<<<\n");
      TTV4Action action = ((IOperatingMode) a_applicationInfo.getAdditionalValue("OperatingMode")).getAction();
      Trace.WriteLine(string.Format("ccccc {0}", (object) action));
      bool isOnlineMode = ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
      // Looks for parameter id 6 only when the first item carries flag bit 0, and acts on the
      // first match only.
      for (int index = 0; index < a_data.Count; ++index)
      {
        if (a_data[index] is IBaseParameter && ((IBaseParameter) a_data[index]).id == 6 && ((int) a_data[0].parameterFlags & 1) == 1)
        {
          // A plant number in CMain.Anlagen5575_8 sets parameter 8 to 1; any other plant is reset
          // to "10" and the plant change logic runs for it.
          if (CMain.Anlagen5575_8.Contains(a_data[index].intValue))
          {
            ITreeItem variantItem = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];
            variantItem.intValue = 1;
          }
          else
          {
            a_data[index].Value = "10";
            CConfiguration_260.Anlage_Aendern(a_data, a_applicationInfo, a_delayedOperation);
          }
          break;
        }
      }
      // A new document drops stored conversions and publishes a fresh cold-start image for the
      // module data exchange.
      if (action == TTV4Action.TV4_ACTION_NEW)
      {
        CConfiguration_260.m_dKonvertierungen = (Dictionary<int, byte>) null;
        RENVOTIXAnbindung.Reglerabbild kaltstartAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
        RENVOTIX_260.RENVOTIXReglerKaltstart(ref kaltstartAbbild, CMain.Ist5575_8(a_applicationInfo));
        GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(kaltstartAbbild.aDatentraegerabbild);
      }
      // On start, the file-load, read and write events are hooked, and offline documents get
      // cold-start values and the matching AA input list.
      if (action == TTV4Action.Start)
      {
        IApplicationRemoteControl remoteControl = (IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        remoteControl.startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);
        remoteControl.readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
        remoteControl.writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);
        // Reading communicationItem of the first item acts as a probe; if it throws, the method
        // returns at once without the offline import or the later steps.
        try
        {
          string communicationItem = a_data[0].communicationItem;
        }
        catch (Exception)
        {
          return (CSimpleActionResult) true;
        }
        if (!isOnlineMode)
        {
          RENVOTIXAnbindung.Reglerabbild startAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
          RENVOTIX_260.RENVOTIXReglerKaltstart(ref startAbbild, CMain.Ist5575_8(a_applicationInfo));
          RENVOTIXAnbindung.ReglerdatenImportieren(a_data, startAbbild, CConfiguration_260.m_dbSPPTabelle);
          startAbbild.stGlobals.anAAInputList.CopyTo((Array) CConfiguration_260.m_anAAInputList, 0);
        }
      }
      else if ((action == TTV4Action.Read || action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
      {
        // The whole-device flag is consumed here, so this branch runs once per explicit
        // whole-device read.
        CMain.m_readWholeDeviceCommand = false;
        RENVOTIXAnbindung.Reglerabbild geraeteAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
        // Reads the image written by the device-side tool; its status decides between the
        // conversion path and the error path below.
        CConfiguration_260.SpeicherabbildRegler speicherabbild = CConfiguration_260.DatenabbildVonDateiAuslesen();
        int firmwareVersion = ((ITreeItem) a_data[0].database.currentParameterTable.parameters[2]).intValue;
        // With firmware parameter below 132 the low byte at offset 1578 is forced to 131; when the
        // high byte is 0, the version later read there is 131, shown as "1.31".
        if (speicherabbild.anSpeicherabbild != null && firmwareVersion < 132)
          speicherabbild.anSpeicherabbild[1578] = (byte) 131;
        geraeteAbbild.aDatentraegerabbild = speicherabbild.anSpeicherabbild;
        if (speicherabbild.enStatus == CConfiguration_260.StatusAbbildAuslesen.AllesOK)
        {
          RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
          // Images from a memory module are not a full direct read: offsets 512 to 749 are reset
          // to cold-start values except the listed addresses, and the tail of the image comes from
          // the cold-start image.
          if (speicherabbild.nAbbildTyp != CConfiguration_260.TypDatenabbild.Direktverbindung)
          {
            RENVOTIXAnbindung.Reglerabbild kaltstartAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_260.RENVOTIXReglerKaltstart(ref kaltstartAbbild, CMain.Ist5575_8(a_applicationInfo));
            List<int> beibehalteneAdressen = new List<int>()
            {
              513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525,
              528, 529, 530, 531, 572, 573, 574, 578, 579, 580
            };
            // Index runs 0 to 237, so the covered range is offsets 512 to 749, the same range that
            // AbbilderVergleichen skips.
            for (int index = 0; index < 238; ++index)
            {
              if (!beibehalteneAdressen.Contains(index + 512))
                geraeteAbbild.aDatentraegerabbild[index + 512] = kaltstartAbbild.aDatentraegerabbild[index + 512];
            }
            // Only the small memory module also takes bytes 2048 to 2199 from the cold-start
            // image.
            if (speicherabbild.nAbbildTyp == CConfiguration_260.TypDatenabbild.SpeichermodulKlein)
              Buffer.BlockCopy((Array) kaltstartAbbild.aDatentraegerabbild, 2048, (Array) geraeteAbbild.aDatentraegerabbild, 2048, 152);
            // 2200 plus 1896 is 4096, so every byte from 2200 to the end of the image is taken
            // from the cold-start image.
            Buffer.BlockCopy((Array) kaltstartAbbild.aDatentraegerabbild, 2200, (Array) geraeteAbbild.aDatentraegerabbild, 2200, 1896);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
          }
          // The converted image starts from the device image array and is then run through the
          // version conversion for this controller variant.
          konvertiertesAbbild.aDatentraegerabbild = geraeteAbbild.aDatentraegerabbild;
          RENVOTIX_260.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild, CMain.Ist5575_8(a_applicationInfo));
          // AbbilderVergleichen returns false when any byte outside its excluded offsets differs;
          // it also records and saves those differences.
          if (!CConfiguration_260.AbbilderVergleichen(geraeteAbbild.aDatentraegerabbild, konvertiertesAbbild.aDatentraegerabbild))
          {
            ITreeItem versionItem = a_data[0].database.currentParameterTable.parameters[2];
            // The module version is the default of parameter 2 divided by 100, so "262" is shown
            // as "2.62".
            string moduleVersion = string.Format((IFormatProvider) new CultureInfo("en-US"), "{0:F2}", (object) ((double) int.Parse(versionItem.defaultValue) / 100.0));
            CWPFLanguageResourceManager languageResourceManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
            string caption = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConversionCompatible");
            string description = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConversionCompatibleDesc");
            string convertButton = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConvertButton");
            string cancelButton = ((CBaseLanguageResourceManager) languageResourceManager).getString("strCancelButton");
            string deviceVersion = string.Format((IFormatProvider) new CultureInfo("en-US"), "{0:F2}", (object) ((double) BitConverter.ToUInt16(geraeteAbbild.aDatentraegerabbild, 1578) / 100.0));
            bool convert;
            // When CMain.SameDecade reports false the user chooses between converting and
            // cancelling; otherwise the conversion runs silently whenever the device and module
            // version numbers differ.
            if (!CMain.SameDecade(BitConverter.ToUInt16(geraeteAbbild.aDatentraegerabbild, 1578), int.Parse(versionItem.defaultValue)))
              convert = CMessageBox.Show(caption, description.Replace("$DEVICEVERSION$", deviceVersion).Replace("$MODULVERSION$", moduleVersion), a_applicationInfo.applicationTitle, new string[2]
              {
                convertButton,
                cancelButton
              }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, (string) null) == MessageBoxResultEx.OK;
            else
              convert = (int) BitConverter.ToUInt16(geraeteAbbild.aDatentraegerabbild, 1578) != int.Parse(versionItem.defaultValue);
            if (convert)
            {
              // On conversion, the converted image gets interlocks and is imported, and the flag
              // is cleared so the generic recompute below does not overwrite it.
              geraeteAbbild.aDatentraegerabbild = konvertiertesAbbild.aDatentraegerabbild;
              RENVOTIX_260.RENVOTIXGetVerriegelungen(ref geraeteAbbild, CMain.Ist5575_8(a_applicationInfo));
              RENVOTIXAnbindung.ReglerdatenImportieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
              CConfiguration_260.m_bVerriegelungenBerechnen = false;
            }
          }
        }
        else
        {
          // An unreadable or outdated image file gives an empty image, a message about the
          // impossible consistency check, and no online conversion.
          geraeteAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
          CWPFLanguageResourceManager languageResourceManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
          string message = "";
          string caption = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConvertButton");
          Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref message);
          CMessageBox.Show(message, caption, MessageBoxButtons.OK);
          CConfiguration_260.m_bConversionOnline = false;
        }
        // When no converted image was imported, the image is rebuilt from the current items and
        // interlocks are recomputed; otherwise the skip is consumed.
        if (CConfiguration_260.m_bVerriegelungenBerechnen)
        {
          RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
          RENVOTIX_260.RENVOTIXGetVerriegelungen(ref geraeteAbbild, CMain.Ist5575_8(a_applicationInfo));
          RENVOTIXAnbindung.ReglerdatenImportieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
        }
        else
          CConfiguration_260.m_bVerriegelungenBerechnen = true;
        // Parameters with flag bit 0 are put back to their defaults after a device read.
        CConfiguration_260.SanityCheckGeraetAusgelesen(a_data);
      }
      else if (action == TTV4Action.ReadMemoryModule)
      {
        // Six communication items that read as "0" from a memory module are set to "2"; items
        // whose properties throw are skipped.
        foreach (ITreeItem treeItem in (IEnumerable<ITreeItem>) a_data)
        {
          try
          {
            if (treeItem is IBaseParameter && (treeItem.communicationItem == "178" || treeItem.communicationItem == "181" || treeItem.communicationItem == "184" || treeItem.communicationItem == "361" || treeItem.communicationItem == "364" || treeItem.communicationItem == "367") && treeItem.Value == "0")
              treeItem.Value = "2";
          }
          catch (Exception)
          {
          }
        }
        CConfiguration_260.SanityCheckGeraetAusgelesen(a_data);
      }
      else if (action == TTV4Action.LoadFile)
      {
        // First LoadFile pass: the marker item is set to "10" so that the second pass can see
        // whether it is still untouched.
        if (!CConfiguration_260.m_bEventVorLadenAbgeschlossen)
        {
          CConfiguration_260.m_bGeladeneDateiFormat422 = false;
          foreach (ITreeItem treeItem in (IEnumerable<ITreeItem>) a_data)
          {
            if (treeItem.name == "NEUEVERSION432INDIKATOR")
            {
              treeItem.Value = "10";
              break;
            }
          }
          // Interlocks are not recomputed after the first pass.
          CConfiguration_260.m_bEventVorLadenAbgeschlossen = true;
          CConfiguration_260.m_bVerriegelungenBerechnen = false;
        }
        else
        {
          // Second pass: the pass flag is reset for the next load and the recompute is enabled
          // unless a branch below imports its own image.
          CConfiguration_260.m_bEventVorLadenAbgeschlossen = false;
          CConfiguration_260.m_bVerriegelungenBerechnen = true;
          ProcessedLoadedFile loadedFile = LoadFile.LoadProcessedFile();
          List<string> loadedIds = LoadFile.GetIdListOfLoadedFile(loadedFile);
          // A file holding only id 9999 carries a full compressed image, which is restored byte
          // for byte instead of item by item.
          if (loadedIds[0] == "9999" && loadedIds.Count == 1)
          {
            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
            {
              string compressedAbbild = ((ITreeItem) a_data[0].database.currentParameterTable.parameters[9999]).Value;
              byte[] abbild = AppDatenaustausch.GetAbbildFromCompressedString(compressedAbbild);
              RENVOTIXAnbindung.Reglerabbild dateiAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
              // BlockCopy throws when the decompressed image is longer than the target image.
              Buffer.BlockCopy((Array) abbild, 0, (Array) dateiAbbild.aDatentraegerabbild, 0, abbild.Length);
              RENVOTIX_260.RENVOTIXGetVerriegelungen(ref dateiAbbild, CMain.Ist5575_8(a_applicationInfo));
              RENVOTIXAnbindung.ReglerdatenImportieren(a_data, dateiAbbild, CConfiguration_260.m_dbSPPTabelle);
              CConfiguration_260.m_bVerriegelungenBerechnen = false;
            }
          }
          else
          {
            // The marker is checked and then set back to its default, so the next load starts from
            // a clean marker.
            foreach (ITreeItem treeItem in (IEnumerable<ITreeItem>) a_data)
            {
              if (treeItem.name == "NEUEVERSION432INDIKATOR")
              {
                if (treeItem.Value == "10")
                  CConfiguration_260.m_bGeladeneDateiFormat422 = true;
                treeItem.Value = treeItem.defaultValue;
                break;
              }
            }
            // Old-format files are rebuilt through an image made with an older SPP table and
            // parameter list.
            if (CConfiguration_260.m_bGeladeneDateiFormat422)
            {
              string moduleDirectory = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
              List<string> editedItems = LoadFile.GetListOfEditedItems(loadedFile);
              RENVOTIXAnbindung.Reglerabbild altesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
              Dictionary<string, DB_ENTRY> altesSPPTabelle;
              List<ParameterEntry> parameterEntries;
              // From file version 200 on, fixed old table and tree files in the module folder are
              // used; older versions get their table and list from the loaded file itself.
              if (int.Parse(loadedFile.version) >= 200)
              {
                altesSPPTabelle = CConfiguration_260.AltesSPPDictionaryErzeugen(moduleDirectory + "\\OldKTSPP422.xml");
                parameterEntries = CConfiguration_260.GetTreeListeParameterEntries(moduleDirectory + "\\Old422.xml");
              }
              else
              {
                altesSPPTabelle = CommonFunctions.AltesSPPDictionaryErzeugen(moduleDirectory, loadedFile.database, loadedFile.version);
                parameterEntries = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, loadedFile);
              }
              // Groups parameter entries whose communication item contains '&'; "&123" and "123&"
              // both fall under key "123", and the value lists their indexes in parameterEntries.
              List<string> sammelIds = new List<string>();
              Dictionary<string, List<int>> sammelParameter = new Dictionary<string, List<int>>();
              for (int index = 0; index < parameterEntries.Count; ++index)
              {
                if (parameterEntries[index].communicationItem.Contains<char>('&'))
                {
                  string sammelId = parameterEntries[index].communicationItem.Replace("&", "");
                  if (!sammelIds.Contains(sammelId))
                  {
                    sammelParameter.Add(sammelId, new List<int>() { index });
                    sammelIds.Add(sammelId);
                  }
                  else
                    sammelParameter[sammelId].Add(index);
                }
              }
              var parameters = a_data[0].database.currentParameterTable.parameters;
              foreach (KeyValuePair<string, List<int>> keyValuePair in sammelParameter)
              {
                // Keys in either consistency flag list are left alone; for the others the
                // collective parameter is set from its members only when the file edited none of
                // them and all members agree.
                if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(keyValuePair.Key) && !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(keyValuePair.Key))
                {
                  bool edited = false;
                  for (int index = 0; index < keyValuePair.Value.Count; ++index)
                  {
                    if (editedItems.Contains(parameterEntries[keyValuePair.Value[index]].Id))
                    {
                      edited = true;
                      break;
                    }
                  }
                  if (!edited)
                  {
                    bool allEqual = true;
                    for (int index = 0; index < keyValuePair.Value.Count - 1; ++index)
                    {
                      if (((ITreeItem) parameters[int.Parse(parameterEntries[keyValuePair.Value[index]].Id)]).Value != ((ITreeItem) parameters[int.Parse(parameterEntries[keyValuePair.Value[index + 1]].Id)]).Value)
                      {
                        allEqual = false;
                        break;
                      }
                    }
                    // Example: members 40 and 41 both hold "5" and collective parameter 123 holds
                    // "3", so parameter 123 is set to "5"; with members "5" and "6" nothing
                    // changes.
                    if (allEqual && ((ITreeItem) parameters[int.Parse(keyValuePair.Key)]).Value != ((ITreeItem) parameters[int.Parse(parameterEntries[keyValuePair.Value[0]].Id)]).Value)
                      ((ITreeItem) parameters[int.Parse(keyValuePair.Key)]).Value = ((ITreeItem) parameters[int.Parse(parameterEntries[keyValuePair.Value[0]].Id)]).Value;
                  }
                }
              }
              // Builds the old image from the collected entries, using only the edited items
              // listed for the loaded file.
              RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, parameterEntries, editedItems, altesAbbild, altesSPPTabelle);
              // Files below version 200 also get their firmware version written into the image and
              // pass through version conversion.
              if (int.Parse(loadedFile.version) < 200)
              {
                CommonFunctions.CopyFWVersionManuallyIntoReglerabbild<RENVOTIXAnbindung.Reglerabbild>(ref altesAbbild, loadedFile);
                RENVOTIX_260.RENVOTIXVersionskonvertierung(ref altesAbbild, CMain.Ist5575_8(a_applicationInfo));
              }
              RENVOTIX_260.RENVOTIXGetVerriegelungen(ref altesAbbild, CMain.Ist5575_8(a_applicationInfo));
              RENVOTIXAnbindung.ReglerdatenImportieren(a_data, altesAbbild, CConfiguration_260.m_dbSPPTabelle);
              CConfiguration_260.m_bVerriegelungenBerechnen = false;
            }
          }
          // Reached when no dedicated image was imported, such as a plain current-format file, so
          // the image is rebuilt from the items and the AA list refreshed.
          if (CConfiguration_260.m_bVerriegelungenBerechnen)
          {
            RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, CConfiguration_260.m_dbSPPTabelle);
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, CConfiguration_260.m_dbSPPTabelle);
            abbild.stGlobals.anAAInputList.CopyTo((Array) CConfiguration_260.m_anAAInputList, 0);
          }
          CConfiguration_260.SanityCheckGeraetAusgelesen(a_data);
        }
      }
      else if (!isOnlineMode)
      {
        // All other offline actions recompute interlocks, unless a handler already did so and left
        // the skip flag.
        if (CConfiguration_260.m_bVerriegelungenBerechnen)
        {
          RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
          RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, CConfiguration_260.m_dbSPPTabelle);
          RENVOTIX_260.RENVOTIXGetVerriegelungen(ref abbild, CMain.Ist5575_8(a_applicationInfo));
          RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, CConfiguration_260.m_dbSPPTabelle);
        }
        else
          CConfiguration_260.m_bVerriegelungenBerechnen = true;
      }
      // Runs on every path that gets this far, so parameter 9999 always reflects the final item
      // values.
      CConfiguration_260.ErzeugeKomplettesAbbildFuerID9999(a_data, CMain.Ist5575_8(a_applicationInfo));
      // The language file is set up only once, while the global language code is still empty, and
      // the database language event is hooked at the same time.
      if (Trovis55xx.Globals.g_strLangCode == string.Empty)
      {
        Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
        CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
        try
        {
          a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(CConfiguration_260.languageChangedEventHandler);
        }
        catch (Exception ex)
        {
          System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
        }
      }
      // Global flag that later handlers can read to know that an upload update has happened.
      CGlobals.g_bUpdatingAfterUploading = true;
      IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
      // Modifications are cleared only if the document was unmodified on entry, so user changes
      // made before this call are kept.
      if (!wasModified && applicationRemoteControl.isModified())
        applicationRemoteControl.clearModified();
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Resets every parameter item with flag bit 0 to its default value.
    /// </summary>
    public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
    {
      foreach (ITreeItem aData in (IEnumerable<ITreeItem>) a_data)
      {
        if (aData is IBaseParameter && ((int) aData.parameterFlags & 1) == 1)
          aData.Value = aData.defaultValue;
      }
    }

    /// <summary>
    /// Asks for confirmation and then prepares the item list for download: function-block bit
    /// arrays become hex strings, block values are copied between their slots, number texts are
    /// reformatted and a flag word is cut to one byte. Returns false only when the user does not
    /// confirm.
    /// </summary>
    public static CSimpleActionResult CheckBeforeDownload_190(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      string text = "";
      Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref text);
      if (StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(text, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.OK)
        return (CSimpleActionResult) false;
      // 128 slots, of which this method uses at most the first 9.
      float[] values = new float[128];
      CDataManager dataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
      configuration.ExtractCommonData(ref dataManager);
      configuration.setup_co_daten();
      // Eight rows of three bytes, one row per CO in the order below.
      byte[][] fbBytes = Utility.CreateJaggedArray<byte[][]>(8, 3);
      // This CO order is the same one PostEditFBArray_210 uses to decode the string, so writing
      // and reading the 48-character string stay in step.
      int[] coNummern = new int[8]
      {
        CGlobals.CO1,
        CGlobals.CO2,
        CGlobals.CO4,
        CGlobals.CO5,
        CGlobals.CO6,
        CGlobals.CO7,
        CGlobals.CO8,
        CGlobals.CO3
      };
      for (int index = 0; index < 8; ++index)
        Array.Copy((Array) configuration.conf.info[coNummern[index]], (Array) fbBytes[index], 3);
      text = string.Empty;
      // The 24 bytes become 48 hex characters, two per byte; a row 0x0A, 0x00, 0xFF gives
      // "0A00FF".
      for (int index = 0; index < 24; ++index)
        text += string.Format("{0:X2}", (object) fbBytes[index / 3][index % 3]);
      // The hex string goes three items before where the common data extraction left the cursor.
      dataManager.MoveIterator(-3);
      dataManager.AddString(text, (byte) 2, (ushort) 0);
      text = string.Empty;
      // CO9 gets its own six-character string in the next item.
      Array.Copy((Array) configuration.conf.info[CGlobals.CO9], (Array) fbBytes[0], 3);
      for (int index = 0; index < 3; ++index)
        text += string.Format("{0:X2}", (object) fbBytes[0][index]);
      dataManager.AddString(text, (byte) 2, (ushort) 0);
      dataManager.MoveIterator(1);
      // One item is skipped and the following one is set to 1.
      dataManager.AddString(1.0, (byte) 2, (ushort) 0);
      bool wwMitMischer = configuration.WWmitMischer();
      Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", wwMitMischer.ToString());
      int offset;
      // The source of the nine M2 values sits 18 items ahead with a mixer in the hot-water circuit
      // and 9 items ahead without.
      if (wwMitMischer)
      {
        dataManager.MoveIterator(18);
        offset = 18;
      }
      else
      {
        dataManager.MoveIterator(9);
        offset = 9;
      }
      for (int index = 0; index < 9; ++index)
        values[index] = (float) dataManager.ExtractFloat();
      // Moving back by offset plus 9 returns to where the read started, so the nine values are
      // written into the first nine slots.
      dataManager.MoveIterator(-offset - 9);
      for (int index = 0; index < 9; ++index)
        dataManager.AddString((double) values[index], (byte) 2, (ushort) 0);
      dataManager.MoveIterator(18);
      // These function-block states pick which four-value groups are copied inside the flow-rate
      // block.
      bool co5Fb10 = configuration.GetInfo(CGlobals.CO5, 10);
      bool co5Fb11 = configuration.GetInfo(CGlobals.CO5, 11);
      bool co5Fb13 = configuration.GetInfo(CGlobals.CO5, 13);
      bool co6Fb11 = configuration.GetInfo(CGlobals.CO6, 11);
      bool co6Fb12 = configuration.GetInfo(CGlobals.CO6, 12);
      // Relative to the block start, group 0-3 is read for CO5 FB10, otherwise group 16-19 for CO6
      // FB12; the cursor is moved back to the start each time.
      if (co5Fb10)
      {
        for (int index = 0; index < 4; ++index)
          values[index] = (float) dataManager.ExtractFloat();
        dataManager.MoveIterator(-4);
      }
      else if (co6Fb12)
      {
        dataManager.MoveIterator(16);
        for (int index = 0; index < 4; ++index)
          values[index] = (float) dataManager.ExtractFloat();
        dataManager.MoveIterator(-20);
      }
      // CO5 FB11 reads group 4-7 into values 4-7, and with FB13 also group 8-11 into values 0-3;
      // otherwise CO6 FB11 reads group 12-15 into values 4-7.
      if (co5Fb11)
      {
        dataManager.MoveIterator(4);
        for (int index = 0; index < 4; ++index)
          values[index + 4] = (float) dataManager.ExtractFloat();
        dataManager.MoveIterator(-8);
        if (co5Fb13)
        {
          dataManager.MoveIterator(8);
          for (int index = 0; index < 4; ++index)
            values[index] = (float) dataManager.ExtractFloat();
          dataManager.MoveIterator(-12);
        }
      }
      else if (co6Fb11)
      {
        dataManager.MoveIterator(12);
        for (int index = 0; index < 4; ++index)
          values[index + 4] = (float) dataManager.ExtractFloat();
        dataManager.MoveIterator(-16);
      }
      // Values 0-3 go to group 20-23 and values 4-7 to group 24-27, each only when one of its
      // source options is active.
      if (co5Fb10 | co6Fb12 | co5Fb13)
      {
        dataManager.MoveIterator(20);
        for (int index = 0; index < 4; ++index)
        {
          dataManager.AddString((double) values[index], (byte) 2, (ushort) 0);
          Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", (object) index, (object) values[index]));
        }
        dataManager.MoveIterator(-24);
      }
      if (co5Fb11 | co6Fb11)
      {
        dataManager.MoveIterator(24);
        for (int index = 0; index < 4; ++index)
        {
          dataManager.AddString((double) values[index + 4], (byte) 2, (ushort) 0);
          Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", (object) index, (object) values[index + 4]));
        }
        dataManager.MoveIterator(-28);
      }
      // Skipping 28 items leaves the cursor right after the flow-rate block.
      dataManager.MoveIterator(28);
      // Three number texts are upper-cased and every 'P' becomes a comma, so "12p5" is rewritten
      // as "12,5".
      for (int index = 0; index < 3; ++index)
      {
        text = dataManager.ExtractString();
        text = text.ToUpper();
        text = text.Replace('P', ',');
        dataManager.MoveIterator(-1);
        dataManager.AddString(text, (byte) 2, (ushort) 0);
        Trace.WriteLine(string.Format("PostEditNumber  {0}", (object) text));
      }
      // The flag word is written back as its low byte only: 4660 (0x1234) becomes 52 (0x34).
      int flags = dataManager.ExtractInt();
      dataManager.ExtractInt();
      dataManager.MoveIterator(-2);
      dataManager.AddString((double) (byte) flags, (byte) 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Copies the read version into item 1, then checks it against the minimum and maximum in items
    /// 2 and 3; an out-of-range version replaces item 0 with the first item's default, or 0 when
    /// that default is not an integer.
    /// </summary>
    public static CSimpleActionResult PostReadVersion(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      int version = cdataManager.ExtractInt();
      cdataManager.ExtractInt();
      int minVersion = cdataManager.ExtractInt();
      int maxVersion = cdataManager.ExtractInt();
      cdataManager.ExtractInt();
      // The cursor is reset and moved to item 1 before the version is written there.
      cdataManager.InitIterator();
      cdataManager.MoveIterator(1);
      cdataManager.AddString((double) version, 2, (ushort) 0);
      if (version < minVersion || version > maxVersion)
      {
        int defaultVersion;
        int.TryParse(a_data[0].defaultValue, out defaultVersion);
        cdataManager.InitIterator();
        cdataManager.AddString((double) defaultVersion, 2, (ushort) 0);
      }
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Decodes the hex bit array found at item 334 into five rows of three bytes, applies only the
    /// first row to CO9, and rewrites every CO's function-block values from item 0 onward with
    /// locks for inactive blocks. Sensor data always follows; configuration data only in online
    /// mode.
    /// </summary>
    public static CSimpleActionResult PostEditFBArrayEx_210(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      byte[][] fbBytes = Utility.CreateJaggedArray<byte[][]>(5, 3);
      CDataManager cdataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.ExtractCommonData(ref cdataManager);
      cdataManager.InitIterator();
      // The bit array string sits at item 334 of the list.
      cdataManager.MoveIterator(334);
      string bitArray = cdataManager.ExtractString();
      cdataManager.ExtractInt();
      IApplicationRemoteControl remoteControl = (IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
      bool isOnlineMode = remoteControl.isOnlineMode;
      Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", (object) bitArray));
      // All 15 bytes are cleared first, so a short string leaves the remaining bytes at 0.
      Utility.FillArray2<byte>(fbBytes, (byte) 0, new int[2] { 5, 3 });
      // Two hex characters per byte; an odd trailing character is ignored, and more than 30
      // characters need a sixth row and throw IndexOutOfRangeException.
      int length = bitArray.Length / 2;
      Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", (object) length));
      for (int index = 0; index < length; ++index)
      {
        string s = bitArray.Substring(index * 2, 2);
        fbBytes[index / 3][index % 3] = Convert.ToByte(s, 16);
      }
      // Only row 0 is used; the other rows are decoded but not applied here.
      Array.Copy((Array) fbBytes[0], (Array) configuration.conf.info[CGlobals.CO9], 3);
      configuration.setup_co_daten();
      cdataManager.InitIterator();
      int fb;
      // Each CO writes one item per function block in its range, locking the item when the block
      // is not active, so the item order must follow these loops exactly.
      for (fb = CGlobals.F01; fb <= CGlobals.F20; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO1, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO1, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F17; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO2, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO2, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F21; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO4, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO4, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F00; fb <= CGlobals.F23; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO5, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO5, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F12; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO6, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO6, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F22; ++fb)
      {
        Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", (object) fb, (object) configuration.GetInfoInt(CGlobals.CO7, fb)));
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO7, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO7, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F22; ++fb)
      {
        Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", (object) fb, (object) configuration.GetInfoInt(CGlobals.CO9, fb)));
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO9, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO9, fb), 2, (ushort) 0);
      }
      // Five items after the last function block the sensor data starts.
      cdataManager.MoveIterator(5);
      configuration.UpdateFuehlerData(ref cdataManager);
      if (isOnlineMode)
        configuration.UpdateConfData(ref cdataManager);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Same rewrite as PostEditFBArrayEx_210, but the bit array holds eight rows that are applied
    /// to eight COs, and configuration data is updated when the item after the string is nonzero.
    /// </summary>
    public static CSimpleActionResult PostEditFBArray_210(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      byte[][] fbBytes = Utility.CreateJaggedArray<byte[][]>(8, 3);
      CDataManager cdataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.ExtractCommonData(ref cdataManager);
      cdataManager.InitIterator();
      cdataManager.MoveIterator(334);
      string bitArray = cdataManager.ExtractString();
      // This item decides below whether configuration data is written back.
      int updateConf = cdataManager.ExtractInt();
      Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", (object) bitArray));
      Utility.FillArray2<byte>(fbBytes, (byte) 0, new int[2] { 8, 3 });
      int length = bitArray.Length / 2;
      Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", (object) length));
      // Up to 24 bytes fit; 48 characters fill every row, and a longer string throws
      // IndexOutOfRangeException.
      for (int index = 0; index < length; ++index)
      {
        string s = bitArray.Substring(index * 2, 2);
        fbBytes[index / 3][index % 3] = Convert.ToByte(s, 16);
      }
      // Row order matches the encoding in CheckBeforeDownload_190, with CO3 last.
      int[] coNummern = new int[8]
      {
        CGlobals.CO1,
        CGlobals.CO2,
        CGlobals.CO4,
        CGlobals.CO5,
        CGlobals.CO6,
        CGlobals.CO7,
        CGlobals.CO8,
        CGlobals.CO3
      };
      for (int index = 0; index < 8; ++index)
        Array.Copy((Array) fbBytes[index], (Array) configuration.conf.info[coNummern[index]], 3);
      configuration.setup_co_daten();
      cdataManager.InitIterator();
      int fb;
      for (fb = CGlobals.F01; fb <= CGlobals.F20; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO1, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO1, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F17; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO2, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO2, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F21; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO4, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO4, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F00; fb <= CGlobals.F23; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO5, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO5, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F12; ++fb)
      {
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO6, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO6, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F22; ++fb)
      {
        Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", (object) fb, (object) configuration.GetInfoInt(CGlobals.CO7, fb)));
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO7, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO7, fb), 2, (ushort) 0);
      }
      for (fb = CGlobals.F01; fb <= CGlobals.F22; ++fb)
      {
        Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", (object) fb, (object) configuration.GetInfoInt(CGlobals.CO9, fb)));
        cdataManager.EnableLock(!configuration.GetState(CGlobals.CO9, fb));
        cdataManager.AddString((double) configuration.GetInfoInt(CGlobals.CO9, fb), 2, (ushort) 0);
      }
      cdataManager.MoveIterator(5);
      configuration.UpdateFuehlerData(ref cdataManager);
      if (updateConf != 0)
        configuration.UpdateConfData(ref cdataManager);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Merges a selection into a special-function flag word: a nonzero selection is ORed in, while
    /// selection 0 clears bit 32 when it is set and otherwise leaves the word unchanged.
    /// </summary>
    public static CSimpleActionResult PostEditAnaBin(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int selection = cdataManager.ExtractInt();
      int flags = cdataManager.ExtractInt();
      // Example: flags 37 (32+4+1) with selection 0 become 5; flags 4 with selection 3 become 7.
      if (selection == 0)
        flags = (flags & 32) == 0 ? flags | selection : flags & -33;
      else
        flags |= selection;
      // The flag item was the last one read, so one step back writes the new word over it; the
      // global copy is updated too.
      cdataManager.MoveIterator(-1);
      cdataManager.AddString((double) flags, 2, (ushort) 0);
      CGlobals.g_intSonderFlags_200 = flags;
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Splits a binary-input word into six single-bit items, the bit position taken from the table
    /// or written directly as a mask.
    /// </summary>
    public static CSimpleActionResult PostEditBEArray_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      // Index to bit number; index 13 maps to -1 and is not used below.
      int[] bitPositions = new int[17]
      {
        0,
        1,
        2,
        3,
        4,
        5,
        15,
        6,
        7,
        8,
        9,
        10,
        11,
        -1,
        12,
        13,
        14
      };
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      // After this read the cursor is on item 1, where the first bit result goes.
      int value = cdataManager.ExtractInt();
      // Table entries 9, 16 and 10 give bits 8, 14 and 9; for value 4352 (bits 8 and 12) the first
      // three items become 1, 0, 0.
      cdataManager.AddString((double) ((value & 1 << bitPositions[9]) == 0 ? 0 : 1), 2, (ushort) 0);
      cdataManager.AddString((double) ((value & 1 << bitPositions[16]) == 0 ? 0 : 1), 2, (ushort) 0);
      cdataManager.AddString((double) ((value & 1 << bitPositions[10]) == 0 ? 0 : 1), 2, (ushort) 0);
      // One item is skipped before the second group.
      cdataManager.MoveIterator(1);
      cdataManager.AddString((double) ((value & 1 << bitPositions[9]) == 0 ? 0 : 1), 2, (ushort) 0);
      // Masks 4096 and 8192 are bits 12 and 13; for 4352 the last three items become 1, 1, 0.
      cdataManager.AddString((double) ((value & 4096) == 0 ? 0 : 1), 2, (ushort) 0);
      cdataManager.AddString((double) ((value & 8192) == 0 ? 0 : 1), 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Edit dialog for the creep-flow limit choice, which lists two display/raw pairs from the item
    /// list. From version 200 a choice of 0 opens a second dialog for one flag bit; the choice goes
    /// back to item 0 and the second flag word to item 6.
    /// </summary>
    public static CSimpleEditActionResult EditSchleichMengBegr(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager dataManager = new CDataManager(a_data);
      dataManager.InitIterator();
      CComboEditDlg comboEditDlg = new CComboEditDlg();
      // Item layout read here: choice, one skipped item, label text, bit number, flag word, one
      // skipped item, second flag word.
      string choice = dataManager.ExtractString();
      dataManager.ExtractString();
      string version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
      string text = dataManager.ExtractString();
      int bitNumber = dataManager.ExtractInt();
      int flags = dataManager.ExtractInt();
      dataManager.ExtractInt();
      CGlobals.g_intSonderFlags2_200 = dataManager.ExtractInt();
      int count;
      // Versions below 200 keep four more items before the pairs and have no second dialog.
      if (int.Parse(version) < 200)
      {
        bool found = false;
        dataManager.MoveIterator(4);
        for (count = 4; count != 0; count -= 2)
        {
          string display = dataManager.ExtractString();
          string raw = dataManager.ExtractString();
          try
          {
            // A duplicate display text throws ArgumentException, which is caught so the first pair
            // with that text stays in the map.
            comboEditDlg.m_dataMap.Add(display, raw);
            if (string.Compare(raw, choice) == 0)
              found = true;
          }
          catch (ArgumentException)
          {
          }
        }
        // When the current choice matches no raw value it is still parsed as an integer, so a
        // non-numeric value throws FormatException here.
        if (!found)
          int.Parse(choice);
        comboEditDlg.m_strChoice = string.Format("{0}", (object) choice);
        comboEditDlg.m_strText = string.Format("{0}", (object) text);
        // Only an OK result (true) takes the dialog's choice; cancel or close keeps the old one.
        if (((Window) comboEditDlg).ShowDialog() == true)
          choice = string.Format("{0}", (object) comboEditDlg.m_strChoice);
      }
      else
      {
        // From version 200 the pairs follow directly after the second flag word.
        for (count = 4; count != 0; count -= 2)
        {
          string display = dataManager.ExtractString();
          string raw = dataManager.ExtractString();
          try
          {
            comboEditDlg.m_dataMap.Add(display, raw);
          }
          catch (ArgumentException ex)
          {
            System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
          }
        }
        comboEditDlg.m_strChoice = string.Format("{0}", (object) choice);
        comboEditDlg.m_strText = string.Format("{0}", (object) text);
        if (((Window) comboEditDlg).ShowDialog() == true)
        {
          choice = string.Format("{0}", (object) comboEditDlg.m_strChoice);
          // A nonzero choice clears bit 0 of the second flag word; 0 sets it and then lets the
          // user pick the selected bit of the flag word.
          if (int.Parse(choice) != 0)
          {
            CGlobals.g_intSonderFlags2_200 &= -2;
          }
          else
          {
            CGlobals.g_intSonderFlags2_200 |= 1;
            // The second dialog starts from the current state of bit bitNumber: with flags 5 and
            // bitNumber 2 it opens on "1".
            string bitValue = string.Format("{0}", (object) ((flags & 1 << bitNumber) == 0 ? 0 : 1));
            comboEditDlg = new CComboEditDlg();
            comboEditDlg.m_dataMap.Clear();
            // The next two pairs in the list fill the second dialog's map.
            for (count = 4; count != 0; count -= 2)
            {
              string display = dataManager.ExtractString();
              string raw = dataManager.ExtractString();
              try
              {
                comboEditDlg.m_dataMap.Add(display, raw);
              }
              catch (ArgumentException ex)
              {
                System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
              }
            }
            comboEditDlg.m_strChoice = string.Format("{0}", (object) bitValue);
            comboEditDlg.m_strText = string.Format("{0}", (object) text);
            if (((Window) comboEditDlg).ShowDialog() == true)
            {
              bitValue = string.Format("{0}", (object) comboEditDlg.m_strChoice);
              // Choosing 0 clears the bit and any other value sets it; with bitNumber 3, flags 5
              // become 13 when the bit is set.
              if (int.Parse(bitValue) == 0)
                flags &= ~(1 << bitNumber);
              else
                flags |= 1 << bitNumber;
              // The flag word item is rewritten in place at item 4.
              dataManager.InitIterator();
              dataManager.MoveIterator(4);
              dataManager.AddString((double) flags, (byte) 2, (ushort) 0);
            }
          }
        }
      }
      // After the choice is written at item 0 the cursor is on item 1, and five more steps reach
      // the second flag word at item 6.
      dataManager.InitIterator();
      dataManager.AddString(choice, (byte) 2, (ushort) 0);
      dataManager.MoveIterator(5);
      dataManager.AddString((double) CGlobals.g_intSonderFlags2_200, (byte) 2, (ushort) 0);
      return (CSimpleEditActionResult) true;
    }

    /// <summary>
    /// Converts the stored raw choice to its display text by searching two display/raw pairs; a
    /// value that matches no pair is returned unchanged.
    /// </summary>
    public static TConvertInResult ConvertSchleichMengBegrToProcessed(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      CDataManager dataManager = new CDataManager(a_data);
      dataManager.InitIterator();
      string value = dataManager.ExtractString();
      dataManager.ExtractString();
      string version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
      // The pairs start at item 3, or at item 7 for database versions below 200.
      dataManager.MoveIterator(1);
      if (int.Parse(version) < 200)
        dataManager.MoveIterator(4);
      int count = 4;
      string display = "";
      bool found = false;
      // count starts at 4 and drops by 2, so at most two pairs are compared.
      while (count != 0)
      {
        display = dataManager.ExtractString();
        string raw = dataManager.ExtractString();
        if (raw.CompareTo(value) == 0)
        {
          found = true;
          break;
        }
        count -= 2;
      }
      // The display text is used only on a match; otherwise the raw value stays.
      if (found)
        value = display;
      return new TConvertInResult()
      {
        iconIndex = -1,
        Value = value
      };
    }

    /// <summary>
    /// Reverse of ConvertSchleichMengBegrToProcessed: searches the same two pairs by display text
    /// and returns the raw value, or the input unchanged when nothing matches.
    /// </summary>
    public static string ConvertSchleichMengBegrToRaw(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      CDataManager dataManager = new CDataManager(a_data);
      dataManager.InitIterator();
      string value = dataManager.ExtractString();
      dataManager.ExtractString();
      string version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
      dataManager.MoveIterator(1);
      if (int.Parse(version) < 200)
        dataManager.MoveIterator(4);
      int count = 4;
      string raw = "";
      bool found = false;
      // At most two pairs are checked, the same as in the display conversion.
      while (count != 0)
      {
        string display = dataManager.ExtractString();
        raw = dataManager.ExtractString();
        if (display.CompareTo(value) == 0)
        {
          found = true;
          break;
        }
        count -= 2;
      }
      if (found)
        value = raw;
      return value;
    }

    /// <summary>
    /// Sets the operating-mode selection into bit 1 of the special-function flags: a nonzero
    /// selection clears bit 1 and 0 sets it, so flags 7 with selection 1 become 5.
    /// </summary>
    public static CSimpleActionResult PostEditWahlBA_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager dataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
      configuration.ExtractCommonData(ref dataManager);
      int selection = dataManager.ExtractInt();
      int flags = dataManager.ExtractInt();
      if (selection != 0)
        flags &= -3;
      else
        flags |= 2;
      // The global copy is updated before the CO setup, so code reading it during setup sees the
      // new value.
      CGlobals.g_intSonderFlags_200 = flags;
      configuration.setup_co_daten();
      configuration.UpdateCommonData(ref dataManager);
      // The flag word is written one item after where the common data update left the cursor.
      dataManager.MoveIterator(1);
      dataManager.AddString((double) flags, 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Keeps a flag bit and a run of state items in step after an edit. From version 200 the state
    /// comes from the flag bit and an edited state of 0 stops at once; older versions take the
    /// state from item 1 and write it into the flag bit.
    /// </summary>
    public static CSimpleActionResult PostEditSchleichMengBegr(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      cdataManager.ExtractFloat();
      float version = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
      int state = cdataManager.ExtractInt();
      // From version 200, a state of 0 leaves all items unchanged.
      if (state == 0 && (double) version >= 200.0)
        return (CSimpleActionResult) true;
      // Item 2 is skipped; bit number, flag word, one skipped item and the repeat count follow.
      cdataManager.MoveIterator(1);
      int bitNumber = cdataManager.ExtractInt();
      int flags = cdataManager.ExtractInt();
      cdataManager.ExtractInt();
      int count = cdataManager.ExtractInt();
      // From version 200 the state is read from bit bitNumber of the flag word, so the bit
      // decides.
      if ((double) version >= 200.0)
        state = (flags & 1 << bitNumber) != 0 ? 1 : 0;
      // The state is written into the next count items; a count of 0 writes none.
      for (int index = 0; index < count; ++index)
        cdataManager.AddString((double) state, 2, (ushort) 0);
      // Versions below 200 store the state into the flag bit; from 200 the bit is already equal to
      // the state, so nothing changes.
      if (state == 0)
        flags &= ~(1 << bitNumber);
      else
        flags |= 1 << bitNumber;
      // Item 2 receives the bit value and item 4 the flag word; example: bitNumber 3, flags 5,
      // state 1 with version 150 give item 2 = 1 and flags 13.
      cdataManager.InitIterator();
      cdataManager.MoveIterator(2);
      cdataManager.AddString((double) ((flags & 1 << bitNumber) == 0 ? 0 : 1), 2, (ushort) 0);
      cdataManager.MoveIterator(1);
      cdataManager.AddString((double) flags, 2, (ushort) 0);
      cdataManager.MoveIterator(2);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Copies bit 32 of the special flags into item 2 and, for user levels 1 and 3, sets bit 0 of
    /// the flag word and the global adaptation flag.
    /// </summary>
    public static CSimpleActionResult PostEditSpecialFunctions_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int flags = cdataManager.ExtractInt();
      cdataManager.ExtractInt();
      int userLevel = a_applicationInfo.getDatabase().userLevel;
      // extFlag is either 32 or 0, a copy of that single bit.
      int extFlag = (flags & 32) != 0 ? 32 : 0;
      // Other user levels set the global to 0 but do not clear bit 0 in the flag word.
      CGlobals.g_intExtKurzAdap_200 = userLevel == 1 || userLevel == 3 ? 1 : 0;
      if (CGlobals.g_intExtKurzAdap_200 != 0)
        flags |= CGlobals.g_intExtKurzAdap_200;
      // After two reads the cursor is on item 2, where the bit copy is written; the flag word then
      // goes back to item 0.
      cdataManager.AddString((double) extFlag, 2, (ushort) 0);
      cdataManager.InitIterator();
      cdataManager.AddString((double) flags, 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Maps tariff-switch values 129 and 130 to 128, and 1 and 2 to 0, writing the mapped value
    /// back to item 0; other values stay unchanged in the item and in the global.
    /// </summary>
    public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int tariff = cdataManager.ExtractInt();
      CGlobals.g_intTarifUmSchaltung_200 = tariff;
      // The global holds the value before mapping until one of these branches replaces it.
      if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
      {
        CGlobals.g_intTarifUmSchaltung_200 = 128;
        cdataManager.MoveIterator(-1);
        cdataManager.AddString((double) CGlobals.g_intTarifUmSchaltung_200, 0, (ushort) 1);
      }
      else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
      {
        CGlobals.g_intTarifUmSchaltung_200 = 0;
        cdataManager.MoveIterator(-1);
        cdataManager.AddString((double) CGlobals.g_intTarifUmSchaltung_200, 0, (ushort) 1);
      }
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Reads the first item as text and changes nothing.
    /// </summary>
    public static CSimpleActionResult PostEditExFerienArray_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      cdataManager.ExtractString();
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Stores the second flag word globally and writes its bit 0 into item 1.
    /// </summary>
    public static CSimpleActionResult PostEditSpecialFunctions2_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      CGlobals.g_intSonderFlags2_200 = cdataManager.ExtractInt();
      // Item 1 is 1 when the flag word is odd and 0 when it is even.
      cdataManager.AddString((double) (CGlobals.g_intSonderFlags2_200 & 1), 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Stores the start and stop times globally and passes EnableLock whether the two differ; equal
    /// times pass false.
    /// </summary>
    public static CSimpleActionResult PostEditLegioStartStop_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      CGlobals.g_intStartZeit_200 = cdataManager.ExtractInt();
      CGlobals.g_intStopZeit_200 = cdataManager.ExtractInt();
      cdataManager.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Stores a limit into the flow or the power global, chosen by the first item, cutting the
    /// fraction off by the int cast: 12.7 becomes 12.
    /// </summary>
    public static CSimpleActionResult PostEditGrenzWert_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int isFlow = cdataManager.ExtractInt();
      double limit = cdataManager.ExtractFloat();
      if (isFlow != 0)
        CGlobals.g_intDurchflussGrenzWertHk_200 = (int) limit;
      else
        CGlobals.g_intLeistungGrenzWertHk_200 = (int) limit;
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Read-side twin of PostEditSchleichMengBegr: the version comes from item 0 instead of the
    /// database, the early exit is for a nonzero state, and the item after the flag word is written
    /// back after it.
    /// </summary>
    public static CSimpleActionResult PostReadSchleichMengBegr(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      // The version is the first item's value, not the database version.
      float version = (float) cdataManager.ExtractFloat();
      int state = cdataManager.ExtractInt();
      // From version 200, a nonzero state leaves the items as read.
      if (state != 0 && (double) version >= 200.0)
        return (CSimpleActionResult) true;
      cdataManager.MoveIterator(1);
      int bitNumber = cdataManager.ExtractInt();
      int flags = cdataManager.ExtractInt();
      int nextValue = cdataManager.ExtractInt();
      int count = cdataManager.ExtractInt();
      // As in the edit handler, from version 200 the flag bit decides the state.
      if ((double) version >= 200.0)
        state = (flags & 1 << bitNumber) != 0 ? 1 : 0;
      for (int index = 0; index < count; ++index)
        cdataManager.AddString((double) state, 2, (ushort) 0);
      if (state == 0)
        flags &= ~(1 << bitNumber);
      else
        flags |= 1 << bitNumber;
      cdataManager.InitIterator();
      cdataManager.MoveIterator(2);
      cdataManager.AddString((double) ((flags & 1 << bitNumber) == 0 ? 0 : 1), 2, (ushort) 0);
      cdataManager.MoveIterator(1);
      cdataManager.AddString((double) flags, 2, (ushort) 0);
      // The skipped item's value is written back right after the flag word.
      cdataManager.AddString((double) nextValue, 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Keeps only the low four bits of the reading mode and locks the following item unless the
    /// model code is 2, the reading mode is 1 and CO6 function block F10 is active. Exceptions are
    /// shown in a message box and return false.
    /// </summary>
    public static CSimpleActionResult PostEditWMZ1ReadingMode_210(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
        CDataManager cdataManager = new CDataManager(a_data);
        CObject5579_210 configuration = new CObject5579_210();
        configuration.ExtractCommonData(ref cdataManager);
        configuration.setup_co_daten();
        configuration.UpdateCommonData(ref cdataManager);
        int modelCode = cdataManager.ExtractInt();
        // The mask keeps the low nibble: 33 (0x21) becomes 1.
        int readingMode = cdataManager.ExtractInt() & 15;
        cdataManager.MoveIterator(-1);
        cdataManager.AddString((double) readingMode, (byte) 0, (ushort) 16388);
        // EnableLock receives true, and so locks, whenever any of the three conditions fails.
        cdataManager.EnableLock(modelCode != 2 || readingMode != 1 || !configuration.GetInfo(CGlobals.CO6, CGlobals.F10));
        return (CSimpleActionResult) true;
      }
      catch (Exception ex)
      {
        string messageText = "PostEditWMZ1ReadingMode_190: " + ex.Message;
        System.Windows.MessageBox.Show(messageText);
        return (CSimpleActionResult) false;
      }
    }

    /// <summary>
    /// Like PostWriteWMZ1TarUmSchaltung_200, but when the first item is nonzero the low bytes of
    /// the mask and the tariff are ORed and written to the tariff item instead of being mapped.
    /// </summary>
    public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      try
      {
        CDataManager cdataManager = new CDataManager(a_data);
        cdataManager.InitIterator();
        bool combine = cdataManager.ExtractInt() != 0;
        int mask = cdataManager.ExtractInt();
        int tariff = cdataManager.ExtractInt();
        CGlobals.g_intTarifUmSchaltung_200 = tariff;
        if (combine)
        {
          // Example: mask 128 and tariff 2 give 130.
          int combined = (int) (byte) mask | (int) (byte) CGlobals.g_intTarifUmSchaltung_200;
          cdataManager.MoveIterator(-1);
          cdataManager.AddString((double) combined, 2, (ushort) 0);
        }
        else if (CGlobals.g_intTarifUmSchaltung_200 == 129 || CGlobals.g_intTarifUmSchaltung_200 == 130)
        {
          CGlobals.g_intTarifUmSchaltung_200 = 128;
          cdataManager.MoveIterator(-1);
          cdataManager.AddString((double) CGlobals.g_intTarifUmSchaltung_200, 0, (ushort) 1);
        }
        else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
        {
          CGlobals.g_intTarifUmSchaltung_200 = 0;
          cdataManager.MoveIterator(-1);
          cdataManager.AddString((double) CGlobals.g_intTarifUmSchaltung_200, 0, (ushort) 1);
        }
        return (CSimpleActionResult) true;
      }
      catch (Exception ex)
      {
        string messageText = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
        System.Windows.MessageBox.Show(messageText);
        return (CSimpleActionResult) false;
      }
    }

    /// <summary>
    /// Spreads the eight flow-rate values from their storage slots back to the group slots of the
    /// active CO5 and CO6 options, and sets the power and flow limit globals; offline downloads
    /// only trace the options.
    /// </summary>
    public static CSimpleActionResult PostEditFlowRate_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      double[] values = new double[8];
      CDataManager dataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
      configuration.ExtractCommonData(ref dataManager);
      configuration.setup_co_daten();
      bool co5Fb10 = configuration.GetInfo(CGlobals.CO5, 10);
      bool co5Fb11 = configuration.GetInfo(CGlobals.CO5, 11);
      bool co5Fb13 = configuration.GetInfo(CGlobals.CO5, 13);
      bool co6Fb11 = configuration.GetInfo(CGlobals.CO6, 11);
      bool co6Fb12 = configuration.GetInfo(CGlobals.CO6, 12);
      // The first item is skipped; the second tells whether a download is running.
      dataManager.ExtractInt();
      bool isOnlineMode = ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
      bool download = dataManager.ExtractInt() != 0;
      // The copy runs online or whenever no download is running.
      if (isOnlineMode || !download)
      {
        // The eight stored values start 20 items ahead, the slots CheckBeforeDownload_190 fills.
        dataManager.MoveIterator(20);
        for (int index = 0; index < 8; ++index)
        {
          values[index] = (double) (float) dataManager.ExtractFloat();
          System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", (object) index, (object) values[index]));
        }
        // Value 1 is the power limit and value 5 the flow limit, both cut to int.
        CGlobals.g_intLeistungGrenzWertHk_200 = (int) values[1];
        CGlobals.g_intDurchflussGrenzWertHk_200 = (int) values[5];
        // Moving back 28 items returns to the block start.
        dataManager.MoveIterator(-28);
        // CO5 FB10 restores group 0-3 from values 0-3.
        if (co5Fb10)
        {
          for (int index = 0; index < 4; ++index)
            dataManager.AddString(values[index], (byte) 2, (ushort) 0);
          dataManager.MoveIterator(-4);
        }
        // CO5 FB11 restores group 4-7 from values 4-7 and, with FB13, group 8-11 from values 0-3;
        // otherwise CO6 FB11 restores group 12-15.
        if (co5Fb11)
        {
          dataManager.MoveIterator(4);
          for (int index = 0; index < 4; ++index)
            dataManager.AddString(values[index + 4], (byte) 2, (ushort) 0);
          dataManager.MoveIterator(-8);
          if (co5Fb13)
          {
            dataManager.MoveIterator(8);
            for (int index = 0; index < 4; ++index)
              dataManager.AddString(values[index], (byte) 2, (ushort) 0);
            dataManager.MoveIterator(-12);
          }
        }
        else if (co6Fb11)
        {
          dataManager.MoveIterator(12);
          for (int index = 0; index < 4; ++index)
            dataManager.AddString(values[index + 4], (byte) 2, (ushort) 0);
          dataManager.MoveIterator(-16);
        }
        return (CSimpleActionResult) true;
      }
      System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", (object) co5Fb10, (object) co5Fb11, (object) co6Fb11, (object) co6Fb12, (object) download));
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Accepts model codes 2 to 5 only; any other code is replaced by the previous one in item 142,
    /// and the lock rule of the reading-mode handler is applied again with the resulting code.
    /// </summary>
    public static CSimpleActionResult PostEditWMZ1ModelCode_210(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
        CDataManager cdataManager = new CDataManager(a_data);
        CObject5579_210 configuration = new CObject5579_210();
        configuration.ExtractCommonData(ref cdataManager);
        configuration.setup_co_daten();
        configuration.UpdateCommonData(ref cdataManager);
        int modelCode = cdataManager.ExtractInt();
        int previousModelCode = cdataManager.ExtractInt();
        // Example: code 7 with previous code 3 writes 3 back and checks the lock with 3.
        if (modelCode < 2 || modelCode > 5)
        {
          cdataManager.InitIterator();
          cdataManager.MoveIterator(142);
          cdataManager.AddString((double) previousModelCode, (byte) 2, (ushort) 1);
          modelCode = previousModelCode;
        }
        // The reading mode is read from item 145.
        cdataManager.InitIterator();
        cdataManager.MoveIterator(143);
        cdataManager.MoveIterator(2);
        int readingMode = cdataManager.ExtractInt();
        cdataManager.EnableLock(modelCode != 2 || readingMode != 1 || !configuration.GetInfo(CGlobals.CO6, CGlobals.F10));
        return (CSimpleActionResult) true;
      }
      catch (Exception ex)
      {
        string messageText = "PostEditWMZ1ModelCode_190: " + ex.Message;
        System.Windows.MessageBox.Show(messageText);
        return (CSimpleActionResult) false;
      }
    }

    /// <summary>
    /// Copies the nine M2 parameters between the base slots and the slot for the current hot-water
    /// variant: during a download from the variant slot to the base, otherwise from the base to the
    /// variant slot.
    /// </summary>
    public static CSimpleActionResult PostEditM2Param_210(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      float[] values = new float[9];
      CDataManager cdataManager = new CDataManager(a_data);
      CObject5579_210 configuration = new CObject5579_210();
      configuration.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
      configuration.ExtractCommonData(ref cdataManager);
      configuration.setup_co_daten();
      bool wwMitMischer = configuration.WWmitMischer();
      bool download = cdataManager.ExtractInt() != 0;
      Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", wwMitMischer.ToString());
      int offset = 0;
      // Download direction: from 18 items ahead with a mixer or 9 without, back into the first
      // nine items.
      if (download)
      {
        if (wwMitMischer)
        {
          cdataManager.MoveIterator(18);
          offset = 18;
        }
        else
        {
          cdataManager.MoveIterator(9);
          offset = 9;
        }
        for (int index = 0; index < 9; ++index)
          values[index] = (float) cdataManager.ExtractFloat();
        cdataManager.MoveIterator(-offset - 9);
        for (int index = 0; index < 9; ++index)
          cdataManager.AddString((double) values[index], (byte) 2, (ushort) 0);
      }
      else
      {
        // Other direction: the nine base values go to items 18-26 with a mixer or to items 9-17
        // without.
        for (int index = 0; index < 9; ++index)
          values[index] = (float) cdataManager.ExtractFloat();
        if (wwMitMischer)
          cdataManager.MoveIterator(9);
        else
          cdataManager.MoveIterator(0);
        for (int index = 0; index < 9; ++index)
          cdataManager.AddString((double) values[index], (byte) 2, (ushort) 0);
      }
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Does nothing and always reports success.
    /// </summary>
    public static CSimpleActionResult PostEditAnaBin_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Edit dialog for the priority loops. The allowed loops come from the image's computed
    /// priority mask, and the dialog offers every non-empty combination within it; the chosen code
    /// goes back to item 0.
    /// </summary>
    public static CSimpleEditActionResult EditVorrang(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      // Codes 1 to 15 are bit sums: 1 is RK1, 2 RK2, 4 RK3 and 8 TWW, so 5 means RK1 + RK3.
      Dictionary<string, string> dictionary = new Dictionary<string, string>()
      {
        {
          "1",
          "RK1"
        },
        {
          "2",
          "RK2"
        },
        {
          "3",
          "RK1 + RK2"
        },
        {
          "4",
          "RK3"
        },
        {
          "5",
          "RK1 + RK3"
        },
        {
          "6",
          "RK2 + RK3"
        },
        {
          "7",
          "RK1 + RK2 + RK3"
        },
        {
          "8",
          "TWW"
        },
        {
          "9",
          "RK1 + TWW"
        },
        {
          "10",
          "RK2 + TWW"
        },
        {
          "11",
          "RK1 + RK2 + TWW"
        },
        {
          "12",
          "RK3 + TWW"
        },
        {
          "13",
          "RK1 + RK3 + TWW"
        },
        {
          "14",
          "RK2 + RK3 + TWW"
        },
        {
          "15",
          "RK1 + RK2 + RK3 + TWW"
        }
      };
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      string choice = cdataManager.ExtractString();
      int ptrIstVorrang = 0;
      RENVOTIXAnbindung.Reglerabbild a_Regler = new RENVOTIXAnbindung.Reglerabbild(1);
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      // Computes the priority mask from an image built out of the current items.
      RENVOTIX_260.RENVOTIXRangeVorrangRegelkreisBestimmen(ref a_Regler, ref ptrIstVorrang, CMain.Ist5575_8(a_applicationInfo));
      CComboEditDlg comboEditDlg = new CComboEditDlg();
      // Offers each value from 1 to the mask whose bits all lie inside the mask; a mask of 5
      // offers 1, 4 and 5, and a mask of 0 offers nothing.
      for (int index = 1; index <= ptrIstVorrang; ++index)
      {
        // A mask above 15 would ask for codes the dictionary lacks and throw KeyNotFoundException.
        if ((index & ptrIstVorrang) > 0 && (index & ~ptrIstVorrang) == 0)
          comboEditDlg.m_dataMap.Add(dictionary[index.ToString()], index.ToString());
      }
      comboEditDlg.m_strChoice = string.Format("{0}", (object) choice);
      comboEditDlg.m_strText = string.Format("{0}", (object) a_data[0].name);
      bool? nullable = ((Window) comboEditDlg).ShowDialog();
      if (nullable.HasValue && nullable.GetValueOrDefault())
        choice = string.Format("{0}", (object) comboEditDlg.m_strChoice);
      // The choice item was the last one read, so one step back overwrites it.
      cdataManager.MoveIterator(-1);
      cdataManager.AddString(choice, (byte) 2, (ushort) 0);
      return (CSimpleEditActionResult) true;
    }

    /// <summary>
    /// Converts the stored priority code to display text by searching the item list's display/raw
    /// pairs; an unknown code shows "Rk1", and errors are shown in a message box.
    /// </summary>
    public static TConvertInResult ConvertVorrangToProcessed(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      CDataManager dataManager = new CDataManager(a_data);
      TConvertInResult convertInResult = new TConvertInResult();
      // The icon comes from item 1 and is set even if the lookup below fails.
      convertInResult.iconIndex = a_data[1].iconIndex;
      try
      {
        dataManager.InitIterator();
        string value = dataManager.ExtractString();
        dataManager.ExtractString();
        // Two leading items are not pairs, so count is the number of remaining items and each pass
        // uses two.
        int count = dataManager.GetCount();
        count -= 2;
        string display = string.Empty;
        bool found = false;
        while (count >= 2)
        {
          display = dataManager.ExtractString();
          string raw = dataManager.ExtractString();
          if (string.Compare(raw, value) == 0)
          {
            found = true;
            break;
          }
          count -= 2;
        }
        // Unmatched codes are shown as "Rk1".
        convertInResult.Value = !found ? string.Format("{0}", (object) "Rk1") : display;
      }
      catch (Exception ex)
      {
        System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
      }
      return convertInResult;
    }

    /// <summary>
    /// Reverse lookup from display text to raw code over the pairs after item 0; unknown text is
    /// returned unchanged.
    /// </summary>
    public static string ConvertVorrangToRaw(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      string value = cdataManager.ExtractString();
      // With GetCount 5, count starts at 4 and the loop checks two pairs.
      int count = cdataManager.GetCount() - 1;
      string raw = string.Empty;
      bool found = false;
      while (count != 0)
      {
        string display = cdataManager.ExtractString();
        raw = cdataManager.ExtractString();
        if (string.Compare(display, value) == 0)
        {
          found = true;
          break;
        }
        count -= 2;
      }
      if (found)
        value = raw;
      return value;
    }

    /// <summary>
    /// Copies the integer value of item 0 into item 1; "3" in item 0 writes 3 into item 1.
    /// </summary>
    public static CSimpleActionResult PostEditVorrang(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int value = cdataManager.ExtractInt();
      cdataManager.AddString((double) value, 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Reacts to a changed function-block switch: finds the changed item after the
    /// STARTREGLERABBILD marker, walks back to its directory entry to get the block number and the
    /// count of parameter-start markers, and lets QCAFBAendern update the image. Items under a WMZ
    /// conversion heading and unknown items are left alone.
    /// </summary>
    public static CSimpleActionResult FB_Aendern(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      int iNr_FB = 0;
      int f8_Offset = 0;
      int index = 0;
      int position = 0;
      ITreeItem changedItem = a_data[0];
      // The changed item is taken off the front of the caller's list, so the list is shorter after
      // this call.
      a_data.RemoveAt(0);
      IBaseParameter baseParameter = (IBaseParameter) changedItem;
      // index ends one past the marker; without a marker the loop runs past the end and throws
      // ArgumentOutOfRangeException.
      while (a_data[index++].name != "STARTREGLERABBILD")
        ;
      // Directory-table items are skipped, and items that are not parameters throw on the cast,
      // which is caught and ignored.
      for (position = index; position < a_data.Count; ++position)
      {
        if (!a_data[position].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
        {
          try
          {
            if (baseParameter.id == ((IBaseParameter) a_data[position]).id)
              break;
          }
          catch (Exception)
          {
          }
        }
      }
      // No item with the changed id: nothing to do.
      if (position == a_data.Count)
        return (CSimpleActionResult) true;
      // Walks backward to the nearest directory-table item, counting FBPARAMETERANFANG markers on
      // the way as f8_Offset.
      while (true)
      {
        --position;
        if (a_data[position].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
          break;
        if (a_data[position].name == "FBPARAMETERANFANG")
          ++f8_Offset;
        // Items inside the WMZ conversion part are not function-block switches, so the method ends
        // there.
        if (a_data[position].name == "ANFANGWMZCONVERSION")
          return (CSimpleActionResult) true;
      }
      // The item right after the directory entry carries the block number as its name, which must
      // parse as an integer.
      iNr_FB = Convert.ToInt32(a_data[position + 1].name);
      RENVOTIXAnbindung.Reglerabbild controller = new RENVOTIXAnbindung.Reglerabbild(1);
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, controller, CConfiguration_260.m_dbSPPTabelle);
      RENVOTIX_260.QCAFBAendern(ref controller, iNr_FB, f8_Offset, CMain.Ist5575_8(a_applicationInfo));
      RENVOTIXAnbindung.ReglerdatenImportieren(a_data, controller, CConfiguration_260.m_dbSPPTabelle);
      // The image was imported with its own result, so the next upload pass skips its interlock
      // recompute.
      CConfiguration_260.m_bVerriegelungenBerechnen = false;
      controller.stGlobals.anAAInputList.CopyTo((Array) CConfiguration_260.m_anAAInputList, 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Changes the plant: starts from a cold-start image, overwrites it with the current item
    /// values, lets RENVOTIXAnlageAendern apply the plant, imports the result and refreshes the AA
    /// input list.
    /// </summary>
    public static CSimpleActionResult Anlage_Aendern(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      RENVOTIXAnbindung.Reglerabbild a_Regler = new RENVOTIXAnbindung.Reglerabbild(1);
      // The cold start fills image bytes that no item covers before the item values are applied.
      RENVOTIX_260.RENVOTIXReglerKaltstart(ref a_Regler, CMain.Ist5575_8(a_applicationInfo));
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      RENVOTIX_260.RENVOTIXAnlageAendern(ref a_Regler, CMain.Ist5575_8(a_applicationInfo));
      RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      CConfiguration_260.m_bVerriegelungenBerechnen = false;
      a_Regler.stGlobals.anAAInputList.CopyTo((Array) CConfiguration_260.m_anAAInputList, 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Reacts to a changed function-block parameter: locates the parameter, counts how far it sits
    /// after its FBPARAMETERANFANG marker, finds the block number from the directory entry before
    /// it, and lets QCAFBParameterAendern update the image with the changed value.
    /// </summary>
    public static CSimpleActionResult FB_Parameter_Aendern(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      int iNr_FB = 0;
      int f8_Offset = 0;
      int index = 0;
      int FBParameterOffset = 0;
      ITreeItem changedItem = a_data[0];
      a_data.RemoveAt(0);
      // The changed item is moved to the end, so the search below finds the tree's own copy first
      // and the changed one only if no other matches.
      a_data.Add(changedItem);
      IBaseParameter baseParameter = (IBaseParameter) changedItem;
      IList<IBaseTreeNode> parameterTreeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(baseParameter);
      // Parameters that sit only under the hidden version-issue directory are ignored.
      if (parameterTreeNodes.Count == 1 && parameterTreeNodes[0] is CTV4ParameterTreeNode parameterTreeNode && parameterTreeNode.fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
        return (CSimpleActionResult) true;
      while (a_data[index++].name != "STARTREGLERABBILD")
        ;
      int position;
      for (position = index; position < a_data.Count; ++position)
      {
        if (!a_data[position].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
        {
          try
          {
            if (baseParameter.id == ((IBaseParameter) a_data[position]).id)
              break;
          }
          catch (Exception)
          {
          }
        }
      }
      // Counts the items between the parameter and its marker: with the marker directly before the
      // parameter the offset is 0.
      while (a_data[position - FBParameterOffset - 1].name != "FBPARAMETERANFANG")
        ++FBParameterOffset;
      // More than 20 items away means the parameter is not part of a function-block parameter
      // list.
      if (FBParameterOffset > 20)
        return (CSimpleActionResult) true;
      // Jumps to before the marker, so the backward walk counts only earlier markers before
      // reaching the directory entry.
      position = position - FBParameterOffset - 2;
      while (true)
      {
        --position;
        if (a_data[position].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
          break;
        if (a_data[position].name == "FBPARAMETERANFANG")
          ++f8_Offset;
      }
      // As in FB_Aendern, the name after the directory entry is the block number.
      iNr_FB = Convert.ToInt32(a_data[position + 1].name);
      RENVOTIXAnbindung.Reglerabbild a_Regler = new RENVOTIXAnbindung.Reglerabbild(1);
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      // The changed value is written into the image after it is built from the list, so it wins
      // over the list copy.
      RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(changedItem, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      RENVOTIX_260.QCAFBParameterAendern(ref a_Regler, iNr_FB, f8_Offset, FBParameterOffset, CMain.Ist5575_8(a_applicationInfo));
      RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      CConfiguration_260.m_bVerriegelungenBerechnen = false;
      a_Regler.stGlobals.anAAInputList.CopyTo((Array) CConfiguration_260.m_anAAInputList, 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Applies one changed parameter: builds the image from the other items, writes the changed
    /// value in, recomputes interlocks and imports; then every item carrying any bit of mask 16388
    /// and no bit 8 is clamped into its minimum and maximum.
    /// </summary>
    public static CSimpleActionResult PA_Parameter_Aendern(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      ITreeItem aData = a_data[0];
      // The value text is captured before the item is removed from the list and restored after the
      // image is built, so exactly this text is copied into the image.
      string strASCII = a_data[0].Value;
      a_data.RemoveAt(0);
      RENVOTIXAnbindung.Reglerabbild a_Regler = new RENVOTIXAnbindung.Reglerabbild(1);
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      aData.Value = strASCII;
      RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(aData, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      RENVOTIX_260.RENVOTIXGetVerriegelungen(ref a_Regler, CMain.Ist5575_8(a_applicationInfo));
      RENVOTIXAnbindung.ReglerdatenImportieren(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      CConfiguration_260.m_bVerriegelungenBerechnen = false;
      // Example of the clamp: value 120 with maximum 100 becomes 100 and is traced; a value inside
      // its range is untouched.
      IEnumerable<ITreeItem> source = a_data.Where<ITreeItem>((Func<ITreeItem, bool>) (c => c is IBaseParameter && ((int) c.parameterFlags & 16388) != 0 && ((int) c.parameterFlags & 8) == 0));
      foreach (ITreeItem treeItem in source)
      {
        bool limited = false;
        if (treeItem.doubleValue > treeItem.maxValue)
        {
          treeItem.doubleValue = treeItem.maxValue;
          limited = true;
        }
        else if (treeItem.doubleValue < treeItem.minValue)
        {
          treeItem.doubleValue = treeItem.minValue;
          limited = true;
        }
        if (limited)
          System.Diagnostics.Trace.WriteLine("Parameter " + treeItem.name + " : wurde begrenzt ###############################################");
      }
      // The bool true converts implicitly to the result type.
      return true;
    }

    /// <summary>
    /// Returns the default text for the parameter in item 0. On the first call the defaults of
    /// every parameter in the list are taken from a cold-start image, with the fixed overrides
    /// applied; later calls only look up that cache, and ids not in the first list, or with empty
    /// text, return "0".
    /// </summary>
    public static string GetDefaultValue(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      int id = ((IBaseParameter) a_data[0]).id;
      // The cache is built once per process; a later list with other parameters does not extend
      // it.
      if (CConfiguration_260.m_dDefaults == null)
      {
        CConfiguration_260.m_dDefaults = new Dictionary<int, string>();
        if (CConfiguration_260.m_dbSPPTabelle == null)
          CConfiguration_260.SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
        RENVOTIXAnbindung.Reglerabbild a_Regler = new RENVOTIXAnbindung.Reglerabbild(1);
        RENVOTIX_260.RENVOTIXReglerKaltstart(ref a_Regler, CMain.Ist5575_8(a_applicationInfo));
        // The cold-start values are written into the items of the passed list itself, which is
        // where the loop below reads them.
        RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, a_Regler, CConfiguration_260.m_dbSPPTabelle);
        // Item 0 is the requesting parameter and is skipped; its default comes from the cache like
        // any other.
        for (int iIndex = 1; iIndex < a_data.Count; ++iIndex)
        {
          if (a_data[iIndex] is IBaseParameter)
          {
            int key = ((IBaseParameter) a_data[iIndex]).id;
            string a_value = a_data[iIndex].Value;
            // The fixed defaults replace the cold-start text for their ids.
            if (CConfiguration_260.m_dFixDefaults.ContainsKey(key))
              a_value = CConfiguration_260.m_dFixDefaults[key];
            // The first text seen for an id wins, and null texts are not cached.
            if (a_value != null && !CConfiguration_260.m_dDefaults.ContainsKey(key))
              CConfiguration_260.m_dDefaults.Add(key, a_value);
          }
        }
      }
      if (!CConfiguration_260.m_dDefaults.ContainsKey(id))
        return "0";
      string dDefault = CConfiguration_260.m_dDefaults[id];
      return !(dDefault == "") ? dDefault : "0";
    }

    /// <summary>
    /// In online mode, at most once per 60 seconds, reads up to three parameters from the device as
    /// a group and copies their values to items sharing a communication item. Then it reads the
    /// image file, handles version conversion with a decision made once, recomputes interlocks from
    /// the items and resets flag-bit-0 parameters to defaults.
    /// </summary>
    public static CSimpleActionResult PreReadDirectoryOnline(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      bool isOnlineMode = ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
      // Reads are throttled to one group read per 60 seconds.
      if (isOnlineMode && (DateTime.Now - CConfiguration_260.m_dtLetztesAuslesen).TotalSeconds > 60.0)
      {
        IEasyCommunicationAdapter communicationAdapter = (IEasyCommunicationAdapter) a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
        IClientDeviceCommunication deviceCommunication = communicationAdapter.getClientDeviceCommunication();
        List<CReadWriteParameter> readParameters = new List<CReadWriteParameter>();
        List<ITreeItem> duplicateItems = new List<ITreeItem>();
        Dictionary<string, ITreeItem> itemsByCommunication = new Dictionary<string, ITreeItem>();
        // Each communication item is read once; later items with the same one are kept as
        // duplicates to receive its value.
        foreach (ITreeItem treeItem in (IEnumerable<ITreeItem>) a_data)
        {
          if (treeItem is IBaseParameter && treeItem.communicationItem != null)
          {
            if (itemsByCommunication.ContainsKey(treeItem.communicationItem))
            {
              duplicateItems.Add(treeItem);
              continue;
            }
            itemsByCommunication.Add(treeItem.communicationItem, treeItem);
            readParameters.Add(new CReadWriteParameter()
            {
              id = treeItem.communicationItem,
              data = "0"
            });
            // The loop stops after three distinct items, so duplicates listed later in the list
            // are not collected.
            if (readParameters.Count > 2)
              break;
          }
        }
        try
        {
          bool groupRead = false;
          deviceCommunication.readGroupAsync("PreReadOnlineGroup", (IList<CReadWriteParameter>) readParameters);
          byte progress = 0;
          RWParameterErrorEnum error;
          // Polls every 100 ms until progress reaches 100; the error output is not checked.
          while (progress < (byte) 100)
          {
            deviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out error, out progress);
            Thread.Sleep(100);
            Trace.WriteLine("PreReadOnlineGroup " + progress.ToString());
            groupRead = true;
          }
          if (groupRead)
          {
            deviceCommunication.clearGroup("PreReadOnlineGroup");
            foreach (CReadWriteParameter readWriteParameter in readParameters)
            {
              ITreeItem readItem;
              if (itemsByCommunication.TryGetValue(readWriteParameter.id, out readItem))
              {
                readItem.Value = readWriteParameter.data;
                // Each duplicate gets the read value and recomputes its processed value.
                foreach (ITreeItem duplicateItem in duplicateItems.Where<ITreeItem>((Func<ITreeItem, bool>) (item => item.communicationItem == readItem.communicationItem)))
                {
                  duplicateItem.Value = readItem.Value;
                  ((IBaseParameter) duplicateItem).getProcessed();
                }
              }
            }
          }
        }
        catch (Exception)
        {
        }
        ((IDisposable) communicationAdapter).Dispose();
        // The throttle time is updated even when the group read failed with an exception.
        CConfiguration_260.m_dtLetztesAuslesen = DateTime.Now;
      }
      RENVOTIXAnbindung.Reglerabbild geraeteAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
      // The online image file is checked on every call, independent of the 60-second throttle.
      CConfiguration_260.SpeicherabbildRegler speicherabbild = CConfiguration_260.DatenabbildVonDateiAuslesen();
      geraeteAbbild.aDatentraegerabbild = speicherabbild.anSpeicherabbild;
      if (speicherabbild.enStatus == CConfiguration_260.StatusAbbildAuslesen.AllesOK)
      {
        RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
        konvertiertesAbbild.aDatentraegerabbild = geraeteAbbild.aDatentraegerabbild;
        RENVOTIX_260.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild, CMain.Ist5575_8(a_applicationInfo));
        // Only a difference outside the excluded offsets raises the conversion question.
        if (!CConfiguration_260.AbbilderVergleichen(geraeteAbbild.aDatentraegerabbild, konvertiertesAbbild.aDatentraegerabbild))
        {
          // The user is asked at most once; later calls reuse the stored decision.
          if (!CConfiguration_260.m_bConversionOnlineEntscheidung)
          {
            ITreeItem versionItem = a_data[0].database.currentParameterTable.parameters[2];
            string moduleVersion = string.Format((IFormatProvider) new CultureInfo("en-US"), "{0:F2}", (object) ((double) int.Parse(versionItem.defaultValue) / 100.0));
            CWPFLanguageResourceManager languageResourceManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
            string caption = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConversionCompatible");
            string description = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConversionCompatibleDesc");
            string convertButton = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConvertButton");
            string cancelButton = ((CBaseLanguageResourceManager) languageResourceManager).getString("strCancelButton");
            string deviceVersion = string.Format((IFormatProvider) new CultureInfo("en-US"), "{0:F2}", (object) ((double) BitConverter.ToUInt16(geraeteAbbild.aDatentraegerabbild, 1578) / 100.0));
            if (!CMain.SameDecade(BitConverter.ToUInt16(geraeteAbbild.aDatentraegerabbild, 1578), int.Parse(versionItem.defaultValue)))
              CConfiguration_260.m_bConversionOnline = CMessageBox.Show(caption, description.Replace("$DEVICEVERSION$", deviceVersion).Replace("$MODULVERSION$", moduleVersion), a_applicationInfo.applicationTitle, new string[2]
              {
                convertButton,
                cancelButton
              }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, (string) null) == MessageBoxResultEx.OK;
            else
              CConfiguration_260.m_bConversionOnline = (int) BitConverter.ToUInt16(geraeteAbbild.aDatentraegerabbild, 1578) != int.Parse(versionItem.defaultValue);
            CConfiguration_260.m_bConversionOnlineEntscheidung = true;
          }
          // The converted image is imported with interlocks only when conversion was accepted or
          // decided automatically.
          if (CConfiguration_260.m_bConversionOnline)
          {
            geraeteAbbild.aDatentraegerabbild = konvertiertesAbbild.aDatentraegerabbild;
            RENVOTIX_260.RENVOTIXGetVerriegelungen(ref geraeteAbbild, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
          }
        }
      }
      else
      {
        // An unreadable image file gives an empty image, a message, and no online conversion.
        geraeteAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
        CWPFLanguageResourceManager languageResourceManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
        string message = "";
        string caption = ((CBaseLanguageResourceManager) languageResourceManager).getString("strVersionConvertButton");
        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref message);
        CMessageBox.Show(message, caption, MessageBoxButtons.OK);
        CConfiguration_260.m_bConversionOnline = false;
      }
      // Interlocks are always recomputed from the items at the end, after any converted values
      // have been imported.
      RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
      RENVOTIX_260.RENVOTIXGetVerriegelungen(ref geraeteAbbild, CMain.Ist5575_8(a_applicationInfo));
      RENVOTIXAnbindung.ReglerdatenImportieren(a_data, geraeteAbbild, CConfiguration_260.m_dbSPPTabelle);
      CConfiguration_260.SanityCheckGeraetAusgelesen(a_data);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// In online mode, resets item 0 to its default unless it has flag bit 3; offline nothing
    /// changes.
    /// </summary>
    public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      if (((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode && ((int) a_data[0].parameterFlags & 8) == 0)
        a_data[0].Value = a_data[0].defaultValue;
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Edit dialog for a logging parameter address: offline it shows the address choices, with
    /// non-coil numbers from 1 to 9999 shown as 40000 higher, and writes the choice back to item 0.
    /// Online it returns without showing anything.
    /// </summary>
    public static CSimpleEditActionResult EditLogValue_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      // Parameter ids above 2360 are treated as coils, which are not offset by 40000.
      bool isCoil = ((IBaseParameter) a_data[0]).id > 2360;
      CDataManager cdataManager = new CDataManager(a_data);
      CLogParamDlg clogParamDlg = new CLogParamDlg();
      clogParamDlg.m_bCoil = isCoil;
      cdataManager.InitIterator();
      string value = cdataManager.ExtractString();
      cdataManager.ExtractString();
      cdataManager.ExtractInt();
      bool isOnlineMode = ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
      cdataManager.ExtractInt();
      string text = cdataManager.ExtractString();
      // Online mode returns before the dialog and leaves the value unchanged.
      if (isOnlineMode)
        return (CSimpleEditActionResult) true;
      // Five leading items are not pairs; each pass reads one key/value pair.
      int count = cdataManager.GetCount() - 5;
      bool found = false;
      for (; count != 0; count -= 2)
      {
        string key = cdataManager.ExtractString();
        string entry = cdataManager.ExtractString();
        try
        {
          // A repeated key replaces the earlier entry, so the last pair with a key wins.
          if (clogParamDlg.m_dataMap.ContainsKey(key))
            clogParamDlg.m_dataMap.Remove(key);
          clogParamDlg.m_dataMap.Add(key, entry);
          if (string.Compare(entry, value) == 0)
            found = true;
        }
        catch (ArgumentException)
        {
        }
      }
      // Convert.ToInt32 throws FormatException on a non-numeric unmatched value.
      if (!found)
      {
        // Example: a non-coil value 17 is shown as 40017, while 0, 10000 and every coil value stay
        // as they are.
        int number = Convert.ToInt32(value);
        if (number > 0 && number < 10000 && !isCoil)
        {
          number += 40000;
          value = string.Format("{0}", (object) number);
        }
      }
      clogParamDlg.m_strChoice = string.Format("{0}", (object) value);
      clogParamDlg.m_strText = string.Format("{0}", (object) text);
      bool? nullable = ((Window) clogParamDlg).ShowDialog();
      if (nullable.HasValue && nullable.GetValueOrDefault())
        value = string.Format("{0}", (object) clogParamDlg.m_strChoice);
      // The dialog result, or the adjusted value on cancel, is written to item 0.
      cdataManager.InitIterator();
      cdataManager.AddString(value, (byte) 2, (ushort) 0);
      return (CSimpleEditActionResult) true;
    }

    /// <summary>
    /// Display conversion for a logging address: shows the matching pair text, or the number with
    /// 40000 added for non-coil values from 1 to 9999; errors appear in a message box.
    /// </summary>
    public static TConvertInResult ConvertLogValue_200ToProcessed(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      bool isCoil = ((IBaseParameter) a_data[1]).id > 2360;
      CDataManager dataManager = new CDataManager(a_data);
      TConvertInResult convertInResult = new TConvertInResult();
      convertInResult.iconIndex = a_data[1].iconIndex;
      try
      {
        dataManager.InitIterator();
        string value = dataManager.ExtractString();
        // GetItem skips item 1 without reading it.
        dataManager.GetItem();
        int count = dataManager.GetCount() - 2;
        string display = string.Empty;
        bool found = false;
        while (count >= 2)
        {
          display = dataManager.ExtractString();
          string raw = dataManager.ExtractString();
          if (string.Compare(raw, value) == 0)
          {
            found = true;
            break;
          }
          count -= 2;
        }
        if (found)
        {
          convertInResult.Value = display;
        }
        else
        {
          // An unmatched non-numeric value throws here and ends in the message box.
          int number = Convert.ToInt32(value);
          if (number > 0 && number < 10000 && !isCoil)
          {
            number += 40000;
            convertInResult.Value = string.Format("{0}", (object) number);
          }
          else
            convertInResult.Value = string.Format("{0}", (object) number);
        }
      }
      catch (Exception ex)
      {
        System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
      }
      return convertInResult;
    }

    /// <summary>
    /// Reverse lookup from display text to raw value; unknown text is returned unchanged.
    /// </summary>
    public static string ConvertLogValue_200ToRaw(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      string value = cdataManager.ExtractString();
      int count = cdataManager.GetCount() - 1;
      string raw = string.Empty;
      bool found = false;
      while (count != 0)
      {
        string display = cdataManager.ExtractString();
        raw = cdataManager.ExtractString();
        if (string.Compare(display, value) == 0)
        {
          found = true;
          break;
        }
        count -= 2;
      }
      if (found)
        value = raw;
      return value;
    }

    /// <summary>
    /// Sorts ten logging addresses ascending, writes them back in that order and stores them as one
    /// 40-character hex string in item 10, each address with its two bytes swapped.
    /// </summary>
    public static CSimpleActionResult PostEditLogValue_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      ushort[] addresses = new ushort[10];
      cdataManager.InitIterator();
      for (int index = 0; index < addresses.Length; ++index)
        addresses[index] = (ushort) cdataManager.ExtractInt();
      // Sorting moves unset zero addresses to the front.
      Array.Sort<ushort>(addresses);
      cdataManager.MoveIterator(-10);
      string hexString = string.Empty;
      for (int index = 0; index < addresses.Length; ++index)
      {
        int address = (int) addresses[index];
        // Swaps the two bytes: address 0x1234 becomes "3412".
        string hex = string.Format("{0:X4}", (object) ((address & (int) byte.MaxValue) << 8 | (address & 65280) >> 8));
        cdataManager.AddString((double) addresses[index], (byte) 2, (ushort) 0);
        hexString += hex;
      }
      Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + hexString);
      // After the ten writes the cursor is on item 10, where the hex string is stored.
      cdataManager.AddString(hexString, (byte) 2, (ushort) 0);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Reverse of PostEditLogValue_200: decodes the hex string into up to 20 bytes, turns each byte
    /// pair into a 16-bit address with the first byte low, writes the addresses from item 1 on, and
    /// rewrites the string in item 0.
    /// </summary>
    public static CSimpleActionResult PostEditLogArray_200(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      byte[] bytes = new byte[20];
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      string hexString = cdataManager.ExtractString();
      // Unused bytes are filled with 255.
      Utility.FillArray1<byte>(bytes, byte.MaxValue);
      int length = hexString.Length / 2;
      // More than 40 hex characters need a 21st byte and throw IndexOutOfRangeException; an odd
      // trailing character is ignored.
      for (int index = 0; index < length; ++index)
      {
        string s = hexString.Substring(index * 2, 2);
        bytes[index] = Convert.ToByte(s, 16);
      }
      // "3412" gives bytes 0x34, 0x12 and address 0x1234; an odd byte count leaves the last byte
      // unused.
      for (int index = 0; index < length / 2; ++index)
        cdataManager.AddString((double) Convert.ToUInt16((int) bytes[index * 2] | (int) bytes[index * 2 + 1] << 8), 2, (ushort) 0);
      cdataManager.InitIterator();
      // The string is rewritten at item 0 with different flag arguments than the address items.
      cdataManager.AddString(hexString, (byte) 0, (ushort) 1);
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Checks the device id read from the device against 5575. Ids below 200 are reread from their
    /// hex digits as decimal and 5500 is added; a mismatch either asks whether to continue (offline
    /// import/export not using the memory-module protocol) or shows an error and returns false.
    /// </summary>
    public static CSimpleActionResult PostReadID(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      string format;
      string message = format = string.Empty;
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int deviceId;
      // Example: 117 is 0x75, read as decimal 75, giving 5575; an id whose hex form has letters
      // makes int.Parse throw FormatException.
      if ((deviceId = cdataManager.ExtractInt()) < 200)
      {
        string hexstring = deviceId.ToString("X");
        deviceId = int.Parse(hexstring) + 5500;
      }
      string deviceName = cdataManager.ExtractString();
      IOperatingMode operatingMode = (IOperatingMode) a_applicationInfo.getAdditionalValue("OperatingMode");
      TTV4Action action = operatingMode.getAction();
      Trace.WriteLine(string.Format("PostReadID action {0}", (object) action));
      // The action is tested as a bit mask against ImportExport.
      bool isImportExport = (action & TTV4Action.ImportExport) != 0;
      IApplicationRemoteControl remoteControl = (IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
      bool isOnlineMode = remoteControl.isOnlineMode;
      int currentProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
      // The protocol name of the current protocol table decides whether this is a memory-module
      // transfer.
      bool notMemoryModule = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[currentProtocolIndex].protocolName != "Speichermodul";
      // A matching device continues without any message.
      if (5575 == deviceId)
        return (CSimpleActionResult) true;
      // Offline import or export lets the user decide; the default button is Cancel, which returns
      // false.
      if (isImportExport & notMemoryModule && !isOnlineMode)
      {
        try
        {
          CWPFLanguageResourceManager languageResourceManager = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
          ((CBaseLanguageResourceManager) languageResourceManager).setLanguage(a_applicationInfo.language);
          bool proceed = CMessageBox.Show(((CBaseLanguageResourceManager) languageResourceManager).getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), ((CBaseLanguageResourceManager) languageResourceManager).getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"), a_applicationInfo.applicationTitle, new string[2]
          {
            ((CBaseLanguageResourceManager) languageResourceManager).getString("strContinueButton"),
            ((CBaseLanguageResourceManager) languageResourceManager).getString("strCancelButton")
          }, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2, (string) null) == MessageBoxResultEx.OK;
          return proceed ? (CSimpleActionResult) true : (CSimpleActionResult) false;
        }
        catch (Exception ex)
        {
          Trace.WriteLine(ex.Message);
          return (CSimpleActionResult) false;
        }
      }
      else
      {
        // All other mismatches show the device name, the read id and 5575, and block the
        // operation.
        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref format);
        message = string.Format(format, (object) deviceName, (object) deviceId, (object) 5575);
        CMessageBox.Show(message, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return (CSimpleActionResult) false;
      }
    }

    /// <summary>
    /// When the first item reads 216 and the second is a range "a..b", item 0 is rewritten with the
    /// upper bound text; "20..120" writes "120".
    /// </summary>
    public static CSimpleActionResult PostReadVLGrenzTemp_150(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperation)
    {
      CDataManager cdataManager = new CDataManager(a_data);
      cdataManager.InitIterator();
      int code = cdataManager.ExtractInt();
      string range = cdataManager.ExtractString();
      // Other codes, or a range without "..", leave the items unchanged.
      if (code == 216)
      {
        int position = range.IndexOf("..");
        if (position != -1)
        {
          string upperLimit = range.Substring(position + 2);
          cdataManager.InitIterator();
          cdataManager.AddString(upperLimit, (byte) 0, (ushort) 16389);
        }
      }
      return (CSimpleActionResult) true;
    }

    /// <summary>
    /// Reads the controller image from a fixed file under the local application data folder. Only a
    /// file written less than 70 seconds ago counts; its first byte gives the image type and the
    /// rest is copied into a 4096-byte image.
    /// </summary>
    public static CConfiguration_260.SpeicherabbildRegler DatenabbildVonDateiAuslesen()
    {
      // Status starts as AllesOK with a direct-connection type and no image; the branches below
      // only lower the status.
      string path = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
      CConfiguration_260.SpeicherabbildRegler speicherabbildRegler;
      speicherabbildRegler.nAbbildTyp = CConfiguration_260.TypDatenabbild.Direktverbindung;
      speicherabbildRegler.enStatus = CConfiguration_260.StatusAbbildAuslesen.AllesOK;
      speicherabbildRegler.anSpeicherabbild = (byte[]) null;
      // A missing file returns SonstigerFehler with a null image.
      if (File.Exists(path))
      {
        FileInfo fileInfo = new FileInfo(path);
        // A file 70 seconds old or older yields ZeitstempelFehlerhaft with no image.
        if ((DateTime.Now - fileInfo.LastWriteTime).TotalSeconds < 70.0)
        {
          FileStream fileStream = new FileStream(path, FileMode.Open);
          try
          {
            try
            {
              BinaryFormatter formatter = new BinaryFormatter();
              // The binder limits which types the formatter may load for the stored byte array.
              formatter.Binder = (SerializationBinder) new CConfiguration_260.AbbildSerializationBinder();
              byte[] data = (byte[]) formatter.Deserialize((Stream) fileStream);
              // A first byte other than 0, 1 or 2 keeps the type Direktverbindung.
              switch (data[0])
              {
                case 0:
                  speicherabbildRegler.nAbbildTyp = CConfiguration_260.TypDatenabbild.SpeichermodulKlein;
                  break;
                case 1:
                  speicherabbildRegler.nAbbildTyp = CConfiguration_260.TypDatenabbild.SpeichermodulGross;
                  break;
                case 2:
                  speicherabbildRegler.nAbbildTyp = CConfiguration_260.TypDatenabbild.Direktverbindung;
                  break;
              }
              // The image is always 4096 bytes; data shorter than 4097 bytes leaves the end
              // zeroed, and longer data makes BlockCopy throw an ArgumentException that is not
              // caught here.
              speicherabbildRegler.anSpeicherabbild = new byte[4096];
              // Byte 0 is the type marker, so copying starts at data offset 1.
              Buffer.BlockCopy((Array) data, 1, (Array) speicherabbildRegler.anSpeicherabbild, 0, data.Length - 1);
            }
            catch (SerializationException ex)
            {
              Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
              speicherabbildRegler.enStatus = CConfiguration_260.StatusAbbildAuslesen.SonstigerFehler;
            }
          }
          finally
          {
            fileStream.Close();
          }
        }
        else
          speicherabbildRegler.enStatus = CConfiguration_260.StatusAbbildAuslesen.ZeitstempelFehlerhaft;
      }
      else
      {
        speicherabbildRegler.enStatus = CConfiguration_260.StatusAbbildAuslesen.SonstigerFehler;
      }
      return speicherabbildRegler;
    }

    /// <summary>
    /// Writes m_dKonvertierungen to a fixed file under the local application data folder, creating
    /// the folder if needed and replacing any previous file. Returns false only on a
    /// SerializationException.
    /// </summary>
    public static bool KonvertierungenSichern()
    {
      bool flag = true;
      string directory = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
      if (!Directory.Exists(directory))
        Directory.CreateDirectory(directory);
      string path = System.IO.Path.Combine(directory, "Konvertierungen.bin");
      // FileMode.Create truncates an existing file before writing.
      FileStream fileStream = new FileStream(path, FileMode.Create);
      BinaryFormatter formatter = new BinaryFormatter();
      try
      {
        formatter.Serialize((Stream) fileStream, (object) CConfiguration_260.m_dKonvertierungen);
      }
      catch (SerializationException ex)
      {
        Trace.WriteLine("Failed to serialize. Reason: " + ex.Message);
        flag = false;
      }
      finally
      {
        fileStream.Close();
      }
      return flag;
    }

    /// <summary>
    /// Loads m_dKonvertierungen from the file written by KonvertierungenSichern. A missing file
    /// leaves an empty table and returns true; a SerializationException leaves null and returns
    /// false.
    /// </summary>
    public static bool KonvertierungenLaden()
    {
      bool flag = true;
      // Reset first, so no table from an earlier load survives.
      CConfiguration_260.m_dKonvertierungen = new Dictionary<int, byte>();
      string path = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
      if (File.Exists(path))
      {
        FileStream fileStream = new FileStream(path, FileMode.Open);
        try
        {
          BinaryFormatter formatter = new BinaryFormatter();
          formatter.Binder = (SerializationBinder) new CConfiguration_260.AbbildSerializationBinder();
          CConfiguration_260.m_dKonvertierungen = (Dictionary<int, byte>) formatter.Deserialize((Stream) fileStream);
        }
        catch (SerializationException ex)
        {
          Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
          CConfiguration_260.m_dKonvertierungen = (Dictionary<int, byte>) null;
          flag = false;
        }
        finally
        {
          fileStream.Close();
        }
      }
      return flag;
    }

    /// <summary>
    /// Compares the device image with its converted copy byte by byte, records each differing
    /// byte's new value in m_dKonvertierungen and saves the table. Offsets 512 to 749 and six
    /// single offsets are not compared; the result is false when any other byte differs.
    /// </summary>
    public static bool AbbilderVergleichen(
      byte[] AltesAbbild,
      byte[] KonvertiertesAbbild)
    {
      bool flag = true;
      // The table is cleared on every call, so it only holds the latest comparison.
      if (CConfiguration_260.m_dKonvertierungen == null)
        CConfiguration_260.m_dKonvertierungen = new Dictionary<int, byte>();
      else
        CConfiguration_260.m_dKonvertierungen.Clear();
      for (int index = 0; index < AltesAbbild.Length; ++index)
      {
        // The converted image must be at least as long as the old one, or indexing throws.
        if ((index < 512 || index > 749) && (int) AltesAbbild[index] != (int) KonvertiertesAbbild[index])
        {
          // Differences at these six offsets are ignored and not recorded.
          switch (index)
          {
            case 355:
            case 356:
            case 357:
            case 358:
            case 608:
            case 1578:
              continue;
            default:
              flag = false;
              CConfiguration_260.m_dKonvertierungen.Add(index, KonvertiertesAbbild[index]);
              continue;
          }
        }
      }
      // The table is saved on every call, whether or not anything differed.
      CConfiguration_260.KonvertierungenSichern();
      return flag;
    }

    /// <summary>
    /// Applies the stored byte differences to an image built from the given items and reads the
    /// patched values back into those items. m_dKonvertierungen must be non-null, so
    /// AbbilderVergleichen or a successful KonvertierungenLaden has to run first.
    /// </summary>
    public static void KonvertierungenDurchfuehrenOnlineModus(
      IList<ITreeItem> lDirectoryListe)
    {
      RENVOTIXAnbindung.Reglerabbild a_Regler = new RENVOTIXAnbindung.Reglerabbild(1);
      RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, a_Regler, CConfiguration_260.m_dbSPPTabelle);
      // Example: entry 300 with value 7 sets byte 300 of the image to 7 before the values are read
      // back.
      for (int index = 0; index < CConfiguration_260.m_dKonvertierungen.Count; ++index)
      {
        KeyValuePair<int, byte> keyValuePair = CConfiguration_260.m_dKonvertierungen.ElementAt<KeyValuePair<int, byte>>(index);
        a_Regler.aDatentraegerabbild[keyValuePair.Key] = keyValuePair.Value;
      }
      RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, a_Regler, CConfiguration_260.m_dbSPPTabelle);
    }

    /// <summary>
    /// Builds the ordered list of parameter entries from an older tree file: parameter records are
    /// indexed by ID, then the tree is walked from node "0" along the next links, and each
    /// parameter node with read or write access and a non-empty communication item is added in walk
    /// order.
    /// </summary>
    public static List<ParameterEntry> GetTreeListeParameterEntries(
      string sPath)
    {
      List<ParameterEntry> parameterEntryList = new List<ParameterEntry>();
      Dictionary<string, ParameterEntry> parameterEntries = new Dictionary<string, ParameterEntry>();
      XPathNavigator navigator = new XPathDocument(sPath).CreateNavigator();
      // A repeated parameter ID makes Dictionary.Add throw.
      foreach (XPathNavigator parameterNode in navigator.Select("/*/_PARAMETER"))
      {
        ParameterEntry parameterEntry = new ParameterEntry();
        foreach (XPathNavigator childNode in parameterNode.SelectChildren(XPathNodeType.Element))
        {
          if (string.Compare(childNode.Name, "_SDC_KTSPP_260") == 0)
            parameterEntry.communicationItem = childNode.Value;
          else if (string.Compare(childNode.Name, "NameD") == 0)
            parameterEntry.name = childNode.Value;
          else if (string.Compare(childNode.Name, "ID") == 0)
            parameterEntry.Id = childNode.Value;
        }
        // Entries are keyed by ID, the key the tree nodes use to refer to parameters.
        parameterEntries.Add(parameterEntry.Id, parameterEntry);
      }
      List<CMain.TreeItemStruct> listTreeItems = new List<CMain.TreeItemStruct>();
      // Tree nodes are linked by ID and next ID, not by document order.
      XPathNodeIterator xpathNodeIterator = navigator.Select("/*/_TREE220");
      while (xpathNodeIterator.MoveNext())
      {
        CMain.TreeItemStruct treeItemStruct = new CMain.TreeItemStruct();
        foreach (XPathNavigator xpathNavigator in xpathNodeIterator.Current.SelectChildren(XPathNodeType.Element))
        {
          if (string.Compare(xpathNavigator.Name, "ID") == 0)
            treeItemStruct.sId = xpathNavigator.Value;
          if (string.Compare(xpathNavigator.Name, "Item_x0020_ID") == 0)
            treeItemStruct.sItemId = xpathNavigator.Value;
          if (string.Compare(xpathNavigator.Name, "Next_x0020_ID") == 0)
            treeItemStruct.sNextId = xpathNavigator.Value;
          if (string.Compare(xpathNavigator.Name, "From_x0020_Table") == 0)
            treeItemStruct.sFromTable = xpathNavigator.Value;
          if (string.Compare(xpathNavigator.Name, "READ") == 0)
            treeItemStruct.sRead = xpathNavigator.Value;
          if (string.Compare(xpathNavigator.Name, "WRITE") == 0)
            treeItemStruct.sWrite = xpathNavigator.Value;
        }
        listTreeItems.Add(treeItemStruct);
      }
      CMain.TreeItemStruct stFoundItem;
      CConfiguration_260.GetTreeItem("0", listTreeItems, out stFoundItem);
      // The walk ends at the first node without a Next ID element or whose next ID matches no
      // node, and that node is not checked; a node referring to an unknown parameter ID makes the
      // index lookup throw.
      while (stFoundItem.sNextId != null)
      {
        // A node counts when it points into the parameter table, has read or write access and its
        // parameter has a communication item.
        if (stFoundItem.sFromTable == "_PARAMETER" && (stFoundItem.sRead != "" || stFoundItem.sWrite != "") && parameterEntries[stFoundItem.sItemId].communicationItem != "" && parameterEntries[stFoundItem.sItemId].communicationItem != null)
          parameterEntryList.Add(parameterEntries[stFoundItem.sItemId]);
        CConfiguration_260.GetTreeItem(stFoundItem.sNextId, listTreeItems, out stFoundItem);
      }
      return parameterEntryList;
    }

    /// <summary>
    /// Linear search by ID that returns the first match, or a default struct with null fields and
    /// false when none matches.
    /// </summary>
    private static bool GetTreeItem(
      string sID,
      List<CMain.TreeItemStruct> listTreeItems,
      out CMain.TreeItemStruct stFoundItem)
    {
      foreach (CMain.TreeItemStruct listTreeItem in listTreeItems)
      {
        if (listTreeItem.sId == sID)
        {
          stFoundItem = listTreeItem;
          return true;
        }
      }
      stFoundItem = new CMain.TreeItemStruct();
      return false;
    }

    /// <summary>
    /// Returns the AA input list as ';'-separated text up to the first 255 entry, with the current
    /// value of item 0 appended when the list does not contain it.
    /// </summary>
    public static string GetAAFunctionRange(
      IList<ITreeItem> a_data,
      IApplicationInfo a_applicationInfo)
    {
      string aaFunctionRange = "";
      // Example: entries 3, 7, 255, ... give "3;7".
      for (int index = 0; index < 16 && (int) CConfiguration_260.m_anAAInputList[index] != (int) byte.MaxValue; ++index)
      {
        if (index != 0)
          aaFunctionRange += ";";
        aaFunctionRange += CConfiguration_260.m_anAAInputList[index].ToString();
      }
      // With current value 9, "3;7" becomes "3;7;9"; an empty list gives ";9", and 255 counts as
      // contained because of the padding.
      if (!((IEnumerable<byte>) CConfiguration_260.m_anAAInputList).Contains<byte>((byte) a_data[0].intValue))
        aaFunctionRange = aaFunctionRange + ";" + a_data[0].Value;
      return aaFunctionRange;
    }

    /// <summary>
    /// Limits deserialization to a few mscorlib types, used by both image and conversion loading.
    /// </summary>
    private sealed class AbbildSerializationBinder : SerializationBinder
    {
      private static readonly string[] AllowedTypePrefixes = new string[5]
      {
        "System.Byte",
        "System.Int32",
        "System.Collections.Generic.Dictionary`2[[System.Int32,",
        "System.Collections.Generic.GenericEqualityComparer`1[[System.Int32,",
        "System.Collections.Generic.KeyValuePair`2[[System.Int32,"
      };

      /// <summary>
      /// Returning null lets the formatter resolve an allowed type itself; every other assembly or
      /// type name throws SerializationException, which the callers catch.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        // The prefixes admit byte and int types and the int-keyed dictionary with its comparer and
        // key/value pair types.
        if (assemblyName != null && typeName != null && assemblyName.StartsWith("mscorlib", StringComparison.Ordinal) && ((IEnumerable<string>) AllowedTypePrefixes).Any<string>((Func<string, bool>) (prefix => typeName.StartsWith(prefix, StringComparison.Ordinal))))
          return (Type) null;
        throw new SerializationException("Unerwarteter Typ: " + typeName);
      }
    }

    /// <summary>
    /// Image source; the numeric values match the first byte stored in the image file.
    /// </summary>
    public enum TypDatenabbild
    {
      SpeichermodulKlein = 0,
      SpeichermodulGross = 1,
      Direktverbindung = 2,
    }

    /// <summary>
    /// Result of DatenabbildVonDateiAuslesen: image type, the 4096-byte image or null, and the read
    /// status.
    /// </summary>
    public struct SpeicherabbildRegler
    {
      public CConfiguration_260.TypDatenabbild nAbbildTyp;
      public byte[] anSpeicherabbild;
      public CConfiguration_260.StatusAbbildAuslesen enStatus;
    }

    /// <summary>
    /// Read status; only AllesOK comes with an image, the other two leave it null or partly filled.
    /// </summary>
    public enum StatusAbbildAuslesen
    {
      AllesOK,
      ZeitstempelFehlerhaft,
      SonstigerFehler,
    }
  }
}
