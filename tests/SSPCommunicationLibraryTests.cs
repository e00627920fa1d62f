using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TrovisView4Logic;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The SSP protocol library as the logic loads it by its library name, reading over the
    /// emulator pipe served by the fake device of the SSP tests.
    /// </summary>
    public class SSPCommunicationLibraryTests : IDisposable
    {
        /// <summary>
        /// One word parameter A, carried by command CA with read command 01 10 and write command 02
        /// 10, and no response code table.
        /// </summary>
        private const string DATABASE =
            "<TurboDataSet>" +
            "<Table Name=\"Parameters\"><Column Name=\"ID\"/><Column Name=\"TYPE\"/>" +
            "<Row><Item>A</Item><Item>MOTOROLA WORD</Item></Row>" +
            "</Table>" +
            "<Table Name=\"Commands\"><Column Name=\"ID\"/><Column Name=\"STRUCT\"/><Column Name=\"READABLE\"/><Column Name=\"WRITEABLE\"/>" +
            "<Column Name=\"READ_COMMAND\"/><Column Name=\"WRITE_COMMAND\"/><Column Name=\"RESP_CODE_TABLE\"/>" +
            "<Row><Item>CA</Item><Item>A</Item><Item>1</Item><Item>1</Item><Item>01 10</Item><Item>02 10</Item><Item></Item></Row>" +
            "</Table>" +
            "</TurboDataSet>";

        /// <summary>
        /// The suffix gives each test instance its own emulator pipe. "EMULATOR&lt;suffix&gt;" is
        /// served as "IXRIRIO.SSPEmulator&lt;suffix&gt;".
        /// </summary>
        private readonly string m_strSuffix = "_" + Guid.NewGuid().ToString("N");
        private readonly string m_strDatabaseFile = Path.GetTempFileName();
        private readonly ISdcBaseGUI m_library;

        public SSPCommunicationLibraryTests()
        {
            File.WriteAllText(m_strDatabaseFile, DATABASE);
            // The provider's constructor reads the machine registry, which exists on Windows only;
            // loading a communication library does not use what it reads.
            CWindowsTrovisView4LogicProvider provider = (CWindowsTrovisView4LogicProvider)RuntimeHelpers.GetUninitializedObject(typeof(CWindowsTrovisView4LogicProvider));
            // The library is found by its protocol library name alone.
            m_library = provider.createCommunicationInterface("SdcSSP5GUI", null);
            m_library.showServerDialog(true);
            m_library.setCommunicationParameters(new SortedList<string, string>()
            {
                { "Connection", "EMULATOR" + m_strSuffix },
                { "DeviceDatabase", m_strDatabaseFile }
            });
        }

        public void Dispose()
        {
            m_library.Dispose();
            File.Delete(m_strDatabaseFile);
        }

        /// <summary>
        /// Starts an asynchronous group read and polls its progress every 50 ms, at most 200 times
        /// (about 10 s). Progress 100 marks completion.
        /// </summary>
        private CReadWriteParameter readA(out RWParameterErrorEnum a_error)
        {
            IRemoteClientConnection connection = m_library.remoteClientConnection;
            CReadWriteParameter parameter = new CReadWriteParameter() { id = "A" };
            connection.readGroupAsync("read", new CReadWriteParameter[] { parameter });
            byte nProgress = 0;
            a_error = RWParameterErrorEnum.OK;
            for (int i = 0; i < 200 && nProgress < 100; i++)
            {
                connection.getAsyncGroupState("read", out a_error, out nProgress);
                Thread.Sleep(50);
            }
            Assert.Equal(100, nProgress);
            return parameter;
        }

        [Fact]
        public void parameterIsReadThroughTheLibraryOfTheProtocolName()
        {
            using (SSPTests.CFakeDevice device = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator" + m_strSuffix))
            {
                // Payload 00 07 is A = 7 as a big-endian word.
                device.answers.Enqueue(r => SSPTests.answer(r, 1, 0x01, 0x10, 0x00, 0x07));
                // The emulator server is connected before any device connection is made.
                Assert.True(m_library.remoteClientConnection.isServerConnected);
                m_library.remoteClientConnection.connectToDevice();

                RWParameterErrorEnum error;
                CReadWriteParameter parameter = readA(out error);

                Assert.Equal(RWParameterErrorEnum.OK, error);
                Assert.Equal("7", parameter.data);
                // Byte 7 of the request is the command byte, 01 for the read.
                Assert.Equal(0x01, device.requests[0][7]);
            }
        }

        [Fact]
        public void readWithoutDeviceConnectionGivesTheDriversText()
        {
            // No fake device is started and no device connection is made.
            RWParameterErrorEnum error;
            CReadWriteParameter parameter = readA(out error);

            Assert.Equal(RWParameterErrorEnum.ERROR_NOT_CONNECTED, error);
            Assert.Equal("There is no connection to the device.", m_library.getParameterErrorText(parameter));
        }
    }
}
