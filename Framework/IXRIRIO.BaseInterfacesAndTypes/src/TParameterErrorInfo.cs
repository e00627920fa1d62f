namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Error state of a read or written parameter.
    /// </summary>
    public class TParameterErrorInfo
    {
        public RWParameterErrorEnum errorEnum { get; set; }
        public string errorText { get; set; }

        public bool hasError
        {
            get { return errorEnum != RWParameterErrorEnum.OK; }
        }
    }
}
