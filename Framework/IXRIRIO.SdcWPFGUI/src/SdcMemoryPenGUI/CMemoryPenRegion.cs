using System;
using System.Globalization;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Security;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.SdcWPFGUI.SdcMemoryPenGUI
{
    /// <summary>
    /// A region of the memory pen protected by a CRC-16: "s|l&lt;crc&gt;=&lt;start&gt;:&lt;end&gt;",
    /// the bytes start to end (both included) and their CRC stored at crc (2 bytes, little
    /// endian). Example: "l14=0:13" is the 14 bytes of the logging header with their CRC at 14 and
    /// 15.
    /// </summary>
    internal class CMemoryPenRegion
    {
        public bool large { get; private set; }
        public int crcAddress { get; private set; }
        public int start { get; private set; }
        public int end { get; private set; }

        public int length
        {
            get { return end - start + 1; }
        }

        public static CMemoryPenRegion parse(string a_strToken)
        {
            string strToken = a_strToken.Trim();
            int nRange = strToken.IndexOf('=');
            int nEnd = strToken.IndexOf(':', nRange + 1);
            if (nRange < 2 || nEnd < 0 || (strToken[0] != 's' && strToken[0] != 'l'))
            {
                throw new FormatException("No CRC region: " + a_strToken);
            }
            return new CMemoryPenRegion()
            {
                large = strToken[0] == 'l',
                crcAddress = int.Parse(strToken.Substring(1, nRange - 1), CultureInfo.InvariantCulture),
                start = int.Parse(strToken.Substring(nRange + 1, nEnd - nRange - 1), CultureInfo.InvariantCulture),
                end = int.Parse(strToken.Substring(nEnd + 1), CultureInfo.InvariantCulture)
            };
        }

        public bool contains(CMemoryPenItem a_item)
        {
            return a_item.large == large && a_item.address >= start && a_item.address + a_item.size - 1 <= end;
        }

        /// <summary>
        /// The bytes of the region; throws when they cannot be read or their CRC does not match.
        /// </summary>
        public byte[] read(IMemModCommunication a_memory, CBaseLanguageResourceManager a_rm)
        {
            byte[] data = a_memory.read(start, length, large, null);
            byte[] crc = data == null ? null : a_memory.read(crcAddress, 2, large, null);
            if (crc == null)
            {
                throw new InvalidOperationException(a_rm.getString("strBlockNotRead"));
            }
            if (CCrc16.calculateCrc(data) != BitConverter.ToUInt16(crc, 0))
            {
                throw new InvalidOperationException(a_rm.getString("strCRCError"));
            }
            return data;
        }

        /// <summary>
        /// Writes the bytes of the region and their CRC.
        /// </summary>
        public void write(IMemModCommunication a_memory, byte[] a_data)
        {
            a_memory.write(start, a_data, large, null);
            a_memory.write(crcAddress, BitConverter.GetBytes(CCrc16.calculateCrc(a_data)), large, null);
        }
    }
}
