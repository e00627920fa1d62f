namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Represents an Intel format hex file.
	/// </summary>
	public class CIntelHexFile : CBaseHexFile
	{
		#region Constants

		/// <summary>
		/// Determines the extension of this object.
		/// </summary>
		public const string FILE_EXTENSION = ".hex";

		/// <summary>
		/// Common intel hex format specifies 16 bytes of data per data row.
		/// </summary>
		private const int DATALENGTH_PER_ROW = 16;

		/// <summary>
		/// Common intel hex format specifies 64Kb as data segment.
		/// </summary>
		private const int MAX_SEGMENT_SIZE = 65535;

		#endregion

		#region Methods

		/*========================================================*/
		/// <summary>
		/// Loads the hex file, specified by the stream.
		/// </summary>
		/// <param name="a_stream">The stream to read hex data from.</param>
		/*--------------------------------------------------------*/
		public override void loadHexFile(Stream a_stream)
		{
			// Disposing the reader also closes the caller's stream.
			using (StreamReader reader = new StreamReader(a_stream))
			{
				uint nUpperBaseAddr = 0;
				CHexDataBlockBuilder hexDataBlockBuilder = new CHexDataBlockBuilder();
				string strLine = reader.ReadLine();
				while (strLine != null)
				{
					// Every line must contain a colon and a valid checksum; a blank line throws.
					CIntelHexDataRow dataRow = new CIntelHexDataRow().parseRow(strLine);

					switch (dataRow.recordType)
					{
						case IntelRecordType.DATA:
							{
								// always append to the upper base address
								uint nAddress = nUpperBaseAddr + dataRow.address;
								// The 16-bit row address is added to the last extended address.
								// Before any extended record the base is 0.
								hexDataBlockBuilder.add(nAddress, dataRow.data);

								break;
							}

						case IntelRecordType.EXT_LINEAR_ADDR:
						case IntelRecordType.EXT_SEGMENT_ADDR:
							{
								nUpperBaseAddr = dataRow.getUpperBaseAddress();
								break;
							}

						case IntelRecordType.END_OF_FILE:
						// Start-address and EOF records are ignored, and reading continues past
						// EOF until the stream ends.
						case IntelRecordType.START_LINEAR_ADDR:
						case IntelRecordType.START_SEGMENT_ADDR:
							{
								break;
							}

						default:
							{
								throw new FormatException("Invalid Intel file format!");
							}
					}

					strLine = reader.ReadLine();
				}

				// flush must run before toArray so that the last open block is included.
				hexDataBlockBuilder.flush();
				setHexDataBlocks(hexDataBlockBuilder.toArray());
			}
		}

		/*========================================================*/
		/// <summary>
		/// Saves all hex data of this instance to a file, specified by the stream.
		/// </summary>
		/// <param name="a_stream">The stream to save hex data in.</param>
		/*--------------------------------------------------------*/
		public override void saveHexFile(Stream a_stream)
		{
			// Without blocks nothing is written, and the stream is not closed.
			if (hexDataBlocks != null)
			{
				using (StreamWriter writer = new StreamWriter(a_stream))
				{
					// The address type is chosen once from all blocks, so every block in the file
					// uses the same extended record type.
					IntelRecordType nAddrTypeOfList = getAddrTypeOfList();
					StringBuilder builder = new StringBuilder();

					try
					{
						foreach (CHexDataBlock hexDataBlock in hexDataBlocks)
						{
							builder.Append(buildHexData(hexDataBlock, nAddrTypeOfList));
						}

						builder.AppendLine(new CIntelHexDataRow().buildEndOfFileRecord());

						writer.Write(builder.ToString());
					}
					catch (Exception ex)
					{
						throw new InvalidOperationException("Could not build hex data!", ex);
					}
				}
			}
		}

		/*========================================================*/
		/// <summary>
		/// Builds the content (records) for the passed hex data block and the type of the address data.
		/// </summary>
		/// <param name="a_hexDataBlock">The hex data block.</param>
		/// <param name="a_addrTypeOfList">Address type of hex data block.</param>
		/// <returns>Intel hex records.</returns>
		/*--------------------------------------------------------*/
		private string buildHexData(CHexDataBlock a_hexDataBlock, IntelRecordType a_addrTypeOfList)
		{
			CIntelHexDataRow row = new CIntelHexDataRow();
			StringBuilder builder = new StringBuilder();

			// Splits the start address into the 16-bit row offset and the upper 16 bits used for
			// the first extended address record.
			ushort nLowOffset = (ushort)(a_hexDataBlock.startAddress & 0xFFFF);
			ushort nHighUpperBaseAddr = (ushort)((a_hexDataBlock.startAddress >> 16) & 0xFFFF);

			int nIndexData = 0;
			int nLength = 0;

			// it is possible that the data length is not a multiple of the row length.
			while (nIndexData < a_hexDataBlock.data.Length)
			{
				// write an extended address record, first
				builder.AppendLine(row.buildExtendedAddressRecord(nHighUpperBaseAddr, a_addrTypeOfList));

				// calculate the length of the segment within bounds
				int nSegmentLength = calculateSegmentLength(
					nLowOffset, nIndexData, a_hexDataBlock.data.Length);

				// A segment is filled in rows of at most 16 bytes; the last row takes the
				// remainder.
				while (nLength < nSegmentLength)
				{
					ushort nAddr = (ushort)(nLowOffset + nLength);
					int nDataLength = ((nLength + DATALENGTH_PER_ROW) < nSegmentLength)
							? DATALENGTH_PER_ROW : (nSegmentLength - nLength);

					byte[] data = new byte[nDataLength];
					Array.Copy(a_hexDataBlock.data, nIndexData, data, 0, nDataLength);

					builder.AppendLine(row.buildHexRecord(nAddr, IntelRecordType.DATA, data));

					nLength += nDataLength;
					nIndexData += nDataLength;
				}

				// raise upper base address by one, after every written segment
				nHighUpperBaseAddr++;

				// Every following segment starts at offset 0 of the new 64 KB window.
				nLowOffset = 0;
				nLength = 0;
			}

			return builder.ToString();
		}

		/*========================================================*/
		/// <summary>
		/// Calculates the segment length depending on the current offset.
		/// </summary>
		/// <param name="a_nOffset">The current offset.</param>
		/// <param name="a_nListIndex">The current index of list for data.</param>
		/// <param name="a_nTotalDataLength">Total hex data length.</param>
		/// <returns>Actual segment length.</returns>
		/*--------------------------------------------------------*/
		private int calculateSegmentLength(ushort a_nOffset, int a_nListIndex, int a_nTotalDataLength)
		{
			Debug.Assert(a_nListIndex < a_nTotalDataLength, "List index exceeds total data length!");
			// Number of bytes left up to the end of the 64 KB window: offset 0xFFF0 gives 65535 -
			// 65520 + 1 = 16.
			int nMost = MAX_SEGMENT_SIZE - a_nOffset + 1;
			if ((a_nListIndex + nMost) <= a_nTotalDataLength)
				return nMost;

			return a_nTotalDataLength - a_nListIndex;
		}

		/*========================================================*/
		/// <summary>
		/// Determines which type of address records to write, depending on the max addressable byte.
		/// </summary>
		/// <returns>Segment or linear address type.</returns>
		/*--------------------------------------------------------*/
		private IntelRecordType getAddrTypeOfList()
		{
			foreach (CHexDataBlock hexDataBlock in hexDataBlocks)
			{
				uint nHighestAddr = (uint)(hexDataBlock.startAddress + hexDataBlock.data.Length - 1);

				// Anything above 20 bits (1 MB) cannot be reached with segment records and needs
				// linear ones.
				if (nHighestAddr > 0xFFFFF)
					return IntelRecordType.EXT_LINEAR_ADDR;
			}

			// most hex data files will have addresses under 20bit
			return IntelRecordType.EXT_SEGMENT_ADDR;
		}

		#endregion
	}
}
