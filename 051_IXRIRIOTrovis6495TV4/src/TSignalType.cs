/*
 * Integer codes for input signal types. RangeInputUnit casts item 0 to this enum, which places
 * current, voltage, interface and potentiometer inputs apart from PT100 and PT1000.
 */
namespace IXRIRIO.Trovis6495_TV4 {
    internal enum TSignalType : int {
        SIGNAL_TYPE_NONE = 0,
        SIGNAL_TYPE_4_20_mA = 1,
        SIGNAL_TYPE_0_20_mA = 2,
        SIGNAL_TYPE_0_10_V = 3,
        SIGNAL_TYPE_2_10_V = 4,
        SIGNAL_TYPE_VIA_INTERFACE = 5,
        SIGNAL_TYPE_PT100 = 6,
        SIGNAL_TYPE_PT1000 = 7,
        SIGNAL_TYPE_POTENTIOMETER_100 = 8,
        SIGNAL_TYPE_POTENTIOMETER_200 = 9,
        SIGNAL_TYPE_POTENTIOMETER_500 = 10,
        SIGNAL_TYPE_POTENTIOMETER_1000 = 11,
    }
}
