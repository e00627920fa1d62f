using System;
using System.Collections.Generic;
using System.IO;

namespace _55xx
{
    /// <summary>
    /// Small byte helpers for reading numbers, gzip and hex conversion.
    /// </summary>
    public static class ByteArrayUtils
    {
        /// <summary>
        /// Creates a new long out of the next 8 bytes of a byte array. 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pos">First Byte's position of long in buffer</param>
        /// <returns></returns>
        public static Int64 getLong(byte[] data, int pos)
        {
            // BitConverter uses the machine's byte order, which on usual Windows hardware is
            // little-endian, unlike getUshort.
            return BitConverter.ToInt64(data, pos);
        }

        /// <summary>
        /// Creates a new unsigned short from next 2 bytes.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pos">First Byte's position of long in buffer</param>
        /// <returns></returns>
        public static ushort getUshort(byte[] data, int pos)
        {
            // Reads big-endian: bytes 0x12, 0x34 give 0x1234 = 4660.
            return (ushort)((data[pos] << 8) + data[pos + 1]);
        }

        /// <summary>
        /// Compresses a byte array
        /// </summary>
        /// <param name="inputData">Byte array to compress</param>
        /// <returns>Byte array compressed with GZip</returns>
        public static byte[] Compress(byte[] inputData)
        {
            using (var outMem = new MemoryStream())
            {
                // Disposing the buffered stream flushes it and closes the GZip stream, which
                // writes the gzip trailer; outMem must be read only after this block.
                using (var bufStream = new System.IO.BufferedStream(new System.IO.Compression.GZipStream(outMem, System.IO.Compression.CompressionMode.Compress), BUFFER_SIZE))
                {
                    bufStream.Write(inputData, 0, inputData.Length);
                }
                // ToArray still works after the MemoryStream is closed by the inner dispose.
                return outMem.ToArray();
            }
        }

        /// <summary>
        /// Decompresses a GZip compressed byte array
        /// </summary>
        /// <param name="inputData">GZip compressed data</param>
        /// <returns>Decompressed data</returns>
        public static byte[] Decompress(byte[] inputData)
        {
            using (var inMemory = new MemoryStream(inputData))
            {
                using (var outMemory = new MemoryStream())
                {
                    using (var bufStream = new System.IO.BufferedStream(new System.IO.Compression.GZipStream(inMemory, System.IO.Compression.CompressionMode.Decompress), BUFFER_SIZE))
                    {
                        bufStream.CopyTo(outMemory);
                    }
                    return outMemory.ToArray();
                }
            }
        }

        /// <summary>
        /// Converts a byte array to a hex-string
        /// </summary>
        /// <param name="inputData">Byte array</param>
        /// <returns>Converted hex-string</returns>
        public static string ToHexString(byte[] inputData)
        {
            // Gives uppercase hex with no separators, e.g. {0x0A, 0xFF} gives "0AFF".
            return BitConverter.ToString(inputData).Replace("-", string.Empty);
        }

        /// <summary>
        /// Converts a hex-string to its corresponding byte array
        /// </summary>
        /// <param name="hexString">Hex coded string</param>
        /// <returns>Converted byte array</returns>
        public static byte[] FromHexString(string hexString)
        {
            // Two characters per byte, so odd lengths are rejected; a null string throws here.
            if (hexString.Length % 2 != 0)
            {
                throw new FormatException("Invalid hex string");
            }

            int arrLength = hexString.Length / 2;
            byte[] retVal = new byte[arrLength];
            for (int i = 0; i < arrLength; i++)
            {
                // Non-hex characters throw a FormatException from Convert.ToByte.
                retVal[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return retVal;
        }

        private static int BUFFER_SIZE = 65536;
    }
}
