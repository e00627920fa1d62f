/*
 * Numbers the six Intel HEX record types 0 to 5, as in the format's type field.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    internal enum IntelRecordType : int
    {
        DATA = 0,
        END_OF_FILE = 1,
        EXT_SEGMENT_ADDR = 2,
        START_SEGMENT_ADDR = 3,
        EXT_LINEAR_ADDR = 4,
        START_LINEAR_ADDR = 5
    }
}
