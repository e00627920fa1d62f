/*
 * Data model of the write-parameter step. It holds a single Text value that starts empty and is
 * cloned through ITurboDataSetTableProvider.Clone.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.WriteParameterStep
{
    public class CTestStepWriteParameterModel : 
        Core.Model.CTestStepModel
    {

        public string Text { get; set; } = "";

        public override object Clone()
        {
            return ITurboDataSetTableProvider.Clone<CTestStepWriteParameterModel>(this);
        }
    }
}
