using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIO.EmulatorIOCommunication;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The connection of the emulator IO add-on to a device emulator, played by the test on a
    /// free local port.
    /// </summary>
    [Collection("LocalServers")]
    public class EmulatorIOTests
    {
        /// <summary>
        /// One input and two outputs; Flow exists as both, so only the direction tells the two Flow
        /// entries apart. The last field is the current value, and for Pressure the fields before
        /// it give max 16 and 2 decimal places.
        /// </summary>
        private const string INFO_ANSWER = "TITLE|Pump test bench\nIO|I|Flow|l/h|0|100|1|12.5\nIO|O|Flow|l/h|0|100|1|11.75\nIO|O|Pressure|bar|0|16|2|3.25\nEND\n";

        /// <summary>
        /// The emulator: answers each request (the lines up to INFO or READ) of each accepted
        /// connection with what a_answer gives for it; a null answer closes the connection.
        /// </summary>
        private sealed class CEmulator : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, so parallel runs do not collide; endPoint
            /// reads back the port actually bound.
            /// </summary>
            private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Func<List<string>, string> m_answer;

            public readonly List<List<string>> requests = new List<List<string>>();
            public int connectionCount;

            public CEmulator(Func<List<string>, string> a_answer)
            {
                m_answer = a_answer;
                m_listener.Start();
                // The listener is started before the accept loop runs, so a client that connects
                // at once waits in the backlog instead of being refused.
                Task.Run(run);
            }

            public IPEndPoint endPoint
            {
                get { return (IPEndPoint)m_listener.LocalEndpoint; }
            }

            private void run()
            {
                // Stopping the listener makes AcceptTcpClient throw, which ends the loop. An
                // exception in a connection ends it too, and no later connection is accepted after
                // that.
                try
                {
                    while (true)
                    {
                        // Only one connection is served at a time; the next accept happens only
                        // after this client is closed.
                        using (TcpClient client = m_listener.AcceptTcpClient())
                        {
                            Interlocked.Increment(ref connectionCount);
                            StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                            // No byte order mark, because one would precede the TITLE line of the
                            // first answer.
                            StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
                            List<string> request = new List<string>();
                            string strLine;
                            while ((strLine = reader.ReadLine()) != null)
                            {
                                request.Add(strLine);
                                // SET lines are gathered into the same request as the INFO or READ
                                // that ends it.
                                if (strLine != "INFO" && strLine != "READ") continue;
                                lock (requests) requests.Add(request);
                                string strAnswer = m_answer(request);
                                // A new list, so the request already recorded is not changed
                                // afterwards.
                                request = new List<string>();
                                // Leaving the loop disposes the client, so the device sees the end
                                // of the stream before any END line.
                                if (strAnswer == null) break;
                                writer.Write(strAnswer);
                                writer.Flush();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // listener stopped
                }
            }

            public void Dispose()
            {
                m_listener.Stop();
            }
        }

        [Fact]
        public void firstExchangeGivesTitleAndIOsAndKeepsTheConnection()
        {
            using (CEmulator emulator = new CEmulator(r => r.Last() == "INFO" ? INFO_ANSWER : "VALUE|I|Flow|l/h|12.5\nVALUE|O|Flow|l/h|20.5\nVALUE|O|Pressure|bar|4\nEND\n"))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                devComm.sendReceive(0, true, null);

                Assert.True(devComm.isConnected);
                Assert.Equal("Pump test bench", devComm.serverTitle);
                Assert.Equal(3, devComm.IOs.Count);
                IIOInfo pressure = devComm.IOs.Single(io => io.name == "Pressure");
                Assert.False(pressure.isInput);
                Assert.Equal("bar", pressure.unit);
                Assert.Equal(16, pressure.max);
                Assert.Equal(2, pressure.decimalPlaces);
                Assert.Equal(3.25, pressure.Value);

                devComm.sendReceive();

                // This is the output Flow; the input Flow shares its name.
                Assert.Equal(20.5, devComm.IOs.Single(io => io.name == "Flow" && io.isInput == false).Value);
                // The object taken before the read shows the new value, so the IO objects are
                // updated in place rather than replaced.
                Assert.Equal(4, pressure.Value);
                // Both exchanges used one connection.
                Assert.Equal(1, emulator.connectionCount);
            }
        }

        [Fact]
        public void inputsAreSentInTheInvariantCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 42.25 as "42,25", so a culture-dependent format would show in the
            // request.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (CEmulator emulator = new CEmulator(r => INFO_ANSWER))
                using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
                {
                    devComm.sendReceive(0, true, null);
                    IIOInfo flowInput = devComm.IOs.Single(io => io.isInput);
                    flowInput.Value = 42.25;

                    devComm.sendReceive(0, true, new List<IIOInfo> { flowInput });

                    // The second request holds the SET line ahead of the INFO that closes it.
                    Assert.Equal(new[] { "SET|Flow|l/h|42.25", "INFO" }, emulator.requests[1]);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void aReadBeforeAnyIOListAsksForTheIOList()
        {
            using (CEmulator emulator = new CEmulator(r => r.Last() == "INFO" ? INFO_ANSWER : "END\n"))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                devComm.sendReceive();

                Assert.Equal(new[] { "INFO" }, emulator.requests[0]);
                Assert.Equal(3, devComm.IOs.Count);
            }
        }

        [Fact]
        public void noEmulatorAtTheAddressThrowsAndLeavesItDisconnected()
        {
            // Binds and releases a port so that, most likely, nothing listens on it and the
            // connect is refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IPEndPoint endPoint = (IPEndPoint)listener.LocalEndpoint;
            listener.Stop();

            using (CDeviceCommunication devComm = new CDeviceCommunication(endPoint, null, 1000, true))
            {
                Assert.ThrowsAny<SocketException>(() => devComm.sendReceive(0, true, null));
                Assert.False(devComm.isConnected);
                Assert.Empty(devComm.IOs);
            }
        }

        [Fact]
        public void anErrorAnswerThrowsItsMessageAndKeepsTheIOList()
        {
            // Only the first request is INFO alone; the second also carries a SET line and gets
            // the ERROR answer.
            using (CEmulator emulator = new CEmulator(r => r.Count == 1 ? INFO_ANSWER : "ERROR|unknown input Level\n"))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                devComm.sendReceive(0, true, null);

                InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => devComm.sendReceive(0, true, devComm.IOs.Where(io => io.isInput).ToList()));

                Assert.Equal("unknown input Level", ex.Message);
                Assert.False(devComm.isConnected);
                // The failed exchange drops the connection but keeps the IO list of the first one.
                Assert.Equal(3, devComm.IOs.Count);
            }
        }

        [Fact]
        public void aConnectionClosedBeforeTheEndOfTheAnswerThrows()
        {
            using (CEmulator emulator = new CEmulator(r => null))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                Assert.Throws<IOException>(() => devComm.sendReceive(0, true, null));
                Assert.False(devComm.isConnected);
            }
        }

        [Fact]
        public void aSilentEmulatorTimesOut()
        {
            // An empty answer keeps the connection open without sending anything, so only the
            // timeout ends the wait.
            using (CEmulator emulator = new CEmulator(r => ""))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                Assert.Throws<IOException>(() => devComm.sendReceive(0, true, null));
                Assert.False(devComm.isConnected);
            }
        }

        [Fact]
        public void aRetryOpensANewConnection()
        {
            int nAnswers = 0;
            // The first answer closes the connection, so the retry allowed by the first argument
            // has to open a second one.
            using (CEmulator emulator = new CEmulator(r => Interlocked.Increment(ref nAnswers) == 1 ? null : INFO_ANSWER))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                devComm.sendReceive(1, true, null);

                Assert.True(devComm.isConnected);
                Assert.Equal(2, emulator.connectionCount);
            }
        }

        [Fact]
        public void aMalformedIOLineIsRefused()
        {
            // The value field is not a number.
            using (CEmulator emulator = new CEmulator(r => "TITLE|x\nIO|I|Flow|l/h|0|100|1|many\nEND\n"))
            using (CDeviceCommunication devComm = new CDeviceCommunication(emulator.endPoint, null, 1000, true))
            {
                Assert.Throws<InvalidDataException>(() => devComm.sendReceive(0, true, null));
                // No partial IO list is kept from the refused answer.
                Assert.Empty(devComm.IOs);
            }
        }
    }
}
