namespace IXRIRIO.EmulatorIOCommunication
{
    /// <summary>
    /// One input or output of the device emulator, as it described it in its IO list.
    /// </summary>
    public interface IIOInfo
    {
        /// <summary>
        /// The name of the IO; an input and an output of one signal share it.
        /// </summary>
        string name { get; }

        string unit { get; }

        /// <summary>
        /// True for an input of the emulator (written by this side), false for an output (read).
        /// </summary>
        bool isInput { get; }

        double min { get; }

        double max { get; }

        int decimalPlaces { get; }

        /// <summary>
        /// The value of the last exchange; for an input, the value sent with the next exchange
        /// that names it.
        /// </summary>
        double Value { get; set; }
    }
}
