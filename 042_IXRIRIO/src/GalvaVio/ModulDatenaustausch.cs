/*
 * Saves and loads a raw byte array to the fixed file KaltstartAbbild.bin under the local
 * application data folder. Speichern creates the folder if needed, overwrites the file, and
 * returns false only when writing throws an IOException. Laden reads the whole file into a
 * SpeicherabbildRegler, whose Status reports read errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;


namespace IXRIRIO.GalvaVio
{
    internal class ModulDatenaustausch
    {
        public ModulDatenaustausch()
        {
        }

        public static class KaltstartabbildAustausch
        {
            #region declarations
            /// <summary>
            /// The folder part is joined by string concatenation, so this single-argument
            /// Path.Combine adds nothing; the trailing backslash marks it as a directory.
            /// </summary>
            static string strPath = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData)
                    + "\\LandeBex\\MibeTor\\");

            static string strFilePath = Path.Combine(strPath, "KaltstartAbbild.bin");
            #endregion

            #region public method
            // Speichert ein Speicherabbild in eine Datei
            public static bool Speichern(byte[] Abbild)
            {
                bool Result = true;

                // The folder must exist before the stream is opened, because FileMode.Create does
                // not create missing directories.
                if (!Directory.Exists(strPath)) Directory.CreateDirectory(strPath);

                // FileMode.Create truncates any existing file, so a null Abbild leaves an empty
                // file and still returns true.
                FileStream FileWrite = new FileStream(strFilePath, FileMode.Create);
                try
                {
                    if (Abbild != null) FileWrite.Write(Abbild, 0, Abbild.Length);
                }
                catch (IOException e)
                {
                    Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                    Result = false;
                }
                finally
                {
                    FileWrite.Close();
                }

                return Result;
            }

            // Liest ein Speicherabbild aus einer Datei
            public static SpeicherabbildRegler Laden()
            {
                // Status starts as AllesOK, so a missing file returns AllesOK with Speicherabbild
                // still null; callers must check the array as well as Status.
                SpeicherabbildRegler Result = new SpeicherabbildRegler();
                Result.Status = StatusAbbildAuslesen.AllesOK;

                if (File.Exists(strFilePath))
                {
                    FileStream FileRead = new FileStream(strFilePath, FileMode.Open);
                    try
                    {
                        MemoryStream Buffer = new MemoryStream();
                        // CopyTo reads to the end of the stream, so the array holds the whole
                        // file.
                        FileRead.CopyTo(Buffer);
                        Result.Speicherabbild = Buffer.ToArray();
                    }
                    catch (IOException e)
                    {
                        Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        Result.Status = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        FileRead.Close();
                    }
                }
                return Result;
            }
            #endregion
        }

        public struct SpeicherabbildRegler
        {
            public byte[] Speicherabbild;
            public StatusAbbildAuslesen Status;
        }

        public enum StatusAbbildAuslesen
        {
            /// <summary>
            /// Because AllesOK is zero, a default SpeicherabbildRegler also reports AllesOK.
            /// </summary>
            AllesOK = 0,
            SonstigerFehler = 1
        };
    }
}
