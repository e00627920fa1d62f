/*
 * Stores one byte array in a fixed file under the user's local application data folder and reads
 * it back. Speichern serializes it with BinaryFormatter, and Laden deserializes it through a
 * binder that accepts only byte[]. Laden reports the outcome in a SpeicherabbildRegler.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;


namespace IXRIRIO.GalvaVio
{
    /// <summary>
    /// Classes for communicating between MibeTor and Trovis-View4
    /// </summary>
    class ModulDatenaustausch
    {
        public static class KaltstartabbildAustausch
        {
            public static bool Speichern (byte[] Abbild)
            {
                bool blnErfolgreich = true;

                // Creates the folder on first use; FileMode.Create then replaces any earlier file.
                if (!(Directory.Exists (strPath)))
                    Directory.CreateDirectory (strPath);

                // The stream is opened before the try block, so I/O errors throw to the caller;
                // only a SerializationException turns into a false return.
                FileStream SpeichereAbbild = new FileStream (strFilePath, FileMode.Create);
                BinaryFormatter BinaerFormatLaden = new BinaryFormatter ();
                try
                {
                    BinaerFormatLaden.Serialize (SpeichereAbbild, Abbild);
                }
                catch (SerializationException)
                {
                    blnErfolgreich = false;
                }
                finally
                {
                    SpeichereAbbild.Close ();
                }

                return blnErfolgreich;
            }

            public static SpeicherabbildRegler Laden ()
            {
                SpeicherabbildRegler Ergebnis = new SpeicherabbildRegler ();
                // Status starts as AllesOK, so a missing file also reports AllesOK with
                // Speicherabbild left null, and callers must check the array.
                Ergebnis.Status = StatusAbbildAuslesen.AllesOK;

                if (File.Exists (strFilePath))
                {
                    FileStream DateiStrom = new FileStream (strFilePath, FileMode.Open);

                    try
                    {

                        BinaryFormatter DeserialisiereAbbild = new BinaryFormatter ();
                        // The binder makes any stored type other than byte[] raise a
                        // SerializationException, which the catch below turns into
                        // SonstigerFehler.
                        DeserialisiereAbbild.Binder = new NurByteArrayBinder ();
                        Ergebnis.Speicherabbild = (byte[])DeserialisiereAbbild.Deserialize (DateiStrom);
                    }
                    catch (SerializationException)
                    {
                        Ergebnis.Status = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        DateiStrom.Close ();
                    }
                }
                return Ergebnis;
            }

            /// <summary>
            /// Only allows a byte array to be read from the memory image file.
            /// </summary>
            private sealed class NurByteArrayBinder : SerializationBinder
            {
                public override Type BindToType (string assemblyName, string typeName)
                {
                    // Matches on the type name only; the assembly name is ignored.
                    if (typeName == typeof (byte[]).FullName)
                        return typeof (byte[]);

                    throw new SerializationException ("Unerwarteter Typ im Kaltstartabbild: " + typeName);
                }
            }

            /// <summary>
            /// Static fields are initialized in textual order. strFilePath is built from strPath,
            /// so strPath must stay declared first, or Path.Combine would receive null.
            /// </summary>
            static string strPath = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\";
            static string strFilePath = Path.Combine (strPath, "KaltstartAbbild.bin");
        }

        public struct SpeicherabbildRegler
        {
            public Byte[] Speicherabbild;
            public StatusAbbildAuslesen Status;
        }

        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            SonstigerFehler,
        }

    }
}
