namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using ICSharpCode.SharpZipLib.Zip;
	using IXRIRIO.Common.TypeExtensions;

	/// <summary>
	/// Represents a firmware file library.
	/// </summary>
	public class CIxririoHexLibraryFile
	{
		public static string FileExtension => FILE_EXTENSION;

		#region Constants

		/// <summary>
		/// Determines the extension of this object.
		/// </summary>
		private const string FILE_EXTENSION = ".saml";

		#endregion

		#region Methods

		/*========================================================*/
		/// <summary>
		/// Creates the list of sam files from the saml file.
		/// </summary>
		/// <exception cref="FormatException">Invalid file extension.</exception>
		/// <param name="a_strSamlFileName">The name of the file to decompress.</param>
		/// <returns>List of files in the samlfile.</returns>
		/*--------------------------------------------------------*/
		public static CFirmwareFileStorage unsamlFirmwareFiles(string a_strSamlFileName)
		{
			// Checked case-insensitively here, while samlFirmwareFiles compares ".sam"
			// case-sensitively.
			if (new FileInfo(a_strSamlFileName).Extension.ToLowerInvariant() != FILE_EXTENSION)
			{
				throw new FormatException("Bad file name extension!");
			}

			List<CBaseHexFile> hexFiles = new List<CBaseHexFile>();
			using (MemoryStream rawStream = new MemoryStream())
			{
				// decrypt and unzip file
				rawStream.addFileContent(a_strSamlFileName);

				using (MemoryStream encryptedStream = new MemoryStream())
				{
					// The decrypted stream is then read as a zip archive.
					rawStream.decryptTo(encryptedStream);
					using (ZipInputStream zipIn = new ZipInputStream(encryptedStream))
					{
						ZipEntry entry;
						CBaseHexFile baseHexFile = null;
						while ((entry = zipIn.GetNextEntry()) != null)
						{
							// entry.Size is cast to int as the initial capacity; an entry of
							// unknown size (-1) makes this constructor throw.
							using (MemoryStream readStream = new MemoryStream((int)entry.Size))
							{
								zipIn.copyTo(readStream);

								// takes time to find out but is less maintanance comparing with different file patterns
								// always search new, because every file can be loaded with this routine
								baseHexFile = CHexFileFactory.createObject(entry.Name);
								// Depends on copyTo rewinding readStream to position 0 before
								// loading; otherwise the load reads nothing.
								baseHexFile.loadHexFile(readStream);
								hexFiles.Add(baseHexFile);
							}
						}
					}
				}
			}

			return new CFirmwareFileStorage(hexFiles.ToArray(), a_strSamlFileName);
		}

		/*========================================================*/
		/// <summary>
		/// Saves the sam files in one saml file.
		/// </summary>
		/// <param name="a_strSamLibraryName">The name of the saml file.</param>
		/// <param name="a_strFileNames">Name of the files to add in the saml file.</param>
		/// <exception cref="ArgumentException">Bad file format</exception>
		/*--------------------------------------------------------*/
		public static void samlFirmwareFiles(string a_strSamLibraryName, string[] a_strFileNames)
		{
			List<CRange> ranges = new List<CRange>(a_strFileNames.Length);
			foreach (string strFile in a_strFileNames)
			{
				if (new FileInfo(strFile).Extension != ".sam")
				{
					throw new ArgumentException("Bad file format!");
				}

				using (MemoryStream rawStream = new MemoryStream())
				{
					rawStream.addFileContent(strFile);
					CIxririoHexFile hexFile = new CIxririoHexFile();
					hexFile.loadHexFile(rawStream);
					ranges.Add(hexFile.range);
				}
			}

			// All files are loaded first so that overlapping address ranges are rejected before
			// any output is created.
			CRangeLayout.validateRanges(ranges);

			using (MemoryStream rawStream = new MemoryStream())
			{
				rawStream.zipFiles(a_strFileNames);
				// The extension is always appended, so passing "lib.saml" produces
				// "lib.saml.saml".
				using (FileStream encryptedStream = File.Create(a_strSamLibraryName + FILE_EXTENSION))
				{
					rawStream.encryptTo(encryptedStream);
				}
			}
		}

		#endregion
	}
}
