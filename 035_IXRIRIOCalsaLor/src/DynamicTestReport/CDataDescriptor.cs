/*
 * Describes one value in a device report by its start parameter ID and binary type, and turns
 * hexadecimal text into numbers of that type. size gives the byte width per type, so one value
 * takes size * 2 hex characters. extractByteArrayToListOfInteger relies on this to cut a long hex
 * string into pieces and hands each piece to extractInteger. extractData returns a display string
 * instead. Both paths share the private parsers, which can reverse the byte order before parsing.
 * enabled starts true and is the only member settable after construction.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public class CDataDescriptor
    {

        public enum ReportDataType
            {
                BYTE,
                WORD,
                INT16,
                DWORD,
                INT32,
                FLOAT32
            }

        public ReportDataType dataType
        {
            get;
        }

        public int parameterStartID
        {
            get;
        }

        public bool enabled { get; set;}

        public int size
        {
            get
            {
                // An enum value outside the six named ones can only arrive by casting an int; it
                // throws NotImplementedException, and extractByteArrayToListOfInteger then fails
                // the same way.
                switch (dataType)
                {
                    case ReportDataType.BYTE:
                        return 1;
                    case ReportDataType.WORD:
                        return 2;
                    case ReportDataType.INT16:
                        return 2;
                    case ReportDataType.DWORD:
                        return 4;
                    case ReportDataType.INT32:
                        return 4;
                    case ReportDataType.FLOAT32:
                        return 4;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public CDataDescriptor(int a_nParameterID, ReportDataType a_dataType)
        {
                parameterStartID = a_nParameterID;
                dataType = a_dataType;
                enabled = true;
        }

        public static byte extractDataToBYTE(string a_strData, bool a_bSwap)
        {
            // Parses two hex characters, e.g. "FF" gives 255; a_bSwap has no effect for a single
            // byte.
            return Convert.ToByte(a_strData, 16);
        }

        private static short extractDataToINT16(string a_strData, bool a_bSwap)
        {
            // With swap the two bytes are exchanged and only the first four characters are read:
            // "3412" becomes "1234" = 4660. Base-16 parsing reads the text as two's complement, so
            // "FFFF" gives -1.
            if (a_bSwap)
            {
                return Convert.ToInt16(a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToInt16(a_strData, 16);
        }

        private static UInt16 extractDataToWORD(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                // Same byte exchange as INT16 but unsigned, so "FFFF" gives 65535.
                return Convert.ToUInt16(a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToUInt16(a_strData, 16);
        }

        private static int extractDataToINT32(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                // Reverses four byte pairs and reads only the first eight characters: "78563412"
                // becomes "12345678" = 305419896.
                return Convert.ToInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToInt32(a_strData, 16);
        }

        private static UInt32 extractDataToDWORD(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                return Convert.ToUInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToUInt32(a_strData, 16);
        }

        private static float extractDataToFLOAT32(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                // The hex text is parsed as a 32-bit pattern and its bytes are reinterpreted as an
                // IEEE single. GetBytes and ToSingle use the same machine byte order, so the bit
                // pattern survives: "0000803F" swapped becomes "3F800000", which is 1.0.
                return BitConverter.ToSingle(BitConverter.GetBytes(Convert.ToUInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16)), 0);
            }

            return BitConverter.ToSingle(BitConverter.GetBytes(Convert.ToUInt32(a_strData, 16)), 0);
        }

        /// <summary>
        /// a_bSwap defaults to true, so callers that omit it get reversed byte order.
        /// </summary>
        public string extractData(string a_strData, bool a_bSwap = true)
        {
            switch (dataType)
            {
                case ReportDataType.BYTE:
                    byte nTmp1 = extractDataToBYTE(a_strData, a_bSwap);
                    return nTmp1.ToString();

                case ReportDataType.WORD:
                    UInt16 nTmp2 = extractDataToWORD(a_strData, a_bSwap);
                    return nTmp2.ToString();

                case ReportDataType.INT16:
                    Int16 nTmp3 = extractDataToINT16(a_strData, a_bSwap);
                    return nTmp3.ToString();

                case ReportDataType.INT32:
                    Int32 nTmp4 = extractDataToINT32(a_strData, a_bSwap);
                    return nTmp4.ToString();

                case ReportDataType.DWORD:
                    UInt32 nTmp5 = extractDataToDWORD(a_strData, a_bSwap);
                    return nTmp5.ToString();

                case ReportDataType.FLOAT32:
                    float nTmp6 = extractDataToFLOAT32(a_strData, a_bSwap);
                    // "r" formats the float so that parsing the text back gives the same value.
                    return nTmp6.ToString("r");

                default:
                    return "";
            }
        }


        public List<int> extractByteArrayToListOfInteger(string a_strData, bool a_bSwap)
        {
            List<int> l = new List<int>();
            // handle input data
            int incByte = this.size * 2;
            int offset = 0;
            // Each step consumes size * 2 characters. An empty string yields an empty list, and a
            // length that is not a multiple of the step makes the last Substring throw
            // ArgumentOutOfRangeException. Example: WORD with swap turns "34127856" into [4660,
            // 22136].
            while (offset < a_strData.Length)
            {
                string strTmpData = a_strData.Substring(offset, incByte);
                offset += incByte;
                l.Add(extractInteger(strTmpData, a_bSwap));
            }
            return l;
        }

        public int extractInteger(string a_strData, bool a_bSwap)
        {
            // Widens each integer type to int; FLOAT32 falls to the default branch and throws
            // InvalidOperationException.
            switch (dataType)
            {
                case ReportDataType.BYTE:
                    return extractDataToBYTE(a_strData, a_bSwap);

                case ReportDataType.WORD:
                    return extractDataToWORD(a_strData, a_bSwap);

                case ReportDataType.INT16:
                    return extractDataToINT16(a_strData, a_bSwap);

                case ReportDataType.INT32:
                    return extractDataToINT32(a_strData, a_bSwap);

                case ReportDataType.DWORD:
                    // DWORD values above int.MaxValue wrap to negative under the default unchecked
                    // context, e.g. "FFFFFFFF" unswapped becomes -1.
                    return (int)extractDataToDWORD(a_strData, a_bSwap);

                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
