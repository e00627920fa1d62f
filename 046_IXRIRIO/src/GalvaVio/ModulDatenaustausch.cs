/*
 * Saves a byte array to a fixed file under the user's local application data and loads it back
 * through the GalvaVio `BinaryFormatter`. Saving creates the folder when needed and replaces any
 * existing file. Loading reports an error status only for serialization failures. A missing file
 * yields an OK status with a null array.
 */
using System;
using System.IO;
using System.Reflection;

namespace IXRIRIO.GalvaVio
{
    internal class ModulDatenaustausch
    {
        public ModulDatenaustausch()
        {
        }

        public enum StatusAbbildAuslesen { AllesOK, SonstigerFehler };

		public struct SpeicherabbildRegler
		{
			public System.Byte[] Speicherabbild;
			public StatusAbbildAuslesen Status;
		}

        public static class KaltstartabbildAustausch
		{
			/// <summary>
			/// Folder and file path are fixed once, when the class is first used.
			/// </summary>
			private static string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\";
			private static string strFilePath = Path.Combine(strPath, "KaltstartAbbild.bin");

			public static bool Speichern(System.Byte[] Abbild)
			{
				bool DateiErstellt = true;
				// Pfad anlegen, falls er nicht existiert
				if (!Directory.Exists(strPath))
				{
					Directory.CreateDirectory(strPath);
				}
				// `FileMode.Create` truncates an existing file. Only `SerializationException`
				// turns the result to false. Other exceptions propagate, though the stream is
				// still closed.
				System.IO.FileStream fileStream = new System.IO.FileStream(strFilePath, System.IO.FileMode.Create);
				BinaryFormatter formatter = new BinaryFormatter();

                try
                {
				    formatter.Serialize(fileStream, Abbild);
                }
				catch (System.Runtime.Serialization.SerializationException e)
                {
					System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
					DateiErstellt = false;
				}
				finally
                {
					fileStream.Close();
				}

				return DateiErstellt;
			}

			public static SpeicherabbildRegler Laden()
			{
				SpeicherabbildRegler Parameterbilddatei = default(SpeicherabbildRegler);

				Parameterbilddatei.Status = StatusAbbildAuslesen.AllesOK;
				// Without a file, the default struct is returned: status OK and a null array.
				if (System.IO.File.Exists(strFilePath))
				{
					FileStream fileStream = new FileStream(strFilePath, FileMode.Open);
					try
                    {
						BinaryFormatter formatter = new BinaryFormatter();
						// The type to read is taken by reflection from the `Speicherabbild` field,
						// which is `byte[]`.
						MemberInfo[] TypeToDeserialize = typeof(SpeicherabbildRegler).GetMember("Speicherabbild");

						Parameterbilddatei.Speicherabbild = (byte[])formatter.Deserialize(fileStream, ((FieldInfo)TypeToDeserialize[0]).FieldType);
					}
					catch (System.Runtime.Serialization.SerializationException e)
                    {
						System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
						Parameterbilddatei.Status = StatusAbbildAuslesen.SonstigerFehler;
					}
					finally
                    {
						fileStream.Close();
					}
				}

				return Parameterbilddatei;
			}
		}
    }
}
