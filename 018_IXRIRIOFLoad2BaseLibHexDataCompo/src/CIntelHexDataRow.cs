namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// This class represents a Intel hex data row in the hex file. Also, it is able to
	/// build new intel hex data rows in common intel hex format.
	/// </summary>
	internal class CIntelHexDataRow : CBaseHexDataRow
	{
		#region Constants

		/// <summary>
		/// Record mark of every intel hex data row.
		/// </summary>
		private const char RECORD_MARK = ':';

		/// <summary>
		/// The start or the data length field relative to the data row string.
		/// </summary>
		private const int DATALENGTH_POS = 0;

		/// <summary>
		/// The start of the address field relative to the data row string.
		/// </summary>
		private const int ADDR_POS = 2;

		/// <summary>
		/// The start of the record type field relative to the data row string.
		/// </summary>
		private const int RECORDTYPE_POS = 6;

		/// <summary>
		/// The start of the data field relative to the data row string.
		/// </summary>
		private const int DATA_POS = 8;

		/// <summary>
		/// Number of chars of the data length field.
		/// </summary>
		private const int DATALENGTH_LENGTH = 1;

		/// <summary>
		/// Number of chars of the address field.
		/// </summary>
		private const int ADDR_LENGTH = 2;

		/// <summary>
		/// Number of chars of the record type field.
		/// </summary>
		private const int RECORDTYPE_LENGTH = 1;

		#endregion

		#region Properties

		/*========================================================*/
		/// <summary>
		/// Length of the data length field.
		/// </summary>
		/*--------------------------------------------------------*/
		internal byte dataLength
		{
			get { return m_nDataLength; }
		}

		/*========================================================*/
		/// <summary>
		/// Type of the record.
		/// </summary>
		/*--------------------------------------------------------*/
		internal IntelRecordType recordType
		{
			get { return (IntelRecordType)m_nRecordType; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Total length of data.
		/// </summary>
		private byte m_nDataLength;

		/// <summary>
		/// Type of the record. Type corresponds to content of the data part of the row.
		/// </summary>
		private byte m_nRecordType;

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
			// Byte count 00, address 0000, type 01; the checksum FF makes the byte sum 0x01 + 0xFF
			// wrap to zero.
			return new string(RECORD_MARK, 1) + "00000001FF";
		}

		/*========================================================*/
		/// <summary>
		/// Builds the hex record for extended address. The type of the extended address
		/// record must be specified.
		/// </summary>
		/// <param name="a_nUpperBaseAddr">Upper base address of segment/linear address.</param>
		/// <param name="a_addrTypeOfList">Address type.</param>
		/// <returns>intel hex record.</returns>
		/*--------------------------------------------------------*/
		internal string buildExtendedAddressRecord(ushort a_nUpperBaseAddr, IntelRecordType a_addrTypeOfList)
		{
			byte[] nData = new byte[2];

			switch (a_addrTypeOfList)
			{
				case IntelRecordType.EXT_SEGMENT_ADDR:
					// A segment record holds the paragraph number, which times 16 gives the base,
					// so upper address 0x0001 becomes 0x1000 and encodes a base of 0x10000. The
					// shift drops bits above 16, so only upper values 0 to 0xF survive, which
					// matches the 20-bit range that getAddrTypeOfList uses to choose this type.
					a_nUpperBaseAddr <<= 12;
					nData[0] = (byte)((a_nUpperBaseAddr >> 8) & 0xFF);
					nData[1] = (byte)(a_nUpperBaseAddr & 0xFF);
					break;

				case IntelRecordType.EXT_LINEAR_ADDR:
					// A linear record holds the upper 16 address bits directly, e.g. 0x0002 for a
					// base of 0x20000.
					nData[0] = (byte)((a_nUpperBaseAddr >> 8) & 0xFF);
					nData[1] = (byte)(a_nUpperBaseAddr & 0xFF);
					break;
				default:
					throw new FormatException("Invalid extended address record type!");
			}

			// Extended address records always use address field 0000.
			return buildHexRecord(0, a_addrTypeOfList, nData);
		}

		/*========================================================*/
		/// <summary>
		/// Builds the hex record for the passed address and data. The type of this record must be passed also.
		/// </summary>
		/// <param name="a_nAddr">The address to build hex record.</param>
		/// <param name="a_nRecordType">The record type to build.</param>
		/// <param name="a_nData">The data to build.</param>
		/// <returns>intel hex record.</returns>
		/*--------------------------------------------------------*/
		internal string buildHexRecord(uint a_nAddr, IntelRecordType a_nRecordType, byte[] a_nData)
		{
			try
			{
				StringBuilder builder = new StringBuilder();
				// Only the low 16 bits of the address are written (X4), so callers must pass an
				// offset within the current segment; data longer than 255 bytes would not fit the
				// two-digit length field.
				builder.Append(a_nData.Length.ToString("X2"));
				builder.Append(a_nAddr.ToString("X4"));
				builder.Append(((byte)a_nRecordType).ToString("X2"));
				for (int i = 0; i < a_nData.Length; i++)
				{
					builder.Append(a_nData[i].ToString("X2"));
				}
				// The checksum covers length, address, type and data, but not the leading colon,
				// which is inserted afterwards.
				builder.Append(calculateChecksum(builder.ToString()).ToString("X2"));
				builder.Insert(0, RECORD_MARK);
				return builder.ToString();
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Could not build intel hex record!", ex);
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
				throw new ArgumentException("Calculating checksum of intel hex data row failed!", ex);
			}

			// Two's complement of the byte sum, so all bytes plus the checksum add to 0 mod 256.
			// For example, bytes summing to 0x3C give a checksum of 0xC4.
			nSum = (nSum ^ 0xFFFFFFFF) + 1;
			return (byte)(nSum & 0xFF);
		}

		/*========================================================*/
		/// <summary>
		/// Returns upper base address, specified in record.
		/// </summary>
		/// <returns>Upper base address, specified in record.</returns>
		/*--------------------------------------------------------*/
		internal uint getUpperBaseAddress()
		{
			// Requires at least two data bytes; any record type other than the two extended
			// address types throws.
			uint nUpperBaseAddress = this.data[0];
			nUpperBaseAddress <<= 8;
			nUpperBaseAddress |= this.data[1];

			switch ((IntelRecordType)m_nRecordType)
			{
				case IntelRecordType.EXT_SEGMENT_ADDR:
					{
						// Segment base = value * 16, e.g. 0x1000 gives 0x10000.
						nUpperBaseAddress <<= 4;
						return nUpperBaseAddress;
					}

				case IntelRecordType.EXT_LINEAR_ADDR:
					{
						// Linear base = value << 16, e.g. 0x0002 gives 0x20000.
						nUpperBaseAddress <<= 16;
						return nUpperBaseAddress;
					}

				default:
					throw new FormatException("Invalid intel record type!");
			}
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
				// Includes the checksum byte itself, so a valid row sums to 0 mod 256. A string of
				// odd length makes Substring throw, which yields false here.
				for (int i = 0; i < a_strRowData.Length; i += 2)
				{
					nSum += Convert.ToUInt32(a_strRowData.Substring(i, 2), 16);
				}

				return (nSum & 0xFF) == 0;
			}
			catch
			{
				return false;
			}
		}

		/*========================================================*/
		/// <summary>
		/// Parses a data row of an intel hex file.
		/// </summary>
		/// <param name="a_strRowData">Data row, read from the intel hex data file.</param>
		/*--------------------------------------------------------*/
		internal CIntelHexDataRow parseRow(string a_strRowData)
		{
			// Anything before the first colon is discarded, so leading whitespace or junk is
			// tolerated.
			a_strRowData = removeRecordMark(a_strRowData);

			// The checksum is verified before the fields are parsed, so a bad row is always
			// reported as an InvalidDataException and never as a FormatException.
			if (!isChecksumCorrect(a_strRowData))
			{
				throw new InvalidDataException("Invalid checksum in intel hex file found!");
			}

			try
			{
				// Any parse failure here, including a data length larger than the row, is turned
				// into a FormatException.
				processRowData(a_strRowData);
			}
			catch
			{
				throw new FormatException("Corrupted intel hex data row!");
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
			// Fixed layout after the colon: length 2 chars, address 4, type 2, then data starting
			// at char 8.
			m_nDataLength = Convert.ToByte(a_strRowData.Substring(DATALENGTH_POS, DATALENGTH_LENGTH * 2), 16);
			address = Convert.ToUInt32(a_strRowData.Substring(ADDR_POS, ADDR_LENGTH * 2), 16);
			m_nRecordType = Convert.ToByte(a_strRowData.Substring(RECORDTYPE_POS, RECORDTYPE_LENGTH * 2), 16);

			data = new byte[m_nDataLength];
			for (int i = 0; i < m_nDataLength; i++)
			{
				data[i] = Convert.ToByte(a_strRowData.Substring((DATA_POS + (i * 2)), 2), 16);
			}
		}

		/*========================================================*/
		/// <summary>
		/// Removes the record mark of this data row.
		/// </summary>
		/// <param name="a_strRowData">The string to remove record mark.</param>
		/// <returns>Row data without record mark.</returns>
		/*--------------------------------------------------------*/
		private string removeRecordMark(string a_strRowData)
		{
			int nIndex = a_strRowData.IndexOf(RECORD_MARK);
			if (nIndex < 0)
			{
				throw new FormatException("Corrupted intel hex data row!");
			}

			return a_strRowData.Remove(0, nIndex + 1);
		}

		#endregion
	}
}
