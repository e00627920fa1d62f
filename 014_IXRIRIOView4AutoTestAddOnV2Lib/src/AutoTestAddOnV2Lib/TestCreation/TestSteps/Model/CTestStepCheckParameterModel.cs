using System.Xml.Serialization;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.Model
{
    /// <summary>
    /// Model für Prüfe Parameter
    /// </summary>
    public class CTestStepCheckParameterModel : CTestStepBaseModel
    {

        /// <summary>
        /// Testschritttext
        /// </summary>
        public string Text { get; set; } = "";
    }
}
