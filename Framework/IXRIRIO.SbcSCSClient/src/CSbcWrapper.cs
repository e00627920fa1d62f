using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using IXRIRIO.CoreSCS;

namespace IXRIRIO.SbcSCSClient
{
    /// <summary>
    /// The line to a communication server over TCP: sends a request and waits for its answer (see
    /// CSCSMessage); one request at a time.
    /// </summary>
    public class CSbcWrapper : IDisposable
    {
        private readonly TcpClient m_client;
        private readonly StreamReader m_reader;
        private readonly StreamWriter m_writer;

        public CSbcWrapper(string a_strAddress, int a_nPort)
        {
            m_client = new TcpClient(a_strAddress, a_nPort);
            NetworkStream stream = m_client.GetStream();
            m_reader = new StreamReader(stream, Encoding.UTF8);
            m_writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>
        /// The fields of the answer after "OK"; an answer "ERROR" throws with the server's message.
        /// </summary>
        public string[] request(params string[] a_fields)
        {
            string strAnswer;
            lock (this)
            {
                m_writer.WriteLine(CSCSMessage.encode(a_fields));
                strAnswer = m_reader.ReadLine();
            }
            if (strAnswer == null)
            {
                throw new IOException("The communication server closed the connection.");
            }
            string[] answer = CSCSMessage.decode(strAnswer);
            if (answer[0] != CSCSMessage.OK)
            {
                throw new Exception(answer.Length > 1 ? answer[1] : "The communication server refused " + a_fields[0] + ".");
            }
            return answer[1..];
        }

        public void Dispose()
        {
            m_client.Dispose();
        }
    }
}
