using System.Xml.Serialization;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model
{
    /// <summary>
    /// Model für Schreibe Parameter
    /// </summary>
    public class CTestStepWriteParameterModel : CTestStepBaseModel
    {

        /// <summary>
        /// Testschritttext
        /// </summary>
        public string Text { get; set; } = "";
    }
}
