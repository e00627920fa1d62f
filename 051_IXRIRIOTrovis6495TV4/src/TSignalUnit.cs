/*
 * Integer codes for measurement units, from none at 0 up to 20. Every member has an explicit
 * value, so its number does not depend on member order. Casting an int outside 0 to 20 still gives
 * an unnamed value, because C# does not check enum casts.
 */
namespace IXRIRIO.Trovis6495_TV4 {
    internal enum TSignalUnit : int {
        SIGNAL_UNIT_NONE = 0,
        SIGNAL_UNIT_C = 1,
        SIGNAL_UNIT_F = 2,
        SIGNAL_UNIT_K = 3,
        SIGNAL_UNIT_bar = 4,
        SIGNAL_UNIT_mbar = 5,
        SIGNAL_UNIT_psi = 6,
        SIGNAL_UNIT_kPa = 7,
        SIGNAL_UNIT_m3_h = 8,
        SIGNAL_UNIT_l_h = 9,
        SIGNAL_UNIT_ft3_h = 10,
        SIGNAL_UNIT_kg_h = 11,
        SIGNAL_UNIT_t_h = 12,
        SIGNAL_UNIT_lb_h = 13,
        SIGNAL_UNIT_percent = 14,
        SIGNAL_UNIT_mFS = 15,
        SIGNAL_UNIT_mmFS = 16,
        SIGNAL_UNIT_inH2O = 17,
        SIGNAL_UNIT_percentRF = 18,
        SIGNAL_UNIT_kg_m3 = 19,
        SIGNAL_UNIT_pH = 20,
    }
}
