using System;
using System.IO;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	/// <summary>Base class for hex data rows/ entries</summary>
	internal abstract class CBaseHexDataRow
	{
		protected const int HEX_BASE = 16;
		protected const int HEX_NIBBLE = 2;

		/// <summary>Actionary start address</summary>
		internal uint address { get; set; }

		/// <summary>Data array</summary>
		internal Byte[] data { get; set; }
	}

	/// <summary>Base class for hex files (*.hex or *.s19)</summary>
	public abstract class CBaseHexFile
	{
        /// <summary>The file name</summary>
		public String fileName { get; internal set; }

        /// <summary>Getter for internal hex file data blocks</summary>
		public System.Collections.Generic.IList<CHexDataBlock> hexDataBlocks { get; private set; }

        /// <summary>Meta data dictionary</summary>
		public System.Collections.Generic.SortedDictionary<string, MetaData.IBaseMetaDataItem> metaDataDic { get; set; }

        /// <summary>Address range covered by the hex data blocks</summary>
		public CRange range { get; private set; }

		/// <summary>
		/// The meta data dictionary starts out empty, so lookups in it never meet null unless a
		/// caller assigns null.
		/// </summary>
		public CBaseHexFile() { this.metaDataDic = new System.Collections.Generic.SortedDictionary<string, MetaData.IBaseMetaDataItem>(); }

		/// <summary>Standard load hex file function</summary>
		public abstract void loadHexFile(Stream a_stream);

		/// <summary>Standard save hex file function</summary>
		public abstract void saveHexFile(Stream a_stream);

		/// <summary>Gets an alias file name or the filename with extension without path information</summary>
		public String getAliasFileName()
		{
			String strFileName = Path.GetFileName(this.fileName);

			// The alias meta data item, if present, replaces the file name taken from the path.
			if (this.metaDataDic.ContainsKey("ALIAS_FILE_NAME"))
				strFileName = ((MetaData.CAliasFileNameMetaDataItem)this.metaDataDic["ALIAS_FILE_NAME"]).value;
			return strFileName;
		}

		/// <summary>Gets a byte array of the whole hex file range</summary>
		/// <param name="a_nFillByte">Fill up byte for empty items in the array</param>
		public byte[] getBytes(byte a_nFillByte)
		{
			return this.getBytes(this.range.startAddress, this.range.endAddress, a_nFillByte);
		}

		/// <summary>Gets a certain byte array</summary>
		/// <param name="a_nStartAddress">Start address of the byte array</param>
		/// <param name="a_nEndAddress">End address of the byte array</param>
		/// <param name="a_nFillByte">Fill up byte for empty items in the array</param>
		/// <returns>Target array or null, if there are no hex data blocks</returns>
		public byte[] getBytes(uint a_nStartAddress, uint a_nEndAddress, byte a_nFillByte)
		{
			if (this.hexDataBlocks == null || this.hexDataBlocks.Count == 0)
				return null;

			// The inclusive range gives its size; for 0x100 to 0x1FF that is 0x100 bytes.
			uint size = a_nEndAddress - a_nStartAddress + 1;
			byte[] dataBytes = new byte[size];

			for (int i = 0; i < size; i++)
			{
				dataBytes[i] = a_nFillByte;
			}

			foreach (CHexDataBlock hexDataBlock in this.hexDataBlocks)
			{
				// Every block must lie within the requested range, otherwise the copy offset or
				// length goes out of the array.
				Array.Copy(hexDataBlock.data, 0x00, dataBytes, (int)(hexDataBlock.startAddress - a_nStartAddress), hexDataBlock.data.Length);
			}

			return dataBytes;
		}

		/// <summary>Returns total count of relevant hex file bytes</summary>
		/// <returns>Relevant hex bytes count or 0 if there are no hex data blocks</returns>
		public int getDataBytesCount() 
		{
			int total = 0;
			if (this.hexDataBlocks != null)
			{
				foreach (CHexDataBlock hexDataBlock in this.hexDataBlocks)
				{
					total += hexDataBlock.data.Length;
				}
			}
			return total;
		}

		/// <summary>Returns total count of all hex file bytes, also fills up bytes</summary>
		/// <returns>Total hex bytes count or 0 if there are no hex data blocks</returns>
		public int getTotalBytesCount()
		{
			if (this.hexDataBlocks == null) return 0;

			uint? minAddr = null;
			uint maxAddr = 0x00;
			uint tempMax = 0x00;

			foreach (CHexDataBlock hexDataBlock in this.hexDataBlocks)
			{
				if (!minAddr.HasValue)
					minAddr = hexDataBlock.startAddress;
				else if (minAddr > hexDataBlock.startAddress)
					minAddr = hexDataBlock.startAddress;

				tempMax = hexDataBlock.getEndAddress();

				if (maxAddr < tempMax)
					maxAddr = tempMax;
			}

			// The size spans from the lowest start to the highest end including gaps; blocks
			// 0x00-0x0F and 0x20-0x2F give 0x30.
			return (int)(maxAddr - minAddr + 1);
		}

		/// <summary>Setter for hex file data</summary>
		/// <param name="a_hexDataBlocks">list of hex data blocks, may not be null or empty</param>
		/// <exception cref="System.ArgumentNullException">If array is null or has no items</exception>
		public void setHexDataBlocks(System.Collections.Generic.IList<CHexDataBlock> a_hexDataBlocks)
		{
			if (a_hexDataBlocks == null || a_hexDataBlocks.Count == 0)
				throw new ArgumentNullException("The hex data blocks may not be null or empty!");

			this.hexDataBlocks = a_hexDataBlocks;
			// The range is taken from the first and last list entries, so blocks must be in
			// ascending address order.
			this.range = new CRange(a_hexDataBlocks[0].startAddress, a_hexDataBlocks[a_hexDataBlocks.Count - 1].getEndAddress());
		}
		
		/// <summary>Subdividing hex file data to specified page size</summary>
		/// <param name="a_nBlockSize">Default block size</param>
        /// <param name="a_nGuaranteedPageSize">Minimal block size, needed for covering the two last blocks without equal size</param>
        /// <param name="a_bFillByte">bytes to adjust empty range in first and last block</param>
		/// <returns>first and last page are specially calculated to fit exact starting and ending addresses/ ranges</returns>
		public CHexDataBlock[] splitData(int a_nBlockSize, int a_nGuaranteedPageSize, byte a_bFillByte)
		{
			// Bytes from the previous page border to the first data byte; start 0x1010 with page
			// size 0x100 gives 0x10.
			uint nAbsStartAdr = (this.range.startAddress) % (uint)a_nGuaranteedPageSize; // adjust addresses to page border
			uint nAbsEndAdr = (this.range.endAddress + 1) % (uint)a_nGuaranteedPageSize; // adjust addresses to page border
			// Padding up to the next page border after the end; end 0x10EF with page size 0x100
			// gives 0x10.
			if (nAbsEndAdr > 0) nAbsEndAdr = (uint)a_nGuaranteedPageSize - nAbsEndAdr;
			uint nAbsTotalSize = (uint)this.getTotalBytesCount() + nAbsStartAdr + nAbsEndAdr;

			byte[] dataByteArray = new byte[nAbsTotalSize];
			for (int i = 0; i < dataByteArray.Length; i++)
			{
				// Gaps and padding are always filled with 0xFF, whatever fill byte is passed in.
				dataByteArray[i] = 0xFF;
			}
			int nAbsStartAddress = (int)(this.range.startAddress - nAbsStartAdr);

			if (nAbsStartAddress < 0)
				throw new Exception("The calculated start address is negative!");

			foreach (CHexDataBlock hexDataBlock in this.hexDataBlocks)
			{
				Array.Copy(hexDataBlock.data, 0x00, dataByteArray, hexDataBlock.startAddress - nAbsStartAddress, hexDataBlock.data.Length);
			}

			CHexDataBlock absHexDataBlock = new CHexDataBlock((uint)nAbsStartAddress, dataByteArray);

			return absHexDataBlock.split(a_nBlockSize);
		}
	}

	/// <summary>Class for handling binary hex data blocks. Can be used as a single hex file</summary>
	public class CBinaryHexFile : HexDataComponents.CBaseHexFile
	{
		public const string FILE_EXTENSION = ".bi2";

		public override void loadHexFile(Stream a_stream)
		{
			using (BinaryReader br = new BinaryReader(a_stream))
			{
				CHexDataBlockBuilder builder = new CHexDataBlockBuilder();

				try
				{
					// Reading starts at the current stream position; each record is a 4-byte
					// address, a 4-byte length and that many data bytes.
					Int64 len = a_stream.Length - a_stream.Seek(0, SeekOrigin.Current);
					UInt32 address = 0x0000;
					Int32 size = 0x00;
					while (len > 0)
					{
						address = br.ReadUInt32();
						size = br.ReadInt32();
						builder.add(address, br.ReadBytes(size));
						// Each record takes 8 header bytes plus its data.
						len -= 0x08 + size;
					}
				}
				catch (Exception ex)
				{
					throw new IOException("Could not read from stream!", ex);
				}

				// The last open block is only stored by flush, so without this call the final
				// block is lost.
				builder.flush();

				this.setHexDataBlocks(builder.toArray());
			}
		}

		public override void saveHexFile(Stream a_stream)
		{
			this.saveHexFile(a_stream, 0);
		}

		/// <summary>
		/// A block size of zero or less writes every block as one record; a positive size splits
		/// each block into records of at most that size.
		/// </summary>
		public void saveHexFile(Stream a_stream, int a_nBlockSize)
		{
			if (this.hexDataBlocks != null)
			{
				using (BinaryWriter bw = new BinaryWriter(a_stream))
				{
					HexDataComponents.CHexDataBlock[] splittedBlocks = null;

					try
					{
						foreach (HexDataComponents.CHexDataBlock hexDataBlock in this.hexDataBlocks)
						{
							if (a_nBlockSize > 0)
								splittedBlocks = hexDataBlock.split(a_nBlockSize);
							else
								splittedBlocks = new HexDataComponents.CHexDataBlock[1] { hexDataBlock };

							foreach (HexDataComponents.CHexDataBlock block in splittedBlocks)
							{
								bw.Write(block.startAddress);
								bw.Write(block.data.Length);
								bw.Write(block.data);
							}
						}
					}
					catch (Exception ex)
					{
						throw new InvalidOperationException("Could not build hex data!", ex);
					}
				}
			}
		}
	}
}
