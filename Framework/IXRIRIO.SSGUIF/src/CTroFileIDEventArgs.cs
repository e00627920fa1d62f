using System;

namespace IXRIRIO.SSGUIF
{
    /// <summary>
    /// The id under which a parameter is written to or read from a parameter file; a handler may
    /// change it.
    /// </summary>
    public class CTroFileIDEventArgs : EventArgs
    {
        public CTroFileIDEventArgs(int a_nId)
        {
            id = a_nId;
        }

        public int id { get; set; }
    }
}
