/*
 * Packs several firmware library files into one binary pack, and unpacks a pack back into one
 * storage object. A pack is a flat run of records. Each record is an Int32 header length, an Int32
 * data length, then the header bytes and the data bytes. PackageContainer holds one record in
 * memory. Packing reads every input before it writes the pack. Unpacking reads every record first,
 * then writes each data block to a temporary library file and lets CIxririoHexLibraryFile add its
 * content to a CListFirmwareFileStorage.
 */
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    public class CIxririoPackHexLibraryFile
    {
        /// <summary>
        /// Compared against the lowercased extension, so ".SAMP" is also accepted when unpacking;
        /// packLibraryFirmwareFiles does not check the name of the pack it writes.
        /// </summary>
        private const String FILE_EXTENSION = ".samp";

        /// <summary>
        /// Returns one storage object for the whole pack. Each record's data is written to a
        /// temporary ".saml" file and unpacked by CIxririoHexLibraryFile into that storage.
        /// </summary>
        public static IDataStorage unpackLibraryFirmwareFiles(String a_strSampFileName)
        {
            CListFirmwareFileStorage fileStorage = new CListFirmwareFileStorage(a_strSampFileName);
            if (new FileInfo(a_strSampFileName).Extension.ToLowerInvariant() != FILE_EXTENSION)
                throw new FormatException("Bad file name extension!");

            // All records are read into memory and the pack is closed before any temporary file is
            // written.
            List<PackageContainer> packageContainerList = new List<PackageContainer>();
            using (FileStream fileStream = new FileStream(a_strSampFileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream))
                {
                    // Reading stops once the position reaches the stream length. A size field cut
                    // short at the end makes ReadInt32 throw EndOfStreamException.
                    while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
                    {
                        Byte[] headerBytes = null;
                        Byte[] dataBytes = null;
                        try
                        {
                            Int32 intHeaderSize = binaryReader.ReadInt32();
                            Int32 intDataSize = binaryReader.ReadInt32();
                            // A size of zero or less reads nothing and leaves that array null,
                            // which PackageContainer reports as size 0.
                            if (intHeaderSize > 0)
                                headerBytes = binaryReader.ReadBytes(intHeaderSize);
                            if (intDataSize > 0)
                                dataBytes = binaryReader.ReadBytes(intDataSize);

                            PackageContainer packageContainer = new PackageContainer();
                            packageContainer.load(headerBytes, dataBytes);
                            packageContainerList.Add(packageContainer);
                        }
                        catch (Exception exc)
                        {
                            throw exc;
                        }
                    }
                }
            }

            foreach (PackageContainer packageContainer in packageContainerList)
            {
                String strHeader = "";
                if (packageContainer.SizeHeader > 0)
                    strHeader = System.Text.Encoding.UTF8.GetString(packageContainer.Header);
                // Records without data are skipped and add nothing to the storage.
                if (packageContainer.SizeData > 0)
                {
                    try
                    {
                        // A new GUID per record keeps records from overwriting each other in the
                        // temp folder.
                        String strSamlFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + CIxririoHexLibraryFile.FileExtension);
                        using (FileStream fileStream = new FileStream(strSamlFileName, FileMode.Create, FileAccess.Write))
                        {
                            using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                            {
                                binaryWriter.Write(packageContainer.Data);
                                binaryWriter.Flush();
                            }
                        }
                        // The writer has been disposed at this point, so the temporary file is
                        // closed and complete when unsamlFirmwareFiles opens it.
                        fileStorage.Add(CIxririoHexLibraryFile.unsamlFirmwareFiles(strSamlFileName));

                        if (File.Exists(strSamlFileName))
                            File.Delete(strSamlFileName);
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                }
            }

            return fileStorage;
        }

        /// <summary>
        /// Writes the inputs in array order and replaces any existing pack file. The header of
        /// record n is "Package - " plus n with at least two digits: index 3 gives "Package - 03",
        /// and index 120 gives "Package - 120".
        /// </summary>
        public static void packLibraryFirmwareFiles(String a_strSampFileName, String[] a_strSamlFileNames)
        {
            List<PackageContainer> packageContainerList = new List<PackageContainer>();
            Int32 intIndexFile = 0;
            PackageContainer packageContainer;
            foreach (String strSamlFileName in a_strSamlFileNames)
            {
                String strLoadFileName = strSamlFileName;
                FileInfo fileInfo = new FileInfo(strLoadFileName);
                Boolean bTempFile = false;
                // The extension test is case-sensitive. A library file is read as it is, a ".sam"
                // file is converted first, and any other extension throws ArgumentException before
                // the pack is written.
                if (fileInfo.Extension != CIxririoHexLibraryFile.FileExtension)
                {
                    if (fileInfo.Extension != ".sam")
                        throw new ArgumentException("Bad file format!");

                    String strTempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    CIxririoHexLibraryFile.samlFirmwareFiles(strTempFilePath, new String[] { fileInfo.FullName });
                    // The conversion was given the temp path without an extension, and the result
                    // is read from that path plus the library extension.
                    strLoadFileName = strTempFilePath + CIxririoHexLibraryFile.FileExtension;
                    bTempFile = true;
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    memoryStream.addFileContent(strLoadFileName);
                    packageContainer = new PackageContainer();
                    // UTF8Encoding(false) adds no byte order mark, so the header holds only the
                    // label bytes.
                    packageContainer.load(new System.Text.UTF8Encoding(false).GetBytes("Package - " + intIndexFile.ToString("D2")), memoryStream.ToArray());

                    packageContainerList.Add(packageContainer);
                }

                if (bTempFile)
                {
                    if (File.Exists(strLoadFileName))
                        File.Delete(strLoadFileName);
                }
                intIndexFile++;
            }

            // An input that fails has already thrown by this point, so the output file is neither
            // created nor truncated in that case.
            using (FileStream fileStream = new FileStream(a_strSampFileName, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                {
                    foreach (PackageContainer item in packageContainerList)
                    {
                        // This field order must match the reader in unpackLibraryFirmwareFiles.
                        binaryWriter.Write(item.SizeHeader);
                        binaryWriter.Write(item.SizeData);
                        binaryWriter.Write(item.Header);
                        binaryWriter.Write(item.Data);
                    }
                }
            }
        }

        public class PackageContainer
        {
            public Int32 SizeHeader
            {
                get
                {
                    if (Header == null)
                        return 0;
                    return Header.Length;
                }
            }
            public Int32 SizeData
            {
                get
                {
                    if (Data == null)
                        return 0;
                    return Data.Length;
                }
            }
            public Byte[] Header { get; internal set; }
            public Byte[] Data { get; internal set; }

            /// <summary>
            /// Each non-null array is copied, so later changes to the caller's buffer do not reach
            /// the record. A null argument leaves the property unchanged.
            /// </summary>
            public void load(Byte[] a_Header, Byte[] a_Data)
            {
                if (a_Header != null)
                    Header = a_Header.ToArray();
                if (a_Data != null)
                    Data = a_Data.ToArray();
            }
        }
    }
}
