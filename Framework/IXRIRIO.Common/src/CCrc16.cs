namespace IXRIRIO.Common.Security
{
    /// <summary>
    /// CRC-16 as the device files use it (reflected polynomial 0xA001, start value 0xFFFF, no final
    /// XOR): the CRC over data followed by its own CRC (little-endian) is 0.
    /// </summary>
    public static class CCrc16
    {
        public static ushort calculateCrc(byte[] a_data)
        {
            ushort nCrc = 0xFFFF;
            foreach (byte nByte in a_data)
            {
                nCrc ^= nByte;
                for (int i = 0; i < 8; i++)
                {
                    nCrc = (nCrc & 1) != 0 ? (ushort)((nCrc >> 1) ^ 0xA001) : (ushort)(nCrc >> 1);
                }
            }
            return nCrc;
        }
    }
}
