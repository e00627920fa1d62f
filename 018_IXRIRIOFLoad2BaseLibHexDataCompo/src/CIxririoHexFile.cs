namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using IXRIRIO.Common.Security;
	using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

	/// <summary>
	/// Represents a Ixririo specific hex file derived from binary hex file.
	/// </summary>
	public class CIxririoHexFile : CBinaryHexFile
	{
		#region Constants

		/// <summary>
		/// Determines the extension of this object.
		/// </summary>
		public const string FILE_EXTENSION = ".sam";

		/// <summary>
		/// String part to split different lines of meta data.
		/// </summary>
		internal const string META_DATA_CRLF = "\r\n";

		/// <summary>
		/// String part to split items name and item value in meta data.
		/// </summary>
		internal const string META_DATA_SEPARATOR_TOKEN = "=";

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
			using (BinaryReader reader = new BinaryReader(a_stream))
			{
				// split up with crlf string because this the last string written, so the
				// data are not effected by well known writing different endian types
				string[] strMetaDataLines = reader.ReadString().Split(new string[] { META_DATA_CRLF }, StringSplitOptions.None);

				// but these lines are again splitted with separator string, because there order pattern can change
				// e.g. -->
				//			size=10
				//			crc=4509Fh
				// or
				//			crc=4509Fh
				//			size=10
				string[] strMetaDataValues;
				CIxririoHexFileMetaDataBuilder builder = new CIxririoHexFileMetaDataBuilder();

				foreach (string strMetaData in strMetaDataLines)
				{
					if (!string.IsNullOrEmpty(strMetaData))
					{
						strMetaDataValues = strMetaData.Split(new string[] { META_DATA_SEPARATOR_TOKEN }, StringSplitOptions.None);

						// there should be a value and a key always => 2
						if (strMetaDataValues.Length != 2)
						{
							throw new InvalidOperationException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("InvalidSamFileHeaderData"));
						}

						builder.addItem(strMetaDataValues[0], strMetaDataValues[1]);
					}
				}

				metaDataDic = builder.toDictionary();

				// only new type of SAM files contain the hex blocks count
				if ((metaDataDic != null) && metaDataDic.ContainsKey("HEX_BLOCKS_COUNT"))
				{
					// Assumes the builder maps this key to a CHexBlocksCountMetaDataItem; any
					// other type makes the cast throw.
					int nHexBlocksCount = ((CHexBlocksCountMetaDataItem)metaDataDic["HEX_BLOCKS_COUNT"]).value;
					CHexDataBlockBuilder builderHexDataBlock = new CHexDataBlockBuilder();
					for (int i = 0; i < nHexBlocksCount; i++)
					{
						uint nStartAddress = reader.ReadUInt32();
						int nDataCount = reader.ReadInt32();
						// Rejects negative counts and counts larger than the bytes left, so a
						// corrupt header cannot request an oversized read.
						if ((nDataCount < 0) || (nDataCount > (a_stream.Length - a_stream.Position)))
						{
							throw new System.IO.InvalidDataException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("InvalidSamFileHeaderData"));
						}
						builderHexDataBlock.add(nStartAddress, reader.ReadBytes(nDataCount));
					}
					builderHexDataBlock.flush();
					setHexDataBlocks(builderHexDataBlock.toArray());

					// read the whole stream to check the checksum, because the exact length
					// of the hex content is not known
					a_stream.Seek(0, SeekOrigin.Begin);
					List<byte> data = new List<byte>();
					byte[] abHexData;
					do
					{
						abHexData = reader.ReadBytes(1000);
						data.AddRange(abHexData);
					} while (abHexData.Length == 1000);

					// The CRC runs over the whole file including the two trailing CRC bytes that
					// saveHexFile appended, and a result of 0 is taken as intact.
					if (CCrc16.calculateCrc(data.ToArray()) != 0)
					{
						throw new System.IO.InvalidDataException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("InvalidChecksum"));
					}
				}
				else
				{
					// old style SAM file => only use binary parsing without checksums
					base.loadHexFile(a_stream);
				}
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
				// The file is built in memory first because the CRC over the complete content has
				// to be appended at the end.
				MemoryStream tempStream = new MemoryStream();

				using (BinaryWriter writer = new BinaryWriter(tempStream))
				{
					try
					{
						// SAM file format => first header data in readable strings
						// e.g. -->
						//			size=10
						//			crc=FFFFh
						// than binary data appended
						string strMetaData = string.Empty;

						// Throws if metaDataDic is null; every item's ToString must give
						// "key=value" to be read back by loadHexFile.
						foreach (KeyValuePair<string, IBaseMetaDataItem> pair in metaDataDic)
						{
							strMetaData += pair.Value.ToString() + META_DATA_CRLF;
						}

						// Written as a length-prefixed string, which loadHexFile reads with
						// ReadString.
						writer.Write(strMetaData);
						writer.Flush();
					}
					catch (Exception ex)
					{
						throw new InvalidOperationException("Could not build meta data!", ex);
					}

					// all other previously experienced hex data (see above)
					base.saveHexFile(tempStream);
				}

				// ToArray still works after the writer has disposed the MemoryStream.
				byte[] tempData = tempStream.ToArray();
				// calculate checksum
				ushort nChecksum = CCrc16.calculateCrc(tempData);

				byte[] newData = new byte[tempData.Length + 2];
				Array.Copy(tempData, 0, newData, 0, tempData.Length);
				// BitConverter uses the machine's byte order, which is little-endian on common
				// .NET platforms.
				Array.Copy(BitConverter.GetBytes(nChecksum), 0, newData, tempData.Length, 2);

				a_stream.Write(newData, 0, newData.Length);
			}
		}

		#endregion
	}
}
