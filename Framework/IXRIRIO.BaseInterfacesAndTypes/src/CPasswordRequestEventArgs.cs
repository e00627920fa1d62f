using System;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// The password a connection asks for; null when the user declined to give one.
    /// </summary>
    public class CPasswordRequestEventArgs : EventArgs
    {
        public string password { get; set; }
    }
}
