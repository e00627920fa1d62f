namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Error state of a read or written parameter.
    /// </summary>
    public class TParameterErrorInfo
    {
        public RWParameterErrorEnum errorEnum { get; set; }
        public string errorText { get; set; }

        /// <summary>A new error state without an error.</summary>
        public static TParameterErrorInfo NO_ERROR
        {
            get { return new TParameterErrorInfo(); }
        }

        /// <summary>A new error state of an action the user cancelled.</summary>
        public static TParameterErrorInfo CANCELED
        {
            get { return new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.CANCELED_BY_USER }; }
        }

        public bool hasError
        {
            get { return errorEnum != RWParameterErrorEnum.OK; }
        }
    }
}
