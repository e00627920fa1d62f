namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Represents a Motorola format hex file.
	/// </summary>
	public class CMotorolaHexFile : CBaseHexFile
	{
		#region Constants

		/// <summary>
		/// Determines the extension of this object.
		/// </summary>
		public const string FILE_EXTENSION = ".mot";

		/// <summary>
		/// Common motorola hex format specifies 32 bytes of data per data row.
		/// </summary>
		private const int DATALENGTH_PER_ROW = 32;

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
				CHexDataBlockBuilder hexDataBlockBuilder = new CHexDataBlockBuilder();
				string strLine = reader.ReadLine();
				while (strLine != null)
				{
					CMotorolaHexDataRow dataRow = new CMotorolaHexDataRow().parseRow(strLine);
					switch (dataRow.recordType)
					{
						case MotorolaRecordType.S1_DATA_2BYTE_ADDR:
						case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
						case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
							{
								// The address is absolute, so no base offset is carried between
								// rows as in the Intel format.
								hexDataBlockBuilder.add(dataRow.address, dataRow.data);
								break;
							}

						case MotorolaRecordType.S0_INFO:
						case MotorolaRecordType.S5_COUNT:
						case MotorolaRecordType.S7_END_4BYTE_ADDR:
						case MotorolaRecordType.S8_END_3BYTE_ADDR:
						case MotorolaRecordType.S9_END_2BYTE_ADDR:
							{
								break;
							}

						default:
							{
								throw new FormatException("Invalid Motorola file format!");
							}
					}

					strLine = reader.ReadLine();
				}

				hexDataBlockBuilder.flush();
				setHexDataBlocks(hexDataBlockBuilder.toArray());
			}
		}

		/*========================================================*/
		/// <summary>
		/// Saves all hex data of this instance to a file specified by the stream.
		/// </summary>
		/// <param name="a_stream">The stream to save hex data in.</param>
		/*--------------------------------------------------------*/
		public override void saveHexFile(Stream a_stream)
		{
			if (hexDataBlocks != null)
			{
				using (StreamWriter writer = new StreamWriter(a_stream))
				{
					// A single record type is used for every row, sized by the highest address
					// written.
					MotorolaRecordType nAddrTypeOfList = getAddressTypeOfList();
					StringBuilder builder = new StringBuilder();

					try
					{
						foreach (CHexDataBlock hexDataBlock in hexDataBlocks)
						{
							builder.Append(buildHexData(hexDataBlock, nAddrTypeOfList));
						}

						builder.AppendLine(new CMotorolaHexDataRow().buildEndOfFileRecord());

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
		/// <returns>Motorola hex records.</returns>
		/*--------------------------------------------------------*/
		private string buildHexData(CHexDataBlock a_hexDataBlock, MotorolaRecordType a_addrTypeOfList)
		{
			StringBuilder builder = new StringBuilder();
			if (a_hexDataBlock != null && a_hexDataBlock.data != null)
			{
				CMotorolaHexDataRow row = new CMotorolaHexDataRow();
				int nListIndex = 0;

				while (nListIndex < a_hexDataBlock.data.Length)
				{
					uint nAddr = (uint)(a_hexDataBlock.startAddress + nListIndex);
					int nDataLength = calculateDataLength(nListIndex, a_hexDataBlock.data.Length);

					byte[] data = new byte[nDataLength];
					Array.Copy(a_hexDataBlock.data, nListIndex, data, 0, nDataLength);

					builder.AppendLine(row.buildHexRecord(nAddr, a_addrTypeOfList, data));
					nListIndex += nDataLength;
				}
			}
			return builder.ToString();
		}

		/*========================================================*/
		/// <summary>
		/// Calculates the data length depending on the list index.
		/// </summary>
		/// <param name="a_nListIndex">The start index in list.</param>
		/// <param name="a_nListLength">Total list length.</param>
		/// <returns>The length of data to write.</returns>
		/*--------------------------------------------------------*/
		private int calculateDataLength(int a_nListIndex, int a_nListLength)
		{
			Debug.Assert(a_nListIndex < a_nListLength, "List index exceeds total data length!");

			// Uses rows of 32 bytes; the final row carries the remainder, e.g. 70 bytes give 32,
			// 32, 6.
			if ((a_nListIndex + CMotorolaHexFile.DATALENGTH_PER_ROW) < a_nListLength)
				return CMotorolaHexFile.DATALENGTH_PER_ROW;

			return a_nListLength - a_nListIndex;
		}

		/*========================================================*/
		/// <summary>
		/// Determines which type of address records to write, depending on the max addressable byte.
		/// </summary>
		/// <returns>Motorola address type.</returns>
		/*--------------------------------------------------------*/
		private MotorolaRecordType getAddressTypeOfList()
		{
			// find highest address
			uint maxAddressIndex = 0;
			int nBlockIndex = 0;
			for (int i = 0; i < hexDataBlocks.Count; i++)
			{
				// Takes the block with the highest start address; with >=, the last block wins a
				// tie. Its end is treated as the highest address overall.
				if (hexDataBlocks[i].startAddress >= maxAddressIndex)
				{
					maxAddressIndex = hexDataBlocks[i].startAddress;
					nBlockIndex = i;
				}
			}

			// find biggest address by highest address + length of block
			maxAddressIndex += (uint)(hexDataBlocks[nBlockIndex].data.Length - 1);

			// find out which datat type to use
			if ((maxAddressIndex & 0xFF000000) > 0)
				return MotorolaRecordType.S3_DATA_4BYTE_ADDR;

			if ((maxAddressIndex & 0xFF0000) > 0)
				return MotorolaRecordType.S2_DATA_3BYTE_ADDR;

			return MotorolaRecordType.S1_DATA_2BYTE_ADDR;
		}

		#endregion
	}
}
