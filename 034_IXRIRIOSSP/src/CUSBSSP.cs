/*
 * Opens and drives a USB serial device for the owning CSSP through the CFT232RPInvoke wrapper.
 * openConnectionInternal finds the nth device whose description matches, opens it, configures
 * baud, DTR and 8N1, purges it, and stores the handle in m_hDevice. The other methods use that
 * handle, so openConnectionInternal must run first. Transfer methods report failure by logging and
 * returning false rather than throwing.
 */
using System;
using System.Text;
using IXRIRIO.BR;

namespace IXRIRIO.SSP
{
	/// <summary>
	/// Summary description for CUSBSSP.
	/// </summary>
	internal class CUSBSSP : CHardwareSSP
	{
		#region private members
		/// <summary>
		/// IntPtr.Zero means no open device, and closeConnectionInternal checks it so that it
		/// closes the handle only once.
		/// </summary>
		private IntPtr m_hDevice = IntPtr.Zero;
		#endregion

		#region constructor

		internal CUSBSSP(CSSP a_SerialSSP)
			: base(a_SerialSSP)
		{
		}
		#endregion

		#region public methods
		internal override void openConnectionInternal()
		{
			//--- Connection has the form "USBn", where n is the nth occurance of this device in the system
	
			int nDeviceNr = Int32.Parse(m_SSP.connection.Substring(3));  // cut off USB
			int nIndex = -1;
			uint nDeviceCount = 0;

			//--- Check the number of devices connected and if the court device is found
	
			CFT232RPInvoke.FT_STATUS status = CFT232RPInvoke.FT_CreateDeviceInfoList(out nDeviceCount);

			if (CFT232RPInvoke.FT_OK != status)
				throw new Exception(m_SSP.rm.getString("strUnableToOpenUSBPortException"));

			for (int i = 0; i < (int) nDeviceCount; ++i)
			{
				uint nFlags, nType, nID, nLocID;
				StringBuilder strSerial = new StringBuilder(128);
				StringBuilder strDesc = new StringBuilder(128);
				IntPtr hDevice;

				status = CFT232RPInvoke.FT_GetDeviceInfoDetail((uint) i, out nFlags, out nType, out nID, out nLocID, 
					strSerial, strDesc, out hDevice);

			    if ((CFT232RPInvoke.FT_OK == status) && 
					(strDesc.ToString().ToUpper() == "IXRIRIO USB DEVICE"))
			    {
				    // nDeviceNr counts down only on matching devices. For "USB1", the first match
				    // decrements it to 0 and the second match is chosen; non-matching devices and
				    // failed detail queries are skipped.
				    if (0 == nDeviceNr)
				    {
						nIndex = i;
					    break;
				    }

				    --nDeviceNr;
			    }
			}

			//--- Connect to the device with the calculated index
	
			if (nIndex < 0)
				throw new Exception(m_SSP.rm.getString("strUnableToOpenUSBPortException"));

			status = CFT232RPInvoke.FT_Open(nIndex, out m_hDevice);

			if (CFT232RPInvoke.FT_OK != status)
				throw new Exception(m_SSP.rm.getString("strUnableToOpenUSBPortException"));

			// If any configuration step fails, the handle is closed and reset to zero before the
			// exception is rethrown, so a failed open leaves no device open.
			try
			{
				status = CFT232RPInvoke.FT_SetBaudRate(m_hDevice, m_SSP.baud);

				if (CFT232RPInvoke.FT_OK != status)
					throw new Exception(m_SSP.rm.getString("strUSBProtocolException"));

				status = CFT232RPInvoke.FT_SetDtr(m_hDevice);

				if (CFT232RPInvoke.FT_OK != status)
					throw new Exception(m_SSP.rm.getString("strUSBProtocolException"));

				status = CFT232RPInvoke.FT_SetDataCharacteristics(m_hDevice, CFT232RPInvoke.FT_DATA_BITS_8,
					CFT232RPInvoke.FT_STOP_BITS_1, CFT232RPInvoke.FT_PARITY_NONE);

				if (CFT232RPInvoke.FT_OK != status)
					throw new Exception(m_SSP.rm.getString("strUSBProtocolException"));

				// Purging both receive and transmit buffers discards anything queued before
				// configuration finished.
				status = CFT232RPInvoke.FT_Purge(m_hDevice, CFT232RPInvoke.FT_PURGE_RX | CFT232RPInvoke.FT_PURGE_TX);

				if (CFT232RPInvoke.FT_OK != status)
					throw new Exception(m_SSP.rm.getString("strUSBProtocolException"));
			}
			catch (Exception)
			{
				CFT232RPInvoke.FT_Close(m_hDevice);

				m_hDevice = IntPtr.Zero;

				throw;
			}
		}

		internal override void closeConnectionInternal()
		{
			if (IntPtr.Zero != m_hDevice)
			{
				CFT232RPInvoke.FT_Close(m_hDevice);

				m_hDevice = IntPtr.Zero;
			}
		}

		internal override void setTimeout(int a_nTimeout)
		{
			// The same value sets both the read timeout and the write timeout.
			CFT232RPInvoke.FT_STATUS status = CFT232RPInvoke.FT_SetTimeouts(m_hDevice, (uint) a_nTimeout, (uint) a_nTimeout);

			if (CFT232RPInvoke.FT_OK != status)
				throw new Exception(m_SSP.rm.getString("strUSBProtocolException"));
		}

		internal override bool clearCommunication()
		{
			uint nQueueLength = 0;

			CFT232RPInvoke.FT_STATUS status = CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nQueueLength);

			if (CFT232RPInvoke.FT_OK != status)
				return false;

			// Purging happens only when the reported queue length is non-zero; a failed status
			// query or purge returns false instead of throwing.
			if (0 != nQueueLength)
			{
				status = CFT232RPInvoke.FT_Purge(m_hDevice, CFT232RPInvoke.FT_PURGE_RX | CFT232RPInvoke.FT_PURGE_TX);

				if (CFT232RPInvoke.FT_OK != status)
					return false;
			}

			return true;
		}

		internal override bool sendData(byte[] a_nData)
		{
			bool bRes = true;

			uint n = 0;
			
			CFT232RPInvoke.FT_STATUS status = CFT232RPInvoke.FT_Write(m_hDevice, a_nData, (uint) a_nData.Length, out n);
			
			// A short write counts as a failure just like a bad status, so true means every byte
			// of a_nData was written.
			if (CFT232RPInvoke.FT_OK != status || n != a_nData.Length)
			{
				m_SSP.addLogLine("sendData to device FAILED !", (int)CSSP.eLogLine.TimeLogLine);
				bRes = false;
			}

			return (bRes);
		}
        
		internal override bool receiveData(byte[] a_nArray, uint a_nCount)
		{
			bool bRes = true;

			uint n;

			CFT232RPInvoke.FT_STATUS status = CFT232RPInvoke.FT_Read(m_hDevice, a_nArray, a_nCount, out n);

			// A read that returns fewer than a_nCount bytes is treated like a failed status and is
			// reported through onMonitorTimeout before the failure is logged.
			if (CFT232RPInvoke.FT_OK != status || n != a_nCount)
			{
				m_SSP.onMonitorTimeout();
				m_SSP.addLogLine("receiveData from device FAILED !",  (int)CSSP.eLogLine.TimeLogLine);
				bRes = false; 
			}

			return (bRes);
		}
		#endregion
	}
}
