using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;

namespace IXRIRIO.SbcSCSClient
{
    /// <summary>
    /// A connection to the device through a communication server over TCP: the server hosts the
    /// communication module and runs the groups; the parameters of a group get the server's
    /// values and errors once it reports the group done.
    /// </summary>
    public class CTCPClientConnection : IRemoteClientConnection, IDisposable
    {
        private readonly Dictionary<string, IList<CReadWriteParameter>> m_groups = new Dictionary<string, IList<CReadWriteParameter>>();
        private CSbcWrapper m_server;
        private string m_strConnection = "";
        private string m_strLanguage;

        /// <summary>
        /// Raised when the server asks for a password.
        /// </summary>
        public event RequestPasswordDelegate requestPasswordEvent;

        public bool isLocalConnection { get; private set; }

        public bool isServerConnected
        {
            get { return m_server != null; }
        }

        /// <summary>
        /// a_args: the server's address, its port and the time-out (unused).
        /// </summary>
        public void connectToServer(object[] a_args)
        {
            disconnectFromServer();
            string strAddress = (string)a_args[0];
            IPAddress address;
            isLocalConnection = strAddress == "localhost" || (IPAddress.TryParse(strAddress, out address) && IPAddress.IsLoopback(address));
            m_server = new CSbcWrapper(strAddress, Convert.ToInt32(a_args[1], CultureInfo.InvariantCulture));
            if (m_strLanguage != null)
            {
                language = m_strLanguage;
            }
        }

        public void disconnectFromServer()
        {
            m_server?.Dispose();
            m_server = null;
            lock (m_groups)
            {
                m_groups.Clear();
            }
        }

        private string[] request(params string[] a_fields)
        {
            if (m_server == null)
            {
                throw new InvalidOperationException("The connection to the communication server is not open.");
            }
            return m_server.request(a_fields);
        }

        public string scmTypeName { get; private set; }

        public void setScmTypeName(string a_strTypeName)
        {
            request("SCM", a_strTypeName);
            scmTypeName = a_strTypeName;
            request("CONNECTION", m_strConnection);
        }

        public string moduleName
        {
            get { return request("MODULENAME")[0]; }
        }

        public string connection
        {
            get { return m_strConnection; }
            set
            {
                m_strConnection = value ?? "";
                if (scmTypeName != null)
                {
                    request("CONNECTION", m_strConnection);
                }
            }
        }

        public string language
        {
            get { return m_strLanguage; }
            set
            {
                m_strLanguage = value;
                if (m_server != null)
                {
                    request("LANGUAGE", value);
                }
            }
        }

        public TServerProperties getServerProperties()
        {
            return new TServerProperties();
        }

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            request(new[] { "PARAMS" }.Concat(a_communicationParameters.SelectMany(p => new[] { p.Key, p.Value })).ToArray());
        }

        public string getCommunicationParameter(string a_strParameterName)
        {
            return request("GETPARAM", a_strParameterName)[0];
        }

        public IList<string> getCommunicationParameterNames()
        {
            return request("PARAMNAMES");
        }

        public IList<CConnectionInfo> getPossibleConnections()
        {
            string[] fields = request("CONNECTIONS");
            List<CConnectionInfo> connections = new List<CConnectionInfo>();
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                connections.Add(new CConnectionInfo(fields[i], fields[i + 1]));
            }
            return connections;
        }

        public void connectToDevice()
        {
            request("CONNECT");
        }

        public void disconnectFromDevice()
        {
            request("DISCONNECT");
        }

        public bool isDeviceConnected
        {
            get { return m_server != null && Boolean.Parse(request("ISCONNECTED")[0]); }
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            startGroup("READ", a_strGroupName, a_Parameters, p => new[] { p.id });
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            startGroup("WRITE", a_strGroupName, a_Parameters, p => new[] { p.id, p.data });
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            startGroup("CYCLIC", a_strGroupName, a_Parameters, p => new[] { p.id });
        }

        private void startGroup(string a_strCommand, string a_strGroupName, IList<CReadWriteParameter> a_Parameters, Func<CReadWriteParameter, string[]> a_fields)
        {
            lock (m_groups)
            {
                m_groups[a_strGroupName] = a_Parameters;
            }
            request(new[] { a_strCommand, a_strGroupName }.Concat(a_Parameters.SelectMany(a_fields)).ToArray());
        }

        /// <summary>
        /// Once the server reports the group done, its parameters get the values and errors read.
        /// </summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            string[] state = request("STATE", a_strGroupName);
            a_Error = (RWParameterErrorEnum)Int32.Parse(state[0], CultureInfo.InvariantCulture);
            a_nProgress = Byte.Parse(state[1], CultureInfo.InvariantCulture);
            IList<CReadWriteParameter> parameters = getGroupMembers(a_strGroupName);
            if (a_nProgress < 100 || parameters.Count == 0)
            {
                return;
            }
            string[] results = request("RESULTS", a_strGroupName);
            for (int i = 0; i < parameters.Count && 5 * i + 4 < results.Length; i++)
            {
                CReadWriteParameter parameter = parameters[i];
                parameter.errorEnum = (RWParameterErrorEnum)Int32.Parse(results[5 * i + 1], CultureInfo.InvariantCulture);
                parameter.errorText = results[5 * i + 2].Length == 0 ? null : results[5 * i + 2];
                parameter.data = results[5 * i + 3];
                parameter.timeStamp = Int64.Parse(results[5 * i + 4], CultureInfo.InvariantCulture);
            }
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            lock (m_groups)
            {
                IList<CReadWriteParameter> parameters;
                return m_groups.TryGetValue(a_strGroupName, out parameters) ? parameters : new List<CReadWriteParameter>();
            }
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
            request("ABORT", a_strGroupName);
        }

        public void clearGroup(string a_strGroupName)
        {
            lock (m_groups)
            {
                m_groups.Remove(a_strGroupName);
            }
            request("CLEAR", a_strGroupName);
        }

        public void clearAllGroups()
        {
            lock (m_groups)
            {
                m_groups.Clear();
            }
            request("CLEARALL");
        }

        public void Dispose()
        {
            disconnectFromServer();
        }
    }
}
