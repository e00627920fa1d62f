namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// This class represents a Motorola hex data row in the hex file. Also, it is able to
	/// build new hex data rows in common Motorola hex format. This data row
	/// consists of records provided by the Motorola hex format.
	/// </summary>
	internal class CMotorolaHexDataRow : CBaseHexDataRow
	{
		#region Constants

		/// <summary>
		/// The start of the record type field relative to the data row string.
		/// </summary>
		private const int RECORDTYPE_POS = 0;

		/// <summary>
		/// The start of the record length field relative to the data row string.
		/// </summary>
		private const int RECORDLENGTH_POS = 2;

		/// <summary>
		/// The start of the address field relative to the data row string.
		/// </summary>
		private const int ADDR_POS = 4;

		/// <summary>
		/// Number of chars of the checksum field.
		/// </summary>
		private const int CHECKSUM_LENGTH = 1;

		/// <summary>
		/// Number of chars of the record length field.
		/// </summary>
		private const int RECORDLENGTH_LENGTH = 1;

		/// <summary>
		/// Number of chars of the record type field.
		/// </summary>
		private const int RECORDTYPE_LENGTH = 1;

		/// <summary>
		/// Address length in bytes.
		/// </summary>
		private const int S1_NUM_OF_ADDR_BYTES = 2;

		/// <summary>
		/// Address length in bytes.
		/// </summary>
		private const int S2_NUM_OF_ADDR_BYTES = 3;

		/// <summary>
		/// Address length in bytes.
		/// </summary>
		private const int S3_NUM_OF_ADDR_BYTES = 4;

		#endregion

		#region Properties

		/*========================================================*/
		/// <summary>
		/// The record type.
		/// </summary>
		/*--------------------------------------------------------*/
		internal MotorolaRecordType recordType
		{
			get { return m_nRecordType; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Record type of the the motorola hex file. Type corresponds to content of the data part of the row.
		/// </summary>
		private MotorolaRecordType m_nRecordType;

		#endregion

		#region Methods

		/*========================================================*/
		/// <summary>
		/// Builds end of file record string.
		/// </summary>
		/// <returns>End of file record.</returns>
		/*--------------------------------------------------------*/
		internal string buildEndOfFileRecord()
		{
			// S9 with byte count 03, address 0000 and checksum FC, the ones' complement of 0x03.
			return "S9030000FC";
		}

		/*========================================================*/
		/// <summary>
		/// Builds the hex record for the passed address and data. The type of this record must be passed also.
		/// </summary>
		/// <param name="a_nAddr">The address to build hex record.</param>
		/// <param name="a_nRecordType">The record type to build.</param>
		/// <param name="a_nData">The data to build.</param>
		/// <returns>Motorola hex record.</returns>
		/*--------------------------------------------------------*/
		internal string buildHexRecord(uint a_nAddr, MotorolaRecordType a_nRecordType, byte[] a_nData)
		{
			try
			{
				StringBuilder builder = new StringBuilder();
				// The record length counts the address bytes, the data and the checksum byte, e.g.
				// S1 with 32 data bytes gives 2 + 32 + 1 = 35 (0x23).
				int recLen = getAddrLength(a_nRecordType) + a_nData.Length + 1;
				builder.Append(recLen.ToString("X2"));
				builder.Append(buildAddressString(a_nAddr, a_nRecordType));
				for (int i = 0; i < a_nData.Length; i++)
				{
					builder.Append(a_nData[i].ToString("X2"));
				}
				// The checksum covers the length, address and data, but not the "Sx" prefix, which
				// is inserted afterwards.
				builder.Append(calculateChecksum(builder.ToString()).ToString("X2"));
				builder.Insert(0, new CMotorolaHexDataRow().convertRecordTypeToString(a_nRecordType));
				return builder.ToString();
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Could not build motorola hex record!", ex);
			}
		}

		/*========================================================*/
		/// <summary>
		/// Calculates the checksum for the given string.
		/// </summary>
		/// <param name="a_strString">The string to calculate checksum.</param>
		/// <returns>The checksum of passed string.</returns>
		/*--------------------------------------------------------*/
		private byte calculateChecksum(string a_strString)
		{
			uint nSum = 0;

			try
			{
				for (int i = 0; i < a_strString.Length; i += 2)
				{
					nSum += Convert.ToUInt32(a_strString.Substring(i, 2), 16);
				}
			}
			catch (Exception ex)
			{
				throw new ArgumentException("Calculating checksum of motorola hex data row failed!", ex);
			}

			// Ones' complement of the low byte of the sum, e.g. a sum of 0x103 gives 0xFC.
			nSum ^= 0xFFFFFFFF;
			return (byte)(nSum & 0xFF);
		}

		/*========================================================*/
		/// <summary>
		/// Converts the given string to matching record type.
		/// </summary>
		/// <param name="a_strRecordType">The string to convert.</param>
		/// <returns>Matching record type.</returns>
		/*--------------------------------------------------------*/
		private MotorolaRecordType convertStringToRecordType(string a_strRecordType)
		{
			switch (a_strRecordType)
			{
				case "S0": return MotorolaRecordType.S0_INFO;
				case "S1": return MotorolaRecordType.S1_DATA_2BYTE_ADDR;
				case "S2": return MotorolaRecordType.S2_DATA_3BYTE_ADDR;
				case "S3": return MotorolaRecordType.S3_DATA_4BYTE_ADDR;
				case "S5": return MotorolaRecordType.S5_COUNT;
				case "S7": return MotorolaRecordType.S7_END_4BYTE_ADDR;
				case "S8": return MotorolaRecordType.S8_END_3BYTE_ADDR;
				case "S9": return MotorolaRecordType.S9_END_2BYTE_ADDR;
			}

			// Unknown types such as S4 or S6 throw here; parseRow turns that into a
			// FormatException.
			throw new ArgumentException();
		}

		/*========================================================*/
		/// <summary>
		/// Converts the given record type to a matching string.
		/// </summary>
		/// <param name="a_recordType">The record type to convert.</param>
		/// <returns>Matching record type string.</returns>
		/*--------------------------------------------------------*/
		private string convertRecordTypeToString(MotorolaRecordType a_recordType)
		{
			switch (a_recordType)
			{
				case MotorolaRecordType.S0_INFO: return "S0";
				case MotorolaRecordType.S1_DATA_2BYTE_ADDR: return "S1";
				case MotorolaRecordType.S2_DATA_3BYTE_ADDR: return "S2";
				case MotorolaRecordType.S3_DATA_4BYTE_ADDR: return "S3";
				case MotorolaRecordType.S5_COUNT: return "S5";
				case MotorolaRecordType.S7_END_4BYTE_ADDR: return "S7";
				case MotorolaRecordType.S8_END_3BYTE_ADDR: return "S8";
				case MotorolaRecordType.S9_END_2BYTE_ADDR: return "S9";
			}

			throw new ArgumentException();
		}

		/*========================================================*/
		/// <summary>
		/// Builds the address string part for a data row depending on the record type.
		/// </summary>
		/// <param name="a_nAddr">Address as uint.</param>
		/// <param name="a_recordType">Record type of data row.</param>
		/// <returns>String of address.</returns>
		/*--------------------------------------------------------*/
		private string buildAddressString(uint a_nAddr, MotorolaRecordType a_recordType)
		{
			switch (a_recordType)
			{
				case MotorolaRecordType.S1_DATA_2BYTE_ADDR:
					return a_nAddr.ToString("X4");

				case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
					return a_nAddr.ToString("X6");

				case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
					return a_nAddr.ToString("X8");
			}

			// Only data record types have an address format here; any other type throws.
			throw new ArgumentException();
		}

		/*========================================================*/
		/// <summary>
		/// Returns the byte length of the address in depending on the record type.
		/// </summary>
		/// <param name="a_recordType">Record type of data row.</param>
		/// <returns>Byte length of the address field.</returns>
		/*--------------------------------------------------------*/
		private int getAddrLength(MotorolaRecordType a_recordType)
		{
			switch (a_recordType)
			{
				case MotorolaRecordType.S1_DATA_2BYTE_ADDR:
					return CMotorolaHexDataRow.S1_NUM_OF_ADDR_BYTES;

				case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
					return CMotorolaHexDataRow.S2_NUM_OF_ADDR_BYTES;

				case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
					return CMotorolaHexDataRow.S3_NUM_OF_ADDR_BYTES;
			}

			throw new ArgumentException();
		}

		/*========================================================*/
		/// <summary>
		/// Checks if the checksum is correct.
		/// </summary>
		/// <param name="a_strRowData">The data row to check checksum.</param>
		/// <returns>Returns true if correct, otherwise false.</returns>
		/*--------------------------------------------------------*/
		private bool isChecksumCorrect(string a_strRowData)
		{
			uint nSum = 0;
			try
			{
				// Starts after the "Sx" prefix. With the ones' complement checksum a valid row
				// sums to 0xFF mod 256.
				for (int i = CMotorolaHexDataRow.RECORDLENGTH_POS; i < a_strRowData.Length; i += 2)
				{
					nSum += Convert.ToUInt32(a_strRowData.Substring(i, 2), 16);
				}

				return (nSum & 0xFF) == 0xFF;
			}
			catch
			{
				return false;
			}
		}

		/*========================================================*/
		/// <summary>
		/// Checks if the given record type is a data record type.
		/// </summary>
		/// <param name="a_recordType">The record type to check.</param>
		/// <returns>True if this is a data record type, otherwise false.</returns>
		/*--------------------------------------------------------*/
		private bool isDataRecord(MotorolaRecordType a_recordType)
		{
			switch (a_recordType)
			{
				case MotorolaRecordType.S1_DATA_2BYTE_ADDR:
				case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
				case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
					return true;

				default:
					return false;
			}
		}

		/*========================================================*/
		/// <summary>
		/// Parses a data row of an Motorola hex file.
		/// </summary>
		/// <param name="a_strRowData">Data row, read from the Motorola hex data file.</param>
		/*--------------------------------------------------------*/
		internal CMotorolaHexDataRow parseRow(string a_strRowData)
		{
			// Unlike the Intel parser, no leading characters are stripped, so the row must begin
			// with "S".
			if (!isChecksumCorrect(a_strRowData))
			{
				throw new InvalidDataException("Invalid checksum in motorola hex file found!");
			}

			try
			{
				processRowData(a_strRowData);
			}
			catch
			{
				throw new FormatException("Corrupted motorola hex data row!");
			}

			return this;
		}

		/*========================================================*/
		/// <summary>
		/// Processes data row. Assigns corresponding attributes.
		/// </summary>
		/// <param name="a_strRowData">The data row to process.</param>
		/*--------------------------------------------------------*/
		private void processRowData(string a_strRowData)
		{
			m_nRecordType = convertStringToRecordType(a_strRowData.Substring(CMotorolaHexDataRow.RECORDTYPE_POS, CMotorolaHexDataRow.RECORDTYPE_LENGTH * 2));

			// Non-data records keep address 0 and no data; their fields are not parsed.
			if (isDataRecord(m_nRecordType))
			{
				int nAddrLength = getAddrLength(m_nRecordType);
				int nRecordLength = Convert.ToInt32(a_strRowData.Substring(CMotorolaHexDataRow.RECORDLENGTH_POS, CMotorolaHexDataRow.RECORDLENGTH_LENGTH * 2), 16);

				address = Convert.ToUInt32(a_strRowData.Substring(CMotorolaHexDataRow.ADDR_POS, nAddrLength * 2), 16);

				// calculate data length by specified total record length and address length
				int nTotLength = nRecordLength - nAddrLength - CMotorolaHexDataRow.CHECKSUM_LENGTH;

				// all offsets consists in 2 chars related to 1 byte
				int nPos = CMotorolaHexDataRow.ADDR_POS + (nAddrLength * 2);

				data = new byte[nTotLength];
				for (int i = 0; i < nTotLength; i++)
				{
					data[i] = Convert.ToByte(a_strRowData.Substring((nPos + (i * 2)), 2), 16);
				}
			}
		}

		#endregion
	}
}
