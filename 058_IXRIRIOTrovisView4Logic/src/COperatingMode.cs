using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief The additional value "OperatingMode": the action the control manager is running
     * (set around the work of each action) and the user level of the database.
     **/
    public class COperatingMode : IOperatingMode
    {
        private readonly CTV4BaseDatabase m_database;

        public COperatingMode(CTV4BaseDatabase a_database)
        {
            m_database = a_database;
        }

        public TTV4Action getAction()
        {
            return m_database.tv4Action;
        }

        public int getUserLevel()
        {
            return m_database.userLevel;
        }

        /// <summary>
        /// Runs the work as the action; the action before comes back afterwards.
        /// </summary>
        public T run<T>(TTV4Action a_action, Func<T> a_work)
        {
            TTV4Action previous = m_database.tv4Action;
            m_database.tv4Action = a_action;
            try {
                return a_work();
            }
            finally {
                m_database.tv4Action = previous;
            }
        }
    }
}
