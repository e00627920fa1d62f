/*
 * Packs a byte image into a hex string behind an 18-byte header, and unpacks it again.
 * GetCompressedStringForAbbild compresses the image, puts five device header fields and a
 * timestamp in front of it, and hex-encodes the result. GetAbbildFromCompressedString hex-decodes
 * the string, drops the first 18 bytes without reading them, and decompresses the rest.
 */
using System;

namespace IXRIRIO.GalvaVio
{
    public class AppDatenaustausch
    {
    
        public class CompleteAbbildHeader
        {
            public ushort type;
            public ushort fwVersion;
            public ushort hwVersion;
            public ushort serialLo;
            public ushort serialHi;
        }
        
        public static string GetCompressedStringForAbbild(byte[] Abbild, CompleteAbbildHeader HeaderData)
        {
            // Despite its name, this variable holds the compressed image. The buffer adds 10 bytes
            // for the five ushort fields and 8 for the timestamp.
            byte[] abbildUncomp = _55xx.ByteArrayUtils.Compress(Abbild);
            byte[] abbildWithHeader = new byte[abbildUncomp.Length + 8 + 10];

            long iCompletionTime = DateTime.Now.Ticks;

            //Header schon mal zusammenbasteln.
            abbildWithHeader[1] = (byte)(HeaderData.type);
            // Each ushort is stored high byte first: a type of 0x1234 puts 0x12 in byte 0 and 0x34
            // in byte 1.
            abbildWithHeader[0] = (byte)((HeaderData.type) >> 8);

            abbildWithHeader[3] = (byte)(HeaderData.fwVersion);
            abbildWithHeader[2] = (byte)((HeaderData.fwVersion) >> 8);

            abbildWithHeader[5] = (byte)(HeaderData.hwVersion);
            abbildWithHeader[4] = (byte)((HeaderData.hwVersion) >> 8);

            abbildWithHeader[7] = (byte)(HeaderData.serialLo);
            abbildWithHeader[6] = (byte)((HeaderData.serialLo) >> 8);

            abbildWithHeader[9] = (byte)(HeaderData.serialHi);
            abbildWithHeader[8] = (byte)((HeaderData.serialHi) >> 8);

            //iCompletionTime
            for (int cnt = 0; cnt < 8; cnt++)
            {
                // The timestamp goes the other way, low byte first, into bytes 10 to 17.
                abbildWithHeader[10 + cnt] = (byte)(iCompletionTime >> (8 * cnt));
            }

            //Abbilddaten dranhängen
            Buffer.BlockCopy(abbildUncomp, 0, abbildWithHeader, 18, abbildUncomp.Length);

            return _55xx.ByteArrayUtils.ToHexString(abbildWithHeader);
        }   
        
    
        public static byte[] GetAbbildFromCompressedString(string ValueOfCompleteAbbild)
        {
            byte[] comprimed = _55xx.ByteArrayUtils.FromHexString(ValueOfCompleteAbbild);
            // A string that decodes to fewer than 18 bytes gives a negative length, and the array
            // allocation then throws.
            int abbildLength = comprimed.Length - 18;
            byte[] abbildWithoutHeader = new byte[abbildLength];
            Buffer.BlockCopy(comprimed, 18, abbildWithoutHeader, 0, abbildLength);
            return _55xx.ByteArrayUtils.Decompress(abbildWithoutHeader);
        }
      
    }
}
