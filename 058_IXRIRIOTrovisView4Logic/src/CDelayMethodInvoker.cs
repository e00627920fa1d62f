using System;
using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Calls a hook method of a parameter or directory (preRead, postEdit, edit, ...) as the
     * database calls hooks: the delayed operations it leaves run, then it is called again.
     **/
    public class CDelayMethodInvoker
    {
        private readonly CBaseDatabase m_database;

        public CDelayMethodInvoker(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        public IActionResult invokeActionMethod(Func<IList<IDelayedOperation>, IActionResult> a_method)
        {
            return m_database.runWithDelayedOperations(a_method, null);
        }

        public IEditActionResult invokeEditActionMethod(Func<IBaseTreeNode, IList<IDelayedOperation>, IEditActionResult> a_method, IBaseTreeNode a_treeNode)
        {
            return m_database.runWithDelayedOperations(d => a_method(a_treeNode, d), null);
        }
    }
}
