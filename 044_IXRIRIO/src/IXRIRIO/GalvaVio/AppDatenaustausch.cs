/*
 * Packs a byte image into a hex string and unpacks it again. GetCompressedStringForAbbild
 * compresses the image and puts an 18-byte header in front of it. GetAbbildFromCompressedString
 * drops those 18 bytes and decompresses the rest, so both methods must agree on that header
 * length. The header values are never read back here.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXRIRIO.GalvaVio
{
    /// <summary>
    /// Classes for communicating between MibeTor and Trovis-View4
    /// </summary>
    

    public class AppDatenaustausch
    {
        /// <summary>
        /// Five 16-bit header fields, each written high byte first into the first 10 bytes of the
        /// packed header.
        /// </summary>
        public class CompleteAbbildHeader
        {
            public UInt16 type;
            public UInt16 fwVersion;
            public UInt16 hwVersion;
            public UInt16 serialLo;
            public UInt16 serialHi;
        }

        public static byte[] GetAbbildFromCompressedString(string ValueOfCompleteAbbild)
        {
            byte[] tmpabbild = _55xx.ByteArrayUtils.FromHexString (ValueOfCompleteAbbild);

            // Skips the header without checking it, so the decoded data must hold at least 18
            // bytes.
            int l = tmpabbild.Length - 18;
            byte[] AbbildZusammengefasst = new byte[l];
            Buffer.BlockCopy (tmpabbild, 18, AbbildZusammengefasst, 0, l);
            
            return _55xx.ByteArrayUtils.Decompress (AbbildZusammengefasst);
        }

        public static string GetCompressedStringForAbbild (byte [] Abbild, CompleteAbbildHeader HeaderData)
        {
            byte[] AbbildKomprimiert = _55xx.ByteArrayUtils.Compress (Abbild);

            byte[] HexZeichenkette = new byte[AbbildKomprimiert.Length + 18];
            long systicks = System.DateTime.Now.Ticks;

            // The high byte goes first: a type of 0x1234 gives byte 0 = 0x12 and byte 1 = 0x34.
            HexZeichenkette[1] = (byte)HeaderData.type;
            HexZeichenkette[0] = (byte)(HeaderData.type >> 8);
            HexZeichenkette[3] = (byte)HeaderData.fwVersion;
            HexZeichenkette[2] = (byte)(HeaderData.fwVersion >> 8);
            HexZeichenkette[5] = (byte)HeaderData.hwVersion;
            HexZeichenkette[4] = (byte)(HeaderData.hwVersion >> 8);
            HexZeichenkette[7] = (byte)HeaderData.serialLo;
            HexZeichenkette[6] = (byte)(HeaderData.serialLo >> 8);
            HexZeichenkette[9] = (byte)HeaderData.serialHi;
            HexZeichenkette[8] = (byte)(HeaderData.serialHi >> 8);
            // Bytes 10 to 17 hold the current tick count, low byte first; the shift is by 8*i
            // because multiplication binds tighter than >>.
            for (int i = 0; i < 8; i++)
            {
                HexZeichenkette[10 + i] = (byte)(systicks >> 8 * i);
            }

            System.Buffer.BlockCopy (AbbildKomprimiert, 0, HexZeichenkette, 18, AbbildKomprimiert.Length);

            return _55xx.ByteArrayUtils.ToHexString(HexZeichenkette);
        }
    }
}
