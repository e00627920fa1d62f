/*
 * Byte-array helpers for reading integers at an offset, gzip compression and decompression, and
 * conversion to and from hex text; AppDatenaustausch uses them to build and parse its packed
 * strings.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace _55xx
{

    public static class ByteArrayUtils
    {
        private static Int32 BUFFER_SIZE = 64 * 1024;

        /// <summary>
        /// BitConverter uses the machine's byte order, little-endian on common platforms, whereas
        /// getUshort reads high byte first.
        /// </summary>
        public static Int64 getLong(byte[] data, Int32 pos)
        {
            return BitConverter.ToInt64(data, pos);
        }

        /// <summary>
        /// Big-endian: bytes 0x12 and 0x34 at pos give 0x1234.
        /// </summary>
        public static UInt16 getUshort(byte[] data, Int32 pos)
        {
            return (UInt16)((data[pos] << 8) + data[pos + 1]);
        }

        public static byte[] Compress(byte[] inputData)
        {
            using (MemoryStream output = new MemoryStream())
            {
                // Disposing the buffered gzip stream flushes it and writes the gzip footer before
                // ToArray. ToArray still works after output has been closed along with the gzip
                // stream.
                using (var gz = new BufferedStream(new GZipStream(output, CompressionMode.Compress), BUFFER_SIZE))
                {
                    gz.Write(inputData, 0, inputData.Length);
                }
                return output.ToArray();
            }
        }
        public static byte[] Decompress(byte[] inputData)
        {
            using (MemoryStream input = new MemoryStream(inputData))
            {
                using (MemoryStream output = new MemoryStream())
                {
                    using (var gz = new BufferedStream(new GZipStream(input, CompressionMode.Decompress), BUFFER_SIZE))
                        gz.CopyTo(output);
                    return output.ToArray();
                }
            }
        }
        /// <summary>
        /// Produces uppercase text with two digits per byte and no separators: {0x0A, 0xFF} gives
        /// "0AFF".
        /// </summary>
        public static string ToHexString(byte[] inputData)
        {
            return BitConverter.ToString(inputData).Replace("-", string.Empty);
        }

        public static byte[] FromHexString(string hexString)
        {
            // An odd length throws here. Any pair that is not hex throws FormatException from
            // Convert.ToByte, and hex letters are accepted in either case.
            if (hexString.Length % 2 != 0) { throw new FormatException("Invalid hex string"); }

            Int32 outputLength = hexString.Length / 2;
            byte[] result = new byte[outputLength];

            for (var i = 0; i < outputLength; i++)
            {
                result[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return result;

        }
    }
}
