using System.Collections.Generic;

using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    /// <summary>
    /// The fill level table of a tank: for even steps of the level up to the permissible height,
    /// the volume, the filling in percent of the tank, the differential pressure and the output
    /// current (4 mA at the lowest, 20 mA at the highest differential pressure of the table).
    /// </summary>
    public class CFillLevelTable
    {
        public class CRow
        {
            public int itemID { get; set; }
            public double level { get; set; }
            public double volume { get; set; }
            public double fillingPercent { get; set; }
            public double differentialPressure { get; set; }
            public double current { get; set; }
        }

        public CFillLevelTable(CContainer a_container, CMedium a_medium, CContainerSystem a_containerSystem, double a_fPermissibleHeight, int a_nSteps)
        {
            for (int i = 0; i <= a_nSteps; i++)
            {
                double fLevel = a_fPermissibleHeight * i / a_nSteps;
                double fVolume = a_container.getVolumeForLevel(fLevel);
                rows.Add(new CRow
                {
                    itemID = i + 1,
                    level = fLevel,
                    volume = fVolume,
                    fillingPercent = fVolume * 100.0 / a_container.volume,
                    differentialPressure = a_containerSystem.calculateDifferentialPressure(fLevel, a_container, a_medium)
                });
            }
            double fMin = rows[0].differentialPressure;
            double fSpan = rows[rows.Count - 1].differentialPressure - fMin;
            foreach (CRow row in rows)
            {
                row.current = fSpan > 0 ? 4.0 + 16.0 * (row.differentialPressure - fMin) / fSpan : 4.0;
            }
        }

        public List<CRow> rows { get; } = new List<CRow>();
    }
}
