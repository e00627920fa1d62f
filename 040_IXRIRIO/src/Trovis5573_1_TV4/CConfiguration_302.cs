using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Xml.XPath;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_302;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using TrovisDllGemeinsameKlassen;


namespace IXRIRIO.Trovis5573_1_TV4
{
	//////////////////////////////////////////////////////////////////////////
	public static class CConfiguration_302
	{
		#region Database SPP Stuff

		/// <summary>
		/// Fills m_dbSPPTabelle (numeric SPP id to entry) and m_dbEEAdrSPPIds (position to every
		/// SPP id stored there) from the SPP XML database, replacing both dictionaries on every
		/// call. A duplicate SPP_ID makes Add throw ArgumentException, and a non-numeric Position
		/// or SPP_ID throws FormatException, leaving the static tables partly filled.
		/// </summary>
		private static void SPPDictionaryErzeugen(string sPath)
		{
			// The "/../" segment resolves to the parent of sPath, so the database file is expected
			// beside the given directory, not inside it.
			XPathDocument db = new XPathDocument(sPath + "/../" + m_strDataBase);

			// Each SSP_SPP_5573_1_302 element under the root is one record. Its child elements are
			// matched by exact, case-sensitive name, and children with any other name are ignored.
			XPathNodeIterator xmlnodes = db.CreateNavigator().Select("/_KTSPP5573_1/SSP_SPP_5573_1_302");
			// New dictionaries are created before parsing, so a second call discards everything
			// loaded earlier instead of merging.
			m_dbSPPTabelle = new Dictionary<int, IXRIRIO.SdcMemoryModuleKT.DB_ENTRY>();
			m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

			while (xmlnodes.MoveNext())
			{
				IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry = new IXRIRIO.SdcMemoryModuleKT.DB_ENTRY();

				// Only element children are visited, so text or comment nodes inside a record
				// cannot be taken for a field.
				XPathNodeIterator xmlChilds = xmlnodes.Current.SelectChildren(XPathNodeType.Element);

				while (xmlChilds.MoveNext())
				{
					XPathNavigator xmlChild = xmlChilds.Current;

					if (String.Compare(xmlChild.Name, "Position") == 0)
					{
						// Convert.ToInt32 throws FormatException for non-numeric text and returns
						// 0 for a null string.
						dbEntry.nPos = Convert.ToInt32(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Typ_SPP") == 0)
					{
						dbEntry.strType = xmlChild.Value;
					}
					else if (String.Compare(xmlChild.Name, "Online-Read") == 0)
					{
						// Convert.ToBoolean accepts only "True" or "False" in any letter case,
						// with surrounding spaces allowed; text such as "1" or "yes" throws
						// FormatException.
						dbEntry.bOnlineRead = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Offline-Read") == 0)
					{
						dbEntry.bOfflineRead = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Online-Write") == 0)
					{
						dbEntry.bOnlineWrite = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Offline-Write") == 0)
					{
						dbEntry.bOfflineWrite = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Online-Reset") == 0)
					{
						dbEntry.bOnlineReset = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "SPP_ID") == 0)
					{
						dbEntry.strSPP_ID = xmlChild.Value;
					}
					else if (String.Compare(xmlChild.Name, "ID") == 0)
					{
						dbEntry.strID = xmlChild.Value;
					}
				}

				// Typ_SPP may carry a subtype after the first colon. For example "UINT16:ENUM"
				// becomes strType "UINT16" and strSubType "ENUM", and a value without a colon gets
				// an empty subtype.
				int nIn = dbEntry.strType.IndexOf(':');
				if (nIn == -1)
				{
					dbEntry.strSubType = "";
				}
				else
				{
					dbEntry.strSubType = dbEntry.strType.Substring(nIn + 1);
					dbEntry.strType = dbEntry.strType.Substring(0, nIn);
				}

				// The key is the numeric SPP_ID, so two records with the same id make Add throw
				// and stop the whole load.
				m_dbSPPTabelle.Add(Convert.ToInt32(dbEntry.strSPP_ID), dbEntry);

				// Groups ids by position in file order. For example, two records with Position
				// 1578 and SPP_IDs 10 and 11 give m_dbEEAdrSPPIds[1578] = {10, 11}.
				if (m_dbEEAdrSPPIds.ContainsKey(dbEntry.nPos))
				{
					m_dbEEAdrSPPIds[dbEntry.nPos].Add(int.Parse(dbEntry.strSPP_ID));
				}
				else
				{
					List<int> SPPIdList = new List<int>();
					SPPIdList.Add(int.Parse(dbEntry.strSPP_ID));
					m_dbEEAdrSPPIds.Add(dbEntry.nPos, SPPIdList);
				}
			}
		}
		//--------------------------------------------------------------------------
		private static Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
		{

			// Parses the old-format table the same way as SPPDictionaryErzeugen, with four
			// differences. It reads the file at sPath directly, selects SSP_SPP_5573_302 under
			// _KTSPP5573, keys entries by the SPP_ID text and builds no position index. It returns
			// a new dictionary and leaves the static fields untouched; within this class it is
			// called only on the old-format file-load path.
			XPathDocument db = new XPathDocument(sPath);

			XPathNodeIterator xmlnodes = db.CreateNavigator().Select("/_KTSPP5573/SSP_SPP_5573_302");
			// This local has the same name as the static m_dbSPPTabelle and hides it, so the
			// static table is not changed here.
			Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = new Dictionary<string, SdcMemoryModuleKT.DB_ENTRY>();

			while (xmlnodes.MoveNext())
			{
				IXRIRIO.SdcMemoryModuleKT.DB_ENTRY dbEntry = new SdcMemoryModuleKT.DB_ENTRY();

				XPathNodeIterator xmlChilds = xmlnodes.Current.SelectChildren(XPathNodeType.Element);

				while (xmlChilds.MoveNext())
				{
					XPathNavigator xmlChild = xmlChilds.Current;

					if (String.Compare(xmlChild.Name, "Position") == 0)
					{
						dbEntry.nPos = Convert.ToInt32(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Typ_SPP") == 0)
					{
						dbEntry.strType = xmlChild.Value;
					}
					else if (String.Compare(xmlChild.Name, "Online-Read") == 0)
					{
						dbEntry.bOnlineRead = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Offline-Read") == 0)
					{
						dbEntry.bOfflineRead = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Online-Write") == 0)
					{
						dbEntry.bOnlineWrite = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Offline-Write") == 0)
					{
						dbEntry.bOfflineWrite = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "Online-Reset") == 0)
					{
						dbEntry.bOnlineReset = Convert.ToBoolean(xmlChild.Value);
					}
					else if (String.Compare(xmlChild.Name, "SPP_ID") == 0)
					{
						dbEntry.strSPP_ID = xmlChild.Value;
					}
					else if (String.Compare(xmlChild.Name, "ID") == 0)
					{
						dbEntry.strID = xmlChild.Value;
					}
				}

				// Same colon split as the current format: text after the first colon becomes the
				// subtype and the rest the main type.
				int nIn = dbEntry.strType.IndexOf(':');
				if (nIn == -1)
				{
					dbEntry.strSubType = "";
				}
				else
				{
					dbEntry.strSubType = dbEntry.strType.Substring(nIn + 1);
					dbEntry.strType = dbEntry.strType.Substring(0, nIn);
				}
				// The key is the SPP_ID text as written in the file, so "07" and "7" would count
				// as different keys.
				m_dbSPPTabelle.Add(dbEntry.strSPP_ID, dbEntry);
			}
			return m_dbSPPTabelle;
		}


		#endregion


		public static short[] CONummern = new short[] {1, 2, 3, 4,5,6,7,8,9};

		public static short[] anFBNrSegment = new short[]{0,0,24,168,48,72,96,120,144,192};

		/// <summary>
		/// The SPP database file name, resolved by SPPDictionaryErzeugen relative to the parent of
		/// the module directory.
		/// </summary>
		public static string m_strDataBase = "KTSPP5573_1.xml";
		/// <summary>
		/// The XPath in SPPDictionaryErzeugen spells this table name as a literal, so changing this
		/// field does not change what is parsed.
		/// </summary>
		public static string m_strTable = "SSP_SPP_5573_1_302";

		/// <summary>
		/// Time of the last periodic pre-read in PreReadDirectoryOnline. MinValue makes the first
		/// online call pass the 60-second check.
		/// </summary>
		public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
		/// <summary>
		/// While true, handlers recompute interlocks by generating an image, calling
		/// RENVOTIXGetVerriegelungen and importing the result. A handler that has just imported a
		/// freshly computed image sets it false, so the next offline pass of UpdateAfterUpload_200
		/// skips one recomputation and sets it back to true.
		/// </summary>
		public static bool m_bVerriegelungenBerechnen = true;
		/// <summary>
		/// Set once the conversion decision has been made in PreReadDirectoryOnline. Nothing in
		/// this class clears it again, so the prompt there appears at most once per process.
		/// </summary>
		public static bool m_bConversionOnlineEntscheidung = false;
		/// <summary>
		/// Decides whether PreReadDirectoryOnline applies the converted image. It is cleared when
		/// the user declines or when the image file cannot be read, and set again when the user
		/// accepts.
		/// </summary>
		public static bool m_bConversionOnline = true;
		/// <summary>
		/// Numeric SPP id to table entry. It stays null until SPPDictionaryErzeugen runs, and every
		/// image generation and import in this class passes it on.
		/// </summary>
		public static Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
		/// <summary>
		/// Position to the SPP ids that share it, in file order.
		/// </summary>
		public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
		/// <summary>
		/// Byte offset to converted byte value for every difference found by AbbilderVergleichen.
		/// It is saved to and loaded from a binary file and replayed by
		/// KonvertierungenDurchfuehrenOnlineModus.
		/// </summary>
		public static Dictionary<int, byte> m_dKonvertierungen = null;
		/// <summary>
		/// Cache of parameter id to default value text, built on the first GetDefaultValue call and
		/// then reused for the rest of the process.
		/// </summary>
		public static Dictionary<int, string> m_dDefaults = null;
		/// <summary>
		/// Fixed defaults that GetDefaultValue puts in place of the values derived from the
		/// cold-start image for these six parameter ids.
		/// </summary>
		public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>
			{
				{10018, "10"},
				{10020, "50"},
				{10021, "10"},
				{10023, "50"},
				{10024, "10"},
				{10026, "50"}
			};
		/// <summary>
		/// Alternates between the two LoadFile passes of UpdateAfterUpload_200. False means the
		/// next LoadFile call is the first, preparing pass; true means it is the second, processing
		/// pass.
		/// </summary>
		public static bool m_bEventVorLadenAbgeschlossen = false;
		/// <summary>
		/// Set in the second LoadFile pass when the marker item still holds "10", meaning the
		/// loaded file did not overwrite it. It selects the old-format import path.
		/// </summary>
		public static bool m_bGeladeneDateiFormat422 = false;
		public static bool m_bFileToLoad = false;
		/// <summary>
		/// Analog output input list copied from the last computed image. It has sixteen slots, and
		/// 0xFF marks an unused slot, so GetAAFunctionRange stops at the first 0xFF.
		/// </summary>
		public static byte[] m_anAAInputList = new byte[]
			{
				0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
				0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
			};

		
		/// <summary>
		/// Applies a plant-type selection. It reads the common data into a CObject5573_1_210, loads
		/// the preset when the internal plant number changed, recomputes operating mode, CO and PA
		/// data, and writes everything back through the same cursor. The fixed counts used below
		/// (166 and 90) assume this exact item layout. Every exception is only traced, and the
		/// method returns true in all cases.
		/// </summary>
		public static CSimpleActionResult Set_Anlage_200 (
			IList<ITreeItem> a_data,
			IApplicationInfo a_applicationInfo,
			IList<IDelayedOperation> a_delayedOperation)
		{
			
			try
			{
				string s = String.Format("{0:d}", CGlobals.g_iUserLevel);

				CDataManager dataManager = new CDataManager (a_data);
				CObject5573_1_210 objectList = new CObject5573_1_210();

				objectList.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
				// ExtractCommonData advances the cursor, and each later Update call continues from
				// where the previous one stopped, so the order of the Update calls must not
				// change.
				objectList.ExtractCommonData (ref dataManager);

				// The preset loads only when the plant number differs from the previous one, so
				// confirming the same plant again keeps the user's edits.
				if (objectList.conf.anlagen_nummer_intern != objectList.conf.anlagen_nummer_vorherige)
				{
					// A number without a case only traces. For example, 14 traces "unbekannte
					// Anlage(1.40)", because 14 / 10.0 = 1.4 and the F format prints two decimals
					// using the current culture's separator.
					switch (objectList.conf.anlagen_nummer_intern)
					{
						case 10:
							objectList.anlagen_vorgabe_10();
							break;
						case 11:
							objectList.anlagen_vorgabe_11();
							break;
						case 12:
							objectList.anlagen_vorgabe_12();
							break;
						case 13:
							objectList.anlagen_vorgabe_13();
							break;
						
						case 15:
							objectList.anlagen_vorgabe_15();
							break;
						case 16:
							objectList.anlagen_vorgabe_16();
							break;
						
						case 19:
							objectList.anlagen_vorgabe_19();
							break;
						case 20:
							objectList.anlagen_vorgabe_20();
							break;
						case 21:
							objectList.anlagen_vorgabe_21();
							break;
						case 22:
							objectList.anlagen_vorgabe_22();
							break;
						case 23:
							objectList.anlagen_vorgabe_23();
							break;
						
						case 30:
							objectList.anlagen_vorgabe_30();
							break;
						case 31:
							objectList.anlagen_vorgabe_31();
							break;
						case 32:
							objectList.anlagen_vorgabe_32();
							break;
						case 33:
							objectList.anlagen_vorgabe_33();
							break;
						
						case 35:
							objectList.anlagen_vorgabe_35();
							break;
						
						case 40:
							objectList.anlagen_vorgabe_40();
							break;
						case 41:
							objectList.anlagen_vorgabe_41();
							break;

						case 45:
							objectList.anlagen_vorgabe_45();
							break;

						case 100:
							objectList.anlagen_vorgabe_100();
							break;
						case 101:
							objectList.anlagen_vorgabe_101();
							break;
						
						case 110:
							objectList.anlagen_vorgabe_110();
							break;
						case 111:
							objectList.anlagen_vorgabe_111();
							break;
						case 112:
							objectList.anlagen_vorgabe_112();
							break;
						case 116:
							objectList.anlagen_vorgabe_116();
							break;
						case 119:
							objectList.anlagen_vorgabe_119();
							break;
						
						default:
							Trace.WriteLine(string.Format("unbekannte Anlage({0:F})",(objectList.conf.anlagen_nummer_intern/10.0)));
							break;
					}
				
				}
				
				
				// The operating mode, CO data and PA data are derived in this order, after any
				// preset and before anything is written back.
				objectList.SetzeAnlagenFunktionsweise ();
				objectList.setup_co_daten();
				objectList.setup_pa_daten();
				
				objectList.UpdateCommonData (ref dataManager);

				// Mirrors the next 166 items into the 166 items after them. After reading item k
				// the cursor stands at k+1; a move of 165 reaches k+166, AddString writes there
				// and advances to k+167, and a move of -166 returns to k+1. So item 0 is copied to
				// item 166, item 1 to 167, and the loop ends with the cursor 166 items further on,
				// where UpdateConfData continues.
				for(int i = 0; i<166;i++)
				{
					string  sBuf = dataManager.ExtractString ();
					dataManager.MoveIterator (165);
					dataManager.AddString(sBuf, 0, 2);
					dataManager.MoveIterator (-166);
				}


				objectList.UpdateConfData (ref dataManager);

				// Same mirroring for the configuration block: each of the next 90 items is copied
				// to the item 90 places after it, using the same forward and back moves.
				for(int i = 0; i<90;i++)
				{
					string  sBuf = dataManager.ExtractString ();
					dataManager.MoveIterator (89);
					dataManager.AddString(sBuf, 0, 2);
					dataManager.MoveIterator (-90);
				}

				
				// The four PA blocks and then the sensor block are written in sequence, each
				// starting where the previous one left the cursor.
				objectList.UpdatePA1Data(ref dataManager);
				objectList.UpdatePA2Data(ref dataManager);
				objectList.UpdatePA4Data(ref dataManager);
				objectList.UpdatePA5Data(ref dataManager);
				
				objectList.UpdateFuehlerData(ref dataManager);
				// The user level is read back from the next item into the object before the tree
				// items are updated.
				objectList.m_iUserLevel = dataManager.ExtractInt();
				
				objectList.UpdateTreeItems (ref dataManager);
			}
			catch(Exception e)
			{
				// Every exception is swallowed here, so the caller always sees success even if the
				// write-back stopped part-way.
				Trace.WriteLine(e.Message);
			}
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static void languageChangedEventHandler(object sender, EventArgs e)
		{

			// The sender must be the IBaseDatabase that raised languageChangedEvent, which
			// UpdateAfterUpload_200 subscribes to; any other sender makes the cast throw. The
			// language file is reloaded from the database's module directory.
			IBaseDatabase database = (IBaseDatabase)sender;
			CMain.setLanguageFile (database.getAdditionalValue("ModuleDirectory").ToString(), database.language);
		}


		//////////////////////////////////////////////////////////////////////////
		public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
		//////////////////////////////////////////////////////////////////////////
		{
			// Builds the full image held in pseudo parameter 9999. It generates the image from the
			// items, recomputes interlocks, imports them, and then compresses the image as it
			// stands after the interlock computation.
			RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesAbbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

			
			AppDatenaustausch.CompleteAbbildHeader abbildHeader = new AppDatenaustausch.CompleteAbbildHeader();
			// The header has type fixed at 5573, the firmware taken from parameter 2, the serial
			// low word from parameter 3, and zero for hardware version and serial high word. The
			// ushort casts keep only the low 16 bits of each value.
			abbildHeader.type = 5573;
			abbildHeader.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;   
			abbildHeader.hwVersion = 0;
			abbildHeader.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
			abbildHeader.serialHi = 0;

			// Parameter 9999 must exist in the current table. The LoadFile branch of
			// UpdateAfterUpload_200 restores an image from this compressed string.
			a_data[0].database.currentParameterTable.parameters[9999].Value
				= AppDatenaustausch.GetCompressedStringForAbbild(aktuellesAbbild.aDatentraegerabbild, abbildHeader);
		}
		
		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data,
		                                                       IApplicationInfo a_applicationInfo,
		                                                       IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{
			// The modified state is captured before any work, so that at the end only a
			// modification raised during this handler is cleared.
			bool isModified = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified(); 
			// Creates the directory for loaded binary files when it is missing.
			if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
			{
				Directory.CreateDirectory (LoadFile.m_sPathLoadedFileBinaryDirectory);
			}

			//
			// Beim ersten Lesen eines Geräts oder eines Files die Datentabelle SPP erzeugen
			//
			if(m_dbSPPTabelle == null)
			{
				// The SPP table is loaded lazily on the first call and kept for later calls.
				SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
			}
			
			try
			{
				Trace.WriteLine	(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

				//----
				CConfiguration_302.SpeicherabbildRegler datenabbildVonDatei;

				// The operating mode's action picks the branch: New, Start, Read or All with the
				// whole-device flag, ReadMemoryModule, LoadFile, AutoDefault, or otherwise an
				// offline interlock recomputation.
				IOperatingMode operatingMode = (IOperatingMode) a_applicationInfo.getAdditionalValue("OperatingMode");
				int userLevel = operatingMode.getUserLevel();
				var action = operatingMode.getAction();

				Trace.WriteLine(string.Format("ccccc {0}",action));

				// Online mode decides whether a Start initialises the items from a cold-start
				// image and whether the final branch runs.
				bool isOnlineMode = ((TV4Interfaces.IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

				// For a new document, the conversion list is cleared and a fresh cold-start image
				// is saved through ModulDatenaustausch.
				if (action == TTV4Action.TV4_ACTION_NEW)
				{
					// Konvertierungsliste zurücksetzen, da man angemeldet ist
					m_dKonvertierungen = null;

					RENVOTIXAnbindung.Reglerabbild kaltstartzustand = new RENVOTIXAnbindung.Reglerabbild(1);
					RENVOTIX_302.RENVOTIXReglerKaltstart(ref kaltstartzustand);
					ModulDatenaustausch.KaltstartabbildAustausch.Speichern(kaltstartzustand.aDatentraegerabbild);
				}
				

				// On Start, the module hooks the host's file-loading, parameter-read and
				// parameter-write events.
				if (action == TTV4Action.Start)
				{
					((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += LoadFile.StartLoadFileEvent;
					((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += CMain.OnReadParams;
					((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += CMain.OnWriteParams;
					// Reads the first item's communication item only as a probe. Any exception,
					// such as an empty list, ends the handler with true before any image work,
					// which also skips the 9999 image and the language setup below.
					try
					{
						_ = a_data[0].communicationItem;
					}
					catch (Exception)
					{
						return true;
					}
					// Offline start: the items are filled from a cold-start image, its analog
					// output input list is kept, and the shadow plant parameter 9 is set from
					// parameters 2, 8, 6 and 5.
					if (!isOnlineMode)
					{
						RENVOTIXAnbindung.Reglerabbild aktuellesAbbild;
						aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
						RENVOTIX_302.RENVOTIXReglerKaltstart(ref aktuellesAbbild);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);

						aktuellesAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList,0);
						IBaseParameter pid2 =  ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
						int nAnlage		= a_applicationInfo.getDatabase().currentParameterTable.parameters[2].intValue;
						int nFBFrom		= a_applicationInfo.getDatabase().currentParameterTable.parameters[8].intValue;	// Justierdatenblock von/bis
						int nFBTo		= a_applicationInfo.getDatabase().currentParameterTable.parameters[6].intValue;
						int nFBUBMin	= a_applicationInfo.getDatabase().currentParameterTable.parameters[5].intValue;  // Mindesthoehe Systemtemperatur und Witterung
						Utility.SetShadowAnlage(pid2, nAnlage, nFBFrom, nFBTo, nFBUBMin);  
					}
				}
				else if ((action == TTV4Action.Read ||
				         action == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
				{
					{
						// The whole-device flag is cleared at once. A later Read in this session
						// then falls through to the remaining branches and, when offline, to the
						// plain interlock recomputation.
						CMain.m_readWholeDeviceCommand= false;

						RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

						// Abbild mit aktuellem baustein bekomme ich aus speichermodul auf ggf. jumper
						// Datenabbild vom speichermodul
						datenabbildVonDatei = DatenabbildVonDateiAuslesen();

                        // Device firmware below 132 is stamped as 131 into the version byte at
                        // 1578, when the image was read. Only the low byte is written.
                        if (datenabbildVonDatei.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                        {
                            datenabbildVonDatei.anSpeicherabbild[1578] = 131;
                        }

                        // Array assignment shares the reference, so from here the file image and
                        // aktuellesAbbild use the same byte array.
                        aktuellesAbbild.aDatentraegerabbild = datenabbildVonDatei.anSpeicherabbild;
                        // Status überprüfen
                        if (datenabbildVonDatei.enStatus == StatusAbbildAuslesen.AllesOK)
                        {
                            RENVOTIXAnbindung.Reglerabbild konvertiertesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            // vom speichermodul als aktuelles konvertieren
                            if (datenabbildVonDatei.nAbbildTyp != TypDatenabbild.Direktverbindung)
                            {
                                // For memory-module images, a cold-start image supplies reference
                                // bytes that overwrite parts of the data read from the module.
                                RENVOTIXAnbindung.Reglerabbild datenabbildOnline = new RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIX_302.RENVOTIXReglerKaltstart(ref datenabbildOnline);

                                List<int> lNichtZuKopierendeBausteine = new List<int>
												{
													513,514,515,
													517,518,519,
													521,522,523,524,525,
													528,529,530,531,
													572,573,574,
													578,579,580
												};

                                // Covers bytes 512 to 749 (238 bytes). Every byte is replaced by
                                // its cold-start value except the listed addresses, which keep the
                                // module's value; for example 516 comes from the cold start while
                                // 517 stays as read.
                                for (int iZaeler = 0; iZaeler < 238; iZaeler++)
                                {

                                    int nBausteinAdresse = 512 + iZaeler;
                                    if (!lNichtZuKopierendeBausteine.Contains(nBausteinAdresse))
                                        aktuellesAbbild.aDatentraegerabbild[nBausteinAdresse] = datenabbildOnline.aDatentraegerabbild[nBausteinAdresse];

                                }

                                var kopieren = datenabbildVonDatei.nAbbildTyp;
                                if (kopieren == TypDatenabbild.SpeichermodulKlein)
                                {
                                    // Modul-Regelparameter können bei KT5593 im Gerät abweichen, deshalb aus dem Abbild holen (siehe KT-29444)
                                    Buffer.BlockCopy(datenabbildOnline.aDatentraegerabbild, 2048, aktuellesAbbild.aDatentraegerabbild, 2048, 152);
                                }

                                // Busadresse, Baudrate, ZeroForce, Hysterese von Zwangseinstellung abweichend von Online- auf Modul-Werte setzen (KT-29523) 
                                Buffer.BlockCopy(datenabbildOnline.aDatentraegerabbild, 2200, aktuellesAbbild.aDatentraegerabbild, 2200, 1896);

                                // After merging, the items receive the combined image before the
                                // version comparison.
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                            }
                            // konvertiertesAbbild starts out referencing the same byte array as
                            // aktuellesAbbild, and the conversion routine receives it by ref.
                            konvertiertesAbbild.aDatentraegerabbild = aktuellesAbbild.aDatentraegerabbild;
                            RENVOTIX_302.RENVOTIXVersionskonvertierung(ref konvertiertesAbbild);
                            // vergleichen
                            //
                            if (!AbbilderVergleichen(aktuellesAbbild.aDatentraegerabbild, konvertiertesAbbild.aDatentraegerabbild))
                            {
                                // On differences, the device and module version strings are
                                // prepared for the confirmation prompt.
                                ITreeItem versionTreeItem = a_data[0].database.currentParameterTable.parameters[2];
                                string sModulVersion = CMain.GetVersionString(Int32.Parse(versionTreeItem.defaultValue));
                                string sTitel = "";
                                string sTextMeldung = "";
                                string sTextButton1 = "";
                                string sTextButton2 = "";
                                CWPFLanguageResourceManager gm;
                                gm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                                sTitel = gm.getString("strVersionConversionCompatible");
                                sTextMeldung = gm.getString("strVersionConversionCompatibleDesc");
                                sTextButton1 = gm.getString("strVersionConvertButton");
                                sTextButton2 = gm.getString("strCancelButton");
                                // The device version is read as an unsigned 16-bit value at byte
                                // 1578, in the machine's byte order.
                                string sGeraeteVersion = CMain.GetVersionString(BitConverter.ToUInt16(aktuellesAbbild.aDatentraegerabbild, 1578));

                                // When both versions fall in the same decade, konvertiere stays
                                // false and nothing is converted, although AbbilderVergleichen has
                                // already stored the differences.
                                bool konvertiere = false;
                                if (!CMain.SameDecade(
                                    BitConverter.ToUInt16(aktuellesAbbild.aDatentraegerabbild, 1578)
                                    , Int32.Parse(versionTreeItem.defaultValue)))
                                {
                                    konvertiere = true;
                                    if (CMessageBox.Show(sTitel, sTextMeldung.Replace("$DEVICEVERSION$", sGeraeteVersion).Replace("$MODULVERSION$", sModulVersion),
                                                    a_applicationInfo.applicationTitle,
                                                    new string[2] { sTextButton1, sTextButton2 },
                                                    MessageBoxIcon.Information,
                                                    MessageBoxDefaultButton.Button1,
                                                    null)
                                        != MessageBoxResultEx.Button1)
                                    {
                                        // Any answer other than the first button cancels the
                                        // conversion.
                                        konvertiere = false;
                                    }
                                }
                            
                                    
                                    // von vorhandenem abbild aktuelles kreieren
                                if (konvertiere)
                                {
                                    // Conversion accepted: the converted array replaces the image,
                                    // interlocks are recomputed and imported, and the later
                                    // recomputation is suppressed once.
                                    aktuellesAbbild.aDatentraegerabbild = konvertiertesAbbild.aDatentraegerabbild;
                                    RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesAbbild);
                                    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                                    m_bVerriegelungenBerechnen = false;
                                }
                            }
                        }
                        else
                        {
                            //
                            // es kann nicht überprüft werden
                            //
                            aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            // The image file could not be read, so the comparison is skipped. The
                            // items are rebuilt from an empty image below, and online conversion
                            // is turned off.
                            CWPFLanguageResourceManager gm;
                            gm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            string sTextMeldung = "";
                            string sCaption = gm.getString("strVersionConvertButton");

                            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref sTextMeldung);
                            CMessageBox.Show(sTextMeldung, sCaption, MessageBoxButtons.OK);

                            m_bConversionOnline = false;
                        }
                        //
                       
                        if (m_bVerriegelungenBerechnen)
                        {
                            // Recomputes interlocks from the current items unless the conversion
                            // above already did so; in that case the flag is only reset.
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                            RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesAbbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            // Sets the flag back so the next pass recomputes again.
                            m_bVerriegelungenBerechnen = true;
                        }
                        //
                        SanityCheckGeraetAusgelesen(a_data);
                    }
				}
				else if (action == TTV4Action.ReadMemoryModule)
				{
					//Start MKS-31027:1
					foreach (ITreeItem ti in a_data)
					{
						// Only items that are IBaseParameter are rewritten, and any exception from
						// an item is ignored so the loop continues.
						try
						{
							if (ti is IBaseParameter)
							{
								// For these six communication items, a value of "0" read from the
								// memory module is replaced by "2"; all other values stay
								// unchanged.
								if (ti.communicationItem == "178" || ti.communicationItem == "181" || ti.communicationItem == "184" ||
									ti.communicationItem == "361" || ti.communicationItem == "364" || ti.communicationItem == "367")
								{
									if (ti.Value == "0")
										ti.Value = "2";
								}
							}
						}
						catch (Exception) {	} //some TreeItems are not IBaseParameter, ignore them
					}
					//Endde MKS-31027:1

					SanityCheckGeraetAusgelesen(a_data);
				}
				else if (action == TTV4Action.LoadFile)
				{
					//
					// Damit die Neuladefunktion beim Fernparameter ausführen funktioniert muss hier der loadedFlag beachtet werden.
					//
					if (!m_bEventVorLadenAbgeschlossen)
					{
						//
						// Initialisierung des ersten Events
						//
						m_bGeladeneDateiFormat422 = false;
							// indikator auf Eingangs 0 zurücksetzen, und danach verändern 
							// wenn versucht wird, eine Datei älter 4.2.2 zu laden wird Fehlermeldung im Readerdll aufgerufen
						foreach (ITreeItem ti in a_data)
						{
							// First LoadFile pass: the marker item is set to "10" before the file
							// is applied. If the file carries this item it overwrites the value,
							// and the second pass checks whether "10" survived.
							if (ti.name == "NEUEVERSION432INDIKATOR")
							{
								ti.Value = "10";
								break;
							}
						}


						// Variablen setzen
						m_bEventVorLadenAbgeschlossen = true;
						// Any call between the two passes that reaches the offline branch then
						// skips one recomputation; the second pass sets the flag back to true.
						m_bVerriegelungenBerechnen = false;
						//
						// Ende Init
						//
					}
					else
					{
						//Reset the module to wait for the next loading event
						m_bEventVorLadenAbgeschlossen = false;
						// Second pass: the toggle is reset for the next load, and recomputation is
						// enabled unless one of the import paths below disables it.
						m_bVerriegelungenBerechnen = true;

						//Lists the Id's of the Bausteine with the edit flag.
						ProcessedLoadedFile plfProcessedData = LoadFile.LoadProcessedFile();
						// lDataList holds the ids of the loaded file. An empty list makes
						// lDataList[0] throw, and the catch below rethrows the exception.
						List<string> lDataList = LoadFile.GetIdListOfLoadedFile(plfProcessedData);
						// A file that contains only id 9999 carries a whole image, which is
						// restored directly instead of being rebuilt from single parameters.
						if (lDataList[0] == "9999" && lDataList.Count == 1)
						{
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // Decompresses the string stored by
                                // ErzeugeKomplettesAbbildFuerID9999.
                                byte[] aLogicKonfigurationAbbild = AppDatenaustausch.GetAbbildFromCompressedString(
                                    a_data[0].database.currentParameterTable.parameters[9999].Value);
                                RENVOTIXAnbindung.Reglerabbild aktuellesReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // Copies the decoded bytes to the start of a fresh image. A
                                // decoded array longer than the image buffer makes BlockCopy
                                // throw.
                                Buffer.BlockCopy(aLogicKonfigurationAbbild, 0, aktuellesReglerAbbild.aDatentraegerabbild, 0, aLogicKonfigurationAbbild.Length);
                                RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesReglerAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesReglerAbbild, m_dbSPPTabelle);
                                // The restored image has already been imported, so the
                                // recomputation below is skipped.
                                m_bVerriegelungenBerechnen = false;

                                // The shadow plant parameter 9 is refreshed from parameters 2, 8,
                                // 6 and 5 so that it matches the restored image.
                                IBaseParameter pid2 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                                int nAnlage = a_applicationInfo.getDatabase().currentParameterTable.parameters[2].intValue;
                                int nFBFrom = a_applicationInfo.getDatabase().currentParameterTable.parameters[8].intValue;	// Justierdatenblock von/bis
                                int nFBTo = a_applicationInfo.getDatabase().currentParameterTable.parameters[6].intValue;
                                int nFBUBMin = a_applicationInfo.getDatabase().currentParameterTable.parameters[5].intValue;  // Mindesthoehe Systemtemperatur und Witterung
                                Utility.SetShadowAnlage(pid2, nAnlage, nFBFrom, nFBTo, nFBUBMin);
                            }
						}
						else
						{
							// search for a specified item that represents the new version
							foreach (ITreeItem ti in a_data)
							{
								// A marker still at "10" shows the file did not set it, which
								// identifies the old format; in both cases the marker goes back to
								// its default value.
								if (ti.name == "NEUEVERSION432INDIKATOR")
								{
									if (ti.Value == "10")
									{
										m_bGeladeneDateiFormat422 = true;
									}
									ti.Value = ti.defaultValue;
									break;
								}
							}

							//
							//---- fenster import --- und alle anderen baustein Werte kopieren, die alte Datei hat
							if (m_bGeladeneDateiFormat422)
							{
								// Old-format import: the header row (row 0) gives the column
								// indices of "StateEx" and "Item", and a column that is missing
								// leaves its index at 0.
								List<string> lAlleGeladenenParameterEingaenge = new List<string>();
								int iCommunicationItem = 0;
								int iStateEx = 0;
								for (int iId = 0; iId < plfProcessedData.lilisParameterItems[0].Count; iId++)
								{
									if (plfProcessedData.lilisParameterItems[0][iId] == "StateEx")
									{
										iStateEx = iId;
									}
									else if (plfProcessedData.lilisParameterItems[0][iId] == "Item")
									{
										iCommunicationItem = iId;
									}
								}


								// Collects the communication item of every row whose StateEx is
								// "edit". The header row holds the text "StateEx" in that column,
								// so it is never added.
								foreach (List<string> liEinzelnerTable in plfProcessedData.lilisParameterItems)
								{
									if (liEinzelnerTable[iStateEx] == "edit")
									{
										lAlleGeladenenParameterEingaenge.Add(liEinzelnerTable[iCommunicationItem]);
									}
								}

								RENVOTIXAnbindung.Reglerabbild aktuellesReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);

								// The old SPP table and the old parameter list both come from
								// fixed file names in the module directory.
								Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> dbAltesSPPTabelle = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
								List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lFilterParameter = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
								List<string> lAlleHashs = new List<string>();
								Dictionary<string, List<int>> dAlleHashsUndInts = new Dictionary<string, List<int>>();

								// Groups old parameter entries whose communication item contains
								// '&', keyed by the text with every '&' removed. For example,
								// entries at indices 4 and 9 with items "&500" and "500&" both
								// land under key "500" as {4, 9}.
								for (int iZaehler = 0; iZaehler < lFilterParameter.Count; iZaehler++)
								{
									if (lFilterParameter[iZaehler].communicationItem.Contains('&'))
									{
										string sOhneGetShadow = lFilterParameter[iZaehler].communicationItem.Replace("&", "");

										if (lAlleHashs.Contains(sOhneGetShadow) == false)
										{
											List<int> lAlleIntsInKonsistenterVariable = new List<int>();
											lAlleIntsInKonsistenterVariable.Add(iZaehler);
											lAlleHashs.Add(sOhneGetShadow);
											dAlleHashsUndInts.Add(sOhneGetShadow, lAlleIntsInKonsistenterVariable);
										}
										else
										{
											dAlleHashsUndInts[sOhneGetShadow].Add(iZaehler);
										}
									}
								}

								// Keys listed in either consistency flag list of RENVOTIXAnbindung
								// are left alone.
								foreach (var paarInKonsistenterVariable in dAlleHashsUndInts)
								{
									if ((RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(paarInKonsistenterVariable.Key))
										|| (RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(paarInKonsistenterVariable.Key)))
									{
										continue;
									}

									// When any member of the group was loaded from the file, the
									// shadow value is left as loaded.
									bool bHashbestandteilGeladen = false;
									for (int iZaehler = 0; iZaehler < paarInKonsistenterVariable.Value.Count; iZaehler++)
									{
										if (lAlleGeladenenParameterEingaenge.Contains(lFilterParameter[paarInKonsistenterVariable.Value[iZaehler]].Id))
										{
											bHashbestandteilGeladen = true;
											break;
										}
									}
									if (bHashbestandteilGeladen == false)
									{
										//Das geht nur als fallunterscheidung, wenn keine alte datei geladen wird...
										//
										// Überprüfen ob die einzelnen Bestandteile mit dem selben Wert belegt sind
										bool bKorrekteVerdachtsvariable = true;
										// Compares neighbouring members; one mismatch rules out
										// copying. A group with a single member always passes.
										for (int iZaehler = 0; iZaehler < paarInKonsistenterVariable.Value.Count - 1; iZaehler++)
										{
											if (a_data[0].database.currentParameterTable.parameters[int.Parse(lFilterParameter[paarInKonsistenterVariable.Value[iZaehler]].Id)].Value
												!= a_data[0].database.currentParameterTable.parameters[int.Parse(lFilterParameter[paarInKonsistenterVariable.Value[iZaehler + 1]].Id)].Value)
											{
												bKorrekteVerdachtsvariable = false;
												break;
											}
										}
										//
										// den bestandteil auslesen und "ggf" in shadowvar kopieren
										if ((bKorrekteVerdachtsvariable) &&
											(a_data[0].database.currentParameterTable.parameters[int.Parse(paarInKonsistenterVariable.Key)].Value !=
											a_data[0].database.currentParameterTable.parameters[int.Parse(lFilterParameter[paarInKonsistenterVariable.Value[0]].Id)].Value))
											{
											
											a_data[0].database.currentParameterTable.parameters[int.Parse(paarInKonsistenterVariable.Key)].Value
													= a_data[0].database.currentParameterTable.parameters[int.Parse(lFilterParameter[paarInKonsistenterVariable.Value[0]].Id)].Value;
										}
									}
								}

								// Builds the image from the old-format items with the old SPP
								// table, recomputes interlocks, imports with the current table,
								// and suppresses the recomputation below.
								RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, lFilterParameter, lAlleGeladenenParameterEingaenge, aktuellesReglerAbbild, dbAltesSPPTabelle);
								RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesReglerAbbild);
								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesReglerAbbild, m_dbSPPTabelle);
								m_bVerriegelungenBerechnen = false;
							}

						}

						// Neither import path ran, so interlocks are recomputed from the loaded
						// items and the analog output input list is kept.
						if (m_bVerriegelungenBerechnen)
						{
							RENVOTIXAnbindung.Reglerabbild aktuellesReglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
							RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesReglerAbbild, m_dbSPPTabelle);
							RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesReglerAbbild);
							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesReglerAbbild, m_dbSPPTabelle);
							aktuellesReglerAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);
                            // When the file lacks id 8, parameters 6 and 8 are derived from item
                            // "6" of the TroFile object stored in the AppDomain. The low byte goes
                            // to parameter 6 and the high byte to parameter 8, so 0x0305 gives 6 =
                            // 5 and 8 = 3; parameter 9's postRead then runs.
                            if (!lDataList.Contains("8"))
                            {
                                ushort nAnlagenIndex = Convert.ToUInt16(((AppDomain.CurrentDomain.GetData("TroFile") as TroFileManager.CTroFile)).parameterData.getByTroItem("6").Value);
                                ushort nFBToIndex = (ushort)(nAnlagenIndex & 0xFF);
                                ushort nFBFromIndex = (ushort)((nAnlagenIndex & 0xFF00) >> 8 & 0xFF);

                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue = nFBToIndex;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue = nFBFromIndex;

                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                            }
							// Parameter 4 is set to 1 when parameter 2 is 304 or more (310 gives
							// 1, 302 gives 0), and the shadow plant parameter 9 is then updated
							// from parameters 2, 8, 6 and 5.
							IBaseParameter pid2 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
							int nAnlage		= a_applicationInfo.getDatabase().currentParameterTable.parameters[2].intValue;
							int nFBFrom		= a_applicationInfo.getDatabase().currentParameterTable.parameters[8].intValue;	// Justierdatenblock von/bis
							int nFBTo		= a_applicationInfo.getDatabase().currentParameterTable.parameters[6].intValue;
							int nFBUBMin	= a_applicationInfo.getDatabase().currentParameterTable.parameters[5].intValue;  // Mindesthoehe Systemtemperatur und Witterung

							((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4].intValue
								= nAnlage >= 304 ? 1 : 0;
							Utility.SetShadowAnlage(pid2, nAnlage, nFBFrom, nFBTo, nFBUBMin);

							IBaseParameter pid3	= ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5];	// Mindesthoehe Systemtemp + Toffs Witterung
							IBaseParameter pid4	= ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6];

							// When the file lacks id 8, or parameter 5 holds 0 or 65535, parameter
							// 5 takes parameter 6's value. Otherwise parameter 6 takes parameter
							// 5's value.
							if ((!lDataList.Contains("8")) ||
								(pid3.Value == "0") || (pid3.Value == "65535"))		// ist in der geladenen Datei oder im Gerät ein Wert &= 0 => aus der Anlagenkonfiguration ziehen
							{
								pid3.Value = pid4.Value;
							}
							else
							{
								pid4.Value = pid3.Value;
							}
						}
						//
						// TD 23237 überprüfen ob überhaupt "BefehlFehlt" ist das senden der datei widerrufen, wenn ja
						//
						SanityCheckGeraetAusgelesen(a_data);
					}
				}
				else if (action == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
				{
					// AutoDefault only resets hidden parameters and returns early, skipping the
					// 9999 image, the language setup and the clearing of the modified state.
					SanityCheckGeraetAusgelesen(a_data);
					return true;
				}
				else if (isOnlineMode == false)
				{
					// For every other action while offline, interlocks are recomputed unless a
					// previous handler has just done so, in which case the flag is only reset.
					if (m_bVerriegelungenBerechnen)
					{
						RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
						RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
						RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesAbbild);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
					} 
					else
					{
						m_bVerriegelungenBerechnen = true;
					}
				}
			}
			catch (Exception)
			{
				// Rethrowing keeps the original stack trace and skips every step below.
				throw;
			}


			// Every branch that did not return early refreshes parameter 9999 from the current
			// items.
			ErzeugeKomplettesAbbildFuerID9999(a_data);

			// Language setup runs while Globals.g_strLangCode is empty: it stores the application
			// info, loads the language file and subscribes languageChangedEventHandler.
			if(Trovis55xx.Globals.g_strLangCode == string.Empty)
			{
				Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
				string s = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
				CMain.setLanguageFile (s, a_applicationInfo.language);
				
				try
				{
					a_applicationInfo.getDatabase().languageChangedEvent +=
						new EventHandler(languageChangedEventHandler);
				}
				catch (System.Exception exc)
				{
					System.Windows.MessageBox.Show(exc.Message + ":\r\n" + exc.StackTrace);
				}
			}

			// Marks that an update after upload has taken place.
			CGlobals.g_bUpdatingAfterUploading = true;

			// Clears a modification raised by this handler itself; a modification that already
			// existed before the call is kept.
			if (!isModified && ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified() )
			{
				((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
			}

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
		//////////////////////////////////////////////////////////////////////////
		{
			// Wenn 23237 Bit "MissingCommand" im DruckWert Parameter gesetzt ist

			foreach (ITreeItem ti in a_data)
			{
				// Every parameter flagged hidden is reset to its default value; parameters without
				// the flag and non-parameter items stay unchanged.
				if (ti is IBaseParameter)
				{
					if ((ti.parameterFlags & TParameterFlags.FlagHide) == TParameterFlags.FlagHide)
					{
						ti.Value = ti.defaultValue;
					}

				}
			}
		}	
		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult CheckBeforeDownload_190 (
			IList<ITreeItem> a_data,
			IApplicationInfo a_applicationInfo,
			IList<IDelayedOperation> a_delayedOperation)
		{
			// Asks for confirmation with No as the default button. Any answer other than Yes
			// returns false before anything is written.
			string sMessage = "";
			Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref sMessage);
			bool bBestaetigt = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(
				sMessage,
				"",
				a_applicationInfo.applicationTitle,
				ProviderMessageBoxButtons.YesNo,
				ProviderMessageBoxIcon.Question,
				ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes;
			if(!bBestaetigt)
			{
				return false;
			}
			
			// ------------------------------------
			
			bool bCo4Active = true;
			// Only the first nine floats of this buffer are used below.
			float[] fData = new float[128];

			CDataManager dataManager = new CDataManager (a_data);
			CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
			
			objectList5573_1_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			objectList5573_1_210.ExtractCommonData (ref dataManager);
			objectList5573_1_210.setup_co_daten();
			
			string sTemp;
			// Eight rows of 3 configuration bytes each, filled in the order CO1, CO2, CO4, CO5,
			// CO6, CO7, CO8 and then CO3, matching the order PostEditFBArray_210 decodes.
			byte[][] b = Utility.CreateJaggedArray<byte[][]>(8,3);
			int[] OrderMap = new int[8]
				{
					CGlobals.CO1,
					CGlobals.CO2,
					CGlobals.CO4,
					CGlobals.CO5,
					CGlobals.CO6,
					CGlobals.CO7,
					CGlobals.CO8,
					CGlobals.CO3
				};                
			
			for (int i = 0; i < 8; ++i)
			{
				Array.Copy(objectList5573_1_210.conf.info[OrderMap[i]], b[i], 3); 
				
			}
			
			// CGlobals.CO1 ... CGlobals.CO8
			sTemp = string.Empty;
			// Renders the 24 bytes as 48 hex characters. For example, CO1 bytes 0x01, 0xA0, 0x00
			// give "01A000" at the start of the string.
			for (int i = 0; i < 24; ++i)
			{
				string sTemp1 = string.Empty;
				sTemp1 = string.Format("{0:X2}", b[i / 3][i % 3]);
				sTemp += sTemp1;
			}
			// CGlobals.CO9
			dataManager.MoveIterator (-3);
			// The 48-character string goes three items before where ExtractCommonData left the
			// cursor, and the CO9 string goes into the next item.
			dataManager.AddString (sTemp, 2, 0);
			sTemp = string.Empty;
			
			// CO9's three bytes reuse row 0 and give a six-character hex string; i / 3 is always 0
			// here.
			Array.Copy (objectList5573_1_210.conf.info[CGlobals.CO9], b[0], 3);
			for (int i = 0; i < 3; ++i)
			{
				string sTemp1 = string.Empty;
				sTemp1 = string.Format("{0:X2}", b[i / 3][i % 3]);
				sTemp += sTemp1; 
			}
			dataManager.AddString (sTemp, 2, 0);
			
			// TWE im downloadspeicher sichern
			dataManager.MoveIterator(1);
			// Skips one item and writes 1 into the following one.
			dataManager.AddString(1, 2, 0);		// der Wert in den Co einlesen steht auf 1

			//--- Anfang Version 190 vorher PostEditMischer
			bCo4Active = objectList5573_1_210.WWmitMischer();
			Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());
			// Relative to the cursor p, nine floats are read from p+18 when a mixer is active, or
			// from p+9 otherwise. With the mixer: move 18, read 9 to reach p+27, move -27 back to
			// p, then write all 9 at p..p+8.
			int nDnLdOffset = 0;
			if (bCo4Active)
			{
				dataManager.MoveIterator(18);
				nDnLdOffset = 18;
			}
			else
			{
				dataManager.MoveIterator(9);
				nDnLdOffset = 9;
			}
			for (int i = 0; i < 9; ++i)
			{
				fData[i] = (float)dataManager.ExtractFloat();
			}
			dataManager.MoveIterator(-nDnLdOffset - 9);
			for (int i = 0; i < 9; ++i)
			{
				dataManager.AddString(fData[i], 2, 0);
			}
			//----- ende V1.90 vorher PostEditFlowRate
			//---anfang TV3SCMPostEditFlowRate_190
			dataManager.MoveIterator (18);
			bool b5573FB10 = false;
			bool b5573FB11 = false;
			bool b5573FB13 = false;
			bool b5593FB11 = false;
			bool b5593FB12 = false;


			// Function block states of CO5 (10, 11, 13) and CO6 (11, 12) decide which flow-rate
			// blocks are copied.
			b5573FB10 = objectList5573_1_210.GetInfo (CGlobals.CO5, 10);
			b5573FB11 = objectList5573_1_210.GetInfo (CGlobals.CO5, 11);
			b5573FB13 = objectList5573_1_210.GetInfo (CGlobals.CO5, 13);
			b5593FB11 = objectList5573_1_210.GetInfo (CGlobals.CO6, 11);
			b5593FB12 = objectList5573_1_210.GetInfo (CGlobals.CO6, 12);


			// CO5 FB10 reads q..q+3 into fData[0..3]. Otherwise CO6 FB12 reads q+16..q+19 instead.
			// Either way the cursor returns to q.
			if (b5573FB10)
			{
				for (int i = 0; i < 4; ++i)
				{
					fData[i] = (float)dataManager.ExtractFloat();
				}
				dataManager.MoveIterator (-4);
				
			}
			else
			{
				if (b5593FB12)
				{
					dataManager.MoveIterator (16);
					for (int i = 0; i < 4; ++i)
					{
						fData[i] = (float)dataManager.ExtractFloat();
					}
					dataManager.MoveIterator (-20);
				}
			}
			// CO5 FB11 reads q+4..q+7 into fData[4..7], and CO5 FB13 then overwrites fData[0..3]
			// from q+8..q+11. Without CO5 FB11, CO6 FB11 reads q+12..q+15 into fData[4..7].
			if (b5573FB11)
			{
				dataManager.MoveIterator (4);
				for (int i = 0; i < 4; ++i)
				{
					fData[i + 4] = (float)dataManager.ExtractFloat();
				}
				dataManager.MoveIterator (-8);
				if (b5573FB13)
				{
					dataManager.MoveIterator (8);
					for (int i = 0; i < 4; ++i)
					{
						fData[i] = (float)dataManager.ExtractFloat();
					}
					dataManager.MoveIterator (-12);
				}
			}
			else
			{
				if (b5593FB11)
				{
					dataManager.MoveIterator (12);
					for (int i = 0; i < 4; ++i)
					{
						fData[i + 4] = (float)dataManager.ExtractFloat();
					}
					dataManager.MoveIterator (-16);
				}
			}
			// Writes fData[0..3] to q+20..q+23. If CO5 FB13 is set without FB11, fData[0..3] still
			// hold the first four values from the block copy above.
			if (b5573FB10 | b5593FB12 | b5573FB13)
			{
				dataManager.MoveIterator (20);
				for (int i = 0; i < 4; ++i)
				{
					dataManager.AddString (fData[i], 2, 0);
					Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}",i,fData[i]));
				}
				dataManager.MoveIterator (-24);
			}

			// beim downloaden noch aber nicht online sind alle Felder immer lesbar.
			if (b5573FB11 | b5593FB11)
			{
				// Writes fData[4..7] to q+24..q+27 and returns to q.
				dataManager.MoveIterator (24);
				for (int i = 0; i < 4; ++i)
				{
					dataManager.AddString (fData[i + 4], 2, 0);
					Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}",i,fData[i + 4]));
				}
				dataManager.MoveIterator (-28);
			}
			
			
			// The three items at q+28..q+30 are rewritten in place, upper-cased with each 'P'
			// turned into a comma, so "1p5" becomes "1,5".
			dataManager.MoveIterator (28);
			for (int i = 0; i < 3; ++i)
			{
				sTemp = dataManager.ExtractString();
				sTemp = sTemp.ToUpper();
				sTemp = sTemp.Replace('P', ',');
				dataManager.MoveIterator(-1);
				dataManager.AddString (sTemp, 2, 0);
				Trace.WriteLine(string.Format("PostEditNumber  {0}",sTemp));
			}
			// Matserpump
			int nMasterPump = dataManager.ExtractInt();
			int nPumpCount = dataManager.ExtractInt();
			int nPumpCount1 = (byte)nMasterPump;
			
			dataManager.MoveIterator (-2);
			dataManager.AddString (nPumpCount1, 2, 0);
			//--- Ende V1.90 vorher PostEditFlowRate


			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, 
		                                                  IApplicationInfo a_applicationInfo, 
		                                                  IList<IDelayedOperation> a_delayedOperation)
		{
			
			// Item 0 is the production version and item 1 the software version text. Below 300 the
			// text is replaced by the number, so 216 gives "216", and the text is written back
			// into item 1.
			CDataManager dataManager = new CDataManager (a_data);
			Int32 nProdVersion = dataManager.ExtractInt();
			string sSoftVersion = dataManager.ExtractString();
			// The action comes from the database's OperatingMode; parameter 4 changes only during
			// a Read.
			TTV4Action actions = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

			Trace.WriteLine("PostReadVersion: action " + actions.ToString());

			ITreeItem kaltStart = a_applicationInfo.getDatabase().currentParameterTable.parameters[4];
			// Parameter 4 becomes 1 for versions 304 and above, and 0 below.
			if (actions == TTV4Action.Read)
			kaltStart.intValue = (nProdVersion >= 304) ? 1 : 0;

			if(nProdVersion < 300)
			{
				sSoftVersion = nProdVersion.ToString();
			}
				
			dataManager.ExtractInt ();//headerAdresse
			dataManager.ExtractInt ();
			dataManager.ExtractInt ();
			// After the header reads, the cursor is reset so that the move of 1 targets item 1,
			// the item the version text came from.
			dataManager.InitIterator ();
			dataManager.MoveIterator (1);
		
			
			
			dataManager.AddString (sSoftVersion, 2, 0);
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, 
		                                                       IApplicationInfo a_applicationInfo, 
		                                                       IList<IDelayedOperation> a_delayedOperation)
		{
			// Decodes the configuration hex string found at item 334 into up to 5 rows of 3 bytes.
			// Only row 0 is used, stored as CO9's info before the CO data are recomputed. Then
			// every function block flag of CO1, CO2, CO4, CO5, CO6, CO7 and CO9 is written from
			// item 0 on, in this fixed order.
			int i;
			//
			byte[][] tmpData = Utility.CreateJaggedArray<byte[][]>(5,3);
			char[] sDelimiter = new char[3];

			CDataManager dataManager = new CDataManager (a_data);
			CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
			objectList5573_1_210.ExtractCommonData (ref dataManager);
			dataManager.InitIterator ();
			dataManager.MoveIterator (334);

			bool b_OnlineDownload;
			// The string comes from item 334. The int from item 335 only advances the cursor,
			// because the online-download flag is then taken from the host's online mode.
			string strBitArry = dataManager.ExtractString ();	// Konfiguration 
			b_OnlineDownload = dataManager.ExtractInt () != 0;	// Onlinedownload

			b_OnlineDownload = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode; 
			
			Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>",strBitArry));
			int n1 = tmpData.Length;
			int n2 = tmpData[0].Length;
			// All 15 bytes start at zero, so bytes the string does not supply count as cleared
			// bits.
			Utility.FillArray2<byte>(tmpData,0,5,3);//  1.5.2008 war vorher 8 * 3 fest einprogrammiert 
			
			// nLength counts pairs of characters. Each slice of CGlobals.VALUE_WIDTH characters is
			// parsed in base CGlobals.BASE_HEX into tmpData[i / 3][i % 3]; for example "0A1F00"
			// fills row 0 with 0x0A, 0x1F, 0x00. More than 15 bytes would go past the five rows
			// and throw.
			int nLength = strBitArry.Length / 2;
			Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n",nLength));
			
			for (i = 0; i < nLength; ++i)
			{
				string strTemp = strBitArry.Substring(i * CGlobals.VALUE_WIDTH, CGlobals.VALUE_WIDTH);
				tmpData[i/3][i%3] = System.Convert.ToByte (strTemp, CGlobals.BASE_HEX);
			}
			
			// CGlobals.CO9 im Speicher merken..
			Array.Copy(tmpData[0], objectList5573_1_210.conf.info[CGlobals.CO9], 3);
			// The CO data are recomputed from the new CO9 bytes before the states and infos are
			// read below.
			objectList5573_1_210.setup_co_daten();

			
			dataManager.InitIterator ();		// Bitarray
			
			// Each write is preceded by EnableLock with the negated state, so a function block
			// whose state is false is written in locked mode. The loop bounds come from the
			// CGlobals F constants and must match the item list.
			for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO1, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO1, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO2, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO2, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO4, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO4, i), 2, 0);
			} 
			
			for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO5, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO5, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO6, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO6, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}",i,objectList5573_1_210.GetInfoInt(CGlobals.CO7,i)));
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO7, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO7, i), 2, 0);
			} 

			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}",i,objectList5573_1_210.GetInfoInt(CGlobals.CO9, i)));
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO9, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO9, i), 2, 0);
			}

			// Skips five items and writes the sensor data. Configuration data follow only in
			// online mode.
			dataManager. MoveIterator (5);
			objectList5573_1_210.UpdateFuehlerData (ref dataManager);
			
			if (b_OnlineDownload)
			{
				objectList5573_1_210.UpdateConfData (ref dataManager);
			}

			return true;
		}
		// ------------------- 1.5.2008 <= 1-90 --- PostEditFBArray_210
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, 
		                                                      IApplicationInfo a_applicationInfo, 
		                                                      IList<IDelayedOperation> a_delayedOperation)
		{
			// Same as PostEditFBArrayEx_210, but the string is decoded into eight rows of 3 bytes.
			// The rows are mapped through OrderMap to CO1, CO2, CO4, CO5, CO6, CO7, CO8 and CO3,
			// which reverses the encoding in CheckBeforeDownload_190, and the online flag comes
			// from item 335 itself.
			int i;
			//
			byte[][] tmpData = Utility.CreateJaggedArray<byte[][]>(8,3);
			char[] sDelimiter = new char[3];

			CDataManager dataManager = new CDataManager (a_data);
			CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
			objectList5573_1_210.ExtractCommonData (ref dataManager);
			dataManager.InitIterator ();
			dataManager.MoveIterator (334);

			bool b_OnlineDownload;
			string strBitArry = dataManager.ExtractString ();	// Konfiguration 
			b_OnlineDownload = dataManager.ExtractInt () != 0;	// Onlinedownload
			
			Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>",strBitArry));
			int n1 = tmpData.Length;
			int n2 = tmpData[0].Length;
			Utility.FillArray2<byte>(tmpData,0,8,3);//  1.5.2008 war vorher 8 * 3 fest einprogrammiert 
			
			int nLength = strBitArry.Length / 2;
			Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------",nLength));
			
			for (i = 0; i < nLength; ++i)
			{
				string strTemp = strBitArry.Substring(i * CGlobals.VALUE_WIDTH, CGlobals.VALUE_WIDTH);
				// More than 24 decoded bytes would go past the eight rows and throw.
				tmpData[i/3][i%3] = System.Convert.ToByte (strTemp, CGlobals.BASE_HEX);
			}
			
			int[] OrderMap = new int[8]
				{
					CGlobals.CO1,
					CGlobals.CO2,
					CGlobals.CO4,
					CGlobals.CO5,
					CGlobals.CO6,
					CGlobals.CO7,
					CGlobals.CO8,
					CGlobals.CO3
				};
			
			// Each row's three bytes overwrite that CO's info, so all eight configurations are
			// replaced together.
			for (i = 0; i < 8; ++i)
			{
				Array.Copy(tmpData[i], objectList5573_1_210.conf.info[OrderMap[i]], 3);
			}
			
			objectList5573_1_210.setup_co_daten();

			
			dataManager.InitIterator ();		// Bitarray
			
			for (i = CGlobals.F01; i <= CGlobals.F20; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO1, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO1, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F17; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO2, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO2, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F21; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO4, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO4, i), 2, 0);
			} 
			
			for (i = CGlobals.F00; i <= CGlobals.F23; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO5, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO5, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F12; ++i)
			{
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO6, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO6, i), 2, 0);
			} 
			
			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n",i,objectList5573_1_210.GetInfoInt(CGlobals.CO7,i)));
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO7, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO7, i), 2, 0);
			} 

			for (i = CGlobals.F01; i <= CGlobals.F22; ++i)
			{
				Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n",i,objectList5573_1_210.GetInfoInt(CGlobals.CO9,i)));
				dataManager.EnableLock (!objectList5573_1_210.GetState (CGlobals.CO9, i));
				dataManager.AddString (objectList5573_1_210.GetInfoInt (CGlobals.CO9, i), 2, 0);
			}

			dataManager. MoveIterator (5);
			objectList5573_1_210.UpdateFuehlerData (ref dataManager);
			
			if (b_OnlineDownload)
			{
				objectList5573_1_210.UpdateConfData (ref dataManager);
			}

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, 
		                                                 IApplicationInfo a_applicationInfo, 
		                                                 IList<IDelayedOperation> a_delayedOperation)
		{
			// Item 0 is the selection and item 1 the flags. With selection 0, a set bit 0x20 is
			// cleared (0x25 becomes 0x05) and a clear bit leaves the flags as they are. Any other
			// selection is ORed in, so selection 4 with flags 0x21 gives 0x25.
			CDataManager dataManager = new CDataManager (a_data);
			
			dataManager.InitIterator ();
			int nIndex = dataManager.ExtractInt ();
			int nVal = dataManager.ExtractInt ();

			// der folgende Code sorgt dafür dass der kenn.Flähenwert nicht verändert wird wenn
			// der Parameter DHW oder RK1 gewählt/ausgewählt wird
			if (nIndex == 0)
			{
				if ((nVal & 32) == 0)
				{
					nVal |= nIndex;
				}
				else
				{
					nVal &= ~32;
				}
			}
			else
			{
				nVal |= nIndex;
			}
			// ----------------
			
			string.Format("Wahl={0:X2}-SonderFlags={1:X2}x",nIndex,nVal);
			
			// After two reads the cursor is at item 2, so the move of -1 writes the new flags into
			// item 1.
			dataManager.MoveIterator (-1);
			dataManager.AddString (nVal, 2, 0);

			// The flags are also kept globally for later handlers.
			CGlobals.g_intSonderFlags_200 =  nVal;
			
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditBEArray_200 (IList<ITreeItem> a_data, 
		                                                       IApplicationInfo a_applicationInfo, 
		                                                       IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Writes single bits of the value in item 0 into the following items. Through the map,
			// indices 9, 16 and 10 select bits 9, 14 and 10 for items 1 to 3; item 4 is skipped,
			// and items 5 to 7 get bits 9, 12 and 13. For example 0x4200 gives 1, 1, 0 and then 1,
			// 0, 0.
			int[] BE_MAP_200 = 
				new int[17] {0,	1, 2, 3,4,5,15,6, 7, 8, 9,10,11,-1,12,13,14};
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			int nValue = dataManager.ExtractInt ();
			string string1 = String.Format("{0:X2}", nValue);
			dataManager.AddString ((nValue & (1 << BE_MAP_200[9])) != 0 ? 1 : 0, 2, 0);  
			dataManager.AddString ((nValue & (1 << BE_MAP_200[16])) != 0 ? 1 : 0, 2, 0);    
			dataManager.AddString ((nValue & (1 << BE_MAP_200[10])) != 0 ? 1 : 0, 2, 0);
			dataManager.MoveIterator (1);
			dataManager.AddString ((nValue & (1 << BE_MAP_200[9])) != 0 ? 1 : 0, 2, 0);    
			dataManager.AddString ((nValue & (1 << 12)) != 0 ? 1 : 0, 2, 0);   
			dataManager.AddString ((nValue & (1 << 13)) != 0 ? 1 : 0, 2, 0);   
			return true;
		}
		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleEditActionResult EditSchleichMengBegr(
			IList<ITreeItem> a_data,
			IApplicationInfo a_applicationInfo,        
			IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Item layout: 0 value, 1 skipped, 2 label text, 3 bit number, 4 flag mask, 5 offset,
			// 6 special flags 2, followed by key and data pairs. The value goes back into item 0
			// and the flags into item 6.
			CDataManager dataManager = new CDataManager (a_data);
			dataManager.InitIterator ();
			string.Format("{0}", dataManager.GetCount());
			CComboEditDlg dlg = new CComboEditDlg();
			
			string sValue = dataManager.ExtractString();
			dataManager.ExtractString();
			string sDatabaseVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
			string sText = dataManager.ExtractString ();
			int nBitNum = dataManager.ExtractInt ();
			int nFlagMask = dataManager.ExtractInt ();
			int nOffset = dataManager.ExtractInt ();
				string.Format("{0:X2}",CGlobals.g_intSonderFlags2_200);
			CGlobals.g_intSonderFlags2_200 = dataManager.ExtractInt ();

			string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);


			int iLoop = 0;
			bool b_found = false;
			// Database versions below 200 skip four items before the pairs. The version text must
			// be an integer or int.Parse throws.
			if (int.Parse (sDatabaseVersion) < 200)
			{
				dataManager.MoveIterator (4);
				iLoop = 4;
				// iLoop starts at 4 and drops by 2, so exactly two key and data pairs are read. A
				// duplicate key is ignored on this path.
				do
				{
					string sKey = dataManager.ExtractString();
					string sData = dataManager.ExtractString();
					try
					{
						dlg.m_dataMap.Add(sKey, sData);
						if (string.Compare (sData, sValue) == 0)
						{
							b_found = true;
						}
					}
					catch (ArgumentException)
					{
					}
					iLoop -= 2;
				}
				while (iLoop != 0);

				if (!b_found)
				{
					// A value that is in no pair must still be numeric, otherwise int.Parse throws
					// FormatException.
					int.Parse(sValue);
				}

				dlg.m_strChoice = string.Format("{0}", sValue);
				dlg.m_strText = string.Format("{0}", sText);
				dlg.ShowDialog ();
				// Only an explicit OK (DialogResult true) takes the new choice; cancel or close
				// keeps the old value.
				if (dlg.DialogResult == true)
				{
					sValue = string.Format("{0}", dlg.m_strChoice);
				}

			}
			else
			{
				// From version 200 on, the pairs follow directly, and a duplicate key shows its
				// exception text in a message box.
				iLoop = 4;
				do
				{
					string sKey = dataManager.ExtractString();
					string sData = dataManager.ExtractString();
					try
					{
						dlg.m_dataMap.Add(sKey, sData);
						if (string.Compare (sData, sValue) == 0)
						{
							b_found = true;
						}
					}
					catch (ArgumentException eAE)
					{
						System.Windows.MessageBox.Show(eAE.Message + ": " + eAE.StackTrace);
					}
					iLoop -= 2;
				}
				while (iLoop != 0);
				//
				// set the actual value in the combobox
				//
				dlg.m_strChoice = string.Format("{0}", sValue);
				dlg.m_strText = string.Format("{0}", sText);
				dlg.ShowDialog ();
				if (dlg.DialogResult == true)
				{
					sValue = string.Format("{0}", dlg.m_strChoice);
					// O-->integrierendwert; 1-->aktuellenWert
					if (Convert.ToInt32(sValue) != 0)
					{
						// A nonzero choice clears bit 0 of special flags 2. A zero choice sets it
						// and opens a second dialog for the selected mask bit.
						CGlobals.g_intSonderFlags2_200 &= ~(0x1);
					}
					else
					{
						CGlobals.g_intSonderFlags2_200 |= 0x1;
						// The preselected state comes from the mask bit. For example, bit number 3
						// with mask 0x08 gives "1".
						string sStateByte = string.Format("{0}",(nFlagMask & (1 << nBitNum)) !=0 ? 1 : 0);
						string.Format("{0}  {1:X4}",sStateByte,nFlagMask);
						iLoop = 4;
						b_found = false;
						dlg = new CComboEditDlg();
						dlg.m_dataMap.Clear();
						// Reads the next two pairs, which follow the first two on the same cursor.
						do
						{
							string sKey = dataManager.ExtractString();
							string sData = dataManager.ExtractString();
							
							try
							{
								dlg.m_dataMap.Add(sKey, sData);
								if (string.Compare (sData, sStateByte) == 0)
								{
									b_found = true;
								}
							}
							catch (ArgumentException eAE)
							{
								System.Windows.MessageBox.Show(eAE.Message + ": " + eAE.StackTrace);
							}

							iLoop -= 2;
						}
						while (iLoop != 0);

							dlg.m_strChoice = string.Format("{0}", sStateByte);
							dlg.m_strText = string.Format("{0}", sText);
							dlg.ShowDialog ();
						if (dlg.DialogResult == true)
						{
							sStateByte = string.Format("{0}",dlg.m_strChoice);
							string.Format("user choice={0}",sStateByte);
							int n;
							// Choice 0 clears the bit and any other value sets it; for example bit
							// 3 with mask 0x0A set gives 0x0A.
							if (Convert.ToInt32(sStateByte) == 0)
							{
								n = nFlagMask & ~(1 << nBitNum);
								nFlagMask = n;
							}
							else
							{
								n = nFlagMask | (1 << nBitNum);
								nFlagMask = n;
							}
							nFlagMask = n;
							// The updated mask is written back into item 4, where it was read.
							dataManager.InitIterator();
							dataManager.MoveIterator(4);
							dataManager.AddString(nFlagMask, 2, 0);
						}

					}
				}
			}

			// Item 0 receives the chosen value. After that write the cursor is at item 1, so the
			// move of 5 writes special flags 2 into item 6.
			dataManager.InitIterator ();
			dataManager.AddString (sValue, 2, 0);
			dataManager.MoveIterator (5);
			dataManager.AddString (CGlobals.g_intSonderFlags2_200, 2, 0);
			string.Format("{0:X2}",CGlobals.g_intSonderFlags2_200);
			return true;

		}

		// aus dem Kombibox Wert machen zB 0-1 machen jetzt 10 oder 20 usw
		//////////////////////////////////////////////////////////////////////////
		public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data,  IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			// Maps a stored data value to its combo key. The pairs start at item 3, or item 7
			// below database version 200, and two pairs are searched. With pairs ("0", "10") and
			// ("1", "20"), the value "20" becomes "1"; a value not found is returned unchanged.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			string sCompareValue = dataManager.ExtractString ();
			string sProcessedValue51 = dataManager.ExtractString ();
			string sDatabaseVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

			string.Format("Value To Convert({0}",sCompareValue);

			int iTotal = dataManager.GetCount ();
			dataManager.MoveIterator (1);

			// The post-decrement test in the loop ends it after two pairs or at the first match.
			int iLoop = 0;
			if (Convert.ToInt32 (sDatabaseVersion) < 200)
			{
				dataManager.MoveIterator(4);
				iLoop = 4;
			}
			else
			{
				iLoop = 4;
			}

				string sKey = "";
				string sData = "";
				bool b_found = false;

				// den Key des sCompareValue bestimmen 
				do
				{
					sKey = dataManager.ExtractString();
					sData = dataManager.ExtractString();
					if (sData.CompareTo(sCompareValue) == 0)
					{
						b_found = true;
						break;
					}
				}
				while ((iLoop -= 2) != 0);

				if (b_found)
				{
					string.Format("Value({0})   {1} --> {2}",sCompareValue,sKey,sData);
					sCompareValue = sKey;
				}
			
			dataManager.InitIterator ();

			// iconIndex -1 is returned together with the converted value.
			return new TConvertInResult { iconIndex =-1, Value = sCompareValue };

		}

		//////////////////////////////////////////////////////////////////////////
		// aus dem Wert 10 oder 20 machen zB 10-20 machen
		public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			// Reverse of ConvertSchleichMengBegrToProcessed: the key is matched and its data
			// returned, so "1" becomes "20" with the pairs ("0", "10") and ("1", "20"); an unknown
			// key is returned unchanged.
			CDataManager dataManager = new CDataManager (a_data);
			
			dataManager.InitIterator ();
			string sCompareValue = dataManager.ExtractString ();
			string sProcessedValue51 = dataManager.ExtractString ();
			string sDatabaseVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

			string.Format("Value To Convert({0}",sCompareValue);

			int iTotal = dataManager.GetCount ();
			dataManager.MoveIterator (1);

			int iLoop = 0;
			if (Convert.ToInt32 (sDatabaseVersion) < 200)
			{
				dataManager.MoveIterator(4);
				iLoop = 4;
			}
			else
			{
				iLoop = 4;
			}

			string sKey = "";
			string sData = "";
			bool b_found = false;

			// der Wert zum key sData bestimmen 
			do
			{
				sKey = dataManager.ExtractString();
				sData = dataManager.ExtractString();
				if (sKey.CompareTo(sCompareValue) == 0)
				{
					b_found = true;
					break;
				}
			}
			while ((iLoop -= 2) != 0);

			string.Format(" Reverse Value({0})  {1} --> {2}",sCompareValue,sKey,sData);

			if (b_found)
			{
				sCompareValue = sData;
			}

			return sCompareValue;
		}

		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditWahlBA_200 (IList<ITreeItem> a_data,
		                                                      IApplicationInfo a_applicationInfo, 
		                                                      IList<IDelayedOperation> a_delayedOperation)
		{
			// After the common data, the next two ints are the choice and the raw mask. A nonzero
			// choice clears bit 0x2, so 0x07 becomes 0x05, and leaves an already clear bit as it
			// is; a zero choice sets it, so 0x05 becomes 0x07.
			CDataManager dataManager = new CDataManager (a_data);
			CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
			objectList5573_1_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			
			objectList5573_1_210.ExtractCommonData (ref dataManager);
			
			int nValue = dataManager.ExtractInt ();
			int nRawValueMask = dataManager.ExtractInt ();

			if (nValue != 0)
			{
				if ((nRawValueMask & 0x2) == 0)
				{
					nRawValueMask |= 0;
				}
				else
				{
					nRawValueMask &= ~0x2;
				}
			}
			else
			{
				nRawValueMask |= 0x2;
			}

			// The mask is stored globally before the CO data are recomputed and the common data
			// are written back.
			CGlobals.g_intSonderFlags_200 =  nRawValueMask; 
			objectList5573_1_210.setup_co_daten ();
			objectList5573_1_210.UpdateCommonData (ref dataManager);

			// The mask is written one item past where UpdateCommonData leaves the cursor.
			dataManager.MoveIterator (1);
			dataManager.AddString (nRawValueMask, 2, 0);
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditSchleichMengBegr(
			IList<ITreeItem> a_data,
			IApplicationInfo a_applicationInfo,		
			IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Items: 0 float, 1 value, 2 bit state, 3 bit number, 4 mask, 5 offset, 6 loop count,
			// followed by the targets. The float is replaced by the database version. From version
			// 200 on, a value of 0 returns at once, and a nonzero value is replaced by the mask
			// bit itself.
			CDataManager dataManager = new CDataManager (a_data);
			dataManager.InitIterator ();

			float fVersionFloat = (float) dataManager.ExtractFloat();
			fVersionFloat = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
			int nValue = dataManager.ExtractInt ();
			if((nValue == 0) && (fVersionFloat >= 200))
			{
				return true;
			}

			int nOffset;
			dataManager.MoveIterator (1);
			int nBitNum = dataManager.ExtractInt ();
			int nFlagMask = dataManager.ExtractInt ();
			nOffset = dataManager.ExtractInt ();
			int nLoop = dataManager.ExtractInt ();
			if (fVersionFloat >= 200)
			{
				nValue = (nFlagMask & (1 << nBitNum)) != 0 ? 1 : 0;
			}

			//--- Ausnahme die eingestellte zahl "nLoop" in den Actions schreiben
            if (nLoop != 0)
			    string.Format("PostEditSchleichMengBegr {0} value {1}",a_data.Count,nValue);

			// The value is written into the nLoop items that follow the loop count; with nLoop 0
			// nothing is written.
			for (int i = 0; i < nLoop; i++)
			{
				dataManager.AddString (nValue, 2, 0);
			}

			int n;
			// Value 0 clears the mask bit and any other value sets it. From version 200 on, the
			// value came from that same bit, so the mask does not change.
			if (nValue == 0)
			{
				n = nFlagMask & ~(1 << nBitNum);
				nFlagMask = n;
			}
			else
			{
				n = nFlagMask | (1 << nBitNum);
				nFlagMask = n;
			}
			nFlagMask = n;

			// Writes the bit state into item 2 and the mask into item 4, where it was read. For
			// example, bit 1 with mask 0x0A gives item 2 = 1.
			dataManager.InitIterator ();

			dataManager.MoveIterator (2);
			dataManager.AddString ((nFlagMask & (1 << nBitNum)) != 0 ? 1 : 0, 2, 0);
			dataManager.MoveIterator (1);
			dataManager.AddString (nFlagMask, 2, 0);
			dataManager.MoveIterator (2);
			string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}",nFlagMask,nValue);
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, 
		                                                               IApplicationInfo a_applicationInfo, 
		                                                               IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{
			// Item 0 is the flags. Item 1 is read but replaced by the user level. Item 2 gets 32
			// when bit 0x20 is set and 0 otherwise.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			int nValue = dataManager.ExtractInt ();
			int nValue2 = dataManager.ExtractInt ();
			nValue2 = a_applicationInfo.getDatabase().userLevel;
			int nOffset = (nValue & 0x20) != 0 ? 32 : 0;
			// User levels 1 and 3 set the global adaption flag to 1 and OR bit 0 into the flags;
			// all other levels set it to 0 and leave the flags unchanged. For example 0x20 at
			// level 3 gives item 2 = 32 and item 0 = 0x21.
			switch (nValue2)
			{
				case 1: 
				case 3:
					CGlobals.g_intExtKurzAdap_200 = 1;
					break;
				default:
					CGlobals.g_intExtKurzAdap_200 = 0;
					break;
			}
			
			if (CGlobals.g_intExtKurzAdap_200 != 0)
			{
				nValue |= CGlobals.g_intExtKurzAdap_200;
			}

			dataManager.AddString (nOffset, 2, 0);

			dataManager.InitIterator ();
			dataManager.AddString (nValue, 2, 0);
			return true;

		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, 
		                                                                  IApplicationInfo a_applicationInfo, 
		                                                                  IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////

		{
			// Normalizes the tariff switch value in item 0: 0x81 and 0x82 become 0x80, and 0x01
			// and 0x02 become 0x00. Any other value stays unchanged and only updates the global.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();

			CGlobals.g_intTarifUmSchaltung_200 = dataManager.ExtractInt ();
			if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || 
			    CGlobals.g_intTarifUmSchaltung_200 == 0x82)
			{
				CGlobals.g_intTarifUmSchaltung_200 = 0x80;
				// The move of -1 goes back to the item just read, so the normalized value replaces
				// it.
				dataManager.MoveIterator (-1);
				dataManager.AddString (CGlobals.g_intTarifUmSchaltung_200, 0, 1);
			}
			else if (CGlobals.g_intTarifUmSchaltung_200 == 0x01 || 
			         CGlobals.g_intTarifUmSchaltung_200 == 0x02)
			{
				CGlobals.g_intTarifUmSchaltung_200 = 0x00;
				dataManager.MoveIterator (-1);
				dataManager.AddString (CGlobals.g_intTarifUmSchaltung_200, 0, 1);
			}
			return true;

		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditExFerienArray_200 (IList<ITreeItem> a_data, 
		                                                             IApplicationInfo a_applicationInfo, 
		                                                             IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{

			// Only reads the first string; nothing is written back.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			string sValue = dataManager.ExtractString ();
			return true;
		}

		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditSpecialFunctions2_200 (IList<ITreeItem> a_data, 
		                                                                 IApplicationInfo a_applicationInfo, 
		                                                                 IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{

			// Keeps the flags from item 0 globally and writes bit 0 of them into item 1.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			CGlobals.g_intSonderFlags2_200 = dataManager.ExtractInt ();
			dataManager.AddString (CGlobals.g_intSonderFlags2_200 & (0x1), 2, 0);
			return true;
		}
		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, 
		                                                             IApplicationInfo a_applicationInfo, 
		                                                             IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{
			// Keeps the start and stop times globally. EnableLock is passed true when the two
			// differ, so equal times such as 0 and 0 pass false.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			CGlobals.g_intStartZeit_200 = dataManager.ExtractInt ();
			CGlobals.g_intStopZeit_200 = dataManager.ExtractInt ();
			dataManager.EnableLock (!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditGrenzWert_200 (IList<ITreeItem> a_data, 
		                                                         IApplicationInfo a_applicationInfo, 
		                                                         IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{
			// A nonzero selector stores the value as the flow limit, and zero stores it as the
			// power limit. The cast truncates toward zero, so 12.9 becomes 12.
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();

			int nValue2 = dataManager.ExtractInt ();
			double dValue3 = dataManager.ExtractFloat ();

			if (nValue2 != 0)
			{
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dValue3;
			}
			else
			{
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)dValue3;
			}
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostReadSchleichMengBegr (IList<ITreeItem> a_data, 
		                                                            IApplicationInfo a_applicationInfo, 
		                                                            IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{
			CDataManager dataManager = new CDataManager (a_data);
			dataManager.InitIterator ();

			float fVersionFloat = (float) dataManager.ExtractFloat();
			int nValue = dataManager.ExtractInt ();
			if((nValue != 0) && (fVersionFloat >= 200))
			{
				return true;
			}

			int nOffset;
			dataManager.MoveIterator (1);

			int nBitNum = dataManager.ExtractInt ();
			int nFlagMask = dataManager.ExtractInt ();
			int nShadowMask = dataManager.ExtractInt ();
			nOffset = dataManager.ExtractInt ();
			if (fVersionFloat >= 200)
			{
				nValue = (nFlagMask & (1 << nBitNum)) != 0 ? 1 : 0;
			}

			if (nOffset != 0)
				string.Format("PostEditSchleichMengBegr {0} value {1}",a_data.Count(),nValue);

			for (int i = 0; i < nOffset; i++)
			{
				dataManager.AddString (nValue, 2, 0);
			}

			int n;
			if (nValue == 0)
			{
				n = nFlagMask & ~(1 << nBitNum);
				nFlagMask = n;
			}
			else
			{
				n = nFlagMask | (1 << nBitNum);
				nFlagMask = n;
			}
			nFlagMask = n;

			dataManager.InitIterator ();

			dataManager.MoveIterator (2);
			dataManager.AddString ((nFlagMask & (1 << nBitNum)) != 0 ? 1 : 0, 2, 0);
			dataManager.MoveIterator (1);
			dataManager.AddString (nFlagMask, 2, 0);
			dataManager.AddString (nShadowMask, 2, 0);
			string.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}",nFlagMask,nValue);

			return true;
		}
		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, 
		                                                              IApplicationInfo a_applicationInfo, 
		                                                              IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
				
			// Recomputes the CO data and writes the common data back. The next two ints are the
			// model code and the raw reading mode.
			try
			{
				Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
				CDataManager dataManager = new CDataManager (a_data);
				CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
				objectList5573_1_210.ExtractCommonData (ref dataManager);
				objectList5573_1_210.setup_co_daten();
				objectList5573_1_210.UpdateCommonData (ref dataManager);
				//--------------------------------------
				int nModelCode = dataManager.ExtractInt ();
				int nRawValue = dataManager.ExtractInt ();
				// Only the low four bits are kept, so 0x1F becomes 0x0F and is written back into
				// the item it was read from.
				nRawValue &= 0x000F; // F09 = writen , F10 = automatic
				
				dataManager.MoveIterator (-1);//WW Schleicherkennung.....
				dataManager.AddString (nRawValue, 0, 16388);
				// The item stays unlocked only when the model code is 2, the raw value is 1 and
				// CO6 F10 is active. Any exception shows a message and returns false.
				dataManager.EnableLock ((nModelCode != 2) ||
				                        (nRawValue != 1) ||
				                        (!objectList5573_1_210.GetInfo(CGlobals.CO6, CGlobals.F10)));
				return true;
			}
			catch (Exception exc)
			{
				System.Windows.MessageBox.Show("PostEditWMZ1ReadingMode_190: " + exc.Message);
				return false;
			}
		}	
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200 (IList<ITreeItem> a_data, 
		                                                                  IApplicationInfo a_applicationInfo, 
		                                                                  IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
			
		{
			// Items: 0 forward switch, 1 manual tariff, 2 tariff. When switching forward, the low
			// bytes of manual and current tariff are ORed, so manual 0x01 with tariff 0x80 gives
			// 0x81 in item 2. Otherwise the same normalization as PostWriteWMZ1TarUmSchaltung_200
			// applies.
			try
			{
				CDataManager dataManager = new CDataManager (a_data);

				dataManager.InitIterator ();
				bool bWeiterSchalten = dataManager.ExtractInt () != 0;
				int nTarManuell = dataManager.ExtractInt ();
				int nTarif = dataManager.ExtractInt ();
				CGlobals.g_intTarifUmSchaltung_200 = nTarif;
				if (bWeiterSchalten)
				{
					nTarif = (byte)nTarManuell | (byte)CGlobals.g_intTarifUmSchaltung_200;
					dataManager.MoveIterator (-1);
					dataManager.AddString (nTarif, 2, 0);
				}
				else if (CGlobals.g_intTarifUmSchaltung_200 == 0x81 || 
				         CGlobals.g_intTarifUmSchaltung_200 == 0x82)
				{
					CGlobals.g_intTarifUmSchaltung_200 = 0x80;
					dataManager.MoveIterator (-1);
					dataManager.AddString (CGlobals.g_intTarifUmSchaltung_200, 0, 1);
				}
				else if (CGlobals.g_intTarifUmSchaltung_200 == 0x01 || 
				         CGlobals.g_intTarifUmSchaltung_200 == 0x02)
				{
					CGlobals.g_intTarifUmSchaltung_200 = 0x00;
					dataManager.MoveIterator (-1);
					dataManager.AddString (CGlobals.g_intTarifUmSchaltung_200, 0, 1);
				}
				return true;
			}
			catch (Exception exc)
			{
				System.Windows.MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + exc.Message);
				return false;
			}
		}	
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditFlowRate_200 (IList<ITreeItem> a_data, 
		                                                        IApplicationInfo a_applicationInfo, 
		                                                        IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			
			// Copies the flow-rate values into the active function block slots, but only when
			// online or when the download flag is clear; otherwise it only traces the flags.
			bool b5573FB10 = false;
			bool b5573FB11 = false;
			bool b5573FB13 = false;
			bool b5593FB11 = false;
			bool b5593FB12 = false;
			int i;
			// --- begin SCM Export
			bool b_OnlineDownload;
			double[] fData = new double[8];
			/// --Ende SCM Export
			CDataManager dataManager = new CDataManager (a_data);
			CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
			CObject5573_1_210 objectRef = objectList5573_1_210;
			
			objectList5573_1_210.m_iUserLevel = objectList5573_1_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			objectList5573_1_210.ExtractCommonData (ref dataManager);
			objectList5573_1_210.setup_co_daten();
			// The states of CO5 FB10, FB11 and FB13 and of CO6 FB11 and FB12 are read before the
			// cursor moves on.
			b5573FB10 = objectList5573_1_210.GetInfo (CGlobals.CO5, 10);
			b5573FB11 = objectList5573_1_210.GetInfo (CGlobals.CO5, 11);
			b5573FB13 = objectList5573_1_210.GetInfo (CGlobals.CO5, 13);
			b5593FB11 = objectList5573_1_210.GetInfo (CGlobals.CO6, 11);
			b5593FB12 = objectList5573_1_210.GetInfo (CGlobals.CO6, 12);

			// One int is skipped, and the next int is the download flag.
			dataManager.ExtractInt ();
			bool bIsOnlineMode = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode; 
			b_OnlineDownload = dataManager.ExtractInt () != 0;
			
			
			// ---------- Beginn Export von TV3SCMPostEditFlowRate_190
			if (bIsOnlineMode || !(b_OnlineDownload))
			{
				// Relative to the cursor r, eight floats are read from r+20..r+27. fData[1]
				// becomes the power limit and fData[5] the flow limit, both truncated to int, and
				// the move of -28 returns to r.
				dataManager.MoveIterator (20);
				for (i = 0; i < 8; ++i)
				{
					fData[i] = (float)dataManager.ExtractFloat();
					Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n",i,fData[i]));
				}
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)fData[1];
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fData[5]; //m3/hx10  

				dataManager.MoveIterator (-28);
				
				// CO5 FB10 writes fData[0..3] to r..r+3. CO5 FB11 writes fData[4..7] to r+4..r+7,
				// and with FB13 also fData[0..3] to r+8..r+11. Without CO5 FB11, CO6 FB11 writes
				// fData[4..7] to r+12..r+15. This method has no CO6 FB12 branch.
				if (b5573FB10)
				{
					for (i = 0; i < 4; ++i)
					{
						dataManager.AddString (fData[i], 2, 0);
					}
					dataManager.MoveIterator (-4);
				}
				
				if (b5573FB11)
				{
					dataManager.MoveIterator (4);
					for (i = 0; i < 4; ++i)
					{
						dataManager.AddString (fData[i + 4], 2, 0);
					}
					dataManager.MoveIterator (-8);
					if (b5573FB13)
					{
						dataManager.MoveIterator (8);
						for (i = 0; i < 4; ++i)
						{
							dataManager.AddString (fData[i], 2, 0);
						}
						dataManager.MoveIterator (-12);
					}
				}
				else
				{
					if (b5593FB11)
					{
						dataManager.MoveIterator (12);
						for (i = 0; i < 4; ++i)
						{
							dataManager.AddString (fData[i + 4], 2, 0);
						}
						dataManager.MoveIterator (-16);
					}
				}
				return true;
			}
			string sTest = "PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n";
			object[]  list =new object[5]{b5573FB10,b5573FB11,b5593FB11,b5593FB12,b_OnlineDownload};
			Trace.WriteLine (string.Format(sTest,list));
			
			return true;
		}	
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, 
		                                                            IApplicationInfo a_applicationInfo, 
		                                                            IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
				
			// Recomputes the CO data and writes the common data back, then reads the model value
			// and the raw value.
			try
			{
				Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
				CDataManager dataManager = new CDataManager (a_data);
				CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
				objectList5573_1_210.ExtractCommonData (ref dataManager);
				objectList5573_1_210.setup_co_daten();
				objectList5573_1_210.UpdateCommonData (ref dataManager);
				//--------------------------------------
				int nModelwert = dataManager.ExtractInt ();
				int nRawValue = dataManager.ExtractInt ();
				
				// A model value outside 2 to 5 is replaced by the raw value, which is also written
				// to item 142 with AddString(..., 2, 1).
				if(nModelwert < 2 || nModelwert > 5)
				{
					dataManager.InitIterator ();
					dataManager.MoveIterator (142);
					dataManager.AddString (nRawValue, 2, 1);
					nModelwert = nRawValue;
				}
				
				dataManager.InitIterator ();
				// Moves to item 145 to read the plugin option.
				dataManager.MoveIterator (143);
				
				dataManager.MoveIterator (2); 
				int nPluginOp2 = dataManager.ExtractInt ();
				// wenn Plugin On softlocked nPluginOp2 darf Schreibzugriff sonst nicht
				// true =lock der Parameter nPluginOp2 ist vom Plugin abhängig
				dataManager.EnableLock ((nModelwert != 2) ||
				                        (nPluginOp2 != 1) ||
				                        (!objectList5573_1_210.GetInfo(CGlobals.CO6, CGlobals.F10))); //(CGlobals.CO6...F10) is AKTIVIERUNG_SW_UMSCHALTUNG - PAR98-1
				
				return true;
			}
			catch (Exception exc)
			{
				System.Windows.MessageBox.Show("PostEditWMZ1ModelCode_190: " + exc.Message);
				return false;
			}
		}	
		
		//
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditM2Param_210 (IList<ITreeItem> a_data, 
		                                                       IApplicationInfo a_applicationInfo, 
		                                                       IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Copies nine release parameters between blocks depending on whether the hot water
			// circuit uses a mixer.
			bool bCo4Active = true;
			int i;

			float[] fData = new float[9];

			CDataManager dataManager = new CDataManager (a_data);
			CObject5573_1_210 objectList5573_1_210 = new CObject5573_1_210();
			objectList5573_1_210.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			objectList5573_1_210.ExtractCommonData (ref dataManager);
			objectList5573_1_210.setup_co_daten();

			// frage Status des Drittheizkreises
			objectList5573_1_210.GetInfo (CGlobals.CO9, CGlobals.F08);
			// WWmitMischer decides the offset of the source or target block.
			bCo4Active = objectList5573_1_210.WWmitMischer();

			bool b_isOnlineDownload = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode; 
			// The download flag from the item replaces the online-mode value read just before.
			b_isOnlineDownload = dataManager.ExtractInt () != 0;
			Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)",bCo4Active.ToString());
			int nDnLdOffset = 0;
			// Online download: the block at +18 (with mixer) or +9 (without) is copied to the
			// first nine items, the same steps as in CheckBeforeDownload_190.
			if (b_isOnlineDownload)
			{
				if (bCo4Active)
				{
					dataManager.MoveIterator (18);
					nDnLdOffset = 18;
				}
				else
				{
					dataManager.MoveIterator (9);
					nDnLdOffset = 9;
				}
				for (i = 0; i < 9; ++i)
				{
					fData[i] = (float)dataManager.ExtractFloat();
				}
				dataManager.MoveIterator (-nDnLdOffset - 9);
				for (i = 0; i < 9; ++i)
				{
					dataManager.AddString (fData[i], 2, 0);
				}
			}
			else
			{
				// lies die 9 Freitgabe Parameter "von oben rein werfen"
				for (i = 0; i < 9; ++i)
				{
					// Otherwise the first nine values are copied forward: after reading them the
					// cursor is at +9. With a mixer a further move of 9 writes them to +18..+26;
					// without, they go to +9..+17.
					fData[i] = (float)dataManager.ExtractFloat();
				}
				if (bCo4Active)
				{
					dataManager.MoveIterator (9);
				}
				else
				{
					dataManager.MoveIterator (0);	// in TV3 waren es 18, obwohl ein 4´ter Fuehler nicht operativ war. das auskommentieren scheint richtig zu sein! 
				}
				for (i = 0; i < 9; ++i)
				{
					dataManager.AddString (fData[i], 2, 0);
				}
			}
			
			return true;
		}

		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditAnaBin_200 (IList<ITreeItem> a_data, 
		                                                      IApplicationInfo a_applicationInfo, 
		                                                      IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Does nothing and returns true.
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleEditActionResult EditVorrang(
			IList<ITreeItem> a_data,
			IApplicationInfo a_applicationInfo,        
			IList<IDelayedOperation> a_delayedOperation)
		//////////////////////////////////////////////////////////////////////////
		{
			// Keys are bit masks with 1 = RK1, 2 = RK2, 4 = RK3 and 8 = TWW, so "5" means RK1 +
			// RK3.
			Dictionary<string, string> dValues = new Dictionary<string, string>
			                                     	{
			                                     		{"1", "RK1"},
			                                     		{"2", "RK2"},
			                                     		{"3", "RK1 + RK2"},
			                                     		{"4", "RK3"},
			                                     		{"5", "RK1 + RK3"},
			                                     		{"6", "RK2 + RK3"},
			                                     		{"7", "RK1 + RK2 + RK3"},
			                                     		{"8", "TWW"},
			                                     		{"9", "RK1 + TWW"},
			                                     		{"10", "RK2 + TWW"},
			                                     		{"11", "RK1 + RK2 + TWW"},
			                                     		{"12", "RK3 + TWW"},
			                                     		{"13", "RK1 + RK3 + TWW"},
			                                     		{"14", "RK2 + RK3 + TWW"},
			                                     		{"15", "RK1 + RK2 + RK3 + TWW"}
			                                     	};

			
			CDataManager dataManager = new CDataManager (a_data);
			dataManager.InitIterator ();
			string sCurValue = dataManager.ExtractString ();
			
			int nMaxMask = 0;
			
			RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
			// The allowed mask comes from an image generated from the items.
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			RENVOTIX_302.RENVOTIXRangeVorrangRegelkreisBestimmen(ref aktuellesAbbild, ref nMaxMask);
			
			CComboEditDlg dlg = new CComboEditDlg();
			// Offers every nonzero combination whose bits all lie within the allowed mask. For
			// example a mask of 5 offers 1, 4 and 5. A mask above 15 has no label for 16 and makes
			// the lookup throw.
			for (int i = 0; i <= nMaxMask; i++)
			{
				if (((i & nMaxMask) > 0) && ((i &~nMaxMask) == 0))
				{
					// The dialog map is keyed by label with the numeric mask as data.
					dlg.m_dataMap.Add(dValues[i.ToString()], i.ToString());
				}
			}

			dlg.m_strChoice = string.Format("{0}", sCurValue);
			dlg.m_strText = string.Format("{0}", a_data[0].name);
			if (dlg.ShowDialog().GetValueOrDefault(false))
			{
				sCurValue = string.Format("{0}", dlg.m_strChoice);
			}
			// After reading item 0 the cursor is at item 1, so the move of -1 writes the choice
			// back into item 0.
			dataManager.MoveIterator(-1);
			dataManager.AddString(sCurValue, 2, 0);
			
			return true;
		}
		
		//////////////////////////////////////////////////////////////////////////
		public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data,  IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			// Item 0 is the value and item 1 the processed value, whose icon index is reused. The
			// pairs follow, and the data side is matched to return the label; for example "5"
			// matched with ("RK1 + RK3", "5") gives "RK1 + RK3".
			CDataManager dataManager = new CDataManager (a_data);
			TConvertInResult temp = new TConvertInResult { iconIndex = a_data[1].iconIndex};
			try
			{
				dataManager.InitIterator ();
				string sCompareValue = dataManager.ExtractString ();
				string sProcessedValue51 = dataManager.ExtractString ();
				
				string sDebugString = sCompareValue + ", " + sProcessedValue51;
				int iTotal = dataManager.GetCount ();
				sDebugString = sDebugString + iTotal.ToString() + ", ";
				// Two items are taken off for value and processed value, and pairs are read while
				// at least two items remain.
				iTotal -= 2;
				
				string sKey = string.Empty;
				string sData = String.Empty;
				bool b_found = false;
				for (; iTotal >= 2; iTotal -= 2)
				{
					sKey = dataManager.ExtractString();
					sData = dataManager.ExtractString();
					sDebugString = sDebugString + "("+ sKey + ", " + sData + "), ";
					if (String.Compare (sData, sCompareValue) == 0)
					{
						b_found = true;
						break;
					}
				}

				if (b_found)
				{
					temp.Value = sKey;
				}
				else
				{
					// Without a match the label falls back to "Rk1".
					temp.Value = string.Format("{0}", "Rk1");
				}
				
			}
			catch (Exception exc)
			{
				// An exception only shows a message box, and the result is returned with whatever
				// Value it had by then.
				System.Windows.MessageBox.Show(exc.Message + " " + exc.StackTrace);
			}
			return temp;	
		}

		//////////////////////////////////////////////////////////////////////////
		public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			// Reverse of ConvertVorrangToProcessed: the label is matched against keys and its mask
			// returned. It requires an even number of items after item 0, because the counter is
			// tested for exactly zero.
			CDataManager dataManager = new CDataManager (a_data);
			
			dataManager.InitIterator ();
			string sCompareValue = dataManager.ExtractString ();

			int iTotal = dataManager.GetCount ();
			iTotal -= 1;
			
			string sKey = string.Empty;
			string sData = string.Empty;
			bool b_found = false;
			for (; iTotal != 0; iTotal -= 2)
			{
				sKey = dataManager.ExtractString();
				sData = dataManager.ExtractString();
				if (String.Compare (sKey, sCompareValue) == 0)
				{
					b_found = true;
					break;
				}
			}
			
			if (b_found)
			{
				sCompareValue = sData;
			}
			return sCompareValue;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditVorrang(
			IList<ITreeItem> a_data,
			IApplicationInfo a_applicationInfo,
			IList<IDelayedOperation> a_delayedOperation)
				//////////////////////////////////////////////////////////////////////////
		{
			// The int read from item 0 is written unchanged into item 1.
			CDataManager dataManager = new CDataManager (a_data);
			
			dataManager.InitIterator ();
			int nValue = dataManager.ExtractInt ();
			
			dataManager.AddString (nValue, 2, 0);
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult FB_Aendern( IList<ITreeItem> a_data,
		                                              IApplicationInfo a_applicationInfo, 
		                                              IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{

			// Handles a function block change. The calling item at index 0 is removed from the
			// caller's own list. The method then finds the caller's parameter after
			// "STARTREGLERABBILD", counts the block markers before it, and lets QCAFBAendern
			// change the image.
			int nAnzAnlagenFBsVorher = 0;
			int nAnzFBAnlage = 0;
			int nPositionOfFBAreaStart = 0;
			int nPositionOfFBDatasetStart = 0;
			ITreeItem treeItemCurrent = a_data[0];
			a_data.RemoveAt(0);
			IBaseParameter caller = (IBaseParameter) treeItemCurrent;
			while (	a_data[nPositionOfFBAreaStart++].name != "STARTREGLERABBILD");
			// After the search the index is one past the marker. Without a marker the indexing
			// runs off the list and throws.
			nPositionOfFBDatasetStart = nPositionOfFBAreaStart;
			for		(; nPositionOfFBDatasetStart < a_data.Count; nPositionOfFBDatasetStart++)
			{
				// Items whose type name contains DIRECTORYTABLE (checked in upper case) are
				// skipped. Items that are not IBaseParameter throw on the cast, and the exception
				// is ignored.
				if (!a_data[nPositionOfFBDatasetStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					try
					{
						if (caller.id == ((IBaseParameter)a_data[nPositionOfFBDatasetStart]).id)
						{
							break;
						}
					}
					catch (Exception)
					{
						
					}
				}
			}
			// A caller id that is not found ends the handler with no change.
			if (nPositionOfFBDatasetStart == a_data.Count)
			{
				return true;
			}
			while(true)
			{
				// Walks backward to the nearest directory table and counts "FBPARAMETERANFANG"
				// markers on the way. For example, a directory table at 30, markers at 33 and 38
				// and the caller at 40 give 2, and the block count is parsed from the name of item
				// 31.
				nPositionOfFBDatasetStart--;//letztes Datenelement vor der Referenz
				if (a_data[nPositionOfFBDatasetStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					break;
				}
				else
				{
					if (a_data[nPositionOfFBDatasetStart].name == "FBPARAMETERANFANG")
					{
						nAnzAnlagenFBsVorher++;
					}
				}
			}
			//Aufrufende Fb einlesen
			nAnzFBAnlage = Convert.ToInt32(a_data[nPositionOfFBDatasetStart+1].name);
			RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			// Once the image is changed, it is imported, recomputation is suppressed once and the
			// analog output input list is kept.
			RENVOTIX_302.QCAFBAendern(ref aktuellesAbbild, nAnzFBAnlage, nAnzAnlagenFBsVorher);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;
			aktuellesAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList,0);

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult Anlage_Aendern( IList<ITreeItem> a_data,
		                                              IApplicationInfo a_applicationInfo, 
		                                              IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Starts from a cold-start image, overlays the item values, applies the plant change
			// and imports. The next recomputation is then skipped.
			RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
				RENVOTIX_302.RENVOTIXReglerKaltstart(ref aktuellesAbbild);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			RENVOTIX_302.RENVOTIXAnlageAendern(ref aktuellesAbbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;
			aktuellesAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList,0);
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult FB_Parameter_Aendern( IList<ITreeItem> a_data,
		                                              IApplicationInfo a_applicationInfo, 
		                                              IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Handles a change of one function block parameter. The caller is moved to the end of
			// the list, so the forward search always finds a match, at the latest the appended
			// item.
			int nAnzAnlagenFBsVorher = 0;
			int nAnzFBAnlage = 0;
			int nPositionOfFBAreaStart = 0;
			int nPositionOfFBDatasetStart = 0;
			int nPositionOfParameter = 0;
			ITreeItem treeItemCurrent = a_data[0];
			a_data.RemoveAt(0);
			a_data.Add(treeItemCurrent);
			IBaseParameter caller = (IBaseParameter) treeItemCurrent;
			IList<IBaseTreeNode> itbl = a_data[0].database.currentTreeTable.getParameterTreeNodes(caller);
			// A caller whose only tree node's full name contains the hidden-directory prefix is
			// left unchanged.
			if (itbl.Count == 1)
			{	
				if ((itbl[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
				{
					return true;
				}			
			}
			
			while (	a_data[nPositionOfFBAreaStart++].name != "STARTREGLERABBILD");
			nPositionOfFBDatasetStart = nPositionOfFBAreaStart;
			for		(; nPositionOfFBDatasetStart < a_data.Count; nPositionOfFBDatasetStart++)
			{
				if (!a_data[nPositionOfFBDatasetStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					try
					{
						if (caller.id == ((IBaseParameter)a_data[nPositionOfFBDatasetStart]).id)
						{
							break;
						}
					}
					catch (Exception)
					{
						
					}
				}
			}
			// Counts the items between the caller and its block marker. For example, a marker at
			// 40 and the caller at 43 give 2 (indices 42 and 41 do not match, 40 does).
			while (a_data[nPositionOfFBDatasetStart - nPositionOfParameter - 1].name != "FBPARAMETERANFANG")
			{
				nPositionOfParameter++;
			}
			// More than 20 items between marker and caller ends the handler without change.
			if (nPositionOfParameter > 20)
			{
				return true;
			}
			// With the example above the index becomes 39. The loop decrements first, so counting
			// starts at 38 and the caller's own marker is not counted.
			nPositionOfFBDatasetStart -= (nPositionOfParameter + 2);
			while(true)
			{
				nPositionOfFBDatasetStart--;//letztes Datenelement vor der Referenz
				if (a_data[nPositionOfFBDatasetStart].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
				{
					break;
				}
				else
				{
					if (a_data[nPositionOfFBDatasetStart].name == "FBPARAMETERANFANG")
					{
						nAnzAnlagenFBsVorher++;
					}
				}
			}
			//Aufrufende Fb einlesen
			nAnzFBAnlage = Convert.ToInt32(a_data[nPositionOfFBDatasetStart+1].name);
			RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			// The edited value is copied into the image before the routine runs, and the
			// parameter's position in its block is passed along.
			RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(treeItemCurrent, aktuellesAbbild, m_dbSPPTabelle);
			RENVOTIX_302.QCAFBParameterAendern(ref aktuellesAbbild, nAnzFBAnlage, nAnzAnlagenFBsVorher, nPositionOfParameter);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;
			aktuellesAbbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList,0);

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PA_Parameter_Aendern( IList<ITreeItem> a_data,
		                                              IApplicationInfo a_applicationInfo, 
		                                              IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// The value is saved before the caller is removed from the list, because image
			// generation sets the item again.
			ITreeItem treeItemCurrent = a_data[0];
			string curValue = a_data[0].Value;
			a_data.RemoveAt(0);
			RENVOTIXAnbindung.Reglerabbild aktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			treeItemCurrent.Value = curValue; //weil es von "invalid state" eben wieder von sich zu sich selbst gesetzt wird
			RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(treeItemCurrent, aktuellesAbbild, m_dbSPPTabelle);
			RENVOTIX_302.RENVOTIXGetVerriegelungen(ref aktuellesAbbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, aktuellesAbbild, m_dbSPPTabelle);
			m_bVerriegelungenBerechnen = false;
			// Every enabled item with a lower or upper limit flag is clamped on both sides. For
			// example, a maximum of 90 turns 95 into 90, and each clamp is traced.
			foreach (ITreeItem ti in a_data.Where(c => c is IBaseParameter && (c.parameterFlags & (TParameterFlags.FlagLowerLimit |TParameterFlags.FlagUpperLimit)) != 0
			                                      	&& (c.parameterFlags & TParameterFlags.FlagDisabled) == 0))
			{
				bool bIsInLimit = false;
				if (ti.doubleValue > ti.maxValue)
				{
					ti.doubleValue = ti.maxValue;
					bIsInLimit = true;
				}
				else if (ti.doubleValue < ti.minValue)
				{
					ti.doubleValue = ti.minValue;
					bIsInLimit = true;
				}
				if (bIsInLimit)
				{
					Trace.WriteLine("Parameter " + ti.name + " : wurde begrenzt ###############################################");
				}
			}
	
			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static string GetDefaultValue (IList<ITreeItem> a_data,
		                                              IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			// The id of item 0 is looked up. An unknown id, an empty default or any exception
			// gives "0".
			try
			{
				int nId = ((IBaseParameter)a_data[0]).id;
				// The cache is built once. Defaults come from a cold-start image, and fixed
				// defaults override them only for ids among items 1 onward of this first call. If
				// an exception stops the build, the partly filled cache is kept and not rebuilt.
				if(m_dDefaults == null)
				{
					m_dDefaults = new Dictionary<int, string>();
					if(m_dbSPPTabelle == null)
					{
						SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
					}
					RENVOTIXAnbindung.Reglerabbild datenabbildOnline = new RENVOTIXAnbindung.Reglerabbild(1);
					RENVOTIX_302.RENVOTIXReglerKaltstart(ref datenabbildOnline);
					RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, datenabbildOnline, m_dbSPPTabelle, m_dDefaults);
					
					for (int nZaehler = 1; nZaehler < a_data.Count; nZaehler++)
					{
						if (a_data[nZaehler] is IBaseParameter)
						{
							int  nCurParameterId = (a_data[nZaehler] as IBaseParameter).id;
							string sDefaultVal = m_dDefaults.ContainsKey(nCurParameterId) ? m_dDefaults[nCurParameterId] : null;
							if(m_dFixDefaults.ContainsKey(nCurParameterId))
							{
								sDefaultVal = m_dFixDefaults[nCurParameterId];	
							}
							
							if(sDefaultVal != null)
							{
								m_dDefaults[nCurParameterId] = sDefaultVal;
							}
							
						}
					}
					
				}
				if(m_dDefaults.ContainsKey(nId))
				{
					string sWert = m_dDefaults[nId];
					return sWert == "" ? "0" : sWert;
				}
				else
				{
					return "0";
				}
			}
			catch (Exception)
			{
				return "0";
			}
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data,
		                                                         IApplicationInfo a_applicationInfo, 
		                                                         IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// only do this in an online session, not every time when directory or
			// some parameters are read or written

			if (((TV4Interfaces.IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)
			{
				//wenn es am letztem auslesen sehr nahe entfernt war,
				//soll das Auslesen übersprungen werden....
				if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
				{
					// read 2 parameters periodically ...
					// could be more than 2, but I don't know an acceptable
					// group length for <i2c_xx>
					// 2 are quick, 4 are not, about 0.3 seconds difference (according to Testo 6600)
					TV4Interfaces.IEasyCommunicationAdapter easyCommunicationAdapter = (TV4Interfaces.IEasyCommunicationAdapter) a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
					
					// At most once per 60 seconds in online mode, up to three parameters are read
					// as an asynchronous group. Items that share a communication item are not
					// queried and receive the value of the first one found.
					IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();
					List<BaseInterfacesAndTypes.CReadWriteParameter> liToRead = new List<BaseInterfacesAndTypes.CReadWriteParameter>();
					
					List<ITreeItem> lDeleteTreeItems = new List<ITreeItem>();
					Dictionary<string, ITreeItem> dStringAndITreeItem = new Dictionary<string, ITreeItem>();
					
					//die erste Menge von Parametern in die Abfragelist so lange eintragen, bis die maximale menge pro Gruppe erreicht ist
					foreach (ITreeItem ti in a_data)
					{
						if ((ti is IBaseParameter) && ti.communicationItem != null)
						{
							ITreeItem dummy;
							// The first item per communication item is queried, and later items
							// with the same communication item wait in lDeleteTreeItems.
							if (!dStringAndITreeItem.TryGetValue(ti.communicationItem, out dummy))
							{
								dStringAndITreeItem.Add(ti.communicationItem, ti);
							} 
							else
							{
								lDeleteTreeItems.Add(ti);
								continue;
							}

							BaseInterfacesAndTypes.CReadWriteParameter readWriteParam = new BaseInterfacesAndTypes.CReadWriteParameter();
							readWriteParam.id = ti.communicationItem;
							readWriteParam.data = "0";
							try
							{
								liToRead.Add(readWriteParam);
							}
							catch (Exception)
							{
								
							}
							
							// The loop stops after a third entry has been added.
							if(liToRead.Count > 2)
								break;
						}
					}

					try
					{
						bool bGroupFinished = false;
						// quickly, the group to read is prepared within the server
						clientDeviceCommunication.readGroupAsync ("PreReadOnlineGroup", liToRead);
						
						// wait for the server to get the things done
						// waiting longer means that the polling is more expensive, the communication time gets less
						// waiting too short means that there are multiple readings of the same parameter group requested
						// which would waste communication power
						byte percent_done = 0;
						BaseInterfacesAndTypes.RWParameterErrorEnum errorCode = BaseInterfacesAndTypes.RWParameterErrorEnum.OK;
						// The group state is polled every 100 ms until the server reports 100
						// percent.
						while (percent_done < 100)
						{
							clientDeviceCommunication.getAsyncGroupState ("PreReadOnlineGroup", out errorCode, out percent_done);
							System.Threading.Thread.Sleep (100);
							Trace.WriteLine("PreReadOnlineGroup " + percent_done.ToString());
							bGroupFinished = true;
						}

						// the job is done, the server response is in the group, show it
						if (bGroupFinished)
						{
							// The results are taken from the CReadWriteParameter objects in
							// liToRead after the group is cleared. Duplicates get the same value
							// and are reprocessed.
							clientDeviceCommunication.clearGroup ("PreReadOnlineGroup");
							
							foreach (BaseInterfacesAndTypes.CReadWriteParameter readWriteParam in liToRead)
							{
								ITreeItem readItem;
								
								if (dStringAndITreeItem.TryGetValue(readWriteParam.id, out readItem))
								{
									readItem.Value = readWriteParam.data;
									foreach (ITreeItem item in lDeleteTreeItems.Where(item => item.communicationItem == readItem.communicationItem))
									{
										item.Value = readItem.Value;
										(item as IBaseParameter).getProcessed();
									}
									
								}
							}
						}
					}
					catch (Exception)
					{
					}
					
					((IDisposable)easyCommunicationAdapter).Dispose();			
					//Auslesen fertig, Zeit wird gesichert damit nach 60 Sekunden wieder ausgelesen 
					//werden kann..
					m_dtLetztesAuslesen = DateTime.Now;
				}
			}
			// In every mode, the image file is read back, a version-converted copy is compared
			// with it, and the items are then rebuilt with fresh interlocks.
			RENVOTIXAnbindung.Reglerabbild datenabbildOnline = new RENVOTIXAnbindung.Reglerabbild(1);

			// Datenabbild vom speichermodul
			SpeicherabbildRegler datenabbildVonDatei = DatenabbildVonDateiAuslesen();
			// The file image array becomes the image array itself, because arrays are assigned by
			// reference.
			datenabbildOnline.aDatentraegerabbild = datenabbildVonDatei.anSpeicherabbild;


			// hier ist der Algorithmus der "CKonvertierung" benutzt wird
			// Statusflag "AbbildAuslesen" überprüfen
			if (datenabbildVonDatei.enStatus == StatusAbbildAuslesen.AllesOK)
			{
				// das vorhandene abbild umkopieren
				RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
				// tempAbbild starts out referencing the same array before it is passed by ref to
				// the conversion.
				tempAbbild.aDatentraegerabbild = datenabbildOnline.aDatentraegerabbild;
				// kreieren
				RENVOTIX_302.RENVOTIXVersionskonvertierung(ref tempAbbild);
				// vergleichen
				//
				if (!AbbilderVergleichen(datenabbildOnline.aDatentraegerabbild, tempAbbild.aDatentraegerabbild))
				{
					//
				// meldung und Destemöglichkeit

					if (!m_bConversionOnlineEntscheidung)
					{
						// The prompt appears only once per process, and only when device and
						// module versions fall in different decades.
						ITreeItem versionTreeItem = a_data[0].database.currentParameterTable.parameters[2];
						string sModulVersion = CMain.GetVersionString(Int32.Parse(versionTreeItem.defaultValue));
						string sTitel = "";
						string sTextMeldung = "";
						string sTextButton1 = "";
						string sTextButton2 = "";
						CWPFLanguageResourceManager gm;
						gm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
						sTitel = gm.getString("strVersionConversionCompatible");
						sTextMeldung = gm.getString("strVersionConversionCompatibleDesc");
						sTextButton1 = gm.getString("strVersionConvertButton");
						sTextButton2 = gm.getString("strCancelButton");
						string sGeraeteVersion = CMain.GetVersionString(BitConverter.ToUInt16(datenabbildOnline.aDatentraegerabbild, 1578));

						if (!CMain.SameDecade(BitConverter.ToUInt16(datenabbildOnline.aDatentraegerabbild, 1578), Int32.Parse(versionTreeItem.defaultValue)))
						{
							if (CMessageBox.Show(sTitel, sTextMeldung.Replace("$DEVICEVERSION$", sGeraeteVersion).Replace("$MODULVERSION$", sModulVersion),
												a_applicationInfo.applicationTitle,
												new string[2] { sTextButton1, sTextButton2 },
												MessageBoxIcon.Information,
												MessageBoxDefaultButton.Button1,
												null)
									!= MessageBoxResultEx.Button1)
							{
								// Konvertieren wird abgebrochen
								m_bConversionOnline = false;
							}
							else
							{
								// Konvertieren
								m_bConversionOnline = true;
							}
						}
						// The decision is recorded even when no prompt appeared; in that case
						// m_bConversionOnline keeps its previous value.
						m_bConversionOnlineEntscheidung = true;
					}
					//---
					
					// von vorhandenem abbild aktuelles kreieren
					if (m_bConversionOnline)
					{
						// When conversion is on, the converted image is applied and its interlocks
						// are imported.
						datenabbildOnline.aDatentraegerabbild = tempAbbild.aDatentraegerabbild;
						RENVOTIX_302.RENVOTIXGetVerriegelungen(ref datenabbildOnline);
						RENVOTIXAnbindung.ReglerdatenImportieren(a_data, datenabbildOnline, m_dbSPPTabelle);
					}
				}
				//
			}
			else
			{
				//
				// es kann nicht überprüft werden
				//
				datenabbildOnline = new RENVOTIXAnbindung.Reglerabbild(1);
				// An unreadable file gives an empty image, a message and disables online
				// conversion.
				CWPFLanguageResourceManager gm;
				gm = new CWPFLanguageResourceManager("TrovisView4Language.xml");
				string sTextMeldung = "";
				string sCaption = gm.getString("strVersionConvertButton");

				Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref sTextMeldung);
				CMessageBox.Show(sTextMeldung, sCaption, MessageBoxButtons.OK);

				m_bConversionOnline = false;
			}
			//
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, datenabbildOnline, m_dbSPPTabelle);
			// Interlocks are always recomputed from the current items and imported, after which
			// hidden parameters are reset.
			RENVOTIX_302.RENVOTIXGetVerriegelungen(ref datenabbildOnline);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, datenabbildOnline, m_dbSPPTabelle);
			SanityCheckGeraetAusgelesen(a_data);

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data,
		                                                                   IApplicationInfo a_applicationInfo, 
		                                                                   IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Only in online mode is item 0 reset to its default value, and only when it is not
			// disabled.
			if (((TV4Interfaces.IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)
			{
				if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) != TParameterFlags.FlagDisabled)
				{
					a_data[0].Value = a_data[0].defaultValue;
				}	
			}

			return true;
		}
		
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data,
		                                                       IApplicationInfo a_applicationInfo, 
		                                                       IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{

			// Ids above 2360 are treated as coils. Items: 0 value, 1 default, 2 range direction, 3
			// id base, 4 name, then key and data pairs. In online mode the handler returns before
			// showing the dialog.
			bool bIsCoil = (a_data[0] as IBaseParameter).id > 2360;

			CDataManager dataManager = new CDataManager (a_data);
			CLogParamDlg dlg = new CLogParamDlg();
			dlg.m_bCoil = bIsCoil;
			dataManager.InitIterator ();
			string sValue = dataManager.ExtractString ();
			string sDefaultValue = dataManager.ExtractString ();
			int nRangeDirection = dataManager.ExtractInt ();

			//
			// Auslesen aktuelle Einstellung Software
			//
			bool bOnlineDownload = ((TV4Interfaces.IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode; 
			int nIdBase = dataManager.ExtractInt ();

			string sName = dataManager.ExtractString ();
			//--- Ende holen name...
			if(bOnlineDownload)
			{
				return true;
			}

			// The pairs fill the rest of the list, so the count minus 5 must be even for the zero
			// test to end the loop.
			int nSetupLog_MofFKenn = dataManager.GetCount ();
			nSetupLog_MofFKenn = nSetupLog_MofFKenn - 5;
			
			// um es zurechtzustellen....	sowas wie 
			// 	11-40000,12-40001,13-40002,14-40003,15-40004,16-40005,17-40006 ,18-40007,19-40008,20-40009,21-40010,22-40011,23-40012,24-40013,25-40014,26-40015,27-40016,28-40017,29-40018,30-40019,31-40020,32-40021,33-40022,34-40023,35-40024,36-40025,37-40026,38-40027,39-40028,40-40029
			// zum anzeigen in der Dialog box
			string sKey = string.Empty;
			string sData = string.Empty;
			bool b_found = false;
			
			for (; nSetupLog_MofFKenn != 0; nSetupLog_MofFKenn -= 2)
			{
				sKey = dataManager.ExtractString();
				sData = dataManager.ExtractString();
				try
				{
					// A repeated key replaces the earlier entry instead of throwing.
					if (dlg.m_dataMap.ContainsKey(sKey))
						dlg.m_dataMap.Remove(sKey);
					dlg.m_dataMap.Add(sKey, sData);
					if (String.Compare (sData, sValue) == 0)
						b_found = true;
				}
				catch (ArgumentException)
				{
				}
			}

			// A value that is in no pair must be numeric. For a non-coil, values from 1 to 9999
			// are shifted by 40000, so "12" becomes "40012".
			if (!b_found)
			{
				int nDebug = Convert.ToInt32(sValue);
				if (nDebug > 0 && nDebug < 10000 && !bIsCoil)
				{
					nDebug += 40000;
					sValue = string.Format("{0}", nDebug);
				}
			}
			dlg.m_strChoice = string.Format("{0}", sValue);
			dlg.m_strText = string.Format("{0}", sName);
			if (dlg.ShowDialog ().GetValueOrDefault ())
			{
				sValue = string.Format("{0}", dlg.m_strChoice);
			}
			// The choice is written back into item 0.
			dataManager.InitIterator ();
			dataManager.AddString (sValue, 2, 0);

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data,  IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			
			// The coil decision and the icon come from item 1. The pairs start after two items,
			// and the key whose data matches is returned.
			bool bIsCoil = (a_data[1] as IBaseParameter).id > 2360;
			CDataManager dataManager = new CDataManager (a_data);
			TConvertInResult temp = new TConvertInResult { iconIndex = a_data[1].iconIndex};
			try
			{
				dataManager.InitIterator ();
				string sCompareValue = dataManager.ExtractString ();
				dataManager.GetItem ();
				
				string sDebugString = sCompareValue + ", ";
				int iTotal = dataManager.GetCount ();
				sDebugString = sDebugString + iTotal.ToString() + ", ";
				iTotal -= 2;
				
				string sKey = string.Empty;
				string sData = String.Empty;
				bool b_found = false;
				for (; iTotal >= 2; iTotal -= 2)
				{
					sKey = dataManager.ExtractString();
					sData = dataManager.ExtractString();
					sDebugString = sDebugString + "("+ sKey + ", " + sData + "), ";
					if (String.Compare (sData, sCompareValue) == 0)
					{
						b_found = true;
						break;
					}
				}

				if (b_found)
				{
					temp.Value = sKey;
				}
				else
				{
					// wenn ein objekt auf 40000 oder höher steht, und einem FKaus dem logikbereich zugewiesen ist, wird das objekt auf 0 gesetzt, um das zu umgehen wird dieser O zuweisung entsprechend für objekte (und analogausgänge) im logikbereich wieder zurückgenommen
					int nDebug = Convert.ToInt32(sCompareValue);
					if (nDebug > 0 && nDebug < 10000 && !bIsCoil)
					{
						nDebug += 40000;
						temp.Value = string.Format("{0}", nDebug);
					}
					else
					{
						temp.Value = string.Format("{0}", nDebug);
					}
				}
				
			}
			catch (Exception exc)
			{
				System.Windows.MessageBox.Show(exc.Message + " " + exc.StackTrace);
			}
			return temp;	
		}

		//////////////////////////////////////////////////////////////////////////
		public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		//////////////////////////////////////////////////////////////////////////
		{
			// Reverse lookup: the key is matched and its data returned. The items after item 0
			// must be even in number.
			CDataManager dataManager = new CDataManager (a_data);	
			dataManager.InitIterator ();
			string sCompareValue = dataManager.ExtractString ();
			
			int iTotal = dataManager.GetCount ();
			
			iTotal -= 1;
			
			string sKey = string.Empty;
			string sData = string.Empty;
			bool b_found = false;
			for (; iTotal != 0; iTotal -= 2)
			{
				sKey = dataManager.ExtractString();
				sData = dataManager.ExtractString();
				if (String.Compare (sKey, sCompareValue) == 0)
				{
					b_found = true;
					break;
				}
			}
			
			if (b_found)
			{
				sCompareValue = sData;
			}
			
			return sCompareValue;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, 
		                                                       IApplicationInfo a_applicationInfo, 
		                                                       IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			
			// Reads ten values as ushort, so a negative int wraps to a large value such as 65535.
			// They are sorted ascending and written back in place.
			CDataManager dataManager = new CDataManager (a_data);
			
			dataManager.InitIterator ();
			ushort[] BuffInt = new ushort[10];
			for (int i = 0; i < BuffInt.Length ;i++)
			{
				BuffInt[i] = (ushort)dataManager.ExtractInt ();
			}
			Array.Sort (BuffInt);
			
			dataManager.MoveIterator (-10);

			string sComplete =string.Empty;
			string sTemp =string.Empty;
			for (int i = 0; i < BuffInt.Length ; i++)
			{
				int nZahl = BuffInt[i];
				// Each value's bytes are swapped for the hex string, so 0x1234 gives "3412".
				nZahl = (nZahl & 0xFF)<< 8 | (nZahl & 0xFF00)>> 8;
				dataManager.AddString ((int)BuffInt[i], 2, 0);
				sTemp =  string.Format("{0:X4}",nZahl);
				sComplete += sTemp ;
			}
			
			Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + sComplete);
			
			// The combined hex string goes into the item after the ten values.
			dataManager.AddString(sComplete, 2, 0);

			return true;
		}
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, 
		                                                       IApplicationInfo a_applicationInfo, 
		                                                       IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Decodes the hex string in item 0 into at most 20 bytes. Bytes not supplied keep
			// 0xFF, and more than 20 bytes throws.
			int i;
			byte[] tmpData = new byte[20];
			char[] sDelimiter = new char[3];
			
			CDataManager dataManager = new CDataManager (a_data);
			
			dataManager.InitIterator ();
			string strBitArry = dataManager.ExtractString ();	// Konfiguration 
			
			int n1 = tmpData.Length;
			Utility.FillArray1<byte>(tmpData,255);
			
			int nLength = strBitArry.Length / 2;

			for (i = 0; i < nLength; ++i)
			{
				string strTemp = strBitArry.Substring(i * CGlobals.VALUE_WIDTH, CGlobals.VALUE_WIDTH);
				tmpData[i] = System.Convert.ToByte (strTemp, CGlobals.BASE_HEX);
			}
			// Each byte pair forms one little-endian 16-bit value written from item 1 on, so
			// "3412" gives 0x1234. An odd trailing byte is not written.
			for (i = 0; i < nLength / 2; ++i)
			{
				 dataManager.AddString((int)Convert.ToUInt16((tmpData[i * 2] | tmpData[i * 2 + 1] << 8)), 2, 0);
			}
			
			dataManager.InitIterator ();
			// The original string is written back into item 0 with AddString(..., 0, 1).
			dataManager.AddString(strBitArry, 0, 1);
			return true;
		}			
		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, 
		                                             IApplicationInfo a_applicationInfo, 
		                                             IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			string sTemp = string.Empty;
			
			CDataManager dataManager = new CDataManager (a_data);
			dataManager.InitIterator ();
			// Item 0 is the device id number and item 1 its text.
			int nDummy = dataManager.ExtractInt ();
			string sDummy = dataManager.ExtractString ();

			// Ids below 200 are read as hex digits and offset. For example 115 is "73" in hex, and
			// 73 + 5500 = 5573. Hex digits A to F make int.Parse throw.
			if(nDummy < 200)
			{
				nDummy = int.Parse(nDummy.ToString("X"))+5500;
			}
			TTV4Action actions = ((IOperatingMode) a_applicationInfo.getAdditionalValue("OperatingMode")).getAction();
			Trace.WriteLine(string.Format("PostReadID action {0}",actions));
			// A compare run is detected by the ImportExport bit in the action.
			bool IsDiffAction = ((int)actions & ((int)TTV4Action.ImportExport)) != 0;
			bool bIsOnlineMode = ((TV4Interfaces.IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode; 

			//
			//------- Fix fialsche meldung im Onlinemodus und im comparemodus,
			// das der passende Protokolltyp nicht ausgewählt wurde
			//
			int phyio_SPPProtIndex;
			bool bUseSCM;
			phyio_SPPProtIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
			// Any protocol other than the one named "Speichermodul" counts as a direct (SCM)
			// connection.
			bUseSCM = (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[phyio_SPPProtIndex].protocolName != "Speichermodul");
			//

			//------ Comparemodus und richter Typ
			if (nDummy == 5573)
			{
				// A matching device id is accepted without a prompt.
				return true;
			}
			

			// Offline comparisons with SCM, and every memory-module session, ask whether to
			// continue. Continue returns true, cancel or an exception returns false.
			if ((IsDiffAction && bUseSCM && bIsOnlineMode == false) || bUseSCM == false)
			{
				try
				{
					IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager theLanguageResourceManager;
					theLanguageResourceManager = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
					theLanguageResourceManager.setLanguage(a_applicationInfo.language);
					if (IXRIRIO.CommonWPFControls.CMessageBox.Show(theLanguageResourceManager.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
											   theLanguageResourceManager.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
											   a_applicationInfo.applicationTitle,
											   new string[2] {theLanguageResourceManager.getString("strContinueButton"), theLanguageResourceManager.getString("strCancelButton")},
											   IXRIRIO.CommonWPFControls.MessageBoxIcon.Question,
											   IXRIRIO.CommonWPFControls.MessageBoxDefaultButton.Button2,
											   null)
										   == IXRIRIO.CommonWPFControls.MessageBoxResultEx.Button1)
					{
						return true;
					}

					return false;
				}
				catch (Exception eMessage)
				{
					Trace.WriteLine(eMessage.Message);
					return false;
				}
			}
			else
			{
				// In every other case a mismatch shows an error with the read text, the read
				// number and 5573, and returns false.
				string sMeldung = "";
				Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref sMeldung);
				CMessageBox.Show(string.Format(sMeldung, sDummy, nDummy, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}


		//////////////////////////////////////////////////////////////////////////
		public static CSimpleActionResult PostReadVLGrenzTemp_150 (IList<ITreeItem> a_data, 
		                                                           IApplicationInfo a_applicationInfo, 
		                                                           IList<IDelayedOperation> a_delayedOperation)
			//////////////////////////////////////////////////////////////////////////
		{
			// Only for product version 216, the text after the first ".." in item 1 is written
			// into item 0 with AddString(..., 0, 16389); for example "0..120" gives "120".
			int nProdVersionItem;
			CDataManager dataManager = new CDataManager (a_data);

			dataManager.InitIterator ();
			nProdVersionItem = dataManager.ExtractInt ();
			string sDummy = dataManager.ExtractString ();
			
			if (nProdVersionItem == 216)
			{
				
				int nPos = sDummy.IndexOf("..");
				if(nPos != -1)
				{
					string sMeaning = sDummy.Substring(nPos+2);

					dataManager.InitIterator ();

					dataManager.AddString (sMeaning, 0, 16389);
				}
			}
			return true;
		}

		// Datenabbild und zugehörige Datenstruktur
		public struct SpeicherabbildRegler
		{
			// Typ des Datenabbildes
			public TypDatenabbild nAbbildTyp;
			// Hexe-Abbild ohne Längeninformation
			public byte[] anSpeicherabbild;
			// Status, ob Abbild erfolgreich gelesen wurde
			public StatusAbbildAuslesen enStatus;

		}

		/// <summary>
		/// Taken from the first byte of the image file: 0 gives SpeichermodulKlein, 1
		/// SpeichermodulGross and 2 Direktverbindung. Any other byte keeps the default
		/// Direktverbindung.
		/// </summary>
		public enum TypDatenabbild
		{
			SpeichermodulKlein,
			SpeichermodulGross,
			Direktverbindung
		}

        // Status, ob Abbild erfolgreich ausgelesen wurde
        public enum StatusAbbildAuslesen
        {
            // alles gut gegangen
            AllesOK = 0,
            // Abbild konnte nicht von Datei geladen werden, weil Zeitunterschied zu groß ist
            ZeitstempelFehlerhaft,
            // Abbild konnte nicht von Datei geladen werden, weil ein sonstiger Fehler aufgetaucht ist
            SonstigerFehler

        }



		// Datenabbild aus einer Datei auslesen, falls eine Datei gefunden wird und noch nicht zu alt ist.
		public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
		{
			// Zumindest ein Default-Abbild füllen, falls keine Datei gefunden wird
			SpeicherabbildRegler stSpeicherabbild;
			// The defaults are a Direktverbindung type, AllesOK status and a zeroed 4096-byte
			// image. A missing file sets SonstigerFehler, a file older than 70 seconds sets
			// ZeitstempelFehlerhaft, and a SerializationException sets SonstigerFehler.
			stSpeicherabbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
			stSpeicherabbild.enStatus = StatusAbbildAuslesen.AllesOK;
			byte[] anDaten = null;
			stSpeicherabbild.anSpeicherabbild = new byte[4096];

			// Datei öffnen und auf Fehler überprüfen
			//
			// Ist anscheinend der fest eigespeicherte Pfad der .NET DLL für das Modul
			//

			string sDateiName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
			// The path is fixed under the local application data folder.
			if (System.IO.File.Exists(sDateiName))
			{
				System.IO.FileInfo fileInfoAbbild = new System.IO.FileInfo(sDateiName);
				// beinhaltet die Datei aktuelle Daten?
				if ((DateTime.Now - fileInfoAbbild.LastWriteTime).TotalSeconds < 70)
				{
					// -> Ladevorgang
					anDaten = new byte[4097];
					// The stream is opened before the try, so an open failure propagates and needs
					// no closing.
					System.IO.FileStream FS = new System.IO.FileStream(sDateiName, System.IO.FileMode.Open);

					try
					{
						GalvaVio.BinaryFormatter fmtDaten = new GalvaVio.BinaryFormatter();
						// The 4097-byte array only supplies the type for deserialization and is
						// replaced by the result.
						anDaten = (byte[])fmtDaten.Deserialize(FS, anDaten.GetType());

						// Abbildtyp aus dem ersten Byte heraushohlen
						switch (anDaten[0])
						{
							case 0:	// klein 128
								stSpeicherabbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
								break;
							case 1:	// gross 2048
								stSpeicherabbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
								break;
							case 2:	// von Schnittstelle oder File geladen
								stSpeicherabbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
								break;
						}
						// Abbild holen
						stSpeicherabbild.anSpeicherabbild = new byte[4096];
						// Everything after the type byte is copied. A 4097-byte payload fills the
						// 4096-byte image exactly, and a longer one makes BlockCopy throw.
						System.Buffer.BlockCopy(anDaten, 1, stSpeicherabbild.anSpeicherabbild, 0, anDaten.Length - 1);
						//Geräteversion muss im Vergleich zu älteren (1x.y) wieder hochskaliert werden
						Int16 firmwareVersion = BitConverter.ToInt16(stSpeicherabbild.anSpeicherabbild, 1578);
						// Versions above 300 with fewer than five digits are multiplied by 100, so
						// 302 becomes 30200. Only the two low bytes of the result are copied back,
						// and other readers take this offset as UInt16.
						if (firmwareVersion > 300 && firmwareVersion / 10000 == 0)
						{
							System.Buffer.BlockCopy(BitConverter.GetBytes(firmwareVersion * 100), 0, stSpeicherabbild.anSpeicherabbild, 1578, 2);
						}
					}
					catch (System.Runtime.Serialization.SerializationException e)
					{
						System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
						stSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
					}
					finally
					{
						FS.Close();
					}

				}
				else
				{
					// Zeitstempel der Datei zu alt
					stSpeicherabbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
				}
			}
			else
			{
				stSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
			}

			return stSpeicherabbild;
		}

		// Konvertierungen in der Datei Konvertierungen.bin sichern
		public static bool KonvertierungenSichern()
		{
			// Creates the folder when missing and overwrites the conversion file with
			// m_dKonvertierungen. A SerializationException returns false, other exceptions
			// propagate, and the file is closed in every case.
			bool bSerializationSuccessful = true;

			string sNeuerPfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
			if (System.IO.Directory.Exists(sNeuerPfad) == false)
			{
				System.IO.Directory.CreateDirectory(sNeuerPfad);
			}
			sNeuerPfad = System.IO.Path.Combine(sNeuerPfad, "Konvertierungen.bin");
			System.IO.FileStream file = new System.IO.FileStream(sNeuerPfad,
				System.IO.FileMode.Create);
			GalvaVio.BinaryFormatter formatter = new GalvaVio.BinaryFormatter();
			try
			{
				formatter.Serialize(file, m_dKonvertierungen);
			}
			catch (System.Runtime.Serialization.SerializationException e)
			{
				System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
				bSerializationSuccessful = false;
			}
			finally
			{
				file.Close();
			}

			return bSerializationSuccessful;
		}

		// Konvertierungen laden
		public static bool KonvertierungenLaden()
		{
			// Starts from an empty dictionary. A missing file keeps it empty and returns true,
			// while a failed deserialization sets null and returns false.
			bool bDeserializationSuccessful = true;

			m_dKonvertierungen = new Dictionary<int, byte>();
			string sNeuerPfad = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
			if (System.IO.File.Exists(sNeuerPfad))
			{
				System.IO.FileStream file = new System.IO.FileStream(sNeuerPfad,
					System.IO.FileMode.Open);
				try
				{
					GalvaVio.BinaryFormatter formatter = new GalvaVio.BinaryFormatter();
					m_dKonvertierungen = (System.Collections.Generic.Dictionary<int, byte>)formatter.Deserialize(file, m_dKonvertierungen.GetType());
				}
				catch (System.Runtime.Serialization.SerializationException e)
				{
					System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
					m_dKonvertierungen = null;
					bDeserializationSuccessful = false;
				}
				finally
				{
					file.Close();
				}
			}

			return bDeserializationSuccessful;
		}

		// Vergleichen, ob Online und Datenabbild gleich sind, falls nicht die Differenzen speichern
		public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
		{
			// Every byte is compared except 512 to 749 and the offsets 355 to 358, 608 and 1578.
			// Each difference records the converted byte under its offset; for example byte 100
			// holding 3 against 5 stores [100] = 5 and gives false. KonvertiertesAbbild must be at
			// least as long as AltesAbbild.
			bool bGleich = true;

			if (m_dKonvertierungen == null)
			{
				m_dKonvertierungen = new System.Collections.Generic.Dictionary<int, byte>();
			}
			else
			{
				m_dKonvertierungen.Clear();
			}

			for (int i = 0; i < AltesAbbild.Length; ++i)
			{
                // Prüfsumme -> immer unterschiedlich
                if ((i < 512) || (i > 749))
				{
					if (AltesAbbild[i] != KonvertiertesAbbild[i] && i != 608 && i != 1578 && i != 355 && i != 356 && i != 357 && i != 358)
					{
						bGleich = false;
						m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
					}
				}
			}
			// The differences are saved even when none were found, and the file is then written
			// empty.
			KonvertierungenSichern();
			return bGleich;
		}

		// Abbild anhand im Speicher gemerkter Konvertierungen anpassen
		public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
		{
            // Generates the image from the list, overwrites each recorded offset with its stored
            // byte, and pushes the values back into the parameters. m_dKonvertierungen must not be
            // null here.
            RENVOTIXAnbindung.Reglerabbild AktuellesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, AktuellesAbbild, m_dbSPPTabelle);
            //
            // aktuelles Online-Abbild anhand der Konvertierungen anpassen und direkt an Logikparameter "verteilen"
            for (int i = 0; i < m_dKonvertierungen.Count; ++i)
            {
                KeyValuePair<int, byte> AktMerker = m_dKonvertierungen.ElementAt(i);
                AktuellesAbbild.aDatentraegerabbild[AktMerker.Key] = AktMerker.Value;
            }

            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, AktuellesAbbild, m_dbSPPTabelle);
        }
        
		// Datenbankzugriff, um Treeitems anhand der lDirectoryListe zu finden
		public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
		{

			// Reads the same XML twice. _PARAMETER records build an id map, where a duplicate ID
			// throws. _TREE220 rows form a linked list, which is walked from ID "0" along
			// Next_x0020_ID.
			List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lParameterEntries = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
			Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> mParameterDB = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

			XPathDocument db = new XPathDocument(sPath);
			XPathNodeIterator xmlnodes = db.CreateNavigator().Select("/*/_PARAMETER");
			while (xmlnodes.MoveNext())
			{
				TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry dbParameterEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
				XPathNodeIterator xmlChilds = xmlnodes.Current.SelectChildren(XPathNodeType.Element);
				while (xmlChilds.MoveNext())
				{
					if (String.Compare(xmlChilds.Current.Name, "_SDC_KTSPP_302") == 0)
					{
						dbParameterEntry.communicationItem = xmlChilds.Current.Value;
					}
					else if (String.Compare(xmlChilds.Current.Name, "NameD") == 0)
					{
						dbParameterEntry.name = xmlChilds.Current.Value;
					}
					else if (String.Compare(xmlChilds.Current.Name, "ID") == 0)
					{
						dbParameterEntry.Id = xmlChilds.Current.Value;
					}
				}
				// Each parameter record is keyed by its ID text.
				mParameterDB.Add(dbParameterEntry.Id, dbParameterEntry);
			}
			
			//laden der gesamten Tabelle...
			List<CMain.TreeItemStruct> lTreeItems = new List<CMain.TreeItemStruct>();
			XPathDocument db1 = new XPathDocument(sPath);
			xmlnodes = db1.CreateNavigator().Select("/*/_TREE220");
			while (xmlnodes.MoveNext())
			{
				CMain.TreeItemStruct stCurTreeItemStruct = new CMain.TreeItemStruct();
				XPathNodeIterator xmlChilds = xmlnodes.Current.SelectChildren(XPathNodeType.Element);
				while (xmlChilds.MoveNext())
				{
					if (String.Compare(xmlChilds.Current.Name, "ID") == 0)
					{
						stCurTreeItemStruct.sId = xmlChilds.Current.Value;
					}
					if (String.Compare(xmlChilds.Current.Name, "Item_x0020_ID") == 0)
					{
						stCurTreeItemStruct.sItemId = xmlChilds.Current.Value;
					}
					if (String.Compare(xmlChilds.Current.Name, "Next_x0020_ID") == 0)
					{
						stCurTreeItemStruct.sNextId = xmlChilds.Current.Value;
					}
					if (String.Compare(xmlChilds.Current.Name, "From_x0020_Table") == 0)
					{
						stCurTreeItemStruct.sFromTable = xmlChilds.Current.Value;
					}
					if (String.Compare(xmlChilds.Current.Name, "READ") == 0)
					{
						stCurTreeItemStruct.sRead = xmlChilds.Current.Value;
					}
					if (String.Compare(xmlChilds.Current.Name, "WRITE") == 0)
					{
						stCurTreeItemStruct.sWrite = xmlChilds.Current.Value;
					}
				}
				lTreeItems.Add(stCurTreeItemStruct);
			}
			CMain.TreeItemStruct stCurTreeItem = new CMain.TreeItemStruct();
			// The walk starts at the row with ID "0". When no such row exists, the newly
			// constructed item is used.
			GetTreeItem("0", lTreeItems, out stCurTreeItem);
			// A row without a next id ends the walk and is itself not examined.
			while (!(stCurTreeItem.sNextId == null))
			{
				if (stCurTreeItem.sFromTable == "_PARAMETER")
				{
					//Schreib und LeseSchutz sind 0 -->nicht in der aktuellen Version
					if (!(stCurTreeItem.sRead == "" && stCurTreeItem.sWrite == "" ))
					{
                        if (mParameterDB[stCurTreeItem.sItemId].communicationItem != "" && mParameterDB[stCurTreeItem.sItemId].communicationItem != null)
                        {
						    lParameterEntries.Add(mParameterDB[stCurTreeItem.sItemId]);
                        }
					}
				}
				
				GetTreeItem(stCurTreeItem.sNextId, lTreeItems, out stCurTreeItem);
			}
			return lParameterEntries;
		}
		
		
		//Dienet zur Bestimmung eines Parameter Array Eintrags 
		//zu einer gegebenen Id aus einem Parameter TreeItem Vector
		private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
		{
			// Linear search by ID. When nothing matches it returns false with a newly constructed
			// item.
			foreach (CMain.TreeItemStruct stAktTreeItemStruct in listTreeItems)
			{
				if (stAktTreeItemStruct.sId == sID)
				{
					stFoundItem = stAktTreeItemStruct;
					return true;
				}
			}
			CMain.TreeItemStruct stObj = new CMain.TreeItemStruct();
			stFoundItem = stObj;
			return false;
		}

		// AA-Bereich bestimmen
		public static string GetAAFunctionRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// Joins the input list up to the first 0xFF, at most sixteen entries, separated by
			// ";". For example {3, 7, 0xFF, ...} gives "3;7", and a leading 0xFF gives an empty
			// string.
			var k = "";
			for (int i = 0; i < 16 && m_anAAInputList[i] != 0xFF; ++i)
			{
				if (i != 0) k += ";";
				k += (m_anAAInputList[i]).ToString();
			}

			return k;
		}
	}
}
