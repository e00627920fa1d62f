namespace IXRIRIO.EmulatorIOCommunication
{
    /// <summary>
    /// An IO of the device emulator, filled from its IO list.
    /// </summary>
    internal class CIOInfo : IIOInfo
    {
        /// <summary>
        /// Values are stored as given; Value is not clamped to min..max and min is not checked
        /// against max.
        /// </summary>
        public CIOInfo(string a_strName, string a_strUnit, bool a_bIsInput, double a_dMin, double a_dMax, int a_nDecimalPlaces, double a_dValue)
        {
            name = a_strName;
            unit = a_strUnit;
            isInput = a_bIsInput;
            min = a_dMin;
            max = a_dMax;
            decimalPlaces = a_nDecimalPlaces;
            Value = a_dValue;
        }

        public string name { get; private set; }

        public string unit { get; private set; }

        public bool isInput { get; private set; }

        public double min { get; private set; }

        public double max { get; private set; }

        public int decimalPlaces { get; private set; }

        /// <summary>
        /// The only member that can change after construction; name, unit, direction, range and
        /// decimal places stay fixed.
        /// </summary>
        public double Value { get; set; }
    }
}
