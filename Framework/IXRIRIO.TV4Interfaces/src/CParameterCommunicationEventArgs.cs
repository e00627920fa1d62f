using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The parameters the program is about to read or write; a handler removes those it serves
    /// itself, and the program leaves them out.
    /// </summary>
    public class CParameterCommunicationEventArgs : EventArgs
    {
        public CParameterCommunicationEventArgs(IList<IBaseParameter> a_parameters)
        {
            communicationParameters = a_parameters;
        }

        public IList<IBaseParameter> communicationParameters { get; }
    }
}
