/*
 * Holds one block of register words with a parallel byte array, its start and end range, read and
 * write request flags, and a millisecond time stamp.
 */
using IXRIRIO.PureBaseTools;
using System;

namespace IXRIRIO.FENTELOR
{
    public class C55xxBlock
    {
        public ushort[] data;
        public  byte[] modified;
        public int nStart;
        public int nEnd;
        public bool bReadNow;
        public bool bWriteNow;
        public Int64 timeStamp;

        public C55xxBlock()
        {
            bReadNow = false;
            bWriteNow = false;
            // Starts 5000 ms before now, so a new block already counts as five seconds old.
            timeStamp = CPerformanceCounter.getAbsoluteMS() -5000;
            data = new ushort[0];
            modified = new byte[0];

        }

    }
}
