using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FENTELOR;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SCS2;
using IXRIRIO.TrovisView4Logic;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The KT protocol library as the logic loads it by its library name: connected to the
    /// communication server (the SCS2 stand-in on 127.0.0.1, its port taken from the server's start
    /// settings) and reading a controller register block through the KT communication module that
    /// the server hosts, over the KT stand-in.
    /// </summary>
    public class KTProtocolLibraryTests : IDisposable
    {
        private const string DATABASE =
            "<KTDatabase>" +
            "<Geraeteliste><Topic>5578_1_150</Topic><Tabelle>T5578_150</Tabelle></Geraeteliste>" +
            "<T5578_150><SPP_ID>14</SPP_ID><Position>7</Position><Typ_SPP>2:2</Typ_SPP></T5578_150>" +
            "</KTDatabase>";

        private readonly string m_strDatabaseFile = Path.Combine(Path.GetTempPath(), "KTProtocolLibraryTests_" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly CServer m_server = new CServer();
        private readonly ISdcBaseGUI m_library;

        /// <summary>
        /// The communication server (the SCS2 stand-in on 127.0.0.1) and the server's start settings
        /// (startKey) that name its port.
        /// </summary>
        internal sealed class CServer : IDisposable
        {
            private readonly CSCS2Server m_server = new CSCS2Server(IPAddress.Loopback, 0);

            public CServer()
            {
                using (CRegistrySettingsKey key = CRegistrySettingsKey.open(true, startKey, true))
                {
                    key.SetValue("SCS2Port", m_server.port);
                    key.SetValue("SCS2Path", "SCS2");
                }
            }

            public string startKey { get; } = "SOFTWARE\\IXRIRIO AG\\Tests\\SCS2_" + Guid.NewGuid().ToString("N");

            public void Dispose()
            {
                m_server.Dispose();
                if (!OperatingSystem.IsWindows())
                {
                    File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IXRIRIO", "Registry", "LocalMachine", "SOFTWARE", "IXRIRIO AG", "Tests", startKey.Substring(startKey.LastIndexOf('\\') + 1) + ".xml"));
                }
            }
        }

        public KTProtocolLibraryTests()
        {
            File.WriteAllText(m_strDatabaseFile, DATABASE);
            // The provider's constructor reads the machine registry, which exists on Windows only;
            // loading a communication library does not use what it reads.
            CWindowsTrovisView4LogicProvider provider = (CWindowsTrovisView4LogicProvider)RuntimeHelpers.GetUninitializedObject(typeof(CWindowsTrovisView4LogicProvider));
            m_library = provider.createCommunicationInterface("IXRIRIO.KTSPPGUI", null);
        }

        public void Dispose()
        {
            m_library.Dispose();
            m_server.Dispose();
            File.Delete(m_strDatabaseFile);
        }

        [Fact]
        public void aRegisterBlockIsReadThroughTheCommunicationServer()
        {
            // the embedded server of the start settings is running (it holds its port's mutex)
            m_library.showServerDialog(false, m_server.startKey);
            m_library.setCommunicationParameters(new SortedList<string, string>() { { "DatabaseFilename", m_strDatabaseFile }, { "Topic", "5578_1_150" } });
            IRemoteClientConnection connection = m_library.remoteClientConnection;
            Assert.True(connection.isServerConnected);
            Assert.True(connection.isLocalConnection);
            connection.connectToDevice();
            try
            {
                Assert.True(connection.isDeviceConnected);
                // the controller: version 250; position 7 is the high byte of register 4003
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(3, 1, new ushort[] { 250 });
                CKTCommPInvoke.EvteRiaPIWriteHRBlock(4003, 2, new ushort[] { 0x3400, 0x0012 });

                CReadWriteParameter parameter = new CReadWriteParameter() { id = "14" };
                connection.readGroupAsync("read", new[] { parameter });
                RWParameterErrorEnum error = RWParameterErrorEnum.OK;
                byte nProgress = 0;
                for (int i = 0; i < 400 && nProgress < 100; i++)
                {
                    connection.getAsyncGroupState("read", out error, out nProgress);
                    Thread.Sleep(50);
                }

                Assert.Equal(100, nProgress);
                Assert.True(error == RWParameterErrorEnum.OK, parameter.errorText);
                Assert.Equal("4660", parameter.data);
            }
            finally
            {
                connection.disconnectFromDevice();
            }
        }
    }
}
