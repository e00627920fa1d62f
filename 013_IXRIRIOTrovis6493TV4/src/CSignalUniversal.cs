/*
 * Universal signal that can hold any input type code from TInputSignal. It has conversions in from
 * the current/voltage and the resistance signal classes, and static helpers that sort an input
 * type into its group. CStaticControler.isResetRequested uses these helpers to compare an old and
 * a new type group by group. Each conversion copies minimum and maximum unchanged and only
 * translates the type code.
 */
using System;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6493_TV4
{
    #region Concrete Products
    public class CSignalUniversal : CSignal
    {
        /// <summary>
        /// The type is copied as is because CSignalVmA's codes 0 to 3 match the first four
        /// TInputSignal values; for example, 2..10 V is 3 in both.
        /// </summary>
        public static explicit operator CSignalUniversal(CSignalVmA a_signal)
        {
            CSignalUniversal signal = new CSignalUniversal();
            signal.type = a_signal.type;
            signal.minimum = a_signal.minimum;
            signal.maximum = a_signal.maximum;


            return signal;
        }

        public static explicit operator CSignalUniversal(CSignalOhm a_signal)
        {
            CSignalUniversal signal = new CSignalUniversal();
            // Each Ohm code 0 to 4 maps to TInputSignal 4 to 8; for example, Pt1000 (1) becomes 5.
            switch ((CSignalOhm.TInputSignalOhm)a_signal.type)
            {
                case CSignalOhm.TInputSignalOhm.INPUT_SIGNAL_PT100:
                    signal.type = (int)TInputSignal.INPUT_SIGNAL_PT100;
                    break;

                case CSignalOhm.TInputSignalOhm.INPUT_SIGNAL_PT1000:
                    signal.type = (int)TInputSignal.INPUT_SIGNAL_PT1000;
                    break;

                case CSignalOhm.TInputSignalOhm.INPUT_SIGNAL_Ni100:
                    signal.type = (int)TInputSignal.INPUT_SIGNAL_Ni100;
                    break;

                case CSignalOhm.TInputSignalOhm.INPUT_SIGNAL_Ni1000:
                    signal.type = (int)TInputSignal.INPUT_SIGNAL_Ni1000;
                    break;

                case CSignalOhm.TInputSignalOhm.INPUT_SIGNAL_0_1000_Ohm:
                    signal.type = (int)TInputSignal.INPUT_SIGNAL_0_1000_Ohm;
                    break;

                // A type code outside the five Ohm values throws NotSupportedException, so no
                // universal signal is returned.
                default:
                    throw new NotSupportedException("Conversion not supported!");
            }
            signal.minimum = a_signal.minimum;
            signal.maximum = a_signal.maximum;

            return signal;
        }

        #region Types
        // Definition of signal types for Prand_A1 (PR1), Prand_E1 (PR2)
        public enum TInputSignal
        {
            /// <summary>
            /// Codes 0 to 3 are current and voltage inputs and 4 to 8 are resistance inputs;
            /// CSignal.type stores them as plain int.
            /// </summary>
            INPUT_SIGNAL_0_20mA,                   // 0 - 20mA
            INPUT_SIGNAL_4_20mA,                   // 4 - 20mA
            INPUT_SIGNAL_0_10V,                    // 0 - 10V
            INPUT_SIGNAL_2_10V,                    // 2 - 10V
            INPUT_SIGNAL_PT100,                    // Pt100
            INPUT_SIGNAL_PT1000,                   // Pt1000
            INPUT_SIGNAL_Ni100,                    // Ni100
            INPUT_SIGNAL_Ni1000,                   // Ni1000
            INPUT_SIGNAL_0_1000_Ohm                // 0 - 1 Kohm Potenciometro
        };

        // Output signal types in the same numbering: the four current and voltage types, then
        // none; a type below OUTPUT_SIGNAL_NONE is one that CSignalVmA can carry.
        public enum TOutputSignal
        {
            OUTPUT_SIGNAL_0_20mA,                  // 0 - 20mA
            OUTPUT_SIGNAL_4_20mA,                  // 4 - 20mA
            OUTPUT_SIGNAL_0_10V,                   // 0 - 10V
            OUTPUT_SIGNAL_2_10V,                   // 2 - 10V
            OUTPUT_SIGNAL_NONE                     // none
        };

        // Sensor signal kinds in the same numbering: from SENSOR_SIGNAL_TYPE_Ohm on the types
        // are resistances, which CSignalOhm can carry.
        public enum TSensorSignal
        {
            SENSOR_SIGNAL_TYPE_mA_V = TInputSignal.INPUT_SIGNAL_0_20mA,  // current and voltage
            SENSOR_SIGNAL_TYPE_Ohm = TInputSignal.INPUT_SIGNAL_PT100     // resistance
        };
        #endregion

        #region Methods
        /// <summary>
        /// True only for codes 0 to 3; resistance types and any value outside the enum give false.
        /// </summary>
        public static bool isCurrentVoltage(TInputSignal a_inputSignal)
        {
            switch (a_inputSignal)
            {
                case TInputSignal.INPUT_SIGNAL_0_20mA:
                case TInputSignal.INPUT_SIGNAL_4_20mA:
                case TInputSignal.INPUT_SIGNAL_0_10V:
                case TInputSignal.INPUT_SIGNAL_2_10V:
                    return true;

                case TInputSignal.INPUT_SIGNAL_PT100:
                case TInputSignal.INPUT_SIGNAL_PT1000:
                case TInputSignal.INPUT_SIGNAL_Ni100:
                case TInputSignal.INPUT_SIGNAL_Ni1000:
                case TInputSignal.INPUT_SIGNAL_0_1000_Ohm:
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for Pt100 and Pt1000; every other value, including one outside the enum, gives
        /// false.
        /// </summary>
        public static bool isPt(TInputSignal a_inputSignal)
        {
            switch (a_inputSignal)
            {
                case TInputSignal.INPUT_SIGNAL_PT100:
                case TInputSignal.INPUT_SIGNAL_PT1000:
                    return true;

                case TInputSignal.INPUT_SIGNAL_0_20mA:
                case TInputSignal.INPUT_SIGNAL_4_20mA:
                case TInputSignal.INPUT_SIGNAL_0_10V:
                case TInputSignal.INPUT_SIGNAL_2_10V:
                case TInputSignal.INPUT_SIGNAL_Ni100:
                case TInputSignal.INPUT_SIGNAL_Ni1000:
                case TInputSignal.INPUT_SIGNAL_0_1000_Ohm:
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for Ni100 and Ni1000; every other value gives false.
        /// </summary>
        public static bool isNi(TInputSignal a_inputSignal)
        {
            switch (a_inputSignal)
            {
                case TInputSignal.INPUT_SIGNAL_Ni100:
                case TInputSignal.INPUT_SIGNAL_Ni1000:
                    return true;

                case TInputSignal.INPUT_SIGNAL_0_20mA:
                case TInputSignal.INPUT_SIGNAL_4_20mA:
                case TInputSignal.INPUT_SIGNAL_0_10V:
                case TInputSignal.INPUT_SIGNAL_2_10V:
                case TInputSignal.INPUT_SIGNAL_PT100:
                case TInputSignal.INPUT_SIGNAL_PT1000:
                case TInputSignal.INPUT_SIGNAL_0_1000_Ohm:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Counts Pt and Ni sensors only: the 0..1000 Ohm potentiometer is not included, and
        /// isResetRequested treats it as a group of its own.
        /// </summary>
        public static bool isOhm(TInputSignal a_inputSignal)
        {
            return (isPt(a_inputSignal) || isNi(a_inputSignal));
        }

        /// <summary>
        /// True only for the 0..1000 Ohm potentiometer, code 8.
        /// </summary>
        public static bool isPotentiometer(TInputSignal a_inputSignal)
        {
            switch (a_inputSignal)
            {
                case TInputSignal.INPUT_SIGNAL_0_1000_Ohm:
                    return true;

                default:
                    return false;

            }
        }
        #endregion
    }
    #endregion
}
