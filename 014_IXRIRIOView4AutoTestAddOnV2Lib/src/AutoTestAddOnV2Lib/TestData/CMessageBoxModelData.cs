/*
 * Stores the expectation for one message box in a test. It holds which parts to compare (title,
 * main question text, description, buttons), the expected texts, the expected button set and the
 * button to press. Each nullable Check flag is read through a matching Do property that turns null
 * into false, so a missing value disables that comparison. Load reads every row of this table from
 * a data set into a list.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// Represents the data that a model of message box has.
    /// </summary>
    public class CMessageBoxModelData : CManagedTurboDataTable
    {

        /// <summary>
        /// Stays -1 until a stored value is assigned.
        /// </summary>
        [CTurboDataSetColumn("Id", Required = true, Index = true)]
        public int Id { get; set; } = -1;

        /// <summary>
        /// The property has no initializer, so it stays null until a value is assigned; the "all"
        /// default lives only in the attribute.
        /// </summary>
        [CTurboDataSetColumn("LanguageCode", Required = true, Default = "all")]
        public string LanguageCode { get; set; }

        [CTurboDataSetColumn("CheckTitle", Required = true, Default = false)]
        public bool? CheckTitle { get; set; }

        /// <summary>
        /// Null and false both mean the title is not compared.
        /// </summary>
        public bool DoCheckTitle
        {
            get
            {
                return CheckTitle ?? false;
            }
        }

        [CTurboDataSetColumn("Title", Required = true, Default = "")]
        public string Title{ get; set; }

        [CTurboDataSetColumn("CheckMainQuestionText", Required = true, Default = false)]
        public bool? CheckMainQuestionText { get; set; }

        public bool DoCheckMainQuestionText
        {
            get
            {
                return CheckMainQuestionText ?? false;
            }
        }

        [CTurboDataSetColumn("MainQuestionText", Required = true, Default = "")]
        public string MainQuestionText{ get; set; }


        [CTurboDataSetColumn("CheckDescription", Required = true, Default = false)]
        public bool? CheckDescription { get; set; }

        public bool DoCheckDescription 
        {
            get 
            {
                return CheckDescription ?? false;
            }
        }

        [CTurboDataSetColumn("Description", Required = true, Default = "")]
        public string Description{ get; set; }

        [CTurboDataSetColumn("CheckComboBoxButtons", Required = true, Default = false)]
        public bool? CheckComboBoxButtons { get; set; }
        public bool DoCheckComboBoxButtons
        {
            get
            {
                return CheckComboBoxButtons ?? false;
            }
        }
        /// <summary>
        /// Null means no expected button set was recorded.
        /// </summary>
        [CTurboDataSetColumn("SelectedAvailableButton", Required = true, Default = null)]
        public ProviderMessageBoxButtons? SelectedAvailableButton{ get; set; }

        /// <summary>
        /// Null means no button press was recorded.
        /// </summary>
        [CTurboDataSetColumn("PressedButton", Required = true, Default = null)]
        public ProviderMessageBoxResultEx? PressedButton{ get; set; }

        public override string TableName => "CMessageBoxModelData";

        public override object Clone()
        {
            return Clone<CMessageBoxModelData>();
        }

        /// <summary>
        /// ToList materialises the rows, so the caller gets its own list rather than a deferred
        /// query.
        /// </summary>
        public static List<CMessageBoxModelData> Load(IXRIRIO.TurboDataSet.CTurboDataSet ds)
        {

            return CMessageBoxModelData.LoadAsList<CMessageBoxModelData>(ds).ToList();
        }

    }
}
