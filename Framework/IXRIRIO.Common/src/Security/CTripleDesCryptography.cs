using System;

namespace IXRIRIO.Common.Security
{
    /// <summary>
    /// The encryption of stored credentials. Its key is not available here, so it refuses, like the
    /// encryption of the firmware libraries (see CStreamExtensions).
    /// </summary>
    public static class CTripleDesCryptography
    {
        public static string decryptString(string a_strEncrypted)
        {
            throw new NotSupportedException("No key for the credentials encryption is available.");
        }
    }
}
