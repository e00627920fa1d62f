/*
 * Registers the write-parameter step with the framework. It gives the step's display text and
 * icon, a preview image from a pack URI inside the AutoTestAddOnV2Lib assembly, and the concrete
 * model, execution model, main view and main view model types. It declares no preview view, no
 * error types and no search fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    public class CWriteParameterStep: Core.CTestStep
    {
        public override string Name => "Write Parameters";

        public override string Description => "Write Multiple Parameter values or other attributes";

        public override string Icon => "edit";

        /// <summary>
        /// Each read creates a new BitmapImage, so callers that need one image should keep the
        /// result.
        /// </summary>
        public override BitmapImage PreviewImage => new BitmapImage(new Uri(
                "pack://application:,,,/AutoTestAddOnV2Lib;component/AutoTestAddOnV2Lib/TestSteps/WriteParameterStep/Preview.png"));

        public override Type Model => typeof(CTestStepWriteParameterModel);

        public override Type ViewModelMain => typeof(CTestStepWriteParameterMainViewModel);

        public override Type ViewMain => typeof(CTestStepWriteParameterMainView);

        public override Type ExecutionModel => typeof(CTestStepWriteParameterExecutionModel);

        /// <summary>
        /// Null together with ViewPreview, matching HasPreviewView being false.
        /// </summary>
        public override Type ViewModelPreview => null;

        public override Type ViewPreview => null;

        public override bool HasPreviewView => false;

        /// <summary>
        /// Empty, so registering this step's error definitions adds nothing to CErrorTypeManager.
        /// </summary>
        public override IEnumerable<Core.Error.CErrorTypeDefinition> 
            ErrorTypeDefinitions => [];

        public override IEnumerable<Core.Search.RTestStepSearchField> 
            SearchFields => [];

        /// <summary>
        /// Returns a new empty list whatever field is asked about, since the step has no search
        /// fields.
        /// </summary>
        public override List<Core.Search.RSearchFieldSelectEntry> GetSelectionForSearchField(
            Core.Search.RTestStepSearchFieldSelect a_SearchField)
        {
            return [];
        }

        
    }
}
