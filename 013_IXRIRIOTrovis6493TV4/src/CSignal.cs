/*
 * Base for the signal kinds: it holds an integer type code plus a minimum and a maximum, which
 * start at 0 and 100. extractData and updateData move these three values to and from a flat list
 * of ITreeItem entries. Both use the same three-slot order and advance a shared offset, so several
 * signals can be read or written one after another from the same list.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6493_TV4
{
#region Concrete Products
    public class CSignal
    {
        #region Constructor
        /// <summary>
        /// Protected, so only subclasses create signals; type stays 0 here until the subclass
        /// constructor sets its own default.
        /// </summary>
        protected CSignal()
        {
            minimum = 0;
            maximum = 100;
        }
        #endregion
        #region Fields
        private int m_nType;
        public int type
        {
            get { return m_nType; }
            set { m_nType = value; }
        }

        private double m_nMinimum;
        public double minimum
        {
            set { m_nMinimum = value; }
            get { return m_nMinimum; }
        }

        private double m_nMaximum;
        public double maximum
        {
            set { m_nMaximum = value; }
            get { return m_nMaximum; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// To put the data to the signal
        /// </summary>
        /// <param name="a_params">Return list of data</param>
        internal void extractData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // Reads type, minimum and maximum from three consecutive items. Example: offset 2
            // reads items 2, 3 and 4 and leaves the offset at 5 for the next reader.
            type = a_params[a_nOffset].intValue;
            a_nOffset++;
            minimum = a_params[a_nOffset].doubleValue;
            a_nOffset++;
            maximum = a_params[a_nOffset].doubleValue;
            a_nOffset++;
        }
        /// <summary>
        /// To put the new values to data params 
        /// </summary>
        /// <param name="a_params"></param>
        internal void updateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            // Writes in the same slot order extractData reads, so a value read and written back
            // lands in the item it came from.
            a_params[a_nOffset].intValue = type;
            a_nOffset++;
            a_params[a_nOffset].doubleValue = minimum;
            a_nOffset++;
            a_params[a_nOffset].doubleValue = maximum;
            a_nOffset++;
        }
        #endregion
    }
#endregion
}
