namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The value that was edited; it selects the recalculation of SetData.
    /// </summary>
    internal enum TSetDataType
    {
        SET_TYPE = 0,
        SET_BOTTOM = 1,
        SET_DIAMETER = 2,
        SET_LENGTH = 3,
        SET_V16 = 4,
        SET_ANGLE = 5,
        SET_RATE = 6,
        SET_RADIUSR = 7,
        SET_RADIUSr = 8,
        SET_REFERENCE = 9,
        /// <summary>a complete read of the device</summary>
        SET_UPLOAD = 10,
        SET_HMAX = 11,
        SET_VMAX = 12,
        SET_CHARACTERISTIC = 13,
        SET_DATAINPUT = 14,
        SET_HS = 15,
        SET_WEIGHT = 16
    }
}
