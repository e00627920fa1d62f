// Stand-in for the SCS2 communication server, the program that the KT protocol library connects
// to over TCP and that hosts the communication modules (SCM) for its clients. The server program is
// not available here: the stand-in accepts clients on an address and port, runs each client's
// requests (see CSCSMessage) on a communication server core of its own (IXRIRIO.CoreSCS) and, as
// the server does, holds the named mutex of its port while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;

namespace IXRIRIO.SCS2
{
    public class CSCS2Server : IDisposable
    {
        public const string PORT_MUTEX_PREFIX = "SCS2_BA35E009-84E1-4992-B3F6-DE52838DD93D_Port:";

        private readonly TcpListener m_listener;
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private Mutex m_portMutex;

        /// <param name="a_nPort">0: a port the system chooses.</param>
        public CSCS2Server(IPAddress a_address, int a_nPort)
        {
            CCoreSCS.provider ??= new CWindowsCoreSCSProvider();
            m_listener = new TcpListener(a_address, a_nPort);
            m_listener.Start();
            port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_portMutex = new Mutex(false, PORT_MUTEX_PREFIX + port.ToString(CultureInfo.InvariantCulture));
            new Thread(acceptClients) { IsBackground = true, Name = "SCS2 accept" }.Start();
        }

        public int port { get; }

        /// <summary>
        /// Raised when the last client has gone.
        /// </summary>
        public event EventHandler lastClientDisconnectedEvent;

        private void acceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_clients)
                    {
                        m_clients.Add(client);
                    }
                    new Thread(() => serve(client)) { IsBackground = true, Name = "SCS2 client" }.Start();
                }
            }
            catch (SocketException)
            {
                // the listener was stopped
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
                // the listener was stopped before the first accept
            }
        }

        private void serve(TcpClient a_client)
        {
            using (CCoreSCS core = new CCoreSCS())
            using (StreamReader reader = new StreamReader(a_client.GetStream(), Encoding.UTF8))
            using (StreamWriter writer = new StreamWriter(a_client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" })
            {
                try
                {
                    string strLine;
                    while ((strLine = reader.ReadLine()) != null)
                    {
                        string strAnswer;
                        try
                        {
                            strAnswer = CSCSMessage.encode(new[] { CSCSMessage.OK }.Concat(execute(core, CSCSMessage.decode(strLine))).ToArray());
                        }
                        catch (Exception x)
                        {
                            strAnswer = CSCSMessage.encode(CSCSMessage.ERROR, x.Message);
                        }
                        writer.WriteLine(strAnswer);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    // the client went away, or the server was closed while it asked
                }
            }
            bool bLast;
            lock (m_clients)
            {
                m_clients.Remove(a_client);
                bLast = m_clients.Count == 0;
            }
            a_client.Dispose();
            if (bLast)
            {
                lastClientDisconnectedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs one request of a client on its core; the answer's fields after "OK".
        /// </summary>
        private static IEnumerable<string> execute(CCoreSCS a_core, string[] a_request)
        {
            string[] args = a_request[1..];
            switch (a_request[0])
            {
                case "SCM":
                    a_core.setScmTypeName(args[0]);
                    break;
                case "CONNECTION":
                    a_core.connection = args[0];
                    break;
                case "LANGUAGE":
                    a_core.language = args[0];
                    break;
                case "MODULENAME":
                    return new[] { a_core.moduleName };
                case "PARAMS":
                    SortedList<string, string> parameters = new SortedList<string, string>();
                    for (int i = 0; i + 1 < args.Length; i += 2)
                    {
                        parameters[args[i]] = args[i + 1];
                    }
                    a_core.setCommunicationParameters(parameters);
                    break;
                case "GETPARAM":
                    return new[] { a_core.getCommunicationParameter(args[0]) };
                case "PARAMNAMES":
                    return a_core.getCommunicationParameterNames();
                case "CONNECTIONS":
                    return a_core.getPossibleConnections().SelectMany(c => new[] { c.connectionString, c.connectionDisplayName });
                case "CONNECT":
                    a_core.connectToDevice();
                    break;
                case "DISCONNECT":
                    a_core.disconnectFromDevice();
                    break;
                case "ISCONNECTED":
                    return new[] { a_core.isDeviceConnected.ToString() };
                case "READ":
                    a_core.readGroupAsync(args[0], args.Skip(1).Select(id => new CReadWriteParameter() { id = id }).ToList());
                    break;
                case "CYCLIC":
                    a_core.readGroupCyclicRegister(args[0], args.Skip(1).Select(id => new CReadWriteParameter() { id = id }).ToList());
                    break;
                case "WRITE":
                    List<CReadWriteParameter> written = new List<CReadWriteParameter>();
                    for (int i = 1; i + 1 < args.Length; i += 2)
                    {
                        written.Add(new CReadWriteParameter() { id = args[i], data = args[i + 1] });
                    }
                    a_core.writeGroupAsync(args[0], written);
                    break;
                case "STATE":
                    RWParameterErrorEnum error;
                    byte nProgress;
                    a_core.getAsyncGroupState(args[0], out error, out nProgress);
                    return new[] { ((int)error).ToString(CultureInfo.InvariantCulture), nProgress.ToString(CultureInfo.InvariantCulture) };
                case "RESULTS":
                    return a_core.getGroupMembers(args[0]).SelectMany(p => new[] { p.id, ((int)p.errorEnum).ToString(CultureInfo.InvariantCulture), p.errorText, p.data, p.timeStamp.ToString(CultureInfo.InvariantCulture) });
                case "ABORT":
                    a_core.abortAsyncGroupAction(args[0]);
                    break;
                case "CLEAR":
                    a_core.clearGroup(args[0]);
                    break;
                case "CLEARALL":
                    a_core.clearAllGroups();
                    break;
                default:
                    throw new NotSupportedException("Unknown request " + a_request[0]);
            }
            return new string[0];
        }

        public void Dispose()
        {
            m_listener.Stop();
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                {
                    client.Dispose();
                }
            }
            m_portMutex?.Dispose();
            m_portMutex = null;
        }
    }
}
