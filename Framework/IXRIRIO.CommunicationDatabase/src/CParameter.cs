using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// A device parameter of the communication database. The type names the wire format:
    /// "VOID", "BYTE", "CHAR", "[MOTOROLA|INTEL] WORD|INT2|DWORD|INT4|FLOAT", "ASCII STRING [n]"
    /// (without n it takes the rest of the data) and "DUMMY n" (n unused bytes). MOTOROLA is big
    /// endian, INTEL little endian; without a prefix MOTOROLA is used.
    /// </summary>
    public class CParameter<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        private enum TKind { VOID, UNSIGNED, SIGNED, FLOAT, STRING, DUMMY, BYTES }

        private string m_strID;
        private string m_strType;
        private string m_strNameD;
        private string m_strParameterValue;
        private string m_strConstValue;
        private bool m_bIsGenerated;
        private bool m_bBigEndian = true;
        private TKind m_kind;
        private int m_nSize;
        private List<CStruct<R, W>> m_structs = new List<CStruct<R, W>>();

        public CParameter(string a_strID, string a_strType)
        {
            // The ID has to be set before parseType, whose error message names it.
            m_strID = a_strID;
            m_strType = a_strType;
            // parseType gets the trimmed upper case text, so "intel word" parses like "INTEL
            // WORD"; type still returns the text as given.
            parseType(a_strType.Trim().ToUpperInvariant());
        }

        private void parseType(string a_strType)
        {
            string[] parts = a_strType.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int nIndex = 0;
            // A lone "MOTOROLA" or "INTEL" is not a prefix; it is then read as the kind and fails
            // as unknown.
            if (parts.Length > 1 && (parts[0] == "MOTOROLA" || parts[0] == "INTEL"))
            {
                m_bBigEndian = parts[0] == "MOTOROLA";
                nIndex = 1;
            }
            // An empty type gives an empty kind, which throws FormatException below.
            string strKind = parts.Length > nIndex ? parts[nIndex] : "";
            switch (strKind)
            {
                case "VOID": m_kind = TKind.VOID; m_nSize = 0; break;
                case "BYTE":
                    if (parts.Length > nIndex + 1 && parts[nIndex + 1] == "ARRAY")
                    {
                        // "BYTE ARRAY n": n bytes as they come, shown as hex text (without n: any number)
                        m_kind = TKind.BYTES;
                        // A length that is no number makes int.Parse throw FormatException;
                        // without one the size is -1.
                        m_nSize = parts.Length > nIndex + 2 ? int.Parse(parts[nIndex + 2], CultureInfo.InvariantCulture) : -1;
                        break;
                    }
                    m_kind = TKind.UNSIGNED; m_nSize = 1; break;
                case "CHAR": m_kind = TKind.SIGNED; m_nSize = 1; break;
                case "WORD": m_kind = TKind.UNSIGNED; m_nSize = 2; break;
                case "INT2": m_kind = TKind.SIGNED; m_nSize = 2; break;
                case "DWORD": m_kind = TKind.UNSIGNED; m_nSize = 4; break;
                case "INT4": m_kind = TKind.SIGNED; m_nSize = 4; break;
                case "FLOAT": m_kind = TKind.FLOAT; m_nSize = 4; break;
                case "ASCII":
                    m_kind = TKind.STRING;
                    // "ASCII STRING" without a length is variable sized
                    m_nSize = parts.Length > nIndex + 2 ? int.Parse(parts[nIndex + 2], CultureInfo.InvariantCulture) : -1;
                    break;
                case "DUMMY":
                    m_kind = TKind.DUMMY;
                    // "DUMMY" without a count takes one byte.
                    m_nSize = parts.Length > nIndex + 1 ? int.Parse(parts[nIndex + 1], CultureInfo.InvariantCulture) : 1;
                    break;
                default:
                    throw new FormatException("Unknown parameter type '" + a_strType + "' of parameter " + m_strID);
            }
        }

        public string id { get { return m_strID; } }
        public string type { get { return m_strType; } }

        public string nameD
        {
            get { return m_strNameD; }
            set { m_strNameD = value; }
        }

        public string parameterValue
        {
            get { return m_strParameterValue; }
            set { m_strParameterValue = value; }
        }

        /// <summary>
        /// The value that is always written for this parameter; null when it is no constant.
        /// </summary>
        public string constValue
        {
            get { return m_strConstValue; }
            set { m_strConstValue = value; }
        }

        public bool isGenerated
        {
            get { return m_bIsGenerated; }
            set { m_bIsGenerated = value; }
        }

        public bool isDummyValue { get { return m_kind == TKind.DUMMY; } }
        public bool isConstParameter { get { return m_strConstValue != null; } }

        /// <summary>
        /// Size in bytes, -1 for a variable sized string.
        /// </summary>
        public int size { get { return m_nSize; } }

        public List<CStruct<R, W>> structs
        {
            get { return m_structs; }
            set { m_structs = value; }
        }

        /// <summary>
        /// Sets parameterValue from the wire bytes. Returns false when the bytes don't fit the type.
        /// </summary>
        internal bool setValueFromBytes(byte[] a_nData, int a_nOffset, int a_nCount)
        {
            // A fixed size needs exactly that many bytes: a WORD given 3 bytes returns false and
            // keeps the old value. Size -1 takes any count.
            if (m_nSize >= 0 && a_nCount != m_nSize)
            {
                return false;
            }
            switch (m_kind)
            {
                case TKind.VOID:
                    m_strParameterValue = "";
                    return true;
                // Dummies keep parameterValue as it is.
                case TKind.DUMMY:
                    return true;
                case TKind.STRING:
                    // Drops the zero padding of a fixed string: "AB\0\0" reads as "AB".
                    m_strParameterValue = Encoding.ASCII.GetString(a_nData, a_nOffset, a_nCount).TrimEnd('\0');
                    return true;
                case TKind.BYTES:
                    // Two upper case hex digits per byte: 1A 02 gives "1A02".
                    m_strParameterValue = Convert.ToHexString(a_nData, a_nOffset, a_nCount);
                    return true;
            }
            // Only the numeric kinds get here, so m_nSize is 1, 2 or 4.
            byte[] nValue = new byte[m_nSize];
            Array.Copy(a_nData, a_nOffset, nValue, 0, m_nSize);
            // Turns wire order into machine order for BitConverter: MOTOROLA WORD 01 02 on a
            // little endian machine becomes 02 01 and reads as 258.
            if (m_bBigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(nValue);
            }
            switch (m_kind)
            {
                case TKind.FLOAT:
                    m_strParameterValue = BitConverter.ToSingle(nValue, 0).ToString(CultureInfo.InvariantCulture);
                    break;
                case TKind.SIGNED:
                    // The sbyte cast keeps the sign: CHAR 0xFF reads as -1, BYTE 0xFF as 255.
                    m_strParameterValue = (m_nSize == 1 ? (long)(sbyte)nValue[0] : m_nSize == 2 ? BitConverter.ToInt16(nValue, 0) : (long)BitConverter.ToInt32(nValue, 0)).ToString(CultureInfo.InvariantCulture);
                    break;
                default:
                    m_strParameterValue = (m_nSize == 1 ? nValue[0] : m_nSize == 2 ? BitConverter.ToUInt16(nValue, 0) : (ulong)BitConverter.ToUInt32(nValue, 0)).ToString(CultureInfo.InvariantCulture);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The wire bytes of the value to write: the constant if there is one, zeros for dummies.
        /// </summary>
        internal byte[] getBytesFromValue()
        {
            // A constant wins over parameterValue.
            string strValue = m_strConstValue ?? m_strParameterValue;
            switch (m_kind)
            {
                case TKind.VOID:
                    return new byte[0];
                case TKind.DUMMY:
                    return new byte[m_nSize];
                case TKind.STRING:
                    // No value writes an empty string, so a fixed string is then all zeros.
                    byte[] nText = Encoding.ASCII.GetBytes(strValue ?? "");
                    if (m_nSize < 0)
                    {
                        return nText;
                    }
                    byte[] nFixed = new byte[m_nSize];
                    // A fixed string is cut or zero padded: "ABC" in 2 bytes is "AB", in 5 bytes
                    // "ABC\0\0".
                    Array.Copy(nText, nFixed, Math.Min(nText.Length, m_nSize));
                    return nFixed;
            }
            if (strValue == null)
            {
                throw new InvalidOperationException("Parameter " + m_strID + " has no value to write.");
            }
            if (m_kind == TKind.BYTES)
            {
                // The byte count follows the hex text ("1A02" gives two bytes). Odd length or
                // non-hex text throws FormatException.
                return Convert.FromHexString(strValue);
            }
            byte[] nValue;
            if (m_kind == TKind.FLOAT)
            {
                nValue = BitConverter.GetBytes(float.Parse(strValue, CultureInfo.InvariantCulture));
            }
            else
            {
                // Only the low m_nSize bytes are kept: 300 as BYTE is written as 0x2C, -1 as WORD
                // as FF FF.
                long nNumber = long.Parse(strValue, CultureInfo.InvariantCulture);
                byte[] nAll = BitConverter.GetBytes(nNumber);
                nValue = new byte[m_nSize];
                // The low bytes are at the start of GetBytes on a little endian machine and at its
                // end on a big endian one.
                Array.Copy(nAll, BitConverter.IsLittleEndian ? 0 : 8 - m_nSize, nValue, 0, m_nSize);
            }
            // Same swap as on reading, from machine order into wire order.
            if (m_bBigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(nValue);
            }
            return nValue;
        }

        public override string ToString()
        {
            // Shows the value that was read, not the constant.
            return m_strID + "=" + m_strParameterValue;
        }
    }
}
