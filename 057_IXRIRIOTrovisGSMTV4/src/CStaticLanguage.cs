using IXRIRIO.CommonWPFControls;

using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisGSM_TV4
{
  /// <summary>
  /// Haelt statische Objekte, die der gesamten Assembly zur Verfuegung stehen muessen, bereit
  /// </summary>
  class CStaticLanguage
  {
    //einmaliges Instanzieren des LanguageResourceManagers
    private static CWPFLanguageResourceManager m_rm;

    /// <summary>
    /// Konstruktor der Klasse
    ///  - laedt die XML-Datei in m_rm
    /// </summary>
    static CStaticLanguage()
    {
      // Loaded once per process by the static constructor, so every user of rm shares one manager.
      string filename = "TrovisGSM_TV4_Languages.xml";

      m_rm = new CWPFLanguageResourceManager(filename);
    }

    /// <summary>
    /// zur Verfuegung stellen des LanguageResourceManager um ihn anderen Assemblies zugaenglich zu machen
    /// </summary>
    public static CWPFLanguageResourceManager rm
    {
      // Language is set per call in uploadFile, so it affects all windows using this shared
      // instance.
      get { return m_rm; }
    }
  }
}
