/*
 * Stores and loads a device's cold-start image as a byte array in a file under the local
 * application data folder. The file uses the binary serialization stream record layout, written
 * and parsed by hand rather than by a formatter. Speichern creates the folder if needed, truncates
 * the file and writes a header, then either a null record or a byte-array record, then an end
 * record. Laden parses that layout and returns the bytes together with a status in a
 * SpeicherabbildRegler. Format errors surface as SerializationException and become a false result
 * or an error status; other I/O exceptions reach the caller.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Text;

namespace IXRIRIO.GalvaVio
{
    class ModulDatenaustausch
    {
        #region Abbildaustausch

        public static class KaltstartabbildAustausch
        {

            /// <summary>
            /// Speichern creates this folder when it is missing; Laden only checks whether the file
            /// exists.
            /// </summary>
            private static string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\IXTADOR-Elektronik\MibeTor\";
            private static string strFilePath = Path.Combine(strPath, "KaltstartAbbild.bin");

            /// <summary>
            /// These record codes are shared by WriteByteArray and ReadByteArray, and changing one
            /// side makes Laden reject files written by the other.
            /// </summary>
            private const byte RecordSerializedStreamHeader = 0;
            private const byte RecordObjectNull = 10;
            private const byte RecordMessageEnd = 11;
            private const byte RecordArraySinglePrimitive = 15;
            private const byte PrimitiveTypeByte = 2;

            /// <summary>
            /// Cold start image is stored/serialized on Disk
            /// </summary>
            /// <param name="Abbild">Cold start image of the device as byte array</param>
            /// <returns>true if no serialization error occurred</returns>
            public static bool Speichern(byte[] Abbild)
            {
                bool bNoExceptionOccured = true;
                if (!Directory.Exists(strPath))
                    Directory.CreateDirectory(strPath);
                
                // FileMode.Create truncates an existing image, so an interrupted write leaves a
                // short file that Laden then reports as an error.
                using (FileStream fs = new FileStream(strFilePath, FileMode.Create))
                {
                    try
                    {
                        WriteByteArray(fs, Abbild);
                    }
                    catch (SerializationException ex)
                    {
                        Trace.WriteLine("Failed to serialize. Reason: " + ex.Message);
                        bNoExceptionOccured = false;
                    }
                }
                return bNoExceptionOccured;
            }

            /// <summary>
            /// Kaltstartabbild is loaded/ deserialized from Disk
            /// </summary>
            /// <returns>The Kaltstartabbild AND OK state, or no abbild and ERROR state</returns>
            public static SpeicherabbildRegler Laden()
            {
                SpeicherabbildRegler stRegler = new SpeicherabbildRegler();
                // Status starts as AllesOK, so a missing file gives AllesOK with a null
                // Speicherabbild, the same result as a stored null image.
                stRegler.Status = StatusAbbildAuslesen.AllesOK;
                if (File.Exists(strFilePath))
                {
                    // Only SerializationException is caught below; a failure to open the file,
                    // such as a locked file, propagates.
                    using (FileStream fs = new FileStream(strFilePath, FileMode.Open))
                    {
                        try
                        {
                            stRegler.Speicherabbild = ReadByteArray(fs);
                        }
                        catch (SerializationException ex)
                        {
                            Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                            // Speicherabbild stays null here because the assignment never
                            // completed.
                            stRegler.Status = StatusAbbildAuslesen.SonstigerFehler;
                        }
                    }
                }
                return stRegler;
            }

            /// <summary>
            /// Writes the byte array in the binary serialization stream format.
            /// </summary>
            private static void WriteByteArray(Stream stream, byte[] data)
            {
                // leaveOpen is true so disposing the writer does not close the stream, which stays
                // owned by the caller's using block.
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
                {
                    writer.Write(RecordSerializedStreamHeader);
                    // The header is four Int32 values: root id (1 for an array, 0 for null),
                    // header id -1, then versions 1 and 0, which with the code byte makes 17
                    // bytes.
                    writer.Write(data == null ? 0 : 1);
                    writer.Write(-1);
                    writer.Write(1);
                    writer.Write(0);
                    if (data == null)
                    {
                        writer.Write(RecordObjectNull);
                    }
                    else
                    {
                        // The array record holds the code, object id 1 matching the root id, the
                        // element count, the element type, and then the raw bytes; for example a
                        // 3-byte image gives 17 + 10 + 3 + 1 end byte = 31 bytes, and null gives
                        // 19.
                        writer.Write(RecordArraySinglePrimitive);
                        writer.Write(1);
                        writer.Write(data.Length);
                        writer.Write(PrimitiveTypeByte);
                        writer.Write(data);
                    }
                    writer.Write(RecordMessageEnd);
                }
            }

            /// <summary>
            /// Reads a byte array written in the binary serialization stream format.
            /// </summary>
            private static byte[] ReadByteArray(Stream stream)
            {
                using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
                {
                    try
                    {
                        if (reader.ReadByte() != RecordSerializedStreamHeader)
                            throw new SerializationException("Invalid stream header.");
                        // Skips the four header integers without checking the root id or the
                        // versions.
                        reader.ReadBytes(16);
                        byte record = reader.ReadByte();
                        // A null record returns at once without reading the end record.
                        if (record == RecordObjectNull)
                            return null;
                        if (record != RecordArraySinglePrimitive)
                            throw new SerializationException("Unexpected record type.");
                        // Skips the object id.
                        reader.ReadInt32();
                        int length = reader.ReadInt32();
                        // A negative length is rejected here before ReadBytes could throw for it.
                        if (reader.ReadByte() != PrimitiveTypeByte || length < 0)
                            throw new SerializationException("Unexpected array type.");
                        byte[] data = reader.ReadBytes(length);
                        // ReadBytes returns fewer bytes at end of stream instead of throwing, so a
                        // truncated payload is caught here; the trailing end record is never read.
                        if (data.Length != length)
                            throw new SerializationException("Unexpected end of stream.");
                        return data;
                    }
                    catch (EndOfStreamException ex)
                    {
                        // Wraps the end-of-stream errors from ReadByte and ReadInt32, so Laden's
                        // single catch covers truncated files.
                        throw new SerializationException(ex.Message, ex);
                    }
                }
            }
        }
        /// <summary>
        /// Laden's result: the image bytes, null when there is no file, a null record or an error,
        /// plus the status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public byte[] Speicherabbild;
            public StatusAbbildAuslesen Status;
        }

        public enum StatusAbbildAuslesen
        {
            AllesOK,
            SonstigerFehler
        }

        #endregion Abbildaustausch
    }//class
}//namespace
