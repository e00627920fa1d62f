/*
 * Describes a parameter-checking test step with fixed display text, an icon key, a packed preview
 * image and the Type objects of its model, views, view models and execution model. The execution
 * model and preview view model declared here add nothing and only pass their constructor arguments
 * to their base classes.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.CheckParameterStep
{
    public class CCheckParameterStep : CTestStepBase
    {
        public override string Name
        {
            get
            {
                return "Check Parameters";
            }
        }

        public override string Description
        {
            get
            {
                return "Check Multiple Parameter for their values or other attributes";
            }
        }

        public override string Icon
        {
            get
            {
                return "EyeCheck";
            }
        }

        /// <summary>
        /// Each read builds a new BitmapImage from an absolute pack URI pointing at Preview.png in
        /// the AutoTestAddOnV2Lib assembly, so repeated reads give separate objects.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapImage PreviewImage => new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/AutoTestAddOnV2Lib;component/AutoTestAddOnV2Lib/TestCreation/TestSteps/CheckParameterStep/Preview.png", System.UriKind.Absolute));

        /// <summary>
        /// These type properties return Type objects, not instances; two of the types they name are
        /// declared at the end of this file.
        /// </summary>
        public override System.Type Model
        {
            get
            {
                return typeof(CTestStepCheckParameterModel);
            }
        }

        public override System.Type MainViewModel
        {
            get
            {
                return typeof(CTestStepCheckParameterMainViewModel);
            }
        }

        public override System.Type MainView
        {
            get
            {
                return typeof(CTestStepCheckParameterMainView);
            }
        }

        public override System.Type ExecutionModel
        {
            get
            {
                return typeof(CTestStepCheckParameterExecutionModel);
            }
        }

        public override System.Type PreviewViewModel
        {
            get
            {
                return typeof(CTestStepCheckParameterPreviewViewModel);
            }
        }
        public override System.Type PreviewView
        {
            get
            {
                return typeof(CTestStepCheckParameterPreviewView);
            }
        }

        /// <summary>
        /// An empty array, so the step declares no error types; each read allocates a new one.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<CTestStepBaseErrorType> ErrorTypes
        {
            get
            {
                return new CTestStepBaseErrorType[0];
            }
        }
    }

    /// <summary>
    /// The constructor only forwards the step and its model to the base execution model.
    /// </summary>
    public class CTestStepCheckParameterExecutionModel : CTestStepBaseExecutionModel
    {
        public CTestStepCheckParameterExecutionModel(CTestStepBase a_TestStepBase, CTestStepBaseModel a_Model) : base(a_TestStepBase, a_Model)
        {
        }
    }

    /// <summary>
    /// The constructor only forwards the step and execution model to the base preview view model.
    /// </summary>
    public class CTestStepCheckParameterPreviewViewModel : CTestStepBasePreviewViewModel
    {
        public CTestStepCheckParameterPreviewViewModel(CTestStepBase a_TestStepBase, CTestStepBaseExecutionModel a_ExecutionModel) : base(a_TestStepBase, a_ExecutionModel)
        {
        }
    }
}
