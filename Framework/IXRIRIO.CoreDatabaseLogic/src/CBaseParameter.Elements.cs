using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The elements of an array parameter (element i is the parameter with the id
    /// id + i * dimensionIDInc; element 0 is the parameter itself) and the edit hooks without
    /// delayed operations.
    /// </summary>
    public abstract partial class CBaseParameter
    {
        /// <summary>
        /// A parameter of table "_Parameters" that stands for the elements of an array: the tree
        /// node that shows it gives the element.
        /// </summary>
        public abstract class CArrayLinkBaseParameter : CBaseParameter
        {
            protected CArrayLinkBaseParameter(CBaseDatabase a_database, int a_nId)
                : base(a_database, a_nId)
            {
            }
        }

        /// <summary>
        /// The element a_nIndex of the array (the parameter itself for 0); null when the database
        /// has no such parameter.
        /// </summary>
        public CBaseParameter getElement(int a_nIndex)
        {
            return a_nIndex == 0 ? this : database.getParameter(id + a_nIndex * dimensionIDInc);
        }

        /// <summary>
        /// The elements of the array that the database holds (the parameter alone when it is no array).
        /// </summary>
        public IEnumerable<IBaseParameter> elements
        {
            get { return Enumerable.Range(0, dimension).Select(getElement).Where(p => p != null); }
        }

        public string getRawValue(int a_nIndex)
        {
            return getElement(a_nIndex).Value;
        }

        public int getIntValue(int a_nIndex)
        {
            return getElement(a_nIndex).intValue;
        }

        public double getDoubleValue(int a_nIndex)
        {
            return getElement(a_nIndex).doubleValue;
        }

        public string getProcessed(int a_nIndex)
        {
            return getElement(a_nIndex).getProcessed();
        }

        public bool preEdit()
        {
            return preEdit(new List<IDelayedOperation>()).success;
        }

        public bool postEdit()
        {
            return postEdit(new List<IDelayedOperation>());
        }
    }
}
