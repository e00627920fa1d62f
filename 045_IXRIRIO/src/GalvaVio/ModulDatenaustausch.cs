using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXRIRIO.GalvaVio
{
    /// <summary>
    /// Klasse zur Durchführung des Modul-Datenaustauschs mit der alten Applikation
    /// </summary>
    class ModulDatenaustausch
    {
        // Struktur der Daten, die zwischen alter und neuer Applikation für den Modul-Datenaustausch ausgetauscht werden.
        public struct SpeicherabbildRegler
        {
            /// <summary>
            /// Null when no file exists or when deserialization failed.
            /// </summary>
            public Byte[] Speicherabbild;
            public StatusAbbildAuslesen Status;
        }
        // Status beim Austext vom Speicherabbild der alten Applikation
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            SonstigerFehler
        }

        /// <summary>
        /// Klasse zur Speicherung und Wiedereinlesen des kompletten Speicherabbildes der alten Applikation bei einem Kaltstart.
        /// </summary>
        public static class KaltstartabbildAustausch
        {
            /// <summary>
            /// Methode zum Speicherung des kompletten Speicherabbildes im Profile des Users an einer fest vorgegebenen Stelle.
            /// </summary>
            public static bool Speichern(Byte[] Abbild)
            {
                // Directory or file creation errors are not caught and propagate. FileMode.Create
                // truncates an existing file before serializing, so a failed Serialize leaves it
                // truncated or partial while returning false.
                bool bOK = true;
                if (!Directory.Exists(strPath))
                    Directory.CreateDirectory(strPath);
                Stream fsKaltstartAbbild = new FileStream(strFilePath, FileMode.Create);
                BinaryFormatter binFormatter = new BinaryFormatter();
                try
                {
                    binFormatter.Serialize(fsKaltstartAbbild, Abbild);
                }
                catch (SerializationException)
                {
                    bOK = false;
                }
                finally
                {
                    fsKaltstartAbbild.Close();
                }
                return bOK;
            }

            /// <summary>
            /// Methode zum Einlesen des kompletten Soeicherabbildes der alten Applikation anhand
            /// fester Pfadvorgabe im Profile des Users.
            /// </summary>
            public static SpeicherabbildRegler Laden()
            {
                // A missing file returns AllesOK with a null image, so callers must check for null
                // as well as the status. Only SerializationException maps to SonstigerFehler; a
                // file holding another type makes the cast throw, and I/O errors propagate.
                SpeicherabbildRegler tmpRegler;
                tmpRegler.Speicherabbild = null;
                tmpRegler.Status = StatusAbbildAuslesen.AllesOK;

                if (File.Exists(strFilePath))
                {
                    Stream fsKaltstartAbbild = new FileStream(strFilePath, FileMode.Open);
                    try
                    {
                        BinaryFormatter binFormatter = new BinaryFormatter();
                        tmpRegler.Speicherabbild = (Byte[])binFormatter.Deserialize(fsKaltstartAbbild);
                    }
                    catch (SerializationException)
                    {
                        tmpRegler.Status = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fsKaltstartAbbild.Close();
                    }
                }
                return tmpRegler;
            }
            //Pfad, in dem das zu speichernde Abbild abgelegt wird
            static string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\LandeBex\MibeTor\";
            /// <summary>
            /// Static initializers run in textual order, so strPath must stay declared above this
            /// line. Otherwise it is still null here and Path.Combine throws.
            /// </summary>
            static string strFilePath = Path.Combine(strPath, @"KaltstartAbbild.bin");
        }
    }
}
