/*
 * Definition of the write-parameter step, found and registered by the manager's assembly scan
 * through its implicit parameterless constructor. It names model, view model and view types from
 * sibling namespaces and the three step-specific types beside it, all of which must pass the
 * manager's subclass checks.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.WriteParameterStep;

public class CWriteParameterStep : CTestStepBase
{
    public override string Name => "Write Parameters";
    public override string Description => "Write Multiple Parameter values or other attributes";
    public override string Icon => "EyeCheck";

    /// <summary>
    /// Each read creates a new BitmapImage from the pack URI of the Preview.png resource.
    /// </summary>
    public override System.Windows.Media.Imaging.BitmapImage PreviewImage => new(new Uri("pack://application:,,,/AutoTestAddOnV2Lib;component/AutoTestAddOnV2Lib/TestCreation/TestSteps/WriteParameterStep/Preview.png", UriKind.Absolute));
    public override Type Model => typeof(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model.CTestStepWriteParameterModel);
    public override Type MainViewModel => typeof(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel.CTestStepWriteParameterMainViewModel);
    public override Type MainView => typeof(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View.CTestStepWriteParameterMainView);
    public override Type ExecutionModel => typeof(CTestStepWriteParameterExecutionModel);
    public override Type PreviewViewModel => typeof(CTestStepWriteParameterPreviewViewModel);
    public override Type PreviewView => typeof(CTestStepWriteParameterPreviewView);

    /// <summary>
    /// Empty, so registering this step adds no error types.
    /// </summary>
    public override IEnumerable<CTestStepBaseErrorType> ErrorTypes => Array.Empty<CTestStepBaseErrorType>();
}
