using System;
using System.Globalization;
using System.Text;

namespace IXRIRIO.SdcWPFGUI.SdcMemoryPenGUI
{
    /// <summary>
    /// An item of the memory pen: "s|l&lt;address&gt;;&lt;type&gt;[:&lt;length&gt;]" (s: the small
    /// EEPROM, l: the large one). Types: 1 byte, 2 signed 16 bit, 3 signed 32 bit, 10 unsigned 16
    /// bit, 11 unsigned 32 bit (little endian), 15 text and 16 bytes (as hex digits) of the given
    /// length. Example: "l8;11" is the unsigned 32 bit value at byte 8 of the large EEPROM.
    /// </summary>
    internal class CMemoryPenItem
    {
        public bool large { get; private set; }
        public int address { get; private set; }
        public int type { get; private set; }
        public int size { get; private set; }

        /// <summary>
        /// The item of a command; null when the text is none.
        /// </summary>
        public static CMemoryPenItem parse(string a_strCommand)
        {
            string strCommand = a_strCommand == null ? "" : a_strCommand.Trim();
            int nType = strCommand.IndexOf(';');
            if (nType < 2 || (strCommand[0] != 's' && strCommand[0] != 'l'))
            {
                return null;
            }
            int nLength = strCommand.IndexOf(':', nType);
            int address, type, length = 0;
            if (!int.TryParse(strCommand.Substring(1, nType - 1), NumberStyles.None, CultureInfo.InvariantCulture, out address)
                || !int.TryParse(nLength < 0 ? strCommand.Substring(nType + 1) : strCommand.Substring(nType + 1, nLength - nType - 1), NumberStyles.None, CultureInfo.InvariantCulture, out type)
                || (nLength >= 0 && !int.TryParse(strCommand.Substring(nLength + 1), NumberStyles.None, CultureInfo.InvariantCulture, out length)))
            {
                return null;
            }
            int size;
            switch (type)
            {
                case 1: size = 1; break;
                case 2: case 10: size = 2; break;
                case 3: case 11: size = 4; break;
                case 15: case 16: size = length; break;
                default: return null;
            }
            return new CMemoryPenItem() { large = strCommand[0] == 'l', address = address, type = type, size = size };
        }

        /// <summary>
        /// The value of the item held from a_nOffset on.
        /// </summary>
        public string decode(byte[] a_data, int a_nOffset)
        {
            switch (type)
            {
                case 1: return a_data[a_nOffset].ToString(CultureInfo.InvariantCulture);
                case 2: return BitConverter.ToInt16(a_data, a_nOffset).ToString(CultureInfo.InvariantCulture);
                case 3: return BitConverter.ToInt32(a_data, a_nOffset).ToString(CultureInfo.InvariantCulture);
                case 10: return BitConverter.ToUInt16(a_data, a_nOffset).ToString(CultureInfo.InvariantCulture);
                case 11: return BitConverter.ToUInt32(a_data, a_nOffset).ToString(CultureInfo.InvariantCulture);
                case 15: return Encoding.ASCII.GetString(a_data, a_nOffset, size).Trim('\0');
                default: return Convert.ToHexString(a_data, a_nOffset, size);
            }
        }

        /// <summary>
        /// The bytes of a value; a text is cut to the length or filled up with 0, so are the hex
        /// digits of bytes.
        /// </summary>
        public byte[] encode(string a_strValue)
        {
            switch (type)
            {
                case 1: return new byte[] { byte.Parse(a_strValue, CultureInfo.InvariantCulture) };
                case 2: return BitConverter.GetBytes(short.Parse(a_strValue, CultureInfo.InvariantCulture));
                case 3: return BitConverter.GetBytes(int.Parse(a_strValue, CultureInfo.InvariantCulture));
                case 10: return BitConverter.GetBytes(ushort.Parse(a_strValue, CultureInfo.InvariantCulture));
                case 11: return BitConverter.GetBytes(uint.Parse(a_strValue, CultureInfo.InvariantCulture));
                case 15:
                    byte[] text = new byte[size];
                    byte[] chars = Encoding.ASCII.GetBytes(a_strValue);
                    Array.Copy(chars, text, Math.Min(chars.Length, size));
                    return text;
                default: return Convert.FromHexString(a_strValue.PadRight(size * 2, '0').Substring(0, size * 2));
            }
        }
    }
}
