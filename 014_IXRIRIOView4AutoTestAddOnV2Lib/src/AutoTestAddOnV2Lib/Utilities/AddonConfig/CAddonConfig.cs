/*
 * Declares the managed table named "AddonConfig", whose Clone returns a copy typed as CAddonConfig
 * through the base class's generic Clone.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig
{
    public partial class CAddonConfig : CManagedTurboDataTable
    {
        public override string TableName => "AddonConfig";

        public override object Clone()
        {
            return Clone<CAddonConfig>();
        }
    }
}
