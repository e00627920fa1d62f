using System;
using System.Collections.Generic;

using IXRIRIO.PureBaseTools;

namespace IXRIRIO.View4;

/// <summary>
/// Auswertung der Kommandozeile
/// </summary>
internal class CCommandLineParser {
  private String [] m_strArgs;
  private Dictionary<String, String> m_argDict = new Dictionary<String, String>();
  private String m_strFileName;

  /// <summary>
  /// Switches are matched without regard to case or surrounding spaces, and their values are kept
  /// as given; a later duplicate replaces an earlier one.
  /// </summary>
  public CCommandLineParser(String [] a_strArgs) {
    m_strArgs = a_strArgs;

    for (int nIndex = 0; nIndex < a_strArgs.Length; nIndex++) {
      string strArg = a_strArgs[nIndex].ToLowerInvariant().Trim();
      // Schauen ob Parameter
      if (strArg.StartsWith("/", StringComparison.Ordinal)) {
        switch (strArg) {
          case "/db": // Database
          case "/u":  // User
          case "/a":  // Aktion
          case "/l":  // Language
          case "/export":
          case "/save":
          case "/cdkey":
          case "/waitforprocessexit": // Processname für das Beenden des Programms (bevor V4 geladen wird und bevor V4 ordentlich beendet wird)
          case "/converttoversion":
            // Hat aber das nicht Valueparameter, dann ignorieren
            if (nIndex + 1 == a_strArgs.Length) {
              break;
            }
            m_argDict[a_strArgs[nIndex].ToLowerInvariant().Trim()] = a_strArgs[nIndex + 1];
            // Skips the value so it is not read as a switch or as the file name.
            nIndex++;

            break;
          // Parameter wo kein Wert nach gehört
          case "/im": // Invisiblemessages
          case "/r":  // read
          case "/w":  // write
          case "/p":  // print
          case "/s":  // Silent
          case "/e":  // Error
          case "/pdlg":  // print with dialog
          case "/deleteloadedfile":
          case "/compiledatabaseinmain":
          case "/exception":
          case "/nosplash":
          case "/removedatabaseinmain":
          case "/forcesoftwarerendering":
            // Flag switches are stored with a null value, so they have to be tested with
            // hasArgument rather than getArgument.
            m_argDict[a_strArgs[nIndex].ToLowerInvariant().Trim()] = null;
            break;
        }
      // Ansosten versuchen als Dateinamen zu verstehen
      } else {
        m_strFileName = a_strArgs[nIndex];
      }
    } // of for
  } // of CCommandLineParser

  /// <summary>
  /// Modul
  /// </summary>
  public String moduleKey {
    get {
      String version = getArgument("/db");
      if (version == null) {
        // null for module indicates that no version should be specified!
        return null;
      }

      // The /db value has the form module:version; only the text before the first colon is the
      // module.
      if (version.Contains(":")) {
        return version.Substring(0, version.IndexOf(':'));
      }
      return version;
    }
  }

  /// <summary>
  /// Version
  /// </summary>
  public String version {
    get {
      String version = getArgument("/db");
      if (version == null) {
        // null for version indicates that the current version should be used
        return null;
      }

      if (version.Contains(":")) {
        return version.Substring(version.IndexOf(':') + 1);
      }
      // Without a colon no version is given, and null means the current version is used.
      return null;
    }

  } // of version

  public Int32 convertToVersion {
    get {
      // if the argument is null, that means that the version should not be converted (0 is returned).
      String versionString = getArgument("/converttoversion");
      if (versionString == null) {
        return 0;
      }

      Int32 result;
      // Text that does not parse gives 0, which is the same as not converting.
      if (!Int32.TryParse(versionString, out result)) {
        return 0;
      }
      return result;
    }
  }

  public bool invisible {
    get {
      return hasArgument("/s") || hasArgument("/e");
    }
  } // of invisible


  public bool invisibleMessages {
    get {
      // Invisible messages take effect only together with /s or /e.
      return hasArgument("/im") && invisible;
    }
  } // of invisibleMessages

  public bool read {
    get {
      return hasArgument("/r");
    }
  } // of read

  public bool exception {
    get {
      return hasArgument("/exception");
    }
  } // of exception

  public bool write {
    get {
      return hasArgument("/w");
    }
  } // of write

  public String userLevel {
    get {
      String userLevel = getArgument("/u");
      if (userLevel == null) {
        return null;
      }

      // /u takes level:password and splits at the first colon, so the password may itself contain
      // colons.
      if (userLevel.Contains(":")) {
        return userLevel.Substring(0, userLevel.IndexOf(':'));
      }
      return userLevel;
    }
  } // of userLevel

  public String userLevelPassword {
    get {
      String userLevel = getArgument("/u");
      if (userLevel == null) {
        return null;
      }

      if (userLevel.Contains(":")) {
        return userLevel.Substring(userLevel.IndexOf(':') + 1);
      }
      return null;
    }
  } // of userLevelPaassword

  public String exportFileName {
    get {
      return getArgument("/export");
    }
  } // of exportFileName
  
  public String saveFileName {
    get {
      return getArgument("/save");
    }
  } // of saveFileName

  public String language {
    get {
      return getArgument("/l");
    }
  }

  public bool print {
    get {
      return hasArgument("/p") || hasArgument("/pdlg");
    }
  }

  public bool printWithDialog {
    get {
      return hasArgument("/pdlg");
    }
  }

  public bool compileDatabaseInMain {
    get {
      return hasArgument("/compiledatabaseinmain");
    }
  } // of compileDatabaseInMain

  public bool noSplash {
    get {
      return hasArgument("/nosplash");
    }
  }

  public bool deleteLoadedFile {
    get {
      return hasArgument("/deleteloadedfile");
    }
  }

  public bool removeDatabaseInMain {
    get {
      return hasArgument("/removedatabaseinmain");
    }
  }

  public bool forceSoftwareRendering {
    get {
      return hasArgument("/forcesoftwarerendering");
    }
  }

  public String waitForProcessExit {
    get {
      return getArgument("/waitforprocessexit");
    }
  }

  public String cdkey {
    get {
      return getArgument("/cdkey");
    }
  }

  public bool deleteAll {
    get {
      // The comparison is ordinal and case-sensitive on the value, while switch names are
      // lowercased.
      return (getArgument("/a") == "deleteAll");
    }
  } // of deleteAll

  public String fileName {
    get {
      return m_strFileName;
    }
  }

  /// <summary>
  /// Parameter Liste von CCommandLineParser lesen
  /// </summary>
  /// <param name="a_strParameterName"></param>
  /// <returns></returns>
  private String getArgument(String a_strParameterName) {
    if (m_argDict.ContainsKey(a_strParameterName)) {
      return m_argDict[a_strParameterName];
    }

    return null;
  }  // of getArgument


  /// <summary>
  /// Prueft ob Parameter enthalten ist
  /// </summary>
  /// <param name="a_strParameterName">Parameter name</param>
  /// <returns>is parameter or not</returns>
  private bool hasArgument(String a_strParameterName) {
    return m_argDict.ContainsKey(a_strParameterName);
  }
} // of class CCommandLineParser
