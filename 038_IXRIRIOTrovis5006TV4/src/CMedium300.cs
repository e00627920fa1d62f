/*
 * Extends the medium with a pressure unit index and an extra height Hs. ExtractData and UpdateData
 * append one slot, the pressure unit, after the 21 base slots. GetDP, SetDataInput, setData and
 * Set_rho_GL gain Hs-aware versions that are overloads sitting beside the base methods rather than
 * replacing them. getDimensionFactor maps a pressure-unit index to a fixed factor.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Trovis5006_TV4
{
    class CMedium300 : CMedium
    {
        #region DATA
        /// <summary>
        /// Pressure unit labels indexed by m_nUnitPressure; TranslateUnitPressure only accepts
        /// indexes 0 to 7.
        /// </summary>
        private static readonly string[] _gszUnitPressure = {
            "mbar",
            "bar",
            "kPa",
            "psi",
            "mm H2O",
            "cm H2O",
            "m H2O",
            "in H2O"
        };

        #endregion DATA
        
        #region DATA
        private int m_nUnitPressure;

        internal int NUnitPressure
        {
            get { return m_nUnitPressure; }
            set { m_nUnitPressure = value; }
        }
        #endregion DATA

        #region CREATION & DELETION

        public CMedium300()
        {
        }

        #endregion CREATION & DELETION

        #region METHODS

        #region INITIALIZATION

        /// <summary>
        /// Reads the pressure unit right after the 21 base slots, so the full block is 22 slots
        /// long.
        /// </summary>
        internal override void ExtractData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            base.ExtractData(a_params, ref a_nOffset);
            m_nUnitPressure = a_params[a_nOffset].intValue;
            ++a_nOffset;
        }

        internal override void UpdateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            base.UpdateData(a_params, ref a_nOffset);
            a_params[a_nOffset].intValue = m_nUnitPressure;
            ++a_nOffset;
        }

        /// <summary>
        /// Indexes 0 to 7 each return their own fixed factor; any other index returns 1.
        /// </summary>
        internal static double getDimensionFactor(int a_nDimensionDiffPressure)
        {
            double factor = 1;

            switch (a_nDimensionDiffPressure)
            {
                case 0: factor = 1; break;
                case 1: factor = 1000; break;
                case 2: factor = 10; break;
                case 3: factor = 68.947590867753700; break;
                case 4: factor = 0.098066499997877350; break;
                case 5: factor = 0.98066499997877350; break;
                case 6: factor = 98.066499997877360; break;
                case 7: factor = 2.4908890998483760; break;
            }

            return factor;
        }
        #endregion INITIALIZATION

        #region UNIT

        internal string TranslateUnitPressure(int a_nUnit)
        {
            return _gszUnitPressure[a_nUnit];
        }
        #endregion UNIT

        #region DATAINPUT

        /// <summary>
        /// Adds a_hs·(FL−GL) to the base formula. With the base example and a_hs 1, the sum gains
        /// 999.5 and becomes 2000.995 before the g factor. With a_hs 0 it equals the base GetDP.
        /// </summary>
        internal double GetDP(double a_h, double a_hContainer, double a_hs)
        {
            double dp = ((a_h * (m_rRho_FL - m_rRho_GB)) + (a_hs * (m_rRho_FL - m_rRho_GL)) + (a_hContainer * (m_rRho_GB - m_rRho_GL)))
                * CFactor.g * m_rSFactor / 100.0d;

            return dp;
        }

        /// <summary>
        /// An overload, not an override: base setData still calls the three-argument version, and
        /// only the five-argument setData here reaches this one.
        /// </summary>
        internal virtual void SetDataInput(double a_vRef, double a_hRef, double a_h, double a_rHs)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        m_rDPa = GetDP(0, a_h, a_rHs);
                        m_rDPe = GetDP(a_hRef, a_h, a_rHs);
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

        internal void setData(TSetDataType a_Function, double a_rVolumeRef, double a_rHeightRef, double a_rHeightMax, double a_rHs)
        {
            if (a_Function != TSetDataType.SET_UPLOAD)
            {
                SetDataInput(a_rVolumeRef, a_rHeightRef, a_rHeightMax, a_rHs);
            }

            if (a_Function == TSetDataType.SET_DATAINPUT)
            {
                setGasCorrection();
            }
        }

        /// <summary>
        /// Solves DPa = GetDP(0, a_rH, a_rHs) for GL, again without m_rSFactor. With a_rHs 0 it
        /// reduces to the base formula. It reads GB and FL, so those must be set first.
        /// </summary>
        internal void Set_rho_GL(double a_rH, double a_rHs)
        {
            switch (m_nChooseDataInput)
            {
                case TMediumInput.INPUT_VORGABE:
                    {
                        if ((a_rH + a_rHs) != 0)
                        {
                            m_rRho_GL = ((a_rH * m_rRho_GB) + (a_rHs * m_rRho_FL) - ((m_rDPa * 100) / CFactor.g)) / (a_rH + a_rHs);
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

        #endregion DATAINPUT

        #endregion METHODS
    }
}
