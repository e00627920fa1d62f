using System;
using System.IO;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// The texts of the common controls (buttons, message boxes, dialogs of this assembly), read
  /// from the language file shipped beside this assembly.
  /// </summary>
  public static class CWPFCommonLanguages {
    public const string LANGUAGE_FILE_NAME = "CommonWPFControlsLanguage.xml";

    private static readonly CWPFLanguageResourceManager s_rm = new CWPFLanguageResourceManager(Path.Combine(Path.GetDirectoryName(typeof(CWPFCommonLanguages).Assembly.Location) ?? AppContext.BaseDirectory, LANGUAGE_FILE_NAME));

    public static CWPFLanguageResourceManager rm {
      get { return s_rm; }
    }
  }
}
