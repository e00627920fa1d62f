using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// comment for auto-documentation: used for grouping only
/// @addtogroup grSIFDataCore
/// @{ 

namespace IXRIRIO.CalsaLor
{
    #region classes

    // ************************************************************ //
    /*                          CDataDescriptor                     */
    // ************************************************************ //
    /// <summary>
    /// Used to describe the received data object. Given by the parameter ID.
    /// </summary>
    public class CDataDescriptorBase
    {

        #region properties
        /// <summary>
        /// Fixed at construction; to change the type a new descriptor has to be created.
        /// </summary>
        public ReportDataType dataType { get; }
        /// <summary>
        /// Byte width of one element. A hex string uses twice as many characters, e.g. INT32 has
        /// size 4, which is 8 hex digits.
        /// </summary>
        public int size
        {
            get
            {
                switch (dataType)
                {
                    case ReportDataType.BYTE:
                        return 1;
                    case ReportDataType.WORD:
                    case ReportDataType.INT16:
                        return 2;
                    case ReportDataType.INT32:
                    case ReportDataType.DWORD:
                    case ReportDataType.FLOAT32:
                        return 4;
                    default:
                        // FLOAT32 falls through here too, since it is also listed under the 4-byte
                        // case above; any other enum value throws.
                        throw new NotImplementedException();
                }
            }
        }
        #endregion properties

        /// <summary>
        /// Datatype as specified in TROVIS protocol specification.
        /// </summary>
        public enum ReportDataType
        {
            /// <summary>
            /// Unsigned int, 8 bit (1 byte)
            /// </summary>
            BYTE,
            /// <summary>
            /// Unsigned int, 16 bit (2 byte)
            /// </summary>
            WORD,
            /// <summary>
            /// Signed int, 16 bit (2 byte)
            /// </summary>
            INT16,
            /// <summary>
            /// Unsigned int, 32 bit (4 byte)
            /// </summary>
            DWORD,
            /// <summary>
            /// Signed int, 32 bit (4 byte)
            /// </summary>
            INT32,
            /// <summary>
            /// 32 bit float
            /// </summary>
            FLOAT32
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_dataType">Datatype as specified in TROVIS protocol specification. </param>
        public CDataDescriptorBase(ReportDataType a_dataType)
        {
            this.dataType = a_dataType;
        }


        #region static convert methods

        /// <summary>
        /// Convert received string data to 8 bit unsigned int.
        /// </summary>
        /// <param name="a_strData">Data to be converted.</param>
        /// <returns></returns>
        static public byte extractDataToBYTE(string a_strData, bool a_bSwap)
        {

            // The swap flag is ignored because a single byte has nothing to swap.
            return Convert.ToByte(a_strData, 16);
        }


        /// <summary>
        /// Convert received string data to 16 bit signed int.
        /// </summary>
        /// <param name="a_strData">Data to be converted.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        static Int16 extractDataToINT16(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                // Expects exactly 4 hex digits: "3412" becomes "1234", i.e. low byte first on the
                // wire. Shorter input throws ArgumentOutOfRangeException.
                return Convert.ToInt16(a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            // Without swapping, values at or above 0x8000 come out negative, e.g. "FFFF" gives -1.
            return Convert.ToInt16(a_strData, 16);
        }


        /// <summary>
        /// Convert received string data to 16 bit unsigned int.
        /// </summary>
        /// <param name="a_strData">Data to be converted.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        static UInt16 extractDataToWORD(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                return Convert.ToUInt16(a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToUInt16(a_strData, 16);
        }


        /// <summary>
        /// Convert received string data to 32 bit signed int.
        /// </summary>
        /// <param name="a_strData">Data to be converted.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        static Int32 extractDataToINT32(string a_strData, bool a_bSwap)
        {

            if (a_bSwap)
            {
                // Reverses the four byte pairs: "78563412" is parsed as "12345678". The input must
                // have at least 8 hex digits.
                return Convert.ToInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToInt32(a_strData, 16);
        }


        /// <summary>
        /// Convert received string data to 32 bit unsigned int.
        /// </summary>
        /// <param name="a_strData">Data to be converted.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        static UInt32 extractDataToDWORD(string a_strData, bool a_bSwap)
        {

            if (a_bSwap)
            {
                return Convert.ToUInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
            }

            return Convert.ToUInt32(a_strData, 16);
        }

        /// <summary>
        /// Convert received string data to 32 bit IEEE-754 float.
        /// </summary>
        /// <param name="a_strData">Data to be converted.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        static float extractDataToFLOAT32(string a_strData, bool a_bSwap)
        {
            if (a_bSwap)
            {
                // Parses the bit pattern as UInt32 and reinterprets the same 4 bytes as a float in
                // the machine's byte order, so no numeric conversion takes place.
                return BitConverter.ToSingle(BitConverter.GetBytes(Convert.ToUInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16)), 0);

            }
            return BitConverter.ToSingle(BitConverter.GetBytes(Convert.ToUInt32(a_strData, 16)), 0);
        }


        /// <summary>
        /// Convert received string data into correct datatype, as defined by TROVIS 5576 interface specifications.
        /// </summary>
        /// <param name="a_strData">Received data from device, as hex string.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        public string extractData(string a_strData, bool a_bSwap = true)
        {

            // The swap defaults to true, so callers get little-endian decoding unless they pass
            // false.
            switch (dataType)
            {
                case ReportDataType.BYTE:
                    return extractDataToBYTE(a_strData, a_bSwap).ToString();

                case ReportDataType.WORD:
                    return extractDataToWORD(a_strData, a_bSwap).ToString();

                case ReportDataType.INT16:
                    return extractDataToINT16(a_strData, a_bSwap).ToString();

                case ReportDataType.INT32:
                    return extractDataToINT32(a_strData, a_bSwap).ToString();

                case ReportDataType.DWORD:
                    return extractDataToDWORD(a_strData, a_bSwap).ToString();

                case ReportDataType.FLOAT32:
                    // "r" round-trip formatting keeps every significant digit of the float, so
                    // parsing the string returns the same value.
                    return extractDataToFLOAT32(a_strData, a_bSwap).ToString("r");
            }

            // Not reachable for the current enum members; an unknown type gives an empty string
            // instead of an exception.
            return "";
        }


        /// <summary>
        /// Convert received string data into correct datatype, as defined by TROVIS 5576 interface specifications.
        /// </summary>
        /// <param name="a_strData">Received data from device, as hex string.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        public List<int> extractByteArrayToListOfInteger(string a_strData, bool a_bSwap)
        {

            List<int> lstInt = new List<int>();
            // Splits into chunks of size*2 hex digits, e.g. WORD with "34120100" gives 0x1234 and
            // 0x0001 when swapped. The length must be a multiple of the chunk, otherwise the last
            // Substring throws.
            int count = size * 2;
            int currentIndex = 0;
            while (currentIndex < a_strData.Length)
            {
                string value = a_strData.Substring(currentIndex, count);
                currentIndex += count;
                lstInt.Add(extractInteger(value, a_bSwap));
            }

            return lstInt;
        }


        /// <summary>
        /// Convert received string data to correct datatype, as defined by TROVIS 5576 interface specifications, only if data type is an integer (which is sufficient for Histograms).
        /// </summary>
        /// <param name="a_strData">Received data from device, as hex string.</param>
        /// <param name="a_bSwap">Shall bytes be swapped by extration process? Byte swapping was used by TROVIS 5576 to exchange lstb/hstb only.</param>
        /// <returns></returns>
        public int extractInteger(string a_strData, bool a_bSwap)
        {

            // FLOAT32 is not handled and ends in the InvalidOperationException below.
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
                    // The unchecked cast wraps DWORD values above int.MaxValue into negatives,
                    // e.g. 0xFFFFFFFF becomes -1.
                    return (int)extractDataToDWORD(a_strData, a_bSwap);
            }

            throw new InvalidOperationException();
        }
        #endregion
    };
    #endregion


    #region language handling

    /// <summary>
    /// Provides static access to the SIF language ressource manager.
    /// Also used by all contained documents like redcords, histograms and so on.
    /// </summary>
    public class CStaticLanguage
    {
        #region member

        /// <summary>
        /// Language ressource manager object
        /// </summary>
        static IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager m_rm;

        #endregion


        #region construction - initialization
        /// <summary>
        /// Static constructor.
        /// </summary>
        static CStaticLanguage()
        {
            // Runs once, on first access to the class, and loads the language file shared by all
            // users of rm.
            m_rm = new IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager("CalsaLor_Languages.xml");
        }

        #endregion


        #region properties

        /// <summary>
        /// Gets a reference to the language ressource manager.
        /// </summary>
        public static IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager rm
        {
            get
            {
                return m_rm;
            }
        }

        #endregion

    }
    #endregion


    // comment for auto-documentation: used for grouping only
    /// @} 

}
