using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXRIRIO.GalvaVio
{
	class ModulDatenaustausch
	{
		#region IXTADOR-SpeicherplatzAbbild
		public static class KaltstartabbildAustausch
		{
			/// <summary>
			/// Verzeichnis in welchem der SpeicherplatzAbbild abgelegt wird (Kaltstartabbild)
			/// </summary>
			static string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Northwind Devices\CommSCM\";
			/// <summary>
			/// Dateiname in welcher der SpeicherplatzAbbild abgelegt wird (Kaltstartabbild)
			/// </summary>
			static string strFilePath = Path.Combine(strPath, "KaltstartAbbild.bin");
			
			/// <summary>
			/// Funktion zur Speicherung des SpeicherplatzAbbild (Kaltstartabbild)
			/// Legt den SpeicherplatzAbbild in einer Datei in den User-Settings ab
			/// </summary>
			/// <param name="Abbild">SpeicherplatzAbbild</param>
			/// <returns>Nach dem Ausführen TRUE wenn die Sicherung erfolgreich war, sonst FALSE</returns>
			public static bool Speichern(byte[] Abbild)
			{
				// Only a SerializationException gives FALSE. Errors from creating the folder or
				// opening the file are thrown to the caller.
				bool blnReturn = true;

				//Wenn das Verzeichnis noch nicht existiert, anlegen
				if (!Directory.Exists(strPath))
					Directory.CreateDirectory(strPath);

				//Laden zu sichernden Daten
				FileStream fStream = new FileStream(strFilePath, FileMode.Create);
				BinaryFormatter formatter = new BinaryFormatter();

				//Speichern der Daten
				try
				{
					formatter.Serialize(fStream, Abbild);
				}
				catch (SerializationException e)
				{
					Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
					blnReturn = false;
				}
				finally
				{
					// Closing in finally frees the file handle even when Serialize fails, so the
					// next save or load can open the file.
					fStream.Close();
				}

				return blnReturn;
			}

			/// <summary>
			/// Funktion zum laden des SpeicherplatzAbbild (Kaltstartabbild) aus den User-Settings
			/// Lädt den SpeicherplatzAbbild aus einer Datei in den User-Settings
			/// </summary>
			/// <returns>SpeicherplatzAbbild</returns>
			public static SpeicherabbildRegler Laden()
			{
				SpeicherabbildRegler Abbild;
				// Both struct fields are set up front because the struct must be fully assigned
				// before it is returned.
				Abbild.Status = StatusAbbildAuslesen.AllesOK;
				Abbild.Speicherabbild = null;

				// If no file exists, the result is AllesOK with a null Speicherabbild, so callers
				// must check for null even when the status is OK.
				if (File.Exists(strFilePath))
				{
					//Laden der eingestellten Daten
					FileStream fStream = new FileStream(strFilePath, FileMode.Open);
					//Prüfung ob Daten einwandfrei geladen werden konnten
					try
					{
						BinaryFormatter formatter = new BinaryFormatter();
						formatter.Binder = new NurByteArrayBinder();
						Abbild.Speicherabbild = (byte[])formatter.Deserialize(fStream);
					}
					catch (SerializationException e)
					{
						Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
						// On a failed read, Speicherabbild stays null.
						Abbild.Status = StatusAbbildAuslesen.SonstigerFehler;
					}
					finally
					{
						fStream.Close();
					}
				}
				
				return Abbild;
			}

			/// <summary>
			/// Lässt beim Laden nur primitive Daten (byte[]) zu, keine weiteren Typen
			/// </summary>
			private sealed class NurByteArrayBinder : SerializationBinder
			{
				public override Type BindToType(string assemblyName, string typeName)
				{
					// Every type name handed to this binder ends the load with a
					// SerializationException, which Laden reports as SonstigerFehler.
					throw new SerializationException("Unerwarteter Typ: " + typeName);
				}
			}
		}

		public struct SpeicherabbildRegler
		{
			/// <summary>
			/// This is null when there is no file or the read failed.
			/// </summary>
			public byte[] Speicherabbild;
			public StatusAbbildAuslesen Status;
		}

		public enum StatusAbbildAuslesen
		{
			AllesOK,
			SonstigerFehler
		}
		#endregion
	}

}
