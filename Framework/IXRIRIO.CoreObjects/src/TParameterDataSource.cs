namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Where the current value of a parameter came from. The combi values mark a value loaded
    /// from a file that another source has confirmed or changed since.
    /// </summary>
    public enum TParameterDataSource
    {
        constant,
        file,
        combiFile,
        device,
        userAction,
        mempen,
        io,
        combiFileAndDevice,
        combiFileAndMempen,
        combiFileAndIO,
        combiFileAndHand,
        /// <summary>Computed by the program from other values.</summary>
        calculatedValue
    }
}
