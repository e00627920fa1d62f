/*
 * Numeric type codes with explicit, non-consecutive values grouped by kind, so a new member needs
 * an unused number; TypeUnknown uses -1, outside the positive range.
 */
using System;
using System.Resources;

namespace IXRIRIO.SdcMemoryModuleKT
{
    public enum DataType
    {
        ByteNoOffset = 0,
        Byte = 1,

        Int16Intel = 2,
        Int16IntelElement = 17,
        Int16IntelMDBReg = 6,
        Int16IntelMDBSollIst = 7,

        ByteTemp = 3,
        ByteRoomRef = 4,

        ErrMsgCodeFrom2Reg = 5,

        DayOfYear = 10,

        Text=15,
        ByteArray = 16,

        ArrayOf12Bytes = 18,
        CoilByte = 19,
        BitsInByte = 20,
        ByteWMZ1ModeOrTariff = 21,
        Int16IntelMDBRegArray = 22,
        ByteWMZAllBits = 23,

        TypeUnknown = -1,
    }
}
