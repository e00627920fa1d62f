namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The unit a medium is shown in; the hourly units come first, the per-minute units of the flow modes follow.
    /// </summary>
    internal enum TMediumUnit
    {
        /// <summary>%</summary>
        UNIT_percent = 0,
        /// <summary>kg</summary>
        UNIT_kg = 1,
        /// <summary>m³ (standard)</summary>
        UNIT_Cubic_m = 2,
        /// <summary>litres</summary>
        UNIT_L = 3,
        /// <summary>ft³</summary>
        UNIT_Cubic_ft = 4,
        /// <summary>lbs</summary>
        UNIT_lbs = 5,
        /// <summary>mm water column</summary>
        UNIT_MMQS = 6,
        /// <summary>litres per minute</summary>
        UNIT_L_min = 7,
        /// <summary>the first per-minute unit</summary>
        MEDIUMUNIT_LITRE_MINUTE = UNIT_L_min,
        /// <summary>% per minute</summary>
        UNIT_percent_min = 8,
        /// <summary>kg per minute</summary>
        UNIT_kg_min = 9,
        /// <summary>m³ per minute</summary>
        UNIT_Cubic_m_min = 10,
        /// <summary>ft³ per minute</summary>
        UNIT_Cubic_ft_min = 11,
        /// <summary>lbs per minute</summary>
        UNIT_lbs_min = 12
    }
}
