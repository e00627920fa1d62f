namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The shape of the tank; the values are those of the tank type parameter (see CContainer.GetH).
    /// </summary>
    internal enum TContainerType
    {
        /// <summary>upright cylinder</summary>
        TYPE_STEHEND = 0,
        /// <summary>horizontal cylinder</summary>
        TYPE_LIEGEND = 1,
        /// <summary>inclined cylinder</summary>
        TYPE_SCHRAEG = 2,
        /// <summary>sphere</summary>
        TYPE_KUGEL = 3,
        /// <summary>shape given by the characteristic table</summary>
        TYPE_FROMCHARACTERISTIC = 4
    }
}
