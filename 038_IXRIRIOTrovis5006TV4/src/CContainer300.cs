/*
 * Adds one extra value, Hs, to the container data that CContainer reads from and writes to a flat
 * parameter list. Each method first lets the base class handle its own fields and then uses the
 * next slot, so the calls must keep the same order. The update also writes GetH() plus Hs into an
 * earlier slot.
 */
using System.Collections.Generic;

namespace IXRIRIO.Trovis5006_TV4 {
    internal class CContainer300 : CContainer
    { 
        private double m_rHs;

        // Properties

        internal double Hs
        { 
            get { return m_rHs; }
        }

        //+ ================================================================
        //
        //  Inner method 
        //
        //+ ================================================================

        internal override void extractData(IList<IXRIRIO.CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        { 
            base.extractData(a_params, ref a_nOffset);
            m_rHs = a_params[a_nOffset].doubleValue;
            ++a_nOffset;
        }

        internal override void updateData(IList<IXRIRIO.CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        { 
            base.updateData(a_params, ref a_nOffset);
            // The base call has already moved the offset past its fields, so this slot sits 46
            // entries before the current one. For example, with GetH() = 2.0 and Hs = 0.05 it
            // receives 2.05.
            a_params[a_nOffset-46].doubleValue = GetH() + m_rHs;
            a_params[a_nOffset].doubleValue = m_rHs;
            ++a_nOffset;
        }
    }
}
