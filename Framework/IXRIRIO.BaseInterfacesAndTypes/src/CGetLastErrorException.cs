using System;

namespace IXRIRIO.CommunicationUtils
{
    /// <summary>
    /// A communication call failed with the error of the operating system's last call; the
    /// caller may try again.
    /// </summary>
    public class CGetLastErrorException : Exception
    {
        public CGetLastErrorException(string a_strMessage)
            : base(a_strMessage)
        {
        }
    }
}
