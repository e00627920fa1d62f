using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Handler for a change of a parameter value; the sender is the parameter.
    /// </summary>
    public delegate void TParameterValueChangedDelegate(IBaseParameter a_sender, EventArgs a_args);
}
