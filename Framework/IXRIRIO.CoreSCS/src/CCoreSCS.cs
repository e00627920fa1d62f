using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// The core of the communication server: it hosts the communication module (SCM) of a type
    /// name for one client, hands it the connection and the communication parameters, and runs
    /// the client's named groups of parameters on it.
    /// </summary>
    public class CCoreSCS : IClientDeviceCommunication, IDisposable
    {
        /// <summary>
        /// Groups are keyed by name and only touched under the lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, CSCSGroup> m_groups = new Dictionary<string, CSCSGroup>();
        private ISCM m_scm;
        private string m_strConnection = "";
        private string m_strLanguage;

        /// <summary>
        /// The platform's services; set by the program before a core is used.
        /// </summary>
        public static ICoreSCSProvider provider { get; set; }

        public string scmTypeName { get; private set; }

        /// <summary>
        /// Creates the communication module; the connection and language set before go to it.
        /// </summary>
        public void setScmTypeName(string a_strTypeName)
        {
            // The same name keeps the current module and its state. Another name disposes the old
            // module first.
            if (a_strTypeName == scmTypeName)
            {
                return;
            }
            disposeSCM();
            m_scm = provider.createSCM(a_strTypeName);
            scmTypeName = a_strTypeName;
            // The connection and language set before a module existed are passed on here, so they
            // are not lost.
            m_scm.connection = m_strConnection;
            // A null language is not passed on, so the module keeps its own.
            if (m_strLanguage != null)
            {
                m_scm.language = m_strLanguage;
            }
        }

        private ISCM scm
        {
            get
            {
                // Every member that needs the module throws when none is set.
                if (m_scm == null)
                {
                    throw new InvalidOperationException("No communication module is set.");
                }
                return m_scm;
            }
        }

        public string connection
        {
            get { return m_strConnection; }
            set
            {
                m_strConnection = value ?? "";
                if (m_scm != null)
                {
                    m_scm.connection = m_strConnection;
                }
            }
        }

        public string language
        {
            get { return m_strLanguage; }
            set
            {
                m_strLanguage = value;
                if (m_scm != null)
                {
                    m_scm.language = value;
                }
            }
        }

        public string moduleName
        {
            get { return m_scm == null ? "" : m_scm.moduleName; }
        }

        public void setCommunicationParameters(SortedList<string, string> a_parameters)
        {
            foreach (KeyValuePair<string, string> parameter in a_parameters)
            {
                scm.setCommunicationParameter(parameter.Key, parameter.Value);
            }
        }

        public string getCommunicationParameter(string a_strName)
        {
            return scm.getCommunicationParameter(a_strName);
        }

        public IList<string> getCommunicationParameterNames()
        {
            return scm.getCommunicationParameterNames() ?? new List<string>();
        }

        public IList<CConnectionInfo> getPossibleConnections()
        {
            return scm.getPossibleConnections();
        }

        public void connectToDevice()
        {
            scm.connectToDevice();
        }

        public void disconnectFromDevice()
        {
            // Groups are aborted and forgotten before the module disconnects. Later state queries
            // for them then report done and OK.
            clearAllGroups();
            scm.disconnectFromDevice();
        }

        public bool isDeviceConnected
        {
            get { return m_scm != null && m_scm.isDeviceConnected(); }
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            // The group is registered and started before the module gets it. A group of the same
            // name is replaced in the dictionary without being aborted.
            scm.readParametersFromDeviceAsync(a_strGroupName, a_Parameters, newGroup(a_strGroupName, a_Parameters).start());
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            scm.writeParametersToDeviceAsync(a_strGroupName, a_Parameters, newGroup(a_strGroupName, a_Parameters).start());
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            // The group is started before the module begins reading cyclically.
            newGroup(a_strGroupName, a_Parameters).startCyclic();
            scm.readParametersCyclic(a_Parameters);
        }

        private CSCSGroup newGroup(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            CSCSGroup group = new CSCSGroup(a_Parameters);
            lock (m_groups)
            {
                m_groups[a_strGroupName] = group;
            }
            return group;
        }

        private CSCSGroup findGroup(string a_strGroupName)
        {
            lock (m_groups)
            {
                CSCSGroup group;
                return m_groups.TryGetValue(a_strGroupName, out group) ? group : null;
            }
        }

        /// <summary>
        /// A group that does not exist is done and without error.
        /// </summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            CSCSGroup group = findGroup(a_strGroupName);
            if (group == null)
            {
                // An unknown or cleared group reports OK and 100, so a caller polling for the end
                // stops.
                a_Error = RWParameterErrorEnum.OK;
                a_nProgress = 100;
                return;
            }
            group.getState(out a_Error, out a_nProgress);
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            CSCSGroup group = findGroup(a_strGroupName);
            return group == null ? new List<CReadWriteParameter>() : group.members;
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
            findGroup(a_strGroupName)?.abort();
        }

        public void clearGroup(string a_strGroupName)
        {
            // The group is aborted outside the lock, so abort never runs while the dictionary is
            // locked.
            CSCSGroup group = findGroup(a_strGroupName);
            lock (m_groups)
            {
                m_groups.Remove(a_strGroupName);
            }
            group?.abort();
        }

        /// <summary>
        /// Ends and forgets every group.
        /// </summary>
        public void clearAllGroups()
        {
            CSCSGroup[] groups;
            lock (m_groups)
            {
                // The groups are copied and cleared under the lock and aborted after it is
                // released.
                groups = new CSCSGroup[m_groups.Count];
                m_groups.Values.CopyTo(groups, 0);
                m_groups.Clear();
            }
            Array.ForEach(groups, g => g.abort());
        }

        private void disposeSCM()
        {
            (m_scm as IDisposable)?.Dispose();
            m_scm = null;
            // Resetting the name makes a later setScmTypeName with the same name create a new
            // module.
            scmTypeName = null;
        }

        public void Dispose()
        {
            clearAllGroups();
            // Groups end before their module is disposed.
            disposeSCM();
        }
    }
}
