namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;

	/// <summary>
	/// Simple factory for the hex files.
	/// </summary>
	public static class CHexFileFactory
	{
		#region Methods

		/*========================================================*/
		/// <summary>
		/// Creates the desired hex file object by the specified file name.
		/// </summary>
		/// <param name="a_strFileName">File name to create object.</param>
		/// <returns>Hex file object.</returns>
		/*--------------------------------------------------------*/
		public static CBaseHexFile createObject(string a_strFileName)
		{
			string strExtension;
			try
			{
				// FileInfo rejects null, empty or malformed paths, so every such failure is
				// reported as an undetermined format; ToLowerInvariant makes ".HEX" and ".hex" map
				// to the same reader.
				strExtension = new System.IO.FileInfo(a_strFileName).Extension.ToLowerInvariant();
			}
			catch (Exception ex)
			{
				throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("CouldNotDetermineFileFormat"), ex);
			}

			CBaseHexFile hexFile = null;
			// Dispatch uses the extension only and never inspects file content, so a misnamed file
			// reaches the wrong parser and fails there with a format or checksum error.
			switch (strExtension)
			{
				case ".bi2":
					hexFile = new CBinaryHexFile();
					break;

				case CIntelHexFile.FILE_EXTENSION:
					hexFile = new CIntelHexFile();
					break;

				case CMotorolaHexFile.FILE_EXTENSION:
					hexFile = new CMotorolaHexFile();
					break;

				case CIxririoHexFile.FILE_EXTENSION:
					hexFile = new CIxririoHexFile();
					break;

				default:
					throw new FormatException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("FileFormatNotSupported").Replace("$FileExtension$", strExtension));
			}

			// Only the name is stored here; no data is read until loadHexFile is called with a
			// stream.
			hexFile.fileName = a_strFileName;
			return hexFile;
		}

		#endregion
	}
}
