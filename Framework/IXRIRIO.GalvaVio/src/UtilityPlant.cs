using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5578_2_TV4
{
    /// <summary>
    /// The plant of the 5573 controllers: a plant number (bits 0..11) and its control circuit
    /// selector (bits 12..15), as the plant tables of the module database list them.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// Sets the shadow plant parameter to the plant and its selector: from firmware 304 on the
        /// plant is the second plant parameter, below it the first.
        /// </summary>
        public static void SetShadowAnlage(IBaseParameter a_shadow, int a_nFirmware, int a_nSelector, int a_nPlant, int a_nPlant304)
        {
            int nPlant = a_nFirmware < 304 ? a_nPlant : a_nPlant304;
            a_shadow.intValue = (nPlant & 0x0FFF) | ((a_nSelector & 0x0F) << 12);
        }

        /// <summary>
        /// Whether the plant exists in the current version, whose "_Versions" column Edit6 names
        /// its plant table; a conversion to a newer version (direction 1) keeps every plant.
        /// </summary>
        public static bool CheckPlantCompatibility(IApplicationInfo a_applicationInfo, IBaseParameter a_plant, int a_nDirection)
        {
            CBaseDatabase database = (CBaseDatabase)a_applicationInfo.getDatabase();
            CBaseUserTable plants = database.getUserTable(database.versionTable.getCurrentUserValue(database.versionTable.currentVersionIndex, "Edit6"));
            if (a_nDirection > 0 || plants == null)
            {
                return true;
            }
            int nRows = plants.getCurrentNameColumn(a_plant.id, "Value", "Name", null).Length;
            return Enumerable.Range(0, nRows).Any(i => ((int)plants.getValueForIndex(a_plant.id, "Value", i) & 0x0FFF) == (a_plant.intValue & 0x0FFF));
        }
    }
}
