/*
 * Holds one process-wide language resource manager backed by the named language database file. The
 * static constructor reads the default language from the Windows settings and applies it to this
 * manager and to the common controls' manager, so both start in the same language. With no
 * default, each keeps its own.
 */
namespace IXRIRIO.View4
{
  using System;
  using IXRIRIO.CommonWPFControls;
  using IXRIRIO.TrovisView4SettingsManager;

  internal class CGUIResourceManager
  {
    private const string LANGUAGE_DATABASE_NAME = "TrovisView4Language.xml";

    private static CWPFLanguageResourceManager m_resourceManager = null;

    public static CWPFLanguageResourceManager resourceManager
    {
      get
      {
        return m_resourceManager;
      }
    }

    public static string language
    {
      get
      {
        return m_resourceManager.getLanguage();
      }
    }

    static CGUIResourceManager()
    {
      m_resourceManager = new CWPFLanguageResourceManager( LANGUAGE_DATABASE_NAME );
      String language = CWindowsSettingsManagerProvider.languageDefault;

      if( language != null )
      {
        m_resourceManager.setLanguage( language );
        CWPFCommonLanguages.rm.setLanguage( language );
      }
    }
  }
}
