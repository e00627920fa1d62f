using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// What the parts of the add-on share: the module database and program the add-on window was
/// given, its texts and the command line options.
/// </summary>
public class CSingletonData
{
    public static CSingletonData Instance { get; } = new CSingletonData();

    public IBaseDatabase Database { get; set; }

    public IApplicationRemoteControl AppRemoteControl { get; set; }

    public CWPFLanguageResourceManager LanguageManager { get; set; }

    public CCommandLineOptions CommandLineOptions { get; set; } = new CCommandLineOptions();

    /// <summary>
    /// The module database file, read by the add-on window when it is given the database.
    /// </summary>
    public IXRIRIO.TroDatabase.CTroDatabase TroDatabase { get; } = new IXRIRIO.TroDatabase.CTroDatabase();

    /// <summary>
    /// The parameter of the module database file with that id, or null.
    /// </summary>
    public IXRIRIO.TroDatabase.CTroObjectParameter GetAbsolutObjectParameter(int a_nId)
    {
        return TroDatabase.getParameter(a_nId);
    }

    /// <summary>
    /// The control unit of the tests run last.
    /// </summary>
    public IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest.CTestExecutionControlUnit TestExecutionControlUnit { get; set; }
}
