/*
 * Holds the data of a measured medium: densities, pressures, a display unit, an input mode and a
 * gas correction flag. ExtractData and UpdateData move this state to and from a flat ITreeItem
 * list, using the same fixed slot order and a shared offset that subclasses continue after the
 * base block. In manual input mode (INPUT_VORGABE), SetDataInput derives the pressure differences
 * DPa and DPe through GetDP and then the reference end value. Set_rho_FL, Set_rho_GN, Set_rho_GB
 * and Set_rho_GL solve those same relations backwards for a density. In calculated mode
 * (INPUT_BERECHN) most of these steps leave the state untouched.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;


namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Each density setter reads densities set by an earlier one, so they depend on call order: FL
    /// (and GN for volume units) first, then GB, then GL.
    /// </summary>
    class CMedium
    {
        #region CONSTANTS

        private const int NUM_UNITS = 6;

        /// <summary>
        /// 14 is the position of the gas correction entry counted from the start of the block
        /// ExtractData reads: name is 0, limit 1, FL 2 and so on up to gas correction at 14.
        /// </summary>
        public const int MEDIUM_GASCORRECTION_OFFSET = 14;
        public const int MEDIUM_GASCORRECTION_INACTIVE = 0;
        public const int MEDIUM_GASCORRECTION_ACTIVE = 1;

        #endregion CONSTANTS CONST

        #region DATA

        /// <summary>
        /// Unit labels indexed by the integer value of TMediumUnit. GetUnitString and TranslateUnit
        /// index this six-entry table directly, so only values 0 to 5 can be looked up without an
        /// index exception.
        /// </summary>
        private static readonly string[] _gszUnit = {
		    "%",
		    "kg",
		    "m³",
		    "L",
            "ft³",
            "lbs"
        };

        #endregion DATA

        #region DATA

        /// <summary>
        /// The reference end value in the current unit. SetReferenceValueEnd writes it; Set_rho_FL
        /// and Set_rho_GN solve it back into a density.
        /// </summary>
        private double m_rReferenceValueEnd;
        private int m_nLimitOperatingInPercent;
        private double m_rMCN;
        private double m_rSCN;
        private double m_rUCW;
        private double m_rDP0;
        private double m_rDP100;
        /// <summary>
        /// A value of 1 means pressure is added (see isPressureAdded). UpdateData forces it to 1
        /// whenever m_rPressure exceeds 1.
        /// </summary>
        private int m_nAddPressure;
        /// <summary>
        /// Input mode that selects manual (INPUT_VORGABE) or calculated (INPUT_BERECHN) handling.
        /// Most setters switch on it and throw for any other value.
        /// </summary>
        protected TMediumInput m_nChooseDataInput;
        /// <summary>
        /// Pressure differences at height 0 and at the reference height, as computed by GetDP in
        /// SetDataInput.
        /// </summary>
        protected double m_rDPa;
        protected double m_rDPe;
        protected double m_rSFactor;
        private double m_rRho_GN;
        private string m_strGasName;
        private TMediumUnit m_nUnit;
        /// <summary>
        /// Gas correction flag: MEDIUM_GASCORRECTION_INACTIVE (0) or MEDIUM_GASCORRECTION_ACTIVE
        /// (1).
        /// </summary>
        protected int m_nGasCorrection;
        private double m_rPressure;
        private double m_rRho_FL_mix;
        protected double m_rRho_FL;
        protected double m_rRho_GL;
        protected double m_rRho_GB;

        #endregion DATA

        #region CREATION & DELETION

        internal CMedium()
        {
        }

        #endregion CREATION & DELETION

        #region PROPERTIES

        internal double MCN
        {
            get { return m_rMCN; }
        }
        internal double SCN
        {
            get { return m_rSCN; }
        }
        internal double UCW
        {
            get { return m_rUCW; }
        }
        internal double DP0
        {
            get { return m_rDP0; }
        }
        internal double DP100
        {
            get { return m_rDP100; }
        }
        internal int limitOperatingInPercent
        {
            get { return m_nLimitOperatingInPercent; }
            set { m_nLimitOperatingInPercent = value; }
        }
        internal double RSFactor
        {
            get { return m_rSFactor; }
            set { m_rSFactor = value; }
        }
        public double RRho_GN
        {
            get { return m_rRho_GN; }
            set { m_rRho_GN = value; }
        }
        public string gasName
        {
            get { return m_strGasName; }
            set { m_strGasName = value; }
        }
        internal TMediumUnit NUnit
        {
            get { return m_nUnit; }
            set { m_nUnit = value; }
        }
        internal int NGasCorrection
        {
            get { return m_nGasCorrection; }
            set { m_nGasCorrection = value; }
        }
        internal double rPressure
        {
            get { return m_rPressure; }
            set { m_rPressure = value; }
        }
        internal double RRho_FL_mix
        {
            get { return m_rRho_FL_mix; }
            set { m_rRho_FL_mix = value; }
        }
        internal double RRho_FL
        {
            get { return m_rRho_FL; }
            set { m_rRho_FL = value; }
        }
        internal double RRho_GL
        {
            get { return m_rRho_GL; }
            set { m_rRho_GL = value; }
        }
        internal double RRho_GB
        {
            get { return m_rRho_GB; }
            set { m_rRho_GB = value; }
        }
        #endregion PROPERTIES

        #region METHODS

        #region UNIT

        internal TMediumUnit GetUnit()
        {
            return m_nUnit;
        }
        public string gasUnit
        {
            get { return GetUnitString(); }
        }

        /// <summary>
        /// Indexes _gszUnit by the unit's integer value, which must lie between 0 and 5.
        /// </summary>
        private string GetUnitString()
        {
            return _gszUnit[(int)m_nUnit];
        }

        /// <summary>
        /// Needs an exact string match with a table entry; for example "m³" gives index 2. An
        /// unmatched string leaves m_nUnit unchanged.
        /// </summary>
        private void SetUnit(string a_strUnit)
        {
            // look through all ranges
            for (int i = 0; i < _gszUnit.Length; ++i)
            {
                if (a_strUnit == _gszUnit[i])
                {
                    m_nUnit = (TMediumUnit)i;
                    return;
                }
            }
        }

        internal string TranslateUnit(TMediumUnit a_nUnit)
        {
            return _gszUnit[(int)a_nUnit];
        }

        /// <summary>
        /// Returns true only for m³ and ft³. L, kg, percent and lbs give false, and any other unit
        /// throws.
        /// </summary>
        private bool IsUnitVolume()
        {
            bool bRetVal = true;

            switch (m_nUnit)
            {
                case TMediumUnit.UNIT_Cubic_m:
                case TMediumUnit.UNIT_Cubic_ft:
                    {
                        bRetVal = true;
                    }
                    break;

                case TMediumUnit.UNIT_L:
                case TMediumUnit.UNIT_kg:
                case TMediumUnit.UNIT_percent:
                case TMediumUnit.UNIT_lbs:
                    {
                        bRetVal = false;
                    }
                    break;

                default:
                    {
                        throw (new Exception("Unknown gas unit"));
                    }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns a per-unit multiplier, with each base unit handled together with its per-minute
        /// variant. For example, kg with FL 1000 gives 1000, m³ with FL 1000 and GN 1.25 gives 800,
        /// and percent with a_vRef 50 gives 2. A zero GN or a_vRef returns 0 instead of throwing.
        /// </summary>
        internal double GetMF(double a_vRef)
        {
            double value = 0;

            switch (m_nUnit)
            {
                case TMediumUnit.UNIT_kg:
                case TMediumUnit.UNIT_kg_min:
                    {
                        value = m_rRho_FL;
                    }
                    break;
                case TMediumUnit.UNIT_Cubic_m:
                case TMediumUnit.UNIT_Cubic_m_min:
                    {
                        if (m_rRho_GN != 0)
                        {
                            value = m_rRho_FL / m_rRho_GN;
                        }
                    }
                    break;
                case TMediumUnit.UNIT_Cubic_ft:
                case TMediumUnit.UNIT_Cubic_ft_min:
                    {
                        if (m_rRho_GN != 0)
                        {
                            value = (m_rRho_FL / m_rRho_GN) * 35.314667;
                        }
                    }
                    break;
                case TMediumUnit.UNIT_lbs:
                case TMediumUnit.UNIT_lbs_min:
                    {
                        value = m_rRho_FL * 2.2046226;
                    }
                    break;
                case TMediumUnit.UNIT_percent:
                case TMediumUnit.UNIT_percent_min:
                    {
                        if (a_vRef != 0)
                        {
                            value = 100 / a_vRef;
                        }
                        break;
                    }
                case TMediumUnit.UNIT_L:
                case TMediumUnit.UNIT_L_min:
                    value = 1000;
                    break;
                default:
                    {
                        throw (new Exception("Unknown gas unit"));
                    }
            }

            return value;
        }

        /// <summary>
        /// Solves SetReferenceValueEnd backwards for GN on volume units. For example, m³ with FL
        /// 1000, a_vRef 2 and a reference end of 1600 gives 2000/1600 = 1.25. Other units, or a
        /// zero reference end, leave GN unchanged.
        /// </summary>
        private void Set_rho_GN(double a_vRef)
        {
            switch (m_nUnit)
            {
                case TMediumUnit.UNIT_Cubic_m:
                    {
                        if (m_rReferenceValueEnd != 0)
                        {
                            m_rRho_GN = (a_vRef * m_rRho_FL) / m_rReferenceValueEnd;
                        }
                    }
                    break;
                case TMediumUnit.UNIT_Cubic_ft:
                    {
                        if (m_rReferenceValueEnd != 0)
                        {
                            m_rRho_GN = ((a_vRef * m_rRho_FL) / m_rReferenceValueEnd) * 35.314667;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Solves SetReferenceValueEnd backwards for FL. For example, kg with a reference end of
        /// 2000 and a_vRef 2 gives 1000. The volume branches read m_rRho_GN, so GN must already be
        /// current. A zero a_vRef leaves FL unchanged.
        /// </summary>
        internal void Set_rho_FL(double a_vRef)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        switch (m_nUnit)
                        {
                            case TMediumUnit.UNIT_kg:
                                {
                                    if (a_vRef != 0)
                                    {
                                        m_rRho_FL = m_rReferenceValueEnd / a_vRef;
                                    }
                                }
                                break;
                            case TMediumUnit.UNIT_lbs:
                                {
                                    if (a_vRef != 0)
                                    {
                                        m_rRho_FL = m_rReferenceValueEnd / a_vRef / 2.2046226;
                                    }
                                }
                                break;
                            case TMediumUnit.UNIT_Cubic_m:
                                {
                                    if (a_vRef != 0)
                                    {
                                        m_rRho_FL = m_rReferenceValueEnd * m_rRho_GN / a_vRef;
                                    }
                                }
                                break;
                            case TMediumUnit.UNIT_Cubic_ft:
                                {
                                    if (a_vRef != 0)
                                    {
                                        m_rRho_FL = m_rReferenceValueEnd * m_rRho_GN / a_vRef / 35.314667;
                                    }
                                }
                                break;
                            // In manual mode only kg, lbs, m³ and ft³ are accepted, so percent and
                            // L also end up here and throw.
                            default:
                                {
                                    throw (new Exception("Unknown gas unit"));
                                }
                        }
                    }
                    break;
                case TMediumInput.INPUT_BERECHN:
                    {
                        // do nothing if the input variable is calculated automatically
                    }
                    break;
                default:
                    {
                        throw (new Exception("Unknown input."));
                    }
            }
        }

        /// <summary>
        /// GetDP(a_hRef) minus GetDP(0) leaves only a_hRef·(FL−GB)·g·m_rSFactor/100. The manual
        /// branch solves that difference for GB, using m_rRho_FL and leaving out the factor
        /// m_rSFactor. In calculated mode GB is cleared only while gas correction is off; otherwise
        /// it is kept.
        /// </summary>
        internal void Set_rho_GB(double a_hRef)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        if (a_hRef != 0)
                        {
                            m_rRho_GB = m_rRho_FL - (((m_rDPe - m_rDPa) * 100) / (a_hRef * CFactor.g));

                        }
                    }
                    break;
                case TMediumInput.INPUT_BERECHN:
                    {
                        if (m_nGasCorrection == 0)
                        {
                            m_rRho_GB = 0;
                        }
                    }
                    break;
                default:
                    {
                        throw (new Exception("Unknown input."));
                    }
            }
        }

        /// <summary>
        /// GetDP(0, a_h) reduces to a_h·(GB−GL)·g·m_rSFactor/100. The manual branch solves it for
        /// GL, again leaving out m_rSFactor. Because it reads m_rRho_GB, Set_rho_GB must run first.
        /// </summary>
        internal void Set_rho_GL(double a_h)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        if (a_h != 0)
                        {
                            m_rRho_GL = m_rRho_GB - ((m_rDPa * 100) / (a_h * CFactor.g));

                        }
                    }
                    break;
                case TMediumInput.INPUT_BERECHN:
                    {
                        if (m_nGasCorrection == 0)
                        {
                            m_rRho_GL = 0;
                        }
                    }
                    break;
                default:
                    {
                        throw (new Exception("Unknown input."));
                    }
            }
        }

        /// <summary>
        /// Example: a limit of 80, FL 1000 and a_fMFG 100 give 800. Without MCN and with
        /// a_fLimitMaximum 90, that becomes 720. A zero a_fMFG keeps the previous mix value, but
        /// the scaling below still applies to it.
        /// </summary>
        internal void Set_rho_FL_mix(double a_fMFG, double a_fLimitMaximum, bool a_bMCN)
        {
            if (a_fMFG != 0)
            {
                m_rRho_FL_mix = limitOperatingInPercent * m_rRho_FL / a_fMFG;
            }

            if (!a_bMCN)
            {
                m_rRho_FL_mix *= a_fLimitMaximum / 100;
            }
        }

        /// <summary>
        /// Inverts Set_rho_FL_mix. Continuing its example, 100·720/1000 = 72, and without MCN
        /// 72·100/90 = 80. The 100 cap applies only without MCN, and the result is truncated to
        /// int. A zero FL starts from 100.
        /// </summary>
        internal virtual void setLimitOperatingFromDensity(double a_fMFG, double a_fLimitMaximum, bool a_bMCN)
        {
            double density = 100;

            if (m_rRho_FL != 0)
            {
                density = a_fMFG * m_rRho_FL_mix / m_rRho_FL;
            }

            if (!a_bMCN)
            {
                density *= 100 / a_fLimitMaximum;

                if (density > 100)
                {
                    density = 100;
                }
            }

            limitOperatingInPercent = (int)density;
        }
        #endregion UNIT

        #region DATAINPUT
        /// <summary>
        /// In manual mode, DPa and DPe are computed first from the current densities, with a_h as
        /// the container height, and only then the reference end from a_vRef. Calculated mode does
        /// nothing, and any other mode throws even though the default label is listed before it.
        /// </summary>
        internal virtual void SetDataInput(double a_vRef, double a_hRef, double a_h)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        m_rDPa = GetDP(0, a_h);
                        m_rDPe = GetDP(a_hRef, a_h);
                        SetReferenceValueEnd(a_vRef);
                    }
                    break;
                default:
                    {
                        throw (new Exception("Unknown input. Choose an input."));
                    }
                case TMediumInput.INPUT_BERECHN:
                    {
                        // do nothing if the input variable is calculated automatically
                    }
                    break;
            }
        }

        /// <summary>
        /// Examples: kg with FL 1000 and a_vRef 2 gives 2000; percent is always 100; L gives
        /// a_vRef·1000. Any other unit, or calculated mode, leaves the value unchanged. The volume
        /// branches divide by m_rRho_GN without checking it for zero.
        /// </summary>
        internal void SetReferenceValueEnd(double a_vRef)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        switch (m_nUnit)
                        {
                            case TMediumUnit.UNIT_kg:
                                {
                                    m_rReferenceValueEnd = m_rRho_FL * a_vRef;
                                }
                                break;
                            case TMediumUnit.UNIT_Cubic_m:
                                {
                                    m_rReferenceValueEnd = m_rRho_FL * a_vRef / m_rRho_GN;
                                }
                                break;
                            case TMediumUnit.UNIT_Cubic_ft:
                                {
                                    m_rReferenceValueEnd = m_rRho_FL * a_vRef / m_rRho_GN * 35.314667;
                                }
                                break;
                            case TMediumUnit.UNIT_lbs:
                                {
                                    m_rReferenceValueEnd = m_rRho_FL * a_vRef * 2.2046226;
                                }
                                break;
                            case TMediumUnit.UNIT_percent:
                                {
                                    m_rReferenceValueEnd = 100;
                                }
                                break;
                            case TMediumUnit.UNIT_L:
                                {
                                    m_rReferenceValueEnd = a_vRef * 1000;
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Example: a_h 2, a_hContainer 3, FL 1000, GB 1, GL 0.5 and m_rSFactor 1 give (2·999 +
        /// 3·0.5)·g/100 = 19.995·g.
        /// </summary>
        internal double GetDP(double a_h, double a_hContainer)
        {
            double dp = ((a_h * (m_rRho_FL - m_rRho_GB)) + (a_hContainer * (m_rRho_GB - m_rRho_GL)))
                * CFactor.g * m_rSFactor / 100.0d;

            return dp;
        }

        #endregion DATAINPUT

        #region INITIALIZATION
        /// <summary>
        /// Reads 21 consecutive slots starting at a_nOffset and leaves a_nOffset just past them.
        /// The order must match UpdateData exactly, and subclasses read their extra slots after
        /// this block.
        /// </summary>
        internal virtual void ExtractData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            m_strGasName = a_params[a_nOffset].Value;
            ++a_nOffset;
            m_nLimitOperatingInPercent = a_params[a_nOffset].intValue;
            ++a_nOffset;
            m_rRho_FL = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rRho_GN = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rRho_GB = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rRho_GL = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_nAddPressure = a_params[a_nOffset].intValue;
            ++a_nOffset;
            m_rPressure = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rDPa = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rDPe = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rReferenceValueEnd = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_nChooseDataInput = (TMediumInput)a_params[a_nOffset].intValue;
            ++a_nOffset;
            m_nUnit = (TMediumUnit)a_params[a_nOffset].intValue;
            ++a_nOffset;
            m_rRho_FL_mix = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_nGasCorrection = a_params[a_nOffset].intValue;
            ++a_nOffset;

            // fix container should have gas density...
            if ((m_rRho_GB != 0) || (m_rRho_GL != 0))
            {
                // Non-zero gas densities only ever switch the flag on here, overriding a stored
                // inactive value. In the code shown, only setGasCorrection sets it back to
                // inactive.
                m_nGasCorrection = MEDIUM_GASCORRECTION_ACTIVE;
            }
            m_rSFactor = a_params[a_nOffset].doubleValue;
            ++a_nOffset;

            m_rMCN = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rSCN = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rUCW = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rDP100 = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
            m_rDP0 = a_params[a_nOffset].doubleValue;
            ++a_nOffset;

        }

        /// <summary>
        /// Writes the same 21 slots in ExtractData order and sets or clears the read-only flag on
        /// the GB, GL, pressure and reference-end slots. It may also change m_nAddPressure and
        /// m_nChooseDataInput, so the object ends up matching what was written.
        /// </summary>
        internal virtual void UpdateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            a_params[a_nOffset].Value = m_strGasName;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_nLimitOperatingInPercent;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rRho_FL;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rRho_GN;
            ++a_nOffset;

            // GB and GL become read-only in calculated mode while gas correction is active.
            // Exactly one of useFlags and removeFlags is FlagReadOnly, so each pair of lines
            // either ORs that bit in or masks it out.
            TParameterFlags useFlags = ((m_nChooseDataInput == TMediumInput.INPUT_BERECHN) && (m_nGasCorrection == MEDIUM_GASCORRECTION_ACTIVE)) ? TParameterFlags.FlagReadOnly : TParameterFlags.NORMAL;
            TParameterFlags removeFlags = (useFlags == TParameterFlags.FlagReadOnly) ? TParameterFlags.NORMAL : TParameterFlags.FlagReadOnly;

            a_params[a_nOffset].doubleValue = m_rRho_GB;
            a_params[a_nOffset].parameterFlags |= useFlags;
            a_params[a_nOffset].parameterFlags &= ~removeFlags;
            ++a_nOffset;

            a_params[a_nOffset].doubleValue = m_rRho_GL;
            a_params[a_nOffset].parameterFlags |= useFlags;
            a_params[a_nOffset].parameterFlags &= ~removeFlags;
            ++a_nOffset;

            // GUI automatically sets m_nAddPressure from unit pressure; but on database_save m_nAddPressure is stored and not the unit pressure
            if (m_rPressure > 1)
            {
                // A pressure above 1 forces the add flag to 1, which in turn makes the pressure
                // slot below read-only.
                m_nAddPressure = 1;
            }

            a_params[a_nOffset].intValue = m_nAddPressure;
            ++a_nOffset;

            useFlags = (m_nAddPressure == 1) ? TParameterFlags.FlagReadOnly : TParameterFlags.NORMAL;
            removeFlags = (useFlags == TParameterFlags.FlagReadOnly) ? TParameterFlags.NORMAL : TParameterFlags.FlagReadOnly;

            a_params[a_nOffset].doubleValue = m_rPressure;
            a_params[a_nOffset].parameterFlags |= useFlags;
            a_params[a_nOffset].parameterFlags &= ~removeFlags;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rDPa;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rDPe;
            ++a_nOffset;

            // GUI automatically sets INPUT_VORGABE when UNIT_L or PERCENT is used; this switch then activates the editing when the databased is stored
            if ((m_nChooseDataInput == TMediumInput.INPUT_BERECHN) && ((m_nUnit == TMediumUnit.UNIT_L) || (m_nUnit == TMediumUnit.UNIT_percent)))
            {
                m_nChooseDataInput = TMediumInput.INPUT_VORGABE;
            }

            // The reference end slot is read-only in manual mode, the mode in which
            // SetReferenceValueEnd derives it.
            useFlags = (m_nChooseDataInput == TMediumInput.INPUT_VORGABE) ? TParameterFlags.FlagReadOnly : TParameterFlags.NORMAL;
            removeFlags = (useFlags == TParameterFlags.FlagReadOnly) ? TParameterFlags.NORMAL : TParameterFlags.FlagReadOnly;

            a_params[a_nOffset].doubleValue = m_rReferenceValueEnd;
            a_params[a_nOffset].parameterFlags |= useFlags;
            a_params[a_nOffset].parameterFlags &= ~removeFlags;
            ++a_nOffset;

            a_params[a_nOffset].intValue = (int)(m_nChooseDataInput);
            ++a_nOffset;
            a_params[a_nOffset].intValue = (int)m_nUnit;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rRho_FL_mix;
            ++a_nOffset;
            a_params[a_nOffset].intValue = m_nGasCorrection;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rSFactor;
            ++a_nOffset;

            a_params[a_nOffset].doubleValue = m_rMCN;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rSCN;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rUCW;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rDP100;
            ++a_nOffset;
            a_params[a_nOffset].doubleValue = m_rDP0;
            ++a_nOffset;

        }
        #endregion INITIALIZATION

        #region FRAMEWORK
        /// <summary>
        /// Sets only the name, limit, GN and FL; every other field keeps its value.
        /// </summary>
        internal void setDefault(string a_strName, int a_nLimit, double a_rRhoGN, double a_rRhoFL)
        {
            m_strGasName = a_strName;
            m_nLimitOperatingInPercent = a_nLimit;
            m_rRho_GN = a_rRhoGN;
            m_rRho_FL = a_rRhoFL;
        }

        /// <summary>
        /// The arguments arrive with DP0 before DP100, while the slot order in ExtractData and
        /// UpdateData stores DP100 first.
        /// </summary>
        internal void setInfoData(double a_rMCN, double a_rSCN, double a_rUCW, double a_rDP0, double a_rDP100)
        {
            m_rMCN = a_rMCN;
            m_rSCN = a_rSCN;
            m_rUCW = a_rUCW;
            m_rDP0 = a_rDP0;
            m_rDP100 = a_rDP100;
        }

        private void getInfoData(out double a_rMCN, out double a_rSCN, out double a_rUCW, out double a_rDP0, out double a_rDP100)
        {
            a_rMCN = m_rMCN;
            a_rSCN = m_rSCN;
            a_rUCW = m_rUCW;
            a_rDP0 = m_rDP0;
            a_rDP100 = m_rDP100;
        }

        internal double getSFactor()
        {
            return m_rSFactor;
        }

        internal bool isDataInputManual()
        {
            return m_nChooseDataInput == TMediumInput.INPUT_VORGABE;
        }

        internal bool isPressureAdded()
        {
            return m_nAddPressure == 1;
        }

        /// <summary>
        /// SET_UPLOAD skips the recomputation. SET_DATAINPUT recomputes and then re-evaluates gas
        /// correction, and any other value only recomputes. This calls the three-argument
        /// SetDataInput, not the Hs overload in CMedium300.
        /// </summary>
        internal void setData(TSetDataType a_Function, double a_rVolumeRef, double a_rHeightRef, double a_rHeightMax)
        {
            if (a_Function != TSetDataType.SET_UPLOAD)
            {
                SetDataInput(a_rVolumeRef, a_rHeightRef, a_rHeightMax);
            }

            if (a_Function == TSetDataType.SET_DATAINPUT)
            {
                setGasCorrection();
            }
        }

        internal void setGasCorrection()
        {
            // Uses a 0.0001 tolerance, unlike the exact non-zero test in ExtractData. For example,
            // GB 0.00005 with GL 0 counts as no gas and switches correction off.
            if (Math.Abs(m_rRho_GB) < 0.0001 && Math.Abs(m_rRho_GL) < 0.0001)
            {
                m_nGasCorrection = MEDIUM_GASCORRECTION_INACTIVE;
            }
            else
            {
                m_nGasCorrection = MEDIUM_GASCORRECTION_ACTIVE;
            }
        }

        #endregion FRAMEWORK
        #endregion METHODS
    }
}
