/*
 * Holds a stored reference screenshot as raw bytes, together with its related check areas and the
 * time it was taken. HasCheck combines the three so callers can tell whether a usable reference
 * exists.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    public class CDisplayCheckReference : CManagedTurboDataTable
    {
        public override string TableName => "CDisplayCheckReference";



        public override object Clone()
        {
            return Clone<CDisplayCheckReference>();
        }
        
        /// <summary>
        /// Stays -1 until a stored value is assigned.
        /// </summary>
        [CTurboDataSetColumn("Id", Index = true)]
        public int Id { get; set; } = -1;

        [CTurboDataSetColumn("DisplayBytes", Required = true, Default = null)]
        public byte[]? DisplayBytes { get; set; }

        [CTurboDataSetColumnRelation<CDisplayCheckArea>("Areas", Required = true)]
        public List<CDisplayCheckArea> Areas { get; set; } = new List<CDisplayCheckArea>();

        /// <summary>
        /// DateTime.MinValue marks "not taken", and HasCheck relies on it.
        /// </summary>
        [CDateTimeColumn("TakenOn", Required = true)]
        public DateTime TakenOn { get; set; } = DateTime.MinValue;



        /// <summary>
        /// True only when bytes exist, at least one area is present and TakenOn has moved off
        /// DateTime.MinValue.
        /// </summary>
        public bool HasCheck { get { return DisplayBytes != null && Areas.Count > 0 && TakenOn != DateTime.MinValue; } }

    }
}
