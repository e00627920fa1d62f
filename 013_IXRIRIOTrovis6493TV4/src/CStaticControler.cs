/*
 * Keeps one shared set of input settings for the device: the current universal input signal, the
 * assignment choice and six limit values. getInstance creates the object on first use and returns
 * that same object afterwards, so CRange and any other caller see the same state. The limit values
 * can be changed only through resetLimitsInput. isResetRequested compares a new input type's group
 * with the stored one's.
 */
namespace IXRIRIO.Trovis6493_TV4
{
    class CStaticControler
    {
        #region Fields
            /// <summary>
            /// Filled by getInstance on its first call and never replaced afterwards.
            /// </summary>
            private static CStaticControler m_instance = null;
            /// <summary>
            /// The six limit fields stay 0 until resetLimitsInput runs, since nothing else writes
            /// them.
            /// </summary>
            private double m_nValueWINT_MIN;
            private double m_nValueWINT_MAX;

            private double m_nValueWIN1;
            private double m_nValueWIN2;

            private double m_nValueWRAN_MIN;
            private double m_nValueWRAN_MAX;
        #endregion
        #region Constructor
            private CStaticControler()
            {
                // Starts as a universal signal with type 0 (0..20 mA) and limits 0..100 from the
                // CSignal constructor.
                inputSignal = new CSignalUniversal();
            }
        #endregion
        #region Properties
            /// <summary>
            /// Instance of the StaticControler if not created then create it
            /// </summary>
            /// <returns></returns>
            public static CStaticControler getInstance()
            {
                if (m_instance == null)
                {
                    m_instance = new CStaticControler();
                }
                return m_instance;
            }
            public CSignalUniversal inputSignal { get; set; }
            public AssignementXWE assignementXWE { get; set; }
            public double ValueWINT_MIN
            {
                get { return m_nValueWINT_MIN; }
            }
            public double ValueWINT_MAX
            {
                get { return m_nValueWINT_MAX; }
            }
            public double ValueWIN1
            {
                get { return m_nValueWIN1; }
            }
            public double ValueWIN2
            {
                get { return m_nValueWIN2; }
            }

            public double ValueWRAN_MIN
            {
                get { return m_nValueWRAN_MIN; }
            }

            public double ValueWRAN_MAX
            {
                get { return m_nValueWRAN_MAX; }
            }
#endregion
        #region Methods
            /// <summary>
            /// Sorts the stored and the new type into groups: current/voltage, Pt, Ni and
            /// potentiometer. It returns true for a change between current/voltage and Pt or Ni,
            /// between Pt and Ni, or between Pt or Ni and the potentiometer. A change within one
            /// group, or between current/voltage and the potentiometer, returns false. Example:
            /// stored Pt100 (4) and new Ni1000 (7) pass the first two tests without a match, then
            /// match the Pt-to-Ni test.
            /// </summary>
            public bool isResetRequested(CSignalUniversal.TInputSignal a_NewInputSignal)
            {
                if (!CSignalUniversal.isOhm((CSignalUniversal.TInputSignal)inputSignal.type) &&
                     CSignalUniversal.isOhm(a_NewInputSignal))
                {
                    return true;
                }
                else if (CSignalUniversal.isOhm((CSignalUniversal.TInputSignal)inputSignal.type) &&
                        !CSignalUniversal.isOhm(a_NewInputSignal))
                {
                    return true;
                }
                else if (CSignalUniversal.isPt((CSignalUniversal.TInputSignal)inputSignal.type) &&
                        CSignalUniversal.isNi(a_NewInputSignal))
                {
                    return true;
                }
                else if (CSignalUniversal.isNi((CSignalUniversal.TInputSignal)inputSignal.type) &&
                        CSignalUniversal.isPt(a_NewInputSignal))
                {
                    return true;
                }
                else if (CSignalUniversal.isOhm((CSignalUniversal.TInputSignal)inputSignal.type) &&
                         CSignalUniversal.isPotentiometer(a_NewInputSignal))
                {
                    return true;
                }
                else if (CSignalUniversal.isPotentiometer((CSignalUniversal.TInputSignal)inputSignal.type) &&
                         CSignalUniversal.isOhm(a_NewInputSignal))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// The limits come from the stored inputSignal at the time of the call: WINT takes its
            /// minimum and maximum, WIN1 and WIN2 go to 0, and WRAN to 0..100.
            /// </summary>
            public void resetLimitsInput(CSignalUniversal.TInputSignal a_InputSignal)
            {
            // Default INPUT 0_100
                m_nValueWINT_MIN = inputSignal.minimum;
                m_nValueWINT_MAX = inputSignal.maximum;
                m_nValueWIN1 = 0;
                m_nValueWIN2 = 0;
                m_nValueWRAN_MIN = 0;
                m_nValueWRAN_MAX = 100;
            }

            /// <summary>
            /// SM_IN1_IN2 covers both inputs, while SM_IN1 or SM_IN2 covers only the matching one;
            /// for example, SM_IN2 with AIID_AI1 gives false. SM_NONE and unknown values give
            /// false.
            /// </summary>
            public bool isSignalMonitoring(AnalogInputID a_SignalID, SignalMonitoring a_SignalMonitoring)
            {
                switch(a_SignalMonitoring)
                {
                    case SignalMonitoring.SM_NONE:
                        return false;

                    case SignalMonitoring.SM_IN1_IN2:
                        return true;
                    case SignalMonitoring.SM_IN1:
                        return (a_SignalID == AnalogInputID.AIID_AI1);
                    case SignalMonitoring.SM_IN2:
                        return (a_SignalID == AnalogInputID.AIID_AI2);
                    default:
                        return false;
                }
            }
#endregion
    }
}
