using System;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// A read or write parameter that tells when the communication library has processed it
    /// (when the library stamps its result time).
    /// </summary>
    public class CNotifyReadWriteParameter : CReadWriteParameter
    {
        public event EventHandler parameterProcessedEvent;

        public new TParameterErrorInfo error
        {
            get { return base.error; }
            set { errorEnum = value.errorEnum; errorText = value.errorText; }
        }

        protected override void onProcessed()
        {
            parameterProcessedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
