using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcWPFGUI.SdcSSP5GUI;

namespace IXRIRIO.SdcWPFGUI
{
    /// <summary>
    /// The named groups of a connection whose driver runs in this process: each read or write of
    /// a group runs on a thread of its own (CSSPGroup); its state is asked by the group's name.
    /// </summary>
    public abstract class CGroupConnection
    {
        private readonly Dictionary<string, CSSPGroup> m_groups = new Dictionary<string, CSSPGroup>();

        public void clearGroup(string a_strGroupName)
        {
            CSSPGroup group;
            lock (m_groups)
            {
                if (!m_groups.TryGetValue(a_strGroupName, out group))
                {
                    return;
                }
                m_groups.Remove(a_strGroupName);
            }
            group.abort();
        }

        public void clearAllGroups()
        {
            List<string> names;
            lock (m_groups)
            {
                names = new List<string>(m_groups.Keys);
            }
            foreach (string strName in names)
            {
                clearGroup(strName);
            }
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            lock (m_groups)
            {
                CSSPGroup group;
                return m_groups.TryGetValue(a_strGroupName, out group) ? group.members : new List<CReadWriteParameter>();
            }
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
            CSSPGroup group;
            lock (m_groups)
            {
                if (!m_groups.TryGetValue(a_strGroupName, out group))
                {
                    return;
                }
            }
            group.abort();
        }

        /// <summary>
        /// The state of the group; an unknown group counts as done.
        /// </summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            CSSPGroup group;
            lock (m_groups)
            {
                m_groups.TryGetValue(a_strGroupName, out group);
            }
            if (group == null)
            {
                a_Error = RWParameterErrorEnum.OK;
                a_nProgress = 100;
                return;
            }
            group.getState(out a_Error, out a_nProgress);
        }

        /// <summary>
        /// True when the parameter name is the given one (case ignored).
        /// </summary>
        protected static bool isName(string a_strName, string a_strParameter)
        {
            return String.Equals(a_strName, a_strParameter, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A new group under the name, replacing (and aborting) one of the same name.
        /// </summary>
        internal CSSPGroup newGroup(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            clearGroup(a_strGroupName);
            CSSPGroup group = new CSSPGroup(a_Parameters);
            lock (m_groups)
            {
                m_groups[a_strGroupName] = group;
            }
            return group;
        }
    }
}
