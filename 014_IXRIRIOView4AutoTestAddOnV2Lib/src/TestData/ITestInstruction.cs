using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

/// <summary>
///     Interface derived from that to provide access to specific functionality 
///     of the CTestInstruction instances like event handling and access to the
///     datasets represent the test instructions.
/// </summary>
public interface ITestInstruction
{
    /// <summary>
    /// Notifies that the property named strName of sender changed.
    /// </summary>
    void Changed(object sender, string strName);

    CTestBase.HeaderData Header { get; }

    CTestInstruction.ConfigurationData ConfigHeader { get; }

    /// <summary>
    /// Parameters written at test start.
    /// </summary>
    FullyObservableCollection<CAutoTestBasisParameter> OListStartParam { get; }

    /// <summary>
    /// Parameters set during configuration.
    /// </summary>
    FullyObservableCollection<CAutoTestBasisParameter> OListConfigureParam { get; }

    /// <summary>
    /// Parameters watched during monitoring.
    /// </summary>
    FullyObservableCollection<CAutoTestBasisParameter> OListWatchParam { get; }

    /// <summary>
    /// How many times the instruction runs.
    /// </summary>
    uint Repetitions { get; set; }

    bool HasParent { get; }

    string FileName { get; }
}
