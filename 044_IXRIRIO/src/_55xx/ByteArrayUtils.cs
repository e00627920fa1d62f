using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;

namespace _55xx
{
    public static class ByteArrayUtils
    {
        //gets an 8 byte value from a byte array at a specified position
        public static long getLong(byte[] data, int pos)
        {
            // Uses the machine's byte order, unlike getUshort. data must hold 8 bytes from pos.
            return BitConverter.ToInt64(data, pos);
        }
        //gets a 2 byte value from a byte array at a specified position
        public static UInt16 getUshort(byte[] data, int pos)
        {
            
            // Big-endian: the bytes 0x12, 0x34 give 0x1234. pos + 1 must be inside the array.
            return (UInt16)((data[pos + 0] << 8) + data[pos + 1]);
        }

        //compress data array using gzip algorithm
        private static int BUFFER_SIZE = 64 * 1024; 
        public static byte[] Compress(byte[] inputData)
        {
            using (var compressIntoMs = new MemoryStream())
            {
                // The inner using must close the gzip stream before ToArray. Closing flushes the
                // final block and trailer, and without it the output is truncated.
                using (var bufferedGzipStream = new BufferedStream(new GZipStream(compressIntoMs, CompressionMode.Compress), BUFFER_SIZE))
                {
                    bufferedGzipStream.Write(inputData, 0, inputData.Length);
                }
                // MemoryStream.ToArray still works after the gzip stream has closed it.
                return compressIntoMs.ToArray();
            }
        }
        //decompress data array using gzip algorithm
        public static byte[] Decompress(byte[] inputData)
        {
            using (var compressedMs = new MemoryStream(inputData))
            {
                using (var decompressedMs = new MemoryStream())
                {
                    // Input must be a complete gzip stream. Corrupt or truncated data throws while
                    // copying.
                    using (var bufferedGzipStream = new BufferedStream(new GZipStream(compressedMs, CompressionMode.Decompress), BUFFER_SIZE))
                        bufferedGzipStream.CopyTo(decompressedMs);

                    return decompressedMs.ToArray();
                }
            }
        }
        //converts byte array to a hex string representation - data delimiter is "-" (no delimiter in our case)
        public static string ToHexString(byte[] inputData)
        {
            // Uppercase with no separators: {0x0A, 0xFF} gives "0AFF". An empty array gives an
            // empty string.
            return BitConverter.ToString(inputData).Replace("-", string.Empty);
        }
        //converts hexString into byte array
        public static byte[] FromHexString(string hexString)
        {
            // Each byte takes exactly two characters, so an odd length is rejected up front.
            if (hexString.Length % 2 != 0)
                throw new FormatException("Invalid hex string");
            int numChars = hexString.Length / 2;
            byte[] data = new byte[numChars];
            for (int i = 0; i < numChars; i++)
            {
                // Accepts either case, so "0aff" and "0AFF" give the same bytes. A non-hex pair
                // throws FormatException.
                data[i] = System.Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return data;
        }
    }
}
