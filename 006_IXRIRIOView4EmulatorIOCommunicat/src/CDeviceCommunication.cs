using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

using IXRIRIO.PureBaseTools;

namespace IXRIRIO.EmulatorIOCommunication
{
    /// <summary>
    /// The TCP connection to a device emulator that offers its IOs at an "ip:port" address.
    ///
    /// One exchange is one request and its answer, text lines in UTF-8 ending with "\n", numbers
    /// in the invariant culture, fields divided by '|':
    ///   request:  "SET|name|unit|value" for each input to be written, then "INFO" (title and IO
    ///             list wanted) or "READ" (values only) ends the request.
    ///   answer to INFO: "TITLE|title", one "IO|I or O|name|unit|min|max|decimalPlaces|value" per
    ///             IO (I: input of the emulator, O: output), then "END".
    ///   answer to READ: one "VALUE|I or O|name|unit|value" per IO, then "END".
    ///   "ERROR|message" instead of the answer: the emulator refused the request.
    /// As long as no IO list has been received, a READ is sent as INFO.
    /// </summary>
    public class CDeviceCommunication : IDisposable
    {
        private readonly IPEndPoint m_endPoint;
        private readonly IInvokeObject m_invokeObject;
        private readonly int m_nTimeout;
        private readonly bool m_bKeepConnection;

        private TcpClient m_client;
        private StreamReader m_reader;
        private StreamWriter m_writer;

        private bool m_bConnected;
        private List<IIOInfo> m_iOs = new List<IIOInfo>();

        /// <param name="a_endPoint">The address of the emulator.</param>
        /// <param name="a_invokeObject">The thread that owns the caller's objects; the exchange runs on the calling thread.</param>
        /// <param name="a_nTimeout">Time in milliseconds for connecting and for each answer line.</param>
        /// <param name="a_bKeepConnection">True: the connection stays open between exchanges; false: one connection per exchange.</param>
        public CDeviceCommunication(IPEndPoint a_endPoint, IInvokeObject a_invokeObject, int a_nTimeout, bool a_bKeepConnection)
        {
            m_endPoint = a_endPoint;
            m_invokeObject = a_invokeObject;
            m_nTimeout = a_nTimeout;
            m_bKeepConnection = a_bKeepConnection;
        }

        /// <summary>
        /// The title the emulator gave with its IO list.
        /// </summary>
        public string serverTitle { get; private set; }

        /// <summary>
        /// The IOs of the last IO list received (empty before the first exchange).
        /// </summary>
        public IList<IIOInfo> IOs
        {
            get { return m_iOs.AsReadOnly(); }
        }

        /// <summary>
        /// True while the last exchange succeeded.
        /// </summary>
        public bool isConnected
        {
            get { return m_bConnected; }
        }

        /// <summary>
        /// One exchange with the emulator: sends the values of the given inputs, then reads the
        /// IO list (a_bReadInfo) or the values of all IOs. A failed exchange is tried again
        /// a_nRetries times; after the last failure the connection is closed and the error is
        /// thrown.
        /// </summary>
        public void sendReceive(int a_nRetries = 0, bool a_bReadInfo = false, IList<IIOInfo> a_inputs = null)
        {
            for (int nTry = 0; ; nTry++)
            {
                try
                {
                    exchange(a_bReadInfo || m_iOs.Count == 0, a_inputs);
                    m_bConnected = true;
                    if (m_bKeepConnection == false)
                    {
                        close();
                    }
                    return;
                }
                catch (Exception)
                {
                    close();
                    m_bConnected = false;
                    if (nTry >= a_nRetries)
                    {
                        throw;
                    }
                }
            }
        }

        private void exchange(bool a_bReadInfo, IList<IIOInfo> a_inputs)
        {
            if (m_client == null)
            {
                connect();
            }

            StringBuilder request = new StringBuilder();
            if (a_inputs != null)
            {
                foreach (IIOInfo input in a_inputs)
                {
                    request.Append("SET|").Append(input.name).Append('|').Append(input.unit).Append('|')
                           .Append(input.Value.ToString("r", CultureInfo.InvariantCulture)).Append('\n');
                }
            }
            request.Append(a_bReadInfo ? "INFO" : "READ").Append('\n');
            m_writer.Write(request.ToString());
            m_writer.Flush();

            string strTitle = null;
            List<IIOInfo> newIOs = new List<IIOInfo>();
            while (true)
            {
                string strLine = m_reader.ReadLine();
                if (strLine == null)
                {
                    throw new IOException("The emulator " + m_endPoint + " closed the connection.");
                }

                string[] fields = strLine.Split('|');
                switch (fields[0])
                {
                    case "END":
                        if (a_bReadInfo)
                        {
                            serverTitle = strTitle;
                            m_iOs = newIOs;
                        }
                        return;
                    case "ERROR":
                        throw new InvalidOperationException(strLine.Substring(6));
                    case "TITLE":
                        strTitle = strLine.Substring(6);
                        break;
                    case "IO":
                        checkFieldCount(fields, 8, strLine);
                        newIOs.Add(new CIOInfo(fields[2], fields[3], isInput(fields[1], strLine), parseDouble(fields[4], strLine), parseDouble(fields[5], strLine),
                                               int.Parse(fields[6], NumberStyles.Integer, CultureInfo.InvariantCulture), parseDouble(fields[7], strLine)));
                        break;
                    case "VALUE":
                        checkFieldCount(fields, 5, strLine);
                        bool bIsInput = isInput(fields[1], strLine);
                        IIOInfo iO = m_iOs.FirstOrDefault(x => x.isInput == bIsInput && x.name == fields[2] && x.unit == fields[3]);
                        if (iO != null)
                        {
                            iO.Value = parseDouble(fields[4], strLine);
                        }
                        break;
                    default:
                        throw new InvalidDataException("Unknown answer of the emulator " + m_endPoint + ": " + strLine);
                }
            }
        }

        private void connect()
        {
            TcpClient client = new TcpClient(m_endPoint.AddressFamily);
            try
            {
                if (client.ConnectAsync(m_endPoint.Address, m_endPoint.Port).Wait(m_nTimeout) == false)
                {
                    throw new TimeoutException("The emulator " + m_endPoint + " does not answer.");
                }
            }
            catch (AggregateException ex)
            {
                client.Dispose();
                throw ex.InnerException;
            }
            catch (Exception)
            {
                client.Dispose();
                throw;
            }

            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = m_nTimeout;
            stream.WriteTimeout = m_nTimeout;
            m_client = client;
            m_reader = new StreamReader(stream, new UTF8Encoding(false));
            m_writer = new StreamWriter(stream, new UTF8Encoding(false));
        }

        private void close()
        {
            if (m_client != null)
            {
                m_client.Dispose();
                m_client = null;
                m_reader = null;
                m_writer = null;
            }
        }

        private static bool isInput(string a_strField, string a_strLine)
        {
            if (a_strField == "I") return true;
            if (a_strField == "O") return false;
            throw new InvalidDataException("Unknown IO direction in the answer of the emulator: " + a_strLine);
        }

        private static double parseDouble(string a_strField, string a_strLine)
        {
            double dValue;
            if (double.TryParse(a_strField, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) == false)
            {
                throw new InvalidDataException("No number in the answer of the emulator: " + a_strLine);
            }
            return dValue;
        }

        private static void checkFieldCount(string[] a_fields, int a_nCount, string a_strLine)
        {
            if (a_fields.Length != a_nCount)
            {
                throw new InvalidDataException("Wrong field count in the answer of the emulator: " + a_strLine);
            }
        }

        public void Dispose()
        {
            close();
            m_bConnected = false;
        }
    }
}
