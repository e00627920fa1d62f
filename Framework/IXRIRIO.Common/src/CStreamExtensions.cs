using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Stream helpers of the firmware files: appending files, zip archives, and the encryption of
    /// the firmware libraries.
    /// </summary>
    public static class CStreamExtensions
    {
        /// <summary>
        /// Appends the file's bytes at the end; Position is left at the start of the appended bytes.
        /// </summary>
        public static void addFileContent(this Stream a_stream, string a_strFileName)
        {
            long nStart = a_stream.Length;
            a_stream.Position = nStart;
            byte[] content = File.ReadAllBytes(a_strFileName);
            a_stream.Write(content, 0, content.Length);
            a_stream.Position = nStart;
        }

        /// <summary>
        /// Writes a zip archive of the files (each under its name without path); Position is set
        /// back to the start of the archive.
        /// </summary>
        public static void zipFiles(this Stream a_stream, string[] a_strFileNames)
        {
            long nStart = a_stream.Position;
            using (ZipOutputStream zip = new ZipOutputStream(a_stream) { IsStreamOwner = false })
            {
                foreach (string strFileName in a_strFileNames)
                {
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(strFileName)));
                    byte[] content = File.ReadAllBytes(strFileName);
                    zip.Write(content, 0, content.Length);
                    zip.CloseEntry();
                }
                zip.Finish();
            }
            a_stream.Position = nStart;
        }

        /// <summary>
        /// Copies the bytes of the current entry; the target's Position is set to 0.
        /// </summary>
        public static void copyTo(this ZipInputStream a_zipIn, Stream a_target)
        {
            a_zipIn.CopyTo(a_target);
            a_target.Position = 0;
        }

        /// <summary>
        /// The firmware libraries are encrypted with a key that is not available here.
        /// </summary>
        public static void encryptTo(this Stream a_source, Stream a_target)
        {
            throw new NotSupportedException("No key for the firmware library encryption is available.");
        }

        public static void decryptTo(this Stream a_source, Stream a_target)
        {
            throw new NotSupportedException("No key for the firmware library encryption is available.");
        }
    }
}
