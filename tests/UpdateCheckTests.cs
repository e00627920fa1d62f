using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXRIRIO.SIT;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The update check of SITEx against an update server played by the test on 127.0.0.1.
    /// </summary>
    [Collection("LocalServers")]
    public class UpdateCheckTests : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Thread m_thread;
        private readonly string m_strAddress;
        private readonly List<string> m_requests = new List<string>();
        /// <summary>
        /// Each test sets status and answer before its request; the server thread reads them for
        /// every request it answers.
        /// </summary>
        private int m_nStatus = 200;
        private string m_strAnswer = "";

        public UpdateCheckTests()
        {
            // HttpListener prefixes must end with "/"; the free port keeps parallel runs from
            // sharing an address.
            m_strAddress = "http://127.0.0.1:" + getFreePort() + "/update/";
            m_listener.Prefixes.Add(m_strAddress);
            m_listener.Start();
            // A background thread does not keep the test process alive once the tests end.
            m_thread = new Thread(serve) { IsBackground = true };
            m_thread.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private static int getFreePort()
        {
            // Port 0 lets the system choose an unused port, which is released again so that
            // another listener can take it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int nPort = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return nPort;
        }

        private void serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_listener.GetContext();
                    // The server thread adds while a test reads the list, so adding is done under
                    // the lock.
                    lock (m_requests)
                    {
                        m_requests.Add(context.Request.Url.Query);
                    }
                    byte[] body = Encoding.UTF8.GetBytes(m_strAnswer);
                    context.Response.StatusCode = m_nStatus;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    // Closing the response ends each request, so the client gets its answer before
                    // the next GetContext.
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        [Fact]
        public void newerVersionOnTheServerIsOfferedWithItsPage()
        {
            m_strAnswer = "Version=4.8\r\nWebPage=https://downloads.example/program\r\nDisplayName=The Program\r\n";

            CUpdateInfo update = new COnlineUpdateManager(m_strAddress).getAvailableUpdate("Program Positioner", new Version(4, 7, 0, 0));

            Assert.NotNull(update);
            Assert.Equal("https://downloads.example/program", update.webPage);
            Assert.Equal("The Program", update.displayName);
            // The project name is sent as a query parameter with its space escaped as %20.
            Assert.Equal(new[] { "?project=Program%20Positioner" }, m_requests);
        }

        [Theory]
        [InlineData("4.7", "4.7.0.0", false)]
        [InlineData("4.7.0.0", "4.7", false)]
        [InlineData("4.6.9", "4.7.0.0", false)]
        [InlineData("4.7.0.1", "4.7", true)]
        [InlineData("4.10", "4.9.0.0", true)]
        public void onlyANewerVersionIsAnUpdate(string a_strServerVersion, string a_strCurrentVersion, bool a_bUpdate)
        {
            // Lower-case keys and "\n" line ends are accepted as well.
            m_strAnswer = "version=" + a_strServerVersion + "\nwebpage=http://downloads.example/\n";

            CUpdateInfo update = new COnlineUpdateManager(m_strAddress).getAvailableUpdate("P", Version.Parse(a_strCurrentVersion));

            // Missing version parts count as 0 and parts are compared as numbers, so 4.10 is newer
            // than 4.9.
            Assert.Equal(a_bUpdate, update != null);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void withoutConfiguredServerThereIsNoUpdateAndNoRequest(string a_strServer)
        {
            m_strAnswer = "Version=9.0\nWebPage=https://downloads.example/\n";

            Assert.Null(new COnlineUpdateManager(a_strServer).getAvailableUpdate("P", new Version(1, 0)));
            // Without a server address no request is made at all.
            Assert.Empty(m_requests);
        }

        [Theory]
        [InlineData(500, "Version=9.0\nWebPage=https://downloads.example/\n")]
        [InlineData(200, "Version=9.0\n")]
        [InlineData(200, "Version=nine\nWebPage=https://downloads.example/\n")]
        [InlineData(200, "Version=9.0\nWebPage=C:\\Windows\\notepad.exe\n")]
        [InlineData(200, "<html>not found</html>")]
        public void serverErrorsAndBadAnswersMeanNoUpdate(int a_nStatus, string a_strAnswer)
        {
            m_nStatus = a_nStatus;
            m_strAnswer = a_strAnswer;

            Assert.Null(new COnlineUpdateManager(m_strAddress).getAvailableUpdate("P", new Version(1, 0)));
            // Each bad answer still costs exactly one request, so none of them is retried.
            Assert.Single(m_requests);
        }

        [Fact]
        public void unreachableServerMeansNoUpdate()
        {
            // The port is free, so nothing answers at this address.
            string strClosed = "http://127.0.0.1:" + getFreePort() + "/update/";

            Assert.Null(new COnlineUpdateManager(strClosed).getAvailableUpdate("P", new Version(1, 0)));
        }

        [Fact]
        public void projectIsAddedToAQueryTheAddressHolds()
        {
            m_strAnswer = "Version=1.0\nWebPage=https://downloads.example/\n";

            new COnlineUpdateManager(m_strAddress + "?channel=release").getAvailableUpdate("P", new Version(1, 0));

            // The project is appended with "&" to a query the address already holds.
            Assert.Equal(new[] { "?channel=release&project=P" }, m_requests);
        }
    }
}
