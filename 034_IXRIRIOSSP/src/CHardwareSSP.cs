/*
 * Abstract transport for the SSP protocol: subclasses implement opening, closing, timeouts,
 * purging and raw byte transfer, and use the owning CSSP passed to the constructor for settings
 * and logging.
 */
namespace IXRIRIO.SSP
{
	/// <summary>
	/// Summary description for CHardwareSSP.
	/// </summary>
	internal abstract class CHardwareSSP
	{
		protected CSSP m_SSP = null;

		internal abstract void openConnectionInternal();
		internal abstract void closeConnectionInternal();
		internal abstract void setTimeout(int a_nTimeout);
		internal abstract bool clearCommunication();
		internal abstract bool sendData(byte[] a_nData);
		internal abstract bool receiveData(byte[] a_nArray, uint a_nCount);

		internal CHardwareSSP(CSSP a_SerialSSP)
		{
			m_SSP = a_SerialSSP;
		}
	}
}
