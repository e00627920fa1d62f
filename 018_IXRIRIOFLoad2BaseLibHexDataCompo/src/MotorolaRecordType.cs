/*
 * Numbers eight S-record kinds 0 to 7 in order, so the values differ from the S digits; for
 * example, S5_COUNT is 4.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    internal enum MotorolaRecordType : int
    {
        S0_INFO = 0,
        S1_DATA_2BYTE_ADDR = 1,
        S2_DATA_3BYTE_ADDR = 2,
        S3_DATA_4BYTE_ADDR = 3,
        S5_COUNT = 4,
        S7_END_4BYTE_ADDR = 5,
        S8_END_3BYTE_ADDR = 6,
        S9_END_2BYTE_ADDR = 7,
    }
}
