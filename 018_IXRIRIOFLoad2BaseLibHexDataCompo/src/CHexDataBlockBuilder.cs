using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	/// <summary>Builder class to structure hex data to a valid datablocks array</summary>
	internal class CHexDataBlockBuilder
	{
		private List<CHexDataBlock> m_hexDataBlocksList = new List<CHexDataBlock>();
		private List<byte> m_nByteList = new List<byte>();
		private uint m_nNextValidAddr = 0x00;
		private uint m_nStartAddr = 0x00;

		/// <summary>Adds address and data to a hex data block collection</summary>
		/// <param name="a_nAddr">32bit start address for the following data array</param>
		/// <param name="a_nData">Data bytes array array</param>
		public void add(uint a_nAddr, byte[] a_nData)
		{
			// A null array is ignored; an empty array only moves the expected next address.
			if (a_nData != null) // may at least one byte
			{
				if (this.m_nByteList.Count == 0)
					this.m_nStartAddr = a_nAddr;

				// Data continues the current block only when it starts exactly at the previous
				// end; any gap or step backwards opens a new block.
				if (!this.isAddrInBlock(a_nAddr)) // new block
				{
					this.flush();
					this.m_nByteList = new List<byte>();
					this.m_nStartAddr = a_nAddr;

					m_nNextValidAddr = 0;
				}

				this.m_nByteList.AddRange(a_nData);

				m_nNextValidAddr = a_nAddr + (uint)a_nData.Length;
			}
		}

		/// <summary>Flushes the intermediate data array to a hex data block</summary>
		public void flush()
		{
			// flush does not clear the byte list, so it is only safe right before a new list is
			// started or once at the end.
			if (this.m_nByteList.Count > 0)
				this.m_hexDataBlocksList.Add(new CHexDataBlock(this.m_nStartAddr, this.m_nByteList.ToArray()));
		}

		/// <summary>Checks if a address is in a block</summary>
		/// <param name="a_nAddr">Passed address</param>
		/// <returns>True if is in block, false if not</returns>
		private bool isAddrInBlock(uint a_nAddr)
		{
			if (this.m_nByteList.Count == 0)
				return true;
			else
				return a_nAddr == this.m_nNextValidAddr;
		}

		/// <summary>Return result as hex data block array</summary>
		public CHexDataBlock[] toArray()
		{
			return this.m_hexDataBlocksList.ToArray();
		}
	}
}
