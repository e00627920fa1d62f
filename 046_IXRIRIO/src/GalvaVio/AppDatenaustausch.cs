/*
 * Packs a byte image into a hex string behind an 18-byte header, and unpacks it again, using
 * ByteArrayUtils for gzip and hex conversion. The writer puts five big-endian header words and the
 * local time's tick count in front of the gzip data. The reader skips those 18 bytes without
 * reading them and returns only the decompressed image.
 */
using _55xx;
using System;

namespace IXRIRIO.GalvaVio
{
    public class AppDatenaustausch
    {
        /// <summary>
        /// Each field fills two header bytes, high byte first, in the order the fields are
        /// declared.
        /// </summary>
        public class CompleteAbbildHeader
        {
            public ushort type;
            public ushort fwVersion;
            public ushort hwVersion;
            public ushort serialLo;
            public ushort serialHi;
        }




        public static byte[] GetAbbildFromCompressedString(string ValueOfCompleteAbbild)
        {
            byte[] temp = ByteArrayUtils.FromHexString(ValueOfCompleteAbbild);
            // Hex input shorter than 36 characters makes this count negative, and the array
            // allocation on the next line then throws.
            int iByteCount = temp.Length - 18;
            byte[] CompressedAbbild = new byte[iByteCount];

            Buffer.BlockCopy(temp, 18, CompressedAbbild, 0, iByteCount);
            // Data after the header that is not valid gzip makes the decompression throw.
            return ByteArrayUtils.Decompress(CompressedAbbild);
        }

        public static string GetCompressedStringForAbbild(byte[] Abbild, CompleteAbbildHeader HeaderData)
        {
            byte[] CompressedAbbild = ByteArrayUtils.Compress(Abbild);
            byte[] FinalByteArray = new byte[CompressedAbbild.Length + 18];

            long lTimeAsLong = System.DateTime.Now.Ticks;

            // Big-endian: a type of 0x0102 puts 0x01 at index 0 and 0x02 at index 1.
            FinalByteArray[1] = (byte)(HeaderData.type);
            FinalByteArray[0] = (byte)(HeaderData.type >> 8);

            FinalByteArray[3] = (byte)(HeaderData.fwVersion);
            FinalByteArray[2] = (byte)(HeaderData.fwVersion >> 8);

            FinalByteArray[5] = (byte)(HeaderData.hwVersion);
            FinalByteArray[4] = (byte)(HeaderData.hwVersion >> 8);

            FinalByteArray[7] = (byte)(HeaderData.serialLo);
            FinalByteArray[6] = (byte)(HeaderData.serialLo >> 8);

            FinalByteArray[9] = (byte)(HeaderData.serialHi);
            FinalByteArray[8] = (byte)(HeaderData.serialHi >> 8);

            // Unlike the header words, the ticks go in low byte first, filling indices 10 to 17.
            for (int i = 0; i < 8; i++)
            {
                FinalByteArray[10 + i] = (byte)(lTimeAsLong >> (8 * i)); //Long Timestamp (byte)
            }


            Buffer.BlockCopy(CompressedAbbild, 0, FinalByteArray, 18, CompressedAbbild.Length);

            return ByteArrayUtils.ToHexString(FinalByteArray);
        }
    }
}
