/*
 * Current and voltage signal whose type codes 0 to 3 line up with the first four universal input
 * types. It defaults to 4..20 mA with the base 0..100 limits, and it can be built explicitly from
 * a CSignalUniversal.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6493_TV4
{
#region Concrete Products
    public class CSignalVmA : CSignal
    {
        #region Constructor
        public CSignalVmA() : base()
        {
            type = (int)TInputSignalVmA.INPUT_SIGNAL_4_20mA;
        }
        #endregion
        #region Types
        // Definition of signal types for Prand_A1 (PR1), Prand_E1 (PR2)
        public enum TInputSignalVmA
        {
            INPUT_SIGNAL_0_20mA,                   // 0 - 20mA
            INPUT_SIGNAL_4_20mA,                   // 4 - 20mA
            INPUT_SIGNAL_0_10V,                    // 0 - 10V
            INPUT_SIGNAL_2_10V,                    // 2 - 10V
        };
        #endregion
        #region Methods
        static public explicit operator CSignalVmA(CSignalUniversal a_signal)
        {
            CSignalVmA signalVmA = new CSignalVmA();
            // Codes up to 3 are kept; a resistance code falls back to 4..20 mA. Example: universal
            // Pt100 (4) becomes 1, and minimum and maximum are still copied.
            if (a_signal.type <= (int)TInputSignalVmA.INPUT_SIGNAL_2_10V)
            {
                signalVmA.type = a_signal.type;
            }
            else
            {
                signalVmA.type = (int)TInputSignalVmA.INPUT_SIGNAL_4_20mA;
            }
            signalVmA.minimum = a_signal.minimum;
            signalVmA.maximum = a_signal.maximum;

            return signalVmA;
        }
        #endregion
    }
#endregion
}
