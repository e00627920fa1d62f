using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;

namespace IXRIRIO.SSP
{
	/// <summary>
	/// Transport to a device emulator: the SSP frames go unchanged through the named pipe
	/// "IXRIRIO.SSPEmulator" followed by what the connection string has after "EMULATOR"
	/// ("EMULATOR2" uses "IXRIRIO.SSPEmulator2"). The emulator serves the pipe.
	/// </summary>
	internal class CEmulatorSSP : CHardwareSSP
	{
		#region private members
		internal const string PIPE_NAME = "IXRIRIO.SSPEmulator";
		private const int CONNECT_TIMEOUT = 2000;

		private NamedPipeClientStream m_pipe = null;
		private Thread m_readerThread = null;
		// Bytes received from the emulator and not yet taken by receiveData.
		private Queue<byte> m_received = new Queue<byte>();
		private int m_nTimeout = 1000;
		#endregion

		#region constructor

		internal CEmulatorSSP(CSSP a_SerialSSP)
			: base(a_SerialSSP)
		{
		}
		#endregion

		#region public methods
		internal override void openConnectionInternal()
		{
			NamedPipeClientStream pipe = new NamedPipeClientStream(".", PIPE_NAME + m_SSP.connection.Substring("EMULATOR".Length), PipeDirection.InOut);
			try
			{
				pipe.Connect(CONNECT_TIMEOUT);
			}
			catch (Exception exception)
			{
				pipe.Dispose();
				throw new Exception(m_SSP.rm.getString("strUnableToOpenEmulatorException"), exception);
			}
			lock (m_received)
			{
				m_received.Clear();
			}
			m_pipe = pipe;
			m_readerThread = new Thread(readLoop);
			m_readerThread.IsBackground = true;
			m_readerThread.Start(pipe);
		}

		/// <summary>
		/// Moves everything the emulator sends into the receive queue until the pipe closes.
		/// </summary>
		private void readLoop(object a_pipe)
		{
			NamedPipeClientStream pipe = (NamedPipeClientStream)a_pipe;
			byte[] nBuffer = new byte[256];
			try
			{
				int nCount;
				while ((nCount = pipe.Read(nBuffer, 0, nBuffer.Length)) > 0)
				{
					lock (m_received)
					{
						for (int i = 0; i < nCount; i++)
						{
							m_received.Enqueue(nBuffer[i]);
						}
						Monitor.PulseAll(m_received);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		internal override void closeConnectionInternal()
		{
			if (m_pipe != null)
			{
				m_pipe.Dispose();
				m_pipe = null;
				m_readerThread.Join(CONNECT_TIMEOUT);
				m_readerThread = null;
			}
		}

		internal override void setTimeout(int a_nTimeout)
		{
			m_nTimeout = a_nTimeout;
		}

		internal override bool clearCommunication()
		{
			lock (m_received)
			{
				m_received.Clear();
			}
			return m_pipe != null && m_pipe.IsConnected;
		}

		internal override bool sendData(byte[] a_nData)
		{
			try
			{
				m_pipe.Write(a_nData, 0, a_nData.Length);
				m_pipe.Flush();
			}
			catch (Exception)
			{
				m_SSP.addLogLine("sendData to device FAILED !", (int)CSSP.eLogLine.TimeLogLine);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Waits up to the timeout for a_nCount bytes; a timeout is reported to the monitor and
		/// gives false.
		/// </summary>
		internal override bool receiveData(byte[] a_nArray, uint a_nCount)
		{
			DateTime end = DateTime.Now.AddMilliseconds(m_nTimeout);
			lock (m_received)
			{
				while (m_received.Count < a_nCount)
				{
					int nWait = (int)(end - DateTime.Now).TotalMilliseconds;
					if (nWait <= 0 || !Monitor.Wait(m_received, nWait))
					{
						if (m_received.Count >= a_nCount)
						{
							break;
						}
						m_SSP.onMonitorTimeout();
						m_SSP.addLogLine("receiveData from device FAILED !", (int)CSSP.eLogLine.TimeLogLine);
						return false;
					}
				}
				for (int i = 0; i < a_nCount; i++)
				{
					a_nArray[i] = m_received.Dequeue();
				}
			}
			return true;
		}
		#endregion
	}
}
