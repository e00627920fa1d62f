using System;
using System.IO.Ports;

namespace IXRIRIO.SSP
{
	/// <summary>
	/// Serial port transport: the connection string is the port name ("COM1"), framing is 8N1 with
	/// DTR set.
	/// </summary>
	internal class CRS232SSP : CHardwareSSP
	{
		#region private members
		private SerialPort m_port = null;
		#endregion

		#region constructor

		internal CRS232SSP(CSSP a_SerialSSP)
			: base(a_SerialSSP)
		{
		}
		#endregion

		#region public methods
		internal override void openConnectionInternal()
		{
			// m_port is set only once the port is open; a failed open disposes the port and leaves
			// m_port as it was.
			SerialPort port = new SerialPort(m_SSP.connection, m_SSP.baud, Parity.None, 8, StopBits.One);
			port.DtrEnable = true;
			try
			{
				port.Open();
				// Bytes left in the buffers at opening are dropped.
				port.DiscardInBuffer();
				port.DiscardOutBuffer();
			}
			catch (Exception exception)
			{
				port.Dispose();
				throw new Exception(m_SSP.rm.getString("strUnableToOpenCOMPortException"), exception);
			}
			m_port = port;
		}

		internal override void closeConnectionInternal()
		{
			if (m_port != null)
			{
				m_port.Close();
				m_port.Dispose();
				m_port = null;
			}
		}

		internal override void setTimeout(int a_nTimeout)
		{
			m_port.ReadTimeout = a_nTimeout;
			m_port.WriteTimeout = a_nTimeout;
		}

		internal override bool clearCommunication()
		{
			try
			{
				m_port.DiscardInBuffer();
				m_port.DiscardOutBuffer();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		internal override bool sendData(byte[] a_nData)
		{
			try
			{
				m_port.Write(a_nData, 0, a_nData.Length);
			}
			catch (Exception)
			{
				m_SSP.addLogLine("sendData to device FAILED !", (int)CSSP.eLogLine.TimeLogLine);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads exactly a_nCount bytes; a timeout is reported to the monitor and gives false.
		/// </summary>
		internal override bool receiveData(byte[] a_nArray, uint a_nCount)
		{
			int nRead = 0;
			try
			{
				// Read may return fewer bytes than asked; the loop goes on until a_nCount bytes
				// are in. Example: 10 asked, 4 then 6 arrive.
				while (nRead < a_nCount)
				{
					nRead += m_port.Read(a_nArray, nRead, (int)a_nCount - nRead);
				}
			}
			catch (Exception)
			{
				m_SSP.onMonitorTimeout();
				m_SSP.addLogLine("receiveData from device FAILED !", (int)CSSP.eLogLine.TimeLogLine);
				return false;
			}
			return true;
		}
		#endregion
	}
}
