/*
 * Resistance signal whose type codes come from TInputSignalOhm; a new one starts as Pt100 with the
 * base 0..100 limits. An explicit conversion builds one from a CSignalUniversal: it translates the
 * type code by name and copies minimum and maximum unchanged.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6493_TV4
{
#region Concrete Products
    public class CSignalOhm : CSignal
    {
        #region Constructor
        public CSignalOhm() : base()
        {
            type = (int)TInputSignalOhm.INPUT_SIGNAL_PT100;
        }
        #endregion
        #region Types
        // Definition of signal types for Prand_A1 (PR1), Prand_E1 (PR2)
        public enum TInputSignalOhm
        {
            /// <summary>
            /// Numbered 0 to 4, while the same kinds are 4 to 8 in CSignalUniversal.TInputSignal,
            /// so type codes are translated case by case rather than copied.
            /// </summary>
            INPUT_SIGNAL_PT100,        // Pt100
            INPUT_SIGNAL_PT1000,       // Pt1000
            INPUT_SIGNAL_Ni100,        // Ni100
            INPUT_SIGNAL_Ni1000,       // Ni1000
            INPUT_SIGNAL_0_1000_Ohm    // 0 - 1 Kohm Potenciometro
        };
        #endregion
        #region Methods
        static public explicit operator CSignalOhm(CSignalUniversal a_signal)
        {
            CSignalOhm signalOhm = new CSignalOhm();
            // Example: a universal Ni1000 (7) becomes Ohm Ni1000 (3), with its limits kept.
            switch (a_signal.type)
            {
                case (int)CSignalUniversal.TInputSignal.INPUT_SIGNAL_PT100:
                    signalOhm.type = (int)TInputSignalOhm.INPUT_SIGNAL_PT100;
                    break;

                case (int)CSignalUniversal.TInputSignal.INPUT_SIGNAL_PT1000:
                    signalOhm.type = (int)TInputSignalOhm.INPUT_SIGNAL_PT1000;
                    break;

                case (int)CSignalUniversal.TInputSignal.INPUT_SIGNAL_Ni100:
                    signalOhm.type = (int)TInputSignalOhm.INPUT_SIGNAL_Ni100;
                    break;

                case (int)CSignalUniversal.TInputSignal.INPUT_SIGNAL_Ni1000:
                    signalOhm.type = (int)TInputSignalOhm.INPUT_SIGNAL_Ni1000;
                    break;

                case (int)CSignalUniversal.TInputSignal.INPUT_SIGNAL_0_1000_Ohm:
                    signalOhm.type = (int)TInputSignalOhm.INPUT_SIGNAL_0_1000_Ohm;
                    break;

                // Any type with no resistance match, such as a 4..20 mA code, falls back to Pt100
                // instead of throwing, unlike the opposite conversion in CSignalUniversal.
                default:
                    signalOhm.type = (int)TInputSignalOhm.INPUT_SIGNAL_PT100;
                    break;
            }
            signalOhm.minimum = a_signal.minimum;
            signalOhm.maximum = a_signal.maximum;

            return signalOhm;
        }
        #endregion
    }
#endregion
}
