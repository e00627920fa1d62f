namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// The type of a value a screen module writes into a parameter file (CTroParameter.type):
    /// an empty slot (OUT) or a value it holds (INFO); values of the module database are 0.
    /// </summary>
    public enum TSifParameterType
    {
        PARAMETER = 0,
        OUT = 1,
        INFO = 2
    }
}
