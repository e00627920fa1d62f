/*
 * Stores a byte array as a cold-start image in a fixed file under the user's local application
 * data folder, and reads it back. Speichern serializes the array in memory through the local
 * BinaryFormatter class, which writes binary XML with DataContractSerializer, and then writes
 * those bytes to the file. Laden reads the file through the same class and returns the array
 * together with a status in a SpeicherabbildRegler. The two methods share only the static folder
 * and file paths.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Xml;
 
namespace IXRIRIO.GalvaVio
{
    class ModulDatenaustausch
    {
        public ModulDatenaustausch() { }

        public static class KaltstartabbildAustausch
        {
            /// <summary>
            /// The path ends in a backslash, so it names a folder. Speichern creates the folder
            /// when it is missing; Laden never creates it.
            /// </summary>
            private static string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
       @"\Nordlicht\MibeTor\";

            private static string strFilePath = Path.Combine(strPath, "KaltstartAbbild.bin");

            public static bool Speichern(Byte[] Abbild)
            {
                bool retval = true; // Setzt voraus dass Serialisieren klappt;
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }

                // The image is serialized into memory first, so the previous file is only replaced
                // once serialization has succeeded.
                MemoryStream fs = new MemoryStream();
                try
                {
                    // construct a BinaryFormatter and use it to serialize the data 
                    // to the stream.
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(fs, Abbild);
                    File.WriteAllBytes(strFilePath, fs.ToArray());
                }
                catch (SerializationException e)
                {
                    // Serialize wraps every serializer failure in a SerializationException, so
                    // this catch sees all of them, but exceptions from File.WriteAllBytes are not
                    // caught here and reach the caller.
                    Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                    retval = false;
                }
                finally
                {
                    fs.Close();
                }
                return retval;
            }
            public static ModulDatenaustausch.SpeicherabbildRegler Laden()
            {
                ModulDatenaustausch.SpeicherabbildRegler regler = new ModulDatenaustausch.SpeicherabbildRegler();
                // When no file exists, the result keeps AllesOK and Speicherabbild stays null, so
                // a null array with AllesOK means no stored image.
                regler.Status = ModulDatenaustausch.StatusAbbildAuslesen.AllesOK;
                if (File.Exists(strFilePath))
                {
                    // A FileStream on a file is seekable, which Deserialize relies on because it
                    // rewinds the stream to position 0.
                    FileStream fs = new FileStream(strFilePath, FileMode.Open);
                    try
                    {
                        // Deserialize returns null instead of throwing when reading fails, and the
                        // cast then leaves Speicherabbild null.
                        BinaryFormatter formatter = new BinaryFormatter();

                        // Deserialize the KaltstartAbbild form the file and  
                        // assign the reference to the local variable.
                        regler.Speicherabbild = (byte[])formatter.Deserialize(fs, typeof(byte[]));
                    }
                    catch (SerializationException ex)
                    {
                        Trace.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                        regler.Status = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                   
                }
                return regler;
            }
 
            }
            /// <summary>
            /// Laden returns this struct by value, carrying the loaded array and its status.
            /// </summary>
            public struct SpeicherabbildRegler
            {
                public Byte[] Speicherabbild;
                public StatusAbbildAuslesen Status;
            }
         /// <summary>
         /// AllesOK is 0, so a default SpeicherabbildRegler already reports AllesOK.
         /// </summary>
         public enum StatusAbbildAuslesen
            {
                AllesOK = 0,
                SonstigerFehler = 1,
             }
    }

    /// <summary>
    /// Defined here, not the framework formatter of the same name, it pairs DataContractSerializer
    /// with binary XML readers and writers.
    /// </summary>
    public class BinaryFormatter
    {
        /// <summary>
        /// Writes obj as binary XML and reports every failure as a SerializationException.
        /// </summary>
        public void Serialize(Stream serializationStream, object obj)
        {
            try
            {
                // The contract is taken from the runtime type of obj, so a null obj throws here.
                DataContractSerializer dcs = new DataContractSerializer(obj.GetType());
                // Disposing the writer flushes the binary XML into serializationStream before
                // Serialize returns, so Speichern's fs.ToArray() sees the complete data.
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(serializationStream))
                    dcs.WriteObject(writer, obj);
            }
            catch (Exception e)
            {
                throw new SerializationException(e.Message, e);
            }
        }
        public object Deserialize(Stream serializationStream, Type t)
        {
            try
            {
                // Rewinding means the whole stream is read from its start, which requires a
                // seekable stream.
                serializationStream.Position = 0;
                DataContractSerializer dcs = new DataContractSerializer(t);
                // Max quotas lift the reader's size limits, so large arrays can be read back.
                using (var reader = XmlDictionaryReader.CreateBinaryReader(serializationStream, XmlDictionaryReaderQuotas.Max))
                    return dcs.ReadObject(reader);
            }
            catch (Exception)
            {
                // Every failure, including data of another type than t, becomes null rather than
                // an exception, so callers must check the result for null.
                return null;
            }
        }
    }
}
