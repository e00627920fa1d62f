namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// Results of the native communication interface; connecting to the device returns one of
    /// these, 0 meaning connected.
    /// </summary>
    public class CCommInterface
    {
        public enum E_CommInterfaceErrors
        {
            ciNoError = 0,
            ciWrongKeyCodeTyp = 1
        }
    }
}
