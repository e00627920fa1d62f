namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Result of reading or writing one parameter.
    /// </summary>
    public enum RWParameterErrorEnum
    {
        OK = 0,
        ERROR_NOT_CONNECTED,
        ERROR_COMMUNICATION,
        ERROR_EXCEPTION,
        ERROR_BUSY,
        ERROR_UNKNOWN,
        ERROR_WRITE_PROTECTED,
        CANCELED_BY_USER
    }
}
