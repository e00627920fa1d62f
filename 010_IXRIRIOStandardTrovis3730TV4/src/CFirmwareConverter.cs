namespace IXRIRIO.StandardTrovis3730_TV4
{
  /// <summary>
  /// Holds data-logger settings and converts them between firmware versions. The caller sets the
  /// values, calls convertToVersion, and then reads the results back.
  /// </summary>
  internal class CFirmwareConverter
  {
    #region public Methods

    /// <summary>
    /// constructor of CFirmwareConverter
    /// </summary>
    /// <param name="a_nCurrentVersion">current firmware software version</param>
    public CFirmwareConverter( int a_nCurrentVersion )
    {
      m_nCurrentVersion = a_nCurrentVersion;
    }


    /// <summary>
    /// this method converts the values of the paramaters that relate to the data logger to the values of the given software version
    /// </summary>
    /// <param name="a_nNewVersion">new firmware software version</param>
    /// <returns>true if successful, false if given firmware not supported</returns>
    public bool convertToVersion( int a_nNewVersion )
    {
      bool bReturn = true;
      // Going down, the 150 step is undone before the 144 step. Going up, the order is reversed,
      // so each step always sees values in the format it expects.
      if ( m_nCurrentVersion > a_nNewVersion ) //down
      {
        if ( m_nCurrentVersion >= 150 && a_nNewVersion < 150 )
        {
          // The steps are combined with &=, so a later step still runs after one has failed.
          // Values may be partly converted even when false is returned.
          bReturn &= convertVersion150Down();
        }
        if ( m_nCurrentVersion >= 144 && a_nNewVersion < 144 )
        {
          bReturn &= convertVersion144Down();
        }
      }
      else // up
      {
        if ( m_nCurrentVersion < 144 && a_nNewVersion >= 144 )
        {
          bReturn &= convertVersion144Up();
        }
        if ( m_nCurrentVersion < 150 && a_nNewVersion >= 150 )
        {
          bReturn &= convertVersion150Up();
        }
      }
      // The current version only moves on success. After a failure, m_nCurrentVersion stays at the
      // old version while some fields may already be converted.
      if ( bReturn )
      {
        m_nCurrentVersion = a_nNewVersion;
      }

      return bReturn;
    }

    /// <summary>
    /// setter for triggerAuswahl
    /// </summary>
    public int triggerAuswahl
    {
      get { return m_nTriggerAuswahl; }
      set { m_nTriggerAuswahl = value; }
    }

    /// <summary>
    /// setter for wartezeitNachSprung
    /// </summary>
    public int wartezeitNachSprung
    {
      get { return m_nWartezeitNachSprung; }
      set { m_nWartezeitNachSprung = value; }
    }

    /// <summary>
    /// setter for abtastzeitSprungPST
    /// </summary>
    public int abtastzeitSprungPST
    {
      get { return m_nAbtastzeitSprungPST; }
      set { m_nAbtastzeitSprungPST = value; }
    }

    /// <summary>
    /// setter for preTriggerZeit
    /// </summary>
    public int preTriggerZeit
    {
      get { return m_nPreTriggerZeit; }
      set { m_nPreTriggerZeit = value; }
    }

    /// <summary>
    /// setter for abtastzeitDatenlogger
    /// </summary>
    public int abtastzeitDatenlogger
    {
      get { return m_nAbtastzeitDatenlogger; }
      set { m_nAbtastzeitDatenlogger = value; }
    }

    /// <summary>
    /// setter for rampenzeitSteigend
    /// </summary>
    public int rampenzeitSteigend
    {
      get { return m_nRampenzeitSteigend; }
      set { m_nRampenzeitSteigend = value; }
    }

    /// <summary>
    /// setter for rampenzeitFallend
    /// </summary>
    public int rampenzeitFallend
    {
      get { return m_nRampenzeitFallend; }
      set { m_nRampenzeitFallend = value; }
    }

    /// <summary>
    /// setter for nachlaufzeit
    /// </summary>
    public int nachlaufzeit
    {
      get { return m_nNachlaufzeit; }
      set { m_nNachlaufzeit = value; }
    }

    /// <summary>
    /// setter for statusKlassifikationen
    /// </summary>
    public int[] statusKlassifikationen
    {
      get { return m_nStatusKlassifikationen; }
      set { m_nStatusKlassifikationen = value; }
    }

    #endregion public Methods

    #region private Methods

    /// <summary>
    /// converts the relevant data logger values to 1.4.4 software version
    /// </summary>
    /// <returns>true if successful, false if converting between these versions not supported</returns>
    private bool convertVersion144Up()
    {
      // Only trigger codes 0, 1 and 2 are accepted. Any other code fails and is left as it was.
      switch ( m_nTriggerAuswahl )
      {
        case 0: //Kein Trigger
          m_nTriggerAuswahl = 128;
          break;
        case 1: //Externer Trigger
          m_nTriggerAuswahl = 1;
          break;
        case 2: //Interner Trigger
          m_nTriggerAuswahl = 129;
          break;
        default:
          return false;
      }
      return true;
    }


    /// <summary>
    /// converts the relevant data logger values to below 1.4.4 software version
    /// </summary>
    /// <returns>true if successful, false if converting between these versions not supported</returns>
    private bool convertVersion144Down()
    {
      switch ( m_nTriggerAuswahl )
      {
        case 128: //Kein Trigger
          m_nTriggerAuswahl = 0;
          break;
        case 1: //Externer Trigger
          m_nTriggerAuswahl = 1;
          break;
        // Several newer internal trigger codes, 8 to 64 and 129, all collapse to the old internal
        // code 2, so converting back up gives 129 whichever one was set.
        case 8: //Interner Trigger
        case 16:
        case 32:
        case 64:
        case 129:
          m_nTriggerAuswahl = 2;
          break;
        default:
          return false;
      }
      return true;
    }

    /// <summary>
    /// converts the relevant data logger values to 1.5.0 software version
    /// </summary>
    /// <returns>true if successful, false if converting between these versions not supported</returns>
    private bool convertVersion150Up()
    {
      // Any run-on time below 1 minute, including zero or negative values, is raised to 1.
      if ( m_nNachlaufzeit < 1 )
      {
        m_nNachlaufzeit = 1;
      }
      return true;
    }

    /// <summary>
    /// converts the relevant data logger values to below 1.5.0 software version
    /// </summary>
    /// <returns>true if successful, false if converting between these versions not supported</returns>
    private bool convertVersion150Down()
    {
      // Signal-generator trigger 4 becomes 128. When the 144 step runs afterwards on the same
      // conversion, it turns that 128 into 0 (no trigger).
      if ( m_nTriggerAuswahl == 4 ) //Signalgenerator
      {
        m_nTriggerAuswahl = 128;
      }
      if ( m_nWartezeitNachSprung < 20 )
      {
        m_nWartezeitNachSprung = 20;
      }
      if ( m_nWartezeitNachSprung > 1000 )
      {
        m_nWartezeitNachSprung = 1000;
      }
      if ( m_nAbtastzeitSprungPST > 300 )
      {
        m_nAbtastzeitSprungPST = 300;
      }
      // The pre-trigger limit grows with the logger sample time and is truncated to int. Example:
      // a sample time of 3 gives a limit of 99.
      int nMaxVorlaufZeit = ( int ) ( 33.333333333 * m_nAbtastzeitDatenlogger );
      if ( m_nPreTriggerZeit > nMaxVorlaufZeit )
      {
        m_nPreTriggerZeit = nMaxVorlaufZeit;
      }
      if ( m_nRampenzeitSteigend > 1000 )
      {
        m_nRampenzeitSteigend = 1000;
      }
      if ( m_nRampenzeitFallend > 1000 )
      {
        m_nRampenzeitFallend = 1000;
      }
      // statusKlassifikationen must have been set before a downward conversion past 150, or this
      // loop throws.
      for ( int i = 0; i < m_nStatusKlassifikationen.Length; ++i )
      {
        if ( m_nStatusKlassifikationen[ i ] == 4 ) // Diag-Fehler falsch
        {
          m_nStatusKlassifikationen[ i ] = 1; // Prozess-Warnung
        }
      }
      return true;
    }

    #endregion private Methods

    #region private Attributes
    /// <summary>
    /// current firmware software version
    /// </summary>
    private int m_nCurrentVersion; //EEadrMinfd-Mindest-Firmware-Version

    /// <summary>
    /// Trigger
    /// </summary>
    private int m_nTriggerAuswahl; //PSTrigger <DL-Trigger>

    /// <summary>
    /// Wartezeit nach Sprung
    /// </summary>
    private int m_nWartezeitNachSprung; //PSDLtverzt [ms]

    /// <summary>
    /// Abtastzeit Sprungtest-Datenlogger
    /// </summary>
    private int m_nAbtastzeitSprungPST; //PSDLtack

    /// <summary>
    /// Messunterdrückungszeit bei Aufzug am Sprungmuster-Trigger und des Signalgenerators zum Zeitpunkt Trigger [ms]
    /// </summary>
    private int m_nPreTriggerZeit; //PSsigVL

    /// <summary>
    /// Abtastzeit Datenlogger
    /// </summary>
    private int m_nAbtastzeitDatenlogger; //PSDLtack

    /// <summary>
    /// Rampenzeit steigend
    /// </summary>
    private int m_nRampenzeitSteigend; //PSsigRampeA

    /// <summary>
    /// Rampenzeit fallend
    /// </summary>
    private int m_nRampenzeitFallend; //PSsigRampeE

    /// <summary>
    /// Nachlaufzeit [min]
    /// </summary>
    private int m_nNachlaufzeit; //PSDLyC

    /// <summary>
    /// Statusklassifikationen[7]: 0 = no alarm, 1 = process warning, 2 = warning, 3 = miscellaneous
    /// </summary>
    private int[] m_nStatusKlassifikationen;

    #endregion private Attributes
  }
}
