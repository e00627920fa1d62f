/*
 * Adds a limit percentage, stored in the slot that follows CMedium300's block.
 * calculatelimitInPercent derives this limit from a weight and a volume.
 * setLimitOperatingFromDensity uses it to cap the operating limit when the MCN flag is set.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    class CMedium310 : CMedium300
    {
        #region DATA
        private  int m_nLimitInPercent;

        internal int limitInPercent
        {
            get { return m_nLimitInPercent; }
            set { m_nLimitInPercent = value; }
        }
        #endregion DATA

        #region CREATION & DELETION

        public CMedium310()
        {
        }

        #endregion CREATION & DELETION

        #region METHODS
        #region INITIALIZATION
        internal override void ExtractData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            base.ExtractData(a_params, ref a_nOffset);
            m_nLimitInPercent = a_params[a_nOffset].intValue;
            ++a_nOffset;
        }

        internal override void UpdateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // The base block is 21 slots and CMedium300 adds the pressure unit, so offset + 22 is
            // the slot ExtractData reads last. It is written before the base call because that
            // call moves a_nOffset, and the increment afterwards steps past it.
            a_params[a_nOffset + 22].intValue = m_nLimitInPercent;
            base.UpdateData(a_params, ref a_nOffset);
            ++a_nOffset;
        }
        #endregion INITIALIZATION

        internal int calculatelimitInPercent(double a_fWeight, double a_fVolume, int a_nMFG)
        {
            // Example: weight 500, FL 1000, volume 1 and an S factor of 1 give 50. With a_nMFG 40
            // the result is capped to 40. The fraction is truncated toward zero.
            int limit = (int)(100.0d * a_fWeight / (RRho_FL * a_fVolume * RSFactor * RSFactor * RSFactor));

            if (limit > a_nMFG)
            {
                limit = a_nMFG;
            }

            return limit;
        }

        internal override void setLimitOperatingFromDensity(double a_fMFG, double a_fLimitMaximum, bool a_bMCN)
        {
            base.setLimitOperatingFromDensity(a_fMFG, a_fLimitMaximum, a_bMCN);

            if (a_bMCN)
            {
                // for CSF measuring principal, the free geometry is not taken into account
                // therefore, limitation to the max limitInPercent calculated from volume and weight is necessary
                // (this correction is not necessary for weight measuring principal,
                // as it has free geometry)
                if (limitOperatingInPercent > limitInPercent)
                {
                    limitOperatingInPercent = limitInPercent;
                }
            }
        }
        #endregion METHODS
    }
}
