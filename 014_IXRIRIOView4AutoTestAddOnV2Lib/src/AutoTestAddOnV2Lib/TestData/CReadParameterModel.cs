/*
 * Describes one parameter to read, with id, name and tree item type, stored in the
 * "ReadParameters" table. Load reads every row of a data set into a list, and ToString formats an
 * entry for display.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    public class CReadParameterModel : CManagedTurboDataTable
    {
        /// <summary>
        /// The table name differs from the class name, unlike the other tables in this folder.
        /// </summary>
        public override string TableName => "ReadParameters";

        [CTurboDataSetColumn("Id", Required = true)]
        public int Id { get; set; } = -1;

        [CTurboDataSetColumn("Name", Required = true, Default = "")]
        public string Name{ get; set; }

        [CTurboDataSetColumn("Type", Required = true, Default = TTreeItemTypes.Attributes)]
        public TTreeItemTypes? Type{ get; set; }

        public override object Clone()
        {
            return Clone<CReadParameterModel>();
        }

        public static List<CReadParameterModel> Load(IXRIRIO.TurboDataSet.CTurboDataSet ds)
        {

            return CReadParameterModel.LoadAsList<CReadParameterModel>(ds).ToList();
        }

        /// <summary>
        /// For example, Id 3, Name "Speed" and Type Attributes give "3: Speed (Attributes)". A null
        /// Type leaves the parentheses empty.
        /// </summary>
        public override string ToString()
        {
            return $"{Id}: {Name} ({Type})";
        }

    }
}
