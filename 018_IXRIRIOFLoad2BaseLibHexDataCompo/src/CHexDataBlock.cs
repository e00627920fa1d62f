using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	/// <summary>Hex data block, containing continuous memory ranges</summary>
	public class CHexDataBlock
	{
		private Byte[] m_nDataBytesArray = null;
		private UInt32 m_nStartAddress = 0;

		public CHexDataBlock(UInt32 a_nAddr, Byte[] a_nData)
		{
			this.m_nStartAddress = a_nAddr;
			this.m_nDataBytesArray = a_nData;
		}

        /// <summary>Internal data array</summary>
		public Byte[] data { get { return this.m_nDataBytesArray; } }

        /// <summary>Start address of the hex data block</summary>
		public uint startAddress { get { return this.m_nStartAddress; } }

        /// <summary>Gets the end address</summary>
		public UInt32 getEndAddress() { return (UInt32)((Int64)this.m_nStartAddress + ((Int64)this.m_nDataBytesArray.Length) - 1); }

		/// <summary>Splits hex data block to specified range/ page sizes</summary>
		/// <param name="a_nBlockSize">Default block size</param>
		/// <returns>Hex data blocks array</returns>
		public CHexDataBlock[] split(int a_nBlockSize)
		{
			return this.splitInternal(a_nBlockSize).ToArray();
		}

		/// <summary>Splits hex data block to specified range/ page sizes</summary>
		/// <param name="a_nBlockSize">Default block size</param>
		/// /// <param name="a_nGuaranteedPackageSize">Minimal block size, needed for covering the two last blocks without equal size</param>
		/// /// <param name="a_bFillByte">bytes to adjust empty range in first and last block (the bytes from a_nBlockSize) might be written</param>
		/// <returns>last page is specially calculated to fit exact ending address/ range</returns>
		public CHexDataBlock[] split(int a_nBlockSize, int a_nGuaranteedPackageSize, byte a_bFillByte)
		{
			List<CHexDataBlock> blocks = this.splitInternal(a_nBlockSize);
			if (blocks != null)
			{
				// adjust fill up bytes for the last block
				int lastBlockIdx = blocks.Count - 1;
				CHexDataBlock lastBlock = blocks[lastBlockIdx];
				// x is the fill needed to make the last block a full block size; with a block size
				// of 256 and a last block of 100 bytes it is 156.
				int x = a_nBlockSize - lastBlock.data.Length;
				if (x > 0)
				{
					byte[] dataBytes = new byte[a_nBlockSize];
					for (int i = 0; i < a_nBlockSize; i++)
					{
						dataBytes[i] = a_bFillByte;
					}
					Array.Copy(lastBlock.data, dataBytes, lastBlock.data.Length);
					blocks[lastBlockIdx] = new CHexDataBlock(lastBlock.startAddress, dataBytes);
				}

				// The padded length must be a multiple of the guaranteed size; leftover whole
				// blocks are added after the last block, filled with the fill byte.
				int y = (a_nGuaranteedPackageSize - (m_nDataBytesArray.Length + x) % a_nGuaranteedPackageSize) % a_nGuaranteedPackageSize;
				if (y > 0)
				{
					// The leftover must be a whole number of block sizes, otherwise the padding
					// cannot be built.
					if (y % a_nBlockSize != 0) throw new Exception("Internal error at splitting hex data block!");

					int numAdditionalBlocks = y / a_nBlockSize;
					UInt32 address = lastBlock.startAddress + (UInt32)a_nBlockSize;
					for (int i = 0; i < numAdditionalBlocks; i++)
					{
						var adjBytes = new byte[a_nBlockSize];
						for (int j = 0; j < a_nBlockSize; j++)
						{
							adjBytes[j] = a_bFillByte;
						}
						blocks.Add(new CHexDataBlock(address, adjBytes));
						address += (UInt32)a_nBlockSize;
					}
				}
				
				return blocks.ToArray();
			}
			else
				return null;
		}

		/// <summary>Splits hex data block to specified range/ page sizes</summary>
		/// <param name="a_nBlockSize">Default block size</param>
		/// <returns>List of hex data blocks</returns>
		private List<CHexDataBlock> splitInternal(int a_nBlockSize)
		{
			if (this.m_nDataBytesArray != null)
			{
				List<CHexDataBlock> resultList = new List<CHexDataBlock>();
				if (a_nBlockSize > 0)
				{
					int byteIdx = 0, readByteCnt = 0;
					while (byteIdx < this.m_nDataBytesArray.Length)
					{
						// Full blocks are cut while they fit and the final block takes the rest;
						// 600 bytes with a block size of 256 give 256, 256 and 88.
						if (byteIdx + a_nBlockSize - 1 < this.m_nDataBytesArray.Length)
							readByteCnt = a_nBlockSize;
						else
							readByteCnt = m_nDataBytesArray.Length - byteIdx;

						byte[] tmpByteArray = new byte[readByteCnt];
						Array.Copy(this.m_nDataBytesArray, byteIdx, tmpByteArray, 0, readByteCnt);
						resultList.Add(new CHexDataBlock(this.m_nStartAddress + (UInt32)byteIdx, tmpByteArray));

						byteIdx += readByteCnt;
					}
				}
				else
					resultList.Add(new CHexDataBlock(this.m_nStartAddress, this.m_nDataBytesArray));

				return resultList;
			}
			else
				return null;
		}
	}
}
