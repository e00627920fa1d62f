namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The angle of the tank axis in degrees as the device keeps it; a sphere and a tank given by its characteristic have code values, every other angle is an inclined tank.
    /// </summary>
    internal enum TContainerAngle
    {
        /// <summary>horizontal</summary>
        ANGLE_LIEGEND = 0,
        /// <summary>upright</summary>
        ANGLE_STEHEND = 90,
        /// <summary>sphere</summary>
        ANGLE_KUGEL = -1,
        /// <summary>shape given by the characteristic table</summary>
        ANGLE_FROMCHARACTERISTIC = 100
    }
}
